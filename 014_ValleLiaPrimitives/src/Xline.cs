namespace ValleLia.Primitives
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using static ValleLia.Application;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;

    /// <summary>
    /// Specifies an infinite line.
    /// </summary>
    [Serializable]
    public class Xline : Primitive
    {
        /// <summary>
        /// This indicates the length used to represent infinity.
        /// </summary>
        private const double XLength = 1e+06;

        /// <summary>
        /// This indicates the reference direction vector.
        /// </summary>
        public ValleLia.Math.Point Vector;

        /// <summary>
        /// This indicates the vector to indicate the line in the perpendicular direction
        /// when the star point is assumed to be the origin.
        /// </summary>
        public ValleLia.Math.Point YVector;

        /// <summary>
        /// This indicates the reference start point.
        /// </summary>
        public ValleLia.Math.Point StartPoint;

        /// <summary>
        /// This indicates the pen color (1-255). Or 0 means custom color (GDI)
        /// </summary>
        public Int16 PenColor;

        /// <summary>
        /// This indicates the pen wide.(unit:pixel) (0-...)
        /// </summary>
        public Int16 PenWidth;

        /// <summary>
        /// This indicates the pen pattern (1-10)/
        /// </summary>
        public Int16 PenPattern;

        /// <summary>
        /// This is ARGB color code for use custom color.
        /// CGColor have priority over PenColor.
        /// </summary>
        public uint CGColor;

        /// <summary>
        /// This indicates that it is inside and outside.
        /// </summary>
        public bool IsBoth;

        /// <summary>
        /// This indicates that there is an intersection.
        /// </summary>
        public bool IsCrossLine;

        /// <summary>
        /// This is the item for drawing from the start point first.
        /// </summary>
        public ValleLia.Math.Line Line1
        {
            // Builds the drawable segment along Vector: it runs StartPoint to StartPoint + Vector
            // * 1e6, or from StartPoint - Vector * 1e6 to StartPoint + Vector * 1e6 when IsBoth is
            // set. For example, StartPoint (0,0) and Vector (1,0) give (0,0)-(1e6,0) one-sided and
            // (-1e6,0)-(1e6,0) with IsBoth.
            get
            {
                const double xlength = Xline.XLength;
                if (this.IsBoth)
                {
                    // The length is scaled by Vector as stored, so a Vector that is not unit
                    // length makes the segment longer or shorter than 1e6.
                    ValleLia.Math.Point forward = this.Vector * xlength;
                    ValleLia.Math.Point bothEndPoint = this.StartPoint + forward;
                    ValleLia.Math.Point backward = this.Vector * xlength;
                    ValleLia.Math.Point bothStartPoint = this.StartPoint - backward;
                    ValleLia.Math.Line bothLine = new ValleLia.Math.Line(bothStartPoint, bothEndPoint);
                    System.GC.KeepAlive(this);
                    return bothLine;
                }

                ValleLia.Math.Point point = this.Vector * xlength;
                ValleLia.Math.Point endPoint = this.StartPoint + point;
                ValleLia.Math.Line line = new ValleLia.Math.Line(this.StartPoint, endPoint);
                System.GC.KeepAlive(this);
                return line;
            }
        }

        /// <summary>
        /// This is the item for drawing the line in the perpendicular direction.
        /// </summary>
        public ValleLia.Math.Line Line2
        {
            // Same construction as Line1, but along YVector, the perpendicular line that is only
            // used when IsCrossLine is set.
            get
            {
                const double xlength = Xline.XLength;
                if (this.IsBoth)
                {
                    ValleLia.Math.Point forward = this.YVector * xlength;
                    ValleLia.Math.Point bothEndPoint = this.StartPoint + forward;
                    ValleLia.Math.Point backward = this.YVector * xlength;
                    ValleLia.Math.Point bothStartPoint = this.StartPoint - backward;
                    ValleLia.Math.Line bothLine = new ValleLia.Math.Line(bothStartPoint, bothEndPoint);
                    System.GC.KeepAlive(this);
                    return bothLine;
                }

                ValleLia.Math.Point point = this.YVector * xlength;
                ValleLia.Math.Point endPoint = this.StartPoint + point;
                ValleLia.Math.Line line = new ValleLia.Math.Line(this.StartPoint, endPoint);
                System.GC.KeepAlive(this);
                return line;
            }
        }

        /// <summary>
        /// This indicates whether it is a 2D figure.
        /// </summary>
        public override bool Is2D
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return true; }
        }

        /// <summary>
        /// Clone the object.
        /// </summary>
        /// <returns>Clone primitive</returns>
        public override Primitive Clone()
        {
            Xline result = new Xline();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// The contents of the specified object are copied.
        /// </summary>
        /// <param name="sourcePrimitive">The copy source primitive</param>
        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);
            Xline xline = sourcePrimitive as Xline;
            if (xline != null)
            {
                this.PenColor = xline.PenColor;
                this.PenWidth = xline.PenWidth;
                this.PenPattern = xline.PenPattern;
                this.CGColor = xline.CGColor;
                this.IsBoth = xline.IsBoth;
                this.IsCrossLine = xline.IsCrossLine;
                this.StartPoint = xline.StartPoint;
                this.Vector = xline.Vector;
                this.YVector = xline.YVector;
            }
        }

        /// <summary>
        /// This function reads the object and returns the text including the specified key.
        /// </summary>
        /// <param name="reader">The DictionaryReader object to read from</param>
        /// <param name="key">Key to insert before each read value</param>
        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            // When a stored object has no CGColor entry, the ARGB value is taken from the palette
            // entry for PenColor. A PenColor that is not a valid index gives 0.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                if (Application.Colors.IsEnableIndex(this.PenColor))
                {
                    this.CGColor = (uint)Application.Colors[this.PenColor].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0;
                }
            }

            // YVector is read before Vector here, while Write stores Vector before YVector. Each
            // value is looked up by its own key, so the order does not affect the result.
            reader.ReadPoint(key + "StartPoint", ref this.StartPoint);
            reader.ReadVector(key + "YVector", ref this.YVector);
            reader.ReadVector(key + "Vector", ref this.Vector);
            byte bits1 = 0;
            reader.ReadByte(key + "Bits1", ref bits1);
            // Bit 0 of Bits1 holds IsBoth and bit 1 holds IsCrossLine. This must match the packing
            // in Write, and an absent Bits1 leaves both flags false.
            this.IsBoth = (bits1 & 1) != 0;
            this.IsCrossLine = ((bits1 & 2) >> 1) != 0;
        }

        /// <summary>
        /// This function writes out a text including the specified key along with the contents of the object.
        /// </summary>
        /// <param name="writer">The DictionaryWriter object to write to</param>
        /// <param name="key">  Key to insert before each write value</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            // Packs the two flags into one byte: IsBoth gives 1 and IsCrossLine gives 2, so both
            // set gives 3.
            byte bits1 = 0;
            if (this.IsBoth)
            {
                bits1 = 1;
            }

            if (this.IsCrossLine)
            {
                bits1 |= 2;
            }

            Int16 t0 = this.PenColor;
            writer.WriteInt16(key + "PenColor", t0);
            Int16 t1 = this.PenWidth;
            writer.WriteInt16(key + "PenWidth", t1);
            Int16 t2 = this.PenPattern;
            writer.WriteInt16(key + "PenPattern", t2);
            uint t3 = this.CGColor;
            writer.WriteUInt32(key + "CGColor", t3);
            writer.WritePoint(key + "StartPoint", this.StartPoint);
            writer.WriteVector(key + "YVector", this.YVector);
            writer.WriteVector(key + "Vector", this.Vector);
            writer.WriteByte(key + "Bits1", bits1);
        }

        /// <summary>
        /// This routine adds items to be drawn to the drawing.
        /// </summary>
        /// <param name="drawEntity">The drawing</param>
        /// <param name="drawingSurface">The drawing surface object</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // StartPoint gets both the matrix and the scale, but the direction vectors get only
            // the matrix. Scaling a vector would change its length, not where the line is.
            ValleLia.Math.Point p1 = this.StartPoint;
            ValleLia.Math.Point v1 = this.Vector;
            ValleLia.Math.Point v2 = this.YVector;
            if (drawingSurface != null)
            {
                p1 *= drawingSurface.TransformMatrix;
                p1 *= drawingSurface.TransformScale;
                v1 *= drawingSurface.TransformMatrix;
                v2 *= drawingSurface.TransformMatrix;
            }

            // The transform is computed before this check, so a NoneShowPart object returns here
            // with no draw item added.
            if (this.NoneShowPart)
            {
                return;
            }

            // After hidden-line processing has finished, only objects exempt from it, or those
            // shown as hidden, are drawn again here. This keeps a line from being added twice.
            if (!drawEntity.FinishedHiddenLine || this.HL_NoneHiddenLine || this.HideShowPart)
            {
                GdiXlineItem xlineA = new GdiXlineItem();
                xlineA.Hide = this.HideShowPart;
                xlineA.Point = p1.op_Implicit();
                xlineA.Vector = v1.op_Implicit();
                xlineA.IsBoth = this.IsBoth;
                xlineA.PenColor = this.PenColor;
                xlineA.PenWidth = this.PenWidth;
                xlineA.PenPattern = this.PenPattern;
                drawEntity.AddGdiItem(xlineA);
                // The perpendicular line reuses the same start point and pen, differing only in
                // its direction.
                if (this.IsCrossLine)
                {
                    GdiXlineItem xlineB = new GdiXlineItem();
                    xlineB.Hide = this.HideShowPart;
                    xlineB.Point = p1.op_Implicit();
                    xlineB.Vector = v2.op_Implicit();
                    xlineB.IsBoth = this.IsBoth;
                    xlineB.PenColor = this.PenColor;
                    xlineB.PenWidth = this.PenWidth;
                    xlineB.PenPattern = this.PenPattern;
                    drawEntity.AddGdiItem(xlineB);
                }
            }
        }

        /// <summary>
        /// This routine adds items to be drawn to the hidden line.
        /// </summary>
        /// <param name="hiddenEntity">The thidden Entity</param>
        /// <param name="drawingSurface">The drawing surface object</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // Nothing
        }

        /// <summary>
        /// This routine adds items to be drawn to the shading object.
        /// <param name="shadingEntity">The item to add to the shading object</param>
        /// <param name="createSettings">Data when creating a shading object</param>
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Hidden and non-shown objects add nothing to shading, so they contribute no shading
            // item.
            if (this.NoneShowPart || this.HideShowPart)
            {
                return;
            }

            // Shading uses the finite 1e6-long segments from Line1 and Line2, not the GDI
            // infinite-line item.
            ValleLia.Math.Line line1 = this.Line1;
            ValleLia.Math.Line line2 = this.Line2;
            ShadingLineItem lineItem = new ShadingLineItem();
            lineItem.Color = this.CGColor;
            lineItem.AlphaType = this.ShadingAlphaType;
            lineItem.AddPrimitive(line1);
            if (this.IsCrossLine)
            {
                lineItem.AddPrimitive(line2);
            }

            shadingEntity.Add(lineItem);
        }

        /// <summary>
        /// This routine converts the object to a polyline and returns it.
        /// </summary>
        /// <param name="explode2DSettings">Settings for 2D Explode</param>
        /// <param name="envelopeData">Returns explanation data</param>
        /// <returns>The exploded 2D figure</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // Explode turns the line into finite Line primitives clipped to the range. An empty
            // list is returned for hidden objects and in PaintOnly mode.
            PrimitiveList primitives = new PrimitiveList();
            if (this.NoneShowPart || this.HideShowPart || explode2DSettings.PaintOnly)
            {
                return primitives;
            }

            ValleLia.Math.Line line1 = this.Line1;
            ValleLia.Math.Line line2 = this.Line2;
            ValleLia.Math.Rectangle range = explode2DSettings.Range;
            // Enlarges the range by 20% about its own centre, so the clipped segments reach past
            // the visible edge. For example, a 100 x 50 range becomes 120 x 60 with the same
            // centre.
            ValleLia.Math.Point c = range.Center;
            range.Move(-c);
            range.Scale(1.2);
            range.Move(c);
            PointArray p1s = range.GetCrossPointOnSegmentXY(line1.S, line1.E);
            // Two or more crossings mean the line passes right through the range. The crossings
            // are sorted along the direction so the first and last are the outermost.
            if (p1s.Count >= 2)
            {
                ValleLia.Math.Point vector = line1.Vector;
                p1s.Sort(vector);
                ValleLia.Math.Point e = p1s.LastPoint;
                ValleLia.Math.Point s = p1s[0];
                line1 = new ValleLia.Math.Line(s, e);
                Line line = new Line();
                line.PenColor = this.PenColor;
                line.PenWidth = this.PenWidth;
                line.PenPattern = this.PenPattern;
                line.Shape = line1;
                // The exploded segments are flagged HL_NoneHiddenLine, so hidden-line removal
                // leaves them alone.
                line.HL_NoneHiddenLine = true;
                primitives.AddRange(line.Explode2D(explode2DSettings, null));
            }
            else if (p1s.Count == 1 && !this.IsBoth)
            {
                ValleLia.Math.Rectangle.ContainsRes ress1 = range.ContainsPlane(this.StartPoint);
                if (ress1 == ValleLia.Math.Rectangle.ContainsRes.Cross || ress1 == ValleLia.Math.Rectangle.ContainsRes.In)
                {
                    ValleLia.Math.Point p2 = p1s[0];
                    line1 = new ValleLia.Math.Line(this.StartPoint, p2);
                    Line line = new Line();
                    line.PenColor = this.PenColor;
                    line.PenWidth = this.PenWidth;
                    line.PenPattern = this.PenPattern;
                    line.Shape = line1;
                    line.HL_NoneHiddenLine = true;
                    primitives.AddRange(line.Explode2D(explode2DSettings, null));
                }
            }

            // The perpendicular line is clipped by the same rules, and only when IsCrossLine is
            // set.
            if (this.IsCrossLine)
            {
                PointArray p2s = range.GetCrossPointOnSegmentXY(line2.S, line2.E);
                if (p2s.Count >= 2)
                {
                    ValleLia.Math.Point vector = line2.Vector;
                    p2s.Sort(vector);
                    ValleLia.Math.Point e = p2s.LastPoint;
                    ValleLia.Math.Point s = p2s[0];
                    line2 = new ValleLia.Math.Line(s, e);
                    Line line = new Line();
                    line.PenColor = this.PenColor;
                    line.PenWidth = this.PenWidth;
                    line.PenPattern = this.PenPattern;
                    line.Shape = line2;
                    line.HL_NoneHiddenLine = true;
                    primitives.AddRange(line.Explode2D(explode2DSettings, null));
                }
                else if (p2s.Count == 1 && !this.IsBoth)
                {
                    ValleLia.Math.Rectangle.ContainsRes ress2 = range.ContainsPlane(this.StartPoint);
                    if (ress2 == ValleLia.Math.Rectangle.ContainsRes.Cross || ress2 == ValleLia.Math.Rectangle.ContainsRes.In)
                    {
                        ValleLia.Math.Point p2 = p2s[0];
                        line2 = new ValleLia.Math.Line(this.StartPoint, p2);
                        Line line = new Line();
                        line.PenColor = this.PenColor;
                        line.PenWidth = this.PenWidth;
                        line.PenPattern = this.PenPattern;
                        line.Shape = line2;
                        line.HL_NoneHiddenLine = true;
                        primitives.AddRange(line.Explode2D(explode2DSettings, null));
                    }
                }
            }

            return primitives;
        }

        /// <summary>
        /// This routine cuts off objects with a range.
        /// </summary>
        /// <param name="rangePoints">The cutoff range(Rectangle and Polygon)</param>
        /// <param name="inside">True = Inside is cutoff, False = Outside is cutoff</param>
        /// <returns>Divided objects(Do not include ON)</returns>
        public override PrimitiveList DeleteRange(PointArray rangePoints, [MarshalAs(UnmanagedType.U1)] bool inside)
        {
            // A unit-length segment from StartPoint is used so that the interpolation parameter t
            // measures distance along the line. For example, t = 2.5 is 2.5 units from StartPoint,
            // and a negative t lies behind it.
            ValleLia.Math.Point extend1 = this.Vector.UnitVectorXY();
            ValleLia.Math.Point extend2 = this.StartPoint + extend1;
            ValleLia.Math.Line line1 = new ValleLia.Math.Line(this.StartPoint, extend2);
            // Crossings are taken on the infinite extension of this unit segment, within a
            // tolerance of 0.001.
            PointArray p1s = rangePoints.GetCrossPointXY(true, line1.S, line1.E, 0.001, false);
            List<double> interpolaters = new List<double>();
            foreach (ValleLia.Math.Point p in p1s)
            {
                interpolaters.Add(ValleLia.Math.Line.GetProjectInterpolaterXY(line1.S, line1.E, p));
            }

            interpolaters.Sort();
            // For a one-sided line, crossings behind StartPoint are dropped. StartPoint itself (t
            // = 0) is added as the first break, so the piece before the first crossing can be
            // tested.
            if (!this.IsBoth)
            {
                for (int i = 0; i < interpolaters.Count; i++)
                {
                    if (interpolaters[i] < 0)
                    {
                        // i-- undoes the increment, so the element that moves into this slot is
                        // still checked.
                        interpolaters.RemoveAt(i--);
                    }
                }

                if (!interpolaters.Contains(0))
                {
                    interpolaters.Insert(0, 0);
                }
            }

            PrimitiveList primitives = new PrimitiveList();
            // The infinite ends lie outside any bounded range, so they are kept when the inside is
            // cut. If the line meets nothing, the whole object is kept as a copy.
            if (inside)
            {
                if (interpolaters.Count == 0)
                {
                    primitives.Add(this.Clone());
                }
                else
                {
                    // For a two-sided line, the backward end becomes a one-sided Xline that starts
                    // at the first break and points the other way. The forward end starts at the
                    // last break.
                    if (this.IsBoth)
                    {
                        // The new Xline has IsBoth and IsCrossLine false. The perpendicular line
                        // is not carried over to the pieces.
                        Xline xline = new Xline();
                        xline.StartPoint = line1.Lerp(interpolaters[0]);
                        xline.Vector = -this.Vector;
                        xline.YVector = -this.YVector;
                        xline.PenColor = this.PenColor;
                        xline.PenWidth = this.PenWidth;
                        xline.PenPattern = this.PenPattern;
                        xline.CGColor = this.CGColor;
                        primitives.Add(xline);
                    }

                    Xline xline2 = new Xline();
                    xline2.StartPoint = line1.Lerp(interpolaters[interpolaters.Count - 1]);
                    xline2.Vector = this.Vector;
                    xline2.YVector = this.YVector;
                    xline2.PenColor = this.PenColor;
                    xline2.PenWidth = this.PenWidth;
                    xline2.PenPattern = this.PenPattern;
                    xline2.CGColor = this.CGColor;
                    primitives.Add(xline2);
                }
            }

            // Each span between neighbouring breaks is tested at its midpoint. A span is kept when
            // it lies on the side that is not being cut, or when the test returns Error. Spans
            // lying exactly on the boundary are not returned.
            if (interpolaters.Count != 0)
            {
                double last = interpolaters[0];
                ValleLia.Math.Point lastPoint = line1.Lerp(last);
                for (int i = 1; i < interpolaters.Count; i++)
                {
                    double ip = interpolaters[i];
                    ValleLia.Math.Point ipPoint = line1.Lerp(ip);

                    // Range check with midpoints
                    ValleLia.Math.Point p = line1.Lerp((ip + last) * 0.5);
                    SpatialResult res = rangePoints.SpatialXY(p);
                    if ((res & SpatialResult.Error) != 0 ||
                        (inside && (res & SpatialResult.Outside) != 0) ||
                        (!inside && (res & SpatialResult.Inside) != 0))
                    {
                        Line line = new Line();
                        line.Shape.S = lastPoint;
                        line.Shape.E = ipPoint;
                        line.PenColor = this.PenColor;
                        line.PenWidth = this.PenWidth;
                        line.PenPattern = this.PenPattern;
                        line.CGColor = this.CGColor;
                        primitives.Add(line);
                    }

                    lastPoint = ipPoint;
                    last = ip;
                }
            }

            return primitives;
        }

        /// <summary>
        /// This function adds the search points to the searchPoints.
        /// </summary>
        /// <param name="searchPoints">The searchPoints object</param>
        /// <param name="drawingSurface">The drawing surface object</param>
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            searchPoints.AddPrimitivePoint(this.StartPoint, drawingSurface);
            searchPoints.AddPrimitiveLine(this.StartPoint, this.Vector, this.IsBoth, drawingSurface);
        }

        /// <summary>
        /// This function moves the object by the specified amount.
        /// </summary>
        /// <param name="vector">Vector to move</param>
        public override void Move(ValleLia.Math.Point vector)
        {
            // Only StartPoint moves. The direction vectors stay the same under translation.
            this.StartPoint += vector;
        }

        /// <summary>
        /// This function rotates the object by the specified conversion matrix.
        /// </summary>
        /// <param name="mat">Conversion matrix</param>
        public override void Rotate(Matrix mat)
        {
            // The direction vectors are rotated along with the point, so the line keeps its
            // orientation relative to the rest of the drawing.
            this.Vector *= mat;
            this.YVector *= mat;
            this.StartPoint *= mat;
        }

        /// <summary>
        /// This function scales the object appropriately.
        /// </summary>
        /// <param name="scale">Scale factor</param>
        public override void Scale(double scale)
        {
            // Only the position scales. The direction vectors are left as they are, so the line
            // stays infinite and its direction does not change.
            this.StartPoint *= scale;
        }

        /// <summary>
        /// This function reverses the list of control points in the specified coordinate axis direction.
        /// </summary>
        /// <param name="x">True to reverse in the X-coordinate axis direction</param>
        /// <param name="y">True to reverse in the Y-coordinate axis direction</param>
        /// <param name="z">True to reverse in the Z-coordinate axis direction</param>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            // The vectors are mirrored together with the start point, so a mirrored line keeps
            // running through the same mirrored points.
            this.StartPoint.Reverse(x, y, z);
            this.Vector.Reverse(x, y, z);
            this.YVector.Reverse(x, y, z);
        }

        /// <summary>
        /// Returns the boundary box.
        /// </summary>
        /// <returns>The boundary box</returns>
        public override Box GetBoundingBox()
        {
            // The bounding box is a flat box 2e8 long along Vector, centred on StartPoint. This is
            // 100 times the 2e6 span of the two-sided draw segment, and it stands in for an
            // infinite extent.
            Box result = default(Box);
            result.Width = 2e+08;
            result.Height = 0;
            result.Depth = 0;
            result.Center = this.StartPoint;
            ValleLia.Math.Point normal = this.Vector.Vertical();
            result.Normal = normal;
            result.Vector = this.Vector;
            return result;
        }

        /// <summary>
        /// This routine reads an object parameter.
        /// </summary>
        /// <param name="targetName">The name of the object to read</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // The names here are the reverse of their effect: GetParameter writes this object's
            // values into the provider.
            Int16 t0 = this.PenColor;
            parameter.SetValue(targetName + "PenColor", t0);
            Int16 t1 = this.PenWidth;
            parameter.SetValue(targetName + "PenWidth", t1);
            Int16 t2 = this.PenPattern;
            parameter.SetValue(targetName + "PenPattern", t2);
            uint t3 = this.CGColor;
            parameter.SetValue(targetName + "CGColor", t3);
            parameter.SetValue(targetName + "StartPoint", this.StartPoint);
            parameter.SetValue(targetName + "Vector", this.Vector);
            parameter.SetValue(targetName + "YVector", this.YVector);
        }

        /// <summary>
        /// This routine writes an object parameter.
        /// </summary>
        /// <param name="targetName">The name of the object to write</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            // SetParameter loads this object's values from the provider. Keys missing from the
            // provider are left to whatever GetValue does.
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "StartPoint", ref this.StartPoint);
            parameter.GetValue(targetName + "Vector", ref this.Vector);
            parameter.GetValue(targetName + "YVector", ref this.YVector);
        }

        /// <summary>
        /// This function gets the parameter of the origin of reference for parametric movement in the specified object.
        /// </summary>
        /// <param name="targetName">The name of the object to read</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "StartPoint", this.StartPoint);
        }

        /// <summary>
        /// This function gets the parameter of the reference axis for parametric movement in the specified object.
        /// </summary>
        /// <param name="vectorBaseAxis">List of three vectors</param>
        /// <param name="axis">axisX,axisY,axisZ</param>
        /// <param name="targetName">The name of the object to read</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void GetParametricAxisParameter(ValleLia.Math.Point[] vectorBaseAxis, ParameterAxis axis, string targetName, SettingsProvider parameter)
        {
        }

        /// <summary>
        /// Get the pen color of the object.
        /// </summary>
        /// <returns>Pen Color</returns>
        public override Int16 GetPenColor()
        {
            return this.PenColor;
        }

        /// <summary>
        /// Get the pen width of the object.
        /// </summary>
        /// <returns>Pen Width</returns>
        public override Int16 GetPenWidth()
        {
            return this.PenWidth;
        }

        /// <summary>
        /// Get the pen pattern of the object.
        /// </summary>
        /// <returns>Pen Pattern</returns>
        public override Int16 GetPenPattern()
        {
            return this.PenPattern;
        }

        /// <summary>
        /// Get the hatch style of the object.
        /// </summary>
        /// <returns>Hatch Style</returns>
        public override Int16 GetHatchStyle()
        {
            // An Xline has no hatching, so the hatch getters return 0 and the hatch setters ignore
            // their values.
            return 0;
        }

        /// <summary>
        /// Get the hatch pitch of the object.
        /// </summary>
        /// <returns>Hatch Pitch</returns>
        public override float GetHatchPitch()
        {
            return 0;
        }

        /// <summary>
        /// Get the hatch width of the object.
        /// </summary>
        /// <returns>Hutch Width</returns>
        public override Int16 GetHatchWidth()
        {
            return 0;
        }

        /// <summary>
        /// Get the CG color of the object. (ARGB)
        /// </summary>
        /// <returns>CG Color</returns>
        public override uint GetCGColor()
        {
            return this.CGColor;
        }

        /// <summary>
        /// Set the pen color of the object.
        /// </summary>
        /// <param name="penColor">Pen Color</param>
        public override void SetPenColor(Int16 penColor)
        {
            this.PenColor = penColor;
        }

        /// <summary>
        /// Set the pen width of the object.
        /// </summary>
        /// <param name="penWidth">Pen Width</param>
        public override void SetPenWidth(Int16 penWidth)
        {
            this.PenWidth = penWidth;
        }

        /// <summary>
        /// Set the pen pattern of the object.
        /// </summary>
        /// <param name="penPattern">Pen Pattern</param>
        public override void SetPenPattern(Int16 penPattern)
        {
            this.PenPattern = penPattern;
        }

        /// <summary>
        /// Set the hatch style of the object.
        /// </summary>
        /// <param name="hatchStyle">Hatch Style</param>
        public override void SetHatchStyle(Int16 hatchStyle)
        {
            // Nothing
        }

        /// <summary>
        /// Set the hatch pitch of the object.
        /// </summary>
        /// <param name="hatchPitch">Hatch Pitch</param>
        public override void SetHatchPitch(float hatchPitch)
        {
            // Nothing
        }

        /// <summary>
        /// Set the hatch width of the object.
        /// </summary>
        /// <param name="hatchWidth">Hatch Width</param>
        public override void SetHatchWidth(Int16 hatchWidth)
        {
            // Nothing
        }

        /// <summary>
        /// Set the CG color of the object.(ARGB)
        /// </summary>
        /// <param name="cgColor">CG color</param>
        public override void SetCGColor(uint cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// Returns the start point of a line or the center point reference.
        /// </summary>
        /// <returns>Start point or Center point</returns>
        public override ValleLia.Math.Point GetBasePoint()
        {
            return this.StartPoint;
        }
    }
}
