/*
 * Supplies a Stream for writing and one for reading.
 */
using System.IO;

namespace CalsaTo.Integrations.Mvvm.Providers;

public interface IStreamProvider
{
    Stream CreateWriteStream();
    Stream CreateReadStream();
}
