/*
 * Shows a context menu on right clicks in the grid, with one entry that opens the column chooser
 * dialog. It also reapplies column visibility cached from earlier sessions to the columns'
 * metadata. Only one menu is kept at a time: each right click disposes the previous menu before
 * building a new one. When the dialog closes with OK, the columnsChanged callback runs so the
 * caller can react; any other result leaves the callback uncalled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Forms;
using CalsaTo.Integrations.Common.UI.Services;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    /// <summary>
    /// The grid header's context menu: a right click offers the column chooser, and the columns
    /// the user chose are kept in the settings cache.
    /// </summary>
    public class HeaderMenuService
    {
        private readonly System.Windows.Forms.DataGridView _dataGridView;
        /// <summary>
        /// Runs after the chooser closes with OK; when it is null, nothing runs.
        /// </summary>
        private readonly Action _columnsChanged;
        private readonly SettingsCacheService _settingsCacheService;
        private readonly List<SubheadingRow> _headers;
        private readonly Analytics _analytics;
        private readonly IWin32Window _owner;
        /// <summary>
        /// The menu currently shown, if any, kept so that the next right click or ClearContextMenu
        /// can dispose it.
        /// </summary>
        private ContextMenuStrip _contextMenu;

        public HeaderMenuService(List<ColumnMetadata> columns, System.Windows.Forms.DataGridView dataGridView, Action columnsChanged,
            SettingsCacheService settingsCacheService, List<SubheadingRow> headers, Analytics analytics, IWin32Window owner)
        {
            _dataGridView = dataGridView;
            _columnsChanged = columnsChanged;
            _settingsCacheService = settingsCacheService;
            _headers = headers;
            _analytics = analytics;
            _owner = owner;
        }

        public void DoContextMenuCheck(object sender, MouseEventArgs e)
        {
            // Left and middle clicks leave an open menu as it is.
            if (e.Button != MouseButtons.Right)
            {
                return;
            }

            ClearContextMenu();
            _contextMenu = new ContextMenuStrip();
            _contextMenu.Items.Add("Choose columns...", null, (s, a) => ShowChooseColumnsForm());
            // Control.MousePosition is in screen coordinates; PointToClient converts it so the
            // menu opens at the cursor, relative to the grid.
            _contextMenu.Show(_dataGridView, _dataGridView.PointToClient(Control.MousePosition));
        }

        public void ClearContextMenu()
        {
            // With no menu, the null-conditional makes this a no-op, so repeated calls do nothing
            // further.
            _contextMenu?.Dispose();
            _contextMenu = null;
        }

        /// <summary>
        /// Applies the visibility the user chose in an earlier session to the columns' metadata.
        /// </summary>
        public void UpdateColumnMetaDataFromCache(DataGridViewColumnCollection columns)
        {
            var cached = _settingsCacheService.RetrieveUserCustomizedPublishClashColumns();
            foreach (DataGridViewColumn column in columns)
            {
                // Only columns whose Tag is ColumnMetadata marked CanBeHiddenByUser are touched,
                // looked up by DataPropertyName. Columns missing from the cache keep their current
                // visibility. Only the metadata changes here, not DataGridViewColumn.Visible.
                if (column.Tag is ColumnMetadata metadata && metadata.CanBeHiddenByUser && cached.TryGetValue(metadata.DataPropertyName, out var visible))
                {
                    metadata.IsVisible = visible;
                }
            }
        }

        private void ShowChooseColumnsForm()
        {
            // The dialog gets the form's title, or empty text when the grid is on no form; using
            // disposes the dialog once ShowDialog returns.
            using var form = new ChooseColumnsForm(_dataGridView.FindForm()?.Text ?? string.Empty, _dataGridView.Columns, _settingsCacheService, _headers, _analytics);
            if (form.ShowDialog(_owner) == DialogResult.OK)
            {
                _columnsChanged?.Invoke();
            }
        }
    }
}
