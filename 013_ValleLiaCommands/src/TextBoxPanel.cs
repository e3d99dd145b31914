/*
 * Hosts a single TextLinkBox that fills the panel and sizes the panel to the box's text.
 * ResizeFromText sets the height from the line count, capped at 15 lines. In edit mode it also
 * sets the width from the measured lines and switches scroll bars, saving and restoring the text,
 * selection and scroll position around the switch. Enter and Escape typed in the box become
 * main-form commands, and text and selection changes are re-raised as panel events unless the
 * noEvent flag is set. When editMode is true, text changes do not resize the panel, so callers
 * must call ResizeFromText themselves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
    public class TextBoxPanel : System.Windows.Forms.Panel, IMoveFocusByEnterKey
    {
        private TextLinkBox textBox;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set to true only while SetTextBoxTextNoEvent, SetSelectoinNoEvent or EditSelectAll runs.
        /// It stops TextChanged and SelectionChanged from being re-raised, but resizing still
        /// happens.
        /// </summary>
        private bool noEvent;
        /// <summary>
        /// When false, every text change resizes the panel. When true, resizing happens only on an
        /// explicit ResizeFromText call, and that call then also sets the width and may add a
        /// vertical scroll bar.
        /// </summary>
        private bool editMode = false;
        /// <summary>
        /// When false, ProcessCmdKey swallows Ctrl+Enter typed in the box.
        /// </summary>
        private bool ctrlEnter = true;
        public delegate void TextChangeHandler(string text);
        public event TextChangeHandler TextChanged;

        public TextBoxPanel()
        {
            // Stays false if InitializeComponent or the option and font setup throws, so the
            // finally block disposes the base panel before the exception propagates.
            bool initComponented = false;
            try
            {
                InitializeComponent();
                this.textBox.LanguageOption = System.Windows.Forms.RichTextBoxLanguageOptions.UIFonts;
                this.Font = new System.Drawing.Font(Control.DefaultFont.FontFamily, 14.25F);
                this.ctrlEnter = true;
                initComponented = true;
            }
            finally
            {
                if (!initComponented)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Releases only the designer container, then keeps this instance reachable until the
        /// release is done.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            this.textBox = new TextLinkBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.AddBrace = false;
            this.textBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox.DetectUrls = false;
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Location = new System.Drawing.Point(0, 0);
            this.textBox.Margin = new System.Windows.Forms.Padding(5);
            this.textBox.Name = "textBox";
            this.textBox.NotLink = false;
            this.textBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.textBox.Size = new System.Drawing.Size(155, 27);
            this.textBox.StringFormat = "全角八文字を表示";
            this.textBox.TabIndex = 1;
            this.textBox.Text = "全角八文字を表示";
            this.textBox.WordWrap = false;
            this.textBox.SelectionChanged += new System.EventHandler(this.textBox_SelectionChanged);
            this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBox.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            this.Controls.Add(this.textBox);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(155, 27);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Reads and writes the box's StringFormat, not its Text property. Outside edit mode the
        /// setter resizes the panel at once.
        /// </summary>
        public string TextBoxText
        {
            get
            {
                string result = this.textBox.StringFormat;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                this.textBox.StringFormat = value;
                if (!this.editMode)
                {
                    this.ResizeFromText();
                }
            }
        }

        public bool EditMode
        {
            set { this.editMode = value; }
        }

        /// <summary>
        /// Assigning the current value does nothing. Any other value moves the caret and scrolls to
        /// it, and the scroll happens only while the box has focus.
        /// </summary>
        public int EditSelectionStart
        {
            get
            {
                int result = this.textBox.SelectionStart;
                GC.KeepAlive(this);
                return result;
            }
            set 
            {
                if (this.textBox.SelectionStart == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.textBox.SelectionStart = value;
                this.ScrollToCaret();
            }
        }

        public TextLinkBox TextBox
        {
            get { return this.textBox; }
        }

        public bool CtrlEnter
        {
            get { return this.ctrlEnter; }
            set { this.ctrlEnter = value; }
        }

        public bool NonAltEnter
        {
            get
            {
                bool result = this.TextBox.NonAltEnter;
                GC.KeepAlive(this);
                return result;
            }
            set 
            { 
                this.TextBox.NonAltEnter = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Acts only on key messages aimed at the box's own handle. Reading Handle creates the
        /// window if it does not exist yet.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            IntPtr textbxHwnd = this.textBox.Handle;
            if (msg.HWnd == textbxHwnd)
            {
                const string enterCmdID = "Cmd.Operation.Enter";
                const string cancelCmdID = "Cmd.Operation.Cancel";
                // Compares keyData exactly, so modified keys such as Shift+Enter fall through to
                // the base handling. Focus moves back to the drawing panel before the command is
                // issued, and returning true keeps the key from reaching the box.
                if (keyData == Keys.Enter)
                {
                    Application.MainForm.FocusToActiveDrawingPanel(false);
                    Application.MainForm.OnCommand(enterCmdID);
                    GC.KeepAlive(this);
                    return true;
                }
                else if (keyData == Keys.Escape)
                {
                    Application.MainForm.FocusToActiveDrawingPanel(false);
                    Application.MainForm.OnCommand(cancelCmdID);
                    GC.KeepAlive(this);
                    return true;
                }
                else if (!this.CtrlEnter && keyData == (Keys.Control | Keys.Enter))
                {
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        ///
        /// <summary>
        /// メソッド.Enterキーによるフォーカス移動を行う(2013/05/02).
        /// <para>(引数)
        /// list 
        /// </para>
        /// <para>(戻り値)
        /// なし
        /// </para>
        /// </summary>
        ///
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // 今は使っていません!!
        }

        /// <summary>
        /// Example of the height calculation: a font height of 18.6 rounds to a lineHeight of 19.
        /// If ToDevice(6) returns 6, three lines give a height of 6 + 3 * 19 = 63.
        /// </summary>
        public void ResizeFromText()
        {
            int lineHeight = (int)(this.textBox.Font.GetHeight() + 0.5);
            //ScrollBarのボタン数を計算
            bool isDoScroll = false;
            bool isStepScroll = false;
            string tmpText = this.TextBoxText;
            int iLine = 1; //表示される行数
            // Empty or null text keeps iLine at 1, so the panel never shrinks below one line.
            if (!String.IsNullOrEmpty(tmpText))
            {
                iLine = this.textBox.Lines.Length;

                // More than 15 lines are clipped to 15, and a vertical scroll bar is requested
                // only in edit mode.
                if (iLine > 15)
                {
                    iLine = 15;
                    if (this.editMode)
                    {
                        isDoScroll = true;
                    }
                    else
                    {
                        isDoScroll = false;
                    }
                }
            }
            //編集モードの時幅を計算(削除機能で入力してある値が見えるように)
            if (this.editMode)
            {
                // Measures at most the first 30 characters of each line. Any longer line sets
                // isStepScroll, which turns on scroll bars and adds the horizontal bar's height
                // further down.
                int maxWidth = 0;
                // 勝手に横スクロールバーが表示されないように文字数計算 ラフ版
                for (int i = 0; i < this.textBox.Lines.Length; i++)
                {
                    Size size = new Size();
                    //SingleLine_process
                    String sTemp = this.textBox.Lines[i].ToString();
                    if (sTemp.Length <= 30)
                    {
                        size = ValleLia.Forms.ControlPaint.MeasureTextItem(sTemp, this.textBox.Font);
                    }
                    else
                    {
                        size = ValleLia.Forms.ControlPaint.MeasureTextItem(sTemp.Substring(0, 30), this.textBox.Font);
                        isStepScroll = true;
                    }
                    if (size.Width > maxWidth) maxWidth = size.Width;
                }
                // Example: a widest line of 100 plus 2 plus 12 gives 114, which is raised to the
                // 155 minimum. All of these figures go through ToDevice.
                maxWidth = maxWidth + Application.DpiHelper.ToDevice(2);
                //12ピクセル足して調整
                maxWidth = maxWidth + Application.DpiHelper.ToDevice(12);
                // 最小幅の判定を追加
                if (maxWidth < Application.DpiHelper.ToDevice(155))
                {
                    maxWidth = Application.DpiHelper.ToDevice(155);
                }
                //スクロールバーが付くときは、スクロールバー分の幅をプラスする
                if (isDoScroll)
                {
                    maxWidth = maxWidth + SystemInformation.VerticalScrollBarWidth;
                }
                this.Width = maxWidth;
            }
            // 派生先にスクロールやフォーカスを移動させないようにする
            this.textBox.SuspendEvents();
            //メッセージを保存しておく
            string sTemp1 = this.textBox.StringFormat;
            int iTemp1 = this.textBox.SelectionStart;
            int iTemp2 = this.textBox.SelectionLength;
            Point tempPoint = new Point(this.textBox.ScrollPosition.X, this.textBox.ScrollPosition.Y);
            this.textBox.StringFormat = "";
            //ScrollButton
            if (isDoScroll || isStepScroll)
            {
                this.textBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Both;
            }
            else
            {
                this.textBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            }

            //ScrollButton
            // 先ほど保存したメッセージを戻す
            this.textBox.StringFormat = sTemp1;
            // カーソルの位置を前に保存したのと同じ位置に戻す
            this.textBox.SelectionStart = iTemp1;
            this.textBox.SelectionLength = iTemp2;
            this.textBox.ScrollPosition = tempPoint;

            // 派生先にスクロールやフォーカスを移動させないようにする終了
            this.textBox.ResumeEvents();

            //行数分の高さに余白6ピクセルを足して高さ調整
            int maxHeight = Application.DpiHelper.ToDevice(6) + iLine * lineHeight;
            //横のスクロールバーがつく場合はバーの高さを足す。
            if (isStepScroll)
            {
                // Adds one pixel less than the system horizontal scroll bar height.
                maxHeight = maxHeight + (SystemInformation.HorizontalScrollBarHeight - 1);
            }
            //高さが変わったら、リサイズして位置合わせをする。
            if (this.Height != maxHeight)
            {
                this.Height = maxHeight;
                int tempSelect = this.textBox.SelectionStart;
                this.textBox.SelectionStart = 0;
                this.ScrollToCaret();
                this.textBox.SelectionStart = tempSelect;
                this.ScrollToCaret();

            }

        }


        /// <summary>
        /// Subscribes the handler directly to the box's event, so the sender it receives comes from
        /// the box.
        /// </summary>
        public void SetLinkParameterClickedEvent(System.EventHandler eventHandler)
        {
            this.textBox.LinkParameterClicked += eventHandler;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The flag is set only around the assignment, so resizing still runs but no TextChanged is
        /// raised for this text.
        /// </summary>
        public void SetTextBoxTextNoEvent(string text)
        {
            this.noEvent = true;
            this.TextBoxText = text;
            this.noEvent = false;
        }

        public void SetSelectoinNoEvent(int value)
        {
            this.noEvent = true;
            this.EditSelectionStart = value;
            this.noEvent = false;
        }

        /// <summary>
        /// Selects all text without re-raising the SelectionChanged that the selection produces.
        /// </summary>
        public void EditSelectAll()
        {
            this.noEvent = true;
            this.textBox.SelectAll();
            this.noEvent = false;
        }


        public void SetFocus()
        {

            this.textBox.Focus();
            GC.KeepAlive(this);
        }

        public bool IsTextBoxFocused()
        {
            bool result = this.textBox.Focused;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Does nothing unless the box has focus, and any exception from scrolling is discarded.
        /// </summary>
        public void ScrollToCaret()
        {
            try
            {
                if (this.textBox.Focused)
                {
                    this.textBox.ScrollToCaret();
                }
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Resizes first, then raises TextChanged with StringFormat read after the change, so
        /// subscribers see the panel at its new size.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            if (!this.editMode)
            {
                this.ResizeFromText();
            }
            if (!this.noEvent)
            {
                if (TextChanged != null) TextChanged(this.TextBoxText);
            }
        }

        private void textBox_SelectionChanged(object sender, EventArgs e)
        {
            if (!this.noEvent)
            {
                if (SelectionChanged != null) SelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// Forwarded every time, whatever noEvent holds.
        /// </summary>
        private void textBox_LostFocus(object sender, System.EventArgs e)
        {
            if (TextBoxLostFocus != null) TextBoxLostFocus(sender, e);
        }

        public event EventHandler SelectionChanged;
        public event System.EventHandler TextBoxLostFocus;

        /// <summary>
        /// Releases the designer components on explicit disposal. The finally block disposes the
        /// base panel even if that release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

    }
}
