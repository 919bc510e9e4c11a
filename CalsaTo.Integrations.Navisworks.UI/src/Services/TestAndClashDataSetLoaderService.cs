/*
 * Fills the "Tests" and "Clashes" tables of a TestsAndClashesDataSet from prepared row data. Each
 * fill replaces the table's rows in a bulk load and then commits them. The clashes table also gets
 * a filter row placed first.
 */
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using CalsaTo.Integrations.Navisworks.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data;

namespace CalsaTo.Integrations.Navisworks.UI.Services
{
    internal class TestAndClashDataSetLoaderService
    {
        public void PopulateTestsDataSet(TestsAndClashesDataSet dataSet, List<TestRowData> testRowData)
        {
            var table = dataSet.Tables["Tests"];
            // BeginLoadData suspends notifications, index maintenance and constraints until
            // EndLoadData, which speeds up the bulk fill.
            table.BeginLoadData();
            // Clearing first makes each call replace the table contents rather than append to
            // them.
            table.Rows.Clear();
            foreach (var result in testRowData)
            {
                // Create new row and add it to the table.
                var row = table.NewRow();
                row["TestId"] = result.Id;
                row["Selected"] = result.Selected;
                row["TestName"] = result.Name;
                row["Status"] = result.Status;
                row["Clashes"] = result.Clashes;
                row["New"] = result.New;
                row["Active"] = result.Active;
                row["Reviewed"] = result.Reviewed;
                row["Approved"] = result.Approved;
                row["Resolved"] = result.Resolved;
                table.Rows.Add(row);
            }

            table.EndLoadData();
            // AcceptChanges marks the loaded rows as Unchanged, so later edits are tracked against
            // this load.
            table.AcceptChanges();
        }

        public void PopulateTestResultsDataSet(TestsAndClashesDataSet dataSet, List<ClashTestRowData> clashTestRowData)
        {
            var clashesTable = dataSet.Tables["Clashes"];
            clashesTable.BeginLoadData();
            clashesTable.Rows.Clear();
            foreach (var result in clashTestRowData)
            {
                // Create new row and add it to the table.
                var row = clashesTable.NewRow();
                row["TestId"] = result.TestId;
                row["ClashId"] = result.Id;
                row["ClashName"] = result.ClashName;
                row["TestName"] = result.TestName;
                row["Status"] = result.Status;
                row["AssignedTo"] = result.AssignedTo;
                row["CalvarixAction"] = result.CalvarixAction;
                row["CalvarixStatus"] = result.CalvarixStatus;
                row["CalvarixStatusOriginal"] = result.CalvarixStatusOriginal;
                row["CalvarixType"] = result.CalvarixType;
                row["AllowedCalvarixIssueStatuses"] = result.AllowedCalvarixIssueStatuses;
                row["OpenedIssueSets"] = result.OpenedIssueSets;
                row["CanEditCalvarixIssueAssignee"] = result.CanEditCalvarixIssueAssignee;
                row["CanEditCalvarixIssueCommonData"] = result.CanEditCalvarixIssueCommonData;
                row["CanEditCalvarixIssueStatus"] = result.CanEditCalvarixIssueStatus;
                row["CanEditCalvarixIssueSubjectModels"] = result.CanEditCalvarixIssueSubjectModels;
                row["CalvarixAssignedTo"] = result.CalvarixAssignedTo;
                row["CalvarixAssignedToOriginal"] = result.CalvarixAssignedToOriginal;
                // Nullable values are stored as DBNull.Value, the DataTable's marker for a missing
                // value.
                row["CalvarixDueDate"] = (object)result.CalvarixDueDate ?? DBNull.Value;
                row["CalvarixIssueSet"] = result.CalvarixIssueSet;
                // A clash without a platform issue gets DBNull here rather than null.
                row["CalvarixId"] = (object)result.CalvarixIssueId ?? DBNull.Value;
                row["CalvarixTitle"] = result.CalvarixTitle;
                row["Description"] = result.Description;
                row["Level"] = result.Level;
                row["GridIntersection"] = result.GridIntersection;
                // A missing found date is also stored as DBNull.Value.
                row["Found"] = (object)result.DateFound ?? DBNull.Value;
                row["Distance"] = result.Distance;
                row["ClashPoint"] = result.ClashPoint;
                row["CalvarixPriority"] = result.CalvarixPriority;
                row["CalvarixNumber"] = result.CalvarixNumber;
                row["CalvarixModels"] = result.CalvarixModels;
                row["IsInCalvarix"] = result.InCalvarix;
                clashesTable.Rows.Add(row);
            }

            // The filter row is inserted after all data rows, at index 0, so it is always the
            // table's first row.
            clashesTable.Rows.InsertAt(CreateFilterRow(clashesTable), 0);
            clashesTable.EndLoadData();
            // Committing after EndLoadData also marks the filter row as Unchanged, along with the
            // data rows.
            clashesTable.AcceptChanges();
        }

        /// <summary>
        /// The filter row carries the sentinel id in both key columns, blank text in its display
        /// cells and DBNull in its date, model and issue set cells. Columns not set here keep their
        /// column defaults.
        /// </summary>
        private DataRow CreateFilterRow(DataTable clashesTable)
        {
            var filterRow = clashesTable.NewRow();
            filterRow["TestId"] = ClashGridConstants.FilterRowId;
            filterRow["ClashId"] = ClashGridConstants.FilterRowId;
            filterRow["Selected"] = false;
            filterRow["ClashName"] = string.Empty;
            filterRow["Status"] = string.Empty;
            filterRow["Level"] = string.Empty;
            filterRow["GridIntersection"] = string.Empty;
            filterRow["Found"] = DBNull.Value;
            filterRow["Distance"] = string.Empty;
            filterRow["ClashPoint"] = string.Empty;
            filterRow["CalvarixDueDate"] = DBNull.Value;
            filterRow["CalvarixPriority"] = string.Empty;
            filterRow["CalvarixModels"] = DBNull.Value;
            filterRow["CalvarixIssueSet"] = DBNull.Value;
            return filterRow;
        }
    }
}
