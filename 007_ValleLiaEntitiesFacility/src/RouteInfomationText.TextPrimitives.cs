/*
 * Lays out and builds the text and line primitives for a route information label. A format string
 * becomes a left-to-right row of text pieces with a bounding rectangle. The code also makes the
 * leader line, shrinks the main text to fit its extended decoration shape, places up to three
 * sub-strings below the decoration, resizes refrigerant size text into a circle-sized box, and
 * makes a filled background polygon. All of it reads shared entity state such as StandardScale,
 * ScaleModePaper, FontRatio, ExtendedDecoration and the pen settings. For refrigerant pieces the
 * line builder first calls GetCellNumberTextPrimitive and then RemakeRefrigerantSizeText, whose
 * width and height replace the measured glyph size.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;
using Matrix = ValleLia.Math.Matrix;
using Text = ValleLia.Primitives.Text;
using Setting = ValleLia.Drawing.Text.Setting;
using Alignment = ValleLia.Drawing.Text.Alignment;

namespace ValleLia.Entities.Facility
{
    public partial class RouteInfomationText
        : CommonEntity
        , IMove
        , IRotate
        , IScale
        , IReverse
        , ICreatePrimitiveList
        , IModifyOnAxis
        , IModifyPoint
        , IModifyAngle
        , IDeleteRange
        , ICopyToClipboard
        , IBaseFloorName
        , ILinkExternalEntity
        , IAddPoint
        , IDeletePoint
    {
        #region "'13/11/12 条文変更対応"

        /// <summary>
        /// Works in two passes over the components returned by StringConvert.DivStringFormat. The
        /// first pass builds one cloned Text per component at the running position pos, measures it
        /// and advances pos by width plus margin along X. The second pass collects every piece's
        /// corners and stretches a border line across the row. The result holds the pieces plus a
        /// Bounds rectangle whose width is the border line's length and whose height is the tallest
        /// piece.
        /// </summary>
        protected TextLineInfo CreateTextLineWithRefrigerantSizeNameInCircle(IDrawingSurface drawingSurface,
               string stringFormat, Point pos, Text text)
        {
            double scale, margin;
            Text textPieceWork;
            StringConvert.FormatComponent fc;
            TextLineInfo textLineInfo = new TextLineInfo();
            TextPieceInfo textPieceInfo;
            double height;
            Line borderLine = Line.Empty;
            // Stays true only while the first piece is handled in the second pass; that piece
            // seeds the border line and every later piece extends it.
            bool borderLineIni = true;
            string slopeSymbol = null;

            // Gap between pieces. With StandardScale 100 and Space 1.5 it is 150; with
            // StandardScale 0 the Space is divided by the surface TransformScale instead.
            if (this.StandardScale == 0)
                margin = text.Setting.Space / drawingSurface.TransformScale;
            else
                margin = this.StandardScale * text.Setting.Space;

            // Passed to RemakeRefrigerantSizeText as both the X and the Y margin around
            // refrigerant size text.
            scale = lineMargin / drawingSurface.TransformScale;

            textLineInfo.TextInfos = new List<TextPieceInfo>();
            foreach (StringConvert.FormatComponent fc_Loopvariable in StringConvert.DivStringFormat(stringFormat))
            {
                fc = fc_Loopvariable;
                // Each piece is a clone, so changes to position, string and alignment never touch
                // the caller's text. Vector, Normal and Offset are reset so every piece lies along
                // X whatever the source orientation.
                textPieceWork = (Text)text.Clone();
                //テキストキャンバスに表示されるデフォルト値
                textPieceWork.Vector = Point.XVector;
                textPieceWork.Normal = Point.ZVector;
                textPieceWork.Offset = Point.Empty;
                //基点はループ毎に更新していく
                textPieceWork.Point = pos;

                // The edited copy is written back to the piece below. Margins are zero and
                // alignment is LeftBottom, so a piece's measured edge starts exactly at pos.
                Setting settingTemp = textPieceWork.Setting;
                settingTemp.String = fc.Value;
                settingTemp.LeftRightMargin = 0;
                settingTemp.TopBottomMargin = 0;
                settingTemp.Position = Alignment.LeftBottom;
                settingTemp.Fitting = Alignment.LeftBottom;

                textPieceWork.Setting = settingTemp;

                // Set only when the component's PropertyID is exactly the refrigerant size key,
                // its EntityID is non-empty and parses into level and line numbers, and the entity
                // found is a FacilityEntity whose IsRefrigerantPipe returns true. Any failed step
                // leaves the piece on the plain text path.
                bool refrigerantSize = false;
                if (fc.PropertyID == "FormatedString.RefrigerantSizeNameInCircle"
                    && string.IsNullOrEmpty(fc.EntityID) == false)
                {
                    uint pLineNumber = 0;
                    uint pLevelNumber = 0;
                    if (TryParseEntityIDString(fc.EntityID, ref pLevelNumber, ref pLineNumber) == true)
                    {
                        FacilityEntity entity = FindEntity(pLevelNumber, pLineNumber) as FacilityEntity;
                        if (entity != null)
                        {
                            refrigerantSize = entity.IsRefrigerantPipe();
                        }
                    }
                }


                textPieceInfo = new TextPieceInfo();

                // For refrigerant size text, the cell-scaled text is copied onto the piece first,
                // then repositioned. Its width and height come from RemakeRefrigerantSizeText
                // rather than the glyph edges, so the piece reserves room for the circle around
                // it.
                if (refrigerantSize)
                {
                    //'円を作り直す
                    Text cellGeneralText = GetCellNumberTextPrimitive(textPieceWork, drawingSurface);
                    textPieceWork.Copy(cellGeneralText);
                    double width = 0;
                    double pieceHeight = 0;
                    RemakeRefrigerantSizeText(textPieceWork.Vector, scale, textPieceWork.YVector.UnitVector(), scale, drawingSurface, textPieceWork, ref width, ref pieceHeight);

                    textPieceInfo.RefrigerantSizeName = true;
                    textPieceInfo.Text = textPieceWork;
                    textPieceInfo.Width = width;
                    textPieceInfo.Height = pieceHeight;
                }
                else
                {
                    // Only linked components get slope symbol handling. The hide flag is decided
                    // from the property and value. Empty text may be replaced when the surface
                    // asks for it. A slope symbol from the viewport, when one is found, replaces
                    // the piece's string.
                    if (fc.LinkName != null)
                    {
                        textPieceInfo.HideSlopeSymbol
                            = ShouldHideSlopeSymbolProperties(fc.PropertyID, fc.Value);
                        if (IsReplaceEmptyTextToPropertyNameInBrackets(drawingSurface))
                            textPieceWork = ReplaceEmptyTextToPropertyNameInBrackets(textPieceWork, fc);

                        slopeSymbol = "";
                        if (TryGetSlopeSymbolByViewport(drawingSurface, fc.PropertyID, fc.EntityID, fc.ParameterType, ref slopeSymbol) == true)
                        {
                            Setting textPieceWorkSetting = textPieceWork.Setting;
                            textPieceWorkSetting.String = slopeSymbol;
                            textPieceWork.Setting = textPieceWorkSetting;
                        }
                    }

                    textPieceInfo.RefrigerantSizeName = false;
                    textPieceInfo.Text = textPieceWork;

                    // Width is taken from corner 0 to corner 1 of the edge points and height from
                    // corner 0 to corner 3.
                    Setting setting = textPieceWork.Setting;
                    if (string.IsNullOrEmpty(setting.String) == false)
                    {
                        PointArray pp = new PointArray();
                        pp.Add(textPieceWork.GetEdge(drawingSurface));
                        textPieceInfo.Width = pp[1].Distance(pp[0]);
                        textPieceInfo.Height = pp[3].Distance(pp[0]);
                    }
                    else
                    {
                        // An empty piece is measured through a one-character clone only to get a
                        // line height; its width stays 0, so it adds just the margin to the
                        // advance.
                        Text workText3 = (Text)textPieceWork.Clone();
                        Setting workText3Setting = workText3.Setting;
                        workText3Setting.String = "1";
                        workText3.Setting = workText3Setting;
                        PointArray pp = new PointArray();
                        pp.Add(workText3.GetEdge(drawingSurface));
                        textPieceInfo.Width = 0;
                        textPieceInfo.Height = pp[0].Distance(pp[3]);
                    }
                }

                textLineInfo.TextInfos.Add(textPieceInfo);

                // Moves the base point for the next piece. Example: width 10 and margin 2 move pos
                // 12 units along the piece's X vector.
                Point offsetWork = textPieceWork.Vector * (textPieceInfo.Width + margin);
                pos += offsetWork;
            }

            // The second pass needs every piece's final position, so it runs only after all pieces
            // have been placed.
            height = 0;
            PointArray allP = new PointArray();
            foreach (TextPieceInfo textPieceInfo_Loopvariable in textLineInfo.TextInfos)
            {
                textPieceInfo = textPieceInfo_Loopvariable;
                textPieceWork = textPieceInfo.Text;

                //基点までの平行移動
                PointArray tempp2 = new PointArray();
                tempp2.Add(textPieceWork.GetEdge(drawingSurface));
                Point middle = tempp2.Middle();
                // Refrigerant pieces add a rectangle centered on their glyph middle with the
                // enlarged stored size, so the bounds cover the circle area; plain pieces add
                // their glyph corners.
                if (textPieceInfo.RefrigerantSizeName)
                {
                    allP.Add(new Rectangle(middle, textPieceWork.Normal, textPieceWork.Vector, textPieceInfo.Width, textPieceInfo.Height).Edges);
                }
                else
                {
                    allP.Add(tempp2);
                }


                // The first piece's border line runs across its width through its middle. Later
                // pieces move only the end point, to the projection of their right edge onto that
                // line. Example: first middle at x=5, width 10 gives 0..10; a second middle at
                // x=18, width 4 moves the end to 20, so the length is 20.
                if (borderLineIni)
                {
                    Point widthHalf = textPieceWork.Vector * textPieceInfo.Width * 0.5;
                    Point end = middle + widthHalf;
                    Point lineOfNestVector = textPieceWork.Vector * textPieceInfo.Width * 0.5;
                    Point start = middle - lineOfNestVector;
                    borderLine.Set (start,end);
                    height = textPieceInfo.Height;
                }
                else
                {
                    Point lineOfWidthHalf = textPieceWork.Vector * textPieceInfo.Width * 0.5;
                    Point end = middle + lineOfWidthHalf;
                    Point projectedPoint = borderLine.Project(end);

                    borderLine.E=projectedPoint;
                    height = System.Math.Max(height, textPieceInfo.Height);
                }

                borderLineIni = false;

            }

            // 出力値：外接矩形情報を戻す
            Rectangle result = new Rectangle();          // 結果の変数
            // The bounds center is the Middle of all collected corners, while its width comes from
            // the border line and its height from the tallest piece.
            Point allCenter = allP.Middle();			// 外接矩形を図る図形中央線

            //ベース部分文字の図形中央線を基点として設定する
            result.Center = allCenter;
            // The bounds use the same X and Z vectors that every piece was reset to in the first
            // pass.
            result.Normal = Point.ZVector;
            result.Vector = Point.XVector;
            result.Width = borderLine.Length();
            result.Height = height;

            textLineInfo.Bounds = result;
            // GC.KeepAlive keeps this instance reachable until this point of the method; the other
            // builders here end the same way.
            GC.KeepAlive(this);
            return textLineInfo;
        }

        #endregion

        #region "'13/11/12 引き出し線を作る"

        //描き変えるならここ
        protected Primitive GetLeadLinePrimitive(Point s, Point e, IDrawingSurface drawingSurface)
        {
            // Returns null when lead lines are switched off, when s and e are near each other, or
            // when the on-screen direction vanishes. When ArrowType is set and ArrowLength is 0 it
            // returns an arrowed line; in every other case it returns a polyline.
            if (this.skipLeadLinePrimitive == true)
            {
                return null;
            }

            if (s.IsNear(e) == true)
            {
                GC.KeepAlive(this);
                return null;
            }

            if (this.ArrowType != EdgeMark.Type.None && this.ArrowLength == 0)
            {
                Point start = default(Point);
                Point dispNormal = default(Point);

                // Fills start and dispNormal. dispNormal is the line normal in section views, and
                // both give the plane used below to choose the arrow direction.
                GetDispVector(drawingSurface, ref start, ref dispNormal);

                LineArrowedPlane linePrimitive = new LineArrowedPlane();
                //プリミティヴ作成
                linePrimitive.Point = s;

                // Section views take the direction straight from e - s. Other views first
                // transform it to display coordinates and drop Z, so the length is the on-screen
                // 2D length. The unit vector and the normal are then transformed back with the
                // reverse matrix.
                if (drawingSurface.Type == DrawingSurfaceType.Section)            //断面図上の作図
                {
                    //終点のタイプが始点と同じだと、ラインと点の差分がゼロになり除算でエラーが発生する 
                    Point oo = e - s;
                    linePrimitive.Length = oo.Length();
                    if (oo.IsNear() == false)
                    {
                        oo = oo.UnitVector();
                        linePrimitive.Vector = oo;
                        linePrimitive.Normal = dispNormal;
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
                else
                {
                    Point oo = (e - s) * (drawingSurface.TransformMatrix);
                    oo.Z = 0;
                    linePrimitive.Length = oo.Length();
                    if (oo.IsNear() == false)
                    {
                        oo = oo.UnitVector();
                        linePrimitive.Vector = oo * (drawingSurface.TransformReverseMatrix);
                        linePrimitive.Normal = Point.ZVector * (drawingSurface.TransformReverseMatrix);
                    }
                    else
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
                    //MPat:矢印の作成は指示線で行う
                    linePrimitive.MarkTypeS = this.ArrowType;
                    linePrimitive.MarkTypeE = EdgeMark.Type.None;
                    linePrimitive.MarkSize = this.primitive.MarkSize;

                    // Mark size is scaled only when AutoResize is on and StandardScale is
                    // non-zero. Paper surfaces use the owner surface's TransformScale times
                    // StandardScale and skip scaling when there is no owner; other surfaces use
                    // the current surface's scale.
                    if (this.AutoResize && drawingSurface != null && StandardScale != 0)
                    {
                        if (drawingSurface.Type == DrawingSurfaceType.Paper)
                        {
                            if (base.OwnerDrawingSurface != null)
                                linePrimitive.MarkSize.Scale((float)(base.OwnerDrawingSurface.TransformScale * StandardScale));
                        }
                        else
                            linePrimitive.MarkSize.Scale((float)(drawingSurface.TransformScale * StandardScale));
                    }

                    linePrimitive.PenColor = this.PenColor;
                    linePrimitive.PenPattern = this.PenPattern;
                    linePrimitive.PenWidth = this.PenWidth;
                    linePrimitive.CGColor = CGColor;

                    // The reversed line vector is expressed in the display plane. If the text
                    // calculation says that direction reads reversed, the arrow points Outside;
                    // otherwise it points Inside.
                    Matrix planeDcm = Matrix.ToPlane(dispNormal, start);
                    if (ValleLia.Drawing.Text.Calc.IsReverse(-linePrimitive.Vector * planeDcm))
                        linePrimitive.MarkDirectionS = EdgeMark.Direction.Outside;
                    else
                        linePrimitive.MarkDirectionS = EdgeMark.Direction.Inside;

                    GC.KeepAlive(this);
                    return linePrimitive;
            }
            else
            {
                //Polyline
                Polyline linePrimitive = new Polyline();

                Matrix tempMatrix2 = drawingSurface.TransformMatrix;
                var tempMatrix2tempPoint = (e - s) * tempMatrix2;
                tempMatrix2tempPoint.Z = 0;
                Point tempPoint = tempMatrix2tempPoint;

                // The hook point is added only when the screen direction is non-zero and the
                // entity Normal keeps a non-zero Z after the transform. The hook is the unit
                // screen direction scaled to ArrowLength / TransformScale, so ArrowLength 3 at
                // TransformScale 0.5 gives 6 before rotation. It is rotated by 20 about Z,
                // transformed back and added to s.
                if (!Calc.IsNearZero(tempPoint.Length()))
                {
                    Matrix tempMatrix3 = drawingSurface.TransformMatrix;
                    if (!Calc.IsNearZero((Normal * tempMatrix3).Z))
                    {
                        tempPoint = tempPoint.UnitVector() * this.ArrowLength / drawingSurface.TransformScale;
                        tempPoint.RotateZ(20);
                        Matrix tempRM = drawingSurface.TransformReverseMatrix;
                        tempPoint *= tempRM;
                        Point tempEp2 = s + tempPoint;
                        linePrimitive.Points.Add(tempEp2);
                    }
                }
                linePrimitive.Points.Add(s);
                linePrimitive.Points.Add(e);

                linePrimitive.PenColor = this.PenColor;
                linePrimitive.PenPattern = this.PenPattern;
                linePrimitive.PenWidth = this.PenWidth;
                linePrimitive.CGColor = CGColor;
                return linePrimitive;
            }
        }

        #endregion

        #region "セルの縮尺にあわせた文字プリミティブを作る"

        protected Text GetCellNumberTextPrimitive(Text sourceText, IDrawingSurface drawingSurface)
        {
            // Returns a clone sized to the cell's scale. Spacing and margins are zeroed and
            // magnification is set to FontRatio. When a decoration is set, the text is then made
            // as wide as it is tall, either by side margins or by a smaller magnification.
            double sourceWTextWidth, sourceTextHeight;
            Text work = sourceText.Clone() as Text;
            Setting workSetting = work.Setting;
            workSetting.LineSpace = 0;
            workSetting.LeftRightMargin = 0;
            workSetting.TopBottomMargin = 0;
            workSetting.Magnification = this.FontRatio;
            workSetting.Space = 0;
            work.Setting = workSetting;

            Point[] vertex = work.GetEdge(drawingSurface);

            // Height is measured from corner 1 to corner 2 and width from corner 0 to corner 1.
            sourceTextHeight = vertex[1].Distance(vertex[2]);
            sourceWTextWidth = vertex[0].Distance(vertex[1]);

            // Paper mode multiplies both sizes by the surface TransformScale; otherwise both are
            // divided by StandardScale.
            if (this.ScaleModePaper == true)
            {
                sourceWTextWidth = drawingSurface.TransformScale * sourceWTextWidth;
                sourceTextHeight = drawingSurface.TransformScale * sourceTextHeight;
            }
            else
            {
                sourceWTextWidth = sourceWTextWidth / this.StandardScale;
                sourceTextHeight = sourceTextHeight / this.StandardScale;
            }

            // Taller than wide: half the difference goes into LeftRightMargin, so height 6 and
            // width 4 give margin 1. Wider than tall: magnification is multiplied by height/width,
            // so height 4 and width 8 halve it. Equal sizes change nothing.
            if (this.Decoration != Text.DecorationType.None)
            {
                //幅比較
                if (sourceTextHeight > sourceWTextWidth)
                {
                    workSetting.LeftRightMargin = (sourceTextHeight - sourceWTextWidth) * 0.5;
                }
                else if (sourceTextHeight < sourceWTextWidth)
                {
                    workSetting.Magnification = workSetting.Magnification * (sourceTextHeight / sourceWTextWidth);
                }
            }
            work.Setting = workSetting;

            GC.KeepAlive(this);
            return work;
        }

        #endregion

        #region "'13/11/12 回路番号用文字プリミティブを作る"

        protected Text GetCircuitNumberTextPrimitive(Text sourceText, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings)
        {
            // Shrinks a clone of the text so it fits inside the extended decoration shape. It
            // measures the text and works out the width available at the text's height for the
            // current shape. Magnification is cut by the ratio when the text is wider, with a
            // floor of 0.2. The offset is then set so the text is drawn at the decoration center,
            // which is moved first for Circle5 and the triangles.
            double bkgndTextWidth, textWidth, sourceTextHeight, margin, scale, bkHalfWidth, bkHalfHeight, halfTextHeight;
            Rectangle decorationRect = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings);
            Text work = sourceText.Clone() as Text;
            Setting workSetting = work.Setting;
            workSetting.LineSpace = 0;
            workSetting.LeftRightMargin = 0;
            workSetting.TopBottomMargin = 0;
            workSetting.Magnification = this.FontRatio;
            workSetting.Space = 0;
            //作図センターの3時方向にテキストを作成する
            if (this.ExtendedDecoration != ExtendedDecorationType.Circle5 &&
                this.ExtendedDecoration != ExtendedDecorationType.Triangle1 &&
                this.ExtendedDecoration != ExtendedDecorationType.Triangle2)
            {
                // All shapes except Circle5 and the two triangles align the text by Left; those
                // three use Top.
                workSetting.Position = Alignment.Left;
            }
            else
            {
                workSetting.Position = Alignment.Top;
            }


            work.Setting = workSetting;

            Point[] vertex = work.GetEdge(drawingSurface);

            sourceTextHeight = vertex[1].Distance(vertex[2]);
            textWidth = vertex[0].Distance(vertex[1]);

            bkgndTextWidth = decorationRect.Width;
            // Scale from drawing units to the decoration's size units. Paper mode uses
            // 1/TransformScale on non-section surfaces and 1/createSettings.Scale on section
            // surfaces. A zero scale or null settings leave it at 1; otherwise StandardScale is
            // used. Example: TransformScale 0.01 gives 100.
            scale = 1;
            if (this.ScaleModePaper == true)
            {
                if (drawingSurface.Type != DrawingSurfaceType.Section)
                {
                    if (drawingSurface.TransformScale != 0)
                        scale = (double) (1 / drawingSurface.TransformScale);
                }
                else if (createSettings != null)
                {
                    double illuScale = createSettings.Scale;
                    if (illuScale != 0)
                        scale = (double) (1 / illuScale);
                }
            }
            else
            {
                scale = this.StandardScale;
            }

            // Inner gap used by the shapes ending in 2, which shrink the usable area by this
            // amount.
            margin = extendedDecorationSpace * scale;
            //円安にあわせて文字幅を決定する
            switch (ExtendedDecoration)
            {
                // None makes the available width the maximum double, so the text is never shrunk.
                case ExtendedDecorationType.None:
                    //文字の縮小を行わない
                    bkgndTextWidth = double.MaxValue;
                    break;
                // Chord of a circle with radius r = size*scale/2 at half text height h:
                // 2*sqrt(r²-h²). With r=5 and h=3 the width is 8. When h reaches r the width is 0.
                case ExtendedDecorationType.Circle1:
                    bkHalfWidth = ExtendedDecorationSize * scale * 0.5;
                    bkHalfHeight = sourceTextHeight * 0.5;
                    if (bkHalfWidth > bkHalfHeight)
                    {
                        bkgndTextWidth = System.Math.Sqrt(bkHalfWidth * bkHalfWidth - bkHalfHeight * bkHalfHeight) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Same chord as Circle1 with the radius first reduced by the margin.
                case ExtendedDecorationType.Circle2:
                    bkHalfWidth = ExtendedDecorationSize * scale * 0.5 - margin;
                    bkHalfHeight = sourceTextHeight * 0.5;
                    if (bkHalfWidth > bkHalfHeight)
                    {
                        bkgndTextWidth = System.Math.Sqrt(bkHalfWidth * bkHalfWidth - bkHalfHeight * bkHalfHeight) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Equals r*sqrt(2), the side of the square inscribed in the circle, whatever the
                // text height.
                case ExtendedDecorationType.Circle3:
                    bkgndTextWidth = ExtendedDecorationSize * scale * 0.5 / System.Math.Sqrt(2) * 2;
                    break;
                // Twice the radius minus half the text height: r=5, h=3 gives 4.
                case ExtendedDecorationType.Circle4:
                    bkHalfWidth = ExtendedDecorationSize * scale * 0.5;
                    bkHalfHeight = sourceTextHeight * 0.5;
                    if (bkHalfWidth > bkHalfHeight)
                    {
                        bkgndTextWidth = (bkHalfWidth - bkHalfHeight) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Width 2*(r*sqrt(3)/2 - H/sqrt(3)) with H the full text height; it is 0 unless r
                // exceeds half the text height.
                case ExtendedDecorationType.Circle5:
                    bkHalfWidth = ExtendedDecorationSize * scale * 0.5;
                    if (bkHalfWidth > sourceTextHeight * 0.5)
                    {
                        bkgndTextWidth = (bkHalfWidth * (System.Math.Sqrt(3) / 2) - sourceTextHeight * (1 / System.Math.Sqrt(3))) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Ellipse chord at half text height h: 2*a*sqrt(1-h²/b²) with half width a and
                // half height b. a=6, b=5 and h=3 give 9.6. The width is 0 when h exceeds b.
                case ExtendedDecorationType.Ellipse1:
                    bkHalfWidth = ExtendedDecorationSizeW * scale * 0.5;
                    bkHalfHeight = ExtendedDecorationSizeH * scale * 0.5;
                    halfTextHeight = sourceTextHeight * 0.5;
                    if (bkHalfHeight >= halfTextHeight)
                    {
                        bkgndTextWidth = System.Math.Sqrt((1 - (halfTextHeight * halfTextHeight) / (bkHalfHeight * bkHalfHeight)) * (bkHalfWidth * bkHalfWidth)) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Same chord as Ellipse1 with both semi-axes first reduced by the margin.
                case ExtendedDecorationType.Ellipse2:
                    bkHalfWidth = ExtendedDecorationSizeW * scale * 0.5 - margin;
                    bkHalfHeight = ExtendedDecorationSizeH * scale * 0.5 - margin;
                    halfTextHeight = sourceTextHeight * 0.5;
                    if (bkHalfHeight >= halfTextHeight)
                    {
                        bkgndTextWidth = System.Math.Sqrt((1 - (halfTextHeight * halfTextHeight) / (bkHalfHeight * bkHalfHeight)) * (bkHalfWidth * bkHalfWidth)) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Rectangle1 keeps the decoration rectangle's width unchanged.
                case ExtendedDecorationType.Rectangle1:
                    break;
                case ExtendedDecorationType.Rectangle2:
                    bkgndTextWidth = bkgndTextWidth - margin * 2;
                    break;
                // Diamond with half diagonals a (across) and b (up) is 2*(a - a*h/b) wide at half
                // text height h. a=10, b=5 and h=2 give 12.
                case ExtendedDecorationType.Diamond1:
                    bkHalfWidth = decorationRect.Width * 0.5;
                    bkHalfHeight = decorationRect.Height * 0.5;
                    if (bkHalfHeight > sourceTextHeight * 0.5)
                    {
                        bkgndTextWidth = (bkHalfWidth - (bkHalfWidth * sourceTextHeight / 2) / bkHalfHeight) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // The margin is measured across the sloped edges: with theta = atan(height/width),
                // it moves the top corner in by margin/cos(theta) and the side corner by
                // margin/sin(theta), and the Diamond1 formula is applied to the smaller diamond.
                case ExtendedDecorationType.Diamond2:
                    double theta = System.Math.Atan(decorationRect.Height / decorationRect.Width);
                    double edstY = margin / System.Math.Cos(theta);
                    double edstX = margin / System.Math.Sin(theta);
                    
                    bkHalfHeight = (decorationRect.Height * 0.5) - edstY;
                    bkHalfWidth = (decorationRect.Width * 0.5) - edstX;

                    if (bkHalfHeight > sourceTextHeight * 0.5)
                    {
                        bkgndTextWidth = (bkHalfWidth - (bkHalfWidth * sourceTextHeight / 2) / bkHalfHeight) * 2;
                    }
                    else
                    {
                        bkgndTextWidth = 0;
                    }
                    break;
                // Triangle1 uses 2*(W/2 - H/sqrt(3)); Triangle2 also takes the margin times
                // sqrt(3) off the width.
                case ExtendedDecorationType.Triangle1:
                    bkgndTextWidth = (decorationRect.Width * 0.5 - sourceTextHeight * (1 / System.Math.Sqrt(3))) * 2;
                    break;
                case ExtendedDecorationType.Triangle2:
                    bkgndTextWidth = (decorationRect.Width * 0.5 - margin * (2 * (System.Math.Sqrt(3) / 2)) - sourceTextHeight * (1 / System.Math.Sqrt(3))) * 2;
                    break;

                // Any other decoration type keeps the decoration rectangle's width.
                default:
                    break;
            }


            // Example: magnification 1, text width 10 and available width 6 give 0.6. Available
            // width 1 gives 0.1, which is raised to 0.2. A zero or negative available width also
            // ends at 0.2.
            if (textWidth > bkgndTextWidth)
            {
                double wk = (workSetting.Magnification) * (bkgndTextWidth / textWidth);
                workSetting.Magnification = wk;

                if (wk < 0.2d)
                    workSetting.Magnification = 0.2d;
            }

            // Circle5 moves the center up from the rectangle's bottom by half the radius along the
            // entity's YVector. Triangle1 puts it at the bottom. Triangle2 lifts it by the margin
            // along the rectangle's YVector.
            switch (this.ExtendedDecoration)
            {
                case ExtendedDecorationType.Circle5:
                    bkHalfWidth = ExtendedDecorationSize * scale * 0.5;
                    Point balance = YVector * bkHalfWidth * 0.5;
                    decorationRect.Center = decorationRect.Bottom + balance;
                    break;
                case ExtendedDecorationType.Triangle1:
                    decorationRect.Center = decorationRect.Bottom;
                    break;
                case ExtendedDecorationType.Triangle2:
                    Point shift2 = decorationRect.YVector * margin;
                    decorationRect.Center = decorationRect.Bottom + shift2;
                    break;
                default:
                    break;
            }
            //offsetを明示的に指定する
            Point tp2 = decorationRect.Center - work.Point;
            // The offset is the center minus the text point, so the text is drawn at the
            // decoration center whatever its base point.
            work.Offset = tp2;
            
            work.Setting = workSetting;

            GC.KeepAlive(this);
            return work;
        }

        #endregion

        #region "#13/11/12 回路番号副文字のText作り"
        protected Text GetCircuitNumberTextPrimitive(IDrawingSurface drawingSurface)
        {
            // Builds the main circuit number text from the entity's own primitive, taking Vector
            // and Normal from GetDispVector and turning off its line. Null settings are passed, so
            // in paper mode on a section surface the scale stays 1.
            Text workText = new Text();
            workText.Copy(this.primitive);

            Point fromPoint = default(Point);
            Point normalV = default(Point);
            GetDispVector(drawingSurface, ref fromPoint, ref normalV);
            workText.Vector = fromPoint;
            workText.Normal = normalV;
            workText.HaveLine = false;

            return GetCircuitNumberTextPrimitive(workText, drawingSurface, null);
        }

        protected Text GetCircuitNumberSubTextPrimitive(Text sourceText, IDrawingSurface drawingSurface, ShadingCreateSettings createSettings, int subStringNumber)
        {
            // Numbers 1 to 3 choose the sub-string's text, size, viewport offset and base point.
            // Any other number gives null text, size 0, a default offset and a default point.
            double scale = 1;
            string subStringText = null;

            if (subStringNumber == 1)
                subStringText = this.SubStringText;
            else if (subStringNumber == 2)
                subStringText = this.SubString2Text;
            else if (subStringNumber == 3)
                subStringText = this.SubString3Text;

            // For numbers 1 to 3, a null sub-string becomes an empty one.
            if (subStringNumber >= 1 && subStringNumber <= 3 && string.IsNullOrEmpty(subStringText))
            {
                subStringText = "";
            }

            if (this.ScaleModePaper == true)
            {
                if (drawingSurface.Type != DrawingSurfaceType.Section)
                {
                    if (drawingSurface.TransformScale != 0)
                        scale = (double) (1 / drawingSurface.TransformScale);
                }
                else if (createSettings != null)
                {
                    double illuScale = createSettings.Scale;
                    if (illuScale != 0)
                        scale = (double) (1 / illuScale);
                }
            }
            else
            {
                scale = this.StandardScale;
            }

            double subStringSize = 0;
            if (subStringNumber == 1)
                subStringSize = this.SubStringSize;
            else if (subStringNumber == 2)
                subStringSize = this.SubString2Size;
            else if (subStringNumber == 3)
                subStringSize = this.SubString3Size;

            Point offset;
            if (subStringNumber == 1)
                offset = get_SubStringOffset(drawingSurface.BaseViewportID);
            else if (subStringNumber == 2)
                offset = get_SubString2Offset(drawingSurface.BaseViewportID);
            else if (subStringNumber == 3)
                offset = this[drawingSurface.BaseViewportID];
            else
                offset = default(Point);

            // Every sub-string starts at corner 3 of the decoration rectangle, moved along its
            // Vector by SubStringOffsetX*scale. It is then moved down its YVector by the Y offsets
            // of all sub-strings up to its own. Example: Y offsets 2, 3 and 4 at scale 10 put the
            // third one 90 below the corner.
            Point pointOfTXT;//回路番号副文字作図基点の算出
            if (subStringNumber == 1)
            {
                Point offsetSubStringY = GetDisplayExtendedDecorationRectangle(drawingSurface,createSettings).YVector * (SubStringOffsetY * scale);
                double offsetSubStringX = SubStringOffsetX * scale;
                Point differenceOffsetSubStringX = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).Vector * offsetSubStringX;
                pointOfTXT = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).get_Edge(3) + differenceOffsetSubStringX - offsetSubStringY;
            }
            else if (subStringNumber == 2)
            {
                Point offsetSubString2Y = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).YVector * (SubString2OffsetY * scale);
                Point offsetSubStringY = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).YVector * (SubStringOffsetY * scale);
                double offsetSubStringX = SubStringOffsetX * scale;
                Point differenceOffsetSubStringX = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).Vector * offsetSubStringX;
                pointOfTXT = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).get_Edge(3) + differenceOffsetSubStringX - offsetSubStringY - offsetSubString2Y;
            }
            else if (subStringNumber == 3)
            {
                Point offsetSubString3Y = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).YVector * (SubString3OffsetY * scale);
                Point offsetSubString2Y = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).YVector * (SubString2OffsetY * scale);
                Point offsetSubStringY = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).YVector * (SubStringOffsetY * scale);
                double offsetSubStringX = SubStringOffsetX * scale;
                Point differenceOffsetSubStringX = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).Vector * offsetSubStringX;
                pointOfTXT = GetDisplayExtendedDecorationRectangle(drawingSurface, createSettings).get_Edge(3) + differenceOffsetSubStringX - offsetSubStringY - offsetSubString2Y - offsetSubString3Y;
            }
            else
            {
                pointOfTXT = default(Point);
            }

            Text work = sourceText.Clone() as Text;
            Setting workSetting = work.Setting;
            workSetting.LineSpace = 0;
            workSetting.LeftRightMargin = 0;
            workSetting.TopBottomMargin = 0;
            workSetting.Magnification = this.FontRatio;
            // Unlike the main circuit number, the sub-string is not shrunk to fit a shape; it uses
            // FontRatio and its own size.
            workSetting.Space = 0;
            //作図センターの4時方向にテキストを作成する
            workSetting.Position = Alignment.LeftTop;

            //文字修正
            workSetting.Size = subStringSize;
            workSetting.String = subStringText;


            work.Setting = workSetting;

			//点
			work.Point = pointOfTXT;
            // The per-viewport offset is applied on top of the computed base point.
            work.Offset = offset;

            GC.KeepAlive(this);

            return work;
        }
        #endregion

        #region "'13/11/12 円の作業"

        /// <summary>
        /// 配管用途・口径表示テキスト部分を作る
        /// </summary>
        protected void RemakeRefrigerantSizeText(Point vector, double xMargin, Point yVector, double yMargin, IDrawingSurface drawingSurface, Text text, ref double dx, ref double dy)
        {

            // Places the text inside a box sized by a circle around it. The half diagonal of the
            // text is the radius, plus the given margins. Example: width 8, height 6 and margin 1
            // give half diagonal 5 and a distance of 6, so dx = dy = 12. The point moves 6-4 = 2
            // along the vector, and 6-3 = 3 down for top alignment or up for bottom alignment;
            // other alignments get no vertical shift.
            Point[] texts = text.GetEdge(drawingSurface);

            double textWidth = texts[0].Distance(texts[1]);
            double textHeight = texts[0].Distance(texts[3]);

            double dt1 = System.Math.Sqrt(textWidth * textWidth + textHeight * textHeight) * 0.5;

            double basedstX = dt1 + xMargin;
            double basedstY = dt1 + yMargin;

            Point yOffsetValue;

            // The text's own decoration is removed.
            text.Decoration = Text.DecorationType.None;
            if (IsTopSideBaseAlignment(text.Setting.Position))
            {
                yOffsetValue = yVector * (basedstY - (textHeight / 2.0));
                text.Point -= yOffsetValue;
            }
            else if (IsBottomSideBaseAlignment(text.Setting.Position))
            {
                yOffsetValue = yVector * (basedstY - (textHeight / 2.0));
                text.Point += yOffsetValue;
            }

            Point xOffsetValue = vector * (basedstX - (textWidth / 2.0));
            text.Point += xOffsetValue;

            dx = basedstX * 2;
            dy = basedstY * 2;

            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// 但書背景のPaintAreaプリミティブを作る関数
        /// </summary>
        protected PaintArea GetBkgndRefrigerantSizeTextPrimitive(Rectangle rect)
        {
            // Makes a filled polygon from the rectangle's edge points, in their order. The points
            // list and the spline flag list grow in step, one false flag per point, so every side
            // is straight. The area is painted with PenWidthFill and PenColor 0.
            PaintArea work = new PaintArea();
            foreach (Point point in rect.Edges)
            {
                work.Points.Add(point);
                work.IsSplines.Add(false);
            }
            ((Primitive)work).Paint = PaintFlags.PenWidthFill;
            work.PenColor = 0;
            GC.KeepAlive(this);
            return work;
        }

        #endregion
    }
}
