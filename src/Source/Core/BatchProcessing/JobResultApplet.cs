/*
 * Gives the bulk-update result base class the fixed settings for the job error view: which grid
 * holds the errors, an 800 by 600 window, the title, and the page to show.
 */
using Welririx.Core;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.Core.BatchProcessing
{
    ///#Region "Class JobResultApplet"

    public class JobResultApplet : BulkUpdateResultApplet
    {
        ///#Region "Data elements"
        protected override string ErrorGridId
        {
            get
            {
                // Must match the Grid field named specificErrors on the JobResult page.
                return "specificErrors";
            }
        }
        protected override int Height
        {
            get
            {
                return 600;
            }
        }

        protected override string Title
        {
            get
            {
                return "Errors";
            }
        }

        protected override string ViewPage
        {
            get
            {
                // The page path comes from the base class, so JobResult.aspx must sit under that
                // path.
                return base.PagePath + "/JobResult.aspx";
            }
        }

        protected override int Width
        {
            get
            {
                return 800;
            }
        }
        ///#End Region


    }
    ///#End Region
}
