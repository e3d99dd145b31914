using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// StandPipeMarkCreatePanelDropDown の概要の説明です。
    /// </summary>
    public class StandPipeMarkCreatePanelDropDown : Form, IMoveFocusByEnterKey
    {
        private ValleLia.Forms.Controls.ValueBox valueBoxAngle;
        private ValleLia.Forms.Controls.ValueBox valueBoxSize;
        private ValleLia.Forms.Controls.ValueBox valueBoxArrowShape;
        private ValleLia.Forms.Controls.ValueBox valueBoxDistance;
        private System.Windows.Forms.CheckBox checkBoxDistance;
        private System.Windows.Forms.CheckBox checkBoxFitSpearColor;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
	    private System.ComponentModel.Container components = null;
        bool closed = false;
        bool escape = false;
        ValueChangedEventHandler eventHandler = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StandPipeMarkCreatePanelDropDown(bool isAuto)
            : base()
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;

            // 矢印の形状
            this.valueBoxArrowShape.Items.Add("矢印");
            this.valueBoxArrowShape.Items.Add("三角");
            this.valueBoxArrowShape.Items.Add("傾斜付き三角");
            this.valueBoxArrowShape.SelectedIndex = 0;

            // 自動引き出し線ではない場合は、距離ボックス(小さなボックス)を隠す
            if (false == isAuto)
            {
                int height = this.valueBoxDistance.Height - this.checkBoxDistance.Location.Y;
                int dropDownSize = this.valueBoxDistance.Location.Y + height;
                this.checkBoxDistance.Visible = false;
                this.valueBoxDistance.Visible = false;
                this.Height = this.Height - dropDownSize;
            }
        }
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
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

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandPipeMarkCreatePanelDropDown));
            this.valueBoxAngle = new Forms.Controls.ValueBox();
            this.valueBoxSize = new Forms.Controls.ValueBox();
            this.valueBoxArrowShape = new Forms.Controls.ValueBox();
            this.valueBoxDistance = new Forms.Controls.ValueBox();
            this.checkBoxDistance = new System.Windows.Forms.CheckBox();
            this.checkBoxFitSpearColor = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // valueBoxAngle
            // 
            resources.ApplyResources(this.valueBoxAngle, "valueBoxAngle");
            this.valueBoxAngle.Name = "valueBoxAngle";
            this.valueBoxAngle.PasswordChar = '\0';
            this.valueBoxAngle.ValueType = Forms.Controls.ValueType.DOUBLE;
            // 
            // valueBoxSize
            // 
            resources.ApplyResources(this.valueBoxSize, "valueBoxSize");
            this.valueBoxSize.Name = "valueBoxSize";
            this.valueBoxSize.PasswordChar = '\0';
            this.valueBoxSize.ValueType = Forms.Controls.ValueType.DOUBLE;
            // 
            // valueBoxArrowShape
            // 
            resources.ApplyResources(this.valueBoxArrowShape, "valueBoxArrowShape");
            this.valueBoxArrowShape.Name = "valueBoxArrowShape";
            this.valueBoxArrowShape.PasswordChar = '\0';
            this.valueBoxArrowShape.Style = Forms.Controls.ValueBoxStyle.COMBO;
            // 
            // valueBoxDistance
            // 
            resources.ApplyResources(this.valueBoxDistance, "valueBoxDistance");
            this.valueBoxDistance.Name = "valueBoxDistance";
            this.valueBoxDistance.PasswordChar = '\0';
            this.valueBoxDistance.ValueType = Forms.Controls.ValueType.DOUBLE;
            // 
            // checkBoxDistance
            // 
            resources.ApplyResources(this.checkBoxDistance, "checkBoxDistance");
            this.checkBoxDistance.Checked = true;
            this.checkBoxDistance.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDistance.Name = "checkBoxDistance";
            this.checkBoxDistance.UseVisualStyleBackColor = true;
            this.checkBoxDistance.CheckedChanged += new System.EventHandler(this.CheckBoxDistance_CheckedChanged);
            // 
            // checkBoxFitSpearColor
            // 
            resources.ApplyResources(this.checkBoxFitSpearColor, "checkBoxFitSpearColor");
            this.checkBoxFitSpearColor.Checked = true;
            this.checkBoxFitSpearColor.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFitSpearColor.Name = "checkBoxFitSpearColor";
            this.checkBoxFitSpearColor.UseVisualStyleBackColor = true;
            // 
            // StandPipeMarkCreatePanelDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxFitSpearColor);
            this.Controls.Add(this.checkBoxDistance);
            this.Controls.Add(this.valueBoxDistance);
            this.Controls.Add(this.valueBoxAngle);
            this.Controls.Add(this.valueBoxSize);
            this.Controls.Add(this.valueBoxArrowShape);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StandPipeMarkCreatePanelDropDown";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// データを渡します
        /// </summary>
        public void SetCellData(Rectangle cellBounds, String value, ValueChangedEventHandler eventHandler)
        {
            this.eventHandler = eventHandler;

            // 矢印種類,角度,サイズ
            String[] data = (value ?? String.Empty).Split(',');

            if (cellBounds.Width > this.Width)
            {
                this.Width = cellBounds.Width;
            }

            this.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, this.Size);

            if (String.IsNullOrEmpty(value))
            {
                valueBoxArrowShape.Text = String.Empty;
                valueBoxAngle.Text = String.Empty;
                valueBoxSize.Text = String.Empty;
            }
            else
            {
                valueBoxArrowShape.Text = data[0];
                valueBoxAngle.Text = data[1];
                valueBoxSize.Text = data[2];
            }
        }

        public event EventHandler DropDownClosed;

        public int ArrowShapeFlag
        {
            get { return valueBoxArrowShape.SelectedIndex; }
            set { valueBoxArrowShape.SelectedIndex = value; }
        }

        public double Angle
        {
            get { return valueBoxAngle.ValueDouble; }
            set { valueBoxAngle.ValueDouble = value; }
        }

        public double ArrowSize
        {
            get { return valueBoxSize.ValueDouble; }
            set { valueBoxSize.ValueDouble = value; }
        }

        public bool DoInsertSymbol
        {
            get { return checkBoxDistance.Checked; }
            set { checkBoxDistance.Checked = value; }
        }

        public double SymbolDistance
        {
            get { return valueBoxDistance.ValueDouble; }
            set { valueBoxDistance.ValueDouble = value; }
        }

        public bool FitSpearColor
        {
            get { return checkBoxFitSpearColor.Checked; }
            set { checkBoxFitSpearColor.Checked = value; }
        }

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(valueBoxAngle, 0);
            list.Add(valueBoxSize, 0);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                this.escape = true;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ValleLia.Application.FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            ValleLia.Application.FormManager.Remove(this);
            if (false == this.closed)
            {
                this.closed = true;
                if (!escape)
                {
                    if (this.eventHandler != null)
                    {
                        if (false == String.IsNullOrEmpty(this.valueBoxArrowShape.Text)
                            && false == String.IsNullOrEmpty(this.valueBoxAngle.Text)
                            && false == String.IsNullOrEmpty(this.valueBoxSize.Text))
                        {
                            this.eventHandler(this.valueBoxArrowShape.Text + "," + this.valueBoxAngle.Text + "," + this.valueBoxSize.Text);
                        }
                    }
                }
            }
            if (DropDownClosed != null)
            {
                DropDownClosed(null, null);
            }
        }

        void CheckBoxDistance_CheckedChanged(object sender, EventArgs e)
        {
            this.valueBoxDistance.Enabled = this.checkBoxDistance.Checked;
        }
    }
}
