// Stand-in for the Welririx data paging: a pager runs a query (select, from, where, order by, parameters)
// a page at a time into the table of a DataView; sorting by a field runs it again.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data;

namespace Welririx.Core.Data.Paging
{
    public class PagerEventArgs : EventArgs
    {
    }

    public class SortItem
    {
        public string Field { get; set; }
        public OrderByDirection Direction { get; set; }
    }

    public abstract class DataViewPager : DataView
    {
        protected DataViewPager()
        {
            Table = new DataTable("Page");
        }

        public SortItem[] CurrentSort { get; set; }

        /// <summary>Loads the current page again (after a sort, or to show changes).</summary>
        public abstract void RefreshPage();

        /// <summary>Sorts by the field: ascending, or the other way when it already is.</summary>
        public void Sort(string field)
        {
            bool ascending = CurrentSort == null || CurrentSort[0].Field != field || CurrentSort[0].Direction == OrderByDirection.Descending;
            CurrentSort = new[] { new SortItem { Field = field, Direction = ascending ? OrderByDirection.Ascending : OrderByDirection.Descending } };
            RefreshPage();
        }
    }

    public class FreeFormPager : DataViewPager
    {
        private readonly CDBProvider provider;
        private Func<string, string> sortTransform = s => s;
        private int start;
        private int count;

        public FreeFormPager(string select, string from, string where, string orderBy, CDBProvider provider)
        {
            Select = select;
            From = from;
            Where = where;
            OrderBy = orderBy;
            Params = new List<DBParameter>();
            this.provider = provider;
        }

        public string Select { get; set; }
        public string From { get; set; }
        public string Where { get; set; }
        public string OrderBy { get; set; }
        public List<DBParameter> Params { get; private set; }
        public int MaxRecords { get { return 1000; } }
        public DataTable DataTable { get { return Table; } }

        public event EventHandler<PagerEventArgs> BeforePage;
        public event EventHandler<PagerEventArgs> AfterPage;

        public void SetSortFieldTransformation(Func<string, string> transform)
        {
            sortTransform = transform;
        }

        /// <summary>Runs the query for count records from start; returns how many it read.</summary>
        public int LoadPage(int start, int count)
        {
            this.start = start;
            this.count = count;
            if (BeforePage != null) BeforePage(this, new PagerEventArgs());
            DataTable page = provider.Query(Select + From + " WHERE " + Where + OrderBy
                + string.Format(" LIMIT {0} OFFSET {1}", count, start), Params);
            Table.Rows.Clear();
            foreach (DataColumn column in page.Columns)
                if (!Table.Columns.Contains(column.ColumnName))
                    Table.Columns.Add(column.ColumnName, typeof(object));
            foreach (DataRow row in page.Rows)
            {
                DataRow copy = Table.NewRow();
                foreach (DataColumn column in page.Columns)
                    copy[column.ColumnName] = row[column];
                Table.Rows.Add(copy);
            }
            Table.AcceptChanges();
            if (AfterPage != null) AfterPage(this, new PagerEventArgs());
            return Table.Rows.Count;
        }

        public override void RefreshPage()
        {
            if (CurrentSort != null && CurrentSort.Length > 0)
                OrderBy = " ORDER BY " + sortTransform(CurrentSort[0].Field) + (CurrentSort[0].Direction == OrderByDirection.Ascending ? " ASC" : " DESC");
            LoadPage(start, count);
        }
    }
}
