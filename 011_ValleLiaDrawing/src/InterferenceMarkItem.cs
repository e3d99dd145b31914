/*
 * Represents one numbered interference mark as a balloon whose tip sits on a stored point. The
 * balloon is either a bitmap scaled by the view (Type0) or a filled triangle with the number above
 * it (Type1), and the type is read from Application.InterferenceSettings on every call. Set fills
 * the state; the hit tests, GetDrawRange, Draw and Export each rebuild the same box from it. That
 * box is centered horizontally on the tip and extends upward from it, in the Y-down space that
 * Set's sign flip produces. MarkShowType gates the rest: None makes the mark unhittable and
 * undrawn, and only ShowAlways with Type1 is exported.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

using ValleLia.Math;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing {
	public class InterferenceMarkItem: MarkItem {
		/// <summary>
		/// Tip of the balloon in drawing space. Set stores Y negated, so every box built from it
		/// extends toward smaller Y, which is upward on screen.
		/// </summary>
		private PointF point;

		/// <summary>
		/// Decimal text of the number passed to Set; it is drawn as the label and handed to the
		/// exporter.
		/// </summary>
		private string number;

		/// <summary>
		/// Brush color for the Type1 triangle, its label and its export; the Type0 path does not
		/// read it.
		/// </summary>
		private short penColor;

		/// <summary>
		/// When true, Type0 draws the separation bitmap instead of the plain one; Type1 does not
		/// read it.
		/// </summary>
		private bool isLackOfSeparation;

		/// <summary>
		/// Size of the balloon: the triangle of the settings (Type1, drawing units), or the mark
		/// image in pixels (Type0); a missing image counts as 16 square.
		/// </summary>
		private static SizeF ImageSize {
			get {
				if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
					return new SizeF( (float)Application.InterferenceSettings.MarkArrowWidth, (float)Application.InterferenceSettings.MarkArrowHeight );
				}
				System.Drawing.Image image = Application.MarkImages.InterferenceMark;
				// Only the plain mark image sets this size, even on the path that draws the
				// separation image.
				return image != null ? (SizeF)image.Size : new SizeF( 16, 16 );
			}
		}

		/// <summary>
		/// Size of the number: the text size of the settings above the triangle (Type1), or the
		/// upper half of the image (Type0).
		/// </summary>
		private static SizeF TextSize {
			get {
				if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
					float height = (float)Application.InterferenceSettings.MarkTextSize;
					return new SizeF( height, height );
				}
				// Example: a 20 by 16 image gives a 20 by 8 text box, which DrawBalloonType0
				// places at the image's top edge.
				SizeF imageSize = ImageSize;
				return new SizeF( imageSize.Width, imageSize.Height * 0.5f );
			}
		}

		/// <summary>
		/// Copies X as given and negates Y to move into the drawing's Y-down space. The last
		/// argument goes straight into isLackOfSeparation. Calling Set again overwrites every
		/// field.
		/// </summary>
		public void Set(PointF point, Int32 number, short penColor, [MarshalAs(UnmanagedType.U1)] bool isSeparation) {
			this.point.X = point.X;
			this.point.Y = -point.Y;
			this.number = number.ToString();
			this.penColor = penColor;
			this.isLackOfSeparation = isSeparation;
		}

		/// <summary>
		/// True only when the balloon box lies wholly in range after its four corners are rotated
		/// with RotateZ by angle; the corners are checked in turn, and the first one outside yields
		/// false. Type1 sizes are already drawing units, so scale is forced to 1; Type0 pixel sizes
		/// are divided by scale. Type1 also adds the label height above the triangle. Example,
		/// Type0 with a 16 by 16 image at scale 2 and point (10, 20): the box is 8 by 8 at X 6, Y
		/// 12 before rotation.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Contains(double angle, RectangleF range, float scale) {
			bool returnValue;
			// With marks hidden nothing can be hit, so each hit test of this class returns false
			// at this point.
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.None) {
				returnValue = false;
				GC.KeepAlive( this );
				return returnValue;
			}
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				scale = 1;
			}
			RectangleF drawingRange  = new RectangleF();
			drawingRange.Width = ((float)ImageSize.Width / scale);
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				drawingRange.Height = (float)(((double)(ImageSize.Height) + TextSize.Height) / scale);
			}
			else {
				drawingRange.Height = ((float)ImageSize.Height / scale);
			}
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - drawingRange.Height);
			// The corners are built as Point values with Z zero so that RotateZ can apply angle
			// before they are compared with range.
			double top = drawingRange.Top;
			Point topleft = new Point(drawingRange.Left, top, 0);
			double bottom = drawingRange.Bottom;
			Point bottomleft = new Point(drawingRange.Left, bottom, 0);
			double rightTop = drawingRange.Top;
			Point topright = new Point(drawingRange.Right, rightTop, 0);
			double rightBottom = drawingRange.Bottom;
			Point bottomright = new Point(drawingRange.Right, rightBottom, 0);
			topleft.RotateZ(angle);
			bottomleft.RotateZ(angle);
			topright.RotateZ(angle);
			bottomright.RotateZ(angle);
			PointF pt = (PointF)topleft;
			if(range.Contains(pt)) {
				PointF _bottomleft = (PointF)bottomleft;
				if(range.Contains(_bottomleft)) {
					PointF _topright = (PointF)topright;
					if(range.Contains(_topright)) {
						PointF _bottomright = (PointF)bottomright;
						if(range.Contains(_bottomright)) {
							returnValue = ( true );
							GC.KeepAlive( this );
							return returnValue;
						}
					}
				}
			}
			returnValue = ( false );
			GC.KeepAlive( this );
			return returnValue;
		}

		/// <summary>
		/// Builds the same box as the rotated overload, leaves it unrotated, and is true only when
		/// range holds all of it. RectangleF.Contains counts a box that touches range's edges as
		/// contained.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Contains(RectangleF range, float scale) {
			bool returnValue;
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.None) {
				returnValue = false;
				GC.KeepAlive( this );
				return returnValue;
			}
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				scale = 1;
			}
			var drawingRange =  new RectangleF();
			drawingRange.Width = ((float)ImageSize.Width / scale);
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				drawingRange.Height = (float)(((double)(ImageSize.Height) + TextSize.Height) / scale);
			}
			else {
				drawingRange.Height = ((float)ImageSize.Height / scale);
			}
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - drawingRange.Height);
			returnValue = ( range.Contains( drawingRange ) );
			GC.KeepAlive( this );
			return returnValue;
		}

		/// <summary>
		/// True as soon as any one of the four rotated corners lies in range, and false only when
		/// all four are outside. Box sizing and the Type1 scale override match the rotated
		/// Contains.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Intersects(double angle, RectangleF range, float scale) {
			bool returnValue;
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.None) {
				returnValue = false;
				GC.KeepAlive( this );
				return returnValue;
			}
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				scale = 1;
			}
			var drawingRange =  new RectangleF();
			drawingRange.Width = ((float)ImageSize.Width / scale);
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				drawingRange.Height = (float)(((double)(ImageSize.Height) + TextSize.Height) / scale);
			}
			else {
				drawingRange.Height = ((float)ImageSize.Height / scale);
			}
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - drawingRange.Height);
			double top = drawingRange.Top;
			Point topleft = new Point(drawingRange.Left, top, 0);
			double bottom = drawingRange.Bottom;
			Point bottomleft = new Point(drawingRange.Left, bottom, 0);
			double rightTop = drawingRange.Top;
			Point topright = new Point(drawingRange.Right, rightTop, 0);
			double rightBottom = drawingRange.Bottom;
			Point bottomright = new Point(drawingRange.Right, rightBottom, 0);
			topleft.RotateZ(angle);
			bottomleft.RotateZ(angle);
			topright.RotateZ(angle);
			bottomright.RotateZ(angle);
			PointF pt = (PointF)topleft;
			if(!range.Contains(pt)) {
				PointF _bottomleft = (PointF)bottomleft;
				if(!range.Contains(_bottomleft)) {
					PointF _topright = (PointF)topright;
					if(!range.Contains(_topright)) {
						PointF _bottomright = (PointF)bottomright;
						if(!range.Contains(_bottomright)) {
							returnValue = ( false );
							GC.KeepAlive( this );
							return returnValue;
						}
					}
				}
			}
			returnValue = ( true );
			GC.KeepAlive( this );
			return returnValue;
		}

		/// <summary>
		/// Unrotated overlap test on the same box using RectangleF.IntersectsWith; a box that only
		/// touches range along an edge does not count.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool Intersects(RectangleF range, float scale) {
			bool returnValue;
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.None) {
				returnValue = false;
				GC.KeepAlive( this );
				return returnValue;
			}
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				scale = 1;
			}
			RectangleF drawingRange  = new RectangleF();
			drawingRange.Width = ((float)ImageSize.Width / scale);
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				drawingRange.Height = (float)(((double)(ImageSize.Height) + TextSize.Height) / scale);
			}
			else {
				drawingRange.Height = ((float)ImageSize.Height / scale);
			}
			drawingRange.X = (float)((double)point.X - (drawingRange.Width * 0.5));
			drawingRange.Y = (float)((double)point.Y - drawingRange.Height);
			returnValue = ( range.IntersectsWith( drawingRange ) );
			GC.KeepAlive( this );
			return returnValue;
		}

		/// <summary>
		/// Returns point itself as X and Y, with half the balloon width as Width and half of image
		/// plus label height as Height; the label height is added for Type0 too. Example, Type1
		/// with a 10 by 8 triangle and text size 4: Width 5, Height 6. A scale of zero or below
		/// gives a zero-sized range at the point instead of dividing by it.
		/// </summary>
		internal override RectangleF GetDrawRange(float scale) {
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				scale = 1;
			}
			RectangleF returnValue  = new RectangleF();
			if(scale > 0) {
				returnValue.Width = (float)((double)ImageSize.Width / scale * 0.5);
				returnValue.Height = (float)(((double)ImageSize.Height + TextSize.Height) / scale * 0.5);
				returnValue.X = point.X;
				returnValue.Y = point.Y;
			}
			else {
				returnValue.Width = 0;
				returnValue.Height = 0;
				returnValue.X = point.X;
				returnValue.Y = point.Y;
			}
			GC.KeepAlive( this );
			return returnValue;
		}

		internal override void Draw(DrawingResource drawingResource) {
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.None) {
				GC.KeepAlive( this );
				return;
			}
			// ShowEveryWorking draws only while the resource is in fix-color mode; any show type
			// other than this one and None always draws.
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.ShowEveryWorking && !drawingResource.FixColorMode) {
				GC.KeepAlive( this );
				return;
			}
			// Any balloon type other than Type0 is drawn as Type1.
			if(Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type0) {
				DrawBalloonType0( drawingResource );
			}
			else {
				DrawBalloonType1( drawingResource );
			}
		}

		/// <summary>
		/// Only ShowAlways with Type1 writes anything. It sends the exporter the triangle and label
		/// position that DrawBalloonType1 computes, plus the label height; every other combination
		/// exports nothing.
		/// </summary>
		internal override void Export(ExportResource exportResource) {
			if(Application.InterferenceSettings.MarkShowType == InterferenceSettings.MarkShowTypes.ShowAlways && Application.InterferenceSettings.MarkBalloonType == InterferenceSettings.MarkBalloonTypes.Type1) {
				exportResource.SetBrush( penColor, false );
				PointF[] points  = new PointF[3];
				points[0].X = point.X;
				points[0].Y = point.Y;
				points[1].X = (float)((double)point.X - ImageSize.Width * 0.5f);
				points[1].Y = (float)((double)point.Y - ImageSize.Height);
				points[2].X = (float)(ImageSize.Width * 0.5f + (double)point.X);
				points[2].Y = (float)((double)point.Y - ImageSize.Height);
				PointF textPoint  = point;
				textPoint.Y = (float)(textPoint.Y - (float)(ImageSize.Height + (TextSize.Height * 0.5)));
				string exportingText = number;
				exportResource.Exporter.ExportInterferenceMark( points , textPoint, TextSize.Height, exportingText );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Draws the bitmap with its tip on point, scaled by 1 over Scale, then draws the number in
		/// the image's upper half.
		/// </summary>
		private void DrawBalloonType0(DrawingResource drawingResource) {
			System.Drawing.Image image  = Application.MarkImages.InterferenceMark;
			if(isLackOfSeparation) {
				image = Application.MarkImages.InterferenceMarkSeparation;
			}
			// The source rectangle covers the plain image's full pixel size. The three destination
			// points are top-left, top-right and bottom-left, the form DrawImage maps onto a
			// parallelogram, which here is an upright rectangle.
			RectangleF imageDrawRange  = new RectangleF( 0, 0, ImageSize.Width, ImageSize.Height );
			RectangleF destinationArea  = new RectangleF();
			destinationArea.Width = (float)((double)ImageSize.Width / drawingResource.Scale);
			destinationArea.Height = (float)((double)ImageSize.Height / drawingResource.Scale);
			destinationArea.X = (float)((double)point.X - destinationArea.Width * 0.5);
			destinationArea.Y = (float)((double)point.Y - destinationArea.Height);
			PointF[] destinationPoints  = new PointF[3];
			PointF topleft  = new PointF(destinationArea.Left, destinationArea.Top);
			PointF topright  = new PointF(destinationArea.Right, destinationArea.Top);
			PointF bottomleft  = new PointF(destinationArea.Left, destinationArea.Bottom);
			destinationPoints[0] = topleft;
			destinationPoints[1] = topright;
			destinationPoints[2] = bottomleft;
			
			// Fix-color mode draws through the resource's image attributes, which are set up just
			// before use.
			if(drawingResource.FixColorMode) {
				drawingResource.SetupFixColorImageAttributes();
				drawingResource.Graphics.DrawImage( image, destinationPoints, imageDrawRange, GraphicsUnit.Pixel, drawingResource.FixColorImageAttributes );
			}
			else {
				drawingResource.Graphics.DrawImage( image, destinationPoints, imageDrawRange, GraphicsUnit.Pixel );
			}
			RectangleF textArea  = new RectangleF();
			textArea.Width = (float)((double)TextSize.Width / drawingResource.Scale);
			textArea.Height = (float)((double)TextSize.Height / drawingResource.Scale);
			textArea.X = (float)((double)point.X - textArea.Width * 0.5);
			// The text box starts at the image's top edge and, sized from TextSize, covers its
			// upper half.
			textArea.Y = (float)((double)point.Y - destinationArea.Height);
			StringFormat textStringFormat  = new StringFormat();
			textStringFormat.LineAlignment = StringAlignment.Center;
			textStringFormat.Alignment = StringAlignment.Center;
			textStringFormat.FormatFlags = StringFormatFlags.NoWrap;
			drawingResource.SetBrush( 250 );
			// The font height is half the text box height, in pixel units.
			System.Drawing.Font font  = new System.Drawing.Font( "Arial", (float)(textArea.Height * 0.5), GraphicsUnit.Pixel );
			SizeF textSize  = drawingResource.Graphics.MeasureString( number, font );
			float stringWidth  = textSize.Width;
			// When the number is wider than the box, each digit is drawn left-aligned in turn. X
			// steps by the box width divided by one more than the digit count. Example: "123" in a
			// box 8 wide steps 2 units, so the digits start at X, X+2 and X+4.
			if(textArea.Width < stringWidth) {
				for(int characterIndex = 0; characterIndex < number.Length; ++characterIndex)
				{
					textStringFormat.Alignment = StringAlignment.Near;
					var currentString = number;
					drawingResource.Graphics.DrawString( currentString.Substring( characterIndex, 1 ), font, drawingResource.Brush, textArea, textStringFormat );
					double width = textArea.Width;
					double characterWidth = (float)((double)width / (double)(number.Length + 1));
					textArea.X += (float)characterWidth;
				}
			}
			else {
				string exportingText = number;
				drawingResource.Graphics.DrawString( exportingText, font, drawingResource.Brush, textArea, textStringFormat );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Fills a triangle whose apex is point and whose base, ImageSize.Width wide, lies
		/// ImageSize.Height above it. The number is centered half a label height above that base,
		/// so it sits on top of the triangle. Example: point (0, 0), triangle 10 by 8, text 4 gives
		/// a base from (-5, -8) to (5, -8) and a label centered at (0, -10).
		/// </summary>
		private void DrawBalloonType1(DrawingResource drawingResource) {
			drawingResource.SetBrush( penColor );
			PointF[] points  = new PointF[3];
			points[0].X = point.X;
			points[0].Y = point.Y;
			points[1].X = (float)((double)point.X - ImageSize.Width * 0.5f);
			points[1].Y = (float)((double)point.Y - ImageSize.Height);
			points[2].X = (float)(ImageSize.Width * 0.5f + (double)point.X);
			points[2].Y = (float)((double)point.Y - ImageSize.Height);
			drawingResource.Graphics.FillPolygon( drawingResource.Brush, points );
			PointF textPoint  = point;
			textPoint.Y = (float)(textPoint.Y - (float)(ImageSize.Height + (TextSize.Height * 0.5)));
			StringFormat textStringFormat  = new StringFormat();
			textStringFormat.LineAlignment = StringAlignment.Center;
			textStringFormat.Alignment = StringAlignment.Center;
			textStringFormat.FormatFlags = StringFormatFlags.NoWrap;
			// World units make the label height follow the Graphics transform, as the triangle
			// does.
			System.Drawing.Font font  = new System.Drawing.Font( "Arial", TextSize.Height, GraphicsUnit.World );
			string exportingText = number;
			drawingResource.Graphics.DrawString( exportingText, font, drawingResource.Brush, textPoint, textStringFormat );
			GC.KeepAlive( this );
		}
	}
}
