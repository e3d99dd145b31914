/*
 * Lays out a string one character at a time in a space where the font is 1000 units high, then
 * moves the result for alignment and margins. The public CreateDrawingData builds the font, a
 * StringFormat that measures a single character, and a Graphics from the main form. It then runs
 * the private measuring overload, then RevisePosition, and finally copies the remaining settings
 * into the result. Measuring fills the per-character points and boxes and the per-line LineWidth
 * records. RevisePosition uses those records to justify each line inside the range, then shifts
 * every point and the range by one common vector.
 */
using ValleLia.Math;
using System;
using System.Drawing;
using PointF = System.Drawing.PointF;

namespace ValleLia.Drawing.Text
{
  [Serializable]
  public struct Setting
  {
    public string FamilyName;
    public bool Bold;
    public bool Italic;
    public bool Vertical;
    public bool Scaling;
    public int ScalingReviseNumber;
    public double Size;
    /// <summary>
    /// Applied to Size along the writing direction: CharacterWidth is Magnification * Size for
    /// horizontal text and CharacterHeight for vertical text.
    /// </summary>
    public double Magnification;
    /// <summary>
    /// Space, LineSpace and both margins use the same units as Size. The layout divides them by
    /// Size, and some of them also by Magnification, to convert them into the 1000-unit font space.
    /// </summary>
    public double Space;
    public double LineSpace;
    public double LeftRightMargin;
    public double TopBottomMargin;
    /// <summary>
    /// For the middle alignment group, a fixed 500 is used instead of half the range. 500 is half
    /// of one 1000-unit line, so the first line is centered rather than the whole block.
    /// </summary>
    public bool BasedOnFirstLine;
    public Alignment Position;
    public Alignment Fitting;
    public string String;

    /// <summary>
    /// Magnification and ScalingReviseNumber are left unchanged, because they are ratios and not
    /// lengths.
    /// </summary>
    public void Scale(double scale)
    {
      this.Size *= scale;
      this.Space *= scale;
      this.LineSpace *= scale;
      this.LeftRightMargin *= scale;
      this.TopBottomMargin *= scale;
    }

    /// <summary>
    /// Measures each character with graphics and places it. A null or empty string returns
    /// DrawingData(0), which has a zero range and no line records.
    /// </summary>
    private DrawingData CreateDrawingData(Graphics graphics, Font font, StringFormat stringFormat)
    {
      if (string.IsNullOrEmpty(this.String))
        return new DrawingData(0);
      int ascent = font.FontFamily.GetCellAscent(font.Style);
      int descent = font.FontFamily.GetCellDescent(font.Style);
      int emHeight = font.FontFamily.GetEmHeight(font.Style);
      float baseOffset = 0.0f;
      // baseOffset is half the gap between ascent + descent and the em height, scaled to 1000.
      // Example: ascent 1854, descent 434 and em 2048 give (2288 - 2048) * 0.5 / 2048 * 1000 ≈
      // 58.6.
      if (emHeight != descent + ascent)
        baseOffset = (float) ((double) (descent - emHeight + ascent) * 0.5 / (double) emHeight * 1000.0);
      DrawingData drawingData = new DrawingData(this.String.Length);
      // An effectively unbounded layout box, so a measured character never wraps or gets cut off.
      RectangleF layoutRectangle = new RectangleF(0.0f, 0.0f, float.MaxValue, float.MaxValue);
      float characterSpace = 0.0f;
      float lineSpace = 0.0f;
      // Extra length added to the end of each non-empty line when the font is italic.
      float italicMargin = font.Height * 0.25f;
      if ((double) this.Size != 0.0)
      {
        // Converts the spacings into font space. Example: with Size 10, a LineSpace of 2 becomes
        // 200. With Space 1 and Magnification 2, characterSpace is 1 / 20 * 1000 = 50.
        lineSpace = (float) (this.LineSpace / this.Size * 1000.0);
        if ((double) this.Magnification != 0.0)
          characterSpace = (float) (this.Space / (this.Magnification * this.Size) * 1000.0);
      }
      LineWidth lineWidth = new LineWidth();
      int index = 0;
      if (0 < this.String.Length)
      {
        do
        {
          // Control characters other than '\n' get no box or point, leaving their default zero
          // values, and are not counted in the line. The index still advances, so Points and
          // Ranges stay aligned with string positions.
          if (char.IsControl(this.String[index]))
          {
            // A newline closes the current line. The range's extent along the text flow becomes
            // the longest line so far, and its extent across lines grows by 1000 + lineSpace. A
            // negative lineSpace can shrink it, so it is clamped at 0.
            if (this.String[index] == '\n')
            {
              if (this.Vertical)
              {
                if (font.Italic && lineWidth.Count >= 1)
                  lineWidth.Width += italicMargin;
                float width = lineWidth.Width;
                if ((double) drawingData.Range.Height < (double) width)
                  drawingData.Range.Height = width;
                drawingData.Range.Width += lineSpace + 1000f;
                if ((double) drawingData.Range.Width < 0.0)
                  drawingData.Range.Width = 0.0f;
              }
              else
              {
                if (font.Italic && lineWidth.Count >= 1)
                  lineWidth.Width += italicMargin;
                float width = lineWidth.Width;
                if ((double) drawingData.Range.Width < (double) width)
                  drawingData.Range.Width = width;
                drawingData.Range.Height += lineSpace + 1000f;
                if ((double) drawingData.Range.Height < 0.0)
                  drawingData.Range.Height = 0.0f;
              }
              drawingData.LineWidths.Add(lineWidth);
              // The next line starts just after the newline character.
              lineWidth.StartIndex = index + 1;
              lineWidth.Count = 0;
              lineWidth.Width = 0.0f;
            }
          }
          else
          {
            string str = this.String.Substring(index, 1);
            // Only the first character is measured (range 0, length 1). Appending "a" gives a
            // whitespace character something to follow, while the measured box still belongs to
            // the whitespace.
            if (char.IsWhiteSpace(str[0]))
              str += "a";
            // The two character codes checked here are not measured. They get a fixed box that is
            // 2000 long along the flow and 1000 + 2 * baseOffset across it.
            if ((int) str[0] != 63743 && (int) str[0] != 63742)
              drawingData.Ranges[index] = graphics.MeasureCharacterRanges(str, font, layoutRectangle, stringFormat)[0].GetBounds(graphics);
            else if (this.Vertical)
              drawingData.Ranges[index] = new RectangleF(0.0f, 0.0f, (float) ((double) baseOffset * 2.0 + 1000.0), 2000f);
            else
              drawingData.Ranges[index] = new RectangleF(0.0f, 0.0f, 2000f, (float) ((double) baseOffset * 2.0 + 1000.0));
            if (this.Vertical)
            {
              if (lineWidth.Count >= 1)
              {
                // Character spacing is added before every character except the first in a line. If
                // it is more negative than the previous box's extent, the code steps back only by
                // that extent. Example: previous width 600 and characterSpace -800 subtract 600,
                // not 800.
                if ((double) characterSpace < -(double) drawingData.Ranges[index - 1].Height)
                  lineWidth.Width -= drawingData.Ranges[index - 1].Height;
                else
                  lineWidth.Width += characterSpace;
              }
              // Vertical lines stack leftward. A line starts at -Range.Width, which is the total
              // of the earlier lines. The box is placed to the left of that, corrected by its own
              // X and by baseOffset, and moved down by the running line length.
              double lineLeft = -(double) drawingData.Range.Width;
              double shiftedX = lineLeft - (double) drawingData.Ranges[index].X;
              float pointX = (float) (shiftedX - (double) drawingData.Ranges[index].Width + (double) baseOffset);
              drawingData.Points[index].X = pointX;
              float pointY = (float) ((double) lineWidth.Width - (double) drawingData.Ranges[index].Y);
              drawingData.Points[index].Y = pointY;
              ++lineWidth.Count;
              lineWidth.Width += drawingData.Ranges[index].Height;
            }
            else
            {
              if (lineWidth.Count >= 1)
              {
                if ((double) characterSpace < -(double) drawingData.Ranges[index - 1].Width)
                  lineWidth.Width -= drawingData.Ranges[index - 1].Width;
                else
                  lineWidth.Width += characterSpace;
              }
              // For horizontal text, X follows the running line length and Y sits below the
              // earlier lines, which is the accumulated Range.Height. Both are corrected by the
              // box origin, and Y also by baseOffset.
              float pointX = (float) ((double) lineWidth.Width - (double) drawingData.Ranges[index].X);
              drawingData.Points[index].X = pointX;
              double height = (double) drawingData.Range.Height;
              float pointY = (float) (height - (double) drawingData.Ranges[index].Y - (double) baseOffset);
              drawingData.Points[index].Y = pointY;
              ++lineWidth.Count;
              lineWidth.Width += drawingData.Ranges[index].Width;
            }
          }
          ++index;
        }
        while (index < this.String.Length);
      }
      // The last line is always recorded, so LineWidths has one more entry than there are '\n'
      // characters; "ab\ncd" gives 2 entries. No lineSpace follows the last line. For vertical
      // text the range spans X from -Width to 0, because lines grow leftward.
      if (this.Vertical)
      {
        if (font.Italic && lineWidth.Count >= 1)
          lineWidth.Width += italicMargin;
        float width = lineWidth.Width;
        if ((double) drawingData.Range.Height < (double) width)
          drawingData.Range.Height = width;
        drawingData.Range.Width += 1000f;
        drawingData.Range.X = -drawingData.Range.Width;
        drawingData.Range.Y = 0.0f;
        drawingData.LineWidths.Add(lineWidth);
      }
      else
      {
        if (font.Italic && lineWidth.Count > 0)
          lineWidth.Width += italicMargin;
        float width = lineWidth.Width;
        if ((double) drawingData.Range.Width < (double) width)
          drawingData.Range.Width = width;
        drawingData.Range.Height += 1000f;
        drawingData.Range.X = 0.0f;
        drawingData.Range.Y = 0.0f;
        drawingData.LineWidths.Add(lineWidth);
      }
      return drawingData;
    }

    /// <summary>
    /// The font is built at 1000 world units, so all layout values are in thousandths of the font
    /// size. The real size comes back through CharacterHeight and CharacterWidth.
    /// </summary>
    public DrawingData CreateDrawingData()
    {
      FontStyle fontStyle = FontStyle.Regular;
      FontStyle fontStyle1;
      if (!this.Bold)
        fontStyle1 = fontStyle;
      else
        fontStyle1 = FontStyle.Bold;
      FontStyle fontStyle2 = fontStyle1;
      if (this.Italic)
        fontStyle2 |= FontStyle.Italic;
      Font font;
      try
      {
        // If creating the requested family throws, Microsoft Sans Serif is used with the same
        // style.
        font = new Font(this.FamilyName, 1000f, fontStyle2, GraphicsUnit.World);
      }
      catch (Exception)
      {
        font = new Font("Microsoft Sans Serif", 1000f, fontStyle2, GraphicsUnit.World);
      }
      StringFormat stringFormat = new StringFormat();
      if (this.Vertical)
        stringFormat.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoClip;
      else
        stringFormat.FormatFlags = StringFormatFlags.NoClip;
      // A single measurable range at position 0 with length 1 makes each MeasureCharacterRanges
      // call return exactly one region, which is read as [0].
      CharacterRange[] characterRangeArray = new CharacterRange[1];
      characterRangeArray[0].First = 0;
      characterRangeArray[0].Length = 1;
      stringFormat.SetMeasurableCharacterRanges(characterRangeArray);
      Graphics graphics = Application.MainForm.CreateGraphics();
      DrawingData drawingData = this.CreateDrawingData(graphics, font, stringFormat);
      // This must run after measuring, because it reads LineWidths and Range.
      this.RevisePosition(drawingData);
      drawingData.String = this.String;
      drawingData.FamilyName = this.FamilyName;
      drawingData.FontStyle = fontStyle2;
      drawingData.StringFormat = stringFormat;
      drawingData.Scaling = this.Scaling;
      drawingData.ScalingReviseNumber = this.ScalingReviseNumber;
      // Vertical text swaps which side gets Magnification; see the Magnification field.
      if (this.Vertical)
      {
        drawingData.CharacterHeight = (float) (this.Magnification * this.Size);
        drawingData.CharacterWidth = (float) this.Size;
      }
      else
      {
        drawingData.CharacterHeight = (float) this.Size;
        drawingData.CharacterWidth = (float) (this.Magnification * this.Size);
      }
      if (graphics != null)
        graphics.Dispose();
      if (font != null)
        font.Dispose();
      return drawingData;
    }

    /// <summary>
    /// The place a vertical-text alignment (VLeftBottom..VRightTop) stands for; others as they are.
    /// </summary>
    public static Alignment Plain(Alignment alignment)
    {
      return alignment >= Alignment.VLeftBottom && alignment <= Alignment.VRightTop ? alignment - 9 : alignment;
    }

    /// <summary>
    /// Runs in two steps. First, the Fitting group moves each line inside the range along the flow.
    /// Second, the Position group gives a single shift, the range grows by the margins on both
    /// sides, and the shift moves every point and the range.
    /// </summary>
    private void RevisePosition(DrawingData drawingData)
    {
      Alignment position = Plain(this.Position);
      Alignment fitting = Plain(this.Fitting);
      if (this.Vertical)
      {
        switch (fitting)
        {
          case Alignment.LeftBottom:
          case Alignment.Bottom:
          case Alignment.RightBottom:
            for (int index1 = 0; index1 < drawingData.LineWidths.Count; ++index1)
            {
              float offset = (float) ((double) drawingData.Range.Height - (double) drawingData.LineWidths[index1].Width);
              for (int index2 = 0; index2 < drawingData.LineWidths[index1].Count; ++index2)
              {
                // The point is taken by ref because PointF is a struct; changing a copy would not
                // change the array.
                ref PointF point = ref drawingData.Points[drawingData.LineWidths[index1].StartIndex + index2];
                point.Y += offset;
              }
            }
            break;
          case Alignment.Left:
          case Alignment.Center:
          case Alignment.Right:
            for (int key = 0; key < drawingData.LineWidths.Count; ++key)
            {
              float offset = (float) (((double) drawingData.Range.Height - (double) drawingData.LineWidths[key].Width) * 0.5);
              for (int index = 0; index < drawingData.LineWidths[key].Count; ++index)
              {
                ref PointF point = ref drawingData.Points[drawingData.LineWidths[key].StartIndex + index];
                point.Y += offset;
              }
            }
            break;
        }
      }
      else
      {
        // For horizontal text, the centre column (Bottom, Center, Top) moves each line right by
        // half the spare width, the right column by all of it, and the left column not at all.
        switch (fitting)
        {
          case Alignment.Bottom:
          case Alignment.Center:
          case Alignment.Top:
            for (int key = 0; key < drawingData.LineWidths.Count; ++key)
            {
              float offset = (float) (((double) drawingData.Range.Width - (double) drawingData.LineWidths[key].Width) * 0.5);
              for (int index = 0; index < drawingData.LineWidths[key].Count; ++index)
              {
                ref PointF point = ref drawingData.Points[drawingData.LineWidths[key].StartIndex + index];
                point.X += offset;
              }
            }
            break;
          case Alignment.RightBottom:
          case Alignment.Right:
          case Alignment.RightTop:
            for (int index1 = 0; index1 < drawingData.LineWidths.Count; ++index1)
            {
              float offset = (float) ((double) drawingData.Range.Width - (double) drawingData.LineWidths[index1].Width);
              for (int index2 = 0; index2 < drawingData.LineWidths[index1].Count; ++index2)
              {
                ref PointF point = ref drawingData.Points[drawingData.LineWidths[index1].StartIndex + index2];
                point.X += offset;
              }
            }
            break;
        }
      }
      // One shift vector, later added to every point and to the range.
      SizeF sizeF = new SizeF();
      if (this.Vertical)
      {
        switch (position)
        {
          // For vertical text, the top and bottom margin is divided by Magnification * Size.
          // Bottom moves the block up by its height plus that margin, middle by half its height,
          // and top down by the margin. If Size or Magnification is zero, the margin is ignored.
          case Alignment.LeftBottom:
          case Alignment.Bottom:
          case Alignment.RightBottom:
            if ((double) this.Size != 0.0 && (double) this.Magnification != 0.0)
            {
              double height = (double) drawingData.Range.Height;
              sizeF.Height = (float) -((double) (float) (this.TopBottomMargin / (this.Magnification * this.Size) * 1000.0) + height);
              break;
            }
            else
            {
              sizeF.Height = -drawingData.Range.Height;
              break;
            }
          case Alignment.Left:
          case Alignment.Center:
          case Alignment.Right:
            sizeF.Height = (float) -((double) drawingData.Range.Height * 0.5);
            break;
          case Alignment.LeftTop:
          case Alignment.Top:
          case Alignment.RightTop:
            double size1 = this.Size;
            if (size1 != 0.0)
            {
              double magnification = this.Magnification;
              if (magnification != 0.0)
              {
                sizeF.Height = (float) (this.TopBottomMargin / (magnification * size1) * 1000.0);
                break;
              }
            }
            sizeF.Height = 0.0f;
            break;
        }
        switch (position)
        {
          // The range spans X from -Width to 0. Left adds the width plus LeftRightMargin / Size,
          // so the block lies right of the origin. Example: width 3000, Size 10 and margin 1 give
          // +3100. Right moves left by the margin only.
          case Alignment.LeftBottom:
          case Alignment.Left:
          case Alignment.LeftTop:
            if ((double) this.Size != 0.0 && (double) this.Magnification != 0.0)
            {
              double width = (double) drawingData.Range.Width;
              sizeF.Width = (float) ((double) (float) (this.LeftRightMargin / this.Size * 1000.0) + width);
              break;
            }
            else
            {
              sizeF.Width = drawingData.Range.Width;
              break;
            }
          case Alignment.Bottom:
          case Alignment.Center:
          case Alignment.Top:
            if (this.BasedOnFirstLine)
            {
              sizeF.Width = 500f;
              break;
            }
            else
            {
              sizeF.Width = (float) ((double) drawingData.Range.Width * 0.5);
              break;
            }
          case Alignment.RightBottom:
          case Alignment.Right:
          case Alignment.RightTop:
            double size2 = this.Size;
            if (size2 != 0.0)
            {
              sizeF.Width = (float) -(this.LeftRightMargin / size2 * 1000.0);
              break;
            }
            else
            {
              sizeF.Width = 0.0f;
              break;
            }
        }
        // The range grows by the margin on each side. Example: Size 10 and LeftRightMargin 1 give
        // m = 100, so X -= 100 and Width += 200.
        if ((double) this.Size != 0.0)
        {
          double x = (double) drawingData.Range.X;
          drawingData.Range.X = (float) (x - (double) (float) (this.LeftRightMargin / this.Size * 1000.0));
          double width1 = (double) drawingData.Range.Width;
          drawingData.Range.Width = (float) ((float) (this.LeftRightMargin / this.Size * 1000.0) * 2.0 + width1);
          if ((double) this.Magnification != 0.0)
          {
            double y = (double) drawingData.Range.Y;
            drawingData.Range.Y = (float) (y - (double) (float) (this.TopBottomMargin / (this.Magnification * this.Size) * 1000.0));
            double height = (double) drawingData.Range.Height;
            drawingData.Range.Height = (float) ((float) (this.TopBottomMargin / (this.Magnification * this.Size) * 1000.0) * 2.0 + height);
          }
        }
      }
      else
      {
        // For horizontal text, the top and bottom margin is divided by Size alone. Bottom moves up
        // by the height plus the margin, middle by 500 or half the height, and top down by the
        // margin.
        switch (position)
        {
          case Alignment.LeftBottom:
          case Alignment.Bottom:
          case Alignment.RightBottom:
            if ((double) this.Size != 0.0 && (double) this.Magnification != 0.0)
            {
              double height = (double) drawingData.Range.Height;
              sizeF.Height = (float) -((double) (float) (this.TopBottomMargin / this.Size * 1000.0) + height);
              break;
            }
            else
            {
              sizeF.Height = -drawingData.Range.Height;
              break;
            }
          case Alignment.Left:
          case Alignment.Center:
          case Alignment.Right:
            if (this.BasedOnFirstLine)
            {
              sizeF.Height = -500f;
              break;
            }
            else
            {
              sizeF.Height = (float) -((double) drawingData.Range.Height * 0.5);
              break;
            }
          case Alignment.LeftTop:
          case Alignment.Top:
          case Alignment.RightTop:
            double size1 = this.Size;
            if (size1 != 0.0)
            {
              sizeF.Height = (float) (this.TopBottomMargin / size1 * 1000.0);
              break;
            }
            else
            {
              sizeF.Height = 0.0f;
              break;
            }
        }
        // The left and right margin is divided by Magnification * Size. Left moves right by the
        // margin, centre moves left by half the width, and right moves left by the width plus the
        // margin. If Size or Magnification is zero, the margin is ignored.
        switch (position)
        {
          case Alignment.LeftBottom:
          case Alignment.Left:
          case Alignment.LeftTop:
            double size2 = this.Size;
            if (size2 != 0.0)
            {
              double magnification = this.Magnification;
              if (magnification != 0.0)
              {
                sizeF.Width = (float) (this.LeftRightMargin / (magnification * size2) * 1000.0);
                break;
              }
            }
            sizeF.Width = 0.0f;
            break;
          case Alignment.Bottom:
          case Alignment.Center:
          case Alignment.Top:
            sizeF.Width = (float) -((double) drawingData.Range.Width * 0.5);
            break;
          case Alignment.RightBottom:
          case Alignment.Right:
          case Alignment.RightTop:
            if ((double) this.Size != 0.0 && (double) this.Magnification != 0.0)
            {
              double width = (double) drawingData.Range.Width;
              sizeF.Width = (float) -((double) (float) (this.LeftRightMargin / (this.Magnification * this.Size) * 1000.0) + width);
              break;
            }
            else
            {
              sizeF.Width = -drawingData.Range.Width;
              break;
            }
        }
        // As in the vertical case, the range grows by the margin on each side, but here the
        // vertical margin uses Size and the horizontal margin uses Magnification * Size.
        if ((double) this.Size != 0.0)
        {
          double y = (double) drawingData.Range.Y;
          drawingData.Range.Y = (float) (y - (double) (float) (this.TopBottomMargin / this.Size * 1000.0));
          double height1 = (double) drawingData.Range.Height;
          drawingData.Range.Height = (float) ((float) (this.TopBottomMargin / this.Size * 1000.0) * 2.0 + height1);
          if ((double) this.Magnification != 0.0)
          {
            double x = (double) drawingData.Range.X;
            drawingData.Range.X = (float) (x - (double) (float) (this.LeftRightMargin / (this.Magnification * this.Size) * 1000.0));
            double width = (double) drawingData.Range.Width;
            drawingData.Range.Width = (float) ((float) (this.LeftRightMargin / (this.Magnification * this.Size) * 1000.0) * 2.0 + width);
          }
        }
      }
      // PointF + SizeF adds the width to X and the height to Y, so every character moves by the
      // same amount as the range.
      for (int index = 0; index < drawingData.Points.Length; ++index)
        drawingData.Points[index] = drawingData.Points[index] + sizeF;
      drawingData.Range.Offset(sizeF.Width, sizeF.Height);
    }
  }
}
