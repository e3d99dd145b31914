/*
 * Modal dialog that edits one layout tab: its name, group, colour, visibility, paper size,
 * viewport scale and two viewport print switches. The caller fills it through properties. For
 * paper it sets IsEmptyPaperSize and calls CreateListBox before SetPaperSize or SetInitPaperSize,
 * because those index the box by list position. After the dialog closes, the caller reads the
 * properties back and calls GetViewportScales to get new scale denominators per viewport. Picking
 * a paper size switches the scale box to fit-to-paper mode. The print switches are read from a
 * SettingsProvider when the form is shown and written back only when it closes with OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public class LayoutTabSettingEditDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private ValueBox nameTextBox;
        private ValueBox tabGroupComboBox;
        private RGBColorComboBox tabColorComboBox;
        private ValueBox showComboBox;
        private ValueBox viewportScaleValueBox;
        private ValueList paperSizeValueList;
        private ValueBox paperSizeValueBox;
        /// <summary>
        /// True when the paper size should show as blank; SetInitPaperSize then selects nothing
        /// instead of matching PaperWidth/PaperHeight.
        /// </summary>
        private bool isEmptyPaperSize;
        /// <summary>
        /// True when the scale should show as blank; the ViewScale setter then clears the box and
        /// ignores the value given, so set this flag first.
        /// </summary>
        private bool isEmptyViewScale;
        private double paperWidth;
        private double paperHeight;
        /// <summary>
        /// Paper box index to go back to when the custom-size dialog is cancelled; the scale
        /// drop-down also compares against it to see whether the paper changed since it was last
        /// opened.
        /// </summary>
        private int prevPaperSizeSelectedIndex;
        private ValueBox framePrintValueBox;
        private ValueBox viewportNamePrintValueBox;
        private FlatButton framePrintButton;
        private FlatButton viewportNamePrintButton;
        private IContainer components;
        /// <summary>
        /// Whether a scale change applies to every viewport (true) or only to the subset returned
        /// by layout.GetLargeSizeViewports; it is copied from the scale drop-down dialog when that
        /// closes.
        /// </summary>
        private bool isChangedAllView = true;
        private ValueList booleanDoCancelValueList;
        /// <summary>
        /// Set when a paper selection yields a parsable "width,height" value.
        /// </summary>
        private bool isPaperChanged;
        /// <summary>
        /// Guard that makes PaperSizeValueBox_SelectedIndexChanged return at once while the code
        /// itself rebuilds or reselects paper items.
        /// </summary>
        private bool init = false;
        /// <summary>
        /// Records whether the scale box was blank on Enter, so Leave can keep a blank that was
        /// there before rather than replacing it.
        /// </summary>
        private bool isEmptyViewportScaleText;
        /// <summary>
        /// Print settings shared with the frame and viewport-name detail dialogs; it is read in
        /// UpdatePrintControls and written in OnFormClosed.
        /// </summary>
        private SettingsProvider printSetting;
        public List<string> UsedNames;

        public LayoutTabSettingEditDialog()
        {
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                string str1 = "ScaleDenominator";
                ValueList valueList1 = Application.ValueLists[str1];
                // The scale box lists every ScaleDenominator entry first, then the two special
                // entries "keep scale" and "fit to paper", whose texts GetViewportScales and the
                // Leave handler compare against.
                this.viewportScaleValueBox.Items.AddRange((System.Collections.ICollection) valueList1.ToArray());
                string str2 = "縮尺を変更しない";
                this.viewportScaleValueBox.Items.Add((object)str2);
                string str3 = "用紙サイズに合わせて拡大/縮小する";
                this.viewportScaleValueBox.Items.Add((object) str3);
                string name = "Paper";
                // The paper list is only loaded here; the box is filled later by CreateListBox.
                this.paperSizeValueList = Application.ValueLists[name];
                string str4 = "表示";
                this.showComboBox.Items.Add((object) str4);
                string str5 = "非表示";
                this.showComboBox.Items.Add((object) str5);
                this.isChangedAllView = true;
                string str6 = "BooleanDoCancel";
                this.booleanDoCancelValueList = Application.ValueLists[str6];
                // Without this value list the print boxes stay empty, and GetBoolean/SetBoolean do
                // nothing.
                if (this.booleanDoCancelValueList != null)
                {
                    this.framePrintValueBox.Items.AddRange((System.Collections.ICollection) this.booleanDoCancelValueList.GetNameArray());
                    this.viewportNamePrintValueBox.Items.AddRange((System.Collections.ICollection) this.booleanDoCancelValueList.GetNameArray());
                }
                this.printSetting = new SettingsProvider((int) Application.DpiHelper.DeviceDpi);
                GC.KeepAlive((object) this);
            }
            catch
            {
                // Disposes the partly built form before rethrowing, so a failed construction
                // leaves no live controls behind.
                base.Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Finalizer path: only the base class runs, because the managed components may already
            // be gone.
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                IContainer components = this.components;
                if (components != null)
                    components.Dispose();
                GC.KeepAlive((object) this);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (LayoutTabSettingEditDialog));
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.paperSizeValueBox = new ValueBox();
            this.viewportScaleValueBox = new ValueBox();
            this.showComboBox = new ValueBox();
            this.tabGroupComboBox = new ValueBox();
            this.nameTextBox = new ValueBox();
            this.tabColorComboBox = new RGBColorComboBox();
            this.framePrintValueBox = new ValueBox();
            this.viewportNamePrintValueBox = new ValueBox();
            this.framePrintButton = new FlatButton();
            this.viewportNamePrintButton = new FlatButton();
            this.SuspendLayout();
            resources.ApplyResources((object) this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object) this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources((object) this.paperSizeValueBox, "paperSizeValueBox");
            this.paperSizeValueBox.Name = "paperSizeValueBox";
            this.paperSizeValueBox.Style = ValueBoxStyle.DropDownList;
            this.paperSizeValueBox.DropDownClosed += new EventHandler(this.PaperSizeValueBox_DropDownClosed);
            this.paperSizeValueBox.SelectedIndexChanged += new EventHandler(this.PaperSizeValueBox_SelectedIndexChanged);
            resources.ApplyResources((object) this.viewportScaleValueBox, "viewportScaleValueBox");
            this.viewportScaleValueBox.Name = "viewportScaleValueBox";
            this.viewportScaleValueBox.Style = ValueBoxStyle.DropDown;
            this.viewportScaleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            this.viewportScaleValueBox.DropDown += new EventHandler(this.ViewportScaleValueBox_DropDown);
            this.viewportScaleValueBox.Enter += new EventHandler(this.ViewportScaleValueBox_Enter);
            this.viewportScaleValueBox.Leave += new EventHandler(this.ViewportScaleValueBox_Leave);
            resources.ApplyResources((object) this.showComboBox, "showComboBox");
            this.showComboBox.Name = "showComboBox";
            this.showComboBox.Style = ValueBoxStyle.DropDownList;
            resources.ApplyResources((object) this.tabGroupComboBox, "tabGroupComboBox");
            this.tabGroupComboBox.Name = "tabGroupComboBox";
            this.tabGroupComboBox.Style = ValueBoxStyle.DropDown;
            resources.ApplyResources((object) this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.TextChanged += new EventHandler(this.NameTextBox_TextChanged);
            resources.ApplyResources((object) this.tabColorComboBox, "tabColorComboBox");
            this.tabColorComboBox.BoxOnly = false;
            this.tabColorComboBox.Name = "tabColorComboBox";
            this.tabColorComboBox.RecentKey = "LayoutTab";
            this.tabColorComboBox.SelectedColor = 0U;
            resources.ApplyResources((object) this.framePrintValueBox, "framePrintValueBox");
            this.framePrintValueBox.Name = "framePrintValueBox";
            this.framePrintValueBox.Style = ValueBoxStyle.DropDownList;
            this.framePrintValueBox.ValueChanged += new EventHandler(this.FramePrintValueBox_ValueChanged);
            resources.ApplyResources((object) this.viewportNamePrintValueBox, "viewportNamePrintValueBox");
            this.viewportNamePrintValueBox.Name = "viewportNamePrintValueBox";
            this.viewportNamePrintValueBox.Style = ValueBoxStyle.DropDownList;
            this.viewportNamePrintValueBox.ValueChanged += new EventHandler(this.ViewportNamePrintValueBox_ValueChanged);
            resources.ApplyResources((object) this.framePrintButton, "framePrintButton");
            this.framePrintButton.FlatStyle = false;
            this.framePrintButton.Name = "framePrintButton";
            this.framePrintButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.framePrintButton.ButtonClick += new EventHandler(this.FramePrintButton_ButtonClick);
            resources.ApplyResources((object) this.viewportNamePrintButton, "viewportNamePrintButton");
            this.viewportNamePrintButton.FlatStyle = false;
            this.viewportNamePrintButton.Name = "viewportNamePrintButton";
            this.viewportNamePrintButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.viewportNamePrintButton.ButtonClick += new EventHandler(this.ViewportNamePrintButton_ButtonClick);
            resources.ApplyResources((object) this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = (IButtonControl) this.cancelButton;
            this.Controls.Add((Control) this.viewportNamePrintButton);
            this.Controls.Add((Control) this.framePrintButton);
            this.Controls.Add((Control) this.viewportNamePrintValueBox);
            this.Controls.Add((Control) this.framePrintValueBox);
            this.Controls.Add((Control) this.paperSizeValueBox);
            this.Controls.Add((Control) this.viewportScaleValueBox);
            this.Controls.Add((Control) this.showComboBox);
            this.Controls.Add((Control) this.tabGroupComboBox);
            this.Controls.Add((Control) this.nameTextBox);
            this.Controls.Add((Control) this.tabColorComboBox);
            this.Controls.Add((Control) this.cancelButton);
            this.Controls.Add((Control) this.okButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutTabSettingEditDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public bool EnabledLayoutName
        {
            get
            {
                // GC.KeepAlive here and in the members below keeps the form reachable until the
                // control access has finished.
                bool enabled = this.nameTextBox.Enabled;
                GC.KeepAlive((object) this);
                return enabled;
            }
            set
            {
                this.nameTextBox.Enabled = value;
                GC.KeepAlive((object) this);
            }
        }

        public string LayoutName
        {
            get
            {
                string text = this.nameTextBox.Text;
                GC.KeepAlive((object) this);
                return text;
            }
            set
            {
                this.nameTextBox.Text = value;
                GC.KeepAlive((object) this);
            }
        }

        public string TabGroup
        {
            get
            {
                string text = this.tabGroupComboBox.Text;
                GC.KeepAlive((object) this);
                return text;
            }
            set
            {
                this.tabGroupComboBox.Text = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool IsEmptyTabColor
        {
            get
            {
                bool selectedEmpty = this.tabColorComboBox.SelectedEmpty;
                GC.KeepAlive((object) this);
                return selectedEmpty;
            }
            set
            {
                this.tabColorComboBox.SelectedEmpty = value;
                GC.KeepAlive((object) this);
            }
        }

        public uint TabColor
        {
            get
            {
                uint selectedColor = this.tabColorComboBox.SelectedColor;
                GC.KeepAlive((object) this);
                return selectedColor;
            }
            set
            {
                this.tabColorComboBox.SelectedColor = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool IsEmptyTabShow
        {
            get
            {
                // Index −1 means nothing is selected, which stands for a blank visibility value.
                int noneSelected = (int) this.showComboBox.SelectedIndex == -1 ? 1 : 0;
                GC.KeepAlive((object) this);
                return noneSelected != 0;
            }
            set
            {
                // Clearing the blank state selects index 0, the "show" entry.
                int index = value ? -1 : 0;
                this.showComboBox.SelectedIndex = index;
                GC.KeepAlive((object) this);
            }
        }

        public bool TabShow
        {
            get
            {
                // Index 0 is "show" and index 1 is "hide", in the order the constructor added
                // them.
                int showSelected = (int) this.showComboBox.SelectedIndex == 0 ? 1 : 0;
                GC.KeepAlive((object) this);
                return showSelected != 0;
            }
            set
            {
                int index = !value ? 1 : 0;
                this.showComboBox.SelectedIndex = index;
                GC.KeepAlive((object) this);
            }
        }

        public string ViewScale
        {
            get
            {
                string str = this.viewportScaleValueBox.Value;
                GC.KeepAlive((object) this);
                return str;
            }
            set
            {
                if (this.IsEmptyViewScale)
                    this.viewportScaleValueBox.Value = "";
                else
                    this.viewportScaleValueBox.Value = value;
                GC.KeepAlive((object) this);
            }
        }

        public bool IsEmptyPaperSize
        {
            get
            {
                return this.isEmptyPaperSize;
            }
            set
            {
                this.isEmptyPaperSize = value;
            }
        }

        public bool IsEmptyViewScale
        {
            get
            {
                return this.isEmptyViewScale;
            }
            set
            {
                this.isEmptyViewScale = value;
            }
        }

        public double PaperWidth
        {
            get
            {
                return this.paperWidth;
            }
            set
            {
                this.paperWidth = value;
            }
        }

        public double PaperHeight
        {
            get
            {
                return this.paperHeight;
            }
            set
            {
                this.paperHeight = value;
            }
        }

        public bool IsChangedAllView
        {
            get
            {
                return this.isChangedAllView;
            }
        }

        public string PaperSize
        {
            get
            {
                // After SetInitPaperSize the last item is the custom entry. It is reported with
                // the current PaperWidth and PaperHeight, for example "カスタム（100mm×50mm）", not with
                // the item's own text.
                if (this.paperSizeValueBox.SelectedIndex == this.paperSizeValueBox.Items.Count - 1)
                {
                    string str1 = "カスタム";
                    string str2 = str1 + string.Format("（{0}mm×{1}mm）", (object) this.PaperWidth, (object) this.PaperHeight);
                    GC.KeepAlive((object) this);
                    return str2;
                }
                // Preset indices line up with the Paper value list because CreateListBox copies
                // that list into the box in order.
                string name = this.paperSizeValueList.get_NameOfIndex(this.paperSizeValueBox.SelectedIndex);
                string str3 = this.paperSizeValueList.get_ValueOfIndex(this.paperSizeValueBox.SelectedIndex);
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(str3))
                {
                    // Preset values are "width,height", so "210,297" gives the preset name plus
                    // "（210mm×297mm）"; a value without a comma, or with a missing name or value,
                    // falls through to an empty string.
                    string[] strArray = str3.Split(',');
                    if (strArray.Length > 1)
                    {
                        double double1 = StringConvert.ToDouble(strArray[0]);
                        double double2 = StringConvert.ToDouble(strArray[1]);
                        string str1 = name + string.Format("（{0}mm×{1}mm）", (object) double1, (object) double2);
                        GC.KeepAlive((object) this);
                        return str1;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Null means blank: either nothing is chosen or the chosen name has no mapping in the
        /// BooleanDoCancel list.
        /// </summary>
        public bool? FramePrint
        {
            get
            {
                return this.GetBoolean(this.framePrintValueBox);
            }
            set
            {
                this.SetBoolean(this.framePrintValueBox, value);
            }
        }

        public bool? EnableViewportNamePrint
        {
            get
            {
                return this.GetBoolean(this.viewportNamePrintValueBox);
            }
            set
            {
                this.SetBoolean(this.viewportNamePrintValueBox, value);
            }
        }

        public SettingsProvider PrintSetting
        {
            get
            {
                return this.printSetting;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The print boxes are filled on Shown, after the caller has had the chance to set up
            // PrintSetting.
            this.UpdatePrintControls();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Only an OK close writes back, and a blank (null) switch leaves its stored setting as
            // it was.
            if (this.DialogResult == DialogResult.OK)
            {
                bool? framePrint = this.FramePrint;
                if (framePrint.HasValue)
                    this.PrintSetting.set_Boolean("PrintSettingViewPort.EnablePrint", framePrint.Value);
                bool? viewportNamePrint = this.EnableViewportNamePrint;
                if (viewportNamePrint.HasValue)
                    this.PrintSetting.set_Boolean("PrintSettingViewPort.EnableViewportNamePrint", viewportNamePrint.Value);
            }
            GC.KeepAlive((object) this);
        }

        public void AddGroup(string group)
        {
            this.tabGroupComboBox.Items.Add((object) group);
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// The parameters come in height, width order, unlike the width,height order used in paper
        /// value strings.
        /// </summary>
        public void SetPaperSize(double height, double width)
        {
            this.PaperHeight = height;
            this.PaperWidth = width;
            this.SetInitPaperSize();
        }

        public void CreateListBox()
        {
            // Rebuilds the box from the Paper list alone, with no custom entry; SetInitPaperSize
            // adds that entry afterwards.
            this.paperSizeValueBox.Items.Clear();
            this.paperSizeValueBox.Items.AddRange((System.Collections.ICollection) this.paperSizeValueList.ToArray());
            GC.KeepAlive((object) this);
        }

        public void SetInitPaperSize()
        {
            // Suppresses the SelectedIndexChanged handler so that setting up the selection opens
            // no custom-size dialog.
            this.init = true;
            string str1 = "カスタム";
            if (this.IsEmptyPaperSize)
            {
                // With a blank paper size, a plain custom entry is still appended so that the last
                // index keeps its meaning, and nothing is selected.
                this.paperSizeValueBox.Items.Add((object) str1);
                this.paperSizeValueBox.SelectedIndex = -1;
                this.prevPaperSizeSelectedIndex = -1;
            }
            else
            {
                // Looks up a preset whose value is exactly "width,height", for example "210,297";
                // −1 means the current size matches no preset.
                int valueOfValue = this.paperSizeValueList.get_IndexOfValue(string.Format("{0},{1}", (object) this.PaperWidth, (object) this.PaperHeight));
                if (valueOfValue == -1)
                {
                    // An unmatched size becomes a custom item that carries its own "w,h" value and
                    // is selected, so the box shows the real size.
                    string str2 = str1 + string.Format("（{0}mm×{1}mm）", (object) this.PaperWidth, (object) this.PaperHeight);
                    ValueListItem valueListItem = new ValueListItem();
                    valueListItem.Name = str2;
                    valueListItem.Value = string.Format("{0},{1}", (object) this.PaperWidth, (object) this.PaperHeight);
                    this.paperSizeValueBox.Items.Add((object) valueListItem);
                    this.paperSizeValueBox.SelectedIndex = this.paperSizeValueBox.Items.Count - 1;
                }
                else
                {
                    string key1 = "Cmd.Drawing.LayoutTabSettingEditDialog.CustomWidth";
                    // For a matching preset, the custom entry is built from the last custom size
                    // saved by the selection handler; −1 for either dimension means nothing was
                    // saved, and a bare custom entry is added instead.
                    double key2 = Application.Parameters.GetDouble(key1, -1.0);
                    string key3 = "Cmd.Drawing.LayoutTabSettingEditDialog.CustomHeight";
                    double key4 = Application.Parameters.GetDouble(key3, -1.0);
                    if (key2 != -1.0 && key4 != -1.0)
                    {
                        string str2 = str1 + string.Format("（{0}mm×{1}mm）", (object) key2, (object) key4);
                        ValueListItem valueListItem = new ValueListItem();
                        valueListItem.Name = str2;
                        valueListItem.Value = string.Format("{0},{1}", (object) key2, (object) key4);
                        this.paperSizeValueBox.Items.Add((object) valueListItem);
                    }
                    else
                        this.paperSizeValueBox.Items.Add((object) str1);
                    // The matched index is valid in the box because the box holds the Paper list
                    // in the same order.
                    this.paperSizeValueBox.SelectedIndex = valueOfValue;
                }
                // Remembered so that a cancelled custom-size dialog can restore it, and so that
                // the scale drop-down can detect a later paper change.
                this.prevPaperSizeSelectedIndex = this.paperSizeValueBox.SelectedIndex;
            }
            this.init = false;
        }

        /// <summary>
        /// Returns a map from viewport ID to new scale denominator, or null when no scale change is
        /// wanted ("keep scale" chosen or the box is blank). The map starts with every viewport's
        /// current denominator, so viewports outside the chosen subset keep their scale.
        /// </summary>
        public Dictionary<uint, double> GetViewportScales(Layout layout, SizeF newSize)
        {
            Dictionary<uint, double> dictionary = new Dictionary<uint, double>();
            foreach (Viewport viewport in layout.ViewportList.List)
                dictionary[viewport.ID] = System.Math.Round(1.0 / viewport.Scale, 3);
            string str1 = "縮尺を変更しない";
            if (this.viewportScaleValueBox.Value == str1)
                return (Dictionary<uint, double>) null;
            string str2 = "用紙サイズに合わせて拡大/縮小する";
            if (this.viewportScaleValueBox.Value == str2)
            {
                // When IsChangedAllView is false, only the viewports returned by
                // GetLargeSizeViewports(true) are rescaled.
                ViewportList viewportList = this.IsChangedAllView ? layout.ViewportList : layout.GetLargeSizeViewports(true);
                foreach (Viewport viewport in viewportList.List)
                {
                    // Each viewport's denominator is recomputed for the new paper size and then
                    // snapped again to a listed scale.
                    double viewScaleDenominator = this.GetViewScaleDenominator(newSize, layout.Size, dictionary[viewport.ID]);
                    dictionary[viewport.ID] = this.GetScaleNearListValue(viewScaleDenominator);
                }
            }
            else if (!string.IsNullOrEmpty(this.viewportScaleValueBox.Value))
            {
                // A typed value such as "250" is applied to the chosen viewports as is. A value
                // near zero leaves the map holding only the current denominators, so the scales
                // come back unchanged rather than null.
                double double1 = StringConvert.ToDouble(this.ViewScale);
                if (!Calc.IsNearZero(double1))
                {
                    ViewportList viewportList = this.IsChangedAllView ? layout.ViewportList : layout.GetLargeSizeViewports(true);
                    foreach (Viewport viewport in viewportList.List)
                        dictionary[viewport.ID] = double1;
                }
            }
            else
                return (Dictionary<uint, double>) null;
            return dictionary;
        }

        public double GetPaperScale(SizeF newSize, SizeF prvSize, ref float offsetX, ref float offsetY)
        {
            // Command.GetPaperScale supplies both the scale factor from the old paper to the new
            // one and the offsets, which are passed back through the ref parameters.
            PaperScale paperScale = Command.GetPaperScale(newSize, prvSize);
            offsetX = (float) paperScale.OffsetX;
            offsetY = (float) paperScale.OffsetY;
            GC.KeepAlive((object) this);
            return paperScale.Scale;
        }

        public double GetViewScaleDenominator(SizeF newSize, SizeF prvSize, double scale)
        {
            float offsetX = 0.0f;
            float offsetY = 0.0f;
            // The paper factor is multiplied by the viewport's current scale (1/denominator). For
            // example, a factor of 0.5 with denominator 100 gives 0.005, so 1/viewScale is 200.
            double viewScale = this.GetPaperScale(newSize, prvSize, ref offsetX, ref offsetY) * (1.0 / scale);
            double val1 = Calc.RoundUp(1.0 / viewScale, 0);
            string str = "ScaleDenominator";
            ValueList valueList = Application.ValueLists[str];
            bool found = false;
            if (valueList != null)
            {
                // Takes the first listed denominator that is not below the computed one; with 200
                // and a list entry of 200, that entry is returned.
                for (int index = 0; index < valueList.Count; ++index)
                {
                    double double1 = StringConvert.ToDouble(valueList.get_ValueOfIndex(index));
                    if (val1 <= double1)
                    {
                        val1 = double1;
                        found = true;
                        break;
                    }
                }
            }
            // When no listed value is large enough, or the list is missing, the value is rounded
            // with Calc.RoundUp at −2 digits instead of being snapped.
            if (!found)
                val1 = Calc.RoundUp(val1, -2);
            GC.KeepAlive((object) this);
            return val1;
        }

        /// <summary>
        /// Returns the first ScaleDenominator entry that is at least the given value, or the last
        /// entry when none is. The input itself is returned only when the list is missing or empty.
        /// </summary>
        private double GetScaleNearListValue(double scale)
        {
            string str = "ScaleDenominator";
            ValueList valueList = Application.ValueLists[str];
            if (valueList == null)
            {
                GC.KeepAlive((object) this);
                return scale;
            }
            string[] valueArray = valueList.GetValueArray();
            List<double> doubleList = new List<double>();
            for (int index = 0; index < valueArray.Length; ++index)
                doubleList.Add(StringConvert.ToDouble(valueArray[index]));
            // Each entry is checked against scale before the last-index check, so a final entry
            // that is large enough is returned by the first branch.
            for (int index = 0; index < doubleList.Count; ++index)
            {
                if (doubleList[index] >= scale)
                {
                    double listedScale = doubleList[index];
                    GC.KeepAlive((object) this);
                    return listedScale;
                }
                if (index == doubleList.Count - 1)
                {
                    double listedScale = doubleList[doubleList.Count - 1];
                    GC.KeepAlive((object) this);
                    return listedScale;
                }
            }
            GC.KeepAlive((object) this);
            return scale;
        }

        private void UpdatePrintControls()
        {
            // A box is enabled only when PrintSetting holds its key; otherwise the box keeps its
            // designer state.
            if (this.PrintSetting.ContainsKey((string) "PrintSettingViewPort.EnablePrint"))
            {
                this.framePrintValueBox.Enabled = true;
                // An empty stored value is shown as a blank box. The value-changed handler is then
                // called directly so the detail button state matches the blank.
                if (this.PrintSetting.IsExistsEmptyValue((string) "PrintSettingViewPort.EnablePrint"))
                {
                    this.FramePrint = new bool?();
                    this.FramePrintValueBox_ValueChanged((object) this, EventArgs.Empty);
                }
                else
                    this.FramePrint = new bool?(this.PrintSetting.GetBoolean((string) "PrintSettingViewPort.EnablePrint", false));
            }
            if (this.PrintSetting.ContainsKey((string) "PrintSettingViewPort.EnableViewportNamePrint"))
            {
                this.viewportNamePrintValueBox.Enabled = true;
                if (this.PrintSetting.IsExistsEmptyValue((string) "PrintSettingViewPort.EnableViewportNamePrint"))
                {
                    this.EnableViewportNamePrint = new bool?();
                    this.ViewportNamePrintValueBox_ValueChanged((object) this, EventArgs.Empty);
                }
                else
                    this.EnableViewportNamePrint = new bool?(this.PrintSetting.GetBoolean((string) "PrintSettingViewPort.EnableViewportNamePrint", false));
            }
            GC.KeepAlive((object) this);
        }

        /// <summary>
        /// The detail button is enabled when the chosen name maps to true, or when it maps to
        /// nothing (blank), and disabled when it maps to false.
        /// </summary>
        private void EnableDetailButton(ValueBox valueBox, FlatButton button)
        {
            if (this.booleanDoCancelValueList != null)
            {
                string valueOfName = this.booleanDoCancelValueList.get_ValueOfName(valueBox.Value);
                if (!string.IsNullOrEmpty(valueOfName))
                    button.Enabled = StringConvert.ToBoolean(valueOfName);
                else
                    button.Enabled = true;
            }
            GC.KeepAlive((object) this);
        }

        private bool? GetBoolean(ValueBox valueBox)
        {
            if (this.booleanDoCancelValueList != null)
            {
                // Converts the displayed name to its value through BooleanDoCancel, then to bool;
                // an empty or unmapped result gives null.
                string valueOfName = this.booleanDoCancelValueList.get_ValueOfName(valueBox.Value);
                if (!string.IsNullOrEmpty(valueOfName))
                {
                    bool? nullable = new bool?(StringConvert.ToBoolean(valueOfName));
                    GC.KeepAlive((object) this);
                    return nullable;
                }
            }
            GC.KeepAlive((object) this);
            return new bool?();
        }

        private void SetBoolean(ValueBox valueBox, bool? value)
        {
            if (this.booleanDoCancelValueList != null)
            {
                if (value.HasValue)
                    valueBox.Value = this.booleanDoCancelValueList.get_NameOfValue(value.Value.ToString());
                else
                    valueBox.Value = "";
            }
            GC.KeepAlive((object) this);
        }

        private void PaperSizeValueBox_DropDownClosed(object sender, EventArgs e)
        {
        }

        private void PaperSizeValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the programmatic selection changes made by SetInitPaperSize and by the
            // custom-size branch below.
            if (this.init)
                return;
            // Choosing the last item (the custom entry) opens a dialog seeded with the current
            // paper size. If the custom item carries its own "w,h" value, that value is used
            // instead.
            if (this.paperSizeValueBox.SelectedIndex == this.paperSizeValueBox.Items.Count - 1)
            {
                double customWidth = this.PaperWidth;
                double customHeight = this.PaperHeight;
                ValueBox paperSizeValueBox = this.paperSizeValueBox;
                if (((ArrayList) paperSizeValueBox.Items)[paperSizeValueBox.SelectedIndex] is ValueListItem valueListItem)
                {
                    string[] strArray = valueListItem.Value.Split(',');
                    if (strArray.Length > 1)
                    {
                        customWidth = StringConvert.ToDouble(strArray[0]);
                        customHeight = StringConvert.ToDouble(strArray[1]);
                    }
                }
                LayoutPaperSizeSelectedCustomDialog sizeSelectedCustomDialog = new LayoutPaperSizeSelectedCustomDialog(this.IsEmptyPaperSize, customWidth, customHeight);
                if (Application.ModalDialog.Show((Form) sizeSelectedCustomDialog, (IWin32Window) this) == DialogResult.OK)
                {
                    this.PaperWidth = sizeSelectedCustomDialog.CustomWidth;
                    this.PaperHeight = sizeSelectedCustomDialog.CustomHeight;
                    // The guard stops the item replacement and reselection below from re-entering
                    // this handler and opening the dialog again.
                    this.init = true;
                    // The custom entry is replaced by a plain text entry that shows the new size,
                    // and it stays last so the last-index rule still holds.
                    this.paperSizeValueBox.Items.RemoveAt(this.paperSizeValueBox.Items.Count - 1);
                    string str1 = "カスタム";
                    string str2 = str1 + string.Format("（{0}mm×{1}mm）", (object) this.PaperWidth, (object) this.PaperHeight);
                    this.paperSizeValueBox.Items.Add((object) str2);
                    string name = "Paper";
                    ValueList valueList = Application.ValueLists[name];
                    if (valueList != null)
                    {
                        // If the custom size equals a preset, for example "210,297", that preset
                        // is selected instead of the custom entry.
                        int valueOfValue = valueList.get_IndexOfValue(this.PaperWidth.ToString() + "," + (object) this.PaperHeight);
                        if (valueOfValue != -1)
                            this.paperSizeValueBox.SelectedIndex = valueOfValue;
                        else
                            this.paperSizeValueBox.SelectedIndex = this.paperSizeValueBox.Items.Count - 1;
                    }
                    else
                        this.paperSizeValueBox.SelectedIndex = this.paperSizeValueBox.Items.Count - 1;
                    this.init = false;
                    string key1 = "Cmd.Drawing.LayoutTabSettingEditDialog.CustomWidth";
                    // The size is saved so that SetInitPaperSize can rebuild this custom entry
                    // next time.
                    Application.Parameters.set_Double(key1, this.PaperWidth);
                    string key2 = "Cmd.Drawing.LayoutTabSettingEditDialog.CustomHeight";
                    Application.Parameters.set_Double(key2, this.PaperHeight);
                }
                else
                {
                    // Cancel restores the earlier selection; this assignment runs outside the init
                    // guard.
                    this.paperSizeValueBox.SelectedIndex = this.prevPaperSizeSelectedIndex;
                }
            }
            // Reads the selected item's "w,h" value into PaperWidth/PaperHeight; items that are
            // plain text have no such value and leave the size as it is.
            string str = this.paperSizeValueBox.Value;
            if (!string.IsNullOrEmpty(str))
            {
                string[] strArray = str.Split(',');
                if (strArray.Length > 1)
                {
                    this.isPaperChanged = true;
                    this.PaperWidth = StringConvert.ToDouble(strArray[0]);
                    this.PaperHeight = StringConvert.ToDouble(strArray[1]);
                }
            }
            // Any paper change resets the scale mode to fit-to-paper.
            this.viewportScaleValueBox.Value = "用紙サイズに合わせて拡大/縮小する";
            GC.KeepAlive((object) this);
        }

        private void ViewportScaleValueBox_DropDown(object sender, EventArgs e)
        {
            // Replaces the standard list with a custom drop-down form placed over the box;
            // OwnerDropDown stays true until the Closed handler clears it.
            this.viewportScaleValueBox.OwnerDropDown = true;
            LayoutTabSettingEditDropDownDialog editDropDownDialog = new LayoutTabSettingEditDropDownDialog();
            editDropDownDialog.CalcBounds(this.viewportScaleValueBox.RectangleToScreen(this.viewportScaleValueBox.BoxBounds));
            editDropDownDialog.IsChangeAllView = this.isChangedAllView;
            // If the paper selection changed since it was last recorded, the drop-down preselects
            // fit-to-paper and the new index is recorded.
            if ((int) this.prevPaperSizeSelectedIndex != (int) this.paperSizeValueBox.SelectedIndex)
            {
                editDropDownDialog.SetSelectViewScale("用紙サイズに合わせて拡大/縮小する");
                this.prevPaperSizeSelectedIndex = this.paperSizeValueBox.SelectedIndex;
            }
            else
                editDropDownDialog.SetSelectViewScale(this.viewportScaleValueBox.Value);
            editDropDownDialog.Selected += new SelectedValueEventHandler(this.LayoutTabSettingEditDropDownDialog_Selected);
            editDropDownDialog.Closed += new EventHandler(this.LayoutTabSettingEditDropDownDialog_Closed);
            editDropDownDialog.Show((IWin32Window) this);
        }

        private void ViewportScaleValueBox_Leave(object sender, EventArgs e)
        {
            // A box that was blank on Enter and is still blank stays blank rather than being
            // turned into fit-to-paper.
            if (string.IsNullOrEmpty(this.viewportScaleValueBox.Value) && this.isEmptyViewportScaleText)
                return;
            string str = "用紙サイズに合わせて拡大/縮小する";
            if (this.viewportScaleValueBox.Value != str)
            {
                string s = "縮尺を変更しない";
                if (this.viewportScaleValueBox.Value != s)
                {
                    string text = this.viewportScaleValueBox.Value;
                    // Accepts "1/250" as well as "250"; both become the denominator 250 after
                    // Calc.Round.
                    if (text.StartsWith("1/"))
                        text = text.Substring(2);
                    double denominator = StringConvert.ToDouble(text);
                    // A zero or negative denominator, such as "1/0", falls back to fit-to-paper.
                    if (!Calc.IsNearZero(denominator) && denominator >= 0.0)
                    {
                        double val1 = Calc.Round(denominator);
                        this.viewportScaleValueBox.Value = val1.ToString();
                    }
                    else
                        this.viewportScaleValueBox.Value = "用紙サイズに合わせて拡大/縮小する";
                }
            }
            GC.KeepAlive((object) this);
        }

        private void ViewportScaleValueBox_Enter(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.viewportScaleValueBox.Value))
                this.isEmptyViewportScaleText = true;
            else
                this.isEmptyViewportScaleText = false;
        }

        private void NameTextBox_TextChanged(object sender, EventArgs e)
        {
            // OK is disabled only while the name field is enabled and empty; when the name is
            // locked, an empty name does not block OK.
            if (this.EnabledLayoutName && string.IsNullOrEmpty(this.LayoutName))
                this.okButton.Enabled = false;
            else
                this.okButton.Enabled = true;
            GC.KeepAlive((object) this);
        }

        private void LayoutTabSettingEditDropDownDialog_Selected(object sender, SelectedValueEventArgs e)
        {
            this.viewportScaleValueBox.Value = e.Value;
            this.viewportScaleValueBox.SelectAll();
            GC.KeepAlive((object) this);
        }

        private void LayoutTabSettingEditDropDownDialog_Closed(object sender, EventArgs e)
        {
            this.viewportScaleValueBox.OwnerDropDown = false;
            // Copies the all-views choice made in the drop-down; GetViewportScales uses it to pick
            // which viewports to rescale.
            this.isChangedAllView = ((LayoutTabSettingEditDropDownDialog) sender).IsChangeAllView;
            GC.KeepAlive((object) this);
        }

        private void FramePrintButton_ButtonClick(object sender, EventArgs e)
        {
            FlamePrintDetailDialog flamePrintDetailDialog = new FlamePrintDetailDialog();
            // The detail dialog loads from and saves into the shared PrintSetting object, and only
            // an OK in the detail dialog writes changes.
            flamePrintDetailDialog.Load(this.PrintSetting);
            if (Application.ModalDialog.Show((Form) flamePrintDetailDialog) == DialogResult.OK)
                flamePrintDetailDialog.Save(this.PrintSetting);
            GC.KeepAlive((object) this);
        }

        private void ViewportNamePrintButton_ButtonClick(object sender, EventArgs e)
        {
            ViewportNamePrintDetailDialog namePrintDetailDialog = new ViewportNamePrintDetailDialog();
            namePrintDetailDialog.Load(this.PrintSetting);
            if (Application.ModalDialog.Show((Form) namePrintDetailDialog) == DialogResult.OK)
                namePrintDetailDialog.Save(this.PrintSetting);
            GC.KeepAlive((object) this);
        }

        private void FramePrintValueBox_ValueChanged(object sender, EventArgs e)
        {
            // Keeps the detail button in step with the switch: it is disabled when printing is set
            // to false.
            this.EnableDetailButton(this.framePrintValueBox, this.framePrintButton);
        }

        private void ViewportNamePrintValueBox_ValueChanged(object sender, EventArgs e)
        {
            this.EnableDetailButton(this.viewportNamePrintValueBox, this.viewportNamePrintButton);
        }
    }
}
