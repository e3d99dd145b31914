/*
 * Builds the interactive trackers a chamber-type duct part shows in a viewport, and handles the
 * edits those trackers send back. CreateTrackers picks connection points by the part's kind:
 * connect liner, chamber, connecting duct, or other boxes such as headers, split controllers and
 * BS units. It drops points already taken by a chained item, then adds axis-modify, rotate and
 * move trackers around a shared box. ModifyOnAxis takes a named axis drag, such as the
 * ConnectingDuctPoint tracker made here, and resizes height, width or depth. It lets the container
 * adjust the proposed box and then asks the container to rebind this entity's points. Reverse
 * mirrors the part about a base point and can also flip its orientation.
 */
using System;

using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// チャンバークラス
	/// </summary>
	public partial class Chamber : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IModifyOnAxis
	{
		#region Override methods

		/// <summary>
		/// トラッカーを作成
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			//////////////////////////////////////////
			// ビューポート以外はトラッカーを作成しない
			//////////////////////////////////////////
			if (drawingSurface.Type != DrawingSurfaceType.Viewport)
			{
				// Surfaces other than viewports get null, not an empty collection, so callers must
				// handle null; KeepAlive keeps this instance reachable up to this call.
				GC.KeepAlive(this);
				return null;
			}

			// Invalid parameters also give null, before any box geometry is read.
			if (((DuctParts)this).CheckParameters(null) == false)
			{
				return null;
			}

			// Design symbols whose chained items can be extended on this surface use the base
			// class trackers as a whole, and nothing below runs.
			if (CanExtendChainedItem(drawingSurface) && IsDesignSymbol())
			{
				return base.CreateTrackers(drawingSurface);
			}

			//////////////////////////////////////////
			//
			// トラッカーを作成
			//
			//////////////////////////////////////////
			Tracker tracker;
			Trackers trackers = new Trackers();

			// Port trackers for design-symbol el boxes are added before the shape trackers; only
			// the rotate tracker, inserted at index 0 at the end, comes ahead of them.
			if (IsElBox() && IsDesignSymbol())
			{
				AddDesignSymbolPortTrackers(trackers, drawingSurface, false, false, true);
			}

			// All tracker positions come from this box; the last branch may replace it for notched
			// duct boxes, and the replacement also moves the axis, rotate and move trackers.
			Box box = GetCreateTrackerBox();
			if (IsConnectLiner())
			{
				int[] planeIndexes;

				// Chooses the plane pair 2 and 4 when plane 2 is wider than plane 3, else 3 and 5;
				// for example, widths 300 and 200 pick planes 2 and 4.
				if (box.get_Plane(2).Width > box.get_Plane(3).Width)
				{
					planeIndexes = new int[] { 2, 4 };
				}
				else
				{
					planeIndexes = new int[] { 3, 5 };
				}

				foreach (int index in planeIndexes)
				{
					Rectangle plane = box.get_Plane(index);
					PointArray pointArray = new PointArray();
					pointArray.Add(plane.Center);
					double planeWidth = plane.Width;
					// Each plane gives three candidates: its center and two points a sixth of the
					// plane width away along the plane vector; a width of 600 puts them at the
					// center and at ±100.
					pointArray.Add(plane.Center + ((plane.Vector * planeWidth) / 6));
					pointArray.Add(plane.Center - ((plane.Vector * planeWidth) / 6));
					// point2 is the outward direction from the box's face center, half a depth
					// along the normal, to this plane's center; it is matched against chained item
					// vectors.
					Point point = box.Center + ((box.Normal * box.Depth) * 0.5);
					Point point2 = (plane.Center - point).UnitVector();
					foreach (Point point3 in pointArray)
					{
						bool occupied = false;
						if (IsDuctBox() || IsElBox())
						{
							if (ChainedItems != null && ChainedItems.Count > 0)
							{
								foreach (ChainedItem chainedItem in ChainedItems.Dictionary.Values)
								{
									// A candidate is taken when a chained item faces the same way
									// and lies within a twelfth of the plane width, so a width of
									// 600 gives a radius of 50; only duct boxes and el boxes are
									// checked.
									if (point2.IsNear(chainedItem.Vector) && point3.Distance(chainedItem.Point) < ((plane.Width / 12) * 1))
									{
										occupied = true;
										break;
									}
								}
								if (occupied)
								{
									continue;
								}
							}
						}

						if (IsMetalDuctBox())
						{
							// The command data holds layout, viewport, entity ID, an index of -1
							// minus the chained-item count, and the point; with 2 chained items
							// the index is -3.
							string str = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", new object[] { drawingSurface.LayoutID, drawingSurface.ViewportID, ID, -1 - ChainedItems.Count, point3 });
							tracker = CreateBasicTracker(drawingSurface, point3, "Cmd.Facility.PipingCreate.Box", str);
							if (tracker != null)
							{
								// Metal and cardboard boxes differ only in the command name; both
								// get rotate-type trackers with the move cursor, starting in
								// hidden mode.
								tracker.ClientColorNo = SystemColorNo.Negative;
								tracker.Type = TrackerType.Rotate;
								tracker.CursorName = "Move";
								tracker.Mode = TrackerMode.Hide;
								trackers.Add(tracker);
							}
						}
						else if (IsCardboardDuctBox())
						{
							string str = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", new object[] { drawingSurface.LayoutID, drawingSurface.ViewportID, ID, -1 - ChainedItems.Count, point3 });
							tracker = CreateBasicTracker(drawingSurface, point3, "Cmd.Facility.PipingCreate.CardboardBox", str);
							if (tracker != null)
							{
								tracker.ClientColorNo = SystemColorNo.Negative;
								tracker.Type = TrackerType.Rotate;
								tracker.CursorName = "Move";
								tracker.Mode = TrackerMode.Hide;
								trackers.Add(tracker);
							}
						}
						else
						{
							// Other liner-connected parts get a plain pipe-create tracker with
							// index -1.
							tracker = CreatePipeCreateTracker(drawingSurface, -1, point3);
							if (tracker != null)
							{
								tracker.Mode = TrackerMode.Hide;
								trackers.Add(tracker);
							}
						}
					}
				}
			}
			else if (IsChamber())
			{
				PointArray pointArray = new PointArray();
				// A chamber checks all six box planes as candidates.
				for (int i = 0; i < 6; i++)
				{
					Point point = box.Center + (box.Normal * box.Depth) * 0.5;
					Rectangle plane = box.get_Plane(i);
					Point vector = (plane.Center - point).UnitVector();
					Point point2 = ValleLia.Math.Point.ZVector;
					if (IsNotch)
					{
						// Notched chambers take the point from the notch plane, but the skip test
						// below still uses the direction of the unnotched plane.
						plane = GetPlane_BoxChamberWithNotch(i);
					}
					Matrix matrix = drawingSurface.TransformReverseMatrix;
					Point point3 = point2 * matrix;
					// The view's Z axis, brought into model space by the reverse matrix, is
					// compared with the plane's outward direction; a plane facing near its
					// opposite is left out.
					if (!vector.IsNear(-point3))
					{
						pointArray.Add(plane.Center);
					}
				}
				if (pointArray != null && pointArray.Count > 0)
				{
					for (int i = 0; i < pointArray.Count; i++)
					{
						tracker = CreatePipeCreateTracker(drawingSurface, -1, pointArray[i]);
						if (tracker != null)
						{
							tracker.Mode = TrackerMode.Hide;

							// A candidate at the box center gets a screen offset only when
							// Point.Valvavan of the part normal and the view normal is near zero.
							// The direction from the face center is transformed to screen, scaled
							// to 24, and cast to int, which truncates it (16.97 becomes 16); Y is
							// negated for the height.
							if (pointArray[i].IsNear(box.Center))
							{
								if (drawingSurface is Viewport viewport)
								{
									Point viewNormal = viewport.Normal;
									double valvavan = Point.Valvavan(Normal, viewNormal);
									if (Calc.IsNearZero(valvavan))
									{
										Point v = box.Center + ((box.Normal * box.Depth) * 0.5);
										Point v2 = (pointArray[i] - v).UnitVector();
										var m = drawingSurface.TransformMatrix;
										v2 *= m;
										Point veQPoint = v2.UnitVector() * 24.0;
										tracker.Offset.Width = (int)(veQPoint.X);
										tracker.Offset.Height = (int)(-veQPoint.Y);
									}
								}
							}
							trackers.Add(tracker);
						}
					}
				}
			}
			else if (IsConnectingDuct())
			{
				// For a connecting duct, chained item 1 gets a tracker with index 1 at its point
				// when it is marked ConnectEnd.
				ChainedItem chainedItem = get_ChainedItem(1);
				if (chainedItem != null && chainedItem.ConnectEnd)
				{
					tracker = CreatePipeCreateTracker(drawingSurface, 1, chainedItem.Point);
					if (tracker != null)
					{
						tracker.Mode = TrackerMode.Hide;
						trackers.Add(tracker);
					}
				}

				Point v = box.Center + ((box.Normal * box.Depth) * 0.5);
				Point v2 = (box.get_Plane(1).Center - v).UnitVector();
				Point point = box.get_Plane(1).Center;
				bool isConnected = false;
				if (ChainedItems != null && ChainedItems.Count > 0)
				{
					foreach (ChainedItem item in ChainedItems.Dictionary.Values)
					{
						// Plane 1 counts as connected when a chained item faces its outward
						// direction and either sits on its center or has No above zero.
						if ((point.IsNear(item.Point) || item.No > 0) && v2.IsNear(item.Vector))
						{
							isConnected = true;
							break;
						}
					}
				}

				if (!isConnected)
				{
					tracker = CreatePipeCreateTracker(drawingSurface, -1, point);
					if (tracker != null)
					{
						tracker.Mode = TrackerMode.Hide;
						// The offset is 24 along X, rotated by the same angle the rotate tracker
						// uses, then rounded to whole numbers before being cast.
						Point veQPoint = new Point(24, 0, 0);
						Point vector = -Vector;
						Point normal = Normal;
						veQPoint.RotateZ(GetRotateTrackerAngle(normal, vector, null));
						veQPoint.Round(0);
						tracker.Offset.Width = (int)(veQPoint.X);
						tracker.Offset.Height = (int)(-veQPoint.Y);

						trackers.Add(tracker);
					}
				}
			}
			else
			{
				// Duct boxes add a center tracker only when the Valvavan check passes. Notched
				// ones first replace box with a connectable box for the opposite normal, and that
				// replacement stays for the rest of the method.
				if (IsDuctBox())
				{
					if (drawingSurface is Viewport viewport)
					{
						Point viewNormal = viewport.Normal;
						double valvavan = Point.Valvavan(Normal, viewNormal);
						if (Calc.IsNearZero(valvavan))
						{
							if (IsNotch)
							{
								Point normal = -box.Normal;
								box = GetConnectableBox(normal);
							}

							tracker = CreatePipeCreateTracker(drawingSurface, -1, box.Center);
							if (tracker != null)
							{
								tracker.Mode = TrackerMode.Hide;
								Point v = box.Center + ((box.Normal * box.Depth) * 0.5);
								Point v2 = (box.Center - v).UnitVector();
								var m = drawingSurface.TransformMatrix;
								v2 *= m;
								Point veQPoint = v2.UnitVector() * 24.0;
								tracker.Offset.Width = (int)(veQPoint.X);
								tracker.Offset.Height = (int)(-veQPoint.Y);
								trackers.Add(tracker);
							}
						}
					}
				}

				// Only planes 2 to 5 are checked here, so planes 0 and 1 never get default
				// pipe-create trackers in this branch.
				for (int i = 2; i < 6; i++)
				{
					PointArray pointArray = null;
					Point v = box.Center + ((box.Normal * box.Depth) * 0.5);
					Point v2 = (box.get_Plane(i).Center - v).UnitVector();
					bool useDefaultPoints = true;

					if (i == 4)
					{
						if (IsRefrigerantHeader() || IsSplitController())
						{
							// Headers and split controllers take ConnectCount points from plane 4.
							// Each chained item on one of them, facing the same way, removes it;
							// the break means one item removes at most one point.
							pointArray = box.get_Plane(4).GetCenterPointArray(ConnectCount);
							if (ChainedItems != null && ChainedItems.Count > 0)
							{
								if (pointArray != null && pointArray.Count > 0)
								{
									foreach (ChainedItem rightItem in ChainedItems.Dictionary.Values)
									{
										for (int j = 0; j < pointArray.Count; j++)
										{
											Point point = pointArray[j];
											if (point.IsNear(rightItem.Point) && v2.IsNear(rightItem.Vector))
											{
												pointArray.RemoveAt(j);
												break;
											}
										}
									}
								}
							}
							useDefaultPoints = false;
						}
					}

					// BS units get no default point on planes 2 and 4, so those planes add nothing
					// unless the header branch above filled plane 4.
					if (IsBsUnit())
					{
						if (i == 2 || i == 4)
						{
							useDefaultPoints = false;
						}
					}

					if (useDefaultPoints)
					{
						pointArray = new PointArray();

						if (IsNotch)
						{
							pointArray.Add(GetPlane_BoxChamberWithNotch(i).Center);
						}
						else
						{
							pointArray.Add(box.get_Plane(i).Center);
						}

						// Parts that are not chambers lose this plane's single point when a
						// chained item faces the plane's direction. For el boxes and duct boxes
						// the direction alone decides; for others, the item's projection of the
						// plane center must also land on it in XY.
						if (IsChamber() == false && ChainedItems != null && ChainedItems.Count > 0)
						{
							foreach (ChainedItem chainedItem in ChainedItems.Dictionary.Values)
							{
								if (v2.IsNear(chainedItem.Vector))
								{
									if (IsElBox() || IsDuctBox())
									{
										pointArray.Clear();
										break;
									}
									else
									{
										Point point = chainedItem.Project(box.get_Plane(i).Center);
										if (Calc.IsNearZero(box.get_Plane(i).Center.DistanceXY(point)))
										{
											pointArray.Clear();
											break;
										}
									}
								}
							}
						}
					}

					if (pointArray != null && pointArray.Count > 0)
					{
						for (int j = 0; j < pointArray.Count; j++)
						{
							if (IsMetalDuctBox())
							{
								string str = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", new object[] { drawingSurface.LayoutID, drawingSurface.ViewportID, ID, -1 - ChainedItems.Count, pointArray[j] });
								tracker = CreateBasicTracker(drawingSurface, pointArray[j], "Cmd.Facility.PipingCreate.Box", str);
								if (tracker != null)
								{
									tracker.ClientColorNo = SystemColorNo.Negative;
									tracker.Type = TrackerType.Rotate;
									tracker.CursorName = "Move";
									tracker.Mode = TrackerMode.Hide;
									trackers.Add(tracker);
								}
							}
							else if (IsCardboardDuctBox())
							{
								string str = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}", new object[] { drawingSurface.LayoutID, drawingSurface.ViewportID, ID, -1 - ChainedItems.Count, pointArray[j] });
								tracker = CreateBasicTracker(drawingSurface, pointArray[j], "Cmd.Facility.PipingCreate.CardboardBox", str);
								if (tracker != null)
								{
									tracker.ClientColorNo = SystemColorNo.Negative;
									tracker.Type = TrackerType.Rotate;
									tracker.CursorName = "Move";
									tracker.Mode = TrackerMode.Hide;
									trackers.Add(tracker);
								}
							}
							else
							{
								tracker = CreatePipeCreateTracker(drawingSurface, -1, pointArray[j]);
								if (tracker != null)
								{
									tracker.Mode = TrackerMode.Hide;

									// BS units, refrigerant headers and split controllers append a
									// fixed suffix to the tracker command.
									if (IsBsUnit() || IsRefrigerantHeader() || IsSplitController())
									{
										tracker.Command += "|冷媒";
									}
									trackers.Add(tracker);
								}
							}
						}
					}

					if (IsSplitController())
					{
						if (i == 3 || i == 5)
						{
							// Split controllers also get a point on planes 3 and 5, raised along
							// YVector by a third of HeightSize; a height of 300 raises it by 100.
							// It is skipped when a chained item facing that way projects onto it
							// in XY.
							Point v3 = YVector * HeightSize / 3;
							Point point = box.get_Plane(i).Center + v3;
							bool isConnected = false;
							if (ChainedItems != null && ChainedItems.Count > 0)
							{
								foreach (ChainedItem chainedItem in ChainedItems.Dictionary.Values)
								{
									if (v2.IsNear(chainedItem.Vector))
									{
										Point prjPoint = chainedItem.Project(point);
										if (Calc.IsNearZero(point.DistanceXY(prjPoint)))
										{
											isConnected = true;
											break;
										}
									}
								}
							}
							if (!isConnected)
							{
								tracker = CreatePipeCreateTracker(drawingSurface, -1, point);
								if (tracker != null)
								{
									tracker.Mode = TrackerMode.Hide;
									tracker.Command += "|ドレン(空調)";
									trackers.Add(tracker);
								}
							}
						}
					}
				}
			}

			// 変位を作成
			bool bUseMoveVTracker = false;
			if (IsConnectingDuct())
			{
				bUseMoveVTracker = true;
				ChainedItem chainedItem = GetChainedItem(1);
				if (chainedItem != null)
				{
					// The axis tracker runs from chained item 1's point back along its vector by
					// WidthSize minus WidthSize2; for 500 and 300 it ends 200 back. ModifyOnAxis
					// handles its drags under the name ConnectingDuctPoint.
					double morp = WidthSize - WidthSize2;
					Point morv = chainedItem.Vector * morp;
					Point morpm = chainedItem.Point - morv;
					tracker = CreateModifyOnAxisTracker(drawingSurface, "ConnectingDuctPoint", chainedItem.Point, morpm, chainedItem.Vector);
					if (tracker != null)
					{
						tracker.Command += "|0.0|Non";
						tracker.Mode = TrackerMode.Show;
						tracker.ToolTipText = "中点の位置を変更します。";
						trackers.Add(tracker);
					}
				}
			}
			// bUseMoveVTracker is true only for connecting ducts and is passed on to the shared
			// axis-tracker builder.
			AddModifyOnAxisTracker(drawingSurface, box, trackers, bUseMoveVTracker);

			// 回転を作成
			Point vect = Vector;
			Point norm = Normal;
			tracker = CreateRotateTracker(drawingSurface, box.Center, GetRotateTrackerAngle(norm, vect, null));
			if (tracker != null)
			{
				// The rotate tracker goes in at index 0 so it comes before every other tracker;
				// the move tracker is appended last.
				trackers.Insert(0, tracker);
			}

			// 矢印を作成
			tracker = CreateMoveTracker(drawingSurface, box.Center);
			if (tracker != null)
			{
				trackers.Add(tracker);
			}

			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// 隠線エンティティを作成
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <param name="hiddenLineSettings"></param>
		/// <returns></returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, HiddenLineSettings hiddenLineSettings)
		{
			if (IsElBox() && canSingleDepiction(drawingSurface))
			{
				// El boxes that canSingleDepiction allows on this surface call the base overload
				// with 0f instead of the given settings.
				return base.CreateHiddenEntity(drawingSurface, 0f);
			}

			return base.CreateHiddenEntity(drawingSurface, hiddenLineSettings);
		}

		#endregion

		#region Methods メソッド群

		/// <summary>
		/// 文字列を取得
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return EntityTypeName;
		}

		/// <summary>
		/// 逆順に修正します。
		/// </summary>
		/// <param name="arg"></param>
		public override void Reverse(ReverseArg arg)
		{
			// Backup runs before any change. BasePoint is shifted so that arg.BasePoint becomes
			// the origin, the alignment point is reversed per axis flag, and BasePoint is then
			// shifted back.
			Backup();

			Point point = BasePoint - arg.BasePoint;
			BasePoint = point;
			var partsAlignmentInfo = PartsAlignmentInfo;
			partsAlignmentInfo.Point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			// The changed alignment info is reassigned to the property so the change is stored.
			PartsAlignmentInfo = partsAlignmentInfo;

			// 戻す
			point = BasePoint + arg.BasePoint;
			BasePoint = point;

			// 向きを調整する
			if (arg.PartsReverse)
			{
				// Each axis flag that is set toggles ReverseX and rebuilds the matrix from YVector
				// and Normal, so the last set flag's matrix is the one applied. With no flag set,
				// the matrix stays identity and Vector and Normal keep their values.
				Matrix matrix = Matrix.Identity;
				var paInfo = PartsAlignmentInfo;

				// Vector
				if (arg.ReverseX)
				{
					paInfo.ReverseX = !(paInfo.ReverseX);
					Point p = paInfo.YVector;
					matrix = paInfo.GetReverseMatrix(p, paInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseY)
				{
					paInfo.ReverseX = !(paInfo.ReverseX);
					Point p = paInfo.YVector;
					matrix = paInfo.GetReverseMatrix(p, paInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				if (arg.ReverseZ)
				{
					paInfo.ReverseX = !(paInfo.ReverseX);
					Point p = paInfo.YVector;
					matrix = paInfo.GetReverseMatrix(p, paInfo.Normal, arg.ReverseX, arg.ReverseY, arg.ReverseZ);
				}
				paInfo.Vector *= matrix;
				paInfo.Normal *= matrix;

				PartsAlignmentInfo = paInfo;
			}
		}

		/// <summary>
		/// 各方向の点の位置を変更する
		/// </summary>
		/// <param name="arg"></param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Container container = null;

			// arg.Value is rounded down to whole units; every size below is then clamped to at
			// least 1.
			double size = Math.Calc.RoundDown(arg.Value, 0);

			// チェインドアイテム
			ChainedItem chainedItem = null;
			if (IsConnectingDuct())
			{
				// Only connecting ducts fetch chained item 1; for other parts chainedItem stays
				// null, so UpdateChainedItem never runs.
				chainedItem = GetChainedItem(1);
			}

			// 高さを変更
			if (arg.Name == string.Concat("Box_", "TopPoint") || arg.Name == string.Concat("Box_", "BottomPoint"))
			{
				container = GetContainer();

				if (arg.basePointIsCenter == true)
				{
					// When the drag is measured from the center, the value is half the size and is
					// doubled, with the sign dropped: -120 gives 240. It is set directly, without
					// the container.
					double hSize = System.Math.Abs(size) * 2;
					if (hSize < 1)
					{
						hSize = 1;
					}
					HeightSize = hSize;
				}
				else
				{
					// A drag from an edge keeps the opposite face in place, so the center moves by
					// half the change. For HeightSize 400 and a new size of 300, TopPoint moves
					// the center 50 against YVector.
					double dSize = size;
					if (dSize < 1)
					{
						dSize = 1;
					}

					Point normal;
					Point pos;

					if (arg.Name == string.Concat("Box_", "TopPoint"))
					{
						normal = YVector;
						Point v = YVector * ((HeightSize - dSize) * 0.5);
						pos = BasePoint - v;
					}
					else
					{
						normal = -YVector;
						Point v = YVector * ((HeightSize - dSize) * 0.5);
						pos = BasePoint + v;
					}

					Box box = GetConnectableBox();
					box.Center = pos;
					box.Height = dSize;
					if (container != null)
					{
						// The container may adjust the proposed box through ref, so the stored
						// center and height come from the box after the call.
						container.CanBoxParameterChange(ID, false, normal, ref box);
					}
					BasePoint = box.Center;
					NoCheckHeightSize = box.Height;
				}

				// 接続ダクト連動
				if (chainedItem != null)
				{
					UpdateChainedItem(chainedItem);
				}
			}
			else if (arg.Name == string.Concat("Box_", "LeftPoint") || arg.Name == string.Concat("Box_", "RightPoint"))
			{
				container = GetContainer();

				if (IsConnectingDuct()) // 接続ダクトなら
				{
					// Connecting ducts keep the difference between WidthSize and WidthSize2: the
					// new width is the dragged size plus that difference, and WidthSize2 is then
					// recomputed as WidthSize minus it. With 500 and 300, a drag of 250 proposes a
					// width of 450.
					double morp = WidthSize - WidthSize2;
					double wSize = size;
					if (wSize < 1)
					{
						wSize = 1;
					}

					Point normal = Point.ZERO;
					Point pos = Point.ZERO;
					if (arg.Name == string.Concat("Box_", "RightPoint"))
					{
						normal = Vector;
						Point v = Vector * ((WidthSize - (wSize + morp)) * 0.5);
						pos = BasePoint - v;
					}
					else
					{
						normal = -Vector;
						Point v = Vector * ((WidthSize - (wSize + morp)) * 0.5);
						pos = BasePoint + v;
					}

					Box box = GetConnectableBox();
					box.Center = pos;
					box.Width = wSize + morp;
					if (container != null)
					{
						container.CanBoxParameterChange(ID, false, normal, ref box);
					}
					BasePoint = box.Center;
					NoCheckWidthSize = box.Width;

					WidthSize2 = WidthSize - morp;
				}
				else
				{
					if (arg.basePointIsCenter == true)
					{
						// The same doubling of a center-measured value as for height, applied to
						// WidthSize.
						double wSize = System.Math.Abs(size) * 2;
						if (wSize < 1)
						{
							wSize = 1;
						}
						WidthSize = wSize;
					}
					else
					{
						double dSize = size;
						if (dSize < 1)
						{
							dSize = 1;
						}

						Point normal = Point.ZERO;
						Point pos = Point.ZERO;
						if (arg.Name == string.Concat("Box_", "RightPoint"))
						{
							normal = Vector;
							Point v = Vector * ((WidthSize - dSize) * 0.5);
							pos = BasePoint - v;
						}
						else
						{
							normal = -Vector;
							Point v = Vector * ((WidthSize - dSize) * 0.5);
							pos = BasePoint + v;
						}

						Box box = GetConnectableBox();
						box.Center = pos;
						box.Width = dSize;
						if (container != null)
						{
							container.CanBoxParameterChange(ID, false, normal, ref box);
						}
						BasePoint = box.Center;
						NoCheckWidthSize = box.Width;
					}
				}
			}
			else if (arg.Name == string.Concat("Box_", "CenterPointOfLower") || arg.Name == string.Concat("Box_", "CenterPointOfUpper"))
			{
				container = GetContainer();

				if (arg.basePointIsCenter == true)
				{
					// For depth measured from the center, the box is re-centered half the doubled
					// depth from Median against Normal, and the container is called with true and
					// Normal.
					double dSize = System.Math.Abs(size) * 2;
					if (dSize < 1)
					{
						dSize = 1;
					}

					Box box = GetConnectableBox();
					Point normal = Normal * (dSize * 0.5);
					Point pos = box.Median - normal;
					box.Center = pos;
					box.Depth = dSize;
					if (container != null)
					{
						Point n = Normal;
						container.CanBoxParameterChange(ID, true, n, ref box);
					}
					BasePoint = box.Center;
					NoCheckDepthSize = box.Depth;
				}
				else
				{
					double dSize = size;
					if (dSize < 1)
					{
						dSize = 1;
					}

					Box box = GetConnectableBox();
					Point normal = Normal;
					// From the upper face the center stays put. From the lower face it moves along
					// Normal by DepthSize minus the new size, and the container is checked against
					// -Normal; for 400 and 300 that move is 100.
					if (arg.Name == string.Concat("Box_", "CenterPointOfLower"))
					{
						normal = -Normal;
						Point pos = Normal * (DepthSize - dSize);
						box.Center += pos;
					}
					box.Depth = dSize;
					if (container != null)
					{
						container.CanBoxParameterChange(ID, false, normal, ref box);
					}
					BasePoint = box.Center;
					NoCheckDepthSize = box.Depth;
				}

				// 接続ダクト連動
				if (chainedItem != null)
				{
					UpdateChainedItem(chainedItem);
				}
			}
			else if (arg.Name == string.Concat("ConnectingDuctPoint") && IsConnectingDuct())
			{
				container = GetContainer();

				double pointBVal = 0;
				double widthVal = 0, heightVal = 0;

				GetFlangeSize(chainedItem, ref pointBVal, ref heightVal, ref widthVal);

				// A flange value of 0 is replaced with 25, so the dragged size can't go below
				// twice the flange value, which is 50 by default.
				if (pointBVal == 0)
				{
					pointBVal = 25;
				}

				Point vector2 = Vector;
				if (chainedItem != null)
				{
					vector2 = -chainedItem.Vector;
				}

				double checkSize = System.Math.Max(size, pointBVal * 2);
				Box box = GetConnectableBox();
				// The new width is WidthSize2 plus the checked size, and the center moves along
				// vector2 by half the width change. For WidthSize 500, WidthSize2 300 and size
				// 100, the width is 400 and the center moves 50.
				double morp = WidthSize2 + checkSize;
				Point morv = vector2 * ((WidthSize - morp) * 0.5);
				Point morpm = BasePoint + morv;
				box.Center = morpm;
				box.Width = WidthSize2 + checkSize;

				if (container != null)
				{
					Point n = -vector2;
					container.CanBoxParameterChange(ID, false, n, ref box);
				}
				BasePoint = box.Center;
				NoCheckWidthSize = box.Width;
			}

			// container is set only when a known name matched, and then this entity's points are
			// rebound with BindLength; unknown names change nothing.
			if (container != null)
			{
				var targetEntities = new DbEntities();
				targetEntities.Add(this);
				container.ReplacePointContainer(targetEntities, ContainerNode.WorkFlag.BindLength, true);
			}
			GC.KeepAlive(this);
		}

		#endregion
	}
}
