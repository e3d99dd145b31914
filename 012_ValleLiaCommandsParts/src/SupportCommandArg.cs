/*
 * Holds the settings of the support placement command and matches them against the spot parts
 * trees and the parts sheets. The constructor scans the "TabSupport" and "TabSupportSteel" trees
 * into support items, where each item maps display names to parts folders, and collects U-bolt
 * folders from the "UBolt" tree. AcquireParameters and UpdateParameters move the public fields
 * through Application.Parameters and a per-support settings table kept in
 * SupportPartsParameters.dat; the table's getters and setters build their keys from a support key
 * and the tree language. GetPartsFolder and GetPartsItem combine Key with stored group settings to
 * pick the part to place, and GetUBoltParts picks a hanging bolt from a thickness table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// サポート機材の引数を保管する
    /// </summary>
    public class SupportCommandArg
    {
        /// <summary> サポート作成タブグループ </summary>
        public enum SupportTabGroup
        {
            Support_SH,
            Support_SV,
            Support_AH,
            Support_AV,

            // The edit and the common command name the groups by what the support carries:
            // vertical routes (pipes) and horizontal routes (rectangular ducts), antiseismic or not.
            SupportForRectDuct = Support_SH,
            SupportForPipe = Support_SV,
            AntiseismicSupportForRectDuct = Support_AH,
            AntiseismicSupportForPipe = Support_AV,
            /// <summary>
            /// Support_A is the same value as Support_AV and AntiseismicSupportForPipe, so any of
            /// the three names compares equal and stores the same value in the settings.
            /// </summary>
            Support_A = Support_AV,
        };

        /// <summary> 部材シートリンクのオブジェクト </summary>
        private PartsSheets partsSheets = new PartsSheets();

        /// <summary> サポート作成の環境設定内容 </summary>
        private SettingsProvider partsParameters = new SettingsProvider();

        /// <summary> サポート選択画面 </summary>
        private SupportPartsItems supportPartsItems = new SupportPartsItems();

        /// <summary> 吊りボルトの部材リスト </summary>
        private ValueList uBoltPartsList;

        /// <summary> ダクト用吊りボルトの種類 </summary>
        private string uBoltDuctParts = "";

        /// <summary> 吊りボルトの予約語 </summary>
        private string[] uBoltReservWord = { "なし", "それ以上" };

        /// <summary>
        /// Support key of the selected support. GetSupportPartsItem matches it against each
        /// SupportPartsItem.Key (a tree's SupportID), and the per-support settings use it as the
        /// key prefix; AcquireParameters defaults it to "Hanger".
        /// </summary>
        public string Key;
        /// <summary>
        /// Chooses IsVertical: only Support_SH and Support_AH (and their aliases) give false; every
        /// other group gives true.
        /// </summary>
        public SupportTabGroup SupportTab;
        public SupportSelectionAntiseismicClass AntiseismicClass;
        public bool IsInsertAutoMode;
        public bool IsAnchorBolt;
        public IInsert.InsertTypes InsertType;
        public IInsert.AnchorBoltTypes AnchorBoltType;
        public IInsert.InsertSizes InsertSize;
        public int InsertCount;
        /// <summary>
        /// Each entry has the form "threshold|folderFullID", where the text before '|' is a
        /// thickness limit or a reserved word; GetUBoltParts splits on that bar.
        /// </summary>
        public List<string> UboltDataList = new List<string>();
        /// <summary>
        /// -1 means no table has been stored yet; DefUBoltParameters then builds the built-in
        /// seven-row table. GetUBoltParts iterates up to this count, not up to UboltDataList.Count.
        /// </summary>
        public int UboltListCount;

        /// <summary>
        /// サポート選択画面のリストと吊りボルトの部材リストを作成する
        /// </summary>
        public SupportCommandArg()
        {
            // Both scans write into the same supportPartsItems: the support tree with
            // isSupportFolder true, the steel tree with false. The U-bolt list is built last and
            // does not depend on them.
            SpotPartsTree supportTree = Application.get_SpotPartsTreeSystem(Language).FindTreeByCmdIDAll("TabSupport");
            GetSupportPartsList(supportTree, supportPartsItems, true);
            SpotPartsTree steelTree = Application.get_SpotPartsTreeSystem(Language).FindTreeByCmdIDAll("TabSupportSteel");
            GetSupportPartsList(steelTree, supportPartsItems, false);
            GetUBoltPartsList();
        }

        /// <summary>
        /// Read from Application on every access, so a language change affects later key building
        /// and value-list lookups.
        /// </summary>
        public SpotPartsTreeLanguage Language => Application.SpotPartsTreeLanguage;

        /// <summary>
        ///  部材シートリンクのオブジェクトを返す
        /// </summary>
        public PartsSheets PartsSheets => partsSheets;

        /// <summary>
        /// サポート選択画面のリストを返す
        /// </summary>
        public SupportPartsItems SupportPartsItems => supportPartsItems;

        /// <summary>
        /// 吊りボルトの部材リストを返す
        /// </summary>
        public ValueList UBoltPartsList => uBoltPartsList;

        /// <summary>
        /// 吊りボルトの予約語を返す
        /// </summary>
        public string[] UBoltReservWord => uBoltReservWord;

        /// <summary>
        /// サポートが吊り配管サポートならtrueを返す
        /// </summary>
        public bool IsVertical => SupportTab == SupportTabGroup.Support_AH || SupportTab == SupportTabGroup.Support_SH ? false : true;

        /// <summary>
        /// サポートの複路対応(T字配管から配管が２本出る)設定を返す
        /// </summary>
        public bool IsEnabledSupportMultiRoute
        {
            // Resolves Key, then the stored group, then the first visible part, through
            // GetPartsItem; if any of those steps yields null the answer is false.
            get
            {
                var p = GetPartsItem();
                if (p == null)
                {
                    return false;
                }
                var result = p.IsSupportMultiRoute();
                // GC.KeepAlive(this) keeps this instance reachable up to this point; the same call
                // closes most methods below.
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// 耐震サポートならtrueを返す
        /// </summary>
        public bool IsAntiseismicSupport
        {
            get
            {
                // Any class other than None counts as antiseismic.
                return AntiseismicClass == SupportSelectionAntiseismicClass.None ? false : true;
            }
        }

        /// <summary>
        /// 内容をコピーする
        /// </summary>
        public void Copy( SupportCommandArg source )
        {
            // partsSheets, supportPartsItems, uBoltPartsList and the reserved-word array are
            // shared with source by reference, so changes to those objects show in both instances.
            partsSheets = source.partsSheets;
            // The settings table is cloned, so SetPartsParameters on the copy does not write into
            // the source's table.
            partsParameters = source.partsParameters.Clone();
            supportPartsItems = source.supportPartsItems;
            uBoltPartsList = source.uBoltPartsList;
            uBoltDuctParts = source.uBoltDuctParts;
            uBoltReservWord = source.uBoltReservWord;
            Key = source.Key;
            SupportTab = source.SupportTab;
            AntiseismicClass = source.AntiseismicClass;
            IsInsertAutoMode = source.IsInsertAutoMode;
            IsAnchorBolt = source.IsAnchorBolt;
            InsertType = source.InsertType;
            AnchorBoltType = source.AnchorBoltType;
            InsertSize = source.InsertSize;
            InsertCount = source.InsertCount;
            // The list is refilled element by element, so the copy keeps its own list object; the
            // strings themselves are immutable.
            UboltDataList.Clear();

            for (int index = 0; index < source.UboltDataList.Count; index++)
            {
                UboltDataList.Add(source.UboltDataList[index]);
            }
            UboltListCount = source.UboltListCount;
        }
        /// <summary>
        /// 複製します。
        /// </summary>
        public SupportCommandArg Clone()
        {
            // The constructor rescans all trees and rebuilds the U-bolt list, and Copy then
            // replaces those results with the source's shared objects.
            SupportCommandArg g = new SupportCommandArg();
            g.Copy(this);
            return g;
        }

        /// <summary>
        /// 環境設定からパラメータを読込む
        /// </summary>
        public void AcquireParameters()
        {
            // The defaults apply when no value is stored: Key "Hanger", group Support_SH, no
            // antiseismic class, automatic insert mode on, anchor bolt off, a count of one.
            Key = Application.Parameters.GetString("Cmd.Parts.SupportCommandArg.Key", "Hanger");
            SupportTab = Application.Parameters.GetEnum<SupportTabGroup>("Cmd.Parts.SupportCommandArg.SupportTabGroup", SupportTabGroup.Support_SH );
            AntiseismicClass = Application.Parameters.GetEnum("Cmd.Parts.SupportCommandArg.AntiseismicClass", SupportSelectionAntiseismicClass.None);
            IsInsertAutoMode = Application.Parameters.GetBoolean("Cmd.Parts.SupportCommandArg.IsInsertAutoMode", true);
            IsAnchorBolt = Application.Parameters.GetBoolean("Cmd.Parts.SupportCommandArg.IsAnchorBolt", false);
            InsertType = Application.Parameters.GetEnum("Cmd.Parts.SupportCommandArg.InsertType", IInsert.InsertTypes.Type_30kN);
            AnchorBoltType = Application.Parameters.GetEnum("Cmd.Parts.SupportCommandArg.AnchorBoltType", IInsert.AnchorBoltTypes.Type_M10);
            InsertSize = Application.Parameters.GetEnum("Cmd.Parts.SupportCommandArg.InsertSize", IInsert.InsertSizes.Size_400x400x8);
            InsertCount = Application.Parameters.GetInt32("Cmd.Parts.SupportCommandArg.InsertCount", 1);
            // The U-bolt dialog keys are separate from the command keys; a missing count returns
            // -1, so the loop below adds nothing.
            UboltListCount = Application.Parameters.GetInt32("CmdPanel.Parts.SupportCreateUBoltDialog.ListCount", -1);
            UboltDataList.Clear();
            // Entry i is read from "...Data" + i; for example, a count of 3 reads Data0, Data1 and
            // Data2, and a missing entry becomes an empty string.
            for (int index = 0; index < UboltListCount; index++)
            {
                UboltDataList.Add(Application.Parameters.GetString("CmdPanel.Parts.SupportCreateUBoltDialog.Data" + index, ""));
            }
            // Loaded after the plain parameters; this replaces or fills partsParameters from the
            // data file, while Key is already set for later key building.
            LoadPartsParameters();
        }

        /// <summary>
        /// 環境設定へパラメータを保管する
        /// </summary>
        public void UpdateParameters()
        {
            // Mirrors AcquireParameters key by key, so a value saved here comes back through the
            // same key on the next load.
            Application.Parameters.set_String("Cmd.Parts.SupportCommandArg.Key", Key);
            Application.Parameters.SetValue("Cmd.Parts.SupportCommandArg.SupportTabGroup", SupportTab);
            Application.Parameters.SetValue("Cmd.Parts.SupportCommandArg.AntiseismicClass", AntiseismicClass);
            Application.Parameters.set_Boolean("Cmd.Parts.SupportCommandArg.IsInsertAutoMode", IsInsertAutoMode);
            Application.Parameters.set_Boolean("Cmd.Parts.SupportCommandArg.IsAnchorBolt", IsAnchorBolt);
            Application.Parameters.SetValue("Cmd.Parts.SupportCommandArg.InsertType", InsertType);
            Application.Parameters.SetValue("Cmd.Parts.SupportCommandArg.AnchorBoltType", AnchorBoltType);
            Application.Parameters.SetValue("Cmd.Parts.SupportCommandArg.InsertSize", InsertSize);
            Application.Parameters.set_Int32("Cmd.Parts.SupportCommandArg.InsertCount", InsertCount);
            // The stored count is UboltListCount, while the loop below writes every list entry.
            // Entries beyond the stored count are written but not read back.
            Application.Parameters.set_Int32("CmdPanel.Parts.SupportCreateUBoltDialog.ListCount", UboltListCount);
            for (int index = 0; index < UboltDataList.Count; index++)
            {
                Application.Parameters.set_String("CmdPanel.Parts.SupportCreateUBoltDialog.Data" + index, UboltDataList[index]);
            }
            // Writes the per-support table to the local data folder after the global parameters.
            SavePartsParameters();
        }

        /// <summary>
        /// 作成環境設定からの文字列を返す
        /// </summary>
        /// <param name="supportKey">サポートキー</param>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>作成環境設定からの文字列</returns>
        public string GetPartsParameters(string supportKey, string parameterKey, string defaultValue)
        {
            // Uses the support key passed in rather than Key, so the settings of another support
            // can be read without changing the selection.
            string result = partsParameters.GetString(GetPartsParametersKey(supportKey, parameterKey), defaultValue);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定からの文字列を返す
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>作成環境設定からの文字列</returns>
        public string GetPartsParameters(string parameterKey, string defaultValue)
        {
            // Same lookup with the current Key; for example, Key "Hanger" and parameterKey "Group"
            // look up "Hanger.Group" under the JP language.
            string keyName = GetPartsParametersKey(Key, parameterKey);
            string result = partsParameters.GetString(keyName, defaultValue);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定から 返す
        /// </summary>
        /// <param name="supportKey">サポートキー</param>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>作成環境設定からの Double </returns>
        public double GetPartsParametersDouble(string supportKey, string parameterKey, double defaultValue)
        {
            var result = StringConvert.ToDouble(partsParameters.GetString(GetPartsParametersKey(supportKey, parameterKey), defaultValue.ToString()));
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定から 返す
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>作成環境設定からの Double </returns>
        public double GetPartsParametersDouble(string parameterKey, double defaultValue)
        {
            // Goes through the string overload with the current Key, then converts.
            var result = StringConvert.ToDouble(GetPartsParameters(parameterKey, defaultValue.ToString() ));
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定からを返す
        /// </summary>
        /// <param name="supportKey">サポートキー</param>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>作成環境設定からの Boolean </returns>
        public bool GetPartsParametersBoolean(string supportKey, string parameterKey, bool defaultValue)
        {
            // Same text round trip as the double version, with StringConvert.ToBoolean as the
            // converter.
            var result = StringConvert.ToBoolean(partsParameters.GetString(GetPartsParametersKey(supportKey, parameterKey), defaultValue.ToString()));
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定からを返す
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="defaultValue">規定値</param>
        /// <returns>作成環境設定からの Boolean </returns>
        public bool GetPartsParametersBoolean(string parameterKey, bool defaultValue)
        {
            // Current-Key form of the Boolean read.
            var result = StringConvert.ToBoolean(GetPartsParameters(parameterKey, defaultValue.ToString()));
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定から Boolean 文字列を取得し、文字列が存在する場合は true を返します。
        /// </summary>
        /// <param name="supportKey">サポートキー</param>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        public bool TryGetValue(string supportKey, string parameterKey, ref bool value)
        {
            // The result is whatever partsParameters.GetValue reports for the composed key;
            // GetPartsFolder relies on it to tell a stored value from a missing one.
            var result = partsParameters.GetValue(GetPartsParametersKey(supportKey, parameterKey), ref value);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定から 文字列を取得し、文字列が存在する場合は true を返します。
        /// </summary>
        /// <param name="supportKey">サポートキー</param>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        public bool TryGetValue(string supportKey, string parameterKey, ref string value)
        {
            var result = partsParameters.GetValue(GetPartsParametersKey(supportKey, parameterKey), ref value);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定から Boolean 文字列を取得し、文字列が存在する場合は true を返します。
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        public bool TryGetValue(string parameterKey, ref bool value)
        {
            // Current-Key form; the key gets the same language qualification as every other
            // accessor.
            var keyName = GetPartsParametersKey(Key, parameterKey);
            var result = partsParameters.GetValue(keyName, ref value);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定から 文字列を取得し、文字列が存在する場合は true を返します。
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        public bool TryGetValue( string parameterKey , ref string value )
        {
            string keyName = GetPartsParametersKey(Key, parameterKey);
            var result = partsParameters.GetValue(keyName, ref value );
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// 作成環境設定へBooleanを保管する
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="value">保管したいBoolean</param>
        public void SetPartsParameters(string parameterKey, bool value)
        {
            // Stored as the text of bool.ToString, which the Boolean getters turn back through
            // StringConvert.ToBoolean.
            SetPartsParameters(parameterKey, value.ToString());
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 作成環境設定へDoubleを保管する
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="value">保管したいDouble</param>
        public void SetPartsParameters(string parameterKey, double value)
        {
            SetPartsParameters(parameterKey, value.ToString());
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 作成環境設定へ文字列を保管する
        /// </summary>
        /// <param name="parameterKey">保管したいパラメータキー</param>
        /// <param name="value">保管したい文字列</param>
        public void SetPartsParameters(string parameterKey, string value)
        {
            // All setters write under the current Key only; to store settings for another support,
            // set Key first.
            string keyName = GetPartsParametersKey(Key, parameterKey);
            partsParameters.set_String(keyName, value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンド選択画面から選択されたサポートキーで部材項目のクラスを返す
        /// </summary>
        /// <returns>選択されたサポート機材</returns>
        public SupportPartsItem GetSupportPartsItem()
        {
            // Returns the first item whose Key equals the field, or null when Key matches no
            // scanned support, including when Key is null.
            foreach (SupportPartsItem item in supportPartsItems)
            {
                if (Key == item.Key)
                {
                    GC.KeepAlive(this);
                    return item;
                }
            }
            GC.KeepAlive(this);
            return null;
        }
        /// <summary>
        /// 選択された部材フォルダーのクラスを返す
        /// </summary>
        /// <returns>選択された部材フォルダー</returns>
        public PartsFolder GetPartsFolder()
        {
            // Resolution order: an explicit steel-type choice when SizeCheck is stored as false,
            // then the stored "Group" name, then the first subgroup.
            string supportSteelName = null;
            // サポート種別（選択肢）を取得
            SupportPartsItem supportSelectionItem = GetSupportPartsItem();
            if (supportSelectionItem == null)
            {
                return null;
            }

            // サポート種別（選択肢）のサブグループから部材フォルダーを取得する為、キー名を取得する
            supportSteelName = null;
            // v starts false, but the condition needs TryGetValue to succeed, so a missing
            // SizeCheck skips the table branch.
            bool v = false;
            if (TryGetValue("SizeCheck", ref v) && v == false)
            {
                if (TryGetValue("GroupSelectionTable", ref supportSteelName))
                {
                    // GroupSelectionTable stores a value; the "SupportPartsSteelType" value list
                    // turns it into the display name under which the subgroup was registered.
                    supportSteelName = Application.ValueLists["SupportPartsSteelType"].get_NameOfValue(supportSteelName);
                }
            }
            if (string.IsNullOrEmpty(supportSteelName))
            {
                // Also used when the table branch produced an empty name.
                supportSteelName = GetPartsParameters("Group", "");
            }

            // サポート種別（選択肢）のサブグループから部材フォルダーを取得する
            PartsFolder partsFolder = null;
            // An unknown or empty group name falls back to the first folder the enumerator yields;
            // a support with no subgroups returns null.
            if (supportSelectionItem.SubGroups.TryGetValue( supportSteelName, out partsFolder ) == false)
            {
                var values = supportSelectionItem.SubGroups.Values.GetEnumerator();
                if (values.MoveNext())
                {
                    partsFolder = values.Current;
                }
            }
            GC.KeepAlive(this);
            return partsFolder;
        }

        /// <summary>
        /// 選択された部材アイテムのクラスを返す
        /// </summary>
        /// <returns>選択された部材アイテム</returns>
        public PartsItem GetPartsItem()
        {
            // Null propagates from GetPartsFolder, for example when Key matches no support.
            var partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return null;
            }
            // Returns the first item in ItemIDs order whose placement-hidden property "部材配置の非表示"
            // is not "TRUE"; a missing property counts as "FALSE". When all items are hidden the
            // result is null.
            foreach (string id in partsFolder.ItemIDs)
            {
                PartsItem item = partsFolder.GetPartsItem(id);
                if (item.GetPropertyValue("部材配置の非表示", "FALSE") == "TRUE")
                {
                    continue;
                }
                GC.KeepAlive(this);
                return item;
            }
            return null;
        }

        /// <summary>
        /// 選択された吊りボルトに合ったサイズを返す
        /// </summary>
        /// <param name="pipeThickness">肉厚</param>
        /// <returns>選択された吊りボルト</returns>
        public string GetUBoltParts(double pipeThickness)
        {
            // Fills the default table first when none is stored, so the loop below always has rows
            // when the U-bolt list has enough entries.
            DefUBoltParameters();
            for (int i = 0; i < UboltListCount; i++)
            {
                if (string.IsNullOrEmpty(UboltDataList[i]))
                {
                    continue;
                }
                // Rows that do not split into exactly two parts are skipped without ending the
                // search.
                string[] str = UboltDataList[i].Split('|');
                if (str != null && str.Length == 2)
                {
                    // A thickness of zero takes the bolt of the first well-formed row without
                    // checking thresholds.
                    if (pipeThickness == 0)
                    {
                        return str[1];
                    }
                    double result;
                    // A reserved word such as "なし" fails to parse and compares as 0, so for a
                    // positive thickness that row never matches.
                    if (!string.IsNullOrEmpty(str[0]) && double.TryParse(str[0], out result))
                    {
                        result = StringConvert.ToDouble(str[0]);
                    }
                    else
                    {
                        result = 0;
                    }
                    // Rows are taken in order, with the first limit at or above the thickness
                    // winning. With the default table, 22 skips the 0, 20 rows and returns the 25
                    // row's folder.
                    if (pipeThickness <= result)
                    {
                        return str[1];
                    }
                    // The last row always matches, so with the default table 60 ends on the "それ以上"
                    // row and gets the folder of the 50 row.
                    if (i == UboltListCount - 1)
                    {
                        return str[1];
                    }
                }
            }
            // Reached only when no well-formed row exists, for example when the count is 0.
            return "";
        }

        /// <summary>
        /// ダクト用吊りボルトを返す
        /// </summary>
        public string GetUBoltDuctParts()
        {
            // Empty unless GetUBoltPartsList found a visible folder with spiral-duct support; when
            // several qualify, the last one scanned wins.
            return uBoltDuctParts;
        }

        /// <summary>
        /// メンバ変数にダクト用吊りボルトの情報を設定する
        /// </summary>
        public void DefUBoltParameters()
        {
            // Runs only while no table is stored; a stored table, even an empty one with count 0,
            // is left as is.
            if (UboltListCount == -1)
            {
                var uboltPartsItem = uBoltPartsList;
                // At least six U-bolt entries are needed because indexes 0 to 5 are read; with
                // fewer, the count stays -1 and GetUBoltParts returns "".
                if ((uboltPartsItem != null) && (uboltPartsItem.Count > 5))
                {
                    var itemParts = uBoltPartsList.GetValueArray();
                    // Seven rows: the "none" row, the limits 20, 25, 30, 40 and 50, and the
                    // open-ended row.
                    UboltListCount = 7;   // 定義しているサイズ値を記憶
                    UboltDataList.Clear();
                    // The first row is labelled with reserved word 0, which GetUBoltParts reads as
                    // a limit of 0.
                    UboltDataList.Add(uBoltReservWord[0] + "|" + itemParts[0]);
                    UboltDataList.Add("20|" + itemParts[1]);
                    UboltDataList.Add("25|" + itemParts[2]);
                    UboltDataList.Add("30|" + itemParts[3]);
                    UboltDataList.Add("40|" + itemParts[4]);
                    UboltDataList.Add("50|" + itemParts[5]);
                    // The last row repeats entry 5 under reserved word 1, so any thickness above
                    // 50 gets the same bolt as the 50 row.
                    UboltDataList.Add(uBoltReservWord[1] + "|" + itemParts[5]);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 作成環境設定内容を保管する
        /// </summary>
        private void SavePartsParameters()
        {
            // 環境設定ファイル作成
            FileStream stream = new FileStream(Application.Directories.LocalDataFiles + "SupportPartsParameters.dat", FileMode.Create, FileAccess.Write );
            // 一覧表ファイルを作成
            partsParameters.Write(stream);
            // FileMode.Create truncates an existing file, so the file holds only the current
            // table. Saving always targets the local folder, so later loads find the local copy
            // before the default one.
            stream.Close();
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 作成環境設定内容をを読み込む
        /// </summary>
        private void LoadPartsParameters()
        {
            // The local copy has priority; the default data folder is only a fallback.
            string fileName = Application.Directories.LocalDataFiles + "SupportPartsParameters.dat";
            if (File.Exists(fileName) == false)
            {
                fileName = Application.Directories.DefaultLocalDataFiles + "SupportPartsParameters.dat";
            }
            // When neither file exists, partsParameters keeps its current contents.
            if (File.Exists(fileName))
            {
                // サポート部設定ファイルを読み込み
                FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // サポート部設定ファイルを作成
                partsParameters.Read(stream);
                // The stream is closed only after Read returns normally.
                stream.Close();
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// パーツシートに設定する表のキーを取得する
        /// </summary>
        /// <param name="supportKey">サポートキー</param>
        /// <param name="parameterKey">パラメータキー</param>
        private string GetPartsParametersKey(string supportKey, string parameterKey)
        {
            // Japanese settings use "support.parameter", while other languages insert the language
            // name, so each language keeps separate values.
            SpotPartsTreeLanguage language = Application.SpotPartsTreeLanguage;
            GC.KeepAlive(this);
            if (language == SpotPartsTreeLanguage.JP)
            {
                // For example, "Hanger" and "Group" give "Hanger.Group".
                string key = supportKey + "." + parameterKey;
                GC.KeepAlive(this);
                return key;
            }
            // For example, under EN, "Hanger" and "Group" give "Hanger.EN.Group".
            string keyName = supportKey + "." + Application.SpotPartsTreeLanguage.ToString() + "." + parameterKey;
            GC.KeepAlive(this);
            return keyName;
        }
        /// <summary>
        /// 現在のサポートキーでパーツシートに設定する表のキーを取得する
        /// </summary>
        /// <param name="parameterKey">パラメータキー</param>
        private string GetPartsParametersKey(string parameterKey)
        {
            // Current-Key form of the key builder.
            return GetPartsParametersKey(Key, parameterKey);
        }
        /// <summary>
        /// スポットパーツのツリーリストより、サポート設備選択画面にて必要なグループリストを作成する
        /// </summary>
        /// <param name="spotPartsTree">まとめた同ツリーリスト</param>
        /// <param name="supportPartsItem">サポート設備選択画面を作成する為のクラス</param>
        /// <param name="isSupportFolder">サポートグループならtrue</param>
        private void GetSupportPartsList(SpotPartsTree spotPartsTree, SupportPartsItem supportPartsItem, bool isSupportFolder)
        {
            // The support tree registers folders by tree names, while the steel tree registers
            // them by value-list names.
            if (isSupportFolder)
            {
                // Only child trees whose SupportID ends in "Folder" contribute; "FlattenFolder"
                // also ends that way, so flattened trees pass this filter.
                foreach (SpotPartsTree tree in spotPartsTree)
                {
                    // SupportIDが登録されていない場合は、次へ
                    if (string.IsNullOrEmpty(tree.SupportID))
                    {
                        continue;
                    }
                    // SupportIDが"Folder"で終わっていなければ、次へ
                    if (!tree.SupportID.EndsWith("Folder"))
                    {
                        continue;
                    }
                    // 表示する部材の探索開始
                    for (int index = 0; index < tree.TreeItemCount; index++)
                    {
                        // Takes the first visible item folder of the tree itself under the tree's
                        // name, then stops.
                        SpotPartsTreeItem partsTreeItem = tree.get_TreeItem(index);
                        PartsFolder partsFolder = partsSheets.GetPartsFolder(partsTreeItem.FolderFullID);
                        if (partsFolder.GetPropertyValue("部材配置の非表示") == "TRUE")
                        {
                            continue;
                        }
                        string partsKeyName = tree.Name;
                        supportPartsItem.SubGroups.Add(partsKeyName, partsFolder);
                        break;
                    }
                    // Flattened trees register a child folder under the parent name alone, and
                    // only for the first child that has a visible folder.
                    bool isEnable = tree.SupportID.EndsWith("FlattenFolder");
                    foreach (SpotPartsTree children in tree)
                    {
                        // isFind marks whether this child produced a folder, which decides below
                        // whether a flattened tree stops.
                        bool isFind = false;
                        // 表示する部材の探索開始
                        for (int index = 0; index < children.TreeItemCount; index++)
                        {
                            SpotPartsTreeItem partsTreeItem = children.get_TreeItem(index);
                            PartsFolder partsFolder = partsSheets.GetPartsFolder(partsTreeItem.FolderFullID);
                            if (partsFolder.GetPropertyValue("部材配置の非表示") == "TRUE")
                            {
                                continue;
                            }
                            string partsKeyName;
                            // 表示方法を変更するかどうか
                            if (isEnable)
                            {
                                partsKeyName = tree.Name;
                            }
                            else
                            {
                                // Non-flattened children get combined names, for example a tree
                                // "A" with a child "B" gives the key "A B"; each child adds at
                                // most one folder.
                                partsKeyName = tree.Name + " " + children.Name;
                            }
                            supportPartsItem.SubGroups.Add(partsKeyName, partsFolder);
                            isFind = true;
                            break;
                        }
                        // Without flattening, every child is scanned; with it, the scan ends at
                        // the first child that added a folder.
                        if (isEnable && isFind)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // 部材シートリンクから「タイプ選択」価値リストを取得
                ValueList typeValueList;
                // The value list matches the tree language; unlisted languages use the default
                // ValueLists.
                if (Language == SpotPartsTreeLanguage.JP)
                {
                    typeValueList = Application.ValueLists_JP["TabSupportSteelSteelName"];
                }
                else if (Language == SpotPartsTreeLanguage.CN)
                {
                    typeValueList = Application.ValueLists_CN["TabSupportSteelSteelName"];
                }
                else if (Language == SpotPartsTreeLanguage.EN)
                {
                    typeValueList = Application.ValueLists_EN["TabSupportSteelSteelName"];
                }
                else
                {
                    typeValueList = Application.ValueLists["TabSupportSteelSteelName"];
                }
                // 表示する部材の探索開始
                for (int index = 0; index < spotPartsTree.TreeItemCount; index++)
                {
                    // Every visible item is added, not only the first, each under the value-list
                    // name of its FolderID.
                    var item = spotPartsTree.get_TreeItem(index);
                    PartsFolder partsFolder = partsSheets.GetPartsFolder(item.FolderFullID);
                    if (partsFolder.GetPropertyValue("部材配置の非表示") != "TRUE")
                    {
                        var partsKeyName = typeValueList.get_NameOfValue(item.FolderID);
                        supportPartsItem.SubGroups.Add(partsKeyName, partsFolder);
                    }
                }
            }
            // The antiseismic classes come from the first subgroup the enumerator yields only;
            // with no subgroups, SupportClasses stays empty.
            var values = supportPartsItem.SubGroups.Values.GetEnumerator();
            if (values.MoveNext())
            {
                var partsFolder = values.Current;
                char[] s = { ',' };
                // Comma-separated, defaulting to "None"; for example, two names separated by one
                // comma add two classes in that order.
                string[] supportSelectionArrayParts = partsFolder.GetPropertyValue("耐震種別", "None").Split(s);
                for (int index = 0; index < supportSelectionArrayParts.Length; index++)
                {
                    string item = supportSelectionArrayParts[index];
                    supportPartsItem.SupportClasses.Add(StringConvert.ToEnum<SupportSelectionAntiseismicClass>(item));
                }
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// スポットパーツのツリーリストより、サポート設備選択画面にて必要なグループリストを作成する
        /// </summary>
        /// <param name="spotPartsTree">まとめた同ツリーリスト</param>
        /// <param name="supportPartsItems">サポート設備選択画面一覧を作成する為のクラス</param>
        /// <param name="isSupportFolder">サポートグループならtrue</param>
        private void GetSupportPartsList(SpotPartsTree spotPartsTree, SupportPartsItems supportPartsItems, bool isSupportFolder)
        {
            // Recurses through grouping trees that have no SupportID, so support trees are found
            // at any depth.
            foreach (SpotPartsTree tree in spotPartsTree)
            {
                // SupportIDが記載されていなければ、再帰的にツリーを探索する
                if (string.IsNullOrEmpty(tree.SupportID))
                {
                    // 再帰的なのでツリーもサポートかどうか判断する
                    GetSupportPartsList(tree, supportPartsItems, isSupportFolder);
                    // A tree with a SupportID is not descended here; its children are handled by
                    // the item overload instead.
                    continue;
                }
                // One SupportPartsItem per tree with a SupportID, with that SupportID as the key
                // that Key is matched against.
                SupportPartsItem supportPartsItem = new SupportPartsItem();
                supportPartsItem.Key = tree.SupportID;
                supportPartsItem.Name = tree.Name;
                // ツリーから必要なグループを取得する
                GetSupportPartsList(tree, supportPartsItem, isSupportFolder);
                // 支持物のリストに追加する
                supportPartsItems.Add(supportPartsItem);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 吊りボルトの部材リストを登録する
        /// </summary>
        private void GetUBoltPartsList()
        {
            // 部材リストを初期化
            uBoltPartsList = new ValueList();
            // ダクト用吊りボルトを初期化
            uBoltDuctParts = "";

            // 配管用のツリーリスト取得
            SpotPartsTreeLanguage Language = Application.SpotPartsTreeLanguage;
            GC.KeepAlive(this);
            // This local Language hides the property of the same name.
            SpotPartsTree sptFolder = Application.get_SpotPartsTreeSystem(Language).FindTreeByCmdIDAll("UBolt");
            // A missing "UBolt" tree leaves the list empty and the duct bolt empty.
            for (int index = 0; sptFolder != null && index < sptFolder.Count; index++)
            {
                SpotPartsTree tree = sptFolder[index];
                // A child with items is one product and uses its first item; a child without items
                // is a group whose subtrees are checked one level down.
                if (tree.TreeItemCount > 0)
                {
                    // 単品なら名称を取得
                    PartsFolder partsFolder = partsSheets.GetPartsFolder(tree.get_TreeItem(0).FolderFullID);
                    if (partsFolder != null && partsFolder.GetPropertyValue("部材配置の非表示") != "TRUE")
                    {
                        // A folder with spiral-duct support becomes the duct bolt instead of a
                        // list entry, so it never appears in the thickness table.
                        if (partsFolder.IsEnabledSupportSpiralDuct)
                        {
                            uBoltDuctParts = tree.get_TreeItem(0).FolderFullID;
                        }
                        else
                        {
                            string name = tree.Name;
                            uBoltPartsList.Add(name, tree.get_TreeItem(0).FolderFullID);
                        }
                    }
                }
                else
                {
                    // グループ・サブグループ
                    for (int k = 0; k < tree.Count; k++)
                    {
                        // サブグループツリーの中に品名がある場合
                        if (tree[k].TreeItemCount > 0)
                        {
                            // Only the first item of each subgroup is used; subgroups without
                            // items are skipped.
                            PartsFolder partsFolder = partsSheets.GetPartsFolder(tree[k].get_TreeItem(0).FolderFullID);
                            if (partsFolder != null && partsFolder.GetPropertyValue("部材配置の非表示") != "TRUE")
                            {
                                if (partsFolder.IsEnabledSupportSpiralDuct)
                                {
                                    uBoltDuctParts = tree[k].get_TreeItem(0).FolderFullID;
                                }
                                else
                                {
                                    string subName = tree[k].Name;
                                    string spaceName = " ";
                                    string name = tree.Name;
                                    // Group entries are named "group subgroup", for example "A"
                                    // and "B" give "A B"; the value is the folder full ID that
                                    // GetUBoltParts returns.
                                    uBoltPartsList.Add(name + spaceName + subName, tree[k].get_TreeItem(0).FolderFullID);
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
    };
}
