/*
 * A split button bound to named commands. The main button runs its own command string through
 * Application.MainForm. The drop-down part shows the CommandItem list either as a context menu or
 * as a DropDownFormCommand window, as DropDownStyle selects. A command string is the command name
 * alone, or the name and argument joined by a vertical bar; when the on-current-form flag is set,
 * the form that holds the control is passed along with it. UpdateState asks the main form for
 * enabled and checked state, and with ChangeCommand on, picking a drop-down entry replaces the
 * button's own command.
 */
using ValleLia.Forms;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Design-time support for CommandSplitButton: the listed properties are taken out of what the
    /// designer shows, so they can only be set from code.
    /// </summary>
    public class CommandSplitButtonDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary Properties)
        {
            // Base filtering runs first and the removals act on its result; removing a name that
            // is not present leaves the dictionary unchanged and throws nothing.
            base.PostFilterProperties(Properties);
            Properties.Remove("AutoSize");
            Properties.Remove("Image");
            Properties.Remove("ImageKey");
            Properties.Remove("ImageIndex");
            Properties.Remove("ImageList");
            Properties.Remove("ImageAlign");
            Properties.Remove("Text");
            Properties.Remove("TextAlign");
            Properties.Remove("RightToLeft");
            Properties.Remove("Checked");
            Properties.Remove("DropDownButtonChecked");
            Properties.Remove("Count");
            Properties.Remove("Item");
        }
    }

    /// <summary>
    /// Assigns the designer above, so the removed properties stay hidden at design time.
    /// </summary>
    [Designer(typeof(CommandSplitButtonDesigner))]
    public class CommandSplitButton : SplitFlatButton, IContainsCommand
    {
        /// <summary>
        /// Chooses how OnDropDownButtonClick presents the entries. Menu opens a context menu, and
        /// None hands the drop-down to the main form instead. Every other value, including 6 to 10,
        /// which have no case of their own, reaches the default branch that opens a
        /// DropDownFormCommand.
        /// </summary>
        public enum DropDownStyleFlags : int
        {
            /// <summary>
            /// メニューを表示します。
            /// </summary>
            Menu = 0x00000000,
            /// <summary>
            /// 文字列の表示されたボタンを表示します。
            /// </summary>
            Button = 0x00000001,
            /// <summary>
            /// 大きい画像つきのボタンを表示します。
            /// </summary>
            LargeImageButton = 0x00000002,
            /// <summary>
            /// 小さい画像つきのボタンを表示します。
            /// </summary>
            SmallImageButton = 0x00000003,
            /// <summary>
            /// 文字列の表示されたメニュー形式のボタンを表示します。
            /// </summary>
            MenuButton = 0x00000004,
            /// <summary>
            /// ドロップダウンは表示しません。
            /// </summary>
            None = 0x00000005,
            AllButton = 6,
            DropDownMenu = 7,
            Left = 8,
            SeparateText = 9,
            SplitDropDownButtonOnly = 10,
        };

        /// <summary>
        /// Defaults to Menu, the enum's zero value, until set.
        /// </summary>
        private DropDownStyleFlags dropDownStyle;
        private string command;
        private string argument;
        private bool commandOnCurrentForm;
        /// <summary>
        /// Drop-down entries, kept in the order of the Add calls; this list is what the context
        /// menu and drop-down form receive.
        /// </summary>
        private List<CommandItem> items;
        /// <summary>
        /// Both handlers are created once in the constructor and reused for every menu and
        /// drop-down form this control opens.
        /// </summary>
        private EventHandler menuClickHandler;
        private DropDownFormCmdButtonClickEventHandler dropDownFormButtonClickHandler;
        private bool changeCommand;
        private bool dropup;

        /// <summary>
        /// When true, clicks on the button or on menu entries run no command, and the flag is
        /// passed to the drop-down form; DropDownForm_ButtonClick here does not check it.
        /// </summary>
        public bool PreviewMode;

        public CommandSplitButton()
        {
            // If setup throws, the partly built control is disposed before the exception is
            // rethrown.
            try
            {
                command = "";
                argument = "";
                items = new List<CommandItem>();
                menuClickHandler = new EventHandler(this.MenuClick);
                dropDownFormButtonClickHandler = new DropDownFormCmdButtonClickEventHandler(this.DropDownForm_ButtonClick);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        [Category("CommandSplitButton"), Browsable(true), Description("コマンド")]
        [DefaultValue("")]
        public string Command
        {
            get
            {
                return command;
            }
            set
            {
                command = value;
                // Repaint, because GetButtonText and GetButtonImage fall back to the command name
                // when no button text or image key is set.
                Invalidate();
            }
        }

        /// <summary>
        /// Joined to the command as "command|argument" when non-empty; changing it does not
        /// repaint.
        /// </summary>
        [Category("CommandSplitButton"), Browsable(true), Description("引数")]
        [DefaultValue("")]
        public string Argument
        {
            get
            {
                return argument;
            }
            set
            {
                argument = value;
            }
        }

        [Category("CommandSplitButton"), Browsable(true), Description("オンにすると、ボタンが配置されたフォームのChildForm/Documentでコマンドが実行されます")]
        [DefaultValue(false)]
        public bool CommandOnCurrentForm
        {
            get
            {
                return commandOnCurrentForm;
            }
            set
            {
                commandOnCurrentForm = value;
            }
        }


        [Category("CommandSplitButton"), Browsable(true), Description("ドロップダウンスタイル")]
        [DefaultValue(DropDownStyleFlags.Menu)]
        public DropDownStyleFlags DropDownStyle
        {
            get
            {
                return dropDownStyle;
            }
            set
            {
                dropDownStyle = value;
            }
        }


        [Category("CommandSplitButton"), Browsable(true), Description("ドロップダウン選択時にボタンのコマンドを切り替える")]
        [DefaultValue(false)]
        public bool ChangeCommand
        {
            get
            {
                return changeCommand;
            }
            set
            {
                changeCommand = value;
            }
        }

        [Category("CommandSplitButton"), Browsable(true), Description("ドロップダウンを上に表示")]
        [DefaultValue(false)]
        public bool DropUp
        {
            get
            {
                return dropup;
            }
            set
            {
                dropup = value;
            }
        }

        /// <summary>
        /// Raised after a button in the drop-down form is clicked, with this control as sender and
        /// the form's event data passed on unchanged.
        /// </summary>
        public event DropDownFormCmdButtonClickEventHandler DropDownFormButtonClick;

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Follows List&lt;T&gt; indexing, so an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public CommandItem this[int index]
        {
            get
            {
                return items[index];
            }
        }

        /// <summary>
        /// Every other Add overload forwards here, defaulting commandOnCurrentForm to false, image
        /// key and tool-tip ID to null and button width to 0.
        /// </summary>
        public void Add(string command, string argument, bool commandOnCurrentForm, string text, string imageKey, string toolTipInfoID, int buttonWidth)
        {
            CommandItem item = new CommandItem();
            item.Command = command;
            item.Argument = argument;
            item.CommandOnCurrentForm = commandOnCurrentForm;
            item.Text = text;
            item.ImageKey = imageKey;
            item.ToolTipInfoID = toolTipInfoID;
            item.ButtonWidth = buttonWidth;
            items.Add(item);
        }

        /// <summary>
        /// Items added through this overload get the given button width, and commandOnCurrentForm
        /// is false.
        /// </summary>
        public void Add(string command, string argument, string text, string imageKey, string toolTipInfoID, int buttonWidth)
        {
            this.Add(command, argument, false, text, imageKey, toolTipInfoID, buttonWidth);
        }

        public void Add(string command, string argument, bool commandOnCurrentForm, string text, string imageKey, string toolTipInfoID)
        {
            this.Add(command, argument, commandOnCurrentForm, text, imageKey, toolTipInfoID, 0);
        }

        public void Add(string command, string argument, string text, string imageKey, string toolTipInfoID)
        {
            this.Add(command, argument, false, text, imageKey, toolTipInfoID, 0);
        }

        public void Add(string command, string argument, bool commandOnCurrentForm, string text, string imageKey)
        {
            this.Add(command, argument, commandOnCurrentForm, text, imageKey, null, 0);
        }

        public void Add(string command, string argument, string text, string imageKey)
        {
            this.Add(command, argument, false, text, imageKey, null, 0);
        }

        public void Add(string command, string argument, bool commandOnCurrentForm, string text, int buttonWidth)
        {
            this.Add(command, argument, commandOnCurrentForm, text, null, null, buttonWidth);
        }

        public void Add(string command, string argument, string text, int buttonWidth)
        {
            this.Add(command, argument, false, text, null, null, buttonWidth);
        }

        public void Add(string command, string argument, bool commandOnCurrentForm, string text)
        {
            this.Add(command, argument, commandOnCurrentForm, text, null, null, 0);
        }

        public void Add(string command, string argument, string text)
        {
            this.Add(command, argument, false, text, null, null, 0);
        }

        public void Add(string command, string argument, bool commandOnCurrentForm)
        {
            this.Add(command, argument, commandOnCurrentForm, null, null, null, 0);
        }

        public void Add(string command, string argument)
        {
            this.Add(command, argument, false, null, null, null, 0);
        }

        public void Add(string command, bool commandOnCurrentForm)
        {
            this.Add(command, null, commandOnCurrentForm, null, null, null, 0);
        }

        public void Add(string command)
        {
            this.Add(command, null, false, null, null, null, 0);
        }

        /// <summary>
        /// Appends an entry whose command is the reserved name "Separator" and assigns no other
        /// field; UpdateState skips such entries when looking for an enabled one.
        /// </summary>
        public void AddSeparator()
        {
            CommandItem item = new CommandItem();
            item.Command = "Separator";
            items.Add(item);
        }

        /// <summary>
        /// Same as AddSeparator, but with the reserved name "Break", which UpdateState also skips.
        /// </summary>
        public void AddBreak()
        {
            CommandItem item = new CommandItem();
            item.Command = "Break";
            items.Add(item);
        }

        /// <summary>
        /// Removes by position; later entries move down by one.
        /// </summary>
        public void Remove(int index)
        {
            items.RemoveAt(index);
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Copies a drop-down entry onto the main button, so the next button click runs that
        /// entry's command; ToolTipInfoID and ButtonWidth are not copied.
        /// </summary>
        public void SetCommand(CommandItem item)
        {
            this.Command = item.Command;
            this.Argument = item.Argument;
            this.CommandOnCurrentForm = item.CommandOnCurrentForm;
            this.ButtonText = item.Text;
            this.ButtonImageKey = item.ImageKey;
        }

        public void UpdateState()
        {
            // One status object is filled by the main form for the button's command and then
            // reused, after Reset, for each drop-down entry.
            CommandStatus status = new CommandStatus();
            // The command string is the name alone when the argument is null or empty, otherwise
            // "name|argument"; for example "Print" with argument "2" gives "Print|2". With
            // CommandOnCurrentForm the containing form is passed as well.
            if (string.IsNullOrEmpty(argument))
            {
                if (this.commandOnCurrentForm)
                {
                    string value = command as string;
                    Application.MainForm.OnCommandStatus(value, status, this.FindForm());
                }
                else
                {
                    string value = command as string;
                    Application.MainForm.OnCommandStatus(value, status);
                }
            }
            else
            {
                if (this.commandOnCurrentForm)
                {
                    string value = command + "|" + argument as string;
                    Application.MainForm.OnCommandStatus(value, status, this.FindForm());
                }
                else
                {
                    string value = command + "|" + argument as string;
                    Application.MainForm.OnCommandStatus(value, status);
                }
            }

            // Only the main button part follows the command's enabled state; the control as a
            // whole stays usable while a drop-down entry can still run.
            if (ButtonEnabled != status.Enabled)
            {
                ButtonEnabled = status.Enabled;
            }

            if (Checked != status.Checked)
            {
                Checked = status.Checked;
            }

            // When the main command is disabled and a drop-down exists, the control stays enabled
            // only if some entry reports enabled. Example: entries Separator, A disabled, B
            // enabled; the loop skips the separator, checks A, stops at B, and Enabled stays true
            // while ButtonEnabled is false. An empty list or all-disabled entries make Enabled
            // false.
            if (status.Enabled == false && dropDownStyle != DropDownStyleFlags.None)
            {
                bool enabled = false;
                foreach (CommandItem item in items)
                {
                    if (item.Command != "Separator" &&
                        item.Command != "Break")
                    {
                        // Clears the previous entry's result, so each entry is judged on its own.
                        status.Reset();

                        if (string.IsNullOrEmpty(item.Argument))
                        {
                            if (item.CommandOnCurrentForm)
                            {
                                string value = item.Command as string;
                                Application.MainForm.OnCommandStatus(value, status, this.FindForm());
                            }
                            else
                            {
                                string value = item.Command as string;
                                Application.MainForm.OnCommandStatus(value, status);
                            }
                        }
                        else
                        {
                            if (item.CommandOnCurrentForm)
                            {
                                string value = item.Command + "|" + item.Argument as string;
                                Application.MainForm.OnCommandStatus(value, status, this.FindForm());
                            }
                            else
                            {
                                string value = item.Command + "|" + item.Argument as string;
                                Application.MainForm.OnCommandStatus(value, status);
                            }
                        }
                        if (status.Enabled == true)
                        {
                            enabled = true;
                            // The first enabled entry is enough; later entries are not queried.
                            break;
                        }
                    }
                }
                if (Enabled != enabled)
                {
                    Enabled = enabled;
                }
            }
            else
            {
                // The main command is enabled or there is no drop-down: re-enable a control that
                // an earlier call may have disabled.
                if (Enabled == false)
                {
                    Enabled = true;
                }
            }
        }

        /// <summary>
        /// Compares exact, case-sensitive command names with the button's own command and with
        /// every entry, ignoring arguments; reserved entries count too, so "Separator" matches once
        /// a separator was added.
        /// </summary>
        public virtual bool ContainsCommand(string command)
        {
            if (this.command == command)
            {
                return true;
            }

            foreach (CommandItem item in items)
            {
                if (item.Command == command)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The help topic comes from HelpTopic if set, then from the topic registered for the
        /// command name in Application.CommandInfos, and otherwise is the command name itself.
        /// </summary>
        public override string GetHelpTopic()
        {
            if (!string.IsNullOrEmpty(this.HelpTopic))
            {
                return this.HelpTopic;
            }
            else
            {
                if (Application.CommandInfos != null)
                {
                    CommandInfo info;
                    info = Application.CommandInfos[command];
                    if (info != null)
                    {
                        return info.HelpTopic;
                    }
                }
                return command;
            }
        }

        /// <summary>
        /// The text comes from ButtonText if set, then from the registered name in CommandInfos,
        /// and otherwise is the raw command string; the lookup uses the command without its
        /// argument.
        /// </summary>
        public override string GetButtonText()
        {
            if (!string.IsNullOrEmpty(this.ButtonText))
            {
                return this.ButtonText;
            }
            else
            {
                string text = this.command;
                if (Application.CommandInfos != null)
                {
                    CommandInfo info;
                    info = Application.CommandInfos[command];
                    if (info != null)
                    {
                        text = info.Name;
                    }
                }
                return text;
            }
        }
        
        /// <summary>
        /// The image comes from the Image property first, then from a lookup keyed by
        /// ButtonImageKey, or by the command name when the key is empty. LargeImage picks the large
        /// or small table, and a null table means the image is created by the designer helper
        /// instead. For example, an empty key, LargeImage false and SmallImages null give
        /// CreateSmallImageForDesigner(command).
        /// </summary>
        public override Image GetButtonImage()
        {
            Image retImage = this.Image;

            if ( retImage == null )
            {
                string imageKey = this.ButtonImageKey;

                if ( ! string.IsNullOrEmpty( imageKey ) )
                {
                    if ( this.LargeImage )
                    {
                        if ( Application.LargeImages != null )
                        {
                            retImage = Application.LargeImages[ imageKey ];
                        }
                        else
                        {
                            retImage = Application.CreateLargeImageForDesigner( imageKey );
                        }
                    }
                    else
                    {
                        if( Application.SmallImages != null)
                        {
                            retImage = Application.SmallImages[ imageKey ];
                        }
                        else
                        {
                            retImage = Application.CreateSmallImageForDesigner( imageKey );
                        }
                    }
                }
                else
                {
                    if ( this.LargeImage )
                    {
                        if ( Application.LargeImages != null )
                        {
                            retImage = Application.LargeImages[ this.command ];
                        }
                        else
                        {
                            retImage = Application.CreateLargeImageForDesigner( this.command );
                        }
                    }
                    else
                    {
                        if ( Application.SmallImages != null )
                        {
                            retImage = Application.SmallImages[ this.command ];
                        }
                        else
                        {
                            retImage = Application.CreateSmallImageForDesigner( this.command );
                        }
                    }
                }
            }

            return retImage;
        }

        /// <summary>
        /// Runs the button's command after the base handling unless PreviewMode is set, building
        /// the string the same way as UpdateState.
        /// </summary>
        protected override void OnButtonClick(EventArgs e)
        {
            base.OnButtonClick(e);

            if (this.PreviewMode == false)
            {
                if (string.IsNullOrEmpty(argument))
                {
                    if (this.commandOnCurrentForm)
                    {
                        string value = command as string;
                        Application.MainForm.OnCommand(value, this.FindForm());
                    }
                    else
                    {
                        string value = command as string;
                        Application.MainForm.OnCommand(value);
                    }
                }
                else
                {
                    if (this.commandOnCurrentForm)
                    {
                        string value = command + "|" + argument as string;
                        Application.MainForm.OnCommand(value, this.FindForm());
                    }
                    else
                    {
                        string value = command + "|" + argument as string;
                        Application.MainForm.OnCommand(value);
                    }
                }
            }
        }

        /// <summary>
        /// With entries and a style other than None, the entries are shown; otherwise the drop-down
        /// is handed to the main form as a command drop-down for the button's command.
        /// </summary>
        protected override void OnDropDownButtonClick(EventArgs e)
        {
            base.OnDropDownButtonClick(e);

            if (items.Count > 0 && dropDownStyle != DropDownStyleFlags.None)
            {
                switch (dropDownStyle)
                {
                    case DropDownStyleFlags.Menu:
                        {
                            // Clicks on menu entries reach MenuClick through the shared handler.
                            ContextMenuStrip menu = CommandButton.CreateContextMenu(this, items, this.menuClickHandler);
                            // The menu opens from the button's bottom-left corner; with DropUp it
                            // opens upward from the top-left corner.
                            if (this.dropup == false)
                            {
                                System.Drawing.Rectangle rect = this.ClientRectangle;
                                Point pt = new Point(rect.Left, rect.Bottom);
                                Application.ContextMenu.Show(menu, this, pt);
                            }
                            else
                            {
                                System.Drawing.Rectangle rect = this.ClientRectangle;
                                Point pt = new Point(rect.Left, rect.Top);
                                Application.ContextMenu.Show(menu, this, pt, ToolStripDropDownDirection.AboveRight);
                            }
                        }
                        break;
                    case DropDownStyleFlags.Button:
                    case DropDownStyleFlags.LargeImageButton:
                    case DropDownStyleFlags.SmallImageButton:
                    case DropDownStyleFlags.MenuButton:
                    default:
                        {
                            // Flags by style: Button gives large true and image false;
                            // LargeImageButton gives both true; SmallImageButton gives large false
                            // and image true; MenuButton and values 6 to 10 give both false.
                            bool largeImageFlag = dropDownStyle == DropDownStyleFlags.Button || dropDownStyle == DropDownStyleFlags.LargeImageButton;
                            bool imageFlag = dropDownStyle == DropDownStyleFlags.LargeImageButton || dropDownStyle == DropDownStyleFlags.SmallImageButton;

                            DropDownFormCommand form = new DropDownFormCommand();
                            // MenuButton lays the entries out menu-style at the button's width;
                            // the other styles use the two flags.
                            if (dropDownStyle == DropDownStyleFlags.MenuButton)
                            {
                                Rectangle rect = this.ClientRectangle;
                                form.SetCommandsMenuStyle(this.PreviewMode, items.ToArray(), rect.Width);
                            }
                            else
                            {
                                form.SetCommands(this.PreviewMode, items.ToArray(), largeImageFlag, imageFlag);
                            }
                            Rectangle clientRect = this.ClientRectangle;
                            // The form is placed from the button's rectangle in screen
                            // coordinates, with DropUp passed along for the placement.
                            Rectangle bounds = RectangleToScreen(clientRect);
                            form.CalcBounds(bounds, this.dropup);
                            // Subscribed before Show, so a click on the form reaches
                            // DropDownForm_ButtonClick.
                            form.ButtonClick += dropDownFormButtonClickHandler;
                            form.Show(this);
                        }
                        break;
                }
            }
            else
            {
                // PreviewMode suppresses this fallback drop-down too.
                if (this.PreviewMode == false)
                {
                    if (this.commandOnCurrentForm)
                    {
                        Rectangle clientRect = this.ClientRectangle;
                        Rectangle bounds = RectangleToScreen(clientRect);
                        string value = command as string;
                        // Only the bare command name is sent, never the argument; the containing
                        // form is passed as an extra argument when CommandOnCurrentForm is set.
                        Application.MainForm.OnCommandDropDown(value, bounds, this.FindForm(), this.FindForm());
                    }
                    else
                    {
                        Rectangle clientRect = this.ClientRectangle;
                        Rectangle bounds = RectangleToScreen(clientRect);
                        string value = command as string;
                        Application.MainForm.OnCommandDropDown(value, bounds, this.FindForm());
                    }
                }
            }
        }

        /// <summary>
        /// Runs the command of a clicked context-menu entry. The entry is read from the menu item's
        /// Tag, but the command string sent is the menu item's Name. With ChangeCommand, the entry
        /// first becomes the button's own command.
        /// </summary>
        private void MenuClick(object sender, EventArgs e)
        {
            if (this.PreviewMode == false)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

                CommandItem item = menuItem.Tag as CommandItem;
                if (changeCommand && item != null)
                {
                    SetCommand(item);
                }

                if (item.CommandOnCurrentForm)
                {
                    Application.MainForm.OnCommand(menuItem.Name, this.FindForm());
                }
                else
                {
                    Application.MainForm.OnCommand(menuItem.Name);
                }
            }
        }



        /// <summary>
        /// Optionally adopts the chosen entry as the button's command, then re-raises the event
        /// with this control as sender; it runs no command itself.
        /// </summary>
        private void DropDownForm_ButtonClick(object sender, DropDownFormCmdButtonClickEventArgs e)
        {
            if (this.changeCommand)
            {
                this.SetCommand(e.CmdItem);
            }
            // Copying the delegate to a local before the null check keeps a handler removed in
            // between from causing a call through null.
            DropDownFormCmdButtonClickEventHandler handler = this.DropDownFormButtonClick;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
