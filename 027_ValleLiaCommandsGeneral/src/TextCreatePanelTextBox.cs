/*
 * A command panel for entering a text string, built around a link-aware text box with buttons for
 * history, a link split button, a large editor and up/down stepping. Text and selection changes
 * from the box are re-raised as this panel's own events unless the noEvent flag is set by the
 * NoEvent setters. The split button remembers a mode, and its click raises one of three events for
 * that mode. An in-memory history, newest first, keeps at most twenty entries, and pinned entries
 * survive trimming. AcquireParameters loads the history and the saved options, and
 * UpdateParameters trims and saves them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Commands;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// A child panel of a command, implementing ICommandChildPanel; the owning command subscribes
	/// to the public events and calls the methods below.
	/// </summary>
	public class TextCreatePanelTextBox : UserControl, ICommandChildPanel
	{
        private TextLinkBox richTextBoxString;
        private FlatButton flatButtonHistory;
        private SplitFlatButton buttonLink;
        private FlatButton flatButtonLink;
        private FlatButton flatButtonLarge;
        private FlatButton buttonUp;
        private FlatButton buttonDown;
        private CheckBox autoCountUpCheckBox;
        private IContainer components = null;

        static string stringBak;
        /// <summary>
        /// Text history with index 0 as the newest entry. AddHistory, DropDownClosed and
        /// UpdateParameters change it, and GetHistories hands out this same list instance.
        /// </summary>
        List<TextHistory> histories;

        /// <summary>
        /// Modes of the link split button. SetButtonLinkText and buttonLink_Click handle Spuit and
        /// Link by name and send every other value to the drawing property case.
        /// </summary>
        public enum SelectedDropDownButtons
        {
            Spuit = 0,
            Link = 1,
            DrawingPropertyLink = 2,
        };
        SelectedDropDownButtons linkMode;
        /// <summary>
        /// Static, so it is shared by all instances. UpdateParameters writes it and
        /// AcquireParameters reads it, carrying the chosen mode to the next panel. Before any save
        /// it holds Spuit, the enum's zero value.
        /// </summary>
        static SelectedDropDownButtons linkModeBak;

        /// <summary>
        /// One history entry. Keep marks a pinned entry, which the trimming in AddHistory and
        /// UpdateParameters passes over where it can.
        /// </summary>
        public class TextHistory
        {
            public string Text;
            public bool Keep;
            public TextHistory(string text, bool keep)
            {
                Text = text;
                Keep = keep;
            }
            public TextHistory()
            {
            }
        }
        /// <summary>
        /// While true, richTextBoxString_TextChanged and richTextBoxString_SelectionChanged do not
        /// raise this panel's events.
        /// </summary>
        bool noEvent;

        /// <summary>
        /// OnEnterThrough starts false, so Enter in the text box runs the command's Enter operation
        /// (see ProcessCmdKey) rather than reaching the box.
        /// </summary>
        public TextCreatePanelTextBox()
        {
            OnEnterThrough = false;
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            histories = new List<TextHistory>();

            Text = "内容";

            // The three image keys are the ButtonImageKey values that SetButtonLinkText chooses
            // between.
            buttonLink.ImageList = SmallImages.CreateImageList(16, 16, new string[] { "Dropper", "InsertTextLink", "DrawingProperty" });

            ValleLia.Application.ToolTip.Set(richTextBoxString, "TextCreatePanelTextBox.richTextBoxString", 2);
            ValleLia.Application.ToolTip.Set(flatButtonHistory, "TextCreatePanelTextBox.flatButtonHistory", 2);
            ValleLia.Application.ToolTip.Set(flatButtonLink, "TextCreatePanelTextBox.buttonLink", 2);
            ValleLia.Application.ToolTip.Set(flatButtonLarge, "TextCreatePanelTextBox.flatButtonLarge", 2);
            // Applies the initial linkMode (Spuit until AcquireParameters sets LinkMode) to the
            // split button's text, image and tooltip.
            SetButtonLinkText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, applies their resources and wires the handlers. The split
        /// button's main part goes to buttonLink_Click, which repeats the current mode, while
        /// flatButtonLink goes to LinkClick, which switches to Link mode. The auto count-up check
        /// box has no handler, and its state is only read through IsAutoCountUp.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TextCreatePanelTextBox));
            this.buttonLink = new SplitFlatButton();
            this.flatButtonHistory = new FlatButton();
            this.richTextBoxString = new TextLinkBox();
            this.flatButtonLink = new FlatButton();
            this.flatButtonLarge = new FlatButton();
            this.buttonUp = new FlatButton();
            this.buttonDown = new FlatButton();
            this.autoCountUpCheckBox = new CheckBox();
            this.SuspendLayout();
            // 
            // buttonLink
            // 
            resources.ApplyResources(this.buttonLink, "buttonLink");
            this.buttonLink.FlatStyle = false;
            this.buttonLink.HelpTopic = null;
            this.buttonLink.Name = "buttonLink";
            this.buttonLink.ShowImage = true;
            this.buttonLink.ShowText = false;
            this.buttonLink.DropDownButtonClick += new EventHandler(this.buttonLink_DropDownButtonClick);
            this.buttonLink.ButtonClick += new EventHandler(this.buttonLink_Click);
            // 
            // flatButtonHistory
            // 
            resources.ApplyResources(this.flatButtonHistory, "flatButtonHistory");
            this.flatButtonHistory.DropDownButton = true;
            this.flatButtonHistory.FlatStyle = false;
            this.flatButtonHistory.Name = "flatButtonHistory";
            this.flatButtonHistory.ShowText = false;
            this.flatButtonHistory.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonHistory.ButtonClick += new EventHandler(this.flatButtonHistory_Click);
            // 
            // richTextBoxString
            // 
            resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
            this.richTextBoxString.AddBrace = false;
            this.richTextBoxString.DetectUrls = false;
            this.richTextBoxString.Name = "richTextBoxString";
            this.richTextBoxString.NonAltEnter = false;
            this.richTextBoxString.NotLink = false;
            this.richTextBoxString.StringFormat = "";
            this.richTextBoxString.SelectionChanged += new EventHandler(this.richTextBoxString_SelectionChanged);
            this.richTextBoxString.TextChanged += new EventHandler(this.richTextBoxString_TextChanged);
            // 
            // flatButtonLink
            // 
            resources.ApplyResources(this.flatButtonLink, "flatButtonLink");
            this.flatButtonLink.ButtonImageKey = "InsertTextLink";
            this.flatButtonLink.FlatStyle = false;
            this.flatButtonLink.Name = "flatButtonLink";
            this.flatButtonLink.ShowImage = true;
            this.flatButtonLink.ShowText = false;
            this.flatButtonLink.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonLink.ButtonClick += new EventHandler(this.LinkClick);
            // 
            // flatButtonLarge
            // 
            resources.ApplyResources(this.flatButtonLarge, "flatButtonLarge");
            this.flatButtonLarge.ButtonImageKey = "Cmd.General.TextCreate.BoxLarge";
            this.flatButtonLarge.FlatStyle = false;
            this.flatButtonLarge.LargeImage = true;
            this.flatButtonLarge.Name = "flatButtonLarge";
            this.flatButtonLarge.ShowImage = true;
            this.flatButtonLarge.ShowText = false;
            this.flatButtonLarge.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonLarge.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.flatButtonLarge.ButtonClick += new EventHandler(this.flatButtonLarge_ButtonClick);
            // 
            // buttonUp
            // 
            resources.ApplyResources(this.buttonUp, "buttonUp");
            this.buttonUp.FlatStyle = false;
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonUp.ButtonClick += new EventHandler(this.ButtonUp_ButtonClick);
            // 
            // buttonDown
            // 
            resources.ApplyResources(this.buttonDown, "buttonDown");
            this.buttonDown.FlatStyle = false;
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonDown.ButtonClick += new EventHandler(this.ButtonDown_ButtonClick);
            // 
            // autoCountUpCheckBox
            // 
            resources.ApplyResources(this.autoCountUpCheckBox, "autoCountUpCheckBox");
            this.autoCountUpCheckBox.Name = "autoCountUpCheckBox";
            this.autoCountUpCheckBox.UseVisualStyleBackColor = true;
            // 
            // TextCreatePanelTextBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.autoCountUpCheckBox);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.richTextBoxString);
            this.Controls.Add(this.flatButtonLarge);
            this.Controls.Add(this.flatButtonLink);
            this.Controls.Add(this.buttonLink);
            this.Controls.Add(this.flatButtonHistory);
            this.Name = "TextCreatePanelTextBox";
            this.ResumeLayout(false);
        }

        public event EventHandler LinkButtonClicked;

        public event EventHandler LinkDrawingPropertyButtonClicked;

        public event EventHandler TextSpuitClicked;

        public event EventHandler TextLinkBoxChanged;

        public event EventHandler SelectionChanged;

        /// <summary>
        /// The text box's content. To change it without raising TextLinkBoxChanged, use
        /// SetStringFormatNoEvent.
        /// </summary>
        public string StringFormat
        {
            get
            {
                return richTextBoxString.StringFormat;
            }
            set
            {
                richTextBoxString.StringFormat = value;
            }
        }

        /// <summary>
        /// Setting the mode also refreshes the split button's text, image and tooltip.
        /// </summary>
        public SelectedDropDownButtons LinkMode
        {
            get
            {
                return linkMode;
            }
            set
            {
                linkMode = value;
                SetButtonLinkText();
            }
        }
        /// <summary>
        /// Reads only the split button but sets both link buttons, keeping their checked states
        /// equal.
        /// </summary>
        public bool LinkButtonChecked
        {
            get
            {
                return buttonLink.Checked;
            }
            set
            {
                buttonLink.Checked = value;
                flatButtonLink.Checked = value;
            }
        }

        /// <summary>
        /// Enables or disables the text box and every button together; the auto count-up check box
        /// is left as it is.
        /// </summary>
        public bool TextBoxEnable
        {
            get
            {
                return richTextBoxString.Enabled;
            }
            set
            {
                richTextBoxString.Enabled = value;
                flatButtonHistory.Enabled = value;
                buttonLink.Enabled = value;
                flatButtonLink.Enabled = value;
                flatButtonLarge.Enabled = value;
                buttonUp.Enabled = value;
                buttonDown.Enabled = value;
            }
        }

        /// <summary>
        /// Setting the caret also scrolls to it, but only while the text box has focus (see
        /// ScrollToCaret).
        /// </summary>
        public int EditSelectionStart
        {
            get
            {
                return richTextBoxString.SelectionStart;
            }
            set
            {
                richTextBoxString.SelectionStart = value;
                ScrollToCaret();
            }
        }

        public bool IsVisibleAutoCountUp
        {
            set
            {
                autoCountUpCheckBox.Visible = value;
            }
        }

        public bool IsAutoCountUp
        {
            get
            {
                return autoCountUpCheckBox.Checked;
            }
            set
            {
                autoCountUpCheckBox.Checked = value;
            }
        }

        public ImeMode ImeMode
        {
            get
            {
                return richTextBoxString.ImeMode;
            }
            set
            {
                richTextBoxString.ImeMode = value;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Moves the caret to the end and then selects the whole text, so typing after the
            // panel opens replaces the existing content.
            richTextBoxString.SelectionStart = richTextBoxString.TextLength;
            richTextBoxString.SelectAll();
        }

        /// <summary>
        /// Shows the mode on the split button. DrawingPropertyLink and any unnamed value take the
        /// default branch.
        /// </summary>
        void SetButtonLinkText()
        {
            switch (linkMode)
            {
                case SelectedDropDownButtons.Spuit:
                    buttonLink.ButtonText = "スポイト";
                    buttonLink.ButtonImageKey = "Dropper";
                    ValleLia.Application.ToolTip.Set((Control)buttonLink, "TextCreatePanelTextBox.buttonLinkSpo", 2);
                    break;

                case SelectedDropDownButtons.Link:
                    buttonLink.ButtonText = "リンクの挿入";
                    buttonLink.ButtonImageKey = "InsertTextLink";
                    ValleLia.Application.ToolTip.Set((Control)buttonLink, "TextCreatePanelTextBox.buttonLink", 2);
                    break;

                default:
                    buttonLink.ButtonText = "図面のプロパティ";
                    buttonLink.ButtonImageKey = "DrawingProperty";
                    ValleLia.Application.ToolTip.Set((Control)buttonLink, "TextCreatePanelTextBox.buttonLinkDraw", 2);
                    break;
            }
        }
        
        /// <summary>
        /// Handler for the mode drop-down. It stores the mode before raising the event, so the
        /// chosen action is also what later clicks on the split button repeat. The event is raised
        /// with null arguments.
        /// </summary>
        public void SpoitClick(object sender, EventArgs e)
        {
            linkMode = SelectedDropDownButtons.Spuit;
            SetButtonLinkText();
            TextSpuitClicked?.Invoke(this, null);
        }
        
        public void LinkClick(object sender, EventArgs e)
        {
            linkMode = SelectedDropDownButtons.Link;
            SetButtonLinkText();
            LinkButtonClicked?.Invoke(this, null);
        }
        
        public void LinkDrawingPropertyClick(object sender, EventArgs e)
        {
            linkMode = SelectedDropDownButtons.DrawingPropertyLink;
            SetButtonLinkText();
            LinkDrawingPropertyButtonClicked?.Invoke(this, null);
        }
        
        /// <summary>
        /// Switches the main form's ribbon to the "Command" page before focusing the text box.
        /// </summary>
        public void SetFocus()
        {
            string categoryName = "Command";
            Application.MainForm.SelectedRibonPageName = categoryName;
            richTextBoxString.Focus();
        }

        /// <summary>
        /// Changes only the family; the text box's current font size is kept.
        /// </summary>
        public void SetFontName(string fontName)
        {
            Font font = new Font(fontName, richTextBoxString.Font.Size);
            richTextBoxString.Font = font;
        }

        public void SelectTextAll()
        {
            richTextBoxString.SelectAll();
        }

        /// <summary>
        /// Subscribes the handler to the text box's LinkParameterClicked; nothing in this class
        /// removes it.
        /// </summary>
        public void SetLinkParameterClickedEvent(EventHandler eventHandler)
        {
            richTextBoxString.LinkParameterClicked += eventHandler;
        }

        public void SetAtValue(int index, string linkName, UInt32 entityID, string propertyID, string parameterType, string value)
        {
            richTextBoxString.SetAtValue(index, linkName, entityID, propertyID, parameterType, value);
        }

        public void InsertValue(string linkName, UInt32 entityID, string propertyID, string parameterType, string value)
        {
            richTextBoxString.InsertValue(linkName, entityID, propertyID, parameterType, value);
        }

        /// <summary>
        /// Null or empty input is ignored. With twenty or more entries, the scan looks for any
        /// unpinned entry; if all are pinned, it shows an error and adds nothing. That check runs
        /// before the duplicate search, so even a text already in the list is refused in that case.
        /// </summary>
        public void AddHistory(string str)
        {
            int i;
            if (string.IsNullOrEmpty(str)) return;
            if (histories.Count > 19)
            {
                for (i = 0; i < histories.Count; i++)
                {
                    if (histories[i].Keep)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                if (i >= histories.Count)
                {
                    ValleLia.Application.Message.Error("履歴に空きがありません。これ以上履歴に追加できません。");
                    return;
                }
            }
            // A text already present is moved to the front with its Keep flag; if it is already
            // first, nothing changes.
            for (i = 0; i < histories.Count; i++)
            {
                if (histories[i].Text == str)
                {
                    if (i == 0) return;
                    TextHistory history = histories[i];
                    histories.RemoveAt(i);
                    histories.Insert(0, history);
                    return;
                }
            }
            if (histories.Count == 0)
            {
                histories.Add(new TextHistory(str, false));
            }
            else
            {
                histories.Insert(0, new TextHistory(str, false));
            }
            // The new entry is unpinned, so each pass of the loop below finds an unpinned entry
            // and the loop ends. Example: with twenty entries where the last is pinned, the insert
            // makes twenty-one, and the pass removes the unpinned entry just before that pinned
            // one.
            if (histories.Count <= 20) return;
            while (histories.Count > 20)
            {
                for (i = histories.Count - 1; i >= 0; i--)
                {
                    if (histories[i].Keep)
                    {
                        continue;
                    }
                    else
                    {
                        histories.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller act on this panel's history.
        /// </summary>
        public List<TextHistory> GetHistories()
        {
            return histories;
        }

        public void SetStringFormatNoEvent(string text)
        {
            noEvent = true;
            StringFormat = text;
            noEvent = false;
        }

        /// <summary>
        /// Sets the caret with the change events suppressed, the same way SetStringFormatNoEvent
        /// sets the text.
        /// </summary>
        public void SetSelectoinNoEvent(int value)
        {
            noEvent = true;
            EditSelectionStart = value;
            noEvent = false;
        }

        public void UpdateCurrentLayoutForDrawingInfo(UInt32 entityID)
        {
            richTextBoxString.UpdateCurrentLayoutForDrawingInfo(entityID);
        }

        /// <summary>
        /// ImeMode is read from Settings, with the current mode as the default.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string keyStr = "";

            ImeMode = Settings.GetEnum<ImeMode>("CmdPanel.General.TextCreatePanelTextBox.ImeMode", ImeMode);
            // History slots 0 to 19 are read in order. Reading stops at the first slot without
            // text, and a missing Keep flag counts as unpinned. Entries are appended, so slot 0
            // becomes the newest entry.
            for (int i = 0; i < 20; i++)
            {
                keyStr = "CmdPanel.General.TextCreatePanelTextBox.HistoryText";
                string str = Parameters.GetString(keyStr + i, null);
                keyStr = "CmdPanel.General.TextCreatePanelTextBox.HistoryKeep";
                bool keep = Parameters.GetBoolean(keyStr + i, false);
                if (str == null) break;
                histories.Add( new TextHistory( str,keep ));
            }

            // Restores the mode that the last UpdateParameters stored in the shared static, and
            // goes through the property so the button updates too.
            LinkMode = linkModeBak;
            IsAutoCountUp = TemporaryParameters.GetBoolean("CmdPanel.General.TextCreatePanelTextBox.IsAutoCountUp", false);
        }

        /// <summary>
        /// Saves the IME mode, then trims the history to twenty entries. Each pass removes the
        /// unpinned entry closest to the end while skipping index 0. When no such entry exists,
        /// everything past index 19 is cut regardless of Keep.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string keyStr = "";

            Settings.SetValue<ImeMode>("CmdPanel.General.TextCreatePanelTextBox.ImeMode", ImeMode);
            while (histories.Count > 20)
            {
                int j;
                for (j = histories.Count - 1; j > 0; j--)
                {
                    if (!histories[j].Keep)
                    {
                        break;
                    }
                }
                if (j > 0)
                {
                    histories.RemoveAt(j);
                    continue;
                }
                int a = histories.Count - 20;
                histories.RemoveRange(20, a);
            }
            // Each entry is written to slot i as a text and Keep pair, matching the slot keys that
            // AcquireParameters reads.
            for( int i =0; i < histories.Count;i++)
            {
                string str = histories[i].Text;
                keyStr = "CmdPanel.General.TextCreatePanelTextBox.HistoryText";
                Parameters.set_String(keyStr + i, str);
                bool keep = histories[i].Keep;
                keyStr = "CmdPanel.General.TextCreatePanelTextBox.HistoryKeep";
                Parameters.set_Boolean(keyStr + i, keep);
                if (i >= 20) break;
            }
            linkModeBak = LinkMode;
            TemporaryParameters.set_Boolean("CmdPanel.General.TextCreatePanelTextBox.IsAutoCountUp", IsAutoCountUp);
        }

        /// <summary>
        /// Closed callback of the history drop-down. A non-empty text (the picked entry) replaces
        /// the content. The pin flags come back in the order the items were added, so flag i is
        /// applied to histories[i], up to the shorter of the two lists. TextLinkBoxChanged is
        /// raised even when nothing changed.
        /// </summary>
        public void DropDownClosed(string text, List<bool> checkes)
        {
            if (!string.IsNullOrEmpty(text))
            {
                StringFormat = text;
            }
            for (int i = 0; i < checkes.Count && i < histories.Count; i++)
            {
                histories[i].Keep = checkes[i];
            }
            TextLinkBoxChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// When true, ProcessCmdKey lets Enter through to the text box instead of running the
        /// command's Enter operation.
        /// </summary>
        public bool OnEnterThrough;
        /// <summary>
        /// Scrolls only while the text box has focus, and any exception from the scroll is caught
        /// and ignored.
        /// </summary>
        public void ScrollToCaret()
        {
            try
            {
                if (richTextBoxString.Focused)
                {
                    richTextBoxString.ScrollToCaret();
                }
            }
            catch(Exception)
            {
            }
        }

        #region Private Method
        /// <summary>
        /// keyData includes modifier keys, so only a plain Enter in the text box matches, and
        /// Shift+Enter still reaches base. The method moves focus to the active drawing panel, then
        /// runs "Cmd.Operation.Enter". Returning true keeps the key from reaching the text box.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
        {
            if (msg.HWnd == this.richTextBoxString.Handle &&
                keyData == Keys.Enter && !OnEnterThrough)
            {
                Application.MainForm.FocusToActiveDrawingPanel(false);
                string str = "Cmd.Operation.Enter";
                Application.MainForm.OnCommand(str);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        void buttonClear_Click(object sender, EventArgs e)
        {
            richTextBoxString.ClearText();
            SetFocus();
        }
        /// <summary>
        /// Repeats the action of the current mode without changing it. Spuit raises its event with
        /// null arguments, and the other two pass on e.
        /// </summary>
        void buttonLink_Click(object sender, EventArgs e)
        {
            switch (linkMode)
            {
                case SelectedDropDownButtons.Spuit:
                    TextSpuitClicked?.Invoke(this, null);
                    break;

                case SelectedDropDownButtons.Link:
                    LinkButtonClicked?.Invoke(this, e);
                    break;

                default:
                    LinkDrawingPropertyButtonClicked?.Invoke(this, e);
                    break;
            }
        }
        private void richTextBoxString_TextChanged(object sender, EventArgs e)
        {
            if (!noEvent) TextLinkBoxChanged?.Invoke(this, e);
        }
        private void flatButtonHistory_Click(object sender, EventArgs e)
        {

            DropDownFormPinList dd = new DropDownFormPinList();
            // The history list opens with its top-left corner just below the text box's top-left
            // corner. Its location is a screen point and holds only with a manual start position.
            dd.StartPosition = FormStartPosition.Manual;
            Point p = richTextBoxString.Location;
            // The text box's Location is relative to this panel, so converting it with this
            // panel's PointToScreen gives its screen position.
            Point pp = PointToScreen(p);
            p = pp;
            p.Y += richTextBoxString.Size.Height;
            dd.Location = p;
            dd.Closed += DropDownClosed;
            // Items are added in history order, newest first, which DropDownClosed relies on when
            // it maps pin flags back by index.
            foreach (var text in histories)
            {
                dd.AddItem(text.Text, text.Keep );
            }
            // Shown non-modally and owned by the main form; the result arrives later through
            // DropDownClosed.
            dd.Show(Application.MainForm);
        }

        /// <summary>
        /// Opens the mode menu at the split button's bottom-left corner, converted to screen
        /// coordinates. Each of its three choices is routed to the handler that sets that mode and
        /// raises its event.
        /// </summary>
        private void buttonLink_DropDownButtonClick(object sender, EventArgs e)
        {
            TextCreatePanelTextBoxDropDown dd = new TextCreatePanelTextBoxDropDown();
            Rectangle rect = buttonLink.ClientRectangle;
            Rectangle rrr = buttonLink.ClientRectangle;
            Point p = new Point(rrr.Left, rect.Bottom);
            Point pp = buttonLink.PointToScreen(p);
            dd.Location = pp;
            dd.LinkClick += LinkClick;
            dd.SpoitClick += SpoitClick;
            dd.LinkDrawingPropertyClick += LinkDrawingPropertyClick;
            dd.Show(this);
        }

        /// <summary>
        /// Opens the large editor with this panel's text and IME mode. It is placed at this panel's
        /// screen origin, moved 3 pixels up and to the left. Its size comes from Settings, with the
        /// editor's own size as the default.
        /// </summary>
        private void flatButtonLarge_ButtonClick(object sender, EventArgs e)
        {
            TextCreatePanelTextBoxLarge tb = new TextCreatePanelTextBoxLarge();
            tb.StringFormat = StringFormat;
            Point p = new Point(-3, -3);
            Point pp = PointToScreen(p);
            tb.Location = pp;
            tb.ImeMode = ImeMode;
            string keyStr = "";
            Size size = tb.Size;
            keyStr = "Cmd.TextCreatePanelTextBox.Height";
            size.Height = Settings.GetInt32(keyStr, size.Height);
            keyStr = "Cmd.TextCreatePanelTextBox.Width";
            size.Width = Settings.GetInt32(keyStr, size.Width);
            tb.Size = size;
            // After the modal editor returns, its size is saved for next time. Its IME mode and
            // whatever text it holds are copied back, and then focus returns and
            // TextLinkBoxChanged is raised.
            ModalDialog.Show(tb);
            keyStr = "Cmd.TextCreatePanelTextBox.Height";
            Settings.set_Int32(keyStr, tb.Height);
            keyStr = "Cmd.TextCreatePanelTextBox.Width";
            Settings.set_Int32(keyStr, tb.Width);
            ImeMode = tb.ImeMode;
            StringFormat = tb.StringFormat;
            SetFocus();
            TextLinkBoxChanged?.Invoke(this,e);
        }

        /// <summary>
        /// Forwards the text box as sender, not this panel.
        /// </summary>
        private void richTextBoxString_SelectionChanged(object sender, EventArgs e)
        {
            if (!noEvent) SelectionChanged?.Invoke(sender, e);
        }

        #endregion

        /// <summary>
        /// Rewrites the text through TextSequenceNumberUpDown.UpdateText, with true for the up
        /// button, and then reports the change.
        /// </summary>
        private void ButtonUp_ButtonClick(object sender, EventArgs e)
        {
            StringFormat = TextSequenceNumberUpDown.UpdateText(StringFormat, true);
            TextLinkBoxChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Same as the up button, but passes false.
        /// </summary>
        private void ButtonDown_ButtonClick(object sender, EventArgs e)
        {
            StringFormat = TextSequenceNumberUpDown.UpdateText(StringFormat, false);
            TextLinkBoxChanged?.Invoke(this, e);
        }
    }
}
