/*
 * Recolors a Windows Forms window for a dark or light look, chosen by
 * Configuration.EnableDarkTheme. ApplyTheme(Form) sets the form's background, gathers every nested
 * control depth-first with GetControlsRecursive, and then sets each control's BackColor and
 * ForeColor through the Reflection helper. A second ApplyTheme gives a ToolStripLabel's link
 * states the same foreground color. ToolstripRenderer paints selected tool strip buttons with a
 * blue fill and a silver border.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace TwitterInAnApp {
    public static class Theme {
        /// <summary>
        /// Each element of controlList is cast to Control by the foreach, so any other element type
        /// throws. Each control is added before its children, so a Panel holding a Button yields
        /// [Panel, Button].
        /// </summary>
        static IEnumerable<Control> GetControlsRecursive(IEnumerable controlList, bool scanChildControls = false) {
            var list = new List<Control>();

            foreach (Control control in controlList) {
                list.Add(control);

                if (scanChildControls)
                    list.AddRange(GetControlsRecursive(control, scanChildControls));
            }

            return list;
        }

        static IEnumerable<Control> GetControlsRecursive(Control parent, bool scanChildControls = false) {
            var list = new List<Control>();

            foreach (Control child in parent.Controls) {
                list.Add(child);

                if (scanChildControls)
                    list.AddRange(GetControlsRecursive(child, scanChildControls));
            }

            return list;
        }

        /// <summary>
        /// Matching uses the exact runtime type, so subclasses of a listed type are skipped. A
        /// control that doesn't match is still searched for matching children when
        /// scanChildControls is true.
        /// </summary>
        static IEnumerable<Control> GetControlsRecursive(Control parent, bool scanChildControls, params Type[] controlType) {
            var list = new List<Control>();

            foreach (Control child in parent.Controls) {
                if (controlType.Contains(child.GetType()))
                    list.Add(child);

                if (scanChildControls)
                    list.AddRange(GetControlsRecursive(child, scanChildControls, controlType));
            }

            return list;
        }

        static IEnumerable<Control> GetControlsRecursive(IEnumerable controlList, bool scanChildControls, params Type[] controlType) {
            var list = new List<Control>();

            foreach (Control control in controlList) {
                if (controlType.Contains(control.GetType()))
                    list.Add(control);

                if (scanChildControls)
                    list.AddRange(GetControlsRecursive(control, scanChildControls, controlType));
            }

            return list;
        }

        /// <summary>
        /// A Form argument binds to this overload rather than the Control one. Its recursion passes
        /// each child as a Control, so deeper levels use the Control overload.
        /// </summary>
        static IEnumerable<Control> GetControlsRecursive(Form parent, bool scanChildControls = false) {
            var list = new List<Control>();

            foreach (Control child in parent.Controls) {
                list.Add(child);

                if (scanChildControls)
                    list.AddRange(GetControlsRecursive(child, scanChildControls));
            }

            return list;
        }

        static IEnumerable<Control> GetControlsRecursive(Form parent, bool scanChildControls, params Type[] controlType) {
            var list = new List<Control>();

            foreach (Control child in parent.Controls) {
                if (controlType.Contains(child.GetType()))
                    list.Add(child);

                if (scanChildControls)
                    list.AddRange(GetControlsRecursive(child, scanChildControls, controlType));
            }

            return list;
        }

        public static void ApplyTheme(Form formInstance) {
            Color BackgroundColor = Configuration.EnableDarkTheme ? ColorTranslator.FromHtml("#303236") : SystemColors.Control;
            Color ForegroundColor = Configuration.EnableDarkTheme ? Color.White : SystemColors.ControlText;

            formInstance.BackColor = BackgroundColor;

            var controls = GetControlsRecursive(formInstance, true);

            // Controls with no BackColor property are left alone. ForeColorProperty is looked up
            // only after BackColor is found, and it is passed on without a null check.
            foreach (var control in controls) {
                var Type = control.GetType();
                var BackColorProperty = Reflection.GetProperty(Type, "BackColor");

                if (BackColorProperty != null) {
                    var ForeColorProperty = Reflection.GetProperty(Type, "ForeColor");

                    // The exact-type test means only a SplitContainer itself gets the swapped
                    // colors, with the foreground color as its background. A subclass gets the
                    // normal pair.
                    if (Type == typeof(SplitContainer)) {
                        Reflection.SetPropertyValue(control, BackColorProperty, ForegroundColor);
                        Reflection.SetPropertyValue(control, ForeColorProperty, BackgroundColor);
                    } else {
                        Reflection.SetPropertyValue(control, BackColorProperty, BackgroundColor);
                        Reflection.SetPropertyValue(control, ForeColorProperty, ForegroundColor);
                    }
                }
            }
        }

        public static void ApplyTheme(ToolStripLabel label) {
            Color ForegroundColor = Configuration.EnableDarkTheme ? Color.White : SystemColors.ControlText;

            // Setting all three link states to the text color makes the label look the same
            // whether it is unvisited, active or visited.
            label.ActiveLinkColor = ForegroundColor;
            label.VisitedLinkColor = ForegroundColor;
            label.LinkColor = ForegroundColor;
        }
    }

    class ToolstripRenderer : ToolStripProfessionalRenderer {
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
            // Unselected buttons fall back to the standard professional rendering.
            if (!e.Item.Selected) {
                base.OnRenderButtonBackground(e);

                return;
            }

            Brush BackgroundBrush = new SolidBrush(ColorTranslator.FromHtml("#2b7bb9"));
            // The rectangle is one pixel smaller than the item because DrawRectangle's outline
            // reaches one pixel past the given width and height. For a 24x22 item this gives
            // 23x21, and the border covers pixels 0 to 23 across and 0 to 21 down.
            var ItemBorder = new Rectangle(0, 0, e.Item.Size.Width - 1, e.Item.Size.Height - 1);

            e.Graphics.FillRectangle(BackgroundBrush, ItemBorder);
            e.Graphics.DrawRectangle(Pens.Silver, ItemBorder);
            BackgroundBrush.Dispose();
        }
    }
}
