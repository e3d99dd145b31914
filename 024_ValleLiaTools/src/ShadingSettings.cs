/*
 * Holds the settings for a shaded 3D view and moves them to and from a SettingsProvider under
 * "Shading." keys. The settings cover lighting, two surface materials, transparency, background
 * gradation, tessellation level, camera and controller motion, and sixteen custom colours. Load
 * reads every key into the public fields, the two ShadingMaterial objects and the divide preset.
 * Save writes the same values back, mostly under the same keys. GetAlpha and GetAlphaForHitTest
 * turn an object's opacity and alpha type into a 0–100 alpha, using the AlphaMode fields and caps
 * that Load filled in. Setting DivideLevel rewrites the shared DivideSetting instance from a fixed
 * table of presets.
 */
using ValleLia.Math;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// Extends ShadingCreateSettings. The Create* flags, Scale, InsertDiameter* and InsertDepth
    /// that Load and Save use are not declared here, so they come from that base type.
    /// </summary>
    public class ShadingSettings : ShadingCreateSettings
    {
        /// <summary>
        /// Only Alpha and Hide have their own branches in GetAlpha and GetAlphaForHitTest. Solid
        /// and every value from 3 upward get no special handling there, so they all behave the same
        /// way in those methods.
        /// </summary>
        public enum AlphaModes
        {
            Alpha,
            Hide,
            Solid
            ,
            // 呼び出し側が使う項目
            AlphaMode1 = 3,
            AlphaMode2 = 4,
            Blend = 5,
            CenterValid = 6,
            Faces = 7,
            Lines = 8,
            Reverse = 9,
            Tones = 10,
            Valid = 11,
            VisibleOnly = 12,
            HiddenLargeAndMiddle = 13,
            /// <summary>
            /// DoNotDraw has the same underlying value as Hide (1). A DoNotDraw mode therefore
            /// takes the Hide branches and forces alpha to 0, and it is persisted as that same
            /// value.
            /// </summary>
            DoNotDraw = Hide,
        }

        /// <summary>
        /// GetAlpha gives its own handling only to InsulationWrap, ResistCover, Cover and
        /// Temporary. Normal and every value from 5 upward, 琥珀 included, keep the alpha produced by
        /// the AlphaMode step.
        /// </summary>
        public enum AlphaTypes
        {
            Normal,
            InsulationWrap,
            ResistCover,
            Cover,
            Temporary
            ,
            // 呼び出し側が使う項目
            Alpha1 = 5,
            DarkTransparent = 6,
            Flat = 7,
            Hide = 8,
            None = 9,
            OnlyBorder = 10,
            OptimizeTransparent = 11,
            SemiTransparent = 12,
            Transparent = 13,
            Animation = 14,
            Preview = 15,
            琥珀 = 16,
        }

        /// <summary>
        /// The level last given to DivideLevel. Save writes this raw value, while Load sends the
        /// stored value back through the property so the preset is applied again.
        /// </summary>
        private int divideLevel;

        /// <summary>
        /// Filled in place by SetDivideSetting each time DivideLevel is set. Callers reading
        /// DivideSetting see the updated preset through the same reference.
        /// </summary>
        private DivideSetting divideSetting;

        /// <summary>
        /// Read and written by index 0 to 15 in Load and Save, so it must hold at least 16 entries
        /// before either method runs.
        /// </summary>
        private uint[] customColors;

        public bool AbsoluteLight;

        public float LightElevation;

        public float LightDirection;

        public float LightDistance;

        public bool Ortho;

        /// <summary>
        /// Returned by the indexer for every material type except Architecture, and loaded and
        /// saved under the "Shading.Other*" keys.
        /// </summary>
        private ShadingMaterial otherMaterial = new ShadingMaterial();

        /// <summary>
        /// Returned by the indexer only for ShadingMaterialTypes.Architecture, and loaded and saved
        /// under the "Shading.Architecture*" keys.
        /// </summary>
        private ShadingMaterial architectureMaterial = new ShadingMaterial();

        public bool AntiAliasing;

        /// <summary>
        /// Under AlphaMode.Alpha, GetAlpha picks one of three levels by opacity band. Alpha3 is
        /// used for opacity 1–25, Alpha2 for 26–50 and Alpha1 for 51–99. Load seeds them with 38,
        /// 25 and 13.
        /// </summary>
        public short Alpha1;

        public short Alpha2;

        public short Alpha3;

        /// <summary>
        /// These three are caps applied in GetAlpha only when the matching *Mode field is Alpha. In
        /// that case the alpha becomes the smaller of the current value and the cap.
        /// </summary>
        public short AlphaOfResistCover;

        public short AlphaOfInsulationWrap;

        public short AlphaOfCover;

        public bool AlphaSpecular;

        /// <summary>
        /// This field and the other float fields through PinTextSize are stored as doubles. Load
        /// narrows each one with a (float) cast, and Save widens it back with (double).
        /// </summary>
        public float BtnLength;

        public float BtnAngle;

        public float MovieLength;

        public float MovieAngle;

        public float Speed;

        public float InterferenceSizeW;

        public float InterferenceSizeH;

        public float InterferenceSizeL;

        public float InterferenceAngle;

        public float InterferenceLength;

        public float PinSizeW;

        public float PinSizeH;

        public float PinTextSize;

        /// <summary>
        /// The global transparency rule for opacities between 1 and 99. Alpha picks a band level,
        /// Hide gives 0, and any other value leaves alpha at 100.
        /// </summary>
        public AlphaModes AlphaMode;

        /// <summary>
        /// Per-type overrides for the three covered alpha types. Hide zeroes the alpha, Alpha caps
        /// it at the matching AlphaOf* value, and any other mode leaves it unchanged.
        /// </summary>
        public AlphaModes AlphaOfResistCoverMode;

        public AlphaModes AlphaOfInsulationWrapMode;

        public AlphaModes AlphaOfCoverMode;

        public bool UseExternalColor;

        public bool PointShow;

        public bool InterruptRender;

        public int InterruptTime;

        /// <summary>
        /// These initializers match the defaults that Load passes to GetEnum, so an instance that
        /// is never loaded shows the same background as one loaded from empty settings.
        /// </summary>
        public ShadingBackgroundTypes BackgroundType = ShadingBackgroundTypes.Gradation;

        public ShadingGradationTypes GradationType = ShadingGradationTypes.BottomToTop;

        /// <summary>
        /// The colour fields hold Color.ToArgb() values as plain ints, which is how Load seeds them
        /// and how Save writes them.
        /// </summary>
        public int GradationColor;

        public int GradationShade;

        public int SkyTopColor;

        public int SkyButtomColor;

        public int EarthFarColor;

        public int EarthNearColor;

        public string ImageFileName;

        public bool UseVertexBuffer;

        public bool MeasureOnePointMode;

        /// <summary>
        /// The 50.0 initializer lasts only until Load runs, because Load seeds this key with 500.0
        /// and always assigns the result.
        /// </summary>
        public double MoveEntityDistance = 50.0;

        public double RenderPerforatedDistance = 0.1;

        public bool SelectMode = true;

        public float FieldOfViewY;

        public float ZNear;

        public float ZFar;

        public float SkyDistance;

        /// <summary>
        /// These Controller, Sweep and Panel doubles have no initializers. Load seeds each key with
        /// the field's current value, so whatever was already set is kept unless the provider
        /// overwrites it.
        /// </summary>
        public double ControllerClickAngle;

        public double ControllerClickElevation;

        public double ControllerClickLength;

        public double ControllerClickHeight;

        public double ControllerSecAngle;

        public double ControllerSecElevation;

        public double ControllerSecLength;

        public double SweepLength;

        public double SweepAngle;

        public double SweepDistance;

        public double PanelMouseWheel;

        public double PanelMouseAngle;

        public double PanelRotateTargetAngle;

        public double PanelRotateTargetLength;

        /// <summary>
        /// Returns the object itself, not a copy. Changing DivideLevel later also changes what
        /// earlier callers see through this reference.
        /// </summary>
        public DivideSetting DivideSetting
        {
            get
            {
                return this.divideSetting;
            }
        }

        public int DivideLevel
        {
            get
            {
                return this.divideLevel;
            }
            // Stores the level and then mutates divideSetting in place with the preset for that
            // level. Any level outside 1–5 is stored as given but applies the level-1 preset.
            set
            {
                this.divideLevel = value;
                ShadingSettings.SetDivideSetting(value, this.divideSetting);
                
                // Keeps this instance reachable until after the preset has been written.
                GC.KeepAlive(this);
            }
        }

        public ShadingMaterial OtherMaterial
        {
            get
            {
                return this.otherMaterial;
            }
        }

        public ShadingMaterial ArchitectureMaterial
        {
            get
            {
                return this.architectureMaterial;
            }
        }

        /// <summary>
        /// IndexerName makes the indexer appear as "Material" instead of the default "Item" to
        /// other .NET languages and to reflection.
        /// </summary>
        [IndexerName("Material")]
        public ShadingMaterial this[ShadingMaterialTypes smt]
        {
            get
            {
                ShadingMaterial result;
                // Any value other than Architecture, including values outside the enum, returns
                // otherMaterial. The lookup never fails and never returns a third material.
                if (smt != ShadingMaterialTypes.Architecture)
                {
                    result = this.otherMaterial;
                }
                else
                {
                    result = this.architectureMaterial;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the live array, so writing to an element changes what Save stores under
        /// "Shading.CustomColor{i}".
        /// </summary>
        public uint[] CustomColors
        {
            get
            {
                return this.customColors;
            }
        }

        /// <summary>
        /// Fills an existing DivideSetting from a five-step table. Raising the level lowers Epsilon
        /// (5, 3, 2, 1, 0.5) and raises Maximum (32, 60, 60, 120, 120), while AnglePitchMaximum
        /// stays 45 and Minimum stays 3. For example, level 4 gives Epsilon 1.0 and Maximum 120.
        /// </summary>
        public static void SetDivideSetting(int level, DivideSetting setting)
        {
            switch (level)
            {
                case 1:
                    setting.Epsilon = 5.0;
                    setting.AnglePitchMaximum = 45.0;
                    setting.Maximum = 32;
                    setting.Minimum = 3;
                    break;
                case 2:
                    setting.Epsilon = 3.0;
                    setting.AnglePitchMaximum = 45.0;
                    setting.Maximum = 60;
                    setting.Minimum = 3;
                    break;
                case 3:
                    setting.Epsilon = 2.0;
                    setting.AnglePitchMaximum = 45.0;
                    setting.Maximum = 60;
                    setting.Minimum = 3;
                    break;
                case 4:
                    setting.Epsilon = 1.0;
                    setting.AnglePitchMaximum = 45.0;
                    setting.Maximum = 120;
                    setting.Minimum = 3;
                    break;
                case 5:
                    setting.Epsilon = 0.5;
                    setting.AnglePitchMaximum = 45.0;
                    setting.Maximum = 120;
                    setting.Minimum = 3;
                    break;
                // Level 0, negative levels and anything above 5 all get the same values as level
                // 1.
                default:
                    setting.Epsilon = 5.0;
                    setting.AnglePitchMaximum = 45.0;
                    setting.Maximum = 32;
                    setting.Minimum = 3;
                    break;
            }
        }

        /// <summary>
        /// Maps a 0-based list index to a gradation type: 0 TopToBottom, 1 BottomToTop, 2
        /// RightToLeft, 3 LeftToRight, then the four diagonals. Calling GetShadingGradationAngle on
        /// the result gives the angle, so index 1 leads to 270.
        /// </summary>
        public static ShadingGradationTypes GetShadingGradationType(int index)
        {
            // Any index outside 0–7 falls through the switch and returns this initial RightToLeft,
            // the same result as index 2.
            ShadingGradationTypes result = ShadingGradationTypes.RightToLeft;
            switch (index)
            {
                case 0:
                    result = ShadingGradationTypes.TopToBottom;
                    break;
                case 1:
                    result = ShadingGradationTypes.BottomToTop;
                    break;
                case 2:
                    result = ShadingGradationTypes.RightToLeft;
                    break;
                case 3:
                    result = ShadingGradationTypes.LeftToRight;
                    break;
                case 4:
                    result = ShadingGradationTypes.RightTopToLeftBottom;
                    break;
                case 5:
                    result = ShadingGradationTypes.LeftTopToRightBottom;
                    break;
                case 6:
                    result = ShadingGradationTypes.RightBottomToLeftTop;
                    break;
                case 7:
                    result = ShadingGradationTypes.LeftBottomToRightTop;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Converts a gradation direction to degrees in 45-degree steps: LeftToRight 0,
        /// LeftTopToRightBottom 45, TopToBottom 90, and on to LeftBottomToRightTop 315.
        /// </summary>
        public static float GetShadingGradationAngle(ShadingGradationTypes types)
        {
            // LeftToRight and any type not listed below both return 0, so the two cannot be told
            // apart from the result.
            float result = 0f;
            switch (types)
            {
                case ShadingGradationTypes.TopToBottom:
                    result = 90f;
                    break;
                case ShadingGradationTypes.LeftToRight:
                    result = 0f;
                    break;
                case ShadingGradationTypes.RightToLeft:
                    result = 180f;
                    break;
                case ShadingGradationTypes.BottomToTop:
                    result = 270f;
                    break;
                case ShadingGradationTypes.LeftTopToRightBottom:
                    result = 45f;
                    break;
                case ShadingGradationTypes.RightTopToLeftBottom:
                    result = 135f;
                    break;
                case ShadingGradationTypes.RightBottomToLeftTop:
                    result = 225f;
                    break;
                case ShadingGradationTypes.LeftBottomToRightTop:
                    result = 315f;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Works out the draw alpha in three steps. Opacity and AlphaMode give a base value, the
        /// alpha type's own mode may zero or cap it, and the result is finally clamped to 0–100.
        /// Example: with opacity 40, AlphaMode Alpha, Alpha2 = 25, type Cover, AlphaOfCoverMode
        /// Alpha and AlphaOfCover 20, the base is 25, the cap lowers it to 20, and 20 is returned.
        /// </summary>
        public short GetAlpha(short opacity, AlphaTypes alphaType, [MarshalAs(UnmanagedType.U1)] bool fixColorMode)
        {
            short alpha = 100;
            // Zero or negative opacity returns 0 at once, so no mode or type can make such an
            // object visible.
            if (opacity <= 0)
            {
                return 0;
            }
            // Opacity 100 or more skips the global step and starts from 100. Such an object can
            // still be zeroed or capped by its alpha type below.
            if (opacity < 100)
            {
                // Solid is left out of this switch on purpose: it keeps alpha at 100, so translucent
                // objects are drawn as opaque.
                switch (this.AlphaMode)
                {
                    case AlphaModes.Alpha:
                        // With fixColorMode set, every translucent opacity maps to 50 and the
                        // three band levels are ignored.
                        if (!fixColorMode)
                        {
                            // The bands are inclusive at their upper edges. Opacity 25 uses
                            // Alpha3, opacity 26 through 50 uses Alpha2, and 51 through 99 uses
                            // Alpha1.
                            if (opacity <= 25)
                            {
                                alpha = this.Alpha3;
                            }
                            else if (opacity <= 50)
                            {
                                alpha = this.Alpha2;
                            }
                            else
                            {
                                alpha = this.Alpha1;
                            }
                        }
                        else
                        {
                            alpha = 50;
                        }
                        break;
                    case AlphaModes.Hide:
                        alpha = 0;
                        break;
                }
            }
            // This step runs even when opacity is 100. For example, a fully opaque ResistCover
            // object under AlphaOfResistCoverMode Alpha with AlphaOfResistCover 25 is drawn at 25.
            switch (alphaType)
            {
                case AlphaTypes.InsulationWrap:
                {
                    AlphaModes alphaModes = this.AlphaOfInsulationWrapMode;
                    // Solid falls through both branches and leaves alpha unchanged, so a Solid type
                    // mode keeps whatever the global step produced; it does not force 100.
                    if (alphaModes != AlphaModes.Alpha)
                    {
                        if (alphaModes == AlphaModes.Hide)
                        {
                            alpha = 0;
                        }
                    }
                    else
                    {
                        short alphaOfInsulationWrap = this.AlphaOfInsulationWrap;
                        // The cap only lowers the alpha and never raises it. A base of 13 with a
                        // cap of 25 stays 13.
                        if (alpha > alphaOfInsulationWrap)
                        {
                            alpha = alphaOfInsulationWrap;
                        }
                    }
                    break;
                }
                case AlphaTypes.ResistCover:
                {
                    AlphaModes alphaModes = this.AlphaOfResistCoverMode;
                    if (alphaModes != AlphaModes.Alpha)
                    {
                        if (alphaModes == AlphaModes.Hide)
                        {
                            alpha = 0;
                        }
                    }
                    else
                    {
                        short alphaOfResistCover = this.AlphaOfResistCover;
                        if (alpha > alphaOfResistCover)
                        {
                            alpha = alphaOfResistCover;
                        }
                    }
                    break;
                }
                case AlphaTypes.Cover:
                {
                    AlphaModes alphaModes = this.AlphaOfCoverMode;
                    if (alphaModes != AlphaModes.Alpha)
                    {
                        if (alphaModes == AlphaModes.Hide)
                        {
                            alpha = 0;
                        }
                    }
                    else
                    {
                        short alphaOfCover = this.AlphaOfCover;
                        if (alpha > alphaOfCover)
                        {
                            alpha = alphaOfCover;
                        }
                    }
                    break;
                }
                // Temporary objects have no settings-driven mode and are capped at a fixed 70. An
                // opaque one therefore returns 70, while one already at 25 stays 25.
                case AlphaTypes.Temporary:
                {
                    if (alpha > 70)
                    {
                        alpha = 70;
                    }
                    break;
                }
            }
            // Needed because the band levels and caps are settings values that can lie outside
            // 0–100. For example, a stored Alpha1 of 150 returns 100, and a negative value returns
            // 0.
            if (alpha < 0)
            {
                alpha = 0;
            }
            else if (alpha > 100)
            {
                alpha = 100;
            }
            return alpha;
        }

        /// <summary>
        /// Uses the same opacity and AlphaMode step as GetAlpha, but in the type step only Hide has
        /// an effect. The AlphaOf* caps and the Temporary cap of 70 are not applied, so an object
        /// that still draws is treated with the base alpha, and only hidden types drop to 0.
        /// </summary>
        public short GetAlphaForHitTest(short opacity, AlphaTypes alphaType, [MarshalAs(UnmanagedType.U1)] bool fixColorMode)
        {
            short alpha = 100;
            if (opacity <= 0)
            {
                return 0;
            }
            if (opacity < 100)
            {
                switch (this.AlphaMode)
                {
                    case AlphaModes.Alpha:
                        if (!fixColorMode)
                        {
                            if (opacity <= 25)
                            {
                                alpha = this.Alpha3;
                            }
                            else if (opacity <= 50)
                            {
                                alpha = this.Alpha2;
                            }
                            else
                            {
                                alpha = this.Alpha1;
                            }
                        }
                        else
                        {
                            alpha = 50;
                        }
                        break;
                    case AlphaModes.Hide:
                        alpha = 0;
                        break;
                }
            }
            // Normal, Temporary and every other type keep the base alpha here, even when GetAlpha
            // would lower it.
            switch (alphaType)
            {
                case AlphaTypes.InsulationWrap:
                    if (this.AlphaOfInsulationWrapMode == AlphaModes.Hide)
                    {
                        alpha = 0;
                    }
                    break;
                case AlphaTypes.ResistCover:
                    if (this.AlphaOfResistCoverMode == AlphaModes.Hide)
                    {
                        alpha = 0;
                    }
                    break;
                case AlphaTypes.Cover:
                    if (this.AlphaOfCoverMode == AlphaModes.Hide)
                    {
                        alpha = 0;
                    }
                    break;
            }
            // Clamps for the same reason as in GetAlpha, since Alpha1–Alpha3 can hold values
            // outside 0–100.
            if (alpha < 0)
            {
                alpha = 0;
            }
            else if (alpha > 100)
            {
                alpha = 100;
            }
            return alpha;
        }

        /// <summary>
        /// Each setting is read by seeding a local with a default, passing it by ref to GetValue,
        /// and assigning the result. The seeded value is what remains if the provider leaves the
        /// argument unchanged. Some seeds come from other keys read earlier, so reads that feed
        /// later seeds must stay ahead of them.
        /// </summary>
        public void Load(SettingsProvider settingsProvider)
        {
            // The first twelve doubles are seeded with the fields' current values rather than
            // constants, so Load keeps their present state when the provider supplies nothing new.
            double value = this.ControllerClickAngle;
            settingsProvider.GetValue("Shading.ControllerClickAngle", ref value);
            this.ControllerClickAngle = value;
            double value2 = this.ControllerClickElevation;
            settingsProvider.GetValue("Shading.ControllerClickElevation", ref value2);
            this.ControllerClickElevation = value2;
            double value3 = this.ControllerClickLength;
            settingsProvider.GetValue("Shading.ControllerClickLength", ref value3);
            this.ControllerClickLength = value3;
            double value4 = this.ControllerClickHeight;
            settingsProvider.GetValue("Shading.ControllerClickHeight", ref value4);
            this.ControllerClickHeight = value4;
            double value5 = this.ControllerSecAngle;
            settingsProvider.GetValue("Shading.ControllerSecAngle", ref value5);
            this.ControllerSecAngle = value5;
            double value6 = this.ControllerSecElevation;
            settingsProvider.GetValue("Shading.ControllerSecElevation", ref value6);
            this.ControllerSecElevation = value6;
            double value7 = this.ControllerSecLength;
            settingsProvider.GetValue("Shading.ControllerSecLength", ref value7);
            this.ControllerSecLength = value7;
            double value8 = this.SweepLength;
            settingsProvider.GetValue("Shading.SweepLength", ref value8);
            this.SweepLength = value8;
            double value9 = this.SweepAngle;
            settingsProvider.GetValue("Shading.SweepAngle", ref value9);
            this.SweepAngle = value9;
            double value10 = this.SweepDistance;
            settingsProvider.GetValue("Shading.SweepDistance", ref value10);
            this.SweepDistance = value10;
            double value11 = this.PanelMouseWheel;
            settingsProvider.GetValue("Shading.PanelMouseWheel", ref value11);
            this.PanelMouseWheel = value11;
            double value12 = this.PanelMouseAngle;
            // The key is "PanelMouseAngle2", not "PanelMouseAngle", and Save writes to the same
            // name. Both methods must change together or the value will not round-trip.
            settingsProvider.GetValue("Shading.PanelMouseAngle2", ref value12);
            this.PanelMouseAngle = value12;
            // From here on the seeds are fixed constants. CreatePoint and CreateInsert start
            // false, and the other Create flags start true.
            bool value13 = true;
            settingsProvider.GetValue("Shading.CreateBillboardText", ref value13);
            this.CreateBillboardText = value13;
            bool value14 = true;
            settingsProvider.GetValue("Shading.CreatePlaneText", ref value14);
            this.CreatePlaneText = value14;
            bool value15 = true;
            settingsProvider.GetValue("Shading.CreateLine", ref value15);
            this.CreateLine = value15;
            bool value16 = true;
            settingsProvider.GetValue("Shading.CreateMeasure", ref value16);
            this.CreateMeasure = value16;
            bool value17 = false;
            settingsProvider.GetValue("Shading.CreatePoint", ref value17);
            this.CreatePoint = value17;
            bool value18 = true;
            settingsProvider.GetValue("Shading.CreateImage", ref value18);
            this.CreateImage = value18;
            bool value19 = true;
            settingsProvider.GetValue("Shading.CreateGridLineMark", ref value19);
            this.CreateGridLineMark = value19;
            bool value20 = true;
            settingsProvider.GetValue("Shading.CreateRoom", ref value20);
            this.CreateRoom = value20;
            bool value21 = true;
            settingsProvider.GetValue("Shading.CreateZone", ref value21);
            this.CreateZone = value21;
            bool value22 = false;
            settingsProvider.GetValue("Shading.CreateInsert", ref value22);
            this.CreateInsert = value22;
            bool value23 = true;
            settingsProvider.GetValue("Shading.CreatePerforateSleeve", ref value23);
            this.CreatePerforateSleeve = value23;
            bool value24 = true;
            settingsProvider.GetValue("Shading.PointShow", ref value24);
            this.PointShow = value24;
            // Scale and the insert sizes are inherited doubles with constant seeds: 0.05 for the
            // scale, 16 to 40 for the five diameters, and 30 for the depth.
            double scale = 0.05;
            settingsProvider.GetValue("Shading.Scale", ref scale);
            this.Scale = scale;
            double insertDiameterM = 16.0;
            settingsProvider.GetValue("Shading.InsertDiameterM8", ref insertDiameterM);
            this.InsertDiameterM8 = insertDiameterM;
            double insertDiameterM2 = 20.0;
            settingsProvider.GetValue("Shading.InsertDiameterM10", ref insertDiameterM2);
            this.InsertDiameterM10 = insertDiameterM2;
            double insertDiameterM3 = 24.0;
            settingsProvider.GetValue("Shading.InsertDiameterM12", ref insertDiameterM3);
            this.InsertDiameterM12 = insertDiameterM3;
            double insertDiameterM4 = 32.0;
            settingsProvider.GetValue("Shading.InsertDiameterM16", ref insertDiameterM4);
            this.InsertDiameterM16 = insertDiameterM4;
            double insertDiameterM5 = 40.0;
            settingsProvider.GetValue("Shading.InsertDiameterM20", ref insertDiameterM5);
            this.InsertDiameterM20 = insertDiameterM5;
            double insertDepth = 30.0;
            settingsProvider.GetValue("Shading.InsertDepth", ref insertDepth);
            this.InsertDepth = insertDepth;
            // CreateEdgeLine is read but never assigned to a field. It only serves as the seed for
            // CreateOtherEdgeLine and CreateArchitectureEdgeLine below.
            bool value25 = true;
            settingsProvider.GetValue("Shading.CreateEdgeLine", ref value25);
            // Ambient, Diffuse, Specular and SpecularSharpness are stored as ushort and converted
            // to short. They are used only as shared seeds for the per-material keys of both
            // materials, so one stored value can start both materials alike.
            ushort storedAmbient = 70;
            settingsProvider.GetValue("Shading.Ambient", ref storedAmbient);
            short ambient = (short)storedAmbient;
            ushort storedDiffuse = 50;
            settingsProvider.GetValue("Shading.Diffuse", ref storedDiffuse);
            short diffuse = (short)storedDiffuse;
            ushort storedSpecular = 50;
            settingsProvider.GetValue("Shading.Specular", ref storedSpecular);
            short specular = (short)storedSpecular;
            ushort storedSharpness = 30;
            settingsProvider.GetValue("Shading.SpecularSharpness", ref storedSharpness);
            short sharpness = (short)storedSharpness;
            // UseEdgeLineColor is used only to choose the EdgeLineBrightness seed for both
            // materials: 50 when true, 0 when false.
            bool value26 = true;
            settingsProvider.GetValue("Shading.UseEdgeLineColor", ref value26);
            // Seeded from CreateEdgeLine, so a stored CreateEdgeLine carries over when
            // "Shading.CreateOtherEdgeLine" is not supplied.
            bool value27 = value25;
            settingsProvider.GetValue("Shading.CreateOtherEdgeLine", ref value27);
            this.CreateOtherEdgeLine = value27;
            bool value28 = false;
            settingsProvider.GetValue("Shading.OtherLineLight", ref value28);
            this.otherMaterial.LineLight = value28;
            short value29 = ambient;
            settingsProvider.GetValue("Shading.OtherAmbient", ref value29);
            this.otherMaterial.Ambient = value29;
            short value30 = diffuse;
            settingsProvider.GetValue("Shading.OtherDiffuse", ref value30);
            this.otherMaterial.Diffuse = value30;
            short value31 = specular;
            settingsProvider.GetValue("Shading.OtherSpecular", ref value31);
            this.otherMaterial.Specular = value31;
            short value32 = sharpness;
            settingsProvider.GetValue("Shading.OtherSpecularSharpness", ref value32);
            this.otherMaterial.SpecularSharpness = value32;
            bool value33 = true;
            settingsProvider.GetValue("Shading.OtherUseEdgeLineBrightness", ref value33);
            this.otherMaterial.UseEdgeLineBrightness = value33;
            // The same rule is used for the architecture material below. If UseEdgeLineColor reads
            // false, the seed is 0 and the edge line brightness starts at 0.
            short value34 = (short)(value26 ? 50 : 0);
            settingsProvider.GetValue("Shading.OtherEdgeLineBrightness", ref value34);
            this.otherMaterial.EdgeLineBrightness = value34;
            short value35 = 50;
            settingsProvider.GetValue("Shading.OtherLineBrightness", ref value35);
            this.otherMaterial.LineBrightness = value35;
            bool value36 = value25;
            settingsProvider.GetValue("Shading.CreateArchitectureEdgeLine", ref value36);
            this.CreateArchitectureEdgeLine = value36;
            bool lineLight = false;
            settingsProvider.GetValue("Shading.ArchitectureLineLight", ref lineLight);
            this.architectureMaterial.LineLight = lineLight;
            short value37 = ambient;
            settingsProvider.GetValue("Shading.ArchitectureAmbient", ref value37);
            this.architectureMaterial.Ambient = value37;
            short value38 = diffuse;
            settingsProvider.GetValue("Shading.ArchitectureDiffuse", ref value38);
            this.architectureMaterial.Diffuse = value38;
            short value39 = specular;
            settingsProvider.GetValue("Shading.ArchitectureSpecular", ref value39);
            this.architectureMaterial.Specular = value39;
            short value40 = sharpness;
            settingsProvider.GetValue("Shading.ArchitectureSpecularSharpness", ref value40);
            this.architectureMaterial.SpecularSharpness = value40;
            bool value41 = true;
            settingsProvider.GetValue("Shading.ArchitectureUseEdgeLineBrightness", ref value41);
            this.architectureMaterial.UseEdgeLineBrightness = value41;
            short value42 = (short)(value26 ? 50 : 0);
            settingsProvider.GetValue("Shading.ArchitectureEdgeLineBrightness", ref value42);
            this.architectureMaterial.EdgeLineBrightness = value42;
            short value43 = 50;
            settingsProvider.GetValue("Shading.ArchitectureLineBrightness", ref value43);
            this.architectureMaterial.LineBrightness = value43;
            bool value44 = true;
            settingsProvider.GetValue("Shading.AntiAliasing", ref value44);
            this.AntiAliasing = value44;
            bool value45 = true;
            settingsProvider.GetValue("Shading.UseExternalColor", ref value45);
            this.UseExternalColor = value45;
            // The enum fields are read with GetEnum and an explicit default instead of a seeded
            // ref local. Those defaults match the field initializers.
            this.BackgroundType = settingsProvider.GetEnum<ShadingBackgroundTypes>("Shading.BackgroundType", ShadingBackgroundTypes.Gradation);
            this.GradationType = settingsProvider.GetEnum<ShadingGradationTypes>("Shading.GradationType", ShadingGradationTypes.BottomToTop);
            // Each colour seed is built with Color.FromArgb from three components and stored as
            // the ToArgb int that the int fields hold.
            int value46 = Color.FromArgb(209, 216, 194).ToArgb();
            settingsProvider.GetValue("Shading.GradationColor", ref value46);
            this.GradationColor = value46;
            int value47 = 70;
            settingsProvider.GetValue("Shading.GradationShade", ref value47);
            this.GradationShade = value47;
            int value48 = Color.FromArgb(54, 131, 201).ToArgb();
            settingsProvider.GetValue("Shading.SkyTopColor", ref value48);
            this.SkyTopColor = value48;
            int value49 = Color.FromArgb(159, 223, 223).ToArgb();
            settingsProvider.GetValue("Shading.SkyButtomColor", ref value49);
            this.SkyButtomColor = value49;
            int value50 = Color.FromArgb(209, 216, 194).ToArgb();
            settingsProvider.GetValue("Shading.EarthFarColor", ref value50);
            this.EarthFarColor = value50;
            int value51 = Color.FromArgb(249, 249, 244).ToArgb();
            settingsProvider.GetValue("Shading.EarthNearColor", ref value51);
            this.EarthNearColor = value51;
            // The image file name is seeded with an empty string, so a missing key leaves
            // ImageFileName empty rather than null.
            string value52 = "";
            settingsProvider.GetValue("Shading.ImageFileName", ref value52);
            this.ImageFileName = value52;
            this.AlphaMode = settingsProvider.GetEnum<AlphaModes>("Shading.AlphaMode", AlphaModes.Alpha);
            this.AlphaOfResistCoverMode = settingsProvider.GetEnum<AlphaModes>("Shading.AlphaOfResistCoverMode", AlphaModes.Alpha);
            this.AlphaOfInsulationWrapMode = settingsProvider.GetEnum<AlphaModes>("Shading.AlphaOfInsulationWrapMode", AlphaModes.Alpha);
            // Covers start in Solid mode while the other two covered types start in Alpha. With
            // default settings a Cover object keeps its base alpha and is not capped at
            // AlphaOfCover.
            this.AlphaOfCoverMode = settingsProvider.GetEnum<AlphaModes>("Shading.AlphaOfCoverMode", AlphaModes.Solid);
            // The alpha levels are stored as ushort and converted to short. A stored value above
            // 32767 turns negative and is later clamped to 0 by GetAlpha.
            ushort value53 = 38;
            settingsProvider.GetValue("Shading.Alpha1", ref value53);
            this.Alpha1 = (short)value53;
            ushort value54 = 25;
            settingsProvider.GetValue("Shading.Alpha2", ref value54);
            this.Alpha2 = (short)value54;
            ushort value55 = 13;
            settingsProvider.GetValue("Shading.Alpha3", ref value55);
            this.Alpha3 = (short)value55;
            ushort value56 = 25;
            settingsProvider.GetValue("Shading.AlphaOfResistCover", ref value56);
            this.AlphaOfResistCover = (short)value56;
            ushort value57 = 25;
            settingsProvider.GetValue("Shading.AlphaOfInsulationWrap", ref value57);
            this.AlphaOfInsulationWrap = (short)value57;
            ushort value58 = 25;
            settingsProvider.GetValue("Shading.AlphaOfCover", ref value58);
            this.AlphaOfCover = (short)value58;
            bool value59 = true;
            settingsProvider.GetValue("Shading.AlphaSpecular", ref value59);
            this.AlphaSpecular = value59;
            // Assigned through the DivideLevel property, not the field, so the stored level also
            // rewrites divideSetting. The seed 3 gives Epsilon 2.0 and Maximum 60.
            int value60 = 3;
            settingsProvider.GetValue("Shading.DivideLevel", ref value60);
            this.DivideLevel = value60;
            double value61 = 50.0;
            settingsProvider.GetValue("Shading.BtnLength", ref value61);
            this.BtnLength = (float)value61;
            // The seed for BtnAngle and MovieAngle is a double literal that becomes the float
            // stored in the field after the (float) cast.
            double value62 = 0.699999988079071;
            settingsProvider.GetValue("Shading.BtnAngle", ref value62);
            this.BtnAngle = (float)value62;
            double value63 = 100.0;
            settingsProvider.GetValue("Shading.MovieLength", ref value63);
            this.MovieLength = (float)value63;
            double value64 = 0.699999988079071;
            settingsProvider.GetValue("Shading.MovieAngle", ref value64);
            this.MovieAngle = (float)value64;
            double value65 = 20.0;
            settingsProvider.GetValue("Shading.Speed", ref value65);
            this.Speed = (float)value65;
            double value66 = 150.0;
            settingsProvider.GetValue("Shading.InterferenceSizeW", ref value66);
            this.InterferenceSizeW = (float)value66;
            double value67 = 100.0;
            settingsProvider.GetValue("Shading.InterferenceSizeH", ref value67);
            this.InterferenceSizeH = (float)value67;
            double value68 = 400.0;
            settingsProvider.GetValue("Shading.InterferenceSizeL", ref value68);
            this.InterferenceSizeL = (float)value68;
            double value69 = 60.0;
            settingsProvider.GetValue("Shading.InterferenceAngle", ref value69);
            this.InterferenceAngle = (float)value69;
            double value70 = 1000.0;
            settingsProvider.GetValue("Shading.InterferenceLength", ref value70);
            this.InterferenceLength = (float)value70;
            double value71 = 200.0;
            settingsProvider.GetValue("Shading.PinSizeW", ref value71);
            this.PinSizeW = (float)value71;
            double value72 = 500.0;
            settingsProvider.GetValue("Shading.PinSizeH", ref value72);
            this.PinSizeH = (float)value72;
            double value73 = 200.0;
            settingsProvider.GetValue("Shading.PinTextSize", ref value73);
            this.PinTextSize = (float)value73;
            bool value74 = true;
            settingsProvider.GetValue("Shading.InterruptRender", ref value74);
            this.InterruptRender = value74;
            int value75 = 150;
            settingsProvider.GetValue("Shading.InterruptTime", ref value75);
            this.InterruptTime = value75;
            // UseVertexBuffer and MeasureOnePointMode are seeded with their current values, so
            // they keep their state when the provider supplies nothing new.
            bool useVertexBuffer = this.UseVertexBuffer;
            settingsProvider.GetValue("Shading.UseVertexBuffer", ref useVertexBuffer);
            this.UseVertexBuffer = useVertexBuffer;
            bool measureOnePointMode = this.MeasureOnePointMode;
            settingsProvider.GetValue("Shading.MeasureOnePointMode", ref measureOnePointMode);
            this.MeasureOnePointMode = measureOnePointMode;
            // Seeds 500.0, which differs from the field's 50.0 initializer. After Load the
            // effective default is 500.0.
            double moveEntityDistance = 500.0;
            settingsProvider.GetValue("Shading.MoveEntityDistance", ref moveEntityDistance);
            this.MoveEntityDistance = moveEntityDistance;
            // Reads keys "Shading.CustomColor0" to "Shading.CustomColor15" into
            // customColors[0..15]. Each one is seeded with the same constant before the read.
            for (int i = 0; i < 16; i++)
            {
                uint value76 = 16777215u;
                string name = "Shading.CustomColor" + i;
                settingsProvider.GetValue(name, ref value76);
                this.customColors[i] = value76;
            }
            
            // Keeps this instance reachable until every field assignment above has finished.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes settings with SetValue under the same keys and in roughly the same order as Load.
        /// It never writes the seed-only keys, such as CreateEdgeLine, Ambient, Diffuse, Specular,
        /// SpecularSharpness and UseEdgeLineColor, so after a save the per-material keys are the
        /// ones Load reads back directly.
        /// </summary>
        public void Save(SettingsProvider settingsProvider)
        {
            settingsProvider.SetValue<double>("Shading.ControllerClickAngle", this.ControllerClickAngle);
            settingsProvider.SetValue<double>("Shading.ControllerClickElevation", this.ControllerClickElevation);
            settingsProvider.SetValue<double>("Shading.ControllerClickLength", this.ControllerClickLength);
            settingsProvider.SetValue<double>("Shading.ControllerClickHeight", this.ControllerClickHeight);
            settingsProvider.SetValue<double>("Shading.ControllerSecAngle", this.ControllerSecAngle);
            settingsProvider.SetValue<double>("Shading.ControllerSecElevation", this.ControllerSecElevation);
            settingsProvider.SetValue<double>("Shading.ControllerSecLength", this.ControllerSecLength);
            settingsProvider.SetValue<double>("Shading.SweepLength", this.SweepLength);
            settingsProvider.SetValue<double>("Shading.SweepAngle", this.SweepAngle);
            settingsProvider.SetValue<double>("Shading.SweepDistance", this.SweepDistance);
            settingsProvider.SetValue<double>("Shading.PanelMouseWheel", this.PanelMouseWheel);
            // Uses the "PanelMouseAngle2" key to match Load.
            settingsProvider.SetValue<double>("Shading.PanelMouseAngle2", this.PanelMouseAngle);
            settingsProvider.SetValue<bool>("Shading.CreateBillboardText", this.CreateBillboardText);
            settingsProvider.SetValue<bool>("Shading.CreatePlaneText", this.CreatePlaneText);
            settingsProvider.SetValue<bool>("Shading.CreateLine", this.CreateLine);
            settingsProvider.SetValue<bool>("Shading.CreateMeasure", this.CreateMeasure);
            settingsProvider.SetValue<bool>("Shading.CreatePoint", this.CreatePoint);
            settingsProvider.SetValue<bool>("Shading.CreateImage", this.CreateImage);
            settingsProvider.SetValue<bool>("Shading.CreateGridLineMark", this.CreateGridLineMark);
            settingsProvider.SetValue<bool>("Shading.CreateRoom", this.CreateRoom);
            settingsProvider.SetValue<bool>("Shading.CreateZone", this.CreateZone);
            settingsProvider.SetValue<bool>("Shading.CreateInsert", this.CreateInsert);
            settingsProvider.SetValue<bool>("Shading.CreatePerforateSleeve", this.CreatePerforateSleeve);
            settingsProvider.SetValue<bool>("Shading.PointShow", this.PointShow);
            settingsProvider.SetValue<double>("Shading.Scale", this.Scale);
            settingsProvider.SetValue<double>("Shading.InsertDiameterM8", this.InsertDiameterM8);
            settingsProvider.SetValue<double>("Shading.InsertDiameterM10", this.InsertDiameterM10);
            settingsProvider.SetValue<double>("Shading.InsertDiameterM12", this.InsertDiameterM12);
            settingsProvider.SetValue<double>("Shading.InsertDiameterM16", this.InsertDiameterM16);
            settingsProvider.SetValue<double>("Shading.InsertDiameterM20", this.InsertDiameterM20);
            settingsProvider.SetValue<double>("Shading.InsertDepth", this.InsertDepth);
            // Only the per-material edge line flags are written. The shared CreateEdgeLine key
            // that Load uses as their seed is not updated.
            settingsProvider.SetValue<bool>("Shading.CreateOtherEdgeLine", this.CreateOtherEdgeLine);
            settingsProvider.SetValue<bool>("Shading.OtherLineLight", this.otherMaterial.LineLight);
            settingsProvider.SetValue<short>("Shading.OtherAmbient", this.otherMaterial.Ambient);
            settingsProvider.SetValue<short>("Shading.OtherDiffuse", this.otherMaterial.Diffuse);
            settingsProvider.SetValue<short>("Shading.OtherSpecular", this.otherMaterial.Specular);
            settingsProvider.SetValue<short>("Shading.OtherSpecularSharpness", this.otherMaterial.SpecularSharpness);
            settingsProvider.SetValue<bool>("Shading.OtherUseEdgeLineBrightness", this.otherMaterial.UseEdgeLineBrightness);
            settingsProvider.SetValue<short>("Shading.OtherEdgeLineBrightness", this.otherMaterial.EdgeLineBrightness);
            settingsProvider.SetValue<short>("Shading.OtherLineBrightness", this.otherMaterial.LineBrightness);
            settingsProvider.SetValue<bool>("Shading.CreateArchitectureEdgeLine", this.CreateArchitectureEdgeLine);
            settingsProvider.SetValue<bool>("Shading.ArchitectureLineLight", this.architectureMaterial.LineLight);
            settingsProvider.SetValue<short>("Shading.ArchitectureAmbient", this.architectureMaterial.Ambient);
            settingsProvider.SetValue<short>("Shading.ArchitectureDiffuse", this.architectureMaterial.Diffuse);
            settingsProvider.SetValue<short>("Shading.ArchitectureSpecular", this.architectureMaterial.Specular);
            settingsProvider.SetValue<short>("Shading.ArchitectureSpecularSharpness", this.architectureMaterial.SpecularSharpness);
            settingsProvider.SetValue<bool>("Shading.ArchitectureUseEdgeLineBrightness", this.architectureMaterial.UseEdgeLineBrightness);
            settingsProvider.SetValue<short>("Shading.ArchitectureEdgeLineBrightness", this.architectureMaterial.EdgeLineBrightness);
            settingsProvider.SetValue<short>("Shading.ArchitectureLineBrightness", this.architectureMaterial.LineBrightness);
            settingsProvider.SetValue<bool>("Shading.AntiAliasing", this.AntiAliasing);
            settingsProvider.SetValue<bool>("Shading.UseExternalColor", this.UseExternalColor);
            settingsProvider.SetValue<ShadingBackgroundTypes>("Shading.BackgroundType", this.BackgroundType);
            settingsProvider.SetValue<ShadingGradationTypes>("Shading.GradationType", this.GradationType);
            settingsProvider.SetValue<int>("Shading.GradationColor", this.GradationColor);
            settingsProvider.SetValue<int>("Shading.GradationShade", this.GradationShade);
            settingsProvider.SetValue<int>("Shading.SkyTopColor", this.SkyTopColor);
            settingsProvider.SetValue<int>("Shading.SkyButtomColor", this.SkyButtomColor);
            settingsProvider.SetValue<int>("Shading.EarthFarColor", this.EarthFarColor);
            settingsProvider.SetValue<int>("Shading.EarthNearColor", this.EarthNearColor);
            // ImageFileName is passed without an explicit type argument, unlike the other calls,
            // so the string type is inferred.
            settingsProvider.SetValue("Shading.ImageFileName", this.ImageFileName);
            settingsProvider.SetValue<AlphaModes>("Shading.AlphaMode", this.AlphaMode);
            settingsProvider.SetValue<AlphaModes>("Shading.AlphaOfResistCoverMode", this.AlphaOfResistCoverMode);
            settingsProvider.SetValue<AlphaModes>("Shading.AlphaOfInsulationWrapMode", this.AlphaOfInsulationWrapMode);
            settingsProvider.SetValue<AlphaModes>("Shading.AlphaOfCoverMode", this.AlphaOfCoverMode);
            // The short fields are written as ushort to match the ushort reads in Load. For
            // example, -1 is stored as 65535 and comes back as -1 when Load casts it to short.
            settingsProvider.SetValue<ushort>("Shading.Alpha1", (ushort)this.Alpha1);
            settingsProvider.SetValue<ushort>("Shading.Alpha2", (ushort)this.Alpha2);
            settingsProvider.SetValue<ushort>("Shading.Alpha3", (ushort)this.Alpha3);
            settingsProvider.SetValue<ushort>("Shading.AlphaOfResistCover", (ushort)this.AlphaOfResistCover);
            settingsProvider.SetValue<ushort>("Shading.AlphaOfInsulationWrap", (ushort)this.AlphaOfInsulationWrap);
            settingsProvider.SetValue<ushort>("Shading.AlphaOfCover", (ushort)this.AlphaOfCover);
            settingsProvider.SetValue<bool>("Shading.AlphaSpecular", this.AlphaSpecular);
            // Writes the raw field, not a value read from divideSetting, so Load can rebuild the
            // preset from the level alone.
            settingsProvider.SetValue<int>("Shading.DivideLevel", this.divideLevel);
            settingsProvider.SetValue<double>("Shading.BtnLength", (double)this.BtnLength);
            settingsProvider.SetValue<double>("Shading.BtnAngle", (double)this.BtnAngle);
            settingsProvider.SetValue<double>("Shading.MovieLength", (double)this.MovieLength);
            settingsProvider.SetValue<double>("Shading.MovieAngle", (double)this.MovieAngle);
            settingsProvider.SetValue<double>("Shading.Speed", (double)this.Speed);
            settingsProvider.SetValue<double>("Shading.InterferenceSizeW", (double)this.InterferenceSizeW);
            settingsProvider.SetValue<double>("Shading.InterferenceSizeH", (double)this.InterferenceSizeH);
            settingsProvider.SetValue<double>("Shading.InterferenceSizeL", (double)this.InterferenceSizeL);
            settingsProvider.SetValue<double>("Shading.InterferenceAngle", (double)this.InterferenceAngle);
            settingsProvider.SetValue<double>("Shading.InterferenceLength", (double)this.InterferenceLength);
            settingsProvider.SetValue<double>("Shading.PinSizeW", (double)this.PinSizeW);
            settingsProvider.SetValue<double>("Shading.PinSizeH", (double)this.PinSizeH);
            settingsProvider.SetValue<double>("Shading.PinTextSize", (double)this.PinTextSize);
            settingsProvider.SetValue<bool>("Shading.InterruptRender", this.InterruptRender);
            settingsProvider.SetValue<int>("Shading.InterruptTime", this.InterruptTime);
            settingsProvider.SetValue<bool>("Shading.UseVertexBuffer", this.UseVertexBuffer);
            settingsProvider.SetValue<bool>("Shading.MeasureOnePointMode", this.MeasureOnePointMode);
            settingsProvider.SetValue<double>("Shading.MoveEntityDistance", this.MoveEntityDistance);
            // Writes customColors[0..15] under "Shading.CustomColor0" to "Shading.CustomColor15",
            // the same 16 keys Load reads.
            for (int i = 0; i < 16; i++)
            {
                uint value = this.customColors[i];
                string name = "Shading.CustomColor" + i;
                settingsProvider.SetValue<uint>(name, value);
            }
            
            // Keeps this instance reachable until every field has been handed to the provider.
            GC.KeepAlive(this);
        }
    }
}
