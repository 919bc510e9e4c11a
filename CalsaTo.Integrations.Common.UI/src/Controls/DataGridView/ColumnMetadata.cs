/*
 * Describes data grid columns as fixed settings objects that can only be built through the static
 * factory methods, because the constructor is private. Each factory fixes the column type and
 * value type, and chooses which optional flags the caller may set. The rest are left at the
 * constructor defaults. IsVisible is the only property that can change after creation.
 * CreateFilterForColumn pairs an existing description with a filter value.
 */
using System;

namespace CalsaTo.Integrations.Common.UI.Controls.DataGridView
{
    public class ColumnMetadata
    {
        public string DataPropertyName { get;  }
        public string HeaderText { get;  }
        /// <summary>
        /// Filled from the factories' contentEditable argument; CreateCheckbox always passes true
        /// and CreateHidden always false.
        /// </summary>
        public bool ClashContentEditable { get; }
        /// <summary>
        /// Filled from the factories' filterable argument; CreateCheckbox and CreateHidden always
        /// pass false.
        /// </summary>
        public bool FilterContentEditable { get; }

        public ColumnType ColumnType { get; }
        
        /// <summary>
        /// Only the Date, SingleList, MultiList and IssueSetsMultiList factories expose
        /// copyChangeToSelectedRows, so text, hidden and checkbox columns always have this false.
        /// </summary>
        public bool AllowBulkCopy { get; }

        /// <summary>
        /// Only CreateText lets a caller set this; every other factory leaves it false.
        /// </summary>
        public bool IsReadOnly { get; }
        public bool IsFrozen { get; }
        /// <summary>
        /// Set to string for text and hidden columns, DateTime for dates and bool for checkboxes;
        /// list factories take it from the caller.
        /// </summary>
        public Type ValueType { get; }

        public int MinimumWidth { get; }

        /// <summary>
        /// Only CreateText and CreateCheckbox expose this, so date, list and hidden columns stay
        /// sortable.
        /// </summary>
        public bool IsSortable { get; }
        /// <summary>
        /// The only settable property, so a column can be shown or hidden after creation while
        /// every other setting stays fixed.
        /// </summary>
        public bool IsVisible { get; set; }

        public bool CanBeHiddenByUser { get;  }
        /// <summary>
        /// CreateHidden always sets this true; CreateCheckbox is the only other factory that lets
        /// the caller choose it.
        /// </summary>
        public bool ForceHideFromShowHideForm { get; }

        /// <summary>
        /// Worked out from the header text on every read: "Name*" is mandatory and "Name" is not;
        /// checkbox columns, whose header is empty, never are.
        /// </summary>
        public bool IsMandatoryField => this.HeaderText.EndsWith("*");

        /// <summary>
        /// Every flag after valueType has a default, so each factory names only the settings it
        /// changes, mostly as named arguments.
        /// </summary>
        private ColumnMetadata(
            string dataPropertyName, 
            string headerText, 
            bool clashContentEditable, 
            bool filterContentEditable, 
            ColumnType columnType, 
            Type valueType,
            bool copyChangeToSelectedRows = false,
            bool isReadOnly = false,
            int minimumWidth = 0,
            bool isSortable = true,
            bool isVisible = true,
            bool canBeHiddenByUser = false,
            bool forceHideFromShowHideForm = false,
            bool isFrozen = false)
        {
            this.DataPropertyName = dataPropertyName;
            this.HeaderText = headerText;
            this.ClashContentEditable = clashContentEditable;
            FilterContentEditable = filterContentEditable;
            this.ColumnType = columnType;
            this.ValueType = valueType;
            // The factory parameter copyChangeToSelectedRows is stored under the name
            // AllowBulkCopy.
            this.AllowBulkCopy = copyChangeToSelectedRows;
            this.IsReadOnly = isReadOnly;
            this.MinimumWidth = minimumWidth;
            this.IsSortable = isSortable;
            this.IsVisible = isVisible;
            this.CanBeHiddenByUser = canBeHiddenByUser;
            this.ForceHideFromShowHideForm = forceHideFromShowHideForm;
            this.IsFrozen = isFrozen;
        }

        /// <summary>
        /// Uses the property name as the header, a string value type, no editing or filtering,
        /// starts invisible and is kept out of the show/hide form.
        /// </summary>
        public static ColumnMetadata CreateHidden(string dataPropertyName)
        {
            return new ColumnMetadata(dataPropertyName, dataPropertyName, false, false, ColumnType.Hidden, typeof(string), isVisible: false, forceHideFromShowHideForm: true);
        }

        public static ColumnMetadata CreateText(
            string dataPropertyName, 
            string headerText,
            bool contentEditable, 
            bool filterable, 
            bool isReadOnly = false, 
            int minimumWidth = 0, 
            bool isSortable = true, 
            bool canBeHiddenByUser = false,
            bool isVisible=true,
            bool isFrozen = false)
        {

            // Text columns are always string-typed and cannot turn on bulk copy.
            return new ColumnMetadata(dataPropertyName, 
                                        headerText,
                                        contentEditable, 
                                        filterable, 
                                        ColumnType.Text, 
                                        typeof(string),
                                        isReadOnly: isReadOnly,
                                        minimumWidth: minimumWidth,
                                        isSortable: isSortable,
                                        isVisible: isVisible,
                                        canBeHiddenByUser: canBeHiddenByUser,
                                        isFrozen: isFrozen);

        }

        public static ColumnMetadata CreateDate(string dataPropertyName, 
                                                string headerText, 
                                                bool contentEditable, 
                                                bool filterable,
                                                bool copyChangeToSelectedRows = false,
                                                int minimumWidth = 0,
                                                bool canBeHiddenByUser = false,
                                                bool isVisible = true,
                                                bool isFrozen = false)
        {
            // copyChangeToSelectedRows is passed by position into the slot right after valueType,
            // so reordering the constructor's optional parameters would silently rebind it.
            return new ColumnMetadata(dataPropertyName, 
                                        headerText, 
                                        contentEditable, 
                                        filterable, 
                                        ColumnType.Date, 
                                        typeof(DateTime),
                                        copyChangeToSelectedRows,
                                        minimumWidth: minimumWidth,
                                        canBeHiddenByUser: canBeHiddenByUser,
                                        isVisible: isVisible,
                                        isFrozen: isFrozen);
        }

        /// <summary>
        /// Offers no isVisible or isSortable option, so single-list columns always start visible
        /// and sortable.
        /// </summary>
        public static ColumnMetadata CreateSingleList(string dataPropertyName, 
                                                    string headerText, 
                                                    bool contentEditable, 
                                                    bool filterable, 
                                                    Type valueType, 
                                                    bool copyChangeToSelectedRows=false,
                                                    int minimumWidth = 0,
                                                    bool canBeHiddenByUser = false,
                                                    bool isFrozen = false)
        {
            return new ColumnMetadata(dataPropertyName,
                                        headerText,
                                        contentEditable,
                                        filterable,
                                        ColumnType.SingleList,
                                        valueType,
                                        copyChangeToSelectedRows,
                                        minimumWidth: minimumWidth,
                                        canBeHiddenByUser: canBeHiddenByUser,
                                        isFrozen: isFrozen);
        }

        /// <summary>
        /// Offers neither isFrozen nor isVisible, so these columns start unfrozen and visible.
        /// </summary>
        public static ColumnMetadata CreateMultiList(string dataPropertyName, 
                                                    string headerText, 
                                                    bool contentEditable, 
                                                    bool filterable, 
                                                    Type valueType, 
                                                    bool copyChangeToSelectedRows=false,
                                                    int minimumWidth = 0,
                                                    bool canBeHiddenByUser = false) 
        {

            return new ColumnMetadata(dataPropertyName, headerText, contentEditable, filterable, ColumnType.MultiSelectModelStackList, valueType, copyChangeToSelectedRows, 
                                        minimumWidth: minimumWidth, canBeHiddenByUser: canBeHiddenByUser);
        }

        /// <summary>
        /// Same options as CreateMultiList; only the column type differs.
        /// </summary>
        public static ColumnMetadata CreateIssueSetsMultiList(string dataPropertyName,
                                                    string headerText, 
                                                    bool contentEditable, 
                                                    bool filterable, Type valueType, 
                                                    bool copyChangeToSelectedRows=false,
                                                    int minimumWidth = 0,
                                                    bool canBeHiddenByUser = false)
        {
            return new ColumnMetadata(dataPropertyName, headerText, contentEditable, filterable, ColumnType.MultiSelectIssueSetList, valueType, copyChangeToSelectedRows,
                                        minimumWidth: minimumWidth, canBeHiddenByUser: canBeHiddenByUser);
        }


        /// <summary>
        /// Checkbox columns have an empty header and a bool value type, are always marked
        /// content-editable and are never filterable.
        /// </summary>
        public static ColumnMetadata CreateCheckbox(string dataPropertyName, 
                                                    int minimumWidth = 0, 
                                                    bool isSortable = true, 
                                                    bool canBeHiddenByUser = false,
                                                    bool forceHideFromShowHideForm = false,
                                                    bool isFrozen = false)
        {
            return new ColumnMetadata(dataPropertyName, string.Empty, true, false, ColumnType.Checkbox, typeof(bool),  minimumWidth: minimumWidth, 
                                        isSortable: isSortable, canBeHiddenByUser: canBeHiddenByUser, forceHideFromShowHideForm: forceHideFromShowHideForm, isFrozen: isFrozen);
        }

        /// <summary>
        /// Wraps this same instance together with the given value; T is unconstrained, so any
        /// filter value type is accepted.
        /// </summary>
        public FilterColumnMetadata<T> CreateFilterForColumn<T>(T filterValue)
        {
            return new FilterColumnMetadata<T>(this, filterValue);
        }
    }
}
