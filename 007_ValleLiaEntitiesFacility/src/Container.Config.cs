/*
 * Private helpers for the Container partial class. The CEQ*_CreateNode methods turn one imported
 * CEQItem into a ContainerNode. A pipe or duct run becomes a route node between connect items 0
 * and 1; a fitting, valve, box or cell becomes a point or entity node. Each then gets its work
 * size, angle, parts path, shape type or duct parameters. CEQPipeD_CreateNode reuses
 * CEQPipeBC_CreateNode and then overwrites its angle. Other helpers read joint shape settings from
 * '|'-separated parameter strings, map points onto route lines in paper space, and write
 * diagnostics when Application debug switches are on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using System.Text;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		#region プライベート

		/// <summary>
		/// Fills arg's top shape settings from the first of three candidate keys whose value splits
		/// into at least two '|' fields. For example, "T1|p|k1|v1" gives TopUseSaddle false (it
		/// starts with "T"), TopShapeType "T1", TopShapePath "p" and joint data k1=v1.
		/// </summary>
		private void SetPipingCreateDuctType(CreateContainerArg arg, PartsSubSet partsSubSet, SettingsProvider parameters)
		{
            // If any argument is null, arg is left unchanged.
            if (arg == null || partsSubSet == null || parameters == null)
            {
                return;
            }

            PartsID     parts;
            string      path;
            int         i;
            string[]    data = null;

            List<string> items;
            PartsID hopperFolderPartsID = PartsID.GetDuctBumpHopperFolderPartsID();
            PartsID folderPartsID = PartsID.GetDuctBumpFolderPartsID();
            // The list order sets the priority: first the key with no folder suffix, then the duct
            // bump folder variant, then the hopper folder variant.
            items = new List<string> { "PipingCreate.TypePath.0_" + partsSubSet.ID + "_B-90_" };
            parts = new PartsID(partsSubSet.GetJointFolderFullID(0));

            parts.FolderID = folderPartsID.FolderID;
            items.Add("PipingCreate.TypePath.0_" + partsSubSet.ID + "_B-90_" + parts.FolderFullID);

            parts.FolderID = hopperFolderPartsID.FolderID;
            items.Add("PipingCreate.TypePath.0_" + partsSubSet.ID + "_B-90_" + parts.FolderFullID);

            foreach (string item in items)
            {
                path = parameters.GetString(item, "");
                if (!string.IsNullOrEmpty(path))
                {
                    data = path.Split('|');
                    if (data != null && 1 < data.Length)
                    {
                        break;
                    }
                }
            }

            if (data != null && 1 < data.Length)
            {
                arg.TopUseSaddle = !data[0].StartsWith("T");
                arg.TopShapeType = data[0];
                arg.TopShapePath = data[1];

                arg.TopDuctJointData = new SettingsProvider();

                // Fields after index 1 are read as key/value pairs (2,3), (4,5), and so on. An
                // unpaired last field is ignored, so a 5-field value stores only data[2]=data[3].
                for (i = 3; i < data.Length; i += 2)
                {
                    arg.TopDuctJointData[data[i - 1]] = data[i];
                }
            }
        }

		/// <summary>
		/// Returns the ID converted to the given language only if the parts cache holds a folder
		/// for it. Otherwise, or when the ID already has that language, the input ID is returned.
		/// </summary>
		private PartsID PartsIDToLanguage(PartsID partsID, SpotPartsTreeLanguage language)
		{
            if (partsID.GetPartsLanguage() != language)
            {
                PartsID partsID1 = partsID.GetPartsIDByLanguage(language);

                if (this.Database.CachePartsSheets.GetPartsFolder(partsID1) != null)
                {
                    return partsID1;
                }
            }
            return partsID;
        }

		/// <summary>
		/// Finds the point on routeline that matches point as seen in the viewport. The projection
		/// parameter is found on the paper-space copy of the line and then applied to the 3D line.
		/// So a point 40% of the way along the drawn line maps to the 3D point 40% along routeline,
		/// whatever its depth.
		/// </summary>
		private Point GetOnLinePoint(Line routeline, Viewport viewport, Point point)
		{
			double parameterXY;
			Point testPointX;
			double parameter;

			Point testE1 = this.GetToPaperPoint(routeline.E, viewport);
			Point testS1 = this.GetToPaperPoint(routeline.S, viewport);

			Line testLine1 = new Line(testS1, testE1);

			Point toPaper = this.GetToPaperPoint(point, viewport);

			Point onLine;

			// A line that collapses to zero XY length on paper, for example when seen end-on, has
			// no usable 2D projection, so the code falls back to a plain 3D projection.
			if (!testLine1.IsZeroLengthXY())
			{
				onLine = testLine1.ProjectXY(toPaper);

				parameterXY = testLine1.GetProjectInterpolaterXY(onLine);

				return routeline.Lerp(parameterXY);
			}
			testPointX = routeline.Project(point);
			parameter = routeline.GetProjectInterpolater(testPointX);

			return routeline.Lerp(parameter);
		}

		/// <summary>
		/// With no viewport, model coordinates are used as paper coordinates unchanged.
		/// </summary>
		private Point GetToPaperPoint(Point point, Viewport viewport)
		{
			if (viewport != null)
			{
				return viewport.PointToPaper(point);
			}
			return point;
		}

        /// <summary>
        /// Builds an ID-to-ID dictionary used as a set, so duplicate IDs collapse to one entry.
        /// Every element must be a DbEntity, or the cast throws.
        /// </summary>
        private UInt32Dictionary EntitiesToUInt32Dictionary(DbEntities entities)
        {
            DbEntity entity;

            UInt32Dictionary dictionary = new UInt32Dictionary();

            foreach (object e in entities)
            {
                entity = (DbEntity)e;
                dictionary[entity.ID] = entity.ID;
            }

            return dictionary;
        }

		private void DebugRemakeFlag(List<ContainerNode> nodes, string AddTitle)
		{

			if (Application.get_Debug("DbMessage_RemakeFlag"))
			{
				List<ContainerNode> testNodes = nodes;
				// A null list means every node of this container is logged.
				if (nodes == null)
				{
					testNodes = this.nodes.GetAllNodes();
				}
				Application.Message.Stock.Debug("DbMessage_RemakeFlag", "RemakeFlag--------------------------- " + AddTitle);

				//Route
				foreach (ContainerNode node in testNodes)
				{
					if (!node.IsNone() && node.Movement.IsRoute())
					{
						uint id = node.ID;
						// The flag is narrowed to ushort and cast to WorkFlag so that ToString
						// prints flag names instead of a number.
						ushort flg = (ushort)node.Flag;
						Application.Message.Stock.Debug("DbMessage_RemakeFlag", "RemakeFlag " + AddTitle + " =  "
							+ node.Movement.ShapeType + " (ID = " + id + ") :  " + ((ContainerNode.WorkFlag)flg).ToString());
					}
				}

				foreach (ContainerNode node in testNodes)
				{
					if (!node.IsNone() && !node.Movement.IsRoute())
					{
						uint id = node.ID;
						ushort flg = (ushort)node.Flag;
						Application.Message.Stock.Debug("DbMessage_RemakeFlag", "RemakeFlag " + AddTitle + " =  "
							+ node.Movement.ShapeType + " (ID = " + id + ") :  " + ((ContainerNode.WorkFlag)flg).ToString());
					}
				}
			}
		}

		/// <summary>
		/// Runs consistency checks across the database under one debug switch, and recolours
		/// trimmable pipes under another. The checks only write debug messages and change no data,
		/// except the pen colours in the last block.
		/// </summary>
		private void DebugSingleLine()
		{
			if (Application.Debug && Application.get_Debug("異常データ検出")) //-V3084
			{
				// Reports every SingleLine whose IsErrorEntity check fails.
				foreach (object o in FindEntities(typeof(SingleLine)).Values)
				{
					SingleLine singleLine = o as SingleLine;

					if (singleLine != null)
					{
						if (singleLine.IsErrorEntity())
						{
							uint id = singleLine.ID;
							Application.Message.Stock.Debug(
								string.Format("異常データ検出::不正なOnLineIDsを持つ、SingleLine(ID ={0})が存在します", id.ToString()));
						}
					}
				}

				DbEntities facilityEntities = FindEntities(typeof(FacilityEntity));
				DbEntities containerEntities = FindEntities(typeof(Container));

				foreach (object o in facilityEntities.Values)
				{
					FacilityEntity facilityEntity = o as FacilityEntity;
					if (facilityEntity != null)
					{
						// SingleLines are excluded here because their container links are checked
						// separately in the next block.
						if (facilityEntity.GetType() != typeof(SingleLine))
						{
							// A ContainerID of 0 means the entity belongs to no container, so it
							// is not checked.
							if (facilityEntity.ContainerID != 0)
							{
								// Two failures are told apart: the container exists but has no
								// node with the entity's ID, or no container with that ID exists
								// at all.
								Container container = containerEntities.Find(facilityEntity.ContainerID) as Container;
								if (container != null)
								{
									if (container.GetNode(facilityEntity.ID) == null)
									{
										uint id = facilityEntity.ID;
										Application.Message.Stock.Debug(
											string.Format("異常データ検出::自身のContainerIDからNodeが求められない、" +
											"FacilityEntity(ID ={0})が存在します", id.ToString()));
									}
								}
								else
								{
									uint id = facilityEntity.ID;
									Application.Message.Stock.Debug(
										string.Format("異常データ検出::存在しないContainerIDを持つ、FacilityEntity(ID ={0})が存在します", id.ToString()));
								}
							}
						}
					}
				}
			}

			if (Application.Debug && Application.get_Debug("異常データ検出")) //-V3084
			{
				// selectedIDs collects the SingleLine IDs of containers already visited.
				// containerIDs removes duplicates within the current container, so a SingleLine
				// linked twice by one container is not reported, but one linked by containers A
				// and B is reported while B is scanned.
				List<uint> selectedIDs = new List<uint>();

				foreach (object o in FindEntities(typeof(Container)).Values)
				{
					Container container = o as Container;

					if (container != null)
					{
						if (container.nodes != null)
						{
							List<uint> containerIDs = new List<uint>();

							foreach (ContainerNode node in container.nodes.GetAllNodes())
							{
								for (int i = 0; i < node.SingleIDCount; i++)
								{
                                    if(selectedIDs.Contains(node.get_SingleID(i)))
                                    {
                                        uint id = node.get_SingleID(i);
                                        Application.Message.Stock.Debug(
                                            string.Format("異常データ検出::複数のContainerからリンクされている、SingleLine(ID ={0})が存在します", id.ToString()));
                                    }
                                    if (!containerIDs.Contains(node.get_SingleID(i)))
                                    {
                                        containerIDs.Add(node.get_SingleID(i));
                                    }									
								}
							}
							// IDs are added only after the whole container is scanned, so repeats
							// inside one container never match selectedIDs.
							selectedIDs.AddRange(containerIDs);
						}
					}
				}
			}

			if (Application.Debug && Application.get_Debug("ラバー色表示"))
			{
				List<ContainerNode> nodes = this.nodes.GetAllNodes();
				if (nodes != null && nodes.Count > 0)
				{
					foreach (ContainerNode node in nodes)
					{
						// Nodes with ID 0 have no entity to look up, so only trimmable nodes with
						// a real ID are checked.
						if ((node.Movement.CanTrim()) && node.ID > 0)
						{
							Pipe pipe = this.FindEntity(node.ID) as Pipe;
							if (pipe != null)
							{
								// Pen colour 1 marks pipes that have the named property and 0
								// marks the rest, so each checked pipe's existing pen colour is
								// overwritten.
								if (pipe.ContainsProperty("入れ寸"))
								{
									pipe.PenColor = (short)1;
								}
								else
								{
									pipe.PenColor = (short)0;
								}
							}
						}
					}
				}
			}
		}

		private void DebugMsg(string msg, [MarshalAs(UnmanagedType.U1)] bool @out)
		{
            if(@out)
            {
                DebugMsg(msg);
            }
		}

		private void DebugMsg(string msg)
		{
			// Messages are dropped entirely unless the application is in debug mode.
			if (Application.Debug == false) return;
			Application.Message.Debug("DbMessage", msg);
		}

		/// <summary>
		/// Snaps size to the nearest value in the "Pipe_Gas" value list. With the list 6.35, 9.52,
		/// 12.7 and size 10, it returns 9.52. On a tie the earlier value is kept because the
		/// comparison is strict. With a missing or empty list, size is returned unchanged.
		/// </summary>
		private double CEQPipeA_GetRefrigerantSize(double size)
		{
			double result = size;

            ValueList list = Application.ValueLists["Pipe_Gas"];

            if (list != null && 0 < list.Count)
			{
                result = StringConvert.ToDouble(list[0].Value);

                for (int i = 1; i < list.Count; i++)
                {
					double candidate = StringConvert.ToDouble(list[i].Value);

					if (System.Math.Abs(size - result) > System.Math.Abs(size - candidate))
					{
						result = candidate;
					}
                }
			}
			return result;
        }

		/// <summary>
		/// Creates a route node from connect item 0 to item 1, with the direction derived from
		/// those two points. It then sets the size according to the kind of Pipes[0]. It expects at
		/// least two connect items and a non-empty Pipes collection.
		/// </summary>
		private ContainerNode CEQPipeA_CreateNode(CEQItem item)
		{
			CEQFacilityItem faci = item.Facility;
			CEQPipeItem pipe = item.Pipe;
            Size size = new Size();

            string category = null;
            faci.PartsSubSet.Pipes[0].GetShapeTypeFromAssembly(ref category);

            CEQConnectItem[] items = faci.ConnectItems;
            Point vector = (items[1].Point - items[0].Point).UnitVector();
            CEQConnectItem item2 = items[1];
            CEQConnectItem item3 = items[0];
            PartsSubSet partsSubSet = faci.PartsSubSet;
            Purpose purpose = faci.Purpose;
            ContainerNode containerNode = this.CreateRouteNode(purpose.ID, partsSubSet.ID, item3.Point, item2.Point, vector, category);

			// category is reset because the same variable was used for the shape type above and
			// now receives the size category.
			category = null;
			faci.PartsSubSet.Pipes[0].GetSizeCategory(ref category);
			size.Category = category;

			if (faci.PartsSubSet.Pipes[0].IsCopperRefrigerantPipe())
			{
				double size1 = pipe.Size1[0];
				// A Size1 of zero falls back to Size2.
				if (size1 == 0.0)
				{
					size1 = pipe.Size2[0];
				}
				double[] result = { CEQPipeA_GetRefrigerantSize(size1) };
				size.Set(Size.GetSizeTable(this.DocumentSettings), category, result);
			}
			else if (faci.PartsSubSet.Pipes[0].IsRefrigerantPipe2())
			{
				// Refrigerant sizes are stored in the order Size2, Size1 here, and Size2, Size3,
				// Size1 in the next branch, each snapped through the gas size list.
				double[] result = {
					CEQPipeA_GetRefrigerantSize(pipe.Size2[0]),
					CEQPipeA_GetRefrigerantSize(pipe.Size1[0])};
				size.Set(Size.GetSizeTable(this.DocumentSettings), category, result);
			}
			else if (faci.PartsSubSet.Pipes[0].IsRefrigerantPipe3())
			{
				double[] result = {
					CEQPipeA_GetRefrigerantSize(pipe.Size2[0]),
					CEQPipeA_GetRefrigerantSize(pipe.Size3[0]),
					CEQPipeA_GetRefrigerantSize(pipe.Size1[0])};
				size.Set(Size.GetSizeTable(this.DocumentSettings), category, result);
			}
			else
			{
				double size1 = pipe.Size1[0];
				double size2 = pipe.Size2[0];
				PartsFolder partsFolder = faci.PartsSubSet.Pipes[0].GetPartsFolder();
				if (partsFolder != null)
				{
					// size1 is rounded up to the first folder item ID, in folder order, that is
					// larger than or nearly equal to it. With IDs 20, 25, 32 and size1 24 it
					// becomes 25. That item's property then supplies size2, which is also stored
					// as Outside. If no ID matches, both sizes stay as imported.
					foreach (string itemID in partsFolder.ItemIDs)
					{
                        double candidate = StringConvert.ToDouble(itemID);
						if (candidate > size1 || Calc.IsNearValue(candidate, size1))
						{
							size1 = candidate;

							PartsItem partsItem = partsFolder.GetPartsItem(itemID);
                            string value = null;
                            if(partsItem != null && partsItem.TryGetPropertyValue("外径", ref value))
                            {
                                size2 = StringConvert.ToDouble(value);
                            }

							break;
						}
					}
				}
				double[] result = { size1, size2 };
				size.Set(Size.GetSizeTable(this.DocumentSettings), category, result);
				size.Outside = size2;
			}

			containerNode.SetWorkSize(size);

			// The parts path is pushed only for items loaded from neither Revit nor InfiPoints, or
			// for Revit items that carry a mapping list.
			if ((item.IsRevitLoad == false && item.IsInfiPointsLoad == false) ||
				(item.IsRevitLoad == true && item.MappingPartsList != null))
			{
				string partsID = faci.Parts.PartsID;
				containerNode.WorkPath.Push(partsID);
			}
			return containerNode;
		}

		/// <summary>
		/// Box items become a node built from their Chamber entity. The node takes the entity's ID,
		/// and the entity is linked back to this container and purpose. A box without connect items
		/// returns null. Other items get a point node at a chosen NodeBasePoint, followed by the
		/// path, angle and movement rules below.
		/// </summary>
		private ContainerNode CEQPipeBC_CreateNode(CEQItem item)
		{
			CEQFacilityItem faci = item.Facility;
			ContainerNode containerNode = null;

			if (item.IsBox)
			{
				if (item.Facility.Box.ConnectItems.Count > 0)
				{
					Chamber entity = item.Facility.Box.Entity;
					containerNode = CreateNode(faci.Purpose.ID, faci.PartsSubSet.ID, entity);
					containerNode.ID = item.Facility.Box.Entity.ID;
					item.Facility.Box.Entity.ContainerID = this.ID;
					item.Facility.Box.Entity.PurposeID = faci.Purpose.ID;
				}
			}
			else
			{
                if (faci.Parts.IsBasePoint1)
                {
                    faci.NodeBasePoint = faci.ConnectItems[0].Point;
                }
                else if (faci.Parts.IsFlange && item.IsUnuonFlange == false)
                {
                    faci.NodeBasePoint = faci.ConnectItems[0].Point;

                    int code1 = -1;
                    int code2 = -1;

                    CEQConnectItem[] items = faci.ConnectItems;
                    CEQConnectItem item1 = items[0];
                    if (item1 != null)
                    {
                        code1 = item1.ConnectCode;
                    }
                    CEQConnectItem item2 = items[1];
                    if (item2 != null)
                    {
                        code2 = item2.ConnectCode;
                    }

                    if (code1 == 2 || code1 == 9)
                    {
                        faci.NodeBasePoint = item1.Point;
                    }
                    else if (code2 == 2 || code2 == 9)
                    {
                        faci.NodeBasePoint = item2.Point;
                    }
                    else if (item1 != null && item2 != null)
                    {
                        if (item1.NextItem == null)
                        {
                            faci.NodeBasePoint = item1.Point;
                        }
                        else if (item2.NextItem == null)
                        {
                            faci.NodeBasePoint = item2.Point;
                        }
                    }
                }
                else
                {
                    faci.NodeBasePoint = faci.BasePoint;
                }

				containerNode = CreateNode(faci.Purpose.ID, faci.PartsSubSet.ID, faci.NodeBasePoint);

				if (item.IsRevitLoad == false || item.MappingPartsList != null)
				{
					bool foundUnionPath = false;

					String portPath = "";

					// Four '|' separators are always written, one per connect slot, with any union
					// path placed after its slot's separator. With a union path "U" only on slot
					// 1, the result is "||U||". It is appended only if some union path was found,
					// and ConnectItems must have at least four slots.
					for (int i = 0; i < 4; i++)
					{
						CEQConnectItem connectedItem = item.Facility.ConnectItems[i];

						portPath = portPath + "|";

						if (item.IsRevitLoad == false && connectedItem != null)
						{
							if (String.IsNullOrEmpty(connectedItem.UnionPartsPath) == false)
							{
								foundUnionPath = true;
								portPath = portPath + connectedItem.UnionPartsPath;
							}
						}
					}

					// InfiPoints items with type code "B" skip the path push.
					if (item.IsInfiPointsLoad == false || item.BECodeT != "B")
					{
						string data = foundUnionPath ? portPath : "";
						string partsID = faci.Parts.PartsID;

						containerNode.WorkPath.Push(partsID + data);
					}
				}
				if (item.BECodeT == "B")
				{
					CEQPipeB_ReversePartsBySizes(item, containerNode);

					if (item.BECode == "B061133" || item.BECode == "B061230")
					{
                        if (item.PsetVersion >= 2.1)
                        {
                            // The valve angle is set only for these two codes, and only when
                            // PsetVersion is 2.1 or higher.
                            int angle = (int)CEQ_GetValveAngle(faci.MajorVector, faci.MinorVector, 0);

                            containerNode.SetWorkAngle(angle);
                        }
					}
				}
				if (item.BECodeT == "C")
				{
					int angle = (int)CEQ_GetValveAngle(faci.MajorVector, faci.MinorVector, 0);
					containerNode.SetWorkAngle(angle);
					if (!string.IsNullOrEmpty(faci.Parts.DistanceKey))
					{
                        SettingsProvider parameters = new SettingsProvider();

                        CEQConnectItem[] connectItems = faci.ConnectItems;
                        if (connectItems[0] != null && connectItems[1] != null)
                        {
                            // The distance between connect items 0 and 1, rounded to one decimal
                            // (152.34 becomes 152.3), is stored under the part's DistanceKey. The
                            // node's duct parameters are replaced only when both items exist.
                            Double length = connectItems[0].Point.Distance(connectItems[1].Point);
                            parameters.set_Double(faci.Parts.DistanceKey, Calc.Round(length, 1));
                            containerNode.WorkDuctParameter = parameters;
                        }
					}
				}
				if (item.BECode == "C110101")
				{
					containerNode.Movement.Set(true);
				}
				else if (item.BECodeT == "C" && item.BECodeL == 4)
				{
					PartsFolder folder = this.GetPartsFolder(faci.Parts.PartsID);
					if (folder != null)
					{
						String direction = folder.GetPropertyValue("BE-Bridge弁の向き", "");

						// Movement is set only when ValveFlag and the folder's direction property
						// disagree as 1/2 or 2/1. Equal or other values leave it unchanged.
						if ((item.Pipe.ValveFlag == "1" && direction == "2") ||
						   (item.Pipe.ValveFlag == "2" && direction == "1"))
						{
							containerNode.Movement.Set(true);
						}
					}
				}
			}
			return containerNode;
		}

		/// <summary>
		/// Cell items become a node built from their Cell entity, linked back the same way as box
		/// entities. Other items go through CEQPipeBC_CreateNode, and then the valve angle is set
		/// again.
		/// </summary>
		private ContainerNode CEQPipeD_CreateNode(CEQItem item)
		{
			CEQFacilityItem faci = item.Facility;
			ContainerNode containerNode = null;

			if (item.IsCellCode)
			{
				CEQCellItem cell = faci.Cell;
				if (cell != null && cell.ConnectItems.Count > 0)
				{
					Cell entity = faci.Cell.Entity;
					containerNode = CreateNode(faci.Purpose.ID, faci.PartsSubSet.ID, entity);
					containerNode.ID = entity.ID;
					entity.ContainerID = this.ID;
					entity.PurposeID = faci.Purpose.ID;
				}
			}
			else
			{
				containerNode = CEQPipeBC_CreateNode(item);
				int valveAngle = (int)CEQ_GetValveAngle(faci.MajorVector, faci.MinorVector, 0);
				containerNode.SetWorkAngle(valveAngle);
			}
			return containerNode;
		}

		/// <summary>
		/// Works like the pipe route node, except that the direction passed is the item's
		/// MajorVector rather than one derived from the connect points. The size comes from the
		/// duct shape data.
		/// </summary>
		private ContainerNode CEQDuctA_CreateNode(CEQItem item)
		{
			CEQFacilityItem faci = item.Facility;
			Size size = new Size();
			string category = null;
			faci.PartsSubSet.Pipes[0].GetShapeTypeFromAssembly(ref category);
			CEQConnectItem[] items = faci.ConnectItems;
			CEQConnectItem item2 = items[1];
			CEQConnectItem item3 = items[0];
			PartsSubSet partsSubSet = faci.PartsSubSet;
			Purpose purpose = faci.Purpose;
			ContainerNode containerNode = this.CreateRouteNode(purpose.ID, partsSubSet.ID, item3.Point, item2.Point, faci.MajorVector, category);

			// The lower normal is set unless the code is "1701" or the normal is parallel to the
			// run direction, since a parallel normal cannot orient the cross-section.
			if (item.BECode != "1701" && !faci.MajorVector.IsParallel(faci.NormalVector))
			{
				containerNode.Movement.LowerNormal = faci.NormalVector;
			}

			size = new Size();
			CEQDuctItem duct = item.Duct;
			// Rectangular ducts take width and height from "WA" and "HA". Round ducts store "DA"
			// in both values.
			if (item.IsRectangleCode)
			{
				size.Category = "矩形ダクト系";
				size.Value1 = item.Duct.ShapeDatas.get_Double("WA");
				size.Value2 = item.Duct.ShapeDatas.get_Double("HA");
			}
			else
			{
				size.Category = "スパイラルダクト系";
				size.Value1 = duct.ShapeDatas.get_Double("DA");
				size.Value2 = duct.ShapeDatas.get_Double("DA");
			}

			containerNode.SetWorkSize(size);
			containerNode.WorkDuctParameter = item.Duct.Parameters;

			if ((item.IsRevitLoad == false && item.IsInfiPointsLoad == false) ||
				(item.IsRevitLoad == true && item.MappingPartsList != null))
			{
				string partsID = faci.Parts.PartsID;
				containerNode.WorkPath.Push(partsID);
			}
			return containerNode;
		}

		/// <summary>
		/// Handles boxes the same way as CEQPipeBC_CreateNode. Non-box items use faci.NodeBasePoint
		/// as it is, with no base-point selection, so it must already be set.
		/// </summary>
		private ContainerNode CEQDuctB_CreateNode(CEQItem item)
		{
			CEQFacilityItem faci = item.Facility;
			ContainerNode containerNode = null;

			if (item.IsBox)
			{
				if (item.Facility.Box.ConnectItems.Count > 0)
				{
					Chamber entity = item.Facility.Box.Entity;
					containerNode = CreateNode(faci.Purpose.ID, faci.PartsSubSet.ID, entity);
					containerNode.ID = item.Facility.Box.Entity.ID;
					item.Facility.Box.Entity.ContainerID = this.ID;
					item.Facility.Box.Entity.PurposeID = faci.Purpose.ID;
				}
			}
			else
			{
				containerNode = CreateNode(faci.Purpose.ID, faci.PartsSubSet.ID, faci.NodeBasePoint);
				// Unlike the pipe cases, rectangular duct items always push their parts path,
				// whatever their load source.
				if ((item.IsRevitLoad == false && item.IsInfiPointsLoad == false) ||
					(item.IsRevitLoad == true && item.MappingPartsList != null) || item.IsRectangleCode)
				{
					string partsID = faci.Parts.PartsID;
					containerNode.WorkPath.Push(partsID);
				}

				PartsFolder folder = base.GetPartsFolder(faci.Parts.PartsID);
				if (folder != null)
				{
                    string name = "形状タイプ";
                    containerNode.WorkShapeType.Push(folder.GetPropertyValue(name));
				}

				containerNode.WorkDuctParameter = item.Duct.Parameters;

				// All six listed codes get a valve angle. The four codes checked next also set
				// Movement when the purpose reports reversed flow.
				if (item.BECode == "0601" || item.BECode == "1601" || item.BECode == "0602" || item.BECode == "0603"
					|| item.BECode == "1602" || item.BECode == "1603")
				{
					int valveAngle = (int)CEQ_GetValveAngle(faci.MajorVector, faci.MinorVector, 0);
					containerNode.SetWorkAngle(valveAngle);
				}

				if (item.BECode == "0602" || item.BECode == "0603" || item.BECode == "1602" || item.BECode == "1603")
				{
					if (faci.Purpose.IsFlowReverse())
					{
						containerNode.Movement.Set(true);
					}
				}
			}
			return containerNode;
		}

		#endregion
	}
}
