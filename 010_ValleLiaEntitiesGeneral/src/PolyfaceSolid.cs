using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Shading;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// Nearly all geometry and display state lives in the primitive field. arrangeBaseID, the two
    /// beam number codes, the search floor name and the user input flag and distance are
    /// entity-only fields; Copy copies them and Read/Write store them under their own keys.
    /// </summary>
    [Serializable]
    public class PolyfaceSolid : CommonEntity, IMove, IRotate, IScale, IReverse, IMeasure,
        ICreatePrimitiveList, IModifyOnPlane, IModifyOnAxis, IModifyAngle, IModifyNearPoint,
        IDeleteRange, IPrimitiveHL_Flags, IShadingAlphaType, IStretch, IBeamPenetrationAreaTarget, IBeamNumber, IRouteInfomation, IOpeningEdit, IBeamUnderDistance
    {
        #region プロパティ

        /// <summary>
        /// The beam number is appended only when EnableBeamNumber is true, which here means an IFC
        /// beam. Example: code "B3" and sub code "1" give the base name plus "\nB3-1"; code "B3"
        /// with an empty sub code gives "\nB3"; an empty code returns the base name unchanged even
        /// if a sub code is set.
        /// </summary>
        public override string ToolTipIfcName
        {
            get
            {
                string beamNumber;
                string baseIfcName = base.ToolTipIfcName;
                if (!this.EnableBeamNumber)
                {
                    return baseIfcName;
                }
                beamNumber = "";
                if (!string.IsNullOrEmpty(this.BeamNumberCode))
                {
                    beamNumber = this.BeamNumberCode;
                    if (!string.IsNullOrEmpty(this.BeamNumberSubCode))
                    {
                        string item = "-";
                        beamNumber = beamNumber + item + this.BeamNumberSubCode;
                    }
                }

                if (!string.IsNullOrEmpty(beamNumber))
                {
                    baseIfcName = baseIfcName + "\n" + beamNumber;
                }

                // GC.KeepAlive keeps this object reachable up to this call, so it is not collected
                // while its members are still in use. The same call closes most members in this
                // class and has no other effect.
                System.GC.KeepAlive(this);
                return baseIfcName;
            }
        }

        /// <summary>
        /// Extrusion direction of the solid. The face base points, the opening projections, the
        /// rotate tracker and the interference normal all read it. The setter skips both Backup and
        /// the write when the new value equals the current one.
        /// </summary>
        public Math.Point Normal
        {
            get
            {
                Math.Point wkposition = this.primitive.Normal;
                System.GC.KeepAlive(this);
                return wkposition;
            }
            set
            {
                if (this.primitive.Normal == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.Normal = value;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// First in-plane axis of the outline frame. GetOpeningPoints multiplies an opening's 2D X
        /// coordinate by this vector, and ModifyOnPlane and the vertex stretch move base vertices
        /// along it.
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                Math.Point wkposition = this.primitive.Vector;
                System.GC.KeepAlive(this);
                return wkposition;
            }
            set
            {
                if (this.primitive.Vector == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.Vector = value;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Second in-plane axis, read-only here. Opening Y coordinates, the Top/Bottom trackers and
        /// the Height changes in ModifyOnAxis all move along this vector.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                Math.Point wkposition = this.primitive.YVector;
                System.GC.KeepAlive(this);
                return wkposition;
            }
        }

        /// <summary>
        /// The pen properties forward to the primitive with the equal-check-then-Backup pattern. An
        /// assignment that leaves the value unchanged calls no Backup.
        /// </summary>
        public override short PenColor
        {
            get
            {
                return this.primitive.PenColor;
            }
            set
            {
                if (this.primitive.PenColor == value)
                {
                    return;
                }

                this.Backup();
                this.primitive.PenColor = value;
            }
        }

        public override short PenWidth
        {
            get
            {
                return this.primitive.PenWidth;
            }
            set
            {
                if (this.primitive.PenWidth == value)
                {
                    return;
                }

                this.Backup();
                this.primitive.PenWidth = value;
            }
        }

        public override short PenPattern
        {
            get
            {
                return this.primitive.PenPattern;
            }
            set
            {
                if (this.primitive.PenPattern == value)
                {
                    return;
                }

                this.Backup();
                this.primitive.PenPattern = value;
            }
        }

        /// <summary>
        /// Changing the style also overwrites HatchPitch with the pitch the HatchStyles table gives
        /// for the new style, so any custom pitch is replaced.
        /// </summary>
        public override short HatchStyle
        {
            get
            {
                return this.primitive.HatchStyle;
            }
            set
            {
                if (this.primitive.HatchStyle == value)
                {
                    return;
                }

                this.Backup();
                this.primitive.HatchStyle = value;
                this.primitive.HatchPitch = Application.HatchStyles.GetHatchPitch(this.primitive.HatchStyle);
                System.GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// The getter derives the style type from the stored style ID. The setter does not store
        /// the type itself: it asks GetNearID for the style ID closest to the requested type and
        /// the current effective pitch, and it stores only that ID.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short hatchStyleType = Application.HatchStyles.GetHatchStyleType(this.primitive.HatchStyle);
                System.GC.KeepAlive(this);
                return hatchStyleType;
            }
            set
            {
                // HatchPitch here is the effective pitch, so a stored pitch below 0.1 is already
                // replaced by the current style's default before the nearest ID is looked up.
                short nearID = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.primitive.HatchStyle == nearID)
                {
                    return;
                }

                this.Backup();
                this.primitive.HatchStyle = nearID;
                ValleLia.Primitives.PolyfaceSolid polyfaceSolid = this.primitive;
                // A positive style ID whose stored pitch is below 0.1 gets that style's default
                // pitch written in. Style 0 keeps whatever pitch it had.
                if (polyfaceSolid.HatchStyle > 0 && polyfaceSolid.HatchPitch < 0.1f)
                {
                    polyfaceSolid.HatchPitch = Application.HatchStyles.GetHatchPitch(polyfaceSolid.HatchStyle);
                }

                System.GC.KeepAlive(this);
                return;
            }
        }

        /// <summary>
        /// A stored pitch below 0.1 counts as unset. The getter then reports the default pitch of
        /// the current style instead of the stored number.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                ValleLia.Primitives.PolyfaceSolid polyfaceSolid = this.primitive;
                float hatchPitch = polyfaceSolid.HatchPitch;
                if ((double)hatchPitch < 0.1)
                {
                    short hatchStyle = polyfaceSolid.HatchStyle;
                    hatchPitch = Application.HatchStyles.GetHatchPitch(hatchStyle);
                }

                System.GC.KeepAlive(this);
                return hatchPitch;
            }
            set
            {
                // Values below 0.1 are rejected outright, which keeps the setter from storing
                // something the getter would treat as unset.
                if ((double)this.primitive.HatchPitch == (double)value || (double)value < 0.1)
                {
                    return;
                }

                this.Backup();
                this.primitive.HatchPitch = value;
                // This line runs after the new pitch is stored. HatchStyleType still reads the old
                // style ID, so the type stays the same, and only the pitch changes which concrete
                // style ID GetNearID picks.
                this.primitive.HatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// A stored width of 0 is reported as 1. The setter never writes 0, so a 0 written here
        /// returns without any change.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short hatchWidth = this.primitive.HatchWidth;
                int shownWidth;
                if (hatchWidth == (short)0)
                {
                    shownWidth = 1;
                }
                else
                {
                    shownWidth = (int)hatchWidth;
                }

                return (short)shownWidth;
            }
            set
            {
                if (this.primitive.HatchWidth == value || value == (short)0)
                {
                    return;
                }

                this.Backup();
                this.primitive.HatchWidth = value;
            }
        }

        public override PaintFlags Paint
        {
            get
            {
                PaintFlags paint = this.primitive.Paint;
                System.GC.KeepAlive(this);
                return paint;
            }
            set
            {
                // The flags are compared as integers, so any difference in the flag bits counts as
                // a change.
                if ((int)this.primitive.Paint == (int)value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.Paint = value;
                System.GC.KeepAlive(this);
            }
        }

        public override uint CGColor
        {
            get
            {
                return this.primitive.CGColor;
            }
            set
            {
                if (this.primitive.CGColor == value)
                {
                    return;
                }

                this.Backup();
                this.primitive.CGColor = value;
            }
        }

        /// <summary>
        /// The base floor is used only by model entities, following IsModel.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                return this.IsModel;
            }
        }

        /// <summary>
        /// The getter replaces a null field with an empty string before returning, so callers never
        /// receive null. The setter compares with the raw field, so assigning "" while the field is
        /// still null counts as a change and calls Backup.
        /// </summary>
        public virtual string SearchFloorName
        {
            get
            {
                if (this.searchFloorName == null)
                {
                    this.searchFloorName = "";
                }

                return this.searchFloorName;
            }
            set
            {
                if (this.searchFloorName == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.searchFloorName = value;
            }
        }

        public bool HideRidgeline
        {
            get
            {
                return this.primitive.HideRidgeline;
            }
            set
            {
                // The comparison goes through the getter, so it reads the primitive's current
                // flag.
                if (this.HideRidgeline == value)
                {
                    return;
                }

                this.Backup();
                this.primitive.HideRidgeline = value;
            }
        }

        /// <summary>
        /// The getter returns the result of Clone() on the primitive's polyface, not the
        /// primitive's own instance. The setter calls Backup and SetPolyface every time, without an
        /// equality check.
        /// </summary>
        public Polyface Polyface
        {
            get
            {
                Polyface wkposition = this.primitive.GetPolyface().Clone();
                System.GC.KeepAlive(this);
                return wkposition;
            }
            set
            {
                this.Backup();
                this.primitive.SetPolyface(value);
                System.GC.KeepAlive(this);
            }
        }

        public Plane PlaneOfLower
        {
            get
            {
                return this.primitive.PlaneOfLower;
            }
            set
            {
                if (this.primitive.PlaneOfLower == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.PlaneOfLower = value;
            }
        }

        public Plane PlaneOfUpper
        {
            get
            {
                return this.primitive.PlaneOfUpper;
            }
            set
            {
                if (this.primitive.PlaneOfUpper == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.PlaneOfUpper = value;
            }
        }

        /// <summary>
        /// The primitive's area is divided by 1,000,000. Example: a 1000 by 3000 face measured as
        /// 3,000,000 is reported as 3.0. The primitive uses Calc.DefaultDivideSetting to
        /// approximate any curved parts.
        /// </summary>
        public double Area
        {
            get
            {
                double areaSize = this.primitive.GetAreaSize(Calc.DefaultDivideSetting) / 1000000.0;
                System.GC.KeepAlive(this);
                return areaSize;
            }
        }

        /// <summary>
        /// The primitive's volume is divided by 1,000,000,000. Example: a 1000 x 1000 x 3000 block,
        /// 3,000,000,000 in primitive units, is reported as 3.0.
        /// </summary>
        public double Volume
        {
            get
            {
                double volumeSize = this.primitive.GetVolumeSize(Calc.DefaultDivideSetting) / 1000000000.0;
                System.GC.KeepAlive(this);
                return volumeSize;
            }
        }

        public virtual bool IsBeamPenetrationAreaTarget
        {
            get
            {
                return this.IsIfcBeam();
            }
        }

        /// <summary>
        /// True for IFC beams and IFC columns.
        /// </summary>
        public virtual bool IsBeamAndPillar
        {
            get
            {
                bool isBeamOrColumn = this.IsIfcBeam() || this.IsIfcColumn();
                return isBeamOrColumn;
            }
        }

        /// <summary>
        /// Controls the beam number line in ToolTipIfcName and whether the BeamNumber entries
        /// appear in the parameter-link and property ID lists.
        /// </summary>
        public virtual bool EnableBeamNumber
        {
            get
            {
                return this.IsIfcBeam();
            }
        }

        public virtual string BeamNumberCode
        {
            get
            {
                return this.beamNumberCode;
            }
            set
            {
                // Null and the empty string count as the same value, so switching between them
                // calls no Backup.
                if (string.IsNullOrEmpty(this.beamNumberCode) && string.IsNullOrEmpty(value))
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                if (this.beamNumberCode == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.beamNumberCode = value;
            }
        }

        public virtual string BeamNumberSubCode
        {
            get
            {
                return this.beamNumberSubCode;
            }
            set
            {
                if (string.IsNullOrEmpty(this.beamNumberSubCode) && string.IsNullOrEmpty(value))
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                if (this.beamNumberSubCode == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.beamNumberSubCode = value;
            }
        }

        /// <summary>
        /// 0 anchors the lower face, 1 the upper face and 2 the midpoint between them. Values
        /// outside 0 to 2 are read as the lower face by ArrangeBasePoint and get_ArrangePassPoint.
        /// </summary>
        public int ArrangeBaseID
        {
            get
            {
                return this.arrangeBaseID;
            }
            set
            {
                if (this.arrangeBaseID == value)
                {
                    return;
                }

                this.Backup();
                this.arrangeBaseID = value;
            }
        }

        /// <summary>
        /// Resolves the anchor point chosen by ArrangeBaseID. Mode 2 averages the two face base
        /// points, which are the primitive's Point projected onto each plane along Normal.
        /// </summary>
        public Math.Point ArrangeBasePoint
        {
            get
            {
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        {
                            return this.BasePointOfLower;
                        }

                    case 1:
                        {
                            return this.BasePointOfUpper;
                        }

                    case 2:
                        {
                            Math.Point basePointOfUpper = this.BasePointOfUpper;
                            Math.Point wkposition3 = (this.BasePointOfLower + basePointOfUpper) / 2.0;
                            System.GC.KeepAlive(this);
                            return wkposition3;
                        }
                }

                System.GC.KeepAlive(this);
                return this.BasePointOfLower;
            }
            set
            {
                switch (this.ArrangeBaseID)
                {
                    case 0:
                        {
                            this.BasePointOfLower = value;
                            break;
                        }

                    case 1:
                        {
                            this.BasePointOfUpper = value;
                            break;
                        }

                    // For the midpoint mode, the lower base point is placed half the
                    // lower-to-upper offset before the target. Example: lower (0,0,0), upper
                    // (0,0,300), target (10,0,500): the half offset is (0,0,150), so the lower
                    // point goes to (10,0,350). The whole primitive moves with it, so the upper
                    // point lands at (10,0,650) and the midpoint at (10,0,500).
                    case 2:
                        {
                            Math.Point basePointOfLower = this.BasePointOfLower;
                            Math.Point wkposition3 = (this.BasePointOfUpper - basePointOfLower) / 2.0;
                            Math.Point point = value - wkposition3;
                            this.BasePointOfLower = point;
                            break;
                        }
                }

                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Reads and writes through ArrangeBasePoint, so what BasePoint means depends on
        /// ArrangeBaseID. Setting it moves the whole solid; it never reshapes the solid.
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                return this.ArrangeBasePoint;
            }
            set
            {
                if (this.BasePoint == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.ArrangeBasePoint = value;
            }
        }

        /// <summary>
        /// The primitive's reference Point is projected onto the lower plane along Normal. The
        /// setter translates the whole primitive by the difference between the target and the
        /// current point, so depth and outline are kept.
        /// </summary>
        public Math.Point BasePointOfLower
        {
            get
            {
                Math.Point normal = this.primitive.Normal;
                Math.Point point = this.primitive.Point;
                Math.Point wkposition3 = this.primitive.PlaneOfLower.Project(point, normal);
                System.GC.KeepAlive(this);
                return wkposition3;
            }
            set
            {
                if (this.BasePointOfLower == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                Math.Point basePointOfLower = this.BasePointOfLower;
                Math.Point wkposition3 = value - basePointOfLower;
                this.primitive.Move(wkposition3);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same as BasePointOfLower but projected onto the upper plane. The setter likewise moves
        /// the whole primitive.
        /// </summary>
        public Math.Point BasePointOfUpper
        {
            get
            {
                Math.Point normal = this.primitive.Normal;
                Math.Point point = this.primitive.Point;
                Math.Point wkposition3 = this.primitive.PlaneOfUpper.Project(point, normal);
                System.GC.KeepAlive(this);
                return wkposition3;
            }
            set
            {
                if (this.BasePointOfUpper == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                Math.Point basePointOfUpper = this.BasePointOfUpper;
                Math.Point wkposition3 = value - basePointOfUpper;
                this.primitive.Move(wkposition3);
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The setter rounds with Calc.RoundEntity before comparing. It then moves one or both
        /// plane points along the lower plane's normal while the anchor chosen by ArrangeBaseID
        /// stays fixed.
        /// </summary>
        public double Depth
        {
            get
            {
                double depth = this.primitive.Depth;
                System.GC.KeepAlive(this);
                return depth;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (this.Depth == value)
                {
                    return;
                }

                this.Backup();
                switch (this.ArrangeBaseID)
                {
                    // Mode 0: the lower face stays and the upper plane point is placed at lower
                    // point plus normal times depth. Example: lower plane point z=0, normal +Z,
                    // depth 450 puts the upper plane point at z=450.
                    case 0:
                        {
                            this.primitive.PlaneOfUpper.Point = this.primitive.PlaneOfLower.Point + (this.primitive.PlaneOfLower.Normal * value);
                            break;
                        }

                    // Mode 1: the upper face stays and the lower plane point moves to upper point
                    // minus normal times depth.
                    case 1:
                        {
                            this.primitive.PlaneOfLower.Point = this.primitive.PlaneOfUpper.Point - (this.primitive.PlaneOfLower.Normal * value);
                            break;
                        }

                    case 2:
                        {
                            // The midpoint is taken once, before either plane changes, so both
                            // faces are placed around the same centre. Example: faces at z=0 and
                            // z=300 with a new depth of 500 give a midpoint at 150, an upper face
                            // at 400 and a lower face at -100.
                            Math.Point basePointOfUpper = this.BasePointOfUpper;
                            Math.Point wkposition3 = (this.BasePointOfLower + basePointOfUpper) / 2.0;
                            Math.Point point = this.primitive.PlaneOfLower.Normal * value / 2.0;
                            this.primitive.PlaneOfUpper.Point = wkposition3 + point;
                            Math.Point point2 = this.primitive.PlaneOfLower.Normal * value / 2.0;
                            this.primitive.PlaneOfLower.Point = wkposition3 - point2;
                            break;
                        }
                }

                System.GC.KeepAlive(this);
            }
        }

        public double Width
        {
            get
            {
                // The getter returns the rounded primitive width, and the setter compares its
                // rounded input against this rounded value.
                double rounded = Calc.RoundEntity(this.primitive.Width);
                System.GC.KeepAlive(this);
                return rounded;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value == this.Width)
                {
                    return;
                }

                this.Backup();
                this.primitive.Width = value;
                System.GC.KeepAlive(this);
            }
        }

        public double Height
        {
            get
            {
                double rounded = Calc.RoundEntity(this.primitive.Height);
                System.GC.KeepAlive(this);
                return rounded;
            }
            set
            {
                value = Calc.RoundEntity(value);
                // Unlike Width, the setter compares the rounded input with the raw primitive
                // height, not the rounded getter.
                if (value == this.primitive.Height)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.Height = value;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Midpoint of the two face base points, the same point that ArrangeBasePoint gives for
        /// mode 2.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                Math.Point basePointOfUpper = this.BasePointOfUpper;
                Math.Point wkposition3 = (this.BasePointOfLower + basePointOfUpper) / 2.0;
                System.GC.KeepAlive(this);
                return wkposition3;
            }
        }

        /// <summary>
        /// CenterPointOfLower and CenterPointOfUpper simply return the face base points; search
        /// points, trackers and stretch code use these names.
        /// </summary>
        public Math.Point CenterPointOfLower
        {
            get
            {
                return this.BasePointOfLower;
            }
        }

        public Math.Point CenterPointOfUpper
        {
            get
            {
                return this.BasePointOfUpper;
            }
        }

        /// <summary>
        /// A negative or too-large index falls back to vertex 0. With no vertices the result is
        /// Math.Point.Empty. Example: index 7 on a 4-vertex outline returns vertex 0.
        /// </summary>
        public Math.Point get_PassPoint(int index)
        {
            Math.Point empty = Math.Point.Empty;
            if (index >= 0 && index < this.primitive.VertexCount)
            {
                empty = this.primitive.GetPoint(index);
            }
            else if (this.primitive.VertexCount > 0)
            {
                empty = this.primitive.GetPoint(0);
            }

            System.GC.KeepAlive(this);
            return empty;
        }

        public void set_PassPoint(int index, Math.Point value)
        {
            // An index outside the vertex range is ignored without error, and an unchanged point
            // calls no Backup.
            if (index >= this.primitive.VertexCount || index < 0)
            {
                System.GC.KeepAlive(this);
                return;
            }

            if (this.primitive.GetPoint(index) == value)
            {
                System.GC.KeepAlive(this);
                return;
            }

            this.Backup();
            this.primitive.SetPoint(index, value);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The index is not range-checked here. GetParameter checks it against VertexCount before
        /// calling.
        /// </summary>
        public Math.Point get_PassPointOfLower(int index)
        {
            Math.Point wkposition = this.primitive.GetPointsOfLower()[index];
            System.GC.KeepAlive(this);
            return wkposition;
        }

        public Math.Point get_PassPointOfUpper(int index)
        {
            Math.Point wkposition = this.primitive.GetPointsOfUpper()[index];
            System.GC.KeepAlive(this);
            return wkposition;
        }

        /// <summary>
        /// Vertex index on the anchor outline: the lower vertex, the upper vertex, or for mode 2
        /// the average of the two. get_EdgeLine builds edges from these points.
        /// </summary>
        public Math.Point get_ArrangePassPoint(int index)
        {
            switch (this.ArrangeBaseID)
            {
                case 0:
                    {
                        return this.get_PassPointOfLower(index);
                    }

                case 1:
                    {
                        return this.get_PassPointOfUpper(index);
                    }

                case 2:
                    {
                        Math.Point wkposition_PassPointOfUpper = this.get_PassPointOfUpper(index);
                        Math.Point wkposition3 = (this.get_PassPointOfLower(index) + wkposition_PassPointOfUpper) / 2.0;
                        System.GC.KeepAlive(this);
                        return wkposition3;
                    }
            }

            return this.get_PassPointOfLower(index);
        }

        /// <summary>
        /// Finds the point on outline edge index at interpolater, then projects it onto the lower
        /// plane along Normal, so arc edges and straight edges are handled the same way.
        /// </summary>
        public Math.Point get_OnLinePointOfLower(int index, double interpolater)
        {
            Math.Point wkposition = this.get_OnLinePointOfBase(index, interpolater);
            Math.Point normal = this.Normal;
            Plane wkposition3 = this.PlaneOfLower;
            Math.Point wkposition5 = wkposition3.Project(wkposition, normal);
            System.GC.KeepAlive(this);
            return wkposition5;
        }

        public Math.Point get_OnLinePointOfUpper(int index, double interpolater)
        {
            Math.Point wkposition = this.get_OnLinePointOfBase(index, interpolater);
            Math.Point normal = this.Normal;
            Plane wkposition3 = this.PlaneOfUpper;
            Math.Point wkposition5 = wkposition3.Project(wkposition, normal);
            System.GC.KeepAlive(this);
            return wkposition5;
        }

        /// <summary>
        /// Edge index runs from vertex index to the next vertex. An arc edge reported by TryGetArc
        /// is sampled on the arc. Any index at or beyond Count-1 uses the closing edge from the
        /// last vertex back to vertex 0. Example: 4 vertices, index 3, interpolater 0.5 gives the
        /// midpoint between vertex 3 and vertex 0.
        /// </summary>
        public Math.Point get_OnLinePointOfBase(int index, double interpolater)
        {
            Math.Arc obj = default(Math.Arc);
            if (this.primitive.TryGetArc(index, ref obj))
            {
                Math.Point wkposition = obj.GetPointInCircumference(interpolater);
                System.GC.KeepAlive(this);
                return wkposition;
            }

            PointArray points = this.primitive.GetPoints();
            Math.Line edgeLine;
            if (index < points.Count - 1)
            {
                Math.Point wkposition2 = points[index + 1];
                Math.Point wkposition3 = points[index];
                Math.Line item = new Math.Line(wkposition3, wkposition2);
                edgeLine = item;
            }
            else
            {
                Math.Point wkposition4 = points[0];
                Math.Point wkposition5 = points[points.Count - 1];
                Math.Line closingLine = new Math.Line(wkposition5, wkposition4);
                edgeLine = closingLine;
            }

            Math.Point wkposition6 = edgeLine.Lerp(interpolater);
            System.GC.KeepAlive(this);
            return wkposition6;
        }

        /// <summary>
        /// Interpolates along the side edge that joins lower vertex index to upper vertex index,
        /// with interpolater passed to Lerp of that line.
        /// </summary>
        public Math.Point get_OnLinePoint(int index, double interpolater)
        {
            PointArray pointsOfLower = this.primitive.GetPointsOfLower();
            Math.Point wkposition = this.primitive.GetPointsOfUpper()[index];
            Math.Point lowerPoint = pointsOfLower[index];
            Math.Line obj = new Math.Line(lowerPoint, wkposition);
            Math.Line item = obj;
            Math.Point wkposition4 = item.Lerp(interpolater);
            System.GC.KeepAlive(this);
            return wkposition4;
        }

        /// <summary>
        /// The last index pairs with vertex 0, so the edges form a closed loop around the anchor
        /// outline.
        /// </summary>
        public Math.Line get_EdgeLine(int index)
        {
            Math.Line obj = default(Math.Line);
            if (index == this.primitive.VertexCount - 1)
            {
                Math.Point wkposition = this.get_ArrangePassPoint(index);
                obj.S = wkposition;
                Math.Point wkposition2 = this.get_ArrangePassPoint(0);
                obj.E = wkposition2;
            }
            else
            {
                Math.Point wkposition3 = this.get_ArrangePassPoint(index);
                obj.S = wkposition3;
                Math.Point wkposition4 = this.get_ArrangePassPoint(index + 1);
                obj.E = wkposition4;
            }

            return obj;
        }

        public virtual Math.Point OpeningEditBasePoint
        {
            get
            {
                return this.BasePoint;
            }
        }

        /// <summary>
        /// The get_/set_ form of the VertexType indexer, as the commands call it.
        /// </summary>
        public PolyfaceSolidVertexType get_VertexType(int index) { return this[index]; }
        public void set_VertexType(int index, PolyfaceSolidVertexType value) { this[index] = value; }

        /// <summary>
        /// Vertex types drive editing. In CreateTrackers, Normal vertices get plane trackers and
        /// other types get axis trackers, and edge move trackers appear only between two Normal
        /// vertices. ModifyOnAxis turns an Arc vertex back into Normal when it becomes collinear
        /// with its neighbours.
        /// </summary>
        public PolyfaceSolidVertexType this[int index]
        {
            get
            {
                PolyfaceSolidVertexType vertexType = this.primitive[index];
                System.GC.KeepAlive(this);
                return vertexType;
            }
            set
            {
                if (this.primitive[index] == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.primitive[index] = value;
                System.GC.KeepAlive(this);
            }
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// New entities start with arrangeBaseID 0 (lower-face anchor), null beam codes and null
        /// search floor name, and with isUserInput false.
        /// </summary>
        public PolyfaceSolid()
        {
            this.primitive = new ValleLia.Primitives.PolyfaceSolid();
            this.isUserInput = false;
        }

        #endregion

        #region フィールド

        /// <summary>
        /// Holds all geometry, openings and display attributes. Copy copies into this existing
        /// instance instead of replacing it.
        /// </summary>
        private ValleLia.Primitives.PolyfaceSolid primitive;

        /// <summary>
        /// Anchor mode for BasePoint and Depth. PolyfaceSolidStretch, MeasureMove and ModifyOnAxis
        /// set this field for a moment to choose which face a Depth assignment keeps fixed, and
        /// then restore it.
        /// </summary>
        private int arrangeBaseID;

        private string beamNumberCode;

        private string beamNumberSubCode;

        /// <summary>
        /// Set true by the UserInputDistance setter. SetParameter clears it when DistanceUnderBeam
        /// is given an empty value.
        /// </summary>
        private bool isUserInput;

        private double userInputDistance;

        /// <summary>
        /// May be null after construction or Read. The property getter turns null into an empty
        /// string.
        /// </summary>
        private string searchFloorName;

        #endregion

        #region メソッド

        /// <summary>
        /// The list holds one item, the result of primitive.Clone(), not the field itself. Callers
        /// such as CreateDrawEntity change Paint and colours on the listed item. The drawingSurface
        /// argument is not read.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
        {
            PrimitiveList wkposition = new PrimitiveList();
            wkposition.Add(this.primitive.Clone());
            System.GC.KeepAlive(this);
            return wkposition;
        }

        #region 開口ヲ操作ストソド群

        /// <summary>
        /// A null slot is appended first and then filled by SetOpeningPoints at the new last index.
        /// That call runs Backup a second time.
        /// </summary>
        public void AddOpening(PointArray points)
        {
            this.Backup();
            this.primitive.OpeningList.Add((Point2DArray)null);
            Int32 count = this.primitive.OpeningList.Count();
            this.SetOpeningPoints(count - 1, points);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// World points are converted to 2D opening coordinates by the polyface's
        /// CreateOpeningPoints and stored at index, replacing the previous points of that opening.
        /// </summary>
        public void SetOpeningPoints(int index, PointArray points)
        {
            this.Backup();
            Point2DArray openingPoints = this.primitive.GetPolyface().CreateOpeningPoints(points);
            this.primitive.OpeningList.SetOpeningPoints(index, openingPoints);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Places the opening on the plane through BasePoint whose normal is the upper plane's
        /// normal. Every save-and-restore of openings in this class uses this overload.
        /// </summary>
        public PointArray GetOpeningPoints(int index)
        {
            Plane planeOfUpper = this.PlaneOfUpper;
            Math.Point wkposition = this.BasePoint;
            return this.GetOpeningPoints(index, wkposition, planeOfUpper.Normal);
        }

        /// <summary>
        /// Each stored 2D point (X,Y) becomes BasePoint-relative in-plane position point + X*Vector
        /// + Y*YVector, then slides along Normal to the target plane. A circle opening yields a
        /// single point, its centre. With no openings the result is empty.
        /// </summary>
        public PointArray GetOpeningPoints(int index, Math.Point point, Math.Point normal)
        {
            if (this.IsOpeningSet() == false)
            {
                return new PointArray();
            }

            Point2DArray opening = this.primitive.OpeningList.GetOpeningPoints2D(index);
            PointArray pointArray = new PointArray(opening.Count);
            Math.Point xvector = this.Vector;
            Math.Point yvector = this.YVector;
            Math.Point wkposition3 = default(Math.Point);
            Math.Point wkposition4 = this.Normal;
            // cosAngle is the cosine between the target plane normal and the extrusion direction. Near
            // zero, the extrusion runs parallel to the plane and has no intersection, so an empty
            // array is returned rather than dividing by zero.
            double cosAngle = Math.Point.Valvavan(normal, wkposition4);
            if (Calc.IsNearZero(cosAngle))
            {
                System.GC.KeepAlive(this);
                return pointArray;
            }

            // Circle openings are not stored as polygon points. GetOpeningEditCircle supplies the
            // centre, whose X and Y are used as the 2D offsets, and callers read the single
            // returned point as the world centre.
            if (this.primitive.OpeningList.IsCircle(index))
            {
                Math.Circle openingEditCircle = this.GetOpeningEditCircle(index);
                Math.Point wkposition = yvector * openingEditCircle.Center.Y;
                Math.Point wkposition7 = xvector * openingEditCircle.Center.X;
                wkposition3 = point + wkposition7 + wkposition;
                // The offset from the in-plane position back to point is measured across the
                // target normal. When Vector and YVector lie flat in that plane, the measure is 0
                // and the point stays where it is.
                Math.Point offset = point - wkposition3;
                double distance = Math.Point.Valvavan(normal, offset);
                // The slide along Normal is distance / cosAngle. For a plane tilted so that cosAngle = 0.5
                // and a perpendicular offset of 100, the point moves 200 along the extrusion.
                Math.Point wkposition8 = this.Normal * (distance / cosAngle) + wkposition3;
                pointArray.Add(wkposition8);
            }
            else
            {
                // Polygon openings are converted point by point in stored order, so the output
                // index k matches opening vertex k in GetParameter names.
                for (int i = 0; i < opening.Count; i++)
                {
                    Point2D openingPoint = opening[i];
                    Math.Point wkposition5 = yvector * openingPoint.Y;
                    Math.Point wkposition6 = xvector * openingPoint.X;
                    wkposition3 = point + wkposition6 + wkposition5;
                    Math.Point offset = point - wkposition3;
                    double distance = Math.Point.Valvavan(normal, offset);
                    Math.Point wkposition9 = this.Normal * (distance / cosAngle) + wkposition3;
                    pointArray.Add(wkposition9);
                }
            }

            System.GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// Same projection as GetOpeningPoints, but it starts from BasePointOfLower and ends on the
        /// lower plane. GetParameter and CreateSearchPoints use these points for the lower-face
        /// opening snaps.
        /// </summary>
        public PointArray GetOpeningLowerPoints(int index)
        {
            if (this.IsOpeningSet() == false)
            {
                return new PointArray();
            }

            Point2DArray opening = this.primitive.OpeningList.GetOpeningPoints2D(index);
            PointArray pointArray = new PointArray(opening.Count);
            Math.Point xvector = this.Vector;
            Math.Point yvector = this.YVector;
            Math.Point wkposition3 = default(Math.Point);
            Math.Point wkposition4 = this.Normal;
            double cosine = Math.Point.Valvavan(this.primitive.PlaneOfLower.Normal, wkposition4);
            if (Calc.IsNearZero(cosine))
            {
                System.GC.KeepAlive(this);
                return pointArray;
            }

            if (this.primitive.OpeningList.IsCircle(index))
            {
                Math.Circle openingEditCircle = this.GetOpeningEditCircle(index);
                Math.Point wkposition = yvector * openingEditCircle.Center.Y;
                Math.Point wkposition7 = xvector * openingEditCircle.Center.X;
                wkposition3 = this.BasePointOfLower + wkposition7 + wkposition;
                Math.Point offset = this.BasePointOfLower - wkposition3;
                double distance = Math.Point.Valvavan(this.primitive.PlaneOfLower.Normal, offset);
                Math.Point wkposition8 = this.Normal * (distance / cosine) + wkposition3;
                pointArray.Add(wkposition8);
            }
            else
            {
                for (int i = 0; i < opening.Count; i++)
                {
                    Point2D openingPoint = opening[i];
                    Math.Point wkposition5 = yvector * openingPoint.Y;
                    Math.Point wkposition6 = xvector * openingPoint.X;
                    wkposition3 = this.BasePointOfLower + wkposition6 + wkposition5;
                    Math.Point offset = this.BasePointOfLower - wkposition3;
                    double distance = Math.Point.Valvavan(this.primitive.PlaneOfLower.Normal, offset);
                    Math.Point wkposition9 = this.Normal * (distance / cosine) + wkposition3;
                    pointArray.Add(wkposition9);
                }
            }

            System.GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// Upper-face counterpart of GetOpeningLowerPoints, starting from BasePointOfUpper and
        /// projecting onto the upper plane.
        /// </summary>
        public PointArray GetOpeningUpperPoints(int index)
        {
            if (this.IsOpeningSet() == false)
            {
                return new PointArray();
            }

            Point2DArray opening = this.primitive.OpeningList.GetOpeningPoints2D(index);
            PointArray pointArray = new PointArray(opening.Count);
            Math.Point xvector = this.Vector;
            Math.Point yvector = this.YVector;
            Math.Point wkposition3 = default(Math.Point);
            Math.Point wkposition4 = this.Normal;
            double cosine = Math.Point.Valvavan(this.primitive.PlaneOfUpper.Normal, wkposition4);
            if (Calc.IsNearZero(cosine))
            {
                System.GC.KeepAlive(this);
                return pointArray;
            }

            if (this.primitive.OpeningList.IsCircle(index))
            {
                Math.Circle openingEditCircle = this.GetOpeningEditCircle(index);
                Math.Point wkposition = yvector * openingEditCircle.Center.Y;
                Math.Point wkposition7 = xvector * openingEditCircle.Center.X;
                wkposition3 = this.BasePointOfUpper + wkposition7 + wkposition;
                Math.Point offset = this.BasePointOfUpper - wkposition3;
                double distance = Math.Point.Valvavan(this.primitive.PlaneOfUpper.Normal, offset);
                Math.Point wkposition8 = this.Normal * (distance / cosine) + wkposition3;
                pointArray.Add(wkposition8);
            }
            else
            {
                for (int i = 0; i < opening.Count; i++)
                {
                    Point2D openingPoint = opening[i];
                    Math.Point wkposition5 = yvector * openingPoint.Y;
                    Math.Point wkposition6 = xvector * openingPoint.X;
                    wkposition3 = this.BasePointOfUpper + wkposition6 + wkposition5;
                    Math.Point offset = this.BasePointOfUpper - wkposition3;
                    double distance = Math.Point.Valvavan(this.primitive.PlaneOfUpper.Normal, offset);
                    Math.Point wkposition9 = this.Normal * (distance / cosine) + wkposition3;
                    pointArray.Add(wkposition9);
                }
            }

            System.GC.KeepAlive(this);
            return pointArray;
        }

        public void RemoveOpeningAt(int index)
        {
            this.Backup();
            // Linkage items are renumbered while the opening indices are still the old ones,
            // because DeleteOpeningChangeLinkedItem compares stored indices with
            // deleteOpeningIndex.
            this.DeleteOpeningChangeLinkedItem(index);
            this.primitive.OpeningList.RemoveAt(index);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Removes every opening after one Backup.
        /// </summary>
        public void ClearOpening()
        {
            this.Backup();
            this.primitive.OpeningList.Clear();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns 0 when there are no openings, otherwise the opening list count.
        /// </summary>
        public int GetOpeningCount()
        {
            if (this.IsOpeningSet() == false)
            {
                System.GC.KeepAlive(this);
                return 0;
            }

            int openingCount = this.primitive.OpeningList.Count();
            System.GC.KeepAlive(this);
            return openingCount;
        }

        /// <summary>
        /// Removes openings whose 2D points fail the Spatial test against the outline vertices,
        /// meaning the low bit of the result is 0. Failing indices are gathered first, their
        /// linkage items are renumbered from the highest index down, their slots are set to null,
        /// and only then are the null slots compacted.
        /// </summary>
        public void OptimizationOpenings()
        {
            if (this.IsOpeningSet() == false)
            {
                return;
            }

            List<int> list = new List<int>();
            for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
            {
                if (this.primitive.OpeningList.IsCircle(i))
                {
                    Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                    Math.Point wkposition3 = this.GetOpeningPoints(i)[0];
                    openingEditCircle.Center = wkposition3;
                    // Circles are divided into polygon points with DivideLevel set to 5 for this
                    // call, and the user's level is restored right after, so the test does not
                    // depend on the current drawing setting.
                    Int32 divideLevel = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;
                    Point2DArray openingPoints2D = this.primitive.GetPolyface().CreateOpeningPoints(openingEditCircle.Divide(Calc.DefaultDivideSetting));
                    Application.DrawingSettings.DivideLevel = divideLevel;
                    // The centre is first moved to its world position from GetOpeningPoints so
                    // that CreateOpeningPoints gets world points, like the points it receives for
                    // polygons.
                    int spatial = (int)this.primitive.GetVertexs().Spatial(openingPoints2D) & 1;
                    if (spatial == 0)
                    {
                        list.Add(i);
                    }
                }
                else
                {
                    ValleLia.Primitives.PolyfaceSolid primitive = this.primitive;
                    int spatial = (int)this.primitive.GetVertexs().Spatial(primitive.OpeningList.GetOpeningPoints2D(i)) & 1;
                    if (spatial == 0)
                    {
                        list.Add(i);
                    }
                }
            }

            // Handled from the highest index down. Each call lowers the stored indices above the
            // deleted one, and going downward keeps the smaller indices still waiting in the list
            // valid.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                this.DeleteOpeningChangeLinkedItem(list[i]);
            }

            // Slots are set to null instead of removed, so the indices in the list keep pointing
            // at the right openings until the compaction step.
            for (int i = 0; i < list.Count; i++)
            {
                this.primitive.OpeningList.SetOpeningPoints(list[i], (Point2DArray)null);
            }

            int openingCount = this.primitive.OpeningList.Count();
            // When a null slot is removed, both i and the count step back so the item that shifted
            // into slot i is checked next. Example: slots [a, null, b, null] end as [a, b].
            for (int i = 0; i < openingCount; i++)
            {
                if (this.primitive.OpeningList.GetOpeningPoints2D(i) == null)
                {
                    this.primitive.OpeningList.RemoveAt(i);
                    openingCount--;
                    i--;
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Uses the same Spatial test as OptimizationOpenings but only reports the result. It
        /// returns true at the first failing opening and changes nothing.
        /// </summary>
        public bool IsOpeningError()
        {
            if (this.IsOpeningSet() == false)
            {
                return false;
            }

            for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
            {
                if (this.primitive.OpeningList.IsCircle(i))
                {
                    Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                    Math.Point wkposition3 = this.GetOpeningPoints(i)[0];
                    openingEditCircle.Center = wkposition3;
                    Int32 divideLevel = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;
                    Point2DArray openingPoints2D = this.primitive.GetPolyface().CreateOpeningPoints(openingEditCircle.Divide(Calc.DefaultDivideSetting));
                    Application.DrawingSettings.DivideLevel = divideLevel;
                    int spatial = (int)this.primitive.GetVertexs().Spatial(openingPoints2D) & 1;
                    if (spatial == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    ValleLia.Primitives.PolyfaceSolid primitive = this.primitive;
                    int spatial = (int)this.primitive.GetVertexs().Spatial(primitive.OpeningList.GetOpeningPoints2D(i)) & 1;
                    if (spatial == 0)
                    {
                        return true;
                    }
                }
            }

            System.GC.KeepAlive(this);
            return false;
        }

        public bool IsOpeningSet()
        {
            if (this.primitive.OpeningList.Count() <= 0)
            {
                return false;
            }

            System.GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Searches every entity linked to this one for linkage items that point back at this ID
        /// and whose Parameter1 names an opening point or an opening edge. Items on the deleted
        /// opening are removed. Items on a higher opening are removed and later added back with the
        /// opening index lowered by one.
        /// </summary>
        public void DeleteOpeningChangeLinkedItem(int deleteOpeningIndex)
        {
            this.Backup();
            List<uint> linkedList = this.GetLinkedList();
            if (linkedList != null)
            {
                List<LinkageItem> list = new List<LinkageItem>();
                IEnumerator<uint> enumerator = linkedList.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        uint linkedID = enumerator.Current;
                        DbEntity entity = base.FindEntity(linkedID);
                        if (entity != null)
                        {
                            int i = 0;
                            if (0 < entity.CountLinkageItem())
                            {
                                do
                                {
                                    LinkageItem linkageItem = entity.GetLinkageItem(i);
                                    if (linkageItem.ID == base.ID)
                                    {
                                        if (string.IsNullOrEmpty(linkageItem.Parameter1) == false)
                                        {
                                            string parameter = linkageItem.Parameter1;
                                            string parameterName = StringConvert.GetParameterName(parameter);
                                            // Parameter1 has the form Name(opening)(point) for
                                            // pass points and Name(opening)(point)[t] for on-line
                                            // points. The first parenthesis holds the opening
                                            // index and the second the point index.
                                            if (parameterName == "OpeningPassPointOfLower" || parameterName == "OpeningPassPointOfUpper" || parameterName == "OnLineOpeningOfLower" || parameterName == "OnLineOpeningOfUpper" || parameterName == "OnLineOpening")
                                            {
                                                int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(parameter, 0);
                                                int parameterParenthesisToInt2 = StringConvert.GetParameterParenthesisToInt(parameter, 1);
                                                double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(parameter, 0);
                                                if (parameterParenthesisToInt == deleteOpeningIndex)
                                                {
                                                    // After a deletion the following items shift down
                                                    // one place, so i is stepped back to read the item
                                                    // that moved into slot i.
                                                    entity.DeleteLinkageItem(linkageItem.Name);
                                                    i--;
                                                }
                                                else if (parameterParenthesisToInt > deleteOpeningIndex)
                                                {
                                                    LinkageItem linkageItem2 = new LinkageItem(linkageItem);
                                                    entity.DeleteLinkageItem(linkageItem.Name);
                                                    if (parameterName == "OpeningPassPointOfLower" || parameterName == "OpeningPassPointOfUpper")
                                                    {
                                                        int pointIndex = parameterParenthesisToInt2;
                                                        int openingIndex = parameterParenthesisToInt - 1;
                                                        // Example: after deleting opening 1,
                                                        // "OpeningPassPointOfLower(3)(2)" is rewritten as
                                                        // "OpeningPassPointOfLower(2)(2)".
                                                        linkageItem2.Parameter1 = parameterName + "(" + openingIndex + ")(" + pointIndex + ")";
                                                    }
                                                    else
                                                    {
                                                        double interpolater = parameterBracketToDouble;
                                                        int pointIndex = parameterParenthesisToInt2;
                                                        int openingIndex = parameterParenthesisToInt - 1;
                                                        // Example: after deleting opening 1,
                                                        // "OnLineOpening(3)(2)[0.25]" becomes
                                                        // "OnLineOpening(2)(2)[0.25]". The fraction is kept
                                                        // and Parameter2 is carried over unchanged.
                                                        linkageItem2.Parameter1 = parameterName + "(" + openingIndex + ")(" + pointIndex + ")[" + interpolater + "]";
                                                    }

                                                    list.Add(linkageItem2);
                                                    i--;
                                                }
                                            }
                                        }
                                    }

                                    i++;
                                }
                                while (i < entity.CountLinkageItem());
                            }

                            // Rewritten items are added back only after the scan, so the loop
                            // never meets them again. The list is cleared before the next linked
                            // entity.
                            IEnumerator<LinkageItem> enumerator2 = list.GetEnumerator();
                            if (enumerator2.MoveNext())
                            {
                                do
                                {
                                    LinkageItem current = enumerator2.Current;
                                    entity.AddLinkageItem(current.Name, this, current.Parameter1, current.Parameter2);
                                }
                                while (enumerator2.MoveNext());
                            }

                            list.Clear();
                        }
                    }
                    while (enumerator.MoveNext());
                }

                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Replaces this solid's openings with those from openingList through OpeningList.Copy. It
        /// calls no Backup and renumbers no linkage items.
        /// </summary>
        public void CopyOpeningList(OpeningList openingList)
        {
            this.primitive.OpeningList.Clear();
            for (int i = 0; i < openingList.Count(); i++)
            {
                this.primitive.OpeningList.Copy(openingList);
            }

            System.GC.KeepAlive(this);
        }

        #endregion

        #region 補助機能

        /// <summary>
        /// Returns the upper or lower face vertex positions, one per polyface vertex. Stretch tests
        /// these against the selection range.
        /// </summary>
        private PointArray GetPolyfaceSolidEdgePoints(bool upperFlag)
        {
            PointArray pointArray = new PointArray();
            Polyface polyface = this.Polyface;
            if (upperFlag)
            {
                for (int i = 0; i < polyface.Vertexs.Count; i++)
                {
                    Math.Point wkposition = this.get_PassPointOfUpper(i);
                    pointArray.Add(wkposition);
                }
            }
            else
            {
                for (int i = 0; i < polyface.Vertexs.Count; i++)
                {
                    Math.Point wkposition = this.get_PassPointOfLower(i);
                    pointArray.Add(wkposition);
                }
            }

            System.GC.KeepAlive(this);
            return pointArray;
        }

        /// <summary>
        /// Encodes what the selection covers: 0 when every lower corner is selected, 1 when every
        /// upper corner is selected (both can be present), otherwise i+2 for each vertex selected
        /// on both faces. If either flag array is shorter than the vertex count, the result is
        /// empty.
        /// </summary>
        private Int32Collection GetStretchType(bool[] upCornerFlag, bool[] lwCornerFlag)
        {
            Boolean isSelected = true;
            Int32Collection int32Collection = new Int32Collection();
            Int32 count = this.Polyface.Vertexs.Count;
            if (upCornerFlag.Length >= count && lwCornerFlag.Length >= count)
            {
                // The 0 code is added only when the loop reaches the last index without hitting an
                // unselected corner. Example: 4 vertices with lower flags all true give {0}.
                for (int i = 0; i < count; i++)
                {
                    if (lwCornerFlag[i] == false)
                    {
                        break;
                    }

                    if (i == count - 1)
                    {
                        int32Collection.Add(0);
                    }
                }

                for (int i = 0; i < count; i++)
                {
                    if (upCornerFlag[i] == false)
                    {
                        break;
                    }

                    if (i == count - 1)
                    {
                        int32Collection.Add(1);
                    }
                }

                // Single-vertex codes are used only when neither whole face is selected. Example:
                // lower flags [T,T,F,F] with upper flags [T,T,F,F] give {2,3}, while upper flags
                // [T,F,F,F] with all lower flags false give nothing.
                if (int32Collection.Count == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (upCornerFlag[i] == isSelected && lwCornerFlag[i] == isSelected)
                        {
                            int32Collection.Add(i + 2);
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
            return int32Collection;
        }

        /// <summary>
        /// Vertex codes move one outline vertex by the stretch amounts along Vector and YVector.
        /// Face codes change Depth. The outline is then re-centred and written back, or the entity
        /// is deleted when the result collapses.
        /// </summary>
        private void PolyfaceSolidStretch(StretchArg arg, Int32Collection stretchTypes)
        {
            PointArray points = this.primitive.GetPoints();
            foreach (int stretchType in stretchTypes)
            {
                if (stretchType >= 2)
                {
                    // Example: code 4 moves vertex 2. If GetStretchValue reports 30 along Vector
                    // and 0 along YVector, that vertex moves 30 along Vector.
                    int vertexIndex = stretchType - 2;
                    Math.Point vector3 = this.primitive.Vector;
                    Math.Point wkposition = this.primitive.Vector * (double)arg.GetStretchValue(vector3);
                    Math.Point item = points[vertexIndex] + wkposition;
                    points[vertexIndex] = item;
                    Math.Point yvector = this.primitive.YVector;
                    Math.Point wkposition2 = this.primitive.YVector * (double)arg.GetStretchValue(yvector);
                    Math.Point item2 = points[vertexIndex] + wkposition2;
                    points[vertexIndex] = item2;
                    Math.Point orgpoints = points[vertexIndex];
                    orgpoints.Round();
                }
                else if (stretchType == 0 || stretchType == 1)
                {
                    // The stretch is measured along the unit direction from the upper centre to
                    // the lower centre. For code 1 the sign is flipped, so moving the selected
                    // face away from the other face adds depth.
                    Math.Point centerPointOfUpper = this.CenterPointOfUpper;
                    Math.Point wkposition3 = this.CenterPointOfLower - centerPointOfUpper;
                    Math.Point wkposition = wkposition3.UnitVector();
                    double stretchValue = (double)arg.GetStretchValue(wkposition);
                    if (stretchType == 1)
                    {
                        stretchValue = -stretchValue;
                    }

                    double depth = this.Depth + stretchValue;
                    // Example: Depth 300 with a stretch of 50 on code 0 gives 350. With -320 it
                    // gives -20, which is below 0.01, so the entity is deleted and the method
                    // returns.
                    if (depth < 0.01)
                    {
                        base.Delete();
                        System.GC.KeepAlive(this);
                        return;
                    }

                    depth = Calc.Round(depth);
                    int arrangeBaseID = this.arrangeBaseID;
                    // Code 0 means the lower face was selected, so the upper face is anchored
                    // (mode 1) and the lower face moves. Code 1 does the reverse. The original
                    // anchor is put back afterwards.
                    if (stretchType == 0)
                    {
                        this.arrangeBaseID = 1;
                        this.Depth = depth;
                    }
                    else if (stretchType == 1)
                    {
                        this.arrangeBaseID = 0;
                        this.Depth = depth;
                    }

                    this.arrangeBaseID = arrangeBaseID;
                }
            }

            // The outline is treated as collapsed only when every vertex is near the next one,
            // with the last compared to the first. A collapsed outline deletes the entity.
            bool allMerged = true;
            for (int i = 0; i < points.Count; i++)
            {
                Int32 nextIndex;
                if (i == points.Count - 1)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = i + 1;
                }

                Math.Point nextPoint = points[nextIndex];
                if (points[i].IsNear(nextPoint) == false)
                {
                    allMerged = false;
                    break;
                }
            }

            if (allMerged == false)
            {
                // The primitive's Point is set to the centre of the outline's min/max box before
                // the points are written back with SetPoints.
                Math.Point wkposition3 = points.Minimum();
                Math.Point wkposition = points.Maximum();
                Math.Point wkposition4 = new Math.Point((wkposition.X + wkposition3.X) * 0.5, (wkposition.Y + wkposition3.Y) * 0.5, (wkposition.Z + wkposition3.Z) * 0.5);
                this.primitive.Point = wkposition4;
                this.primitive.SetPoints(points, false);
                System.GC.KeepAlive(this);
                return;
            }

            base.Delete();
        }

        /// <summary>
        /// The tracker sits at the midpoint of the arranged edge. Its user data records the edge
        /// index, the midpoint and the direction Normal x edge vector, normalised, which lies in
        /// the outline plane at right angles to the edge. If the base class returns no tracker,
        /// null is returned.
        /// </summary>
        private Tracker CreateMoveLineOfPolyfaceSolidTracker(IDrawingSurface drawingSurface, int lineIndex)
        {
            Math.Line edgeLine = this.get_EdgeLine(lineIndex);
            Math.Point wkposition = (edgeLine.S + edgeLine.E) / 2.0;
            Math.Point vector = edgeLine.Vector;
            vector = Math.Point.Cross(this.Normal, vector);
            vector.Normalize();
            string userData = string.Format("TrackerInfo|{0}|{1}|{2}", lineIndex, wkposition, vector);
            Tracker tracker = base.CreateBasicTracker(drawingSurface, wkposition, "Cmd.General.MoveLine", userData);
            if (tracker == null)
            {
                return null;
            }

            tracker.ClientColorNo = SystemColorNo.GraySpace13;
            tracker.Type = TrackerType.Normal;
            tracker.CursorName = "ModifyOnAxis";
            tracker.Mode = TrackerMode.Normal;
            return tracker;
        }

        #endregion

        /// <summary>
        /// The primitive's beam box, shifted by ExternalBasePoint when the entity is external.
        /// </summary>
        public virtual Box GetBeamPenetrationAreaBaseBox()
        {
            Box boundingBox = this.primitive.GetBeamBox();
            if (this.IsExternal)
            {
                Math.Point externalBasePoint = this.ExternalBasePoint;
                boundingBox.op_AdditionAssignment(externalBasePoint);
            }

            System.GC.KeepAlive(this);
            return boundingBox;
        }

        public void ClearPoints()
        {
            this.Backup();
            this.primitive.ClearVertexs();
            System.GC.KeepAlive(this);
        }

        public void Add(PointArray points)
        {
            this.Backup();
            this.primitive.AddPoint(points);
            System.GC.KeepAlive(this);
        }

        public void Add(Math.Point point)
        {
            this.Backup();
            this.primitive.AddPoint(point);
            System.GC.KeepAlive(this);
        }

        public void InsertPoint(int index, PointArray points)
        {
            // Allows index == VertexCount, which appends. Negative indices and larger ones are
            // ignored without calling Backup.
            if (this.primitive.VertexCount < index || 0 > index)
            {
                System.GC.KeepAlive(this);
                return;
            }

            this.Backup();
            this.primitive.InsertPoint(index, points);
            System.GC.KeepAlive(this);
        }

        public void InsertPoint(int index, Math.Point point)
        {
            if (this.primitive.VertexCount < index || 0 > index)
            {
                System.GC.KeepAlive(this);
                return;
            }

            this.Backup();
            this.primitive.InsertPoint(index, point);
            System.GC.KeepAlive(this);
        }

        public void RemoveAtPoint(int index)
        {
            // Unlike insertion, the index must be below VertexCount.
            if (index < 0 || this.primitive.VertexCount <= index)
            {
                System.GC.KeepAlive(this);
                return;
            }

            this.Backup();
            this.primitive.RemoveAtPoint(index);
            System.GC.KeepAlive(this);
        }

        public void MovePoint(List<int> moveIndex, Math.Point moveVector)
        {
            this.Backup();
            this.primitive.MovePoint(moveIndex, moveVector);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// primitive.AdjustBasePoint may change the outline's reference point. Openings are saved
        /// as world points before that call and stored again afterwards, so they keep their place
        /// in the world. OptimizationOpenings then drops any that fail the outline test.
        /// </summary>
        public void AdjustBasePoint()
        {
            this.Backup();
            List<PointArray> list = new List<PointArray>();
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < this.GetOpeningCount(); i++)
                {
                    PointArray openingPoints = this.GetOpeningPoints(i);
                    list.Add(openingPoints);
                }
            }

            this.primitive.AdjustBasePoint();
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (this.primitive.OpeningList.IsCircle(i))
                    {
                        Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                        Math.Point wkposition3 = list[i][0];
                        // A circle is restored from its saved world centre, list[i][0], and keeps
                        // the radius it had before.
                        this.SetOpeningEditCircle(null, i, wkposition3, openingEditCircle.Radius);
                    }
                    else
                    {
                        this.SetOpeningPoints(i, list[i]);
                    }
                }

                this.OptimizationOpenings();
            }
        }

        public void Normalize()
        {
            this.Backup();
            this.primitive.Normalize();
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets every vertex to Normal, which removes all arc vertices. It calls no Backup.
        /// </summary>
        public void ResetVertexTypes()
        {
            for (int i = 0; i < this.primitive.VertexCount; i++)
            {
                this.primitive[i] = PolyfaceSolidVertexType.Normal;
            }

            System.GC.KeepAlive(this);
        }

        #region オーバライド

        public override string EntityType
        {
            get
            {
                return "General.PolyfaceSolid.PolyfaceSolid";
            }
        }

        /// <summary>
        /// Beams, walls and slabs are treated as perforated in shading, and CreateShadingEntity
        /// adds drill geometry for them when the settings ask for it.
        /// </summary>
        public override bool PerforatedEntityInShading
        {
            get
            {
                bool isBeamWallOrSlab = this.IsIfcBeam() || this.IsIfcWall() || this.IsIfcSlab();
                return isBeamWallOrSlab;
            }
        }

        public virtual bool IsUserInput
        {
            get
            {
                return this.isUserInput;
            }
            set
            {
                if (this.isUserInput == value)
                {
                    return;
                }

                this.Backup();
                this.isUserInput = value;
            }
        }

        /// <summary>
        /// The setter rounds first. Any assignment turns isUserInput on; the setter returns early
        /// only when the value is the same and isUserInput is already true. Example: with
        /// isUserInput false and distance 0, assigning 0 still calls Backup and sets the flag.
        /// </summary>
        public virtual double UserInputDistance
        {
            get
            {
                return this.userInputDistance;
            }
            set
            {
                value = Calc.RoundEntity(value);
                if (value == this.userInputDistance && this.isUserInput)
                {
                    return;
                }

                this.Backup();
                this.userInputDistance = value;
                this.isUserInput = true;
            }
        }

        /// <summary>
        /// Built only for IFC beams whose base box normal is parallel to Z and whose edge points 0
        /// to 3 share one Z, so the box is level. Every other case returns a default Box.
        /// </summary>
        public virtual Box SearchAreaBox
        {
            get
            {
                Box searchBox = default(Box);
                if (this.IsIfcBeam() == false)
                {
                    return searchBox;
                }

                Box baseBox = this.GetBeamPenetrationAreaBaseBox();
                Math.Point zvector = Math.Point.ZVector;
                if (baseBox.Normal.IsParallel(zvector))
                {
                    Math.Point edge1 = baseBox.get_Edge(1);
                    Math.Point edge0 = baseBox.get_Edge(0);
                    if (Calc.IsNearValue(edge0.Z, edge1.Z))
                    {
                        Math.Point edge2 = baseBox.get_Edge(2);
                        edge0 = baseBox.get_Edge(0);
                        if (Calc.IsNearValue(edge0.Z, edge2.Z))
                        {
                            Math.Point edge3 = baseBox.get_Edge(3);
                            edge0 = baseBox.get_Edge(0);
                            if (Calc.IsNearValue(edge0.Z, edge3.Z))
                            {
                                FloorHeightSetting floorHeightSetting = this.FloorHeightSetting;
                                string text = "";
                                double height = 0.0;
                                // Without a search floor name, the height comes from the floor
                                // settings at the Z of plane 1's centre. With a name, it is taken
                                // relative to that floor. A height of zero or less gives the
                                // default box.
                                if (string.IsNullOrEmpty(this.SearchFloorName))
                                {
                                    Math.Rectangle lowerPlane = baseBox.get_Plane(1);
                                    floorHeightSetting.GetReviceHeight(true, lowerPlane.Center.Z, ref text, ref height);
                                }
                                else
                                {
                                    Math.Rectangle lowerPlane = baseBox.get_Plane(1);
                                    height = floorHeightSetting.GetReviceHeightFromFloor(lowerPlane.Center.Z, this.SearchFloorName);
                                }

                                if (height <= 0.0)
                                {
                                    System.GC.KeepAlive(this);
                                    return searchBox;
                                }

                                // The box keeps the beam's width, height and axes and takes the
                                // floor height as its depth. Its centre is plane 1's centre moved
                                // by height against the box normal. Example: centre z=3000, normal
                                // +Z and height 2500 give a centre at z=500 and a depth of 2500.
                                Math.Point offset = baseBox.Normal * height;
                                Math.Rectangle plane = baseBox.get_Plane(1);
                                Math.Point center = plane.Center - offset;
                                searchBox.Center = center;
                                searchBox.Vector = baseBox.Vector;
                                searchBox.Normal = baseBox.Normal;
                                searchBox.Width = baseBox.Width;
                                searchBox.Height = baseBox.Height;
                                searchBox.Depth = height;
                                System.GC.KeepAlive(this);
                                return searchBox;
                            }
                        }
                    }
                }

                System.GC.KeepAlive(this);
                return searchBox;
            }
        }

        /// <summary>
        /// Builds a fresh entity and fills it through Copy, so the clone gets its own primitive
        /// instance filled by primitive.Copy.
        /// </summary>
        public override DbEntity Clone()
        {
            PolyfaceSolid wkposition = new PolyfaceSolid();
            wkposition.Copy(this);
            return wkposition;
        }

        /// <summary>
        /// The base state is always copied. The primitive and the entity-only fields are copied
        /// only when the source is a PolyfaceSolid; other sources stop after base.Copy.
        /// </summary>
        public override void Copy(DbEntity sourceEntity)
        {
            base.Copy(sourceEntity);
            ValleLia.Entities.General.PolyfaceSolid entity = sourceEntity as PolyfaceSolid;
            if (entity == null)
            {
                return;
            }

            this.primitive.Copy(entity.primitive);
            this.arrangeBaseID = entity.arrangeBaseID;
            this.beamNumberCode = entity.beamNumberCode;
            this.beamNumberSubCode = entity.beamNumberSubCode;
            this.searchFloorName = entity.searchFloorName;
            this.isUserInput = entity.isUserInput;
            this.userInputDistance = entity.userInputDistance;
        }

        public override void Read(DictionaryReader reader)
        {
            // BaseFloorName is read into baseFloor before base.Read and the primitive are read.
            // The entity fields that follow use the same keys that Write uses.
            string text = null;
            reader.ReadString("BaseFloorName", ref text);
            this.baseFloor = text;
            base.Read(reader);
            this.primitive.Read(reader, "");
            reader.ReadInt32("ArrangeBaseID", ref this.arrangeBaseID);
            reader.ReadString("BeamNumberCode", ref this.beamNumberCode);
            reader.ReadString("BeamNumberSubCode", ref this.beamNumberSubCode);
            reader.ReadBoolean("IsUserInput", ref this.isUserInput);
            reader.ReadDouble("UserInputDistance", ref this.userInputDistance);
            reader.ReadString("SearchFloorName", ref this.searchFloorName);
            System.GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);
            this.primitive.Write(writer, "");
            writer.WriteString("BaseFloorName", this.baseFloor);
            writer.WriteInt32("ArrangeBaseID", this.arrangeBaseID);
            writer.WriteString("BeamNumberCode", this.beamNumberCode);
            writer.WriteString("BeamNumberSubCode", this.beamNumberSubCode);
            writer.WriteBoolean("IsUserInput", this.isUserInput);
            writer.WriteDouble("UserInputDistance", this.userInputDistance);
            writer.WriteString("SearchFloorName", this.searchFloorName);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The base class is asked first. Otherwise GetParameterName strips the index and fraction
        /// parts, and the remaining name selects a fixed value, an indexed vertex or edge point, or
        /// an opening point. Unknown names return false.
        /// </summary>
        public override bool GetParameter(string name, ref string value)
        {
            if (base.GetParameter(name, ref value))
            {
                return true;
            }

            string parameterName = StringConvert.GetParameterName(name);
            if (parameterName == "Normal")
            {
                Math.Point wkposition = this.Normal;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "Vector")
            {
                Math.Point wkposition = this.Vector;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "YVector")
            {
                Math.Point wkposition = this.YVector;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "PenColor")
            {
                short wkposition = this.PenColor;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "PenWidth")
            {
                short wkposition = this.PenWidth;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "PenPattern")
            {
                short wkposition = this.PenPattern;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "HatchStyleType")
            {
                short wkposition = this.HatchStyleType;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "HatchPitch")
            {
                float wkposition = this.HatchPitch;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "HatchWidth")
            {
                short wkposition = this.HatchWidth;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "Paint")
            {
                PaintFlags paintFlags = this.Paint;
                value = paintFlags.ToString();
                return true;
            }

            if (parameterName == "CGColor")
            {
                uint wkposition = this.CGColor;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "BeamNumberCode")
            {
                value = this.BeamNumberCode;
                return true;
            }

            if (parameterName == "BeamNumberSubCode")
            {
                value = this.BeamNumberSubCode;
                return true;
            }

            if (parameterName == "Width")
            {
                double roundedWidth = Calc.RoundEntity(this.Width);
                value = roundedWidth.ToString();
                return true;
            }

            if (parameterName == "Height")
            {
                double roundedHeight = Calc.RoundEntity(this.Height);
                value = roundedHeight.ToString();
                return true;
            }

            if (parameterName == "Depth")
            {
                double roundedDepth = Calc.RoundEntity(this.Depth);
                value = roundedDepth.ToString();
                return true;
            }

            if (parameterName == "Area")
            {
                double area = this.Area;
                value = area.ToString();
                return true;
            }

            if (parameterName == "Volume")
            {
                double volume = this.Volume;
                value = volume.ToString();
                return true;
            }

            if (parameterName == "HideRidgeline")
            {
                bool hideRidgeline = this.HideRidgeline;
                value = hideRidgeline.ToString();
                return true;
            }

            if (parameterName == "IsUserInput")
            {
                bool wkuserInputDistance = this.IsUserInput;
                value = wkuserInputDistance.ToString();
                return true;
            }

            if (parameterName == "DistanceUnderBeam")
            {
                double roundedDistance = Calc.RoundEntity(this.UserInputDistance);
                value = roundedDistance.ToString();
                return true;
            }

            // Returns a fixed text, not a number, because the automatic distance is not computed
            // by this entity.
            if (parameterName == "DistanceUnderBeamAuto")
            {
                value = "(図面に依存)";
                return true;
            }

            if (parameterName == "SearchFloorName")
            {
                value = this.SearchFloorName;
                return true;
            }

            // The anchor mode is exposed under the name ArrangeBaseOfCylinder. SetParameter
            // accepts the same name.
            if (parameterName == "ArrangeBaseOfCylinder")
            {
                Int32 wkposition5 = this.ArrangeBaseID;
                value = wkposition5.ToString();
                return true;
            }

            if (parameterName == "BasePoint")
            {
                Math.Point wkposition = this.BasePoint;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "CenterPointOfLower")
            {
                Math.Point wkposition = this.CenterPointOfLower;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "CenterPointOfUpper")
            {
                Math.Point wkposition = this.CenterPointOfUpper;
                value = wkposition.ToString();
                return true;
            }

            if (parameterName == "CenterPoint")
            {
                Math.Point wkposition = this.CenterPoint;
                value = wkposition.ToString();
                return true;
            }

            // Names such as "PassPointOfLower(2)" give vertex 2 on the lower face. An index
            // outside 0 to VertexCount-1 returns false and leaves value untouched.
            if (parameterName == "PassPointOfLower")
            {
                int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
                if (parameterParenthesisToInt >= 0 && parameterParenthesisToInt < this.primitive.VertexCount)
                {
                    Math.Point wkposition = this.get_PassPointOfLower(parameterParenthesisToInt);
                    value = wkposition.ToString();
                    return true;
                }

                System.GC.KeepAlive(this);
                return false;
            }

            if (parameterName == "PassPointOfUpper")
            {
                int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
                if (parameterParenthesisToInt >= 0 && parameterParenthesisToInt < this.primitive.VertexCount)
                {
                    Math.Point wkposition = this.get_PassPointOfUpper(parameterParenthesisToInt);
                    value = wkposition.ToString();
                    return true;
                }

                System.GC.KeepAlive(this);
                return false;
            }

            // "OnLineOfLower(i)[t]" gives the point at fraction t along outline edge i on the
            // lower face. Arc edges are followed as arcs.
            if (parameterName == "OnLineOfLower")
            {
                int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
                if (parameterParenthesisToInt >= 0 && parameterParenthesisToInt < this.primitive.VertexCount)
                {
                    double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
                    Math.Point wkposition = this.get_OnLinePointOfLower(parameterParenthesisToInt, parameterBracketToDouble);
                    value = wkposition.ToString();
                    return true;
                }

                System.GC.KeepAlive(this);
                return false;
            }

            if (parameterName == "OnLineOfUpper")
            {
                int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
                if (parameterParenthesisToInt >= 0 && parameterParenthesisToInt < this.primitive.VertexCount)
                {
                    double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
                    Math.Point wkposition = this.get_OnLinePointOfUpper(parameterParenthesisToInt, parameterBracketToDouble);
                    value = wkposition.ToString();
                    return true;
                }

                System.GC.KeepAlive(this);
                return false;
            }

            // "OnLine(i)[t]" interpolates up the side edge from lower vertex i to upper vertex i.
            if (parameterName == "OnLine")
            {
                int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(name, 0);
                if (parameterParenthesisToInt >= 0 && parameterParenthesisToInt < this.primitive.VertexCount)
                {
                    double parameterBracketToDouble = StringConvert.GetParameterBracketToDouble(name, 0);
                    Math.Point wkposition = this.get_OnLinePoint(parameterParenthesisToInt, parameterBracketToDouble);
                    value = wkposition.ToString();
                    return true;
                }

                System.GC.KeepAlive(this);
                return false;
            }

            // Any name left over is read as an opening name "Name(j)(k)[t]", where j is the
            // opening, k the point and t the fraction. Lower and upper points of every opening are
            // computed before j and k are checked.
            if (this.IsOpeningSet() == false)
            {
                return false;
            }

            int parameterParenthesisToInt2 = StringConvert.GetParameterParenthesisToInt(name, 0);
            double parameterBracketToDouble2 = StringConvert.GetParameterBracketToDouble(name, 0);
            PointArray[] array = new PointArray[this.GetOpeningCount()];
            for (int j = 0; j < this.GetOpeningCount(); j++)
            {
                array[j] = this.GetOpeningLowerPoints(j);
            }

            PointArray[] upperPoints = new PointArray[this.GetOpeningCount()];
            for (int j = 0; j < this.GetOpeningCount(); j++)
            {
                upperPoints[j] = this.GetOpeningUpperPoints(j);
            }

            if (parameterParenthesisToInt2 < 0 || parameterParenthesisToInt2 >= array.Length)
            {
                return false;
            }

            int parameterParenthesisToInt3 = StringConvert.GetParameterParenthesisToInt(name, 1);
            if (parameterParenthesisToInt3 < 0 || parameterParenthesisToInt3 >= array[parameterParenthesisToInt2].Count)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // The edge after point k wraps to point 0. Example: a 4-point opening with k=3 uses
            // the edge from point 3 to point 0.
            int nextIndex = (parameterParenthesisToInt3 >= array[parameterParenthesisToInt2].Count - 1) ? 0 : (parameterParenthesisToInt3 + 1);
            // For circle openings, each array entry holds only the centre. The circle from
            // GetOpeningEditCircle is re-centred on the lower and upper faces, and the names
            // choose one of its four Edges points (k below 4), the circle itself, or its centre.
            if (this.primitive.OpeningList.IsCircle(parameterParenthesisToInt2))
            {
                Math.Circle lowerCircle = this.GetOpeningEditCircle(parameterParenthesisToInt2);
                Math.Circle upperCircle = lowerCircle;
                lowerCircle.Center = array[parameterParenthesisToInt2][0];
                upperCircle.Center = upperPoints[parameterParenthesisToInt2][0];
                if (parameterName == "OpeningCenterPointOfLower" && parameterParenthesisToInt3 < 4)
                {
                    value = lowerCircle.Edges[parameterParenthesisToInt3].ToString();
                    return true;
                }

                if (parameterName == "OpeningCenterPointOfUpper" && parameterParenthesisToInt3 < 4)
                {
                    value = upperCircle.Edges[parameterParenthesisToInt3].ToString();
                    return true;
                }

                if (parameterName == "OnLineOpeningOfLower")
                {
                    value = lowerCircle.ToString();
                    return true;
                }

                if (parameterName == "OnLineOpeningOfUpper")
                {
                    value = upperCircle.ToString();
                    return true;
                }

                if (parameterName == "OpeningCenterOfLower")
                {
                    Math.Point wkposition3 = array[parameterParenthesisToInt2][0];
                    value = wkposition3.ToString();
                    return true;
                }

                if (parameterName == "OpeningCenterOfUpper")
                {
                    Math.Point wkposition3 = upperPoints[parameterParenthesisToInt2][0];
                    value = wkposition3.ToString();
                    return true;
                }

                System.GC.KeepAlive(this);
                return false;
            }

            // Polygon openings: a pass point returns vertex k. OnLineOpeningOf… interpolates from
            // k to the next point at t. OnLineOpening interpolates from lower vertex k up to upper
            // vertex k. Example: "OnLineOpeningOfLower(0)(3)[0.5]" on a 4-point opening gives the
            // midpoint of lower points 3 and 0.
            if (parameterName == "OpeningPassPointOfLower" && parameterParenthesisToInt3 < array[parameterParenthesisToInt2].Count)
            {
                Math.Point wkposition3 = array[parameterParenthesisToInt2][parameterParenthesisToInt3];
                value = wkposition3.ToString();
            }
            else if (parameterName == "OpeningPassPointOfUpper" && parameterParenthesisToInt3 < upperPoints[parameterParenthesisToInt2].Count)
            {
                Math.Point wkposition3 = upperPoints[parameterParenthesisToInt2][parameterParenthesisToInt3];
                value = wkposition3.ToString();
            }
            else if (parameterName == "OnLineOpeningOfLower" && parameterParenthesisToInt3 < array[parameterParenthesisToInt2].Count)
            {
                Math.Point wkposition = array[parameterParenthesisToInt2][nextIndex];
                Math.Point wkposition4 = Math.Line.Lerp(array[parameterParenthesisToInt2][parameterParenthesisToInt3], wkposition, parameterBracketToDouble2);
                value = wkposition4.ToString();
            }
            else if (parameterName == "OnLineOpeningOfUpper" && parameterParenthesisToInt3 < upperPoints[parameterParenthesisToInt2].Count)
            {
                Math.Point wkposition = upperPoints[parameterParenthesisToInt2][nextIndex];
                Math.Point wkposition5 = Math.Line.Lerp(upperPoints[parameterParenthesisToInt2][parameterParenthesisToInt3], wkposition, parameterBracketToDouble2);
                value = wkposition5.ToString();
            }
            else
            {
                if (!(parameterName == "OnLineOpening") || parameterParenthesisToInt3 >= array[parameterParenthesisToInt2].Count)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }

                Math.Point wkposition = upperPoints[parameterParenthesisToInt2][parameterParenthesisToInt3];
                Math.Point wkposition6 = Math.Line.Lerp(array[parameterParenthesisToInt2][parameterParenthesisToInt3], wkposition, parameterBracketToDouble2);
                value = wkposition6.ToString();
            }

            return true;
        }

        /// <summary>
        /// Names are matched exactly, without the parsing GetParameter does. Each value goes
        /// through its property setter, so rounding, equality checks and Backup apply as in direct
        /// assignment.
        /// </summary>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
            {
                return true;
            }

            if (name == "PenColor")
            {
                this.PenColor = StringConvert.ToInt16(value);
                return true;
            }

            if (name == "PenWidth")
            {
                this.PenWidth = StringConvert.ToInt16(value);
                return true;
            }

            if (name == "PenPattern")
            {
                this.PenPattern = StringConvert.ToInt16(value);
                return true;
            }

            if (name == "HatchStyleType")
            {
                this.HatchStyleType = StringConvert.ToInt16(value);
                return true;
            }

            if (name == "HatchPitch")
            {
                this.HatchPitch = StringConvert.ToSingle(value);
                return true;
            }

            if (name == "HatchWidth")
            {
                this.HatchWidth = StringConvert.ToInt16(value);
                return true;
            }

            if (name == "Paint")
            {
                this.Paint = StringConvert.ToEnum<PaintFlags>(value);
                return true;
            }

            if (name == "CGColor")
            {
                this.CGColor = StringConvert.ToUInt32(value);
                return true;
            }

            if (name == "BeamNumberCode")
            {
                this.BeamNumberCode = value;
                return true;
            }

            if (name == "BeamNumberSubCode")
            {
                this.BeamNumberSubCode = value;
                return true;
            }

            if (name == "Width")
            {
                this.Width = StringConvert.ToDouble(value);
                return true;
            }

            if (name == "Height")
            {
                this.Height = StringConvert.ToDouble(value);
                return true;
            }

            if (name == "Depth")
            {
                this.Depth = StringConvert.ToDouble(value);
                return true;
            }

            if (name == "HideRidgeline")
            {
                this.HideRidgeline = StringConvert.ToBoolean(value);
                return true;
            }

            if (name == "SearchFloorName")
            {
                this.SearchFloorName = value;
                return true;
            }

            if (name == "IsUserInput")
            {
                this.IsUserInput = StringConvert.ToBoolean(value);
                return true;
            }

            if (name == "DistanceUnderBeam")
            {
                this.UserInputDistance = StringConvert.ToDouble(value);
                if (string.IsNullOrEmpty(value))
                {
                    this.IsUserInput = false;
                }

                return true;
            }

            // Only the anchor mode changes and the geometry stays as it is, but BasePoint and
            // Depth edits from now on use the new anchor.
            if (name == "ArrangeBaseOfCylinder")
            {
                this.ArrangeBaseID = StringConvert.ToInt32(value);
                return true;
            }

            // The point is parsed and assigned to BasePoint, which moves the whole solid so that
            // the anchor lands on it.
            if (name == "BasePoint")
            {
                Math.Point wkposition = Math.Point.Parse(value);
                this.BasePoint = wkposition;
                return true;
            }

            System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// Width, Height and Depth are each checked against 0.01 without stopping early, so every
        /// failing dimension adds its message. When errs is null, only the result is returned.
        /// </summary>
        public override bool CheckParameters(StringCollection errs)
        {
            bool valid = true;
            if (this.Width < 0.01)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("横に0以下の数値は指定できません");
                }
            }

            if (this.Height < 0.01)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("縦に0以下の数値は指定できません");
                }
            }

            if (this.Depth < 0.01)
            {
                valid = false;
                if (errs != null)
                {
                    errs.Add("高さに0以下の数値は指定できません");
                }
            }

            System.GC.KeepAlive(this);
            return valid;
        }

        /// <summary>
        /// Same category-prefixed names as GetPropertyIDs, except that the parameter-link list
        /// leaves out HideRidgeline, BasePoint, Normal and Vector.
        /// </summary>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            StringCollection parameterNamesOfParameterLink = base.GetParameterNamesOfParameterLink();
            parameterNamesOfParameterLink.Add("Design.PenColor");
            parameterNamesOfParameterLink.Add("Design.PenWidth");
            parameterNamesOfParameterLink.Add("Design.PenPattern");
            parameterNamesOfParameterLink.Add("Design.HatchStyleType");
            parameterNamesOfParameterLink.Add("Design.HatchPitch");
            parameterNamesOfParameterLink.Add("Design.HatchWidth");
            parameterNamesOfParameterLink.Add("Design.Paint");
            parameterNamesOfParameterLink.Add("Design.CGColor");
            // Beam-number entries are offered only when EnableBeamNumber holds, and the route
            // entries only for IFC beams.
            if (this.EnableBeamNumber)
            {
                parameterNamesOfParameterLink.Add("BeamNumber.BeamNumberCode");
                parameterNamesOfParameterLink.Add("BeamNumber.BeamNumberSubCode");
            }

            parameterNamesOfParameterLink.Add("Shape.Height");
            parameterNamesOfParameterLink.Add("Shape.Width");
            parameterNamesOfParameterLink.Add("Shape.Depth");
            parameterNamesOfParameterLink.Add("Shape.Area");
            parameterNamesOfParameterLink.Add("Shape.Volume");
            if (this.IsIfcBeam())
            {
                parameterNamesOfParameterLink.Add("Route.DistanceUnderBeam");
                parameterNamesOfParameterLink.Add("Route.DistanceUnderBeamAuto");
                parameterNamesOfParameterLink.Add("Route.SearchFloorName");
            }

            parameterNamesOfParameterLink.Add("Geometry.ArrangeBaseOfCylinder");
            System.GC.KeepAlive(this);
            return parameterNamesOfParameterLink;
        }

        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            StringCollection propertyIDs = base.GetPropertyIDs(arg);
            propertyIDs.Add("Design.PenColor");
            propertyIDs.Add("Design.PenWidth");
            propertyIDs.Add("Design.PenPattern");
            propertyIDs.Add("Design.HatchStyleType");
            propertyIDs.Add("Design.HatchPitch");
            propertyIDs.Add("Design.HatchWidth");
            propertyIDs.Add("Design.Paint");
            propertyIDs.Add("Design.CGColor");
            if (this.EnableBeamNumber)
            {
                propertyIDs.Add("BeamNumber.BeamNumberCode");
                propertyIDs.Add("BeamNumber.BeamNumberSubCode");
            }

            propertyIDs.Add("Shape.Height");
            propertyIDs.Add("Shape.Width");
            propertyIDs.Add("Shape.Depth");
            propertyIDs.Add("Shape.Area");
            propertyIDs.Add("Shape.Volume");
            propertyIDs.Add("Display.HideRidgeline");
            if (this.IsIfcBeam())
            {
                propertyIDs.Add("Route.DistanceUnderBeam");
                propertyIDs.Add("Route.DistanceUnderBeamAuto");
                propertyIDs.Add("Route.SearchFloorName");
            }

            propertyIDs.Add("Geometry.ArrangeBaseOfCylinder");
            propertyIDs.Add("Geometry.BasePoint");
            propertyIDs.Add("Geometry.Normal");
            propertyIDs.Add("Geometry.Vector");
            System.GC.KeepAlive(this);
            return propertyIDs;
        }

        /// <summary>
        /// Draws from the cloned primitive list. In drawings-comparison mode, Normal paint is shown
        /// as AuxillaryTop, and in check mode the pen colour is replaced by the check colour. If
        /// the base class creates no draw entity, null is returned.
        /// </summary>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
            if (drawEntity == null)
            {
                return null;
            }

            foreach (Primitive primitive in this.GetPrimitives(drawingSurface))
            {
                if (base.DrawingsComparison && primitive.Paint == PaintFlags.Normal)
                {
                    primitive.Paint = PaintFlags.AuxillaryTop;
                }

                if (base.CheckMode)
                {
                    System.Drawing.Color displayCheckColor = base.GetDisplayCheckColor();
                    primitive.SetPenColor(displayCheckColor);
                }

                primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
            }

            System.GC.KeepAlive(this);
            return drawEntity;
        }

        /// <summary>
        /// Registers the snap points named in GetParameter: the three centre points, each vertex
        /// projected onto both face planes, edge lines or arcs on both faces, side edges, and
        /// opening points and edges.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints searchPoints = new SearchPoints();
            Math.Point centerPointOfLower = this.CenterPointOfLower;
            searchPoints.AddPoint("CenterPointOfLower", centerPointOfLower, drawingSurface);
            Math.Point centerPointOfUpper = this.CenterPointOfUpper;
            searchPoints.AddPoint("CenterPointOfUpper", centerPointOfUpper, drawingSurface);
            Math.Point centerPoint = this.CenterPoint;
            searchPoints.AddPoint("CenterPoint", centerPoint, drawingSurface);
            for (int i = 0; i < this.primitive.VertexCount; i++)
            {
                Math.Point point = this.primitive.GetPoint(i);
                Plane planeOfLower = this.PlaneOfLower;
                Math.Point wkposition8 = planeOfLower.Project(point);
                searchPoints.AddPoint(PrmName.get_PassPointsOfLower(i), wkposition8, drawingSurface);
                Plane planeOfUpper = this.PlaneOfUpper;
                Math.Point wkposition9 = planeOfUpper.Project(point);
                searchPoints.AddPoint(PrmName.get_PassPointsOfUpper(i), wkposition9, drawingSurface);
            }

            // An arc edge is registered as an arc whose centre is projected onto each face. For a
            // vertex whose own edge is not an arc, the straight edge from the previous vertex into
            // it is registered under the previous vertex's index, together with that vertex's side
            // edge. This is skipped when the previous edge is itself an arc.
            for (int i = 0; i < this.primitive.VertexCount; i++)
            {
                Math.Arc arc = default(Math.Arc);
                if (this.primitive.TryGetArc(i, ref arc))
                {
                    Math.Arc wkposition7 = arc;
                    Plane planeOfLower = this.PlaneOfLower;
                    Math.Point wkposition8 = planeOfLower.Project(arc.Center);
                    wkposition7.Center = wkposition8;
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfLower(i), wkposition7, drawingSurface);
                    Math.Arc wkposition10 = arc;
                    Plane planeOfUpper = this.PlaneOfUpper;
                    Math.Point wkposition11 = planeOfUpper.Project(arc.Center);
                    wkposition10.Center = wkposition11;
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfUpper(i), wkposition10, drawingSurface);
                }
                else
                {
                    int previousIndex = i - 1;
                    int index = previousIndex;
                    if (previousIndex < 0)
                    {
                        index = this.primitive.VertexCount - 1;
                    }

                    Math.Arc previousArc = default(Math.Arc);
                    if (this.primitive.TryGetArc(index, ref previousArc))
                    {
                        continue;
                    }

                    Math.Point wkposition12 = this.primitive.GetPoint(i);
                    Math.Point wkposition13 = this.primitive.GetPoint(index);
                    Plane planeOfLower = this.PlaneOfLower;
                    Math.Point wkposition15 = planeOfLower.Project(wkposition12);
                    Plane planeOfUpper = this.PlaneOfUpper;
                    Math.Point wkposition16 = planeOfUpper.Project(wkposition12);
                    Plane wkposition17 = this.PlaneOfLower;
                    Math.Point wkposition18 = wkposition17.Project(wkposition13);
                    Plane item2 = this.PlaneOfUpper;
                    Math.Point wkposition19 = item2.Project(wkposition13);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfLower(index), wkposition18, wkposition15, drawingSurface);
                    searchPoints.AddOnLine(PrmName.get_OnLinesOfUpper(index), wkposition19, wkposition16, drawingSurface);
                    Math.Line item = new Math.Line(wkposition18, wkposition19);
                    searchPoints.AddOnLine(PrmName.get_OnLines(index), item, drawingSurface);
                }
            }

            // Lower opening points are gathered in the first loop, and the second loop needs them
            // to build the side lines between lower point i and upper point i.
            if (this.IsOpeningSet())
            {
                PointArray[] array = new PointArray[this.GetOpeningCount()];
                for (int j = 0; j < this.GetOpeningCount(); j++)
                {
                    array[j] = this.GetOpeningLowerPoints(j);
                    // A circle opening registers the circle, its four Edges points and its centre.
                    // These match the OpeningCenterPoint… and OpeningCenter… names in
                    // GetParameter.
                    if (this.primitive.OpeningList.IsCircle(j))
                    {
                        Math.Circle openingEditCircle = this.GetOpeningEditCircle(j);
                        openingEditCircle.Center = array[j][0];
                        searchPoints.AddOnLine(PrmName.get_OnLinesOpeningOfLower(j, 0), openingEditCircle, drawingSurface);
                        Math.Point wkposition21 = openingEditCircle.Edges[0];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfLower(j, 0), wkposition21, drawingSurface);
                        Math.Point wkposition22 = openingEditCircle.Edges[1];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfLower(j, 1), wkposition22, drawingSurface);
                        Math.Point wkposition23 = openingEditCircle.Edges[2];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfLower(j, 2), wkposition23, drawingSurface);
                        Math.Point wkposition24 = openingEditCircle.Edges[3];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfLower(j, 3), wkposition24, drawingSurface);
                        searchPoints.AddPoint(PrmName.get_OpeningCentersOfLower(j), openingEditCircle.Center, drawingSurface);
                    }
                    else
                    {
                        for (int i = 0; i < array[j].Count; i++)
                        {
                            Math.Point wkposition25 = array[j][i];
                            searchPoints.AddPoint(PrmName.get_OpeningPassPointsOfLower(j, i), wkposition25, drawingSurface);
                            int nextIndex;
                            if (i == array[j].Count - 1)
                            {
                                nextIndex = 0;
                            }
                            else
                            {
                                nextIndex = i + 1;
                            }

                            Math.Point wkposition26 = array[j][nextIndex];
                            Math.Point wkposition27 = array[j][i];
                            Math.Line item3 = new Math.Line(wkposition27, wkposition26);
                            searchPoints.AddOnLine(PrmName.get_OnLinesOpeningOfLower(j, i), item3, drawingSurface);
                        }
                    }
                }

                PointArray[] upperPoints = new PointArray[this.GetOpeningCount()];
                for (int j = 0; j < this.GetOpeningCount(); j++)
                {
                    upperPoints[j] = this.GetOpeningUpperPoints(j);
                    if (this.primitive.OpeningList.IsCircle(j))
                    {
                        Math.Circle openingEditCircle2 = this.GetOpeningEditCircle(j);
                        openingEditCircle2.Center = upperPoints[j][0];
                        searchPoints.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(j, 0), openingEditCircle2, drawingSurface);
                        Math.Point wkposition28 = openingEditCircle2.Edges[0];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(j, 0), wkposition28, drawingSurface);
                        Math.Point wkposition29 = openingEditCircle2.Edges[1];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(j, 1), wkposition29, drawingSurface);
                        Math.Point wkposition30 = openingEditCircle2.Edges[2];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(j, 2), wkposition30, drawingSurface);
                        Math.Point wkposition31 = openingEditCircle2.Edges[3];
                        searchPoints.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(j, 3), wkposition31, drawingSurface);
                        searchPoints.AddPoint(PrmName.get_OpeningCentersOfUpper(j), openingEditCircle2.Center, drawingSurface);
                    }
                    else
                    {
                        for (int i = 0; i < upperPoints[j].Count; i++)
                        {
                            Math.Point wkposition32 = upperPoints[j][i];
                            searchPoints.AddPoint(PrmName.get_OpeningPassPointsOfUpper(j, i), wkposition32, drawingSurface);
                            int nextIndex2;
                            if (i == upperPoints[j].Count - 1)
                            {
                                nextIndex2 = 0;
                            }
                            else
                            {
                                nextIndex2 = i + 1;
                            }

                            Math.Point wkposition33 = upperPoints[j][nextIndex2];
                            Math.Point wkposition34 = upperPoints[j][i];
                            Math.Line item4 = new Math.Line(wkposition34, wkposition33);
                            searchPoints.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(j, i), item4, drawingSurface);
                            Math.Point wkposition35 = upperPoints[j][i];
                            Math.Point wkposition36 = array[j][i];
                            Math.Line item5 = new Math.Line(wkposition36, wkposition35);
                            searchPoints.AddOnLine(PrmName.get_OnLinesOpening(j, i), item5, drawingSurface);
                        }
                    }
                }
            }

            System.GC.KeepAlive(this);
            return searchPoints;
        }

        /// <summary>
        /// Adds trackers in this order: one per lower vertex, four box-side trackers, two face
        /// trackers, a rotate tracker, edge move trackers and a move tracker.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers trackers = new Trackers();
            PointArray pointsOfLower = this.primitive.GetPointsOfLower();
            for (int i = 0; i < pointsOfLower.Count; i++)
            {
                if (this.primitive[i] == PolyfaceSolidVertexType.Normal)
                {
                    Math.Point vector = this.Vector;
                    Math.Point wkposition2 = this.Normal;
                    Math.Point wkposition = pointsOfLower[i];
                    Math.Point wkposition3 = pointsOfLower[i];
                    Tracker tracker = base.CreateModifyOnPlaneTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), wkposition3, wkposition, wkposition2, vector);
                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.Normal;
                    }

                    trackers.Add(tracker);
                }
                else
                {
                    int previousIndex = i - 1;
                    if (previousIndex < 0)
                    {
                        previousIndex = pointsOfLower.Count - 1;
                    }

                    int nextIndex = i + 1;
                    if (nextIndex >= pointsOfLower.Count)
                    {
                        nextIndex = 0;
                    }

                    Math.Point wkposition4 = pointsOfLower[nextIndex] - pointsOfLower[previousIndex];
                    Math.Point wkposition5 = wkposition4.UnitVector();
                    Math.Point wkposition6 = Math.Point.Cross(this.primitive.Normal, wkposition5);
                    Math.Point wkposition2 = pointsOfLower[i];
                    Math.Point wkposition3 = pointsOfLower[i];
                    Tracker tracker = base.CreateModifyOnAxisTracker(drawingSurface, PrmName.get_PassPointsOfLower(i), wkposition3, wkposition2, wkposition6, false);
                    if (tracker != null)
                    {
                        tracker.Mode = TrackerMode.Normal;
                    }

                    trackers.Add(tracker);
                }
            }

            // The bounding-box edge midpoints carry the Top, Bottom, Left and Right trackers,
            // moving along +YVector, -YVector, -Vector and +Vector. ModifyOnAxis uses these names
            // to change Height or Width.
            Box boundingBox = this.primitive.GetBoundingBox();
            Math.Point yvector = this.YVector;
            Math.Line item = boundingBox.get_EdgeLine(0);
            Math.Point wkposition7 = item.Middle;
            Math.Line wkposition8 = boundingBox.get_EdgeLine(0);
            Math.Point wkposition9 = wkposition8.Middle;
            Tracker item2 = base.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", wkposition9, wkposition7, yvector);
            if (item2 != null)
            {
                item2.Mode = TrackerMode.MoveXOrY;
            }

            trackers.Add(item2);
            Math.Point wkposition10 = this.YVector * -1.0;
            Math.Line wkposition11 = boundingBox.get_EdgeLine(2);
            Math.Point wkposition12 = wkposition11.Middle;
            Math.Line wkposition13 = boundingBox.get_EdgeLine(2);
            Math.Point wkposition14 = wkposition13.Middle;
            Tracker bottomTracker = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", wkposition14, wkposition12, wkposition10);
            if (bottomTracker != null)
            {
                bottomTracker.Mode = TrackerMode.MoveXOrY;
            }

            trackers.Add(bottomTracker);
            Math.Point wkposition16 = this.Vector * -1.0;
            Math.Line item3 = boundingBox.get_EdgeLine(1);
            Math.Point wkposition17 = item3.Middle;
            Math.Line wkposition18 = boundingBox.get_EdgeLine(1);
            Math.Point wkposition19 = wkposition18.Middle;
            Tracker leftTracker = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", wkposition19, wkposition17, wkposition16);
            if (leftTracker != null)
            {
                leftTracker.Mode = TrackerMode.MoveXOrY;
            }

            trackers.Add(leftTracker);
            Math.Point vector2 = this.Vector;
            Math.Line item4 = boundingBox.get_EdgeLine(3);
            Math.Point wkposition21 = item4.Middle;
            Math.Line wkposition22 = boundingBox.get_EdgeLine(3);
            Math.Point item5 = wkposition22.Middle;
            Tracker rightTracker = base.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", item5, wkposition21, vector2);
            if (rightTracker != null)
            {
                rightTracker.Mode = TrackerMode.MoveXOrY;
            }

            trackers.Add(rightTracker);
            // The face trackers move along +Normal for the upper face and -Normal for the lower
            // face, which ModifyOnAxis turns into Depth changes.
            Math.Point normal = this.Normal;
            Math.Point centerPointOfUpper = this.CenterPointOfUpper;
            Math.Point upperTrackerPoint = this.CenterPointOfUpper;
            Tracker upperTracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", upperTrackerPoint, centerPointOfUpper, normal);
            trackers.Add(upperTracker);
            Math.Point wkposition25 = this.Normal * -1.0;
            Math.Point centerPointOfLower = this.CenterPointOfLower;
            Math.Point wkposition26 = this.CenterPointOfLower;
            Tracker lowerTracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", wkposition26, centerPointOfLower, wkposition25);
            trackers.Add(lowerTracker);
            Math.Point wkposition28 = this.Vector;
            Math.Point wkposition29 = this.Normal;
            Math.Point basePoint = this.BasePoint;
            Tracker wkposition30 = base.CreateRotateTracker(drawingSurface, basePoint, base.GetRotateTrackerAngle(wkposition29, wkposition28, null));
            trackers.Add(wkposition30);
            Int32 vertexCount = this.primitive.VertexCount;
            // Edge move trackers need at least three vertices, and each edge gets one only when
            // both of its end vertices are Normal.
            if (vertexCount >= 3)
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    Int32 followingIndex;
                    if (i == vertexCount - 1)
                    {
                        followingIndex = 0;
                    }
                    else
                    {
                        followingIndex = i + 1;
                    }

                    if (this.primitive[i] == PolyfaceSolidVertexType.Normal && this.primitive[followingIndex] == PolyfaceSolidVertexType.Normal)
                    {
                        Tracker tracker = this.CreateMoveLineOfPolyfaceSolidTracker(drawingSurface, i);
                        trackers.Add(tracker);
                    }
                }
            }

            Math.Point basePoint2 = this.BasePoint;
            Tracker item6 = base.CreateMoveTracker(drawingSurface, basePoint2);
            trackers.Add(item6);
            System.GC.KeepAlive(this);
            return trackers;
        }

        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity hiddenEntity = base.CreateBasicHiddenEntity(drawingSurface, gap);
            if (hiddenEntity == null)
            {
                return null;
            }

            foreach (Primitive primitive in this.GetPrimitives(drawingSurface))
            {
                primitive.AddHiddenItemsToHiddenEntity(hiddenEntity, drawingSurface);
            }

            System.GC.KeepAlive(this);
            return hiddenEntity;
        }

        /// <summary>
        /// Shading uses the cloned primitive list built without a drawing surface. Check mode
        /// replaces the CG colour, and drill geometry is added when the settings ask for perforated
        /// sleeves and this entity is a beam, wall or slab.
        /// </summary>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            ShadingEntity shadingEntity = base.CreateBasicShadingEntity(shadingDocument);
            if (shadingEntity == null)
            {
                return null;
            }

            foreach (Primitive primitive in this.GetPrimitives(null))
            {
                ShadingCreateSettings settings = (ShadingCreateSettings)shadingDocument.Settings;
                if (base.CheckMode)
                {
                    System.Drawing.Color displayCheckColor = base.GetDisplayCheckColor();
                    primitive.SetCGColor(displayCheckColor);
                    primitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
                }
                else
                {
                    primitive.AddShadingItemsToShadingEntity(shadingEntity, settings);
                }

                if (settings.CreatePerforateSleeve && this.PerforatedEntityInShading)
                {
                    base.AddDrillToShadingEntity(shadingEntity, settings);
                }
            }

            return shadingEntity;
        }

        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            return this.GetBoundingBox();
        }

        public override Box GetBoundingBox()
        {
            Box boundingBox = this.primitive.GetBoundingBox();
            System.GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// Finds the longest outline edge in the solid's plane frame and builds a box aligned with
        /// that edge from the lower vertices' minimum to the upper vertices' maximum. If every edge
        /// has zero length, the primitive's bounding box is returned instead.
        /// </summary>
        public override Box GetSleeveBoundingBox(Math.Point routeVector, Math.Point routePoint, bool isMaxBox)
        {
            double longestLength = 0.0;
            Math.Point normal = this.Normal;
            Math.Point vector = this.Vector;
            PointArray wkposition2 = this.primitive.GetPolyface().GetPoints(new Plane
            {
                Point = this.PlaneOfLower.Point,
                Normal = normal
            });
            Matrix wkposition3 = Matrix.ToPlane(this.Normal, vector);
            wkposition2.op_MultiplicationAssignment(wkposition3);
            Math.Line wkposition4 = new Math.Line();
            // Edge lengths are measured in XY after the ToPlane transform, so the extrusion
            // direction has no effect. On ties the first longest edge is kept, because the
            // comparison is strict.
            for (int i = 0; i < wkposition2.Count; i++)
            {
                Int32 nextIndex;
                if (i + 1 == wkposition2.Count)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = i + 1;
                }

                int endIndex = nextIndex;
                Math.Point item = wkposition2[i];
                Math.Point item2 = wkposition2[endIndex];
                double edgeLength = item.DistanceXY(item2);
                if (longestLength < edgeLength)
                {
                    longestLength = edgeLength;
                    Math.Line wkposition5 = new Math.Line(item, item2);
                    wkposition4 = wkposition5;
                }
            }

            if (longestLength != 0.0)
            {
                Math.Point vector2 = this.Vector;
                // The chosen edge is mapped back to world space, and its direction becomes the
                // box's in-plane axis, with Normal as the box normal.
                Matrix wkposition6 = Matrix.FromPlane(this.Normal, vector2);
                wkposition4.op_MultiplicationAssignment(wkposition6);
                Math.Point vector3 = wkposition4.Vector;
                Math.Point normal2 = this.Normal;
                PointArray pointsOfLower = this.primitive.GetPointsOfLower();
                PointArray pointsOfUpper = this.primitive.GetPointsOfUpper();
                Matrix wkposition7 = Matrix.ToPlane(normal2, vector3);
                pointsOfLower.op_MultiplicationAssignment(wkposition7);
                pointsOfUpper.op_MultiplicationAssignment(wkposition7);
                Math.Point item4 = pointsOfLower.Minimum();
                Math.Point wkposition8 = pointsOfUpper.Maximum();
                double x = item4.X;
                double x2 = wkposition8.X;
                double y = item4.Y;
                double y2 = wkposition8.Y;
                double z = item4.Z;
                Box wkposition9 = default(Box);
                Math.Point xvector = Math.Point.XVector;
                wkposition9.Vector = xvector;
                Math.Point zvector = Math.Point.ZVector;
                wkposition9.Normal = zvector;
                // The box's centre Z is set to the lowest Z, not the middle, and its depth runs up
                // to the highest upper Z. Example: a frame-space Z range from 0 to 300 gives
                // centre Z 0 and depth 300.
                wkposition9.Width = x2 - x;
                wkposition9.Height = y2 - y;
                wkposition9.Depth = wkposition8.Z - z;
                wkposition9.Center.X = (x2 + x) * 0.5;
                wkposition9.Center.Y = (y2 + y) * 0.5;
                wkposition9.Center.Z = z;
                Matrix wkposition10 = Matrix.FromPlane(normal2, vector3);
                wkposition9.op_MultiplicationAssignment(wkposition10);
                System.GC.KeepAlive(this);
                return wkposition9;
            }

            Box boundingBox = this.primitive.GetBoundingBox();
            System.GC.KeepAlive(this);
            return boundingBox;
        }

        /// <summary>
        /// When the clip box asks for a base-point check, only BasePoint is tested. Otherwise the
        /// IFC-specific test from the base class is tried first, and BasePoint is the fallback.
        /// </summary>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            if (clipBox.IsCheckClipByBasePoint)
            {
                bool intersects = clipBox.Intersects(this.BasePoint);
                System.GC.KeepAlive(this);
                return intersects;
            }

            bool intersect = false;
            if (base.IntersectsViewportClipBoxOnIfcEntity(clipBox, ref intersect))
            {
                return intersect;
            }

            bool intersects2 = clipBox.Intersects(this.BasePoint);
            System.GC.KeepAlive(this);
            return intersects2;
        }

        /// <summary>
        /// Two solids are near only if their opening lists match and their primitives lie within
        /// 0.001 of each other. An external solid is compared through a clone moved by its
        /// ExternalBasePoint, so the stored primitive is not moved.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            PolyfaceSolid solid = entity as PolyfaceSolid;
            if (solid == null)
            {
                return false;
            }

            ValleLia.Primitives.PolyfaceSolid otherprimitive = solid.primitive;
            if (OpeningList.IsNearShape(this.primitive.OpeningList, otherprimitive.OpeningList) == false)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            ValleLia.Primitives.PolyfaceSolid polyfaceSolid3 = this.primitive;
            ValleLia.Primitives.PolyfaceSolid polyfaceSolid4 = otherprimitive;
            if (this.IsExternal)
            {
                polyfaceSolid3 = (polyfaceSolid3.Clone() as ValleLia.Primitives.PolyfaceSolid);
                Math.Point externalBasePoint = this.ExternalBasePoint;
                polyfaceSolid3.Move(externalBasePoint);
            }

            if (solid.IsExternal)
            {
                polyfaceSolid4 = (polyfaceSolid4.Clone() as ValleLia.Primitives.PolyfaceSolid);
                Math.Point externalBasePoint2 = solid.ExternalBasePoint;
                polyfaceSolid4.Move(externalBasePoint2);
            }

            bool isNear = polyfaceSolid3.IsNear(polyfaceSolid4, 0.001);
            if (isNear == false)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns BasePoint whatever connectCenter is.
        /// </summary>
        public virtual Math.Point GetRouteInfomationBasePoint(bool connectCenter)
        {
            return this.BasePoint;
        }

        /// <summary>
        /// Given a measure link, looks for a current parameter name whose point is within 0.0001 of
        /// the link's point, and returns null if none matches. OnLine names try every edge index
        /// with t and then 1-t, because the edge may now run the other way. Example: 0.3 tries 0.3
        /// and then 0.7.
        /// </summary>
        public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
        {
            string passPointName = null;
            string value = null;
            string parameterName = StringConvert.GetParameterName(item.Parameter1);
            if (parameterName.StartsWith("OnLine"))
            {
                double x = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
                for (int j = 0; j < 2; j++)
                {
                    double fraction;
                    if (j == 0)
                    {
                        fraction = x;
                    }
                    else
                    {
                        fraction = 1.0 - x;
                    }

                    x = fraction;
                    for (int i = 0; i < this.Polyface.Vertexs.Count; i++)
                    {
                        string name;
                        if (parameterName == "OnLineOfLower")
                        {
                            name = PrmName.get_OnLinesOfLower(i) + "[" + x + "]";
                        }
                        else if (parameterName == "OnLineOfUpper")
                        {
                            name = PrmName.get_OnLinesOfUpper(i) + "[" + x + "]";
                        }
                        else
                        {
                            name = PrmName.get_OnLines(i) + "[" + x + "]";
                        }

                        value = null;
                        if (this.GetParameter(name, ref value))
                        {
                            Math.Point parsedPoint = Math.Point.Parse(value);
                            if (item.Point.IsNear(parsedPoint, 0.0001))
                            {
                                System.GC.KeepAlive(this);
                                return name;
                            }
                        }
                    }
                }

                return null;
            }

            // PassPoint names try each vertex on the face named by the link.
            if (parameterName.StartsWith("PassPoint"))
            {
                for (int i = 0; i < this.Polyface.Vertexs.Count; i++)
                {
                    passPointName = null;
                    if (parameterName == "PassPointOfLower")
                    {
                        passPointName = PrmName.get_PassPointsOfLower(i);
                    }
                    else if (parameterName == "PassPointOfUpper")
                    {
                        passPointName = PrmName.get_PassPointsOfUpper(i);
                    }

                    value = null;
                    if (this.GetParameter(passPointName, ref value))
                    {
                        Math.Point parsedPoint = Math.Point.Parse(value);
                        if (item.Point.IsNear(parsedPoint, 0.0001))
                        {
                            System.GC.KeepAlive(this);
                            return passPointName;
                        }
                    }
                }
            }

            return null;
        }

        public override Math.Point GetInterferenceNormal()
        {
            return this.Normal;
        }

        public override Math.Point GetInterferenceVector()
        {
            return this.Vector;
        }

        /// <summary>
        /// The primitive splits itself into several solids at arc and opening divisions, using the
        /// given divide setting. Each one is added as a separate IFC primitive.
        /// </summary>
        public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            PrimitiveList wkposition = new PrimitiveList();
            ValleLia.Primitives.PolyfaceSolid[] array = this.primitive.GetArcAndOpeningDividedPolyfaceSolids(divide);
            for (int i = 0; i < array.Length; i++)
            {
                wkposition.Add(array[i]);
            }

            System.GC.KeepAlive(this);
            return wkposition;
        }

        public virtual void Move(MoveArg arg)
        {
            this.Backup();
            this.primitive.Move(arg.MoveVector);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// The primitive is moved so that the rotation centre sits at the origin, rotated, and
        /// moved back. Example: about (100,0,0) it is shifted by (-100,0,0), rotated, and then
        /// shifted by (100,0,0).
        /// </summary>
        public virtual void Rotate(RotateArg arg)
        {
            this.Backup();
            Math.Point wkposition = -arg.BasePoint;
            this.primitive.Move(wkposition);
            this.primitive.Rotate(arg.RotateMatrix);
            this.primitive.Move(arg.BasePoint);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Scales about the base point in the same way Rotate rotates. The opening list is then
        /// scaled separately by the same factor.
        /// </summary>
        public virtual void Scale(ScaleArg arg)
        {
            this.Backup();
            Math.Point wkposition = -arg.BasePoint;
            this.primitive.Move(wkposition);
            this.primitive.Scale(arg.Scale);
            this.primitive.Move(arg.BasePoint);
            double scale = arg.Scale;
            this.primitive.OpeningList.Scale(scale);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Opening world points are read after the solid is moved to the origin, mirrored with the
        /// same axis flags as the solid, and written back before the final move, so openings and
        /// solid stay in the same frame throughout.
        /// </summary>
        public virtual void Reverse(ReverseArg arg)
        {
            this.Backup();
            Math.Point wkposition = -arg.BasePoint;
            this.primitive.Move(wkposition);
            List<PointArray> list = new List<PointArray>();
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < this.GetOpeningCount(); i++)
                {
                    PointArray openingPoints = this.GetOpeningPoints(i);
                    for (int j = 0; j < openingPoints.Count; j++)
                    {
                        Math.Point item = openingPoints[j];
                        item.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                        openingPoints[j] = item;
                    }

                    list.Add(openingPoints);
                }
            }

            this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (this.primitive.OpeningList.IsCircle(i))
                    {
                        Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                        Math.Point wkposition3 = list[i][0];
                        this.SetOpeningEditCircle(null, i, wkposition3, openingEditCircle.Radius);
                    }
                    else
                    {
                        this.SetOpeningPoints(i, list[i]);
                    }
                }
            }

            this.primitive.Move(arg.BasePoint);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Changes depth only when the base and move points lie on opposite faces, as their labels
        /// show (OfLower/OfUpper). MeasureMoveDepth computes the new depth from the outline range
        /// and the two points, and the face holding the move point is the one that moves.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            double depth = 0.0;
            if (arg.BasePointName == arg.MovePointName)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            string value = null;
            if (this.GetParameter(arg.BasePointName, ref value) == false)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            Math.Point point = Math.Point.Parse(value);
            if (this.GetParameter(arg.MovePointName, ref value) == false)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            Math.Point wkposition = Math.Point.Parse(value);
            // Backup runs before the label checks, so a call rejected by those checks still makes
            // a Backup.
            this.Backup();
            bool lowerToUpper = arg.BasePointLabel.EndsWith("OfLower") && arg.MovePointLabel.EndsWith("OfUpper");
            bool upperToLower = arg.BasePointLabel.EndsWith("OfUpper") && arg.MovePointLabel.EndsWith("OfLower");
            if (!lowerToUpper && !upperToLower)
            {
                return false;
            }

            Math.Rectangle range = this.primitive.GetPolyface().GetRange();
            if (!arg.MeasureMoveDepth(range, ref depth, point, wkposition, false))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // A move point on the lower face anchors the upper face (mode 1), so only the lower
            // face moves, and the other way round. The original anchor is then restored.
            int arrangeBaseID = this.arrangeBaseID;
            if (arg.MovePointLabel.EndsWith("OfLower"))
            {
                this.arrangeBaseID = 1;
                this.Depth = depth;
            }
            else
            {
                this.arrangeBaseID = 0;
                this.Depth = depth;
            }

            this.arrangeBaseID = arrangeBaseID;
            return true;
        }

        public virtual PrimitiveList CreatePrimitiveList()
        {
            return this.GetPrimitives(null);
        }

        /// <summary>
        /// No near-point edit applies to this entity, so the call does nothing.
        /// </summary>
        public virtual void ModifyNearPoint(ModifyNearPointArg arg)
        {
        }

        /// <summary>
        /// Handles only "PassPointOfLower(i)". It moves outline vertex i by XValue along Vector and
        /// YValue along YVector, re-centres the outline, and restores openings to their world
        /// positions. Example: vertex (100,100,0) with Vector +X, YVector +Y, XValue 20 and YValue
        /// -10 moves to (120,90,0).
        /// </summary>
        public virtual void ModifyOnPlane(ModifyOnPlaneArg arg)
        {
            if (arg.Name.StartsWith("PassPointOfLower") == false)
            {
                return;
            }

            int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
            if (parameterParenthesisToInt >= this.primitive.VertexCount || parameterParenthesisToInt < 0)
            {
                System.GC.KeepAlive(this);
                return;
            }

            this.Backup();
            List<PointArray> list = new List<PointArray>();
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < this.GetOpeningCount(); i++)
                {
                    PointArray openingPoints = this.GetOpeningPoints(i);
                    list.Add(openingPoints);
                }
            }

            PointArray orgpoints = this.primitive.GetPoints();
            Math.Point wkposition5 = this.primitive.Vector * (double)arg.XValue;
            Math.Point item = orgpoints[parameterParenthesisToInt] + wkposition5;
            orgpoints[parameterParenthesisToInt] = item;
            Math.Point wkposition7 = this.primitive.YVector * (double)arg.YValue;
            Math.Point item2 = orgpoints[parameterParenthesisToInt] + wkposition7;
            orgpoints[parameterParenthesisToInt] = item2;
            // The primitive's Point becomes the centre of the edited outline's min/max box before
            // SetPoints. Openings are stored relative to the frame, which is why they were saved
            // in world space first.
            Math.Point wkposition8 = orgpoints.Minimum();
            Math.Point maximum = orgpoints.Maximum();
            Math.Point wkposition10 = new Math.Point((maximum.X + wkposition8.X) * 0.5, (maximum.Y + wkposition8.Y) * 0.5, (maximum.Z + wkposition8.Z) * 0.5);
            this.primitive.Point = wkposition10;
            this.primitive.SetPoints(orgpoints, false);
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (this.primitive.OpeningList.IsCircle(i))
                    {
                        Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                        Math.Point wkposition13 = list[i][0];
                        this.SetOpeningEditCircle(null, i, wkposition13, openingEditCircle.Radius);
                    }
                    else
                    {
                        this.SetOpeningPoints(i, list[i]);
                    }
                }

                this.OptimizationOpenings();
            }
        }

        /// <summary>
        /// Handles trackers by name: Top/Bottom change Height, Left/Right change Width, the face
        /// centres change Depth, and PassPointOfLower(i) moves one vertex along the tracker axis.
        /// Backup runs once at the start for every name.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            this.Backup();
            if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
            {
                double value = arg.Value;
                // The new size is derived from the current Height and the drag value by
                // GetAboveMinimumValue. Height itself is set last, so the shifts below still use
                // the old height.
                double y = Calc.GetAboveMinimumValue(false, this.Height, value);
                if (arg.Name == "TopPointOfLower")
                {
                    if (this.IsOpeningSet())
                    {
                        // With openings, BasePoint is moved and every opening's Y coordinate
                        // shifted by (H-y)/2 so the openings keep their world place. Example:
                        // H=1000 and y=1200 move the base 100 along +YVector and shift opening Y
                        // by -100, while the bottom edge stays where it was.
                        Math.Point yvector = this.YVector;
                        Math.Point wkposition = yvector * ((this.Height - y) / 2.0);
                        Math.Point wkposition2 = this.BasePoint - wkposition;
                        this.BasePoint = wkposition2;
                        for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
                        {
                            double value2 = (this.Height - y) * 0.5;
                            this.primitive.OpeningList.ModifyOpeningPoints(i, 0.0, value2);
                        }

                        this.OptimizationOpenings();
                    }
                    else
                    {
                        // Without openings, the primitive's Point is shifted by half the size
                        // change, so the side opposite the dragged tracker stays fixed. Example:
                        // dragging Top from 1000 to 1200 moves Point 100 along +YVector.
                        Math.Point yvector2 = this.primitive.YVector;
                        Math.Point wkposition3 = yvector2 * ((this.Height - y) / 2.0);
                        Math.Point wkposition4 = this.primitive.Point - wkposition3;
                        this.primitive.Point = wkposition4;
                    }
                }
                else if (this.IsOpeningSet())
                {
                    Math.Point yvector3 = this.YVector;
                    Math.Point wkposition5 = yvector3 * ((this.Height - y) / 2.0);
                    Math.Point wkposition6 = this.BasePoint + wkposition5;
                    this.BasePoint = wkposition6;
                    for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
                    {
                        double value3 = -(this.Height - y) * 0.5;
                        this.primitive.OpeningList.ModifyOpeningPoints(i, 0.0, value3);
                    }

                    this.OptimizationOpenings();
                }
                else
                {
                    Math.Point yvector4 = this.primitive.YVector;
                    Math.Point wkposition7 = yvector4 * ((this.Height - y) / 2.0);
                    Math.Point wkposition8 = this.primitive.Point + wkposition7;
                    this.primitive.Point = wkposition8;
                }

                this.Height = y;
            }
            else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
            {
                double value4 = arg.Value;
                double x = Calc.GetAboveMinimumValue(false, this.Width, value4);
                // Works like the Top/Bottom branch along Vector. Example: dragging Right from
                // W=1000 to 800 moves the centre 100 against Vector, so the left side stays in
                // place.
                if (arg.Name == "RightPointOfLower")
                {
                    if (this.IsOpeningSet())
                    {
                        Math.Point vector = this.Vector;
                        Math.Point wkposition = vector * ((this.Width - x) / 2.0);
                        Math.Point wkposition2 = this.BasePoint - wkposition;
                        this.BasePoint = wkposition2;
                        for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
                        {
                            double value5 = (this.Width - x) / 2.0;
                            this.primitive.OpeningList.ModifyOpeningPoints(i, value5, 0.0);
                        }

                        this.OptimizationOpenings();
                    }
                    else
                    {
                        Math.Point vector2 = this.primitive.Vector;
                        Math.Point wkposition3 = vector2 * ((this.Width - x) / 2.0);
                        Math.Point wkposition4 = this.primitive.Point - wkposition3;
                        this.primitive.Point = wkposition4;
                    }
                }
                else if (this.IsOpeningSet())
                {
                    Math.Point vector3 = this.Vector;
                    Math.Point wkposition5 = vector3 * ((this.Width - x) / 2.0);
                    Math.Point wkposition6 = this.BasePoint + wkposition5;
                    this.BasePoint = wkposition6;
                    for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
                    {
                        double value6 = -(this.Width - x) / 2.0;
                        this.primitive.OpeningList.ModifyOpeningPoints(i, value6, 0.0);
                    }

                    this.OptimizationOpenings();
                }
                else
                {
                    Math.Point vector4 = this.primitive.Vector;
                    Math.Point wkposition7 = vector4 * ((this.Width - x) / 2.0);
                    Math.Point wkposition8 = this.primitive.Point + wkposition7;
                    this.primitive.Point = wkposition8;
                }

                this.Width = x;
            }
            else if (arg.Name == "CenterPointOfUpper" || arg.Name == "CenterPointOfLower")
            {
                int arrangeBaseID = this.arrangeBaseID;
                double value7 = arg.Value;
                // The drag value is added to the current depth. A positive result anchors the face
                // opposite the dragged one. A zero or negative result means the face was dragged
                // past the other face.
                value7 = this.Depth + value7;
                if (value7 > 0.0)
                {
                    value7 = System.Math.Max(value7, 0.01);
                    if (arg.Name == "CenterPointOfLower")
                    {
                        this.arrangeBaseID = 1;
                    }
                    else if (arg.Name == "CenterPointOfUpper")
                    {
                        this.arrangeBaseID = 0;
                    }
                }
                else
                {
                    // Flip case: the solid first moves by the old depth along Normal, so that the
                    // dragged face's anchor lands on the old position of the other face. The new
                    // depth is then built out from there. Example: Depth 300 and a lower-face drag
                    // of -500 give 200, so the solid now runs from the old upper face 200 further
                    // along Normal.
                    value7 = System.Math.Max(System.Math.Abs(value7), 0.01);
                    if (arg.Name == "CenterPointOfLower")
                    {
                        this.arrangeBaseID = 0;
                        Math.Point normal = this.Normal;
                        Math.Point wkposition = normal * this.Depth;
                        Math.Point wkposition2 = this.BasePoint + wkposition;
                        this.BasePoint = wkposition2;
                    }
                    else if (arg.Name == "CenterPointOfUpper")
                    {
                        this.arrangeBaseID = 1;
                        Math.Point normal2 = this.Normal;
                        Math.Point wkposition3 = normal2 * this.Depth;
                        Math.Point wkposition4 = this.BasePoint - wkposition3;
                        this.BasePoint = wkposition4;
                    }
                }

                this.Depth = value7;
                this.arrangeBaseID = arrangeBaseID;
            }
            else if (StringConvert.GetParameterName(arg.Name) == "PassPointOfLower")
            {
                // The vertex moves by arg.Vector times arg.Value. If it was an Arc vertex and now
                // lies on the chord between its neighbours (XY distance near zero), it becomes
                // Normal, because no arc can pass through three collinear points.
                int index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0);
                Math.Point point = this.primitive.GetPoint(index);
                Math.Point offset = arg.Vector * arg.Value;
                point.op_AdditionAssignment(offset);
                this.primitive.SetPoint(index, point);
                if (this.primitive[index] == PolyfaceSolidVertexType.Arc)
                {
                    int previousIndex = index - 1;
                    if (previousIndex < 0)
                    {
                        previousIndex = this.primitive.VertexCount - 1;
                    }

                    int nextIndex = index + 1;
                    if (nextIndex >= this.primitive.VertexCount)
                    {
                        nextIndex = 0;
                    }

                    Point2D previousVertex = this.primitive.GetPolyface().Vertexs[previousIndex];
                    Point2D vertex = this.primitive.GetPolyface().Vertexs[index];
                    Point2D nextVertex = this.primitive.GetPolyface().Vertexs[nextIndex];
                    Math.Point middlePoint = vertex.op_Implicit();
                    Math.Point endPoint = nextVertex.op_Implicit();
                    Math.Point startPoint = previousVertex.op_Implicit();
                    Math.Line chord = new Math.Line(startPoint, endPoint);
                    if (Calc.IsNearZero(chord.DistanceXY(middlePoint)))
                    {
                        this.primitive[index] = PolyfaceSolidVertexType.Normal;
                    }
                }
            }

            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// No angle edit applies to this entity, so the call does nothing.
        /// </summary>
        public virtual void ModifyAngle(ModifyAngleArg arg)
        {
        }

        public virtual ushort PrimitiveHL_Flags
        {
            get
            {
                ushort hLFlags = this.primitive.HL_Flags;
                System.GC.KeepAlive(this);
                return hLFlags;
            }
            set
            {
                if (this.PrimitiveHL_Flags == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.HL_Flags = value;
                System.GC.KeepAlive(this);
            }
        }

        public virtual ShadingSettings.AlphaTypes ShadingAlphaType
        {
            get
            {
                ShadingSettings.AlphaTypes shadingAlphaType = this.primitive.ShadingAlphaType;
                System.GC.KeepAlive(this);
                return shadingAlphaType;
            }
            set
            {
                if (this.primitive.ShadingAlphaType == value)
                {
                    System.GC.KeepAlive(this);
                    return;
                }

                this.Backup();
                this.primitive.ShadingAlphaType = value;
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Works out which corners of each face lie inside the selection range, stretches only when
        /// GetStretchType finds something, and always restores the saved openings and prunes them.
        /// </summary>
        public virtual void Stretch(StretchArg arg)
        {
            List<PointArray> list = new List<PointArray>();
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < this.GetOpeningCount(); i++)
                {
                    PointArray openingPoints = this.GetOpeningPoints(i);
                    list.Add(openingPoints);
                }
            }

            PointArray polyfaceSolidEdgePoints = this.GetPolyfaceSolidEdgePoints(true);
            PointArray polyfaceSolidEdgePoints2 = this.GetPolyfaceSolidEdgePoints(false);
            bool[] indexOfInsideEdgePoints = arg.SelectRange.GetIndexOfInsideEdgePoints(polyfaceSolidEdgePoints);
            bool[] indexOfInsideEdgePoints2 = arg.SelectRange.GetIndexOfInsideEdgePoints(polyfaceSolidEdgePoints2);
            Int32Collection stretchType = this.GetStretchType(indexOfInsideEdgePoints, indexOfInsideEdgePoints2);
            // Backup runs only when there is something to stretch. The opening writes below make
            // their own Backup calls.
            if (stretchType.Count > 0)
            {
                this.Backup();
                this.PolyfaceSolidStretch(arg, stretchType);
            }

            if (this.IsOpeningSet())
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (this.primitive.OpeningList.IsCircle(i))
                    {
                        Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                        Math.Point wkposition2 = list[i][0];
                        this.SetOpeningEditCircle(null, i, wkposition2, openingEditCircle.Radius);
                    }
                    else
                    {
                        this.SetOpeningPoints(i, list[i]);
                    }
                }

                this.OptimizationOpenings();
            }
        }

        public virtual Math.Point GetOpeningEditVector(IDrawingSurface drawingSurface)
        {
            return this.Vector;
        }

        public virtual Math.Point GetOpeningEditNormal(IDrawingSurface drawingSurface)
        {
            return this.Normal;
        }

        /// <summary>
        /// Opening editing is allowed only on a Viewport whose view normal is not at right angles
        /// to the extrusion, where Valvavan of the two normals is near zero. Other drawing surfaces
        /// return false.
        /// </summary>
        public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport == null)
            {
                return false;
            }

            Math.Point normal = viewport.Normal;
            double cosine = Math.Point.Valvavan(this.Normal, normal);
            if (Calc.IsNearZero(cosine) == false)
            {
                System.GC.KeepAlive(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The two face planes are returned ordered by their points along Normal with
        /// PointComparer. SortedList.Add throws ArgumentException if the comparer reports the two
        /// points equal.
        /// </summary>
        public virtual Plane[] GetOpeningEditSurface()
        {
            SortedList<Math.Point, Plane> sortedList = new SortedList<Math.Point, Plane>(new PointComparer(this.Normal));
            ValleLia.Primitives.PolyfaceSolid primitive = this.primitive;
            sortedList.Add(primitive.PlaneOfUpper.Point, primitive.PlaneOfUpper);
            ValleLia.Primitives.PolyfaceSolid polyfaceSolid2 = this.primitive;
            sortedList.Add(polyfaceSolid2.PlaneOfLower.Point, polyfaceSolid2.PlaneOfLower);
            Plane[] array = sortedList.Values.ToArray<Plane>();
            System.GC.KeepAlive(this);
            return array;
        }

        public virtual void SetOpeningEditViewport(Viewport viewport)
        {
        }

        public virtual PointArray GetOpeningEditPoints(int index)
        {
            return this.GetOpeningPoints(index);
        }

        /// <summary>
        /// The circle comes from the opening list in the Vector/Normal frame. Its Center holds the
        /// stored 2D coordinates until callers replace it with a world point from GetOpeningPoints.
        /// </summary>
        public virtual Math.Circle GetOpeningEditCircle(int index)
        {
            Math.Point wkposition = this.Normal;
            Math.Point wkposition6 = this.Vector;
            Math.Circle openingCircle = this.primitive.OpeningList.GetOpeningCircle(index, wkposition6, wkposition);
            System.GC.KeepAlive(this);
            return openingCircle;
        }

        public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, PointArray points, IOpeningEdit.PointsDetail detail)
        {
            this.SetOpeningPoints(index, points);
        }

        /// <summary>
        /// An index at or beyond the opening count is ignored. The world centre is turned into one
        /// 2D opening point by CreateOpeningPoints and stored with the radius. drawingSurface is
        /// not read, and callers in this class pass null.
        /// </summary>
        public virtual void SetOpeningEditCircle(IDrawingSurface drawingSurface, int index, Math.Point center, double radius)
        {
            if (this.primitive.OpeningList == null)
            {
                System.GC.KeepAlive(this);
                return;
            }

            if (this.primitive.OpeningList.Count() <= index)
            {
                System.GC.KeepAlive(this);
                return;
            }

            this.Backup();
            PointArray points = new PointArray();
            points.Add(center);
            Point2D openingPoint = this.primitive.GetPolyface().CreateOpeningPoints(points)[0];
            this.primitive.OpeningList.SetOpeningPoints(index, openingPoint, radius);
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// Appends a new circle opening from a world centre and radius, converted to 2D the same
        /// way as in SetOpeningEditCircle.
        /// </summary>
        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, Math.Point center, double radius)
        {
            this.Backup();
            PointArray points = new PointArray();
            points.Add(center);
            Point2D openingPoint = this.primitive.GetPolyface().CreateOpeningPoints(points)[0];
            this.primitive.OpeningList.Add(openingPoint, radius);
            System.GC.KeepAlive(this);
        }

        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points)
        {
            this.AddOpening(points);
        }

        public virtual bool IsOpeningEditError()
        {
            return this.IsOpeningError();
        }

        public virtual void RemoveOpeningEditAt(int index)
        {
            this.RemoveOpeningAt(index);
        }

        public virtual int GetOpeningEditCount()
        {
            return this.GetOpeningCount();
        }

        /// <summary>
        /// Returns false when there are no openings, before the opening list is indexed.
        /// </summary>
        public virtual bool IsOpeningEditCircle(int index)
        {
            if (this.IsOpeningSet() == false)
            {
                return false;
            }

            bool value = this.primitive.OpeningList.IsCircle(index);
            System.GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Replaces each circle opening with polygon points from Divide under
        /// Calc.DefaultDivideSetting at the current DivideLevel, which OptimizationOpenings does
        /// not force to 5 here. Backup runs even when there are no openings.
        /// </summary>
        public virtual void OpeningCircleToRect()
        {
            this.Backup();
            if (this.IsOpeningSet())
            {
                for (int i = 0; i < this.primitive.OpeningList.Count(); i++)
                {
                    if (this.primitive.OpeningList.IsCircle(i))
                    {
                        Math.Circle openingEditCircle = this.GetOpeningEditCircle(i);
                        Math.Point wkposition2 = this.GetOpeningPoints(i)[0];
                        openingEditCircle.Center = wkposition2;
                        Point2DArray item = this.primitive.GetPolyface().CreateOpeningPoints(openingEditCircle.Divide(Calc.DefaultDivideSetting));
                        this.primitive.OpeningList.SetOpeningPoints(i, item);
                    }
                }

                System.GC.KeepAlive(this);
            }
        }

        #endregion

        #endregion
    }
}
