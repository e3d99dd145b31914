/*
 * Copies a fixed set of drawing-command panel settings from the local settings store into the
 * current database's settings. Each entry is read from the local store with a typed Get call and
 * written back to this.database.Settings under the same key with the matching typed setter; the
 * literal passed to each Get call is the default. Keys are built by joining a panel prefix,
 * sometimes a kind name, column index or hatching type name, and a suffix. Loops expand these
 * groups into many keys. Two helper objects, TextFormatSetting and InsertCreateSettings, copy
 * their own keys by loading from the local store and then saving to the database.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    /// <summary>
    /// コマンドのベースクラス
    /// </summary>
    public abstract partial class Command
    {

        /// <summary>
        /// 旧管理メモリ初期設定値の変換
        /// </summary>
        private void ConvertrCommandInitialSetting07010000()
        {
            // This one local settings object is the only source read in the method. Every value
            // comes from its DatabaseSettings, and every write goes to this.database.Settings, so
            // the method never reads back anything it has written.
            LocalSettingsData localSettingsData = Application.LocalSettingsData.GetData(false);

            // j2 ends with a dot and none of these suffixes starts with one. For example, j2 + l1
            // gives "CmdPanel.Facility.StandPipeMarkCreatePanel.Length", which falls back to 60.0.
            string j2 = "CmdPanel.Facility.StandPipeMarkCreatePanel.",
                l1 = "Length", m1 = "Pitch", o1 = "Angle", p1 = "ArrowSize",
                q1 = "ArrowShapeFlag", s1 = "Position", t1 = "DoInsertSymbol", u1 = "SymbolDistance", v1 = "FitSpearColor";

            //●●●●標準指針マーク
            //[メモリ]-[建設]-[設備]-[指針マーク作成パネル]
            this.database.Settings.set_Double(j2 + l1, localSettingsData.DatabaseSettings.GetDouble(j2 + l1, 60.0));
            this.database.Settings.set_Double(j2 + m1, localSettingsData.DatabaseSettings.GetDouble(j2 + m1, 10.0));
            this.database.Settings.set_Double(j2 + o1, localSettingsData.DatabaseSettings.GetDouble(j2 + o1, 15.0));
            this.database.Settings.set_Double(j2 + p1, localSettingsData.DatabaseSettings.GetDouble(j2 + p1, 3.0));
            // ArrowShapeFlag and Position are copied as Int32 with a default of 0. Each key uses
            // the same typed Get and set pair, so the value keeps its numeric type in the
            // database.
            this.database.Settings.set_Int32(j2 + q1, localSettingsData.DatabaseSettings.GetInt32(j2 + q1, 0));
            this.database.Settings.set_Int32(j2 + s1, localSettingsData.DatabaseSettings.GetInt32(j2 + s1, 0));
            this.database.Settings.set_Boolean(j2 + t1, localSettingsData.DatabaseSettings.GetBoolean(j2 + t1, true));
            this.database.Settings.set_Double(j2 + u1, localSettingsData.DatabaseSettings.GetDouble(j2 + u1, 7.0));
            this.database.Settings.set_Boolean(j2 + v1, localSettingsData.DatabaseSettings.GetBoolean(j2 + v1, false));

            //●●●●ルート情報文字作成
            //[メモリ]-[建設]-[施設]-[ルート情報文字作成パネル]
            string k2 = "CmdPanel.Facility.RouteInfomationTextCreatePanel.",
                aa2 = ".DecorationOfLeadLine", ab2 = ".DecorationOfFree", ac2 = ".DecorationSize",
                ad2 = ".MultiSelect", ae2 = ".StartEdgeMark", af2 = ".EdgeMarkWidth", ag2 = ".EdgeMarkLength", ah2 = ".EdgeMarkDiameter",
                ai2 = ".Angle", aj2 = ".PipeLead", ak2 = ".DuctLead", al2 = ".SpiralLead", am2 = ".CablerackLead", an2 = ".TubeLead";
            // Each kind name sits between the panel prefix and a suffix that starts with a valvavan,
            // for example "CmdPanel.Facility.RouteInfomationTextCreatePanel.Pipe.Angle". Every
            // kind receives the same set of defaults, so adding a kind here adds its whole group
            // of keys.
            string[] names = { "Pipe", "Duct", "Electric", "WiringLength", "Machine", "Sleeve",
                "Architecture", "CellNumber", "SpaceAttribute", "FabricateNumber", "FabricateNumberDuct", "FabricateNumberSpiralDuct" };
            // Each of the 12 kind names gets 14 keys, so 168 keys are written in all. The five
            // lead codes are read as DuctLeadType values but stored as strings through ToString(),
            // so the database holds the enum member name, such as "VL" or "CL". The two decoration
            // keys go through the generic SetValue with the DecorationType enum.
            for (int i = 0; i < names.Length; i++)
            {
                //種別文字列
                string lleng = names[i];
                //角度
                this.database.Settings.set_Double(k2 + lleng + ai2, localSettingsData.DatabaseSettings.GetDouble(k2 + lleng + ai2, 90.0));
                //線頭記号
                this.database.Settings.SetValue<ValleLia.Primitives.Text.DecorationType>(k2 + lleng + aa2, localSettingsData.DatabaseSettings.GetEnum<ValleLia.Primitives.Text.DecorationType>(k2 + lleng + aa2, ValleLia.Primitives.Text.DecorationType.Circle));
                //自由記号
                this.database.Settings.SetValue<ValleLia.Primitives.Text.DecorationType>(k2 + lleng + ab2, localSettingsData.DatabaseSettings.GetEnum<ValleLia.Primitives.Text.DecorationType>(k2 + lleng + ab2, ValleLia.Primitives.Text.DecorationType.None));
                //記号の大きさ
                this.database.Settings.set_Double(k2 + lleng + ac2, localSettingsData.DatabaseSettings.GetDouble(k2 + lleng + ac2, 10));
                //複数選択の追加
                this.database.Settings.set_Boolean(k2 + lleng + ad2, localSettingsData.DatabaseSettings.GetBoolean(k2 + lleng + ad2, false));
                //エッジ記号
                this.database.Settings.set_Int32(k2 + lleng + ae2, localSettingsData.DatabaseSettings.GetInt32(k2 + lleng + ae2, 10));
                //エッジ記号の幅
                this.database.Settings.set_Double(k2 + lleng + af2, localSettingsData.DatabaseSettings.GetDouble(k2 + lleng + af2, 2.0));
                //エッジ記号の長さ
                this.database.Settings.set_Double(k2 + lleng + ag2, localSettingsData.DatabaseSettings.GetDouble(k2 + lleng + ag2, 3.0));
                //エッジ記号のの直径
                this.database.Settings.set_Double(k2 + lleng + ah2, localSettingsData.DatabaseSettings.GetDouble(k2 + lleng + ah2, 1.5));
                //線頭記号中小配管コード
                this.database.Settings.set_String(k2 + lleng + aj2, localSettingsData.DatabaseSettings.GetEnum<RouteInfomationText.DuctLeadType>(k2 + lleng + aj2, RouteInfomationText.DuctLeadType.VL).ToString());
                //線頭記号大小ダクトコード
                this.database.Settings.set_String(k2 + lleng + ak2, localSettingsData.DatabaseSettings.GetEnum<RouteInfomationText.DuctLeadType>(k2 + lleng + ak2, RouteInfomationText.DuctLeadType.CL).ToString());
                //線頭記号螺旋ダクトコード
                this.database.Settings.set_String(k2 + lleng + al2, localSettingsData.DatabaseSettings.GetEnum<RouteInfomationText.DuctLeadType>(k2 + lleng + al2, RouteInfomationText.DuctLeadType.VL).ToString());
                //線頭記号特殊コード
                this.database.Settings.set_String(k2 + lleng + am2, localSettingsData.DatabaseSettings.GetEnum<RouteInfomationText.DuctLeadType>(k2 + lleng + am2, RouteInfomationText.DuctLeadType.CL).ToString());
                //線頭記号チューブコード
                this.database.Settings.set_String(k2 + lleng + an2, localSettingsData.DatabaseSettings.GetEnum<RouteInfomationText.DuctLeadType>(k2 + lleng + an2, RouteInfomationText.DuctLeadType.VL).ToString());
            }

            // This prefix starts with "Cmd.Drawing" rather than "CmdPanel", and it ends with a
            // dot. For example, l2 + m2 is "Cmd.Drawing.ViewportCreateOfSectionPanel.MarkLength",
            // which defaults to 10.0.
            String l2 = "Cmd.Drawing.ViewportCreateOfSectionPanel.",
                m2 = "MarkLength", n2 = "MarkArrowW", p2 = "MarkArrowL", q2 = "TextBillboard", r2 = "TextBackground";

            //[グラフィック]-[XRef]-[ビューポート作成]-[ビューポート描画]-[オプション]
            this.database.Settings.set_Double(l2 + m2, localSettingsData.DatabaseSettings.GetDouble(l2 + m2, 10.0));
            this.database.Settings.set_Double(l2 + n2, localSettingsData.DatabaseSettings.GetDouble(l2 + n2, 2.0));
            this.database.Settings.set_Double(l2 + p2, localSettingsData.DatabaseSettings.GetDouble(l2 + p2, 4.0));
            // The two text flags have different defaults: billboard is false and background is
            // true.
            this.database.Settings.set_Boolean(l2 + q2, localSettingsData.DatabaseSettings.GetBoolean(l2 + q2, false));
            this.database.Settings.set_Boolean(l2 + r2, localSettingsData.DatabaseSettings.GetBoolean(l2 + r2, true));

            //プロバティの設定
            //[グラフィック]-[XRef]-[ビューポート作成]-[ビューポート描画]
            TextFormatSetting textFormatSetting = new TextFormatSetting();
            // TextFormatSetting reads its entries under the prefix l2 + "TextFormat." and writes
            // them under the same prefix. Which keys that covers is decided inside the class. Load
            // has to come before Save, or the database would receive the values of a freshly
            // constructed object instead of the local ones.
            textFormatSetting.Load(l2 + "TextFormat.", localSettingsData.DatabaseSettings);
            textFormatSetting.Save(l2 + "TextFormat.", this.database.Settings);

            // The three sub-prefixes each end with a dot, and the column index is appended
            // directly. For example, i = 4 gives "CmdPanel.Drawing.CellListCreatePanel2.Check.4".
            // Keys are tied to position in cellNames, so reordering or inserting labels changes
            // which column each stored value belongs to.
            String s2 = "CmdPanel.Drawing.CellListCreatePanel2.",
                t2 = "Check.", u2 = "Unit.", v2 = "Width.";

            //●●機器表
            string[] cellNames = { "番号", "名称", "種別", "大きさ", "地盤高さ\n(設計GL±)", "管底高さ\n(設計GL±)",
                "桝深さ", "桝深さ\n(設計GL±)", "区間距離", "蓋仕様", "蓋寸法", "備考" };
            // For each of the 12 column labels, three keys are copied: the visibility flag
            // (default true), the unit text and the column width.
            for (int i = 0; i < cellNames.Length; i++)
            {
                // These are the fallbacks when no label matches below: an empty unit and a width
                // of 15.0. For example, index 8 ("区間距離") gets unit "m(小数一位)" and width 15.0. Index
                // 1 ("名称") gets an empty unit and width 30.0. Index 11 ("備考") gets an empty unit
                // and width 25.0.
                string val = "";
                double wid = 15.0;
                //単位
                if (cellNames[i] == "地盤高さ\n(設計GL±)") { val = "mm"; }
                else if (cellNames[i] == "管底高さ\n(設計GL±)") { val = "mm"; }
                else if (cellNames[i] == "桝深さ") { val = "mm"; }
                else if (cellNames[i] == "桝深さ\n(設計GL±)") { val = "mm"; }
                else if (cellNames[i] == "区間距離") { val = "m(小数一位)"; }
                //幅
                if (cellNames[i] == "名称" || cellNames[i] == "種別") { wid = 30.0; }
                else if (cellNames[i] == "備考") { wid = 25.0; }
                //●示す項目
                this.database.Settings.set_Boolean(s2 + t2 + i, localSettingsData.DatabaseSettings.GetBoolean(s2 + t2 + i, true));
                //●単位
                string str = localSettingsData.DatabaseSettings.GetString(s2 + u2 + i, val);
                // This guard keeps Replace from running on a null string. An empty unit skips the
                // replacement and is written as it is.
                if (!string.IsNullOrEmpty(str))
                {
                    // A local unit text such as "m(少数一位)" is rewritten to "m(小数一位)", the spelling
                    // used by the default above.
                    str = str.Replace("少数", "小数");
                }
                // The unit is written whether or not the replacement ran, so every column index
                // gets a unit key.
                this.database.Settings.set_String(s2 + u2 + i, str);
                //●幅
                this.database.Settings.set_Double(s2 + v2 + i, localSettingsData.DatabaseSettings.GetDouble(s2 + v2 + i, wid));
            }
            //●行高さ
            this.database.Settings.set_Double(s2 + "RowHeight", localSettingsData.DatabaseSettings.GetDouble(s2 + "RowHeight", 5.0));
            //●文字者フォント
            this.database.Settings.set_String(s2 + "FamilyName", localSettingsData.DatabaseSettings.GetString(s2 + "FamilyName", "HGPｺﾞｼｯｸM"));
            //●文字者サイズ
            this.database.Settings.set_Double(s2 + "FontSize", localSettingsData.DatabaseSettings.GetDouble(s2 + "FontSize", 4.0));


            // This prefix has no trailing valvavan, so each suffix below has to begin with ".".
            string a2 = "CmdPanel.Electric.ArticleMarkListCreatePanel";
            //記号表詳細設定
            //●表の幅
            this.database.Settings.set_Double(a2 + ".ChartWidth", localSettingsData.DatabaseSettings.GetDouble(a2 + ".ChartWidth", 50));
            //表の幅変更
            this.database.Settings.set_Boolean(a2 + ".ChartWidthFixed", localSettingsData.DatabaseSettings.GetBoolean(a2 + ".ChartWidthFixed", false));
            //●記号列の幅
            this.database.Settings.set_Double(a2 + ".MarkColumnWidth", localSettingsData.DatabaseSettings.GetDouble(a2 + ".MarkColumnWidth", 20));
            //備考列ありなし
            this.database.Settings.set_Boolean(a2 + ".NoteColumnEnabled", localSettingsData.DatabaseSettings.GetBoolean(a2 + ".NoteColumnEnabled", true));
            //備考列の幅
            this.database.Settings.set_Double(a2 + ".NoteColumnWidth", localSettingsData.DatabaseSettings.GetDouble(a2 + ".NoteColumnWidth", 20));
            //備考列の幅変更
            this.database.Settings.set_Boolean(a2 + ".NoteColumnWidthFixed", localSettingsData.DatabaseSettings.GetBoolean(a2 + ".NoteColumnWidthFixed", true));
            //全行高さ
            this.database.Settings.set_Double(a2 + ".RowHeight", localSettingsData.DatabaseSettings.GetDouble(a2 + ".RowHeight", 5.0));

            //●設計記号の表詳細設定
            //設計記号の表の幅変更
            this.database.Settings.set_Boolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledChartWidth", localSettingsData.DatabaseSettings.GetBoolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledChartWidth", true));
            //設計記号の表の幅
            this.database.Settings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ChartWidth", localSettingsData.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ChartWidth", 80));
            //記号列の幅
            this.database.Settings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthMark", localSettingsData.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthMark", 20));
            //名称列の幅
            this.database.Settings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthName", localSettingsData.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthName", 30));
            //高さ列の幅
            this.database.Settings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthHeight", localSettingsData.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthHeight", 15));
            //備考列の幅
            this.database.Settings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthNote", localSettingsData.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.ColumnWidthNote", 20));
            //全行の高さ
            this.database.Settings.set_Double("Cmd.Parts.DesignSymbolListCreatePanel.RowHeight", localSettingsData.DatabaseSettings.GetDouble("Cmd.Parts.DesignSymbolListCreatePanel.RowHeight", 7.0));
            //高さ表記ありなし
            this.database.Settings.set_Boolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledSymbolHeight", localSettingsData.DatabaseSettings.GetBoolean("Cmd.Parts.DesignSymbolListCreatePanel.EnabledSymbolHeight", true));

            //●配管サイズ一覧の詳細設定
            //記号列の幅
            this.database.Settings.set_Double("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.MarkColumnWidth", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.MarkColumnWidth", 10.0));
            //全行の高さ
            this.database.Settings.set_Double("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.RowHeight", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.RowHeight", 5.0));
            //サイズ列の幅
            this.database.Settings.set_Double("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.SizeColumnWidthByType1", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.SizeColumnWidthByType1", 40.0));
            // The default width of the second size column depends on the application's default
            // parts-tree language. It is 35.0 for EN and 20.0 otherwise. It only serves as the
            // fallback, so a value already stored locally is copied unchanged whatever the
            // language.
            double width = 20.0;
            if (Application.SpotPartsTreeDefaultLanguage == ValleLia.Tools.SpotPartsTreeLanguage.EN)
            {
                width = 35.0;
            };
            // Of the size column keys in this group, only the one for Type2 has a
            // language-dependent default.
            this.database.Settings.set_Double("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.SizeColumnWidthByType2", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.SizeColumnWidthByType2", width));
            //配管サイズ一覧の文字者フォント
            this.database.Settings.set_String("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.TextFamilyName", localSettingsData.DatabaseSettings.GetString("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.TextFamilyName", "HGPｺﾞｼｯｸM"));
            //配管サイズ一覧の文字者サイズ
            this.database.Settings.set_Double("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.TextSize", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Drawing.RefrigerantSizeListCreatePanel.TextSize", 4.0));

            //●回路設定
            //[メモリ]-[電気]-[電気]-[回路パネル]
            //回線方法比率固定
            this.database.Settings.set_Boolean("CmdPanel.Electric.WiringPanel.IsAngle", localSettingsData.DatabaseSettings.GetBoolean("CmdPanel.Electric.WiringPanel.IsAngle", false));
            //回線方法比率
            this.database.Settings.set_Double("CmdPanel.Electric.WiringPanel.Angle", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Electric.WiringPanel.Angle", 45.0));
            //回線方向指示距離
            this.database.Settings.set_Double("CmdPanel.Electric.WiringPanel.Distance", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Electric.WiringPanel.Distance", 10.0));
            //引き回しの半径
            this.database.Settings.set_Double("CmdPanel.Electric.WiringPanel.BendRadius", localSettingsData.DatabaseSettings.GetDouble("CmdPanel.Electric.WiringPanel.BendRadius", 3.0));

            //●●●●機器番号作成
            //[メモリ]-[建設]-[施設]-[機器番号作成パネル]
            string b3 = "CmdPanel.Facility.MachineNumberCreatePanel.";
            //機器番号作成時の図形記号
            this.database.Settings.set_Int32(b3 + "MarkType", localSettingsData.DatabaseSettings.GetInt32(b3 + "MarkType", 0));
            //作図サイズ
            this.database.Settings.set_Double(b3 + "CircleDiameter", localSettingsData.DatabaseSettings.GetDouble(b3 + "CircleDiameter", 10.0));
            // Each mark shape has its own size keys. Circle and hexagon use one diameter of 10.0.
            // Ellipse, capsule and cube each have a height of 10.0 and a width of 20.0.
            this.database.Settings.set_Double(b3 + "HexagonalDiameter", localSettingsData.DatabaseSettings.GetDouble(b3 + "HexagonalDiameter", 10.0));
            this.database.Settings.set_Double(b3 + "EllipseHeight", localSettingsData.DatabaseSettings.GetDouble(b3 + "EllipseHeight", 10.0));
            this.database.Settings.set_Double(b3 + "CapsuleHeight", localSettingsData.DatabaseSettings.GetDouble(b3 + "CapsuleHeight", 10.0));
            this.database.Settings.set_Double(b3 + "CubeHeight", localSettingsData.DatabaseSettings.GetDouble(b3 + "CubeHeight", 10.0));
            this.database.Settings.set_Double(b3 + "EllipseWidth", localSettingsData.DatabaseSettings.GetDouble(b3 + "EllipseWidth", 20.0));
            this.database.Settings.set_Double(b3 + "CapsuleWidth", localSettingsData.DatabaseSettings.GetDouble(b3 + "CapsuleWidth", 20.0));
            this.database.Settings.set_Double(b3 + "CubeWidth", localSettingsData.DatabaseSettings.GetDouble(b3 + "CubeWidth", 20.0));
            // RowCount and the two row delimiters are Int32 values that all default to 1.
            this.database.Settings.set_Int32(b3 + "RowCount", localSettingsData.DatabaseSettings.GetInt32(b3 + "RowCount", 1));
            this.database.Settings.set_Int32(b3 + "RowDelimiter1st", localSettingsData.DatabaseSettings.GetInt32(b3 + "RowDelimiter1st", 1));
            this.database.Settings.set_Int32(b3 + "RowDelimiter2nd", localSettingsData.DatabaseSettings.GetInt32(b3 + "RowDelimiter2nd", 1));

            //[グラフィック]-[建築詳細設定]-[ハッチング記号作成]
            //ハッチング種別
            String kan = "CmdPanel.Architecture.TerritoryDivideHatchingPanel.";
            // These four arrays decide which hatching types get which per-type key. A (4 types)
            // gets pitch, B (3) gets offset, C (2) gets angle and D (3) gets reverse. Each key is
            // kan + the type's ToString() + a suffix, for example
            // "CmdPanel.Architecture.TerritoryDivideHatchingPanel.RC.HatchingPitch". Types missing
            // from an array get no key for that setting.
            HatchingTypeFlags[] hatchingTypeFlagsA = new HatchingTypeFlags[]
            {
                HatchingTypeFlags.RC, HatchingTypeFlags.ALC, HatchingTypeFlags.LightweightBlock, HatchingTypeFlags.LightweightPartition
            };
            HatchingTypeFlags[] hatchingTypeFlagsB = new HatchingTypeFlags[]
            {
                HatchingTypeFlags.RC, HatchingTypeFlags.ALC, HatchingTypeFlags.LightweightPartition
            };
            HatchingTypeFlags[] hatchingTypeFlagsC = new HatchingTypeFlags[]
            {
                HatchingTypeFlags.RC, HatchingTypeFlags.ALC
            };
            HatchingTypeFlags[] hatchingTypeFlagsD = new HatchingTypeFlags[]
            {
                HatchingTypeFlags.RC, HatchingTypeFlags.ALC, HatchingTypeFlags.LightweightPartition
            };
            // This array is parallel by index to hatchingTypeFlagsA: RC gets 1000.0, ALC 800.0,
            // LightweightBlock 400.0 and LightweightPartition 300.0. It must be at least as long
            // as hatchingTypeFlagsA, or hatchingPitch[i] throws IndexOutOfRangeException in the
            // pitch loop.
            double[] hatchingPitch = new double[]
            {
                1000.0, 800.0, 400.0, 300.0
            };
            // The selected hatching type is copied through the generic SetValue with
            // HatchingTypeFlags, and the default is RC.
            this.database.Settings.SetValue<HatchingTypeFlags>(kan + "HatchingType", localSettingsData.DatabaseSettings.GetEnum<HatchingTypeFlags>(kan + "HatchingType", HatchingTypeFlags.RC));
            //ハッチングピッチ
            for (int i = 0; i < hatchingTypeFlagsA.Length; i++)
            {
                HatchingTypeFlags flags = hatchingTypeFlagsA[i];
                // Trace for i = 2: flags is LightweightBlock, so val is
                // "CmdPanel.Architecture.TerritoryDivideHatchingPanel.LightweightBlock.HatchingPitch"
                // with a fallback of 400.0.
                String val = kan + ((flags).ToString()) + ".HatchingPitch";
                this.database.Settings.set_Double(val, localSettingsData.DatabaseSettings.GetDouble(val, hatchingPitch[i]));
            }
            //ハッチングオフセット
            for (int i = 0; i < hatchingTypeFlagsB.Length; i++)
            {
                HatchingTypeFlags flags = hatchingTypeFlagsB[i];
                String val = kan + (flags.ToString()) + ".HatchingOffset";
                // The offset default is 40 for LightweightPartition and 1 for RC and ALC. The
                // conditional produces an int, which is passed as the default to GetDouble.
                this.database.Settings.set_Double(val, localSettingsData.DatabaseSettings.GetDouble(val, ((flags) == HatchingTypeFlags.LightweightPartition ? 40 : 1)));
            }
            //ハッチング角度
            for (int i = 0; i < hatchingTypeFlagsC.Length; i++)
            {
                HatchingTypeFlags flags = hatchingTypeFlagsC[i];
                String val = kan + (flags.ToString()) + ".HatchingAngle";
                // Only RC and ALC get an angle key, and both default to 45.0.
                this.database.Settings.set_Double(val, localSettingsData.DatabaseSettings.GetDouble(val, 45.0));
            }
            //ハッチング逆方向
            for (int i = 0; i < hatchingTypeFlagsD.Length; i++)
            {
                HatchingTypeFlags flags = hatchingTypeFlagsD[i];
                String val = kan + (flags.ToString()) + ".HatchingReverse";
                // RC, ALC and LightweightPartition each get a reverse flag that defaults to false.
                // LightweightBlock gets none.
                this.database.Settings.set_Boolean(val, localSettingsData.DatabaseSettings.GetBoolean(val, false));
            }
            //ハッチングサイズ
            this.database.Settings.set_Double(kan + (HatchingTypeFlags.LightweightPartition.ToString()) + ".HatchingSize", localSettingsData.DatabaseSettings.GetDouble(kan + (HatchingTypeFlags.LightweightPartition.ToString()) + ".HatchingSize", 75.0));
            //●挿入記号作成
            //[グラフィック]-[建築詳細設定]-[挿入記号作成]
            String ins = "CmdPanel.Architecture.InsertCreatePanel.";
            //大きさ
            this.database.Settings.set_Double(ins + "Size", localSettingsData.DatabaseSettings.GetDouble(ins + "Size", 4.0));
            //標準スケール
            this.database.Settings.set_Double(ins + "StandardScale", localSettingsData.DatabaseSettings.GetDouble(ins + "StandardScale", -1.0));
            // InsertCreateSettings copies its own entries from the local store to the database in
            // the same Load-then-Save order. Unlike TextFormatSetting, it is given no prefix, so
            // the keys it covers are fixed inside that class. database.Settings here is the same
            // field used as this.database.Settings above.
            InsertCreateSettings insertCreateSettings = new InsertCreateSettings();
            insertCreateSettings.Load(localSettingsData.DatabaseSettings);
            insertCreateSettings.Save(database.Settings);
        }
    }
}
