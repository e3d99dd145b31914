/*
 * Lets the user show or hide insulation on facility entities, either in all views, in plan views
 * only, or in the current view only. OnCommandStatus decides whether the command can start, and
 * OnInitialize records whether a selection already existed (ObjectStart) and attaches the options
 * panel. When there was no earlier selection, OnStart asks the user to pick elements into the
 * shared selectEntity list. OnEnter filters and expands that list, applies the panel's choice,
 * flushes the changes and clears the list. A preselected start ends after one pass, and OnBack
 * undoes a flushed change or ends the command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Windows = System.Windows;

using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// The selection list and the panel are the only state kept, and they are shared between the
    /// status, Enter and Back handlers.
    /// </summary>
    public class InsulationDisplay : Command
    {
        #region インスタンスメソッド

        /// <summary>
        /// メニューバーとコマンドプロンプトの状態を設定する
        /// </summary>
        /// <param name="cmd">コマンドラインから入力された文字列を区切って参照する。</param>
        /// <param name="args">コマンドラインから入力された引数を区切って参照する。</param>
        /// <param name="database">図面ファイルのデータベース。</param>
        /// <param name="selectEntity">現在選ばれているエンティティの一時的なリスト。</param>
        public static void OnCommandStatus(string[] cmd, string[] args, Databases.Database database, SelectEntity selectEntity, Tools.CommandStatus status)
        {
            // Starts disabled and is enabled when nothing is selected, because the user will pick
            // inside the command, or when at least one selected entity passes IsTargetEntity. For
            // example, three selected entities that are not facility entities leave it disabled.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; ++i)
                {
                    if (IsTargetEntity(selectEntity[i].Entity))
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        /// <summary>
        /// コマンドを初期化する。
        /// </summary>
        /// <param name="cmd">コマンドの実行文字列を含む配列。</param>
        /// <param name="args">引数部のみの配列。</param>
        /// <param name="selectEntity">モデル空間における選択要素の一覧。</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // ObjectStart decides three later branches: whether OnStart prompts for a selection,
            // whether OnEnd clears the list, and whether OnEnter ends the command after one pass.
            ObjectStart = (selectEntity.Count > 0);
            EnterByObjectStart = false;
            this.selectEntity = selectEntity;

            // The panel is only read at Enter time in UpdateInsulationDisplay, so options changed
            // while selecting are the ones applied.
            panel = new InsulationDisplayPanel();
            this.AddPanel(panel);
            return true;
        }

        /// <summary>
        /// コマンドを開始する。
        /// </summary>
        public override void OnStart()
        {
            if (!ObjectStart)
            {
                // Hands the same list instance to interactive selection, so the picks accumulate
                // in the list that OnEnter and GetTargetEntities read.
                this.SelectItem = this.selectEntity;
                this.OperationMessage = "保温の表示/非表示を変更する要素を選択します";
            }
        }

        /// <summary>
        /// コマンドを終了する。
        /// </summary>
        public override void OnEnd()
        {
            if (!ObjectStart)
            {
                // The list is cleared only when this command built it; a preselected list is left
                // as it is at this point.
                selectEntity.Clear();
            }
        }

        /// <summary>
        /// コマンドを終了する。
        /// </summary>
        public override void OnEnter()
        {
            if (selectEntity.Count >= 1)
            {
                // Entities are changed first, then FlushUpdateEntities commits them, then the list
                // is emptied for the next pick. OnBack relies on FlushCount to tell whether there
                // is anything to undo.
                this.UpdateInsulationDisplay();
                FlushUpdateEntities();
                selectEntity.Clear();

                // A preselected start does one pass and ends, while an interactive start stays
                // active for another selection. Pressing Enter with an empty list always ends the
                // command.
                if (ObjectStart)
                    this.CommandEnd();
            }
            else
            {
                CommandEnd();
            }
        }

        /// <summary>
        /// コマンドを終了する場合のメニューバーとプロンプトの状態を設定する。
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// コマンドを戻ります。
        /// </summary>
        public override void OnBack()
        {
            // After at least one flush, Back undoes instead of leaving. With nothing flushed it
            // ends the command, and for a preselected start it also sets ReSelectOnEnd.
            if (FlushCount >= 1)
            {
                Undo();
            }
            else
            {
                if (ObjectStart)
                    ReSelectOnEnd = true;

                CommandEnd();
            }
        }

        /// <summary>
        /// コマンドを戻る場合のメニューバーとプロンプトの状態を設定する。
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(Tools.CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// エンティティを選んでいる時の処理
        /// </summary>
        /// <param name="entity"></param>
        public override bool OnSelectingEntity(Databases.DbEntity entity)
        {
            // Interactive picking uses the same filter as OnCommandStatus, so elements that cannot
            // carry insulation cannot be picked.
            return IsTargetEntity(entity);
        }

        /// <summary>
        /// Nothing to do on a selection change, because the list is only read when Enter is
        /// pressed.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// 入力したエンティティが対象であるかを判定する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private static bool IsTargetEntity(Databases.DbEntity entity)
        {
            // Accepts only facility entities whose insulation property is enabled, and rejects
            // those for which IsSilentElbow or IsSilencer returns true.
            FacilityEntity facilityEntity = entity as FacilityEntity;
            if (facilityEntity == null)
                return false;

            if (facilityEntity.EnablePropertyInsulation == false)
                return false;
            if (facilityEntity.IsSilentElbow())
                return false;
            if (facilityEntity.IsSilencer())
                return false;

            return true;
        }

        /// <summary>
        /// 保温表示対象要素の保温表示状況を更新する
        /// </summary>
        private void UpdateInsulationDisplay()
        {
            // There are three modes. Plan-only sets a per-viewport display or no-display entry for
            // every plan viewport ID. Current-only sets that entry for CurrentViewportID alone.
            // Otherwise InsulationBasicNotDisp is set from the panel and the per-viewport entries
            // are cleared.
            Databases.DbEntities targetEntities = this.GetTargetEntities();

            // The plan viewport IDs are collected once, outside the loop, and only in plan mode,
            // because the other branches never read them.
            uint[] planeViewportIDs = (panel.IsTopPlaneViewportOnly == true) ? this.GetPlaneViewportIDs() : null;

            foreach (FacilityEntity entity in targetEntities)
            {
                if (panel.IsTopPlaneViewportOnly == true)
                {
                    if (panel.IsShow == true)
                    {
                        foreach (uint viewportID in planeViewportIDs)
                            entity.SetInsulationDisp(viewportID);
                    }
                    else
                    {
                        foreach (uint viewportID in planeViewportIDs)
                            entity.SetInsulationNotDisp(viewportID);
                    }
                }
                else
                {
                    // The modes are tested plan first, then current, then all, which is the same
                    // precedence the panel's Mode getter uses.
                    if (panel.IsCurrentViewportOnly == true)
                    {
                        if (panel.IsShow == true)
                            entity.SetInsulationDisp(CurrentViewportID);
                        else
                            entity.SetInsulationNotDisp(CurrentViewportID);
                    }
                    else
                    {
                        // The panel keeps IsHide as the opposite of IsShow, so true here means
                        // hide in every view.
                        entity.InsulationBasicNotDisp = panel.IsHide;
                        entity.InsulationDispViewportIDClear();
                    }
                }    
            }
        }

        /// <summary>
        /// 表示更新対象要素を取り出す
        /// </summary>
        /// <returns></returns>
        private Databases.DbEntities GetTargetEntities()
        {
            // Builds a list with each ID at most once. A selected entity that is already in the
            // list, or that fails IsTargetEntity, is skipped, so selecting entity A twice adds it
            // once. A single line is replaced by the entities that GetSingleLineIDs returns for
            // the viewport it was picked in, and each of those is filtered again.
            Databases.DbEntities targetEntities = new Databases.DbEntities();
            HashSet<uint> checkedID = new HashSet<uint>();

            for (int i = 0; i < selectEntity.Count; ++i)
            {
                Databases.DbEntity selectedEntity = selectEntity[i].Entity;
                if (targetEntities.Contains(selectedEntity.ID) || IsTargetEntity(selectedEntity) == false)
                    continue;

                SingleLine singleLine = selectedEntity as SingleLine;
                if (singleLine != null)
                {
                    // The line IDs depend on the viewport of the pick, so a selection with no
                    // viewport adds nothing.
                    ValleLia.Drawing.Viewport viewport = selectEntity[i].Viewport;
                    if (viewport == null)
                        continue;

                    List<uint> lineIDs = singleLine.GetSingleLineIDs(viewport.ID);
                    if (lineIDs == null || lineIDs.Count == 0)
                        continue;

                    for (int j = 0; j < lineIDs.Count; ++j)
                    {
                        uint lineID = lineIDs[j];
                        // An ID already added through another selection is not looked up again.
                        if (targetEntities.Contains(lineID))
                            continue;

                        Databases.DbEntity lineEntity = this.FindEntity(lineID);
                        if (lineEntity != null && IsTargetEntity(lineEntity))
                            targetEntities.Add(lineEntity);
                    }
                }
                else
                {
                    targetEntities.Add(selectedEntity);
                }
            }

            return targetEntities;
        }

        /// <summary>
        /// 平面ビューのIDリストを取得する
        /// </summary>
        /// <returns></returns>
        private uint[] GetPlaneViewportIDs()
        {
            // Viewport bars are excluded and only plan views are kept. If none exist the array is
            // empty, and plan-only mode then changes no entity.
            List<uint> planeViewportIDs = new List<uint>();
            foreach (ValleLia.Drawing.Viewport viewport in Viewports.Values)
            {
                if (viewport.IsViewportBar == false && viewport.IsPlaneView == true)
                {
                    planeViewportIDs.Add(viewport.ID);
                }
            }

            return planeViewportIDs.ToArray();
        }

        #endregion
        #region 変数定義
        /// <summary>
        /// The same list object passed to OnInitialize, so the host's selection and this command's
        /// list are one.
        /// </summary>
        private SelectEntity selectEntity;
        private InsulationDisplayPanel panel;
        #endregion

    }
}
