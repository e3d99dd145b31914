/*
 * Holds the settings for printing a viewport's name label: whether to print, what text, position,
 * colour, font and decoration. The constructor fills every field from the public Default
 * constants. DrawingColor resolves the colour index against the application's display colours.
 * Copy and Clone duplicate the settings field by field. GetTextSetting builds a text Setting from
 * a name and a scale.
 */
namespace ValleLia.Drawing
{
    using System;

    using ValleLia.Drawing.Text;

    /// <summary>
    /// 模型データのビューポート名称
    /// </summary>    
    [Serializable]
    public class PrintViewportNameData
    {
        // 印刷
        public bool Enable;
        /// <summary>
        /// Only ViewportNameAndScale adds the scale to the text in GetTextSetting. Every other
        /// type prints the name alone.
        /// </summary>
        public ViewportNamePrintType PrintType;

        // 文字列
        public Alignment Position;
        /// <summary>
        /// Index into the application's display colour table. An index the table rejects falls back
        /// to white or black in DrawingColor.
        /// </summary>
        public short Color;
        public string FontName;
        public double Size;
        /// <summary>
        /// Percentage. GetTextSetting multiplies it by 0.01, so the default 80 gives a
        /// magnification of 0.8.
        /// </summary>
        public double FontRatio;
        public bool Bold;
        public bool Italic;
        public DecorationType Decoration;
        public double Margin;

        public const bool DefaultEnable = false;
        public const ViewportNamePrintType DefaultPrintType = ViewportNamePrintType.ViewportNameAndScale;
        public const Alignment DefaultPosition = Alignment.LeftTop;
        public const Int16 DefaultColor = 7;
        public const string DefaultFontName = "HGPｺﾞｼｯｸM";
        public const double DefaultSize = 4;
        public const double DefaultFontRatio = 80;
        public const bool DefaultBold = false;
        public const bool DefaultItalic = false;
        public const DecorationType DefaultDecoration = DecorationType.Underline;
        public const double DefaultMargin = 2;

        public PrintViewportNameData()
        {
            this.Enable = DefaultEnable;
            this.PrintType = DefaultPrintType;
            this.Position = DefaultPosition;
            this.Color = DefaultColor;
            this.FontName = DefaultFontName;
            this.Size = DefaultSize;
            this.FontRatio = DefaultFontRatio;
            this.Bold = DefaultBold;
            this.Italic = DefaultItalic;
            this.Decoration = DefaultDecoration;
            this.Margin = DefaultMargin;
        }

        /// <summary>
        /// A valid index returns the table colour. Otherwise the fallback contrasts with the
        /// background: white on a black background, black otherwise.
        /// </summary>
        public System.Drawing.Color DrawingColor
        {
            get
            {
                if (ValleLia.Application.ColorSettings.DisplayColors.IsEnableIndex(this.Color))
                {
                    System.Drawing.Color result = ValleLia.Application.ColorSettings.DisplayColors[this.Color].Color;

                    GC.KeepAlive(this);
                    return result;
                }
                else if (ValleLia.Application.ColorSettings.BlackBack)
                {
                    System.Drawing.Color result = System.Drawing.Color.White;

                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    System.Drawing.Color result = System.Drawing.Color.Black;

                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        /// <summary>
        /// Copies all eleven settings fields. FontName is a string, so sharing the reference is
        /// harmless.
        /// </summary>
        public void Copy(PrintViewportNameData source)
        {
            this.Enable = source.Enable;
            this.PrintType = source.PrintType;
            this.Position = source.Position;
            this.Color = source.Color;
            this.FontName = source.FontName;
            this.Size = source.Size;
            this.FontRatio = source.FontRatio;
            this.Bold = source.Bold;
            this.Italic = source.Italic;
            this.Decoration = source.Decoration;
            this.Margin = source.Margin;
        }

        /// <summary>
        /// Starts from a default instance and overwrites every field through Copy.
        /// </summary>
        public PrintViewportNameData Clone()
        {
            PrintViewportNameData result = new PrintViewportNameData();
            result.Copy(this);

            return result;
        }

        /// <summary>
        /// Builds the text from the name, plus the scale when PrintType asks for it. Example: scale
        /// 0.01 prints "name 1/100" and scale 0.03 prints a non-integer denominator. Enable,
        /// Colour, Decoration and Margin are not transferred to the Setting, and Fitting is always
        /// Center.
        /// </summary>
        public Setting GetTextSetting(string name, double scale)
        {
            string drawingString;
            if (this.PrintType == ViewportNamePrintType.ViewportNameAndScale)
            {
                // 右寄せで縮尺
                drawingString = $"{name} 1/{1 / scale}";
            }
            else
            {
                drawingString = name;
            }

            Setting textSetting = new Setting();
            textSetting.String = drawingString;
            textSetting.FamilyName = this.FontName;
            textSetting.Size = this.Size;
            textSetting.Magnification = this.FontRatio * 0.01;
            textSetting.Bold = this.Bold;
            textSetting.Italic = this.Italic;
            textSetting.Fitting = Alignment.Center;
            textSetting.Position = this.Position;

            return textSetting;
        }
    }
}
