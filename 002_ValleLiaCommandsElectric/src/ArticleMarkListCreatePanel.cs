/*
 * Lets the user choose what an article mark list draws, its title and its mark pen width, and
 * saves those choices. The group combo box always starts with two fixed drawing-symbol entries.
 * When groups are supplied, it goes on with a separator string and then ArticleMarkGroup objects.
 * SelectedDrawingID and SelectedGroupID turn combo positions into stored IDs. AcquireParameters
 * loads the choices and UpdateParameters saves them: the group and drawing under the command's
 * parameters, the title and width under the application's. Every edit raises ParamChanged, and the
 * configure button only raises ArticleMarkSettingClicked for the host to handle.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Electric
{
	public class ArticleMarkListCreatePanel : System.Windows.Forms.UserControl, ValleLia.Commands.ICommandChildPanel
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline titleTextBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline groupComboBox;
		private ValleLia.Forms.Controls.FlatButton configureButton;
		private ValleLia.Forms.Controls.WidthComboBox widthComboBox;
		private System.Windows.Forms.Label widthLabel;
		private System.ComponentModel.Container components;
		private ValleLia.Commands.Command command;
		/// <summary>
		/// Index selected before the latest change; it tells which way the user moved across the
		/// separator row.
		/// </summary>
		private int prevSelectedGroupIndex;

		public ArticleMarkListCreatePanel(ValleLia.Commands.Command command)
		{
			// Stays false if anything below throws, so the finally block disposes the half-built
			// control before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "Drawing method";
				this.command = command;
				this.widthComboBox.Widths = command.Widths;
				this.widthComboBox.ByLayer = false;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			// On the finalizer path only the base cleanup runs; the components container is
			// released only on an explicit dispose.
			if (!disposing)
			{
				base.Dispose(false);
				return;
			}
			try
			{
				System.ComponentModel.Container container = this.components;
				if (container != null)
				{
					((System.IDisposable)container).Dispose();
				}
			}
			finally
			{
				base.Dispose(true);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Electric.ArticleMarkListCreatePanel));
			this.titleTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.configureButton = new ValleLia.Forms.Controls.FlatButton();
			this.widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
			this.widthLabel = new System.Windows.Forms.Label();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.titleTextBox, "titleTextBox");
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.TextChanged += new System.EventHandler(this.TitleTextBox_TextChanged);
			componentResourceManager.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.SelectedIndexChanged += new System.EventHandler(this.GroupComboBox_SelectedIndexChanged);
			componentResourceManager.ApplyResources(this.configureButton, "configureButton");
			this.configureButton.FlatStyle = false;
			this.configureButton.Name = "configureButton";
			this.configureButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.configureButton.Click += new System.EventHandler(this.ConfigureButton_Click);
			componentResourceManager.ApplyResources(this.widthComboBox, "widthComboBox");
			this.widthComboBox.Name = "widthComboBox";
			this.widthComboBox.SelectedIndexChanged += new System.EventHandler(this.WidthComboBox_SelectedIndexChanged);
			componentResourceManager.ApplyResources(this.widthLabel, "widthLabel");
			this.widthLabel.Name = "widthLabel";
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.Controls.Add(this.widthComboBox);
			base.Controls.Add(this.widthLabel);
			base.Controls.Add(this.groupComboBox);
			base.Controls.Add(this.configureButton);
			base.Controls.Add(this.titleTextBox);
			base.Name = "ArticleMarkListCreatePanel";
			base.ResumeLayout(false);
		}

		public event System.EventHandler ParamChanged;

		protected void raise_ParamChanged(object sender, System.EventArgs e)
		{
			System.EventHandler handler = this.ParamChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public event System.EventHandler ArticleMarkSettingClicked;

		protected void raise_ArticleMarkSettingClicked(object sender, System.EventArgs e)
		{
			System.EventHandler handler = this.ArticleMarkSettingClicked;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public uint SelectedGroupID
		{
			get
			{
				// Indices 0 to 2 hold the two drawing entries and the separator, none of which is
				// a group, so they report 0.
				if (this.groupComboBox.SelectedIndex < 3)
				{
					return 0u;
				}
				ValleLia.Tools.ArticleMarkGroup articleMarkGroup = (ValleLia.Tools.ArticleMarkGroup)((ArrayList)this.groupComboBox.Items)[this.groupComboBox.SelectedIndex];
				if (articleMarkGroup == null)
				{
					return 0u;
				}
				return (uint)articleMarkGroup.ID;
			}
			set
			{
				// An ID of 0, a list without groups, or an ID with no matching group leaves the
				// selection unchanged. SetGroupList therefore has to fill the list first for a
				// saved group to be restored.
				if (value != 0u && ((ArrayList)this.groupComboBox.Items).Count > 3)
				{
					int itemIndex = 3;
					// The search starts at index 3, the first group entry.
					while (itemIndex < ((ArrayList)this.groupComboBox.Items).Count && ((ValleLia.Tools.ArticleMarkGroup)((ArrayList)this.groupComboBox.Items)[itemIndex]).ID != value)
					{
						itemIndex++;
					}
					if (itemIndex < ((ArrayList)this.groupComboBox.Items).Count)
					{
						this.groupComboBox.SelectedIndex = itemIndex;
					}
				}
			}
		}

		public uint SelectedDrawingID
		{
			get
			{
				// The two fixed entries map to drawing IDs 1 and 2; the separator or any group
				// gives 0.
				if (this.groupComboBox.SelectedIndex == 0)
				{
					return 1u;
				}
				if (this.groupComboBox.SelectedIndex == 1)
				{
					return 2u;
				}
				return 0u;
			}
			set
			{
				// Any other value, including 0, leaves the selection unchanged.
				if (value == 1u)
				{
					this.groupComboBox.SelectedIndex = 0;
					return;
				}
				if (value == 2u)
				{
					this.groupComboBox.SelectedIndex = 1;
				}
			}
		}

		public string Title
		{
			get
			{
				return this.titleTextBox.Text;
			}
			set
			{
				this.titleTextBox.Text = value;
			}
		}

		public short MarkPenWidth
		{
			get
			{
				return this.widthComboBox.WidthNo;
			}
			set
			{
				this.widthComboBox.WidthNo = value;
			}
		}

		public virtual void AcquireParameters()
		{
			// The group is applied before the drawing ID, so a stored drawing ID of 1 or 2
			// overrides it. With group 7 and drawing 2 stored, index 1 ends up selected. With
			// drawing 0, the entry for group 7 stays selected if it is in the list.
			this.SelectedGroupID = this.command.Parameters.GetUInt32("CmdPanel.Electric.ArticleMarkListCreatePanel.SelectedGroupID", 0u);
			this.SelectedDrawingID = this.command.Parameters.GetUInt32("CmdPanel.Electric.ArticleMarkListCreatePanel.SelectedDrawingID", 0u);
			this.Title = ValleLia.Application.Parameters.GetString("CmdPanel.Electric.ArticleMarkListCreatePanel.Title", "Wire without special mention follows as bellow.");
			this.MarkPenWidth = ValleLia.Application.Parameters.GetInt16("CmdPanel.Electric.ArticleMarkListCreatePanel.MarkPenWidth", 11);
		}

		public virtual void UpdateParameters()
		{
			this.command.Parameters.set_UInt32("CmdPanel.Electric.ArticleMarkListCreatePanel.SelectedGroupID", this.SelectedGroupID);
			this.command.Parameters.set_UInt32("CmdPanel.Electric.ArticleMarkListCreatePanel.SelectedDrawingID", this.SelectedDrawingID);
			ValleLia.Application.Parameters.set_String("CmdPanel.Electric.ArticleMarkListCreatePanel.Title", this.Title);
			ValleLia.Application.Parameters.set_Int16("CmdPanel.Electric.ArticleMarkListCreatePanel.MarkPenWidth", this.MarkPenWidth);
		}

		public void SetGroupList(System.Collections.Generic.List<ValleLia.Tools.ArticleMarkGroup> groupList)
		{
			this.groupComboBox.Items.Clear();
			((ArrayList)this.groupComboBox.Items).Add("Only symbol of drawing (specified view)");
			((ArrayList)this.groupComboBox.Items).Add("Only symbol of drawing (whole)");
			// The separator is added only when groups were passed in, so an empty list yields just
			// the two drawing entries.
			if (groupList.Count > 0)
			{
				((ArrayList)this.groupComboBox.Items).Add("----------");
				foreach (ValleLia.Tools.ArticleMarkGroup current in groupList)
				{
					// A group with ID 0 is listed only when its Order has entries; groups with any
					// other ID are always listed.
					if (current.ID != 0u || current.Order.Count > 0)
					{
						((ArrayList)this.groupComboBox.Items).Add(current);
					}
				}
			}
			// Each rebuild resets the choice to the first drawing entry.
			this.groupComboBox.SelectedIndex = 0;
			this.groupComboBox.UpdateDropDownWidth();
		}

		private void GroupComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A selection landing on the separator at index 2 is redirected. Arriving from index 1
			// (moving down) goes on to the first group at 3; arriving from anywhere else goes up
			// to index 1. This applies only when at least one item follows the separator.
			if (((ArrayList)this.groupComboBox.Items).Count >= 4 && this.groupComboBox.SelectedIndex == 2)
			{
				if (this.prevSelectedGroupIndex == 1)
				{
					this.groupComboBox.SelectedIndex = 3;
				}
				else
				{
					this.groupComboBox.SelectedIndex = 1;
				}
			}
			// Recorded after any redirect, so the next move across the separator is judged from
			// the real selection.
			this.prevSelectedGroupIndex = this.groupComboBox.SelectedIndex;
			this.raise_ParamChanged(this, null);
		}

		private void TitleTextBox_TextChanged(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(this, null);
		}

		private void WidthComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.raise_ParamChanged(this, null);
		}

		private void ConfigureButton_Click(object sender, System.EventArgs e)
		{
			this.raise_ArticleMarkSettingClicked(this, null);
		}
	}
}
