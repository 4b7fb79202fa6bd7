/*
 * User control holding schedule inputs: two radio buttons, a schedule-type drop-down, and edit
 * boxes for skip days, starting, effective and expiry dates, and minimum and maximum days. OnInit
 * attaches an empty Page_Load to Load before calling the base OnInit. The control itself reads and
 * checks none of its inputs.
 */
namespace Welririx.Core.BatchProcessing
{
    using System;
    using System.Web;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Welririx.UI.Web.Controls;

    public class ScheduleOnce : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.RadioButton rbEveryXDays;

        protected Welririx.UI.Web.Controls.Label Label1;

        protected Welririx.UI.Web.Controls.EditBox ebSkipDays;

        protected Welririx.UI.Web.Controls.EditBox ebStartingDate;

        protected Welririx.UI.Web.Controls.DropDownBox ddbScheduleType;

        protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;

        protected Welririx.UI.Web.Controls.EditBox ebMinDays;

        protected Welririx.UI.Web.Controls.EditBox ebExpireDate;

        protected Welririx.UI.Web.Controls.EditBox ebMaxDays;

        protected Welririx.UI.Web.Controls.RadioButton rbEveryWeekday;

        /// <summary>
        /// Empty: nothing runs on load, on first request or postback.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
        }

        override protected void OnInit(EventArgs e)
        {
            // Wiring happens before base.OnInit, so the handler is attached long before Load is
            // raised.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            Load += new EventHandler(Page_Load);
        }
    }
}
