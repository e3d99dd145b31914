/*
 * Models a leaning, possibly tapered cylinder. Only the lower circle is stored. The upper circle
 * is derived from it using RadiusOfUpper, the two offsets along the circle's own X and Y vectors,
 * and Depth along its normal. Optional straight sections at either end add two "pass" circles. The
 * derived circles are the common input for 2D line output (AddDrawItemTo chooses an analytic or a
 * mesh-based path), hidden-line meshes, shading triangles, Explode2D and snap points. Those
 * methods pass around one side-face mesh so it is built at most once per call. Read/Write and
 * Get/SetParameter persist the fields under key-prefixed names, with the four hide flags packed
 * into one byte for Read/Write.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Shading;


namespace ValleLia.Primitives {
	/// <summary>
	/// Every geometric quantity except ShapeOfLower is a length relative to ShapeOfLower's frame.
	/// This is why Move and Rotate only touch ShapeOfLower, while Scale must also multiply each
	/// length field.
	/// </summary>
	[Serializable()]
	public class CylinderLean : Primitive {
		/// <summary>
		/// Pen and hatch settings are copied into every GDI item, hidden line and primitive creator
		/// this class builds. A HatchStyle of 0 disables all hatching.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Colour given to the shading item. Read fills it from the palette entry of PenColor when
		/// the stored key is absent.
		/// </summary>
		public uint CGColor;
		/// <summary>
		/// When a hide flag is true, the matching circle or edge ring goes to the hide (back)
		/// output instead of the show output. The first four flags are stored as bits 0 to 3 of the
		/// HideShapeBits byte.
		/// </summary>
		public bool HideShapeOfLower;
		public bool HideShapeOfUpper;
		public bool HideEdgeLineOfPassLower;
		public bool HideEdgeLineOfPassUpper;
		public bool ShowEdgeLineOfOfPassAlways;

		/// <summary>
		/// The base circle; its Center, Normal, Vector and Radius fix the solid's placement. Its
		/// Normal is the axis along which Depth and both straight lengths are measured.
		/// </summary>
		public Math.Circle ShapeOfLower;
		public Double RadiusOfUpper;
		/// <summary>
		/// Shift of the upper centre along ShapeOfLower.Vector. OffsetOfYVector does the same along
		/// ShapeOfLower.YVector. Together they make the body lean.
		/// </summary>
		public Double OffsetOfXVector;
		public Double OffsetOfYVector;
		/// <summary>
		/// Distance along ShapeOfLower.Normal from the lower centre to the upper circle's plane.
		/// </summary>
		public Double Depth;
		/// <summary>
		/// Length of a straight, unleaning section that rises from the lower circle. Zero means
		/// none. StraightOfUpper is the same for the section ending at the upper circle.
		/// </summary>
		public Double StraightOfLower;
		public Double StraightOfUpper;

		/// <summary>
		/// Recomputed on every read from the current fields. The centre is the lower centre plus
		/// Vector*OffsetOfXVector plus YVector*OffsetOfYVector plus Normal*Depth, and the radius is
		/// RadiusOfUpper. For example, with the lower centre at (0,0,0), Vector +X, YVector +Y,
		/// Normal +Z, offsets 10 and 5 and Depth 100, the centre is (10,5,100).
		/// </summary>
		public Math.Circle ShapeOfUpper {
			get {
				Math.Point vector;
				Math.Circle upper = ShapeOfLower;
				upper.Radius = RadiusOfUpper;

				vector = upper.Vector * OffsetOfXVector;
				upper.Center += vector;
				vector = upper.YVector * OffsetOfYVector;
				upper.Center += vector;
				vector = upper.Normal * Depth;
				upper.Center += vector;
				return upper;
			}
		}

		/// <summary>
		/// Same offsets as ShapeOfUpper but only Depth − StraightOfUpper along the normal, so it
		/// keeps the upper radius and lateral offset. The straight section between it and
		/// ShapeOfUpper therefore runs parallel to the normal. For example, Depth 100 and
		/// StraightOfUpper 20 put it 80 along the normal.
		/// </summary>
		public Math.Circle ShapeOfPassUpper {
			get {
				// A zero straight length means the pass circle coincides with the upper circle, so
				// that circle is returned directly.
				if(StraightOfUpper == 0) {
					return ShapeOfUpper;
				}else {
					Math.Point vector;
					Math.Circle upper = ShapeOfLower;
					upper.Radius = RadiusOfUpper;

					vector = upper.Vector * OffsetOfXVector;
					upper.Center += vector;
					vector = upper.YVector * OffsetOfYVector;
					upper.Center += vector;
					vector = upper.Normal * (Depth - StraightOfUpper);
					upper.Center += vector;
					return upper;
				}
			}
		}

		/// <summary>
		/// The lower circle moved StraightOfLower along its normal, with the same radius and no
		/// lateral offset. With StraightOfLower 0 it equals ShapeOfLower.
		/// </summary>
		public Math.Circle ShapeOfPassLower {
			get {
				Double s;
				Math.Point v;
				Math.Circle l;
				Math.Circle u;
				l = ShapeOfLower;
				u = l;
				s = StraightOfLower;
				if(s == 0) {
					return u;
				}else {
					v = l.Normal * s;
					u.Center += v;
					return u;
				}
			}
		}

		/// <summary>
		/// Returns the upper straight section as a plain Cylinder from the pass-upper circle, with
		/// Depth = StraightOfUpper. Returns null when StraightOfUpper is zero or negative.
		/// </summary>
		public Cylinder CylinderOfUpper {
			get {
				Cylinder ret = null;
				if(0 < StraightOfUpper) {
					ret = new Cylinder();
					Math.Circle shape = ShapeOfPassUpper;
					ret.ShapeOfLower = shape;
					ret.Depth = StraightOfUpper;
				}
				return ret;
			}
		}
		/// <summary>
		/// Returns the lower straight section as a Cylinder standing on ShapeOfLower, or null
		/// unless StraightOfLower is positive.
		/// </summary>
		public Cylinder CylinderOfLower {
			get {
				Cylinder ret = null;
				if(0 < StraightOfLower) {
					ret = new Cylinder();
					ret.ShapeOfLower = ShapeOfLower;
					ret.Depth = StraightOfLower;
				}
				return ret;
			}
		}

		public override Boolean Is2D {
			get {
				return false;
			}
		}

		/// <summary>
		/// Chooses the drawing path from the lower normal's Z. Near-zero Z sets direction 1 (the
		/// axis lies across the view) and takes the analytic side-outline path. When
		/// Normal.IsNearXY() holds it sets direction 0 and takes the analytic end-view path. Any
		/// other normal goes through the side-face mesh. Only the mesh path returns true and fills
		/// sideFaceMesh, which callers reuse for hatch and paint.
		/// </summary>
		private Boolean AddDrawItemTo(IAddDrawItem showItem, IAddDrawItem hideItem,
			Math.Circle shapeOfLower, Math.Circle shapeOfUpper, Math.Circle shapeOfPassLower, Math.Circle shapeOfPassUpper,
			Boolean simple, ref Math.Mesh sideFaceMesh) {
			// −1 means "neither analytic case". It stays negative only when both tests fail, and
			// that sends the call to the mesh path.
			Int32 direction = -1;
			Boolean isSmooth;
			if(Calc.IsNearZero(shapeOfLower.Normal.Z)) {
				direction = 1;
				isSmooth = false;
			}else {
				if(shapeOfLower.Normal.IsNearXY()) {
					direction = 0;
				}
				isSmooth = false;
				if(direction < 0) {
					isSmooth = true;
					AddDrawItemToByMesh(showItem, hideItem,
						shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper,
						this.StraightOfLower, this.StraightOfUpper,
						ref sideFaceMesh);
					return isSmooth;
				}
			}
			// The analytic call always passes false for its final argument, so with direction 1
			// the end rings come out as half arcs rather than straight lines.
			AddDrawItemToByCalc(showItem, hideItem,
				shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper,
				this.StraightOfLower, this.StraightOfUpper, direction, false);
			return isSmooth;
		}

		/// <summary>
		/// Builds 2D outline items without a mesh. For direction 0, the visible end circle is
		/// drawn. The silhouette of the far end is then drawn either as a circle (when one
		/// projected circle encloses the other) or as two tangent lines plus a split arc. For
		/// direction 1, the body is drawn as front and back polylines with half arcs for each ring.
		/// A null showItem or hideItem simply skips that output.
		/// </summary>
		private void AddDrawItemToByCalc(IAddDrawItem showItem, IAddDrawItem hideItem,
			Math.Circle shapeOfLower, Math.Circle shapeOfUpper, Math.Circle shapeOfPassLower, Math.Circle shapeOfPassUpper,
			Double straightOfLower, Double straightOfUpper,
			Int32 direction, Boolean simple) {
			Math.Point vector;
			Double d;
			Double d1;
			Double d2;
			Math.Arc arc;
			Double d3;
			PointArray arrayFront;
			PointArray arrayBack;
			Double d4;
			Math.Point lowerFront;
			Math.Point lowerBack;
			Math.Point passLowerFront;
			Math.Point passLowerBack;
			Math.Point upperFront;
			Math.Point upperBack;
			Math.Point passUpperFront;
			Math.Point passUpperBack;
			Math.Point point1;
			Math.Point point2;
			Math.Point point3;
			Math.Point point4;
			Double d5;
			Math.Arc arc1;
			Double d6;
			Double d7;
			Math.Arc arc2;
			Double d8;
			Math.Point point5;
			Math.Point point7;
			Math.Point point8;
			Math.Point point9;
			Math.Point point10;
			Math.Point point11;
			if(direction != 1) {
				// A negative normal Z selects the lower circle as the end facing the viewer;
				// otherwise the upper circle is that end. A hide flag sends the chosen end to
				// hideItem.
				if(shapeOfLower.Normal.Z < 0) {
					if(HideShapeOfLower == false) {
						if(showItem != null) {
							showItem.AddCircle(shapeOfLower);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddCircle(shapeOfLower);
						}
					}
				}else {
					if(HideShapeOfUpper == false) {
						if(showItem != null) {
							showItem.AddCircle(shapeOfUpper);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddCircle(shapeOfUpper);
						}
					}
				}
				// Concentric in XY: nothing needs tangent lines. The only extra outline is the far
				// pass circle, and only when its radius is the larger of the two ends, since it
				// then shows around the near end.
				if(shapeOfLower.Center.IsNearXY(shapeOfUpper.Center)) {
					if(!Calc.IsNearValue(shapeOfLower.Radius, shapeOfUpper.Radius)) {
						if(shapeOfLower.Normal.Z < 0) {
							if(shapeOfUpper.Radius > shapeOfLower.Radius) {
								// The far pass circle is a real edge whenever a straight section
								// exists. So it stays visible even when the end itself is hidden.
								// Without a straight section it coincides with the hidden end and
								// goes to hideItem.
								if(HideShapeOfUpper == false || straightOfUpper != 0) {
									if(showItem != null) {
										showItem.AddCircle(shapeOfPassUpper);
									}
								}else {
									if(hideItem != null) {
										hideItem.AddCircle(shapeOfPassUpper);
									}
								}
							}
						}else {
							if(Calc.IsNearValue(shapeOfUpper.Radius, shapeOfLower.Radius) == false && shapeOfLower.Radius > shapeOfUpper.Radius) {
								if(HideShapeOfLower == false || straightOfLower != 0) {
									if(showItem != null) {
										showItem.AddCircle(shapeOfPassLower);
									}
								}else {
									if(hideItem != null) {
										hideItem.AddCircle(shapeOfPassLower);
									}
								}
							}
						}
					}
				}else {
					// d2 is the XY distance between the end centres.
					d2 = shapeOfLower.Center.DistanceXY(shapeOfUpper.Center);
					// Tangent lines exist only if neither projected circle lies inside the other,
					// that is when d2 exceeds |rL − rU|. The 0.001 margin also keeps the Acos
					// argument strictly inside (−1, 1).
					if(d2 - System.Math.Abs(shapeOfLower.Radius - shapeOfUpper.Radius) > 0.001) {
						if(shapeOfLower.Normal.Z < 0) {
							// Half-angle of the tangent points, measured from the centre-to-centre
							// direction. For example, equal radii give acos(0) = 90°, and rL 10,
							// rU 5 with d2 10 gives acos(0.5) = 60°.
							d1 = System.Math.Acos((shapeOfLower.Radius - shapeOfUpper.Radius) / d2);
							d5 = Angle.ToDegree(d1);
							point11 = shapeOfUpper.Center - shapeOfLower.Center;
							// Both circles get the same reference vector: the XY-projected,
							// normalised direction from the lower to the upper centre.
							// GetPointInCircumference(±d5) then picks matching tangent points on
							// each circle.
							shapeOfPassUpper.Vector = point11;
							shapeOfPassUpper.Vector.Z = 0;
							shapeOfPassUpper.Vector.Normalize();
							shapeOfLower.Vector = shapeOfPassUpper.Vector;
							if(showItem != null) {
								point10 = shapeOfPassUpper.GetPointInCircumference(d5);
								point9 = shapeOfLower.GetPointInCircumference(d5);
								showItem.AddLine(point9, point10);
								d8 = -d5;
								point8 = shapeOfPassUpper.GetPointInCircumference(d8);
								point7 = shapeOfLower.GetPointInCircumference(d8);
								showItem.AddLine(point7, point8);
							}
							// The arc between the tangent points (start −d5, sweep 2·d5) is the
							// visible part of the far pass circle. The remaining 360 − 2·d5
							// degrees is sent to hideItem.
							if(HideShapeOfUpper == false || straightOfUpper != 0) {
								arc2 = new Math.Arc();
								arc2.Center = shapeOfPassUpper.Center;
								arc2.Normal = shapeOfPassUpper.Normal;
								arc2.Vector = shapeOfPassUpper.Vector;
								arc2.Radius = shapeOfPassUpper.Radius;
								arc2.StartAngle = -d5;
								d7 = d5 * 2;
								arc2.SweepAngle = d7;
								if(showItem != null) {
									showItem.AddArc(arc2);
								}
								arc2.StartAngle = d5;
								arc2.SweepAngle = 360 - d7;
								if(hideItem != null) {
									hideItem.AddArc(arc2);
								}
							}else {
								if(hideItem != null) {
									hideItem.AddCircle(shapeOfPassUpper);
								}
							}
						}else {
							// Mirror image of the branch above for an upward-facing normal. The
							// roles of the ends swap and the reference vector points from the
							// upper to the lower centre.
							d = System.Math.Acos((shapeOfUpper.Radius - shapeOfLower.Radius) / d2);
							d4 = Angle.ToDegree(d);
							point5 = shapeOfLower.Center - shapeOfUpper.Center;
							shapeOfPassLower.Vector = point5;
							shapeOfPassLower.Vector.Z = 0;
							shapeOfPassLower.Vector.Normalize();
							shapeOfUpper.Vector = shapeOfPassLower.Vector;
							if(showItem != null) {
								point4 = shapeOfUpper.GetPointInCircumference(d4);
								point3 = shapeOfPassLower.GetPointInCircumference(d4);
								showItem.AddLine(point3, point4);
								d3 = -d4;
								point2 = shapeOfUpper.GetPointInCircumference(d3);
								point1 = shapeOfPassLower.GetPointInCircumference(d3);
								showItem.AddLine(point1, point2);
							}
							if(HideShapeOfLower == false || straightOfLower != 0) {
								arc1 = new Math.Arc();
								arc1.Center = shapeOfPassLower.Center;
								arc1.Normal = shapeOfPassLower.Normal;
								arc1.Vector = shapeOfPassLower.Vector;
								arc1.Radius = shapeOfPassLower.Radius;
								arc1.StartAngle = -d4;
								d6 = d4 * 2;
								arc1.SweepAngle = d6;
								if(showItem != null) {
									showItem.AddArc(arc1);
								}
								arc1.StartAngle = d4;
								arc1.SweepAngle = 360 - d6;
								if(hideItem != null) {
									hideItem.AddArc(arc1);
								}
							}else {
								if(hideItem != null) {
									hideItem.AddCircle(shapeOfPassLower);
								}
							}
						}
					}else {
						// One projected circle encloses the other, so as in the concentric case
						// only a larger far pass circle adds an outline.
						if(!Calc.IsNearValue(shapeOfLower.Radius, shapeOfUpper.Radius)) {
							if(shapeOfLower.Normal.Z < 0) {
								if(shapeOfUpper.Radius > shapeOfLower.Radius) {
									if(HideShapeOfUpper == false || straightOfUpper != 0) {
										if(showItem != null) {
											showItem.AddCircle(shapeOfPassUpper);
										}
									}else {
										if(hideItem != null) {
											hideItem.AddCircle(shapeOfPassUpper);
										}
									}
								}
							}else {
								if(shapeOfLower.Radius > shapeOfUpper.Radius) {
									if(HideShapeOfLower == false || straightOfLower != 0) {
										if(showItem != null) {
											showItem.AddCircle(shapeOfPassLower);
										}
									}else {
										if(hideItem != null) {
											hideItem.AddCircle(shapeOfPassLower);
										}
									}
								}
							}
						}
					}
				}
			}else {
				// Side view: every ring uses one reference vector, Normal.Vertical(). So the
				// "front" and "back" points of each ring (centre ± vector·radius) line up across
				// the silhouette.
				shapeOfLower.Vector = shapeOfLower.Normal.Vertical();
				shapeOfUpper.Vector = shapeOfLower.Vector;
				vector = shapeOfLower.Vector * shapeOfLower.Radius;
				lowerFront = shapeOfLower.Center + vector;
				lowerBack = shapeOfLower.Center - vector;
				// The pass-lower points reuse the lower radius vector and the pass-upper points
				// reuse the upper one, because each pass circle shares that end's radius.
				passLowerFront = shapeOfPassLower.Center + vector;
				passLowerBack = shapeOfPassLower.Center - vector;
				vector = shapeOfUpper.Vector * shapeOfUpper.Radius;
				upperFront = shapeOfUpper.Center + vector;
				upperBack = shapeOfUpper.Center - vector;
				passUpperFront = shapeOfPassUpper.Center + vector;
				passUpperBack = shapeOfPassUpper.Center - vector;
				// Each silhouette runs from the lower to the upper end. It includes the pass
				// points only when that straight section exists, so a zero-length section adds no
				// duplicate vertex.
				arrayFront = new PointArray();
				arrayFront.Add(lowerFront);
				if(straightOfLower != 0) {
					arrayFront.Add(passLowerFront);
				}
				if(straightOfUpper != 0) {
					arrayFront.Add(passUpperFront);
				}
				arrayFront.Add(upperFront);
				if(showItem != null) {
					showItem.AddPolyline(arrayFront, false);
				}
				arrayBack = new PointArray();
				arrayBack.Add(lowerBack);
				if(straightOfLower != 0) {
					arrayBack.Add(passLowerBack);
				}
				if(straightOfUpper != 0) {
					arrayBack.Add(passUpperBack);
				}
				arrayBack.Add(upperBack);
				if(showItem != null) {
					showItem.AddPolyline(arrayBack, false);
				}
				// In simple mode each ring is seen edge-on as a chord from its front to its back
				// point. Otherwise it is a half arc (start 180°, sweep 180°).
				if(simple) {
					if(HideShapeOfLower == false) {
						if(showItem != null) {
							showItem.AddLine(lowerFront, lowerBack);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddLine(lowerFront, lowerBack);
						}
					}
					if(HideShapeOfUpper == false) {
						if(showItem != null) {
							showItem.AddLine(upperFront, upperBack);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddLine(upperFront, upperBack);
						}
					}
					if(straightOfLower != 0) {
						if(HideEdgeLineOfPassLower == false) {
							if(showItem != null) {
								showItem.AddLine(passLowerFront, passLowerBack);
							}
						}else {
							if(hideItem != null) {
								hideItem.AddLine(passLowerFront, passLowerBack);
							}
						}
					}
					if(straightOfUpper != 0) {
						if(HideEdgeLineOfPassUpper == false) {
							if(showItem != null) {
								showItem.AddLine(passUpperFront, passUpperBack);
							}
						}else {
							if(hideItem != null) {
								hideItem.AddLine(passUpperFront, passUpperBack);
							}
						}
					}
				}else {
					arc = new Math.Arc();
					arc.Center = shapeOfLower.Center;
					arc.Normal = shapeOfLower.Normal;
					arc.Vector = shapeOfLower.Vector;
					arc.Radius = shapeOfLower.Radius;
					arc.StartAngle = 180;
					arc.SweepAngle = 180;
					if(HideShapeOfLower == false) {
						if(showItem != null) {
							showItem.AddArc(arc);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddArc(arc);
						}
					}
					// The arc object is reused; only its centre and, for the upper rings, its
					// radius change between the four rings.
					arc.Center = shapeOfPassLower.Center;
					// Without a straight section the pass ring coincides with the end ring, so its
					// arc goes to hideItem instead of being drawn twice.
					if(HideEdgeLineOfPassLower == false && straightOfLower != 0) {
						if(showItem != null) {
							showItem.AddArc(arc);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddArc(arc);
						}
					}
					arc.Center = shapeOfUpper.Center;
					arc.Radius = shapeOfUpper.Radius;
					if(HideShapeOfUpper == false) {
						if(showItem != null) {
							showItem.AddArc(arc);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddArc(arc);
						}
					}
					arc.Center = shapeOfPassUpper.Center;
					if(HideEdgeLineOfPassUpper == false && straightOfUpper != 0) {
						if(showItem != null) {
							showItem.AddArc(arc);
						}
					}else {
						if(hideItem != null) {
							hideItem.AddArc(arc);
						}
					}
				}
			}
		}

		/// <summary>
		/// Mesh-based outline for oblique views. The side-face mesh is built here only if the
		/// caller has not already built one. It is returned through ref so hatch and paint can
		/// reuse it. GetDrawLine fills a show list and a hide list, and a list is left null when
		/// its item is null.
		/// </summary>
		private void AddDrawItemToByMesh(IAddDrawItem showItem, IAddDrawItem hideItem,
				Math.Circle shapeOfLower, Math.Circle shapeOfUpper,
				Math.Circle shapeOfPassLower, Math.Circle shapeOfPassUpper,
				Double straightOfLower, Double straightOfUpper, ref Math.Mesh sideFaceMesh) {
			List<PointFArray> array;
			List<PointFArray> hide;
			if(sideFaceMesh == null) {
				sideFaceMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper,
					HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
					StraightOfLower, StraightOfUpper);
			}
			array = null;
			hide = null;
			if(showItem != null) {
				array = new List<PointFArray>();
			}
			if(hideItem != null) {
				hide = new List<PointFArray>();
			}
			sideFaceMesh.GetDrawLine(array, hide);
			if(showItem != null) {
				showItem.AddPolyline(array);
				// An end cap is drawn as a full circle only when it faces the viewer. The ±0.001
				// band keeps edge-on caps out.
				if(HideShapeOfLower == false && shapeOfLower.Normal.Z <= -0.001) {
					showItem.AddCircle(shapeOfLower);
				}
				if(HideShapeOfUpper == false && shapeOfUpper.Normal.Z >= 0.001) {
					showItem.AddCircle(shapeOfUpper);
				}
			}
			if(hideItem != null) {
				hideItem.AddPolyline(hide);
				// Hidden ends and pass rings are added to hideItem whatever their facing, as long
				// as their flag is set. The pass rings also need a straight section.
				if(HideShapeOfLower) {
					hideItem.AddCircle(shapeOfLower);
				}
				if(HideShapeOfUpper) {
					hideItem.AddCircle(shapeOfUpper);
				}
				if(HideEdgeLineOfPassLower && straightOfLower != 0) {
					hideItem.AddCircle(shapeOfPassLower);
				}
				if(HideEdgeLineOfPassUpper && straightOfUpper != 0) {
					hideItem.AddCircle(shapeOfPassUpper);
				}
			}
		}

		/// <summary>
		/// Builds the side surface from four rings of verticalCount points each, in the order
		/// lower, pass-lower, pass-upper, upper. Ring k starts at vertex k·verticalCount; for
		/// example, with 24 points the rings start at 0, 24, 48 and 72. All four rings are always
		/// added, but faces skip a pass ring whose straight length is zero, so coincident rings are
		/// never joined.
		/// </summary>
		public static Math.Mesh CreateMeshSideFace(Math.Circle shapeOfLower, Math.Circle shapeOfUpper,
				Math.Circle shapeOfPassLower, Math.Circle shapeOfPassUpper,
				Boolean hideShapeOfLower, Boolean hideShapeOfUpper,
				Boolean hideEdgeLineOfPassLower, Boolean hideEdgeLineOfPassUpper,
				Double straightOfLower, Double straightOfUpper) {
			Int32 verticalCount;
			Math.Mesh mesh = new Math.Mesh();

			// The segment count depends on the larger radius, so both ends are divided into the
			// same number of points and each face joins point i to point i.
			verticalCount = Calc.GetDivideCount(360, System.Math.Max(shapeOfLower.Radius, shapeOfUpper.Radius));
			mesh.AddVertex(shapeOfLower.Divide(verticalCount));
			mesh.AddVertex(shapeOfPassLower.Divide(verticalCount));
			mesh.AddVertex(shapeOfPassUpper.Divide(verticalCount));
			mesh.AddVertex(shapeOfUpper.Divide(verticalCount));
			Math.Mesh.FaceEdgeFlags lowerFaceF = 0;
			Math.Mesh.FaceEdgeFlags upperFaceF = 0;
			Math.Mesh.FaceEdgeFlags lowerPassF = 0;
			Math.Mesh.FaceEdgeFlags upperPassF = 0;
			// An end ring gets All edge flags when the cap faces the viewer and DrawLoop
			// otherwise. A hidden end gets 0, which drops its ring from GetDrawLine.
			if(hideShapeOfLower == false) {
				if(shapeOfLower.Normal.Z <= -0.001) {
					lowerFaceF = Math.Mesh.FaceEdgeFlags.All;
				}else {
					lowerFaceF = Math.Mesh.FaceEdgeFlags.DrawLoop;
				}
			}
			if(hideShapeOfUpper == false) {
				if(shapeOfLower.Normal.Z >= 0.001) {
					upperFaceF = Math.Mesh.FaceEdgeFlags.All;
				}else {
					upperFaceF = Math.Mesh.FaceEdgeFlags.DrawLoop;
				}
			}
			if(hideEdgeLineOfPassLower == false && straightOfLower != 0) {
				lowerPassF = Math.Mesh.FaceEdgeFlags.DrawLoop;
			}
			if(hideEdgeLineOfPassUpper == false && straightOfUpper != 0) {
				upperPassF = Math.Mesh.FaceEdgeFlags.DrawLoop;
			}
			// Ring indices are cast to Int16, so verticalCount·3 has to stay below 32768. The
			// third AddLoopFace argument is the ring size. The two flag arguments apply to the
			// start ring and the end ring of each band.
			if(straightOfLower != 0) {
				if(straightOfUpper != 0) {
					Int16 v0 = (Int16)verticalCount;
					mesh.AddLoopFace(0, v0, v0, lowerFaceF, lowerPassF);
					Int16 p1 = (Int16)(verticalCount * 2);
					mesh.AddLoopFace(v0, p1, v0, lowerPassF, upperPassF);
					mesh.AddLoopFace(p1, (Int16)(verticalCount * 3), v0, upperPassF, upperFaceF);
				}else {
					Int16 v = (Int16)verticalCount;
					mesh.AddLoopFace(0, v, v, lowerFaceF, lowerPassF);
					mesh.AddLoopFace(v, (Int16)(verticalCount * 3), v, lowerPassF, upperFaceF);
				}
			}else {
				if(straightOfUpper != 0) {
					Int16 v = (Int16)verticalCount;
					Int16 p1 = (Int16)(verticalCount * 2);
					mesh.AddLoopFace(0, p1, v, lowerFaceF, upperPassF);
					mesh.AddLoopFace(p1, (Int16)(verticalCount * 3), v, upperPassF, upperFaceF);
				}else {
					// No straight sections: a single band joins ring 0 directly to ring 3.
					mesh.AddLoopFace(0, (Int16)(verticalCount * 3), (Int16)verticalCount, lowerFaceF, upperFaceF);
				}
			}
			return mesh;
		}

		/// <summary>
		/// Builds the solid mesh from the current derived circles with no gap inflation.
		/// </summary>
		public override Math.Mesh CreateMesh(DivideSetting divideSetting) {
			Math.Circle pupper;
			Math.Circle plower;
			Math.Circle upper;
			pupper = ShapeOfPassUpper;
			plower = ShapeOfPassLower;
			upper = ShapeOfUpper;
			return CreateMesh(divideSetting,
				ShapeOfLower, upper, plower, pupper,
				HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
				StraightOfLower, StraightOfUpper, 0);
		}

		/// <summary>
		/// Builds a closed mesh: side bands plus two cap fans. A non-zero gap inflates every radius
		/// by gap and pushes both cap centres outward along their normals. It also adds an extra
		/// ring at each inflated cap centre, so the mesh encloses the solid with that clearance.
		/// Unlike CreateMeshSideFace, a pass ring is added only when its straight length is
		/// non-zero.
		/// </summary>
		public static Math.Mesh CreateMesh(DivideSetting divideSetting, Math.Circle shapeOfLower, Math.Circle shapeOfUpper,
			Math.Circle shapeOfPassLower, Math.Circle shapeOfPassUpper,
			Boolean hideShapeOfLower, Boolean hideShapeOfUpper,
			Boolean hideEdgeLineOfPassLower, Boolean hideEdgeLineOfPassUpper,
			Double straightOfLower, Double straightOfUpper, Double gap) {
			Int32 verticalCount;
			Math.Mesh mesh = new Math.Mesh();
			Math.Point lowerCenter = shapeOfLower.Center;
			Math.Point upperCenter = shapeOfUpper.Center;

			if(gap != 0) {
				shapeOfLower.Radius = shapeOfLower.Radius + gap;
				shapeOfPassLower.Radius = shapeOfPassLower.Radius + gap;
				shapeOfPassUpper.Radius = shapeOfPassUpper.Radius + gap;
				shapeOfUpper.Radius = shapeOfUpper.Radius + gap;
				lowerCenter -= shapeOfLower.Normal * gap;
				upperCenter += shapeOfUpper.Normal * gap;
			}
			verticalCount = Calc.GetDivideCount(divideSetting, 360, System.Math.Max(shapeOfLower.Radius, shapeOfUpper.Radius));
			// Rings are added strictly bottom to top: lower gap ring, lower, pass-lower,
			// pass-upper, upper, upper gap ring. The band loop and the cap indices below depend on
			// this order.
			if(gap != 0) {
				Math.Circle lowerGap = shapeOfLower;
				lowerGap.Center = lowerCenter;
				mesh.AddVertex(lowerGap.Divide(verticalCount));
			}
			mesh.AddVertex(shapeOfLower.Divide(verticalCount));
			if(straightOfLower != 0) {
				mesh.AddVertex(shapeOfPassLower.Divide(verticalCount));
			}
			if(straightOfUpper != 0) {
				mesh.AddVertex(shapeOfPassUpper.Divide(verticalCount));
			}
			mesh.AddVertex(shapeOfUpper.Divide(verticalCount));
			if(gap != 0) {
				Math.Circle upperGap = shapeOfUpper;
				upperGap.Center = upperCenter;
				mesh.AddVertex(upperGap.Divide(verticalCount));
			}
			Math.Mesh.FaceEdgeFlags upperFace;
			Math.Mesh.FaceEdgeFlags lowerFace;
			if(hideShapeOfLower == false) {
				lowerFace = Math.Mesh.FaceEdgeFlags.DrawLoop;
			}else {
				lowerFace = 0;
			}
			if(hideShapeOfUpper == false) {
				upperFace = Math.Mesh.FaceEdgeFlags.DrawLoop;
			}else {
				upperFace = 0;
			}
			// One band per adjacent ring pair. For example, a lower straight only with a gap gives
			// 5 rings (gap, lower, pass-lower, upper, gap) and 1 + 1 + 2 = 4 bands.
			Int32 faceCount;
			faceCount = 1;
			if(straightOfLower != 0) {
				faceCount = faceCount + 1;
			}
			if(straightOfUpper != 0) {
				faceCount = faceCount + 1;
			}
			if(gap != 0) {
				faceCount = faceCount + 2;
			}
			Int32 faceLevel;
			faceLevel = 0;
			// One side band per adjacent ring pair: the leaning body always, plus one for each
			// straight section and two for the gap rings. Ring indices are faceLevel *
			// verticalCount, so the loop relies on rings having been added in bottom-to-top
			// order above.
			if(faceLevel < faceCount) {
				Int16 v1 = (Int16)verticalCount;
				do {
					Int16 v0 = (Int16)(faceLevel * verticalCount);
					Math.Mesh.FaceEdgeFlags fl4 = 0;
					// With gap 0, the last band starts on the pass-upper ring and the first band
					// ends on the pass-lower ring. Those positions receive the pass edge flags,
					// and every other ring gets 0.
					if(straightOfUpper != 0 && faceLevel == faceCount - 1) {
						Math.Mesh.FaceEdgeFlags fl3;
						if(hideEdgeLineOfPassUpper == false) {
							fl3 = Math.Mesh.FaceEdgeFlags.DrawLoop;
						}else {
							fl3 = 0;
						}
						fl4 = fl3;
					}
					Math.Mesh.FaceEdgeFlags fl2 = 0;
					if(straightOfLower != 0 && faceLevel == 0) {
						Math.Mesh.FaceEdgeFlags fl1;
						if(hideEdgeLineOfPassLower == false) {
							fl1 = Math.Mesh.FaceEdgeFlags.DrawLoop;
						}else {
							fl1 = 0;
						}
						fl2 = fl1;
					}
					mesh.AddLoopFace(v0, (Int16)(v0 + verticalCount), v1, fl4, fl2);
					faceLevel = faceLevel + 1;
				} while(faceLevel < faceCount);
			}
			// The two cap centres are appended after every ring, so they are always the last two
			// vertices.
			PointF lo = (PointF)lowerCenter;
			mesh.AddVertex(lo);
			PointF up = (PointF)upperCenter;
			mesh.AddVertex(up);
			Int32 lowerPoint;
			lowerPoint = mesh.Vertexs.Count - 2;
			Int16 v = (Int16)verticalCount;
			// The lower cap fans from lowerCenter over ring 0, which is the inflated gap ring when
			// a gap is used.
			mesh.AddCircleFace((Int16)lowerPoint, 0, v, true, lowerFace);
			Int32 upperPoint;
			// The last ring sits directly before the two centres, so its start is Count − 2 −
			// verticalCount. For example, 24 points, gap 0 and no straights give rings 0–47 and
			// centres 48 and 49, so the upper ring starts at 50 − 2 − 24 = 24.
			upperPoint = mesh.Vertexs.Count + (-2 - verticalCount);
			mesh.AddCircleFace((Int16)(lowerPoint + 1), (Int16)upperPoint, v, false, upperFace);
			return mesh;
		}

		public override Primitive Clone() {
			CylinderLean primitive = new CylinderLean();
			primitive.Copy(this);
			return primitive;
		}

		/// <summary>
		/// Base fields are copied first. The cylinder fields are copied only when the source really
		/// is a CylinderLean; any other type leaves them unchanged.
		/// </summary>
		public override void Copy(Primitive sourcePrimitive) {
			base.Copy(sourcePrimitive);
			CylinderLean primitive = sourcePrimitive as CylinderLean;
			if(primitive != null) {
				this.PenColor = primitive.PenColor;
				this.PenWidth = primitive.PenWidth;
				this.PenPattern = primitive.PenPattern;
				this.HatchStyle = primitive.HatchStyle;
				this.HatchPitch = primitive.HatchPitch;
				this.HatchWidth = primitive.HatchWidth;
				this.CGColor = primitive.CGColor;
				this.HideShapeOfLower = primitive.HideShapeOfLower;
				this.HideShapeOfUpper = primitive.HideShapeOfUpper;
				this.HideEdgeLineOfPassUpper = primitive.HideEdgeLineOfPassUpper;
				this.HideEdgeLineOfPassLower = primitive.HideEdgeLineOfPassLower;
				this.ShapeOfLower = primitive.ShapeOfLower;
				this.RadiusOfUpper = primitive.RadiusOfUpper;
				this.OffsetOfXVector = primitive.OffsetOfXVector;
				this.OffsetOfYVector = primitive.OffsetOfYVector;
				this.Depth = primitive.Depth;
				this.StraightOfLower = primitive.StraightOfLower;
				this.StraightOfUpper = primitive.StraightOfUpper;
			}
		}

		public override void Read(DictionaryReader reader, String key) {
			base.Read(reader, key);

			// Holds the packed hide flags. It starts at 0 and is decoded only after every other
			// key is read.
			Byte vByte0 = 0;
			reader.ReadInt16(key + "PenColor", ref this.PenColor);
			reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
			reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
			reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
			reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
			reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
			// When no CGColor is stored, the ARGB of the palette entry at PenColor is used if that
			// index is valid, and 0 otherwise.
			if(reader.ReadUInt32(key + "CGColor", ref this.CGColor) == false) {
				if(Application.Colors.IsEnableIndex(this.PenColor)) {
					this.CGColor = (UInt32)Application.Colors[this.PenColor].Color.ToArgb();
				}else {
					this.CGColor = 0;
				}
			}
			reader.ReadByte(key + "HideShapeBits", ref vByte0);
			reader.ReadVector(key + "Normal", ref this.ShapeOfLower.Normal);
			reader.ReadVector(key + "Vector", ref this.ShapeOfLower.Vector);
			reader.ReadPoint(key + "Center", ref this.ShapeOfLower.Center);
			reader.ReadDouble(key + "Radius", ref this.ShapeOfLower.Radius);
			reader.ReadDouble(key + "RadiusOfUpper", ref this.RadiusOfUpper);
			reader.ReadDouble(key + "OffsetOfXVector", ref this.OffsetOfXVector);
			reader.ReadDouble(key + "OffsetOfYVector", ref this.OffsetOfYVector);
			reader.ReadDouble(key + "Depth", ref this.Depth);
			reader.ReadDouble(key + "StraightOfUpper", ref this.StraightOfUpper);
			reader.ReadDouble(key + "StraightOfLower", ref this.StraightOfLower);
			Boolean vBoo;
			// Bit 0 is the lower end, bit 1 the upper end, bit 2 the pass-lower ring and bit 3 the
			// pass-upper ring. For example, a byte of 5 hides the lower end and the pass-lower
			// ring. Write packs the bits in the same layout.
			vBoo = (vByte0 & 1) != 0;
			this.HideShapeOfLower = vBoo;
			vBoo = ((vByte0 & 2) >> 1) != 0;
			this.HideShapeOfUpper = vBoo;
			vBoo = ((vByte0 & 4) >> 2) != 0;
			this.HideEdgeLineOfPassLower = vBoo;
			vBoo = ((vByte0 & 8) >> 3) != 0;
			this.HideEdgeLineOfPassUpper = vBoo;
		}

		/// <summary>
		/// Key names and the bit layout must stay in step with Read. Only ShapeOfLower is written,
		/// since every other circle is derived from it.
		/// </summary>
		public override void Write(DictionaryWriter writer, String key) {
			base.Write(writer, key);
			Byte vByte0 = 0;
			if(HideShapeOfLower == true)
				vByte0 = (Byte)(vByte0 | 1);
			if(HideShapeOfUpper == true)
				vByte0 = (Byte)(vByte0 | 2);
			if(HideEdgeLineOfPassLower == true)
				vByte0 = (Byte)(vByte0 | 4);
			if(HideEdgeLineOfPassUpper == true)
				vByte0 = (Byte)(vByte0 | 8);
			Int16 vInt160;
			Int16 vInt161;
			Int16 vInt162;
			Int16 vInt163;
			Int16 vInt164;
			UInt32 vUInt320;
			Single vFloat0;
			Double vDouble0;
			Double vDouble1;
			Double vDouble2;
			Double vDouble3;
			Double vDouble4;
			Double vDouble5;
			Math.Point vPoint0;
			Math.Point vVector0;
			Math.Point vVector1;
			vInt160 = PenColor;
			writer.WriteInt16(key + "PenColor", vInt160);
			vInt161 = PenWidth;
			writer.WriteInt16(key + "PenWidth", vInt161);
			vInt162 = PenPattern;
			writer.WriteInt16(key + "PenPattern", vInt162);
			vInt163 = HatchStyle;
			writer.WriteInt16(key + "HatchStyle", vInt163);
			vFloat0 = HatchPitch;
			writer.WriteSingle(key + "HatchPitch", vFloat0);
			vInt164 = HatchWidth;
			writer.WriteInt16(key + "HatchWidth", vInt164);
			vUInt320 = CGColor;
			writer.WriteUInt32(key + "CGColor", vUInt320);
			writer.WriteByte(key + "HideShapeBits", vByte0);
			vPoint0 = ShapeOfLower.Normal;
			writer.WriteVector(key + "Normal", vPoint0);
			vVector0 = ShapeOfLower.Vector;
			writer.WriteVector(key + "Vector", vVector0);
			vVector1 = ShapeOfLower.Center;
			writer.WritePoint(key + "Center", vVector1);
			vDouble0 = ShapeOfLower.Radius;
			writer.WriteDouble(key + "Radius", vDouble0);
			vDouble1 = RadiusOfUpper;
			writer.WriteDouble(key + "RadiusOfUpper", vDouble1);
			vDouble2 = OffsetOfXVector;
			writer.WriteDouble(key + "OffsetOfXVector", vDouble2);
			vDouble3 = OffsetOfYVector;
			writer.WriteDouble(key + "OffsetOfYVector", vDouble3);
			vDouble4 = Depth;
			writer.WriteDouble(key + "Depth", vDouble4);
			vDouble5 = StraightOfUpper;
			writer.WriteDouble(key + "StraightOfUpper", vDouble5);
			vDouble5 = StraightOfLower;
			writer.WriteDouble(key + "StraightOfLower", vDouble5);
		}

		/// <summary>
		/// Screen drawing. The four circles are transformed by the surface matrix and then its
		/// scale. The show item and the back (hidden) item are filled in one AddDrawItemTo pass.
		/// Hatch and paint then reuse the side-face mesh from that pass, or build it once if the
		/// analytic path left it null.
		/// </summary>
		public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface) {
			GdiItem backItem = null;
			GdiItem beforeItem = null;
			GdiItem hatchItem = null;
			FillItem paintItem = null;
			Math.Mesh apartMesh = null;
			Math.Circle shape = ShapeOfLower;
			Math.Circle pShape = ShapeOfUpper;
			Math.Circle pPassLower = ShapeOfPassLower;
			Math.Circle pPassUpper = ShapeOfPassUpper;
			if(drawingSurface != null) {
				shape = shape * drawingSurface.TransformMatrix;
				shape = shape * drawingSurface.TransformScale;
				pShape = pShape * drawingSurface.TransformMatrix;
				pShape = pShape * drawingSurface.TransformScale;
				pPassLower = pPassLower * drawingSurface.TransformMatrix;
				pPassLower = pPassLower * drawingSurface.TransformScale;
				pPassUpper = pPassUpper * drawingSurface.TransformMatrix;
				pPassUpper = pPassUpper * drawingSurface.TransformScale;
			}
			apartMesh = null;
			// The visible item is built unless the part is marked not shown. It is also skipped
			// when hidden-line removal has already finished, unless this primitive opts out of
			// hidden lines or is drawn as hidden.
			if(!this.NoneShowPart && (drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true)) {
				beforeItem = new GdiItem();
				beforeItem.Hide = this.HideShowPart;
				beforeItem.PenColor = PenColor;
				beforeItem.PenWidth = PenWidth;
				beforeItem.PenPattern = PenPattern;
			}
			if(!this.NoneHidePart) {
				backItem = new GdiItem();
				backItem.Hide = true;
				backItem.PenColor = PenColor;
				backItem.PenWidth = PenWidth;
				backItem.PenPattern = PenPattern;
			}
			if(beforeItem != null || backItem != null) {
				AddDrawItemTo(beforeItem, backItem, shape, pShape, pPassLower, pPassUpper, true, ref apartMesh);
				if(beforeItem != null) {
					drawEntity.AddGdiItem(beforeItem);
				}
				if(backItem != null) {
					drawEntity.AddGdiItem(backItem);
				}
			}
			if(!this.NoneShowPart && HatchStyle != 0) {
				if(drawEntity.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true || this.HideShowPart == true) {
					Single pitch = HatchPitch;
					HatchStyle style = Application.HatchStyles.GetHatchStyle(HatchStyle, pitch);
					if(style != null) {
						hatchItem = new GdiItem();
						hatchItem.Hide = HideShowPart;
						hatchItem.PenColor = PenColor;
						hatchItem.PenWidth = (Int16)Primitive.GetDrawingHatchPenWidth(style, HatchWidth);
						hatchItem.PenPattern = 1;
						// Hatch and paint cover only caps facing the viewer, plus the whole side
						// mesh, using the same ±0.001 facing test as the mesh outline.
						if(HideShapeOfLower == false && shape.Normal.Z <= -0.001) {
							hatchItem.AddHatch(shape, style);
						}
						if(HideShapeOfUpper == false && pShape.Normal.Z >= 0.001) {
							hatchItem.AddHatch(pShape, style);
						}
						if(apartMesh == null) {
							apartMesh = CreateMeshSideFace(shape, pShape, pPassLower, pPassUpper, HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
								StraightOfLower, StraightOfUpper);
						}
						hatchItem.AddHatch(apartMesh, style);
						drawEntity.AddGdiItem(hatchItem);
					}
				}
			}
			if(ShowPaint && drawEntity.NonePaint == false) {
				paintItem = new FillItem();
				paintItem.PenColor = this.PenColor;
				paintItem.Alpha = this.AlphaPaint;
				paintItem.Always = this.AlwaysPaint;
				if(HideShapeOfLower == false && shape.Normal.Z <= -0.001) {
					paintItem.AddCircle(shape);
				}
				if(HideShapeOfUpper == false && pShape.Normal.Z >= 0.001) {
					paintItem.AddCircle(pShape);
				}
				if(apartMesh == null) {
					apartMesh = CreateMeshSideFace(shape, pShape, pPassLower, pPassUpper, HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
						StraightOfLower, StraightOfUpper);
				}
				paintItem.AddMesh(apartMesh);
				drawEntity.AddFillItem(paintItem);
			}
		}

		/// <summary>
		/// Feeds the hidden-line pass. It adds outline lines (and hatch lines) for this solid. It
		/// also adds one back-face-culled mesh that serves as occluder and cross-line mesh, plus an
		/// optional inflated gap mesh when the entity's Gap is positive.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface) {
			HiddenEntityItem item = null;
			HiddenLine hiddenLine = null;
			Math.Mesh apartMesh = null;
			HatchStyle hatchStyle = null;
			HiddenLine crossLine = null;
			Math.Circle shapeOfLower = ShapeOfLower;
			Math.Circle shapeOfUpper = ShapeOfUpper;
			Math.Circle shapeOfPassLower = ShapeOfPassLower;
			Math.Circle shapeOfPassUpper = ShapeOfPassUpper;
			Math.Mesh hiddenMesh;
			Math.Mesh gapMesh;
			if(drawingSurface != null) {
				shapeOfLower = shapeOfLower * drawingSurface.TransformMatrix;
				shapeOfLower = shapeOfLower * drawingSurface.TransformScale;
				shapeOfUpper = shapeOfUpper * drawingSurface.TransformMatrix;
				shapeOfUpper = shapeOfUpper * drawingSurface.TransformScale;
				shapeOfPassLower = shapeOfPassLower * drawingSurface.TransformMatrix;
				shapeOfPassLower = shapeOfPassLower * drawingSurface.TransformScale;
				shapeOfPassUpper = shapeOfPassUpper * drawingSurface.TransformMatrix;
				shapeOfPassUpper = shapeOfPassUpper * drawingSurface.TransformScale;
			}
			item = new HiddenEntityItem();
			// HL_NotHiddenInEntity set means HiddenLineInEntity is false.
			item.HiddenLineInEntity = this.HL_NotHiddenInEntity ? false : true;
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;
			if(!this.NoneShowPart && this.HideShowPart == false && this.HL_NoneHiddenLine == false && hiddenEntity.FinishedHiddenLine == false) {
				hiddenLine = new HiddenLine();
				hiddenLine.PenColor = PenColor;
				hiddenLine.PenWidth = PenWidth;
				hiddenLine.PenPattern = PenPattern;
				apartMesh = null;
				// Only visible output is produced here (no hide item). The true return from the
				// mesh path is recorded as HiddenLineInItem.
				item.HiddenLineInItem = AddDrawItemTo(hiddenLine, null, shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper, false, ref apartMesh);
				item.HiddenLines.Add(hiddenLine);
				if(HatchStyle != 0) {
					Single pitch = HatchPitch;
					hatchStyle = Application.HatchStyles.GetHatchStyle(HatchStyle, pitch);
					if(hatchStyle != null) {
						crossLine = new HiddenLine();
						crossLine.PenColor = PenColor;
						crossLine.PenWidth = (Int16)Primitive.GetDrawingHatchPenWidth(hatchStyle, HatchWidth);
						crossLine.PenPattern = 1;
						if(HideShapeOfLower == false && shapeOfLower.Normal.Z <= -0.001) {
							crossLine.AddHatch(shapeOfLower, hatchStyle);
						}
						if(HideShapeOfUpper == false && shapeOfUpper.Normal.Z >= 0.001) {
							crossLine.AddHatch(shapeOfUpper, hatchStyle);
						}
						if(apartMesh == null) {
							apartMesh = CreateMeshSideFace(shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper,
								HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
								StraightOfLower, StraightOfUpper);
						}
						crossLine.AddHatch(apartMesh, hatchStyle);
						item.HiddenLines.Add(crossLine);
					}
				}
			}
			// Uses the default divide setting, not the caller's. Back faces are deleted and
			// unreferenced vertices purged before the mesh is shared.
			hiddenMesh = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper,
				HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
				StraightOfLower, StraightOfUpper, 0);
			hiddenMesh.DeleteBackFace();
			hiddenMesh.PurgeVertex();
			if(this.HL_NoneHideMesh == false) {
				item.HideMeshes.Add(hiddenMesh);
				if(this.HL_NoneGapHideMesh == false) {
					Single gapHiddenLineHiddenGap = hiddenEntity.Gap;
					if(gapHiddenLineHiddenGap > 0) {
						gapMesh = CreateMesh(Calc.DefaultDivideSetting, shapeOfLower, shapeOfUpper, shapeOfPassLower, shapeOfPassUpper,
							HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
							StraightOfLower, StraightOfUpper, gapHiddenLineHiddenGap);
						gapMesh.DeleteBackFace();
						gapMesh.PurgeVertex();
						item.GapHideMeshes.Add(gapMesh);
					}
				}
			}
			if(this.HL_NoneCrossLineMesh == false) {
				// The same mesh instance is placed in up to four lists, so anything that changes
				// it in one list changes it in all.
				item.CrossLineMeshes.Add(hiddenMesh);
			}
			if(this.HL_NoneHideMeshInEntity == false) {
				item.HideMeshesInEntity.Add(hiddenMesh);
			}
			if(this.HL_NoneCrossLineMeshInEntity == false) {
				item.CrossLineMeshesInEntity.Add(hiddenMesh);
			}
			hiddenEntity.Add(item);
		}

		/// <summary>
		/// Builds triangle bands for shading. The locals named upper, lowerPass and upperPass hold
		/// the pass-lower, pass-upper and upper rings respectively. Each inner ring is added twice,
		/// so adjacent bands get separate copies of their shared ring before ReCalcNormal runs.
		/// </summary>
		public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings) {
			Int32 divideCount;
			PointArray lower;
			PointArray upper;
			Double maxRadius;
			Math.Point normal;
			Math.Circle shapeOfLower = ShapeOfLower;
			Math.Circle shapeOfUpper = ShapeOfUpper;
			Math.Circle shapeOfPassLower = ShapeOfPassLower;
			Math.Circle shapeOfPassUpper = ShapeOfPassUpper;
			if(!this.NoneShowPart && HideShowPart == false) {
				maxRadius = System.Math.Max(ShapeOfLower.Radius, shapeOfUpper.Radius);
				divideCount = Calc.GetDivideCount(Application.ShadingSettings.DivideSetting, 360, maxRadius);
				lower = shapeOfLower.Divide(divideCount);
				upper = shapeOfPassLower.Divide(divideCount);
				PointArray lowerPass = shapeOfPassUpper.Divide(divideCount);
				PointArray upperPass = shapeOfUpper.Divide(divideCount);
				ShadingItem item = new ShadingItem();
				item.Color = CGColor;
				item.AlphaType = ShadingAlphaType;
				Int32 faceCount;
				normal = Math.Point.Empty;
				item.AddVertex(lower, normal);
				// faceCount counts ring copies, not bands. For example, both straights give 6
				// copies at 0, vc, 2vc, 3vc, 4vc, 5vc and ((6−1)>>1)+1 = 3 bands starting at 0,
				// 2vc and 4vc. No straights give 2 copies and one band.
				faceCount = 0;
				if(StraightOfLower != 0) {
					normal = Math.Point.Empty;
					item.AddVertex(upper, normal);
					normal = Math.Point.Empty;
					item.AddVertex(upper, normal);
					faceCount = 2;
				}
				if(StraightOfUpper != 0) {
					normal = Math.Point.Empty;
					item.AddVertex(lowerPass, normal);
					normal = Math.Point.Empty;
					item.AddVertex(lowerPass, normal);
					faceCount = faceCount + 2;
				}
				normal = Math.Point.Empty;
				item.AddVertex(upperPass, normal);
				faceCount = faceCount + 2;
				if(faceCount > 0) {
					Int16 divideCountShort = (Int16)divideCount;
					Int32 lowerPointIndex;
					Int32 faceWork;
					Int32 loopCount;
					lowerPointIndex = 0;
					faceWork = divideCount * 2;
					loopCount = (Int32)((faceCount - 1 >> 1) + 1);
					Int32 loopIndex;
					loopIndex = 0;
					if(0 < loopCount) {
						do {
							item.AddTriangleLoop((Int16)lowerPointIndex, (Int16)(lowerPointIndex + divideCount), divideCountShort);
							lowerPointIndex = lowerPointIndex + faceWork;
							loopIndex = loopIndex + 1;
						} while (loopIndex < loopCount);
					}
				}
				// Pass edge lines get yet another copy of their ring, appended at the current
				// vertex count and drawn as a closed line loop.
				if(HideEdgeLineOfPassLower == false && StraightOfLower != 0) {
					Int32 startIndex = item.VertexCount;
					normal = Math.Point.Empty;
					item.AddVertex(upper, normal);
					item.AddLineLoop((Int16)startIndex, (Int16)divideCount);
				}
				if(HideEdgeLineOfPassUpper == false && StraightOfUpper != 0) {
					Int32 startIndex = item.VertexCount;
					normal = Math.Point.Empty;
					item.AddVertex(lowerPass, normal);
					item.AddLineLoop((Int16)startIndex, (Int16)divideCount);
				}
				if(HideShapeOfLower == false) {
					// The lower cap is added with its normal reversed so it points away from the
					// body; the upper cap keeps the circle's own normal.
					Math.Circle create = ShapeOfLower;
					create.Normal.Reverse();
					item.AddPrimitive(create, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType), divideCount);
				}
				if(HideShapeOfUpper == false) {
					Math.Circle create = ShapeOfUpper;
					item.AddPrimitive(create, createSettings.get_CreateEdgeLine(shadingEntity.MaterialType), divideCount);
				}
				item.ReCalcNormal(true);
				shadingEntity.Add(item);
			}
		}

		/// <summary>
		/// Converts the solid into flat primitives using untransformed circles. It returns an empty
		/// list when the bounding box lies entirely inside the explode range. Lines and hatch come
		/// from PrimitiveCreator lists, and each created primitive is exploded again and inherits
		/// HL_NoneHiddenLine.
		/// </summary>
		public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData) {
			PrimitiveList list = new PrimitiveList();
			Box boundingBox = GetBoundingBox();
			if(explode2DSettings.Range.Contains3D(boundingBox) != Math.Rectangle.ContainsRes.Inside) {
				Math.Mesh apartMesh = null;
				PrimitiveCreator creator;
				if(NoneShowPart == false && HideShowPart == false && explode2DSettings.PaintOnly == false) {
					if(explode2DSettings.FinishedHiddenLine == false || this.HL_NoneHiddenLine == true) {
						creator = new PrimitiveCreator();
						creator.PenColor = PenColor;
						creator.PenWidth = PenWidth;
						creator.PenPattern = PenPattern;
						Math.Circle passUpper = ShapeOfPassUpper;
						Math.Circle passLower = ShapeOfPassLower;
						Math.Circle upper = ShapeOfUpper;
						AddDrawItemTo(creator, null, ShapeOfLower, upper, passLower, passUpper, true, ref apartMesh);
						foreach(Primitive line in creator.List) {
							line.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
							list.AddRange(line.Explode2D(explode2DSettings, null));
						}
						if(HatchStyle != 0) {
							Single hatchStylePitch = HatchPitch;
							HatchStyle style = Application.HatchStyles.GetHatchStyle(HatchStyle, hatchStylePitch);
							if(style != null) {
								PrimitiveCreator crossLineCreator = new PrimitiveCreator();
								crossLineCreator.PenColor = PenColor;
								crossLineCreator.PenWidth = (Int16)Primitive.GetDrawingHatchPenWidth(style, HatchWidth);
								crossLineCreator.PenPattern = 1;
								if(HideShapeOfLower == false && ShapeOfLower.Normal.Z <= -0.001) {
									crossLineCreator.AddHatch(ShapeOfLower, style);
								}
								if(HideShapeOfUpper == false && ShapeOfUpper.Normal.Z >= 0.001) {
									crossLineCreator.AddHatch(ShapeOfUpper, style);
								}
								if(apartMesh == null) {
									passUpper = ShapeOfPassUpper;
									passLower = ShapeOfPassLower;
									upper = ShapeOfUpper;
									apartMesh = CreateMeshSideFace(ShapeOfLower, upper, passLower, passUpper,
										HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
										StraightOfLower, StraightOfUpper);
								}
								crossLineCreator.AddHatch(apartMesh, style);
								foreach(Primitive line in crossLineCreator.List) {
									line.HL_NoneHiddenLine = this.HL_NoneHiddenLine;
									list.AddRange(line.Explode2D(explode2DSettings, null));
								}
							}
						}
					}
				}
				// Paint is produced when painting is not suppressed or this primitive always
				// paints. In paint-only mode, primitives that always paint are skipped here.
				if(ShowPaint && (explode2DSettings.NonePaint == false || this.AlwaysPaint == true)) {
					if(explode2DSettings.PaintOnly == false || this.AlwaysPaint == false) {
						creator = new PrimitiveCreator();
						creator.PenColor = PenColor;
						creator.AlphaPaint = AlphaPaint;
						creator.AlwaysPaint = this.AlwaysPaint;
						if(HideShapeOfLower == false && ShapeOfLower.Normal.Z <= -0.001) {
							creator.AddPaint(ShapeOfLower);
						}
						if(HideShapeOfUpper == false && ShapeOfUpper.Normal.Z >= 0.001) {
							creator.AddPaint(ShapeOfUpper);
						}
						if(apartMesh == null) {
							Math.Circle passUpper = ShapeOfPassUpper;
							Math.Circle passLower = ShapeOfPassLower;
							Math.Circle upper = ShapeOfUpper;
							apartMesh = CreateMeshSideFace(ShapeOfLower, upper, passLower, passUpper,
								HideShapeOfLower, HideShapeOfUpper, HideEdgeLineOfPassLower, HideEdgeLineOfPassUpper,
								StraightOfLower, StraightOfUpper);
						}
						if(apartMesh != null) {
							creator.AddPaint(apartMesh);
						}
						foreach(Primitive line in creator.List) {
							list.AddRange(line.Explode2D(explode2DSettings, null));
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Snap points for each ring: its centre, the four get_Edge points and the four
		/// 45°-diagonal points (45, 135, 225, 315). Pass rings are included only when their
		/// straight length is non-zero. The midpoint of the two end centres is added, and finally
		/// each ring as a line snap.
		/// </summary>
		public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface) {
			Int32 i;
			Math.Point p0;
			Math.Point temp;
			searchPoints.AddPrimitivePoint(ShapeOfLower.Center, drawingSurface);
			i = 0;
			do {
				p0 = ShapeOfLower.get_Edge(i);
				searchPoints.AddPrimitivePoint(p0, drawingSurface);
				i = i + 1;
			} while (i < 4);
			i = 0;
			do {
				temp = ShapeOfLower.GetPointInCircumference(i * 90 + 45);
				searchPoints.AddPrimitivePoint(temp, drawingSurface);
				i = i + 1;
			} while (i < 4);
			Math.Circle pShape = ShapeOfUpper;
			searchPoints.AddPrimitivePoint(pShape.Center, drawingSurface);
			i = 0;
			do {
				temp = ShapeOfUpper.get_Edge(i);
				searchPoints.AddPrimitivePoint(temp, drawingSurface);
				i = i + 1;
			} while (i < 4);
			i = 0;
			do {
				temp = ShapeOfUpper.GetPointInCircumference(i * 90 + 45);
				searchPoints.AddPrimitivePoint(temp, drawingSurface);
				i = i + 1;
			} while (i < 4);
			if(StraightOfLower != 0) {
				pShape = ShapeOfPassLower;
				searchPoints.AddPrimitivePoint(pShape.Center, drawingSurface);
				i = 0;
				do {
					temp = ShapeOfPassLower.get_Edge(i);
					searchPoints.AddPrimitivePoint(temp, drawingSurface);
					i = i + 1;
				} while (i < 4);
				i = 0;
				do {
					temp = ShapeOfPassLower.GetPointInCircumference(i * 90 + 45);
					searchPoints.AddPrimitivePoint(temp, drawingSurface);
					i = i + 1;
				} while (i < 4);
			}
			if(StraightOfUpper != 0) {
				pShape = ShapeOfPassUpper;
				searchPoints.AddPrimitivePoint(pShape.Center, drawingSurface);
				i = 0;
				do {
					temp = ShapeOfPassUpper.get_Edge(i);
					searchPoints.AddPrimitivePoint(temp, drawingSurface);
					i = i + 1;
				} while (i < 4);
				i = 0;
				do {
					temp = ShapeOfPassUpper.GetPointInCircumference(i * 90 + 45);
					searchPoints.AddPrimitivePoint(temp, drawingSurface);
					i = i + 1;
				} while (i < 4);
			}
			pShape = ShapeOfUpper;
			temp = (ShapeOfLower.Center + pShape.Center) * 0.5;
			searchPoints.AddPrimitivePoint(temp, drawingSurface);
			searchPoints.AddPrimitiveLine(ShapeOfLower, drawingSurface);
			pShape = ShapeOfUpper;
			searchPoints.AddPrimitiveLine(pShape, drawingSurface);
			if(StraightOfLower != 0) {
				pShape = ShapeOfPassLower;
				searchPoints.AddPrimitiveLine(pShape, drawingSurface);
			}
			if(StraightOfUpper != 0) {
				pShape = ShapeOfPassUpper;
				searchPoints.AddPrimitiveLine(pShape, drawingSurface);
			}
		}

		/// <summary>
		/// Moving or rotating ShapeOfLower carries every derived circle with it, because the
		/// offsets are stored in that circle's own frame.
		/// </summary>
		public override void Move(Math.Point vector) {
			ShapeOfLower.Move(vector);
		}

		public override void Rotate(Matrix mat) {
			ShapeOfLower.Rotate(mat);
		}

		/// <summary>
		/// Every length field is scaled along with the lower circle, so the derived circles keep
		/// their proportions.
		/// </summary>
		public override void Scale(Double scale) {
			ShapeOfLower.Scale(scale);
			RadiusOfUpper = RadiusOfUpper * scale;
			OffsetOfXVector = OffsetOfXVector * scale;
			OffsetOfYVector = OffsetOfYVector * scale;
			Depth = Depth * scale;
			StraightOfUpper = StraightOfUpper * scale;
			StraightOfLower = StraightOfLower * scale;
		}

		public override void Reverse(Boolean x, Boolean y, Boolean z) {
			ShapeOfLower.Reverse(x, y, z);
			// Ends true when an odd number of axes are flipped. For example, x and y together
			// leave it false, while x alone or all three leave it true. In that case
			// OffsetOfYVector is negated.
			Boolean neverMirror = false;
			if(x) {
				neverMirror = true;
			}
			if(y) {
				neverMirror = !neverMirror;
			}
			if(z) {
				neverMirror = !neverMirror;
			}
			if(neverMirror) {
				OffsetOfYVector = -OffsetOfYVector;
			}
		}

		/// <summary>
		/// Bounds the four get_Edge points of each end after mapping them into the lower circle's
		/// plane frame. The sorted arrays hold the extreme coordinates at index 0 and Count − 1,
		/// and these give the width, height and depth.
		/// </summary>
		public override Box GetBoundingBox() {
			Math.Point p;
			PointArray xAxis;
			PointArray yAxis;
			PointArray zAxis;
			Int32 i;
			Matrix mat = Matrix.ToPlane(ShapeOfLower.Normal, ShapeOfLower.Vector);
			xAxis = new PointArray();
			yAxis = new PointArray();
			zAxis = new PointArray();
			i = 0;
			do {
				p = ShapeOfLower.get_Edge(i) * mat;
				xAxis.AddXSort(p);
				yAxis.AddYSort(p);
				zAxis.AddZSort(p);
				Math.Circle pShape = ShapeOfUpper;
				p = pShape.get_Edge(i) * mat;
				xAxis.AddXSort(p);
				yAxis.AddYSort(p);
				zAxis.AddZSort(p);
				i = i + 1;
			} while (i < 4);
			Box boundBox = new Box();
			boundBox.Normal = ShapeOfLower.Normal;
			boundBox.Vector = ShapeOfLower.Vector;
			boundBox.Width = System.Math.Abs(xAxis[0].X - xAxis[xAxis.Count - 1].X);
			boundBox.Height = System.Math.Abs(yAxis[0].Y - yAxis[yAxis.Count - 1].Y);
			boundBox.Depth = System.Math.Abs(zAxis[0].Z - zAxis[zAxis.Count - 1].Z);
			// The centre starts at lower edge 3 and is moved along the normal to the zAxis[0]
			// level. Along X it moves by half of (xFirst − x0) plus half of (xLast − x0), which
			// lands at the X midpoint. For example, first −10, last 30 and x0 −10 give 0 + 20, so
			// X is 10. Y is handled the same way.
			boundBox.Center = ShapeOfLower.get_Edge(3);
			Math.Point planePoint = boundBox.Center * mat;
			p = ShapeOfLower.Normal * (zAxis[0].Z - planePoint.Z);
			boundBox.Center += p;
			Double xOffset = planePoint.X;
			p = ShapeOfLower.Vector * ((xAxis[0].X - xOffset) * 0.5);
			boundBox.Center += p;
			p = ShapeOfLower.Vector * ((xAxis[xAxis.Count - 1].X - xOffset) * 0.5);
			boundBox.Center += p;
			Math.Point yOffsetPoint = ShapeOfLower.YVector;
			Double yOffset = planePoint.Y;
			p = yOffsetPoint * ((yAxis[0].Y - yOffset) * 0.5);
			boundBox.Center += p;
			p = ShapeOfLower.YVector * ((yAxis[yAxis.Count - 1].Y - yOffset) * 0.5);
			boundBox.Center += p;
			return boundBox;
		}

		/// <summary>
		/// Box for a sloped member. A normal parallel to Z returns the ordinary box, which also
		/// avoids a zero cross product below. Otherwise a clone's reference vector is turned to the
		/// in-plane direction with positive Z. Its offsets are re-expressed in that frame, so the
		/// clone keeps the same upper centre before its box is converted with
		/// GetSameBoxforBeamCase.
		/// </summary>
		public Box GetBeamBox() {
			if(ShapeOfLower.Normal.IsParallel(Math.Point.ZVector)) {
				return GetBoundingBox();
			}
			Math.Circle pShape = ShapeOfUpper;
			Math.Point revision;
			// Moving the upper centre back by Depth gives the point in the lower plane under the
			// upper centre. Its components along the clone's new axes become the clone's offsets.
			revision = pShape.Normal * Depth;
			pShape.Center -= revision;
			CylinderLean clone = (CylinderLean)Clone();
			Math.Point originalNormal = ShapeOfLower.Normal;
			Math.Point planeNormal = Math.Point.ZVector;
			Math.Point planeVector = Math.Point.Cross(originalNormal, planeNormal);
			Math.Point planeVector2 = planeVector.UnitVector();
			Math.Point planeNormal2 = Math.Point.Cross(originalNormal, planeVector2);
			Math.Point tempNormal = planeNormal2.UnitVector();
			if(tempNormal.Z < 0)
				tempNormal = -tempNormal;
			clone.ShapeOfLower.Vector = tempNormal;
			Math.Point tempPointX = pShape.Center - clone.ShapeOfLower.Center;
			clone.OffsetOfXVector = (Double)tempPointX.ComponentsOfVector(clone.ShapeOfLower.Vector);
			Math.Point uniteAxis = clone.ShapeOfLower.YVector;
			Math.Point tempPointY = pShape.Center - clone.ShapeOfLower.Center;
			clone.OffsetOfYVector = (Double)tempPointY.ComponentsOfVector(uniteAxis);
			Box beamBox = clone.GetBoundingBox();
			beamBox = beamBox.GetSameBoxforBeamCase(planeNormal);
			return beamBox;
		}

		public override void GetParameter(String targetName, SettingsProvider parameter) {
			parameter.SetValue<Int16>(targetName + "PenColor", PenColor);
			parameter.SetValue<Int16>(targetName + "PenWidth", PenWidth);
			parameter.SetValue<Int16>(targetName + "PenPattern", PenPattern);
			parameter.SetValue<Int16>(targetName + "HatchStyle", HatchStyle);
			parameter.SetValue<Single>(targetName + "HatchPitch", HatchPitch);
			parameter.SetValue<Int16>(targetName + "HatchWidth", HatchWidth);
			parameter.SetValue<UInt32>(targetName + "CGColor", CGColor);
			parameter.SetValue(targetName + "HideShapeOfLower", HideShapeOfLower);
			parameter.SetValue(targetName + "HideShapeOfUpper", HideShapeOfUpper);
			parameter.SetValue(targetName + "HideEdgeLineOfPassLower", HideEdgeLineOfPassLower);
			parameter.SetValue(targetName + "HideEdgeLineOfPassUpper", HideEdgeLineOfPassUpper);
			parameter.SetValue<Math.Point>(targetName + "Center", ShapeOfLower.Center);
			parameter.SetValue<Math.Point>(targetName + "Normal", ShapeOfLower.Normal);
			parameter.SetValue<Math.Point>(targetName + "Vector", ShapeOfLower.Vector);
			parameter.SetValue<Double>(targetName + "Radius", ShapeOfLower.Radius);
			parameter.SetValue<Double>(targetName + "RadiusOfUpper", RadiusOfUpper);
			parameter.SetValue<Double>(targetName + "OffsetOfXVector", OffsetOfXVector);
			parameter.SetValue<Double>(targetName + "OffsetOfYVector", OffsetOfYVector);
			parameter.SetValue<Double>(targetName + "Depth", Depth);
			parameter.SetValue<Double>(targetName + "StraightOfUpper", StraightOfUpper);
			parameter.SetValue<Double>(targetName + "StraightOfLower", StraightOfLower);
		}

		/// <summary>
		/// Reads every key GetParameter writes, plus the older edge-line keys. The pass-edge flags
		/// can therefore come from either naming.
		/// </summary>
		public override void SetParameter(String targetName, SettingsProvider parameter) {
			parameter.GetValue(targetName + "PenColor", ref PenColor);
			parameter.GetValue(targetName + "PenWidth", ref PenWidth);
			parameter.GetValue(targetName + "PenPattern", ref PenPattern);
			parameter.GetValue(targetName + "HatchStyle", ref HatchStyle);
			parameter.GetValue(targetName + "HatchPitch", ref HatchPitch);
			parameter.GetValue(targetName + "HatchWidth", ref HatchWidth);
			parameter.GetValue(targetName + "CGColor", ref CGColor);
			parameter.GetValue(targetName + "HideShapeOfLower", ref HideShapeOfLower);
			parameter.GetValue(targetName + "HideShapeOfUpper", ref HideShapeOfUpper);
			// The older HideEdgeLineOfLower / HideEdgeLineOfUpper keys are still read; the keys
			// GetParameter writes (HideEdgeLineOfPassLower / HideEdgeLineOfPassUpper) are read
			// after them.
			parameter.GetValue(targetName + "HideEdgeLineOfLower", ref HideEdgeLineOfPassLower);
			parameter.GetValue(targetName + "HideEdgeLineOfUpper", ref HideEdgeLineOfPassUpper);
			parameter.GetValue(targetName + "HideEdgeLineOfPassLower", ref HideEdgeLineOfPassLower);
			parameter.GetValue(targetName + "HideEdgeLineOfPassUpper", ref HideEdgeLineOfPassUpper);
			parameter.GetValue(targetName + "Center", ref ShapeOfLower.Center);
			parameter.GetValue(targetName + "Normal", ref ShapeOfLower.Normal);
			parameter.GetValue(targetName + "Vector", ref ShapeOfLower.Vector);
			parameter.GetValue(targetName + "Radius", ref ShapeOfLower.Radius);
			parameter.GetValue(targetName + "RadiusOfUpper", ref RadiusOfUpper);
			parameter.GetValue(targetName + "OffsetOfXVector", ref OffsetOfXVector);
			parameter.GetValue(targetName + "OffsetOfYVector", ref OffsetOfYVector);
			parameter.GetValue(targetName + "Depth", ref Depth);
			parameter.GetValue(targetName + "StraightOfUpper", ref StraightOfUpper);
			parameter.GetValue(targetName + "StraightOfLower", ref StraightOfLower);
		}

		public override void GetParametricPointParameter(String targetName, SettingsProvider parameter) {
			parameter.SetValue<Math.Point>(targetName + "Center", ShapeOfLower.Center);
		}

		/// <summary>
		/// Reports the parameters that a drag along the chosen axis edits. Y gives the Y offset, XY
		/// gives both radii, and Z gives depth and both straight lengths. Any other nearest axis
		/// writes nothing.
		/// </summary>
		public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, String targetName, SettingsProvider parameter) {
			Math.Point[] vectorParameterAxis = new Math.Point[3];
			vectorParameterAxis[0] = ShapeOfLower.Vector;
			vectorParameterAxis[1] = ShapeOfLower.YVector;
			vectorParameterAxis[2] = ShapeOfLower.Normal;
			ParameterAxis near = GetNearAxis(axis, vectorBaseAxis, vectorParameterAxis);
			switch(near) {
				case ParameterAxis.Y: {
						Double offsetOfYVector = OffsetOfYVector;
						parameter.SetValue<Double>(targetName + "OffsetOfYVector", offsetOfYVector);
					}
					break;
				case ParameterAxis.XY: {
						Double radius = ShapeOfLower.Radius;
						parameter.SetValue<Double>(targetName + "Radius", radius);
						Double radiusOfUpper = RadiusOfUpper;
						parameter.SetValue<Double>(targetName + "RadiusOfUpper", radiusOfUpper);
					}
					break;
				case ParameterAxis.Z: {
						Double depth = Depth;
						parameter.SetValue<Double>(targetName + "Depth", depth);
						Double straightOfUpper = StraightOfUpper;
						parameter.SetValue<Double>(targetName + "StraightOfUpper", straightOfUpper);
						Double straightOfLower = StraightOfLower;
						parameter.SetValue<Double>(targetName + "StraightOfLower", straightOfLower);
					}
					break;
			}
		}

		public override Int16 GetPenColor() {
			return PenColor;
		}

		public override Int16 GetPenWidth() {
			return PenWidth;
		}

		public override Int16 GetPenPattern() {
			return PenPattern;
		}

		public override Int16 GetHatchStyle() {
			return HatchStyle;
		}

		public override Single GetHatchPitch() {
			return HatchPitch;
		}

		public override Int16 GetHatchWidth() {
			return HatchWidth;
		}

		public override UInt32 GetCGColor() {
			return CGColor;
		}

		public override void SetPenColor(Int16 penColor) {
			PenColor = penColor;
		}

		public override void SetPenWidth(Int16 penWidth) {
			PenWidth = penWidth;
		}

		public override void SetPenPattern(Int16 penPattern) {
			PenPattern = penPattern;
		}

		public override void SetHatchStyle(Int16 hatchStyle) {
			HatchStyle = hatchStyle;
		}

		public override void SetHatchPitch(Single hatchPitch) {
			HatchPitch = hatchPitch;
		}

		public override void SetHatchWidth(Int16 hatchWidth) {
			HatchWidth = hatchWidth;
		}

		public override void SetCGColor(uint cgColor) {
			CGColor = cgColor;
		}

		/// <summary>
		/// Exact comparisons: true only for an untapered, unleaning body. For example, radii of 10
		/// and 10.0000001 give false.
		/// </summary>
		public override Boolean IsIfcSweptShape() {
			if(this.RadiusOfUpper == this.ShapeOfLower.Radius && this.OffsetOfXVector == 0 && this.OffsetOfYVector == 0)
				return true;
			return false;
		}

		/// <summary>
		/// True when either radius or the depth is under 0.1.
		/// </summary>
		public override Boolean IsIfcSurfaceModelShape() {
			if(this.ShapeOfLower.Radius < 0.1 || this.RadiusOfUpper < 0.1 || this.Depth < 0.1)
				return true;
			return false;
		}

		public override Math.Point GetBasePoint() {
			return this.ShapeOfLower.Center;
		}

		/// <summary>
		/// Compares geometry only, with the lower circle through Circle.IsNear and each length
		/// within epsilon. Pen, hatch, colour and hide flags are ignored, and any other primitive
		/// type is not near.
		/// </summary>
		public override Boolean IsNear(Primitive primitive, Double epsilon) {
			CylinderLean cylinder = primitive as CylinderLean;
			if(cylinder == null)
				return false;
			if(this.ShapeOfLower.IsNear(cylinder.ShapeOfLower, epsilon) == false)
				return false;
			if(Calc.IsNearValue(this.RadiusOfUpper, cylinder.RadiusOfUpper, epsilon) == false)
				return false;
			if(Calc.IsNearValue(this.OffsetOfXVector, cylinder.OffsetOfXVector, epsilon) == false)
				return false;
			if(Calc.IsNearValue(this.OffsetOfYVector, cylinder.OffsetOfYVector, epsilon) == false)
				return false;
			if(Calc.IsNearValue(this.Depth, cylinder.Depth, epsilon) == false)
				return false;
			if(Calc.IsNearValue(this.StraightOfLower, cylinder.StraightOfLower, epsilon) == false)
				return false;
			if(Calc.IsNearValue(this.StraightOfUpper, cylinder.StraightOfUpper, epsilon) == false)
				return false;
			return true;
		}
	}
}
