/*
 * Builds an in-memory data set with two tables, Tests and Clashes, each with a fixed column schema
 * created in the constructor. The two tables are linked through their TestId columns, but only
 * once EndInit runs and finds no relations. TestsAndClashesRow offers typed properties named after
 * the Tests columns, and each property casts the cell value it reads. Callers reach the tables
 * through TestsTable and ClashesTable, which look them up by name.
 */
namespace CalsaTo.Integrations.Navisworks.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using CalsaTo.Integrations.Common;
    using CalsaTo.Integrations.Common.Dtos;
    using CalsaTo.Integrations.Common.Models;

    public class TestsAndClashesDataSet : DataSet
    {
        /// <summary>
        /// A row of the Tests table with typed access to its cells.
        /// </summary>
        public class TestsAndClashesRow : DataRow
        {
            /// <summary>
            /// DataRow instances can only be made from a DataRowBuilder supplied by a table, so
            /// this constructor just passes it on.
            /// </summary>
            internal TestsAndClashesRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each getter casts the raw cell value, so reading a cell that holds DBNull throws
            /// InvalidCastException instead of returning null.
            /// </summary>
            public string TestId { get => (string)this[nameof(TestId)]; set => this[nameof(TestId)] = value; }
            /// <summary>
            /// Unboxing to bool or int in these properties also fails on a DBNull cell, so these
            /// cells must be set before they are read.
            /// </summary>
            public bool Selected { get => (bool)this[nameof(Selected)]; set => this[nameof(Selected)] = value; }
            public string TestName { get => (string)this[nameof(TestName)]; set => this[nameof(TestName)] = value; }
            public string Status { get => (string)this[nameof(Status)]; set => this[nameof(Status)] = value; }
            public int Clashes { get => (int)this[nameof(Clashes)]; set => this[nameof(Clashes)] = value; }
            public int New { get => (int)this[nameof(New)]; set => this[nameof(New)] = value; }
            public int Active { get => (int)this[nameof(Active)]; set => this[nameof(Active)] = value; }
            public int Reviewed { get => (int)this[nameof(Reviewed)]; set => this[nameof(Reviewed)] = value; }
            public int Approved { get => (int)this[nameof(Approved)]; set => this[nameof(Approved)] = value; }
            public int Resolved { get => (int)this[nameof(Resolved)]; set => this[nameof(Resolved)] = value; }
        }

        /// <summary>
        /// The Tests table is added before the Clashes table, and the relation that later links
        /// them expects both names to be present.
        /// </summary>
        public TestsAndClashesDataSet()
        {
            Tables.Clear();

            Tables.Add(CreateTestsTable());
            Tables.Add(CreateClashesTable());
        }

        /// <summary>
        /// Relations.Add with two columns also creates constraints. TestId must then be unique in
        /// Tests, and each non-null Clashes.TestId must match a Tests row, so adding the relation
        /// throws if existing rows break either rule.
        /// </summary>
        private void CreateRelations()
        {
            Relations.Clear();
            Relations.Add(
                Tables["Tests"].Columns["TestId"],
                Tables["Clashes"].Columns["TestId"]);
        }

        private static DataTable CreateTestsTable()
        {
            DataTable testsTable = new DataTable("Tests");
            // The typed properties of TestsAndClashesRow read these columns by name, so renaming a
            // column here breaks the matching property at run time.
            testsTable.Columns.AddRange(new DataColumn[] {
                new DataColumn("TestId", typeof(string)),
                new DataColumn("Selected", typeof(bool)),
                new DataColumn("TestName", typeof(string)),
                new DataColumn("Status", typeof(string)),
                new DataColumn("Clashes", typeof(int)),
                new DataColumn("New", typeof(int)),
                new DataColumn("Active", typeof(int)),
                new DataColumn("Reviewed", typeof(int)),
                new DataColumn("Approved", typeof(int)),
                new DataColumn("Resolved", typeof(int))});

            return testsTable;
        }

        private static DataTable CreateClashesTable()
        {
            DataTable clashesTable = new DataTable("Clashes");
            // Several columns hold object values, such as lists of DTOs or a UserNameDto, so their
            // cells store object references rather than scalar values.
            clashesTable.Columns.AddRange(new DataColumn[] {
                new DataColumn("ClashId", typeof(string)),
                new DataColumn("TestId", typeof(string)),
                new DataColumn("TestName", typeof(string)),
                new DataColumn("ClashName", typeof(string)),
                new DataColumn("Status", typeof(string)),
                new DataColumn("AssignedTo", typeof(string)),
                new DataColumn("Selected", typeof(bool)),
                new DataColumn("CalvarixAction", typeof(string)),
                new DataColumn("CalvarixNumber", typeof(string)),
                CreateNullableDataColumn("CalvarixId", typeof(Guid)),
                new DataColumn("CalvarixStatus", typeof(string)),
                new DataColumn("CalvarixStatusOriginal", typeof(string)),
                new DataColumn("CalvarixPriority", typeof(string)),
                new DataColumn("CalvarixType", typeof(string)),
                CreateNullableDataColumn("CalvarixAssignedTo", typeof(UserNameDto)),
                CreateNullableDataColumn("CalvarixAssignedToOriginal", typeof(string)),
                new DataColumn("CalvarixTitle", typeof(string)),
                new DataColumn("Description", typeof(string)),
                CreateNullableDataColumn("CalvarixDueDate", typeof(DateTime)),
                new DataColumn("CalvarixIssueSet", typeof(List<IssueSetDto>)),
                new DataColumn("CalvarixModels", typeof(List<ModelStack>)),
                new DataColumn("IsInCalvarix", typeof(bool)),
                new DataColumn("AllowedCalvarixIssueStatuses", typeof(List<IssueStatus>)),
                new DataColumn("OpenedIssueSets", typeof(List<IssueSetSummaryDto>)),
                new DataColumn("CanEditCalvarixIssueAssignee", typeof(bool)),
                new DataColumn("CanEditCalvarixIssueCommonData", typeof(bool)),
                new DataColumn("CanEditCalvarixIssueStatus", typeof(bool)),
                new DataColumn("CanEditCalvarixIssueSubjectModels", typeof(bool)),
                new DataColumn("Level", typeof(string)),
                new DataColumn("GridIntersection", typeof(string)),
                new DataColumn("Found", typeof(DateTime)),
                new DataColumn("Distance", typeof(string)),
                new DataColumn("ClashPoint", typeof(string))
            });

            return clashesTable;
        }

        /// <summary>
        /// Sets AllowDBNull explicitly for columns that may legitimately be empty, such as a clash
        /// that has no issue yet and so has no CalvarixId or due date.
        /// </summary>
        private static DataColumn CreateNullableDataColumn(string columnName, Type columnDataType)
        {
            // The object initializer sets AllowDBNull on the new column before it is returned for
            // AddRange.
            return new DataColumn(columnName, columnDataType)
                {
                    AllowDBNull = true
                };
        }

        /// <summary>
        /// The lookup goes by table name, so it depends on the name given in CreateTestsTable, and
        /// the name indexer returns null when no table matches.
        /// </summary>
        public DataTable TestsTable 
        {
            get
            {
                var testsTable = Tables["Tests"];
                return testsTable;
            }
        }

        public DataTable ClashesTable 
        {
            get
            {
                var clashesTable = Tables["Clashes"];
                return clashesTable;
            }
        }

        /// <summary>
        /// Because this method hides rather than overrides the base one, a call made through a
        /// DataSet or ISupportInitialize reference runs only the base EndInit and skips adding the
        /// relation. The Count check keeps repeated calls from adding a duplicate relation, but any
        /// existing relation also stops this one from being added.
        /// </summary>
        public new void EndInit()
        {
            if (Relations.Count == 0)
            {
                this.CreateRelations();
            }

            // The relation is added first, so base initialization finishes with both tables
            // already linked.
            base.EndInit();
        }
    }
}
