/*
 * Bindable pair of header and content strings, each raising change notification through Prism's
 * SetProperty.
 */
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.ViewModels;

public class HeaderedItemViewModel : BindableBase
{
  private string _header;
  private string _content;

  public string Header
  {
    get => _header;
    set => SetProperty(ref _header, value);
  }

  public string Content
  {
    get => _content;
    set => SetProperty(ref _content, value);
  }
}
