/*
 * A tool panel of six radio buttons lets the user pick one of six hatch edit modes; the EditType
 * property reads the chosen mode from whichever button is checked and checks the matching button
 * when it is set. Any change in a button raises PanelChanged with the panel as sender, so
 * listeners read EditType rather than the button. Context menu buttons can change the mode through
 * OnContextMenuClicked. The chosen mode is carried between panel instances through one static
 * field: UpdateParameters stores it and AcquireParameters puts it back on the buttons.
 */
using ValleLia.Entities.Architecture;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public class HatchEditPanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// The EditType getter tests the buttons in this order. MoveLine is the first member, so it
        /// has value 0 and is the value of the static field before anything is stored.
        /// </summary>
        public enum HatchEditType
        {
            MoveLine,
            DivideLine,
            AddPoint,
            MovePoint,
            DeletePoint,
            EditCurve
        }
        private FlatRadioButton radioButtonMove;
        private FlatRadioButton radioButtonDelete;
        private FlatRadioButton radioButtonAdd;
        private FlatRadioButton radioButtonMoveLine;
        private FlatRadioButton radioButtonDivideLine;
        private FlatRadioButton radioButtonCurve;
        private System.ComponentModel.Container components = null;

        public HatchEditPanel()
        {
            // If InitializeComponent or the font setup throws, this stays false, and the finally
            // block disposes the partly built control.
            bool ctorComplete = false;
            try
            {
                // この呼び出しは、Windows フォーム デザイナで必要です。
                InitializeComponent();
                // UserControlのフォントをシステムフォントに設定
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                Text = "編集方法";
                ctorComplete = true;
            }
            finally
            {
                if (!ctorComplete)
                    base.Dispose(true);
            }
        }


        #region Windows フォーム デザイナで生成されたコード
		
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HatchEditPanel));
            this.radioButtonMove = new FlatRadioButton();
            this.radioButtonDelete = new FlatRadioButton();
            this.radioButtonAdd = new FlatRadioButton();
            this.radioButtonMoveLine = new FlatRadioButton();
            this.radioButtonDivideLine = new FlatRadioButton();
            this.radioButtonCurve = new FlatRadioButton();
            this.SuspendLayout();
            // 
            // radioButtonMove
            // 
            resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
            this.radioButtonMove.ButtonImageKey = "Cmd.General.HatchEdit.MovePoint";
            this.radioButtonMove.LargeImage = true;
            this.radioButtonMove.Name = "radioButtonMove";
            this.radioButtonMove.ShowImage = true;
            this.radioButtonMove.Vertical = true;
            this.radioButtonMove.CheckedChanged += new System.EventHandler(this.radioButtonMove_CheckedChanged);
            // 
            // radioButtonDelete
            // 
            resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
            this.radioButtonDelete.ButtonImageKey = "Cmd.General.HatchEdit.DeletePoint";
            this.radioButtonDelete.LargeImage = true;
            this.radioButtonDelete.Name = "radioButtonDelete";
            this.radioButtonDelete.ShowImage = true;
            this.radioButtonDelete.Vertical = true;
            this.radioButtonDelete.CheckedChanged += new System.EventHandler(this.radioButtonDelete_CheckedChanged);
            // 
            // radioButtonAdd
            // 
            resources.ApplyResources(this.radioButtonAdd, "radioButtonAdd");
            this.radioButtonAdd.ButtonImageKey = "Cmd.General.HatchEdit.AddPoint";
            this.radioButtonAdd.LargeImage = true;
            this.radioButtonAdd.Name = "radioButtonAdd";
            this.radioButtonAdd.ShowImage = true;
            this.radioButtonAdd.Vertical = true;
            this.radioButtonAdd.CheckedChanged += new System.EventHandler(this.radioButtonAdd_CheckedChanged);
            // 
            // radioButtonMoveLine
            // 
            resources.ApplyResources(this.radioButtonMoveLine, "radioButtonMoveLine");
            this.radioButtonMoveLine.ButtonImageKey = "Cmd.General.HatchEdit.MoveLine";
            this.radioButtonMoveLine.Checked = true;
            this.radioButtonMoveLine.LargeImage = true;
            this.radioButtonMoveLine.Name = "radioButtonMoveLine";
            this.radioButtonMoveLine.ShowImage = true;
            this.radioButtonMoveLine.TabStop = true;
            this.radioButtonMoveLine.Vertical = true;
            this.radioButtonMoveLine.CheckedChanged += new System.EventHandler(this.radioButtonMoveLine_CheckedChanged);
            // 
            // radioButtonDivideLine
            // 
            resources.ApplyResources(this.radioButtonDivideLine, "radioButtonDivideLine");
            this.radioButtonDivideLine.ButtonImageKey = "Cmd.General.HatchEdit.DivideLine";
            this.radioButtonDivideLine.LargeImage = true;
            this.radioButtonDivideLine.Name = "radioButtonDivideLine";
            this.radioButtonDivideLine.ShowImage = true;
            this.radioButtonDivideLine.Vertical = true;
            this.radioButtonDivideLine.CheckedChanged += new System.EventHandler(this.radioButtonDivideLine_CheckedChanged);
            // 
            // radioButtonCurve
            // 
            resources.ApplyResources(this.radioButtonCurve, "radioButtonCurve");
            this.radioButtonCurve.ButtonImageKey = "Cmd.General.HatchEdit.Curve";
            this.radioButtonCurve.LargeImage = true;
            this.radioButtonCurve.Name = "radioButtonCurve";
            this.radioButtonCurve.ShowImage = true;
            this.radioButtonCurve.Vertical = true;
            this.radioButtonCurve.CheckedChanged += new System.EventHandler(this.radioButtonCurve_CheckedChanged);
            // 
            // HatchEditPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonCurve);
            this.Controls.Add(this.radioButtonDivideLine);
            this.Controls.Add(this.radioButtonMoveLine);
            this.Controls.Add(this.radioButtonMove);
            this.Controls.Add(this.radioButtonDelete);
            this.Controls.Add(this.radioButtonAdd);
            this.Name = "HatchEditPanel";
            this.ResumeLayout(false);
        }


        #endregion
        /// <summary>
        /// 破棄
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        public event System.EventHandler PanelChanged;

        protected void raise_PanelChanged(object value0, System.EventArgs value1)
        {
            // The delegate is copied to a local first, so a handler removed between the null test
            // and the call cannot cause a null call.
            System.EventHandler handler = PanelChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        public virtual void AcquireParameters()
        {
            // Because the field is static, a new panel opens on the last mode stored by any
            // instance, or on MoveLine if none was stored.
            EditType = type;
        }

        public virtual void UpdateParameters()
        {
            type = EditType;
        }

        /// <summary>
        /// This field is shared by every HatchEditPanel and is read and written only through
        /// AcquireParameters and UpdateParameters.
        /// </summary>
        static HatchEditType type;

        public HatchEditType EditType
        {
            get
            {
                // If none of the first five buttons is checked, the getter falls through to
                // EditCurve. It does this even when radioButtonCurve is also unchecked.
                if (radioButtonMoveLine.Checked)
                    return HatchEditType.MoveLine;
                if (radioButtonDivideLine.Checked)
                    return HatchEditType.DivideLine;
                if (radioButtonAdd.Checked)
                    return HatchEditType.AddPoint;
                if (radioButtonMove.Checked)
                    return HatchEditType.MovePoint;
                if (radioButtonDelete.Checked)
                    return HatchEditType.DeletePoint;
                return HatchEditType.EditCurve;
            }
            set
            {
                // A value that matches none of the cases changes nothing, so the current selection
                // stays.
                switch (value)
                {
                    case HatchEditType.MoveLine:
                        radioButtonMoveLine.Checked = true;
                        break;
                    case HatchEditType.DivideLine:
                        radioButtonDivideLine.Checked = true;
                        break;
                    case HatchEditType.AddPoint:
                        radioButtonAdd.Checked = true;
                        break;
                    case HatchEditType.MovePoint:
                        radioButtonMove.Checked = true;
                        break;
                    case HatchEditType.DeletePoint:
                        radioButtonDelete.Checked = true;
                        break;
                    case HatchEditType.EditCurve:
                        radioButtonCurve.Checked = true;
                        break;
                }
            }
        }

        public void OnContextMenuClicked(object sender, System.EventArgs e)
        {
            if (sender is FlatButton fb)
            {
                // The button's Name must spell an enum member exactly, for example "AddPoint". Any
                // other name makes Enum.Parse throw ArgumentException. A valid name checks a radio
                // button, and that button's handler raises PanelChanged.
                EditType = (HatchEditType)Enum.Parse(typeof(HatchEditType), fb.Name);
            }
        }

     

        void radioButtonMoveLine_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_PanelChanged(this, e);
        }

        void radioButtonDivideLine_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_PanelChanged(this, e);
        }

        void radioButtonAdd_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_PanelChanged(this, e);
        }

        void radioButtonMove_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_PanelChanged(this, e);
        }

        void radioButtonDelete_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_PanelChanged(this, e);
        }

        void radioButtonCurve_CheckedChanged(object sender, System.EventArgs e)
        {
            raise_PanelChanged(this, e);
        }
    }
}
