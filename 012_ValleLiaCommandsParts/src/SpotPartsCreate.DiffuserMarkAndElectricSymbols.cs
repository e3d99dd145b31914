/*
 * Creates the extra symbols and wire links that go with placing a spot part. It places diffuser
 * marks at angles around the placed point, runs the illumination calculation dialog, spreads out
 * electric design symbols that share one XY position, and joins the placed symbol into an electric
 * wire. All methods read command state held on the partial class: createArg, cmdSelectedPoint,
 * fEntity, the two panels and calcDialogBak. The offset routine collects electric symbols at
 * fEntity's XY and sorts them by Z and offset. It takes a direction from the base symbol's
 * bounding box and lays the symbols out along it, first in the current viewport and then in the
 * others. SpotElectricWire moves fEntity onto a wire's start, its end, or a point where the wire
 * is split in two.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCreate : Command
	{
		/// <summary>
		/// Creates one mark symbol for each used slot of a four-entry angle table chosen by
		/// createArg.AirDirection. Each mark is pushed out from info.Point along its own direction
		/// by createArg.Separation. Nothing happens when no diffuser mark parts item is configured.
		/// </summary>
		private void SetDiffuserMark(PartsAlignmentInfo info)
		{
			double[] angles;
			PartsItem diffuserMarkPartsItem;
			SpotPartsCreateArg arg = createArg;
			diffuserMarkPartsItem = arg.DiffuserMarkPartsItem;
			if (diffuserMarkPartsItem != null)
			{
				// A value of -1.0 marks an unused slot, which the loop skips. An air direction
				// that matches no branch leaves all four entries at 0.0, so four marks are created
				// at angle 0.
				angles = new double[4];
				DesignSymbolAirDirection airDirection = arg.AirDirection;
				if (airDirection == DesignSymbolAirDirection.WholeAim)
				{
					// WholeAim fills all four diagonals. The single and double directions below
					// fill one or two slots.
					angles[0] = 45.0;
					angles[1] = 135.0;
					angles[2] = 225.0;
					angles[3] = 315.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Top1Direction)
				{
					angles[0] = 90.0;
					angles[1] = -1.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Bottom1Direction)
				{
					angles[0] = 270.0;
					angles[1] = -1.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Left1Direction)
				{
					angles[0] = 180.0;
					angles[1] = -1.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Right1Direction)
				{
					angles[0] = 0.0;
					angles[1] = -1.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Top2Direction)
				{
					angles[0] = 45.0;
					angles[1] = 135.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Bottom2Direction)
				{
					angles[0] = 225.0;
					angles[1] = 315.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Left2Direction)
				{
					angles[0] = 135.0;
					angles[1] = 225.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				else if (airDirection == DesignSymbolAirDirection.Right2Direction)
				{
					angles[0] = 45.0;
					angles[1] = 315.0;
					angles[2] = -1.0;
					angles[3] = -1.0;
				}
				// Walks every slot in order. The length check makes this do-while behave like a
				// plain for loop.
				int index = 0;
				if (0 < angles.Length)
				{
					PartsAlignmentInfo markInfo;
					do
					{
						if (angles[index] != -1.0)
						{
							PartsFolder parentFolder = diffuserMarkPartsItem.ParentFolder;
							Symbol symbol = CreateEntity(parentFolder.DllName, parentFolder.ClassName) as Symbol;
							// Returning here stops the remaining angles, but marks created for
							// earlier slots stay as they are.
							if (symbol == null)
							{
								return;
							}
							symbol.EntityTypeName = diffuserMarkPartsItem.ParentFolder.EntityTypeName;
							symbol.SetPartsID(diffuserMarkPartsItem.PartsID, diffuserMarkPartsItem.SheetRevisionID);
							markInfo = new PartsAlignmentInfo();
							markInfo.Scale = info.Scale;
							markInfo.ReverseX = false;
							SelectedPoint selectedPoint = cmdSelectedPoint;
							Point normal = selectedPoint.Normal;
							// Maps the viewport vector through the part's rotation matrix, so the
							// angle to the unrotated vector equals the part's rotation as seen in
							// this viewport.
							Point rotatedViewVector = selectedPoint.Viewport.Vector * createArg.RotateMatrix;
							Point viewportVector = cmdSelectedPoint.Viewport.Vector;
							// The sign of the valvavan product with the perpendicular of the viewport
							// vector tells which side the rotation falls on. Angle() by itself
							// gives only the magnitude.
							double valvavan = Point.Valvavan(-viewportVector.Vertical(), rotatedViewVector);
							Point viewportVector2 = cmdSelectedPoint.Viewport.Vector;
							// The unsigned angle between the unrotated and rotated viewport
							// vectors; the sign check below sets its direction.
							double rotateAngle = rotatedViewVector.Angle(viewportVector2);
							// A near-zero valvavan counts as negative. A rotation that lands exactly on
							// the perpendicular therefore turns clockwise.
							if (valvavan < 0.0 || Calc.IsNearZero(valvavan))
							{
								rotateAngle *= -1.0;
							}
							// The mark direction starts from the picked vector. It is turned first
							// by the slot angle and then by the part rotation, both about the
							// picked normal. For example, Top1Direction (90) with a rotation of
							// -30 gives a net turn of 60.
							Point markVector = cmdSelectedPoint.Vector;
							markVector.RotateV(normal, angles[index]);
							markVector.RotateV(normal, rotateAngle);
							markInfo.Vector = markVector;
							SelectedPoint selectedPoint2 = cmdSelectedPoint;
							markInfo.Normal = selectedPoint2.Normal;
							// Divides the separation by the viewport's transform scale. For
							// example, a TransformScale of 0.5 doubles the separation in model
							// units.
							double scaleFactor = 1.0 / selectedPoint2.Viewport.TransformScale;
							// The X-reversal flip and the near-180 rotation flip each negate the
							// vector, so when both apply they cancel.
							if (info.ReverseX)
							{
								markInfo.Vector *= -1.0;
							}
							if (Calc.IsNearValue(rotateAngle, 180.0))
							{
								markInfo.Vector *= -1.0;
							}
							// For example, Separation 5 at TransformScale 0.5 places the mark 10
							// units from info.Point along the final vector.
							Point separation = markInfo.Vector * createArg.Separation * scaleFactor;
							markInfo.Point = info.Point + separation;
							// This flip happens after the position is fixed, so only the mark's
							// facing reverses, not where it sits.
							if (createArg.DrawMark > 1)
							{
								markInfo.Vector *= -1.0;
							}
							symbol.SymbolSize = createArg.MarkSize;
							symbol.PartsAlignmentInfo = markInfo;
							symbol.LayerID = GetLayerID();
							// Paint, pen and pattern come from the design panel only when one
							// exists; otherwise the symbol keeps its defaults.
							if (base.DesignPanel != null)
							{
								if (base.DesignPanel.VisiblePaint)
								{
									symbol.Paint = base.DesignPanel.Paint;
								}
								symbol.PenColor = base.DesignPanel.Color;
								symbol.PenWidth = createArg.LineThickness;
								symbol.PenPattern = base.DesignPanel.Pattern;
								symbol.SinglePenWidth = createArg.LineThickness;
								symbol.SinglePenPattern = base.DesignPanel.Pattern;
							}
							symbol.ShowViewportName = cmdSelectedPoint.Viewport.Name;
							symbol.ScaleModePaper = false;
						}
						index++;
					}
					while (index < angles.Length);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Opens the illumination calculation dialog with light distribution data for the current
		/// part and settings. If a previous dialog instance exists, its values are carried over
		/// into the new one.
		/// </summary>
		private void ShowCalcDialog()
		{
			IlluminationCalculationDialog illuminationCalculationDialog = new IlluminationCalculationDialog(GetLightDistributionData(createArg));
			illuminationCalculationDialog.LayoutID = base.CurrentLayoutID;
			// A dialog saved from an earlier run overrides the current layout ID with its own.
			IlluminationCalculationDialog previousDialog = calcDialogBak;
			if (previousDialog != null)
			{
				illuminationCalculationDialog.LayoutID = previousDialog.LayoutID;
			}
			illuminationCalculationDialog.RotateMat = createArg.RotateMatrix;
			illuminationCalculationDialog.AcquireParameters(base.Settings);
			IlluminationCalculationDialog backupDialog = calcDialogBak;
			// Restores flux, room size, rates and counts from the last dialog. On the first run
			// only the W/H counts are seeded, and they come from the alignment panel.
			if (backupDialog != null)
			{
				illuminationCalculationDialog.LightFlux = backupDialog.LightFlux;
				illuminationCalculationDialog.RoomSizeX = calcDialogBak.RoomSizeX;
				illuminationCalculationDialog.RoomSizeY = calcDialogBak.RoomSizeY;
				illuminationCalculationDialog.SpecificLightingRate = calcDialogBak.SpecificLightingRate;
				illuminationCalculationDialog.MaintenanceRate = calcDialogBak.MaintenanceRate;
				illuminationCalculationDialog.CountW = calcDialogBak.CountW;
				illuminationCalculationDialog.CountH = calcDialogBak.CountH;
				illuminationCalculationDialog.LightFlux = calcDialogBak.LightFlux;
				illuminationCalculationDialog.SpecificLightingRate = calcDialogBak.SpecificLightingRate;
				illuminationCalculationDialog.MaintenanceRate = calcDialogBak.MaintenanceRate;
			}
			else
			{
				illuminationCalculationDialog.CountW = alignmentPanel.CountW;
				illuminationCalculationDialog.CountH = alignmentPanel.CountH;
			}
			// Both panels are enabled before the modal dialog opens. They are disabled again below
			// only when range selection is chosen.
			SpotPartsCreatePanel spotPartsCreatePanel = panel;
			if (spotPartsCreatePanel != null)
			{
				spotPartsCreatePanel.Enabled = true;
			}
			SpotPartsAlignmentPanel spotPartsAlignmentPanel = alignmentPanel;
			if (spotPartsAlignmentPanel != null)
			{
				spotPartsAlignmentPanel.Enabled = true;
			}
			if (ModalDialog.Show(illuminationCalculationDialog) == System.Windows.Forms.DialogResult.OK)
			{
				illuminationCalculationDialog.UpdateParameters(base.Settings);
				// In range mode the panels are locked and the command switches to picking a room
				// range through cmdSelectRangePoint. Otherwise the dialog's counts are written
				// back to the alignment panel with a manual start.
				if (illuminationCalculationDialog.SelectRangeMode)
				{
					SpotPartsCreatePanel createPanel = panel;
					if (createPanel != null)
					{
						createPanel.Enabled = false;
					}
					SpotPartsAlignmentPanel alignPanel = alignmentPanel;
					if (alignPanel != null)
					{
						alignPanel.Enabled = false;
					}
					base.SelectItem = cmdSelectRangePoint;
					base.OperationMessage = "室の範囲を指定します。";
				}
				else
				{
					alignmentPanel.StartType = SpotPartsAlignmentPanel.StartTypes.Manual;
					alignmentPanel.CountW = illuminationCalculationDialog.CountW;
					alignmentPanel.CountH = illuminationCalculationDialog.CountH;
				}
			}
			// Saved even when the dialog is cancelled, so the next call restores whatever the user
			// entered.
			calcDialogBak = illuminationCalculationDialog;
		}

		/// <summary>
		/// Lays the symbols out in list order. The first drawn symbol gets a zero offset, and each
		/// later one is shifted by the running sum of the earlier symbols' move lengths along one
		/// shared direction. For example, with direction (1,0) and move lengths 3 and 4, the first
		/// three drawn symbols get offsets (0,0), (3,0) and (7,0). Symbols not drawn in the
		/// viewport are skipped and add nothing to the sum.
		/// </summary>
		private void SetOffsetToSameXYElectricDesignSymbols(List<FacilityEntity> elSymbols, FacilityEntity fBaseEnt, Viewport viewport, bool isPublicOffset)
		{
			Point baseMoveVector = SetOffsetToSameXYElectricDesignSymbols_GetMoveVectorByModel(fBaseEnt, viewport);
			// The direction comes from the base symbol's box-based move vector. If that is empty,
			// the direction of the base symbol's existing offset is used instead.
			Point direction = baseMoveVector.UnitVector();
			if (direction.IsEmpty())
			{
				Point baseOffset = fBaseEnt.GetSingleOffsetToModel(viewport);
				direction = baseOffset.UnitVector();
			}
			Point offset = Point.Empty;
			foreach (FacilityEntity elSymbol in elSymbols)
			{
				if (!elSymbol.IsDraw(viewport))
				{
					continue;
				}
				bool isSameOffset = false;
				// When writing a viewport's own offset, a symbol already at the target offset is
				// left unchanged. A public offset is always written.
				if (!isPublicOffset)
				{
					Point currentOffset = elSymbol.GetSingleOffsetToModel(viewport);
					isSameOffset = offset.IsNear(currentOffset);
				}
				if (!isSameOffset)
				{
					elSymbol.SetSingleOffsetFromModel(offset, viewport, isPublicOffset);
				}
				Point moveVector = SetOffsetToSameXYElectricDesignSymbols_GetMoveVectorByModel(elSymbol, viewport);
				Point step = direction * moveVector.Length();
				offset = offset + step;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Entry point for spreading out electric design symbols that share fEntity's XY position.
		/// The base symbol is the picked entity if it is drawn in the current viewport; otherwise
		/// it is the last sorted symbol still shown at fEntity's XY.
		/// </summary>
		private void SetOffsetToSameXYElectricDesignSymbols(SelectedPoint selectedPoint)
		{
			if (base.CurrentViewport != null)
			{
				FacilityEntity baseSymbol = selectedPoint.Entity as FacilityEntity;
				if (baseSymbol != null)
				{
					// Picking any entity other than an electric design symbol ends the method. A
					// picked symbol that is not drawn is cleared, so a base symbol is searched for
					// below.
					if (!baseSymbol.IsElectricDesignSymbol())
					{
						GC.KeepAlive(this);
						return;
					}
					if (!baseSymbol.IsDraw(base.CurrentViewport))
					{
						baseSymbol = null;
					}
				}
				// Collects every electric design symbol whose base point matches fEntity's base
				// point in XY.
				DbEntities dbEntities = FindEntities(SetOffsetToSameXYElectricDesignSymbols_SelectEnts);
				if (dbEntities != null && dbEntities.Count > 0)
				{
					// fEntity is added if the search missed it. If it is the only entry, there is
					// nothing to spread out.
					if (!dbEntities.Contains(fEntity.ID))
					{
						dbEntities.Add(fEntity);
					}
					if (dbEntities.Count == 1)
					{
						GC.KeepAlive(this);
						return;
					}
					List<FacilityEntity> list = new List<FacilityEntity>();
					foreach (DbEntity dbEntity in dbEntities)
					{
						list.Add((FacilityEntity)dbEntity);
					}
					// Sorting fixes the stacking order that the offset pass follows; see the Z
					// comparer.
					list.Sort((FacilityEntity fent1, FacilityEntity fent2) => SetOffsetToSameXYElectricDesignSymbols_CompareByZ(fent1, fent2));
					if (baseSymbol == null)
					{
						// Searches from the end of the sorted list for another symbol whose
						// displayed position (base plus offset) still coincides with fEntity in
						// XY. If none is found, nothing is moved.
						for (int i = list.Count - 1; i >= 0; i--)
						{
							FacilityEntity candidate = list[i];
							if (candidate.ID != fEntity.ID)
							{
								Point singleOffsetToModel = candidate.GetSingleOffsetToModel(base.CurrentViewport);
								Point point = candidate.BasePoint + singleOffsetToModel;
								Point entityBasePoint = fEntity.BasePoint;
								if (entityBasePoint.IsNearXY(point))
								{
									baseSymbol = candidate;
									break;
								}
							}
						}
						if (baseSymbol == null)
						{
							GC.KeepAlive(this);
							return;
						}
					}
					// Writes public offsets for the current viewport first. Then every viewport
					// with an ID below 2147483648u gets its own offsets from the same base symbol
					// and list.
					SetOffsetToSameXYElectricDesignSymbols(list, baseSymbol, base.CurrentViewport, true);
					foreach (Viewport viewport in base.Viewports.Values)
					{
						if (viewport.ID < 2147483648u)
						{
							SetOffsetToSameXYElectricDesignSymbols(list, baseSymbol, viewport, false);
						}
					}
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Predicate for FindEntities: it accepts only electric design symbols whose base point
		/// equals fEntity's base point in XY.
		/// </summary>
		private bool SetOffsetToSameXYElectricDesignSymbols_SelectEnts(DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null && facilityEntity.IsElectricDesignSymbol())
			{
				Point basePoint = facilityEntity.BasePoint;
				Point entityBasePoint = fEntity.BasePoint;
				bool isNearXY = entityBasePoint.IsNearXY(basePoint);
				GC.KeepAlive(this);
				return isNearXY;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Returns the XY vector that moves the symbol's displayed point across its bounding box
		/// along one axis. The axis is the one where the point is closest to an edge. An empty
		/// vector is returned when the point sits at the box centre or the choice between axes is a
		/// tie.
		/// </summary>
		private Point SetOffsetToSameXYElectricDesignSymbols_GetMoveVectorByModel(FacilityEntity elSymbol, Viewport viewport)
		{
			double minDistance = 0.0;
			Point normal = elSymbol.Normal;
			Point vector = elSymbol.Vector;
			Box boundingBox = elSymbol.GetBoundingBox(viewport, normal, vector, false);
			Point singleOffsetToModel = elSymbol.GetSingleOffsetToModel(viewport);
			Point point = elSymbol.BasePoint + singleOffsetToModel;
			if (boundingBox.Center.IsNearXY(point))
			{
				GC.KeepAlive(this);
				return Point.Empty;
			}
			int nearestEdge = -1;
			// Only edges 0 and 1 are visited, each paired with edge+2. The nearer edge of a pair
			// counts; a pair at equal distances is ignored.
			for (int edge = 0; edge < 2; edge++)
			{
				Line edgeLine = boundingBox.get_EdgeLine(edge);
				double distance = edgeLine.DistanceXY(point);
				int oppositeEdge = edge + 2;
				Line oppositeLine = boundingBox.get_EdgeLine(oppositeEdge);
				double oppositeDistance = oppositeLine.DistanceXY(point);
				if (Calc.IsNearValue(distance, oppositeDistance))
				{
					continue;
				}
				double nearerDistance;
				int nearerEdge;
				if (distance < oppositeDistance)
				{
					nearerDistance = distance;
					nearerEdge = edge;
				}
				else
				{
					nearerDistance = oppositeDistance;
					nearerEdge = oppositeEdge;
				}
				if (nearestEdge >= 0)
				{
					// If the second pair's nearest distance matches the first's, the direction is
					// ambiguous and an empty vector is returned.
					if (Calc.IsNearValue(minDistance, nearerDistance))
					{
						GC.KeepAlive(this);
						return Point.Empty;
					}
					if (!(nearerDistance < minDistance))
					{
						continue;
					}
				}
				minDistance = nearerDistance;
				nearestEdge = nearerEdge;
			}
			if (nearestEdge < 0)
			{
				GC.KeepAlive(this);
				return Point.Empty;
			}
			Point projected1 = default(Point);
			Point projected2 = default(Point);
			switch (nearestEdge)
			{
			case 0:
			case 2:
			{
				Line edgeLine0 = boundingBox.get_EdgeLine(0);
				projected1 = edgeLine0.Project(point);
				Line edgeLine2 = boundingBox.get_EdgeLine(2);
				projected2 = edgeLine2.Project(point);
				break;
			}
			default:
			{
				Line edgeLine1 = boundingBox.get_EdgeLine(1);
				projected1 = edgeLine1.Project(point);
				Line edgeLine3 = boundingBox.get_EdgeLine(3);
				projected2 = edgeLine3.Project(point);
				break;
			}
			}
			// Setting both projections to the point's Z keeps the result in the XY plane.
			double z = point.Z;
			projected1.Z = z;
			projected2.Z = z;
			Point toProjected2 = projected2 - point;
			// Adds the two projection vectors. For example, with edges 0 and 2 on opposite sides
			// of the point at distances 1 and 3, the sum has length 2 and points toward edge 2.
			Point moveVector = projected1 - point + toProjected2;
			GC.KeepAlive(this);
			return moveVector;
		}

		/// <summary>
		/// Orders symbols by ascending Z first. At equal Z, fEntity always goes last. Next, a
		/// symbol with a non-empty offset in the current viewport goes after one without. When both
		/// have offsets, the shorter model offset goes first, and near-equal lengths compare as
		/// equal.
		/// </summary>
		private int SetOffsetToSameXYElectricDesignSymbols_CompareByZ(FacilityEntity fent1, FacilityEntity fent2)
		{
			Point basePoint2 = fent2.BasePoint;
			Point basePoint1 = fent1.BasePoint;
			if (!Calc.IsNearValue(basePoint1.Z, basePoint2.Z))
			{
				Point zPoint1 = fent1.BasePoint;
				Point zPoint2 = fent2.BasePoint;
				int result = (zPoint1.Z < zPoint2.Z) ? (-1) : 1;
				GC.KeepAlive(this);
				return result;
			}
			uint entityID = fEntity.ID;
			if (fent1.ID == entityID)
			{
				GC.KeepAlive(this);
				return 1;
			}
			if (fent2.ID == entityID)
			{
				GC.KeepAlive(this);
				return -1;
			}
			uint viewportID = base.CurrentViewport.ID;
			if (fent1.IsSingleOffset(viewportID))
			{
				Point singleOffset = fent1.get_SingleOffset(viewportID);
				if (!singleOffset.IsEmpty())
				{
					if (!fent2.IsSingleOffset(viewportID))
					{
						GC.KeepAlive(this);
						return 1;
					}
					Point singleOffsetToModel = fent1.GetSingleOffsetToModel(base.CurrentViewport);
					double length1 = singleOffsetToModel.Length();
					Point singleOffsetToModel2 = fent2.GetSingleOffsetToModel(base.CurrentViewport);
					double length2 = singleOffsetToModel2.Length();
					if (Calc.IsNearValue(length1, length2))
					{
						GC.KeepAlive(this);
						return 0;
					}
					int result = (length1 < length2) ? (-1) : 1;
					return result;
				}
			}
			if (fent2.IsSingleOffset(viewportID))
			{
				Point singleOffset2 = fent2.get_SingleOffset(viewportID);
				if (!singleOffset2.IsEmpty())
				{
					GC.KeepAlive(this);
					return -1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Looks up a layer name under the settings key formed by the prefix plus the category. The
		/// category itself is the default, so "A" maps to "A" unless the key exists.
		/// </summary>
		private string ConvertInitialLayerForMachine(string layerCategory)
		{
			string text = "OptionLayersInitialSettingForSpotPartsDialog.";
			string @string = base.Settings.GetString(text + layerCategory, layerCategory);
			GC.KeepAlive(this);
			return @string;
		}

		/// <summary>
		/// Attaches fEntity to the electric wire under the selected point. It returns false if
		/// there is no entity or selected point, no wire is found, the projection fails, the chosen
		/// end already has a linked symbol, or the split fails.
		/// </summary>
		protected bool SpotElectricWire()
		{
			double ratio = 0.0;
			int segmentIndex = 0;
			if (fEntity != null)
			{
				SelectedPoint selectedPoint = cmdSelectedPoint;
				if (selectedPoint != null)
				{
					ElectricWire electricWire = selectedPoint.SearchEntity as ElectricWire;
					if (electricWire == null)
					{
						electricWire = FindElectricWireEntity(selectedPoint);
						if (electricWire == null)
						{
							return false;
						}
					}
					SelectedPoint selectedPoint2 = cmdSelectedPoint;
					// Projects the picked point onto the wire to get a ratio. A ratio of 0 or less
					// means the start, 1 or more means the end, and anything between splits the
					// wire.
					if (electricWire.GetPointsProjectInterpolater(selectedPoint2.Viewport, selectedPoint2.Point, true, ref ratio, false, true))
					{
						Point lerpVector = default(Point);
						Point point = electricWire.PointsLerp(cmdSelectedPoint.Viewport, ratio, true, ref lerpVector, ref segmentIndex);
						if (ratio <= 0.0)
						{
							if (electricWire.IsLinkedSymbolS)
							{
								return false;
							}
							// A symbol that does not move with the wire keeps its own Z. One that
							// does takes the wire's layer and floor, but moves to the wire's Z.
							if (!fEntity.IsElectricSymbolMoveWithWire())
							{
								Point basePoint = fEntity.BasePoint;
								point.Z = basePoint.Z;
							}
							else
							{
								fEntity.LayerID = electricWire.LayerID;
								fEntity.BaseFloorName = electricWire.BaseFloorName;
							}
							fEntity.BasePoint = point;
							electricWire.AddSymbolLinkageItem(true, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
							if (cmdSelectedPoint.Viewport != null)
							{
								electricWire.StartGaps = null;
								// On a two-point wire the start is moved to the symbol's XY,
								// keeping the start's own Z, so the wire meets the symbol exactly.
								if (electricWire.Points.Count == 2)
								{
									Point startPoint = electricWire.StartPoint;
									Point newStartPoint = new Point(point.X, point.Y, startPoint.Z);
									electricWire.StartPoint = newStartPoint;
								}
							}
							electricWire.SetSameCircuitNumberToLinkedEntity(false);
							GC.KeepAlive(this);
							return true;
						}
						if (ratio >= 1.0)
						{
							if (electricWire.IsLinkedSymbolE)
							{
								return false;
							}
							if (!fEntity.IsElectricSymbolMoveWithWire())
							{
								Point basePoint2 = fEntity.BasePoint;
								point.Z = basePoint2.Z;
							}
							else
							{
								fEntity.LayerID = electricWire.LayerID;
								fEntity.BaseFloorName = electricWire.BaseFloorName;
							}
							fEntity.BasePoint = point;
							electricWire.AddSymbolLinkageItem(false, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
							if (cmdSelectedPoint.Viewport != null)
							{
								electricWire.EndGaps = null;
								if (electricWire.Points.Count == 2)
								{
									Point endPoint = electricWire.EndPoint;
									Point newEndPoint = new Point(point.X, point.Y, endPoint.Z);
									electricWire.EndPoint = newEndPoint;
								}
							}
							electricWire.SetSameCircuitNumberToLinkedEntity(false);
							GC.KeepAlive(this);
							return true;
						}
						// Splits the wire at the ratio. The original keeps the first part and ends
						// at the point, the new wire starts there, and fEntity is linked to both
						// ends.
						ElectricWire dividedWire = electricWire.Divide(ratio, true);
						if (dividedWire != null)
						{
							Point planePoint = electricWire.GetPlanePoint(point);
							electricWire.EndPoint = planePoint;
							electricWire.AddSymbolLinkageItem(false, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
							Point planePoint2 = dividedWire.GetPlanePoint(point);
							dividedWire.StartPoint = planePoint2;
							dividedWire.AddSymbolLinkageItem(true, fEntity, "SymbolConnectPoint(BasePoint(DesignSymbolConnectingPortElectric))", null);
							if (!fEntity.IsElectricSymbolMoveWithWire())
							{
								Point basePoint3 = fEntity.BasePoint;
								point.Z = basePoint3.Z;
							}
							else
							{
								fEntity.LayerID = electricWire.LayerID;
								fEntity.BaseFloorName = electricWire.BaseFloorName;
							}
							fEntity.BasePoint = point;
							if (cmdSelectedPoint.Viewport != null)
							{
								electricWire.EndGaps = null;
								if (electricWire.Points.Count == 2)
								{
									Point endPoint3 = electricWire.EndPoint;
									Point newEndPoint3 = new Point(point.X, point.Y, endPoint3.Z);
									electricWire.EndPoint = newEndPoint3;
								}
								dividedWire.StartGaps = null;
								if (dividedWire.Points.Count == 2)
								{
									Point startPoint3 = dividedWire.StartPoint;
									Point newStartPoint3 = new Point(point.X, point.Y, startPoint3.Z);
									dividedWire.StartPoint = newStartPoint3;
								}
							}
							electricWire.SetSameCircuitNumberToLinkedEntity(false);
							Viewport viewport = cmdSelectedPoint.Viewport;
							// Route information texts are handed out across both halves after the
							// split.
							ElectricWire.AssignRouteInfomationTexts(base.Database, viewport, electricWire, dividedWire);
							GC.KeepAlive(this);
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}
	}
}
