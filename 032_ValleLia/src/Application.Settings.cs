/*
 * Exposes the user's persistent options as typed static properties, grouped as the option dialogs
 * group them, each tied to one key of the shared settings store in Application. Every getter reads
 * its key afresh through SettingKeys and falls back to a literal default when the key is absent.
 * Every setter writes straight back, so nothing is cached in these classes. ScrollRatio alone is
 * clamped on read, to at least 1; its setter stores any value. ColorSettings uses the stored
 * BlackBack flag to choose which colour table is in force on the screen.
 */
using ValleLia.Tools;
using System;

namespace ValleLia
{
    public partial class Application
    {
        /// <summary>Reads and writes one value of Settings under the group's prefix.</summary>
        private static class SettingKeys
        {
            /// <summary>
            /// The type of the default argument picks the overload and so the reader of the store:
            /// a literal 8 goes through GetInt32, 1.5f through GetSingle and 0.785 through
            /// GetDouble. Changing a default's literal type changes which reader is used for that
            /// key.
            /// </summary>
            public static bool Get(string key, bool defaultValue) { return settings.GetBoolean(key, defaultValue); }
            public static int Get(string key, int defaultValue) { return settings.GetInt32(key, defaultValue); }
            public static double Get(string key, double defaultValue) { return settings.GetDouble(key, defaultValue); }
            public static float Get(string key, float defaultValue) { return settings.GetSingle(key, defaultValue); }
            public static string Get(string key, string defaultValue) { return settings.GetString(key, defaultValue); }
            /// <summary>
            /// One generic writer serves every type, enums included. Callers pass the full key with
            /// their group prefix already attached, so no prefix is added here.
            /// </summary>
            public static void Set<T>(string key, T value) { settings.SetValue(key, value); }
        }

        /// <summary>The program-wide switches of the option dialogs, kept in Settings under "StaticSettings.".</summary>
        public static class StaticSettings
        {
            /// <summary>
            /// Each group has its own P, so the same short name in two groups makes two separate
            /// keys, such as StaticSettings.ShowScrollBar. Most keys repeat the property name, but
            /// a few differ: EnabledAutoBackup2, IsNonSearchColor, IsNonSearchColorExternal and
            /// General.SteelBasicWeight.
            /// </summary>
            private const string P = "StaticSettings.";

            /// <summary>The program's value lists (Application.ValueLists), as the settings pages read them.</summary>
            public static ValueLists ValueLists { get { return Application.ValueLists; } }

            /// <summary>
            /// The members take the implicit values 0 to 3 in the order written. Double, the first,
            /// is the default that DoubleSingleOfViewportBar reads.
            /// </summary>
            public enum DoubleSingleFlags
            {
                Double,
                Single,
                AllDouble,
                AllSingle,
            }

            public static ShadingSettings.AlphaModes AlphaModeOfViewportBar
            {
                // Read with GetEnum on the store directly, since SettingKeys has no enum overload.
                // The default is the enum's zero value.
                get { return settings.GetEnum(P + "AlphaModeOfViewportBar", default(ShadingSettings.AlphaModes)); }
                // The enum value goes through the generic Set with its own enum type.
                set { SettingKeys.Set(P + "AlphaModeOfViewportBar", value); }
            }
            public static DoubleSingleFlags DoubleSingleOfViewportBar
            {
                // Double is given explicitly here, where the alpha mode above relies on default().
                get { return settings.GetEnum(P + "DoubleSingleOfViewportBar", DoubleSingleFlags.Double); }
                set { SettingKeys.Set(P + "DoubleSingleOfViewportBar", value); }
            }
            /// <summary>Minutes between two automatic backups.</summary>
            public static int AutoBackupSpan { get { return SettingKeys.Get(P + "AutoBackupSpan", 60); } set { SettingKeys.Set(P + "AutoBackupSpan", value); } }
            /// <summary>Days a backup is kept.</summary>
            public static int DeleteBackupSpan { get { return SettingKeys.Get(P + "DeleteBackupSpan", 30); } set { SettingKeys.Set(P + "DeleteBackupSpan", value); } }
            /// <summary>
            /// The key ends in 2, unlike the property name, so a value saved under a plain
            /// EnabledAutoBackup key is not read by this property.
            /// </summary>
            public static bool EnabledAutoBackup { get { return SettingKeys.Get(P + "EnabledAutoBackup2", true); } set { SettingKeys.Set(P + "EnabledAutoBackup2", value); } }
            public static bool EnabledAutoBackupOfOverwrite { get { return SettingKeys.Get(P + "EnabledAutoBackupOfOverwrite", true); } set { SettingKeys.Set(P + "EnabledAutoBackupOfOverwrite", value); } }
            public static bool EnabledAutoBackupOfOverwriteLowerVersion { get { return SettingKeys.Get(P + "EnabledAutoBackupOfOverwriteLowerVersion", true); } set { SettingKeys.Set(P + "EnabledAutoBackupOfOverwriteLowerVersion", value); } }
            public static bool EnabledDeleteBackup { get { return SettingKeys.Get(P + "EnabledDeleteBackup", true); } set { SettingKeys.Set(P + "EnabledDeleteBackup", value); } }
            public static bool EntityTreeFolderLink { get { return SettingKeys.Get(P + "EntityTreeFolderLink", false); } set { SettingKeys.Set(P + "EntityTreeFolderLink", value); } }
            public static bool HiddenLineSimpleMode { get { return SettingKeys.Get(P + "HiddenLineSimpleMode", false); } set { SettingKeys.Set(P + "HiddenLineSimpleMode", value); } }
            public static bool IsLookupInShading { get { return SettingKeys.Get(P + "IsLookupInShading", false); } set { SettingKeys.Set(P + "IsLookupInShading", value); } }
            public static bool IsLookupInViewportBar { get { return SettingKeys.Get(P + "IsLookupInViewportBar", false); } set { SettingKeys.Set(P + "IsLookupInViewportBar", value); } }
            public static bool IsTrueIsometricView { get { return SettingKeys.Get(P + "IsTrueIsometricView", false); } set { SettingKeys.Set(P + "IsTrueIsometricView", value); } }
            /// <summary>
            /// The key is IsNonSearchColor without Use. Renaming the property leaves the key, and
            /// so the stored value, as it is.
            /// </summary>
            public static bool IsUseNonSearchColor { get { return SettingKeys.Get(P + "IsNonSearchColor", true); } set { SettingKeys.Set(P + "IsNonSearchColor", value); } }
            public static bool IsUseNonSearchColorExternal { get { return SettingKeys.Get(P + "IsNonSearchColorExternal", true); } set { SettingKeys.Set(P + "IsNonSearchColorExternal", value); } }
            /// <summary>
            /// The default 8 is an int, so the value is read through GetInt32 and narrowed to
            /// short; in the default unchecked context only the low 16 bits survive the cast. The
            /// setter passes a short to the generic Set.
            /// </summary>
            public static short NonSearchColor { get { return (short)SettingKeys.Get(P + "NonSearchColor", 8); } set { SettingKeys.Set(P + "NonSearchColor", value); } }
            public static short NonSearchColorExternal { get { return (short)SettingKeys.Get(P + "NonSearchColorExternal", 8); } set { SettingKeys.Set(P + "NonSearchColorExternal", value); } }
            public static int KeepDrawEntityCount { get { return SettingKeys.Get(P + "KeepDrawEntityCount", 0); } set { SettingKeys.Set(P + "KeepDrawEntityCount", value); } }
            public static bool MeasureRubber { get { return SettingKeys.Get(P + "MeasureRubber", true); } set { SettingKeys.Set(P + "MeasureRubber", value); } }
            public static bool MoveMouseCursorOnContextForm { get { return SettingKeys.Get(P + "MoveMouseCursorOnContextForm", true); } set { SettingKeys.Set(P + "MoveMouseCursorOnContextForm", value); } }
            public static bool OrbitModeOfViewportBar { get { return SettingKeys.Get(P + "OrbitModeOfViewportBar", false); } set { SettingKeys.Set(P + "OrbitModeOfViewportBar", value); } }
            public static bool PerformZoomByScroll { get { return SettingKeys.Get(P + "PerformZoomByScroll", true); } set { SettingKeys.Set(P + "PerformZoomByScroll", value); } }
            /// <summary>The part of the window's size that one scroll step moves.</summary>
            public static int ScrollRatio { get { return System.Math.Max(1, SettingKeys.Get(P + "ScrollRatio", 5)); } set { SettingKeys.Set(P + "ScrollRatio", value); } }
            /// <summary>
            /// The 1.5f literal routes this key through GetSingle rather than GetDouble.
            /// </summary>
            public static float ZoomRatio { get { return SettingKeys.Get(P + "ZoomRatio", 1.5f); } set { SettingKeys.Set(P + "ZoomRatio", value); } }
            public static bool ShowTopArchiBalloon { get { return SettingKeys.Get(P + "ShowTopArchiBalloon", true); } set { SettingKeys.Set(P + "ShowTopArchiBalloon", value); } }
            public static bool ShowBottomArchiBalloon { get { return SettingKeys.Get(P + "ShowBottomArchiBalloon", true); } set { SettingKeys.Set(P + "ShowBottomArchiBalloon", value); } }
            public static bool ShowLeftArchiBalloon { get { return SettingKeys.Get(P + "ShowLeftArchiBalloon", true); } set { SettingKeys.Set(P + "ShowLeftArchiBalloon", value); } }
            public static bool ShowRightArchiBalloon { get { return SettingKeys.Get(P + "ShowRightArchiBalloon", true); } set { SettingKeys.Set(P + "ShowRightArchiBalloon", value); } }
            public static bool ShowClipHideEntity { get { return SettingKeys.Get(P + "ShowClipHideEntity", false); } set { SettingKeys.Set(P + "ShowClipHideEntity", value); } }
            public static bool ShowCommonTopPlaneEntitiesInViewportBar { get { return SettingKeys.Get(P + "ShowCommonTopPlaneEntitiesInViewportBar", true); } set { SettingKeys.Set(P + "ShowCommonTopPlaneEntitiesInViewportBar", value); } }
            public static bool ShowPrivateEntitiesInViewportBar { get { return SettingKeys.Get(P + "ShowPrivateEntitiesInViewportBar", true); } set { SettingKeys.Set(P + "ShowPrivateEntitiesInViewportBar", value); } }
            public static bool ShowCrossCursor { get { return SettingKeys.Get(P + "ShowCrossCursor", false); } set { SettingKeys.Set(P + "ShowCrossCursor", value); } }
            public static bool ShowScrollBar { get { return SettingKeys.Get(P + "ShowScrollBar", true); } set { SettingKeys.Set(P + "ShowScrollBar", value); } }
            public static bool ShowShadingPosition { get { return SettingKeys.Get(P + "ShowShadingPosition", false); } set { SettingKeys.Set(P + "ShowShadingPosition", value); } }
            public static bool ShowViewportBarArchiBaseLine { get { return SettingKeys.Get(P + "ShowViewportBarArchiBaseLine", true); } set { SettingKeys.Set(P + "ShowViewportBarArchiBaseLine", value); } }
            public static bool TakeWheelMessage { get { return SettingKeys.Get(P + "TakeWheelMessage", true); } set { SettingKeys.Set(P + "TakeWheelMessage", value); } }
            /// <summary>Steel's weight per volume, kg per square millimetre and metre.</summary>
            public static double SteelBasicWeight { get { return SettingKeys.Get(P + "General.SteelBasicWeight", 0.785); } set { SettingKeys.Set(P + "General.SteelBasicWeight", value); } }
        }

        /// <summary>How entities are picked, kept in Settings under "SelectEntitySettings.".</summary>
        public static class SelectEntitySettings
        {
            private const string P = "SelectEntitySettings.";

            /// <summary>
            /// The keys of this group read as SelectEntitySettings.AppendMode and so on, with no
            /// other nesting.
            /// </summary>
            public static bool AppendMode { get { return SettingKeys.Get(P + "AppendMode", false); } set { SettingKeys.Set(P + "AppendMode", value); } }
            public static bool FixSelectBar { get { return SettingKeys.Get(P + "FixSelectBar", false); } set { SettingKeys.Set(P + "FixSelectBar", value); } }
            public static bool IntersectsMode { get { return SettingKeys.Get(P + "IntersectsMode", false); } set { SettingKeys.Set(P + "IntersectsMode", value); } }
            public static int RangeMode { get { return SettingKeys.Get(P + "RangeMode", 0); } set { SettingKeys.Set(P + "RangeMode", value); } }
            /// <summary>
            /// Returns the default 50 when the key is absent. No range is applied here, so callers
            /// get whatever value was stored.
            /// </summary>
            public static int RangeRubberOpacity { get { return SettingKeys.Get(P + "RangeRubberOpacity", 50); } set { SettingKeys.Set(P + "RangeRubberOpacity", value); } }
            public static bool SameBaseFloorOnly { get { return SettingKeys.Get(P + "SameBaseFloorOnly", false); } set { SettingKeys.Set(P + "SameBaseFloorOnly", value); } }
            public static bool SelectArchiBaseLine { get { return SettingKeys.Get(P + "SelectArchiBaseLine", true); } set { SettingKeys.Set(P + "SelectArchiBaseLine", value); } }
            public static bool SelectGroup { get { return SettingKeys.Get(P + "SelectGroup", true); } set { SettingKeys.Set(P + "SelectGroup", value); } }
            public static bool ShowHeightSizeHandle { get { return SettingKeys.Get(P + "ShowHeightSizeHandle", true); } set { SettingKeys.Set(P + "ShowHeightSizeHandle", value); } }
            public static int ShowSearchEntityMode { get { return SettingKeys.Get(P + "ShowSearchEntityMode", 0); } set { SettingKeys.Set(P + "ShowSearchEntityMode", value); } }
            /// <summary>Milliseconds before a searched entity shows.</summary>
            public static int ShowSearchEntityTime { get { return SettingKeys.Get(P + "ShowSearchEntityTime", 500); } set { SettingKeys.Set(P + "ShowSearchEntityTime", value); } }
            public static bool ShowSelectBar { get { return SettingKeys.Get(P + "ShowSelectBar", true); } set { SettingKeys.Set(P + "ShowSelectBar", value); } }
            public static bool UsedViewportBaseAngle { get { return SettingKeys.Get(P + "UsedViewportBaseAngle", false); } set { SettingKeys.Set(P + "UsedViewportBaseAngle", value); } }
        }

        /// <summary>The defaults of point picking, kept in Settings under "SelectPointSettings.".</summary>
        public static class SelectPointSettings
        {
            private const string P = "SelectPointSettings.";

            public static bool Revise { get { return SettingKeys.Get(P + "Revise", true); } set { SettingKeys.Set(P + "Revise", value); } }
            public static bool Search { get { return SettingKeys.Get(P + "Search", true); } set { SettingKeys.Set(P + "Search", value); } }
            public static bool ZRevise { get { return SettingKeys.Get(P + "ZRevise", true); } set { SettingKeys.Set(P + "ZRevise", value); } }
            public static bool DragZRevise { get { return SettingKeys.Get(P + "DragZRevise", true); } set { SettingKeys.Set(P + "DragZRevise", value); } }
            public static bool ProjectRevise { get { return SettingKeys.Get(P + "ProjectRevise", false); } set { SettingKeys.Set(P + "ProjectRevise", value); } }
            public static bool SearchPointMaskPinned { get { return SettingKeys.Get(P + "SearchPointMaskPinned", false); } set { SettingKeys.Set(P + "SearchPointMaskPinned", value); } }
            public static bool EnableAddAdditionalPointBySelect { get { return SettingKeys.Get(P + "EnableAddAdditionalPointBySelect", true); } set { SettingKeys.Set(P + "EnableAddAdditionalPointBySelect", value); } }
            /// <summary>
            /// The paper and model pitches are separate keys, with defaults of 1 and 50 for length
            /// and 10 and 100 for drag. Nothing here ties a paper value to its model value.
            /// </summary>
            public static double LengthPitchPaper { get { return SettingKeys.Get(P + "LengthPitchPaper", 1.0); } set { SettingKeys.Set(P + "LengthPitchPaper", value); } }
            public static double LengthPitchModel { get { return SettingKeys.Get(P + "LengthPitchModel", 50.0); } set { SettingKeys.Set(P + "LengthPitchModel", value); } }
            public static double DragPitchPaper { get { return SettingKeys.Get(P + "DragPitchPaper", 10.0); } set { SettingKeys.Set(P + "DragPitchPaper", value); } }
            public static double DragPitchModel { get { return SettingKeys.Get(P + "DragPitchModel", 100.0); } set { SettingKeys.Set(P + "DragPitchModel", value); } }
            /// <summary>The angle steps, as the angle list writes them.</summary>
            public static string AnglePitchPoint { get { return SettingKeys.Get(P + "AnglePitchPoint", "15"); } set { SettingKeys.Set(P + "AnglePitchPoint", value); } }
            /// <summary>
            /// Kept apart from AnglePitchPoint, which stores text with the same default of 15; the
            /// two keys are read and written independently.
            /// </summary>
            public static double AnglePitchAngle { get { return SettingKeys.Get(P + "AnglePitchAngle", 15.0); } set { SettingKeys.Set(P + "AnglePitchAngle", value); } }
            /// <summary>
            /// The numerator and denominator are separate doubles, defaulting to 1 and 2. Any
            /// value, zero included, is stored as given.
            /// </summary>
            public static double DivideNumerator { get { return SettingKeys.Get(P + "DivideNumerator", 1.0); } set { SettingKeys.Set(P + "DivideNumerator", value); } }
            public static double DivideDenominator { get { return SettingKeys.Get(P + "DivideDenominator", 2.0); } set { SettingKeys.Set(P + "DivideDenominator", value); } }
        }

        /// <summary>How drawings are drawn on the screen, kept in Settings under "DrawingSettings.".</summary>
        public static class DrawingSettings
        {
            private const string P = "DrawingSettings.";

            /// <summary>How finely curves are split into lines.</summary>
            public static int DivideLevel { get { return SettingKeys.Get(P + "DivideLevel", 2); } set { SettingKeys.Set(P + "DivideLevel", value); } }
            /// <summary>Millimetres on the screen below which an entity is not drawn.</summary>
            public static double DrawMinimumSize { get { return SettingKeys.Get(P + "DrawMinimumSize", 0.0); } set { SettingKeys.Set(P + "DrawMinimumSize", value); } }
            /// <summary>
            /// Read as a double with the default 0.0, like DrawMinimumSize above.
            /// </summary>
            public static double TextMinimumSize { get { return SettingKeys.Get(P + "TextMinimumSize", 0.0); } set { SettingKeys.Set(P + "TextMinimumSize", value); } }
            public static bool FixPenWidth { get { return SettingKeys.Get(P + "FixPenWidth", false); } set { SettingKeys.Set(P + "FixPenWidth", value); } }
            public static double MaxPenWidth { get { return SettingKeys.Get(P + "MaxPenWidth", 0.0); } set { SettingKeys.Set(P + "MaxPenWidth", value); } }
            /// <summary>
            /// The float default routes this key through GetSingle; DrawingSettings' other numbers
            /// are doubles or ints.
            /// </summary>
            public static float PenWidthScale { get { return SettingKeys.Get(P + "PenWidthScale", 1.0f); } set { SettingKeys.Set(P + "PenWidthScale", value); } }
            /// <summary>Scale of the rubber band's texts; below zero the drawing's own scale is used.</summary>
            public static float RubberTextScale { get { return SettingKeys.Get(P + "RubberTextScale", -1.0f); } set { SettingKeys.Set(P + "RubberTextScale", value); } }
        }

        /// <summary>The parts options, kept in Settings under "PartsOptionSettings.".</summary>
        public static class PartsOptionSettings
        {
            private const string P = "PartsOptionSettings.";

            public static bool ExtendedInfoToolTip { get { return SettingKeys.Get(P + "ExtendedInfoToolTip", false); } set { SettingKeys.Set(P + "ExtendedInfoToolTip", value); } }
            public static bool IgnoreDrawingLanguageCheck { get { return SettingKeys.Get(P + "IgnoreDrawingLanguageCheck", false); } set { SettingKeys.Set(P + "IgnoreDrawingLanguageCheck", value); } }
            public static bool OverlapParts3D { get { return SettingKeys.Get(P + "OverlapParts3D", false); } set { SettingKeys.Set(P + "OverlapParts3D", value); } }
            public static bool ShowAllPartsProperties { get { return SettingKeys.Get(P + "ShowAllPartsProperties", false); } set { SettingKeys.Set(P + "ShowAllPartsProperties", value); } }
            public static bool ShowPaintArea { get { return SettingKeys.Get(P + "ShowPaintArea", false); } set { SettingKeys.Set(P + "ShowPaintArea", value); } }
        }

        /// <summary>The pen colours on a black background.</summary>
        public static Colors BlackBackColors { get; } = new Colors();

        /// <summary>The colours in force on the screen and in shading.</summary>
        public static class ColorSettings
        {
            /// <summary>
            /// Has no setter. SetBlackBack writes the same key, and each read goes back to the
            /// store, so DisplayColors follows a change at once.
            /// </summary>
            public static bool BlackBack { get { return SettingKeys.Get("ColorSettings.BlackBack", false); } }

            public static void SetBlackBack(bool isSetBlackBack)
            {
                SettingKeys.Set("ColorSettings.BlackBack", isSetBlackBack);
            }

            /// <summary>
            /// Picks the table on every read: the separate BlackBackColors table when BlackBack is
            /// on, otherwise Application.Colors.
            /// </summary>
            public static Colors DisplayColors { get { return BlackBack ? BlackBackColors : Colors; } }
            /// <summary>
            /// Always Application.Colors, whatever BlackBack says.
            /// </summary>
            public static Colors ShadingColors { get { return Colors; } }
        }
    }
}
