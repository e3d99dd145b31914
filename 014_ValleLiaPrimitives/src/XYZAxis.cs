namespace ValleLia.Primitives
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using ValleLia.Drawing;
    using ValleLia.Math;
    using ValleLia.Shading;
    using ValleLia.Tools;
    using Point = ValleLia.Math.Point;
    using PointF = System.Drawing.PointF;

    /// <summary>
    /// Specifies a XYZ axis (2D).
    /// </summary>
    [Serializable]
    public class XYZAxis : Primitive
    {
        /// <summary>
        /// This indicates the base point.
        /// </summary>
        public ValleLia.Math.Point BasePoint;

        /// <summary>
        /// This indicates the direction of the X axis.
        /// </summary>
        public ValleLia.Math.Point XVector;

        /// <summary>
        /// This indicates the direction of the Y axis.
        /// </summary>
        public ValleLia.Math.Point YVector;

        /// <summary>
        /// This indicates the direction of the Z axis.
        /// </summary>
        public ValleLia.Math.Point ZVector;

        /// <summary>
        /// This indicates the length of an axis (unit:m)
        /// </summary>
        public float Length;

        /// <summary>
        /// This indicates that the X, Y, Z characters are not displayed.
        /// </summary>
        public bool HideCharacter;

        /// <summary>
        /// This indicates the color for drawing the X axis.
        /// </summary>
        public Color AxisColorX;

        /// <summary>
        /// This indicates the color for drawing the Y axis.
        /// </summary>
        public Color AxisColorY;

        /// <summary>
        /// This indicates the color for drawing the Z axis.
        /// </summary>
        public Color AxisColorZ;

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
            XYZAxis result = new XYZAxis();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// The contents of the specified object are copied.
        /// </summary>
        /// <param name="sourcePrimitive">The copy source primitive</param>
        public override void Copy(Primitive sourcePrimitive)
        {
            // HideCharacter is copied too, so a clone or copy shows or hides its labels like the source.
            base.Copy(sourcePrimitive);
            XYZAxis xyzAxis = sourcePrimitive as XYZAxis;
            if (xyzAxis != null)
            {
                this.BasePoint = xyzAxis.BasePoint;
                this.XVector = xyzAxis.XVector;
                this.YVector = xyzAxis.YVector;
                this.ZVector = xyzAxis.ZVector;
                this.Length = xyzAxis.Length;
                this.HideCharacter = xyzAxis.HideCharacter;
                this.AxisColorX = xyzAxis.AxisColorX;
                this.AxisColorY = xyzAxis.AxisColorY;
                this.AxisColorZ = xyzAxis.AxisColorZ;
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
            reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
            reader.ReadVector(key + "XVector", ref this.XVector);
            reader.ReadVector(key + "YVector", ref this.YVector);
            reader.ReadVector(key + "ZVector", ref this.ZVector);
            reader.ReadSingle(key + "Length", ref this.Length);
            reader.ReadBoolean(key + "HideCharacter", ref this.HideCharacter);
            int intColorX = 0;
            int intColorY = 0;
            int intColorZ = 0;
            reader.ReadInt32(key + "AxisColorX", ref intColorX);
            reader.ReadInt32(key + "AxisColorY", ref intColorY);
            reader.ReadInt32(key + "AxisColorZ", ref intColorZ);
            // The colours are stored as signed ARGB Int32 values that round-trip through
            // Color.ToArgb. A missing entry stays 0, which gives fully transparent black.
            this.AxisColorX = Color.FromArgb(intColorX);
            this.AxisColorY = Color.FromArgb(intColorY);
            this.AxisColorZ = Color.FromArgb(intColorZ);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This function writes out a text including the specified key along with the contents of the object.
        /// </summary>
        /// <param name="writer">The DictionaryWriter object to write to</param>
        /// <param name="key">  Key to insert before each write value</param>
        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);
            writer.WritePoint(key + "BasePoint", this.BasePoint);
            writer.WriteVector(key + "XVector", this.XVector);
            writer.WriteVector(key + "YVector", this.YVector);
            writer.WriteVector(key + "ZVector", this.ZVector);
            float f1 = this.Length;
            writer.WriteSingle(key + "Length", f1);
            bool t7 = this.HideCharacter;
            writer.WriteBoolean(key + "HideCharacter", t7);
            string t0 = "AxisColorX";
            writer.WriteInt32(key + t0, this.AxisColorX.ToArgb());
            string t1 = "AxisColorY";
            writer.WriteInt32(key + t1, this.AxisColorY.ToArgb());
            string t2 = "AxisColorZ";
            writer.WriteInt32(key + t2, this.AxisColorZ.ToArgb());
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This routine adds items to be drawn to the drawing.
        /// </summary>
        /// <param name="drawEntity">The drawing</param>
        /// <param name="drawingSurface">The drawing surface object</param>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            // drawingSurface is used without a null check, unlike Xline, so this method needs a
            // surface. The base point gets both the matrix and the scale, while the axis vectors
            // get only the matrix.
            ValleLia.Math.Point p1 = this.BasePoint;
            p1 *= drawingSurface.TransformMatrix;
            p1 *= drawingSurface.TransformScale;
            PointF basePoint = p1.op_Implicit();
            // An axis whose vector equals Point.Empty is not drawn, so one or more axes can be
            // switched off individually.
            if (this.XVector != ValleLia.Math.Point.Empty)
            {
                ValleLia.Math.Point x1 = this.XVector;
                x1 *= drawingSurface.TransformMatrix;
                GdiAxisItem xAxis = new GdiAxisItem();
                xAxis.Point = basePoint;
                xAxis.Vector = x1.op_Implicit();
                xAxis.Length = this.Length;
                xAxis.Color = this.AxisColorX;
                // The label character is set only when characters are shown. Otherwise the item
                // keeps its default character.
                if (!this.HideCharacter)
                {
                    xAxis.Character = 'X';
                }

                drawEntity.AddGdiItem(xAxis);
            }

            if (this.YVector != ValleLia.Math.Point.Empty)
            {
                ValleLia.Math.Point y1 = this.YVector;
                y1 *= drawingSurface.TransformMatrix;
                GdiAxisItem yAxis = new GdiAxisItem();
                yAxis.Point = basePoint;
                yAxis.Vector = y1.op_Implicit();
                yAxis.Length = this.Length;
                yAxis.Color = this.AxisColorY;
                if (!this.HideCharacter)
                {
                    yAxis.Character = 'Y';
                }

                drawEntity.AddGdiItem(yAxis);
            }

            if (this.ZVector != ValleLia.Math.Point.Empty)
            {
                ValleLia.Math.Point z1 = this.ZVector;
                z1 *= drawingSurface.TransformMatrix;
                GdiAxisItem zAxis = new GdiAxisItem();
                zAxis.Point = basePoint;
                zAxis.Vector = z1.op_Implicit();
                zAxis.Length = this.Length;
                zAxis.Color = this.AxisColorZ;
                if (!this.HideCharacter)
                {
                    zAxis.Character = 'Z';
                }

                drawEntity.AddGdiItem(zAxis);
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This routine adds items to be drawn to the hidden line.
        /// </summary>
        /// <param name="hiddenEntity">The thidden Entity</param>
        /// <param name="drawingSurface">The drawing surface object</param>
        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
        }

        /// <summary>
        /// This routine adds items to be drawn to the shading object.
        /// <param name="shadingEntity">The item to add to the shading object</param>
        /// <param name="createSettings">Data when creating a shading object</param>
        /// </summary>
        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // Nothing
        }

        /// <summary>
        /// This routine converts the object to a polyline and returns it.
        /// </summary>
        /// <param name="explode2DSettings">Settings for 2D Explode</param>
        /// <param name="envelopeData">Returns explanation data</param>
        /// <returns>The exploded 2D figure</returns>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            // The axis marker has no exploded form, and this returns null rather than an empty
            // list. Callers must allow for null.
            return null;
        }

        /// <summary>
        /// This function moves the object by the specified amount.
        /// </summary>
        /// <param name="vector">Vector to move</param>
        public override void Move(ValleLia.Math.Point vector)
        {
            // Only the base point moves. The axis directions stay the same under translation.
            this.BasePoint += vector;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This function rotates the object by the specified conversion matrix.
        /// </summary>
        /// <param name="mat">Conversion matrix</param>
        public override void Rotate(Matrix mat)
        {
            this.BasePoint *= mat;
            this.XVector *= mat;
            this.YVector *= mat;
            this.ZVector *= mat;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This function scales the object appropriately.
        /// </summary>
        /// <param name="scale">Scale factor</param>
        public override void Scale(double scale)
        {
            // Scaling moves the base point only. Both the axis directions and the Length stay the
            // same, so the marker keeps its size.
            this.BasePoint *= scale;
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This function reverses the list of control points in the specified coordinate axis direction.
        /// </summary>
        /// <param name="x">True to reverse in the X-coordinate axis direction</param>
        /// <param name="y">True to reverse in the Y-coordinate axis direction</param>
        /// <param name="z">True to reverse in the Z-coordinate axis direction</param>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] bool x, [MarshalAs(UnmanagedType.U1)] bool y, [MarshalAs(UnmanagedType.U1)] bool z)
        {
            this.BasePoint.Reverse(x, y, z);
            this.XVector.Reverse(x, y, z);
            this.YVector.Reverse(x, y, z);
            this.ZVector.Reverse(x, y, z);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns the boundary box.
        /// </summary>
        /// <returns>The boundary box</returns>
        public override Box GetBoundingBox()
        {
            // The box has zero size, centred on the base point and oriented by the Z and X
            // vectors. The marker therefore adds only a point to any extents.
            Box result = default(Box);
            result.Width = 0;
            result.Height = 0;
            result.Depth = 0;
            result.Center = this.BasePoint;
            result.Normal = this.ZVector;
            result.Vector = this.XVector;
            return result;
        }

        /// <summary>
        /// This routine reads an object parameter.
        /// </summary>
        /// <param name="targetName">The name of the object to read</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void GetParameter(string targetName, SettingsProvider parameter)
        {
            // Length, HideCharacter and the colours are not exchanged as parameters. Only the
            // position and the three axis vectors are.
            parameter.SetValue(targetName + "BasePoint", this.BasePoint);
            parameter.SetValue(targetName + "XVector", this.XVector);
            parameter.SetValue(targetName + "YVector", this.YVector);
            parameter.SetValue(targetName + "ZVector", this.ZVector);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This routine writes an object parameter.
        /// </summary>
        /// <param name="targetName">The name of the object to write</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "BasePoint", ref this.BasePoint);
            parameter.GetValue(targetName + "XVector", ref this.XVector);
            parameter.GetValue(targetName + "YVector", ref this.YVector);
            parameter.GetValue(targetName + "ZVector", ref this.ZVector);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// This function gets the parameter of the origin of reference for parametric movement in the specified object.
        /// </summary>
        /// <param name="targetName">The name of the object to read</param>
        /// <param name="parameter">Objects that read and write parameters</param>
        public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "BasePoint", this.BasePoint);
            System.GC.KeepAlive(this);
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
            // The axis marker has no pen, hatch or CG colour. Every style getter returns 0 and
            // every setter ignores its value.
            return 0;
        }

        /// <summary>
        /// Get the pen width of the object.
        /// </summary>
        /// <returns>Pen Width</returns>
        public override Int16 GetPenWidth()
        {
            return 0;
        }

        /// <summary>
        /// Get the pen pattern of the object.
        /// </summary>
        /// <returns>Pen Pattern</returns>
        public override Int16 GetPenPattern()
        {
            return 0;
        }

        /// <summary>
        /// Get the hatch style of the object.
        /// </summary>
        /// <returns>Hatch Style</returns>
        public override Int16 GetHatchStyle()
        {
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
            return 0;
        }

        /// <summary>
        /// Set the pen color of the object.
        /// </summary>
        /// <param name="penColor">Pen Color</param>
        public override void SetPenColor(Int16 penColor)
        {
            // Nothing
        }

        /// <summary>
        /// Set the pen width of the object.
        /// </summary>
        /// <param name="penWidth">Pen Width</param>
        public override void SetPenWidth(Int16 penWidth)
        {
            // Nothing
        }

        /// <summary>
        /// Set the pen pattern of the object.
        /// </summary>
        /// <param name="penPattern">Pen Pattern</param>
        public override void SetPenPattern(Int16 penPattern)
        {
            // Nothing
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
            // Nothing
        }

        /// <summary>
        /// Returns the start point of a line or the center point reference.
        /// </summary>
        /// <returns>Start point or Center point</returns>
        public override ValleLia.Math.Point GetBasePoint()
        {
            return this.BasePoint;
        }
    }
}
