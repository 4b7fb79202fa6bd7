/*
 * Marks a control as a grid so page-control searches can pick it out by type, and otherwise does
 * only the base property setup.
 */
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
    public class GridCtrlInfo: CtrlInfoBase
    {
        public override void SetControlProperties(System.Web.UI.Control ctrl)
        {
            base.SetControlProperties(ctrl);
        }
    }
}
