/*
 * Shows a fixed tool window with six distance boxes (upper, lower, top, bottom, left, right) and
 * re-raises each box's change as a separate event of the dialog. Callers read and write the values
 * through the six double properties, which pass straight through to each box's ValueDouble, so the
 * dialog keeps no copy of its own. Showing the window registers it with FormManager as a
 * drop-down. Closing it, by Escape or by a Close call from outside, unregisters it and then raises
 * DropDownClosed. Every re-raised event carries a null sender and null event data, so subscribers
 * can tell the sources apart only by which event fired.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    public class InfiPointsImageCreateDirectionDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// The six distance boxes; each backs one Distance property and is wired to its own
        /// ValueChanged handler in InitializeComponent.
        /// </summary>
        private ValueBox upperValueBox;
        private ValueBox rightValueBox;
        private ValueBox topValueBox;
        private ValueBox lowerValueBox;
        private ValueBox leftValueBox;
        private ValueBox bottomValueBox;

        #region フィールド

        private System.ComponentModel.Container components;

        #endregion

        #region イベント

        // UpperValueChangedイベント
        public event System.EventHandler UpperValueChanged;
        /// <summary>
        /// Invokes subscribers only when at least one is attached; the other five change raisers
        /// and OnDropDownClosed follow the same pattern.
        /// </summary>
        protected void OnUpperValueChanged(object sender, EventArgs e)
        {
            if (UpperValueChanged != null)
            {
                UpperValueChanged(sender, e);
            }
        }

        // LowerValueChangedイベント
        public event System.EventHandler LowerValueChanged;
        protected void OnLowerValueChanged(object sender, EventArgs e)
        {
            if (LowerValueChanged != null)
            {
                LowerValueChanged(sender, e);
            }
        }

        // TopValueChangedイベント
        public event System.EventHandler TopValueChanged;
        protected void OnTopValueChanged(object sender, EventArgs e)
        {
            if (TopValueChanged != null)
            {
                TopValueChanged(sender, e);
            }
        }

        // BottomValueChangedイベント
        public event System.EventHandler BottomValueChanged;
        protected void OnBottomValueChanged(object sender, EventArgs e)
        {
            if (BottomValueChanged != null)
            {
                BottomValueChanged(sender, e);
            }
        }

        // LeftValueChangedイベント
        public event System.EventHandler LeftValueChanged;
        protected void OnLeftValueChanged(object sender, EventArgs e)
        {
            if (LeftValueChanged != null)
            {
                LeftValueChanged(sender, e);
            }
        }

        // RightValueChangedイベント
        public event System.EventHandler RightValueChanged;
        protected void OnRightValueChanged(object sender, EventArgs e)
        {
            if (RightValueChanged != null)
            {
                RightValueChanged(sender, e);
            }
        }

        // DropDownClosedイベント
        public event System.EventHandler DropDownClosed;
        protected void OnDropDownClosed(object sender, EventArgs e)
        {
            if (DropDownClosed != null)
            {
                DropDownClosed(sender, e);
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Like the five properties below, this reads and writes the box's ValueDouble directly, so
        /// a read gives the box's current content rather than a stored value.
        /// </summary>
        public double UpperDistance
        {
            get
            {
                return upperValueBox.ValueDouble;
            }
            set
            {
                upperValueBox.ValueDouble = value;
            }
        }

        public double LowerDistance
        {
            get
            {
                return lowerValueBox.ValueDouble;
            }
            set
            {
                lowerValueBox.ValueDouble = value;
            }
        }

        public double TopDistance
        {
            get
            {
                return topValueBox.ValueDouble;
            }
            set
            {
                topValueBox.ValueDouble = value;
            }
        }

        public double BottomDistance
        {
            get
            {
                return bottomValueBox.ValueDouble;
            }
            set
            {
                bottomValueBox.ValueDouble = value;
            }
        }

        public double LeftDistance
        {
            get
            {
                return leftValueBox.ValueDouble;
            }
            set
            {
                leftValueBox.ValueDouble = value;
            }
        }

        public double RightDistance
        {
            get
            {
                return rightValueBox.ValueDouble;
            }
            set
            {
                rightValueBox.ValueDouble = value;
            }
        }

        #endregion

        #region メソッド

        // コンストラクタ
        public InfiPointsImageCreateDirectionDialog()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the six boxes already exist as child controls
            // when the default font is set up.
            DpiHelper.SetupDefaultFont(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit Dispose, not from a finalizer,
            // then lets the base release the form and its child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InfiPointsImageCreateDirectionDialog));
            this.upperValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.rightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.topValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.lowerValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.leftValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.bottomValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // upperValueBox
            // 
            resources.ApplyResources(this.upperValueBox, "upperValueBox");
            this.upperValueBox.Items.Add(resources.GetString("upperValueBox.Items"));
            this.upperValueBox.Items.Add(resources.GetString("upperValueBox.Items1"));
            this.upperValueBox.Name = "upperValueBox";
            this.upperValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.upperValueBox.ValueChanged += new System.EventHandler(this.UpperValueBox_ValueChanged);
            // 
            // rightValueBox
            // 
            resources.ApplyResources(this.rightValueBox, "rightValueBox");
            this.rightValueBox.Items.Add(resources.GetString("rightValueBox.Items"));
            this.rightValueBox.Items.Add(resources.GetString("rightValueBox.Items1"));
            this.rightValueBox.Name = "rightValueBox";
            this.rightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.rightValueBox.ValueChanged += new System.EventHandler(this.RightValueBox_ValueChanged);
            // 
            // topValueBox
            // 
            resources.ApplyResources(this.topValueBox, "topValueBox");
            this.topValueBox.Items.Add(resources.GetString("topValueBox.Items"));
            this.topValueBox.Items.Add(resources.GetString("topValueBox.Items1"));
            this.topValueBox.Name = "topValueBox";
            this.topValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.topValueBox.ValueChanged += new System.EventHandler(this.TopValueBox_ValueChanged);
            // 
            // lowerValueBox
            // 
            resources.ApplyResources(this.lowerValueBox, "lowerValueBox");
            this.lowerValueBox.Items.Add(resources.GetString("lowerValueBox.Items"));
            this.lowerValueBox.Items.Add(resources.GetString("lowerValueBox.Items1"));
            this.lowerValueBox.Name = "lowerValueBox";
            this.lowerValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.lowerValueBox.ValueChanged += new System.EventHandler(this.LowerValueBox_ValueChanged);
            // 
            // leftValueBox
            // 
            resources.ApplyResources(this.leftValueBox, "leftValueBox");
            this.leftValueBox.Items.Add(resources.GetString("leftValueBox.Items"));
            this.leftValueBox.Items.Add(resources.GetString("leftValueBox.Items1"));
            this.leftValueBox.Name = "leftValueBox";
            this.leftValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.leftValueBox.ValueChanged += new System.EventHandler(this.LeftValueBox_ValueChanged);
            // 
            // bottomValueBox
            // 
            resources.ApplyResources(this.bottomValueBox, "bottomValueBox");
            this.bottomValueBox.Items.Add(resources.GetString("bottomValueBox.Items"));
            this.bottomValueBox.Items.Add(resources.GetString("bottomValueBox.Items1"));
            this.bottomValueBox.Name = "bottomValueBox";
            this.bottomValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
            this.bottomValueBox.ValueChanged += new System.EventHandler(this.BottomValueBox_ValueChanged);
            // 
            // InfiPointsImageCreateDirectionDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.bottomValueBox);
            this.Controls.Add(this.leftValueBox);
            this.Controls.Add(this.lowerValueBox);
            this.Controls.Add(this.topValueBox);
            this.Controls.Add(this.rightValueBox);
            this.Controls.Add(this.upperValueBox);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfiPointsImageCreateDirectionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Registers the boxes for Enter-key focus movement in the order upper, lower, top,
            // bottom, left, right, all with the same second argument 0; this order differs from
            // the order in which the controls were added to the form.
            list.Add(upperValueBox, 0);
            list.Add(lowerValueBox, 0);
            list.Add(topValueBox, 0);
            list.Add(bottomValueBox, 0);
            list.Add(leftValueBox, 0);
            list.Add(rightValueBox, 0);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The form has no control box, so this is the keyboard route to closing it; every
            // other key goes to the default dialog-key handling.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration comes after base.OnShown, so Shown subscribers run before FormManager
            // has the drop-down.
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Unregisters before raising DropDownClosed, so listeners to that event see the dialog
            // already removed from FormManager.
            FormManager.Remove(this);

            OnDropDownClosed(null, null);
        }

        #endregion

        /// <summary>
        /// Each of these six handlers maps one box's ValueChanged to the matching dialog event and
        /// drops the box's own sender and arguments.
        /// </summary>
        private void UpperValueBox_ValueChanged(object sender, EventArgs e)
        {
            OnUpperValueChanged(null, null);
        }

        private void LowerValueBox_ValueChanged(object sender, EventArgs e)
        {
            OnLowerValueChanged(null, null);
        }

        private void TopValueBox_ValueChanged(object sender, EventArgs e)
        {
            OnTopValueChanged(null, null);
        }

        private void BottomValueBox_ValueChanged(object sender, EventArgs e)
        {
            OnBottomValueChanged(null, null);
        }

        private void LeftValueBox_ValueChanged(object sender, EventArgs e)
        {
            OnLeftValueChanged(null, null);
        }

        private void RightValueBox_ValueChanged(object sender, EventArgs e)
        {
            OnRightValueChanged(null, null);
        }
    }
}
