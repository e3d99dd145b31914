using System;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Panel that decides whether moved, copied or pasted parts connect to the routes at the place
    /// they go to: connect on or off, keep the parts' size or match the route's, and for paste the
    /// search range (HLength, VLength in metres), the trimming of the route and connecting upwards
    /// at an edge. The placing commands of this part (SpotPartsCreate) use it with Create and
    /// HangerArate, and 028's move, reproduce and paste commands with theirs.
    /// </summary>
    public class PartsConnectPanel : UserControl, ICommandChildPanel
    {
        /// <summary>The command the panel serves; each keeps its own settings.</summary>
        public enum KindCommand
        {
            Move,
            MoveParts,
            MultiReproduce,
            Paste,
            JustConnect,
            Create,
            HangerArate,
        }

        private readonly KindCommand kind;
        private CheckBox connectCheckBox;
        private RadioButton matchSizeRadioButton;
        private RadioButton keepSizeRadioButton;
        private CheckBox trimConnectCheckBox;
        private CheckBox edgeUpCheckBox;
        private NumericUpDown hLengthBox;
        private NumericUpDown vLengthBox;
        private PartsConnectPanel ribbonPanel = null;   // コンテクストパネルの元のパネル

        public PartsConnectPanel() : this(KindCommand.Move)
        {
        }

        public PartsConnectPanel(KindCommand kind)
        {
            this.kind = kind;
            InitializeComponent();
            this.Text = "接続";
            AcquireParameters();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.connectCheckBox = new CheckBox();
            this.connectCheckBox.Text = "接続する";
            this.connectCheckBox.SetBounds(4, 4, 90, 21);
            this.connectCheckBox.CheckedChanged += (s, e) => { SetEnable(); if (this.ribbonPanel != null) this.ribbonPanel.IsConnect = IsConnect; };
            this.matchSizeRadioButton = new RadioButton();
            this.matchSizeRadioButton.Text = "サイズを合わせる";
            this.matchSizeRadioButton.SetBounds(4, 30, 130, 21);
            this.matchSizeRadioButton.CheckedChanged += (s, e) => { if (this.ribbonPanel != null) this.ribbonPanel.IsMatchSize = IsMatchSize; };
            this.keepSizeRadioButton = new RadioButton();
            this.keepSizeRadioButton.Text = "サイズを変えない";
            this.keepSizeRadioButton.SetBounds(138, 30, 130, 21);
            this.keepSizeRadioButton.Checked = true;
            this.trimConnectCheckBox = new CheckBox();
            this.trimConnectCheckBox.Text = "ルートをトリムする";
            this.trimConnectCheckBox.SetBounds(4, 56, 130, 21);
            this.edgeUpCheckBox = new CheckBox();
            this.edgeUpCheckBox.Text = "端部は上に接続";
            this.edgeUpCheckBox.SetBounds(138, 56, 130, 21);
            this.hLengthBox = new NumericUpDown();
            this.hLengthBox.DecimalPlaces = 1;
            this.hLengthBox.Increment = 0.5m;
            this.hLengthBox.Minimum = 0;
            this.hLengthBox.Maximum = 100;
            this.hLengthBox.SetBounds(4, 82, 80, 21);
            this.vLengthBox = new NumericUpDown();
            this.vLengthBox.DecimalPlaces = 1;
            this.vLengthBox.Increment = 0.5m;
            this.vLengthBox.Minimum = 0;
            this.vLengthBox.Maximum = 100;
            this.vLengthBox.SetBounds(88, 82, 80, 21);
            this.Controls.Add(this.connectCheckBox);
            this.Controls.Add(this.matchSizeRadioButton);
            this.Controls.Add(this.keepSizeRadioButton);
            this.Controls.Add(this.trimConnectCheckBox);
            this.Controls.Add(this.edgeUpCheckBox);
            this.Controls.Add(this.hLengthBox);
            this.Controls.Add(this.vLengthBox);
            this.Name = "PartsConnectPanel";
            this.Size = new System.Drawing.Size(280, 108);
            this.ResumeLayout(false);

            // The search range, trimming and the edge rule are the paste command's.
            bool paste = (this.kind == KindCommand.Paste);
            this.trimConnectCheckBox.Visible = paste;
            this.edgeUpCheckBox.Visible = paste;
            this.hLengthBox.Visible = paste;
            this.vLengthBox.Visible = paste;
        }

        public bool IsConnect
        {
            get { return this.connectCheckBox.Checked; }
            set { this.connectCheckBox.Checked = value; }
        }

        /// <summary>Whether connecting can be chosen for what is selected now.</summary>
        public bool EnabledConnect
        {
            get { return this.connectCheckBox.Enabled; }
            set
            {
                this.connectCheckBox.Enabled = value;
                SetEnable();
            }
        }

        /// <summary>True: the parts take the size of the route they join.</summary>
        public bool IsMatchSize
        {
            get { return this.matchSizeRadioButton.Checked; }
            set
            {
                this.matchSizeRadioButton.Checked = value;
                this.keepSizeRadioButton.Checked = !value;
            }
        }

        public bool IsTrimConnect
        {
            get { return this.trimConnectCheckBox.Checked; }
            set { this.trimConnectCheckBox.Checked = value; }
        }

        public bool IsEdgeUp
        {
            get { return this.edgeUpCheckBox.Checked; }
            set { this.edgeUpCheckBox.Checked = value; }
        }

        /// <summary>Horizontal search range in metres.</summary>
        public double HLength
        {
            get { return (double)this.hLengthBox.Value; }
            set { this.hLengthBox.Value = System.Math.Max(this.hLengthBox.Minimum, System.Math.Min(this.hLengthBox.Maximum, (decimal)value)); }
        }

        /// <summary>Vertical search range in metres.</summary>
        public double VLength
        {
            get { return (double)this.vLengthBox.Value; }
            set { this.vLengthBox.Value = System.Math.Max(this.vLengthBox.Minimum, System.Math.Min(this.vLengthBox.Maximum, (decimal)value)); }
        }

        /// <summary>
        /// The size choices and the paste options apply only while connecting is on and possible.
        /// </summary>
        public void SetEnable()
        {
            bool enabled = this.connectCheckBox.Enabled && this.connectCheckBox.Checked;
            this.matchSizeRadioButton.Enabled = enabled;
            this.keepSizeRadioButton.Enabled = enabled;
            this.trimConnectCheckBox.Enabled = enabled;
            this.edgeUpCheckBox.Enabled = enabled;
            this.hLengthBox.Enabled = enabled;
            this.vLengthBox.Enabled = enabled;
        }

        /// <summary>
        /// Makes this panel the context copy of the ribbon panel: it takes the ribbon panel's
        /// values, and later edits here go to it.
        /// </summary>
        public void SetRibbonPanel(PartsConnectPanel panel)
        {
            this.ribbonPanel = null;
            IsMatchSize = panel.IsMatchSize;
            IsTrimConnect = panel.IsTrimConnect;
            IsEdgeUp = panel.IsEdgeUp;
            HLength = panel.HLength;
            VLength = panel.VLength;
            IsConnect = panel.IsConnect;
            EnabledConnect = panel.EnabledConnect;
            this.ribbonPanel = panel;
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.PartsConnectPanel." + this.kind.ToString() + ".";
            IsConnect = Parameters.GetBoolean(name + "IsConnect", true);
            IsMatchSize = Parameters.GetBoolean(name + "IsMatchSize", false);
            IsTrimConnect = Parameters.GetBoolean(name + "IsTrimConnect", false);
            IsEdgeUp = Parameters.GetBoolean(name + "IsEdgeUp", false);
            HLength = Parameters.GetDouble(name + "HLength", 1.0);
            VLength = Parameters.GetDouble(name + "VLength", 1.0);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.PartsConnectPanel." + this.kind.ToString() + ".";
            Parameters.set_Boolean(name + "IsConnect", IsConnect);
            Parameters.set_Boolean(name + "IsMatchSize", IsMatchSize);
            Parameters.set_Boolean(name + "IsTrimConnect", IsTrimConnect);
            Parameters.set_Boolean(name + "IsEdgeUp", IsEdgeUp);
            Parameters.set_Double(name + "HLength", HLength);
            Parameters.set_Double(name + "VLength", VLength);
        }
    }
}
