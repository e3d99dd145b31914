/*
 * Declares the shared enums, interfaces and delegates of the drawing layer: the modes and surface
 * kinds a draw entity is built for, paint flags, search point and tracker kinds, and the contracts
 * that an entity, a drawing surface and a primitive offer. Many enums give one value several
 * names, and names sharing a value are the same value to every comparison and switch. The
 * MarshalAs(UnmanagedType.U1) marks make a bool cross to native code as one byte, 1 for true and 0
 * for false. Nothing here holds state or logic.
 */
namespace ValleLia.Drawing;

using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

/// <summary>
/// CatendaHubTopicFilterDropDown.SetUsers reads these in value order and lists one due-date choice
/// per value, so the order here is the order on screen.
/// </summary>
public enum CatendaHubTopicDueDateFilterType
{

    Overdue = 0,

    OneDay = 1,

    OneWeek = 2,

    TwoWeek = 3,

    OneMonth = 4,

    AllDueDate = 5,

    NoDueDate = 6

}
/// <summary>
/// The mode a draw entity is created in, read and set through IDrawingSurface.CreateDrawEntityMode.
/// </summary>
public enum CreateDrawEntityMode
{

    Display = 0,

    Print = 1,

    Rubber = 2,

    Export = 3,

    Construct = 4,

    /// <summary>
    /// Trace is another name for Construct (4). A switch can't list both as cases, and ToString on
    /// 4 may give either name.
    /// </summary>
    Trace = Construct,

    /// <summary>
    /// ExportPDF, and CreateFileMode further down, share Export's value 3. Normal and Draw share
    /// Display's 0, Rubberband shares Rubber's 2, and Plot and PrintOnly share Print's 1.
    /// </summary>
    ExportPDF = Export,
    Normal = Display,
    Draw = Display,
    Rubberband = Rubber,
    Plot = Print,
    PrintOnly = Print,
    /// <summary>
    /// New values carry on from 5 with no gap up to Zone at 57. NORMAL in between is again Display
    /// (0).
    /// </summary>
    DrawDraftArea = 5,
    ForPanel = 6,
    OcclusionCulling = 7,
    Detail = 8,
    None = 9,
    Create = 10,
    Execute = 11,
    Matrix = 12,
    ClipHideOnly = 13,
    FacilityComponent = 14,
    CreateFileMode = Export,
    Auto = 15,
    Summary = 16,
    White = 17,
    CheckNot = 18,
    Connect = 19,
    DYNAMIC = 20,
    DesignSymbol = 21,
    DrawEntityAtInitialize = 22,
    ENUM_AOA = 23,
    EdgeCheck = 24,
    ElectricWire = 25,
    EntityRegistPreview = 26,
    Extraction = 27,
    Facility = 28,
    FlashPlanOfAddTemporaryINSITEP = 29,
    GetRange = 30,
    Hide = 31,
    InfomationCheck = 32,
    InitCreatePoint = 33,
    LPL = 34,
    MeasurePoints = 35,
    MeasureTagParts = 36,
    MouseInput = 37,
    Move = 38,
    NORMAL = Normal,
    Naked_Shading_Pather = 39,
    OnCreating = 40,
    OnlyPaperSpace = 41,
    OnlyRoute = 42,
    Output_Shading_Pather = 43,
    OverLap = 44,
    PAST_VIEW = 45,
    ParaPack = 46,
    Shape = 47,
    ShapeEntity = 48,
    Single = 49,
    Solid = 50,
    SpaceDetail = 51,
    ThreeDimension3DBox = 52,
    ThreeDimension3DFace = 53,
    ThreeDimension3DFaceToXy = 54,
    UpdateExtraction = 55,
    Video = 56,
    Zone = 57,
}
/// <summary>
/// The values skip 11, 16, 19 to 21 and 34. Layout, PaperMode, PaperSpace, PaperSpaceMode, Sheet,
/// paper and PAPER are all Paper (0), and Plan is Plane (2).
/// </summary>
public enum DrawingMode
{

    Paper = 0,

    Model = 1,
    Plane = 2,
    Select = 3,
    /// <summary>
    /// Normal here is 4, unlike CreateDrawEntityMode.Normal, which is 0. NORMAL below shares this
    /// 4.
    /// </summary>
    Normal = 4,
    Selected = 5,
    Architecture = 6,
    Automatic = 7,
    Edit = 8,
    HeightMode = 9,
    Input = 10,
    Layout = Paper,
    LayoutMode = 12,
    MODE_DRAWING = 13,
    MULTILAYOUT = 14,
    MeasureEntity = 15,
    ModelTransform = 17,
    NORMAL = Normal,
    OnXYPlane = 18,
    PaperMode = Paper,
    PaperSpace = Paper,
    PaperSpaceMode = Paper,
    Sheet = Paper,
    Specification = 22,
    Virtual = 23,
    paper = Paper,
    PAPER = Paper,
    None = 24,
    Object = 25,
    Space = 26,
    Z = 27,
    ViewportBar = 28,
    Multiple = 29,
    Monitor3D = 30,
    TwoDimensional = 31,
    ThreeDimensional = 32,
    Mode2D = 33,
    Plan = Plane,
    Current = 35,
    Schematic = 36,
}
/// <summary>
/// Read from IDrawingSurface.Type. Values run from 0 to 155 without gaps, and the alias names share
/// Layout (0), Viewport (1) or Shading (2).
/// </summary>
public enum DrawingSurfaceType
{

    Layout = 0,

    Viewport = 1,

    Shading = 2,

    Interference = 3,

    Export3D = 4,
    /// <summary>
    /// PaperLayout and PaperSpace are both the Layout value 0.
    /// </summary>
    PaperLayout = Layout,
    PaperSpace = Layout,
    Base = 5,
    Bitmap = 6,
    MirrorPlane = 7,
    Parent = 8,
    Perspective = 9,
    Print = 10,
    PrintSurface = 11,
    Selection = 12,
    ThreeDimensionView = 13,
    Check = 14,
    ExportModelView = 15,
    ExternalBaseViewport = 16,
    Pick = 17,
    Process = 18,
    Revit = 19,
    BossFix = 20,
    Group = 21,
    /// <summary>
    /// These three are aliases, not new values: they repeat Shading's 2 and Viewport's 1.
    /// </summary>
    ShadingDrawingSurface = Shading,
    ShadingSurface = Shading,
    ViewportDrawingSurface = Viewport,
    /// <summary>
    /// Numbering resumes at 22 after the aliases.
    /// </summary>
    ARC = 22,
    DetailLedger = 23,
    LayoutModelViewport = 24,
    shading10CM = 25,
    shading80CM = 26,
    Axonometric = 27,
    Block = 28,
    BlockReference = 29,
    Both = 30,
    Bottom = 31,
    Browser = 32,
    Calc = 33,
    ClipVCS = 34,
    Connect = 35,
    Create3DForm = 36,
    DesignSymbol = 37,
    Detail = 38,
    DetailPage = 39,
    DordeNo = 40,
    Drawing = 41,
    Drawing2D = 42,
    DrawingForm = 43,
    DuctEditorSurface = 44,
    DuctPlan = 45,
    Dxf = 46,
    Elevation = 47,
    Export = 48,
    External = 49,
    Facility = 50,
    FacilityWindow = 51,
    FlattenModel = 52,
    FloorPlan = 53,
    FloorPreview = 54,
    Floorplan = 55,
    Flow = 56,
    Fragment = 57,
    Free = 58,
    Front = 59,
    FrontElevation = 60,
    FullDesign = 61,
    GUIWindow = 62,
    Graphic3D = 63,
    Greek = 64,
    Icon = 65,
    ImageOnly = 66,
    Immovable = 67,
    In3DModelSpace = 68,
    Info = 69,
    Intuitive = 70,
    Isometric = 71,
    IsometricView = 72,
    LastVerticesSurface = 73,
    LayoutViewport = 74,
    LayoutWindow = 75,
    Left = 76,
    Library = 77,
    LibraryMini = 78,
    LineType = 79,
    Linear = 80,
    Logical = 81,
    Memory = 82,
    MenshPlotPlane = 83,
    Meshplot = 84,
    Mirror = 85,
    MirrorBit = 86,
    Model = 87,
    Model0 = 88,
    Model1 = 89,
    Model3D = 90,
    ModelBack = 91,
    NeckRou = 92,
    Normal = 93,
    OrthographicDetail = 94,
    Outline = 95,
    PDF = 96,
    PLAN = 97,
    Paper = 98,
    Paper2 = 99,
    PathPlan = 100,
    PerspectiveCAD = 101,
    PerspectiveCADMid = 102,
    PerspectiveCADMid2FLoor = 103,
    PerspectiveCADTopFLoor = 104,
    PerspectiveView = 105,
    Plain = 106,
    Plan = 107,
    Plan2D = 108,
    PlanFab = 109,
    PlanFitOnly = 110,
    PlanNoted = 111,
    PlanPdf = 112,
    PlanView = 113,
    Plane = 114,
    PlaneView = 115,
    PlaneViewPrint = 116,
    Plotter = 117,
    Presentation = 118,
    Preview = 119,
    PrintImage = 120,
    Printer = 121,
    QuasiOutline = 122,
    QuasiOutline2 = 123,
    QuasiPlan = 124,
    RackPreview = 125,
    Reflected = 126,
    Restoration = 127,
    Right = 128,
    Route = 129,
    Scheme = 130,
    Screen = 131,
    Section = 132,
    SectionBack = 133,
    SectionBar = 134,
    Shading3D = 135,
    Shading3DModelSpace = 136,
    Shaft = 137,
    Single2 = 138,
    Slice = 139,
    Solid = 140,
    Spot = 141,
    ThreeDimension = 142,
    Tile1 = 143,
    TwoDimensional = 144,
    TwoPaneViewportBar = 145,
    VCS = 146,
    VerticalBar = 147,
    View = 148,
    ViewFloor = 149,
    Viewport3D = 150,
    VisualBlock = 151,
    Window = 152,
    XY = 153,
    XYZ = 154,
    Z3 = 155,
}
/// <summary>
/// Unset is 0, so a field of this type that is never assigned reads as Unset.
/// </summary>
public enum ExternalDoubleSingleState
{

    Unset = 0,

    Single = 1,

    Double = 2,
    None = 3,
    OneLine = 4,
}
/// <summary>
/// A sink for primitive geometry. Each shape has an overload that takes EnvelopeData and one that
/// doesn't, and lines and polylines also come as loose points or as point arrays.
/// </summary>
public interface IAddDrawItem
{

    void AddLine(ValleLia.Math.Line line, EnvelopeData envelopeData);

    void AddLine(ValleLia.Math.Point s, ValleLia.Math.Point e, EnvelopeData envelopeData);

    void AddLine(ValleLia.Math.Line line);

    void AddLine(ValleLia.Math.PointF s, ValleLia.Math.PointF e);

    void AddLine(ValleLia.Math.Point s, ValleLia.Math.Point e);

    void AddCircle(ValleLia.Math.Circle circle, EnvelopeData envelopeData);

    void AddCircle(ValleLia.Math.Circle circle);

    void AddEllipse(ValleLia.Math.Ellipse ellipse, EnvelopeData envelopeData);

    void AddEllipse(ValleLia.Math.Ellipse ellipse);

    void AddArc(ValleLia.Math.Arc arc, EnvelopeData envelopeData);

    void AddArc(ValleLia.Math.Circle circle, double startAngle, double sweepAngle);

    void AddArc(ValleLia.Math.Arc arc);

    void AddEllipseArc(ValleLia.Math.EllipseArc ellipseArc, EnvelopeData envelopeData);

    void AddEllipseArc(ValleLia.Math.EllipseArc ellipseArc);

    void AddRectangle(ValleLia.Math.Rectangle rectangle, EnvelopeData envelopeData);

    void AddRectangle(ValleLia.Math.Rectangle rectangle);

    void AddPolygon(ValleLia.Math.Polygon polygon, EnvelopeData envelopeData);

    void AddPolygon(ValleLia.Math.Polygon polygon);

    void AddPolyline(List<ValleLia.Math.PointFArray> pointsArray, EnvelopeData envelopeData);

    /// <summary>
    /// The closed flag crosses to native code as one byte.
    /// </summary>
    void AddPolyline(ValleLia.Math.PointFArray points, [MarshalAs(UnmanagedType.U1)] bool closed, EnvelopeData envelopeData);

    void AddPolyline(ValleLia.Math.JointLine[] jointLines);

    void AddPolyline(ValleLia.Math.JointLine jointLine);

    void AddPolyline(List<ValleLia.Math.PointFArray> pointsArray);

    void AddPolyline(ValleLia.Math.PointFArray[] pointsArray);

    void AddPolyline(ValleLia.Math.PointFArray points, [MarshalAs(UnmanagedType.U1)] bool closed);

    void AddPolyline(ValleLia.Math.PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed);

    /// <summary>
    /// Four points given one by one instead of as an array.
    /// </summary>
    void AddPolyline(ValleLia.Math.Point p0, ValleLia.Math.Point p1, ValleLia.Math.Point p2, ValleLia.Math.Point p3);

    void AddSpline(ValleLia.Math.PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed);

    void AddBezier(ValleLia.Math.PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed);

    /// <summary>
    /// The hatch overloads mirror the outline ones, each paired with a HatchStyle.
    /// </summary>
    void AddHatch(ValleLia.Math.Mesh mesh, ValleLia.Tools.HatchStyle hatchStyle);

    void AddHatch(ValleLia.Math.PointArray pointArray, ValleLia.Tools.HatchStyle hatchStyle);

    void AddHatch(ValleLia.Math.Point p0, ValleLia.Math.Point p1, ValleLia.Math.Point p2, ValleLia.Math.Point p3, ValleLia.Tools.HatchStyle hatchStyle);

    void AddHatch(ValleLia.Math.Polygon polygon, ValleLia.Tools.HatchStyle hatchStyle);

    void AddHatch(ValleLia.Math.Rectangle rectangle, ValleLia.Tools.HatchStyle hatchStyle);

    void AddHatch(ValleLia.Math.Ellipse ellipse, ValleLia.Tools.HatchStyle hatchStyle);

    void AddHatch(ValleLia.Math.Circle circle, ValleLia.Tools.HatchStyle hatchStyle);

}
/// <summary>
/// The surface a draw entity is built for. SteelOfSectionType.CreateDrawEntity passes it on to the
/// primitive's AddDrawItemsToDrawEntity.
/// </summary>
public interface IDrawingSurface
{

    DrawingSurfaceType Type { get; }

    bool IsCreateHiddenEntity { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsNeedFlow { [return: MarshalAs(UnmanagedType.U1)] get; }

    DrawLayers DrawLayers { get; }

    ExternalDrawLayers ExternalDrawLayers { get; }

    ValleLia.Math.Matrix TransformMatrix { get; }

    ValleLia.Math.Matrix TransformReverseMatrix { get; }

    double TransformScale { get; }

    ValleLia.Math.Point TransformOffset { get; }

    uint LayoutID { get; }

    uint ViewportID { get; }

    uint BaseViewportID { get; }

    Viewport BaseViewport { get; }

    /// <summary>
    /// DrawRange is a 2D System.Drawing.RectangleF, while the transform members use ValleLia.Math
    /// types.
    /// </summary>
    RectangleF DrawRange { get; }

    /// <summary>
    /// This and SearchPointInfo have setters. Every other member here is read-only.
    /// </summary>
    CreateDrawEntityMode CreateDrawEntityMode { get; set; }

    SearchPointInfo SearchPointInfo { get; set; }

    bool ClipCreateDrawEntity { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool LayerThumbnail { [return: MarshalAs(UnmanagedType.U1)] get; }

    /// <summary>
    /// The MarshalAs return mark makes the bool result cross as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool ContainsClipRange(PointF point);

    [return: MarshalAs(UnmanagedType.U1)]
    bool IntersectsClipRange(RectangleF range);

}
/// <summary>
/// What the drawing layer reads from an entity: status flags, search and fit switches, and the
/// factories for draw entities and search points.
/// </summary>
public interface IEntity
{

    string EntityType { get; }

    bool IsExternal { [return: MarshalAs(UnmanagedType.U1)] get; }

    uint ExternalID { get; }

    bool Selected { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool ForceFixColor { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusDelete { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusEdit { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusCreate { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusNormal { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusSearch { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusSearchPoint { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsStatusEnable { [return: MarshalAs(UnmanagedType.U1)] get; }

    string ToolTipText { get; }

    short FixColor { get; }

    bool NotSearch { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool NotSearchForShadingOfViewportBar { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool NotFit { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool NotFitForViewportBar { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool NotUseLayerBySearchPoint { [return: MarshalAs(UnmanagedType.U1)] get; }

    int SearchPointRank { get; }

    bool IsDrawSelectColor { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool IsDrawEditingColor { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool UpdateDrawEntityInUpdateDrawLayer { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool UseIntersectsInIsSearchPoint { [return: MarshalAs(UnmanagedType.U1)] get; }

    bool EditingModule { [return: MarshalAs(UnmanagedType.U1)] get; }

    /// <summary>
    /// The hide check takes flags declared on DrawingResource.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool IsHideEntityInCommand(DrawingResource.HideEntityInCommandFlags flags);

    [return: MarshalAs(UnmanagedType.U1)]
    bool CanSelectAll(IDrawingSurface drawingSurface);

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsDraw(IDrawingSurface drawingSurface);

    RectangleF GetDrawRange(IDrawingSurface drawingSurface);

    /// <summary>
    /// The axis flag is marshalled as one byte. The overload below takes only the surface.
    /// </summary>
    DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool axis);

    DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface);

    SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface);

    SearchPoints CreateSearchPointsBeforeEditing(IDrawingSurface drawingSurface);

    /// <summary>
    /// External search points come either for a layout, or for a viewport with a base point and a
    /// 2D offset.
    /// </summary>
    SearchPoints CreateExternalSearchPoints(Layout layout);

    SearchPoints CreateExternalSearchPoints(Viewport viewport, ValleLia.Math.Point basePoint, PointF offset);

    uint GetSingleIdOfSearchPoints();

    uint GetSingleIdOfSearchPointsBeforeEditing();

    string PrimitivePointToParameterName(ValleLia.Math.Point point);

    ValleLia.Math.Point ParameterNameToPrimitivePoint(string paraName);

    ValleLia.Tools.HyperLinks GetHyperLinks();

    List<DrawEntityRangeInfo> GetDrawRangeInfos();

    ValleLia.Tools.CustomProperties GetCustomProperties();

    MoveEntityInfo GetMoveEntityInfo();

    ShadingColorAndOpacityInfo GetShadingColorAndOpacityInfo();

}
/// <summary>
/// The one call a primitive needs to draw itself. SteelOfSectionType.GetPrimitive returns its newly
/// built primitive as this interface, and its CreateDrawEntity calls this method.
/// </summary>
public interface IPrimitive
{

    void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface);

}
/// <summary>
/// A rubber-band item draws itself with a DrawingResource, and IsBlink, returned as one byte, tells
/// whether it blinks.
/// </summary>
public interface IRubberItem
{

    void DrawRubber(DrawingResource drawingResource);

    [return: MarshalAs(UnmanagedType.U1)]
    bool IsBlink();

}
/// <summary>
/// Otherwise is 0, the value of an unassigned field.
/// </summary>
public enum InterferenceFilterCategory
{

    Otherwise = 0,

    Facility = 1,

    StructureFrame = 2,

    Ceiling = 3,

    Equipment = 4,
    Beam = 5,
    Pillar = 6,
}
/// <summary>
/// A long-valued set of flags. Single bits run from Alpha (1) up to Check at bit 35. From HL_Normal
/// on, the values count in steps of 1L &lt;&lt; 36, so they are numbers in bits 36 and up rather
/// than separate bits: HL_Normal | Color = (1 + 2) &lt;&lt; 36, which is INSIDE.
/// </summary>
public enum PaintFlags : long
{

    None = 0,

    Alpha = 1,

    Solid = 2,
    /// <summary>
    /// Default, Empty, Nopaint, Normal and many names below all equal None (0). Paint, Fill,
    /// Filled, Area, Hatch, Face and others equal Solid (2).
    /// </summary>
    Default = None,
    Empty = None,
    Nopaint = None,
    Normal = None,
    Paint = Solid,
    Fill = Solid,
    Filled = Solid,
    Background = 4,
    /// <summary>
    /// Background to ShapeAndArea are single bits from 4 to 2097152, each double the last, so any
    /// of them can be set together with Alpha or Solid.
    /// </summary>
    Display = 8,
    Draw = 16,
    Edge = 32,
    Enable = 64,
    Erase = 128,
    Hidden = 256,
    Invalid = 512,
    Invisible = 1024,
    NonHidden = 2048,
    Row = 4096,
    Valid = 8192,
    WhiteBackground = 16384,
    Cg = 32768,
    OnlySymbol = 65536,
    Self = 131072,
    Sketch = 262144,
    DrawingsComparison = 524288,
    OutLine = 1048576,
    ShapeAndArea = 2097152,
    White = WhiteBackground,
    none = None,
    Null = None,
    NoPaint = None,
    NotPaint = None,
    NO_FILL = None,
    outline = OutLine,
    Line = OutLine,
    EdgeLine = OutLine,
    FillIN = Fill,
    EraseDraw = Erase,
    HiddenLine = Hidden,
    DefaultColor = Default,
    Area = Solid,
    Frame = OutLine,
    /// <summary>
    /// Both is Solid | OutLine = 2 + 1048576 = 1048578, and FillWithLine repeats it.
    /// </summary>
    Both = Solid | OutLine,
    /// <summary>
    /// AuxillaryTop to ペン色で描画 continue the single bits from 4194304 (1 &lt;&lt; 22) to 1073741824
    /// (1 &lt;&lt; 30).
    /// </summary>
    AuxillaryTop = 4194304,
    Border0 = 8388608,
    Calculation = 16777216,
    FillNotTransparent = 33554432,
    Gdi = 67108864,
    Original = 134217728,
    PaintForeColorAlpha = 268435456,
    Reset = 536870912,
    ペン色で描画 = 1073741824,
    /// <summary>
    /// Combines the pen-colour bit with Solid: 1073741824 + 2 = 1073741826.
    /// </summary>
    ペン色で描画してかつ塗りつぶし = ペン色で描画 | Solid,
    Off = None,
    OFF = None,
    PAINTFLAGS_EMPTY = None,
    False = None,
    NonPaint = None,
    NoFill = None,
    NoFilling = None,
    NONE = None,
    dtPaintDefault = Default,
    ON = Solid,
    On = Solid,
    True = Solid,
    Hatch = Solid,
    PaintArea = Area,
    Face = Solid,
    SURFACE = Solid,
    FillColor = Fill,
    EnclosedArea = Area,
    FilledWithoutLine = Solid,
    FillWithLine = Both,
    HIDDENLINE = Hidden,
    Transparency = Alpha,
    Enabled = Enable,
    Disable = Invalid,
    /// <summary>
    /// 1L &lt;&lt; 31 is 2147483648, past the int range, so this value and those after it need the
    /// long base type.
    /// </summary>
    dtPaintSpecify = 1L << 31,
    /// <summary>
    /// dtPaintOriginal is bit 32, and Limited, Gray and Check are bits 33 to 35. These are the last
    /// single bits before the counted values start at bit 36.
    /// </summary>
    dtPaintOriginal = 1L << 32,
    Limited = 1L << 33,
    Gray = 1L << 34,
    Check = 1L << 35,
    HL_Normal = 1L << 36,
    Color = 2L << 36,
    INSIDE = 3L << 36,
    HL_Hilight = 4L << 36,
    Blink = 5L << 36,
    Shading = 6L << 36,
    Rubber = 7L << 36,
    Modeling = 8L << 36,
    Material = 9L << 36,
    JustOnOff = 10L << 36,
    Design = 11L << 36,
    ByLayer = 12L << 36,
    BackgroundColor = 13L << 36,
    Yellow = 14L << 36,
    XORPen = 15L << 36,
    VIEWPORT = 16L << 36,
    TemporaryCAD = 17L << 36,
    SemiTransparency = 18L << 36,
    Round45Degree = 19L << 36,
    Repaint = 20L << 36,
    PreviewPaint = 21L << 36,
    PenWidthFill = 22L << 36,
    PathFrame = 23L << 36,
    PaintPitch = 24L << 36,
    PaintByMaterial = 25L << 36,
    OpaqueBlack = 26L << 36,
    NotEraseLine = 27L << 36,
    NoSelectPaint = 28L << 36,
    N003 = 29L << 36,
    Layer = 30L << 36,
    Inside = 31L << 36,
    Front = 32L << 36,
    Force = 33L << 36,
    ExcludeShxText = 34L << 36,
    ByPlanPaint = 35L << 36,
    Blue = 36L << 36,
    Back = 37L << 36,
    ApplyParameter = 38L << 36,
    ExportUsable = 39L << 36,
}
/// <summary>
/// The handler gets only the selected key string.
/// </summary>
public delegate void PartsSearchPanelKeyDropDownKeySelectChangeedEventHandler(string key);
/// <summary>
/// Adds two public fields to SearchPoint, set directly by whoever builds the point: Purpose, a
/// string, and ConnectEnd, a bool.
/// </summary>
public class SearchConnectPoint : SearchPoint
{

    public string Purpose;

    public bool ConnectEnd;

}
/// <summary>
/// Values 0 to 27 with no aliases. None is 0, so it is the default.
/// </summary>
public enum SearchPointType
{

    None = 0,

    Fix = 1,

    Cross = 2,

    Draw = 3,

    OnLine = 4,

    OnGrid = 5,
    CenterPoint = 6,
    PartsCenterPoint = 7,
    Base = 8,
    Center = 9,
    Construction = 10,
    Divide = 11,
    Entity = 12,
    Fixed = 13,
    Intersect = 14,
    Line = 15,
    Non = 16,
    Normal = 17,
    Nothing = 18,
    OnAdditionalLine = 19,
    OnAdditionalLine2 = 20,
    OnLine2 = 21,
    OnLineCenter = 22,
    OnSurface = 23,
    OnSurface2 = 24,
    OnViewport = 25,
    Route1 = 26,
    Variable = 27,
}
/// <summary>
/// Move is 0, so an unset value reads as Move.
/// </summary>
public enum SetCursorMouseEvent
{

    Move = 0,

    Down = 1,

    Up = 2

}
/// <summary>
/// The simulation drop-down events carry the sender and a uint: a command id on click and a
/// selection id on select.
/// </summary>
public delegate void SimulationMainSystemDropDownCommandClickedEventHandler(object sender, uint commandId);
public delegate void SimulationMainSystemDropDownItemSelectedEventHandler(object sender, uint selectId);
/// <summary>
/// 10 is unused and None is 11.
/// </summary>
public enum TrackerAlignment
{

    Center = 0,

    LeftTop = 1,

    LeftBottom = 2,

    RightTop = 3,

    RightBottom = 4,

    Left = 5,

    Top = 6,

    Right = 7,

    Bottom = 8,
    BasePoint = 9,
    /// <summary>
    /// BottomLeft and TopLeft repeat LeftBottom (2) and LeftTop (1), so each corner has two names.
    /// </summary>
    BottomLeft = LeftBottom,
    None = 11,
    TopLeft = LeftTop,
}
/// <summary>
/// Each tracker handler gets the tracker of its own kind together with that kind's event-args type.
/// </summary>
public delegate void TrackerArrowEventHandler(TrackerArrow tracker, TrackerArrowEventArgs e);
public delegate void TrackerDirection2EventHandler(TrackerDirection2 tracker, TrackerDirection2EventArgs e);
public delegate void TrackerDirectionEventHandler(TrackerDirection tracker, TrackerDirectionEventArgs e);
public delegate void TrackerEventHandler(Tracker tracker, TrackerEventArgs e);
/// <summary>
/// All is Both (0), ANGLE is Angle (4) and Axis is OnAxis (18). The other names run from 0 to 109,
/// each with its own value.
/// </summary>
public enum TrackerMode
{

    Both = 0,

    Front = 1,

    Back = 2,

    All = Both,
    Analog = 3,
    Angle = 4,
    Base = 5,
    CanEditTransform = 6,
    Contact = 7,
    Digital = 8,
    Displacement = 9,
    Eyebrow = 10,
    First = 11,
    FixAngle = 12,
    Free = 13,
    Mode1 = 14,
    Mode2 = 15,
    Move = 16,
    Normal = 17,
    OnAxis = 18,
    OnlyOneAxis = 19,
    Ortho = 20,
    Rotate = 21,
    Semicircle = 22,
    SimpleGrip = 23,
    Static = 24,
    Tilt = 25,
    OnObject = 26,
    DrawingNear = 27,
    Length = 28,
    Point = 29,
    /// <summary>
    /// After these two aliases, new values resume at 30 with AddKeyOnly.
    /// </summary>
    ANGLE = Angle,
    Axis = OnAxis,
    AddKeyOnly = 30,
    AxialModify = 31,
    CenterMove = 32,
    Chain = 33,
    ClientDraw = 34,
    Cursor = 35,
    DetectGridPoint = 36,
    DetectMousePoint = 37,
    DetectStartPoint = 38,
    DisableKey = 39,
    DragLine = 40,
    HighLight = 41,
    Insert = 42,
    Line = 43,
    MenuMove = 44,
    MenuRemove = 45,
    Modify = 46,
    MouseDrag = 47,
    MoveXOrY = 48,
    NormalXY = 49,
    On = 50,
    OpenLoop = 51,
    Param = 52,
    Persistent = 53,
    Push = 54,
    Secondary = 55,
    SecondaryOperation = 56,
    Select = 57,
    Start = 58,
    Trace = 59,
    Trim = 60,
    AddSubEdit = 61,
    Bottom = 62,
    CanMoveXandY = 63,
    CanMoveXorY = 64,
    Click = 65,
    Cmd2 = 66,
    Counter = 67,
    Create = 68,
    CreateRotateRoute = 69,
    Direction = 70,
    Disp = 71,
    DoubleClick = 72,
    Edit = 73,
    Enable = 74,
    Exclusive = 75,
    Fix = 76,
    HasLock = 77,
    Hidden = 78,
    Hide = 79,
    Hover = 80,
    Intersect = 81,
    ModifyPoint = 82,
    NonMove = 83,
    None = 84,
    Nose = 85,
    ObjSnap = 86,
    Once = 87,
    Only = 88,
    OnlyEndPoints = 89,
    OnlyMouseCompletion = 90,
    OnlyOnLine = 91,
    OnlyPopupMenu = 92,
    Out = 93,
    Outline = 94,
    PermanentTracker = 95,
    SearchLength = 96,
    Show = 97,
    Side = 98,
    Size = 99,
    StandbyStretch = 100,
    Stretch = 101,
    SweepIntersect = 102,
    Temporary = 103,
    TemporaryBorder = 104,
    TemporaryTracker = 105,
    Toresta = 106,
    Two = 107,
    Whole = 108,
    Write = 109,
}
/// <summary>
/// Values 0 to 58, each name with its own value. Rectangle is the default 0.
/// </summary>
public enum TrackerType
{

    Rectangle = 0,

    Circle = 1,
    Arrow = 2,
    Axis = 3,
    Hidden = 4,
    Static = 5,
    Tracker = 6,
    Discrete = 7,
    Non = 8,
    Text = 9,
    CommandButton = 10,
    ConvertToThreeDimension = 11,
    Line = 12,
    LineFunctional = 13,
    Normal = 14,
    Point = 15,
    PointMovable = 16,
    Related = 17,
    Rotate = 18,
    Area = 19,
    Center = 20,
    Complex = 21,
    Cross = 22,
    Default = 23,
    Height = 24,
    Indexed = 25,
    Indicator = 26,
    Item = 27,
    Length = 28,
    Mapping = 29,
    ModifyPoint = 30,
    MouseMove = 31,
    MouseRelative = 32,
    MouseReverse = 33,
    None = 34,
    Object = 35,
    OnWork = 36,
    Output = 37,
    PickLine = 38,
    PickPoint = 39,
    Pickbox = 40,
    Plus = 41,
    PointStretch = 42,
    Polyline = 43,
    RectangleFrame = 44,
    Replace2nd = 45,
    Rhombus = 46,
    RotateBasePoint = 47,
    Round = 48,
    Rubber = 49,
    Square = 50,
    Stand = 51,
    State = 52,
    Translate = 53,
    Triangle = 54,
    TriangleAxis = 55,
    Type01 = 56,
    サリエンス長方形 = 57,
    矩形 = 58,
}
/// <summary>
/// ViewportNameAndScale is 0, so it is the default when nothing is set.
/// </summary>
public enum ViewportNamePrintType
{

    ViewportNameAndScale = 0,

    ViewportName = 1

}
