/*
 * Models a straight electrical rack, duct, raceway, busduct or busduct box piece that is joined to
 * its neighbours by two connection ports, items[1] and items[2]. SetChainedItem places those ports
 * around BasePoint. After that, the size setters, the top and bottom height getters, the shape
 * builders and the export methods all read the same two ports. ShowType decides how GetPrimitives
 * builds the geometry: clamp beams, a busduct prism, a tapered duct solid, a box with an optional
 * label, or a dummy point. It falls back to question primitives when the ports are missing or
 * inconsistent. Box dimensions are kept as string parts system data and read back through
 * BoxWidth, BoxLength and BoxDepth, while fixed EntityType strings choose aggregation keys, size
 * text, export codes and shape comparisons.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities.FacilityItems;
using System.Collections.Specialized;
using Calc = ValleLia.Math.Calc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 設備電気器具・サイズ指定のことです。
    /// </summary>
    [Serializable()]
    public class ElRackStraight : ElRackParts, IDordeNoExport 
    {
        #region プロパティー

        /// <summary>
        /// 上端高さを取得します。
        /// </summary>
        public override double TopHeight
        {
            get
            {
                // Starts from the base point's Z, which is returned unchanged unless both ports
                // exist and port 1's size passes IsRectDuctType.
                double ret = BasePoint.Z;
                ChainedItem chain1 = items[1]; //接続口1(始点)
                ChainedItem chain2 = items[2]; //接続口2(終点)
                // A port 1 Vector parallel to Z takes the vertical branch, where the top is simply
                // the higher of the two port Z values with no half-size added.
                if (chain1 != null && chain2 != null && chain1.Size.IsRectDuctType() == true)
                {
                    //縦棒チェックして配管の計算方法を変更
                    if (!Point.IsParallel(Point.ZVector, chain1.Vector))
                    {
                        // calcChain works on a copy of port 2, so widening its size in the
                        // near-equal case never changes the stored port.
                        ChainedItem calcChain = new ChainedItem(); //中心位置計算用
                        ChainedItem bigChain = null;
                        calcChain.Copy(chain2);
                        //2つの口の基点が異なる場合、基準となる口を決める
                        if (chain1.Point.Z > chain2.Point.Z)
                        {
                            //太い方の口を測定に使用
                            bigChain = new ChainedItem();
                            // Port 1 is measured only when its Z is strictly above port 2's. A tie
                            // within IsNearValue falls to the next branch, and a lower port 1
                            // leaves port 2's copy as the measure.
                            bigChain.Copy(chain1);
                        }
                        else if (Calc.IsNearValue(chain1.Point.Z, chain2.Point.Z) == true)
                        {
                            //サイズが少しでも大きいほうを使う
                            if (calcChain.Size.Value2 < chain1.Size.Value2)
                            {
                                // On a tie the copy takes the larger of each dimension separately.
                                // For example, port 1 at 300×100 and port 2 at 200×150 give
                                // 300×150 for the measure.
                                calcChain.Size.Value2 = chain1.Size.Value2;
                            }
                            if (calcChain.Size.Value1 < chain1.Size.Value1)
                            {
                                calcChain.Size.Value1 = chain1.Size.Value1;
                            }
                        }

                        ChainedItem descChain = null; //高さ測定用
                        if (bigChain != null)
                        {
                            descChain = bigChain; //太い方
                        }
                        else
                        {
                            descChain = calcChain;
                        }

                        // Picks whichever cross-section axis, Normal or YVector, leans more
                        // towards Z. Half the port size along that axis is then added to the
                        // port's center point.
                        if (System.Math.Abs(descChain.YVector.Z) < System.Math.Abs(descChain.Normal.Z))
                        {
                            //Zへの傾き
                            double scale;
                            if (descChain.Normal.Z < 0)
                            {
                                // The sign follows the axis direction so the offset always points
                                // up. Normal (0,0,1), Value2 200 and port Z 1000 give 1000 + 100 =
                                // 1100, and Normal (0,0,-1) gives (0,0,-1)·200·-0.5 = +100, so
                                // also 1100.
                                scale = -0.5;
                            }
                            else
                            {
                                scale = 0.5;
                            }
                            Point work = descChain.Normal * descChain.Size.Value2 * scale;
                            Point calc = descChain.Point + work;
                            ret = calc.Z;
                        }
                        else
                        {
                            //Y方向がZ方向に近い
                            double scale;
                            if (descChain.YVector.Z < 0)
                            {
                                scale = -0.5;
                            }
                            else
                            {
                                scale = 0.5;
                            }
                            // Along YVector the half-size uses Value1, while the Normal branch
                            // uses Value2, so YVector is paired with the first size dimension.
                            Point work = descChain.YVector * descChain.Size.Value1 * scale;
                            Point calc = descChain.Point + work;
                            ret = calc.Z;
                        }
                    }
                    else
                    {
                        //縦棒
                        ret = System.Math.Max(chain1.Point.Z, chain2.Point.Z);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// 底の高さを取得します。
        /// </summary>
        public override double BottomHeight
        {
            get
            {
                // Mirrors TopHeight with the Z comparison and every sign turned round. Here both
                // ports' sizes must be non-null and pass IsRectDuctType.
                double ret = BasePoint.Z;
                ChainedItem chain1 = items[1]; //接続口1(始点)
                ChainedItem chain2 = items[2]; //接続口2(終点)
                // A vertical run returns the lower of the two port Z values with no size taken
                // off.
                if (chain1 != null && chain2 != null 
                     && chain1.Size != null && chain1.Size.IsRectDuctType() == true
                     && chain2.Size != null && chain2.Size.IsRectDuctType() == true)
                {
                    //縦棒チェックして配管の計算方法を変更
                    if (!Point.IsParallel(Point.ZVector, chain1.Vector))
                    {
                        ChainedItem calcChain = new ChainedItem(); //中心位置計算用
                        ChainedItem bigChain = null;
                        calcChain.Copy(chain2);
                        //2つの口の基点が異なる場合、基準となる口を決める
                        if (chain1.Point.Z < chain2.Point.Z)
                        {
                            //太い方の口を測定に使用
                            bigChain = new ChainedItem();
                            // Port 1 is measured only when it lies strictly below port 2. A
                            // near-equal pair uses port 2's copy widened to the larger size.
                            bigChain.Copy(chain1);
                        }
                        else if (Calc.IsNearValue(chain1.Point.Z, chain2.Point.Z) == true)
                        {
                            //サイズが少しでも大きいほうを使う
                            if (calcChain.Size.Value2 < chain1.Size.Value2)
                            {
                                // Same per-dimension widening as in TopHeight, e.g. 300×100
                                // against 200×150 gives a 300×150 measure.
                                calcChain.Size.Value2 = chain1.Size.Value2;
                            }
                            if (calcChain.Size.Value1 < chain1.Size.Value1)
                            {
                                calcChain.Size.Value1 = chain1.Size.Value1;
                            }
                        }

                        ChainedItem descChain = null; //高さ測定用
                        if (bigChain != null)
                        {
                            descChain = bigChain; //太い方
                        }
                        else
                        {
                            descChain = calcChain;
                        }

                        if (System.Math.Abs(descChain.YVector.Z) < System.Math.Abs(descChain.Normal.Z))
                        {
                            //Zへの傾き
                            double scale;
                            if (descChain.Normal.Z < 0)
                            {
                                // Signs are the reverse of TopHeight so the offset points down.
                                // Normal (0,0,1), Value2 200 and port Z 1000 give 1000 − 100 =
                                // 900.
                                scale = 0.5;
                            }
                            else
                            {
                                scale = -0.5;
                            }
                            Point work = descChain.Normal * descChain.Size.Value2 * scale;
                            Point calc = descChain.Point + work;
                            ret = calc.Z;
                        }
                        else
                        {
                            //Y方向がZ方向に近い
                            double scale;
                            if (descChain.YVector.Z < 0)
                            {
                                scale = 0.5;
                            }
                            else
                            {
                                scale = -0.5;
                            }
                            // Uses Value1 along YVector, matching the pairing in TopHeight.
                            Point work = descChain.YVector * descChain.Size.Value1 * scale;
                            Point calc = descChain.Point + work;
                            ret = calc.Z;
                        }
                    }
                    else
                    {
                        //縦棒
                        ret = System.Math.Min(chain1.Point.Z, chain2.Point.Z);
                    }
                }
                return ret;
            }
        }

        private double BoxWidth
        {
            get
            {
                // Reads the "ボックス幅" parts system data. When it converts to zero, the smaller of
                // RackHeight and RackWidth is used instead, e.g. 150 high and 400 wide give 150.
                double result = StringConvert.ToDouble(this.get_PartsSystemData("ボックス幅"));
                if (result == 0)
                {
                    //指定がない場合、ここで計算して返すように予防策
                    result = System.Math.Min(this.RackHeight, this.RackWidth);
                }
                return result;
            }
        }

        private double BoxLength
        {
            get
            {
                // Unlike BoxWidth there is no fallback, so a zero stored value is returned as
                // zero.
                double result = StringConvert.ToDouble(this.get_PartsSystemData("ボックス長さ"));
                return result;
            }
        }

        private double BoxDepth
        {
            get
            {
                // Read the same way as BoxLength, also with no fallback.
                double result = StringConvert.ToDouble(this.get_PartsSystemData("ボックス厚み"));

                return result;
            }
        }


        /// <summary>
        /// 設備電気器具・メール 1番目の幅を設定、取得します。
        /// </summary>
        public override double RackWidth1
        {
            set
            {
                // Ignored when the value is unchanged, near zero or negative, so a width can never
                // be driven to zero through this setter.
                if (this.RackWidth1 != value && Calc.IsNearZero(value) == false && value >= 0)
                {
                    // Backup runs before any port is touched, and the bottom height is read while
                    // the ports still carry the old size.
                    this.Backup();
                    double backupBottom = this.BottomHeight;

                    ChainedItem chain;
                    chain = this.get_ChainedItem(1);
                    if (chain != null)
                    {
                        // Width is stored in Size.Value1. In Box mode port 2 gets the same value,
                        // keeping both ends one size, which matches how SetChainedItem copies port
                        // 1's size to port 2 for boxes.
                        chain.Size.Value1 = value;
                    }
                    if (this.ShowType == ElRackParts.ShowTypes.Box)
                    {
                        chain = this.get_ChainedItem(2);
                        if (chain != null)
                        {
                            chain.Size.Value1 = value;
                        }
                    }
                    // ReSetChainedItem rebuilds the ports from the new sizes. SetBottomHeight then
                    // restores the bottom height read before the change, so a resize does not move
                    // the underside.
                    this.ReSetChainedItem();

                    this.SetBottomHeight(backupBottom);
                }
            }
        }

        /// <summary>
        /// 設備電気器具・メール 2番目の幅を設定、取得します。
        /// </summary>
        public override double RackWidth2
        {
            set
            {
                // Port 2 always takes the new width. Port 1 takes it only in Box mode, where both
                // ends share one section.
                if (this.RackWidth2 != value && Calc.IsNearZero(value) == false && value >= 0)
                {
                    this.Backup();
                    double backupBottom = this.BottomHeight;

                    ChainedItem chain;
                    chain = this.get_ChainedItem(1);
                    if (this.ShowType == ElRackParts.ShowTypes.Box) 
                    {
                        if (chain != null)
                        {
                            chain.Size.Value1 = value;
                        }
                    }
                    chain = this.get_ChainedItem(2);
                    {
                        if (chain != null)
                        {
                            chain.Size.Value1 = value;
                        }
                    }
                    this.ReSetChainedItem();

                    this.SetBottomHeight(backupBottom);
                }
            }
        }

        /// <summary>
        /// 設備電気器具・メール 1番目の高さを設定、取得します。
        /// </summary>
        public override double RackHeight1
        {
            set
            {
                // Height is stored in Size.Value2. The guard, backup and bottom-restore order are
                // the same as in RackWidth1, and port 2 follows only in Box mode.
                if (this.RackHeight1 != value && Calc.IsNearZero(value) == false && value >= 0)
                {
                    this.Backup();
                    double backupBottom = this.BottomHeight;

                    ChainedItem chain;
                    chain = this.get_ChainedItem(1);
                    if (chain != null)
                    {
                        chain.Size.Value2 = value;
                    }
                    if (this.ShowType == ElRackParts.ShowTypes.Box)
                    {
                        chain = this.get_ChainedItem(2); 
                        if (chain != null)
                        {
                            chain.Size.Value2 = value;
                        }
                    }
                    this.ReSetChainedItem();

                    this.SetBottomHeight(backupBottom);
                }
            }
        }

        /// <summary>
        /// 設備電気器具・メール 2番目の高さを設定、取得します。
        /// </summary>
        public override double RackHeight2
        {
            set
            {
                // Port 2 always takes the new height and port 1 only in Box mode, followed by the
                // same rebuild and bottom restore.
                if (this.RackHeight2 != value && Calc.IsNearZero(value) == false && value >= 0)
                {
                    this.Backup();
                    double backupBottom = this.BottomHeight;

                    ChainedItem chain;
                    chain = this.get_ChainedItem(1);
                    if (this.ShowType == ElRackParts.ShowTypes.Box)
                    {
                        if (chain != null)
                        {
                            chain.Size.Value2 = value;
                        }
                    }
                    chain = this.get_ChainedItem(2);
                    {
                        if (chain != null)
                        {
                            chain.Size.Value2 = value;
                        }
                    }
                    this.ReSetChainedItem();

                    this.SetBottomHeight(backupBottom);
                }
            }
        }

        /// <summary>
        /// 始点のポイントを取得します。
        /// </summary>
        public virtual Point StartPoint
        {
            get
            {
                // Prefers the route edge point towards the parent node. It falls back to port 1's
                // point, and finally to Point.Empty when neither is available.
                ContainerNode node = this.GetContainerNode();
                if (node != null)
                {
                    Point point = new Point();
                    if (this.GetRouteEdgePoint(node, node.Parent, ref point) == true)
                    {
                        return point;
                    }
                }

                if (this.get_ChainedItem(1) != null)
                {
                    return this.get_ChainedItem(1).Point;
                }
                return Point.Empty;
            }
        }

        /// <summary>
        /// 終点のポイントを取得します。
        /// </summary>
        public virtual Point EndPoint
        {
            get
            {
                // Same lookup as StartPoint but towards branch 0 of the node, falling back to port
                // 2's point and then Point.Empty.
                ContainerNode node = this.GetContainerNode();

                if (node != null)
                {
                    Point point = new Point();
                    if (this.GetRouteEdgePoint(node, node.get_Branch(0), ref point) == true)
                    {
                        return point;
                    }
                }
                if (this.get_ChainedItem(2) != null)
                {
                    return this.get_ChainedItem(2).Point;
                }
                return Point.Empty;
            }
        }

        /// <summary>
        /// スパイダープラスエクスポート用の基点を取得します。
        /// </summary>
        public virtual Point DordeNoBasePoint
        {
            get
            {
                Point point;
                // External entities add base.ExternalBasePoint to the base point; all others
                // export BasePoint as it is.
                if (this.IsExternal)
                {
                    point = this.BasePoint + base.ExternalBasePoint;
                }
                else
                {
                    point = this.BasePoint;
                }
                return point;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// スパイダープラスエクスポート用文字列情報を取得します。
        /// <para>スパイダープラスへエクスポートをサポートしていないエンティティは、nullを返します。</para>
        /// <para>スパイダープラスへエクスポートをサポートしている場合、配列要素は、「名称,設定値..」となり、</para>
        /// <para>要素数は、必ずスパイダープラスへエクスポート配列項目定義数となります。</para>
        /// <para>設定値がない場合は、空白が入り、null値は、入りません。</para>
        /// <para>座標は入っていないので、IDordeNoExportから取得してください。</para>
        /// </summary>
        /// <param name="type">エクスポートの種類</param>
        /// <param name="exportCurrentLayout">現在のレイアウト</param>
        /// <param name="exportCurrentViewport">現在のビューポート</param>
        /// <returns>スパイダープラスエクスポート用文字列情報</returns>
        public virtual string[] GetDordeNoData(IDordeNoExport.DordeNoExportType type, Layout exportCurrentLayout, Viewport exportCurrentViewport)
        {
            // Only the ELEquip export type is handled; every other type gets null.
            if (type != IDordeNoExport.DordeNoExportType.ELEquip)
            {
                return null;
            }

            // The array has ten slots. This method writes only the GUID (0), the appellation (1),
            // the purpose name (3, an empty string when there is no purpose) and the base floor
            // name (4).
            string[] datas = new string[10];
            datas[0] = this.GUID;
            datas[1] = this.Appellation;
            Purpose purpose = this.GetPurpose();
            if (purpose != null)
            {
                datas[3] = purpose.Name;
            }
            else
            {
                datas[3] = "";
            }
            datas[4] = this.BaseFloorName;
            return datas;
        }

        #region 拾い集計

        /// <summary>
        /// 機能を持っているかどうか取得します。 
        /// </summary>
        public override bool EnableAggregate
        {
            get
            {
                // Straight pieces always take part in aggregation.
                return true;
            }
        }

        /// <summary>
        /// 集計データの取得。
        /// </summary>
        /// <param name="arg">集計指定情報。</param>
        /// <param name="aggregateFile">集計に必要なファイル。</param>
        /// <returns>集計用のデータリストを返します。</returns>
        public override Tools.AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
        {
            // EntityType is matched against these fixed strings to choose both the group key and
            // the translated item category.
            const string RACK = "Facility.ElRackStraight.RackFitting";
            const string DUCT = "Facility.ElRackStraight.DuctFitting";
            const string LACEWAY = "Facility.ElRackStraight.LacewayFitting";
            const string BUSDUCT = "Facility.ElRackStraight.BusductFitting";
            const string BUSDUCT_BOX = "Facility.ElRackStraight.BusductBox";

            string groupKey = null;
            string buildNo = null;

            if (this.EntityType == RACK)
            {
                groupKey = "ElRack";
                string addStr = "";
                if (this.ShowType == ElRackParts.ShowTypes.NoDraw)
                {
                    // Non-drawn racks look up the translation key with ".2" appended, so they get
                    // their own category text.
                    addStr = ".2";
                }
                buildNo = base.GetPartsIDLanguageTranslateText(this.EntityType + addStr);
            }
            else if (this.EntityType == DUCT)
            {
                groupKey = "ElDuct";
                buildNo = base.GetPartsIDLanguageTranslateText(this.EntityType);
            }
            else if (this.EntityType == LACEWAY)
            {
                groupKey = "ElLaceway";
                buildNo = base.GetPartsIDLanguageTranslateText(this.EntityType);
            }
            else if (this.EntityType == BUSDUCT)
            {
                groupKey = "ElBusduct";
                buildNo = base.GetPartsIDLanguageTranslateText(this.EntityType);
            }
            else if (this.EntityType == BUSDUCT_BOX)
            {
                // The busduct box shares the "ElBusduct" group with straight busducts but keeps
                // its own category text.
                groupKey = "ElBusduct";
                buildNo = base.GetPartsIDLanguageTranslateText(this.EntityType);
            }

            // Returns null when an aggregate file is given and lacks this group, so the entity is
            // left out. With no file the data is always produced.
            if (aggregateFile != null && aggregateFile.ContainsGroupKey(groupKey) == false)
            {
                return null;
            }

            // Always one record per entity.
            AggregateData[] result = new AggregateData[1];

            AggregateDataElectric data = new AggregateDataElectric();
            result[0] = data;
            data.AssortGroup = this.GetAggregateGroupName("Electric", groupKey);
            ValleLia.Drawing.Layer layer = this.FindLayer(this.LayerID);


            string layerName = "";
            if (layer != null)
            {
                layerName = layer.Name;
            }

            data.Layer = layerName;
            data.GroupKey = groupKey;

            // Material text comes from the "拾い集計_材料" property; size text comes from
            // GetAggregateSize.
            data.WiringMaterial = this.GetPropertyValue("拾い集計_材料");
            data.ItemCategory = buildNo;
            data.ElectricMaterial = this.GetAggregateElectricMaterial();
            data.SizeElectric = this.GetAggregateSize();
            data.Floor = this.BaseFloorAggregate;
            this.SetAggregateCustomPropertyZoneData(arg, data);
            // Each straight piece counts as one unit.
            data.Value = 1;

            return result;
        }


        #endregion


        /// <summary>
        /// クローンを作成します。
        /// </summary>
        /// <returns>クローンされたオブジェクト</returns>
        public override Databases.DbEntity Clone()
        {
            // Creates a fresh instance and lets Copy fill it from this entity, so the clone keeps
            // the ElRackStraight type.
            ElRackStraight clone = new ElRackStraight();
            clone.Copy(this);
            return clone;
        }

        /// <summary>
        /// プリミティブ（Model要素集合）を取得します。
        /// <para>図面側で位置情報、長さ情報などを図面座標系に変更して取得するメソッドです。</para>
        /// <para>直接モデルの情報などがほしいときは、Model.GetModelPrimitiveDataを使用してください。</para>
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <returns>プリミティブ（Model要素集合）</returns>
        public override Primitives.Primitives GetPrimitives(IDrawingSurface drawingSurface)
        {
            // A missing parts item, or one with neither parts nor property data, is drawn as
            // question primitives.
            PartsItem partsItem = this.GetPartsItem();
            if (partsItem == null || (partsItem.Parts.Count == 0 && partsItem.IsEmptyPropertyDatas() == true))
            {
                return GetQuestionPrimitives(drawingSurface);
            }

            ChainedItem chain1 = this.items[1]; // 接続口1(始点)
            ChainedItem chain2 = this.items[2]; // 接続口2(終点)
            // Both ports are needed for every shape below.
            if (chain1 == null || chain2 == null)
            {
                return GetQuestionPrimitives(drawingSurface);
            }

            ChainedItem[] chains = { chain1, chain2 };
            // Inconsistent port sections, as judged by IsQuestionParts, also fall back to question
            // primitives.
            if (this.IsQuestionParts(chains) == true)
            {
                return GetQuestionPrimitives(drawingSurface);
            }

            Primitives.Primitives primitives = null;
            switch (this.ShowType)
            {
                case ShowTypes.Clamp:
                {
                    // Clamp racks are drawn as a single duct solid on XYZ surfaces and as separate
                    // beams on every other surface.
                    if (drawingSurface.Type == DrawingSurfaceType.XYZ)
                    {
                        primitives = GetPrimitivesDuct();
                    }
                    else
                    {
                        primitives = GetPrimitivesClamp(drawingSurface, false);
                    }
                    break;
                }
                case ShowTypes.Busduct65:
                // Both busduct show types share one prism builder.
                case ShowTypes.Busduct80:
                {			
                    primitives = GetPrimitivesBusduct();
                    break;
                }
                case ShowTypes.Ducct45_165:
                {
                    primitives = GetPrimitivesDuct();
                    break;
                }
                case ShowTypes.Box:
                {
                    primitives = GetPrimitivesBox(drawingSurface);
                    break;
                }
                case ShowTypes.NoDraw:
                {
                    // NoDraw yields only a dummy point at the base point.
                    primitives = new Primitives.Primitives();
                    string NAME;
                    Point point = this.BasePoint;
                    NAME = "DummyPoint";
                    primitives.Add(NAME, this.GetDummyPointPrimitive(point));
                    break;
                }
            }

            // Any show type not handled by the switch leaves primitives null and is drawn as
            // question primitives.
            if (primitives == null)
            {
                return GetQuestionPrimitives(drawingSurface);
            }

            return primitives;
        }

        /// <summary>
        /// 隠線モデル。
        /// </summary>
        /// <param name="drawingSurface">図面面。</param>
        /// <returns>モデル。</returns>
        public override Primitives.Primitives GetPrimitivesHiddenEntity(IDrawingSurface drawingSurface)
        {
            // Returns null when the surface's hide areas cover this entity.
            if (drawingSurface != null && this.ContainsHideAreas(drawingSurface) == true)
            {
                return null;
            }

            // Only clamp racks produce hidden-line geometry; every other show type returns null.
            if (this.ShowType == ShowTypes.Clamp)
            {
                return GetPrimitivesClamp(drawingSurface, true);
            }
            return null;
        }

        /// <summary>
        /// エクスポート用選択項目を取得します。
        /// </summary>
        /// <returns>エクスポート用選択項目。</returns>
        public override string GetExpSelItem()
        {
            const string BUSDUCT_BOX = "Facility.ElRackStraight.BusductBox";
            // Every type except the busduct box defers to the base text.
            if (this.EntityType != BUSDUCT_BOX)
            {
                return base.GetExpSelItem();
            }

            string ret = this.PartsID.FullID;
            string val = "\\";

            string widthItem = "\\";
            string lengthItem = "\\";
            // The parts are separated by backslashes: full parts ID, box width, length and depth.
            // Width 50, length 500 and depth 135 give FullID + "\50\500\135". BoxWidth applies its
            // fallback when no width is stored.
            ret = ret + val + this.BoxWidth + widthItem + this.BoxLength + lengthItem + this.BoxDepth;
            return ret;
        }

        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        /// <param name="name">パラメータ名。</param>
        /// <param name="value">パラメータ値。</param>
        /// <returns>結果ブール。</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Only the box width is answered here, through BoxWidth and its fallback. Box length,
            // depth and every other name go to the base class.
            if (name == "ボックス幅")
            {
                //幅
                double tempvalue = this.BoxWidth;
                value = tempvalue.ToString();
                return true;
            }
            else
            {
                return base.GetParameter(name, ref value);
            }
        }

        /// <summary>
        /// パラメータを設定します。
        /// </summary>
        /// <param name="name">パラメータ名。</param>
        /// <param name="value">設定値。</param>
        /// <returns>結果ブール</returns>
        public override bool SetParameter(string name, string value)
        {
            // The three box names are stored as raw strings in parts system data and always report
            // success. No conversion or range check is made here.
            if (name == "ボックス幅" || name == "ボックス長さ" || name == "ボックス厚み")
            {
                this.set_PartsSystemData(name, value);
            }
            else
            {
                // Any other name reports whatever the base class returns.
                if (base.SetParameter(name, value) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 有効なプロパティIDを取得します。
        /// </summary>
        /// <param name="arg">引数</param>
        /// <returns>プロパティIDのコレクション</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            // Base IDs are merged with those of the external parts.
            StringCollection col = base.GetPropertyIDs(arg);

            return base.UnionExternalPartsPropertyIDs(col);
        }

        /// <summary>
        /// 指定したプロパティIDのプロパティに対して、「表示」、「編集可」、「編集不可」、「無効」の状態を取得します。
        /// </summary>
        /// <param name="propertyID">プロパティID</param>
        /// <returns>プロパティ状態</returns>
        public override PropertyState GetPropertyState(string propertyID)
        {
            PropertyState state = base.GetPropertyState(propertyID);
            // In Box mode the three box properties are forced to Normal, whatever the base class
            // returned.
            if (this.ShowType == ShowTypes.Box)
            {
                switch (propertyID)
                {
                    case "Parts.ボックス幅":
                    case "Parts.ボックス長さ":
                    case "Parts.ボックス厚み":
                    {
                        state = PropertyState.Normal;
                        break;
                    }
                }
            }
            // Any Normal "Parts." property is then narrowed by the external parts state, so a box
            // property forced above can still be restricted there.
            if (state == PropertyState.Normal)
            {
                if (propertyID.StartsWith("Parts.") == true)
                {
                    state = this.GetExternalPartsPropertyState(propertyID, DbEntity.PropertyState.Normal);
                }
            }

            return state;
        }

        /// <summary>
        /// チェインアイテムをセットします。
        /// </summary>
        /// <param name="chains">チェインアイテム</param>
        public override void SetChainedItem(ChainedItems chains)
        {
            // Backup runs first, and items is replaced even when the input is rejected, so a wrong
            // count leaves the entity with no ports.
            this.Backup();
            items = new ChainedItems();
            if (chains.Count == 2)
            {
                // Ports are built by number, 1 and 2, from the incoming collection.
                ChainedItem chain1 = this.MakeChainedItem(chains, 1);
                ChainedItem chain2 = this.MakeChainedItem(chains, 2);

                ChainedItem[] itemChecks = { chain1, chain2 };
                // Question parts keep their raw points; only their lengths are cleared.
                if (IsQuestionParts(itemChecks) == true)
                {
                    chain1.Length = 0;
                    chain2.Length = 0;
                }
                else
                {
                    //始点をラック基点に補正
                    chain1.Point = chain1.Project(this.BasePoint);
                    // Each port point is moved onto the base point through the port's own Project,
                    // and its length is cleared before any spreading.
                    chain1.Length = 0;

                    //終点をラック基点に補正
                    chain2.Point = chain2.Project(this.BasePoint);
                    chain2.Length = 0;

                    // For every show type except Box and NoDraw, the ports are spread
                    // symmetrically about the base point along Vector.
                    if (ShowType != ShowTypes.Box && ShowType != ShowTypes.NoDraw)
                    {
                        //角度情報を持たない部材
                        double LEN;
                        // Clamps spread by half the beam width on each side; other types spread by
                        // half the straight length.
                        if (this.ShowType == ShowTypes.Clamp)
                        {
                            LEN = BeamWidth * 0.5;
                        }
                        else
                        {
                            LEN = RackStraightLength * 0.5;
                        }
                        chain1.Length = LEN;
                        chain2.Length = LEN;

                        //真ん中にいないと計算が面倒になるので始終点を中心に移動させる
                        Point cVector = this.Vector * chain1.Length;
                        // Example: RackStraightLength 1000, base at the origin and Vector +X put
                        // port 1 at x = −500 and port 2 at x = +500, each with Length 500.
                        chain1.Point -= cVector;

                        Point cVector2 = this.Vector * chain2.Length;
                        chain2.Point += cVector2;
                    }
                    else
                    {
                        //角度情報を持つ部材
                        chain2.Point = chain1.Point;
                        // Box and NoDraw collapse port 2 onto port 1 and give it the same size, so
                        // both ends describe one point and one section.
                        chain2.Size.Copy(chain1.Size);
                    }
                }
                // Port 1 is added before port 2.
                items.Add(chain1);
                items.Add(chain2);
            }
            else
            {
                // A count other than two is only reported as a debug message; no exception is
                // raised.
                Message.Debug("ElRackStraightのチェインアイテム設定がおかしい");
            }
        }

        /// <summary>
        /// スポット図編集用パラメータをProviderで取得します。
        /// <para>設備ラックメール</para>
        /// </summary>
        /// <returns>パラメータプロバイダ</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Starts from the base provider, or from a new one when the base class returns null.
            SettingsProvider param = base.GetSpotPartsParameters();

            if (param == null)
            {
                param = new SettingsProvider();
            }

            // Box mode adds the three box sizes as doubles, and BoxWidth carries its fallback
            // value.
            if (this.ShowType == ShowTypes.Box)
            {
                string NAME;
                NAME = "ボックス幅";
                param.set_Double(NAME, this.BoxWidth);

                string NAME2;
                NAME2 = "ボックス長さ";
                param.set_Double(NAME2, this.BoxLength);

                string NAME3;
                NAME3 = "ボックス厚み";
                param.set_Double(NAME3, this.BoxDepth);
            }
            return param;
        }

        /// <summary>
        /// スポット図編集用パラメータをProviderで取得します。
        /// </summary>
        /// <param name="params">プロバイダ</param>
        /// <param name="isSetSize">値</param>
        public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
        {
            // Base parameters are applied before the box values.
            base.SetSpotPartsParameters(@params, isSetSize);

            if (this.ShowType == ShowTypes.Box)
            {
                if (@params.ContainsKey("ボックス幅") == true)
                {
                    // Width is written only when it differs from the current BoxWidth. The
                    // comparison uses the double with default 50.0, while the stored value is the
                    // raw string with default "50.0".
                    double tempValue = @params.GetDouble("ボックス幅", 50.0);
                    if (tempValue != this.BoxWidth)
                    {
                        string NAME;
                        NAME = "ボックス幅";
                        this.set_PartsSystemData(NAME, @params.GetString("ボックス幅", "50.0"));
                    }
                }

                // Length and depth are written whenever their key is present, even if the value is
                // unchanged.
                if (@params.ContainsKey("ボックス長さ") == true)
                {
                    string NAME1;
                    NAME1 = "ボックス長さ";
                    this.set_PartsSystemData(NAME1, @params.GetString("ボックス長さ", "500.0"));
                }
                if (@params.ContainsKey("ボックス厚み") == true)
                {
                    string NAME2;
                    NAME2 = "ボックス厚み";
                    this.set_PartsSystemData(NAME2, @params.GetString("ボックス厚み", "135.0"));
                }

                // When no ports exist yet, two default ports are built here and passed through
                // SetChainedItem.
                if (this.ChainedItems.Count == 0)
                {
                    ChainedItems chExist = new ChainedItems();
                    ChainedItem ch1 = new ChainedItem();
                    ch1.Size = new Size();
                    ch1.Size.Category = this.get_PartsSystemData("接続口種類");
                    // The default section is 100 by 300, and its category is taken from the
                    // "接続口種類" parts system data.
                    ch1.Size.Value1 = 100;
                    ch1.Size.Value2 = 300;

                    // Port 1 faces against the alignment vector. Port 2, a copy, faces the other
                    // way. Both sit at the alignment point with ConnectEnd set.
                    ch1.Vector = -this.PartsAlignmentInfo.Vector;
                    ch1.Normal = this.PartsAlignmentInfo.Normal;
                    ch1.No = 1;
                    ch1.Point = this.PartsAlignmentInfo.Point;
                    ch1.ConnectEnd = true;

                    ChainedItem ch2 = new ChainedItem();
                    ch2.Copy(ch1);
                    ch2.Vector = -ch2.Vector;
                    ch2.No = 2;

                    chExist.Add(ch1);
                    chExist.Add(ch2);

                    // In Box mode SetChainedItem keeps port 2 on port 1's point and gives it port
                    // 1's size.
                    this.SetChainedItem(chExist);

                }
            }
        }

        /// <summary>
        /// チェインアイテムを設定したエンティティが有効かどうかを取得します。
        /// </summary>
        /// <param name="itemChecks"></param>
        /// <returns>結果</returns>
        public override bool IsQuestionParts(params ChainedItem[] itemChecks)
        {
            // A base-class question result ends the check at once.
            bool retIsQuestionParts = base.IsQuestionParts(itemChecks);
            if (retIsQuestionParts == true)
            {
                return true;
            }

            // Box mode skips the overlap test and is never a question part here.
            if (this.ShowType != ShowTypes.Box)
            {
                // Builds a prism of RackStraightLength from port 1's section along Vector, and
                // another prism ending at port 2, then merges them with AddCube.
                ChainedItem chain1 = itemChecks[0];
                Cube c1 = new Cube();
                c1.ShapeOfLower.Normal = this.Vector;
                c1.ShapeOfLower.Vector = this.YVector;
                c1.ShapeOfLower.Center = chain1.Point;
                c1.Depth = this.RackStraightLength;
                c1.ShapeOfLower.Width = chain1.Size.Value1;
                c1.ShapeOfLower.Height = chain1.Size.Value2;

                ChainedItem chain2 = itemChecks[1];
                Cube c2 = new Cube();
                c2.ShapeOfLower.Normal = this.Vector;
                c2.ShapeOfLower.Vector = this.YVector;

                c2.Depth = this.RackStraightLength;
                Point v = this.Vector * c2.Depth;
                // Port 2's prism starts one straight length back along Vector, so it ends at the
                // port's point.
                Point p = chain2.Point - v;
                c2.ShapeOfLower.Center = p;
                c2.ShapeOfLower.Width = chain2.Size.Value1;
                c2.ShapeOfLower.Height = chain2.Size.Value2;

                Cube pairtCube = this.AddCube(c1, c2);
                // If the merged width or height is at least the sum of both sections, the sections
                // do not overlap on that axis, and this marks a question part. For example, two
                // 100-wide sections whose merge is 200 wide.
                bool maybeQuestion = pairtCube.ShapeOfLower.Width >= (c2.ShapeOfLower.Width + c1.ShapeOfLower.Width);
                maybeQuestion = maybeQuestion || pairtCube.ShapeOfLower.Height >= (c2.ShapeOfLower.Height + c1.ShapeOfLower.Height);
                return maybeQuestion;
            }

            return false;
        }

        /// <summary>
        /// パラメータ名に対するコンテナーノードの作業フラグを取得します。
        /// </summary>
        /// <param name="name">パラメータ名。</param>
        /// <returns>コンテナーノードの作業フラグ。</returns>
        public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
        {
            if (name == "ボックス幅" || name == "ボックス長さ" || name == "ボックス厚み")
            {
                return ContainerNode.WorkFlag.None;
            }
            else
            {
                return base.GetContainerNodeWorkFlag(name);
            }
        }

        /// <summary>
        /// 形状と寸法が近い固定部材かを取得します。
        /// </summary>
        /// <param name="entity">基となる固定部材。</param>
        /// <returns>形状と寸法が近いならtrueを返します。</returns>
        public override bool IsNearShape(Entity entity)
        {
            // Only another ElRackStraight that also passes the base check can match.
            ElRackStraight elRackStraight = entity as ElRackStraight;
            if (elRackStraight == null)
            {
                return false;
            }

            if (base.IsNearShape(entity) == false)
            {
                return false;
            }

            // This RackWidth1 and RackHeight1 are compared with the other's RackWidth1 and
            // RackHeight for every type.
            if (Calc.IsNearValue(this.RackWidth1, elRackStraight.RackWidth1) == false)
            {
                return false;
            }
            if (Calc.IsNearValue(this.RackHeight1, elRackStraight.RackHeight) == false)
            {
                return false;
            }
            const string BUSDUCT_BOX = "Facility.ElRackStraight.BusductBox";
            // Non-box types compare the second port's width and height; the busduct box compares
            // its three box dimensions instead.
            if (this.EntityType != BUSDUCT_BOX)
            {
                if (Calc.IsNearValue(this.RackWidth2, elRackStraight.RackWidth2) == false)
                {
                    return false;
                }
                if (Calc.IsNearValue(this.RackHeight2, elRackStraight.RackHeight2) == false)
                {
                    return false;
                }
            }
            else
            {
                if (Calc.IsNearValue(this.BoxWidth, elRackStraight.BoxWidth) == false)
                {
                    return false;
                }
                if (Calc.IsNearValue(this.BoxDepth, elRackStraight.BoxDepth) == false)
                {
                    return false;
                }
                if (Calc.IsNearValue(this.BoxLength, elRackStraight.BoxLength) == false)
                {
                    return false;
                }
            }

            // Straight length matters only for duct, raceway and busduct fittings, so racks and
            // boxes of any length can still match.
            const string RACK = "Facility.ElRackStraight.RackFitting";
            if (this.EntityType != RACK)
            {
                if (this.EntityType != BUSDUCT_BOX)
                {
                    if (Calc.IsNearValue(this.RackStraightLength, elRackStraight.RackStraightLength) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #region 非公開メソッド
        #region 描画

        /// <summary>
        /// 埋め込み形状のプリミティブ（Model要素集合）を取得します。
        /// <para>クランプ時、下だし、横だしの場合で処理をわける。</para>
        /// </summary>
        private Primitives.Primitives GetPrimitivesClamp(IDrawingSurface drawingSurface, bool isHidden)
        {
            ChainedItem chain1 = items[1]; //接続口1(始点)
            ChainedItem chain2 = items[2]; //接続口2(終点)

            //線材はX方向を優先に配置
            //あとからそろえるように修正
            bool down = false; //線材の下だしフラグ
            // down is set only for non-vertical runs whose port 1 is taller (Value2) than wide
            // (Value1). The beams are then spaced along Normal; otherwise they are spaced along
            // YVector.
            if (Point.ZVector.IsParallel(this.Vector) == false)
            {
                if (chain1.Size.Value1 < chain1.Size.Value2)
                {
                    down = true;
                }
            }

            FacilityEntity.DisplayLevelFlag drawParts = FacilityEntity.DisplayLevelFlag.Normal;
            // XY surfaces always draw at Normal level; other surfaces take the display level of
            // their viewport.
            if (drawingSurface.Type != DrawingSurfaceType.XY)
            {
                drawParts = this.get_DisplayLevel(drawingSurface.ViewportID);
            }


            Cube cubeLeftBig = new Cube(); //左アイテム太い方
            Cube cubeRightBig = new Cube(); //右アイテム太い方
            cubeLeftBig.ShapeOfLower.Normal = this.Vector;
            cubeLeftBig.ShapeOfLower.Vector = this.YVector;
            cubeLeftBig.ShapeOfLower.Center = chain1.Point;
            // Each beam is BeamWidth deep along Vector and BeamWidth thick across the spacing
            // axis.
            cubeLeftBig.Depth = this.BeamWidth;
            if (down == true)
            {
                cubeLeftBig.ShapeOfLower.Width = chain1.Size.Value1;
                cubeLeftBig.ShapeOfLower.Height = this.BeamWidth;
                cubeRightBig.Copy(cubeLeftBig);
                // The two big-end beams are moved apart by half of (section minus beam), so their
                // outer faces meet the section edge. Value2 400 and BeamWidth 40 put the centers
                // at +180 and −180, spanning −200 to 200.
                cubeLeftBig.ShapeOfLower.Center += this.Normal * ((chain1.Size.Value2 - cubeLeftBig.ShapeOfLower.Height) * 0.5);
                cubeRightBig.ShapeOfLower.Center -= this.Normal * ((chain1.Size.Value2 - cubeLeftBig.ShapeOfLower.Height) * 0.5);
            }
            else
            {
                cubeLeftBig.ShapeOfLower.Height = chain1.Size.Value2;
                cubeLeftBig.ShapeOfLower.Width = this.BeamWidth;
                cubeRightBig.Copy(cubeLeftBig);
                // Same placement along YVector using Value1 when the beams are not down.
                cubeLeftBig.ShapeOfLower.Center += this.YVector * ((chain1.Size.Value1 - cubeLeftBig.ShapeOfLower.Width) * 0.5);
                cubeRightBig.ShapeOfLower.Center -= this.YVector * ((chain1.Size.Value1 - cubeLeftBig.ShapeOfLower.Width) * 0.5);
            }


            Cube cubeLeftSmall = new Cube();  //左アイテム細い方
            Cube cubeRightSmall = new Cube(); //右アイテム細い方
            cubeLeftSmall.ShapeOfLower.Normal = this.Vector;
            cubeLeftSmall.ShapeOfLower.Vector = this.YVector;
            // The small-end beams sit one BeamWidth back from port 2 so they end exactly at the
            // port.
            cubeLeftSmall.ShapeOfLower.Center = chain2.Point - (this.Vector * this.BeamWidth);
            cubeLeftSmall.Depth = this.BeamWidth;
            if (down == true)
            {
                cubeLeftSmall.ShapeOfLower.Width = chain2.Size.Value1;
                cubeLeftSmall.ShapeOfLower.Height = this.BeamWidth;
                cubeRightSmall.Copy(cubeLeftSmall);
                cubeLeftSmall.ShapeOfLower.Center += this.Normal * ((chain2.Size.Value2 - cubeLeftSmall.ShapeOfLower.Height) * 0.5);
                cubeRightSmall.ShapeOfLower.Center -= this.Normal * ((chain2.Size.Value2 - cubeLeftSmall.ShapeOfLower.Height) * 0.5);
            }
            else
            {
                cubeLeftSmall.ShapeOfLower.Height = chain2.Size.Value2;
                cubeLeftSmall.ShapeOfLower.Width = this.BeamWidth;
                cubeRightSmall.Copy(cubeLeftSmall);
                cubeLeftSmall.ShapeOfLower.Center += this.YVector * ((chain2.Size.Value1 - cubeLeftSmall.ShapeOfLower.Width) * 0.5);
                cubeRightSmall.ShapeOfLower.Center -= this.YVector * ((chain2.Size.Value1 - cubeLeftSmall.ShapeOfLower.Width) * 0.5);

            }

            // Merging each side's big and small beam with AddCube gives one beam per side,
            // spanning from port 1 to port 2 and as wide as the larger end.
            Cube cubeLeft = this.AddCube(cubeLeftBig, cubeLeftSmall); //セカンド含めた左
            Cube cubeRight = this.AddCube(cubeRightBig, cubeRightSmall); //セカンド含めた右

            Primitives.Primitives primitives = new Primitives.Primitives();


            // At Normal level only the two merged beams are drawn, after
            // ConvertDisplayLevelPrimitiveForBeam.
            if (drawParts == FacilityEntity.DisplayLevelFlag.Normal)
            { 
                string NAME;
                NAME = "cubeL";
                primitives.Add(NAME, this.ConvertDisplayLevelPrimitiveForBeam(FacilityEntity.DisplayLevelFlag.Normal, cubeLeft));
                string NAME2;
                NAME2 = "cubeR";
                primitives.Add(NAME2, this.ConvertDisplayLevelPrimitiveForBeam(FacilityEntity.DisplayLevelFlag.Normal, cubeRight));

            }
            else
            {
                // Other levels draw simplified outlines. SL1 and SR1 are the outer faces, moved
                // out by half their thickness and then given zero thickness.
                Cube cubeSL1 = new Cube();
                Cube cubeSR1 = new Cube();
                cubeSL1.Copy(cubeLeft);
                cubeSR1.Copy(cubeRight);
                if (down == true)
                {
                    cubeSL1.ShapeOfLower.Center += this.Normal * (cubeSL1.ShapeOfLower.Height * 0.5);
                    cubeSR1.ShapeOfLower.Center -= this.Normal * (cubeSR1.ShapeOfLower.Height * 0.5);
                    cubeSL1.ShapeOfLower.Height = 0;
                    cubeSR1.ShapeOfLower.Height = 0;
                }
                else
                {
                    cubeSL1.ShapeOfLower.Center += this.YVector * (cubeSL1.ShapeOfLower.Width * 0.5);
                    cubeSR1.ShapeOfLower.Center -= this.YVector * (cubeSR1.ShapeOfLower.Width * 0.5);
                    cubeSL1.ShapeOfLower.Width = 0;
                    cubeSR1.ShapeOfLower.Width = 0;
                }

                string NAME3;
                NAME3 = "cubeSL1";
                primitives.Add(NAME3, cubeSL1);
                string NAME4;
                NAME4 = "cubeSR1";
                primitives.Add(NAME4, cubeSR1);

                Cube cubeSL2 = new Cube();
                Cube cubeSR2 = new Cube();
                cubeSL2.Copy(cubeLeft);
                cubeSR2.Copy(cubeRight);
                // SL2 and SR2 are zero-depth end faces, narrowed by one BeamWidth and shifted half
                // a beam. When port 1 is at least as large as port 2 on that axis, they also move
                // one BeamWidth along their own Normal.
                cubeSL2.Depth = 0;
                cubeSR2.Depth = 0;
                if (down == true)
                {
                    cubeSL2.ShapeOfLower.Height -= this.BeamWidth;
                    cubeSR2.ShapeOfLower.Height -= this.BeamWidth;
                    cubeSL2.ShapeOfLower.Center += cubeSL2.ShapeOfLower.YVector * (this.BeamWidth * 0.5);
                    cubeSR2.ShapeOfLower.Center -= cubeSR2.ShapeOfLower.YVector * (this.BeamWidth * 0.5);

                    if (chain1.Size.Value2 >= chain2.Size.Value2)
                    {
                        cubeSL2.ShapeOfLower.Center += cubeSL2.ShapeOfLower.Normal * this.BeamWidth;
                        cubeSR2.ShapeOfLower.Center += cubeSR2.ShapeOfLower.Normal * this.BeamWidth;
                    }
                }
                else
                {
                    cubeSL2.ShapeOfLower.Width -= this.BeamWidth;
                    cubeSR2.ShapeOfLower.Width -= this.BeamWidth;
                    cubeSL2.ShapeOfLower.Center += this.YVector * (this.BeamWidth * 0.5);
                    cubeSR2.ShapeOfLower.Center -= this.YVector * (this.BeamWidth * 0.5);

                    if (chain1.Size.Value1 >= chain2.Size.Value1)
                    {
                        cubeSL2.ShapeOfLower.Center += cubeSL2.ShapeOfLower.Normal * this.BeamWidth;
                        cubeSR2.ShapeOfLower.Center += cubeSR2.ShapeOfLower.Normal * this.BeamWidth;
                    }
                }
                string NAME5;
                NAME5 = "cubeSL2";
                primitives.Add(NAME5, cubeSL2);
                string NAME6;
                NAME6 = "cubeSR2";
                primitives.Add(NAME6, cubeSR2);

                // pairCube starts from the merged extent of both side beams before the pair values
                // below overwrite its axes and sizes.
                Cube pairCube = this.AddCube(cubeLeft, cubeRight); //ペアの種

                ContainerNode node = this.GetContainerNode();
                Point pairNormal = Point.Empty;
                Point pairYVector = Point.Empty;
                Point pairVector = Point.Empty;
                // Without a neighbour rack, the pair size defaults to this rack's width and height
                // and the pair axes stay Point.Empty.
                double pairW = this.RackWidth;
                double pairH = this.RackHeight;
                bool isInvers = false;
                Point basePointLeft = chain2.Point;
                Point basePointRight = chain1.Point;

                //ペア先の値を計算
                if (node != null && drawingSurface.Type != DrawingSurfaceType.XY)
                {
                    // Pair values are read from the rack on the parent side of the route, and only
                    // on non-XY surfaces.
                    ContainerNode pairNode = node.GetRouteNodeOfParentSide();
                    if (pairNode != null && pairNode.ID != 0)
                    {
                        ElRack pairRack = this.FindEntity(pairNode.ID) as ElRack;
                        if (pairRack != null)
                        {
                            // An inverted route uses the pair rack's Vector reversed.
                            if (pairRack.IsInversionRoute() == true)
                            {
                                pairVector = pairRack.Vector * -1;
                            }
                            else
                            {
                                pairVector = pairRack.Vector;
                            }

                            ChainedItem pairChain1 = pairRack.get_ChainedItem(1);
                            ChainedItem pairChain2 = pairRack.get_ChainedItem(2);
                            basePointRight = pairChain2.GetSidePoint(-pairNormal);

                            // When both of the pair rack's ports are at least as wide as tall, its
                            // own axes and sizes are used. Otherwise Normal and YVector are
                            // swapped, and so are width and height.
                            if ((pairChain1.Size.Value1 >= pairChain1.Size.Value2) &&
                                (pairChain2.Size.Value1 >= pairChain2.Size.Value2))
                            {
                                pairNormal = pairRack.Normal;
                                pairYVector = pairRack.YVector;
                                pairW = pairRack.RackWidth;
                                pairH = pairRack.RackHeight;
                            }
                            else
                            {
                                pairNormal = pairRack.YVector;
                                pairYVector = pairRack.Normal;
                                pairW = pairRack.RackHeight;
                                pairH = pairRack.RackWidth;
                            }

                            // A non-vertical pair whose normal has Z below 0.001 has both axes
                            // flipped and isInvers set; isInvers later picks which port anchors
                            // the pair pieces.
                            if (Point.ZVector.IsParallel(pairVector) == false
                                && pairNormal.Z < 0.001)
                            {
                                //反対方向になるかも(ペアが横配線かつペアZ軸なしのとき)
                                pairNormal *= -1;
                                pairYVector *= -1;
                                isInvers = true;
                            }
                        }
                    }

                    // The branch-side rack supplies basePointLeft and can only enlarge the pair
                    // size.
                    ContainerNode branchNode = node.GetRouteNodeOfBranchSide(0);
                    if (branchNode != null && branchNode.ID != 0)
                    {
                        ElRack branchRack = this.FindEntity(branchNode.ID) as ElRack;
                        if (branchRack != null)
                        {
                            ChainedItem branchChain1 = branchRack.get_ChainedItem(1);
                            ChainedItem branchChain2 = branchRack.get_ChainedItem(2);

                            basePointLeft = branchChain1.GetSidePoint(-pairNormal);

                            if ((branchChain1.Size.Value1 >= branchChain1.Size.Value2) &&
                                (branchChain2.Size.Value1 >= branchChain2.Size.Value2))
                            {
                                // Branch sizes widen pairW and pairH to the larger value, using
                                // the same swap rule as the pair rack.
                                if (pairW < branchRack.RackWidth)
                                {
                                    pairW = branchRack.RackWidth;
                                }
                                if (pairH < branchRack.RackHeight)
                                {
                                    pairH = branchRack.RackHeight;
                                }
                            }
                            else
                            {

                                if (pairW < branchRack.RackHeight)
                                {
                                    pairW = branchRack.RackHeight;
                                }
                                if (pairH < branchRack.RackWidth)
                                {
                                    pairH = branchRack.RackWidth;
                                }
                            }
                        }
                    }
                }

                // pairCube becomes a zero-height plate BeamWidth deep, laid on the pair's axes
                // with the pair width.
                pairCube.ShapeOfLower.Normal = pairVector;
                pairCube.ShapeOfLower.Vector = pairYVector;
                pairCube.ShapeOfLower.Width = pairW;
                pairCube.ShapeOfLower.Height = 0;
                pairCube.Depth = this.BeamWidth;

                // barStart is the distance from port 1 to the pair-side point; barStart2 is the
                // distance to the branch-side point projected onto the same line. Together with
                // down and isInvers they choose where the plate sits.
                double barStart = chain1.Point.Distance(basePointRight);
                Line lineStartEnd = new Line(chain1.Point, basePointRight);
                Point pointMiddle = lineStartEnd.Project(basePointLeft);
                double barStart2 = chain1.Point.Distance(pointMiddle); //ソロの真ん中
                if (down == true)
                {
                    // Only in the down case with barStart greater than barStart2 does the plate
                    // move. It sits on port 2's side point when isInvers is false, and on port 1's
                    // side point set back one BeamWidth when it is true. Every other case uses
                    // port 1's side point.
                    if (barStart > barStart2)
                    {
                        //ペア寄り
                        if (isInvers == false)
                        {
                            pairCube.ShapeOfLower.Center = chain2.GetSidePoint(-pairNormal);
                        }
                        else
                        {
                            pairCube.ShapeOfLower.Center = chain1.GetSidePoint(-pairNormal);
                            pairCube.ShapeOfLower.Center -= pairVector * this.BeamWidth;
                        }

                    }
                    else
                    {
                        if (isInvers == false)
                        {
                            pairCube.ShapeOfLower.Center = chain1.GetSidePoint(-pairNormal);
                        }
                        else
                        {
                            pairCube.ShapeOfLower.Center = chain1.GetSidePoint(-pairNormal);
                        }
                    }
                }
                else
                {
                    if (isInvers == false)
                    {
                        pairCube.ShapeOfLower.Center = chain1.GetSidePoint(-pairNormal);
                    }
                    else
                    {
                        pairCube.ShapeOfLower.Center = chain1.GetSidePoint(-pairNormal);
                    }
                }

                // The plate is marked so that only its hatch shows and it is never hidden.
                pairCube.NoneShowPartExceptHatch = true;
                pairCube.NoneHidePart = true;

                string pairName;
                pairName = "cubeSC";
                primitives.Add(pairName, pairCube);

                Point startPair = Point.Empty;
                Point endPair = Point.Empty;

                if (down == true)
                {
                    startPair = chain1.GetSidePoint(-pairNormal);
                    endPair = chain2.GetSidePoint(-pairNormal);
                }
                else
                {
                    startPair = chain1.GetSidePoint(-pairNormal);
                    endPair = chain2.GetSidePoint(-pairNormal);
                }

                // s and e are the absolute components of the two side points along −pairNormal,
                // and df is the step between the two ends.
                double s = System.Math.Abs(startPair.ComponentsOfVector(-pairNormal)); //始点の横構成量
                double e = System.Math.Abs(endPair.ComponentsOfVector(-pairNormal)); //終点の横構成量
                double df = System.Math.Abs(s - e); //差

                // Only a non-negligible step adds the extra piece cubeS.
                if (df > 0 && !Calc.IsNearZero(df))
                {
                    Cube pair = new Cube();
                    pair.ShapeOfLower.Normal = pairVector;
                    pair.ShapeOfLower.Vector = pairYVector;
                    if (down == true)
                    {
                        // In the down case the piece is flat, port 2's Value2 wide and df high;
                        // otherwise it is df wide and port 2's Value1 high.
                        pair.Depth = 0;
                        pair.ShapeOfLower.Width = chain2.Size.Value2;
                        pair.ShapeOfLower.Height = df;
                        // The piece is anchored at endPair when "barStart ≥ barStart2" and
                        // isInvers agree, and at startPair when they differ.
                        if (barStart >= barStart2)
                        {
                            //ペア寄り
                            if (isInvers == true)
                            {
                                pair.ShapeOfLower.Center = endPair;
                            }
                            else
                            {
                                pair.ShapeOfLower.Center = startPair;
                            }
                        }
                        else
                        {
                            if (isInvers == true)
                            {
                                pair.ShapeOfLower.Center = startPair;
                            }
                            else
                            {
                                pair.ShapeOfLower.Center = endPair;
                            }
                        }
                    }
                    else
                    {
                        pair.ShapeOfLower.Width = df;
                        pair.ShapeOfLower.Height = chain2.Size.Value1;
                        if (barStart >= barStart2)
                        {
                            //ペア寄り
                            if (isInvers == true)
                            {
                                pair.ShapeOfLower.Center = endPair;
                            }
                            else
                            {
                                pair.ShapeOfLower.Center = startPair;
                            }
                        }
                        else
                        {
                            if (isInvers == true)
                            {
                                pair.ShapeOfLower.Center = startPair;
                            }
                            else
                            {
                                pair.ShapeOfLower.Center = endPair;
                            }
                        }
                    }
                    // Moving back half of df along pairNormal centers the piece on the step.
                    pair.ShapeOfLower.Center -= pairNormal * (df * 0.5);

                    string name;
                    name = "cubeS";
                    primitives.Add(name, pair);
                }
            }
            if (isHidden == true)
            {
                // The hidden-line cube is the merged span of both sides, cut down to
                // ChildBeamHeight on the spacing axis and pushed towards one face.
                Cube hidden = this.AddCube(cubeLeft, cubeRight);
                if (down == true)
                {
                    // A non-vertical run with YVector.Z ≤ 0 shifts the other way. For example,
                    // width 400 and ChildBeamHeight 50 move the center 175 along YVector before
                    // the width becomes 50.
                    if (Point.ZVector.IsParallel(this.Vector) == false 
                        && this.YVector.Z <= 0)
                    {
                        //リバース下だしは逆処理
                        hidden.ShapeOfLower.Center -= this.YVector * (hidden.ShapeOfLower.Width - this.ChildBeamHeight) * 0.5;
                    }
                    else
                    {
                        hidden.ShapeOfLower.Center += this.YVector * (hidden.ShapeOfLower.Width - this.ChildBeamHeight) * 0.5;
                    }
                    
                    hidden.ShapeOfLower.Width = this.ChildBeamHeight;
                }
                else
                {
                    // The not-down case uses Normal and Height instead, and reverses when the run
                    // is non-vertical with Normal.Z ≥ 0.
                    if (Point.ZVector.IsParallel(this.Vector) == false 
                        && this.Normal.Z >= 0)
                    {
                        //リバース下だしは逆処理
                        hidden.ShapeOfLower.Center -= this.Normal * (hidden.ShapeOfLower.Height - this.ChildBeamHeight) * 0.5;
                    }
                    else
                    {
                        hidden.ShapeOfLower.Center += this.Normal * (hidden.ShapeOfLower.Height - this.ChildBeamHeight) * 0.5;
                    }
                    
                    hidden.ShapeOfLower.Height = this.ChildBeamHeight;
                }

                string NAME;
                NAME = "hiddenCube";
                primitives.Add(NAME, hidden);
            }

            return primitives;
        }

        /// <summary>
        /// 埋め込み形状のプリミティブ（Model要素集合）を取得します。
        /// </summary>
        private Primitives.Primitives GetPrimitivesBusduct()
        {
            // Two prisms of RackStraightLength, one from port 1's section forward and one ending
            // at port 2, are merged by AddCube into a single solid.
            ChainedItem chain1 = items[1]; //接続口1(始点)
            ChainedItem chain2 = items[2]; //接続口2(終点)

            Primitives.Primitives primitives = new Primitives.Primitives();
            Cube cube1 = new Cube();
            cube1.ShapeOfLower.Normal = this.Vector;
            cube1.ShapeOfLower.Vector = this.YVector;
            cube1.ShapeOfLower.Center = chain1.Point;
            cube1.Depth = this.RackStraightLength;
            cube1.ShapeOfLower.Width = chain1.Size.Value1;
            cube1.ShapeOfLower.Height = chain1.Size.Value2;

            Cube cube2 = new Cube();
            cube2.ShapeOfLower.Normal = this.Vector;
            cube2.ShapeOfLower.Vector = this.YVector;

            cube2.Depth = this.RackStraightLength;
            Point v = this.Vector * cube2.Depth;
            // Port 2's prism starts one depth back along Vector so its far face lies on the port.
            Point p = chain2.Point - v;
            cube2.ShapeOfLower.Center = p;
            cube2.ShapeOfLower.Width = chain2.Size.Value1;
            cube2.ShapeOfLower.Height = chain2.Size.Value2;
            string NAME;
            NAME = "cube";
            primitives.Add(NAME, this.AddCube(cube1, cube2));
            return primitives;

        }

        /// <summary>
        /// ダクトのプリミティブ（Model要素集合）を取得します。
        /// </summary>
        private Primitives.Primitives GetPrimitivesDuct()
        {
            Primitives.Primitives primitives = new Primitives.Primitives();

            //ダクトの計算は、Cubeを使わずに計算する。
            if (this.RackStraightLength < 0.01)
            {
                //ラック長さゼロのときは、計算できないためダミーポイントを追加
                string NAME;
                // Below 0.01 of straight length no solid is built, and a dummy point at the base
                // point is returned instead.
                Point point = this.BasePoint;
                NAME = "cubePoint";
                primitives.Add(NAME, this.GetDummyPointPrimitive(point));
                return primitives;
            }

            ChainedItem chain1 = this.items[1]; //接続口1(始点)
            ChainedItem chain2 = this.items[2]; //接続口2(終点)
            // CubeLean is a prism whose lower face is port 1's section and whose upper face has
            // port 2's size, so the solid can taper between the two sizes.
            CubeLean cubeLean = new CubeLean();

            cubeLean.ShapeOfLower.Normal = this.Vector;
            cubeLean.ShapeOfLower.Vector = this.YVector;
            cubeLean.ShapeOfLower.Center = chain1.Point;
            cubeLean.Depth = this.RackStraightLength;
            cubeLean.ShapeOfLower.Width = chain1.Size.Value1;
            cubeLean.ShapeOfLower.Height = chain1.Size.Value2;
            cubeLean.WidthOfUpper = chain2.Size.Value1;
            cubeLean.HeightOfUpper = chain2.Size.Value2;
            // The upper face is offset by the displacement from port 1 to port 2, split into
            // components along the lower face's Vector and YVector.
            cubeLean.OffsetOfXVector = (chain2.Point - chain1.Point).ComponentsOfVector(cubeLean.ShapeOfLower.Vector);
            cubeLean.OffsetOfYVector = (chain2.Point - chain1.Point).ComponentsOfVector(cubeLean.ShapeOfLower.YVector);
            string NAME2;
            NAME2 = "cube";
            primitives.Add(NAME2, cubeLean);

            return primitives;
        }

        /// <summary>
        /// ボックス型のプリミティブ（Model要素集合）を取得します。
        /// </summary>
        private Primitives.Primitives GetPrimitivesBox(IDrawingSurface drawingSurface)
        {
            ChainedItem chain1 = items[1]; //接続口1(始点)
            ChainedItem chain2 = items[2]; //接続口2(終点)

            Primitives.Primitives primitives = new Primitives.Primitives();
            Cube cube = new Cube();

            // The box is centered midway between the two port points.
            cube.ShapeOfLower.Center = (chain1.Point + chain2.Point) * 0.5;
            cube.ShapeOfLower.Vector = this.Vector;

            // vect is true when port 1 is wider than tall, and it decides whether the box faces
            // YVector or Normal.
            bool vect = chain1.Size.Value1 > chain1.Size.Value2;
            // Only when an end is not connected does the route rack's side-cover setting matter,
            // and only then is the box pushed off the centerline.
            if (!chain1.ConnectEnd || !chain2.ConnectEnd)
            {
                ElRack routeEntity = this.GetRouteEntity() as ElRack;
                if (routeEntity != null)
                {
                    switch (routeEntity.BusductSideCoverVector)
                    {
                        // Parallel keeps the size-based choice and Perpendicular flips it.
                        case ElRack.BusductSideCoverVectorFlag.Parallel:
                        {
                            break;
                        }
                        case ElRack.BusductSideCoverVectorFlag.Perpendicular:
                        {
                            vect = !vect;
                            break;
                        }
                        default:
                        {
                            // With no explicit setting, the choice flips when exactly one of
                            // RackHeight and RackWidth equals 149 and the other is below 149.
                            if (149 == this.RackHeight && 149 > this.RackWidth || 149 > this.RackHeight && 149 == this.RackWidth)
                            {
                                vect = !vect;
                            }
                            break;
                        }
                    }
                }
                // The center moves by half the larger port size along the chosen axis; port widths
                // 300 and 200 shift it 150 along YVector.
                if (vect == true)
                {
                    Point cVector = this.YVector * (System.Math.Max(chain1.Size.Value1, chain2.Size.Value1) * 0.5);
                    cube.ShapeOfLower.Center += cVector;
                }
                else
                {
                    Point cVector = this.Normal * (System.Math.Max(chain1.Size.Value2, chain2.Size.Value2) * 0.5);
                    cube.ShapeOfLower.Center += cVector;
                }
            }
            if (vect == true)
            {
                cube.ShapeOfLower.Normal = this.YVector;
            }
            else
            {
                cube.ShapeOfLower.Normal = this.Normal;
            }
            // Box length becomes the face width, box width the face height, and box thickness the
            // depth along the chosen normal.
            cube.ShapeOfLower.Width = this.BoxLength;
            cube.ShapeOfLower.Height = this.BoxWidth;
            cube.Depth = this.BoxDepth;
            string name;
            name = "cube";
            // A clone is stored, so the local cube used for label placement below is a separate
            // object.
            primitives.Add(name, cube.Clone());

            // Solid mode can add a text label to the box.
            if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Solid)
            {
                //表示方向と垂直な面にテキスト追加

                Point vectorFB;//表示方向に垂直な面の向き後ろ要素
                // The face direction is taken into surface coordinates so its Z tells whether it
                // points out of the drawing plane.
                if (vect == true)
                {
                    //表示方向に対し垂直
                    vectorFB = this.YVector * drawingSurface.TransformMatrix;
                }
                else
                {
                    vectorFB = this.Normal * drawingSurface.TransformMatrix;
                }

                double zVectorElement = vectorFB.Z;

                // The label is drawn only when the transformed face direction has a Z component;
                // its sign later picks the wording.
                if (!Calc.IsNearZero(zVectorElement))
                {
                    //表示方向に垂直
                    Point startMax = new Point();
                    double maxValue = double.MinValue;
                    Box box = cube.GetBoundingBox();
                    int lp;
                    // Of the bounding box's eight corners, the one with the largest X + Y in
                    // surface coordinates becomes the text anchor.
                    for (lp = 0; lp < 8; lp++)
                    {
                        var target = box.get_Edge(lp) * drawingSurface.TransformMatrix;
                        var det = target.Y + target.X; //バウンディングボックスから図面面対し上下左右にあるもののうち見え易いほうを使う
                        if (maxValue < det)
                        {
                            maxValue = det;
                            startMax = box.get_Edge(lp);
                        }

                    }

                    const string MEMORY = "StaticSettings.Facility.DuctPartsTextSize";
                    // A text size setting of zero or less suppresses the label; the default is
                    // 100.
                    if (this.DrawingSettings.GetDouble(MEMORY, 100) > 0)
                    {
                        //0以下は表示しない
                        Text prim = new Text();
                        // The text is laid in the surface plane by mapping the Z and X axes back
                        // through the reverse transform.
                        prim.Normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
                        prim.Vector = Point.XVector * drawingSurface.TransformReverseMatrix;
                        prim.Point = startMax;

                        prim.TypeOfText = Text.DrawingType.Solid;
                        prim.Decoration = Text.DecorationType.None;
                        Setting setting = new Setting();
                        // A fixed font family is used, anchored right-bottom and not scaled.
                        setting.FamilyName = "ＭＳ ゴシック";
                        setting.Fitting = Alignment.RightBottom;
                        setting.Position = Alignment.Left;
                        setting.Scaling = false;
                        const string TEXT_SIZE = "StaticSettings.Facility.DuctPartsTextSize";
                        setting.Size = this.DrawingSettings.GetDouble(TEXT_SIZE, 100);
                        // When the text normal passes IsNearXY with positive Z, the label is "上置き"
                        // or "下置き"; otherwise it is "手前" or "奥". In both cases the choice follows
                        // the sign of zVectorElement.
                        if (prim.Normal.IsNearXY() == true && prim.Normal.Z > 0)
                        {
                            //平面でZVectorがあるなら
                            if (zVectorElement > 0)
                            {
                                setting.String = "上置き";
                            }
                            else
                            {
                                setting.String = "下置き";
                            }
                        }
                        else
                        {
                            if (zVectorElement > 0)
                            {
                                setting.String = "手前";
                            }
                            else
                            {
                                setting.String = "奥";
                            }
                        }

                        setting.Magnification = 1.0;
                        prim.Setting = setting;

                        // The label is flagged to show even where parts are hidden.
                        prim.HideShowPart = true;

                        primitives.Add("SubText", prim);
                    }
                }
            }

            return primitives;
        }

        #region 線分描画用メソッド

        /// <summary>
        /// キューブをすべてのスパンにわたってInsertする。
        /// </summary>
        private Cube AddCube(Cube cube1, Cube cube2)
        {
            // Starts as a copy of cube1, keeping its orientation. Depth, width and height are then
            // each replaced by the union of the two cubes' extents along that axis.
            Cube result = new Cube();
            result.Copy(cube1);

            //線分追加と、キューブ全体を最終線分設定により再設定。幅と高さは辺を使って追加設定する。
            //長さ/////////////////////////////////////////////////////////////////
            Line edgeX2Left = new Line(cube1.ShapeOfLower.Center, cube1.ShapeOfUpper.Center);
            Line edgeL = new Line(cube2.ShapeOfLower.Center, cube2.ShapeOfUpper.Center);
            // For depth, the center lines of both cubes are merged. The merged start point becomes
            // the new lower-face center and its length becomes the depth.
            Line edgeW = this.AddLine(edgeX2Left, edgeL);
            Point moveSXY = edgeW.S - cube1.ShapeOfLower.Center;
            result.ShapeOfLower.Center += moveSXY;
            result.Depth = edgeW.Length();


            //幅/////////////////////////////////////////////////////////////
            Point Right = cube1.ShapeOfLower.Right;
            Point Left = cube1.ShapeOfLower.Left;
            Line lineX2Left = new Line(Left, Right);

            Point rightSecond = cube2.ShapeOfLower.Right;
            Point LeftSecond = cube2.ShapeOfLower.Left;
            Line lineR = new Line(LeftSecond, rightSecond);


            // For width, left-right lines through each lower face are merged, and the center
            // shifts by the merged line's middle minus cube1's center. Widths of 100 centered at 0
            // and at 50 merge to −50..100, giving width 150 and a shift of +25.
            Line lineEdg = this.AddLine(lineX2Left, lineR);

            Point moveCenter = lineEdg.Middle - cube1.ShapeOfLower.Center;
            result.ShapeOfLower.Center += moveCenter;

            result.ShapeOfLower.Width = lineEdg.Length();

            //高さ/////////////////////////////////////////////
            //線分を追加
            Point Bottom = cube1.ShapeOfLower.Bottom;
            Point Top = cube1.ShapeOfLower.Top;
            Line lineXBot = new Line(Top, Bottom);

            Point bottomSecond = cube2.ShapeOfLower.Bottom;
            Point topSecond = cube2.ShapeOfLower.Top;
            Line lineB = new Line(topSecond, bottomSecond);

            // Height is merged the same way from top-bottom lines. Each shift is measured from
            // cube1's original center and added on, so the moves along the three axes accumulate.
            Line lineEdg2 = this.AddLine(lineXBot, lineB);
            Point moveCenter2 = lineEdg2.Middle - cube1.ShapeOfLower.Center;
            result.ShapeOfLower.Center += moveCenter2;
            result.ShapeOfLower.Height = lineEdg2.Length();
            return result;
        }

        /// <summary>
        /// ラインをすべてのスパンにわたってInsertする。
        /// これは幅や高さを設定する場合にラインを利用したいがけれど同じことの繰り返しがいやだったのでサブルーチン化した。
        /// 中心を作る等は、2つのラインを使うけどそのうちの一つは初期位置なので、これを変更して対応する。
        /// 幅と高さは、2つのラインは利用しないので、結果ラインの長さにより計算できるので、こちらを使用できるように修正(2009A)。
        /// </summary>
        private Line AddLine(Line line1, Line line2)
        {
            // line2's ends are first projected onto line1's axis, so only the extent along line1
            // counts.
            line2.S = line1.Project(line2.S);
            line2.E = line1.Project(line2.E);

            //line2の始点がほかのラインの終点に重なる部分を作る場合
            //S点の点群になったときに異様に結果が大きくなるので終点になっているかどうか判定
            if (line1.S.IsNear(line2.S) == false)
            {
                // line1's start moves back to line2's start only when line2's start lies behind
                // it, meaning the unit direction from line2.S to line1.S matches line1.Vector.
                Point tempP = line1.S - line2.S;
                Point tempUnitVect = tempP.UnitVector();
                if (line1.Vector.IsNear(tempUnitVect))
                {
                    line1.S = line2.S;
                }
            }

            if (line1.E.IsNear(line2.E) == false)
            {
                // The end moves out only when line2's end lies beyond it in line1's direction.
                Point tempP = line2.E - line1.E;
                Point tempUnitVect = tempP.UnitVector();
                if (line1.Vector.IsNear(tempUnitVect))
                {
                    line1.E = line2.E;
                }
            }

            // line1 is returned widened and never shortened. line1 from 0 to 10 along +X and line2
            // from −5 to 3 give −5 to 10: the start moves, and the end stays because 3 − 10 points
            // backwards.
            return line1;
        }


        #endregion

        #endregion

        #region 集計

        /// <summary>
        /// 集計データ用のサイズを取得します。
        /// </summary>
        /// <returns>集計データ用のサイズ。</returns>
        private string GetAggregateSize()
        {
            const string RACK = "Facility.ElRackStraight.RackFitting";
            const string DUCT = "Facility.ElRackStraight.DuctFitting";
            const string LACEWAY = "Facility.ElRackStraight.LacewayFitting";
            const string BUSDUCT = "Facility.ElRackStraight.BusductFitting";
            const string BUSDUCT_BOX = "Facility.ElRackStraight.BusductBox";

            string retSize = null;

            string w1 = null;
            string h1 = null;
            string w2 = null;
            string h2 = null;

            // Sizes are read as strings through GetParameter using the ElRack width and height
            // names.
            this.GetParameter("ElRackW1", ref w1);
            this.GetParameter("ElRackW2", ref w2);
            this.GetParameter("ElRackH1", ref h1);
            this.GetParameter("ElRackH2", ref h2);

            if (this.EntityType == RACK)
            {
                if (this.ShowType == ShowTypes.NoDraw)
                {
                    // A non-drawn rack reports a single section, e.g. "400W×100H". The other rack,
                    // duct, raceway and busduct types report both ends, e.g.
                    // "400W×100H-300W×100H".
                    retSize = w1 + "W×" + h1 + "H";
                }
                else
                {
                    retSize = w1 + "W×" + h1 + "H-" + w2 + "W×" + h2 + "H";
                }
            }
            else if (this.EntityType == DUCT)
            {
                retSize = w1 + "W×" + h1 + "H-" + w2 + "W×" + h2 + "H";
            }
            else if (this.EntityType == LACEWAY)
            {
                retSize = w1 + "W×" + h1 + "H-" + w2 + "W×" + h2 + "H";
            }
            else if (this.EntityType == BUSDUCT)
            {
                retSize = w1 + "W×" + h1 + "H-" + w2 + "W×" + h2 + "H";
            }
            else if (this.EntityType == BUSDUCT_BOX)
            {
                // The box reports its own dimensions, e.g. "50W×500L×135D". Any other entity type
                // returns null.
                retSize = this.BoxWidth + "W×" + this.BoxLength + "L×" + this.BoxDepth + "D";
            }

            return retSize;
        }
        #endregion

        public override int GetElRackChainedCount()
        {
            // A straight piece always has two ports.
            return 2;
        }

        public override bool IsSizeSwap()
        {
            const string BUSDUCT_BOX = "Facility.ElRackStraight.BusductBox";
            // A busduct box follows the first route neighbour rack. It gives the same answer when
            // both port 1 normals are parallel, and the opposite answer otherwise.
            if (this.EntityType == BUSDUCT_BOX)
            {//ボックス型は母線ラックを参照するので
                ContainerNode node = this.GetContainerNode();
                // Needs at least one parent or branch node. Without a neighbour rack or ports, it
                // falls through to the general rule below.
                if (node != null && node.ParentNodeCount + node.BranchNodeCount > 0)
                {
                    ContainerNode child = node.GetRouteNode(0);
                    if (child != null)
                    {
                        ElRack rack = this.FindEntity(child.ID) as ElRack;
                        if (rack != null)
                        {
                            ChainedItem myChain = this.get_ChainedItem(1);
                            ChainedItem rackChain = rack.get_ChainedItem(1);
                            if (myChain != null && rackChain != null)
                            {
                                if (myChain.Normal.IsParallel(rackChain.Normal) == true)
                                {
                                    return rack.IsSizeSwap();
                                }
                                return !rack.IsSizeSwap();
                            }
                        }
                    }
                }
            }

            //現状立ち上がるのは基本形状だけなので、この形状は母線ラックを優先する。そうすると基本が交えられないので、ベクトル決めの順番修正。
            //2011B着工量増対応で、ダクト類を横だしする場合があるのでサイズ入れ替え発生するようにチーク。
            if (!Point.IsParallel(this.Vector, Point.ZVector) 
                && Point.IsParallel(this.YVector, Point.ZVector))
            {//垂直方向がZ方向を向いてると入れ替わってるとみなす
                // Otherwise the size counts as swapped when the run is not vertical and YVector
                // points along Z.
                return true;
            }


            return false;
        }

        /// <summary>
        /// 指定領域内に設備ラックが隠線になるかどうかを取得します。
        /// </summary>
        /// <param name="drawingSurface">図面面</param>
        /// <returns>隠線ならtrueを返します。</returns>
        public bool IsHideRidgeRack(IDrawingSurface drawingSurface)
        {
            ChainedItem[] itemsCheck = new ChainedItem[0];
            // Only considered when IsQuestionParts, called with an empty array, reports false.
            if (this.IsQuestionParts(itemsCheck) == false)
            {
                ContainerNode node = this.GetContainerNode();
                // Requires exactly two neighbours, node 0 and node 1, both racks longer than 0.01
                // with matching height and width.
                if (node != null && node.ParentNodeCount + node.BranchNodeCount == 2)
                {
                    ContainerNode parentNode = node.get_Node(0);
                    ContainerNode branchNode = node.get_Node(1);
                    ElRack rackParent = this.FindEntity(parentNode.ID) as ElRack;
                    ElRack rackBranch = this.FindEntity(branchNode.ID) as ElRack;
                    if (rackParent != null && 0.01 < rackParent.RackLength && rackBranch != null && 0.01 < rackBranch.RackLength
                         && (Calc.IsNearValue(rackParent.RackHeight, rackBranch.RackHeight) && Calc.IsNearValue(rackParent.RackWidth, rackBranch.RackWidth)))
                    {
                        bool hideParent = rackParent.IsHideRidgePoint(this.BasePoint, drawingSurface);
                        bool hideBranch = rackBranch.IsHideRidgePoint(this.BasePoint, drawingSurface);
                        // Returns true only when neither neighbour reports its ridge at this base
                        // point as hidden.
                        return !hideParent && !hideBranch;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// CEQ図面フォーマット情報を取得します。
        /// <para>CEQエクスポートをサポートしていないエンティティは、nullを返します。</para>
        /// <para>CEQエクスポートをサポートしている場合、配列要素は、「種別,設定値,,,.....,」となり、</para>
        /// <para>要素数は、必ずCEQエクスポート配列項目定義数となります。</para>
        /// <para>設定値がない場合は、空白が入り、null値は入りません。</para>
        /// </summary>
        /// <param name="ceqFile">CEQファイル情報</param>
        /// <returns>CEQ図面フォーマット情報</returns>
        public override string[] GetCEQFormat(CEQExportFile ceqFile)
        {
            // A null base format means the entity is not exported, and null is passed through.
            string[] datas = this.GetCEQFormatBase(ceqFile);
            if (datas == null)
            {
                return null;
            }
            this.GetPurpose();

            // Chains 1 and 2 of the export chains are the two ports and are read below.
            CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);

            const string LACEWAY = "Facility.ElRackStraight.LacewayFitting";
            const string BUSDUCT = "Facility.ElRackStraight.BusductFitting";
            // Raceway and busduct fittings set their own type codes in slots 4 and 5; other types
            // keep the base values.
            if (this.EntityType == LACEWAY) //ライン配管
            {
                datas[4] = "B1";
                datas[5] = "8";
            }
            else if (this.EntityType == BUSDUCT)
            {
                datas[4] = "C1";
                datas[5] = "10";
            }
            ////ラック幅高さ

            //太い方
            string rackH2 = "H=" + chains[1].Item.Size.H;

            // Width and height text come from port 1's size, e.g. "W=400" and "H=100".
            datas[6] = "W=" + chains[1].Item.Size.W;
            datas[7] = rackH2;

            // Slots 8 to 25 are filled with "0", except slot 24, which is left empty.
            datas[8] = "0";
            datas[9] = "0";
            datas[10] = "0";
            datas[11] = "0";
            datas[11] = "0";
            datas[12] = "0";
            datas[13] = "0";
            datas[14] = "0";
            datas[15] = "0";
            datas[16] = "0";
            datas[17] = "0";
            datas[18] = "0";
            datas[19] = "0";
            datas[20] = "0";
            datas[21] = "0";
            datas[22] = "0";
            datas[23] = "0";
            datas[24] = "";
            datas[25] = "0";
            // Slot 26 holds port 1's point, slots 27 and 28 hold the two port descriptions, and
            // slots 31 and 32 hold the direction vectors.
            datas[26] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
            datas[27] = this.GetCEQFormatChains(ceqFile, chains[1]);
            datas[28] = this.GetCEQFormatChains(ceqFile, chains[2]);
            datas[29] = "0";
            datas[30] = "0";
            datas[31] = this.Vector.ToCEQString();
            datas[32] = this.YVector.ToCEQString();
            datas[33] = this.GetCEQELWorkCode();
            datas[34] = "0";
            datas[35] = "0";
            // Files before version 7 take "0" in slot 36; later versions leave it empty.
            if (ceqFile.FileVersion < 7)
            {
                datas[36] = "0";
            }
            else
            {
                //付帯情報文字
                datas[36] = "";
            }

            return datas;
        }

        /// <summary>
        /// CEQ図面繋ぎノード情報を取得します。両端とも子持ちです。
        /// </summary>
        /// <param name="node">ノード</param>
        /// <param name="isParent">親をたどっているかどうかのフラグ</param>
        /// <param name="nodeBefore">元のノード</param>
        /// <param name="reverse">逆にするかどうか</param>
        /// <returns>CEQ図面繋ぎノード情報</returns>
        public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
        {
            // Node chains 1 and 2 give the nodes at the two ends.
            CEQExportChain[] nodeChains = GetCEQNodeChains();

            //フォーマット上両方子持ちノード扱い
            if (nodeBefore != null)
            {
                // When arriving from nodeBefore, reverse is set if the walk came through port 1
                // while following parents, or through port 2 while following children. Otherwise
                // the caller's reverse value is kept.
                ContainerNode leftNode = nodeChains[1].Node;
                ContainerNode rightNode = nodeChains[2].Node;
                if (leftNode != null && leftNode.ID == nodeBefore.ID)
                {
                    if (isParent == true)
                    {
                        reverse = true;
                    }
                }
                else if (rightNode != null && rightNode.ID == nodeBefore.ID)
                {
                    if (isParent == false)
                    {
                        reverse = true;
                    }
                }
            }

            ContainerNode[] cons = new ContainerNode[2];

            // The two end nodes are returned in port order, or swapped when reverse is set.
            if (reverse == false)
            {
                cons[0] = nodeChains[1].Node;
                cons[1] = nodeChains[2].Node;
            }
            else
            {
                cons[0] = nodeChains[2].Node;
                cons[1] = nodeChains[1].Node;
            }

            return cons;
        }



        /// <summary>
        /// パラメータを設定する
        /// </summary>
        /// <param name="item">配管配線明細一行情報</param>
        /// <returns>成功したかどうか</returns>
        public static bool CEQElectric_SetParameter(CEQItem item)
        {
            // B-type codes and any other T/L pair fail at once. Only T "C", L 1 with S code 9, 10
            // or 11 continue.
            bool isOK = false;
            int KH02 = item.BECodeS;
            CEQElectricItem electricItem = item.Electric;

            //縦
            if (item.BECodeT == "B" && item.BECodeL == 1)
            {
                return isOK;
            } //横
            else if (item.BECodeT == "B" && item.BECodeL == 2)
            {
                return isOK;
            }//ダクト
            else if (item.BECodeT == "C" && item.BECodeL == 1)
            {
                switch (KH02)
                {
                    case 10:
                    {
                        CEQConnectItem[] conns = item.Facility.ConnectItems;
                        // Code 10 sets the straight length "直部長さ" to the distance between the two
                        // connect points; points 1500 apart give 1500.
                        electricItem.Parameters.set_Double("直部長さ", conns[0].Point.Distance(conns[1].Point));
                        isOK = true;
                        break;
                    }
                    case 9: //145ダクト
                    case 11: //165ダクト
                    {
                        // Codes 9 and 11 succeed without setting any parameter.
                        isOK = true;
                        break;
                    }
                    default:
                    {
                        return isOK;
                    }
                }
            }
            else
            {
                return isOK;
            }

            //reverse前にベクトルを保存
            Point rVector = item.Facility.MajorVector * -1.0;
            // Connect item 0 faces against MajorVector and item 1 along it; both are set before
            // any later reversal.
            item.Facility.ConnectItems[0].Vector = rVector;
            item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;

            CEQConnectItem[] myConns = item.Facility.ConnectItems;
            // The node base point is the midpoint of the two connect points.
            Point point2 = (myConns[0].Point + myConns[1].Point) * 0.5;
            item.Facility.NodeBasePoint = point2;

            return isOK;

        }

        /// <summary>
        /// 直部材の長さ属性を-1にすることで、強制的に長さを設定値で上書きできないようにする。
        /// </summary>
        public void ConvertStraightLength()
        {
            //ダクトとピットのみ
            if (this.PartsID == null)
            {
                // Without a parts ID nothing is changed.
                return;
            }

            // Only duct and raceway joint S types are converted.
            if (this.PartsID.IsElDuctJointSType() || this.PartsID.IsElRacewayJointSType() == true)
            {
                //設備ラックのパーツIDは、モデル図用とスポット図用短尺使い分けのみを許す。
                ChainedItem chain1 = this.get_ChainedItem(1);
                ChainedItem chain2 = this.get_ChainedItem(2);
                if (chain1 != null && chain2 != null)
                {
                    // Backup runs only when both ports exist.
                    this.Backup();
                    // The length is the distance from port 1 to port 2's point projected onto port
                    // 1's line, so any sideways offset between the ports is ignored.
                    Point p = chain1.Project(chain2.Point);
                    double dis = chain1.Point.Distance(p); //ここからlength取得してset
                    string PARM;
                    PARM = "直部長さ";
                    // The stored straight length is first set to "-1" and then overwritten with
                    // the measured distance.
                    this.set_PartsSystemData(PARM, "-1");
                    string PARM2;
                    double _valueString = dis;
                    PARM2 = "直部長さ";
                    this.set_PartsSystemData(PARM2, _valueString.ToString());

                }
            }
        }

        #endregion

        #endregion
    }
}
