/*
 * Holds the paper-side settings of one drawing viewport: its layout link, frame rectangle,
 * margins, clip polygon, hollow rectangles, view angles and scale. Most setters share one pattern:
 * normalise the input, return early if nothing changed, call UpdateMember and Backup, store the
 * field, then look up the ValleLia.Drawing.Viewport with the same ID in the database. If one is
 * found, the setter copies the new value to it, flags its draw entity for rebuild or asks the
 * database for a scroll update, and marks the owning layout for redraw. Helper properties such as
 * RangeX, Direction or ScaleDenominator build a changed copy and assign it through a main setter,
 * so clamping and syncing happen in one place. Offset is read from the drawing-side viewport when
 * one exists.
 */
#nullable enable

using System;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace ValleLia.Entities.Drawing;

[Serializable()]     
public partial class Viewport : SystemEntity, ILinkExternalEntity
{
	public const double MinimumScale = 0.000001;

	/// <summary>
	/// Zero means the viewport sits on no layout; LayoutID's setter skips the layout lookup for
	/// zero.
	/// </summary>
	uint layoutID;
	string? name;
	/// <summary>
	/// True when the name comes from the layout through UpdateNameDependOnLayout instead of the
	/// name field; the Name setter sets it when given an empty value.
	/// </summary>
	bool dependOnLayout;
	/// <summary>
	/// Frame rectangle on paper. Y is its lower edge, as MarginRange adds the bottom margin to Y.
	/// </summary>
	RectangleF range;
	float marginLeft;
	float marginTop;
	float marginRight;
	float marginBottom;
	/// <summary>
	/// Clip vertices stored as fractions of range (0 at X or Y, 1 at the far edge), so the clip
	/// follows the frame when it moves or resizes; null means no clip.
	/// </summary>
	PointF[]? polygonClip;
	List<RectangleF>? hollowRangeList;
	View view;
	double scale;
	Point offset;
	bool hasSavedOffset = false;
	Point savedOffset;
	bool enabledGrid;
	bool gridPitchPaperMode;
	double gridPitch;
	Point gridOrigin;
	/// <summary>
	/// Incremented on every View or Scale change and copied to the drawing-side viewport.
	/// </summary>
	uint hiddenLineNo;
	string? viewportNames;
	string? referenceViewportNames;
	Mask layerMask = null!;
	ExternalMask externalLayerMask = null!;
	Mask externalGroupMask = null!;
	PrintDesigns layerPrintDesigns = null!;
	ExternalPrintDesigns externalLayerPrintDesigns = null!;
	UInt32Collection hideEntityIDs = null!;
	UInt32Collection showEntityIDs = null!;
	EntityKeySet hideExternalEntityIDs = null!;
	EntityKeySet showExternalEntityIDs = null!;
	ViewportClip clip = null!;
	UInt32Collection sectionViewMarkIDs = null!;
	bool enabledPlanBasePoint;
	bool enabledArchitectureBaseLine;
	bool enabledFloorHeightLine;
	bool pointReviseOnPaper;
	bool enabledPointReviseBaseAngle;
	double pointReviseBaseAngle;
	bool @lock;
	double lastLockScale;
	View lastLockView = default!;
	Point lastLockCenter;
	bool nonBackground;
	bool autoHiddenLine;
	AutoHiddenLineSettings autoHiddenLineSettings;
	int sortNo;
	Alignment baseAlignment;
	FloorMask floorMask = null!;
	ExternalFloorMask externalFloorMask = null!;
	FloorMask externalGroupFloorMask = null!;
	ExternalDoubleSingleStatus externalDoubleSingleStatus = null!;
	ExternalArchiBaseLineSettings externalArchiBaseLineSettings = null!;
	bool enablePrint;
	short framePenColor;
	short framePenWidth;
	short framePenPattern;

	PrintViewportNameData printViewportNameData = null!;
	ValleLia.Drawing.PrintViewportNameData printViewportNameData2 = null!;

	/// <summary>
	/// The constructor gives new instances an empty hollow list; the getters and setters below
	/// still handle a null list.
	/// </summary>
	public Viewport()
	{
		hasSavedOffset = false;      
		hollowRangeList = new List<RectangleF>();
	}

	public uint LayoutID 
	{
		get 
		{                 
			return layoutID; 
		}
		set
		{
			// The old layout is detached before layoutID is overwritten, since its lookup needs
			// the old ID. For example, moving from layout 3 to 5 removes this ID from layout 3's
			// ViewportList, then sets the drawing viewport's Layout to layout 5 and adds it to
			// that layout's list. A new ID of zero, or one not found, leaves Layout null.
			if(layoutID != value)
			{
				UpdateMember();
				Backup();

				if(layoutID != 0 && this.Database.Layouts[layoutID] is ValleLia.Drawing.Layout oldLayout)
				{
					oldLayout.ViewportList.Remove(this.ID);
				}

				layoutID = value; 

				if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
				{
					uint newLayoutID = layoutID;
                    ValleLia.Drawing.Layout? newLayout;
					if(newLayoutID != 0 && (newLayout = this.Database.Layouts[newLayoutID]) != null)
					{
						viewport.Layout = newLayout;
						newLayout.ViewportList.Add(viewport);
					}
					else
					{
						viewport.Layout = null;
					}
				}
				GC.KeepAlive(this);      
			}
		}
	}

	public string? Name 
	{
		get 
		{                 
			return name; 
		}
		set
		{
			// Returns early in two cases: already layout-dependent and given an empty name, or not
			// dependent and given the same non-empty name. Setting "A" when the name is already
			// "A" does nothing.
			if((dependOnLayout && string.IsNullOrEmpty(value)) || (dependOnLayout == false && !string.IsNullOrEmpty(value) && name == value))
			{
				GC.KeepAlive(this);      
				return;
			}
			// An empty value switches to layout-derived naming instead of storing an empty name.
			if(string.IsNullOrEmpty(value))
			{
				Backup();
				dependOnLayout = true;
				UpdateNameDependOnLayout();
			}
			else
			{
				UpdateMember();
				Backup();
				dependOnLayout = false;
				name = value; 

				if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
				{
					viewport.Name = name;
					viewport.Title = Title;
					viewport.UpdateDrawEntity = true;
					this.Database.SetRedrawLayout(LayoutID);
				}
			}

			// Every section view mark linked to this viewport gets the current name field, in both
			// branches above.
			foreach(uint viewID in SectionViewMarkIDs)
			{
				if(this.FindEntity(viewID) is SectionViewMark mark)
				{
					mark.TargetViewportName = name;
				}
			}

			GC.KeepAlive(this);      
		}
	}

	public bool DependOnLayout 
	{
		get 
		{                 
			return dependOnLayout; 
		}
	}

	public RectangleF Range 
	{
		get 
		{                 
			return range; 
		}
		set
		{
			// The clamp runs before the equality test. With width already 5, setting width 2
			// clamps to 5, matches, and returns without a backup.
			if(value.Width < 5.0F)
			{
				value.Width = 5.0F;
			}
			if(value.Height < 5.0F)
			{
				value.Height = 5.0F;
			}
			if(range == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      
			range = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.Range = range;
				// Hollow edge points are recomputed because they depend on the frame rectangle.
				if(hollowRangeList != null)
				{
					viewport.UpdateHollowEdgePoints(hollowRangeList);
				}
				if(viewport.ClipCreateDrawEntity)
                {
					viewport.UpdateDrawEntity = true;
                }
                else
                {
                    this.Database.UpdateDrawEntityByScroll(viewport);
                }

				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float RangeX 
	{
		get 
		{                 
			float x = range.X;
			GC.KeepAlive(this);      
			return x;
		}
		set
		{
			// Reads the whole rectangle, changes one part and assigns it back, so the 5-unit
			// clamp, change test and syncing all apply.
			RectangleF newRange = Range;
			newRange.X = value;
			Range = newRange;
		}
	}

	public float RangeY 
	{
		get 
		{                 
			float y = range.Y;
			GC.KeepAlive(this);      
			return y;
		}
		set
		{
			RectangleF newRange = Range;
			newRange.Y = value;
			Range = newRange;
		}
	}

	public float RangeWidth
	{
		get 
		{                 
			float width = range.Width; 
			GC.KeepAlive(this);      
			return width;
		}
		set
		{
			RectangleF newRange = Range;
			newRange.Width = value;
			Range = newRange;
		}
	}

	public float RangeHeight
	{
		get 
		{                 
			float height = range.Height;
			GC.KeepAlive(this);      
			return height;
		}
		set
		{
			RectangleF newRange = Range;
			newRange.Height = value;
			Range = newRange;
		}
	}

	public ValleLia.Math.PointF RangeCenter
	{
		get 
		{                 
			// For X = 10 and Width = 40, the centre X is 30; for RectangleF, Top is the same as Y.
			ValleLia.Math.PointF center = new ValleLia.Math.PointF(
                (float)(Range.X + Range.Width * 0.5),
                (float)(Range.Top + Range.Height * 0.5),
                0.0F);
			GC.KeepAlive(this);
			return center;
		}
		set
		{
			RectangleF newRange = Range;

			// Width and height stay the same; only the corner moves so that the given point
			// becomes the centre.
			newRange.X = (float)(value.X - Range.Width * 0.5);
            newRange.Y = (float)(value.Y - Range.Height * 0.5);

			Range = newRange;
		}
	}

	public float MarginLeft
	{
		get 
		{                 
			return marginLeft; 
		}
		set
		{
			// Margin setters sync the drawing viewport and redraw, but unlike Range they make no
			// scroll update when ClipCreateDrawEntity is false.
			if((double)marginLeft == (double)value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      
			marginLeft = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.MarginLeft = marginLeft;
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float MarginTop
	{
		get 
		{                 
			return marginTop; 
		}
		set
		{
			if((double)marginTop == (double)value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      
			marginTop = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.MarginTop = marginTop;
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float MarginRight
	{
		get 
		{                 
			return marginRight; 
		}
		set
		{
			if((double)marginRight == (double)value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      
			marginRight = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.MarginRight = marginRight;
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float MarginBottom
	{
		get 
		{                 
			return marginBottom; 
		}
		set
		{
			if((double)marginBottom == (double)value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      
			marginBottom = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.MarginBottom = marginBottom;
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public RectangleF MarginRange
	{
		get 
		{           
			// Negative margins count as zero here. For range (0,0,100,50) with left 10, right 5,
			// top 4 and bottom 6, the result is (10,6,85,40).
			float l = marginLeft > 0.0F ? marginLeft : 0.0F;
			float r = marginRight > 0.0F ? marginRight : 0.0F;
			float t = marginTop > 0.0F ? marginTop : 0.0F;
			float b = marginBottom > 0.0F ? marginBottom : 0.0F;

			RectangleF marginRange = range;
			marginRange.Width -= r + l;
			marginRange.Height -= b + t;
			marginRange.X += l;
			marginRange.Y += b;

			GC.KeepAlive(this);         
			return marginRange;
		}
	}

	public RectangleF MarginFixRange
	{
		get 
		{           
			// Unlike MarginRange, negative margins are not clamped, and the location is shifted by
			// minus Offset.
			RectangleF fixRange = range;

		    fixRange.Location = (PointF)((Point)fixRange.Location - Offset);

			fixRange.Width -= marginRight + marginLeft;
			fixRange.Height -= marginBottom + marginTop;
			fixRange.X += marginLeft;
			fixRange.Y += marginBottom;

			GC.KeepAlive(this);         
			return fixRange;
		}
		set
		{
		    // Inverse of the getter: Offset is added back, then each margin is the gap between
		    // matching edges. Value (10,6,85,40) in range (0,0,100,50) gives left 10, top 50−46 =
		    // 4, right 100−95 = 5 and bottom 6. Each margin setter runs on its own, with its own
		    // backup and redraw.
		    value.Location = (PointF)((Point)value.Location + Offset);

			MarginLeft =(float)(value.Left - range.Left);
			MarginTop = (float)(range.Bottom - value.Bottom);
			MarginRight = (float)(range.Right - value.Right);
			MarginBottom = (float)(value.Top - range.Top);

			GC.KeepAlive(this);         
		}
	}

	public PointF[] PolygonClip
	{
		get 
		{                 
			// Returns a new array in paper coordinates each call, so changing it does not change
			// the stored clip; no clip gives an empty array.
			if(polygonClip == null)
			{
				return new PointF[0];
			}

			int pointCount = polygonClip.Length;
			PointF[] points = new PointF[pointCount];

			for(int i = 0; i < polygonClip.Length; ++i)
			{
				points[i].X = (float)(range.X + range.Width * polygonClip[i].X);
				points[i].Y = (float)(range.Y + range.Height * polygonClip[i].Y);
			}
			GC.KeepAlive(this);      
			return points; 
		}
		set
		{
			PointF[]? points = null; 
			if(value != null)
			{
				int pointCount2 = value.Length;
				points = new PointF[pointCount2];

				for(int i = 0; i < value.Length; ++i)
				{
					// Converts to fractions of range. Point (30,20) in range (10,0,40,50) becomes
					// (0.5,0.4).
					points[i].X = (float)((value[i].X - range.X) / range.Width);
					points[i].Y = (float)((value[i].Y - range.Y) / range.Height);
				}
			}
			// Clearing a clip that is already absent does nothing.
			if(polygonClip == null && (points == null || points.Length == 0))
			{
				return;
			}
			if(points != null && polygonClip != null && points.Length == polygonClip.Length)
			{
				bool isEqual = true;
				// Compares the new and stored fractions point by point with exact float equality;
				// any difference counts as a change.
				for(int i = 0; isEqual && i < points.Length; ++i)
				{
					isEqual = isEqual && points[i] == polygonClip[i];
				}
				if(isEqual)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			UpdateMember();
			Backup();      
			// An empty array is stored as null, so "no clip" has a single form. The drawing
			// viewport gets its own clone.
			if(points != null && points.Length != 0)
			{
				polygonClip = (PointF[])points.Clone(); 
			}
			else
			{
				polygonClip = null;
			}
			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				if(polygonClip != null && polygonClip.Length != 0)
				{
					viewport.PolygonClip = (PointF[])polygonClip.Clone(); 
				}
				else
				{
					viewport.PolygonClip = null;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public List<RectangleF> HollowRangeList
	{
		get 
		{ 
			// Returns a copy, so callers cannot change the stored list by editing the result.
			List<RectangleF>? list = hollowRangeList;
			if(list == null)
			{
				return new List<RectangleF>();
			}
			return new List<RectangleF>(list);
		}
		set
		{
			// The value is normalised before the comparison, so the comparison sees the normalised
			// form.
			NormalizeHollowRangeList(value);

			if(IsSameHollowRangeList(value))
			{
				//変更なし
				return;
			}

			UpdateMember();
			Backup();      

			// A new list is built from the value; a null value leaves an empty list, not null.
			List<RectangleF> list = new List<RectangleF>();
			hollowRangeList = list;
			if(value != null)
			{
				list.AddRange(value);
			}

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.UpdateHollowEdgePoints(hollowRangeList);
				// Here the lock flag, not ClipCreateDrawEntity, decides between flagging a rebuild
				// and a scroll update.
				if(@lock)
				{
					viewport.UpdateDrawEntity = true;
				}
                else
                {
                    this.Database.UpdateDrawEntityByScroll(viewport);
                }
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public Alignment BaseAlignment 
	{
		get 
		{                 
			return baseAlignment; 
		}
		// Only stores the anchor; it takes effect through the Location and Size properties, which
		// read it on each call.
		set
		{
			if(baseAlignment != value)
			{
				UpdateMember();
				Backup();      
				baseAlignment = value; 
			}
		}
	}

	public float LocationX
	{
		get 
		{                 
			float x = range.X;

			// The anchor is the left edge for left-side alignments, the middle for Center, Top and
			// Bottom, and the right edge for right-side alignments.
			switch(baseAlignment)
			{
			case Alignment.Center:
			case Alignment.Top:
			case Alignment.Bottom:
				x = (float)(range.Width * 0.5 + x);
				break;

			case Alignment.RightBottom:
			case Alignment.Right:
			case Alignment.RightTop:
				x = (float)(range.Width + x); 
				break;
			}
			GC.KeepAlive(this);      
			return x;
		}
		set
		{         
			// Converts the anchor position back to the left edge. With Center alignment and width
			// 40, setting 50 gives X = 30.
			switch(baseAlignment)
			{
			case Alignment.Center:
			case Alignment.Top:
			case Alignment.Bottom:
				value = (float)(value - range.Width * 0.5);
				break;

			case Alignment.RightBottom:
			case Alignment.Right:
			case Alignment.RightTop:
				value = (float)(value - range.Width);
				break;
			}

			if(range.X == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      

			// Offset and hollow rectangles move by the same delta as the frame. From X = 20 to 30,
			// offset.X grows by 10.
			float move = (float)(value - range.X);

			range.X = value;
			offset.X += move;
			if(hollowRangeList != null)
			{
                MoveHollowRangeList(move, 0.0f);
			}

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.Range = range;
				viewport.OriginOffset = offset;
				if(hollowRangeList != null)
				{
					viewport.UpdateHollowEdgePoints(hollowRangeList);
				}
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float LocationY
	{
		get 
		{                 
			float y = range.Y;

			// Y is the lower edge, so top-side alignments add the full height and middle ones add
			// half.
			switch(baseAlignment)
			{
			case Alignment.Center:
			case Alignment.Left:
			case Alignment.Right:
				y = (float)(range.Height * 0.5 + y);
				break;

			case Alignment.LeftTop:
			case Alignment.Top:
			case Alignment.RightTop:
				y = (float)(range.Height + y);
				break;
			}
			GC.KeepAlive(this);      
			return y;
		}
		set
		{
			// Converts the anchor position back to the lower edge before comparing and moving.
			switch(baseAlignment)
			{
			case Alignment.Center:
			case Alignment.Left:
			case Alignment.Right:
				value = (float)(value - range.Height * 0.5);
				break;

			case Alignment.LeftTop:
			case Alignment.Top:
			case Alignment.RightTop:
				value = (float)(value - range.Height);
				break;
			}

			if(range.Y == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      

			// As in LocationX, offset and hollow rectangles move by the same vertical delta as the
			// frame.
			float move = (float)(value - range.Y);

			range.Y = value;
			offset.Y += move;
			if(hollowRangeList != null)
			{
                MoveHollowRangeList(0.0f, move);
			}

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.Range = range;
				viewport.OriginOffset = offset;
				if(hollowRangeList != null)
				{
					viewport.UpdateHollowEdgePoints(hollowRangeList);
				}
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float SizeWidth
	{
		get 
		{                 
			float width = range.Width;
			GC.KeepAlive(this);      
			return width;
		}
		set
		{         
			if(range.Width == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      

			// Moves X so the anchor edge stays put. With Right alignment, X = 20 and width 40
			// (right edge 60), setting 50 gives X = 10 and the right edge stays at 60. Center
			// moves X by half the change.
			switch(baseAlignment)
			{
			case Alignment.Center:
			case Alignment.Top:
			case Alignment.Bottom:
				range.X = (float)(range.X - (value - range.Width) * 0.5);
				break;

			case Alignment.RightBottom:
			case Alignment.Right:
			case Alignment.RightTop:
				range.X = (float)(range.X - (value - range.Width));
				break;
			}

			range.Width = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.Range = range;
				if(hollowRangeList != null)
				{
					viewport.UpdateHollowEdgePoints(hollowRangeList);
				}
				if(viewport.ClipCreateDrawEntity)
                {
					viewport.UpdateDrawEntity = true;
                }
                else
                {
                    this.Database.UpdateDrawEntityByScroll(viewport);
                }
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public float SizeHeight
	{
		get 
		{                 
			float height = range.Height;
			GC.KeepAlive(this);      
			return height;         
		}
		set
		{
			if(range.Height == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup();      

			// Same anchoring on the vertical axis. With a top-side alignment, growing the height
			// moves Y down by the full change.
			switch(baseAlignment)
			{
			case Alignment.Center:
			case Alignment.Left:
			case Alignment.Right:
				range.Y = (float)(range.Y - (value - range.Height) * 0.5);
				break;

			case Alignment.LeftTop:
			case Alignment.Top:
			case Alignment.RightTop:
				range.Y = (float)(range.Y - (value - range.Height));
				break;
			}

			range.Height = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.Range = range;
				if(hollowRangeList != null)
				{
					viewport.UpdateHollowEdgePoints(hollowRangeList);
				}
				if(viewport.ClipCreateDrawEntity)
                {
					viewport.UpdateDrawEntity = true;
                }
                else
                {
                    this.Database.UpdateDrawEntityByScroll(viewport);
                }
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public string? ViewName 
	{
		get 
		{                 
			string? name = null;
			// Looks up direction and elevation, written as one string, in the application's "View"
			// value list. Rotate is not part of the key. With no match, a fixed fallback name is
			// returned.
			double[] a = {view.Direction, view.Elevation};
			string aStr = StringConvert.ToString(a);
			if(ValleLia.Application.ValueLists["View"] is ValueList list)
			{
				name = list.get_NameOfValue(aStr);
			}
			if(string.IsNullOrEmpty(name))
			{
				name = "カスタム";
			}
			GC.KeepAlive(this);      
			return name; 
		}
		set
		{
			// Unknown names, a missing list or values with fewer than two numbers leave the view
			// unchanged. Only direction and elevation are replaced; Rotate is kept.
			if(ValleLia.Application.ValueLists["View"] is not ValueList list)
			{
				GC.KeepAlive(this);      
				return;
			}
			string? valueStr = list.get_ValueOfName(value);
			if(string.IsNullOrEmpty(valueStr))
			{
				GC.KeepAlive(this);      
				return;
			}
			double[] a = StringConvert.ToDoubleArray(valueStr);
			if(a.Length < 2)
			{
				GC.KeepAlive(this);      
				return;
			}
			View v = this.view;
			v.Direction = a[0];
			v.Elevation = a[1];
			View = v;
		}
	}

	public View View 
	{
		get 
		{                 
			return view;
		}
		set
		{
			// All three angles pass through Angle.Revise, and a negative elevation becomes
			// positive, before the change test. Two inputs that differ only before this step count
			// as equal.
			value.Direction = Angle.Revise(value.Direction);
			value.Elevation = Angle.Revise(value.Elevation);
			value.Rotate = Angle.Revise(value.Rotate);
		    double horizontalAngle = value.Elevation;
		    if(horizontalAngle < 0)
            {
                value.Elevation = -horizontalAngle;
            }

			if(view == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			UpdateMember();
			Backup(); 
			// A change of direction or elevation deletes every linked section view mark and clears
			// the ID list. A change of rotation alone keeps them.
			if(view.Direction != value.Direction
			   || view.Elevation != value.Elevation)
			{
				foreach(uint viewID in SectionViewMarkIDs)
				{
					DbEntity ent = this.FindEntity(viewID);
					if(ent == null)
					{
						continue;
					}
					ent.Delete();
				}
				SectionViewMarkIDs = null!;
			}
			view = value; 
			++hiddenLineNo;

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.View = view;
				viewport.HiddenLineNo = hiddenLineNo;
				viewport.Title = Title;
				viewport.UpdateDrawEntity = true;
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public double Direction 
	{
		get 
		{                 
			return view.Direction; 
		}
		set
		{
			// Copies the view, changes one angle and assigns it back, so normalisation and syncing
			// go through the View setter.
			View v = View;
			v.Direction = value;
			View = v;
		}
	}

	public double Elevation 
	{
		get 
		{                 
			return view.Elevation; 
		}
		set
		{
			View v = View;
			v.Elevation = value;
			View = v;
		}
	}

	public double Rotate 
	{
		get 
		{                 
			return view.Rotate; 
		}
		set
		{
			View v = View;
			v.Rotate = value;
			View = v;
		}
	}

	public double Scale 
	{
		get 
		{                 
			return scale; 
		}
		set
		{
			if(scale != value)
			{
				UpdateMember();
				Backup();
				// With an old scale of zero, the ratio cannot be formed, so the offset is left as
				// it is.
				if(scale != 0.0)
				{
					double ratio;
					double datumX;
					double datumY;
					{
						// The datum is the frame centre minus the current Offset. After the
						// update, ratio × datum plus the new offset equals the old centre. For
						// centre (50,25), offset (0,0) and scale 0.01 changed to 0.02: ratio 2, so
						// the offset becomes (−50,−25).
						double centerX = ((double)Range.Left + Range.Right) * 0.5 - Offset.X;
						datumX = centerX;
						double centerY = ((double)Range.Top + Range.Bottom) * 0.5 - Offset.Y;
						datumY = centerY;
					}
					{
						ratio = value / scale;
						double revY = ratio * datumY;
						{
							offset.X += datumX - ratio * datumX;
							offset.Y += datumY - revY;
						}
					}
				}
				scale = value;
				++hiddenLineNo; 

				if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
				{
					viewport.Scale = scale;
					viewport.HiddenLineNo = hiddenLineNo;
					viewport.OriginOffset = offset;
					// In paper-grid mode, the drawing grid pitch is the rounded scale denominator
					// times the paper pitch: scale 0.01 and pitch 5 give 500.
					if(gridPitchPaperMode)
					{
						double pitch = gridPitch;
						viewport.GridPitch = System.Math.Round(1.0 / scale, 3) * pitch;
					}
					viewport.Title = Title;
					viewport.UpdateDrawEntity = true;
					this.Database.SetRedrawLayout(LayoutID);
				}
				// The database is told of the scale change even when no drawing-side viewport was
				// found.
				this.Database.ChangeViewportScale(this.ID);
				GC.KeepAlive(this);      
			}
		}
	}

	public double ScaleDenominator
	{
		get
		{
			// Rounded to three decimals: a scale of 0.02 gives 50.
			double x = System.Math.Round(1.0 / scale, 3); 
			GC.KeepAlive(this);      
			return x;
		}
		set
		{
			double scale = 0.0;
			// A denominator of zero sets the scale to zero instead of dividing by zero.
			if(value != 0.0)
			{
				scale = 1.0 / value;
			}
			Scale = scale;
		}
	}

	public Point Offset
	{
		get 
		{ 
			// The drawing-side viewport's Offset is preferred; the stored field is used only when
			// there is no database or no matching viewport.
			if(this.Database != null)
			{
				ValleLia.Drawing.Viewport? self = this.Database.Viewports[ID];
				if(self != null)
				{
					Point offset = self.Offset;
					GC.KeepAlive(this);      
					return offset;
				}
			}
			GC.KeepAlive(this);      
			return offset; 
		}
		set
		{
			// UpdateMember runs even when the offset is unchanged, before the equality test.
			UpdateMember();
			if(offset == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			Backup();            
			offset = value; 

			if(this.Database.Viewports[ID] is ValleLia.Drawing.Viewport viewport)
			{
				viewport.OriginOffset = offset;
				if(viewport.ClipCreateDrawEntity)
				{
					viewport.UpdateDrawEntity = true;
				}
				else
				{
					this.Database.UpdateDrawEntityByScroll(viewport);
				}
				this.Database.SetRedrawLayout(LayoutID);
			}
			GC.KeepAlive(this);      
		}
	}

	public Point SavedOffset
	{
		get 
		{                 
			return savedOffset; 
		}
		// Only stores the value, with no drawing sync; hasSavedOffset is not changed here.
		set
		{
			UpdateMember();
			if(savedOffset == value)
			{
				GC.KeepAlive(this);      
				return;
			}
			Backup();            
			savedOffset = value; 
		}
	}
}
