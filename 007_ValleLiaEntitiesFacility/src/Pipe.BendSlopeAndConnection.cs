/*
 * Part of the pipe entity that derives drawing points, sizes and property values from the
 * container node graph and the pipe's numbered chained items. GetFlangeMarkPoint walks the nodes
 * from one pipe end until it reaches a shape end, an entity drawn in full, or a marked entity.
 * GetFlangeArea turns those points into hide areas for each end whose pipe end symbol property is
 * set. The bend helpers read points or boxes from the first, last or middle ID of GetBendRouteIDs.
 * ReverseMeasure rewrites the reference names and ratios of linked measures for a reversed pipe,
 * and the slope methods store a numerator/denominator slope and compare it with the slope computed
 * from the end heights. The methods here that change properties or linkages call Backup before the
 * first change.
 */
namespace ValleLia.Entities.Facility
{
	using System.Collections.Generic;
	using static ValleLia.Application;
	using ValleLia.Drawing;
	using ValleLia.Databases;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Math;
	using ValleLia.Tools;

	/// <summary>
	/// 配管クラスです。
	/// </summary>
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		#region 簡略図

		/// <summary>
		/// フランジ記号表示点を求めます。
		/// </summary>
		/// <param name="drawingSurface">作画面</param>
		/// <param name="item">ケーブル識別点</param>
		/// <param name="centerPoint">中心点</param>
		/// <returns>フランジ記号表示点</returns>
		public Point GetFlangeMarkPoint(IDrawingSurface drawingSurface, ChainedItem item, ref Point centerPoint)
		{
			// markPoint starts at the chained item's point, so every exit that does not move it
			// returns the pipe end itself.
			Point markPoint;

			// centerPoint is cleared first so that a null item leaves both outputs empty.
			centerPoint = Point.Empty;
			if (item == null)
			{
				return Point.Empty;
			}

			centerPoint = item.Point;
			markPoint = item.Point;

			if (this.SingleLineSetting.FlangeDisplay == false)
			{
				// フランジ記号を表示しない
				return markPoint;
			}

			// Without a container node there is no graph to walk, so the mark stays on the pipe
			// end.
			var thisNode = this.GetContainerNode();
			if (thisNode == null)
			{
				return markPoint;
			}

			/************************************
			**	簡略タイプの図形を辿り処理
			************************************/
			ContainerNode otherNode;
			// End 1 looks toward the parent node and any other end number toward the first branch,
			// the same sides GetStartPoint and GetEndPoint use.
			if (item.No == 1)
			{
				otherNode = thisNode.Parent;
			}
			else
			{
				otherNode = thisNode.get_Branch(0);
			}

			// Visited nodes are recorded so that a closed loop of nodes ends the walk instead of
			// repeating forever.
			var checkNodeList = new List<ContainerNode>();
			checkNodeList.Add(thisNode);

			while (otherNode != null)
			{
				/************************************
				**	旋回検知
				************************************/
				if (checkNodeList.Contains(otherNode))
				{
					break;
				}

				checkNodeList.Add(otherNode);

				/************************************
				**	図形の端なら終了
				************************************/
				if (otherNode.ID == 0)
				{
					// A node with ID 0 has no entity. For shape type "S" the mark is pulled back
					// 0.35 against the item's vector; any other shape keeps the pipe end.
					if (otherNode.ShapeType == "S")
					{
						var moveVector = this.GetSingleMoveVector(item.Vector, 0.35, drawingSurface);
						markPoint = item.Point - moveVector;
						break;
					}

					// 立上下口、図形の端
					break;
				}

				// A missing entity, or one that is not a FacilityEntity, ends the walk with the
				// current mark point.
				var otherEntity = this.FindEntity(otherNode.ID) as FacilityEntity;
				if (otherEntity == null)
				{
					// 立上下口、図形の端
					break;
				}

				// Port number on the other entity that faces the node just left, used to pick its
				// chained item or offset.
				short no = (short)otherNode.GetPortNo(thisNode);
				// An entity that cannot be drawn in simplified form is treated as equipment. The
				// mark goes 0.7 out from its facing port, twice the 0.35 used for the pipe end
				// offsets.
				if (otherEntity.canSingleDepiction(drawingSurface) == false)
				{
					var otherItem = otherEntity.get_ChainedItem(no);
					if (otherItem != null)
					{
						// 機器
						centerPoint = otherItem.Point;
						var moveVector2 = this.GetSingleMoveVector(otherItem.Vector, 0.7, drawingSurface);
						markPoint = centerPoint + moveVector2;
					}
					break;
				}

				// Entities that can build a simplified chained item place the mark 0.7 along that
				// item's vector, measured from the item point.
				if (otherEntity.CanSingleChainedItemPoint() == true)
				{
					// ケーブル識別点を作る
					var otherItem = otherEntity.GetSingleChainedItem(no, drawingSurface);
					if (otherItem != null)
					{
						// マーク表示点（スリーブ）
						centerPoint = otherItem.Point;
						var moveVector2 = this.GetSingleMoveVector(otherItem.Vector, 0.7, drawingSurface);
						markPoint = centerPoint + moveVector2;
					}
					break;
				}
				else if (otherEntity.IsShowSingleMark() == true)
				{
					// マーク表示
					centerPoint = otherEntity.GetMarkPoint(drawingSurface);
					// Here the offset comes from the other entity's own GetSingleMoveVector by
					// port number, not from a chained item vector.
					var moveVector = otherEntity.GetSingleMoveVector(no, 0.7, drawingSurface);
					markPoint = centerPoint + moveVector;
					break;
				}
				else
				{
					// A packing on a main node ends the walk. Only for shape type "S" is the mark
					// moved, to 0.35 back from the packing's base point along this pipe end's
					// vector.
					if (otherNode.IsMainNode() == true && otherEntity.IsPacking() == true)
					{
						if (otherNode.ShapeType == "S")
						{
							centerPoint = otherEntity.BasePoint;
							var moveVector = this.GetSingleMoveVector(item.Vector, 0.35, drawingSurface);
							markPoint = centerPoint - moveVector;
						}
						break;
					}

					// Only nodes that are neither main nodes nor route movements are passed
					// through to the next node.
					if (otherNode.IsMainNode() == true || otherNode.Movement.IsRoute() == true)
					{
						// 図形が開放されている
						break;
					}

					/************************************
					**	継ぐ図形、分岐点が残っている
					************************************/
					var nextOtherNode = otherNode.GetNodeToBranchingNodeOfOtherNodeSide(thisNode);
					// The node just checked becomes the reference, so the next GetPortNo call and
					// the next side lookup are relative to it.
					thisNode = otherNode;
					otherNode = nextOtherNode;
					continue;
				}
			}

			return markPoint;
		}

		/// <summary>
		/// フランジ記号表示点を求めます。
		/// </summary>
		/// <param name="drawingSurface">作画面</param>
		/// <param name="item">ケーブル識別点</param>
		/// <returns>フランジ記号表示点</returns>
		public Point GetFlangeMarkPoint(IDrawingSurface drawingSurface, ChainedItem item)
		{
			// The centre point is discarded; callers that need it use the ref overload.
			Point centerPoint = new Point();
			return this.GetFlangeMarkPoint(drawingSurface, item, ref centerPoint);
		}

		/// <summary>
		/// フランジ記号の符号領域を求めます。
		/// </summary>
		/// <param name="drawingSurface">作画面</param>
		/// <param name="item1">ケーブル識別点側１</param>
		/// <param name="item2">ケーブル識別点側２</param>
		/// <param name="vector">入出力の目印矢印の方向</param>
		/// <returns>フランジ記号領域</returns>
		public HideAreaList GetFlangeArea(IDrawingSurface drawingSurface, ChainedItem item1, ChainedItem item2, Point vector)
		{
			var hideAreaList = new HideAreaList();

			if (this.SingleLineSetting.FlangeDisplay == false)
			{
				// フランジ記号を表示しない
				return hideAreaList;
			}

			/***********************************
			**	条件の判定
			************************************/
			if (item1 == null || item2 == null)
			{
				return hideAreaList;
			}

			if (Calc.IsNearZero(item1.Point.Distance(item2.Point)))
			{
				// 長さ ０ の管の両端は処理しない
				return hideAreaList;
			}

			// An inverted route whose two items connect at different ends produces no area.
			if (this.IsInversionRoute(item1, item2) == true &&
				item1.ConnectEnd != item2.ConnectEnd)
			{
				return hideAreaList;
			}

			// The two pipe end symbol properties decide which ends get an area. If both are empty,
			// nothing needs hiding.
			string flangeMarkName1 = this.GetPropertyValue("管端記号①", "");
			string flangeMarkName2 = this.GetPropertyValue("管端記号②", "");
			if (string.IsNullOrEmpty(flangeMarkName1) == true &&
				string.IsNullOrEmpty(flangeMarkName2) == true)
			{
				return hideAreaList;
			}

			Point center, markPoint;
			// One center variable serves both ends, and each GetFlangeMarkPoint call overwrites it
			// before Add reads it.
			center = new Point();

			/************************************
			**	領域を加える
			************************************/
			if (string.IsNullOrEmpty(flangeMarkName1) == false)
			{
				markPoint = this.GetFlangeMarkPoint(drawingSurface, item1, ref center);
				hideAreaList.Add(markPoint, center, vector);
			}
			if (string.IsNullOrEmpty(flangeMarkName2) == false)
			{
				markPoint = this.GetFlangeMarkPoint(drawingSurface, item2, ref center);
				hideAreaList.Add(markPoint, center, vector);
			}

			return hideAreaList;
		}

		#endregion

		#region 曲げ

		/// <summary>
		/// 曲げ経路の始点を求めます。
		/// </summary>
		/// <param name="id">始点側の配管ID</param>
		/// <returns>始点</returns>
		public Point GetBendStartPoint(ref uint id)
		{
			List<uint> routeIDs = this.GetBendRouteIDs();
			// An empty route list, or a first ID that is not a Pipe, falls through to id 0 and an
			// empty point.
			var pipe = routeIDs.Count == 0 ? null : this.FindEntity(routeIDs[0]) as Pipe;
			if (pipe != null)
			{
				id = pipe.ID;
				// With a single pipe in the route, its own start point is the answer.
				if (routeIDs.Count == 1)
				{
					return pipe.StartPoint;
				}

				var item1 = pipe.get_ChainedItem(1);
				var item2 = pipe.get_ChainedItem(2);
				if (item1 != null && item2 != null)
				{
					// With several pipes, StartPoint is returned when chained item 1 is not a bend
					// connection, and EndPoint otherwise. If either chained item is missing, the
					// method falls through to id 0.
					if (item1.IsBendConnectType() == false)
					{
						return pipe.StartPoint;
					}
					return pipe.EndPoint;
				}
			}

			id = 0;
			return Point.Empty;
		}

		/// <summary>
		/// 曲げ経路の終点を求めます。
		/// </summary>
		/// <param name="id">終点側の配管ID</param>
		/// <returns>終点</returns>
		public Point GetBendEndPoint(ref uint id)
		{
			List<uint> routeIDs = this.GetBendRouteIDs();
			// Same logic as GetBendStartPoint, starting from the last route ID. The multi-pipe
			// branch uses the same chained item 1 test.
			var pipe = routeIDs.Count == 0 ? null : this.FindEntity(routeIDs[routeIDs.Count - 1]) as Pipe;
			if (pipe != null)
			{
				id = pipe.ID;
				if (routeIDs.Count == 1)
				{
					return pipe.EndPoint;
				}

				var item1 = pipe.get_ChainedItem(1);
				var item2 = pipe.get_ChainedItem(2);
				if (item1 != null && item2 != null)
				{
					if (item1.IsBendConnectType() == false)
					{
						return pipe.StartPoint;
					}
					return pipe.EndPoint;
				}
			}

			id = 0;
			return Point.Empty;
		}

		/// <summary>
		/// 曲げ経路の中央の図形の外形を求めます。
		/// </summary>
		/// <param name="box">外形</param>
		/// <returns>求められた場合 true</returns>
		public bool Calc_GetBendBoundingBox(ref Box box)
		{
			List<uint> routeIDs = this.GetBendRouteIDs();
			if (routeIDs.Count == 0)
			{
				return false;
			}

			uint centerID;
			// The middle ID is picked, taking the lower middle for even counts. With 4 IDs the
			// index is 4/2−1 = 1, with 5 IDs it is (5−1)/2 = 2, and with 1 ID it is index 0.
			if (routeIDs.Count == 1)
			{
				centerID = routeIDs[0];
			}
			else if (routeIDs.Count % 2 == 0)
			{
				centerID = routeIDs[routeIDs.Count / 2 - 1];
			}
			else
			{
				centerID = routeIDs[(routeIDs.Count - 1) / 2];
			}

			// box is left untouched when the entity cannot be found.
			var entity = this.FindEntity(centerID) as FacilityEntity;
			if (entity != null)
			{
				box = entity.GetBoundingBox();
				return true;
			}

			return false;
		}

		/// <summary>
		/// 曲げの長さを求めます。
		/// </summary>
		/// <param name="pipeEdge">管端</param>
		/// <param name="coverCenter">カバーの中心</param>
		/// <param name="bendID">曲げID</param>
		/// <returns>長さ</returns>
		private double GetBendLength(Point pipeEdge, Point coverCenter, uint bendID)
		{
			// Returns 0 when bendID does not resolve to a PipeBend.
			var bend = this.FindEntity(bendID) as PipeBend;
			if (bend == null)
			{
				return 0;
			}

			Arc arc = bend.BendArc;
			// Arc length between the two points is the angle difference, folded by ReviseHalf180,
			// times the circumference over 360. For example, if the fold leaves a 90 degree
			// difference as 90, radius 100 gives 90 × 628.3 / 360 ≈ 157.1.
			double edgeAngle = arc.GetAngle(pipeEdge);
			double centerAngle = arc.GetAngle(coverCenter);
			double circumference = arc.Radius * 2 * System.Math.PI;
			return Angle.ReviseHalf180(System.Math.Abs(centerAngle - edgeAngle)) * circumference / 360;
		}

		#endregion

		#region 寸法

		/// <summary>
		/// 関連付けられた寸法の参照点を反転します。
		/// </summary>
		public void ReverseMeasure()
		{
			// A null list means there is nothing to update.
			List<uint> linkedList = this.GetLinkedList();
			if (linkedList == null)
			{
				return;
			}

			// Reference names on one side are paired with their counterparts on the other.
			// UpperPoint1 pairs with LowerPoint3 and UpperPoint3 with LowerPoint1, while 2 and 4
			// keep their numbers.
			var pairs = new Dictionary<string, string>();
			pairs["EdgePointS"] = "EdgePointE";
			pairs["FlowInPoint"] = "FlowOutPoint";
			pairs["UpperPoint1"] = "LowerPoint3";
			pairs["UpperPoint2"] = "LowerPoint2";
			pairs["UpperPoint3"] = "LowerPoint1";
			pairs["UpperPoint4"] = "LowerPoint4";
			pairs["RightPointOfUpper"] = "LeftPointOfLower";
			pairs["TopPointOfUpper"] = "TopPointOfLower";
			pairs["LeftPointOfUpper"] = "RightPointOfLower";
			pairs["BottomPointOfUpper"] = "BottomPointOfLower";
			pairs["OnLineRightCenter"] = "OnLineLeftCenter";
			pairs["OnLineRightOfUpper"] = "OnLineLeftOfLower";
			pairs["OnLineTopOfUpper"] = "OnLineTopOfLower";
			pairs["OnLineLeftOfUpper"] = "OnLineRightOfLower";
			pairs["OnLineBottomOfUpper"] = "OnLineBottomOfLower";

			// Both directions are added so a lookup works from either side; for example,
			// EdgePointE maps back to EdgePointS.
			var reverseNames = new Dictionary<string, string>();
			foreach (string key in pairs.Keys)
			{
				reverseNames[key] = pairs[key];
				reverseNames[pairs[key]] = key;
			}

			// Backup runs once, before any linkage is rewritten.
			this.Backup();
			foreach (uint id in linkedList)
			{
				DbEntity entity = this.FindEntity(id);
				// Only measure entities are touched; other linked entities are skipped.
				if (entity == null || entity.EntityType != "General.Measure.Measure")
				{
					continue;
				}

				foreach (LinkageItem linkage in entity.GetLinkageItems())
				{
					// Links to other entities, or links with no parameter, stay as they are.
					if (linkage.ID != this.ID || string.IsNullOrEmpty(linkage.Parameter1))
					{
						continue;
					}

					string parameter = null;
					bool changed = false;
					// The parameter holds a base name with an optional (n) number and [x] bracket
					// values. The base name is swapped through reverseNames or kept as is.
					string name = StringConvert.GetParameterName(linkage.Parameter1);
					if (reverseNames.TryGetValue(name, out parameter))
					{
						changed = true;
					}
					else
					{
						parameter = name;
					}

					// A parenthesised 1 or 2 swaps to the other number. Any other number is
					// written back unchanged, but the parameter still counts as changed.
					if (linkage.Parameter1.IndexOf("(") >= 0)
					{
						int no = StringConvert.GetParameterParenthesisToInt(linkage.Parameter1, 0);
						if (no == 1)
						{
							no = 2;
						}
						else if (no == 2)
						{
							no = 1;
						}
						parameter += "(" + no + ")";
						changed = true;
					}

					if (linkage.Parameter1.IndexOf("[") >= 0)
					{
						// Bracket values are ratios along the pipe, so each is mirrored to 1 −
						// ratio; for example, 0.25 becomes 0.75.
						int index = 0;
						// OnLineRidge carries an angle in the first bracket and the ratio in the
						// second. If 30 is unchanged by the folds, the offset is 60 and the angle
						// becomes 30 + 120 = 150, a reflection about 90 degrees.
						if (name == "OnLineRidge")
						{
							double angle = StringConvert.GetParameterBracketToDouble(linkage.Parameter1, 0);
							double halfAngle = Angle.ReviseHalf(angle);
							double offset;
							if (halfAngle > 0)
							{
								offset = 90 - halfAngle;
							}
							else
							{
								offset = -90 - halfAngle;
							}
							double reversedAngle = Angle.Revise(angle) + offset * 2;
							parameter += "[" + Angle.Revise360(reversedAngle) + "]";
							index = 1;
						}
						double ratio = StringConvert.GetParameterBracketToDouble(linkage.Parameter1, index);
						parameter += "[" + (1 - ratio) + "]";
					}
					else if (changed == false)
					{
						continue;
					}

					// The new parameter is written under the same linkage name, keeping
					// Parameter2.
					entity.AddLinkageItem(linkage.Name, this, parameter, linkage.Parameter2);
				}
			}
		}

		#endregion

		#region 厚さ・サイズ

		/// <summary>
		/// ダクトの板厚を取得します。
		/// </summary>
		/// <returns>板厚</returns>
		public override double GetDuctThickness()
		{
			// The T16 flag selects the T16 thickness rule; otherwise the base class value is used.
			if (this.T16)
			{
				return this.GetDuctThicknessT16();
			}
			return base.GetDuctThickness();
		}

		/// <summary>
		/// 配管の肉厚を取得します。
		/// </summary>
		/// <returns>肉厚</returns>
		public override double GetPipeThickness()
		{
			// Only pipes have a wall thickness. A missing inner or outer diameter property also
			// gives 0.
			if (this.IsPipe() == false)
			{
				return 0;
			}

			string value = null;
			if (this.TryGetPropertyValue("内径", ref value) == false)
			{
				return 0;
			}
			double innerDiameter = StringConvert.ToDouble(value);

			if (this.TryGetPropertyValue("外径", ref value) == false)
			{
				return 0;
			}
			double outerDiameter = StringConvert.ToDouble(value);

			// Thickness is half the diameter difference, rounded to 3 places. For example, outer
			// 60.5 and inner 52.9 give 3.8. A negative result is clamped to 0.
			double thickness = Calc.Round((outerDiameter - innerDiameter) * 0.5, 3);
			if (thickness < 0)
			{
				thickness = 0;
			}
			return thickness;
		}

		/// <summary>
		/// キーサイズと塩ビ管かどうかを取得します。
		/// </summary>
		/// <param name="keySize">キーサイズ</param>
		/// <param name="isVpType">塩ビ管の場合 true</param>
		/// <returns>取得できた場合 true</returns>
		public bool GetKeySizeAndVpType(ref double keySize, ref bool isVpType)
		{
			// isVpType is reset up front so that a false return never leaves a stale true.
			isVpType = false;
			if (this.Size == null)
			{
				return false;
			}

			// The key size source depends on the pipe kind: outer diameter plus insulation on both
			// sides, maximum outside size, inside millimetre size, or Value1. For example, outer
			// 34 with insulation 20 gives 74.
			if (this.IsNewhope())
			{
				double insulation = this.InsulationThickness * 2;
				keySize = this.Size.OutDiameter + insulation;
			}
			else if (this.size.IsRefrigerantPipeType())
			{
				keySize = this.Size.MaxOutsideSize;
			}
			else if (this.size.IsSanitaryCategory())
			{
				keySize = this.Size.MillimeterInside;
			}
			else
			{
				keySize = this.Size.Value1;
			}

			// Vinyl is detected when the size list of the size's category has PropertyName1
			// "Pipe_Vinyl".
			SizeList sizeList = Application.SizeTable.get_SizeLists(this.Size.Category);
			if (sizeList != null && sizeList.PropertyName1 == "Pipe_Vinyl")
			{
				isVpType = true;
			}

			return true;
		}

		/// <summary>
		/// Uボルト用のキーサイズを取得します。
		/// </summary>
		/// <param name="keySize">キーサイズ</param>
		/// <returns>取得できた場合 true</returns>
		public bool GetKeySizeToUBolt(ref double keySize)
		{
			// The vinyl flag is dropped; only keySize and the success result reach the caller.
			bool isVpType = false;
			return this.GetKeySizeAndVpType(ref keySize, ref isVpType);
		}

		/// <summary>
		/// Uボルトの基点を取得します。
		/// </summary>
		/// <param name="interpolater">補間係数</param>
		/// <param name="point">基点</param>
		/// <returns>配管上にある場合 true</returns>
		public bool GetBasePointToUBolt(double interpolater, ref Point point)
		{
			// The interpolater places a point between the route start and end. It counts only if
			// it lies on the segment between chained items 1 and 2; otherwise point is left
			// unchanged.
			Point basePoint = Line.Lerp(((IRoute)this).StartPoint, ((IRoute)this).EndPoint, interpolater);
			var item1 = this.get_ChainedItem(1);
			var item2 = this.get_ChainedItem(2);
			if (item1 == null || item2 == null)
			{
				return false;
			}

			var line = new Line(item1.Point, item2.Point);
			if (line.IsOnLine(basePoint))
			{
				point = basePoint;
				return true;
			}
			return false;
		}

		#endregion

		#region 勾配

		/// <summary>
		/// 入力勾配値を取得します。
		/// </summary>
		/// <returns>入力勾配値</returns>
		public string GetInputSlope()
		{
			return this.GetPropertyValue("入力勾配値", "");
		}

		/// <summary>
		/// 入力勾配値を設定します。
		/// </summary>
		/// <param name="strSlope">勾配（分子/分母）</param>
		public void SetInputSlope(string strSlope)
		{
			// Setting the same non-empty value again returns early, without a Backup.
			string currentSlope = this.GetInputSlope();
			if (string.IsNullOrEmpty(currentSlope) == false && currentSlope == strSlope)
			{
				return;
			}

			this.Backup();
			double slope = 0;
			if (string.IsNullOrEmpty(strSlope) == false)
			{
				// Text is parsed only when at least one character precedes the slash and at least
				// one follows it. Both parts are made positive, so "-1/100" is stored as "1/100".
				// A zero numerator or denominator leaves slope at 0.
				int index = strSlope.IndexOf("/");
				if (index > 0 && strSlope.Length > index + 1)
				{
					double numerator = System.Math.Abs(StringConvert.ToDouble(strSlope.Substring(0, index)));
					double denominator = System.Math.Abs(StringConvert.ToDouble(strSlope.Substring(index + 1, strSlope.Length - index - 1)));
					if (numerator != 0 && denominator > 0)
					{
						strSlope = numerator.ToString() + "/" + denominator.ToString();
						slope = StringConvert.Calculate(strSlope);
					}
				}
			}

			// A slope that did not parse, or is near zero, removes the property instead of storing
			// it.
			if (Calc.IsNearZero(slope))
			{
				this.ResetPropertyValue("入力勾配値");
			}
			else
			{
				this.SetPropertyValue("入力勾配値", strSlope);
			}
		}

		/// <summary>
		/// 入力勾配値があるかどうかを取得します。
		/// </summary>
		/// <returns>ある場合 true</returns>
		public bool HaveInputSlope()
		{
			return this.ContainsProperty("入力勾配値");
		}

		/// <summary>
		/// 入力勾配値を消去します。
		/// </summary>
		public void ClearInputSlope()
		{
			if (this.HaveInputSlope())
			{
				this.Backup();
				this.ResetPropertyValue("入力勾配値");
			}
		}

		/// <summary>
		/// 入力勾配値と実際の勾配が等しいかどうかを取得します。
		/// </summary>
		/// <returns>等しい場合 true</returns>
		public bool IsEqualSlopeForInputSlope()
		{
			// False when no input slope is stored or the route is level or vertical. Otherwise
			// both strings are evaluated, the actual slope unrounded, and compared within the
			// near-zero tolerance.
			if (this.HaveInputSlope() && this.IsSlopeRoute())
			{
				double inputSlope = StringConvert.Calculate(this.GetInputSlope());
				double slope = StringConvert.Calculate(this.GetSlope(false));
				return Calc.IsNearZero(inputSlope - slope);
			}
			return false;
		}

		/// <summary>
		/// 勾配のある経路かどうかを取得します。
		/// </summary>
		/// <returns>勾配がある場合 true</returns>
		private bool IsSlopeRoute()
		{
			var item1 = this.get_ChainedItem(1);
			var item2 = this.get_ChainedItem(2);
			if (item1 != null && item2 != null)
			{
				// A slope needs different end heights and a route that is not vertical.
				if (Calc.IsNearValue(item2.Point.Z, item1.Point.Z) == false && this.IsVerticalRoute() == false)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 勾配を文字列で取得します。
		/// </summary>
		/// <param name="isRound">丸める場合 true</param>
		/// <returns>勾配（1/n）</returns>
		private string GetSlope(bool isRound)
		{
			if (this.IsVerticalRoute())
			{
				return "";
			}

			// Non-vertical routes with level ends report "0".
			string slope = "0";
			if (this.IsSlopeRoute())
			{
				var purpose = this.FindEntity(this.PurposeID) as Purpose;
				bool isFlowReverse = false;
				if (purpose != null)
				{
					isFlowReverse = purpose.IsFlowReverse();
				}

				Point point1 = this.get_ChainedItem(1).Point;
				Point point2 = this.get_ChainedItem(2).Point;
				// Ratio is horizontal run over rise, from item 1 toward item 2. For example, a run
				// of 500 with a rise of −5 gives −100.
				double ratio = point1.DistanceXY(point2) / (point2.Z - point1.Z);
				if (isRound)
				{
					ratio = Calc.Round(ratio, 1);
				}

				// Every branch yields 1/|ratio|, so the −100 example is reported as "1/100"
				// whether the pipe rises or falls.
				if (isFlowReverse)
				{
					if (ratio < 0)
					{
						slope = "1/" + System.Math.Abs(ratio);
					}
					else
					{
						slope = "1/" + ratio;
					}
				}
				else if (ratio > 0)
				{
					slope = "1/" + ratio;
				}
				else
				{
					slope = "1/" + System.Math.Abs(ratio);
				}
			}

			return slope;
		}

		#endregion

		#region 接続

		/// <summary>
		/// 継手の接続方向を取得します。
		/// </summary>
		/// <param name="node">継手のノード</param>
		/// <param name="vector">接続方向</param>
		/// <returns>取得できた場合 true</returns>
		private bool GetJointVector(ContainerNode node, ref Point vector)
		{
			// Finds the joint port that leads back to this pipe. The parent port is tried first,
			// then the branch ports in order, stopping at the first match.
			int portNo = 0;
			if (node.PortNo.Parent != 0)
			{
				ContainerNode parentNode = node.GetRouteNodeOfPortNoSide(node.PortNo.Parent);
				if (parentNode != null && parentNode.ID == this.ID)
				{
					portNo = node.PortNo.Parent;
				}
			}

			if (portNo == 0)
			{
				for (int index = 0; index < node.PortNo.Branches.Count; index++)
				{
					if (node.PortNo[index] != 0)
					{
						ContainerNode branchNode = node.GetRouteNodeOfPortNoSide(node.PortNo[index]);
						if (branchNode != null && branchNode.ID == this.ID)
						{
							portNo = node.PortNo[index];
						}
					}
					if (portNo != 0)
					{
						break;
					}
				}
			}

			string shapeType = node.Movement.ShapeType;
			if (portNo == 0)
			{
				return false;
			}

			// jointNo is the joint port whose direction is wanted. L and Y map port 1 to 2 and any
			// other port to 1; T maps 3 to 1 and others to 3; X and Z map 1 and 2 to 3 and others
			// to 1. Any other shape leaves 0, which returns false.
			short jointNo = 0;
			if (shapeType.StartsWith("L"))
			{
				jointNo = (short)(portNo != 1 ? 1 : 2);
			}
			else if (shapeType.StartsWith("T"))
			{
				jointNo = (short)(portNo != 3 ? 3 : 1);
			}
			else if (shapeType.StartsWith("X"))
			{
				jointNo = (short)(portNo == 1 || portNo == 2 ? 3 : 1);
			}
			else if (shapeType.StartsWith("Y"))
			{
				jointNo = (short)(portNo != 1 ? 1 : 2);
			}
			else if (shapeType.StartsWith("Z"))
			{
				jointNo = (short)(portNo == 1 || portNo == 2 ? 3 : 1);
			}

			var entity = this.FindEntity(node.ID) as FacilityEntity;
			if (entity != null && jointNo != 0 && entity.ChainedItems.ContainsKey(jointNo))
			{
				// A joint direction parallel to this pipe gives no usable side vector, so false is
				// returned.
				if (entity.ChainedItems[jointNo].Vector.IsParallel(this.Vector) == false)
				{
					Point jointVector = entity.ChainedItems[jointNo].Vector;
					// Unless the joint direction is already perpendicular, its part along the pipe
					// vector is subtracted and the rest normalized.
					if (jointVector.IsVertical(this.Vector) == false)
					{
						jointVector -= this.Vector * jointVector.ComponentsOfVector(this.Vector);
						jointVector.Normalize();
					}
					vector = jointVector;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// パーツのデータを取得します。
		/// </summary>
		/// <param name="partsID">パーツID</param>
		/// <param name="setting">名称変換設定</param>
		/// <param name="key">キー</param>
		/// <param name="value">値</param>
		/// <returns>取得できた場合 true</returns>
		private bool GetPartsData(PartsID partsID, ExchangeNameSetting setting, string key, ref string value)
		{
			// Non-empty name overrides from the setting win for 名称 and パーツ名. Next comes the parts
			// item, then the parts folder; when a parts item exists, the folder is never
			// consulted.
			if (setting != null)
			{
				if (key == "名称" && string.IsNullOrEmpty(setting.Name) == false)
				{
					value = setting.Name;
					return true;
				}
				if (key == "パーツ名" && string.IsNullOrEmpty(setting.PartsName) == false)
				{
					value = setting.PartsName;
					return true;
				}
			}

			PartsItem partsItem = this.GetPartsItem(partsID);
			if (partsItem != null)
			{
				if (key == "パーツ名")
				{
					value = partsItem.ItemName;
					return true;
				}
				if (partsItem.ContainsProperty(key))
				{
					value = partsItem.GetPropertyValue(key);
					return true;
				}
				return false;
			}

			PartsFolder partsFolder = this.GetPartsFolder(partsID);
			if (partsFolder != null && partsFolder.ContainsProperty(key))
			{
				value = partsFolder.GetPropertyValue(key);
				return true;
			}

			return false;
		}

		/// <summary>
		/// 始点を求めます。
		/// </summary>
		/// <param name="thisNode">自身のノード</param>
		/// <returns>始点</returns>
		private Point GetStartPoint(ContainerNode thisNode)
		{
			// The route edge toward the parent node is preferred. Unit chart pipes then use
			// chained item 1 moved along its vector by its insert length; other pipes use the item
			// point.
			if (thisNode != null)
			{
				Point edgePoint = new Point();
				if (this.GetRouteEdgePoint(thisNode, thisNode.Parent, ref edgePoint))
				{
					return edgePoint;
				}
			}

			if (this.IsUnitChart())
			{
				var unitItem = this.get_ChainedItem(1);
				return unitItem.Point + unitItem.Vector * unitItem.InsertLength;
			}

			if (this.get_ChainedItem(1) != null)
			{
				return this.get_ChainedItem(1).Point;
			}

			return Point.Empty;
		}

		/// <summary>
		/// 終点を求めます。
		/// </summary>
		/// <param name="thisNode">自身のノード</param>
		/// <returns>終点</returns>
		private Point GetEndPoint(ContainerNode thisNode)
		{
			// Same order as GetStartPoint, using the first branch and chained item 2.
			if (thisNode != null)
			{
				Point edgePoint = new Point();
				if (this.GetRouteEdgePoint(thisNode, thisNode.get_Branch(0), ref edgePoint))
				{
					return edgePoint;
				}
			}

			if (this.IsUnitChart())
			{
				var unitItem = this.get_ChainedItem(2);
				return unitItem.Point + unitItem.Vector * unitItem.InsertLength;
			}

			if (this.get_ChainedItem(2) != null)
			{
				return this.get_ChainedItem(2).Point;
			}

			return Point.Empty;
		}

		/// <summary>
		/// モジュールの中心線上で、仮の点でない点を求めます。
		/// </summary>
		/// <param name="nodes">ノード一覧</param>
		/// <param name="point">既定の点</param>
		/// <returns>中心線上の点</returns>
		private Point GetModuleCenterLinesNoFakePoint(List<ContainerNode> nodes, Point point)
		{
			// With fewer than two nodes, the given point is returned.
			if (nodes == null || nodes.Count < 2)
			{
				return point;
			}

			Point result = point;
			Point basePoint = new Point();
			// nodes[0] is this pipe's node, and later nodes are walked until one belongs to
			// another module. basePoint tracks the last entity in this module, its port 2 point if
			// it is a flange and otherwise its base point. That point is projected onto the
			// movement line of nodes[0].
			for (int index = 1; index < nodes.Count; index++)
			{
				if (nodes[index].ID == 0)
				{
					continue;
				}

				var entity = this.FindEntity(nodes[index].ID) as FacilityEntity;
				if (entity == null)
				{
					continue;
				}

				if (entity.ModuleID != this.ModuleID)
				{
					// If the very first neighbour is already in another module, its port facing
					// nodes[0] supplies basePoint. If that item is missing, basePoint stays a
					// default Point.
					if (index == 1)
					{
						var chainedItem = entity.GetChainedItem((short)nodes[1].GetPortNo(nodes[0]));
						if (chainedItem != null)
						{
							basePoint = chainedItem.Point;
						}
					}
					Line line = nodes[0].Movement.GetLine();
					result = line.Project(basePoint);
					break;
				}

				basePoint = entity.BasePoint;
				if (entity.IsFlange() && entity.get_ChainedItem(2) != null)
				{
					basePoint = entity.get_ChainedItem(2).Point;
				}
			}

			// If no node from another module is found, the given point comes back unchanged.
			return result;
		}

		#endregion
	}
}
