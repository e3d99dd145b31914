/*
 * Holds one row of the pipe fabrication chart. The row contains the main pipe's size, weights,
 * lengths, names and notes, plus the same set of joint details for the part on its parent side and
 * on its branch side. Initialize fills the row from the first numbering item, which must be a
 * NumberingPipeItem acting as a route whose entity has a parts subset with at least one pipe. It
 * then calls Initialize_ParentJointAttributes and Initialize_BranchJointAttributes, which walk
 * outward past packing and notch items to the adjoining joint. GetJointMarkKey derives the short
 * mark code for a joint or notch. SaveToCsv writes the values, with lengths rounded per settings,
 * followed by the selected property values as one CSV line.
 */
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 配管製作表項目情報を表すクラス
    /// </summary>
    public class PipeFabricateChartCreateItem : ChartCreateItem
    {
        //配管部品の情報

        /// <summary>
        /// 部品番号
        /// 配管部品の詳細情報の選択項目の順番で配管部品を並び替えるために使用する
        /// </summary>
        int partNumber;

        /// <summary>
        /// 逆方向のフロー方向かどうか
        /// </summary>
        bool isReverseFlowDirection;

        /// <summary>
        /// フレキかどうか
        /// </summary>
        bool isFlexiblePipe;

        /// <summary>
        /// 寸法
        ///   配管部品に使用されている代表となる径
        /// </summary>
        double pipeSize;

        /// <summary>
        /// 総重量
        /// </summary>
        double pipeWeight;

        /// <summary>
        /// 長さ当り重量
        /// </summary>
        double pipeUnitWeight;

        /// <summary>
        /// 実線長
        /// </summary>
        double pipeLengthRealLines;

        /// <summary>
        /// 中心線長（曲り長）
        /// </summary>
        double pipeLengthCenterLines;

        /// <summary>
        /// 中心線長（曲り～フランジ）
        /// </summary>
        double pipeLengthCenterLinesToFlange;

        /// <summary>
        /// 数
        /// </summary>
        int count;

        /// <summary>
        /// 略称
        /// </summary>
        string pipeAbbreviation;

        /// <summary>
        /// 品名
        /// </summary>
        string pipeLongName;

        /// <summary>
        /// 備考
        /// </summary>
        string note;

        /// <summary>
        /// 個別品名
        /// </summary>
        string individualName;

        /// <summary>
        /// 個別品番
        /// </summary>
        int individualNumber;

        //配管部品に接続する前の部品の情報

        /// <summary>
        /// 寸法
        /// </summary>
        string parentJointSize;

        /// <summary>
        /// 単位重量
        /// </summary>
        double parentJointWeight;

        /// <summary>
        /// 品名
        /// </summary>
        string parentJointName;

        /// <summary>
        /// 部品名
        /// </summary>
        string parentJointPartName;

        /// <summary>
        /// 略称
        /// </summary>
        string parentJointAbbreviation;

        /// <summary>
        /// 物管内品名
        /// </summary>
        string parentJointLongName;

        /// <summary>
        /// マークキー
        /// </summary>
        string parentJointMarkKey;

        /// <summary>
        /// ポート番号
        /// </summary>
        short parentJointPortNo;

        /// <summary>
        /// 切り欠き部のマークキー
        /// </summary>
        string parentNotchMarkKey;

        /// <summary>
        /// 切り欠き部の製作法
        /// </summary>
        string parentNotchName;

        /// <summary>
        /// 製作法
        /// </summary>
        string parentFabricateMethod;

        /// <summary>
        /// 継手角度
        /// </summary>
        double parentJointAngle;

        //配管部品に接続した後の部品の情報

        /// <summary>
        /// 寸法
        /// </summary>
        string branchJointSize;

        /// <summary>
        /// 単位重量
        /// </summary>
        double branchJointWeight;

        /// <summary>
        /// 品名
        /// </summary>
        string branchJointName;

        /// <summary>
        /// 部品名
        /// </summary>
        string branchJointPartName;

        /// <summary>
        /// 略称
        /// </summary>
        string branchJointAbbreviation;

        /// <summary>
        /// 物管内品名
        /// </summary>
        string branchJointLongName;

        /// <summary>
        /// マークキー
        /// </summary>
        string branchJointMarkKey;

        /// <summary>
        /// ポート番号
        /// </summary>
        short branchJointPortNo;

        /// <summary>
        /// 切り欠き部のマークキー
        /// </summary>
        string branchNotchMarkKey;

        /// <summary>
        /// 切り欠き部の製作法
        /// </summary>
        string branchNotchName;

        /// <summary>
        /// 製作法
        /// </summary>
        string branchFabricateMethod;

        /// <summary>
        /// 継手角度
        /// </summary>
        double branchJointAngle;

        /// <summary>
        /// 配管製作表項目情報を作成する
        /// </summary>
        /// <param name="parentChartCreateBlock">配管製作表ブロック情報</param>
        public PipeFabricateChartCreateItem(ChartCreateBlock parentChartCreateBlock)
            : base(parentChartCreateBlock)
        { }

        /// <summary>
        /// 部品番号
        /// </summary>
        public int PartNumber
        {
            get
            {
                return this.partNumber;
            }
            set
            {
                // The block sets this only on the unit-number path; otherwise it stays 0, and
                // SaveToCsv writes the block number in its place.
                this.partNumber = value;
            }
        }

        /// <summary>
        /// フレキかどうか
        /// </summary>
        public bool IsFlexiblePipe
        {
            get
            {
                // This is true when the first numbering item was a NumberingFlexPipeRouteItem;
                // Initialize sets it.
                return this.isFlexiblePipe;
            }
        }

        #region 配管部品の情報

        /// <summary>
        /// 寸法
        /// </summary>
        public double PipeSize
        {
            get
            {
                return this.pipeSize;
            }
        }

        /// <summary>
        /// 総重量
        /// </summary>
        public double PipeWeight
        {
            get
            {
                return this.pipeWeight;
            }
        }

        /// <summary>
        /// 長さ当り重量
        /// </summary>
        public double PipeUnitWeight
        {
            get
            {
                return this.pipeUnitWeight;
            }
        }

        /// <summary>
        /// 実線長
        /// </summary>
        public double PipeLengthRealLines
        {
            get
            {
                return this.pipeLengthRealLines;
            }
        }

        /// <summary>
        /// 中心線長（曲り長）
        /// </summary>
        public double PipeLengthCenterLines
        {
            get
            {
                return this.pipeLengthCenterLines;
            }
        }

        /// <summary>
        /// 中心線長（曲り～フランジ）
        /// </summary>
        public double PipeLengthCenterLinesToFlange
        {
            get
            {
                return this.pipeLengthCenterLinesToFlange;
            }
        }

        /// <summary>
        /// 数
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }
            // The block sets this before calling Initialize. Initialize never changes it, and
            // SaveToCsv writes it unchanged.
            set
            {
                this.count = value;
            }
        }
        /// <summary>
        /// 略称
        /// </summary>
        public string PipeAbbreviation
        {
            get
            {
                return this.pipeAbbreviation;
            }
        }

        /// <summary>
        /// 品名
        /// </summary>
        public string PipeLongName
        {
            get
            {
                return this.pipeLongName;
            }
        }

        /// <summary>
        /// 記事欄
        /// </summary>
        public string Note
        {
            get
            {
                return note;
            }
        }

        /// <summary>
        /// 個別品名
        /// </summary>
        public string IndividualName
        {
            get
            {
                return individualName;
            }
        }

        /// <summary>
        /// 個別品番
        /// </summary>
        public int IndividualNumber
        {
            get
            {
                return individualNumber;
            }
        }

        #endregion

        #region 配管部品に接続する前の部品情報

        /// <summary>
        /// 寸法
        /// </summary>
        public string PreviousJointSize
        {
            get
            {
                // This stays null when the parent walk found no item or ended on a notch item.
                return this.parentJointSize;
            }
        }

        /// <summary>
        /// 単位重量
        /// </summary>
        public double PreviousJointWeight
        {
            get
            {
                return this.parentJointWeight;
            }
        }

        /// <summary>
        /// 品名
        /// </summary>
        public string PreviousJointName
        {
            get
            {
                return this.parentJointName;
            }
        }

        /// <summary>
        /// 部品名
        /// </summary>
        public string PreviousJointPartName
        {
            get
            {
                return this.parentJointPartName;
            }
        }

        /// <summary>
        /// 略称
        /// </summary>
        public string PreviousJointAbbreviation
        {
            get
            {
                return this.parentJointAbbreviation;
            }
        }

        /// <summary>
        /// 物管内品名
        /// </summary>
        public string PreviousJointLongName
        {
            get
            {
                return this.parentJointLongName;
            }
        }

        /// <summary>
        /// マークキー
        /// </summary>
        public string PreviousJointMarkKey
        {
            get
            {
                return this.parentJointMarkKey;
            }
        }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int PreviousJointPortNo
        {
            get
            {
                // The stored short is widened to int. It stays 0 when no chained connection
                // matched during the parent walk.
                return this.parentJointPortNo;
            }
        }

        /// <summary>
        /// 切り欠き部のマークキー
        /// </summary>
        public string PreviousNotchMarkKey
        {
            get
            {
                return this.parentNotchMarkKey;
            }
        }

        /// <summary>
        /// 切り欠き部の製作法
        /// </summary>
        public string PreviousNotchName
        {
            get
            {
                return this.parentNotchName;
            }
        }

        /// <summary>
        /// 製作法
        /// </summary>
        public string PreviousFabricateMethod
        {
            get
            {
                // This holds the ProcessingMethodS parameter, or 切放し when no parent-side item
                // could be created. It stays null if the walk succeeded but the parameter is
                // absent.
                return this.parentFabricateMethod;
            }
        }

        /// <summary>
        /// 継手角度
        /// </summary>
        public double PreviousJointAngle
        {
            get
            {
                // This is always 0.0 after initialization, because only the branch side computes
                // an angle.
                return this.parentJointAngle;
            }
        }

        #endregion

        #region 配管部品に接続した後の部品情報

        /// <summary>
        /// 寸法
        /// </summary>
        public string NextJointSize
        {
            get
            {
                return this.branchJointSize;
            }
        }

        /// <summary>
        /// 単位重量
        /// </summary>
        public double NextJointWeight
        {
            get
            {
                return this.branchJointWeight;
            }
        }

        /// <summary>
        /// 品名
        /// </summary>
        public string NextJointName
        {
            get
            {
                return this.branchJointName;
            }
        }

        /// <summary>
        /// 部品名
        /// </summary>
        public string NextJointPartName
        {
            get
            {
                return this.branchJointPartName;
            }
        }

        /// <summary>
        /// 略称
        /// </summary>
        public string NextJointAbbreviation
        {
            get
            {
                return this.branchJointAbbreviation;
            }
        }

        /// <summary>
        /// 物管内品名
        /// </summary>
        public string NextJointLongName
        {
            get
            {
                return this.branchJointLongName;
            }
        }

        /// <summary>
        /// マークキー
        /// </summary>
        public string NextJointMarkKey
        {
            get
            {
                return this.branchJointMarkKey;
            }
        }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int NextJointPortNo
        {
            get
            {
                return this.branchJointPortNo;
            }
        }

        /// <summary>
        /// 切り欠き部のマークキー
        /// </summary>
        public string NextNotchMarkKey
        {
            get
            {
                return this.branchNotchMarkKey;
            }
        }

        /// <summary>
        /// 切り欠き部の製作法
        /// </summary>
        public string NextNotchName
        {
            get
            {
                return this.branchNotchName;
            }
        }

        /// <summary>
        /// 製作法
        /// </summary>
        public string NextFabricateMethod
        {
            get
            {
                // This holds the ProcessingMethodE parameter, or 切放し when no branch-side item
                // could be created.
                return this.branchFabricateMethod;
            }
        }

        /// <summary>
        /// 継手角度
        /// </summary>
        public double NextJointAngle
        {
            get
            {
                // This is computed from the route's parent and branch connections by
                // NumberingItem.GetBranchJointAngle.
                return this.branchJointAngle;
            }
        }

        #endregion

        /// <summary>
        /// 物管内エンティティの切り欠き部に対応したマークキーを求める
        /// </summary>
        /// <param name="facilityEntity">物管内エンティティ</param>
        /// <returns>物管内エンティティの切り欠き部に対応したマークキー</returns>
        public static string GetNotchMarkKey(FacilityEntity facilityEntity)
        {
            // Notch marks use port 0, so any port-dependent code takes its first-port form, for
            // example YS, CV, RS or T.
            return GetJointMarkKey(facilityEntity, 0);
        }

        /// <summary>
        /// 物管内エンティティのポートに対応したマークキーを求める
        /// </summary>
        /// <param name="facilityEntity">物管内エンティティ</param>
        /// <param name="portNo">ポート番号</param>
        /// <returns>物管内エンティティのポートに対応したマークキー</returns>
        public static string GetJointMarkKey(FacilityEntity facilityEntity, short portNo)
        {
            var containerNode = facilityEntity.GetContainerNode();
            // This check runs first, so even a valve without a container node gets an empty mark.
            if (containerNode == null)
            {
                return "";
            }

            // A valve is decided by its 加工タイプ property alone, before any shape test. Port 2
            // selects the second form for the two processing types handled here, and any other
            // valve gets V.
            if (typeof(Valve).IsInstanceOfType(facilityEntity))
            {
                var processingType = facilityEntity.GetPropertyValue("加工タイプ");
                if (processingType == "Yスト")
                {
                    if (portNo == 2)
                    {
                        return "YS2";
                    }
                    else
                    {
                        return "YS";
                    }
                }
                else if (processingType == "逆止め弁")
                {
                    if (portNo == 2)
                    {
                        return "CV2";
                    }
                    else
                    {
                        return "CV";
                    }
                }
                else
                {
                    return "V";
                }
            }

            // The shape type is read from the container's movement, and every later test uses it.
            string shapeType = containerNode.Movement.ShapeType;
            // A shape of exactly S that can follow returns F. Another S-prefixed shape with
            // chained items on ports 1 and 2 of different Value1 sizes returns RS, or RS2 on port
            // 2. For example, sizes 50 and 40 on port 2 give RS2, while 50 and 50 fall through to
            // the kind checks below.
            if (shapeType == "S" && (containerNode.Movement.CanFollow()))
            {
                return "F";
            }
            else if (shapeType.StartsWith("S") && (facilityEntity.get_ChainedItem(1) != null) && (facilityEntity.get_ChainedItem(2) != null))
            {
                double chainedSize = facilityEntity.get_ChainedItem(1).Size.Value1;
                if (chainedSize != facilityEntity.get_ChainedItem(2).Size.Value1)
                {
                    if (portNo == 2)
                    {
                        return "RS2";
                    }
                    else
                    {
                        return "RS";
                    }
                }
            }

            // The kind checks run in this order, so an entity that is both a nipple and a union
            // gets Ni.
            if (facilityEntity.IsNipple())
            {
                return "Ni";
            }
            else if (facilityEntity.IsPlug())
            {
                return "P";
            }
            else if (shapeType == "L-45")
            {
                return "L45";
            }
            else if (facilityEntity.IsZMS())
            {
                return "ZMS";
            }
            else if (facilityEntity.IsUnion())
            {
                return "U";
            }
            else
            {
                // By default the mark is the first character of the shape type. A shape starting
                // with T becomes T2 for ports 3 and above, so shape type TS gives T2 on port 3 and
                // T on port 1.
                var notchMarkKey = shapeType.Substring(0, 1);
                if (notchMarkKey == "T")
                {
                    if (portNo >= 3)
                    {
                        return "T2";
                    }
                    else
                    {
                        return "T";
                    }
                }
                else
                {
                    return notchMarkKey;
                }
            }
        }

        /// <summary>
        /// 配管製作表項目情報を初期化する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="numberingItems">品番付与後の品番情報</param>
        /// <param name="propertyKeys">選択属性情報の一覧</param>
        /// <param name="entityTreeNodes">ツリーノードの辞書</param>
        /// <returns>配管製作表項目情報の初期化に成功すればtrue</returns>
        public override bool Initialize(Database database, List<NumberingItem> numberingItems, IList<string> propertyKeys, EntityTreeNodes entityTreeNodes)
        {
            // The base initialization must succeed before any pipe attributes are read.
            if (!base.Initialize(database, numberingItems, propertyKeys, entityTreeNodes))
            {
                return false;
            }

            //先頭の品番情報が部品管内品番情報でなければ失敗
            var numberingPipeItem = numberingItems[0] as NumberingPipeItem;
            // Only the first item is examined; the block passes a single-item list, and the whole
            // row is built from that item.
            if (numberingPipeItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            //ルート情報でなければ失敗
            var numberingRoute = numberingPipeItem as INumberingRoute;
            // The item must also implement INumberingRoute, because its parent and branch
            // connections drive the pipe size and both joint walks.
            if (numberingRoute == null)
            {
                return false;
            }

            //先頭の部品管内品番情報に対応した物管内エンティティを検索する
            EntityKey itemKey = numberingPipeItem.ItemKey;
            var pipeEntity = database.FindEntity(itemKey) as FacilityEntity;
            // The item's key must resolve to a facility entity, which supplies flow direction,
            // parameters and the parts subset.
            if (pipeEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            var partsSubSetEntity = pipeEntity.GetPartsSubSet();
            // The entity must belong to a parts subset, and that subset must contain at least one
            // pipe, or the row is rejected.
            if (partsSubSetEntity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            //配管部品でなければ失敗
            if (partsSubSetEntity.Pipes.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            //エンティティから逆方向のフロー方向かどうかを取得する
            this.isReverseFlowDirection = pipeEntity.IsReverseFlowDirection();

            //フレキかどうか
            this.isFlexiblePipe = typeof(NumberingFlexPipeRouteItem).IsInstanceOfType(numberingPipeItem);

            //先頭の部品管内品番情報からメインの配管部品の情報を取得する
            this.pipeSize = numberingRoute.ParentConnectInfo.ConnectSize.Value1;
            // The pipe size above comes from the route's parent-side connection, not from the
            // item; the weight is the item's own.
            this.pipeWeight = numberingPipeItem.Weight;
            // Unit weight and real line length exist only on NumberingPipeRouteBaseItem; other
            // route items record 0 for both.
            if (typeof(NumberingPipeRouteBaseItem).IsInstanceOfType(numberingPipeItem))
            {
                this.pipeUnitWeight = ((NumberingPipeRouteBaseItem)numberingPipeItem).UnitWeight;
            }
            else
            {
                this.pipeUnitWeight = 0;
            }
            if (typeof(NumberingPipeRouteBaseItem).IsInstanceOfType(numberingPipeItem))
            {
                this.pipeLengthRealLines = ((NumberingPipeRouteBaseItem)numberingPipeItem).LengthRealLines;
            }
            else
            {
                this.pipeLengthRealLines = 0;
            }
            // The bent centre-line length is preferred and the straight one is the fallback. If
            // neither parameter exists, the field keeps its prior value, which is 0 on a new item.
            string strParameter = null;
            if (pipeEntity.GetParameter("BendLengthCenterLines", ref strParameter))
            {
                this.pipeLengthCenterLines = StringConvert.ToDouble(strParameter);
            }
            else if (pipeEntity.GetParameter("LengthCenterLines", ref strParameter))
            {
                this.pipeLengthCenterLines = StringConvert.ToDouble(strParameter);
            }
            string strParameter2 = null;
            // The length up to the flange follows the same preference: the bend value first, then
            // the plain one.
            if (pipeEntity.GetParameter("BendLengthCenterLinesToFlange", ref strParameter2))
            {
                this.pipeLengthCenterLinesToFlange = StringConvert.ToDouble(strParameter2);
            }
            else if (pipeEntity.GetParameter("LengthCenterLinesToFlange", ref strParameter2))
            {
                this.pipeLengthCenterLinesToFlange = StringConvert.ToDouble(strParameter2);
            }
            this.pipeAbbreviation = numberingPipeItem.Abbreviation;
            this.pipeLongName = numberingPipeItem.PartName;
            // Notes are joined with the ideographic comma, so ["A","B","C"] becomes "A、B、C". A
            // non-route-base item or an empty list gives an empty string.
            var notes = "";
            if (typeof(NumberingPipeRouteBaseItem).IsInstanceOfType(numberingPipeItem))
            {
                var noteArray = ((NumberingPipeRouteBaseItem)numberingPipeItem).GetNotes(database);

                for (int i = 0; i < noteArray.Count; i++)
                {
                    if (i != 0)
                    {
                        notes += "、";
                    }
                    notes += noteArray[i];
                }
            }
            this.note = notes;
            this.individualName = numberingPipeItem.IndividualName;
            this.individualNumber = numberingPipeItem.IndividualNumber;

            //先頭の部品管内品番情報に接続する前の部品管内品番情報から接続前の部品の情報を取得する
            if (!Initialize_ParentJointAttributes(database, numberingPipeItem, numberingRoute, pipeEntity, partsSubSetEntity))
            {
                // When no parent-side item can be created, the method is recorded as 切放し and the
                // row is kept rather than failed.
                this.parentFabricateMethod = "切放し";
            }

            //先頭の部品管内品番情報に接続した後の部品管内品番情報から接続後の部品の情報を取得する
            if (!Initialize_BranchJointAttributes(database, numberingPipeItem, numberingRoute, pipeEntity, partsSubSetEntity))
            {
                // The branch side uses the same fallback: the row is kept and the method is
                // recorded as 切放し.
                this.branchFabricateMethod = "切放し";
            }

            // Success does not depend on either joint walk; only the checks above can reject the
            // row.
            return true;
        }

        /// <summary>
        /// 配管製作表項目情報を初期化する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="mainNumberingPipeItem">品番付与後の品番情報</param>
        /// <param name="iNumberingRoute">ルート情報</param>
        /// <param name="pipeEntity">メインの配管部品に対応した物管内エンティティ</param>
        /// <param name="partsSubSetEntity">部品サブセットエンティティ</param>
        /// <returns>配管製作表項目情報の初期化に成功すればtrue</returns>
        public bool Initialize_ParentJointAttributes(Database database, NumberingPipeItem mainNumberingPipeItem, INumberingRoute iNumberingRoute, FacilityEntity pipeEntity, PartsSubSet partsSubSetEntity)
        {
            //ルート情報から接続する前の品番情報を作成する
            EntityKey numberingPipeItemKey = iNumberingRoute.ParentConnectInfo.NextEntityKey;
            // The walk starts from the item on the far end of the route's parent connection. If
            // that key gives no NumberingPipeItem, the walk fails and the caller applies its
            // fallback.
            var numberingPipeItem = NumberingUtility.CreateNumberingItem(database, numberingPipeItemKey) as NumberingPipeItem;
            if (numberingPipeItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            var numberingPipeItemList = new List<NumberingPipeItem>();
            // The list records the chain from the main pipe outward, so its last entry is the item
            // nearest the point the walk has reached.
            numberingPipeItemList.Add(mainNumberingPipeItem);

            // Consecutive packing items are collected by following each packing's parent
            // connection until a non-packing item, or null, is reached.
            if (typeof(INumberingPacking).IsInstanceOfType(numberingPipeItem))
            {
                do
                {
                    numberingPipeItemList.Add(numberingPipeItem);
                    EntityKey packingNumberingPipeItemKey = ((INumberingPacking)numberingPipeItem).ParentConnectInfo.NextEntityKey;
                    // After this loop, numberingPipeItem refers to the first non-packing item, and
                    // the notch check further down examines it.
                    numberingPipeItem = NumberingUtility.CreateNumberingItem(database, packingNumberingPipeItemKey) as NumberingPipeItem;
                } while (typeof(INumberingPacking).IsInstanceOfType(numberingPipeItem));
            }

            //切り欠き部又はパッキンの品番情報の連なりをたどる
            var prevItem = numberingPipeItem;
            // The walk continues through any notch or packing items. It stops on the first item of
            // another type, on null (which matches neither type), or when an item has no parent
            // connection; in that last case the item has already been added.
            while (typeof(INumberingNotch).IsInstanceOfType(prevItem) ||
                typeof(INumberingPacking).IsInstanceOfType(prevItem))
            {
                numberingPipeItemList.Add(prevItem);
                NumberingConnectInfo numberingConnectInfo = null;
                if (prevItem.TryGetParentConnectInfo(ref numberingConnectInfo))
                {
                    var nextItemKey = numberingConnectInfo.NextEntityKey;
                    prevItem = NumberingUtility.CreateNumberingItem(database, nextItemKey) as NumberingPipeItem;
                }
                else
                {
                    break;
                }
            }

            //品番情報が継手部でなければ前のメインの配管部品品番に繋ぐ
            if (!typeof(NumberingPipeJointBaseItem).IsInstanceOfType(prevItem))
            {
                // If the walk did not end on a joint item, the last collected item becomes
                // prevItem and is removed from the list. With nothing between the route and a
                // plain pipe or null, the main pipe itself becomes prevItem and the list becomes
                // empty, so no port is looked up.
                prevItem = numberingPipeItemList[numberingPipeItemList.Count - 1];
                numberingPipeItemList.RemoveAt(numberingPipeItemList.Count - 1);
            }

            //品番情報が切り欠き部でなければ
            if (!typeof(INumberingNotch).IsInstanceOfType(prevItem))
            {
                //1つ以上の配管部品が存在する場合
                if (numberingPipeItemList.Count >= 1)
                {
                    //接続情報のポート番号を取得する
                    for (int i = 0; i < prevItem.BranchConnectCount; i++)
                    {
                        // The loop scans prevItem's branch connections for the chained one whose
                        // far key belongs to the last listed item, which is the neighbour on the
                        // main pipe's side. Its chained number becomes the parent port, and the
                        // first match wins.
                        NumberingConnectInfo numberingConnectInfo = null;
                        if (prevItem.TryGetBranchConnectInfo(i, ref numberingConnectInfo))
                        {
                            var chainedConnectInfo = numberingConnectInfo as NumberingChainedConnectInfo;
                            if (chainedConnectInfo != null)
                            {
                                EntityKey nextItemKey = chainedConnectInfo.NextEntityKey;
                                if (numberingPipeItemList[numberingPipeItemList.Count - 1].EntityKeySet.Contains(nextItemKey))
                                {
                                    parentJointPortNo = chainedConnectInfo.ChainedNo;
                                    break;
                                }
                            }
                        }
                    }
                }

                //ルート情報に接続するメインの配管部品の次に接続するメインの配管部品接続部品管内品番情報から接続前の部品の情報を取得する
                {
                    // The joint details come from the numbering item. The long name and mark key
                    // need the facility entity and stay unset if the key does not resolve to one.
                    this.parentJointSize = prevItem.Size;
                    this.parentJointWeight = prevItem.Weight;
                    this.parentJointName = prevItem.Name;
                    this.parentJointPartName = prevItem.PartName;
                    this.parentJointAbbreviation = prevItem.Abbreviation;

                    var prevItemKey = prevItem.ItemKey;
                    var facilityEntity = database.FindEntity(prevItemKey) as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        this.parentJointLongName = facilityEntity.PartsName;
                        // The port found above feeds the mark key, so a tee reached on port 3 is
                        // marked T2.
                        this.parentJointMarkKey = PipeFabricateChartCreateItem.GetJointMarkKey(facilityEntity, this.parentJointPortNo);
                    }
                }
            }

            //ルート情報に接続するメインの配管部品の次に接続するメインの配管部品接続部品管内品番情報から切り欠き部の情報を取得する
            if (typeof(INumberingNotch).IsInstanceOfType(numberingPipeItem))
            {
                // The notch details come from the first non-packing item past the route's parent
                // end, not from prevItem. They are set whenever that item is a notch, even when
                // the joint details were skipped.
                this.parentNotchName = numberingPipeItem.Name;

                var nextItemKey = numberingPipeItem.ItemKey;
                var facilityEntity = database.FindEntity(nextItemKey) as FacilityEntity;
                if (facilityEntity != null)
                {
                    this.parentNotchMarkKey = PipeFabricateChartCreateItem.GetJointMarkKey(facilityEntity, 0);
                }
            }

            //接続角度を取得
            this.parentJointAngle = 0.0;

            //配管部品に対応した物管内エンティティから製作法を取得する
            string strParameter = null;
            // The fabrication method comes from the pipe entity's ProcessingMethodS parameter and
            // stays unchanged if that parameter is absent.
            if (pipeEntity.GetParameter("ProcessingMethodS", ref strParameter))
            {
                this.parentFabricateMethod = strParameter;
            }

            // The method returns true once the first item exists, whether or not a joint was
            // reached.
            return true;
        }

        /// <summary>
        /// 配管製作表項目情報を初期化する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="mainNumberingPipeItem">品番付与後の品番情報</param>
        /// <param name="iNumberingRoute">ルート情報</param>
        /// <param name="pipeEntity">メインの配管部品に対応した物管内エンティティ</param>
        /// <param name="partsSubSetEntity">部品サブセットエンティティ</param>
        /// <returns>配管製作表項目情報の初期化に成功すればtrue</returns>
        public bool Initialize_BranchJointAttributes(Database database, NumberingPipeItem mainNumberingPipeItem, INumberingRoute iNumberingRoute, FacilityEntity pipeEntity, PartsSubSet partsSubSetEntity)
        {
            //ルート情報から接続した後の品番情報を作成する
            EntityKey numberingPipeItemKey = iNumberingRoute.BranchConnectInfo.NextEntityKey;
            // This mirrors the parent walk, starting from the route's branch connection and moving
            // along branch connections.
            var numberingPipeItem = NumberingUtility.CreateNumberingItem(database, numberingPipeItemKey) as NumberingPipeItem;
            if (numberingPipeItem == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            var numberingPipeItemList = new List<NumberingPipeItem>();
            numberingPipeItemList.Add(mainNumberingPipeItem);

            // Each packing item is followed through its own branch connection until a non-packing
            // item, or null, is reached.
            if (typeof(INumberingPacking).IsInstanceOfType(numberingPipeItem))
            {
                do
                {
                    numberingPipeItemList.Add(numberingPipeItem);
                    EntityKey packingNumberingPipeItemKey = ((INumberingPacking)numberingPipeItem).BranchConnectInfo.NextEntityKey;
                    numberingPipeItem = NumberingUtility.CreateNumberingItem(database, packingNumberingPipeItemKey) as NumberingPipeItem;
                } while (typeof(INumberingPacking).IsInstanceOfType(numberingPipeItem));
            }

            //切り欠き部又はパッキンの品番情報の連なりをたどる
            var nextItem = numberingPipeItem;
            // Notch and packing items are passed via TryGetBranchConnectInfo without an index. The
            // stop rules are the same as on the parent side.
            while (typeof(INumberingNotch).IsInstanceOfType(nextItem) ||
                typeof(INumberingPacking).IsInstanceOfType(nextItem))
            {
                numberingPipeItemList.Add(nextItem);
                NumberingConnectInfo numberingConnectInfo = null;
                if (nextItem.TryGetBranchConnectInfo(ref numberingConnectInfo))
                {
                    var nextItemKey = numberingConnectInfo.NextEntityKey;
                    nextItem = NumberingUtility.CreateNumberingItem(database, nextItemKey) as NumberingPipeItem;
                }
                else
                {
                    break;
                }
            }

            //品番情報が継手部でなければ前のメインの配管部品品番に繋ぐ
            if (!typeof(NumberingPipeJointBaseItem).IsInstanceOfType(nextItem))
            {
                // This applies the same step-back as the parent side when the walk does not end on
                // a joint.
                nextItem = numberingPipeItemList[numberingPipeItemList.Count - 1];
                numberingPipeItemList.RemoveAt(numberingPipeItemList.Count - 1);
            }

            //品番情報が切り欠き部でなければ
            if (!typeof(INumberingNotch).IsInstanceOfType(nextItem))
            {
                //1つ以上の配管部品が存在する場合
                if (numberingPipeItemList.Count >= 1)
                {
                    //接続情報のポート番号を取得する
                    NumberingConnectInfo numberingConnectInfo = null;
                    // Here the joint's parent connection is checked instead of scanning its
                    // branches, since its parent side points back toward the last collected item.
                    // Only one connection is tested, so no loop or break is needed.
                    if (nextItem.TryGetParentConnectInfo(ref numberingConnectInfo))
                    {
                        var chainedConnectInfo = numberingConnectInfo as NumberingChainedConnectInfo;
                        if (chainedConnectInfo != null)
                        {
                            EntityKey prevItemKey = chainedConnectInfo.NextEntityKey;
                            if (numberingPipeItemList[numberingPipeItemList.Count - 1].EntityKeySet.Contains(prevItemKey))
                            {
                                //接続情報のポート番号を取得する
                                branchJointPortNo = chainedConnectInfo.ChainedNo;
                            }
                        }
                    }
                }

                //ルート情報に接続した後のメインの配管部品の前のメインの配管部品接続部品管内品番情報から接続前の部品の情報を取得する
                {
                    // This uses the same field mapping as the parent side but writes the
                    // branch-side fields.
                    this.branchJointSize = nextItem.Size;
                    this.branchJointWeight = nextItem.Weight;
                    this.branchJointName = nextItem.Name;
                    this.branchJointPartName = nextItem.PartName;
                    this.branchJointAbbreviation = nextItem.Abbreviation;

                    var nextItemKey = nextItem.ItemKey;
                    var facilityEntity = database.FindEntity(nextItemKey) as FacilityEntity;
                    if (facilityEntity != null)
                    {
                        this.branchJointLongName = facilityEntity.PartsName;
                        // The branch port found above selects the port-dependent form of the mark,
                        // as on the parent side.
                        this.branchJointMarkKey = PipeFabricateChartCreateItem.GetJointMarkKey(facilityEntity, this.branchJointPortNo);
                    }
                }
            }

            //ルート情報に接続した後のメインの配管部品の前のメインの配管部品接続部品管内品番情報から切り欠き部の情報を取得する
            if (typeof(INumberingNotch).IsInstanceOfType(numberingPipeItem))
            {
                // As on the parent side, the notch details come from the first non-packing item
                // after the route's branch end.
                this.branchNotchName = numberingPipeItem.Name;

                var nextItemKey = numberingPipeItem.ItemKey;
                var facilityEntity = database.FindEntity(nextItemKey) as FacilityEntity;
                if (facilityEntity != null)
                {
                    this.branchNotchMarkKey = PipeFabricateChartCreateItem.GetJointMarkKey(facilityEntity, 0);
                }
            }

            //接続角度を取得
            this.branchJointAngle = NumberingItem.GetBranchJointAngle(database, iNumberingRoute.ParentConnectInfo, iNumberingRoute.BranchConnectInfo);

            //配管部品に対応した物管内エンティティから製作法を取得する
            string strParameter = null;
            // The branch angle above is computed from both route connections, unlike the fixed
            // parent angle. The method comes from the ProcessingMethodE parameter.
            if (pipeEntity.GetParameter("ProcessingMethodE", ref strParameter))
            {
                this.branchFabricateMethod = strParameter;
            }

            // As on the parent side, the method returns true once the first item exists, whether
            // or not a joint was reached.
            return true;
        }

        /// <summary>
        /// CSVファイルに保存する
        /// </summary>
        /// <param name="doc">出力文字書式設定情報</param>
        /// <param name="propertyKeys">選択属性情報の一覧</param>
        /// <param name="isUseUnitNumber">ユニット番号を使用するか</param>
        public void SaveToCsv(CSVDocument doc, IList<string> propertyKeys, Boolean isUseUnitNumber)
        {
            //ファイルに出力するための文字列を作成する
            {
                // The column order is fixed: two identifier columns, then the parent joint name,
                // notch name and method, and the same three for the branch. Next come the pipe
                // size, three rounded lengths, abbreviation, long name, weight, size again and
                // count, and finally one column per selected property.
                string value = null;

                List<string> valueList = new List<string>();

                //ユニット番号の一部を取得する
                if (isUseUnitNumber)
                {
                    // With unit numbers, the identifiers are the block key's combined name and
                    // number and this row's part number. Otherwise the block key's name and its
                    // number go in separate columns.
                    valueList.Add(this.ParentChartCreateBlock.BlockKey.NameAndNumber);
                    valueList.Add(Convert.ToString(this.partNumber));
                }
                else
                {
                    valueList.Add(this.ParentChartCreateBlock.BlockKey.Name);
                    valueList.Add(this.ParentChartCreateBlock.BlockKey.Number.ToString());
                }

                valueList.Add(this.parentJointName);
                valueList.Add(this.parentNotchName);
                valueList.Add(this.parentFabricateMethod);

                valueList.Add(this.branchJointName);
                valueList.Add(this.branchNotchName);
                valueList.Add(this.branchFabricateMethod);

                valueList.Add(Convert.ToString(pipeSize));

                //長さの丸め設定を取得する
                int length_Digits = Settings.GetInt32("Fabricate.Length.Digits", 0);
                // Both rounding settings default to 0 when absent and are passed to RoundLength
                // for each of the three lengths.
                int length_RoundType = Settings.GetInt32("Fabricate.Length.RoundType", 0);

                double pipeLengthCenterLines1 = RoundLength(pipeLengthCenterLines, length_Digits, length_RoundType);
                valueList.Add(pipeLengthCenterLines1.ToString());

                double pipeLengthCenterLinesToFlange1 = RoundLength(pipeLengthCenterLinesToFlange, length_Digits, length_RoundType);
                valueList.Add(pipeLengthCenterLinesToFlange1.ToString());

                double pipeLengthRealLines1 = RoundLength(pipeLengthRealLines, length_Digits, length_RoundType);
                valueList.Add(pipeLengthRealLines1.ToString());

                valueList.Add(pipeAbbreviation);
                valueList.Add(pipeLongName);
                // The weight is fixed to two decimals, so 3.456 is written as 3.46 and 2 as 2.00.
                valueList.Add(pipeWeight.ToString("0.00")); //小数点第2位
                valueList.Add(pipeSize.ToString());
                valueList.Add(count.ToString());

                //選択属性情報の一覧から値を取得する
                //取得した値を設定する
                foreach (var propertyKey in propertyKeys)
                {
                    // A property this row cannot supply still gets an empty column, so every line
                    // has the same number of columns for the same propertyKeys.
                    value = null;
                    if (this.TryGetPropertyValue(propertyKey, ref value))
                    {
                        valueList.Add(value);
                    }
                    else
                    {
                        valueList.Add("");
                    }
                }

                // The whole row is appended to the document as one line.
                doc.AddLine(valueList);
            }

            GC.KeepAlive(this);
        }
    }
}
