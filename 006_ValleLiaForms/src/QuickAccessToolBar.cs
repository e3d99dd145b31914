/*
 * Hosts a row of command buttons built from a ToolBarInfo inside an auto-sized inner panel. The
 * row has a thin separator label at each end and a drop-down menu button before the tail
 * separator. SetToolBarInfo lays the controls out left to right and builds a context menu with one
 * entry per button, then appends fixed position and ribbon entries. RecalcLayout runs after setup
 * and on every resize: it hides buttons that no longer fit before the menu button, then moves the
 * menu button and tail separator up behind the last visible button. When the menu opens, only the
 * hidden buttons' entries are shown, and each click is forwarded to the main form as a command
 * named by the item's Name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using ContextMenuStrip = ValleLia.Forms.Controls.ContextMenuStrip;
using ToolStripMenuItem = ValleLia.Forms.Controls.ToolStripMenuItem;
using ToolStripSeparator = ValleLia.Forms.Controls.ToolStripSeparator;
using Images = ValleLia.Application.Images;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
    public class QuickAccessToolBar : Panel
    {
        /// <summary>
        /// One delegate instance is shared by the head label, the tail label and every separator
        /// label SetToolBarInfo creates, so all of them draw the same centered line.
        /// </summary>
        private PaintEventHandler separatorLabelPaintEventHandler;
        private Label headSeparatorLabel = new Label();
        private Label tailSeparatorLabel = new Label();
        /// <summary>
        /// Its position is not fixed here; SetToolBarInfo and RecalcLayout place it right after the
        /// last visible button.
        /// </summary>
        private FlatButton menuButton = new FlatButton
        {
            DropDownButton = true, ShowText = false,
            Size = DpiHelper.ToDevice(new Size(17, 22))
        };

        /// <summary>
        /// Shared by every menu item, including the per-button items rebuilt on each SetToolBarInfo
        /// call; MenuItem_Click only looks at the sender's Name.
        /// </summary>
        private EventHandler menuItemClickEventHandler;

        /// <summary>
        /// The Name of each position item is the command string MenuItem_Click passes to the main
        /// form, so renaming it changes which command runs.
        /// </summary>
        private ToolStripMenuItem positionLeftTopMenuItem =
            new ToolStripMenuItem { Text = "リボンの左上に表示", Name = "Main.QuickAccessToolBar.LeftTop" };

        private ToolStripMenuItem positionLeftBottomMenuItem =
            new ToolStripMenuItem { Text = "リボンの左下に表示", Name = "Main.QuickAccessToolBar.LeftBottom" };

        private ToolStripMenuItem positionRightTopMenuItem =
            new ToolStripMenuItem { Text = "リボンの右上に表示", Name = "Main.QuickAccessToolBar.RightTop" };

        private ToolStripMenuItem positionRightBottomMenuItem =
            new ToolStripMenuItem { Text = "リボンの右下に表示", Name = "Main.QuickAccessToolBar.RightBottom" };

        private ToolStripMenuItem ribbonMenuItem = new ToolStripMenuItem
        {
            Text = "リボンの最小化",
            Name = "Main.Ribbon"
        };

        private ToolStripMenuItem settingsMenuItem = new ToolStripMenuItem
        {
            Text = "クイックアクセスツールバーのカスタマイズ",
            Image = Images.GetSmallIcon("Main.LocalSettings"),
            Name = "Main.LocalSettings|" + "操作環境" + "|" + "クイックアクセスツールバー"
        };

        private ToolStripMenuItem floatingMenuItem = new ToolStripMenuItem
        {
            Text = "フローティングクイックアクセスツールバーの表示",
            Name = "Main.FloatingQuickAccessToolBar.ShowToggle"
        };

        /// <summary>
        /// RightMode docks this panel left or right. It holds all buttons, separators and the menu
        /// button, and the bar's own Width decides which of them RecalcLayout keeps visible.
        /// </summary>
        private Panel buttonsPanel = new Panel
        {
            AutoSize = true,
            Dock = DockStyle.Left
        };

        public QuickAccessToolBar()
        {
            separatorLabelPaintEventHandler = new PaintEventHandler(SeparatorLabel_Paint);
            headSeparatorLabel.Size = DpiHelper.ToDevice(new Size(3, 22));
            headSeparatorLabel.ForeColor = SystemColors.ActiveCaption;
            headSeparatorLabel.Paint += separatorLabelPaintEventHandler;
            tailSeparatorLabel.Size = DpiHelper.ToDevice(new Size(3, 22));
            tailSeparatorLabel.ForeColor = SystemColors.ActiveCaption;
            tailSeparatorLabel.Paint += separatorLabelPaintEventHandler;
            menuButton.ButtonClick += new EventHandler(MenuButton_ButtonClick);
            // The menu starts empty; SetToolBarInfo fills it, and its Opening handler syncs the
            // entries with the buttons.
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += new CancelEventHandler(ContextMenu_Opening);
            menuItemClickEventHandler = new EventHandler(MenuItem_Click);
            positionLeftTopMenuItem.Click += menuItemClickEventHandler;
            positionLeftBottomMenuItem.Click += menuItemClickEventHandler;
            positionRightTopMenuItem.Click += menuItemClickEventHandler;
            positionRightBottomMenuItem.Click += menuItemClickEventHandler;
            ribbonMenuItem.Click += menuItemClickEventHandler;
            settingsMenuItem.Click += menuItemClickEventHandler;
            floatingMenuItem.Click += menuItemClickEventHandler;
            Controls.Add(buttonsPanel);
            // The one-pixel bottom padding leaves room for the line OnPaint draws under the bar
            // when it is not in caption mode.
            Padding = new Padding(0, 0, 0, 1);
            BackColor = SystemColors.ControlLightLight;
            ForeColor = SystemColors.ControlText;
            Height = DpiHelper.ToDevice(22);
        }

        /// <summary>
        /// Caption mode is stored only in Dock: undocked means caption mode. Leaving caption mode
        /// docks the bar to the top with a Control background and one extra pixel of height.
        /// </summary>
        public bool CaptionMode
        {
            get => Dock == DockStyle.None;
            set
            {
                if (value)
                {
                    BackColor = SystemColors.ControlLightLight;
                    ForeColor = SystemColors.ControlText;
                    Dock = DockStyle.None;
                    Height = DpiHelper.ToDevice(22);
                }
                else
                {
                    BackColor = SystemColors.Control;
                    ForeColor = SystemColors.ControlText;
                    Dock = DockStyle.Top;
                    // The extra pixel matches the bottom padding, so the line OnPaint draws at
                    // Bottom - 1 sits below the docked button panel.
                    Height = DpiHelper.ToDevice(22) + 1;
                }
            }
        }

        /// <summary>
        /// Only the inner panel's dock changes. The bar keeps its size, the buttons shift to its
        /// right edge, and MenuButton_ButtonClick then opens the menu leftward.
        /// </summary>
        public bool RightMode
        {
            get => buttonsPanel.Dock == DockStyle.Right;
            set
            {
                if (value)
                {
                    buttonsPanel.Dock = DockStyle.Right;
                }
                else
                {
                    buttonsPanel.Dock = DockStyle.Left;
                }
            }
        }

        /// <summary>
        /// Rebuilds both the visible row and the context menu from scratch, so it can be called
        /// again whenever the item list changes. Take widths of 3 for a separator, 22 for a button
        /// and 17 for the menu button. With items button, separator, button, the right edges run 3,
        /// 25, 28 and 50, the menu button lands at 50 and the tail separator at 67.
        /// </summary>
        public void SetToolBarInfo(ToolBarInfo info)
        {
            // ボタン配置
            buttonsPanel.Controls.Clear();
            // Clearing also drops the fixed position and ribbon items; they are added back at the
            // end in a fixed order.
            ContextMenuStrip.Items.Clear();
            var point = new Point(0, 0);
            // 先頭セパレータ
            headSeparatorLabel.Location = point;
            buttonsPanel.Controls.Add(headSeparatorLabel);
            point.X += headSeparatorLabel.Width;
            foreach (var item in info.Items)
            {
                // The literal ID "Separator" marks a gap. It becomes a thin painted label in the
                // row and a ToolStripSeparator in the menu, so menu order follows button order.
                if (item.ID == "Separator")
                {
                    // 画面では水平スペーサー
                    var label = new Label();
                    label.Location = point;
                    label.Size = DpiHelper.ToDevice(new Size(3, 22));
                    label.ForeColor = SystemColors.ActiveCaption;
                    label.Paint += separatorLabelPaintEventHandler;
                    buttonsPanel.Controls.Add(label);
                    point.X = label.Width + point.X;
                    // コンテキストメニューではセパレータ
                    ContextMenuStrip.Items.Add(new ToolStripSeparator());
                }
                else
                {
                    var button = new CommandButton();
                    button.Command = item.ID;
                    button.ShowImage = item.ShowImage;
                    button.ShowText = item.ShowText;
                    button.ButtonText = item.Text;
                    button.Location = point;
                    button.Size = DpiHelper.ToDevice(new Size(22, 22));
                    buttonsPanel.Controls.Add(button);
                    // Text buttons start at the square size and then grow by the extra length the
                    // button reports for its text, so the next position allows for the wider
                    // button.
                    if (button.ShowText)
                    {
                        button.Width += button.GetTextOverLength();
                    }

                    point.X = button.Width + point.X;
                    var menuitem = new ToolStripMenuItem();
                    menuitem.Name = item.ID;
                    menuitem.Image = Images.GetSmallIcon(button.Command);
                    // The Tag links the menu entry back to its button; ContextMenu_Opening uses it
                    // to copy the button's visibility, Enabled and Checked state.
                    menuitem.Tag = button;
                    menuitem.Click += menuItemClickEventHandler;
                    var commandInfo = Application.CommandInfos[button.Command];
                    // When the lookup returns null, the entry gets a fixed unknown-command label
                    // instead of a name.
                    if (commandInfo != null)
                    {
                        menuitem.Text = commandInfo.Name;
                    }
                    else
                    {
                        menuitem.Text = "不明なコマンド";
                    }

                    ContextMenuStrip.Items.Add(menuitem);
                    Application.ToolTip.SetByCommand(button, item.ID, 0, true);
                }
            }

            // メニューボタン
            menuButton.Location = point;
            buttonsPanel.Controls.Add(menuButton);
            point.X += menuButton.Width;
            // 後尾セパレータ
            tailSeparatorLabel.Location = point;
            buttonsPanel.Controls.Add(tailSeparatorLabel);
            point.X += tailSeparatorLabel.Width;

            // コンテキストメニュー配置
            if (ContextMenuStrip.Items.Count > 0)
            {
                ContextMenuStrip.Items.Add(new ToolStripSeparator());
            }

            ContextMenuStrip.Items.Add(positionLeftTopMenuItem);
            ContextMenuStrip.Items.Add(positionRightTopMenuItem);
            ContextMenuStrip.Items.Add(positionLeftBottomMenuItem);
            ContextMenuStrip.Items.Add(positionRightBottomMenuItem);
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            ContextMenuStrip.Items.Add(ribbonMenuItem);
            // Running it here hides buttons that already exceed the current width right away,
            // without waiting for the next resize.
            RecalcLayout();
        }

        /// <summary>
        /// Each command button refreshes its own state; separators and the menu button are skipped
        /// by the type test.
        /// </summary>
        public void UpdateState()
        {
            foreach (Control control in buttonsPanel.Controls)
            {
                if (control is CommandButton button)
                {
                    button.UpdateState();
                }
            }
        }

        /// <summary>
        /// Sets the bar to the smallest width that shows every button fitting within maxWidth, plus
        /// the menu button and tail separator. Example: maxWidth 60, menu button 17 and tail 3 give
        /// a boundary of 40; with button right edges 25, 28 and 50, right becomes 28 and Width
        /// becomes 48. If nothing fits, right stays at the head separator's edge. A changed Width
        /// raises Resize, which runs RecalcLayout.
        /// </summary>
        public void SetWidth(int maxWidth)
        {
            var right = headSeparatorLabel.Right;
            int menuButtonWidth = menuButton.Width;
            int tailSeparatorLabelWidth = tailSeparatorLabel.Width;
            int boundary = maxWidth - menuButtonWidth - tailSeparatorLabelWidth;
            foreach (Control control in buttonsPanel.Controls)
            {
                if (control != headSeparatorLabel &&
                    control != tailSeparatorLabel &&
                    control != menuButton &&
                    control.Right <= boundary &&
                    control.Right > right
                )
                {
                    right = control.Right;
                }
            }

            int tailWidth = tailSeparatorLabel.Width;
            right = right + menuButtonWidth + tailWidth;
            Width = right;
        }

        /// <summary>
        /// Stores only the two mode flags; the button list is not saved here.
        /// </summary>
        public void Save()
        {
            string key1 = "QuickAccessToolBar.CaptionMode";
            Parameters.set_Boolean(key1, CaptionMode);
            string key2 = "QuickAccessToolBar.RightMode";
            Parameters.set_Boolean(key2, RightMode);
        }

        /// <summary>
        /// The current values serve as defaults for missing keys, and assigning through the
        /// properties applies dock, colors and height at once.
        /// </summary>
        public void Load()
        {
            string key1 = "QuickAccessToolBar.CaptionMode";
            CaptionMode = Parameters.GetBoolean(key1, CaptionMode);
            string key2 = "QuickAccessToolBar.RightMode";
            RightMode = Parameters.GetBoolean(key2, RightMode);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // 下に線を引く
            if (!CaptionMode)
            {
                var rectangle = ClientRectangle;
                e.Graphics.DrawLine(SystemPens.ActiveCaption, rectangle.Left, rectangle.Bottom - 1,
                    rectangle.Right - 1, rectangle.Bottom - 1);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RecalcLayout();
        }

        /// <summary>
        /// Applies the same boundary rule as SetWidth, but against the current Width, and it
        /// toggles Visible instead of measuring. Positions increase from left to right, so every
        /// control after the first one past the boundary is hidden as well.
        /// </summary>
        private void RecalcLayout()
        {
            // 配置を再計算する
            // 両セパレータの表示設定
            headSeparatorLabel.Visible = CaptionMode;
            // Outside caption mode both separators are hidden but keep their place, so the first
            // button still starts after the head separator's width.
            tailSeparatorLabel.Visible = CaptionMode;

            // 先頭セパレータ右サイド or 自動ボタンの右サイド
            var right = headSeparatorLabel.Right;
            // 自動ボタンの幅
            int menuButtonWidth = menuButton.Width;
            // 上限
            int boundary = Width - menuButtonWidth - tailSeparatorLabel.Width;
            foreach (Control control in buttonsPanel.Controls)
            {
                if (control != headSeparatorLabel && control != tailSeparatorLabel && control != menuButton)
                {
                    if (control.Right > boundary)
                    {
                        control.Visible = false;
                    }
                    else
                    {
                        control.Visible = true;
                        if (control.Right > right)
                        {
                            right = control.Right;
                        }
                    }
                }
            }

            // 自動ボタンの左サイドは表示されるボタンの右端
            menuButton.Left = right;
            // 後尾セパレータの左サイドは自動ボタンの右端
            tailSeparatorLabel.Left = menuButton.Right;
        }

        /// <summary>
        /// Paints the background, then a centered line one unit wide, inset one unit at top and
        /// bottom. For a 3 by 22 label with one unit equal to one pixel, the line is 1 by 20 at (1,
        /// 1).
        /// </summary>
        private void SeparatorLabel_Paint(object sender, PaintEventArgs e)
        {
            var label = sender as Label;
            var rectangle = label.ClientRectangle;
            var line = rectangle;
            line.Width = DpiHelper.ToDevice(1);
            line.Height -= DpiHelper.ToDevice(1) * 2;
            line.X += (rectangle.Width - line.Width) / 2;
            line.Y += (rectangle.Height - line.Height) / 2;
            var backColor = label.BackColor;
            ControlPaint.FillRectangle(e.Graphics, rectangle, backColor);
            var foreColor = label.ForeColor;
            ControlPaint.FillRectangle(e.Graphics, line, foreColor);
        }

        /// <summary>
        /// The point is in buttonsPanel coordinates because the menu button is a child of that
        /// panel. In right mode the menu is anchored at the button's bottom-right corner and opens
        /// below and to the left.
        /// </summary>
        private void MenuButton_ButtonClick(object sender, EventArgs e)
        {
            // メニューを表示する
            if (RightMode)
            {
                this.ContextMenuStrip.Show(buttonsPanel, new Point(menuButton.Right, menuButton.Bottom),
                    ToolStripDropDownDirection.BelowLeft);
            }
            else
            {
                this.ContextMenuStrip.Show(buttonsPanel, new Point(menuButton.Left, menuButton.Bottom));
            }
        }

        /// <summary>
        /// The loop stops at the first position item, so only button and separator entries are
        /// adjusted here.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            // メニュー開始直前
            // ボタンの状況を反映させて設定する
            var existsVisibleItem = false;
            foreach (ToolStripItem item in ContextMenuStrip.Items)
            {
                if (positionLeftTopMenuItem == item)
                {
                    break;
                }

                if (item.Tag != null)
                {
                    if (item is ToolStripMenuItem menuitem &&
                        item.Tag is CommandButton button
                       )
                    {
                        // An entry is shown only while RecalcLayout keeps its button hidden, so
                        // the menu lists the buttons that did not fit.
                        menuitem.Visible = !button.Visible;
                        menuitem.Enabled = button.Enabled;
                        menuitem.Checked = button.Checked;
                        // This is overwritten, not accumulated, so a separator's visibility
                        // depends only on the nearest command entry before it. A separator right
                        // after a shown separator stays hidden because the flag was reset.
                        existsVisibleItem = !button.Visible;
                    }
                }
                else if (item is ToolStripSeparator)
                {
                    if (existsVisibleItem)
                    {
                        item.Visible = true;
                        existsVisibleItem = false;
                    }
                    else
                    {
                        item.Visible = false;
                    }
                }
            }

            // フローティングメニュー項目があるなら設定する
            if (ContextMenuStrip.Items.Contains(floatingMenuItem))
            {
                var status1 = new CommandStatus();
                Application.MainForm.OnCommandStatus(floatingMenuItem.Name, status1);
                floatingMenuItem.Checked = status1.Checked;
            }

            // ポジションメニュー項目を設定する
            positionLeftTopMenuItem.Checked = CaptionMode && !RightMode;
            positionLeftBottomMenuItem.Checked = !CaptionMode && !RightMode;
            positionRightTopMenuItem.Checked = CaptionMode && RightMode;
            positionRightBottomMenuItem.Checked = !CaptionMode && RightMode;
            // リボンの表示/非表示の項目を設定する
            var status = new CommandStatus();
            // The ribbon item's check mark comes from the main form's status for the same command
            // name that a click sends.
            Application.MainForm.OnCommandStatus(ribbonMenuItem.Name, status);
            ribbonMenuItem.Checked = status.Checked;
            e.Cancel = false;
        }

        /// <summary>
        /// Position items, the ribbon item and the per-button entries all arrive here. A per-button
        /// entry sends the same command ID its button was created with.
        /// </summary>
        private void MenuItem_Click(object sender, EventArgs e)
        {
            // メニュー項目処理
            if (sender is ToolStripMenuItem item)
            {
                Application.MainForm.OnCommand(item.Name);
            }
        }
    }
}
