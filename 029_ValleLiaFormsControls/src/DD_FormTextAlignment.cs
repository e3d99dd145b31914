/*
 * Shows a drop-down grid of nine position buttons, plus an optional auto button, so a user can
 * pick a text alignment for a cell, and reports the choice when the window closes. Each editor
 * below builds the form with flags that choose which rows appear, then calls SetCellData with the
 * cell rectangle, the current value and a callback, and shows it. A value is a position name; when
 * the auto button exists, a manual choice also carries a ":Manualed" suffix. ToPositionName folds
 * alias names into the nine position names, both when loading a value and when making display
 * text. Escape closes without reporting, while any other close reports the value once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Exactly one of the nine position buttons is checked after a manual pick, and none after auto
    /// is chosen; BaseAlignment and BaseAlignmentManualed read and write this state through the
    /// buttons' Checked flags.
    /// </summary>
    public class DropDownFormTextAlignment : System.Windows.Forms.Form
    {
        protected FlatButton buttonRightBottom;
        protected FlatButton buttonBottom;
        protected FlatButton buttonLeftBottom;
        protected FlatButton buttonRight;
        protected FlatButton buttonCenter;
        protected FlatButton buttonLeft;
        protected FlatButton buttonRightTop;
        protected FlatButton buttonTop;
        protected FlatButton buttonLeftTop;
        protected FlatButton buttonAuto;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Set on the first OnClosed, so the callback runs at most once for each form.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Set only by the Escape key; OnClosed then skips the callback, which discards the edit.
        /// </summary>
        private bool escape;
        /// <summary>
        /// Fixed by the constructor; it decides whether SetCellData parses a ":Manualed" suffix and
        /// whether OnClosed appends one.
        /// </summary>
        private bool enabledAuto = false;

        // 値の変更を通知する
        private ValueChangedEventHandler eventHandler;

        /// <summary>
        /// Shrinks the designed layout rather than rebuilding it. Hiding buttonAuto moves all nine
        /// buttons up by its height, so a 24 px auto button lowers every Top and the form Height by
        /// 24. Hiding the middle row then lifts only the bottom row. When both flags are false,
        /// both shifts apply, auto first.
        /// </summary>
        public DropDownFormTextAlignment( bool visibleAuto, bool visibleVCenter)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            this.enabledAuto = visibleAuto;

            if (!visibleAuto)
            {
                this.buttonAuto.Visible = false;

                int delta;
                delta = this.buttonAuto.Height;

                this.buttonLeftTop.Top -= delta;
                this.buttonTop.Top -= delta;
                this.buttonRightTop.Top -= delta; 
                this.buttonLeft.Top -= delta;
                this.buttonCenter.Top -= delta;
                this.buttonRight.Top -= delta;
                this.buttonLeftBottom.Top -= delta;
                this.buttonBottom.Top -= delta;
                this.buttonRightBottom.Top -= delta;

                this.Height -= delta;
            }

            if ( !visibleVCenter)
            {
                buttonLeft.Visible = false;
                buttonCenter.Visible = false;
                buttonRight.Visible = false;

                int delta;

                delta = this.buttonCenter.Height;

                // Each bottom button rises by the height of the middle button above it, but the
                // form shrinks only by buttonCenter's height.
                this.buttonLeftBottom.Top -= this.buttonLeft.Height;
                this.buttonBottom.Top -= delta;
                this.buttonRightBottom.Top -= this.buttonRight.Height;

                this.Height -= delta;

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormTextAlignment));
            this.buttonRightBottom = new FlatButton();
            this.buttonBottom = new FlatButton();
            this.buttonLeftBottom = new FlatButton();
            this.buttonRight = new FlatButton();
            this.buttonCenter = new FlatButton();
            this.buttonLeft = new FlatButton();
            this.buttonRightTop = new FlatButton();
            this.buttonTop = new FlatButton();
            this.buttonLeftTop = new FlatButton();
            this.buttonAuto = new FlatButton();
            this.SuspendLayout();
            // 
            // buttonRightBottom
            // 
            resources.ApplyResources(this.buttonRightBottom, "buttonRightBottom");
            this.buttonRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            this.buttonRightBottom.Name = "buttonRightBottom";
            this.buttonRightBottom.ShowImage = true;
            this.buttonRightBottom.ShowText = false;
            this.buttonRightBottom.Click += new System.EventHandler(this.buttonRightBottom_Click);
            // 
            // buttonBottom
            // 
            resources.ApplyResources(this.buttonBottom, "buttonBottom");
            this.buttonBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonBottom.Name = "buttonBottom";
            this.buttonBottom.ShowImage = true;
            this.buttonBottom.ShowText = false;
            this.buttonBottom.Click += new System.EventHandler(this.buttonBottom_Click);
            // 
            // buttonLeftBottom
            // 
            resources.ApplyResources(this.buttonLeftBottom, "buttonLeftBottom");
            this.buttonLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonLeftBottom.Name = "buttonLeftBottom";
            this.buttonLeftBottom.ShowImage = true;
            this.buttonLeftBottom.ShowText = false;
            this.buttonLeftBottom.Click += new System.EventHandler(this.buttonLeftBottom_Click);
            // 
            // buttonRight
            // 
            resources.ApplyResources(this.buttonRight, "buttonRight");
            this.buttonRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.ShowImage = true;
            this.buttonRight.ShowText = false;
            this.buttonRight.Click += new System.EventHandler(this.buttonRight_Click);
            // 
            // buttonCenter
            // 
            resources.ApplyResources(this.buttonCenter, "buttonCenter");
            this.buttonCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonCenter.Name = "buttonCenter";
            this.buttonCenter.ShowImage = true;
            this.buttonCenter.ShowText = false;
            this.buttonCenter.Click += new System.EventHandler(this.buttonCenter_Click);
            // 
            // buttonLeft
            // 
            resources.ApplyResources(this.buttonLeft, "buttonLeft");
            this.buttonLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.ShowImage = true;
            this.buttonLeft.ShowText = false;
            this.buttonLeft.Click += new System.EventHandler(this.buttonLeft_Click);
            // 
            // buttonRightTop
            // 
            resources.ApplyResources(this.buttonRightTop, "buttonRightTop");
            this.buttonRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonRightTop.Name = "buttonRightTop";
            this.buttonRightTop.ShowImage = true;
            this.buttonRightTop.ShowText = false;
            this.buttonRightTop.Click += new System.EventHandler(this.buttonRightTop_Click);
            // 
            // buttonTop
            // 
            resources.ApplyResources(this.buttonTop, "buttonTop");
            this.buttonTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonTop.Name = "buttonTop";
            this.buttonTop.ShowImage = true;
            this.buttonTop.ShowText = false;
            this.buttonTop.Click += new System.EventHandler(this.buttonTop_Click);
            // 
            // buttonLeftTop
            // 
            resources.ApplyResources(this.buttonLeftTop, "buttonLeftTop");
            this.buttonLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonLeftTop.Name = "buttonLeftTop";
            this.buttonLeftTop.ShowImage = true;
            this.buttonLeftTop.ShowText = false;
            this.buttonLeftTop.Click += new System.EventHandler(this.buttonLeftTop_Click);
            // 
            // buttonAuto
            // 
            resources.ApplyResources(this.buttonAuto, "buttonAuto");
            this.buttonAuto.ButtonImageKey = "SteelAlignVAuto";
            this.buttonAuto.Name = "buttonAuto";
            this.buttonAuto.ShowImage = true;
            this.buttonAuto.Click += new System.EventHandler(this.buttonAuto_Click);
            // 
            // DropDownFormTextAlignment
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.buttonAuto);
            this.Controls.Add(this.buttonRightBottom);
            this.Controls.Add(this.buttonBottom);
            this.Controls.Add(this.buttonLeftBottom);
            this.Controls.Add(this.buttonRight);
            this.Controls.Add(this.buttonCenter);
            this.Controls.Add(this.buttonLeft);
            this.Controls.Add(this.buttonRightTop);
            this.Controls.Add(this.buttonTop);
            this.Controls.Add(this.buttonLeftTop);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDownFormTextAlignment";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #region プロパティ

        public bool EnabledAuto
        {
            get { return enabledAuto; }
        }

        /// <summary>
        /// The getter scans the buttons from top-left to bottom-right and returns the first checked
        /// one. When none is checked (auto mode, or after null or unknown text was set), it falls
        /// back to "LeftTop".
        /// </summary>
        public string BaseAlignment
        {
            get
            {
                if (this.buttonLeftTop.Checked) return "LeftTop";
                if (this.buttonTop.Checked) return "Top";
                if (this.buttonRightTop.Checked) return "RightTop";
                if (this.buttonLeft.Checked) return "Left";
                if (this.buttonCenter.Checked) return "Center";
                if (this.buttonRight.Checked) return "Right";
                if (this.buttonLeftBottom.Checked) return "LeftBottom";
                if (this.buttonBottom.Checked) return "Bottom";
                if (this.buttonRightBottom.Checked) return "RightBottom";

                return "LeftTop";
            }
            set
            {
                // Clearing every button first, auto included, guarantees that at most one position
                // stays checked and that any set leaves auto mode.
                this.buttonAuto.Checked = false;

                this.buttonLeftTop.Checked = false;
                this.buttonTop.Checked = false;
                this.buttonRightTop.Checked = false;
                this.buttonLeft.Checked = false;
                this.buttonCenter.Checked = false;
                this.buttonRight.Checked = false;
                this.buttonLeftBottom.Checked = false;
                this.buttonBottom.Checked = false;
                this.buttonRightBottom.Checked = false;

                // Aliases such as "MiddleCenter" become "Center" here. Null, empty or unmatched
                // text checks nothing, so the getter then answers "LeftTop".
                value = ToPositionName(value);
                if (!string.IsNullOrEmpty(value))
                {
                    if (value == "LeftTop") this.buttonLeftTop.Checked = true;
                    else if (value == "Top") this.buttonTop.Checked = true;
                    else if (value == "RightTop") this.buttonRightTop.Checked = true;
                    else if (value == "Left") this.buttonLeft.Checked = true;
                    else if (value == "Center") this.buttonCenter.Checked = true;
                    else if (value == "Right") this.buttonRight.Checked = true;
                    else if (value == "LeftBottom") this.buttonLeftBottom.Checked = true;
                    else if (value == "Bottom") this.buttonBottom.Checked = true;
                    else if (value == "RightBottom") this.buttonRightBottom.Checked = true;               
                }
            }
        }

        /// <summary>
        /// The position name for another name that the alignment enum gives the same place
        /// (Enum.ToString of a place with several names may give any of them, as under Mono);
        /// other text as it is.
        /// </summary>
        public static string ToPositionName(string name)
        {
            // A null name matches no case and falls to default, so it comes back as null. A name
            // that is already a position, such as "Top", is also returned as it is.
            switch (name)
            {
                case "BottomLeft": case "BaseLeft": case "ReferencePoint": return "LeftBottom";
                case "BottomCenter": case "CenterBottom": case "BaseCenter": case "BaseLineCenter": case "BCCenter": return "Bottom";
                case "BottomRight": case "BaseRight": return "RightBottom";
                case "LeftMiddle": case "MiddleLeft": case "lm": return "Left";
                case "CenterMiddle": case "MiddleCenter": case "Middle": return "Center";
                case "RightMiddle": case "MiddleRight": return "Right";
                case "TopLeft": return "LeftTop";
                case "CenterTop": case "TopCenter": return "Top";
                case "TopRight": return "RightTop";
                default: return name;
            }
        }

        /// <summary>
        /// True means auto is not checked. Setting false checks auto and clears all nine positions;
        /// setting true only unchecks auto and leaves the position buttons untouched.
        /// </summary>
        public bool BaseAlignmentManualed
        {
            get { return !this.buttonAuto.Checked; }
            set 
            {
               
                this.buttonAuto.Checked = !value;
                if (!BaseAlignmentManualed)
                {
                    this.buttonLeftTop.Checked = false;
                    this.buttonTop.Checked = false;
                    this.buttonRightTop.Checked = false;
                    this.buttonLeft.Checked = false;
                    this.buttonCenter.Checked = false;
                    this.buttonRight.Checked = false;
                    this.buttonLeftBottom.Checked = false;
                    this.buttonBottom.Checked = false;
                    this.buttonRightBottom.Checked = false;
                }
            }
        }

        #endregion プロパティ



        /// <summary>
        /// Must run after the constructor, because the bounds are computed from the form's size
        /// once the rows have been hidden.
        /// </summary>
        public void SetCellData(Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;

            if (value != null)
            {
                if ( this.EnabledAuto)
                {
                    // "Top:Manualed" checks Top and leaves auto off, while a bare "Top" checks Top
                    // and then turns auto on, which clears Top. The order matters: the
                    // BaseAlignment setter unchecks auto, so the manual flag has to be applied
                    // after it.
                    string[] ss = value.Split(':');
                    this.BaseAlignment = ss[0];
                    this.BaseAlignmentManualed = (ss.Length >= 2 && ss[1] == "Manualed");
                }
                else
                {
                    this.BaseAlignment = value;
                }
            }
            else
            {
                this.BaseAlignment = null; // default none
            }

            // The form is placed from the cell rectangle and its own current Size, so the size has
            // to be final by this point.
            this.Bounds = ControlPaint.GetDropDownBounds(cellBounds, this.Size);
        }



        /// <summary>
        /// Returning true stops further key handling. Return closes and keeps the choice; Escape
        /// marks the edit as discarded before closing.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                escape = true;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Registers with the application's form manager only once shown, and OnClosed removes the
        /// form again.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            Application.FormManager.Remove(this);

            // Any close that is not an Escape reports the value, including a close caused by
            // losing the drop-down some other way.
            if (!closed)
            {
                this.closed = true;
                if (this.escape == false)
                {
                    if (this.eventHandler != null)
                    {
                        // In auto mode the getter yields "LeftTop" with no suffix, and
                        // ValueToDisplayText reads a missing suffix as auto.
                        string value = this.BaseAlignment;
                        if (this.EnabledAuto && this.BaseAlignmentManualed) value += ":Manualed";

                        eventHandler(value);
                    }
                }
            }
        }

        #region イベントハンドラ
        
        /// <summary>
        /// Each position click checks its button, and through the setter turns auto off, before
        /// closing, so OnClosed reports the new position with ":Manualed" when auto is enabled.
        /// </summary>
        protected void buttonLeftTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "LeftTop";
            Close();
        }
        protected void buttonTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "Top";
            Close();
        }
        protected void buttonRightTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "RightTop";
            Close();
        }
        protected void buttonLeft_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "Left";
            Close();
        }
        protected void buttonCenter_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "Center";
            Close();
        }
        protected void buttonRight_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "Right";
            Close();
        }
        protected void buttonLeftBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "LeftBottom";
            Close();
        }
        protected void buttonBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "Bottom";
            Close();
        }
        protected void buttonRightBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = "RightBottom";
            Close();
        }
        /// <summary>
        /// Checks auto and clears every position, so the reported value becomes "LeftTop" with no
        /// suffix.
        /// </summary>
        protected void buttonAuto_Click(object sender, EventArgs e)
        {
            this.BaseAlignmentManualed = false;
            Close();
        }

        #endregion イベントハンドラ

    }

    /// <summary>
    /// Handles values of the form "Position" or "Position:Manualed" and opens the form with both
    /// the auto button and the middle row.
    /// </summary>
    public class DropDownFormTextAlignmentEditor : ValueEditor
    {
        public override string ValueToDisplayText(string value)
        {
            string txt = null;

            // Without a ":Manualed" second part the text is always 自動, whatever position is
            // stored. With it, the position is folded through ToPositionName and given a Japanese
            // label, and an unknown position yields null.
            string[] ss = value.Split(':');
            ss[0] = DropDownFormTextAlignment.ToPositionName(ss[0]);
            if (ss.Length >= 2 && ss[1] == "Manualed")
            {
                if (ss[0] == "Left") txt = "左";
                else if (ss[0] == "Center") txt = "中央";
                else if (ss[0] == "Right") txt = "右";
                else if (ss[0] == "Top") txt = "上";
                else if (ss[0] == "Bottom") txt = "下";
                else if (ss[0] == "LeftTop") txt = "左上";
                else if (ss[0] == "RightTop") txt = "右上";
                else if (ss[0] == "LeftBottom") txt = "左下";
                else if (ss[0] == "RightBottom") txt = "右下";
            }
            else
            {
                txt = "自動";
            }

            return txt;
        }

        public override bool IsDialog
        {
            get { return false; }
        }
        public override void ShowDropDown(Control owner, Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            var dropDownAlignment = new DropDownFormTextAlignment(true, true);
            dropDownAlignment.SetCellData(cellBounds, value, eventHandler);

            dropDownAlignment.Show(owner);
        }
    }

    /// <summary>
    /// Handles plain position names with no suffix, opening the form without an auto button. Names
    /// that match none of the nine positions display as null.
    /// </summary>
    public class DropDownFormTextAlignmentHideAutoEditor : ValueEditor
    {
        public override string ValueToDisplayText(string value)
        {
            string txt = null;

            value = DropDownFormTextAlignment.ToPositionName(value);
            if (value == "Left") txt = "左";
            else if (value == "Center") txt = "中央";
            else if (value == "Right") txt = "右";
            else if (value == "Top") txt = "上";
            else if (value == "Bottom") txt = "下";
            else if (value == "LeftTop") txt = "左上";
            else if (value == "RightTop") txt = "右上";
            else if (value == "LeftBottom") txt = "左下";
            else if (value == "RightBottom") txt = "右下";


            return txt;
        }

        public override bool IsDialog
        {
            get { return false; }
        }
        public override void ShowDropDown(Control owner, Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            var dropDownAlignment = new DropDownFormTextAlignment( false, true);
            dropDownAlignment.SetCellData(cellBounds, value, eventHandler);

            dropDownAlignment.Show(owner);
        }
    }

    /// <summary>
    /// 添字配置専用
    /// </summary>
    public class DropDownFormArticleMarkSubscriptAlignmentEditor : ValueEditor
    {
        public override string ValueToDisplayText(string value)
        {
            string txt = null;

            value = DropDownFormTextAlignment.ToPositionName(value);
            if (value == "Top") txt = "上";
            else if (value == "Bottom") txt = "下";
            else if (value == "LeftTop") txt = "左上";
            else if (value == "RightTop") txt = "右上";
            else if (value == "LeftBottom") txt = "左下";
            else if (value == "RightBottom") txt = "右下";


            return txt;
        }

        public override bool IsDialog
        {
            get { return false; }
        }
        public override void ShowDropDown(Control owner, Rectangle cellBounds, string value, ValueChangedEventHandler eventHandler)
        {
            // Both flags are false, so the auto button and the middle row are hidden and the form
            // shrinks by both of their heights.
            var dropDownAlignment = new DropDownFormTextAlignment(false, false);
            dropDownAlignment.SetCellData(cellBounds, value, eventHandler);

            dropDownAlignment.Show(owner);
        }
    }


}
