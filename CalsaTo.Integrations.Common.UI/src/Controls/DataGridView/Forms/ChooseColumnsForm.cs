/*
 * Lets the user choose which grid columns are visible from a checklist, with optional subheading
 * rows placed above some columns. The constructor builds the list from the grid's columns, sets
 * each box from its ColumnMetadata and locks the boxes of mandatory or non-hideable columns. While
 * the dialog is open, the ItemCheck handler only records which columns the user touched, and
 * nothing is written yet. OK copies the box states into the metadata, saves the touched columns'
 * states to the settings cache, sends analytics events and closes. Cancel closes without writing
 * anything.
 */
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.UI.Controls.CheckedListBoxDisabled;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Common.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView.Forms
{
    public partial class ChooseColumnsForm : Form
    {
        /// <summary>
        /// Keys (DataPropertyName) of columns whose state is saved to the cache: the keys saved
        /// before, plus any column the user toggles in this dialog.
        /// </summary>
        private readonly List<string> _columnsToSave;
        private readonly SettingsCacheService _settingsCacheService;
        /// <summary>
        /// True while the list is being bound and filled, so that check changes made by code are
        /// not counted as user toggles.
        /// </summary>
        private bool isLoading;
        private readonly Analytics _analytics;

        public ChooseColumnsForm(string title, DataGridViewColumnCollection columns,
            SettingsCacheService settingsCacheService,List<SubheadingRow> headers, Analytics analytics)
        {
            InitializeComponent();
            _settingsCacheService = settingsCacheService;
            _analytics = analytics;
            _columnsToSave = InitializeColumnsToSave();

            Text = title;

            // Set before filling, because the SetItemChecked calls in FillFromColumnMetaData raise
            // ItemCheck as well.
            isLoading = true;
            clbColumns.DataSource = FilterColumnsToShow(columns,  headers);
            clbColumns.DisplayMember = nameof(DataGridViewColumn.HeaderText);
            clbColumns.ItemCheck += ClbColumns_ItemCheck;

            FillFromColumnMetaData();
            isLoading = false;
        }
        
        private List<string> InitializeColumnsToSave()
        {
            return _settingsCacheService.RetrieveUserCustomizedPublishClashColumns().Select(x => x.Key).ToList();
        }

        /// <summary>
        /// Builds the checklist items in grid order. When a subheading names a column's
        /// DataPropertyName, a synthetic column holding the subheading text is placed just before
        /// that column. That synthetic column has no Tag, so the other methods see null metadata
        /// and skip it. The subheading is added even when its column is left out by
        /// ForceHideFromShowHideForm.
        /// </summary>
        private List<DataGridViewColumn> FilterColumnsToShow(DataGridViewColumnCollection columns,  List<SubheadingRow> headers)
        {
            var filteredColumnList = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in columns)

            {
                ColumnMetadata cmd = (ColumnMetadata) column.Tag;
                if (headers != null)
                {
                    var subheading = headers.Where(x =>
                        x.DataPropertyNameHeaderAppearsAbove == cmd.DataPropertyName).FirstOrDefault();

                    if (!string.IsNullOrEmpty(subheading.HeaderText))
                    {
                        filteredColumnList.Add(new DataGridViewColumn
                        {
                            DataPropertyName = "HEADER",
                            HeaderText = subheading.HeaderText,
                        });
                    }
                }

                if (!cmd.ForceHideFromShowHideForm)
                {
                   filteredColumnList.Add(column);
                }
            }

            return filteredColumnList;
        }
        
        private void FillFromColumnMetaData()
        {
            for (var i = 0; i < clbColumns.Items.Count; i++)
            {
                ColumnMetadata cmd =
                    (ColumnMetadata) ((DataGridViewColumn) clbColumns.Items[i]).Tag;

                if (cmd == null)
                {
                    continue;
                }

                // Each box starts from the column's current visibility, and synthetic header rows
                // are skipped above.
                var visible = Convert.ToBoolean(cmd.IsVisible);
                if (ShouldCheckboxBeDisabled(cmd))
                {
                    clbColumns.SetItemCheckedDisabled(i, visible);
                }
                else
                {
                    clbColumns.SetItemChecked(i, visible);
                }
            }
        }

        /// <summary>
        /// A column that is mandatory, or that the user may not hide, keeps a fixed, disabled box.
        /// </summary>
        private bool ShouldCheckboxBeDisabled(ColumnMetadata cmd)
        {
            return cmd.IsMandatoryField || cmd.CanBeHiddenByUser==false;
        }

        private void ClbColumns_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (isLoading)
            {
                return;
            }

            ColumnMetadata cmd =
                (ColumnMetadata) ((DataGridViewColumn) clbColumns.Items[e.Index]).Tag;
            
            if (cmd == null)
            {
                return;
            }

            // A locked box is forced back to its metadata visibility, so a click cannot change its
            // state.
            if (ShouldCheckboxBeDisabled(cmd))
            {
                var visible = Convert.ToBoolean(cmd.IsVisible);
                e.NewValue = visible ? CheckState.Checked : CheckState.Unchecked;
                clbColumns.SetItemCheckedDisabled(e.Index, visible);
                return;
            }

            // Only the key is recorded here; the value saved later is the box state at the moment
            // OK is pressed. For example, a column toggled twice is still saved, with its final
            // state.
            if (!_columnsToSave.Contains(cmd.DataPropertyName))
            {
                _columnsToSave.Add(cmd.DataPropertyName);
            }
        }

        /// <summary>
        /// Closes without touching the metadata or the cache, so any toggles made in this dialog
        /// are dropped.
        /// </summary>
        private void butCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            // The column's metadata changes on OK, not as soon as the box changes.
            for (var i = 0; i < clbColumns.Items.Count; i++)
            {
                var cmd = (ColumnMetadata) ((DataGridViewColumn) clbColumns.Items[i]).Tag;
                if (cmd != null && !ShouldCheckboxBeDisabled(cmd))
                {
                    cmd.IsVisible = clbColumns.GetItemCheckState(i) == CheckState.Checked;
                }
            }

            // The metadata is updated first; the cache save and the analytics both read the check
            // states of the list, not the metadata.
            SaveToCache();
            SendEventsToAnalytics();
            Close();
        }

        /// <summary>
        /// Saves a map from DataPropertyName to the CheckState name, such as "Checked" or
        /// "Unchecked", only for keys in _columnsToSave. A locked column is included if its key is
        /// in that list.
        /// </summary>
        private void SaveToCache()
        {
            var whatToSave = new Dictionary<string, string>();
            for (var i = 0; i < clbColumns.Items.Count; i++)
            {
                var checkbox = (DataGridViewColumn) clbColumns.Items[i];
                ColumnMetadata cmd = (ColumnMetadata) checkbox.Tag;

                if (cmd != null && _columnsToSave.Contains(cmd.DataPropertyName))
                {
                    whatToSave.Add(cmd.DataPropertyName, clbColumns.GetItemCheckState(i).ToString());
                }
            }

            _settingsCacheService.SaveUserCustomizedPublishClashColumns(whatToSave);
        }

        /// <summary>
        /// Sends one event for each editable column that is checked when OK is pressed, whether or
        /// not the user changed it. Unchecked columns and locked columns send no event.
        /// </summary>
        private void SendEventsToAnalytics()
        {
            for (var i = 0; i < clbColumns.Items.Count; i++)
            {
                var checkbox = (DataGridViewColumn) clbColumns.Items[i];
                var cmd = (ColumnMetadata) checkbox.Tag;
                bool checkboxRemainedChecked = clbColumns.GetItemCheckState(i) == CheckState.Checked;
                
                if (cmd != null && checkboxRemainedChecked && ShouldCheckboxBeDisabled(cmd) == false)
                {  
                    _analytics.IssuesFromClashesClickedChooseColumnMessage(Areas.IssuesFromClashes, cmd.HeaderText);
                }
            }
        }
    }
}
