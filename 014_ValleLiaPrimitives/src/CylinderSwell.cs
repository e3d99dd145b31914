/*
 * Models a solid of revolution between a lower circle and a coaxial upper circle lying Depth along
 * the lower circle's normal. When the two radii differ, the side wall follows a circular-arc
 * profile instead of a straight line. Only ShapeOfLower, RadiusOfUpper and Depth are stored; the
 * upper circle is always derived from them, so moving, rotating and mirroring touch only
 * ShapeOfLower. Line output picks one of two routes: a closed-form route for axis-aligned views,
 * or a route that builds a side-face mesh and reads lines from it. That side mesh is built once
 * per call through a ref parameter and reused for hatching and fill. CreateMesh and the shading
 * builder repeat the same ring geometry to produce closed solids for hidden-line removal and
 * shading.
 */
namespace ValleLia.Primitives;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

[Serializable]
public class CylinderSwell : Primitive {
	/// <summary>
	/// Palette index; Read uses it to look up Application.Colors when no CGColor key is stored.
	/// </summary>
	public short PenColor;

	public short PenWidth;

	public short PenPattern;

	/// <summary>
	/// Zero means no hatch; every hatch branch below checks for a non-zero value first.
	/// </summary>
	public short HatchStyle;

	/// <summary>
	/// Passed with HatchStyle to Application.HatchStyles.GetHatchStyle to resolve the actual hatch.
	/// </summary>
	public float HatchPitch;

	public short HatchWidth;

	/// <summary>
	/// ARGB colour used by AddShadingItemsToShadingEntity; Read derives it from the PenColor
	/// palette entry for data that lacks it.
	/// </summary>
	public uint CGColor;

	/// <summary>
	/// Suppresses the lower cap. It moves the cap's outline to the hide item, skips its hatch and
	/// fill, and leaves out its cap faces. Serialized as bit 0 of HideShapeBits.
	/// </summary>
	public bool HideShapeOfLower;

	/// <summary>
	/// Same role for the upper cap; serialized as bit 1 of HideShapeBits.
	/// </summary>
	public bool HideShapeOfUpper;

	/// <summary>
	/// Base circle: Center, Normal (the direction toward the upper circle), Vector (the in-plane
	/// reference direction) and Radius. Placement, orientation and the lower radius all come from
	/// here.
	/// </summary>
	public ValleLia.Math.Circle ShapeOfLower;

	/// <summary>
	/// Radius of the upper circle. When it differs from ShapeOfLower.Radius, the side wall becomes
	/// an arc-profile surface rather than a straight frustum.
	/// </summary>
	public double RadiusOfUpper;

	/// <summary>
	/// Distance along ShapeOfLower.Normal from the lower centre to the upper centre.
	/// </summary>
	public double Depth;

	/// <summary>
	/// Takes ShapeOfLower, swaps in RadiusOfUpper and shifts the centre by Normal * Depth. The
	/// result keeps the lower circle's Normal and Vector.
	/// </summary>
	public ValleLia.Math.Circle ShapeOfUpper {
		get {
			ValleLia.Math.Point point;
			ValleLia.Math.Circle shapeOfLower = this.ShapeOfLower;
			shapeOfLower.Radius = this.RadiusOfUpper;
			point = shapeOfLower.Normal * this.Depth;
			shapeOfLower.Center.op_AdditionAssignment(point);
			return shapeOfLower;
		}
	}

	/// <summary>
	/// Always false, so callers treat this primitive as a 3D solid.
	/// </summary>
	public override bool Is2D {
		[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		get {
			return false;
		}
	}

	/// <summary>
	/// Chooses how to emit outline lines and returns true only when the mesh route was used.
	/// AddHiddenItemsToHiddenEntity reads that result. A normal with near-zero Z takes the
	/// closed-form edge-on route (direction 1). A normal passing IsNearXY takes the circles route
	/// (direction 0). Any other normal falls through to AddDrawItemToByMesh, which may fill
	/// sideFaceMesh for the caller to reuse.
	/// </summary>
	[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	private bool AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Circle shapeOfLower, double radiusOfUpper, double depth, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool simple, ref ValleLia.Math.Mesh sideFaceMesh) {
		int direction = -1;
		bool byMesh;
		if (Calc.IsNearZero(shapeOfLower.Normal.Z)) {
			direction = 1;
			byMesh = false;
		} else {
			// With Z not near zero, only a normal that passes IsNearXY stays on the closed-form
			// route; every other orientation needs the mesh.
			direction = shapeOfLower.Normal.IsNearXY() ? 0 : -1;
			byMesh = false;
			if (direction < 0) {
				byMesh = true;
				this.AddDrawItemToByMesh(showItem, hideItem, shapeOfLower, radiusOfUpper, depth, ref sideFaceMesh);
				return byMesh;
			}
		}
		this.AddDrawItemToByCalc(showItem, hideItem, shapeOfLower, radiusOfUpper, depth, direction, simple);
		return byMesh;
	}

	/// <summary>
	/// Closed-form outline for two view cases. Direction 1 draws the solid edge-on, as a silhouette
	/// of straight lines or arcs. Any other direction draws the caps as full circles. showItem and
	/// hideItem may each be null; every Add call is guarded, so callers can request only one of
	/// them.
	/// </summary>
	private void AddDrawItemToByCalc(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Circle shapeOfLower, double radiusOfUpper, double depth, int direction, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool simple) {
		if (direction == 1) {
			ValleLia.Math.Circle shapeOfUpper = shapeOfLower;
			shapeOfUpper.Radius = radiusOfUpper;
			ValleLia.Math.Point upperOffset = shapeOfUpper.Normal * depth;
			shapeOfUpper.Center.op_AdditionAssignment(upperOffset);
			// Resets the reference direction to Normal.Vertical(). The ±radius endpoints computed
			// next then give the two silhouette extremes of each edge-on circle. The same
			// direction is reused for the upper circle so that both pairs line up.
			shapeOfLower.Vector = shapeOfLower.Normal.Vertical();
			shapeOfUpper.Vector = shapeOfLower.Vector;
			ValleLia.Math.Point radiusVector = shapeOfLower.Vector * shapeOfLower.Radius;
			ValleLia.Math.Point lowerStart = shapeOfLower.Center + radiusVector;
			ValleLia.Math.Point lowerEnd = shapeOfLower.Center - radiusVector;
			radiusVector = shapeOfUpper.Vector * shapeOfUpper.Radius;
			ValleLia.Math.Point upperStart = shapeOfUpper.Center + radiusVector;
			ValleLia.Math.Point upperEnd = shapeOfUpper.Center - radiusVector;
			// In simple mode each cap is drawn edge-on as a straight diameter. Otherwise it
			// becomes a half arc from 180° sweeping 180°, which the hidden-line path uses to keep
			// some curvature.
			if (simple) {
				if (!this.HideShapeOfLower) {
					if (showItem != null) {
						showItem.AddLine(lowerStart, lowerEnd);
					}
				} else if (hideItem != null) {
					hideItem.AddLine(lowerStart, lowerEnd);
				}
				if (!this.HideShapeOfUpper) {
					if (showItem != null) {
						showItem.AddLine(upperStart, upperEnd);
					}
				} else if (hideItem != null) {
					hideItem.AddLine(upperStart, upperEnd);
				}
			} else {
				ValleLia.Math.Arc arc = default(ValleLia.Math.Arc);
				arc.Center = shapeOfLower.Center;
				arc.Normal = shapeOfLower.Normal;
				arc.Vector = shapeOfLower.Vector;
				arc.Radius = shapeOfLower.Radius;
				arc.StartAngle = 180.0;
				arc.SweepAngle = 180.0;
				if (!this.HideShapeOfLower) {
					if (showItem != null) {
						showItem.AddArc(arc);
					}
				} else if (hideItem != null) {
					hideItem.AddArc(arc);
				}
				// The arc built for the lower cap is reused here: only Center and Radius change,
				// so Normal, Vector and the angles carry over.
				arc.Center = shapeOfUpper.Center;
				arc.Radius = shapeOfUpper.Radius;
				if (!this.HideShapeOfUpper) {
					if (showItem != null) {
						showItem.AddArc(arc);
					}
				} else if (hideItem != null) {
					hideItem.AddArc(arc);
				}
			}
			// The side silhouette goes only to showItem. With equal radii the wall is a straight
			// cylinder, so two straight generator lines join matching endpoints and finish the
			// drawing.
			if (showItem != null) {
				if (Calc.IsNearValue(shapeOfUpper.Radius, shapeOfLower.Radius)) {
					showItem.AddLine(lowerStart, upperStart);
					showItem.AddLine(lowerEnd, upperEnd);
					return;
				}
				// The wall profile is an arc rising Depth while shifting sideways by length. The
				// shift is capped at depth; any remaining radial difference becomes a flat ring,
				// handled further down.
				double length = Math.Abs(shapeOfUpper.Radius - shapeOfLower.Radius);
				if (length > depth) {
					length = depth;
				}
				// angle is 90° minus the profile arc's angle θ = π − 2·atan2(depth, length), and
				// radius = depth / cos(angle) equals depth / sin θ. Example: radii 10 and 12,
				// depth 4, so length 2, θ ≈ 0.9273 rad, angle ≈ 0.6435 rad (36.87°) and radius = 4
				// / 0.8 = 5. The arcs then start at 36.87° and sweep 53.13°.
				double angle = 1.5707963267948966 - (3.141592653589793 - Math.Atan2(depth, length) * 2);
				double radius = depth / Math.Cos(angle);
				ValleLia.Math.Point shift = shapeOfLower.Vector * radius;
				ValleLia.Math.Arc sideArc = default(ValleLia.Math.Arc);
				// The profile arcs are drawn in the view plane (normal ZVector), with the cylinder
				// axis as their reference direction. Their centres sit radius away from the lower
				// silhouette endpoints.
				sideArc.Normal = ValleLia.Math.Point.ZVector;
				sideArc.Vector = shapeOfLower.Normal;
				sideArc.Radius = radius;
				double degree = Angle.ToDegree(angle);
				sideArc.StartAngle = degree;
				sideArc.SweepAngle = 90 - degree;
				// A shrinking wall has its profile centres inside the lower endpoints, and a
				// growing wall has them outside. Reversing the arc normal between the two calls
				// mirrors the second arc onto the opposite silhouette.
				if (shapeOfUpper.Radius < shapeOfLower.Radius) {
					sideArc.Center = lowerEnd + shift;
					showItem.AddArc(sideArc);
					sideArc.Normal.Reverse();
					sideArc.Center = lowerStart - shift;
					showItem.AddArc(sideArc);
					double lowerRadius = shapeOfLower.Radius;
					// When the radii differ by more than depth, a shrinking wall ends at
					// lowerRadius − depth, short of the upper circle. These lines draw the flat
					// ring between them. Example: radii 20 and 10, depth 4: lines join ±10 to ±16.
					// A growing wall needs no extra lines, because the upper diameter already
					// covers that span.
					if (lowerRadius - shapeOfUpper.Radius > depth) {
						ValleLia.Math.Point edgeVector = shapeOfLower.Vector * (lowerRadius - length);
						showItem.AddLine(upperStart, shapeOfUpper.Center + edgeVector);
						showItem.AddLine(upperEnd, shapeOfUpper.Center - edgeVector);
					}
				} else {
					sideArc.Center = lowerStart + shift;
					showItem.AddArc(sideArc);
					sideArc.Normal.Reverse();
					sideArc.Center = lowerEnd - shift;
					showItem.AddArc(sideArc);
				}
			}
		} else {
			// Circles route: the caps are drawn as full circles. Which one counts as visible
			// depends on the sign of Normal.Z.
			ValleLia.Math.Circle shapeOfUpper = shapeOfLower;
			shapeOfUpper.Radius = radiusOfUpper;
			ValleLia.Math.Point upperOffset = shapeOfUpper.Normal * depth;
			shapeOfUpper.Center.op_AdditionAssignment(upperOffset);
			// With the normal pointing toward negative Z, the lower cap is drawn per its hide
			// flag. The upper circle shows only if it is larger and not hidden; otherwise it goes
			// to hideItem.
			if (shapeOfLower.Normal.Z < 0) {
				if (!this.HideShapeOfLower) {
					if (showItem != null) {
						showItem.AddCircle(shapeOfLower);
					}
				} else if (hideItem != null) {
					hideItem.AddCircle(shapeOfLower);
				}
				// With equal radii the two circles coincide in this view, so only one is emitted.
				if (!Calc.IsNearValue(shapeOfUpper.Radius, shapeOfLower.Radius)) {
					if (!this.HideShapeOfUpper && shapeOfUpper.Radius > shapeOfLower.Radius) {
						if (showItem != null) {
							showItem.AddCircle(shapeOfUpper);
						}
					} else if (hideItem != null) {
						hideItem.AddCircle(shapeOfUpper);
					}
				}
			} else {
				if (!this.HideShapeOfUpper) {
					if (showItem != null) {
						showItem.AddCircle(shapeOfUpper);
					}
				} else if (hideItem != null) {
					hideItem.AddCircle(shapeOfUpper);
				}
				// The lower circle goes to showItem only when it is the larger of the two;
				// otherwise it goes to hideItem.
				if (!Calc.IsNearValue(shapeOfUpper.Radius, shapeOfLower.Radius)) {
					if (shapeOfUpper.Radius < shapeOfLower.Radius) {
						if (showItem != null) {
							showItem.AddCircle(shapeOfLower);
						}
					} else if (hideItem != null) {
						hideItem.AddCircle(shapeOfLower);
					}
				}
			}
		}
	}

	/// <summary>
	/// Mesh route. It splits the side-face mesh into visible and hidden polylines through
	/// GetDrawLine, then adds cap circles. Caps are selected by the same ±0.001 Normal.Z thresholds
	/// that hatching and fill use.
	/// </summary>
	private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem, ValleLia.Math.Circle shapeOfLower, double radiusOfUpper, double depth, ref ValleLia.Math.Mesh sideFaceMesh) {
		// Built only when the caller passed null. The ref lets the same mesh serve the caller's
		// later hatch and fill steps without being built again.
		if (sideFaceMesh == null) {
			sideFaceMesh = CylinderSwell.CreateMeshSideFace(shapeOfLower, radiusOfUpper, depth, this.HideShapeOfLower, this.HideShapeOfUpper);
		}
		// A list stays null when its item is null, so GetDrawLine receives null for output nobody
		// will use.
		List<PointFArray> showLines = null;
		List<PointFArray> hideLines = null;
		if (showItem != null) {
			showLines = new List<PointFArray>();
		}
		if (hideItem != null) {
			hideLines = new List<PointFArray>();
		}
		sideFaceMesh.GetDrawLine(showLines, hideLines);
		if (showItem != null) {
			showItem.AddPolyline(showLines);
			// The lower cap is shown only when the normal points at least 0.001 toward negative Z,
			// and the upper cap only when it points at least 0.001 toward positive Z. Near-zero Z
			// shows neither.
			if (!this.HideShapeOfLower && shapeOfLower.Normal.Z <= -0.001) {
				showItem.AddCircle(shapeOfLower);
			}
			if (!this.HideShapeOfUpper && shapeOfLower.Normal.Z >= 0.001) {
				ValleLia.Math.Circle shapeOfUpper = shapeOfLower;
				shapeOfUpper.Radius = radiusOfUpper;
				ValleLia.Math.Point upperOffset = shapeOfUpper.Normal * depth;
				shapeOfUpper.Center.op_AdditionAssignment(upperOffset);
				showItem.AddCircle(shapeOfUpper);
			}
		}
		if (hideItem != null) {
			hideItem.AddPolyline(hideLines);
			// Hidden caps go to hideItem regardless of the normal's direction.
			if (this.HideShapeOfLower) {
				hideItem.AddCircle(shapeOfLower);
			}
			if (this.HideShapeOfUpper) {
				ValleLia.Math.Circle circle = shapeOfLower;
				circle.Radius = radiusOfUpper;
				ValleLia.Math.Point point = circle.Normal * depth;
				circle.Center.op_AdditionAssignment(point);
				hideItem.AddCircle(circle);
			}
		}
	}

	/// <summary>
	/// Side-wall mesh without caps, used for drawing lines, hatching and fill. Vertices are laid
	/// out ring by ring, each ring holding divideCount points, and consecutive rings are joined by
	/// loop faces. Equal radii give two rings from the default Divide. Otherwise rings follow the
	/// arc profile, with an optional flat ring at the top.
	/// </summary>
	public static ValleLia.Math.Mesh CreateMeshSideFace(ValleLia.Math.Circle shapeOfLower, double radiusOfUpper, double depth, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfUpper) {
		ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
		int ringCount;
		int divideCount;
		if (Calc.IsNearValue(shapeOfLower.Radius, radiusOfUpper)) {
			PointArray pointArray = shapeOfLower.Divide();
			for (int i = 0; i < pointArray.Count; i++) {
				PointF pt = (PointF)pointArray[i];
				mesh.AddVertex(pt);
			}
			// The second ring is the first one shifted by Normal * depth, which keeps the points
			// matched index for index for AddLoopFace.
			ValleLia.Math.Point offset = shapeOfLower.Normal * depth;
			for (int i = 0; i < pointArray.Count; i++) {
				PointF pt = (PointF)(pointArray[i] + offset);
				mesh.AddVertex(pt);
			}
			ringCount = 1;
			divideCount = pointArray.Count;
		} else {
			// Same profile as the drawing and shading code: θ = π − 2·atan2(depth, length) and
			// radius = depth / sin θ. Example: radii 10 and 12, depth 4 give length 2, θ ≈ 0.9273
			// rad (53.13°) and radius 5; a ring at angle a rises 5·sin a.
			double difference = Math.Abs(radiusOfUpper - shapeOfLower.Radius);
			double length = difference;
			// A difference larger than depth caps length at depth, which makes θ = 90°. Example:
			// radii 10 and 20, depth 4 give an arc ending at radius 14, with a flat ring to 20
			// added afterwards.
			if (!Calc.IsNearValue(difference, depth) && difference > depth) {
				length = depth;
			}
			double angle = 3.141592653589793 - Math.Atan2(depth, length) * 2;
			double radius = depth / Math.Sin(angle);
			// ringCount is the number of bands along the arc, from GetDivideCount over θ in
			// degrees. divideCount is the number of points per ring, sized by the larger radius so
			// both ends share one count.
			ringCount = Calc.GetDivideCount(Angle.ToDegree(angle), radius);
			divideCount = Calc.GetDivideCount(360.0, Math.Max(shapeOfLower.Radius, radiusOfUpper));
			double step = angle / ringCount;
			// The loop is inclusive, giving ringCount + 1 rings from angle 0 (the lower circle) to
			// θ (height depth).
			for (int j = 0; j <= ringCount; j++) {
				double currentAngle = j * step;
				ValleLia.Math.Circle ring = shapeOfLower;
				ValleLia.Math.Point ringOffset = ring.Normal * (Math.Sin(currentAngle) * radius);
				ring.Center.op_AdditionAssignment(ringOffset);
				double cosLength = Math.Cos(currentAngle) * radius;
				double lowerRadius = shapeOfLower.Radius;
				// A shrinking wall's profile centre lies radius inside the lower edge, so the ring
				// radius falls as cos a shrinks. A growing wall's centre lies outside, so the
				// radius grows by radius·(1 − cos a). Both give ShapeOfLower.Radius at a = 0.
				if (lowerRadius > radiusOfUpper) {
					ring.Radius = cosLength - (radius - lowerRadius);
				} else {
					ring.Radius = radius - cosLength + lowerRadius;
				}
				mesh.AddVertex(ring.Divide(divideCount));
			}
			// Adds the flat ring at the upper radius and height depth, and counts it as one more
			// band so the loop below joins it to the arc's top ring.
			if (!Calc.IsNearValue(difference, depth) && difference > depth) {
				ValleLia.Math.Circle circle = shapeOfLower;
				ValleLia.Math.Point upperOffset = circle.Normal * depth;
				circle.Center.op_AdditionAssignment(upperOffset);
				circle.Radius = radiusOfUpper;
				mesh.AddVertex(circle.Divide(divideCount));
				ringCount++;
			}
			// With no bands, the mesh keeps only its vertices and has no faces.
			if (ringCount <= 0) {
				return mesh;
			}
		}
		// Face indices are shorts, so every vertex index must stay within the short range.
		int lastRing = ringCount - 1;
		short count = (short)divideCount;
		short startIndex = 0;
		for (int ringIndex = 0; ringIndex < ringCount; ringIndex++) {
			ValleLia.Math.Mesh.FaceEdgeFlags lowerFlag;
			ValleLia.Math.Mesh.FaceEdgeFlags upperFlag;
			// Default edge flags for a shrinking wall and BackPaint for a growing one. The
			// outermost edges are then overridden below when their cap is visible.
			if (radiusOfUpper < shapeOfLower.Radius) {
				lowerFlag = default(ValleLia.Math.Mesh.FaceEdgeFlags);
				upperFlag = default(ValleLia.Math.Mesh.FaceEdgeFlags);
			} else {
				lowerFlag = ValleLia.Math.Mesh.FaceEdgeFlags.BackPaint;
				upperFlag = ValleLia.Math.Mesh.FaceEdgeFlags.BackPaint;
			}
			// The bottom band's lower edge becomes BackPaint or FrontPaint, depending on which way
			// the normal points in Z.
			if (ringIndex == 0 && !hideShapeOfLower) {
				if (shapeOfLower.Normal.Z <= -0.001) {
					lowerFlag = ValleLia.Math.Mesh.FaceEdgeFlags.BackPaint;
				} else {
					lowerFlag = ValleLia.Math.Mesh.FaceEdgeFlags.FrontPaint;
				}
			}
			if (ringIndex == lastRing && !hideShapeOfUpper) {
				if (shapeOfLower.Normal.Z >= 0.001) {
					upperFlag = ValleLia.Math.Mesh.FaceEdgeFlags.BackPaint;
				} else {
					upperFlag = ValleLia.Math.Mesh.FaceEdgeFlags.FrontPaint;
				}
			}
			int nextIndex = startIndex + divideCount;
			mesh.AddLoopFace(startIndex, (short)nextIndex, count, lowerFlag, upperFlag);
			startIndex = (short)nextIndex;
		}
		return mesh;
	}

	/// <summary>
	/// Closed solid of the stored shape, with default divide settings passed through and no gap.
	/// </summary>
	public override ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting) {
		return CylinderSwell.CreateMesh(divideSetting, this.ShapeOfLower, this.RadiusOfUpper, this.Depth, this.HideShapeOfLower, this.HideShapeOfUpper, 0.0);
	}

	/// <summary>
	/// Builds a closed solid: the side rings first, then the lower and upper centre points, then
	/// cap fans. A non-zero gap grows the solid outward by gap on every side, for the gap hide
	/// mesh.
	/// </summary>
	public static ValleLia.Math.Mesh CreateMesh(DivideSetting divideSetting, ValleLia.Math.Circle shapeOfLower, double radiusOfUpper, double depth, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfLower, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool hideShapeOfUpper, double gap) {
		ValleLia.Math.Mesh mesh = new ValleLia.Math.Mesh();
		int ringCount;
		int divideCount;
		if (Calc.IsNearValue(shapeOfLower.Radius, radiusOfUpper)) {
			// Gap with equal radii: the lower circle moves back by gap, the radius grows by gap
			// and the length grows by 2·gap. Example: radius 10, depth 5, gap 1 gives radius 11
			// spanning −1 to 6 along the normal.
			if (gap != 0.0) {
				ValleLia.Math.Point gapOffset = shapeOfLower.Normal * gap;
				shapeOfLower.Center.op_SubtractionAssignment(gapOffset);
				shapeOfLower.Radius = shapeOfLower.Radius + gap;
				depth = gap * 2 + depth;
			}
			PointArray pointArray = shapeOfLower.Divide(divideSetting);
			for (int i = 0; i < pointArray.Count; i++) {
				PointF pt = (PointF)pointArray[i];
				mesh.AddVertex(pt);
			}
			ValleLia.Math.Point offset = shapeOfLower.Normal * depth;
			for (int i = 0; i < pointArray.Count; i++) {
				PointF pt = (PointF)(pointArray[i] + offset);
				mesh.AddVertex(pt);
			}
			PointF lowerCenterPoint = (PointF)shapeOfLower.Center;
			mesh.AddVertex(lowerCenterPoint);
			PointF upperCenterPoint = (PointF)(shapeOfLower.Center + offset);
			mesh.AddVertex(upperCenterPoint);
			ringCount = 1;
			divideCount = pointArray.Count;
		} else {
			// difference is taken before the gap is added. Both radii grow by the same gap, so the
			// profile's sideways shift stays the same.
			double difference = Math.Abs(radiusOfUpper - shapeOfLower.Radius);
			if (gap != 0.0) {
				shapeOfLower.Radius = shapeOfLower.Radius + gap;
				radiusOfUpper = radiusOfUpper + gap;
			}
			double length = difference;
			if (!Calc.IsNearValue(difference, depth) && difference > depth) {
				length = depth;
			}
			double angle = 3.141592653589793 - Math.Atan2(depth, length) * 2;
			double radius = depth / Math.Sin(angle);
			ringCount = Calc.GetDivideCount(divideSetting, Angle.ToDegree(angle), radius);
			divideCount = Calc.GetDivideCount(divideSetting, 360.0, Math.Max(shapeOfLower.Radius, radiusOfUpper));
			// Ring centres come from lowerCenter rather than ShapeOfLower.Center, so the gap shift
			// below moves the whole arc.
			ValleLia.Math.Point lowerCenter = shapeOfLower.Center;
			ValleLia.Math.Point upperCenter = shapeOfLower.Center + shapeOfLower.Normal * depth;
			// A growing wall shifts the arc down by gap, and a shrinking wall shifts it up. An
			// extra straight ring then extends the solid gap past the far end.
			if (gap != 0.0) {
				ValleLia.Math.Point gapOffset;
				if (radiusOfUpper > shapeOfLower.Radius) {
					gapOffset = -shapeOfLower.Normal * gap;
				} else {
					gapOffset = shapeOfLower.Normal * gap;
				}
				lowerCenter.op_AdditionAssignment(gapOffset);
				upperCenter.op_AdditionAssignment(gapOffset);
				// Shrinking case: adds a ring at the gapped lower radius, 2·gap below the shifted
				// lower centre. Example: radii 10 and 8, depth 4, gap 1: the arc runs from height
				// 1 to 5, and this ring sits at −1 with radius 11.
				if (radiusOfUpper < shapeOfLower.Radius) {
					ValleLia.Math.Circle circle = shapeOfLower;
					circle.Center = lowerCenter - shapeOfLower.Normal * (gap * 2);
					mesh.AddVertex(circle.Divide(divideCount));
					ringCount++;
				}
			}
			double step = angle / ringCount;
			for (int j = 0; j <= ringCount; j++) {
				double currentAngle = j * step;
				ValleLia.Math.Circle ring = shapeOfLower;
				ring.Center = lowerCenter;
				ValleLia.Math.Point ringOffset = ring.Normal * (Math.Sin(currentAngle) * radius);
				ring.Center.op_AdditionAssignment(ringOffset);
				double cosLength = Math.Cos(currentAngle) * radius;
				double lowerRadius = shapeOfLower.Radius;
				if (lowerRadius > radiusOfUpper) {
					ring.Radius = cosLength - (radius - lowerRadius);
				} else {
					ring.Radius = radius - cosLength + lowerRadius;
				}
				mesh.AddVertex(ring.Divide(divideCount));
			}
			if (!Calc.IsNearValue(difference, depth) && difference > depth) {
				ValleLia.Math.Circle circle = shapeOfLower;
				circle.Center = upperCenter;
				circle.Radius = radiusOfUpper;
				mesh.AddVertex(circle.Divide(divideCount));
				ringCount++;
			}
			// Growing case: mirrors the extension at the top, adding a ring at the upper radius
			// 2·gap beyond the shifted upper centre.
			if (gap != 0.0 && radiusOfUpper > shapeOfLower.Radius) {
				ValleLia.Math.Circle circle = shapeOfLower;
				circle.Center = upperCenter + shapeOfLower.Normal * (gap * 2);
				circle.Radius = radiusOfUpper;
				mesh.AddVertex(circle.Divide(divideCount));
				ringCount++;
			}
			// The two centre vertices are appended last. The cap code below locates them, and the
			// last ring, by counting back from the end.
			PointF lowerCenterPoint = (PointF)lowerCenter;
			mesh.AddVertex(lowerCenterPoint);
			PointF upperCenterPoint = (PointF)upperCenter;
			mesh.AddVertex(upperCenterPoint);
		}
		// A visible cap uses FrontPaint and a hidden cap uses default flags. These flags apply to
		// the outer band edges and to each cap fan.
		ValleLia.Math.Mesh.FaceEdgeFlags lowerFlag = hideShapeOfLower ? default(ValleLia.Math.Mesh.FaceEdgeFlags) : ValleLia.Math.Mesh.FaceEdgeFlags.FrontPaint;
		ValleLia.Math.Mesh.FaceEdgeFlags upperFlag = hideShapeOfUpper ? default(ValleLia.Math.Mesh.FaceEdgeFlags) : ValleLia.Math.Mesh.FaceEdgeFlags.FrontPaint;
		short count = (short)divideCount;
		int lastRing = ringCount - 1;
		for (int ringIndex = 0; ringIndex < ringCount; ringIndex++) {
			short startIndex = (short)(ringIndex * divideCount);
			ValleLia.Math.Mesh.FaceEdgeFlags upperEdge = ringIndex == lastRing ? upperFlag : default(ValleLia.Math.Mesh.FaceEdgeFlags);
			ValleLia.Math.Mesh.FaceEdgeFlags lowerEdge = ringIndex == 0 ? lowerFlag : default(ValleLia.Math.Mesh.FaceEdgeFlags);
			mesh.AddLoopFace(startIndex, (short)(startIndex + divideCount), count, lowerEdge, upperEdge);
		}
		// Count − 2 is the lower centre and Count − 1 the upper centre. The lower cap fans over
		// ring 0.
		short centerIndex = (short)(mesh.Vertexs.Count - 2);
		mesh.AddCircleFace(centerIndex, (short)0, count, true, lowerFlag);
		// The upper cap fans over the ring just before the two centres. Example: two rings of 24
		// give 50 vertices, so it starts at 50 − 2 − 24 = 24. The two caps pass opposite boolean
		// arguments because they face opposite ways.
		short upperStartIndex = (short)(mesh.Vertexs.Count + (-2 - divideCount));
		mesh.AddCircleFace((short)(centerIndex + 1), upperStartIndex, count, false, upperFlag);
		return mesh;
	}

	/// <summary>
	/// Creates an empty instance and fills it through Copy, so base fields and fields of this class
	/// follow the same path.
	/// </summary>
	public override Primitive Clone() {
		CylinderSwell result = new CylinderSwell();
		result.Copy(this);
		return result;
	}

	/// <summary>
	/// Base fields are always copied. The fields of this class are copied only when the source is
	/// also a CylinderSwell; any other source leaves them as they were.
	/// </summary>
	public override void Copy(Primitive sourcePrimitive) {
		base.Copy(sourcePrimitive);
		CylinderSwell cylinderSwell = sourcePrimitive as CylinderSwell;
		if (cylinderSwell != null) {
			this.PenColor = cylinderSwell.PenColor;
			this.PenWidth = cylinderSwell.PenWidth;
			this.PenPattern = cylinderSwell.PenPattern;
			this.HatchStyle = cylinderSwell.HatchStyle;
			this.HatchPitch = cylinderSwell.HatchPitch;
			this.HatchWidth = cylinderSwell.HatchWidth;
			this.CGColor = cylinderSwell.CGColor;
			this.HideShapeOfLower = cylinderSwell.HideShapeOfLower;
			this.HideShapeOfUpper = cylinderSwell.HideShapeOfUpper;
			this.ShapeOfLower = cylinderSwell.ShapeOfLower;
			this.RadiusOfUpper = cylinderSwell.RadiusOfUpper;
			this.Depth = cylinderSwell.Depth;
		}
	}

	/// <summary>
	/// Every key is the given prefix plus a field name. Geometry and the Vector are read into
	/// ShapeOfLower's parts in place.
	/// </summary>
	public override void Read(DictionaryReader reader, string key) {
		base.Read(reader, key);
		byte b = 0;
		reader.ReadInt16(key + "PenColor", ref this.PenColor);
		reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
		reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
		reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
		reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
		reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
		// When CGColor is missing, it is derived from the PenColor palette entry as ARGB, or set
		// to 0 when the index is invalid.
		if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor)) {
			int index = (int)this.PenColor;
			if (Application.Colors.IsEnableIndex(index)) {
				index = (int)this.PenColor;
				this.CGColor = (uint)Application.Colors[index].Color.ToArgb();
			} else {
				this.CGColor = 0U;
			}
		}
		// Read into a temporary and decoded at the end: bit 0 sets HideShapeOfLower and bit 1 sets
		// HideShapeOfUpper. Example: 3 hides both caps.
		reader.ReadByte(key + "HideShapeBits", ref b);
		reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
		reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
		reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
		reader.ReadDouble(key + "Radius", ref this.ShapeOfLower.Radius);
		reader.ReadDouble(key + "RadiusOfUpper", ref this.RadiusOfUpper);
		reader.ReadDouble(key + "Depth", ref this.Depth);
		bool isHidden = (b & 1) != 0;
		this.HideShapeOfLower = isHidden;
		isHidden = ((b & 2) >> 1) != 0;
		this.HideShapeOfUpper = isHidden;
	}

	/// <summary>
	/// Writes the same keys Read expects, with the two hide flags packed into one byte.
	/// </summary>
	public override void Write(DictionaryWriter writer, string key) {
		base.Write(writer, key);
		byte b = 0;
		if (this.HideShapeOfLower) {
			b = 1;
		}
		if (this.HideShapeOfUpper) {
			b |= 2;
		}
		writer.WriteInt16(key + "PenColor", this.PenColor);
		writer.WriteInt16(key + "PenWidth", this.PenWidth);
		writer.WriteInt16(key + "PenPattern", this.PenPattern);
		writer.WriteInt16(key + "HatchStyle", this.HatchStyle);
		writer.WriteSingle(key + "HatchPitch", this.HatchPitch);
		writer.WriteInt16(key + "HatchWidth", this.HatchWidth);
		writer.WriteUInt32(key + "CGColor", this.CGColor);
		writer.WriteByte(key + "HideShapeBits", b);
		writer.WriteVector(key + "Normal", this.ShapeOfLower.Normal);
		writer.WriteVector(key + "Vector", this.ShapeOfLower.Vector);
		writer.WritePoint(key + "Center", this.ShapeOfLower.Center);
		writer.WriteDouble(key + "Radius", this.ShapeOfLower.Radius);
		double radiusOfUpper = this.RadiusOfUpper;
		writer.WriteDouble(key + "RadiusOfUpper", radiusOfUpper);
		double depth = this.Depth;
		writer.WriteDouble(key + "Depth", depth);
	}

	/// <summary>
	/// Builds the 2D display items: outline lines for visible and hidden parts, an optional hatch
	/// item, and an optional fill item. Geometry is first moved into surface space. The side-face
	/// mesh is built at most once and shared across all three steps.
	/// </summary>
	public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
		GdiItem hideGdiItem;
		GdiItem showGdiItem;
		ValleLia.Math.Mesh mesh = null;
		ValleLia.Math.Circle circle = this.ShapeOfLower;
		double radiusOfUpper = this.RadiusOfUpper;
		double depth = this.Depth;
		// The circle takes the surface matrix and then the scale. The upper radius and depth take
		// the scale alone, since they are lengths along the already transformed normal.
		if (drawingSurface != null) {
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			circle.op_MultiplicationAssignment(transformMatrix);
			circle.op_MultiplicationAssignment(drawingSurface.TransformScale);
			radiusOfUpper = drawingSurface.TransformScale * radiusOfUpper;
			depth = drawingSurface.TransformScale * depth;
		}
		mesh = null;
		showGdiItem = null;
		hideGdiItem = null;
		// The visible outline is built unless the show part is switched off. When hidden-line
		// processing has already run, it is built only if this primitive is exempt from it or its
		// show part is marked hidden.
		if (!this.NoneShowPart && (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart)) {
			showGdiItem = new GdiItem();
			showGdiItem.Hide = this.HideShowPart;
			showGdiItem.PenColor = this.PenColor;
			showGdiItem.PenWidth = this.PenWidth;
			showGdiItem.PenPattern = this.PenPattern;
		}
		if (!this.NoneHidePart) {
			hideGdiItem = new GdiItem();
			hideGdiItem.Hide = true;
			hideGdiItem.PenColor = this.PenColor;
			hideGdiItem.PenWidth = this.PenWidth;
			hideGdiItem.PenPattern = this.PenPattern;
		}
		if (showGdiItem != null || hideGdiItem != null) {
			// simple is true, so edge-on caps become straight diameters. mesh may come back filled
			// and is then reused below.
			this.AddDrawItemTo(showGdiItem, hideGdiItem, circle, radiusOfUpper, depth, true, ref mesh);
			if (showGdiItem != null) {
				drawEntity.AddGdiItem(showGdiItem);
			}
			if (hideGdiItem != null) {
				drawEntity.AddGdiItem(hideGdiItem);
			}
		}
		// Hatching uses the same visibility rule as the outline and is skipped when the hatch
		// style cannot be resolved.
		if (!this.NoneShowPart && this.HatchStyle != 0) {
			if (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart) {
				float hatchPitch = this.HatchPitch;
				short hatchStyle = this.HatchStyle;
				HatchStyle hatch = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
				if (hatch != null) {
					GdiItem hatchGdiItem = new GdiItem();
					hatchGdiItem.Hide = this.HideShowPart;
					hatchGdiItem.PenColor = this.PenColor;
					hatchGdiItem.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatch, this.HatchWidth);
					hatchGdiItem.PenPattern = 1;
					// Caps are hatched only when facing the viewer by the ±0.001 Normal.Z
					// thresholds. The side-wall hatch is always added.
					if (!this.HideShapeOfLower && circle.Normal.Z <= -0.001) {
						hatchGdiItem.AddHatch(circle, hatch);
					}
					if (!this.HideShapeOfUpper && circle.Normal.Z >= 0.001) {
						ValleLia.Math.Circle upperCircle = circle;
						upperCircle.Radius = radiusOfUpper;
						ValleLia.Math.Point upperOffset = circle.Normal * depth;
						upperCircle.Center.op_AdditionAssignment(upperOffset);
						hatchGdiItem.AddHatch(upperCircle, hatch);
					}
					if (mesh == null) {
						mesh = CylinderSwell.CreateMeshSideFace(circle, radiusOfUpper, depth, this.HideShapeOfLower, this.HideShapeOfUpper);
					}
					hatchGdiItem.AddHatch(mesh, hatch);
					drawEntity.AddGdiItem(hatchGdiItem);
				}
			}
		}
		// Fill is skipped when painting is off for the primitive or for the entity. Otherwise the
		// facing caps and the side mesh are filled.
		if (!this.ShowPaint || drawEntity.NonePaint) {
			return;
		}
		FillItem fillItem = new FillItem();
		fillItem.PenColor = this.PenColor;
		fillItem.Alpha = this.AlphaPaint;
		fillItem.Always = this.AlwaysPaint;
		if (!this.HideShapeOfLower && circle.Normal.Z <= -0.001) {
			fillItem.AddCircle(circle);
		}
		if (!this.HideShapeOfUpper && circle.Normal.Z >= 0.001) {
			ValleLia.Math.Circle upperCircle = circle;
			upperCircle.Radius = radiusOfUpper;
			ValleLia.Math.Point upperOffset = circle.Normal * depth;
			upperCircle.Center.op_AdditionAssignment(upperOffset);
			fillItem.AddCircle(upperCircle);
		}
		if (mesh == null) {
			mesh = CylinderSwell.CreateMeshSideFace(circle, radiusOfUpper, depth, this.HideShapeOfLower, this.HideShapeOfUpper);
		}
		fillItem.AddMesh(mesh);
		drawEntity.AddFillItem(fillItem);
	}

	/// <summary>
	/// Feeds hidden-line removal. Outline lines go to HiddenLines, and a closed mesh goes to the
	/// hide and cross-line mesh lists, plus a grown copy when the entity has a positive Gap. The
	/// geometry is first moved into surface space, as in AddDrawItemsToDrawEntity.
	/// </summary>
	public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
		HiddenEntityItem hiddenEntityItem;
		HiddenLine hiddenLine;
		ValleLia.Math.Mesh mesh;
		ValleLia.Math.Mesh sideFaceMesh = null;
		ValleLia.Math.Circle circle = this.ShapeOfLower;
		double radiusOfUpper = this.RadiusOfUpper;
		double depth = this.Depth;
		if (drawingSurface != null) {
			Matrix transformMatrix = drawingSurface.TransformMatrix;
			circle.op_MultiplicationAssignment(transformMatrix);
			circle.op_MultiplicationAssignment(drawingSurface.TransformScale);
			double transformScale = drawingSurface.TransformScale;
			radiusOfUpper = transformScale * radiusOfUpper;
			depth = transformScale * depth;
		}
		hiddenEntityItem = new HiddenEntityItem();
		hiddenEntityItem.HiddenLineInEntity = !this.HL_NotHiddenInEntity;
		hiddenEntityItem.Insulation = this.InsulationMesh;
		hiddenEntityItem.CrossLinePenColor = this.PenColor;
		hiddenEntityItem.CrossLinePenWidth = this.PenWidth;
		hiddenEntityItem.CrossLinePenPattern = this.PenPattern;
		// Lines are contributed only when the show part is visible, not hidden, not exempt from
		// hidden-line removal, and not already processed.
		if (!this.NoneShowPart && !this.HideShowPart && !this.HL_NoneHiddenLine && !hiddenEntity.FinishedHiddenLine) {
			hiddenLine = new HiddenLine();
			hiddenLine.PenColor = this.PenColor;
			hiddenLine.PenWidth = this.PenWidth;
			hiddenLine.PenPattern = this.PenPattern;
			sideFaceMesh = null;
			// simple is false here, so edge-on caps become half arcs. HiddenLineInItem is set only
			// when the mesh route was used and the upper circle is clearly larger than the lower
			// one.
			if (this.AddDrawItemTo(hiddenLine, null, circle, radiusOfUpper, depth, false, ref sideFaceMesh) && !Calc.IsNearValue(radiusOfUpper, circle.Radius) && radiusOfUpper > circle.Radius) {
				hiddenEntityItem.HiddenLineInItem = true;
			}
			hiddenEntityItem.HiddenLines.Add(hiddenLine);
			short hatchStyle = this.HatchStyle;
			if (hatchStyle != 0) {
				float hatchPitch = this.HatchPitch;
				HatchStyle hatch = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
				if (hatch != null) {
					hiddenLine = new HiddenLine();
					hiddenLine.PenColor = this.PenColor;
					hiddenLine.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatch, this.HatchWidth);
					hiddenLine.PenPattern = 1;
					if (!this.HideShapeOfLower && circle.Normal.Z <= -0.001) {
						hiddenLine.AddHatch(circle, hatch);
					}
					if (!this.HideShapeOfUpper && circle.Normal.Z >= 0.001) {
						ValleLia.Math.Circle upperCircle = circle;
						upperCircle.Radius = radiusOfUpper;
						ValleLia.Math.Point upperOffset = circle.Normal * depth;
						upperCircle.Center.op_AdditionAssignment(upperOffset);
						hiddenLine.AddHatch(upperCircle, hatch);
					}
					if (sideFaceMesh == null) {
						sideFaceMesh = CylinderSwell.CreateMeshSideFace(circle, radiusOfUpper, depth, this.HideShapeOfLower, this.HideShapeOfUpper);
					}
					hiddenLine.AddHatch(sideFaceMesh, hatch);
					hiddenEntityItem.HiddenLines.Add(hiddenLine);
				}
			}
		}
		bool hideShapeOfUpper = this.HideShapeOfUpper;
		bool hideShapeOfLower = this.HideShapeOfLower;
		// The closed solid uses the default divide settings. Back faces are deleted and unused
		// vertices purged before the mesh is registered.
		mesh = CylinderSwell.CreateMesh(Calc.DefaultDivideSetting, circle, radiusOfUpper, depth, hideShapeOfLower, hideShapeOfUpper, 0.0);
		mesh.DeleteBackFace();
		mesh.PurgeVertex();
		if (!this.HL_NoneHideMesh) {
			hiddenEntityItem.HideMeshes.Add(mesh);
			// The gap mesh is the same solid grown by the entity's Gap on every side. It is built
			// only when that gap is positive.
			if (!this.HL_NoneGapHideMesh) {
				float gap = hiddenEntity.Gap;
				if (gap > 0f) {
					hideShapeOfUpper = this.HideShapeOfUpper;
					hideShapeOfLower = this.HideShapeOfLower;
					ValleLia.Math.Mesh gapMesh = CylinderSwell.CreateMesh(Calc.DefaultDivideSetting, circle, radiusOfUpper, depth, hideShapeOfLower, hideShapeOfUpper, (double)gap);
					gapMesh.DeleteBackFace();
					gapMesh.PurgeVertex();
					hiddenEntityItem.GapHideMeshes.Add(gapMesh);
				}
			}
		}
		// The single mesh instance is shared by the hide, cross-line and in-entity lists,
		// according to each HL_ flag.
		if (!this.HL_NoneCrossLineMesh) {
			hiddenEntityItem.CrossLineMeshes.Add(mesh);
		}
		if (!this.HL_NoneHideMeshInEntity) {
			hiddenEntityItem.HideMeshesInEntity.Add(mesh);
		}
		if (!this.HL_NoneCrossLineMeshInEntity) {
			hiddenEntityItem.CrossLineMeshesInEntity.Add(mesh);
		}
		hiddenEntity.Add(hiddenEntityItem);
	}

	/// <summary>
	/// Builds the shaded surface in object space, using ShadingSettings divide counts and CGColor.
	/// The side rings are added first, each vertex with an outward normal. Triangle loops join
	/// consecutive rings, then each visible cap is appended as a triangle fan with its own centre
	/// and ring vertices.
	/// </summary>
	public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
		if (this.NoneShowPart || this.HideShowPart) {
			return;
		}
		ShadingItem shadingItem = new ShadingItem();
		shadingItem.Color = this.CGColor;
		shadingItem.AlphaType = this.ShadingAlphaType;
		int ringCount;
		int divideCount;
		if (Calc.IsNearValue(this.ShapeOfLower.Radius, this.RadiusOfUpper)) {
			ValleLia.Math.Circle shapeOfLower = this.ShapeOfLower;
			PointArray points = shapeOfLower.Divide(Application.ShadingSettings.DivideSetting);
			PointArray normals = new PointArray();
			for (int i = 0; i < points.Count; i++) {
				// Equal radii: each normal is the unit radial direction from the centre. The upper
				// ring reuses the same normals after being moved by Normal * Depth.
				ValleLia.Math.Point direction = points[i] - shapeOfLower.Center;
				ValleLia.Math.Point normal = direction.UnitVector();
				normals.Add(normal);
			}
			shadingItem.AddVertex(points, normals);
			ValleLia.Math.Point offset = shapeOfLower.Normal * this.Depth;
			points.Move(offset);
			shadingItem.AddVertex(points, normals);
			ringCount = 1;
			divideCount = points.Count;
		} else {
			double difference = Math.Abs(this.RadiusOfUpper - this.ShapeOfLower.Radius);
			double length = difference;
			if (!Calc.IsNearValue(difference, this.Depth) && difference > this.Depth) {
				length = this.Depth;
			}
			double angle = 3.141592653589793 - Math.Atan2(this.Depth, length) * 2;
			double radius = this.Depth / Math.Sin(angle);
			ringCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, Angle.ToDegree(angle), radius);
			divideCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360.0, Math.Max(this.ShapeOfLower.Radius, this.RadiusOfUpper));
			double step = angle / ringCount;
			// centerCircle is the ring of profile-arc centres, lying radius inside a shrinking
			// wall or radius outside a growing one. Each vertex's normal is measured against the
			// matching centre point at the same index.
			ValleLia.Math.Circle centerCircle = this.ShapeOfLower;
			if (this.RadiusOfUpper < this.ShapeOfLower.Radius) {
				centerCircle.Radius = centerCircle.Radius - radius;
			} else {
				centerCircle.Radius = centerCircle.Radius + radius;
			}
			PointArray centers = centerCircle.Divide(divideCount);
			for (int j = 0; j <= ringCount; j++) {
				double currentAngle = j * step;
				ValleLia.Math.Circle ring = this.ShapeOfLower;
				ValleLia.Math.Point ringOffset = ring.Normal * (Math.Sin(currentAngle) * radius);
				ring.Center.op_AdditionAssignment(ringOffset);
				double cosLength = Math.Cos(currentAngle) * radius;
				double lowerRadius = this.ShapeOfLower.Radius;
				if (lowerRadius > this.RadiusOfUpper) {
					ring.Radius = cosLength - (radius - lowerRadius);
				} else {
					ring.Radius = radius - cosLength + lowerRadius;
				}
				PointArray ringPoints = ring.Divide(divideCount);
				for (int k = 0; k < divideCount; k++) {
					ValleLia.Math.Point normal;
					// A shrinking wall bulges outward, so its normal runs from the arc centre to
					// the point. A growing wall is hollow, so its normal runs from the point back
					// toward the outside centre.
					if (this.RadiusOfUpper < this.ShapeOfLower.Radius) {
						normal = (ringPoints[k] - centers[k]).UnitVector();
					} else {
						normal = (centers[k] - ringPoints[k]).UnitVector();
					}
					shadingItem.AddVertex(ringPoints[k], normal);
				}
			}
			// The flat ring faces along Normal for a shrinking wall and against it for a growing
			// wall, and counts as one more band.
			if (!Calc.IsNearValue(difference, this.Depth) && difference > this.Depth) {
				ValleLia.Math.Circle upperCircle = this.ShapeOfLower;
				ValleLia.Math.Point upperOffset = this.ShapeOfLower.Normal * this.Depth;
				upperCircle.Center.op_AdditionAssignment(upperOffset);
				upperCircle.Radius = this.RadiusOfUpper;
				PointArray upperPoints = upperCircle.Divide(divideCount);
				if (this.RadiusOfUpper < this.ShapeOfLower.Radius) {
					shadingItem.AddVertex(upperPoints, this.ShapeOfLower.Normal);
				} else {
					ValleLia.Math.Point reverseNormal = this.ShapeOfLower.Normal * -1;
					shadingItem.AddVertex(upperPoints, reverseNormal);
				}
				ringCount++;
			}
		}
		// One triangle loop per band, each joining ring index to ring index + divideCount.
		int vertexTotal = divideCount * ringCount;
		short count = (short)divideCount;
		for (int index = 0; index < vertexTotal; index += divideCount) {
			shadingItem.AddTriangleLoop((short)index, (short)(index + divideCount), count);
		}
		// Cap vertices begin after all ring vertices. Each cap stores its centre first and then
		// divideCount rim points.
		int vertexIndex = shadingItem.VertexCount;
		if (!this.HideShapeOfLower) {
			ValleLia.Math.Point lowerNormal = this.ShapeOfLower.Normal * -1;
			shadingItem.AddVertex(this.ShapeOfLower.Center, lowerNormal);
			shadingItem.AddVertex(this.ShapeOfLower.Divide(divideCount), lowerNormal);
			short centerIndex = (short)vertexIndex;
			for (int i = vertexIndex + 1; i < vertexIndex + divideCount; i++) {
				// Lower-cap triangles list rim points in the order (i + 1, i), opposite to the
				// upper cap, so the two fans wind oppositely to match their opposite normals.
				shadingItem.AddTriangle((short)(i + 1), (short)i, centerIndex, centerIndex);
			}
			int firstIndex = vertexIndex + 1;
			// Closes the fan between the first and last rim points. The edge line loop is added
			// only when the settings request edges for this material.
			shadingItem.AddTriangle((short)firstIndex, (short)(vertexIndex + divideCount), centerIndex, centerIndex);
			if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
				shadingItem.AddLineLoop((short)firstIndex, (short)divideCount);
			}
			// Moves past the lower cap's centre and rim, so the upper cap's indices follow on.
			vertexIndex = vertexIndex + divideCount + 1;
		}
		if (!this.HideShapeOfUpper) {
			ValleLia.Math.Circle shapeOfUpper = this.ShapeOfUpper;
			shadingItem.AddVertex(shapeOfUpper.Center, shapeOfUpper.Normal);
			shadingItem.AddVertex(shapeOfUpper.Divide(divideCount), shapeOfUpper.Normal);
			short centerIndex = (short)vertexIndex;
			for (int i = vertexIndex + 1; i < vertexIndex + divideCount; i++) {
				shadingItem.AddTriangle((short)i, (short)(i + 1), centerIndex, centerIndex);
			}
			int firstIndex = vertexIndex + 1;
			shadingItem.AddTriangle((short)(vertexIndex + divideCount), (short)firstIndex, centerIndex, centerIndex);
			if (createSettings.get_CreateEdgeLine(shadingEntity.MaterialType)) {
				shadingItem.AddLineLoop((short)firstIndex, (short)divideCount);
			}
		}
		shadingEntity.Add(shadingItem);
	}

	/// <summary>
	/// Converts the solid into 2D primitives within the settings range. Lines, hatches and fills
	/// are built with PrimitiveCreator and then exploded in turn. Nothing is produced when the
	/// bounding box lies wholly outside the range.
	/// </summary>
	public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
		ValleLia.Math.Mesh mesh = null;
		PrimitiveList primitiveList = new PrimitiveList();
		if (explode2DSettings.Range.Contains3D(this.GetBoundingBox()) != ValleLia.Math.Rectangle.ContainsRes.Outside) {
			mesh = null;
			// Lines and hatches are skipped for paint-only output, and, once hidden-line
			// processing has run, unless this primitive is exempt from it.
			if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly && (!explode2DSettings.FinishedHiddenLine || this.HL_NoneHiddenLine)) {
				PrimitiveCreator primitiveCreator = new PrimitiveCreator();
				primitiveCreator.PenColor = this.PenColor;
				primitiveCreator.PenWidth = this.PenWidth;
				primitiveCreator.PenPattern = this.PenPattern;
				// Works in object space with simple set to true. mesh may be filled here and
				// reused for the hatch and paint steps.
				this.AddDrawItemTo(primitiveCreator, null, this.ShapeOfLower, this.RadiusOfUpper, this.Depth, true, ref mesh);
				using (List<Primitive>.Enumerator enumerator = primitiveCreator.List.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						Primitive current = enumerator.Current;
						current.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
						primitiveList.AddRange(current.Explode2D(explode2DSettings, null));
					}
				}
				short hatchStyle = this.HatchStyle;
				if (hatchStyle != 0) {
					float hatchPitch = this.HatchPitch;
					HatchStyle hatch = Application.HatchStyles.GetHatchStyle(hatchStyle, hatchPitch);
					if (hatch != null) {
						PrimitiveCreator hatchCreator = new PrimitiveCreator();
						hatchCreator.PenColor = this.PenColor;
						hatchCreator.PenWidth = (short)Primitive.GetDrawingHatchPenWidth(hatch, this.HatchWidth);
						hatchCreator.PenPattern = 1;
						if (!this.HideShapeOfLower && this.ShapeOfLower.Normal.Z <= -0.001) {
							hatchCreator.AddHatch(this.ShapeOfLower, hatch);
						}
						if (!this.HideShapeOfUpper && this.ShapeOfLower.Normal.Z >= 0.001) {
							ValleLia.Math.Circle circle = this.ShapeOfLower;
							circle.Radius = this.RadiusOfUpper;
							ValleLia.Math.Point upperOffset = this.ShapeOfLower.Normal * this.Depth;
							circle.Center.op_AdditionAssignment(upperOffset);
							hatchCreator.AddHatch(circle, hatch);
						}
						if (mesh == null) {
							mesh = CylinderSwell.CreateMeshSideFace(this.ShapeOfLower, this.RadiusOfUpper, this.Depth, this.HideShapeOfLower, this.HideShapeOfUpper);
						}
						hatchCreator.AddHatch(mesh, hatch);
						using (List<Primitive>.Enumerator enumerator = hatchCreator.List.GetEnumerator()) {
							while (enumerator.MoveNext()) {
								Primitive current = enumerator.Current;
								current.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
								primitiveList.AddRange(current.Explode2D(explode2DSettings, null));
							}
						}
					}
				}
			}
			// Paint is emitted when ShowPaint is set. It also needs paint to be enabled in the
			// settings or AlwaysPaint to be set, and is skipped when the output is paint-only and
			// AlwaysPaint is set.
			if (this.ShowPaint && (!explode2DSettings.NonePaint || this.AlwaysPaint) && (!explode2DSettings.PaintOnly || !this.AlwaysPaint)) {
				PrimitiveCreator paintCreator = new PrimitiveCreator();
				paintCreator.PenColor = this.PenColor;
				paintCreator.AlphaPaint = this.AlphaPaint;
				paintCreator.AlwaysPaint = this.AlwaysPaint;
				if (!this.HideShapeOfLower && this.ShapeOfLower.Normal.Z <= -0.001) {
					paintCreator.AddPaint(this.ShapeOfLower);
				}
				if (!this.HideShapeOfUpper && this.ShapeOfLower.Normal.Z >= 0.001) {
					ValleLia.Math.Circle shapeOfUpper = this.ShapeOfUpper;
					paintCreator.AddPaint(shapeOfUpper);
				}
				if (mesh == null) {
					mesh = CylinderSwell.CreateMeshSideFace(this.ShapeOfLower, this.RadiusOfUpper, this.Depth, this.HideShapeOfLower, this.HideShapeOfUpper);
				}
				if (mesh != null) {
					paintCreator.AddPaint(mesh);
				}
				using (List<Primitive>.Enumerator enumerator = paintCreator.List.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						Primitive current = enumerator.Current;
						primitiveList.AddRange(current.Explode2D(explode2DSettings, null));
					}
				}
			}
		}
		return primitiveList;
	}

	/// <summary>
	/// Snap points for each circle: the centre, four Edge points and four circumference points at
	/// 45°, 135°, 225° and 315°. Then the midpoint of the axis, with both circles also added as
	/// snap lines.
	/// </summary>
	public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
		searchPoints.AddPrimitivePoint(this.ShapeOfLower.Center, drawingSurface);
		for (int edgeIndex = 0; edgeIndex < 4; edgeIndex++) {
			ValleLia.Math.Point edge = this.ShapeOfLower.get_Edge(edgeIndex);
			searchPoints.AddPrimitivePoint(edge, drawingSurface);
		}
		for (int i = 0; i < 4; i++) {
			ValleLia.Math.Point pointInCircumference = this.ShapeOfLower.GetPointInCircumference((double)(i * 90 + 45));
			searchPoints.AddPrimitivePoint(pointInCircumference, drawingSurface);
		}
		searchPoints.AddPrimitivePoint(this.ShapeOfUpper.Center, drawingSurface);
		for (int edgeIndex = 0; edgeIndex < 4; edgeIndex++) {
			ValleLia.Math.Circle shapeOfUpper = this.ShapeOfUpper;
			ValleLia.Math.Point edge = shapeOfUpper.get_Edge(edgeIndex);
			searchPoints.AddPrimitivePoint(edge, drawingSurface);
		}
		for (int j = 0; j < 4; j++) {
			ValleLia.Math.Circle shapeOfUpper = this.ShapeOfUpper;
			ValleLia.Math.Point pointInCircumference = shapeOfUpper.GetPointInCircumference((double)(j * 90 + 45));
			searchPoints.AddPrimitivePoint(pointInCircumference, drawingSurface);
		}
		ValleLia.Math.Circle upperCircle = this.ShapeOfUpper;
		ValleLia.Math.Point point = (this.ShapeOfLower.Center + upperCircle.Center) * 0.5;
		searchPoints.AddPrimitivePoint(point, drawingSurface);
		searchPoints.AddPrimitiveLine(this.ShapeOfLower, drawingSurface);
		ValleLia.Math.Circle upperLine = this.ShapeOfUpper;
		searchPoints.AddPrimitiveLine(upperLine, drawingSurface);
	}

	/// <summary>
	/// Moving, rotating and mirroring change only ShapeOfLower, because the upper circle is derived
	/// from it.
	/// </summary>
	public override void Move(ValleLia.Math.Point vector) {
		this.ShapeOfLower.Move(vector);
	}

	public override void Rotate(Matrix mat) {
		this.ShapeOfLower.Rotate(mat);
	}

	/// <summary>
	/// Scale must also scale RadiusOfUpper and Depth, since they are stored as plain lengths.
	/// </summary>
	public override void Scale(double scale) {
		this.ShapeOfLower.Scale(scale);
		this.RadiusOfUpper *= scale;
		this.Depth *= scale;
	}

	public override void Reverse([MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool x, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool y, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool z) {
		this.ShapeOfLower.Reverse(x, y, z);
	}

	/// <summary>
	/// The box is square across, sized by the larger radius (e.g. radii 10 and 12 give 24 × 24),
	/// with Depth as its height. It takes its centre, Normal and Vector from the lower circle.
	/// </summary>
	public override Box GetBoundingBox() {
		double width;
		double lowerRadius = this.ShapeOfLower.Radius;
		double radiusOfUpper = this.RadiusOfUpper;
		if (lowerRadius > radiusOfUpper) {
			width = lowerRadius * 2;
		} else {
			width = radiusOfUpper * 2;
		}
		Box result = default(Box);
		result.Width = width;
		result.Height = width;
		result.Depth = this.Depth;
		result.Center = this.ShapeOfLower.Center;
		result.Normal = this.ShapeOfLower.Normal;
		result.Vector = this.ShapeOfLower.Vector;
		return result;
	}

	/// <summary>
	/// Exposes editable values under targetName-prefixed keys. ShapeOfLower.Vector is not among
	/// them, so neither this method nor SetParameter reads or writes it.
	/// </summary>
	public override void GetParameter(string targetName, SettingsProvider parameter) {
		parameter.SetValue<short>(targetName + "PenColor", this.PenColor);
		parameter.SetValue<short>(targetName + "PenWidth", this.PenWidth);
		parameter.SetValue<short>(targetName + "PenPattern", this.PenPattern);
		parameter.SetValue<short>(targetName + "HatchStyle", this.HatchStyle);
		parameter.SetValue<float>(targetName + "HatchPitch", this.HatchPitch);
		parameter.SetValue<short>(targetName + "HatchWidth", this.HatchWidth);
		parameter.SetValue<uint>(targetName + "CGColor", this.CGColor);
		parameter.SetValue<bool>(targetName + "HideShapeOfLower", this.HideShapeOfLower);
		parameter.SetValue<bool>(targetName + "HideShapeOfUpper", this.HideShapeOfUpper);
		parameter.SetValue<ValleLia.Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
		parameter.SetValue<ValleLia.Math.Point>(targetName + "Normal", this.ShapeOfLower.Normal);
		double radius = this.ShapeOfLower.Radius;
		parameter.SetValue<double>(targetName + "Radius", radius);
		double radiusOfUpper = this.RadiusOfUpper;
		parameter.SetValue<double>(targetName + "RadiusOfUpper", radiusOfUpper);
		double depth = this.Depth;
		parameter.SetValue<double>(targetName + "Depth", depth);
	}

	public override void SetParameter(string targetName, SettingsProvider parameter) {
		parameter.GetValue(targetName + "PenColor", ref this.PenColor);
		parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
		parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
		parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
		parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
		parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
		parameter.GetValue(targetName + "CGColor", ref this.CGColor);
		parameter.GetValue(targetName + "HideShapeOfLower", ref this.HideShapeOfLower);
		parameter.GetValue(targetName + "HideShapeOfUpper", ref this.HideShapeOfUpper);
		parameter.GetValue(targetName + "Center", ref this.ShapeOfLower.Center);
		parameter.GetValue(targetName + "Normal", ref this.ShapeOfLower.Normal);
		parameter.GetValue(targetName + "Radius", ref this.ShapeOfLower.Radius);
		parameter.GetValue(targetName + "RadiusOfUpper", ref this.RadiusOfUpper);
		parameter.GetValue(targetName + "Depth", ref this.Depth);
	}

	/// <summary>
	/// Only the lower centre is offered as a parametric point.
	/// </summary>
	public override void GetParametricPointParameter(string targetName, SettingsProvider parameter) {
		parameter.SetValue<ValleLia.Math.Point>(targetName + "Center", this.ShapeOfLower.Center);
	}

	/// <summary>
	/// Finds which of the circle's axes (Vector, YVector, Normal) lies nearest the requested axis.
	/// An XY match exposes both radii, a Z match exposes Depth, and any other result exposes
	/// nothing.
	/// </summary>
	public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter) {
		ValleLia.Math.Point[] array = new ValleLia.Math.Point[3];
		array[0] = this.ShapeOfLower.Vector;
		ValleLia.Math.Point yVector = this.ShapeOfLower.YVector;
		array[1] = yVector;
		array[2] = this.ShapeOfLower.Normal;
		Primitive.ParameterAxis nearAxis = base.GetNearAxis(axis, vectorBaseAxis, array);
		if (nearAxis != Primitive.ParameterAxis.XY) {
			if (nearAxis != Primitive.ParameterAxis.Z) {
				return;
			}
			double depth = this.Depth;
			parameter.SetValue<double>(targetName + "Depth", depth);
		} else {
			double radius = this.ShapeOfLower.Radius;
			parameter.SetValue<double>(targetName + "Radius", radius);
			double radiusOfUpper = this.RadiusOfUpper;
			parameter.SetValue<double>(targetName + "RadiusOfUpper", radiusOfUpper);
		}
	}

	/// <summary>
	/// The getters and setters below read and write the pen, hatch and colour fields directly.
	/// </summary>
	public override short GetPenColor() {
		return this.PenColor;
	}

	public override short GetPenWidth() {
		return this.PenWidth;
	}

	public override short GetPenPattern() {
		return this.PenPattern;
	}

	public override short GetHatchStyle() {
		return this.HatchStyle;
	}

	public override float GetHatchPitch() {
		return this.HatchPitch;
	}

	public override short GetHatchWidth() {
		return this.HatchWidth;
	}

	public override uint GetCGColor() {
		return this.CGColor;
	}

	public override void SetPenColor(short penColor) {
		this.PenColor = penColor;
	}

	public override void SetPenWidth(short penWidth) {
		this.PenWidth = penWidth;
	}

	public override void SetPenPattern(short penPattern) {
		this.PenPattern = penPattern;
	}

	public override void SetHatchStyle(short hatchStyle) {
		this.HatchStyle = hatchStyle;
	}

	public override void SetHatchPitch(float hatchPitch) {
		this.HatchPitch = hatchPitch;
	}

	public override void SetHatchWidth(short hatchWidth) {
		this.HatchWidth = hatchWidth;
	}

	public override void SetCGColor(uint cgColor) {
		this.CGColor = cgColor;
	}

	/// <summary>
	/// True when either radius or the depth falls below 0.1.
	/// </summary>
	[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool IsIfcSurfaceModelShape() {
		bool result;
		result = (this.ShapeOfLower.Radius < 0.1 || this.RadiusOfUpper < 0.1 || this.Depth < 0.1);
		return result;
	}

	public override ValleLia.Math.Point GetBasePoint() {
		return ShapeOfLower.Center;
	}

	/// <summary>
	/// Compares geometry only (lower circle, upper radius and depth) within epsilon; pen, hatch,
	/// colour and hide flags are ignored. Returns false for any other primitive type.
	/// </summary>
	[return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool IsNear(Primitive primitive, double epsilon) {
		CylinderSwell cylinderSwell = primitive as CylinderSwell;
		if (cylinderSwell == null) {
			return false;
		}
		if (!this.ShapeOfLower.IsNear(cylinderSwell.ShapeOfLower, epsilon)) {
			return false;
		}
		if (!Calc.IsNearValue(this.RadiusOfUpper, cylinderSwell.RadiusOfUpper, epsilon)) {
			return false;
		}
		return Calc.IsNearValue(this.Depth, cylinderSwell.Depth, epsilon);
	}
}
