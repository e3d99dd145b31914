/*
 * Trims or resets how far ArchiBaseLine and ArchiBaseLineArc entities are drawn in a single
 * viewport, and copies balloon and text settings from the shape panel onto them. The user first
 * picks entities. Then, depending on the panel's radio choice, they pick two rectangle corners,
 * two points (with an angle instead of the second point for arcs), or a viewport. base.SelectItem
 * holds the active picker, and OnEnter, OnBack and the selection callbacks move it between
 * selectEntity, selectPoint, selectAngle and selectViewport. Hover callbacks call
 * CancelUpdateEntities and then write a preview, while the final pick writes the values and calls
 * FlushUpdateEntities. Externally referenced entities are not written directly; their per-viewport
 * values go into ExternalArchiBaseLineSettings on the viewport entity returned by FindEntity.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Angle = ValleLia.Math.Angle;
using Arc = ValleLia.Math.Arc;
using Circle = ValleLia.Math.Circle;
using Line = ValleLia.Math.Line;
using Plane = ValleLia.Math.Plane;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Command state is the picker held in base.SelectItem plus the fields below. Every panel and
	/// picker is created in OnInitialize, and the handlers dereference them without null checks, so
	/// no other override may run before it.
	/// </summary>
	public class ArchiBaseLinePrintArea : Command
	{
		/// <summary>
		/// Radio choice (Rectangle, TwoPoints or Reset) that selects the branch taken by almost
		/// every handler, including which entities the selection filter accepts.
		/// </summary>
		private ArchiBaseLinePrintAreaPanel panel;

		/// <summary>
		/// Source of every value written onto entities: balloon diameter, offset, text format, type
		/// names and the top/bottom/left/right and start/end show flags. OnSpuitedEntity also fills
		/// it from a picked entity.
		/// </summary>
		private ArchiBaseLineCreateShapePanel panelShape;

		/// <summary>
		/// Its IncludeExternal flag decides whether the commit paths also update settings for
		/// externally referenced entities, and whether external picking stays enabled.
		/// </summary>
		private ArchiBaseLinePrintAreaTargetPanel targetPanel;

		/// <summary>
		/// Selection supplied by the framework. It holds local entities (Count and the indexer) and
		/// external ones (ExternalCount and GetSelectedExternalEntity), and TotalCount covers both.
		/// </summary>
		private SelectEntity selectEntity;

		private SelectPoint selectPoint;

		/// <summary>
		/// Replaced with a new instance each time OnEnter moves into the Reset viewport step, so no
		/// earlier viewport pick carries over.
		/// </summary>
		private SelectViewport selectViewport;

		/// <summary>
		/// Used only in TwoPoints mode when the first selected entity is an arc. After the first
		/// point, its plane is set at the arc center, and the picked angle becomes the sweep.
		/// </summary>
		private SelectAngleOnPlane selectAngle;

		/// <summary>
		/// Viewport under the cursor or picked in Reset mode. ResetPrintAreaToEntities returns
		/// false while it is null, and each commit sets it back to null.
		/// </summary>
		private Viewport selectedViewport;

		/// <summary>
		/// Copy of the last hover point, kept so OnParamChanged can rebuild the preview when a
		/// panel value changes without mouse movement. It is cleared on leave, on point selection
		/// and on radio change.
		/// </summary>
		private SelectedPoint tempSelectedPoint;

		/// <summary>
		/// Last hover angle, used by OnParamChanged for the same replay in the arc angle step.
		/// OnLeaveAngleOnPlane and OnSelectAngleOnPlane set it to null.
		/// </summary>
		private SelectedAngleOnPlane tempSelectedAngle;

		/// <summary>
		/// Rubber container for the rectangle preview. It is created once in OnInitialize, and
		/// SetRubberRectangle only toggles Visible and reshapes the primitive inside it.
		/// </summary>
		private RubberOfPrimitive rubberItemOfRectangle;

		/// <summary>
		/// Primitive whose Shape is both drawn as the rubber band and passed to
		/// SetPrintAreaToEntities as the rectangle print area.
		/// </summary>
		private ValleLia.Primitives.Rectangle rubberRectangle;

		/// <summary>
		/// The next four fields are written by SetRubberXline when it returns true: the two picked
		/// points projected onto the first selected line, and the unit vector across that line at
		/// each point. The two-point commit and preview read them back.
		/// </summary>
		private Point rubberS;

		private Point rubberSVector;

		private Point rubberE;

		private Point rubberEVector;

		public ArchiBaseLinePrintArea()
		{
			// External entities may be picked from the start; IncludeExternalChanged later
			// switches this on selectEntity itself when the target panel option changes.
			base.EnabledSelectExternal = true;
		}

		/// <summary>
		/// The panels must exist before OnSelectChangedEntity runs at the end, because that method
		/// reads panel.Radio and SetEnableControl touches panelShape. Always returns true.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			selectEntity.Clear();
			selectPoint = new SelectPoint();
			SelectAngleOnPlane selectAngleOnPlane = new SelectAngleOnPlane();
			selectAngle = selectAngleOnPlane;
			// Turns off the angle picker panel's Revise option before the picker is ever shown.
			selectAngleOnPlane.Panel.Revise = false;
			selectViewport = new SelectViewport();
			ArchiBaseLinePrintAreaPanel archiBaseLinePrintAreaPanel = new ArchiBaseLinePrintAreaPanel();
			panel = archiBaseLinePrintAreaPanel;
			AddPanel(archiBaseLinePrintAreaPanel, 20);
			panel.RadioChanged += OnRadioChanged;
			ArchiBaseLineCreateShapePanel archiBaseLineCreateShapePanel = new ArchiBaseLineCreateShapePanel("PrintArea", base.Settings);
			panelShape = archiBaseLineCreateShapePanel;
			AddPanel(archiBaseLineCreateShapePanel, 20);
			// Panel controls start disabled; SetEnableControl enables them for the current radio
			// once the selection is known.
			panelShape.SetEnableControl(false, false);
			// The spuit button toggles picking a reference entity, and panel parameter edits
			// replay the current preview through OnParamChanged.
			panelShape.TextFormatSpuitButtonClick += OnTextFormatSpuitButtonClick;
			panelShape.ParamChanged += OnParamChanged;
			targetPanel = new ArchiBaseLinePrintAreaTargetPanel();
			targetPanel.IncludeExternalChanged += IncludeExternalChanged;
			AddPanel(targetPanel, 20);
			// Builds the single rubber rectangle primitive that all rectangle previews reuse; only
			// its shape and visibility change later.
			rubberItemOfRectangle = new RubberOfPrimitive();
			rubberItemOfRectangle.SetFixColor(Application.SystemColors.Rubber);
			rubberItemOfRectangle.LayoutID = 0u;
			ValleLia.Primitives.Rectangle rectangle = new ValleLia.Primitives.Rectangle();
			rubberRectangle = rectangle;
			rectangle.PenColor = 7;
			rubberRectangle.PenWidth = 1;
			rubberRectangle.PenPattern = 1;
			rubberItemOfRectangle.Add(rubberRectangle);
			AddRubberItem(rubberItemOfRectangle);
			// If entities remain selected here, they are filtered for the current radio and
			// ObjectStart is set. Each completion path then ends the command after one application
			// instead of returning to entity selection.
			if (this.selectEntity.TotalCount > 0)
			{
				OnSelectChangedEntity();
				base.ObjectStart = this.selectEntity.TotalCount != 0;
			}
			return true;
		}

		/// <summary>
		/// Replays a radio change so the picker, filtered selection, enabled controls and prompt
		/// all match the panel's initial radio.
		/// </summary>
		public override void OnStart()
		{
			OnRadioChanged(null, null);
		}

		public override void OnEnd()
		{
			// Discards any preview values still pending when the command ends without a final
			// pick.
			CancelUpdateEntities();
		}

		/// <summary>
		/// Enter advances the state machine. From entity selection it goes to the viewport picker
		/// (Reset) or the point picker, or ends the command if nothing is selected. From the
		/// viewport picker it applies the hovered viewport, if any. From any other picker it ends
		/// the command.
		/// </summary>
		public override void OnEnter()
		{
			SelectEntity selectEntity = this.selectEntity;
			if (base.SelectItem == selectEntity)
			{
				if (selectEntity.TotalCount >= 1)
				{
					// Reset mode skips point picking; a fresh picker is used and the remembered
					// viewport is cleared.
					if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.Reset)
					{
						selectViewport = new SelectViewport();
						selectedViewport = null;
						base.SelectItem = selectViewport;
					}
					else
					{
						base.SelectItem = selectPoint;
					}
					SetOperationMessage();
				}
				else
				{
					CommandEnd();
				}
				return;
			}
			if (base.SelectItem == selectViewport)
			{
				if (selectedViewport != null)
				{
					// Flushes only when ResetPrintAreaToEntities reports that at least one entity
					// was drawn in the viewport and changed. Either way the command returns to
					// entity selection.
					if (ResetPrintAreaToEntities(targetPanel.IncludeExternal))
					{
						FlushUpdateEntities();
					}
					selectedViewport = null;
					selectEntity.Clear();
					base.SelectItem = selectEntity;
					SetOperationMessage();
					// A command started with preselected entities ends after a single application.
					if (base.ObjectStart)
					{
						CommandEnd();
					}
				}
				else
				{
					CommandEnd();
				}
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is refused once a first point has been picked, and during the angle step,
			// because completion there comes from OnSelectChangedPoint or OnSelectAngleOnPlane.
			status.Enabled = base.SelectItem == selectEntity || (base.SelectItem == selectPoint && selectPoint.Count == 0) || base.SelectItem == selectViewport;
		}

		/// <summary>
		/// Back steps one picker backwards and cancels any preview first. From the angle step it
		/// drops the first point. From entity selection it undoes the last flushed change if any
		/// exist, and otherwise ends the command.
		/// </summary>
		public override void OnBack()
		{
			CancelUpdateEntities();
			SelectEntity selectEntity = this.selectEntity;
			if (base.SelectItem == selectPoint)
			{
				// With preselected entities there is no entity step to return to, so backing out
				// of point picking ends the command.
				if (base.ObjectStart)
				{
					CommandEnd();
					return;
				}
				base.SelectItem = selectEntity;
			}
			else if (base.SelectItem == selectAngle)
			{
				selectPoint.Clear();
				base.SelectItem = selectPoint;
			}
			else if (base.SelectItem == selectViewport)
			{
				base.SelectItem = selectEntity;
			}
			else if (base.FlushCount > 0)
			{
				// Reached only when no point, angle or viewport picker is active. It undoes the
				// most recent flushed application rather than leaving the command.
				Undo();
			}
			else
			{
				CommandEnd();
				return;
			}
			SetOperationMessage();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnCurrentLayoutChanged()
		{
		}

		/// <summary>
		/// The hover point is copied rather than kept, since the framework may reuse tempItem. A
		/// live preview is produced only after exactly one point has been picked.
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			if (tempSelectedPoint == null)
			{
				tempSelectedPoint = new SelectedPoint();
			}
			tempSelectedPoint.Copy(tempItem);
			if (selectPoint.Count == 1)
			{
				// The previous hover preview is cancelled before writing a new one, so values from
				// the last mouse position never combine with the current one.
				CancelUpdateEntities();
				if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.Rectangle)
				{
					if (SetRubberRectangle(selectPoint[0], tempItem))
					{
						SetPrintAreaToEntities(rubberRectangle.Shape, tempItem.Viewport);
					}
				}
				else if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints && SetRubberXline(selectPoint[0], tempItem))
				{
					SetPrintAreaToEntities(rubberS, rubberSVector, rubberE, rubberEVector, tempItem.Viewport);
				}
			}
			else
			{
				// With no points picked yet, only the rubber rectangle is hidden; the Xline fields
				// are left as they are.
				SetRubberRectangle(null, null);
			}
		}

		/// <summary>
		/// Leaving the drawing area clears the stored hover point, drops the preview and hides
		/// whichever rubber the current radio uses.
		/// </summary>
		public override void OnLeavePoint()
		{
			tempSelectedPoint = null;
			CancelUpdateEntities();
			if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.Rectangle)
			{
				SetRubberRectangle(null, null);
			}
			else if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
			{
				SetRubberXline(null, null);
			}
		}

		/// <summary>
		/// Second point: applies to local entities, and to external ones when IncludeExternal is
		/// set, using the second point's viewport. It then flushes, clears both selections and
		/// returns to entity picking. First point in TwoPoints mode with an arc selected: switches
		/// to the angle picker.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			tempSelectedPoint = null;
			CancelUpdateEntities();
			if (selectPoint.Count == 2)
			{
				if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.Rectangle)
				{
					if (SetRubberRectangle(selectPoint[0], selectPoint[1]))
					{
						Viewport viewport = selectPoint[1].Viewport;
						SetPrintAreaToEntities(rubberRectangle.Shape, viewport);
						// External entities get their per-viewport settings from the same rubber
						// rectangle only when the target panel includes them.
						if (targetPanel.IncludeExternal)
						{
							Viewport viewport2 = selectPoint[1].Viewport;
							SetPrintAreaToExternalEntities(rubberRectangle.Shape, viewport2);
						}
					}
				}
				else if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints && SetRubberXline(selectPoint[0], selectPoint[1]))
				{
					Viewport viewport3 = selectPoint[1].Viewport;
					SetPrintAreaToEntities(rubberS, rubberSVector, rubberE, rubberEVector, viewport3);
					if (targetPanel.IncludeExternal)
					{
						Viewport viewport4 = selectPoint[1].Viewport;
						SetPrintAreaToExternalEntities(rubberS, rubberSVector, rubberE, rubberEVector, viewport4);
					}
				}
				// Commits the preview, then clears the entities, points and both rubbers so the
				// next round starts from entity selection.
				FlushUpdateEntities();
				selectEntity.Clear();
				selectPoint.Clear();
				SetRubberRectangle(null, null);
				SetRubberXline(null, null);
				base.SelectItem = selectEntity;
				if (base.ObjectStart)
				{
					CommandEnd();
					return;
				}
			}
			else if (selectPoint.Count == 1 && panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
			{
				// Only the first selected entity is consulted; OnSelectChangedEntity keeps
				// TwoPoints selections of a single kind, and arcs there share one center.
				ArchiBaseLineArc archiBaseLineArc = null;
				if (selectEntity.Count > 0)
				{
					archiBaseLineArc = (selectEntity[0].Entity as ArchiBaseLineArc);
				}
				else if (selectEntity.ExternalCount > 0)
				{
					archiBaseLineArc = (selectEntity[0].Entity as ArchiBaseLineArc);
				}
				if (archiBaseLineArc != null)
				{
					Point basePoint = archiBaseLineArc.BasePoint;
					// For an external arc, ExternalBasePoint is added, so the angle plane is
					// centered where the arc appears in this drawing.
					if (archiBaseLineArc.IsExternal)
					{
						Point externalBasePoint = archiBaseLineArc.ExternalBasePoint;
						basePoint += externalBasePoint;
					}
					// The start vector is the XY unit direction from the arc center to the first
					// point. Example: center (0,0) and first point (0,50) give (0,1), and the
					// angle is measured from there over a full 360 range.
					Point startVector = (selectPoint[0].Point - basePoint).UnitVectorXY();
					Point normal = Point.ZVector;
					selectAngle.SetPlane(base.DrawingMode, basePoint, normal, startVector, 0.0, SelectAngleOnPlane.AngleRangeMode.Range360);
					base.SelectItem = selectAngle;
				}
				// Both rubbers are hidden because the arc step previews through entity angles
				// rather than a rubber shape.
				SetRubberRectangle(null, null);
				SetRubberXline(null, null);
			}
			SetEnableControl();
			SetOperationMessage();
		}

		/// <summary>
		/// Previews the arc sweep for local arcs only, using the first point's viewport; external
		/// arcs are written only when the angle is picked.
		/// </summary>
		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
		{
			SelectedAngleOnPlane selectedAngleOnPlane = new SelectedAngleOnPlane();
			tempSelectedAngle = selectedAngleOnPlane;
			if (selectedAngleOnPlane != null)
			{
				selectedAngleOnPlane.Copy(tempItem);
			}
			CancelUpdateEntities();
			Point vector = selectAngle.Vector;
			Viewport viewport = selectPoint[0].Viewport;
			SetPrintAreaToEntities(vector, tempItem.Angle, viewport);
		}

		public override void OnLeaveAngleOnPlane()
		{
			tempSelectedAngle = null;
			CancelUpdateEntities();
		}

		/// <summary>
		/// Final angle pick: local arcs are updated, then external arcs, and both are committed in
		/// one flush. The external call is not gated by targetPanel.IncludeExternal here; it acts
		/// on whatever external arcs are in the selection.
		/// </summary>
		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
		{
			tempSelectedAngle = null;
			CancelUpdateEntities();
			Point vector = selectAngle.Vector;
			Viewport viewport = selectPoint[0].Viewport;
			SetPrintAreaToEntities(vector, item.Angle, viewport);
			Point vector2 = selectAngle.Vector;
			Viewport viewport2 = selectPoint[0].Viewport;
			SetPrintAreaToExternalEntities(vector2, item.Angle, viewport2);
			FlushUpdateEntities();
			selectEntity.Clear();
			selectPoint.Clear();
			base.SelectItem = selectEntity;
			SetEnableControl();
			SetOperationMessage();
			// As with the other completion paths, preselected entities make this the last
			// application.
			if (base.ObjectStart)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// Hovering a viewport previews the Reset result for local entities only; external settings
		/// are written only by OnSelectViewport or by Enter.
		/// </summary>
		public override void OnMoveViewport(SelectedViewport tempItem)
		{
			CancelUpdateEntities();
			selectedViewport = tempItem.Viewport;
			ResetPrintAreaToEntities(includeExternal: false);
		}

		public override void OnLeaveViewport()
		{
			CancelUpdateEntities();
			selectedViewport = null;
		}

		/// <summary>
		/// Clicking empty space (null viewport) does nothing. Otherwise the viewport is applied,
		/// flushed if anything changed, and the command returns to entity selection.
		/// </summary>
		public override void OnSelectViewport(SelectedViewport item)
		{
			Viewport viewport = item.Viewport;
			if (viewport != null)
			{
				selectedViewport = viewport;
				if (ResetPrintAreaToEntities(targetPanel.IncludeExternal))
				{
					FlushUpdateEntities();
				}
				selectedViewport = null;
				selectEntity.Clear();
				base.SelectItem = selectEntity;
				SetOperationMessage();
				if (base.ObjectStart)
				{
					CommandEnd();
				}
			}
		}

		/// <summary>
		/// Filters entities as they are picked. In TwoPoints mode with something already selected,
		/// a line is accepted only if its IsTopBottom result matches the first line's. An arc is
		/// accepted only if its BasePoint is near the first arc's in XY. Otherwise lines are always
		/// accepted, and arcs are accepted except in Reset mode.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints && selectEntity.TotalCount >= 1)
			{
				List<SelectedEntity> totalSelectedEntityList = selectEntity.GetTotalSelectedEntityList();
				ArchiBaseLine archiBaseLine = totalSelectedEntityList[0].Entity as ArchiBaseLine;
				if (archiBaseLine != null)
				{
					ArchiBaseLine archiBaseLine2 = entity as ArchiBaseLine;
					if (archiBaseLine2 != null)
					{
						// Both IsTopBottom calls pass a null drawing surface, so the comparison
						// does not depend on any viewport.
						bool result = archiBaseLine2.IsTopBottom((IDrawingSurface)null) == archiBaseLine.IsTopBottom((IDrawingSurface)null);
						return result;
					}
					return false;
				}
				if (panel.Radio != ArchiBaseLinePrintAreaPanel.RadioType.Reset)
				{
					ArchiBaseLineArc archiBaseLineArc = totalSelectedEntityList[0].Entity as ArchiBaseLineArc;
					if (archiBaseLineArc != null)
					{
						ArchiBaseLineArc archiBaseLineArc2 = entity as ArchiBaseLineArc;
						if (archiBaseLineArc2 != null)
						{
							bool result2 = archiBaseLineArc2.BasePoint.IsNearXY(archiBaseLineArc.BasePoint);
							return result2;
						}
						return false;
					}
					return false;
				}
				return false;
			}
			if (entity is ArchiBaseLine)
			{
				return true;
			}
			if (entity is ArchiBaseLineArc && panel.Radio != ArchiBaseLinePrintAreaPanel.RadioType.Reset)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Prunes the selection after it changes. Entities that are neither lines nor arcs are
		/// removed, and so are arcs in Reset mode. In TwoPoints mode with two or more entities,
		/// anything that does not match the first is removed. Removals use ExternalID and ID, so
		/// local and external entities are handled alike.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// The list is a snapshot taken before any removal, so indexes keep referring to the
			// original order while entities are removed from selectEntity.
			List<SelectedEntity> totalSelectedEntityList = selectEntity.GetTotalSelectedEntityList();
			for (int i = 0; i < totalSelectedEntityList.Count; i++)
			{
				if (!(totalSelectedEntityList[i].Entity is ArchiBaseLine))
				{
					if (totalSelectedEntityList[i].Entity is ArchiBaseLineArc)
					{
						if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.Reset)
						{
							selectEntity.Remove(totalSelectedEntityList[i].Entity.ExternalID, totalSelectedEntityList[i].Entity.ID);
						}
					}
					else
					{
						selectEntity.Remove(totalSelectedEntityList[i].Entity.ExternalID, totalSelectedEntityList[i].Entity.ID);
					}
				}
			}
			// Example: in TwoPoints mode the first entity is a line whose Vector gives
			// IsArchiBaseLineXType true. A later line for which it is false is removed, as is any
			// arc, leaving only lines of the first line's kind.
			if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints && selectEntity.TotalCount >= 2)
			{
				ArchiBaseLine archiBaseLine = totalSelectedEntityList[0].Entity as ArchiBaseLine;
				if (archiBaseLine != null)
				{
					for (int j = 1; j < totalSelectedEntityList.Count; j++)
					{
						ArchiBaseLine archiBaseLine2 = totalSelectedEntityList[j].Entity as ArchiBaseLine;
						if (archiBaseLine2 != null && archiBaseLine2.Vector.IsArchiBaseLineXType() == archiBaseLine.Vector.IsArchiBaseLineXType())
						{
							continue;
						}
						selectEntity.Remove(totalSelectedEntityList[j].Entity.ExternalID, totalSelectedEntityList[j].Entity.ID);
					}
				}
				else if (panel.Radio != ArchiBaseLinePrintAreaPanel.RadioType.Reset)
				{
					ArchiBaseLineArc archiBaseLineArc = totalSelectedEntityList[0].Entity as ArchiBaseLineArc;
					if (archiBaseLineArc != null)
					{
						for (int k = 1; k < totalSelectedEntityList.Count; k++)
						{
							ArchiBaseLineArc archiBaseLineArc2 = totalSelectedEntityList[k].Entity as ArchiBaseLineArc;
							// When the first entity is an arc, later entries are kept only if they
							// are arcs whose BasePoint is near the first arc's in XY, which means
							// concentric in plan.
							if (archiBaseLineArc2 == null || !archiBaseLineArc2.BasePoint.IsNearXY(archiBaseLineArc.BasePoint))
							{
								selectEntity.Remove(totalSelectedEntityList[k].Entity.ExternalID, totalSelectedEntityList[k].Entity.ID);
							}
						}
					}
				}
			}
			SetEnableControl();
		}

		public override void OnChangedTrackerParam()
		{
		}

		/// <summary>
		/// Only the key started by OnTextFormatSpuitButtonClick is handled. For it, texts, route
		/// information texts, circles, lines and arcs are offered for picking; any other key or
		/// entity type is refused.
		/// </summary>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			if (key == "ArchiBaseLinePrintArea.TextSetting")
			{
				if (entity is Text)
				{
					return true;
				}
				if (entity is RouteInfomationText)
				{
					return true;
				}
				if (entity is ValleLia.Entities.General.Circle)
				{
					return true;
				}
				if (entity is ArchiBaseLine)
				{
					return true;
				}
				if (entity is ArchiBaseLineArc)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies format values from the picked entity into panelShape. The first matching type
		/// wins and sets formatTaken, so later type checks are skipped. A Text wins over every
		/// other branch.
		/// </summary>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
			if (key == "ArchiBaseLinePrintArea.TextSetting")
			{
				bool formatTaken = false;
				Text text = entity as Text;
				if (text != null)
				{
					TextFormatSetting balloonTextFormat = panelShape.BalloonTextFormat;
					balloonTextFormat.FamilyName = text.FontName;
					// In paper scale mode the size is copied as is. Otherwise it is converted
					// through the current viewport: Size 2.5 with StandardScale 100 and
					// TransformScale 0.01 gives 2.5 × 100 × 0.01 = 2.5.
					if (text.ScaleModePaper)
					{
						balloonTextFormat.TextSize = text.Size;
					}
					else
					{
						double textSize = text.Size * text.StandardScale;
						balloonTextFormat.TextSize = base.CurrentViewport.TransformScale * textSize;
					}
					balloonTextFormat.Magnification = text.FontRatio;
					balloonTextFormat.Bold = text.Bold;
					balloonTextFormat.Italic = text.Italic;
					balloonTextFormat.Space = text.CharVacancy;
					balloonTextFormat.LineSpace = text.LineVacancy;
					balloonTextFormat.LeftRightMargin = text.HorizontalMargin;
					balloonTextFormat.TopBottomMargin = text.VerticalMargin;
					// TextFormatSetting is read, edited and assigned back as a whole; the copy is
					// written back to the panel through the property setter.
					panelShape.BalloonTextFormat = balloonTextFormat;
					formatTaken = true;
				}
				RouteInfomationText routeInfomationText = entity as RouteInfomationText;
				if (!formatTaken && routeInfomationText != null)
				{
					TextFormatSetting balloonTextFormat2 = panelShape.BalloonTextFormat;
					balloonTextFormat2.FamilyName = routeInfomationText.FontName;
					if (routeInfomationText.ScaleModePaper)
					{
						balloonTextFormat2.TextSize = routeInfomationText.Size;
					}
					else
					{
						double textSize2 = routeInfomationText.Size * routeInfomationText.StandardScale;
						balloonTextFormat2.TextSize = base.CurrentViewport.TransformScale * textSize2;
					}
					balloonTextFormat2.Magnification = routeInfomationText.FontRatio;
					balloonTextFormat2.Bold = routeInfomationText.Bold;
					balloonTextFormat2.Italic = routeInfomationText.Italic;
					balloonTextFormat2.Space = routeInfomationText.CharVacancy;
					balloonTextFormat2.LineSpace = routeInfomationText.LineVacancy;
					balloonTextFormat2.LeftRightMargin = routeInfomationText.HorizontalMargin;
					balloonTextFormat2.TopBottomMargin = routeInfomationText.VerticalMargin;
					panelShape.BalloonTextFormat = balloonTextFormat2;
					formatTaken = true;
				}
				ValleLia.Entities.General.Circle circle = entity as ValleLia.Entities.General.Circle;
				if (!formatTaken && circle != null)
				{
					// A circle only sets the balloon diameter, scaled by the current viewport, and
					// only when a current viewport exists. It is still marked as taken when there
					// is none, so nothing further is copied.
					if (base.CurrentViewport != null)
					{
						panelShape.BalloonDiameter = base.CurrentViewport.TransformScale * circle.Diameter;
					}
					formatTaken = true;
				}
				// Per-viewport values on lines and arcs are read for the current viewport's ID,
				// which is read once for both branches.
				uint currentViewportID = base.CurrentViewportID;
				ArchiBaseLine archiBaseLine = entity as ArchiBaseLine;
				if (!formatTaken && archiBaseLine != null)
				{
					TextFormatSetting balloonTextFormat3 = panelShape.BalloonTextFormat;
					balloonTextFormat3.FamilyName = archiBaseLine.TextFamilyName;
					balloonTextFormat3.TextSize = archiBaseLine.get_TextSize(currentViewportID);
					balloonTextFormat3.Magnification = archiBaseLine.get_TextMagnification(currentViewportID);
					balloonTextFormat3.Bold = archiBaseLine.TextBold;
					balloonTextFormat3.Italic = archiBaseLine.TextItalic;
					balloonTextFormat3.Space = archiBaseLine.get_TextSpace(currentViewportID);
					panelShape.BalloonTextFormat = balloonTextFormat3;
					double balloonDiameter = archiBaseLine.get_BalloonRadius(currentViewportID) * 2.0;
					panelShape.BalloonDiameter = balloonDiameter;
					// The larger of the start and end offsets becomes the panel offset. Example:
					// BalloonOffsetS 3 and BalloonOffsetE 5 set BalloonOffset to 5.
					if (archiBaseLine.get_BalloonOffsetS(currentViewportID) > archiBaseLine.get_BalloonOffsetE(currentViewportID))
					{
						panelShape.BalloonOffset = archiBaseLine.get_BalloonOffsetS(currentViewportID);
					}
					else
					{
						panelShape.BalloonOffset = archiBaseLine.get_BalloonOffsetE(currentViewportID);
					}
					// The type name goes to the single TwoPoints field, or to the X or Y field
					// depending on the line's orientation in the current viewport. These match the
					// fields read back by the two-point and rectangle write paths.
					if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
					{
						panelShape.BalloonTypeName = ((ArchiBaseLine.TextTypes)archiBaseLine.get_TextType(currentViewportID)).ToString();
					}
					else if (archiBaseLine.IsTopBottom(base.CurrentViewport))
					{
						panelShape.BalloonXTypeName = ((ArchiBaseLine.TextTypes)archiBaseLine.get_TextType(currentViewportID)).ToString();
					}
					else
					{
						panelShape.BalloonYTypeName = ((ArchiBaseLine.TextTypes)archiBaseLine.get_TextType(currentViewportID)).ToString();
					}
					formatTaken = true;
				}
				ArchiBaseLineArc archiBaseLineArc = entity as ArchiBaseLineArc;
				if (!formatTaken)
				{
					// If no supported type matched, the method returns early and
					// TextFormatSpuitButtonChecked is left unchanged.
					if (archiBaseLineArc == null)
					{
						return;
					}
					TextFormatSetting balloonTextFormat4 = panelShape.BalloonTextFormat;
					balloonTextFormat4.FamilyName = archiBaseLineArc.TextFamilyName;
					balloonTextFormat4.TextSize = archiBaseLineArc.get_TextSize(currentViewportID);
					balloonTextFormat4.Magnification = archiBaseLineArc.get_TextMagnification(currentViewportID);
					balloonTextFormat4.Bold = archiBaseLineArc.TextBold;
					balloonTextFormat4.Italic = archiBaseLineArc.TextItalic;
					balloonTextFormat4.Space = archiBaseLineArc.get_TextSpace(currentViewportID);
					panelShape.BalloonTextFormat = balloonTextFormat4;
					double balloonDiameter = archiBaseLineArc.get_BalloonRadius(currentViewportID) * 2.0;
					panelShape.BalloonDiameter = balloonDiameter;
					if (archiBaseLineArc.get_BalloonOffsetS(currentViewportID) > archiBaseLineArc.get_BalloonOffsetE(currentViewportID))
					{
						panelShape.BalloonOffset = archiBaseLineArc.get_BalloonOffsetS(currentViewportID);
					}
					else
					{
						panelShape.BalloonOffset = archiBaseLineArc.get_BalloonOffsetE(currentViewportID);
					}
					if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
					{
						panelShape.BalloonTypeName = ((ArchiBaseLineArc.TextTypes)archiBaseLineArc.get_TextType(currentViewportID)).ToString();
					}
					else if (archiBaseLineArc.IsTopBottom(base.CurrentViewport))
					{
						panelShape.BalloonXTypeName = ((ArchiBaseLineArc.TextTypes)archiBaseLineArc.get_TextType(currentViewportID)).ToString();
					}
					else
					{
						panelShape.BalloonYTypeName = ((ArchiBaseLineArc.TextTypes)archiBaseLineArc.get_TextType(currentViewportID)).ToString();
					}
				}
				// Unchecks the spuit button after a successful copy, matching the toggle state
				// kept by OnTextFormatSpuitButtonClick.
				panelShape.TextFormatSpuitButtonChecked = false;
			}
		}

		public override void OnCancelSpuitEntity(string key)
		{
			// A cancelled pick for this key only needs the button unchecked; the panel values are
			// untouched.
			if (key == "ArchiBaseLinePrintArea.TextSetting")
			{
				panelShape.TextFormatSpuitButtonChecked = false;
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets a new panel instance initialized from the live panel, rather
			// than the live panel itself.
			ContextPanel contextPanel = new ContextPanel();
			ArchiBaseLinePrintAreaPanel archiBaseLinePrintAreaPanel = new ArchiBaseLinePrintAreaPanel();
			archiBaseLinePrintAreaPanel.InitContextPanel(panel);
			contextPanel.AddControl(archiBaseLinePrintAreaPanel);
			contextForm.Panel = contextPanel;
		}

		/// <summary>
		/// Chooses the prompt from the radio and active picker. Entity selection has its own Reset
		/// and trimming prompts. In Rectangle and TwoPoints mode the prompt follows the number of
		/// points picked, and the angle step reuses the ending-point prompt.
		/// </summary>
		private void SetOperationMessage()
		{
			SelectEntity selectEntity = this.selectEntity;
			if (base.SelectItem == selectEntity)
			{
				if (panel.Radio != ArchiBaseLinePrintAreaPanel.RadioType.Rectangle && panel.Radio != ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
				{
					base.OperationMessage = "Choose a core as I reset it to the length to the edge of the view";
				}
				else
				{
					base.OperationMessage = "Choose a core as I change length of it to the area that wants to make prints";
				}
				return;
			}
			ArchiBaseLinePrintAreaPanel.RadioType radio = panel.Radio;
			if (radio == ArchiBaseLinePrintAreaPanel.RadioType.Rectangle)
			{
				if (base.SelectItem == selectPoint)
				{
					if (selectPoint.Count == 0)
					{
						base.OperationMessage = "Specify first point of rectangle area to make prints";
					}
					else if (selectPoint.Count == 1)
					{
						base.OperationMessage = "Specify second point of rectangle area to make prints";
					}
				}
			}
			else if (radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
			{
				if (base.SelectItem == selectPoint)
				{
					if (selectPoint.Count == 0)
					{
						base.OperationMessage = "Specify a starting point of the grid line";
					}
					else if (selectPoint.Count == 1)
					{
						base.OperationMessage = "Specify a ending point of the grid line";
					}
				}
				else if (base.SelectItem == selectAngle)
				{
					base.OperationMessage = "Specify a ending point of the grid line";
				}
			}
			else if (radio == ArchiBaseLinePrintAreaPanel.RadioType.Reset)
			{
				base.OperationMessage = "Choose view";
			}
		}

		/// <summary>
		/// Shapes and shows the rubber rectangle from two picked points, returning true. If either
		/// point or its viewport is null, it hides the rubber and returns false, which callers
		/// treat as no preview.
		/// </summary>
		private bool SetRubberRectangle(SelectedPoint p1, SelectedPoint p2)
		{
			if (p1 != null && p2 != null && p1.Viewport != null && p2.Viewport != null)
			{
				rubberItemOfRectangle.Visible = true;
				rubberItemOfRectangle.ViewportName = p2.Viewport.Name;
				rubberRectangle.Shape.Normal = p2.Normal;
				rubberRectangle.Shape.Vector = p2.Vector;
				ValleLia.Primitives.Rectangle rectangle = rubberRectangle;
				// Both points are transformed into the plane of the second point's normal and
				// vector, so width and height are the absolute differences along that plane's X
				// and Y. Example: plane points (0,0) and (30,10) give width 30 and height 10.
				Matrix toPlane = Matrix.ToPlane(rectangle.Shape.Normal, rectangle.Shape.Vector);
				Point planePoint1 = p1.Point * toPlane;
				Point planePoint2 = p2.Point * toPlane;
				rubberRectangle.Shape.Width = System.Math.Abs(planePoint1.X - planePoint2.X);
				rubberRectangle.Shape.Height = System.Math.Abs(planePoint1.Y - planePoint2.Y);
				// Without paper point revision the corners are first projected onto the viewport's
				// base plane through the origin, so the center lies on that plane. Otherwise the
				// raw midpoint is used, such as (15,5) for the example above.
				if (!p2.Viewport.PointReviseOnPaper)
				{
					Point projected1 = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, p1.Point);
					Point projected2 = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, p2.Point);
					Point center = (projected1 + projected2) * 0.5;
					rubberRectangle.Shape.Center = center;
				}
				else
				{
					Point center2 = (p1.Point + p2.Point) * 0.5;
					rubberRectangle.Shape.Center = center2;
				}
				// Requests a redraw because only the shape fields of the rubber were changed.
				SetRedrawRubber();
				return true;
			}
			rubberItemOfRectangle.Visible = false;
			return false;
		}

		/// <summary>
		/// Arc version for TwoPoints mode. Every selected local entity gets the panel's format,
		/// then a start angle and sweep taken from the start vector and the picked sweep. The
		/// foreach casts each entity to ArchiBaseLineArc, so it relies on OnSelectChangedEntity
		/// having left only arcs.
		/// </summary>
		private void SetPrintAreaToEntities(Point startVector, double sweepAngle, Viewport viewport)
		{
			DbEntities entities = selectEntity.GetEntities();
			uint viewportID = viewport.ViewportID;
			if (entities.Count <= 0)
			{
				return;
			}
			foreach (ArchiBaseLineArc item in entities.Values)
			{
				TextFormatSetting balloonTextFormat = panelShape.BalloonTextFormat;
				item.TextFamilyName = balloonTextFormat.FamilyName;
				item.TextBold = balloonTextFormat.Bold;
				item.TextItalic = balloonTextFormat.Italic;
				item.set_BalloonRadius(viewportID, panelShape.BalloonDiameter * 0.5);
				item.set_BalloonOffsetS(viewportID, panelShape.BalloonOffset);
				item.set_BalloonOffsetE(viewportID, panelShape.BalloonOffset);
				item.set_TextSize(viewportID, balloonTextFormat.TextSize);
				item.set_TextMagnification(viewportID, balloonTextFormat.Magnification);
				item.set_TextSpace(viewportID, balloonTextFormat.Space);
				item.set_TextType(viewportID, StringConvert.ToEnum<ArchiBaseLineArc.TextTypes>(panelShape.BalloonTypeName));
				// The circle is built from the arc's own base point, vector, normal and radius to
				// turn the start vector into an angle and a paper length.
				Circle circle = default(Circle);
				circle.Center = item.BasePoint;
				circle.Vector = item.Vector;
				circle.Normal = item.Normal;
				circle.Radius = item.Radius;
				double circleLength = viewport.TransformScale * circle.Length();
				double balloonRadius = panelShape.BalloonDiameter * 0.5;
				// balloonAngle converts the balloon offset plus radius on paper into degrees of
				// this circle. Example: offset 2, diameter 6 and scaled circle length 100 give (2
				// + 3) / 100 × 360 = 18 degrees.
				double balloonAngle = (panelShape.BalloonOffset + balloonRadius) / circleLength * 360.0;
				double minimumAngle = 0.0;
				// When balloons are measured from their center, each shown end balloon needs
				// balloonAngle of sweep, so with both ends shown and 18 degrees each, a sweep
				// under 36 hides the arc.
				if (panelShape.IsBaseBalloonCenter)
				{
					if (panelShape.ShowStartBalloon)
					{
						minimumAngle = balloonAngle;
					}
					if (panelShape.ShowEndBalloon)
					{
						minimumAngle += balloonAngle;
					}
				}
				if (System.Math.Abs(sweepAngle) < minimumAngle)
				{
					item.set_ShowShape(viewportID, false);
					continue;
				}
				// A positive sweep starts at the start vector and runs forward. Start and end
				// balloon flags map straight across, and each shown end is pulled in by
				// balloonAngle when measured from center.
				if (sweepAngle >= 0.0)
				{
					Point startPoint = circle.Center + startVector;
					item.set_StartAngle(viewportID, Angle.Revise360(circle.GetAngle(startPoint)));
					item.set_SweepAngle(viewportID, sweepAngle);
					item.set_ShowBalloonS(viewportID, panelShape.ShowStartBalloon);
					if (item.get_ShowBalloonS(viewportID) && panelShape.IsBaseBalloonCenter)
					{
						item.set_StartAngle(viewportID, item.get_StartAngle(viewportID) + balloonAngle);
					}
					item.set_ShowBalloonE(viewportID, panelShape.ShowEndBalloon);
					if (item.get_ShowBalloonE(viewportID) && panelShape.IsBaseBalloonCenter)
					{
						item.set_EndAngle(viewportID, item.get_EndAngle(viewportID) - balloonAngle);
					}
				}
				else
				{
					Point startPoint2 = circle.Center + startVector;
					// A negative sweep is turned into a positive one starting earlier. Example:
					// start vector at 30 degrees and sweep -90 give stored start Revise360(30 -
					// 90) and sweep 90. The start and end balloon flags are swapped, because the
					// stored start is now the picked end.
					item.set_StartAngle(viewportID, Angle.Revise360(Angle.Revise360(circle.GetAngle(startPoint2)) + sweepAngle));
					item.set_SweepAngle(viewportID, 0.0 - sweepAngle);
					item.set_ShowBalloonS(viewportID, panelShape.ShowEndBalloon);
					if (item.get_ShowBalloonS(viewportID) && panelShape.IsBaseBalloonCenter)
					{
						item.set_StartAngle(viewportID, item.get_StartAngle(viewportID) + balloonAngle);
					}
					item.set_ShowBalloonE(viewportID, panelShape.ShowStartBalloon);
					if (item.get_ShowBalloonE(viewportID) && panelShape.IsBaseBalloonCenter)
					{
						item.set_EndAngle(viewportID, item.get_EndAngle(viewportID) - balloonAngle);
					}
				}
				// Only arcs that passed the minimum sweep test reach this line; the others
				// continue after being hidden.
				item.set_ShowShape(viewportID, true);
			}
		}

		/// <summary>
		/// Line version for TwoPoints mode. A long strip is built across the two picked points in
		/// paper space. Each selected local line is clipped to it through
		/// GetDrawShapeOfViewportLine, and the result is stored as per-viewport LengthS and
		/// LengthE. As with the arc version, the foreach cast relies on the selection holding only
		/// ArchiBaseLine entities.
		/// </summary>
		private void SetPrintAreaToEntities(Point p1, Point vector1, Point p2, Point vector2, Viewport viewport)
		{
			DbEntities entities = selectEntity.GetEntities();
			uint viewportID = viewport.ViewportID;
			bool retryDefault = false;
			if (entities.Count <= 0)
			{
				return;
			}
			// The strip is centered between the two points, oriented by vector1, which
			// SetRubberXline builds across the first line, and fixed at 100000 wide. Its height is
			// the scaled point distance, such as 0.01 × 5000 = 50.
			Rectangle printArea = default(Rectangle);
			Point middle = (p1 + p2) * 0.5;
			printArea.Center = viewport.PointToPaper(middle);
			// With paper point revision the orientation is flattened to a unit XY vector with a Z
			// normal; otherwise the paper vector and base plane normal are used unchanged.
			if (viewport.PointReviseOnPaper)
			{
				Point paperVector = viewport.VectorToPaper(vector1);
				printArea.Vector = paperVector.UnitVectorXY();
				printArea.Normal = Point.ZVector;
			}
			else
			{
				printArea.Vector = viewport.VectorToPaper(vector1);
				printArea.Normal = viewport.BasePlaneNormalOnPaper;
			}
			printArea.Width = 100000.0;
			printArea.Height = viewport.TransformScale * p1.Distance(p2);
			foreach (ArchiBaseLine item in entities.Values)
			{
				TextFormatSetting balloonTextFormat = panelShape.BalloonTextFormat;
				item.TextFamilyName = balloonTextFormat.FamilyName;
				item.TextBold = balloonTextFormat.Bold;
				item.TextItalic = balloonTextFormat.Italic;
				item.set_BalloonRadius(viewportID, panelShape.BalloonDiameter * 0.5);
				item.set_BalloonOffsetS(viewportID, panelShape.BalloonOffset);
				item.set_BalloonOffsetE(viewportID, panelShape.BalloonOffset);
				item.set_TextSize(viewportID, balloonTextFormat.TextSize);
				item.set_TextMagnification(viewportID, balloonTextFormat.Magnification);
				item.set_TextSpace(viewportID, balloonTextFormat.Space);
				item.set_TextType(viewportID, StringConvert.ToEnum<ArchiBaseLine.TextTypes>(panelShape.BalloonTypeName));
				Point basePoint = viewport.PointToPaper(item.BasePoint);
				Point shapeVector = viewport.VectorToPaper(item.GetShapeVector(viewport));
				Line line = new Line(basePoint, basePoint + shapeVector);
				Point paperP1 = viewport.PointToPaper(p1);
				Point paperP2 = viewport.PointToPaper(p2);
				Point paperVector1 = viewport.VectorToPaper(vector1);
				Point paperVector2 = viewport.VectorToPaper(vector2);
				Point crossPoint1 = default(Point);
				Point crossPoint2 = default(Point);
				// Balloon flags are updated only when the line crosses both perpendiculars. If
				// either crossing fails, the flags from earlier settings stay as they were.
				if (line.GetCrossPointXY(paperP1, paperP1 + paperVector1, ref crossPoint1) && line.GetCrossPointXY(paperP2, paperP2 + paperVector2, ref crossPoint2))
				{
					// The sign of Point.Valvavan between the p1-to-p2 direction and the line's
					// shape vector decides whether the panel's start and end balloon choices are
					// applied as given or swapped.
					if (Point.Valvavan(paperP2 - paperP1, shapeVector) >= 0.0)
					{
						item.set_ShowBalloonS(viewportID, panelShape.ShowStartBalloon);
						item.set_ShowBalloonE(viewportID, panelShape.ShowEndBalloon);
					}
					else
					{
						item.set_ShowBalloonE(viewportID, panelShape.ShowStartBalloon);
						item.set_ShowBalloonS(viewportID, panelShape.ShowEndBalloon);
					}
				}
				Line drawShape = item.GetDrawShapeOfViewportLine(viewport, printArea, panelShape.IsBaseBalloonCenter, false, ref retryDefault);
				// The line is shown only when GetDrawShapeOfViewportLine did not set retryDefault,
				// the clipped segment has distinct ends, and its direction does not run against
				// the shape vector; anything else hides it in this viewport.
				if (!retryDefault && !drawShape.S.IsNear(drawShape.E) && !(Point.Valvavan(item.GetShapeVector(viewport), drawShape.Vector) < 0.0))
				{
					item.set_ShowShape(viewport.ViewportID, true);
					// Lengths are measured from BasePoint outwards: LengthS along the reversed
					// clipped direction to S, and LengthE along it to E.
					item.set_LengthS(viewport.ViewportID, Point.Valvavan(drawShape.S - item.BasePoint, -drawShape.Vector));
					item.set_LengthE(viewport.ViewportID, Point.Valvavan(drawShape.E - item.BasePoint, drawShape.Vector));
				}
				else
				{
					item.set_ShowShape(viewport.ViewportID, false);
				}
			}
		}

		/// <summary>
		/// Rectangle version: splits the local selection into lines and arcs, converts the
		/// rectangle to paper space once, and clips each entity drawn in the viewport. A rectangle
		/// with near-zero width or height instead hides every drawn line and arc in this viewport.
		/// </summary>
		private void SetPrintAreaToEntities(Rectangle rectangle, Viewport viewport)
		{
			DbEntities lines = new DbEntities();
			DbEntities arcs = new DbEntities();
			// Only local entities are collected here; external ones go through
			// SetPrintAreaToExternalEntities.
			for (int i = 0; i < selectEntity.Count; i++)
			{
				if (selectEntity[i].Entity is ArchiBaseLine)
				{
					lines.Add(selectEntity[i].Entity);
				}
				else if (selectEntity[i].Entity is ArchiBaseLineArc)
				{
					arcs.Add(selectEntity[i].Entity);
				}
			}
			uint viewportID = viewport.ViewportID;
			double width = rectangle.Width;
			if (!Calc.IsNearZero(width))
			{
				double height = rectangle.Height;
				if (!Calc.IsNearZero(height))
				{
					Rectangle paperRectangle = default(Rectangle);
					paperRectangle.Center = viewport.PointToPaper(rectangle.Center);
					paperRectangle.Vector = viewport.VectorToPaper(rectangle.Vector);
					paperRectangle.Normal = viewport.VectorToPaper(rectangle.Normal);
					// Sizes are scaled into paper units; example: a model width of 3000 with
					// TransformScale 0.01 becomes 30.
					paperRectangle.Width = viewport.TransformScale * width;
					paperRectangle.Height = viewport.TransformScale * height;
					foreach (ArchiBaseLine archiBaseLine in lines.Values)
					{
						if (archiBaseLine.IsDraw(viewport))
						{
							SetPrintAreaToEntities_SetLine(paperRectangle, viewport, archiBaseLine);
						}
					}
					foreach (ArchiBaseLineArc archiBaseLineArc in arcs.Values)
					{
						if (archiBaseLineArc.IsDraw(viewport))
						{
							SetPrintAreaToEntities_SetArc(paperRectangle, viewport, archiBaseLineArc);
						}
					}
					return;
				}
			}
			foreach (ArchiBaseLine archiBaseLine2 in lines.Values)
			{
				if (archiBaseLine2.IsDraw(viewport))
				{
					archiBaseLine2.set_ShowShape(viewportID, false);
				}
			}
			foreach (ArchiBaseLineArc archiBaseLineArc2 in arcs.Values)
			{
				if (archiBaseLineArc2.IsDraw(viewport))
				{
					archiBaseLineArc2.set_ShowShape(viewportID, false);
				}
			}
		}

		/// <summary>
		/// Applies the panel format to one local line and clips it to the paper rectangle. Balloon
		/// 1 and 2 come from the top/bottom checkboxes for lines where IsTopBottom is true, and
		/// from left/right otherwise, with the matching X or Y type name. The clip always treats
		/// balloons as measured from center.
		/// </summary>
		private void SetPrintAreaToEntities_SetLine(Rectangle rectangle, Viewport viewport, ArchiBaseLine entity)
		{
			bool retryDefault = false;
			uint viewportID = viewport.ViewportID;
			TextFormatSetting balloonTextFormat = panelShape.BalloonTextFormat;
			entity.TextFamilyName = balloonTextFormat.FamilyName;
			entity.TextBold = balloonTextFormat.Bold;
			entity.TextItalic = balloonTextFormat.Italic;
			entity.set_BalloonRadius(viewportID, panelShape.BalloonDiameter * 0.5);
			entity.set_BalloonOffsetS(viewportID, panelShape.BalloonOffset);
			entity.set_BalloonOffsetE(viewportID, panelShape.BalloonOffset);
			entity.set_TextSize(viewportID, balloonTextFormat.TextSize);
			entity.set_TextMagnification(viewportID, balloonTextFormat.Magnification);
			entity.set_TextSpace(viewportID, balloonTextFormat.Space);
			if (entity.IsTopBottom(viewport))
			{
				entity.set_ShowBalloon1(viewportID, panelShape.ShowTopBalloon);
				entity.set_ShowBalloon2(viewportID, panelShape.ShowBottomBalloon);
				entity.set_TextType(viewportID, StringConvert.ToEnum<ArchiBaseLine.TextTypes>(panelShape.BalloonXTypeName));
			}
			else
			{
				entity.set_ShowBalloon1(viewportID, panelShape.ShowLeftBalloon);
				entity.set_ShowBalloon2(viewportID, panelShape.ShowRightBalloon);
				entity.set_TextType(viewportID, StringConvert.ToEnum<ArchiBaseLine.TextTypes>(panelShape.BalloonYTypeName));
			}
			Line line = entity.GetDrawShapeOfViewportLine(viewport, rectangle, true, false, ref retryDefault);
			// Unlike the two-point path, a clipped segment with coincident ends is not rejected
			// here. Only retryDefault or a reversed direction hides the line.
			if (!retryDefault && !(Point.Valvavan(entity.GetShapeVector(viewport), line.Vector) < 0.0))
			{
				entity.set_ShowShape(viewportID, true);
				entity.set_LengthS(viewportID, Point.Valvavan(line.S - entity.BasePoint, -line.Vector));
				entity.set_LengthE(viewportID, Point.Valvavan(line.E - entity.BasePoint, line.Vector));
				return;
			}
			entity.set_ShowShape(viewportID, false);
		}

		/// <summary>
		/// Trims one local arc to the paper rectangle. The full circle is intersected with the four
		/// rectangle edges, and the crossings are sorted by angle. The arc is then hidden, trimmed
		/// at one crossing, or replaced by the best span between consecutive crossings. Ends cut at
		/// a crossing are pulled back by balloonAngle when their balloon is shown.
		/// </summary>
		private void SetPrintAreaToEntities_SetArc(Rectangle rectangle, Viewport viewport, ArchiBaseLineArc entity)
		{
			uint viewportID = viewport.ViewportID;
			TextFormatSetting balloonTextFormat = panelShape.BalloonTextFormat;
			entity.TextFamilyName = balloonTextFormat.FamilyName;
			entity.TextBold = balloonTextFormat.Bold;
			entity.TextItalic = balloonTextFormat.Italic;
			entity.set_BalloonRadius(viewportID, panelShape.BalloonDiameter * 0.5);
			entity.set_BalloonOffsetS(viewportID, panelShape.BalloonOffset);
			entity.set_BalloonOffsetE(viewportID, panelShape.BalloonOffset);
			entity.set_TextSize(viewportID, balloonTextFormat.TextSize);
			entity.set_TextMagnification(viewportID, balloonTextFormat.Magnification);
			entity.set_TextSpace(viewportID, balloonTextFormat.Space);
			entity.set_TextType(viewportID, StringConvert.ToEnum<ArchiBaseLineArc.TextTypes>(panelShape.BalloonATypeName));
			// The circle and arc are in model coordinates, and the arc uses the arc's current
			// per-viewport start and sweep for this viewport.
			Circle circle = default(Circle);
			circle.Center = entity.BasePoint;
			circle.Vector = entity.Vector;
			circle.Normal = entity.Normal;
			double radius = entity.Radius;
			circle.Radius = radius;
			Arc arc = default(Arc);
			arc.Center = circle.Center;
			arc.Vector = circle.Vector;
			arc.Normal = circle.Normal;
			arc.Radius = radius;
			arc.StartAngle = entity.get_StartAngle(viewportID);
			arc.SweepAngle = entity.get_SweepAngle(viewportID);
			PointArray crossPoints = new PointArray();
			// Each edge runs from corner i to corner i+1, and the last edge wraps from corner 3
			// back to 0. The corners are mapped back to model space and projected onto the base
			// plane along the viewport normal, so the circle is tested in model XY.
			for (int i = 0; i < 4; i++)
			{
				int next = (i == 3) ? 0 : (i + 1);
				Point edgeS = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(i)), viewport.Normal);
				Point edgeE = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(next)), viewport.Normal);
				PointArray points = circle.GetCrossPointXY(edgeS, edgeE);
				if (points == null)
				{
					continue;
				}
				foreach (Point point in points)
				{
					double interpolater = Line.GetProjectInterpolaterXY(edgeS, edgeE, point);
					// A circle hit counts if it lies within the edge (interpolater 0 to 1) or near
					// either corner, so hits exactly at a corner are not lost to rounding.
					if (point.IsNearXY(edgeS) || point.IsNearXY(edgeE) || (interpolater >= 0.0 && interpolater <= 1.0))
					{
						Point crossPoint = point;
						crossPoint.Z = 0.0;
						crossPoints.Add(crossPoint);
					}
				}
			}
			// Duplicates are removed because a hit at a corner is found by both edges meeting
			// there.
			crossPoints.RemoveSamePoint();
			double[] crossAngles = new double[crossPoints.Count];
			for (int j = 0; j < crossPoints.Count; j++)
			{
				crossAngles[j] = Angle.Revise360(circle.GetAngle(crossPoints[j]));
			}
			// Sorted ascending, the angles split the circle into consecutive spans; the
			// multi-crossing branch walks them pairwise.
			Array.Sort(crossAngles);
			double circleLength = viewport.TransformScale * circle.Length();
			double balloonRadius = panelShape.BalloonDiameter * 0.5;
			double balloonAngle = (panelShape.BalloonOffset + balloonRadius) / circleLength * 360.0;
			// topBottomAngle and leftRightAngle are the smallest sweep that can hold the balloons
			// shown for that orientation. Example: both top and bottom shown with balloonAngle 18
			// gives 36.
			double topBottomAngle = 0.0;
			if (panelShape.ShowTopBalloon)
			{
				topBottomAngle = balloonAngle;
			}
			if (panelShape.ShowBottomBalloon)
			{
				topBottomAngle += balloonAngle;
			}
			double leftRightAngle = 0.0;
			if (panelShape.ShowLeftBalloon)
			{
				leftRightAngle = balloonAngle;
			}
			if (panelShape.ShowRightBalloon)
			{
				leftRightAngle += balloonAngle;
			}
			bool trimStart = false;
			bool trimEnd = false;
			// With no crossings the circle is entirely inside or outside the rectangle's edges, so
			// the arc is shown when either of its ends passes the bit 1 test of SpatialXY.
			if (crossAngles.Length == 0)
			{
				bool startInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.S)) & 1) != 0;
				bool endInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.E)) & 1) != 0;
				entity.set_ShowShape(viewportID, startInside || endInside);
			}
			else if (crossAngles.Length == 1)
			{
				entity.set_ShowShape(viewportID, true);
				// The original angles are saved so IsTopBottom can be read with the paper arc's
				// angles applied and the entity restored immediately after.
				double startAngle = entity.get_StartAngle(viewportID);
				double sweepAngle = entity.get_SweepAngle(viewportID);
				Arc paperArc = default(Arc);
				paperArc.Center = viewport.PointToPaper(arc.Center);
				paperArc.Radius = viewport.TransformScale * arc.Radius;
				paperArc.Vector = viewport.VectorToPaper(arc.Vector);
				paperArc.Normal = viewport.VectorToPaper(arc.Normal);
				paperArc.StartAngle = arc.StartAngle;
				paperArc.SweepAngle = arc.SweepAngle;
				entity.set_StartAngle(viewportID, paperArc.StartAngle);
				entity.set_SweepAngle(viewportID, paperArc.SweepAngle);
				bool isTopBottom = entity.IsTopBottom(viewport);
				entity.set_StartAngle(viewportID, startAngle);
				entity.set_SweepAngle(viewportID, sweepAngle);
				bool startInside = ((int)rectangle.SpatialXY(paperArc.S) & 1) != 0;
				bool endInside = ((int)rectangle.SpatialXY(paperArc.E) & 1) != 0;
				// Sweeps from the crossing to the current end, and from the current start to the
				// crossing. Example: start 10, end 100 and crossing 60 give startSweep 40 and
				// endSweep 50.
				double startSweep = Angle.Revise360(entity.get_EndAngle(viewportID) - crossAngles[0]);
				double endSweep = Angle.Revise360(crossAngles[0] - entity.get_StartAngle(viewportID));
				double requiredAngle = isTopBottom ? topBottomAngle : leftRightAngle;
				Point crossPoint = paperArc.GetPointInCircumference(crossAngles[0]);
				bool endIsNearer = paperArc.E.DistanceXY(crossPoint) < paperArc.S.DistanceXY(crossPoint);
				// When the start is inside and the end is outside, or the end is nearer the
				// crossing, the start is kept and the sweep is cut to endSweep. When the end is
				// inside instead, the start moves to the crossing. In either case a remaining
				// sweep below the balloon requirement hides the arc.
				if (startInside && (!endInside || endIsNearer))
				{
					if (endSweep >= requiredAngle)
					{
						entity.set_SweepAngle(viewportID, endSweep);
						trimEnd = true;
					}
					else
					{
						entity.set_ShowShape(viewportID, false);
					}
				}
				else if (endInside && startSweep >= requiredAngle)
				{
					entity.set_StartAngle(viewportID, crossAngles[0]);
					trimStart = true;
				}
				else
				{
					entity.set_ShowShape(viewportID, false);
				}
			}
			else
			{
				// For two or more crossings, each pair (k, next) gives two candidate spans. arc2
				// runs from crossing k to the next one; arc1 runs from the next crossing round to
				// k. The best span inside the rectangle replaces the arc. Example: crossings 30
				// and 120 give arc2 from 30 with sweep 90, and arc1 from 120 with sweep
				// Revise360(30 - 120).
				bool showShape = true;
				bool found = false;
				bool foundCrossOver = false;
				double newStartAngle = entity.get_StartAngle(viewportID);
				double newSweepAngle = entity.get_SweepAngle(viewportID);
				double bestSweepAngle = 0.0;
				double bestDistance = 0.0;
				for (int k = 0; k < crossAngles.Length; k++)
				{
					int next = (k == crossAngles.Length - 1) ? 0 : (k + 1);
					Arc paperArc = default(Arc);
					paperArc.Center = viewport.PointToPaper(arc.Center);
					paperArc.Radius = viewport.TransformScale * arc.Radius;
					paperArc.Vector = viewport.VectorToPaper(arc.Vector);
					paperArc.Normal = viewport.VectorToPaper(arc.Normal);
					paperArc.StartAngle = arc.StartAngle;
					paperArc.SweepAngle = arc.SweepAngle;
					Arc arc1 = paperArc;
					arc1.StartAngle = crossAngles[next];
					arc1.SweepAngle = Angle.Revise360(crossAngles[k] - crossAngles[next]);
					bool crossOver1 = paperArc.IsCrossOverLine(arc1);
					double distance1 = arc1.Middle.DistanceXY(paperArc.Middle);
					Arc arc2 = arc1;
					arc2.StartAngle = crossAngles[k];
					arc2.SweepAngle = Angle.Revise360(crossAngles[next] - crossAngles[k]);
					bool crossOver2 = paperArc.IsCrossOverLine(arc2);
					double distance2 = arc2.Middle.DistanceXY(paperArc.Middle);
					// When both paper ends report bit 2 of SpatialXY, the actual arc (not the full
					// circle) is tested against the four edges. If it touches none, both crossOver
					// flags are cleared, so crossing status gives no preference in the choice
					// below.
					if (((int)rectangle.SpatialXY(paperArc.S) & 2) != 0 && ((int)rectangle.SpatialXY(paperArc.E) & 2) != 0)
					{
						bool crossed = false;
						for (int l = 0; l < 4 && !crossed; l++)
						{
							int nextEdge = (l == 3) ? 0 : (l + 1);
							Point edgeS = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(l)), viewport.Normal);
							Point edgeE = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(nextEdge)), viewport.Normal);
							PointArray points = arc.GetCrossPointXY(edgeS, edgeE);
							if (points == null)
							{
								continue;
							}
							foreach (Point point in points)
							{
								double interpolater = Line.GetProjectInterpolaterXY(edgeS, edgeE, point);
								if (point.IsNearXY(edgeS) || point.IsNearXY(edgeE) || (interpolater >= 0.0 && interpolater <= 1.0))
								{
									crossed = true;
									break;
								}
							}
						}
						if (!crossed)
						{
							crossOver1 = false;
							crossOver2 = false;
						}
					}
					// IsTopBottom is evaluated with arc1's angles applied, because the orientation
					// used for the balloon requirement depends on the candidate span; the saved
					// angles are restored right after.
					double savedStartAngle = entity.get_StartAngle(viewportID);
					double savedSweepAngle = entity.get_SweepAngle(viewportID);
					entity.set_StartAngle(viewportID, arc1.StartAngle);
					entity.set_SweepAngle(viewportID, arc1.SweepAngle);
					bool isTopBottom = entity.IsTopBottom(viewport);
					entity.set_StartAngle(viewportID, savedStartAngle);
					entity.set_SweepAngle(viewportID, savedSweepAngle);
					// A candidate counts as inside when its midpoint passes bit 1. It is then
					// demoted if any of the four circle points furthest along the rectangle's axes
					// lies within the candidate and reports bit 2.
					bool inside1 = ((int)rectangle.SpatialXY(arc1.Middle) & 1) != 0;
					if (inside1)
					{
						Point[] directions = new Point[4]
						{
							Point.Cross(arc1.Normal, rectangle.Vector).UnitVector(),
							Point.Cross(arc1.Normal, rectangle.YVector).UnitVector(),
							Point.Cross(arc1.Normal, -rectangle.Vector).UnitVector(),
							Point.Cross(arc1.Normal, -rectangle.YVector).UnitVector()
						};
						for (int m = 0; m < directions.Length; m++)
						{
							Point point = arc1.Center + directions[m] * arc1.Radius;
							// Angles below the start are lifted by 360 so the range test works for
							// spans that pass through zero; example: start 300, point at 10
							// becomes 370.
							double angle = Angle.Revise360(arc1.GetAngle(point));
							if (angle < arc1.StartAngle)
							{
								angle += 360.0;
							}
							if (Angle.IsInRange(arc1.StartAngle, arc1.SweepAngle, angle) && ((int)rectangle.SpatialXY(point) & 2) != 0)
							{
								inside1 = false;
							}
						}
					}
					bool inside2 = ((int)rectangle.SpatialXY(arc2.Middle) & 1) != 0;
					if (inside2)
					{
						Point[] directions2 = new Point[4]
						{
							Point.Cross(arc2.Normal, rectangle.Vector).UnitVector(),
							Point.Cross(arc2.Normal, rectangle.YVector).UnitVector(),
							Point.Cross(arc2.Normal, -rectangle.Vector).UnitVector(),
							Point.Cross(arc2.Normal, -rectangle.YVector).UnitVector()
						};
						for (int n = 0; n < directions2.Length; n++)
						{
							Point point = arc2.Center + directions2[n] * arc2.Radius;
							double angle = Angle.Revise360(arc2.GetAngle(point));
							if (angle < arc2.StartAngle)
							{
								angle += 360.0;
							}
							if (Angle.IsInRange(arc2.StartAngle, arc2.SweepAngle, angle) && ((int)rectangle.SpatialXY(point) & 2) != 0)
							{
								inside2 = false;
							}
						}
					}
					double requiredAngle = isTopBottom ? topBottomAngle : leftRightAngle;
					if (inside1)
					{
						double sweep1 = arc1.SweepAngle;
						// The candidate must reach the balloon requirement. It then wins if
						// nothing was chosen yet, if it crosses over while the current choice does
						// not, or, with equal cross-over status, if its sweep is above the best
						// minus 0.5 or within 1.0 of it with a closer midpoint. Example: best 90
						// and candidate 89.8 replaces it.
						if (sweep1 >= requiredAngle && (!found || (crossOver1 && !foundCrossOver) || (crossOver1 == foundCrossOver && (sweep1 > bestSweepAngle - 0.5 || (Calc.IsNearValue(sweep1, bestSweepAngle, 1.0) && distance1 < bestDistance)))))
						{
							newStartAngle = arc1.StartAngle;
							newSweepAngle = sweep1;
							trimStart = true;
							trimEnd = true;
							found = true;
							showShape = true;
							bestSweepAngle = sweep1;
							bestDistance = distance1;
							foundCrossOver = crossOver1;
						}
					}
					if (inside2)
					{
						double sweep2 = arc2.SweepAngle;
						if (sweep2 >= requiredAngle && (!found || (crossOver2 && !foundCrossOver) || (crossOver2 == foundCrossOver && (sweep2 > bestSweepAngle - 0.5 || (Calc.IsNearValue(sweep2, bestSweepAngle, 1.0) && distance2 < bestDistance)))))
						{
							newStartAngle = arc2.StartAngle;
							newSweepAngle = sweep2;
							trimStart = true;
							trimEnd = true;
							found = true;
							showShape = true;
							bestSweepAngle = sweep2;
							bestDistance = distance2;
							foundCrossOver = crossOver2;
						}
					}
					// Until a span is chosen, visibility falls back to whether an arc end is
					// inside. This is recomputed on every pass, so the last pass decides when no
					// candidate ever qualifies.
					if (!found && !(inside1 && inside2))
					{
						bool startInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.S)) & 1) != 0;
						bool endInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.E)) & 1) != 0;
						showShape = startInside || endInside;
					}
				}
				// When no span was chosen, the arc keeps its original start and sweep and only its
				// visibility changes.
				entity.set_ShowShape(viewportID, showShape);
				entity.set_StartAngle(viewportID, newStartAngle);
				entity.set_SweepAngle(viewportID, newSweepAngle);
			}
			// Balloon 1 and 2 are set from the orientation after the final angles are written, so
			// the top/bottom or left/right choice reflects the trimmed arc.
			if (entity.IsTopBottom(viewport))
			{
				entity.set_ShowBalloon1(viewportID, panelShape.ShowTopBalloon);
				entity.set_ShowBalloon2(viewportID, panelShape.ShowBottomBalloon);
			}
			else
			{
				entity.set_ShowBalloon1(viewportID, panelShape.ShowLeftBalloon);
				entity.set_ShowBalloon2(viewportID, panelShape.ShowRightBalloon);
			}
			// Only ends actually cut at a crossing are pulled back by balloonAngle; an end left at
			// its original position keeps its angle even when its balloon is shown.
			if (entity.get_ShowShape(viewportID))
			{
				if (entity.get_ShowBalloonS(viewportID) && trimStart)
				{
					entity.set_StartAngle(viewportID, entity.get_StartAngle(viewportID) + balloonAngle);
				}
				if (entity.get_ShowBalloonE(viewportID) && trimEnd)
				{
					entity.set_EndAngle(viewportID, entity.get_EndAngle(viewportID) - balloonAngle);
				}
			}
		}

		/// <summary>
		/// External version of the arc angle write. The same math as the local version is stored in
		/// the ExternalArchiBaseLineSetting for each arc's EntityKey on the viewport entity. A
		/// missing setting is created from the arc's defaults. Nothing happens when the viewport
		/// entity cannot be found or no external arc is selected.
		/// </summary>
		private void SetPrintAreaToExternalEntities(Point startVector, double sweepAngle, Viewport viewport)
		{
			List<DbEntity> list = new List<DbEntity>();
			for (int i = 0; i < selectEntity.ExternalCount; i++)
			{
				if (selectEntity.GetSelectedExternalEntity(i).Entity is ArchiBaseLineArc)
				{
					list.Add(selectEntity.GetSelectedExternalEntity(i).Entity);
				}
			}
			ValleLia.Entities.Drawing.Viewport viewportEntity = FindEntity(viewport.ID) as ValleLia.Entities.Drawing.Viewport;
			if (viewportEntity == null || list.Count <= 0)
			{
				return;
			}
			foreach (ArchiBaseLineArc item in list)
			{
				ExternalArchiBaseLineSettings externalArchiBaseLineSettings = viewportEntity.ExternalArchiBaseLineSettings;
				ExternalArchiBaseLineSetting setting = externalArchiBaseLineSettings[item.EntityKey];
				if (setting == null)
				{
					setting = item.CreateDefautExternalArchiBaseLineSetting();
				}
				Circle circle = default(Circle);
				// The center includes ExternalBasePoint, matching the plane center used when the
				// angle picker was set up.
				circle.Center = item.BasePoint + item.ExternalBasePoint;
				circle.Vector = item.Vector;
				circle.Normal = item.Normal;
				circle.Radius = item.Radius;
				double circleLength = viewport.TransformScale * circle.Length();
				double balloonRadius = panelShape.BalloonDiameter * 0.5;
				double balloonAngle = (panelShape.BalloonOffset + balloonRadius) / circleLength * 360.0;
				double minimumAngle = 0.0;
				if (panelShape.IsBaseBalloonCenter)
				{
					if (panelShape.ShowStartBalloon)
					{
						minimumAngle = balloonAngle;
					}
					if (panelShape.ShowEndBalloon)
					{
						minimumAngle += balloonAngle;
					}
				}
				if (System.Math.Abs(sweepAngle) < minimumAngle)
				{
					setting.ShowShape = false;
				}
				else
				{
					if (sweepAngle >= 0.0)
					{
						Point startPoint = circle.Center + startVector;
						setting.StartAngle = Angle.Revise360(circle.GetAngle(startPoint));
						setting.SweepAngle = sweepAngle;
						setting.ShowBalloonS = panelShape.ShowStartBalloon;
						if (setting.ShowBalloonS && panelShape.IsBaseBalloonCenter)
						{
							setting.StartAngle += balloonAngle;
						}
						setting.ShowBalloonE = panelShape.ShowEndBalloon;
						if (setting.ShowBalloonE && panelShape.IsBaseBalloonCenter)
						{
							setting.EndAngle -= balloonAngle;
						}
					}
					else
					{
						Point startPoint2 = circle.Center + startVector;
						setting.StartAngle = Angle.Revise360(Angle.Revise360(circle.GetAngle(startPoint2)) + sweepAngle);
						setting.SweepAngle = 0.0 - sweepAngle;
						setting.ShowBalloonS = panelShape.ShowEndBalloon;
						if (setting.ShowBalloonS && panelShape.IsBaseBalloonCenter)
						{
							setting.StartAngle += balloonAngle;
						}
						setting.ShowBalloonE = panelShape.ShowStartBalloon;
						if (setting.ShowBalloonE && panelShape.IsBaseBalloonCenter)
						{
							setting.EndAngle -= balloonAngle;
						}
					}
					setting.ShowShape = true;
				}
				// The setting is added under the entity key and the collection is assigned back to
				// the viewport entity, so each arc's change is written through that property.
				externalArchiBaseLineSettings.Add(item.EntityKey, setting);
				viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
			}
		}

		/// <summary>
		/// External version of the two-point line write. It builds the same strip as the local
		/// version, sets balloon flags from the crossing test, and clips through
		/// GetDrawShapeOfViewportLine. It stores the settings once after the balloon flags and
		/// again after the lengths.
		/// </summary>
		private void SetPrintAreaToExternalEntities(Point p1, Point vector1, Point p2, Point vector2, Viewport viewport)
		{
			bool retryDefault = false;
			List<DbEntity> list = new List<DbEntity>();
			for (int i = 0; i < selectEntity.ExternalCount; i++)
			{
				if (selectEntity.GetSelectedExternalEntity(i).Entity is ArchiBaseLine)
				{
					list.Add(selectEntity.GetSelectedExternalEntity(i).Entity);
				}
			}
			ValleLia.Entities.Drawing.Viewport viewportEntity = FindEntity(viewport.ID) as ValleLia.Entities.Drawing.Viewport;
			if (viewportEntity == null || list.Count <= 0)
			{
				return;
			}
			Rectangle printArea = default(Rectangle);
			Point middle = (p1 + p2) * 0.5;
			printArea.Center = viewport.PointToPaper(middle);
			if (viewport.PointReviseOnPaper)
			{
				Point paperVector = viewport.VectorToPaper(vector1);
				printArea.Vector = paperVector.UnitVectorXY();
				printArea.Normal = Point.ZVector;
			}
			else
			{
				printArea.Vector = viewport.VectorToPaper(vector1);
				printArea.Normal = viewport.BasePlaneNormalOnPaper;
			}
			printArea.Width = 100000.0;
			printArea.Height = viewport.TransformScale * p1.Distance(p2);
			foreach (ArchiBaseLine item in list)
			{
				ExternalArchiBaseLineSettings externalArchiBaseLineSettings = viewportEntity.ExternalArchiBaseLineSettings;
				ExternalArchiBaseLineSetting setting = externalArchiBaseLineSettings[item.EntityKey];
				if (setting == null)
				{
					setting = item.CreateDefautExternalArchiBaseLineSetting();
				}
				// The line's position on paper includes ExternalBasePoint, so the crossing test
				// uses where the external line appears in this drawing.
				Point basePoint = viewport.PointToPaper(item.BasePoint + item.ExternalBasePoint);
				Point shapeVector = viewport.VectorToPaper(item.GetShapeVector(viewport));
				Line line = new Line(basePoint, basePoint + shapeVector);
				Point paperP1 = viewport.PointToPaper(p1);
				Point paperP2 = viewport.PointToPaper(p2);
				Point paperVector1 = viewport.VectorToPaper(vector1);
				Point paperVector2 = viewport.VectorToPaper(vector2);
				Point crossPoint1 = default(Point);
				Point crossPoint2 = default(Point);
				if (line.GetCrossPointXY(paperP1, paperP1 + paperVector1, ref crossPoint1) && line.GetCrossPointXY(paperP2, paperP2 + paperVector2, ref crossPoint2))
				{
					if (Point.Valvavan(paperP2 - paperP1, shapeVector) >= 0.0)
					{
						setting.ShowBalloonS = panelShape.ShowStartBalloon;
						setting.ShowBalloonE = panelShape.ShowEndBalloon;
					}
					else
					{
						setting.ShowBalloonE = panelShape.ShowStartBalloon;
						setting.ShowBalloonS = panelShape.ShowEndBalloon;
					}
				}
				externalArchiBaseLineSettings.Add(item.EntityKey, setting);
				viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
				Line drawShape = item.GetDrawShapeOfViewportLine(viewport, printArea, panelShape.IsBaseBalloonCenter, false, ref retryDefault);
				// Visibility follows the same three conditions as the local two-point path, but
				// the result goes into the external setting rather than the entity.
				if (!retryDefault && !drawShape.S.IsNear(drawShape.E) && !(Point.Valvavan(item.GetShapeVector(viewport), drawShape.Vector) < 0.0))
				{
					setting.ShowShape = true;
					setting.LengthS = Point.Valvavan(drawShape.S - item.BasePoint, -drawShape.Vector);
					setting.LengthE = Point.Valvavan(drawShape.E - item.BasePoint, drawShape.Vector);
				}
				else
				{
					setting.ShowShape = false;
				}
				externalArchiBaseLineSettings.Add(item.EntityKey, setting);
				viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
			}
		}

		/// <summary>
		/// External version of the rectangle write. Each external line or arc is tested with IsDraw
		/// inside BeginExternal/EndExternal, using the viewport of its reference. Entities without
		/// a reference item are skipped. A degenerate rectangle hides every drawn one.
		/// </summary>
		private void SetPrintAreaToExternalEntities(Rectangle rectangle, Viewport viewport)
		{
			List<DbEntity> list = new List<DbEntity>();
			List<DbEntity> arcEntities = new List<DbEntity>();
			for (int i = 0; i < selectEntity.ExternalCount; i++)
			{
				if (selectEntity.GetSelectedExternalEntity(i).Entity is ArchiBaseLine)
				{
					list.Add(selectEntity.GetSelectedExternalEntity(i).Entity);
				}
				else if (selectEntity.GetSelectedExternalEntity(i).Entity is ArchiBaseLineArc)
				{
					arcEntities.Add(selectEntity.GetSelectedExternalEntity(i).Entity);
				}
			}
			double width = rectangle.Width;
			if (!Calc.IsNearZero(width))
			{
				double height = rectangle.Height;
				if (!Calc.IsNearZero(height))
				{
					Rectangle paperRectangle = default(Rectangle);
					paperRectangle.Center = viewport.PointToPaper(rectangle.Center);
					paperRectangle.Vector = viewport.VectorToPaper(rectangle.Vector);
					paperRectangle.Normal = viewport.VectorToPaper(rectangle.Normal);
					paperRectangle.Width = viewport.TransformScale * width;
					paperRectangle.Height = viewport.TransformScale * height;
					foreach (ArchiBaseLine item in list)
					{
						ExternalReferenceSetting.Item referenceItem = base.ExternalReferenceSetting.Find(item.ExternalID);
						if (referenceItem != null)
						{
							// BeginExternal switches the viewport to the reference viewport
							// context for the IsDraw test, and EndExternal switches it back before
							// any clipping, which runs in this viewport.
							viewport.BeginExternal(item.Database.Viewports[referenceItem.ReferenceViewportID], referenceItem);
							bool isDraw = item.IsDraw(viewport);
							viewport.EndExternal();
							if (isDraw)
							{
								SetPrintAreaToExternalEntities_SetLine(paperRectangle, viewport, item);
							}
						}
					}
					foreach (ArchiBaseLineArc archiBaseLineArc in arcEntities)
					{
						ExternalReferenceSetting.Item referenceItem2 = base.ExternalReferenceSetting.Find(archiBaseLineArc.ExternalID);
						if (referenceItem2 != null)
						{
							viewport.BeginExternal(archiBaseLineArc.Database.Viewports[referenceItem2.ReferenceViewportID], referenceItem2);
							bool isDraw2 = archiBaseLineArc.IsDraw(viewport);
							viewport.EndExternal();
							if (isDraw2)
							{
								SetPrintAreaToExternalEntities_SetArc(paperRectangle, viewport, archiBaseLineArc);
							}
						}
					}
					return;
				}
			}
			// The viewport entity is looked up only for the degenerate-rectangle case; the
			// clipping helpers look it up themselves.
			ValleLia.Entities.Drawing.Viewport viewportEntity = FindEntity(viewport.ID) as ValleLia.Entities.Drawing.Viewport;
			if (viewportEntity == null)
			{
				return;
			}
			foreach (ArchiBaseLine item4 in list)
			{
				ExternalReferenceSetting.Item referenceItem3 = base.ExternalReferenceSetting.Find(item4.ExternalID);
				if (referenceItem3 != null)
				{
					viewport.BeginExternal(item4.Database.Viewports[referenceItem3.ReferenceViewportID], referenceItem3);
					bool isDraw3 = item4.IsDraw(viewport);
					viewport.EndExternal();
					if (isDraw3)
					{
						ExternalArchiBaseLineSettings externalArchiBaseLineSettings = viewportEntity.ExternalArchiBaseLineSettings;
						ExternalArchiBaseLineSetting externalArchiBaseLineSetting = externalArchiBaseLineSettings[item4.EntityKey];
						if (externalArchiBaseLineSetting == null)
						{
							externalArchiBaseLineSetting = item4.CreateDefautExternalArchiBaseLineSetting();
						}
						externalArchiBaseLineSetting.ShowShape = false;
						externalArchiBaseLineSettings.Add(item4.EntityKey, externalArchiBaseLineSetting);
						viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
					}
				}
			}
			foreach (ArchiBaseLineArc item6 in arcEntities)
			{
				ExternalReferenceSetting.Item referenceItem4 = base.ExternalReferenceSetting.Find(item6.ExternalID);
				if (referenceItem4 != null)
				{
					viewport.BeginExternal(item6.Database.Viewports[referenceItem4.ReferenceViewportID], referenceItem4);
					bool isDraw4 = item6.IsDraw(viewport);
					viewport.EndExternal();
					if (isDraw4)
					{
						ExternalArchiBaseLineSettings externalArchiBaseLineSettings2 = viewportEntity.ExternalArchiBaseLineSettings;
						ExternalArchiBaseLineSetting externalArchiBaseLineSetting2 = externalArchiBaseLineSettings2[item6.EntityKey];
						if (externalArchiBaseLineSetting2 == null)
						{
							externalArchiBaseLineSetting2 = item6.CreateDefautExternalArchiBaseLineSetting();
						}
						externalArchiBaseLineSetting2.ShowShape = false;
						externalArchiBaseLineSettings2.Add(item6.EntityKey, externalArchiBaseLineSetting2);
						viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings2;
					}
				}
			}
		}

		/// <summary>
		/// Clips one external line to the paper rectangle and stores the result in its external
		/// setting. The reversed flag from GetShapeVector decides whether the top/left choice goes
		/// to balloon S or E, so the panel choices follow the line's displayed direction.
		/// </summary>
		private void SetPrintAreaToExternalEntities_SetLine(Rectangle rectangle, Viewport viewport, ArchiBaseLine entity)
		{
			bool retryDefault = false;
			ValleLia.Entities.Drawing.Viewport viewportEntity = FindEntity(viewport.ID) as ValleLia.Entities.Drawing.Viewport;
			if (viewportEntity == null)
			{
				return;
			}
			ExternalArchiBaseLineSettings externalArchiBaseLineSettings = viewportEntity.ExternalArchiBaseLineSettings;
			ExternalArchiBaseLineSetting externalArchiBaseLineSetting = externalArchiBaseLineSettings[entity.EntityKey];
			if (externalArchiBaseLineSetting == null)
			{
				externalArchiBaseLineSetting = entity.CreateDefautExternalArchiBaseLineSetting();
			}
			bool reversed = false;
			entity.GetShapeVector(viewport, ref reversed);
			if (entity.IsTopBottom(viewport))
			{
				if (reversed)
				{
					externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowTopBalloon;
					externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowBottomBalloon;
				}
				else
				{
					externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowTopBalloon;
					externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowBottomBalloon;
				}
			}
			else if (reversed)
			{
				externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowLeftBalloon;
				externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowRightBalloon;
			}
			else
			{
				externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowLeftBalloon;
				externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowRightBalloon;
			}
			// The balloon flags are stored before the clip, then the setting is stored again with
			// the visibility and lengths.
			externalArchiBaseLineSettings.Add(entity.EntityKey, externalArchiBaseLineSetting);
			viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
			Line line = entity.GetDrawShapeOfViewportLine(viewport, rectangle, true, false, ref retryDefault);
			if (!retryDefault && !(Point.Valvavan(entity.GetShapeVector(viewport), line.Vector) < 0.0))
			{
				externalArchiBaseLineSetting.ShowShape = true;
				externalArchiBaseLineSetting.LengthS = Point.Valvavan(line.S - entity.BasePoint, -line.Vector);
				externalArchiBaseLineSetting.LengthE = Point.Valvavan(line.E - entity.BasePoint, line.Vector);
			}
			else
			{
				externalArchiBaseLineSetting.ShowShape = false;
			}
			externalArchiBaseLineSettings.Add(entity.EntityKey, externalArchiBaseLineSetting);
			viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
		}

		/// <summary>
		/// External version of the arc rectangle trim. It follows the local algorithm step for
		/// step, but reads and writes start, sweep and visibility on the external setting. The
		/// temporary angles are stored into the viewport's settings before each IsTopBottom call.
		/// Balloon S and E come from the orientation and reversed flag, as for external lines.
		/// </summary>
		private void SetPrintAreaToExternalEntities_SetArc(Rectangle rectangle, Viewport viewport, ArchiBaseLineArc entity)
		{
			ValleLia.Entities.Drawing.Viewport viewportEntity = FindEntity(viewport.ID) as ValleLia.Entities.Drawing.Viewport;
			if (viewportEntity == null)
			{
				return;
			}
			ExternalArchiBaseLineSettings externalArchiBaseLineSettings = viewportEntity.ExternalArchiBaseLineSettings;
			ExternalArchiBaseLineSetting externalArchiBaseLineSetting = externalArchiBaseLineSettings[entity.EntityKey];
			if (externalArchiBaseLineSetting == null)
			{
				externalArchiBaseLineSetting = entity.CreateDefautExternalArchiBaseLineSetting();
			}
			Circle circle = default(Circle);
			circle.Center = entity.BasePoint + entity.ExternalBasePoint;
			circle.Vector = entity.Vector;
			circle.Normal = entity.Normal;
			double radius = entity.Radius;
			circle.Radius = radius;
			Arc arc = default(Arc);
			arc.Center = circle.Center;
			arc.Vector = circle.Vector;
			arc.Normal = circle.Normal;
			arc.Radius = radius;
			// The arc's angles come from the external setting, not from the entity, since the
			// per-viewport trim of an external arc lives there.
			arc.StartAngle = externalArchiBaseLineSetting.StartAngle;
			arc.SweepAngle = externalArchiBaseLineSetting.SweepAngle;
			PointArray crossPoints = new PointArray();
			for (int i = 0; i < 4; i++)
			{
				int next = (i == 3) ? 0 : (i + 1);
				Point edgeS = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(i)), viewport.Normal);
				Point edgeE = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(next)), viewport.Normal);
				PointArray points = circle.GetCrossPointXY(edgeS, edgeE);
				if (points == null)
				{
					continue;
				}
				foreach (Point point in points)
				{
					double interpolater = Line.GetProjectInterpolaterXY(edgeS, edgeE, point);
					if (point.IsNearXY(edgeS) || point.IsNearXY(edgeE) || (interpolater >= 0.0 && interpolater <= 1.0))
					{
						Point crossPoint = point;
						crossPoint.Z = 0.0;
						crossPoints.Add(crossPoint);
					}
				}
			}
			crossPoints.RemoveSamePoint();
			double[] crossAngles = new double[crossPoints.Count];
			for (int j = 0; j < crossPoints.Count; j++)
			{
				crossAngles[j] = Angle.Revise360(circle.GetAngle(crossPoints[j]));
			}
			Array.Sort(crossAngles);
			double circleLength = viewport.TransformScale * circle.Length();
			double balloonRadius = panelShape.BalloonDiameter * 0.5;
			double balloonAngle = (panelShape.BalloonOffset + balloonRadius) / circleLength * 360.0;
			double topBottomAngle = 0.0;
			if (panelShape.ShowTopBalloon)
			{
				topBottomAngle = balloonAngle;
			}
			if (panelShape.ShowBottomBalloon)
			{
				topBottomAngle += balloonAngle;
			}
			double leftRightAngle = 0.0;
			if (panelShape.ShowLeftBalloon)
			{
				leftRightAngle = balloonAngle;
			}
			if (panelShape.ShowRightBalloon)
			{
				leftRightAngle += balloonAngle;
			}
			bool trimStart = false;
			bool trimEnd = false;
			if (crossAngles.Length == 0)
			{
				bool startInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.S)) & 1) != 0;
				bool endInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.E)) & 1) != 0;
				externalArchiBaseLineSetting.ShowShape = startInside || endInside;
			}
			else if (crossAngles.Length == 1)
			{
				externalArchiBaseLineSetting.ShowShape = true;
				double startAngle = externalArchiBaseLineSetting.StartAngle;
				double sweepAngle = externalArchiBaseLineSetting.SweepAngle;
				Arc paperArc = default(Arc);
				paperArc.Center = viewport.PointToPaper(arc.Center);
				paperArc.Radius = viewport.TransformScale * arc.Radius;
				paperArc.Vector = viewport.VectorToPaper(arc.Vector);
				paperArc.Normal = viewport.VectorToPaper(arc.Normal);
				paperArc.StartAngle = arc.StartAngle;
				paperArc.SweepAngle = arc.SweepAngle;
				externalArchiBaseLineSetting.StartAngle = paperArc.StartAngle;
				externalArchiBaseLineSetting.SweepAngle = paperArc.SweepAngle;
				// The paper angles are stored into the viewport entity before IsTopBottom. The
				// restored angles are written back only when the setting is stored again after the
				// crossing analysis.
				externalArchiBaseLineSettings.Add(entity.EntityKey, externalArchiBaseLineSetting);
				viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
				bool isTopBottom = entity.IsTopBottom(viewport);
				externalArchiBaseLineSetting.StartAngle = startAngle;
				externalArchiBaseLineSetting.SweepAngle = sweepAngle;
				bool startInside = ((int)rectangle.SpatialXY(paperArc.S) & 1) != 0;
				bool endInside = ((int)rectangle.SpatialXY(paperArc.E) & 1) != 0;
				double startSweep = Angle.Revise360(externalArchiBaseLineSetting.EndAngle - crossAngles[0]);
				double endSweep = Angle.Revise360(crossAngles[0] - externalArchiBaseLineSetting.StartAngle);
				double requiredAngle = isTopBottom ? topBottomAngle : leftRightAngle;
				Point crossPoint = paperArc.GetPointInCircumference(crossAngles[0]);
				bool endIsNearer = paperArc.E.DistanceXY(crossPoint) < paperArc.S.DistanceXY(crossPoint);
				if (startInside && (!endInside || endIsNearer))
				{
					if (endSweep >= requiredAngle)
					{
						externalArchiBaseLineSetting.SweepAngle = endSweep;
						trimEnd = true;
					}
					else
					{
						externalArchiBaseLineSetting.ShowShape = false;
					}
				}
				else if (endInside && startSweep >= requiredAngle)
				{
					externalArchiBaseLineSetting.StartAngle = crossAngles[0];
					trimStart = true;
				}
				else
				{
					externalArchiBaseLineSetting.ShowShape = false;
				}
			}
			else
			{
				bool showShape = true;
				bool found = false;
				bool foundCrossOver = false;
				double newStartAngle = externalArchiBaseLineSetting.StartAngle;
				double newSweepAngle = externalArchiBaseLineSetting.SweepAngle;
				double bestSweepAngle = 0.0;
				double bestDistance = 0.0;
				for (int k = 0; k < crossAngles.Length; k++)
				{
					int next = (k == crossAngles.Length - 1) ? 0 : (k + 1);
					Arc paperArc = default(Arc);
					paperArc.Center = viewport.PointToPaper(arc.Center);
					paperArc.Radius = viewport.TransformScale * arc.Radius;
					paperArc.Vector = viewport.VectorToPaper(arc.Vector);
					paperArc.Normal = viewport.VectorToPaper(arc.Normal);
					paperArc.StartAngle = arc.StartAngle;
					paperArc.SweepAngle = arc.SweepAngle;
					Arc arc1 = paperArc;
					arc1.StartAngle = crossAngles[next];
					arc1.SweepAngle = Angle.Revise360(crossAngles[k] - crossAngles[next]);
					bool crossOver1 = paperArc.IsCrossOverLine(arc1);
					double distance1 = arc1.Middle.DistanceXY(paperArc.Middle);
					Arc arc2 = arc1;
					arc2.StartAngle = crossAngles[k];
					arc2.SweepAngle = Angle.Revise360(crossAngles[next] - crossAngles[k]);
					bool crossOver2 = paperArc.IsCrossOverLine(arc2);
					double distance2 = arc2.Middle.DistanceXY(paperArc.Middle);
					if (((int)rectangle.SpatialXY(paperArc.S) & 2) != 0 && ((int)rectangle.SpatialXY(paperArc.E) & 2) != 0)
					{
						bool crossed = false;
						for (int l = 0; l < 4 && !crossed; l++)
						{
							int nextEdge = (l == 3) ? 0 : (l + 1);
							Point edgeS = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(l)), viewport.Normal);
							Point edgeE = Plane.Project(Point.Empty, viewport.BasePlaneNormal, viewport.PointToModel(rectangle.get_Edge(nextEdge)), viewport.Normal);
							PointArray points = arc.GetCrossPointXY(edgeS, edgeE);
							if (points == null)
							{
								continue;
							}
							foreach (Point point in points)
							{
								double interpolater = Line.GetProjectInterpolaterXY(edgeS, edgeE, point);
								if (point.IsNearXY(edgeS) || point.IsNearXY(edgeE) || (interpolater >= 0.0 && interpolater <= 1.0))
								{
									crossed = true;
									break;
								}
							}
						}
						if (!crossed)
						{
							crossOver1 = false;
							crossOver2 = false;
						}
					}
					double savedStartAngle = externalArchiBaseLineSetting.StartAngle;
					double savedSweepAngle = externalArchiBaseLineSetting.SweepAngle;
					externalArchiBaseLineSetting.StartAngle = arc1.StartAngle;
					externalArchiBaseLineSetting.SweepAngle = arc1.SweepAngle;
					externalArchiBaseLineSettings.Add(entity.EntityKey, externalArchiBaseLineSetting);
					viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
					bool isTopBottom = entity.IsTopBottom(viewport);
					externalArchiBaseLineSetting.StartAngle = savedStartAngle;
					externalArchiBaseLineSetting.SweepAngle = savedSweepAngle;
					bool inside1 = ((int)rectangle.SpatialXY(arc1.Middle) & 1) != 0;
					if (inside1)
					{
						Point[] directions = new Point[4]
						{
							Point.Cross(arc1.Normal, rectangle.Vector).UnitVector(),
							Point.Cross(arc1.Normal, rectangle.YVector).UnitVector(),
							Point.Cross(arc1.Normal, -rectangle.Vector).UnitVector(),
							Point.Cross(arc1.Normal, -rectangle.YVector).UnitVector()
						};
						for (int m = 0; m < directions.Length; m++)
						{
							Point point = arc1.Center + directions[m] * arc1.Radius;
							double angle = Angle.Revise360(arc1.GetAngle(point));
							if (angle < arc1.StartAngle)
							{
								angle += 360.0;
							}
							if (Angle.IsInRange(arc1.StartAngle, arc1.SweepAngle, angle) && ((int)rectangle.SpatialXY(point) & 2) != 0)
							{
								inside1 = false;
							}
						}
					}
					bool inside2 = ((int)rectangle.SpatialXY(arc2.Middle) & 1) != 0;
					if (inside2)
					{
						Point[] directions2 = new Point[4]
						{
							Point.Cross(arc2.Normal, rectangle.Vector).UnitVector(),
							Point.Cross(arc2.Normal, rectangle.YVector).UnitVector(),
							Point.Cross(arc2.Normal, -rectangle.Vector).UnitVector(),
							Point.Cross(arc2.Normal, -rectangle.YVector).UnitVector()
						};
						for (int n = 0; n < directions2.Length; n++)
						{
							Point point = arc2.Center + directions2[n] * arc2.Radius;
							double angle = Angle.Revise360(arc2.GetAngle(point));
							if (angle < arc2.StartAngle)
							{
								angle += 360.0;
							}
							if (Angle.IsInRange(arc2.StartAngle, arc2.SweepAngle, angle) && ((int)rectangle.SpatialXY(point) & 2) != 0)
							{
								inside2 = false;
							}
						}
					}
					double requiredAngle = isTopBottom ? topBottomAngle : leftRightAngle;
					if (inside1)
					{
						double sweep1 = arc1.SweepAngle;
						if (sweep1 >= requiredAngle && (!found || (crossOver1 && !foundCrossOver) || (crossOver1 == foundCrossOver && (sweep1 > bestSweepAngle - 0.5 || (Calc.IsNearValue(sweep1, bestSweepAngle, 1.0) && distance1 < bestDistance)))))
						{
							newStartAngle = arc1.StartAngle;
							newSweepAngle = sweep1;
							trimStart = true;
							trimEnd = true;
							found = true;
							showShape = true;
							bestSweepAngle = sweep1;
							bestDistance = distance1;
							foundCrossOver = crossOver1;
						}
					}
					if (inside2)
					{
						double sweep2 = arc2.SweepAngle;
						if (sweep2 >= requiredAngle && (!found || (crossOver2 && !foundCrossOver) || (crossOver2 == foundCrossOver && (sweep2 > bestSweepAngle - 0.5 || (Calc.IsNearValue(sweep2, bestSweepAngle, 1.0) && distance2 < bestDistance)))))
						{
							newStartAngle = arc2.StartAngle;
							newSweepAngle = sweep2;
							trimStart = true;
							trimEnd = true;
							found = true;
							showShape = true;
							bestSweepAngle = sweep2;
							bestDistance = distance2;
							foundCrossOver = crossOver2;
						}
					}
					if (!found && !(inside1 && inside2))
					{
						bool startInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.S)) & 1) != 0;
						bool endInside = ((int)rectangle.SpatialXY(viewport.PointToPaper(arc.E)) & 1) != 0;
						showShape = startInside || endInside;
					}
				}
				externalArchiBaseLineSetting.ShowShape = showShape;
				externalArchiBaseLineSetting.StartAngle = newStartAngle;
				externalArchiBaseLineSetting.SweepAngle = newSweepAngle;
			}
			externalArchiBaseLineSettings.Add(entity.EntityKey, externalArchiBaseLineSetting);
			viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
			// The balloon sides depend on the final trimmed angles that were just stored, so this
			// is computed after the store rather than before the analysis.
			bool reversed = false;
			entity.GetShapeVector(viewport, ref reversed);
			if (entity.IsTopBottom(viewport))
			{
				if (reversed)
				{
					externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowTopBalloon;
					externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowBottomBalloon;
				}
				else
				{
					externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowTopBalloon;
					externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowBottomBalloon;
				}
			}
			else if (reversed)
			{
				externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowLeftBalloon;
				externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowRightBalloon;
			}
			else
			{
				externalArchiBaseLineSetting.ShowBalloonS = panelShape.ShowLeftBalloon;
				externalArchiBaseLineSetting.ShowBalloonE = panelShape.ShowRightBalloon;
			}
			// As in the local version, only ends cut at a crossing are pulled back by
			// balloonAngle, and only while the arc is shown.
			if (externalArchiBaseLineSetting.ShowShape)
			{
				if (externalArchiBaseLineSetting.ShowBalloonS && trimStart)
				{
					externalArchiBaseLineSetting.StartAngle += balloonAngle;
				}
				if (externalArchiBaseLineSetting.ShowBalloonE && trimEnd)
				{
					externalArchiBaseLineSetting.EndAngle -= balloonAngle;
				}
			}
			externalArchiBaseLineSettings.Add(entity.EntityKey, externalArchiBaseLineSetting);
			viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
		}

		/// <summary>
		/// Projects both picked points onto the drawn shape of the first selected line and stores
		/// them with the unit vector across that line. Returns false, leaving the rubber fields
		/// unchanged, when either point or viewport is missing or the first selection is not an
		/// ArchiBaseLine.
		/// </summary>
		private bool SetRubberXline(SelectedPoint p1, SelectedPoint p2)
		{
			if (p1 != null && p2 != null && p1.Viewport != null && p2.Viewport != null)
			{
				Point start = default(Point);
				Point end = default(Point);
				Point startVector = default(Point);
				Point endVector = default(Point);
				ArchiBaseLine archiBaseLine = null;
				if (selectEntity.Count > 0)
				{
					archiBaseLine = (selectEntity[0].Entity as ArchiBaseLine);
				}
				else if (selectEntity.ExternalCount > 0)
				{
					archiBaseLine = (selectEntity[0].Entity as ArchiBaseLine);
				}
				if (archiBaseLine != null)
				{
					Line line = archiBaseLine.GetDrawShape(p2.Viewport);
					// With paper point revision the line and points are moved to paper space with
					// Z zeroed, projected there and moved back. The cross vector is Z × the unit
					// shape direction on paper, converted back to a model vector.
					if (p2.Viewport.PointReviseOnPaper)
					{
						line *= p2.Viewport.TransformMatrix;
						line.S.Z = 0.0;
						line.E.Z = 0.0;
						Point paperPoint1 = p1.Point * p2.Viewport.TransformMatrix;
						Point paperPoint2 = p2.Point * p2.Viewport.TransformMatrix;
						paperPoint1.Z = 0.0;
						paperPoint2.Z = 0.0;
						start = line.Project(paperPoint1);
						end = line.Project(paperPoint2);
						start *= p2.Viewport.TransformReverseMatrix;
						end *= p2.Viewport.TransformReverseMatrix;
						Point shapeVector = archiBaseLine.GetShapeVector(p2.Viewport);
						Point paperShapeVector = p2.Viewport.VectorToPaper(shapeVector);
						Point unitShapeVector = paperShapeVector.UnitVectorXY();
						Point crossVector = Point.Cross(Point.ZVector, unitShapeVector);
						Point paperVector = crossVector.UnitVector();
						startVector = p2.Viewport.VectorToModel(paperVector);
						endVector = startVector;
					}
					else
					{
						// Otherwise projection happens in model space. The cross vector is the
						// shape normal × the shape vector, and the projected points are dropped
						// onto the base plane through the origin.
						start = line.Project(p1.Point);
						end = line.Project(p2.Point);
						Point shapeVector2 = archiBaseLine.GetShapeVector(p2.Viewport);
						Point crossVector2 = Point.Cross(archiBaseLine.GetShapeNormal(p2.Viewport), shapeVector2);
						startVector = crossVector2.UnitVector();
						endVector = startVector;
						start = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, start);
						end = Plane.Project(Point.Empty, p2.Viewport.BasePlaneNormal, end);
					}
					rubberS = start;
					rubberSVector = startVector;
					rubberE = end;
					rubberEVector = endVector;
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Reset mode: every drawn local line gets IsXline set to true for the chosen viewport.
		/// With includeExternal, drawn external lines get the same flag in their external setting.
		/// Arcs are ignored. Returns true only if at least one line was changed, which callers use
		/// to decide whether to flush.
		/// </summary>
		private bool ResetPrintAreaToEntities(bool includeExternal)
		{
			if (selectedViewport == null)
			{
				return false;
			}
			bool result = false;
			for (int i = 0; i < selectEntity.Count; i++)
			{
				ArchiBaseLine archiBaseLine = selectEntity[i].Entity as ArchiBaseLine;
				if (archiBaseLine != null && archiBaseLine.IsDraw(selectedViewport))
				{
					// IsXline is keyed by the viewport's ID, so other viewports showing the same
					// line keep their own setting.
					archiBaseLine.set_IsXline(selectedViewport.ID, true);
					result = true;
				}
			}
			if (includeExternal)
			{
				for (int j = 0; j < selectEntity.ExternalCount; j++)
				{
					ArchiBaseLine archiBaseLine2 = selectEntity.GetSelectedExternalEntity(j).Entity as ArchiBaseLine;
					if (archiBaseLine2 == null)
					{
						continue;
					}
					ValleLia.Entities.Drawing.Viewport viewportEntity = FindEntity(selectedViewport.ID) as ValleLia.Entities.Drawing.Viewport;
					if (viewportEntity == null)
					{
						continue;
					}
					ExternalReferenceSetting.Item referenceItem = base.ExternalReferenceSetting.Find(archiBaseLine2.ExternalID);
					if (referenceItem == null)
					{
						continue;
					}
					// The external line's visibility is checked in its reference viewport context,
					// the same way as the rectangle path does.
					selectedViewport.BeginExternal(archiBaseLine2.Database.Viewports[referenceItem.ReferenceViewportID], referenceItem);
					bool isDraw = archiBaseLine2.IsDraw(selectedViewport);
					selectedViewport.EndExternal();
					if (isDraw)
					{
						ExternalArchiBaseLineSettings externalArchiBaseLineSettings = viewportEntity.ExternalArchiBaseLineSettings;
						ExternalArchiBaseLineSetting externalArchiBaseLineSetting = externalArchiBaseLineSettings[archiBaseLine2.EntityKey];
						if (externalArchiBaseLineSetting == null)
						{
							externalArchiBaseLineSetting = archiBaseLine2.CreateDefautExternalArchiBaseLineSetting();
						}
						externalArchiBaseLineSetting.IsXline = true;
						externalArchiBaseLineSettings.Add(archiBaseLine2.EntityKey, externalArchiBaseLineSetting);
						viewportEntity.ExternalArchiBaseLineSettings = externalArchiBaseLineSettings;
						result = true;
					}
				}
			}
			return result;
		}

		private void SetEnableControl()
		{
			// externalOnly is true when the selection holds external entities but no local ones;
			// the panel uses it to adjust which print area controls it enables.
			bool externalOnly = selectEntity.ExternalCount > 0 && selectEntity.Count == 0;
			switch (panel.Radio)
			{
			case ArchiBaseLinePrintAreaPanel.RadioType.Rectangle:
				panelShape.Enabled = true;
				panelShape.SetEnableControlPrintArea(true, externalOnly);
				break;
			case ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints:
				panelShape.Enabled = true;
				panelShape.SetEnableControlPrintArea(false, externalOnly);
				break;
			// Reset mode writes no format values, so the whole shape panel is disabled.
			case ArchiBaseLinePrintAreaPanel.RadioType.Reset:
				panelShape.Enabled = false;
				panelShape.SetEnableControlPrintArea(true, externalOnly);
				break;
			}
		}

		/// <summary>
		/// A radio change abandons any half-finished pick. It drops the preview and both rubbers,
		/// clears points and hover values, and returns to entity selection. It then re-filters the
		/// kept selection, so switching to Reset removes arcs and switching to TwoPoints keeps only
		/// entities that match the first.
		/// </summary>
		private void OnRadioChanged(object sender, EventArgs e)
		{
			tempSelectedPoint = null;
			CancelUpdateEntities();
			SetRubberRectangle(null, null);
			SetRubberXline(null, null);
			selectPoint.Clear();
			tempSelectedPoint = null;
			tempSelectedAngle = null;
			base.SelectItem = selectEntity;
			OnSelectChangedEntity();
			SetEnableControl();
			SetOperationMessage();
		}

		/// <summary>
		/// Replays the current hover preview when a shape panel value changes, but only after one
		/// point has been picked and outside Reset mode. Without a stored hover point or angle
		/// there is nothing to replay.
		/// </summary>
		private void OnParamChanged(object sender, EventArgs e)
		{
			if (panel.Radio != ArchiBaseLinePrintAreaPanel.RadioType.Reset && selectPoint.Count == 1)
			{
				CancelUpdateEntities();
				if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.Rectangle)
				{
					SelectedPoint selectedPoint = tempSelectedPoint;
					if (selectedPoint != null && SetRubberRectangle(selectPoint[0], selectedPoint))
					{
						SetPrintAreaToEntities(rubberRectangle.Shape, tempSelectedPoint.Viewport);
					}
				}
				else if (panel.Radio == ArchiBaseLinePrintAreaPanel.RadioType.TwoPoints)
				{
					SelectedPoint selectedPoint2 = tempSelectedPoint;
					// In the TwoPoints angle step the stored hover angle is used instead of a
					// point, matching what OnMoveAngleOnPlane previews.
					if (base.SelectItem == selectPoint && selectedPoint2 != null)
					{
						if (SetRubberXline(selectPoint[0], selectedPoint2))
						{
							SetPrintAreaToEntities(rubberS, rubberSVector, rubberE, rubberEVector, tempSelectedPoint.Viewport);
						}
					}
					else if (base.SelectItem == selectAngle && tempSelectedAngle != null)
					{
						Point vector = selectAngle.Vector;
						Viewport viewport = selectPoint[0].Viewport;
						SetPrintAreaToEntities(vector, tempSelectedAngle.Angle, viewport);
					}
				}
			}
		}

		private void OnTextFormatSpuitButtonClick(object sender, EventArgs e)
		{
			string text = "ArchiBaseLinePrintArea.TextSetting";
			// The button toggles: clicking it during this command's own spuit cancels the pick and
			// unchecks it; otherwise a new pick starts with this key, which OnSpuitingEntity and
			// OnSpuitedEntity check.
			if (IsSpuiting() && text == base.GetSpuitKey())
			{
				CancelSpuit();
				panelShape.TextFormatSpuitButtonChecked = false;
				return;
			}
			StartSpuit(text, "Choose circle to refer to diameter of symbol, text reffer to format or glid line", "Dropper");
			panelShape.TextFormatSpuitButtonChecked = true;
		}

		private void IncludeExternalChanged(object sender, EventArgs e)
		{
			// External picking can only be switched before a preselected run. Turning it off also
			// removes any external entities already selected, so later commits cannot touch them.
			if (!base.ObjectStart)
			{
				selectEntity.EnabledSelectExternal = targetPanel.IncludeExternal;
				if (!selectEntity.EnabledSelectExternal)
				{
					selectEntity.ClearExternal();
				}
			}
		}
	}
}
