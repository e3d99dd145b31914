/*
 * Lets the user edit the parts code of one selected MachineNumberLinked entity through two linked
 * editors: a floating TextBoxPanel placed over the entity in the drawing, and a command panel with
 * a text box and a history drop-down. OnInitialize builds both editors. When the selection settles
 * on one entity, its PartsCode is loaded and the floating box is shown. After that, text and caret
 * are mirrored between the editors, with skipEvent flags so a mirrored update does not echo back.
 * Edits in the command panel replace pending entity updates with entities from EchoPartsCode, and
 * Enter commits them. Up to 20 history entries, each with a Keep pin, persist through Parameters.
 */
namespace ValleLia.Commands.Facility
{
    using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using Container = System.ComponentModel.Container;
    using PointF = ValleLia.Math.PointF;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

    /// <summary>
    /// Command-side editor panel. Changes in its TextLinkBox are forwarded as TextLinkBoxChanged
    /// and SelectionChanged unless skipEvent is set, and the drop-down button offers recent texts.
    /// </summary>
    public class MachineNumberLinkedEditPanel : UserControl, ICommandChildPanel
    {
        // 必要なデザイナ変数です。
        private TextLinkBox richTextBoxString;
        private FlatButton flatButtonHistory;
        private Container components = null;
        /// <summary>
        /// One history entry. Keep marks a pinned entry, which the trimming loops in AddHistory and
        /// UpdateParameters pass over when choosing what to drop.
        /// </summary>
        public class TextHistory
        {
            public string Text;
            public bool Keep;
            public TextHistory(string text, bool keep)
            {
                this.Text = text;
                this.Keep = keep;
            }
            public TextHistory()
            {
            }
        }
        /// <summary>
        /// True only while SetTextWithoutEvent or SetSelectionWithoutEvent runs, so the text box
        /// handlers do not forward those programmatic changes to the command.
        /// </summary>
        private bool skipEvent;
        /// <summary>
        /// Newest entry first: AddHistory inserts at index 0 and moves a repeated text to the
        /// front.
        /// </summary>
        private List<TextHistory> histories;

        public MachineNumberLinkedEditPanel()
        {
            // この呼び出しはデザイナ用です。
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.histories = new List<TextHistory>();
            this.Text = "内容";
            ValleLia.Application.ToolTip.Set(this.flatButtonHistory, "TextCreatePanelTextBox.flatButtonHistory", 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Container container = this.components;
                if (container != null)
                {
                    container.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.flatButtonHistory = new ValleLia.Forms.Controls.FlatButton();
            this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
            this.SuspendLayout();
            //
            // flatButtonHistory
            //
            this.flatButtonHistory.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Right))));
            this.flatButtonHistory.DropDownButton = true;
            this.flatButtonHistory.FlatStyle = false;
            this.flatButtonHistory.Location = new System.Drawing.Point(215, 0);
            this.flatButtonHistory.Name = "flatButtonHistory";
            this.flatButtonHistory.ShowText = false;
            this.flatButtonHistory.Size = new Size(20, 66);
            this.flatButtonHistory.TabIndex = 1;
            this.flatButtonHistory.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonHistory.Click += new System.EventHandler(this.FlatButtonHistory_Click);
            //
            // richTextBoxString
            //
            this.richTextBoxString.AddBrace = false;
            this.richTextBoxString.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.richTextBoxString.DetectUrls = false;
            this.richTextBoxString.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxString.Name = "richTextBoxString";
            this.richTextBoxString.NotLink = false;
            this.richTextBoxString.Size = new Size(215, 66);
            this.richTextBoxString.StringFormat = "";
            this.richTextBoxString.TabIndex = 0;
            this.richTextBoxString.Text = "";
            this.richTextBoxString.WordWrap = false;
            this.richTextBoxString.SelectionChanged += new System.EventHandler(this.RichTextBoxString_SelectionChanged);
            this.richTextBoxString.TextChanged += new System.EventHandler(this.RichTextBoxString_TextChanged);
            //
            // MachineNumberLinkedEditPanel
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.richTextBoxString);
            this.Controls.Add(this.flatButtonHistory);
            this.Name = "MachineNumberLinkedEditPanel";
            this.Size = new Size(236, 66);
            this.ResumeLayout(false);

        }
        #endregion

        public event System.EventHandler TextLinkBoxChanged;
        public event System.EventHandler SelectionChanged;

        public string StringFormat
        {
            get
            {
                return this.richTextBoxString.StringFormat;
            }
            set
            {
                this.richTextBoxString.StringFormat = value;
            }
        }
        public int EditSelectionStart
        {
            get
            {
                return this.richTextBoxString.SelectionStart;
            }
            set
            {
                this.richTextBoxString.SelectionStart = value;
                // ScrollToCaret below scrolls only if the text box has focus.
                this.ScrollToCaret();
            }
        }

        public ImeMode ImeMode
        {
            get
            {
                return this.richTextBoxString.ImeMode;
            }
            set
            {
                this.richTextBoxString.ImeMode = value;
            }
        }

        /// <summary>
        /// Reads saved slots 0 to 19 in order and appends them to the list. The first slot with no
        /// text ends loading, so an entry after a gap is never read. The IME mode key is shared
        /// with the TextCreatePanelTextBox settings.
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.ImeMode = Settings.GetEnum<ImeMode>("CmdPanel.General.TextCreatePanelTextBox.ImeMode",
                this.ImeMode);
            for (int i = 0; i < 20; i++)
            {
                string s = Parameters.GetString("CmdPanel.Facility.MachineNumberLinkedEditPanel.HistoryText" + i.ToString(), null);
                bool b = Parameters.GetBoolean("CmdPanel.Facility.MachineNumberLinkedEditPanel.HistoryKeep" + i.ToString(), false);
                if (s == null)
                    break;
                this.histories.Add(new TextHistory(s, b));
            }
        }

        public virtual void UpdateParameters()
        {
            Settings.SetValue<ImeMode>("CmdPanel.General.TextCreatePanelTextBox.ImeMode",
                this.ImeMode);

            // Cuts the list to 20 entries, removing the last unpinned entry first. Example: 22
            // entries with indexes 20 and 21 pinned removes index 19, then index 18. If every
            // entry from index 1 on is pinned, RemoveRange drops everything past index 19, pinned
            // or not.
            while (this.histories.Count > 20)
            {
                int i = this.histories.Count - 1;
                while (i > 0 && this.histories[i].Keep)
                    i--;
                if (i > 0)
                    this.histories.RemoveAt(i);
                else
                    this.histories.RemoveRange(20, this.histories.Count - 20);
            }

            // Writes entries to the numbered keys. The break caps the writes at 20 slots, matching
            // the 20 that AcquireParameters reads.
            for (int j = 0; j < this.histories.Count; j++)
            {
                string s = this.histories[j].Text;
                Parameters.set_String("CmdPanel.Facility.MachineNumberLinkedEditPanel.HistoryText" + j.ToString(), s);
                bool b = this.histories[j].Keep;
                Parameters.set_Boolean("CmdPanel.Facility.MachineNumberLinkedEditPanel.HistoryKeep" + j.ToString(), b);
                if (j + 1 >= 20)
                    break;
            }
        }

        // ProcessCmdKeyをオーバーライド
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            // Only keys aimed at the inner text box are intercepted; any other message goes
            // straight to the base handler.
            IntPtr handle = this.richTextBoxString.Handle;
            if (msg.HWnd == handle)
            {
                // Enter is not typed into the box. Focus returns to the drawing panel and the
                // Enter operation is issued, which completes the command.
                if (keyData == Keys.Return)
                {
                    ValleLia.Application.MainForm.FocusToActiveDrawingPanel(false);
                    ValleLia.Application.MainForm.OnCommand("Cmd.Operation.Enter");
                    return true;
                }
                // By the Keys enum values, these combinations equal Return with Control or with
                // Alt. They are swallowed by returning true, so they neither insert a line nor
                // reach the base handler.
                if (!(keyData == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Control)))
                {
                    Keys keys = keyData;
                    if (!(keys == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Alt)))
                    {
                        return base.ProcessCmdKey(ref msg, keyData);
                    }
                }
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        protected override void OnLoad(EventArgs e)
        {
            // 初期選択
            this.richTextBoxString.SelectionStart = this.richTextBoxString.TextLength;
            // Selects the whole text on load, so typing replaces the initial content.
            this.richTextBoxString.SelectAll();
        }

        /// <summary>
        /// The text is set through StringFormat while skipEvent is true, so no TextLinkBoxChanged
        /// reaches the command and no regeneration is triggered.
        /// </summary>
        public void SetTextWithoutEvent(string text)
        {
            this.skipEvent = true;
            this.StringFormat = text;
            this.skipEvent = false;
        }
        /// <summary>
        /// The EditSelectionStart setter also calls ScrollToCaret. skipEvent keeps the caret move
        /// from raising SelectionChanged to the command.
        /// </summary>
        public void SetSelectionWithoutEvent(int value)
        {
            this.skipEvent = true;
            this.EditSelectionStart = value;
            this.skipEvent = false;
        }

        public void SetFocus()
        {
            this.richTextBoxString.Focus();
        }
        /// <summary>
        /// Records the current text at the front of the history. Empty text is ignored. If the list
        /// already has 20 or more entries and all are pinned, an error is shown and nothing
        /// changes, even when the text is already listed.
        /// </summary>
        public void AddHistory()
        {
            // 履歴に残す
            string text = this.richTextBoxString.Text;
            if (String.IsNullOrEmpty(text))
                return;

            if (this.histories.Count > 19)
            {
                int n = 0;
                for (int hi2 = 0; hi2 < this.histories.Count; hi2++)
                {
                    if (this.histories[hi2].Keep)
                    {
                        n++;
                    }
                }
                if (n >= this.histories.Count)
                {
                    ValleLia.Application.Message.Error("履歴に空きがありません。これ以上履歴に追加できません。");
                    return;
                }
            }

            // A duplicate is moved to the front as the same object, so it keeps its Keep flag. If
            // it is already first, nothing happens.
            for (int i = 0; i < this.histories.Count; i++)
            {
                if (this.histories[i].Text == text)
                {
                    if (i == 0)
                        return;
                    TextHistory h = this.histories[i];
                    this.histories.RemoveAt(i);
                    this.histories.Insert(0, h);
                    return;
                }
            }

            if(this.histories.Count == 0)
                this.histories.Add(new TextHistory(text, false));
            else
                this.histories.Insert(0, new TextHistory(text, false));

            // Trims from the end, skipping pinned entries. Example: 20 entries with only the last
            // pinned; after the insert there are 21, index 20 is pinned, so index 19 is removed.
            // If all are pinned, the loop stops and the list stays over 20.
            while (this.histories.Count > 20)
            {
                int i = this.histories.Count - 1;
                while (i >= 0 && this.histories[i].Keep)
                    i--;
                if (i < 0)
                    break;
                this.histories.RemoveAt(i);
            }
        }

        public void ScrollToCaret()
        {
            // Exceptions from scrolling are swallowed, so a failed scroll never interrupts
            // editing.
            try
            {
                if (this.richTextBoxString.Focused)
                    this.richTextBoxString.ScrollToCaret();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Callback from the history drop-down. A non-empty text replaces the editor content. The
        /// checks are applied to histories by index, which relies on FlatButtonHistory_Click having
        /// added items in list order; extra checks or extra entries are ignored.
        /// </summary>
        public void DropDownClosed(string text, List<bool> checkes)
        {
            if (!String.IsNullOrEmpty(text))
                this.StringFormat = text;
            for (int i = 0; i < this.histories.Count && i < checkes.Count; i++)
            {
                this.histories[i].Keep = checkes[i];
            }
            // Raised whether or not the text changed, so the command regenerates even after only
            // pins were toggled.
            this.TextLinkBoxChanged?.Invoke(this, EventArgs.Empty);
        }
        private void FlatButtonHistory_Click(object sender, EventArgs e)
        {
            DropDownFormPinList list = new DropDownFormPinList();
            list.StartPosition = FormStartPosition.Manual;
            System.Drawing.Point p = this.richTextBoxString.Location;
            // Converts the text box's top-left corner to screen coordinates and moves it down by
            // the box height, so the list opens just below the text box.
            p = this.PointToScreen(p);
            p.Y += this.richTextBoxString.Size.Height;
            list.Location = p;
            list.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownClosed);
            foreach (TextHistory hi in this.histories)
            {
                list.AddItem(hi.Text, hi.Keep);
            }
            list.Show(ValleLia.Application.MainForm);
        }
        private void RichTextBoxString_SelectionChanged(object sender,
            System.EventArgs e)
        {
            // Programmatic caret moves made through SetSelectionWithoutEvent are not forwarded.
            if (this.skipEvent)
                return;
            this.SelectionChanged?.Invoke(sender, e);
        }

        private void RichTextBoxString_TextChanged(object sender,
            System.EventArgs e)
        {
            if (this.skipEvent)
                return;
            // The sender passed on is this panel, not the inner text box, unlike SelectionChanged
            // above.
            this.TextLinkBoxChanged?.Invoke(this, e);
        }

    }

    // コマンドid
    //   Facility/MachineNumberLinkedEdit
    // パス
    //   Facility
    public class MachineNumberLinkedEdit : Command
    {
        // インスタンス変数
        private SelectEntity selectEntity;
        /// <summary>
        /// Floating editor shown over the entity; it is disposed and set to null in OnEnd.
        /// </summary>
        private TextBoxPanel textBoxPanel;
        private MachineNumberLinkedEditPanel panel;
        /// <summary>
        /// Set while this command pushes text or caret into an editor, so the resulting selection
        /// events are ignored instead of being mirrored back.
        /// </summary>
        private bool skipEvent;

        // パブリック コンストラクタ
        public MachineNumberLinkedEdit()
        {
        }

        // パブリック メソッド
        public override bool OnInitialize(string[] cmd,
            string[] args, SelectEntity selectEntity)
        {
            this.ObjectStart = true;
            this.EnterByObjectStart = false;
            // An empty selection makes initialization fail, so the command does not start.
            if (selectEntity.Count == 0)
                return false;
            this.selectEntity = selectEntity;
            this.textBoxPanel = new TextBoxPanel();
            this.textBoxPanel.EditMode = true;
            this.textBoxPanel.CtrlEnter = false;
            this.textBoxPanel.NonAltEnter = true;
            this.textBoxPanel.TextChanged += new TextBoxPanel.TextChangeHandler(this.OnTextBoxPanel_TextChanged);
            this.textBoxPanel.SelectionChanged += new EventHandler(this.OnTextBoxPanel_SelectChanged);
            this.textBoxPanel.TextBoxLostFocus += new EventHandler(this.OnTextBoxPanel_LostFocus);
            NotFocusToDrawingPanel = true;

            this.panel = new MachineNumberLinkedEditPanel();
            panel.TextLinkBoxChanged += OnPanel_TextChanged;
            panel.SelectionChanged += OnPanel_SelectionChanged;
            AddPanel(panel, 20);
            return true;
        }
        public override void OnStart()
        {
            this.SelectItem = this.selectEntity;
            this.OperationMessage = "機器番号を変更します。記号と番号の間は半角ハイフンで区切ります。";
        }
        public override void OnEnd()
        {
            // The floating box is detached from its parent before it is disposed, and focus goes
            // back to the current drawing panel.
            this.RemoveTextBoxPanel();
            if (this.textBoxPanel != null)
                this.textBoxPanel.Dispose();
            this.textBoxPanel = null;
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        public override void OnBack()
        {
            // Discards the preview entities built during editing before ending; ReSelectOnEnd is
            // set just before CommandEnd.
            this.CancelUpdateEntities();
            ReSelectOnEnd = true;
            this.CommandEnd();
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }
        public override void OnEnter()
        {
            // コマンド入力完了
            if (this.selectEntity.Count == 1)
            {
                this.panel.AddHistory();
                DbEntities newEntities;
                MachineNumberLinked f = (MachineNumberLinked)this.selectEntity[0].Entity;
                newEntities = f.EchoPartsCode(this.panel.StringFormat);
                if (newEntities.Count > 0)
                    this.RecreateMachineNumberLinkeds(newEntities, this.panel.StringFormat, f.ID);
                this.FlushUpdateEntities();
            }
            this.CommandEnd();
        }

        // 図形選択する前に呼び出される
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only MachineNumberLinked entities can be picked by this command.
            return entity is MachineNumberLinked;
        }
        // 図形を選択したときに呼び出される
        public override void OnSelectChangedEntity()
        {
            // With exactly one entity, its PartsCode is loaded into the command panel and the
            // floating box is placed over it. Any other count ends the command.
            if (this.selectEntity.Count == 1)
            {
                MachineNumberLinked f = (MachineNumberLinked)this.selectEntity[0].Entity;
                this.panel.StringFormat = f.PartsCode;
                this.ShowTextBoxPanel(this.selectEntity[0]);
                this.SelectItem = null;
            }
            else
            {
                CommandEnd();
            }
        }
        public override void OnCurrentLayoutChanged()
        {
            // If the floating box is showing, a layout change commits the edit as if Enter had
            // been pressed.
            if (this.textBoxPanel != null && this.textBoxPanel.Visible &&
                this.textBoxPanel.Parent != null)
                this.OnEnter();
        }

        static public void OnCommandStatus(SelectEntity selectEntity,
            CommandStatus status)
        {
            // Enabled only when exactly one selected MachineNumberLinked has LinkedExternal false.
            // Example: two such entities, one external, gives n = 1, so the command is enabled.
            // Other entity types are not counted.
            status.Exists = true;
            int n = 0;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                if (selectEntity[i].Entity is MachineNumberLinked f)
                {
                    if (!f.LinkedExternal)
                        n++;
                }
            }
            status.Enabled = (n == 1);
        }

        private bool ShowTextBoxPanel(SelectedEntity ent)
        {
            if (this.textBoxPanel == null)
                return false;
            MachineNumberLinked t = (ent.Entity as MachineNumberLinked);
            if (t == null)
                return false;

            ValleLia.Math.Point pos;
            // A base point in a viewport is converted to paper coordinates before being mapped to
            // the window.
            pos = t.BasePoint;
            Viewport vp = ent.Viewport;
            if (vp != null)
                pos = vp.PointToPaper(pos);
            DrawingPanel panel = ent.DrawingPanel;
            // Falls back to the current drawing panel when the entity's panel is missing or
            // hidden.
            if (panel == null || !panel.Visible)
                panel = this.CurrentDrawingPanel;
            this.textBoxPanel.SetTextBoxTextNoEvent(this.panel.StringFormat);
            // Sized from the text first, so the centering below uses the final width and height.
            this.textBoxPanel.ResizeFromText();

            // 編集ボックスの位置を決める
            System.Drawing.Point pointW = panel.PointToWindow((PointF)pos);
            System.Drawing.Point pointS = panel.PointToScreen(pointW);
            // Centers the box on the point. Example: a 100 by 20 box is shifted by (-50, -10) in
            // screen pixels before conversion to the parent's client coordinates.
            int vertOffset = this.textBoxPanel.Height / -2;
            pointS.Offset(this.textBoxPanel.Width / -2, vertOffset);
            System.Drawing.Point point = panel.Parent.PointToClient(pointS);
            this.textBoxPanel.Location = point;
            panel.Parent.Controls.Add(this.textBoxPanel);
            // Index 0 puts the box in front of the drawing panel in z-order.
            panel.Parent.Controls.SetChildIndex(this.textBoxPanel, 0);
            this.textBoxPanel.ResizeFromText();
            this.textBoxPanel.EditSelectAll();
            this.textBoxPanel.SetFocus();

            return true;
        }

        private void RemoveTextBoxPanel()
        {
            if (this.textBoxPanel != null)
            {
                // Only detaches the box; the object is kept until OnEnd disposes it.
                this.textBoxPanel.Parent = null;
                if (this.CurrentDrawingPanel != null)
                    this.CurrentDrawingPanel.Focus();
            }
        }

        /// <summary>
        /// Text typed in the floating box is copied to the command panel without events, so it does
        /// not regenerate entities by itself. The equality check avoids resetting the caret when
        /// the text is already the same.
        /// </summary>
        private void OnTextBoxPanel_TextChanged(string text)
        {
            if (this.textBoxPanel != null)
            {
                if (this.panel.StringFormat != text)
                {
                    this.panel.SetTextWithoutEvent(text);
                    this.panel.SetSelectionWithoutEvent(this.textBoxPanel.EditSelectionStart);
                }
            }
        }
        private void OnTextBoxPanel_SelectChanged(object sender,
            System.EventArgs e)
        {
            if (this.skipEvent)
                return;
            // The local variable shadows the panel field; this.panel here is the command panel.
            TextBoxPanel panel = this.textBoxPanel;
            if (panel != null)
            {
                this.panel.SetSelectionWithoutEvent(panel.EditSelectionStart);
            }
        }
        /// <summary>
        /// On losing focus, the floating box's caret position is copied to the command panel.
        /// </summary>
        private void OnTextBoxPanel_LostFocus(object sender, System.EventArgs e)
        {
            if (this.textBoxPanel == null)
                return;
            if (!this.textBoxPanel.Visible)
                return;

            if (this.skipEvent)
                return;
            this.skipEvent = true;
            // Uses the EditSelectionStart setter directly, which does raise the panel's
            // SelectionChanged; the command's skipEvent makes OnPanel_SelectionChanged ignore it.
            panel.EditSelectionStart = this.textBoxPanel.EditSelectionStart;

            this.skipEvent = false;
        }

        // 文字列が変化した時
        private void OnPanel_TextChanged(object sender, EventArgs e)
        {
            // Regenerates only while the floating box exists and exactly one entity is selected.
            if (this.textBoxPanel == null || this.selectEntity.Count != 1)
                return;

            this.skipEvent = true;
            // Previous preview updates are cancelled first, so only entities for the latest text
            // stay pending.
            this.CancelUpdateEntities();
            this.textBoxPanel.SetFocus();
            this.textBoxPanel.SetTextBoxTextNoEvent(this.panel.StringFormat);

            // update
            DbEntities newEntities;
            MachineNumberLinked f = (MachineNumberLinked)this.selectEntity[0].Entity;
            newEntities = f.EchoPartsCode(this.panel.StringFormat);
            if (newEntities.Count > 0)
                this.RecreateMachineNumberLinkeds(newEntities, this.panel.StringFormat, f.ID);

            // return
            this.textBoxPanel.SetSelectoinNoEvent(this.panel.EditSelectionStart);
            this.panel.Focus();
            this.skipEvent = false;
        }
        // 選択位置が変化した時
        private void OnPanel_SelectionChanged(object sender,
            System.EventArgs e)
        {
            if (this.skipEvent)
                return;
            if (this.textBoxPanel != null)
            {
                // The caret is mirrored only when the user is not typing in the floating box, so
                // that caret is not moved under the user's keystrokes.
                if (!this.textBoxPanel.IsTextBoxFocused())
                    this.textBoxPanel.SetSelectoinNoEvent(this.panel.EditSelectionStart);
            }
        }
    }
}
