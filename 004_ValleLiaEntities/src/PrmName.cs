using static ValleLia.Application;

namespace ValleLia.Entities
{
    /// <summary>
    /// Each constant's value is its own identifier via nameof, so renaming a constant also changes
    /// the key string used to store and look up shape properties. Keys written under the old text
    /// would no longer match.
    /// </summary>
    public class PrmName
    {
        /// <summary>
        /// Every key below follows the same nameof pattern. The string equals the member name
        /// exactly, including its case and spelling.
        /// </summary>
        public const string Name = nameof(Name);

        public const string PaperModel = nameof(PaperModel);
        public const string CGColor = nameof(CGColor);
        public const string PenColor = nameof(PenColor);
        public const string PenWidth = nameof(PenWidth);
        public const string PenPattern = nameof(PenPattern);
        public const string HatchStyle = nameof(HatchStyle);
        public const string HatchStyleType = nameof(HatchStyleType);
        public const string HatchPitch = nameof(HatchPitch);
        public const string HatchWidth = nameof(HatchWidth);
        public const string Paint = nameof(Paint);
        public const string Tentative = nameof(Tentative);
        public const string Front = nameof(Front);
        public const string Lock = nameof(Lock);
        public const string PrintColorDepth = nameof(PrintColorDepth);
        public const string HideBack = nameof(HideBack);
        public const string Normal = nameof(Normal);
        public const string Vector = nameof(Vector);
        public const string YVector = nameof(YVector);
        public const string FloorHeight = nameof(FloorHeight);
        public const string BaseFloorName = nameof(BaseFloorName);
        public const string BaseFloor = nameof(BaseFloor);

        // 立て管作成 (005 VerticalPipingCreate) の既定値のキー
        public const string BaseFloorName1 = nameof(BaseFloorName1);
        public const string BaseFloorName1_Flow = nameof(BaseFloorName1_Flow);
        public const string BaseFloorName2 = nameof(BaseFloorName2);
        public const string BaseFloorName2_Flow = nameof(BaseFloorName2_Flow);
        public const string Height1 = nameof(Height1);
        public const string Height1_Flow = nameof(Height1_Flow);
        public const string Height2 = nameof(Height2);
        public const string Height2_Flow = nameof(Height2_Flow);
        public const string LayerID = nameof(LayerID);
        public const string PipeSize = nameof(PipeSize);
        public const string Pipe_Gas = nameof(Pipe_Gas);
        public const string Pipe_Liquid = nameof(Pipe_Liquid);
        public const string Pipe_3Liquid = nameof(Pipe_3Liquid);
        public const string Pipe_InGas = nameof(Pipe_InGas);
        public const string Pipe_OutGas = nameof(Pipe_OutGas);
        public const string Duct_W = nameof(Duct_W);
        public const string Duct_H = nameof(Duct_H);
        public const string ElDuct_W = nameof(ElDuct_W);
        public const string ElDuct_H = nameof(ElDuct_H);
        public const string ElLaceway_W = nameof(ElLaceway_W);
        public const string ElLaceway_H = nameof(ElLaceway_H);
        public const string ElRack_W = nameof(ElRack_W);
        public const string ElRack_H = nameof(ElRack_H);
        public const string ElRackW = nameof(ElRackW);
        public const string ElRackH = nameof(ElRackH);
        public const string RackW = nameof(RackW);
        public const string RackH = nameof(RackH);

        // 旧形式の短管 (007 t16) の形状キー
        public const string BottomHeight = nameof(BottomHeight);
        public const string BottomHeight1 = nameof(BottomHeight1);
        public const string BottomHeight1WithInsulation = nameof(BottomHeight1WithInsulation);
        public const string BottomHeight1WithInsulation_Flow = nameof(BottomHeight1WithInsulation_Flow);
        public const string BottomHeight1_Flow = nameof(BottomHeight1_Flow);
        public const string BottomHeight2 = nameof(BottomHeight2);
        public const string BottomHeight2WithInsulation = nameof(BottomHeight2WithInsulation);
        public const string BottomHeight2WithInsulation_Flow = nameof(BottomHeight2WithInsulation_Flow);
        public const string BottomHeight2_Flow = nameof(BottomHeight2_Flow);
        public const string BottomHeightFootUnit = nameof(BottomHeightFootUnit);
        public const string BottomHeightWithInsulation = nameof(BottomHeightWithInsulation);
        public const string BottomHeightWithInsulationFootUnit = nameof(BottomHeightWithInsulationFootUnit);
        public const string Duct_Phi = nameof(Duct_Phi);
        public const string FormatedSize = nameof(FormatedSize);
        public const string HeightFootUnit = nameof(HeightFootUnit);
        public const string InnerFlange = nameof(InnerFlange);
        public const string OldFormatedSize = nameof(OldFormatedSize);
        public const string OnLineBottomCenterInnerFlange = nameof(OnLineBottomCenterInnerFlange);
        public const string OnLineLeftCenterInnerFlange = nameof(OnLineLeftCenterInnerFlange);
        public const string OnLineLowerPoint1 = nameof(OnLineLowerPoint1);
        public const string OnLineLowerPoint2 = nameof(OnLineLowerPoint2);
        public const string OnLineLowerPoint3 = nameof(OnLineLowerPoint3);
        public const string OnLineLowerPoint4 = nameof(OnLineLowerPoint4);
        public const string OnLineLowerPointInnerFlange1 = nameof(OnLineLowerPointInnerFlange1);
        public const string OnLineLowerPointInnerFlange2 = nameof(OnLineLowerPointInnerFlange2);
        public const string OnLineLowerPointInnerFlange3 = nameof(OnLineLowerPointInnerFlange3);
        public const string OnLineLowerPointInnerFlange4 = nameof(OnLineLowerPointInnerFlange4);
        public const string OnLineRidgeInnerFlange = nameof(OnLineRidgeInnerFlange);
        public const string OnLineRightCenterInnerFlange = nameof(OnLineRightCenterInnerFlange);
        public const string OnLineTopCenterInnerFlange = nameof(OnLineTopCenterInnerFlange);
        public const string OnLineUpperPoint1 = nameof(OnLineUpperPoint1);
        public const string OnLineUpperPoint2 = nameof(OnLineUpperPoint2);
        public const string OnLineUpperPoint3 = nameof(OnLineUpperPoint3);
        public const string OnLineUpperPoint4 = nameof(OnLineUpperPoint4);
        public const string OnLineUpperPointInnerFlange1 = nameof(OnLineUpperPointInnerFlange1);
        public const string OnLineUpperPointInnerFlange2 = nameof(OnLineUpperPointInnerFlange2);
        public const string OnLineUpperPointInnerFlange3 = nameof(OnLineUpperPointInnerFlange3);
        public const string OnLineUpperPointInnerFlange4 = nameof(OnLineUpperPointInnerFlange4);
        public const string TopHeight = nameof(TopHeight);
        public const string TopHeight1 = nameof(TopHeight1);
        public const string TopHeight1WithInsulation = nameof(TopHeight1WithInsulation);
        public const string TopHeight1WithInsulation_Flow = nameof(TopHeight1WithInsulation_Flow);
        public const string TopHeight1_Flow = nameof(TopHeight1_Flow);
        public const string TopHeight2 = nameof(TopHeight2);
        public const string TopHeight2WithInsulation = nameof(TopHeight2WithInsulation);
        public const string TopHeight2WithInsulation_Flow = nameof(TopHeight2WithInsulation_Flow);
        public const string TopHeight2_Flow = nameof(TopHeight2_Flow);
        public const string TopHeightFootUnit = nameof(TopHeightFootUnit);
        public const string TopHeightWithInsulation = nameof(TopHeightWithInsulation);
        public const string TopHeightWithInsulationFootUnit = nameof(TopHeightWithInsulationFootUnit);

        // 旧形式の短管 (007 t16) がキーをメソッドの形で読む
        public static string GetBaseFloorName1() => BaseFloorName1;
        public static string GetBaseFloorName1_Flow() => BaseFloorName1_Flow;
        public static string GetBaseFloorName2() => BaseFloorName2;
        public static string GetBaseFloorName2_Flow() => BaseFloorName2_Flow;
        public static string GetBottomHeight() => BottomHeight;
        public static string GetBottomHeight1() => BottomHeight1;
        public static string GetBottomHeight1WithInsulation() => BottomHeight1WithInsulation;
        public static string GetBottomHeight1WithInsulation_Flow() => BottomHeight1WithInsulation_Flow;
        public static string GetBottomHeight1_Flow() => BottomHeight1_Flow;
        public static string GetBottomHeight2() => BottomHeight2;
        public static string GetBottomHeight2WithInsulation() => BottomHeight2WithInsulation;
        public static string GetBottomHeight2WithInsulation_Flow() => BottomHeight2WithInsulation_Flow;
        public static string GetBottomHeight2_Flow() => BottomHeight2_Flow;
        public static string GetBottomHeightFootUnit() => BottomHeightFootUnit;
        public static string GetBottomHeightWithInsulation() => BottomHeightWithInsulation;
        public static string GetBottomHeightWithInsulationFootUnit() => BottomHeightWithInsulationFootUnit;
        public static string GetDuct_H() => Duct_H;
        public static string GetDuct_Phi() => Duct_Phi;
        public static string GetDuct_W() => Duct_W;
        public static string GetFormatedSize() => FormatedSize;
        public static string GetHeight() => Height;
        public static string GetHeight1() => Height1;
        public static string GetHeight1_Flow() => Height1_Flow;
        public static string GetHeight2() => Height2;
        public static string GetHeight2_Flow() => Height2_Flow;
        public static string GetHeightFootUnit() => HeightFootUnit;
        public static string GetInnerFlange() => InnerFlange;
        public static string GetLength() => Length;
        public static string GetOldFormatedSize() => OldFormatedSize;
        public static string GetOnLine() => OnLine;
        public static string GetOnLineBottomCenter() => OnLineBottomCenter;
        public static string GetOnLineBottomCenterInnerFlange() => OnLineBottomCenterInnerFlange;
        public static string GetOnLineLeftCenter() => OnLineLeftCenter;
        public static string GetOnLineLeftCenterInnerFlange() => OnLineLeftCenterInnerFlange;
        public static string GetOnLineLowerPoint1() => OnLineLowerPoint1;
        public static string GetOnLineLowerPoint2() => OnLineLowerPoint2;
        public static string GetOnLineLowerPoint3() => OnLineLowerPoint3;
        public static string GetOnLineLowerPoint4() => OnLineLowerPoint4;
        public static string GetOnLineLowerPointInnerFlange1() => OnLineLowerPointInnerFlange1;
        public static string GetOnLineLowerPointInnerFlange2() => OnLineLowerPointInnerFlange2;
        public static string GetOnLineLowerPointInnerFlange3() => OnLineLowerPointInnerFlange3;
        public static string GetOnLineLowerPointInnerFlange4() => OnLineLowerPointInnerFlange4;
        public static string GetOnLineRidge() => OnLineRidge;
        public static string GetOnLineRidgeInnerFlange() => OnLineRidgeInnerFlange;
        public static string GetOnLineRightCenter() => OnLineRightCenter;
        public static string GetOnLineRightCenterInnerFlange() => OnLineRightCenterInnerFlange;
        public static string GetOnLineTopCenter() => OnLineTopCenter;
        public static string GetOnLineTopCenterInnerFlange() => OnLineTopCenterInnerFlange;
        public static string GetOnLineUpperPoint1() => OnLineUpperPoint1;
        public static string GetOnLineUpperPoint2() => OnLineUpperPoint2;
        public static string GetOnLineUpperPoint3() => OnLineUpperPoint3;
        public static string GetOnLineUpperPoint4() => OnLineUpperPoint4;
        public static string GetOnLineUpperPointInnerFlange1() => OnLineUpperPointInnerFlange1;
        public static string GetOnLineUpperPointInnerFlange2() => OnLineUpperPointInnerFlange2;
        public static string GetOnLineUpperPointInnerFlange3() => OnLineUpperPointInnerFlange3;
        public static string GetOnLineUpperPointInnerFlange4() => OnLineUpperPointInnerFlange4;
        public static string GetTopHeight() => TopHeight;
        public static string GetTopHeight1() => TopHeight1;
        public static string GetTopHeight1WithInsulation() => TopHeight1WithInsulation;
        public static string GetTopHeight1WithInsulation_Flow() => TopHeight1WithInsulation_Flow;
        public static string GetTopHeight1_Flow() => TopHeight1_Flow;
        public static string GetTopHeight2() => TopHeight2;
        public static string GetTopHeight2WithInsulation() => TopHeight2WithInsulation;
        public static string GetTopHeight2WithInsulation_Flow() => TopHeight2WithInsulation_Flow;
        public static string GetTopHeight2_Flow() => TopHeight2_Flow;
        public static string GetTopHeightFootUnit() => TopHeightFootUnit;
        public static string GetTopHeightWithInsulation() => TopHeightWithInsulation;
        public static string GetTopHeightWithInsulationFootUnit() => TopHeightWithInsulationFootUnit;
        public const string ConstructDivisionID = nameof(ConstructDivisionID);
        public const string FaceCount = nameof(FaceCount);
        public const string VertexCount = nameof(VertexCount);
        public const string OrderIndex = nameof(OrderIndex);


        // 2Dの図形で利用するもの
        public const string VariousType = nameof(VariousType);

        // 立体物で利用するもの
        public const string SolidType = nameof(SolidType);

        /// <summary>
        /// Angle-related keys follow. StartAngle and EndAngle are independent keys; nothing here
        /// relates them to SweepAngle.
        /// </summary>
        public const string PointType = nameof(PointType);
        public const string EndAngle = nameof(EndAngle);
        public const string StartAngle = nameof(StartAngle);

        public const string Radius = nameof(Radius);
        public const string RadiusX = nameof(RadiusX);
        public const string RadiusY = nameof(RadiusY);
        public const string RadiusOfUpper = nameof(RadiusOfUpper);
        public const string RadiusOfLower = nameof(RadiusOfLower);

        public const string Width = nameof(Width);
        public const string WidthOfUpper = nameof(WidthOfUpper);
        public const string WidthOfLower = nameof(WidthOfLower);
        public const string WidthOutSide = nameof(WidthOutSide);
        public const string WidthInSide = nameof(WidthInSide);

        public const string Height = nameof(Height);
        public const string HeightA = nameof(HeightA);
        public const string HeightB = nameof(HeightB);
        public const string SizeA = nameof(SizeA);
        public const string SizeB = nameof(SizeB);
        public const string SizeDiameter = nameof(SizeDiameter);
        public const string HeightOfUpper = nameof(HeightOfUpper);
        public const string HeightOfLower = nameof(HeightOfLower);
        public const string HeightOutSide = nameof(HeightOutSide);
        public const string HeightInSide = nameof(HeightInSide);

        public const string Depth = nameof(Depth);
        public const string DepthC = nameof(DepthC);    // 立面図の上限より下側
        public const string DepthD = nameof(DepthD);    // 立面図の下限より上側

        public const string Thickness = nameof(Thickness);
        public const string ThicknessA = nameof(ThicknessA);
        public const string ThicknessB = nameof(ThicknessB);
        public const string Weight = nameof(Weight);
        public const string DepthOfLower = nameof(DepthOfLower);
        public const string DepthOfUpper = nameof(DepthOfUpper);

        public const string RoundOfLower = nameof(RoundOfLower);
        public const string RoundOfUpper = nameof(RoundOfUpper);
        public const string StraightOfLower = nameof(StraightOfLower);
        public const string StraightOfUpper = nameof(StraightOfUpper);

        public const string Theta = nameof(Theta);
        public const string Deflection = nameof(Deflection);
        public const string DeflectionOfUpper = nameof(DeflectionOfUpper);
        public const string DeflectionOfLower = nameof(DeflectionOfLower);
        public const string Diameter = nameof(Diameter);
        public const string DiameterOfUpper = nameof(DiameterOfUpper);
        public const string DiameterOfLower = nameof(DiameterOfLower);
        public const string DiameterOutSide = nameof(DiameterOutSide);
        public const string DiameterInSide = nameof(DiameterInSide);
        public const string FlatRatio = nameof(FlatRatio);
        public const string Closed = nameof(Closed);
        public const string Count = nameof(Count);
        public const string Flat = nameof(Flat);

        public const string LeanAngle = nameof(LeanAngle); // 傾き

        public const string Length = nameof(Length);
        /// <summary>
        /// The numbered Length keys are fixed constants, not produced by an indexed helper, so
        /// there is no "Length(0)" form.
        /// </summary>
        public const string Length0 = nameof(Length0);
        public const string Length1 = nameof(Length1);
        public const string Length2 = nameof(Length2);
        public const string Length3 = nameof(Length3);
        public const string Swell = nameof(Swell);
        public const string OffsetOfYVector = nameof(OffsetOfYVector);
        public const string OffsetOfXVector = nameof(OffsetOfXVector);

        public const string CurveRadiusOfInside = nameof(CurveRadiusOfInside);
        public const string CurveRadiusOfOutside = nameof(CurveRadiusOfOutside);
        public const string IncircleDiameter = nameof(IncircleDiameter);
        public const string Corners = nameof(Corners);
        public const string IsBoth = nameof(IsBoth);
        public const string IsCrossLine = nameof(IsCrossLine);
        public const string IsInterimLine = nameof(IsInterimLine);
        public const string BreadthOfBeam = nameof(BreadthOfBeam);
        public const string BreadthOfWall = nameof(BreadthOfWall);
        public const string BackOfBeam = nameof(BackOfBeam);

        // 片引き
        public const string Breadth1 = nameof(Breadth1);
        public const string Breadth2 = nameof(Breadth2);
        public const string OffsetOfBreadth1 = nameof(OffsetOfBreadth1);
        public const string OffsetOfBreadth2 = nameof(OffsetOfBreadth2);
        public const string Back1 = nameof(Back1);
        public const string Back2 = nameof(Back2);

        public const string HaunchLength1 = nameof(HaunchLength1);
        public const string HaunchLength2 = nameof(HaunchLength2);
        public const string HaunchStraightLength1 = nameof(HaunchStraightLength1);
        public const string HaunchStraightLength2 = nameof(HaunchStraightLength2);
        public const string LevelHaunchLength1 = nameof(LevelHaunchLength1);
        public const string LevelHaunchLength2 = nameof(LevelHaunchLength2);


        public const string ThicknessOfWall = nameof(ThicknessOfWall);
        public const string ThicknessOfSlab = nameof(ThicknessOfSlab);
        public const string IntervalFromTop = nameof(IntervalFromTop);
        public const string IntervalFromBottom = nameof(IntervalFromBottom);

        public const string HaveBrokenLine = nameof(HaveBrokenLine);
        public const string BeamStyle = nameof(BeamStyle);
        public const string AngleOfLower = nameof(AngleOfLower);
        public const string AngleOfUpper = nameof(AngleOfUpper);
        public const string SizeOfCloud = nameof(SizeOfCloud);

        public const string ParametricX = nameof(ParametricX);
        public const string ParametricY = nameof(ParametricY);
        public const string ParametricZ = nameof(ParametricZ);
        public const string ParametricPointX = nameof(ParametricPointX);
        public const string ParametricPointY = nameof(ParametricPointY);
        public const string ParametricPointZ = nameof(ParametricPointZ);

        public const string SleeveType = nameof(SleeveType);
        public const string SleeveNumber = nameof(SleeveNumber);

        // ------------------------------- 属性値で使用するもの

        public const string Area = nameof(Area);
        public const string Volume = nameof(Volume);

        // ------------------------------- 部材の面描画選択
        public const string HideShapeOfLower = nameof(HideShapeOfLower);
        public const string HideShapeOfUpper = nameof(HideShapeOfUpper);
        public const string HideShapeOfFront = nameof(HideShapeOfFront);
        public const string HideShapeOfBack = nameof(HideShapeOfBack);
        public const string HideShapeOfLeft = nameof(HideShapeOfLeft);
        public const string HideShapeOfRight = nameof(HideShapeOfRight);

        public const string HideShapeOfSide = nameof(HideShapeOfSide);
        // topbottom/top/left/right/both
        public const string HideShapeOfSide0 = nameof(HideShapeOfSide0);
        public const string HideShapeOfSide1 = nameof(HideShapeOfSide1);
        public const string HideShapeOfSide2 = nameof(HideShapeOfSide2);

        /// <summary>
        /// HideLine0 to HideLine3 are fixed keys; no helper builds them from an index.
        /// </summary>
        public const string HideLine0 = nameof(HideLine0);
        public const string HideLine1 = nameof(HideLine1);
        public const string HideLine2 = nameof(HideLine2);
        public const string HideLine3 = nameof(HideLine3);

        public const string String = nameof(String);
        public const string StringFormat = nameof(StringFormat);
        public const string StringLine = nameof(StringLine);    // 使っていない

        public const string BaseAlignment = nameof(BaseAlignment);
        public const string AutoResize = nameof(AutoResize);
        public const string AutoResizeOfOffset = nameof(AutoResizeOfOffset);

        public const string TextType = nameof(TextType);

        public const string Lateral = nameof(Lateral);
        public const string Placement = nameof(Placement);

        public const string FontName = nameof(FontName);
        public const string Italic = nameof(Italic);
        public const string Bold = nameof(Bold);
        /// <summary>
        /// The Size key stores a length value for text, as the trailing note says. It is separate
        /// from FontSize below.
        /// </summary>
        public const string Size = nameof(Size);   // Length
        public const string ViewScale = nameof(ViewScale);
        public const string FontRatio = nameof(FontRatio);
        public const string CharVacancy = nameof(CharVacancy);
        public const string LineVacancy = nameof(LineVacancy);
        public const string HorizontalMargin = nameof(HorizontalMargin);
        public const string VerticalMargin = nameof(VerticalMargin);
        public const string Angle = nameof(Angle);
        public const string Decoration = nameof(Decoration);   // 使ってない
        public const string Background = nameof(Background);   // 使ってない
        public const string Billboard = nameof(Billboard);
        public const string HaveLine = nameof(HaveLine);
        public const string TextShowZero = nameof(TextShowZero);
        public const string TextCommaOff = nameof(TextCommaOff);
        public const string DecorationSize = nameof(DecorationSize); // 使ってない
        public const string TextReverse = nameof(TextReverse);

        // --------------------------------- 表示するもの

        public const string MeasureBaseAlignment = nameof(MeasureBaseAlignment);
        public const string PrefixString = nameof(PrefixString);
        public const string SuffixString = nameof(SuffixString);
        public const string TextLink = nameof(TextLink);
        public const string RouteInfomationLink = nameof(RouteInfomationLink);

        // -------------------------------- 表示するもの

        #region measure
        public const string MeasureTopPoint = nameof(MeasureTopPoint);
        public const string MeasureLeftPoint = nameof(MeasureLeftPoint);

        public const string MeasureRightPoint = nameof(MeasureRightPoint);
        public const string MeasureTextPoint = nameof(MeasureTextPoint);
        /// <summary>
        /// DragPoint0/1 and MeasurePoint0/1 are fixed pairs, unlike the open-ended indexed point
        /// helpers at the end of the class.
        /// </summary>
        public const string DragPoint0 = nameof(DragPoint0);
        public const string DragPoint1 = nameof(DragPoint1);
        public const string MeasurePoint0 = nameof(MeasurePoint0);
        public const string MeasurePoint1 = nameof(MeasurePoint1);
        public const string HideText = nameof(HideText);
        public const string Offset = nameof(Offset);
        /// <summary>
        /// OffsetPoint is also the base of get_OffsetPoints, so "OffsetPoint" and "OffsetPoint(0)"
        /// are different keys.
        /// </summary>
        public const string OffsetPoint = nameof(OffsetPoint);
        public const string Gap = nameof(Gap);
        public const string FixDragLengthS = nameof(FixDragLengthS);
        public const string FixDragLengthE = nameof(FixDragLengthE);
        public const string HideMeasure = nameof(HideMeasure);
        public const string DragLengthS = nameof(DragLengthS);
        public const string DragLengthE = nameof(DragLengthE);
        public const string HideDrag0 = nameof(HideDrag0);
        public const string HideDrag1 = nameof(HideDrag1);
        public const string TextDistanceX = nameof(TextDistanceX);
        public const string TextDistanceY = nameof(TextDistanceY);
        public const string TextLowerSide = nameof(TextLowerSide);
        public const string TextString = nameof(TextString);
        public const string TextPoint = nameof(TextPoint);
        #endregion

        public const string MeasureMiddlePoint = nameof(MeasureMiddlePoint);
        public const string DragLength0 = nameof(DragLength0);
        public const string DragLength1 = nameof(DragLength1);
        // ------------------------------ 表示するもの

        public const string ArrowType = nameof(ArrowType);
        public const string ArrowTypeS = nameof(ArrowTypeS);
        public const string ArrowTypeE = nameof(ArrowTypeE);
        public const string ArrowL = nameof(ArrowL);
        public const string ArrowW = nameof(ArrowW);
        public const string ArrowD = nameof(ArrowD);

        // -------------------------------- 表示するもの

        public const string Value = nameof(Value);
        public const string Manualed = nameof(Manualed);    // 名称を変更したか
        public const string Is3DType = nameof(Is3DType);    // 外観では使われていない(2010.08.24)
        public const string FontSize = nameof(FontSize);
        public const string DigitNumber = nameof(DigitNumber);
        public const string SweepAngle = nameof(SweepAngle);
        public const string ScaleModePaper = nameof(ScaleModePaper);
        public const string StandardScale = nameof(StandardScale);
        public const string WHMode = nameof(WHMode);
        public const string WHValue = nameof(WHValue);
        public const string WHWordwrap = nameof(WHWordwrap);
        public const string WHLineVacancy = nameof(WHLineVacancy);

        // --------------------------------- 記号類の特徴点

        public const string PartsCenterPoint = nameof(PartsCenterPoint);

        public const string Center = nameof(Center);
        /// <summary>
        /// CenterPoint is also the base of get_CenterPoints.
        /// </summary>
        public const string CenterPoint = nameof(CenterPoint);
        public const string CenterPointOfLower = nameof(CenterPointOfLower);
        public const string CenterPointOfUpper = nameof(CenterPointOfUpper);
        public const string CenterPointOfTop = nameof(CenterPointOfTop);
        public const string CenterPointOfBottom = nameof(CenterPointOfBottom);
        public const string CenterPointOfLeft = nameof(CenterPointOfLeft);
        public const string CenterPointOfRight = nameof(CenterPointOfRight);

        public const string CenterPointOfLower2 = nameof(CenterPointOfLower2);
        public const string CenterPointOfUpper2 = nameof(CenterPointOfUpper2);

        public const string CenterPointOfPassLower = nameof(CenterPointOfPassLower);
        public const string CenterPointOfPassUpper = nameof(CenterPointOfPassUpper);
        public const string CenterPointOfPass = nameof(CenterPointOfPass);

        public const string BasePoint = nameof(BasePoint);
        public const string BasePointA = nameof(BasePointA);

        public const string BasePointCenter = nameof(BasePointCenter);
        public const string BasePointC = nameof(BasePointC);

        public const string PlanBasePoint = nameof(PlanBasePoint);

        public const string StartPoint = nameof(StartPoint);
        /// <summary>
        /// MiddlePoint is the base for both get_MiddlePoints (parentheses) and
        /// get_RidgeMiddlePoints (brackets).
        /// </summary>
        public const string MiddlePoint = nameof(MiddlePoint);
        public const string EndPoint = nameof(EndPoint);

        public const string FocusPoint = nameof(FocusPoint);

        public const string DeflectionPoint = nameof(DeflectionPoint);

        public const string CrossPoint = nameof(CrossPoint);

        public const string EdgePoint = nameof(EdgePoint);

        public const string ReplacementTextPoint = nameof(ReplacementTextPoint); // 文字列置換文字列の挿入点

        public const string LevelHaunchPoint1 = nameof(LevelHaunchPoint1);
        public const string LevelHaunchPoint2 = nameof(LevelHaunchPoint2);
        public const string HaunchStraightPoint1 = nameof(HaunchStraightPoint1);
        public const string HaunchStraightPoint2 = nameof(HaunchStraightPoint2);

        //　面描画の頂点
        public const string LeftBottomPoint = nameof(LeftBottomPoint);
        public const string LeftTopPoint = nameof(LeftTopPoint);
        public const string RightBottomPoint = nameof(RightBottomPoint);
        public const string RightTopPoint = nameof(RightTopPoint);
        public const string LeftBottomPointOfFace = nameof(LeftBottomPointOfFace);
        public const string LeftTopPointOfFace = nameof(LeftTopPointOfFace);
        public const string RightBottomPointOfFace = nameof(RightBottomPointOfFace);
        public const string RightTopPointOfFace = nameof(RightTopPointOfFace);
        public const string LeftBottomPointOfFaceLower = nameof(LeftBottomPointOfFaceLower);
        public const string LeftTopPointOfFaceUpper = nameof(LeftTopPointOfFaceUpper);
        public const string RightBottomPointOfFaceLower = nameof(RightBottomPointOfFaceLower);
        public const string RightTopPointOfFaceUpper = nameof(RightTopPointOfFaceUpper);

        public const string LeftBottomPointOfBoxLower = nameof(LeftBottomPointOfBoxLower);
        public const string LeftTopPointOfBoxLower = nameof(LeftTopPointOfBoxLower);
        public const string RightBottomPointOfBoxLower = nameof(RightBottomPointOfBoxLower);
        public const string RightTopPointOfBoxLower = nameof(RightTopPointOfBoxLower);

        public const string LeftBottomPointOfBoxUpper = nameof(LeftBottomPointOfBoxUpper);
        public const string LeftTopPointOfBoxUpper = nameof(LeftTopPointOfBoxUpper);
        public const string RightBottomPointOfBoxUpper = nameof(RightBottomPointOfBoxUpper);
        public const string RightTopPointOfBoxUpper = nameof(RightTopPointOfBoxUpper);

        public const string LeftPointOfBoxRight = nameof(LeftPointOfBoxRight);
        public const string RightPointOfBoxRight = nameof(RightPointOfBoxRight);
        public const string LeftPointOfBoxLeft = nameof(LeftPointOfBoxLeft);
        public const string RightPointOfBoxLeft = nameof(RightPointOfBoxLeft);

        public const string LeftBottomPointOfBox = nameof(LeftBottomPointOfBox);
        public const string LeftTopPointOfBox = nameof(LeftTopPointOfBox);
        public const string RightBottomPointOfBox = nameof(RightBottomPointOfBox);
        public const string RightTopPointOfBox = nameof(RightTopPointOfBox);

        public const string LeftBottomPointOfHoodUpper = nameof(LeftBottomPointOfHoodUpper);
        public const string LeftTopPointOfHoodUpper = nameof(LeftTopPointOfHoodUpper);
        public const string RightBottomPointOfHoodUpper = nameof(RightBottomPointOfHoodUpper);
        public const string RightTopPointOfHoodUpper = nameof(RightTopPointOfHoodUpper);

        public const string LeftBottomPointOfHoodLower = nameof(LeftBottomPointOfHoodLower);
        public const string LeftTopPointOfHoodLower = nameof(LeftTopPointOfHoodLower);
        public const string RightBottomPointOfHoodLower = nameof(RightBottomPointOfHoodLower);
        public const string RightTopPointOfHoodLower = nameof(RightTopPointOfHoodLower);

        public const string LeftBottomPointOfLower = nameof(LeftBottomPointOfLower);
        public const string LeftTopPointOfLower = nameof(LeftTopPointOfLower);
        public const string RightBottomPointOfLower = nameof(RightBottomPointOfLower);
        public const string RightTopPointOfLower = nameof(RightTopPointOfLower);
        public const string LeftCenterPointOfLower = nameof(LeftCenterPointOfLower);
        public const string RightCenterPointOfLower = nameof(RightCenterPointOfLower);

        public const string LeftBottomPointOfUpper = nameof(LeftBottomPointOfUpper);
        public const string LeftTopPointOfUpper = nameof(LeftTopPointOfUpper);
        public const string RightBottomPointOfUpper = nameof(RightBottomPointOfUpper);
        public const string RightTopPointOfUpper = nameof(RightTopPointOfUpper);
        public const string LeftCenterPointOfUpper = nameof(LeftCenterPointOfUpper);
        public const string RightCenterPointOfUpper = nameof(RightCenterPointOfUpper);

        public const string LeftBottomPointOfLower1 = nameof(LeftBottomPointOfLower1);
        public const string LeftTopPointOfLower1 = nameof(LeftTopPointOfLower1);
        public const string RightBottomPointOfLower1 = nameof(RightBottomPointOfLower1);
        public const string RightTopPointOfLower1 = nameof(RightTopPointOfLower1);
        public const string LeftCenterPointOfLower1 = nameof(LeftCenterPointOfLower1);
        public const string RightCenterPointOfLower1 = nameof(RightCenterPointOfLower1);

        public const string LeftBottomPointOfUpper1 = nameof(LeftBottomPointOfUpper1);
        public const string LeftTopPointOfUpper1 = nameof(LeftTopPointOfUpper1);
        public const string RightBottomPointOfUpper1 = nameof(RightBottomPointOfUpper1);
        public const string RightTopPointOfUpper1 = nameof(RightTopPointOfUpper1);
        public const string LeftCenterPointOfUpper1 = nameof(LeftCenterPointOfUpper1);
        public const string RightCenterPointOfUpper1 = nameof(RightCenterPointOfUpper1);

        public const string LeftBottomPointOfLower2 = nameof(LeftBottomPointOfLower2);
        public const string LeftTopPointOfLower2 = nameof(LeftTopPointOfLower2);
        public const string RightBottomPointOfLower2 = nameof(RightBottomPointOfLower2);
        public const string RightTopPointOfLower2 = nameof(RightTopPointOfLower2);
        public const string LeftCenterPointOfLower2 = nameof(LeftCenterPointOfLower2);
        public const string RightCenterPointOfLower2 = nameof(RightCenterPointOfLower2);

        public const string LeftBottomPointOfUpper2 = nameof(LeftBottomPointOfUpper2);
        public const string LeftTopPointOfUpper2 = nameof(LeftTopPointOfUpper2);
        public const string RightBottomPointOfUpper2 = nameof(RightBottomPointOfUpper2);
        public const string RightTopPointOfUpper2 = nameof(RightTopPointOfUpper2);
        public const string LeftCenterPointOfUpper2 = nameof(LeftCenterPointOfUpper2);
        public const string RightCenterPointOfUpper2 = nameof(RightCenterPointOfUpper2);

        public const string LeftBottomPointOfCenter = nameof(LeftBottomPointOfCenter);
        public const string LeftTopPointOfCenter = nameof(LeftTopPointOfCenter);
        public const string RightBottomPointOfCenter = nameof(RightBottomPointOfCenter);
        public const string RightTopPointOfCenter = nameof(RightTopPointOfCenter);
        public const string LeftCenterPointOfCenter = nameof(LeftCenterPointOfCenter);
        public const string RightCenterPointOfCenter = nameof(RightCenterPointOfCenter);

        public const string LeftBottomPointOfBar = nameof(LeftBottomPointOfBar);
        public const string LeftTopPointOfBar = nameof(LeftTopPointOfBar);
        public const string RightBottomPointOfBar = nameof(RightBottomPointOfBar);
        public const string RightTopPointOfBar = nameof(RightTopPointOfBar);

        public const string LeftBottomPointOfPassLower = nameof(LeftBottomPointOfPassLower);
        public const string LeftTopPointOfPassLower = nameof(LeftTopPointOfPassLower);
        public const string RightBottomPointOfPassLower = nameof(RightBottomPointOfPassLower);
        public const string RightTopPointOfPassLower = nameof(RightTopPointOfPassLower);

        public const string LeftBottomPointOfPassUpper = nameof(LeftBottomPointOfPassUpper);
        public const string LeftTopPointOfPassUpper = nameof(LeftTopPointOfPassUpper);
        public const string RightBottomPointOfPassUpper = nameof(RightBottomPointOfPassUpper);
        public const string RightTopPointOfPassUpper = nameof(RightTopPointOfPassUpper);

        public const string LeftBottomPointOfBend = nameof(LeftBottomPointOfBend);
        public const string LeftTopPointOfBend = nameof(LeftTopPointOfBend);
        public const string RightBottomPointOfBend = nameof(RightBottomPointOfBend);
        public const string RightTopPointOfBend = nameof(RightTopPointOfBend);

        public const string CenterPointOfBoxUpper = nameof(CenterPointOfBoxUpper);
        public const string CenterPointOfBoxLower = nameof(CenterPointOfBoxLower);
        public const string CenterPointOfBoxFront = nameof(CenterPointOfBoxFront);
        public const string CenterPointOfBoxLeft = nameof(CenterPointOfBoxLeft);
        public const string CenterPointOfBoxBack = nameof(CenterPointOfBoxBack);
        public const string CenterPointOfBoxRight = nameof(CenterPointOfBoxRight);

        public const string CenterPointOfBarUpper = nameof(CenterPointOfBarUpper);
        public const string CenterPointOfBarLower = nameof(CenterPointOfBarLower);
        public const string CenterPointOfBarFront = nameof(CenterPointOfBarFront);
        public const string CenterPointOfBarBack = nameof(CenterPointOfBarBack);
        public const string CenterPointOfBarRight = nameof(CenterPointOfBarRight);

        public const string LeftTopFlangePoint = nameof(LeftTopFlangePoint);           //　左上フランジ部位置
        public const string RightTopFlangePoint = nameof(RightTopFlangePoint);          // 右上フランジ部位置
        public const string RightBottomFlangePoint = nameof(RightBottomFlangePoint);     // 　右下フランジ部位
        public const string LeftBottomFlangePoint = nameof(LeftBottomFlangePoint);      // 　左下フランジ部位

        public const string TopFlangePoint = nameof(TopFlangePoint);               // 上フランジ部位置頂点
        public const string LeftFlangePoint = nameof(LeftFlangePoint);              // 左フランジ部位等価支点位置　　　・　　　左端頂点を参照しているところと同じ
        public const string BottomFlangePoint = nameof(BottomFlangePoint);            // 下フランジ部位置頂点
        public const string RightFlangePoint = nameof(RightFlangePoint);             // 右フランジ部位置頂点

        // TopEdgeFlangePointの代わり
        public const string TopEdgePoint = nameof(TopEdgePoint);               // 上エッジ幅方向中心線位置
        public const string LeftEdgePoint = nameof(LeftEdgePoint);              // 左エッジ幅方向中心線位置
        public const string BottomEdgePoint = nameof(BottomEdgePoint);            // 下エッジ幅方括動中心線位置
        public const string RightEdgePoint = nameof(RightEdgePoint);             // 右フランジエッジ幅方向中心線位置

        // tempFlange3pointの代わり
        public const string BumpLeftTopFlangePoint = nameof(BumpLeftTopFlangePoint);      // 左下フランジバンプ付く位置
        public const string BumpRightTopFlangePoint = nameof(BumpRightTopFlangePoint);     // 右上フランジバンプ付く位置
        public const string BumpRightBottomFlangePoint = nameof(BumpRightBottomFlangePoint);  // 右下フランジバンプ付く位置
        public const string BumpLeftBottomFlangePoint = nameof(BumpLeftBottomFlangePoint);   // 左上フランジバンプ付く位置

        // tempFlange3pointの代わり
        public const string BumpLeftTopEdgePoint = nameof(BumpLeftTopEdgePoint);       // 左下エッジバンプ付く位置
        public const string BumpRightTopEdgePoint = nameof(BumpRightTopEdgePoint);      // 右上エッジバンプ付く位置
        public const string BumpRightBottomEdgePoint = nameof(BumpRightBottomEdgePoint);   // 右下エッジバンプ付く位置
        public const string BumpLeftBottomEdgePoint = nameof(BumpLeftBottomEdgePoint);    // 左上エッジバンプ付く位置

        // 外部モジュール対象
        public const string BumpOnLineTop = nameof(BumpOnLineTop);    // 上バンプ線
        public const string BumpOnLineLeft = nameof(BumpOnLineLeft);   // 左バンプ線
        public const string BumpOnLineBottom = nameof(BumpOnLineBottom); // 下バンプ線
        public const string BumpOnLineRight = nameof(BumpOnLineRight);  // 右バンプ線



        public const string LipRightPointOfLower = nameof(LipRightPointOfLower);       // 下芯材椀の右の位置
        public const string LipLeftPointOfLower = nameof(LipLeftPointOfLower);        // 下芯材椀の左の位置
        public const string LipRightPointOfUpper = nameof(LipRightPointOfUpper);       // 上芯材椀の右の位置
        public const string LipLeftPointOfUpper = nameof(LipLeftPointOfUpper);        // 上芯材椀の左の位置

        public const string LipOnLineFlange1LeftIn = nameof(LipOnLineFlange1LeftIn);        // 下椀芯材1の左上
        public const string LipOnLineFlange1LeftLowerIn = nameof(LipOnLineFlange1LeftLowerIn);   // 下椀芯材1の左下 
        public const string LipOnLineFlange1In = nameof(LipOnLineFlange1In);             // 下椀―芯材1下線の右の位置
        public const string LipOnLineFlange1RightIn = nameof(LipOnLineFlange1RightIn);        // 下椀芯材1の右上
        public const string LipOnLineFlange1RightLowerIn = nameof(LipOnLineFlange1RightLowerIn);   // 下椀芯材1の右上

        public const string LipOnLineFlange1Out = nameof(LipOnLineFlange1Out);            // 下椀芯材1の下中心線位置
        public const string LipOnLineFlange1LeftOut = nameof(LipOnLineFlange1LeftOut);        // 下椀材芯材1の左下
        public const string LipOnLineFlange1RightOut = nameof(LipOnLineFlange1RightOut);       // 下椀芯材1の右下

        public const string LipOnLineFlange2LeftIn = nameof(LipOnLineFlange2LeftIn);        // 上側下椀芯材の左下
        public const string LipOnLineFlange2LeftUpperIn = nameof(LipOnLineFlange2LeftUpperIn);   // 上側下椀芯材の左上

        public const string LipOnLineFlange2In = nameof(LipOnLineFlange2In);             // 上側椀芯材2の位置
        public const string LipOnLineFlange2RightIn = nameof(LipOnLineFlange2RightIn);        // 上側椀芯材の右下
        public const string LipOnLineFlange2RightUpperIn = nameof(LipOnLineFlange2RightUpperIn); // 上側椀芯材の右上

        public const string LipOnLineFlange2Out = nameof(LipOnLineFlange2Out);            // 上側椀芯材下線の中心線位置
        public const string LipOnLineFlange2LeftOut = nameof(LipOnLineFlange2LeftOut);        // 上側下椀芯材の左下
        public const string LipOnLineFlange2RightOut = nameof(LipOnLineFlange2RightOut);       // 上側椀芯材の右下


        // tempGusset3pointの代わり
        public const string RightPoint = nameof(RightPoint);
        public const string TopPoint = nameof(TopPoint);
        public const string LeftPoint = nameof(LeftPoint);
        public const string BottomPoint = nameof(BottomPoint);
        public const string RightPointOfUpper = nameof(RightPointOfUpper);
        public const string TopPointOfUpper = nameof(TopPointOfUpper);
        public const string LeftPointOfUpper = nameof(LeftPointOfUpper);
        public const string BottomPointOfUpper = nameof(BottomPointOfUpper);
        public const string RightPointOfLower = nameof(RightPointOfLower);
        public const string TopPointOfLower = nameof(TopPointOfLower);
        public const string LeftPointOfLower = nameof(LeftPointOfLower);
        public const string BottomPointOfLower = nameof(BottomPointOfLower);

        public const string RightPointOfUpper2 = nameof(RightPointOfUpper2);
        public const string TopPointOfUpper2 = nameof(TopPointOfUpper2);
        public const string LeftPointOfUpper2 = nameof(LeftPointOfUpper2);
        public const string BottomPointOfUpper2 = nameof(BottomPointOfUpper2);
        public const string RightPointOfLower2 = nameof(RightPointOfLower2);
        public const string TopPointOfLower2 = nameof(TopPointOfLower2);
        public const string LeftPointOfLower2 = nameof(LeftPointOfLower2);
        public const string BottomPointOfLower2 = nameof(BottomPointOfLower2);

        public const string BottomPointOfPass = nameof(BottomPointOfPass);
        public const string LeftPointOfPass = nameof(LeftPointOfPass);
        public const string TopPointOfPass = nameof(TopPointOfPass);
        public const string RightPointOfPass = nameof(RightPointOfPass);

        public const string RightPointOfPassUpper = nameof(RightPointOfPassUpper);       // 上側納まりの右の位置
        public const string TopPointOfPassUpper = nameof(TopPointOfPassUpper);          // 上側納まりの上の位置
        public const string LeftPointOfPassUpper = nameof(LeftPointOfPassUpper);        // 上側納まりの左の位置
        public const string BottomPointOfPassUpper = nameof(BottomPointOfPassUpper);       // 上側納まりの下の位置

        public const string RightPointOfPassLower = nameof(RightPointOfPassLower);       // 下側納まりの右の位置
        public const string TopPointOfPassLower = nameof(TopPointOfPassLower);          // 下側納まりの上の位置
        public const string LeftPointOfPassLower = nameof(LeftPointOfPassLower);        // 下側納まりの左の位置
        public const string BottomPointOfPassLower = nameof(BottomPointOfPassLower);       // 下側納まりの下の位置

        public const string RightPointOfCenter = nameof(RightPointOfCenter);   //中心位置の右等価支点
        public const string TopPointOfCenter = nameof(TopPointOfCenter);      //　中心位置の上等価支点
        public const string LeftPointOfCenter = nameof(LeftPointOfCenter);    //　中心位置の左等価支点
        public const string BottomPointOfCenter = nameof(BottomPointOfCenter); //　中心位置の下等価支点

        public const string LeftBottomPointOfPass = nameof(LeftBottomPointOfPass);
        public const string LeftTopPointOfPass = nameof(LeftTopPointOfPass);
        public const string RightBottomPointOfPass = nameof(RightBottomPointOfPass);
        public const string RightTopPointOfPass = nameof(RightTopPointOfPass);

        public const string LeftPointOfBend = nameof(LeftPointOfBend);
        public const string RightPointOfBend = nameof(RightPointOfBend);
        public const string CenterPointOfArc = nameof(CenterPointOfArc);

        // parametric rohof
        public const string LeftHeightPointOfUpper = nameof(LeftHeightPointOfUpper);
        public const string RightHeightPointOfUpper = nameof(RightHeightPointOfUpper);
        public const string CenterOffsetPointOfUpper = nameof(CenterOffsetPointOfUpper);

        // Opening
        public const string OpeningCenter = nameof(OpeningCenter);
        public const string OpeningCenterPointOfUpper = nameof(OpeningCenterPointOfUpper);
        public const string OpeningCenterPointOfLower = nameof(OpeningCenterPointOfLower);
        public const string OpeningCenterPointOfTopFace = nameof(OpeningCenterPointOfTopFace);
        public const string OpeningCenterPointOfBottomFace = nameof(OpeningCenterPointOfBottomFace);
        public const string OpeningCenterOfUpper = nameof(OpeningCenterOfUpper);
        public const string OpeningCenterOfLower = nameof(OpeningCenterOfLower);
        public const string OpeningCenterOfTopFace = nameof(OpeningCenterOfTopFace);
        public const string OpeningCenterOfBottomFace = nameof(OpeningCenterOfBottomFace);

        //　パイプのエルボーで利用するもの
        public const string RightPointOfUpperCircle = nameof(RightPointOfUpperCircle);
        public const string TopPointOfUpperCircle = nameof(TopPointOfUpperCircle);
        public const string LeftPointOfUpperCircle = nameof(LeftPointOfUpperCircle);
        public const string BottomPointOfUpperCircle = nameof(BottomPointOfUpperCircle);

        public const string RightPointOfLowerCircle = nameof(RightPointOfLowerCircle);
        public const string TopPointOfLowerCircle = nameof(TopPointOfLowerCircle);
        public const string LeftPointOfLowerCircle = nameof(LeftPointOfLowerCircle);
        public const string BottomPointOfLowerCircle = nameof(BottomPointOfLowerCircle);

        /// <summary>
        /// PassPoint and the PassCenterPoint keys below are the bases for the indexed pass-point
        /// helpers.
        /// </summary>
        public const string PassPoint = nameof(PassPoint);    // 幅方向中心線の点
        public const string SymbolPassPoint = nameof(SymbolPassPoint);
        public const string PassCenterPoint = nameof(PassCenterPoint);
        public const string PassCenterPointOfUpper = nameof(PassCenterPointOfUpper);
        public const string PassCenterPointOfLower = nameof(PassCenterPointOfLower);
        public const string PassPointOfUpper = nameof(PassPointOfUpper);
        public const string PassPointOfLower = nameof(PassPointOfLower);

        public const string OpeningPassPoint = nameof(OpeningPassPoint);
        public const string OpeningPassPointOfUpper = nameof(OpeningPassPointOfUpper);
        public const string OpeningPassPointOfLower = nameof(OpeningPassPointOfLower);
        public const string OpeningPassPointOfTopFace = nameof(OpeningPassPointOfTopFace);
        public const string OpeningPassPointOfBottomFace = nameof(OpeningPassPointOfBottomFace);

        /// <summary>
        /// RidgePoint is the base of get_RidgePoints, whose keys carry both an index and an angle.
        /// </summary>
        public const string RidgePoint = nameof(RidgePoint);
        public const string ArticleMark = nameof(ArticleMark);

        /// <summary>
        /// OnLine is the base of get_OnLines; OnLine itself stays a distinct key from any indexed
        /// form.
        /// </summary>
        public const string OnLine = nameof(OnLine);
        public const string OnSingleLine1 = nameof(OnSingleLine1);
        public const string OnSingleLine2 = nameof(OnSingleLine2);
        public const string OnLineOfLower = nameof(OnLineOfLower);
        public const string OnLineOfUpper = nameof(OnLineOfUpper);
        public const string OnLineCenterOfLower = nameof(OnLineCenterOfLower);
        public const string OnLineCenterOfUpper = nameof(OnLineCenterOfUpper);

        public const string OnLineOpening = nameof(OnLineOpening);
        public const string OnLineOpeningOfLower = nameof(OnLineOpeningOfLower);
        public const string OnLineOpeningOfUpper = nameof(OnLineOpeningOfUpper);
        public const string OnLineOpeningOfTopFace = nameof(OnLineOpeningOfTopFace);
        public const string OnLineOpeningOfBottomFace = nameof(OnLineOpeningOfBottomFace);

        public const string OnLineTop = nameof(OnLineTop);
        public const string OnLineLeft = nameof(OnLineLeft);
        public const string OnLineBottom = nameof(OnLineBottom);
        public const string OnLineRight = nameof(OnLineRight);

        public const string OnLineTopOfLower = nameof(OnLineTopOfLower);
        public const string OnLineLeftOfLower = nameof(OnLineLeftOfLower);
        public const string OnLineBottomOfLower = nameof(OnLineBottomOfLower);
        public const string OnLineRightOfLower = nameof(OnLineRightOfLower);

        public const string OnLineTopOfUpper = nameof(OnLineTopOfUpper);
        public const string OnLineLeftOfUpper = nameof(OnLineLeftOfUpper);
        public const string OnLineBottomOfUpper = nameof(OnLineBottomOfUpper);
        public const string OnLineRightOfUpper = nameof(OnLineRightOfUpper);

        public const string OnLineTopOfLowerIn = nameof(OnLineTopOfLowerIn);
        public const string OnLineLeftOfLowerIn = nameof(OnLineLeftOfLowerIn);
        public const string OnLineBottomOfLowerIn = nameof(OnLineBottomOfLowerIn);
        public const string OnLineRightOfLowerIn = nameof(OnLineRightOfLowerIn);

        public const string OnLineTopOfUpperIn = nameof(OnLineTopOfUpperIn);
        public const string OnLineLeftOfUpperIn = nameof(OnLineLeftOfUpperIn);
        public const string OnLineBottomOfUpperIn = nameof(OnLineBottomOfUpperIn);
        public const string OnLineRightOfUpperIn = nameof(OnLineRightOfUpperIn);

        public const string OnLineCenterOfUpperB = nameof(OnLineCenterOfUpperB);
        public const string OnLineCenterOfUpperT = nameof(OnLineCenterOfUpperT);
        public const string OnLineCenterOfLowerB = nameof(OnLineCenterOfLowerB);
        public const string OnLineCenterOfLowerT = nameof(OnLineCenterOfLowerT);

        public const string OnLineLeftOfMiddleBottom = nameof(OnLineLeftOfMiddleBottom);
        public const string OnLineLeftOfMiddleBottomIn = nameof(OnLineLeftOfMiddleBottomIn);
        public const string OnLineLeftOfMiddleTop = nameof(OnLineLeftOfMiddleTop);
        public const string OnLineLeftOfMiddleTopIn = nameof(OnLineLeftOfMiddleTopIn);
        public const string OnLineRightOfMiddleBottom = nameof(OnLineRightOfMiddleBottom);
        public const string OnLineRightOfMiddleBottomIn = nameof(OnLineRightOfMiddleBottomIn);
        public const string OnLineRightOfMiddleTop = nameof(OnLineRightOfMiddleTop);
        public const string OnLineRightOfMiddleTopIn = nameof(OnLineRightOfMiddleTopIn);

        public const string OnLineLeftOfMiddleCenterB = nameof(OnLineLeftOfMiddleCenterB);
        public const string OnLineLeftOfMiddleCenterT = nameof(OnLineLeftOfMiddleCenterT);
        public const string OnLineRightOfMiddleCenterB = nameof(OnLineRightOfMiddleCenterB);
        public const string OnLineRightOfMiddleCenterT = nameof(OnLineRightOfMiddleCenterT);

        public const string OnLineLeftBottom = nameof(OnLineLeftBottom);
        public const string OnLineLeftTop = nameof(OnLineLeftTop);
        public const string OnLineRightBottom = nameof(OnLineRightBottom);
        public const string OnLineRightTop = nameof(OnLineRightTop);

        public const string OnLineLeftCenter = nameof(OnLineLeftCenter);
        public const string OnLineRightCenter = nameof(OnLineRightCenter);
        public const string OnLineTopCenter = nameof(OnLineTopCenter);
        public const string OnLineBottomCenter = nameof(OnLineBottomCenter);

        public const string OnLineLeftCenter1 = nameof(OnLineLeftCenter1);
        public const string OnLineRightCenter1 = nameof(OnLineRightCenter1);
        public const string OnLineLeftCenter2 = nameof(OnLineLeftCenter2);
        public const string OnLineRightCenter2 = nameof(OnLineRightCenter2);

        public const string OnLineLeftBottomIn = nameof(OnLineLeftBottomIn);
        public const string OnLineLeftTopIn = nameof(OnLineLeftTopIn);
        public const string OnLineRightBottomIn = nameof(OnLineRightBottomIn);
        public const string OnLineRightTopIn = nameof(OnLineRightTopIn);

        public const string OnLineCenterOfLowerR = nameof(OnLineCenterOfLowerR);
        public const string OnLineCenterOfLowerL = nameof(OnLineCenterOfLowerL);
        public const string OnLineCenterOfUpperR = nameof(OnLineCenterOfUpperR);
        public const string OnLineCenterOfUpperL = nameof(OnLineCenterOfUpperL);

        public const string OnLineTopCenterR = nameof(OnLineTopCenterR);
        public const string OnLineTopCenterL = nameof(OnLineTopCenterL);
        public const string OnLineBottomCenterR = nameof(OnLineBottomCenterR);
        public const string OnLineBottomCenterL = nameof(OnLineBottomCenterL);

        public const string OnLineRidge = nameof(OnLineRidge);
        public const string OnXline = nameof(OnXline);

        public const string OnLineTopOfBend = nameof(OnLineTopOfBend);
        public const string OnLineLeftOfBend = nameof(OnLineLeftOfBend);
        public const string OnLineBottomOfBend = nameof(OnLineBottomOfBend);
        public const string OnLineRightOfBend = nameof(OnLineRightOfBend);

        public const string OnLineTop1 = nameof(OnLineTop1);
        public const string OnLineTop2 = nameof(OnLineTop2);
        public const string OnLineBottom1 = nameof(OnLineBottom1);
        public const string OnLineBottom2 = nameof(OnLineBottom2);

        public const string OnLineTop1OfUpper = nameof(OnLineTop1OfUpper);
        public const string OnLineTop2OfUpper = nameof(OnLineTop2OfUpper);
        public const string OnLineBottom1OfUpper = nameof(OnLineBottom1OfUpper);
        public const string OnLineBottom2OfUpper = nameof(OnLineBottom2OfUpper);

        public const string OnFace = nameof(OnFace);

        public const string OnLineRightTopUpperToLower = nameof(OnLineRightTopUpperToLower);
        public const string OnLineLeftTopUpperToLower = nameof(OnLineLeftTopUpperToLower);
        public const string OnLineLeftBottomUpperToLower = nameof(OnLineLeftBottomUpperToLower);
        public const string OnLineRightBottomUpperToLower = nameof(OnLineRightBottomUpperToLower);

        public const string PrimitivePoint = nameof(PrimitivePoint);

        public const string AllHangBandPoint = nameof(AllHangBandPoint);
        public const string CenterHangBandPoint = nameof(CenterHangBandPoint);
        public const string BaseHangBandPoint = nameof(BaseHangBandPoint);
        public const string LeftHangBandPoint = nameof(LeftHangBandPoint);
        public const string RightHangBandPoint = nameof(RightHangBandPoint);

        public const string AllHangerPoint = nameof(AllHangerPoint);
        public const string BaseHangerPoint = nameof(BaseHangerPoint);
        public const string LeftHangerPoint = nameof(LeftHangerPoint);
        public const string RightHangerPoint = nameof(RightHangerPoint);
        public const string LeftClamperHangerPoint = nameof(LeftClamperHangerPoint);
        public const string RightClamperHangerPoint = nameof(RightClamperHangerPoint);

        public const string CutLeftOfLower = nameof(CutLeftOfLower);
        public const string CutLeftOfUpper = nameof(CutLeftOfUpper);
        public const string CutLeftOfMiddle = nameof(CutLeftOfMiddle);
        public const string CutRightOfLower = nameof(CutRightOfLower);
        public const string CutRightOfUpper = nameof(CutRightOfUpper);
        public const string CutRightOfMiddle = nameof(CutRightOfMiddle);

        public const string CutAngleLeftLower = nameof(CutAngleLeftLower);
        public const string CutAngleLeftUpper = nameof(CutAngleLeftUpper);
        public const string CutAngleLeftTop = nameof(CutAngleLeftTop);
        public const string CutAngleLeftBottom = nameof(CutAngleLeftBottom);
        public const string CutAngleRightLower = nameof(CutAngleRightLower);
        public const string CutAngleRightUpper = nameof(CutAngleRightUpper);
        public const string CutAngleRightTop = nameof(CutAngleRightTop);
        public const string CutAngleRightBottom = nameof(CutAngleRightBottom);

        /// <summary>
        /// InterferenceTaget is the base of get_InterferenceTagets. Its spelling forms part of
        /// every derived key.
        /// </summary>
        public const string InterferenceTaget = nameof(InterferenceTaget);
        public const string InterferenceNo = nameof(InterferenceNo);
        public const string InterferenceAmountPlus = nameof(InterferenceAmountPlus);
        public const string InterferenceAmountMinus = nameof(InterferenceAmountMinus);
        public const string InterferenceTarget1Layer = nameof(InterferenceTarget1Layer);
        public const string InterferenceTarget1LayerFull = nameof(InterferenceTarget1LayerFull);
        public const string InterferenceTarget1Name = nameof(InterferenceTarget1Name);
        public const string InterferenceTarget2LayerFull = nameof(InterferenceTarget2LayerFull);
        public const string InterferenceTarget2Layer = nameof(InterferenceTarget2Layer);
        public const string InterferenceTarget2Name = nameof(InterferenceTarget2Name);
        public const string InterferenceXPoint = nameof(InterferenceXPoint);
        public const string InterferenceYPoint = nameof(InterferenceYPoint);
        public const string InterferenceZPoint = nameof(InterferenceZPoint);

        /// <summary>
        /// The linked-point keys are the bases for the get_PassLinked and get_OnLinked helpers.
        /// </summary>
        public const string StartLinkedPoint = nameof(StartLinkedPoint);
        public const string EndLinkedPoint = nameof(EndLinkedPoint);
        public const string PassLinkedCenterPoint = nameof(PassLinkedCenterPoint);
        public const string PassLinkedPoint = nameof(PassLinkedPoint);
        public const string OnLinkedLine = nameof(OnLinkedLine);
        public const string OnLinkedBezier = nameof(OnLinkedBezier);

        /// <summary>
        /// Indexed keys append the index in parentheses to the base key, so index 3 gives
        /// "OffsetPoint(3)". No range check is made: a negative index simply yields
        /// "OffsetPoint(-1)".
        /// </summary>
        public static string get_OffsetPoints(int index) => $"{OffsetPoint}({index})";
        /// <summary>
        /// The two-index form nests a second parenthesised index: (2, 5) gives "PassPoint(2)(5)".
        /// It never equals the one-index key "PassPoint(2)", so both families can coexist on one
        /// shape.
        /// </summary>
        public static string get_PassPoints(int index0, int index1) => $"{PassPoint}({index0})({index1})";
        /// <summary>
        /// Single index: 4 gives "PassPoint(4)".
        /// </summary>
        public static string get_PassPoints(int index) => $"{PassPoint}({index})";
        /// <summary>
        /// Uses parentheses, so 2 gives "MiddlePoint(2)". Compare get_RidgeMiddlePoints, which
        /// shares the same base key but brackets the value.
        /// </summary>
        public static string get_MiddlePoints(int index) => $"{MiddlePoint}({index})";
        /// <summary>
        /// (0, 1) gives "CenterPoint(0)(1)". This helper has no single-index overload.
        /// </summary>
        public static string get_CenterPoints(int index0, int index1) => $"{CenterPoint}({index0})({index1})";
        /// <summary>
        /// (1, 0) gives "PassCenterPoint(1)(0)", which is distinct from the single-index
        /// "PassCenterPoint(1)".
        /// </summary>
        public static string get_PassCenterPoints(int index0, int index1) => $"{PassCenterPoint}({index0})({index1})";
        public static string get_PassCenterPoints(int index) => $"{PassCenterPoint}({index})";

        /// <summary>
        /// 0 gives "PassPointOfLower(0)". The Lower and Upper variants differ only in their base
        /// key.
        /// </summary>
        public static string get_PassPointsOfLower(int index) => $"{PassPointOfLower}({index})";
        public static string get_PassCenterPointsOfLower(int index) => $"{PassCenterPointOfLower}({index})";
        public static string get_PassPointsOfUpper(int index) => $"{PassPointOfUpper}({index})";
        public static string get_PassCenterPointsOfUpper(int index) => $"{PassCenterPointOfUpper}({index})";

        /// <summary>
        /// The opening helpers take two indices: (1, 2) gives "OpeningCenterPointOfUpper(1)(2)".
        /// </summary>
        public static string get_OpeningCenterPointsOfUpper(int index0, int index1) => $"{OpeningCenterPointOfUpper}({index0})({index1})";
        public static string get_OpeningCenterPointsOfLower(int index0, int index1) => $"{OpeningCenterPointOfLower}({index0})({index1})";
        public static string get_OpeningCenterPointsOfTopFace(int index0, int index1) => $"{OpeningCenterPointOfTopFace}({index0})({index1})";
        public static string get_OpeningCenterPointsOfBottomFace(int index0, int index1) => $"{OpeningCenterPointOfBottomFace}({index0})({index1})";

        /// <summary>
        /// Single index: 0 gives "OpeningCenterOfLower(0)".
        /// </summary>
        public static string get_OpeningCentersOfLower(int index) => $"{OpeningCenterOfLower}({index})";
        public static string get_OpeningCentersOfUpper(int index) => $"{OpeningCenterOfUpper}({index})";
        public static string get_OpeningCentersOfBottomFace(int index) => $"{OpeningCenterOfBottomFace}({index})";
        public static string get_OpeningCentersOfTopFace(int index) => $"{OpeningCenterOfTopFace}({index})";


        /// <summary>
        /// (0, 3) gives "OpeningPassPointOfLower(0)(3)".
        /// </summary>
        public static string get_OpeningPassPointsOfLower(int index0, int index1) => $"{OpeningPassPointOfLower}({index0})({index1})";
        public static string get_OpeningPassPointsOfUpper(int index0, int index1) => $"{OpeningPassPointOfUpper}({index0})({index1})";
        public static string get_OpeningPassPointsOfBottomFace(int index0, int index1) => $"{OpeningPassPointOfBottomFace}({index0})({index1})";
        public static string get_OpeningPassPointsOfTopFace(int index0, int index1) => $"{OpeningPassPointOfTopFace}({index0})({index1})";

        /// <summary>
        /// (1, 2) gives "OnLine(1)(2)"; the overload below gives "OnLine(1)". The number of indices
        /// is part of the key, so callers must use the same overload when writing and when reading.
        /// </summary>
        public static string get_OnLines(int index0, int index1) => $"{OnLine}({index0})({index1})";
        public static string get_OnLines(int index) => $"{OnLine}({index})";
        /// <summary>
        /// 2 gives "OnXline(2)". The base key keeps the lowercase "line" exactly as declared.
        /// </summary>
        public static string get_OnXlines(int index) => $"{OnXline}({index})";
        public static string get_OnLinesOfLower(int index) => $"{OnLineOfLower}({index})";
        public static string get_OnLinesOfUpper(int index) => $"{OnLineOfUpper}({index})";

        /// <summary>
        /// The Opening line keys come in two- and one-index overloads, like get_OnLines. The
        /// BottomFace and TopFace variants have only the two-index form.
        /// </summary>
        public static string get_OnLinesOpening(int index0, int index1) => $"{OnLineOpening}({index0})({index1})";
        public static string get_OnLinesOpening(int index) => $"{OnLineOpening}({index})";
        public static string get_OnLinesOpeningOfLower(int index0, int index1) => $"{OnLineOpeningOfLower}({index0})({index1})";
        public static string get_OnLinesOpeningOfLower(int index) => $"{OnLineOpeningOfLower}({index})";
        public static string get_OnLinesOpeningOfUpper(int index0, int index1) => $"{OnLineOpeningOfUpper}({index0})({index1})";
        public static string get_OnLinesOpeningOfUpper(int index) => $"{OnLineOpeningOfUpper}({index})";
        public static string get_OnLinesOpeningOfBottomFace(int index0, int index1) => $"{OnLineOpeningOfBottomFace}({index0})({index1})";
        public static string get_OnLinesOpeningOfTopFace(int index0, int index1) => $"{OnLineOpeningOfTopFace}({index0})({index1})";

        /// <summary>
        /// 0 gives "OnFace(0)".
        /// </summary>
        public static string get_OnFaces(int index) => $"{OnFace}({index})";

        /// <summary>
        /// (1, 0) gives "TextLink(1)(0)"; the one-index overload gives "TextLink(1)".
        /// </summary>
        public static string get_TextLinks(int index, int subIndex) => $"{TextLink}({index})({subIndex})";
        public static string get_TextLinks(int index) => $"{TextLink}({index})";

        /// <summary>
        /// Angle-keyed helpers put the value in square brackets instead of parentheses, so 30 gives
        /// "OnLineRidge[30]". The double is formatted by string interpolation with the current
        /// culture, so 22.5 becomes "22.5" or "22,5" depending on that culture. Writers and readers
        /// must therefore agree on culture for fractional angles.
        /// </summary>
        public static string get_OnLineRidges(double angle) => $"{OnLineRidge}[{angle}]";
        /// <summary>
        /// Shares the MiddlePoint base with get_MiddlePoints, but the brackets keep the keys apart:
        /// 30 gives "MiddlePoint[30]", while get_MiddlePoints(30) gives "MiddlePoint(30)".
        /// </summary>
        public static string get_RidgeMiddlePoints(double angle) => $"{MiddlePoint}[{angle}]";
        /// <summary>
        /// Combines both forms, index first: (2, 45) gives "RidgePoint(2)[45]".
        /// </summary>
        public static string get_RidgePoints(int index, double angle) => $"{RidgePoint}({index})[{angle}]";

        /// <summary>
        /// These helpers take an int angle, so 45 gives "CoverRightEdge[45]". A fractional angle
        /// has to be converted by the caller before reaching this key. A const may be referenced
        /// before its declaration further down the class.
        /// </summary>
        public static string get_CoverRightEdges(int angle) => $"{CoverRightEdge}[{angle}]";
        public static string get_CoverLeftEdges(int angle) => $"{CoverLeftEdge}[{angle}]";

        /// <summary>
        /// 90 gives "CoverSideLine[90]".
        /// </summary>
        public static string get_CoverSideLines(int angle) => $"{CoverSideLine}[{angle}]";

        /// <summary>
        /// Double angle, formatted like get_OnLineRidges: 30 gives "OnLineRidgeInsulation[30]".
        /// </summary>
        public static string get_OnLineRidgesInsulation(double angle) => $"{OnLineRidgeInsulation}[{angle}]";

#if PREFERENCE_ENGINE
        // Left out of the build: it reads a preference engine (Preference.Engine.Setting.Actions) that
        // this tree does not hold, and nothing calls it.
        /// <summary>
        /// The display name comes from the displayNameToPrmName mapping on
        /// Preference.Engine.Setting.Actions. The result therefore depends on that preference state
        /// at call time, not on anything in this class.
        /// </summary>
        public static string get_ToDisplayName ( string prmName ) => Preference.Engine.Setting.Actions.displayNameToPrmName.ToDisplayName ( prmName );
#endif
        /// <summary>
        /// 1 gives "InterferenceTaget(1)", built from the base key spelled exactly as declared.
        /// </summary>
        public static string get_InterferenceTagets(int index) => $"{InterferenceTaget}({index})";
        public static string InterferenceTagets(int index) => get_InterferenceTagets(index);
        /// <summary>The same name for an interference's target entity ID (a uint), cast as the interferences cast it.</summary>
        public static string InterferenceTagets(uint id) => get_InterferenceTagets((int)id);

        /// <summary>
        /// 0 gives "PassLinkedPoint(0)".
        /// </summary>
        public static string get_PassLinkedPoints(int index) => $"{PassLinkedPoint}({index})";
        public static string get_PassLinkedCenterPoints(int index) => $"{PassLinkedCenterPoint}({index})";
        public static string GetPassLinkedCenterPoints(int index) => get_PassLinkedCenterPoints(index);

        /// <summary>
        /// 3 gives "OnLinkedLine(3)"; get_OnLinkedBeziers follows the same pattern with
        /// "OnLinkedBezier".
        /// </summary>
        public static string get_OnLinkedLines(int index) => $"{OnLinkedLine}({index})";

        public static string get_OnLinkedBeziers(int index) => $"{OnLinkedBezier}({index})";

        public const string CoverRightBottomPointOfUpper = nameof(CoverRightBottomPointOfUpper);
        public const string CoverRightTopPointOfUpper = nameof(CoverRightTopPointOfUpper);
        public const string CoverRightBottomPointOfLower = nameof(CoverRightBottomPointOfLower);
        public const string CoverRightTopPointOfLower = nameof(CoverRightTopPointOfLower);

        public const string CoverLeftBottomPointOfUpper = nameof(CoverLeftBottomPointOfUpper);
        public const string CoverLeftTopPointOfUpper = nameof(CoverLeftTopPointOfUpper);
        public const string CoverLeftBottomPointOfLower = nameof(CoverLeftBottomPointOfLower);
        public const string CoverLeftTopPointOfLower = nameof(CoverLeftTopPointOfLower);

        /// <summary>
        /// The base keys for get_CoverRightEdges and get_CoverLeftEdges. The plain constant and the
        /// bracketed angle forms are separate keys.
        /// </summary>
        public const string CoverRightEdge = nameof(CoverRightEdge);
        public const string CoverLeftEdge = nameof(CoverLeftEdge);

        /// <summary>
        /// The base key for get_CoverSideLines.
        /// </summary>
        public const string CoverSideLine = nameof(CoverSideLine);

        public const string GroovePoint = nameof(GroovePoint);           //　Hグルーブ下線象設時
        public const string TopGroovePoint = nameof(TopGroovePoint);        // Hグルーブ上線象設時


        // -------------------------- 部材のつまらない部分のオフセット点

        public const string OffsetTopPoint = nameof(OffsetTopPoint);              // 上オフセット部位置
        public const string OffsetBottomPoint = nameof(OffsetBottomPoint);           // 下オフセット部位置
        public const string OffsetRightTopPoint = nameof(OffsetRightTopPoint);        // 右上オフセット部位置
        public const string OffsetRightBottomPoint = nameof(OffsetRightBottomPoint);     // 右下オフセット部位置
        public const string OffsetLeftTopPoint = nameof(OffsetLeftTopPoint);         // 左上オフセット部位置
        public const string OffsetLeftBottomPoint = nameof(OffsetLeftBottomPoint);      // 左下オフセット部位置


        // -------------------------- 部材のつたない部分のオフセット点

        public const string OnLineTopCenterInsulation = nameof(OnLineTopCenterInsulation);
        public const string OnLineBottomCenterInsulation = nameof(OnLineBottomCenterInsulation);
        public const string OnLineRightCenterInsulation = nameof(OnLineRightCenterInsulation);
        public const string OnLineLeftCenterInsulation = nameof(OnLineLeftCenterInsulation);

        public const string OnLineTopOfLowerInsulation = nameof(OnLineTopOfLowerInsulation);
        public const string OnLineLeftOfLowerInsulation = nameof(OnLineLeftOfLowerInsulation);
        public const string OnLineBottomOfLowerInsulation = nameof(OnLineBottomOfLowerInsulation);
        public const string OnLineRightOfLowerInsulation = nameof(OnLineRightOfLowerInsulation);

        public const string OnLineTopOfUpperInsulation = nameof(OnLineTopOfUpperInsulation);
        public const string OnLineLeftOfUpperInsulation = nameof(OnLineLeftOfUpperInsulation);
        public const string OnLineBottomOfUpperInsulation = nameof(OnLineBottomOfUpperInsulation);
        public const string OnLineRightOfUpperInsulation = nameof(OnLineRightOfUpperInsulation);

        /// <summary>
        /// The base key for get_OnLineRidgesInsulation.
        /// </summary>
        public const string OnLineRidgeInsulation = nameof(OnLineRidgeInsulation);

        // -------------------------- 配線図器具の回路番号の添え字

        public const string CircuitNumberSubScriptLeftBottomPoint = nameof(CircuitNumberSubScriptLeftBottomPoint);
        public const string CircuitNumberSubScriptRightBottomPoint = nameof(CircuitNumberSubScriptRightBottomPoint);
        public const string CircuitNumberSubScriptRightTopPoint = nameof(CircuitNumberSubScriptRightTopPoint);
        public const string CircuitNumberSubScriptLeftTopPoint = nameof(CircuitNumberSubScriptLeftTopPoint);

        public const string CircuitNumberSubScriptRightPoint = nameof(CircuitNumberSubScriptRightPoint);
        public const string CircuitNumberSubScriptTopPoint = nameof(CircuitNumberSubScriptTopPoint);
        public const string CircuitNumberSubScriptLeftPoint = nameof(CircuitNumberSubScriptLeftPoint);
        public const string CircuitNumberSubScriptBottomPoint = nameof(CircuitNumberSubScriptBottomPoint);

        public const string CircuitNumberSubScriptCenterPoint = nameof(CircuitNumberSubScriptCenterPoint);

        // -------------------------- コマンドのスポイトのキー

        public const string Command_VerticalPipingCreate_SpuitLine = "Command.VerticalPipingCreate.SpuitLine";
    }
}
