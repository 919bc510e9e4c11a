/*
 * Prism bindable base that also reports validation errors to WPF through INotifyDataErrorInfo.
 * Derived classes record messages per property with AddError and drop them with ClearErrors. Both
 * raise ErrorsChanged only when the stored errors actually change, and HasErrors is true while any
 * property has an entry.
 */
using System.Collections;
using System.ComponentModel;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm;

public class NotifyDataErrorBindableBase : BindableBase, INotifyDataErrorInfo
{
  private readonly Dictionary<string, List<string>> _errors = new();

  public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

  public bool HasErrors => _errors.Any();

  public IEnumerable GetErrors(string propertyName)
  {
    if (!_errors.ContainsKey(propertyName))
    {
      // Null means there are no errors for that property.
      return null;
    }

    return _errors[propertyName];
  }

  protected void AddError(string propertyName, string error)
  {
    if (!_errors.ContainsKey(propertyName))
    {
      _errors[propertyName] = new List<string>();
    }

    // A duplicate message is ignored and raises no event.
    if (!_errors[propertyName].Contains(error))
    {
      _errors[propertyName].Add(error);
      OnErrorsChanged(propertyName);
    }
  }

  protected void ClearErrors(string propertyName)
  {
    if (!_errors.ContainsKey(propertyName))
    {
      return;
    }

    _errors.Remove(propertyName);
    OnErrorsChanged(propertyName);
  }

  private void OnErrorsChanged(string propertyName)
  {
    ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
  }
}
