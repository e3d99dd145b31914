/*
 * Models a 3D steel bracket as a local frame plus a set of sizes. The frame is BasePoint, Normal,
 * Vector and a derived YVector. Five parts are built on demand from those fields: three L-section
 * members (horizontal, vertical and a diagonal brace between them) and two flat plates. Drawing,
 * hidden-line, shading, 2D explode, snap points and meshing all rebuild the five parts and pass
 * the call to each in the fixed order H, V, D, flat H, flat V. Nothing derived is cached, so a
 * field edit shows up on the next call, but every call allocates new parts. Persistence, parameter
 * exchange, copy and comparison each walk the same field set by key name, so a new field must be
 * added to all of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Data;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;
using static ValleLia.Application;
using Matrix = ValleLia.Math.Matrix;

namespace ValleLia.Primitives
{
    /// <summary>
    /// The bracket keeps no per-part state; Width spans along Vector, Height spans against Normal,
    /// and the A/B sizes describe the legs shared by all five parts.
    /// </summary>
    [Serializable()]
    public class SteelBracket : Primitive
    {
        /// <summary>
        /// PenColor doubles as a palette index: Read uses it to derive CGColor when no stored
        /// CGColor is found, so it must be read first.
        /// </summary>
        public short PenColor;
        public short PenWidth;
        public short PenPattern;
        public short HatchStyle;
        public float HatchPitch;
        public short HatchWidth;
        public UInt32 CGColor; //　レンダリング色
        public Math.Point BasePoint; // 基準点
        /// <summary>
        /// Normal is the out-of-plane axis of the frame; the vertical member and the bounding box
        /// extend from BasePoint in the -Normal direction by Height.
        /// </summary>
        public Math.Point Normal;
        /// <summary>
        /// Vector is the in-plane axis the horizontal member runs along for Width; both axes are
        /// stored as given and are not normalised here.
        /// </summary>
        public Math.Point Vector;

        /// <summary>
        /// The third frame axis, always returned at unit length from the cross product of Normal
        /// and Vector, so its sign depends on the operand order; every part getter flips it
        /// according to ReverseAxis.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point v1 = Math.Point.Cross(this.Normal, this.Vector);
                Math.Point ret = v1.UnitVector();
                // KeepAlive only keeps this instance reachable up to this point and has no effect
                // on the returned vector.
                GC.KeepAlive(this);
                return ret;
            }
        }

        public double Width;
        public double Height;
        /// <summary>
        /// SteelHeightA/B and SteelThicknessA/B are copied unchanged into every L part and reduced
        /// into the plate sizes; Scale, Read, Write and IsNear treat all four alike.
        /// </summary>
        public double SteelHeightA;
        public double SteelHeightB;
        public double SteelThicknessA;
        public double SteelThicknessB;
        public bool HaveBrokenLine;
        /// <summary>
        /// ReverseAxis selects the mirrored orientation of every part; Reverse toggles it whenever
        /// any axis is mirrored.
        /// </summary>
        public bool ReverseAxis;

        /// <summary>
        /// Builds the horizontal L member fresh on each access, with its length (Depth) set to the
        /// full Width.
        /// </summary>
        public SteelOfLType SteelOfLTypeH
        {
            get
            {
                SteelOfLType st = new SteelOfLType();
                st.PenColor = this.PenColor;
                st.PenWidth = this.PenWidth;
                st.PenPattern = this.PenPattern;
                st.Paint = this.Paint;
                st.HatchStyle = this.HatchStyle;
                st.HatchPitch = this.HatchPitch;
                st.HatchWidth = this.HatchWidth;
                st.CGColor = this.CGColor;
                st.HaveBrokenLine = this.HaveBrokenLine;
                st.HeightA = this.SteelHeightA;
                st.HeightB = this.SteelHeightB;
                st.ThicknessA = this.SteelThicknessA;
                st.ThicknessB = this.SteelThicknessB;
                st.Depth = this.Width;
                // Centres the member on the span: with Width 200 the base lands 100 along Vector
                // from BasePoint.
                Math.Point v1 = this.Vector * (this.Width * 0.5);
                Math.Point v2 = BasePoint + v1;
                st.BasePoint = v2;
                // The normal form points the part back along -Vector with -YVector and mitres its
                // upper end at 45 degrees; the reversed form flips both axes and moves the mitre
                // to the lower end. Only one end's cut is set in each branch.
                if (!this.ReverseAxis)
                {
                    st.Normal = -this.Vector;
                    st.Vector = -this.YVector;
                    st.CutTypeOfUpper = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfUpper = 45;
                }
                else
                {
                    st.Normal = this.Vector;
                    st.Vector = this.YVector;
                    st.CutTypeOfLower = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfLower = 45;
                }
                return st;
            }
        } // SteelOfLTypeH

        /// <summary>
        /// Builds the vertical L member; its length is Height and it hangs from BasePoint against
        /// Normal.
        /// </summary>
        public SteelOfLType SteelOfLTypeV
        {
            get
            {
                SteelOfLType st = new SteelOfLType();
                st.PenColor = this.PenColor;
                st.PenWidth = this.PenWidth;
                st.PenPattern = this.PenPattern;
                st.Paint = this.Paint;
                st.HatchStyle = this.HatchStyle;
                st.HatchPitch = this.HatchPitch;
                st.HatchWidth = this.HatchWidth;
                st.CGColor = this.CGColor;
                st.HaveBrokenLine = this.HaveBrokenLine;
                st.HeightA = this.SteelHeightA;
                st.HeightB = this.SteelHeightB;
                st.ThicknessA = this.SteelThicknessA;
                st.ThicknessB = this.SteelThicknessB;
                st.Depth = this.Height;
                // Centres it on the vertical span: with Height 300 the base sits 150 against
                // Normal from BasePoint.
                Math.Point v1 = this.Normal * (this.Height * 0.5);
                Math.Point v2 = BasePoint - v1;
                st.BasePoint = v2;
                // This mirrors the horizontal getter: here the unreversed case mitres the lower
                // end, and the reversed case the upper end, at 45 degrees.
                if (!this.ReverseAxis)
                {
                    st.Normal = -this.Normal;
                    st.Vector = -this.YVector;
                    st.CutTypeOfLower = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfLower = 45;
                }
                else
                {
                    st.Normal = this.Normal;
                    st.Vector = this.YVector;
                    st.CutTypeOfUpper = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfUpper = 45;
                }
                return st;
            }
        } // SteelOfLTypeV

        /// <summary>
        /// Builds the diagonal brace between the far end of the horizontal member and the foot of
        /// the vertical one, with both end cut angles taken from the brace direction.
        /// </summary>
        public SteelOfLType SteelOfLTypeD
        {
            get
            {
                SteelOfLType st = new SteelOfLType();
                st.PenColor = this.PenColor;
                st.PenWidth = this.PenWidth;
                st.PenPattern = this.PenPattern;
                st.Paint = this.Paint;
                st.HatchStyle = this.HatchStyle;
                st.HatchPitch = this.HatchPitch;
                st.HatchWidth = this.HatchWidth;
                st.CGColor = this.CGColor;
                st.HaveBrokenLine = this.HaveBrokenLine;
                st.HeightA = this.SteelHeightA;
                st.HeightB = this.SteelHeightB;
                st.ThicknessA = this.SteelThicknessA;
                st.ThicknessB = this.SteelThicknessB;
                Math.Point va = this.BasePoint;
                Math.Point vb = this.Normal * this.SteelHeightA;
                Math.Point vc = this.Vector * this.Width;
                // vd is the brace's upper end: Width along Vector from BasePoint, then dropped by
                // SteelHeightA against Normal so it meets below the horizontal leg.
                Math.Point vd = va + vc - vb;
                Math.Point ve = this.Vector * this.SteelHeightA;
                Math.Point vf = this.Normal * this.Height;
                // vr1 is the lower end: Height against Normal from BasePoint, then moved
                // SteelHeightA along Vector so it clears the vertical leg.
                Math.Point vr1 = va - vf + ve;
                // cax and cay are the Point.Valvavan results of the end-to-end difference with
                // Vector and with Normal; only these two feed the cut angles below.
                double cax = Math.Point.Valvavan(vd - vr1, this.Vector);
                double cay = Math.Point.Valvavan(vd - vr1, this.Normal);
                // Depth and the midpoint base are set before the branch because both orientations
                // share them.
                st.Depth = vd.Distance(vr1);
                Math.Point vr2 = (vr1 + vd) * 0.5;
                st.BasePoint = vr2;
                // Each cut angle is the absolute Atan2 result (0 to pi) converted with
                // Angle.ToDegree, and the two ends use the arguments in swapped order. With cay 0
                // and cax positive, one end gets 0 and the other pi/2 before conversion; with cax
                // equal to cay and positive, both ends get pi/4.
                if (!this.ReverseAxis)
                {
                    Math.Line va3 = new Math.Line(vd, vr1);
                    // The brace normal is the negated Line(vd, vr1).Vector here and the unnegated
                    // one in the reversed branch; the side vector is the unit cross product with
                    // this.Vector, negated only in this branch.
                    st.Normal = -va3.Vector;
                    Math.Point vb3 = -st.Normal;
                    Math.Point vc3 = Math.Point.Cross(this.Vector, vb3);
                    st.Vector = -vc3.UnitVector();
                    st.CutTypeOfLower = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfLower = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(cay, cax)));
                    st.CutTypeOfUpper = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfUpper = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(cax, cay)));
                }
                else
                {
                    Math.Line va3 = new Math.Line(vd, vr1);
                    st.Normal = va3.Vector;
                    Math.Point vb3 = Math.Point.Cross(this.Vector, st.Normal);
                    st.Vector = vb3.UnitVector();
                    // In the reversed form the two angle formulas swap ends, so upper and lower
                    // cuts trade places with the unreversed case.
                    st.CutTypeOfUpper = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfUpper = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(cay, cax)));
                    st.CutTypeOfLower = SteelOfLType.CutTypeFlag.Bottom;
                    st.CutAngleOfLower = Angle.ToDegree(System.Math.Abs(System.Math.Atan2(cax, cay)));
                }
                return st;
            }
        } // SteelOfLTypeD

        /// <summary>
        /// Builds the flat plate at the horizontal end; its size is the inside of the L legs. For
        /// example, SteelHeightB 50 with SteelThicknessB 6 gives Width 44, and SteelHeightA 50 with
        /// SteelThicknessA 6 gives Depth 44.
        /// </summary>
        public SteelOfFlatType SteelOfFlatTypeH
        {
            get
            {
                SteelOfFlatType st = new SteelOfFlatType();
                st.PenColor = this.PenColor;
                st.PenWidth = this.PenWidth;
                st.PenPattern = this.PenPattern;
                st.Paint = this.Paint;
                st.HatchStyle = this.HatchStyle;
                st.HatchPitch = this.HatchPitch;
                st.HatchWidth = this.HatchWidth;
                st.CGColor = this.CGColor;
                st.Width = SteelHeightB - this.SteelThicknessB;
                st.Depth = SteelHeightA - this.SteelThicknessA;
                st.Thickness = this.SteelThicknessA;
                // Normal and Vector of the plate are the same in both orientations; only the side
                // of YVector its base is offset to changes.
                st.Normal = this.Normal;
                st.Vector = -this.YVector;
                if (!this.ReverseAxis)
                {
                    // The plate centre sits Width along Vector and half of (thickness + height)
                    // into each leg. With 6 and 50 that is 28 against Normal and 28 against
                    // YVector, or 28 along YVector when reversed.
                    Math.Point v6 = this.Normal * (this.SteelThicknessA + this.SteelHeightA) * 0.5;
                    Math.Point v5 = this.YVector * (this.SteelThicknessB + this.SteelHeightB) * 0.5;
                    Math.Point v4 = this.Vector * this.Width;
                    Math.Point v3 = this.BasePoint + v4 - v5 - v6;
                    st.BasePoint = v3;
                }
                else
                {
                    Math.Point v2 = this.Normal * (this.SteelThicknessA + this.SteelHeightA) * 0.5;
                    Math.Point v1 = this.YVector * (this.SteelThicknessB + this.SteelHeightB) * 0.5;
                    Math.Point v0 = this.Vector * this.Width;
                    Math.Point vr = this.BasePoint + v0 + v1 - v2;
                    st.BasePoint = vr;
                }
                return st;
            }
        } // SteelOfFlatTypeH

        /// <summary>
        /// Builds the flat plate at the foot of the vertical member, with the plate normal along
        /// this.Vector, using the same inside-leg sizes as the horizontal plate.
        /// </summary>
        public SteelOfFlatType SteelOfFlatTypeV
        {
            get
            {
                SteelOfFlatType st = new SteelOfFlatType();
                st.PenColor = this.PenColor;
                st.PenWidth = this.PenWidth;
                st.PenPattern = this.PenPattern;
                st.Paint = this.Paint;
                st.HatchStyle = this.HatchStyle;
                st.HatchPitch = this.HatchPitch;
                st.HatchWidth = this.HatchWidth;
                st.CGColor = this.CGColor;
                st.Width = SteelHeightB - this.SteelThicknessB;
                st.Depth = SteelHeightA - this.SteelThicknessA;
                st.Thickness = this.SteelThicknessA;
                st.Normal = this.Vector;
                st.Vector = -this.YVector;
                if (!this.ReverseAxis)
                {
                    // The base is Height against Normal (the bottom of the vertical span), then
                    // half of (thickness + height) along Vector, and half of the B sizes to the
                    // side chosen by ReverseAxis.
                    Math.Point v6 = this.Normal * this.Height;
                    Math.Point v5 = this.YVector * (this.SteelThicknessB + this.SteelHeightB) * 0.5;
                    Math.Point v4 = this.Vector * (this.SteelThicknessA + this.SteelHeightA) * 0.5;
                    Math.Point v3 = this.BasePoint + v4 - v5 - v6;
                    st.BasePoint = v3;
                }
                else
                {
                    Math.Point v2 = this.Normal * this.Height;
                    Math.Point v1 = this.YVector * (this.SteelThicknessB + this.SteelHeightB) * 0.5;
                    Math.Point v0 = this.Vector * (this.SteelThicknessA + this.SteelHeightA) * 0.5;
                    Math.Point vr = this.BasePoint + v0 + v1 - v2;
                    st.BasePoint = vr;
                }
                return st;
            }
        } // SteelOfFlatTypeV

        public override bool Is2D
        {
            // U1 marshals the bool as a single byte for unmanaged callers; the bracket always
            // reports itself as 3D.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Clone relies on Copy for every field, so a field missing from Copy is also missing from
        /// clones.
        /// </summary>
        public override Primitive Clone()
        {
            SteelBracket Clone = new SteelBracket();
            Clone.Copy(this);
            return Clone;
        }

        public override void Copy(Primitive sourcePrimitive)
        {
            // Base fields are copied first; if the source is not a SteelBracket, only those base
            // fields change and the bracket's own fields keep their values.
            base.Copy(sourcePrimitive);
            SteelBracket source = sourcePrimitive as SteelBracket;
            if (source != null)
            {
                this.PenColor = source.PenColor;
                this.PenWidth = source.PenWidth;
                this.PenPattern = source.PenPattern;
                this.HatchStyle = source.HatchStyle;
                this.HatchPitch = source.HatchPitch;
                this.HatchWidth = source.HatchWidth;
                this.CGColor = source.CGColor;
                this.BasePoint = source.BasePoint;
                this.Vector = source.Vector;
                this.Normal = source.Normal;
                this.Width = source.Width;
                this.Height = source.Height;
                this.SteelHeightA = source.SteelHeightA;
                this.SteelHeightB = source.SteelHeightB;
                this.SteelThicknessA = source.SteelThicknessA;
                this.SteelThicknessB = source.SteelThicknessB;
                this.ReverseAxis = source.ReverseAxis;
                this.HaveBrokenLine = source.HaveBrokenLine;
            }
        }

        /// <summary>
        /// Reads each field under key plus the field name; the names must match those in Write for
        /// a round trip to restore the bracket.
        /// </summary>
        public override void Read(DictionaryReader reader, String key)
        {
            base.Read(reader, key);
            reader.ReadInt16(key + "PenColor", ref this.PenColor);
            reader.ReadInt16(key + "PenWidth", ref this.PenWidth);
            reader.ReadInt16(key + "PenPattern", ref this.PenPattern);
            reader.ReadInt16(key + "HatchStyle", ref this.HatchStyle);
            reader.ReadSingle(key + "HatchPitch", ref this.HatchPitch);
            reader.ReadInt16(key + "HatchWidth", ref this.HatchWidth);
            // When no CGColor entry can be read, the colour falls back to the ARGB value of the
            // palette entry at PenColor, or to 0 if that index is not enabled. This is why
            // PenColor is read above.
            if (!reader.ReadUInt32(key + "CGColor", ref this.CGColor))
            {
                if (Application.Colors.IsEnableIndex(this.PenColor))
                {
                    this.CGColor = (UInt32)Application.Colors[this.PenColor].Color.ToArgb();
                }
                else
                {
                    this.CGColor = 0;
                }
            }
            reader.ReadPoint(key + "BasePoint", ref this.BasePoint);
            reader.ReadVector(key + "Vector", ref this.Vector);
            reader.ReadVector(key + "Normal", ref this.Normal);
            reader.ReadDouble(key + "Width", ref Width);
            reader.ReadDouble(key + "Height", ref Height);
            reader.ReadDouble(key + "SteelHeightA", ref SteelHeightA);
            reader.ReadDouble(key + "SteelHeightB", ref SteelHeightB);
            reader.ReadDouble(key + "SteelThicknessA", ref SteelThicknessA);
            reader.ReadDouble(key + "SteelThicknessB", ref SteelThicknessB);
            reader.ReadBoolean(key + "ReverseAxis", ref ReverseAxis);
            reader.ReadBoolean(key + "HaveBrokenLine", ref HaveBrokenLine);
        }

        /// <summary>
        /// Writes every field, including CGColor, under the same key names Read expects. The local
        /// copies only shadow the field names and do not change what is written.
        /// </summary>
        public override void Write(DictionaryWriter writer, String key)
        {
            base.Write(writer, key);
            Int16 @PenColor = this.PenColor;
            writer.WriteInt16(key + "PenColor", @PenColor);
            Int16 @PenWidth = this.PenWidth;
            writer.WriteInt16(key + "PenWidth", @PenWidth);
            Int16 @PenPattern = this.PenPattern;
            writer.WriteInt16(key + "PenPattern", @PenPattern);
            Int16 @HatchStyle = this.HatchStyle;
            writer.WriteInt16(key + "HatchStyle", @HatchStyle);
            Single @HatchPitch = this.HatchPitch;
            writer.WriteSingle(key + "HatchPitch", @HatchPitch);
            Int16 HatchWidth = this.HatchWidth;
            writer.WriteInt16(key + "HatchWidth", HatchWidth);
            UInt32 @CGColor = this.CGColor;
            writer.WriteUInt32(key + "CGColor", @CGColor);
            writer.WritePoint(key + "BasePoint", this.BasePoint);
            writer.WriteVector(key + "Vector", this.Vector);
            writer.WriteVector(key + "Normal", this.Normal);
            double Width = this.Width;
            writer.WriteDouble(key + "Width", Width);
            double Height = this.Height;
            writer.WriteDouble(key + "Height", Height);
            double SteelHeightA = this.SteelHeightA;
            writer.WriteDouble(key + "SteelHeightA", SteelHeightA);
            double SteelHeightB = this.SteelHeightB;
            writer.WriteDouble(key + "SteelHeightB", SteelHeightB);
            double SteelThicknessA = this.SteelThicknessA;
            writer.WriteDouble(key + "SteelThicknessA", SteelThicknessA);
            double SteelThicknessB = this.SteelThicknessB;
            writer.WriteDouble(key + "SteelThicknessB", SteelThicknessB);
            Boolean ReverseAxis = this.ReverseAxis;
            writer.WriteBoolean(key + "ReverseAxis", ReverseAxis);
            Boolean HaveBrokenLine = this.HaveBrokenLine;
            writer.WriteBoolean(key + "HaveBrokenLine", HaveBrokenLine);
        }

        /// <summary>
        /// All five part getters run on each call and build new objects, so this and the sibling
        /// delegations cost five part constructions per call.
        /// </summary>
        public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
        {
            this.SteelOfLTypeH.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            this.SteelOfLTypeV.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            this.SteelOfLTypeD.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            this.SteelOfFlatTypeH.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            this.SteelOfFlatTypeV.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
        }

        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            this.SteelOfLTypeH.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            this.SteelOfLTypeV.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            this.SteelOfLTypeD.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            this.SteelOfFlatTypeH.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            this.SteelOfFlatTypeV.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
        }

        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            this.SteelOfLTypeH.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
            this.SteelOfLTypeV.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
            this.SteelOfLTypeD.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
            this.SteelOfFlatTypeH.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
            this.SteelOfFlatTypeV.AddShadingItemsToShadingEntity(shadingEntity, createSettings);
        }

        /// <summary>
        /// Concatenates the 2D primitives of the five parts in getter order; a part that yields
        /// nothing contributes nothing, and the result can be empty.
        /// </summary>
        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
        {
            PrimitiveList retPrimitiveList = new PrimitiveList();
            {
                foreach (var v in this.SteelOfLTypeH.Explode2D(explode2DSettings, envelopeData))
                {
                    retPrimitiveList.Add(v);
                }
            }
            {
                foreach (var v in this.SteelOfLTypeV.Explode2D(explode2DSettings, envelopeData))
                {
                    retPrimitiveList.Add(v);
                }
            }
            {
                foreach (var v in this.SteelOfLTypeD.Explode2D(explode2DSettings, envelopeData))
                {
                    retPrimitiveList.Add(v);
                }
            }
            {
                foreach (var v in this.SteelOfFlatTypeH.Explode2D(explode2DSettings, envelopeData))
                {
                    retPrimitiveList.Add(v);
                }
            }
            {
                foreach (var v in this.SteelOfFlatTypeV.Explode2D(explode2DSettings, envelopeData))
                {
                    retPrimitiveList.Add(v);
                }
            }
            return retPrimitiveList;
        }
        public override void AddSearchPoints(SearchPoints searchPoints, IDrawingSurface drawingSurface)
        {
            this.SteelOfLTypeH.AddSearchPoints(searchPoints, drawingSurface);
            this.SteelOfLTypeV.AddSearchPoints(searchPoints, drawingSurface);
            this.SteelOfLTypeD.AddSearchPoints(searchPoints, drawingSurface);
            this.SteelOfFlatTypeH.AddSearchPoints(searchPoints, drawingSurface);
            this.SteelOfFlatTypeV.AddSearchPoints(searchPoints, drawingSurface);
        }

        /// <summary>
        /// Only the base point moves; directions and sizes stay as they are, so all parts shift
        /// together.
        /// </summary>
        public override void Move(Math.Point vector)
        {
            this.BasePoint += vector;
        }

        /// <summary>
        /// Only the point and the two stored axes are transformed; YVector is recomputed from them
        /// on demand, and sizes stay as they are.
        /// </summary>
        public override void Rotate(Matrix mat)
        {
            this.BasePoint *= mat;
            this.Normal *= mat;
            this.Vector *= mat;
        }

        /// <summary>
        /// The base point is multiplied by the factor along with all six lengths; the directions
        /// and the hatch and pen settings stay unchanged.
        /// </summary>
        public override void Scale(Double scale)
        {
            this.BasePoint *= scale;
            this.Width *= scale;
            this.Height *= scale;
            this.SteelHeightA *= scale;
            this.SteelHeightB *= scale;
            this.SteelThicknessA *= scale;
            this.SteelThicknessB *= scale;
        }

        /// <summary>
        /// Mirrors the frame along the flagged axes and toggles ReverseAxis once per call. All
        /// three flags together still toggle it only once, so two mirror calls restore the original
        /// flag. With no flag set, nothing changes.
        /// </summary>
        public override void Reverse([MarshalAs(UnmanagedType.U1)] Boolean x, [MarshalAs(UnmanagedType.U1)] Boolean y, [MarshalAs(UnmanagedType.U1)] Boolean z)
        {
            if (x || y || z)
            {
                this.BasePoint.Reverse(x, y, z);
                this.Vector.Reverse(x, y, z);
                this.Normal.Reverse(x, y, z);
                Int32 @ReverseAxis;
                if (this.ReverseAxis)
                {
                    @ReverseAxis = 0;
                }
                else
                {
                    @ReverseAxis = 1;
                }
                this.ReverseAxis = Convert.ToBoolean(@ReverseAxis);
            }
        }

        /// <summary>
        /// Returns a box of Width by SteelHeightB by Height using the bracket's own axes. Its
        /// Center is offset half the Width along Vector and half of SteelHeightB against YVector,
        /// but the full Height against Normal. For example, 200, 50 and 300 give offsets of 100, 25
        /// and 300.
        /// </summary>
        public override Box GetBoundingBox()
        {
            Box ret = new Box();
            ret.Width = this.Width;
            ret.Height = this.SteelHeightB;
            double v0 = this.Height;
            ret.Depth = v0;
            Math.Point v1 = this.Normal * v0;
            Math.Point v2 = this.YVector * (this.SteelHeightB * 0.5);
            Math.Point v3 = this.Vector * (this.Width * 0.5);
            Math.Point v4 = this.BasePoint + v3 - v2 - v1;
            ret.Center = v4;
            ret.Normal = this.Normal;
            ret.Vector = this.Vector;
            return ret;
        }

        /// <summary>
        /// Appends the vertex and face lists of the five part meshes in getter order, with each
        /// part's mesh built from the same divide settings.
        /// </summary>
        public override Math.Mesh CreateMesh(DivideSetting divideSetting)
        {
            Math.Mesh retMesh = new Math.Mesh();
            {
                Math.Mesh aMesh = this.SteelOfLTypeH.CreateMesh(divideSetting);
                retMesh.Vertexs.AddRange(aMesh.Vertexs);
                retMesh.Faces.AddRange(aMesh.Faces);
            }
            {
                Math.Mesh aMesh = this.SteelOfLTypeV.CreateMesh(divideSetting);
                retMesh.Vertexs.AddRange(aMesh.Vertexs);
                retMesh.Faces.AddRange(aMesh.Faces);
            }
            {
                Math.Mesh aMesh = this.SteelOfLTypeD.CreateMesh(divideSetting);
                retMesh.Vertexs.AddRange(aMesh.Vertexs);
                retMesh.Faces.AddRange(aMesh.Faces);
            }
            {
                Math.Mesh aMesh = this.SteelOfFlatTypeH.CreateMesh(divideSetting);
                retMesh.Vertexs.AddRange(aMesh.Vertexs);
                retMesh.Faces.AddRange(aMesh.Faces);
            }
            {
                Math.Mesh aMesh = this.SteelOfFlatTypeV.CreateMesh(divideSetting);
                retMesh.Vertexs.AddRange(aMesh.Vertexs);
                retMesh.Faces.AddRange(aMesh.Faces);
            }
            return retMesh;
        } // CreateMesh

        /// <summary>
        /// Publishes every persistent field under targetName plus its name; SetParameter reads back
        /// the same keys by ref, so the two lists must stay paired.
        /// </summary>
        public override void GetParameter(String targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "PenColor", this.PenColor);
            parameter.SetValue(targetName + "PenWidth", this.PenWidth);
            parameter.SetValue(targetName + "PenPattern", this.PenPattern);
            parameter.SetValue(targetName + "HatchStyle", this.HatchStyle);
            parameter.SetValue(targetName + "HatchPitch", this.HatchPitch);
            parameter.SetValue(targetName + "HatchWidth", this.HatchWidth);
            parameter.SetValue(targetName + "CGColor", this.CGColor);
            parameter.SetValue(targetName + "BasePoint", this.BasePoint);
            parameter.SetValue(targetName + "Normal", this.Normal);
            parameter.SetValue(targetName + "Vector", this.Vector);
            parameter.SetValue(targetName + "Width", Width);
            parameter.SetValue(targetName + "Height", Height);
            parameter.SetValue(targetName + "SteelHeightA", SteelHeightA);
            parameter.SetValue(targetName + "SteelHeightB", SteelHeightB);
            parameter.SetValue(targetName + "SteelThicknessA", SteelThicknessA);
            parameter.SetValue(targetName + "SteelThicknessB", SteelThicknessB);
            parameter.SetValue(targetName + "ReverseAxis", ReverseAxis);
            parameter.SetValue(targetName + "HaveBrokenLine", HaveBrokenLine);
        }

        public override void SetParameter(String targetName, SettingsProvider parameter)
        {
            parameter.GetValue(targetName + "PenColor", ref this.PenColor);
            parameter.GetValue(targetName + "PenWidth", ref this.PenWidth);
            parameter.GetValue(targetName + "PenPattern", ref this.PenPattern);
            parameter.GetValue(targetName + "HatchStyle", ref this.HatchStyle);
            parameter.GetValue(targetName + "HatchPitch", ref this.HatchPitch);
            parameter.GetValue(targetName + "HatchWidth", ref this.HatchWidth);
            parameter.GetValue(targetName + "CGColor", ref this.CGColor);
            parameter.GetValue(targetName + "BasePoint", ref this.BasePoint);
            parameter.GetValue(targetName + "Normal", ref this.Normal);
            parameter.GetValue(targetName + "Vector", ref this.Vector);
            parameter.GetValue(targetName + "Width", ref Width);
            parameter.GetValue(targetName + "Height", ref Height);
            parameter.GetValue(targetName + "SteelHeightA", ref SteelHeightA);
            parameter.GetValue(targetName + "SteelHeightB", ref SteelHeightB);
            parameter.GetValue(targetName + "SteelThicknessA", ref SteelThicknessA);
            parameter.GetValue(targetName + "SteelThicknessB", ref SteelThicknessB);
            parameter.GetValue(targetName + "ReverseAxis", ref ReverseAxis);
            parameter.GetValue(targetName + "HaveBrokenLine", ref HaveBrokenLine);
        }

        /// <summary>
        /// Only BasePoint is exposed as a parametric point; the axes and sizes are not.
        /// </summary>
        public override void GetParametricPointParameter(String targetName, SettingsProvider parameter)
        {
            parameter.SetValue(targetName + "BasePoint", BasePoint);
        }

        public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, ParameterAxis axis, String targetName, SettingsProvider parameter)
        {
            // The candidate axes are passed in the order Vector, YVector, Normal. An X result
            // exposes Width, a Z result exposes Height, and any other result sets nothing.
            var vectorAxis = new Math.Point[] { this.Vector, this.YVector, this.Normal, };
            ParameterAxis v = GetNearAxis(axis, vectorBaseAxis, vectorAxis);
            switch (v)
            {
                case ParameterAxis.X:
                    {
                        double sel = this.Width;
                        parameter.SetValue(targetName + "Width", sel);
                        break;
                    }
                case ParameterAxis.Z:
                    {
                        double sel = this.Height;
                        parameter.SetValue(targetName + "Height", sel);
                        break;
                    }
            }
        }

        /// <summary>
        /// The style getters and setters below read and store the fields as given, with no range
        /// check; PenColor is checked against the palette only in Read's fallback.
        /// </summary>
        public override Int16 GetPenColor()
        {
            return this.PenColor;
        }

        public override Int16 GetPenWidth()
        {
            return this.PenWidth;
        }

        public override Int16 GetPenPattern()
        {
            return this.PenPattern;
        }

        public override Int16 GetHatchStyle()
        {
            return this.HatchStyle;
        }

        public override Single GetHatchPitch()
        {
            return this.HatchPitch;
        }

        public override Int16 GetHatchWidth()
        {
            return this.HatchWidth;
        }

        public override UInt32 GetCGColor()
        {
            return this.CGColor;
        }

        public override void SetPenColor(Int16 penColor)
        {
            this.PenColor = penColor;
        }

        public override void SetPenWidth(Int16 penWidth)
        {
            this.PenWidth = penWidth;
        }

        public override void SetPenPattern(Int16 penPattern)
        {
            this.PenPattern = penPattern;
        }

        public override void SetHatchStyle(Int16 hatchStyle)
        {
            this.HatchStyle = hatchStyle;
        }

        public override void SetHatchPitch(Single hatchPitch)
        {
            this.HatchPitch = hatchPitch;
        }

        public override void SetHatchWidth(Int16 hatchWidth)
        {
            this.HatchWidth = hatchWidth;
        }

        public override void SetCGColor(UInt32 cgColor)
        {
            this.CGColor = cgColor;
        }

        /// <summary>
        /// Reports a surface-model shape when any of the six sizes is below 0.1, which includes
        /// zero and negative values. For example, Width 0.05 returns true at the first test,
        /// without checking the rest.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsIfcSurfaceModelShape()
        {
            if (this.Width < 0.1) return true;
            if (this.Height < 0.1) return true;
            if (this.SteelHeightA < 0.1) return true;
            if (this.SteelHeightB < 0.1) return true;
            if (this.SteelThicknessA < 0.1) return true;
            if (this.SteelThicknessB < 0.1) return true;
            return false;
        }

        public override Math.Point GetBasePoint()
        {
            return this.BasePoint;
        }

        /// <summary>
        /// Two brackets are near when the type matches, the base point and both axes are within
        /// epsilon, the six sizes are within epsilon, and ReverseAxis is equal. Pen, hatch, colour
        /// and HaveBrokenLine are not compared, and a null or non-bracket argument gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override Boolean IsNear(Primitive primitive, Double epsilon)
        {
            SteelBracket source = primitive as SteelBracket;
            if (source == null)
            {
                return false;
            }
            if (!this.BasePoint.IsNear(source.BasePoint, epsilon))
            {
                return false;
            }
            if (!this.Normal.IsNear(source.Normal, epsilon))
            {
                return false;
            }
            if (!this.Vector.IsNear(source.Vector, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.Width, source.Width, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.Height, source.Height, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.SteelHeightA, source.SteelHeightA, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.SteelHeightB, source.SteelHeightB, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.SteelThicknessA, source.SteelThicknessA, epsilon))
            {
                return false;
            }
            if (!Calc.IsNearValue(this.SteelThicknessB, source.SteelThicknessB, epsilon))
            {
                return false;
            }
            Int32 v;
            // ReverseAxis has no tolerance: a mirrored twin with otherwise equal values is not
            // near.
            if (this.ReverseAxis == source.ReverseAxis)
                v = 1;
            else
                v = 0;
            return Convert.ToBoolean(v);
        }
    } // SteelBracket
}
