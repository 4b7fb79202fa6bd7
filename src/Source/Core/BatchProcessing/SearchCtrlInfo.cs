/*
 * Describes a search field. After the base setup it copies the control's FormatType into format.
 * It drops the binding of any control whose bind is not a direct Job member.
 */
using Welririx.Core.BatchProcessing;
using System;

namespace Welririx.Core.BatchProcessing
{
    public class SearchCtrlInfo : CtrlInfoBase
    {
        public string format = "";

        public override void SetControlProperties(System.Web.UI.Control ctrl)
        {
            base.SetControlProperties(ctrl);

            if (HasProperty("FormatType", ctrl))
            {
                this.format = MethodSet.GetObjectProperty(ctrl, "FormatType").ToString();
            }

            // A null bind is cleared. A non-empty bind is kept only when the text before its last
            // dot is exactly "Job": "Job.JobName" stays, while "JobName" or "Task.Name" clears
            // bind, moniker, productFamily and name. An empty bind leaves the other fields as they
            // are.
            if (this.bind == null || (this.bind.Length > 0 && (this.bind.LastIndexOf(".") < 0 || this.bind.Substring(0, this.bind.LastIndexOf(".")) != "Job")))
            {
                this.bind = "";
                this.moniker = "";
                this.productFamily = "";
                this.name = "";
            }
        }

    }
}
