// Stand-in for the Welririx search applet (Welririx.Search): a search window (its own page, Views/Search.aspx)
// with a navigation bar, a search view of the caller's and a result grid loaded from the grid's collection.
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.ServerApplication;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    public abstract class SearchApplet : VisualApplet
    {
        public string DefaultTitle { get; set; }

        public Result InitView(bool searchOnOpen)
        {
            return InitView(searchOnOpen, null);
        }

        /// <summary>Opens the search window with the search view; searchOnOpen: search as it opens.</summary>
        public Result InitView(bool searchOnOpen, string viewUrl)
        {
            SaveStateValue("Welririx.Search.OnOpen", searchOnOpen);
            if (viewUrl != null)
                SwapView("SearchView", viewUrl);
            return OpenModalWindow(VContext.AppPath + "/Welririx/Search.aspx", 800, 600, DefaultTitle);
        }

        protected override Result InitialLoad()
        {
            return GetStateValue<bool>("Welririx.Search.OnOpen") ? PerformSearch() : base.InitialLoad();
        }

        public Result OnSearch()
        {
            return PerformSearch();
        }

        public Result PerformSearch()
        {
            return PerformSearch(null, false);
        }

        /// <summary>Loads the grid's collection (its Moniker) with the operatives given.</summary>
        protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Grid grid = All<Grid>(Page).First(g => g.Moniker.Length > 0);
            DBOperativeCollection operatives = new DBOperativeCollection();
            if (wheres != null)
                operatives.AddRange(wheres);
            object collection = ComponentFactory.Create(grid.Moniker, CurrentUser);
            Result result = (Result)collection.GetType().GetMethod("Load", new[] { typeof(DBOperativeCollection) }).Invoke(collection, new object[] { operatives });
            grid.State.DataSource = ((System.Collections.IEnumerable)collection).Cast<object>().ToList();
            return result;
        }

        /// <summary>Leaves out what expired before today (path.field); what has no expiry date stays.</summary>
        public Result AddExpireOperative(DBOperativeCollection ops, string productFamily, string commonID, string field)
        {
            ops.Add(new IDOperativeByCommonID(productFamily, commonID + "." + field, ComparisonOperator.LessThan, DateTime.Today) { Negated = true });
            return Result.Success;
        }
    }
}
