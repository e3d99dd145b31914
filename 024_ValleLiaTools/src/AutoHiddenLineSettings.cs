/*
 * Holds the options for automatic hidden-line processing as public fields and moves them between
 * instances and two keyed stores. The constructor and SetDefaultForAroundView fill in defaults,
 * Clone and the two Copy overloads duplicate values, and IsEqual compares them. Load and Save use
 * a SettingsProvider, while Read and Write use a DictionaryReader or DictionaryWriter under the
 * same key names. Each store path writes the Version constant first, and each load path reads it
 * back and calls Convert only after every field is filled. A new field must be added to the
 * defaults, both Copy overloads, IsEqual and all four store methods, or it will not round-trip.
 */
using System;

namespace ValleLia.Tools {
    /// <summary>
    /// 自動干渉処理の設定(複数の型を一個にまとめる)
    /// </summary>
    [Serializable]
    public class AutoHiddenLineSettings {
        /// <summary>
        /// クラスのバージョンを返します。
        /// </summary>
        public const int Version = 1;

        /// <summary>
        /// 配管を対象にするか
        /// </summary>
        public bool CheckPipe;
        /// <summary>
        /// ダクトを対象にするか
        /// </summary>
        public bool CheckDuct;
        /// <summary>
        /// 電気（電線管も含む）を対象にするか
        /// </summary>
        public bool CheckElectric;
        /// <summary>
        /// 機器・器具を対象にするか
        /// </summary>
        public bool CheckMachine;
        /// <summary>
        /// 建築躯体を対象にするか
        /// </summary>
        public bool CheckArchitecture;
        /// <summary>
        /// 鉄骨を対象にするか
        /// </summary>
        public bool CheckSteel;
        /// <summary>
        /// 2Dを対象にするか
        /// </summary>
        public bool Check2D;
        /// <summary>
        /// 3Dを対象にするか
        /// </summary>
        public bool Check3D;
        /// <summary>
        /// 建築躯体を後のクロスをチェックにするか
        /// </summary>
        public bool AfterCheckArchitecture;
        /// <summary>
        /// 鉄骨を後のクロスをチェックにするか
        /// </summary>
        public bool AfterCheckSteel;
        /// <summary>
        /// 2Dを後のクロスをチェックにするか
        /// </summary>
        public bool AfterCheck2D;
        /// <summary>
        /// 3Dを後のクロスをチェックにするか
        /// </summary>
        public bool AfterCheck3D;
        /// <summary>
        /// XREF(N) を対象にするか
        /// </summary>
        public bool CheckExternal;
        /// <summary>
        /// 経路の中心線を対象にするか
        /// </summary>
        public bool CheckRouteCenterLine;

        /// <summary>
        /// 隠れ線パターン
        /// </summary>
        public short HidePenPattern;

        /// <summary>
        /// 2つめの隠れ線パターンを使用する
        /// </summary>
        public bool EnabledHidePenPattern2;
        /// <summary>
        /// 2つめの隠れ線パターン
        /// </summary>
        public short HidePenPattern2;
        /// <summary>
        /// 2つめの隠れ線パターンの対象エンティティ型
        /// </summary>
        public StringCollection TargetEntityTypesOfHidePenPattern2;
        /// <summary>
        /// フレキ蛇腹もチェック
        /// </summary>
        public bool CheckCrossLine;
        /// <summary>
        /// 単線の経路図に表示されているギャップは考慮する
        /// </summary>
        public float LineGapSingle;
        /// <summary>
        /// 複線の経路図に表示されているギャップは考慮する
        /// </summary>
        public float LineGapDouble;
        /// <summary>
        /// 複線ギャップを考慮する
        /// </summary>
        public bool CheckDoubleLineGap;
        /// <summary>
        /// 用途優先を実施する
        /// </summary>
        public bool IsPurposeChecked;
        /// <summary>
        /// 用途が同じであれば、材種優先を有効にする
        /// </summary>
        public bool CheckPurposeOrder;
        /// <summary>
        /// 経路優先を実施する
        /// </summary>
        public bool CheckRouteDirection;
        /// <summary>
        /// 経路のY をチェックする
        /// </summary>
        public bool IsRouteDirectionVChecked;

        /// <summary>
        /// オブジェクトを初期化する
        /// </summary>
        public AutoHiddenLineSettings() {
            // General-purpose defaults: pipe, duct, electric, machine, steel and external
            // references are targeted, while architecture, 2D and 3D are not.
            CheckPipe = true;
            CheckDuct = true;
            CheckElectric = true;
            CheckMachine = true;
            CheckArchitecture = false;
            CheckSteel = true;
            Check2D = false;
            Check3D = false;
            AfterCheckArchitecture = false;
            AfterCheckSteel = false;
            AfterCheck2D = false;
            AfterCheck3D = false;
            CheckExternal = true;
            CheckRouteCenterLine = false;
            HidePenPattern = 0;
            // The second pattern starts enabled and applies to the two entity types added below.
            // HidePenPattern2 holds a value even when the pattern is disabled.
            EnabledHidePenPattern2 = true;
            HidePenPattern2 = 21;
            // A new list is made for each instance, so two freshly constructed instances do not
            // share the default list. Load and Read replace it only when they find a stored count.
            TargetEntityTypesOfHidePenPattern2 = new StringCollection();
            TargetEntityTypesOfHidePenPattern2.Add("ダクト");
            TargetEntityTypesOfHidePenPattern2.Add("機器・器具");
            CheckCrossLine = false;
            CheckDoubleLineGap = false;

            // 複線・単線ギャップは共に 1.0mm
            LineGapDouble = 1.0f;
            LineGapSingle = 1.0f;

            // 優先度（用途・経路）
            IsPurposeChecked = false;
            CheckPurposeOrder = true;
            CheckRouteDirection = true;
            IsRouteDirectionVChecked = false;
        }

        /// <summary>
        /// 全周図専用の初期化
        /// </summary>
        public void SetDefaultForAroundView() {
            // Sets the same values as the constructor except for three fields: Check2D and Check3D
            // are true here, and EnabledHidePenPattern2 is false. Every field is reset, so any
            // earlier changes to this instance are lost.
            CheckPipe = true;
            CheckDuct = true;
            CheckElectric = true;
            CheckMachine = true;
            CheckArchitecture = false;
            CheckSteel = true;
            Check2D = true;
            Check3D = true;
            AfterCheckArchitecture = false;
            AfterCheckSteel = false;
            AfterCheck2D = false;
            AfterCheck3D = false;
            CheckExternal = true;
            CheckRouteCenterLine = false;
            HidePenPattern = 0;
            EnabledHidePenPattern2 = false;
            HidePenPattern2 = 21;
            // The list is rebuilt rather than cleared, so a collection obtained earlier from this
            // field keeps its old contents.
            TargetEntityTypesOfHidePenPattern2 = new StringCollection();
            TargetEntityTypesOfHidePenPattern2.Add("ダクト");
            TargetEntityTypesOfHidePenPattern2.Add("機器・器具");
            CheckCrossLine = false;
            CheckDoubleLineGap = false;

            // 複線・単線ギャップは共に初期値 1.0mm
            LineGapDouble = 1.0f;
            LineGapSingle = 1.0f;

            // 優先度（用途・経路）
            IsPurposeChecked = false;
            CheckPurposeOrder = true;
            CheckRouteDirection = true;
            IsRouteDirectionVChecked = false;
        }

        /// <summary>
        /// Runs the constructor and then Copy(this). That overload assigns every field, so none of
        /// the constructor defaults survive, including the default entity-type list.
        /// </summary>
        public AutoHiddenLineSettings Clone() {
            AutoHiddenLineSettings newInstance = new AutoHiddenLineSettings();
            newInstance.Copy(this);
            return (newInstance);
        }

        /// <summary>
        /// Copies only the selected groups from source and leaves the rest of this instance
        /// unchanged. target covers the fourteen category and After flags, pattern covers the pen
        /// patterns, their entity list and CheckCrossLine, gap covers the line-gap values, and
        /// priority covers the four ordering flags. For example, Copy(s, false, false, true, false)
        /// changes only CheckDoubleLineGap, LineGapDouble and LineGapSingle. With all four flags
        /// true the result matches Copy(source). A null source throws as soon as a selected group
        /// reads it; with all flags false, source is never read.
        /// </summary>
        public void Copy(AutoHiddenLineSettings source, bool target, bool pattern, bool gap, bool priority) {
            if (target == true) {
                CheckPipe = source.CheckPipe;
                CheckDuct = source.CheckDuct;
                CheckElectric = source.CheckElectric;
                CheckMachine = source.CheckMachine;
                CheckArchitecture = source.CheckArchitecture;
                CheckSteel = source.CheckSteel;
                Check2D = source.Check2D;
                Check3D = source.Check3D;
                AfterCheckArchitecture = source.AfterCheckArchitecture;
                AfterCheckSteel = source.AfterCheckSteel;
                AfterCheck2D = source.AfterCheck2D;
                AfterCheck3D = source.AfterCheck3D;
                CheckExternal = source.CheckExternal;
                CheckRouteCenterLine = source.CheckRouteCenterLine;
            }
            if (pattern == true) {
                HidePenPattern = source.HidePenPattern;
                EnabledHidePenPattern2 = source.EnabledHidePenPattern2;
                HidePenPattern2 = source.HidePenPattern2;
                // The list is taken through Clone instead of assigning the source reference, and a
                // null list in source stays null here.
                TargetEntityTypesOfHidePenPattern2 = (source.TargetEntityTypesOfHidePenPattern2 == null) ? null : source.TargetEntityTypesOfHidePenPattern2.Clone();
                CheckCrossLine = source.CheckCrossLine;
            }
            if (gap == true) {
                CheckDoubleLineGap = source.CheckDoubleLineGap;
                LineGapDouble = source.LineGapDouble;
                LineGapSingle = source.LineGapSingle;
            }
            if (priority == true) {
                IsPurposeChecked = source.IsPurposeChecked;
                CheckPurposeOrder = source.CheckPurposeOrder;
                CheckRouteDirection = source.CheckRouteDirection;
                IsRouteDirectionVChecked = source.IsRouteDirectionVChecked;
            }
        }

        /// <summary>
        /// Assigns all twenty-six fields from source, the same set that the four groups of the
        /// other overload cover together. A null source throws a NullReferenceException on the
        /// first read.
        /// </summary>
        public void Copy(AutoHiddenLineSettings source) {
            CheckPipe = source.CheckPipe;
            CheckDuct = source.CheckDuct;
            CheckElectric = source.CheckElectric;
            CheckMachine = source.CheckMachine;
            CheckArchitecture = source.CheckArchitecture;
            CheckSteel = source.CheckSteel;
            Check2D = source.Check2D;
            Check3D = source.Check3D;
            AfterCheckArchitecture = source.AfterCheckArchitecture;
            AfterCheckSteel = source.AfterCheckSteel;
            AfterCheck2D = source.AfterCheck2D;
            AfterCheck3D = source.AfterCheck3D;
            CheckExternal = source.CheckExternal;
            CheckRouteCenterLine = source.CheckRouteCenterLine;
            HidePenPattern = source.HidePenPattern;
            EnabledHidePenPattern2 = source.EnabledHidePenPattern2;
            HidePenPattern2 = source.HidePenPattern2;
            TargetEntityTypesOfHidePenPattern2 = (source.TargetEntityTypesOfHidePenPattern2 == null) ? null : source.TargetEntityTypesOfHidePenPattern2.Clone();
            CheckCrossLine = source.CheckCrossLine;
            CheckDoubleLineGap = source.CheckDoubleLineGap;
            LineGapDouble = source.LineGapDouble;
            LineGapSingle = source.LineGapSingle;
            IsPurposeChecked = source.IsPurposeChecked;
            CheckPurposeOrder = source.CheckPurposeOrder;
            CheckRouteDirection = source.CheckRouteDirection;
            IsRouteDirectionVChecked = source.IsRouteDirectionVChecked;
        }

        /// <summary>
        /// Returns true only when all twenty-six fields match. The two gaps are floats compared
        /// with ==, so 1.0f against 1.0000001f counts as different. The entity list is judged by
        /// StringCollection.IsEqual rather than by reference. Version is a constant and takes no
        /// part in the comparison.
        /// </summary>
        public bool IsEqual(AutoHiddenLineSettings source) {
            if (CheckPipe == source.CheckPipe && CheckDuct == source.CheckDuct &&
                CheckElectric == source.CheckElectric && CheckMachine == source.CheckMachine &&
                CheckArchitecture == source.CheckArchitecture && CheckSteel == source.CheckSteel &&
                Check2D == source.Check2D && Check3D == source.Check3D &&
                AfterCheckArchitecture == source.AfterCheckArchitecture && AfterCheckSteel == source.AfterCheckSteel &&
                AfterCheck2D == source.AfterCheck2D && AfterCheck3D == source.AfterCheck3D &&
                CheckExternal == source.CheckExternal && CheckRouteCenterLine == source.CheckRouteCenterLine &&
                HidePenPattern == source.HidePenPattern && EnabledHidePenPattern2 == source.EnabledHidePenPattern2 && HidePenPattern2 == source.HidePenPattern2 &&
                StringCollection.IsEqual(TargetEntityTypesOfHidePenPattern2, source.TargetEntityTypesOfHidePenPattern2) &&
                CheckCrossLine == source.CheckCrossLine &&
                CheckDoubleLineGap == source.CheckDoubleLineGap && LineGapDouble == source.LineGapDouble && LineGapSingle == source.LineGapSingle &&
                IsPurposeChecked == source.IsPurposeChecked && CheckPurposeOrder == source.CheckPurposeOrder &&
                CheckRouteDirection == source.CheckRouteDirection && IsRouteDirectionVChecked == source.IsRouteDirectionVChecked) {
                return (true);
            }
            return (false);
        }

        /// <summary>
        /// Reads each field under a name built as key plus the field name; for example, key "Plot."
        /// reads "Plot.CheckPipe". Each field is passed by ref, so its current value is what
        /// GetValue starts from. Convert runs last so it sees the fully loaded list.
        /// </summary>
        public void Load(SettingsProvider settingsProvider, string key) {
            // The stored version goes into this local, not into a field. If GetValue leaves the
            // local untouched, 0 reaches Convert and the upgrade step runs.
            int version = 0; // 0 version data
            settingsProvider.GetValue(key + "Version", ref version);

            settingsProvider.GetValue(key + "CheckPipe", ref CheckPipe);
            settingsProvider.GetValue(key + "CheckDuct", ref CheckDuct);
            settingsProvider.GetValue(key + "CheckElectric", ref CheckElectric);
            settingsProvider.GetValue(key + "CheckMachine", ref CheckMachine);
            settingsProvider.GetValue(key + "CheckArchitecture", ref CheckArchitecture);
            settingsProvider.GetValue(key + "CheckSteel", ref CheckSteel);
            settingsProvider.GetValue(key + "Check2D", ref Check2D);
            settingsProvider.GetValue(key + "Check3D", ref Check3D);
            settingsProvider.GetValue(key + "AfterCheckArchitecture", ref AfterCheckArchitecture);
            settingsProvider.GetValue(key + "AfterCheckSteel", ref AfterCheckSteel);
            settingsProvider.GetValue(key + "AfterCheck2D", ref AfterCheck2D);
            settingsProvider.GetValue(key + "AfterCheck3D", ref AfterCheck3D);
            settingsProvider.GetValue(key + "CheckExternal", ref CheckExternal);
            settingsProvider.GetValue(key + "CheckRouteCenterLine", ref CheckRouteCenterLine);
            // HidePenPattern and HidePenPattern2 are shorts, matching the SetValue<short> calls in
            // Save.
            settingsProvider.GetValue(key + "HidePenPattern", ref HidePenPattern);
            settingsProvider.GetValue(key + "EnabledHidePenPattern2", ref EnabledHidePenPattern2);
            settingsProvider.GetValue(key + "HidePenPattern2", ref HidePenPattern2);
            // -1 means no count was read. Only a count of 0 or more replaces the list; otherwise
            // the list already in the field, such as the constructor defaults, is kept.
            int count = -1;
            // The count key is the field name plus ".Count", and the entries use ".0", ".1" and so
            // on, matching what Save writes.
            settingsProvider.GetValue(key + "TargetEntityTypesOfHidePenPattern2.Count", ref count);
            if (count >= 0) {
                // A stored count of 0 produces an empty list, which removes the defaults rather
                // than keeping them.
                TargetEntityTypesOfHidePenPattern2 = new StringCollection();
                for (int i = 0; i < count; i++) {
                    string _s = "";
                    settingsProvider.GetValue(key + "TargetEntityTypesOfHidePenPattern2." + i.ToString(), ref _s);
                    // Empty entries and repeats are dropped. For example, a count of 3 with
                    // entries "ダクト", "", "ダクト" leaves a one-item list, so the list can end up
                    // shorter than count.
                    if (!string.IsNullOrEmpty(_s) && !TargetEntityTypesOfHidePenPattern2.Contains(_s)) {
                        TargetEntityTypesOfHidePenPattern2.Add(_s);
                    }
                }
            }
            settingsProvider.GetValue(key + "CheckCrossLine", ref CheckCrossLine);

            settingsProvider.GetValue(key + "CheckDoubleLineGap", ref CheckDoubleLineGap);
            settingsProvider.GetValue(key + "LineGapDouble", ref LineGapDouble);
            settingsProvider.GetValue(key + "LineGapSingle", ref LineGapSingle);

            settingsProvider.GetValue(key + "IsPurposeChecked", ref IsPurposeChecked);
            settingsProvider.GetValue(key + "CheckPurposeOrder", ref CheckPurposeOrder);
            settingsProvider.GetValue(key + "CheckRouteDirection", ref CheckRouteDirection);
            settingsProvider.GetValue(key + "IsRouteDirectionVChecked", ref IsRouteDirectionVChecked);

            Convert(version); // 設定値のバージョンUPに対応する
        }

        /// <summary>
        /// Writes the Version constant first, then every field under the same key names that Load
        /// reads. Data saved here therefore reach Convert as version 1 and skip the upgrade step.
        /// </summary>
        public void Save(SettingsProvider settingsProvider, string key) {
            settingsProvider.SetValue<int>(key + "Version", Version);

            settingsProvider.SetValue<bool>(key + "CheckPipe", CheckPipe);
            settingsProvider.SetValue<bool>(key + "CheckDuct", CheckDuct);
            settingsProvider.SetValue<bool>(key + "CheckElectric", CheckElectric);
            settingsProvider.SetValue<bool>(key + "CheckMachine", CheckMachine);
            settingsProvider.SetValue<bool>(key + "CheckArchitecture", CheckArchitecture);
            settingsProvider.SetValue<bool>(key + "CheckSteel", CheckSteel);
            settingsProvider.SetValue<bool>(key + "Check2D", Check2D);
            settingsProvider.SetValue<bool>(key + "Check3D", Check3D);
            settingsProvider.SetValue<bool>(key + "AfterCheckArchitecture", AfterCheckArchitecture);
            settingsProvider.SetValue<bool>(key + "AfterCheckSteel", AfterCheckSteel);
            settingsProvider.SetValue<bool>(key + "AfterCheck2D", AfterCheck2D);
            settingsProvider.SetValue<bool>(key + "AfterCheck3D", AfterCheck3D);
            settingsProvider.SetValue<bool>(key + "CheckExternal", CheckExternal);
            settingsProvider.SetValue<bool>(key + "CheckRouteCenterLine", CheckRouteCenterLine);
            settingsProvider.SetValue<short>(key + "HidePenPattern", HidePenPattern);
            settingsProvider.SetValue<bool>(key + "EnabledHidePenPattern2", EnabledHidePenPattern2);
            settingsProvider.SetValue<short>(key + "HidePenPattern2", HidePenPattern2);
            // Only non-empty strings are written, and count advances only for those, so the index
            // keys stay contiguous from 0 and match the loop in Load. For example, a list of
            // "ダクト", "", "機器・器具" writes entries .0 and .1 and a Count of 2.
            if (TargetEntityTypesOfHidePenPattern2 != null) {
                int count = 0;
                foreach (string _s in TargetEntityTypesOfHidePenPattern2) {
                    if (!string.IsNullOrEmpty(_s)) {
                        settingsProvider.SetValue(key + "TargetEntityTypesOfHidePenPattern2." + count.ToString(), _s);
                        count++;
                    }
                }
                // The count is written after the entries because it is known only once the empty
                // strings have been skipped.
                settingsProvider.SetValue<int>(key + "TargetEntityTypesOfHidePenPattern2.Count", count);
            }
            else {
                // A null list is stored as a count of 0, so a later Load produces an empty list,
                // not null.
                settingsProvider.SetValue<int>(key + "TargetEntityTypesOfHidePenPattern2.Count", 0);
            }
            settingsProvider.SetValue<bool>(key + "CheckCrossLine", CheckCrossLine);

            settingsProvider.SetValue<bool>(key + "CheckDoubleLineGap", CheckDoubleLineGap);
            settingsProvider.SetValue<float>(key + "LineGapDouble", LineGapDouble);
            settingsProvider.SetValue<float>(key + "LineGapSingle", LineGapSingle);

            settingsProvider.SetValue<bool>(key + "IsPurposeChecked", IsPurposeChecked);
            settingsProvider.SetValue<bool>(key + "CheckPurposeOrder", CheckPurposeOrder);
            settingsProvider.SetValue<bool>(key + "CheckRouteDirection", CheckRouteDirection);
            settingsProvider.SetValue<bool>(key + "IsRouteDirectionVChecked", IsRouteDirectionVChecked);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirrors Load for a DictionaryReader, reading the same keys with typed calls: ReadInt16
        /// for the pen patterns, ReadSingle for the gaps and ReadInt32 for the version and count.
        /// </summary>
        public void Read(DictionaryReader reader, string key) {
            int version = 0; // 0 version data
            reader.ReadInt32(key + "Version", ref version);

            reader.ReadBoolean(key + "CheckPipe", ref CheckPipe);
            reader.ReadBoolean(key + "CheckDuct", ref CheckDuct);
            reader.ReadBoolean(key + "CheckElectric", ref CheckElectric);
            reader.ReadBoolean(key + "CheckMachine", ref CheckMachine);
            reader.ReadBoolean(key + "CheckArchitecture", ref CheckArchitecture);
            reader.ReadBoolean(key + "CheckSteel", ref CheckSteel);
            reader.ReadBoolean(key + "Check2D", ref Check2D);
            reader.ReadBoolean(key + "Check3D", ref Check3D);
            reader.ReadBoolean(key + "CheckPipe", ref CheckPipe);
            reader.ReadBoolean(key + "AfterCheckArchitecture", ref AfterCheckArchitecture);
            reader.ReadBoolean(key + "AfterCheckSteel", ref AfterCheckSteel);
            reader.ReadBoolean(key + "AfterCheck2D", ref AfterCheck2D);
            reader.ReadBoolean(key + "AfterCheck3D", ref AfterCheck3D);
            reader.ReadBoolean(key + "CheckExternal", ref CheckExternal);
            reader.ReadBoolean(key + "CheckRouteCenterLine", ref CheckRouteCenterLine);
            reader.ReadInt16(key + "HidePenPattern", ref HidePenPattern);
            reader.ReadBoolean(key + "EnabledHidePenPattern2", ref EnabledHidePenPattern2);
            reader.ReadInt16(key + "HidePenPattern2", ref HidePenPattern2);
            // As in Load, -1 leaves the current list in place when no count is read. Each entry
            // here starts as null, which IsNullOrEmpty rejects just as it rejects an empty string.
            int count = -1;
            reader.ReadInt32(key + "TargetEntityTypesOfHidePenPattern2.Count", ref count);
            if (count >= 0) {
                TargetEntityTypesOfHidePenPattern2 = new StringCollection();
                for (int i = 0; i < count; i++) {
                    string _s = null;
                    reader.ReadString(key + "TargetEntityTypesOfHidePenPattern2." + i.ToString(), ref _s);
                    if (!string.IsNullOrEmpty(_s) && !TargetEntityTypesOfHidePenPattern2.Contains(_s)) {
                        TargetEntityTypesOfHidePenPattern2.Add(_s);
                    }
                }
            }
            reader.ReadBoolean(key + "CheckCrossLine", ref CheckCrossLine);

            reader.ReadBoolean(key + "CheckDoubleLineGap", ref CheckDoubleLineGap);
            reader.ReadSingle(key + "LineGapDouble", ref LineGapDouble);
            reader.ReadSingle(key + "LineGapSingle", ref LineGapSingle);

            reader.ReadBoolean(key + "IsPurposeChecked", ref IsPurposeChecked);
            reader.ReadBoolean(key + "CheckPurposeOrder", ref CheckPurposeOrder);
            reader.ReadBoolean(key + "CheckRouteDirection", ref CheckRouteDirection);
            reader.ReadBoolean(key + "IsRouteDirectionVChecked", ref IsRouteDirectionVChecked);

            Convert(version); // 設定値のバージョンUPに対応する
        }

        /// <summary>
        /// Mirrors Save for a DictionaryWriter with the same key names and order, so Read can take
        /// back what is written here.
        /// </summary>
        public void Write(DictionaryWriter writer, string key) {
            writer.WriteInt32(key + "Version", Version);

            writer.WriteBoolean(key + "CheckPipe", CheckPipe);
            writer.WriteBoolean(key + "CheckDuct", CheckDuct);
            writer.WriteBoolean(key + "CheckElectric", CheckElectric);
            writer.WriteBoolean(key + "CheckMachine", CheckMachine);
            writer.WriteBoolean(key + "CheckArchitecture", CheckArchitecture);
            writer.WriteBoolean(key + "CheckSteel", CheckSteel);
            writer.WriteBoolean(key + "Check2D", Check2D);
            writer.WriteBoolean(key + "Check3D", Check3D);
            writer.WriteBoolean(key + "AfterCheckArchitecture", AfterCheckArchitecture);
            writer.WriteBoolean(key + "AfterCheckSteel", AfterCheckSteel);
            writer.WriteBoolean(key + "AfterCheck2D", AfterCheck2D);
            writer.WriteBoolean(key + "AfterCheck3D", AfterCheck3D);
            writer.WriteBoolean(key + "CheckExternal", CheckExternal);
            writer.WriteBoolean(key + "CheckRouteCenterLine", CheckRouteCenterLine);
            writer.WriteInt16(key + "HidePenPattern", HidePenPattern);
            writer.WriteBoolean(key + "EnabledHidePenPattern2", EnabledHidePenPattern2);
            writer.WriteInt16(key + "HidePenPattern2", HidePenPattern2);
            // Uses the same contiguous numbering as Save: skipped empty strings do not use up an
            // index, and a null list is written as a Count of 0.
            if (TargetEntityTypesOfHidePenPattern2 != null) {
                int count = 0;
                foreach (string _s in TargetEntityTypesOfHidePenPattern2) {
                    if (!string.IsNullOrEmpty(_s)) {
                        writer.WriteString(key + "TargetEntityTypesOfHidePenPattern2." + count.ToString(), _s);
                        count++;
                    }
                }
                writer.WriteInt32(key + "TargetEntityTypesOfHidePenPattern2.Count", count);
            }
            else {
                writer.WriteInt32(key + "TargetEntityTypesOfHidePenPattern2.Count", 0);
            }
            writer.WriteBoolean(key + "CheckCrossLine", CheckCrossLine);

            writer.WriteBoolean(key + "CheckDoubleLineGap", CheckDoubleLineGap);
            writer.WriteSingle(key + "LineGapDouble", LineGapDouble);
            writer.WriteSingle(key + "LineGapSingle", LineGapSingle);

            writer.WriteBoolean(key + "IsPurposeChecked", IsPurposeChecked);
            writer.WriteBoolean(key + "CheckPurposeOrder", CheckPurposeOrder);
            writer.WriteBoolean(key + "CheckRouteDirection", CheckRouteDirection);
            writer.WriteBoolean(key + "IsRouteDirectionVChecked", IsRouteDirectionVChecked);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 各設定のバージョン差異を保管する
        /// </summary>
        /// <param name="version"></param>
        void Convert(int version) {
            // Runs only for data read as version 0 or below. Data written by Save or Write carry
            // Version 1 and are left as read.
            if (version < 1) {
                // 対象エンティティ名の変更
                if (TargetEntityTypesOfHidePenPattern2 != null) {
                    // The list is passed to the HiddenLineSettings helper without being
                    // reassigned, and any return value is unused, so any renaming must happen on
                    // this collection itself. A null list is skipped.
                    HiddenLineSettings.ConvertTargetEntityTypesFrom2020To2020SP1(TargetEntityTypesOfHidePenPattern2);
                }
            }
            GC.KeepAlive(this); // avoid to use this method as Static function change
        }
    }
}
