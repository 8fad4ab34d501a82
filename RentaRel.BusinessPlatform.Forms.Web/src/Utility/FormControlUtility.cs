/*
 * Decides whether a form control is rendered and then hides or shows the ASP.NET web controls
 * behind it in the way a HidingMode asks for. The public overloads first settle the
 * WebBaseControl's IsRendered flag, get a visibility from computed visibility, a dynamic value or
 * a rights check, and pass it to the private bool-based SetControlVisibility. That method hands
 * the work to an enclosing WebTabControl when the control sits in a Tab. Otherwise it changes
 * Visible, changes inline display or visibility styles, or hides the nearest Row or Cell. The
 * class also builds the focus and mark-dirty attribute pairs and plain VersionId copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.Controls;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Forms.Web.Utility
{
    public static class FormControlUtility
    {
        internal const string CI_MARK_AS_CLEAN = "MARK_AS_CLEAN";

        internal const string CSS_DIV_DEFAULT = "CSS_DD";
        internal const string CSS_DIV_DEFAULT_COMBO = "CSS_DDNP";


        /// <summary>
        /// Key and value of the attribute returned by GetFocusControlAttribute; the value is a
        /// single space.
        /// </summary>
        public static readonly string FocusControlAttributeKey = "f";
        public static readonly string FocusControlAttributeValue = " ";

        /// <summary>
        /// Key and value of the attribute returned by GetMarkDirtyAttribute; the value is a single
        /// space.
        /// </summary>
        public static readonly string MarkDirtyAttributeKey = "md";
        public static readonly string MarkDirtylAttributeValue = " ";

        /// <summary>
        /// Filters out null entries before running the action, so arrays built around one
        /// possibly-null control can be passed without a null check.
        /// </summary>
        private static readonly Action<WebControl[], Action<WebControl>> DoForAll = (a_webControls, a_action) =>
            a_webControls.Where(x => x != null).ToList().ForEach(a_action);

        /// <summary>
        /// Wraps the single control in an array so it goes through the same path as the params
        /// overload.
        /// </summary>
        public static void SetControlVisibility(HidingMode a_mode, WebBaseControl a_control,
            System.Web.UI.WebControls.WebControl a_controlToHide)
        {
            SetControlVisibility(a_mode, a_control, new [] { a_controlToHide });
        }

        public static void SetControlVisibility(HidingMode a_mode, WebBaseControl a_control,
            params WebControl[] a_controlsToHide)
        {
            // Once IsRendered has been set to false explicitly it stays false and nothing else
            // runs; only null or true go on to a fresh visibility computation.
            if (a_control.IsRendered.HasValue)
            {
                if (a_control.IsRendered == false)
                {
                    a_control.IsRendered = false;
                    return;
                }
            }

            a_control.IsRendered = true;

            // Fills ComputedControlVisibility, whose Value is read next, so this call must come
            // before that read.
            a_control.ComputeControlVisibility();

            var isVisible = a_control.ComputedControlVisibility.Value;
            // Only Visibility and ControlRemoving drop the control from rendering; the style-based
            // modes keep it rendered and only hide it on the client.
            if (isVisible == false && (a_mode == HidingMode.Visibility || a_mode == HidingMode.ControlRemoving))
            {
                a_control.IsRendered = false;
            }

            SetControlVisibility(isVisible, a_mode, a_control, a_controlsToHide);
        }
        
        /// <summary>
        /// Ignores a_isVisible and uses the control's computed visibility instead.
        /// </summary>
        [Obsolete]
        public static void SetControlVisibility(DynamicValue<bool> a_isVisible, HidingMode a_mode, WebBaseControl a_control,
            WebControl a_controlToHide)
        {
            SetControlVisibility(a_mode, a_control, new[] { a_controlToHide });
        }

        [Obsolete]
        public static void SetControlVisibility(DynamicValue<bool> a_isVisible, HidingMode a_mode, WebBaseControl a_control,
            WebControl[] a_controlsToHide)
        {
            SetControlVisibility(a_mode, a_control, a_controlsToHide);
        }
        
        /// <summary>
        /// Resets IsRendered to true first, even if it was false. It does nothing more when the
        /// dynamic value is null or empty, so the controls to hide are left as they are.
        /// </summary>
        [Obsolete]
        public static void SetControlVisibility(DynamicValue<bool> a_isVisible, HidingMode a_mode, WebBaseControl a_control,
            IDynamicValueContext a_controlWithConfiguration, WebControl a_controlToHide)
        {
            a_control.IsRendered = true;
            if (!DynamicValue.IsNullOrEmpty(a_isVisible))
            {
                // The value is evaluated against the configuration context passed in, not against
                // a_control.
                var isVisible = a_isVisible.GetValue(a_controlWithConfiguration);
                if (!isVisible && (a_mode == HidingMode.Visibility || a_mode == HidingMode.ControlRemoving))
                {
                    a_control.IsRendered = false;
                }

                SetControlVisibility(isVisible, a_mode, a_control, a_controlToHide);
            }
        }
        
        [Obsolete]
        public static void SetControlVisibility(DynamicValue<VersionId> a_right, HidingMode a_mode,
            WebBaseControl a_control, WebControl a_controlToHide)
        {
            if (a_control.IsRendered.HasValue)
            {
                if (a_control.IsRendered == false)
                {
                    a_control.IsRendered = false;
                    return;
                }
            }

            a_control.IsRendered = true;

            // A missing or empty right yields null, which counts as visible below.
            var right = DynamicValue.IsNullOrEmpty(a_right) ? null : a_right.GetValue(a_control);

            var rightsClient = ObjectBuilder.GetInstance<IRightsClient>();
            var isVisible = right == null || rightsClient.CheckRights(right.Id);
            // Only the denied case changes anything, and it always uses Visibility mode whatever
            // a_mode is; a granted right leaves the controls untouched apart from IsRendered =
            // true.
            if (!isVisible)
            {
                a_control.IsRendered = false;
                SetControlVisibility(isVisible, HidingMode.Visibility, a_control, a_controlToHide);
            }
        }

        /// <summary>
        /// Returns a new VersionId that carries only the Id of the base version; a_context is not
        /// used.
        /// </summary>
        public static VersionId ComputeVersionId(VersionId a_baseVersion, WebBaseControl a_context)
        {
            return new VersionId(a_baseVersion.Id);
        }

        /// <summary>
        /// Evaluates the dynamic value against a_context and copies its Id into a new VersionId.
        /// </summary>
        public static VersionId ComputeVersionId(DynamicValue<VersionId> a_baseVersion, WebBaseControl a_context)
        {
            return new VersionId(a_baseVersion.GetValue(a_context).Id);
        }

        public static KeyValuePair<string, string> GetFocusControlAttribute()
        {
            return new KeyValuePair<string, string>(FocusControlAttributeKey, FocusControlAttributeValue);
        }

        public static KeyValuePair<string, string> GetMarkDirtyAttribute()
        {
            return new KeyValuePair<string, string>(MarkDirtyAttributeKey, MarkDirtylAttributeValue);
        }

        public static void SetControlVisibility(bool a_isVisible, HidingMode a_mode, WebBaseControl a_baseControl,
            WebControl a_control)
        {
            SetControlVisibility(a_isVisible, a_mode, a_baseControl, new[] {a_control});
        }

        /// <summary>
        /// Core of every overload; turns a resolved visibility into changes on the web controls
        /// according to a_mode.
        /// </summary>
        private static void SetControlVisibility(bool a_isVisible, HidingMode a_mode, WebBaseControl a_baseControl,
            WebControl[] a_controls)
        {
            // A control whose parent is a Tab directly inside a WebTabControl is shown or hidden
            // by the tab control for that whole tab, and a_controls are not touched at all.
            var webTabControl = a_baseControl.ParentContainer is Tab && a_baseControl.ParentContainer.ParentContainer is WebTabControl
                            ? (WebTabControl)a_baseControl.ParentContainer.ParentContainer : null;
            if (webTabControl != null)
            {
                webTabControl.OnSetVisibility((Tab)a_baseControl.ParentContainer, a_isVisible, a_mode);
                return;
            }
            
            switch (a_mode)
            {
                case HidingMode.Visibility:
                    DoForAll(a_controls, a_control => a_control.Visible = a_isVisible);
                    break;
                // Hiding sets display:none. Showing removes the display style, except inside a
                // WebFlowLayoutPanel, where display is set to inline explicitly.
                case HidingMode.Display:
                    if (!a_isVisible)
                    {
                        DoForAll(a_controls, a_control => a_control.Style["display"] = "none");
                    }
                    else if (a_baseControl.ParentContainer is WebFlowLayoutPanel)
                    {
                        DoForAll(a_controls, a_control => a_control.Style["display"] = "inline");
                    }
                    else
                    {
                        DoForAll(a_controls, a_control => a_control.Style.Remove("display"));
                    }
                    break;
                // visibility:hidden hides the controls but keeps their layout space; showing
                // removes the style again.
                case HidingMode.Invisibility:
                    if (!a_isVisible)
                    {
                        DoForAll(a_controls, a_control => a_control.Style["visibility"] = "hidden");
                    }
                    else
                    {
                        DoForAll(a_controls, a_control => a_control.Style.Remove("visibility"));
                    }
                    break;
                // Only the enclosing row or its cells are hidden; the controls keep their own
                // state.
                case HidingMode.EscapingFrame:
                    HideNearestRow(a_baseControl, a_isVisible);
                    break;
                case HidingMode.ControlRemoving:
                    DoForAll(a_controls, a_control => a_control.Visible = a_isVisible);
                    HideNearestRow(a_baseControl, a_isVisible);
                    break;
                // For each control, looks for a Cell at most two levels up (parent, then
                // grandparent) and styles that cell; controls with no such Cell are skipped.
                case HidingMode.EscapingDiv:
                    DoForAll(a_controls, a_control =>
                    {
                        var cell = a_control.Parent;
                        if (cell != null)
                        {
                            if (!(cell is Cell))
                                cell = cell.Parent;

                            if (cell is Cell)
                            {
                                var newCell = (Cell)cell;
                                if (!a_isVisible)
                                {
                                    newCell.Style["display"] = "none";
                                }
                                else
                                {
                                    // Showing deletes only the literal text "display:none;" from
                                    // the cell's style string, and does so only when that string
                                    // is not null.
                                    if (newCell.Style.Value != null)
                                        newCell.Style.Value = newCell.Style.Value.Replace("display:none;", string.Empty);
                                }
                            }
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// Walks up the parent chain and stops at the first Row it finds. If that row renders its
        /// own tag, the row element is styled. Otherwise each of its cells is styled, since the row
        /// has no element of its own. If no Row is found, nothing changes.
        /// </summary>
        private static void HideNearestRow(WebBaseControl control, bool isVisible)
        {
            for (var contolInRow = control.Parent; contolInRow != null; contolInRow = contolInRow.Parent)
            {
                var row = contolInRow as Row;
                if (row != null)
                {
                    if (row.ShouldRenderTags)
                    {
                        if (!isVisible)
                        {
                            SetDisplayNode(row);
                        }
                        else
                        {
                            RemoveDisplayAttribute(row);
                        }

                        break;
                    }
                    
                    if (!isVisible)
                    {
                        row.Cells.ToList().ForEach(SetDisplayNode);
                    }
                    else
                    {
                        row.Cells.ToList().ForEach(RemoveDisplayAttribute);
                    }

                    break;
                }
            }
        }

        private static void SetDisplayNode(HtmlGenericControl control)
        {
            control.Style["display"] = "none";
        }

        private static void RemoveDisplayAttribute(HtmlGenericControl control)
        {
            control.Style.Remove("display");
        }
    }
}
