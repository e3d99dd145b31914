/*
 * Computes cached bounding boxes and label alignments for imported parts, with one path for Revit
 * family geometry and one for Rebro parts items. GetRevitPartsBoundingInfo turns a part's geometry
 * into polygon meshes and takes the axis-aligned extent of all their vertices as the main box. For
 * some diffuser kinds it also derives separate chamber and diffuser boxes, oriented along the
 * direction from the remaining meshes toward the largest one. GetRebroPartsBoundingInfo builds the
 * same kind of box from a parts item's primitives, or from the entity's own bounding box when
 * there are none. Both store their result in a caller-owned dictionary, return a clone, and pass
 * the box to CalcAlignmentOfBoundingBox, which picks alignments from where the origin lies
 * relative to the box.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Commands.DWGdirect;
using RebroLinkForRevit.Geometries;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using IO = System.IO;
using GC = System.GC;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using Box = ValleLia.Math.Box;
using Rectangle = ValleLia.Math.Rectangle;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Calc = ValleLia.Math.Calc;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitImport : FacilityCommand
	{
		/// <summary>
		/// Results are cached per PartsID. When the family mapping or the parts lookup fails, the
		/// method returns null and caches nothing, so the next call for that PartsID tries again.
		/// </summary>
		public TagRevitPartsBoundingInfo GetRevitPartsBoundingInfo( ContentsItem contentsItem, RebroLinkForRevit.Elements.RevitMEPPartsInstance mepPartsInstance, FacilityEntity fEntity, Dictionary<int,TagRevitPartsBoundingInfo> revitPartsBoundingInfoDic )
		{
			TagRevitPartsBoundingInfo t = null;
			if( !revitPartsBoundingInfoDic.TryGetValue( (mepPartsInstance as RebroLinkForRevit.Elements.RevitPartsInstance).PartsID, out t ) )
			{
				RevitMEPFamilyMapping revitMEPFMapping = null;
				if( !mepMappings.TryGetFamilyMappingInfo( contentsItem.Contents, mepPartsInstance, ref revitMEPFMapping ) )
				{
					GC.KeepAlive( this );
					return null;
				}
				// diffuser is null when fEntity is not a Diffuser, and that turns off both the
				// largest-mesh search and the hood depth step below.
				Diffuser diffuser = fEntity as Diffuser;
				int partsId = ( mepPartsInstance as RebroLinkForRevit.Elements.RevitPartsInstance ).PartsID;
				RevitParts revitParts = contentsItem.Contents.GetParts( partsId );
				if( revitParts == null )
				{
					GC.KeepAlive( this );
					return null;
				}
				List<ValleLia.Primitives.PolygonMesh> pmList = CreatePolygonMesh( revitParts.Geometries, false );
				// When the geometry yields no meshes, one mesh holding a single vertex at the
				// origin is added. The extent code below then always has at least one point array,
				// and the box has zero size at the origin.
				if( pmList.Count == 0 )
				{
					ValleLia.Primitives.PolygonMesh pm = new ValleLia.Primitives.PolygonMesh();
					ValleLia.Math.PolygonMesh poly = new ValleLia.Math.PolygonMesh();
					poly.AddVertex( (PointF)Point.Empty, false );
					pm.SetShape( poly );
					pmList.Add( pm );
				}
				List<PointArray> pointArraysList = new List<PointArray>();
				Box diffuserBb = new ValleLia.Math.Box();
				// diffuserIndex stays -1 unless the entity is one of the listed diffuser kinds and
				// at least one mesh yields a box. diffuserArea holds the Height*Width*Depth
				// product of the best box so far, so the largest box volume wins; on equal volume
				// the earlier mesh is kept.
				int diffuserIndex = -1;
				double diffuserArea = 0.0;
				for( int i = 0; i < pmList.Count; ++i )
				{
					ValleLia.Math.PolygonMesh polyMesh = pmList[ i ].GetShape();
					if( diffuser != null )
					{
						if( diffuser.IsRegister() || diffuser.IsRegister2() || diffuser.IsLinear() || diffuser.IsLinear2() || diffuser.IsAnemo() || diffuser.IsAnemo2() || diffuser.IsPan() || diffuser.IsPan2() )
						{
							Box bb = new ValleLia.Math.Box();
							if( polyMesh.TryGetBox( ref bb ) )
							{
								double curArea = bb.Height * bb.Width * bb.Depth;
								if( diffuserIndex == -1 || diffuserArea < curArea )
								{
									diffuserBb = bb;
									diffuserIndex = i;
									diffuserArea = curArea;
								}
							}
						}
					}
					// Every mesh adds one point array in mesh order, so index i in pointArraysList
					// matches index i in pmList and diffuserIndex.
					PointArray pa = new PointArray();
					foreach( ValleLia.Math.PolygonMesh.Vertex v in polyMesh.Vertexs )
					{
						Point p = v.Point;
						pa.Add( p );
					}
					pointArraysList.Add( pa );
				}
				// The opening path needs the largest mesh plus at least one other. With two or
				// more arrays and one of them at diffuserIndex, the later search over the others
				// always finds a target.
				bool bOpening = diffuserIndex != -1 && 2 <= pointArraysList.Count;
				PointArray centerPoints = new PointArray();
				PointArray minPoints = new PointArray();
				PointArray otherCenterPoints = new PointArray();
				PointArray otherMinPoints = new PointArray();
				// Per-mesh maxima and minima feed the overall extent and, excluding the largest
				// diffuser mesh, the extent of the remaining meshes used by the opening path.
				for( int i = 0; i < pointArraysList.Count; ++i )
				{
					PointArray pa = pointArraysList[ i ];
					Point maxPt = pa.Maximum();
					Point minPt = pa.Minimum();
					if( i != diffuserIndex )
					{
						otherCenterPoints.Add( maxPt );
						otherMinPoints.Add( minPt );
					}
					centerPoints.Add( maxPt );
					minPoints.Add( minPt );
				}
				Point max = centerPoints.Maximum();
				Point min = minPoints.Minimum();
				// The main box is axis-aligned: Width spans X, Height spans Y, Depth spans Z, and
				// Center is the XY midpoint at the lowest Z. For example, min (0,0,0) and max
				// (200,100,50) give Width 200, Height 100, Depth 50 and Center (100,50,0).
				Box box = new ValleLia.Math.Box();
				box.Vector = Point.XVector;
				box.Normal = Point.ZVector;
				box.Width = Calc.RoundEntity( max.X - min.X );
				box.Height = Calc.RoundEntity( max.Y - min.Y );
				box.Depth = Calc.RoundEntity( max.Z - min.Z );
				// Each coordinate sum is rounded before halving. The value named cz is the Y
				// midpoint and becomes the center's second coordinate.
				double cz = Calc.RoundEntity( min.Y + max.Y ) * 0.5;
				double cx = Calc.RoundEntity( min.X + max.X ) * 0.5;
				Point center = new Point( cx, cz, Calc.RoundEntity( min.Z ) );
				box.Center = center;

				t = new TagRevitPartsBoundingInfo();
				t.BoundingBox = box;
				ValleLia.Drawing.Text.Alignment xAlignment = Alignment.LeftTop;
				ValleLia.Drawing.Text.Alignment yAlignment = Alignment.LeftTop;
				ValleLia.Drawing.Text.Alignment zAlignment = Alignment.LeftTop;
				CalcAlignmentOfBoundingBox( box, ref xAlignment, ref yAlignment, ref zAlignment );
				t.XAlignment = xAlignment;
				t.YAlignment = yAlignment;
				t.ZAlignment = zAlignment;

				// Both sub-boxes start as the main box and are replaced only by the hood depth
				// step or the opening path.
				t.ChamberBoundingBox = box;
				t.DiffuserBoundingBox = box;
				// For hood diffusers whose mapping parameter Taper is false or absent, the
				// diffuser box depth becomes the height above the box base of the level with the
				// most face area whose normal is near the box normal.
				if( diffuser != null && diffuser.IsHood() )
				{
					string key = "Taper";
					bool taper = revitMEPFMapping.Parameters.GetBoolean( key, false );
					if( !taper )
					{
						Dictionary<double, double> dic = new Dictionary<double, double>();
						for( int i = 0; i < pmList.Count; ++i )
						{
							foreach( ValleLia.Math.PolygonMesh.Face face in pmList[ i ].GetShape().Faces )
							{
								if( face.Normal.IsNear( box.Normal ) )
								{
									PointF pf = face.CenterPoint;
									// Heights are rounded to 3 decimals, so faces at the same
									// level share one key, and their summed GetSizes areas
									// accumulate in dic.
									double ht = Calc.Round( pf.Z - box.Center.Z, 3 );
									if( !dic.TryGetValue( ht, out double hisa ) )
									{
										hisa = 0.0;
									}
									double totalArea = 0.0;
									foreach( double area in face.GetSizes() )
									{
										totalArea += area;
									}
									dic[ ht ] = totalArea + hisa;
								}
							}
						}
						double pos = 0.0;
						double max2 = -1.0;
						// The largest total wins, and on equal totals the key met first is kept.
						// For example, totals {0: 400, 30: 900} give a depth of 30. With no
						// matching faces the depth becomes 0.
						foreach( var key2 in dic.Keys )
						{
							double totalArea = dic[ key2 ];
							if( max2 < 0.0 || max2 < totalArea )
							{
								max2 = totalArea;
								pos = key2;
							}
						}
						t.DiffuserBoundingBox.Depth = pos;
					}
				}
				if( bOpening )
				{
					// diffuserBox is the axis-aligned extent of all meshes except the largest,
					// built the same way as the main box.
					Box diffuserBox = new Box();
					Point max2 = otherCenterPoints.Maximum();
					Point min2 = otherMinPoints.Minimum();
					diffuserBox.Vector = Point.XVector;
					diffuserBox.Normal = Point.ZVector;
					diffuserBox.Width = Calc.RoundEntity( max2.X - min2.X );
					diffuserBox.Height = Calc.RoundEntity( max2.Y - min2.Y );
					diffuserBox.Depth = Calc.RoundEntity( max2.Z - min2.Z );
					double cz2 = Calc.RoundEntity( min2.Y + max2.Y ) * 0.5;
					double cx2 = Calc.RoundEntity( min2.X + max2.X ) * 0.5;
					Point center2 = new Point( cx2, cz2, Calc.RoundEntity( min2.Z ) );
					diffuserBox.Center = center2;

					// Both boxes are moved into the frame of the largest mesh's box, so the offset
					// between their medians is measured along that box's own axes.
					Matrix toPlanM = Matrix.ToPlane( diffuserBb.Normal, diffuserBb.Vector );
					Matrix fromPlanM = Matrix.FromPlane( diffuserBb.Normal, diffuserBb.Vector );
					diffuserBb *= toPlanM;
					diffuserBox *= toPlanM;

					Point dCenter = diffuserBox.Median;
					// bestVec is the signed frame axis along which the largest mesh's median lies
					// furthest from the others' median, with ties preferring Z, then X, then Y.
					// For example, diff (1,-5,2) gives the reversed Y axis, and a zero diff gives
					// +Z. It is then mapped back with both boxes.
					Point diff = diffuserBb.Median - dCenter;
					Point bestVec = new Point();
					if( System.Math.Abs( diff.Z ) >= System.Math.Abs( diff.X ) && System.Math.Abs( diff.Z ) >= System.Math.Abs( diff.Y ) )
					{
						bestVec = Point.ZVector;
						if( diff.Z < 0.0 )
						{
							bestVec.Reverse();
						}
					}
					else if( System.Math.Abs( diff.X ) >= System.Math.Abs( diff.Y ) && System.Math.Abs( diff.X ) >= System.Math.Abs( diff.Z ) )
					{
						bestVec = Point.XVector;
						if( diff.X < 0.0 )
						{
							bestVec.Reverse();
						}
					}
					else if( System.Math.Abs( diff.Y ) >= System.Math.Abs( diff.X ) && System.Math.Abs( diff.Y ) >= System.Math.Abs( diff.Z ) )
					{
						bestVec = Point.YVector;
						if( diff.Y < 0.0 )
						{
							bestVec.Reverse();
						}
					}
					bestVec *= fromPlanM;
					diffuserBb *= fromPlanM;
					diffuserBox *= fromPlanM;

					// The largest mesh box is rebuilt around bestVec. Its Center comes from the
					// rectangle GetRectangle returns for -bestVec, and its orientation and size
					// from the one for bestVec. Depth is Point.Valvavan of the gap between those
					// centers and bestVec. The result becomes the chamber box.
					Point oPoint = -bestVec;
					Rectangle rect0 = diffuserBb.GetRectangle( oPoint );
					Rectangle rect1 = diffuserBb.GetRectangle( bestVec );
					diffuserBb.Center = rect0.Center;
					diffuserBb.Vector = rect1.Vector;
					diffuserBb.Normal = rect1.Normal;
					diffuserBb.Width = rect1.Width;
					diffuserBb.Height = rect1.Height;
					Point gap = rect1.Center - rect0.Center;
					diffuserBb.Depth = Point.Valvavan( gap, bestVec );
					t.ChamberBoundingBox = diffuserBb;

					// diffuserBox is rebuilt the same way. It is not stored, but it supplies the
					// frame for toPlanM2.
					oPoint = -bestVec;
					Rectangle rect2 = diffuserBox.GetRectangle( oPoint );
					Rectangle rect3 = diffuserBox.GetRectangle( bestVec );
					diffuserBox.Center = rect2.Center;
					diffuserBox.Vector = rect3.Vector;
					diffuserBox.Normal = rect3.Normal;
					diffuserBox.Width = rect3.Width;
					diffuserBox.Height = rect3.Height;
					Point gap2 = rect3.Center - rect2.Center;
					diffuserBox.Depth = Point.Valvavan( gap2, bestVec );

					Matrix toPlanM2 = Matrix.ToPlane( diffuserBox.Normal, diffuserBox.Vector );
					// Each non-diffuser point array is moved into diffuserBox's frame and written
					// back into pointArraysList, so later reads of those entries see transformed
					// points. target is the array with the lowest Z in that frame, with the first
					// one kept on ties.
					double pos = 0.0;
					int target = -1;
					for( int i = 0; i < pointArraysList.Count; ++i )
					{
						if( i != diffuserIndex )
						{
							PointArray pa = pointArraysList[ i ];
							pa *= toPlanM2;
							pointArraysList[ i ] = pa;
							Point min3 = pa.Minimum();
							if( target == -1 || min3.Z < pos )
							{
								pos = min3.Z;
								target = i;
							}
						}
					}
					// Across all meshes, including the largest, diffuserOBox is the mesh box whose
					// rectangle for -bestVec gives the smallest Point.Valvavan value with bestVec.
					// Meshes without a box are skipped.
					Box diffuserOBox = new Box();
					double minPos = 0.0;
					int target2 = -1;
					for( int i = 0; i < pmList.Count; ++i )
					{
						ValleLia.Math.PolygonMesh pm = pmList[ i ].GetShape();
						Box bb = new ValleLia.Math.Box();
						if( pm.TryGetBox( ref bb ) )
						{
							Point curMin = -bestVec;
							Rectangle drect = bb.GetRectangle( curMin );
							double curPos = Point.Valvavan( drect.Center, bestVec );
							if( target2 == -1 || curPos < minPos )
							{
								minPos = curPos;
								target2 = i;
								diffuserOBox = bb;
							}
						}
					}
					// chamberBoundingBox is built from target's extent in the toPlanM2 frame, with
					// Depth never set here, and is then mapped back by the inverse of toPlanM2.
					// This local is what becomes t.DiffuserBoundingBox.
					Point max3 = pointArraysList[ target ].Maximum();
					Point min4 = pointArraysList[ target ].Minimum();
					Box chamberBoundingBox = new Box();
					Point cVector = Point.XVector;
					chamberBoundingBox.Vector = cVector;
					Point cNormal = Point.ZVector;
					chamberBoundingBox.Normal = cNormal;
					double maxX = max3.X;
					double minX = min4.X;
					chamberBoundingBox.Width = Calc.RoundEntity( maxX - minX );
					double maxY = max3.Y;
					double minY = min4.Y;
					chamberBoundingBox.Height = Calc.RoundEntity( maxY - minY );
					double cyVal = Calc.RoundEntity( minY + maxY ) * 0.5;
					double cxVal = Calc.RoundEntity( minX + maxX ) * 0.5;
					Point cCenter = new Point( cxVal, cyVal, Calc.RoundEntity( min4.Z ) );
					chamberBoundingBox.Center = cCenter;
					Matrix fromPlanM2 = toPlanM2.Inverse();
					chamberBoundingBox *= fromPlanM2;
					// When a mesh box was found, orientation comes from diffuserOBox's rectangle
					// for bestVec, width and height from its rectangle for -bestVec, and Depth
					// from Point.Valvavan of their center gap. The Center stays the one taken from
					// target's extent.
					if( target2 != -1 )
					{
						Point oPoint2 = -bestVec;
						Rectangle rect4 = diffuserOBox.GetRectangle( oPoint2 );
						Rectangle rect5 = diffuserOBox.GetRectangle( bestVec );
						chamberBoundingBox.Vector = rect5.Vector;
						chamberBoundingBox.Normal = rect5.Normal;
						chamberBoundingBox.Width = rect4.Width;
						chamberBoundingBox.Height = rect4.Height;
						Point gap3 = rect5.Center - rect4.Center;
						chamberBoundingBox.Depth = Point.Valvavan( gap3, bestVec );
					}
					t.DiffuserBoundingBox = chamberBoundingBox;
				}
				// Only fully computed results are cached, under the same PartsID looked up at the
				// start.
				revitPartsBoundingInfoDic[ (mepPartsInstance as RebroLinkForRevit.Elements.RevitPartsInstance).PartsID ] = t;
			}
			// Callers receive t.Clone() rather than the cached instance. GC.KeepAlive keeps this
			// reachable until the work above is done.
			TagRevitPartsBoundingInfo result = t.Clone();
			GC.KeepAlive( this );
			return result;
		}
		/// <summary>
		/// The FullID cache is reused only when newEntity is a UserPart or Machine. For any other
		/// entity type the box is recomputed on every call and overwrites the stored entry.
		/// </summary>
		public TagRebroPartsBoundingInfo GetRebroPartsBoundingInfo( RebroLinkForRevit.Elements.RevitMEPPartsInstance mepPartsInstance, PartsItem partsItem, FacilityEntity newEntity, Dictionary<string,TagRebroPartsBoundingInfo> rebroPartsBoundingInfoDic )
		{
			TagRebroPartsBoundingInfo t = null;
			if( !rebroPartsBoundingInfoDic.TryGetValue( partsItem.FullID, out t ) || ( !typeof( ValleLia.Entities.Facility.UserPart ).IsInstanceOfType( newEntity ) && !typeof( ValleLia.Entities.Facility.Machine ).IsInstanceOfType( newEntity ) ) )
			{
				// All view mask flags are requested, so every primitive of the parts item counts
				// toward the extent.
				ValleLia.Databases.Part.ViewMaskFlags mask = ValleLia.Databases.Part.ViewMaskFlags.All;
				ValleLia.Primitives.Primitives primitives = partsItem.GetPrimitives( mask );
				Box bb = new Box();
				if( 0 < primitives.Count )
				{
					PointArray pa = new PointArray();
					// A primitive that produces a mesh adds all its vertices, and a Point
					// primitive without a mesh adds its Location. Any other primitive without a
					// mesh adds nothing.
					foreach( ValleLia.Primitives.Primitive p in primitives.Values )
					{
						ValleLia.Math.Mesh pm = p.CreateMesh( Calc.DefaultDivideSetting );
						if( pm != null )
						{
							foreach( ValleLia.Math.Mesh.Vertex v in pm.Vertexs )
							{
								Point p2 = v.Point;
								pa.Add( p2 );
							}
						}
						else if( typeof( ValleLia.Primitives.Point ).IsInstanceOfType( p ) )
						{
							ValleLia.Primitives.Point t3 = p as ValleLia.Primitives.Point;
							pa.Add( t3.Location );
						}
					}
					// This uses the same axis-aligned construction as the Revit main box: an XY
					// midpoint center at the lowest Z, and Width, Height and Depth from the X, Y
					// and Z spans.
					Point max = pa.Maximum();
					Point min = pa.Minimum();
					Box box = new ValleLia.Math.Box();
					box.Vector = Point.XVector;
					box.Normal = Point.ZVector;
					box.Width = Calc.RoundEntity( max.X - min.X );
					box.Height = Calc.RoundEntity( max.Y - min.Y );
					box.Depth = Calc.RoundEntity( max.Z - min.Z );
					double cy = Calc.RoundEntity( min.Y + max.Y ) * 0.5;
					double cx = Calc.RoundEntity( min.X + max.X ) * 0.5;
					Point center = new Point( cx, cy, Calc.RoundEntity( min.Z ) );
					box.Center = center;
					bb = box;
				}
				else
				{
					// Without primitives, the entity's own bounding box is used. It is moved by
					// the negated BasePoint and then rotated by ToPlane of the entity's Normal and
					// Vector.
					bb = newEntity.GetBoundingBox();
					Point basePoint = -newEntity.BasePoint;
					bb.Move( basePoint );
					Point vector = newEntity.Vector;
					Matrix toPlanM = Matrix.ToPlane( newEntity.Normal, vector );
					bb.Rotate( toPlanM );
				}
				ValleLia.Drawing.Text.Alignment xAlignment = Alignment.LeftTop;
				ValleLia.Drawing.Text.Alignment yAlignment = Alignment.LeftTop;
				ValleLia.Drawing.Text.Alignment zAlignment = Alignment.LeftTop;
				CalcAlignmentOfBoundingBox( bb, ref xAlignment, ref yAlignment, ref zAlignment );
				t = new TagRebroPartsBoundingInfo();
				t.BoundingBox = bb;
				t.XAlignment = xAlignment;
				t.YAlignment = yAlignment;
				t.ZAlignment = zAlignment;
				rebroPartsBoundingInfoDic[ partsItem.FullID ] = t;
			}
			TagRebroPartsBoundingInfo result = t.Clone();
			GC.KeepAlive( this );
			return result;
		}

		/// <summary>
		/// Picks the alignments from which of 27 reference points on the box lies nearest the
		/// origin. Incoming ref values are ignored, because all three are assigned on entry and
		/// again by the switches and the final line.
		/// </summary>
		private void CalcAlignmentOfBoundingBox( Box boundingBox, ref ValleLia.Drawing.Text.Alignment xAlignment, ref ValleLia.Drawing.Text.Alignment yAlignment, ref ValleLia.Drawing.Text.Alignment zAlignment )
		{
			xAlignment = Alignment.Center;
			yAlignment = Alignment.Center;
			zAlignment = Alignment.Center;
			PointArray pointArray = new PointArray();
			// For j = 0, 1, 2 a layer is added at 0, half and full Depth along Normal. Each layer
			// holds 9 points in a fixed order: get_Edge(0), midpoint 0-1, get_Edge(1), midpoint
			// 1-2, get_Edge(2), midpoint 2-3, get_Edge(3), midpoint 3-0, then Center, so index =
			// 9*j + slot.
			for( int j = 0; j < 3; j++ )
			{
				Point add = boundingBox.Normal * boundingBox.Depth * j * 0.5;
				Point edge = boundingBox.get_Edge( 0 );
				pointArray.Add( edge + add );
				Point edge2 = boundingBox.get_Edge( 1 );
				Point point = (boundingBox.get_Edge( 0 ) + edge2) * 0.5 + add;
				pointArray.Add( point );
				Point edge3 = boundingBox.get_Edge( 1 );
				pointArray.Add( edge3 + add );
				Point edge4 = boundingBox.get_Edge( 2 );
				Point point2 = (boundingBox.get_Edge( 1 ) + edge4) * 0.5 + add;
				pointArray.Add( point2 );
				Point edge5 = boundingBox.get_Edge( 2 );
				pointArray.Add( edge5 + add );
				Point edge6 = boundingBox.get_Edge( 3 );
				Point point3 = (boundingBox.get_Edge( 2 ) + edge6) * 0.5 + add;
				pointArray.Add( point3 );
				Point edge7 = boundingBox.get_Edge( 3 );
				pointArray.Add( edge7 + add );
				Point edge8 = boundingBox.get_Edge( 0 );
				Point point4 = (boundingBox.get_Edge( 3 ) + edge8) * 0.5 + add;
				pointArray.Add( point4 );
				Point center = boundingBox.Center + add;
				pointArray.Add( center );
			}
			int nearestIndex = -1;
			double nearestLength = 0.0;
			// Nearest means the smallest Length() from the origin, and on ties the lower index
			// wins.
			for( int k = 0; k < pointArray.Count; k++ )
			{
				Point point5 = pointArray[ k ];
				double length = point5.Length();
				if( nearestIndex == -1 || length < nearestLength )
				{
					nearestIndex = k;
					nearestLength = length;
				}
			}
			// position is the slot within a layer, 0 to 8. For example, index 22 is slot 4 of
			// layer 2.
			int position = nearestIndex;
			if( nearestIndex >= 9 )
			{
				position = nearestIndex % 9;
			}
			// Continuing that example, slot 4 (get_Edge(2)) gives Left here and Top in the Y
			// switch, while layer 2 gives Bottom for Z. Every slot 0 to 8 appears in both
			// switches, so X and Y are always set.
			switch( position )
			{
				case 0:
				case 6:
				case 7:
					xAlignment = Alignment.Right;
					break;
				case 1:
				case 5:
				case 8:
					xAlignment = Alignment.Center;
					break;
				case 2:
				case 3:
				case 4:
					xAlignment = Alignment.Left;
					break;
			}
			switch( position )
			{
				case 0:
				case 1:
				case 2:
					yAlignment = Alignment.Bottom;
					break;
				case 3:
				case 7:
				case 8:
					yAlignment = Alignment.Center;
					break;
				case 4:
				case 5:
				case 6:
					yAlignment = Alignment.Top;
					break;
			}
			// The layer picks Z: the j = 0 layer gives Top, the half-depth layer gives Center, and
			// the full-depth layer gives Bottom.
			zAlignment = ( nearestIndex >= 18 ) ? Alignment.Bottom : ( ( nearestIndex < 9 ) ? Alignment.Top : Alignment.Center );
			GC.KeepAlive( this );
		}
	}
}
