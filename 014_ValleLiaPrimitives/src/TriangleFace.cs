/*
 * Stores a 3D triangle with its pen, hatch, shading colour and per-edge visibility flags, and
 * turns it into the other forms the program needs. These forms are screen drawing items,
 * hidden-line meshes, shading triangles, exploded 2D primitives, snap points and bounding shapes.
 * Each of the three edges runs from vertex n to vertex n+1 (wrapping to 0), and HideLineN applies
 * to edge n. Every output path splits the edges into visible ones, joined into polylines where
 * they are adjacent, and hidden ones, drawn as separate lines. Read/Write and Get/SetParameter
 * save and restore the same values under the same name suffixes.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Primitives {
	[Serializable]
	public class TriangleFace : Primitive {
		/// <summary>
		/// Palette index for the pen: Read looks it up in Application.Colors when no CGColor value
		/// is stored. It also colours hatch lines and fills.
		/// </summary>
		public short PenColor;
		public short PenWidth;
		public short PenPattern;
		/// <summary>
		/// Zero means no hatch; any other value is looked up together with HatchPitch in
		/// Application.HatchStyles.
		/// </summary>
		public short HatchStyle;
		public float HatchPitch;
		public short HatchWidth;
		/// <summary>
		/// Packed ARGB colour used only for shading. Read derives it from the PenColor palette
		/// entry when the value is absent.
		/// </summary>
		public uint  CGColor;
		public Triangle Shape;
		/// <summary>
		/// When true, edge 0 (vertex 0 to vertex 1) is emitted as a hidden line instead of a
		/// visible one. HideLine1 covers edge 1→2 and HideLine2 covers edge 2→0.
		/// </summary>
		public bool HideLine0;
		public bool HideLine1;
		public bool HideLine2;

		/// <summary>
		/// Length of edge 0, the distance from vertex 0 to vertex 1. Length1 measures edge 1→2 and
		/// Length2 measures edge 2→0, matching the HideLine numbering.
		/// </summary>
		public double Length0 {
			get {
				double resultValue;

				var p2 = Shape.get_Edge( 1 );
				var p1 = Shape.get_Edge( 0 );
				resultValue = p1.Distance( p2 );

				// Keeps this instance reachable until the distance has been computed.
				GC.KeepAlive( this );

				return resultValue;
			}
		}

		public double Length1 {
			get {
				double resultValue;

				var p2 = Shape.get_Edge( 2 );
				var p1 = Shape.get_Edge( 1 );
				resultValue = p1.Distance( p2 );

				GC.KeepAlive( this );

				return resultValue;
			}
		}

		public double Length2 {
			get {
				double resultValue;

				var p2 = Shape.get_Edge( 0 );
				var p1 = Shape.get_Edge( 2 );
				resultValue = p1.Distance( p2 );

				GC.KeepAlive( this );

				return resultValue;
			}
		}

		public override bool Is2D {
			get {
				return false;
			}
		}

		/// <summary>
		/// The divide setting is ignored: a flat triangle needs no subdivision, so the result is
		/// always the zero-gap single triangle.
		/// </summary>
		public override Math.Mesh CreateMesh( DivideSetting divideSetting ) {
			return CreateMesh( Shape, 0.0 );
		}

		/// <summary>
		/// With gap 0 the mesh holds the three vertices and two faces. With a positive gap it adds
		/// an edge band for each edge from Line.GetGapRange, then a copy of the triangle shifted
		/// +gap along the normal, then a copy shifted −gap. Example: base point z = 0, normal +Z,
		/// gap 0.5 gives copies at z = 0.5 and z = −0.5.
		/// </summary>
		public static Math.Mesh CreateMesh( Triangle shape, double gap ) {
			var mesh = new Math.Mesh();

			if ( gap == 0.0 ) {
				var sp = ( PointF )shape.get_Edge( 0 );
				mesh.AddVertex( sp );
				var ep = ( PointF )shape.get_Edge( 1 );
				mesh.AddVertex( ep );
				var mp = ( PointF )shape.get_Edge( 2 );
				mesh.AddVertex( mp );
				// The same triangle is added in both vertex orders, so the mesh has a face of each
				// winding. The fourth index repeats the third.
				mesh.AddFace( 0, 1, 2, 2 );
				mesh.AddFace( 2, 1, 0, 0 );
			} else {
				var gapf = ( float )gap;

				// Walks i = 0, 1, 2, pairing vertex i with vertex i+1. The face is added only when
				// GetGapRange returns true after filling the four points.
				for ( int i = 0, j; i < 3; i = j ) {
					var pp = new PointF[ 4 ];
					j = i + 1;
					var ep = shape.get_Edge( j );
					var mp = new PointF( ep );
					var sp = shape.get_Edge( i );
					var ep2 = new PointF( sp );

					if ( Line.GetGapRange( ep2, mp, gapf, pp ) == true )
						mesh.AddVertexAndFace( pp );
				}

				var v = shape.Normal * gap;
				shape.BasePoint += v;
				var p0 = ( PointF )shape.get_Edge( 0 );
				mesh.AddVertex( p0 );
				var p1 = ( PointF )shape.get_Edge( 1 );
				mesh.AddVertex( p1 );
				var p2 = ( PointF )shape.get_Edge( 2 );
				mesh.AddVertex( p2 );
				mesh.AddFace( 0, 1, 2, 2 );
				mesh.AddFace( 2, 1, 0, 0 );

				// Subtracting twice the gap undoes the earlier +gap shift and moves the same
				// distance past the original plane, so the second copy lies gap below it.
				v = shape.Normal * ( gap * 2.0 );
				shape.BasePoint -= v;
				var p5 = ( PointF )shape.get_Edge( 0 );
				mesh.AddVertex( p5 );
				var p4 = ( PointF )shape.get_Edge( 1 );
				mesh.AddVertex( p4 );
				var p3 = ( PointF )shape.get_Edge( 2 );
				mesh.AddVertex( p3 );
				mesh.AddFace( 3, 4, 5, 5 );
				mesh.AddFace( 5, 4, 3, 3 );
				mesh.AddFace( 0, 1, 4, 3 );
				mesh.AddFace( 1, 2, 5, 4 );
				mesh.AddFace( 2, 0, 3, 5 );
			}

			return mesh;
		}

		/// <summary>
		/// The clone starts empty and takes every value through Copy, so fields added to Copy reach
		/// clones automatically.
		/// </summary>
		public override Primitive Clone() {
			var clone = new TriangleFace();

			clone.Copy( this );

			return clone;
		}

		/// <summary>
		/// Base fields are copied first. If the source is not a TriangleFace, only those base
		/// fields change and this face's own fields keep their values.
		/// </summary>
		public override void Copy( Primitive sourcePrimitive ) {
			base.Copy( sourcePrimitive );

			var sourceFace = sourcePrimitive as TriangleFace;

			if ( sourceFace != null ) {
				PenColor = sourceFace.PenColor;
				PenWidth = sourceFace.PenWidth;
				PenPattern = sourceFace.PenPattern;
				HatchStyle = sourceFace.HatchStyle;
				HatchPitch = sourceFace.HatchPitch;
				HatchWidth = sourceFace.HatchWidth;
				CGColor = sourceFace.CGColor;
				Shape = sourceFace.Shape;
				HideLine0 = sourceFace.HideLine0;
				HideLine1 = sourceFace.HideLine1;
				HideLine2 = sourceFace.HideLine2;
			}
		}

		public override void Read( DictionaryReader reader, string key ) {
			base.Read( reader, key );
			byte flags = 0;
			reader.ReadInt16( key + "PenColor", ref PenColor );
			reader.ReadInt16( key + "PenWidth", ref PenWidth );
			reader.ReadInt16( key + "PenPattern", ref PenPattern );
			reader.ReadInt16( key + "HatchStyle", ref HatchStyle );
			reader.ReadSingle( key + "HatchPitch", ref HatchPitch );
			reader.ReadInt16( key + "HatchWidth", ref HatchWidth );

			// When no stored CGColor is found, the shading colour is rebuilt from the pen's
			// palette entry as ARGB. If PenColor is not a valid palette index, the colour is 0.
			if ( reader.ReadUInt32( key + "CGColor", ref CGColor ) == false ) {
				int int32Value = PenColor;

				if ( Application.Colors.IsEnableIndex( int32Value ) ) {
					int32Value = PenColor;
					CGColor = ( uint )Application.Colors[ int32Value ].Color.ToArgb();
				} else {
					CGColor = 0;
				}
			}

			reader.ReadPoint( key + "BasePoint", ref Shape.BasePoint );
			reader.ReadVector( key + "Normal", ref Shape.Normal );
			reader.ReadVector( key + "Vector", ref Shape.Vector );
			reader.ReadDouble( key + "OffsetX2", ref Shape.OffsetX2 );
			reader.ReadDouble( key + "OffsetY2", ref Shape.OffsetY2 );
			reader.ReadDouble( key + "OffsetX3", ref Shape.OffsetX3 );
			reader.ReadDouble( key + "OffsetY3", ref Shape.OffsetY3 );
			// The three hide flags share one byte, using bit 0 for edge 0, bit 1 for edge 1 and
			// bit 2 for edge 2. Example: a stored 5 sets HideLine0 and HideLine2 and clears
			// HideLine1.
			reader.ReadByte( key + "HideShapeBits", ref flags );
			HideLine0 = ( flags & 1 ) != 0;
			HideLine1 = ( ( flags & 2 ) >> 1 ) != 0;
			HideLine2 = ( ( flags & 4 ) >> 2 ) != 0;
		}

		public override void Write( DictionaryWriter writer, string key ) {
			base.Write( writer, key );
			byte flags = 0;
			// Packs the flags with the same bit layout that Read unpacks. For example, HideLine1
			// alone gives 2.
			flags = ( byte )( ( HideLine0 == false ) ? 0 : 1 );
			if ( HideLine1 == true )
				flags |= 2;
			if ( HideLine2 == true )
				flags |= 4;
			short int16Value = PenColor;
			writer.WriteInt16( key + "PenColor", int16Value );
			int16Value = PenWidth;
			writer.WriteInt16( key + "PenWidth", int16Value );
			int16Value = PenPattern;
			writer.WriteInt16( key + "PenPattern", int16Value );
			int16Value = HatchStyle;
			writer.WriteInt16( key + "HatchStyle", int16Value );
			float singleValue = HatchPitch;
			writer.WriteSingle( key + "HatchPitch", singleValue );
			int16Value = HatchWidth;
			writer.WriteInt16( key + "HatchWidth", int16Value );
			uint uInt32Value = CGColor;
			writer.WriteUInt32( key + "CGColor", uInt32Value );
			writer.WritePoint( key + "BasePoint", Shape.BasePoint );
			writer.WriteVector( key + "Normal", Shape.Normal );
			writer.WriteVector( key + "Vector", Shape.Vector );
			double dy = Shape.OffsetX2;
			writer.WriteDouble( key + "OffsetX2", dy );
			dy = Shape.OffsetY2;
			writer.WriteDouble( key + "OffsetY2", dy );
			dy = Shape.OffsetX3;
			writer.WriteDouble( key + "OffsetX3", dy );
			dy = Shape.OffsetY3;
			writer.WriteDouble( key + "OffsetY3", dy );
			writer.WriteByte( key + "HideShapeBits", flags );
		}

		/// <summary>
		/// Works on a copy of Shape rotated and scaled into the surface's frame; the surface offset
		/// is not applied here. Visible edges and the hatch go into one set of items, hidden edges
		/// into an item marked Hide, and the fill into a FillItem.
		/// </summary>
		public override void AddDrawItemsToDrawEntity( DrawEntity drawEntity, IDrawingSurface drawingSurface ) {
			var shape = Shape;

			if ( drawingSurface != null ) {
				var matrix = drawingSurface.TransformMatrix;
				shape *= matrix;        //回転行列
				shape *= drawingSurface.TransformScale;
			}

			var pointArray = shape.GetEdgePointArray();

			if ( NoneShowPart == false ) {
				// Visible output is produced while hidden-line processing is unfinished, or when
				// this face opts out of it, or when it is shown as hidden.
				if ( drawEntity.FinishedHiddenLine == false || HL_NoneHiddenLine == true || HideShowPart == true ) {
					if ( HideLine0 == false || HideLine1 == false || HideLine2 == false ) {
						var gdiItem = new GdiItem();
						gdiItem.Hide = HideShowPart;
						gdiItem.PenColor = PenColor;
						gdiItem.PenWidth = PenWidth;
						gdiItem.PenPattern = PenPattern;
						bool hideLine0 = HideLine0;

						// With all edges visible the outline is one closed polyline. If exactly
						// one edge is hidden, the other two are adjacent, so they form an open
						// three-point polyline that starts after the hidden edge. Example: only
						// HideLine0 set gives 1→2→0. With two edges hidden, the else branch draws
						// the single visible edge as a line.
						if ( hideLine0 == false && HideLine1 == false && HideLine2 == false ) {
							gdiItem.AddPolyline( pointArray, true );
						} else if ( hideLine0 == false && HideLine1 == false ) {
							var pa = new PointArray();
							pa.Add( pointArray[ 0 ] );
							pa.Add( pointArray[ 1 ] );
							pa.Add( pointArray[ 2 ] );
							gdiItem.AddPolyline( pa, false );
						} else if ( HideLine1 == false && HideLine2 == false ) {
							var pa = new PointArray();
							pa.Add( pointArray[ 1 ] );
							pa.Add( pointArray[ 2 ] );
							pa.Add( pointArray[ 0 ] );
							gdiItem.AddPolyline( pa, false );
						} else if ( HideLine2 == false && hideLine0 == false ) {
							var pa = new PointArray();
							pa.Add( pointArray[ 2 ] );
							pa.Add( pointArray[ 0 ] );
							pa.Add( pointArray[ 1 ] );
							gdiItem.AddPolyline( pa, false );
						} else {
							if ( hideLine0 == false )
								gdiItem.AddLine( pointArray[ 0 ], pointArray[ 1 ] );

							if ( HideLine1 == false )
								gdiItem.AddLine( pointArray[ 1 ], pointArray[ 2 ] );

							if ( HideLine2 == false )
								gdiItem.AddLine( pointArray[ 2 ], pointArray[ 0 ] );
						}

						drawEntity.AddGdiItem( gdiItem );
					}

					short hatchStyle = HatchStyle;

					if ( hatchStyle != 0 ) {
						var drawingHatch = Application.HatchStyles.GetHatchStyle( hatchStyle, HatchPitch );

						if ( drawingHatch != null ) {
							var gdiItem = new GdiItem();
							gdiItem.Hide = HideShowPart;
							gdiItem.PenColor = PenColor;
							// Hatch lines always use pen pattern 1, and their width comes from the
							// hatch definition combined with HatchWidth rather than PenWidth.
							gdiItem.PenWidth = ( short )GetDrawingHatchPenWidth( drawingHatch, HatchWidth );
							gdiItem.PenPattern = 1;
							gdiItem.AddHatch( pointArray, drawingHatch );
							drawEntity.AddGdiItem( gdiItem );
						}
					}
				}
			}

			// Hidden edges are always separate lines in an item with Hide forced true, independent
			// of HideShowPart.
			if ( NoneHidePart == false ) {
				if ( HideLine0 == true || HideLine1 == true || HideLine2 == true ) {
					var gdiItem = new GdiItem();
					gdiItem.Hide = true;
					gdiItem.PenColor = PenColor;
					gdiItem.PenWidth = PenWidth;
					gdiItem.PenPattern = PenPattern;

					if ( HideLine0 == true )
						gdiItem.AddLine( pointArray[ 0 ], pointArray[ 1 ] );

					if ( HideLine1 == true )
						gdiItem.AddLine( pointArray[ 1 ], pointArray[ 2 ] );

					if ( HideLine2 == true )
						gdiItem.AddLine( pointArray[ 2 ], pointArray[ 0 ] );

					drawEntity.AddGdiItem( gdiItem );
				}
			}

			if ( ShowPaint == true && drawEntity.NonePaint == false ) {
				// The fill is skipped when the transformed normal's Z is near zero, because the
				// triangle then projects onto the XY view as a line.
				if ( Calc.IsNearZero( shape.Normal.Z ) == false ) {
					var fillItem = new FillItem();
					fillItem.PenColor = PenColor;
					fillItem.Alpha = AlphaPaint;
					fillItem.Always = AlwaysPaint;
					fillItem.AddPolyline( pointArray, true );
					drawEntity.AddFillItem( fillItem );
				}
			}
		}

		/// <summary>
		/// Builds one HiddenEntityItem from the transformed triangle. The visible lines and hatch
		/// go into HiddenLines. The single preprocessed mesh is added to each mesh list whose
		/// opt-out flag is false. A separate gap mesh is added only when the entity's gap is
		/// positive.
		/// </summary>
		public override void AddHiddenItemsToHiddenEntity( HiddenEntity hiddenEntity, IDrawingSurface drawingSurface ) {
			var shape = Shape;

			if ( drawingSurface != null ) {
				var matrix = drawingSurface.TransformMatrix;
				shape *= matrix;        //回転行列
				shape *= drawingSurface.TransformScale;
			}

			var pointArray = shape.GetEdgePointArray();
			var item = new HiddenEntityItem();
			item.HiddenLineInEntity = ( HL_NotHiddenInEntity == false );
			item.Insulation = InsulationMesh;
			item.CrossLinePenColor = PenColor;
			item.CrossLinePenWidth = PenWidth;
			item.CrossLinePenPattern = PenPattern;
			// This one mesh object is shared by HideMeshes, CrossLineMeshes, HideMeshesInEntity
			// and CrossLineMeshesInEntity, so changing it affects every list that holds it.
			var hideMesh = CreateMesh( shape, 0.0 );

			//必要な事前のデータ処理
			hideMesh.DeleteBackFace();
			hideMesh.PurgeVertex();

			// Unlike the drawing path, lines are produced here only when the face is not shown as
			// hidden and takes part in hidden-line processing.
			if ( NoneShowPart == false && HideShowPart == false && HL_NoneHiddenLine == false && hiddenEntity.FinishedHiddenLine == false ) {
				if ( HideLine0 == false || HideLine1 == false || HideLine2 == false ) {
					var hiddenLine = new HiddenLine();
					hiddenLine.PenColor = PenColor;
					hiddenLine.PenWidth = PenWidth;
					hiddenLine.PenPattern = PenPattern;
					bool hideLine0 = HideLine0;

					// The edge grouping is the same as in AddDrawItemsToDrawEntity: closed
					// outline, open polyline after the single hidden edge, or separate lines.
					if ( hideLine0 == false && HideLine1 == false && HideLine2 == false ) {
						hiddenLine.AddPolyline( pointArray, true );
					} else if ( hideLine0 == false && HideLine1 == false ) {
						var pa = new PointArray();
						pa.Add( pointArray[ 0 ] );
						pa.Add( pointArray[ 1 ] );
						pa.Add( pointArray[ 2 ] );
						hiddenLine.AddPolyline( pa, false );
					} else if ( HideLine1 == false && HideLine2 == false ) {
						var pa = new PointArray();
						pa.Add( pointArray[ 1 ] );
						pa.Add( pointArray[ 2 ] );
						pa.Add( pointArray[ 0 ] );
						hiddenLine.AddPolyline( pa, false );
					} else if ( HideLine2 == false && hideLine0 == false ) {
						var pa = new PointArray();
						pa.Add( pointArray[ 2 ] );
						pa.Add( pointArray[ 0 ] );
						pa.Add( pointArray[ 1 ] );
						hiddenLine.AddPolyline( pa, false );
					} else {
						if ( hideLine0 == false )
							hiddenLine.AddLine( pointArray[ 0 ], pointArray[ 1 ] );

						if ( HideLine1 == false )
							hiddenLine.AddLine( pointArray[ 1 ], pointArray[ 2 ] );

						if ( HideLine2 == false )
							hiddenLine.AddLine( pointArray[ 2 ], pointArray[ 0 ] );
					}

					item.HiddenLines.Add( hiddenLine );
				}

				var hatchStyle = HatchStyle;

				if ( hatchStyle != 0 ) {
					var drawingHatch = Application.HatchStyles.GetHatchStyle( hatchStyle, HatchPitch );

					if ( drawingHatch != null ) {
						var hiddenLine = new HiddenLine();
						hiddenLine.PenColor = PenColor;
						hiddenLine.PenWidth = ( short )GetDrawingHatchPenWidth( drawingHatch, HatchWidth );
						hiddenLine.PenPattern = 1;
						hiddenLine.AddHatch( pointArray, drawingHatch );
						item.HiddenLines.Add( hiddenLine );
					}
				}
			}

			if ( HL_NoneHideMesh == false ) {
				item.HideMeshes.Add( hideMesh );

				if ( HL_NoneGapHideMesh == false ) {
					var gap = hiddenEntity.Gap;

					// A gap of zero or less adds no gap mesh, even though HideMeshes already got
					// the plain mesh.
					if ( gap > 0.0f ) {
						var gapMesh = CreateMesh( shape, gap );

						gapMesh.DeleteBackFace();
						gapMesh.PurgeVertex();
						item.GapHideMeshes.Add( gapMesh );
					}
				}
			}

			if ( HL_NoneCrossLineMesh == false )
				item.CrossLineMeshes.Add( hideMesh );

			if ( HL_NoneHideMeshInEntity == false )
				item.HideMeshesInEntity.Add( hideMesh );

			if ( HL_NoneCrossLineMeshInEntity == false )
				item.CrossLineMeshesInEntity.Add( hideMesh );

			hiddenEntity.Add( item );
		}

		/// <summary>
		/// Uses the untransformed Shape. It adds the three vertices, each paired with Point.Empty,
		/// and one triangle, then recalculates the normal. Edge lines are added only for visible
		/// edges, and only when the settings enable them for the entity's material type.
		/// </summary>
		public override void AddShadingItemsToShadingEntity( ShadingEntity shadingEntity, ShadingCreateSettings createSettings ) {
			if ( NoneShowPart == false && HideShowPart == false ) {
				var pointArray = new ShadingItem();
				pointArray.Color = CGColor;
				pointArray.AlphaType = ShadingAlphaType;
				int n = 0;

				do {
					var p1 = Shape.get_Edge( n );
					var p2 = Math.Point.Empty;
					pointArray.AddVertex( p1, p2 );
					n++;
				} while ( n < 3 );

				pointArray.AddTriangle( 0, 1, 2, 2 );
				pointArray.ReCalcNormal( true );

				if ( createSettings.get_CreateEdgeLine( shadingEntity.MaterialType ) == true ) {
					if ( HideLine0 == false )
						pointArray.AddLine( 0, 1 );

					if ( HideLine1 == false )
						pointArray.AddLine( 1, 2 );

					if ( HideLine2 == false )
						pointArray.AddLine( 2, 0 );
				}

				shadingEntity.Add( pointArray );
			}
		}

		/// <summary>
		/// Rebuilds the face as 2D primitives in model coordinates (no surface transform). The
		/// outline and hatch are emitted only when not in paint-only mode. Each created primitive
		/// inherits HL_NoneHiddenLine and is exploded again, so the result holds only what those
		/// primitives produce.
		/// </summary>
		public override PrimitiveList Explode2D( Explode2DSettings explode2DSettings, EnvelopeData envelopeData ) {
			var pointArray = Shape.GetEdgePointArray();
			var resultList = new PrimitiveList();

			if ( NoneShowPart == false && HideShowPart == false && explode2DSettings.PaintOnly == false ) {
				if ( explode2DSettings.FinishedHiddenLine == false || HL_NoneHiddenLine == true ) {
					var creator = new PrimitiveCreator();
					creator.PenColor = PenColor;
					creator.PenWidth = PenWidth;
					creator.PenPattern = PenPattern;
					bool hideLine0 = HideLine0;

					// The edge grouping is the same as in AddDrawItemsToDrawEntity.
					if ( hideLine0 == false && HideLine1 == false && HideLine2 == false ) {
						creator.AddPolyline( pointArray, true );
					} else if ( hideLine0 == false && HideLine1 == false ) {
						var pa = new PointArray();
						pa.Add( pointArray[ 0 ] );
						pa.Add( pointArray[ 1 ] );
						pa.Add( pointArray[ 2 ] );
						creator.AddPolyline( pa, false );
					} else if ( HideLine1 == false && HideLine2 == false ) {
						var pa = new PointArray();
						pa.Add( pointArray[ 1 ] );
						pa.Add( pointArray[ 2 ] );
						pa.Add( pointArray[ 0 ] );
						creator.AddPolyline( pa, false );
					} else if ( HideLine2 == false && hideLine0 == false ) {
						var pa = new PointArray();
						pa.Add( pointArray[ 2 ] );
						pa.Add( pointArray[ 0 ] );
						pa.Add( pointArray[ 1 ] );
						creator.AddPolyline( pa, false );
					} else {
						if ( hideLine0 == false )
							creator.AddLine( pointArray[ 0 ], pointArray[ 1 ] );

						if ( HideLine1 == false )
							creator.AddLine( pointArray[ 1 ], pointArray[ 2 ] );

						if ( HideLine2 == false )
							creator.AddLine( pointArray[ 2 ], pointArray[ 0 ] );
					}

					foreach ( var primitive in creator.List ) {
						primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
						resultList.AddRange( primitive.Explode2D( explode2DSettings, null ) );
					}

					var hatchStyle = HatchStyle;

					if ( hatchStyle != 0 ) {
						var drawingHatch = Application.HatchStyles.GetHatchStyle( hatchStyle, HatchPitch );

						if ( drawingHatch != null ) {
							creator = new PrimitiveCreator();
							creator.PenColor = PenColor;
							creator.PenWidth = ( short )GetDrawingHatchPenWidth( drawingHatch, HatchWidth );
							creator.PenPattern = 1;
							creator.AddHatch( pointArray, drawingHatch );

							foreach ( var primitive in creator.List ) {
								primitive.HL_NoneHiddenLine = HL_NoneHiddenLine;
								resultList.AddRange( primitive.Explode2D( explode2DSettings, null ) );
							}
						}
					}
				}
			}

			if ( ShowPaint == true ) {
				// Paint is produced when painting is not suppressed or AlwaysPaint is set. In
				// paint-only mode it is produced only if AlwaysPaint is false. Example: PaintOnly
				// true with AlwaysPaint true yields no paint from this block.
				if ( explode2DSettings.NonePaint == false || AlwaysPaint == true ) {
					if ( explode2DSettings.PaintOnly == false || AlwaysPaint == false ) {
						var creator = new PrimitiveCreator();
						creator.PenColor = PenColor;
						creator.AlphaPaint = AlphaPaint;
						creator.AlwaysPaint = AlwaysPaint;
						creator.AddPaint( pointArray );

						foreach ( var primitive in creator.List )
							resultList.AddRange( primitive.Explode2D( explode2DSettings, null ) );
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// A triangle is already a 3D primitive, so exploding it returns a one-element list holding
		/// a clone.
		/// </summary>
		public override PrimitiveList Explode3D( Explode3DSettings explode3DSettings ) {
			var resultList = new PrimitiveList();
			resultList.Add( Clone() );

			return resultList;
		}

		/// <summary>
		/// Registers six snap points (each vertex and each edge midpoint) and then the three edges
		/// as lines.
		/// </summary>
		public override void AddSearchPoints( SearchPoints searchPoints, IDrawingSurface drawingSurface ) {
			int n = 0;

			do {
				var point = Shape.get_Edge( n );
				searchPoints.AddPrimitivePoint( point, drawingSurface );
				var edgeLine = Shape.get_EdgeLine( n );
				var middlePoint = edgeLine.Middle;
				searchPoints.AddPrimitivePoint( middlePoint, drawingSurface );
				n++;
			} while ( n < 3 );

			int n2 = 0;

			do {
				var edgeLine = Shape.get_EdgeLine( n2 );
				searchPoints.AddPrimitiveLine( edgeLine, drawingSurface );
				n2++;
			} while ( n2 < 3 );
		}

		public override void Move( Math.Point vector ) {
			Shape.Move( vector );
		}

		public override void Rotate( Matrix mat ) {
			Shape.Rotate( mat );
		}

		public override void Scale( double scale ) {
			Shape.Scale( scale );
		}

		/// <summary>
		/// Mirroring along an odd number of axes flips the triangle's handedness, which the parity
		/// flag tracks. Example: x and y true gives false, so nothing is swapped; x, y and z all
		/// true gives true.
		/// </summary>
		public override void Reverse( bool x, bool y, bool z ) {
			Shape.Reverse( x, y, z );
			bool isOddMirror = false;

			if ( x == true )
				isOddMirror = true;

			if ( y == true )
				isOddMirror = !isOddMirror;

			if ( z == true )
				isOddMirror = !isOddMirror;

			// Swapping the second and third offset pairs exchanges the last two vertices. Edges
			// 0→1 and 2→0 then trade places, so HideLine0 and HideLine2 swap. Edge 1→2 only
			// changes direction, so HideLine1 stays.
			if ( isOddMirror == true ) {
				Calc.Swap( ref Shape.OffsetX2, ref Shape.OffsetX3 );
				Calc.Swap( ref Shape.OffsetY2, ref Shape.OffsetY3 );
				var temp = HideLine0;
				HideLine0 = HideLine2;
				HideLine2 = temp;
			}
		}

		/// <summary>
		/// Width, height and depth are the spans between the first and last entries of each
		/// axis-sorted list. The box axes are fixed to world X and Z.
		/// </summary>
		public override Box GetBoundingBox() {
			var pointArrayX = new PointArray();
			var pointArrayY = new PointArray();
			var pointArrayZ = new PointArray();

			for ( int n = 0; n < 3; n++ ) {
				var p = Shape.get_Edge( n );
				pointArrayX.AddXSort( p );
				pointArrayY.AddYSort( p );
				pointArrayZ.AddZSort( p );
			}

			var box = new Box();
			box.Normal = Math.Point.ZVector;
			box.Vector = Math.Point.XVector;
			box.Width = System.Math.Abs( pointArrayX[ 0 ].X - pointArrayX[ pointArrayX.Count - 1 ].X );
			box.Height = System.Math.Abs( pointArrayY[ 0 ].Y - pointArrayY[ pointArrayY.Count - 1 ].Y );
			box.Depth = System.Math.Abs( pointArrayZ[ 0 ].Z - pointArrayZ[ pointArrayZ.Count - 1 ].Z );
			box.Center = Shape.get_Edge( 0 );
			// Starting at vertex 0 and adding half of each end's X offset lands on the midpoint of
			// the X range. Example: vertex 0 at x = 2 with range 0..4 gives 2 − 1 + 1 = 2. Y is
			// centred the same way.
			var v = Math.Point.XVector * ( ( pointArrayX[ 0 ].X - Shape.get_Edge( 0 ).X ) * 0.5 );
			box.Center += v;
			v = Math.Point.XVector * ( ( pointArrayX[ pointArrayX.Count - 1 ].X - Shape.get_Edge( 0 ).X ) * 0.5 );
			box.Center += v;
			v = Math.Point.YVector * ( ( pointArrayY[ 0 ].Y - Shape.get_Edge( 0 ).Y ) * 0.5 );
			box.Center += v;
			v = Math.Point.YVector * ( ( pointArrayY[ pointArrayY.Count - 1 ].Y - Shape.get_Edge( 0 ).Y ) * 0.5 );
			box.Center += v;
			// Z uses the full offset to the first sorted entry, so the centre's Z is that end of
			// the Z range, not its middle.
			v = Math.Point.ZVector * ( pointArrayZ[ 0 ].Z - Shape.get_Edge( 0 ).Z );
			box.Center += v;
			return box;
		}

		/// <summary>
		/// Unlike the drawing path, this also adds the surface offset before taking the XY extent
		/// of the three vertices.
		/// </summary>
		public override System.Drawing.RectangleF GetDrawRange( IDrawingSurface drawingSurface ) {
			var pointArray = new PointArray();
			pointArray.Add( Shape.get_Edge( 0 ) );
			pointArray.Add( Shape.get_Edge( 1 ) );
			pointArray.Add( Shape.get_Edge( 2 ) );

			if ( drawingSurface != null ) {
				var matrix = drawingSurface.TransformMatrix;
				pointArray *= matrix;       //回転行列
				pointArray *= drawingSurface.TransformScale;
				var point = drawingSurface.TransformOffset;
				pointArray += point;
			}

			var result = pointArray.GetRangeOnXY();
			GC.KeepAlive( this );

			return result;
		}

		/// <summary>
		/// Writes the same values that SetParameter reads back under the same suffixes. The hide
		/// flags are three separate bools here, not the packed byte used by Write.
		/// </summary>
		public override void GetParameter( string targetName, SettingsProvider parameter ) {
			parameter.SetValue<short>( targetName + "PenColor", PenColor );
			parameter.SetValue<short>( targetName + "PenWidth", PenWidth );
			parameter.SetValue<short>( targetName + "PenPattern", PenPattern );
			parameter.SetValue<short>( targetName + "HatchStyle", HatchStyle );
			parameter.SetValue<float>( targetName + "HatchPitch", HatchPitch );
			parameter.SetValue<short>( targetName + "HatchWidth", HatchWidth );
			parameter.SetValue<uint>( targetName + "CGColor", CGColor );
			parameter.SetValue<Math.Point>( targetName + "Normal", Shape.Normal );
			parameter.SetValue<Math.Point>( targetName + "Vector", Shape.Vector );
			parameter.SetValue<Math.Point>( targetName + "BasePoint", Shape.BasePoint );
			parameter.SetValue<double>( targetName + "OffsetX2", Shape.OffsetX2 );
			parameter.SetValue<double>( targetName + "OffsetY2", Shape.OffsetY2 );
			parameter.SetValue<double>( targetName + "OffsetX3", Shape.OffsetX3 );
			parameter.SetValue<double>( targetName + "OffsetY3", Shape.OffsetY3 );
			parameter.SetValue<bool>( targetName + "HideLine0", HideLine0 );
			parameter.SetValue<bool>( targetName + "HideLine1", HideLine1 );
			parameter.SetValue<bool>( targetName + "HideLine2", HideLine2 );
		}

		public override void SetParameter( string targetName, SettingsProvider parameter ) {
			parameter.GetValue( targetName + "PenColor", ref PenColor );
			parameter.GetValue( targetName + "PenWidth", ref PenWidth );
			parameter.GetValue( targetName + "PenPattern", ref PenPattern );
			parameter.GetValue( targetName + "HatchStyle", ref HatchStyle );
			parameter.GetValue( targetName + "HatchPitch", ref HatchPitch );
			parameter.GetValue( targetName + "HatchWidth", ref HatchWidth );
			parameter.GetValue( targetName + "CGColor", ref CGColor );
			parameter.GetValue( targetName + "Normal", ref Shape.Normal );
			parameter.GetValue( targetName + "Vector", ref Shape.Vector );
			parameter.GetValue( targetName + "BasePoint", ref Shape.BasePoint );
			parameter.GetValue( targetName + "OffsetX2", ref Shape.OffsetX2 );
			parameter.GetValue( targetName + "OffsetY2", ref Shape.OffsetY2 );
			parameter.GetValue( targetName + "OffsetX3", ref Shape.OffsetX3 );
			parameter.GetValue( targetName + "OffsetY3", ref Shape.OffsetY3 );
			parameter.GetValue( targetName + "HideLine0", ref HideLine0 );
			parameter.GetValue( targetName + "HideLine1", ref HideLine1 );
			parameter.GetValue( targetName + "HideLine2", ref HideLine2 );
		}

		public override void GetParametricPointParameter( string targetName, SettingsProvider parameter ) {
			parameter.SetValue<Math.Point>( targetName + "BasePoint", Shape.BasePoint );
		}

		/// <summary>
		/// Picks which of the triangle's own axes (Vector, YVector, Normal) is closest to the
		/// requested axis. It then exposes the X or Y offsets of vertices 2 and 3; any other result
		/// writes nothing.
		/// </summary>
		public override void GetParametricAxisParameter( Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter ) {
			var vectorList = new Math.Point[] { Shape.Vector, Shape.YVector, Shape.Normal };
			var nearAxis = GetNearAxis( axis, vectorBaseAxis, vectorList );

			if ( nearAxis == ParameterAxis.X ) {
				var offsetX2 = Shape.OffsetX2;
				parameter.SetValue<double>( targetName + "OffsetX2", offsetX2 );
				var offsetX3 = Shape.OffsetX3;
				parameter.SetValue<double>( targetName + "OffsetX3", offsetX3 );
			} else if ( nearAxis == ParameterAxis.Y ) {
				var OffsetY2 = Shape.OffsetY2;
				parameter.SetValue<double>( targetName + "OffsetY2", OffsetY2 );
				var OffsetY3 = Shape.OffsetY3;
				parameter.SetValue<double>( targetName + "OffsetY3", OffsetY3 );
			}
		}

		public override short GetPenColor() {
			return PenColor;
		}

		public override short GetPenWidth() {
			return PenWidth;
		}

		public override short GetPenPattern() {
			return PenPattern;
		}

		public override short GetHatchStyle() {
			return HatchStyle;
		}

		public override float GetHatchPitch() {
			return HatchPitch;
		}

		public override short GetHatchWidth() {
			return HatchWidth;
		}

		public override uint GetCGColor() {
			return CGColor;
		}

		public override void SetPenColor( short penColor ) {
			PenColor = penColor;
		}

		public override void SetPenWidth( short penWidth ) {
			PenWidth = penWidth;
		}

		public override void SetPenPattern( short penPattern ) {
			PenPattern = penPattern;
		}

		public override void SetHatchStyle( short hatchStyle ) {
			HatchStyle = hatchStyle;
		}

		public override void SetHatchPitch( float hatchPitch ) {
			HatchPitch = hatchPitch;
		}

		public override void SetHatchWidth( short hatchWidth ) {
			HatchWidth = hatchWidth;
		}

		public override void SetCGColor( uint cgColor ) {
			CGColor = cgColor;
		}

		public override bool IsIfcSurfaceModelShape() {
			return true;
		}

		public override Math.Point GetBasePoint() {
			return Shape.BasePoint;
		}

		/// <summary>
		/// Faces of another type never match. Two triangle faces match when their shapes are within
		/// epsilon; pen, hatch and flags are not compared.
		/// </summary>
		public override bool IsNear( Primitive primitive, double epsilon ) {
			var pT = primitive as TriangleFace;

			if ( pT == null )
				return false;

			var b1 = Shape.IsNear( pT.Shape, epsilon );
			bool resultValue = ( b1 != false );
			return resultValue;
		}
	}
}
