// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System.Collections.Generic;
using Prism.Common;

namespace Prism.Services.Dialogs;

public interface IDialogParameters
{
    IEnumerable<string> Keys { get; }

    void Add(string key, object value);

    T GetValue<T>(string key);
}

public class DialogParameters : ParametersBase, IDialogParameters
{
}
