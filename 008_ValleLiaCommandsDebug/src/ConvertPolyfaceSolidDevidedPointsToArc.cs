/*
 * Finds runs of edges in each selected PolyfaceSolid's outline that have about the same length and
 * turn by a steady angle, and replaces each run with a single arc vertex. OnInitialize keeps the
 * caller's selection, and OnStart hands it to the base class. OnSelectingEntity lets only
 * PolyfaceSolid entities be picked. On Enter, each selected solid goes through ConvertEntity, and
 * the source entity is then deleted. ConvertEntity first scans every edge, wrapping from the last
 * vertex to the first, and records runs as start-vertex and edge-count pairs. It then rewrites the
 * primitive's vertex list run by run and builds new entities from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// 複数の点で構成されている円弧に相当する線要素を円弧(直線ではない)に変換するコマンド
    /// </summary>
    public class ConvertPolyfaceSolidDevidedPointsToArc : Command
    {

        //===================================================
        //メンバー変数
        private SelectEntity cmdSelectEntity = null;

        //コンストラクタ

        /// <summary>ConvertPolyfaceSolidDevidedPointsToArcクラスの新しいインスタンスを初期化します。</summary>
        public ConvertPolyfaceSolidDevidedPointsToArc()
        {
        }

        //メソッド
        /// <summary>初期化</summary>
        /// <param name="cmd">コマンドラインで入力された文字列</param>
        /// <param name="args">入力された文字列を配列に変換</param>
        /// <param name="selectEntity">選択されている要素</param>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection is kept for OnStart and OnEnter, and a non-empty selection sets
            // ObjectStart.
            cmdSelectEntity = selectEntity;
            if(selectEntity.Count != 0)
            {
                this.ObjectStart = true;
            }
            return true;
        }

        /// <summary>開始</summary>
        public override void OnStart()
        {
            base.SelectItem = cmdSelectEntity;
        }

        /// <summary>終了</summary>
        public override void OnEnd()
        {
        }

        /// <summary>Enterキーが押された</summary>
        public override void OnEnter()
        {
            PolyfaceSolid sourceEntity;

            //選択してある物は全てArc要素を変換する。
            foreach (var entity in this.cmdSelectEntity.GetEntities())
            {
                //-----------------------
                //PolyfaceSolidの認識
                sourceEntity = entity as PolyfaceSolid;
                // Entities that are not PolyfaceSolid are skipped, and a solid is deleted only
                // after its replacement has been built.
                if(sourceEntity != null)
                {
                    //-----------------------
                    //変換
                    this.ConvertEntity(sourceEntity);

                    //-----------------------
                    //変換前の線要素を削除
                    sourceEntity.Delete();
                }
            }
            
            //-----------------------
            //表示に反映
            this.FlushUpdateEntities();
            // Pending entity updates are flushed to the display before the command ends.
            this.CommandEnd();
        }

        /// <summary>Enter入力された後のコマンド状態</summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>線要素の選択時</summary>
        /// <param name="entity">線要素の選択ならばTrue、それ以外ならFalse</param>
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // Only PolyfaceSolid entities pass this filter when the user picks entities.
            bool ret = typeof(PolyfaceSolid).IsInstanceOfType(entity);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>選択されている線要素が変更された</summary>
        public override void OnSelectChangedEntity()
        {
        }
        
        /// <summary>線要素を変換</summary>
        /// <param name="sourceEntity">変換元の要素</param>
        private DbEntities ConvertEntity(PolyfaceSolid sourceEntity)
        {
            // Only the first primitive of the entity is read and rewritten.
            var primitive = (Primitives.PolyfaceSolid)sourceEntity.CreatePrimitiveList()[0];
            var points = primitive.GetVertexs();

            // Each entry holds a run's start vertex index and its number of edges.
            var indexes = new List<Tuple<int,int>>();
            // Holds the previous edge's XY direction; Empty means no edge has been seen yet, so
            // the first edge only starts a run.
            var prevPoint = Math.Point.Empty;
            int arcStart = -1;
            double prevLength = 0;
            double beforeAngle = 0;
            int arcCount = 0;
            for (int i = 0; i < points.Count; i++)
            {
                //次の要素のインデックスを計算(最後の次は最初に戻る)
                var nextI = i + 1;
                if (i + 1 == points.Count)
                {
                    nextI = 0;
                }
                //XY平面の座標を取り出す
                var point1 = new Math.Point(points[i].X, points[i].Y, 0);
                var point2 = new Math.Point(points[nextI].X, points[nextI].Y, 0);
                //次のベクトルの方向と平面上の長さを取得
                var nextV = point2 - point1;
                var dir = nextV.UnitVector();
                // The direction is taken in the XY plane, but the length is the distance between
                // the original vertices.
                var length = points[i].Distance(points[nextI]);

                //最初の要素として登録
                if (prevPoint == Math.Point.Empty)
                {
                    arcStart = i;
                    prevLength = length;
                }
                else
                {
                    //直前の要素との角度確認
                    var angle = prevPoint.Angle(dir);
                    // Right turns get a negative angle, so bends in opposite directions are not
                    // taken as the same angle.
                    if (prevPoint.IsRightVectorXY(dir))
                    {
                        angle *= -1;
                    }
                    //0度から30度までならプラスとして数えていく
                    var plus = (System.Math.Abs(angle) < 30
                        && length < prevLength * 1.1 && length > prevLength * 0.9)
                        ? 1
                        : 0;
                    //最初の2度はそのまま登録する
                    if (plus == 1 && beforeAngle == 0)
                    {
                        // A matching edge right after a reset counts itself and the previous edge,
                        // giving 2. An angle of exactly 0 leaves beforeAngle at 0, so a straight
                        // run keeps landing here and never reaches the count of 3 needed to be
                        // recorded.
                        prevLength = length;
                        beforeAngle = angle;
                        arcCount = 2;
                    }
                    //前回との角度の一致数チェック
                    else if (plus == 1 && Math.Calc.IsNearValue(angle, beforeAngle, 2))
                    {
                        prevLength = length;
                        beforeAngle = angle;
                        // The turn is within the tolerance of 2 of the last angle, so the run
                        // grows by one edge.
                        arcCount++;
                    }
                    else
                    {
                        //プラスの連続数が3度以上の場合
                        if (arcCount >= 3)
                        {
                            //弧状の範囲を保存
                            indexes.Add(new Tuple<int, int>(arcStart, arcCount));
                        }
                        // After any recorded run is saved, the counters reset and this edge
                        // becomes the start of the next candidate run.
                        arcCount = 0;
                        prevLength = length;
                        beforeAngle = 0;
                        arcStart = i;
                    }
                }
                // The direction is stored for comparison with the next edge.
                prevPoint = (Math.Point)dir;
            }
            //プラスの連続数が3度以上の場合
            if (arcCount >= 3)
            {
                //弧状の範囲を保存
                indexes.Add(new Tuple<int, int>(arcStart, arcCount));
            }

            //登録してある弧を変更したPolySolidを作る
            var offset = 0;
            //小さい弧状を最初から保存している
            foreach (var index in indexes)
            {
                // Earlier replacements shrank the vertex list, so the start is shifted back by
                // offset. For a run (4, 5) with offset 0, start is 4, end is 9 and the middle
                // vertex is 4 + 5/2 = 6.
                var start = index.Item1 - offset;
                var end = index.Item2 + start;
                // A run that ends on the edge back to the first vertex ends at vertex 0.
                if (end == primitive.VertexCount)
                {
                    end = 0;
                }
                //弧状の範囲の最初の座標と平面上の方向取得
                var p2 = points[start];
                var dir2 = new Math.Point(p2.X, p2.Y, 0);
                //弧状の範囲の最後の座標と平面上の方向取得
                var p3 = points[end];
                var dir3 = new Math.Point(p3.X, p3.Y, 0);
                //弧状の範囲の中間の座標と平面上の方向取得
                var p4 = points[(index.Item2 / 2) + start];
                var dir4 = new Math.Point(p4.X, p4.Y, 0);
                //3つの座標から弧状の形を得る
                var arc = Math.Arc.GetArc(dir2, dir3, dir4);

                //弧の中間点の座標を作る
                var point = arc.Middle;
                // The arc through the run's first, last and middle XY points supplies the one
                // vertex that replaces the run's interior.
                var point10 = new Math.Point2D(point);

                //弧状の範囲の間の不要な線要素を削除
                var nextStart = start + 1;
                // A run whose end lies more than one past its start, or that wraps to vertex 0,
                // has interior vertices to remove.
                if (nextStart < end || end == 0)
                {
                    // Removes the vertices between start and end, always at start + 1, leaving only the
                    // run's two end vertices.
                    for (int i = (end == 0 ? primitive.VertexCount : end) - nextStart; i > 0; i--)
                    {
                        // For start 4 and end 9 this runs 4 times and removes vertices 5 to 8.
                        // When end is 0, every vertex after start is removed.
                        primitive.RemoveAtPoint(start + 1);
                    }
                }
                //弧状要素を追加する
                primitive.InsertVertex(start + 1, point10);
                primitive[start + 1] = Primitives.PolyfaceSolidVertexType.VertexType_2;

                //最初の小さい弧状を追加したので、今回の範囲の総数(元の座標群)を
                //次回以降の計算時にマイナスする
                offset += (index.Item2 - 2);
            }
            // New entities are built from the rewritten primitive and take the source entity's
            // common members.
            var entities = this.CreateEntitiesPrimitiveBase(primitive);
            foreach (PolyfaceSolid entity in entities)
            {
                entity.CopyCommonMember(sourceEntity);
            }
            // Keeps this command object reachable until the conversion has finished.
            GC.KeepAlive(this);

            return entities;
        }
    }
}
