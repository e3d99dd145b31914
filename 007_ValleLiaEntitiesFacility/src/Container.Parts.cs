/*
 * Turns imported CEQ items into container nodes and picks the library part each item should use.
 * The node builders for each item kind (diffuser, electric route, electric box or point, machine)
 * copy item data onto the entity or node, then call CreateNode or CreateRouteNode and tie the
 * entity back to this container through its ID. The part pickers for pipe, duct, diffuser and
 * electric items start from a candidate list and narrow it by size, angle, differing-size count or
 * material, falling back to the first candidate. CEQ_CreatePurpose builds a Purpose whose name
 * does not clash with existing ones. CEQ_GetNextOtherItem walks connections recursively, sharing a
 * collection of visited item numbers across calls.
 */
using System;
using System.Collections.Generic;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Builds the node for a diffuser item. When no part item matches the id, or
		/// CEQDiffuser_SetParameter fails, it deletes the entity, clears item.Diffuser.Entity and
		/// returns null. When IsGallery2 is true it returns null but keeps the entity.
		/// </summary>
		private ContainerNode CEQDiffuser_CreateNode(CEQItem item)
		{
			// 空間にパーツを追加
			Diffuser entity = item.Diffuser.Entity;
			// Works on a copy of the facility part id. For BECodeL 107 only its ItemID is
			// replaced, chosen by the purpose name; any purpose name other than the first two
			// falls to the last branch.
			PartsID id = new PartsID(item.Facility.Parts.PartsID);
			if (item.BECodeL == 107)    // ガラリ
			{
				if (item.Facility.Purpose.Name == "外気")
				{
					id.ItemID = "外気ガラリ";
				}
				else if (item.Facility.Purpose.Name == "排気")
				{
					id.ItemID = "排気ガラリ";
				}
				else
				{
					id.ItemID = "給気ガラリ";
				}
			}
			// A null result means the library has no such part, so the entity is removed rather
			// than left without a part.
			PartsItem partsItem = GetPartsItem(id);
			if(partsItem == null)
			{
				entity.Delete();
				item.Diffuser.Entity = null;
				// KeepAlive keeps this container reachable up to this point; each return path in
				// these methods repeats it.
				System.GC.KeepAlive(this);
				return null;
			}
			entity.PenColor = 0;
			entity.PenWidth = 0;
			//表示シンボル
			entity.set_PartsSystemData("CEQCodeNo", item.CEQNo + " : " + item.BECode);
			entity.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
			entity.PartsID = partsItem.PartsID;
			entity.BaseFloorName = item.IfcBaseFloor;
			// Both the working and the input air volume start from the item's air volume.
			entity.AirVolume = item.Diffuser.AirVolume;
			entity.AirVolumeInput = item.Diffuser.AirVolume;
			// Runs after the part id and base properties are set, so the parameter step sees them.
			if(!entity.CEQDiffuser_SetParameter(item))
			{
				entity.Delete();
				item.Diffuser.Entity = null;
				System.GC.KeepAlive(this);
				return null;
			}
			if(entity.IsGallery2())
			{
				System.GC.KeepAlive(this);
				return null;
			}
			ContainerNode n;
			CEQFacilityItem facility = item.Facility;
			PartsSubSet subSet = facility.PartsSubSet;
			Purpose purpose = facility.Purpose;
			// The node takes the entity's ID, and the entity records this container's ID and the
			// purpose ID, so each side can find the other.
			n = CreateNode(purpose.ID, subSet.ID, entity);
			n.ID = item.Diffuser.Entity.ID;
			entity.ContainerID = ID;
			entity.PurposeID = item.Facility.Purpose.ID;
			System.GC.KeepAlive(this);
			return n;
		}
		/// <summary>
		/// Builds a route node running from the first connect item to the second. The item must
		/// have at least two connect items, and the subset at least one pipe.
		/// </summary>
		private ContainerNode CEQElectricA_CreateNode(CEQItem item)
		{
			CEQFacilityItem facility = item.Facility;
			// 空間にパーツを追加
			string shapeName = null;
			facility.PartsSubSet.Pipes[0].GetShapeTypeFromAssembly(ref shapeName);
			CEQConnectItem[] cItems = facility.ConnectItems;
			CEQConnectItem connectItemB = cItems[1];
			CEQConnectItem connectItemA = cItems[0];
			PartsSubSet subSet = facility.PartsSubSet;
			Purpose purpose = facility.Purpose;
			ContainerNode n;
			n = CreateRouteNode(purpose.ID, subSet.ID, 
				connectItemA.Point, connectItemB.Point,
				facility.MajorVector, shapeName);
			// LowerNormal is taken from NormalVector only when it is not parallel to MajorVector;
			// otherwise the value CreateRouteNode set stays.
			if (!facility.MajorVector.IsParallel(facility.NormalVector))
			{
				n.Movement.LowerNormal = facility.NormalVector;
			}
			// サイズセット
			CEQElectricItem element = item.Electric;
			Size size = new Size();
			// The category comes from the first subset test that matches; if none matches,
			// Category is left unset.
			if (facility.PartsSubSet.IsElRack())
			{
				size.Category = "ケーブルラック系";

				// For racks, the lower normal is flipped when its negation is near the shape value
				// "V".
				var pointV = element.ShapeDatas.get_Point("V");
				var vectorN = n.Movement.LowerNormal * -1;
				if (vectorN.IsNear(pointV))
				{
					var m = n.Movement;
					m.LowerNormal = m.LowerNormal * -1;
				}
			}
			else if (facility.PartsSubSet.IsElBusduct())
			{
				size.Category = "バスダクト系";
			}
			else if (facility.PartsSubSet.IsElLaceway())
			{
				size.Category = "レースウェイ系";
			}
			else if (facility.PartsSubSet.IsElDuct())
			{
				size.Category = "ケーブルダクト系";
			}
			else if (facility.PartsSubSet.IsElPipeThick())
			{
				size.Category = "厚鋼電線管系";
			}
			else if (facility.PartsSubSet.IsElPipeThin())
			{
				size.Category = "薄鋼電線管系";
			}
			else if (facility.PartsSubSet.IsElFlexibleFreeSizePipe())
			{
				size.Category = "電気可とう管系";
			}
			// For pipe subsets the size is the first comma-separated value of "DA", used for both
			// dimensions; for example "28,34" gives 28 and 28. Except for flexible free-size pipe,
			// that value is then replaced by the ItemID of the size FindPipeSize returns, snapping
			// it to a listed size.
			if (facility.PartsSubSet.IsElPipe())
			{
				string SizeA = element.ShapeDatas.get_String("DA");
				string[] sizes = SizeA.Split(new char[] { ',' });
				size.Value1 = StringConvert.ToDouble(sizes[0]);
				size.Value2 = size.Value1;
				if (!facility.PartsSubSet.IsElFlexibleFreeSizePipe())
				{
					PartsID id = facility.PartsSubSet.FindPipeSize(size);
					size.Value1 = StringConvert.ToDouble(id.ItemID);
					size.Value2 = size.Value1;
				}
			}
			else
			{
				// Non-pipe subsets take width and height from the "W" and "H" shape values.
				size.Value1 = element.ShapeDatas.get_Double("W");
				size.Value2 = element.ShapeDatas.get_Double("H");
			}

			n.SetWorkSize(size);
			string partsID = facility.Parts.PartsID;
			n.WorkPath.Push(partsID);
			System.GC.KeepAlive(this);
			return n;
		}
		/// <summary>
		/// For a box item, a node is made only when the box has connect items; otherwise the method
		/// returns null. A non-box item gets a node at NodeBasePoint that carries the part id and
		/// the duct parameters.
		/// </summary>
		private ContainerNode CEQElectricB_CreateNode(CEQItem item)
		{
			CEQElectricItem element = item.Electric;
			CEQFacilityItem facility = item.Facility;
			ContainerNode n = null;
			if (item.IsBox)
			{
				if (0 < item.Facility.Box.ConnectItems.Count)
				{
					Chamber entity = facility.Box.Entity;
					PartsSubSet subSet = facility.PartsSubSet;
					Purpose purpose = facility.Purpose;
					n = CreateNode(purpose.ID, subSet.ID, entity);
					n.ID = item.Facility.Box.Entity.ID;
					item.Facility.Box.Entity.ContainerID = this.ID;
					item.Facility.Box.Entity.PurposeID = facility.Purpose.ID;
				}
			}
			else
			{
				PartsSubSet subSet = facility.PartsSubSet;
				Purpose purpose = facility.Purpose;
				n = CreateNode(purpose.ID, subSet.ID, facility.NodeBasePoint);
				string partsID = facility.Parts.PartsID;
				n.WorkPath.Push(partsID);
				n.WorkDuctParameter = element.Parameters;
			}
			System.GC.KeepAlive(this);
			return n;
		}
		private ContainerNode CEQMachine_CreateNode(CEQItem item)
		{
			UserPart entity = item.Machine.Entity;
			// Machines are added with purpose and subset IDs of 0.
			ContainerNode n = CreateNode(0, 0, entity);
			n.ID = item.Machine.Entity.ID;
			entity.ContainerID = ID;
			System.GC.KeepAlive(this);
			return n;
		}
		/// <summary>
		/// Picks the pipe part for an item. It returns null when the file holds no parts for the
		/// code.
		/// </summary>
		private CEQParts CEQPipe_GetParts(CEQItems items, CEQItem item)
		{
			CEQPartsList result = null;
			CEQParts closeParts = null;

			// パーツの抽出
			string BECode = item.BECode;
			// For these four codes the refrigerant count, when it is 1 to 3, becomes a suffix; for
			// example "A050104" with 2 refrigerants looks up "A050104-2". Any other count leaves
			// the code unchanged.
			if (BECode == "A050104" || BECode == "A050204" || BECode == "A050211" || BECode == "A050221")
			{
				int refrigerantCount = item.GetRefrigerantCount();
				if (refrigerantCount == 1)
				{
					BECode = BECode + "-1";
				}
				else if (refrigerantCount == 2)
				{
					BECode = BECode + "-2";
				}
				else if (refrigerantCount == 3)
				{
					BECode = BECode + "-3";
				}
			}
			if (items.File.TryGetParts(item.ItemType, BECode, ref result) && result != null && 0 < result.Count)
			{
				// For items loaded this way, a non-empty mapping list replaces the file's
				// candidate list.
				if (item.IsRevitLoad)
				{
					var parts = item.MappingPartsList;
					if(parts != null && 0 < parts.Count)
					{
						result = item.MappingPartsList;
					}
				}
				closeParts = result[0];
				if (1 < result.Count)
				{
					CEQPipeItem pipe = item.Pipe;
					// maxSize is the largest of Size1, or 0 when Size1 is empty.
					double maxSize = 0;
					if (0 < pipe.Size1.Count)
					{
						int index = 0;
						do
						{
							maxSize = System.Math.Max(maxSize, pipe.Size1[index]);
							index = index + 1;
						}
						while (index < pipe.Size1.Count);
					}
					// A count of 0, which route codes always get, lets any DifferentSize match.
					int count;
					if (!item.IsRouteCode)
					{
						count = CEQPipe_GetDifferentCount(item);
					}
					else
					{
						count = 0;
					}
					// Takes the first candidate whose size range fits. A positive MaxSize requires
					// maxSize <= MaxSize; otherwise a non-positive MinSize accepts, and a positive
					// one requires maxSize >= MinSize. For example, with maxSize 40 and candidates
					// with MaxSize 25 and 50, the second is chosen. With no match, result[0]
					// stays.
					foreach (CEQParts current in result)
					{
						if (count == 0 || current.DifferentSize == count)
						{
							if (current.MaxSize > 0.0)
							{
								if (maxSize <= current.MaxSize)
								{
									closeParts = current;
									break;
								}
							}
							else
							{
								if (!(current.MinSize > 0.0))
								{
									closeParts = current;
									break;
								}
								if (maxSize >= current.MinSize)
								{
									closeParts = current;
									break;
								}
							}
						}
					}
					// When two or more candidates share the chosen one's DifferentSize, MaxSize
					// and MinSize, the first of them whose sizes exist for this pipe replaces it.
					if (closeParts != null)
					{
						List<CEQParts> list = new List<CEQParts>();
						foreach (CEQParts sameParts in result)
						{
							if (closeParts.DifferentSize == sameParts.DifferentSize && closeParts.MaxSize == sameParts.MaxSize && closeParts.MinSize == sameParts.MinSize)
							{
								list.Add(sameParts);
							}
						}
						if (list.Count >= 2)
						{
							foreach (CEQParts eqParts in list)
							{
								if (CEQPipe_IsExistPartsSize(eqParts, item.Pipe))
								{
									closeParts = eqParts;
									break;
								}
							}
						}
					}
				}
			}
			// The part is cloned before its folder ID is changed, so the entry in the shared list
			// stays as it was. The folder is chosen by DrainHopperSizeD and the code; for example
			// 65 with "D210901" gives "101". Sizes not listed keep the cloned folder.
			if (closeParts != null && (item.BECode == "D210901" || item.BECode == "D210902"))
			{
				closeParts = closeParts.Clone();
				PartsID id = closeParts.GetPartsID();
				double drainHopperSizeD = item.Pipe.DrainHopperSizeD;
				if (drainHopperSizeD == 50.0)
				{
					id.FolderID = item.BECode == "D210901" ? "100" : "109";
				}
				else if (drainHopperSizeD == 65.0)
				{
					id.FolderID = item.BECode == "D210901" ? "101" : "110";
				}
				else if (drainHopperSizeD == 80.0)
				{
					id.FolderID = item.BECode == "D210901" ? "102" : "111";
				}
				else if (drainHopperSizeD == 100.0)
				{
					id.FolderID = item.BECode == "D210901" ? "103" : "112";
				}
				else if (drainHopperSizeD == 125.0)
				{
					id.FolderID = item.BECode == "D210901" ? "104" : "113";
				}
				else if (drainHopperSizeD == 150.0)
				{
					id.FolderID = item.BECode == "D210901" ? "105" : "114";
				}
				else if (drainHopperSizeD == 200.0)
				{
					id.FolderID = item.BECode == "D210901" ? "106" : "115";
				}
				else if (drainHopperSizeD == 250.0)
				{
					id.FolderID = item.BECode == "D210901" ? "107" : "116";
				}
				else if (drainHopperSizeD == 300.0)
				{
					id.FolderID = "108";
				}
				closeParts.PartsID = id.FolderFullID;
			}
			System.GC.KeepAlive(this);
			return closeParts;
		}
		/// <summary>
		/// Picks the duct part. It narrows the list only when there is more than one candidate and
		/// the item is not a route code, and returns null on an empty list.
		/// </summary>
		private CEQParts CEQDuct_GetParts(CEQItems items, CEQItem item)
		{
			List<CEQParts> parts = CEQ_GetPartsList(items, item);
			if(parts != null && parts.Count > 0)
			{
				CEQParts result = parts[0];
				if (1 < parts.Count && !item.IsRouteCode)
				{
					CEQDuctItem duct = item.Duct;
					switch(item.BECodeL)
					{
					case 11:       // 角ダクト
						// Among candidates with a positive angle, takes the first whose distance
						// from "RA" is no worse than the current result's and whose size range
						// fits "DA", using the same range rules as the pipe picker. For example,
						// with "RA" 90 and result[0] at angle 0, a 45-degree candidate qualifies
						// on angle.
						if(item.BECodeS != 2)    // フレキ角ダクト
						{
							double SA = duct.ShapeDatas.get_Double("DA");
							double R90 = duct.ShapeDatas.get_Double("RA");
							foreach (CEQParts current in parts)
							{
								if (current.Angle > 0.0)
								{
									double angle = current.Angle;
									double angleDiff = System.Math.Abs(angle - R90);
									if (angleDiff <= System.Math.Abs(result.Angle - R90))
									{
										if (current.MaxSize > 0.0)
										{
											if (SA <= current.MaxSize)
											{
												result = current;
												break;
											}
										}
										else
										{
											if (!(current.MinSize > 0.0))
											{
												result = current;
												break;
											}
											if (SA >= current.MinSize)
											{
												result = current;
												break;
											}
										}
									}
								}
							}
						}
						break;
					case 14:       // フランジ
					case 15:       // Ｇ＆Ｔフランジ
						{
							// Flange cases take the first candidate whose positive DifferentSize
							// equals the item's differing count. A count of 0 keeps the first
							// candidate.
							int differentCount = CEQDuct_GetDifferentCount(item);
							if (differentCount != 0)
							{
								foreach (CEQParts current in parts)
								{
									if (current.DifferentSize > 0 && current.DifferentSize == differentCount)
									{
										result = current;
										break;
									}
								}
							}
						}
						break;
					case 18:        // 丸ダクト
						{
							if (item.BECodeS == 4)  // スパイラルダクト
							{
								// The loop does not break, so the last candidate whose
								// DifferentSize equals the first connect item's ConnectCode wins.
								foreach (CEQParts checkParts in parts)
								{
									int type = item.Facility.ConnectItems[0].ConnectCode;
									if (checkParts.DifferentSize == type)
									{
										result = checkParts;
									}
								}
							}
						}
						break;
					}
				}
				System.GC.KeepAlive(this);
				return result;
			}
			System.GC.KeepAlive(this);
			return null;
		}
		/// <summary>
		/// Picks the diffuser part. User-set part names are tried first; if they give no part, the
		/// size-based fallback runs.
		/// </summary>
		private CEQParts CEQDiffuser_GetParts(CEQItems items, CEQItem item)
		{
			List<CEQParts> result = CEQ_GetPartsList(items, item);
			if (result != null && result.Count > 0)
			{
				CEQParts diffuserParts = null;
				try
				{
					string[] partsNames = item.Diffuser.PartsNames;
					if (partsNames != null)
					{
						int itemS = item.BECodeS;
						if (itemS > 0)
						{
							int itemL = item.BECodeL;

							// ユーザー設定
							string str;
							// 製品型番
							if (itemL == 101 || itemL == 102 || itemL == 104
								|| (itemL == 105 && itemS == 2))
							{
								// A name of "#" followed by a number selects the first candidate
								// whose ItemID, after its first character, gives a size at least
								// that large; if none does, it selects the last candidate with a
								// positive size. For example, "#200" with 150, 200 and 250 selects
								// 200.
								str = partsNames[1];
								if (str.StartsWith("#") && str.Length > 1)
								{
									double size = StringConvert.ToDouble(str.Substring(1));
									if (size > 0.0)
									{
										foreach (CEQParts eqParts in result)
										{
											double size2 = StringConvert.ToDouble(eqParts.GetPartsID().ItemID.Substring(1));
											if (size2 > 0.0)
											{
												diffuserParts = eqParts;
												if (size <= size2)
												{
													break;
												}
											}
										}
									}
								}
							}
							// パネル型色
							if ((itemL == 105 && itemS == 1) || itemL == 108 || itemL == 109)
							{
								// Uses the larger of the two panel values and takes the first
								// candidate whose Size reaches it, or the last candidate if none
								// does.
								double panelSize = StringConvert.ToDouble(item.Diffuser.PartsNames[2]);
								double panelSize2 = StringConvert.ToDouble(item.Diffuser.PartsNames[3]);
								if (panelSize < panelSize2)
								{
									panelSize = panelSize2;
								}
								if (panelSize > 0.0)
								{
									foreach (CEQParts eqParts in result)
									{
										diffuserParts = eqParts;
										if (panelSize <= eqParts.Size)
										{
											break;
										}
									}
								}
							}
							// 結合順
							else if (itemL == 103) //ＶＬ形吹出口
							{
								// Each pair of names maps to one fixed ItemID, and the candidate
								// with that ItemID is used. A name outside the pairs leaves str
								// empty, so nothing is selected.
								str = "";
								string text = item.Diffuser.PartsNames[0];
								if (!(text == "BL-S") && !(text == "VL-1"))
								{
									if (!(text == "BL-D") && !(text == "VL-2"))
									{
										if (!(text == "BL-T") && !(text == "VL-3"))
										{
											if (text == "BL-K" || text == "VL-4")
											{
												str = "カルテット";
											}
										}
										else
										{
											str = "トリプル";
										}
									}
									else
									{
										str = "ダブル";
									}
								}
								else
								{
									str = "シングル";
								}
								if (!string.IsNullOrEmpty(str))
								{
									foreach (CEQParts eqParts in result)
									{
										if(eqParts.GetPartsID().ItemID == str)
										{
											diffuserParts = eqParts;
											break;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{
					diffuserParts = null;
				}
				if(diffuserParts != null)
				{
					// Records that the user-set names decided the part.
					item.Diffuser.PartsNamesUse = true;
				}
				else
				{
					double minSize;
					// The target size is the smaller of "WN" and "LN" for rectangular items,
					// otherwise "DN". The candidate closest to it wins, with ties keeping the
					// earlier one, and the scan stops at an exact match. For example, a target of
					// 300 with sizes 250, 320 and 300 moves to 320, then to 300, and stops.
					if (item.IsRectangleCode)
					{
						minSize = System.Math.Min(item.Diffuser.ShapeDatas.get_Double("WN"), item.Diffuser.ShapeDatas.get_Double("LN"));
					}
					else
					{
						minSize = item.Diffuser.ShapeDatas.get_Double("DN");
					}
					diffuserParts = result[0];
					double closeSize = diffuserParts.Size;
					int index = 1;
					while (index < result.Count)
					{
						CEQParts parts = result[index];
						// For BECodeL 106 the first candidate after index 0 whose SH flag matches
						// the item's kind flag is chosen; if none matches, result[0] stays.
						if (item.BECodeL == 106)
						{
							bool IsSH = item.Diffuser.KindFlug.Contains("SH");
							if (parts.IsDiffuserSH == IsSH)
							{
								diffuserParts = parts;
								break;
							}
						}
						else
						{
							double sizeDiff = System.Math.Abs(parts.Size - minSize);
							if (sizeDiff < System.Math.Abs(closeSize - minSize))
							{
								diffuserParts = parts;
								closeSize = parts.Size;
							}
							if (minSize == parts.Size)
							{
								break;
							}
						}
						index = index + 1;
					}
				}
				System.GC.KeepAlive(this);
				return diffuserParts;
			}
			System.GC.KeepAlive(this);
			return null;
		}
		/// <summary>
		/// Picks the electric part. Index 0 is the default and is never itself compared.
		/// </summary>
		private CEQParts CEQElectric_GetParts(CEQItems items, CEQItem item)
		{
			List<CEQParts> list = CEQ_GetPartsList(items, item);
			if (list != null && list.Count > 0)
			{
				CEQParts result = list[0];
				var defVal = 0.0;
				if (1 < list.Count)
				{
					// 電線管厚み
					int index = 1;
					do
					{
						CEQParts part = list[index];
						// 材質コード・管種コードをチェック
						if (item.Electric.MaterialCode == 0 && (item.BECode == "A0101" || item.BECode == "A0201"))
						{
							var beDA = item.Electric.ShapeDatas.GetDouble("DA", 0.0);
							var folder = GetPartsFolder(part.PartsID);
							if (folder != null)
							{
								foreach (string itemID in folder.ItemIDs)
								{
									var v = StringConvert.ToDouble(itemID);
									if (defVal == 0.0 || System.Math.Abs(defVal - beDA) > System.Math.Abs(v - beDA))
									{
										defVal = v;
										result = part;
									}
								}
							}
						}
						else if (item.Electric.MaterialCode == part.MaterialCode)
						{
							result = part;
							break;
						}
						index = index + 1;
					}
					while (index < list.Count);
				}

				System.GC.KeepAlive(this);
				return result;
			}
			System.GC.KeepAlive(this);
			return null;
		}
		/// <summary>
		/// Creates a Purpose for the imported layer. It returns null if any argument is null.
		/// </summary>
		private Purpose CEQ_CreatePurpose(CEQItems items, PurposeCategory category, PurposeItem purposeItem, CEQPurpose ceqPurpose, PartsSubSet subset)
		{
			if (category != null && purposeItem != null && ceqPurpose != null && subset != null)
			{
				string prefix = "";
				if (subset.IsElectric())
				{
					string separator = " - ";
					prefix = subset.Name + separator;
				}
				// The name is the layer name, prefixed with "subset name - " for electric subsets.
				// If that name is taken, "(2)", "(3)" and so on are tried, up to 999. For example,
				// with "X" and "X(2)" existing, "X(3)" is used.
				int number = 1;
				string name;
				do
				{
					name = prefix + ceqPurpose.LayerName;
					if (1 < number)
					{
						name = name + "(" + number + ")";
					}
					bool exists = false;
					foreach (Purpose existing in items.File.Purposes)
					{
						if (existing.Name == name)
						{
							exists = true;
							break;
						}
					}
					if (!exists)
					{
						break;
					}
					number = number + 1;
				}
				while (number < 1000);
				Purpose purpose = (Purpose)CreateEntity(typeof(Purpose));
				purpose.Category = category.Name;
				purpose.PurposeType = ceqPurpose.PurposeType;
				purpose.Name = name;
				purpose.BeBridgeCode5 = ceqPurpose.BeBridgeCode5;
				purpose.ManualCode = purposeItem.Code;
				// QuoteCode is true only when the purpose item has a non-empty code.
				if (!string.IsNullOrEmpty(purposeItem.Code))
				{
					purpose.QuoteCode = true;
				}
				else
				{
					purpose.QuoteCode = false;
				}
				purpose.CodePartsPath = purposeItem.PurposeSymbol;
				purpose.JointMarkSubSet = purposeItem.JointMarkSubSet;
				purpose.PenColor = purposeItem.PenColor;
				purpose.PenWidth = purposeItem.PenWidth;
				purpose.SinglePenPattern = purposeItem.SinglePenPattern;
				purpose.SinglePenWidth = purposeItem.SinglePenWidth;
				purpose.SectionMarkType = purposeItem.SectionMarkType;
				purpose.SubSetID = subset.ID;
				if (!string.IsNullOrEmpty(purposeItem.FlowDirection))
				{
					purpose.SetFlowDirection(purposeItem.FlowDirection);
				}
				System.GC.KeepAlive(this);
				return purpose;
			}
			return null;
		}
		/// <summary>
		/// Looks for a connected item of the wanted kind, starting from itemBase and not going back
		/// to itemNext. It gathers the connect items of the facility, its box and its cell, and
		/// takes the first neighbour that is not itemNext and whose BECodeT is not "C".
		/// isCodeStraight true wants a non-route neighbour, false a route one.
		/// </summary>
		private CEQItem CEQ_GetNextOtherItem(CEQItems items, bool isCodeStraight, bool isCodeRectangle, CEQItem itemBase, CEQItem itemNext, StringCollection itemBuffer)
		{
			List<CEQConnectItem> list = new List<CEQConnectItem>();
			int num = 0;
			CEQConnectItem[] baseConnectItems = itemBase.Facility.ConnectItems;
			if (0 < baseConnectItems.Length)
			{
				do
				{
					list.Add(baseConnectItems[num]);
					num++;
					baseConnectItems = itemBase.Facility.ConnectItems;
				}
				while (num < baseConnectItems.Length);
			}
			CEQBoxItem box = itemBase.Facility.Box;
			if (box != null)
			{
				int boxIndex = 0;
				if (0 < box.ConnectItems.Count)
				{
					do
					{
						list.Add(itemBase.Facility.Box.ConnectItems[boxIndex]);
						boxIndex++;
					}
					while (boxIndex < itemBase.Facility.Box.ConnectItems.Count);
				}
			}
			CEQCellItem cell = itemBase.Facility.Cell;
			if (cell != null)
			{
				list.AddRange(cell.ConnectItems);
			}
			CEQItem candidate = null;
			CEQItem found = null;
			for (int i = 0; i < list.Count; i++)
			{
				CEQConnectItem connectItem = list[i];
				if (connectItem == null)
				{
					continue;
				}
				CEQConnectItem nextItem = connectItem.NextItem;
				if (nextItem == null)
				{
					continue;
				}
				CEQItem parent = nextItem.Parent;
				if (parent == itemNext || parent.BECodeT == "C")
				{
					continue;
				}
				if (isCodeStraight ? !parent.IsRouteCode : parent.IsRouteCode)
				{
					candidate = parent;
					break;
				}
			}
			// Only that first neighbour is tested. A pipe qualifies when it is not a flange. A
			// duct qualifies when its rectangle flag matches and its part, looked up through
			// CEQDuct_GetParts if not yet set, is a rectangular metal duct sheet. Any electric
			// item qualifies.
			if (candidate != null)
			{
				if (candidate.IsPipeItem)
				{
					if (!candidate.IsFlange(items))
					{
						found = candidate;
					}
				}
				else if (candidate.IsDuctItem)
				{
					if (candidate.IsRectangleCode == isCodeRectangle)
					{
						CEQParts partsObject = candidate.Facility.Parts;
						if (partsObject == null)
						{
							partsObject = CEQDuct_GetParts(items, candidate);
						}
						if (partsObject != null && PartsID.IsRectMetalDuctPartsSheet(new PartsID(partsObject.PartsID)))
						{
							found = candidate;
						}
					}
				}
				else if (candidate.IsElectricItem)
				{
					found = candidate;
				}
			}
			if (found == null)
			{
				// Failing that, recurses through the first four facility connect items. It skips
				// itemNext and items whose number is already in itemBuffer, and returns the first
				// non-null result.
				for (int j = 0; j < 4; j++)
				{
					CEQConnectItem connectItem = itemBase.Facility.ConnectItems[j];
					if (connectItem == null)
					{
						continue;
					}
					CEQConnectItem nextItem = connectItem.NextItem;
					if (nextItem == null)
					{
						continue;
					}
					CEQItem nextParent = nextItem.Parent;
					if (nextParent == itemNext)
					{
						continue;
					}
					if (!itemBuffer.Contains(nextParent.CEQNo))
					{
						itemBuffer.Add(nextParent.CEQNo);
						CEQItem nextResult = CEQ_GetNextOtherItem(items, isCodeStraight, isCodeRectangle, nextParent, itemBase, itemBuffer);
						if (nextResult != null)
						{
							found = nextResult;
							break;
						}
					}
				}
			}
			return found;
		}
		/// <summary>
		/// Starts the search with an empty visited collection and no previous item.
		/// </summary>
		private CEQItem CEQ_GetNextOtherItem(CEQItems items, bool isCodeStraight, bool isCodeRectangle, CEQItem itemBase)
		{
			StringCollection itemBuffer = new StringCollection();
			return CEQ_GetNextOtherItem(items, isCodeStraight, isCodeRectangle, itemBase, null, itemBuffer);
		}
	}
}
