using System;
using System.Collections.Generic;
using System.IO;

namespace CalsaTo.Integrations.Revit.UI.ModelStack;

/// <summary>
/// Scratch directories under the user's temp folder, one new directory per Create.
/// </summary>
public class TemporaryStorageManagerImpl : TemporaryStorageManager
{
    private readonly List<string> _directories = new List<string>();

    public string Create()
    {
        var directory = Path.Combine(Path.GetTempPath(), "CalsaTo-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        _directories.Add(directory);
        return directory;
    }

    public void Delete(string directory)
    {
        if (Directory.Exists(directory))
        {
            Directory.Delete(directory, true);
        }
        _directories.Remove(directory);
    }

    /// <summary>
    /// Removes what is left of the directories created so far; one that cannot be removed now is tried again next time.
    /// </summary>
    public void CleanUp()
    {
        foreach (var directory in _directories.ToArray())
        {
            try
            {
                Delete(directory);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
