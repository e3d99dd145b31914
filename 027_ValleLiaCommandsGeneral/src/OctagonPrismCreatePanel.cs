/*
 * Holds the inputs for creating an octagonal prism: a three-option mode selector, height, width,
 * trim length, trim type and depth. AcquireParameters loads stored values into the controls, with
 * defaults, and UpdateParameters writes them back under the same keys. CheckParameters validates
 * them before use. Mode 2 is the only mode in which height and width are enabled and checked.
 * Changing the mode raises RadioChanged, while leaving a value box or changing the trim type
 * raises ParamChanged.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
	public class OctagonPrismCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		private FlatComboBox radioTypeComboBox;
		private GroupBox groupBox2;
		private ValueBox valueBoxDepth;
		private ValueBox valueBoxWidth;
		private ValueBox valueBoxHeight;
		private GroupBox groupBox1;
		private ValueBox valueBoxTrimLength;
		private ValueBox trimTypeComboBox;
		private Container components;
		private string textBak;
		/// <summary>
		/// Has no control of its own; it is only kept here so that it round-trips through the
		/// stored parameters.
		/// </summary>
		private int arrBasePosition;
		public virtual event EventHandler RadioChanged;
		public virtual event EventHandler ParamChanged;
		public OctagonPrismCreatePanel()
		{
			this.InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			base.Text = "作図方法";
			// Builds a 16×16 image list from three named images for the mode selector's entries.
			radioTypeComboBox.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
			{
				"OnTwoPoints",
				"CubeCenterToPoint",
				"CubeCenter"
			});
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && this.components != null)
				{
                    this.components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler handler;

            // CompareExchange with two nulls reads the delegate atomically without changing it.
            // The local copy keeps a concurrent unsubscribe from nulling the handler between the
            // check and the call.
            handler = System.Threading.Interlocked.CompareExchange(ref this.RadioChanged, null, null);
            if (handler != null)
            {
                handler( value0,  value1);
            }
        }
        protected virtual void raise_ParamChanged(object value0, EventArgs value1)
        {
            EventHandler handler;

            handler = System.Threading.Interlocked.CompareExchange(ref this.ParamChanged, null, null);
            if (handler != null)
            {
                handler(value0, value1);
            }
        }
        private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OctagonPrismCreatePanel));
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.trimTypeComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxTrimLength = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxDepth = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioTypeComboBox
            // 
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        resources.GetString("radioTypeComboBox.ItemImageKeyArray"),
        resources.GetString("radioTypeComboBox.ItemImageKeyArray1"),
        resources.GetString("radioTypeComboBox.ItemImageKeyArray2")};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 2;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.trimTypeComboBox);
            this.groupBox2.Controls.Add(this.valueBoxTrimLength);
            this.groupBox2.Controls.Add(this.valueBoxDepth);
            this.groupBox2.Controls.Add(this.valueBoxWidth);
            this.groupBox2.Controls.Add(this.valueBoxHeight);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // trimTypeComboBox
            // 
            resources.ApplyResources(this.trimTypeComboBox, "trimTypeComboBox");
            this.trimTypeComboBox.Items.Add(resources.GetString("trimTypeComboBox.Items"));
            this.trimTypeComboBox.Items.Add(resources.GetString("trimTypeComboBox.Items1"));
            this.trimTypeComboBox.Name = "trimTypeComboBox";
            this.trimTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.trimTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.TrimTypeComboBox_SelectedChanged);
            // 
            // valueBoxTrimLength
            // 
            resources.ApplyResources(this.valueBoxTrimLength, "valueBoxTrimLength");
            this.valueBoxTrimLength.Name = "valueBoxTrimLength";
            this.valueBoxTrimLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxTrimLength.Enter += new System.EventHandler(this.valueBoxTrimLength_Enter);
            this.valueBoxTrimLength.Leave += new System.EventHandler(this.valueBoxTrimLength_Leave);
            // 
            // valueBoxDepth
            // 
            resources.ApplyResources(this.valueBoxDepth, "valueBoxDepth");
            this.valueBoxDepth.Name = "valueBoxDepth";
            this.valueBoxDepth.TitleAlwaysEnabled = true;
            this.valueBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxDepth.Enter += new System.EventHandler(this.valueBoxDepth_Enter);
            this.valueBoxDepth.Leave += new System.EventHandler(this.valueBoxDepth_Leave);
            // 
            // valueBoxWidth
            // 
            resources.ApplyResources(this.valueBoxWidth, "valueBoxWidth");
            this.valueBoxWidth.Name = "valueBoxWidth";
            this.valueBoxWidth.TitleAlwaysEnabled = true;
            this.valueBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxWidth.Enter += new System.EventHandler(this.valueBoxWidth_Enter);
            this.valueBoxWidth.Leave += new System.EventHandler(this.valueBoxWidth_Leave);
            // 
            // valueBoxHeight
            // 
            resources.ApplyResources(this.valueBoxHeight, "valueBoxHeight");
            this.valueBoxHeight.Name = "valueBoxHeight";
            this.valueBoxHeight.TitleAlwaysEnabled = true;
            this.valueBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.valueBoxHeight.Enter += new System.EventHandler(this.valueBoxHeight_Enter);
            this.valueBoxHeight.Leave += new System.EventHandler(this.valueBoxHeight_Leave);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.radioTypeComboBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "OctagonPrismCreatePanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Index of the mode selector; the value 2 is the one that enables and validates height and
        /// width.
        /// </summary>
        public virtual int ProcessType
		{
			get
			{
				return this.radioTypeComboBox.Selected;
			}
			set
			{
				this.radioTypeComboBox.Selected = (value);
			}
		}

        public virtual int ArrBasePosition
		{
			get
			{
				return this.arrBasePosition;
			}
			set
			{
				this.arrBasePosition = value;
			}
		}
		public double Height
		{
			get
			{
				return this.valueBoxHeight.ValueDouble;
			}
			set
			{
				this.valueBoxHeight.ValueDouble = value;
			}
		}

        public double Width
		{
			get
			{
				return this.valueBoxWidth.ValueDouble;
			}
			set
			{
				this.valueBoxWidth.ValueDouble = value;
			}
		}

        /// <summary>
        /// True maps to index 0 and false to index 1, so the stored default of false selects the
        /// second trim-type item.
        /// </summary>
        public bool TrimRadiusType
		{
			get
			{
				return this.trimTypeComboBox.SelectedIndex == 0;
			}
			set
			{
				this.trimTypeComboBox.SelectedIndex = (value ? 0 : 1);
			}
		}
		public double TrimLength
		{
			get
			{
				return this.valueBoxTrimLength.ValueDouble;
			}
			set
			{
				this.valueBoxTrimLength.ValueDouble = value;
			}
		}

        public double Depth
		{
			get
			{
				return this.valueBoxDepth.ValueDouble;
			}
			set
			{
				this.valueBoxDepth.ValueDouble = value;
			}
		}
		/// <summary>
		/// Enabling is set here explicitly after ProcessType is loaded, so the boxes match the
		/// loaded mode whether or not setting Selected raised SelectedChanged. With the defaults,
		/// mode 0 leaves height and width disabled and sizes at 1000 with trim 200.
		/// </summary>
		public virtual void AcquireParameters()
		{
			this.ProcessType = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.ProcessType", 0);
			this.ArrBasePosition = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.ArrBasePosition", 0);
			this.Height = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.Height", 1000.0);
			this.Width = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.Width", 1000.0);
			this.TrimRadiusType = Parameters.GetBoolean("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.TrimRadiusType", false);
			this.TrimLength = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.TrimLength", 200.0);
			this.Depth = Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.Depth", 1000.0);
			// The byte comparison is just true when the mode is 2 and false otherwise.
			this.valueBoxHeight.Enabled = (byte)(this.ProcessType == 2 ? 1 : 0)>0   ;
			this.valueBoxWidth.Enabled = (byte)(this.ProcessType == 2 ? 1 : 0) > 0;
			this.valueBoxTrimLength.Enabled = true;
			this.valueBoxDepth.Enabled = true;
		}
        public virtual void UpdateParameters()
		{
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.ProcessType", this.ProcessType);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.ArrBasePosition", this.ArrBasePosition);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.Height", this.Height);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.Width", this.Width);
			Parameters.set_Boolean("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.TrimRadiusType", this.TrimRadiusType);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.TrimLength", this.TrimLength);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.OctagonPrism.Depth", this.Depth);
		}
        /// <summary>
        /// Gathers every failure rather than stopping at the first; errs may be null to only get
        /// the verdict. For example, in mode 2 with width 1000, height 300 and trim 200, doubling
        /// the trim gives 400 &gt; 300, so the trim check fails even though both sizes pass.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs)
		{
			bool isValid = true;
			if (this.ProcessType == 2)
			{
				if (this.Width < 0.01)
				{
					isValid = false;
					if (errs != null)
					{
						errs.Add("横に0以下の数値は指定できません");
					}
				}
				if (this.Height < 0.01)
				{
					isValid = false;
					if (errs != null)
					{
						errs.Add("縦に0以下の数値は指定できません");
					}
				}
				// Only in mode 2 is the trim compared with width and height, since only then are
				// those inputs in use.
				if (this.TrimLength * 2.0 > this.Width || this.TrimLength * 2.0 > this.Height)
				{
					isValid = false;
					if (errs != null)
					{
						errs.Add("面取りに縦または横の1/2以上の数値は指定できません");
					}
				}
			}
			// The negative-trim and depth checks run in every mode.
			if (this.TrimLength < 0.0)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("面取りに0未満の数値は指定できません");
				}
			}
			if (this.Depth < 0.01)
			{
				isValid = false;
				if (errs != null)
				{
					errs.Add("高さに0以下の数値は指定できません");
				}
			}
			return isValid;
		}
        /// <summary>
        /// Enter moves focus through height, width, trim length and depth in that order, all in
        /// group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.valueBoxHeight, 0);
			list.Add(this.valueBoxWidth, 0);
			list.Add(this.valueBoxTrimLength, 0);
			list.Add(this.valueBoxDepth, 0);
		}
		private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// Same enabling rule as AcquireParameters, reapplied whenever the user picks another
			// mode before listeners are told.
			this.valueBoxHeight.Enabled = (byte)(this.radioTypeComboBox.Selected == 2 ? 1 : 0) > 0;
			this.valueBoxWidth.Enabled = (byte)(this.radioTypeComboBox.Selected == 2 ? 1 : 0) > 0;
			this.valueBoxTrimLength.Enabled = true;
			this.valueBoxDepth.Enabled = true;
			this.raise_RadioChanged(this, e);
		}
		/// <summary>
		/// Trim-type changes report the panel itself as sender.
		/// </summary>
		private void TrimTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			this.raise_ParamChanged(this, e);
		}
		private void valueBoxHeight_Enter(object sender, EventArgs e)
		{
			// textBak is shared by all four boxes, so it holds the text of whichever box was
			// entered last.
			this.textBak = this.valueBoxHeight.Text;
		}
		private void valueBoxHeight_Leave(object sender, EventArgs e)
		{
			// Leave handlers pass the value box as sender, so listeners can tell which input
			// changed, unlike mode and trim-type changes, which pass the panel.
			this.raise_ParamChanged(this.valueBoxHeight, e);
		}
		private void valueBoxWidth_Enter(object sender, EventArgs e)
		{
			this.textBak = this.valueBoxWidth.Text;
		}
		private void valueBoxWidth_Leave(object sender, EventArgs e)
		{
			this.raise_ParamChanged(this.valueBoxWidth, e);
		}
		private void valueBoxDepth_Enter(object sender, EventArgs e)
		{
			this.textBak = this.valueBoxDepth.Text;
		}
		private void valueBoxDepth_Leave(object sender, EventArgs e)
		{
			this.raise_ParamChanged(this.valueBoxDepth, e);
		}
		private void valueBoxTrimLength_Enter(object sender, EventArgs e)
		{
			this.textBak = this.valueBoxTrimLength.Text;
		}
		private void valueBoxTrimLength_Leave(object sender, EventArgs e)
		{
			this.raise_ParamChanged(this.valueBoxTrimLength, e);
		}
	}
}
