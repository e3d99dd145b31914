/*
 * A user control with a check box and a length box, which lets the user fix a measure length by
 * hand. The check state is kept in a static field, so it lasts for the session only, while the
 * length is saved under a Parameters key with a default of 1000. A copy placed on the context form
 * by InitContextPanel keeps a reference to the original panel and pushes its check and length
 * changes to it. A panel without that link calls CommandOperation.RepeatTemp on each change
 * instead. The check box decides whether the length box can be edited.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using System;

namespace ValleLia.Commands.General
{
    public partial class MeasureCreatePanelLength : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        // 静的パラメータの定義
        private static bool appStaticParam_Manualed = false;
        public MeasureCreatePanelLength()
            : base()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Text = "距離";
        }


        public bool Manualed
        {
            get
            {
                // A check box that is disabled, or whose parent is disabled, counts as not manual,
                // so turning the panel off also turns off manual length.
                return lengthCheckBox.Checked && lengthCheckBox.Enabled;
            }
            set
            {
                lengthCheckBox.Checked = value;
            }
        }

        public double Length
        {
            get
            {
                return lengthTextBox.ValueDouble;
            }
            set
            {
                lengthTextBox.ValueDouble = value;
            }
        }

        public virtual void AcquireParameters()
        {
            // Setting Checked here fires the CheckedChanged handler, which also sets whether the
            // length box is enabled.
            lengthCheckBox.Checked = appStaticParam_Manualed;

            const string appStaticParam_Length = "CmdPanel.General.MeasureCreatePanelLength.Length";
            // Reads 1000.0 when the key has not been saved yet.
            lengthTextBox.ValueDouble = (double)(Parameters.GetDouble(appStaticParam_Length, 1000.0));
        }

        // コントロールの解放処理を行う
        public virtual void UpdateParameters()
        {
            // Only the static field is set, so the check state is not written to Parameters.
            appStaticParam_Manualed = lengthCheckBox.Checked;

            const string appStaticParam_Length = "CmdPanel.General.MeasureCreatePanelLength.Length";
            Parameters.set_Double(appStaticParam_Length, lengthTextBox.ValueDouble);
        }

        // コンテキストフォーム上にコントロールを配置するメソッド。
        // ギャラリーの上などにコントロールを配置する場合には、InitGalleryパネルを記述する。　
        public void InitContextPanel(MeasureCreatePanelLength control)
        {
            // コンテキストフォームに表示するコントロールの初期化
            SuspendLayout();
            // Fixed layout in logical pixels, converted to device pixels for the current DPI.
            System.Drawing.Point pt = new System.Drawing.Point( 7, 5 );
            lengthCheckBox.Location = DpiHelper.ToDevice( pt );

            pt = new System.Drawing.Point( 22, 24 );
            lengthTextBox.Location = DpiHelper.ToDevice( pt );

            System.Drawing.Size sz = new System.Drawing.Size( 122, 48 );
            Size = DpiHelper.ToDevice( sz );
            ResumeLayout( false );
            PerformLayout();

            // From here on, changes made on this copy are pushed to the original control.
            contextRibbon = control;
            lengthCheckBox.Checked = control.lengthCheckBox.Checked;
            lengthTextBox.ValueDouble = control.lengthTextBox.ValueDouble;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            if (contextRibbon is object)
            {
                // Re-sends this copy's length to the original whenever the enabled state changes.
                contextRibbon.lengthTextBox.ValueDouble = this.lengthTextBox.ValueDouble;
            }
        }

        private void LengthCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // A copy only mirrors the state, while the original asks the running command to repeat
            // with the new value.
            if (contextRibbon is object)
            {
                contextRibbon.lengthCheckBox.Checked = lengthCheckBox.Checked;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }

            // The length box is editable only while manual length is checked.
            lengthTextBox.Enabled = lengthCheckBox.Checked;
        }

        private void LengthTextBox_TextChanged(object sender, EventArgs e)
        {
            if (contextRibbon is object)
            {
                contextRibbon.lengthTextBox.ValueDouble = lengthTextBox.ValueDouble;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }
    }
}
