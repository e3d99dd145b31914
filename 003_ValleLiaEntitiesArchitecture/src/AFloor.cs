/*
 * Models a floor slab whose outline is a polyface made of a base point, a Normal, an in-plane
 * Vector and 2D vertices in that local frame. It also holds a slab thickness, a separate
 * upper-face normal for tilted tops, paint settings, and openings stored in the same local 2D
 * frame. Property setters and edit operations call Backup before they change state, and where the
 * outline changes they run OptimizationOpenings to drop openings that no longer lie inside it.
 * Other entities link to this floor through parameter strings that carry vertex, edge and opening
 * indices, so vertex and opening insertions and deletions renumber those strings before the lists
 * change. Drawing, hidden-line, shading, search-point, IFC, fire-compartment and CEQ export all
 * build their geometry from the polyface and the opening projections. Read and Write persist the
 * same fields under fixed keys, storing a circular opening as a single vertex plus a radius.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

using ValleLia.Drawing;
using ValleLia.Shading;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using Rectangle = ValleLia.Math.Rectangle;
using Circle = ValleLia.Math.Circle;

#endregion Imports

namespace ValleLia.Entities.Architecture
{
	[Serializable]
	public partial class AFloor : ArchitectureEntity
        ,IMove
        ,IRotate
        ,IScale
        ,IReverse
        ,ICreatePrimitiveList
        ,IMeasure
        ,IModifyOnAxis
        ,IRouteInfomation
        ,IBaseFloorName
		,IModifyTilt
        ,IOpeningEdit
		,IFireCompartmentArchitecture
	{
		#region Enumerations

		/// <summary>
		/// Normal and StrangeThickness take the implicit values 0 and 1, so the explicit 2, 3 and 4
		/// continue the sequence without a gap. The type is written and read through
		/// WriteEnum/ReadEnum under the "BeamType" key, so renaming or renumbering members can
		/// change how saved floors load. In this class only Normal and StrangeThickness get special
		/// handling: StrangeThickness changes the middle plane and the thickness correction when
		/// recentering, and Normal changes the tracker drag direction and the CEQ height offset.
		/// </summary>
		public enum FloorType
		{
			Normal, StrangeThickness,
			FloorNormalType = 2,
			Slope = 3,
			外周壁内 = 4,
		};

		#endregion Enumerations

		/// <summary>
		/// Floor kind. It affects the middle plane, recentering, tracker drags and CEQ export, and
		/// IsNearShape compares it.
		/// </summary>
		private FloorType type;
		/// <summary>
		/// Holds the base point, the Normal, the in-plane Vector and the outline as 2D vertices in
		/// the frame of Vector and YVector. BasePoint, Normal and Vector are thin wrappers over it,
		/// and openings are expressed in the same local frame. It is created in the constructor and
		/// never reassigned; Copy copies into it.
		/// </summary>
		private Polyface polyface;
		/// <summary>
		/// Explicit floor name. When it is null or empty, the BaseFloorName getter derives a floor
		/// from the base point's Z instead, so the stored value and the reported value can differ.
		/// </summary>
		private string baseFloorName;

		/// <summary>
		/// Slab thickness measured from the base point against Normal. The bottom face lies
		/// ThicknessOfSlab below BasePoint, which is how IntervalFromBottom, GetMiddlePlane and the
		/// support-frame lower plane use it.
		/// </summary>
		private double thicknessOfSlab;
		/// <summary>
		/// Direction of the upper face. It differs from Normal when the top is tilted; ModifyTilt
		/// rotates it, and Rotate and Reverse transform it together with the polyface.
		/// </summary>
		private Point normalOfUpper; //下から見て、この法線方向が＋となる

        /// <summary>
        /// Drawing attributes exposed through the override properties below; each setter calls
        /// Backup only when the value really changes.
        /// </summary>
        private PaintFlags paint;
        private short penColor;
        private short penWidth;
        private short penPattern;
        private short hatchStyle;
        /// <summary>
        /// Stored hatch pitch. Values below 0.1 count as unset, and the HatchPitch getter
        /// substitutes the style's own pitch for them.
        /// </summary>
        private float hatchPitch;
        /// <summary>
        /// Stored hatch width; the HatchWidth getter reports a stored 0 as 1.
        /// </summary>
        private short hatchWidth;

        /// <summary>
        /// 3D display colour. When a saved file has no CGColor, Read derives it from the pen
        /// colour's palette entry, or uses 0 if that index is not valid.
        /// </summary>
        private uint cgColor;

		/// <summary>
		/// Openings in the polyface's local 2D frame. Each entry is either a polygon or a circle
		/// (centre plus radius). Entries with null points act as placeholders, and
		/// SetBasePointToCenter, Write and OptimizationOpenings sweep them out.
		/// </summary>
		private ValleLia.Tools.OpeningList openingList;

		private string floorMaterialName;
		/// <summary>
		/// Fire-proof structure class; SetParameter fills it from the material table when
		/// FloorMaterialName is set through it.
		/// </summary>
		private FireProofStructure fireProof;

		/// <summary>
		/// Creates the owned polyface and opening list. Every other field keeps its default, so
		/// thickness starts at 0 and NormalOfUpper at the default Point until Read, Copy or the
		/// setters fill them.
		/// </summary>
		public AFloor()
			: base()
		{
			this.polyface = new Polyface();		
			this.openingList = new ValleLia.Tools.OpeningList();
		}

        #region Override Properties

        public override bool CanManualEnvelope
        {
            get { return true; }
        }

        public override bool CanAutoEnvelope
        {
            get { return false; }
        }

        public override string EntityType
        {
            // Type key string; GetExpSelGroup and GetExpSelItem use it as the first segment of
            // their backslash-separated paths.
            get { return "Architecture.AFloor.AFloor"; }
        }

        public override bool PerforatedEntityInShading
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the tip from the base floor's property text followed by the signed top height.
        /// "mm" is removed from the Route.TopHeight text, and a value that parses as zero or more
        /// gets an explicit "+". For example, floor text F1 with "300mm" gives "F1+300", and with
        /// "-150mm" gives "F1-150".
        /// </summary>
        public override string ToolTipMessage
        {
            get
            {
                string result;

                string getPropMessage;
                PropertyInfo getProp;

                string getPropMessage2;
                PropertyInfo getProp2;

                getPropMessage = "Route.BaseFloorName";
                getProp = Application.PropertyInfos[getPropMessage];
                result = GetPropertyText(getProp);

                getPropMessage2 = "Route.TopHeight";
                getProp2 = Application.PropertyInfos[getPropMessage2];

                string cutString = "";  //単位を消す
                string unit;

                unit = "mm";
                string strTopHeight = GetPropertyText(getProp2).Replace(unit, cutString);

                if (ValleLia.Math.StringConvert.ToDouble(strTopHeight) >= 0)
                {
                    result = result + "+" + strTopHeight;
                }
                else
                {
                    result = result + strTopHeight;
                }

                // GC.KeepAlive(this) keeps this instance reachable up to this point; most members
                // of the class end with the same call.
                GC.KeepAlive(this);

                return result;
            }
        }

        #endregion Override Properties

        #region Override Paint Properties

        /// <summary>
        /// The pen, width, pattern, paint and colour setters share one shape: an unchanged value is
        /// ignored, otherwise Backup runs before the field is overwritten, so it still sees the
        /// previous value.
        /// </summary>
        public override short PenColor
        {
            get { return penColor; }
            set
            {
                if (this.penColor != value)
                {
                    Backup();
                    this.penColor = value;
                }
            }
        }
        public override short PenWidth
        {
            get { return penWidth; }
            set
            {
                if (this.penWidth != value)
                {
                    Backup();
                    this.penWidth = value;
                }
            }
        }
        public override short PenPattern
        {
            get { return penPattern; }
            set
            {
                if (this.penPattern != value)
                {
                    Backup();
                    this.penPattern = value;
                }
            }
        }
        /// <summary>
        /// Choosing a style also resets the stored pitch to that style's default pitch from
        /// Application.HatchStyles, discarding any custom pitch set earlier.
        /// </summary>
        public override short HatchStyle
        {
            get { return hatchStyle; }
            set
            {
                if (this.hatchStyle != value)
                {
                    Backup();
                    this.hatchStyle = value;
                    // Only this setter makes the pitch follow a new style; a change through
                    // HatchStyleType keeps a custom pitch.
                    this.hatchPitch = Application.HatchStyles.GetHatchPitch((short)value);

                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// The style type is not stored. The getter maps the stored style id to its type, and the
        /// setter goes the other way by asking for the nearest style id of the requested type at
        /// the current effective pitch.
        /// </summary>
        public override short HatchStyleType
        {
            get
            {
                short result;

                short st = this.hatchStyle;
                result = Application.HatchStyles.GetHatchStyleType(st);

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                // HatchPitch is read through the property, so an unset pitch (below 0.1) is
                // replaced by the current style's pitch before the nearest id is looked up.
                short near = Application.HatchStyles.GetNearID(value, this.HatchPitch);
                if (this.hatchStyle != near)
                {
                    Backup();
                    this.hatchStyle = (short)near;
                    // The pitch is refilled from the new style only while it is still unset. A
                    // custom pitch of 0.1 or more is kept, and a resulting id of 0 or less leaves
                    // the pitch untouched.
                    if (near > 0 && this.hatchPitch < 0.1f) //アイテム名は変わってないみたいだから、ピッチだけチェックしている。
                    {
                        this.hatchPitch = Application.HatchStyles.GetHatchPitch((short)near);
                    }

                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// The getter returns the stored pitch, or the style's default pitch when the stored value
        /// is below 0.1. The setter ignores values below 0.1, so 0 can never be stored through it.
        /// After storing a new pitch, the setter re-resolves hatchStyle to the nearest id of the
        /// same type at that pitch.
        /// </summary>
        public override float HatchPitch
        {
            get
            {
                float result = hatchPitch;
                if (result < 0.1f) //０除算を避けるため
                {
                    short hs = hatchStyle;
                    result = Application.HatchStyles.GetHatchPitch(hs);
                }

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                if (this.hatchPitch != value && value >= 0.1f)
                {
                    Backup();
                    // The pitch is stored before the lookup below, so the HatchPitch getter
                    // already returns the new value while HatchStyleType is still read from the
                    // old id.
                    this.hatchPitch = value;

                    //ピッチで検索してstyleに格納
                    this.hatchStyle = Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);

                    GC.KeepAlive(this);
                }
            }
        }
        /// <summary>
        /// A stored 0 and a stored 1 both read as 1, and the setter refuses 0, so a 0 arriving from
        /// the property form leaves the old value in place. Example: a stored 0 reads as 1; setting
        /// 0 afterwards changes nothing; setting 3 stores 3 after Backup.
        /// </summary>
        public override short HatchWidth
        {
            get
            {
                short sHatchWidth = hatchWidth;

                int i;
                if (sHatchWidth == 0)
                {
                    i = 1;
                }
                else
                {
                    i = sHatchWidth;
                }

                return (short)i;
            }
            set
            {
                if (this.hatchWidth != value && value != 0)  //数値１のときは０が外部フォームから渡されてくるけど、()の中も０になる
                {
                    Backup();

                    this.hatchWidth = (short)value;
                }
            }
        }
        public override PaintFlags Paint
        {
            get { return paint; }
            set
            {
                if (this.paint != value)
                {
                    Backup();
                    this.paint = value;
                }
            }
        }

        #endregion Override Paint Properties

        #region Override Display3DProperties

        public override uint CGColor
        {
            get { return this.cgColor; }
            set
            {
                if (this.cgColor != value)
                {
                    Backup();
                    this.cgColor = value;
                }
            }
        }

        #endregion Override Display3DProperties

        #region Properties

        /// <summary>
        /// The base point is the polyface's own origin. Vertices and openings are placed relative
        /// to it, so changing it moves the whole outline and every opening. Backup runs only when
        /// the point differs.
        /// </summary>
        public override Point BasePoint
        {
            get { return this.polyface.Point; }
            set
            {
                if (this.polyface.Point != value)
                {
                    Backup();
                    this.polyface.Point = value;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Slab normal. YVector, the opening projection and the thickness offsets all depend on it;
        /// changing it here does not adjust Vector or NormalOfUpper.
        /// </summary>
        public Point Normal
        {
            get { return this.polyface.Normal; }
            set
            {
                if (value != this.polyface.Normal)
                {
                    Backup();
                    this.polyface.Normal = value;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// In-plane X axis of the local frame; vertex X and opening X coordinates are measured
        /// along it.
        /// </summary>
        public Point Vector
        {
            get { return this.polyface.Vector; }
            set
            {
                if (value != this.polyface.Vector)
                {
                    Backup();
                    this.polyface.Vector = value;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Local Y axis, recomputed on every read as the unit cross product of Normal and Vector,
        /// so it follows any change to either. Vertex and opening Y coordinates are measured along
        /// it.
        /// </summary>
        public Point YVector
        {
            get
            {
                Point v = this.Vector;

                Point y = Point.Cross(this.Normal, v);

                Point result = y.UnitVector();

                GC.KeepAlive(this);

                return result;
            }
        }

        public FloorType Type
        {
            get
            {
                return type;
            }
            set
            {
                if (value != this.type)
                {
                    Backup();
                    type = value;
                }
            }
        }

        /// <summary>
        /// Width and Height report the rounded extents of polyface.GetRange.
        /// </summary>
        public double Width
        {
            get
            {
                double result;

                Rectangle range = polyface.GetRange();

                result = Calc.RoundEntity(range.Width);

                GC.KeepAlive(this);

                return result;
            }
            // A new width is applied by scaling every vertex X by new/old about the local origin.
            // OptimizationOpenings then removes openings that no longer fit; opening coordinates
            // themselves are not scaled. Example: setting width 4000 to 2000 gives ratio 0.5, so a
            // vertex at X 1500 moves to 750, and an opening spanning X 1200 to 1800 can end up
            // outside and be removed.
            set
            {
                // Rounding first puts the comparison below on the same rounded scale as the
                // getter, so re-entering the displayed value causes no Backup.
                value = Calc.RoundEntity(value);

                if (value != this.Width)
                {
                    Backup();

                    double widthRatio = value / this.Width;
                    for (int i = 0, count = polyface.Vertexs.Count; i < count; i++)
                    {
                        Point2D v = polyface.Vertexs[i];

                        v.X = v.X * widthRatio;

                        polyface.Vertexs[i] = v;
                    }

                    OptimizationOpenings();
                }
            }
        }

        public double Height
        {
            get
            {
                double result;

                Rectangle range = polyface.GetRange();

                result = Calc.RoundEntity(range.Height);

                GC.KeepAlive(this);

                return result;
            }
            // Same scheme as Width, applied to vertex Y along YVector. Example: setting height
            // 3000 to 4500 gives ratio 1.5, so a vertex at Y -1000 becomes -1500.
            set
            {
                value = Calc.RoundEntity(value);

                if (value != this.Height)
                {
                    Backup();

                    double topHeightRatio = value / this.Height;
                    for (int i = 0, count = polyface.Vertexs.Count; i < count; i++)
                    {
                        Point2D v = polyface.Vertexs[i];

                        v.Y = v.Y * topHeightRatio;

                        polyface.Vertexs[i] = v;
                    }

                    OptimizationOpenings();
                }
            }
        }

        /// <summary>
        /// Rounded with Calc.RoundEntity before the comparison. Unlike Width and Height, no vertex
        /// or opening is touched. CheckParameters rejects values below 1.
        /// </summary>
        public double ThicknessOfSlab
        {
            get { return thicknessOfSlab; }
            set
            {
                value = Calc.RoundEntity(value);

                if (value != thicknessOfSlab)
                {
                    Backup();
                    thicknessOfSlab = value;
                }
            }
        }

        public Point NormalOfUpper
        {
            get { return normalOfUpper; }
            set
            {
                if (value != normalOfUpper)
                {
                    Backup();
                    normalOfUpper = value;
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Converts the base point's Z into a height relative to BaseFloorName through
        /// FloorHeightSetting.
        /// </summary>
        public double IntervalFromTop
        {
            get
            {
                double result;

                Point bp = this.BasePoint;

                result = FloorHeightSetting.GetReviceHeightFromFloor(bp.Z, this.BaseFloorName);

                GC.KeepAlive(this);

                return result;
            }
            // Shifts only the base point's Z by the difference between the requested and current
            // interval, so the outline keeps its XY position. Example: current 300, requested 500,
            // so Z rises by 200. Backup runs even when the value does not change.
            set
            {
                value = Calc.RoundEntity(value);

                Backup();

                double revHeight = (value - this.IntervalFromTop);

                polyface.Point.Z = polyface.Point.Z + revHeight;
            }
        }

        /// <summary>
        /// Same as IntervalFromTop, but evaluated at Z minus ThicknessOfSlab. Example: base Z 3000
        /// with thickness 200 is evaluated at 2800. Setting the result 100 higher raises the base
        /// point by 100 and keeps the thickness.
        /// </summary>
        public double IntervalFromBottom
        {
            get
            {
                double result;

                Point bp = this.BasePoint;
                double z = bp.Z - this.ThicknessOfSlab;
                result = FloorHeightSetting.GetReviceHeightFromFloor(z, this.BaseFloorName);

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                value = Calc.RoundEntity(value);

                Backup();

                double revHeight = (value - this.IntervalFromBottom);

                polyface.Point.Z = polyface.Point.Z + revHeight;
            }
        }

        /// <summary>
        /// Returns the explicit name when one is set. Otherwise it asks
        /// FloorHeightSetting.GetReviceHeight for the floor that contains the base point's Z and
        /// discards the height it reports. The derived name is not stored, so it follows the slab
        /// when it moves.
        /// </summary>
        public virtual string BaseFloorName
        {
            get
            {
                var result = baseFloorName;

                if (string.IsNullOrEmpty(result))
                {
                    Point bp = this.BasePoint;

                    double h = 0;
                    FloorHeightSetting.GetReviceHeight(bp.Z, ref result, ref h);
                }

                GC.KeepAlive(this);

                return result;
            }
            // Storing null or an empty string switches back to the derived floor name.
            set
            {
                if (this.baseFloorName == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();

                    this.baseFloorName = value;
                }
            }
        }

        /// <summary>
        /// Only Normal and StrangeThickness have a display name; every other FloorType yields an
        /// empty string.
        /// </summary>
        public override string ArchitectureTypeName
        {
            get
            {
                string result = "";
                if (this.Type == FloorType.Normal)
                {
                    result = "床";
                }
                else if (this.Type == FloorType.StrangeThickness)
                {
                    result = "変厚床";
                }

                return result;
            }
        }

        /// <summary>面積（平方メータ）</summary>
        public double Area
        {
            // Area in square metres as seen from above. A self-crossing outline in XY yields 0.
            // Otherwise the current viewport's solids are taken with the opening flag set, each
            // face is triangulated, and each triangle's XY area is divided by 1000 twice. Example:
            // a 2000 by 3000 face gives 6,000,000 / 1,000,000 = 6.
            get
            {
                double result;

                PointArray pa = polyface.Vertexs.GetPointArray();
                pa.RemoveNearPointXY(true); //近接している点

                if (pa.IsCrossAreaXY())
                {
                    GC.KeepAlive(this);

                    return 0;
                }

                result = 0.0;

                //面積計算

                //上から見た面積を出すためには、上からの多角形を取り出す
                PrimitiveList polyfaceSolids = this.GetPolyfaceSolids(this.CurrentViewport, true, false);

                int index;
                for (index = 0; index < polyfaceSolids.Count; index++)
                {
                    Polyface p = ((PolyfaceSolid)polyfaceSolids[index]).GetPolyface();

                    // DivideTriangle returns vertex indices three at a time, one triple per
                    // triangle. The bound Count - 2 stops before an incomplete trailing triple.
                    List<short> sa = p.DivideTriangle();

                    int i;
                    for (i = 0; i < sa.Count - 2; i += 3) //i+3で次の候補へ
                    {
                        PointArray div = new PointArray();

                        #region Vのとき

                        div.Add(p.Vertexs[sa[i]].op_Implicit());
                        div.Add(p.Vertexs[sa[i + 1]].op_Implicit());
                        div.Add(p.Vertexs[sa[i + 2]].op_Implicit());

                        result = result + div.AreaXY() / 1000.0 / 1000.0;

                        #endregion Vのとき
                    }
                }

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// The indexer, InsertVertex and RemoveVertex are the members that pair a vertex edit with
        /// Backup and with the upkeep of links or openings.
        /// </summary>
        public Point2DArray Vertexs
        {
            get
            {
                Point2DArray result;

                result = polyface.Vertexs;

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// IndexerName exposes this indexer as Vertex to languages that use named indexed
        /// properties. On a change, the setter calls Backup, writes the vertex and re-checks the
        /// openings against the new outline.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Vertex")]
        public Point2D this[int index]
        {
            get
            {
                Point2D result;

                result = polyface.Vertexs[index];

                GC.KeepAlive(this);

                return result;
            }
            set
            {
                if (this[index] == value)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    Backup();

                    polyface.Vertexs[index] = value;

                    OptimizationOpenings();
                }
            }
        }

        /// <summary>
        /// The owned polyface itself; IsNearShape and the fire-compartment code read it through
        /// this property.
        /// </summary>
        public Polyface Polyface
        {
            get { return polyface; }
        }

        /// <summary>
        /// The default format is the thickness rounded to a whole number followed by "H", for
        /// example 150.4 gives "150H". The StaticSettings.Facility.SizeFormatFloor setting is read
        /// with that default, and GetPropertyTextByFormat expands the chosen format.
        /// </summary>
        public string FormatedSize
        {
            get
            {
                string result;
                string format = "H";

                string real = Calc.Round(this.ThicknessOfSlab, 0) + format;

                string sPath = "StaticSettings.Facility.SizeFormatFloor";

                result = Application.Settings.GetString(sPath, real);

                GC.KeepAlive(this);

                return GetPropertyTextByFormat(result);
            }
        }

        /// <summary>
        /// Setting the name here leaves FireProof unchanged; SetParameter is where a material name
        /// also pulls in its fire-proof class.
        /// </summary>
        public override string FloorMaterialName 
        {
			get { return this.floorMaterialName; }
			set
			{
                if (value == this.floorMaterialName)
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					this.floorMaterialName = value;
				}
			}
		}

		public override FireProofStructure FireProof 
		{
			get { return this.fireProof; }
			set
			{
                if (this.FireProof == value) 
				{
					GC.KeepAlive(this);
				}
				else
				{
					Backup();
					this.fireProof = value;
				}
			}
		}

		#endregion Properties

		#region opening

        public virtual Point OpeningEditBasePoint
        {
            get { return this.BasePoint; }
        }

        public override ViewportClip.CutTypes ClipCutType
        {
            get
            {
                return ViewportClip.CutTypes.BorderZoom | ViewportClip.CutTypes.DirectZoom;
            }
        }
		#endregion opening

		#region Override Functions

        /// <summary>
        /// Every primitive request ends here. Only the polyface solids are produced, with the
        /// opening flag set. clipCheck enables clipping, clipped reports whether clipping happened,
        /// and envelopeLines, when not null, collects opening lines for the caller's envelope.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
        {
            PrimitiveList primitives = new PrimitiveList();

            // solids
            primitives.AddRange(this.GetPolyfaceSolids(drawingSurface, true, clipCheck, ref clipped, envelopeLines));

            GC.KeepAlive(this);

            return primitives;
        }

        /// <summary>
        /// These overloads supply a throw-away clipped flag and, where no list is given, a null
        /// envelope list.
        /// </summary>
        protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, List<Line> envelopeLines)
        {
            bool clipped = false;
            return this.GetPrimitives(drawingSurface, clipCheck, ref clipped, envelopeLines);
        }

		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck)
		{
			bool clipped = false;
			return this.GetPrimitives(drawingSurface, clipCheck, ref clipped, null);
		}

		/// <summary>
		/// Without a clip argument, clip checking is off.
		/// </summary>
		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			bool clipped = false;
			return this.GetPrimitives(drawingSurface, false, ref clipped, null);
		}

        /// <summary>
        /// リンクアイテムの開口位置の番号をずらす
        /// </summary>
        /// <param name="deleteOpeningIndex">削除された開口番号</param>
        protected void DeleteOpeningChangeLinkedItem(int deleteOpeningIndex)
        {
            Backup();

            int index;

            DbEntity entity;

            LinkageItem item;

            // Linked entities hold linkage items that point back at this floor through Parameter1
            // strings of the form name(opening)(vertex)[position]; pass-point names omit the
            // position. Items on the deleted opening are dropped, items on a later opening are
            // replaced by copies whose opening index is one lower, and items on earlier openings
            // stay. Example: deleting opening 1 drops OnLineOpening(1)(2)[0.25] and turns
            // OnLineOpening(3)(2)[0.25] into OnLineOpening(2)(2)[0.25].
            List<uint> ids = this.GetLinkedList();
            if (ids != null)
            {
                List<LinkageItem> items = new List<LinkageItem>();
                LinkageItem newItem;

                #region リンクアイテムを生成

                string name;
                int index1;
                int index2;
                double position;

                foreach (uint id in ids)
                {
                    // Ids whose entity can no longer be found are skipped.
                    entity = this.FindEntity(id);

                    if (entity != null)
                    {
                        for (index = 0; index < entity.CountLinkageItem(); index++)
                        {
                            item = entity.GetLinkageItem(index);

                            // Only items that point at this entity and carry a parameter are
                            // considered; other links on the same entity are untouched.
                            if (item.ID == this.ID && !string.IsNullOrEmpty(item.Parameter1))
                            {
                                string info = item.Parameter1;
                                name = ValleLia.Math.StringConvert.GetParameterName(info);
                                if (name == "OpeningPassPointOfLower" ||
                                    name == "OpeningPassPointOfUpper" ||
                                    name == "OnLineOpeningOfLower" ||
                                    name == "OnLineOpeningOfUpper" ||
                                    name == "OnLineOpening")
                                {
                                    index1 = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(info, 0);
                                    index2 = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(info, 1);
                                    position = ValleLia.Math.StringConvert.GetParameterBracketToDouble(info, 0);

                                    if (index1 == deleteOpeningIndex) //削除する開口なら
                                    {
                                        // Deleting shifts the remaining items down one slot, so
                                        // the index-- below makes the loop revisit the slot
                                        // instead of skipping the item that moved into it.
                                        entity.DeleteLinkageItem(item.Name);
                                        index--;    //リンクアイテムの全体の数を減らしている
                                    }
                                    else if (index1 > deleteOpeningIndex) //削除する開口より大きければ
                                    {
                                        // The replacement is copied from the item before the
                                        // original is deleted. It is queued rather than added at
                                        // once, so the loop never meets its own rewritten items.
                                        newItem = new LinkageItem(item);
                                        entity.DeleteLinkageItem(item.Name);
                                        if (name == "OpeningPassPointOfLower" || name == "OpeningPassPointOfUpper")
                                        {
                                            newItem.Parameter1 = name + "(" + (index1 - 1) + ")(" + index2 + ")";
                                        }
                                        else
                                        {
                                            newItem.Parameter1 = name + "(" + (index1 - 1) + ")(" + index2 + ")[" + position + "]";
                                        }

                                        items.Add(newItem);

                                        index--;    //リンクアイテムの全体の数を減らしている
                                    }
                                }
                            }
                        }

                        // Queued replacements are re-added with this floor as their target, and
                        // the queue is cleared before the next linked entity.
                        foreach (LinkageItem tempItem in items)
                        {
                            entity.AddLinkageItem(tempItem.Name, this, tempItem.Parameter1, tempItem.Parameter2);
                        }

                        items.Clear();
                    }
                }

                #endregion リンクアイテムを生成
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// リンクアイテムのパス点の番号をずらす
        /// パス点を削除したときは、パス点＆線を削除
        /// </summary>
        /// <param name="deletePointIndex">削除されたパス点番号</param>
        protected void DeletePassPointChangeLinkedItem(int deletePointIndex)
        {
            Backup();

            int index;
            int passPointIndex;
            string name;

            DbEntity entity;

            LinkageItem item;

            // Runs before the vertex is removed, so Vertexs.Count below still includes the deleted
            // vertex. Pass points and vertical OnLine edges are simply renumbered: items at the
            // deleted index are dropped, higher indices drop by one, and OnLine keeps its
            // [position].
            List<uint> ids = this.GetLinkedList();
            if (ids != null)
            {
                List<LinkageItem> items = new List<LinkageItem>();
                LinkageItem newItem;

                #region リンクアイテムを生成

                double position;

                foreach (uint id in ids)
                {
                    entity = this.FindEntity(id);

                    if (entity != null)
                    {
                        for (index = 0; index < entity.CountLinkageItem(); index++)
                        {
                            item = entity.GetLinkageItem(index);

                            if (item.ID == this.ID && !string.IsNullOrEmpty(item.Parameter1))
                            {
                                string info = item.Parameter1;
                                name = ValleLia.Math.StringConvert.GetParameterName(info);
                                // Index and position are read for every item, even when its name
                                // turns out not to be one of the handled kinds.
                                passPointIndex = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(info, 0);
                                position = ValleLia.Math.StringConvert.GetParameterBracketToDouble(info, 0);
                                if (name == "PassPointOfLower" ||
                                    name == "PassPointOfUpper" ||
                                    name == "OnLine")
                                {
                                    if (passPointIndex == deletePointIndex)	//この線の始まりか終わり
                                    {
                                        entity.DeleteLinkageItem(item.Name);
                                        index--;	//リンクアイテムの全体の数を減らしている
                                    }
                                    else if (passPointIndex > deletePointIndex)    //削除するパス点の番号より大きければ
                                    {
                                        newItem = new LinkageItem(item);
                                        entity.DeleteLinkageItem(item.Name);
                                        if (name == "OnLine")
                                        {
                                            newItem.Parameter1 = name + "(" + (passPointIndex - 1) + ")[" + position + "]";
                                        }
                                        else
                                        {
                                            newItem.Parameter1 = name + "(" + (passPointIndex - 1) + ")";
                                        }

                                        items.Add(newItem);

                                        index--;	//リンクアイテムの全体の数を減らしている
                                    }
                                }
                                else if (name == "OnLineOfLower" || name == "OnLineOfUpper")
                                {
                                    // Lower and upper outline edges run from vertex i to i+1.
                                    // Removing vertex d merges edges d-1 and d into one edge
                                    // numbered d-1. A point on old edge d-1 lands in the first
                                    // half (position halved), and a point on old edge d lands in
                                    // the second half (0.5 plus half). Later edges move down by
                                    // one, and edges before d-1 are untouched. Example with five
                                    // vertices, deleting 2: (1)[0.6] becomes (1)[0.3], (2)[0.6]
                                    // becomes (1)[0.8], and (3)[0.4] becomes (2)[0.4].
                                    if (passPointIndex >= (deletePointIndex - 1))
                                    {
                                        newItem = new LinkageItem(item);
                                        entity.DeleteLinkageItem(item.Name);
                                        if (passPointIndex == (deletePointIndex - 1))
                                        {
                                            newItem.Parameter1 = name + "(" + passPointIndex + ")[" + (position * 0.5) + "]";
                                        }
                                        else if (passPointIndex == (deletePointIndex))
                                        {
                                            // When d is 0, the merged edge is the closing one. Its
                                            // new index is Count - 2 because the count still
                                            // includes the removed vertex.
                                            newItem.Parameter1 = name + "(" + ((passPointIndex - 1 < 0) ? (this.Vertexs.Count - 2) : (passPointIndex - 1)) + ")[" + (position * 0.5 + 0.5) + "]";
                                        }
                                        else if (deletePointIndex == 0 && passPointIndex == (this.Vertexs.Count - 1))
                                        {
                                            // With d equal to 0, the old closing edge from the
                                            // last vertex to vertex 0 becomes the first half of
                                            // the merged closing edge. Example with five vertices,
                                            // deleting 0: (4)[0.6] becomes (3)[0.3], and (0)[0.6]
                                            // becomes (3)[0.8].
                                            newItem.Parameter1 = name + "(" + (this.Vertexs.Count - 2) + ")[" + (position * 0.5) + "]";
                                        }
                                        else
                                        {
                                            newItem.Parameter1 = name + "(" + ((passPointIndex - 1 < 0) ? (this.Vertexs.Count - 2) : (passPointIndex - 1)) + ")[" + position + "]";
                                        }

                                        items.Add(newItem);

                                        index--;	//リンクアイテムの全体の数を減らしている
                                    }
                                }
                            }
                        }

                        foreach (LinkageItem tempItem in items)
                        {
                            entity.AddLinkageItem(tempItem.Name, this, tempItem.Parameter1, tempItem.Parameter2);
                        }

                        items.Clear();
                    }
                }

                #endregion リンクアイテムを生成
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// リンクアイテムのパス点の番号をずらす
        /// パス点を一つ後ろに移動する
        /// </summary>
        /// <param name="addPointIndex">追加されたパス点番号</param>
        protected void AddPassPointChangeLinkedItem(int addPointIndex)
        {
            Backup();

            int index;
            int passPointIndex;
            string name;

            DbEntity entity;

            LinkageItem item;

            // Runs before the vertex is inserted. Pass points and vertical OnLine edges at or
            // after the insertion index move up by one; earlier ones keep their number. Example:
            // inserting at 2 turns PassPointOfLower(2) into PassPointOfLower(3) and leaves
            // PassPointOfLower(1) as it is.
            List<uint> ids = this.GetLinkedList();
            if (ids != null)
            {
                List<LinkageItem> items = new List<LinkageItem>();
                LinkageItem newItem;

                #region リンクアイテムを生成

                double position;

                foreach (uint id in ids)
                {
                    entity = this.FindEntity(id);

                    if (entity != null)
                    {
                        for (index = 0; index < entity.CountLinkageItem(); index++)
                        {
                            item = entity.GetLinkageItem(index);

                            if (item.ID == this.ID && !string.IsNullOrEmpty(item.Parameter1))
                            {
                                string info = item.Parameter1;
                                name = ValleLia.Math.StringConvert.GetParameterName(info);
                                passPointIndex = ValleLia.Math.StringConvert.GetParameterParenthesisToInt(info, 0);
                                position = ValleLia.Math.StringConvert.GetParameterBracketToDouble(info, 0);
                                if (name == "PassPointOfLower" ||
                                    name == "PassPointOfUpper" ||
                                    name == "OnLine")
                                {
                                    if (passPointIndex >= addPointIndex)    //追加したパス点の番号より大きければ
                                    {
                                        newItem = new LinkageItem(item);
                                        entity.DeleteLinkageItem(item.Name);
                                        if (name == "OnLine")
                                        {
                                            newItem.Parameter1 = name + "(" + (passPointIndex + 1) + ")[" + position + "]";
                                        }
                                        else
                                        {
                                            newItem.Parameter1 = name + "(" + (passPointIndex + 1) + ")";
                                        }

                                        items.Add(newItem);

                                        index--;	//リンクアイテムの全体の数を減らしている
                                    }
                                }
                                else if (name == "OnLineOfLower" || name == "OnLineOfUpper")
                                {
                                    // Inserting at a splits edge a-1 into two halves. Positions of
                                    // 0.5 or more move to the new edge a with (position - 0.5) *
                                    // 2, smaller ones stay on edge a-1 with position * 2, and
                                    // every later edge moves up by one. Example, inserting at 2:
                                    // (1)[0.75] becomes (2)[0.5], (1)[0.2] becomes (1)[0.4], and
                                    // (3)[0.1] becomes (4)[0.1]. With a equal to 0 no edge has
                                    // index -1, so every edge is only shifted.
                                    if (passPointIndex >= addPointIndex - 1)
                                    {
                                        newItem = new LinkageItem(item);
                                        entity.DeleteLinkageItem(item.Name);
                                        if (passPointIndex == addPointIndex - 1)
                                        {
                                            if (position >= 0.5)
                                            {
                                                newItem.Parameter1 = name + "(" + (passPointIndex + 1) + ")[" + ((position - 0.5) * 2) + "]";
                                            }
                                            else
                                            {
                                                // An item that keeps its edge number is still
                                                // deleted and re-added, because its position is
                                                // rescaled.
                                                newItem.Parameter1 = name + "(" + (passPointIndex) + ")[" + (position * 2) + "]";
                                            }
                                        }
                                        else
                                        {
                                            newItem.Parameter1 = name + "(" + (passPointIndex + 1) + ")[" + position + "]";
                                        }

                                        items.Add(newItem);

                                        index--;	//リンクアイテムの全体の数を減らしている
                                    }
                                }
                            }
                        }

                        foreach (LinkageItem tempItem in items)
                        {
                            entity.AddLinkageItem(tempItem.Name, this, tempItem.Parameter1, tempItem.Parameter2);
                        }

                        items.Clear();
                    }
                }

                #endregion リンクアイテムを生成
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Convenience overloads that discard the clipped flag.
        /// </summary>
        public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening, bool clipCheck, List<Line> envelopeLines)
        {
            bool clipped = false;
            return this.GetPolyfaceSolids(drawingSurface, setOpening, clipCheck, ref clipped, envelopeLines);
        }

        public PrimitiveList GetPolyfaceSolids(IDrawingSurface drawingSurface, bool setOpening, bool clipCheck)
        {
            bool clipped = false;
            return this.GetPolyfaceSolids(drawingSurface, setOpening, clipCheck, ref clipped, null);
        }

		/// <summary>
		/// Replaces the outline from world points, then moves the base point to the outline's range
		/// centre and drops openings that no longer fit. Afterwards the base point sits at that
		/// centre, not where it was before.
		/// </summary>
		public void SetPoints(PointArray points)
		{
			Backup();

			this.polyface.SetPoints(points);

            SetBasePointToCenter();
            OptimizationOpenings();
		}

		/// <summary>
		/// Linkage items are renumbered before the insert, while the indices still describe the old
		/// outline. Openings are not re-checked here, unlike in RemoveVertex.
		/// </summary>
		public void InsertVertex(int index, Point2D vertex)
		{
			Backup();

			AddPassPointChangeLinkedItem(index);

			this.polyface.Vertexs.Insert(index, vertex);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Link renumbering must come before RemoveAt because it reads the old outline's
		/// Vertexs.Count. Afterwards OptimizationOpenings removes openings that the smaller outline
		/// no longer contains.
		/// </summary>
		public void RemoveVertex(int index)
		{
			Backup();

			DeletePassPointChangeLinkedItem(index);

			this.polyface.Vertexs.RemoveAt(index);

            OptimizationOpenings();
		}

		/// <summary>
		/// Moves the base point to the outline's range centre without moving the outline or the
		/// openings in space. Opening world points are captured first because GetOpeningPoints
		/// depends on BasePoint. The outline's world points are saved too and re-applied after the
		/// move.
		/// </summary>
		public void SetBasePointToCenter()
		{
			Backup();

            int i;

            #region 求めておく

            //開口ポイントも先に求めておく

            for (i = 0; i < this.GetOpeningCount(); i++)
            {
                // Entries with null points are dropped first, so the captured list lines up index
                // for index with openingList.
                if (this.openingList.GetOpeningPoints2D(i) == null)
                {
                    this.openingList.RemoveAt(i);
                    i--;
                }
            }

            // The old top plane (old base point, NormalOfUpper) is kept for projecting the new
            // centre and for the thickness correction below.
            Plane plane = new Plane();

            plane.Point = this.BasePoint;
            plane.Normal = this.NormalOfUpper;

            List<PointArray> openings = new List<PointArray>();

            for (i = 0; i < this.openingList.Count(); i++)
            {
                openings.Add(this.GetOpeningPoints(i));
            }
            #endregion 求めておく

            #region ポイント位置を修正

            PointArray points = polyface.GetPoints();

            Point normal = this.Normal;
            Rectangle range = this.polyface.GetRange();

            // The range centre is projected onto the old top plane along Normal, so the new base
            // point stays on that plane even when the top is tilted.
            Point result = plane.Project(range.Center, normal);

            this.BasePoint = result;

            // Re-applying the saved world points rewrites the local vertices about the new base
            // point, leaving the outline where it was.
            this.polyface.SetPoints(points);

            #endregion ポイント位置を修正

            #region 厚さを変更

            // For StrangeThickness floors, the new thickness is the old thickness plus
            // Point.Valvavan of Normal and the base point's shift from the old plane point.
            if (this.Type == FloorType.StrangeThickness)
            {
                Point v = this.BasePoint - plane.Point;
                Point n = this.Normal;

				double oldThicknessOfSlab = this.thicknessOfSlab;

                this.thicknessOfSlab = Point.Valvavan(n, v) + oldThicknessOfSlab;
            }
            #endregion 厚さを変更

            #region 開口ポイントを修正

            // Openings are restored from the saved world points. A circle keeps its radius and
            // takes its first saved point as its centre; a polygon is converted back to local 2D
            // by SetOpeningPoints.
            for (i = 0; i < this.openingList.Count(); i++)
            {
                if (this.openingList.IsCircle(i) == true)
                {
                    Circle circle = this.GetOpeningEditCircle(i);

                    Point bottomPoint;
                    bottomPoint = openings[i][0];
                    this.SetOpeningEditCircle(null, i, bottomPoint, circle.Radius);
                }
                else
                {
                    this.SetOpeningPoints(i, openings[i]);
                }
            }
            #endregion 開口ポイントを修正

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Both cleanup helpers call Backup and then delegate to the list's own duplicate removal.
		/// </summary>
		public void RemoveContinueSamePoint()
		{
			Backup();

			this.polyface.Vertexs.RemoveContinueSamePoint(true);

			GC.KeepAlive(this);
		}

		public void RemoveSameOpening()
		{
			Backup();

			this.openingList.RemoveSameOpening();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Largest distance from the bottom plane to points of the upper face. pl2, the bottom
		/// plane, uses Normal and the first range's centre after the call that subtracts
		/// range.Normal times the thickness. pl, the top plane, uses NormalOfUpper through a fresh
		/// range centre. Outline points on pl are measured against pl2, skipping those below pl2
		/// along Normal; if none qualify, the result stays 0.
		/// </summary>
		public double GetMaxThicknessOfSlab()
		{
			double result = 0.0;

			Rectangle range = this.polyface.GetRange();
			range.Center.op_SubtractionAssignment(range.Normal * this.ThicknessOfSlab);

			Rectangle range2 = this.polyface.GetRange();

			Plane pl = new Plane();
			pl.Normal = this.NormalOfUpper;
            pl.Point = range2.Center;

			Plane pl2 = new Plane();
			pl2.Normal = this.Normal;
			pl2.Point = range.Center;

			double dist;
			PointArray points = this.polyface.GetPoints(pl);
			for (int i = 0, count = points.Count; i < count; i++)
			{
				//下向きには計算対象のしない
				Point normal = this.Normal;
				if ((points[i] - pl2.Point).ComponentsOfVector(normal) >= 0.0)
				{
					Point p = points[i];
					dist = pl2.GetDistance(p);
					if (result < dist)
					{
						result = dist;
					}
				}
			}

			GC.KeepAlive(this);

			return result;
		}

		/// <summary>厚さの中心になる平面。点は（BasePoint - 厚さの半分）で算出</summary>
		private Plane GetMiddlePlane()
		{
			// For StrangeThickness the plane normal is the normalised average of Normal and
			// NormalOfUpper; otherwise it is NormalOfUpper. Example: base Z 3000, thickness 200
			// and Normal straight up put the plane point at Z 2900.
			Plane result = new Plane();

            result.Normal = this.NormalOfUpper;

            if (this.Type == FloorType.StrangeThickness)
            {
                Point v = this.Normal + NormalOfUpper;
                result.Normal = (v / 2).UnitVector();
            }

			result.Point = this.BasePoint - this.Normal * (this.ThicknessOfSlab * 0.5);

			GC.KeepAlive(this);

			return result;
		}

		/// <summary>中立面を法線方向に最大にした場合の投影後のポリフェース</summary>
		private Polyface GetProjectPolyfaceByMiddlePlane()
		{					
            // IntersectsViewportClipBox uses this mid-thickness projection as the slab's
            // footprint.
            Plane pl = this.GetMiddlePlane();

			//投影
			return GetProjectPolyfaceByPlane(pl);
		}

		/// <summary>
		/// Takes the outline on the top plane through the base point and projects each point along
		/// -Normal onto the given plane. It returns a clone whose base point, normal and X axis are
		/// rebuilt for that plane; the X axis is the unit cross product of YVector and the plane
		/// normal. Prickle points are removed, and the vertex order is reversed when it is
		/// clockwise.
		/// </summary>
		private Polyface GetProjectPolyfaceByPlane(Plane plane)
		{
			Polyface result;

			#region 投影

			Plane pl2 = new Plane();
			pl2.Point = this.BasePoint;
			pl2.Normal = this.NormalOfUpper;

			result = this.polyface.Clone();

			PointArray pa = this.polyface.GetPoints(pl2);
			PointArray paa = new PointArray();
			for (int i = 0, ics = pa.Count; i < ics; i++)
			{
				Point p2;
				
				Point projectVector = -this.Normal;	//下向がこっちからみて＋方向
                p2 = plane.Project(pa[i], projectVector);
				paa.Add(p2);
			}

			Point pv;
			pv = -this.Normal;	//下向がこっちからみて＋方向
            
			result.Point = plane.Project(this.polyface.Point, pv);
			result.Normal = plane.Normal;

			Point v = Point.Cross(this.YVector, plane.Normal);
			result.Vector = v.UnitVector();

			result.SetPoints(paa);
			result.Vertexs.RemovePricklePoint(true);

            if (result.Vertexs.IsClockwise())
            {
                result.Vertexs.Reverse();
            }

			#endregion 投影

			GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// 鋼製枠取り付け金物用のポリフェイスリストを取得する: the slab's lower face (the outline
		/// projected along -Normal onto the plane ThicknessOfSlab below BasePoint), at the external
		/// base point, as the walls and beams give their faces.
		/// </summary>
		public List<Polyface> GetPolyfaceListForSupportFrameSticker()
		{
			List<Polyface> list = new List<Polyface>();

			Plane lower = new Plane();
			lower.Normal = this.Normal;
			lower.Point = this.BasePoint - this.Normal * this.ThicknessOfSlab;

			Polyface lowerPolyface = GetProjectPolyfaceByPlane(lower);
			lowerPolyface.Move(this.ExternalBasePoint);
			list.Add(lowerPolyface);

			return list;
		}

		#region IFC

		/// <summary>
		/// IFC receives a single solid for the slab; openings are exported separately through
		/// GetIfcOpeningPrimitiveList.
		/// </summary>
		public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
		{
			PrimitiveList result = new PrimitiveList();

			result.Add(this.GetPolyfaceSolid());

			GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// One PolyfaceSolid is reused: its points are replaced by each opening's outline and a
		/// clone is added per opening. Circles are first recentred on their projected first point
		/// and divided with the given divide setting.
		/// </summary>
		public override PrimitiveList GetIfcOpeningPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
		{
			PrimitiveList result = new PrimitiveList();

			PolyfaceSolid polyface;
			polyface = this.GetPolyfaceSolid();

			for (int i = 0; i < this.openingList.Count(); i++)
			{		
				if (this.openingList.IsCircle(i) == true)
				{
                    Circle circle = this.GetOpeningEditCircle(i);

                    Point tempPoint;
                    tempPoint = this.GetOpeningPoints(i)[0];
                    circle.Center = tempPoint;

					polyface.SetPoints(circle.Divide(divide));
				}
				else
				{
					polyface.SetPoints(GetOpeningPoints(i));
				}

				result.Add(polyface.Clone());
			}
		
			GC.KeepAlive(this);

			return result;
		}

#endregion IFC

        #region Old Format

        public override double GetThicknessForOpeningCEQFormat()
        {
            return ThicknessOfSlab;
        }

        /// <summary>
        /// Converts the slab into CEQ rows: one 37-slot string array per face piece, plus one row
        /// per opening. File versions below 4 get null. The face is split by DivideFace(16, pln) on
        /// a plane through the lower centre, with a fallback to triangles when that yields nothing.
        /// </summary>
        public override List<string[]> GetArchitectureCEQFormatList(double fileVersion, Viewport activeViewport, bool isIfcLoad)
        {
            #region バージョンチェック
            if (fileVersion < 4)
            {
                return null;
            }
            #endregion バージョンチェック

            var result = new List<string[]>();

            double maxThickness = this.GetMaxThicknessOfSlab();

            #region get Values

            // For Normal floors, dimension is sin(angle between Normal and NormalOfUpper) times
            // half the range width. Example: 30 degrees and width 4000 give 0.5 * 2000 = 1000.
            // Other types keep 0.
            double angle = this.Normal.Angle(this.NormalOfUpper);
            
            double dimension = 0.0;
            if (this.Type == FloorType.Normal)
            {
                Rectangle rect;
                rect = this.polyface.GetRange();
                dimension = System.Math.Sin(ValleLia.Math.Angle.ToRadian(angle)) * (rect.Width * 0.5);
            }

            #region 回転するものを下向きにする	

            // rev marks a Normal that points negative along one axis. Z is checked unless
            // Normal.IsVertical(Z) holds; then X is checked, or Y when Normal.IsVertical(X) also
            // holds. A component below -0.001 counts as negative.
            bool rev = false;
            Point zv = Point.ZVector;
            if (this.Normal.IsVertical(zv))
            {
                Point xv = Point.XVector;
                if (this.Normal.IsVertical(xv))
                {
                    Point yv = Point.YVector;
                    if (this.Normal.ComponentsOfVector(yv) < -0.001)
                    {
                        rev = true;
                    }
                }
                else
                {
                    Point xx = Point.XVector;
                    if (this.Normal.ComponentsOfVector(xx) < -0.001)
                    {
                        rev = true;
                    }
                }
            }
            else
            {
                Point zv2 = Point.ZVector;
                if (this.Normal.ComponentsOfVector(zv2) < -0.001)
                {
                    rev = true;
                }
            }
            #endregion 回転するものを下向きにする	

            #region ファイル情報取得
            // The reference point is the CenterPointOfLower parameter raised by maxThickness along
            // Normal. With rev, the normal flips and the point moves a further maxThickness plus
            // dimension along the flipped normal. The plane built here divides the face and
            // receives the projected opening centres. Example: with rev and dimension 0, the two
            // maxThickness shifts cancel, so the plane passes through the lower centre.
            string centerStr = null;
            this.GetParameter("CenterPointOfLower", ref centerStr);
            Point nor;
            nor = this.Normal;

            Point tt = this.Normal * maxThickness;
            Point basePoint = ValleLia.Math.Point.Parse(centerStr) + tt;

            if (rev)
            {
                nor.Reverse();

                Point t = nor * maxThickness;
                basePoint.op_AdditionAssignment(t);

                Point t1 = nor * dimension;
                basePoint.op_AdditionAssignment(t1);
            }


            Plane pln = new Plane();
            pln.Normal = nor;
            pln.Point = basePoint;

            #endregion ファイル情報取得

            #region Get PointArray(import to CEQ)

            List<PointArray> points;	//Outputするポイント群

            Polyface pol;
            pol = this.polyface.Clone();
            pol.Vertexs.RemovePricklePoint(true);

            points = pol.DivideFace(16, pln);

            if (points.Count == 0)	//DivideFaceできなかったとき
            {
                List<short> shorts;
                shorts = pol.DivideTriangle();

                // More than 600 indices, that is more than 200 triangles, abandons the whole
                // export with null instead of writing partial rows.
                if (shorts.Count > 600)
                {
                    GC.KeepAlive(this);
                    return null;
                }

                PointArray divisionPoints;
                int shortsIndex;

                divisionPoints = pol.GetPoints();
                for (shortsIndex = 0; shortsIndex < shorts.Count - 2; shortsIndex += 3) //i+3で次の候補へ
                {
                    PointArray pointsArray;
                    pointsArray = new PointArray(3);

                    #region Vのとき

                    Point tuppyPoint;
                    Point middlePoint;
                    Point undyPoint;

                    tuppyPoint = divisionPoints[(int)shorts[shortsIndex]];
                    middlePoint = divisionPoints[(int)shorts[shortsIndex + 1]];
                    undyPoint = divisionPoints[(int)shorts[shortsIndex + 2]];

                    pointsArray.Add(tuppyPoint);
                    pointsArray.Add(middlePoint);
                    pointsArray.Add(undyPoint);

                    points.Add(pointsArray);

                    #endregion Vのとき
                }
            }
            #endregion Get PointArray(import to CEQ)
            #endregion get values

            #region make OutputData

            // Each piece becomes one row, and slots 0 and 1 stay null. H is dimension +
            // maxThickness, and CPN is the point count minus one. CP1 to CP16 take item[1] onward,
            // with "0" in unused slots, and item[0] fills slots 24 and 25. Slots 35 and 36 are "0"
            // before file version 7 and empty from 7 on. Example: a triangle gives CPN=2, sets CP1
            // and CP2, and leaves CP3 to CP16 as "0".
            foreach (PointArray item in points)
            {
                string[] temp = new string[37];
                temp[2] = "4";
                temp[3] = "2";
                temp[4] = "H=" + (double)(dimension + maxThickness);	//仕上面からの高さHをCADからExportするときCEQの基準にあわせる
                temp[5] = "CPN=" + (item.Count - 1);
                int i;
                for (i = 1; i <= 16; i++)
                {
                    if (item.Count > i)
                    {
                        Point point;
                        point = item[i];
                        temp[5 + i] = "CP" + i + "=" + point.ToCEQString();
                    }
                    else
                    {
                        temp[5 + i] = "0";
                    }
                }

                temp[21] = "0"; //SINHエラー
                temp[22] = "0"; //COSHエラー
                temp[23] = "0"; //overFlow Error
                
                Point temp2;
                Point temp3;
                temp2 = item[0];
                temp[24] = temp2.ToCEQString();
                temp3 = item[0];
                temp[25] = temp3.ToCEQString();
                temp[26] = "0";
                temp[27] = "0";
                temp[28] = "0";
                temp[29] = "0";
                temp[30] = "0";
                temp[31] = "0";
                temp[32] = "0";
                temp[33] = "0";
                temp[34] = "0";
                if (fileVersion < 7)
                {
                    temp[35] = "0";
                    temp[36] = "0";
                }
                else
                {
                    temp[35] = "";
                    temp[36] = "";
                }

                result.Add(temp);
            }
            #endregion make OutputData

            #region 開口情報出力
            // Opening rows are added only when at least one face row was produced. Each opening's
            // centre is projected onto the export plane and, with rev, raised by FH along Normal.
            // Circles are divided and converted to local 2D, polygons use their stored 2D points,
            // and the opening normal is passed negated.
            if (result.Count != 0)
            {
                int i;
                for (i = 0; i < this.openingList.Count(); i++)
                {
                    double FH = dimension + maxThickness;
                    Point centerPoint;
                    centerPoint = pln.Project(this.GetOpeningPoints(i).CenterPoint);
                    if (rev)
                    {
                        Point up = this.Normal * FH;
                        centerPoint.op_AdditionAssignment(up);
                    }

                    //開口の法線=床の法線
                    Point dir1;
                    dir1 = this.OpeningVector;

                    Point dir2;
                    Point vec;
                    vec = this.OpeningNormal;
                    // dir2 is the cross product of the opening normal and the opening vector.
                    dir2 = Point.Cross(vec, dir1);

                    Point2DArray openingPoints1;
                    if (this.openingList.IsCircle(i) == true)
                    {
                        Circle circle2;
                        circle2 = this.GetOpeningEditCircle(i);
                        Point tempPoint1;
                        tempPoint1 = this.GetOpeningPoints(i)[0];
                        circle2.Center = tempPoint1;

                        openingPoints1 = this.polyface.CreateOpeningPoints(circle2.Divide());
                    }
                    else
                    {
                        openingPoints1 = this.openingList.GetOpeningPoints2D(i);
                    }

                    Point openingNormal;
                    Point tempPoint;
                    openingNormal = -this.OpeningNormal;
                    tempPoint = this.OpeningVector;
                    result.Add(GetOpeningCEQFormat(fileVersion, openingPoints1, CEQOpeningType.Other, centerPoint, tempPoint, dir2, openingNormal, FH));
                }

                // With this debug switch on, the number of exported openings is reported.
                if (Application.Debug && Application.get_Debug("BE-Bridge入出力の件数を表示"))
                {
                    if (this.openingList.Count() > 0)
                    {
                        string outputName = "□開口(床)\t" + this.openingList.Count() + "点";
                        Application.Message.Debug(outputName);
                    }
                }
            }
            #endregion 開口情報出力

            GC.KeepAlive(this);

            return result;
        }

        #endregion Old Format

		#region Backup

		/// <summary>
		/// Clone relies on Copy for every field, so a field that Copy does not transfer is lost in
		/// clones.
		/// </summary>
		public override DbEntity Clone()
		{
            AFloor entity = new AFloor();
			entity.Copy(this);
			return entity;
		}

		/// <summary>
		/// Base state is copied first; when the source is not an AFloor, only that base part is
		/// taken. The polyface and the opening list are copied into this instance's existing
		/// objects rather than replaced.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
            AFloor src = sourceEntity as AFloor;
			base.Copy(sourceEntity);
			if (src != null)
			{
				this.polyface.Copy(src.polyface);

				this.type = src.type;
				this.baseFloorName = src.baseFloorName;

				this.thicknessOfSlab = src.thicknessOfSlab;
				this.normalOfUpper = src.normalOfUpper;

                this.paint = src.paint;
                this.penColor = src.penColor;
                this.penWidth = src.penWidth;
                this.penPattern = src.penPattern;
                this.hatchStyle = src.hatchStyle;
                this.hatchPitch = src.hatchPitch;
                this.hatchWidth = src.hatchWidth;

                this.cgColor = src.cgColor;

				this.openingList.Clear();

				this.openingList.Copy(src.openingList);

				this.floorMaterialName = src.floorMaterialName;
				this.fireProof = src.fireProof;
			}
		}

		/// <summary>
		/// Keys mirror those in Write. The floor type is stored under "BeamType", and the point,
		/// vector and normal are read straight into the polyface fields.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

            reader.ReadEnum<FloorType>("BeamType", ref this.type);

			reader.ReadPoint("BasePoint", ref this.polyface.Point);
			reader.ReadVector("Vector", ref this.polyface.Vector);
			reader.ReadVector("Normal", ref this.polyface.Normal);

			reader.ReadString("BaseFloorName", ref this.baseFloorName);

			reader.ReadDouble("ThicknessOfSlab", ref this.thicknessOfSlab);
			reader.ReadVector("NormalOfUpper", ref this.normalOfUpper);

            reader.ReadInt16("PenColor", ref this.penColor);
            reader.ReadInt16("PenWidth", ref this.penWidth);
            reader.ReadInt16("PenPattern", ref this.penPattern);
            reader.ReadInt16("HatchStyle", ref this.hatchStyle);
            reader.ReadSingle("HatchPitch", ref this.hatchPitch);
            reader.ReadInt16("HatchWidth", ref this.hatchWidth);
            reader.ReadEnum<PaintFlags>("Paint", ref this.paint);

            // When no CGColor is stored, the 3D colour comes from the pen colour's palette entry
            // if that index is valid, otherwise 0.
            if (!reader.ReadUInt32("CGColor", ref this.cgColor))
            {
                if (Application.Colors.IsEnableIndex((int)this.penColor))
                {
                    this.cgColor = (uint)Application.Colors[this.penColor].Color.ToArgb();
                }
                else
                {
                    this.cgColor = 0;
                }
            }

            #region vertex
            int vertexCount = 0;
            // The current layout is VertexCount followed by X.i/Y.i local pairs, which are
            // appended to the vertex list. Otherwise the older PointCount layout of 3D points is
            // read and converted to local vertices by SetPoints.
            if (reader.ReadInt32("VertexCount", ref vertexCount))
            {
                this.polyface.Vertexs.Capacity = vertexCount;
                int i;
                for (i = 0; i < vertexCount; i++)
                {
                    Point2D temp1 = new Point2D();

                    reader.ReadDouble("X." + i, ref temp1.X);
                    reader.ReadDouble("Y." + i, ref temp1.Y);

                    this.polyface.Vertexs.Add(temp1);
                }
            }
            else
            {
                #region Version2.2までの読み込み
                var pa = new PointArray();
                int pointCount = 0;
                if (reader.ReadInt32("PointCount", ref pointCount))
                {
                    for (int i = 0; i < pointCount; i++)
                    {
                        Point temp1 = new Point();
                        reader.ReadPoint("Point[" + i + "]", ref temp1);
                        pa.Add(temp1);
                    }

                    this.polyface.SetPoints(pa);
                }
                #endregion Version2.2までの読み込み
            }
            #endregion vertex

			#region opening...

            int openingCount = 0;
            if (reader.ReadInt32("OpeningCount", ref openingCount))
			{
				this.openingList.SetCapacity(openingCount);
				for (int i = 0; i < openingCount; i++)
				{
					int count = 0;
					reader.ReadInt32("Opening." + i + ".VertexCount", ref count);
                    // A stored vertex count of 1 marks a circle, read as centre and radius; any
                    // other count is read as that many polygon points.
                    if (count == 1)
                    {
                        var temp = new Point2D();
                        var radius = 0.0;
                        reader.ReadDouble("Opening." + i + ".X.Center", ref temp.X);
                        reader.ReadDouble("Opening." + i + ".Y.Center", ref temp.Y);
                        reader.ReadDouble("Opening." + i + ".Radius", ref radius);
                        this.openingList.Add(temp, radius);
                    }
                    else
                    {
                        Point2DArray opening = new Point2DArray();

                        #region vertex
                        opening.Capacity = count;
                        for (int z = 0; z < count; z++)
                        {
                            var temp = new Point2D();
                            reader.ReadDouble("Opening." + i + ".X." + z, ref temp.X);
                            reader.ReadDouble("Opening." + i + ".Y." + z, ref temp.Y);

                            opening.Add(temp);
                        }
                        #endregion vertex
                        this.openingList.Add(opening);
                    }
				}
			}
			#endregion opening...

			reader.ReadString("FloorMaterialName", ref this.floorMaterialName);
			reader.ReadEnum<FireProofStructure>("FireProof", ref this.fireProof);

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the same keys that Read expects.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

            writer.WriteEnum<FloorType>("BeamType", this.type);
			writer.WritePoint("BasePoint", this.polyface.Point);
			writer.WriteVector("Vector", this.polyface.Vector);
			writer.WriteVector("Normal", this.polyface.Normal);
			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteDouble("ThicknessOfSlab", this.thicknessOfSlab);
			writer.WriteVector("NormalOfUpper", this.normalOfUpper);

            writer.WriteInt16("PenColor", this.penColor);
            writer.WriteInt16("PenWidth", this.penWidth);
            writer.WriteInt16("PenPattern", this.penPattern);
            writer.WriteInt16("HatchStyle", this.hatchStyle);
            writer.WriteSingle("HatchPitch", this.hatchPitch);
            writer.WriteInt16("HatchWidth", this.hatchWidth);
            writer.WriteEnum<PaintFlags>("Paint", this.paint);
            writer.WriteUInt32("CGColor", this.cgColor);

            int count = this.polyface.Vertexs.Count;
            writer.WriteInt32("VertexCount", count);
            for (int i = 0; i < count; i++)
            {
                writer.WriteDouble("X." + i, this.polyface.Vertexs[i].X);
                writer.WriteDouble("Y." + i, this.polyface.Vertexs[i].Y);
            }

            #region Opening
            {
                // Placeholder openings with null points are removed from the live list before
                // counting, so OpeningCount matches the entries written and the entity itself
                // loses those placeholders.
                for (int i = 0; i < this.openingList.Count(); i++)
                {
                    if (this.openingList.GetOpeningPoints2D(i) == null)
                    {
                        this.openingList.RemoveAt(i);
                        i--;
                    }
                }
            }

            int openingCount = this.openingList.Count();
            writer.WriteInt32("OpeningCount", openingCount);
            for (int i = 0; i < openingCount; i++)
            {
                // A circle is written as vertex count 1 with the centre and radius from
                // GetOpeningEditCircle; a polygon writes each local vertex.
                if (this.openingList.IsCircle(i) == true)
                {
                    var circle = this.GetOpeningEditCircle(i);
                    writer.WriteInt32("Opening." + i + ".VertexCount", 1);
                    writer.WriteDouble("Opening." + i + ".X.Center", circle.Center.X);
                    writer.WriteDouble("Opening." + i + ".Y.Center", circle.Center.Y);
                    writer.WriteDouble("Opening." + i + ".Radius", circle.Radius);
                }
                else
                {
                    int tempCount = this.openingList.GetOpeningPoints2D(i).Count;
                    writer.WriteInt32("Opening." + i + ".VertexCount", tempCount);
                    for (int z = 0; z < tempCount; z++)
                    {
                        Point2D v = this.openingList.GetOpeningPoints2D(i)[z];
                        writer.WriteDouble("Opening." + i + ".X." + z, v.X);
                        v = this.openingList.GetOpeningPoints2D(i)[z];
                        writer.WriteDouble("Opening." + i + ".Y." + z, v.Y);
                    }
                }

            }
			#endregion Opening

			writer.WriteString("FloorMaterialName", this.floorMaterialName);
			writer.WriteEnum<FireProofStructure>("FireProof", this.fireProof);

			GC.KeepAlive(this);
		}

		#endregion Backup

		#region Parameters

		/// <summary>
		/// Base parameters take precedence. Other names go through the property setters, so Backup,
		/// rounding and opening upkeep still apply. HeightSize sets Height and TopHeight sets
		/// IntervalFromTop. Unknown names return false.
		/// </summary>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}
			else if (name == "Normal")
			{
                Point p = ValleLia.Math.Point.Parse(value);

                Normal = p;
            }
            else if (name == "Vector")
            {
                Point p = ValleLia.Math.Point.Parse(value);

                Vector = p;
            }
			else if (name == "PenColor")
			{
				this.PenColor = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = ValleLia.Math.StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
                this.Paint = ValleLia.Math.StringConvert.ToEnum<ValleLia.Drawing.PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = ValleLia.Math.StringConvert.ToUInt32(value);
			}
            else if (name == "FloorType")
			{
                this.Type = ValleLia.Math.StringConvert.ToEnum<FloorType>(value);
			}
            else if (name == "HeightSize")
            {
                this.Height = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "Width")
            {
                this.Width = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "ThicknessOfSlab")
            {
                this.ThicknessOfSlab = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "NormalOfUpper")
			{
                Point p = ValleLia.Math.Point.Parse(value);
                this.NormalOfUpper = p;
			}
            else if (name == "TopHeight")
            {
                this.IntervalFromTop = ValleLia.Math.StringConvert.ToDouble(value);
            }
            else if (name == "BaseFloorName")
            {
                this.BaseFloorName = value;
            }
            else if (name == "FloorMaterialName")
            {
                // A non-empty material name is looked up in a FloorMaterialInfos table loaded from
                // settings on each call. FireProof changes only when the table has an entry for
                // the name, and an empty name leaves FireProof alone.
                FloorMaterialName = value;

                if (!string.IsNullOrEmpty(value))
                {
                    FloorMaterialInfos infos;

                    infos = new FloorMaterialInfos();

                    infos.Load(ValleLia.Application.Settings);

                    FireProofStructure fire = new FireProofStructure();

                    if (infos.GetFireProofStructureByFloorMaterialName(value, ref fire))
                    {
                        this.FireProof = fire;
                    }
                }
            }
			else if (name == "FireProofStructure")
			{
                this.FireProof = ValleLia.Math.StringConvert.ToEnum<FireProofStructure>(value);
			}
            else if (name == "BasePoint")
            {
                Point p = ValleLia.Math.Point.Parse(value);

                BasePoint = p;
            }
			else
			{
				GC.KeepAlive(this);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Every check runs even after a failure, so all messages are collected; errs may be null
		/// when only the result is needed. Thickness, width and height must each be at least 1.
		/// </summary>
		public override bool CheckParameters(StringCollection errs)
		{
            bool result = true;
            
            if (ThicknessOfSlab < 1d)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("スラブ厚に1未満の数値は指定できません");
                }
            }

            if (Width < 1d)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("横に1未満の数値は指定できません");
                }
            }

            if (Height < 1d)
            {
                result = false;
                if (errs != null)
                {
                    errs.Add("縦に1未満の数値は指定できません");
                }
            }

			GC.KeepAlive(this);

            return result;
		}

		/// <summary>
		/// Parameter-link names; GetPropertyIDs lists these plus material, fire-proof class and
		/// formatted size.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection result = base.GetParameterNamesOfParameterLink();
            result.Add("Design.PenColor"); 
            result.Add("Design.PenWidth"); 
            result.Add("Design.PenPattern"); 
            result.Add("Design.HatchStyleType"); 
            result.Add("Design.HatchPitch"); 
            result.Add("Design.HatchWidth"); 
            result.Add("Design.Paint"); 
            result.Add("Design.CGColor"); 
			result.Add("Route.FloorType"); 
            result.Add("Route.HeightSize"); 
            result.Add("Route.Width"); 
            result.Add("Route.ThicknessOfSlab"); 
			result.Add("Route.TopHeight"); 
			result.Add("Route.BaseFloorName"); 
			result.Add("Route.Area"); 
			result.Add("Geometry.BasePoint"); 

			GC.KeepAlive(this);

			return result;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection result = base.GetPropertyIDs(arg);
            result.Add("Design.PenColor"); 
            result.Add("Design.PenWidth"); 
            result.Add("Design.PenPattern"); 
            result.Add("Design.HatchStyleType"); 
            result.Add("Design.HatchPitch"); 
            result.Add("Design.HatchWidth"); 
            result.Add("Design.Paint"); 
            result.Add("Design.CGColor"); 
			result.Add("Route.FloorType"); 
            result.Add("Route.HeightSize"); 
            result.Add("Route.Width"); 
            result.Add("Route.ThicknessOfSlab"); 
			result.Add("Route.TopHeight"); 
			result.Add("Route.BaseFloorName"); 
			result.Add("Route.Area"); 
			result.Add("ArchitectureInfo.FloorMaterialName");
			result.Add("ArchitectureInfo.FireProofStructure");
			result.Add("Geometry.BasePoint");
			result.Add("FormatedString.FormatedSize");
    
            GC.KeepAlive(this);

			return result;
		}

		/// <summary>
		/// Only IDs that the base class leaves as None are classified here. Hatch pitch and width
		/// are editable only while the hatch style type is above 0. Area and FormatedSize are
		/// read-only.
		/// </summary>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState result = base.GetPropertyState(propertyID);

			if (result == DbEntity.PropertyState.None)
			{
                if (propertyID == "Design.PenColor")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.PenWidth")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.PenPattern")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchStyleType")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.HatchPitch")
                {
                    result = ((this.HatchStyleType > 0) ? DbEntity.PropertyState.Normal : DbEntity.PropertyState.ReadOnly);
                }
                else if (propertyID == "Design.HatchWidth")
                {
                    result = ((this.HatchStyleType > 0) ? DbEntity.PropertyState.Normal : DbEntity.PropertyState.ReadOnly);
                }
                else if (propertyID == "Design.Paint")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Design.CGColor")
                {
                    result = DbEntity.PropertyState.Normal;
                }
				else if (propertyID == "Route.FloorType")
				{
					result = DbEntity.PropertyState.Normal;
				}
                else if (propertyID == "Route.HeightSize")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.Width")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.ThicknessOfSlab")
				{
					result = DbEntity.PropertyState.Normal;
				}
                else if (propertyID == "Route.TopHeight")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "Route.BaseFloorName")
                {
                    result = DbEntity.PropertyState.Normal;
                }
				else if (propertyID == "Route.Area")
				{
					result = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					result = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == "FormatedString.FormatedSize")
				{
					result = DbEntity.PropertyState.ReadOnly;
                }
                else if (propertyID == "ArchitectureInfo.FloorMaterialName")
                {
                    result = DbEntity.PropertyState.Normal;
                }
                else if (propertyID == "ArchitectureInfo.FireProofStructure")
                {
                    result = DbEntity.PropertyState.Normal;
                }
			}

			GC.KeepAlive(this);

			return result;
		}

		#endregion Parameters

		#region Measure

		/// <summary>
		/// Adds one measure ID per lower-face point and one per upper-face point, each naming the
		/// outline edge with that index. Both point sets come from the solid's lower and upper
		/// planes.
		/// </summary>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			StringCollection result = new StringCollection();

			//polyfaceを持ってるのなら、こういう風にgetpolyfacesolidsをつかって、ポイントなどを取得して、
			//measure用の文字列を作ればENV上の計測にも使用できます。

            var primitive = this.GetPolyfaceSolid();

            PointArray pn;
        
            pn = this.polyface.GetPoints(primitive.PlaneOfLower);

			for (int i = 0; i < pn.Count; i++)
			{
                result.Add("Line." + PrmName.get_OnLinesOfLower(i));
			}

            PointArray pn2;
            
            pn2 = polyface.GetPoints(primitive.PlaneOfUpper);

			for (int i2 = 0; i2 < pn2.Count; i2++)
			{
                result.Add("Line." + PrmName.get_OnLinesOfUpper(i2));
			}

			GC.KeepAlive(this);

            return result;
		}

		#endregion Measure

		#region Create DrawEntity

		/// <summary>
		/// Builds the entity in stages: the basic entity first, then the envelope unless hidden
		/// lines are already finished, then the primitives with clip checking unless drawing in a
		/// temporary colour. Opening lines from that call are moved into drawing coordinates with
		/// the surface matrix and scale and added to the envelope. If clipping happened and the
		/// surface shows clipped parts, the unclipped geometry is added first in pen colour 1000
		/// with hidden-line handling off, and the normal primitives are added after it.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity result = this.CreateBasicDrawEntity(drawingSurface);
			if (result == null)
			{
				return null;
			}

			EnvelopeData envelopeData = null;
			if (!result.FinishedHiddenLine)
			{
				envelopeData = this.GetEnvelopeData(drawingSurface, !result.TemporaryColor);
				if (envelopeData != null)
				{
					envelopeData.Transform(drawingSurface, false);
				}
			}
			System.Drawing.Color checkColor = new System.Drawing.Color();
			if (this.CheckMode)
			{
				checkColor = this.GetDisplayCheckColor();
			}

            List<Line> openingLines = new List<Line>();
            bool clipped = false;
            PrimitiveList primitives = this.GetPrimitives(drawingSurface, !result.TemporaryColor, ref clipped, openingLines);

			// add the opening lines to the envelope
			if (!result.FinishedHiddenLine && openingLines.Count != 0)
			{
				if (envelopeData == null)
				{
					envelopeData = new EnvelopeData();
				}

				foreach (Line openingLine in openingLines)
				{
					Line line = openingLine;
					Matrix m;
					m = drawingSurface.TransformMatrix;
					line.op_MultiplicationAssignment(m);
					line.op_MultiplicationAssignment(drawingSurface.TransformScale);
					envelopeData.AddLine(line.S, line.E);
				}
			}

			if (clipped && IsShowClipped(drawingSurface))
			{
				EnvelopeData clipEnvelopeData = this.GetEnvelopeData(drawingSurface, false);
				if (clipEnvelopeData != null)
				{
					clipEnvelopeData.Transform(drawingSurface, false);
				}

				List<Line> clippedEnvelopeLines = new List<Line>();
                bool clipped2 = false;
                PrimitiveList clippedPrimitives = this.GetPrimitives(drawingSurface, false, ref clipped2, clippedEnvelopeLines);

				if (clippedEnvelopeLines.Count > 0)
				{
					if (clipEnvelopeData == null)
					{
						clipEnvelopeData = new EnvelopeData();
					}

					foreach (Line clippedLine in clippedEnvelopeLines)
					{
						Line line = clippedLine;
						Matrix tmat;
						tmat = drawingSurface.TransformMatrix;
						line.op_MultiplicationAssignment(tmat);
						line.op_MultiplicationAssignment(drawingSurface.TransformScale);
						clipEnvelopeData.AddLine(line.S, line.E);
					}
				}

				foreach (Primitive primitive in clippedPrimitives)
				{
					Primitive clippedPrimitive = primitive.Clone();
					clippedPrimitive.HL_NoneHiddenLine = true;
					clippedPrimitive.SetPenColor((short)1000);
					clippedPrimitive.AddDrawItemsToDrawEntity(result, drawingSurface, clipEnvelopeData);
				}
			}

			foreach (Primitive primitive in primitives)
			{
                // In drawings comparison, Normal paint becomes Erase; in check mode every
                // primitive takes the check colour as its pen colour.
                if (this.DrawingsComparison)
                {
                    if (primitive.Paint == PaintFlags.Normal)
                    {
                        primitive.Paint = PaintFlags.Erase;
                    }
                }

				if (this.CheckMode)
				{
                    primitive.SetPenColor(checkColor);
				}

				primitive.AddDrawItemsToDrawEntity(result, drawingSurface, envelopeData);
			}

			GC.KeepAlive(this);

			return result;
		}

        /// <summary>
        /// Registers snap targets: each lower and upper vertex, each outline edge (closing back to
        /// point 0), each vertical edge from lower point i to upper point i, each opening's points
        /// and edges on both faces, and the base point. Names come from PrmName with the same
        /// indices that the linkage renumbering adjusts.
        /// </summary>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            SearchPoints result;
            result = new SearchPoints();
            
            PolyfaceSolid solid;
            solid = this.GetPolyfaceSolid();

            #region PointsOfLower,PointsOfUpper,OpeningPoints of lower,OpeningPoints of upper

            Point bottomPoint;

            int i;

			PointArray points;
            points = this.polyface.GetPoints(solid.PlaneOfLower);
            for (i = 0; i < points.Count; i ++)
			{
				bottomPoint = points[i];
				result.AddPoint(PrmName.get_PassPointsOfLower(i), bottomPoint, drawingSurface);

                // The last point pairs with point 0, so the outline closes. Example with four
                // points: edges 0-1, 1-2, 2-3 and 3-0.
                if (i == points.Count - 1)
				{
					bottomPoint = points[0];
				}
				else
				{
                    bottomPoint = points[i + 1];
				}

                Line line = new Line(points[i], bottomPoint);
                result.AddOnLine(PrmName.get_OnLinesOfLower(i), line, drawingSurface);
			}


			PointArray topPoints;
            topPoints = this.polyface.GetPoints(solid.PlaneOfUpper);
			for (i = 0; i < topPoints.Count; i++)
			{
				bottomPoint = topPoints[i];
				result.AddPoint(PrmName.get_PassPointsOfUpper(i), bottomPoint, drawingSurface);

				if (i == topPoints.Count - 1)
				{
					bottomPoint = topPoints[0];
				}
				else
				{
					bottomPoint = topPoints[i + 1];
				}

                Line line1 = new Line(topPoints[i], bottomPoint);
                result.AddOnLine(PrmName.get_OnLinesOfUpper(i), line1, drawingSurface);

                // Vertical edges use the same i in both arrays, pairing the lower and upper points
                // of one vertex.
                Line line2 = new Line(points[i], topPoints[i]);
                result.AddOnLine(PrmName.get_OnLines(i), line2, drawingSurface);
			}

			// Lower opening points are kept in an array because the upper loop needs them to build
			// the vertical opening edges.
			PointArray[] openingPoint2 = new PointArray[this.GetOpeningCount()];

			for (i = 0; i < this.GetOpeningCount(); i++)
			{
                openingPoint2[i] = this.GetOpeningPoints(i, solid.PlaneOfLower);
                // A circle registers the circle itself as an edge, the four points from its Edges,
                // and its centre, instead of per-vertex points.
                if (this.openingList.IsCircle(i) == true)
                {
                    var circle = this.GetOpeningEditCircle(i);
                    Point tempPoint;
                    tempPoint = openingPoint2[i][0];
                    circle.Center = tempPoint;
                    result.AddOnLine(PrmName.get_OnLinesOpeningOfLower(i, 0), circle, drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfLower(i, 0), circle.Edges[0], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfLower(i, 1), circle.Edges[1], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfLower(i, 2), circle.Edges[2], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfLower(i, 3), circle.Edges[3], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCentersOfLower(i), circle.Center, drawingSurface);

                }
                else
                {
                    for (int z = 0; z < openingPoint2[i].Count; z++)
                    {
                        bottomPoint = openingPoint2[i][z];
                        result.AddPoint(PrmName.get_OpeningPassPointsOfLower(i, z), bottomPoint, drawingSurface);

                        if (z == openingPoint2[i].Count - 1)
                        {
                            bottomPoint = openingPoint2[i][0];
                        }
                        else
                        {
                            bottomPoint = openingPoint2[i][z + 1];
                        }

                        Line line1 = new Line(openingPoint2[i][z], bottomPoint);
                        result.AddOnLine(PrmName.get_OnLinesOpeningOfLower(i, z), line1, drawingSurface);
                    }
                }
			}

			PointArray[] openingPoint = new PointArray[this.GetOpeningCount()];

			for (i = 0; i < this.GetOpeningCount(); i++)
			{
				openingPoint[i] = this.GetOpeningPoints(i, solid.PlaneOfUpper);
                if (this.openingList.IsCircle(i) == true)
                {
                    var circle = this.GetOpeningEditCircle(i);
                    Point tempPoint;
                    tempPoint = openingPoint[i][0];
                    circle.Center = tempPoint;
                    result.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(i, 0), circle, drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(i, 0), circle.Edges[0], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(i, 1), circle.Edges[1], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(i, 2), circle.Edges[2], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCenterPointsOfUpper(i, 3), circle.Edges[3], drawingSurface);
                    result.AddPoint(PrmName.get_OpeningCentersOfUpper(i), circle.Center, drawingSurface);
                }
                else
                {
                    for (int z = 0; z < openingPoint[i].Count; z++)
                    {
                        bottomPoint = openingPoint[i][z];
                        result.AddPoint(PrmName.get_OpeningPassPointsOfUpper(i, z), bottomPoint, drawingSurface);

                        if (z == openingPoint[i].Count - 1)
                        {
                            bottomPoint = openingPoint[i][0];
                        }
                        else
                        {
                            bottomPoint = openingPoint[i][z + 1];
                        }

                        Line line1 = new Line(openingPoint[i][z], bottomPoint);
                        result.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(i, z), line1, drawingSurface);

                        Line line2 = new Line(openingPoint2[i][z], openingPoint[i][z]);
                        result.AddOnLine(PrmName.get_OnLinesOpening(i, z), line2, drawingSurface);

                    }
                }
			}
			#endregion PointsOfLower,PointsOfUpper,OpeningPoints of lower,OpeningPoints of upper

			bottomPoint = BasePoint;

			result.AddPoint("BasePoint", bottomPoint, drawingSurface);

			GC.KeepAlive(this);

			return result;
		}

		#endregion Create DrawEntity

		#region Trackers

        /// <summary>
        /// Reads the Right, Top, Left, Bottom and Center points of both faces as parameter strings,
        /// then builds trackers under those names, which are the names ModifyOnAxis and ModifyTilt
        /// handle. Lower edge trackers drag along plus or minus YVector and Vector in Contact mode,
        /// and the two centres drag along -Normal and Normal. The four upper points are tilt
        /// trackers in Free mode, and the move and rotate trackers sit at the base point.
        /// </summary>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            Trackers result;

			string getPropertyMessage = null;

            result = new Trackers();

			getPropertyMessage = null;
            GetParameter("RightPointOfLower", ref getPropertyMessage); //表示座標系
			Point rightPointOfLower = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("TopPointOfLower", ref getPropertyMessage);
			Point topPointOfLower = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("LeftPointOfLower", ref getPropertyMessage);
			Point leftPointOfLower = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("BottomPointOfLower", ref getPropertyMessage);
			Point bottomPointOfLower = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("CenterPointOfLower", ref getPropertyMessage);
			Point centerPointOfLower = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("RightPointOfUpper", ref getPropertyMessage);
			Point rightPointOfUpper = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("TopPointOfUpper", ref getPropertyMessage);
			Point topPointOfUpper = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("LeftPointOfUpper", ref getPropertyMessage);
			Point leftPointOfUpper = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("BottomPointOfUpper", ref getPropertyMessage);
			Point bottomPointOfUpper = Point.Parse(getPropertyMessage);

			getPropertyMessage = null;
            GetParameter("CenterPointOfUpper", ref getPropertyMessage);
			Point centerPointOfUpper = Point.Parse(getPropertyMessage);

            Point yax;
            yax = this.YVector;

            Tracker topLowerTracker = this.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower",
                topPointOfLower, topPointOfLower, yax);
            if (topLowerTracker != null)
            {
                topLowerTracker.Mode = TrackerMode.Contact;

                result.Add(topLowerTracker);
            }

            Point yax1;
            yax1 = -this.YVector;

            Tracker bottomLowerTracker = this.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower",
                bottomPointOfLower, bottomPointOfLower, yax1);
            if (bottomLowerTracker != null)
            {
                bottomLowerTracker.Mode = TrackerMode.Contact;

                result.Add(bottomLowerTracker);
            }

            Point xax;
            xax = -this.Vector;

            Tracker leftLowerTracker = this.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower",
                leftPointOfLower, leftPointOfLower, xax);
            if (leftLowerTracker != null)
            {
                leftLowerTracker.Mode = TrackerMode.Contact;

                result.Add(leftLowerTracker);
            }

            Point xax1;
            xax1 = this.Vector;

            Tracker rightLowerTracker = this.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower",
                rightPointOfLower, rightPointOfLower, xax1);
            if (rightLowerTracker != null)
            {
                rightLowerTracker.Mode = TrackerMode.Contact;

                result.Add(rightLowerTracker);
            }

            Point zax2;
            zax2 = -this.Normal;

            Tracker centerLowerTracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower",
                        centerPointOfLower, centerPointOfLower, zax2);
            if (centerLowerTracker != null)
            {
                result.Add(centerLowerTracker);
            }

            Point zax;
            zax = this.Normal;

            Tracker centerUpperTracker = this.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper",
                centerPointOfUpper, centerPointOfUpper, zax);
            if (centerUpperTracker != null)
            {
                result.Add(centerUpperTracker);
            }

            Point normal;
            normal = this.Normal;

            Tracker modifyTiltTracker1 = this.CreateModifyTiltTracker(drawingSurface, "TopPointOfUpper", topPointOfUpper, topPointOfUpper,
				normal);
			if (modifyTiltTracker1 != null)
			{
				modifyTiltTracker1.Mode = TrackerMode.Free;
				result.Add(modifyTiltTracker1);
			}

            Point normal2;
            normal2 = this.Normal;

            Tracker modifyTiltTracker2 = this.CreateModifyTiltTracker(drawingSurface, "BottomPointOfUpper", bottomPointOfUpper,
                bottomPointOfUpper, normal2);
			if (modifyTiltTracker2 != null)
			{
				modifyTiltTracker2.Mode = TrackerMode.Free;
				result.Add(modifyTiltTracker2);
			}

            Point normal3;
            normal3 = this.Normal;

            Tracker modifyTiltTracker3 = this.CreateModifyTiltTracker(drawingSurface, "LeftPointOfUpper", leftPointOfUpper,
                leftPointOfUpper, normal3);
			if (modifyTiltTracker3 != null)
			{
				modifyTiltTracker3.Mode = TrackerMode.Free;
				result.Add(modifyTiltTracker3);
			}

            Point normal4;
            normal4 = this.Normal;

            Tracker modifyTiltTracker4 = this.CreateModifyTiltTracker(drawingSurface, "RightPointOfUpper", rightPointOfUpper,
                rightPointOfUpper, normal4);
			if (modifyTiltTracker4 != null)
			{
				modifyTiltTracker4.Mode = TrackerMode.Free;
				result.Add(modifyTiltTracker4);
			}

            Point bp;
            bp = this.BasePoint;
            Tracker moveTracker = this.CreateMoveTracker(drawingSurface, bp);
			if (moveTracker != null)
			{
				moveTracker.Mode = TrackerMode.Contact;
				result.Add(moveTracker);
			}

            Point v;
            v = this.Vector;
            Point normal5;
            normal5 = this.Normal;
            Point bp2;
            bp2 = this.BasePoint;
            // The rotate tracker's angle is derived from Normal and Vector.
            Tracker rotateTracker = this.CreateRotateTracker(drawingSurface, bp2, GetRotateTrackerAngle(normal5, v, null));
			if (rotateTracker != null)
			{
				rotateTracker.Mode = TrackerMode.Contact;
				result.Add(rotateTracker);
			}

			GC.KeepAlive(this);

			return result;
		}

		#endregion Trackers

		#region Create HiddenObject
        
        /// <summary>
        /// Same envelope handling as CreateDrawEntity, except that clip checking is always on and
        /// there is no second pass for clipped parts.
        /// </summary>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            HiddenEntity result = this.CreateBasicHiddenEntity(drawingSurface, gap);
            if (result == null)
            {
                return null;
            }

            EnvelopeData envelopeData;
            envelopeData = this.GetEnvelopeData(drawingSurface);
            if(envelopeData != null)
            {
                envelopeData.Transform(drawingSurface, false);
            }

            List<Line> openingLines;
            openingLines = new List<Line>();

            #region Primitive get,openings

            PrimitiveList primitives = this.GetPrimitives(drawingSurface, true, openingLines);

            // add the opening lines to the envelope
            if (openingLines.Count != 0)
            {
                if (envelopeData == null)
                {
                    envelopeData = new EnvelopeData();
                }

                foreach (Line openingLine in openingLines)
                {
                    Line line = openingLine;
                    Matrix m;
                    m = drawingSurface.TransformMatrix;
                    line.op_MultiplicationAssignment(m);
                    line.op_MultiplicationAssignment(drawingSurface.TransformScale);
                    envelopeData.AddLine(line.S, line.E);
                }
            }

            #endregion Primitive get,openings

            foreach (Primitive primitive in primitives)
            {
                primitive.AddHiddenItemsToHiddenEntity(result, drawingSurface, envelopeData);
            }

            GC.KeepAlive(this);

            return result;
        }

		#endregion Create HiddenObject

		#region Create ShadingEntity

		/// <summary>
		/// Shading uses primitives built without a surface. In check mode the CG colour is
		/// overridden, and drill sleeves are added only when the settings ask for perforated
		/// sleeves.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity result = this.CreateBasicShadingEntity(shadingDocument);
			if (result == null)
			{
				return null;
			}

			System.Drawing.Color checkColor = new System.Drawing.Color();
			if (this.CheckMode)
			{
				checkColor = this.GetDisplayCheckColor();
			}

			foreach (Primitive primitive in this.GetPrimitives(null))
			{
				if (this.CheckMode)
				{
					primitive.SetCGColor(checkColor);
				}

				primitive.AddShadingItemsToShadingEntity(result, (ShadingCreateSettings)shadingDocument.Settings);
			}

			ShadingSettings settings = shadingDocument.Settings;
			if (((ShadingCreateSettings)settings).CreatePerforateSleeve)
			{
				this.AddDrillToShadingEntity(result, (ShadingCreateSettings)settings);
			}

			return result;
		}
		#endregion Create ShadingEntity

		#region GetBoundingBox

        /// <summary>
        /// This overload sets only the box centre, at the base point; the parameterless overload
        /// returns the solid's own bounding box.
        /// </summary>
        public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
        {
            Box result;
            result = new Box();
            result.Center = BasePoint;
            return result;
        }

		public override Box GetBoundingBox()
		{
			Box result = this.GetPolyfaceSolid().GetBoundingBox();

			GC.KeepAlive(this);

			return result;
		}
		#endregion GetBoundingBox

		#region Viewport

		/// <summary>
		/// The footprint is the outline projected onto the mid-thickness plane. With no clip box
		/// the result is true. Otherwise a range test can reject the slab before the exact polyface
		/// clip, which rejects it when no piece remains.
		/// </summary>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
            Polyface projPolyface = GetProjectPolyfaceByMiddlePlane();
            Rectangle range = projPolyface.GetRange();
				
            if (viewport.ClipBox != null && !viewport.ClipBox.Intersects(range, true))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (viewport.ClipBox != null && viewport.ClipBox.ClipPolyface(projPolyface).Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

			return true;
		}
		#endregion Viewport

		#region　続きを読み込みで実装

		public override bool IsExpSelItem()
		{
			return false;
		}

		public override bool IsExpSelArchitectureInfo()
		{
			return true;
		}

		public override string GetExpSelFloor()
		{
			return BaseFloorName;
		}

		/// <summary>
		/// Example group path: Architecture.AFloor.AFloor\StrangeThickness. GetExpSelItem appends
		/// the thickness as one more segment, such as \150.
		/// </summary>
		public override string GetExpSelGroup()
		{
			string result = this.EntityType + "\\" + ((FloorType)this.Type).ToString();

			GC.KeepAlive(this);

			return result;
		}

		public override string GetExpSelItem()
		{
			string result = this.EntityType + "\\" + ((FloorType)this.Type).ToString() + "\\" + this.ThicknessOfSlab;

			GC.KeepAlive(this);

			return result;
		}

		public override string GetExpSelArchitectureInfoMaterialName()
		{
			return this.FloorMaterialName;
		}

		#endregion　続きを読み込みで実装

		#region Envelope

		/// <summary>
		/// A transformed clone serves only for checking: each primitive runs CheckEnvelopeData on
		/// it between StartCheck and EndCheck. The resulting flags then remove lines from an
		/// untransformed clone, so the result stays in the input's coordinates. Null or empty input
		/// gives null.
		/// </summary>
		public override EnvelopeData GetNormalizedEnvelopeData(IDrawingSurface drawingSurface, EnvelopeData envelopeData)
		{
			if (envelopeData != null && !envelopeData.IsEmpty)
			{
				EnvelopeData resultEnvelopeData = envelopeData.Clone();
				resultEnvelopeData.Transform(drawingSurface, false);
				resultEnvelopeData.StartCheck();

				PrimitiveList primitives = this.GetPrimitives(drawingSurface);
				if (primitives != null && primitives.Count > 0)
				{
					foreach (Primitive primitive in primitives)
					{
						primitive.CheckEnvelopeData(drawingSurface, resultEnvelopeData);
					}
				}

				bool[] removeIndexes = resultEnvelopeData.EndCheck();

				EnvelopeData result = envelopeData.Clone();
				result.RemoveLines(removeIndexes);

				GC.KeepAlive(this);

				return result;
			}

			GC.KeepAlive(this);

			return null;
		}

		#region AutoEnvelope

		/// <summary>
		/// AutoEnvelope1.2のための改修<br></br>
		/// 必ず、Min、Maxで格納すること!!<br></br>
		/// Auto対象箇所を全て囲む必要あり<br></br>
		/// 囲む際、Min,Maxを反転させない。立上り部分に差分が発生
		/// </summary>
		public override AutoEnvelopeRangeInfo CreateAutoEnvelopeRangeInfo()
		{
			// Z range: with Normal.Z below 0 the slab lies above the base point, otherwise below
			// it, and both ends are pulled inward by epsilonEnvAuto. Example: base Z 3000,
			// thickness 200 and Normal up give 2800 + epsilonEnvAuto to 3000 - epsilonEnvAuto.
			AutoEnvelopeRangeInfo autoEnvelopeRangeInfo = new AutoEnvelopeRangeInfo();
			autoEnvelopeRangeInfo.Entity = this;

			// 多角形の頂点群がPlineとして取得できないので苦肉の策・・・
			// 通常の床についてはこの方法で問題ないが、Polyface対応を行う場合は以下の処理は考慮が必要となる
			{
				if (Normal.Z < 0)
				{// 床下
					autoEnvelopeRangeInfo.Minimum.Z = this.BasePoint.Z + epsilonEnvAuto;
					autoEnvelopeRangeInfo.Maximum.Z = this.ThicknessOfSlab + this.BasePoint.Z - epsilonEnvAuto;
				}
				else
				{// 天井裏
					autoEnvelopeRangeInfo.Minimum.Z = this.BasePoint.Z - this.ThicknessOfSlab + epsilonEnvAuto;
					autoEnvelopeRangeInfo.Maximum.Z = this.BasePoint.Z - epsilonEnvAuto;
				}
			}

			Point center = new Point();
			double halfX;
			double halfY;

			// When Vector equals the X or Y axis exactly, Width and Height are used directly
			// around a centre point. Any other direction falls back to the XY bounding box of the
			// outline's world points. Example: Vector along Y with width 4000 and height 2000
			// gives halfX 1000 and halfY 2000.
			bool isXVector = (Vector == Point.XVector);
			bool isYVector = (Vector == Point.YVector);

			if (!isXVector && !isYVector)
			{
                PointArray points = polyface.GetPoints();
				double maxX = points[0].X;
				double minX = points[0].X;
				double maxY = points[0].Y;
				double minY = points[0].Y;
				for (int i = 1; i < points.Count; i++)
				{
					double x = points[i].X;
					double y = points[i].Y;
					if (x > maxX)
					{
						maxX = x;
					}
					else if (x < minX)
					{
						minX = x;
					}
					if (y > maxY)
					{
						maxY = y;
					}
					else if (y < minY)
					{
						minY = y;
					}
				}
				center.X = (minX + maxX) * 0.5;
				center.Y = (minY + maxY) * 0.5;
				halfX = (maxX - minX) * 0.5;
				halfY = (maxY - minY) * 0.5;
			}
			else
			{
				// The centre is the base point pushed through the thickness against Normal.
				center = this.BasePoint - (this.Normal * this.ThicknessOfSlab);

				if (isYVector)
				{
                    halfX = this.Height * 0.5;
                    halfY = this.Width * 0.5;
                }
                else
                {
                    halfX = this.Width * 0.5;
                    halfY = this.Height * 0.5;
                }
            }

            // XY limits are widened outward by epsilonEnvAuto, unlike the Z limits, which are
            // pulled inward.
            double baseCenterX = center.X;
            autoEnvelopeRangeInfo.Minimum.X = (baseCenterX - halfX) - epsilonEnvAuto;

            double baseCenterY = center.Y;
            autoEnvelopeRangeInfo.Minimum.Y = (baseCenterY - halfY) - epsilonEnvAuto;

            autoEnvelopeRangeInfo.Maximum.X = (baseCenterX + halfX) + epsilonEnvAuto;
            autoEnvelopeRangeInfo.Maximum.Y = (baseCenterY + halfY) + epsilonEnvAuto;

            GC.KeepAlive(this);

			return autoEnvelopeRangeInfo;
		}

		#endregion AutoEnvelope

		public override EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface)
		{
            // Opening lines are added here without the surface transform that CreateDrawEntity
            // applies to its own opening lines.
            EnvelopeData result = base.GetEnvelopeData(drawingSurface);

			// add opening lines to envelope
			int openingCount = this.GetOpeningCount();
			if (openingCount > 10) // add opening outlines if more than 10 openings
			{
                List<Line> openingLines = new List<Line>();
                PrimitiveList primitives = this.GetPrimitives(drawingSurface, true, openingLines);

				if (openingLines.Count != 0)
				{
					if (result == null)
					{
						result = new EnvelopeData();
					}

					foreach (Line line in openingLines)
					{
						result.AddLine(line.S, line.E);
					}
				}
			}

			GC.KeepAlive(this);

			return result;
		}
		#endregion Envelope

		/// <summary>
		/// The floor hides itself only while the opening-edit modify command runs.
		/// </summary>
		public override bool IsHideEntityInCommand(ValleLia.Drawing.DrawingResource.HideEntityInCommandFlags flags)
		{
			return flags == ValleLia.Drawing.DrawingResource.HideEntityInCommandFlags.ModifyOpeningEdit;
		}

		#region StaticFigureInterference

		public override Point GetInterferenceNormal()
		{
			return this.Normal;
		}

		public override Point GetInterferenceVector()
		{
			return this.Vector;
		}
		#endregion StaticFigureInterference

		/// <summary>
		/// Re-binds a measure link by searching for a parameter whose point lies within 0.0001 of
		/// the link's stored point. For edge links, the stored position t is tried on every edge,
		/// then 1 - t on every edge. For pass points, every vertex is tried. Example: t 0.3 tries
		/// each "...[0.3]" name first, then each "...[0.7]". No match gives null.
		/// </summary>
		public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
		{
			int index;

			string g;
            string parameterName = null;
			string parameterName2 = null;

            g = StringConvert.GetParameterName(item.Parameter1);

            if (g.StartsWith("OnLine"))
			{
                double t;
                t = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);

				for (int i = 0; i < 2; i++)
				{
					if (i != 0)
					{
						t = 1.0 - t;
					}

					for (index = 0; index < this.polyface.Vertexs.Count; index++)
					{
                        if (g == "OnLineOfLower")
						{
							parameterName = PrmName.get_OnLinesOfLower(index) + "[" + t + "]";
						}
                        else if (g == "OnLineOfUpper")
						{
							parameterName = PrmName.get_OnLinesOfUpper(index) + "[" + t + "]";
						}
                        else
						{
							// OnLine names other than the lower and upper variants map to the
							// vertical OnLines edges.
							parameterName = PrmName.get_OnLines(index) + "[" + t + "]";
						}

						parameterName2 = null;
						if (this.GetParameter(parameterName, ref parameterName2))
						{
                            Point t2 = Point.Parse(parameterName2);
                            // Within this tolerance, the rebuilt parameter is taken to point at
                            // the linked location.
                            if (item.Point.IsNear(t2, 0.0001))
							{
								GC.KeepAlive(this);

								return parameterName;
							}
						}
					}
				}

				return null;
			}
            else if (g.StartsWith("PassPoint"))
			{
				for (index = 0; index < this.polyface.Vertexs.Count; index++)
				{
					parameterName = null;
                    if (g == "PassPointOfLower")
					{
						parameterName = PrmName.get_PassPointsOfLower(index);
					}
                    else if (g == "PassPointOfUpper")
					{
						parameterName = PrmName.get_PassPointsOfUpper(index);
					}

					parameterName2 = null;
					if (this.GetParameter(parameterName, ref parameterName2))
					{
                        Point t2 = Point.Parse(parameterName2);
                        if (item.Point.IsNear(t2, 0.0001))
						{
							GC.KeepAlive(this);

							return parameterName;
						}
					}
				}
			}

			return null;
		}

		#endregion Override Functions

		#region Move

		/// <summary>
		/// Only the base point moves; vertices and openings are placed relative to it, so they
		/// follow.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			Backup();

            this.polyface.Point.op_AdditionAssignment(arg.MoveVector);

            MoveManualEnvelopeData(arg);
		}
		#endregion Move

		#region Rotate

		/// <summary>
		/// The base point is rotated about arg.BasePoint by shifting to it, applying the matrix and
		/// shifting back. Normal, Vector and NormalOfUpper only receive the matrix. Local vertices
		/// need no change.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			Backup();

            this.polyface.Point.op_SubtractionAssignment(arg.BasePoint);

            this.polyface.Point.op_MultiplicationAssignment(arg.RotateMatrix);
            this.polyface.Normal.op_MultiplicationAssignment(arg.RotateMatrix);
            this.polyface.Vector.op_MultiplicationAssignment(arg.RotateMatrix);
            this.normalOfUpper.op_MultiplicationAssignment(arg.RotateMatrix);

            this.polyface.Point.op_AdditionAssignment(arg.BasePoint);

			RotateManualEnvelopeData(arg);
		}
		#endregion Rotate

		#region Scale

		/// <summary>
		/// polyface.Scale runs while the base point is relative to arg.BasePoint, and thickness and
		/// openings are scaled by the same factor. Example: factor 2 turns a 150 thick slab into
		/// 300.
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();

            this.polyface.Point.op_SubtractionAssignment(arg.BasePoint);

            this.polyface.Scale(arg.Scale);
            this.thicknessOfSlab = arg.Scale * this.thicknessOfSlab;

            this.polyface.Point.op_AdditionAssignment(arg.BasePoint);

            openingList.Scale(arg.Scale);

            ScaleManualEnvelopeData(arg);
		}
		#endregion Scale

		#region Reverse

		/// <summary>
		/// Opening world points are read and mirrored before the polyface is mirrored, because
		/// GetOpeningPoints reads the current frame. After mirroring they are written back, circles
		/// by centre with their old radius. All of this happens while the base point is relative to
		/// arg.BasePoint.
		/// </summary>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();

            this.polyface.Point.op_SubtractionAssignment(arg.BasePoint);
            
            int i;
            int j;
            List<PointArray> openingArray;
            openingArray = new List<PointArray>();
            for (i = 0; i < this.GetOpeningCount(); i++)
            {
                PointArray tPoints;
                tPoints = this.GetOpeningPoints(i);
                for (j = 0; j < tPoints.Count; j++)
                {
                    Point dp = tPoints[j];
                    dp.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
                    tPoints[j] = dp;
                }

                openingArray.Add(tPoints);
            }

            this.polyface.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            this.normalOfUpper.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);

            for (i = 0; i < openingArray.Count; i++)
            {
                if (this.openingList.IsCircle(i) == true)
                {
                    Circle circle = this.GetOpeningEditCircle(i);
                    Point cent;
                    cent = openingArray[i][0];
                    this.SetOpeningEditCircle(null, i, cent, circle.Radius);
                }
                else
                {
                    this.SetOpeningPoints(i, openingArray[i]);
                }
            }

            this.polyface.Point.op_AdditionAssignment(arg.BasePoint);

            ReverseManualEnvelopeData(arg);
		}
		#endregion Reverse

		#region ICreatePrimitiveList メンバ

		public virtual PrimitiveList CreatePrimitiveList()
		{
			return this.GetPrimitives(null);
		}

		#endregion

		#region IMeasure メンバ

        /// <summary>
        /// Measure moves are not handled: Backup runs and false is returned.
        /// </summary>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            Backup();
            return false;
        }

		#endregion IMeasure メンバ

		#region IModifyOnAxis メンバ

        /// <summary>
        /// Handles the tracker names from CreateTrackers; all sizes are held at 1 or more. In
        /// centre mode the value is doubled to give the new size. Otherwise the base point moves by
        /// half the size change along the drag axis, openings are shifted the opposite way in local
        /// coordinates to keep their place, and then the size setter scales the vertices.
        /// </summary>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();

			if (arg.Name == "TopPointOfLower" || arg.Name == "BottomPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					double height = arg.Value * 2.0;
					this.Height = Calc.GetAboveMinimumValue(false, this.Height, height);
					if (this.Height < 1.0)
					{
						this.Height = 1.0;
					}
				}
				else
				{
					double oHeight = arg.Value;
					double nHeight = Calc.GetAboveMinimumValue(false, this.Height, oHeight);
					if (nHeight < 1.0)
					{
						nHeight = 1.0;
					}
					Point vectorV;
					// For Normal floors the drag direction follows the tilted top: the unit cross
					// product of NormalOfUpper and Vector, divided by the cosine of the angle
					// between Normal and NormalOfUpper. Other types use YVector.
					if (this.Type == FloorType.Normal)
					{
                        Point vvv = this.Vector;
                        Point crs = Point.Cross(this.NormalOfUpper, vvv);
                        vectorV = crs.UnitVector();

                        Point nou = this.NormalOfUpper;
                        Point normal = this.Normal;
                        vectorV = vectorV / System.Math.Cos(ValleLia.Math.Angle.ToRadian(normal.Angle(nou)));
					}
					else
					{
						vectorV = this.YVector;
					}
					// Example: shrinking height 4000 to 3000 from the top edge moves the base
					// point by -500 along vectorV, shifts each opening by +500 in local Y, and
					// then scales vertex Y by 0.75.
					if (arg.Name == "TopPointOfLower")
					{
						Point basePoint;
						basePoint = this.BasePoint - (vectorV * ((this.Height - nHeight) * 0.5));
						this.BasePoint = basePoint;

						for (int i = 0; i < this.openingList.Count(); i++)
						{
							this.openingList.ModifyOpeningPoints(i, 0.0, (this.Height - nHeight) * 0.5);
						}
					}
					else
					{
                        Point result4;
                        result4 = this.BasePoint + (vectorV * ((this.Height - nHeight) * 0.5));
                        this.BasePoint = result4;

						for (int i = 0; i < this.openingList.Count(); i++)
						{
							this.openingList.ModifyOpeningPoints(i, 0.0, -(this.Height - nHeight) * 0.5);
						}
					}
					this.Height = nHeight;
				}
			}
			else if (arg.Name == "LeftPointOfLower" || arg.Name == "RightPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					double width = arg.Value * 2.0;
					this.Width = Calc.GetAboveMinimumValue(false, this.Width, width);
					if (this.Width < 1.0)
					{
						this.Width = 1.0;
					}
				}
				else
				{
					double oWidth = arg.Value;
					double nWidth = Calc.GetAboveMinimumValue(false, this.Width, oWidth);
					if (nWidth < 1.0)
					{
						nWidth = 1.0;
					}

					// Same scheme for width. On Normal floors the direction is rebuilt from
					// YVector and NormalOfUpper and normalised again after the cosine division.
					Point vectorT = new Point();
					if (this.Type == FloorType.Normal)
					{
						#region 
                        Point nou = this.NormalOfUpper;
                        Point crs = Point.Cross(this.YVector, nou);

                        Point x;
						x = crs.UnitVector();

                        Point normal;
						normal = this.Normal;

                        Point nU;
						nU = this.NormalOfUpper;

                        Point result2;
						result2 = x / System.Math.Cos(ValleLia.Math.Angle.ToRadian(normal.Angle(nU)));
						x = result2.UnitVector();

						vectorT = x;
                        #endregion
					}
					else
					{
						vectorT = this.Vector;
					}

					if (arg.Name == "RightPointOfLower")
					{
                        Point result4;
                        result4 = this.BasePoint - (vectorT * ((this.Width - nWidth) * 0.5));
                        this.BasePoint = result4;

						for (int i = 0; i < this.openingList.Count(); i++)
						{
							this.openingList.ModifyOpeningPoints(i, (this.Width - nWidth) * 0.5, 0.0);
						}
					}
					else
					{
                        Point result5;
                        result5 = this.BasePoint + (vectorT * ((this.Width - nWidth) * 0.5));
                        this.BasePoint = result5;

						for (int i = 0; i < this.openingList.Count(); i++)
						{
							this.openingList.ModifyOpeningPoints(i, -(this.Width - nWidth) * 0.5, 0.0);
						}
					}

					this.Width = nWidth;
				}
			}
			else if (arg.Name == "CenterPointOfLower" || arg.Name == "CenterPointOfUpper")
			{
                Point result4, result5;

				// Centre mode moves the base point by half the thickness change along -Normal.
				// Example: 200 to 150 moves it 25 against Normal.
				if (arg.basePointIsCenter)
				{
					double dif = arg.Value * 2.0;
					double nThick = Calc.GetAboveMinimumValue(false, this.ThicknessOfSlab, dif);
					if (nThick < 1.0)
					{
						nThick = 1.0;
					}
					result4 = this.Normal * ((this.ThicknessOfSlab - nThick) * 0.5);
					result5 = this.BasePoint - result4;
					this.BasePoint = result5;
					this.ThicknessOfSlab = nThick;
				}
				else
				{
					double nThick = Calc.GetAboveMinimumValue(false, this.ThicknessOfSlab, arg.Value);
					if (nThick < 1.0)
					{
						nThick = 1.0;
					}
					// The upper tracker moves the base point by the whole change, while the lower
					// tracker keeps the base point, so only the bottom face moves. Example: 200 to
					// 150 from the upper centre moves the base point 50 against Normal.
					if (arg.Name == "CenterPointOfUpper")
					{
						result4 = this.Normal * (this.ThicknessOfSlab - nThick);
						result5 = this.BasePoint - result4;
						this.BasePoint = result5;
					}
					this.ThicknessOfSlab = nThick;
				}
			}
		}

		#endregion IModifyOnAxis メンバ

        #region IModifyTilt メンバ

        /// <summary>
        /// Tilts the upper face by lifting one upper point along Normal. The angle between Normal
        /// and the line joining the two opposite upper points is measured before and after the
        /// lift, and NormalOfUpper is rotated by the change. The base point then moves by half the
        /// lift. Names other than the four upper points only call Backup.
        /// </summary>
        public virtual void ModifyTilt(ModifyTiltArg arg)
        {
            double oEL;

            Backup();

            #region 修正処理
            if (arg.Name == "TopPointOfUpper" || arg.Name == "BottomPointOfUpper")
			{
                Point topPoint;
                Point bottomPoint;

                string getPropMessage = null;

                oEL = arg.Value;
                getPropMessage = null;
                this.GetParameter("TopPointOfUpper", ref getPropMessage);
                topPoint = Point.Parse(getPropMessage);

                getPropMessage = null;
                this.GetParameter("BottomPointOfUpper", ref getPropMessage);
                bottomPoint = Point.Parse(getPropMessage);

                Line lineL;
                lineL = new Line(topPoint, bottomPoint);
                Point originV;
                originV = lineL.Vector;
                Point normal2;
                normal2 = this.Normal;
                double ang;
                ang = normal2.Angle(originV) - 90;

                if (arg.Name == "TopPointOfUpper")
                {
                    Point tempPoint;
                    tempPoint = this.Normal * oEL;
                    topPoint.op_AdditionAssignment(tempPoint);
                }
                else
                {
                    Point tempPoint2;
                    tempPoint2 = this.Normal * oEL;
                    bottomPoint.op_AdditionAssignment(tempPoint2);
                }

                //点を上げたあとの法線の角度
                Line lineL2;
                lineL2 = new Line(topPoint, bottomPoint);
                Point vector;
                vector = lineL2.Vector;
                Point normal;
                normal = this.Normal;
                double ang2;
                ang2 = normal.Angle(vector) - 90 - ang;

                Point v;
                v = this.Vector;
                // Top and bottom lifts rotate NormalOfUpper about Vector by the measured angle
                // change.
                this.normalOfUpper.RotateV(v, ang2);

                Point cP;
                // Example: lifting the top point by 100 raises the base point by 50 along Normal.
                cP = this.Normal * (oEL * 0.5);
                Point result8;
                result8 = this.BasePoint + cP;
                this.BasePoint = result8;
            }
            else if (arg.Name == "LeftPointOfUpper" || arg.Name == "RightPointOfUpper")
			{
                #region 上下のみ歪む
                // Left and right work the same way but rotate NormalOfUpper about YVector.
                oEL = arg.Value;
                string getPropMessage = null;
                this.GetParameter("LeftPointOfUpper", ref getPropMessage);
                Point topPoint = ValleLia.Math.Point.Parse(getPropMessage);

                getPropMessage = null;
                this.GetParameter("RightPointOfUpper", ref getPropMessage);
                Point bottomPoint = ValleLia.Math.Point.Parse(getPropMessage);

                #region 横線の角度を取る For Z
                Line lineLeft;
                lineLeft = new Line(topPoint, bottomPoint);

                Point originVL;
                originVL = lineLeft.Vector;

                Point normal2;

                normal2 = this.Normal;

                double angle1;
                angle1 = normal2.Angle(originVL) - 90;
                #endregion

                if (arg.Name == "LeftPointOfUpper")
                {
                    Point tempPoint;
                    tempPoint = this.Normal * oEL;
                    topPoint.op_AdditionAssignment(tempPoint);
                }
                else
                {
                    Point tempPoint2;
                    tempPoint2 = this.Normal * oEL;
                    bottomPoint.op_AdditionAssignment(tempPoint2);
                }

                #region 下げ、上げした後の横線を取る
                Line lineL2;
                lineL2 = new Line(topPoint, bottomPoint);

                Point vector;
                vector = lineL2.Vector;

                Point normal3;
                normal3 = this.Normal;

                double angle2;
                angle2 = normal3.Angle(vector) - 90 - angle1;
                #endregion

                Point yVector;
                yVector = this.YVector;

                this.normalOfUpper.RotateV(yVector, angle2);	//下げ、上げ後の法線について考える

                Point result4;
                result4 = this.Normal * (oEL * 0.5);
                Point result5;
                result5 = this.BasePoint + result4;
                this.BasePoint = result5;
                #endregion
			}

			GC.KeepAlive(this);
			#endregion 修正処理
        }
        #endregion IModifyTilt メンバ

		#region IRouteInfomation メンバ

		/// <summary>
		/// connectCenter is not used; the base point is returned in both cases.
		/// </summary>
		public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			return BasePoint;
		}

		#endregion IRouteInfomation メンバ

        #region Equal

        /// <summary>
        /// Compares only against another AFloor. Base points are compared after adding each side's
        /// external offset, then vector, normal, type, upper normal, thickness, vertices and
        /// openings, returning false at the first mismatch.
        /// </summary>
        public override bool IsNearShape(Entity entity)
        {
            AFloor s = entity as AFloor;
            if (s == null)
            {
                return false;
            }

            Point bp = this.BasePoint;
            Point sbp = s.BasePoint;

            if (this.IsExternal)
            {
                Point ext = base.ExternalBasePoint;
                bp.op_AdditionAssignment(ext);
            }

            if (s.IsExternal)
            {
                Point ext2 = s.ExternalBasePoint;
                sbp.op_AdditionAssignment(ext2);
            }
            if (!bp.IsNear(sbp))
            {
                GC.KeepAlive(this);
                return false;
            }
            Point sVec;
            sVec = s.Vector;
            Point vector;
            vector = Vector;
            if (!vector.IsNear(sVec))
            {
                GC.KeepAlive(this);
                return false;
            }

            Point sNor;
            sNor = s.Normal;
            Point normal;
            normal = Normal;
            if (!normal.IsNear(sNor))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (this.Type != s.Type)
            {
                GC.KeepAlive(this);
                return false;
            }

            Point sNou;
            sNou = s.NormalOfUpper;
            Point nou;
            nou = NormalOfUpper;
            if (!nou.IsNear(sNou))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!Calc.IsNearValue(this.ThicknessOfSlab, s.ThicknessOfSlab))
            {
                GC.KeepAlive(this);
                return false;
            }

            Point2DArray v;
            v = Polyface.Vertexs;
            Point2DArray verto;
            verto = s.Polyface.Vertexs;
            if (!v.IsNear(verto))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (!OpeningList.IsNearShape(this.openingList, s.openingList))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        #endregion Equal

        #region　開口用ダイアログ用

        public virtual Point GetOpeningEditVector(IDrawingSurface drawingSurface)
        {
            return Vector;
        }

        public virtual Point GetOpeningEditNormal(IDrawingSurface drawingSurface)
        {
            return Normal;
        }

        /// <summary>
        /// Only Viewport surfaces can qualify; any other surface type returns false.
        /// </summary>
        public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
        {
            Viewport viewport = drawingSurface as Viewport;
            if (viewport != null)
            {
                double valvavan;
                Point viewportNormal = viewport.Normal;
                valvavan = Point.Valvavan(Normal, viewportNormal);

                // Openings can be edited only when the view is not edge-on to the slab, meaning
                // the valvavan product with the view normal is not near zero.
                if (!Calc.IsNearZero(valvavan))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Openings can be edited on the solid's lower and upper faces, in that order.
        /// </summary>
        public virtual Plane[] GetOpeningEditSurface()
        {
            PolyfaceSolid solid;
            solid = this.GetPolyfaceSolid();

            Plane[] result = new Plane[2];
            result[0] = solid.PlaneOfLower;
            result[1] = solid.PlaneOfUpper;

            return result;
        }

        public virtual PointArray GetOpeningEditPoints(int index)
        {
            return this.GetOpeningPoints(index);
        }

        /// <summary>
        /// The circle is rebuilt from the stored entry using the current Vector and Normal. Callers
        /// in this class replace its Center with GetOpeningPoints(i)[0] before using it in world
        /// space.
        /// </summary>
        public virtual Circle GetOpeningEditCircle(int index)
        {
            Point v;
            v = Vector;
            Point normal;
            normal = Normal;

            Circle result;
            result = this.openingList.GetOpeningCircle(index, v, normal);

            GC.KeepAlive(this);

            return result;
        }

        public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface, int index, PointArray points, IOpeningEdit.PointsDetail pointDetail)
        {
            this.SetOpeningPoints(index, points);
        }

        /// <summary>
        /// An out-of-range index is ignored without Backup. The world centre is converted to local
        /// 2D by passing it alone through CreateOpeningPoints.
        /// </summary>
        public virtual void SetOpeningEditCircle(IDrawingSurface drawingSurface, int index, Point center, double radius)
        {
            if (this.openingList.Count() <= index)
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();

            PointArray pa = new PointArray();
            pa.Add(center);
            Point2D centerP = this.polyface.CreateOpeningPoints(pa)[0];

            this.openingList.SetOpeningPoints(index, centerP, radius);

            GC.KeepAlive(this);
        }

        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, Point center, double radius)
        {
            Backup();

            PointArray pa = new PointArray();
            pa.Add(center);
            Point2D centerP = this.polyface.CreateOpeningPoints(pa)[0];
            this.openingList.Add(centerP, radius);

            GC.KeepAlive(this);
        }

        public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points)
        {
            this.AddOpening(points);
        }

        public virtual bool IsOpeningEditError()
        {
            return IsOpeningError();
        }

        public virtual void RemoveOpeningEditAt(int index)  //indexは配列指定。(０から)
        {
            RemoveOpeningAt(index);
        }

        public virtual int GetOpeningEditCount()
        {
            return GetOpeningCount();
        }

        public virtual bool IsOpeningEditCircle(int index)
        {
            bool result;

            result = this.openingList.IsCircle(index);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Replaces every circular opening with the polygon from dividing it at the default divide
        /// setting; polygon openings stay as they are.
        /// </summary>
        public virtual void OpeningCircleToRect()
        {
            Backup();

            int i;

            for (i = 0; i < this.openingList.Count(); i++)
            {
                if (this.openingList.IsCircle(i) == true)
                {
                    Circle circle = this.GetOpeningEditCircle(i);

                    Point tempPoint;
                    tempPoint = this.GetOpeningPoints(i)[0];
                    circle.Center = tempPoint;
                    var openingPoints = this.polyface.CreateOpeningPoints(circle.Divide(ValleLia.Math.Calc.DefaultDivideSetting));
                    this.openingList.SetOpeningPoints(i, openingPoints);
                }
            }
            GC.KeepAlive(this);
        }

        #endregion　開口用ダイアログ用

        #region Opening

        public override bool CanHaveOpening
        {
            get { return true; }
        }

        /// <summary>
        /// A null placeholder is added first so that SetOpeningPoints, which ignores out-of-range
        /// indices, can fill the new last slot with converted local points.
        /// </summary>
        public override void AddOpening(PointArray points)
        {
            Backup();

            this.openingList.Add((Point2DArray)null);
            this.SetOpeningPoints(this.openingList.Count() - 1, points);

            GC.KeepAlive(this);
        }

        public override void SetOpeningPoints(int index, PointArray points)
        {
            if (this.openingList.Count() <= index)
            {
                GC.KeepAlive(this);
                return;
            }

            Backup();

            Point2DArray openingPoints = this.polyface.CreateOpeningPoints(points);
            this.openingList.SetOpeningPoints(index, openingPoints);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Takes local 2D points directly, with no range check and no conversion.
        /// </summary>
        public override void SetOpeningVertexs(int index, Point2DArray points)
        {
            Backup();

            this.openingList.SetOpeningPoints(index, points);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// By default openings are placed on the top plane through the base point with
        /// NormalOfUpper.
        /// </summary>
        public override PointArray GetOpeningPoints(int index)
        {
            Plane plane = new Plane();
            plane.Point = this.BasePoint;
            plane.Normal = this.NormalOfUpper;

            return this.GetOpeningPoints(index, plane);
        }

        /// <summary>
        /// Each local point is placed at plane.Point + Vector * x + YVector * y and then moved
        /// along Normal by distance / denominator. Both values come from Point.Valvavan: plane
        /// normal with the offset to the plane point, and plane normal with Normal. When the
        /// denominator is near zero, an empty array is returned. A circle yields a single point,
        /// its centre.
        /// </summary>
        public override PointArray GetOpeningPoints(int index, Plane plane)
        {
            Point2DArray vertexs = this.openingList.GetOpeningPoints2D(index);
            PointArray result = new PointArray(vertexs.Count);

            Point vector = this.Vector;
            Point yVector = this.YVector;

            double denominator = Point.Valvavan(plane.Normal, this.Normal);
            if (Calc.IsNearZero(denominator))
            {
                GC.KeepAlive(this);
                return result;
            }

            if (this.openingList.IsCircle(index))
            {
                Circle circle = this.GetOpeningEditCircle(index);

                Point p = plane.Point + vector * circle.Center.X + yVector * circle.Center.Y;
                double distance = Point.Valvavan(plane.Normal, plane.Point - p);
                result.Add(this.Normal * (distance / denominator) + p);
            }
            else
            {
                for (int i = 0; i < vertexs.Count; i++)
                {
                    Point2D v = vertexs[i];

                    Point p = plane.Point + vector * v.X + yVector * v.Y;
                    double distance = Point.Valvavan(plane.Normal, plane.Point - p);
                    result.Add(this.Normal * (distance / denominator) + p);
                }
            }

            GC.KeepAlive(this);

            return result;
        }

        public override Point2DArray GetOpeningVertexs(int index)
        {
            Point2DArray result = this.openingList.GetOpeningPoints2D(index);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Linked items are renumbered before the removal, while the old opening indices are still
        /// valid.
        /// </summary>
        public override void RemoveOpeningAt(int index)
        {
            Backup();

            DeleteOpeningChangeLinkedItem(index);
            this.openingList.RemoveAt(index);

            GC.KeepAlive(this);
        }

        public override void ClearOpening()
        {
            Backup();

            this.openingList.Clear();

            GC.KeepAlive(this);
        }

        public override int GetOpeningCount()
        {
            int result = this.openingList.Count();

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Openingの位置を修正し直す。<br></br>
        /// 外形の内側にない場合、Openingを削除する。
        /// </summary>
        public override void OptimizationOpenings()
        {
            int i;
            int removeCount;

            List<int> indexList;

            indexList = new List<int>();

            // Each opening is tested against the outline with Spatial, and any result lacking the
            // Inside flag is marked. Circles are tested as polygons, with DivideLevel forced to 5
            // for the division and restored right after.
            for (i = 0; i < this.openingList.Count(); i++)
            {
                if (this.openingList.IsCircle(i) == true)
                {
                    Circle circle = this.GetOpeningEditCircle(i);

                    Point tempPoint;
                    tempPoint = this.GetOpeningPoints(i)[0];
                    circle.Center = tempPoint;
                    int openingRiezNum = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5;
                    Point2DArray openingPoints = this.polyface.CreateOpeningPoints(circle.Divide(ValleLia.Math.Calc.DefaultDivideSetting));
                    Application.DrawingSettings.DivideLevel = openingRiezNum;
                    if ((this.polyface.Vertexs.Spatial(openingPoints) & SpatialResult.Inside) == 0)
                    {
                        indexList.Add(i);
                    }
                }
                else
                {
                    if ((this.polyface.Vertexs.Spatial(this.openingList.GetOpeningPoints2D(i)) & SpatialResult.Inside) == 0)
                    {
                        indexList.Add(i);
                    }
                }
            }
            
            // Links are renumbered from the highest marked index down, so each deletion only
            // shifts indices above it, which are already handled. Marked entries are then nulled
            // rather than removed, keeping positions stable, and a final sweep removes the nulls.
            // Example: with openings 0 to 4 and 1 and 3 failing, links of 3 are removed and 4
            // becomes 3; links of 1 are removed and 2 and 3 become 1 and 2; the sweep then turns
            // positions 0, 2 and 4 into 0, 1 and 2.
            for (removeCount = indexList.Count - 1; removeCount >= 0; removeCount--)
            {
                this.DeleteOpeningChangeLinkedItem(indexList[removeCount]);
            }
            
            for (removeCount = 0; removeCount < indexList.Count; removeCount++)
            {
                this.openingList.SetOpeningPoints(indexList[removeCount], (Point2DArray)null);
            }

            for (i = 0; i < this.openingList.Count(); i++)
            {
                if (this.openingList.GetOpeningPoints2D(i) == null)
                {
                    this.openingList.RemoveAt(i);
                    i--;
                }

            }

            GC.KeepAlive(this);
        }
        
        public override Point OpeningVector
        {
            get { return this.Vector; }
        }

        public override Point OpeningNormal
        {
            get { return this.Normal; }
        }

        /// <summary>
        /// Same inside test as OptimizationOpenings, but it only reports: true at the first opening
        /// outside the outline, false when every opening passes or there are none.
        /// </summary>
        public override bool IsOpeningError()
        {
            for (int i = 0; i < this.openingList.Count(); i++)
            {
                if (this.openingList.IsCircle(i) == true)
                {
                    var circle = this.GetOpeningEditCircle(i);
                    Point tempPoint;
                    tempPoint = this.GetOpeningPoints(i)[0];
                    circle.Center = tempPoint;
                    int oldDrawingSetting = Application.DrawingSettings.DivideLevel;
                    Application.DrawingSettings.DivideLevel = 5; //エラー回避
                    Point2DArray divisionPoint2D = this.polyface.CreateOpeningPoints(circle.Divide(ValleLia.Math.Calc.DefaultDivideSetting));
                    Application.DrawingSettings.DivideLevel = oldDrawingSetting;
                    if ((this.polyface.Vertexs.Spatial(divisionPoint2D) & SpatialResult.Inside) == 0)
                    {
                        return true;
                    }
                }
                else
                {
                    if ((this.polyface.Vertexs.Spatial(this.openingList.GetOpeningPoints2D(i)) & SpatialResult.Inside) == 0)
                    {
                        return true;
                    }
                }
            }

            GC.KeepAlive(this);

            return false;
        }

        #endregion Opening

        #region IFireCompartmentArchitecture メンバ

        /// <summary>
        /// Cuts the outline by each opening and turns each resulting face into a fire-compartment
        /// item. For external entities each face is shifted by ExternalBasePoint before its bounds,
        /// floor name and material are recorded.
        /// </summary>
        public virtual FireCompartmentPenetrationArgs.ArchitectureItem[] GetFireCompartmentArchitectureItems()
        {
            Point2DArrayArray openings = new Point2DArrayArray();

            if (this.openingList != null)
            {
                for (int i = 0; i < this.openingList.Count(); i++)
                {
                    // Openings are passed as clockwise points, divided with the shading divide
                    // setting.
                    openings.Add(this.openingList.GetClockwisePoints(i, Application.ShadingSettings.DivideSetting));
                }
            }

            List<Polyface> faces = this.Polyface.Opening(openings, null);

            FireCompartmentPenetrationArgs.ArchitecturePolyfaceItem[] result = new FireCompartmentPenetrationArgs.ArchitecturePolyfaceItem[faces.Count];

            for (int i = 0; i < result.Length; i++)
            {
                Polyface face = faces[i];

                if (this.IsExternal)
                {
                    Point ext = base.ExternalBasePoint;
                    face.Move(ext);
                }

                PointArray points = face.GetPoints();

                FireCompartmentPenetrationArgs.ArchitecturePolyfaceItem item = new FireCompartmentPenetrationArgs.ArchitecturePolyfaceItem();
                item.EntityKey = this.EntityKey;
                item.ArchitectureType = FireCompartmentArchitectureType.Floor;
                item.ArchitectureMaterial = this.FloorMaterialName;
                item.FloorName = this.BaseFloorName;
                item.MinimumPoint = points.Minimum();
                item.MaximumPoint = points.Maximum();
                item.Polyface = face;

                result[i] = item;
            }

            GC.KeepAlive(this);

            return result;
        }

        #endregion IFireCompartmentArchitecture メンバ
    }
}
