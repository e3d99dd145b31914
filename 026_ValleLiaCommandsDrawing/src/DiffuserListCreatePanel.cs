/*
 * A table-settings panel for the diffuser list. It holds a list-type combo box with four fixed
 * entries, a check box that switches the room name between automatic and manual input, and an
 * editable room-name combo box backed by a history of at most ten names. The constructor restores
 * the type, the auto-input flag and the history from the application Parameters. RoomNameSave
 * moves the current name to the front of the history and writes everything back. Each control
 * change is forwarded as its own event so the owning command can react.
 */
namespace ValleLia.Commands.Drawing
{
    using ValleLia.Forms.Controls;
    using System;
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// 制気口リスト作成の表の設定パネル: 一覧表のタイプ (0 から 3、DiffuserListCreateContext と同じ並び)、
    /// 室名と室名の自動入力。タイプと室名の履歴は Parameters に残す。
    /// </summary>
    public class DiffuserListCreatePanel : UserControl, ICommandChildPanel
    {
        private const string KEY = "CmdPanel.Drawing.DiffuserListCreatePanel.";
        /// <summary>室名の履歴の最大数</summary>
        private const int RoomNameHistoryCount = 10;

        private ComboBoxWithHeadline comboBoxWithHeadlineListType;
        private ComboBoxWithHeadline comboBoxWithHeadlineRoomName;
        private System.Windows.Forms.CheckBox checkBoxRoomName;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// History kept in step with the room-name combo box items: entry i here is item i there.
        /// RoomNameSave rebuilds the box from this list.
        /// </summary>
        private ArrayList roomNameItems = new ArrayList();

        public DiffuserListCreatePanel()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "表の設定";

                this.comboBoxWithHeadlineListType.Items.Add("タイプ１");
                this.comboBoxWithHeadlineListType.Items.Add("タイプ２");
                this.comboBoxWithHeadlineListType.Items.Add("タイプ１(ボックスなし)");
                this.comboBoxWithHeadlineListType.Items.Add("タイプ２(ボックスなし)");

                int count = ValleLia.Application.Parameters.GetInt32(KEY + "RoomName.Count", 0);
                // Reads at most RoomNameHistoryCount entries even if the stored count is larger,
                // and skips empty or repeated names. After loading, the list holds between 0 and
                // 10 distinct names.
                for (int i = 0; i < count && i < RoomNameHistoryCount; i++)
                {
                    string name = ValleLia.Application.Parameters.GetString(KEY + "RoomName." + i, "");
                    if (!string.IsNullOrEmpty(name) && !roomNameItems.Contains(name))
                    {
                        roomNameItems.Add(name);
                        this.comboBoxWithHeadlineRoomName.Items.Add(name);
                    }
                }

                int listType = ValleLia.Application.Parameters.GetInt32(KEY + "ListType", 0);
                // A stored type outside 0 to 3, for example 7, falls back to 0 (タイプ１) rather than
                // setting an index the combo box does not have.
                this.ListType = (listType >= 0 && listType < 4) ? listType : 0;
                this.AutoInputOfRoomName = ValleLia.Application.Parameters.GetBoolean(KEY + "AutoInputOfRoomName", true);
                constructed = true;
            }
            finally
            {
                // If anything above throws, the partly built control is disposed here before the
                // exception propagates.
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>一覧表のタイプが変わった</summary>
        public event EventHandler ListTypeChanged;

        /// <summary>室名が変わった</summary>
        public event EventHandler RoomNameChanged;

        /// <summary>室名の自動入力/手入力が変わった</summary>
        public event EventHandler ManualInputChanged;

        /// <summary>
        /// 一覧表のタイプの選択 (選択なしは -1)
        /// </summary>
        public Int32 ListType
        {
            get { return this.comboBoxWithHeadlineListType.SelectedIndex; }
            set { this.comboBoxWithHeadlineListType.SelectedIndex = value; }
        }

        /// <summary>
        /// 室名の指定
        /// </summary>
        public String RoomName
        {
            get { return this.comboBoxWithHeadlineRoomName.Text; }
            set { this.comboBoxWithHeadlineRoomName.Text = value; }
        }

        /// <summary>
        /// 室名の選択リストの選択位置
        /// </summary>
        public Int32 RoomNameIndex
        {
            get { return this.comboBoxWithHeadlineRoomName.SelectedIndex; }
            set { this.comboBoxWithHeadlineRoomName.SelectedIndex = value; }
        }

        /// <summary>
        /// 室名の選択リスト (履歴、新しい順)
        /// </summary>
        public ArrayList RoomNameItems
        {
            get { return roomNameItems; }
        }

        /// <summary>
        /// 室名の自動入力の有無 (チェックボックスは手入力の指定なので逆になる)
        /// </summary>
        public Boolean AutoInputOfRoomName
        {
            get { return !this.checkBoxRoomName.Checked; }
            set { this.checkBoxRoomName.Checked = !value; }
        }

        /// <summary>
        /// いまの室名を履歴の先頭に残し、タイプと自動入力の指定とともに Parameters に書く
        /// </summary>
        public void RoomNameSave()
        {
            // Example: with history [B, A, C] and current name A, A is removed and reinserted
            // first, giving [A, B, C]. An eleventh distinct name pushes the oldest entry off the
            // end.
            string name = this.RoomName;
            if (!string.IsNullOrEmpty(name))
            {
                roomNameItems.Remove(name);
                roomNameItems.Insert(0, name);
                while (roomNameItems.Count > RoomNameHistoryCount)
                {
                    roomNameItems.RemoveAt(roomNameItems.Count - 1);
                }
                // The box items are rebuilt from the history, and the name is reassigned
                // afterwards so the edit text still shows it.
                this.comboBoxWithHeadlineRoomName.Items.Clear();
                for (int i = 0; i < roomNameItems.Count; i++)
                {
                    this.comboBoxWithHeadlineRoomName.Items.Add(roomNameItems[i]);
                }
                this.RoomName = name;
            }

            // These writes run even when the name is empty, so the type and the auto-input flag
            // are stored on every call. The count key tells the constructor how many RoomName.i
            // keys to read back.
            ValleLia.Application.Parameters.set_Int32(KEY + "RoomName.Count", roomNameItems.Count);
            for (int i = 0; i < roomNameItems.Count; i++)
            {
                ValleLia.Application.Parameters.set_String(KEY + "RoomName." + i, (string)roomNameItems[i]);
            }
            ValleLia.Application.Parameters.set_Int32(KEY + "ListType", this.ListType);
            ValleLia.Application.Parameters.set_Boolean(KEY + "AutoInputOfRoomName", this.AutoInputOfRoomName);
            GC.KeepAlive(this);
        }

        public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }

        private void InitializeComponent()
        {
            this.comboBoxWithHeadlineListType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineRoomName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxRoomName = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlineListType
            // 
            this.comboBoxWithHeadlineListType.LabelText = "タイプ";
            this.comboBoxWithHeadlineListType.Location = new System.Drawing.Point(4, 4);
            this.comboBoxWithHeadlineListType.Name = "comboBoxWithHeadlineListType";
            this.comboBoxWithHeadlineListType.Size = new System.Drawing.Size(200, 22);
            this.comboBoxWithHeadlineListType.Style = ValleLia.Forms.Controls.ValueBoxStyle.ListTextCommand;
            this.comboBoxWithHeadlineListType.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineListType_SelectedIndexChanged);
            // 
            // checkBoxRoomName
            // 
            this.checkBoxRoomName.AutoSize = true;
            this.checkBoxRoomName.Location = new System.Drawing.Point(4, 32);
            this.checkBoxRoomName.Name = "checkBoxRoomName";
            this.checkBoxRoomName.Text = "室名を指定";
            this.checkBoxRoomName.CheckedChanged += new System.EventHandler(this.checkBoxRoomName_CheckedChanged);
            // 
            // comboBoxWithHeadlineRoomName
            // 
            this.comboBoxWithHeadlineRoomName.LabelText = "室名";
            this.comboBoxWithHeadlineRoomName.Location = new System.Drawing.Point(4, 56);
            this.comboBoxWithHeadlineRoomName.Name = "comboBoxWithHeadlineRoomName";
            this.comboBoxWithHeadlineRoomName.Size = new System.Drawing.Size(200, 22);
            this.comboBoxWithHeadlineRoomName.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditTextList;
            this.comboBoxWithHeadlineRoomName.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineRoomName_TextChanged);
            // 
            // DiffuserListCreatePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.comboBoxWithHeadlineRoomName);
            this.Controls.Add(this.checkBoxRoomName);
            this.Controls.Add(this.comboBoxWithHeadlineListType);
            this.Name = "DiffuserListCreatePanel";
            this.Size = new System.Drawing.Size(210, 84);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void comboBoxWithHeadlineListType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Raised whenever SelectedIndex changes, including when ListType is set from code.
            ListTypeChanged?.Invoke(this, e);
        }

        private void comboBoxWithHeadlineRoomName_TextChanged(object sender, EventArgs e)
        {
            RoomNameChanged?.Invoke(this, e);
        }

        /// <summary>
        /// 自動入力のあいだは室名を入力できない
        /// </summary>
        private void checkBoxRoomName_CheckedChanged(object sender, EventArgs e)
        {
            // The enabled state is updated before the event is raised, so handlers already see it.
            this.comboBoxWithHeadlineRoomName.Enabled = !this.AutoInputOfRoomName;
            ManualInputChanged?.Invoke(this, e);
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
