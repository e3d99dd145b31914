/*
 * Lets the user set two reverse flags and pick one of six subscript alignment buttons, and keeps
 * these choices in a command's settings. AcquireParameters fills the controls from the settings,
 * and UpdateParameters writes them back. Each property setter raises its own flag while it changes
 * a control, so handlers of ParamChanged and SubscriptAlignmentChanged can tell a change made by
 * code from a user edit through the public IsXChangedByProgram properties. A button click turns
 * the button's name into an Alignment, applies it through SubscriptAlignment, then raises
 * SubscriptAlignmentButtonClicked.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Commands;

using CAD = ValleLia.Commands;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkCreateStylePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
	
		#region Private Member Variables

		private CheckBox reverseCheckBox;
		private ValleLia.Forms.Controls.FlatButton alignRightTopButton;
		private ValleLia.Forms.Controls.FlatButton alignTopButton;
		private ValleLia.Forms.Controls.FlatButton alignLeftTopButton;
		private ValleLia.Forms.Controls.FlatButton alignRightBottomButton;
		private ValleLia.Forms.Controls.FlatButton alignBottomButton;
		private ValleLia.Forms.Controls.FlatButton alignLeftBottomButton;
		private Label label1;
		private CheckBox subscriptReverseCheckBox;
		private Label label2;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Each flag is true only while the matching setter is changing a control; outside code
		/// reads or sets it through the public IsReverseChangedByProgram,
		/// IsSubscriptReverseChangedByProgram and IsAlignmentChangedByProgram properties.
		/// </summary>
		private bool isReverseChangedByProgram;
		private bool isSubscriptReverseChangedByProgram;
		private bool isAlignmentChangedByProgram;
		private CAD.Command command;
		#endregion

		#region Public properties
		/// <summary>
		/// The setter sets isReverseChangedByProgram around the Checked assignment. If the state
		/// actually changes, ReverseCheckBox_CheckStateChanged runs and raises ParamChanged while
		/// the flag is still true.
		/// </summary>
		public bool Reverse 
		{get {return this.reverseCheckBox.Checked;} set {this.isReverseChangedByProgram = true; this.reverseCheckBox.Checked = value; this.isReverseChangedByProgram = false;}}
		public bool SubscriptReverse 
		{get {return this.subscriptReverseCheckBox.Checked;} set {this.isSubscriptReverseChangedByProgram = true; this.subscriptReverseCheckBox.Checked = value; this.isSubscriptReverseChangedByProgram = false;}}

		public bool IsReverseChangedByProgram {get {return isReverseChangedByProgram;} set {isReverseChangedByProgram = value;}}
		public bool IsSubscriptReverseChangedByProgram {get {return isSubscriptReverseChangedByProgram;} set {isSubscriptReverseChangedByProgram = value;}}
		public bool IsAlignmentChangedByProgram {get {return isAlignmentChangedByProgram;} set {isAlignmentChangedByProgram = value;}}	

		public Alignment SubscriptAlignment
		{
			// Buttons are checked in a fixed order and the first checked one wins. When none is
			// checked, RightTop is returned, which is also the default that AcquireParameters
			// uses.
			get 
			{
				if(alignLeftTopButton.Checked) return Alignment.LeftTop;
				if(alignTopButton.Checked) return Alignment.Top;
				if(alignRightTopButton.Checked) return Alignment.RightTop;
                if (alignLeftBottomButton.Checked) return Alignment.LeftBottom;
                if (alignBottomButton.Checked) return Alignment.Bottom;
                if (alignRightBottomButton.Checked) return Alignment.RightBottom;

                return Alignment.RightTop;
			}

			set 
			{
				isAlignmentChangedByProgram = true;
				// Every button is cleared first, so at most one is still checked after the switch.
				alignLeftTopButton.Checked = false;
				alignTopButton.Checked = false;
				alignRightTopButton.Checked = false;
                alignLeftBottomButton.Checked = false;
                alignBottomButton.Checked = false;
                alignRightBottomButton.Checked = false;
                switch (value)
				{
                    case Alignment.LeftBottom:
                        alignLeftBottomButton.Checked = true;
                        break;
                    case Alignment.Bottom:
                        alignBottomButton.Checked = true;
                        break;
                    case Alignment.RightBottom:
                        alignRightBottomButton.Checked = true;
                        break;
                    // Left, Center and Right, and any value not listed, leave all buttons
                    // unchecked, so the getter then reports RightTop. For example, setting Center
                    // and reading back gives RightTop.
                    case Alignment.Left:
                        break;
                    case Alignment.Center:
                        break;
                    case Alignment.Right:
                        break;
                    case Alignment.LeftTop:
						alignLeftTopButton.Checked = true;
						break;
					case Alignment.Top:
						alignTopButton.Checked = true;
						break;
					case Alignment.RightTop:
						alignRightTopButton.Checked = true;
						break;
				}

				// Both events are raised on every assignment, even when the value is unchanged,
				// and always while isAlignmentChangedByProgram is true. Handlers therefore see the
				// flag set even when a button click caused the change.
				RaiseSubscriptAlignmentChanged(this, null);
				RaiseParamChanged(this, null);
				
				isAlignmentChangedByProgram = false;
			}
		}
		
		#endregion

		#region Events
		public event EventHandler ParamChanged;
		protected void RaiseParamChanged(object sender, EventArgs e)
		{
			if(ParamChanged != null)
				ParamChanged(sender, e);
		}
		public event EventHandler SubscriptAlignmentChanged;
		protected void RaiseSubscriptAlignmentChanged(object sender, EventArgs e)
		{
			if(SubscriptAlignmentChanged != null)
				SubscriptAlignmentChanged(sender, e);
		}
		public event EventHandler SubscriptAlignmentButtonClicked;
		protected void RaiseSubscriptAlignmentButtonClicked(object sender, EventArgs e)
		{
			if(SubscriptAlignmentButtonClicked != null)
				SubscriptAlignmentButtonClicked(sender, e);
		}
		#endregion

		public ArticleMarkCreateStylePanel(Command command)
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "Direction";
			this.command = command;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkCreateStylePanel));
			this.reverseCheckBox = new System.Windows.Forms.CheckBox();
			this.alignRightBottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignBottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignLeftBottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignRightTopButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignTopButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignLeftTopButton = new ValleLia.Forms.Controls.FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.subscriptReverseCheckBox = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// reverseCheckBox
			// 
			resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
			this.reverseCheckBox.Name = "reverseCheckBox";
			this.reverseCheckBox.UseVisualStyleBackColor = true;
			this.reverseCheckBox.CheckStateChanged += new System.EventHandler(this.ReverseCheckBox_CheckStateChanged);
			// 
			// alignRightBottomButton
			// 
			resources.ApplyResources(this.alignRightBottomButton, "alignRightBottomButton");
			this.alignRightBottomButton.ButtonImageKey = "ArticleMarkAlignVRightBottom";
			this.alignRightBottomButton.Name = "alignRightBottomButton";
			this.alignRightBottomButton.ShowImage = true;
			this.alignRightBottomButton.ShowText = false;
			this.alignRightBottomButton.ButtonClick += new System.EventHandler(this.AlignmentButton_Click);
			// 
			// alignBottomButton
			// 
			resources.ApplyResources(this.alignBottomButton, "alignBottomButton");
			this.alignBottomButton.ButtonImageKey = "ArticleMarkAlignVBottom";
			this.alignBottomButton.Name = "alignBottomButton";
			this.alignBottomButton.ShowImage = true;
			this.alignBottomButton.ShowText = false;
			this.alignBottomButton.ButtonClick += new System.EventHandler(this.AlignmentButton_Click);
			// 
			// alignLeftBottomButton
			// 
			resources.ApplyResources(this.alignLeftBottomButton, "alignLeftBottomButton");
			this.alignLeftBottomButton.ButtonImageKey = "ArticleMarkAlignVLeftBottom";
			this.alignLeftBottomButton.Name = "alignLeftBottomButton";
			this.alignLeftBottomButton.ShowImage = true;
			this.alignLeftBottomButton.ShowText = false;
			this.alignLeftBottomButton.ButtonClick += new System.EventHandler(this.AlignmentButton_Click);
			// 
			// alignRightTopButton
			// 
			resources.ApplyResources(this.alignRightTopButton, "alignRightTopButton");
			this.alignRightTopButton.ButtonImageKey = "ArticleMarkAlignVRightTop";
			this.alignRightTopButton.Name = "alignRightTopButton";
			this.alignRightTopButton.ShowImage = true;
			this.alignRightTopButton.ShowText = false;
			this.alignRightTopButton.ButtonClick += new System.EventHandler(this.AlignmentButton_Click);
			// 
			// alignTopButton
			// 
			resources.ApplyResources(this.alignTopButton, "alignTopButton");
			this.alignTopButton.ButtonImageKey = "ArticleMarkAlignVTop";
			this.alignTopButton.Name = "alignTopButton";
			this.alignTopButton.ShowImage = true;
			this.alignTopButton.ShowText = false;
			this.alignTopButton.ButtonClick += new System.EventHandler(this.AlignmentButton_Click);
			// 
			// alignLeftTopButton
			// 
			resources.ApplyResources(this.alignLeftTopButton, "alignLeftTopButton");
			this.alignLeftTopButton.ButtonImageKey = "ArticleMarkAlignVLeftTop";
			this.alignLeftTopButton.Name = "alignLeftTopButton";
			this.alignLeftTopButton.ShowImage = true;
			this.alignLeftTopButton.ShowText = false;
			this.alignLeftTopButton.ButtonClick += new System.EventHandler(this.AlignmentButton_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// subscriptReverseCheckBox
			// 
			resources.ApplyResources(this.subscriptReverseCheckBox, "subscriptReverseCheckBox");
			this.subscriptReverseCheckBox.Name = "subscriptReverseCheckBox";
			this.subscriptReverseCheckBox.UseVisualStyleBackColor = true;
			this.subscriptReverseCheckBox.CheckStateChanged += new System.EventHandler(this.SubscriptReverseCheckBox_CheckStateChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// ArticleMarkCreateStylePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.subscriptReverseCheckBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.alignRightBottomButton);
			this.Controls.Add(this.alignBottomButton);
			this.Controls.Add(this.alignLeftBottomButton);
			this.Controls.Add(this.alignRightTopButton);
			this.Controls.Add(this.alignTopButton);
			this.Controls.Add(this.alignLeftTopButton);
			this.Controls.Add(this.reverseCheckBox);
			this.Name = "ArticleMarkCreateStylePanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region IParamPanel Members
		/// <summary>
		/// Get Parameters from Command, for set form controls
		/// </summary>
		public virtual void AcquireParameters()
		{
			// SubscriptAlignment raises SubscriptAlignmentChanged and ParamChanged during loading
			// whatever its value, while the checkboxes raise ParamChanged only if their state
			// changes. The alignment key must stay the same as the one in UpdateParameters.
			Reverse = this.command.Settings.GetBoolean("Cmd.Facility.ArticleMarkCreateStylePanel.Reverse", false);
            SubscriptReverse = this.command.Settings.GetBoolean("Cmd.Facility.ArticleMarkCreateStylePanel.SubscriptReverse", false);
			SubscriptAlignment = this.command.Settings.GetEnum<Alignment>("Cmd.Facility.ArticleMarkCreatePanel.SubscriptAlignment", Alignment.RightTop);
         }
		/// <summary>
		/// set command parameters from form controls
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Values come from the property getters, so an alignment with no checked button is
			// saved as RightTop.
			this.command.Settings.set_Boolean("Cmd.Facility.ArticleMarkCreateStylePanel.Reverse", Reverse);
            this.command.Settings.set_Boolean("Cmd.Facility.ArticleMarkCreateStylePanel.SubscriptReverse", SubscriptReverse);
			this.command.Settings.SetValue<Alignment>("Cmd.Facility.ArticleMarkCreatePanel.SubscriptAlignment", SubscriptAlignment);
        }

		/// <summary>
		/// ReverseCheckBox Changed -> RasieParamChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void ReverseCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			// Raised both for user edits and for changes made by the Reverse setter;
			// IsReverseChangedByProgram tells the two apart.
			this.RaiseParamChanged(this, null);
		}

		/// <summary>
		/// subscriptReverseCheckBox Change -> RaiseParamChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void SubscriptReverseCheckBox_CheckStateChanged(object sender, EventArgs e)
		{
			this.RaiseParamChanged(this, null);
		}

		private void AlignmentButton_Click(object sender, EventArgs e)
		{
			// The Alignment name is cut out of the control's Name, so each button's Name must be
			// "align" plus an Alignment member name plus "Button". Renaming a button in the
			// designer breaks this conversion.
			string name = (sender as Control).Name.Substring(5); // -> alignLeftBottomButton -> LeftBottomButton
			name  = name.Remove(name.Length-6); // -> LeftBottom
			SubscriptAlignment = StringConvert.ToEnum< Alignment>(name);
			// Raised after SubscriptAlignment has already raised SubscriptAlignmentChanged and
			// ParamChanged, so this event marks the change as coming from a click.
			RaiseSubscriptAlignmentButtonClicked(this, null);
		}
		#endregion
	}
}
