/*
 * Opens write and read streams on one file path fixed at construction.
 */
using System;
using System.IO;

namespace CalsaTo.Integrations.Mvvm.Providers;

public class FileStreamProvider : IStreamProvider
{
    private readonly string _filePath;

    public FileStreamProvider(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentException("Value cannot be null or empty.", nameof(filePath));
        }

        _filePath = filePath;
    }

    public Stream CreateWriteStream()
    {
        // FileMode.Create truncates an existing file, so each write starts from empty.
        FileStream fs = new FileStream(_filePath, FileMode.Create, FileAccess.Write);

        return fs;
    }

    public Stream CreateReadStream()
    {
        // OpenOrCreate creates an empty file when none exists, so reading a missing file gives an
        // empty stream instead of throwing.
        FileStream fs = new FileStream(_filePath, FileMode.OpenOrCreate, FileAccess.Read);

        return fs;
    }
}
