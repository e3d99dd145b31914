/*
 * Models a bolt hole as a steel part: it reports one aggregate row, answers the name, model-number
 * and hole-text parameters, and trims the pen and single-mark property IDs. In a solid view on
 * steel it lengthens its cylinder, half-cylinder and cube primitives so they cut through. When the
 * part scale is exactly 1.0, CreateTrackers adds two trackers on the axis along Normal, running
 * between BasePoint and BasePoint + Normal × "パラメータＺ". Dragging either tracker calls ModifyOnAxis,
 * which rewrites that parameter and, for the base tracker, moves BasePoint. Scale and Reverse call
 * Backup first, then read PartsAlignmentInfo into a local, change it and assign it back.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// ボルト孔
    /// </summary>
    [Serializable()]
    public class BoltHole : SteelParts, IModifyOnAxis
    {
        #region コンストラクタ

        //------------------------------------------------------------------------------
        // コンストラクタ
        //------------------------------------------------------------------------------
        public BoltHole() : base()
        {
            return;
        }

        #endregion コンストラクタ

        /// <summary>
        /// ボルト孔テキスト
        /// </summary>

        private string BoltHoleText
        {
            get
            {
                // Looks up the translated text for the bolt-hole parts key; GetAggregateData uses
                // it as the row's Item, and GetParameter returns it for "BoltHoleText".
                return GetPartsIDLanguageTranslateText("Facility.BoltHole.BoltHole");
            }
        }

        /// <summary>
        /// 集計グループキー取得
        /// </summary>
        public override string AggregateGroupKey => "Hole";

        #region 鉄骨基本

        /// <summary>
        /// 単線端子記号を表示するか
        /// </summary>
        public override bool EnablePropertySingleID => false;

        #endregion 鉄骨基本

        /// <summary>
        /// 集計データ取得
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        public override AggregateData[]? GetAggregateData(AggregateArg arg, AggregateFile aggregateFile, AggregateZones zones)
        {
            // Without a parts item there is no row at all, and the method returns null rather than
            // an empty array.
            var partsitem = GetPartsItem();
            if (partsitem == null)
            {
                return null;
            }

            // A bolt hole always yields exactly one steel row, stored in slot 0.
            AggregateData[] datas = new AggregateData[1];

            AggregateDataSteel data = new AggregateDataSteel();

            datas[0] = data;

            data.GroupKey = AggregateGroupKey;

            // The assort group combines the classification key ("Steel", inherited from
            // SteelParts) with the group key "Hole".
            data.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);

            Layer? layer = FindLayer(LayerID);
            // If the layer cannot be found, the row gets an empty layer name instead of failing.
            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }
            data.Layer = layerName;

            data.Floor = BaseFloorAggregate;

            data.Item = BoltHoleText;

            data.Size = AggregateMachineName;

            data.Specification = AggregateModelNumber;

            // The quantity is fixed at 0 for every bolt-hole row.
            data.Value = 0;

            // Zone and custom-property columns are filled last, after all the fixed fields above
            // are set.
            SetAggregateCustomPropertyZoneData(arg, data);

            return datas;
        }

        /// <summary>
        /// ＤｂＥｎｔｉｔｙクローン作成
        /// </summary>
        public override DbEntity Clone()
        {
            // Clone builds a fresh BoltHole and fills it through Copy, so whatever Copy carries
            // over is exactly what a clone gets; BoltHole itself adds no fields beyond the base.
            BoltHole sourceEntity = new BoltHole();
            sourceEntity.Copy(this);

            return sourceEntity;
        }

        /// <summary>
        /// ＤｂＥｎｔｉｔｙコピー
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
        }

        /// <summary>
        /// 外部ファイル読込
        /// </summary>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);
        }

        /// <summary>
        /// 外部ファイル書出
        /// </summary>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
        }

        /// <summary>
        /// パラメータ取得
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            // "名称" and "型番" are answered before the base is asked, so they take priority over any
            // base value with the same name. "BoltHoleText" is checked only after the base
            // declines it.
            if (name == "名称")
            {
                value = AggregateMachineName;
                return true;
            }
            else if (name == "型番")
            {
                value = AggregateModelNumber;
                return true;
            }

            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            if (name == "BoltHoleText")
            {
                value = BoltHoleText;

                return true;
            }

            return false;
        }

        /// <summary>
        /// パラメータ設定
        /// </summary>
        /// <returns></returns>
        public override bool SetParameter(string name, string value)
        {
            // BoltHole accepts no parameters of its own, so the result is whatever the base setter
            // returns.
            if (base.SetParameter(name, value))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// プロパティＩＤ取得
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection IDCollection = base.GetPropertyIDs(arg);

            // Both the double and single pen width and pattern entries are removed. The
            // Design.PenWidth and Design.PenPattern entries that SteelParts adds are left in
            // place.
            IDCollection.Remove("Design.DoublePenWidth");

            IDCollection.Remove("Design.DoublePenPattern");

            IDCollection.Remove("Design.SinglePenWidth");

            IDCollection.Remove("Design.SinglePenPattern");

            // The model number is shown as a property; GetPropertyState forces it to read-only.
            IDCollection.Add("Parts.型番");

            IDCollection.Remove("SingleMark.DoubleSingle");

            GC.KeepAlive(this);
            // IDs from external parts are merged in last, after the local additions and removals.
            return UnionExternalPartsPropertyIDs(IDCollection);
        }


        /// <summary>
        /// プロパティ状態取得
        /// </summary>
        /// <param name="propertyID"></param>
        /// <returns></returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);

            // The model number is read-only no matter what state the base reports for it.
            if (propertyID == "Parts.型番")
            {
                state = PropertyState.ReadOnly;
            }

            // Any Parts.* property that is read-only at this point, including 型番, is handed to the
            // external-parts lookup with ReadOnly as the default, so that lookup has the final
            // say.
            if (state == PropertyState.ReadOnly)
            {
                if (propertyID.StartsWith("Parts."))
                {
                    state = GetExternalPartsPropertyState(propertyID, PropertyState.ReadOnly);
                }
            }

            return state;
        }
        
        /// <summary>
        /// エクスプローラツールで型番選択時のグループ情報の文字列
        /// </summary>
        public override string GetExpSelGroup()
        {
            string delimiterExpSellItem = "\\";

            // Joins the parts folder ID and the machine name with a backslash; folder "F" and name
            // "N" give "F\N".
            string text = PartsID.FolderFullID + delimiterExpSellItem + AggregateMachineName;

            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// エクスプローラツールで型番選択時の情報の文字列
        /// </summary>
        public override string GetExpSelItem()
        {
            string delimiterExpSellItem = "\\";
            string delimiterGrpID = "\\";
            // Builds FullID\name\model; for example ID "P", name "N" and model "M" give "P\N\M".
            string text = PartsID.FullID + delimiterExpSellItem
                                            + AggregateMachineName + delimiterGrpID
                                            + AggregateModelNumber;

            GC.KeepAlive(this);
            return text;
        }

        /// <summary>
        /// 表示データ作成
        /// </summary>
        public override DrawEntity? CreateDrawEntity(IDrawingSurface? drawingSurface)
        {
            // Adds nothing to the base drawing; a null from the base is passed straight through.
            DrawEntity? drawEntity = base.CreateDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }

            return drawEntity;
        }


        /// <summary>
        /// ＳｅａｒｃｈＰｏｉｎｔｓ生成
        /// </summary>
        public override SearchPoints? CreateSearchPoints(IDrawingSurface? drawingSurface)
        {
            // Search points exist only on plan surfaces; any other surface type gets null.
            if (drawingSurface.Type != DrawingSurfaceType.Plane)
            {
                GC.KeepAlive(this);
                return null;
            }

            return base.CreateSearchPoints(drawingSurface);
        }

        /// <summary>
        /// トラッカー作成（マウスドラッグ）
        /// </summary>
        public override Trackers? CreateTrackers(IDrawingSurface? drawingSurface)
        {
            // If the base yields no tracker set, no axis trackers are added and null is returned.
            Trackers trackers = base.CreateTrackers(drawingSurface);

            if (trackers == null)
            {
                return null;
            }

            {
                PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;

                // The axis trackers appear only at a part scale of exactly 1.0; a scaled part
                // keeps just the base trackers.
                if (alignmentInfo.Scale == 1.0)
                {
                    // 単位変更の時だけ有効にする

                    Tracker? tracker = null;

                    Point normal = Normal;

                    // ベースの高さの数値
                    string parameterKey = "パラメータＺ";
                    // Example: with BasePoint (0,0,0), Normal (0,0,1) and パラメータＺ = 50, the edge
                    // point is (0,0,50).
                    double valueEdgePoint = GetParameterDouble(parameterKey);

                    Point baseZ = normal * valueEdgePoint;
                    Point basePoint = BasePoint;
                    Point edgePoint = BasePoint + baseZ;

                    // 終了点トラッカーを作成
                    tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "EdgePoint", edgePoint, basePoint, normal);
                    trackers.Insert(tracker);

                    Point reverseNormal = normal * -1.0;

                    // 基準点トラッカーを作成
                    tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "BasePoint", basePoint, edgePoint, reverseNormal);
                    trackers.Insert(tracker);
                }
            }
            GC.KeepAlive(this);
            return trackers;
        }

        /// <summary>
        /// 指定エンティティとの近接判定
        /// </summary>
        public override bool IsNearShape(ValleLia.Entities.Entity entity)
        {
            // Only another BoltHole can count as near; any other entity returns false without
            // asking the base.
            if ((entity as BoltHole) == null)
            {
                return false;
            }

            return base.IsNearShape(entity);
        }

        /// <summary>
        /// 指定ＤｂＥｎｔｉｔｙとの近接判定（重複禁止チェック、重複禁止チェック用）
        /// </summary>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface? drawingSurface)
        {
            // Overlap checks likewise pair bolt holes only with other bolt holes.
            if ((dbEntity as BoltHole) == null)
            {
                return false;
            }

            return base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface);
        }

        /// <summary>
        /// プリミティブ取得
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface? drawingSurface)
        {
            ValleLia.Primitives.Primitives? primitives = base.GetPrimitives(drawingSurface);

            if (primitives != null)
            {
                // The primitives are stretched only for steel parts drawn on a solid surface;
                // every other case returns the base primitives unchanged.
                if (IsSteel())
                {
                    if (drawingSurface.Type == DrawingSurfaceType.Solid)
                    {
                        // 鉄骨は孔を設ける
                        foreach (Primitive primitive in primitives.Values)
                        {
                            // The types are compared exactly, so a subclass of Cylinder,
                            // CylinderHalf or Cube is not stretched.
                            if (primitive.GetType() == typeof(Cylinder))
                            {
                                Cylinder cylinder = primitive as Cylinder;
                                // The lower face moves 1 unit back along its normal and the depth
                                // grows by 2, so a depth of 10 becomes 12 and starts 1 unit
                                // earlier.
                                Point upper = cylinder.ShapeOfLower.Normal * 1.0;

                                // 孔を作るため、
                                cylinder.ShapeOfLower.Center -= upper;
                                cylinder.Depth += 2.0;
                            }
                            else if (primitive.GetType() == typeof(CylinderHalf))
                            {
                                CylinderHalf cylinder = primitive as CylinderHalf;
                                Point upper = cylinder.ShapeOfLower.Normal * 1.0;

                                // 孔を作るため、
                                cylinder.ShapeOfLower.Center -= upper;
                                cylinder.Depth += 2.0;
                            }
                            else if (primitive.GetType() == typeof(Cube))
                            {
                                Cube cube = primitive as Cube;
                                Point upper = cube.ShapeOfLower.Normal * 1.0;

                                // 孔を作るため、
                                cube.ShapeOfLower.Center -= upper;
                                cube.Depth += 2.0;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return primitives;
        }
        /// <summary>
        /// 軸上でのパラメータ変更
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            // This is the same parameter key CreateTrackers reads to place the edge point.
            string parameterKey = "パラメータＺ";

            if (arg.Name == "BasePoint" || arg.Name == "EdgePoint")
            {
                // Drags to zero or below are ignored, and the parameter and BasePoint stay
                // unchanged.
                if (0 < arg.Value)
                {
                    double value = arg.Value;

                    // ベースの高さの数値
                    double valueBasePoint = GetParameterDouble(parameterKey);

                    // The change in height: an old Z of 50 dragged to 80 gives 30. It uses the
                    // unrounded value.
                    double newParameter = value - valueBasePoint;

                    // The stored height is rounded to two places and goes through this class's
                    // SetParameter, which relies on the base setter to accept the key.
                    double value2 = Calc.Round(value, 2);
                    SetParameter(parameterKey, value2.ToString());

                    if (arg.Name == "BasePoint")
                    {
                        // 基準点削除なら、終了点にベース座標を設定するが、ベースを変更したので、終了点も変更する必要がある。

                        Point resultZ = Normal * (newParameter);

                        // Moving the base by −Normal × change keeps the edge point still. With
                        // base B and Z going from 50 to 80, the new base is B − 30N and the edge
                        // stays at B − 30N + 80N = B + 50N.
                        Point point2 = BasePoint - resultZ;
                        BasePoint = point2;
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        public override void Scale(ScaleArg arg)
        {
            // Backup runs before the base scaling or any change to the alignment.
            Backup();

            base.Scale(arg);

            // 拡大縮小
            if (arg.PartsScale)
            {
                PartsAlignmentInfo shapeInfo = PartsAlignmentInfo;

                // 以前の倍率と引数の倍率を掛け合わせる。
                shapeInfo.Scale = arg.Scale * shapeInfo.Scale;

                PartsAlignmentInfo = shapeInfo;
            }

            return;
        }

        /// <summary>
        /// 反転
        /// </summary>
        /// <param name="arg"></param>
        public override void Reverse(ReverseArg arg)
        {
            // Backup is taken before BasePoint or the alignment is altered.
            Backup();

            Matrix mtx;

            // BasePoint is shifted so that arg.BasePoint becomes the origin. The alignment point
            // is then reversed and the point shifted back. The final addition reads BasePoint
            // again after PartsAlignmentInfo has been assigned, so it sees any effect of the
            // reversal.
            Point workPoint = BasePoint;
            // ａｒｇの基準点分ずらして
            workPoint -= arg.BasePoint;
            BasePoint = workPoint;

            PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;

            // 座標（ベクトルの向き）反転
            alignmentInfo.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            PartsAlignmentInfo = alignmentInfo;

            // ａｒｇの基準点分戻して
            workPoint = BasePoint + arg.BasePoint;
            BasePoint = workPoint;

            // The drawing orientation is flipped only when the part itself is to be reversed.
            if (arg.PartsReverse)
            {
                mtx = Matrix.Identity;

                //ポリゴン描画情報の反転処理

                PartsAlignmentInfo alignmentInfo2 = PartsAlignmentInfo;
                // Each requested axis flips ReverseX, so with two axes set the flag ends as it
                // began. Each call recomputes the matrix with the same arguments, and the matrix
                // stays Identity when no axis is set.
                if (arg.ReverseX)
                {
                    alignmentInfo2.ReverseX = alignmentInfo2.ReverseX == false ? true : false;
                    mtx = alignmentInfo2.GetReverseMatrix(alignmentInfo2.YVector, alignmentInfo2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseY)
                {
                    alignmentInfo2.ReverseX = alignmentInfo2.ReverseX == false ? true : false;
                    mtx = alignmentInfo2.GetReverseMatrix(alignmentInfo2.YVector, alignmentInfo2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }
                if (arg.ReverseZ)
                {
                    alignmentInfo2.ReverseX = alignmentInfo2.ReverseX == false ? true : false;
                    mtx = alignmentInfo2.GetReverseMatrix(alignmentInfo2.YVector, alignmentInfo2.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                }

                // Only Vector and Normal are transformed; YVector keeps its earlier value.
                alignmentInfo2.Vector *= mtx;
                alignmentInfo2.Normal *= mtx;

                PartsAlignmentInfo = alignmentInfo2;
            }

            return;
        }
    }
}
