/*
 * Manages a route-information text's links to other entities, its offset from its base point, and
 * the editing of its polyline lead line. Links to entities in another external drawing go into a
 * dictionary keyed by that external ID; all other links go to the base class's linkage list, and
 * the add and delete helpers choose between the two. The offset helpers work out where the text
 * sits relative to its base point: an initial offset for locked text, a minimum clearance from the
 * route, and compensation when the base point or alignment changes. The polyline helpers turn
 * lead-line points into segments and move vertices when a numbered grip is dragged, then re-run
 * alignment.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using Calc = ValleLia.Math.Calc;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
	{
		/// <summary>
		/// Falls back to the fixed type name when entityTypeName is null or empty.
		/// </summary>
		public override string EntityType
		{
			get
			{
				if (string.IsNullOrEmpty(this.entityTypeName))
				{
					return "Facility.RouteInfomationText.RouteInfomationText";
				}
				return this.entityTypeName;
			}
		}

		public override bool NotSearchForShadingOfViewportBar => true;

		public override int SortNoForExport2D => 4;

		/// <summary>
		/// The floor comes from the base link entity only when this text is in linked-floor view
		/// state and that entity has its base floor enabled; every other case yields an empty
		/// string. The setter ignores assignments, so the value is always derived.
		/// </summary>
		public virtual string BaseFloorName
		{
			get
			{
				if (!this.IsLinkedFloorViewState)
				{
					return "";
				}
				DbEntity baseLinkEntity = this.GetBaseLinkEntity();
				if (baseLinkEntity != null && baseLinkEntity.EnabledBaseFloor)
				{
					string baseFloor = baseLinkEntity.BaseFloor;
					GC.KeepAlive(this);
					return baseFloor;
				}
				GC.KeepAlive(this);
				return "";
			}
			set
			{
			}
		}

		/// <summary>
		/// A new instance is filled through Copy, so any state that Copy does not transfer is left
		/// at its default.
		/// </summary>
		public override DbEntity Clone()
		{
			RouteInfomationText routeInfomationText = new RouteInfomationText();
			routeInfomationText.Copy(this);
			return routeInfomationText;
		}

		/// <summary>
		/// Restores the separator that previousStringFormat used, overriding whatever separator the
		/// current setting put into StringFormat. The first component with no LinkName is taken as
		/// the old separator. Nothing changes when the old format has at most one component, or
		/// when the old separator already equals the setting.
		/// </summary>
		private void KeepSeparaterOnDrawing(string previousStringFormat)
		{
			try
			{
				List<StringConvert.FormatComponent> values = StringConvert.DivStringFormat(previousStringFormat);
				if (values.Count <= 1)
				{
					return;
				}
				string text = "";
				foreach (StringConvert.FormatComponent item in values)
				{
					if (item.LinkName == null)
					{
						text = item.Value;
						break;
					}
				}
				string value = "、";
				string str = "StaticSettings.Facility.RouteInfomationSeparater";
				string @string = Settings.GetString(str, value);
				if (text != @string)
				{
					// The component count of OriginFormat is the size of one entry's group, so in
					// StringFormat a separator follows every count components.
					int count = StringConvert.DivStringFormat(this.OriginFormat).Count;
					List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(this.StringFormat);
					if (string.IsNullOrEmpty(text))
					{
						List<int> separatorIndices = new List<int>();
						// The stride is count + 1 because each group is followed by one separator:
						// with count = 2, separators sit at 2, 5, 8…
						for (int separatorIndex = count; separatorIndex < list.Count; separatorIndex += count + 1)
						{
							if (list[separatorIndex].LinkName == null)
							{
								separatorIndices.Add(separatorIndex);
							}
						}
						// Removing from the highest index first keeps the lower indices valid.
						separatorIndices.Reverse();
						foreach (int item2 in separatorIndices)
						{
							list.RemoveAt(item2);
						}
					}
					else
					{
						// When the current setting is empty, StringFormat has no separator slots,
						// so empty components are inserted first and then filled by the loop
						// below.
						if (string.IsNullOrEmpty(@string))
						{
							List<int> insertIndices = new List<int>();
							// The indices are taken from the list before any insertion. Inserting
							// in reverse then lands them at count, 2·count+1, and so on. With
							// count = 2 and six items, inserting at 4 and then at 2 puts the new
							// slots at 2 and 5. No slot is appended after the last group.
							for (int insertIndex = count; insertIndex < list.Count; insertIndex += count)
							{
								insertIndices.Add(insertIndex);
							}
							insertIndices.Reverse();
							foreach (int item3 in insertIndices)
							{
								list.Insert(item3, new StringConvert.FormatComponent());
							}
						}
						for (int separatorPos = count; separatorPos < list.Count; separatorPos += count + 1)
						{
							list[separatorPos].Value = text;
						}
					}
					this.StringFormat = StringConvert.JoinStringFormat(list);
				}
			}
			finally
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Replaces any existing item with the same name, so at most one item per name is added
		/// here. The dictionary key is entity.ExternalID, which is also the value
		/// GetExternalIDOnDrawing returns whenever that value is nonzero.
		/// </summary>
		protected void AddLinkageItemWithExternal(string linkageName, DbEntity entity, string parameter1, string parameter2)
		{
			this.DeleteLinkageItemWithExternal(linkageName);
			if (this.GetExternalIDOnDrawing(entity) != 0)
			{
				if (this.externalLinkageItemDict == null)
				{
					this.externalLinkageItemDict = new Dictionary<uint, List<LinkageItem>>();
				}
				if (!this.externalLinkageItemDict.ContainsKey(entity.ExternalID))
				{
					this.externalLinkageItemDict[entity.ExternalID] = new List<LinkageItem>();
				}
				LinkageItem item = new LinkageItem
				{
					Name = linkageName,
					ID = entity.ID,
					Parameter1 = parameter1,
					Parameter2 = parameter2
				};
				this.externalLinkageItemDict[entity.ExternalID].Add(item);
				return;
			}
			base.AddLinkageItem(linkageName, entity, parameter1, parameter2);
		}

		/// <summary>
		/// Removes only the first item whose name matches, searching the external lists first. The
		/// base class's list is consulted only when no external item matched.
		/// </summary>
		protected void DeleteLinkageItemWithExternal(string linkageName)
		{
			if (this.externalLinkageItemDict != null)
			{
				foreach (uint key in this.externalLinkageItemDict.Keys)
				{
					LinkageItem linkageItem = null;
					foreach (LinkageItem current2 in this.externalLinkageItemDict[key])
					{
						if (current2.Name == linkageName)
						{
							linkageItem = current2;
							break;
						}
					}
					if (linkageItem != null)
					{
						this.externalLinkageItemDict[key].Remove(linkageItem);
						GC.KeepAlive(this);
						return;
					}
				}
			}
			base.DeleteLinkageItem(linkageName);
		}

		/// <summary>
		/// Searches only the external-linkage dictionary; the base class's items are not touched.
		/// Matches are collected first and removed after the inner loop, so no list is changed
		/// while it is being enumerated.
		/// </summary>
		protected void DeleteStartsWithExternalLinkageItem(string linkageName, string parameter1)
		{
			if (this.externalLinkageItemDict != null)
			{
				List<LinkageItem> list = new List<LinkageItem>();
				foreach (uint key in this.externalLinkageItemDict.Keys)
				{
					foreach (LinkageItem item in this.externalLinkageItemDict[key])
					{
						if (item.Name.StartsWith(linkageName) && !(parameter1 == null) && !(item.Parameter1 != parameter1))
						{
							list.Add(item);
						}
					}
					foreach (LinkageItem item2 in list)
					{
						this.externalLinkageItemDict[key].Remove(item2);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Deletes other route-information texts that are linked to the same entity and would
		/// duplicate this one. A duplicate must have a RouteInfomationLink item, the same effective
		/// offset, the same fabricate and cell-number kind, and the same viewport. When param1 is
		/// non-empty, that item's Parameter1 must also equal param1. Entities that are themselves
		/// external are skipped.
		/// </summary>
		protected virtual void RemoveOtherRouteInfomation(DbEntity ent, string param1)
		{
			uint externalID = 0;
			if (ent.IsExternal)
			{
				GC.KeepAlive(this);
				return;
			}
			List<uint> linkedList = ent.GetLinkedList();
			if (linkedList == null)
			{
				GC.KeepAlive(this);
				return;
			}
			foreach (uint item in linkedList)
			{
				if (item == base.ID)
				{
					continue;
				}
				RouteInfomationText routeInfomationText = base.FindEntity(item) as RouteInfomationText;
				if (routeInfomationText == null)
				{
					continue;
				}
				for (int linkIndex = routeInfomationText.CountLinkageItemWithExternal() - 1; linkIndex >= 0; linkIndex--)
				{
					LinkageItem linkageItemWithExternal = routeInfomationText.GetLinkageItemWithExternal(linkIndex, ref externalID);
					if (linkageItemWithExternal == null)
					{
						continue;
					}
					// An empty offset on a linked text stands for the locked initial offset, so
					// that offset is added before the two texts' positions are compared.
					Point offset = routeInfomationText.Offset;
					Point offset2 = this.Offset;
					if (routeInfomationText.OwnerDrawingSurface != null)
					{
						IDrawingSurface ownerDrawingSurface = routeInfomationText.OwnerDrawingSurface;
						Point offset3 = routeInfomationText.Offset;
						if (offset3.IsEmpty() && routeInfomationText.LinkID != 0)
						{
							offset += routeInfomationText.GetTextPositionLockedInitializeOffset(ownerDrawingSurface);
						}
					}
					if (base.OwnerDrawingSurface != null)
					{
						IDrawingSurface ownerDrawingSurface2 = base.OwnerDrawingSurface;
						Point offset4 = this.Offset;
						if (offset4.IsEmpty() && this.LinkID != 0)
						{
							offset2 += this.GetTextPositionLockedInitializeOffset(ownerDrawingSurface2);
						}
					}
					if (linkageItemWithExternal.Name.StartsWith("RouteInfomationLink") && offset.IsNear(offset2) && routeInfomationText.IsFabricateText() == this.IsFabricateText() && routeInfomationText.IsCellNumberText() == this.IsCellNumberText() && base.ViewportName == routeInfomationText.ViewportName && (string.IsNullOrEmpty(param1) || linkageItemWithExternal.Parameter1 == param1))
					{
						routeInfomationText.Delete();
						// Once the other text is deleted, its remaining linkage items are not
						// examined.
						break;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Relinks the text to the entity found on the far or near side while keeping the text
		/// where it was drawn. The absolute position (BasePoint + Offset) and the polyline points
		/// are captured before relinking and restored after UpdateRouteData. For example, base
		/// (0,0) with offset (100,50) gives (100,50); if the new base is (30,0), the offset becomes
		/// (70,50).
		/// </summary>
		protected void ChangeBaseEntityFarSide(IDrawingSurface drawingSurface, Point vector, bool nearSide)
		{
			Point realOffset = default(Point);
			EntityKey baseEntityFarSide = this.GetBaseEntityFarSide(drawingSurface, vector, nearSide, ref realOffset);
			Point offset = this.Offset;
			Point point = this.BasePoint + offset;
			PointArray pointArray;
			if (this.Polyline)
			{
				pointArray = this.LinePoints;
			}
			else
			{
				pointArray = null;
			}
			PointArray point2 = pointArray;
			Entity entity = base.FindEntity(baseEntityFarSide.ExternalID, baseEntityFarSide.EntityID) as Entity;
			IRoute iRoute = this.GetIRoute(entity);
			if (entity != null && iRoute != null)
			{
				this.DeleteStartsWithExternalLinkageItem("RouteInfomationLink", null);
				// Walks the linkage items backwards so that deleting an item does not shift the
				// ones not yet visited.
				for (int linkIndex = base.CountLinkageItem() - 1; linkIndex >= 0; linkIndex--)
				{
					LinkageItem linkageItem = GetLinkageItem(linkIndex);
					if (linkageItem != null && linkageItem.Name == "RouteInfomationLink")
					{
						DeleteLinkageItem(linkageItem.Name);
					}
				}
				Point empty = Point.Empty;
				Offset = empty;
				// The offset is zeroed before the interpolater is computed and the new link is
				// written. An interpolater of 0.25 produces the parameter "OnLine[0.25]".
				double interpolater = GetRouteProjectInterpolater(drawingSurface, entity, realOffset);
				string str = "]";
				string parameter = "OnLine" + "[" + interpolater + str;
				AddLinkageItemWithExternal("RouteInfomationLink", entity, parameter, null);
				positionLink = true;
			}
			UpdateRouteData();
			Point basePoint = BasePoint;
			Offset = point - basePoint;
			if (point2 != null)
			{
				LinePoints = point2;
			}
		}

		/// <summary>
		/// Drops empty ASCII and full-width parentheses. Unless the text is a refrigerant size name
		/// or contains one, it also trims trailing whitespace and any single space before a line
		/// break. For example, "A ()\nB " becomes "A\nB".
		/// </summary>
		protected virtual string ReviceString(string value)
		{
			string text = value.Replace("()", "");
			text = text.Replace("（）", "");
			if (!this.IsRefrigerantSizeName() && !this.ContainsRefrigerantSizeNameInCircle())
			{
				text = text.TrimEnd(null);
				text = text.Replace(" \n", "\n");
				text = text.Replace(" \r\n", "\r\n");
			}
			GC.KeepAlive(this);
			return text;
		}

		/// <summary>
		/// Enforces a clearance of at least 500 plus half the route's cross-section plus the
		/// in-view distance to the linked base point. For a round pipe of width 200 whose linked
		/// point is 300 away, the minimum is 600 + 300 = 900. If the current offset is shorter, it
		/// is replaced by a perpendicular offset of exactly that length.
		/// </summary>
		protected void SetMinimumOffset()
		{
			double minOffset = 500.0;
			IDrawingSurface ownerDrawingSurface = base.OwnerDrawingSurface;
			Entity entity;
			if (this.IsRouteLink())
			{
				entity = (base.FindEntity(this.ExternalLinkID, this.LinkID) as Entity);
			}
			else
			{
				List<uint> list = this.leadLineEntIDs;
				if (list == null || list.Count == 0)
				{
					GC.KeepAlive(this);
					return;
				}
				// Without a route link, the entity is taken from the last lead-line ID paired with
				// the last external lead-line ID.
				int index = this.leadLineEntIDs.Count - 1;
				List<uint> leadLineIds = this.leadLineEntIDs;
				int index2 = this.externalLeadLineEntIDs.Count - 1;
				List<uint> externalIds = this.externalLeadLineEntIDs;
				entity = (base.FindEntity(externalIds[index2], leadLineIds[index]) as Entity);
			}
			if (this.GetIRoute(entity) != null)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null)
				{
					// Rectangular ducts and refrigerant pipes use the larger of width and height.
					// Other sizes use the width alone.
					if (!facilityEntity.get_ChainedItem(1).Size.IsRectDuctType() && !facilityEntity.get_ChainedItem(1).Size.IsRefrigerantPipeType())
					{
						minOffset = facilityEntity.get_ChainedItem(1).Size.Width * 0.5 + 500.0;
					}
					else
					{
						FacilityItems.Size size = facilityEntity.get_ChainedItem(1).Size;
						minOffset = System.Math.Max(facilityEntity.get_ChainedItem(1).Size.Width, size.Height) * 0.5 + 500.0;
					}
				}
				else
				{
					IFrameRoute iFrameRoute = entity as IFrameRoute;
					if (iFrameRoute != null)
					{
						minOffset = iFrameRoute.GetFrameShapeWidth() * 0.5 + 500.0;
					}
				}
				Point point = this.GetLinkedBasePoint(this.GetExternalIDOnDrawing(entity), entity.ID);
				Point basePoint = this.BasePoint;
				Point point2 = point - basePoint;
				// The difference is moved into view space, its depth is dropped, and it is moved
				// back, so only the in-plane distance counts toward the minimum.
				if (ownerDrawingSurface != null)
				{
					Matrix transformMatrix = ownerDrawingSurface.TransformMatrix;
					point2 *= transformMatrix;
				}
				point2.Z = 0.0;
				if (ownerDrawingSurface != null)
				{
					Matrix transformReverseMatrix = ownerDrawingSurface.TransformReverseMatrix;
					point2 *= transformReverseMatrix;
				}
				minOffset = point2.Length() + minOffset;
			}
			Point offset = this.Offset;
			if (offset.Length() < minOffset)
			{
				Point point3 = this.primitive.Vector;
				if (ownerDrawingSurface != null)
				{
					Matrix matrix = ownerDrawingSurface.TransformMatrix;
					point3 *= matrix;
				}
				point3.AngleXY();
				// When the vector's Z is near 1, it has no usable in-plane direction, so the X
				// axis is used. Otherwise the Z component is dropped and the vector is normalised.
				if (Calc.IsNearValue(point3.Z, 1.0))
				{
					point3 = Point.XVector;
				}
				else
				{
					point3.Z = 0.0;
					point3 = point3.UnitVector();
				}
				// Turning the vector by -90° gives a perpendicular. Flipping it when Y is negative
				// keeps the text on the side where Y is positive in view space.
				point3.RotateZ(-90.0);
				if (point3.Y < 0.0)
				{
					point3 *= -1.0;
				}
				if (ownerDrawingSurface != null)
				{
					Matrix transformReverseMatrix2 = ownerDrawingSurface.TransformReverseMatrix;
					point3 = point3 * transformReverseMatrix2;
				}
				Offset = point3 * minOffset;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// With a locked text position, the offset absorbs the move so that BasePoint + Offset
		/// stays fixed. For example, base (0,0) with offset (50,0) moved to (20,0) gives offset
		/// (30,0). Otherwise, polyline points are shifted along with the base. Returns true only if
		/// BasePoint differs from its old value after assignment.
		/// </summary>
		public virtual bool SetBasePointNoTextMove(Point newPoint)
		{
			Point basePoint = this.BasePoint;
			bool moved = false;
			if (TextPositionLocked)
			{
				Point offset = this.Offset;
				if (offset.IsEmpty())
				{
					// An empty offset on a linked text is first turned into the explicit initial
					// offset, so the compensation below starts from the true drawn position.
					IDrawingSurface ownerDrawingSurface = base.OwnerDrawingSurface;
					if (ownerDrawingSurface != null && LinkID != 0)
					{
						Offset += GetTextPositionLockedInitializeOffset(ownerDrawingSurface);
					}
				}
				Offset += this.BasePoint - newPoint;
			}
			else if (this.Polyline)
			{
				PointArray linePoints = this.LinePoints;
				linePoints.Move(newPoint - this.BasePoint);
				this.LinePoints = linePoints;
			}
			BasePoint = newPoint;
			Point basePoint2 = this.BasePoint;
			if (!basePoint2.IsNear(basePoint))
			{
				moved = true;
			}
			GC.KeepAlive(this);
			return moved;
		}

		/// <summary>
		/// Computes how far locked text starts from its route along a vector chosen by alignment.
		/// Top alignments use the cross product of the display vectors; bottom alignments use its
		/// negative; other alignments use zero, which makes the whole result zero. The distance is
		/// the pipe radius, or half the frame or rectangular-duct dimension seen in the view, plus
		/// lineMargin divided by TransformScale. For example, radius 50, margin 2 and scale 0.01
		/// give 50 + 200 = 250.
		/// </summary>
		protected Point GetTextPositionLockedInitializeOffset(IDrawingSurface drawingSurface)
		{
			Point empty = Point.Empty;
			Point empty3 = Point.Empty;
			GetDispVector(drawingSurface, ref empty, ref empty3);
			Point v = Point.Cross(empty3, empty);
			Point alignVector = ((BaseAlignment == Alignment.LeftTop || BaseAlignment == Alignment.Top || BaseAlignment == Alignment.RightTop) ? v : ((BaseAlignment != Alignment.LeftBottom && BaseAlignment != Alignment.Bottom && BaseAlignment != Alignment.RightBottom) ? Point.Empty : (-v)));
			Point point = Point.Empty;
			// The radius branch is skipped for a single link on a surface. When the radius is
			// zero, the frame or duct size is used only when its normal or cross axis is parallel
			// to the view's Z axis; otherwise nothing is added.
			if (!Calc.IsNearZero(pipeRadius))
			{
				if (drawingSurface == null || !IsLinkSingle(drawingSurface))
				{
					Point v2 = alignVector * pipeRadius;
					point += v2;
					if (drawingSurface != null && drawingSurface.TransformScale != 0.0)
					{
						point += alignVector * (lineMargin / drawingSurface.TransformScale);
					}
				}
			}
			else if (drawingSurface != null)
			{
				Entity entity = GetBaseLinkEntity() as Entity;
				FacilityEntity facilityEntity = entity as FacilityEntity;
				IRoute iRoute = GetIRoute(entity);
				IFrameRoute iFrameRoute = entity as IFrameRoute;
				Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
				Point point2 = Point.ZVector * transformReverseMatrix;
				if (iRoute != null && iFrameRoute != null)
				{
					iFrameRoute.GetFrameRouteInfomationTextAlignment();
					Point frameRouteNormal = iFrameRoute.GetFrameRouteNormal();
					Point frameRouteVector = iFrameRoute.GetFrameRouteVector();
					Point point3 = Point.Cross(frameRouteNormal, frameRouteVector);
					Point v3 = point3.UnitVector();
					if (frameRouteNormal.IsParallel(point2))
					{
						Point v4 = alignVector * iFrameRoute.GetFrameShapeWidth() * 0.5;
						point += v4;
						Point v6 = alignVector * (lineMargin / drawingSurface.TransformScale);
						point += v6;
					}
					else if (v3.IsParallel(point2))
					{
						Point v8 = alignVector * iFrameRoute.GetFrameShapeHeight() * 0.5;
						point += v8;
						Point v10 = alignVector * (lineMargin / drawingSurface.TransformScale);
						point += v10;
					}
				}
				else if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(1).Size != null && facilityEntity.get_ChainedItem(1).Size.IsRectDuctType())
				{
					if (facilityEntity.get_ChainedItem(1).Normal.IsParallel(point2))
					{
						Point v11 = alignVector * facilityEntity.get_ChainedItem(1).Size.W * 0.5;
						point += v11;
						Point v13 = alignVector * (lineMargin / drawingSurface.TransformScale);
						point += v13;
					}
					else
					{
						Point yVector = facilityEntity.get_ChainedItem(1).YVector;
						if (yVector.IsParallel(point2))
						{
							Point v14 = alignVector * facilityEntity.get_ChainedItem(1).Size.H * 0.5;
							point += v14;
							Point v16 = alignVector * (lineMargin / drawingSurface.TransformScale);
							point += v16;
						}
					}
				}
			}
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// When locked, the first edge point is captured before and after UpdateAlignment. The
		/// offset is then shifted by their difference so the text does not appear to move. Returns
		/// true if the alignment or the offset changed, or if AutoAdjustment was false;
		/// AutoAdjustment is always left true.
		/// </summary>
		protected bool UpdateAlignmentNoTextMove(bool positionLocked)
		{
			bool changed = false;
			IDrawingSurface ownerDrawingSurface = base.OwnerDrawingSurface;
			if (ownerDrawingSurface != null && positionLocked)
			{
				Point[] edge = GetEdge(ownerDrawingSurface);
				changed = UpdateAlignment();
				Point[] edge2 = GetEdge(ownerDrawingSurface);
				Point offset = this.Offset;
				if (edge != null && edge2 != null && !edge[0].IsNear(edge2[0]))
				{
					Point point = edge[0] - edge2[0];
					Offset += point;
				}
				Point offset2 = this.Offset;
				if (!offset2.IsNear(offset))
				{
					changed = true;
				}
			}
			else
			{
				changed = UpdateAlignment();
			}
			bool autoAdjustment = AutoAdjustment;
			AutoAdjustment = true;
			if (autoAdjustment != AutoAdjustment)
			{
				changed = true;
			}
			return changed;
		}

		protected bool UpdateAlignmentNoTextMove()
		{
			return this.UpdateAlignmentNoTextMove(TextPositionLocked);
		}

		/// <summary>
		/// Returns the entity's external ID only when the entity lives in an external drawing other
		/// than this text's own. It returns 0 when the two share an external drawing, when both are
		/// local, and when this text is external but the entity is local.
		/// </summary>
		protected uint GetExternalIDOnDrawing(DbEntity entity)
		{
			if (base.IsExternal)
			{
				if (entity.IsExternal)
				{
					if (ExternalID == entity.ExternalID)
					{
						GC.KeepAlive(this);
						return 0u;
					}
					uint externalID = entity.ExternalID;
					GC.KeepAlive(this);
					return externalID;
				}
				GC.KeepAlive(this);
				return 0u;
			}
			if (entity.IsExternal)
			{
				uint externalID2 = entity.ExternalID;
				GC.KeepAlive(this);
				return externalID2;
			}
			GC.KeepAlive(this);
			return 0u;
		}

		/// <summary>
		/// Returns an empty point whenever this text is itself external; otherwise returns the
		/// entity's external base point.
		/// </summary>
		protected Point GetExternalBasePoint(DbEntity ent)
		{
			if (base.IsExternal)
			{
				Point empty = Point.Empty;
				GC.KeepAlive(this);
				return empty;
			}
			Point externalBasePoint = ent.ExternalBasePoint;
			GC.KeepAlive(this);
			return externalBasePoint;
		}

		/// <summary>
		/// The value extracted from the grip name must parse as an integer and is then decremented,
		/// so 1 addresses index 0; a non-numeric value leaves everything unchanged.
		/// "PassCenterPoint" drags a whole segment and "PassPoint" drags one vertex; other names
		/// are ignored, and alignment is updated only after a move.
		/// </summary>
		protected void ModifyPolyline(ModifyPointArg arg)
		{
			string parameterParenthesis = StringConvert.GetParameterParenthesis(arg.Name, 0);
			int result = -1;
			if (!int.TryParse(parameterParenthesis, out result))
			{
				GC.KeepAlive(this);
				return;
			}
			result--;
			string parameterName = StringConvert.GetParameterName(arg.Name);
			if (parameterName == "PassCenterPoint")
			{
				MoveLineInPolyline(arg, result);
				UpdateAlignment();
			}
			else if (parameterName == "PassPoint")
			{
				MovePointInPolyline(arg, result);
				UpdateAlignment();
			}
		}

		/// <summary>
		/// Moves segment parameterIndex by arg.Vector and slides its two end vertices along the
		/// neighbouring segments to their crossing points. For index 0, the previous segment runs
		/// from the base link entity's lead point to the first lead-line point. Where the lines do
		/// not cross, the vertex is simply shifted by the vector.
		/// </summary>
		protected void MoveLineInPolyline(ModifyPointArg arg, int parameterIndex)
		{
			List<Line> linesInPolyline = GetLinesInPolyline(arg.Viewport);
			if (parameterIndex >= 0 && parameterIndex < linesInPolyline.Count)
			{
				Line line0 = (parameterIndex > 0) ? linesInPolyline[parameterIndex - 1] : new Line(GetBaseLinkEntityLeadLinePoint(arg.Viewport), leadLinePoints[0]);
				Line line0e = linesInPolyline[parameterIndex];
				line0e.Move(arg.Vector);
				PointArray linePoints = this.LinePoints;
				Line line2 = default(Line);
				if (line0.GetCrossPoint(line0e, ref line2))
				{
					linePoints[parameterIndex] = line2.S;
				}
				else
				{
					Point point = linePoints[parameterIndex] + arg.Vector;
					linePoints[parameterIndex] = point;
				}
				if (parameterIndex < linesInPolyline.Count - 1)
				{
					int index = parameterIndex + 1;
					Line line0e2 = linesInPolyline[index];
					Line line3 = default(Line);
					if (line0e2.GetCrossPoint(line0e, ref line3))
					{
						linePoints[index] = line3.S;
					}
					else
					{
						Point point3 = linePoints[index] + arg.Vector;
						linePoints[index] = point3;
					}
				}
				else
				{
					Point point4 = Offset + arg.Vector;
					Offset = point4;
				}
				this.LinePoints = linePoints;
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The result places the vertex at the previous pass point plus arg.Vector. For example,
		/// previous (0,0), vertex (100,0) and vector (100,50) give the new vertex (100,50). Nothing
		/// happens when the previous pass point cannot be found.
		/// </summary>
		protected void MovePointInPolyline(ModifyPointArg arg, int parameterIndex)
		{
			if (parameterIndex >= 0 && parameterIndex < leadLinePoints.Count)
			{
				Point point = default(Point);
				if (TryGetPolylinePreviousPassPoint(parameterIndex, ref point))
				{
					PointArray linePoints = this.LinePoints;
					Point linePoint = linePoints[parameterIndex];
					Point point2 = linePoint - point;
					Point point3 = arg.Vector - point2;
					Point point4 = linePoint + point3;
					linePoints[parameterIndex] = point4;
					this.LinePoints = linePoints;
				}
			}
		}

		/// <summary>
		/// With n lead-line points this yields n segments: n−1 between consecutive points, plus one
		/// from the last point to the lead-line start point. For example, three points give three
		/// lines. A null or empty array gives an empty list.
		/// </summary>
		protected List<Line> GetLinesInPolyline(IDrawingSurface drawingSurface)
		{
			List<Line> list = new List<Line>();
			PointArray pointArray = leadLinePoints;
			if (pointArray != null)
			{
				int pointIndex = 0;
				while (pointIndex < pointArray.Count - 1)
				{
					Point point = leadLinePoints[pointIndex + 1];
					Point point2 = leadLinePoints[pointIndex];
					Line item = new Line(point2, point);
					list.Add(item);
					pointIndex++;
				}
				if (leadLinePoints.Count > 0)
				{
					Point point3 = GetLeadLineStartPoint(drawingSurface);
					Line item2 = new Line(leadLinePoints.LastPoint, point3);
					list.Add(item2);
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Index 0 maps to the base link entity's lead point; any other index maps to the preceding
		/// vertex. An index equal to Count is accepted and yields the last vertex. When the text is
		/// not a polyline or the index is out of range, the method returns false and leaves point
		/// unchanged.
		/// </summary>
		protected bool TryGetPolylinePreviousPassPoint(int index, ref Point point)
		{
			if (Polyline)
			{
				PointArray linePoints = this.LinePoints;
				if (index >= 0 && index <= linePoints.Count)
				{
					if (index == 0)
					{
						point = GetBaseLinkEntityLeadLinePoint(base.OwnerDrawingSurface);
					}
					else
					{
						point = linePoints[index - 1];
					}
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
	}
}
