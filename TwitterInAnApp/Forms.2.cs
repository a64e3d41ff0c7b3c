/*
 * Walks Windows Forms control trees. It finds the deepest visible control under a point or the
 * cursor, and collects controls from a container or collection, optionally descending into
 * children and optionally keeping only exact runtime types. It also picks the widest or tallest
 * control of a type and disposes all children of a container. Every collector builds a new list
 * depth-first, each control followed by its descendants. Hit-testing converts the cursor to client
 * coordinates once, then shifts the point into each child's space while descending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TwitterInAnApp
{
  public static class Forms
  {
    /// <summary>
    /// Expects pos in the container's client coordinates and returns the first visible child in
    /// Controls order whose bounds hold the point, or that child's deepest such descendant.
    /// </summary>
    public static Control FindControlAtPoint(Control container, System.Drawing.Point pos)
    {
      Control innerControl;

      foreach (Control child in container.Controls)
      {
        if (child.Visible)
        {
          if (child.Bounds.Contains(pos))
          {
            // Shifts into the child's space: a child at (10, 20) turns point (15, 25) into (5, 5).
            innerControl = FindControlAtPoint(child, new System.Drawing.Point(pos.X - child.Left, pos.Y - child.Top));

            // Null from below means no visible grandchild holds the point, so the child itself is
            // the deepest hit.
            if (innerControl == null)
              return child;
            else
              return innerControl;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Accepts an object and yields null unless it is a Form.
    /// </summary>
    public static Control FindControlAtCursor(object formAsObject)
    {
      Control control = null;

      Form form = formAsObject as Form;

      if (form != null)
      {
        // Called from another thread, it reruns itself on the form's thread through Invoke, where
        // InvokeRequired is false, and passes that result back.
        if (form.InvokeRequired)
          return (Control)form.Invoke((Func<Control>)(() => FindControlAtCursor(formAsObject)));

        System.Drawing.Point pos = Cursor.Position;

        // Cursor.Position and a top-level form's Bounds are both screen coordinates, so the cursor
        // is tested against the whole window before conversion to client space.
        if (form.Bounds.Contains(pos))
        {
          control = FindControlAtPoint(form, form.PointToClient(pos));
        }
      }

      return control;
    }

    /// <summary>
    /// Gets the get controls recursive.
    /// </summary>
    /// <param name="controlList">The control list.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <returns></returns>
    public static IEnumerable<Control> GetControlsRecursive(IEnumerable controlList, bool scanChildControls = false)
    {
      // Casts every item to Control, so a collection holding anything else throws; with
      // scanChildControls false only the given items are returned.
      var controls = new List<Control>();

      foreach (Control control in controlList)
      {
        controls.Add(control);

        if (scanChildControls)
        {
          // Binds to the Control overload without types, so descendants are not filtered.
          controls.AddRange(GetControlsRecursive(control, scanChildControls));
        }
      }

      return controls;
    }

    /// <summary>
    /// Gets the controls recursive.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <returns></returns>
    public static IEnumerable<Control> GetControlsRecursive(Control parent, bool scanChildControls = false)
    {
      // With scanning on, a parent holding a panel that contains a button, then a label, yields
      // panel, button, label; with it off, only panel and label.
      var controlList = new List<Control>();

      foreach (Control control in parent.Controls)
      {
        controlList.Add(control);

        if (scanChildControls)
        {
          controlList.AddRange(GetControlsRecursive(control, scanChildControls));
        }
      }

      return controlList;
    }

    /// <summary>
    /// Gets the get controls recursive.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <param name="controlType">The type of the control.</param>
    /// <returns></returns>
    public static IEnumerable<Control> GetControlsRecursive(Control parent, bool scanChildControls = false, params Type[] controlType)
    {
      var controlList = new List<Control>();

      foreach (Control control in parent.Controls)
      {
        // Matches exact runtime types only, so a subclass of a listed type is skipped, and an
        // empty type list yields nothing.
        if (controlType.Contains<Type>(control.GetType()))
        {
          controlList.Add(control);
        }

        // Descends even through controls that did not match, so a matching button inside an
        // unlisted panel is still found.
        if (scanChildControls)
        {
          controlList.AddRange(GetControlsRecursive(control, scanChildControls, controlType));
        }
      }

      return controlList;
    }

    /// <summary>
    /// Gets the controls recursive.
    /// </summary>
    /// <param name="controlList">The control list.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <param name="controlType">Type of the control.</param>
    /// <returns></returns>
    public static IEnumerable<Control> GetControlsRecursive(IEnumerable controlList, bool scanChildControls = false, params Type[] controlType)
    {
      var controls = new List<Control>();

      foreach (Control control in controlList)
      {
        if (controlType.Contains<Type>(control.GetType()))
        {
          controls.Add(control);
        }

        if (scanChildControls)
        {
          controls.AddRange(GetControlsRecursive(control, scanChildControls, controlType));
        }
      }

      return controls;
    }

    /// <summary>
    /// Gets the get controls recursive.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <returns></returns>
    public static IEnumerable<Control> GetControlsRecursive(Form parent, bool scanChildControls = false)
    {
      // Form-typed arguments bind here, with the same result as the Control overload, through
      // which its recursion runs.
      var controlList = new List<Control>();

      foreach (Control control in parent.Controls)
      {
        controlList.Add(control);

        if (scanChildControls)
        {
          controlList.AddRange(GetControlsRecursive(control, scanChildControls));
        }
      }

      return controlList;
    }

    /// <summary>
    /// Gets the get controls recursive.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <param name="controlType">The type of the control.</param>
    /// <returns></returns>
    public static IEnumerable<Control> GetControlsRecursive(Form parent, bool scanChildControls = false, params Type[] controlType)
    {
      // Same exact-type filter and full descent as the Control version.
      var controlList = new List<Control>();

      foreach (Control control in parent.Controls)
      {
        if (controlType.Contains<Type>(control.GetType()))
        {
          controlList.Add(control);
        }

        if (scanChildControls)
        {
          controlList.AddRange(GetControlsRecursive(control, scanChildControls, controlType));
        }
      }

      return controlList;
    }

    /// <summary>
    /// Gets the widest control.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="controlType">Type of the control.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <returns></returns>
    public static Control GetWidestControl(Control parent, Type controlType, bool scanChildControls = false)
    {
      Control resultControl = null;

      // The single type becomes the params list, so only exact matches of it count.
      foreach (Control control in GetControlsRecursive(parent, scanChildControls, controlType))
      {
        if (resultControl == null)
        {
          resultControl = control;
        }

        // Strict comparison keeps the earliest of equal widths: widths 80, 120, 120 return the
        // first 120; no match returns null.
        if (control.Width > resultControl.Width)
        {
          resultControl = control;
        }
      }

      return resultControl;
    }

    /// <summary>
    /// Gets the tallest control.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="controlType">Type of the control.</param>
    /// <param name="scanChildControls">if set to <c>true</c> [scan child controls].</param>
    /// <returns></returns>
    public static Control GetTallestControl(Control parent, Type controlType, bool scanChildControls = false)
    {
      Control resultControl = null;

      foreach (Control control in GetControlsRecursive(parent, scanChildControls, controlType))
      {
        if (resultControl == null)
        {
          resultControl = control;
        }

        // As with width, ties keep the first control found and no match returns null.
        if (control.Height > resultControl.Height)
        {
          resultControl = control;
        }
      }

      return resultControl;
    }

    /// <summary>
    /// Clears the controls.
    /// </summary>
    /// <param name="parent">The parent.</param>
    public static void ClearControls(Form parent)
    {
      // Layout stays suspended so removing many children does not trigger layout after each one.
      parent.SuspendLayout();

      if (parent.Controls.Count > 0)
      {
        // Disposing a child removes it from its parent's Controls, so the loop runs from the end
        // to keep the remaining indexes valid.
        for (int i = parent.Controls.Count - 1; i >= 0; i--)
        {
          Control childControl = parent.Controls[i];
          childControl.Dispose();
        }

        // A full collection runs only when at least one child was disposed.
        GC.Collect();
      }

      parent.ResumeLayout();
    }

    /// <summary>
    /// Clears the controls.
    /// </summary>
    /// <param name="parent">The parent.</param>
    public static void ClearControls(Control parent)
    {
      // Same steps as the Form overload, used for any other Control.
      parent.SuspendLayout();

      if (parent.Controls.Count > 0)
      {
        for (int i = parent.Controls.Count - 1; i >= 0; i--)
        {
          Control childControl = parent.Controls[i];
          childControl.Dispose();
        }

        GC.Collect();
      }

      parent.ResumeLayout();
    }
  }
}
