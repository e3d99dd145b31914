/*
 * Builds and refreshes the route information text that this command places, using the current
 * state of its style, format, number, content and layer panels. DisplayCenterRubber and
 * UpdateTextEntity read the shared fields linkEntities, selectEntity and entity. The first moves
 * the text base point in Center mode, and the second copies panel settings onto the text entity
 * for each linked entity. GetFormatString and GetDuctLead pick per-entity values for that update.
 * GetSortedEntities, MovedEntityIDToTop and MovedCursorNearestRouteToTop reorder a linked-entity
 * list so that later code can take its first element as the target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Shading;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Drawing;
using ValleLia.Tools;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 文字／矢示線／引き出し線コマンドクラス
	/// </summary>
	public partial class RouteInfomationTextCreate : Command
	{
		/// <summary>
		/// In Center mode only, places the text base point at the first linked entity, then drops
		/// the current text entity and rebuilds it through CreateTexts(null). Nothing happens if
		/// another item is selected or no linked entities are found. Pass false to reuse the
		/// existing linkEntities instead of collecting them again from selectEntity.
		/// </summary>
		private void DisplayCenterRubber(bool updateSelectEntities)
		{
			if (RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center == GetRadioType())
			{
				// Runs only when no item is selected or the selected item is this command's own
				// selection, so rubber display does not override another pick.
				if (base.SelectItem == selectEntity || base.SelectItem == null)
				{
					if (updateSelectEntities)
					{
						this.linkEntities = GetEntities(this.selectEntity);
					}
					if (this.linkEntities != null &&
						this.linkEntities.Count > 0)
					{
						// Only the first linked entity decides the base point; the loop breaks
						// after taking one element.
						ValleLia.Databases.DbEntity linkEnt = null;
						foreach (ValleLia.Databases.DbEntity ent in linkEntities)
						{
							linkEnt = ent;
							break;
						}
												
						ValleLia.Entities.Facility.ElectricWire elept = linkEnt as ValleLia.Entities.Facility.ElectricWire;
						if (elept != null)
						{
							Point vecA = elept.CenterPoint;
							// Wires get their link point from the viewport of the first selected
							// entry, starting from the wire's centre point; this needs
							// selectEntity to hold at least one entry.
							Point vecB = elept.GetRouteInfomationLinkPoint((IDrawingSurface)this.selectEntity[0].Viewport, vecA);
							this.selectTextPoint.SetBasePoint(vecB);
						}
						else
						{
							IRouteInfomation iroute = linkEnt as IRouteInfomation;
							if (iroute != null)
							{
								// Only entities that give route information but are not routes get
								// a base point here, so a route entity leaves the previous base
								// point unchanged. The local point is shifted by ExternalBasePoint
								// to move it into the drawing's coordinates.
								if (this.GetIRoute(linkEnt) == null)
								{
									Point vecBase = linkEnt.ExternalBasePoint;
									Point vecB = iroute.GetRouteInfomationBasePoint(this.IsUseConnectCenter()) + vecBase; 
									this.selectTextPoint.SetBasePoint(vecB);
								}
							}
						}
						// The pending update is cancelled and entity and entityDict are cleared
						// before CreateTexts(null), so the text is made again from the new base
						// point rather than patched.
						base.CancelUpdateEntities();
						this.entity = null;
						this.entityDict = null;
						this.CreateTexts(null);
					}
				}
			}
		}

		/// <summary>
		/// Same as the overload but always collects linkEntities again from the current selection.
		/// </summary>
		private void DisplayCenterRubber()
		{
			this.DisplayCenterRubber(true);
		}

		
		/// <summary>
		/// Chooses which lead type from the style panel fits the entity. Null, non-facility or
		/// non-route entities and pipes give PipeLead. A plain Duct gives DuctLead, other duct
		/// kinds give SpiralLead, and electric routes give TubeLead for electric pipes or cable
		/// pipes and CablerackLead otherwise. Any route that matches none of these also falls back
		/// to PipeLead.
		/// </summary>
		private RouteInfomationText.DuctLeadType GetDuctLead(ValleLia.Databases.DbEntity ent)
		{
			if (ent == null)
			{
				return this.panelStyle.PipeLead;
			}
			FacilityEntity fe = ent as FacilityEntity;
			if (fe == null)
			{
				return this.panelStyle.PipeLead;
			}
			if (fe.IsRoute() == false)
			{
				return this.panelStyle.PipeLead;
			}
			if (fe.IsPipe())
			{
				return this.panelStyle.PipeLead;
			}
			else if (fe.IsDuct())
			{
				// An exact type check, so any subclass of Duct that still reports IsDuct goes to
				// SpiralLead.
				if (fe.GetType() == typeof(Duct))
				{
					return this.panelStyle.DuctLead;
				}
				else
				{
					return this.panelStyle.SpiralLead;
				}
			}
			if (fe.IsElectric())
			{
				if (fe.IsElPipe() == false &&
					fe.IsElCablePipe() == false)
				{
					return this.panelStyle.CablerackLead;
				}
				else
				{
					return this.panelStyle.TubeLead;
				}
			}
			return this.panelStyle.PipeLead;
		}

		
		/// <summary>
		/// Uses only the first linked entity; a null or empty list gives PipeLead.
		/// </summary>
		private RouteInfomationText.DuctLeadType GetDuctLead()
		{
			if (this.linkEntities == null)
			{
				return this.panelStyle.PipeLead;
			}
			foreach (ValleLia.Databases.DbEntity ent in this.linkEntities)
			{
				return this.GetDuctLead(ent);
			}
			return this.panelStyle.PipeLead;
		}
		
		
		/// <summary>
		/// Fills arc with the curve a frame route bends along when its arc offset is nonzero, and
		/// returns true. It returns false without touching arc if the entity is not an IRoute,
		/// IFrameRoute and IFrameArcRoute, or the offset is zero.
		/// </summary>
		private bool GetFrameRouteArc(ValleLia.Databases.DbEntity ent, ref ValleLia.Math.Arc arc)
		{
			IRoute irou = this.GetIRoute(ent);
			IFrameRoute fmrot = ent as IFrameRoute;
			IFrameArcRoute fmarc = ent as IFrameArcRoute;
			// Worked case: half length 1 and offset 1 give atan2(1,1)=π/4 and a start angle of
			// π−π/2=π/2. The radius is 1/sin(π/2)=1, and the centre sits at the midpoint because
			// field minus offset is 0. The sweep is 180°, a half circle through both ends that
			// bulges 1 from the chord.
			if (irou != null &&
				fmrot != null &&
				fmarc != null &&
				fmarc.GetFrameRouteOffsetOfArc() != 0.0)
			{
				//ルートベクトル
				Point vecR = fmrot.GetFrameRouteVector();
				//ルート上方向
				Point vecBZ = fmrot.GetFrameRouteNormal();
				//ルート法線
				Point vecN = Point.Cross(vecBZ, vecR);

				//ルート終点
				Point vecE = irou.EndPoint;

				//ルート中点
				Point vecMid = (irou.StartPoint + vecE) * 0.5;

				//ルート長さの半分
				double lenH = (irou.EndPoint.Distance(irou.StartPoint)) * 0.5;

				//回り込み開始角
				double bangle = System.Math.PI - System.Math.Atan2(lenH, fmarc.GetFrameRouteOffsetOfArc()) * 2;

				//回り込み半径
				double field = lenH / System.Math.Sin(bangle);

				//回り込み中心点
				Point vecA = vecMid - vecN * (field - fmarc.GetFrameRouteOffsetOfArc());
				//回り込み始点ベクトル
				Point vecAV = (irou.StartPoint - vecA).UnitVector();

				//回り込み法線
				Point vecAN = -vecBZ;

				// A negative offset makes bangle negative and so makes field negative. For
				// example, offset −1 with half length 1 gives bangle −π/2 and field −1. The centre
				// is worked out before this, and then the radius is flipped back to positive and
				// the normal reversed so the arc turns the other way.
				if (fmarc.GetFrameRouteOffsetOfArc() < 0.0)
				{
					vecAN = -vecAN;
					field = -field;
				}

				//回り込みスイープ角度
				double angle = System.Math.Abs(Angle.ToDegree(bangle * 2));

				// StartAngle 0 means the arc starts along vecAV, which points from the centre to
				// the route start point.
				arc.Center = vecA;
				arc.Vector = vecAV;
				arc.Normal = vecAN;
				arc.StartAngle = 0;
				arc.SweepAngle = angle;
				arc.Radius = field;
				return true;
			}
			return false;
		}
		
		
		/// <summary>
		/// Returns the text format for the entity. The number panel is checked first, then the
		/// content panel, and otherwise a fixed link format is used for circuit number or blink
		/// partition. It returns null for any other command type when neither panel exists. Built
		/// formats have the shape {#Link#}:{#EntityID/#}:property::label{#/Link#}.
		/// </summary>
		private string GetFormatString(FacilityEntity fent)
		{
			RouteInfomationTextCreateNumberPanel pan = this.panelNumber;
			if (pan != null)
			{
				
				switch (this.commandType)
				{
				case CommandTypes.FabricateNumber:
					{
						// RadioNo 1 uses the Group numbering flag and RadioNo 2 the Single flag;
						// any other value uses Normal numbering.
						if (pan.RadioNo == 1)
						{
							// A negative number for the chosen flag makes the text link the name
							// property instead. With NumOnly set it gives an empty string, so that
							// entity shows no text.
							if (fent != null && fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.Group) < 0)
							{
								if (this.panelNumber.NumOnly)
								{
									return "";
								}
								string fieldChar = 
									"グループ名";
								string fieldPropery = 
									":Fabricate.SystematicNamePipeGroup:";
								string outString = 
									"{#Link#}:{#EntityID/#}" +
									fieldPropery + ":" + fieldChar + "{#/Link#}";
								return outString;
							}
							// With NumOnly set, only the number property is linked; otherwise the
							// user's format from the panel is used as entered.
							if (this.panelNumber.NumOnly)
							{
								string fieldChar = 
									"グループ番号";
								string fieldPropery = 
									":Fabricate.SystematicNumberPipeGroup:";
								string outString = 
									"{#Link#}:{#EntityID/#}" +
									fieldPropery + ":" + fieldChar + "{#/Link#}";
								return outString;
							}
							return this.panelNumber.StringFormat;
						}
						else if (pan.RadioNo == 2)
						{
							if (fent != null && fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.Single) < 0)
							{
								if (this.panelNumber.NumOnly)
								{
									return "";
								}
								string fieldChar = 
									"単品名";
								string fieldPropery = 
									":Fabricate.SystematicNamePipeSingle:";
								string outString = 
									"{#Link#}:{#EntityID/#}" +
									fieldPropery + ":" + fieldChar + "{#/Link#}";
								return outString;
							}
							if (this.panelNumber.NumOnly)
							{
								string fieldChar = 
									"単品番号";
								string fieldPropery = 
									":Fabricate.SystematicNumberPipeSingle:";
								string outString = 
									"{#Link#}:{#EntityID/#}" +
									fieldPropery + ":" + fieldChar + "{#/Link#}";
								return outString;
							}
							return this.panelNumber.StringFormat;
						}
						else
						{
							if (fent != null && fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.Normal) < 0)
							{
								// For Normal numbering, a valve or joint with a non-negative
								// YSystematicNumberForValveJoint skips the name fallback and goes
								// on to the number path.
								IYFabricateListUpForValveJoint yv =
									fent as IYFabricateListUpForValveJoint;
								if (yv == null ||
									yv.YSystematicNumberForValveJoint < 0)
								{
									if (this.panelNumber.NumOnly)
									{
										return "";
									}
									string fieldChar = 
										"系統名";
									string fieldPropery = 
										":Fabricate.SystematicName:";
									string outString = 
										"{#Link#}:{#EntityID/#}" +
										fieldPropery + ":" + fieldChar + "{#/Link#}";
									return outString;
								}
							}

							if (this.panelNumber.NumOnly)
							{
								string fieldChar = 
									"系統番号";
								string fieldPropery = 
									":Fabricate.SystematicNumber:";
								string outString = 
									"{#Link#}:{#EntityID/#}" +
									fieldPropery + ":" + fieldChar + "{#/Link#}";
								return outString;
							}
							return this.panelNumber.StringFormat;
						}
					}
				case CommandTypes.FabricateNumberDuct:
				{
					if (fent != null && fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.Normal) < 0)
					{
						if (this.panelNumber.NumOnly)
						{
							return "";
						}
						string fieldChar = 
							"系統名";
						string fieldPropery = 
							":Fabricate.SystematicName:";
						string outString = 
							"{#Link#}:{#EntityID/#}" +
							fieldPropery + ":" + fieldChar + "{#/Link#}";
						return outString;
					}
					if (this.panelNumber.NumOnly)
					{
						string fieldChar = 
							"系統番号";
						string fieldPropery = 
							":Fabricate.SystematicNumber:";
						string outString = 
							"{#Link#}:{#EntityID/#}" +
							fieldPropery + ":" + fieldChar + "{#/Link#}";
						return outString;
					}
					return this.panelNumber.StringFormat;
				}
				// Same as the duct case, but when the normal format is returned it also sets
				// IsSpiralDuctJointNumber on the panel as a side effect.
				case CommandTypes.FabricateNumberSpiralDuct:
				{
					if (fent != null && fent.get_SystematicNumber(YFabricateData.NumberingTypeFlag.Normal) < 0)
					{
						if (this.panelNumber.NumOnly)
						{
							return "";
						}
						string fieldChar = 
							"系統名";
						string fieldPropery = 
							":Fabricate.SystematicName:";
						string outString = 
							"{#Link#}:{#EntityID/#}" +
							fieldPropery + ":" + fieldChar + "{#/Link#}";
						return outString;
					}
					if (this.panelNumber.NumOnly)
					{
						string fieldChar = 
							"系統番号";
						string fieldPropery = 
							":Fabricate.SystematicNumber:";
						string outString = 
							"{#Link#}:{#EntityID/#}" +
							fieldPropery + ":" + fieldChar + "{#/Link#}";
						return outString;
					}
					//スパイラル本体のみ連番を付加
					if (fent != null &&
						fent.IsFlexibleDuct() == false &&
						fent.EntityType != "Facility.PipeBend.FlexibleDuctBend" &&
						fent.IsRoute() == false)
					{
						// True only for a non-null entity that is not a flexible duct, not a
						// flexible duct bend and not a route; false in every other case, including
						// a null entity.
						this.panelNumber.IsSpiralDuctJointNumber = true;
					}
					else
					{
						this.panelNumber.IsSpiralDuctJointNumber = false;
					}
					return this.panelNumber.StringFormat;
				}
				}
				// Command types other than the three numbering types use the number panel's format
				// directly.
				return pan.StringFormat;
			}
			RouteInfomationTextCreateContentPanel pan2 = this.panelContent;
			if (pan2 != null)
			{
				return this.panelContent.StringFormat;
			}

			switch (this.commandType)
			{
			case CommandTypes.CircuitNumber:
				{
					string fieldChar = 
							"回路番号";
					string fieldPropery = 
							":ElWire.CircuitNumberName:";
					string outString = 
						"{#Link#}:{#EntityID/#}" +
						fieldPropery + ":" + fieldChar + "{#/Link#}";
					return outString;
				}
			case CommandTypes.BlinkPartition:
				{
					string fieldChar = 
							"点滅区分";
					string fieldPropery = 
							":ElAppliances.BlinkPartition:";
					string outString = 
						"{#Link#}:{#EntityID/#}" +
						fieldPropery + ":" + fieldChar + "{#/Link#}";
					return outString;
				}
			}
			return null;
		}

		/// <summary>
		/// Copies every panel setting onto the text entity being built, once for each linked entity
		/// that is an Entity, and then invalidates the view. Each pass writes to the same
		/// this.entity, so with several linked entities the last one decides values such as
		/// OriginFormat, DuctLead and LayerID. When there is no text entity or no linked-entity
		/// list, RepeatTemp is called instead.
		/// </summary>
		private void UpdateTextEntity()
		{
			if (this.entity != null)
			{
				if (this.linkEntities != null)
				{
					foreach (DbEntity dbent in this.linkEntities)
					{
						ValleLia.Entities.Facility.FacilityEntity fent = dbent as FacilityEntity;

						ValleLia.Entities.Entity ent = dbent as ValleLia.Entities.Entity;
						if (ent != null)
						{
							//文字式
							TextFormatSetting ft = this.panelFormat.Format;

							// Automatic offset resizing is turned off while the settings are
							// applied; AutoAdjustment is turned on near the end.
							this.entity.AutoResizeOfOffset = false;

							//文字エンティティの基準サイズ
							if (this.panelFormat.StandardScale < 0)
							{
								//文字のデフォルトの尺度、ビューポートから。
								if (this.CurrentViewport != null &&
									this.CurrentViewport.TransformScale != 0)
								{
									// A negative panel StandardScale means it is taken from the
									// view: the inverse of the viewport's TransformScale, e.g.
									// 0.01 gives 100. It falls back to the text's owner surface
									// and then to 1 when no non-zero scale is available.
									double scale = 1.0 / this.CurrentViewport.TransformScale;
									this.entity.StandardScale = scale;
								}
								else
								{
									if (this.entity.OwnerDrawingSurface != null &&
										this.entity.OwnerDrawingSurface.TransformScale != 0)
									{
										double scale = 1.0 / this.entity.OwnerDrawingSurface.TransformScale;
										this.entity.StandardScale = scale;
									}
									else
									{
										this.entity.StandardScale = 1;
									}
								}
							}
							else
							{
								this.entity.StandardScale = this.panelFormat.StandardScale;
							}

							this.entity.FontName = ft.FamilyName;
							this.entity.Bold = ft.Bold;
							this.entity.Italic = ft.Italic;
							this.entity.Lateral = false;
							this.entity.Size = ft.TextSize;
							this.entity.FontRatio = ft.Magnification;
							this.entity.CharVacancy = ft.Space;
							this.entity.LineVacancy = ft.LineSpace;
							this.entity.HorizontalMargin = ft.LeftRightMargin;
							this.entity.VerticalMargin = ft.TopBottomMargin;

							{
								this.entity.TextType = Text.DrawingType.Text;
								TextCreatePanelFormat1.TextStyle style = this.panelFormat.Style;
								this.entity.Background = style.Background;
							}
							
							// The format depends on the linked entity; fent is null when the
							// entity is not a FacilityEntity, and GetFormatString then skips its
							// number checks.
							this.entity.OriginFormat = this.GetFormatString(fent);

							if (this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1 ||
								this.GetRadioType() == RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2)
							{
								this.entity.HaveLine = true;
							}
							else
							{
								this.entity.HaveLine = false;
							}

							if (this.panelStyle != null)
							{
								this.entity.ArrowType = this.panelStyle.ArrowType;
								this.entity.ArrowL = (float)this.panelStyle.ArrowLength;
								this.entity.ArrowW = (float)this.panelStyle.ArrowWidth;
								this.entity.ArrowD = (float)this.panelStyle.ArrowDiameter;
							}
							// Uses the current linked entity, not the first one as the
							// parameterless overload does.
							this.entity.DuctLead = this.GetDuctLead(dbent);

							this.entity.Placement = this.panelFormat.Placement;

							switch (this.commandType)
							{
							case CommandTypes.CellNumber:
								break;
							case CommandTypes.BlinkPartition:
								{
									this.entity.ExtendedDecorationForBlinkPartition =
											ValleLia.Math.StringConvert.ToEnum<RouteInfomationText.ExtendedDecorationTypeForBlinkPartition>(this.panelBlinkPartition.ExtendedDecoration);
									this.entity.ExtendedDecorationSize = this.panelBlinkPartition.Diameter;
									this.entity.UpdateExtendedDecorationSpace();
								}
								break;
							default:
								{
									if (this.entity.HaveLine)
									{
										this.entity.Decoration = this.panelStyle.DecorationOfLeadLine;
									}
									else
									{
										this.entity.Decoration = this.panelStyle.DecorationOfFree;
									}
									this.entity.DecorationSize = this.panelStyle.DecorationSize;
								}
								break;
							}
							// DecorationSize is applied for every command type whenever the style
							// panel exists, including CellNumber and BlinkPartition, which skip
							// the default branch above.
							if (this.panelStyle != null)
							{
								this.entity.DecorationSize = this.panelStyle.DecorationSize;
							}

							// For cell numbers the decoration follows the cell's mark type; if
							// both checks are true, Circle wins because it is set last.
							if (this.commandType == CommandTypes.CellNumber)
							{
								ValleLia.Entities.Facility.Cell cel = dbent as ValleLia.Entities.Facility.Cell;
								if (cel != null)
								{
									if (cel.IsCellNoMarkCube())
									{
										this.entity.Decoration = Text.DecorationType.Arc;
									}
									if (cel.IsCellNoMarkCircle())
									{
										this.entity.Decoration = Text.DecorationType.Circle;
									}
								}
							}

							// コマンドレイヤーID
							if (this.LayerPanel.ManualChecked)
							{
								// Manual layer selection takes the command's layer. Otherwise the
								// text follows the linked entity's layer, or for an entity with a
								// non-zero ExternalID, a layer found from the external entity.
								this.entity.LayerID = GetLayerID();
							}
							else
							{
								if (ent.ExternalID == 0)
								{
									this.entity.LayerID = ent.LayerID;
								}
								else
								{
									this.entity.LayerID = GetLayerIDBasedExternalEntityLayer(ent.ExternalID, ent.ID);
								}
							}
							this.entity.PenColor = this.DesignPanel.Color;
							this.entity.PenWidth = this.DesignPanel.Width;
							this.entity.PenPattern = this.DesignPanel.Pattern;

							switch (this.commandType)
							{
							case CommandTypes.FabricateNumber:
							case CommandTypes.FabricateNumberDuct:
							case CommandTypes.CellNumber:
							case CommandTypes.BlinkPartition:
							case CommandTypes.FabricateNumberSpiralDuct:
								{
									//自動選択のとき固定(付加階)
								}
								break;
							default:
								{
									// Only the free-style commands take a floor name from the
									// content panel; the numbering, cell and blink commands keep
									// the floor set by automatic selection.
									this.entity.CustomizedBaseFloorName = this.panelContent.BaseFloorName;
								}
								break;
							}

							if (this.commandType == CommandTypes.BlinkPartition)
							{
								//常時印字
								this.entity.Tentative = false;
							}
							else
							{
								this.entity.Tentative = this.panelStyle.NoPrint;
							}
							switch (this.commandType)
							{
							case CommandTypes.FabricateNumber:
							case CommandTypes.FabricateNumberDuct:
							case CommandTypes.FabricateNumberSpiralDuct:
								{
									this.entity.UseConnectCenter = true; //中心を検査ルートの中点とする。
								}
								break;
							}

							// 文字基礎角度はパネル値を使用
							if (this.panelStyle != null)
							{
								this.entity.BaseAngleMode = this.panelStyle.BaseAngleMode;
							}
						
							//文字の配置
							this.entity.BaseAlignment = this.panelFormat.BaseAlignment;
							this.entity.BaseAlignmentManualed = this.panelFormat.BaseAlignmentManualed;
						
							//今回のパラメータで処理
							this.entity.UpdateRouteData();

							// BaseAngleMode is applied again after UpdateRouteData, so the panel's
							// value is the one in place when UpdateAlignment runs.
							if (this.panelStyle != null)
							{
								this.entity.BaseAngleMode = this.panelStyle.BaseAngleMode;
							}
							this.entity.UpdateAlignment();

							this.entity.AutoAdjustment = true;

							//文字線を最初に戻す。
							//すべての文字線を戻してしまうとクリックから動かした流れでエラーになる。
							this.entity.SortLeadLineEntity();
							
							//指示点の固定
							this.entity.TextPositionLocked = this.IsFixPos();
							
							base.Invalidate();
						}
					}
				}
				else
				{
					// Without linked entities nothing can be applied, so the temporary entity is
					// repeated instead.
					base.RepeatTemp();
				}
			}
			else
			{
				base.RepeatTemp();
			}
		}

		/// <summary>
		/// A plain type test: returns the entity as IRoute, or null if it does not implement it.
		/// </summary>
		private IRoute GetIRoute(ValleLia.Databases.DbEntity ent)
		{
			IRoute iroute = ent as IRoute;
			if (iroute == null)
			{
				return null;
			}
			return iroute;
		}

		/// <summary>
		/// Toggles the text-setting dropper. Clicking while that same key is active cancels it;
		/// otherwise it starts with a prompt that leaves out decoration for cell numbers. The
		/// select dropper's check is cleared in both cases so only one dropper button shows as
		/// active.
		/// </summary>
		private void OnTextSettingSpuitClicked(object sender, EventArgs e)
		{
			string spuitKey = "TextSetting";
			this.panelFormat.SelectSpuitChecked = false;
			if (base.IsSpuiting() && spuitKey == base.GetSpuitKey())
			{
				base.CancelSpuit();
				this.panelFormat.TextSettingSpuitChecked = false;
			}
			else
			{
				if (this.commandType == CommandTypes.CellNumber)
				{
					base.StartSpuit(spuitKey, "書式、引出し線を参照する文字を選択します", "Dropper");
				}
				else
				{
					base.StartSpuit(spuitKey, "書式、引出し線、装飾を参照する文字を選択します", "Dropper");
				}
				this.panelFormat.TextSettingSpuitChecked = true;
			}
		}

		/// <summary>
		/// Keeps the style radio in line with whether a picked text has a lead line. A text with a
		/// line switches a non-lead-line mode to Leadline1. A text without a line switches a
		/// lead-line mode to Center, Route or Free, depending on the command and category. Other
		/// combinations leave the radio as it is. Each switch calls RadioButtonChanged so the
		/// dependent UI updates.
		/// </summary>
		private void SetArrowRadioType(bool haveLine)
		{
			if (this.GetRadioType() != RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1 &&
				this.GetRadioType() != RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2)
			{
				if (haveLine)
				{
					if (this.panelStyle != null)
					{
						this.panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1;
						this.RadioButtonChanged(null, null);
					}
				}
			}
			else if (haveLine == false)
			{
				switch (this.commandType)
				{
				case CommandTypes.RouteInfomation:
				case CommandTypes.FabricateNumber:
				case CommandTypes.FabricateNumberDuct:
				case CommandTypes.FabricateNumberSpiralDuct:
					{
						// Category value 9 selects Center placement; every other category uses
						// Route placement.
						if (this.categoryType == (EntityInfo.CategoryTypes)9)
						{
							this.panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center;
						}
						else
						{
							this.panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route;
						}
					}
					break;
				default:
					{
						this.panelStyle.RadioType = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free;
					}
					break;
				}
				this.RadioButtonChanged(null, null);
			}
		}

		/// <summary>
		/// Returns a new list with non-diffusers first in reverse order and Diffuser entities after
		/// them in their original order. For example, [B, D1, C, D2] becomes [C, B, D1, D2]. A null
		/// input gives null.
		/// </summary>
		private List<ValleLia.Databases.DbEntity> GetSortedEntities(List<ValleLia.Databases.DbEntity> ents)
		{
			if (ents == null)
			{
				return null;
			}
			List<ValleLia.Databases.DbEntity> list = new List<ValleLia.Databases.DbEntity>();
			foreach (ValleLia.Databases.DbEntity ent in ents)
			{
				ValleLia.Databases.DbEntity dbe = ent as ValleLia.Databases.DbEntity;
				if (ent.GetType() == typeof(ValleLia.Entities.Facility.Diffuser))
				{
					list.Add(dbe);
					continue;
				}
				if (list.Count == 0)
				{
					list.Add(dbe);
					continue;
				}
				list.Insert(0, dbe);
			}
			return list;
		}

		/// <summary>
		/// Moves the entity whose ExternalID and ID match entID to the front of ents, changing the
		/// list in place. The list is left unchanged if it is empty or its first element already
		/// has that key. If several elements match, they end up at the front in reverse order.
		/// </summary>
		private void MovedEntityIDToTop(ValleLia.Tools.EntityKey entID, List<ValleLia.Databases.DbEntity> ents)
		{
			if (ents != null && ents.Count > 0)
			{
				if (entID == ents[0].EntityKey)
				{
					return;
				}

				List<ValleLia.Databases.DbEntity> list = new List<ValleLia.Databases.DbEntity>();
				foreach (ValleLia.Databases.DbEntity ent in ents)
				{
					if (ent.ExternalID == entID.ExternalID &&
						ent.ID == entID.EntityID)
					{
						list.Insert(0, ent);
					}
					else
					{
						list.Add(ent);
					}
				}
				ents.Clear();
				ents.AddRange(list);
			}
		}

		/// <summary>
		/// Puts the route nearest the last selected point at the front of ents. A selected route is
		/// used directly. Otherwise distances are measured in the viewport's plane through the
		/// origin, or in the XY plane when there is no viewport. The nearest route wins over any
		/// non-route, even a closer one, and a non-route is used only when ents holds no route.
		/// </summary>
		private void MovedCursorNearestRouteToTop(List<ValleLia.Databases.DbEntity> ents)
		{
			SelectedEntity selEnt = this.selectEntity.GetLastSelectedEntity();
			if (selEnt == null)
			{
				return;
			}

			ValleLia.Databases.DbEntity routeEntity = null;

			ValleLia.Entities.Facility.FacilityEntity fe = selEnt.Entity as ValleLia.Entities.Facility.FacilityEntity;
			if (fe != null && fe.IsRoute())
			{
				routeEntity = selEnt.Entity;
			}
			else
			{
				//最寄りのルートを断面で探す。

				//選択ビューポートのNormal
				ValleLia.Math.Plane plane = new ValleLia.Math.Plane();
				plane.Point = Point.Empty;
				if (selEnt.Viewport != null)
				{
					plane.Normal = selEnt.Viewport.Normal;
				}
				else
				{
					plane.Normal = Point.ZVector;
				}

				//検査位置
				Point vecA = selEnt.SelectPoint;
				Point vecA2 = selEnt.SelectPoint2;
				Point vecDiv = (vecA - vecA2) * 2;
				// vecA3 is 2·SelectPoint − SelectPoint2, the second select point mirrored through
				// the first. For example, points (5,0,0) and (3,0,0) give (7,0,0).
				Point vecA3 = vecA2 + vecDiv;
				Point vecAX = plane.Project(vecA3);

				//最短距離の検査
				double len = double.MaxValue;
				ValleLia.Databases.DbEntity routeEnt = null;
				double lenx = double.MaxValue;
				ValleLia.Databases.DbEntity ductEnt = null;
				foreach (ValleLia.Databases.DbEntity ent in ents)
				{
					ValleLia.Entities.Entity e = ent as ValleLia.Entities.Entity;
					if (e != null)
					{
						//検査ポイント
						Point vec = new Point();
						IRouteInfomation iroute = e as IRouteInfomation;
						if (iroute != null)
						{
							vec = iroute.GetRouteInfomationBasePoint(this.IsUseConnectCenter());
						}
						else
						{
							vec = e.BasePoint;
						}
						if (e != null)
						{
							Point vecBase = e.ExternalBasePoint;
							vec += vecBase;
						}
						{
							// 検査距離
							Point vecDist = plane.Project(vec) - vecAX;
							double length = vecDist.Length();
							ValleLia.Entities.Facility.FacilityEntity enfe = e as ValleLia.Entities.Facility.FacilityEntity;
							// Routes and non-routes keep separate minimum distances, so a close
							// non-route never replaces a route candidate.
							if (enfe != null && enfe.IsRoute())
							{
								if (len > length)
								{
									len = length;
									routeEnt = ent;
								}
							}
							else
							{
								if (lenx > length)
								{
									lenx = length;
									ductEnt = ent;
								}
							}
						}
					}
				}
				// If ents has no Entity at all, routeEntity stays null and the list order is left
				// alone.
				if (routeEnt != null)
				{
					routeEntity = routeEnt;
				}
				else
				{
					routeEntity = ductEnt;
				}
			}

			if (routeEntity != null)
			{
				ValleLia.Tools.EntityKey entID = new EntityKey(routeEntity.ExternalID, routeEntity.ID);
				this.MovedEntityIDToTop(entID, ents);
			}
		}
	}
}
