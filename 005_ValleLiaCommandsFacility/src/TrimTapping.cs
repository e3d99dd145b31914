/*
 * Changes one chained item of the selected Header entities by dragging a vector from a base point
 * that arrives through the command arguments. OnInitialize reads the chain number, base vector and
 * base point from args, and OnStart sets up the vector picker from them. Each drag discards the
 * previous trial and reapplies Trim, and picking the vector commits the result and ends the
 * command. Trim writes the drag's component along the base vector into the chain slot. For headers
 * in a container whose item is not connected at its end, it also has the container reset its
 * route.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
    // ****************************************************************************************************
    // TrimTapping
    // ****************************************************************************************************
    /// <summary>
    /// タッピングのトリミングコマンド
    /// </summary>
    public class TrimTapping : Command
    {
        // ************************************************************
        // フィールドの定義
        // ************************************************************
        /// <summary>
        /// ベクトルの選択機能
        /// </summary>
        private SelectVector selectVector = null;
        /// <summary>
        /// 編集対象の要素
        /// </summary>
        private DbEntities entities = null;
        /// <summary>
        /// 基準位置
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// 角度ピッチ
        /// </summary>
        private string baseAnglePitch;
        /// <summary>
        /// 基準ベクトル
        /// </summary>
        private Point baseVector;
        /// <summary>
        /// 選択されている要素
        /// </summary>
        private SelectEntity selectEntity = null;
        /// <summary>
        /// チェーン番号
        /// </summary>
        private short chainNo = 0;
        // ************************************************************
        // コンストラクタ
        // ************************************************************
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TrimTapping()
			: base()
        {
        }

        // ************************************************************
        // Commandで定義すべきメソッド一覧(コマンド起動時に１回だけ呼び出される)
        // ************************************************************
        /// <summary>
        /// コマンドの初期化処理
        /// </summary>
        /// <remarks>
        /// この処理に失敗した場合でもUndo状態を保存してください。
        /// </remarks>
        /// <param name="cmd">処理中のコマンド文字列から生成される引数配列</param>
        /// <param name="args">コマンドエージェントに渡される引数配列</param>
        /// <param name="selectEntity">選択されている要素</param>
        /// <returns>継続の場合はtrue、実行しない場合はfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is kept, and its entities become the edit targets. An empty selection
            // stops the command before it starts.
            this.selectEntity = selectEntity;

            DbEntities entities = selectEntity.GetEntities();
            this.entities = entities;
            if (entities.Count <= 0)
            {
                return false;
            }

            // The arguments must number at least eight, with TrackerInfo in args[1]. args[4] holds
            // the chain number, args[6] the base vector and args[7] the base point.
            if (args.Length < 8) return false;

            if (args[1] != "TrackerInfo") return false;

            chainNo = Math.StringConvert.ToInt16(args[4]);

            Point basePointBuff = Point.Parse(args[7]);
            this.basePoint = basePointBuff;
            // The angle pitch is fixed here and pushed into the vector picker's panel in OnStart.
            this.baseAnglePitch = "180.0";
            Point baseVectorBuff = Point.Parse(args[6]);
            this.baseVector = baseVectorBuff;
            this.selectVector = new SelectVector();

            return true;
        }

        /// <summary>
        /// 始動時の処理
        /// </summary>
        public override void OnStart()
        {
            OperationMessage = "変更先の位置を指定します。";
            // The dragged vector is measured from basePoint against baseVector in the current
            // drawing mode.
            this.selectVector.SetBasePoint(this.DrawingMode, this.basePoint, this.baseVector);
            this.SelectItem = this.selectVector;

            string buff = this.baseAnglePitch;
            this.selectVector.Panel.AnglePitch = buff;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// リターンキーが入力された時の処理
        /// </summary>
        public override void OnEnter()
        {
            // 始動時はリターンキーが無効
        }

        /// <summary>
        /// リターンキー入力可否を判定する処理
        /// </summary>
        /// <param name="status">リターンキーの入力可否</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
        }

        /// <summary>
        /// Escキーが入力された時の処理
        /// </summary>
        public override void OnBack()
        {
            // Esc ends the command without flushing and asks for the selection to be restored.
            this.ReSelectOnEnd = true;
            this.CommandEnd();
        }

        /// <summary>
        /// Escキー入力可否を判定する処理
        /// </summary>
        /// <param name="status">Escキーの入力可否</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// ベクトル指定時の処理
        /// </summary>
        /// <param name="tempItem">選択情報</param>
        public override void OnMoveVector(SelectedVector tempItem)
        {
            // Each drag step discards the previous trial trim, reapplies Trim to the same
            // entities, then asks for the rubber band to be redrawn.
            this.CancelUpdateEntities();
            this.Trim(this.entities, tempItem);
            this.SetRedrawRubber();
        }

        /// <summary>
        ///OnMoveVectorの後処理
        /// </summary>
        public override void OnLeaveVector()
        {
            // Leaving the vector step drops the trial trim, so the entities are drawn unchanged.
            this.CancelUpdateEntities();
            this.SetRedrawRubber();
        }

        /// <summary>
        /// ベクトルが選択された時の処理
        /// </summary>
        /// <param name="item">選択済みのベクトル</param>
        public override void OnSelectVector(SelectedVector item)
        {
            // Commits the last trial trim from OnMoveVector; no further checks run before the
            // command ends.
            this.FlushUpdateEntities();

            this.CommandEnd();
        }

        /// <summary>
        /// 変更するベクトルの一辺を入力した時の処理（最大１エンティティで編集する事）
        /// </summary>
        /// <param name="entities">編集対象配管エンティティ</param>
        /// <param name="selectedItem">選択された情報</param>
        private void Trim(DbEntities entities, SelectedVector selectedItem)
        {

            // Reduces the dragged vector to one signed number taken against baseVector. That
            // number becomes the new chain value.
            double vector = selectedItem.Vector.ComponentsOfVector(this.baseVector);

            if (vector < 0)
            {
                //マイナス方向にはトリムできない
                this.CancelUpdateEntities();
                return;
            }

            // Only Header entities are edited; any other entities in the selection are passed
            // over.
            foreach (DbEntity entity in entities.Values)
            {
                Header head = entity as Header;

                if (head != null)
                {
                    // The value is written to the header's chain slot even when the header has no
                    // container.
                    head[chainNo] = vector;

                    if (head.ContainerID > 0)
                    {
                        ValleLia.Entities.FacilityItems.ChainedItem item = head.get_ChainedItem(chainNo);
                        // When the chained item is connected at its end, only the value is set and
                        // the container route is not reset here.
                        if (!item.ConnectEnd)
                        {
                            Container container = this.FindEntity(head.ContainerID) as Container;
                            if (container != null)
                            {
                                // The container is given a list holding only this header and asked
                                // to reset its route from it.
                                DbEntities paramentities = new DbEntities();
                                paramentities.Add(head);
                                container.ReplacePointContainer(paramentities, ContainerNode.WorkFlag.ResetRoute, true);
                            }
                        }
                    }
                }
            }
        }
    }
}
