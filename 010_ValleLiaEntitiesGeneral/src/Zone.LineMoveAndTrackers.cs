/*
 * Edits and queries the outline of a ceiling or floor zone, which is held as the closed vertex
 * list in primitive. MoveLineByPoint offsets the two edges at one corner, and MoveLineEntity
 * offsets a single edge. GetArcTrackerData and BendRadiusChangeEntity work out arc corners and
 * radii. The Create*Tracker methods build the on-screen handles that start these edit commands,
 * and the remaining methods remap linkage indices, clip a line against the zone and test whether a
 * point is inside it. Each geometry edit snapshots the openings before changing vertices, restores
 * them afterwards, and then calls RemoveOutsideOpenings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Xml;
using System.Linq;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using XmlDocument = System.Xml.XmlDocument;

namespace ValleLia.Entities.General {
	/// <summary>
	/// 天井・床クラスです。
	/// </summary>
	public partial class Zone : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList,
		IModifyOnAxis, IDeleteRange, IBaseFloorName, IRouteInfomation, IZone, IOpeningEdit {
		/// <summary>
		/// 要素の指定インデックスの線分を移動します。
		/// 移動すると、移動された線分を起点として前後に続く線分との
		/// 交点を演算し修復を行います。
		/// </summary>
		/// <param name="index">移動する線分の頂点インデックス</param>
		/// <param name="vector">移動ベクトル</param>
		/// <returns>移動できた場合は<see langword="true"/>を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool MoveLineByPoint(ref int index, Math.Point vector) {
			// index names the corner shared by the two edges that move. index1 and index2 are one
			// and two vertices before it, and index3 and index4 are one and two after it, all
			// wrapped by CorrectIndex. Both edges at the corner keep their directions while the
			// corner is offset by vector, and the neighbours index1 and index3 slide along their
			// outer edges to stay attached. index is updated through ref, so the caller keeps
			// tracking the same corner after insertions and deletions.
			int index1, index2, index3, index4;
			Point2D direction, direction1, prevDirection, nextDirection;
			index1 = CorrectIndex(index - 1);
			index2 = CorrectIndex(index1 - 1);
			index3 = CorrectIndex(index + 1);
			index4 = CorrectIndex(index3 + 1);
			direction = (Vertex[index1] - Vertex[index]).UnitVector();
			direction1 = (Vertex[index3] - Vertex[index]).UnitVector();
			// When the two edges at index are collinear the corner has no defined offset, so the
			// method returns false before Backup, leaving the vertices and openings untouched.
			if (direction.IsParallel(direction1)) {
				GC.KeepAlive(this);
				return false;
			}

			Backup();

			// Opening positions are captured before any vertex changes so they can be restored
			// once the outline has settled.
			var openingsStatus = BackupOpeningsStatus();

			prevDirection = (Vertex[index1] - Vertex[index2]).UnitVector();
			nextDirection = (Vertex[index3] - Vertex[index4]).UnitVector();

			/*among directions parallel detection*/
			if (direction.IsParallel(prevDirection)) {
				primitive.InsertVertex(index1, Vertex[index1], 0);
				if (index > index1) {
					index = CorrectIndex(index + 1);
				}
				index1 = CorrectIndex(index - 1);
				index2 = CorrectIndex(index1 - 1);
				index3 = CorrectIndex(index + 1);
				index4 = CorrectIndex(index3 + 1);
			}
			// Same treatment on the following side: a collinear edge after index3 gets a
			// duplicated index3, and the indices are recomputed.
			if (direction1.IsParallel(nextDirection)) {
				primitive.InsertVertex(index3, Vertex[index3], 0);
				if (index > index3) {
					index = CorrectIndex(index + 1);
				}
				index1 = CorrectIndex(index - 1);
				index2 = CorrectIndex(index1 - 1);
				index3 = CorrectIndex(index + 1);
				index4 = CorrectIndex(index3 + 1);
			}

			/*direction modify when overlap zone node point or direction parallel*/
			if (Vertex[index1].IsNear(Vertex[index2]) || direction.IsParallel(prevDirection)) {
				prevDirection = (Vertex[index1] - Vertex[index]).Vertical();
			}
			if (Vertex[index3].IsNear(Vertex[index4]) || direction1.IsParallel(nextDirection)) {
				nextDirection = (Vertex[index3] - Vertex[index]).Vertical();
			}

			/*move node point*/
			primitive.SetPoint(index, Vertex[index] + vector);

			// Each neighbour is placed where its slide line crosses a line through the moved
			// corner along the original edge direction, so both edges keep their angles. If the
			// two lines don't cross, the neighbour stays where it is.
			Math.Point moveNode = new Math.Point();
			if (Math.Line.GetCrossPointXY(Vertex[index1], Vertex[index1] + prevDirection, Vertex[index], Vertex[index] + direction, ref moveNode)) {
				primitive.SetPoint(index1, moveNode);
			}
			if (Math.Line.GetCrossPointXY(Vertex[index3], Vertex[index3] + nextDirection, Vertex[index], Vertex[index] + direction1,
				ref moveNode)) {
				primitive.SetPoint(index3, moveNode);
			}

			/*link two zone point*/
			List<int> deleteIndex = new List<int>();
			// The outer directions are read again from the moved geometry, because index1 and
			// index3 may have shifted.
			prevDirection = (Vertex[index1] - Vertex[index2]).UnitVector();
			nextDirection = (Vertex[index3] - Vertex[index4]).UnitVector();

			/*overlap point modify*/
			if (Vertex[index1].IsNear(Vertex[index2]) || direction.IsParallel(prevDirection)) {
				prevDirection = (Vertex[index1] - Vertex[index]).Vertical();
			}
			if (Vertex[index3].IsNear(Vertex[index4]) || direction1.IsParallel(nextDirection)) {
				nextDirection = (Vertex[index3] - Vertex[index]).Vertical();
			}

			/*check whether need to project preceding and following points*/
			double angle = direction1.Angle(prevDirection);
			// An angle (in degrees) below 45 or above 135 means the edge before index1 runs nearly
			// parallel to the edge after the corner. In that case a negative component of index1 −
			// index along direction means index1 has passed the corner and the edge has flipped.
			// Example: direction (1,0), corner at (0,0), index1 now at (−2,0) gives a component of
			// −2, so the outline is relinked.
			if (angle < 45 || angle > 135) {
				/*preceding node point*/
				if ((Vertex[index1] - Vertex[index]).ComponentsOfVector(direction) < 0) {
					int preIndex;
					// Wraps explicitly, so an index2 of 0 gives VertexCount − 1.
					preIndex = (index2 == 0 ? VertexCount - 1 : index2 - 1);
					Point2D preDirection = Vertex[preIndex] - Vertex[index2];
					if (preDirection.IsParallel(prevDirection)) {
						preDirection = prevDirection.Vertical();
					}

					/*link point to preceding point*/
					if (Math.Line.GetCrossPointXY(Vertex[index2], Vertex[index2] + preDirection, Vertex[index], Vertex[index] + prevDirection,
						ref moveNode)) {
						// index2 is moved onto the line through the corner along prevDirection,
						// and index1 is queued for deletion so the outline skips the flipped edge.
						primitive.Vertexs[index2] = new Point2D(moveNode.X, moveNode.Y);
						deleteIndex.Add(index1);
					}
				}
			}
			// Mirror of the preceding check: if index3 has passed the corner along direction1,
			// index4 is relinked and index3 is queued for deletion.
			angle = direction.Angle(nextDirection);
			if (angle < 45 || angle > 135) {
				/*following node point*/
				if ((Vertex[index3] - Vertex[index]).ComponentsOfVector(direction1) < 0) {
					int nextIndex;
					nextIndex = (index4 == VertexCount - 1 ? 0 : index4 + 1);
					Point2D followDirection = Vertex[nextIndex] - Vertex[index4];
					if (followDirection.IsParallel(nextDirection)) {
						followDirection = nextDirection.Vertical();
					}

					/*link point to following point*/
					if (Math.Line.GetCrossPointXY(Vertex[index4], Vertex[index4] + followDirection, Vertex[index], Vertex[index] + nextDirection, ref moveNode)) {
						primitive.Vertexs[index4] = new Point2D(moveNode.X, moveNode.Y);
						deleteIndex.Add(index3);
					}
				}
			}

			/*delete linked node points*/
			deleteIndex.Sort();
			// Deletions run from the highest index down, so each DeletePoint leaves the lower
			// queued indices valid. Each deleted vertex that lies before index moves index down by
			// one. Example: queue [2,7] with index 5 deletes 7 (index stays 5), then deletes 2
			// (index becomes 4).
			int i = deleteIndex.Count - 1;
			if (i >= 0) {
				do {
					DeletePoint(deleteIndex[i]);
					if (deleteIndex[i] < index) {
						index = CorrectIndex(index - 1);
					}
					i = i - 1;
				} while (i >= 0);
			}

			// Openings are restored onto the new outline first; those now outside are then
			// dropped, and the simple range is refreshed last.
			RestoreOpeningsStatus(openingsStatus);
			RemoveOutsideOpenings();
			UpdateSimpleRange();
			return true;
		}

		/// <summary>
		/// 各々の線分端部にある円弧のセンター点と移動トラッカーポイントのリストを作成します。
		/// </summary>
		/// <param name="arcCenters">円弧センターのリスト</param>
		/// <param name="trackerPoints">移動トラッカーポイントのリスト</param>
		/// <returns>処理が成功したら<see langword="true"/>を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetArcTrackerData(PointArray arcCenters, PointArray trackerPoints) {
			// Both arrays receive one entry per vertex, in vertex order. If either array is null
			// the method returns false and changes nothing.
			if (arcCenters == null || trackerPoints == null)
				return false;
			arcCenters.Clear();
			trackerPoints.Clear();

			/*register vertex as first point*/
			foreach (Point2D vertice2D in primitive.Vertexs) {
				Math.Point arcCenter = vertice2D;
				arcCenters.Add(arcCenter);
				Math.Point point = vertice2D;
				trackerPoints.Add(point);
			}
			List<double> radiusList = primitive.GetDisplayRadiusList();
			// A radius list of a different length returns false, but by then the arrays already
			// hold the vertex copies.
			if (radiusList.Count != VertexCount)
				return false;
			// The arc of a rounded corner touches both edges, so its centre lies on the inner
			// bisector at radius / sin(half angle) from the vertex. The tracker sits one radius
			// back from the centre toward the vertex, which is the middle of the arc. Example: a
			// 90° corner with radius 10 has its centre 14.14 from the vertex and its tracker 4.14
			// from it.
			for (int index = 0; index < VertexCount; index++) {
				double radius = radiusList[index];
				if (!Calc.IsNearZero(radius)) {
					int prevIndex, nextIndex;
					if (index == 0)
						prevIndex = VertexCount - 1;
					else prevIndex = index - 1;
					if (index == VertexCount - 1)
						nextIndex = 0;
					else nextIndex = index + 1;
					Point2D prevVector = Vertex[prevIndex] - Vertex[index];
					Point2D nextVector = Vertex[nextIndex] - Vertex[index];
					// Collinear edges or a zero angle give no usable bisector, so those corners
					// keep their vertex values.
					if (!prevVector.IsParallel(nextVector)) {
						Point2D bissect = (prevVector.UnitVector() + nextVector.UnitVector()).UnitVector();
						double angle = prevVector.Angle(nextVector);
						if (!Calc.IsNearZero(angle)) {
							double distance = radius / System.Math.Sin(Angle.ToRadian(angle * 0.5));
							Point2D bissectLength = bissect * distance;
							Math.Point arcCenter = Vertex[index] + bissectLength;
							Point2D displayVector = bissect * radius;
							Math.Point displayPoint = displayVector;
							Math.Point point = arcCenter - displayPoint;
							arcCenters[index] = arcCenter;
							trackerPoints[index] = point;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 連動情報内にある和室図面の親Id情報からインデックス情報を更新する。
		/// </summary>
		/// <param name="indexDic">旧インデックスから新インデックスへの対応表</param>
		public void UpdateLinkageIndex(Dictionary<int, int> indexDic) {
			// Rewrites the index-based linkage items that other entities hold on this zone after
			// its vertices are renumbered. indexDic maps each old index to a new one, and a
			// negative value marks a removed vertex. Example: with {3→2, 5→−1}, an item at index 3
			// is re-added at index 2 and an item at index 5 is deleted. Items whose index is not
			// in indexDic are left unchanged.
			string strParameter = null;

			Backup(); //Backup処理

			List<uint> linkedList = GetLinkedList();
			if (linkedList != null) {
				foreach (uint id in linkedList) {
					DbEntity linkedEntity = FindEntity(id);
					if (linkedEntity != null) {
						List<LinkageItem> linkageItems = linkedEntity.GetLinkageItems();
						if (linkageItems != null) {
							foreach (LinkageItem item in linkageItems) {
								// Only items that point at this zone's ID and whose Parameter1
								// name differs from the item name are treated as index-based.
								// Parenthesis slot 0 of Parameter1 holds the vertex index.
								if (item.ID == ID && StringConvert.GetParameterName(item.Parameter1) != item.Name) {
									int index;

									index = StringConvert.GetParameterParenthesisToInt(item.Parameter1, 0);
									if (indexDic.ContainsKey(index)) {
										// A negative mapping deletes the item by name. Otherwise
										// the item is re-added with the rewritten Parameter1,
										// keeping its Name and Parameter2.
										if (indexDic[index] < 0)
											linkedEntity.DeleteLinkageItem(item.Name);
										else {
											strParameter = item.Parameter1;
											StringConvert.SetParameterParenthesis(ref strParameter, 0,
												indexDic[index]);
											linkedEntity.AddLinkageItem(item.Name, this, strParameter,
												item.Parameter2);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 要素のポイント移動トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">
		/// 作図面インターフェイスを指定します。
		/// <see cref="IDrawingSurface"/>
		/// </param>
		/// <param name="name">名称情報を指定します。</param>
		/// <param name="point">移動開始点を指定します。</param>
		/// <param name="index">移動ポイントインデックス値</param>
		/// <returns>トラッカーを返します。</returns>
		public Tracker CreateZoneMoveTracker(IDrawingSurface drawingSurface, string name, Math.Point point, int index) {
			// Builds a point handle for the ZoneMoveSide command. A bool formats as "True", and
			// this trailing field is the only difference in the command line from
			// CreateZoneMoveLineTracker, which sends "False" for the same command. A null result
			// from CreateBasicTracker is passed through.
			string commandLine = string.Format("TrackerInfo|{0}|{1}|{2}", name, index, true);
			Tracker tracker = CreateBasicTracker(drawingSurface, point,
				"Cmd.General.ZoneEdit.ZoneMoveSide", commandLine);
			if (tracker == null)
				return null;
			tracker.ClientColorNo = SystemColorNo.FormBack;
			tracker.Type = TrackerType.Point;
			tracker.CursorName = "ZoneMoveSide";
			tracker.Mode = TrackerMode.DetectMousePoint;
			// The tracker's existing tooltip is used as a format string, with {0} replaced by the
			// display name that Application.get_Names returns for name.
			string s = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(s, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// 天井・床線分分割トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">
		/// 作図面インターフェイスを指定します。
		/// <see cref="IDrawingSurface"/>
		/// </param>
		/// <param name="name">名称情報を指定します。</param>
		/// <param name="pointS">線分始点を指定します。</param>
		/// <param name="pointE">線分終点を指定します。</param>
		/// <param name="index">移動ポイントインデックス値</param>
		/// <returns>トラッカー</returns>
		public Tracker CreateZoneDivideMoveTracker(IDrawingSurface drawingSurface, string name, Math.Point pointS,
			Math.Point pointE, int index) {
			// Built directly as a TrackerOnLine spanning the edge and snapping to grid points. Its
			// command line carries only name and index. The `as` cast leaves Viewport null when
			// the surface is not a Viewport.
			TrackerOnLine tracker = new TrackerOnLine();
			tracker.StartPoint = pointS;
			tracker.EndPoint = pointE;
			tracker.LayoutID = drawingSurface.LayoutID;
			tracker.Viewport = drawingSurface as Viewport;
			// The handle sits at the midpoint of the edge; for example, (0,0) to (10,4) gives
			// (5,2).
			Math.Point pos = (pointS + pointE) / 2;
			tracker.Point = pos;
			string commandLine = string.Format("TrackerInfo|{0}|{1}", name, index);
			tracker.SetCommand("Cmd.General.ZoneEdit.ZoneDivideSideMove", commandLine);
			tracker.ClientColorNo = SystemColorNo.OriginalEntitySelect;
			tracker.Type = TrackerType.Line;
			tracker.CursorName = "ZoneDivideSide";
			tracker.Mode = TrackerMode.DetectGridPoint;
			string s = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(s, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// 指定した天井点の湾曲トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">
		/// 作図面インターフェイスを指定します。
		/// <see cref="IDrawingSurface"/>
		/// </param>
		/// <param name="name">名称情報を指定します。</param>
		/// <param name="point">移動開始点を指定します。</param>
		/// <param name="index">移動ポイントのインデックス</param>
		/// <returns>トラッカー返します。</returns>
		public Tracker CreateZoneBendTracker(IDrawingSurface drawingSurface, string name, Math.Point point, int index) {
			// Unlike the other point handles, Type is not set here, so whatever CreateBasicTracker
			// assigns is kept.
			string commandLine = string.Format("TrackerInfo|{0}|{1}", name, index);
			Tracker tracker =
				CreateBasicTracker(drawingSurface, point, "Cmd.General.ZoneEdit.ZoneBend",
					commandLine);
			if (tracker == null)
				return null;
			tracker.ClientColorNo = SystemColorNo.OriginalEntityInput;
			tracker.CursorName = "ZoneBend";
			tracker.Mode = TrackerMode.DetectGridPoint;
			string s = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(s, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// 要素の線分移動線分トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">
		/// 作図面インターフェイスを指定します。
		/// <see cref="IDrawingSurface"/>
		/// </param>
		/// <param name="name">名称情報を指定します。</param>
		/// <param name="pointS">線分始点を指定します。</param>
		/// <param name="pointE">線分終点を指定します。</param>
		/// <param name="index">移動ポイントインデックス値</param>
		/// <returns>トラッカー</returns>
		public Tracker CreateZoneMoveLineTracker(IDrawingSurface drawingSurface, string name, Math.Point pointS,
			Math.Point pointE, int index) {
			// Uses the same command as CreateZoneMoveTracker, but with the "False" flag, a line
			// handle and DetectStartPoint mode.
			TrackerOnLine tracker = new TrackerOnLine();
			tracker.StartPoint = pointS;
			tracker.EndPoint = pointE;
			tracker.LayoutID = drawingSurface.LayoutID;
			tracker.Viewport = drawingSurface as Viewport;
			Math.Point pos = (pointS + pointE) / 2;
			tracker.Point = pos;
			string commandLine = string.Format("TrackerInfo|{0}|{1}|{2}", name, index, false);
			tracker.SetCommand("Cmd.General.ZoneEdit.ZoneMoveSide", commandLine);
			tracker.ClientColorNo = SystemColorNo.FormBack;
			tracker.Type = TrackerType.Line;
			tracker.CursorName = "ZoneMoveSide";
			tracker.Mode = TrackerMode.DetectStartPoint;
			string s = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(s, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// 要素の端部変更トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">
		/// 作図面インターフェイスを指定します。
		/// <see cref="IDrawingSurface"/>
		/// </param>
		/// <param name="name">名称情報を指定します。</param>
		/// <param name="point">移動開始点を指定します。</param>
		/// <param name="index">指定したインデックスの端部を変更する端部を指示します。</param>
		/// <returns>トラッカーを返します。</returns>
		public Tracker CreateZoneModifyEdgeTracker(IDrawingSurface drawingSurface, string name, Math.Point point, int index) {
			// Point handle for ZoneModifyEdge, sending the "True" flag and snapping to grid
			// points.
			string commandLine = string.Format("TrackerInfo|{0}|{1}|{2}", name, index, true);
			Tracker tracker =
				CreateBasicTracker(drawingSurface, point, "Cmd.General.ZoneEdit.ZoneModifyEdge",
					commandLine);
			if (tracker == null)
				return null;
			tracker.ClientColorNo = SystemColorNo.OriginalEntitySelect;
			tracker.Type = TrackerType.Point;
			tracker.CursorName = "ZoneModifyEdgeSide";
			tracker.Mode = TrackerMode.DetectGridPoint;
			string s = tracker.ToolTipText;
			tracker.ToolTipText = string.Format(s, Application.get_Names(name));
			GC.KeepAlive(this);
			return tracker;
		}

		/// <summary>
		/// 指定したインデックスの線分を移動する
		/// </summary>
		/// <param name="moveIndex">移動する線分の頂点インデックス</param>
		/// <param name="moveVector">移動方向</param>
		/// <param name="moveValue">移動量</param>
		/// <param name="keepAngleFlag">角度保持を行うかどうか</param>
		public void MoveLineEntity(ref int moveIndex, Math.Point moveVector, double moveValue, [MarshalAs(UnmanagedType.U1)] bool keepAngleFlag) {
			// Offsets the edge that runs from moveIndex to the next vertex by moveValue along
			// moveVector. On return, moveIndex holds that edge's start vertex as it stands after
			// any insertion or deletion.
			int index0, index1, index2;
			Math.Point dir0, dir1, point, moveTem;
			int nextIndex;

			var openingsStatus = BackupOpeningsStatus();

			int moveIndex1 = moveIndex;
			double angle = this[moveIndex1];

			bool insert = false;
			// The indexer is read as the corner angle in degrees. At 0 or 180 the corner is
			// straight, so the vertex is duplicated to let the edge leave its neighbour, and the
			// working index shifts past the copy.
			if (Calc.IsNearValue(angle, 0) || Calc.IsNearValue(angle, 180)) {
				Math.Point p = Vertex[moveIndex1];
				InsertPoint(moveIndex1, p, 0);
				moveIndex1 = moveIndex1 + 1;
				insert = true;
			}
			if (moveIndex1 == VertexCount - 1) {
				nextIndex = 0;
			} else {
				nextIndex = moveIndex1 + 1;
			}
			double angle1 = this[nextIndex];
			// The end vertex of the edge gets the same duplication when its corner is straight.
			if (Calc.IsNearValue(angle1, 0) || Calc.IsNearValue(angle1, 180)) {
				Math.Point point1 = Vertex[nextIndex];
				InsertPoint(nextIndex, point1, 0);
			}
			// index0 is the start of the edge, index1 the vertex before it, index2 its end and
			// nextIndex1 the vertex after the end.
			index0 = moveIndex;
			if (insert)
				index0 = index0 + 1;
			if (index0 == 0) {
				index1 = VertexCount - 1;
			} else {
				index1 = index0 - 1;
			}
			if (index0 == VertexCount - 1) {
				index2 = 0;
			} else {
				index2 = index0 + 1;
			}
			int nextIndex1;
			if (index2 == VertexCount - 1)
				nextIndex1 = 0;
			else nextIndex1 = index2 + 1;

			// dir0 runs along the previous edge toward the start, and dir1 runs from the vertex
			// after the edge toward its end. These are the lines each end slides along when the
			// angle is kept.
			Math.Point direction = (Vertex[index0] - Vertex[index1]).UnitVector();
			dir0 = direction;
			Math.Point direction1 = (Vertex[index2] - Vertex[nextIndex1]).UnitVector();
			dir1 = direction1;
			// With the angle kept, each end slides along its adjacent edge. Dividing by the valvavan
			// product scales the step so that the perpendicular move equals moveValue. A near-zero
			// valvavan product (adjacent edge perpendicular to the move) falls back to a plain
			// translation.
			double multiplier = Math.Point.Valvavan(moveVector, dir0);
			double multiplier1 = Math.Point.Valvavan(moveVector, dir1);
			if (!Calc.IsNearZero(multiplier) && !Calc.IsNearZero(multiplier1) && keepAngleFlag) {
				Math.Point movingVector1 = dir0 * moveValue / multiplier;
				point = Vertex[index0] + movingVector1;
				Math.Point movingVector2 = dir1 * moveValue / multiplier1;
				moveTem = Vertex[index2] + movingVector2;
				Math.Point crossPoint = default(Math.Point);
				Math.Point position = Vertex[nextIndex1];
				// When the extended previous and following edges cross and more than three
				// vertices remain, the code checks whether the crossing falls within either slide
				// span. If it does, the edge would shrink past zero length, so the start moves to
				// the crossing and the end vertex is deleted.
				if (Math.Line.GetCrossPointXY(Vertex[index1], point, moveTem, position, ref crossPoint) && VertexCount > 3) {
					bool isOnLine;
					bool isOnLine1;
					isOnLine = Math.Line.IsOnLineXY(Vertex[index0], point, crossPoint);
					isOnLine1 = Math.Line.IsOnLineXY(Vertex[index2], moveTem, crossPoint);
					if (!isOnLine && !isOnLine1) {
						SetPoint(index0, point);
						SetPoint(index2, moveTem);
					} else {
						SetPoint(index0, crossPoint);
						DeletePoint(index2);
					}
				} else {
					SetPoint(index0, point);
					SetPoint(index2, moveTem);
				}
			} else {
				// Plain translation: both ends move by moveVector × moveValue; for example, (0,1)
				// × 5 adds 5 to each Y. index1 is reused here as the end index, and setPoint1 is
				// taken before the first SetPoint.
				if (index0 == VertexCount - 1) {
					index1 = 0;
				} else {
					index1 = index0 + 1;
				}
				Math.Point pointM = moveVector * moveValue;
				Math.Point setPoint0 = Vertex[index0] + pointM;
				Math.Point setPoint1 = Vertex[index1] + pointM;
				SetPoint(index0, setPoint0);
				if (index0 == VertexCount - 1)
					index2 = 0;
				else index2 = index0 + 1;
				SetPoint(index2, setPoint1);
			}

			RestoreOpeningsStatus(openingsStatus);
			RemoveOutsideOpenings();
			moveIndex = index0;
		}

		/// <summary>
		/// 指定したインデックスの半径を変更する
		/// </summary>
		/// <param name="moveIndex">変更する頂点インデックス</param>
		/// <param name="moveValue">移動量</param>
		public void BendRadiusChangeEntity(int moveIndex, double moveValue) {
			// Moves the arc-midpoint tracker of corner moveIndex by moveValue along the
			// centre-to-tracker direction, then turns its new distance from the vertex back into a
			// radius. Nothing happens when GetArcTrackerData fails.
			PointArray arcCenters = new PointArray();
			PointArray trackerPoints = new PointArray();
			if (GetArcTrackerData(arcCenters, trackerPoints)) {
				double sinHalf, radius;
				double bendAngle = this[moveIndex];
				Math.Point vector = trackerPoints[moveIndex] - arcCenters[moveIndex];
				Math.Point moveVector = vector.UnitVector() * moveValue;
				Math.Point movedPoint = trackerPoints[moveIndex] + moveVector;
				// When the moved point leaves the segment from the centre to the vertex and
				// moveValue is not negative, the numerator is zero, so the radius set is zero
				// whenever sinHalf differs from 1.
				if (!Math.Line.IsOnLineXY(arcCenters[moveIndex], Vertex[moveIndex], movedPoint) &&
					(!(moveValue < 0.0))) {
					sinHalf = System.Math.Sin(Angle.ToRadian((bendAngle * 0.5)));
					radius = (sinHalf * -(0.0) / (sinHalf - 1.0));
				} else {
					// Inverts the tracker placement in GetArcTrackerData. That placement puts the
					// tracker d = r(1 − s)/s from the vertex, where s is sinHalf, so r = d·s/(1 −
					// s). Example: a 90° corner with d = 4.14 gives r ≈ 10.
					Point2D point = new Point2D(movedPoint.X, movedPoint.Y);
					double distance = Vertex[moveIndex].Distance(point);
					sinHalf = System.Math.Sin(Angle.ToRadian((bendAngle * 0.5)));
					radius = (-(distance) * sinHalf / (sinHalf - 1.0));
				}
				// The new radius is stored and openings that no longer fit are dropped. This
				// method takes no openings snapshot.
				set_MaxRadius(moveIndex, radius);
				RemoveOutsideOpenings();
			}
		}

		/// <summary>
		/// 天井・床の指定した天井高さ投影断面線分を検索します。
		/// startPointからendPointの線分の天井・床高さ投影断面線分を検索する。
		/// </summary>
		/// <param name="startPoint">演算線分の始点座標を指定します。</param>
		/// <param name="endPoint">演算線分の終点座標を指定します。</param>
		/// <param name="ceilingSpace">検索の範囲が、天井の有り／無し</param>
		/// <returns>検索した線分を返します。該当する線分が無い場合は空のリストを返します。</returns>
		public List<Math.Line> GetInsideEntity(Math.Point startPoint, Math.Point endPoint,
			[MarshalAs(UnmanagedType.U1)] bool ceilingSpace) {
			// GetZoneHeightCrossPoint first narrows the segment to point11 and point1 according to
			// ceilingSpace. If that fails, an empty list is returned.
			Math.Point point11 = default(Math.Point);
			Math.Point point1 = default(Math.Point);
			List<Math.Line> entityLine = new List<Math.Line>();
			if (!GetZoneHeightCrossPoint(startPoint, endPoint,
				ceilingSpace, ref point11, ref point1)) {
				return entityLine;
			}

			// When the narrowed segment collapses to a single plan point, the result is one
			// zero-length line if that point is inside, and empty otherwise.
			if (point11.IsNearXY(point1)) {
				if (IsInSidePoint(point11)) {
					Math.Line line = new Math.Line(point11, point1);
					entityLine.Add(line);
				}
				GC.KeepAlive(this);
				return entityLine;
			}
			var vertex2D = GetRevisedPoints2D();

			bool InsideIn = false;
			PointArray allPoint = new PointArray();
			PointArray point = new PointArray();

			// Each zone edge is crossed with the segment's line. A crossing that lies on the zone
			// edge sets InsideIn, and one that also lies on the segment becomes a cut point.
			for (int index = 0; index < vertex2D.Count; index++) {
				int nextIndex = CorrectIndex(index + 1, vertex2D.Count);
				Math.Point crossPoint = new Math.Point();
				if (Math.Line.GetCrossPointXY(point11, point1,
					vertex2D[index], vertex2D[nextIndex], ref crossPoint)) {
					bool isOnLine, isOnLine1;
					isOnLine = Math.Line.IsOnLineXY(point11, point1, crossPoint);

					isOnLine1 = Math.Line.IsOnLineXY(vertex2D[index], vertex2D[nextIndex], crossPoint);

					if (isOnLine1) {
						allPoint.Add(crossPoint);
						InsideIn = true;
						if (isOnLine) {
							point.Add(crossPoint);
						}
					}
				}
			}
			// Near-duplicate points are removed, since a crossing at a shared vertex is found once
			// from each adjacent edge.
			allPoint.RemoveNearPointXY(false);
			point.RemoveNearPointXY(false);
			// Cut points are turned into inside pieces by GetInsideLineXY and mapped back onto the
			// original startPoint–endPoint line. With no cut points, the whole segment counts only
			// if both ends are inside.
			if (point.Count > 0) {
				entityLine = GetInsideLineXY(point, point11, point1, vertex2D);
				entityLine = ProjectInterpolaterList(startPoint, endPoint, point,
					entityLine);
			} else if (InsideIn && IsInSidePoint(point11) && IsInSidePoint(point1)) {
				Math.Line line = new Math.Line(point11, point1);
				entityLine.Add(line);
			}
			GC.KeepAlive(this);
			return entityLine;
		}

		/// <summary>
		/// 指定した点が天井・床の内側にあるか返します。
		/// </summary>
		/// <param name="point">判定する用紙上の点</param>
		/// <param name="viewport">投影に使用するビューポート</param>
		/// <returns>内側にある場合は<see langword="true"/>を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsInSidePoint(Math.Point point, Viewport viewport) {
			// point is in paper coordinates. The method tests the projected outline first, then
			// the outline shifted by Normal × Depth, then each side quad joining edge i of both
			// outlines, and any hit returns true. With a Depth of zero or less, only the outline
			// is tested.
			Point2D pointXY = new Point2D(point.X, point.Y);
			PointArray vertexPoint = GetZoneLinePoint();
			var polygon1 = new Point2DArray();
			for (int i = 0; i < vertexPoint.Count; i++) {
				Math.Point paperP = viewport.PointToPaper(vertexPoint[i]);
				Point2D paperPoint = new Point2D(paperP.X, paperP.Y);
				polygon1.Add(paperPoint);
			}
			if (polygon1.AlternateContains(pointXY)) {
				GC.KeepAlive(this);
				return true;
			}
			if (Depth < 0 || Calc.IsNearZero(Depth)) {
				GC.KeepAlive(this);
				return false;
			}
			Math.Point multiplier = Normal * Depth;
			var polygon2 = new Point2DArray();
			for (int i = 0; i < vertexPoint.Count; i++) {
				Math.Point zoneP = vertexPoint[i] + multiplier;
				Math.Point viewportP = viewport.PointToPaper(zoneP);
				Point2D viewportPoint = new Point2D(viewportP.X, viewportP.Y);
				polygon2.Add(viewportPoint);
			}
			if (polygon2.AlternateContains(pointXY)) {
				GC.KeepAlive(this);
				return true;
			}
			var polygon = new Point2DArray();
			// Each quad is taken in the order p2[i], p2[next], p1[next], p1[i], so it traces a
			// loop without crossing itself. The same polygon array is cleared and reused on every
			// pass.
			for (int index = 0; index < polygon2.Count; index++) {
				polygon.Clear();
				polygon.Add(polygon2[index]);
				int nextIndex;
				if (index + 1 < polygon2.Count)
					nextIndex = index + 1;
				else nextIndex = 0;
				Point2D nextPolygon = polygon2[nextIndex];
				polygon.Add(nextPolygon);
				Point2D nextPolygon1 = polygon1[nextIndex];
				polygon.Add(nextPolygon1);
				Point2D polygon11 = polygon1[index];
				polygon.Add(polygon11);
				if (polygon.AlternateContains(pointXY)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// 指定した点が天井・床の内側にあるか返します。
		/// </summary>
		/// <param name="point">判定する点</param>
		/// <returns>内側にある場合は<see langword="true"/>を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsInSidePoint(Math.Point point) {
			// Plan-only test against the zone's outline points, with no viewport projection or
			// depth.
			bool result = IsInSidePointXY(new Point2DArray(GetZoneLinePoint()), point);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// インデックスを 0 から maxCount の範囲に補正します。
		/// </summary>
		/// <param name="index">補正するインデックス</param>
		/// <param name="maxCount">要素数</param>
		/// <returns>補正したインデックスを返します。</returns>
		public int CorrectIndex(int index, int maxCount) {
			// Wraps only once. With maxCount 5, −1 gives 4 and 5 gives 0, but 12 gives 7, so only
			// inputs from −maxCount to 2·maxCount − 1 end up in range.
			if (index < 0) {
				index = index + maxCount;
			} else if (index >= maxCount) {
				index = index - maxCount;
			}
			return index;
		}

		/// <summary>
		/// インデックスを頂点リストの範囲に循環補正します。
		/// </summary>
		/// <param name="index">補正するインデックス</param>
		/// <returns>補正したインデックスを返します。</returns>
		public int CorrectIndex(int index) {
			// Wrapping is delegated to the vertex list's CorrectIndexByLoop; MoveLineByPoint uses
			// it for offsets of up to two in either direction.
			int result = primitive.Vertexs.CorrectIndexByLoop(index);
			GC.KeepAlive(this);
			return result;
		}
	}
}//end of namespace
