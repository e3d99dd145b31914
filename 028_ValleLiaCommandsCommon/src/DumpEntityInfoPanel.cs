/*
 * A Windows Forms panel where the user picks one of three modes with flat buttons that act like
 * radio buttons, and turns four options on or off with check boxes. AcquireParameters loads the
 * saved mode and flags from Parameters, and UpdateParameters writes them back under the same keys.
 * Button clicks and check-box changes both raise RadioChanged, but only after AcquireParameters
 * has set the initialized flag, so loading saved values raises no event. The chained-vector box is
 * enabled only while the chained-item box is checked.
 */
using static ValleLia.Application;
namespace ValleLia.Commands.Common
{
	public class DumpEntityInfoPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Each value except None matches one flat button; None means no button is checked.
		/// </summary>
		public enum RadioModes
		{
			None,
			Rebro,
			CEQ,
			Revit
		}
		private ValleLia.Forms.Controls.FlatButton rebroButton;
		private ValleLia.Forms.Controls.FlatButton ceqButton;
		private ValleLia.Forms.Controls.FlatButton revitButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox entityCheckBox;
		private System.Windows.Forms.CheckBox chaindItemCheckBox;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.CheckBox chainedVectorCheckBox;
		private System.Windows.Forms.CheckBox boundingBoxCheckBox;
		/// <summary>
		/// Raised for both button clicks and check-box changes, with the control that changed as
		/// sender, and only once initialized is true.
		/// </summary>
		public event System.EventHandler RadioChanged;
		public ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes RadioMode
		{
			get
			{
				ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes result;
				// The buttons are checked in the order Rebro, CEQ, Revit and the first checked one
				// wins; if none is checked the result is None.
				if (this.rebroButton.Checked)
				{
					result = ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.Rebro;
				}
				else
				{
					if (this.ceqButton.Checked)
					{
						result = ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.CEQ;
					}
					else
					{
						if (this.revitButton.Checked)
						{
							result = ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.Revit;
						}
						else
						{
							result = ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.None;
						}
					}
				}
				return result;
			}
			set
			{
				// Every FlatButton among the panel's direct children is cleared first, so at most
				// one ends up checked. Setting None leaves all of them cleared, because the switch
				// has no case for it. The setter does not call RadioButton_ButtonClick.
				System.Collections.IEnumerator enumerator = this.Controls.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						System.Windows.Forms.Control control = (System.Windows.Forms.Control)enumerator.Current;
						ValleLia.Forms.Controls.FlatButton flatButton = control as ValleLia.Forms.Controls.FlatButton;
						if (flatButton != null)
						{
							flatButton.Checked = false;
						}
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				switch (value)
				{
				case ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.Rebro:
					this.rebroButton.Checked = true;
					break;
				case ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.CEQ:
					this.ceqButton.Checked = true;
					break;
				case ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.Revit:
					this.revitButton.Checked = true;
					break;
				}
			}
		}
		public bool EnabledEntityInfo
		{
			get
			{
				return this.entityCheckBox.Checked;
			}
			set
			{
				this.entityCheckBox.Checked = value;
			}
		}
		public bool EnabledChainedItem
		{
			get
			{
				return this.chaindItemCheckBox.Checked;
			}
			set
			{
				this.chaindItemCheckBox.Checked = value;
			}
		}
		public bool EnabledChainedVector
		{
			get
			{
				return this.chainedVectorCheckBox.Checked;
			}
			set
			{
				this.chainedVectorCheckBox.Checked = value;
			}
		}
		public bool EnabledBoundingBox
		{
			get
			{
				return this.boundingBoxCheckBox.Checked;
			}
			set
			{
				this.boundingBoxCheckBox.Checked = value;
			}
		}
		/// <summary>
		/// Stays false until AcquireParameters finishes, which keeps RadioChanged quiet while saved
		/// values are applied.
		/// </summary>
		private bool initialized;
		public DumpEntityInfoPanel()
		{
			// If InitializeComponent throws, constructed stays false, and the finally block
			// disposes the partly built control before the exception moves on.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				this.Text = "動作";
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Base disposal sits in a finally block, so it still runs if disposing the components
		/// container throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
				return;
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.rebroButton = new ValleLia.Forms.Controls.FlatButton();
			this.ceqButton = new ValleLia.Forms.Controls.FlatButton();
			this.revitButton = new ValleLia.Forms.Controls.FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.entityCheckBox = new System.Windows.Forms.CheckBox();
			this.chaindItemCheckBox = new System.Windows.Forms.CheckBox();
			this.chainedVectorCheckBox = new System.Windows.Forms.CheckBox();
			this.boundingBoxCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			this.rebroButton.ButtonImageKey = "file_reb";
			this.rebroButton.ButtonText = "レブロ空衛";
			this.rebroButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.rebroButton.Location = new System.Drawing.Point(0, 0);
			this.rebroButton.Name = "rebroButton";
			this.rebroButton.ShowImage = true;
			this.rebroButton.Size = new System.Drawing.Size(100, 22);
			this.rebroButton.TabIndex = 24;
			this.rebroButton.ButtonClick += new System.EventHandler(this.RadioButton_ButtonClick);
			this.ceqButton.ButtonImageKey = "file_ceq";
			this.ceqButton.ButtonText = "BE-Bridge";
			this.ceqButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ceqButton.Location = new System.Drawing.Point(0, 22);
			this.ceqButton.Name = "ceqButton";
			this.ceqButton.ShowImage = true;
			this.ceqButton.Size = new System.Drawing.Size(100, 22);
			this.ceqButton.TabIndex = 25;
			this.ceqButton.ButtonClick += new System.EventHandler(this.RadioButton_ButtonClick);
			this.revitButton.ButtonImageKey = "Cmd.RebroLink.RevitImport.Addin";
			this.revitButton.ButtonText = "Revit連携";
			this.revitButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.revitButton.Location = new System.Drawing.Point(0, 44);
			this.revitButton.Name = "revitButton";
			this.revitButton.ShowImage = true;
			this.revitButton.Size = new System.Drawing.Size(100, 22);
			this.revitButton.TabIndex = 26;
			this.revitButton.ButtonClick += new System.EventHandler(this.RadioButton_ButtonClick);
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left));
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label1.Location = new System.Drawing.Point(105, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(1, 62);
			this.label1.TabIndex = 27;
			this.entityCheckBox.AutoSize = true;
			this.entityCheckBox.Location = new System.Drawing.Point(112, 3);
			this.entityCheckBox.Name = "entityCheckBox";
			this.entityCheckBox.Size = new System.Drawing.Size(72, 16);
			this.entityCheckBox.TabIndex = 28;
			this.entityCheckBox.Text = "要素情報";
			this.entityCheckBox.UseVisualStyleBackColor = true;
			this.entityCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			this.chaindItemCheckBox.AutoSize = true;
			this.chaindItemCheckBox.Location = new System.Drawing.Point(112, 25);
			this.chaindItemCheckBox.Name = "chaindItemCheckBox";
			this.chaindItemCheckBox.Size = new System.Drawing.Size(84, 16);
			this.chaindItemCheckBox.TabIndex = 29;
			this.chaindItemCheckBox.Text = "接続口情報";
			this.chaindItemCheckBox.UseVisualStyleBackColor = true;
			this.chaindItemCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			this.chainedVectorCheckBox.AutoSize = true;
			this.chainedVectorCheckBox.Location = new System.Drawing.Point(202, 25);
			this.chainedVectorCheckBox.Name = "chainedVectorCheckBox";
			this.chainedVectorCheckBox.Size = new System.Drawing.Size(78, 16);
			this.chainedVectorCheckBox.TabIndex = 30;
			this.chainedVectorCheckBox.Text = "繋がり情報";
			this.chainedVectorCheckBox.UseVisualStyleBackColor = true;
			this.chainedVectorCheckBox.Visible = false;
			this.chainedVectorCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			this.boundingBoxCheckBox.AutoSize = true;
			this.boundingBoxCheckBox.Location = new System.Drawing.Point(112, 47);
			this.boundingBoxCheckBox.Name = "boundingBoxCheckBox";
			this.boundingBoxCheckBox.Size = new System.Drawing.Size(91, 16);
			this.boundingBoxCheckBox.TabIndex = 31;
			this.boundingBoxCheckBox.Text = "BoundingBox";
			this.boundingBoxCheckBox.UseVisualStyleBackColor = true;
			this.boundingBoxCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.boundingBoxCheckBox);
			base.Controls.Add(this.chainedVectorCheckBox);
			base.Controls.Add(this.chaindItemCheckBox);
			base.Controls.Add(this.entityCheckBox);
			base.Controls.Add(this.label1);
			base.Controls.Add(this.revitButton);
			base.Controls.Add(this.ceqButton);
			base.Controls.Add(this.rebroButton);
			base.Name = "DumpEntityInfoPanel";
			base.Size = new System.Drawing.Size(283, 66);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		public virtual void AcquireParameters()
		{
			// The second argument of each call is the fallback passed to Parameters: Rebro for the
			// mode and true for every flag.
			this.RadioMode = Parameters.GetEnum<ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes>("CmdPanel.Common.DumpEntityInfoPanel.RadioMode", ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes.Rebro);
			this.EnabledEntityInfo = Parameters.GetBoolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledEntityInfo", true);
			this.EnabledChainedItem = Parameters.GetBoolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledChainedItem", true);
			this.EnabledChainedVector = Parameters.GetBoolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledChainedVector", true);
			this.EnabledBoundingBox = Parameters.GetBoolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledBoundingBox", true);
			// The handler is called directly so that the chained-vector box's Enabled state
			// matches the loaded chained-item value even if Checked did not change. Since
			// initialized is still false here, no event is raised.
			this.CheckBox_CheckedChanged(this.chaindItemCheckBox, null);
			// Set only after loading, so later user changes raise RadioChanged.
			this.initialized = true;
		}
		public virtual void UpdateParameters()
		{
			// The keys match the ones read in AcquireParameters, so saving and then loading
			// restores the same state, including the value of the hidden chained-vector box.
			Parameters.SetValue<ValleLia.Commands.Common.DumpEntityInfoPanel.RadioModes>("CmdPanel.Common.DumpEntityInfoPanel.RadioMode", this.RadioMode);
			Parameters.set_Boolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledEntityInfo", this.EnabledEntityInfo);
			Parameters.set_Boolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledChainedItem", this.EnabledChainedItem);
			Parameters.set_Boolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledChainedVector", this.EnabledChainedVector);
			Parameters.set_Boolean("CmdPanel.Common.DumpEntityInfoPanel.EnabledBoundingBox", this.EnabledBoundingBox);
		}
		private void RadioButton_ButtonClick(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.FlatButton flatButton = sender as ValleLia.Forms.Controls.FlatButton;
			if (flatButton != null)
			{
				// For example, clicking ceqButton sets ceq to true and rebro and revit to false,
				// which gives radio-button behaviour.
				System.Collections.IEnumerator enumerator = this.Controls.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						System.Windows.Forms.Control control = (System.Windows.Forms.Control)enumerator.Current;
						ValleLia.Forms.Controls.FlatButton flatButton2 = control as ValleLia.Forms.Controls.FlatButton;
						if (flatButton2 != null)
						{
							flatButton2.Checked = (flatButton2 == flatButton);
						}
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				if (this.initialized && this.RadioChanged != null)
				{
					this.RadioChanged(sender, e);
				}
			}
		}
		private void CheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			System.Windows.Forms.CheckBox checkBox = sender as System.Windows.Forms.CheckBox;
			if (checkBox != null)
			{
				System.Windows.Forms.CheckBox checkBox2 = this.chaindItemCheckBox;
				if (checkBox == checkBox2)
				{
					// Only Enabled follows the chained-item box; the chained-vector box keeps its
					// own Checked value and is still saved. InitializeComponent also makes it
					// invisible.
					this.chainedVectorCheckBox.Enabled = checkBox2.Checked;
				}
				if (this.initialized && this.RadioChanged != null)
				{
					this.RadioChanged(sender, e);
				}
			}
		}
	}
}
