/*
 * Opens the common-date page as a 400 by 300 modal window. On save it reads the CommonDate
 * control, loads the server collection, applies the date to it and then closes the window.
 */
using System;


using Welririx.Core;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
    public class SetCommonDateApplet : ContainedVisualApplet
    {
        protected override string PageUrl
        {
            get
            {
                // Built from VContext.AppPath, so the URL sits under the application root.
                return string.Format("{0}/Core/BatchProcessing/BatchProcessingApplet/SetCommonDate.aspx", VContext.AppPath);
            }
        }

        /// <summary>
        /// Initialize the view
        /// </summary>
        /// <returns>An object containing success or failure information.</returns>
        public override Result InitView()
        {
            return base.OpenModalWindow(this.PageUrl, 400, 300, base.LoadLocalString("PageTitle"));
        }

        /// <summary>
        /// Load the data when the applet is first loaded
        /// </summary>
        /// <returns>An object containing success or failure information</returns> 
        protected override Result InitialLoad()
        {
            return base.InitialLoad();
        }

        public override Result DefaultCloseRule()
        {
            return base.DefaultCloseRule();
        }

        public override Result DefaultSaveRule()
        {
            Result result = Result.Success;

            // Found by a control name that contains "CommonDate".
            System.DateTime commonDate = base.GetControlValContaining<DateTime>("CommonDate");

            // The using block disposes the collection once the save ends, even if a call throws.
            using (IServerCollection servers = ServerApplication.NewComponent<IServerCollection>())
            {
                result = servers.Load();

                // When Load succeeds but finds no data, the date is not set, yet the window still
                // closes.
                if (result.IsSuccess && (!result.IsNoDataFound))
                {
                    // Date drops the time of day, so a value at 14:30 is stored as midnight of the
                    // same day.
                    result = servers.SetCommonDate(commonDate.Date);
                }

                // A failed load or set leaves the window open and returns that failure.
                if (result.IsSuccess)
                    result = base.CloseModalView(ParentDelegate, true);
            }
              
            return result;
        }

    }
    ///#End Region

}
