/*
 * Gives an electric wire its hit-test against hidden-line ranges, its circuit-number emptiness
 * check and a construct-division ID swap that calls Backup first. It also finds which segment lies
 * at a length ratio, builds the editing trackers for the wire, maps outer-line mark names to size
 * keys, and moves article marks onto a new wire when the wire is divided. Each tracker factory
 * packs its arguments into a "TrackerInfo|..." string. It binds that string to a named command, so
 * the fields and their order in the string are what the command receives.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 電気配線。
	/// </summary>
	public partial class ElectricWire : CommonEntity, IMove, IRotate, IScale, IReverse, IModifyPoint, IBaseFloorName, IDeleteRange, IRouteInfomation
	{
		/// <summary>
		/// 指定したビューポートの点が外線範囲の中にあるかを判定します。（比較的負荷の大きい処理が含まれています）
		/// </summary>
		/// <param name="drawingSurface">描画面か、Nullを指定します。</param>
		/// <param name="point">点を指定します。</param>
		/// <param name="containsSymbolHiddenLine">図記号の外線範囲も判定するかどうか。</param>
		/// <returns>範囲の中にあるかどうかを返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsPointInHiddenLineRanges(IDrawingSurface drawingSurface, Point point, [MarshalAs(UnmanagedType.U1)] bool containsSymbolHiddenLine)
		{
			// Reused by the symbol loop below for each entity looked up by ID.
			FacilityEntity fe;

			if (drawingSurface != null)
			{
				var viewportID = drawingSurface.ViewportID;
			}

			///図記号の外線範囲に入っているかどうか。
			if (containsSymbolHiddenLine && WiringHiddenLineSetting.UseLuminaire)
			{
				// A null surface returns false here, and the manual-range check below also needs a
				// surface, so a null surface never reports a hit.
				if (drawingSurface == null)
				{
					return false;
				}
				// The XY rectangle test runs only when the view-transformed Z axis passes IsNearXY
				// and has a positive Z.
				var zvector = Point.ZVector * drawingSurface.TransformMatrix;
				if (zvector.IsNearXY() && zvector.Z > 0.0)
				{
					// Skips IDs that do not resolve to a FacilityEntity, entities not drawn on
					// this surface, and entities connected to this wire; the first remaining
					// symbol whose rectangle holds the point ends the search with true.
					foreach (uint id in autoHiddenLineTargets)
					{
						fe = FindEntity(id) as FacilityEntity;
						if (fe == null)
						{
							continue;
						}
						if (!fe.IsDraw(drawingSurface))
						{
							continue;
						}
						if (IsConnected(fe))
						{
							continue;
						}
						Rectangle r = fe.GetSymbolHiddenLineRectangle(drawingSurface, true);
						SpatialResult rtn = r.SpatialXY(point);
						// The point counts as a hit when SpatialXY sets either the Left or the
						// Inside bit; only when both are clear does the loop move on.
						if ((rtn & SpatialResult.Left) == SpatialResult.None && (rtn & SpatialResult.Inside) == SpatialResult.None)
						{
							continue;
						}
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			///手動で設定した外線範囲に入っているかどうか。
			if (drawingSurface != null)
			{
				Point viewZ = Point.ZVector * drawingSurface.TransformMatrix;
				if (viewZ.IsNearXY()
					&& viewZ.Z > 0.0)
				{
					// Manual ranges apply only to the viewports listed in them, and they are
					// checked after the symbol ranges under the same view-direction condition.
					foreach (var value in manualHiddenLineRanges.Values)
					{
						if (value.ContainsViewportID(drawingSurface.ViewportID) == false)
						{
							continue;
						}
						SpatialResult rtn = value.Range.SpatialXY(point);
						if ((rtn & SpatialResult.Left) == 0 && (rtn & SpatialResult.Inside) == 0)
						{
							continue;
						}
						GC.KeepAlive(this);
						return true;
					}
				}
			}

			// Reached when no symbol range and no manual range contains the point.
			return false;
		}

		/// <summary>
		/// 指定したビューポートの点が外線範囲の中にあるかを判定します。（処理軽量版）
		/// </summary>
		/// <param name="drawingSurface">描画面か、Nullを指定します。</param>
		/// <param name="point">点を指定します。</param>
		/// <returns>範囲の中にあるかどうかを返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsPointInHiddenLineRanges(IDrawingSurface drawingSurface, Point point)
		{
			// Passes containsSymbolHiddenLine as true, so it runs the same symbol and manual
			// checks as the three-argument overload.
			return ContainsPointInHiddenLineRanges(drawingSurface, point, true);
		}

		/// <summary>
		/// 区分名メニューで利用する。全体区分名(回線番号、回線補助名なども含む)のうち、文字列情報が空かどうかを返す
		/// 回路タイプも都市(=電線)の場合は空とする
		/// </summary>
		/// <returns>空ならtrue。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUnsetCircuitNumber()
		{
			//回路タイプも都市(=電線)の場合は空とする。
			if (CircuitType != ElectricCircuitType.Electricity)
			{
				// Any circuit type other than Electricity is never reported as unset, whatever its
				// text.
				return false;
			}
			// Returns true only when all four text parts, the name and the three subscripts, are
			// null or empty; the first non-empty one returns false.
			if (!string.IsNullOrEmpty(CircuitNumberName))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(CircuitNumberSubScript))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(CircuitNumberSubScript2))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!string.IsNullOrEmpty(CircuitNumberSubScript3))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 工種IDを差し替えます。
		/// </summary>
		/// <param name="id">工種ID。</param>
		public void ReplaceConstructDivisionID(uint id)
		{
			// Backup is called only when the ID actually changes, so assigning the current ID
			// again records nothing.
			if (constructDivisionID != id)
			{
				Backup();
				constructDivisionID = id;
			}
		}

		/// <summary>
		/// 指定した比率に応じた線分の番号を返します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="interpolater">比率。</param>
		/// <returns>線分の番号。</returns>
		private int GetLineNo(IDrawingSurface drawingSurface,double interpolater)
		{
			int lineIndex;
			double newLen;
			// Target distance along the wire as drawn on the surface, for example total length 10
			// and interpolater 0.5 give 5.
			double claculatedLength = GetLength(drawingSurface) * interpolater;

			double currentLen = 0.0;
			lineIndex = 0;
			if (0 < GetLineCount())
			{
				do
				{
					var line = GetLine(drawingSurface, lineIndex);

					double itemLen = line.Length();
					newLen = itemLen + currentLen;
					// Stops at the first segment whose running end passes the target: with segment
					// lengths 3, 5, 2 and target 5, segment 0 ends at 3, segment 1 ends at 8 > 5,
					// so index 1. The test is strict, so a target of exactly 3 also yields index
					// 1.
					if (newLen > claculatedLength)
					{
						break;
					}

					currentLen = newLen;
					lineIndex++;
				}
				while (lineIndex < GetLineCount());
			}
			// An interpolater of 1 or more walks past every segment and is clamped to the last
			// index; with no segments the result is -1.
			if (lineIndex >= GetLineCount())
			{
				lineIndex = GetLineCount() - 1;
			}
			return lineIndex;
		}

		#region Trackers

		private Tracker CreateModifyLineOfWireTracker(IDrawingSurface drawingSurface, int lineIndex, Point s, Point e)
		{
			// The perpendicular of the segment within the wire's plane is Normal × (s − e),
			// normalized. The command gets it with the segment index and midpoint to know which
			// edge to move and in which direction.
			Point d = s - e;
			Point v = Point.Cross(Normal, d);
			Point av = v.UnitVector();

			Point mid = (s + e) * 0.5;

			// The midpoint is sent in the info, and the tracker itself also sits at the same
			// midpoint.
			string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", lineIndex, mid, av);
			TrackerOnLine t = new TrackerOnLine
			{
				StartPoint = s,
				EndPoint = e,
				LayoutID = drawingSurface.LayoutID,
				Viewport = drawingSurface as Viewport,
				Point = (s + e) / 2.0,
			};
			t.SetCommand("Cmd.Electric.ModifyLineOfWire", trackerInfo);
			t.ClientColorNo = SystemColorNo.Connect;
			t.Type = TrackerType.Line;
			t.CursorName = "ModifyOnAxis";
			t.Mode = TrackerMode.CanMoveXorY;
			t.ToolTipText = "電気配線の辺を移動します。";
			GC.KeepAlive(this);
			return t;
		}

		/// <summary>
		/// 電気配線の折れ曲がり変更（角度変更）用のトラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="point">中心点。</param>
		/// <param name="normal">法線。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateModifyAngleOfPolygonWithBendTracker(IDrawingSurface drawingSurface, int lineIndex, [MarshalAs(UnmanagedType.U1)] bool isAfter, Point point, Point normal)
		{
			// isAfter and normal go into the info as text, next to the segment index, for the
			// angle command to parse.
			string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", lineIndex, isAfter, normal);
			Tracker t = CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyAngleOfPolygon.Wiring", trackerInfo);
			// CreateBasicTracker may return null; callers must accept a null tracker, and no style
			// is applied then.
			if (t == null)
			{
				return null;
			}
			t.Type = TrackerType.Area;
			t.ClientColorNo = SystemColorNo.Vertex;
			t.CursorName = "ModifyAngle";
			t.Mode = TrackerMode.CanMoveXandY;
			return t;
		}

		/// <summary>
		/// 頂点変更用のトラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="name">頂点の名前。</param>
		/// <param name="point">中心点。</param>
		/// <param name="basePoint">元の座標。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateModifyPointOfWireTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
		{
			// The display name is used only in the tooltip, while the raw name is what goes into
			// the command info with basePoint and this wire's ID.
			string friendlyName = ValleLia.Application.get_Names(name);

			string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}", name, basePoint, ID);
			Tracker t = CreateBasicTracker(drawingSurface, point, "Cmd.Electric.ModifyPointOfWire", trackerInfo);
			if (t == null)
			{
				return null;
			}
			t.ClientColorNo = SystemColorNo.End;
			t.CursorName = "ModifyPoint";
			t.Type = TrackerType.Area;
			t.Mode = TrackerMode.CanMoveXorY;
			t.ToolTipText = string.Format("電気配線の{0}を移動します。", friendlyName);
			GC.KeepAlive(this);
			return t;
		}

		/// <summary>
		/// 高さ変更用トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="line">作成する外線。</param>
		/// <param name="point">中間点。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateModifyHeightOfWireTracker(IDrawingSurface drawingSurface, Line line, Point point)
		{
			var transformMatrix = drawingSurface.TransformMatrix;
			// The point and the line are both taken into view space, so the projection below is
			// measured as the user sees it on screen.
			Point p = point * transformMatrix;

			Line l = line;
			Matrix layoutViewportMatrix = drawingSurface.TransformMatrix;
			l *= layoutViewportMatrix;
			double interpolater = Line.GetProjectInterpolaterXY(l.S, l.E, p);
			// A point whose projection falls outside the segment is placed at its midpoint, for
			// example an interpolater of 1.3 becomes 0.5.
			if (interpolater < 0.0 || interpolater > 1.0)
			{
				interpolater = 0.5;
			}
			p = Line.Lerp(l.S, l.E, interpolater);
			Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
			// The projected point is mapped back with the reverse matrix, so DefaultPoint and the
			// info hold model coordinates.
			p *= transformReverseMatrix;

			var t = new TrackerOnLine()
			{
				StartPoint = line.S,
				EndPoint = line.E,
				LayoutID = drawingSurface.LayoutID,
				Viewport = drawingSurface as Viewport,
				ClientColorNo = SystemColorNo.Connect,
				CursorName = "Move",
				Mode = TrackerMode.CanMoveXorY,
				AddPointToArg = true,
				DefaultPoint = p,
			};

			//辺の中間点＋法線ベクトルを渡す。
			var normalVector = Normal;
			// Sends that model-space point on the segment together with the wire's Normal.
			var trackerInfo = string.Format("TrackerInfo|{0}|{1}", p, normalVector);
			t.SetCommand("Cmd.Electric.ModifyHeightOfWire", trackerInfo);
			GC.KeepAlive(this);
			return t;
		}

		/// <summary>
		/// 頂点追加用のトラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="name">頂点の名前。</param>
		/// <param name="basePoint">元の座標。</param>
		/// <param name="point">中心点。</param>
		/// <param name="multiple">複数か。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateAddPointOfWireTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint, [MarshalAs(UnmanagedType.U1)] bool multiple, Matrix mat, PointArray linkPoints, int pointNo)
		{
			// With multiple set, the info carries name, the flag, basePoint and the wire ID;
			// otherwise it carries only the name.
			string trackerInfo = multiple
				? string.Format("TrackerInfo|{0}|{1}|{2}|{3}", name, multiple, basePoint, ID) //追加コマンドはObjectIDを渡す。
				: string.Format("TrackerInfo|{0}", name);
			Tracker t = CreateBasicTracker(drawingSurface, point, "Cmd.Electric.AddPointOfWire", trackerInfo);
			if (t == null)
			{
				return null;
			}
			t.ClientColorNo = SystemColorNo.Connect;
			t.Type = TrackerType.Area;
			t.CursorName = "AddPoint";
			t.Mode = TrackerMode.CanMoveXandY;
			t.ToolTipText = string.Format("電気配線の{0}を追加します。", ValleLia.Application.get_Names(name));
			// Stays zero unless there are at least two link points. pointNo 0 pushes the tracker
			// outward past the first point, along the direction from the second point to the
			// first. Any other pointNo uses the direction from the second-to-last point to the
			// last one.
			Point offset = new Point(0.0, 0.0, 0.0);
			if (linkPoints.Count > 1)
			{
				if (pointNo == 0)
				{
					Point first = linkPoints[1];//先頭始端の次の頂点。
					// The direction is transformed by mat, then flattened to a unit XY vector and
					// scaled to 24.
					Point v = (linkPoints[0] - first) * mat;
					offset = v.UnitVectorXY() * 24;
				}
				else
				{
					Point first = linkPoints[linkPoints.Count - 2];//最終終端の始点。
					Point v = (linkPoints[linkPoints.Count - 1] - first) * mat;
					offset = v.UnitVectorXY() * 24;
				}
			}
			// The offset is truncated to whole units, and Y is negated for the height, matching
			// the on-line tracker below.
			t.Offset.Width = (int)offset.X;
			t.Offset.Height = -(int)offset.Y;
			GC.KeepAlive(this);
			return t;
		}

		/// <summary>
		/// 線上かどうかをチェックして頂点追加用のトラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="name">頂点の名前。</param>
		/// <param name="basePoint">元の座標。</param>
		/// <param name="multiple">複数か。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateAddPointOnLineOfWireTracker(IDrawingSurface drawingSurface, string name, Line linkline, Point basePoint, [MarshalAs(UnmanagedType.U1)] bool multiple, Dictionary<short, Point> articleMarkPoints, Matrix mat, int count)
		{
			string trackerInfo = multiple
				? string.Format("TrackerInfo|{0}|{1}|{2}|{3}", name, multiple, basePoint, ID) //追加コマンドはObjectIDを渡す。
				: string.Format("TrackerInfo|{0}", name);
			// Unlike the point tracker, this one is built along linkline, and its mode keeps it on
			// that line.
			Tracker t = CreateBasicOnLineTracker(drawingSurface, linkline.S, linkline.E, "Cmd.Electric.AddPointOfWire", trackerInfo);
			if (t == null)
			{
				return null;
			}
			t.ClientColorNo = SystemColorNo.Connect;
			t.Type = TrackerType.Area;
			t.CursorName = "AddPoint";
			t.Mode = TrackerMode.OnlyOnLine;
			t.ToolTipText = string.Format("電気配線の{0}を追加します。", ValleLia.Application.get_Names(name));
			Point pt = linkline.Middle;
			//オフセットしないとだめだ。
			if (count > 1)
			{
				// When count exceeds 1, the first article mark within 10 XY units of the segment
				// middle causes a 24-unit shift along the segment direction as mapped by mat.
				// Further marks are not checked after that.
				foreach (Point tp in articleMarkPoints.Values)
				{
					if (tp.IsNearXY(pt, 10))
					{
						Point p = linkline.Vector * mat;
						Point offset = p.UnitVectorXY() * 24;

						t.Offset.Width = (int)offset.X;
						t.Offset.Height = -(int)offset.Y;
						break;
					}
				}
			}
			GC.KeepAlive(this);
			return t;
		}

		/// <summary>
		/// 頂点削除用のトラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面。</param>
		/// <param name="name">頂点の名前。</param>
		/// <param name="point">中心点。</param>
		/// <param name="basePoint">元の座標。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateDeletePointOfWireTracker(IDrawingSurface drawingSurface, string name, Point point, Point basePoint)
		{
			// Only the vertex name is passed; the delete command receives no coordinates or ID.
			string trackerInfo = string.Format("TrackerInfo|{0}", name);
			Tracker t = CreateBasicTracker(drawingSurface, point, "Cmd.Electric.DeletePointOfWire", trackerInfo);
			if (t == null)
			{
				return null;
			}
			t.ClientColorNo = SystemColorNo.ErrorPoint;
			t.CursorName = "DeletePoint";
			t.Mode = TrackerMode.OnlyOnLine;
			t.ToolTipText = string.Format("電気配線の{0}を削除します。", ValleLia.Application.get_Names(name));
			GC.KeepAlive(this);
			return t;
		}

		/// <summary>
		/// ずれ距離変更用トラッカーを作成します。
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="isLastLine">最終辺かどうか。</param>
		/// <param name="s">始点。</param>
		/// <param name="e">終点。</param>
		/// <returns>作成されたトラッカーを返します。</returns>
		private Tracker CreateModifyGapOfWireTracker(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool isLastLine, Point s, Point e)
		{
			Point d = s - e;
			Point v = Point.Cross(Normal, d);
			Point av = v.UnitVector();

			// The layout and viewport IDs, the last-line flag, the midpoint and the in-plane
			// perpendicular are all packed in this order for the gap command.
			string trackerInfo = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", drawingSurface.LayoutID, drawingSurface.ViewportID, isLastLine, (s + e) * 0.5, av);
			TrackerOnLine t = new TrackerOnLine
			{
				StartPoint = s,
				EndPoint = e,
				LayoutID = drawingSurface.LayoutID,
				Viewport = drawingSurface as Viewport,
				Point = (s + e) / 2.0,
			};
			t.SetCommand("Cmd.Electric.ModifyGapOfWire", trackerInfo);

			t.ClientColorNo = SystemColorNo.End;
			t.Type = TrackerType.Line;
			t.CursorName = "ModifyOnAxis";
			t.Mode = TrackerMode.CanMoveXorY;
			t.ToolTipText = "電気配線のずれ距離を変更します。";
			GC.KeepAlive(this);
			return t;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// マークになるデータのキー名を取得します。
		/// </summary>
		/// <param name="type">外線記号名。</param>
		/// <returns>マークになるデータのキー名。</returns>
		private string GetMarkSizeKeyByType(string type)
		{
			// Comparisons are exact and case-sensitive. Paired shapes share a key, for example
			// Triangle and FillTriangle, while null or any unlisted name yields "Other".
			if (type == "Arrow")
			{
				GC.KeepAlive(this);
				return "OmitMarkArrow";
			}
			if (type == "Triangle" || type == "FillTriangle")
			{
				GC.KeepAlive(this);
				return "OmitMarkTriangle";
			}
			if (type == "HalfArrow" || type == "ReverseHalfArrow")
			{
				GC.KeepAlive(this);
				return "OmitMarkHalfArrow";
			}
			if (type == "HalfTriangle" || type == "ReverseHalfTriangle")
			{
				GC.KeepAlive(this);
				return "OmitMarkHalfTriangle";
			}
			if (type == "Wave")
			{
				GC.KeepAlive(this);
				return "OmitMarkWave";
			}
			if (type == "FillCircle")
			{
				GC.KeepAlive(this);
				return "ConnectMark";
			}
			return "Other";
		}

		/// <summary>
		/// 図記号を分割の際に置き換えます。
		/// </summary>
		/// <param name="interpolater">比率。</param>
		/// <param name="lineNo">線分番号。</param>
		/// <param name="backup">分割されていないもともとの外線。</param>
		/// <param name="newWire">新規に作成した外線。</param>
		/// <param name="newBackup">元の外線から記号を分のを移動し新規バックアップを作成。</param>
		private void Divide_ReplaceArticleMarks(double interpolater,int lineNo,ArticleMarkPoints backup, ElectricWire newWire,ref ArticleMarkPoints newBackup)
		{
			short newArticleMarkID;

			// newBackup is always replaced with a fresh collection, so whatever the caller passed
			// in is discarded.
			newBackup = new ArticleMarkPoints();
			// The IDs are captured up front as an array, so removing marks inside the loop does
			// not disturb the iteration.
			var markIDs = GetArticleMarkIDs();
			// Rescales positions past the split onto the new wire. If this wire measures 10 and
			// newWire 5, a mark at 0.8 split at 0.5 gets (0.8 − 0.5) × 2 = 0.6.
			double ratio = GetLength() / newWire.GetLength();
			for (int i = 0; i < markIDs.Length; i++)
			{
				short articleMarkID = markIDs[i];
				var articleMarkItem = GetArticleMarkItem(articleMarkID);

				// Only marks strictly beyond the split ratio move; a mark exactly at the split
				// stays on this wire.
				if (articleMarkItem.Position > interpolater)
				{
					newArticleMarkID = newWire.AddArticleMark();
					// AddArticleMark returning 0 means no mark was created, so nothing is copied,
					// yet the original mark is still removed below.
					if (newArticleMarkID != 0)
					{
						newWire.set_ArticleMarkPosition(newArticleMarkID, (articleMarkItem.Position - interpolater) * ratio);
						newWire.set_ArticleMarkReverse(newArticleMarkID, articleMarkItem.Reverse);
						newWire.set_ArticleMarkSubscriptReverse(newArticleMarkID, articleMarkItem.SubscriptReverse);
						newWire.set_ArticleMarkSubscriptAlignment(newArticleMarkID, articleMarkItem.SubscriptAlignment);
						if (backup != null && backup.ContainsKey(articleMarkID))
						{
							// The backup entry's segment number is shifted down by the split
							// segment index and stored under the new wire's mark ID.
							backup[articleMarkID].LineNo -= lineNo;
							newBackup.Add(newArticleMarkID, backup[articleMarkID]);
						}
					}
					RemoveArticleMark(articleMarkID);
					// The old ID is dropped from backup whether or not it was carried into
					// newBackup.
					if (backup != null && backup.ContainsKey(articleMarkID))
					{
						backup.Remove(articleMarkID);
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
