/*
 * Routes command ids to their handlers, fans redraw requests out to the open documents, and
 * answers queries the application makes of its main window. An id such as "Prefix.Name|arg" is
 * split on '|' and '.', then dispatched by its first segment: Main goes to the form, Child to the
 * resolved child form, Doc and Cmd to that child's document, and Panel is handled here. Status and
 * drop-down queries use the same parsing, and menu items built here ask for the status first, so a
 * hidden command yields a null item. Redraw requests only set flags on documents, and shading
 * refreshes go to the shading form when one exists. Other members open hyperlinks, find a database
 * by file name, compute z-order with Win32 GetWindow, batch-open documents to copy or down-convert
 * them, and build a cached ribbon description by switching through each mode and back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.Json;
using ValleLia.Entities.General;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms.Docking;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Forms.DockingBar;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Web;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia
{
    /// <summary>
    /// アプリケーションのメインフォームです。
    /// </summary>
    public partial class MainForm : Tools.MainForm, IChildFormContainer
    {
        /// <summary>
        /// Z オーダー取得用の Win32 API です。
        /// </summary>
        private static class ZOrderNativeMethods
        {
            /// <summary>
            /// GW_HWNDFIRST (0) makes GetWindow return the first window among the siblings of the
            /// given handle; GetZOrder starts its count there.
            /// </summary>
            public const uint GW_HWNDFIRST = 0;
            /// <summary>
            /// GW_HWNDNEXT (2) makes GetWindow return the sibling after the given window, or
            /// IntPtr.Zero when there is none, which GetZOrder treats as not found.
            /// </summary>
            public const uint GW_HWNDNEXT = 2;

            /// <summary>
            /// Returns the related window handle selected by uCmd, or IntPtr.Zero when no such
            /// window exists.
            /// </summary>
            [DllImport("user32.dll")]
            public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);
        }

        /// <summary>
        /// ヘルプを表示します。
        /// </summary>
        public override void ShowHelp()
        {
            // The topic may carry an anchor after '#'. The anchor is split off so the topic can be
            // compared and remapped on its own, and the anchor is passed separately to the
            // ShowHelp overload.
            string topic = GetHelpTopic();
            string anchor = "";
            Application.Message.Debug("HelpTopic", $@"HelpTopic=""{topic}""");
            if (!string.IsNullOrEmpty(topic))
            {
                // Only the first '#' counts. For "Cmd.A.B#sec" the topic becomes "Cmd.A.B" and the
                // anchor "#sec", which keeps the '#' character.
                int index = topic.IndexOf("#");
                if (index >= 0)
                {
                    anchor = topic.Substring(index);
                    topic = topic.Substring(0, index);
                }

                // In plan mode, six piping and duct topics are redirected to their plan-mode
                // pages; any other topic passes through unchanged. Because the remapping comes
                // after the anchor split, an anchor survives the redirect.
                if (Application.PlanMode)
                {
                    if (topic == "Cmd.Facility.PipingCreate.Pipe")
                        topic = "Cmd.Facility.PipingCreate.PlanPipe";
                    else if (topic == "Cmd.Facility.PipingCreate.Duct1")
                        topic = "Cmd.Facility.PipingCreate.PlanDuct";
                    else if (topic == "Cmd.Facility.VerticalPipingCreate")
                        topic = "Cmd.Facility.VerticalPipingCreate.PlanPipe";
                    else if (topic == "Cmd.Facility.VerticalPipingCreate.UpDown")
                        topic = "Cmd.Facility.VerticalPipingCreate.PlanDuct";
                    else if (topic == "Cmd.Facility.BranchPointCreate.Pipe")
                        topic = "Cmd.Facility.BranchPointCreate.PlanPipe";
                    else if (topic == "Cmd.Facility.BranchPointCreate.Duct")
                        topic = "Cmd.Facility.BranchPointCreate.PlanDuct";
                }
            }

            // Reached even when the topic is null or empty. In that case the anchor stays "" and
            // the topic is handed on as is.
            this.ShowHelp(topic, anchor);
        }

        /// <summary>
        /// 全体再表示対象の変更をしたことを知らせます。
        /// </summary>
        public override void SetStateChanged()
        {
            // Only records that a change happened; nothing is redrawn here, so whoever reads
            // stateChanged decides when the full redisplay takes place.
            stateChanged = true;
        }


        /// <summary>
        /// 全体再表示対象状態を変更します。
        /// </summary>
        public override void SetRedrawWindowAllDocument()
        {
            // Each open document is asked to mark its window for redraw; with no documents open,
            // the loop does nothing.
            foreach (Document document in documents)
            {
                document.SetRedrawWindow();
            }
            // GC.KeepAlive keeps this form reachable until this point, so it cannot be collected
            // while the loop above still uses its members; the same pattern recurs throughout this
            // file.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ラバーバンドの該当ドキュメント再表示対象状態を変更します。
        /// </summary>
        public override void SetRedrawRubberAllDocument()
        {
            // Same fan-out as the window redraw, but it marks only the rubber-band layer of each
            // document.
            foreach (Document document in documents)
            {
                document.SetRedrawRubber();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全体再表示対象状態を変更します。
        /// </summary>
        public override void SetRedrawLayoutAllDocument()
        {
            // Same fan-out, marking the layout of each document for redraw.
            foreach (Document document in documents)
            {
                document.SetRedrawLayout();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全体再表示対象状態を変更します。
        /// </summary>
        public override void SetUpdateDrawEntityAllDocument()
        {
            // Same fan-out, flagging the drawing entities of each document for update.
            foreach (Document document in documents)
            {
                document.SetUpdateDrawEntity();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 全ドキュメントのシェーディングの描画物の更新フラグを立てます。
        /// </summary>
        public override void SetUpdateShadingEntityAllDocument()
        {
            // Documents without a shading document are skipped. The flag is only set here, and the
            // single RedrawShading call afterwards refreshes the shading view once for all
            // documents.
            foreach (Document document in documents)
            {
                if(document.Database.ShadingDocument != null)
                    document.Database.ShadingDocument.UpdateShadingEntity = true;
            }
            RedrawShading();

        }

        /// <summary>
        /// 全ドキュメントのシェーディングの描画物のバッファ情報の更新フラグを立てます。
        /// </summary>
        public override void SetUpdateShadingEntityBufferAllDocument()
        {
            // Sets the buffer flag, which is separate from the entity flag set by the previous
            // method; setting one leaves the other unchanged.
            foreach (Document document in documents)
            {
                if (document.Database.ShadingDocument != null)
                    document.Database.ShadingDocument.UpdateShadingEntityBuffer = true;
            }
            RedrawShading();
        }

        /// <summary>
        /// シェーディングの再描画を行います。
        /// </summary>
        public override void RedrawShading()
        {
            // Does nothing when no shading form exists; the argument true is passed straight to
            // the form's InvalidateAndRedraw.
            shadingForm?.InvalidateAndRedraw(true);
            GC.KeepAlive(this);
        }



        /// <summary>
        /// アクティブウィンドウの矩形を取得します。
        /// </summary>
        /// <returns>矩形</returns>
        public override Rectangle GetActiveRect()
        {
            // クライアント領域を取得
            Rectangle rect = this.ClientRectangle;
            // The rectangle is converted to screen coordinates first, so the result is a screen
            // rectangle and every later adjustment is a pixel offset on top of it.
            rect = this.RectangleToScreen(rect);
            // アクティブ領域を作る
            int value;
            // Y:タブ上面
            value = ribbon.GetActiveHeight();
            // The top edge moves down past the ribbon, and the same ribbon height is taken off the
            // height below, so the bottom edge stays where it was.
            rect.Y += value;
            // Heightの変更(クイックアクセスツールバーは、キャプションがある場合も考慮)
            value = ribbon.GetActiveHeight();
            rect.Height -= value;
            // ステータスバー上面
            value = statusBar.Height;
            // The status bar height comes off the height only, which lifts the bottom edge without
            // moving the top. Example: a client area at screen Y=100 with height 1000, ribbon 150,
            // status bar 25 and toolbar 30 outside caption mode gives Y=280 and height 795.
            rect.Height -= value;
            // Y:クイックアクセスツールバー上面
            if (!quickAccessToolBar.CaptionMode)
            {
                // Outside caption mode the quick access toolbar takes its own row, so both the top
                // edge and the height are adjusted by its height. In caption mode it adds no
                // offset.
                value = quickAccessToolBar.Height;
                rect.Y += value;
                // Height
                value = quickAccessToolBar.Height;
                rect.Height -= value;
            }
            GC.KeepAlive(this);
            return rect;
        }

        /// <summary>
        /// マウスが入っている描画パネルでマウス移動を再実行します。
        /// </summary>
        /// <param name="idle">idle</param>
        public override void RepeatMouseMoveEnterDrawingPanel(bool idle)
        {
            // With idle true, the repeat is only requested through a flag and the drawing panel is
            // not touched now. With false, the repeat runs immediately.
            if (idle)
            {
                idleRepeatMouseMoveEnterDrawingPanel = true;
            }
            else
            {
                // Only a DrawingPanel can repeat the move. If the mouse is over another kind of
                // panel, or over none, the cast yields null and nothing happens.
                DrawingPanel drawingPanel = mouseEnterPanel as DrawingPanel;
                drawingPanel?.RepeatMouseMove();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// アクティブな描画パネルにフォーカスを移動します。
        /// </summary>
        /// <param name="idle">idle</param>
        public override void FocusToActiveDrawingPanel(bool idle)
        {
            if (idle)
            {
                // Deferred variant: only the flag is set, and the focus stays where it is for now.
                idleFocusToActiveDrawingPanel = true;
            }
            else
            {
                ChildForm childForm = ActiveChildForm;
                if (childForm != null)
                {
                    // The sub form is reactivated first and the drawing panel is selected last, so
                    // selecting the panel is the final focus change.
                    Application.MainForm.ReActivateSubForm();
                    childForm.DrawingPanel.Select();
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// メニュー用コマンドメニューアイテムを作ります。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="arg">引数</param>
        /// <param name="childForm">ターゲットフォーム</param>
        /// <param name="text">表示テキスト</param>
        /// <param name="split">サブメニューを持つかどうか(ToolStripSplitMenuItem)</param>
        /// <param name="image">イメージ表示するかどうか</param>
        /// <param name="useCommandInfo">CommandInfoから、アイテムの情報を使うかどうか</param>
        /// <returns>コマンドメニューアイテム</returns>
        public override System.Windows.Forms.ToolStripMenuItem CreateCommandMenuItem(string id, string arg, Form childForm, string text, bool split, bool image, bool useCommandInfo)
        {
            // The lookup uses the bare id before any argument is appended, so all argument
            // variants of a command share one command information entry.
            CommandInfo commandInfo = Application.CommandInfos[id];
            // When useCommandInfo is false, a missing or disabled entry does not stop creation.
            // commandInfo can then be null, which is why every later use of it is guarded by
            // useCommandInfo.
            if (useCommandInfo)
            {
                if (commandInfo == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                if (commandInfo.Disabled)
                    return null;
            }
            if (!string.IsNullOrEmpty(arg))
                id = $"{id}|{arg}";
            // A fresh status object is filled by the command handlers. The explicit target form is
            // used when one is given; otherwise the active child form is used.
            CommandStatus status = new CommandStatus();
            if(childForm != null)
                OnCommandStatus(id, status, childForm);
            else
                OnCommandStatus(id, status);
            // A hidden command produces no item at all, so callers must handle a null result.
            if (status.Hide)
            {
                GC.KeepAlive(this);
                return null;
            }
            ToolStripSplitMenuItem item = null;
            ValleLia.Forms.Controls.ToolStripMenuItem result;
            // The split item is also kept in its own variable because its enable state goes to
            // ItemEnabled rather than Enabled at the end.
            if (split)
            {
                item = new ToolStripSplitMenuItem();
                result = item;
            }
            else
            {
                result = new ValleLia.Forms.Controls.ToolStripMenuItem();
            }
            result.Name = id;
            result.CommandTargetForm = childForm;
            // The registered command name is used only when no text was passed and command
            // information is in use; otherwise the given text is shown, even if it is empty.
            if (string.IsNullOrEmpty(text) && useCommandInfo)
                result.Text = commandInfo.Name;
            else
                result.Text = text;
            // When the DPI helper maps one unit to more than one device pixel, a trailing space is
            // appended to the text of split items.
            if (split && Application.DpiHelper.ToDevice(1) > 1)
            {
                string space = " ";
                result.Text = result.Text + space;
            }
            // The shortcut text is looked up by the combined name and stored on the item, while
            // ShowShortcutKeys is turned off.
            result.ShortcutKeyDisplayString = Application.ShortcutKeys.GetDisplayString(result.Name);
            result.ShowShortcutKeys = false;
            if (image && useCommandInfo)
            {
                // The image is keyed by the command's ID rather than the combined name, so
                // argument variants share one icon.
                string imageName = commandInfo.ID;
                result.Image = Application.SmallImages[imageName];
            }

            // Every item created here uses the same clickEventHandler. Items are told apart by
            // Name, which holds the combined id, and by CommandTargetForm.
            result.Click += clickEventHandler;
            // For split items the enable state is applied through ItemEnabled; other items use
            // Enabled.
            if (item != null)
                item.ItemEnabled = status.Enabled;
            else
                result.Enabled = status.Enabled;
            result.Checked = status.Checked;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// メニュー用コマンドメニューアイテムを作ります。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="arg">引数</param>
        /// <param name="text">表示テキスト</param>
        /// <param name="split">サブメニューを持つかどうか(ToolStripSplitMenuItem)</param>
        /// <param name="image">イメージ表示するかどうか</param>
        /// <param name="useCommandInfo">CommandInfoから、アイテムの情報を使うかどうか</param>
        /// <returns>コマンドメニューアイテム</returns>
        public override System.Windows.Forms.ToolStripMenuItem CreateCommandMenuItem(string id, string arg, string text, bool split, bool image, bool useCommandInfo)
        {
            // The shorter overloads chain down to the full version. Without a form, the active
            // child form answers the status query; image and useCommandInfo default to true and
            // split to false.
            return CreateCommandMenuItem(id, arg, null, text, split, image, useCommandInfo);
        }

        /// <summary>
        /// メニュー用コマンドメニューアイテムを作ります。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="arg">引数</param>
        /// <param name="text">表示テキスト</param>
        /// <param name="split">サブメニューを持つかどうか(ToolStripSplitMenuItem)</param>
        /// <param name="image">イメージ表示するかどうか</param>
        /// <returns>コマンドメニューアイテム</returns>
        public override System.Windows.Forms.ToolStripMenuItem CreateCommandMenuItem(string id, string arg, string text, bool split, bool image)
        {
            return CreateCommandMenuItem(id, arg, text, split, image, true);
        }

        /// <summary>
        /// メニュー用コマンドメニューアイテムを作ります。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="arg">引数</param>
        /// <param name="text">表示テキスト</param>
        /// <param name="split">サブメニューを持つかどうか(ToolStripSplitMenuItem)</param>
        /// <returns>コマンドメニューアイテム</returns>
        public override System.Windows.Forms.ToolStripMenuItem CreateCommandMenuItem(string id, string arg, string text, bool split)
        {
            return CreateCommandMenuItem(id, arg, text, split, true);
        }

        /// <summary>
        /// メニュー用コマンドメニューアイテムを作ります。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="arg">引数</param>
        /// <param name="text">表示テキスト</param>
        /// <returns>コマンドメニューアイテム</returns>
        public override System.Windows.Forms.ToolStripMenuItem CreateCommandMenuItem(string id, string arg, string text)
        {
            return CreateCommandMenuItem(id, arg, text, false);
        }

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        /// <param name="id">ID</param>
        public override void OnCommand(string id)
        {
            // Commands without an explicit target go to the active child form, which may be null;
            // in that case only Main and Panel commands take effect.
            OnCommand(id, ActiveChildForm);
        }

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="filename">アクティブドキュメント設定ファイル名</param>
        public override void OnCommand(string id, string filename)
        {
            // The document named by filename is made active before dispatch, so the command
            // reaches it through the active child form.
            SetActiveDocument(filename);
            OnCommand(id);
        }

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="childForm">子フォーム</param>
        public override void OnCommand(string id, Form childForm)
        {
            if (String.IsNullOrEmpty(id))
            {
                GC.KeepAlive(this);
                return;
            }

            string[] commands, values;
            // The target becomes a ChildForm either directly or through an IChildFormContainer's
            // CurrentChildForm; for any other form, child stays null.
            ChildForm child = childForm as ChildForm;
            if (child == null)
            {
                IChildFormContainer childFormContainer = childForm as IChildFormContainer;
                if (childFormContainer != null)
                    child = childFormContainer.CurrentChildForm;
            }
            // Ids take the form "Prefix.Part...|arg|arg": values[0] is the dotted command path and
            // the later elements are arguments. Example: "Doc.Layer.Select|3" gives values
            // {"Doc.Layer.Select","3"} and commands {"Doc","Layer","Select"}.
            values = id.Split('|');
            commands = values[0].Split('.');
            // Command information is looked up by the path without arguments. Commands with no
            // entry skip the checks below but are still dispatched.
            CommandInfo commandInfo = Application.CommandInfos[values[0]];

            if (commandInfo != null)
            {
                // A disabled command stops here, before it is recorded as recent or dispatched.
                if (commandInfo.Disabled)
                {
                    GC.KeepAlive(this);
                    return;
                }

                if (!String.IsNullOrEmpty(commandInfo.Recent))
                {
                    // The command is added to the recent list before it runs, so it is listed
                    // whatever the handler later does.
                    Application.RecentCommands.Add(commandInfo.Recent);
                }

                // 図面情報を弄るコマンドのとき(共同編集時は行わない)
                if (child == null || !child.Document.IsWorksharing)
                {
                    // The drawing-date update and the external-reference refresh run before the
                    // command itself and are skipped while the child's document is in worksharing.
                    // The nested refresh goes through OnCommand(string), so it targets the active
                    // child form rather than the child resolved here.
                    if (CheckUpdatingCurrentDateTimeOnDrawingProperty(commands))
                    {
                        UpdateCurrentDateTimeOnDrawingProperty();
                    }

                    // レファレンス読込、レファレンス図の作成の時は図面情報を更新する
                    if (CheckUpdatingDrawingPropertyReference(commands))
                    {
                        // 外部参照の更新
                        OnCommand("Cmd.Drawing.UpdateExternalDocumentProperty");
                    }
                }
            }

            // Dispatch uses the first path segment. Child, Doc and Cmd do nothing without a child
            // form (Doc and Cmd also need its Document), and an unknown prefix is ignored.
            if (commands[0] == "Main")
            {
                OnMainCommand(commands, values);
            }
            else if (commands[0] == "Child")
            {
                if (child != null)
                    child.OnChildCommand(commands, values);
            }
            else if (commands[0] == "Doc")
            {
                if (child != null && child.Document != null)
                    child.Document.OnDocCommand(commands, values);
            }
            else if (commands[0] == "Cmd")
            {
                if (child != null && child.Document != null)
                    child.Document.OnCmdCommand(commands, values);
            }
            else if (commands[0] == "Panel")
            {
                // Panel commands act on the docking layout: Reset, Load and Save are passed to the
                // docking manager. Reset also repositions the shading form and the window, and
                // after Reset or Load the entity tree panel is refreshed if it reports that it
                // needs an update.
                if (commands[1] == "Reset")
                {
                    dockingManager.Reset();
                    // The shortcut bar panel is hidden after the docking manager has rearranged
                    // the panels.
                    this.shortcutBar.HidePanel();
                    this.ResetShadingFormPosition();
                    ResetWindowPosition();
                    if (ActiveDocument != null && ActiveDocument.EntityTreePanel.RequireUpdate)
                    {
                        ActiveDocument.EntityTreePanel.UpdatePanel();
                    }
                }
                else if (commands[1] == "Load")
                {
                    dockingManager.Load();
                    this.shortcutBar.HidePanel();
                    if (ActiveDocument != null && ActiveDocument.EntityTreePanel.RequireUpdate)
                    {
                        ActiveDocument.EntityTreePanel.UpdatePanel();
                    }
                }
                else if (commands[1] == "Save")
                {
                    dockingManager.Save();
                }
                else if (commands[1] == "ResetQuickAccessFloatingBar")
                {
                    ResetQuickAccessFloatingBar();
                }
            }
        }

        /// <summary>
        /// コマンドを有効状態か無効状態しているかを判断します
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="status">有効無効</param>
        public override void OnCommandStatus(string id, CommandStatus status)
        {
            // Status queries without a target use the active child form.
            OnCommandStatus(id, status, ActiveChildForm);
        }

        /// <summary>
        /// コマンドを有効状態か無効状態しているかを判断します
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="status">有効無効</param>
        /// <param name="childForm">子フォーム</param>
        public override void OnCommandStatus(string id, CommandStatus status, Form childForm)
        {
            if (String.IsNullOrEmpty(id))
            {
                GC.KeepAlive(this);
                return;
            }

            string[] commands, values;
            ChildForm child = childForm as ChildForm;
            if (child == null)
            {
                IChildFormContainer childFormContainer = childForm as IChildFormContainer;
                if (childFormContainer != null)
                    child = childFormContainer.CurrentChildForm;
            }
            // Parsing mirrors OnCommand, but this method records nothing as recent and touches no
            // drawing properties.
            values = id.Split('|');
            commands = values[0].Split('.');
            CommandInfo commandInfo = Application.CommandInfos[values[0]];
            if (commandInfo != null)
            {
                // For a disabled command, the status object comes back exactly as the caller
                // created it, and no handler is consulted.
                if (commandInfo.Disabled)
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            // Same prefix dispatch as OnCommand. Panel commands have no status branch here, so
            // their status keeps its initial values.
            if (commands[0] == "Main")
            {
                OnMainCommandStatus(commands, values, status);
            }
            else if (commands[0] == "Child")
            {
                if (child != null)
                    child.OnChildCommandStatus(commands, values, status);
            }
            else if (commands[0] == "Doc")
            {
                if (child != null && child.Document != null)
                    child.Document.OnDocCommandStatus(commands, values, status);
            }
            else if (commands[0] == "Cmd")
            {
                if (child != null && child.Document != null)
                    child.Document.OnCmdCommandStatus(commands, values, status);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 親フォームの上側に、ドロップダウンメニューを表示します
        /// </summary>
        /// <param name="id">表示するドロップダウンメニューのID</param>
        /// <param name="bounds">親フォームのクライアント領域上のボタン領域</param>
        /// <param name="owner">メニュー所有者</param>
        public override void OnCommandDropDown(string id, Rectangle bounds, Form owner)
        {
            // Drop-downs without a target use the active child form.
            OnCommandDropDown(id, bounds, owner, ActiveChildForm);
        }

        /// <summary>
        /// 親フォームの上側に、ドロップダウンメニューを表示します
        /// </summary>
        /// <param name="id">表示するドロップダウンメニューのID</param>
        /// <param name="bounds">親フォームのクライアント領域上のボタン領域</param>
        /// <param name="owner">メニュー所有者</param>
        /// <param name="childForm">子フォーム</param>
        public override void OnCommandDropDown(string id, Rectangle bounds, Form owner, Form childForm)
        {
            if (String.IsNullOrEmpty(id))
            {
                GC.KeepAlive(this);
                return;
            }

            string[] commands, values;
            ChildForm child = childForm as ChildForm;
            if (child == null)
            {
                IChildFormContainer childFormContainer = childForm as IChildFormContainer;
                if (childFormContainer != null)
                    child = childFormContainer.CurrentChildForm;
            }
            // Same id parsing as OnCommand, but no command information is consulted, so disabled
            // commands are not filtered out here.
            values = id.Split('|');
            commands = values[0].Split('.');

            if (commands[0] == "Main")
            {
                OnMainCommandDropDown(commands, values, bounds, owner);
            }
            else if (commands[0] == "Child")
            {
                if (child != null)
                    child.OnChildCommandDropDown(commands, values, bounds, owner);
            }
            else if (commands[0] == "Doc")
            {
                // Doc and Cmd drop-downs check only that a child form exists before they reach its
                // Document.
                if (child != null)
                    child.Document.OnDocCommandDropDown(commands, values, bounds, owner);
            }
            else if (commands[0] == "Cmd")
            {
                if (child != null)
                    child.Document.OnCmdCommandDropDown(commands, values, bounds, owner);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コントロールのオーダーを取得します。(Child = 0、GrandChild = 1、GreatGrandChild = 2、GreatGreatGrandChild = 3、小さい値ほど奥に表示されている)
        /// </summary>
        /// <param name="control">コントロール</param>
        /// <returns>オーダー</returns>
        public override int GetZOrder(Control control)
        {
            // Climbs the parent chain until the control is a direct child of this form or has no
            // parent at all; the sibling order is then read at that level.
            while (control != null)
            {
                if (control.Parent == this || control.Parent == null)
                    break;
                control = control.Parent;
            }
            if (control != null)
            {
                // Reading Handle creates the window handle if it does not exist yet, as WinForms
                // does for any control.
                IntPtr handle = control.Handle;
                IntPtr hWnd = ZOrderNativeMethods.GetWindow(handle, ZOrderNativeMethods.GW_HWNDFIRST);
                int value = 0;
                // Counts the one-based position among siblings, starting at the GW_HWNDFIRST
                // window: the first sibling scores 1 and the third scores 3. If the walk runs out
                // before it meets the handle, 9999999 is returned.
                while (true)
                {
                    ++value;
                    if (hWnd == handle)
                        break;
                    hWnd = ZOrderNativeMethods.GetWindow(hWnd, ZOrderNativeMethods.GW_HWNDNEXT);
                    if (hWnd == IntPtr.Zero)
                        return 9999999;
                }
                // A control without a parent has 10000000 subtracted, which ranks it below every
                // child of the form. Example: a parentless control at position 3 yields -9999997,
                // while a child at position 3 yields 3.
                if (control.Parent == null)
                    value = value + -10000000;
                GC.KeepAlive(this);
                return value;
            }
            // Reached only when the control passed in is null, because the loop above stops on a
            // non-null control.
            return 9999999;
        }

        /// <summary>
        /// アクティブドキュメントを取得します。
        /// インターフェースで使用されます。編集システム用のアイテムは持っていません。
        /// </summary>
        /// <returns>アクティブドキュメント</returns>
        public override Tools.Document GetActiveDocument()
        {
            // Returns the active editing document typed as the base Tools.Document.
            return this.ActiveDocument;
        }


        /// <summary>
        /// このMainForm上に配置される子ウィンドウをアクティブにします
        /// </summary>
        /// <param name="mdiChild">アクティブにする子ウィンドウ</param>
        public override void ActivateMdiChildWithFloating(Form mdiChild)
        {
            // The child is activated first and then its MDI parent. When that parent is this form,
            // the active sub form is cleared.
            Form topLevel = mdiChild.MdiParent;
            mdiChild.Activate();
            topLevel.Activate();
            if (topLevel == this)
                SetActiveSubForm(null);
        }



        /// <summary>
        /// 子フォームなどの子フォームを再アクティブにします
        /// </summary>
        public override void ReActivateSubForm()
        {
            // The field is read once; when no sub form is active, nothing happens.
            SubForm subForm = activeSubForm;
            if (subForm != null)
                subForm.Activate();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ドキュメントファイル名の一覧を取得します
        /// </summary>
        /// <returns>ドキュメントファイル名の一覧</returns>
        public override List<string> GetDocumentFileNames()
        {
            // The names follow the order of documents and are added as stored, including empty
            // ones.
            List<string> result = new List<string>();
            foreach (Document document in documents)
            {
                result.Add(document.FileName);
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// アプリケーションから、ドキュメントのデータベース情報を取得
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>データベース</returns>
        public override Object GetDatabase(string fileName)
        {
            Document findDocument = null;

            // The first match wins, and the comparison ignores case. A document's ImportFileName
            // is checked only when its FileName is empty. Example: "C:\Work\A.dat" matches a
            // document named "c:\work\a.dat".
            foreach (Document document in documents)
            {
                if (!String.IsNullOrEmpty(document.FileName))
                {
                    if (String.Compare(fileName, document.FileName, true) == 0)
                    {
                        findDocument = document;
                        break;
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(document.ImportFileName))
                    {
                        if (String.Compare(fileName, document.ImportFileName, true) == 0)
                        {
                            findDocument = document;
                            break;
                        }
                    }
                }
            }
            if (findDocument == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // The result is the matched document's Database, returned as object; null means that
            // no document matched.
            Database result = findDocument.Database;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// ハイパーリンクアドレスを開きます。
        /// </summary>
        /// <param name="path">アドレス</param>
        /// <returns>結果</returns>
        public override bool OpenHyperLink(string path)
        {
            // A null or empty path is rejected without any message.
            if (string.IsNullOrEmpty(path))
            {
                GC.KeepAlive(this);
                return false;
            }

            bool isFile = false;
            // IsRegularAddress validates the path and reports through isFile whether it is a file
            // path; only file paths go through the extension check below.
            if (!StringConvert.IsRegularAddress(path, ref isFile))
            {
                Application.MessageBox.ShowError("無効なアドレスです。", "ハイパーリンクを開く");
                GC.KeepAlive(this);
                return false;
            }

            if (isFile)
            {
                // Extensions in this list open without a warning. The flag not_found becomes true
                // when the extension is in the list, so the warning branch runs only for
                // extensions outside it.
                StringCollection extensionColection = new StringCollection() { ".txt", ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".reb", ".areb" };
                string extension = Path.GetExtension(path);
                // Lower-casing makes ".PDF" match ".pdf". A path without an extension yields "",
                // which is not in the list, so it gets the warning.
                if (extension != null)
                {
                    extension = extension.ToLower();
                }
                bool not_found = false;
                foreach (var extensionItem in extensionColection)
                {
                    if (String.Compare(extensionItem, extension) == 0)
                    {
                        not_found = true;
                        break;
                    }
                }

                if (!not_found)
                {
                    // The suppression setting is stored per extension by appending the extension
                    // to the key; for ".exe" the key is "Hyperlink.NoWarningExtension.exe". It
                    // defaults to false, so the dialog is shown.
                    var registKey = "Hyperlink.NoWarningExtension";
                    var isNoWarning = Application.Parameters.GetBoolean(registKey + extension, false);
                    if (!isNoWarning)
                    {
                        var dialog = new HyperLinkWarningDialog();
                        dialog.FileName = path;
                        // Any result other than OK cancels the open. If the user confirmed and
                        // chose IsNext, the setting is saved so later links with the same
                        // extension skip the dialog.
                        if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        if (dialog.IsNext)
                        {
                            Application.Parameters.set_Boolean(registKey + extension, true);
                        }
                    }
                }
            }

            // The path is started as the process file name. A Win32Exception from Start is shown
            // to the user and reported as false.
            var process = new Process();
            process.StartInfo.FileName = path;
            try
            {
                process.Start();
            }
            catch (Win32Exception ex)
            {
                var caption = "ハイパーリンクを開く";
                Application.MessageBox.ShowError(ex.Message, caption);
                GC.KeepAlive(this);
                return false;
            }
            // True means only that Process.Start did not throw.
            return true;
        }

        /// <summary>
        /// シミュレーションの表示を更新します。
        /// </summary>
        public override void UpdateSimulationRubber()
        {
        }

        /// <summary>
        /// 干渉チェック設定が変更されたことを知らせます
        /// </summary>
        public override void InterferenceSettingsChanged()
        {
            // Each open document is told that the interference settings changed.
            foreach (Document document in documents)
            {
                document.InterferenceSettingChanged();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// シェーディング画面で要素移動を試行し、開始する。
        /// </summary>
        /// <returns>成功</returns>
        public override bool StartShadingMoveEntity()
        {
            // The field is read once into a local, so the null check and the call use the same
            // form instance. Without a shading form the move cannot start, and false is returned.
            ShadingForm shadingForm1 = shadingForm;
            if (shadingForm1 == null)
            {
                return false;
            }
            bool result = shadingForm1.StartMoveEntity();
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// シェーディング画面で要素移動を終了する。
        /// </summary>
        public override void EndShadingMoveEntity()
        {
            // Ending the move does nothing when no shading form exists.
            ShadingForm shadingForm1 = shadingForm;
            if (shadingForm1 != null)
            {
                shadingForm1.EndMoveEntity();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// シェーディング画面での移動中の要素IDのセットを行う。
        /// </summary>
        public override void SetShadingMoveEntityIDs(UInt32Collection ids)
        {
            // The IDs are forwarded only when a shading form exists; otherwise they are dropped.
            ShadingForm shadingForm1 = shadingForm;
            if (shadingForm1 != null)
            {
                shadingForm1.SetMoveEntityIDs(ids);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// ヘルプ表示時に既定で表示するコントロールの設定を行います。
        /// </summary>
        /// <param name="control">コントロール</param>
        public override void SetHelpTopicControl(Control control)
        {
            // The control is stored for later help display; passing null clears it.
            this.helpTopicControl = control;
        }

        /// <summary>
        /// メインウィンドウのアイドルで、ファイルオープン処理を実行する起動時のファイル名を追加します。
        /// </summary>
        /// <param name="filename">ファイル名</param>
        public override void AddOpenFileProcessByIdle(string filename)
        {
            // The stack is created on first use. Because it is a Stack, the name pushed last is
            // returned first when taken out.
            if (startProcessFilenames == null)
            {
                startProcessFilenames = new Stack<string>();
            }
            startProcessFilenames.Push(filename);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ツリー表示:フォルダーをリンクを行うかを設定します。
        /// </summary>
        /// <param name="checked">リンクを行うかどうか</param>
        public override bool EntityTreeFolderLinkFlags(bool @checked)
        {
            String registKey = "EntityTreePanel.FolderLinkFlatButton";
            // The setting defaults to true when absent. The new value is written only when it
            // differs from the stored one, and the return value is the argument, not the value
            // stored before.
            var value_bool = Application.Parameters.GetBoolean(registKey, true);
            // The value is read and written under the same key, so the check compares against
            // the setting this method writes.
            if (value_bool != @checked)
            {
                var value = @checked;
                registKey = "EntityTreePanel.FolderLinkFlatButton";
                Application.Parameters.set_Boolean(registKey, value);
            }
            GC.KeepAlive(this);
            return @checked;
        }

        /// <summary>
        /// 学習版用のファイルのコピー処理を行います。
        /// </summary>
        /// <param name="sourceFile">ソースファイル名</param>
        /// <param name="destFile">デスティネーションファイル名</param>
        /// <returns>結果</returns>
        public override bool FileCopyForAcademic(string sourceFile, string destFile)
        {
            // The document is opened in restoration batch mode with this form as owner. The
            // finally block closes it on every path, including a failed open.
            Document doc = new Document(BatchOpenType.Restoration);
            {
                try
                {
                    if (!doc.BatchOpen(this, sourceFile))
                    {
                        return false;
                    }
                    // True is returned as soon as BatchSave returns without throwing.
                    doc.BatchSave(destFile);
                    return true;
                }
                finally
                {
                    doc.Close();
                }
            }
        }

        /// <summary>
        /// 内部文字列を暗号化します
        /// </summary>
        /// <param name="value">平文</param>
        /// <returns>暗号文</returns>
        public override string EncryptString(string value)
        {
            // Both directions share CryptCore; the flag selects encryption (true) or decryption
            // (false).
            return CryptCore(value, true);
        }

        /// <summary>
        /// 内部文字列を復号化します
        /// </summary>
        /// <param name="value">暗号文</param>
        /// <returns>平文</returns>
        public override string DecryptString(string value)
        {
            return CryptCore(value, false);
        }

        /// <summary>
        /// 外部に対して情報を送信します。
        /// </summary>
        /// <param name="info">送信情報</param>
        public override void SendInfo(string info)
        {
        }

        /// <summary>
        /// CATENA Hub パネルを更新します。
        /// </summary>
        public override void UpdateCatendaHubPanel()
        {
            // インストールしていなければ、表示していない
            if (catendaHubForm != null)
            {
                // Only the presence of the hub form is checked; the panel property is then used
                // directly.
                CatendaHubPanel.PanelStart();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// CATENA HUB 投稿内容を追加します。
        /// </summary>
        /// <param name="bitmap">JPEGビットマップ</param>
        public override void AddPictureForCatendaHub(Bitmap bitmap)
        {
            // インストールしていなければ、表示していない
            if (catendaHubForm != null)
            {
                // The bitmap is passed on unchanged; when the hub form is absent, it is ignored.
                CatendaHubPanel.AddPicture(bitmap);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// CATENA HUB 投稿内容を追加します。
        /// </summary>
        /// <param name="bitmap">JPEGビットマップ</param>
        /// <param name="point">位置</param>
        /// <param name="direction">方向</param>
        /// <param name="upDirection">上方向</param>
        /// <param name="guids">要素のGUID一覧</param>
        /// <param name="clippingPlanesDic">クリッピング平面の一覧</param>
        public override void AddViewpointForCatendaHub(Bitmap bitmap, ValleLia.Math.Point point, ValleLia.Math.Point direction, ValleLia.Math.Point upDirection, IList<string> guids, Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanesDic)
        {
            // インストールしていなければ、表示していない
            if (catendaHubForm != null)
            {
                // The viewpoint data is forwarded as is; nothing is passed on when the hub form is
                // absent.
                CatendaHubPanel.AddViewpoint(bitmap, point, direction, upDirection, guids, clippingPlanesDic);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// CATENA HUB 調査対象とする要素を追加します。
        /// </summary>
        /// <param name="guids">GUID一覧</param>
        public override void AddTargetEntitiesForCatendaHub(IList<string> guids)
        {
            // インストールしていなければ、表示していない
            if (catendaHubForm != null)
            {
                // The GUID list is forwarded as is, only while the hub form exists.
                CatendaHubPanel.AddTargetEntities(guids);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ダウンコンバート処理
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="targetVersion">ダウンコンバート先</param>
        /// <param name="workEmbeddedDirPath">作業用埋込みディレクトリパス</param>
        /// <returns>結果</returns>
        public override bool DownConvert(string path, string targetVersion, string workEmbeddedDirPath)
        {
            // Clears any error flag left by an earlier run, so the flag read after the command
            // reflects only this conversion.
            var param_registKey = "Main.DownConvert.Error";
            Application.TemporaryParameters.Remove(param_registKey);

            Document doc = null;

            try
            {
                doc = new Document(BatchOpenType.Restoration);
                if (doc.BatchOpen(this, path))
                {
                    // ダウンコンバート
                    {
                        // Builds the batch command string. Example: targetVersion "V" and
                        // directory "D:\w" give "Cmd.Drawing.DownConvert.V|Embedded|D:\w"; with an
                        // empty version, the ".V" part is left out.
                        string value = "Cmd.Drawing.DownConvert";
                        if (!string.IsNullOrEmpty(targetVersion))
                        {
                            value += "." + targetVersion;
                        }
                        doc.OnBatchCommand(value + "|Embedded|" + workEmbeddedDirPath);
                        // The document is closed and the variable set to null before the error
                        // flag is read, so the finally block does not close it a second time.
                        doc.Close();
                        doc = null;
                        value = "Main.DownConvert.Error";
                        // The conversion command reports failure only through this temporary
                        // parameter; true here turns the result into false.
                        var value_bool = Application.TemporaryParameters.GetBoolean(value, false);
                        if (value_bool)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    GC.KeepAlive(this);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                doc?.Close();
            }
            // A failed open and any exception both end here with false; the document is closed
            // in the finally block.
            return false;
        }

        /// <summary>
        /// システムのリボン情報を取得します。
        /// </summary>
        /// <returns>リボン情報</returns>
        public override RibbonInfo GetSystemRibbonInfo()
        {
            // The ribbon description is built once and cached in systemRibbonInfo; later calls
            // return the same object.
            var result = systemRibbonInfo;
            if (result != null)
            {
                return result;
            }
            // Drawing is suspended for the mode switching below and resumed at the end, after the
            // tab selection is restored.
            Application.Windows.SuspendDrawing(this);
            systemRibbonInfo = new RibbonInfo();
            // The selected tab name is saved so it can be reselected later. Custom ribbon parts
            // are removed so only system tabs are captured, and AddCustom puts them back
            // afterwards.
            var savedRibbonName = this.ribbon.SelectedName;
            this.ribbon.DeleteCustom();
            // With the electric option, only Modes[2] is filled, from the current ribbon; Modes[0]
            // and Modes[1] stay empty.
            if (Application.Info.ElectricOption)
            {
                // 電気基幹システム「ELECTRIC」の場合：設備モードのみなので、初期化のみで良い
                Ribbon ribbon1 = this.ribbon;
                systemRibbonInfo.Modes[2].Tabs.AddRange(ribbon1.GetTabInfos());
            }
            else
            {
                // 電気基幹システム「ELECTRIC」以外の場合：３つのモードを作ってリボン情報を取得

                // 現在のモードインデックスを保存
                var modeIndice = Application.ModeIndex;

                // 現在のモード状態を保存
                var saveElectricMode = Application.ElectricMode;
                // The mode index and both mode flags are saved so the application can be returned
                // to its state after the three passes.
                var savePlanMode = Application.PlanMode;

                // 作製・単線モードに設定して、リボンを作って情報を取得
                Application.ElectricMode = false;
                // First pass: plan mode on and electric mode off. The ribbon switches from the
                // saved index to 0, and its tabs go into Modes[0].
                Application.PlanMode = true;
                RibbonChangeByApplicationMode(modeIndice, 0);
                // The ribbon field is read after each switch, so each pass captures the tabs
                // present after that mode change.
                Ribbon ribbon1 = this.ribbon;
                systemRibbonInfo.Modes[0].Tabs.AddRange(ribbon1.GetTabInfos());

                // 作製・複線モードに設定して、リボンを作って情報を取得
                Application.ElectricMode = false;
                Application.PlanMode = false;
                // Second pass: both flags off. The ribbon switches from 0 to 1, and its tabs go
                // into Modes[1].
                RibbonChangeByApplicationMode(0, 1);
                Ribbon ribbon2 = this.ribbon;
                systemRibbonInfo.Modes[1].Tabs.AddRange(ribbon2.GetTabInfos());

                // 設備モード（電気）に設定して、リボンを作って情報を取得
                Application.ElectricMode = true;
                Application.PlanMode = false;
                // Third pass: electric mode only. The ribbon switches from 1 to 2, and its tabs go
                // into Modes[2].
                RibbonChangeByApplicationMode(1, 2);
                Ribbon ribbon3 = this.ribbon;
                systemRibbonInfo.Modes[2].Tabs.AddRange(ribbon3.GetTabInfos());

                // モード状態を戻す
                Application.ElectricMode = saveElectricMode;
                // The flags are restored before the final switch from 2 back to the saved index,
                // so that switch runs with the original modes.
                Application.PlanMode = savePlanMode;

                // モードを戻す
                RibbonChangeByApplicationMode(2, modeIndice);
            }
            this.ribbon.AddCustom();
            this.ribbon.UpdateVisibleOfItem();

            var currentRibbonName = "Home";
            // If the saved tab is not found after AddCustom, Home is selected instead.
            if (this.ribbon.Find(savedRibbonName) != null)
            {
                currentRibbonName = savedRibbonName;
            }
            // アクティブなリボンタブを元に戻す(見つからない場合はHome)
            this.ribbon.SelectedName = currentRibbonName;
            this.ribbon.UpdateState(true, true);

            // 描画を再開する
            Application.Windows.ResumeDrawing(this, true);
            return systemRibbonInfo;
        }

        /// <summary>
        /// コンポーネントにキーを処理する機会を与えます。
        /// </summary>
        /// <param name="keyData">System.Windows.Forms.Keys の値の 1 つで、押されたキーを表します。</param>
        /// <returns>キーが処理された場合は true。それ以外の場合は false。</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape cancels the current operation only while the progress bar is disabled and no
            // modal form is open; otherwise the key goes to the base handling.
            if (keyData == Keys.Escape &&
                !Application.ProgressBar.Enabled &&
                !Application.FormManager.ContainsModal())
            {
                this.OnCommand("Cmd.Operation.Cancel");
                // Right after the cancel, the mouse move is replayed immediately rather than
                // deferred, and returning true marks the key as handled.
                this.RepeatMouseMoveEnterDrawingPanel(false);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// フォームが表示されました。
        /// </summary>
        /// <param name="e">イベント対象</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
        }

        /// <summary>
        /// Formをアクティブにしました。
        /// </summary>
        /// <param name="e">イベント対象</param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Invalidate(true) repaints the form together with its child controls; deactivation
            // does the same.
            Invalidate(true);
        }

        /// <summary>
        /// Formが非アクティブになりました。
        /// </summary>
        /// <param name="e">イベント対象</param>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Invalidate(true);
            DrawingPanel drawingPanel = mouseEnterPanel as DrawingPanel;
            // Any tool tip of the drawing panel under the mouse is hidden when the form loses
            // activation.
            drawingPanel?.HideToolTip();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 子フォームをアクティブにしました。
        /// </summary>
        /// <param name="e">イベント対象</param>
        protected override void OnMdiChildActivate(EventArgs e)
        {
            try
            {
                base.OnMdiChildActivate(e);
            }
            catch (System.Exception)
            {
                // 子フォームのアクティブ化で発生した例外は無視する
            }
        }
    }
}
