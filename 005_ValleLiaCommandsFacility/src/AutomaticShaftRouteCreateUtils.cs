/*
 * Turns a table of flow cells (one grid per flow, indexed by shaft and floor) plus a
 * room-per-shaft-and-floor table into vertical and horizontal shaft route segments placed in model
 * coordinates. CreateRoomCellTable and CreateFlowItems build the grids from the setting, using the
 * document's floor-name order as the floor index. CreateShaftLineList and
 * CreateHorizonShaftLineList then scan each flow grid for connected runs of linked cells.
 * CreateShaftOffsetTable gives each run a lane number shared across flows. The two
 * Create*RouteCreateItems methods turn runs into points, heights and lane-based X shifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;

using static ValleLia.Application;

using ValleLia.Tools;
using Zone = ValleLia.Entities.General.Zone;


namespace ValleLia.Commands.Facility
{
	public struct AutomaticShaftRouteCreateUtils
	{
		/// <summary>
		/// Per-flow grid of link flags, stored as one array per shaft, each sized to the floor
		/// count given at construction.
		/// </summary>
		public class FlowCellTable
		{
			private int floorCount;

			/// <summary>
			/// Each entry is one shaft column; shafts inserted later get arrays of the same
			/// floorCount, so every column has the same length.
			/// </summary>
			private List<AutomaticShaftRouteCreateFlowCellType[]> cellTable;

			/// <summary>
			/// Indexes shaft first, then floor; out-of-range indices throw from the list or array.
			/// </summary>
			public AutomaticShaftRouteCreateFlowCellType this[int shaftIndex, int floorIndex]
			{
				get
				{
					AutomaticShaftRouteCreateFlowCellType result = cellTable[shaftIndex][floorIndex];
					GC.KeepAlive(this);
					return result;
				}
				set
				{
					cellTable[shaftIndex][floorIndex] = value;
					GC.KeepAlive(this);
				}
			}

			public int ShaftCount
			{
				get
				{
					int result = cellTable.Count;
					GC.KeepAlive(this);
					return result;
				}
			}

			public int FloorCount => floorCount;

		/// <summary>
		/// Starts with shaftCount empty columns, inserted in one call at index 0.
		/// </summary>
		public FlowCellTable(int shaftCount, int floorCount)
			{
				this.floorCount = floorCount;
				cellTable = new List<AutomaticShaftRouteCreateFlowCellType[]>();
				InsertShaft(0, shaftCount);
			}

			public void AddShaft(int shaftCount)
			{
				InsertShaft(ShaftCount, shaftCount);
			}

			/// <summary>
			/// Inserts shaftCount new columns, all at insertIndex, so they end up adjacent there. A
			/// count of zero or less inserts nothing.
			/// </summary>
			public void InsertShaft(int insertIndex, int shaftCount)
			{
				if (0 < shaftCount)
				{
					int remaining = shaftCount;
					do
					{
						cellTable.Insert(insertIndex, new AutomaticShaftRouteCreateFlowCellType[floorCount]);
						remaining--;
					}
					while (remaining != 0);
				}
				GC.KeepAlive(this);
			}

			public void RemoveShaft(int shaftIndex)
			{
				cellTable.RemoveAt(shaftIndex);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Pairs a flow's attribute with its cell grid and keeps the document so ToString can look
		/// up the flow's layer name.
		/// </summary>
		public class FlowItem
		{
			private ValleLia.Databases.Document document;

			private AutomaticShaftRouteCreateFlowAttribute flowAttribute;

			private FlowCellTable flowCellTable;

			public AutomaticShaftRouteCreateFlowAttribute FlowAttribute => flowAttribute;

			public FlowCellTable FlowCellTable => flowCellTable;

		public FlowItem(ValleLia.Databases.Document document, AutomaticShaftRouteCreateFlowAttribute flowAttribute, FlowCellTable flowCellTable)
			{
				this.document = document;
				this.flowAttribute = flowAttribute;
				this.flowCellTable = flowCellTable;
			}

			/// <summary>
			/// Returns just the flow name when it equals the layer name, otherwise "Name
			/// [LayerName]". A fixed placeholder stands in for the layer name if the layer is not
			/// found.
			/// </summary>
			public override string ToString()
			{
				string layerName = "不明なレイヤー";
				ValleLia.Drawing.Layer layer = document.Layers.FindLayer(flowAttribute.LayerID);
				if (layer != null)
				{
					layerName = layer.Name;
				}
				if (flowAttribute.Name == layerName)
				{
					GC.KeepAlive(this);
					return flowAttribute.Name;
				}
				string closing = "]";
				string result = flowAttribute.Name + " [" + layerName + closing;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Same shaft-by-floor layout as FlowCellTable, but each cell holds the key of the room
		/// entity assigned to that shaft on that floor.
		/// </summary>
		public class RoomCellTable
		{
			private int floorCount;

			private List<EntityKey[]> cellTable;

			public EntityKey this[int shaftIndex, int floorIndex]
			{
				get
				{
					EntityKey result = cellTable[shaftIndex][floorIndex];
					GC.KeepAlive(this);
					return result;
				}
				set
				{
					cellTable[shaftIndex][floorIndex] = value;
					GC.KeepAlive(this);
				}
			}

			public int ShaftCount
			{
				get
				{
					int result = cellTable.Count;
					GC.KeepAlive(this);
					return result;
				}
			}

			public int FloorCount => floorCount;

		public RoomCellTable(int shaftCount, int floorCount)
			{
				this.floorCount = floorCount;
				cellTable = new List<EntityKey[]>();
				InsertShaft(0, shaftCount);
			}

			public void AddShaft(int shaftCount)
			{
				InsertShaft(ShaftCount, shaftCount);
			}

			public void InsertShaft(int insertIndex, int shaftCount)
			{
				if (0 < shaftCount)
				{
					int remaining = shaftCount;
					do
					{
						cellTable.Insert(insertIndex, new EntityKey[floorCount]);
						remaining--;
					}
					while (remaining != 0);
				}
				GC.KeepAlive(this);
			}

			public void RemoveShaft(int shaftIndex)
			{
				cellTable.RemoveAt(shaftIndex);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// One vertical segment: the floor it starts on, its lower end point with any lane shift
		/// already applied, and its length upward in Z.
		/// </summary>
		public class ShaftRouteCreateItem
		{
			private AutomaticShaftRouteCreateFlowAttribute flowAttribute;

			private string lowerBaseFloorName;

			private ValleLia.Math.Point lowerBasePoint;

			private double shaftLength;

			public AutomaticShaftRouteCreateFlowAttribute FlowAttribute => flowAttribute;

			public string LowerBaseFloorName => lowerBaseFloorName;

			public ValleLia.Math.Point LowerBasePoint => lowerBasePoint;

			public double ShaftLength => shaftLength;

		public ShaftRouteCreateItem(AutomaticShaftRouteCreateFlowAttribute flowAttribute, string lowerBaseFloorName, ValleLia.Math.Point lowerBasePoint, double shaftLength)
			{
				this.flowAttribute = flowAttribute;
				this.lowerBaseFloorName = lowerBaseFloorName;
				this.lowerBasePoint = lowerBasePoint;
				this.shaftLength = shaftLength;
			}
		}

		/// <summary>
		/// One horizontal segment between two points, tagged with the floor name of its start cell.
		/// </summary>
		public class HorizonShaftRouteCreateItem
		{
			private AutomaticShaftRouteCreateFlowAttribute flowAttribute;

			private string baseFloorName;

			private ValleLia.Math.Point pointS;

			private ValleLia.Math.Point pointE;

			public AutomaticShaftRouteCreateFlowAttribute FlowAttribute => flowAttribute;

			public string BaseFloorName => baseFloorName;

			public ValleLia.Math.Point PointS => pointS;

			public ValleLia.Math.Point PointE => pointE;

		public HorizonShaftRouteCreateItem(AutomaticShaftRouteCreateFlowAttribute flowAttribute, string baseFloorName, ValleLia.Math.Point pointS, ValleLia.Math.Point pointE)
			{
				this.flowAttribute = flowAttribute;
				this.baseFloorName = baseFloorName;
				this.pointS = pointS;
				this.pointE = pointE;
			}
		}

		/// <summary>
		/// Reads the floor height of the second name in the floor list. If that lookup reports
		/// false, it returns the value left in floorHeight. In every other case, including fewer
		/// than two floors, it returns 4000.0.
		/// </summary>
		private static double GetUppestFloorHeight(ValleLia.Databases.Document document)
		{
			string[] floorNames = document.FloorHeightSetting.GetNamesArray();
			double floorHeight = 0.0;
			if (floorNames.Length >= 2)
			{
				string floorName = floorNames[1];
				if (!document.FloorHeightSetting.GetFloorHeight(floorName, ref floorHeight))
				{
					return floorHeight;
				}
			}
			return 4000.0;
		}

		/// <summary>
		/// Resolves a flow's display colour. A null attribute uses one of two fixed indices chosen
		/// by the black-background setting. Pen index 0 takes the layer's pen colour. An index the
		/// palette rejects gives red.
		/// </summary>
		internal static System.Drawing.Color GetRGBColor(ValleLia.Databases.Document document, ValleLia.Tools.Colors colors, AutomaticShaftRouteCreateFlowAttribute flowAttribute)
		{
			short penColor = (flowAttribute != null) ? flowAttribute.PenColor : ((short)(ColorSettings.BlackBack ? 251 : 9));
			// Only reachable with a non-null flowAttribute, because the null branch above never
			// yields 0.
			if (penColor == 0)
			{
				ValleLia.Drawing.Layer layer = document.Layers.FindLayer(flowAttribute.LayerID);
				if (layer != null)
				{
					penColor = layer.PenColor;
				}
			}
			if (!colors.IsEnableIndex(penColor))
			{
				return System.Drawing.Color.Red;
			}
			return colors[penColor].Color;
		}

		/// <summary>
		/// Builds one horizontal item per run from CreateHorizonShaftLineList, for every flow in
		/// order. Runs whose start or end cell has no room at or above its floor are skipped, as
		/// are runs whose floor level lookup fails.
		/// </summary>
		internal static List<HorizonShaftRouteCreateItem> CreateHorizonShaftRouteCreateItems(ValleLia.Databases.Document document, RoomCellTable roomCellTable, List<FlowItem> flowItems, double depthOfToppestFloor, Dictionary<string, double> horizonDrawHeightOfFloorNames)
		{
			// Lane numbers come from vertical runs (isYOffset false), so a horizontal end sits on
			// the same X lane as the vertical run through that cell.
			Dictionary<FlowItem, int[][]> offsetTable = CreateShaftOffsetTable(document, isYOffset: false, roomCellTable, flowItems);
			var floorHeightSetting = document.FloorHeightSetting;
			string[] floorNames = floorHeightSetting.GetNamesArray();
			int floorCount = floorNames.Length;
			List<HorizonShaftRouteCreateItem> list = new List<HorizonShaftRouteCreateItem>();
			foreach (FlowItem flowItem in flowItems)
			{
				AutomaticShaftRouteCreateFlowAttribute flowAttribute = flowItem.FlowAttribute;
				foreach (Tuple<System.Drawing.Point, System.Drawing.Point> line in CreateHorizonShaftLineList(document, roomCellTable, flowItem))
				{
					// Horizontal run points carry a plain floor index in Y, not the doubled level
					// code used by vertical runs.
					int startFloorIndex = line.Item1.Y;
					string startFloorName = floorNames[startFloorIndex];
					EntityKey startRoomKey = EntityKey.Empty;
					// Searches upward from the run's floor for the first floor in that shaft that
					// has a room. This lets an unassigned floor borrow the room of a floor above
					// it.
					for (int i = startFloorIndex; i < floorCount; i++)
					{
						startRoomKey = roomCellTable[line.Item1.X, i];
						if (!startRoomKey.IsEmpty)
						{
							break;
						}
					}
					// The zone found supplies the X/Y base point; a missing key or a non-Zone
					// entity drops the run.
					if (startRoomKey.IsEmpty || !(document.Database.FindEntity(startRoomKey) is Zone startZone))
					{
						continue;
					}
					int endFloorIndex = line.Item2.Y;
					string endFloorName = floorNames[endFloorIndex];
					EntityKey endRoomKey = EntityKey.Empty;
					for (int i = endFloorIndex; i < floorCount; i++)
					{
						endRoomKey = roomCellTable[line.Item2.X, i];
						if (!endRoomKey.IsEmpty)
						{
							break;
						}
					}
					if (!endRoomKey.IsEmpty && document.Database.FindEntity(endRoomKey) is Zone endZone)
					{
						double startFloorLevel = 0.0;
						// A negative return from GetFloorLevel is treated as failure and the whole
						// run is skipped.
						if (floorHeightSetting.GetFloorLevel(startFloorName, ref startFloorLevel) < 0)
						{
							continue;
						}
						// External zones have their external base point added, so both ends are
						// expressed in the same frame.
						ValleLia.Math.Point startBasePoint = startZone.BasePointOfLower;
						if (startZone.IsExternal)
						{
							ValleLia.Math.Point externalBasePoint = startZone.ExternalBasePoint;
							startBasePoint += externalBasePoint;
						}
						// Z is replaced by the floor level. The per-floor drawing height (0 when
						// the floor is absent from the dictionary) is added on top further down.
						startBasePoint.Z = startFloorLevel;
						double startDrawHeight = 0.0;
						if (!horizonDrawHeightOfFloorNames.TryGetValue(startFloorName, out startDrawHeight))
						{
							startDrawHeight = 0.0;
						}
						double endFloorLevel = 0.0;
						if (floorHeightSetting.GetFloorLevel(endFloorName, ref endFloorLevel) >= 0)
						{
							ValleLia.Math.Point endBasePoint = endZone.BasePointOfLower;
							if (endZone.IsExternal)
							{
								ValleLia.Math.Point externalBasePoint2 = endZone.ExternalBasePoint;
								endBasePoint += externalBasePoint2;
							}
							endBasePoint.Z = endFloorLevel;
							double endDrawHeight = 0.0;
							if (!horizonDrawHeightOfFloorNames.TryGetValue(endFloorName, out endDrawHeight))
							{
								endDrawHeight = 0.0;
							}
							ValleLia.Math.Point startPoint = startBasePoint;
							startPoint.Z += startDrawHeight;
							ValleLia.Math.Point endPoint = endBasePoint;
							endPoint.Z += endDrawHeight;
							// Lane-to-X mapping shared with the vertical items. A negative lane
							// clamps to 0, then lanes 0,1,2,3,4 map to 0, +500, -500, +1000,
							// -1000. Even lanes go negative and odd lanes go positive, fanning out
							// around the zone base point.
							if (offsetTable.TryGetValue(flowItem, out int[][] offsets))
							{
								int startOffsetIndex = offsets[line.Item1.X][line.Item1.Y];
								int startClamped = 0;
								if (startOffsetIndex >= 0)
								{
									startClamped = startOffsetIndex;
								}
								startOffsetIndex = startClamped;
								int startParity = startOffsetIndex % 2;
								double startOffset = (double)(startOffsetIndex / 2 + startParity) * 500.0;
								if (startParity == 0)
								{
									startOffset = 0.0 - startOffset;
								}
								startPoint.X += startOffset;
								int endOffsetIndex = offsets[line.Item2.X][line.Item2.Y];
								int endClamped = 0;
								if (endOffsetIndex >= 0)
								{
									endClamped = endOffsetIndex;
								}
								endOffsetIndex = endClamped;
								int endParity = endOffsetIndex % 2;
								double endOffset = (double)(endOffsetIndex / 2 + endParity) * 500.0;
								if (endParity == 0)
								{
									endOffset = 0.0 - endOffset;
								}
								endPoint.X += endOffset;
							}
							HorizonShaftRouteCreateItem item = new HorizonShaftRouteCreateItem(flowAttribute, startFloorName, startPoint, endPoint);
							list.Add(item);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Finds horizontal runs on each floor. A run starts at a cell that has both a vertical and
		/// a horizontal link and walks toward higher shaft indices. It is recorded only if it
		/// reaches another cell with a vertical link. The tuple holds (shaft, floor) of the start
		/// and end cells.
		/// </summary>
		private static List<Tuple<System.Drawing.Point, System.Drawing.Point>> CreateHorizonShaftLineList(ValleLia.Databases.Document document, RoomCellTable roomCellTable, FlowItem flowItem)
		{
			var floorHeightSetting = document.FloorHeightSetting;
			int floorCount = floorHeightSetting.GetNamesArray().Length;
			// Sized from the flow grid but iterated over the room table's shaft count, so both
			// tables are expected to have the same number of shafts.
			bool[][] isStartCandidate = new bool[flowItem.FlowCellTable.ShaftCount][];
			for (int i = 0; i < roomCellTable.ShaftCount; i++)
			{
				isStartCandidate[i] = new bool[flowItem.FlowCellTable.FloorCount];
				for (int j = 0; j < floorCount; j++)
				{
					AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[i, j];
					bool hasVerticalLink = (cellType & (AutomaticShaftRouteCreateFlowCellType.OpenLowerLink | AutomaticShaftRouteCreateFlowCellType.OpenUpperLink)) != AutomaticShaftRouteCreateFlowCellType.None;
					bool hasHorizontalLink = (cellType & (AutomaticShaftRouteCreateFlowCellType.OpenLeftLink | AutomaticShaftRouteCreateFlowCellType.OpenRightLink)) != AutomaticShaftRouteCreateFlowCellType.None;
					isStartCandidate[i][j] = hasVerticalLink && hasHorizontalLink;
				}
			}
			bool[][] visited = new bool[roomCellTable.ShaftCount][];
			for (int k = 0; k < roomCellTable.ShaftCount; k++)
			{
				visited[k] = new bool[floorCount];
			}
			List<Tuple<System.Drawing.Point, System.Drawing.Point>> list = new List<Tuple<System.Drawing.Point, System.Drawing.Point>>();
			for (int shaftIndex = 0; shaftIndex < roomCellTable.ShaftCount; shaftIndex++)
			{
				for (int floorIndex = 0; floorIndex < floorCount; floorIndex++)
				{
					// Visited cells are skipped so a cell already used by a recorded run is not
					// reused as a start.
					if (!visited[shaftIndex][floorIndex] && isStartCandidate[shaftIndex][floorIndex])
					{
						int length = 0;
						bool reachedEnd = false;
						for (int j = shaftIndex; j < roomCellTable.ShaftCount; j++)
						{
							if (visited[j][floorIndex])
							{
								continue;
							}
							AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[j, floorIndex];
							// Every cell after the start must accept a link from the left, or the
							// run stops without an end.
							if (shaftIndex != j && (cellType & AutomaticShaftRouteCreateFlowCellType.OpenLeftLink) == 0)
							{
								break;
							}
							// The first later cell with a vertical link ends the run successfully.
							// For example, cells at shafts 0,1,2 flagged Upper|Right, Left|Right
							// and Left|Lower give length 2 and a run from shaft 0 to shaft 2.
							if (shaftIndex != j && (cellType & (AutomaticShaftRouteCreateFlowCellType.OpenLowerLink | AutomaticShaftRouteCreateFlowCellType.OpenUpperLink)) != 0)
							{
								reachedEnd = true;
								break;
							}
							// The start and each pass-through cell must continue to the right,
							// otherwise the run ends without reaching a vertical cell.
							if ((cellType & AutomaticShaftRouteCreateFlowCellType.OpenRightLink) == 0)
							{
								break;
							}
							length++;
						}
						if (reachedEnd)
						{
							// The end shaft is shaftIndex + length because length counts the start
							// and pass-through cells, not the end cell.
							list.Add(new Tuple<System.Drawing.Point, System.Drawing.Point>(new System.Drawing.Point(shaftIndex, floorIndex), new System.Drawing.Point(length + shaftIndex, floorIndex)));
							for (int n = 0; n < length - 1; n++)
							{
								visited[n + shaftIndex][floorIndex] = true;
							}
						}
						else
						{
							// A failed start is marked so it is not tried again.
							visited[shaftIndex][floorIndex] = true;
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds one vertical item per run from CreateShaftLineList. It decodes the run's level
		/// codes into floors and Z values, then records the lower point and the length up to the
		/// top point.
		/// </summary>
		internal static List<ShaftRouteCreateItem> CreateShaftRouteCreateItems(ValleLia.Databases.Document document, RoomCellTable roomCellTable, List<FlowItem> flowItems, double depthOfToppestFloor, Dictionary<string, double> horizonDrawHeightOfFloorNames)
		{
			Dictionary<FlowItem, int[][]> offsetTable = CreateShaftOffsetTable(document, isYOffset: false, roomCellTable, flowItems);
			var floorHeightSetting = document.FloorHeightSetting;
			string[] floorNames = floorHeightSetting.GetNamesArray();
			int floorCount = floorNames.Length;
			List<ShaftRouteCreateItem> list = new List<ShaftRouteCreateItem>();
			foreach (FlowItem flowItem in flowItems)
			{
				AutomaticShaftRouteCreateFlowAttribute flowAttribute = flowItem.FlowAttribute;
				foreach (Tuple<System.Drawing.Point, System.Drawing.Point> line in CreateShaftLineList(document, roomCellTable, flowItem))
				{
					// Level L maps back to floor (L-1)/2. An odd start 2f+1 gives floor f. An even
					// start 2f gives floor f-1, and C# truncation maps level 0 to floor 0.
					int lowerFloorIndex = (line.Item1.Y - 1) / 2;
					string lowerFloorName = floorNames[lowerFloorIndex];
					EntityKey lowerRoomKey = EntityKey.Empty;
					// The lower room is searched downward from that floor; the upper room is
					// searched upward.
					for (int i = lowerFloorIndex; i >= 0; i--)
					{
						lowerRoomKey = roomCellTable[line.Item1.X, i];
						if (!lowerRoomKey.IsEmpty)
						{
							break;
						}
					}
					if (lowerRoomKey.IsEmpty || !(document.Database.FindEntity(lowerRoomKey) is Zone lowerZone))
					{
						continue;
					}
					// End level L maps to floor L/2. Odd 2f+1 gives f; even 2f gives f, the floor
					// above the run's last cell.
					int upperFloorIndex = line.Item2.Y / 2;
					string upperFloorName = floorNames[upperFloorIndex];
					EntityKey upperRoomKey = EntityKey.Empty;
					for (int i = upperFloorIndex; i < floorCount; i++)
					{
						upperRoomKey = roomCellTable[line.Item2.X, i];
						if (!upperRoomKey.IsEmpty)
						{
							break;
						}
					}
					if (!upperRoomKey.IsEmpty && document.Database.FindEntity(upperRoomKey) is Zone upperZone)
					{
						double lowerFloorLevel = 0.0;
						if (floorHeightSetting.GetFloorLevel(lowerFloorName, ref lowerFloorLevel) >= 0)
						{
							ValleLia.Math.Point lowerBasePoint = lowerZone.BasePointOfLower;
							lowerBasePoint.Z = lowerFloorLevel;
							double lowerDrawHeight = 0.0;
							if (!horizonDrawHeightOfFloorNames.TryGetValue(lowerFloorName, out lowerDrawHeight))
							{
								lowerDrawHeight = 0.0;
							}
							double upperFloorLevel = 0.0;
							if (floorHeightSetting.GetFloorLevel(upperFloorName, ref upperFloorLevel) >= 0)
							{
								ValleLia.Math.Point baseFloorPoint = upperZone.BasePointOfLower;
								baseFloorPoint.Z = upperFloorLevel;
								double upperDrawHeight = 0.0;
								if (!horizonDrawHeightOfFloorNames.TryGetValue(upperFloorName, out upperDrawHeight))
								{
									upperDrawHeight = 0.0;
								}
								ValleLia.Math.Point lowerPoint = lowerBasePoint;
								// An odd start sits at the drawing height inside its floor. An
								// even start stays at the floor level.
								if (line.Item1.Y % 2 != 0)
								{
									lowerPoint.Z += lowerDrawHeight;
								}
								ValleLia.Math.Point upperPoint = baseFloorPoint;
								// An odd end adds the drawing height. An even end adds the full
								// floor height of that floor, or depthOfToppestFloor when the
								// height lookup fails.
								if (line.Item2.Y % 2 != 0)
								{
									upperPoint.Z += upperDrawHeight;
								}
								else
								{
									double floorHeight = 0.0;
									if (!floorHeightSetting.GetFloorHeight(upperFloorName, ref floorHeight))
									{
										floorHeight = depthOfToppestFloor;
									}
									upperPoint.Z += floorHeight;
								}
								double topZ = upperPoint.Z;
								// Runs whose top is below the lower point are dropped. A
								// zero-length result is still kept.
								if (!(topZ < lowerPoint.Z))
								{
									if (offsetTable.TryGetValue(flowItem, out int[][] offsets))
									{
										// The lane is read at lowerFloorIndex, which for an even
										// start is the floor below the run's first cell.
										int offsetIndex = offsets[line.Item1.X][lowerFloorIndex];
										int clamped = 0;
										if (offsetIndex >= 0)
										{
											clamped = offsetIndex;
										}
										offsetIndex = clamped;
										int parity = offsetIndex % 2;
										double offset = (double)(offsetIndex / 2 + parity) * 500.0;
										if (parity == 0)
										{
											offset = 0.0 - offset;
										}
										lowerPoint.X += offset;
									}
									// Only the lower point is shifted in X; the item stores the
									// length topZ - lowerPoint.Z rather than a second point.
									ShaftRouteCreateItem item = new ShaftRouteCreateItem(flowAttribute, lowerFloorName, lowerPoint, topZ - lowerPoint.Z);
									list.Add(item);
								}
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds one vertical run per unbroken stack of cells that have a lower or upper link.
		/// Heights are coded as levels: level 2*f is the floor line of floor f, and 2*f+1 is the
		/// drawing height inside floor f. Each tuple holds the run's start level in Item1 and its
		/// end level in Item2, both with the shaft index as X.
		/// </summary>
		private static List<Tuple<System.Drawing.Point, System.Drawing.Point>> CreateShaftLineList(ValleLia.Databases.Document document, RoomCellTable roomCellTable, FlowItem flowItem)
		{
			var floorHeightSetting = document.FloorHeightSetting;
			int floorCount = floorHeightSetting.GetNamesArray().Length;
			// A cell can start a run if it has a lower or an upper link. Sizes follow the same
			// shaft-count assumption as the horizontal scan.
			bool[][] isStartCandidate = new bool[flowItem.FlowCellTable.ShaftCount][];
			for (int i = 0; i < roomCellTable.ShaftCount; i++)
			{
				isStartCandidate[i] = new bool[flowItem.FlowCellTable.FloorCount];
				for (int j = 0; j < floorCount; j++)
				{
					isStartCandidate[i][j] = (flowItem.FlowCellTable[i, j] & (AutomaticShaftRouteCreateFlowCellType.OpenLowerLink | AutomaticShaftRouteCreateFlowCellType.OpenUpperLink)) != AutomaticShaftRouteCreateFlowCellType.None;
				}
			}
			bool[][] visited = new bool[roomCellTable.ShaftCount][];
			for (int k = 0; k < roomCellTable.ShaftCount; k++)
			{
				visited[k] = new bool[floorCount];
			}
			List<Tuple<System.Drawing.Point, System.Drawing.Point>> list = new List<Tuple<System.Drawing.Point, System.Drawing.Point>>();
			for (int shaftIndex = 0; shaftIndex < roomCellTable.ShaftCount; shaftIndex++)
			{
				int j = 0;
				// With no floors there is nothing to scan for this shaft.
				if (0 >= floorCount)
				{
					continue;
				}
				do
				{
					if (!visited[shaftIndex][j] && isStartCandidate[shaftIndex][j])
					{
						int length = 0;
						// Walks upward. A later cell must accept a link from below. Each counted
						// cell must continue upward, or the run ends after it. For example, Upper,
						// Lower|Upper, Lower on floors 0 to 2 gives length 3.
						for (int m = j; m < floorCount; m++)
						{
							if (visited[shaftIndex][m])
							{
								continue;
							}
							AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[shaftIndex, m];
							if (j != m && (cellType & AutomaticShaftRouteCreateFlowCellType.OpenLowerLink) == 0)
							{
								break;
							}
							length++;
							if ((cellType & AutomaticShaftRouteCreateFlowCellType.OpenUpperLink) == 0)
							{
								break;
							}
						}
						// Continuing that example: the first cell lacks a lower link, so the start
						// level becomes 1. The last cell lacks an upper link, so the end level
						// becomes 6-1=5. The tuple is (0,1)-(0,5).
						int startLevel = j * 2;
						if ((flowItem.FlowCellTable[shaftIndex, j] & AutomaticShaftRouteCreateFlowCellType.OpenLowerLink) == 0)
						{
							startLevel++;
						}
						int endLevel = (length + j) * 2;
						if ((flowItem.FlowCellTable[shaftIndex, length + j - 1] & AutomaticShaftRouteCreateFlowCellType.OpenUpperLink) == 0)
						{
							endLevel--;
						}
						list.Add(new Tuple<System.Drawing.Point, System.Drawing.Point>(new System.Drawing.Point(shaftIndex, startLevel), new System.Drawing.Point(shaftIndex, endLevel)));
						// All cells of the run are marked so later floors inside it are not
						// restarted.
						for (int n = 0; n < length; n++)
						{
							visited[shaftIndex][n + j] = true;
						}
					}
					j++;
				}
				while (j < floorCount);
			}
			return list;
		}

		/// <summary>
		/// Assigns a lane number to every linked cell of every flow. With isYOffset false it uses
		/// vertical links and runs; with true it uses horizontal links and runs. Cells without the
		/// relevant links get -1. nextOffsets is shared across flows, so a later flow using the
		/// same cell gets a higher lane than earlier flows.
		/// </summary>
		internal static Dictionary<FlowItem, int[][]> CreateShaftOffsetTable(ValleLia.Databases.Document document, bool isYOffset, RoomCellTable roomCellTable, List<FlowItem> flowItems)
		{
			int floorCount = document.FloorHeightSetting.GetNamesArray().Length;
			int[][] nextOffsets = new int[roomCellTable.ShaftCount][];
			for (int i = 0; i < roomCellTable.ShaftCount; i++)
			{
				nextOffsets[i] = new int[floorCount];
				for (int j = 0; j < floorCount; j++)
				{
					nextOffsets[i][j] = 0;
				}
			}
			Dictionary<FlowItem, int[][]> dictionary = new Dictionary<FlowItem, int[][]>();
			foreach (FlowItem flowItem in flowItems)
			{
				// First pass: each linked cell takes the current counter for its position, and the
				// counter is bumped.
				int[][] offsets = new int[flowItem.FlowCellTable.ShaftCount][];
				for (int k = 0; k < roomCellTable.ShaftCount; k++)
				{
					offsets[k] = new int[flowItem.FlowCellTable.FloorCount];
					for (int j = 0; j < floorCount; j++)
					{
						AutomaticShaftRouteCreateFlowCellType flowCell = flowItem.FlowCellTable[k, j];
						if (isYOffset)
						{
							if ((flowCell & (AutomaticShaftRouteCreateFlowCellType.OpenLeftLink | AutomaticShaftRouteCreateFlowCellType.OpenRightLink)) == AutomaticShaftRouteCreateFlowCellType.None)
							{
								offsets[k][j] = -1;
								continue;
							}
						}
						else if ((flowCell & (AutomaticShaftRouteCreateFlowCellType.OpenLowerLink | AutomaticShaftRouteCreateFlowCellType.OpenUpperLink)) == AutomaticShaftRouteCreateFlowCellType.None)
						{
							offsets[k][j] = -1;
							continue;
						}
						offsets[k][j] = nextOffsets[k][j];
						nextOffsets[k][j]++;
					}
				}
				bool[][] assigned = new bool[roomCellTable.ShaftCount][];
				for (int l = 0; l < roomCellTable.ShaftCount; l++)
				{
					assigned[l] = new bool[floorCount];
				}
				for (int k = 0; k < roomCellTable.ShaftCount; k++)
				{
					for (int j = 0; j < floorCount; j++)
					{
						// Second pass: each unassigned run is found with the same link rules as
						// the line lists. All its cells are set to the largest lane among them, so
						// the run stays straight.
						if (assigned[k][j] || offsets[k][j] < 0)
						{
							continue;
						}
						// Example: flow A over floors 0-1 of a shaft gets lanes 0,0 and leaves
						// counters 1,1. Flow B over floors 1-2 first reads lanes 1,0. It is raised
						// to 1,1, and the counters for floors 1-2 become 2.
						int maxOffset = offsets[k][j];
						int length = 0;
						if (isYOffset)
						{
							for (int m = k; m < roomCellTable.ShaftCount; m++)
							{
								AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[m, j];
								if (k != m && (cellType & AutomaticShaftRouteCreateFlowCellType.OpenLeftLink) == 0)
								{
									break;
								}
								int cellOffset = offsets[m][j];
								int larger = ((maxOffset >= cellOffset) ? maxOffset : cellOffset);
								maxOffset = larger;
								length++;
								if ((cellType & AutomaticShaftRouteCreateFlowCellType.OpenRightLink) == 0)
								{
									break;
								}
							}
						}
						else
						{
							for (int n = j; n < floorCount; n++)
							{
								AutomaticShaftRouteCreateFlowCellType cellType = flowItem.FlowCellTable[k, n];
								if (j != n && (cellType & AutomaticShaftRouteCreateFlowCellType.OpenLowerLink) == 0)
								{
									break;
								}
								int cellOffset = offsets[k][n];
								int larger = ((maxOffset >= cellOffset) ? maxOffset : cellOffset);
								maxOffset = larger;
								length++;
								if ((cellType & AutomaticShaftRouteCreateFlowCellType.OpenUpperLink) == 0)
								{
									break;
								}
							}
						}
						// Writes the run's lane back and sets the shared counter to one past it,
						// so the next flow at these cells starts above this run.
						if (0 < length)
						{
							int position = j;
							int remaining = length;
							do
							{
								if (isYOffset)
								{
									// In the horizontal case position starts at j, so k + position
									// - j walks shafts k..k+length-1 on floor j.
									nextOffsets[k + position - j][j] = maxOffset + 1;
									offsets[k + position - j][j] = maxOffset;
									assigned[k + position - j][j] = true;
								}
								else
								{
									nextOffsets[k][position] = maxOffset + 1;
									offsets[k][position] = maxOffset;
									assigned[k][position] = true;
								}
								position++;
								remaining--;
							}
							while (remaining > 0);
						}
					}
				}
				// Entries are keyed by the FlowItem instance, so lookups must use the same objects
				// passed in.
				dictionary[flowItem] = offsets;
			}
			return dictionary;
		}

		/// <summary>
		/// The table is sized from the setting's ShaftCount, and rows are filled in ShaftItemList
		/// order. Floors for which TryGetRoom fails keep the array's default key.
		/// </summary>
		internal static RoomCellTable CreateRoomCellTable(ValleLia.Databases.Document document, ValleLia.Tools.AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting)
		{
			string[] floorNames = document.FloorHeightSetting.GetNamesArray();
			int floorCount = floorNames.Length;
			RoomCellTable roomCellTable = new RoomCellTable(automaticShaftRouteCreateSetting.ShaftCount, floorCount);
			int shaftIndex = 0;
			foreach (ValleLia.Tools.AutomaticShaftRouteCreateShaftItem shaftItem in automaticShaftRouteCreateSetting.ShaftItemList)
			{
				for (int i = 0; i < floorCount; i++)
				{
					ValleLia.Tools.EntityKey room = default(ValleLia.Tools.EntityKey);
					if (shaftItem.TryGetRoom(floorNames[i], ref room))
					{
						roomCellTable[shaftIndex, i] = room;
					}
				}
				shaftIndex++;
			}
			return roomCellTable;
		}

		/// <summary>
		/// Copies flow cells into grids indexed by the document's floor order. When
		/// selectedFlowIndexs is non-null, only flows whose position in FlowItemList is listed are
		/// included; a null list includes all.
		/// </summary>
		internal static List<FlowItem> CreateFlowItems(ValleLia.Databases.Document document, ValleLia.Tools.AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting, List<int> selectedFlowIndexs)
		{
			var floorHeightSetting = document.FloorHeightSetting;
			string[] floorNames = floorHeightSetting.GetNamesArray();
			int floorCount = floorNames.Length;
			List<FlowItem> list = new List<FlowItem>();
			Dictionary<string, int> floorIndexOfNames = new Dictionary<string, int>();
			for (int i = 0; i < floorCount; i++)
			{
				floorIndexOfNames[floorNames[i]] = i;
			}
			int flowIndex = 0;
			foreach (ValleLia.Tools.AutomaticShaftRouteCreateFlowItem flowItem in automaticShaftRouteCreateSetting.FlowItemList)
			{
				// flowIndex counts every entry, including skipped ones, so selection indices refer
				// to positions in the full list.
				if (selectedFlowIndexs != null && !selectedFlowIndexs.Contains(flowIndex))
				{
					flowIndex++;
					continue;
				}
				// The attribute is cloned, so later changes to the built items do not touch the
				// setting's attribute object.
				AutomaticShaftRouteCreateFlowAttribute flowAttribute = flowItem.FlowAttribute.Clone();
				FlowCellTable flowCellTable = new FlowCellTable(automaticShaftRouteCreateSetting.ShaftCount, floorHeightSetting.FloorCount);
				// Cells whose floor name is not among the document's floors are ignored. If floor
				// names repeat, the last index for that name is used.
				foreach (ValleLia.Tools.AutomaticShaftRouteCreateFlowCellLocation key in flowItem.FlowCells.Keys)
				{
					int floorIndex = -1;
					if (floorIndexOfNames.TryGetValue(key.BaseFloorName, out floorIndex))
					{
						int shaftIndex = key.ShaftIndex;
						flowCellTable[shaftIndex, floorIndex] = flowItem.FlowCells[key];
					}
				}
				list.Add(new FlowItem(document, flowAttribute, flowCellTable));
				flowIndex++;
			}
			return list;
		}

		/// <summary>
		/// Convenience overload that includes every flow.
		/// </summary>
		internal static List<FlowItem> CreateFlowItems(ValleLia.Databases.Document document, ValleLia.Tools.AutomaticShaftRouteCreateSetting automaticShaftRouteCreateSetting)
		{
			return CreateFlowItems(document, automaticShaftRouteCreateSetting, null);
		}
	}
}
