/*
 * Provides a settings panel that mirrors a DiffuserListCreatePanel with three controls: a
 * list-type combo box, a room-name combo box and a checkbox. InitContextPanel copies the panel's
 * current values into the controls and only then stores the panel reference. After that, each
 * control's change event writes its new value straight back to the panel. The checkbox also
 * enables or disables the room-name box, and list-type indices follow the order in which the
 * constructor adds the four type entries.
 */
namespace ValleLia.Commands.Drawing
{
    using static ValleLia.Application;
    using Forms.Controls;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Runtime.ExceptionServices;
    using System.Windows.Forms;

    public class DiffuserListCreateContext : UserControl, ICommandChildPanel
    {
        #region Fields (5)

        private ComboBoxWithHeadline comboBoxWithHeadlineListType;
        private ComboBoxWithHeadline comboBoxWithHeadlineRoomName;
        private ValleLia.Forms.Controls.CheckBox checkBoxRoomName;
        /// <summary>
        /// Assigned only at the end of InitContextPanel; while it is null, the change handlers send
        /// nothing back.
        /// </summary>
        private DiffuserListCreatePanel panelDiffuserListCreate;
        private System.ComponentModel.Container components;

        #endregion Fields

        #region Constructors (1)

        public DiffuserListCreateContext()
        {
            // Tracks whether setup finished; if InitializeComponent, font setup or filling the
            // type list throws, the finally block disposes the partly built control and the
            // exception still reaches the caller.
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.Text = "表の設定";

                String type1String = "タイプ１";
                // Entries are added in a fixed order, so ListType 0 is the first type, 1 the
                // second, and 2 and 3 are the no-box variants of those two.
                this.comboBoxWithHeadlineListType.Items.Add(type1String);

                String type2String = "タイプ２";
                this.comboBoxWithHeadlineListType.Items.Add(type2String);

                String type3String = "タイプ１(ボックスなし)";
                this.comboBoxWithHeadlineListType.Items.Add(type3String);

                String type4String = "タイプ２(ボックスなし)";
                this.comboBoxWithHeadlineListType.Items.Add(type4String);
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

        #endregion Constructors

        #region Properties (4)

        /// <summary>
        /// 一覧表のタイプの選択
        /// </summary>
        public Int32 ListType
        {
            // Exposes the position in the type list rather than its text, so callers work with the
            // 0-3 numbering fixed by the constructor.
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
        /// 室名の自動入力の有無
        /// </summary>
        public Boolean AutoInputOfRoomName
        {
            // Inverted: a checked box means automatic input is off, so Checked = true reads as
            // false, and setting true clears the box.
            get { return !this.checkBoxRoomName.Checked; }
            set { this.checkBoxRoomName.Checked = !value; }
        }

        #endregion Properties

        #region Methods (9)

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean disposing)
        {
            try
            {
                // Owned components are released only on explicit disposal; base.Dispose sits in
                // finally so it still runs if that call throws.
                if (disposing)
                {
                    if (!(this.components == null))
                    {
                        this.components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

#pragma warning disable IDE1006
        /// <summary>
        /// Does nothing here; being virtual, a derived class can override it.
        /// </summary>
        public virtual void AcquireParameters()
#pragma warning restore IDE1006
        {
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserListCreateContext));
            this.comboBoxWithHeadlineListType = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineRoomName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxRoomName = new ValleLia.Forms.Controls.CheckBox();
            this.SuspendLayout();
            // 
            // comboBoxWithHeadlineListType
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineListType, "comboBoxWithHeadlineListType");
            this.comboBoxWithHeadlineListType.Name = "comboBoxWithHeadlineListType";
            this.comboBoxWithHeadlineListType.Style = ValleLia.Forms.Controls.ValueBoxStyle.ListTextCommand;
            this.comboBoxWithHeadlineListType.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineListType_SelectedIndexChanged);
            // 
            // comboBoxWithHeadlineRoomName
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRoomName, "comboBoxWithHeadlineRoomName");
            this.comboBoxWithHeadlineRoomName.Name = "comboBoxWithHeadlineRoomName";
            this.comboBoxWithHeadlineRoomName.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditTextList;
            this.comboBoxWithHeadlineRoomName.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineRoomName_TextChanged);
            this.comboBoxWithHeadlineRoomName.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineRoomName_SelectedIndexChanged);
            // 
            // checkBoxRoomName
            // 
            resources.ApplyResources(this.checkBoxRoomName, "checkBoxRoomName");
            this.checkBoxRoomName.Name = "checkBoxRoomName";
            this.checkBoxRoomName.CheckedChanged += new System.EventHandler(this.CheckBoxRoomName_CehckedChanged);
            // 
            // DiffuserListCreateContext
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxRoomName);
            this.Controls.Add(this.comboBoxWithHeadlineRoomName);
            this.Controls.Add(this.comboBoxWithHeadlineListType);
            this.Name = "DiffuserListCreateContext";
            this.ResumeLayout(false);
        }

#pragma warning disable IDE1006
        /// <summary>
        /// Does nothing here; being virtual, a derived class can override it.
        /// </summary>
        public virtual void UpdateParameters()
#pragma warning restore IDE1006
        {
        }

        /// <summary>
        /// パネルで選択された配置機器のタイプから、指示を取得してコンテキストパネルの表示を構成する。
        /// </summary>
        /// <param name="panel">アクセスしたパネル</param>
        public void InitContextPanel(DiffuserListCreatePanel panel)
        {
            int i;

            // Values are pushed into the controls before the panel is stored at the end, so the
            // change events these setters raise find no panel and do not echo the same values
            // back.
            this.ListType = panel.ListType;
            ArrayList rooms = panel.RoomNameItems;
            // Room names are appended to the existing items, and this must happen before
            // RoomNameIndex is applied, or the index has no item to select.
            for (i = 0; i < rooms.Count; i++)
                this.comboBoxWithHeadlineRoomName.Items.Add(rooms[i]);
            this.RoomNameIndex = panel.RoomNameIndex;
            // Applied after the index so that a typed room name replaces the text of the selected
            // item.
            this.RoomName = panel.RoomName;
            this.AutoInputOfRoomName = panel.AutoInputOfRoomName;

            this.panelDiffuserListCreate = panel; // コールバック用の保存
        }

        /// <summary>
        /// 一覧表のタイプの選択が変化したとき、親パネルに指示が伝えられる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxWithHeadlineListType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.panelDiffuserListCreate != null)
            {
                // Forwards the raw index, so the panel receives the same 0-3 numbering as the
                // constructor's list order.
                this.panelDiffuserListCreate.ListType = this.ListType;
            }
        }

        /// <summary>
        /// 室名の選択リストから選択された値が変化したとき、親パネルに指示が伝えられる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxWithHeadlineRoomName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.panelDiffuserListCreate != null)
            {
                this.panelDiffuserListCreate.RoomNameIndex = this.RoomNameIndex;
            }
        }

        /// <summary>
        /// 室名のテキストが変化したとき、親パネルに指示が伝えられる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxWithHeadlineRoomName_TextChanged(object sender, EventArgs e)
        {
            if (this.panelDiffuserListCreate != null)
            {
                // Forwards whatever text the box shows, including text that matches no list item.
                this.panelDiffuserListCreate.RoomName = this.RoomName;
            }
        }

        /// <summary>
        /// 室名の自動入力チェックボックスがクリックされたとき、室名の入力を抑止して、
        /// 親パネルに指示が伝えられる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxRoomName_CehckedChanged(object sender, EventArgs e)
        {
            // Automatic input (box unchecked) disables the room-name box so it cannot be edited,
            // and manual input (box checked) enables it again.
            if (this.AutoInputOfRoomName)
            {
                this.comboBoxWithHeadlineRoomName.Enabled = false;
            }
            else
            {
                this.comboBoxWithHeadlineRoomName.Enabled = true;
            }

            if (this.panelDiffuserListCreate != null)
            {
                // Sent after the enabled state is updated, and only once InitContextPanel has
                // stored a panel.
                this.panelDiffuserListCreate.AutoInputOfRoomName = this.AutoInputOfRoomName;
            }
        }

        #endregion Methods
    }
}
