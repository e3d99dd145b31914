/*
 * Serves as the abstract base for steel parts. It turns off several properties and aggregates
 * under the "Steel" classification, taking the model number from the aggregate value "型番".
 * PartsReverse and PartsScale parameters are backed by PartsAlignmentInfo. Drawing adds a hidden
 * square mark at the base point and at each search point; search points exist only on plan
 * surfaces, and near and overlap checks consider only other SteelParts. The IFC shape ID includes
 * the parts ID, parametric values, reverse flag and scale, so parts configured differently get
 * different IDs.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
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
    ///  鋼製部品ベースクラス
    /// </summary>
    [Serializable()]
    public abstract partial class SteelParts : FacilityEntity, IMachineParamChange
    {
        #region コンストラクタ

        //------------------------------------------------------------------------------
        // コンストラクタ
        //------------------------------------------------------------------------------
        public SteelParts() : base()
        {
            return;
        }

        #endregion コンストラクタ

        /// <summary>
        /// 目的
        /// </summary>
        public override bool EnablePropertyPurpose => false;

        /// <summary>
        /// 部品枝番
        /// </summary>
        public override bool EnablePropertyPartsSubSet => false;

        /// <summary>
        /// 単線端子マーク記号
        /// </summary>
        public override bool EnablePropertySingleScale => false;

        /// <summary>
        /// 絶縁
        /// </summary>
        public override bool EnablePropertyInsulation => false;


        /// <summary>
        /// 集計分類キー取得
        /// </summary>
        public override string AggregateBunruiKey => "Steel";


        /// <summary>
        /// 集計グループキー取得
        /// </summary>
        public override string AggregateGroupKey => base.AggregateGroupKey;

        /// <summary>
        /// 集計が有効か
        /// </summary>
        public override bool EnableAggregate => true;

        /// <summary>
        /// 集計「型番」取得
        /// </summary>
        public override string AggregateModelNumber => GetAggregateValue("型番", "");

        /// <summary>
        /// 計装属性が有効か
        /// </summary>
        public override bool EnabledPropertyElectricAttribute => false;

        /// <summary>
        /// The display text is the entity type name, not any per-instance data.
        /// </summary>
        public override string ToString()
        {
            return EntityTypeName;
        }

        /// <summary>
        /// 部品配置情報をクリア
        /// </summary>
        public override void ClearPartsAlignmentInfo()
        {
            // Resets only the scale, to 1, and the reverse flag, to false; other alignment fields
            // keep their values.
            PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
            // 倍率
            alignmentInfo.Scale = 1.0f;

            // 左右反転
            alignmentInfo.ReverseX = false;

            PartsAlignmentInfo = alignmentInfo;
        }

        /// <summary>
        /// ＩＦＣ図形ＩＤ取得
        /// </summary>
        public override string GetIfcShapeID()
        {
            // Without a parts item the ID stays empty.
            string shapeID = "";

            PartsItem partsitem = GetPartsItem();

            if (partsitem != null)
            {
                // 部品ＩＤ取得
                shapeID = PartsID.FullID;

                if (partsitem.IsParametric)
                {
                    // パラメータ部品なら、パラメータを設定　形状が変化するか分からないので埋め込む
                    foreach (string key in partsitem.ParametricValues.Keys)
                    {
                        string value = null;

                        // If a value is not found it stays null, and the concatenation then adds
                        // the key alone. Key "L" with value "100" adds "|L100".
                        TryGetParametricValue(key, ref value);

                        shapeID += "|" + key + value;
                    }
                }

                {
                    PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
                    // A finished ID looks like "ID|L100|[ReverseX]False|[Scale]1".
                    shapeID += "|" + "[ReverseX]" + alignmentInfo.ReverseX;
                }
                {
                    PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
                    shapeID += "|" + "[Scale]" + alignmentInfo.Scale;
                }
            }

            GC.KeepAlive(this);
            return shapeID;
        }

        public override bool GetParameter(string name, ref string value)
        {
            StringConvert.GetParameterName(name);
            // Base names are checked first, so they take priority over the two part names below.
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            if (name == "PartsReverse")
            {
                // The reverse flag is returned as the text of a bool, for example "True".
                value = PartsAlignmentInfo.ReverseX.ToString();
                return true;
            }
            else if (name == "PartsScale")
            {
                double Scale = PartsAlignmentInfo.Scale;

                value = Scale.ToString();
                return true;
            }

            GC.KeepAlive(this);
            return false;
        }

        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }

            // Returns true only for PartsReverse and PartsScale. Each is parsed through
            // StringConvert and written back through PartsAlignmentInfo.
            if (name == "PartsReverse")
            {
                PartsAlignmentInfo alignmentInfo = PartsAlignmentInfo;
                alignmentInfo.ReverseX = StringConvert.ToBoolean(value);
                PartsAlignmentInfo = alignmentInfo;
            }
            else if (name == "PartsScale")
            {
                var partsAlignmentInfo = PartsAlignmentInfo;
                partsAlignmentInfo.Scale = StringConvert.ToDouble(value);
                PartsAlignmentInfo = partsAlignmentInfo;
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// プロパティＩＤ取得
        /// </summary>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection IDCollection = base.GetPropertyIDs(arg);

            // The delete list below removes Geometry.PartsScale again, so of these two geometry
            // IDs only PartsReverse remains.
            IDCollection.Add("Geometry.PartsReverse");
            IDCollection.Add("Geometry.PartsScale");
            IDCollection.Add("Design.PenWidth");
            IDCollection.Add("Design.PenPattern");

            StringCollection deleteKeys = new StringCollection();

            // 削除キー
            deleteKeys.Add("Purpose.PurposeMark");
            deleteKeys.Add("Route.FlowDisp");
            deleteKeys.Add("SingleMark.SingleSizeVerticalPipe");
            deleteKeys.Add("Geometry.PartsScale");

            foreach (string key in deleteKeys)
            {
                IDCollection.Remove(key);
            }

            GC.KeepAlive(this);
            return UnionExternalPartsPropertyIDs(IDCollection);
        }

        /// <summary>
        /// ＤｒａｗＥｎｔｉｔｙデータ生成
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface? drawingSurface)
        {
            // No base drawing means no marks, and null is returned.
            DrawEntity? drawEntity = base.CreateDrawEntity(drawingSurface);

            if (drawEntity == null)
            {
                return null;
            }

            // 常時基準点マークを表示する

            Point basePoint = BasePoint;

            // Model coordinates are converted to screen coordinates by the surface matrix and then
            // its scale. A null surface leaves the point in model coordinates.
            if (drawingSurface != null)
            {
                // 画面上の位置にする

                basePoint *= drawingSurface.TransformMatrix;
                basePoint *= drawingSurface.TransformScale;
            }

            // The base-point mark is a hidden square in the entity's pen color.
            GdiPointItem waitPointItem = new GdiPointItem();
            waitPointItem.Hide = true;
            waitPointItem.PenColor = PenColor;
            waitPointItem.Point = basePoint;
            waitPointItem.Type = PointMark.Type.Square;
            drawEntity.AddGdiItem(waitPointItem);

            // In single depiction mode the search-point marks are skipped, and only the base-point
            // mark is added.
            if (canSingleDepiction(drawingSurface) == false)
            {
                //  シングル表示モードでは探索点表示はしない

                if (SearchPoints != null)
                {
                    // 探索点も表示する

                    for (int i = 0; i < SearchPoints.Count; ++i)
                    {
                        // 常時探索点マークを表示する

                        Point searchPoint = SearchPoints[i];

                        if (drawingSurface != null)
                        {
                            // 画面上の位置にする

                            searchPoint *= drawingSurface.TransformMatrix;
                            searchPoint *= drawingSurface.TransformScale;
                        }

                        // Search-point marks are hidden squares like the base mark, but no pen
                        // color is set on them.
                        GdiPointItem searchPointItem = new GdiPointItem();
                        searchPointItem.Hide = true;
                        searchPointItem.Point = searchPoint;
                        searchPointItem.Type = PointMark.Type.Square;
                        drawEntity.AddGdiItem(searchPointItem);
                    }
                }
            }

            GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// ＳｅａｒｃｈＰｏｉｎｔｓ生成
        /// </summary>
        public override SearchPoints? CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            // Only plan surfaces produce search points; every other surface type returns null.
            if (drawingSurface.Type != DrawingSurfaceType.Plane)
            {
                GC.KeepAlive(this);
                return null;
            }

            return base.CreateSearchPoints(drawingSurface);
        }

        /// <summary>
        /// 指定エンティティとの近接判定
        /// </summary>
        public override bool IsNearShape(ValleLia.Entities.Entity entity)
        {
            // Only another SteelParts can count as near; any other entity returns false without
            // asking the base.
            if ((entity as SteelParts) == null)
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
            if ((dbEntity as SteelParts) == null)
            {
                return false;
            }

            return base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface);
        }

        /// <summary>
        /// 指定ＤｂＥｎｔｉｔｙとの近接判定（重複禁止チェック、重複禁止チェック用）
        /// </summary>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // The overload without a surface passes null as the drawing surface.
            return IsNearShapeForOverlapEntity(dbEntity, null);
        }

        /// <summary>
        /// プリミティブ取得
        /// </summary>
        public override ValleLia.Primitives.Primitives GetPrimitives(IDrawingSurface? drawingSurface)
        {
            // Returns the base primitives unchanged; BoltHole changes them for solid views.
            return base.GetPrimitives(drawingSurface);
        }

        /// <summary>
        /// Left empty here; it is a hook for the machine-parameter interface that subclasses may
        /// override.
        /// </summary>
        public virtual void MachineParamChange(ModifyOnAxisArg arg)
        {
        }
    }
}
