/*
 * Positions and formats a route information text against the entities it is linked to. Static and
 * instance helpers convert heights and depths between absolute values and a chosen base floor.
 * Geometry helpers pick which lead-line route to attach to and where, decide whether a linked
 * facility is drawn single-line in a given surface, and read link numbers and layer ids from
 * linkage data. Text-fitting methods use the primitive's line and character widths to stretch
 * spacing or font ratio. The lead-line id lists `leadLineEntIDs` and `externalLeadLineEntIDs` are
 * parallel, always read and written at the same index, and `SortLeadLineEntity` rebuilds both
 * before regenerating the string format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Shading;

namespace ValleLia.Entities.Facility
{
	public partial class RouteInfomationText
		: CommonEntity
		, ICreatePrimitiveList
		, IMove
		, IRotate
		, IScale
		, IReverse
		, IModifyOnAxis
		, IModifyPoint
		, IModifyAngle
		, IDeleteRange
		, ICopyToClipboard
		, IBaseFloorName
		, ILinkExternalEntity
		, IAddPoint
		, IDeletePoint
	{
		/// <summary>
		/// Builds an absolute height first, then makes it relative to a floor. With a base floor it
		/// is that floor's level plus `height`. Without one it is the entity's base point Z, plus
		/// the external base point Z in a non-external database; `height` is used only for
		/// non-Entity objects. Example: base floor level 3000, height 500 gives absolute 3500, and
		/// a customized floor at level 3000 then returns 500.
		/// </summary>
		protected static double CorrectHeightByBaseFloor(Database database, DbEntity ent, double height, int floorOffset, string customizedBaseFloorName, ref double absoluteHeight)
		{
			absoluteHeight = 0.0;
			string baseFloorName = null;
			if(ent.EnabledBaseFloor)
			{
				double absoluteFloorHeight = 0;
				ent.FloorHeightSetting.GetFloorLevel(ent.BaseFloor, ref absoluteFloorHeight);
				absoluteHeight = absoluteFloorHeight + height;
				// The level comes from the entity's own floor setting, but the name is kept only
				// if this database also knows the floor; otherwise the absolute height is returned
				// unchanged.
				if(database.FloorHeightSetting.Contains(ent.BaseFloor))
				{
					baseFloorName = ent.BaseFloor;
				}
			}
			else
			{
				Entity e = ent as Entity;
				if(e != null)
				{
					Math.Point basePoint = e.BasePoint;
					absoluteHeight = basePoint.Z;
					if(!database.IsExternal)
					{
						Math.Point externalBasePoint = e.ExternalBasePoint;
						absoluteHeight = externalBasePoint.Z + absoluteHeight;
					}
				}
				else
				{
					absoluteHeight = height;
				}
			}
			// A customized base floor name takes precedence over the entity's base floor;
			// `floorOffset` shifts either one by that many floors before its level is used.
			if(!string.IsNullOrEmpty(customizedBaseFloorName))
			{
				double floorHeight = 0;
				string floorName = GetFloorNameByOffset(database.FloorHeightSetting, customizedBaseFloorName, floorOffset);
				database.FloorHeightSetting.GetFloorLevel(floorName, ref floorHeight);
				return absoluteHeight - floorHeight;
			}
			else if(!string.IsNullOrEmpty(baseFloorName))
			{
				string floorName = GetFloorNameByOffset(database.FloorHeightSetting, baseFloorName, floorOffset);
				return database.FloorHeightSetting.GetReviceHeightFromFloor(absoluteHeight, floorName);
			}
			return absoluteHeight;
		}

		protected double CorrectHeightByBaseFloor(DbEntity ent, double height, int floorOffset, ref double absoluteHeight)
		{
			// Supplies this text's own database and customized base floor name to the static
			// overload.
			return CorrectHeightByBaseFloor(Database, ent, height, floorOffset, CustomizedBaseFloorName, ref absoluteHeight);

		}
		protected double CorrectHeightByBaseFloor(DbEntity ent, double height, int floorOffset)
		{
			double absHeight = 0;
			// Same result, with the absolute height discarded.
			return CorrectHeightByBaseFloor(ent, height, floorOffset, ref absHeight);
		}

		/// <summary>
		/// Rebases a depth from the entity's base floor onto a target floor: depth minus the entity
		/// floor level plus the target floor level. The target is `CustomizedBaseFloorName` if set,
		/// else the entity's floor if this object's floor setting contains it. Example: depth 3500,
		/// entity floor 3000, customized floor 4000 gives 500 + 4000 = 4500. Non-Entity objects and
		/// disabled base floors return the depth unchanged.
		/// </summary>
		protected double CorrectDepthByBaseFloor(DbEntity ent, double depth)
		{
			Entity e = ent as Entity;
			if(e == null)
			{
				return depth;
			}

			string baseFloorName = null;
			if(e.EnabledBaseFloor)
			{
				double absoluteFloorHeight = 0;
				ent.FloorHeightSetting.GetFloorLevel(ent.BaseFloor, ref absoluteFloorHeight);
				double revicedReviceHeight = depth - absoluteFloorHeight;
				if(FloorHeightSetting.Contains(e.BaseFloor))
				{
					baseFloorName = e.BaseFloor;
				}
				if(!string.IsNullOrEmpty(CustomizedBaseFloorName))
				{
					baseFloorName = CustomizedBaseFloorName;
				}

				if(!string.IsNullOrEmpty(baseFloorName))
				{
					double floorHeight = 0;
					FloorHeightSetting.GetFloorLevel(baseFloorName, ref floorHeight);
					return floorHeight + revicedReviceHeight;
				}
				return revicedReviceHeight;
			}
			else
			{
				return depth;
			}
		}

		/// <summary>
		/// Chooses among the lead-line routes the one closest to, or with `nearSide` false the
		/// farthest from, the probe point BasePoint + Offset + vector, measured in XY in surface
		/// coordinates. It also writes into `newBasePoint` where the text's lead line meets that
		/// route. It returns an invalid key, leaving `newBasePoint` untouched, when there is no
		/// line or fewer than two lead-line ids.
		/// </summary>
		protected EntityKey GetBaseEntityFarSide(IDrawingSurface drawingSurface, Math.Point vector, bool nearSide, ref Math.Point newBasePoint)
		{
			double dist = 0.0;
			if(HaveLine && leadLineEntIDs != null && leadLineEntIDs.Count >= 2)
			{
				if(AutoResizeOfOffset && drawingSurface != null)
				{
					// The vector is scaled by the surface scale so the probe offset keeps a
					// constant on-screen size.
					vector *= drawingSurface.TransformScale;
				}

				if(TextType == Text.DrawingType.DifferenceSymbol && drawingSurface != null)
				{
					Math.Matrix matrix1;
					matrix1 = drawingSurface.TransformMatrix;
					vector *= matrix1;
				}
				EntityKey key = new EntityKey();
				Math.Point p = BasePoint + Offset + vector;
				if(drawingSurface != null)
				{
					Math.Matrix matrix = drawingSurface.TransformMatrix;
					p *= matrix;
				}

				int c = this.leadLineEntIDs.Count;
				for(int i = 0; i < c; i++)
				{
					// Reads both parallel lists at the same index, so the external id list must be
					// at least as long as the id list.
					EntityKey key1 = new EntityKey(this.externalLeadLineEntIDs[i], this.leadLineEntIDs[i]);
					Entity next = FindEntity(key1.ExternalID, key1.EntityID) as Entity;
					IRoute r = GetIRoute(next);
					if(r == null)
					{
						continue;
					}

					Math.Point startPoint = r.StartPoint;
					Math.Point endPoint = r.EndPoint;
					// Route points are shifted by the external base point before any surface
					// transform, so every later comparison uses the same space as `p`.
					startPoint += GetExternalBasePoint(next);
					endPoint += GetExternalBasePoint(next);
					Math.Point p1 = startPoint;
					Math.Point p2 = endPoint;
					if(drawingSurface != null)
					{
						Math.Matrix matrix2;
						matrix2 = drawingSurface.TransformMatrix;
						p1 *= matrix2;
						Math.Matrix matrix3;
						matrix3 = drawingSurface.TransformMatrix;
						p2 *= matrix3;
					}

					bool isMatrixConvert = false;
					double distance = -1;
					// A route parallel to the viewport normal projects to a single point in XY.
					// Its distance is therefore taken from its start point to the probe rather
					// than to a segment, and `isMatrixConvert` records that case.
					Viewport v = drawingSurface as Viewport;
					if(v != null)
					{
						Math.Point direction = p2 - p1;
						direction.Normalize();
						Math.Matrix matrix4 = drawingSurface.TransformMatrix;
						Math.Point normal = v.Normal * matrix4;
						if(direction.IsParallel(normal))
						{
							Math.Line tempLine = new Math.Line(p1, p);
							distance = tempLine.LengthXY();
							isMatrixConvert = true;
						}
					}
					// -1 marks that no special-case distance was computed.
					if(distance == -1)
					{
						distance = Math.Line.DistanceXY(p1, p2, p);
					}

					// `dist` starts at 0, so the invalid-key test is what admits the first route;
					// every later route must beat the stored distance strictly.
					if(key.IsInvalid || (nearSide && distance < dist) || (!nearSide && distance > dist))
					{
						key = key1;
						dist = distance;
						Math.Point basePoint = BasePoint;
						Math.Point arrowPoint = GetLeadLineNoArrowPoint();
						if(drawingSurface != null)
						{
							Math.Matrix matrix5;
							matrix5 = drawingSurface.TransformMatrix;
							basePoint *= matrix5;
							Math.Matrix matrix6;
							matrix6 = drawingSurface.TransformMatrix;
							arrowPoint *= matrix6;
						}

						if(isMatrixConvert)
						{
							// For a route seen end-on, the new base point is the route start with
							// the text's own transformed Z, mapped back through the reverse matrix
							// into model coordinates.
							Math.Matrix matrix7;
							matrix7 = drawingSurface.TransformMatrix;
							Math.Point p3;
							p3 = BasePoint * matrix7;
							p1.Z = p3.Z;
							Math.Matrix matrix8;
							matrix8 = drawingSurface.TransformReverseMatrix;
							Math.Point p4;
							p4 = p1 * matrix8;
							newBasePoint = p4;
						}
						else
						{
							Math.Point crossPoint = new Math.Point();
							// The parameter `t` is measured on the transformed segment but applied
							// to the untransformed start and end points, so the result stays in
							// route coordinates. If the lines do not cross, the text's own
							// BasePoint is used.
							if(Math.Line.GetCrossPointXY(p1, p2, basePoint, arrowPoint, true, ref crossPoint))
							{
								double t;
								t = Math.Line.GetProjectInterpolaterXY(p1, p2, crossPoint);
								Math.Point p5;
								p5 = Math.Line.Lerp(startPoint, endPoint, t);
								newBasePoint = p5;
							}
							else
							{
								Math.Point p10 = BasePoint;
								newBasePoint = p10;
							}
						}
					}
				}
				return key;
			}
			EntityKey k = new EntityKey();
			return k;
		}

		/// <summary>
		/// Returns the entity as a route only if it implements `IRoute` and is not of the busduct
		/// box type. Excluded entities are treated as non-routes by the lead-line logic.
		/// </summary>
		protected IRoute GetIRoute(DbEntity ent)
		{
			IRoute r = ent as IRoute;
			if(r == null)
			{
				return null;
			}

			string busbarBox = "Facility.ElRackStraight.BusductBox";
			if(ent.EntityType == busbarBox)
			{
				return null;
			}
			return r;
		}
		/// <summary>
		/// Decides whether the linked facility is shown single-line in the surface. It returns
		/// false when there is no linked facility and for model, block and section surfaces. The
		/// surface must be non-null, since its Type is read right after the facility lookup.
		/// </summary>
		protected bool IsLinkSingle(IDrawingSurface drawingSurface)
		{
			FacilityEntity fac = FindEntity(ExternalLinkID, LinkID) as FacilityEntity;
			if(fac == null)
			{
				return false;
			}

			if(drawingSurface.Type == DrawingSurfaceType.Model)
			{
				return false;
			}
			else if(drawingSurface.Type == DrawingSurfaceType.Block)
			{
				return false;
			}
			else if(drawingSurface.Type == DrawingSurfaceType.Section)
			{
				return false;
			}

			if(drawingSurface.Type == DrawingSurfaceType.Viewport)
			{
				Viewport v = drawingSurface as Viewport;
				if(v.IsViewportBar)
				{
					uint fromId = v.ID;
					// The bar's id is converted to a bar number because the shading-document check
					// is keyed by number.
					int fromNo = Viewport.ToViewportBarNo(fromId);


					if(Database.IsEnableShadingDocumentOfViewportBar(fromNo))
					{
						return false;
					}
					else if(StaticSettings.DoubleSingleOfViewportBar == StaticSettings.DoubleSingleFlags.Double)
					{
						return false;
					}
					else if(StaticSettings.DoubleSingleOfViewportBar == StaticSettings.DoubleSingleFlags.Single)
					{
						return true;
					}
					else
					{
						// External facilities are resolved in order: explicit single/double status
						// on the bar's base viewport, then the external base viewport, then the
						// reference viewport from the external setting. Only if none decides does
						// it fall to the bar's base viewport.
						if(fac.IsExternal)
						{
							Viewport vp = null;
							if(this.IsExternal)
							{
								// An external text looks the base viewport up in the parent
								// database, because its own database holds none of the host's
								// viewports.
								vp = Database.ParentDatabase.Viewports[v.BaseViewportIDOfViewportBar];
							}
							else
							{
								vp = Database.Viewports[v.BaseViewportIDOfViewportBar];
							}

							if(vp != null)
							{
								if(vp.ExternalDoubleSingleStatus.IsSingle(fac.EntityKey))
								{
									return true;
								}

								if(vp.ExternalDoubleSingleStatus.IsDouble(fac.EntityKey))
								{
									return false;
								}


							}

							Viewport baseVP = v.ExternalBaseViewport;
							if(baseVP != null)
							{
								bool isSing = fac.IsSingle(baseVP.ID);
								return isSing;
							}

							ExternalReferenceSetting.Item item = fac.ExternalSettingItem;
							if(item != null)
							{
								uint referVPId = item.ReferenceViewportID;
								// A reference viewport id of 0 means none is set, and the check
								// falls through.
								if(referVPId != 0)
								{
									bool isSing = fac.IsSingle(referVPId);
									return isSing;
								}
							}
						}

						bool isSingle = fac.IsSingle(v.BaseViewportIDOfViewportBar);
						return isSingle;
					}
				}
				else
				{
					// Ordinary viewports follow the same resolution chain for external facilities,
					// using the viewport itself for explicit status.
					if(fac.IsExternal)
					{
						if(v.ExternalDoubleSingleStatus.IsSingle(fac.EntityKey))
						{
							return true;
						}

						if(v.ExternalDoubleSingleStatus.IsDouble(fac.EntityKey))
						{
							return false;
						}

						Viewport baseVP = v.ExternalBaseViewport;
						if(baseVP != null)
						{
							bool isSingle = fac.IsSingle(baseVP.ID);
							return isSingle;
						}

						ExternalReferenceSetting.Item item = fac.ExternalSettingItem;
						if(item != null)
						{
							uint referVPId = item.ReferenceViewportID;
							if(referVPId != 0)
							{
								bool isSingle = fac.IsSingle(referVPId);
								return isSingle;
							}
						}
					}
				}
			}

			// Non-external facilities, and external ones left undecided above, use the surface's
			// viewport id.
			bool b = fac.IsSingle(drawingSurface.ViewportID);
			return b;
		}

		/// <summary>
		/// A non-zero `linkID` means the text is linked to a route.
		/// </summary>
		protected bool IsRouteLink()
		{
			return linkID != 0;
		}
		protected bool IsPositionLink()
		{
			return positionLink;
		}
		/// <summary>
		/// A route counts as vertical when the centers of chained items 1 and 2 coincide in XY
		/// after the owner surface transform but differ in Z. A route missing either item is not
		/// vertical.
		/// </summary>
		protected bool IsVerticalRoute(uint externalID, uint id)
		{
			FacilityEntity fac = FindEntity(externalID, id) as FacilityEntity;
			if(fac != null && fac.IsRoute())
			{
				if(fac.get_ChainedItem(1) != null && fac.get_ChainedItem(2) != null)
				{
					Math.Point p1 = fac.get_ChainedItem(1).CenterPoint;
					Math.Point p2 = fac.get_ChainedItem(2).CenterPoint;
					if(OwnerDrawingSurface != null)
					{
						Math.Matrix matrix1;
						matrix1 = OwnerDrawingSurface.TransformMatrix;
						p1 *= matrix1;
						Math.Matrix matrix2;
						matrix2 = OwnerDrawingSurface.TransformMatrix;
						p2 *= matrix2;
					}
					if(Math.Calc.IsNearZero(p1.DistanceXY(p2)) && !Math.Calc.IsNearValue(p1.Z, p2.Z))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				{
					return false;
				}
			}
			{
				return false;
			}
		}

		/// <summary>
		/// Reads the link number from the Parameter1 of a linkage item whose name starts with
		/// "RouteInfomationLink". External linkage items are searched first, and the first match
		/// returns immediately. Otherwise own items are scanned from last to first, so the last
		/// matching item wins. The result is 1 when nothing matches.
		/// </summary>
		protected int GetLinkedFlexibleLineNo()
		{
			int _No = 1;
		
			Dictionary<uint, List<LinkageItem>> dict = externalLinkageItemDict;
			if(dict != null)
			{
				foreach(uint id in dict.Keys)
				{
					List<LinkageItem> items = externalLinkageItemDict[id];
					foreach(LinkageItem item in items)
					{
						if(item.Name.StartsWith("RouteInfomationLink"))
						{
							if(!string.IsNullOrEmpty(item.Parameter1))
							{
								int No0 = StringConvert.GetParameterParenthesisToInt(item.Parameter1, 0);
								return No0;
							}
						}
					}
				}
			}
			for(int i = CountLinkageItem() - 1; i >= 0; --i)
			{
				LinkageItem item = GetLinkageItem(i);
				if(item != null && item.Name.StartsWith("RouteInfomationLink"))
				{
					if(!string.IsNullOrEmpty(item.Parameter1))
					{
						_No = StringConvert.GetParameterParenthesisToInt(item.Parameter1, 0);
						break;
					}
				}
			}
			return _No;
		}

		/// <summary>
		/// CharacterWidth is in thousandths, so a range width of 20 with CharacterWidth 800 gives
		/// 20 * 0.8 = 16. Text with no laid-out lines measures 0.
		/// </summary>
		protected virtual double GetTextWidth(Text textPrim)
		{
			if (textPrim.DrawingData.LineWidths.Count <= 0)
				return 0.0;

			double result;
			{
				double chWidth;
				chWidth = textPrim.DrawingData.CharacterWidth / 1000.0;
				result = textPrim.DrawingData.Range.Width * chWidth;
			}
			return result;
		}

		protected double GetTextWidth()
		{
			return GetTextWidth(this.primitive);
		}

		/// <summary>
		/// Returns the entity's "LayerID" parameter as a number, or 0 when the entity is not found
		/// or the parameter is absent or empty.
		/// </summary>
		protected virtual uint GetLayerID(uint id)
		{
			string param = null;
			DbEntity ent = FindEntity(id);
			if (ent == null)
				return 0;

			param = "";
			if (ent.GetParameter("LayerID", ref param) && !string.IsNullOrEmpty(param))
			{
				uint layerId;
				layerId = StringConvert.ToUInt32 ( param );
				return layerId;
			}
			else
			{
				return 0;
			}
		}
		/// <summary>
		/// Spreads the gap between the target width and the current text width over the character
		/// gaps of the widest line, and adds the result to `CharVacancy`. Example: target 30, text
		/// width 20, widest line of 6 characters gives 5 gaps and adds 2. A one-character line
		/// takes the whole difference, and a narrower target gives a negative amount.
		/// </summary>
		public virtual void SetCharVacancy(double totalWidth, double viewScale)
		{
			if(this.primitive.DrawingData.LineWidths.Count <= 0)
			{
				return;
			}
			// Scaled text measures in its own units, so the target width is multiplied by the view
			// scale or divided by the standard scale before comparison.
			if(this.primitive.DrawingData.Scaling)
			{
				if(this.primitive.StandardScale == 0.0)
				{
					totalWidth *= viewScale;
				}
				else
				{
					totalWidth = 1.0 / this.primitive.StandardScale * totalWidth;
				}
			}

			int maxWidthLIneIndex;
			double chVacancy;
			{
				int ch;
				int i;
				double chWidth;
				double textWidth;
				chWidth = primitive.DrawingData.CharacterWidth / 1000.0;
				textWidth = this.primitive.DrawingData.Range.Width * chWidth;
				ch = 0;
				i = 1;
		
				// Finds the widest line; the strict comparison keeps the earlier line on ties.
				if(1 < this.primitive.DrawingData.LineWidths.Count)
				{
					do
					{
						ValleLia.Drawing.Text.LineWidth w1 = this.primitive.DrawingData.LineWidths[i];
						ValleLia.Drawing.Text.LineWidth w = this.primitive.DrawingData.LineWidths[ch];
						if(w1.Width > w.Width)
						{
							ch = i;
						}
						i = i + 1;
					}
					while(i < this.primitive.DrawingData.LineWidths.Count);
				}
				maxWidthLIneIndex = ch;
				{
					ValleLia.Drawing.Text.LineWidth w = this.primitive.DrawingData.LineWidths[ch];
					int chCount;
					chCount = w.Count - 1;
					{
						chVacancy = (totalWidth - textWidth);
						if(chCount > 0)
						{
							chVacancy = (chVacancy) / chCount;
						}
					}
				}
			}
			this.CharVacancy += chVacancy;
		}
		public virtual void SetFontRatio(double totalWidth, double viewScale)
		{
			if(this.primitive.DrawingData.LineWidths.Count <= 0)
			{
				return;
			}
			if(this.primitive.DrawingData.Scaling)
			{
				if(this.primitive.StandardScale == 0.0)
				{
					totalWidth *= viewScale;
				}
				else
				{
					totalWidth = 1.0 / this.primitive.StandardScale * totalWidth;
				}
			}
		
			double fVacancy=0;
			int maxWidthLIneIndex;
			double ratio;
			{
				int ch;
				int i;
				double chWidth;

				chWidth = this.primitive.DrawingData.CharacterWidth / 1000.0;
				int startIndex;
				double w111 = this.primitive.DrawingData.Range.Width * chWidth;
				ch = 0;
				i = 1;
		
				if(1 < this.primitive.DrawingData.LineWidths.Count)
				{
					do
					{
						ValleLia.Drawing.Text.LineWidth w1 = this.primitive.DrawingData.LineWidths[i];
						ValleLia.Drawing.Text.LineWidth w = this.primitive.DrawingData.LineWidths[ch];
						if(w1.Width > w.Width)
						{
							ch = i;
						}
						i = i + 1;
					}
					while(i < this.primitive.DrawingData.LineWidths.Count);
				}
				maxWidthLIneIndex = ch;
				{
					ValleLia.Drawing.Text.LineWidth w1 = this.primitive.DrawingData.LineWidths[ch];
					startIndex = w1.StartIndex;
					ValleLia.Drawing.Text.LineWidth w = this.primitive.DrawingData.LineWidths[ch];
					int chCount = w.Count;
					{
						fVacancy = 0;
						{
							int j = 0;
							if(0 < chCount)
							{
								do
								{
									fVacancy = (this.primitive.DrawingData.Ranges[j + startIndex].Width * chWidth + fVacancy);
									j = j + 1;
								}
								while(j < chCount);
								{
									// A zero-width line, or a ratio of zero or below, leaves
									// `FontRatio` unchanged.
									if(fVacancy != 0.0)
									{
										ratio = ((totalWidth - w111 + fVacancy)) / fVacancy;
										if(ratio > 0)
										{
											this.FontRatio = (this.FontRatio * ratio);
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
		/// Rebuilds the lead-line lists from a copy, dropping ids that no longer resolve.
		/// Stand-pipe texts keep the original order. Non-route entities are appended, except that
		/// an exact Diffuser goes to the front once the list is non-empty. Routes are placed by
		/// `SetLeadLineIDByFarDistanceOrder` relative to BasePoint + Offset.
		/// </summary>
		public void SortLeadLineEntity()
		{
			int i;
			List<uint> tempExternalEnt;
			List<uint> tempEnt;
			DbEntity ent;
			FacilityEntity fac;
			if (leadLineEntIDs != null && leadLineEntIDs.Count != 0)
			{
				// Backed up before the lists are cleared.
				this.Backup();
				Math.Point basePoint;
				{
					Math.Point p;
					p = Offset;
					basePoint = BasePoint + p;
				}
				tempExternalEnt = new List<uint>();
				tempExternalEnt.AddRange(externalLeadLineEntIDs);
				tempEnt = new List<uint>();
				tempEnt.AddRange(leadLineEntIDs);
				externalLeadLineEntIDs.Clear();
				leadLineEntIDs.Clear();
				i = 0;
				if(0 < tempEnt.Count)
				{
					do
					{
						ent = FindEntity(tempExternalEnt[i], tempEnt[i]);
						if(ent != null)
						{
							if(ForStandPipe)
							{
								externalLeadLineEntIDs.Add(tempExternalEnt[i]);
								leadLineEntIDs.Add(tempEnt[i]);
							}
							else if(GetIRoute(ent) == null)
							{
								fac = ent as FacilityEntity;
								if(fac != null && fac.GetType ()==typeof ( Diffuser )&&leadLineEntIDs.Count>0)
								{

									externalLeadLineEntIDs.Insert(0, tempExternalEnt[i]);
									leadLineEntIDs.Insert(0, tempEnt[i]);
								}
								else
								{
									externalLeadLineEntIDs.Add(tempExternalEnt[i]);
									leadLineEntIDs.Add(tempEnt[i]);
								}
							}
							else
							{
								this.SetLeadLineIDByFarDistanceOrder(basePoint, ent);
							}
						}
						i = i + 1;
					}
					while(i < tempEnt.Count);
				}
				if (!ForStandPipe&&this.IsLeadLineIDByHigherOrder(this.OwnerDrawingSurface))
				{
					this.SetLeadLineIDByHigherOrder(this.OwnerDrawingSurface);
				}
				// A single 0/0 pair keeps both lists non-empty when nothing resolved.
				if (leadLineEntIDs.Count == 0)
				{
					externalLeadLineEntIDs.Add(0);
					leadLineEntIDs.Add(0);
				}
				// The flag is raised only around `CreateStringFormat` and cleared right after.
				this.stopLinkUpdate = true;
				this.CreateStringFormat();
				this.stopLinkUpdate = false;
			}
		}
		/// <summary>
		/// Recomputes `BaseAlignment` unless it was set manually. It returns true only when the
		/// value changed, and false when manual or when a line-less text has no base link entity.
		/// </summary>
		public bool UpdateAlignment()
		{
			if(BaseAlignmentManualed)
			{
				return false;
			}

			Alignment align = BaseAlignment;

			IDrawingSurface os = OwnerDrawingSurface;

			if(HaveLine)
			{
				// Starts from Left, which stays if the text offset has zero length in XY.
				BaseAlignment = Alignment.Left;
				alignment = Alignment.Left;

				Math.Point p1, p2;
				{
					p1 = new Math.Point();
					p2 = new Math.Point();
					{
						GetDispVector(os, ref p1, ref p2);
					}
				}

				Math.Point p3;
				{

					// With a polyline lead line, the direction runs from the last lead-line point
					// to the text position; otherwise it is the offset relative to the lead-line
					// offset.
					if(Polyline)
					{
						Math.Point leadLinePoint;
						leadLinePoint = leadLinePoints.LastPoint;

						Math.Point offset;
						offset = Offset;
						p3 = BasePoint + offset - leadLinePoint;
					}
					else
					{
						Math.Point offset;
						offset = LeadLineOffset;
						p3 = Offset - offset;
					}

					if(os != null)
					{
						Math.Matrix matrix01;

						matrix01 = os.TransformMatrix;
						p3 *= matrix01;

						Math.Matrix matrix;

						matrix = os.TransformMatrix;
						p1 *= matrix;
					}

					if(!p3.IsNearXY())
					{
						// The angle is taken relative to the display direction. Example: offset at
						// 100 degrees and display at 10 gives 90, which is Top for undecorated
						// text.
						SetBaseAlignment(Math.Angle.Revise360(p3.AngleXY() - p1.AngleXY()));
					}
				}

				this.alignment = BaseAlignment;
			}
			else
			{
				DbEntity baseEnt = GetBaseLinkEntity();
				if(baseEnt == null)
				{
					return false;
				}

				IRoute baseRoute = GetIRoute(baseEnt);

				Math.Point offset = Offset;
			
				// With no offset, the alignment depends on the route kind: ducts and electric
				// routes other than pipes and cable pipes go Bottom, other facility routes Top,
				// frame routes ask the frame, and everything else Bottom.
				if(offset.IsEmpty())
				{
					if(baseRoute != null)
					{
						FacilityEntity baseFacility = baseEnt as FacilityEntity;
						if(baseFacility != null)
						{
							if ( baseFacility.GetType ()==typeof ( Duct )||( baseFacility.IsElectric () && !baseFacility.IsElPipe () && !baseFacility.IsElCablePipe () ) )
							{
								BaseAlignment = Alignment.Bottom;
							}
							else
							{
								BaseAlignment = Alignment.Top;
							}
						}
						else
						{
							IFrameRoute frameEnt = baseEnt as IFrameRoute;
							if(frameEnt != null)
							{
								BaseAlignment = frameEnt.GetFrameRouteInfomationTextAlignment();
							}
							else
							{
								BaseAlignment = Alignment.Bottom;
							}
						}
					}
					else
					{
						BaseAlignment = Alignment.Bottom;
					}
				}
				else
				{
					string zoneType = "General.Zone";
					// With an offset, zones go Bottom and all other entities go Top.
					if(baseEnt.EntityType.StartsWith(zoneType))
					{
						BaseAlignment = Alignment.Bottom;
					}
					else
					{
						BaseAlignment = Alignment.Top;
					}
				}
			}
			return align != BaseAlignment ? true : false;
		}

		/// <summary>
		/// Maps a degree angle to an alignment according to the decoration, with 0.001-degree
		/// tolerance at the band edges. Decorations not listed here, and angles outside every band,
		/// leave `BaseAlignment` unchanged.
		/// </summary>
		public void SetBaseAlignment(double angle)
		{
			if(Decoration == Text.DecorationType.None)
			{
				if(Math.Angle.IsNear(angle, 90))
				{
					BaseAlignment = Alignment.Top;
				}
				else if(Math.Angle.IsNear(angle, 270))
				{
					BaseAlignment = Alignment.Bottom;
				}
				else if(angle >= -0.001 && angle < 90.001)
				{
					BaseAlignment = Alignment.LeftBottom;
				}
				else if(angle > 269.999 && angle <= 360.001)
				{
					BaseAlignment = Alignment.LeftBottom;
				}
				else if(angle > 90 && angle < 270)
				{
					BaseAlignment = Alignment.RightBottom;
				}
			}
			else if(Decoration == Text.DecorationType.Underline)
			{
				if(angle >= -0.001 && angle < 90.001)
				{
					BaseAlignment = Alignment.Left;
				}
				else if(angle > 269.999 && angle <= 360.001)
				{
					BaseAlignment = Alignment.Left;
				}
				else if(angle > 90 && angle < 270)
				{
					BaseAlignment = Alignment.RightTop;
				}
			}
			else if(Decoration == Text.DecorationType.Circle || Decoration == Text.DecorationType.Box)
			{
				BaseAlignment = Alignment.Bottom;
			}
			else if(Decoration == Text.DecorationType.Start || Decoration == Text.DecorationType.End || Decoration == Text.DecorationType.StartEnd)
			{
				// For start and end decorations, angles near 0 or 360 give LeftBottom. Exact
				// quadrant angles have fixed alignments, and the open quadrants between them get
				// their own alignments.
				if(!Math.Angle.IsNear(angle, 0) && !Math.Angle.IsNear(angle, 360))
				{
					if(Math.Angle.IsNear(angle, 90))
					{
						BaseAlignment = Alignment.Top;
					}
					else if(Math.Angle.IsNear(angle, 180))
					{
						BaseAlignment = Alignment.RightBottom;
					}
					else if(Math.Angle.IsNear(angle, 270))
					{
						BaseAlignment = Alignment.Bottom;
					}
					else if(angle > 0 && angle < 90)
					{
						BaseAlignment = Alignment.Left;
					}
					else if(angle > 90 && angle < 180)
					{
						BaseAlignment = Alignment.RightTop;
					}
					else if(angle > 180 && angle < 270)
					{
						BaseAlignment = Alignment.RightBottom;
					}
					else if(angle > 270 && angle < 360)
					{
						BaseAlignment = Alignment.LeftBottom;
					}
				}
				else
				{
					BaseAlignment = Alignment.LeftBottom;
				}
			}
		}
	}
}
