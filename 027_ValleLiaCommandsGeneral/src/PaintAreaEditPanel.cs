/*
 * Hosts a WinForms panel for choosing one of eight paint-area edit modes and, for the add-point
 * mode only, whether a new point is a free point or follows an entity. The mode buttons live in
 * panelEditType and share one CheckedChanged handler. When a mode is selected, that handler
 * enables the add-type pair and raises EditTypeChanged with the panel as sender. The EditType and
 * PointAddType properties map between the checked buttons and the nested enums. AcquireParameters
 * restores both values from Parameters under fixed keys, and UpdateParameters writes them back
 * under the same keys.
 */
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Forms;

using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 描画エリア編集用パネル
    /// </summary>
    public class PaintAreaEditPanel : UserControl, ICommandChildPanel
    {
        private FlatRadioButton radioButtonDeletePoint;
        private FlatRadioButton radioButtonMovePoint;
        private FlatRadioButton radioButtonAddPoint;
        private FlatRadioButton radioButtonMoveLine;
        private FlatRadioButton radioButtonConnect;
        private FlatRadioButton radioButtonDivide;
        private FlatRadioButton radioButtonChangeLine;
        private FlatRadioButton radioButtonChangeArc;
        private PictureBox pictureBox1;
        private RadioButton radioButtonAddTypePoint;
        private RadioButton radioButtonAddTypeEntity;
        private Panel panelEditType;
        private System.ComponentModel.Container components;

        public PaintAreaEditPanel()
        {
            // Controls must exist before the DPI helper adjusts fonts, so this runs first.
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            Text = "編集方法";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, text and positions come from the resource file. The Point add type starts
        /// checked. Entity needs no handler of its own: both sit directly on this control, so
        /// checking either one unchecks the other, and the Point button's handler runs either way.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PaintAreaEditPanel));
            radioButtonChangeArc = new FlatRadioButton();
            radioButtonDeletePoint = new FlatRadioButton();
            radioButtonMovePoint = new FlatRadioButton();
            radioButtonAddPoint = new FlatRadioButton();
            radioButtonMoveLine = new FlatRadioButton();
            radioButtonConnect = new FlatRadioButton();
            radioButtonDivide = new FlatRadioButton();
            radioButtonChangeLine = new FlatRadioButton();
            pictureBox1 = new PictureBox();
            radioButtonAddTypePoint = new RadioButton();
            radioButtonAddTypeEntity = new RadioButton();
            panelEditType = new Panel();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            panelEditType.SuspendLayout();
            SuspendLayout();
            //
            // radioButtonChangeArc
            //
            resources.ApplyResources(radioButtonChangeArc, "radioButtonChangeArc");
            radioButtonChangeArc.ButtonImageKey = "Cmd.General.PaintAreaEdit.ChangeArc";
            radioButtonChangeArc.LargeImage = true;
            radioButtonChangeArc.Name = "radioButtonChangeArc";
            radioButtonChangeArc.ShowImage = true;
            radioButtonChangeArc.TabStop = true;
            radioButtonChangeArc.Vertical = true;
            radioButtonChangeArc.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonDeletePoint
            //
            resources.ApplyResources(radioButtonDeletePoint, "radioButtonDeletePoint");
            radioButtonDeletePoint.ButtonImageKey = "Cmd.General.PaintAreaEdit.DeletePoint";
            radioButtonDeletePoint.LargeImage = true;
            radioButtonDeletePoint.Name = "radioButtonDeletePoint";
            radioButtonDeletePoint.ShowImage = true;
            radioButtonDeletePoint.TabStop = true;
            radioButtonDeletePoint.Vertical = true;
            radioButtonDeletePoint.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonMovePoint
            //
            resources.ApplyResources(radioButtonMovePoint, "radioButtonMovePoint");
            radioButtonMovePoint.ButtonImageKey = "Cmd.General.PaintAreaEdit.MovePoint";
            radioButtonMovePoint.LargeImage = true;
            radioButtonMovePoint.Name = "radioButtonMovePoint";
            radioButtonMovePoint.ShowImage = true;
            radioButtonMovePoint.TabStop = true;
            radioButtonMovePoint.Vertical = true;
            radioButtonMovePoint.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonAddPoint
            //
            resources.ApplyResources(radioButtonAddPoint, "radioButtonAddPoint");
            radioButtonAddPoint.ButtonImageKey = "Cmd.General.PaintAreaEdit.AddPoint";
            radioButtonAddPoint.LargeImage = true;
            radioButtonAddPoint.Name = "radioButtonAddPoint";
            radioButtonAddPoint.ShowImage = true;
            radioButtonAddPoint.TabStop = true;
            radioButtonAddPoint.Vertical = true;
            radioButtonAddPoint.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonMoveLine
            //
            resources.ApplyResources(radioButtonMoveLine, "radioButtonMoveLine");
            radioButtonMoveLine.ButtonImageKey = "Cmd.General.PaintAreaEdit.MoveLine";
            radioButtonMoveLine.LargeImage = true;
            radioButtonMoveLine.Name = "radioButtonMoveLine";
            radioButtonMoveLine.ShowImage = true;
            radioButtonMoveLine.TabStop = true;
            radioButtonMoveLine.Vertical = true;
            radioButtonMoveLine.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonConnect
            //
            resources.ApplyResources(radioButtonConnect, "radioButtonConnect");
            radioButtonConnect.ButtonImageKey = "Cmd.General.PaintAreaEdit.Connect";
            radioButtonConnect.LargeImage = true;
            radioButtonConnect.Name = "radioButtonConnect";
            radioButtonConnect.ShowImage = true;
            radioButtonConnect.TabStop = true;
            radioButtonConnect.Vertical = true;
            radioButtonConnect.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonDivide
            //
            resources.ApplyResources(radioButtonDivide, "radioButtonDivide");
            radioButtonDivide.ButtonImageKey = "Cmd.General.PaintAreaEdit.Divide";
            radioButtonDivide.LargeImage = true;
            radioButtonDivide.Name = "radioButtonDivide";
            radioButtonDivide.ShowImage = true;
            radioButtonDivide.TabStop = true;
            radioButtonDivide.Vertical = true;
            radioButtonDivide.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // radioButtonChangeLine
            //
            resources.ApplyResources(radioButtonChangeLine, "radioButtonChangeLine");
            radioButtonChangeLine.ButtonImageKey = "Cmd.General.PaintAreaEdit.ChangeLine";
            radioButtonChangeLine.LargeImage = true;
            radioButtonChangeLine.Name = "radioButtonChangeLine";
            radioButtonChangeLine.ShowImage = true;
            radioButtonChangeLine.TabStop = true;
            radioButtonChangeLine.Vertical = true;
            radioButtonChangeLine.CheckedChanged += RadioButtonEditType_CheckedChanged;
            //
            // pictureBox1
            //
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            //
            // radioButtonAddTypePoint
            //
            resources.ApplyResources(radioButtonAddTypePoint, "radioButtonAddTypePoint");
            radioButtonAddTypePoint.Checked = true;
            radioButtonAddTypePoint.Name = "radioButtonAddTypePoint";
            radioButtonAddTypePoint.TabStop = true;
            radioButtonAddTypePoint.UseVisualStyleBackColor = true;
            radioButtonAddTypePoint.CheckedChanged += RadioButtonPointAddType_CheckedChanged;
            //
            // radioButtonAddTypeEntity
            //
            resources.ApplyResources(radioButtonAddTypeEntity, "radioButtonAddTypeEntity");
            radioButtonAddTypeEntity.Name = "radioButtonAddTypeEntity";
            radioButtonAddTypeEntity.UseVisualStyleBackColor = true;
            //
            // panelEditType
            //
            resources.ApplyResources(panelEditType, "panelEditType");
            panelEditType.Controls.Add(radioButtonConnect);
            panelEditType.Controls.Add(radioButtonDivide);
            panelEditType.Controls.Add(radioButtonChangeLine);
            panelEditType.Controls.Add(radioButtonChangeArc);
            panelEditType.Controls.Add(radioButtonDeletePoint);
            panelEditType.Controls.Add(radioButtonMovePoint);
            panelEditType.Controls.Add(radioButtonAddPoint);
            panelEditType.Controls.Add(radioButtonMoveLine);
            panelEditType.Name = "panelEditType";
            //
            // PaintAreaEditPanel
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(radioButtonAddTypePoint);
            Controls.Add(radioButtonAddTypeEntity);
            Controls.Add(pictureBox1);
            Controls.Add(panelEditType);
            Name = "PaintAreaEditPanel";
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            panelEditType.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Raised once per newly selected mode, after the add-type pair has been re-enabled or
        /// disabled to match.
        /// </summary>
        public event EventHandler EditTypeChanged;

        /// <summary>
        /// Raised whenever the add-type pair changes, in either direction.
        /// </summary>
        public event EventHandler PointAddTypeChanged;

        protected void OnEditTypeChanged(object sender, EventArgs e)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if a subscriber detaches.
            var handler = EditTypeChanged;
            if (handler != null) handler(sender, e);
        }

        protected void OnPointAddTypeChanged(object sender, EventArgs e)
        {
            var handler = PointAddTypeChanged;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// 編集タイプ
        /// </summary>
        public PaintAreaEditType EditType
        {
            get
            {
                // Buttons are tested in a fixed order. If none is checked, the result falls
                // through to Connect.
                if (radioButtonMoveLine.Checked) return PaintAreaEditType.MoveLine;
                if (radioButtonMovePoint.Checked) return PaintAreaEditType.MovePoint;
                if (radioButtonAddPoint.Checked) return PaintAreaEditType.AddPoint;
                if (radioButtonDeletePoint.Checked) return PaintAreaEditType.DeletePoint;
                if (radioButtonChangeArc.Checked) return PaintAreaEditType.ChangeArc;
                if (radioButtonChangeLine.Checked) return PaintAreaEditType.ChangeLine;
                if (radioButtonDivide.Checked) return PaintAreaEditType.Divide;
                return PaintAreaEditType.Connect;
            }
            set
            {
                switch (value)
                {
                    case PaintAreaEditType.MoveLine:
                        radioButtonMoveLine.Checked = true;
                        break;
                    case PaintAreaEditType.MovePoint:
                        radioButtonMovePoint.Checked = true;
                        break;
                    case PaintAreaEditType.AddPoint:
                        radioButtonAddPoint.Checked = true;
                        break;
                    case PaintAreaEditType.DeletePoint:
                        radioButtonDeletePoint.Checked = true;
                        break;
                    case PaintAreaEditType.ChangeArc:
                        radioButtonChangeArc.Checked = true;
                        break;
                    case PaintAreaEditType.ChangeLine:
                        radioButtonChangeLine.Checked = true;
                        break;
                    case PaintAreaEditType.Divide:
                        radioButtonDivide.Checked = true;
                        break;
                    // Any value not listed, including an out-of-range cast, selects Connect.
                    default:
                        radioButtonConnect.Checked = true;
                        break;
                }
                // Enablement is refreshed here as well, so it is correct even when no handler
                // runs, for example when the requested button was already checked.
                PointAddTypeEnabled = radioButtonAddPoint.Checked;
            }
        }

        /// <summary>
        /// ポイント追加タイプ
        /// </summary>
        public PaintAreaPointAddType PointAddType
        {
            get
            {
                if (radioButtonAddTypePoint.Checked) return PaintAreaPointAddType.Point;
                return PaintAreaPointAddType.Entity;
            }
            set
            {
                if (value == PaintAreaPointAddType.Point)
                    radioButtonAddTypePoint.Checked = true;
                else
                    radioButtonAddTypeEntity.Checked = true;
            }
        }

        /// <summary>
        /// ポイント追加タイプ有効／無効
        /// </summary>
        public bool PointAddTypeEnabled
        {
            // The setter keeps both buttons in step, so reading one of them is enough.
            get { return radioButtonAddTypeEntity.Enabled; }
            set
            {
                radioButtonAddTypePoint.Enabled = value;
                radioButtonAddTypeEntity.Enabled = value;
            }
        }

        /// <summary>
        /// パネル初期化
        /// </summary>
        public virtual void AcquireParameters()
        {
            // EditType is set first so the add-type pair is enabled or disabled before its value
            // is restored. Changing either value can raise the change events. The defaults are
            // MoveLine and Point.
            EditType = Parameters.GetEnum("CmdPanel.General.PaintAreaEditPanel.EditType", PaintAreaEditType.MoveLine);
            PointAddType = Parameters.GetEnum("CmdPanel.General.PaintAreaEditPanel.PointAddType",
                                              PaintAreaPointAddType.Point);
        }

        public virtual void UpdateParameters()
        {
            // These keys match those read in AcquireParameters, so the next panel opens with the
            // current selection.
            Parameters.SetValue("CmdPanel.General.PaintAreaEditPanel.EditType", EditType);
            Parameters.SetValue("CmdPanel.General.PaintAreaEditPanel.PointAddType", PointAddType);
        }

        #region イベントハンドラ
        private void RadioButtonEditType_CheckedChanged(object sender, EventArgs e)
        {
            var button = sender as FlatRadioButton;
            // Senders that are not FlatRadioButtons are ignored.
            if (button==null) return;
            // A button being unchecked is skipped, so a switch from MoveLine to Divide raises
            // EditTypeChanged once, for Divide.
            if (button.Checked)
            {
                PointAddTypeEnabled = radioButtonAddPoint.Checked;
                OnEditTypeChanged(this, e);
            }
        }

        private void RadioButtonPointAddType_CheckedChanged(object sender, EventArgs e)
        {
            // The panel is passed as sender instead of the button, so subscribers read
            // PointAddType to learn the new value.
            OnPointAddTypeChanged(this, e);
        }
        #endregion イベントハンドラ

        /// <summary>
        /// 編集タイプ
        /// </summary>
        public enum PaintAreaEditType
        {
            MoveLine,       // 線移動
            MovePoint,      // 点移動
            AddPoint,       // 点追加
            DeletePoint,    // 点削除
            ChangeArc,      // 弧状変更
            ChangeLine,     // 線状変更
            Divide,         // 分割
            Connect         // 結合
        };

        /// <summary>
        /// ポイント追加タイプ
        /// </summary>
        public enum PaintAreaPointAddType
        {
            /// <summary>
            /// Returned only while the Point button is checked. Any other state reads as Entity.
            /// </summary>
            Point, // ポイント追加
            Entity // エンティティへの追従
        }
    }
}
