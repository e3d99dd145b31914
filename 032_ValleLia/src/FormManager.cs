using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Tools.Controls
{
    /// <summary>
    /// Keeps the drop-down forms and bars that are open over the main window, so the main window
    /// can tell whether one is up and close them all. Each form adds itself when shown and removes
    /// itself when closed.
    /// </summary>
    public class FormManager
    {
        private readonly List<Control> dropDowns = new List<Control>();
        private readonly List<Control> bars = new List<Control>();
        private Control invalidateControl;

        /// <summary>The number of drop-downs open.</summary>
        public int Count { get { return dropDowns.Count; } }

        /// <summary>Set while a message box shows over a drop-down, so the drop-down stays open.</summary>
        public bool ShowMessageBox { get; set; }

        /// <summary>Set while the layer settings dialog shows, so drawing panels hold their redraw.</summary>
        public bool ShowLayersSettingDialog { get; private set; }

        public void AddDropDown(Control control)
        {
            if (!dropDowns.Contains(control))
            {
                dropDowns.Add(control);
            }
        }

        public void AddBar(Control control)
        {
            if (!bars.Contains(control))
            {
                bars.Add(control);
            }
        }

        public void Remove(Control control)
        {
            dropDowns.Remove(control);
            bars.Remove(control);
            if (dropDowns.Count == 0 && invalidateControl != null)
            {
                Control target = invalidateControl;
                invalidateControl = null;
                if (!target.IsDisposed)
                {
                    target.Invalidate();
                }
            }
        }

        /// <summary>True when a drop-down that is open shows modally.</summary>
        public bool ContainsModal()
        {
            foreach (Control control in dropDowns)
            {
                Form form = control as Form;
                if (form != null && form.Modal)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Closes every drop-down and bar.</summary>
        public void CloseAll()
        {
            List<Control> controls = new List<Control>(dropDowns);
            controls.AddRange(bars);
            foreach (Control control in controls)
            {
                Form form = control as Form;
                if (form != null)
                {
                    form.Close();
                }
                else
                {
                    control.Hide();
                }
                Remove(control);
            }
        }

        /// <summary>The control to redraw once the last drop-down has closed.</summary>
        public void SetInvalidateControl(Control control)
        {
            invalidateControl = control;
        }

        public void StartShowLayersSettingDialog()
        {
            ShowLayersSettingDialog = true;
        }

        public void EndShowLayersSettingDialog()
        {
            ShowLayersSettingDialog = false;
        }
    }
}
