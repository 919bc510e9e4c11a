using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalsaTo.Integrations.Common.IO;

namespace CalsaTo.Integrations.Revit.Plugin.OpenCdeProto
{
    /// <summary>
    /// Manages creation of temp files and folders and removal of them in the end.
    /// </summary>
    public class TempFilesManager : IDisposable
    {
        readonly Dictionary<string, string> _tempFolderNames
            = new Dictionary<string, string>();
        readonly Dictionary<string, string> _tempFileNames
            = new Dictionary<string, string>();

        /// <summary>
        /// Limit of creation of new file names with increasing counter and the same name
        /// </summary>
        public int SearchNewFileNameLimit { get; set; } = 10000;

        /// <summary>
        /// Specify true if temp files should be kept in <see cref="Dispose"/>
        /// </summary>
        public bool PreserveTempFilesOnDispose { get; set; }

        /// <summary>
        /// Gets or sets delete non-empty temp folders on <see cref="Dispose"/> operation
        /// </summary>
        public bool DeleteNonEmptyTempFoldersOnDispose { get; set; }

        public bool ReuseTempSubfolders;
        /// <summary>
        /// Gets or sets folder name for intermediate temporary files (and unzipped files) 
        /// relatively to the original container folder ("files" folder for zip and folder for regular folders)
        /// </summary>
        public string TempSubFolder { get; set; }

        public string GetTempFolderName(string originalFullFolderName)
        {
            if (TempSubFolder == null)
            {
                throw new InvalidOperationException(
                    $"'{nameof(TempSubFolder)}' is not specified");
            }

            // Caching result to reduce file system interactions
            if (_tempFolderNames.ContainsKey(originalFullFolderName))
            {
                return _tempFolderNames[originalFullFolderName];
            }

            string tempFolder;
            // Reused subfolders share one fixed path. Otherwise a free name is picked beside the
            // original, e.g. "tmp", then "tmp_1" if that exists, keeping TempSubFolder's
            // extension.
            if (ReuseTempSubfolders)
            {
                tempFolder = Path.Combine(originalFullFolderName, TempSubFolder);
            }
            else
            {
                // Original name and temp name should have the same extension
                tempFolder = GenerateNewTempName(originalFullFolderName, TempSubFolder);
            }


            // Check temp directory existance and create if we need to
            Directory.CreateDirectory(tempFolder);
            // Keys are exact strings, so differently spelled paths to one folder get separate
            // entries.
            _tempFolderNames[originalFullFolderName] = tempFolder;

            return tempFolder;
        }

        public string GetTempFileName(string originalFullFileName, string tempFileExt)
        {
            if (_tempFileNames.ContainsKey(originalFullFileName))
            {
                // Check ext
                string resFileName = _tempFileNames[originalFullFileName];
                string resExt = Path.GetExtension(resFileName);
                // A cached name is returned as is, so asking again for the same original with
                // another extension throws. Path.GetExtension includes the dot, so tempFileExt
                // must too, e.g. ".ifc".
                if (resExt != tempFileExt)
                {
                    throw new InvalidOperationException(
                        $"Different extension ('{resExt}' and '{tempFileExt}') " +
                        $"for the same original file: {originalFullFileName}");
                }
                return resFileName;
            }

            // there's no required temp filename, so generating it:
            var originalFolder = Path.GetDirectoryName(originalFullFileName);
            // This creates the folder and registers it for cleanup.
            var tempFolder = GetTempFolderName(originalFolder);

            var tempFileName = GenerateNewTempName(
                tempFolder,
                Path.GetFileName(originalFullFileName),
                tempFileExt);
            // Recording the name lets later calls return it and lets Dispose delete it.
            _tempFileNames[originalFullFileName] = tempFileName;

            return tempFileName;
        }

        /// <summary>
        /// Generates a new name of the file in the specified folder.
        /// </summary>
        /// <param name="folder">Folder to generate name for</param>
        /// <param name="originalName">Name of the original file to store in the new namespace</param>
        /// <param name="newExt">New extension to set</param>
        string GenerateNewTempName(string folder, string originalName, string? newExt = null)
        {
            if (folder == null) throw new ArgumentNullException(nameof(folder));
            if (originalName == null) throw new ArgumentNullException(nameof(originalName));

            // With no extension given, the original's extension is kept.
            newExt ??= Path.GetExtension(originalName);

            var name = Path.GetFileNameWithoutExtension(originalName);

            var result = Path.Combine(folder, name + newExt);
            if (!result.PathExists())
            {
                return result;
            }

            // Searching for free file name
            for (int i = 1; i < this.SearchNewFileNameLimit; i++)
            {
                result = Path.Combine(folder, $"{name}_{i}{newExt}");
                if (!result.PathExists())
                {
                    return result;
                }
            }

            throw new Exception($"Can't generate temp name based on path '{Path.Combine(folder, originalName)}' " +
                $"and extension '{newExt}'");
        }


        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            // Cleanup already ran, so the finalizer must not repeat it.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Files are deleted before folders so the empty-folder check below no longer counts
            // them; folders holding preserved files stay unless recursive deletion is on.
            if (!this.PreserveTempFilesOnDispose)
            {
                foreach (var tempFile in this._tempFileNames.Values)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception)
                    {
                        // Swallow any exception - sometimes antivirus makes locks,
                        // so if the file is temp we don't really care.
                    }
                }
            }

            foreach (var tempFolder in this._tempFolderNames.Values)
            {
                try
                {
                    if (this.DeleteNonEmptyTempFoldersOnDispose)
                    {
                        // Recursive deletion also removes files kept by PreserveTempFilesOnDispose.
                        Directory.Delete(tempFolder, recursive: true);
                    }
                    // Remove temp folder if it's empty
                    else if (!Directory.EnumerateFileSystemEntries(tempFolder).Any())
                    {
                        Directory.Delete(tempFolder);
                    }
                }
                catch (Exception)
                {
                    // Swallow any exception, as for the files: a folder already removed or locked
                    // by antivirus must not fail the cleanup, least of all in the finalizer.
                }
            }

            // The finalizer pass leaves the dictionaries alone; only an explicit Dispose clears
            // them.
            if(disposing)
            {
                this._tempFileNames.Clear();
                this._tempFolderNames.Clear();
            }
        }

        ~TempFilesManager()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }
        #endregion
    }
}
