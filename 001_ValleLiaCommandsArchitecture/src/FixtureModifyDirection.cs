/*
 * Changes the direction of the selected Fixture entities from a clicked point. OnInitialize reads
 * a name, a base point, a direction vector and a y vector from the TrackerInfo arguments, and
 * OnStart then asks for a point. Each mouse move reapplies Modify to the selection as a preview. A
 * left click with a stored point reapplies it, flushes the updates and ends the command. Modify
 * sets each fixture's PartsReverse from the sign of Point.Valvavan against each of the two
 * vectors.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// FIXTURE 方向変更コマンド
    /// Fixture[fx] 方向変更 [f] TrackerInfo(add:{sColor},pColor,srColor,pd) <p> 始点(base Point) 方向ベクトル　y方向
    /// step1  左ボタン-方向ベクトル,　Yベクトル変更　
    /// </summary>
    public class FixtureModifyDirection : Command
    {
        /// <summary>
        /// Selection passed to OnInitialize; Modify walks it and skips any entry whose entity is
        /// not a Fixture.
        /// </summary>
        SelectEntity selectEntity;
        SelectPoint selectPoint;
        // 一時的な選択情報格納
        SelectedPoint tempSelectedPoint;
        DbEntities entities;
        Viewport viewport;
        uint layoutID;
        uint viewportID;
        string name;
        Point vector;
        Point yvector;
        Point basePoint;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FixtureModifyDirection() : base()
        {

        }

        /// <summary>
        /// コマンド初期化メソッド
        /// </summary>
        /// <returns>継続ならtrue、失敗ならfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            this.selectEntity = selectEntity;
            // With no selected entities there is nothing to modify, so the command does not start.
            if (selectEntity.Count <= 0)
                return false;
            if (args[1] != "TrackerInfo")
                return false;

            // Expected layout: args[1] is "TrackerInfo", then args[2] is the name, args[3] the
            // base point, args[4] the direction vector and args[5] the y vector.
            name = args[2];
            basePoint = Point.Parse(args[3]);
            vector = Point.Parse(args[4]);
            yvector = Point.Parse(args[5]);
            selectPoint = new SelectPoint();
            return true;
        }

        /// <summary>
        /// コマンド開始時に呼ばれるメソッド
        /// </summary>
        public override void OnStart()
        {
            this.SelectItem = selectPoint;

            // 操作メッセージ欄のメッセージ設定
            this.OperationMessage = "Specify position to change direction";

        }

        /// <summary>
        /// コマンド終了時に呼ばれるメソッド
        /// </summary>
        public override void OnEnd()
        {
            ClearDummySelectEntity();
        }

        /// <summary>
        /// Enterキー処理したときに呼ばれるメソッド
        /// </summary>
        public override void OnEnter()
        {
        }
        /// <summary>
        /// コマンドEnter化処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = false;
        }

        /// <summary>
        /// Back指示時に呼ばれるメソッド
        /// </summary>
        public override void OnBack()
        {

            this.ReSelectOnEnd = true;
            CommandEnd();
        }

        /// <summary>
        /// Back指示可否を設定するメソッド
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
        }

        /// <summary>
        /// ショートカットキャプション指示時に呼ばれるメソッド
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }


        /// <summary>
        /// 入力ポイントが変更された時
        /// </summary>
        /// <param name="tempItem">入力ポイント</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // A copy of the hovered point is kept so OnSelectChangedPoint can commit the same
            // position.
            SelectedPoint p = new SelectedPoint();
            tempSelectedPoint = p;
            p.Copy(tempItem);
            // Pending changes are cancelled before Modify, so each preview starts from the
            // unmodified entities rather than stacking on the last move.
            CancelUpdateEntities();
            Modify(entities, tempItem);

            SetRedrawRubber();
        }
        /// <summary>
        /// 座標指定がキャンセルされた時
        /// </summary>
        public override void OnLeavePoint()
        {
            CancelUpdateEntities();
            SetRedrawRubber();
            // Clearing the stored point makes a later click do nothing until the pointer moves
            // again.
            tempSelectedPoint = null;
        }

        /// <summary>
        /// 左クリック時のハンドラ
        /// </summary>
        public override void OnSelectChangedPoint()
        {

            // Commit order is cancel the preview, apply once more, flush, then end.
            if (tempSelectedPoint != null)
            {
                CancelUpdateEntities();
                Modify(entities, tempSelectedPoint);
                FlushUpdateEntities();
                CommandEnd();

            }
        }

        /// <summary>
        /// FIXTUREの方向を編集
        /// </summary>
        /// <param name="entities">変更中図形配列</param>
        /// <param name="selectedItem">入力座標</param>
        void Modify(DbEntities entities, SelectedPoint selectedItem)
        {
            ModifyOnAxisArg arg = new ModifyOnAxisArg();
            arg.Name = name;

            for (int i = 0; i < selectEntity.Count; i++)
            {

                if (selectEntity[i].Entity is Fixture fixture)
                {
                    byte v1, v2;
                    Point vt;
                    double d1, d2;
                    // Both results are used only by their sign, relative to basePoint.
                    d1 = Point.Valvavan(selectedItem.Point - basePoint, vector);
                    d2 = Point.Valvavan(selectedItem.Point - basePoint, yvector);

                    // Zero counts as non-negative, so a point on the boundary gives PartsReverse
                    // true.
                    if (d1 >= 0)
                        v1 = 1;
                    else
                        v1 = 0;
                    fixture.PartsReverse = v1 != 0;

                    // A negative y-side result reverses the stored Vector and flips PartsReverse.
                    // Example: d1 = 2 and d2 = -1 set PartsReverse true, then the Vector is
                    // reversed and PartsReverse ends false.
                    if (d2 < 0)
                    {
                        vt = fixture.Vector;
                        vt.Reverse();
                        fixture.Vector = vt;
                        v2 = (byte)(fixture.PartsReverse ? 0 : 1);
                        fixture.PartsReverse = v2 != 0;

                    }


                }

            }

        }

    }
}
