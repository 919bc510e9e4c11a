/*
 * Writes an item of any type to a Stream and reads one back, both asynchronously.
 */
using System.IO;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Services;

public interface IStorageService
{
    Task Write<T>(T item, Stream stream);
    Task<T> Read<T>(Stream stream);
}
