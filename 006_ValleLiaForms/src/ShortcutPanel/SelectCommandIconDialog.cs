/*
 * Dialog for picking an icon from an ImageCollection supplied through SetImages. SetImages must be
 * called before the dialog is shown, because filling and drawing the list both read that
 * collection. Two radio buttons switch the list between built-in keys "tempimage0" to
 * "tempimage13" and user keys that contain neither an underscore nor "temp". The user can import
 * image files; each goes through IconSettingDialog.CreateUserImageFile and is added to both the
 * collection and the list. After the dialog closes, the caller reads UserImageKey and
 * DefaultRadioButtonChecked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms.ShortcutPanel
{
	public class SelectCommandIconDialog : Form
	{
		private System.Windows.Forms.RadioButton defaultRadioButton;
		private System.Windows.Forms.RadioButton userRadioButton;
		private ValleLia.Forms.Controls.ListBox userIconListBox;
		private FlatButton addIconButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.ComponentModel.Container components = null;
		private ValleLia.Tools.ImageCollection imageCollection;
		private FlatButton resetIconButton;

		public SelectCommandIconDialog()
		{
			bool initialized = false;
			try {
			InitializeComponent();
			// InitializeComponent leaves the form borderless, so it is switched to Sizable here.
			// MinimumSize is taken after the font setup, so the user cannot shrink the form below
			// its initial layout.
			this.FormBorderStyle = FormBorderStyle.Sizable;			
			DpiHelper.SetupDefaultFont(this);
			MinimumSize = this.Size;
			initialized = true;
			} finally { if(!initialized) base.Dispose(true); }
		}
		#region 使用されているリソースにクリーンアップを実行します。
		/// <summary>
		/// 使用されているリソースにクリーンアップを実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try {
					if (components != null) 
					{
						components.Dispose();
					}
				} finally { base.Dispose( true ); }
			}
			else
				base.Dispose( false );
		}
		#endregion

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectCommandIconDialog));
			this.defaultRadioButton = new System.Windows.Forms.RadioButton();
			this.userRadioButton = new System.Windows.Forms.RadioButton();
			this.userIconListBox = new ValleLia.Forms.Controls.ListBox();
			this.addIconButton = new FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.resetIconButton = new FlatButton();
			this.SuspendLayout();
			// 
			// defaultRadioButton
			// 
			this.defaultRadioButton.Checked = true;
			resources.ApplyResources(this.defaultRadioButton, "defaultRadioButton");
			this.defaultRadioButton.Name = "defaultRadioButton";
			this.defaultRadioButton.TabStop = true;
			this.defaultRadioButton.UseVisualStyleBackColor = true;
			this.defaultRadioButton.CheckedChanged += new System.EventHandler(this.DefaultRadioButton_CheckedChanged);
			// 
			// userRadioButton
			// 
			resources.ApplyResources(this.userRadioButton, "userRadioButton");
			this.userRadioButton.Name = "userRadioButton";
			this.userRadioButton.UseVisualStyleBackColor = true;
			// 
			// userIconListBox
			// 
			resources.ApplyResources(this.userIconListBox, "userIconListBox");
			this.userIconListBox.MultiColumn = true;
			this.userIconListBox.Name = "userIconListBox";
			this.userIconListBox.OwnerDrawItem = true;
			this.userIconListBox.SelectedIndexChanged += new System.EventHandler(this.UserIconListBox_SelectedIndexChanged);
			this.userIconListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(UserIconListBox_DrawItem);
			// 
			// addIconButton
			// 
			resources.ApplyResources(this.addIconButton, "addIconButton");
			this.addIconButton.FlatStyle = false;
			this.addIconButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.addIconButton.Name = "addIconButton";
			this.addIconButton.ButtonClick += new System.EventHandler(this.AddIconButton_Click);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// resetIconButton
			// 
			resources.ApplyResources(this.resetIconButton, "resetIconButton");
			this.resetIconButton.FlatStyle = false;
			this.resetIconButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.resetIconButton.Name = "resetIconButton";
			this.resetIconButton.ButtonClick += new System.EventHandler(this.resetIconButton_Click);
			// 
			// SelectCommandIconDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.resetIconButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.addIconButton);
			this.Controls.Add(this.userIconListBox);
			this.Controls.Add(this.userRadioButton);
			this.Controls.Add(this.defaultRadioButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectCommandIconDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// The getter returns the selected list text, or an empty string when nothing is selected.
		/// The setter treats an empty value as a reset. Otherwise it matches the list
		/// case-insensitively, and no match sets index -1, which clears the selection; only keys in
		/// the current radio mode's list can match.
		/// </summary>
		public string UserImageKey
		{
			get{
				if(this.userIconListBox.SelectedItem == null)
					return String.Empty;
				return this.userIconListBox.SelectedItem.ToString();
			}
			set{
				if(String.IsNullOrEmpty(value)){
					resetIconButton_Click(null, null);
				}else{
					value = value.ToLowerInvariant();
					int result = -1;
					for(int i = 0; i < userIconListBox.Items.Count; ++i)
					{
						if(userIconListBox.Items[i].ToString().ToLowerInvariant() == value)
						{
							result = i;
							break;
						}
					}
					userIconListBox.SelectedIndex = result;
				}
			}
		}
		public bool DefaultRadioButtonChecked
		{
			get{
				return defaultRadioButton.Checked;
			}
		}

		public void SetImages(ValleLia.Tools.ImageCollection imageCollection, bool defaultRadioButtonChecked)
		{
			this.imageCollection = imageCollection;
			int keycnt = 0;
			foreach(string key in imageCollection.Keys)
			{
				// A count above zero means built-in images exist; with none, both radios are
				// disabled and user mode is forced.
				if(key.Contains("temp"))
					keycnt++;
			}
			if(keycnt > 0)
			{
				defaultRadioButton.Enabled = true;
				userRadioButton.Enabled = true;
				if(defaultRadioButtonChecked)
					defaultRadioButton.Checked = true;
				else
					userRadioButton.Checked = true;
			}else{
				defaultRadioButton.Enabled = false;
				userRadioButton.Enabled = false;
				userRadioButton.Checked = true;
			}
			// Called directly because setting Checked to a value it already has raises no
			// CheckedChanged, and the list would stay empty.
			DefaultRadioButton_CheckedChanged(null, null);
		}

		private void AddUserImage(string fileName)
		{
			string createdName = IconSettingDialog.CreateUserImageFile(fileName);
			if(!String.IsNullOrEmpty(createdName)){
				string baseName = System.IO.Path.GetFileNameWithoutExtension(createdName);
				// The list entry is the file name without its extension, and it is added only when
				// the collection accepts the new key.
				if(imageCollection.Add(baseName, createdName))
				{
					userIconListBox.Items.Add(baseName);
				}
			}
		}

		/// <summary>
		/// Only the default radio has this handler. The two radios share a container, so checking
		/// either one changes the default radio's Checked, and this single handler covers both.
		/// </summary>
		private void DefaultRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			userIconListBox.Items.Clear();
			if(defaultRadioButton.Checked)
			{
				for(int i = 0; i < 14; ++i)
				{
					string key = "tempimage"+i.ToString();
					if(imageCollection.ContainsKey(key))
						userIconListBox.Items.Add(key);
				}
			}else{
				foreach(string key in imageCollection.Keys)
				{
					// Keys with an underscore, such as the key+"_64" entries looked up when
					// drawing, are left out of the user list.
					if((key.Contains("_") == false) && (key.Contains("temp") == false))
						userIconListBox.Items.Add(key);
				}
			}
		}
		private void AddIconButton_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "イメージファイル (*.bmp;*.ico;*.png;*.gif;*.tif;*.jpg)|*.bmp;*.ico;*.png;*.gif;*.tif;*.jpg";
			dlg.RestoreDirectory = true;
			dlg.Multiselect = true;
			dlg.Title = "アイコンの登録";
			if(ModalDialog.Show(dlg) == DialogResult.OK){
				string[] files = dlg.FileNames;
				if(files != null)
				{
					for(int i = 0; i < files.Length; ++i)
					{
						AddUserImage(files[i]);
					}
				}
			}
		}
		/// <summary>
		/// Uses the key+"_64" image when it exists and falls back to the plain key. The image is
		/// centred at side w, or at 2w when its device width exceeds w. For example, with w 32, a
		/// 64-wide image is drawn 64 by 64, and in a 70-high item it starts at (70-64)/2 = 3 below
		/// the top.
		/// </summary>
		private void UserIconListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if(e.Index >= 0)
			{
				if(e.Index < this.userIconListBox.Items.Count)
				{
					string key = this.userIconListBox.Items[e.Index].ToString();
					Image img = this.imageCollection[key+"_64"];
					if(img == null)
						img = this.imageCollection[key];
					if(img != null)
					{
						int w = DpiHelper.ToDevice(32);
						if(DpiHelper.ToDevice(img.Size.Width) > w)
						{
							int cw = w*2;
							int ay = (e.Bounds.Height - cw)/2;
							int y = e.Bounds.Y + ay;
							int ax = (e.Bounds.Width - cw)/2;
							int x = e.Bounds.X + ax;
							e.Graphics.DrawImage(img, x, y, cw, cw);
						}else{
							int ay = (e.Bounds.Height - w)/2;
							int y = e.Bounds.Y + ay;
							int ax = (e.Bounds.Width - w)/2;
							int x = e.Bounds.X + ax;
							e.Graphics.DrawImage(img, x, y, w, w);
						}
					}
				}
			}
			e.DrawFocusRectangle();
		}
		private void UserIconListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// When built-in images exist, switches to them and selects the first one. Otherwise it
		/// only clears the selection. The UserImageKey setter calls this with null arguments.
		/// </summary>
		private void resetIconButton_Click(object sender, EventArgs e)
		{
			if(this.defaultRadioButton.Enabled)
			{
				this.defaultRadioButton.Checked = true;
				if(userIconListBox.Items.Count > 0)
					this.userIconListBox.SelectedIndex = 0;
			}else{
				if((this.userIconListBox.Items.Count > 0)&&(this.userIconListBox.SelectedIndex >= 0))
				this.userIconListBox.SelectedIndex = -1;
			}
		}
	}
}
