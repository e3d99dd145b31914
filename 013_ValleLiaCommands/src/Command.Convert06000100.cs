/*
 * Converts old bracket and support parts in a drawing into newer part-based entities, and tops up
 * layers and bill-of-materials settings from the default data files. The two entity converters
 * walk the given collection and build a replacement for each matching part. They move the old
 * entity's links onto the replacement, delete the old one and record old/new ID pairs. After the
 * loop, the pairs drive batch updates of viewport masks and interference excludes, and the new
 * entities are added to the collection. Brackets in a private viewport are instead broken into
 * general entities, along with their route-information texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Layer = ValleLia.Entities.Drawing.Layer;
using SteelOfLType = ValleLia.Primitives.SteelOfLType;
using Text = ValleLia.Entities.General.Text;
using Measure = ValleLia.Entities.General.Measure;
namespace ValleLia.Commands
{
    /// <summary>
    /// 実行するコマンドのbaseクラス。
    /// </summary>
    public abstract partial class Command
    {
        /// <summary>
        /// ブラケットパーツをブラケット6.0.0.0以前の操作方法を行います。
        /// </summary>
        private void ConvertBracketEntity06000100(DbEntities entities, UInt32Dictionary replaceIDs)
        {
            if (entities == null) return;
            // New entities are added to entities only after the loop, so the collection being
            // enumerated is not changed while iterating over entities.Values.
            DbEntities convEntities = new DbEntities();
			// リンク情報の新IDを保持する。
			UInt32PairList replaceList = new UInt32PairList();
            foreach (DbEntity entity in entities.Values)
            {
                if (entity is Bracket)
                {
					Bracket bracket = entity as Bracket;
					if (bracket.IsPrivateViewport)
					{
						// The bracket's drawn primitives from a shading surface are rebuilt as
						// plain entities, and its route-information texts are converted too. In
						// this branch the pairs always go to replaceList, whether or not
						// replaceIDs is given.
						PrimitiveList primList = bracket.GetPrimitives(new ShadingDrawingSurface());
						DbEntities createEntities = this.PlateAndBracketToGeneral06000100(bracket, primList);
						foreach (DbEntity createEntity in createEntities)
						{
							replaceList.Add(entity.ID, createEntity.ID);
						}
						bracket.Delete();
						convEntities.Add(createEntities);
					}
					else
					{
						// Picks the part by bracket type. Floor and Hanger choose sheet item 100
						// when SteelTypeOfBracket is "L" and 101 otherwise; any type other than
						// Parts, Floor or Hanger, Wall included, gets the 107 sheet.
						PartsID partsID;
						if (bracket.Type == Bracket.BracketType.Parts)
						{
							partsID = new PartsID("GUID\\2-03-10-04-102\\100\\ブラケット");
						}
						else if (bracket.Type == Bracket.BracketType.Floor)
						{
							string type = "L";
							if (bracket.SteelTypeOfBracket == type)
								partsID = new PartsID("GUID\\2-03-10-04-103\\100\\支持鋼材（床）山形鋼");
                            else
                                partsID = new PartsID("GUID\\2-03-10-04-103\\101\\支持鋼材（床）溝形鋼");
						}
						else if (bracket.Type == Bracket.BracketType.Hanger)
						{
							string type = "L";
							if (bracket.SteelTypeOfBracket == type)
								partsID = new PartsID("GUID\\2-03-10-04-105\\100\\吊り鋼材(床)_山形鋼");
							else
								partsID = new PartsID("GUID\\2-03-10-04-105\\101\\吊り鋼材(床)_溝形鋼");
						}
						else
						{
							partsID = new PartsID("GUID\\2-03-10-04-107\\100\\竪管支持鋼材(壁)");
						}
						// The ID is localized to the default language before the parts-sheet cache
						// lookup; the found item's parent folder supplies the entity type name.
						partsID = partsID.GetPartsIDByLanguage(PartsID.GetDefinLanguage());
						// GC.KeepAlive(this) keeps the command object reachable at least until
						// this point.
						GC.KeepAlive(this);
						PartsItem partsItem = this.database.CachePartsSheets.GetPartsItem(partsID);
						Support newEntity = this.CreateEntity(typeof(Support)) as Support;
						newEntity.Copy(bracket);
						newEntity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
						newEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
						newEntity.NonAggregate = bracket.NonAggregate;
						PartsAlignmentInfo alignInfo = new PartsAlignmentInfo();
						// The part's alignment vector is the bracket vector rotated 90 degrees
						// about the bracket normal; the base point becomes the origin at scale 1.
						Point v = bracket.Vector;
						Point n = bracket.Normal;
						v.RotateV(n, 90);
						alignInfo.Vector = v;
						alignInfo.Normal = bracket.Normal;
						alignInfo.Point = bracket.BasePoint;
						alignInfo.Scale = 1;
						alignInfo.ReverseX = bracket.ReverseAxis;
						newEntity.PartsAlignmentInfo = alignInfo;
						newEntity.Single = false;
						newEntity.LayerID = bracket.LayerID;
						newEntity.PenColor = bracket.PenColor;
						newEntity.PenWidth = bracket.PenWidth;
						newEntity.PenPattern = bracket.PenPattern;
						newEntity.HatchStyle = bracket.HatchStyle;
						newEntity.Paint = bracket.Paint;
						newEntity.CGColor = bracket.CGColor;
						newEntity.BaseFloorName = bracket.BaseFloorName;
						newEntity.HaveBrokenLine = bracket.HaveBrokenLine;
						newEntity.SetSteelSize(bracket.GetSteelSize());
						// X takes Height and Y takes Width for every type. Z depends on the type:
						// Hanger uses Width2, Wall uses Length, and Floor uses PlateHeight plus ①
						// PlateWidth and ② PlateThickness. The Parts type gets no Z.
						string str = "パラメータＸ";
					newEntity.SetParameter(str,bracket.Height.ToString());

						str = "パラメータＹ";
						newEntity.SetParameter(str, bracket.Width.ToString());
						if (bracket.Type == Bracket.BracketType.Hanger)
						{
							str = "パラメータＺ";
							newEntity.SetParameter(str, bracket.Width2.ToString());
						}
						else if (bracket.Type == Bracket.BracketType.Wall)
						{
							str = "パラメータＺ";
							newEntity.SetParameter(str, bracket.Length.ToString());
						}
						else if (bracket.Type == Bracket.BracketType.Floor)
						{
							str = "パラメータＺ";
							newEntity.SetParameter(str, bracket.PlateHeight.ToString());
							str = "パラメータ①";
							newEntity.SetParameter(str, bracket.PlateWidth.ToString());
							str = "パラメータ②";
							newEntity.SetParameter(str, bracket.PlateThickness.ToString());
						}
						// Links are moved while the bracket still exists, so linked entities can
						// still be found and matched by the old ID.
						ReplacementLinkingEntities06000100(bracket, newEntity);
						// For a drawing-page copy the map is keyed by the new ID and points back
						// to the old one. Otherwise the pair goes into replaceList, which is the
						// only input to the batch updates below.
						if (replaceIDs != null)
						{
							// 図面ページコピー用
							replaceIDs[newEntity.ID] = bracket.ID;
						}
						else
							replaceList.Add(bracket.ID, newEntity.ID);
						bracket.Delete();
						convEntities.Add(newEntity);
					}
				}
			}
			// The batch updates and the merge into entities run only when at least one bracket was
			// converted.
			if (convEntities.Count > 0)
			{
				// 削除したエンティティに対する参照を一括で置き換える。(ビューポートの範囲マスク)
				this.ConvertViewportEntityMask(replaceList);
				// 割愛歯あり寸法のブラケットを参照しているエンティティに対して置き換える。
				DbEntities excludes = FindEntities(typeof(InterferenceExclude));
				ConvertInterferenceExclude(replaceList, excludes, false);
				entities.Add(convEntities);
			}
			GC.KeepAlive(this);
		}
        /// <summary>
        /// 支持鋼材パーツを支持鋼材6.0.0.0以前の操作方法を行います。
        /// </summary>
        private void ConvertSupportEntity06000100(DbEntities entities, UInt32Dictionary replaceIDs)
        {
            if (entities == null) return;
            DbEntities convEntities = new DbEntities();
			// リンク情報の新IDを保持する。
			UInt32PairList replaceList = new UInt32PairList();
            foreach (DbEntity entity in entities.Values)
            {
				PartsEntity partsEntity = entity as PartsEntity;
                // Only facility entities that are also parts entities are considered; all other
                // entities are left as they are.
                if (entity is FacilityEntity && partsEntity != null)
                {
					string sheetID = partsEntity.PartsSheetID;
					// The language prefix is stripped, so the cases below match the bare sheet
					// numbers.
					sheetID = PartsID.RemoveSheetIDLanguagePrifix(sheetID);
					// Every listed sheet shares one conversion body; an unlisted sheet is not
					// converted.
					switch (sheetID)
					{
						// Dバー、双方向
						case "2-03-13-01-001":
						case "2-03-13-01-002":
						// ウレタンU-、ゴムU-
						case "2-03-10-01-001":
						case "2-03-10-01-010":
						case "2-03-10-01-009":
						case "2-03-10-01-002":
						// 鋼材鋼線
						case "2-03-10-01-008":
						case "2-03-10-01-011":
						// 山形、I形、H形、溝形支持受け、壁付Ｉ型基本単体3025
						case "2-03-10-02-004":
						case "2-03-10-02-006":
						case "2-03-10-02-012":
						case "2-03-10-02-005":
						case "2-03-10-02-007":
						case "2-03-10-02-013":
						case "2-03-10-02-014":
						// 可とう、基本アンカー、後付アンカー、スラブアンカー、コンクリートアンカー、軽量アンカー
						case "2-03-10-03-001":
						case "2-03-10-03-003":
						case "2-03-10-03-004":
						case "2-03-10-03-005":
						case "2-03-10-03-006":
						case "2-03-10-03-007":
						// 平行もの手、溝形ものて
						case "2-03-10-02-010":
						case "2-03-10-02-011":
						// 溝形支持補強、角パイプ補強
						case "2-03-10-03-002":
						case "2-03-10-04-001":
						// 山形　溝形
						case "2-03-10-02-002":
							FacilityEntity newEntity;
							// The four U-bolt sheets become UBolt and the two 2-03-13-01 sheets
							// become BoltHole; every other listed sheet becomes Support.
							if (sheetID == "2-03-10-01-001" ||
								sheetID == "2-03-10-01-010" ||
								sheetID == "2-03-10-01-009" ||
								sheetID == "2-03-10-01-002")
							{
								newEntity = this.CreateEntity(typeof(UBolt)) as UBolt;
							}
							else if (sheetID == "2-03-13-01-001" ||
								sheetID == "2-03-13-01-002")
							{
								newEntity = this.CreateEntity(typeof(BoltHole)) as BoltHole;
							}
							else
							{
								newEntity = this.CreateEntity(typeof(Support)) as Support;
							}
							newEntity.Copy(partsEntity);
							// The new sheet ID is the entity's own sheet ID with the first
							// character after the last '-' set to '1'. For "2-03-10-02-004", the
							// last '-' is at index 10, so index 11 changes and the result is
							// "2-03-10-02-104".
							string sheetID1 = partsEntity.PartsID.SheetID;
							char[] ids = sheetID1.ToCharArray();
							int n = sheetID1.LastIndexOf("-") + 1;
							ids[n] = '1';
							// newID comes from the copy made just above, so it already carries the
							// old item ID and any language part.
							PartsID newID = newEntity.PartsID;
							newID.SheetID = new string(ids);
							if (sheetID == "2-03-10-03-002" ||
							sheetID == "2-03-10-04-001")
							{
								char[] delimiter = { '×' };
								// For 2-03-10-03-002, "40×20" becomes "40W×20H". For
								// 2-03-10-04-001, the first two parts lose their last character
								// and swap places, so "30a×20b×3" becomes "20W×30H×3". Item IDs
								// whose part count does not match are kept as they are.
								string[] strItems = newID.ItemID.Split(delimiter);
								if (sheetID == "2-03-10-03-002")
								{
									if (strItems.Length == 2)
									{
										newID.ItemID = strItems[0] + "W×" + strItems[1] + "H";
									}
								}
								else if (sheetID == "2-03-10-04-001")
								{
									if (strItems.Length == 3)
									{
										newID.ItemID = strItems[1].Substring(0, strItems[1].Length - 1) + "W×"
											+ strItems[0].Substring(0, strItems[0].Length - 1) + "H×" + strItems[2];
                                    }
								}
							}
							GC.KeepAlive(this);
							PartsItem partsItem = this.database.CachePartsSheets.GetPartsItem(newID);
							// If the exact ID is not in the cache, the lookup is retried once with
							// the language-adjusted ID.
							if (partsItem == null)
							{
								newID = newID.GetPartsIDByLanguage();
								GC.KeepAlive(this);
								partsItem = this.database.CachePartsSheets.GetPartsItem(newID);
							}
							newEntity.PartsID = newID;
							newEntity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
							newEntity.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
							newEntity.NonAggregate = partsEntity.NonAggregate;
							// All value parameters are copied as they are; only the steel size is
							// derived below.
							newEntity.SetParameters(partsEntity.GetValueParameters());	// パラメータ

							if (sheetID == "2-03-10-04-001")
							{
								// The steel size is taken from the first L-shaped primitive found:
								// legs HeightA/HeightB and thicknesses ThicknessA/ThicknessB.
								// Later primitives are ignored.
								ValleLia.Primitives.Primitives p1 = partsEntity.GetPrimitives(new ShadingDrawingSurface());
								if (p1 != null)
								{
									foreach (Primitive p2 in p1.Values)
									{
										SteelOfLType l = p2 as SteelOfLType;
										if (l != null)
										{
											SteelSizeTable.Item item = new SteelSizeTable.Item();
											item.H = l.HeightA;
											item.B = l.HeightB;
											item.T1 = l.ThicknessA;
											item.T2 = l.ThicknessB;
											(newEntity as Support).SetSteelSize(item);
											break;
										}
									}
								}
							}
							else if (sheetID == "2-03-10-02-010" ||
									 sheetID == "2-03-10-02-011")
							{
								// For old hanger sheets, the steel size is rebuilt from
								// parameters. The L type has equal legs ② and thickness ③. The C
								// type takes H, B, T1 and T2 from ②, ⑫, ③ and ⑬. The flat type
								// sets H to thickness ③ and B to width ②, leaving T1 and T2 unset.
								if (partsEntity.PartsID.IsOldHangerLType() ||
									partsEntity.PartsID.IsOldHangerLTypeW() ||
									partsEntity.PartsID.IsOldHangerWithSteadyRestLType())
								{
									double A = partsEntity.GetParameterDouble("パラメータ②");
									double t = partsEntity.GetParameterDouble("パラメータ③");
									SteelSizeTable.Item item = new SteelSizeTable.Item();
									item.H = A;
									item.B = A;
									item.T1 = t;
									item.T2 = t;
									(newEntity as Support).SetSteelSize(item);
								}
								else if (partsEntity.PartsID.IsOldHangerCType() ||
										 partsEntity.PartsID.IsOldHangerCTypeW() ||
										 partsEntity.PartsID.IsOldHangerWithSteadyRestCType())
								{
									double H = partsEntity.GetParameterDouble("パラメータ②");
									double B = partsEntity.GetParameterDouble("パラメータ⑫");
									double T1 = partsEntity.GetParameterDouble("パラメータ③");
									double T2 = partsEntity.GetParameterDouble("パラメータ⑬");
									SteelSizeTable.Item item = new SteelSizeTable.Item();
									item.H = H;
									item.B = B;
									item.T1 = T1;
									item.T2 = T2;
									(newEntity as Support).SetSteelSize(item);
								}
								else if (partsEntity.PartsID.IsOldHangerFlatType() ||
										 partsEntity.PartsID.IsOldHangerWithSteadyRestFlatType())
								{
									double t = partsEntity.GetParameterDouble("パラメータ③");
									double A = partsEntity.GetParameterDouble("パラメータ②");
									SteelSizeTable.Item item = new SteelSizeTable.Item();
									item.H = t;
									item.B = A;
									(newEntity as Support).SetSteelSize(item);
								}
							}
							ReplacementLinkingEntities06000100(partsEntity, newEntity);
							if (replaceIDs != null)
							{
								// 図面ページコピー用
								replaceIDs[newEntity.ID] = partsEntity.ID;
							}
							else
								replaceList.Add(partsEntity.ID, newEntity.ID);
							// The old part is deleted only after its links have been moved to the
							// new entity.
							partsEntity.Delete();
							convEntities.Add(newEntity);
							break;
					}
				}
			}
			if (convEntities.Count > 0)
			{
				// 削除したエンティティに対する参照を一括で置き換える。(ビューポートの範囲マスク)
				this.ConvertViewportEntityMask(replaceList);
				// 割愛歯あり寸法のブラケットを参照しているエンティティに対して置き換える。
				DbEntities excludes = FindEntities(typeof(InterferenceExclude));
				ConvertInterferenceExclude(replaceList, excludes, false);
				entities.Add(convEntities);
			}
			GC.KeepAlive(this);
		}
        /// <summary>
        /// 指定したエンティティにより廃止されるエンティティのリンク情報を再生成または関連づける
        /// </summary>
        /// <param name="oldEntity"></param>
        /// <param name="newEntity"></param>
        private void ReplacementLinkingEntities06000100(DbEntity oldEntity, DbEntity newEntity)
        {
            // Each entity the old one links to is updated by its exact runtime type; a subclass of
            // Text, for example, falls into the last branch.
            List<uint> ids = oldEntity.GetLinkedList();
            if (ids == null)
            {
				GC.KeepAlive(this);
				return;
			}
			// ビューポートの範囲マスクはConvertViewportEntityMask()にて一括修正
			// 割愛歯付き寸法のリンク先ブラケットはConvertInterferenceExcludeにて一括修正
            foreach (uint id in ids)
            {
                DbEntity linkEntity = FindEntity(id);
                if (linkEntity != null)
                {
                    Type type = linkEntity.GetType();
					if (type == typeof(Text))
					{
						// Plain texts simply drop their linkage to the old entity.
						linkEntity.DeleteLinkageItems(oldEntity.ID);
					}
					else if (type == typeof(RouteInfomationText))
					{
						// The displayed string is saved before the link ID is replaced and then
						// written back as OriginFormat.
						string origin = (linkEntity as RouteInfomationText).String;
						(linkEntity as RouteInfomationText).ReplaceLinkID(oldEntity.ID, newEntity.ID);
						(linkEntity as RouteInfomationText).OriginFormat = origin;

						IRouteInfomation newRI = newEntity as IRouteInfomation;
						IRouteInfomation oldRI = oldEntity as IRouteInfomation;
						if (newRI != null && oldRI != null)
						{
							Point oldRIBase = oldRI.GetRouteInfomationBasePoint((linkEntity as RouteInfomationText).UseConnectCenter);
							Point newRIBase = newRI.GetRouteInfomationBasePoint((linkEntity as RouteInfomationText).UseConnectCenter);
							// Offsets move against the shift of the base point, so the text stays
							// where it was. With the old base at (0,0), the new base at (10,0) and
							// an offset of (5,5), the new offset is (-5,5), and base plus offset
							// is still (5,5).
							Point moveRI = newRIBase - oldRIBase;
							Point newRIOffset = (linkEntity as RouteInfomationText).Offset - moveRI;
							(linkEntity as RouteInfomationText).Offset = newRIOffset;

							Point leadLineOffset = (linkEntity as RouteInfomationText).LeadLineOffset - moveRI;
							(linkEntity as RouteInfomationText).LeadLineOffset = leadLineOffset;
						}
					}
					else if (type == typeof(MachineNumberLinked))
					{
                        // Linked machine numbers are removed rather than relinked.
                        linkEntity.Delete();
                    }
					else if (type == typeof(Measure))
					{
						ReplacementLinkingMeasure06000100(linkEntity, oldEntity, newEntity);
					}
					else
					{
						// 寸法、支持鋼材のカスタム文字列用リンクなど
						foreach (LinkageItem item in linkEntity.GetLinkageItems())
						{
							// Each item that pointed at the old entity is added again for the new
							// entity with the same name and parameters.
							if (item.ID == oldEntity.ID)
							{
								linkEntity.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Moves a measure's links from the replaced entity to its replacement, with the same
		/// names and parameters as the other linked entities get, and then updates the measure's
		/// W×H information, since the entity it measures has changed.
		/// </summary>
		private void ReplacementLinkingMeasure06000100(DbEntity linkEntity, DbEntity oldEntity, DbEntity newEntity)
		{
			Measure measure = linkEntity as Measure;
			if (measure == null)
			{
				GC.KeepAlive(this);
				return;
			}
			// GetLinkageItems hands copies, so re-adding an item under its name (which replaces
			// it) does not disturb the loop.
			foreach (LinkageItem item in measure.GetLinkageItems())
			{
				if (item.ID == oldEntity.ID)
				{
					measure.AddLinkageItem(item.Name, newEntity, item.Parameter1, item.Parameter2);
				}
			}
			// Runs after relinking, so the W×H information is computed from the replacement
			// entity.
			measure.UpdateWHInformation();
			GC.KeepAlive(this);
		}
        /// <summary>
        /// ブラケット／プレート６．０．０．０以前のブラケットから汎用に変換します。
        /// </summary>
        private DbEntities PlateAndBracketToGeneral06000100(CommonEntity oldEntity, PrimitiveList primList)
        {
			DbEntities newEntities = new DbEntities();
			// One group ID is shared by all entities built from the primitives, so they stay
			// together as a single group.
			uint newGroupID = GetNewGroupID();
            foreach (Primitive primitive in primList)
            {
				// A primitive may give several entities; any result that is not a CommonEntity is
				// dropped and never returned.
				foreach (DbEntity entity in CreateEntitiesPrimitiveBase(primitive).Values)
				{
					CommonEntity newEntity = entity as CommonEntity;
                    if (newEntity != null)
                    {
                        newEntity.LayerID = oldEntity.LayerID;
                        newEntity.ViewportName = oldEntity.ViewportName;
                        newEntity.GroupID = newGroupID;
                        newEntity.Paint = oldEntity.Paint;
                        newEntity.PenColor = oldEntity.PenColor;
                        newEntity.PenWidth = oldEntity.PenWidth;
                        newEntity.PenPattern = oldEntity.PenPattern;
                        newEntity.HatchStyle = oldEntity.HatchStyle;
                        newEntity.HatchPitch = oldEntity.HatchPitch;
                        newEntity.HatchWidth = oldEntity.HatchWidth;
                        newEntity.CGColor = oldEntity.CGColor;
                        newEntity.BaseFloor = oldEntity.BaseFloor;
                        newEntity.NonAggregate = oldEntity.NonAggregate;
                        newEntities.Add(entity);
                    }
                }
            }
			// ルートインフォメーションを汎用へ変換する。
            newEntities.Add(RouteInfomationTextToGeneral06000100(oldEntity));
			GC.KeepAlive(this);
			return newEntities;
		}
        /// <summary>
        /// 支持鋼材・アンカーボルトのレイヤが図面にない場合、既定のレイヤ情報から作成します。
        /// </summary>
        private void CreateSupportLayer060001000()
        {
			// The baseline is the selected layer set of the new-document settings for the current
			// sharing mode; only its two support and anchor-bolt keys are of interest.
			LayerCreateItems layerSet = Application.LocalSettingsData.GetNewDocumentDataForDatabaseConvert(Application.SharingSettings.SharingModeDocument).LayerCreateItems;
			LayerInfos layerInfos06000000 = layerSet.Items[layerSet.SelectedIndex].LayerInfos;
			StringCollection replaceNames = new StringCollection();
			foreach (string key in layerInfos06000000.Infos.Keys)
			{
				if (key == "\\支持鋼材" ||
					key == "\\アンカーボルト")
				{
					if (replaceNames.Contains(key) == false)
						replaceNames.Add(key);
				}
			}
			if (replaceNames.Count > 0)
			{
				// Collects the key names of layers the drawing already has, so existing layers are
				// not created twice.
				DbEntities layers = FindEntities(typeof(Layer));
				StringCollection drawnLayers = new StringCollection();
				foreach (DbEntity entity in layers)
				{
					Layer layer = entity as Layer;
					if (layer == null)
						continue;
					if (drawnLayers.Contains(layer.KeyName) == false)
						drawnLayers.Add(layer.KeyName);
				}
				LayerCreateItems info060001000 = new LayerCreateItems();
				string FileName = "LayerInfos.dat";
				// Layer definitions come from item 0 of the default LayerInfos.dat file.
				info060001000.Load(Application.Directories.DefaultLocalDataFiles + FileName);
				LayerInfos layerInfos060001000 = info060001000.Items[0].LayerInfos;
				LayerInfo info;
				uint layout = 0, option=0;
				foreach (string name in replaceNames)
				{
					// A layer is created only if the drawing lacks it and the default file defines
					// it; it is created with layout and option 0.
					if (drawnLayers.Contains(name))
						continue;
					if (layerInfos060001000.Infos.ContainsKey(name) == false)
						continue;
					info = layerInfos060001000.Infos[name];
					layout = option = 0;
					((Layer)this.CreateEntity(typeof(Layer))).SetLayerInfo(layout, option, info);
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// ルートインフォメーションテキストを汎用へ変換する。
		/// </summary>
		private DbEntities RouteInfomationTextToGeneral06000100(DbEntity oldEntity)
		{
			DbEntities result = new DbEntities();	// 変換後
			List<uint> ids = oldEntity.GetLinkedList();
			if (ids == null)
			{
				GC.KeepAlive(this);
				return result;
			}
			foreach (uint id in ids)
			{
				DbEntity entity = FindEntity(id);
				if (entity != null)
				{
					if (entity.GetType() == typeof(RouteInfomationText))
					{
						// A route-information text with no drawing surface is deleted instead of
						// converted.
						Drawing.IDrawingSurface surface = (entity as CommonEntity).OwnerDrawingSurface;
						if (surface == null)
						{
							entity.Delete();
							continue;
						}
						DbEntities tmpEntities = new DbEntities();
						ConvertRouteInfomationTextToGeneral(surface, (RouteInfomationText)entity, tmpEntities);
						// The original text is deleted only if the conversion produced entities;
						// otherwise it stays linked to the old entity.
						if (tmpEntities.Count > 0)
						{
							result.Add(tmpEntities);
							entity.Delete();
						}
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// 部材集計設定に既定の設定ファイルから配線の単位重量を追加します。
		/// </summary>
		private void AddWiringUnitWeight06000100()
		{
			ValleLia.Entities.Facility.ArticleMarkSetting ams = null;
			// Only the first ArticleMarkSetting entity found is updated.
			foreach (DbEntity entity in FindEntities(typeof(ValleLia.Entities.Facility.ArticleMarkSetting)))
			{
				ams = entity as ValleLia.Entities.Facility.ArticleMarkSetting;
				if (ams != null)
					break;
            }
			if (ams == null)
			{
				GC.KeepAlive(this);
				return;
			}
			// 三次元編集の内容
			ValleLia.Tools.ArticleMarkSetting desSetting = ams.Get();
            if (desSetting == null)
			{
				GC.KeepAlive(this);
				return;
            }
			ValleLia.Tools.ArticleMarkSetting newSetting = new ValleLia.Tools.ArticleMarkSetting();
			string FileName = "ArticleMarkSetting.dat";
			if (newSetting.Load(Application.Directories.DefaultLocalDataFiles + FileName) == false)
            {
				GC.KeepAlive(this);
				return;
			}
			// Wiring unit weights from the default file are merged into the drawing's setting, and
			// the result is written back to the entity with Set.
			desSetting.AddWiringUnitWeight06000100(newSetting);
			ams.Set(desSetting);

			GC.KeepAlive(this);
			return;
		}
	}
}
