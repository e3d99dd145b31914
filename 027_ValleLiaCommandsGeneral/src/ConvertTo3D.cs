/*
 * Turns the selected flat shapes of one kind into solids, using an extrusion depth the user picks
 * along an axis. OnInitialize reads the shape kind from cmd[3] and the axis origin and direction
 * from args[2] and args[3]. OnStart installs an axis picker. Each move of the picker cancels
 * pending updates and reruns Convert as a preview, without touching linkages. The final pick
 * cancels the preview, reruns Convert with dimension and text links rewired, flushes the updates
 * and ends the command. For each qualifying source, Convert creates a solid that copies its
 * geometry, shifts it backward by the depth when the picked value is negative, and deletes the
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Circle = ValleLia.Entities.General.Circle;
using Ellipse = ValleLia.Entities.General.Ellipse;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Entities.General.Rectangle;

namespace ValleLia.Commands.General
{
	/// <summary>コマンドクラスです。</summary>
	public class ConvertTo3D : Command 
	{
		/// <summary>
		/// Chooses which conversion Convert runs. It is set once in OnInitialize from cmd[3], and
		/// only entities of the matching class in the selection are converted; all others are
		/// ignored.
		/// </summary>
		private enum TargetType
		{
			Rectangle,
			Circle,
			Ellipse,
			RegularPolygon,
			Polyline,
		}

		TargetType target;
		/// <summary>
		/// Kept from OnInitialize and read again through GetEntities on every Convert call, so each
		/// preview and the final run start from the same selection.
		/// </summary>
		SelectEntity selectEntity;	//	refedit されているものもあるので保持しておく
		/// <summary>
		/// Created in OnInitialize and given its axis in OnStart; its move, leave and select
		/// callbacks are the only callers of Convert.
		/// </summary>
		SelectVectorOnAxis selectVectorOnAxis;
		/// <summary>
		/// Axis origin parsed from args[2]; passed to SetAxis in OnStart.
		/// </summary>
		Point basePoint;
		/// <summary>
		/// Axis direction parsed from args[3]; passed to SetAxis together with basePoint.
		/// </summary>
		Point vector;

		/// <summary>コマンドクラスです。</summary>
		public ConvertTo3D() : base() { }

		/// <summary>選択済図形の変換を実行します。</summary>
		/// <param name="item">入力位置情報</param>
		/// <param name="changeLinkedItem">寸法線連動情報の変更するかどうか</param>
		private void Convert(SelectedVectorOnAxis item, bool changeLinkedItem)
		{
			// The magnitude of the picked value becomes the depth, clamped to at least 0.01 so a
			// zero pick still gives a solid with thickness. Its sign becomes the reverse flag.
			// Example: Value -5 gives depth 5 with isReverse true; Value 0 gives depth 0.01 with
			// isReverse false.
			double depth = System.Math.Max(System.Math.Abs(item.Value), 0.01);
			bool isReverse = (item.Value < 0);
			DbEntities entities = this.selectEntity.GetEntities();
			// There is no default branch, but OnInitialize only returns true after setting one of
			// these five values.
			switch (this.target)
			{
				case TargetType.Rectangle:
					this.ConvertRectangle(entities, depth, isReverse, changeLinkedItem);
					break;
				case TargetType.Circle:
					this.ConvertCircle(entities, depth, isReverse, changeLinkedItem);
					break;
				case TargetType.Ellipse:
					this.ConvertEllipse(entities, depth, isReverse, changeLinkedItem);
					break;
				case TargetType.RegularPolygon:
					this.ConvertRegularPolygon(entities, depth, isReverse, changeLinkedItem);
					break;
				case TargetType.Polyline:
					this.ConvertPolyline(entities, depth, isReverse, changeLinkedItem, item.Viewport);
					break;
			}

		}

		#region 矩形の変換

		/// <summary>矩形から立方体に変換します。</summary>
		/// <param name="depth">押し出し量</param>
		/// <param name="isReverse">反転フラグ</param>
		/// <param name="changeLinkedItem">寸法線連動情報の変更するかどうか</param>
		private void ConvertRectangle(DbEntities entities, double depth, bool isReverse, bool changeLinkedItem)
		{
			// OfType keeps only rectangles; entities that are not model entities (IsModel false)
			// are skipped and left as they are.
			foreach (Rectangle rectangle in entities.OfType<Rectangle>())
			{
				if (!rectangle.IsModel)
				{
					continue;
				}
				// The new cube takes the shared attributes through CopyCommonMember, then copies
				// the rectangle's orientation and size, with the picked depth as its third
				// dimension.
				Cube cube = (Cube)this.CreateEntity(typeof(Cube));
				cube.CopyCommonMember(rectangle);
				cube.Normal = rectangle.Normal;
				cube.Vector = rectangle.Vector;
				cube.Width = rectangle.Width;
				cube.Height = rectangle.Height;
				cube.Depth = depth;
				// In reverse, the base point moves depth units against the normal. Example: base
				// (0,0,0), normal (0,0,1) and depth 5 give base (0,0,-5). The original rectangle's
				// plane then lies at the far end of the solid, which is why reverse links map to
				// the ...OfUpper parameters.
				if (isReverse)
				{
					Point normalVector = rectangle.Normal * depth * -1;
					Point basePoint = rectangle.BasePoint + normalVector;
					cube.BasePoint = basePoint;
				}
				else
				{
					Point basePoint = rectangle.BasePoint;
					cube.BasePoint = basePoint;
				}
				// Only the confirmed pick passes true. Previews leave dimension and text links on
				// the original shape.
				if (changeLinkedItem)
				{
					ReplaceMeasureLinkageEntity(rectangle, cube, isReverse);
					ReplaceTextLinkageEntity(rectangle, cube);
				}
				// The source is deleted only after its links have been read and moved to the new
				// solid.
				rectangle.Delete();
			}
		}

		/// <summary>立方体の寸法線連動情報を変更します。</summary>
		/// <param name="rectangle">矩形</param>
		/// <param name="cube">立方体</param>
		/// <param name="isReverse">反転フラグ</param>
		private void ReplaceMeasureLinkageEntity(Rectangle rectangle, Cube cube, bool isReverse)
		{
			// Each dimension link is moved to the cube, with Parameter1's name mapped to the
			// matching lower-face or upper-face name. Plain point names are replaced whole.
			// OnLine* names are swapped inside the full Parameter1 string, so any other text in it
			// is kept. Any unmatched name leaves newParameter null, and ChangeMeasureLinkage then
			// only deletes the link.
			foreach (MeasureLinkItem linkItem in rectangle.GetMeasureLinkItems())
			{
				string parameterName = StringConvert.GetParameterName(linkItem.Parameter1);
				string newParameter = null;
				if (isReverse)
				{
					// Reverse extrusion leaves the original plane at the upper face, so each name
					// gets the OfUpper suffix.
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfUpper";
					}
					else if ("LeftTopPoint" == parameterName)
					{
						newParameter = "LeftTopPointOfUpper";
					}
					else if ("LeftBottomPoint" == parameterName)
					{
						newParameter = "LeftBottomPointOfUpper";
					}
					else if ("RightTopPoint" == parameterName)
					{
						newParameter = "RightTopPointOfUpper";
					}
					else if ("RightBottomPoint" == parameterName)
					{
						newParameter = "RightBottomPointOfUpper";
					}
					else if ("LeftPoint" == parameterName)
					{
						newParameter = "LeftPointOfUpper";
					}
					else if ("RightPoint" == parameterName)
					{
						newParameter = "RightPointOfUpper";
					}
					else if ("TopPoint" == parameterName)
					{
						newParameter = "TopPointOfUpper";
					}
					else if ("BottomPoint" == parameterName)
					{
						newParameter = "BottomPointOfUpper";
					}
					else if ("OnLineLeft" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineLeftOfUpper");
					}
					else if ("OnLineRight" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineRightOfUpper");
					}
					else if ("OnLineTop" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineTopOfUpper");
					}
					else if ("OnLineBottom" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineBottomOfUpper");
					}
				}
				else
				{
					// Forward extrusion keeps the original plane as the base face, so each name
					// gets the OfLower suffix.
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfLower";
					}
					else if ("LeftTopPoint" == parameterName)
					{
						newParameter = "LeftTopPointOfLower";
					}
					else if ("LeftBottomPoint" == parameterName)
					{
						newParameter = "LeftBottomPointOfLower";
					}
					else if ("RightTopPoint" == parameterName)
					{
						newParameter = "RightTopPointOfLower";
					}
					else if ("RightBottomPoint" == parameterName)
					{
						newParameter = "RightBottomPointOfLower";
					}
					else if ("LeftPoint" == parameterName)
					{
						newParameter = "LeftPointOfLower";
					}
					else if ("RightPoint" == parameterName)
					{
						newParameter = "RightPointOfLower";
					}
					else if ("TopPoint" == parameterName)
					{
						newParameter = "TopPointOfLower";
					}
					else if ("BottomPoint" == parameterName)
					{
						newParameter = "BottomPointOfLower";
					}
					else if ("OnLineLeft" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineLeftOfLower");
					}
					else if ("OnLineRight" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineRightOfLower");
					}
					else if ("OnLineTop" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineTopOfLower");
					}
					else if ("OnLineBottom" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineBottomOfLower");
					}
				}
				// Called even when newParameter is null, so that unmatched links are removed from
				// the dimension rather than left pointing at the deleted shape.
				this.ChangeMeasureLinkage(linkItem, cube, newParameter);
			}
		}

		#endregion

		#region 円に対する変換処理

		/// <summary>円から円柱に変換します。</summary>
		/// <param name="depth">押し出し量</param>
		/// <param name="isReverse">反転フラグ</param>
		/// <param name="changeLinkedItem">寸法線連動情報の変更するかどうか</param>
		private void ConvertCircle(DbEntities entities, double depth, bool isReverse, bool changeLinkedItem)
		{
			// Same flow as ConvertRectangle: only model circles are converted, the radius is
			// copied and the reverse flag shifts the base point back by depth.
			foreach (Circle circle in entities.OfType<Circle>())
			{
				if (!circle.IsModel)
				{
					continue;
				}
				Cylinder cylinder = (Cylinder)this.CreateEntity(typeof(Cylinder));
				cylinder.CopyCommonMember(circle);
				cylinder.Normal = circle.Normal;
				cylinder.Vector = circle.Vector;
				cylinder.Radius = circle.Radius;
				cylinder.Depth = depth;
				if (isReverse)
				{
					Point normalVector = circle.Normal * depth * -1;
					Point basePoint = circle.BasePoint + normalVector;
					cylinder.BasePoint = basePoint;
				}
				else
				{
					Point basePoint = circle.BasePoint;
					cylinder.BasePoint = basePoint;
				}
				if (changeLinkedItem)
				{
					ReplaceMeasureLinkageEntity(circle, cylinder, isReverse);
					ReplaceTextLinkageEntity(circle, cylinder);
				}
				circle.Delete();
			}
		}

		/// <summary>円柱の寸法線連動情報を変更します。</summary>
		/// <param name="circle">円</param>
		/// <param name="cylinder">円柱</param>
		/// <param name="isReverse">反転フラグ</param>
		private void ReplaceMeasureLinkageEntity(Circle circle, Cylinder cylinder, bool isReverse)
		{
			// Same mapping as for rectangles, except that circles have a single OnLine name, which
			// is swapped within Parameter1 to keep its remaining text.
			foreach (MeasureLinkItem linkItem in circle.GetMeasureLinkItems())
			{
				string parameterName = StringConvert.GetParameterName(linkItem.Parameter1);
				string newParameter = null;
				if (isReverse)
				{
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfUpper";
					}
					else if ("LeftTopPoint" == parameterName)
					{
						newParameter = "LeftTopPointOfUpper";
					}
					else if ("LeftBottomPoint" == parameterName)
					{
						newParameter = "LeftBottomPointOfUpper";
					}
					else if ("RightTopPoint" == parameterName)
					{
						newParameter = "RightTopPointOfUpper";
					}
					else if ("RightBottomPoint" == parameterName)
					{
						newParameter = "RightBottomPointOfUpper";
					}
					else if ("LeftPoint" == parameterName)
					{
						newParameter = "LeftPointOfUpper";
					}
					else if ("RightPoint" == parameterName)
					{
						newParameter = "RightPointOfUpper";
					}
					else if ("TopPoint" == parameterName)
					{
						newParameter = "TopPointOfUpper";
					}
					else if ("BottomPoint" == parameterName)
					{
						newParameter = "BottomPointOfUpper";
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfUpper");
					}
				}
				else
				{
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfLower";
					}
					else if ("LeftTopPoint" == parameterName)
					{
						newParameter = "LeftTopPointOfLower";
					}
					else if ("LeftBottomPoint" == parameterName)
					{
						newParameter = "LeftBottomPointOfLower";
					}
					else if ("RightTopPoint" == parameterName)
					{
						newParameter = "RightTopPointOfLower";
					}
					else if ("RightBottomPoint" == parameterName)
					{
						newParameter = "RightBottomPointOfLower";
					}
					else if ("LeftPoint" == parameterName)
					{
						newParameter = "LeftPointOfLower";
					}
					else if ("RightPoint" == parameterName)
					{
						newParameter = "RightPointOfLower";
					}
					else if ("TopPoint" == parameterName)
					{
						newParameter = "TopPointOfLower";
					}
					else if ("BottomPoint" == parameterName)
					{
						newParameter = "BottomPointOfLower";
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfLower");
					}
				}
				this.ChangeMeasureLinkage(linkItem, cylinder, newParameter);
			}
		}

		#endregion

		#region 楕円に対する変換処理

		/// <summary>楕円から楕円体に変換します。</summary>
		/// <param name="depth">押し出し量</param>
		/// <param name="isReverse">反転フラグ</param>
		/// <param name="changeLinkedItem">寸法線連動情報の変更するかどうか</param>
		private void ConvertEllipse(DbEntities entities, double depth, bool isReverse, bool changeLinkedItem)
		{
			// Same flow as ConvertCircle, with both radii copied to the elliptic cylinder.
			foreach (Ellipse ellipse in entities.OfType<Ellipse>())
			{
				if (!ellipse.IsModel)
				{
					continue;
				}
				EllipticCylinder ellipticCylinder = (EllipticCylinder)this.CreateEntity(typeof(EllipticCylinder));
				ellipticCylinder.CopyCommonMember(ellipse);
				ellipticCylinder.Normal = ellipse.Normal;
				ellipticCylinder.Vector = ellipse.Vector;
				ellipticCylinder.RadiusX = ellipse.RadiusX;
				ellipticCylinder.RadiusY = ellipse.RadiusY;
				ellipticCylinder.Depth = depth;
				if (isReverse)
				{
					Point normalVector = ellipse.Normal * depth * -1;
					Point basePoint = ellipse.BasePoint + normalVector;
					ellipticCylinder.BasePoint = basePoint;
				}
				else
				{
					Point basePoint = ellipse.BasePoint;
					ellipticCylinder.BasePoint = basePoint;
				}
				if (changeLinkedItem)
				{
					ReplaceMeasureLinkageEntity(ellipse, ellipticCylinder, isReverse);
					ReplaceTextLinkageEntity(ellipse, ellipticCylinder);
				}
				ellipse.Delete();
			}
		}

		/// <summary>楕円体の寸法線連動情報を変更します。</summary>
		/// <param name="ellipse">楕円</param>
		/// <param name="ellipticCylinder">楕円体</param>
		/// <param name="isReverse">反転フラグ</param>
		private void ReplaceMeasureLinkageEntity(Ellipse ellipse, EllipticCylinder ellipticCylinder, bool isReverse)
		{
			// Mapping identical to the circle case; unmatched names end with newParameter null and
			// the link removed.
			foreach (MeasureLinkItem linkItem in ellipse.GetMeasureLinkItems())
			{
				string parameterName = StringConvert.GetParameterName(linkItem.Parameter1);
				string newParameter = null;
				if (isReverse)
				{
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfUpper";
					}
					else if ("LeftTopPoint" == parameterName)
					{
						newParameter = "LeftTopPointOfUpper";
					}
					else if ("LeftBottomPoint" == parameterName)
					{
						newParameter = "LeftBottomPointOfUpper";
					}
					else if ("RightTopPoint" == parameterName)
					{
						newParameter = "RightTopPointOfUpper";
					}
					else if ("RightBottomPoint" == parameterName)
					{
						newParameter = "RightBottomPointOfUpper";
					}
					else if ("LeftPoint" == parameterName)
					{
						newParameter = "LeftPointOfUpper";
					}
					else if ("RightPoint" == parameterName)
					{
						newParameter = "RightPointOfUpper";
					}
					else if ("TopPoint" == parameterName)
					{
						newParameter = "TopPointOfUpper";
					}
					else if ("BottomPoint" == parameterName)
					{
						newParameter = "BottomPointOfUpper";
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfUpper");
					}
				}
				else
				{
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfLower";
					}
					else if ("LeftTopPoint" == parameterName)
					{
						newParameter = "LeftTopPointOfLower";
					}
					else if ("LeftBottomPoint" == parameterName)
					{
						newParameter = "LeftBottomPointOfLower";
					}
					else if ("RightTopPoint" == parameterName)
					{
						newParameter = "RightTopPointOfLower";
					}
					else if ("RightBottomPoint" == parameterName)
					{
						newParameter = "RightBottomPointOfLower";
					}
					else if ("LeftPoint" == parameterName)
					{
						newParameter = "LeftPointOfLower";
					}
					else if ("RightPoint" == parameterName)
					{
						newParameter = "RightPointOfLower";
					}
					else if ("TopPoint" == parameterName)
					{
						newParameter = "TopPointOfLower";
					}
					else if ("BottomPoint" == parameterName)
					{
						newParameter = "BottomPointOfLower";
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfLower");
					}
				}
				this.ChangeMeasureLinkage(linkItem, ellipticCylinder, newParameter);
			}
		}

		#endregion

		#region 正n角形に対する変換処理

		/// <summary>正n角形から正角柱に変換します。</summary>
		/// <param name="depth">押し出し量</param>
		/// <param name="isReverse">反転フラグ</param>
		/// <param name="changeLinkedItem">寸法線連動情報の変更するかどうか</param>
		private void ConvertRegularPolygon(DbEntities entities, double depth, bool isReverse, bool changeLinkedItem)
		{
			// Same flow as the other shapes, copying the radius and corner count so the prism
			// keeps the polygon's cross-section.
			foreach (RegularPolygon regularPolygon in entities.OfType<RegularPolygon>())
			{
				if (!regularPolygon.IsModel)
				{
					continue;
				}
				RegularPrism regularPrism = (RegularPrism)this.CreateEntity(typeof(RegularPrism));
				regularPrism.CopyCommonMember(regularPolygon);
				regularPrism.Normal = regularPolygon.Normal;
				regularPrism.Vector = regularPolygon.Vector;
				regularPrism.Radius = regularPolygon.Radius;
				regularPrism.Corners = regularPolygon.Corners;
				regularPrism.Depth = depth;
				if (isReverse)
				{
					Point normalVector = regularPolygon.Normal * depth * -1;
					Point basePoint = regularPolygon.BasePoint + normalVector;
					regularPrism.BasePoint = basePoint;
				}
				else
				{
					Point basePoint = regularPolygon.BasePoint;
					regularPrism.BasePoint = basePoint;
				}
				if (changeLinkedItem)
				{
					ReplaceMeasureLinkageEntity(regularPolygon, regularPrism, isReverse);
					ReplaceTextLinkageEntity(regularPolygon, regularPrism);
				}
				regularPolygon.Delete();
			}
		}

		/// <summary>正角柱の寸法線連動情報を変更します。</summary>
		/// <param name="regularPolygon">正N角形</param>
		/// <param name="regularPrism">正角柱</param>
		/// <param name="isReverse">反転フラグ</param>
		private void ReplaceMeasureLinkageEntity(RegularPolygon regularPolygon, RegularPrism regularPrism, bool isReverse)
		{
			// Only four names are mapped. MiddlePoint becomes PassCenterPoint..., and PassPoint
			// and OnLine are swapped within Parameter1 so the rest of the string is kept.
			foreach (MeasureLinkItem linkItem in regularPolygon.GetMeasureLinkItems())
			{
				string parameterName = StringConvert.GetParameterName(linkItem.Parameter1);
				string newParameter = null;
				if (isReverse)
				{
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfUpper";
					}
					else if ("PassPoint" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "PassPointOfUpper");
					}
					else if ("MiddlePoint" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "PassCenterPointOfUpper");
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfUpper");
					}
				}
				else
				{
					if ("CenterPoint" == parameterName)
					{
						newParameter = "CenterPointOfLower";
					}
					else if ("PassPoint" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "PassPointOfLower");
					}
					else if ("MiddlePoint" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "PassCenterPointOfLower");
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfLower");
					}
				}
				this.ChangeMeasureLinkage(linkItem, regularPrism, newParameter);
			}
		}

		#endregion

		#region ポリラインに対する変換処理

		/// <summary>ポリラインから立体メッシュに変換します。</summary>
		/// <param name="depth">押し出し量</param>
		/// <param name="isReverse">反転フラグ</param>
		/// <param name="changeLinkedItem">寸法線連動情報の変更するかどうか</param>
		private void ConvertPolyline(DbEntities entities, double depth, bool isReverse, bool changeLinkedItem, Viewport viewport)
		{
			// Only closed, coplanar, non-degenerate model polylines are converted. Every other
			// polyline is skipped and stays in the drawing.
			foreach (Polyline polyline in entities.OfType<Polyline>())
			{
				if (!polyline.IsModel)
				{
					continue;
				}
				if (!polyline.Closed)
				{
					continue;
				}
				PointArray pointArray = polyline.Points;
				Point normal = default;
				bool isSingle = false;
				// IsCoplanar returns the plane normal through ref, and reports isSingle when the
				// points do not define a usable plane; both failure cases skip the polyline.
				if (!pointArray.IsCoplanar(ref isSingle, ref normal))
				{
					continue;
				}
				if (isSingle)
				{
					continue;
				}
				// The normal is checked in viewport space when a viewport exists. If its Y there
				// is clearly negative, beyond the near-zero tolerance, the model-space normal is
				// reversed, so the solid's normal never points toward negative Y in that view.
				Point modelViewNormal = normal;
				if (viewport != null)
				{
					Matrix viewportMatrix = viewport.TransformMatrix;
					modelViewNormal *= viewportMatrix;
				}
				double modelViewNormalY = modelViewNormal.Y;
				if (modelViewNormalY < 0 && !Calc.IsNearZero(modelViewNormalY))
				{
					normal.Reverse();
				}
				// Builds an in-plane reference direction. It comes from the viewport's base plane
				// when there is a viewport, and from the Z axis otherwise. A normal parallel to
				// that axis takes the plane's own vector, or X. Otherwise the cross product is
				// used. Example: normal (1,0,0) crossed with Z (0,0,1) gives (0,-1,0).
				Point vector = default;
				if (viewport != null)
				{
					Point basePlaneNormal = viewport.BasePlaneNormal;
					if (normal.IsParallel(basePlaneNormal))
					{
						vector = viewport.BasePlaneVector;
					}
					else
					{
						Point basePlaneVector = viewport.BasePlaneNormal;
						Point vectorBase = Point.Cross(normal, basePlaneVector);
						vector = vectorBase.UnitVector();
					}
				}
				else
				{
					Point axis = Point.ZVector;
					if (normal.IsParallel(axis))
					{
						vector = Point.XVector;
					}
					else
					{
						Point axisZ = Point.ZVector;
						Point vectorBase = Point.Cross(normal, axisZ);
						vector = vectorBase.UnitVector();
					}
				}
				// The base point is the centre of the points' bounding box. Example: min (0,0,0)
				// and max (4,2,0) give (2,1,0).
				Point min = pointArray.Minimum();
				Point max = pointArray.Maximum();
				Point basePoint = new Point((max.X + min.X) * 0.5, (max.Y + min.Y) * 0.5, (max.Z + min.Z) * 0.5);
				Point cPoint = basePoint;
				// The polyface holds the outline points, with the box centre as its point and the
				// normal and vector computed above.
				Polyface polyface = new Polyface();
				polyface.Point = cPoint;
				polyface.Normal = normal;
				polyface.Vector = vector;
				polyface.SetPoints(pointArray);
				// The lower and upper planes both start at the outline's plane through the box
				// centre; the solid's depth is assigned afterwards.
				Plane plane = default;
				plane.Point = cPoint;
				plane.Normal = normal;
				PolyfaceSolid polyfaceSolid = (PolyfaceSolid)this.CreateEntity(typeof(PolyfaceSolid));
				polyfaceSolid.CopyCommonMember(polyline);
				polyfaceSolid.Normal = normal;
				polyfaceSolid.Vector = vector;
				polyfaceSolid.Polyface = polyface;
				polyfaceSolid.PlaneOfLower = plane;
				polyfaceSolid.PlaneOfUpper = plane;
				polyfaceSolid.BasePoint = basePoint;
				polyfaceSolid.HideRidgeline = true;
				// ArrangeBaseID is 1 only while Depth is assigned in the reverse case, and is set
				// back to 0 for every solid afterwards. The reverse flag therefore acts only
				// during the Depth assignment, so these three steps must stay in this order.
				if (isReverse)
				{
					polyfaceSolid.ArrangeBaseID = 1;
				}
				polyfaceSolid.Depth = depth;
				polyfaceSolid.ArrangeBaseID = 0;
				if (changeLinkedItem)
				{
					ReplaceMeasureLinkageEntity(polyline, polyfaceSolid, isReverse);
					ReplaceTextLinkageEntity(polyline, polyfaceSolid);
				}
				polyline.Delete();
			}
		}

		/// <summary>立体メッシュの寸法線連動情報を変更します。</summary>
		/// <param name="polyline">ポリライン</param>
		/// <param name="polyfaceSolid">立体メッシュ</param>
		/// <param name="isReverse">反転フラグ</param>
		private void ReplaceMeasureLinkageEntity(Polyline polyline, PolyfaceSolid polyfaceSolid, bool isReverse)
		{
			// StartPoint and EndPoint become indexed pass points, the first and the last (Count -
			// 1). Example: Count 5 maps EndPoint to index 4. PassPoint and OnLine are swapped
			// within Parameter1 to keep their indices.
			foreach (MeasureLinkItem linkItem in polyline.GetMeasureLinkItems())
			{
				string parameterName = StringConvert.GetParameterName(linkItem.Parameter1);
				string newParameter = null;
				if (isReverse)
				{
					if ("StartPoint" == parameterName)
					{
						newParameter = PrmName.get_PassPointsOfUpper(0);
					}
					else if ("EndPoint" == parameterName)
					{
						newParameter = PrmName.get_PassPointsOfUpper(polyline.Count - 1);
					}
					else if ("PassPoint" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "PassPointOfUpper");
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfUpper");
					}
				}
				else
				{
					if ("StartPoint" == parameterName)
					{
						newParameter = PrmName.get_PassPointsOfLower(0);
					}
					else if ("EndPoint" == parameterName)
					{
						newParameter = PrmName.get_PassPointsOfLower(polyline.Count - 1);
					}
					else if ("PassPoint" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "PassPointOfLower");
					}
					else if ("OnLine" == parameterName)
					{
						newParameter = linkItem.Parameter1.Replace(parameterName, "OnLineOfLower");
					}
				}
				this.ChangeMeasureLinkage(linkItem, polyfaceSolid, newParameter);
			}
		}

		#endregion

		#region 寸法線連動情報、文字情報の変更

		/// <summary>寸法線連動情報を変更します。</summary>
		/// <param name="linkItem">変更する寸法線情報</param>
		/// <param name="newEntity">変更する図形</param>
		/// <param name="newParameter">図形の変更パラメータ名</param>
		private void ChangeMeasureLinkage(MeasureLinkItem linkItem, DbEntity newEntity, string newParameter)
		{
			// The dimension's link is found through MeasureID and always deleted by name. It is
			// re-added to the new solid with the mapped parameter and the original Parameter2 only
			// when both are non-null.
			DbEntity entity = base.FindEntity(linkItem.MeasureID);
			entity.DeleteLinkageItem(linkItem.Name);
			if (newEntity != null && newParameter != null)
			{
				entity.AddLinkageItem(linkItem.Name, newEntity, newParameter, linkItem.Parameter2);
			}
		}

		/// <summary>文字情報を変更します。</summary>
		/// <param name="oldEntity">変更元の図形</param>
		/// <param name="newEntity">変更する図形</param>
		private void ReplaceTextLinkageEntity(DbEntity oldEntity, DbEntity newEntity)
		{
			// A null list means nothing is linked. Handles that do not resolve to a Text entity
			// are skipped, and each Text found replaces the old entity with the new one in its own
			// linkage.
			List<uint> list = oldEntity.GetLinkedList();
			if (list == null)
			{
				return;
			}
			foreach (uint handle in list)
			{
				if ((base.FindEntity(handle) is Text textEntity))
				{
					textEntity.ReplaceTextLinkageEntity(oldEntity, newEntity);
				}
			}
		}

		#endregion

		#region コマンド操作クラスへの情報

		/// <summary>初期化処理を行います。</summary>
		/// <returns>初期化の成功 = true、失敗 = false</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Initialization fails unless the selection is non-empty, cmd and args each have at
			// least four entries, args[1] is "TrackerInfo" and cmd[3] names one of the five
			// supported shapes.
			if (selectEntity.Count <= 0)
			{
				return false;
			}
			if (cmd.Length < 4)
			{
				return false;
			}
			if (args.Length < 4)
			{
				return false;
			}
			if (args[1] != "TrackerInfo")
			{
				return false;
			}
			if (cmd[3] == "Rectangle")
			{
				this.target = TargetType.Rectangle;
			}
			else if (cmd[3] == "Circle")
			{
				this.target = TargetType.Circle;
			}
			else if (cmd[3] == "Ellipse")
			{
				this.target = TargetType.Ellipse;
			}
			else if (cmd[3] == "RegularPolygon")
			{
				this.target = TargetType.RegularPolygon;
			}
			else if (cmd[3] == "Polyline")
			{
				this.target = TargetType.Polyline;
			}
			else
			{
				return false;
			}
			// Fields are set only after every check has passed, so a failed initialization leaves
			// them unset.
			this.selectEntity = selectEntity;
			this.selectVectorOnAxis = new SelectVectorOnAxis();
			// args[2] and args[3] are parsed as points; they give the axis origin and direction
			// along which the height is picked.
			this.basePoint = Point.Parse(args[2]);
			this.vector = Point.Parse(args[3]);
			return true;
		}

		/// <summary>実行準備時の処理を行います。</summary>
		public override void OnStart()
		{
			// The message asks for the height. The picker is given its axis from the drawing mode
			// and the parsed point and direction, then becomes the active selection item.
			this.OperationMessage = "高さを指定します。";
			this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
			this.SelectItem = this.selectVectorOnAxis;
		}
		#endregion

		#region コマンドステータスの操作
		/// <summary>入力欄の編集する直前に発生します。</summary>
		/// <param name="status">コマンドステータスオブジェクト</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// The status input box is disabled, so the depth can only be set by picking along the
			// axis.
			status.Enabled = false;
		}

		/// <summary>[↑]キーを押したときに発生します。</summary>
		public override void OnBack()
		{
			// Going back ends the command with ReSelectOnEnd set, and does not convert anything.
			this.ReSelectOnEnd = true;
			this.CommandEnd();
		}

		/// <summary>[↑]キーの状態を設定するときに発生します。</summary>
		/// <param name="status">コマンドステータスオブジェクト</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		#endregion

		#region 高さの変更

		/// <summary>座標情報を変更したときに発生します。</summary>
		/// <param name="tempItem">座標情報変更情報クラス</param>
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			// The previous preview is cancelled first, so each move shows a single fresh
			// conversion at the new depth. Passing false leaves linkages untouched.
			this.CancelUpdateEntities();
			this.Convert(tempItem, false);
		}

		/// <summary>座標情報の変更を終了したときに発生します。</summary>
		public override void OnLeaveVectorOnAxis()
		{
			// Leaving the axis without confirming discards the last preview, so the original
			// shapes stay as they were.
			this.CancelUpdateEntities();
		}

		/// <summary>座標情報が確定したときに発生します。</summary>
		/// <param name="item">座標情報変更情報クラス</param>
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			// The preview is cancelled, the conversion is redone with linkages rewired, and the
			// updates are flushed before the command ends.
			this.CancelUpdateEntities();
			this.Convert(item, true);
			this.FlushUpdateEntities();
			this.CommandEnd();
		}
		#endregion
	}
}
