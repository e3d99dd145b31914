/*
 * Edits the contents of selected text marker shapes. Edits can be made in a docked panel (panel1)
 * and in a floating text box placed over the drawing at the text's position. Typing in either
 * control is mirrored into the other, and EditText pushes the panel's format string into every
 * selected Text entity. Where several texts are selected and each links to exactly one entity,
 * EditText rebinds each text's link components to that text's own link target. Links are inserted
 * through a "Link" dropper, a parameter button or the document-settings dialog, and a "Text"
 * dropper copies another text's string. The noEvent flag stops the two controls echoing into each
 * other while one is written in code; Enter commits and returns to picking, and Back undoes or
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Entities.Drawing.DocumentSettings;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Entities.General.Text;
using PointF = ValleLia.Math.PointF;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    //------------------------------
    // 文字編集コマンド
    //------------------------------
    public class TextEdit : Command
    {
        /// <summary>
        /// The selection handed to OnInitialize, filtered down to marker shapes. It is also
        /// assigned to SelectItem, so picks in the drawing change it and OnSelectChangedEntity
        /// reacts to them.
        /// </summary>
        private SelectEntity selectEntity;
        /// <summary>
        /// Docked panel whose StringFormat is the master copy of the text being edited; EditText,
        /// OnEnter and ShowTextBoxPanel all read it.
        /// </summary>
        private TextCreatePanelTextBox panel1;
        /// <summary>
        /// Floating edit box. It is created in OnInitialize, attached to the drawing panel's parent
        /// by ShowTextBoxPanel, detached by RemoveTextBoxPanel, and disposed and set to null in
        /// OnEnd, so handlers test it for null.
        /// </summary>
        private TextBoxPanel textBoxPanel;
        /// <summary>
        /// Last property ID chosen in a link dialog. It is loaded from Settings in
        /// OnSelectChangedEntity, passed back to the next dialog, and saved in OnEnd.
        /// </summary>
        private string onLinkPropertyID;
        /// <summary>
        /// Parameter type paired with onLinkPropertyID, stored and restored the same way.
        /// </summary>
        private string onLinkParameterType;
        /// <summary>
        /// Set to true while one control is being written programmatically, so the selection and
        /// focus handlers skip copying back into the other control.
        /// </summary>
        private bool noEvent = false;

        // リンク文字列の一時退避用
        private Dictionary<uint, DbEntity> backupLinkDict = new Dictionary<uint, DbEntity>();

        //------------------------------
        // コンストラクタ
        //------------------------------
        public TextEdit() : base() { }

        //------------------------------
        // コマンドの状態取得
        //------------------------------
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts disabled. It is enabled when nothing is selected, so the user can pick inside
            // the command, or when at least one selected entity is a Text.
            status.Enabled = false;

            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    // The first Text found is enough; other entity types in the selection neither
                    // enable nor disable the command.
                    if (selectEntity[i].Entity is Text)
                    {
                        //------------------------------
                        // 文字が選択されている場合
                        //------------------------------
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                //------------------------------
                // 文字がない場合
                //------------------------------
                status.Enabled = true;
            }
        }

        //------------------------------
        // 初期化
        //------------------------------
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            //------------------------------
            // マーカー形状以外の要素は除く
            //------------------------------
            UInt32Collection linkIDs = new UInt32Collection();
            // Despite its name, linkIDs collects the entities to drop. This includes every entity
            // that is not an IMarker, or whose IsMarkerShape is not true. For example, a selected
            // Text marker plus a plain line leaves only the Text.
            foreach (SelectedEntity sEnt in selectEntity.Items)
            {
                IMarker marker = sEnt.Entity as IMarker;
                if (marker == null || marker.IsMarkerShape != true)
                {
                    linkIDs.Add(sEnt.Entity.ID);
                }
            }
            // Removal happens after the loop so that selectEntity.Items is not modified while it
            // is being enumerated.
            selectEntity.Remove(linkIDs);

            // ObjectStart records whether the command began on a preselection. OnEnd then keeps
            // the selection, and OnEnter ends the command after the first commit.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            // Events are suppressed while panels are built and handlers are wired; they are
            // switched back on just before returning true.
            noEvent = true;

            // Stored before the multi-edit check because every later handler works on this field.
            this.selectEntity = selectEntity;

            //------------------------------
            // リンク文字の一括編集を行うとファイルを壊すのでここで禁止する
            //------------------------------
            if (CanMultipleEdit(selectEntity) == false)
            {
                // Returning false here happens before either panel is created, so textBoxPanel and
                // panel1 are still null.
                Application.Message.Error("複数の要素に対してリンクされている文字は一括編集できません。");
                return false;
            }

            //------------------------------
            // 文字編集ボックス
            //------------------------------
            textBoxPanel = new TextBoxPanel();
            // Edit mode, with handlers wired so that box text changes, caret moves and focus loss
            // flow into panel1.
            textBoxPanel.EditMode = true;
            // Text typed in the box reaches panel1 through OnTextBoxDialogTextChangedChanged;
            // panel changes come back through TextChanged. Together they keep both controls
            // showing the same format string.
            textBoxPanel.TextChanged += OnTextBoxDialogTextChangedChanged;
            textBoxPanel.SetLinkParameterClickedEvent(LinkParameterClicked);
            textBoxPanel.SelectionChanged += OnSelectionChangedDialog;
            textBoxPanel.TextBoxLostFocus += OnTextBoxLostFocus;

            // コマンド実行中、編集対象以外のObjectを変更させない
            // 画面上に文字ボックスがあるとクリックできに、編集対象以外の文字を編集してしまう
            NotFocusToDrawingPanel = true;

            panel1 = new TextCreatePanelTextBox();

            // Registers panel1 as the command's docked panel, then wires its buttons to the link,
            // document-property and text-dropper handlers.
            AddPanel((Control)panel1, 20);
            panel1.LinkButtonClicked += LinkButtonClicked;
            panel1.LinkDrawingPropertyButtonClicked += LinkDrawingPropertyButtonClicked;
            panel1.TextSpuitClicked += OnTextSpuitClicked;
            panel1.SetLinkParameterClickedEvent(LinkParameterClicked);
            // Panel-side edits run TextChanged, which copies them into the box and applies them to
            // the entities.
            panel1.TextLinkBoxChanged += TextChanged;
            panel1.SelectionChanged += OnSelectionChangedPanel;
            // The auto count-up option is hidden for editing.
            panel1.IsVisibleAutoCountUp = false;
            // From here on, selection and focus handlers are allowed to synchronise the two
            // controls.
            noEvent = false;

            return true;
        }

        public override void OnStart()
        {
            // The text box stays disabled until a text is selected. Assigning SelectItem hands the
            // filtered selection to the picking machinery.
            panel1.LinkButtonChecked = false;
            OperationMessage = "編集する文字を選択します";

            panel1.TextBoxEnable = false;

            SelectItem = this.selectEntity;
        }

        public override void OnEnd()
        {
            //------------------------------
            // 親からのコマンドではクリアしない
            //------------------------------
            if (!ObjectStart)
            {
                // The selection is cleared only when the command started empty; a preselection
                // from a parent command is left intact.
                selectEntity.Clear();
            }
            // Saved under the TextCreate keys, the same keys OnSelectChangedEntity reads, so the
            // next link dialog opens on the last choice.
            Settings.set_String("Cmd.General.TextCreate.OnLinkPropertyID", onLinkPropertyID);
            Settings.set_String("Cmd.General.TextCreate.OnLinkParameterType", onLinkParameterType);

            // Detached from the form before it is disposed, then the field is set to null so later
            // handlers see no box.
            RemoveTextBoxPanel();
            if (textBoxPanel != null)
            {
                textBoxPanel.Dispose();
            }
            textBoxPanel = null;
        }

        /// <summary>
        /// Commits the current edit and returns to picking the next text; with nothing selected it
        /// ends the command.
        /// </summary>
        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                //------------------------------
                // 決定時は文字を確定し自動的に次の文字を処理できるようにする
                //------------------------------
                EditText();
                // EditText has already written the panel format, even an empty one, to the
                // selected texts. Flushing and history recording happen only when the format is
                // non-empty.
                if (!string.IsNullOrEmpty(panel1.StringFormat))
                {
                    // Commits the edited entities. OnBack later looks at FlushCount to choose
                    // between Undo and ending.
                    FlushUpdateEntities();
                    // Called before selectEntity.Clear below, because GetTargetTextEntity indexes
                    // the selection. History stores the resolved String, not the format.
                    Text textEnt = GetTargetTextEntity();
                    if (textEnt != null)
                    {
                        panel1.AddHistory(textEnt.String);
                    }
                }
                // The box is removed and the selection cleared, then SelectItem is reassigned.
                // OnSelectChangedEntity with an empty selection resets the panel and the operation
                // message.
                RemoveTextBoxPanel();

                selectEntity.Clear();
                panel1.LinkButtonChecked = false;
                OperationMessage = "編集する文字を選択します";
                SelectItem = this.selectEntity;
                OnSelectChangedEntity();

                //------------------------------
                // 引数で位置指定された場合は決定時に終了する
                //------------------------------
                if (ObjectStart)
                {
                    // A command started on a preselection finishes after one commit instead of
                    // waiting for the next pick.
                    CommandEnd();
                }
            }
            else
            {
                // Enter with an empty selection ends the command.
                CommandEnd();
            }
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnBack()
        {
            // When edits have been flushed, Back undoes the latest one and reloads the panel and
            // box from the restored selection. Otherwise it sets ReSelectOnEnd and ends.
            if (FlushCount > 0)
            {
                Undo();
                OnSelectChangedEntity();
            }
            else
            {
                ReSelectOnEnd = true;
                CommandEnd();
            }
        }
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only Text entities that are marker shapes can be picked, matching the filter in
            // OnInitialize. A Text that is not a marker shape returns false.
            IMarker marker = entity as IMarker;
            if (marker != null && marker.IsMarkerShape == true)
            {
                return entity is Text;
            }
            return false;
        }

        //------------------------------
        // 選択している要素変更時
        //------------------------------
        public override void OnSelectChangedEntity()
        {
            //------------------------------
            // 文字を選択していない場合
            //------------------------------
            if (selectEntity.Count == 0)
            {
                // Empty selection: the panel is blanked and disabled, and the floating box is
                // detached.
                OperationMessage = "編集する文字を選択します";
                panel1.StringFormat = "";
                panel1.TextBoxEnable = false;
                RemoveTextBoxPanel();
            }
            else
            {

                panel1.TextBoxEnable = true;

                // May be null when the target entity is not a Text; in that case the panel keeps
                // its previous format.
                Text liveEnt = GetTargetTextEntity();
                if (liveEnt != null)
                {
                    // The panel takes the target's format before EditText runs, so EditText copies
                    // it to every other selected text. For example, if A holds "abc" and B holds
                    // "xyz" and B is the target, both end up "xyz", unless a text has a backed-up
                    // single link.
                    panel1.StringFormat = liveEnt.StringFormat;
                }

                //------------------------------
                // リンク文字の一括編集を行うとファイルを壊すのでここで禁止する
                //------------------------------
                if (CanMultipleEdit(selectEntity) == false)
                {
                    // The check is repeated here because picking can add texts after OnInitialize.
                    // The command ends when it fails.
                    Application.Message.Error("複数の要素に対してリンクされている文字は一括編集できません。");
                    CommandEnd();
                }
                else
                {
                    //------------------------------
                    // 単独要素のリンクのみあらかじめリンク先要素をバックアップする
                    // 複数選択時、各文字はそれぞれのリンク先要素の値で編集する
                    //------------------------------
                    BackupSingleLinkIDs();

                    // 編集用文字列を選択している文字に反映する
                    EditText();
                    // By this point the single-link backup has been rebuilt from the current
                    // selection and EditText has applied the panel format with it.
                    OperationMessage = "文字を編集します";

                    string defID = "";
                    // Link dialog defaults are reloaded from Settings each time the selection
                    // changes; an empty string is used when nothing has been saved.
                    onLinkPropertyID = Settings.GetString("Cmd.General.TextCreate.OnLinkPropertyID", defID);

                    string defType = "";
                    onLinkParameterType = Settings.GetString("Cmd.General.TextCreate.OnLinkParameterType", defType);


                    panel1.SelectTextAll();

                    SelectedEntity useSEnt = null;

                    //------------------------------
                    // 編集対象の文字が選択要素内にあれば、それを表示するようにする
                    //------------------------------
                    if (liveEnt != null)
                    {
                        // Matches by ID to find the SelectedEntity that holds the target, so the
                        // box is placed over that text's viewport and drawing panel.
                        foreach (SelectedEntity sEnt in selectEntity.Items)
                        {
                            DbEntity ent = sEnt.Entity;
                            if (ent != null && ent.ID == liveEnt.ID)
                            {
                                useSEnt = sEnt;
                                break;
                            }
                        }
                    }

                    if (useSEnt != null)
                    {
                        ShowTextBoxPanel(useSEnt);
                    }
                    else
                    {
                        //------------------------------
                        // 見つからない場合は最後に選択した要素を表示するようにする
                        //------------------------------
                        int idx = selectEntity.Count - 1;
                        // Fallback when the target is not a Text or was not found: the box is
                        // placed using the last selected entry.
                        ShowTextBoxPanel(selectEntity[idx]);
                    }
                    if (ObjectStart)
                    {
                        // With a preselection, SelectItem is set to null after the box is shown,
                        // whereas OnStart and OnEnter assign the selection to it.
                        SelectItem = null;
                    }
                }
            }
        }
        /// <summary>
        /// Filter for dropper picks. Under "Link" it rejects an entity that is a selected text or
        /// reaches one through linkage items; under any other key only Text and RouteInfomationText
        /// are accepted.
        /// </summary>
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            if (key == "Link")
            {
                DbEntities ents = selectEntity.GetEntities();
                if (ents == null)
                {
                    // Without an entity collection there is nothing to compare against, so the
                    // pick is accepted.
                    return true;
                }
                // A selected text cannot be linked to itself.
                if (ents.Contains(entity.ID))
                {
                    return false;
                }
                UInt32Collection linkIDs = new UInt32Collection();

                // Gathers every ID reachable from the picked entity through linkage items,
                // skipping AutoEnvelope items. For example, if E links to F and F links to
                // selected text T, then T lands in linkIDs and E is rejected.
                int cnt = entity.CountLinkageItem();
                for (int i = 0; i < cnt; i++)
                {
                    LinkageItem item = entity.GetLinkageItem(i);
                    // オーダー毎の文字式オブジェクトは除く
                    if (item.Name.StartsWith("AutoEnvelope"))
                    {
                        continue;
                    }
                    int linkID = (int)item.ID;
                    // Each ID is added before recursing, so every entity is expanded once and
                    // cyclic links terminate.
                    if (!linkIDs.Contains((uint)linkID))
                    {
                        linkIDs.Add((uint)linkID);
                        CheckLinkageIDs((uint)linkID, linkIDs);
                    }
                }
                foreach (uint linkID in linkIDs)
                {
                    if (ents.Contains(linkID))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                //-------------------------------
                // 文字が選択されている場合
                //-------------------------------
                if (entity is Text)
                {
                    // Plain texts can be sampled by the "Text" dropper.
                    return true;
                }
                //-------------------------------
                // 里程情報の文字が選択されている場合
                //-------------------------------
                if (entity is RouteInfomationText)
                {
                    // Route information texts are accepted too; OnSpuitedEntity converts their
                    // slope symbols.
                    return true;
                }
                return false;
            }
        }

        //------------------------------
        // 属性吸い上げイベント処理
        //------------------------------
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (key == "Link")
            {
                //------------------------------
                // リンク選択の場合のみリンクダイアログを開く　文字列吸い上げは行わない
                //------------------------------
                if (! CanSpuitLinkForMultiSelect(entity))
                {
                    // The picked entity is refused when it is not the single entity already linked
                    // in a multi-selection. The link button is released and focus returns to the
                    // panel.
                    Application.Message.Error("複数の要素に対してリンクされている文字は一括編集できません。");
                    panel1.LinkButtonChecked = false;
                    panel1.SetFocus();
                    return;
                }

                // The dialog opens on the picked entity, preselecting the last property and
                // parameter type used.
                TextLinkDialog dlg = new TextLinkDialog();
                dlg.dbEntity = entity;
                dlg.propertyID = onLinkPropertyID;
                dlg.parameterType = onLinkParameterType;

                // ダイアログ表示時のパラメーター設定や文字列設定で座標情報の関数を処理しないよう、フィルター処理を行う
                DrawingInfoTargets org = DrawingInfoTarget;
                // Restored after the dialog to the value saved in org.
                DrawingInfoTarget = DrawingInfoTargets.None;

                // Accepted either on an OK result or when the dialog sets its own dialogResultIsOK
                // flag.
                if ((DialogResult.OK == Application.ModalDialog.Show(dlg)) || dlg.dialogResultIsOK)
                {
                    this.onLinkPropertyID = dlg.selectParameter;
                    onLinkParameterType = dlg.selectParameterType;

                    // ドキュメント内容の取得
                    string id = dlg.selectParameter;
                    // The chosen property's PropertyInfo is looked up by ID and its current text
                    // read from the picked entity.
                    PropertyInfo pi = Application.PropertyInfos[id];
                    string parameterType = dlg.selectParameterType;
                    string content = dlg.dbEntity.GetPropertyText(pi, parameterType);
                    //------------------------------
                    // カスタム情報が入っていない場合のみ、カスタム情報の書式に置き換える
                    //------------------------------
                    if (string.IsNullOrEmpty(content))
                    {
                        // An empty property value becomes a placeholder of the property name in
                        // braces. For example, a property named Width with no value inserts
                        // "{Width}".
                        content = "{" + pi.Name + "}";
                    }

                    // リンクの挿入
                    if (pi.ID.StartsWith("DrawingInfo"))
                    {
                        // DrawingInfo properties are linked against the current layout ID, while
                        // every other property is linked against the picked entity's ID.
                        string propID = pi.ID;
                        string handle = "";

                        panel1.InsertValue(handle, CurrentLayoutID, propID, parameterType, content);
                    }
                    else
                    {
                        string linkID = pi.ID;
                        string handle = "";

                        panel1.InsertValue(handle, dlg.dbEntity.ID, linkID, parameterType, content);
                    }

                    if (textBoxPanel != null)
                    {
                        // The box is refreshed with noEvent held, so its selection change is not
                        // copied back into the panel.
                        noEvent = true;
                        textBoxPanel.SetFocus();
                        textBoxPanel.SetTextBoxTextNoEvent(panel1.StringFormat);
                        textBoxPanel.SetSelectoinNoEvent(panel1.EditSelectionStart);
                        noEvent = false;
                    }
                }

                // Runs on both accept and cancel.
                DrawingInfoTarget = org;
            }
            else if (key == "Text")
            {
                //------------------------------
                // 文字列吸い上げの場合
                //------------------------------
                Text srcEnt = entity as Text;
                if (srcEnt != null)
                {
                    // 文字は全置き換えとする
                    panel1.StringFormat = srcEnt.String;
                    // A text pick replaces the whole format with the source's resolved String, so
                    // links in the source are not carried over. The box is updated only when
                    // visible, with the caret at 0.
                    if (textBoxPanel != null && textBoxPanel.Visible)
                    {
                        textBoxPanel.SetFocus();
                        textBoxPanel.SetTextBoxTextNoEvent(srcEnt.String);
                        textBoxPanel.SetSelectoinNoEvent(0);
                    }
                }
                else
                {
                    //------------------------------
                    // 里程の場合
                    //------------------------------
                    RouteInfomationText riEnt = entity as RouteInfomationText;
                    if (riEnt != null)
                    {
                        // Route information strings pass through ConvertSlopeSymbol before being
                        // placed in the panel.
                        panel1.StringFormat = StringConvert.ConvertSlopeSymbol(riEnt.String);
                        if (textBoxPanel != null && textBoxPanel.Visible)
                        {
                            textBoxPanel.SetFocus();
                            textBoxPanel.SetTextBoxTextNoEvent(panel1.StringFormat);
                            textBoxPanel.SetSelectoinNoEvent(0);
                        }
                    }
                }
            }

            // 文字列を編集
            EditText();
            // Reached after either dropper unless the multi-select link check returned early.
            // EditText has applied the new format to all selected texts; here the button is
            // released and focus returns to the panel.
            panel1.LinkButtonChecked = false;
            panel1.SetFocus();
        }

        //------------------------------
        // 吸い上げ停止イベント
        //------------------------------
        public override void OnCancelSpuitEntity(string key)
        {
            // Cancelling a dropper only releases the toggle button; the text is left unchanged.
            panel1.LinkButtonChecked = false;
        }

        public override void OnCurrentLayoutChanged()
        {
            // While the box is on screen, a layout change commits the edit exactly as Enter does.
            if (textBoxPanel != null && textBoxPanel.Visible == true && textBoxPanel.Parent != null)
            {
                OnEnter();
            }
        }

        #region =[ 文章の入力・編集 ]=================================================

        public void OnSelectionChangedDialog(object sender, EventArgs e)
        {
            if (noEvent == false)
            {
                var tPnl = textBoxPanel;
                if (tPnl != null)
                {
                    // Caret moves in the box are mirrored into the panel unless a programmatic
                    // update holds noEvent.
                    panel1.SetSelectoinNoEvent(textBoxPanel.EditSelectionStart);
                }
            }
        }

        public void OnSelectionChangedPanel(object sender, EventArgs e)
        {
            if (noEvent == false)
            {
                var tPnl = textBoxPanel;
                if (tPnl != null)
                {
                    // Panel caret moves are mirrored into the box only when the box does not have
                    // focus, so typing in the box is not disturbed.
                    if (textBoxPanel.IsTextBoxFocused() == false)
                    {
                        textBoxPanel.SetSelectoinNoEvent(panel1.EditSelectionStart);
                    }
                }
            }
        }

        //------------------------------
        // 文字列の編集
        //------------------------------
        void EditText()
        {
            // The panel format is split into components once and reused for each text. Texts with
            // a backed-up single link have their link components re-pointed to their own target,
            // with values reread from that target; all others receive the panel format verbatim.
            List<StringConvert.FormatComponent> formatList = StringConvert.DivStringFormat(panel1.StringFormat);
            foreach (Text textEnt in selectEntity.GetEntities().Values.OfType<Text>())
            {
                if (textEnt != null)
                {
                    if (backupLinkDict.ContainsKey(textEnt.ID))
                    {
                        //------------------------------
                        // 単独要素リンクの文字はバックアップしたリンク先要素の値で扱う
                        //------------------------------
                        DbEntity linkEnt = backupLinkDict[textEnt.ID];
                        foreach (StringConvert.FormatComponent fmt in formatList)
                        {
                            if (fmt.EntityID != null)
                            {
                                // For example, if the panel links to entity 10's property and text
                                // B's backup is entity 20, B's component becomes entity 20 with
                                // 20's property text. Text A, backed up to 10, keeps 10.
                                fmt.EntityID = linkEnt.ID.ToString();
                            }
                            if (!string.IsNullOrEmpty(fmt.PropertyID))
                            {
                                fmt.Value = linkEnt.GetPropertyText(fmt.PropertyID, fmt.ParameterType);
                            }
                        }
                        textEnt.StringFormat = StringConvert.JoinStringFormat(formatList);
                    }
                    else
                    {
                        textEnt.StringFormat = panel1.StringFormat;
                    }
                }
            }

            // Redraws so that the changed texts show immediately.
            Invalidate();
        }

        //------------------------------
        // 複数編集が可能かどうかを返す
        //------------------------------
        private bool CanMultipleEdit(SelectEntity selectEntity)
        {
            // Returns false only when two or more Texts are selected and at least one of them
            // links to two or more entities. A single text with many links, or several texts with
            // at most one link each, passes.
            var linkTexts = selectEntity.GetEntities()
                .OfType<Text>();
            //----------------------------------
            // リンク文字が一つのみの場合はOK
            //----------------------------------
            if (linkTexts.Count() >= 2)
            {
                foreach (Text textEnt in linkTexts)
                {
                    if (textEnt.GetLinkTextEntityIDs().Count >= 2)
                    {
                        //------------------------------
                        // 複数要素に紐づいたリンク文字がある場合はFalse
                        //------------------------------
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// With two or more texts selected, the picked entity must be one of the entities already
        /// linked in the box text. For example, if the box links entity 10, picking 10 passes and
        /// picking 11 fails.
        /// </summary>
        bool CanSpuitLinkForMultiSelect(DbEntity entity)
        {
            //----------------------------------
            // リンク文字が一つのみの場合はOK
            //----------------------------------
            if (selectEntity.GetEntities().OfType<Text>().Count() >= 2)
            {
                UInt32Collection ids = new UInt32Collection();

                if (textBoxPanel != null)
                {
                    // Reads the box's own text rather than panel1.StringFormat. With no box, ids
                    // stays empty and any entity passes.
                    List<StringConvert.FormatComponent> formatList = StringConvert.DivStringFormat(textBoxPanel.TextBoxText);
                    foreach (var fmt in formatList)
                    {
                        if (fmt.LinkName != null && fmt.EntityID != null)
                        {
                            uint id = StringConvert.ToUInt32(fmt.EntityID);
                            // An entity ID that converts to 0 is not counted, and duplicates are
                            // collapsed.
                            if (id != 0 && !ids.Contains(id))
                            {
                                ids.Add(id);
                            }
                        }
                    }
                }

                //----------------------------------
                // リンクされた単独要素があれば、それ以外の要素はNG
                // （リンク文字が１要素以外とリンクされる状態を回避するため）
                //----------------------------------
                if (ids.Count > 0 && !ids.Contains(entity.ID))
                {
                    return false;
                }
            }
            return true;
        }

        //------------------------------
        // 単独要素リンクの文字のリンク先要素を退避する
        //------------------------------
        private void BackupSingleLinkIDs()
        {
            // Rebuilt from scratch on each selection change. It is filled only when two or more
            // texts are selected, so single-text editing always copies the panel format verbatim.
            backupLinkDict.Clear();
            var texts = selectEntity.GetEntities().OfType<Text>();
            if (texts.Count() >= 2)
            {
                foreach (Text textEnt in texts)
                {
                    List<uint> linkIDs = ((Text)textEnt).GetLinkTextEntityIDs();
                    // Only texts linking exactly one entity are backed up; texts with no links or
                    // several links are skipped.
                    if (linkIDs.Count != 1)
                    {
                        continue;
                    }

                    // Entries are added only when the target still resolves, so EditText never
                    // dereferences a missing target.
                    DbEntity linkEnt = FindEntity(linkIDs[0]);
                    if (linkEnt != null)
                    {
                        backupLinkDict[textEnt.ID] = linkEnt;
                    }
                }
            }
        }

        //------------------------------
        // 編集対象の文字要素取得
        //------------------------------
        private Text GetTargetTextEntity()
        {
            // Callers invoke this only with a non-empty selection, because the fallback indexes
            // selectEntity.Count - 1.
            Text textEnt = null;

            // 右クリックで選択された要素（TrackerParam）を優先する
            if (selectEntity.Count > 0 && selectEntity.TrackerParam != null)
            {
                // A TrackerParam entity that is a Text takes priority; otherwise the last selected
                // entry is used if it is a Text, else null.
                var ent = selectEntity.TrackerParam.Entity as Text;
                if (ent != null)
                {
                    return ent;
                }
            }

            if (textEnt == null)
            {
                //------------------------------
                // 最後に選択した要素を使う
                //------------------------------
                int lastIdx = selectEntity.Count - 1;
                textEnt = selectEntity[lastIdx].Entity as Text;
                if (textEnt != null)
                {
                    return textEnt;
                }
            }
            return textEnt;
        }

        //------------------------------
        // 文字パネルイベント処理
        //------------------------------
        private void LinkButtonClicked(object sender, EventArgs e)
        {
            // Toggles the "Link" dropper, whose picks are routed to the Link branches of
            // OnSpuitingEntity and OnSpuitedEntity.
            if (panel1.LinkButtonChecked)
            {
                CancelSpuit();
                panel1.LinkButtonChecked = false;
            }
            else
            {
                StartSpuit("Link", "リンクする要素を選択します", "SelectEntityLink");
                panel1.LinkButtonChecked = true;
            }
        }
        //------------------------------
        // リンクしたパラメーターボタン項目が押された場合
        //------------------------------
        private void LinkParameterClicked(object sender, EventArgs e)
        {
            // Raised by a link button inside the text. The chosen link replaces the one at
            // button.onLinkIndex through SetAtValue instead of being inserted at the caret.
            TextLinkBox button = (TextLinkBox)sender;

            TextLinkDialog dlg = new TextLinkDialog();

            // ダイアログ表示時のパラメーター設定や文字列設定で座標情報の関数を処理しないよう、フィルター処理を行う
            DrawingInfoTargets org = DrawingInfoTarget;
            DrawingInfoTarget = DrawingInfoTargets.None;

            //------------------------------
            // 対象物の設定
            //------------------------------
            if (button.onLinkPropertyID.StartsWith("DrawingInfo"))
            {
                // DrawingInfo links are edited against the document settings entity, not a drawing
                // entity.
                dlg.dbEntity = GetDocumentSettingsEntity();
            }
            else if (button.onLinkPropertyID.StartsWith("RoomSpecificationText"))
            {
                // 一括編集によって整合が取れなくなる場合がある
                Application.MessageBox.ShowWarning("部屋諸元のリンクは変更できません。");
                // Room specification links are refused with a warning, and no dialog opens.
                return;
            }
            else
            {
                // Any other link is edited against its linked entity; when that entity cannot be
                // found, the block below is skipped.
                dlg.dbEntity = FindEntity(button.onLinkEntityID);
            }

            dlg.propertyID = button.onLinkPropertyID;
            dlg.parameterType = button.onLinkParameterType;

            // When the linked entity is not found, no dialog is shown; the filter is restored
            // either way.
            if (dlg.dbEntity != null)
            {
                if (DialogResult.OK == Application.ModalDialog.Show(dlg) || dlg.dialogResultIsOK)
                {
                    // ドキュメント内容の取得
                    string id = dlg.selectParameter;
                    PropertyInfo pi = Application.PropertyInfos[id];
                    string parameterType = dlg.selectParameterType;
                    string content = dlg.dbEntity.GetPropertyText(pi, parameterType);
                    //------------------------------
                    // カスタム情報が入っていない場合のみ、カスタム情報の書式に置き換える
                    //------------------------------
                    if (string.IsNullOrEmpty(content))
                    {
                        content = "{" + pi.Name + "}";
                    }

                    // リンクの挿入
                    if (pi.ID.StartsWith("DrawingInfo"))
                    {
                        string propID = pi.ID;
                        string handle = "";

                        // As on insertion, DrawingInfo links are stored against the current layout
                        // ID and other links against the dialog entity's ID.
                        panel1.SetAtValue(button.onLinkIndex, handle, CurrentLayoutID, propID, parameterType, content);
                    }
                    else
                    {
                        string linkID = pi.ID;
                        string handle = "";

                        panel1.SetAtValue(button.onLinkIndex, handle, dlg.dbEntity.ID, linkID, parameterType, content);
                    }

                    // noEvent stays on across the box refresh, refocusing the clicked button, and
                    // EditText, so none of these trigger the caret mirroring handlers.
                    noEvent = true;
                    if (textBoxPanel != null)
                    {
                        textBoxPanel.SetFocus();
                        textBoxPanel.SetTextBoxTextNoEvent(panel1.StringFormat);
                        textBoxPanel.SetSelectoinNoEvent(panel1.EditSelectionStart);
                    }
                    if (sender != null)
                    {
                        var ctrl = sender as Control;
                        if (ctrl != null)
                        {
                            ctrl.Focus();
                        }
                    }
                    EditText();
                    noEvent = false;
                }
                else
                {
                    // A cancelled dialog only returns focus to the panel.
                    panel1.SetFocus();
                }
            }
            DrawingInfoTarget = org;
        }
        /// <summary>
        /// Panel-to-box path. The box text is set, the entities are updated, the panel caret is
        /// copied back, and focus returns to the panel. Nothing happens when there is no box.
        /// </summary>
        private void TextChanged(object sender, EventArgs e)
        {
            if (textBoxPanel != null)
            {
                noEvent = true;
                textBoxPanel.SetFocus();
                textBoxPanel.SetTextBoxTextNoEvent(panel1.StringFormat);
                EditText();
                textBoxPanel.SetSelectoinNoEvent(panel1.EditSelectionStart);
                panel1.Focus();
                noEvent = false;
            }
        }

        //------------------------------
        // 文字コンテキストメニュー項目処理（他の文字を編集）
        //------------------------------
        private void ClickContextMenuItem_EditOther(object sender, EventArgs e)
        {
            // Commits like OnEnter and returns to picking. The box stays attached, no history is
            // recorded and the command never ends.
            EditText();
            if (!string.IsNullOrEmpty(panel1.StringFormat))
            {
                FlushUpdateEntities();
            }
            selectEntity.Clear();
            panel1.LinkButtonChecked = false;
            OperationMessage = "編集する文字を選択します";
            SelectItem = selectEntity;
        }

        /// <summary>
        /// Depth-first walk over linkage items that appends each not-yet-seen ID to linkIDs. IDs
        /// that FindEntity cannot resolve are still added but not expanded; for example, 5 → 6 → 7
        /// adds 6 and 7 even if 7 is missing.
        /// </summary>
        private void CheckLinkageIDs(uint entID, UInt32Collection linkIDs)
        {
            DbEntity ent = FindEntity(entID);
            if (ent != null)
            {
                int cnt = ent.CountLinkageItem();
                for (int i = 0; i < cnt; i++)
                {
                    LinkageItem item = ent.GetLinkageItem(i);

                    // オーダー毎の文字式オブジェクトは除く
                    if (item.Name.StartsWith("AutoEnvelope"))
                    {
                        continue;
                    }

                    int linkID = (int)item.ID;
                    if (!linkIDs.Contains((uint)linkID))
                    {
                        linkIDs.Add((uint)linkID);
                        CheckLinkageIDs((uint)linkID, linkIDs);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Places the box over the given text. It computes the text's anchor, converts it to screen
        /// coordinates, shifts by alignment, and attaches the box in front of the drawing panel's
        /// siblings.
        /// </summary>
        private void ShowTextBoxPanel(SelectedEntity ent)
        {
            if (textBoxPanel != null)
            {
                // Detached before placement so the box can be re-positioned for a new target.
                RemoveTextBoxPanel();

                Viewport vp = ent.Viewport;
                DrawingPanel drawingPanel = ent.DrawingPanel;

                Text textEnt = ent.Entity as Text;
                if (textEnt != null)
                {
                    Point pt = new Point();
                    // For ViewScale texts inside a viewport, the offset is rotated into the
                    // viewport's plane by the matrix built from its normal and vector. Other texts
                    // add the offset unchanged, and a viewport point is then mapped to paper.
                    if (vp != null && textEnt.TextType == ValleLia.Primitives.Text.DrawingType.ViewScale)
                    {
                        Matrix matrix = Matrix.FromPlane(vp.Normal, vp.Vector);

                        Point plus = textEnt.Offset * matrix;
                        pt = textEnt.BasePoint + plus;
                    }
                    else
                    {
                        Point plus = textEnt.Offset;
                        pt = textEnt.BasePoint + plus;
                    }
                    if (vp != null)
                    {
                        pt = vp.PointToPaper(pt);
                    }

                    //----------------------
                    // 編集ボックスの位置計算
                    //----------------------
                    if (drawingPanel == null || !drawingPanel.Visible)
                    {
                        // Falls back to the current drawing panel when the entity's own panel is
                        // missing or hidden.
                        drawingPanel = CurrentDrawingPanel;
                    }

                    //------------------------------
                    // リンクされたテキスト編集対象の文字列を取得する
                    //------------------------------
                    StringCollection arrStr = new StringCollection();
                    StringCollection arrLinkID = new StringCollection();
                    StringCollection arrPropKey = new StringCollection();
                    StringCollection arrParameterType = new StringCollection();
                    StringCollection arrPropContent = new StringCollection();

                    // Splits the format into five parallel collections with one entry per
                    // component. Link components carry an entity ID, property key, parameter type
                    // and content.
                    StringConvert.DivStringFormat(panel1.StringFormat, arrStr, arrLinkID, arrPropKey, arrParameterType, arrPropContent);

                    //------------------------------
                    // 表示内容をプロパティに基づいて更新する
                    //------------------------------
                    for (int i = 0; i < arrStr.Count; i++)
                    {
                        // For link components whose target still exists but whose property text is
                        // empty, the content is set to the "{Name}" placeholder. Other components
                        // keep their content.
                        if (!string.IsNullOrEmpty(arrLinkID[i]))
                        {
                            DbEntity linkEnt = FindEntity(StringConvert.ToUInt32(arrLinkID[i]));
                            if (linkEnt != null)
                            {
                                PropertyInfo info = Application.PropertyInfos[arrPropKey[i]];

                                if (string.IsNullOrEmpty(linkEnt.GetPropertyText(info, arrParameterType[i])))
                                {
                                    arrPropContent[i] = "{" + info.Name + "}";
                                }
                            }
                        }
                    }

                    //------------------------------
                    // テキストボックス作成
                    //------------------------------
                    panel1.StringFormat = StringConvert.JoinStringFormat(arrStr, arrLinkID, arrPropKey, arrParameterType, arrPropContent);
                    // The rebuilt format is written back to the panel and into the box without
                    // raising events. The box is sized from the text because the offsets below use
                    // its size.
                    textBoxPanel.SetTextBoxTextNoEvent(panel1.StringFormat);
                    textBoxPanel.ResizeFromText();

                    PointF target = pt;
                    // Document point to window point to screen point; the box is later placed in
                    // the parent's client coordinates.
                    System.Drawing.Point point = drawingPanel.PointToWindow(target);
                    System.Drawing.Point control = drawingPanel.PointToScreen(point);

                    // 文字位置に応じてのずらし
                    switch (textEnt.BaseAlignment)
                    {
                        // Shifts the box according to the text's alignment. For a 200×40 box,
                        // Center moves it by (-100, -20) and RightTop by (-200, -40); LeftBottom
                        // leaves it at the anchor.
                        case Alignment.LeftTop:
                            {
                                control.Offset(0, -textBoxPanel.Height);
                                break;
                            }
                        case Alignment.Top:
                            {
                                control.Offset(textBoxPanel.Width / -2, -textBoxPanel.Height);
                                break;
                            }
                        case Alignment.RightTop:
                            {
                                control.Offset(-textBoxPanel.Width, -textBoxPanel.Height);
                                break;
                            }
                        case Alignment.Left:
                            {
                                control.Offset(0, textBoxPanel.Height / -2);
                                break;
                            }
                        case Alignment.Center:
                            {
                                control.Offset(textBoxPanel.Width / -2, textBoxPanel.Height / -2);
                                break;
                            }
                        case Alignment.Right:
                            {
                                control.Offset(-textBoxPanel.Width, textBoxPanel.Height / -2);
                                break;
                            }
                        case Alignment.LeftBottom:
                            {
                                break;
                            }
                        case Alignment.Bottom:
                            {
                                control.Offset(textBoxPanel.Width / -2, 0);
                                break;
                            }
                        case Alignment.RightBottom:
                            {
                                control.Offset(-textBoxPanel.Width, 0);
                                break;
                            }
                    }

                    // Converted into the client coordinates of the drawing panel's parent, because
                    // the box becomes that parent's child.
                    System.Drawing.Point location = drawingPanel.Parent.PointToClient(control);

                    textBoxPanel.Location = location;

                    Control container = textBoxPanel;
                    drawingPanel.Parent.Controls.Add(container);
                    // Index 0 puts the box at the front of the z-order, above the drawing panel.
                    drawingPanel.Parent.Controls.SetChildIndex(container, 0);

                    // Resized again after being attached, then focused.
                    textBoxPanel.ResizeFromText();
                    textBoxPanel.SetFocus();

                    // キャレット位置を初期化する
                    int selectionIdx = textBoxPanel.EditSelectionStart;
                    // Setting the caret to 0 and then back to its saved index forces the box to
                    // re-place the caret.
                    textBoxPanel.SetSelectoinNoEvent(0);
                    textBoxPanel.SetSelectoinNoEvent(selectionIdx);

                    //------------------------------
                    // 複数行ではない文字列が入っていれば全選択する
                    //------------------------------
                    if (!string.IsNullOrEmpty(panel1.StringFormat))
                    {
                        string multiLine = "\n";
                        // A non-empty single-line string is fully selected so typing replaces it;
                        // text containing a line break keeps the caret.
                        if (!panel1.StringFormat.Contains(multiLine))
                        {
                            textBoxPanel.EditSelectAll();
                            textBoxPanel.SetFocus();
                        }
                    }
                }
            }
        }

        #region =[ 文字入力BOX ]=================================================
        private void OnTextBoxDialogTextChangedChanged(string text)
        {
            // 文字列が変更になった
            if (textBoxPanel != null && panel1.StringFormat != text)
            {
                // Box-to-panel path. The panel is updated only when the text differs, using its
                // NoEvent setters, and the caret is copied across.
                panel1.SetStringFormatNoEvent(text);
                panel1.SetSelectoinNoEvent(textBoxPanel.EditSelectionStart);
            }
        }

        private void RemoveTextBoxPanel()
        {
            if (textBoxPanel != null)
            {
                // Detaches the box from the form without disposing it, so ShowTextBoxPanel can
                // attach it again; focus goes back to the current drawing panel.
                textBoxPanel.Parent = null;
                //モードレスコマンドだと下のPanelにフォーカスが変わっているのでDrawingPanelにフォーカスを戻します
                if (CurrentDrawingPanel != null)
                {
                    CurrentDrawingPanel.Focus();
                }
            }
        }

        /// <summary>
        /// 文字ボックスのフォーカスが離れた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextBoxLostFocus(object sender, EventArgs e)
        {
            if (textBoxPanel != null && textBoxPanel.Visible == true && noEvent == false)
            {
                noEvent = true;
                // On losing focus, the box's caret position is copied into the panel while it is
                // visible, under noEvent.
                panel1.EditSelectionStart = textBoxPanel.EditSelectionStart;
                noEvent = false;
            }
        }
        #endregion

        #region ドキュメント属性からの文字入力
        // ドキュメント属性　リンク文字入力
        private void LinkDrawingPropertyButtonClicked(object sender, EventArgs e)
        {
            if (IsSpuiting())
            {
                // Any running dropper is cancelled, and the button stays checked while the
                // document-settings dialog is open.
                CancelSpuit();
            }

            panel1.LinkButtonChecked = true;
            TextLinkDialog dlg = new TextLinkDialog();
            DocumentSettings ds = GetDocumentSettingsEntity();

            // ダイアログ表示時のパラメーター設定や文字列設定で座標情報の関数を処理しないよう、フィルター処理を行う
            DrawingInfoTargets org = DrawingInfoTarget;
            DrawingInfoTarget = DrawingInfoTargets.None;

            dlg.dbEntity = ds;
            if (ds != null)
            {
                // Same insertion flow as a Link pick, but the dialog targets the document settings
                // entity. The filter and the button are restored only when that entity exists.
                if (DialogResult.OK == Application.ModalDialog.Show(dlg) || dlg.dialogResultIsOK)
                {
                    onLinkPropertyID = dlg.selectParameter;
                    onLinkParameterType = dlg.selectParameterType;

                    // ドキュメント内容の取得
                    string id = dlg.selectParameter;
                    PropertyInfo pi = Application.PropertyInfos[id];
                    string parameterType = dlg.selectParameterType;
                    string content = dlg.dbEntity.GetPropertyText(pi, parameterType);
                    //------------------------------
                    // カスタム情報が入っていない場合はカスタム情報の書式に置き換える
                    //------------------------------
                    if (string.IsNullOrEmpty(content))
                    {
                        content = "{" + pi.Name + "}";
                    }

                    // リンクの挿入
                    if (pi.ID.StartsWith("DrawingInfo"))
                    {
                        string propID = pi.ID;
                        string handle = "";

                        panel1.InsertValue(handle, CurrentLayoutID, propID, parameterType, content);
                    }
                    else
                    {
                        string linkID = pi.ID;
                        string handle = "";

                        panel1.InsertValue(handle, dlg.dbEntity.ID, linkID, parameterType, content);
                    }

                    if (textBoxPanel != null && textBoxPanel.Visible == true)
                    {
                        noEvent = true;
                        textBoxPanel.SetFocus();
                        textBoxPanel.SetTextBoxTextNoEvent(panel1.StringFormat);
                        textBoxPanel.SetSelectoinNoEvent(panel1.EditSelectionStart);
                        noEvent = false;
                    }

                }

                DrawingInfoTarget = org;
                panel1.LinkButtonChecked = false;
            }
        }

        // 文字吸い上げ
        private void OnTextSpuitClicked(object sender, EventArgs e)
        {
            // A click while the "Text" dropper runs cancels it; otherwise the Text dropper starts
            // and the button is checked.
            if (IsSpuiting() && "Text" == GetSpuitKey())
            {
                CancelSpuit();
                panel1.LinkButtonChecked = false;
            }
            else
            {
                StartSpuit("Text", "文字内容を参照する文字を選択します", "Dropper");
                panel1.LinkButtonChecked = true;
            }
        }

        #endregion
    }
}
