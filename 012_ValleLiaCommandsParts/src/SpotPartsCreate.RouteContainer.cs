/*
 * Connects a spot part held in fEntity to the routes and parts the user picked, building or
 * reusing route containers as it goes. ConnectRoute walks cmdSelectPoint plus an optional
 * temporary point, pairing each pick with selectedChainedItems and selectedRoutes by a running
 * index. Each compatible pair goes through GetContainer, which settles purpose, parts subset and
 * drawing attributes and lays a short route segment from a chained item. The pair is then merged
 * with UnionContainerSpot or joined with CreateContainer. GetSelectedPoint maps a picked point
 * onto a connection point, and OnEventSizeReset reloads the symbol size from createArg's parts
 * item.
 */
using Cd=ValleLia.Drawing;
using De=ValleLia.Entities;
using Df=ValleLia.Entities.Facility;
using Di=ValleLia.Entities.Drawing;
using Dt=ValleLia.Tools;
using Dm=ValleLia.Math;
using Db=ValleLia.Databases;
using Dfi=ValleLia.Entities.FacilityItems;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
namespace ValleLia.Commands.Parts
{
//		#################################################################################################
//  @description スポット配管部材の作成
//	#################################################################################################
	public partial class SpotPartsCreate:Command
	{
		/// <summary>
		/// Returns null as soon as any lookup fails. On success it returns the container holding a
		/// newly created segment, replaces targetEntity with that segment's entity, and puts a
		/// clone of the container's common attribute in facilityCommonAttribute. When it follows a
		/// container node instead, only targetEntity is replaced and facilityCommonAttribute is
		/// left untouched.
		/// </summary>
		private Df.Container GetContainer(ref Df.FacilityEntity targetEntity,Int16 chainedItemNo,Df.FacilityEntity subEntity,ref Df.FacilityCommonAttribute facilityCommonAttribute)
		{
			if(targetEntity!=null && subEntity!=null){
				if(targetEntity.IsRoute()==true){
					// A target that is already a route needs no new segment, so its own container
					// is returned at once.
					return FindEntity(targetEntity.ContainerID) as Df.Container;
				}
				Dfi.ChainedItem targetChainedItem=targetEntity.GetChainedItem(chainedItemNo);
				if(targetChainedItem==null){
					return null;
				}
				Int16 subEntityNo=0;
				if(subEntity.ChainedItems!=null){
					// Finds the sub entity's chained item at the same point as the target's. It
					// stays 0 when the sub entity has no chained items.
					subEntityNo=subEntity.ChainedItems.FindPoint(targetChainedItem.Point);
				}
				Dfi.ChainedItem subEntityChainedItem=subEntity.get_ChainedItem(subEntityNo);
				// A target end that is not a connect end is resolved through the container node on
				// that port's side. The caller then gets that node's entity and container rather
				// than a new segment, or null if there is no such node.
				if(targetChainedItem.ConnectEnd==false){
					Df.ContainerNode containerNode=targetEntity.ContainerNode;
					if(containerNode!=null){
						Df.ContainerNode node=containerNode.GetRouteNodeOfPortNoSide(chainedItemNo);
						if(node!=null && node.ID!=0){
							Df.FacilityEntity fEntity=FindEntity(node.ID) as Df.FacilityEntity;
							targetEntity=fEntity;
							if(fEntity==null) return null;
							return FindEntity(fEntity.ContainerID) as Df.Container;
						}
					}
					return null;
				}
				Dfi.Size swapSize=null;
				// Only the target chained item's Size is rewritten here, and swapSize stays null
				// until the duct checks below.
				if(targetChainedItem.IsSizeSwap()==true){
					targetChainedItem.Size=targetChainedItem.SwapRectDuctSize();
				}
				Df.Container targetContainer=FindEntity(targetEntity.ContainerID) as Df.Container;
				Di.Layer targetLayer=FindEntity(targetEntity.LayerID) as Di.Layer;
				Di.Layer partLayer=FindEntity(subEntity.LayerID) as Di.Layer;
				if(targetLayer!=null && partLayer!=null){
					Df.Purpose targetPurpose=FindEntity(targetLayer.PurposeID) as Df.Purpose;
					// When the layer's purpose is missing or its material differs from the
					// entity's, a purpose is searched by a material label chosen from the entity
					// kind. The loop stops at the first purpose whose PurposeType equals the
					// label. If none matches, targetPurpose ends as the last purpose enumerated,
					// and it stays null only when there are no purposes.
					if(targetPurpose==null || targetEntity.EqualsMaterial(targetPurpose)==false){
						string targetMaterial="未設定のダクト";
						if(targetEntity.IsDuct()==true){
							targetMaterial="未設定のダクト";
						}else if(targetEntity.IsPipe()==true){
							targetMaterial="未設定の配管";
						}else if(targetEntity.IsElectric()==true){
							targetMaterial="電気";
						}
						targetPurpose=null;
						Db.DbEntities purposeEntities=FindEntities(typeof(Df.Purpose));
						if(purposeEntities!=null && purposeEntities.Count>0){
							Dictionary<uint,Db.DbEntity>.ValueCollection values=purposeEntities.Values;
							foreach(Df.Purpose purpose in values){
								targetPurpose=purpose;
								if(purpose.PurposeType==targetMaterial){
									break;
								}
							}
						}
					}
					if(targetPurpose==null){
						return null;
					}
					// The parts subset is looked up in this order: target layer, part layer,
					// purpose, then a default chosen by the target's duct size category. Non-duct
					// targets get no default, so they return null if the first three all miss.
					Df.PartsSubSet partsSubSet=FindEntity(targetLayer.PartsSubSetID) as Df.PartsSubSet;
					if(partsSubSet==null){
						partsSubSet=FindEntity(partLayer.PartsSubSetID) as Df.PartsSubSet;
						if(partsSubSet==null){
							partsSubSet=FindEntity(targetPurpose.SubSetID) as Df.PartsSubSet;
							if(partsSubSet==null){
								if(targetEntity.IsDuct()){
									if(targetChainedItem.Size.IsRectMetalDuctCategory()){
										partsSubSet=FindEntity(GetRectanglePartsSubsetID()) as Df.PartsSubSet;
									}else if(targetChainedItem.Size.IsRectCardboardDuctCategory()){
										partsSubSet=FindEntity(GetCardboardRectanglePartsSubsetID()) as Df.PartsSubSet;
									}else{
										partsSubSet=FindEntity(GetSpiralPartsSubsetID()) as Df.PartsSubSet;
									}
								}
								if(partsSubSet==null) {
									return null;
								}
							}
						}
					}
					// For ducts, the subset's size category must match the size actually used. If
					// the sub entity's chained item has a category, it decides and the target size
					// check is skipped. Otherwise the target's size decides.
					if(targetEntity.IsDuct()==true){
						bool checkTargetSize=true;
						if(subEntityChainedItem!=null){
							Dfi.Size subSize=subEntityChainedItem.Size;
							if(subSize!=null && string.IsNullOrEmpty(subSize.Category)==false){
								checkTargetSize=false;
								// On a mismatch, the sub entity's own subset is tried first, then
								// a default subset for the category. swapSize records the deciding
								// size only when the subset being replaced was a duct subset.
								if(subEntityChainedItem.Size.Category!=partsSubSet.GetSizeCategory()){
									bool isDuct=partsSubSet.IsDuct();
									partsSubSet=subEntity.GetPartsSubSet();
									if(partsSubSet==null || subEntityChainedItem.Size.Category!=partsSubSet.GetSizeCategory()){
										if(subEntityChainedItem.Size.IsRectMetalDuctCategory()){
											partsSubSet=FindEntity(GetRectanglePartsSubsetID()) as Df.PartsSubSet;
										}else if(subEntityChainedItem.Size.IsRectCardboardDuctCategory()){
											partsSubSet=FindEntity(GetCardboardRectanglePartsSubsetID()) as Df.PartsSubSet;
										}else if(subEntityChainedItem.Size.IsSpiralDuctCategory()){
											partsSubSet=FindEntity(GetSpiralPartsSubsetID()) as Df.PartsSubSet;
										}else if(subEntityChainedItem.Size.IsCircleDuctCategory()){
											partsSubSet=FindEntity(GetCircleDuctPartsSubsetID()) as Df.PartsSubSet;
										}else if(subEntityChainedItem.Size.IsVinylDuctCategory()){
											partsSubSet=FindEntity(GetVinylDuctPartsSubsetID()) as Df.PartsSubSet;
										}
									}
									if(isDuct==true){
										swapSize=subEntityChainedItem.Size;
									}
									if(partsSubSet==null) {
										return null;
									}
								}
							}
						}
						if(checkTargetSize==true && targetChainedItem.Size!=null && targetChainedItem.Size.Category!=partsSubSet.GetSizeCategory()){
							bool isDuct=partsSubSet.IsDuct();
							partsSubSet=subEntity.GetPartsSubSet();
							if(partsSubSet==null || targetChainedItem.Size.Category!=partsSubSet.GetSizeCategory()){
								if(targetChainedItem.Size.IsRectMetalDuctCategory()){
									partsSubSet=FindEntity(GetRectanglePartsSubsetID()) as Df.PartsSubSet;
								}else if(targetChainedItem.Size.IsRectCardboardDuctCategory()){
									partsSubSet=FindEntity(GetCardboardRectanglePartsSubsetID()) as Df.PartsSubSet;
								}else if(targetChainedItem.Size.IsSpiralDuctCategory()){
									partsSubSet=FindEntity(GetSpiralPartsSubsetID()) as Df.PartsSubSet;
								}else if(targetChainedItem.Size.IsCircleDuctCategory()){
									partsSubSet=FindEntity(GetCircleDuctPartsSubsetID()) as Df.PartsSubSet;
								}else if(targetChainedItem.Size.IsVinylDuctCategory()){
									partsSubSet=FindEntity(GetVinylDuctPartsSubsetID()) as Df.PartsSubSet;
								}
							}
							if(isDuct==true){
								swapSize=targetChainedItem.Size;
							}
							if(partsSubSet==null) {
								return null;
							}
						}
					}
					// With no existing container, a new one is created. Its common attribute then
					// receives the layer, purpose and subset settled above.
					if(targetContainer==null){
						targetContainer=(Df.Container)CreateEntity(typeof(Df.Container));
					}
					if(targetContainer.CommonAttribute==null){
						targetContainer.CommonAttribute=new Df.FacilityCommonAttribute();
					}
					UInt32 layerID=targetLayer.ID;
					targetContainer.CommonAttribute.LayerID=layerID;
					targetContainer.CommonAttribute.PurposeID=targetPurpose.ID;
					targetContainer.CommonAttribute.PartsSubSetID=partsSubSet.ID;
					Dm.Point spotNearVector = Dm.Point.Empty;
					// The segment path runs from the chained item's centre point to its end point.
					// For a zero-length chained item the end is pushed 50 units outward. For
					// example, Point (100,0,0) and Vector (1,0,0) give start (150,0,0), and
					// spotNearVector stays non-empty so the extra length is trimmed off below.
					Dm.PointArray pointArray=new Dm.PointArray();
					Dm.Point centerPoint=targetChainedItem.CenterPoint;
					pointArray.Add(centerPoint);
					if(Dm.Calc.IsNearZero(targetChainedItem.Length)==true){
						spotNearVector=-(targetChainedItem.Vector*50);
						Dm.Point startPoint=targetChainedItem.Point-spotNearVector;
						pointArray.Add(startPoint);
					}else{
						pointArray.Add(targetChainedItem.Point);
					}
					Df.FacilityEntity material=targetEntity;
					// When the sub entity is a route and the target is not, the sub entity
					// supplies the drawing attributes. Its container node also supplies the
					// purpose and layer. The node's subset replaces the resolved one only when
					// both subsets have the same size category.
					if(subEntity.IsRoute()==true && targetEntity.IsRoute()==false){
						material=subEntity;
						Df.ContainerNode containerNode=subEntity.GetContainerNode();
						if(containerNode!=null){
							if(targetContainer.CommonAttribute==null){
								targetContainer.CommonAttribute=new Df.FacilityCommonAttribute();
							}
							targetContainer.CommonAttribute.PurposeID=containerNode.PurposeID;
							if(partsSubSet!=null){
								targetContainer.CommonAttribute.PartsSubSetID=partsSubSet.ID;
							}
							Df.PartsSubSet naviPartsSubSet=FindEntity(containerNode.PartsSubSetID) as Df.PartsSubSet;
							if(naviPartsSubSet!=null && naviPartsSubSet.GetSizeCategory()==partsSubSet.GetSizeCategory()){
								targetContainer.CommonAttribute.PartsSubSetID=containerNode.PartsSubSetID;
							}
							targetContainer.CommonAttribute.LayerID=subEntity.LayerID;
						}
					}
					// Between two non-route entities, the sub entity supplies the attributes
					// unless the sub entity's paint is not On or Hatch while the target's paint is
					// On. For example, a sub entity with paint Off and a target with paint On
					// keeps the target, while a Hatch sub entity always wins.
					if(subEntity.IsRoute()==false && targetEntity.IsRoute()==false){
						if(subEntity.Paint!=Cd.PaintFlags.Hatch && targetEntity.Paint!=Cd.PaintFlags.Off){
							if(subEntity.Paint==Cd.PaintFlags.On || targetEntity.Paint!=Cd.PaintFlags.On){
								material=subEntity;
							}
						}else{
							material=subEntity;
						}
					}
					targetContainer.CommonAttribute.PenColor=material.PenColor;
					targetContainer.CommonAttribute.PenPattern=material.PenPattern;
					targetContainer.CommonAttribute.PenWidth=material.PenWidth;
					targetContainer.CommonAttribute.Paint=material.Paint;
					// Single is set from the material's flag for the viewport of the first
					// selected point, and only when that point and viewport exist.
					if(cmdSelectPoint[0]!=null && cmdSelectPoint[0].Viewport!=null){
						Byte viewCount=(Byte)(material.IsSingle(cmdSelectPoint[0].Viewport.ID)==true ? 1:0);
						targetContainer.CommonAttribute.Single=(viewCount!=0);
					}
					targetContainer.CommonAttribute.BaseFloorName=material.BaseFloorName;
					targetContainer.CommonAttribute.InsulationThickness=material.InsulationThickness;
					targetContainer.CommonAttribute.InsulationBasicNotDisp=material.InsulationBasicNotDisp;
					targetContainer.CommonAttribute.IsAutoInsulation=material.IsAutoInsulation;
					// Insulation display viewports are copied into a new array only when there is
					// at least one. Otherwise the container keeps whatever array it already had.
					if(material.InsulationDispViewportIDs!=null  && material.InsulationDispViewportIDs.Count>0){
						List<UInt32> insulationDispViewportIDs=new List<UInt32>(material.InsulationDispViewportIDs);
						targetContainer.CommonAttribute.InsulationDisplayViewIDs=insulationDispViewportIDs.ToArray();
					}
					facilityCommonAttribute=targetContainer.CommonAttribute.Clone() as Df.FacilityCommonAttribute;
					Df.CreateContainerArg containerArgument=new Df.CreateContainerArg();
					// A swapped size is used when it is rectangular with equal W and H, or when
					// its Value1 equals the target's. For example, a rect 400x200 against a target
					// 400x200 uses swapSize. Any other mismatch falls back to the target chained
					// item's size.
					if(swapSize!=null){
						if(swapSize.IsRectDuctType()==true && swapSize.W==targetChainedItem.Size.W && swapSize.H==targetChainedItem.Size.H){
							containerArgument.Size=swapSize;
						}else if(swapSize.Value1==targetChainedItem.Size.Value1){
							containerArgument.Size=swapSize;
						}else{
							containerArgument.Size=targetChainedItem.Size;
						}
					}else{
						containerArgument.Size=targetChainedItem.Size;
					}
					containerArgument.UseSaddle=false;
					containerArgument.TopUseSaddle=false;
					containerArgument.AlignmentV=0;
					containerArgument.AlignmentH=0;
					containerArgument.ConnectHeight=true;
					containerArgument.Direction=true;
					containerArgument.ShapePath="";
					List<UInt32> ignoreIdList=new List<UInt32>();
					Df.ContainerNode newContainerNode=null;
					bool isUnionPartialRoute=false;
					List<UInt32> editNodeIDs=new List<UInt32>();
					// CreateContainer takes the target's ID and chained item number by ref. It may
					// update both, and chainedItemNo is the caller's own parameter copy.
					UInt32 subEntityID=targetEntity.ID;
					// A new segment counts only if CreateContainer returns true and the resulting
					// node is an edge node. Node 0 of that edge node gives the created entity.
					if(targetContainer.CreateContainer(containerArgument,pointArray,ref subEntityID,ref chainedItemNo,0,0,ignoreIdList,ref newContainerNode,ref isUnionPartialRoute,editNodeIDs) && newContainerNode.IsEdgeNode()==true){
						Df.ContainerNode edgeNode=newContainerNode.get_Node(0);
						if(edgeNode!=null){
							Df.FacilityEntity entity=FindEntity(edgeNode.ID) as Df.FacilityEntity;
							if(entity!=null){
								if(spotNearVector.IsEmpty()==false && entity.get_ChainedItem(1)!=null){
									Int16 node;
									// Of the new entity's two ends, the one not lying at the
									// target's connection point is trimmed back to that point.
									// This removes the 50-unit extension added for zero-length
									// chained items.
									if(entity.get_ChainedItem(1).Point.IsNear(targetChainedItem.Point)==false){
    									node=1;
									}else{
										node=2;
									}
									targetContainer.TrimContainer(entity,node,targetChainedItem.Point);
								}
								// The new segment takes the same size that was passed to
								// CreateContainer's decision inputs, swapSize first. Its per-view
								// and hatch properties come from subEntity.
								if(swapSize!=null){
									entity.Size.Copy(swapSize);
								}else{
									Dfi.Size size=targetChainedItem.Size;
									entity.Size.Copy(size);
								}
								entity.CopyEachViewProperties(subEntity);
								entity.Paint=subEntity.Paint;
								entity.HatchStyle=subEntity.HatchStyle;
								entity.HatchPitch=subEntity.HatchPitch;
								entity.HatchWidth=subEntity.HatchWidth;
								targetEntity =entity;
								return targetContainer;
							}
						}
					}
					return null;
				}
			}
			return null;
		}
		/// <summary>
		/// Same as the four-argument form, but the cloned common attribute is discarded.
		/// </summary>
		private Df.Container GetContainer(ref Df.FacilityEntity targetEntity,Int16 chainedItemNo,Df.FacilityEntity subEntity)
		{
			Df.FacilityCommonAttribute facilityCommonAttribute=null;
			facilityCommonAttribute=new Df.FacilityCommonAttribute();
			return GetContainer(ref targetEntity,chainedItemNo,subEntity,ref facilityCommonAttribute);
		}
		/// <summary>
		/// Returns a chained item's point and sets adjusted to true when the pick carries a search
		/// property that resolves to one. Otherwise it returns the picked point, sets adjusted to
		/// false, and in connect mode flattens the point first.
		/// </summary>
		private Dm.Point GetSelectedPoint(SelectedPoint point, ref bool adjusted)
		{
			Dm.Point result=point.Point;
			if (string.IsNullOrEmpty(point.SearchPropertyName)==false && point.Entity!=null) {
				string propertyName=Dm.StringConvert.GetParameterName(point.SearchPropertyName);
				Df.FacilityEntity entity=point.Entity as Df.FacilityEntity;
				if (entity!=null) {
					// Corner, connect and on-line property names carry a chained item number in
					// their parameter. Every other name is treated only as FlowInPoint or
					// FlowOutPoint, and unrecognised names fall through to the raw point.
					if (propertyName!="ConnectPoint" && propertyName!="LeftTopPoint" && propertyName!="RightTopPoint" && propertyName!="LeftBottomPoint" && propertyName!="RightBottomPoint" && propertyName!="OnLineTop" && propertyName!="OnLineBottom" && propertyName!="OnLineLeft" && propertyName!="OnLineRight") {
						// Flow in is chained item 1 for a forward-flow purpose and item 2
						// otherwise. A missing purpose counts as not forward. FlowOutPoint uses
						// the opposite ends.
						if (propertyName=="FlowInPoint") {
							Df.Purpose purpose=entity.GetPurpose();
							if (purpose!=null && purpose.IsFlowForward()==true) {
								if (entity.get_ChainedItem(1)!=null) {
    								adjusted=true;
    								return entity.get_ChainedItem(1).Point;
								}
							}else{
								if (entity.get_ChainedItem(2)!=null) {
    								adjusted=true;
    								return entity.get_ChainedItem(2).Point;
								}
							}
						} else if (propertyName=="FlowOutPoint") {
							Df.Purpose purpose2=entity.GetPurpose();
							if (purpose2!=null && purpose2.IsFlowForward()==true) {
								if (entity.get_ChainedItem(2)!=null) {
									adjusted=true;
									return entity.get_ChainedItem(2).Point;
								}
							}else if (entity.get_ChainedItem(1)!=null) {
									adjusted=true;
									return entity.get_ChainedItem(1).Point;
							}
						}
					} else {
						// The first parenthesised parameter of the property name, converted to
						// Int16, selects the chained item whose point is returned.
						Int16 value=Dm.StringConvert.ToInt16(Dm.StringConvert.GetParameterParenthesis(point.SearchPropertyName,0));
						if (entity.get_ChainedItem(value)!=null) {
							adjusted=true;
							return entity.get_ChainedItem(value).Point;
						}
					}
				}
			}
			// In connect mode the point is taken to paper space, its Z is zeroed, and it is taken
			// back to model space. This drops it onto the viewport's plane.
			if (createArg.IsConnectMode==true) {
				Cd.Viewport viewport=point.Viewport;
				if (viewport!=null) {
					Dm.Matrix toPaperMatrix=viewport.ToPaperMatrix;
					result*=toPaperMatrix;
					result.Z=0.0;
					Dm.Matrix toModelMatrix=point.Viewport.ToModelMatrix;
					result*=toModelMatrix;
				}
			}
			adjusted=false;
			return result;
		}
		private Dm.Point GetSelectedPoint(SelectedPoint point)
		{
			bool adjusted=false;
			return GetSelectedPoint(point,ref adjusted);
		}
		/// <summary>
		/// Resets the symbol panel's size to the parts item's property value. The current size
		/// serves as the default when the property is absent.
		/// </summary>
		private void OnEventSizeReset(object sender, EventArgs e){
			SpotPartsCreateSymbolPanel symbolPanel=this.symbolPanel;
			if(symbolPanel!=null && createArg!=null && createArg.PartsItem!=null){
				double defValue=symbolPanel.SymbolSize;
				string key="記号サイズ";
				Db.PartsItem partsItem=createArg.PartsItem;
				symbolPanel.SymbolSize=Dm.StringConvert.ToDouble(partsItem.GetPropertyValue(key,defValue.ToString()));
			}
		}
		/// <summary>
		/// Tries to connect fEntity at each selected chained item, then moves fEntity's container,
		/// adjusting a cube-cylinder hopper first.
		/// </summary>
		private void ConnectRoute(SelectedPoint tempPoint)
		{
			Df.FacilityEntity targetEntity=null;
			Df.FacilityEntity subEntity=null;
			bool firstFlag=false;
			int selectCount=0;

			List<UInt32> continueIDList=new List<UInt32>();
			// Iterates over every command point plus one extra slot for tempPoint, and stops early
			// when tempPoint is null. Index 1 is skipped when no chained item was selected for the
			// first pick. selectCount only advances for points actually visited, so it indexes
			// selectedChainedItems and selectedRoutes. For example, with item 0 null, point 2
			// pairs with index 1.
			for(int i=0;i<cmdSelectPoint.Count+1;i++){
				if(i!=1 || selectedChainedItems[0]!=null){
					SelectedPoint selectPoint;
					if(i<cmdSelectPoint.Count){
						selectPoint=cmdSelectPoint[i];
					}else{
						if(tempPoint==null){
							break;
						}
						selectPoint=tempPoint;
					}
					// A stored selected route overrides the picked entity as the connection
					// target.
					if(selectedChainedItems[selectCount]!=null){
						targetEntity=selectPoint.Entity as Df.FacilityEntity;
						Df.FacilityEntity selectedRoute=selectedRoutes[selectCount];
						if(selectedRoute!=null){
							targetEntity=selectedRoute;
						}
						// continueIDList stops a target that has already been joined from being
						// processed a second time.
						if(targetEntity!=null && continueIDList.Contains(targetEntity.ID)==false){
							subEntity=fEntity;
							Int16 subEntityChainedItemNo=(Int16)GetConnectChainedItemNo(subEntity,selectedChainedItems[selectCount]);
							Dfi.ChainedItem subEntityChainedItem=subEntity.get_ChainedItem(subEntityChainedItemNo);
							if(subEntityChainedItem!=null){
								// The connection needs fEntity's end to be parallel to, and near,
								// the selected chained item, with both rectangular or both not.
								// Circle and spiral sizes must have equal Value1, and rectangular
								// sizes must be equal per the document's size table.
								if(subEntityChainedItem.Vector.IsParallel(selectedChainedItems[selectCount].Vector)==true){
									if(subEntityChainedItem.Point.IsNear(selectedChainedItems[selectCount].Point)==true){
										byte subSizeType1=(byte)(subEntityChainedItem.Size.IsRectDuctType()==true?1:0);
										byte subSizeType2=(byte)(selectedChainedItems[selectCount].Size.IsRectDuctType()==true?1:0);
										if(subSizeType1==subSizeType2){
											bool isSizeDifferent=false;
											if(subEntityChainedItem.Size.IsCircleDuctCategory() || subEntityChainedItem.Size.IsSpiralDuctCategory()){
												double subSize=subEntityChainedItem.Size.Value1;
												if(subSize!=selectedChainedItems[selectCount].Size.Value1){
													isSizeDifferent=true;
												}
											}
											if(isSizeDifferent==false && subEntityChainedItem.Size.IsRectDuctType()==true){
												isSizeDifferent=(subEntityChainedItem.IsEqualsSize(selectedChainedItems[selectCount],Dfi.Size.GetSizeTable(DocumentSettings))==false);
											}
											if(isSizeDifferent==false){
											// Only the first compatible target passes its
											// per-view, hatch and insulation settings to fEntity.
											// Its insulation viewport list replaces fEntity's only
											// when it is non-empty.
											if(firstFlag==false){
												fEntity.CopyEachViewProperties(targetEntity);
												fEntity.Paint=targetEntity.Paint;
												fEntity.HatchStyle=targetEntity.HatchStyle;
												fEntity.HatchPitch=targetEntity.HatchPitch;
												fEntity.HatchWidth=targetEntity.HatchWidth;
												fEntity.InsulationBasicNotDisp=targetEntity.InsulationBasicNotDisp;
												fEntity.IsAutoInsulation=targetEntity.IsAutoInsulation;
												fEntity.InsulationThickness=targetEntity.InsulationThickness;
												if(targetEntity.InsulationDispViewportIDCount()>0){
													fEntity.InsulationDispViewportIDClear();
													foreach(UInt32 insulationDispViewportId in targetEntity.InsulationDispViewportIDs){
														fEntity.InsulationDispViewportIDAdd(insulationDispViewportId);
													}
												}
												firstFlag=true;
											}
											// Three cases follow: fEntity is a connecting duct,
											// the target is not a route, or the target is a route.
											// In each case a success adds the target's ID to
											// continueIDList.
											if(subEntity.IsConnectingDuct()==true){
												Df.Container container;
												if(targetEntity.IsRoute()==false){
													Df.FacilityCommonAttribute commonAttribute=new Df.FacilityCommonAttribute();
													// For a non-route target, GetContainer first builds
													// a route segment from the target and replaces
													// targetEntity with it. The code below then only
													// runs if that produced a route.
													container=GetContainer(ref targetEntity,selectedChainedItems[selectCount].No,subEntity,ref commonAttribute);
												}else{
													container=targetEntity.GetContainer();
												}
												if(container!=null && targetEntity!=null && targetEntity.IsRoute()==true){
													Dfi.ChainedItem targetChainedItem=subEntity.GetChainedItem(subEntityChainedItemNo);
													Dfi.ChainedItem chainedItem=targetEntity.GetChainedItem(1);
													if(targetChainedItem!=null && chainedItem!=null){
														// When the two ends' normals are not parallel, the
														// route's W and H are swapped. Its size is then
														// copied to fEntity's end so the two match before
														// they are united.
														if(chainedItem.Normal.IsParallel(targetChainedItem.Normal)==false){
															chainedItem.Size.SwapWHSize();
														}
														targetChainedItem.Size.Copy(chainedItem.Size);
														subEntity.UpdateChainedItem(targetChainedItem);
													}
													// Lays a segment from fEntity's end toward the
													// route. UnionContainerSpot then merges fEntity into
													// the route's container.
													GetContainer(ref subEntity,subEntityChainedItemNo,targetEntity);
													Df.Container routeContainer=targetEntity.GetContainer();
													if(routeContainer!=null){
														routeContainer.CommandName="Cmd.Facility.Connect";
														if(routeContainer.UnionContainerSpot(targetEntity,subEntity)){
															continueIDList.Add(targetEntity.ID);
														}
													}
												}
											}else if(targetEntity.IsRoute()==false){
												Df.FacilityCommonAttribute commonAttribute=new Df.FacilityCommonAttribute();
												// Here fEntity gets the new segment, so subEntity is
												// replaced by the segment entity. The target keeps
												// its chained item number for the final
												// CreateContainer join.
												Df.Container container=GetContainer(ref subEntity,subEntityChainedItemNo,targetEntity,ref commonAttribute);
												if(container!=null){
													Int16 targetChainedItemNo=selectedChainedItems[selectCount].No;
													Int16 subChainedItemNo=subEntityChainedItemNo;
													SetContainerAttribute(container,ref subEntity,ref targetEntity,ref subChainedItemNo,ref targetChainedItemNo);
													Dm.PointArray pointArray=new Dm.PointArray();
													if(subEntity.get_ChainedItem(subEntityChainedItemNo)!=null){
														// Builds a two-point path from 50 units out along
														// fEntity's end vector back to the end point. For
														// example, end (0,0,0) with vector (0,1,0) gives
														// (0,50,0) then (0,0,0). The segment is trimmed to
														// the outer point.
														Dm.Point subEntityChainedItemVector=subEntity.get_ChainedItem(subEntityChainedItemNo).Vector*50;
														Dm.Point subEntityChainedItemPoint=subEntity.get_ChainedItem(subEntityChainedItemNo).Point+subEntityChainedItemVector;
														pointArray.Add(subEntityChainedItemPoint);
														pointArray.Add(subEntity.get_ChainedItem(subEntityChainedItemNo).Point);
														// The container's common attribute is detached while
														// trimming and restored afterwards. The trim
														// therefore runs with no common attribute, and the
														// later steps see the saved one.
														Df.FacilityCommonAttribute savedCommonAttribute=container.CommonAttribute;
														container.CommonAttribute=null;
														Dm.Point trimPoint=pointArray[0];
														container.TrimContainer(subEntity,subEntityChainedItemNo,trimPoint);
														container.CommonAttribute=savedCommonAttribute;
														container.CommandName="Cmd.Facility.Connect";
														List<UInt32> editNodeIDs=new List<UInt32>();
														Df.CreateContainerArg containerArgument=GetCreateContainerArg(selectedChainedItems[selectCount]);
														if(subEntity.get_ChainedItem(subEntityChainedItemNo)!=null){
															containerArgument.Size=subEntity.get_ChainedItem(subEntityChainedItemNo).Size;
														}
														Dm.Point verticalVector=-subEntity.get_ChainedItem(subEntityChainedItemNo).Vector;
														containerArgument.VerticalVector=verticalVector;
														// The subset ID comes from the clone GetContainer
														// returned. CreateContainer then joins fEntity's end
														// to the target's chained item.
														container.CommonAttribute.PartsSubSetID=commonAttribute.PartsSubSetID;
														Int16 createChainedItemNo=subEntityChainedItemNo;
														UInt32 createEntityID=subEntity.ID;
														if(container.CreateContainer(containerArgument,pointArray,ref createEntityID,ref createChainedItemNo,targetEntity.ID,targetChainedItemNo,editNodeIDs)){
															continueIDList.Add(targetEntity.ID);
														}
													}
												}
											}else{
												// The target is already a route, so fEntity gets a
												// segment toward it. The two are then united inside
												// the route's container.
												GetContainer(ref subEntity,subEntityChainedItemNo,targetEntity);
												Df.Container routeContainer=targetEntity.GetContainer();
												if(routeContainer!=null){
													routeContainer.CommandName="Cmd.Facility.Connect";
													if(routeContainer.UnionContainerSpot(targetEntity,subEntity)){
														continueIDList.Add(targetEntity.ID);
													}
												}
											}
											}
										}
									}
								}
							}
						}
					}
					selectCount++;
				}
			}
			if(fEntity!=null){
				Df.Container container=fEntity.GetContainer();
				if(container!=null){
					Db.DbEntities entities=new Db.DbEntities();
					entities.Add(fEntity);
					Dm.Point moveVector=new Dm.Point(0.0,0.0,0.0);
					// A cube-cylinder hopper with a non-rectangular end 1 is moved by the offset
					// from end 1 to the projection of end 2's point onto it. The container is then
					// moved by the same vector, which is zero in every other case.
					if(fEntity.IsCubeCylinderHopper()==true && fEntity.get_ChainedItem(1)!=null && fEntity.get_ChainedItem(2)!=null && fEntity.get_ChainedItem(1).Size.IsRectDuctType()==false){
						Dm.Point projectPoint=fEntity.get_ChainedItem(1).Project(fEntity.get_ChainedItem(2).Point);
						moveVector=projectPoint-fEntity.get_ChainedItem(1).Point;
						De.MoveArg moveArgument=new De.MoveArg();
						moveArgument.MoveVector=moveVector;
						fEntity.Move(moveArgument);
					}
					container.MoveContainer(entities,moveVector,false);
				}
			}
		}
	}
}
