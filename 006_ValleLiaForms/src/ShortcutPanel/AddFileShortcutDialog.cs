/*
 * Shows a dialog for registering a file shortcut, where the user names it, chooses a sheet and
 * group, and picks an icon. Initialize must run before the dialog is shown or UserImageKey is set,
 * because it stores the sheet list and user image collection that the combo boxes and image
 * lookups read. Sheets created with the add-sheet button are held only as names in newSheets and
 * listed after the existing sheets. When OK closes the form, the name, group and duplicates are
 * checked, and the room settings are saved to Parameters for the next Initialize to restore.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Forms.ShortcutPanel
{
    /// <summary>
    /// ファイル用ショートカットダイアログクラスです。
    /// </summary>
    public partial class AddFileShortcutDialog : Form
    {
        /// <summary>
        /// Icons chosen by the user; each key is tried first with a "_64" suffix and then as given.
        /// </summary>
        private ImageCollection userImages;
        private string command;
        /// <summary>
        /// Key into Application.LargeImages; shown whenever no user image key is set.
        /// </summary>
        private string imageKey;
        private string userImageKey;
        private StringCollection commandIDs;
        /// <summary>
        /// Existing sheets; they fill the first sheets.Count entries of the sheet combo box.
        /// </summary>
        private ShortcutSheetInfos sheets;
        /// <summary>
        /// Sheet names added in this dialog; each is listed after the existing sheets, so combo
        /// index i &gt;= sheets.Count means newSheets[i - sheets.Count].
        /// </summary>
        private System.Collections.Generic.List<string> newSheets;

        /// <summary>
        /// Designer position of the picture box, kept so SetImage can move it back after showing a
        /// smaller image.
        /// </summary>
        private int imagePictureBoxX;

        private int imagePictureBoxY;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public AddFileShortcutDialog()
        {
            // If building the form fails, it is disposed before the exception is rethrown, so its
            // controls do not outlive the failed constructor.
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.newSheets = new System.Collections.Generic.List<string>();

                // Captured before any SetImage call has moved the picture box.
                imagePictureBoxX = this.imagePictureBox.Location.X;
                imagePictureBoxY = this.imagePictureBox.Location.Y;

            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        public string Command
        {
            get
            {
                return command;
            }
        }

        public string ShortcutName
        {
            get
            {
                return nameTextBox.Text;
            }
            set
            {
                nameTextBox.Text = value;
            }
        }

        public string GroupName
        {
            get
            {
                return groupComboBox.Text;
            }
            set
            {
                groupComboBox.Text = value;
            }
        }


        public string ImageKey
        {
            get
            {
                return imageKey;
            }
            set
            {
                imageKey = value;

                // Setting the key also shows the matching large image at once.
                SetImage(ValleLia.Application.LargeImages[value]);
            }
        }

        /// <summary>
        /// Prefers the "_64" variant: key "abc" tries userImages["abc_64"], then userImages["abc"];
        /// an empty key falls back to the large image for imageKey. Needs userImages from
        /// Initialize.
        /// </summary>
        public string UserImageKey
        {
            get
            {
                return userImageKey;
            }
            set
            {
                userImageKey = value;

                if (!string.IsNullOrEmpty(value))
                {
                    if (this.userImages[userImageKey + "_64"] != null)
                    {
                        SetImage(this.userImages[userImageKey + "_64"]);
                    }
                    else
                    {
                        SetImage(this.userImages[userImageKey]);
                    }
                }
                else
                {
                    SetImage(ValleLia.Application.LargeImages[this.imageKey]);
                }
            }
        }

        public bool IsRoomData
        {
            get
            {
                return this.roomCheckBox.Checked;
            }
        }

        /// <summary>
        /// True when the first of the two resource-loaded room items is selected.
        /// </summary>
        public bool IsCeiling
        {
            get
            {
                return roomComboBox.SelectedIndex == 0;
            }
        }

        public double OffsetHeight
        {
            get
            {
                return roomTextBoxWithHeadline.ValueDouble;
            }
        }

        /// <summary>
        /// Below sheets.Count this is an existing sheet; above it, an entry of NewSheets.
        /// </summary>
        public int SheetIndex
        {
            get
            {
                return this.comboBoxWithHeadlineSheet.SelectedIndex;
            }
        }

        public System.Collections.Generic.List<string> NewSheets
        {
            get
            {
                return this.newSheets;
            }
        }

        /// <summary>
        /// Fills the sheet list, selects the requested sheet, restores the room settings saved by
        /// the last OK close (defaults false, 0.0 and index 1), and sets up the room group for the
        /// given command.
        /// </summary>
        public void Initialize(ShortcutSheetInfos sheets, ImageCollection userImages, int currentSheetIndex, string command, bool isPaperEntity)
        {
            this.userImages = userImages;
            this.sheets = sheets;

            SetSheetComboBox();

            // An index outside the list falls back to the first sheet. Either assignment raises
            // SelectedIndexChanged, which loads that sheet's groups.
            if (currentSheetIndex >= 0 && currentSheetIndex < this.comboBoxWithHeadlineSheet.Items.Count)
            {
                this.comboBoxWithHeadlineSheet.SelectedIndex = currentSheetIndex;
            }
            else
            {
                this.comboBoxWithHeadlineSheet.SelectedIndex = 0;
            }

            const string roomCheckKey = @"Cmd.ShortcutPanel.AddFileShortcutDialog.RoomCheckBox";
            // Restored before the command check below, so the enabled states set there follow the
            // saved value.
            this.roomCheckBox.Checked = Parameters.GetBoolean(roomCheckKey, false);

            const string roomTextKey = @"Cmd.ShortcutPanel.AddFileShortcutDialog.RoomTextBox";
            this.roomTextBoxWithHeadline.ValueDouble = Parameters.GetDouble(roomTextKey, 0.0);

            const string roomKey = @"Cmd.ShortcutPanel.AddFileShortcutDialog.RoomComboBox";
            this.roomComboBox.SelectedIndex = Parameters.GetInt32(roomKey, 1);

            // The room group is shown only for this command. For a paper entity its three controls
            // are all disabled.
            if (command == "Cmd.Common.Paste.LoadToLibrary")
            {
                if (isPaperEntity)
                {
                    this.roomCheckBox.Enabled = false;
                    this.roomComboBox.Enabled = false;
                    this.roomTextBoxWithHeadline.Enabled = false;
                }
                else
                {
                    // Setting Checked raises CheckedChanged only when the value changes, so the
                    // enabled states are synced here explicitly.
                    this.roomComboBox.Enabled = this.roomCheckBox.Checked;
                    this.roomTextBoxWithHeadline.Enabled = this.roomCheckBox.Checked;
                }
            }
            else
            {
                this.groupBox1.Visible = false;
            }

        }

        /// <summary>
        /// Images wider than 32 get a 64x64 box at the original position. Smaller ones get a 32x32
        /// box moved 16 pixels right and down, which centres them in the same area; an origin of
        /// (10,10) becomes (26,26).
        /// </summary>
        private void SetImage(System.Drawing.Image image)
        {
            if (image.Size.Width > 32)
            {
                this.imagePictureBox.Location = new System.Drawing.Point(imagePictureBoxX, imagePictureBoxY);
                this.imagePictureBox.Size = new System.Drawing.Size(64, 64);
            }
            else
            {
                this.imagePictureBox.Location = new System.Drawing.Point(imagePictureBoxX + 16, imagePictureBoxY + 16);
                this.imagePictureBox.Size = new System.Drawing.Size(32, 32);
            }
            this.imagePictureBox.Image = image;
        }

        private void ChangeImageButton_Click(object sender, EventArgs e)
        {
            SelectCommandIconDialog dialog = new SelectCommandIconDialog();
            dialog.SetImages(this.userImages, true);
            dialog.UserImageKey = userImageKey;

            // On OK, if both the picked key and imageKey are empty, the previous user key is kept
            // so there is still an image to show. The display logic below matches the UserImageKey
            // setter.
            if (ModalDialog.Show(dialog, "Cmd.ShortcutPanel.SelectCommandIconDialog") == DialogResult.OK)
            {
                if(string.IsNullOrEmpty(dialog.UserImageKey) && string.IsNullOrEmpty(this.imageKey))
                {
                    dialog.UserImageKey = userImageKey;
                }
                this.userImageKey = dialog.UserImageKey;

                if (!string.IsNullOrEmpty(userImageKey))
                {
                    if (this.userImages[userImageKey + "_64"] != null)
                    {
                        SetImage(this.userImages[userImageKey + "_64"]);
                    }
                    else
                    {
                        SetImage(this.userImages[userImageKey]);
                    }
                }
                else
                {
                    SetImage(ValleLia.Application.LargeImages[this.imageKey]);
                }
            }
        }

        private void comboBoxWithHeadlineSheet_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Group choices always follow the selected sheet. Only ShortcutSheetInfo items supply
        /// group names; a newly added sheet is a plain string, so its group list stays empty.
        /// </summary>
        private void comboBoxWithHeadlineSheet_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.groupComboBox.Items.Clear();
            this.groupComboBox.Text = "";

            if (this.comboBoxWithHeadlineSheet.SelectedIndex >= 0)
            {
                if (this.comboBoxWithHeadlineSheet.Items[this.comboBoxWithHeadlineSheet.SelectedIndex] is ShortcutSheetInfo sheet)
                {
                    foreach (string groupName in sheet.GroupNames)
                    {
                        this.groupComboBox.Items.Add(groupName);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a sheet name and rejects it if it matches an existing sheet or a name already
        /// added here. Otherwise the name is appended, the list is rebuilt, and the new sheet is
        /// selected.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            AddSheetDialog dialog = new AddSheetDialog();

            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                if (this.sheets != null)
                {
                    foreach (ShortcutSheetInfo sheet in this.sheets)
                    {
                        if (sheet.Name == dialog.SheetName)
                        {
                            ValleLia.Application.MessageBox.ShowError("すでに同名のシートが存在します。");
                            return;
                        }
                    }
                }

                if (!this.newSheets.Contains(dialog.SheetName))
                {
                    this.newSheets.Add(dialog.SheetName);

                    SetSheetComboBox();

                    // New names are listed last, so the last index is the sheet just added.
                    var index = this.comboBoxWithHeadlineSheet.Items.Count - 1;
                    this.comboBoxWithHeadlineSheet.SelectedIndex = index;
                }
                else
                {
                    ValleLia.Application.MessageBox.ShowError("すでに同名のシートが存在します。");
                }
            }
        }

        /// <summary>
        /// Clearing the items resets the selection, so every caller sets SelectedIndex afterwards.
        /// </summary>
        private void SetSheetComboBox()
        {
            this.comboBoxWithHeadlineSheet.Items.Clear();

            foreach (ShortcutSheetInfo sheet in this.sheets)
            {
                this.comboBoxWithHeadlineSheet.Items.Add(sheet);
            }

            if (this.newSheets != null)
            {
                if (this.newSheets.Count > 0)
                {
                    foreach (string sheetName in this.newSheets)
                    {
                        this.comboBoxWithHeadlineSheet.Items.Add(sheetName);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when OK set DialogResult. Setting e.Cancel keeps the dialog open so the user
        /// can correct the input.
        /// </summary>
        private void AddFileShortcutDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            //「OK」ボタンが押されて、ダイアログを閉じようとしたとき
            if (this.DialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.nameTextBox.Text))
                {
                    ValleLia.Application.MessageBox.ShowError("名前が入力されていません。", "ライブラリ");
                    e.Cancel = true;
                }
                else if (this.SheetIndex >= 0)
                {
                    int count = sheets.Count;

                    // The backslash and duplicate checks run only for existing sheets, not for
                    // names in newSheets.
                    if (this.SheetIndex < count)
                    {
                        if (groupComboBox.Text.Contains("\\"))
                        {
                            ValleLia.Application.MessageBox.ShowError("「\\」は使用できません。", "ライブラリ");
                            e.Cancel = true;
                        }
                        else if (nameTextBox.Text.Contains("\\"))
                        {
                            ValleLia.Application.MessageBox.ShowError("「\\」は使用できません。", "ライブラリ");
                            e.Cancel = true;
                        }
                        else
                        {
                            // Zero matches closes without a prompt; one asks whether to overwrite;
                            // more than one refuses and asks for another name.
                            int otherFileCount = this.sheets[this.SheetIndex].Count(this.groupComboBox.Text, this.nameTextBox.Text);

                            if (otherFileCount == 1)
                            {
                                if (ValleLia.Application.MessageBox.ShowInformationYesNo("既に同名のアイテムがあります。上書きしますか？", "確認") == DialogResult.No)
                                {
                                    e.Cancel = true;
                                }
                            }
                            else if (otherFileCount > 1)
                            {
                                ValleLia.Application.MessageBox.ShowWarning("既に同名のアイテムが複数あります。別の名前を指定するか、既存アイテムの名前を変更してから再度行ってください。", "ライブラリ");
                                e.Cancel = true;
                            }
                        }
                    }
                }

                // Saved on every OK close attempt, including ones cancelled above, so the next
                // Initialize restores these values.
                const string roomCheckKey = @"Cmd.ShortcutPanel.AddFileShortcutDialog.RoomCheckBox";
                Parameters.set_Boolean(roomCheckKey, this.roomCheckBox.Checked);

                const string roomTextKey = @"Cmd.ShortcutPanel.AddFileShortcutDialog.RoomTextBox";
                Parameters.set_Double(roomTextKey, this.roomTextBoxWithHeadline.ValueDouble);

                const string roomKey = @"Cmd.ShortcutPanel.AddFileShortcutDialog.RoomComboBox";
                Parameters.set_Int32(roomKey, this.roomComboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// The height and position inputs can be edited only while the room box is checked.
        /// </summary>
        private void RoomCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.roomTextBoxWithHeadline.Enabled = this.roomCheckBox.Checked;
            this.roomComboBox.Enabled = this.roomCheckBox.Checked;
        }
    }
}
