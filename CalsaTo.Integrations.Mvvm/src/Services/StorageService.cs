/*
 * Writes an object as UTF-8 JSON to a caller-supplied stream with Newtonsoft.Json, and reads it
 * back into the requested type.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.Mvvm.Services;

public class StorageService : IStorageService
{
    public async Task Write<T>(T item, Stream stream)
    {
        // The writer is created without leaveOpen, so disposing it also closes the passed stream.
        using (StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8))
        {
            await streamWriter.WriteAsync(JsonConvert.SerializeObject(item));
            await streamWriter.FlushAsync();
        }

    }

    public async Task<T> Read<T>(Stream stream)
    {
        using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
        {
            string json = await streamReader.ReadToEndAsync();

            // Empty or whitespace content, as from a newly created file, returns default(T)
            // without deserializing.
            if (!string.IsNullOrWhiteSpace(json))
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
        }

        return default;
    }
}
