/*
 * Holds the state that one drawing pass shares across calls: the Graphics target, the
 * window-to-paper scale and offset, the color, width and pattern tables, and a cached Pen,
 * SolidBrush and Font. SetPen and SetBrush turn table numbers into concrete values through
 * GetColorNo, GetWidthNo and GetPatternNo and then GetColor, GetWidth and GetPattern, and they
 * touch the GDI+ objects only when the resolved value changes. BeginFixColor and EndFixColor keep
 * a nesting counter that overrides colors while it is positive, and they must be called in pairs.
 * Margin clipping is bracketed by BeginMarginClipBounds and EndMarginClipBounds, with
 * SetMarginClip switching between two regions. BeginGdi and EndGdi hand that clip state to a
 * GdiGraphics helper and read it back.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
    public class DrawingResource
    {
        /// <summary>
        /// Display, Normal and None all share the value 0, while Print and PrintPreview together
        /// make Output true.
        /// </summary>
        public enum ModeFlags
        {
            Display,
            Rubber,
            Print,
            PrintPreview,
            Blink,
            Normal = Display,
            None = Display,
            OnlyScreen = 5,
            PaperDefineText = 6,
        }

        /// <summary>
        /// Normal is an alias of Entity and NormalByForce of ForceFixColor; ForceFixColor is the
        /// only flag that lets a nested BeginFixColor replace the current fixed color, unless that
        /// color was set with Monochrome.
        /// </summary>
        public enum FixColorFlags
        {
            None,
            NotSearchByLayer,
            Temporary,
            Selected,
            Search,
            Disable,
            Editing,
            Rubber,
            Monochrome,
            External,
            Entity,
            ForceFixColor,
            Normal = Entity,
            NormalByForce = ForceFixColor,
            Other = 12,
            PenColor = 13,
            WithoutAlpha = 14,
        }

        public enum HideEntityInCommandFlags
        {
            Non,
            Room,
            Wall,
            ArcWall,
            Floor,
            ArcPoint = 5,
            EndPoint = 6,
            ModifyOpeningEdit = 7,
            Delete = 8,
            CableRack = 9,
            Conduit = 10,
            Dimension = 11,
            Duct = 12,
            Electric = 13,
            Equipment = 14,
            Fixture = 15,
            General = 16,
            Pipe = 17,
        }

        /// <summary>
        /// One level of the fixed-color stack: the flag that decides how color 999 is treated, and
        /// the color applied to pen and brush.
        /// </summary>
        public struct FixColorInfo
        {
            public FixColorFlags Flag;
            public Color Color;
        }

        /// <summary>
        /// Print selects the pattern scaling in SetPen, and Print or PrintPreview (through Output)
        /// selects print widths in GetWidth.
        /// </summary>
        public ModeFlags Mode;
        public Colors Colors;
        /// <summary>
        /// When set, GetColor takes valid table colors from it instead of from Colors.
        /// </summary>
        public PrintPenColor PrintPenColor;
        public Widths Widths;
        /// <summary>
        /// Consulted by GetWidth only in Output mode and only while a Viewport is set.
        /// </summary>
        public PrintPenWidth PrintPenWidth;
        public PatternsEx Patterns;
        /// <summary>
        /// Returned for color number 999, and compared against custom colors that would otherwise
        /// vanish against it.
        /// </summary>
        public Color BackgroundColor;
        public bool Fill;
        public bool Paint;
        public bool Shading;
        public bool DrawFlowDirection;
        public bool Capture;
        public float CaptureScale;

        public Graphics Graphics;
        public RectangleF Bounds;
        /// <summary>
        /// Window X is Scale times paper X plus Offset.X, and window Y is Offset.Y minus Scale
        /// times paper Y; see PointToWindowF.
        /// </summary>
        public PointF Offset;
        public float Scale;
        public Layout Layout;
        public Viewport Viewport;
        /// <summary>
        /// Fallbacks used by the Get*No methods when a requested number is invalid; if the default
        /// is also invalid, number 1 is used.
        /// </summary>
        public short DefaultColorNo;
        public short DefaultWidthNo;
        public short DefaultPatternNo;
        /// <summary>
        /// When valid, these replace every valid requested number in the Get*No methods, except for
        /// the negative-width rule in GetWidthNo.
        /// </summary>
        public short OverrideColorNo;
        public short OverrideWidthNo;
        public short OverridePatternNo;
        public bool NotUseExternalColor;
        public bool EnabledExternalColor;
        public Color ExternalColor;
        public bool External;
        public PointF ExternalOffset;
        public RectangleF ClipBounds;
        public RectangleF NormalClipBounds;
        public RectangleF MarginClipBounds;
        public double FillAlpha;
        public uint MaxPenWidth;
        public uint PenWidthPitch;
        public float PenWidthScale;
        /// <summary>
        /// When set without FixRubberPenWidth, GetWidth returns 0 for every width number.
        /// </summary>
        public bool FixPenWidth;
        public bool NotUseOneValvavanGdiPen;
        public float DrawMinimumSize;
        public float TextMinimumSize;
        public bool DrawHideItemsInRubber;
        public bool NotUseNonSearchLayerColor;
        public bool FixValvavanPattern;
        public bool FixSolidPattern;
        /// <summary>While set, lines are drawn dotted whatever their own pattern (as hidden lines are).</summary>
        public bool FixDotPattern;
        /// <summary>
        /// Forces GetWidthNo to number 15 and stops FixPenWidth from zeroing the width.
        /// </summary>
        public bool FixRubberPenWidth;
        public float PenScale;
        public bool NotFillBackgroundOfSymbolDraw;
        public int FixRubberPenWidthOfScreen;
        public float RubberTextScale;
        public bool EditingModule;
        public bool IsPrintFitArchiBaseLine;
        public bool IsPrintFloating;
        public RectangleF PrintBounds;
        public SizeF PrintMargin;
        /// <summary>
        /// Optional; when it is null, Cancel is false and Flush does nothing.
        /// </summary>
        public InterruptPaint InterruptPaint;
        public HideEntityInCommandFlags HideEntityInCommand;

        /// <summary>
        /// Cache of what the pen and brush currently hold, compared in SetPen and SetBrush to skip
        /// redundant GDI+ updates; resetting an entry to 0 makes the next call reassign any other
        /// color number.
        /// </summary>
        private short penColorNo;
        private float penWidth;
        private short penPatternNo;
        private short brushColorNo;
        /// <summary>
        /// Nesting depth of BeginFixColor calls; fixed-color mode is on while it is non-zero.
        /// </summary>
        private int fixColorCounter;
        /// <summary>
        /// Active fixed flag and color; it keeps its last value after the counter returns to 0.
        /// </summary>
        private FixColorInfo fixColorInfo;

        /// <summary>
        /// Outer fixColorInfo values saved by ForceFixColor calls, keyed by the depth at which they
        /// were replaced.
        /// </summary>
        private Dictionary<int, FixColorInfo> stockFixColorInfo;

        /// <summary>
        /// Arguments of the last SetFont call, used as its cache key.
        /// </summary>
        private string familyName;
        private float emSize;
        private FontStyle fontStyle;
        private Pen pen;
        private SolidBrush brush;
        private Font font;
        private ImageAttributes fixColorImageAttributes;
        private GdiGraphics gdiGraphics;
        /// <summary>
        /// enableMarginClip is true between BeginMarginClipBounds and EndMarginClipBounds, and
        /// marginClip tells which of the two regions is on the Graphics now.
        /// </summary>
        private bool enableMarginClip;
        private bool marginClip;
        private Region normalClipRegion;
        private Region marginClipRegion;
        /// <summary>
        /// Copies taken by BackupMarginClipBounds.
        /// </summary>
        private bool backupMarginClip;
        private Region backupNormalClipRegion;
        private Region backupMarginClipRegion;
        private RectangleF backupNormalClipBounds;
        private RectangleF backupMarginClipBounds;

        /// <summary>
        /// Creates the pen and brush in black; Graphics and the color, width and pattern tables
        /// must be assigned before the setters are used.
        /// </summary>
        public DrawingResource()
        {
            FillAlpha = 20.0;
            DrawHideItemsInRubber = true;
            RubberTextScale = 1f;

            pen = new Pen(Color.Black);
            // Limits how far a sharp mitered corner can extend, relative to the pen width.
            pen.MiterLimit = 1.5f;
            brush = new SolidBrush(Color.Black);
            fixColorImageAttributes = new ImageAttributes();
            stockFixColorInfo = new Dictionary<int, FixColorInfo>();
        }

        public GdiGraphics GdiGraphics
        {
            get
            {
                return gdiGraphics;
            }
        }

        public Pen Pen
        {
            get
            {
                return pen;
            }
        }

        public SolidBrush Brush
        {
            get
            {
                return brush;
            }
        }

        public Font Font
        {
            get
            {
                return font;
            }
        }

        public ImageAttributes FixColorImageAttributes
        {
            get
            {
                return fixColorImageAttributes;
            }
        }

        /// <summary>
        /// True while at least one BeginFixColor call has no matching EndFixColor.
        /// </summary>
        public bool FixColorMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return fixColorCounter != 0;
            }
        }

        public FixColorFlags FixColorFlag
        {
            get
            {
                return fixColorInfo.Flag;
            }
        }

        /// <summary>
        /// For these five flags, color number 999 still resolves to BackgroundColor in SetPen and
        /// SetBrush; for any other flag the fixed color covers everything.
        /// </summary>
        public bool FixColorFlagIsKeepPaperColor
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                switch (fixColorInfo.Flag)
                {
                    case FixColorFlags.NotSearchByLayer:
                    case FixColorFlags.Temporary:
                    case FixColorFlags.Disable:
                    case FixColorFlags.Monochrome:
                    case FixColorFlags.External:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public Color FixColor
        {
            get
            {
                return fixColorInfo.Color;
            }
        }

        public bool Print
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Mode == ModeFlags.Print;
            }
        }

        public bool Output
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return Mode == ModeFlags.Print ||
                       Mode == ModeFlags.PrintPreview;
            }
        }

        public bool Cancel
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return InterruptPaint?.Cancel ?? false;
            }
        }

        public bool EnableMarginClip
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return enableMarginClip;
            }
        }

        public Region NormalClipRegion
        {
            get
            {
                return normalClipRegion;
            }
        }

        public Region MarginClipRegion
        {
            get
            {
                return marginClipRegion;
            }
        }

        public bool MarginClip
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return marginClip;
            }
        }

        /// <summary>
        /// After this, pen, brush and font are null, so SetPen, SetBrush and BeginFixColor would
        /// dereference null until a new instance is made.
        /// </summary>
        public void FreeResource()
        {
            pen?.Dispose();
            brush?.Dispose();
            font?.Dispose();
            pen = null;
            brush = null;
            font = null;
        }

        /// <summary>
        /// Resolves a color number in this order: the Colors table (through PrintPenColor when one
        /// is set), 999 as BackgroundColor, the application's system colors, then its custom
        /// colors; anything else yields entry 1 of Colors. GC.KeepAlive keeps this instance
        /// reachable up to each return.
        /// </summary>
        public Color GetColor(short colorNo)
        {
            if (Colors.IsEnableIndex(colorNo))
            {
                var printPenColor = PrintPenColor;
                if (printPenColor != null)
                {
                    var color = printPenColor.GetPenColor(colorNo, Colors);

                    GC.KeepAlive(this);
                    return color;
                }
                else
                {
                    var color = Colors[colorNo].Color;

                    GC.KeepAlive(this);
                    return color;
                }
            }
            else if (colorNo == 999)
            {
                GC.KeepAlive(this);
                return BackgroundColor;
            }
            else if (Application.SystemColors.IsEnableIndex(colorNo))
            {
                var color = Application.SystemColors[colorNo];

                GC.KeepAlive(this);
                return color;
            }
            else if (Application.CustomColors.IsEnableIndex(colorNo))
            {
                Color color = Application.CustomColors[colorNo];
                // A custom color identical to the background would be invisible, so its RGB bits
                // are inverted by XOR while alpha is kept: a white custom color on a white
                // background comes back black.
                if (color.ToArgb() == BackgroundColor.ToArgb())
                {
                    var abgr = Application.CustomColors[colorNo];
                    color = Color.FromArgb(abgr.ToArgb() ^ 0xffffff);

                    GC.KeepAlive(this);
                    return color;
                }
                else
                {
                    var bgra = Application.CustomColors[colorNo];

                    GC.KeepAlive(this);
                    return bgra;
                }
            }
            else
            {
                var color = Colors[1].Color;

                GC.KeepAlive(this);
                return color;
            }
        }

        /// <summary>
        /// Output mode lets PrintPenWidth supply the width, passing 1/Viewport.Scale. A negative
        /// answer, or a missing Viewport or PrintPenWidth, falls back to the Widths table, and an
        /// invalid number in either mode yields Widths[1].
        /// </summary>
        public float GetWidth(short widthNo)
        {
            if (FixPenWidth && !FixRubberPenWidth)
            {
                return 0;
            }
            else if (Output)
            {
                if (Widths.IsEnableIndex(widthNo))
                {
                    var viewport = Viewport;
                    if (viewport != null)
                    {
                        var printPenWidth = PrintPenWidth;
                        if (printPenWidth != null)
                        {
                            var width = printPenWidth.GetPenWidth(widthNo, (float)(1.0 / viewport.Scale));
                            if (width >= 0)
                            {
                                GC.KeepAlive(this);
                                return width;
                            }
                        }
                    }

                    var lineWidth = Widths[widthNo].Width;

                    GC.KeepAlive(this);
                    return lineWidth;
                }
            }
            else
            {
                if (Widths.IsEnableIndex(widthNo))
                {
                    var lineWidth = Widths[widthNo].Width;

                    GC.KeepAlive(this);
                    return lineWidth;
                }
            }

            {
                // Reached only when widthNo is not a valid Widths index.
                var lineWidth = Widths[1].Width;

                GC.KeepAlive(this);
                return lineWidth;
            }
        }

        /// <summary>
        /// SetPen passes a number already resolved by GetPatternNo, and it clones the returned
        /// array before scaling it.
        /// </summary>
        public float[] GetPattern(short patternNo)
        {
            var floatArray1 = Patterns[(int)patternNo].Pattern;

            GC.KeepAlive(this);

            return floatArray1;
        }

        /// <summary>
        /// A valid Colors index is replaced by OverrideColorNo when that is valid, while 999 and
        /// system and custom numbers pass through unchanged; anything else becomes DefaultColorNo
        /// or, failing that, 1.
        /// </summary>
        public short GetColorNo(short colorNo)
        {
            if (Colors.IsEnableIndex(colorNo))
            {
                if (Colors.IsEnableIndex(OverrideColorNo))
                {
                    colorNo = OverrideColorNo;
                }
            }
            else
            {
                if (colorNo != 999 && !Application.SystemColors.IsEnableIndex(colorNo) && !Application.CustomColors.IsEnableIndex(colorNo))
                {
                    if (Colors.IsEnableIndex(DefaultColorNo))
                    {
                        colorNo = DefaultColorNo;
                    }
                    else
                    {
                        colorNo = 1;
                    }
                }
            }

            return colorNo;
        }

        /// <summary>
        /// A negative widthNo is used as its absolute value and is replaced by a valid override
        /// only when it is larger: with override 3, -5 becomes 3 but -2 stays 2, while a positive 2
        /// becomes 3. Invalid numbers fall back to DefaultWidthNo, then to 1.
        /// </summary>
        public short GetWidthNo(short widthNo)
        {
            if (FixRubberPenWidth)
            {
                widthNo = 15;
            }
            else
            {
                var wasNegative = false;
                if (widthNo < 0)
                {
                    widthNo = (short)-widthNo;
                    wasNegative = true;
                }

                if (Widths.IsEnableIndex(widthNo))
                {
                    if (Widths.IsEnableIndex(OverrideWidthNo))
                    {
                        if (!wasNegative || widthNo > OverrideWidthNo)
                        {
                            widthNo = OverrideWidthNo;
                        }
                    }
                }
                else
                {
                    if (Widths.IsEnableIndex(DefaultWidthNo))
                    {
                        widthNo = DefaultWidthNo;
                    }
                    else
                    {
                        widthNo = 1;
                    }
                }
            }

            return widthNo;
        }

        /// <summary>
        /// Follows the same override and default rules as GetColorNo, checked with
        /// Patterns.Contains and with no pass-through numbers.
        /// </summary>
        public short GetPatternNo(short patternNo)
        {
            if (Patterns.Contains(patternNo))
            {
                if (Patterns.Contains(OverridePatternNo))
                {
                    patternNo = OverridePatternNo;
                }
            }
            else
            {
                if (Patterns.Contains(DefaultPatternNo))
                {
                    patternNo = DefaultPatternNo;
                }
                else
                {
                    patternNo = 1;
                }
            }

            return patternNo;
        }

        /// <summary>
        /// GDI+ measures dash lengths in multiples of the pen width, so pattern values are divided
        /// by the width to keep them in drawing units; a copy is scaled, which leaves the caller's
        /// array unchanged.
        /// </summary>
        public void SetPen(float width, float[] pattern)
        {
            if (pattern != null)
            {
                // A single-value pattern means a solid line, as does a null pattern.
                if (pattern.Length <= 1)
                {
                    pen.DashStyle = DashStyle.Solid;
                }
                else
                {
                    pattern = (float[])pattern.Clone();
                    if (Mode == ModeFlags.Print)
                    {
                        if (width != 0)
                        {
                            int index = 0;
                            if (0 < pattern.Length)
                            {
                                do
                                {
                                    pattern[index] = (float)(pattern[index] / width);
                                    ++index;
                                } while (index < pattern.Length);
                            }
                        }
                        else
                        {
                            // A zero-width print pen gets no per-width division; instead the
                            // pattern is multiplied by Scale times DpiX/100, so Scale 2 at 600 dpi
                            // gives a factor of 12.
                            var gdiPrintScale = (float)(Scale * (((double)Graphics.DpiX / 100)));
                            int index = 0;
                            if (0 < pattern.Length)
                            {
                                do
                                {
                                    pattern[index] = (float)(pattern[index] * gdiPrintScale);
                                    ++index;
                                } while (index < pattern.Length);
                            }
                        }
                    }
                    else if (((double)Scale * width) > 1.5)
                    {
                        int index = 0;
                        if (0 < pattern.Length)
                        {
                            do
                            {
                                pattern[index] = (float)(pattern[index] / width);
                                ++index;
                            } while (index < pattern.Length);
                        }
                    }
                    else
                    {
                        width = 0;
                    }

                    // Assigning DashPattern also switches the pen's DashStyle to Custom.
                    pen.DashPattern = pattern;
                }
            }
            else
            {
                pen.DashStyle = DashStyle.Solid;
            }

            pen.Width = width;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Outside fixed-color mode the color is resolved and cached in penColorNo. Inside it the
        /// fixed color stays, except that under the keep-paper flags 999 switches the pen to
        /// BackgroundColor and any other number switches it back.
        /// </summary>
        public void SetPen(short colorNo, short widthNo, short patternNo)
        {
            if (fixColorCounter == 0)
            {
                colorNo = GetColorNo(colorNo);
                if (penColorNo != colorNo)
                {
                    var color = GetColor(colorNo);
                    pen.Color = color;
                    penColorNo = colorNo;
                }
            }
            else
            {
                if (FixColorFlagIsKeepPaperColor)
                {
                    if (colorNo == 999)
                    {
                        if (penColorNo != 999)
                        {
                            var color = GetColor(999);
                            pen.Color = color;
                            penColorNo = 999;
                        }
                    }
                    else
                    {
                        if (penColorNo == 999)
                        {
                            var color = fixColorInfo.Color;
                            pen.Color = color;
                            // 0 marks the pen as holding the fixed color rather than 999, so the
                            // next 999 request swaps it again.
                            penColorNo = 0;
                        }
                    }
                }
            }

            // The width is compared after resolution, so two numbers that map to the same width
            // count as no change.
            var change = false;
            var width = GetWidth(GetWidthNo(widthNo));
            if (penWidth != width)
            {
                change = true;
                penWidth = width;
            }

            patternNo = GetPatternNo(patternNo);
            if (penPatternNo != patternNo)
            {
                penPatternNo = patternNo;
            }
            else if (!change)
            {
                // Neither the width nor the pattern changed, so the pen keeps its current width
                // and dashes.
                return;
            }

            SetPen(width, GetPattern(patternNo));
        }

        /// <summary>
        /// Uses the same color logic as SetPen, for the brush; in fixed-color mode brushColorNo is
        /// not updated, and EndFixColor clears it when the last level ends.
        /// </summary>
        public void SetBrush(short colorNo)
        {
            if (fixColorCounter == 0)
            {
                colorNo = GetColorNo(colorNo);
                if (brushColorNo != colorNo)
                {
                    var color = GetColor(colorNo);
                    brush.Color = color;
                    brushColorNo = colorNo;
                }
            }
            else
            {
                if (FixColorFlagIsKeepPaperColor)
                {
                    if (colorNo == 999)
                    {
                        var color = GetColor(999);
                        brush.Color = color;
                    }
                    else
                    {
                        var color = fixColorInfo.Color;
                        brush.Color = color;
                    }
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recreates the font only when the family, size or style differs from the last call; the
        /// size is in world units, so it follows the Graphics transform.
        /// </summary>
        public void SetFont(string familyName, float emSize, FontStyle fontStyle)
        {
            if (font != null)
            {
                if (this.familyName == familyName && this.emSize == emSize && this.fontStyle == fontStyle)
                {
                    return;
                }
                else
                {
                    font?.Dispose();
                }
            }

            try
            {
                font = new Font(familyName, emSize, fontStyle, GraphicsUnit.World);
            }
            catch (Exception)
            {
                // If creating the requested family throws, a fixed fallback family is used; the
                // requested name is still cached, so repeating the same call keeps the fallback
                // without retrying.
                font = new Font("Microsoft Sans Serif", emSize, fontStyle, GraphicsUnit.World);
            }

            this.familyName = familyName;
            this.emSize = emSize;
            this.fontStyle = fontStyle;
        }

        /// <summary>
        /// At depth 0, or with ForceFixColor, the color is applied to pen and brush, and a Force
        /// call first saves the current level under the current depth. A nested non-force call, or
        /// any call under Monochrome, only raises the depth. For example, Begin(red, Selected) then
        /// Begin(blue, ForceFixColor) saves red under key 1 and reaches depth 2, and the next
        /// EndFixColor restores red.
        /// </summary>
        public void BeginFixColor(Color color, FixColorFlags flag)
        {
            var counter = fixColorCounter;
            if (counter > 0 && fixColorInfo.Flag == FixColorFlags.Monochrome)
            {
            }
            else if (counter == 0 || flag == FixColorFlags.ForceFixColor)
            {
                if (counter >= 1)
                {
                    stockFixColorInfo[counter] = fixColorInfo;
                }

                fixColorInfo.Flag = flag;
                fixColorInfo.Color = color;
                pen.Color = color;
                // Invalidates the pen color cache so that a later normal SetPen reassigns the
                // color.
                penColorNo = 0;
                brush.Color = color;
            }
            ++fixColorCounter;
        }

        /// <summary>
        /// Extra calls at depth 0 do nothing. Returning to 0 clears both color caches so the next
        /// SetPen and SetBrush restore table colors, and a saved level is restored only at a depth
        /// where a ForceFixColor call stored one.
        /// </summary>
        public void EndFixColor()
        {
            var counter = fixColorCounter;
            if (counter != 0)
            {
                --counter;
                fixColorCounter = counter;
                if (counter == 0)
                {
                    penColorNo = 0;
                    brushColorNo = 0;
                }
                else
                {
                    if (stockFixColorInfo.ContainsKey(counter))
                    {
                        fixColorInfo = stockFixColorInfo[fixColorCounter];

                        pen.Color = fixColorInfo.Color;
                        brush.Color = fixColorInfo.Color;
                        stockFixColorInfo.Remove(fixColorCounter);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Zeroes each RGB scale, keeps alpha and puts the pen color in the translation row, so an
        /// image drawn with these attributes takes the pen color with its own alpha; a red pen
        /// gives translation (1, 0, 0). Outside fixed-color mode nothing is changed.
        /// </summary>
        public void SetupFixColorImageAttributes()
        {
            if (fixColorCounter != 0)
            {
                var color = pen.Color;
                var colorMatrix = new System.Drawing.Imaging.ColorMatrix();
                colorMatrix.Matrix00 = 0;
                colorMatrix.Matrix11 = 0;
                colorMatrix.Matrix22 = 0;
                colorMatrix.Matrix33 = 1;
                colorMatrix.Matrix40 = (float)(color.R / 255.0);
                colorMatrix.Matrix41 = (float)(color.G / 255.0);
                colorMatrix.Matrix42 = (float)(color.B / 255.0);
                colorMatrix.Matrix44 = 1;
                fixColorImageAttributes.SetColorMatrix(colorMatrix);
            }

            GC.KeepAlive(this);
        }

        public void UpdateClipBounds()
        {
            // Margin clipping is switched off first so that ClipBounds records the normal clip.
            SetMarginClip(false);
            ClipBounds = Graphics.ClipBounds;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Graphics.Clip returns a new Region each time, so the normal and margin regions are
        /// separate objects and intersecting one leaves the other whole. Margin clipping starts
        /// off, and the Graphics clip is not changed here.
        /// </summary>
        public void BeginMarginClipBounds(RectangleF bounds)
        {
            enableMarginClip = true;
            marginClip = false;
            normalClipRegion = Graphics.Clip;
            marginClipRegion = Graphics.Clip;
            marginClipRegion.Intersect(bounds);
            NormalClipBounds = normalClipRegion.GetBounds(Graphics);
            MarginClipBounds = marginClipRegion.GetBounds(Graphics);

            GC.KeepAlive(this);
        }

        public void EndMarginClipBounds()
        {
            enableMarginClip = false;
            // The normal region is put back only if the margin region is the one applied.
            if (marginClip)
            {
                Graphics.SetClip(normalClipRegion, CombineMode.Replace);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Offset works in place because the bounds are fields, not properties; the Graphics clip
        /// itself is not updated here.
        /// </summary>
        public void MoveMarginClipBounds(float x, float y)
        {
            if (enableMarginClip)
            {
                normalClipRegion.Translate(x, y);
                marginClipRegion.Translate(x, y);
                NormalClipBounds.Offset(x, y);
                MarginClipBounds.Offset(x, y);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stores clones, so later translations of the live regions leave the backup as it was
        /// taken.
        /// </summary>
        public void BackupMarginClipBounds()
        {
            if (enableMarginClip)
            {
                backupMarginClip = marginClip;
                backupNormalClipRegion = normalClipRegion.Clone();
                backupMarginClipRegion = marginClipRegion.Clone();
                backupNormalClipBounds = NormalClipBounds;
                backupMarginClipBounds = MarginClipBounds;
            }
        }

        /// <summary>
        /// Assigns the backup Region objects themselves without copying them, and does not reapply
        /// the clip to Graphics.
        /// </summary>
        public void RestoreMarginClipBounds()
        {
            if (enableMarginClip)
            {
                marginClip = backupMarginClip;
                normalClipRegion = backupNormalClipRegion;
                marginClipRegion = backupMarginClipRegion;
                NormalClipBounds = backupNormalClipBounds;
                MarginClipBounds = backupMarginClipBounds;
            }
        }

        /// <summary>
        /// While BeginGdi is active the request goes to the GdiGraphics helper; otherwise the
        /// Graphics clip is replaced only when the state changes.
        /// </summary>
        public void SetMarginClip([MarshalAs(UnmanagedType.U1)] bool margin)
        {
            if (enableMarginClip)
            {
                if (gdiGraphics != null)
                {
                    gdiGraphics.SetMarginClip(margin);
                }
                else
                {
                    if (marginClip != margin)
                    {
                        marginClip = margin;

                        if (margin)
                        {
                            Graphics.SetClip(marginClipRegion, CombineMode.Replace);
                        }
                        else
                        {
                            Graphics.SetClip(normalClipRegion, CombineMode.Replace);
                        }
                    }
                }

                GC.KeepAlive(this);
            }
        }

        public PointF PointToPaper(Point point)
        {
            var point1 = (PointF)point;
            var point2 = PointToPaperF(point1);

            GC.KeepAlive(this);

            return point2;
        }

        /// <summary>
        /// Y is flipped: Offset (100, 200), Scale 2 and window point (120, 180) give paper point
        /// (10, 10), and PointToWindowF maps it back.
        /// </summary>
        public PointF PointToPaperF(PointF point)
        {
            var point1 = new PointF((float)((point.X - Offset.X) / Scale), (float)(-((point.Y - Offset.Y) / Scale)));

            GC.KeepAlive(this);

            return point1;
        }

        public Point PointToWindow(PointF point)
        {
            var point1 = Point.Round(PointToWindowF(point));

            GC.KeepAlive(this);
            return point1;
        }

        public PointF PointToWindowF(PointF point)
        {
            var point1 = new PointF((float)(Scale * point.X + Offset.X), (float)(Offset.Y - Scale * point.Y));

            GC.KeepAlive(this);
            return point1;
        }

        public RectangleF RectangleToPaper(Rectangle rectangle)
        {
            var rectangle1 = (RectangleF)rectangle;
            var rectangle2 = RectangleToPaperF(rectangle1);

            GC.KeepAlive(this);
            return rectangle2;
        }

        /// <summary>
        /// The converted location is the window's top-left corner, which is the paper's top edge
        /// because Y is flipped, so subtracting the height moves Y to the bottom edge: window (120,
        /// 180, 40, 20) becomes paper (10, 0, 20, 10) with the numbers above.
        /// </summary>
        public RectangleF RectangleToPaperF(RectangleF rectangle)
        {
            var rectangleF = default(RectangleF);
            var point1 = rectangle.Location;
            var point2 = PointToPaperF(point1);
            rectangleF.Location = point2;
            rectangleF.Width = (float)(rectangle.Width / Scale);
            rectangleF.Height = (float)(rectangle.Height / Scale);
            rectangleF.Y = (float)(rectangleF.Y - rectangleF.Height);

            GC.KeepAlive(this);
            return rectangleF;
        }

        public Rectangle RectangleToWindow(RectangleF rectangle)
        {
            var rectangle1 = Rectangle.Round(RectangleToWindowF(rectangle));

            GC.KeepAlive(this);
            return rectangle1;
        }

        /// <summary>
        /// Reverses RectangleToPaperF: paper (10, 0, 20, 10) maps its location to (120, 200), and Y
        /// minus the scaled height 20 gives window (120, 180, 40, 20).
        /// </summary>
        public RectangleF RectangleToWindowF(RectangleF rectangle)
        {
            var rectangleF = default(RectangleF);
            var point1 = rectangle.Location;
            var point2 = PointToWindowF(point1);
            rectangleF.Location = point2;
            rectangleF.Width = (float)(Scale * rectangle.Width);
            rectangleF.Height = (float)(Scale * rectangle.Height);
            rectangleF.Y = (float)(rectangleF.Y - rectangleF.Height);

            GC.KeepAlive(this);
            return rectangleF;
        }

        /// <summary>
        /// Must be followed by EndGdi, which reads gdiGraphics without a null check.
        /// </summary>
        public void BeginGdi()
        {
            var gdi = new GdiGraphics();
            gdiGraphics = gdi;
            gdi.SetResource(this);
        }

        /// <summary>
        /// Copies the helper's final margin-clip state back into marginClip and the Graphics clip
        /// before dropping the helper.
        /// </summary>
        public void EndGdi()
        {
            gdiGraphics.ReleaseResource();
            if (enableMarginClip)
            {
                if (marginClip != gdiGraphics.MarginClip)
                {
                    var margin = (byte)(gdiGraphics.MarginClip ? 1 : 0);
                    marginClip = margin != 0;
                    if (margin != 0)
                    {
                        Graphics.SetClip(marginClipRegion, CombineMode.Replace);
                    }
                    else
                    {
                        Graphics.SetClip(normalClipRegion, CombineMode.Replace);
                    }
                }
            }
            gdiGraphics = null;
        }

        /// <summary>
        /// When a flush is due and painting is not canceled, GDI resources are stopped around
        /// InterruptPaint.Flush and restarted afterwards.
        /// </summary>
        public void Flush()
        {
            var interrupt = InterruptPaint;
            if (interrupt != null && !interrupt.Cancel && interrupt.IsFlushTimeOver())
            {
                var gdi = gdiGraphics;
                gdi?.StopResource();
                InterruptPaint.Flush();
                gdiGraphics?.RestartResource();
            }

            GC.KeepAlive(this);
        }
    }
}
