/*
 * Deletes symbol subscripts from the selected facility entities by putting one clickable tracker
 * on each subscript. `OnCommandStatus` enables the command only when every selected entity
 * qualifies and there is at least one subscript. `CreateTrackers` rebuilds all trackers and the
 * tracker-to-entity map; each tracker's `Name` holds its zero-based subscript index. A single
 * click (`TrackerClickedEvent`) or an area selection (`OnSelectTracker`) removes subscripts,
 * flushes the updates and rebuilds the trackers. Back undoes while there are flushes to undo, and
 * otherwise ends the command.
 */
using System;
using System.Collections.Generic;
using SDraw = System.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using static ValleLia.Application;

using IDataRecord = System.Data.IDataRecord;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 番線付加文字削除コマンドを表します。
    /// </summary>
    public class SymbolSubScriptDelete : Command
    {
        #region フィールド

        /// <summary>選択エンティティオブジェクト。</summary>
        private SelectEntity cmdSelectEntity;

        /// <summary>選択ツールオブジェクト。</summary>
        private SelectTracker selectTracker = null;

        /// <summary>トラックエンティティのハッシュ テーブル。</summary>
        private Dictionary<Tracker, FacilityEntity> entityDictionary = null;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// このクラスのインスタンスを初期化します。
        /// </summary>
        public SymbolSubScriptDelete()
            : base()
        {
        }

        /// <summary>コマンドが有効化されるときの、ステイタスを決定する処理を行います。</summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Starts enabled. The first non-facility or unqualified entity disables the command
            // and returns at once. An empty selection skips the loop, leaves the count at 0, and
            // ends disabled.
            status.Enabled = true;
            FacilityEntity entity;
            int subScriptCount = 0;
            for (int i = 0; i < selectEntity.Count; i++)
            {
                entity = selectEntity[i].Entity as FacilityEntity;
                if (entity == null)
                {
                    status.Enabled = false;
                    return;
                }

                // Box entities must also be electric design symbols; other entities must allow
                // subscripts. Both kinds must be single in the current viewport.
                if (entity.IsElBox() == true)
                {
                    if(entity.IsElectricDesignSymbol() == false || entity.IsSingle(entity.CurrentViewportID) == false)
                    {
                        status.Enabled = false;
                        return;
                    }
                    subScriptCount += entity.SymbolSubScriptCount;
                }
                else 
                {
                    if (entity.IsSingle(entity.CurrentViewportID) == false)
                    {
                        status.Enabled = false;
                        return;
                    }
                    if (entity.EnableSubscript() == false)
                    {
                        status.Enabled = false;
                        return;
                    }
                    subScriptCount += entity.SymbolSubScriptCount;
                }
            }
            // For example, two qualifying entities with 0 subscripts each give a total of 0, so
            // the command is disabled.
            if (subScriptCount == 0)
                status.Enabled = false;
        }

        /// <summary>コマンドが初期化するときに、一度だけ呼ばれる処理を行います。</summary>
        /// <param name="cmd">起動コマンド名文字列配列。</param>
        /// <param name="args">起動引数。</param>
        /// <param name="selectEntity">選択エンティティ。</param>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 選択エンティティ
            this.cmdSelectEntity = selectEntity;

            // 選択ツールオブジェクト
            this.selectTracker = new SelectTracker();

            // トラックエンティティのハッシュ テーブル
            this.entityDictionary = new Dictionary<Tracker,FacilityEntity>();

            // Initialization cannot fail here; the command always starts.
            return true;
        }

        /// <summary>コマンドが開始されるときの処理を行います。</summary>
        /// <remarks>通常はこのメソッドはオーバーライドされるべきです。オーバーライドしたメソッドの末尾で、基底クラスの参照がされるべきです。</remarks>
        public override void OnStart()
        {
            // The select tool is set before the trackers are created.
            base.SelectItem = this.selectTracker;
            this.CreateTrackers();

            // 操作メッセージを表示します
            base.OperationMessage = "Specify additional character to delete in click or rectangular area.";
        }

        /// <summary>Enter キーが押されたときの処理を行います。</summary>
        public override void OnEnter()
        {
            this.CommandEnd();
        }

        /// <summary>Enter キーが押されたときのステイタスを決定する処理を行います。</summary>
        /// <param name="status">キー押下ステイタス。</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>Back キーが押されたときの処理を行います。</summary>
        public override void OnBack()
        {
            // Each undone flush can change subscript counts and positions, so the trackers are
            // rebuilt after the undo.
            if (base.FlushCount > 0)
            {
                // Undo
                this.Undo();
                this.CreateTrackers();
            }
            else
                this.CommandEnd();
        }

        /// <summary>Back キーが押されたときのステイタスを決定する処理を行います。</summary>
        /// <param name="status">キー押下ステイタス。</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>トラッカーが選択されたときの処理。</summary>
        /// <param name="item">トラッカーセレクトアイテム。</param>
        public override void OnSelectTracker(SelectedTracker item)
        {
            int i;
            Dictionary<FacilityEntity, List<int>> trackDictionary = new Dictionary<FacilityEntity, List<int>>();
            for (i = 0; i < item.Count; i++)
            {
                // Both lookups rely on the map and the tracker names built by `CreateTrackers` for
                // the current trackers.
                FacilityEntity entity = this.entityDictionary[item[i]];
                int parameter = item[i].Name.ToInt32();
                if (trackDictionary.ContainsKey(entity) == true)
                {
                    trackDictionary[entity].Add(parameter);
                }
                else
                {
                    List<int> parameterList = new List<int>();
                    parameterList.Add(parameter);
                    trackDictionary.Add(entity, parameterList);
                }
            }

            foreach (FacilityEntity entity in trackDictionary.Keys)
            {
                List<int> parameterList = trackDictionary[entity];
                // Sorting then reversing gives descending order, for example [1,3,2] becomes
                // [3,2,1], so higher indices of an entity are removed before lower ones.
                parameterList.Sort();
                parameterList.Reverse();
                foreach (int no in parameterList)
                {
                    entity.RemoveSymbolSubScript(no);
                }
            }

            // One flush covers all entities changed by this selection, then the trackers are
            // rebuilt because the old ones carry outdated indices.
            this.FlushUpdateEntities();
            this.CreateTrackers();
        }
        #endregion

        #region プライベート メソッド

        /// <summary>トラッカーを作成します。</summary>
        private void CreateTrackers()
        {
            // 作成しているトラッカーをクリアします。
            base.ClearTracker();

            // The map is cleared together with the trackers, so it holds only the trackers that
            // exist now.
            this.entityDictionary.Clear();

            Trackers trackers = new Trackers();
            for (int entityCount = 0; entityCount < this.cmdSelectEntity.Count; entityCount++)
            {
                FacilityEntity entity = this.cmdSelectEntity[entityCount].Entity as FacilityEntity;
                if (entity != null)
                {
                    // `n` is zero-based but the tooltip shows `n + 1`: the third subscript has the
                    // name "2" and the tooltip "(3)".
                    for (int n = 0; n < entity.SymbolSubScriptCount; n++)
                    {
                        Tracker tracker = new Tracker();
                        tracker.LayoutID = this.cmdSelectEntity[entityCount].Layout.LayoutID;
                        tracker.Name = n.ToString();
                        tracker.Clicked += TrackerClickedEvent;
                        tracker.ToolTipText = string.Format("Delete additional character ({0}).", n + 1);
                        tracker.ClientColorNo = SystemColorNo.AddedTrackerColor;
                        tracker.Viewport = this.cmdSelectEntity[entityCount].Viewport;
                        // Marker positions are taken for the same viewport as the tracker's own
                        // viewport, which comes from the selection.
                        Point symbolSubScriptPoint = entity.GetSymbolSubScriptPoint(n, tracker.Viewport);
                        tracker.Point = symbolSubScriptPoint;
                        // Keyed by the tracker object itself, which is how the click and selection
                        // handlers find the owning entity.
                        this.entityDictionary.Add(tracker, entity);
                        trackers.Add(tracker);
                    }
                }
            }

            // トラッカーを追加します。
            base.AddTrackers(trackers);
            // Requests a redraw so the new trackers are shown.
            base.Invalidate();
        }

        /// <summary>トラックがクリックされたときの処理を行います。</summary>
        /// <param name="tracker">トラッカー オブジェクト。</param>
        /// <param name="e"></param>
        private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
        {
            // Removes only the clicked subscript, then flushes and rebuilds as the multi-selection
            // path does.
            this.entityDictionary[tracker].RemoveSymbolSubScript(tracker.Name.ToInt32());
            this.FlushUpdateEntities();
            this.CreateTrackers();
        }

        #endregion
    }
}
