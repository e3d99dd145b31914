/*
 * Builds the outline decoration drawn around route information text, sizes the rectangle it
 * occupies, and answers geometry queries about the text's outer edge and its link point.
 * GetDisplayExtendedDecorationRectangle is the shared base: the two create methods and
 * GetBlinkPartitionTextPrimitive each call it first and shape their circles, rectangles, rhombi or
 * triangles from that rectangle. The same scale rule appears in several methods: paper mode
 * divides by the surface or settings scale, otherwise StandardScale is used, and the result
 * multiplies sizes and the extendedDecorationSpace gap. GetEdge merges the edges of the text
 * primitives in the entity's own primitive list, and IsOnLineTextArea builds on it.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 経路情報記入テキスト
	/// </summary>
	public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint,
												IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity
												, IAddPoint, IDeletePoint
	{
		#region 外接装飾の拡張領域

		#region プロパティ実装
		/// <summary>
		/// 装飾の拡張領域を作成します。
		/// </summary>
		/// <param name="primitiveList">プリミティブリスト。</param>
		/// <param name="drawingSurface">描画面。<c>null</c>だと求まらない。</param>
		protected void CreateExtendedDecoration(PrimitiveList primitiveList, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
			{
			// Every shape below is derived from this rectangle's center, orientation (Normal and
			// Vector) and size.
			Math.Rectangle extends = this.GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings);

			// A near-zero width or height adds nothing, so no degenerate shapes are produced. Both
			// being non-zero also keeps the divisions by Width and Height further down defined.
			if( !ValleLia.Math.Calc.IsNearZero( extends.Width ) && !ValleLia.Math.Calc.IsNearZero( extends.Height ) )
				{
				// Scale factor for the gap. Example: paper mode on a non-layout surface with
				// TransformScale 0.01 gives 100, so a gap of 2 becomes 200 drawing units. A zero
				// scale, or null createSettings on a layout viewport, leaves it at 1.0.
				double magnification = 1.0;
				if (ScaleModePaper)
					{
					if (drawingSurface.Type != DrawingSurfaceType.LayoutViewport)
						{
						if (drawingSurface.TransformScale != 0.0)
							magnification = 1.0 / drawingSurface.TransformScale;
						}
					else
						{
						if (createSettings != null)
							{
							if (createSettings.Scale != 0)
								{
								magnification = 1.0 / createSettings.Scale;
								}
							}
						}
					}
				else
					{
					magnification = this.StandardScale;
					}

				// The gap between the inner and outer outlines of the "InArea" shapes, in drawing
				// units.
				double extendedDecorationSpace = this.extendedDecorationSpace * magnification;

				// For circle-type decorations a circle of diameter Height is added first. The
				// switch below can then add more shapes on top of it.
				if( this.IsCircleExtendedDecorationType() )
					{
					Primitives.Circle circle = new Primitives.Circle();
					circle.Shape.Normal = extends.Normal;
					circle.Shape.Vector = extends.Vector;
					circle.Shape.Center = extends.Center;
					circle.Shape.Radius = extends.Height * 0.5;
					primitiveList.Add( circle );

					#region 背景.
					PaintArea backgroundPaint = GetBkgndExtendedDecorationPrimitive( circle.Shape.Divide().ToArray() );
					if( backgroundPaint != null )
						{
						primitiveList.Add( backgroundPaint );
						}
					#endregion
					}

				// Each "InArea" case adds an inner shape inset by the gap, then jumps with goto to
				// its plain case, which adds the outer shape and its background.
				switch( this.ExtendedDecoration )
					{
					//小円
					case ExtendedDecorationType.SmallCircle:
						{
						Primitives.Circle circle = new Primitives.Circle();
						circle.Shape.Normal = extends.Normal;
						circle.Shape.Vector = extends.Vector;
						circle.Shape.Center = extends.Center;
						// Abs keeps the radius positive when the gap exceeds half the height.
						// Example: Height 4 and gap 3 give |2 - 3| = 1.
						circle.Shape.Radius = System.Math.Abs( extends.Height * 0.5 - extendedDecorationSpace );
						primitiveList.Add( circle );
						break;
						}

					//正方形
					case ExtendedDecorationType.Square:
						{
						Primitives.Rectangle square = new Primitives.Rectangle();
						square.Shape = extends;
						// A side of Height/√2 gives a square whose diagonal equals Height, so it
						// fits inside a circle of diameter Height. Example: Height 10 gives a side
						// of about 7.07.
						double squareL = square.Shape.Height / System.Math.Sqrt( 2.0 );
						square.Shape.Height = squareL;
						square.Shape.Width = squareL;
						primitiveList.Add( square );
						break;
						}
					//立方体
					case ExtendedDecorationType.Dice:
						{
						Primitives.Rectangle square = new Primitives.Rectangle();
						square.Shape = extends;
						double squareL = square.Shape.Height / System.Math.Sqrt( 2.0 );
						square.Shape.Height = squareL;
						square.Shape.Width = squareL;
						// Same square as the Square case, turned 45 degrees about the normal so
						// that it stands on a corner.
						Matrix rotateMatrix = Matrix.RotationV( extends.Normal, 45.0 );
						square.Shape.Vector *= rotateMatrix;
						primitiveList.Add( square );
						break;
						}
					//大円
					case ExtendedDecorationType.BigCircleInArea:
						{
						Primitives.Ellipse ellipse = new Primitives.Ellipse();
						ellipse.Shape.Normal = extends.Normal;
						ellipse.Shape.Vector = extends.Vector;
						ellipse.Shape.Center = extends.Center;

						// Each radius is pulled in by the gap along its own axis, with Abs against
						// negative values.
						ellipse.Shape.XRadius = System.Math.Abs( extends.Width * 0.5 - extendedDecorationSpace );
						ellipse.Shape.YRadius = System.Math.Abs( extends.Height * 0.5 - extendedDecorationSpace );
						primitiveList.Add( ellipse );
						}
						goto case ExtendedDecorationType.BigCircle;
					//大円_2
					case ExtendedDecorationType.BigCircle:
						{
						Primitives.Ellipse ellipse = new Primitives.Ellipse();
						ellipse.Shape.Normal = extends.Normal;
						ellipse.Shape.Vector = extends.Vector;
						ellipse.Shape.Center = extends.Center;

						// The outer ellipse touches the rectangle's sides, so a square rectangle
						// yields a circle.
						ellipse.Shape.XRadius = extends.Width * 0.5;
						ellipse.Shape.YRadius = extends.Height * 0.5;
						primitiveList.Add( ellipse );

						#region 背景.
						PaintArea backgroundPaint = GetBkgndExtendedDecorationPrimitive( ellipse.Shape.Divide().ToArray() );
						if( backgroundPaint != null )
							{
							primitiveList.Add( backgroundPaint );
							}
						#endregion
						}
						break;

					case ExtendedDecorationType.RectangleInArea:
						{
						Primitives.Rectangle rectangle = new Primitives.Rectangle();
						rectangle.Shape = extends;
						// The gap is removed on both sides. Example: 20 x 10 with a gap of 1
						// becomes 18 x 8.
						rectangle.Shape.Height = rectangle.Shape.Height - extendedDecorationSpace * 2.0;
						rectangle.Shape.Width = rectangle.Shape.Width - extendedDecorationSpace * 2.0;
						primitiveList.Add( rectangle );
						}
						goto case ExtendedDecorationType.Rectangle;
					//四角
					case ExtendedDecorationType.Rectangle:
						{
						Primitives.Rectangle rectangle = new Primitives.Rectangle();
						rectangle.Shape = extends;
						primitiveList.Add( rectangle );

						#region 背景.
						PaintArea backgroundPaint = GetBkgndExtendedDecorationPrimitive( extends.Edges );
						if( backgroundPaint != null )
							{
							primitiveList.Add( backgroundPaint );
							}
						#endregion
						}
						break;

					//ひし形
					case ExtendedDecorationType.RhombusInArea:
						{
						// atanHW is the angle whose tangent is Height/Width. The gap divided by
						// its cosine and sine gives the amounts taken off each dimension. Example:
						// for a 10 x 10 rectangle with gap 1 the angle is 45°, each value is about
						// 1.414, and the inner rhombus is about 7.17 x 7.17.
						double atanHW = System.Math.Atan( extends.Height / extends.Width );
						double cosW = extendedDecorationSpace / System.Math.Cos( atanHW );
						double sinH = extendedDecorationSpace / System.Math.Sin( atanHW );
						Math.Rectangle rect = extends;
						rect.Width = rect.Width - sinH * 2.0;
						rect.Height = rect.Height - cosW * 2.0;
						Primitives.Polyline associated = new Primitives.Polyline();
						associated.Closed = true;

						// The rhombus vertices are the midpoints of the shrunk rectangle's top,
						// right, bottom and left sides, taken in that order.
						Math.Point top = rect.Top;
						associated.Points.Add( top );

						Math.Point right = rect.Right;
						associated.Points.Add( right );

						Math.Point bottom = rect.Bottom;
						associated.Points.Add( bottom );

						Math.Point left = rect.Left;
						associated.Points.Add( left );

						primitiveList.Add( associated );
						}
						goto case ExtendedDecorationType.Rhombus;
					//ひし形
					case ExtendedDecorationType.Rhombus:
						{
						// The same four-midpoint rhombus on the full rectangle. The array is kept
						// so the background can use the same outline.
						Math.Point[] points = new Math.Point[4];

						Math.Point top = extends.Top;
						points[0] = top;

						Math.Point right = extends.Right;
						points[1] = right;

						Math.Point bottom = extends.Bottom;
						points[2] = bottom;

						Math.Point left = extends.Left;
						points[3] = left;

						Primitives.Polyline polyline = new Primitives.Polyline();
						polyline.Closed = true;
						polyline.Points.Add( points );
						primitiveList.Add( polyline );

						#region 背景.
						PaintArea backgroundPaint = GetBkgndExtendedDecorationPrimitive( points );
						if( backgroundPaint != null )
							{
							primitiveList.Add( backgroundPaint );
							}
						#endregion
						}
						break;

					//三角
					case ExtendedDecorationType.TriangleInArea:	//逆正三角形
					{
						Primitives.RegularPolygon polygon = new Primitives.RegularPolygon();
						polygon.Shape.Normal = extends.Normal;
						Math.Point yVector = extends.YVector;
						polygon.Shape.Vector = yVector;
						polygon.Shape.Corners = 3;
						// Width/√3 is the circumradius of an equilateral triangle with side Width.
						// Here it is reduced by twice the gap, and the center is moved up by a
						// further gap from the bottom.
						polygon.Shape.Radius = extends.Width / System.Math.Sqrt( 3.0 ) - extendedDecorationSpace * 2.0;
						Math.Point offset = extends.YVector * ( polygon.Shape.Radius * 0.5 + extendedDecorationSpace );
						Math.Point center = extends.Bottom + offset;
						polygon.Shape.Center = center;
						primitiveList.Add( polygon );
					}
						goto case ExtendedDecorationType.Triangle;
					case ExtendedDecorationType.Triangle:	//逆正三角形
						{
						Primitives.RegularPolygon polygon = new Primitives.RegularPolygon();
						polygon.Shape.Normal = extends.Normal;
						Math.Point yVector = extends.YVector;
						polygon.Shape.Vector = yVector;
						polygon.Shape.Corners = 3;
						// With R = Width/√3 the triangle's height is 1.5R = Width·√3/2, the height
						// GetDisplayExtendedDecorationRectangle sets for triangle types. Example:
						// Width 6 gives R ≈ 3.464, a height of about 5.196 and a center offset of
						// 1.732.
						polygon.Shape.Radius = extends.Width / System.Math.Sqrt( 3.0 );
						// R/2 is the triangle's inradius, so the center sits one inradius from
						// Bottom along YVector.
						Math.Point offset = extends.YVector * polygon.Shape.Radius * 0.5;
						Math.Point center = extends.Bottom + offset;
						polygon.Shape.Center = center;
						primitiveList.Add( polygon );

						#region 背景.
						// The background needs explicit corners, so the three vertices are read
						// back from the finished polygon.
						Math.Point[] edges = new Math.Point[3];
						Math.Point edge0 = polygon.Shape.get_Edge( 0 );
						edges[0] = edge0;
						Math.Point edge1 = polygon.Shape.get_Edge( 1 );
						edges[1] = edge1;
						Math.Point edge2 = polygon.Shape.get_Edge( 2 );
						edges[2] = edge2;
						PaintArea backgroundPaint = GetBkgndExtendedDecorationPrimitive( edges );
						if( backgroundPaint != null )
							{
							primitiveList.Add( backgroundPaint );
							}
						#endregion
						}
						break;
					case ExtendedDecorationType.NoneType:
						{
						// A triangle centered in the rectangle with radius Height/2 and no
						// background.
						Primitives.RegularPolygon polygon = new Primitives.RegularPolygon();
						polygon.Shape.Normal = extends.Normal;
						Math.Point yVector = extends.YVector;
						polygon.Shape.Vector = yVector;
						polygon.Shape.Center = extends.Center;
						polygon.Shape.Corners = 3;
						polygon.Shape.Radius = extends.Height * 0.5;
						primitiveList.Add( polygon );
						}
						break;
					default:
						break;

					}

				// Pen color, pattern, width and CG color are applied to every primitive in the
				// list, including any that were in it before this call.
				foreach( var p in primitiveList )
					{
					p.SetPenColor( this.PenColor );
					p.SetPenPattern( this.PenPattern );
					p.SetPenWidth( this.PenWidth );
					p.SetCGColor( this.CGColor );
					}

				GC.KeepAlive(this);
				}
			else
				{
				GC.KeepAlive(this);
				}
			}
		#endregion プロパティ実装

		#region メソッド

		/// <summary>
		/// 外装飾の背景のプリミティブを作る
		/// </summary>
		protected PaintArea GetBkgndExtendedDecorationPrimitive( Math.Point[] points )
			{
			// With Background off the callers receive null and add no fill.
			if(!Background)
				return null;

			PaintArea paint = new PaintArea();
			// The points are copied in order, each marked as a straight segment (not a spline), so
			// the fill follows the outline polygon exactly.
			for(int i = 0; i < points.Length; ++i)
				{
				Math.Point point = points[i];
				paint.Points.Add(point);
				paint.IsSplines.Add(false);
				}
			paint.Paint = PaintFlags.PathFrame;

			GC.KeepAlive(this);
			return paint;
			}


		/// <summary>
		/// 拡張装飾の表示される矩形領域を取得します。
		/// </summary>
		/// <param name="drawingSurface">描画面。<c>null</c>だとうまく求まらない。</param>
		/// <returns>拡張装飾を囲む矩形。</returns>
		public Math.Rectangle GetDisplayExtendedDecorationRectangle(IDrawingSurface drawingSurface)
			{
			// Passing null settings means a layout viewport in paper mode keeps magnification 1.0.
			return GetDisplayExtendedDecorationRectangle(drawingSurface, null);
			}

		/// <summary>
		/// 拡張装飾の表示される矩形領域を取得します。
		/// </summary>
		/// <param name="drawingSurface">描画面。<c>null</c>だとうまく求まらない。</param>
		/// <returns>拡張装飾を囲む矩形。</returns>
		protected virtual Math.Rectangle GetDisplayExtendedDecorationRectangle( IDrawingSurface drawingSurface, ShadingCreateSettings createSettings )
			{
			// Width, height and center are filled in below. Vector and Normal come from
			// GetDispVector for the given surface.
			Math.Rectangle dispLocation = new Math.Rectangle();

			//初期値も持たせる
			this.GetDispVector( drawingSurface, ref dispLocation.Vector, ref dispLocation.Normal );

			// Same scale rule as CreateExtendedDecoration. A zero scale or missing settings leaves
			// 1.0.
			double magnification = 1.0;
			if ( ScaleModePaper )
				{
				if (drawingSurface.Type != DrawingSurfaceType.LayoutViewport)
					{
					if (drawingSurface.TransformScale != 0.0)
						magnification = 1.0 / drawingSurface.TransformScale;
					}
				else if ( createSettings != null )
					{
					if ( createSettings.Scale != 0 )
						{
						magnification = 1.0 / createSettings.Scale;
						}
					}
				}
			else
				{
				magnification = this.StandardScale;
				}

			// Blink partition text chooses between the square size and the W/H sizes using its own
			// circle test instead of the general one.
			if( IsBlinkPartitionText() )//点滅区画文字列
				{
				if( IsCircleExtendedDecorationTypeForBlinkPartition() )
					{
					dispLocation.Width = this.ExtendedDecorationSize * magnification;
					dispLocation.Height = this.ExtendedDecorationSize * magnification;
					}
				else
					{
					dispLocation.Width = this.ExtendedDecorationSizeW * magnification;
					dispLocation.Height = this.ExtendedDecorationSizeH * magnification;
					}
				}
			else
				{
				if( IsCircleExtendedDecorationType() )
					{
					dispLocation.Width = this.ExtendedDecorationSize * magnification;
					dispLocation.Height = this.ExtendedDecorationSize * magnification;
					}
				else
					{
					dispLocation.Width = this.ExtendedDecorationSizeW * magnification;
					if( this.IsTriangleExtendedDecorationType() )
						{
						// For triangles the height is tied to the width as an equilateral
						// triangle's height (Width·√3/2), ignoring ExtendedDecorationSizeH.
						// Example: width 6 gives about 5.196.
						dispLocation.Height = dispLocation.Width * 0.5 * System.Math.Sqrt( 3.0 );	//一定にする
						}
					else
						{
						dispLocation.Height = this.ExtendedDecorationSizeH * magnification;
						}
					}
				}

			//外接装飾位置をオフセットで加減算する
			Math.Point offSetPandO = Offset; //ローカルオフセット
			// The anchor is the primitive's point plus the local Offset. The two switches below
			// then move the center so that the anchor falls on the edge named by BaseAlignment.
			Math.Point pOff = primitive.Point + offSetPandO;
			dispLocation.Center = pOff;

			//ベースアラインメント位置により、中心の平行移動量の付加
			switch( this.BaseAlignment )
				{
				case ValleLia.Drawing.Text.Alignment.LeftTop:
				case ValleLia.Drawing.Text.Alignment.Left:
				case ValleLia.Drawing.Text.Alignment.LeftBottom:
					// For left alignments the center moves half a width along Vector, which leaves
					// the anchor on the left edge. Example: width 10 moves it 5 units.
					Math.Point addVecForY = dispLocation.Vector * dispLocation.Width * 0.5;
					dispLocation.Center += addVecForY;
					break;
				case ValleLia.Drawing.Text.Alignment.Top:
				case ValleLia.Drawing.Text.Alignment.Center:
				case ValleLia.Drawing.Text.Alignment.Bottom:
					//何もしない
					break;
				case ValleLia.Drawing.Text.Alignment.RightTop:
				case ValleLia.Drawing.Text.Alignment.Right:
				case ValleLia.Drawing.Text.Alignment.RightBottom:
					// For right alignments the center moves the opposite way, which leaves the
					// anchor on the right edge.
					Math.Point subVecForY = dispLocation.Vector * dispLocation.Width * 0.5;
					dispLocation.Center -= subVecForY;
					break;
				}

			switch( this.BaseAlignment )
				{
				case ValleLia.Drawing.Text.Alignment.LeftTop:
				case ValleLia.Drawing.Text.Alignment.Top:
				case ValleLia.Drawing.Text.Alignment.RightTop:
					// For top alignments the center moves half a height along YVector, which puts
					// the anchor on the top edge. Bottom alignments move it the opposite way.
					Math.Point addVec = dispLocation.YVector * dispLocation.Height * 0.5;
					dispLocation.Center += addVec;
					break;
				case ValleLia.Drawing.Text.Alignment.Left:
				case ValleLia.Drawing.Text.Alignment.Center:
				case ValleLia.Drawing.Text.Alignment.Right:
					//何もしない
					break;
				case ValleLia.Drawing.Text.Alignment.LeftBottom:
				case ValleLia.Drawing.Text.Alignment.Bottom:
				case ValleLia.Drawing.Text.Alignment.RightBottom:
					Math.Point subVec = dispLocation.YVector * dispLocation.Height * 0.5;
					dispLocation.Center -= subVec;
					break;
				}

			GC.KeepAlive(this);
			return dispLocation;
			
			}

		#region 点滅区画用に追加したもの
		/// <summary>
		/// 点滅区画用に高さを拡張領域から取得するため、拡張領域の高さから横幅への補足
		/// 点滅区画用の高さ補正をするため、画面に描画するプリミティブを求める
		/// </summary>
		protected virtual ValleLia.Primitives.Text GetBlinkPartitionTextPrimitive(ValleLia.Primitives.Text sourceText, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
			{
			//シャードしない様にクローンを作る。
			ValleLia.Primitives.Text clone = sourceText.Clone() as ValleLia.Primitives.Text;
			ValleLia.Drawing.Text.Setting currentSetting;

			if ( IsCircleExtendedDecorationTypeForBlinkPartition() )
				{
				//拡張領域と倍率の取得
				Math.Rectangle extends = this.GetDisplayExtendedDecorationRectangle( drawingSurface, createSettings );

				// For circle types all margins, spacing and line space are cleared and the text is
				// centered, so the measured text box is only the glyphs.
				currentSetting = clone.Setting;
				currentSetting.LineSpace = 0.0;		//行高さを排除して文字列中心揃えの対応
				currentSetting.LeftRightMargin = 0.0;	//左右マージンを排除
				currentSetting.TopBottomMargin = 0.0;	//上下マージンを排除
				currentSetting.Magnification = this.FontRatio;	//文字倍率の設定
				currentSetting.Space = 0.0;			//文字間隔を排除
				currentSetting.Position = Alignment.Center;	//文字中心の基点

				clone.Setting = currentSetting;

				//文字列領域の取得
				Math.Point[] edge = clone.GetEdge( drawingSurface );
				//文字列領域幅を取得
				double textAreaWidth = edge[1].Distance( edge[2] );
				// The text box width comes from edge 1 to edge 2 and its height from edge 0 to
				// edge 1.
				double textAreaHeight = edge[0].Distance( edge[1] );

				// Chord length used as the limit on text height. Circle types other than Circle1
				// and Circle2 keep the full rectangle width.
				double clacEDParam = extends.Width;

				//拡張領域取得時のスケールから引き伸ばす
				double stscale = 1.0;
				if( ScaleModePaper )
					{
					if( drawingSurface.Type != DrawingSurfaceType.LayoutViewport )
						{
						if( drawingSurface.TransformScale != 0.0 )
							stscale = 1.0 / drawingSurface.TransformScale;
						}
					else if( createSettings != null )
						{
						if( createSettings.Scale != 0 )
							{
							stscale = 1.0 / createSettings.Scale;
							}
						}
					}
				else
					{
					stscale = this.StandardScale;
					}


				// The gap is scaled with the same factor as the decoration so that Circle2 matches
				// the inner circle drawn by CreateExtendedDecorationForBlinkPartition.
				double extendedDecorationSpace = this.extendedDecorationSpace * stscale;


				switch( this.ExtendedDecorationForBlinkPartition )
					{
					//大円
					case ExtendedDecorationTypeForBlinkPartition.Circle1:
						{
						// 2·√(r² − v²) is the length of the vertical chord at a horizontal
						// distance v from the circle's center. This is the height available at the
						// text's left and right ends. Example: r = 5 and v = 3 give 8.
						double hrHeight = this.ExtendedDecorationSize * stscale * 0.5;
						double v = textAreaWidth * 0.5;
						if( hrHeight > v )
							clacEDParam = System.Math.Sqrt( hrHeight * hrHeight - v * v ) * 2.0;
						else
							{
							// The text is as wide as the circle or wider, so no height is
							// available.
							clacEDParam = 0.0;
							}
						break;
						}
					//大円＋小円
					case ExtendedDecorationTypeForBlinkPartition.Circle2:
						{
						// The same chord, but on the inner circle whose radius is reduced by the
						// gap.
						double edHrHeight = this.ExtendedDecorationSize * stscale * 0.5 - extendedDecorationSpace;
						double texHrLegth = textAreaWidth * 0.5;
						if( edHrHeight > texHrLegth )
							{
							clacEDParam = System.Math.Sqrt( edHrHeight * edHrHeight - texHrLegth * texHrLegth ) * 2.0;
							}
						else
							{
							clacEDParam = 0.0;
							}
						break;
						}
					}

					{
					//大円の横幅算出
					double squareSideAreaLegth = clacEDParam;
					// Only text taller than the chord is shrunk. Example: height 10 and chord 8
					// scale the magnification by 0.8. A chord of 0 with a positive height gives 0,
					// which the 0.2 floor then raises.
					if( textAreaHeight > squareSideAreaLegth )
						{
						//文字列倍率 = 文字列倍率 × （大円の横幅/文字列の幅）
						double newFontSize = currentSetting.Magnification * ( squareSideAreaLegth / textAreaHeight );
						currentSetting.Magnification = newFontSize;//文字列倍率の更新
						const double limitFont = 0.2;	//倍率を小さくしすぎないための制限。
						if( newFontSize < limitFont ) currentSetting.Magnification = limitFont;
						}
					}


				//外接装飾中心の位置取得
				Math.Point calcED = extends.Center - clone.Point;
				// The offset moves the clone from its own point to the decoration's center.
				clone.Offset = calcED;

				// The magnification was changed after the earlier write back, so the settings are
				// assigned to the clone again here.
				clone.Setting = currentSetting;//文字列倍率の更新
				}
			else//大円以外の場合、文字列を括弧で囲む
				{
				// Types that are not circles leave the size unchanged and wrap the string in the
				// selected pair of brackets. Unknown types leave the string as it is.
				currentSetting = clone.Setting;

				switch( this.ExtendedDecorationForBlinkPartition )
					{
					case ExtendedDecorationTypeForBlinkPartition.SquareBrackets:
						string strSquareEnd = "]";
						currentSetting.String = "[" + currentSetting.String + strSquareEnd;
						break;
					case ExtendedDecorationTypeForBlinkPartition.CornerBrackets:
						string strCornerEnd = "」";
						currentSetting.String = "「" + currentSetting.String + strCornerEnd;
						break;
					case ExtendedDecorationTypeForBlinkPartition.LenticularBrackets:
						string strLenticularEnd = "】";
						currentSetting.String = "【" + currentSetting.String + strLenticularEnd;
						break;
					case ExtendedDecorationTypeForBlinkPartition.Parentheses:
						string strParenthesisEnd = "）";
						currentSetting.String = "（" + currentSetting.String + strParenthesisEnd;
						break;
					case ExtendedDecorationTypeForBlinkPartition.AngleBrackets:
						string strAngleEnd = "〉";
						currentSetting.String = "〈" + currentSetting.String + strAngleEnd;
						break;
					case ExtendedDecorationTypeForBlinkPartition.DoubleAngleBrackets:
						string strDoubleAngleEnd = "≫";
						currentSetting.String = "≪" + currentSetting.String + strDoubleAngleEnd;
						break;

					default:
						break;
					}

				clone.Setting = currentSetting;
				}

			GC.KeepAlive(this);
			return clone;
			}
		#endregion 点滅区画用に追加したもの

		#region 点滅区画用に外接装飾表示するプリミティブリストを求める
		/// <summary>
		/// <para>点滅区画の間隔値を削る場合の拡張領域を外接装飾した拡張領域を土台にして作成する処理</para>
		/// </summary>
		/// <param name="primitiveList">プリミティブリスト。</param>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="createSettings">シェーディング設定</param>
		protected virtual void CreateExtendedDecorationForBlinkPartition(PrimitiveList primitiveList,
															  IDrawingSurface drawingSurface,
															  ShadingCreateSettings createSettings
														     )
			{
			// Only the circle types are drawn here. Other types give no shapes because the bracket
			// text replaces them.
			if ( IsCircleExtendedDecorationTypeForBlinkPartition() )
				{
				Math.Rectangle extends = this.GetDisplayExtendedDecorationRectangle( drawingSurface, createSettings );
				if ( !ValleLia.Math.Calc.IsNearZero( extends.Width ) && !ValleLia.Math.Calc.IsNearZero( extends.Height ) )
					{
					//背景表示は文字列を表示するため判定しない
					Primitives.Circle circle;
					Primitives.Circle circle2;
					//拡張領域と倍率の取得			
					{
						double magnification = 1.0;

						if( ScaleModePaper )
							{
							if( drawingSurface.Type != DrawingSurfaceType.LayoutViewport )
								{
								if( drawingSurface.TransformScale != 0.0 )
									{
									magnification = 1.0 / drawingSurface.TransformScale;
									}
								}
							else if ( createSettings != null )
								{
								if ( createSettings.Scale != 0 )
									{
									magnification = 1.0 / createSettings.Scale;
									}
								}
							}
						else
							{
							magnification = this.StandardScale;
							}

						if ( IsCircleExtendedDecorationTypeForBlinkPartition() )
							{
							//直径で見る
							circle = new Primitives.Circle();
							circle.Shape.Normal = extends.Normal;
							circle.Shape.Vector = extends.Vector;
							circle.Shape.Center = extends.Center;
							// The outer circle has diameter Height. Circle2 adds a second circle
							// inside it, inset by the scaled gap, with Abs against a negative
							// radius.
							double hrHeight = extends.Height * 0.5;
							circle.Shape.Radius = hrHeight;
							primitiveList.Add(circle);

							if( this.ExtendedDecorationForBlinkPartition == ExtendedDecorationTypeForBlinkPartition.Circle2 )//大円と小円の重複
								{
								//外接領域の間隔でボーダーを表示
								double extendedDecorationSpace = this.extendedDecorationSpace * magnification;
								circle2 = new Primitives.Circle();
								circle2.Shape.Normal = extends.Normal;
								circle2.Shape.Vector = extends.Vector;
								circle2.Shape.Center = extends.Center;
								circle2.Shape.Radius = System.Math.Abs( hrHeight - extendedDecorationSpace );
								primitiveList.Add( circle2 );
								}
							}
					
					}

					// As in CreateExtendedDecoration, pen settings go to every primitive in the
					// list.
					foreach( var p in primitiveList )
						{
						p.SetPenColor( this.PenColor );
						p.SetPenPattern( this.PenPattern );
						p.SetPenWidth( this.PenWidth );
						p.SetCGColor( this.CGColor );
						}
					GC.KeepAlive(this);
					}
				else
					{
					GC.KeepAlive(this);
					}
				}
			}
		#endregion 点滅区画用に外接装飾表示するプリミティブリストを求める
		#endregion メソッド
		#endregion 外接装飾の拡張領域

		/// <summary>
		/// 指定された描画面での経路情報文字列の外周辺を求めます。
		/// </summary>
		/// <param name="drawingSurface">描画面。nullだと求まらない。</param>
		/// <returns>経路情報文字列の外周辺を表す、4点を含む配列。</returns>
		/// <remarks>面に投影した際の経路情報文字列プリミティブリストを取得し、文字列領域四点配列を取得して、
		///			平行四辺形となる座標を求める</remarks>
		public virtual Math.Point[] GetEdge( IDrawingSurface drawingSurface )
			{
			// Without a surface no projection is possible.
			if( null == drawingSurface )
				return null;

			// The entity's own primitive list is built for this surface with no shading settings.
			Primitives.PrimitiveList list = GetPrimitiveList( drawingSurface, null );

			ValleLia.Primitives.Text stringPrimitive = null;
			ValleLia.Primitives.Text edPrimitive = null;	//拡張領域プリミティブ

			if( null != list )
				{
				// The first Text primitive in the list is kept as edPrimitive, and each later one
				// overwrites stringPrimitive. When there is a single text, both refer to the same
				// primitive.
				foreach( ValleLia.Primitives.Primitive primitive in list )
					{
					ValleLia.Primitives.Text textPrimitive = primitive as ValleLia.Primitives.Text;
					if( null != textPrimitive )
						{
						//経路情報の文字列の大枠の領域を求めて使用する
						if( null == edPrimitive )
							{
							edPrimitive = textPrimitive;
							}

						//経路情報の文字列の大枠のベースポイントを求めて使用する
						//常に更新される
						stringPrimitive = textPrimitive;
						}
					}
				}

			//経路情報記入テキストが大円を1つ所有します
			//その場合の領域取得を行う
			if( null != edPrimitive )
				{
				//文字列と拡張領域なら文字領域を変更する
				if( ContainsRefrigerantSizeNameInCircle()
					&& drawingSurface is Viewport )
					{
					// On a Viewport, when ContainsRefrigerantSizeNameInCircle is true, the
					// rectangle from GetRefrigerantSizeNameInCircleRect is returned. Its corners
					// are reordered as 2, 3, 0, 1.
					Math.Rectangle rect = GetRefrigerantSizeNameInCircleRect( drawingSurface, edPrimitive );

					Math.Point[] refRetPoints = new Math.Point[4];
					{
					Math.Point point4 = rect.get_Edge( 2 );
					refRetPoints[0] = point4;
					Math.Point point3 = rect.get_Edge( 3 );
					refRetPoints[1] = point3;
					Math.Point point2 = rect.get_Edge( 0 );
					refRetPoints[2] = point2;
					Math.Point point1 = rect.get_Edge( 1 );
					refRetPoints[3] = point1;
					}
					GC.KeepAlive(this);
					return refRetPoints;
					}

				Math.Point[] points1 = stringPrimitive.GetEdge( drawingSurface );
				Math.Point[] points2 = edPrimitive.GetEdge( drawingSurface );

				//抽出した点から経路情報の文字列の外周辺を算出する
				if( !IsRightSideBaseAlignment() )
					{
					Math.Point[] points = new Math.Point[4];
					points[0] = points2[0];
					points[1] = points1[1];
					points[2] = points1[2];
					points[3] = points2[3];

					GC.KeepAlive(this);
					return points;
					}

				Math.Point[] rightPoints = new Math.Point[4];
				rightPoints[0] = points1[0];
				rightPoints[1] = points2[1];
				rightPoints[2] = points2[2];
				rightPoints[3] = points1[3];
				GC.KeepAlive(this);
				return rightPoints;
				}

			// A list with no Text primitive gives null.
			GC.KeepAlive(this);
			return null;
			}

		/// <summary>
		/// リンク関連付け地点を所有する実体の指定面投影した時の基点を取得します。
		/// </summary>
		/// <param name="externalID">配管用名称の外部ID。</param>
		/// <param name="id">配管用名称のID。</param>
		/// <returns>リンク元の接続中心の指定面投影した時の座標。</returns>
		public Math.Point GetLinkedBasePoint( uint externalID, uint id )
			{
			// Uses the entity's owner surface as the projection plane.
			return this.GetLinkedBasePoint( this.OwnerDrawingSurface, externalID, id );
			}

		/// <summary>
		/// リンク関連付け地点を所有する実体の指定面投影した時の基点を取得します。
		/// </summary>
		/// <param name="externalID">配管用名称の外部ID。</param>
		/// <param name="id">配管用名称のID。</param>
		/// <param name="drawingSurface">面投影の平面。</param>
		/// <returns>リンク元の接続中心の指定面投影した時の座標。</returns>
		public Math.Point GetLinkedBasePoint( IDrawingSurface drawingSurface, uint externalID, uint id )
			{
			// リンク元を求めます。
			Entity referrer = this.FindEntity( externalID, id ) as Entity;

			if( null == referrer )
				{
				// With no referrer found, the entity's own base point is returned.
				Math.Point returnPoint = primitive.BasePoint;
				GC.KeepAlive(this);
				return returnPoint;
				}

			IRoute route = GetIRoute( referrer );

			if( null != route )
				{
				//凸型管ID対応
				Math.Point calcPoint = new Math.Point();
				// A frame-arc route base point takes precedence when
				// TryGetLinkedFrameArcRouteBasePoint finds one.
				if( TryGetLinkedFrameArcRouteBasePoint( drawingSurface, externalID, id, ref calcPoint ) )
					{
					return calcPoint;
					}

				ValleLia.Math.Point basePointRev = this.BasePoint;
				ValleLia.Math.Point lineNormalPoint = GetLeadLineNoArrowPoint();
				ValleLia.Math.Point linePoint1 = route.StartPoint + GetExternalBasePoint( referrer );
				ValleLia.Math.Point linePoint2 = route.EndPoint + GetExternalBasePoint( referrer );

				// With a null surface no transform is applied. In every case Z is cleared, so the
				// intersection below is computed in XY only.
				if( null != drawingSurface )
					{
					basePointRev *= drawingSurface.TransformMatrix;
					lineNormalPoint *= drawingSurface.TransformMatrix;
					linePoint1 *= drawingSurface.TransformMatrix;
					linePoint2 *= drawingSurface.TransformMatrix;
					}

				//Ｚ成分は削除
				basePointRev.Z = 0.0;
				lineNormalPoint.Z = 0.0;

				linePoint1.Z = 0.0;
				linePoint2.Z = 0.0;

				// InterpolaterRev is the position along the route as a fraction of its length. It
				// stays 0 when the two end points coincide in XY, which gives the route's start
				// point.
				Math.Point retRev = new Math.Point();
				double InterpolaterRev = 0.0;
				if( !linePoint1.IsNearXY( linePoint2 ) )
					{
					// The lead line from the base point is crossed with the route. When they do
					// not cross, the base point itself is projected onto the route instead.
					if( Math.Line.GetCrossPointXY( linePoint1, linePoint2, basePointRev, lineNormalPoint, true, ref retRev ) )
						{
						InterpolaterRev = Math.Line.GetProjectInterpolaterXY( linePoint1, linePoint2, retRev );
						}
					else
						{
						InterpolaterRev = Math.Line.GetProjectInterpolaterXY( linePoint1, linePoint2, basePointRev );
						}
					}
				Math.Point positionExternalBasePoint = GetExternalBasePoint( referrer );
				Math.Point point2 = route.EndPoint;
				// The fraction is applied to the untransformed route end points. Example: 0.25 on
				// a route from (0,0) to (8,0) gives (2,0) plus the external base offset.
				Math.Point returnPoint = Math.Line.Lerp( route.StartPoint, point2, InterpolaterRev ) + positionExternalBasePoint;
				GC.KeepAlive(this);
				return returnPoint;
				}

			#region electricwire
			ElectricWire electricWire = referrer as ElectricWire;
			if( null != electricWire )
				{
				// 電線管の場合は中心を固定に表示します。
				uint lefDocID = 0;
				// A link whose document ID, item ID and Parameter1 "CenterPoint" all match pins
				// the point to the wire's center, with no external offset added.
				LinkageItem linkageItem = this.GetLinkageItemWithExternal( "RouteInfomationLink", ref lefDocID );
				if( null != linkageItem )
					{
					if( lefDocID == externalID && linkageItem.ID == id && linkageItem.Parameter1 == "CenterPoint" )
						{
						Math.Point point2 = electricWire.CenterPoint;
						GC.KeepAlive(this);
						return point2;
						}
					}

				// Otherwise the wire computes the link point from this entity's link base point,
				// and the external offset is added.
				Math.Point basePoint = GetElectricWireLinkBasePoint();
				Math.Point positionExternalBasePoint = GetExternalBasePoint( electricWire );
				Math.Point returnPoint = electricWire.GetRouteInfomationLinkPoint( drawingSurface, basePoint ) + positionExternalBasePoint;

				GC.KeepAlive(this);
				return returnPoint;
				}
			#endregion electricwire

			IRouteInfomation routeInfomation = referrer as IRouteInfomation;
			if( null != routeInfomation )
				{
				// リンク元が経路情報記入であればその記入点を返します。
				Math.Point positionExternalBasePoint = GetExternalBasePoint( referrer );
				// A referrer that is itself route information gives its own entry point, chosen by
				// UseConnectCenter.
				Math.Point returnPoint = routeInfomation.GetRouteInfomationBasePoint( this.UseConnectCenter ) + positionExternalBasePoint;
				GC.KeepAlive(this);
				return returnPoint;
				}

			// Any other referrer gives its base point plus the external base offset.
			Math.Point otherPointExternalBasePoint = GetExternalBasePoint( referrer );
			Math.Point otherPoint = referrer.BasePoint + otherPointExternalBasePoint;
			GC.KeepAlive(this);
			return otherPoint;
			}


		/// <summary>
		/// 投影面上で、指定直線と記入テキストのエリアが線上に有るかどうか
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="line">指定直線</param>
		/// <returns>指定直線が記入テキストのエリアが線上に有る場合は<c>true</c></returns>
		/// <remarks>記入テキストのエリアを元に、記入テキストの縦向きか横向きかで、指定した直線が記入テキストエリアの配置した位置と比較をする処理である</remarks>
		public bool IsOnLineTextArea(IDrawingSurface drawingSurface, Math.Line line)
			{
			// With no edge, or fewer than four points, the method falls through and returns true.
			Math.Point[] points = this.GetEdge(drawingSurface);
			if (points != null && points.Length > 3)
				{
				//投影済で比較を行う。
				Math.Point lineVec = line.Vector;
				// The two side vectors of the text box start at corner 0: textVec1 toward corner 1
				// and textVec3 toward corner 3.
				Math.Point textVec1 = points[0] - points[1];
				Math.Point textVec3 = points[0] - points[3];

				// The side whose ComponentsOfVector value against the line direction has the
				// larger absolute value is treated as the side along the line.
				if (System.Math.Abs(textVec1.ComponentsOfVector(lineVec)) > System.Math.Abs(textVec3.ComponentsOfVector(line.Vector)))
					{
					//指定直線と2辺のtextVec1で長さを見て、配置している方向で同方向かを見る
					if (line.Length() < points[0].Distance(points[1]))
						{
						GC.KeepAlive(this);
						return false;
						}
					}
				else
					{
					//指定直線と2辺のtextVec3で長さを見て、配置している方向で同方向かを見る
					if (line.Length() < points[0].Distance(points[3]))
						{
						GC.KeepAlive(this);
						return false;
						}
					}
				}

			// True means the line is at least as long as the text box side it runs along. Example:
			// with sides 10 and 4 and a line of length 8 along the 10 side, the method returns
			// false.
			return true;
			}
		}
	
	}
