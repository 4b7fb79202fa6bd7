/*
 * Walks a control tree and records matching controls as T entries in this list, so the resulting
 * entries mirror the page's search ranges, grids and bound controls. SearchRange and Grid controls
 * each get an entry plus a child CtrlInfoList for their edit boxes or columns. IBinding controls
 * are passed to the single-control Add<T> overload. Other containers are searched recursively into
 * this same list. The first failing Result stops the walk, and any exception becomes an error
 * Result.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
    public class CtrlInfoList : CtrlInfoListBase
    {
        public override Result Add<T>(ControlCollection controls)
        {
            Result result = Result.Success;
            try
            {
                foreach (Control control in controls)
                {
                    // The parent entry is added before its items are processed, so it precedes
                    // their entries even if a child later fails.
                    if (control is SearchRange)
                    {
                        T ctrlInfo = new T();
                        ctrlInfo.SetControlProperties(control);
                        Add(ctrlInfo);

                        if (((SearchRange)control).Items.Count > 0)
                        {
                            CtrlInfoList childCtrlinfoList = new CtrlInfoList();
                            ctrlInfo.children = childCtrlinfoList;

                            foreach (EditBox editBox in ((SearchRange)control).Items)
                            {
                                // A failing item ends this inner loop, and the same failed result
                                // then stops the outer loop at the check below.
                                result = childCtrlinfoList.Add<T>(editBox);
                                if (!result.IsSuccess)
                                    break;
                            }
                        }
                    }
                    else if (control is Grid)
                    {
                        T ctrlInfo = new T();
                        ctrlInfo.SetControlProperties(control);
                        Add(ctrlInfo);

                        if (((Grid)control).Columns.Count > 0)
                        {
                            CtrlInfoList childCtrlinfoList = new CtrlInfoList();
                            ctrlInfo.children = childCtrlinfoList;

                            foreach (GridColumn gridColumn in ((Grid)control).Columns)
                            {
                                T childCtrlInfo = new T();
                                childCtrlInfo.SetControlProperties(gridColumn);
                                // Column entries are built directly rather than through Add<T>,
                                // with type set from the column's DataType as text.
                                childCtrlInfo.type = gridColumn.DataType.ToString();
                                ctrlInfo.children.Add(childCtrlInfo);
                            }
                        }
                    }
                    else if (control is IBinding)
                    {
                        result = Add<T>(control);
                    }
                    else if (control.HasControls())
                    {
                        // Plain containers get no entry of their own; their matching descendants
                        // are flattened into this same list.
                        result = Add<T>(control.Controls);
                    }

                    // Controls matching no branch leave result unchanged, so they are skipped
                    // without ending the walk.
                    if (!result.IsSuccess)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Entries added before the exception stay in the list.
                result = new Result(-1L, ResultSeverity.Error, ex);
            }
            return result;
        }
    }
}
