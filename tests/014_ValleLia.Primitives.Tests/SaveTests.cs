/*
 * Round-trips primitives through the dictionary writer and reader. A primitive writes itself into
 * a DictionaryWriter, the writer's values and buffer go into two separate streams, and a new
 * primitive of the same type reads them back. Each test sets fields away from their defaults, so a
 * field lost on either side shows as a failed assertion.
 */
using System.IO;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using Xunit;
using MathPoint = ValleLia.Math.Point;
using TextSetting = ValleLia.Drawing.Text.Setting;

namespace ValleLia.Primitives.Tests
{
	/// <summary>
	/// Primitives written to a drawing's dictionary and read back as a saved drawing opens them:
	/// the values go through WriteValues/WriteBuffer and back through ReadBuffer/ReadValues.
	/// </summary>
	public class SaveTests
	{
		/// <summary>
		/// Exposes the two protected write steps, values first and buffer second, each into its own
		/// stream.
		/// </summary>
		private class Writer : DictionaryWriter
		{
			public void Save(BinaryWriter values, BinaryWriter buffer) { WriteValues(values); WriteBuffer(buffer); }
		}

		/// <summary>
		/// Loads the buffer before the values, the reverse of Writer.Save.
		/// </summary>
		private class Reader : DictionaryReader
		{
			public void Load(BinaryReader values, BinaryReader buffer) { ReadBuffer(buffer); ReadValues(values); }
		}

		/// <summary>
		/// Writes saved under an empty key prefix, rewinds both streams and reads them into opened
		/// under the same empty prefix. It returns opened as its own type so callers can check
		/// fields without a cast.
		/// </summary>
		private static T SaveAndOpen<T>(Primitive saved, T opened) where T : Primitive
		{
			Writer writer = new Writer();
			saved.Write(writer, "");
			MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
			writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
			// Writing leaves both streams at their ends, so both are rewound before reading.
			values.Position = buffer.Position = 0;
			Reader reader = new Reader();
			reader.Load(new BinaryReader(values), new BinaryReader(buffer));
			opened.Read(reader, "");
			return opened;
		}

		[Fact]
		public void NewBezierTakesPointsAndOpensWithThem()
		{
			// a cloud mark's curve: made new, its points cleared and set
			Bezier bezier = new Bezier();
			// Clearing first means that the count of 3 after opening depends only on the points
			// added here.
			bezier.Points.Clear();
			bezier.Points.Add(new MathPoint(0, 0, 0));
			bezier.Points.Add(new MathPoint(5, 8, 0));
			bezier.Points.Add(new MathPoint(10, 0, 0));
			bezier.Closed = true;

			Bezier opened = SaveAndOpen(bezier, new Bezier());

			Assert.Equal(3, opened.Points.Count);
			Assert.True(opened.Points[1].IsNear(new MathPoint(5, 8, 0), 1e-9));
			Assert.True(opened.Closed);
		}

		[Fact]
		public void TextOpensWithItsPointSizeStringLeaderAndFlags()
		{
			Text text = new Text();
			text.Point = new MathPoint(100, 200, 30);
			text.Offset = new MathPoint(5, -5, 0);
			text.Normal = MathPoint.ZVector;
			text.Vector = new MathPoint(0, 1, 0);
			text.Decoration = Text.DecorationType.Box;
			text.DecorationSize = 2.5;
			text.TypeOfText = Text.DrawingType.Plane;
			text.MarkType = ValleLia.Drawing.EdgeMark.Type.Arrow;
			text.MarkSize.Length = 3;
			text.HaveLine = true;
			text.Background = true;
			text.EnableUnderlineAdjust = true;
			text.Offsets = new PointArray();
			text.Offsets.Add(new MathPoint(1, 2, 0));
			text.Offsets.Add(new MathPoint(3, 4, 0));
			text.StandardScale = 50;
			text.Setting = new TextSetting { FamilyName = "Arial", Size = 3.5, String = "AHU-1", Bold = true, Vertical = true, BasedOnFirstLine = true, Position = ValleLia.Drawing.Text.Alignment.Center };

			Text opened = SaveAndOpen(text, new Text());

			Assert.True(opened.Point.IsNear(new MathPoint(100, 200, 30), 1e-9));
			Assert.True(opened.Offset.IsNear(new MathPoint(5, -5, 0), 1e-9));
			Assert.True(opened.Vector.IsNear(new MathPoint(0, 1, 0), 1e-9));
			Assert.True(opened.Normal.IsNear(MathPoint.ZVector, 1e-9));
			Assert.Equal(Text.DecorationType.Box, opened.Decoration);
			Assert.Equal(2.5, opened.DecorationSize);
			Assert.Equal(Text.DrawingType.Plane, opened.TypeOfText);
			Assert.Equal(ValleLia.Drawing.EdgeMark.Type.Arrow, opened.MarkType);
			// MarkSize.Length reads back as a float, hence the expected 3f.
			Assert.Equal(3f, opened.MarkSize.Length);
			Assert.Equal(50, opened.StandardScale);
			Assert.Equal(2, opened.Offsets.Count);
			Assert.True(opened.Offsets[1].IsNear(new MathPoint(3, 4, 0), 1e-9));
			// Bits1
			Assert.True(opened.HaveLine && opened.Background && opened.EnableUnderlineAdjust);
			// OffsetIsScaling and DecorationNoneIsBasedOnFirstLine were never set, so they must
			// read false; a flag read from the wrong bit would show here.
			Assert.False(opened.OffsetIsScaling || opened.DecorationNoneIsBasedOnFirstLine);
			// the setting and Bits2
			TextSetting s = opened.Setting;
			Assert.Equal("AHU-1", s.String);
			Assert.Equal("Arial", s.FamilyName);
			Assert.Equal(3.5, s.Size);
			Assert.Equal(ValleLia.Drawing.Text.Alignment.Center, s.Position);
			Assert.True(s.Bold && s.Vertical && s.BasedOnFirstLine);
			// Italic and Scaling were not set, so reading them as false checks the Bits2 flags
			// that sit beside the set ones.
			Assert.False(s.Italic || s.Scaling);
		}

		[Fact]
		public void MarkedPrimitivesOpenWithTheirMarksAndPoints()
		{
			// the marker arrow, a port's arrow, an angle measure's arc, a measure, a point, a point set
			LineArrowed arrow = new LineArrowed { MarkTypeE = EdgeMark.Type.Arrow };
			arrow.MarkSize.Length = 5;
			arrow.Shape.E = new MathPoint(100, 0, 0);
			LineArrowed openedArrow = SaveAndOpen(arrow, new LineArrowed());
			Assert.Equal(EdgeMark.Type.Arrow, openedArrow.MarkTypeE);
			Assert.Equal(5f, openedArrow.MarkSize.Length);
			Assert.True(openedArrow.Shape.E.IsNear(new MathPoint(100, 0, 0), 1e-9));

			// The start mark, the length 40 and a Normal direction for the end mark are set, so
			// each must come back in its own field.
			LineArrowedPlane port = new LineArrowedPlane { MarkTypeS = EdgeMark.Type.Arrow, Point = new MathPoint(1, 2, 3), Length = 40, Vector = MathPoint.XVector, MarkDirectionE = EdgeMark.Direction.Normal };
			LineArrowedPlane openedPort = SaveAndOpen(port, new LineArrowedPlane());
			Assert.Equal(EdgeMark.Type.Arrow, openedPort.MarkTypeS);
			Assert.Equal(40, openedPort.Length);
			Assert.Equal(EdgeMark.Direction.Normal, openedPort.MarkDirectionE);
			Assert.True(openedPort.Point.IsNear(new MathPoint(1, 2, 3), 1e-9));

			ArcArrowedPlane arc = new ArcArrowedPlane { MarkTypeS = EdgeMark.Type.Arrow };
			arc.MarkSize.Width = 2;
			ArcArrowedPlane openedArc = SaveAndOpen(arc, new ArcArrowedPlane());
			Assert.Equal(EdgeMark.Type.Arrow, openedArc.MarkTypeS);
			Assert.Equal(2f, openedArc.MarkSize.Width);

			// Only HideMeasure, Billboard and TextReverse are set among the flags, so HideText and
			// Background reading false shows the flags were not mixed up.
			Measure measure = new Measure { Center = new MathPoint(5, 6, 0), HideMeasure = true, Billboard = true, TextReverse = true, DragGap = 3, Length = 1500, TextString = "W1500", Manualed = true };
			Measure openedMeasure = SaveAndOpen(measure, new Measure());
			Assert.True(openedMeasure.Center.IsNear(new MathPoint(5, 6, 0), 1e-9));
			Assert.True(openedMeasure.HideMeasure && openedMeasure.Billboard && openedMeasure.TextReverse);
			Assert.False(openedMeasure.HideText || openedMeasure.Background);
			Assert.Equal(3, openedMeasure.DragGap);
			Assert.Equal(1500, openedMeasure.Length);
			Assert.Equal("W1500", openedMeasure.TextString);

			// Point here is the primitive; the math point goes by MathPoint in this file.
			Point point = new Point { Location = new MathPoint(7, 8, 9), Type = PointMark.Type.Cross };
			Point openedPoint = SaveAndOpen(point, new Point());
			Assert.True(openedPoint.Location.IsNear(new MathPoint(7, 8, 9), 1e-9));
			Assert.Equal(PointMark.Type.Cross, openedPoint.Type);

			Points points = new Points();
			points.Add(new MathPoint(1, 1, 0));
			points.Add(new MathPoint(2, 2, 0));
			// For the point set, only the count of points is checked after opening.
			Assert.Equal(2, SaveAndOpen(points, new Points()).Count);
		}
	}
}
