/*
 * Supplies the duct's screen search points, fabrication export rows, zone membership and end-face
 * paint decision. AddDummyAreasToDrawEntity and IsPaintable both read the view transform of the
 * drawing surface, and both read the end sections that get_ChainedItem(1) and get_ChainedItem(2)
 * return. GetDependOnZoneList sums the zone-line lengths between StartPoint and EndPoint for each
 * zone, then picks zones from those totals. The export methods return rows of name, value and
 * description tuples taken from the first chained item. Most exits call GC.KeepAlive(this) just
 * before returning.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクト
	/// </summary>
	public partial class Duct : FacilityEntity , IMeasure, IMeasureWHNotation , IRoute , IReverse , IModifyOnAxis , IShowSectionMark , IDordeNoExport , IIFCExportInsulationThickness
	{
		/// <summary>
		/// Adds search points to drawEntity for hit testing. When the transformed direction of the
		/// first end passes IsNearXY, the four edge points of that end's cross-section rectangle
		/// are added. Otherwise the two end anchor points are added. Each point is moved by the
		/// surface matrix and then multiplied by TransformScale.
		/// </summary>
		public override void AddDummyAreasToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface,ContainerNode thisNode)
		{
			Point vector = get_ChainedItem(1).Vector;
			if(drawingSurface != null)
			{
				Matrix paintMatrix = drawingSurface.TransformMatrix;
				vector *= paintMatrix;
			}
			System.Drawing.PointF drawingPointVector;
			if(vector.IsNearXY())
			{
				Rectangle rect = get_ChainedItem(1).GetRectangle();
				if(SingleLineSetting.VertialDuctPaperSize)
				{
					// The sizes are divided by TransformScale so that the multiply at the edge
					// loop brings them back to the sizes GetVertical…SingleSize returns.
					rect.Width = GetVerticalDuctWSingleSize(drawingSurface) / drawingSurface.TransformScale;
					rect.Height = GetVerticalDuctHSingleSize(drawingSurface) / drawingSurface.TransformScale;

				}
				for(int i = 0;i < 4;i++)
				{
					Point pt = rect.get_Edge(i);
					if(drawingSurface != null)
					{
						Matrix paintMatrix = drawingSurface.TransformMatrix;
						pt *= paintMatrix;
						pt *= drawingSurface.TransformScale;
					}
					drawingPointVector = (System.Drawing.PointF)pt;
					drawEntity.AddSearchRange(drawingPointVector);
				}
			}
			else
			{
				Point startAnchorPoint = get_ChainedItem(1).Point;
				Point endAnchorPoint = get_ChainedItem(2).Point;
				// In single-line plan mode the anchors may be replaced by an expanded search line.
				// The node passed in is fetched again if it is null or belongs to another entity.
				if(IsSingle(drawingSurface.ViewportID) && ValleLia.Application.PlanMode)
				{
					if (thisNode == null || thisNode.ID != this.ID)
					{
						thisNode = GetContainerNode();
					}
					Line searchLine  = default(Line);
					if(GetExpandSearchLine(thisNode,ref searchLine))
					{
						startAnchorPoint = searchLine.S;
						endAnchorPoint = searchLine.E;
					}
				}
				if(drawingSurface != null)
				{
					Matrix paintMatrix = drawingSurface.TransformMatrix;
					startAnchorPoint *= paintMatrix;
					startAnchorPoint *= drawingSurface.TransformScale;
					paintMatrix = drawingSurface.TransformMatrix;
					endAnchorPoint *= paintMatrix;
					endAnchorPoint *= drawingSurface.TransformScale;
				}
				drawingPointVector = (System.Drawing.PointF)startAnchorPoint;
				drawEntity.AddSearchRange(drawingPointVector);
				drawingPointVector = (System.Drawing.PointF)endAnchorPoint;
				drawEntity.AddSearchRange(drawingPointVector);
			}
			
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 端部形状データを戻します
		/// </summary>
		/// <returns>形状データ</returns>
		public override FabricateDuctUnit GetFabricateDuctUnit()
		{
			return new FabricateDuctUnitOfDuct(this);
		}

		/// <summary>
		/// 部材ID等の共通情報リスト取得
		/// </summary>
		/// <returns>Item1：名称、Item2：設定値、Item3：設定値説明文</returns>
		public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_PartsInfos()
		{
			// The part ID is always "200", and its description is EntityName. Shape and direction
			// are both fixed at "0" with the description "なし".
			var answer = new List<Tuple<string, string, string>>();

			string Name, SetUp;

			SetUp = "200";
			Name = "部材ID";
			answer.Add(new Tuple<string, string, string>(Name, SetUp, EntityName));
			
			answer.Add(new Tuple<string, string, string>("形状", "0", "なし"));
			answer.Add(new Tuple<string, string, string>("向き", "0", "なし"));

			GC.KeepAlive(this);
			return answer;
		}

		/// <summary>
		/// 各部材特定のパラメータ情報リスト取得
		/// </summary>
		/// <returns>Item1：名称、Item2：設定値、Item3：設定値説明文</returns>
		public override List<Tuple<string, string, string>> GetFabricateDuctExportValues_Parameters()
		{
			var answer = new List<Tuple<string, string, string>>();

			string Name, Comment;

			double dSetUp;
			Comment = "";

			// W comes from LRSize and H from LUSize of the first end, and L from LengthRealLines.
			// ToString formats them with the current culture.
			dSetUp = this.get_ChainedItem(1).LRSize;
			Name = "W";
			answer.Add(new Tuple<string, string, string>(Name, dSetUp.ToString(), Comment));

			dSetUp = this.get_ChainedItem(1).LUSize;
			Name = "H";
			answer.Add(new Tuple<string, string, string>(Name, dSetUp.ToString(), Comment));

			dSetUp = this.LengthRealLines;
			Name = "L";
			answer.Add(new Tuple<string, string, string>(Name, dSetUp.ToString(), Comment));

			GC.KeepAlive(this);
			return answer;
		}


		/// <summary>
		/// 依存ゾーンレベル名称リストを取得
		/// </summary>
		/// <param name="categoryName">ゾーンカテゴリ名称</param>
		/// <param name="isContainExternal">外部ゾーンを考慮するか</param>
		/// <param name="existUnsetZone">未設定ゾーンが存在するか</param>
		public override List<string> GetDependOnZoneList(string categoryName, bool isContainExternal, ref bool existUnsetZone)
		{
			existUnsetZone = false;
			List<string> answer = new List<string>();
			List<string> workZoneNames = null;
			Dictionary<string, double> houseZoneMeasures = new Dictionary<string, double>();
			workZoneNames = new List<string>();
			double distance;

			ZoneLines innerLines = GetZoneInnerLinesWithOutsideLine(categoryName, this.StartPoint, this.EndPoint,isContainExternal);
			if(innerLines != null && innerLines.Count > 0)
			{
				foreach (ZoneLine targetLine in innerLines)
				{
					if (!String.IsNullOrEmpty(targetLine.ZoneName))
					{
						if(!workZoneNames.Contains(targetLine.ZoneName))
						{
							workZoneNames.Add(targetLine.ZoneName);
							// The first line of a zone stores its length, and later lines add to
							// it. For example, zone A lines spanning 0–300 and 500–800 total 600.
							houseZoneMeasures[targetLine.ZoneName] = targetLine.DistanceE - targetLine.DistanceS;
						}
						else
						{
							distance = targetLine.DistanceE - targetLine.DistanceS;
							double summary = houseZoneMeasures[targetLine.ZoneName] + distance;
							houseZoneMeasures[targetLine.ZoneName] = summary;
						}
					}
					else
					{
						existUnsetZone = true;
					}
				}
			}


			if(workZoneNames.Count == 0)
			{
				GC.KeepAlive(this);
				return answer;
			}
			// With two or more zones, the names are ordered by the category's GetUsingNames order.
			// The external-aware setting is used when isContainExternal is true. An unknown
			// category leaves the order as first found.
			if(workZoneNames.Count  > 1) 
			{
				ZoneSetting zoneSetting = Database.ZoneSetting;
				if(isContainExternal)
				{
					zoneSetting = Database.ZoneSettingWithExternal;
				}
				ZoneCategory category = zoneSetting[categoryName];
				if(category != null)
				{
					workZoneNames.Sort(new StringListComparer(category.GetUsingNames()));
				}
			}
			// A neck takes the single zone with the largest total. A zone replaces the current
			// pick only when it exceeds the current maximum by more than 0.001, so near-ties keep
			// the earlier sorted name. For example, A 400 and B 400.0005 give A. If every total is
			// at most 0.001, the first name is kept and existUnsetZone is left unchanged.
			if(this.IsNeck())
			{
				double maxGreter =0;
				string matchZonename = workZoneNames[0];
				foreach(string zoneName in workZoneNames)
				{
					if(maxGreter + 0.001 < houseZoneMeasures[zoneName])
					{
						matchZonename = zoneName;
						maxGreter = houseZoneMeasures[zoneName];
						existUnsetZone = false;
					}
				}
				answer.Add(matchZonename);
			}
			else
			{
				// A non-neck duct lists every zone whose total is not near zero, in sorted order.
				foreach(string zoneName in workZoneNames)
				{
					if (!Calc.IsNearZero(houseZoneMeasures[zoneName]))
					{
						answer.Add(zoneName);
					}
				}
				// If all totals are near zero and no unnamed line was seen, the first sorted zone
				// is still returned.
				if(!existUnsetZone && answer.Count == 0
					&& workZoneNames.Count != 0)
				{
					answer.Add(workZoneNames[0]);
				}
			}

			GC.KeepAlive(this);
			return answer;
		}

		/// <summary>
		/// 部材内の識別子を表示したゾーンラインリスト取得　（繋ぎライン単体用）：識別子リストを返さない
		/// </summary>
		/// <param name="startPoint">開始点</param>
		/// <param name="endPoint">終了点</param>
		/// <returns>ゾーンラインリスト</returns>
		public override ZoneLines GetZoneInnerLinesNeck(Point startPoint, Point endPoint)
		{
			ZoneLine zoneLine;
			string zoneName = null;
			Zone zone;
			ZoneLines answer = new ZoneLines();
			zoneName = null;
			System.Drawing.Color color = default(System.Drawing.Color);
			// When GetNeckZone gives a zone, one zone line spans the whole start–end segment. It
			// takes its SortID from the database zone when that zone exists. Otherwise the base
			// calculation with true is used.
			if (GetNeckZone(ref zoneName, ref color))
			{
				zoneLine = new ZoneLine();
				zoneLine.CategoryName = this.CheckModeSetting.GetZoneCategory(); ;
				zoneLine.ZoneName = zoneName;
				zoneLine.Color = color;
				Line line = new Line(startPoint, endPoint);
				zoneLine.Line = line;
				zoneLine.SetDistance(startPoint);
				string categoryKey = zoneLine.CategoryName;
				zone = Database.Zones[categoryKey, zoneName] ;
				if(zone!= null)
				{
					zoneLine.SortID = zone.SortID;
				}
				answer.Add(zoneLine);

				return answer;
			}

			GC.KeepAlive(this);
			return base.GetZoneInnerLines(startPoint, endPoint,true);
		}
		/// <summary>
		/// 塗りつぶし可能かどうかを返します
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>塗りつぶし可能な場合 true</returns>
		protected override bool IsPaintable(IDrawingSurface drawingSurface)
		{
			bool isParallel = false;
			if (!IsDraw(drawingSurface)) return false;
			Matrix reverseMatrix = drawingSurface.TransformReverseMatrix;
			Point viewDirection = Point.ZVector * reverseMatrix;
			// Only a duct whose Vector is parallel to the view direction can refuse painting. All
			// other ducts return true at the end.
			if(Vector.IsParallel(viewDirection))
			{
				ContainerNode thisNode;
				ContainerNode thatNode = null;
				// An end qualifies when its vector is parallel to the view and the isParallel
				// output comes back false. The first end searches toward branch 0 and the second
				// toward the parent. A connected end paints at once.
				if(get_ChainedItem(1) != null && get_ChainedItem(1).Vector.IsParallel(viewDirection,ref isParallel) && !isParallel )
				{
					if(get_ChainedItem(1).ConnectEnd)
					{
						return true;
					}
					thisNode = ContainerNode;
					if(thisNode != null)
					{
						thatNode = thisNode.get_Branch(0);
					}
				}
				else if(get_ChainedItem(2) != null && get_ChainedItem(2).Vector.IsParallel(viewDirection,ref isParallel) && !isParallel )
				{
					if(get_ChainedItem(2).ConnectEnd)
					{
						return true;
					}
					thisNode = ContainerNode;
					if(thisNode != null)
					{
						thatNode = thisNode.Parent;
					}
				}
				else
				{
					GC.KeepAlive(this);
					return true;
				}
				// Walks node by node away from thatNode. Gaskets, nodes with ID 0 and IDs with no
				// entity are passed over. The first other entity decides the result: hidden gives
				// true, a route gives false, and Transparency gives false. N003 also gives false
				// while this duct is not transparent. Anything else gives true. A dead end gives
				// false.
				while(thisNode != null && thatNode != null)
				{
					ContainerNode nextNode =  thisNode.GetNodeToBranchingNodeOfOtherNodeSide(thatNode);
					if(nextNode == null)
					{
						return false;
					}
					thatNode = thisNode;
					thisNode = nextNode;
					if (thisNode.ID != 0)
					{
						DbEntity dbe = FindEntity(thisNode.ID);
						if(dbe!= null)
						{
							if(dbe.GetType() == typeof(Gasket))
							{
								continue;
							}
							if(!dbe.IsDraw(drawingSurface))
							{
								return true;
							}
							FacilityEntity thatEntity = dbe as FacilityEntity;
							if(thatEntity != null)
							{
								if(thatEntity.IsRoute())
								{
									return false;
								}
								else
								{
									if(thatEntity.Paint == PaintFlags.Transparency)
									{
										return false;
									}
									else if(thatEntity.Paint == PaintFlags.N003 && Paint != PaintFlags.Transparency)
									{
										return false;
									}
			
									return true;
								}
							}
						}
					}
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// サポート領域設定のための 最大Size , 0Size , 周囲長サイズを戻します。
		/// </summary>
		/// <returns>parameter取得を行う値：最大値、　０値　周囲長</returns>
		protected override Tuple<double, double, double> GetParameterForSupportInterval()
		{
			// Returns the first end's MaxSize, a zero, and its perimeter 2(W+H). For example, W
			// 400 and H 200 give a perimeter of 1200. It returns null when the end or its size is
			// null.
			ChainedItem thisChainedItem = this.get_ChainedItem(1);
			if (thisChainedItem != null)
			{
				Size size = thisChainedItem.Size;
				if (size != null)
				{
					double value = size.MaxSize;
					double parameter3 = (thisChainedItem.Size.W + thisChainedItem.Size.H) * 2;
					GC.KeepAlive(this);
					return new Tuple<double, double, double>(value, 0, parameter3);
				}
			}
			return null;
		}

	}
}
