/*
 * Works out placement height, validates panel input, builds sprinkler coverage geometry, draws
 * rubber-band preview items, and handles context-panel events for the spot parts command. Context
 * handlers copy values from context controls into the matching panels or into createArg, then
 * usually call OnPanelChanged. Rotation handlers may replace the chosen rotation with one derived
 * from the connected entity, then persist it through SaveRotateMatrix. Rubber methods add
 * primitives to the shared rubberItem collection. The rectangle and circle they build are also
 * kept in fields, so a later call can still reach them.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Line = ValleLia.Primitives.Line;
using Circle = ValleLia.Primitives.Circle;


namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 機器コマンドクラス。
	/// </summary>
	public partial class SpotPartsCreate : Command
	{
		#region function

		#region Height Rooms 

		/// <summary>部屋の天井高を取得する</summary>
		private void SetRoomsCeilingHeight(
			SelectedPoint	selPoint,
			ref Point		spotPoint)
		{
			// Receives the ceiling flag's height through the ref argument of IsCeiling in the
			// design-symbol branch. The tooltip room name is cleared first, so a name from an
			// earlier pass never survives when no room is found.
			double height = 0;
			this.toolTipRoomName = "";

			if (selPoint != null) {
				if (selPoint.Viewport != null) {
					Point pdef = Point.ZVector;
					// Heights are only adjusted when the viewport looks along Z, i.e. a plan view;
					// other views leave spotPoint unchanged.
					if (selPoint.Viewport.Normal.IsParallel(pdef)) {
						if (this.heightPanel != null &&
							this.heightPanel.IsAutoHeight == false) {

							this.createArg.FloorName = this.heightPanel.FloorName;
							// In connect mode with a first chained item present, Z is not
							// overridden here, so the connected item's height stands.
							if (this.createArg.IsConnectMode == false ||
								this.selectedChainedItems == null ||
								this.selectedChainedItems.Length <= 0 ||
								this.selectedChainedItems[0] == null) {

								if (this.heightPanel.IsRoomHeight) {
									// Manual room height: Z becomes base height minus floor height
									// plus the room offset. For example, 3000 - 500 + 200 gives
									// 2700, before FindRooms may refine it and fill in the floor
									// and room names.
									spotPoint.Z = this.heightPanel.BaseHeight - this.heightPanel.FloorHeight;
									double z = spotPoint.Z;

									spotPoint.Z = this.heightPanel.RoomOffsetHeight + z;

									this.FindRooms(
										selPoint.Viewport,
										this.heightPanel.IsCeiling,
										this.heightPanel.RoomOffsetHeight,
										ref this.createArg.FloorName,
										ref this.toolTipRoomName,
										ref spotPoint);
								}
							}
						} else {
							// Reached when heightPanel is null or auto height is on; only
							// design-symbol mode sets a height in that case.
							if (this.IsDesignSymbolMode()) {
								SpotPartsCreateDesignSymbolHeightPanel panel = this.designSymbolHeightPanel;
								if (panel != null) {
									this.createArg.FloorName = panel.BaseFloorName;

									double height2 = designSymbolHeightPanel.PartsHeight;
									spotPoint.Z = height2;
									// The parts height is converted through the floor height
									// setting for the panel's base floor; the raw value assigned
									// just above is overwritten.
									spotPoint.Z = this.FloorHeightSetting.GetHeight(
										panel.BaseFloorName,
										height2);

									string defval = createArg.SpotInfo.PanelDefaultHeight;
									// The spot's default height text decides whether FindRooms
									// measures from the ceiling, and it also supplies the offset
									// through height.
									bool isCeiling = this.Database.PlanHeightSettings.IsCeiling(defval, ref height);

									this.FindRooms(
										selPoint.Viewport,
										isCeiling,
										height,
										ref this.createArg.FloorName,
										ref this.toolTipRoomName,
										ref spotPoint);
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Check Alignment

		/// <summary>スプリンクラー配置時のピッチは 100 以上か判定する</summary>
		private bool CheckAlignmentPanelSprinklerPitchValue()
		{
			// Passes when the panel is not the sprinkler one or is null. Otherwise it fails as
			// soon as either pitch is below MaxCount, checking width before height.
			if (this.IsSprinklerAlignmentPanel) {
				SpotPartsAlignmentPanel panel = this.alignmentPanel;
				if (panel != null) {
					if (panel.SprinklerPitchW < SpotPartsCreate.MaxCount) {
						GC.KeepAlive(this);
						return false;
					} else if (panel.SprinklerPitchH < SpotPartsCreate.MaxCount) {
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>水がかかる半径</summary>
		private bool CheckAlignmentPanelSprayWaterCircleRadiusValue()
		{
			if (this.IsSprinklerAlignmentPanel) {
				SpotPartsAlignmentPanel panel = this.alignmentPanel;
				if (panel != null) {
					// Only a negative radius fails, so zero passes. In the geometry methods below,
					// a zero radius makes the pitch/radius ratio infinite, or NaN when the pitch
					// is also zero, and both comparisons with 1 are then false.
					if (panel.SprayWaterCircleRadius < 0) {
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		#endregion

		#region Check SpeakerRange

		/// <summary>拡声器範囲コマンドの半径は正数か判定する</summary>
		private bool IsValidForSpeakerRangeCircleRadius()
		{
			bool isValid = true;
			if (this.speakerRangePanel != null) {
				// Zero passes; a missing panel counts as valid.
				if (this.speakerRangePanel.Radius < 0) {
					isValid = false;
				}
			}
			GC.KeepAlive(this);
			return isValid;
		}

		#endregion

		#region Check SimulationDiffuser

		/// <summary>シミュレーション吹出口コマンドの風量と開口率は数字か判定する</summary>
		private bool CheckSimulationDiffuserPanelValue()
		{
			if (this.simulationDiffuserPanel != null) {
				// Air volume is only checked when the panel is in air-volume mode.
				if (this.simulationDiffuserPanel.IsAirVolume) {
					if (this.simulationDiffuserPanel.AirVolume < 0) {
						GC.KeepAlive(this);
						return false;
					}
				}
				// The aperture ratio is text and is converted here. A negative result fails.
				double v = StringConvert.ToDouble(this.simulationDiffuserPanel.ApertureRatio);
				if (v < 0) {
					GC.KeepAlive(this);
					return false;
				}
				// A zero result is accepted only for empty text or exactly "0". Any other text
				// that converts to zero, such as "0.0", fails.
				if (v == 0) {
					if (string.IsNullOrEmpty(this.simulationDiffuserPanel.ApertureRatio) == false &&
						this.simulationDiffuserPanel.ApertureRatio != "0") {
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			return true;
		}

		#endregion

		#region AddRubber
		/// <summary>
		/// Returns an empty array for non-sprinkler panels; otherwise always 12 points in three
		/// groups of four. Each group runs +X+Y, -X+Y, -X-Y, +X-Y around basePoint. A group
		/// collapses to four copies of basePoint when the spray circle cannot reach that boundary,
		/// so positions stay fixed.
		/// </summary>
		private PointArray GetSprinklerAlignmentPoints(
			Point	basePoint)
		{
			PointArray points = new PointArray();

			if (this.IsSprinklerAlignmentPanel == false) {
				return points;
			}

			double rW = this.alignmentPanel.SprinklerPitchW * 0.5;
			double rH = this.alignmentPanel.SprinklerPitchH * 0.5;
			// The ratio of half-pitch to spray radius decides whether the circle crosses the lines
			// x = ±rW; below 1 it does.
			double rPW0 = rW / this.alignmentPanel.SprayWaterCircleRadius;
			double rPH0 = rH / this.alignmentPanel.SprayWaterCircleRadius;
			bool flagW = false, flagH = false;
			double oH = 0, oW = 0;

			if (rPW0 < 1) {
				double a = System.Math.Acos(rPW0);
				// oH = R·sin(acos(rW/R)) = √(R² − rW²), the Y at which the circle meets x = ±rW.
				// With pitch 6000 and R 5000: rW = 3000, ratio 0.6, oH = 4000.
				oH = System.Math.Sin(a) * this.alignmentPanel.SprayWaterCircleRadius;
				flagW = true;
			}

			if (flagW) {
				points.Add(basePoint + (Point.XVector * rW) + (Point.YVector * oH));
				points.Add(basePoint - (Point.XVector * rW) + (Point.YVector * oH));
				points.Add(basePoint - (Point.XVector * rW) - (Point.YVector * oH));
				points.Add(basePoint + (Point.XVector * rW) - (Point.YVector * oH));
			} else {
				points.Add(basePoint);
				points.Add(basePoint);
				points.Add(basePoint);
				points.Add(basePoint);
			}

			if (rPH0 < 1) {
				double a = System.Math.Asin(rPH0);
				// oW = R·cos(asin(rH/R)) = √(R² − rH²), the X at which the circle meets y = ±rH.
				oW = System.Math.Cos(a) * this.alignmentPanel.SprayWaterCircleRadius;
				flagH = true;
			}

			if (flagH) {
				points.Add(basePoint + (Point.XVector * oW) + (Point.YVector * rH));
				points.Add(basePoint - (Point.XVector * oW) + (Point.YVector * rH));
				points.Add(basePoint - (Point.XVector * oW) - (Point.YVector * rH));
				points.Add(basePoint + (Point.XVector * oW) - (Point.YVector * rH));
			} else {
				points.Add(basePoint);
				points.Add(basePoint);
				points.Add(basePoint);
				points.Add(basePoint);
			}

			if (flagW && flagH) {
				// Corner group: combines both crossing offsets and is only real when both
				// crossings exist.
				points.Add(basePoint + (Point.XVector * oW) + (Point.YVector * oH));
				points.Add(basePoint - (Point.XVector * oW) + (Point.YVector * oH));
				points.Add(basePoint - (Point.XVector * oW) - (Point.YVector * oH));
				points.Add(basePoint + (Point.XVector * oW) - (Point.YVector * oH));
			} else {
				points.Add(basePoint);
				points.Add(basePoint);
				points.Add(basePoint);
				points.Add(basePoint);
			}

			GC.KeepAlive(this);
			return points;
		}

		/// <summary>
		/// Builds a rectangle in the XY plane centred on basePoint, using the same crossing offsets
		/// as GetSprinklerAlignmentPoints. Example: pitch W 6000, pitch H 8000, R 5000 gives oH
		/// 4000, so Height = (8000 − 4000)·2 = 8000. It also gives oW 3000, so Width = (6000 −
		/// 3000)·2 = 6000.
		/// </summary>
		private Rectangle GetSprinklerInsideAreaRectangle(
			Point	basePoint)
		{
			double rW = this.alignmentPanel.SprinklerPitchW * 0.5;
			double rH = this.alignmentPanel.SprinklerPitchH * 0.5;
			double rPW0 = rW / this.alignmentPanel.SprayWaterCircleRadius;
			double rPH0 = rH / this.alignmentPanel.SprayWaterCircleRadius;
			Rectangle rect = new Rectangle();
			rect.Center = basePoint;
			rect.Normal = Point.ZVector;
			rect.Vector = Point.XVector;

			if (rPW0 < 1) {
				double a = System.Math.Acos(rPW0);
				double oH = System.Math.Sin(a) * this.alignmentPanel.SprayWaterCircleRadius;
				rect.Height = (this.alignmentPanel.SprinklerPitchH - oH) * 2;
			} else {
				// With no crossing, the side falls back to the circle's diameter.
				rect.Height = this.alignmentPanel.SprayWaterCircleRadius * 2;
			}

			if (rPH0 < 1) {
				double a = System.Math.Asin(rPH0);
				double oW = System.Math.Cos(a) * this.alignmentPanel.SprayWaterCircleRadius;
				rect.Width = (this.alignmentPanel.SprinklerPitchW - oW) * 2;
			} else {
				rect.Width = this.alignmentPanel.SprayWaterCircleRadius * 2;
			}

			GC.KeepAlive(this);
			return rect;
		}

		/// <summary>
		/// Returns bit flags: 0 for no crossing, 1 when the circle meets x = ±rW, 2 when it meets y
		/// = ±rH, 3 for both. It returns 7 when both meet and oW &gt; rW and oH &gt; rH, which
		/// holds exactly when rW² + rH² &lt; R², i.e. the pitch corner lies inside the circle.
		/// Pitches 6000/6000 with R 5000 give oW = oH = 4000 &gt; 3000, so 7.
		/// </summary>
		private int CheckSprinklerPitchOverwise()
		{
			int type = 0;

			double rW = this.alignmentPanel.SprinklerPitchW * 0.5;
			double rH = this.alignmentPanel.SprinklerPitchH * 0.5;
			double rPW0 = rW / this.alignmentPanel.SprayWaterCircleRadius;
			double rPH0 = rH / this.alignmentPanel.SprayWaterCircleRadius;
			double oW = 0, oH = 0;

			if (rPW0 < 1) {
				double a = System.Math.Acos(rPW0);
				oH = System.Math.Sin(a) * this.alignmentPanel.SprayWaterCircleRadius;
				type = 1;
			}

			if (rPH0 < 1) {
				double a = System.Math.Asin(rPH0);
				oW = System.Math.Cos(a) * this.alignmentPanel.SprayWaterCircleRadius;
				type |= 2;
			}

			if (type == 3 && oW > rW && oH > rH) {
				type = 7;
			}

			GC.KeepAlive(this);
			return type;
		}

		#region AddRubber

		/// <summary>
		/// Adds a cross mark at p1 to the preview, using the same pen values as the other rubber
		/// items.
		/// </summary>
		private void AddRubberPoint(Point p1)
		{
			ValleLia.Primitives.Point p = new ValleLia.Primitives.Point();
			p.PenColor = 7;
			p.PenPattern = 1;
			p.PenWidth = 1;
			p.Type = PointMark.Type.Cross;
			p.Location = p1;

			this.rubberItem.Add(p);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same as AddRubberLineSolid except for pen pattern 2.
		/// </summary>
		private void AddRubberLine(Point p1, Point p2)
		{
			Line lin = new Line();
			lin.PenColor = 7;
			lin.PenPattern = 2;
			lin.PenWidth = 1;
			lin.Shape.S = p1;
			lin.Shape.E = p2;

			this.rubberItem.Add(lin);

			GC.KeepAlive(this);
		}

		private void AddRubberLineSolid(Point p1, Point p2)
		{
			Line lin = new Line();
			lin.PenColor = 7;
			lin.PenPattern = 1;
			lin.PenWidth = 1;
			lin.Shape.S = p1;
			lin.Shape.E = p2;

			this.rubberItem.Add(lin);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reads cmdSelectedPoint, so that must be set first; the SelectedPoint overload does so.
		/// Width and height are the absolute X and Y differences after projecting both corners into
		/// that point's plane. The centre is the midpoint of the unprojected points.
		/// </summary>
		private void AddRubberRectangle(Point p1, Point p2)
		{
			Matrix view = Matrix.ToPlane(this.cmdSelectedPoint.Normal, this.cmdSelectedPoint.Vector);
			Point rubberStart = p1 * view;
			Point rubberEnd = p2 * view;
			Point pt;

			pt = p2 * view;
			rubberEnd.Z = pt.Z;
			pt = p2 * view;
			rubberStart.Z = pt.Z;

			double dx, dy;

			dx = System.Math.Abs(rubberStart.X - rubberEnd.X);
			dy = System.Math.Abs(rubberStart.Y - rubberEnd.Y);

			ValleLia.Primitives.Rectangle r = new ValleLia.Primitives.Rectangle();
			r.PenColor = 7;
			r.PenPattern = 2;
			r.PenWidth = 1;
			r.Shape.Normal = this.cmdSelectedPoint.Normal;
			r.Shape.Vector = this.cmdSelectedPoint.Vector;
			r.Shape.Width = dx;
			r.Shape.Height = dy;

			Point center = (p1 + p2) * 0.5;
			r.Shape.Center = center;

			if (this.spotType == SpotPartsAlignmentPanel.SpotTypes.WaterSeal) {
				r.Paint = PaintFlags.Color;
			}

			this.rubberItem.Add(r);

			// Kept so AddRubberCircle can change this rectangle's paint later.
			this.rubberRectangle = r;

			this.SetRedrawRubber();
		}

		private void AddRubberRectangle(
			SelectedPoint selPoint1,
			SelectedPoint selPoint2)
		{
			// A fresh SelectedPoint defines the preview plane: the first pick in connect mode,
			// otherwise the second.
			SelectedPoint selectedPoint = new SelectedPoint();
			this.cmdSelectedPoint = selectedPoint;

			if (this.createArg.IsConnectMode) {
				selectedPoint.Copy(selPoint1);
			} else {
				selectedPoint.Copy(selPoint2);
			}

			Point startPoint = selPoint1.Point;
			Point endPoint = selPoint2.Point;

			SpotPartsCreateArg arg = this.createArg;
			if (arg.IsConnectMode) {
				// IsSpot is cleared before both points are resolved through GetSelectedPoint.
				arg.IsSpot = false;
				startPoint = this.GetSelectedPoint(selPoint1);
				endPoint = this.GetSelectedPoint(selPoint2);
			}

			// When CalcSpotPoint adjusts the end point, the start takes its Z so both corners sit
			// at one height.
			if (this.CalcSpotPoint(selPoint2, ref endPoint)) {
				startPoint.Z = endPoint.Z;
			}

			this.AddRubberRectangle(startPoint, endPoint);
		}

		private void AddRubberCircle(
			SelectedPoint selPoint1)
		{
			// Draws nothing unless the created entity is a Valve. Radius is the valve's spray
			// radius, and the centre is its base point transformed into selPoint1's plane.
			Valve valve = this.fEntity as Valve;
			if (valve != null) {
				Matrix view = Matrix.ToPlane(selPoint1.Normal, selPoint1.Vector);
				Point center = valve.BasePoint * view;

				Circle del = new Circle();
				del.PenColor = 7;
				del.PenPattern = 1;
				del.PenWidth = 1;
				del.Shape.Normal = this.cmdSelectedPoint.Normal;
				del.Shape.Vector = this.cmdSelectedPoint.Vector;
				del.Shape.Radius = valve.SprayWaterCircleRadius;
				del.Shape.Center = center;

				if (this.spotType == SpotPartsAlignmentPanel.SpotTypes.WaterSeal) {
					// Fills the rectangle stored by AddRubberRectangle, so in water-seal mode that
					// method must have run first.
					this.rubberRectangle.Paint = PaintFlags.Color;
				}

				this.rubberItem.Add(del);

				this.rubberCircle = del;

				this.SetRedrawRubber();
			}
		}

		private void AddRubberPolygonForSelectPoint(
			SelectedPoint	lastPoint,
			int				polygonCnt)
		{
			if (lastPoint != null) {
				// Called before the points are gathered, with the cursor point as both arguments.
				this.CreateEntityBase(lastPoint, lastPoint);

				PointArray polygonPoints = new PointArray();
				if (0 < this.cmdSelectPoint.Count) {
					// Takes picked points in order, stopping at polygonCnt or at the last picked
					// point. Example: polygonCnt 4 with 2 picks gives p0, p1, then the cursor
					// below; with 4 picks the cursor is not added.
					for (int i = 0; i < polygonCnt; i++) {
						Point p = this.cmdSelectPoint[i].Point;
						polygonPoints.Add(p);

						if (i + 1 >= this.cmdSelectPoint.Count) {
							break;
						}
					}
				}

				// カーソル位置を表示
				if (this.cmdSelectPoint.Count < polygonCnt) {
					polygonPoints.Add(lastPoint.Point);
				}

				this.AddRubberPolygon(polygonPoints);
			}
		}

		private void AddRubberPolygonForSelectEntity()
		{
			this.AddRubberPolygon(this.multiPoints.CreateMultiPoints(this.tempViewport, 0));
			GC.KeepAlive(this);
		}

		private void AddRubberPolygon(PointArray polygonPoints)
		{
			// Clearing rubberItem makes the polygon the only preview item. The single
			// rubberPolygon object is reused, with its points replaced each call.
			this.rubberItem.Clear();

			this.rubberPolygon.Points.Clear();
			this.rubberPolygon.Points.Add(polygonPoints);

			this.rubberItem.Add(this.rubberPolygon);

			GC.KeepAlive(this);
		}

		#endregion

		#endregion

		#region Context Panel

		private void ContextRotateClick(object sender, EventArgs e)
		{
			// Copies rotation, X reverse and scale from the context control. For machine-category
			// parts the scale is also stored under a fixed parameter key.
			this.createArg.RotateMatrix = this.contextControlRotate.PlaneMatrix;

			this.createArg.IsXReverse = this.contextControlRotate.IsXReverse;
			this.createArg.IsScale = this.contextControlRotate.IsScale;
			SpotPartsCreateArg arg = this.createArg;
			arg.Scale = this.contextControlRotate.Scale;
			if (arg.PartsItem.IsMachineCategory) {
				double v = this.createArg.Scale;
				string parameterKey = "Cmd.Parts.SpotPartsCreate.PartsScale";
				Parameters.set_Double(parameterKey, v);
			}

			this.OnPanelChanged(this, null);

			// For connect placement of a non-Symbol entity outside design-symbol mode, the
			// control's rotation is replaced. The new rotation is the entity's plane composed with
			// the inverse default and view matrices. The normal is negated for a left-reversed
			// hopper, and both normal and vector are negated when reverseAirVolume is set.
			if (this.fEntity is Symbol == false &&
				this.createArg.IsSpotConnect &&
				this.IsDesignSymbolMode() == false) {
				if ((this.fEntity.IsBumpHopper() || this.fEntity.IsCubeCylinderBumpHopper()) &&
					this.createArg.IsReverseLeftSide) {
					arg = this.createArg;
					Matrix viewInverse = arg.ViewMatrix.Inverse();

					Matrix defaultInverse = this.createArg.DefaultMatrix.Inverse();
					Point vector = this.fEntity.Vector;
					Matrix rotateMatrix = Matrix.FromPlane(-this.fEntity.Normal, vector) * defaultInverse * viewInverse;

					this.createArg.RotateMatrix = rotateMatrix;
				} else if (this.reverseAirVolume) {
					Matrix viewInverse = this.createArg.ViewMatrix.Inverse();

					Matrix defaultInverse = this.createArg.DefaultMatrix.Inverse();
					Point vector = -this.fEntity.Vector;
					Matrix rotateMatrix = Matrix.FromPlane(-this.fEntity.Normal, vector) * defaultInverse * viewInverse;

					this.createArg.RotateMatrix = rotateMatrix;
				} else {
					Matrix viewInverse = this.createArg.ViewMatrix.Inverse();

					Matrix defaultInverse = this.createArg.DefaultMatrix.Inverse();
					Point vector = this.fEntity.Vector;
					Matrix rotateMatrix = Matrix.FromPlane(this.fEntity.Normal, vector) * defaultInverse * viewInverse;

					this.createArg.RotateMatrix = rotateMatrix;
				}
			}

			this.SaveRotateMatrix(this.createArg);
		}

		private void ContextRotateResetClick(object sender, EventArgs e)
		{
			// Resets rotation to identity while keeping the control's reverse and scale values. It
			// saves before ResetContextRotateSetMatrix refreshes the control from the saved state.
			Matrix matrix = Matrix.Identity;

			this.createArg.RotateMatrix = matrix;

			this.createArg.IsXReverse = this.contextControlRotate.IsXReverse;
			this.createArg.IsScale = this.contextControlRotate.IsScale;
			SpotPartsCreateArg arg = this.createArg;
			arg.Scale = this.contextControlRotate.Scale;
			if (arg.PartsItem.IsMachineCategory) {
				double v = this.createArg.Scale;
				string parameterKey = "Cmd.Parts.SpotPartsCreate.PartsScale";
				Parameters.set_Double(parameterKey, v);
			}

			this.OnPanelChanged(this, null);

			this.SaveRotateMatrix(this.createArg);

			this.ResetContextRotateSetMatrix();
		}

		private void ContextRotateByLineClick(object sender, EventArgs e)
		{
			base.StartSpuitLine("Command.SpotPartsCreate.SpuitLine");
		}

		private void ContextHeightChanged(object sender, EventArgs e)
		{
			// Mirrors every height field from the context control into heightPanel, where
			// SetRoomsCeilingHeight reads them.
			this.heightPanel.FloorHeight = this.contextControlHeight.FloorHeight;
			this.heightPanel.FloorName = this.contextControlHeight.FloorName;
			this.heightPanel.IsAutoHeight = this.contextControlHeight.IsAutoHeight;
			this.heightPanel.AlignmentHeight = this.contextControlHeight.AlignmentHeight;
			this.heightPanel.IsRoomHeight = this.contextControlHeight.IsRoomHeight;
			this.heightPanel.IsCeiling = this.contextControlHeight.IsCeiling;
			this.heightPanel.RoomOffsetHeight = this.contextControlHeight.RoomOffsetHeight;
			this.heightPanel.IsUpstreamSide = this.contextControlHeight.IsUpstreamSide;

			GC.KeepAlive(this);
		}

		private void ContextReplacementTextChanged(object sender, EventArgs e)
		{
			base.RepeatTemp();
		}

		private void ContextPartsCodeChanged(object sender, EventArgs e)
		{
			// Copies parts-code settings only when the panel exists; the preview is refreshed
			// through OnPanelChanged.
			if (this.partsCodePanel != null) {
				this.partsCodePanel.IsCreatePartsCode = this.contextPartsCode.IsCreatePartsCode;
				this.partsCodePanel.PartsCode = this.contextPartsCode.PartsCode;
				this.partsCodePanel.PartsSubCode = this.contextPartsCode.PartsSubCode;
				this.OnPanelChanged(this, null);
			}
		}

		private void ContextSimulationDiffuserChanged(object sender, EventArgs e)
		{
			if (this.simulationDiffuserPanel != null) {
				this.simulationDiffuserPanel.IsAirVolume = this.contextSimulationDiffuser.IsAirVolume;
				this.simulationDiffuserPanel.AirVolume = this.contextSimulationDiffuser.AirVolume;
				this.simulationDiffuserPanel.ApertureRatio = this.contextSimulationDiffuser.ApertureRatio;

				this.OnPanelChanged(this, null);
			}
		}

		private void ContextPasteConnectChanged(object sender, EventArgs e)
		{
			if (this.partsConnectPanel != null) {
				this.partsConnectPanel.IsConnect = this.contextPartsConnectPanel.IsConnect;

				this.OnPanelChanged(this, null);
			}
		}

		private void ContextSingleDoubleChanged(object sender, EventArgs e)
		{
			if (this.singleDoublePanel != null) {
				// Replacement text is enabled only in single mode. The base-point buttons follow
				// IsAlignmentItemsEnable and are located by name in the parent context panel.
				this.singleDoublePanel.IsDouble = this.contextSingleDouble.IsDouble;
				this.singleDoublePanel.IsTopPlaneViewportOnly = this.contextSingleDouble.IsTopPlaneViewportOnly;

				if (this.contextControlReplacementText != null) {
					this.contextControlReplacementText.Enabled = this.contextSingleDouble.IsSingle;
				}

				ContextPanel panel = this.contextSingleDouble.Parent as ContextPanel;
				if (panel != null) {
					bool enable = this.IsAlignmentItemsEnable();
					this.SetContextPanelControlEnabled(panel, "basePointChangedButton", enable);
					this.SetContextPanelControlEnabled(panel, "basePointResetButton", enable);
				}
			}
		}

		private void SetContextPanelControlEnabled(
			ContextPanel	contextPanel,
			string			key,
			bool			enabled)
		{
			// Find with false searches direct children only. The first match is used, and an
			// unknown key changes nothing.
			Control[] result = contextPanel.Controls.Find(key, false);
			if (result.Length > 0) {
				Control child = result[0];
				if (child != null) {
					child.Enabled = enabled;
				}
			}

			GC.KeepAlive(this);
		}

		private void ClickContextMenuItemCancel(object sender, EventArgs e)
		{
			// Drops the tracker and returns selection to point picking.
			base.ClearTracker();

			this.SelectItem = this.cmdSelectPoint;
		}

		private void ResetContextRotateSetMatrix()
		{
			// xAxis is taken from the viewport's YVector, f from its Vector and zAxis from its
			// normal.
			Point e,
				f = this.cmdSelectedPoint.Viewport.Vector,
				xAxis = this.cmdSelectedPoint.Viewport.YVector,
				zAxis = this.cmdSelectedPoint.Viewport.Normal;

			// The tree dialog name chooses the SetMatrix overload. The two symbol-tree names use
			// the "AngleSymbol" sub key, and the single-line ones also pass the default matrix and
			// X reverse.
			if (this.Arg.SelectTreeDialogName == "汎用記号[部材]") {
				this.contextControlRotate.ParameterSubKey = "AngleSymbol";
				this.contextControlRotate.SetMatrix(f, zAxis, this.createArg.RotateMatrix);

			} else if (this.Arg.SelectTreeDialogName == "単線記号[部材]" ||
					   this.Arg.SelectTreeDialogName == "電気単線記号[部材]") {
				this.contextControlRotate.ParameterSubKey = "AngleSymbol";
				SpotPartsCreateArg arg = this.createArg;
				this.contextControlRotate.SetMatrix(f, zAxis, arg.DefaultMatrix, arg.RotateMatrix, arg.IsXReverse);

			} else {
				if (this.createArg.PartsItem.IsMachineCategory) {
					SpotPartsCreateArg arg = this.createArg;
					this.contextControlRotate.SetMatrix(f, zAxis, arg.RotateMatrix, arg.IsXReverse, arg.IsScale, arg.Scale);

				} else {
					bool flagX = false;
					bool flagY = false;
					bool flagZ = false;

					// 接続コマンドの場合
					if (this.createArg.IsSpotConnect) {
						// Same connect-mode rotation as ContextRotateClick, recomputed so the
						// control shows it.
						if ((this.fEntity.IsBumpHopper() || this.fEntity.IsCubeCylinderBumpHopper()) &&
							this.createArg.IsReverseLeftSide) {
							SpotPartsCreateArg arg = this.createArg;
							Matrix viewInverse = arg.ViewMatrix.Inverse();

							Matrix defaultInverse = this.createArg.DefaultMatrix.Inverse();
							Point vector = this.fEntity.Vector;
							Matrix rotateMatrix = Matrix.FromPlane(-this.fEntity.Normal, vector) * defaultInverse * viewInverse;

							this.createArg.RotateMatrix = rotateMatrix;
						} else if (this.reverseAirVolume) {
							Matrix viewInverse = this.createArg.ViewMatrix.Inverse();

							Matrix defaultInverse = this.createArg.DefaultMatrix.Inverse();
							Point vector = -this.fEntity.Vector;
							Matrix rotateMatrix = Matrix.FromPlane(-this.fEntity.Normal, vector) * defaultInverse * viewInverse;

							this.createArg.RotateMatrix = rotateMatrix;
						} else {
							Matrix viewInverse = this.createArg.ViewMatrix.Inverse();

							Matrix defaultInverse = this.createArg.DefaultMatrix.Inverse();
							Point vector = this.fEntity.Vector;
							Matrix rotateMatrix = Matrix.FromPlane(this.fEntity.Normal, vector) * defaultInverse * viewInverse;

							this.createArg.RotateMatrix = rotateMatrix;
						}

						// パイプ軸ベクトルに対して、上ベクトルが平行の場合
						if (Point.IsParallel(zAxis, this.createArg.RouteVector)) {
							// Z軸ミラー可能
							flagZ = true;
						} else {
							// 上ベクトルを、垂直平面に投影する
							Point dp = Plane.Project(Point.Empty, zAxis, this.createArg.RouteVector);
							// The projection is normalised before it is compared with the axes.
							e = dp.UnitVector();

							// 左側が、前方か調べる
							if (System.Math.Abs(Point.Valvavan(f, e)) > System.Math.Abs(Point.Valvavan(xAxis, e))) {

								// When e's Valvavan magnitude against f exceeds that against
								// xAxis, e becomes the new f and zAxis becomes xAxis × e.
								// Otherwise zAxis = e × f and f = e × zAxis, both normalised.
								f = e;
								zAxis = Point.Cross(xAxis, e);
								zAxis = zAxis.UnitVector();

								// Y軸ミラー可能
								flagY = true;
							} else {
								Point zVector = Point.Cross(e, f);
								zAxis = zVector.UnitVector();

								Point xVector = Point.Cross(e, zAxis);
								f = xVector.UnitVector();

								// X軸ミラー可能
								flagX = true;
							}
						}
					}

					// Mirror flags are passed in Y, X, Z order; outside connect mode all three
					// stay false.
					this.contextControlRotate.SetMatrix(f, zAxis, this.createArg.RotateMatrix, flagY, flagX, flagZ);
				}
			}

			GC.KeepAlive(this);
		}

		private void OnSprinklerDesignSpuitClicked(object sender, EventArgs e)
		{
			string key = "SpotPartsCreate.SprinklerDesign";

			// Pressing again while this key's pick is active cancels it, unchecks the button and
			// clears the stored ribbon index to -1. Otherwise it starts the pick and remembers the
			// current ribbon index.
			if (this.IsSpuiting() && key == this.GetSpuitKey()) {
				this.CancelSpuit();
				this.sprinklerDesignPanel.SpuitButtonChecked = false;
				this.startedRibbonSelectedIndex = -1;
			} else {
				this.StartSpuit(key, "参照する要素を選択します", "Dropper");
				this.sprinklerDesignPanel.SpuitButtonChecked = true;
				this.startedRibbonSelectedIndex = Application.MainForm.RibbonSelectedIndex;
			}

			GC.KeepAlive(this);
		}

		#endregion

		private void UpdateAnglePitch()
		{
			// Runs only after the alignment panel is set up and not while the base point is being
			// picked.
			if (this.finishAlignmentPanelSetting) {
				if (this.SelectItem != this.cmdSelectBasePoint) {

					bool select = false;
					// If point picking is active, it is detached while the parameter key changes
					// and reattached afterwards.
					if (this.SelectItem == this.cmdSelectPoint) {
						this.SelectItem = null;
						select = true;
					}

					string key = "Cmd.Parts.SpotPartsCreate";
					string param = "45";

					// Rectangle-type spots switch to the ".Rectangle" key with "X,Y" parameters.
					// All other types keep the base key with "45".
					switch (this.spotType) {
						case SpotPartsAlignmentPanel.SpotTypes.Rectangle:
						case SpotPartsAlignmentPanel.SpotTypes.WaterSeal:
						case SpotPartsAlignmentPanel.SpotTypes.SimulationSpeaker:
						case SpotPartsAlignmentPanel.SpotTypes.SprinklerDesign:
							key += ".Rectangle";
							param = "X,Y";
							break;
					}

					this.cmdSelectPoint.Panel.SetParameterKey(key, true, true, 10.0, 10.0, param);

					if (select) {
						this.SelectItem = this.cmdSelectPoint;
					}
				}
			}
		}

		#endregion
	}
}
