/*
 * A WinForms panel that collects five plate dimensions (sizes A to D and a thickness) and keeps
 * them in the application's Parameters store under keys built from a caller-supplied setting key.
 * The expected order is to construct it, call AcquireParameters to load stored values or defaults
 * and adapt the layout to the plate type, then let the user edit, call CheckParameters, and
 * finally call UpdateParameters to write the values back. The size properties keep no copy of
 * their own; they read and write the text boxes directly. Leaving any box raises ParamChanged so
 * the owning command can react.
 */
using System;
using System.Windows.Forms;
using ValleLia.Commands;
using System.Runtime.Serialization.Formatters;
using System.Collections.Specialized;
using System.ComponentModel;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Entities.General;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using static ValleLia.Entities.General.Plate;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// Implements the command-panel interfaces; the host supplies the plate type and setting key
	/// through the constructor.
	/// </summary>
	public class PlateCreatePanel : UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		private GroupBox groupBox2;
		private TextBoxWithHeadline textBoxSizeC;
		private TextBoxWithHeadline textBoxSizeA;
		private TextBoxWithHeadline textBoxSizeB;
		private TextBoxWithHeadline textBoxSizeD;
		private TextBoxWithHeadline textBoxThickness;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Decides both the layout change in SetControlEnabled and which validation rules
		/// CheckParameters applies.
		/// </summary>
		private PlateType plateType;
		/// <summary>
		/// Forms the middle of every parameter key, e.g. key "X" gives
		/// "CmdPanel.General.SupportCreatePanel.X.SizeA".
		/// </summary>
		private string settingKey;
		private string textBak;

		#region 初期化処理
		/// <summary>
		/// If InitializeComponent or the font setup throws, initialized stays false, so the finally
		/// block releases the control before the exception propagates.
		/// </summary>
		public PlateCreatePanel(string key, PlateType plateType)
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.plateType = plateType;
				this.settingKey = key;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					// Calls the base implementation directly, so this class's DisposeComponents
					// does not run on this path.
					base.Dispose(true);
				}
			}			
		}
		/// <summary>
		/// On explicit disposal the component container is released first, and the finally block
		/// ensures the base control is still disposed if that throws; on the finalizer path only
		/// the base runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
                    base.Dispose(true);
				}
			}
			else
			{
                base.Dispose(false);
			}
		}

		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				((System.IDisposable)container).Dispose();
			}
		}


		
		/// <summary>
		/// Layout and captions come from the resource file; each box is set to accept doubles and
		/// gets its own Enter and Leave handlers.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlateCreatePanel));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSizeD = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSizeC = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSizeA = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxSizeB = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxThickness);
			this.groupBox2.Controls.Add(this.textBoxSizeD);
			this.groupBox2.Controls.Add(this.textBoxSizeC);
			this.groupBox2.Controls.Add(this.textBoxSizeA);
			this.groupBox2.Controls.Add(this.textBoxSizeB);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxThickness
			// 
			resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
			this.textBoxThickness.Name = "textBoxThickness";
			this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxThickness.Leave += new System.EventHandler(this.textBoxThickness_Leave);
			this.textBoxThickness.Enter += new System.EventHandler(this.textBoxThickness_Enter);
			// 
			// textBoxSizeD
			// 
			resources.ApplyResources(this.textBoxSizeD, "textBoxSizeD");
			this.textBoxSizeD.Name = "textBoxSizeD";
			this.textBoxSizeD.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxSizeD.Leave += new System.EventHandler(this.textBoxSizeD_Leave);
			this.textBoxSizeD.Enter += new System.EventHandler(this.textBoxSizeD_Enter);
			// 
			// textBoxSizeC
			// 
			resources.ApplyResources(this.textBoxSizeC, "textBoxSizeC");
			this.textBoxSizeC.Name = "textBoxSizeC";
			this.textBoxSizeC.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxSizeC.Leave += new System.EventHandler(this.textBoxSizeC_Leave);
			this.textBoxSizeC.Enter += new System.EventHandler(this.textBoxSizeC_Enter);
			// 
			// textBoxSizeA
			// 
			resources.ApplyResources(this.textBoxSizeA, "textBoxSizeA");
			this.textBoxSizeA.Name = "textBoxSizeA";
			this.textBoxSizeA.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxSizeA.Leave += new System.EventHandler(this.textBoxSizeA_Leave);
			this.textBoxSizeA.Enter += new System.EventHandler(this.textBoxSizeA_Enter);
			// 
			// textBoxSizeB
			// 
			resources.ApplyResources(this.textBoxSizeB, "textBoxSizeB");
			this.textBoxSizeB.Name = "textBoxSizeB";
			this.textBoxSizeB.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxSizeB.Leave += new System.EventHandler(this.textBoxSizeB_Leave);
			this.textBoxSizeB.Enter += new System.EventHandler(this.textBoxSizeB_Enter);
			// 
			// PlateCreatePanel
			// 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Name = "PlateCreatePanel";

			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


        /// <summary>
        /// The getter returns 0 and the setter discards its value.
        /// </summary>
        public virtual int ProcessType
        {
            set
            {
            }
            get
            {
                return 0;
            }
        }

        public virtual event EventHandler RadioChanged;
        /// <summary>
        /// Copying the delegate to a local first means a handler removed after the null check
        /// cannot cause a null call.
        /// </summary>
        protected virtual void raise_RadioChanged(object value0, EventArgs value1)
        {
            EventHandler r = this.RadioChanged;
            if (r != null)
            {
                r(value0, value1);
            }
        }
        public virtual event EventHandler ParamChanged;
        protected virtual void raise_ParamChanged(object value0, EventArgs value1)
        {
            EventHandler r = this.ParamChanged;
            if (r != null)
            {
                r(value0, value1);
            }
        }


		int arrBasePosition;
		/// <summary>
		/// Only stored here; it is loaded and saved with the other parameters, with 0 as the
		/// default.
		/// </summary>
		public virtual int ArrBasePosition
		{
			set
			{
				this.arrBasePosition = value;
			}
			get
			{
				return this.arrBasePosition;
			}
		}

        public PlateType Type
        {
            get { return this.plateType; }
            set { this.plateType = value; }
        }
        /// <summary>
        /// Reads and writes go straight to the text box, so the value is whatever the box currently
        /// holds.
        /// </summary>
        public double SizeA
        {
            set
            {
                this.textBoxSizeA.ValueDouble = value;
            }
            get
            {
                return this.textBoxSizeA.ValueDouble;
            }
        }
        public double SizeB
        {
            set
            {
                this.textBoxSizeB.ValueDouble = value;
            }
            get
            {
                return this.textBoxSizeB.ValueDouble;
            }
        }

        public double SizeC
        {
            set
            {
                this.textBoxSizeC.ValueDouble = value;
            }
            get
            {
                return this.textBoxSizeC.ValueDouble;
            }
        }
        public double SizeD
        {
            set
            {
                this.textBoxSizeD.ValueDouble = value;
            }
            get
            {
                return this.textBoxSizeD.ValueDouble;
            }
        }

        public double Thickness
        {
            set
            {
                this.textBoxThickness.ValueDouble = value;
            }
            get
            {
                return this.textBoxThickness.ValueDouble;
            }
        }

        /// <summary>
        /// Only the Plate type changes the layout; other types keep all four size boxes. This runs
        /// only from AcquireParameters, so setting Type later does not update the layout.
        /// </summary>
        protected void SetControlEnabled()
        {
            if (this.Type == PlateType.Plate)
            {
                this.textBoxSizeA.LabelText = "Length";
                this.textBoxSizeB.LabelText = "Width";
                this.textBoxSizeC.Visible = false;
                this.textBoxSizeD.Visible = false;

                // If the C box sits above the thickness box, pitch is negative. For example, C.Top
                // 60 and Thickness.Top 120 give pitch -60, so the thickness box moves to 60 and
                // the group box shrinks by 60.
                var pitch = this.textBoxSizeC.Top - this.textBoxThickness.Top;
                this.textBoxThickness.Top = this.textBoxThickness.Top + pitch;
                this.groupBox2.Height = this.groupBox2.Height + pitch;
            }
        }

		/// <summary>
		/// Missing keys fall back to defaults: 200 for A and B, 50 for C and D, and 10 for
		/// thickness.
		/// </summary>
		public virtual void AcquireParameters()
		{
			this.ArrBasePosition = Parameters.GetInt32("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".ArrBasePosition", 0);

            this.SizeA = Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeA", 200.0d);
            this.SizeB = Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeB", 200.0d);
            this.SizeC = Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeC", 50.0d);
            this.SizeD = Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeD", 50.0d);
            this.Thickness = Parameters.GetDouble("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".Thickness", 10.0d);

            // Runs after the values are loaded so that the labels and visibility match the plate
            // type.
            this.SetControlEnabled();
		}		
		/// <summary>
		/// Writes all values under the same keys that AcquireParameters reads, including C and D
		/// even when they are hidden.
		/// </summary>
		public virtual void UpdateParameters()
		{
			Parameters.set_Int32("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".ArrBasePosition", this.ArrBasePosition);

            Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeA", this.SizeA);
            Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeB", this.SizeB);
            Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeC", this.SizeC);
            Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".SizeD", this.SizeD);
            Parameters.set_Double("CmdPanel.General.SupportCreatePanel." + this.settingKey + ".Thickness", this.Thickness);
        }	
        /// <summary>
        /// Every failing rule is checked and reported rather than stopping at the first one; errs
        /// may be null, in which case only the boolean result is produced.
        /// </summary>
        public virtual bool CheckParameters(StringCollection errs)
        {
            bool param_check = true;

            // A and B must be at least 0.02, while C, D and thickness need only 0.01.
            if (this.SizeA < 0.02d)
            {
                param_check = false;
                errs?.Add((this.Type == PlateType.Plate) ? "Length cannot be specified as numerical value less than 0" : "Cannot specify the numerical value less than 0 lengthwise 1");
            }
            if (this.SizeB < 0.02d)
            {
                param_check = false;
                errs?.Add((this.Type == PlateType.Plate) ? "Width can not be specified numerical value less than 0" : "Cannot specify the numerical value less than 0 aside 1");
            }

            if (this.Type != PlateType.Plate)
            {
                if (this.SizeC < 0.01d)
                {
                    param_check = false;
                    errs?.Add("Cannot specify the numerical value less than 0 lengthwise 2");
                }
                if (this.SizeD < 0.01d)
                {
                    param_check = false;
                    errs?.Add("Cannot specify the numerical value less than 0 aside 2");
                }

                // The outer size must exceed the inner size by at least 0.01. For example, A = 50
                // with C = 50 fails because 50 < 50.01, while C = 49.99 passes.
                if (this.SizeA < this.SizeC + 0.01d)
                {
                    param_check = false;
                    errs?.Add("Length 1 to be more than length 2 in relations of length 1 and length 2");
                }
                if (this.SizeB < this.SizeD + 0.01d)
                {
                    param_check = false;
                    errs?.Add("Side 1 have to be more than side 2 in relations of side 1 and side 2");
                }
                if (this.Thickness < 0.01d)
                {
                    param_check = false;
                    errs?.Add("Thickness cannot be specified numerical value less than 0");
                }
            }
            else
            {
                // For a plain plate, thickness is the only rule besides A and B; C and D are
                // ignored.
                if (this.Thickness < 0.01d)
                {
                    param_check = false;
                    errs?.Add("Thickness cannot be specified numerical value less than 0");
                }
            }

            return param_check;
        }

		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// Registers the boxes in the order A, B, C, D, thickness, all with 0 as the second
		/// argument; hidden boxes are added as well.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxSizeA, 0);
			list.Add(this.textBoxSizeB, 0);
			list.Add(this.textBoxSizeC, 0);
			list.Add(this.textBoxSizeD, 0);
			list.Add(this.textBoxThickness, 0);
		}

		#endregion




        /// <summary>
        /// Saves the box's text as it was on entry into textBak; the other Enter handlers do the
        /// same for their boxes.
        /// </summary>
        public void textBoxSizeA_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxSizeA.Text;
        }
        /// <summary>
        /// Fires on every exit from the box, whether or not the text changed, and passes the box
        /// itself as the sender.
        /// </summary>
        public void textBoxSizeA_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxSizeA, e);
        }
        
        public void textBoxSizeB_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxSizeB.Text;
        }
        public void textBoxSizeB_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxSizeB, e);
        }

        public void textBoxSizeC_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxSizeC.Text;
        }
        public void textBoxSizeC_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxSizeC, e);
        }
        
        public void textBoxSizeD_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxSizeD.Text;
        }
        public void textBoxSizeD_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxSizeD, e);
        }

        public void textBoxThickness_Enter(object sender, EventArgs e)
        {
            this.textBak = this.textBoxThickness.Text;
        }
        /// <summary>
        /// Same pattern as the other Leave handlers, for the thickness box.
        /// </summary>
        public void textBoxThickness_Leave(object sender, EventArgs e)
        {
            this.raise_ParamChanged(this.textBoxThickness, e);
        }


    }
}
