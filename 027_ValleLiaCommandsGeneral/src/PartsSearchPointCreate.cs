/*
 * Places part search points, either at a point the user picks or automatically at reference points
 * of selected solid shapes. OnInitialize registers the layer, design and operation panels and
 * fixes the pen settings. The panel's button event, hooked in OnStart, switches SelectItem between
 * entity selection and point selection. In point mode, OnMovePoint keeps one preview entity
 * updated through CreatePoint, and OnSelectChangedPoint either commits it or cancels it. In auto
 * mode, OnSelectChangedEntity creates one point per selected entity, at the candidate nearest the
 * click on paper, and commits them together; the shared field entity holds the pending point and
 * is reset to null after each commit or cancel.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Cube = ValleLia.Entities.General.Cube;
using CubeBend = ValleLia.Entities.General.CubeBend;
using CubeCylinder = ValleLia.Entities.General.CubeCylinder;
using CubeLean = ValleLia.Entities.General.CubeLean;
using CubeVarious = ValleLia.Entities.General.CubeVarious;
using Cylinder = ValleLia.Entities.General.Cylinder;
using CylinderBarrel = ValleLia.Entities.General.CylinderBarrel;
using CylinderBend = ValleLia.Entities.General.CylinderBend;
using CylinderLean = ValleLia.Entities.General.CylinderLean;
using CylinderPenne = ValleLia.Entities.General.CylinderPenne;
using CylinderSwell = ValleLia.Entities.General.CylinderSwell;
using CylinderVarious = ValleLia.Entities.General.CylinderVarious;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    //! <summary>
    //! パーツの接合・登録点作図コマンド
    //! </summary>
    public class PartsSearchPointCreate : Command
    {
        // コマンドのオペレーションパネル操作用オブジェクト
        private PartsSearchPointCreatePanel panel;

        // コマンドの連続入力用ポイント選択オブジェクト
        private SelectPoint selectPoint;

        // 参照対象選択オブジェクト
        private SelectEntity selectEntity;

        // 作図対象オブジェクト
        private PartsSearchPoint entity;

        // 初期入力レイヤー
        private const string LayerInitialKey = "機器器具\\接続口、有意点\\";

        //! <summary>
        //! パーツの接合・登録点作図コマンド
        //! </summary>
        public PartsSearchPointCreate()
        {
            // 特に無し
        }

        //! <summary>
        //! コマンドに必要なパネルの登録操作
        //! </summary>
        //! <param name="cmd">コマンド入力された文字列</param>
        //! <param name="args">コマンドの引数</param>
        //! <param name="selectEntity">選択図形のコレクション</param>
        //! <returns>パネル登録結果(常時成功)</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any preselection is dropped so the command starts empty; the same collection is kept
            // because it becomes the selection target in auto mode.
            selectEntity.Clear();
            this.selectEntity = selectEntity;

            AddLayerPanel(LayerPanelValueType.Nouse, LayerInitialKey);                            // 作図に関するパネルを登録する(レイヤー)
            AddDesignPanel(DesignPanelValueType.Nouse, true, true, true, false, true);  // 作図に関するパネルを登録する(色/線種/モデルモード)

            // 色は機器器具標準を固定設定して変更不可にする
            DesignPanel.Color = (short)151;

            // 線幅は太線(0.35mm)として固定設定して変更不可にする
            DesignPanel.Width = (short)7;

            // 線種は直線として固定設定して変更不可にする
            DesignPanel.Pattern = (short)0;

            // ポイント選択モードを対象終点として設定する。
            selectPoint = new SelectPoint();
            // The SelectPoint is created here, so OnEnd, OnModeChanged and BtnChanged can clear it
            // without a null check.
            selectPoint.SelectMode = SelectPoint.SelectModeFlags.EntityEnd;
            PartsSearchPointCreatePanel panel = new PartsSearchPointCreatePanel();
            this.panel = this.panel = panel;
            // The panel's IsBasePoint and IsAutoCreate values are read later by both CreatePoint
            // overloads and by BtnChanged.
            AddPanel(panel, 20);                                   // オペレーションパネルを登録する
            return true;
        }

        //! <summary>
        //! コマンド開始操作
        //! </summary>
        public override void OnStart()
        {
            OperationMessage = "パーツの基準点となる位置を指定します";
            // Entity selection is active at start, whatever the panel shows, until BtnChanged
            // switches SelectItem.
            SelectItem = selectEntity;

            // BtnChanged is the only place that changes SelectItem after start, so this
            // subscription is what makes point mode reachable.
            panel.BtnChanged += new EventHandler(BtnChanged);

            // The same key is used by the layer panel registration, so the initial layer matches
            // the registered default.
            SetLayerInitial(LayerInitialKey);
        }

        //! <summary>
        //! コマンド終了操作
        //! </summary>
        public override void OnEnd()
        {
            selectPoint.Clear();
            GC.KeepAlive(this);
        }

        //! <summary>
        //! コマンドのモード変更操作
        //! </summary>
        public override void OnModeChanged()
        {
            // A mode change drops partial point input and cancels the uncommitted preview, so no
            // half-built entity survives into the new mode.
            selectPoint.Clear();
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        //! <summary>
        //! Enterボタン(左クリックによるアプリケーション決定操作)
        //! </summary>
        public override void OnEnter()
        {
            CommandEnd();
        }

        //! <summary>
        //! Enterボタンの表示状態の操作
        //! </summary>
        //! <param name="status">作図に必要なパネルの操作状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Enter is enabled only while no point is selected; since OnSelectChangedPoint clears
            // selectPoint after each placement, it is normally enabled between picks.
            status.Enabled = (selectPoint.Count == 0) ? true : false;
            GC.KeepAlive(this);
        }

        //! <summary>
        //! Backボタン(右クリックによるアプリケーションキャンセル操作)
        //! </summary>
        public override void OnBack()
        {
            // The preview reference is dropped before undoing. With at least one commit, Back
            // undoes the last one; with none, Back ends the command.
            entity = null;
            if (FlushCount > 0)
            {
                Undo();
                entity = null;
            }
            else
            {
                CommandEnd();
            }
        }

        //! <summary>
        //! Backボタンの表示状態の操作
        //! </summary>
        //! <param name="status">作図に必要なパネルの操作状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        //! <summary>
        //! ポイント選択入力操作(ポイント入力中)
        //! </summary>
        //! <param name="tempItem">入力座標</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // CreatePoint reuses entity while it is non-null, so cursor movement updates one
            // preview entity instead of creating a new one per move.
            CreatePoint(tempItem);
            Invalidate();
        }

        //! <summary>
        //! ポイント選択入力操作(ポイント入力取消し)
        //! </summary>
        public override void OnLeavePoint()
        {
            // When the cursor leaves point input, the preview is cancelled so no stray point is
            // left behind.
            if (entity != null)
            {
                CancelUpdateEntities();
                entity = null;
                Invalidate();
            }
        }

        //! <summary>
        //! ポイント選択入力操作(ポイント選択確定)
        //! </summary>
        public override void OnSelectChangedPoint()
        {
            // For example, one click gives Count 1; CreatePoint moves the preview to exactly
            // selectPoint[0], and the result is then committed or discarded.
            if (selectPoint.Count >= 1)
            {
                CreatePoint(selectPoint[0]);
                // CheckEntity only tests that an entity exists; no geometric validation is done.
                if (CheckEntity())
                {
                    // フラッシュカウントを積んでアンドゥ回数を記録させる。
                    FlushUpdateEntities();
                }
                else
                {
                    // 図形を破棄する
                    CancelUpdateEntities();
                }
                // Resetting entity makes the next OnMovePoint create a fresh entity rather than
                // move the committed one, and clearing selectPoint re-enables Enter.
                Invalidate();
                entity = null;
                selectPoint.Clear();
            }
            GC.KeepAlive(this);
        }

        //! <summary>
        //! 参照対象選択入力操作(対象選択確定)
        //! </summary>
        public override void OnSelectChangedEntity()
        {
            double len;
            double minLen;
            Point minPoint;
            PointArray pa;

            // Each selected entity yields one candidate list and one created point, whichever
            // branch it hits.
            for (int i = 0; i < selectEntity.Count; i++)
            {
                SelectedEntity focus = selectEntity[i];
                var entity = (Entity)focus.Entity;

                pa = new PointArray();
                // Types are matched exactly with GetType(), so an entity whose type is none of
                // those listed hits no branch and leaves pa empty.
                if (entity.GetType() == typeof(Cylinder))
                {
                    // 円柱図形
                    var cylinder = (Cylinder)entity;
                    // Cylinder-like shapes offer two candidates, the lower and upper centre
                    // points; only Cube adds side midpoints, for six candidates.
                    pa.Add(cylinder.CenterPointOfLower);
                    pa.Add(cylinder.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CylinderBarrel))
                {
                    // 樽型円柱図形
                    var cylinderBarrel = (CylinderBarrel)entity;
                    pa.Add(cylinderBarrel.CenterPointOfLower);
                    pa.Add(cylinderBarrel.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CylinderBend))
                {
                    // 円柱屈曲図形
                    var cylinderBend = (CylinderBend)entity;
                    pa.Add(cylinderBend.CenterPointOfLower);
                    pa.Add(cylinderBend.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CylinderLean))
                {
                    // 円柱長短図形
                    var cylinderLean = (CylinderLean)entity;
                    pa.Add(cylinderLean.CenterPointOfLower);
                    pa.Add(cylinderLean.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CylinderVarious))
                {
                    // 円柱種別図形
                    var cylinderVarious = (CylinderVarious)entity;
                    pa.Add(cylinderVarious.CenterPointOfLower);
                    pa.Add(cylinderVarious.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CylinderPenne))
                {
                    // ストローク図形
                    var cylinderPenne = (CylinderPenne)entity;
                    pa.Add(cylinderPenne.CenterPointOfLower);
                    pa.Add(cylinderPenne.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CubeCylinder))
                {
                    // 四角円柱図形
                    var cubeCylinder = (CubeCylinder)entity;
                    pa.Add(cubeCylinder.CenterPointOfLower);
                    pa.Add(cubeCylinder.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CylinderSwell))
                {
                    // 円柱膨張図形
                    var cylinderSwell = (CylinderSwell)entity;
                    pa.Add(cylinderSwell.CenterPointOfLower);
                    pa.Add(cylinderSwell.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(Cube))
                {
                    // 直方体図形
                    var cube = (Cube)entity;

                    pa.Add(cube.CenterPointOfLower); // 底面重心点
                    pa.Add(cube.CenterPointOfUpper); // 上面重心点

                    var topPointOfUpper = cube.TopPointOfUpper;
                    // Each side midpoint averages the matching lower and upper points; for
                    // example, (0,10,0) and (0,10,20) give (0,10,10).
                    var midTop = (cube.TopPointOfLower + topPointOfUpper) / 2; 
                    pa.Add(midTop); // 上側中間点

                    var bottomPointOfUpper = cube.BottomPointOfUpper;
                    var midBottom = (cube.BottomPointOfLower + bottomPointOfUpper) / 2;
                    pa.Add(midBottom); // 下側中間点
                    
                    var leftPointOfUpper = cube.LeftPointOfUpper;
                    var midLeft = (cube.LeftPointOfLower + leftPointOfUpper) / 2;
                    pa.Add(midLeft); // 左側中間点

                    var rebtPpintOfUpper = cube.RightPointOfUpper;
                    var midRight = (cube.RightPointOfLower + rebtPpintOfUpper) / 2;
                    pa.Add(midRight); // 右側中間点
                }
                else if (entity.GetType() == typeof(CubeBend))
                {
                    // スリーブ図形
                    var cubeBend = (CubeBend)entity;
                    pa.Add(cubeBend.CenterPointOfLower);
                    pa.Add(cubeBend.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CubeVarious))
                {
                    // 四角種別図形
                    var cubeVarious = (CubeVarious)entity;
                    pa.Add(cubeVarious.CenterPointOfLower);
                    pa.Add(cubeVarious.CenterPointOfUpper);
                }
                else if (entity.GetType() == typeof(CubeLean))
                {
                    // 四角長短図形
                    var cubeLean = (CubeLean)entity;
                    pa.Add(cubeLean.CenterPointOfLower);
                    pa.Add(cubeLean.CenterPointOfUpper);
                }

                // 指示点と近い位置を参照して設定する。
                minLen = 1e16;
                // A nearest-candidate search. If pa is empty, minPoint keeps this
                // default-constructed Point and a search point is still created there.
                minPoint = new Point();
                var sp1 = focus.SelectPaperPoint;
                foreach (Point item in pa)
                {
                    // Distance is measured in paper space of the current viewport, so the
                    // candidate that looks closest to the click wins. For example, candidates 3
                    // and 8 units away pick the first; on a tie, the strict comparison keeps the
                    // earlier candidate.
                    len = sp1.Distance(CurrentViewport.PointToPaper(item));
                    if (minLen > len)
                    {
                        minLen = len;
                        minPoint = item;
                    }
                }

                // The source entity's layer is passed on, so the point lands on the part's layer
                // rather than the panel layer; this overload also fixes the pen values instead of
                // reading DesignPanel.
                CreatePoint(minPoint, (short)entity.LayerID);
            }

            // 図形を確定する
            selectEntity.Clear();
            // One flush after the loop commits every point created in this batch together.
            FlushUpdateEntities();
            this.entity = null;
        }

        //! <summary>
        //! パーツの基準点の図形生成操作
        //! </summary>
        //! <param name="point">ポイント座標</param>
        //! <param name="layerID">レイヤーID</param>
        private void CreatePoint(Point point, short layerID)
        {
            // 作図図形の生成
            entity = (PartsSearchPoint)CreateEntity(typeof(PartsSearchPoint));
            entity.LayerID = (uint)layerID;

            // 作図図形の設定
            entity.PenColor = 1;  // 機器器具標準色は赤系固定にする
            entity.PenWidth = 28; // 0.325mm(太線相当) 相当の固定にする
            entity.PenPattern = DesignPanel.Pattern;
            entity.Location = point;

            // ~0 is -1, so a base point gets OrderIndex 0 and any other point gets -1.
            int orderIndex = 0;
            if (!panel.IsBasePoint)
            {
                orderIndex = ~orderIndex;
            }
            entity.OrderIndex = orderIndex;

            GC.KeepAlive(this);
        }

        //! <summary>
        //! パーツの基準点の図形生成操作
        //! </summary>
        //! <param name="p1">選択ポイント</param>
        private void CreatePoint(SelectedPoint p1)
        {
            // An existing preview is reused, so repeated calls during cursor movement keep
            // updating one entity.
            if (entity == null)
            {
                // 作図図形の生成
                entity = (PartsSearchPoint)CreateEntity(typeof(PartsSearchPoint));
            }

            var vp = p1.Viewport;
            var layout = p1.Layout;
            // The layout and viewport come from the picked point, and the layer comes from the
            // layer panel, unlike the overload used in auto mode.
            entity.SetCommonMode(layout, vp, DesignPanel.ModelMode);
            entity.LayerID = GetLayerID();

            // 作図図形の設定
            entity.PenColor = DesignPanel.Color;
            entity.PenWidth = DesignPanel.Width;
            entity.PenPattern = DesignPanel.Pattern;
            entity.Location = p1.Point;

            // Same rule as the other overload: 0 for a base point, otherwise ~0, which is -1.
            int orderIndex = 0;
            if (!panel.IsBasePoint)
            {
                orderIndex = ~orderIndex;
            }
            entity.OrderIndex = orderIndex;

            GC.KeepAlive(this);
        }

        //! <summary>
        //! 作図図形の生成チェック
        //! </summary>
        //! <returns>図形の生成結果</returns>
        private bool CheckEntity()
        {
            // Returns true exactly when a pending entity exists.
            return (entity != null) ? true : false;
        }

        /// <summary>
        /// Both selections are cleared on a switch, so points or entities picked in the old mode do
        /// not carry over into the new one.
        /// </summary>
        public void BtnChanged(object sender,EventArgs e)
        {
            if (panel.IsAutoCreate)
            {
                SelectItem = selectEntity;
            }
            else
            {
                SelectItem = selectPoint;
            }
            selectPoint.Clear();
            selectEntity.Clear();
            GC.KeepAlive(this);
        }
    }
}
