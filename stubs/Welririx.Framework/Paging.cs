// Stand-in for the Welririx data paging: a pager runs a query a page at a time into a DataView.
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

    public class DataViewPager : DataView
    {
        public virtual void RefreshPage() { throw new NotImplementedException(); }
    }

    public class FreeFormPager : DataViewPager
    {
        public FreeFormPager(string select, string from, string where, string orderBy, CDBProvider provider)
        {
            Select = select;
            From = from;
            Where = where;
            OrderBy = orderBy;
            Params = new List<DBParameter>();
        }

        public string Select { get; set; }
        public string From { get; set; }
        public string Where { get; set; }
        public string OrderBy { get; set; }
        public List<DBParameter> Params { get; private set; }
        public SortItem[] CurrentSort { get; set; }
        public int MaxRecords { get { return 1000; } }
        public DataTable DataTable { get { throw new NotImplementedException(); } }
        public int LoadPage(int start, int count) { throw new NotImplementedException(); }
        public void SetSortFieldTransformation(Func<string, string> transform) { throw new NotImplementedException(); }
        public event EventHandler<PagerEventArgs> BeforePage;
        public event EventHandler<PagerEventArgs> AfterPage;
    }
}
