/*
 * Bindable holder for one viewpoint: its identifiers, name, thumbnail image, BimViewpoint data and
 * two commands supplied from outside. Every property raises change notification through Prism's
 * SetProperty, so bound views update when a value is replaced. The class itself runs no logic.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Viewpoints.ViewModels;

public class ViewpointViewModel : BindableBase
{
  private string _viewpointId;
  private BitmapImage _image;
  private string _name;
  private BimViewpoint _bimViewpoint;
  private Guid _viewpointGuid;
  private ICommand _applyViewPointCommand;
  private ICommand _previewSnapshotCommand;

  public Guid ViewpointGuid
  {
    get => _viewpointGuid;
    set => SetProperty(ref _viewpointGuid, value);
  }

  public BitmapImage Image
  {
    get => _image;
    set => SetProperty(ref _image, value);
  }

  public string ViewpointId
  {
    get => _viewpointId;
    set => SetProperty(ref _viewpointId, value);
  }

  public string Name
  {
    get => _name;
    set => SetProperty(ref _name, value);
  }

  public BimViewpoint BimViewpoint
  {
    get => _bimViewpoint;
    set => SetProperty(ref _bimViewpoint, value);
  }

  /// <summary>
  /// Both commands are assigned by whoever builds the item; this class never creates or executes
  /// them.
  /// </summary>
  public ICommand PreviewSnapshotCommand
  {
    get => _previewSnapshotCommand;
    set => SetProperty(ref _previewSnapshotCommand, value);
  }

  public ICommand ApplyViewPointCommand
  {
    get => _applyViewPointCommand;
    set => SetProperty(ref _applyViewPointCommand, value);
  }
}
