/*
 * Draws circular balloons labelled with Name where a straight line, given by Point and direction
 * Vector, meets the edges of the visible drawing area. Draw computes the visible range in paper
 * coordinates, then finds up to two balloon centres. Vertical and horizontal lines are placed
 * directly against that range. Other lines are clipped with Math.Calc.GetClipXLine against the
 * range inset by half a balloon. Four application-wide settings decide which ends are drawn, each
 * as a filled, outlined circle with the label centred inside.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ValleLia.Drawing
{
	/// <summary>	簓企矢氳憤把偉
	/// </summary>
	public class ArchiLineBalloonMarkItem : MarkItem
	{

		/// <summary>	把偉瓊斑
		/// </summary>
		public string Name;

		/// <summary>	嶁敇弉尨
		/// </summary>
		public PointF Point;


		/// <summary>	嶁敇弉尨
		/// </summary>
		public PointF Vector;


		/// <summary>
		/// Positions depend on the view range computed in Draw, so this is off and GetDrawRange
		/// returns an empty rectangle.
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
			// Containment always succeeds and intersection always fails, whatever the arguments.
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
			RectangleF drawRange;
			Viewport viewport = drawingResource.Viewport;
			// Nothing is drawn without a viewport.
			if ( viewport != null )
			{
				drawRange = new RectangleF();
				// Capture mode uses the viewport's draw range. Otherwise the device bounds are
				// converted to paper units, shifted by the viewport offset and clipped to that
				// range.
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

				// 2.5 mm in device units divided by Scale: at 96 dpi and Scale 2, drawSize ≈ 4.72
				// and the circle diameter arrowSize ≈ 14.17.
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
					bool topDraw = Application.StaticSettings.ShowTopArchiBalloon;
					bool bottomDraw = Application.StaticSettings.ShowBottomArchiBalloon;
					bool leftDraw = Application.StaticSettings.ShowLeftArchiBalloon;
					bool rightDraw = Application.StaticSettings.ShowRightArchiBalloon;

					// topPoint and bottomPoint hold the first and second balloon centres; for
					// horizontal and most sloped lines they carry the left and right balloons
					// instead.
					PointF topPoint = new PointF();
					PointF bottomPoint = new PointF();
					bool topExist = false;
					bool bottomExist = false;
					
					// For a vertical direction, Point.X must lie within the range horizontally,
					// edges included. The top balloon then sits half a circle inside the upper
					// edge Y + Height and the bottom one half a circle above Y; for a range Y
					// 0..80 with arrowSize 14, that is 73 and 7.
					if ( Math.Calc.IsNearZero( Vector.X ) )
					{
						if ( Point.X >= drawRange.X && Point.X <= drawRange.Width + drawRange.X )
						{
							if ( topDraw )
							{
								topExist = true;
								topPoint.X = Point.X;
								topPoint.Y = (float)(drawRange.Height + (double)drawRange.Y - (double)arrowSize * 0.5);
							}
							if ( bottomDraw )
							{
								bottomExist = true;
								bottomPoint.X = Point.X;
								bottomPoint.Y = (float)(drawRange.Y + (double)arrowSize * 0.5);
							}
						}
					}
					else if ( Math.Calc.IsNearZero( Vector.Y ) )
					{
						if ( Point.Y >= drawRange.Y && Point.Y <= drawRange.Height + drawRange.Y )
						{
							if ( leftDraw )
							{
								topExist = true;
								topPoint.Y = Point.Y;
								topPoint.X = (float)(drawRange.X + (double)arrowSize * 0.5);
							}
							if ( rightDraw )
							{
								bottomExist = true;
								bottomPoint.Y = Point.Y;
								bottomPoint.X = (float)(drawRange.Width + (double)drawRange.X - (double)arrowSize * 0.5);
							}
						}
					}
					else
					{
						// Sloped lines are clipped against the range inset by half a circle so
						// each balloon stays inside drawRange.
						RectangleF range = drawRange;
						double halfSize = (double)arrowSize * 0.5;
						range.X += (float)halfSize;
						range.Y += (float)halfSize;
						range.Width -= arrowSize;
						range.Height -= arrowSize;

						PointF spoint = new PointF();
						PointF epoint = new PointF();
							// If the line misses the inset range, no end is set and nothing is
							// drawn.
							if ( Math.Calc.GetClipXLine( range, Point, Vector, ref spoint, ref epoint ) )
						{
							// For lines classed by IsArchiBaseLineXType, the ends are ordered so
							// spoint has the larger Y and they use the top/bottom settings.
							// Otherwise spoint has the smaller X and they use left/right.
							if ( new ValleLia.Math.Point( (double)Vector.X, (double)Vector.Y, 0.0 ).IsArchiBaseLineXType() )
							{
								if ( spoint.Y < epoint.Y )
								{
									PointF pointF = spoint;
									spoint = epoint;
									epoint = pointF;
								}
								if ( topDraw )
								{
									topExist = true;
									topPoint = spoint;
								}
								if ( bottomDraw )
								{
									bottomExist = true;
									bottomPoint = epoint;
								}
							}
							else
							{
								if ( spoint.X > epoint.X )
								{
									PointF pointF = spoint;
									spoint = epoint;
									epoint = pointF;
								}
								if ( leftDraw )
								{
									topExist = true;
									topPoint = spoint;
								}
								if ( rightDraw )
								{
									bottomExist = true;
									bottomPoint = epoint;
								}
							}
						}
					}
					// Nothing is drawn when neither end is both enabled and placed.
					if ( !topExist && !bottomExist )
					{
						GC.KeepAlive( this );
					}
					else
					{
						Color color = Application.SystemColors.ArchiBaseLine;
						Color color2 = Application.SystemColors.ArchiBaseLineText;
						// In fixed-colour mode, unless the flag is NotSearchByLayer, the pen
						// colour replaces both the line and text colours.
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
						// The current transform is copied so each squeezed label can restore it.
						Matrix transform = drawingResource.Graphics.Transform.Clone();
						SizeF sizeF = drawingResource.Graphics.MeasureString( Name, font );

						if ( topExist )
						{
							double halfSize2 = (double)arrowSize * 0.5;
							// Y is negated for drawing, so the circle is centred on (X, −Y).
							float fillY = (float)( -( (double)topPoint.Y + halfSize2 ) );
							float x = (float)( (double)topPoint.X - halfSize2 );
							drawingResource.Graphics.FillEllipse( brush2, x, fillY, arrowSize, arrowSize );
							float outlineY = (float)( -( (double)topPoint.Y + halfSize2 ) );
							float x2 = (float)( (double)topPoint.X - halfSize2 );
							drawingResource.Graphics.DrawEllipse( pen, x2, outlineY, arrowSize, arrowSize );
							// Text wider than drawSize × 2.82 is scaled on X only, by value /
							// width, about the balloon centre, then the saved transform is
							// restored.
							double value = drawSize * (double)2.82f;
							if ( sizeF.Width > value )
							{
								matrix.Reset();
								float y = -topPoint.Y;
								matrix.Translate( topPoint.X, y );
								matrix.Scale( (float)( value / sizeF.Width ), 1f );
								drawingResource.Graphics.MultiplyTransform( matrix );
								drawingResource.Graphics.DrawString( Name, font, brush, 0f, 0f, format );
								drawingResource.Graphics.Transform = transform;
							}
							else
							{
								float y2 = -topPoint.Y;
								string text = Name;
								drawingResource.Graphics.DrawString( text, font, brush, topPoint.X, y2, format );
							}
						}
						// The second balloon is drawn exactly like the first, at bottomPoint,
						// reusing the same measured size.
						if ( bottomExist )
						{
							double halfSize3 = (double)arrowSize * 0.5;
							float fillY2 = (float)( -( (double)bottomPoint.Y + halfSize3 ) );
							float x3 = (float)( (double)bottomPoint.X - halfSize3 );
							drawingResource.Graphics.FillEllipse( brush2, x3, fillY2, arrowSize, arrowSize );
							float outlineY2 = (float)( -( (double)bottomPoint.Y + halfSize3 ) );
							float x4 = (float)( (double)bottomPoint.X - halfSize3 );
							drawingResource.Graphics.DrawEllipse( pen, x4, outlineY2, arrowSize, arrowSize );
							double value2 = drawSize * (double)2.82f;
							if ( sizeF.Width > value2 )
							{
								matrix.Reset();
								float y3 = -bottomPoint.Y;
								matrix.Translate( bottomPoint.X, y3 );
								matrix.Scale( (float)( value2 / sizeF.Width ), 1f );
								drawingResource.Graphics.MultiplyTransform( matrix );
								drawingResource.Graphics.DrawString( Name, font, brush, 0f, 0f, format );
								drawingResource.Graphics.Transform = transform;
							}
							else
							{
								float y4 = -bottomPoint.Y;
								string bottomLabel = Name;
								drawingResource.Graphics.DrawString( bottomLabel, font, brush, bottomPoint.X, y4, format );
							}
						}
						// The drawing objects are released here; the early exits create none.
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

	}
}
