// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Common;

/// <summary>Keys with values, in the order added; a missing key reads as default.</summary>
public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
{
    private readonly List<KeyValuePair<string, object>> _entries = new();

    public IEnumerable<string> Keys => _entries.Select(e => e.Key);

    public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

    public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

    public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

    public bool TryGetValue<T>(string key, out T value)
    {
        if (this[key] is T typed)
        {
            value = typed;
            return true;
        }
        value = default;
        return false;
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
