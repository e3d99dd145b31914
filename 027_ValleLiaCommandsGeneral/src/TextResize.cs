/*
 * An interactive command that edits the font attributes of Text and RouteInfomationText entities:
 * font name, size, ratio, bold, italic, line and character spacing, margins and standard scale.
 * OnInitialize trims the incoming selection to marker-shape entities and sets ObjectStart when any
 * remain, and the trimmed selection is kept in the selectEntity field. OnEnter, or a dropper pick
 * through OnSpuitedEntity, then calls TextResizeEntities. That method prefills a TextResizeDialog
 * with the values the targets share and writes the accepted values back to every selected
 * text-like entity before flushing. OnBack either undoes a flushed change or ends the command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    public class TextResize : Command
    {
        #region メンバ変数
        /// <summary>
        /// The selection trimmed in OnInitialize; OnStart, OnEnd, OnEnter and TextResizeEntities
        /// all read it, so it stays null until OnInitialize has run.
        /// </summary>
        SelectEntity selectEntity = null;
        ValleLia.Databases.DbEntities entities = null;
        #endregion
        #region コンストラクタ
        public TextResize()
        {
        }
        #endregion
        #region コマンド状態表示
        /// <summary>
        /// Enables the command when nothing is selected, which lets the user pick texts afterwards,
        /// or when at least one selected entity is a Text or RouteInfomationText. Example: for a
        /// selection of a line and then a Text, the loop skips index 0, finds the Text at index 1,
        /// sets Enabled and breaks. A selection holding only other entity types leaves the command
        /// disabled.
        /// </summary>
        static public void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts disabled; only a text-like entity found by the loop, or an empty selection,
            // turns it on.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                //  文字を含んでいるか。
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    // 文字
                    Text text = selectEntity[i].Entity as Text;
                    if (text != null)
                    {
                        status.Enabled = true;
                        break;
                    }
                    // 経路情報文字
                    RouteInfomationText routeInfomationText = selectEntity[i].Entity as RouteInfomationText;
                    if (routeInfomationText != null)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                // An empty selection is allowed because texts can still be picked while the
                // command runs.
                status.Enabled = true;
            }
        }
        #endregion
        #region 初期化
        /// <summary>
        /// Drops every selected entity that is not an IMarker with IsMarkerShape set, then records
        /// in ObjectStart whether anything is left. It always returns true.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 選択物でマーカー形状以外を除く。
            UInt32Collection removeIds = new UInt32Collection();
            foreach (SelectedEntity selectedEntity in selectEntity.Items)
            {
                IMarker marker = selectedEntity.Entity as IMarker;
                if (marker == null || !marker.IsMarkerShape)
                {
                    removeIds.Add(selectedEntity.Entity.ID);
                }
            }
            // IDs are collected during the loop and removed in one call afterwards, so Items is
            // not changed while it is being enumerated.
            selectEntity.Remove(removeIds);

            // True when the command begins with objects already selected. In that case OnEnter and
            // OnSpuitedEntity end the command after one successful run, and OnEnd leaves the
            // selection alone.
            ObjectStart = (selectEntity.Count > 0) ? true : false; 

            this.selectEntity = selectEntity;
            return true;
        }

        #endregion
        #region 開始
        /// <summary>
        /// Shows the prompt and passes the stored selection to SelectItem; entities accepted by
        /// OnSelectingEntity are the ones that reach TextResizeEntities.
        /// </summary>
        public override void OnStart()
        {
            OperationMessage = "サイズを変更する文字を選択します";
            SelectItem = selectEntity;
        }
        #endregion
        #region 終了
        public override void OnEnd()
        {
            // A command started without objects clears whatever was selected during it; one
            // started with objects leaves the selection as it is.
            if (!ObjectStart)
            {
                selectEntity.Clear();
            }
            // Keeps this command object reachable until this point of the call; the same call
            // closes several methods below.
            GC.KeepAlive(this);
        }
        #endregion
        #region モード変更
        public override void OnModeChanged()
        {
        }
        #endregion
        #region 右クリックメニュー表示
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        #endregion
        #region 確定
        /// <summary>
        /// With a non-empty selection it runs the dialog and ends the command only when
        /// TextResizeEntities returns true and ObjectStart is set. False comes back only when the
        /// dropper was chosen, so the command stays open for the pick. A cancelled dialog also
        /// returns true, so an object-started command still ends. An empty selection ends the
        /// command at once.
        /// </summary>
        public override void OnEnter()
        {
            if (selectEntity.Count > 0)
            {
                if (TextResizeEntities(null))
                {
                    if (ObjectStart)
                    {
                        CommandEnd();
                    }
                }
            }
            else
            {
                CommandEnd();
            }
        }
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        #endregion
        #region 戻る
        /// <summary>
        /// If FlushCount shows that an update has been flushed, it undoes the last change and then
        /// calls OnSelectChangedEntity. Otherwise it sets ReSelectOnEnd and ends the command.
        /// </summary>
        public override void OnBack()
        {
            if (FlushCount > 0)
            {
                Undo();    // アンドゥ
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
            GC.KeepAlive(this);
        }
        #endregion
        #region 文字タイプチェンジ
        /// <summary>
        /// Works in two passes. The first pass runs over the targets: only the given entity after a
        /// dropper pick, or the whole selection when entity is null. It copies the attributes of
        /// the first text-like target and marks an attribute as mixed once any later target differs
        /// from it. The dialog is then prefilled with the attributes that are not mixed. The second
        /// pass always writes to the whole selection, never to the dropper entity.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool TextResizeEntities(DbEntity entity)
        {
            string fontName = null;
            double textSize = 0;
            double textRatio = 0;
            bool bold = false;
            bool italic = false;
            double lineVacancy = 0;
            double charVacancy = 0;
            double verticalMargin = 0;
            double horizonMargin = 0;
            double standardScale = 0;

            // Only a text-like target uses up firstInit, because other entity types are skipped.
            // If no target is text-like, no flag is ever set and the dialog receives a null font
            // name, zeros and false.
            bool firstInit = true;
            bool fontNameMixed = false;
            bool textSizeMixed = false;
            bool textRatioMixed = false;
            bool boldMixed = false;
            bool italicMixed = false;
            bool lineVacancyMixed = false;
            bool charVacancyMixed = false;
            bool verticalMarginMixed = false;
            bool hrizonMarginMixed = false;
            bool standardScaleMixed = false;

            DbEntities entities = selectEntity.GetEntities();
            DbEntities targetEntities = null;

            // After a dropper pick the dialog shows exactly the reference entity's attributes,
            // while entities still holds the selection that will be written.
            if (entity != null)
            {
                targetEntities = new DbEntities();
                targetEntities.Add(entity);
            }
            else
            {
                targetEntities = entities;
            }

            // Each Mixed flag only goes from false to true. Example: sizes 2.5, 3.0 and 2.5 set
            // textSizeMixed at the second text, and the third text cannot clear it, so
            // form.TextSize is left at the dialog's own value.
            foreach (DbEntity target in targetEntities.Values)
            {
                Text text = target as Text;
                RouteInfomationText routeInfomationText = target as RouteInfomationText;

                if (text != null || routeInfomationText != null)
                {
                    // 情報初期化
                    if (firstInit)
                    {
                        if (text != null)
                        {
                            fontName = text.FontName;
                            textSize = text.Size;
                            textRatio = text.FontRatio;
                            bold = text.Bold;
                            italic = text.Italic;
                            lineVacancy = text.LineVacancy;
                            charVacancy = text.CharVacancy;
                            verticalMargin = text.VerticalMargin;
                            horizonMargin = text.HorizontalMargin;
                            standardScale = text.StandardScale;
                        }
                        else if(routeInfomationText != null)
                        {
                            fontName = routeInfomationText.FontName;
                            textSize = routeInfomationText.Size;
                            textRatio = routeInfomationText.FontRatio;
                            bold = routeInfomationText.Bold;
                            italic = routeInfomationText.Italic;
                            lineVacancy = routeInfomationText.LineVacancy;
                            charVacancy = routeInfomationText.CharVacancy;
                            verticalMargin = routeInfomationText.VerticalMargin;
                            horizonMargin = routeInfomationText.HorizontalMargin;
                            standardScale = routeInfomationText.StandardScale;
                        }
                        firstInit = false;
                    }
                    // 比較して入力するか決定
                    else
                    {
                        if (text != null)
                        {
                            if (!fontNameMixed)
                            {
                                // String == compares by value. The double fields below use exact
                                // inequality, so 2.5 and 2.5000001 count as mixed.
                                fontNameMixed = (text.FontName == fontName) ? false : true;
                            }
                            if (!textSizeMixed && text.Size != textSize)
                            {
                                textSizeMixed = true;
                            }
                            if (!textRatioMixed && text.FontRatio != textRatio)
                            {
                                textRatioMixed = true;
                            }
                            if (!boldMixed)
                            {
                                boldMixed = (text.Bold == bold) ? false : true;
                            }
                            if (!italicMixed)
                            {
                                italicMixed = (text.Italic == italic) ? false : true;
                            }
                            if (!lineVacancyMixed && text.LineVacancy != lineVacancy)
                            {
                                lineVacancyMixed = true;
                            }
                            if (!charVacancyMixed && text.CharVacancy != charVacancy)
                            {
                                charVacancyMixed = true;
                            }
                            if (!verticalMarginMixed && text.VerticalMargin != verticalMargin)
                            {
                                verticalMarginMixed = true;
                            }
                            if (!hrizonMarginMixed && text.HorizontalMargin != horizonMargin)
                            {
                                hrizonMarginMixed = true;
                            }
                            if (!standardScaleMixed && text.StandardScale != standardScale)
                            {
                                standardScaleMixed = true;
                            }
                        }
                        else if (routeInfomationText != null)
                        {
                            // Same comparisons as the Text branch, read from the route information
                            // text, so the two types can be mixed in one selection.
                            if (!fontNameMixed)
                            {
                                fontNameMixed = (routeInfomationText.FontName == fontName) ? false : true;
                            }
                            if (!textSizeMixed && routeInfomationText.Size != textSize)
                            {
                                textSizeMixed = true;
                            }
                            if (!textRatioMixed && routeInfomationText.FontRatio != textRatio)
                            {
                                textRatioMixed = true;
                            }
                            if (!boldMixed)
                            {
                                boldMixed = (routeInfomationText.Bold == bold) ? false : true;
                            }
                            if (!italicMixed)
                            {
                                italicMixed = (routeInfomationText.Italic == italic) ? false : true;
                            }
                            if (!lineVacancyMixed && routeInfomationText.LineVacancy != lineVacancy)
                            {
                                lineVacancyMixed = true;
                            }
                            if (!charVacancyMixed && routeInfomationText.CharVacancy != charVacancy)
                            {
                                charVacancyMixed = true;
                            }
                            if (!verticalMarginMixed && routeInfomationText.VerticalMargin != verticalMargin)
                            {
                                verticalMarginMixed = true;
                            }
                            if (!hrizonMarginMixed && routeInfomationText.HorizontalMargin != horizonMargin)
                            {
                                hrizonMarginMixed = true;
                            }
                            if (!standardScaleMixed && routeInfomationText.StandardScale != standardScale)
                            {
                                standardScaleMixed = true;
                            }
                        }
                    }
                }
            }

            //  コマンド名不明なのでフォームは直接表示
            TextResizeDialog form = new TextResizeDialog(DrawingMode);
            // ViewScale is passed on only when a viewport is current; otherwise the dialog keeps
            // its own value.
            if (CurrentViewport != null)
            {
                form.ViewScale = CurrentViewport.Scale;
            }
            // A mixed attribute is not assigned, so the dialog shows its own value for it.
            if (!fontNameMixed)
            {
                form.FontName = fontName;
            }
            if (!textSizeMixed)
            {
                form.TextSize = textSize;
            }
            if (!textRatioMixed)
            {
                form.Ratio = textRatio;
            }
            if (!boldMixed)
            {
                form.Bold = bold;
            }
            if (!italicMixed)
            {
                form.Italic = italic;
            }
            if (!lineVacancyMixed)
            {
                form.LineVacancy = lineVacancy;
            }
            if (!charVacancyMixed)
            {
                form.CharVacancy = charVacancy;
            }
            if (!verticalMarginMixed)
            {
                form.VerticalMargin = verticalMargin;
            }
            if (!hrizonMarginMixed)
            {
                form.HorizontalMargin = horizonMargin;
            }
            if (!standardScaleMixed)
            {
                form.StandardScale = standardScale;
            }

            // Any result other than OK leaves every entity untouched and falls through to return
            // true.
            DialogResult result = ModalDialog.Show(form);
            if (result == DialogResult.OK)
            { 
                // 選択スポイト
                if (form.SpuitChecked)
                {
                    // Starts a dropper pick with an empty key. Returning false keeps OnEnter and
                    // OnSpuitedEntity from ending the command. The picked entity comes back
                    // through OnSpuitedEntity, which calls this method again with it.
                    StartSpuit("", "参照する文字を選択します", "Dropper", true);
                    return false;
                }

                // Each attribute is written only when the form provides it. An empty font name is
                // skipped, size and ratio are written only when greater than zero, and the others
                // depend on the form's Is...Enable checks. Example: with TextSize 0 and Bold
                // enabled, every text keeps its size and takes the form's Bold value.
                foreach (DbEntity target in entities.Values)
                {
                    // Entities that are neither Text nor RouteInfomationText fall through both
                    // branches and are left unchanged.
                    Text text = target as Text;
                    if (text != null)
                    {
                        if (form.IsStandardScaleEnable())
                        {
                            text.StandardScale = form.StandardScale;
                        }
                        if (!string.IsNullOrEmpty(form.FontName))
                        {
                            text.FontName = form.FontName;
                        }
                        if (form.TextSize > 0)
                        {
                            text.Size = form.TextSize;
                        }
                        if (form.Ratio > 0)
                        {
                            text.FontRatio = form.Ratio;
                        }
                        if (form.IsBoldEnable())
                        {
                            text.Bold = form.Bold;
                        }
                        if (form.IsItalicEnable())
                        {
                            text.Italic = form.Italic;
                        }
                        if (form.IsLineVacancyEnable())
                        {
                            text.LineVacancy = form.LineVacancy;
                        }
                        if (form.IsCharVacancyEnable())
                        {
                            text.CharVacancy = form.CharVacancy;
                        }
                        if (form.IsVerticalMarginEnable())
                        {
                            text.VerticalMargin = form.VerticalMargin;
                        }
                        if (form.IsHorizontalMarginEnable())
                        {
                            text.HorizontalMargin = form.HorizontalMargin;
                        }
                    }
                    else
                    {
                        // 経路情報文字
                        RouteInfomationText routeInfomationText = target as RouteInfomationText;
                        if (routeInfomationText != null)
                        {
                            if (form.IsStandardScaleEnable())
                            {
                                routeInfomationText.StandardScale = form.StandardScale;
                            }
                            if (!string.IsNullOrEmpty(form.FontName))
                            {
                                routeInfomationText.FontName = form.FontName;
                            }
                            if (form.TextSize > 0)
                            {
                                routeInfomationText.Size = form.TextSize;
                            }
                            if (form.Ratio > 0)
                            {
                                routeInfomationText.FontRatio = form.Ratio;
                            }
                            if (form.IsBoldEnable())
                            {
                                routeInfomationText.Bold = form.Bold;
                            }
                            if (form.IsItalicEnable())
                            {
                                routeInfomationText.Italic = form.Italic;
                            }
                            if (form.IsLineVacancyEnable())
                            {
                                routeInfomationText.LineVacancy = form.LineVacancy;
                            }
                            if (form.IsCharVacancyEnable())
                            {
                                routeInfomationText.CharVacancy = form.CharVacancy;
                            }
                            if (form.IsVerticalMarginEnable())
                            {
                                routeInfomationText.VerticalMargin = form.VerticalMargin;
                            }
                            if (form.IsHorizontalMarginEnable())
                            {
                                routeInfomationText.HorizontalMargin = form.HorizontalMargin;
                            }
                        }
                    }
                }

                // Commits the changes in one flush; OnBack then relies on FlushCount being above
                // zero to decide between Undo and ending. Clearing the selection afterwards means
                // a later OnEnter in a command started without objects finds it empty and ends.
                FlushUpdateEntities();
                selectEntity.Clear();
            }
            GC.KeepAlive(this);

            return true;
        }

        #endregion

        #region 選択中
        /// <summary>
        /// Accepts a pick only if it is a marker shape and also a Text or RouteInfomationText, the
        /// same marker filter OnInitialize applies plus a type check.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity)
        {
            IMarker marker = entity as IMarker;
            if (marker != null && marker.IsMarkerShape)
            {
                // A marker shape of any other type is rejected by this expression.
                return ((entity as Text) != null || (entity as RouteInfomationText) != null);
            }
            GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region 指定中
        /// <summary>
        /// Any Text or RouteInfomationText can serve as the dropper reference; unlike normal
        /// selection, there is no marker-shape check here.
        /// </summary>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnSpuitingEntity(string key, DbEntity entity)
        {
            return ((entity as Text) != null || (entity as RouteInfomationText) != null);
        }
        #endregion

        #region スポイトで選択
        /// <summary>
        /// Runs the dialog again, prefilled from the picked entity, and applies the result to the
        /// selection. The command ends under the same rule as OnEnter. Choosing the dropper again
        /// returns false and starts another pick.
        /// </summary>
        public override void OnSpuitedEntity(string key, DbEntity entity)
        {
            if (TextResizeEntities(entity))
            {
                if (ObjectStart)
                {
                    CommandEnd();
                }
            }
        }
        /// <summary>
        /// This override does nothing when a dropper pick is cancelled, so the selection and
        /// ObjectStart stay as they were.
        /// </summary>
        public override void OnCancelSpuitEntity(string key)
        {
        }
        #endregion
    }
}
