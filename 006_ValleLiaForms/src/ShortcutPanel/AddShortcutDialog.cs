/*
 * Builds or edits one shortcut entry: its command, display name, group, image and, for one
 * command, room import options. Initialize(info, …) fills the fields from an existing ShortcutInfo
 * and locks the command, while Initialize(groupNames, userImages) lists library commands and
 * selects the first one. Choosing a command or an image updates command, imageKey and
 * userImageKey, and SetImage redraws the preview. UsingNames must be set before an OK close,
 * because OnFormClosing checks for duplicates against it. The caller reads the result through the
 * getters after the dialog closes.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Forms.ShortcutPanel
{
	/// <summary>
	/// ショートカット追加ダイアログ
	/// </summary>
	public class AddShortcutDialog : System.Windows.Forms.Form
	{
		private Controls.ComboBoxWithHeadline commandComboBox;
		private System.Windows.Forms.PictureBox imagePictureBox;
		private Controls.TextBoxWithHeadline nameTextBox;
		private Controls.ComboBoxWithHeadline groupComboBox;
		private Controls.FlatButton changeImageButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private Controls.TextBoxWithHeadline roomTextBoxWithHeadline;
		private Controls.ComboBox roomComboBox;
		private CheckBox roomCheckBox;
		private GroupBox groupBox1;
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// ユーザーイメージコレクション
		/// </summary>
		private ImageCollection userImages;
		
		/// <summary>
		/// コマンドID
		/// </summary>
		private string command = null;
		
		/// <summary>
		/// イメージキー
		/// </summary>
		private string imageKey = null;
		
		/// <summary>
		/// ユーザーイメージキー
		/// </summary>
		private string userImageKey = null;
		
		/// <summary>
		/// コマンドIDリスト
		/// </summary>
		private StringCollection commandIDs = null;
		
		/// <summary>
		/// 名前リスト
		/// </summary>
		private StringCollection usingNames = null;

		/// <summary>
		/// Position of the picture box at the base size. SetImage lays the box out relative to this
		/// point.
		/// </summary>
		int imagePictureBoxX = 0;
		int imagePictureBoxY = 0;
		
		public AddShortcutDialog()
		{
			InitializeComponent();
			// Overrides the borderless style that InitializeComponent sets.
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			
			Application.DpiHelper.SetupDefaultFont(this);
			// Captured after the font setup so that SetImage uses the box's position at that point
			// as its origin.
			this.imagePictureBoxX = this.imagePictureBox.Location.X;
			this.imagePictureBoxY = this.imagePictureBox.Location.Y;

		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddShortcutDialog));
			this.commandComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.imagePictureBox = new System.Windows.Forms.PictureBox();
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();			
			this.groupComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.changeImageButton = new ValleLia.Forms.Controls.FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.roomTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.roomComboBox = new ValleLia.Forms.Controls.ComboBox();
			this.roomCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// commandComboBox
			//
			resources.ApplyResources(this.commandComboBox, "commandComboBox");
			this.commandComboBox.Name = "commandComboBox";
			this.commandComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.commandComboBox.SelectedIndexChanged += new System.EventHandler(this.CommandComboBox_SelectedIndexChanged);
			// 
			// imagePictureBox
			// 
			resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
			this.imagePictureBox.Name = "imagePictureBox";
			this.imagePictureBox.TabStop = false;
			// 
			// nameTextBox
			//
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			// 
			// groupComboBox
			// 
			resources.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			// 
			// changeImageButton
			// 
			resources.ApplyResources(this.changeImageButton, "changeImageButton");
			this.changeImageButton.FlatStyle = false;
			this.changeImageButton.Name = "changeImageButton";
			this.changeImageButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.changeImageButton.ButtonClick += new System.EventHandler(this.ChangeImageButton_Click);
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
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// roomTextBoxWithHeadline
			// 
			resources.ApplyResources(this.roomTextBoxWithHeadline, "roomTextBoxWithHeadline");
			this.roomTextBoxWithHeadline.Name = "roomTextBoxWithHeadline";
			this.roomTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// roomComboBox
			// 
			resources.ApplyResources(this.roomComboBox, "roomComboBox");
			this.roomComboBox.BoxOnly = true;
			this.roomComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.roomComboBox.Items.AddRange(new object[] {
            resources.GetString("roomComboBox.Items"),
            resources.GetString("roomComboBox.Items1")});
			this.roomComboBox.Name = "roomComboBox";
			this.roomComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// roomCheckBox
			// 
			resources.ApplyResources(this.roomCheckBox, "roomCheckBox");
			this.roomCheckBox.Name = "roomCheckBox";
			this.roomCheckBox.UseVisualStyleBackColor = true;
			this.roomCheckBox.CheckedChanged += new System.EventHandler(this.RoomCheckBox_CheckedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.roomComboBox);
			this.groupBox1.Controls.Add(this.roomTextBoxWithHeadline);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// AddShortcutDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.roomCheckBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.changeImageButton);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.imagePictureBox);
			this.Controls.Add(this.commandComboBox);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddShortcutDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// コマンドID
		/// </summary>
		public string Command
		{
			get { return this.command; }
		}

		/// <summary>
		/// 名前
		/// </summary>
		public string ShortcutName
		{
			get { return this.nameTextBox.Text; }
		}

		/// <summary>
		/// グループ名
		/// </summary>
		public string GroupName
		{
			get { return this.groupComboBox.Text; }
		}

		/// <summary>
		/// イメージキー
		/// </summary>
		public string ImageKey
		{
			get { return this.imageKey; }
		}

		/// <summary>
		/// ユーザーイメージキー
		/// </summary>
		public string UserImageKey
		{
			get { return this.userImageKey; }
		}

		/// <summary>
		/// 名前リスト
		/// </summary>
		public StringCollection UsingNames
		{
			set { this.usingNames = value; }
		}

		/// <summary>
		/// 3Dインポート/エクスポートするか
		/// </summary>
		public bool IsRoomData
		{
			get { return this.roomCheckBox.Checked; }
		}

		/// <summary>
		/// 天井か
		/// </summary>
		public bool IsCeiling
		{
			// Index 0 means ceiling. Initialize maps isCeiling true to 0 and false to 1.
			get { return this.roomComboBox.SelectedIndex == 0; }
		}

		/// <summary>
		/// Offset Height 取得
		/// </summary>
		public double OffsetHeight 
		{
			get { return this.roomTextBoxWithHeadline.ValueDouble; }
		}
		
		/// <summary>
		/// 初期化(プロパティ)
		/// </summary>
		public void Initialize(ShortcutInfo info, StringCollection groupNames, ImageCollection userImages)
		{
			this.Text = "アイテムのプロパティ";
			this.commandComboBox.Style = ValueBoxStyle.Label;
			this.commandComboBox.ReadOnly = true;
			this.userImages = userImages;
			// Copies the group names into the editable combo. If there are none, one empty item is
			// added so the list is never empty.
			foreach(string groupName in groupNames)
			{
				this.groupComboBox.Items.Add(groupName);
			}
			if(this.groupComboBox.Items.Count == 0)
			{
				this.groupComboBox.Items.Add(string.Empty);
			}
			
			string commandID = info.ID;
			
			// If the ID is not in CommandInfos, the command label stays blank.
			CommandInfo commandInfo = Application.CommandInfos[commandID];
			if(commandInfo != null)
			{
				this.commandComboBox.Value = commandInfo.Name;
			}
			nameTextBox.Text = info.Name;
			imageKey = info.ImageKey;
			userImageKey = info.UserImageKey;
			groupComboBox.Text = info.GroupName;

			// A user image wins over the built-in icon, and its "_64" variant is preferred. For
			// example, key "abc" tries "abc_64" first and then "abc".
			if(!string.IsNullOrEmpty(this.userImageKey))
			{
				if(userImages[userImageKey + "_64"] != null)
				{
					SetImage(userImages[userImageKey + "_64"], false);
				}
				else
				{
					SetImage(userImages[userImageKey], false);
				}
			}
			else
			{
				SetImage(Application.Images.GetLargeIcon(this.imageKey), true);
			}

			// Room options are shown only for this command. GetRoomData reads SubArg, returns the
			// checkbox state and fills isCeiling and heightOffset through ref, starting from true
			// and 0.
			if(info.ID == "Cmd.Common.Paste.LoadToLibrary")
			{
				bool isCeiling = true;
				double heightOffset = 0;
				this.roomCheckBox.Checked = ShortcutInfo.GetRoomData(info.SubArg, ref isCeiling, ref heightOffset);
				this.roomTextBoxWithHeadline.ValueDouble = heightOffset;

				if(isCeiling)
				{
					this.roomComboBox.SelectedIndex = 0;
				}
				else
				{
					this.roomComboBox.SelectedIndex = 1;
				}
				
				// Enables the controls explicitly because assigning the same Checked value does
				// not raise CheckedChanged. Without this, an unchecked box would leave the
				// controls enabled.
				this.roomComboBox.Enabled = this.roomCheckBox.Checked;
				this.roomTextBoxWithHeadline.Enabled = this.roomCheckBox.Checked;
			}
			else
			{
				// For every other command the room options are hidden and IsRoomData reads false.
				this.roomCheckBox.Checked = false;
				this.roomCheckBox.Visible = false;
				this.groupBox1.Visible = false;
			}
		}

		/// <summary>
		/// 初期化(追加)
		/// </summary>
		public void Initialize(StringCollection groupNames, ImageCollection userImages)
		{
			this.userImages = userImages;

			foreach(string groupName in groupNames)
			{
				this.groupComboBox.Items.Add(groupName);
			}
			
			// Rebuilt before the selection below, since the SelectedIndexChanged handler indexes
			// into it.
			this.commandIDs = new StringCollection();
			this.commandComboBox.Items.Clear();
			foreach(CommandInfo commandInfo in Application.CommandInfos.Values)
			{
				if(commandInfo.Library)
				{
					commandIDs.Add(commandInfo.ID);
					string name = commandInfo.Name;
					this.commandComboBox.Items.Add(name);
				}
			}
			// Raises SelectedIndexChanged, which fills command, imageKey, the name and the preview
			// from the first library command.
			this.commandComboBox.SelectedIndex = 0;

			this.roomCheckBox.Checked = false;
			this.roomCheckBox.Visible = false;
			this.groupBox1.Visible = false;
		}

		/// <summary>
		/// アプリケーション定義のイベント ディスパッチャ
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// Checks run in order: empty name, a backslash in the group or name, then a duplicate
			// key. For example, group "A" and name "B" give "A_B".
			if(this.DialogResult == DialogResult.OK)
			{
				if(string.IsNullOrEmpty(this.ShortcutName))
				{
					Application.MessageBox.ShowError("名前が入力されていません。", "ライブラリ");
					e.Cancel = true;
				}
				else if(this.GroupName.Contains(@"\") || this.ShortcutName.Contains(@"\"))
				{
					Application.MessageBox.ShowError(@"「\」は使用できません。", "ライブラリ");
					e.Cancel = true;
				}
				else if(this.usingNames.Contains(this.GroupName + "_" + this.ShortcutName))
				{
					Application.MessageBox.ShowError("既に同名のアイテムがあります。", "ライブラリ");
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// アイコンのセット
		/// </summary>
		private void SetImage(Image image, bool icon)
		{
			if(image != null)
			{
				// The box side in device pixels. User images also have their width scaled to
				// device pixels before the comparison, but icon widths are used as they are.
				int boxSize = Application.DpiHelper.ToDevice(32);
				int size = image.Size.Width;
				if(!icon)
				{
					size = Application.DpiHelper.ToDevice(size);
				}
				
				// A larger image gets a box twice the base side at the stored origin. A smaller
				// one gets the base side, offset by half a side so it sits centred in that same
				// area. If ToDevice(32) is 32, a 48-wide image gives 64×64 at the origin, and a
				// 32-wide icon gives 32×32 at origin+16.
				if(size > boxSize)
				{
					this.imagePictureBox.Location = new System.Drawing.Point(this.imagePictureBoxX, this.imagePictureBoxY);
					int boxSize2 = boxSize * 2;
					this.imagePictureBox.Size = new System.Drawing.Size(boxSize2, boxSize2);
				}
				else
				{
					int pos = boxSize / 2;
					this.imagePictureBox.Location = new System.Drawing.Point(this.imagePictureBoxX + pos, this.imagePictureBoxY + pos);
					this.imagePictureBox.Size = new System.Drawing.Size(boxSize, boxSize);
				}

				// A null image leaves the current picture and layout unchanged.
				this.imagePictureBox.Image = image;
			}
		}
		
		/// <summary>
		/// コマンド変更
		/// </summary>
		private void CommandComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int selectIndex = commandComboBox.SelectedIndex;
			// Guards against -1 (no selection) and against an index past the ID list.
			if((selectIndex >= 0) && (selectIndex < commandIDs.Count))
			{
				CommandInfo commandInfo = Application.CommandInfos[commandIDs[selectIndex]];
				if(commandInfo != null)
				{
					this.command = commandInfo.ID;

					// The command ID doubles as its built-in icon key, and any user image is
					// dropped.
					this.imageKey = commandInfo.ID;
					this.userImageKey = null;

					SetImage(Application.Images.GetLargeIcon(this.imageKey), true);

					// Overwrites any name already typed with the command's own name.
					this.nameTextBox.Text = commandInfo.Name;
				}
			}
		}
		
		private void ChangeImageButton_Click(object sender, EventArgs e)
		{
			// Refuses to open the icon chooser when there is no "tempimage0" user image and no
			// built-in key.
			if(this.userImages["tempimage0"] == null && string.IsNullOrEmpty(imageKey))
			{
				Application.MessageBox.Show("レイアウトがない状態で、変更できません",
					"アイコンの変更", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// Restores the last radio choice. When nothing was stored, the default is true only if
			// there is no built-in key.
			bool isDefault = Application.Parameters.GetBoolean("Cmd.ShortcutPanel.SelectCommandIconDialog.DefaultRadioButtonChecked",
				string.IsNullOrEmpty(imageKey));

			SelectCommandIconDialog dialog = new SelectCommandIconDialog();
			dialog.SetImages(this.userImages, isDefault);
			dialog.UserImageKey = this.userImageKey;
			if(Application.ModalDialog.Show(dialog, "Cmd.ShortcutPanel.SelectCommandIconDialog") == DialogResult.OK)
			{
				// The user key is replaced only if the chooser returned one or a built-in key
				// exists to fall back on. With no imageKey and an empty result, the current user
				// key is kept.
				if(!string.IsNullOrEmpty(dialog.UserImageKey) || !string.IsNullOrEmpty(imageKey))
				{
					this.userImageKey = dialog.UserImageKey;
				}

				if(!string.IsNullOrEmpty(this.userImageKey))
				{
					if(userImages[userImageKey + "_64"] != null)
					{
						SetImage(userImages[userImageKey + "_64"], false);
					}
					else
					{
						SetImage(userImages[userImageKey], false);
					}
				}
				else
				{
					SetImage(Application.Images.GetLargeIcon(this.imageKey), true);
				}
			}

			// Outside the OK branch, so the radio choice is saved even when the chooser is
			// cancelled.
			Application.Parameters.set_Boolean("Cmd.ShortcutPanel.SelectCommandIconDialog.DefaultRadioButtonChecked", dialog.DefaultRadioButtonChecked);
		}

		private void RoomCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			roomTextBoxWithHeadline.Enabled = this.roomCheckBox.Checked;
			roomComboBox.Enabled = this.roomCheckBox.Checked;
		}
	}
}
