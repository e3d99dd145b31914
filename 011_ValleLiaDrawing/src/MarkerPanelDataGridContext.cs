/*
 * Small drop-down window whose single checkable list item mirrors MarkerPanel.ColVisibleEntityID.
 * It registers with Application.FormManager when shown and unregisters when closed. When the user
 * toggles the item, the new value is written back and CheckChanged is raised with null sender and
 * arguments.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public class MarkerPanelDataGridContext : Form
	{
		private GroupBox groupBox1;

		private ListView listView1;

		private ColumnHeader columnHeader1;

		private Container components;

		private bool init;

		public MarkerPanelDataGridContext()
		{
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				foreach (ColumnHeader columnHeader in this.listView1.Columns)
				{
					columnHeader.Width = Application.DpiHelper.ToDevice(columnHeader.Width);
				}
			}
			catch
			{
				// If construction fails partway, the form disposes what it built before
				// rethrowing.
				base.Dispose(true);
				throw;
			}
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

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MarkerPanelDataGridContext));
			this.groupBox1 = new GroupBox();
			this.listView1 = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.listView1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			componentResourceManager.ApplyResources(this.listView1, "listView1");
			this.listView1.CheckBoxes = true;
			this.listView1.Columns.AddRange(new ColumnHeader[]
			{
				this.columnHeader1
			});
			this.listView1.HideSelection = false;
			this.listView1.Items.AddRange(new ListViewItem[]
			{
				(ListViewItem)componentResourceManager.GetObject("listView1.Items")
			});
			this.listView1.Name = "listView1";
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = View.List;
			this.listView1.ItemChecked += new ItemCheckedEventHandler(this.listView1_ItemChecked);
			componentResourceManager.ApplyResources(this.columnHeader1, "columnHeader1");
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			this.ControlBox = false;
			base.Controls.Add(this.groupBox1);
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.Name = "MarkerPanelDataGridContext";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
			// Clearing init makes listView1_ItemChecked ignore this programmatic change, so
			// showing the form neither writes the static back nor raises CheckChanged.
			this.init = false;
			this.listView1.Items[0].Checked = MarkerPanel.ColVisibleEntityID;
			this.init = true;
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Escape closes the drop-down; all other keys go to the base ProcessCmdKey.
			if (keyData == Keys.Escape)
			{
				base.Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (this.init)
			{
				MarkerPanel.ColVisibleEntityID = this.listView1.Items[0].Checked;
				EventHandler eventHandler = this.CheckChanged;
				if (eventHandler != null)
				{
					eventHandler(null, null);
				}
			}
		}

		public event EventHandler CheckChanged;
	}
}
