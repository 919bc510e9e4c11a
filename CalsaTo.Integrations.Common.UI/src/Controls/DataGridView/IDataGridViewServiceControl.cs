/*
 * Gives a control a settable grid service and a first-show default hook.
 */
namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    public interface IDataGridViewServiceControl
    {
        IDataGridViewService DataGridViewService { get; set; }

        void OnEditControlFirsTimeShowSetDefaultTo();
    }
}
