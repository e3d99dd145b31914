/*
 * Holds the options for showing hidden lines. These cover which kinds of item are targeted, the
 * pen pattern for hidden lines, a second pen pattern limited to a list of entity types, the line
 * gaps for single and double clicks, and whether purpose order and route direction are taken into
 * account. The constructor sets the defaults, Load overwrites them key by key from a
 * SettingsProvider, and Save writes them back together with a version number. At the end of
 * reading, Load calls Convert, which rewrites an entity type list stored by version 0 settings
 * into the current names, so old and new saves end up in the same form.
 */
using ValleLia.Tools;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// Fields are public and are read and changed directly by callers. All keys used by Load and
    /// Save start with HiddenLine.
    /// </summary>
    public class HiddenLineSettings
    {
        /// <summary>
        /// Save writes the same number as a literal 1 under HiddenLine.Version. Load treats a
        /// stored value below 1 as the old format.
        /// </summary>
        public const int Version = 1;

        /// <summary>隠線表示</summary>
        public bool IsAllChecked;

        /// <summary>対象アイテムの種類 - 現在のビューのみを対象(true：現在のビュー、false：全アイテム)</summary>
        public bool IsCurrentViewChecked;

        /// <summary>対象アイテムの種類 - 完了したアイテム(false)を対象とするか、修正のために私が追加したアイテム(true)とするか</summary>
        public bool IsAddChecked;

        /// <summary>対象アイテムの種類 - 配</summary>
        public bool CheckPipe;

        /// <summary>対象アイテムの種類 - ダ</summary>
        public bool CheckDuct;

        /// <summary>対象アイテムの種類 - 電</summary>
        public bool CheckElectric;

        /// <summary>対象アイテムの種類 - 機</summary>
        public bool CheckMachine;

        /// <summary>対象アイテムの種類 - 構造</summary>
        public bool CheckArchitecture;

        /// <summary>対象アイテムの種類 - 鉄骨</summary>
        public bool CheckSteel;

        /// <summary>対象アイテムの種類 - 2D</summary>
        public bool Check2D;

        /// <summary>対象アイテムの種類 - 3D</summary>
        public bool Check3D;

        /// <summary>対象アイテムの種類 - 外部参照</summary>
        public bool CheckExternal;

        /// <summary>対象アイテムの種類 - ダクト・配管スペースの中心線を対象とする</summary>
        public bool CheckRouteCenterLine;

        /// <summary>被隠線のペンパターン</summary>
        public short HidePenPattern;

        /// <summary>被隠線のペンパターン - 対象アイテムの種類を再限定する設定の有効化</summary>
        public bool EnabledHidePenPattern2;

        /// <summary>被隠線のペンパターン - 対象アイテムの種類を再限定する設定の被隠線のペンパターン</summary>
        public short HidePenPattern2;

        /// <summary>被隠線のペンパターン - 対象アイテムの種類を再限定する設定の対象アイテムの種類</summary>
        public StringCollection TargetEntityTypesOfHidePenPattern2;

        /// <summary>被隠アイテム側が線の重なり判定される対象</summary>
        public bool CheckCrossLine;

        /// <summary>複線間隔(ダブルクリック時)</summary>
        public float LineGapDouble;

        /// <summary>複線間隔(シングルクリック時)</summary>
        public float LineGapSingle;

        /// <summary>ダブルクリック時に複線間隔を使用する</summary>
        public bool CheckDoubleLineGap;

        /// <summary>選択中のダクト・配管の目的を対象</summary>
        public bool IsPurposeChecked;

        /// <summary>目的の上下関係</summary>
        public bool CheckPurposeOrder;

        /// <summary>ダクト・配管の経路線の上下関係</summary>
        public bool CheckRouteDirection;

        public bool IsRouteDirectionVChecked;

        /// <summary>
        /// Defaults used when nothing is loaded: pipe, duct, machine and electric items are
        /// targeted, while architecture, steel, 2D, 3D, external references and route centre lines
        /// are not. The second pen pattern is enabled for the two entity types added below.
        /// </summary>
        public HiddenLineSettings()
        {
            IsAllChecked = true;
            IsCurrentViewChecked = false;
            IsAddChecked = false;
            CheckPipe = true;
            CheckDuct = true;
            CheckMachine = true;
            CheckElectric = true;
            CheckArchitecture = false;
            CheckSteel = false;
            Check2D = false;
            Check3D = false;
            CheckExternal = false;
            CheckRouteCenterLine = false;
            HidePenPattern = 0;
            EnabledHidePenPattern2 = true;
            HidePenPattern2 = 21;
            // Load replaces this collection only when it reads a count of 0 or more, so these two
            // entries survive loading settings that never stored the list.
            TargetEntityTypesOfHidePenPattern2 = new StringCollection();
            TargetEntityTypesOfHidePenPattern2.Add("ダクト");
            TargetEntityTypesOfHidePenPattern2.Add("機器・器具");
            CheckCrossLine = false;
            CheckDoubleLineGap = false;
            // A gap of 1 is used for single clicks. GetGap returns the double-click gap only once
            // CheckDoubleLineGap is set.
            LineGapDouble = 1;
            LineGapSingle = 1;
            IsPurposeChecked = false;
            CheckPurposeOrder = true;
            CheckRouteDirection = true;
            IsRouteDirectionVChecked = false;
        }

        /// <summary>指定されたクリック操作により、隠線を表示する際のライン間隔を取得する</summary>
        /// <param name="single">シングルクリック操作で隠線を表示する場合は true に、ダブルクリック操作で隠線を表示する場合は false にします</param>
        /// <returns>ラインを表示しないことを示す場合は 0、ラインを表示する場合は間隔の値を返します</returns>
        public float GetGap([MarshalAs(UnmanagedType.U1)] bool single)
        {
            // Example with the defaults: GetGap(true) returns LineGapSingle, which is 1, and
            // GetGap(false) returns 0 because CheckDoubleLineGap is false. After
            // CheckDoubleLineGap is set to true, GetGap(false) returns LineGapDouble.
            if (single)
            {
                return LineGapSingle;
            }
            else if (CheckDoubleLineGap)
            {
                return LineGapDouble;
            }
            return 0;
        }

        /// <summary>
        /// 設定値を指定された SettingsProvider から読み込みます
        /// </summary>
        /// <param name="settingsProvider">設定値の読み込み元</param>
        public void Load(SettingsProvider settingsProvider)
        {
            // Starts at 0, so settings saved without a version key count as version 0 and are
            // converted by Convert at the end.
            int version = 0;
            settingsProvider.GetValue("HiddenLine.Version", ref version);

            // Each value is seeded with the current field. When the provider leaves the ref
            // argument untouched, the field keeps its current or default value. The same pattern
            // repeats for every setting below.
            bool isAllChecked = IsAllChecked;
            settingsProvider.GetValue("HiddenLine.IsAllChecked", ref isAllChecked);
            IsAllChecked = isAllChecked;

            bool isAddChecked = IsAddChecked;
            settingsProvider.GetValue("HiddenLine.IsAddChecked", ref isAddChecked);
            IsAddChecked = isAddChecked;

            bool checkPipe = CheckPipe;
            settingsProvider.GetValue("HiddenLine.CheckPipe", ref checkPipe);
            CheckPipe = checkPipe;

            bool checkDuct = CheckDuct;
            settingsProvider.GetValue("HiddenLine.CheckDuct", ref checkDuct);
            CheckDuct = checkDuct;

            bool checkMachine = CheckMachine;
            settingsProvider.GetValue("HiddenLine.CheckMachine", ref checkMachine);
            CheckMachine = checkMachine;

            bool checkElectric = CheckElectric;
            settingsProvider.GetValue("HiddenLine.CheckElectric", ref checkElectric);
            CheckElectric = checkElectric;

            bool checkArchitecture = CheckArchitecture;
            settingsProvider.GetValue("HiddenLine.CheckArchitecture", ref checkArchitecture);
            CheckArchitecture = checkArchitecture;

            bool checkSteel = CheckSteel;
            settingsProvider.GetValue("HiddenLine.CheckSteel", ref checkSteel);
            CheckSteel = checkSteel;

            bool check2D = Check2D;
            settingsProvider.GetValue("HiddenLine.Check2D", ref check2D);
            Check2D = check2D;

            bool check3D = Check3D;
            settingsProvider.GetValue("HiddenLine.Check3D", ref check3D);
            Check3D = check3D;

            bool checkExternal = CheckExternal;
            settingsProvider.GetValue("HiddenLine.CheckExternal", ref checkExternal);
            CheckExternal = checkExternal;

            bool checkRouteCenterLine = CheckRouteCenterLine;
            settingsProvider.GetValue("HiddenLine.CheckRouteCenterLine", ref checkRouteCenterLine);
            CheckRouteCenterLine = checkRouteCenterLine;

            // Pen pattern numbers are passed through as short values with no range check.
            short hidePenPattern = HidePenPattern;
            settingsProvider.GetValue("HiddenLine.HidePenPattern", ref hidePenPattern);
            HidePenPattern = hidePenPattern;

            bool enabledHidePenPattern2 = EnabledHidePenPattern2;
            settingsProvider.GetValue("HiddenLine.EnabledHidePenPattern2", ref enabledHidePenPattern2);
            EnabledHidePenPattern2 = enabledHidePenPattern2;

            short hidePenPattern2 = HidePenPattern2;
            settingsProvider.GetValue("HiddenLine.HidePenPattern2", ref hidePenPattern2);
            HidePenPattern2 = hidePenPattern2;

            // -1 marks that no count was read. A stored count of 0 still replaces the default list
            // with an empty one, and that is how Save records a null list.
            int targetEntityTypesOfHidePenPattern2Count = -1;
            settingsProvider.GetValue("HiddenLine.TargetEntityTypesOfHidePenPattern2.Count", ref targetEntityTypesOfHidePenPattern2Count);
            if (targetEntityTypesOfHidePenPattern2Count >= 0)
            {
                // A new collection is built instead of clearing the old one, so a caller holding
                // the previous collection keeps its contents.
                TargetEntityTypesOfHidePenPattern2 = new StringCollection();
                for (int i = 0; i < targetEntityTypesOfHidePenPattern2Count; i++)
                {
                    string value = "";
                    settingsProvider.GetValue($"HiddenLine.TargetEntityTypesOfHidePenPattern2.{i}", ref value);
                    var data = value;
                    // Empty entries and repeats are dropped, so the list can end up shorter than
                    // the stored count.
                    if (!string.IsNullOrEmpty(data))
                    {
                        if (!TargetEntityTypesOfHidePenPattern2.Contains(data))
                        {
                            TargetEntityTypesOfHidePenPattern2.Add(data);
                        }
                    }
                }
            }

            bool checkCrossLine = CheckCrossLine;
            settingsProvider.GetValue("HiddenLine.CheckCrossLine", ref checkCrossLine);
            CheckCrossLine = checkCrossLine;

            bool checkDoubleLineGap = CheckDoubleLineGap;
            settingsProvider.GetValue("HiddenLine.CheckDoubleLineGap", ref checkDoubleLineGap);
            CheckDoubleLineGap = checkDoubleLineGap;

            // Gaps are read as floats without a range check, so a stored 0 or negative value is
            // what GetGap later returns.
            float lineGapDouble = LineGapDouble;
            settingsProvider.GetValue("HiddenLine.LineGapDouble", ref lineGapDouble);
            LineGapDouble = lineGapDouble;

            float lineGapSingle = LineGapSingle;
            settingsProvider.GetValue("HiddenLine.LineGapSingle", ref lineGapSingle);
            LineGapSingle = lineGapSingle;

            bool isPurposeChecked = IsPurposeChecked;
            settingsProvider.GetValue("HiddenLine.IsPurposeChecked", ref isPurposeChecked);
            IsPurposeChecked = isPurposeChecked;

            bool checkPurposeOrder = CheckPurposeOrder;
            settingsProvider.GetValue("HiddenLine.CheckPurposeOrder", ref checkPurposeOrder);
            CheckPurposeOrder = checkPurposeOrder;

            bool checkRouteDirection = CheckRouteDirection;
            settingsProvider.GetValue("HiddenLine.CheckRouteDirection", ref checkRouteDirection);
            CheckRouteDirection = checkRouteDirection;

            bool isRouteDirectionVChecked = IsRouteDirectionVChecked;
            settingsProvider.GetValue("HiddenLine.IsRouteDirectionVChecked", ref isRouteDirectionVChecked);
            IsRouteDirectionVChecked = isRouteDirectionVChecked;

            // Convert runs after every value has been read, so it sees the loaded list, or the
            // default list when none was stored.
            Convert(version);
        }

        /// <summary>
        /// 設定値を指定された SettingsProvider に保存します
        /// </summary>
        /// <param name="settingsProvider">設定値の保存先</param>
        public void Save(SettingsProvider settingsProvider)
        {
            // Version 1 is written on every save, so the next Load skips the conversion.
            settingsProvider.SetValue("HiddenLine.Version", 1);

            settingsProvider.SetValue("HiddenLine.IsAllChecked", IsAllChecked);

            settingsProvider.SetValue("HiddenLine.IsAddChecked", IsAddChecked);
            settingsProvider.SetValue("HiddenLine.CheckPipe", CheckPipe);
            settingsProvider.SetValue("HiddenLine.CheckDuct", CheckDuct);
            settingsProvider.SetValue("HiddenLine.CheckMachine", CheckMachine);
            settingsProvider.SetValue("HiddenLine.CheckElectric", CheckElectric);
            settingsProvider.SetValue("HiddenLine.CheckArchitecture", CheckArchitecture);
            settingsProvider.SetValue("HiddenLine.CheckSteel", CheckSteel);
            settingsProvider.SetValue("HiddenLine.Check2D", Check2D);
            settingsProvider.SetValue("HiddenLine.Check3D", Check3D);
            settingsProvider.SetValue("HiddenLine.CheckExternal", CheckExternal);
            settingsProvider.SetValue("HiddenLine.CheckRouteCenterLine", CheckRouteCenterLine);

            settingsProvider.SetValue("HiddenLine.HidePenPattern", HidePenPattern);
            settingsProvider.SetValue("HiddenLine.EnabledHidePenPattern2", EnabledHidePenPattern2);
            settingsProvider.SetValue("HiddenLine.HidePenPattern2", HidePenPattern2);
            // Only non-empty entries are written, numbered from 0 with no gaps, and the count
            // written afterwards is the number actually saved. For example, a list of ダクト, an
            // empty string and 機器・器具 saves indices 0 and 1 and a count of 2.
            var targetEntityTypesOfHidePenPattern2 = TargetEntityTypesOfHidePenPattern2;
            if (targetEntityTypesOfHidePenPattern2 != null)
            {
                int savedCount = 0;
                foreach (var targetEntityType in targetEntityTypesOfHidePenPattern2)
                {
                    if (!string.IsNullOrEmpty(targetEntityType))
                    {
                        settingsProvider.SetValue($"HiddenLine.TargetEntityTypesOfHidePenPattern2.{savedCount}", targetEntityType);
                        savedCount++;
                    }
                }
                settingsProvider.SetValue("HiddenLine.TargetEntityTypesOfHidePenPattern2.Count", savedCount);
            }
            else
            {
                // A null list is stored as count 0, which Load reads back as an empty collection,
                // not null.
                settingsProvider.SetValue("HiddenLine.TargetEntityTypesOfHidePenPattern2.Count", 0);
            }

            settingsProvider.SetValue("HiddenLine.CheckCrossLine", CheckCrossLine);
            settingsProvider.SetValue("HiddenLine.CheckDoubleLineGap", CheckDoubleLineGap);
            float lineGapDouble = LineGapDouble;
            settingsProvider.SetValue("HiddenLine.LineGapDouble", lineGapDouble);
            float lineGapSingle = LineGapSingle;
            settingsProvider.SetValue("HiddenLine.LineGapSingle", lineGapSingle);

            settingsProvider.SetValue("HiddenLine.IsPurposeChecked", IsPurposeChecked);
            settingsProvider.SetValue("HiddenLine.CheckPurposeOrder", CheckPurposeOrder);

            settingsProvider.SetValue("HiddenLine.CheckRouteDirection", CheckRouteDirection);
            settingsProvider.SetValue("HiddenLine.IsRouteDirectionVChecked", IsRouteDirectionVChecked);
            GC.KeepAlive(this);
        }

        private void Convert(int version)
        {
            // Settings saved as version 1 or later skip the rewrite.
            if (version < 1)
            {
                // バージョン0 -> バージョン1
                var readList = TargetEntityTypesOfHidePenPattern2;
                // The field is public and can be set to null by a caller, so it is checked before
                // converting.
                if (readList != null)
                {
                    ConvertTargetEntityTypesFrom2020To2020SP1(readList);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象アイテムの種類のリストを2020線→2020SP1線の形式に変換する
        /// </summary>
        public static void ConvertTargetEntityTypesFrom2020To2020SP1(StringCollection targetEntityTypes)
        {
            // All checks run before the removals below, so each test sees the list as it was
            // passed in. Example: a list holding only Facility.Machine.Support ends as
            // Facility.Support.Support followed by Facility.UBolt.UBolt.
            if (targetEntityTypes.Contains("General.Plate.GussetPlate") ||
                targetEntityTypes.Contains("General.Plate.RibRectanglePlate") ||
                targetEntityTypes.Contains("General.Plate.RibTrianglePlate"))
            {
                // One new name stands for any of the three plate names and is added once, even
                // when several of them are present.
                targetEntityTypes.Add("Facility.SteelPlate.SteelPlate");
            }
            if (targetEntityTypes.Contains("General.Bracket.WallHorizonBracket") ||
                targetEntityTypes.Contains("General.Bracket.WallVerticalBracket") ||
                targetEntityTypes.Contains("General.Bracket.Counter") ||
                targetEntityTypes.Contains("General.Bracket.HandingHardware"))
            {
                targetEntityTypes.Add("Facility.Support.SupportSteel");
            }
            if (targetEntityTypes.Contains("Facility.Machine.Support"))
            {
                targetEntityTypes.Add("Facility.Support.Support");
                targetEntityTypes.Add("Facility.UBolt.UBolt");
            }
            if (targetEntityTypes.Contains("Facility.Machine.BoltHole"))
            {
                targetEntityTypes.Add("Facility.BoltHole.BoltHole");
            }
            // Old names are removed whether or not they caused an addition.
            // StringCollection.Remove removes only the first match and does nothing when the name
            // is absent.
            targetEntityTypes.Remove("General.Plate.GussetPlate");
            targetEntityTypes.Remove("General.Plate.RibRectanglePlate");
            targetEntityTypes.Remove("General.Plate.RibTrianglePlate");
            targetEntityTypes.Remove("General.Bracket.WallHorizonBracket");
            targetEntityTypes.Remove("General.Bracket.WallVerticalBracket");
            targetEntityTypes.Remove("General.Bracket.Counter");
            targetEntityTypes.Remove("General.Bracket.HandingHardware");
            targetEntityTypes.Remove("Facility.Machine.Support");
            targetEntityTypes.Remove("Facility.Machine.BoltHole");
        }
    }
}
