/*
 * Shows two percentage boxes for a command's mark scale and subscript scale, and converts between
 * the percent shown in each box and the fraction kept in the command's settings. AcquireParameters
 * reads both fractions from the settings into the boxes, and UpdateParameters writes them back
 * under the same keys. Any edit in either box raises ParamChanged with the panel as sender.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Commands;

using CAD = ValleLia.Commands;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkCreateSizePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		#region Private Member Variables

		private System.Windows.Forms.Label sizelabel;
		private ValleLia.Forms.Controls.ValueBox markScaleComboBox;
		private ValleLia.Forms.Controls.ValueBox markSubscriptScaleComboBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Command whose Settings hold both scales; set once in the constructor and used by
		/// AcquireParameters and UpdateParameters.
		/// </summary>
		private CAD.Command command;

		#endregion

		#region Public Properties
		//1,0 = 100%
		public double MarkScale 
		{
			// The box holds a percentage, so the getter multiplies by 0.01: a box value of 150
			// gives 1.5, and the setter turns 1.5 back into 150.
			get {return this.markScaleComboBox.ValueDouble * 0.01;} 
			set {this.markScaleComboBox.ValueDouble = value * 100.0;}
		}
		public double MarkSubscriptScale 
		{
			// Same percent-to-fraction conversion as MarkScale, applied to the subscript box.
			get {return this.markSubscriptScaleComboBox.ValueDouble * 0.01;} 
			set {this.markSubscriptScaleComboBox.ValueDouble = value * 100.0;}
		}
		#endregion
		#region Events
		/// <summary>
		///  Event - fired when the control's value has changed
		/// </summary>
		public event EventHandler ParamChanged;
		/// <summary>
		/// Raise Event ParamChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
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

		public ArticleMarkCreateSizePanel(Command command)
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "Size";
			this.command = command;

			Tools.ValueList vl;
			// Both boxes get their dropdown entries from the application's "Percent" value list,
			// with a separate GetValueArray call for each box; when that list is missing, neither
			// box gets any items.
			if ((vl = ValleLia.Application.ValueLists["Percent"]) != null )
			{
				this.markScaleComboBox.Items.AddRange(vl.GetValueArray());
				this.markSubscriptScaleComboBox.Items.AddRange(vl.GetValueArray());
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkCreateSizePanel));
			this.sizelabel = new System.Windows.Forms.Label();
			this.markScaleComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.markSubscriptScaleComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// sizelabel
			// 
			resources.ApplyResources(this.sizelabel, "sizelabel");
			this.sizelabel.Name = "sizelabel";
			// 
			// markScaleComboBox
			// 
			resources.ApplyResources(this.markScaleComboBox, "markScaleComboBox");
			this.markScaleComboBox.Name = "markScaleComboBox";
			this.markScaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.markScaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.markScaleComboBox.ValueChanged += new System.EventHandler(this.MarkScaleComboBox_ValueChanged);
			// 
			// markSubscriptScaleComboBox
			// 
			resources.ApplyResources(this.markSubscriptScaleComboBox, "markSubscriptScaleComboBox");
			this.markSubscriptScaleComboBox.Name = "markSubscriptScaleComboBox";
			this.markSubscriptScaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.markSubscriptScaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.markSubscriptScaleComboBox.ValueChanged += new System.EventHandler(this.MarkSubscriptScaleComboBox_ValueChanged);
			// 
			// ArticleMarkCreateSizePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.markSubscriptScaleComboBox);
			this.Controls.Add(this.markScaleComboBox);
			this.Controls.Add(this.sizelabel);
			this.Name = "ArticleMarkCreateSizePanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region IParamPanel Members

		/// <summary>
		/// Get Parameters from Command, for set form controls
		/// </summary>
		public virtual void AcquireParameters()
		{	
			// A missing setting defaults to 1.0, which the setter shows as 100 in the box.
			this.MarkScale = this.command.Settings.GetDouble("Cmd.Facility.ArticleMarkCreateSizePanel.MarkScale", 1.0);
			this.MarkSubscriptScale = this.command.Settings.GetDouble("Cmd.Facility.ArticleMarkCreateSizePanel.MarkSubscriptScale", 1.0);
		}
		/// <summary>
		/// set command parameters from form controls
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Uses the same keys as AcquireParameters, so the value written here is the one read
			// back on the next load.
			this.command.Settings.set_Double("Cmd.Facility.ArticleMarkCreateSizePanel.MarkScale", this.MarkScale);
			this.command.Settings.set_Double("Cmd.Facility.ArticleMarkCreateSizePanel.MarkSubscriptScale", this.MarkSubscriptScale);
		}

		#endregion

		#region Fireing Events
		/// <summary>
		/// markScaleComboBox Changed -> RasieParamChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MarkScaleComboBox_ValueChanged(object sender, EventArgs e)
		{
			// Sender is the panel rather than the box, and the event args are null, so handlers
			// must not read e.
			this.RaiseParamChanged(this, null);
		}

		private void MarkSubscriptScaleComboBox_ValueChanged(object sender, EventArgs e)
		{
			this.RaiseParamChanged(this, null);
		}
		#endregion
	}
}
