/*
 * Lets the user pick one parameter of dbEntity for a parameter link. On load it lists the names of
 * the PropertyInfo records returned for the entity's parameter-link names and preselects the one
 * whose ID matches info. On OK it writes the chosen record back to info. Callers must set both
 * dbEntity and info before the form loads, because Load reads dbEntity's name and ID and compares
 * every listed record with info.ID.
 */
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	public class ParameterLinkDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBoxEntity;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelEntity;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DbEntity dbEntity = null;

		/// <summary>
		/// Serves as both input and output: it holds the current link on entry and is replaced by
		/// the chosen record only when OK is clicked, while Cancel leaves it untouched.
		/// </summary>
		public PropertyInfo info = null;
		private PropertyInfo[] infos = null;

		public ParameterLinkDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterLinkDialog));
			this.listBoxEntity = new System.Windows.Forms.ListBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.labelEntity = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// listBoxEntity
			// 
			resources.ApplyResources(this.listBoxEntity, "listBoxEntity");
			this.listBoxEntity.FormattingEnabled = true;
			this.listBoxEntity.Name = "listBoxEntity";
			this.listBoxEntity.SelectedIndexChanged += new System.EventHandler(this.listBoxEntity_SelectedIndexChanged);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// labelEntity
			// 
			resources.ApplyResources(this.labelEntity, "labelEntity");
			this.labelEntity.Name = "labelEntity";
			// 
			// ParameterLinkDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.labelEntity);
			this.Controls.Add(this.listBoxEntity);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ParameterLinkDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.ParameterLinkDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex indexes infos directly because the list items were added in the same
			// order, and OK stays disabled while nothing is selected, so the index is not -1 here.
			info = this.infos[listBoxEntity.SelectedIndex];
			this.Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void ParameterLinkDialog_Load(object sender, System.EventArgs e)
		{
			labelEntity.Text = dbEntity.EntityName + ":" + dbEntity.ID;

			infos = Application.PropertyInfos.GetInfos(dbEntity.GetParameterNamesOfParameterLink(), false);

			int n;
			PropertyInfo _info;
			string name0;
			for (n=0; n < infos.Length; n++)
			{
				_info = infos[n];

				name0 = _info.Name;
				listBoxEntity.Items.Add(name0);
				// If several records share info's ID, the later one ends up selected, since each
				// match overwrites SelectedIndex.
				if (_info.ID == info.ID)
				{
					listBoxEntity.SelectedIndex = n;
				}

			}
			buttonOK.Enabled = 0 <= listBoxEntity.SelectedIndex;
		}

		private void listBoxEntity_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonOK.Enabled = 0 <= listBoxEntity.SelectedIndex;
		}
	}
}
