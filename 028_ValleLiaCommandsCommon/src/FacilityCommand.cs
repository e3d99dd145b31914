/*
 * Shared base logic for facility commands. It edits a document-wide settings entity through a
 * modal dialog and computes vertical offsets from a route's chained item. It also resolves parts
 * subsets, copies insulation and drawing attributes between route entities, and creates and
 * recognizes external-reference substitute entities. Most of the code walks the ContainerNode
 * graph of a container. FindEdgeEntityIDs climbs toward parents or descends into branches and
 * keeps only the outermost of the requested IDs. The fan-calculation helpers climb to the topmost
 * reachable route with GetMostParentRouteNode, collect terminal fixtures along its straight run,
 * then recurse into branches sorted along the run direction, using HashSets of visited nodes so
 * loops end the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using SpreadsheetGear;
using ValleLia.Commands.Facility;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using RefrigerantSizeSetting = ValleLia.Entities.Facility.RefrigerantSizeSetting;
using ValleLia.Commands.DWGdirect;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    /*
	 * 「FacilityEntity」のコマンドの継承元になります。
	 */
	public abstract class FacilityCommand : CommandCommon
    {
        #region + Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FacilityCommand" /> class.
        /// </summary>
        public FacilityCommand()
        {
        }

        #endregion

        #region + Configure Dialog

        /// <summary>
        /// ダクト管などのサイズ設定する際に使用するダイアログ
        /// </summary>
        /// <param name="parent">ダイアログを表示するコントロールを渡して下さい</param>
        /// <returns></returns>
        protected bool RefrigerantSizeSettingConfigure(Control parent)
        {
            // The dialog is built with this command and starts from the RefrigerantSizeSetting
            // value the command already exposes, so the comparison after OK is against what the
            // user was shown at the start.
            RefrigerantSizeSettingDialog RefrigerantSizeSettingDialog = new RefrigerantSizeSettingDialog(this);
            RefrigerantSizeSettingDialog.RefrigerantSizeSetting = RefrigerantSizeSetting;

            // The string key is passed to ModalDialog.Show together with the main form as owner.
            // Any result other than OK skips every entity change and makes the method return
            // false.
            if (ModalDialog.Show(RefrigerantSizeSettingDialog,
                                 Application.MainForm,
                                 "Cmd.RefrigerantSizeSettingConfigure.RefrigerantSizeSettingDialog") == DialogResult.OK)
            {
                // The settings live in a single entity of type RefrigerantSizeSetting, looked up
                // by type. A null result means the document does not hold one yet.
                RefrigerantSizeSetting refrigerantSizeSettingEnt =
                    (RefrigerantSizeSetting)this.FindEntity(typeof(RefrigerantSizeSetting));

                // Both conditions are needed to cancel. An unchanged dialog result only cancels
                // the pending updates when the entity already exists. With no entity, even an
                // unchanged result goes on to create and store one.
                if (refrigerantSizeSettingEnt != null &&
                    this.RefrigerantSizeSetting.Equals(RefrigerantSizeSettingDialog.RefrigerantSizeSetting) == true)
                {
                    // CancelUpdateEntities discards the pending entity updates, so nothing is
                    // written when the user pressed OK without changing anything. The method still
                    // returns true.
                    CancelUpdateEntities();
                }
                else
                {
                    if (refrigerantSizeSettingEnt == null)
                    {
                        // The entity is created on first use. After this, the next call of this
                        // method finds it through FindEntity.
                        refrigerantSizeSettingEnt = (RefrigerantSizeSetting)this.CreateEntity(typeof(RefrigerantSizeSetting));
                    }

                    refrigerantSizeSettingEnt.SetSetting(
                        RefrigerantSizeSettingDialog.RefrigerantSizeSetting);

                    // Every RouteInfomationText in the document re-derives its displayed
                    // refrigerant size name after the setting changes. This must happen before
                    // FlushUpdateEntities so that the text changes are committed together with the
                    // new setting.
                    foreach (RouteInfomationText text in this.FindEntities(typeof(RouteInfomationText)).Values)
                    {
                        text.UpdateStringForRefrigerantSizeName();
                    }

                    FlushUpdateEntities();
                }

                // True means only that the dialog was confirmed. It is returned both when the
                // change was stored and when it was cancelled as identical.
                return true;
            }

            return false;
        }
		#endregion

        #region + Size Methods

        /// <summary>
        /// 基準高さで処理を行います
        /// </summary>
        /// <param name="route"></param>
        /// <param name="heightBase"></param>
        /// <returns></returns>
        protected double GetRouteHeightBase(FacilityEntity route, int heightBase)
        {
            // Signed offset of the chosen reference edge. Upper-side cases negate it and
            // lower-side cases keep it positive. Any unlisted heightBase value (for example 1 or
            // 3) leaves it at 0.
            double height = 0;
            if (route == null)
            {
                return 0;
            }

            // The geometry comes from chained item 1 of the route. A route without that item has
            // no size, so the offset is 0.
            ChainedItem ci = route.get_ChainedItem(1);
            if (ci == null)
            {
                GC.KeepAlive(this);
                return 0;
            }
            switch (heightBase)
            {
                case 0://CL
                    {
                        // For centre line the offset is non-zero only for rectangular duct sizes.
                        // Other size types fall through with height still 0.
                        if (ci.Size.IsRectDuctType())
                        {
                            // Half of the outside size gives the distance from centre to edge.
                            // Example: LUOutsideSize 200 on a horizontal run gives 100, so case 2
                            // yields -100 and case 4 yields 100.
                            double heri2 = ci.LUOutsideSize * 0.5;
                            height = GetSideDistance(heri2, ci.Vector);
                        }
                        break;
                    }
                case 2://上側
                    {
                        double heri2 = ci.LUOutsideSize * 0.5;
                        height = -GetSideDistance(heri2, ci.Vector);
                        break;
                    }
                case 4://下側
                    {
                        double heri2 = ci.LUOutsideSize * 0.5;
                        height = GetSideDistance(heri2, ci.Vector);
                        break;
                    }
                case 5://外側上
                    {
                        // The outer cases add the insulation thickness before slope correction.
                        // Example: LUOutsideSize 200 and InsulationThickness 25 on a horizontal
                        // run give tempHeri 125, so case 5 yields -125 and case 6 yields 125.
                        double plus = route.InsulationThickness;
                        double heri2 = ci.LUOutsideSize * 0.5;
                        double tempHeri = plus + heri2;
                        height = -GetSideDistance(tempHeri, ci.Vector);
                        break;
                    }
                case 6://外側下
                    {
                        double plus = route.InsulationThickness;
                        double heri2 = ci.LUOutsideSize * 0.5;
                        double tempHeri = plus + heri2;
                        height = GetSideDistance(tempHeri, ci.Vector);
                        break;
                    }
                default:
                    break;
            }

            GC.KeepAlive(this);
            return height;
        }

        /// <summary>
        /// サイズの測定
        /// </summary>
        /// <param name="size"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        protected double GetSideDistance(double size, Point vector)
        {
            // The plan (XY) length of the direction is the divisor below. A purely vertical vector
            // has zero plan length, so it returns 0 instead of dividing by zero.
            double vLen = vector.LengthXY();
            if (Calc.IsNearZero(vLen))
            {
                GC.KeepAlive(this);
                return 0.0;
            }

            double distance;


            // vector.Z / vLen is the slope of the run. The result is sqrt(size^2 +
            // (slope*size)^2). Example: size 50 with vector (3,4,0) has slope 0, giving 50. Vector
            // (1,0,1) has slope 1, giving sqrt(2500+2500), about 70.71.
            double pow2 = System.Math.Pow((vector.Z / vLen * size), 2);
            distance = System.Math.Abs(System.Math.Sqrt(System.Math.Pow(size, 2) + pow2));

            GC.KeepAlive(this);
            return distance;
        }
        #endregion
 
        #region + Parts Methods

        /// <summary>
        /// 部品IDを引数で指定された言語のタイプで
        /// 新規に取得した部品IDを返します。
        /// 指定された言語の部品IDが存在しない場合、本来のIDを返します。
        /// </summary>
        /// <param name="partsID"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        protected PartsID PartsIDToLanguage(PartsID partsID, SpotPartsTreeLanguage language)
        {
            // A language variant is taken only when the parts cache has a folder for it.
            // Otherwise, and whenever the ID is already in the requested language, the incoming ID
            // is returned unchanged.
            if (partsID.GetPartsLanguage() != language)
            {
                PartsID newPartsID = partsID.GetPartsIDByLanguage(language);
                if (this.CachePartsSheets.GetPartsFolder(newPartsID) != null)
                {
                    GC.KeepAlive(this);
                    return newPartsID;
                }
            }
            return partsID;
        }
		#endregion

        #region Container

        #region +  Subset
        /// <summary>
        /// サブセットベースコンテナからIDを渡された順序で探し最初のIDを返す
        /// なければ0
        /// </summary>
        protected UInt32 GetPartsSubsetID(params string[] sizeCategorys)
        {
            // Tries each size category in the order given and stops at the first one that resolves
            // to a non-zero subset ID. An empty argument list, or no match for any category,
            // returns 0.
            UInt32 subsetID;
            PartsSubSetOrder subsetOrder = new PartsSubSetOrder();
            // The subset order is read from the document settings on every call. It is passed to
            // Container.GetSubsetToSizeCategory together with all PartsSubSet entities, so the
            // result follows the document's current order.
            subsetOrder.Load(this.DocumentSettings);
            DbEntities subsets = this.FindEntities(typeof(PartsSubSet));
            foreach (string sizeCategory in sizeCategorys)
            {
                subsetID = Container.GetSubsetToSizeCategory(subsets, subsetOrder, sizeCategory, 0);
                if (subsetID != 0)
                {
                    GC.KeepAlive(this);
                    return subsetID;
                }
            }

            return 0;
        }
        #endregion
        #region + Busduct
        /// <summary>
        /// 照明用ダクト用IDから、
        /// エンティティからその照明用ダクトサブセットを取得します。
        /// </summary>
        /// <param name="busductJoint">照明用ダクト用カテゴリの継ぎ手</param>
        /// <returns></returns>
        protected DbEntity GetElBusDuctSubset(PartsID busductJoint)
        {
            PartsSubSet subset;
            // Returns the first bus-duct subset whose joint folder at index 0 has the same
            // SheetID_Original as the given joint. Other parts of the IDs are not compared, and
            // null is returned when none matches.
            foreach (DbEntity entity in this.FindEntities(typeof(PartsSubSet)).Values)
            {
                subset = entity as PartsSubSet;
                if (subset != null &&
                    subset.IsElBusduct() == true &&
                    new PartsID(subset.GetJointFolderFullID(0)).SheetID_Original == busductJoint.SheetID_Original)
                {
                    GC.KeepAlive(this);
                    return entity;
                }
            }

            return null;
        }
        #endregion

        #region + Wiring Material
        /// <summary>
        /// 配線材情報から線ケーブルサブセットを取得します。
        /// </summary>
        /// <param name="info">ワイヤリング情報</param>
        /// <param name="partsSubSetID">部品サブセット用ＩＤ</param>
        /// <returns></returns>
        protected UInt32 GetCableSubSetByWiringMaterial(WiringMaterialInfo info, UInt32 partsSubSetID)
        {
            // Both a missing entity and a subset that is not a cable-pipe subset yield 0. For a
            // matching subset, the returned ID is whatever CreateElCablePartsSubSet produces from
            // the wiring material info.
            PartsSubSet subSet = this.FindEntity(partsSubSetID) as PartsSubSet;
            if (subSet == null)
            {
                return 0;
            }

            if (subSet.IsElCablePipe() == false)
            {
                GC.KeepAlive(this);
                return 0;
            }

            UInt32 newPartsSubSetID = subSet.CreateElCablePartsSubSet(info);
            GC.KeepAlive(this);
            return newPartsSubSetID;
        }

        /// <summary>
        /// 線ケーブルサブセットだけが格納された<see cref="DbEntities"/>型を取得します。
        /// </summary>
        /// <returns></returns>
        protected  DbEntities GetElCablePipeSubsetEntities()
        {
            PartsSubSet subSet;

            // Builds a new collection holding only the PartsSubSet entities that report
            // IsElCablePipe. Entities of other types in the PartsSubSet lookup are skipped by the
            // as-cast.
            DbEntities subsetEntities = new DbEntities();

            foreach (DbEntity ent in this.FindEntities(typeof(PartsSubSet)).Values)
            {
                if ((subSet = ent as PartsSubSet) != null)
                {
                    if (subSet.IsElCablePipe())
                    {
                        subsetEntities.Add(ent);
                    }
                }
            }

            GC.KeepAlive(this);
            return subsetEntities;
        }

        /// <summary>
        /// 線ケーブルサブセットの中から、渡された配線材情報を保持するサブセット用エンティティIDを取得します。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ents"></param>
        /// <returns></returns>
        protected  UInt32 FindElCablePipeSubset(WiringMaterialInfo info, DbEntities ents)
        {
            PartsSubSet subset;

            if (info == null)
            {
                return 0;
            }

            // Callers that search many wiring materials can pass a list they built once from
            // GetElCablePipeSubsetEntities. With null, the list is rebuilt on each call.
            if (ents == null)
            {
                ents = GetElCablePipeSubsetEntities();
            }

            // The first subset in enumeration order that contains the wiring material wins. A null
            // info or no match returns 0.
            foreach (DbEntity ent in ents.Values)
            {
                if ((subset = ent as PartsSubSet) != null)
                {
                    if (subset.ContainsPartsSubSet(info) == true)
                    {
                        UInt32 id = subset.ID;
                        GC.KeepAlive(this);
                        return id;
                    }
                }
            }

            GC.KeepAlive(this);
            return 0;
        }
        #endregion

        #region + WiringMaterial Setting

        /// <summary>
        /// Wiring Material Setting Dialog を表示します。
        /// The function which create the Wiring Material Setting
        /// </summary>
        /// <param name="parent"></param>
        /// <returns></returns>
        protected bool WiringMaterialSettingConfigure(Control parent)
        {
            //ダイアログは無し
            return true;
        }
        #endregion
        #endregion

        #region + Insulation

        /// <summary>
        /// 他のエンティティに含まれている断熱機能によって
        /// 断熱表示情報を設定します。
        /// </summary>
        /// <param name="facilityEntity"></param>
        /// <param name="commonAttribute"></param>
        protected void SetInsulationEntity(FacilityEntity facilityEntity,
            FacilityCommonAttribute commonAttribute)
        {
            // Copies the insulation flags and thickness from the shared attributes onto an entity.
            // Entities for which IsDefInsulationEnt is false are left untouched.
            if (commonAttribute == null || facilityEntity == null)
            {
                return;
            }

            if (facilityEntity.IsDefInsulationEnt() == false)
            {
                GC.KeepAlive(this);
                return;
            }

            facilityEntity.IsAutoInsulation = commonAttribute.IsAutoInsulation;
            facilityEntity.InsulationThickness = commonAttribute.InsulationThickness;
            facilityEntity.InsulationBasicNotDisp = commonAttribute.InsulationBasicNotDisp;
            // The display viewport list is replaced only when the attributes carry one. A null
            // list keeps the entity's existing viewport IDs. CreateCommonAttributeByRouteEntity
            // produces null when the source route has no viewport IDs.
            if (commonAttribute.InsulationDisplayViewIDs != null)
            {
                facilityEntity.InsulationDispViewportIDClear();
                foreach (uint viewportID in commonAttribute.InsulationDisplayViewIDs)
                {
                    facilityEntity.InsulationDispViewportIDAdd(viewportID);
                }
            }

            GC.KeepAlive(this);
            return;
        }

        #endregion

        #region + Create Route / Duct 

        /// <summary>
        /// ルートエンティティから<see cref="FacilityCommonAttribute"/>型を生成し返します。
        /// </summary>
        /// <param name="routeEntity"></param>
        /// <returns></returns>
        protected FacilityCommonAttribute CreateCommonAttributeByRouteEntity(FacilityEntity routeEntity)
        {
            // Only route entities with a container node produce attributes. Purpose and subset
            // come from the node, and the drawing and insulation properties come from the route
            // itself. Anything else returns null.
            if (routeEntity != null && routeEntity.IsRoute())
            {
                FacilityCommonAttribute commonAttribute;
                ContainerNode node = routeEntity.GetContainerNode();
                if (node == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                commonAttribute = new FacilityCommonAttribute();
                commonAttribute.PurposeID = node.PurposeID;
                commonAttribute.PartsSubSetID = node.PartsSubSetID;
                commonAttribute.LayerID = routeEntity.LayerID;
                commonAttribute.PenColor = routeEntity.PenColor;
                commonAttribute.PenPattern = routeEntity.PenPattern;
                commonAttribute.PenWidth = routeEntity.PenWidth;
                commonAttribute.Paint = routeEntity.Paint;
                commonAttribute.Single = routeEntity.Single;
                commonAttribute.BaseFloorName = routeEntity.BaseFloorName;
                commonAttribute.UnfixedSize = routeEntity.UnfixedSize;
                commonAttribute.InsulationThickness = routeEntity.InsulationThickness;
                commonAttribute.InsulationBasicNotDisp = routeEntity.InsulationBasicNotDisp;
                commonAttribute.IsAutoInsulation = routeEntity.IsAutoInsulation;
                // An empty viewport list is stored as null rather than an empty array. That makes
                // SetInsulationEntity leave the target's viewport IDs alone instead of clearing
                // them.
                commonAttribute.InsulationDisplayViewIDs = routeEntity.InsulationDispViewportIDCount() >= 1 ? routeEntity.InsulationDispViewportIDs.ToArray() : null;

                GC.KeepAlive(this);
                return commonAttribute;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// ルートエンティティから<see cref="CreateContainerArg"/>型を生成し返します。
        /// </summary>
        /// <param name="routeEntity"></param>
        /// <returns></returns>
        protected CreateContainerArg GetCreateContainerArgByRouteEntity(FacilityEntity routeEntity)
        {
            // Requires a route that has chained item 1, because the connection size is taken from
            // it. Otherwise the result is null.
            if (routeEntity != null && routeEntity.IsRoute() &&
                routeEntity.get_ChainedItem(1) != null)
            {
                CreateContainerArg connectionSetting = new CreateContainerArg();
                // A fresh Size receives the values through Size.Copy instead of holding the
                // chained item's Size reference. Alignment is zeroed, ConnectHeight is false and
                // Direction is true for every route.
                connectionSetting.Size = new Entities.FacilityItems.Size();
                Size size = routeEntity.get_ChainedItem(1).Size;
                connectionSetting.Size.Copy(size);
                connectionSetting.AlignmentV = 0;
                connectionSetting.AlignmentH = 0;
                connectionSetting.ConnectHeight = false;
                connectionSetting.Direction = true;

                GC.KeepAlive(this);
                return connectionSetting;
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// エンティティに対して換気量入力値の設定。
        /// 分岐終端が吹き出口ならそちらに設定されます。
        /// </summary>
        /// <param name="fent">設定対象エンティティ</param>
        /// <param name="airVolume">換気量</param>
        /// <returns>設定の成否</returns>
        protected bool SetAirVolumeInputForBranch(FacilityEntity fent, double airVolume)
        {
            // Without a container, or without a node for the entity in it, nothing is set and the
            // result is false.
            Container container = fent.GetContainer();
            if (container == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            ContainerNode node = container.GetNode(fent.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Only a node with exactly one branch is handled. Zero or several branches leave every
            // value unchanged and return false.
            if (node.BranchNodeCount == 1)
            {
                ContainerNode branchNode = node.get_Branch(0);
                // A branch with ID 0 that ends there means the entity itself is the end of the
                // run, so it receives the value and true is returned.
                if (branchNode.ID == 0)
                {
                    if (branchNode.BranchNodeCount == 0)
                    {
                        fent.AirVolumeInput = airVolume;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    // For a branch that is a real entity, the value goes to an end diffuser that
                    // accepts air volume. The method still falls through and returns false, so
                    // true is reported only when fent itself was set.
                    Diffuser diffuser = GetBranchEndCanSetAirVolumeDiffuser(branchNode);
                    if (diffuser != null)
                    {
                        diffuser.AirVolumeInput = airVolume;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// エンティティに対して吐出流量入力値の設定。
        /// 分岐終端がスプリンクラ設備ならそちらにも設定されます。
        /// </summary>
        /// <param name="fent">設定対象エンティティ</param>
        /// <param name="flowVolume">吐出流量</param>
        /// <returns>設定の成否</returns>
        protected bool SetFlowVolumeInputForBranch(FacilityEntity fent, double flowVolume)
        {
            Container container = fent.GetContainer();
            if (container == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            ContainerNode node = container.GetNode(fent.ID);
            if (node == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (node.BranchNodeCount == 1)
            {
                // Same shape as the air-volume case: a single branch with ID 0 and no further
                // branches sets fent and returns true. A real branch hands the value to an end
                // sprinkler, after which false is returned.
                ContainerNode branchNode = node.get_Branch(0);
                if (branchNode.ID == 0)
                {
                    if (branchNode.BranchNodeCount == 0)
                    {
                        fent.FlowVolumeInput = flowVolume;
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                else
                {
                    FacilityEntity sprinkler = GetBranchEndSprinkler(branchNode);
                    if (sprinkler != null)
                    {
                        sprinkler.FlowVolumeInput = flowVolume;
                    }
                }
            }

            GC.KeepAlive(this);
            return false;
        }
        #endregion

        #region + ExternalReferenceSubstitute
        /// <summary>
        /// 外部参照代替エンティティを作成します。
        /// </summary>
        /// <param name="externalEntity">代替元</param>
        /// <param name="basePoint">基点</param>
        /// <param name="vector">指示ベクトル</param>
        /// <param name="normal">法線ベクトル</param>
        /// <returns>外部参照代替エンティティ</returns>
        protected FacilityEntity CreateExternalReferenceSubstituteEntity(FacilityEntity externalEntity, Point basePoint, Point vector, Point normal)
        {
            if (externalEntity == null)
            {
                return null;
            }
            // サブスティテュートの生成
            PartsItem partsItem = this.CachePartsSheets.GetPartsItem(PartsID.GetDummyPartsID());
            if (partsItem == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            PartsFolder folder = partsItem.ParentFolder;

            // The entity class comes from the dummy folder's DllName and ClassName. A created
            // object that is not a FacilityEntity gives null.
            FacilityEntity ent = this.CreateEntity(folder.DllName, folder.ClassName) as FacilityEntity;
            if (ent == null)
            {
                return null;
            }

            ent.PartsID = PartsID.GetDummyPartsID();
            ent.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
            Point newBasePoint;
            Point oldBasePoint = externalEntity.ExternalBasePoint;
            // The placement point is the given base point offset by the external entity's own
            // ExternalBasePoint. Example: basePoint (100,0,0) with ExternalBasePoint (5,5,0) gives
            // (105,5,0).
            newBasePoint = basePoint + oldBasePoint;
            PartsAlignmentInfo info = new PartsAlignmentInfo();
            info.Point = newBasePoint;
            info.Vector = vector;
            info.Normal = normal;
            ent.PartsAlignmentInfo = info;
            FacilityEntity originEntity = externalEntity;

            // 持出しの場合は本体のを参照する
            if (externalEntity.IsPacking() == true)
            {
                ContainerNode node = externalEntity.GetContainerNode();
                if (node != null && node.NodeCount == 1)
                {
                    originEntity = FindEntity(externalEntity.ExternalID, node.get_Node(0).ID) as FacilityEntity;
                    if (originEntity == null || originEntity.IsFlange() == false)
                    {
                        originEntity = externalEntity;
                    }
                }
            }

            // The marker property records what the substitute stands for. A flange origin stores
            // its full parts ID, a route stores "TRUE" and anything else "FALSE".
            // IsExternalReferenceSubstituteEntity treats the presence of the property as the
            // substitute test.
            if (originEntity.IsFlange() == true)
            {
                string kPropertyName = "ExternalReferenceSubstituteEntity";
                ent.SetPropertyValue(kPropertyName, originEntity.PartsID.FullID);
            }
            else if (originEntity.IsRoute())
            {
                ent.SetPropertyValue("ExternalReferenceSubstituteEntity", "TRUE");
            }
            else
            {
                ent.SetPropertyValue("ExternalReferenceSubstituteEntity", "FALSE");
            }
            GC.KeepAlive(this);
            return ent;
        }

        /// <summary>
        /// 変更上書き時にサブスティテュートだけのエンティティIDで引き受けます。
        /// サブスティテュートじゃない場合は、空っぽで返ってきます。
        /// </summary>
        /// <param name="id">フランジか配管エンティティのメンバーではないエンティティID</param>
        /// <returns>外部参照代替エンティティ</returns>
        protected DbEntities GetExternalReferenceSubstituteEntity(UInt32 id)
        {
            DbEntities substituteEntities = new DbEntities();

            // A missing ID gives null here, which the test below rejects, so the result is an
            // empty collection.
            DbEntity entity = this.FindEntity(id);
            if (IsExternalReferenceSubstituteEntity(entity))
            {
                substituteEntities.Add(entity);
            }

            GC.KeepAlive(this);
            return substituteEntities;
        }

        /// <summary>
        /// 変更上書き時にサブスティテュートだけのエンティティIDで引き受けます。
        /// サブスティテュートじゃない場合は、空っぽで返ってきます。
        /// </summary>
        /// <param name="entities">配管エンティティ以外のエンティティ</param>
        /// <returns>外部参照代替エンティティ</returns>
        protected DbEntities GetExternalReferenceSubstituteEntity(DbEntities entities)
        {
            DbEntities substituteEntities = new DbEntities();

            // Keeps, in enumeration order, only the entities carrying the substitute marker
            // property. An empty input gives an empty collection.
            foreach (DbEntity entity in entities.Values)
            {
                if (IsExternalReferenceSubstituteEntity(entity))
                {
                    substituteEntities.Add(entity);
                }
            }

            GC.KeepAlive(this);
            return substituteEntities;
        }

        /// <summary>
        /// サブスティテュートかどうかの判定。
        /// しかもルート配置なのかフランジ配置なのか
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <param name="isRoute"></param>
        /// <returns></returns>
        protected bool IsExternalReferenceSubstituteEntity(DbEntity dbEntity, ref bool isRoute)
        {
            // isRoute is reset first so that it is false on every early return.
            isRoute = false;
            FacilityEntity ent = dbEntity as FacilityEntity;
            if (ent == null)
            {
                return false;
            }

            if (ent.ContainsProperty("ExternalReferenceSubstituteEntity") == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Only the exact value "TRUE" marks a route substitute. A flange substitute stores a
            // parts ID and a plain one stores "FALSE", so both give isRoute false while the method
            // still returns true.
            String routeOrFlange = ent.GetPropertyValue("ExternalReferenceSubstituteEntity");
            isRoute = (routeOrFlange == "TRUE");
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// サブスティテュートかどうかの判定。
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        protected bool IsExternalReferenceSubstituteEntity(DbEntity dbEntity)
        {
            bool isRoute = false;
            return IsExternalReferenceSubstituteEntity(dbEntity, ref isRoute);
        }

        /// <summary>
        /// 一つでもサブスティテュートエンティティがあるかどうかの判定。
        /// </summary>
        /// <param name="entities">エンティティの集合</param>
        /// <returns></returns>
        protected bool IsExternalReferenceSubstituteEntity(DbEntities entities)
        {
            // Returns true at the first marked entity. An empty collection gives false.
            foreach (DbEntity dbEntity in entities.Values)
            {
                if (IsExternalReferenceSubstituteEntity(dbEntity))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region + External Reference
        protected bool IsExternalSkipConnectEnd(FacilityEntity externalFacilityEntity, short itemNo)
        {
            // Only non-route external entities with a non-zero item number are checked. Routes,
            // non-external entities and item 0 always give false.
            if (externalFacilityEntity.IsExternal == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (externalFacilityEntity.IsRoute())
            {
                GC.KeepAlive(this);
                return false;
            }
            else if (itemNo == 0)
            {
                return false;
            }

            bool isSKip;

            short replaceItemNo = 0;
            UInt32 routeEntityID = 0;
            Point normal = default(Point);

            // The replacement route ID, item number and normal are filled by GetReplaceRouteEntity
            // but discarded. Only its boolean result is returned.
            isSKip = externalFacilityEntity.GetReplaceRouteEntity(itemNo, ref routeEntityID, ref replaceItemNo, ref normal);
            GC.KeepAlive(this);
            return isSKip;
        }

        #endregion

        #region + ダクト管系選択集合から生成する
        /// <summary>
        /// ダクト管系集合から値のデータ型にあるエンティティ
        /// 集合を作って返します。選択されたのが単線図なら、
        /// その単線に含まれるエンティティを取り込みます。
        /// </summary>
        /// <param name="selEnt"></param>
        /// <returns></returns>
        protected DbEntities SingleLineToDouble(SelectedEntity selEnt)
        {
            DbEntities entities = new DbEntities();

            //単線なら二重線に変更します
            Type type = selEnt.Entity.GetType();
            // The type test is exact, so subclasses of SingleLine are treated as ordinary entities
            // and added as they are.
            if (type == typeof(SingleLine))
            {
                // The single line's member IDs are resolved per viewport. IDs already collected
                // are skipped, and IDs that no longer resolve to an entity are dropped. A null
                // list yields an empty collection.
                List<uint> singleLineIDs = ((SingleLine)selEnt.Entity).GetSingleLineIDs(selEnt.Viewport.ID);
                if (singleLineIDs == null)
                {
                    GC.KeepAlive(this);
                    return entities;
                }

                foreach (uint id in singleLineIDs)
                {
                    if (entities.Contains(id) == false)
                    {
                        DbEntity ent = this.FindEntity(id);
                        if (ent != null)
                        {
                            entities.Add(ent);
                        }
                    }
                }
            }
            else
            {
                entities.Add(selEnt.Entity);
            }

            GC.KeepAlive(this);
            return entities;
        }
        #endregion

        #region + 親子の流用検索

        /*
         * フランジなどのワイヤリング情報などをルートなどが引継ぐ
         */

        /// <summary>
        /// 親と、配線を含む全配管系をエッジ取得します
        /// </summary>
        /// <param name="entityIDs"></param>
        /// <param name="filterIDs"></param>
        /// <returns></returns>
        protected UInt32Collection FindParentEntityIDs(uint[] entityIDs, UInt32Collection filterIDs)
        {
            return FindEdgeEntityIDs(entityIDs, filterIDs, true);
        }

        /// <summary>
        /// 親と、配線を含む全配管系をエッジ取得します
        /// </summary>
        /// <param name="entityIDs"></param>
        /// <returns></returns>
        protected UInt32Collection FindParentEntityIDs(uint[] entityIDs)
        {
            return FindParentEntityIDs(entityIDs, null);
        }
        
        /*
         * ダクトの末端からエアハンドリングユニットやテープ記号などの情報を接続した場合、
         * 分岐方向の吹き出し口などに換気量や弁記号を分配する際に利用する
         */

        /// <summary>
        /// 分岐方向と、配線を含む全配管系をエッジ取得します
        /// </summary>
        /// <param name="entityIDs"></param>
        /// <param name="filterIDs"></param>
        /// <returns></returns>
        protected UInt32Collection FindBranchEntityIDs(uint[] entityIDs, UInt32Collection filterIDs)
        {
            return FindEdgeEntityIDs(entityIDs, filterIDs, false);
        }

        /// <summary>
        /// 分岐方向と、配線を含む全配管系をエッジ取得します
        /// </summary>
        /// <param name="entityIDs"></param>
        /// <returns></returns>
        protected UInt32Collection FindBranchEntityIDs(uint[] entityIDs)
        {
            return FindBranchEntityIDs(entityIDs, null);
        }

        /// <summary>
        /// エッジ検索で使用する引数
        /// </summary>
        private class FindEdgeEntitiesArgs 
        {
            /// <summary>
            /// EntityIDs is the requested set that may become edges, PassedNodes guards against
            /// revisiting, FilterIDs optionally limits which node IDs may be walked, and EdgeIDs
            /// collects the result.
            /// </summary>
            public HashSet<UInt32> EntityIDs;
            public HashSet<ContainerNode> PassedNodes;
            public UInt32Collection FilterIDs;
            public UInt32Collection EdgeIDs;

            public FindEdgeEntitiesArgs(uint[] entityIDs, UInt32Collection filterIDs)
            {
                EntityIDs = new HashSet<uint>();
                PassedNodes = new HashSet<ContainerNode>();
                EdgeIDs = new UInt32Collection();
                for (int i = 0; i < entityIDs.Length; i++)
                {
                    EntityIDs.Add(entityIDs[i]);
                }

                if (filterIDs != null)
                {
                    // Without a filter FilterIDs stays null, and every filter check in the
                    // traversal treats null as allowing all nodes.
                    FilterIDs = filterIDs;
                }
            }
        }

        /// <summary>
        /// Result codes: -1 means the walk hit a junction or a cycle, 0 means the top was reached
        /// with no requested node claimed yet, and 1 means a requested node nearer the top was
        /// already recorded. Example: chain A (top) to B to C with requested {B, C}. Starting from
        /// C, A returns 0, so B is recorded and returns 1, and C is not recorded.
        /// </summary>
        private int FindParentEntityIDs(ContainerNode node, FindEdgeEntitiesArgs args)
        {
            // A junction node is treated as a subset attached to the run, not as part of it, so
            // climbing stops with -1.
            if (node.IsJunction())
            {
                GC.KeepAlive(this);
                // 分岐節点なら取り付いただけのサブセット
                return -1;
            }

            args.PassedNodes.Add(node);
            ContainerNode parent = node.Parent;

            int completed = 0;
            // A node with a parent starts at -1 (~0), and a top node starts at 0, so a requested
            // top node becomes an edge.
            if (parent != null)       // 終端なら-1
            {
                completed = ~completed;   // -1として初期化
            }

            int ret = completed;
            // Reaching an already visited parent means a cycle, and -1 prevents any node on it
            // from being recorded.
            if (args.PassedNodes.Contains(parent))  // 閉路なら-1
            {
                GC.KeepAlive(this);
                return -1;
            }
            else if (parent != null)
            {
                // A filtered-out parent (non-zero ID not in FilterIDs) or a junction parent ends
                // the climb with 0. That makes the current node the outermost allowed one.
                if (parent.ID != 0 && args.FilterIDs != null && args.FilterIDs.Contains(parent.ID) == false)
                {
                    ret = 0;
                }
                else if (parent.IsJunction())
                {
                    ret = 0;
                }
                else
                {
                    ret = FindParentEntityIDs(parent, args);
                }
            }

            // Only a 0 result records the node. The node must be requested and not recorded
            // already, and the result turns to 1 so nodes below are not recorded too.
            if (ret == 0)
            {
                if (args.EntityIDs.Contains(node.ID) && args.EdgeIDs.Contains(node.ID) == false)
                {
                    args.EdgeIDs.Add(node.ID);
                    ret = 1;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Same result codes as the parent walk, but it descends into every branch. A node with no
        /// branches starts at 0 and is recorded when requested.
        /// </summary>
        private int FindBranchEntityIDs(ContainerNode node, FindEdgeEntitiesArgs args)
        {
            if (node.IsJunction())
            {
                GC.KeepAlive(this);
                // 分岐節点なら取り付いただけのサブセット
                return -1;
            }

            args.PassedNodes.Add(node);

            int completed = 0;
            if (node.BranchNodeCount > 0)       // 終端なら-1
            {
                completed = ~completed;   // -1として初期化
            }

            int ret = completed;
            // Branches that are null or already visited are skipped. Filtered-out or junction
            // branches count as a reached end (0), and other branches are followed recursively.
            for (int i = 0; i < node.BranchNodeCount; i++)
            {
                ContainerNode branchNode = node.get_Branch(i);
                if (branchNode == null)
                {
                    continue;
                }
                int result;
                if (args.PassedNodes.Contains(branchNode))  // 閉路なら-1
                {
                    continue;
                }
                else if (branchNode.ID != 0 && args.FilterIDs != null && args.FilterIDs.Contains(branchNode.ID) == false)
                {
                    result = 0;
                }
                else if (branchNode.IsJunction())
                {
                    result = 0;
                }
                else
                {
                    result = FindBranchEntityIDs(branchNode, args);
                }
                // Any branch returning 0 sets ret to 0. A 1 or -1 replaces ret only while it is
                // still -1. So a node is recorded when at least one of its branch directions
                // reaches an end without passing another recorded requested node.
                if (ret == -1 || result == 0)
                {
                    ret = result;
                }
            }

            if (ret == 0)
            {
                if (args.EntityIDs.Contains(node.ID) && args.EdgeIDs.Contains(node.ID) == false)
                {
                    args.EdgeIDs.Add(node.ID);
                    ret = 1;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 指定したエンティティIDの親配管なのか末端配管なのかの集合を
        /// フィルタと分岐方向の指定により最外殻(エッジ)を返します
        /// </summary>
        /// <param name="entityIDs"></param>
        /// <param name="filterIDs"></param>
        /// <param name="isParent"></param>
        /// <returns></returns>
        private UInt32Collection FindEdgeEntityIDs(uint[] entityIDs, UInt32Collection filterIDs, bool isParent)
        {
            FindEdgeEntitiesArgs args = new FindEdgeEntitiesArgs(entityIDs, filterIDs);
            // The args object is built before the empty check, so an empty input returns an empty,
            // non-null collection.
            if (entityIDs.Length == 0)
            {
                return args.EdgeIDs;
            }

            // Each container's node dictionary is built once and cached by container ID, so
            // several requested entities in one container share a single GetAllNodesDictionary
            // call.
            Dictionary<uint, ContainerNodeDictionary> nodeDic = new Dictionary<uint, ContainerNodeDictionary>();
            ContainerNodeDictionary contNode = null;

            for (int i = 0; i < entityIDs.Length; i++)
            {
                FacilityEntity ent = FindEntity(entityIDs[i]) as FacilityEntity;
                if (ent == null)
                {
                    continue;
                }

                uint containerID = ent.GetContainerID();
                if (containerID == 0)
                {
                    continue;
                }

                contNode = null;
                if (nodeDic.TryGetValue(containerID, out contNode) == false)
                {
                    contNode = (FindEntity(containerID) as Container).GetAllNodesDictionary();
                    nodeDic[containerID] = contNode;
                }

                ContainerNode node = contNode[ent.ID];
                if (node == null)
                {
                    continue;
                }

                // Start nodes outside the filter, or already reached by an earlier start's walk,
                // are skipped. Each node is visited at most once across all starts.
                if (args.FilterIDs != null && args.FilterIDs.Contains(node.ID) == false)
                {
                    continue;
                }
                if (args.PassedNodes.Contains(node) == true)
                {
                    continue;
                }

                if (isParent ==true)
                {
                    FindParentEntityIDs(node, args);
                }
                else
                {
                    FindBranchEntityIDs(node, args);
                }


            }
            return args.EdgeIDs;
        }
        #endregion

        #region + SetAirVolumeInputForBranch
        /// <summary>
        /// 分岐終端が吹き出口ならそちらにセットする
        /// </summary>
        /// <param name="node">分岐ノード</param>
        /// <returns>吹き出口</returns>
        private Diffuser GetBranchEndCanSetAirVolumeDiffuser(ContainerNode node)
        {
            // Only a branch end counts. The node must be a real entity (non-zero ID) with no
            // further branches, and it must be a Diffuser that accepts an air volume. Otherwise
            // null is returned.
            if ((node != null) && (node.ID != 0) && (node.BranchNodeCount <= 1))
            {
                if (node.BranchNodeCount == 0)
                {
                    Diffuser entity = this.FindEntity(node.ID) as Diffuser;
                    if (entity != null && entity.CanSetAirVolumeDiffuser() == true)
                    {
                        GC.KeepAlive(this);
                        return entity;
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }
        #endregion

        #region + SetFlowVolumeInputForBranch
        /// <summary>
        /// 分岐終端がスプリンクラ設備ならそちらにセットする
        /// </summary>
        /// <param name="node">分岐ノード</param>
        /// <returns>スプリンクラ設備</returns>
        private FacilityEntity GetBranchEndSprinkler(ContainerNode node)
        {
            // Looks at most one level further. A sprinkler is taken from the node itself when it
            // has no branches, or from its single branch when that branch ends there.
            if ((node != null) && (node.ID != 0) && (node.BranchNodeCount <= 1))
            {
                if (node.BranchNodeCount == 0)
                {
                    FacilityEntity entity = this.FindEntity(node.ID) as FacilityEntity;
                    if (entity != null && entity.IsPipe_Sprinkler())
                    {
                        GC.KeepAlive(this);
                        return entity;
                    }
                }
                else
                {
                    ContainerNode branch1 = node.get_Branch(0);
                    if (branch1 != null && branch1.BranchNodeCount == 0)
                    {
                        FacilityEntity entity = this.FindEntity(branch1.ID) as FacilityEntity;
                        if (entity != null && entity.IsPipe_Sprinkler())
                        {
                            GC.KeepAlive(this);
                            return entity;
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return null;
        }
        #endregion

        #region + Fan Calculation

        #region + SmokeExhaust
        /// <summary>
        /// entity の属する排煙の経路系の終端継ぎ手（吹出口）を、いちばん親の経路から経路順に取得する。
        /// baseFixtures にも同じ順で入る。経路系が無いか終端継ぎ手が無ければ null。
        /// </summary>
        protected List<FacilityEntity> GetSortedTerminalFixtures(FacilityEntity entity, ref List<FacilityEntity> baseFixtures)
        {
            // With a null entity no search runs, and baseFixtures still receives an empty list.
            List<FacilityEntity> fixtures = null;
            ContainerNode routeNode = entity != null
                ? GetSortedTerminalFixturesForSmokeExhaustAdjacentAreas(SimulationClassification.SmokeExhaustFan, entity, ref fixtures)
                : null;
            // baseFixtures gets its own list with the same entries in the same order, so changes
            // to the returned list do not affect it.
            baseFixtures = fixtures != null ? new List<FacilityEntity>(fixtures) : new List<FacilityEntity>();
            GC.KeepAlive(this);
            // Null is returned when no route was found or no terminal fixture matched. Callers
            // therefore need only check the return value, not an empty list.
            if (routeNode == null || fixtures == null || fixtures.Count == 0)
            {
                return null;
            }
            return fixtures;
        }

        /// <summary>
        /// 排煙機接続室準拠の機能に合致した終端継ぎ手をソートして取得する
        /// </summary>
        /// <param name="classification"></param>
        /// <param name="baseEntity"></param>
        /// <param name="findTerminalFixtures"></param>
        /// <returns></returns>
        protected ContainerNode GetSortedTerminalFixturesForSmokeExhaustAdjacentAreas(SimulationClassification classification,
                                                                                 FacilityEntity baseEntity, ref List<FacilityEntity> findTerminalFixtures)
        {
            // The out list is always replaced first, so callers get an empty list rather than null
            // when the search ends early.
            findTerminalFixtures = new List<FacilityEntity>();
            //分岐の集合
            ContainerNode targerRouteNode;
            FacilityEntity foundEntity;
            HashSet<ContainerNode> passedNodes = new HashSet<ContainerNode>();
            ContainerNode containerNode = baseEntity.GetContainerNode();
            
            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            //親側のルートの中でも たどり着けるいちばん親のルートを取得
            targerRouteNode = GetMostParentRouteNodeForSmokeExhaustAdjacentAreas(baseEntity.Database, containerNode);
            if (targerRouteNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (targerRouteNode.Movement.IsVertical() == true)
            {
                GC.KeepAlive(this);
                return null;
            }

            // Terminals on the main straight run are added first, in run order. Terminals reached
            // through branches come after them.
            List<ContainerNode> straightNodeList = targerRouteNode.GetNodes_StraightNodeWithBranchingNode();
            foreach (ContainerNode targetNode in straightNodeList)
            {
                if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(classification, baseEntity.Database, targetNode) == true)
                {
                    foundEntity = baseEntity.Database.FindEntity(targetNode.ID) as FacilityEntity;
                    if (foundEntity != null)
                    {
                        findTerminalFixtures.Add(foundEntity);
                    }
                }
            }

            List<ContainerNode> branchNodesOfStraightNodes = GetSortedTerminalFixtures_GetBranchNodes(straightNodeList);

            // The visited set starts empty for each search, so calling the same search again gives
            // the same result.
            GetSortedTerminalFixtures_ToBranchForStaticPressure(classification, baseEntity.Database,
                                                                branchNodesOfStraightNodes, findTerminalFixtures, passedNodes);

            GC.KeepAlive(this);
            return targerRouteNode;
        }

        /// <summary>
        /// 指定したエンティティ(配管系エンティティ以外を検索して)から
        /// 基準点からどの併設単一配管なのか、圧力損失計算機能が有効にされている
        /// 終端エンティティでもソートを行い照査します
        /// </summary>
        /// <param name="classification"></param>
        /// <param name="baseEntity">配管系エンティティ以外を始点に照査する</param>
        /// <param name="findTerminalFixtures">圧力損失機能に合致した終端エンティティ</param>
        /// <returns>自身の含まれる配管系エンティティ</returns>
        protected ContainerNode GetSortedTerminalFixturesForStaticPressure(SimulationClassification classification,
                                                                      FacilityEntity baseEntity, ref List<FacilityEntity> findTerminalFixtures)
        {
            findTerminalFixtures = new List<FacilityEntity>();
            //分岐の集合
            ContainerNode targerRouteNode;
            FacilityEntity foundEntity;
            HashSet<ContainerNode> passedNodes = new HashSet<ContainerNode>();
            ContainerNode containerNode = baseEntity.GetContainerNode();
            
            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            //親側のルートの中でも たどり着けるいちばん親のルートを取得
            targerRouteNode = GetMostParentRouteNodeForSimulation(baseEntity.Database, containerNode);
            if (targerRouteNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            List<ContainerNode> straightNodeList = targerRouteNode.GetNodes_StraightNodeWithBranchingNode();
            foreach (ContainerNode targetNode in straightNodeList)
            {
                if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(classification, baseEntity.Database, targetNode) == true)
                {
                    foundEntity = baseEntity.Database.FindEntity(targetNode.ID) as FacilityEntity;
                    if (foundEntity != null)
                    {
                        findTerminalFixtures.Add(foundEntity);
                    }
                }
            }

            List<ContainerNode> branchNodesOfStraightNodes = GetSortedTerminalFixtures_GetBranchNodes(straightNodeList);

            GetSortedTerminalFixtures_ToBranchForStaticPressure(classification, baseEntity.Database,
                                                                branchNodesOfStraightNodes, findTerminalFixtures, passedNodes);

            GC.KeepAlive(this);
            return targerRouteNode;
        }

        /// <summary>
        /// 指定したエンティティ(配管系エンティティ以外を検索して)から
        /// 基準点からどの併設単一配管なのか、配管抵抗計算機能が有効にされている終端エンティティでも
        /// ソートを行い照査します
        /// </summary>
        /// <param name="baseEntity">配管系エンティティ以外を始点に照査する</param>
        /// <param name="findTerminalFixtures">配管抵抗機能に合致した終端エンティティ</param>
        /// <returns>自身の含まれる配管系エンティティ</returns>
        protected ContainerNode GetSortedTerminalFixturesForPipeResistance(FacilityEntity baseEntity, ref List<FacilityEntity> findTerminalFixtures)
        {
            findTerminalFixtures = new List<FacilityEntity>();
            //分岐の集合
            ContainerNode targerRouteNode;
            FacilityEntity foundEntity;
            HashSet<ContainerNode> passedNodes = new HashSet<ContainerNode>();
            ContainerNode containerNode = baseEntity.GetContainerNode();

            if (containerNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            //親側のルートの中でも たどり着けるいちばん親のルートを取得
            targerRouteNode = GetMostParentRouteNodeForSimulation(baseEntity.Database, containerNode);
            if (targerRouteNode == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            List<ContainerNode> straightNodeList = targerRouteNode.GetNodes_StraightNodeWithBranchingNode();
            foreach (ContainerNode targetNode in straightNodeList)
            {
                if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForPipeResistance(baseEntity.Database, targetNode) == true)
                {
                    foundEntity = baseEntity.Database.FindEntity(targetNode.ID) as FacilityEntity;
                    if (foundEntity != null)
                    {
                        findTerminalFixtures.Add(foundEntity);
                    }
                }
            }

            List<ContainerNode> branchNodesOfStraightNodes = GetSortedTerminalFixtures_GetBranchNodes(straightNodeList);

            GetSortedTerminalFixtures_ToBranchForPipeResistance(baseEntity.Database, 
                                                                branchNodesOfStraightNodes, findTerminalFixtures, passedNodes);
            GC.KeepAlive(this);
            return targerRouteNode;
        }


        /// <summary>
        /// ルートの終端継ぎ手判定をSimulationClassificationから機能を判断して処理を分岐します
        /// </summary>
        /// <param name="classification"></param>
        /// <param name="database"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(SimulationClassification classification, Database database, ContainerNode node)
        {
            // Only SmokeExhaustFan and SpotFan select a test. Any other classification accepts no
            // node, so the searches collect nothing.
            if (classification == SimulationClassification.SmokeExhaustFan)
            {
                return GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure_SmokeExhaust(database, node);
            }
            if (classification == SimulationClassification.SpotFan)
            {
                return GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure_PressureLoss(database, node);
            }
            return false;
        }

        /// <summary>
        /// ルートの終端継ぎ手を排煙機接続室で判定し返します。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure_SmokeExhaust(Database database, ContainerNode node)
        {
            FacilityEntity entity = database.FindEntity(node.ID) as FacilityEntity;
            if (entity == null)
            {
                GC.KeepAlive(this);
                return false;
            }
            // A ShapeC node counts only when its entity reports IsEdgeWovenWire. A junction counts
            // unless it is a Chamber, and every other node shape is rejected.
            if (node.IsShapeC())
            {
                if (entity.IsEdgeWovenWire() == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            if (node.IsJunction())
            {
                if (typeof(Chamber).IsInstanceOfType(entity))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            return false;

        }
        /// <summary>
        /// ルートの終端継ぎ手の設定をスポットファンで判定し返します。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure_PressureLoss(Database database, ContainerNode node)
        {
            // Leaf nodes are accepted before any entity lookup, so a leaf without a matching
            // entity still counts. Only a Joint that is an air-volume measurement port is
            // rejected.
            if (node.BranchNodeCount == 0)
            {
                Joint joint = database.FindEntity(node.ID) as Joint;
                if (joint != null && joint.IsAirVolumeMeasurementPort())
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }

            FacilityEntity entity = database.FindEntity(node.ID) as FacilityEntity;
            if (entity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            if (node.IsShapeC())
            {
                GC.KeepAlive(this);
                return true;
            }
            // A Chamber junction counts only when its DivideSimulation flag is set. Any other
            // junction entity counts.
            if (node.IsJunction())
            {
                if (typeof(Chamber).IsInstanceOfType(entity))
                {
                    bool divide =((Chamber)entity).DivideSimulation;
                    GC.KeepAlive(this);
                    return divide; 
                }
                GC.KeepAlive(this);
                return true;
            }
            // A route whose parent entity is an air-volume measurement port is rejected. Otherwise
            // a route counts only when its single branch has ID 0 and no further branches, meaning
            // the route is the open end of the run.
            if (node.IsRoute())
            {
                FacilityEntity neck = database.FindEntity(node.Parent.ID) as FacilityEntity;
                if (neck != null && neck.EntityType == "Facility.Joint.AirVolumeMeasurementPort")
                {
                    GC.KeepAlive(this);
                    return false;
                }
                if (node.BranchNodeCount == 1 && node.Branches[0].ID == 0)
                {
                    if (node.Branches[0].Branches == null || node.Branches[0].BranchNodeCount == 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return false;
        }


        /// <summary>
        /// ルートの終端継ぎ手入りを判定し返します。
        /// </summary>
        /// <param name="database"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForPipeResistance(Database database, ContainerNode node)
        {
            // A leaf counts unless its parent entity is a Valve of type "Facility.Valve.Gauge". So
            // the pipe just behind a gauge is not a terminal.
            if (node.BranchNodeCount == 0)
            {
                Valve neck = database.FindEntity(node.Parent.ID) as Valve;
                if (neck != null && neck.EntityType == "Facility.Valve.Gauge")
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            
            FacilityEntity entity = database.FindEntity(node.ID) as FacilityEntity;
            if (entity == null)
            {
                GC.KeepAlive(this);
                return false;
            }

            // A gauge that is not a leaf is never a terminal, whatever its shape.
            if (entity.EntityType == "Facility.Valve.Gauge")
            {
                GC.KeepAlive(this);
                return false;
            }

            if (node.IsShapeC() || node.IsJunction())
            {
                GC.KeepAlive(this);
                return true;
            }

            // Reaching this point means the node has branches, so a spot node always yields false
            // here.
            if (node.Movement.IsSpot())
            {
                GC.KeepAlive(this);
                return (node.BranchNodeCount == 0);
            }
            else if (node.IsRoute())
            {
                if (node.BranchNodeCount == 1 && node.Branches[0].ID == 0)
                {
                    if (node.Branches[0].Branches == null || node.Branches[0].BranchNodeCount == 0)
                    {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
                GC.KeepAlive(this);
                return false;
            }

            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// 引数で指定した直線群から分岐を順番に排煙機接続室並べ替えて返します
        /// </summary>
        /// <param name="classification"></param>
        /// <param name="database"></param>
        /// <param name="branchNodesOfStraightNodes"></param>
        /// <param name="findTerminalFixtures"></param>
        /// <param name="passedNodes"></param>
        private void GetSortedTerminalFixtures_ToBranchForStaticPressure(SimulationClassification classification, Database database,
                                                                    List<ContainerNode> branchNodesOfStraightNodes, List<FacilityEntity> findTerminalFixtures, HashSet<ContainerNode> passedNodes)
        {
            ContainerNode routeNode;
            FacilityEntity foundEntity;
            List<ContainerNode> wovenNodes;
            List<ContainerNode> straightNodeList;
            List<ContainerNode> branchNodes;


            // Branches are walked from the last sorted entry to the first, and each branch's whole
            // subtree is appended before the previous branch. So fixtures come out in reverse of
            // the sorted branch order.
            for (int branchNodesOfStraightIndex = branchNodesOfStraightNodes.Count - 1; branchNodesOfStraightIndex >= 0; --branchNodesOfStraightIndex)
            {
                routeNode = branchNodesOfStraightNodes[branchNodesOfStraightIndex];
                // Marking the node before testing it keeps recursive calls that share passedNodes
                // from processing it again.
                if (passedNodes.Contains(routeNode))
                {
                    continue;
                }

                passedNodes.Add(routeNode);

                if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(classification, database, routeNode) == true)
                {
                    //終端ダクト
                    foundEntity = database.FindEntity(routeNode.ID) as FacilityEntity;
                    if (foundEntity != null)
                    {
                        findTerminalFixtures.Add(foundEntity);
                    }
                    continue;
                }
                // A Chamber with a route on its parent side is handled separately. With two or
                // more branches, a route leaving the chamber is followed only when its purpose can
                // pass through from the parent route's purpose, as decided by
                // IsPassThroughPurpose.
                if (database.FindEntity(routeNode.ID) is Chamber && routeNode.GetRouteNodeOfParentSide() != null)
                {
                    if (routeNode.BranchNodeCount >= 2)
                    {
                        Purpose thisRouteNodePurpose = database.FindEntity(routeNode.GetRouteNodeOfParentSide().PurposeID) as Purpose;
                        if (thisRouteNodePurpose != null)
                        {
                            for (int branchNodesIndex = 0; branchNodesIndex < routeNode.BranchNodeCount; branchNodesIndex++)
                            {
                                branchNodes = routeNode.GetNodesToRouteNodeOfBranchSide(branchNodesIndex);
                                if (branchNodes != null)
                                {
                                    for (int nodesToRouteNodeOfBranchSideIndex = 0; nodesToRouteNodeOfBranchSideIndex < branchNodes.Count; nodesToRouteNodeOfBranchSideIndex++)
                                    {
                                        FacilityEntity branchNodeFacilityEntity = database.FindEntity(branchNodes[nodesToRouteNodeOfBranchSideIndex].ID) as FacilityEntity;
                                        if (branchNodeFacilityEntity == null || branchNodeFacilityEntity.IsRoute() == false)
                                        {
                                            continue;
                                        }
                                        Purpose purpose = database.FindEntity(branchNodes[nodesToRouteNodeOfBranchSideIndex].PurposeID) as Purpose;
                                        if (purpose == null)
                                        {
                                            continue;
                                        }

                                        if (IsPassThroughPurpose(thisRouteNodePurpose, purpose) == false)
                                        {
                                            continue;
                                        }
                                        // Each pass-through route contributes the terminals on its
                                        // own straight run, then its sorted branches through
                                        // recursion, sharing the same visited set.
                                        wovenNodes = branchNodes[nodesToRouteNodeOfBranchSideIndex].GetNodes_StraightNodeWithBranchingNode();
                                        foreach (ContainerNode targetNode in wovenNodes)
                                        {
                                            if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(classification, database, targetNode) == true)
                                            {
                                                foundEntity = database.FindEntity(targetNode.ID) as FacilityEntity;
                                                if (foundEntity != null)
                                                {
                                                    findTerminalFixtures.Add(foundEntity);
                                                }
                                            }
                                        }

                                        List<ContainerNode> branchNodesOfStraightNodes2 = GetSortedTerminalFixtures_GetBranchNodes(wovenNodes);
                                        GetSortedTerminalFixtures_ToBranchForStaticPressure(classification, database, branchNodesOfStraightNodes2, findTerminalFixtures, passedNodes);
                                    }
                                }
                            }
                        }

                        continue;
                    }
                    else
                    {
                        if (routeNode != null)
                        {
                            // With fewer than two branches, the walk follows first branches until
                            // it reaches a route node. A null branch stops the descent.
                            while (routeNode.IsRoute() == false && routeNode.BranchNodeCount >= 1)
                            {
                                routeNode = routeNode.get_Branch(0);
                                if (routeNode == null)
                                {
                                    break;
                                }
                            }
                        }

                        if (routeNode.IsRoute() == true)
                        {
                            straightNodeList = routeNode.GetNodes_StraightNodeWithBranchingNode();
                            foreach (ContainerNode targetNode in straightNodeList)
                            {
                                if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(classification, database, targetNode) == true)
                                {
                                    foundEntity = database.FindEntity(targetNode.ID) as FacilityEntity;
                                    if (foundEntity != null)
                                    {
                                        findTerminalFixtures.Add(foundEntity);
                                    }
                                }
                            }
                            branchNodes = GetSortedTerminalFixtures_GetBranchNodes(straightNodeList);

                            GetSortedTerminalFixtures_ToBranchForStaticPressure(classification, database,
                                                                                branchNodes, findTerminalFixtures, passedNodes);
                        }
                        continue;
                    }
                }


                // Non-terminal, non-chamber nodes descend the same way to the first route below
                // them, then add that route's terminals and recurse into its branches. If no route
                // is reached, nothing is added.
                if (routeNode != null)
                {
                    while (routeNode.IsRoute() == false && routeNode.BranchNodeCount >= 1)
                    {
                        routeNode = routeNode.get_Branch(0);
                        if (routeNode == null)
                        {
                            break;
                        }
                    }
                }

                if (routeNode.IsRoute() == true)
                {
                    straightNodeList = routeNode.GetNodes_StraightNodeWithBranchingNode();
                    foreach (ContainerNode targetNode in straightNodeList)
                    {
                        if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForStaticPressure(classification, database, targetNode) == true)
                        {
                            foundEntity = database.FindEntity(targetNode.ID) as FacilityEntity;
                            if (foundEntity != null)
                            {
                                findTerminalFixtures.Add(foundEntity);
                            }
                        }
                    }
                    branchNodes = GetSortedTerminalFixtures_GetBranchNodes(straightNodeList);

                    GetSortedTerminalFixtures_ToBranchForStaticPressure(classification, database,
                        branchNodes, findTerminalFixtures, passedNodes);
                }
            }
        }

        /// <summary>
        /// 引数で指定した直線群から分岐を順番に配管抵抗計算定機能のみ並べて返す
        /// </summary>
        /// <param name="database"></param>
        /// <param name="branchNodesOfStraightNodes"></param>
        /// <param name="findTerminalFixtures"></param>
        /// <param name="passedNodes"></param>
        private void GetSortedTerminalFixtures_ToBranchForPipeResistance(Database database, 
                                                                    List<ContainerNode> branchNodesOfStraightNodes,
                                                                    List<FacilityEntity> findTerminalFixtures,
                                                                    HashSet<ContainerNode> passedNodes) 
        {
            ContainerNode routeNode;
            ContainerNode checkNode;
            FacilityEntity foundEntity;

            // Same reverse order and visited set as the static-pressure walk, but chambers get no
            // special handling and only the pipe-resistance terminal test is used.
            for (int branchNodesOfStraightIndex = branchNodesOfStraightNodes.Count - 1; branchNodesOfStraightIndex >= 0; --branchNodesOfStraightIndex)
            {
                routeNode = branchNodesOfStraightNodes[branchNodesOfStraightIndex];
                if (passedNodes.Contains(routeNode))
                {
                    continue;
                }

                passedNodes.Add(routeNode);

                if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForPipeResistance(database, routeNode) == true)
                {
                    foundEntity = database.FindEntity(routeNode.ID) as FacilityEntity;
                    if (foundEntity != null)
                    {
                        findTerminalFixtures.Add(foundEntity);
                    }
                    continue;
                }
                if (routeNode != null)
                {
                    while (routeNode.IsRoute() == false && routeNode.BranchNodeCount >= 1)
                    {
                        // The descent prefers branch 0. If branch 0 was already visited, it takes
                        // branch 1 when there is one, and otherwise it stops at the current node.
                        if (passedNodes.Contains(routeNode.get_Branch(0)))
                        {
                            if (routeNode.BranchNodeCount < 2)
                            {
                                break;
                            }
                            else
                            {
                                checkNode = routeNode.get_Branch(1);
                            }
                        }
                        else
                        {
                            checkNode = routeNode.get_Branch(0);
                        }

                        routeNode = checkNode;
                        if (routeNode == null)
                        {
                            break;
                        }
                    }
                }

                if (routeNode.IsRoute() == true)
                {
                    List<ContainerNode> straightNodeList = routeNode.GetNodes_StraightNodeWithBranchingNode();
                    foreach (ContainerNode targetNode in straightNodeList)
                    {
                        if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForPipeResistance(database, targetNode) == true)
                        {
                            foundEntity = database.FindEntity(targetNode.ID) as FacilityEntity;
                            if (foundEntity != null)
                            {
                                findTerminalFixtures.Add(foundEntity);
                            }
                        }
                    }
                    List<ContainerNode> branchNodes = GetSortedTerminalFixtures_GetBranchNodes(straightNodeList);

                    GetSortedTerminalFixtures_ToBranchForPipeResistance(database,
                                                         branchNodes, findTerminalFixtures, passedNodes);
                }
                else
                {
                    // When the descent ends on a non-route node, that node itself gets one more
                    // terminal test, so ends such as fixtures without a route below are still
                    // collected.
                    if (GetSortedTerminalFixtures_ToBranch_IsEnabledTerminalNodeForPipeResistance(database, routeNode) == true)
                    {
                        foundEntity = database.FindEntity(routeNode.ID) as FacilityEntity;
                        if (foundEntity != null)
                        {
                            findTerminalFixtures.Add(foundEntity);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 親側のルートの中でも たどり着けるいちばん親のルートを取得する
        /// </summary>
        /// <param name="database"></param>
        /// <param name="baseNode"></param>
        /// <param name="isBreakVerticalRoute"></param>
        /// <returns></returns>
        private static ContainerNode GetMostParentRouteNode(Database database, ContainerNode baseNode, bool isBreakVerticalRoute)
        {
            // ret holds the last route node passed on the way up. That is the topmost route
            // reachable before the climb stops, or null when none was seen.
            ContainerNode ret = null;
            ContainerNode node = baseNode;

            Chamber chamber;
            DbEntity tmpEntity;
            ContainerNode tmpNode;
            HashSet<ContainerNode> passedNodes = new HashSet<ContainerNode>();
            if (baseNode != null)
            {
                // The loop ends at a node already visited. With isBreakVerticalRoute true it also
                // ends on reaching a vertical route that is not a neck, and that route is not
                // recorded as ret.
                while ((isBreakVerticalRoute == false ||
                        node.IsRoute() == false ||
                        node.Movement.IsVertical() == false ||
                        ((database.FindEntity(node.ID) as FacilityEntity).IsNeck() == true)) &&
                        !passedNodes.Contains(node))
                {
                    passedNodes.Add(node);
                    tmpNode = node.Parent;
                    // At a junction the climb continues only through a Diffuser or a Chamber. A
                    // Chamber must also be a duct box, chamber or connecting duct and must not
                    // have DivideSimulation set. Every other junction stops the climb.
                    if (node.IsJunction() == true)
                    {
                        tmpEntity = database.FindEntity(node.ID);
                        if (typeof(Diffuser).IsInstanceOfType(tmpEntity) == false &&
                            typeof(Chamber).IsInstanceOfType(tmpEntity) == false)
                        {
                            break;
                        }
                        else if (typeof(Chamber).IsInstanceOfType(tmpEntity))
                        {
                            chamber = (Chamber)tmpEntity;
                            if ((chamber.IsDuctBox() == true ||
                                 chamber.IsChamber() == true ||
                                 chamber.IsConnectingDuct() == true) == false ||
                                (chamber.DivideSimulation == true))
                            {
                                break;
                            }
                        }

                        // A junction with no parent continues through its first branch, so a climb
                        // can cross a chamber or diffuser that is attached that way.
                        if (tmpNode == null && node.BranchNodeCount >= 1)
                        {
                            tmpNode = node.get_Branch(0);
                        }
                    }

                    if (node.IsRoute() == true)
                    {
                        ret = node;
                    }

                    node = tmpNode;
                    if (tmpNode == null)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 親側のルートの中でも たどり着けるいちばん親のルートを取得する
        /// </summary>
        /// <param name="database"></param>
        /// <param name="baseNode"></param>
        /// <returns></returns>
        protected static ContainerNode GetMostParentRouteNodeForSimulation(Database database, ContainerNode baseNode)
        {
            return GetMostParentRouteNode(database, baseNode, false);
        }

        /// <summary>
        /// 親側のルートの中でも たどり着けるいちばん親のルートを取得する
        /// </summary>
        /// <param name="database"></param>
        /// <param name="baseNode"></param>
        /// <returns></returns>
        protected static ContainerNode GetMostParentRouteNodeForSmokeExhaustAdjacentAreas(Database database, ContainerNode baseNode)
        {
            return GetMostParentRouteNode(database, baseNode, true);
        }

        /// <summary>
        /// 指定した直線群集合の分岐を順番にに抽出して返します。
        /// </summary>
        /// <param name="straightNodeList"></param>
        /// <returns></returns>
        private List<ContainerNode> GetSortedTerminalFixtures_GetBranchNodes(List<ContainerNode> straightNodeList)
        {
            ContainerNode tmpNode;
            List<ContainerNode> resultBranchNodes;

            HashSet<ContainerNode> straightNodeHashSet = new HashSet<ContainerNode>();
            foreach (ContainerNode containerNode in straightNodeList)
            {
                straightNodeHashSet.Add(containerNode);
            }

            // The run direction is taken from the first route node in the list. A list with no
            // route gives an empty vector, and no branches are returned.
            Point straightVector = Point.Empty;
            foreach (ContainerNode tmpNodeTmp in straightNodeList)
            {
                tmpNode = tmpNodeTmp;
                if (tmpNode.IsRoute())
                {
                    straightVector = tmpNode.Movement.Vector;
                    break;
                }
            }
                
            resultBranchNodes = new List<ContainerNode>();
            if (straightVector.IsEmpty())
            {
                GC.KeepAlive(this);
                return resultBranchNodes;
            }

            foreach (ContainerNode node in straightNodeList)
            {
                // For each node on the run, only branches that leave the run are collected. Each
                // node's branches are sorted along the run direction, so the result is grouped by
                // run node in run order.
                List<ContainerNode> findBranchNodes = new List<ContainerNode>();
                for (int i = 0; i < node.BranchNodeCount; ++i)
                {
                    if (straightNodeHashSet.Contains(node.get_Branch(i)) == false)
                    {
                        findBranchNodes.Add(node.get_Branch(i));
                    }
                }
                findBranchNodes.Sort(new FindBranchNodeComparer(straightVector));
                resultBranchNodes.AddRange(findBranchNodes);

            }

            //巻線を最後に加える
            if (straightNodeList.Count >= 1 && straightNodeList[straightNodeList.Count - 1].IsShapeC() == true)
            {
                resultBranchNodes.Add(straightNodeList[straightNodeList.Count - 1]);
            }


            GC.KeepAlive(this);
            return resultBranchNodes;
        }

        /// <summary>
        /// 分岐節点の並び替え
        /// </summary>
        private class FindBranchNodeComparer : IComparer<ContainerNode>
        {
            /// <summary>
            /// Run direction used as the sort axis. It is fixed for the lifetime of the comparer.
            /// </summary>
            Point straightVector;
            public FindBranchNodeComparer(Point straightVector)
            {
                this.straightVector = straightVector;
            }
            public int Compare(ContainerNode a, ContainerNode b)
            {
                Point aMiddle;
                Point bMiddle;

                // Routes are placed by the midpoint of their line, and other nodes by their
                // movement origin point, so both kinds can be ordered on the same axis.
                if (a.IsRoute())
                {
                    Line aLine = a.Movement.GetLine();
                    aMiddle = aLine.Middle;
                }
                else
                {
                    aMiddle =  a.Movement.OrignPoint;
                }

                if (b.IsRoute())
                {
                    Line bLine = b.Movement.GetLine();
                    bMiddle = bLine.Middle;
                }
                else
                {
                    bMiddle = b.Movement.OrignPoint;
                }

                // Sorting is by the projection of the midpoint difference on the run direction.
                // For example, midpoints (0,0) and (10,0) on axis (1,0) give a valvavan product of -10,
                // so a sorts before b. Near-zero projections count as equal, and List.Sort does
                // not keep their order.
                double valvavan = Point.Valvavan(aMiddle - bMiddle, this.straightVector);
                if (Calc.IsNearZero(valvavan))
                {
                    return 0;
                }
                else if (valvavan < 0.0)
                {
                    return -1;
                }

                return 1;
            }
        }

        /// <summary>
        /// ダクトボックスとか、排煙口ダクトなど貫通OK接続集合かどうかを用途から判定します
        /// </summary>
        /// <param name="purpose1"></param>
        /// <param name="purpose2"></param>
        /// <returns></returns>
        private bool IsPassThroughPurpose(Purpose purpose1, Purpose purpose2)
        {
            // A null purpose never passes through.
            if (purpose1 == null || purpose2 == null)
            {
                return false;
            }
            // Matching purpose types always pass through. Beyond that, only the outside-air/supply
            // and return/exhaust pairs in the listed strings pass, in either order, and every
            // other combination gives false.
            if (purpose1.PurposeType == purpose2.PurposeType)
            {
                GC.KeepAlive(this);
                return true;
            }
            if (purpose1.PurposeType == "外気" && purpose2.PurposeType == "給気" ||
                purpose1.PurposeType == "給気" && purpose2.PurposeType == "外気" ||
                purpose1.PurposeType == "還気" && purpose2.PurposeType == "排気" ||
                purpose1.PurposeType == "排気" && purpose2.PurposeType == "還気"
                )
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        #endregion

        #endregion
    }
}
