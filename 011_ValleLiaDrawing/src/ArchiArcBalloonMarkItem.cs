/*
 * Draws circular balloons labelled with Name where an arc meets the edges of the visible drawing
 * area, or at the arc's ends if they lie inside it. Draw works out the visible range in paper
 * coordinates and insets it by half a balloon. It then asks GetPoints for at most two positions
 * along the arc and draws each as a filled, outlined circle with the label centred in it. Four
 * application-wide settings choose which sides get a balloon. The direction from the arc's start
 * to its end decides which of those settings apply to the first and second position.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Point = ValleLia.Math.Point;
using Matrix = System.Drawing.Drawing2D.Matrix;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Drawing
{
	/// <summary>	犇弌夕更把偉
	/// </summary>
	public class ArchiArcBalloonMarkItem : MarkItem
	{
		
		
		/// <summary>	把偉瓊斑
		/// </summary>
		public string Name;

		/// <summary>	晩崔弌
		/// </summary>
		public ValleLia.Math.Arc Arc;

		
		/// <summary>
		/// Balloon positions come from the view range computed in Draw, not from the item alone, so
		/// this is off and GetDrawRange returns an empty rectangle.
		/// </summary>
		public override bool EnableDrawRange
		{
			get
			{
				return false;
			}
		}

		
		/// <summary>	?餅討惘偌仂?
		/// </summary>
		/// <param name="angle">	僻墆
		/// </param>
		/// <param name="range">	?夕
		/// </param>
		/// <param name="scale">	嶁
		/// </param>
		/// <returns>	????
		/// </returns>
		internal override bool Contains( double angle, RectangleF range, float scale )
		{
			// Containment always succeeds, whatever the angle, range or scale.
			return true;
		}

		
		/// <summary>	?餅討惘偌仂?
		/// </summary>
		/// <param name="range">	?夕
		/// </param>
		/// <param name="scale">	嶁
		/// </param>
		/// <returns>	????
		/// </returns>
		internal override bool Contains( RectangleF range, float scale )
		{
			return true;
		}


		/// <summary>	?餅討惘偌仂?
		/// </summary>
		/// <param name="angle">	僻墆
		/// </param>
		/// <param name="range">	?夕
		/// </param>
		/// <param name="scale">	嶁
		/// </param>
		/// <returns>	????
		/// </returns>
		internal override bool Intersects( double angle, RectangleF range, float scale )
		{
			// Intersection always fails, whatever the arguments.
			return false;
		}


		/// <summary>	?餅討惘偌仂?
		/// </summary>
		/// <param name="range">	?夕
		/// </param>
		/// <param name="scale">	嶁
		/// </param>
		/// <returns>	????
		/// </returns>
		internal override bool Intersects( RectangleF range, float scale )
		{
			return false;
		}


		/// <summary>	?裟
		/// </summary>
		/// <param name="scale">	嶁
		/// </param>
		/// <returns>	?裟
		/// </returns>
		internal override RectangleF GetDrawRange( float scale )
		{
			return new RectangleF();
		}
		

		/// <summary>	?踞
		/// </summary>
		/// <param name="drawingResource">	??擲坿壽
		/// </param>
		internal override void Draw( DrawingResource drawingResource )
		{
			// Nothing is drawn without a viewport.
			Viewport viewport = drawingResource.Viewport;
			if ( viewport != null )
			{
				RectangleF drawRange = new RectangleF();
				// In capture mode the viewport's own draw range is used as is. Otherwise the
				// device bounds are converted to paper units, shifted by the viewport offset and
				// clipped to the viewport's draw range.
				if ( drawingResource.Capture )
				{
					drawRange = viewport.DrawRange;
				}
				else
				{
					drawRange = drawingResource.RectangleToPaperF( drawingResource.Bounds );
					drawRange.Offset( -(float)( drawingResource.Viewport.Offset ).X, -(float)( drawingResource.Viewport.Offset ).Y );
					RectangleF drawRangeF = drawingResource.Viewport.DrawRange;
					drawRange.Intersect( drawRangeF );
				}
				// External drawing shifts the range back by the external offset on both axes.
				if ( drawingResource.External )
				{
					float y = -drawingResource.ExternalOffset.Y;
					drawRange.Offset( -drawingResource.ExternalOffset.X, y );
				}

				// The balloon unit is 2.5 mm in device units divided by Scale. At 96 dpi, 96 /
				// 25.4 × 2.5 ≈ 9.45; with Scale 2, drawSize ≈ 4.72 and the circle diameter
				// arrowSize ≈ 14.17.
				double markUnit = drawingResource.Graphics.DpiX / (double)25.4f * 2.5;
				float drawSize = (float)( markUnit / drawingResource.Scale );
				float arrowSize = drawSize * 3f;
				// A zero or negative size draws nothing.
				if ( drawSize <= 0f )
				{
					GC.KeepAlive( this );
				}
				else
				{
					// The range is inset by half a circle on every side so a balloon centred on
					// its edge stays inside drawRange; for example (0,0,100,80) with arrowSize 14
					// becomes (7,7,86,66).
					RectangleF range = drawRange;
					double halfSize = (double)arrowSize * 0.5;
					range.X += (float)halfSize;
					range.Y += (float)halfSize;
					range.Width -= arrowSize;
					range.Height -= arrowSize;

					bool topDraw = Application.StaticSettings.ShowTopArchiBalloon;
					bool bottomDraw = Application.StaticSettings.ShowBottomArchiBalloon;
					bool leftDraw = Application.StaticSettings.ShowLeftArchiBalloon;
					bool rightDraw = Application.StaticSettings.ShowRightArchiBalloon;

					Point point = this.Arc.S;
					point.op_Implicit();

					point = this.Arc.E;
					point.op_Implicit();

					// The start-to-end chord picks the settings. If it runs mostly along X, a
					// rightward arc gives the first position the left setting and the second the
					// right, and a leftward arc the reverse. Mostly along Y, increasing Y gives
					// the first the bottom setting and the second the top, and decreasing Y the
					// reverse.
					PointF vector = new PointF();
					vector.X = (float)( this.Arc.E.X - this.Arc.S.X );
					vector.Y = (float)( this.Arc.E.Y - this.Arc.S.Y );
					bool topDraw2;
					bool bottomDraw2;
					if ( (double)System.Math.Abs( vector.X ) > (double)System.Math.Abs( vector.Y ) )
					{
						if ( vector.X > 0f )
						{
							topDraw2 = leftDraw;
							bottomDraw2 = rightDraw;
						}
						else
						{
							topDraw2 = rightDraw;
							bottomDraw2 = leftDraw;
						}
					}
					else if ( vector.Y > 0f )
					{
							topDraw2 = bottomDraw;
							bottomDraw2 = topDraw;
					}
					else
					{
						topDraw2 = topDraw;
						bottomDraw2 = bottomDraw;
					}
					if ( !topDraw2 && !bottomDraw2 )
					{
						GC.KeepAlive( this );
					}
					else
					{
						// GetPoints yields zero, one or two positions; even indices use topDraw2
						// and odd ones bottomDraw2.
						PointArray points = this.GetPoints( range );
						Color color = Application.SystemColors.ArchiBaseLine;
						Color color2 = Application.SystemColors.ArchiBaseLineText;
						// In fixed-colour mode, unless the flag is NotSearchByLayer, the current
						// pen colour replaces both the line colour and the text colour.
						if ( drawingResource.FixColorMode && drawingResource.FixColorFlag != DrawingResource.FixColorFlags.NotSearchByLayer )
						{
							color = drawingResource.Pen.Color;
							color2 = color;
						}
						// Font size and pen width are divided by Scale, like drawSize.
						Font font = new Font( "Arial", (float)( 10.0 / drawingResource.Scale ), FontStyle.Regular );
						Pen pen = new Pen( color, (float)( 1.0 / drawingResource.Scale ) );
						SolidBrush brush = new SolidBrush( color2 );
						SolidBrush brush2 = new SolidBrush( Application.SystemColors.ArchiBaseLineTextBack );
						StringFormat format = new StringFormat();
						format.Alignment = StringAlignment.Center;
						format.LineAlignment = StringAlignment.Center;
						Matrix matrix = new Matrix();
						// The current transform is copied so each squeezed label can restore it
						// afterwards.
						Matrix transform = drawingResource.Graphics.Transform.Clone();
						SizeF sizeF = drawingResource.Graphics.MeasureString( Name, font );
						
						for ( int i = 0; i < points.Count; i++ )
						{
							bool drawEnd;
							if ( (i & 1) != 0 )
							{
								drawEnd = bottomDraw2;
							}
							else
							{
								drawEnd = topDraw2;
							}
							if ( drawEnd )
							{
								PointF pointF = points[ i ].op_Implicit();
								double halfSize2 = (double)arrowSize * 0.5;
								// Y is negated for drawing, so the ellipse's top-left is (X −
								// half, −(Y + half)) and the circle is centred on (X, −Y).
								float fillY = (float)( -( (double)pointF.Y + halfSize2 ) );
								float x = (float)( (double)pointF.X - halfSize2 );
								drawingResource.Graphics.FillEllipse( brush2, x, fillY, arrowSize, arrowSize );
								float outlineY = (float)( -( (double)pointF.Y + halfSize2 ) );
								float x2 = (float)( (double)pointF.X - halfSize2 );
								drawingResource.Graphics.DrawEllipse( pen, x2, outlineY, arrowSize, arrowSize );
								// Text wider than drawSize × 2.82 (≈ 13.3 for drawSize 4.72) is
								// scaled on X only, by value / width, about the balloon centre,
								// and the saved transform is put back at once.
								double value = drawSize * (double)2.82f;
								if ( sizeF.Width > value )
								{
									matrix.Reset();
									float y = -pointF.Y;
									matrix.Translate( pointF.X, y );
									matrix.Scale( (float)( value / sizeF.Width ), 1f );
									drawingResource.Graphics.MultiplyTransform( matrix );
									drawingResource.Graphics.DrawString( Name, font, brush, 0f, 0f, format );
									drawingResource.Graphics.Transform = transform;
								}
								else
								{
									float y2 = -pointF.Y;
									string text = Name;
									drawingResource.Graphics.DrawString( text, font, brush, pointF.X, y2, format );
								}
							}
						}
						// The drawing objects are released here; the early exits above create
						// none.
						font.Dispose();
						pen.Dispose();
						brush.Dispose();
						brush2.Dispose();
						format.Dispose();
						matrix.Dispose();
						transform.Dispose();
						GC.KeepAlive( this );
					}
				}
			}
		}
		
		
		/// <summary>	Export
		/// </summary>
		/// <param name="exportResource">	Export姕源
		/// </param>
		internal override void Export( ExportResource exportResource )
		{
		}

		
		/// <summary>	ArchiArcBalloonである嶨嵎についじ輜
		/// </summary>
		/// <param name="range">	?夕
		/// </param>
		/// <returns>	嶨嵎
		/// </returns>
		private PointArray GetPoints( RectangleF range )
		{
			PointArray pointArray = new PointArray();
			Point s = this.Arc.S;
			Point e = this.Arc.E;
			PointF pointF = s.op_Implicit();
			// When both arc ends lie inside the range they are returned directly, start first.
			if ( range.Contains( pointF ) )
			{
				PointF pointF2 = e.op_Implicit();
				if ( range.Contains( pointF2 ) )
				{
					pointArray.Add( s );
					pointArray.Add( e );
					GC.KeepAlive( this );
					return pointArray;
				}
			}
			// The range boundary is walked edge by edge, with b as the previous corner and a as
			// the next: (Left,Top) → (Right,Top) → (Right,Bottom) → (Left,Bottom) → (Left,Top).
			Point a;
			Point b = a = default(Point);
			a.X = (double)range.Left;
			a.Y = (double)range.Top;
			a.Z = 0.0;
			List<double> list = new List<double>();
			for ( int i = 0; i < 4; i++ )
			{
				b = a;
				if ( i == 0 )
				{
					a.X = (double)range.Right;
					a.Y = (double)range.Top;
				}
				else if ( i == 1 )
				{
					a.X = (double)range.Right;
					a.Y = (double)range.Bottom;
				}
				else if ( i == 2 )
				{
					a.X = (double)range.Left;
					a.Y = (double)range.Bottom;
				}
				else if ( i == 3 )
				{
					a.X = (double)range.Left;
					a.Y = (double)range.Top;
				}
				// Each edge's crossing angles are insertion-sorted ascending; an equal value goes
				// after existing ones, so a value reported by two edges appears twice.
				List<double> crossPointAngleXY = this.Arc.GetCrossPointAngleXY( a, b );
				foreach ( double crossAngle in crossPointAngleXY )
				{
					int j = 0;
					while ( j < list.Count && !( crossAngle < list[ j ] ) )
					{
						j++;
					}
					list.Insert( j, crossAngle );
				}
			}
			// The result is built in order: the start point if inside, then crossing points on or
			// within the range (edges allow IsNearValue tolerance), then the end point if inside.
			PointF pointF3 = s.op_Implicit();
			if ( range.Contains( pointF3 ) )
			{
				pointArray.Add( s );
			}
			foreach ( double angle in list )
			{
				Point pointInCircumference = this.Arc.GetPointInCircumference( angle );
				double x = pointInCircumference.X;
				if ( x >= (double)range.Left || Math.Calc.IsNearValue( x, (double)range.Left ) )
				{
					if ( x <= (double)range.Right || Math.Calc.IsNearValue( x, (double)range.Right ) )
					{
						double y = pointInCircumference.Y;
						if ( y >= (double)range.Top || Math.Calc.IsNearValue( y, (double)range.Top ) )
						{
							if ( y <= (double)range.Bottom || Math.Calc.IsNearValue( y, (double)range.Bottom ) )
							{
								pointArray.Add( pointInCircumference );
							}
						}
					}
				}
			}
			PointF pointF4 = e.op_Implicit();
			if ( range.Contains( pointF4 ) )
			{
				pointArray.Add( e );
			}
			// Only the first and last entries are kept, so at most two points come back; an arc
			// missing the range yields an empty array.
			if ( pointArray.Count > 2 )
			{
				pointArray.RemoveRange( 1, pointArray.Count - 2 );
			}
			GC.KeepAlive( this );
			return pointArray;
		}

	}

}
