/*
 * Replaces a machine entity already placed for a CEQ item with a new facility entity built from
 * the parts item that a Revit MEP family mapping names. ReplacementMappingMachine resolves the
 * Revit instance and its mapping, then creates the new entity and fills its properties, parametric
 * and connector values, alignment and pen style. It places the entity by matching two bounding
 * infos: one taken from the Revit instance and moved into the old entity's frame, and one for the
 * new entity moved into its own frame. It then reconnects routes before deleting the old entity,
 * and can emit cube entities that show the compared boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Windows.Forms;

using SG = ValleLia.Databases;
using SgEntities = ValleLia.Databases.DbEntities;
using SgCommon = ValleLia.Entities;

using Point = ValleLia.Math.Point;
using Matrix = ValleLia.Math.Matrix;
using Box = ValleLia.Math.Box;
using MoveArg = ValleLia.Entities.MoveArg;
using RotateArg = ValleLia.Entities.RotateArg;

using SpreadsheetGear;
using ValleLia.Commands.RebroLink;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;

using SgCube = ValleLia.Entities.General.Cube;
using SgFacilityItems_ = ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.RebroLink
{
    public partial class RevitImport
    {
        ///<summary>リプレースマッピングMEP機器処理</summary>
        public bool ReplacementMappingMachine(
            ContentsItem contentsItem,
            SgFacilityItems_.CEQItem ceqItem,
            Dictionary<int, TagRevitPartsBoundingInfo> revitPartsBoundingInfoDic,
            Dictionary<string, TagRebroPartsBoundingInfo> rebroPartsBoundingInfoDic,
            SgEntities boundingBoxEntities,
            SgEntities replacedEntities)
        {
            RevitMEPFamilyMapping revitMEPFamilyMapping = null;
            // Only machine items that still carry a placed entity are handled; anything else falls
            // through to the final return false with nothing changed.
            if (ceqItem.IsMachineItem &&
                ceqItem.Machine.Entity != null)
            {
                RevitElement revitMachine = null;
                string ceqNo = ceqItem.CEQNo;
                // The Revit element is found by CEQ number; when this contents item has none for
                // it, the method returns false and the old entity stays in place.
                if (contentsItem.ElementsOfCEQNo.TryGetValue(ceqNo, out revitMachine) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // Only MEP parts instances can be mapped; any other element kind makes the cast
                // yield null and the item is skipped.
                RevitMEPPartsInstance revitMEPPartsInstance = revitMachine as RevitMEPPartsInstance;
                if (revitMEPPartsInstance == null)
                {
                    return false;
                }
                revitMEPFamilyMapping = null;
                // The mapping is filled through the ref argument, so the null assignment just
                // above only matters when the lookup fails.
                if (mepMappings.TryGetFamilyMappingInfo(contentsItem.Contents, revitMEPPartsInstance, ref revitMEPFamilyMapping) == false)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // A mapping with no PartsID names no target part, so there is nothing to build the
                // replacement from.
                if (string.IsNullOrEmpty(revitMEPFamilyMapping.PartsID))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                SG.PartsItem partsItem = ReplacementMappingMachine_GetPartsItem(revitMEPFamilyMapping);
                if (partsItem == null)
                {
                    return false;
                }
                // The parent folder supplies the DLL, class and entity type names used to create
                // the entity, so an item without one cannot be instantiated.
                SG.PartsFolder partsFolder = partsItem.ParentFolder;
                if (partsFolder == null)
                {
                    return false;
                }
                SG.PartsItem designSymbolItem = null;
                // For a DesignSymbol item, the symbol is kept aside and partsItem switches to the
                // part it refers to. If that part is not in the cache, the dummy parts ID is
                // tried, and the method gives up only when both are missing. partsFolder is then
                // re-read, so the entity is created from the referenced part's folder and not the
                // symbol's.
                if (partsFolder.ClassName == "DesignSymbol")
                {
                    designSymbolItem = partsItem;
                    Tools.PartsID designSymbolRefPartsID = new Tools.PartsID(designSymbolItem.GetDesignSymbolRefPartsID());
                    partsItem = partsCache.GetPartsItem(thisDatabase, designSymbolRefPartsID.FullID);
                    if (partsItem == null)
                    {
                        partsItem = partsCache.GetPartsItem(thisDatabase, Tools.PartsID.GetDummyPartsID().FullID);
                        if (partsItem == null)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                    partsFolder = partsItem.ParentFolder;
                }
                //
                SgCommon.Facility.FacilityEntity newFacilityEntity = base.CreateEntity(partsFolder.DllName, partsFolder.ClassName) as SgCommon.Facility.FacilityEntity;
                if (newFacilityEntity == null)
                {
                    return false;
                }
                newFacilityEntity.EntityTypeName = partsFolder.EntityTypeName;
                newFacilityEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
                // The property cache is seeded from the old machine's parts item, so its values
                // carry over before the specific properties below overwrite them.
                newFacilityEntity.SetPropertiesCache(ceqItem.Machine.PartsItem.PropertyDatasReferrer);
                //
                if (typeof(SgCommon.Facility.UserPart).IsInstanceOfType(newFacilityEntity))
                {
                    // For user parts, the ViewMask flags of every part in the item are OR-ed
                    // together and stored as the ViewType string property. An item with no parts
                    // stores the text of None.
                    SG.Part.ViewMaskFlags viewMaskFlags = SG.Part.ViewMaskFlags.None;
                    foreach(SG.Part eachPart in partsItem.Parts.Values)
                    {
                        viewMaskFlags |= eachPart.ViewMask;
                    }
                    {
                        string itemName = "";
                        string itemID = "ViewType";
                        newFacilityEntity.SetPropertyValue(itemID, viewMaskFlags.ToString(), itemName, SG.PartsDataTypes.String);
                    }
                }
                //
                if (designSymbolItem != null)
                {
                    // With a design symbol, the entity records the symbol's ID and revision and
                    // merges the symbol's properties for the referenced part, minus their 名称
                    // entry. It also applies the symbol's parametric parameters, takes its
                    // subscripts (fetched with true), and is set single with an unfixed size.
                    newFacilityEntity.DesignSymbolPartsID = designSymbolItem.FullID;
                    newFacilityEntity.DesignSymbolPartsRevID = designSymbolItem.SheetRevisionID;
                    {
                        SG.PartsDatas refPropertyDatas = designSymbolItem.GetDesignSymbolPartsProperties(partsItem);
                        {
                            refPropertyDatas.Remove("名称");
                            newFacilityEntity.AddPropertiesCache(refPropertyDatas);
                        }
                    }
                    {
                        Tools.SettingsProvider parameters = designSymbolItem.GetDesignSymbolParametricParameters();
                        newFacilityEntity.SetSpotPartsParameters(parameters, true);
                    }
                    foreach (ValleLia.Primitives.Text eachSubscript in designSymbolItem.GetSubscriptPrimitives(true))
                    {
                        newFacilityEntity.AddSymbolSubScript(eachSubscript);
                    }
                    newFacilityEntity.SetSingle(0);
                    newFacilityEntity.UnfixedSize = true;
                }
                else
                {
                    // Without a symbol, subscripts come from the parts item itself, fetched with
                    // false instead of true.
                    foreach (ValleLia.Primitives.Text eachSubscript in partsItem.GetSubscriptPrimitives(false))
                    {
                        newFacilityEntity.AddSymbolSubScript(eachSubscript);
                    }
                }

                // SinglePaperMode is read after the design-symbol branch, so any change
                // SetSingle(0) makes there decides whether the standard scale starts from 1 or 0.
                if (newFacilityEntity.SinglePaperMode == false)
                {
                    newFacilityEntity.InitializeStandardScale(1);
                }
                else
                {
                    newFacilityEntity.InitializeStandardScale(0);
                }

                if (newFacilityEntity.IsMachine())
                {
                    // Parametric values from the Revit instance are skipped only when the
                    // ParametricValueNotRead debug flag is set; connector values are written for
                    // every machine.
                    if (importSettingsDialog.get_DebugFlag("ParametricValueNotRead") == false)
                    {
                        ReplacementMappingMachine_SetParametricValueToMachine(
                            contentsItem, newFacilityEntity,
                            revitMEPPartsInstance,
                            revitMEPFamilyMapping,
                            partsFolder, partsItem);
                    }
                    ReplacementMappingMachine_SetConnectorValueToEntity(
                        contentsItem, newFacilityEntity,
                        revitMEPPartsInstance,
                        revitMEPFamilyMapping,
                        partsFolder, partsItem);
                }
                //
                SgCommon.Facility.UserPart oldEntity = ceqItem.Machine.Entity;
                //
                if (revitMEPFamilyMapping.UseRGF == true)
                {//レゴファイル利用
                    // When the mapping uses an RGF file, the 型番 property is carried over from the
                    // old entity and the 名称 handling in the else branch does not run.
                    string itemID = "型番";
                    newFacilityEntity.SetPropertyValue(itemID, oldEntity.GetPropertyValue(("型番")));
                }
				else
				{
                    // Unless OverwriteFamilyName is set, 名称 is taken from the design symbol's item
                    // name or from the parts item. This replaces whatever name the earlier
                    // property copies left behind.
                    if (importSettingsDialog.OverwriteFamilyName == false)
                    {
                        if (designSymbolItem != null)
                        { //機器記号の場合は機器記号の機器名に入れ替え
                            newFacilityEntity.SetPropertyValue(
                                "名称", designSymbolItem.ItemName);
                        }
                        else
                        {
                            string itemID = "名称";
                            newFacilityEntity.SetPropertyValue(itemID, partsItem.GetPropertyValue(("名称")));
                        }
                    }
				}
                //
                bool isChamber = typeof(SgCommon.Facility.Chamber).IsInstanceOfType(newFacilityEntity);
                // These two flags decide which Revit box is matched for placement, whether the
                // alignment follows the diffuser box, and which debug cubes are drawn.
                bool isDiffuser = typeof(SgCommon.Facility.Diffuser).IsInstanceOfType(newFacilityEntity);
                //
                if (isDiffuser)
                {
                    SgCommon.Facility.Diffuser newDiffuserEntity = (SgCommon.Facility.Diffuser)newFacilityEntity;
                    // Nozzle, panker, bendcap and weather-cover diffusers are handled like
                    // ordinary machines, so isDiffuser is cleared for them.
                    if (newDiffuserEntity.IsNozzle() || newDiffuserEntity.IsPanker() ||
                        newDiffuserEntity.IsBendcap() || newDiffuserEntity.IsWeatherCover())
                    {
                        isDiffuser = false;
                    }
                }
                //
                bool createdDiffuserBox = false;
                {
                    string fieldName = "Parametric.ボックスの有無";
                    // The mapped parameter keyed Parametric.ボックスの有無 is read into
                    // createdDiffuserBox through ref. When it comes back true, a box entity is
                    // built later in place of adding the new entity directly.
                    ReplacementMappingMachine_GetMappingValue(
                        contentsItem, newFacilityEntity, revitMEPPartsInstance,
                        partsFolder, partsItem,
                        revitMEPFamilyMapping.Parameters[fieldName], ref createdDiffuserBox);
                }
                //
                TagRevitPartsBoundingInfo revitPartsBoundingInfo =
                    GetRevitPartsBoundingInfo(contentsItem, revitMEPPartsInstance, newFacilityEntity, revitPartsBoundingInfoDic);
                {
                    // The Revit bounding info is rotated by the frame of the old entity's normal
                    // and vector, then moved to its base point, so it lies where the old machine
                    // sits.
                    Point vector = oldEntity.Vector;
                    Matrix redTeeMatrix = Matrix.FromPlane(oldEntity.Normal, vector);

                    revitPartsBoundingInfo.Rotate(redTeeMatrix);
                }
                {
                    Point basePoint = oldEntity.BasePoint;
                    revitPartsBoundingInfo.Move(basePoint);
                }
                //
                newFacilityEntity.BaseFloorName = "";
                // The new entity's alignment comes from the old entity's base point and
                // orientation, adjusted when ReviseAngle is set.
                SG.PartsAlignmentInfo partsAlignmentInfo = ReplacementMappingMachine_GetPartsAlignmentInfo(
                    oldEntity, revitPartsBoundingInfo, revitMEPFamilyMapping.ReviseAngle,
                    isDiffuser);

                newFacilityEntity.PartsAlignmentInfo = partsAlignmentInfo;
                //
                newFacilityEntity.LayerID = oldEntity.LayerID;
                //材料ID
                newFacilityEntity.Paint = oldEntity.Paint;
                //
                newFacilityEntity.PenColor = oldEntity.PenColor;
                // Layer, paint, pen and aggregation settings are copied from the old entity so
                // that the replacement draws and totals like the one it replaces.
                newFacilityEntity.PenWidth = oldEntity.PenWidth;
                newFacilityEntity.PenPattern = oldEntity.PenPattern;
                newFacilityEntity.SinglePenWidth = oldEntity.SinglePenWidth;
                newFacilityEntity.SinglePenPattern = oldEntity.SinglePenPattern;
                //
                newFacilityEntity.NonAggregate = oldEntity.NonAggregate;

                if (designSymbolItem == null)
                {
                    // For non-symbol items, linked accessories are applied and partsItem may be
                    // replaced through ref. If they break their rules, the new entity is deleted
                    // and false returned, and the old entity is kept.
                    if (!ReplacementMappingMachine_SetParametricValueToAccessory(
                        contentsItem, newFacilityEntity,
                        revitMEPPartsInstance,
                        revitMEPFamilyMapping,
                        partsFolder, ref partsItem, revitPartsBoundingInfo))
                    {//連動する付属品がルールを満たさない場合
                        newFacilityEntity.Delete();
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                //
                ReplacementMappingMachine_SetCoordinateValueToEntity(
                    contentsItem, newFacilityEntity,
                    revitMEPPartsInstance,
                    revitMEPFamilyMapping,
                    partsFolder, partsItem);
                //
                TagRebroPartsBoundingInfo rebroPartsBoundingInfo =
                    GetRebroPartsBoundingInfo(revitMEPPartsInstance, partsItem, newFacilityEntity, rebroPartsBoundingInfoDic);
                {
                    // The new entity's bounding info gets the same rotate-then-move treatment,
                    // using the new entity's plane and base point.
                    Point vector = newFacilityEntity.Vector;
                    Matrix redTeeMatrix = Matrix.FromPlane(newFacilityEntity.Normal, vector);
                    rebroPartsBoundingInfo.Rotate(redTeeMatrix);
                }
                {
                    Point basePoint = newFacilityEntity.BasePoint;
                    rebroPartsBoundingInfo.Move(basePoint);
                }
                //
                Box newEntityBoundingBox;
                // Chambers match the Revit chamber box and diffusers the diffuser box; all other
                // machines use the overall box.
                if (isChamber == true)
                {
                    newEntityBoundingBox = revitPartsBoundingInfo.ChamberBoundingBox;
                }
                else if (isDiffuser == true)
                {
                    newEntityBoundingBox = revitPartsBoundingInfo.DiffuserBoundingBox;
                }
                else
                {
                    newEntityBoundingBox = revitPartsBoundingInfo.BoundingBox;
                }
                //
                if (revitMEPFamilyMapping.ReviseAngle == true || revitMEPFamilyMapping.RevisePoint == true)
                {
                    // The move shifts the new box's median onto the Revit box's median. Example
                    // with both base points at (1000,0,0): Revit median (1100,0,50) gives
                    // (100,0,50), and new median (1020,0,10) gives newBasePoint (-20,0,-10). The
                    // move is then (80,0,40), taking the new median to (1100,0,50).
                    Point oldBasePoint = oldEntity.BasePoint;
                    Point oldBoundingMedian = newEntityBoundingBox.Median - oldBasePoint;
                    Point newBoundingMedian = rebroPartsBoundingInfo.BoundingBox.Median;
                    Point newBasePoint = newFacilityEntity.BasePoint - newBoundingMedian;
                    if (revitMEPFamilyMapping.RevisePoint == true)
                    {
                        MoveArg moveArg;
                        {
                            moveArg = new MoveArg();
                            Point moveVector = oldBoundingMedian + newBasePoint;
                            moveArg.MoveVector = moveVector;
                            newFacilityEntity.Move(moveArg);
                            // The bounding info is moved by the same vector as the entity, so it
                            // keeps describing where the entity now is.
                            rebroPartsBoundingInfo.Move(moveArg.MoveVector);
                        }
                    }
                    {
                        // The revised box replaces the new entity's bounding box, which the route
                        // reconnection and the debug cubes later use.
                        Box changedNewEntityBoundingBox = newEntityBoundingBox;
                        //配置補正
                        changedNewEntityBoundingBox = 
                            ReplacementMappingMachine_ReviseNewEntityAlignmentAndRotate(
                                oldEntity, revitPartsBoundingInfo, newEntityBoundingBox,
                                newFacilityEntity, rebroPartsBoundingInfo, (isChamber || isDiffuser),
                                revitMEPFamilyMapping.ReviseAngle,
                                revitMEPFamilyMapping.RevisePoint);
                        {
                            rebroPartsBoundingInfo.BoundingBox = changedNewEntityBoundingBox;
                        }
                    }
                }                
                //
                if (createdDiffuserBox == true)
                {//ディフューザのテーパーあたりのボックスを作成
                    // When a box is created, the returned chamber, if any, becomes the entity that
                    // routes are reconnected to. In this branch the new entity is not added to
                    // replacedEntities here, and that list is handed to the helper.
                    SgCommon.Facility.Chamber newChamberEntity = ReplacementMappingMachine_CreateDiffuserBox(
                        contentsItem, newFacilityEntity, revitMEPPartsInstance,
                        revitMEPFamilyMapping,
                        partsFolder, ref partsItem, ceqItem,
                        oldEntity, newEntityBoundingBox, revitPartsBoundingInfo.ChamberBoundingBox,
                        replacedEntities);
                    if (newChamberEntity != null)
                    {
                        newFacilityEntity = newChamberEntity;
                    }
                }
                else
                {
                    replacedEntities.Add(newFacilityEntity);
                }
                //
                if (revitMEPFamilyMapping.UseRGF == true)
                {//ファイル配置の場合は機械台
                    {
                        string itemID = "Accessory.MachineFoundation";
                        // The foundation is added only for RGF placements whose
                        // Accessory.MachineFoundation parameter, read with true as its second
                        // argument, comes back true.
                        if (revitMEPFamilyMapping.PartsInfo.Parameters.GetBoolean(itemID, true))
                        {
                            ReplacementMappingMachine_CreateBaseOfMechanicalEquipment(
                                contentsItem,
                                revitMEPPartsInstance,
                                oldEntity,
                                replacedEntities);
                        }
                    }
                }
                //
                ReplacementMappingMachine_ReconnectRoutes(
                    oldEntity, newFacilityEntity,
                    rebroPartsBoundingInfo.BoundingBox,
                    revitMEPFamilyMapping.ReviseAngle);
                //
                oldEntity.Delete();
                //
                if (boundingBoxEntities != null)
                {
                    // Debug cubes are built only when the caller passes a collection for them; the
                    // replacement itself is already complete at this point.
                    ReplacementMappingMachine_CreateBoundingBoxEntities(
                        revitPartsBoundingInfo, rebroPartsBoundingInfo, isChamber, isDiffuser, createdDiffuserBox,
                        boundingBoxEntities, replacedEntities);
                }
                // The old entity has been deleted by now, so true means the swap in the database
                // is done.
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        private SG.PartsItem ReplacementMappingMachine_GetPartsItem(
            RevitMEPFamilyMapping mapping)
        {
            // Looks up the mapped PartsID in the parts cache for this database; a null result
            // makes the caller return false.
            SG.PartsItem result = partsCache.GetPartsItem(thisDatabase, mapping.PartsID);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Adds cube entities that show the compared boxes to boundingBoxEntities: the Revit
        /// overall box first and the new entity's box last. In between comes the Revit chamber box
        /// for chambers or diffusers with a box, then the Revit diffuser box for diffusers, so each
        /// call adds two to four cubes. Each cube copies its box's center, vector, normal, width,
        /// height and depth.
        /// </summary>
        void ReplacementMappingMachine_CreateBoundingBoxEntities(
            TagRevitPartsBoundingInfo oldEntityBoundingInfo,
            TagRebroPartsBoundingInfo newEntityBoundingInfo,
            bool isChamber,
            bool isDiffuser, bool isDiffuserWithBox,
            SgEntities boundingBoxEntities, SgEntities replacedEntities)
        {
            {//旧機器の外寸ボックスの作成
                SgCube cube = (SgCube)base.CreateEntity(typeof(SgCube));
                cube.BasePoint = oldEntityBoundingInfo.BoundingBox.Center;
                cube.Vector = oldEntityBoundingInfo.BoundingBox.Vector;
                cube.Normal = oldEntityBoundingInfo.BoundingBox.Normal;
                cube.Width = oldEntityBoundingInfo.BoundingBox.Width;
                cube.Height = oldEntityBoundingInfo.BoundingBox.Height;
                cube.Depth = oldEntityBoundingInfo.BoundingBox.Depth;
                boundingBoxEntities.Add(cube);
            }
            if (isChamber == true || isDiffuserWithBox == true)
            {//チャンバの場合はチャンバの外寸ボックスの作成
                SgCube cube = (SgCube)base.CreateEntity(typeof(SgCube));
                cube.BasePoint = oldEntityBoundingInfo.ChamberBoundingBox.Center;
                cube.Vector = oldEntityBoundingInfo.ChamberBoundingBox.Vector;
                cube.Normal = oldEntityBoundingInfo.ChamberBoundingBox.Normal;
                cube.Width = oldEntityBoundingInfo.ChamberBoundingBox.Width;
                cube.Height = oldEntityBoundingInfo.ChamberBoundingBox.Height;
                cube.Depth = oldEntityBoundingInfo.ChamberBoundingBox.Depth;
                boundingBoxEntities.Add(cube);
            }
            if (isDiffuser == true)
            {//ディフューザの場合はディフューザの外寸ボックスの作成
                SgCube cube = (SgCube)base.CreateEntity(typeof(SgCube));
                cube.BasePoint = oldEntityBoundingInfo.DiffuserBoundingBox.Center;
                cube.Vector = oldEntityBoundingInfo.DiffuserBoundingBox.Vector;
                cube.Normal = oldEntityBoundingInfo.DiffuserBoundingBox.Normal;
                cube.Width = oldEntityBoundingInfo.DiffuserBoundingBox.Width;
                cube.Height = oldEntityBoundingInfo.DiffuserBoundingBox.Height;
                cube.Depth = oldEntityBoundingInfo.DiffuserBoundingBox.Depth;
                boundingBoxEntities.Add(cube);
            }
            {//新機器の外寸ボックスの作成
                SgCube cube = (SgCube)base.CreateEntity(typeof(SgCube));
                cube.BasePoint = newEntityBoundingInfo.BoundingBox.Center;
                cube.Vector = newEntityBoundingInfo.BoundingBox.Vector;
                cube.Normal = newEntityBoundingInfo.BoundingBox.Normal;
                cube.Width = newEntityBoundingInfo.BoundingBox.Width;
                cube.Height = newEntityBoundingInfo.BoundingBox.Height;
                cube.Depth = newEntityBoundingInfo.BoundingBox.Depth;
                boundingBoxEntities.Add(cube);
            }
            GC.KeepAlive(this);
            return;
        }
        /// <summary>
        /// Builds the alignment at the old base point with scale 1.0. Without ReviseAngle it keeps
        /// the old vector and normal; with it, diffusers take the Revit diffuser box's frame, and
        /// all other machines pick the axis pair as described below.
        /// </summary>
        SG.PartsAlignmentInfo ReplacementMappingMachine_GetPartsAlignmentInfo(
            SgCommon.Facility.UserPart oldEntity,
            TagRevitPartsBoundingInfo oldEntityBoundingInfo,
            bool reviseAngle,
            bool isDiffuser)
        {
            Point vector = oldEntity.Vector;
            Point normal = oldEntity.Normal;
            //
            if (reviseAngle == true)
            {
                if (isDiffuser == true)
                {//ディフューザはテーパーがある限り､パラメトリックの数値で決定
                    vector = oldEntityBoundingInfo.DiffuserBoundingBox.Vector;
                    normal = oldEntityBoundingInfo.DiffuserBoundingBox.Normal;
                }
                else
                {//それ以外は
                    Point zVector = Point.ZVector;
                    // z, y and x hold the absolute Valvavan results of the old Vector, YVector and
                    // Normal against the Z vector. If z beats x, Vector and Normal swap roles;
                    // else if y beats x, Normal becomes the vector and YVector the normal;
                    // otherwise nothing changes. Example: z 0.9 and x 0 swap the pair.
                    double z = System.Math.Abs(Point.Valvavan(oldEntity.Vector, zVector));
                    zVector = Point.ZVector;
                    double y = System.Math.Abs(Point.Valvavan(oldEntity.YVector, zVector));
                    zVector = Point.ZVector;
                    double x = System.Math.Abs(Point.Valvavan(oldEntity.Normal, zVector));
                    //
                    if (z > x)
                    {
                        vector = oldEntity.Normal;
                        normal = oldEntity.Vector;
                    }
                    else if (y > x)
                    {
                        vector = oldEntity.Normal;
                        normal = oldEntity.YVector;
                    }
                    else
                    {
                        vector = oldEntity.Vector;
                        normal = oldEntity.Normal;
                    }
                    //
                    if (normal.Z < 0)
                    {
                        // A normal with negative Z is reversed, so this branch never returns a
                        // normal whose Z is below zero.
                        normal.Reverse();
                    }
                }
            }
            SG.PartsAlignmentInfo partsAlignmentInfo = new SG.PartsAlignmentInfo();
            Point point = oldEntity.BasePoint;
            partsAlignmentInfo.Point = point;
            partsAlignmentInfo.Vector = vector;
            partsAlignmentInfo.Normal = normal;
            partsAlignmentInfo.Scale = 1.0;
            GC.KeepAlive(this);
            return partsAlignmentInfo;
        }
        /// <summary>
        /// Attaches the new entity to the routes the old one was connected to, and must run before
        /// the old entity is deleted. Ordinary machines are swapped in place inside their
        /// container. Diffusers and chambers have their neighbouring routes recorded, are split
        /// off, and are then reconnected one by one.
        /// </summary>
        void ReplacementMappingMachine_ReconnectRoutes(
            SgCommon.Facility.UserPart oldEntity, SgCommon.Facility.FacilityEntity newEntity,
            ValleLia.Math.Box newEntityBoundingBox,
            bool reviseDirection )
        {//ルート接続し直し
			// Apart from diffusers and chambers, the old entity's container is looked up by ID and
			// asked to swap the part in place; without a container nothing is reconnected.
			if (!typeof(SgCommon.Facility.Diffuser).IsInstanceOfType(newEntity) &&
				!typeof(SgCommon.Facility.Chamber).IsInstanceOfType(newEntity))
            {
                SgCommon.Facility.Container oldEntityContainer =
                    (SgCommon.Facility.Container)thisDatabase.FindEntity(oldEntity.ContainerID);
                if (oldEntityContainer != null)
                {
					//
					if (reviseDirection == true)
					{
						// When the direction may be revised, a clone of the old chained items is
						// compared with the new entity's items to get a matrix. If that matrix is
						// not the identity, the new entity is rotated about its box median before
						// the swap.
						ValleLia.Entities.FacilityItems.ChainedItems chainedItems = oldEntity.ChainedItems != null ? oldEntity.ChainedItems.Clone() : null;
						Matrix replacementPartsMatrix = Matrix.Identity;
						{
							if (chainedItems != null)
							{
								replacementPartsMatrix = chainedItems.GetReplacementPartsMatrix(newEntity.ChainedItems);
							}
						}
						if (!replacementPartsMatrix.Equals(Matrix.Identity))
						{
							RotateArg rotateEntityArg = new RotateArg();
							{
								Point basePoint = newEntityBoundingBox.Median;
								rotateEntityArg.BasePoint = basePoint;
								rotateEntityArg.RotateMatrix = replacementPartsMatrix;
								rotateEntityArg.Entities = null;
								newEntity.Rotate(rotateEntityArg);
							}
						}
					}
					//
                    if (oldEntityContainer.ReplacementPart(oldEntity.ID, newEntity, base.CurrentViewport, false, true, reviseDirection == false) == false)
                    {
                        // If the in-place swap fails, the old entity is detached from its
                        // container instead. The last argument passed to the swap is true only
                        // when the direction was not revised.
                        oldEntity.RemoveContainer();
                    }
                }
            }
            else
            {

                // Diffusers and chambers are only reconnected when the old entity belongs to a
                // container and has at least one chained item.
                if (oldEntity.GetContainer() != null)
                {
                    if (oldEntity.ChainedItems != null && oldEntity.ChainedItems.Count > 0)
                    {
                        Dictionary<uint, short> oldConnectIDWithConnectEnd = new Dictionary<uint, short>();
                        foreach (short no in oldEntity.ChainedItems.Keys)
                        {
                            SgFacilityItems_.ChainedItem chain = oldEntity.ChainedItems[no];
                            if (chain.ConnectEnd == false)
                            {
                                // For each unconnected chained item, the container nodes along
                                // that port's route are walked from the old entity's own node. The
                                // first route node found is recorded by its ID, so a route reached
                                // twice is kept once.
                                List<SgCommon.Facility.ContainerNode> containerNodes = oldEntity.GetContainerRouteNode(chain.No);
                                if (containerNodes != null)
                                {
                                    SgCommon.Facility.ContainerNode oldNode = oldEntity.GetContainerNode();
                                    if (oldNode != null)
                                    {
                                        foreach (SgCommon.Facility.ContainerNode item in containerNodes)
                                        {
                                            if (item.IsRoute())
                                            {
                                                // oldNode advances past each non-route node, so the
                                                // port number is taken relative to the node just
                                                // before the route.
                                                short connectOldEntityPortNO = (short)item.GetPortNo(oldNode);
                                                oldConnectIDWithConnectEnd[item.ID] = connectOldEntityPortNO;
                                                break;
                                            }
                                            oldNode = item;
                                        }
                                    }
                                }
                            }
                        }

                        //
                        SgCommon.Facility.Container oldEntityContainer = oldEntity.GetContainer();
                        if (oldEntityContainer != null)
                        {
                            SgEntities newAdjacentEntities = new SgEntities();
                            newAdjacentEntities.Add(oldEntity);
                            // The old entity is split off its container before the recorded
                            // neighbours are connected to the new entity.
                            oldEntityContainer.SeparateContainer(newAdjacentEntities);
                        }
                        //
                        foreach (uint adjacentID in oldConnectIDWithConnectEnd.Keys)
                        {
                            // Recorded neighbours that no longer resolve to a facility entity, or
                            // that have no chained items, are skipped.
                            SgCommon.Facility.FacilityEntity oldAdjacentEntity = base.FindEntity(adjacentID) as SgCommon.Facility.FacilityEntity;
                            if (oldAdjacentEntity != null)
                            {
                                if (oldAdjacentEntity.ChainedItems != null)
                                {
                                    //新規ルート生成
                                    ConnectArg connectArg = new ConnectArg();
                                    // Connections are made without flexible duct for the box and
                                    // with inversion connect allowed.
                                    connectArg.UseFlexibleDuctForBox = false;

                                    connectArg.EnabledInversionConnect = true;
                                    if (this.ConnectFent(oldAdjacentEntity, newEntity, connectArg) == false)
                                    {
                                        // A failed connection only logs a debug message naming the
                                        // new entity; the remaining neighbours are still tried and
                                        // the replacement still goes ahead.
                                        ValleLia.Application.Message.Debug("{0}に置き換え後､正しく周辺のルートが接続できませんでした。", newEntity.EntityName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //
            GC.KeepAlive(this);
        }
    }
}
