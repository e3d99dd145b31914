/*
 * Turns imported CEQ items into drawing entities and parts data. Each method walks items.Values,
 * skips items whose kind flag is false, and stores what it builds back on the item (Facility.Box,
 * Diffuser.Entity, Machine.Entity and PartsItem), so later steps read it from there. The pipe step
 * reads cell.Entity on cell items, so cell entities must exist before it runs. Ducts and electric
 * boxes become chambers placed from the facility base point, normal and major vector. Machines get
 * a new user parts item that carries connection ports and properties parsed from comma-separated
 * rows. Duct failures are collected in items.ExceptionMessages instead of stopping the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

using SpreadsheetGear;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// Works in two passes. The first builds a map from the next item's CEQ number to (cell's
		/// CEQ number to chained point). The second moves each matching connect point onto that
		/// cell point. Example: cell C1 has a connect item to P5 whose chained point is (100,0,0),
		/// so dictPoint["P5"]["C1"] holds it, and P5's connect item whose NextCEQNo is "C1" gets
		/// Point (100,0,0). If one cell has two connect items to the same next item, Dictionary.Add
		/// throws ArgumentException.
		/// </summary>
		private void CEQImport_CreatePipe_ExpandRootToCell(CEQItems items)
		{
			Dictionary<string, Dictionary<string, Point>> dictPoint = new Dictionary<string, Dictionary<string, Point>>();

			foreach(CEQItem item in items.Values)
			{
				if(item.IsCellCode == false)
					continue;

				CEQCellItem cell = item.Facility.Cell;
				if(cell == null)
					continue;

				ValleLia.Entities.Facility.Cell facilityCell = cell.Entity;
				foreach(CEQConnectItem connectItem in cell.ConnectItems)
				{
					// When the cell entity has no chained item at this point and vector, nothing
					// is recorded, and the partner item keeps its original connect point.
					ChainedItem chainedItem = facilityCell.GetChainedItem(connectItem.Point, connectItem.Vector);
					if(chainedItem == null)
						continue;

					if(dictPoint.ContainsKey(connectItem.NextCEQNo) == false)
						dictPoint.Add(connectItem.NextCEQNo, new Dictionary<string, Point>());

					dictPoint[connectItem.NextCEQNo].Add(item.CEQNo, chainedItem.Point);
				}
			}

			foreach(CEQItem item in items.Values)
			{
				if(dictPoint.ContainsKey(item.CEQNo) == false)
					continue;

				Dictionary<string, Point> dict = dictPoint[item.CEQNo];
				CEQConnectItem[] connectItems = item.Facility.ConnectItems;
				// Slots can be null, for example after the electric step clears them, so they are
				// skipped.
				for(int i = 0; i < connectItems.Length; i++)
				{
					CEQConnectItem connectItem = connectItems[i];
					if(connectItem == null)
						continue;

					if(dict.ContainsKey(connectItem.NextCEQNo) == false)
						continue;

					Point pt = dict[connectItem.NextCEQNo];
					connectItem.Point = pt;
				}
			}
		}

		/// <summary>
		/// Builds box or chamber entities for duct items. Any exception is logged per item, and the
		/// loop moves on to the next item.
		/// </summary>
		private void CEQImport_CreateDuct(CEQItems items, PaintFlags paintFlag)
		{
			foreach(CEQItem item in items.Values)
			{
				if(item.IsDuctItem == false)
					continue;

				try
				{
					// Only codes 0702 (box) and 0703 (chamber) produce an entity. Other duct items
					// are left without a Box.
					if(item.BECode != "0702" && item.BECode != "0703")
						continue;

					// LA, WA and HA become width, height and depth. Their largest value also picks
					// the size range below.
					double La = item.Duct.ShapeDatas.get_Double("LA");
					double WA = item.Duct.ShapeDatas.get_Double("WA");
					double HA = item.Duct.ShapeDatas.get_Double("HA");

					Point BreakPoint = new Point();
					BreakPoint = item.Facility.BasePoint;
					Chamber facilityDuct = (ValleLia.Entities.Facility.Chamber)CreateEntity(typeof(ValleLia.Entities.Facility.Chamber));
					facilityDuct.LayerID = item.LayerID;
					facilityDuct.PenColor = 0;
					facilityDuct.PenWidth = 0;
					facilityDuct.Paint = paintFlag;

					string beCode = item.BECode;
					facilityDuct.set_PartsSystemData("CEQCodeNo", item.CEQNo + " : " + beCode);

					PartsID partsID = null;
					if(item.BECode == "0702")
					{
						facilityDuct.EntityTypeName = "Facility.Chamber.Box";
						partsID = PartsID.GetDuctBoxFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage);
					}
					else
					{
						facilityDuct.EntityTypeName = "Facility.Chamber.Chamber";
						partsID = PartsID.GetDuctChamberFolderPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage);
					}

					double lwh = System.Math.Max(La, System.Math.Max(WA, HA));

					PartsFolder partsFolder = CachePartsSheets.GetPartsFolder(partsID);
					if(partsFolder != null)
					{
						foreach(string itemID in partsFolder.ItemIDs)
						{
							// Item IDs are read as "from～to" ranges. IDs with no separator, or
							// with it in the first position, are skipped. An upper bound that
							// converts to 0 counts as unbounded. Example: lwh 650 matches
							// "500～800". The first match in folder order wins. If nothing matches,
							// ItemID stays as GetPartsIDByLanguage returned it.
							int n = itemID.IndexOf("～");
							if(n <= 0)
								continue;

							double str_from = StringConvert.ToDouble(itemID.Substring(0, n));
							double str_to = StringConvert.ToDouble(itemID.Substring(n + 1));
							if(str_to == 0)
								str_to = double.MaxValue;

							if(str_from <= lwh && lwh <= str_to)
							{
								partsID.ItemID = itemID;
								break;
							}
						}
					}

					facilityDuct.PartsID = partsID;
					facilityDuct.WidthSize = La;
					facilityDuct.HeightSize = WA;
					facilityDuct.DepthSize = HA;

					// FG equal to 1 turns insulation on with a thickness of 20. Any other value
					// means no insulation and a thickness of 0.
					byte insulationCategory = (byte)(item.Duct.ShapeDatas.get_Int32("FG") == 1 ? 1 : 0);
					facilityDuct.IsInsulation = (insulationCategory == 1 ? true : false);
					facilityDuct.InsulationType = false;
					double insulationThick = item.Duct.ShapeDatas.get_Int32("FG") == 1 ? 20.0 : 0;
					facilityDuct.InsulationThickness = insulationThick;

					double th = item.Duct.Thickness2;
					// T16 is set when the thickness is at least 1.5, with near values counted by
					// Calc.IsNearValue. This method never sets it back to false.
					if(th > 1.5 || Calc.IsNearValue(th, 1.5))
						facilityDuct.T16 = true;

					CEQFacilityItem facilityItem = item.Facility;
					// Flips the normal so its Z is not negative. This changes the item's own
					// facility normal, so later readers see the flipped vector.
					if(facilityItem.NormalVector.Z < 0)
						facilityItem.NormalVector *= -1.0;

					PartsAlignmentInfo alignment = new PartsAlignmentInfo();
					alignment.Scale = 1;
					alignment.Vector = facilityItem.MajorVector;
					alignment.Normal = facilityItem.NormalVector;
					// Moves the placement point half the depth against the normal. Example: base
					// (0,0,1000), normal (0,0,1) and HA 400 give (0,0,800).
					Point pt = alignment.Normal * (HA * 0.5);
					Point p = BreakPoint - pt;
					alignment.Point = p;
					facilityDuct.PartsAlignmentInfo = alignment;
					facilityDuct.BaseFloorName = item.IfcBaseFloor;
					facilityDuct.AirVolume = item.Duct.AirVolume;
					facilityDuct.AirVolumeInput = item.Duct.AirVolume;
					// A new CEQBoxItem replaces any box already on the facility.
					item.Facility.Box = new CEQBoxItem();
					item.Facility.Box.Entity = facilityDuct;
				}
				catch(Exception ex)
				{
					items.ExceptionMessages.Add("作成エラー:" + item.CEQNo + "[" + item.BECode + "] " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Only creates a diffuser entity and sets its paint. No size, alignment or layer is set
		/// here.
		/// </summary>
		private void CEQImport_CreateDiffuser(CEQItems items, PaintFlags paintFlag)
		{
			foreach(CEQItem item in items.Values)
			{
				if(item.IsDiffuserItem == false)
					continue;
				ValleLia.Entities.Facility.Diffuser facilityDiffuser = (ValleLia.Entities.Facility.Diffuser)CreateEntity(typeof(ValleLia.Entities.Facility.Diffuser));
				facilityDiffuser.Paint = paintFlag;
				item.Diffuser.Entity = facilityDiffuser;
			}
		}

		/// <summary>
		/// Builds electric box chambers for type "B" items at level 2 with S from 14 to 18
		/// inclusive. Other electric items are skipped.
		/// </summary>
		private void CEQImport_CreateElectric(CEQItems items, PaintFlags paintFlag)
		{
			foreach(CEQItem item in items.Values)
			{
				if(item.IsElectricItem == false)
					continue;
				if(item.BECodeT != "B" || item.BECodeL != 2)
					continue;
				int s = item.BECodeS;
				if(s < 14 || 18 < s)
					continue;

				// Empties every connect slot, so these items take no part in the connect-point
				// rewrite.
				for(int i = 0; i < item.Facility.ConnectItems.Length; i++)
				{
					item.Facility.ConnectItems[i] = null;
				}

				// W and H fall back to 0 when absent, which gives a zero-sized box.
				double w = item.Electric.ShapeDatas.GetDouble("W", 0);
				double h = item.Electric.ShapeDatas.GetDouble("H", 0);

				Chamber facilityElectric = (ValleLia.Entities.Facility.Chamber)CreateEntity(typeof(ValleLia.Entities.Facility.Chamber));
				facilityElectric.PenColor = 0;
				facilityElectric.PenWidth = 0;
				facilityElectric.Paint = paintFlag;
				string beCode = item.BECode;
				facilityElectric.set_PartsSystemData("CEQCodeNo", item.CEQNo + " : " + beCode);
				facilityElectric.EntityTypeName = "Facility.Chamber.ElBox";
				facilityElectric.PartsID = PartsID.GetElBoxPartsID().GetPartsIDByLanguage(items.File.SpotPartsTreeLanguage);
				facilityElectric.WidthSize = w;
				// Width and height are both W, so the footprint is square, and depth is H.
				facilityElectric.HeightSize = w;
				facilityElectric.DepthSize = h;
				facilityElectric.IsInsulation = false;
				facilityElectric.InsulationType = false;
				facilityElectric.set_Data(5, 0.0);

				CEQFacilityItem facilityItem = item.Facility;
				if(facilityItem.NormalVector.Z < 0)
					facilityItem.NormalVector *= -1.0;

				PartsAlignmentInfo alignment = new PartsAlignmentInfo();
				alignment.Scale = 1;
				alignment.Vector = facilityItem.MajorVector;
				alignment.Normal = facilityItem.NormalVector;
				// The point moves half of H against the normal, then half of W along the major
				// vector. Example: base (0,0,0), normal (0,0,1), major (1,0,0), W 300 and H 200
				// give (0,0,-100) and then (150,0,-100).
				Point pt = alignment.Normal * (h * 0.5);
				Point p = facilityItem.BasePoint - pt;
				alignment.Point = p;

				Point t = alignment.Vector * (w * 0.5);
				alignment.Point += t;

				facilityElectric.PartsAlignmentInfo = alignment;
				item.Facility.Box = new CEQBoxItem();
				item.Facility.Box.Entity = facilityElectric;
			}
		}

		/// <summary>
		/// Creates, for each machine item, a new user parts item plus a UserPart entity that refers
		/// to it. Port geometry and property rows are copied in from the machine data.
		/// </summary>
		private void CEQImport_CreateMachine(CEQItems items, PaintFlags paintFlag)
		{
			foreach(CEQItem item in items.Values)
			{
				if(item.IsMachineItem == false)
					continue;

				PartsItem partsItem = database.CachePartsSheets.CreateUserParts(GUID.NewID, true);
				partsItem.PropertyDatasReferrer.SetData("IsAggregate", "True", "", PartsDataTypes.ReadWrite);

				// The name is cleared first and then set to SystemName further down. A NAME2 row
				// or light data can overwrite it later.
				partsItem.PropertyDatasReferrer.SetData("名称", "", "", PartsDataTypes.ReadWrite);
				partsItem.ItemName = "";

				PartsChainedItems chainedItems = new PartsChainedItems();
				CEQFacilityItem facilityItem = item.Facility;
				Point basePt = facilityItem.BasePoint;
				// The matrix maps into the plane of the reversed normal and the major vector.
				// Ports are shifted by basePt and then transformed, which stores them in
				// part-local coordinates.
				Matrix mat = Matrix.ToPlane(-facilityItem.NormalVector, item.Facility.MajorVector);

				// Numbering runs on from duct ports to pipe ports. For example, 2 duct and 3 pipe
				// ports are numbered 1 to 5. A port that yields null does not use up a number.
				int no = 1;
				for(int i = 0; i < 2; i++)
				{
					List<string> ports;
					if(i == 0)
						ports = item.Machine.PortsDuct;
					else
						ports = item.Machine.PortsPipe;

					for(int n = 0; n < ports.Count; n++)
					{
						PartsChainedItem chained = items.File.CEQImport_CreatePartsChainedItem(no, (i == 0), ports[n]);
						if(chained == null)
							continue;

						CEQConnectItem connectItem = new CEQConnectItem(item, no);
						// The connect item takes the world-space point before chained.Point is
						// shifted and transformed in place.
						connectItem.Point = chained.Point;
						item.Machine.ConnectItems.Add(connectItem);

						chained.Point -= basePt;

						chained.Point *= mat;
						chained.Vector *= mat;
						chained.Normal *= mat;

						chainedItems.Add(chained);
						no++;
					}
				}

				partsItem.ChainedItems.AddRange(chainedItems);

				string temporaryKey = partsItem.FullID + "\\" + partsItem.SheetRevisionID;
				database.AddPartsItemToTemporary(temporaryKey);

				List<string> itemInfoDatas = new List<string>();

				List<string> propertyDatas = item.Machine.PropertyDatas;
				if(propertyDatas != null)
					itemInfoDatas.AddRange(propertyDatas);

				List<string> tableDatas = item.Machine.TableDatas;
				if(tableDatas != null)
					itemInfoDatas.AddRange(tableDatas);

				partsItem.PropertyDatasReferrer.SetData("名称", item.Facility.SystemName, "", PartsDataTypes.ReadWrite);

				foreach(string row in itemInfoDatas)
				{
					// Each row is read as code, value, alternate name, unit, split on commas.
					// Missing columns become empty strings, and the unit is converted through the
					// stem table.
					string[] columns = row.Split(new char[] { ',' });

					string infoNo;
					if(0 < columns.Length)
						infoNo = columns[0].Trim();
					else
						infoNo = "";

					string s1;
					if(1 < columns.Length)
						s1 = columns[1].Trim();
					else
						s1 = "";

					string s2;
					if(2 < columns.Length)
						s2 = columns[2].Trim();
					else
						s2 = "";

					string s3;
					if(3 < columns.Length)
						s3 = columns[3].Trim();
					else
						s3 = "";

					s3 = Application.StemTable.GetUnitName(s3);

					if(string.IsNullOrEmpty(infoNo))
						continue;

					switch(infoNo)
					{
						case "NAME1":
							partsItem.ItemName = s1;
							break;

						case "NAME2":
							partsItem.PropertyDatasReferrer.SetData("名称", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "MAKERCODE":
							partsItem.PropertyDatasReferrer.SetData("メーカーコード", s1, s3, PartsDataTypes.ReadWrite, infoNo);
							string makerName = Application.StemTable.GetMakerName(s1);
							partsItem.PropertyDatasReferrer.SetData("メーカー名", makerName, s3, PartsDataTypes.ReadWrite);
							break;

						case "SPVER":
							// Here continue skips straight to the next row, so SPVER rows set
							// nothing.
							continue;

						case "CGRYCODE":
							partsItem.StemCategoryCode = s1;
							string groupKey = null;
							string category2 = null;
							string category3 = null;
							// Aggregate group data goes on the parent folder only when the
							// category lookup succeeds.
							if(Application.StemTable.GetCategoryName(s1, ref groupKey, ref category2, ref category3))
							{
								string v1 = Application.StemTable.GetAggregateGroupKey(groupKey);
								string v2;

								v2 = "";
								partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroupKey", v1, v2, PartsDataTypes.ReadWrite);

								v2 = "";
								partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup1", groupKey, v2, PartsDataTypes.ReadWrite);

								v2 = "";
								partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup2", category2, v2, PartsDataTypes.ReadWrite);

								v2 = "";
								partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup3", category3, v2, PartsDataTypes.ReadWrite);
							}
							break;

						case "route_sign":
							partsItem.PropertyDatasReferrer.SetData("系統記号", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "route_name":
							partsItem.PropertyDatasReferrer.SetData("系統名称", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "note":
							partsItem.PropertyDatasReferrer.SetData("特記", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "quantity":
							partsItem.PropertyDatasReferrer.SetData("数量", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "unit":
							partsItem.PropertyDatasReferrer.SetData("単位", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "unit_price":
							partsItem.PropertyDatasReferrer.SetData("単価", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "amount_of_money":
							partsItem.PropertyDatasReferrer.SetData("金額", s1, s3, PartsDataTypes.ReadWrite);
							break;

						case "CI-net_code":
							partsItem.PropertyDatasReferrer.SetData("CI-netコード", s1, s3, PartsDataTypes.ReadWrite);
							break;

						// The key name is chosen in this order: the stem table info name with
						// half-width and full-width spaces removed, then the alternate name, then
						// the code. A non-empty alternate name wins when PsetVersion is 2.0 or
						// more and FlagLoadUsingPsetName is set.
						default:
							StemTable stemTable = Application.StemTable;
							string infoName = "";
							bool isPsetGet = false;
							if(stemTable != null)
							{
								infoName = stemTable.GetInfoName(infoNo);
								if(string.IsNullOrEmpty(infoName) == false)
								{
									string empty = "";
									string space = "　";

									infoName = infoName.Replace(" ", empty).Replace(space, empty);
									isPsetGet = true;
								}
							}

							if(string.IsNullOrEmpty(infoName))
								infoName = s2;

							if(string.IsNullOrEmpty(infoName))
								infoName = infoNo;

							if(string.IsNullOrEmpty(s2) == false)
							{
								CEQImportFile file = items.File;
								if(file.PsetVersion >= 2.0 && file.FlagLoadUsingPsetName)
									infoName = s2;
							}

							string key = infoName;

							// Loop 0 tries the bare name, then "Name(1)", "Name(2)" and so on. If
							// names up to "Name(999)" all exist, that last key is overwritten.
							for(int loop = 0; loop < 1000; loop++)
							{
								if(loop > 0)
								{
									key = ")";
									key = infoName + "(" + loop + key;
								}

								if(partsItem.PropertyDatasReferrer.Contains(key) == false)
									break;
							}

							// The code is passed with the value only when the name came from the
							// stem table.
							if(isPsetGet)
								partsItem.PropertyDatasReferrer.SetData(key, s1, s3, PartsDataTypes.ReadWrite, infoNo);
							else
								partsItem.PropertyDatasReferrer.SetData(key, s1, s3, PartsDataTypes.ReadWrite);

							break;
					}
				}

				// Light distribution data overrides the name, model, maker and category with fixed
				// values. Load is converted from W to kW, so 45 W becomes "0.045".
				LightDistributionData light = item.Machine.LightDistributionData;
				if(light != null)
				{
					partsItem.PropertyDatasReferrer.SetData("IsAggregate", "True", "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("名称", light.Name2, "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("型番", light.Name1, "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("メーカー名", "パナソニック株式会社", "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("電気_負荷容量[kW]", (light.All_Wat / 1000.0).ToString(), "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("UseElLoadCapacityW", "TRUE", "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("Lp_Key", light.UniqueKey, "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("Lp_Maker", "パナソニック株式会社", "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("Lp_ProtectData", "True", "", PartsDataTypes.ReadWrite);
					partsItem.PropertyDatasReferrer.SetData("AttachmentAngle", "-90", "", PartsDataTypes.ReadWrite);

					partsItem.StemCategoryCode = "40300000000000";
					partsItem.ItemName = light.Name2;
					partsItem.PartsCode = light.Name1;
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroupKey", "Luminaire", "", PartsDataTypes.ReadWrite);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup1", "パナソニック", "", PartsDataTypes.ReadWrite);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup2", light.Name3, "", PartsDataTypes.ReadWrite);
					partsItem.ParentFolder.PropertyDatasReferrer.SetData("AggregateGroup3", light.Name2, "", PartsDataTypes.ReadWrite);
				}

				PartsAlignmentInfo alignment = new PartsAlignmentInfo();
				alignment.Point = facilityItem.BasePoint;
				alignment.Scale = 1;
				alignment.Vector = facilityItem.MajorVector;
				// The normal is reversed, matching the plane used to transform the ports.
				Point normal = -facilityItem.NormalVector;
				alignment.Normal = normal;

				UserPart facilityUserPart = (ValleLia.Entities.Facility.UserPart)CreateEntity(typeof(ValleLia.Entities.Facility.UserPart));
				facilityUserPart.PartsAlignmentInfo = alignment;
				facilityUserPart.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
				facilityUserPart.BaseFloorName = item.IfcBaseFloor;
				facilityUserPart.LayerID = item.LayerID;
				facilityUserPart.Paint = paintFlag;
				item.Machine.Entity = facilityUserPart;
				item.Machine.PartsItem = partsItem;
				// The entity is linked to the new parts item by ID and revision, and its
				// properties cache is seeded from the same property data.
				facilityUserPart.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
				facilityUserPart.SetPropertiesCache(partsItem.PropertyDatasReferrer);

				facilityUserPart.SetParameter("PartsCode", item.Facility.SystemNo);
				facilityUserPart.SetParameter("PartsSubCode", item.Machine.PartsNo);

				// The emergency lighting flag is set only when light data exists. Otherwise it is
				// left untouched.
				if(light != null)
					facilityUserPart.IsEmergencyLighting = light.EmergencyLighting;

				facilityUserPart.IFCPartsID = partsItem.PartsID.FullID;
			}
		}
	}
}
