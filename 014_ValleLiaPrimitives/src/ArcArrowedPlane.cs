/*
 * Draws an arc with an optional edge mark at each end, for shaded, 2D and 3D output. The arc
 * geometry and pen come from the Arc base class, and this class adds a start mark type, an end
 * mark type and one mark size shared by both ends. Each output path first turns a negative sweep
 * into a positive one, adds the arc itself, then builds the two marks through
 * Primitive.ExplodeEdgeMark from a direction vector at each end. Copy, Read, Write and
 * SetParameter all call the base version first and then handle the three mark fields under the
 * same key suffixes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using System.Drawing.Drawing2D;
using ValleLia.Shading;
using Matrix = ValleLia.Math.Matrix;

namespace ValleLia.Primitives
{
    [Serializable()]
    public class ArcArrowedPlane : Arc
    {
        /// <summary>
        /// Kind of mark placed at the arc's S point, built with EdgeMark.Direction.ToStart.
        /// </summary>
        public EdgeMark.Type MarkTypeS;
        /// <summary>
        /// Kind of mark placed at the arc's E point, built with EdgeMark.Direction.ToEnd.
        /// </summary>
        public EdgeMark.Type MarkTypeE;
        /// <summary>
        /// Length, width and diameter shared by both marks; Scale multiplies it along with the
        /// geometry.
        /// </summary>
        public EdgeMark.Size MarkSize;

        public ArcArrowedPlane() : base()
        {
        }

        public override Primitive Clone()
        {
            ArcArrowedPlane destPlimitive = new ArcArrowedPlane();
            // Copy does all the work, so every field set by the base Copy and by this override
            // reaches the new instance.
            destPlimitive.Copy(this);
            return destPlimitive;
        }

        public override void Copy(Primitive sourcePrimitive)
        {
            base.Copy(sourcePrimitive);

            // If the source is a plain Arc or another Primitive, only the base fields are copied
            // and the mark fields keep their current values.
            ArcArrowedPlane p = sourcePrimitive as ArcArrowedPlane;
            if (p != null)
            {
                this.MarkTypeS = p.MarkTypeS;
                this.MarkTypeE = p.MarkTypeE;

                this.MarkSize = p.MarkSize;
            }
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);

            // The keys are the caller's prefix plus fixed suffixes; Write and SetParameter use the
            // same suffixes, so data written here reads back field by field.
            reader.ReadEnum<EdgeMark.Type>(key + "MarkTypeS", ref this.MarkTypeS);
            reader.ReadEnum<EdgeMark.Type>(key + "MarkTypeE", ref this.MarkTypeE);
            reader.ReadSingle(key + "MarkSizeLength", ref this.MarkSize.Length);
            reader.ReadSingle(key + "MarkSizeWidth", ref this.MarkSize.Width);
            reader.ReadSingle(key + "MarkSizeDiameter", ref this.MarkSize.Diameter);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            base.Write(writer, key);

            writer.WriteEnum<EdgeMark.Type>(key + "MarkTypeS", this.MarkTypeS);
            writer.WriteEnum<EdgeMark.Type>(key + "MarkTypeE", this.MarkTypeE);
            writer.WriteSingle(key + "MarkSizeLength", this.MarkSize.Length);
            writer.WriteSingle(key + "MarkSizeWidth", this.MarkSize.Width);
            writer.WriteSingle(key + "MarkSizeDiameter", this.MarkSize.Diameter);
        }

        public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
        {
            // 隠線なし ; no hidden lines
        }

        public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
        {
            // A part that is hidden or not shown adds no shading items at all.
            if (!this.NoneShowPart && !this.HideShowPart)
            {
                ShadingFaceItem afaceItem = new ShadingFaceItem();

                afaceItem.Color = this.CGColor;
                afaceItem.AlphaType = this.ShadingAlphaType;

                ShadingLineItem alineItem = new ShadingLineItem();

                alineItem.Color = this.CGColor;
                alineItem.AlphaType = this.ShadingAlphaType;


                ValleLia.Math.Arc arc = this.Shape;

                double sweep = arc.SweepAngle;
                // A negative sweep is turned into the same angular span with a positive sweep,
                // e.g. start 90 and sweep -30 become start 60 and sweep 30. The mark directions
                // below assume the arc runs from StartAngle by a positive sweep.
                if (sweep < 0)
                {
                    arc.StartAngle = arc.StartAngle + sweep;
                    arc.SweepAngle = -arc.SweepAngle;
                }

                alineItem.AddPrimitive(arc);

                EdgeMark.Size markSize = this.MarkSize;
                    // Mark sizes are divided by the output scale, e.g. Length 10 at Scale 2
                    // becomes 5. A scale of zero gives float infinity rather than an exception.
                    float scale = (float)createSettings.Scale;
                    markSize.Diameter = (float)(markSize.Diameter / scale);
                    markSize.Length = (float)(markSize.Length / scale);
                    markSize.Width = (float)(markSize.Width / scale);
                PrimitiveList plist = new PrimitiveList();

                Math.Point vector = new Math.Point();
                Matrix maxtox;

                // The start mark's direction is -YVector rotated about the arc normal by the start
                // angle.
                maxtox = Matrix.RotationV(arc.Normal, arc.StartAngle);
                vector = -arc.YVector * maxtox;
                Math.Point sPoint = arc.S;

                plist.AddRange(Primitive.ExplodeEdgeMark(this.MarkTypeS, EdgeMark.Direction.ToStart, markSize,
                    sPoint, vector, arc.Normal, this.PenColor, this.PenWidth, this.PenPattern));

                Matrix maxte;

                // The end direction uses the end angle plus 180, so it is reversed compared with
                // the same construction done at the end angle.
                maxte = Matrix.RotationV(arc.Normal, arc.StartAngle + (arc.SweepAngle + 180));
                vector = -arc.YVector * maxte;

                Math.Point ePoint = arc.E;

                plist.AddRange(Primitive.ExplodeEdgeMark(this.MarkTypeE, EdgeMark.Direction.ToEnd, markSize,
                    ePoint, vector, arc.Normal, this.PenColor, this.PenWidth, this.PenPattern));

                // Types are matched exactly with GetType, so subclasses of Line, Arc, Circle or
                // Polyline fall through, and any other type is dropped.
                for (int i = 0; i < plist.Count; i++)
                {
                    Primitive prim = plist[i];

                    if (prim.GetType() == typeof(Line))
                    {
                        Line lin = (Line)prim;
                        alineItem.AddPrimitive(lin.Shape);
                    }
                    else if (prim.GetType() == typeof(Arc))
                    {
                        Arc arc2 = (Arc)prim;
                        alineItem.AddPrimitive(arc2.Shape);
                    }
                    else if (prim.GetType() == typeof(Circle))
                    {
                        Circle cir = (Circle)prim;
                        // Filled circles go to the face item as solid shapes. Unfilled ones are
                        // drawn as outlines.
                        if (cir.ShowPaint)
                        {
                            afaceItem.AddPrimitive(cir.Shape);
                        }
                        else
                        {
                            alineItem.AddPrimitive(cir.Shape);
                        }
                    }
                    else if (prim.GetType() == typeof(Polyline))
                    {
                        Polyline ply = (Polyline)prim;
                        // Only a filled polyline with exactly three points becomes a face
                        // triangle. Any other polyline is drawn as a line, open or closed as it
                        // is.
                        if (ply.ShowPaint && ply.Points.Count == 3)
                        {
                            // The indices are taken from VertexCount before the points are added,
                            // so they point to the three vertices added next. For example, at
                            // VertexCount 6 the triangle is 6, 7, 8.
                            short v0 = (short)(afaceItem.VertexCount);
                            short v1 = (short)(v0 + 1);
                            short v2 = (short)(v0 + 2);

                            afaceItem.AddTriangle(v0, v1, v2);
                            afaceItem.AddVertex(ply.Points);
                        }
                        else
                        {
                            bool close = ply.Closed;

                            alineItem.AddPrimitive(ply.Points, close);
                        }
                    }
                }

                // The line item is added to the entity before the face item.
                shadingEntity.Add(alineItem);
                shadingEntity.Add(afaceItem);
            }
        }

        public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, IDrawingSurface drawingSurface, EnvelopeData envelopeData)
        {
            PrimitiveList plist = new PrimitiveList();

            // An empty list comes back when the part is hidden or not shown, or when only paint is
            // requested.
            if (!this.NoneShowPart && !this.HideShowPart && !explode2DSettings.PaintOnly)
            {
                // The clone takes the surface transform (rotate, then scale, then move), so this
                // primitive stays unchanged.
                ArcArrowedPlane selfClone = (ArcArrowedPlane)this.Clone();
                selfClone.Rotate(drawingSurface.TransformMatrix);
                selfClone.Scale(drawingSurface.TransformScale);
                selfClone.Move(drawingSurface.TransformOffset);

                double sweep = selfClone.Shape.SweepAngle;
                if (sweep < 0)
                {
                    selfClone.Shape.StartAngle = selfClone.Shape.StartAngle + sweep;
                    selfClone.Shape.SweepAngle = -selfClone.Shape.SweepAngle;
                }

                Arc arc2 = new Arc();
                arc2.PenColor = selfClone.PenColor;
                arc2.PenWidth = selfClone.PenWidth;
                arc2.PenPattern = selfClone.PenPattern;

                arc2.Shape = selfClone.Shape;
                // The arc and every mark primitive are flagged HL_NoneHiddenLine and exploded with
                // no drawing surface, because their geometry is already in surface coordinates
                // from the clone's transform.
                arc2.HL_NoneHiddenLine = true;
         
                plist.AddRange(arc2.Explode2D(explode2DSettings, null));

                #region
              
                Math.Point vector = new Math.Point();

                Matrix maxtox = Matrix.RotationV(selfClone.Shape.Normal, selfClone.Shape.StartAngle);
                vector = -selfClone.Shape.YVector * maxtox;

                Math.Point sPoint = selfClone.Shape.S;

                // The marks use this.MarkSize rather than the clone's scaled size, so their stored
                // size is kept after the transform.
                PrimitiveList plist2 = Primitive.ExplodeEdgeMark(this.MarkTypeS, EdgeMark.Direction.ToStart, this.MarkSize,
                    sPoint, vector, selfClone.Shape.Normal, selfClone.PenColor, selfClone.PenWidth, selfClone.PenPattern);

                for (int i = 0; i < plist2.Count; i++)
                {
                    plist2[i].HL_NoneHiddenLine = true;
                    plist.AddRange(plist2[i].Explode2D(explode2DSettings, null));
                }

                Matrix maxte = Matrix.RotationV(selfClone.Shape.Normal, selfClone.Shape.StartAngle + (selfClone.Shape.SweepAngle + 180));
                vector = -selfClone.Shape.YVector * maxte;

                Math.Point ePoint = selfClone.Shape.E;

                PrimitiveList plist3 = Primitive.ExplodeEdgeMark(this.MarkTypeE, EdgeMark.Direction.ToEnd, this.MarkSize,
                    ePoint, vector, selfClone.Shape.Normal, selfClone.PenColor, selfClone.PenWidth, selfClone.PenPattern);

                for (int i = 0; i < plist3.Count; i++)
                {
                    plist3[i].HL_NoneHiddenLine = true;
                    plist.AddRange(plist3[i].Explode2D(explode2DSettings, null));
                }
                #endregion
            }

            return plist;
        }

        /// <summary>
        /// Unlike Explode2D, this returns null rather than an empty list when the part is hidden or
        /// not shown, so callers must check for null.
        /// </summary>
        public override PrimitiveList Explode3D(Explode3DSettings explode3DSettings)
        {
            if (!this.NoneShowPart && !this.HideShowPart)
            {
                PrimitiveList plist = new PrimitiveList();

                ArcArrowedPlane selfClone = (ArcArrowedPlane)this.Clone();

                // The geometry here comes from this.Shape without any transform. The clone is used
                // only for its pen settings.
                ValleLia.Math.Arc arc = this.Shape;

                double sweep = arc.SweepAngle;

                if (sweep < 0)
                {
                    arc.StartAngle = arc.StartAngle + sweep;
                    arc.SweepAngle = -arc.SweepAngle;
                }

                Arc arc2 = new Arc();
                arc2.PenColor = selfClone.PenColor;
                arc2.PenWidth = selfClone.PenWidth;
                arc2.PenPattern = selfClone.PenPattern;

                arc2.Shape = arc;

                // The arc is exploded in 3D, but the mark primitives below are added to the list
                // as ExplodeEdgeMark returns them.
                plist.AddRange(arc2.Explode3D(explode3DSettings));

                EdgeMark.Size markSize = this.MarkSize;
                // As in shading, the mark sizes are divided by the settings scale before the marks
                // are built.
                float scale = (float)explode3DSettings.Scale;
                markSize.Diameter = (float)(markSize.Diameter / scale);
                markSize.Length = (float)(markSize.Length / scale);
                markSize.Width = (float)(markSize.Width / scale);

                #region

                Math.Point vector = new Math.Point();

                Matrix maxtox = Matrix.RotationV(arc.Normal, arc.StartAngle);
                vector = -arc.YVector * maxtox;
                Math.Point sPoint = arc.S;

                plist.AddRange(Primitive.ExplodeEdgeMark(this.MarkTypeS, EdgeMark.Direction.ToStart, markSize,
                    sPoint, vector, arc.Normal, this.PenColor, this.PenWidth, this.PenPattern));

                Matrix maxte = Matrix.RotationV(arc.Normal, arc.StartAngle + (arc.SweepAngle + 180));
                vector = -arc.YVector * maxte;

                Math.Point ePoint = arc.E;

                plist.AddRange(Primitive.ExplodeEdgeMark(this.MarkTypeE, EdgeMark.Direction.ToEnd, markSize,
                    ePoint, vector, arc.Normal, this.PenColor, this.PenWidth, this.PenPattern));

                #endregion

                return plist;
            }
            return null;
        }

        public override void Scale(double scale)
        {
            base.Scale(scale);

            // The mark size is scaled by the same factor as the geometry, so marks keep their size
            // relative to the arc.
            this.MarkSize.Scale((float)scale);
        }

        public override void SetParameter(string targetName, SettingsProvider parameter)
        {
            base.SetParameter(targetName, parameter);

            // Values are looked up under the same suffixes as Read and Write, with the target name
            // as prefix.
            parameter.GetValue<EdgeMark.Type>(targetName + "MarkTypeS", ref this.MarkTypeS);
            parameter.GetValue<EdgeMark.Type>(targetName + "MarkTypeE", ref this.MarkTypeE);
            parameter.GetValue(targetName + "MarkSizeLength", ref this.MarkSize.Length);
            parameter.GetValue(targetName + "MarkSizeWidth", ref this.MarkSize.Width);
            parameter.GetValue(targetName + "MarkSizeDiameter", ref this.MarkSize.Diameter);
        }
    }
}
