/*
 * Models a circular opening as a mutable 2D center and radius, and offers moving, scaling,
 * mirroring, overlap tests, segment cutting and conversion to polygons. Polygon results come from
 * a Circle placed on the XY plane with X as reference vector and Z as normal, then divided into
 * points. Several tests use a 0.001 tolerance that widens or narrows the boundary.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools{[Serializable]public class OpeningCircle:Opening{
protected Point2D center;
protected Double radius;
internal OpeningCircle(Point2D point,Double rad){center=point;radius=rad;}
public virtual void ModifyOpeningPoints(Double xMove,Double yMove){center.X=center.X+xMove;center.Y=center.Y+yMove;}
public virtual Opening Clone(){return new OpeningCircle(center,radius);}
/// <summary>
/// The center is carried into the plane frame, scaled and carried back; the radius is multiplied by
/// the larger of the X and Y components of the transformed X axis, so the result stays a circle
/// even under non-uniform scaling.
/// </summary>
public virtual void Scale(Double scaleX,Double scaleY,Double scaleZ,Point normal,Point vector){var from=Matrix.FromPlane(normal,vector);var to=Matrix.ToPlane(normal,vector);Point p=center;p*=from;p.Scale(scaleX,scaleY,scaleZ);p*=to;center=p.ToPoint2D();var p2=Point.XVector;p2*=from;p2.Scale(scaleX,scaleY,scaleZ);p2*=to;var r=radius;radius=System.Math.Max(p2.X,p2.Y)*r;}
public virtual void Scale(Double scale){center*=scale;radius=radius*scale;}
public virtual void Rotate(Double angle){center.Rotate(angle);}
public virtual void Reverse(Boolean x,Boolean y,Boolean z){center.Reverse(x,y);}
/// <summary>
/// Only another OpeningCircle can match; center and radius are compared with tolerance.
/// </summary>
public virtual bool IsNear(Opening opening){var circle=opening as OpeningCircle;if(circle==null)return false;var b=center.IsNear(circle.center)&&Calc.IsNearValue(radius,circle.radius);GC.KeepAlive(this);return b;}
/// <summary>
/// Builds a square of side 2 × radius around the center and returns its four edge points.
/// </summary>
public virtual Point2DArray GetBoundingRectangle(){var r=default(Rectangle);Point p=center;r.Center=p;var p2=Point.ZVector;r.Normal=p2;var p3=Point.XVector;r.Vector=p3;var d=radius*2;r.Width=d;r.Height=d;var ap=new Point2DArray();var i=0;do{var p4=r.get_Edge(i);var p5=p4.ToPoint2D();ap.Add(p5);++i;}while(i<4);return ap;}
/// <summary>
/// Points up to 0.001 outside count as inside: with radius 5, a distance of 5.0005 returns true.
/// </summary>
public virtual Boolean Contains(Point2D pt){var p2=center-pt;var d=p2.Length();var b=d<radius+0.001;return b;}
/// <summary>
/// The edge loop wraps from the last vertex back to the first; an edge must pass closer than radius
/// − 0.001 to the center, so a mere touch is not an overlap.
/// </summary>
public virtual bool IntersectWith(Point2DArray area){if(area.AlternateContains(center))return true;for(var i=0;i<area.Count;++i){var n=i<area.Count-1?i+1:0;var p1=area[n];Point p2=p1;var p3=area[i];Point p4=p3;Point p=center;var p7=Line.ProjectXYOnSegment(p4,p2,p);var p5=p7.ToPoint2D();var p6=p5-center;var d=p6.Length();if(d<radius-0.001)return true;}return false;}
/// <summary>
/// Returns the parts of the segment lying outside the circle. Crossings and both endpoints are
/// sorted along the segment and near duplicates are dropped; an inside endpoint is removed when at
/// least three points remain. Four points give pieces [0,1] and [2,3], while two or three give one
/// piece from first to last.
/// </summary>
public virtual Point2DArrayArray Cut(Point2D sp,Point2D ep){if(Contains(sp)&&Contains(ep))return new Point2DArrayArray();var a=new Point2DArrayArray();if(sp.IsNear(ep)){var p=new Point2DArray();p.Add(new Point2D[]{sp,ep});a.Add(p);}else{var p3=ep-center;Point p7=p3;var p4=sp-center;Point p6=p4;var p2=Circle.GetCrossPointOnSegment(radius,p6,p7);Point pc=center;p2.Move(pc);p2.Add(new Point[]{sp,ep});var p8=ep-sp;Point pd=p8;p2.Sort(pd);p2.RemoveNearPointXY(false);if(Contains(sp)){if(p2.Count>=3){Point ps=sp;p2.RemovePoint(ps);}}else if(Contains(ep)){if(p2.Count>=3){Point pe=ep;p2.RemovePoint(pe);}}if(p2.Count>=4){var p5=new Point2DArray();p5.Add(new Point2D[]{p2[0].ToPoint2D(),p2[1].ToPoint2D()});if(!a.Contains(p5))a.Add(p5);var p9=new Point2DArray();p9.Add(new Point2D[]{p2[2].ToPoint2D(),p2[3].ToPoint2D()});if(!a.Contains(p9))a.Add(p9);}else if(p2.Count>=2){var p1=new Point2DArray();p1.Add(new Point2D[]{p2[0].ToPoint2D(),p2.LastPoint.ToPoint2D()});if(!a.Contains(p1))a.Add(p1);}}return a;}
/// <summary>
/// Flips the divided points when needed so the result is always clockwise.
/// </summary>
public virtual Point2DArray GetClockwisePoints(Int32 divideCount){var c=default(Circle);var pc=new Point(center.X,center.Y,0);c.Center=pc;c.Radius=radius;c.Vector=Point.XVector;c.Normal=Point.ZVector;var p=new Point2DArray(c.Divide(divideCount));p.RemoveContinueNearPoint(true);if(!p.IsClockwise())p.Reverse();return p;}
public virtual Point2DArray GetClockwisePoints(DivideSetting divideSetting){var c=default(Circle);var pc=new Point(center.X,center.Y,0);c.Center=pc;c.Radius=radius;c.Vector=Point.XVector;c.Normal=Point.ZVector;var p=new Point2DArray(c.Divide(divideSetting));p.RemoveContinueNearPoint(true);if(!p.IsClockwise())p.Reverse();return p;}
/// <summary>
/// Tests against the edges of the divided polygon rather than the true circle.
/// </summary>
public Boolean IsOnLine(Point2D point,DivideSetting divideSetting){var c=default(Circle);Point pc=center;c.Center=pc;c.Normal=Point.ZVector;c.Vector=Point.XVector;c.Radius=radius;var ls=c.Divide(divideSetting).ToLines(true);var i=0;if(i<ls.Length){do{var l=ls[i];Point p=point;if(l.IsOnLineXY(p))return true;++i;}while(i<ls.Length);}return false;}
public virtual Boolean IsOnLine(Point2D point){var p=point-center;var b=Calc.IsNearValue(p.Length(),radius);return b;}
/// <summary>
/// Collects runs of consecutive point indices that lie on the divided circle; when TryAdd rejects
/// an index, it is stepped back so that point starts a new run. Each run whose first and last
/// points differ adds both of them once.
/// </summary>
public virtual Point2DArray PickoutCrossPoints(Point2DArray points,Boolean unused,DivideSetting divideSetting){var a=new Point2DArray();Int32SeriesList bs=null;var l=new List<Int32SeriesList>();var i=0;if(i<points.Count){do{var p=points[i];if(IsOnLine(p,divideSetting)){bs=bs??new Int32SeriesList();if(!bs.TryAdd(i)){--i;l.Add(bs);bs=null;}}else if(bs!=null){l.Add(bs);bs=null;}++i;}while(i<points.Count);}if(bs!=null)l.Add(bs);foreach(var s in l){var e=s[0];var t=s[s.Count-1];var p2=points[t];var p3=points[e];if(!p3.IsNear(p2)){var p4=points[e];if(!a.Contains(p4))a.Add(p4);var p5=points[t];if(!a.Contains(p5))a.Add(p5);}}return a;}
public Point2D GetCenter(){return center;}
public Double GetRadius(){return radius;}
}}
