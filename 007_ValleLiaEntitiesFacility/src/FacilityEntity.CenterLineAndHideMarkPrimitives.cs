/*
 * Builds display primitives for facility entities: debug overlays (search points, route flow, port
 * and parent markers, pipe end points, straight-branch nodes), connection-point markers, centre
 * lines for pipes and round ducts, and the sizes used for duct hide marks; it also removes
 * linkages on other entities that point at connection points this entity no longer has. Each
 * GetPrimitives method appends to a Primitives collection owned by the caller, using string keys
 * made from fixed prefixes and port numbers. The drawing surface's type, creation mode,
 * hidden-entity setting and viewport ID decide what is emitted. Several methods end with
 * GC.KeepAlive(this), which keeps the entity reachable until that call.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Shading;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Drawing;

using ValleLia.Entities.FacilityItems;    

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity:PartsEntity,IMove,IRotate,IScale,IReverse,IDeleteRange,IModifyPieceMove,IModifyPieceRotate,IModifyPieceDelete,IContainerMove,IRouteInfomation,IBaseFloorName,IPrivateViewport,IElBoard,ISymbolSubscript,ISharedViewport
    {
		/// <summary>
		/// Adds diagnostic markers to the caller's collection, but only while the application is in
		/// debug mode. Four independent blocks are each switched on by their own named debug flag,
		/// so any mix of them may run in one call. With debug mode off, the collection is left
		/// untouched.
		/// </summary>
		protected void GetPrimitivesSearchPoints(IDrawingSurface drawingSurface ,ref ValleLia.Primitives.Primitives primitives)
        {
			// A null collection leaves nothing to add to, so the method returns before doing any
			// work.
			if(primitives == null) return;

            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("サーチポイント表示"))
            {
                ValleLia.Drawing.SearchPoints points = this.CreateSearchPoints(drawingSurface);
                if (points != null && points.Count > 0)
                {
                    // Counts only Normal search points, so the keys SearchPoint0, SearchPoint1 and
                    // so on stay consecutive even when other point types are skipped.
                    int i = 0;
                    foreach (var point in points.List)
                    {
                        if (point.PointType == ValleLia.Drawing.SearchPointType.Normal)
                        {
                            // Each marker is a sphere of radius 18 lying in the XY plane. The
                            // three HL_ flags are set on every debug marker in this method.
                            var circle = new ValleLia.Primitives.Sphere();
                            circle.Shape.Center = point.Point;
                            circle.Shape.Radius = 18;
                            circle.Shape.Normal = ValleLia.Math.Point.ZVector;
                            circle.Shape.Vector = ValleLia.Math.Point.XVector;
                            circle.PenColor = 3;
                            circle.Paint = ValleLia.Drawing.PaintFlags.HL_Normal;
                            circle.HL_NoneHideMeshInEntity = true;
                            circle.HL_NoneCrossLineMeshInEntity = true;
                            circle.HL_NotHiddenInEntity = true;

                            primitives.Add("SearchPoint" + i.ToString(), circle);
                            i++;
                        }
                    }
                }
            }

            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("表示_拡張"))
            {
                ContainerNode rootNode = this.GetContainerNode();
                if (rootNode != null)
                {
                    //ルート合流表示
                    if (rootNode.Movement.IsRoute())
                    {
                        ValleLia.Math.Line line = rootNode.Movement.GetLine();
                        // A zero-length route line gets its end pushed along the movement's
                        // LowerVector, so the flow display still has a direction to draw.
                        if (line.IsZeroLength())
                        {
                            line.E += rootNode.Movement.LowerVector;
                        }
                        ValleLia.Entities.Facility.Purpose p = this.GetPurpose();
                        // When the purpose reports reversed flow, the line is swapped so the flow
                        // primitives run from E back to S.
                        if (p != null && p.IsFlowReverse())
                        {
                            line.Swap();
                        }

                        ValleLia.Primitives.Primitives prims = GetFlowDispPrimitive(line, drawingSurface);
                        if (prims != null)
                        {
                            // Copies the flow primitives into the caller's collection under their
                            // own keys.
                            foreach (var key in prims.Keys)
                            {
                                primitives.Add(key, prims[key]);
                            }
                        }
                        // Needs some horizontal extent and a real height difference; a purely
                        // vertical or level route gets no detour marker.
                        if (!line.IsZeroLengthXY() && !Calc.IsNearValue(line.S.Z, line.E.Z))
                        {
                            //上迂回
                            if (line.S.Z > line.E.Z)
                            {
                                var circle = new ValleLia.Primitives.Sphere();
                                // (Middle + S) / 2 lies a quarter of the way along the line from
                                // S. For example, S = (0,0,100) and E = (400,0,0) give Middle =
                                // (200,0,50) and a centre of (100,0,75).
                                circle.Shape.Center = ((line.Middle + line.S) / 2);
                                circle.Shape.Radius = 18;
                                circle.Shape.Normal = ValleLia.Math.Point.ZVector;
                                circle.Shape.Vector = ValleLia.Math.Point.XVector;
                                circle.PenColor = 5;
                                circle.Paint = ValleLia.Drawing.PaintFlags.HL_Normal;
                                circle.HL_NoneHideMeshInEntity = true;
                                circle.HL_NoneCrossLineMeshInEntity = true;
                                circle.HL_NotHiddenInEntity = true;
                                primitives.Add("Up", circle);
                            }
                            //下迂回
                            if (line.S.Z < line.E.Z)
                            {
                                var circle = new ValleLia.Primitives.Sphere();
                                circle.Shape.Center = ((line.Middle + line.E) / 2);
                                circle.Shape.Radius = 18;
                                circle.Shape.Normal = ValleLia.Math.Point.ZVector;
                                circle.Shape.Vector = ValleLia.Math.Point.XVector;
                                circle.PenColor = 5;
                                circle.Paint = ValleLia.Drawing.PaintFlags.HL_Normal;
                                circle.HL_NoneHideMeshInEntity = true;
                                circle.HL_NoneCrossLineMeshInEntity = true;
                                circle.HL_NotHiddenInEntity = true;
                                primitives.Add("Up", circle);
                            }
                        }
                    }
                    else
                   {
                        // Applies when the node has more than one parent or branch link in total
                        // and has no parent of its own.
                        if (rootNode.ParentNodeCount + rootNode.BranchNodeCount > 1)
                        {
                            if (rootNode.Parent == null)
                            {
                                // Recolours every primitive already in the collection to pen
                                // colour 10, including entries the caller added before this method
                                // was called.
                                foreach (var prim in primitives.Values)
                                {
                                    prim.SetPenColor(10);
                                    prim.Paint = ValleLia.Drawing.PaintFlags.HL_Normal;
                                }
                            }
                        }

                        //親子関係を表現する
                        ChainedItem item = this.get_ChainedItem((short)1);
                        if (item != null)
                        {
                            var circle = new ValleLia.Primitives.Sphere();
                            circle.Shape.Center = item.Point;
                            if (rootNode.IsMainNode())
                            {
                                circle.Shape.Radius = 20;
                            }
                            else
                            {
                                circle.Shape.Radius = 10;
                            }
                            circle.Shape.Normal = ValleLia.Math.Point.ZVector;
                            circle.Shape.Vector = ValleLia.Math.Point.XVector;
                            circle.PenColor = 3;
                            circle.Paint = ValleLia.Drawing.PaintFlags.HL_Normal;
                            circle.HL_NoneHideMeshInEntity = true;
                            circle.HL_NoneCrossLineMeshInEntity = true;
                            circle.HL_NotHiddenInEntity = true;
                            primitives.Add("ChainedItem①", circle);
                        }
                        // Each port number returned by GetAgainstPortNos gets a radius-18 sphere
                        // in pen colour 10, keyed by that port number.
                        var agStNos = rootNode.GetAgainstPortNos();
                        foreach (var portNo in agStNos)
                        {
                            item = this.get_ChainedItem((short)portNo);
                            if (item != null)
                            {
                                var circle = new ValleLia.Primitives.Sphere();
                                circle.Shape.Center = item.Point;
                                circle.Shape.Radius = 18;
                                circle.Shape.Normal = ValleLia.Math.Point.ZVector;
                                circle.Shape.Vector = ValleLia.Math.Point.XVector;
                                circle.PenColor = 10;
                                circle.Paint = ValleLia.Drawing.PaintFlags.HL_Normal;
                                circle.HL_NoneHideMeshInEntity = true;
                                circle.HL_NoneCrossLineMeshInEntity = true;
                                circle.HL_NotHiddenInEntity = true;
                                primitives.Add("ChainedItem" + portNo.ToString(), circle);
                            }
                        }
                    }
                    // Runs for both route and non-route nodes. It finds the port that connects to
                    // the parent node.
                    ChainedItem parentItem = this.get_ChainedItem((short)rootNode.GetPortNo(rootNode.Parent));
                    if (parentItem != null)
                    {
                        if (rootNode.IsRoute()
                           || rootNode.IsMainNode())
                        {
                            var arrow = new ValleLia.Primitives.LineArrowed();
                            // The arrow runs from one Vector length behind the port point to the
                            // port point, with the arrowhead at the E end. It therefore points at
                            // the connection, using pen colour 5 for routes and 3 for main nodes.
                            arrow.Shape = new ValleLia.Math.Line(parentItem.Point - parentItem.Vector, parentItem.Point);
                            if (rootNode.IsRoute())
                            {
                                arrow.PenColor = 5;
                            }
                            else
                            {
                                arrow.PenColor = 3;
                            }
                            arrow.MarkTypeE = ValleLia.Drawing.EdgeMark.Type.Arrow;
                            arrow.MarkSize.Length = 1F;
                            arrow.MarkSize.Width = 0.5F;
                            arrow.HL_NoneHideMeshInEntity = true;
                            arrow.HL_NoneCrossLineMeshInEntity = true;
                            arrow.HL_NotHiddenInEntity = true;
                            primitives.Add("ChainedItemParent", arrow);
                        }
                    }
                }
            }
            if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("表示_拡張_配管実長"))
            {
				// Only Pipe entities get end markers; any other entity type skips this block.
				Pipe pipe = this as Pipe;

				if(pipe != null)
				{
					// Places triangle point marks at the pipe's end point and start point, drawn
					// with the entity's own pen width and pattern.
					var p = new ValleLia.Primitives.Point();
					p.PenColor = 5;
					p.PenWidth = PenWidth;
					p.PenPattern = PenPattern;
					p.Type = ValleLia.Drawing.PointMark.Type.Triangle;
					p.Location = pipe.EndPoint;
					primitives.Add("EndP", p);
					var p2 = new ValleLia.Primitives.Point();
					p2.PenColor = 5;
					p2.PenWidth = PenWidth;
					p2.PenPattern = PenPattern;
					p2.Type = ValleLia.Drawing.PointMark.Type.Triangle;
					p2.Location = pipe.StartPoint;
					primitives.Add("StrP", p2);
				}
            }
			if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("表示_拡張_直分岐"))
			{
				ContainerNode rootNode = this.GetContainerNode();
				// Applies only to route nodes. Each call to GetMainNodeOfParentSide or
				// GetMainNodeOfBranchSide below is evaluated again each time.
				if (rootNode != null && rootNode.Movement.IsRoute())
				{
					// Shape types "S" and "S(S)" get radius-50 highlight spheres at the
					// parent-side main node's origin. "S" uses pen colour 10, or 9 when the node
					// is a proxy. "S(S)" uses 5, or 3 when the node is a proxy.
					if(rootNode.GetMainNodeOfParentSide().Movement.ShapeType == "S")
					{
						var circle = new ValleLia.Primitives.Sphere();
						circle.Shape.Center = rootNode.GetMainNodeOfParentSide().Movement.OrignPoint;
						circle.Shape.Radius = 50;
						circle.Shape.Normal = ValleLia.Math.Point.ZVector;
						circle.Shape.Vector = ValleLia.Math.Point.XVector;
						circle.PenColor = 10;
						if (rootNode.GetMainNodeOfParentSide().Movement.IsProxy())
                        {
							circle.PenColor = 9;
						}
						circle.Paint = ValleLia.Drawing.PaintFlags.HL_Hilight;
						circle.HL_NoneHideMeshInEntity = true;
						circle.HL_NoneCrossLineMeshInEntity = true;
						circle.HL_NotHiddenInEntity = true;
						primitives.Add("RouteLowerNode", circle);
					}
					else if(rootNode.GetMainNodeOfParentSide().Movement.ShapeType == "S(S)")
					{
						var circle = new ValleLia.Primitives.Sphere();
						circle.Shape.Center = rootNode.GetMainNodeOfParentSide().Movement.OrignPoint;
						circle.Shape.Radius = 50;
						circle.Shape.Normal = ValleLia.Math.Point.ZVector;
						circle.Shape.Vector = ValleLia.Math.Point.XVector;
						circle.PenColor = 5;
						if (rootNode.GetMainNodeOfParentSide().Movement.IsProxy())
                        {
							circle.PenColor = 3;
						}
						circle.Paint = ValleLia.Drawing.PaintFlags.HL_Hilight;
						circle.HL_NoneHideMeshInEntity = true;
						circle.HL_NoneCrossLineMeshInEntity = true;
						circle.HL_NotHiddenInEntity = true;
						primitives.Add("RouteLowerNode", circle);
					}

					// Applies the same shape-type and proxy colour rules to the branch-side main
					// node, using the key RouteUpperNode.
					if (rootNode.GetMainNodeOfBranchSide().Movement.ShapeType == "S")
					{
						var circle = new ValleLia.Primitives.Sphere();
						circle.Shape.Center = rootNode.GetMainNodeOfBranchSide().Movement.OrignPoint;
						circle.Shape.Radius = 50;
						circle.Shape.Normal = ValleLia.Math.Point.ZVector;
						circle.Shape.Vector = ValleLia.Math.Point.XVector;
						circle.PenColor = 10;
						if (rootNode.GetMainNodeOfBranchSide().Movement.IsProxy())
                        {
							circle.PenColor = 9;
						}
						circle.Paint = ValleLia.Drawing.PaintFlags.HL_Hilight;
						circle.HL_NoneHideMeshInEntity = true;
						circle.HL_NoneCrossLineMeshInEntity = true;
						circle.HL_NotHiddenInEntity = true;
						primitives.Add("RouteUpperNode", circle);
					}
					else if (rootNode.GetMainNodeOfBranchSide().Movement.ShapeType == "S(S)")
					{
						var circle = new ValleLia.Primitives.Sphere();
						circle.Shape.Center = rootNode.GetMainNodeOfBranchSide().Movement.OrignPoint;
						circle.Shape.Radius = 50;
						circle.Shape.Normal = ValleLia.Math.Point.ZVector;
						circle.Shape.Vector = ValleLia.Math.Point.XVector;
						circle.PenColor = 5;
						if (rootNode.GetMainNodeOfBranchSide().Movement.IsProxy())
                        {
							circle.PenColor = 3;
						}
						circle.Paint = ValleLia.Drawing.PaintFlags.HL_Hilight;
						circle.HL_NoneHideMeshInEntity = true;
						circle.HL_NoneCrossLineMeshInEntity = true;
						circle.HL_NotHiddenInEntity = true;
						primitives.Add("RouteUpperNode", circle);
					}
				}
			}
			GC.KeepAlive(this);
        }
		/// <summary>
		/// Adds a sphere at each connected end, plus a rectangle or circle outline for one-way duct
		/// ports. The surface must not be creating shapes, must not be a floor plan or mesh-plot
		/// surface, must not use single depiction, and the entity must have chained items.
		/// </summary>
		protected void GetPrimitivesChained(IDrawingSurface drawingSurface, ref ValleLia.Primitives.Primitives primitives)
		{
			ValleLia.Drawing.Viewport viewport = drawingSurface as ValleLia.Drawing.Viewport;
			// A viewport that is building shapes gets no connection markers at all.
			if(viewport != null && viewport.IsCreateToShape)
			{
				//しない
			}
			else if(drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Shape 
				&& drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.ShapeEntity
				&& !(drawingSurface.Type == DrawingSurfaceType.FloorPlan)
				&& !(drawingSurface.Type == DrawingSurfaceType.MenshPlotPlane)
				&& !(drawingSurface.Type == DrawingSurfaceType.Meshplot)
				&& canSingleDepiction(drawingSurface) == false
				&& this.ChainedItems != null
				&& this.ChainedItems.Count > 0
				)
			{
				// This check and the hidden-line check below are both skipped for the special
				// viewport ID and for viewport-bar IDs, so those surfaces always reach the marker
				// code.
				if( !drawingSurface.IsCreateHiddenEntity
				 || drawingSurface.ViewportID == 2147483651u
				 || ValleLia.Drawing.Viewport.IsViewportBarID((int)drawingSurface.ViewportID))
				{
					//非表示線であるか？
					if(this.FindHiddenLines(drawingSurface) == null
						|| drawingSurface.ViewportID == 2147483651u
						|| ValleLia.Drawing.Viewport.IsViewportBarID((int)drawingSurface.ViewportID))
					{
						ValleLia.Databases.PartsItem part = GetPartsItem();
						// The sphere markers can be turned off in two ways: by a debug flag, or by
						// the part property holding exactly "TRUE". Because the C# string
						// comparison is case-sensitive, "true" does not hide them. A missing part
						// leaves the markers on.
						bool bDisp = true;
						if(ValleLia.Application.Debug)
						{
							bDisp = bDisp && !ValleLia.Application.get_Debug("接続口位置の非表示");
						}
						const string val = "TRUE";
						if(part != null)
						{
							bDisp = bDisp && (part.GetPropertyValue("接続口位置の非表示") != val);
						}

						foreach(ChainedItem chain in this.ChainedItems.Dictionary.Values)
						{
							// Only ends marked ConnectEnd get markers; other chained items are
							// skipped completely, including their duct outlines.
							if(chain.ConnectEnd)
							{
								if(bDisp)
								{
									// The sphere primitive is told whether the surface is a
									// viewport bar.
									primitives.Add("ChainedItemPoint" + chain.No.ToString(), GetPrimitiveSphere(chain.Point, chain.Vector, chain.Normal, ValleLia.Drawing.Viewport.IsViewportBarID((int)drawingSurface.ViewportID)));
								}
								// Outlines are drawn for one-way duct-category ports even when the
								// sphere markers are switched off.
								if(chain.Scope == ChainedItem.ConnectScope.ONEWAY && chain.Size.IsDuctCategory())
								{
									if(chain.Size.IsRectDuctCategory())
									{
										primitives.Add("ChainedItemRectangle" + chain.No.ToString(), GetPrimitiveChainRectangle(chain));
									}
									else
									{
										primitives.Add("ChainedItemCircle" + chain.No.ToString(), GetPrimitiveChainCircle(chain));
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

        /// <summary>
        /// For each entity linked to this one, deletes that entity's ConnectPoint linkages that
        /// refer back to this entity but name a port number missing from items. Linkages of other
        /// kinds, or ones pointing at other entities, are kept.
        /// </summary>
        protected void CheckLink()
        {
            // With no connection-point table, no port could be checked, so nothing is pruned.
            if (items == null) return;

			ValleLia.Databases.DbEntity entity;
			List<string> dels;
			int i;

			List<UInt32> list = GetLinkedList();
			if (list != null && list.Count > 0)
			{
				foreach (UInt32 id in list)
				{
					entity = FindEntity(id);
					if (entity != null)
					{
						// Names are collected first and deleted after the scan. Deleting inside
						// the indexed loop would shift the later linkage items and skip some of
						// them.
						dels = new List<string>();

						for (i = 0; i < entity.CountLinkageItem(); ++i)
						{
							ValleLia.Databases.LinkageItem link = entity.GetLinkageItem(i);
							if (link != null)
							{
								if (link.ID == this.ID)
								{
                                    if (!String.IsNullOrEmpty(link.Parameter1))
                                    {
                                        // The parameter name and its first parenthesised argument
                                        // are read from Parameter1, and the argument is converted
                                        // to a short port number. For example, a parameter whose
                                        // name is ConnectPoint with argument 3 is kept only if
                                        // items contains key 3.
                                        string pn = ValleLia.Math.StringConvert.GetParameterName(link.Parameter1);
                                        if (!String.IsNullOrEmpty(pn))
                                        {
                                            if (pn == "ConnectPoint")
                                            {
                                                short con = ValleLia.Math.StringConvert.ToInt16(ValleLia.Math.StringConvert.GetParameterParenthesis(link.Parameter1, 0));
                                                bool isCon = this.items.ContainsKey(con);
                                                if (!isCon)
                                                {
                                                    dels.Add(link.Name);
                                                }
                                            }
                                        }
                                    }
								}
							}
						}
						for (i = 0; i < dels.Count; ++i)
						{
							((ValleLia.Databases.DbEntity)entity).DeleteLinkageItem(dels[i]);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Base implementation allows painting on every surface; derived entities can override it
		/// to refuse some surfaces.
		/// </summary>
		protected virtual bool IsPaintable(IDrawingSurface drawingSurface)
		{
			return true;
		}
        /// <summary>
        /// Sets the hidden-line flags shared by route centre lines. HL_NoneHiddenLine is cleared,
        /// all the other listed flags are set, and the primitive is tagged as a route centre line.
        /// </summary>
        protected void SetRouteCenterLineHLAttribute(ValleLia.Primitives.Primitive prim)
        {
            prim.HL_NoneHiddenLine = false;
            prim.HL_NoneHideMesh = true;
            prim.HL_NoneGapHideMesh = true;
            prim.HL_NoneCrossLineMesh = true;
            prim.HL_NoneHideMeshInEntity = true;
            prim.HL_NoneCrossLineMeshInEntity = true;
            prim.HL_NotHiddenInEntity = true;
            prim.HL_RouteCenterLine = true;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds a centre-line segment from s to e, extended past s by extendS and past e by
        /// extendE along the s-to-e direction. For example, s = (0,0,0), e = (100,0,0), extendS =
        /// 10 and extendE = 5 give a line from (-10,0,0) to (105,0,0). A negative extension
        /// shortens that end.
        /// </summary>
        protected ValleLia.Primitives.Primitive GetPrimitiveCenterline(Math.Point s
                                                , Math.Point e
                                                , double extendS
                                                , double extendE
                                                , short centerPenColor
                                                , short centerPenWidth
                                                , short centerPenPattern)
        {
            ValleLia.Math.Point dir = e - s;
            Math.Point vector = dir.UnitVector();

			var line = new Primitives.Line();
			{
				// Steps backwards from s against the unit direction, so a positive extendS
				// lengthens the start end.
				ValleLia.Math.Point a = vector * extendS;
				ValleLia.Math.Point x = s - a;
				line.Shape.S = x;
			}
			{
				ValleLia.Math.Point a = vector * extendE;
				ValleLia.Math.Point x = e + a;
				line.Shape.E = x;
			}
			line.PenColor = centerPenColor;
			line.PenWidth = centerPenWidth;
			line.PenPattern = centerPenPattern;

			SetRouteCenterLineHLAttribute(line);

			return line;
		}

        /// <summary>
        /// Draws centre lines for pipe-type and round-duct ports, on plain, viewport and
        /// mesh-plot-plane surfaces only. Colour, width and pattern come from the database's
        /// PipeCenterLine settings.
        /// </summary>
        protected void GetCenterLinePrimitives(ValleLia.Primitives.Primitives prims, ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            if (!(drawingSurface.Type == ValleLia.Drawing.DrawingSurfaceType.Plain
                 || drawingSurface.Type == ValleLia.Drawing.DrawingSurfaceType.Viewport
                 || drawingSurface.Type == ValleLia.Drawing.DrawingSurfaceType.MenshPlotPlane))
            {
                GC.KeepAlive(this);
                return;
            }
            if (ChainedItems == null || ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

			short penWidth = Database.PipeCenterLine.PenWidth;
			short penPattern = Database.PipeCenterLine.PenPattern;
			short penColor = Database.PipeCenterLine.PenColor;
			
			//2つずつエレメントを見る。
			//b点が端部の場合b点の長さを考慮して端部の長さを決める。
			var prows = new List<short>();

			foreach (ValleLia.Entities.FacilityItems.ChainedItem a in ChainedItems.Dictionary.Values)
			{
				if (!prows.Contains(a.No))
				{
					if (a.Size.IsPipeType() || a.Size.IsCircleDuctType())
					{
                        prows.Add(a.No);
						bool paired = false;
						// Looks for the first unused pipe or round-duct port whose vector is
						// parallel to a's and whose point lies within 0.5 of the line through
						// a.Point and a.Point + a.Vector. The first match found ends the search.
						foreach (ValleLia.Entities.FacilityItems.ChainedItem b in ChainedItems.Dictionary.Values)
						{
							if (!prows.Contains(b.No))
							{
								if (a.Vector.IsParallel(b.Vector))//方向なし
								{
									if (b.Size.IsPipeType() || b.Size.IsCircleDuctType())
									{
										Math.Point ppP = a.Point + a.Vector;
										double dist = ValleLia.Math.Line.Distance(a.Point, ppP, b.Point);
										const double TOLERANCE = 0.5;
										if (dist < TOLERANCE)//一直線+m公差以内
										{
											double abex = 0;
											double bbex = 0;
											// Only a connected end gets an extension, whose length
											// comes from the database table for the port's inside
											// size in millimetres. An unconnected end gets zero.
											if (a.ConnectEnd)
											{
												ValleLia.Entities.FacilityItems.Size sizea = a.Size;
												abex = Database.PipeCenterLine.GetLength(sizea.MillimeterInside);
											}
											if (b.ConnectEnd)
											{
												ValleLia.Entities.FacilityItems.Size sizeb = b.Size;
												bbex = Database.PipeCenterLine.GetLength(sizeb.MillimeterInside);
											}
											// The key uses only a's number; b is marked as used so
											// the outer loop skips it.
											prims.Add("centerline" + a.No, GetPrimitiveCenterline(a.Point, b.Point, abex, bbex, penColor, penWidth, penPattern));
											prows.Add(b.No);
											paired = true;
											break;
										}
									}
								}
							}
						}
						if (paired)
						{
							continue;
						}
						//b点がない経路の引出線ケース
						{
							double abex = 0;
							ValleLia.Entities.FacilityItems.Size sizea = a.Size;
							double length = Database.PipeCenterLine.GetLength(sizea.MillimeterInside);
							if (a.ConnectEnd)
							{
								abex = length;
							}
                            Math.Point target = this.BasePoint;
							ValleLia.Math.Point dir = a.Point + a.Vector;
							Math.Point dpoint = Math.Line.Project(a.Point, dir, target);

							// For a circle hopper that is a DuctJoint, the end point is moved half
							// of data value 0 back from the port along its vector. For any circle
							// hopper, the far extension becomes half the port-to-end distance.
							if (this.IsCircleHopper())
							{
								var ductJoint = this as DuctJoint;
								if (ductJoint != null)
								{
                                    double endWidth =(double)ductJoint.get_Data(0);
                                    ValleLia.Math.Point p  = a.Vector * endWidth * 0.5;
									dpoint = a.Point - p;	
								}
								length = a.Point.Distance(dpoint) * 0.5;
							}

							// When the projected point coincides with the port, the line would
							// have zero length. The end is therefore moved back by length along
							// the vector and its extension is set to zero, which gives a line that
							// long. For example, length 40 with vector (1,0,0) ends at a.Point -
							// (40,0,0).
							if (a.Point.IsNear(dpoint))
							{
								ValleLia.Math.Point tmpPoint = a.Vector * length;
								dpoint -= tmpPoint;
								length = 0;
                            }

							short no = a.No;
							prims.Add("centerline" + no, GetPrimitiveCenterline(a.Point, dpoint, abex, length, penColor, penWidth, penPattern));
						}


					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Works out the view-dependent data for a duct hide mark. The normal is the view's Z axis
		/// taken back into world space. The vector is the entity's Vector with its view-space Z
		/// removed and then normalised. The width and mark size are set as well.
		/// </summary>
		protected void GetDuctHideMarkData(ValleLia.Drawing.IDrawingSurface drawingSurface, ref ValleLia.Math.Point normal, ref ValleLia.Math.Point vector, ref double width, ref double markSize)
		{
			ValleLia.Math.Matrix m = drawingSurface.TransformReverseMatrix;		
			ValleLia.Math.Point n = ValleLia.Math.Point.ZVector * m;
            normal = n;
			ValleLia.Math.Matrix m2 = drawingSurface.TransformMatrix;
			ValleLia.Math.Point v2 = Vector * m2;
			vector = v2;
            // Zeroing Z in view space flattens the direction onto the screen plane before it is
            // taken back to world space.
            vector.Z = 0.0;
			ValleLia.Math.Matrix m3 = drawingSurface.TransformReverseMatrix;
			ValleLia.Math.Point v3 = vector * m3;
			vector = v3;
			vector.Normalize();
			ValleLia.Math.Matrix m4 = drawingSurface.TransformMatrix;
			// The width is the larger on-screen XY length of port 1's normal scaled by Size.Value2
			// and its YVector scaled by Size.Value1, so it follows whichever side of the section
			// faces the viewer.
			ValleLia.Math.Point ns = get_ChainedItem(1).Normal * Size.Value2 * m4;
			ValleLia.Math.Matrix m5 = drawingSurface.TransformMatrix;
			ValleLia.Math.Point yv = get_ChainedItem(1).YVector * Size.Value1 * m5;

			double w = System.Math.Max(yv.LengthXY(), ns.LengthXY());
            width = w;
			// When both projections vanish, the width falls back to twice GetSingleLength(1.4) for
			// this surface.
			if(ValleLia.Math.Calc.IsNearZero(w))
			{
				width = GetSingleLength(1.4, drawingSurface) * 2;
			}

			// The mark size defaults to 100 and is set by entity type: 70 for a rack, 50 for a
			// duct or busduct, and 30 for a laceway. Any other type keeps 100.
			markSize = 100;
			const string LACEWAY = "Facility.ElRack.Laceway";
			const string DUCT = "Facility.ElRack.Duct";
			const string RACK = "Facility.ElRack.Rack";
			const string BUSDUCT = "Facility.ElRack.Busduct";

			if (this.EntityType == RACK)
			{
				markSize = 70;
			}
			else if (this.EntityType == DUCT)
			{
				markSize = 50;
			}
			else if(this.EntityType == BUSDUCT)
			{
				markSize = 50;
			}
			else if(this.EntityType == LACEWAY)
			{
				markSize = 30;
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Computes the hide-mark data, then builds either the normal mark or the slanted-view
		/// variant. The slant variant receives only the point, the surface and the mark size, so
		/// the normal, vector and width are unused on that path.
		/// </summary>
		protected ValleLia.Primitives.Primitives GetPrimitivesDuctHideMarks(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Math.Point point, bool isSlantForView)
		{
			double ms = 0;
			double width = 0;
			Math.Point normal = default(Math.Point);
			Math.Point vector = default(Math.Point);
			GetDuctHideMarkData(drawingSurface, ref normal, ref vector, ref width, ref ms);
			if (!isSlantForView)
			{
				return GetPrimitivesDuctHideMark(point, normal, vector, width, ms);
			}
			else
			{
				return GetPrimitivesDuctHideMarkForSlant(point, drawingSurface, ms);
			}
		}

	}

}
