/*
 * Builds the drawing primitives of a Diffuser duct part for one drawing surface, reading every
 * size and switch from the part's string properties and placing each solid and outline relative to
 * PartsAlignmentInfo's Point, Normal, Vector and YVector. The method branches on the 種別 property.
 * The カームライン type draws a face plate, an optional neck and a box that may taper. Other types draw
 * a face plate, an optional box and up to four slot outlines. On surfaces other than plan,
 * reflected or bottom, the face outlines are added only when the transformed normal points along
 * -Z, and the collected primitives are returned.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Math;
using Calc = ValleLia.Math.Calc;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// Diffuserクラスの読み込み部分です。
	/// この部分は手書き作業が必要です。
	/// ―自動作成されたコード―
	/// </summary>
	public partial class Diffuser : DuctParts, IMeasure, IUseSymbolRatioByViewScale, IDordeNoExport
	,ISmokeExhaustDiffuser
	{
		
		#region IPartsに関する関数
		
		/// <summary>
		/// Fills a new Primitives collection under string keys and returns it. Every early exit
		/// jumps to the RTN label, so whatever was added before the jump is still returned.
		/// </summary>
		Primitives.Primitives GetPrimitivesLiner(IDrawingSurface drawingSurface)
		{
            Primitives.Primitives primitives = new Primitives.Primitives();
            // These three surface types count as plan views. For them the face-direction tests
            // further down are skipped and the face outlines are always drawn.
            bool isPlan = drawingSurface.Type == DrawingSurfaceType.Plan || drawingSurface.Type == DrawingSurfaceType.Reflected || drawingSurface.Type == DrawingSurfaceType.Bottom;
			
			double width = StringConvert.ToDouble(this.GetPropertyValue("ボックスの幅"));
			double length = StringConvert.ToDouble(this.GetPropertyValue("長さ"));
			double height = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さ"));
			double uwidth = StringConvert.ToDouble(this.GetPropertyValue("ボックス横サイズ(天端)"));
			double sheight = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さサイズ(側面)"));
			// Height is raised to at least sheight, so height - sheight, the depth of the tapered
			// upper box, is never negative. Example: height 200 and sheight 250 give height 250
			// and a taper depth of 0.
			if (height < sheight) height = sheight;
			
			/// プロパティーを取得する。
			
			// 羽根の高さ
			double blade = StringConvert.ToDouble(this.GetPropertyValue("制気口の高さ"));
			
			// ネックの長さ
			double neck = StringConvert.ToDouble(this.GetPropertyValue("ネックの長さ"));
			
			// 羽根数
			int bladeCount = StringConvert.ToInt32(this.GetPropertyValue("羽根数"));
			
			// 種別
			string shape = this.GetPropertyValue("種別");
			
			bool isBoxVisible = StringConvert.ToBoolean(this.GetPropertyValue("ボックスの表示"));
			
			bool isPunchVisible = StringConvert.ToBoolean(this.GetPropertyValue("制気口の表示"));
			
			// A part that cannot have a box always shows its face and never its box. Its width is
			// read from 幅 instead of ボックスの幅, so every size below uses that value.
			if (!this.IsEnabledHaveBox())
			{
				isPunchVisible = true;
				isBoxVisible = false;
				width = StringConvert.ToDouble(this.GetPropertyValue("幅"));
			}
			
            // 種別 is compared as a literal string. Any value other than カームライン takes the else
            // branch at the bottom.
            if (shape == "カームライン")
            {
                if (isPunchVisible)
                {
                    // The face plate has its lower face 10 behind Point along Normal and a depth
                    // of 10, under the key Cube1.
                    Cube ϕRect = new Cube();
                    ϕRect.Depth = 10;
                    ϕRect.ShapeOfLower.Center = PartsAlignmentInfo.Point - (PartsAlignmentInfo.Normal * 10.0);
                    ϕRect.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                    ϕRect.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                    ϕRect.ShapeOfLower.Width = length;
                    ϕRect.ShapeOfLower.Height = width;

                    primitives.Add("Cube1", ϕRect);

                    // Without a box, an inner cube is drawn instead. Its depth is the 制気口の高さ value
                    // and it is 31 smaller than length and width.
                    if (!isBoxVisible)
                    {
                        Cube orificeRect = new Cube();
                        orificeRect.Depth = blade;
                        orificeRect.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                        orificeRect.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                        orificeRect.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                        orificeRect.ShapeOfLower.Width = length - 31;
                        orificeRect.ShapeOfLower.Height = width - 31;
                        primitives.Add("Cube2", orificeRect);
                    }
                    else
                    {
                        // The box tapers only when the top width is below length and the side
                        // height is below the full height; otherwise one straight box is drawn.
                        // The straight part runs from neck to neck+sheight and the taper from
                        // neck+sheight to neck+height along Normal. Example: neck 50, sheight 100,
                        // height 250 gives a straight part at 50..150 and a taper at 150..300. The
                        // two hide their shared face.
                        if (uwidth < length && sheight < height)
                        {
                            CubeLean upperBox = new CubeLean();
                            upperBox.HideShapeOfLower = true;
                            upperBox.Depth = height - sheight;
                            upperBox.ShapeOfLower.Center = PartsAlignmentInfo.Point + (PartsAlignmentInfo.Normal * (neck + sheight));
                            upperBox.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                            upperBox.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                            upperBox.ShapeOfLower.Width = length;
                            upperBox.ShapeOfLower.Height = width;
                            upperBox.WidthOfUpper = uwidth;
                            upperBox.HeightOfUpper = width;
                            primitives.Add("Cube4", upperBox);

                            Cube box1 = new Cube();
                            box1.HideShapeOfUpper = true;
                            box1.Depth = sheight;
                            box1.ShapeOfLower.Center = PartsAlignmentInfo.Point + (PartsAlignmentInfo.Normal * neck);
                            box1.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                            box1.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                            box1.ShapeOfLower.Width = length;
                            box1.ShapeOfLower.Height = width;
                            primitives.Add("Cube2", box1);
                        }
                        else
                        {
                            Cube box1 = new Cube();
                            box1.Depth = height;
                            box1.ShapeOfLower.Center = PartsAlignmentInfo.Point + (PartsAlignmentInfo.Normal * neck);
                            box1.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                            box1.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                            box1.ShapeOfLower.Width = length;
                            box1.ShapeOfLower.Height = width;

                            primitives.Add("Cube2", box1);
                        }
                        // The neck fills the gap between Point and the box bottom at neck. It is
                        // 30 smaller than the box in both directions.
                        Cube neckRect = new Cube();
                        neckRect.Depth = neck;
                        neckRect.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                        neckRect.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                        neckRect.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                        neckRect.ShapeOfLower.Width = length - 30;
                        neckRect.ShapeOfLower.Height = width - 30;

                        primitives.Add("Cube3", neckRect);

                    }

                }
                else if (isBoxVisible)
                {
                    if (uwidth < length && sheight < height)
                    {
                        CubeLean upperBox = new CubeLean();
                        upperBox.HideShapeOfLower = true;
                        upperBox.Depth = height - sheight;
                        upperBox.ShapeOfLower.Center = PartsAlignmentInfo.Point + (PartsAlignmentInfo.Normal * sheight);
                        upperBox.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                        upperBox.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                        upperBox.ShapeOfLower.Width = length;
                        upperBox.ShapeOfLower.Height = width;
                        upperBox.WidthOfUpper = uwidth;
                        upperBox.HeightOfUpper = width;
                        primitives.Add("Cube4", upperBox);

                        Cube box1 = new Cube();
                        box1.HideShapeOfUpper = true;
                        box1.Depth = sheight;
                        box1.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                        box1.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                        box1.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                        box1.ShapeOfLower.Width = length;
                        box1.ShapeOfLower.Height = width;
                        primitives.Add("Cube3", box1);
                    }
                    else
                    {
                        Cube box1 = new Cube();
                        box1.Depth = height;
                        box1.ShapeOfLower.Center = PartsAlignmentInfo.Point;
                        box1.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
                        box1.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
                        box1.ShapeOfLower.Width = length;
                        box1.ShapeOfLower.Height = width;

                        primitives.Add("Cube2", box1);
                    }
                }

				// On other surfaces the outlines are drawn only when the normal, transformed by
				// the surface matrix, has a Z within 0.001 of -1. Otherwise control jumps to RTN
				// and only the solids are returned.
				if (!isPlan)
                {
					Matrix normalTransMat = drawingSurface.TransformMatrix;
					Point tNormal = PartsAlignmentInfo.Normal * normalTransMat;
					if (!Calc.IsNearValue(tNormal.Z, -1, 0.001)) goto RTN ;
                }


                if (isPunchVisible)
                {
                    // 丸数値の長方形
                    if (bladeCount == 1)
                    {
                        ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
                        rect.Shape.Center = PartsAlignmentInfo.Point - (PartsAlignmentInfo.Normal * 10);
                        rect.Shape.Normal = PartsAlignmentInfo.Normal;
                        rect.Shape.Vector = PartsAlignmentInfo.Vector;
                        rect.Shape.Height = width - 30;
                        rect.Shape.Width = length - 30;
                        primitives.Add("Rectangle", rect);
                    }
                    else if (bladeCount != 0)
                    {
                        // The inner width (width - 30) is split into 2n-1 equal bands, so blades
                        // and gaps have the same size. Example: width 230 and 3 blades give wb =
                        // 200 / 5 = 40. The centers are at -80, 0 and +80 along YVector, and the
                        // blades together span -100..100.
                        double wb = (width - 30.0) / (((double)bladeCount * 2) - 1.0);
                        Point vec = PartsAlignmentInfo.YVector * wb * (bladeCount - 1);
                        Point s = PartsAlignmentInfo.Point - (PartsAlignmentInfo.Normal * 10) - vec;
                        for (int i = 0; i < bladeCount; i++)
                        {
                            ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
                            Point v = PartsAlignmentInfo.YVector * wb * 2.0 * i;
                            Point p = s + v;
                            rect.Shape.Center = p;
                            rect.Shape.Normal = PartsAlignmentInfo.Normal;
                            rect.Shape.Vector = PartsAlignmentInfo.Vector;
                            rect.Shape.Height = wb;
                            rect.Shape.Width = length - 30;

                            primitives.Add("Rectangle" + i, rect);
                        }
                    }
                }
            }
            else
            {
                // For the other types, Normal is compared with the Z axis mapped back through the
                // reverse matrix. When they match, the part is drawn flat: a width×length outline,
                // plus an outline 30 larger when the face is shown. The jump to NRML then skips
                // all the solids.
                if (!isPlan)
				{
					Matrix normalTransMat = drawingSurface.TransformReverseMatrix;
					Point transNormal = Point.ZVector * normalTransMat;
					if (this.PartsAlignmentInfo.Normal.IsNear(transNormal))
					{
						ValleLia.Primitives.Rectangle orificeRect = new ValleLia.Primitives.Rectangle();
						orificeRect.Shape.Center = this.PartsAlignmentInfo.Point;
						orificeRect.Shape.Normal = this.PartsAlignmentInfo.Normal;
						orificeRect.Shape.Vector = this.PartsAlignmentInfo.Vector;
						orificeRect.Shape.Height = width;
						orificeRect.Shape.Width = length;
						primitives.Add("Rect", orificeRect);
						
						// The jump to NOPL skips only the outer 30-larger outline.
						if (!isPunchVisible) goto NOPL;
						ValleLia.Primitives.Rectangle lpRect = new ValleLia.Primitives.Rectangle();
						lpRect.Shape.Center = this.PartsAlignmentInfo.Point;
						lpRect.Shape.Normal = this.PartsAlignmentInfo.Normal;
						lpRect.Shape.Vector = this.PartsAlignmentInfo.Vector;
						lpRect.Shape.Height = width + 30;
						lpRect.Shape.Width = length + 30;
						primitives.Add("Rect1", lpRect);
						
						NOPL:;
						goto NRML;
							
					}
				}
				
				// アップベル、ダウンベル（箱付き）
				if (isBoxVisible)
				{
					CubeLean upperBox = new CubeLean();
					upperBox.HideShapeOfLower = true;
					upperBox.Depth = height - sheight;
					upperBox.ShapeOfLower.Center = PartsAlignmentInfo.Point + (PartsAlignmentInfo.Normal * sheight);
					upperBox.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
					upperBox.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
					upperBox.ShapeOfLower.Width = length;
					upperBox.ShapeOfLower.Height = width;
					upperBox.WidthOfUpper = uwidth;
					upperBox.HeightOfUpper = width;
					primitives.Add("Cube1", upperBox);

					Cube box1 = new Cube();
					// The straight box hides its top face only when a tapered part sits above it.
					// With no taper, its top stays visible as the box lid.
					if (height != sheight) box1.HideShapeOfUpper = true;
					box1.Depth = sheight;
					box1.ShapeOfLower.Center = PartsAlignmentInfo.Point;
					box1.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
					box1.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
					box1.ShapeOfLower.Width = length;
					box1.ShapeOfLower.Height = width;
					primitives.Add("Cube2", box1);
				}

				// For these types the face plate is 30 larger than length and width, while the
				// カームライン plate matches them exactly.
				if (isPunchVisible)
				{	
					Cube rect = new Cube();
					rect.Depth = 10;
					rect.ShapeOfLower.Center = PartsAlignmentInfo.Point - (PartsAlignmentInfo.Normal * 10);
					rect.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
					rect.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
					rect.ShapeOfLower.Width = length + 30;
					rect.ShapeOfLower.Height = width + 30;
					primitives.Add("Cube3", rect);
		
					// Without a box, an orifice cube 30 deep and 1 smaller each way is drawn
					// behind the face plate.
					if (!isBoxVisible)
					{
						Cube orificeRect = new Cube();
						
						orificeRect.Depth = 30;
						orificeRect.ShapeOfLower.Center = PartsAlignmentInfo.Point;
						orificeRect.ShapeOfLower.Normal = PartsAlignmentInfo.Normal;
						orificeRect.ShapeOfLower.Vector = PartsAlignmentInfo.Vector;
						orificeRect.ShapeOfLower.Width = length - 1;
						orificeRect.ShapeOfLower.Height = width - 1;
						primitives.Add("Cube4", orificeRect);
					}
				}	
				
				// Both the solid path and the flat-outline path reach this label. The -Z test is
				// applied again before any slot outlines are drawn.
				NRML:;
                if (!isPlan)
				{
					Matrix normalTransMat = drawingSurface.TransformMatrix;
					Point tNormal = PartsAlignmentInfo.Normal * normalTransMat;
					if (!Calc.IsNearValue(tNormal.Z, -1, 0.001)) goto RTN ;
                }
                if (isPunchVisible)
				{	
					// Each slot pattern is picked by a literal 種別 value. An unlisted value draws
					// no slot outlines.
					if (shape == "シングル")
					{
						// 1個の長方形
						ValleLia.Primitives.Rectangle rect = new ValleLia.Primitives.Rectangle();
						
						// The outline lies 10 behind Point, in the plane of the face plate's lower
						// face, and covers the full width×length.
						rect.Shape.Center = this.PartsAlignmentInfo.Point - (this.PartsAlignmentInfo.Normal * 10);
						rect.Shape.Normal = this.PartsAlignmentInfo.Normal;
						rect.Shape.Vector = this.PartsAlignmentInfo.Vector;
						rect.Shape.Height = width;
						rect.Shape.Width = length;
						primitives.Add("Rectangle", rect);
					}	
					else if (shape == "ダブル")
					{
						// 2個の長方形
						double wb = width / 3.0;
						
						ValleLia.Primitives.Rectangle rect2 = new ValleLia.Primitives.Rectangle();
						
						rect2.Shape.Center = this.PartsAlignmentInfo.Point - (this.PartsAlignmentInfo.Normal * 10) + (this.PartsAlignmentInfo.YVector * wb);
						rect2.Shape.Normal = this.PartsAlignmentInfo.Normal;
						rect2.Shape.Vector = this.PartsAlignmentInfo.Vector;
						rect2.Shape.Height = wb;
						rect2.Shape.Width = length;
						primitives.Add("Rectangle1", rect2);

						ValleLia.Primitives.Rectangle rect1 = new ValleLia.Primitives.Rectangle();
						
						rect1.Shape.Center = this.PartsAlignmentInfo.Point - (this.PartsAlignmentInfo.Normal * 10) - (this.PartsAlignmentInfo.YVector * wb);
						rect1.Shape.Normal = this.PartsAlignmentInfo.Normal;
						rect1.Shape.Vector = this.PartsAlignmentInfo.Vector;
						rect1.Shape.Height = wb;
						rect1.Shape.Width = length;
						primitives.Add("Rectangle2", rect1);
					}
					else if (shape == "トリプル")
					{
						// 3個の長方形
						double wb = width / 5.0;
						// With wb = width / 5, the centers fall at -2wb, 0 and 2wb. Example: width
						// 250 gives wb 50, centers at -100, 0 and 100, and an outer edge at ±125.
						Point s = PartsAlignmentInfo.Point - (PartsAlignmentInfo.Normal * 10) - (PartsAlignmentInfo.YVector * wb * 2.0);
						for (int i = 0; i < 3; i++)
						{
							ValleLia.Primitives.Rectangle rect1 = new ValleLia.Primitives.Rectangle();
							Point vec = PartsAlignmentInfo.YVector * wb * 2.0 * i;
							Point center = s + vec;
							rect1.Shape.Center = center;
							rect1.Shape.Normal = PartsAlignmentInfo.Normal;
							rect1.Shape.Vector = PartsAlignmentInfo.Vector;
							rect1.Shape.Height = wb;
							rect1.Shape.Width = length;
							primitives.Add("Rectangle" + i, rect1);
						}
					}
					else if (shape == "カルテット")
					{
						// 4個の長方形
						double wb = width / 7.0;
						// With wb = width / 7, the centers fall at -3wb, -wb, wb and 3wb. Example:
						// width 350 gives wb 50, centers at -150, -50, 50 and 150, and an outer
						// edge at ±175.
						Point s = PartsAlignmentInfo.Point - (PartsAlignmentInfo.Normal * 10) - (PartsAlignmentInfo.YVector * wb * 3.0);
						for (int i = 0; i < 4; i++)
						{
							ValleLia.Primitives.Rectangle rect2 = new ValleLia.Primitives.Rectangle();
							Point vec = PartsAlignmentInfo.YVector * wb * 2.0 * i;
							Point center = s + vec;
							rect2.Shape.Center = center;
							rect2.Shape.Normal = PartsAlignmentInfo.Normal;
							rect2.Shape.Vector = PartsAlignmentInfo.Vector;
							rect2.Shape.Height = wb;
							rect2.Shape.Width = length;
							primitives.Add("Rectangle" + i, rect2);
						}
					}
				}
            }
			// All paths end here. GC.KeepAlive keeps this instance reachable until this call, and
			// then the collected primitives are returned.
			RTN:;
			GC.KeepAlive(this);
			return primitives;
		}
		
		#endregion
	}
}
