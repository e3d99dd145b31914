/*
 * Builds the route information texts (fabricate numbers, cell numbers, circuit numbers, wiring
 * lengths) for the entities linked to this command. CreateTexts makes one text for each linked
 * Entity that passes the fabricateOnlyOne filter. It takes style, decoration, layer, orientation,
 * route or lead-line link and offset from the command's panels. An OffsetInfos table keyed by
 * paper-space base point stacks texts that share a base point. CreateTextsWithLeadline updates
 * texts through CreateText: for number-type formats it keeps one text per linked entity in
 * entityDict and places later entities relative to the first updated one; otherwise it updates the
 * single entity field for all linked entities.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using static ValleLia.Primitives.Text;
using ValleLia.Shading;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Commands.Fabricate;
using static ValleLia.Application;
using ValleLia.Tools;

using MessageFunction = ValleLia.Application.Message.Stock;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Facility
{
	public partial class RouteInfomationTextCreate : Command
	{
		/// <summary>
		/// Returns true when some text exists afterwards: for number-type formats when entityDict
		/// is non-empty, otherwise the result of one CreateText call.
		/// </summary>
		private bool CreateTextsWithLeadline(SelectedPoint p1, PointArray leadLinePoints, SelectedPoint p2)
		{
			// Number-type formats get a separate text for each linked entity, tracked in
			// entityDict by external ID and ID.
			if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
			{
				// Taken from the first text that updates while text points are selected; each
				// later entity's points are adjusted from it.
				BaseRTextInfo rTextInfo = null;
				foreach (DbEntity linkEntity in linkEntities)
				{
					// When fabricateOnlyOne is set, only the entities it names as linking entities
					// get a text.
					if ((fabricateOnlyOne != null) && (!fabricateOnlyOne.IsOnlyOneLinkingEntity(linkEntity.EntityKey)))
					{
						continue;
					}

					RouteInfomationText text = null;
					// An existing text for this entity is passed to CreateText by ref so it can be
					// updated; otherwise null is passed.
					if ((entityDict != null) && (entityDict.ContainsKey(linkEntity.ExternalID, linkEntity.ID)))
					{
						text = entityDict[linkEntity.ExternalID, linkEntity.ID];
					}
					else
					{
						text = null;
					}

					// CreateText takes a list, but each text here is drawn for this one entity
					// only.
					List<DbEntity> drawEntities = new List<DbEntity>();
					drawEntities.Add(linkEntity);

					bool bUpdateText = false;
					if (rTextInfo != null)
					{
						// Clones keep the caller's points unchanged, so every entity is adjusted
						// from the same original pick.
						SelectedPoint p1Work = p1.Clone();
						SelectedPoint p2Work = p2.Clone();
						PointArray leadLinePointsWork;
						if (leadLinePoints != null)
						{
							leadLinePointsWork = leadLinePoints.Clone();
						}
						else
						{
							leadLinePointsWork = null;
						}

						AdjustByBaseRouteInformationTextInfo(rTextInfo, linkEntity, p1Work, leadLinePointsWork, p2Work);

						bUpdateText = CreateText(ref text, drawEntities, p1Work, leadLinePointsWork, p2Work);
					}
					else
					{
						bUpdateText = CreateText(ref text, drawEntities, p1, leadLinePoints, p2);
					}

					if (bUpdateText)
					{
						// Only the first updated text becomes the base, and only when
						// selectTextPoint holds points.
						if ((selectTextPoint.Count > 0) && (rTextInfo == null))
						{
							rTextInfo = GetBaseRouteInformationTextInfo(text, linkEntity, p1);
						}
						if (entityDict == null)
						{
							entityDict = new EntityKeyDictionary<RouteInfomationText> ();
						}
						// An entry already present is left as is, since an updated text came from
						// that entry by ref.
						if (!entityDict.ContainsKey(linkEntity.ExternalID, linkEntity.ID))
						{
							entityDict[linkEntity.ExternalID, linkEntity.ID] = text;
						}
					}
					else if ((text == null) && (entityDict != null))
					{
						// CreateText left no text for this entity, so its stale dictionary entry
						// is dropped.
						if (entityDict.ContainsKey(linkEntity.EntityKey))
						{
							entityDict.Remove(linkEntity.EntityKey);
						}
					}
				}
				// Counts texts kept in entityDict from earlier calls as well, because this method
				// never clears it.
				int nResult = ((entityDict != null) && (entityDict.Count > 0) ? 1 : 0);
				// Keeps this command reachable until the work on its fields above is done.
				GC.KeepAlive(this);
				return (nResult != 0);
			}

			GC.KeepAlive(this);
			// Other formats share the single entity field across all linked entities.
			return CreateText(ref entity, linkEntities, p1, leadLinePoints, p2);
		}

		/// <summary>
		/// Rebuilds texts from scratch. Pending updates are cancelled and entity and entityDict are
		/// cleared first. p1 is the picked point and may be null; then links and offsets come from
		/// the entities themselves.
		/// </summary>
		private void CreateTexts(SelectedPoint p1)
		{
			CancelUpdateEntities();

			entity = null;
			entityDict = null;

			if (linkEntities != null)
			{
				// Holds, for each paper-space base point, the accumulated offset and size of texts
				// already placed there.
				OffsetInfos offsetInfos = new OffsetInfos(Database);

				// bFirst, newOffsetInfoItemWork and bNumberTypeBaseRTextInfo carry the first
				// processed entity's placement over to the later ones.
				bool bFirst = true;
				Point newOffsetInfoItemWork = new Point();
				NumberTypeBaseRouteTextInfo bNumberTypeBaseRTextInfo = null;
				foreach (DbEntity linkEntity in linkEntities)
				{
					if ((fabricateOnlyOne != null) && (!fabricateOnlyOne.IsOnlyOneLinkingEntity(linkEntity.EntityKey)))
					{
						continue;
					}

					FacilityEntity linkFacilityEntity = linkEntity as FacilityEntity;

					// Only Entity instances get a text; other entities are skipped and leave
					// bFirst unchanged.
					Entity linkCommonEntity = linkEntity as Entity;
					if (linkCommonEntity != null)
					{
						RouteInfomationText ditItemText = (RouteInfomationText)base.CreateEntity(typeof(RouteInfomationText));
						ditItemText.SetCommonMode(null, CurrentViewport, DesignPanel.ModelMode);

						// Entity type name by command; command types not listed keep the name
						// given at creation.
						switch (commandType)
						{
							case CommandTypes.FabricateNumber:
							case CommandTypes.FabricateNumberDuct:
							case CommandTypes.FabricateNumberSpiralDuct:
								{
									ditItemText.EntityTypeName = "Facility.RouteInfomationText.FabricateText";
								}
								break;
							case CommandTypes.CellNumber:
								{
									ditItemText.EntityTypeName = "Facility.RouteInfomationText.CellNumberText";
								}
								break;
							case CommandTypes.CircuitNumber:
								{
									ditItemText.EntityTypeName = "Facility.RouteInfomationText.CircuitNumberText";
								}
								break;
							case CommandTypes.WiringLength:
								{
									ditItemText.EntityTypeName = "Facility.RouteInfomationText.WiringLengthText";
								}
								break;
						}

						TextFormatSetting format = panelFormat.Format;

						ditItemText.AutoResizeOfOffset = false;
						// A negative panel scale means following the view. For example, a viewport
						// TransformScale of 0.02 gives StandardScale 50. Falls back to the drawing
						// surface, then to 1 when both are absent or zero, so there is no division
						// by zero.
						if (panelFormat.StandardScale < 0)
						{
							if ((CurrentViewport != null) && (CurrentViewport.TransformScale != 0))
							{
								ditItemText.StandardScale = 1 / CurrentViewport.TransformScale;
							}
							else if ((ditItemText.OwnerDrawingSurface != null) && (ditItemText.OwnerDrawingSurface.TransformScale != 0))
							{
								ditItemText.StandardScale = 1 / ditItemText.OwnerDrawingSurface.TransformScale;
							}
							else
							{
								ditItemText.StandardScale = 1;
							}
						}
						else
						{
							ditItemText.StandardScale = panelFormat.StandardScale;
						}
						ditItemText.FontName = format.FamilyName;
						ditItemText.Bold = format.Bold;
						ditItemText.Italic = format.Italic;
						ditItemText.Lateral = false;
						ditItemText.Size = format.TextSize;
						ditItemText.FontRatio = format.Magnification;
						ditItemText.CharVacancy = format.Space;
						ditItemText.LineVacancy = format.LineSpace;
						ditItemText.HorizontalMargin = format.LeftRightMargin;
						ditItemText.VerticalMargin = format.TopBottomMargin;

						ditItemText.TextType = DrawingType.String;

						switch (commandType)
						{
							// Cell numbers copy the cell's own mark shape; a non-Cell entity
							// leaves Decoration untouched.
							case CommandTypes.CellNumber:
								{
									Cell drawableCell = linkEntity as Cell;
									if (drawableCell != null)
									{
										if (drawableCell.IsCellNoMarkCube())
										{
											ditItemText.Decoration = DecorationType.Square;
										}
										else if (drawableCell.IsCellNoMarkCircle())
										{
											ditItemText.Decoration = DecorationType.Circle;
										}
										else
										{
											ditItemText.Decoration = DecorationType.None;
										}
									}
								}
								break;
							case CommandTypes.CircuitNumber:
								{
									// Decoration follows the linked entity unless the panel
									// chooses it manually.
									byte bIsAutoExtendedDecoration = (byte)(panelCircuitNumber.IsManualExtendedDecoration ? 0 : 1);
									ditItemText.IsAutoExtendedDecoration = (bIsAutoExtendedDecoration != 0);
									if (ditItemText.IsAutoExtendedDecoration)
									{
										ditItemText.ExtendedDecoration = RouteInfomationText.GetAutoExtendedDecoration(linkEntity);
									}
									else
									{
										ditItemText.ExtendedDecoration = StringConvert.ToEnum<RouteInfomationText.ExtendedDecorationType>(panelCircuitNumber.ExtendedDecoration);
									}

									// With more than one circuit type selected and auto
									// decoration, sizes come from parameters named after the
									// decoration type. Defaults are height 6, space 0.5 and width
									// 6, or width 9 for Ellipse and Diamond types.
									if ((panelCircuitNumber.SelectedCircuitTypeList.Count > 1) && (!panelCircuitNumber.IsManualExtendedDecoration))
									{
										string sCircuitTypeName = ((RouteInfomationText.ExtendedDecorationType)(object)ditItemText.ExtendedDecoration).ToString();

										double dDefaultExtendedDecorationSizeW = 6;
										if ((sCircuitTypeName.StartsWith("Ellipse")) || (sCircuitTypeName.StartsWith("Diamond")))
										{
											dDefaultExtendedDecorationSizeW = 9;
										}
										ditItemText.ExtendedDecorationSizeH = Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreateCircuitNumberPanel." + sCircuitTypeName + ".H", 6);
										ditItemText.ExtendedDecorationSizeW = Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreateCircuitNumberPanel." + sCircuitTypeName + ".W", dDefaultExtendedDecorationSizeW);
										ditItemText.ExtendedDecorationSpace = Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreateCircuitNumberPanel." + sCircuitTypeName + ".Space", 0.5);
									}
									else
									{
										ditItemText.ExtendedDecorationSizeH = panelCircuitNumber.H;
										ditItemText.ExtendedDecorationSizeW = panelCircuitNumber.W;
										ditItemText.ExtendedDecorationSpace = panelCircuitNumber.Space;
									}
									ditItemText.UpdateExtendedDecorationSpace();
									ditItemText.OffsetAngle = panelCircuitNumber.Angle;

									ditItemText.SubStringSize = panelFormat.SubStringSize;
									ditItemText.SubStringOffsetX = panelFormat.SubStringOffsetX;
									ditItemText.SubStringOffsetY = panelFormat.SubStringOffsetY;
									// Each subscript is a text link to this entity's ExternalID-ID
									// and a named circuit-number subscript property.
									ditItemText.SubStringFormat = "{#Link#}TextLink(0):" + linkEntity.ExternalID + "-" + linkEntity.ID + ":ElWire.CircuitNumberSubScript::" + "添字" + "{#/Link#}";
									ditItemText.SubString2Size = panelFormat.SubStringSize;
									ditItemText.SubString2Format = "{#Link#}TextLink(0):" + linkEntity.ExternalID + "-" + linkEntity.ID + ":ElWire.CircuitNumberSubScript2::" + "添字(2)" + "{#/Link#}";
									ditItemText.SubString3Size = panelFormat.SubStringSize;
									ditItemText.SubString3Format = "{#Link#}TextLink(0):" + linkEntity.ExternalID + "-" + linkEntity.ID + ":ElWire.CircuitNumberSubScript3::" + "添字(3)" + "{#/Link#}";
									// The second and third subscripts are shifted vertically by
									// the size of the subscript before them.
									ditItemText.SubString2OffsetY = ditItemText.SubStringSize;
									ditItemText.SubString3OffsetY = ditItemText.SubString2Size;
								}
								break;
							// Every other command type takes the free decoration and its size from
							// the style panel.
							default:
								{
									ditItemText.Decoration = panelStyle.DecorationOfFree;
									ditItemText.DecorationSize = panelStyle.DecorationSize;
								}
								break;
						}

						TextCreatePanelFormat1.TextStyle textStyle = panelFormat.Style;
						ditItemText.Background = textStyle.Background;

						ditItemText.OriginFormat = GetFormatString(linkFacilityEntity);

						// Circuit numbers keep their initial line, arrow and angle-mode settings.
						if (commandType != CommandTypes.CircuitNumber)
						{
							// A line is drawn only for the Route and Leadline2 options.
							ditItemText.HaveLine = ((GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route) || (GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2) ? true : false);
							ditItemText.ArrowType = panelStyle.ArrowType;
							ditItemText.ArrowL = (float)panelStyle.ArrowLength;
							ditItemText.ArrowW = (float)panelStyle.ArrowWidth;
							ditItemText.ArrowD = (float)panelStyle.ArrowDiameter;
							ditItemText.DuctLead = GetDuctLead(linkEntity);
							ditItemText.BaseAngleMode = panelStyle.BaseAngleMode;
						}

						ditItemText.Placement = panelFormat.Placement;

						// Layer is the manual choice, or the linked entity's own layer when
						// ExternalID is 0, or else one resolved from the external entity.
						if (LayerPanel.ManualChecked)
						{
							ditItemText.LayerID = GetLayerID();
						}
						else if (linkCommonEntity.ExternalID == 0)
						{
							ditItemText.LayerID = linkCommonEntity.LayerID;
						}
						else
						{
							ditItemText.LayerID = GetLayerIDBasedExternalEntityLayer(linkCommonEntity.ExternalID, linkCommonEntity.ID);
						}

						ditItemText.PenColor = DesignPanel.Color;
						ditItemText.PenWidth = DesignPanel.Width;
						ditItemText.PenPattern = DesignPanel.Pattern;

						// Only command types outside this list take the base floor name from the
						// content panel.
						switch (commandType)
						{
							case CommandTypes.FabricateNumber:
							case CommandTypes.FabricateNumberDuct:
							case CommandTypes.CellNumber:
							case CommandTypes.CircuitNumber:
							case CommandTypes.FabricateNumberSpiralDuct:
								break;
							default:
								{
									ditItemText.CustomizedBaseFloorName = panelContent.BaseFloorName;
								}
								break;
						}

						// Circuit numbers are always printable; other texts follow the NoPrint
						// option.
						if (commandType == CommandTypes.CircuitNumber)
						{
							ditItemText.Tentative = false;
						}
						else
						{
							ditItemText.Tentative = panelStyle.NoPrint;
						}

						switch (commandType)
						{
							case CommandTypes.FabricateNumber:
							case CommandTypes.FabricateNumberDuct:
							case CommandTypes.FabricateNumberSpiralDuct:
								{
									ditItemText.UseConnectCenter = true;
								}
								break;
						}

						// Circuit numbers take alignment from their own panel and mark it as
						// manual.
						if (commandType == CommandTypes.CircuitNumber)
						{
							ditItemText.BaseAlignmentManualed = true;
							ditItemText.BaseAlignment = panelCircuitNumber.BaseAlignment;
						}
						else
						{
							ditItemText.BaseAlignment = panelFormat.BaseAlignment;
							ditItemText.BaseAlignmentManualed = panelFormat.BaseAlignmentManualed;
						}

						OffsetInfoItem offsetInfoItem = null;

						// Default orientation before mapping through a viewport: normal along Z,
						// reading direction along X.
						ditItemText.Normal = Point.ZVector;
						ditItemText.Vector = Point.XVector;

						if (ditItemText.TextType == DrawingType.String)
						{
							Point linkVector = new Point();
							if (linkFacilityEntity != null)
							{
								// Fabricate texts follow the run direction: the entity's vector,
								// or the first chained item's. Two non-parallel chained items, or
								// a chamber or duct box without chained items, give an empty
								// linkVector, so the default direction is kept.
								switch (commandType)
								{
									case CommandTypes.FabricateNumber:
									case CommandTypes.FabricateNumberDuct:
									case CommandTypes.FabricateNumberSpiralDuct:
										{
											linkVector = linkFacilityEntity.Vector;
											if (linkFacilityEntity.get_ChainedItem(1) != null)
											{
												if ((linkFacilityEntity.get_ChainedItem(1) != null) && (linkFacilityEntity.get_ChainedItem(2) != null))
												{
													if (!linkFacilityEntity.get_ChainedItem(2).Vector.IsParallel(linkFacilityEntity.get_ChainedItem(1).Vector))
													{
														linkVector = Point.Empty;
														// Leaves the switch, so the chained item's vector
														// below is not assigned.
														break;
													}
												}
												linkVector = linkFacilityEntity.get_ChainedItem(1).Vector;
											}
											else if (linkFacilityEntity.IsChamber() || linkFacilityEntity.IsDuctBox())
											{
												linkVector = Point.Empty;
											}
										}
										break;
								}
							}

							// Vectors are mapped through the pick's viewport when there is one,
							// else through the current viewport.
							if ((p1 != null) && (p1.Viewport != null))
							{
								ditItemText.Normal = p1.Viewport.VectorToModel((ditItemText.Normal));
								ditItemText.Vector = p1.Viewport.VectorToModel((ditItemText.Vector));
								// The run direction is taken to paper space, its Z is dropped and
								// it is scaled to unit length, then it is mapped back. The text
								// then lies in the sheet plane along the run. When IsNearXY is
								// true, the mapped default vector is kept.
								if (!linkVector.IsEmpty())
								{
									linkVector = p1.Viewport.VectorToPaper(linkVector);
									if (!linkVector.IsNearXY())
									{
										linkVector.Z = 0;
										linkVector = linkVector.UnitVector();
										ditItemText.Vector = p1.Viewport.VectorToModel(linkVector);
									}
								}
							}
							else if (CurrentViewport != null)
							{
								ditItemText.Normal = CurrentViewport.VectorToModel(ditItemText.Normal);
								ditItemText.Vector = CurrentViewport.VectorToModel(ditItemText.Vector);
								if (!linkVector.IsEmpty())
								{
									linkVector = CurrentViewport.VectorToPaper(linkVector);
									if (!linkVector.IsNearXY())
									{
										linkVector.Z = 0;
										linkVector = linkVector.UnitVector();
										ditItemText.Vector = CurrentViewport.VectorToModel(linkVector);
									}
								}
							}
						}

						// Route entities get a route link; other entities get a lead line to the
						// picked point.
						IRoute irouteLinkFacilityEntity = GetIRoute(linkEntity);
						if (irouteLinkFacilityEntity != null)
						{
							if (p1 != null)
							{
								if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
								{
									// Returns the base info; the same object is passed back in for
									// each later entity.
									bNumberTypeBaseRTextInfo = SetRouteLinkForRoute(p1, linkCommonEntity, ditItemText, bFirst, bNumberTypeBaseRTextInfo);
								}
								else
								{
									ditItemText.SetRouteLink(linkEntity.ExternalID, linkEntity.ID, p1.Point);
								}
							}
							else
							{
								// With no pick, a center point stored for this entity's ID is used
								// when one exists.
								if (singleCenterPoint.ContainsKey(linkEntity.ID))
								{
									Point point = singleCenterPoint[linkEntity.ID];
									ditItemText.SetRouteLink(linkEntity.ExternalID, linkEntity.ID, point);
								}
								else
								{
									ditItemText.SetRouteLink(linkEntity.ExternalID, linkEntity.ID);
								}
							}
						}
						else if (p1 != null)
						{
							ditItemText.AddLeadLineEntity(linkCommonEntity.ExternalID, linkCommonEntity.ID, p1.Point);

							// For the first entity of a number-type format, the base info records
							// the pick relative to the text's base point, with RouteInp 0.5.
							if ((RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType)) && (bFirst))
							{
								bNumberTypeBaseRTextInfo = new NumberTypeBaseRouteTextInfo();
								Point pt = ditItemText.BasePoint;
								Point ptLocal = p1.Point - pt;
								bNumberTypeBaseRTextInfo.SetOffset(p1.Viewport, ptLocal);
								bNumberTypeBaseRTextInfo.RouteInp = 0.5;
							}
						}

						if (p1 != null)
						{
							if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
							{
								SetOffsetForNumberTypeRouteText(p1, linkCommonEntity, ditItemText, bFirst, bNumberTypeBaseRTextInfo);
							}
							else
							{
								Point pt = new Point();
								// With the Route option, the point from GetBasePoint is used when
								// it finds one; otherwise the picked point is used.
								if ((GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route) && (GetBasePoint(p1, ref pt)))
								{
									ditItemText.SetOffset(pt);
								}
								else
								{
									ditItemText.SetOffset(p1.Point);
								}
							}

							// For options other than Route, the first text's offset is reused by
							// the later texts.
							if (GetRadioType() != RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route)
							{
								if (bFirst)
								{
									// Drops the paper Z component so the offset lies in the sheet
									// plane.
									Point ptMod = ditItemText.Offset;
									Point ptPaper = p1.Viewport.VectorToPaper(ptMod);
									ptPaper.Z = 0;
									ptMod = p1.Viewport.VectorToModel(ptPaper);
									ditItemText.Offset = ptMod;
									newOffsetInfoItemWork = ditItemText.Offset;
								}
								else if (!RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
								{
									// A later text whose paper base point already has a stack gets
									// the first offset plus the stack's offset. Without a stack it
									// copies the first offset.
									Matrix m = (p1.Viewport.TransformMatrix);
									Point basePointByPaper = ditItemText.BasePoint * m;
									basePointByPaper.Z = 0;
									OffsetInfoItem offsetInfoItemTemp = offsetInfos.Find(basePointByPaper);
									if (offsetInfoItemTemp != null)
									{
										Point ptXYModTemp = newOffsetInfoItemWork + offsetInfoItemTemp.Offset;
										ditItemText.Offset = ptXYModTemp;
										offsetInfoItem = offsetInfoItemTemp;
									}
									else
									{
										ditItemText.Offset = newOffsetInfoItemWork;
									}
								}
								// A zero offset is replaced by a tiny Z component, so Offset is
								// never empty here.
								if (ditItemText.Offset.IsEmpty())
								{
									ditItemText.Offset = new Point(0, 0, 0.000001);
								}
							}
							else
							{
								// Route option: the offset runs along whichever view axis the pick
								// lies furthest along, measured from the entity's base point.
								Point sizeSum = new Point();

								Point ptXMod = new Point();
								Point ptYMod = new Point();

								IRouteInfomation irinfo = linkCommonEntity as IRouteInfomation;
								if (irinfo != null)
								{
									sizeSum = irinfo.GetRouteInfomationBasePoint(IsUseConnectCenter());
								}
								else
								{
									sizeSum = linkCommonEntity.BasePoint;
								}

								// The external base point is included before the pick is measured
								// against sizeSum.
								sizeSum.op_AdditionAssignment(linkCommonEntity.ExternalBasePoint);

								// Route entities get no offset.
								if (GetIRoute(linkCommonEntity) != null)
								{
									ditItemText.Offset = Point.Empty;
								}
								else
								{
									ptXMod = Point.XVector;
									ptYMod = Point.YVector;

									if (CurrentViewport != null)
									{
										ptXMod = CurrentViewport.Vector;
										ptYMod = CurrentViewport.YVector;
									}

									// Point.Valvavan of the base-to-pick vector against each axis
									// gives the two factors compared below.
									double dFactorX = Point.Valvavan(p1.Point - sizeSum, ptXMod);
									double dFactorY = Point.Valvavan(p1.Point - sizeSum, ptYMod);

									// Number-type texts empty both axes, so their offset is only a
									// stored stack offset, or empty.
									if (RouteInfomationTextCreateStylePanelDropDown.IsNumberTypeRouteText(this.formatType))
									{
										ptXMod = Point.Empty;
										ptYMod = Point.Empty;
									}

									Matrix m = (p1.Viewport.TransformMatrix);
									Point basePointByPaper = ditItemText.BasePoint * m;
									basePointByPaper.Z = 0;
									OffsetInfoItem offsetInfoItemTemp = offsetInfos.Find(basePointByPaper);
									// The larger absolute factor wins. For example, factors 3 and
									// -5 give an offset of -5 along Y, plus any stack offset.
									if (System.Math.Abs(dFactorX) >= System.Math.Abs(dFactorY))
									{
										if (offsetInfoItemTemp != null)
										{
											Point ptXYModTemp = ptXMod * dFactorX + offsetInfoItemTemp.Offset;
											ditItemText.Offset = ptXYModTemp;
											offsetInfoItem = offsetInfoItemTemp;
										}
										else
										{
											Point ptXYMod = ptXMod * dFactorX;
											ditItemText.Offset = ptXYMod;
										}
									}
									else
									{
										if (offsetInfoItemTemp != null)
										{
											Point ptXYModTemp = ptYMod * dFactorY + offsetInfoItemTemp.Offset;
											ditItemText.Offset = ptXYModTemp;
											offsetInfoItem = offsetInfoItemTemp;
										}
										else
										{
											Point ptXYMod = ptYMod * dFactorY;
											ditItemText.Offset = ptXYMod;
										}
									}
								}
							}
						}
						else if (((linkFacilityEntity != null) && (linkFacilityEntity.IsRoute())) || ((linkFacilityEntity == null) && (irouteLinkFacilityEntity != null)))
						{
						}
						else
						{
							// Reached with no pick for non-route entities; routes already have
							// their link and need nothing here. A wire's lead line starts at its
							// center point, with zero offset.
							if ((linkEntity as ValleLia.Entities.Facility.ElectricWire) != null)
							{
								ValleLia.Entities.Facility.ElectricWire el = linkEntity as ValleLia.Entities.Facility.ElectricWire;
								Point linkCenterPoint = el.CenterPoint;
								Point ptLocal = Point.Empty;
								ditItemText.Offset = ptLocal;
								ditItemText.AddLeadLineEntity(linkCommonEntity.ExternalID, linkCommonEntity.ID, linkCenterPoint);
							}
							else
							{
								IRouteInfomation irouteInformation = linkCommonEntity as IRouteInfomation;
								if (irouteInformation != null)
								{
									Point extBasePt = linkCommonEntity.ExternalBasePoint;
									Point ptLeadLine = irouteInformation.GetRouteInfomationBasePoint(IsUseConnectCenter()) + extBasePt;

									Point ptLocal = Point.Empty;
									ditItemText.Offset = ptLocal;
									ditItemText.AddLeadLineEntity(linkCommonEntity.ExternalID, linkCommonEntity.ID, ptLeadLine);
								}
								else
								{
									ditItemText.AddLeadLineEntity(linkCommonEntity.ExternalID, linkCommonEntity.ID);
								}
							}

							ditItemText.RemoveOtherRouteInfomationByBasePoint(linkCommonEntity);
						}

						// No stack offset has been applied yet, so the offset stored for this
						// paper base point is added, if there is one.
						if ((CurrentViewport != null) && (offsetInfoItem == null))
						{
							Matrix m = (CurrentViewport.TransformMatrix);
							Point basePointByPaper = ditItemText.BasePoint * m;
							basePointByPaper.Z = 0;
							OffsetInfoItem offsetInfoItemTemp = offsetInfos.Find(basePointByPaper);
							if (offsetInfoItemTemp != null)
							{
								Point ptXYModTemp = ditItemText.Offset + offsetInfoItemTemp.Offset;
								ditItemText.Offset = ptXYModTemp;
								offsetInfoItem = offsetInfoItemTemp;
							}
						}
						ditItemText.UpdateAlignment();

						ditItemText.AutoAdjustment = true;
						ditItemText.TextPositionLocked = IsFixPos();

						StringCollection strColErrors = new StringCollection();
						// Non-circuit texts with empty content, and any text failing
						// CheckParameters, are deleted; circuit numbers may be empty. Errors are
						// shown only when CheckParameters reported some.
						if (((commandType != CommandTypes.CircuitNumber) && string.IsNullOrEmpty(ditItemText.String)) || (!ditItemText.CheckParameters(strColErrors)))
						{
							ditItemText.Delete();
							ditItemText = null;
							if (strColErrors.Count > 0)
							{
								MessageFunction.Error(strColErrors);
							}
						}

						if (ditItemText != null)
						{
							// Edge points come from the pick's viewport, else from the current
							// one; with neither, no stacking data is recorded.
							Point[] edgePts = null;
							if (p1 != null)
							{
								edgePts = ditItemText.GetEdge(p1.Viewport);
							}
							else if (CurrentViewport != null)
							{
								edgePts = ditItemText.GetEdge(CurrentViewport);
							}

							if (edgePts != null)
							{
								Point basePointByPaper = new Point();
								if (p1 != null)
								{
									Matrix m = (p1.Viewport.TransformMatrix);
									basePointByPaper = (ditItemText.BasePoint + ditItemText.ExternalBasePoint) * m;
								}
								else
								{
									Matrix m = (CurrentViewport.TransformMatrix);
									basePointByPaper = (ditItemText.BasePoint + ditItemText.ExternalBasePoint) * m;
								}
								// Z is dropped so base points that differ only in depth share one
								// stack.
								basePointByPaper.Z = 0;
								OffsetInfoItem offsetInfoItemTemp = offsetInfos.Find(basePointByPaper);
								// An existing stack grows by this text's extent, edgePts[3] -
								// edgePts[0]. For example, edges (0,0) and (0,-4) add (0,-4),
								// pushing the next text past this one. Otherwise a new stack keyed
								// by this text starts with its edge origin relative to its offset.
								if (offsetInfoItemTemp != null)
								{
									Point ptSizeMod = edgePts[3] - edgePts[0];
									offsetInfoItemTemp.Offset += ptSizeMod;
								}
								else
								{
									Point ptSizeMod = edgePts[3] - edgePts[0];
									Point ptItemTextOffsetMod = ditItemText.Offset;
									Point ptOffsetInfoItemOffsetMod = edgePts[0] - ptItemTextOffsetMod;
									EntityKey entityKey = ditItemText.EntityKey;
									offsetInfos.Add(entityKey, basePointByPaper, ptOffsetInfoItemOffsetMod, ptSizeMod);
								}
								// For a stacked text, any XY gap between the stack's TopPoint and
								// this text's edge origin relative to its offset is added to the
								// offset, lining it up with the stack's first text.
								if (offsetInfoItem != null)
								{
									Point ptOffsetInfoItemTopPointMod = ditItemText.Offset;
									Point ptOffsetInfoItemOffsetMod = edgePts[0] - ptOffsetInfoItemTopPointMod;
									if (!offsetInfoItem.TopPoint.IsNearXY(ptOffsetInfoItemOffsetMod))
									{
										Point ptFixMod = offsetInfoItem.TopPoint - ptOffsetInfoItemOffsetMod;
										ptFixMod.Z = 0;
										Point ptXYModTemp = ditItemText.Offset + ptFixMod;
										ditItemText.Offset = ptXYModTemp;
									}
								}
							}
						}

						// Cleared only after an Entity is processed, so skipped entities never
						// take the first-entity role.
						bFirst = false;
					}
				}
				// Keeps this command reachable until the loop has finished with its fields.
				GC.KeepAlive(this);
			}
		}
	}
}
