/*
 * Groups facility entities into YSystematicDuct objects, keyed by the system name each entity
 * carries for the FDR numbering type. On top of those groups it offers part lookup, cleanup,
 * renaming, ordering, output-range settings and CSV export. Add files entities, Clean drops
 * systems that are empty or flagged Delete, and Sort rebuilds the dictionary by inserting systems
 * in the wanted order. GetOrder, GetSystematicNames, SaveOutputSettings and OutputCSV all read the
 * dictionary back in its enumeration order. LoadOutputSettings only touches systems that already
 * hold parts, so entities should be added before it is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using System.IO;
using ValleLia.Math;
using static ValleLia.Application;
using NumberingTypeFlag = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// The Y-prefixed duct numbering's systems: as SystematicsDuct, but of YSystematicDuct, each entity filed under
    /// the system name and number it carries for the FDR numbering type (the one YSystematicDuct reads).
    /// </summary>
    public class YSystematicsDuct
    {
        #region コンストラクタ
        /// <summary>
        /// ファブリケート用システマティック
        /// </summary>
        public YSystematicsDuct()
        {
            // One YSystematicDuct per FDR system name; the key and the system's Name are kept
            // equal by Add and Rename.
            systematics = new Dictionary<string, YSystematicDuct>();
        }
        #endregion

        #region フィールド

        /// <summary>
        /// システマティック
        /// </summary>
        Dictionary<string, YSystematicDuct> systematics;
        #endregion

        /// <summary>
        /// システマティック
        /// </summary>
        public Dictionary<string, YSystematicDuct> SystematicsDic
        {
            // Returns the live dictionary, not a copy. Sort assigns a new instance, so a reference
            // taken before Sort no longer follows this object afterwards.
            get { return systematics; }
        }


        #region メソッド
        /// <summary>
        /// 施設オブジェクトの追加
        /// </summary>
        /// <param name="ents">施設オブジェクト</param>
        public void Add(DbEntities ents)
        {
            foreach (DbEntity ent in ents.Values)
            {
                // Unchecked cast: an entity that is not a FacilityEntity throws
                // InvalidCastException and stops the loop partway through.
                FacilityEntity fent = (FacilityEntity)ent;
                Add(fent);
            }
        }

        /// <summary>
        /// 施設オブジェクトの追加
        /// </summary>
        /// <param name="fent">施設オブジェクト</param>
        public void Add(FacilityEntity fent)
        {
            // Entities with the same FDR system name land in the same YSystematicDuct; the first
            // entity of a name creates it.
            string name = fent.get_SystematicName(NumberingTypeFlag.FDR);
            if (systematics.ContainsKey(name))
            {
                systematics[name].Add(fent);
            }
            else
            {
                // The system is named after the key, which Clean and Remove later rely on when
                // they remove by sys.Name.
                systematics[name] = new YSystematicDuct(name);
                systematics[name].Add(fent);
            }
        }

        /// <summary>
        /// システム名と番号で部材を検索
        /// </summary>
        /// <param name="name">システム名</param>
        /// <param name="number">番号</param>
        /// <returns>部材</returns>
        public YFabricateDuct Find(string name, short number)
        {
            if (systematics.ContainsKey(name))
            {
                // An unknown system name gives null without asking any system.
                return systematics[name].Find(number);
            }
            return null;
        }

        /// <summary>
        /// 同じ形状の部材番号を取得
        /// </summary>
        /// <param name="fent">施設オブジェクト</param>
        /// <param name="name">システム名</param>
        /// <param name="number">番号</param>
        public bool GetSameShape(FacilityEntity fent, string name, ref short number)
        {
            if (!systematics.ContainsKey(name))
            {
                return false;
            }
            // When the name is unknown, number is left as the caller passed it and false is
            // returned.
            return systematics[name].GetSameShape(fent, ref number);
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            systematics.Clear();
        }

        /// <summary>
        /// 削除部材の整理
        /// </summary>
        public void Clean()
        {
            // Names are collected first and removed after the loop, because removing from a
            // dictionary while enumerating its Values throws.
            List<string> names = new List<string>();
            foreach (YSystematicDuct sys in systematics.Values)
            {
                // Empty or Delete-flagged systems are dropped whole, without cleaning their parts.
                if (sys.Count == 0 || sys.Delete)
                {
                    names.Add(sys.Name);
                }
                else
                {
                    // Cleaning a system's deleted parts can leave it empty, in which case it is
                    // dropped too.
                    sys.Clean();
                    if (sys.Count == 0)
                    {
                        names.Add(sys.Name);
                    }
                }
            }
            if(names.Count > 0)
            {
                foreach (string name in names)
                {
                    systematics.Remove(name);
                }
            }
        }

        /// <summary>
            /// 複製
            /// </summary>
            /// <returns>複製</returns>
        public YSystematicsDuct Clone()
        {
            YSystematicsDuct v = new YSystematicsDuct();
            foreach (string key in systematics.Keys)
            {
                // Each system is cloned, so the copy shares neither the dictionary nor the
                // YSystematicDuct objects with this one.
                v.systematics[key] = systematics[key].Clone();
            }
            return v;
        }


        /// <summary>
        /// システマティック名の配列
        /// </summary>
        /// <returns>名称配列</returns>
        public string[] GetSystematicNames()
        {
            int i;
            // The array follows the dictionary's enumeration order, the same order Sort builds.
            string[] names = new string[systematics.Count];
            i = 0;
            foreach (string eqp in systematics.Keys)
            {
                names[i] = eqp;
                i++;
            }
            return names;
        }

        /// <summary>
        /// 名称の変更
        /// </summary>
        /// <param name="oldName">変更前システム名</param>
        /// <param name="newName">変更後システム名</param>
        /// <returns></returns>
        public bool Rename(string oldName, string newName)
        {
            // Refused when the old name is missing or the new one is already taken, so no system
            // is overwritten; renaming to the same name also returns false.
            if (systematics.ContainsKey(oldName) && !systematics.ContainsKey(newName))
            {
                // 旧Sysの覚書
                YSystematicDuct sybol = systematics[oldName];
                systematics.Remove(oldName);
                sybol.Name = newName;
                // The moved system is flagged Update after taking the new name.
                sybol.Update = true;
                systematics[newName] = sybol;
                return true;
            }
            return false;
        }

        /// <summary>
        /// ファブリケート施設の検索
        /// </summary>
        /// <param name="entity">対象施設</param>
        /// <returns>ファブリケート施設か</returns>
        public bool FindEntitiesCallbackNumberinged(DbEntity entity)
        {
            FacilityEntity fent = entity as FacilityEntity;
            // Predicate for entity searches: true only for entities flagged YFablicateDuctUnit
            // that carry a non-empty FDR system name.
            if (fent != null && fent.YFablicateDuctUnit && !string.IsNullOrEmpty(fent.get_SystematicName(NumberingTypeFlag.FDR)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 出力設定の読込
        /// </summary>
        /// <param name="settings">設定</param>
        public void LoadOutputSettings(SettingsProvider settings)
        {
            YSystematicDuct sys;
            // 配列設定
            string name;
            // Keys run from "UnitChartDuct.Systematics.0" to Count-1, the same layout
            // SaveOutputSettings writes.
            int count = settings.GetInt32("UnitChartDuct.Systematics.Count", 0);
            if (0 < count)
            {
                for (int i = 0; i < count; i++)
                {
                    name = settings.GetString("UnitChartDuct.Systematics." + i, "");
                    if (!string.IsNullOrEmpty(name))
                    {
                        // Saved entries for names not present now, or for systems with no parts,
                        // are skipped and leave nothing changed.
                        if (systematics.ContainsKey(name))
                        {
                            sys = systematics[name];
                            if (sys.Count != 0)
                            {
                                sys.Output = settings.GetBoolean("UnitChartDuct.Systematics." + i + ".Out", true);
                                sys.OutputMin = settings.GetInt16("UnitChartDuct.Systematics." + i + ".Min", -1);
                                sys.OutputMax = settings.GetInt16("UnitChartDuct.Systematics." + i + ".Max", -1);

                                // A stored Min or Max that is not one of the system's numbers,
                                // such as the -1 default, is replaced by the first or last entry
                                // of this list.
                                List<short> eqpNos = sys.GetNumbers();
                                if (!eqpNos.Contains(sys.OutputMin))
                                {
                                    sys.OutputMin = eqpNos[0];
                                }
                                if (!eqpNos.Contains(sys.OutputMax))
                                {
                                    sys.OutputMax = eqpNos[eqpNos.Count - 1];
                                }
                                short minno = sys.OutputMin;
                                short maxno = sys.OutputMax;
                                // A reversed range is swapped, e.g. Min 12 and Max 5 become Min 5
                                // and Max 12.
                                if (minno > maxno)
                                {
                                    short tmp = minno;
                                    sys.OutputMin = maxno;
                                    sys.OutputMax = tmp;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 出力設定の保存
        /// </summary>
        /// <param name="settings">設定</param>
        public void SaveOutputSettings(SettingsProvider settings)
        {
            int i = 0;
            // The count goes first, and i numbers systems in enumeration order, so
            // LoadOutputSettings reads back the same keys.
            settings.set_Int32("UnitChartDuct.Systematics.Count", (int)systematics.Count);
            foreach (YSystematicDuct sys in systematics.Values)
            {
                settings.set_String("UnitChartDuct.Systematics." + i, sys.Name);
                settings.set_Boolean("UnitChartDuct.Systematics." + i + ".Out", sys.Output);
                settings.set_Int16("UnitChartDuct.Systematics." + i + ".Min", sys.OutputMin);
                settings.set_Int16("UnitChartDuct.Systematics." + i + ".Max", sys.OutputMax);
                i++;
            }
        }

        /// <summary>
        /// Turns output off for every system and resets both range ends to -1, so OutputCSV writes
        /// no rows until output is set again.
        /// </summary>
        public void ClearOutput()
        {
            foreach (YSystematicDuct sys in systematics.Values)
            {
                sys.Output = false;
                sys.OutputMax = -1;
                sys.OutputMin = -1;
            }
        }

        
        /// <summary>
        /// 並び替え
        /// </summary>
        /// <param name="order">ソート順名称一覧</param>
        public void Sort(string[] order)
        {
            if (systematics == null)
            {
                return;
            }
            string name;
            int i;
            // 順番リストを作成
            List<YSystematicDuct> lists = new List<YSystematicDuct>();
            // Systems named in order are moved into sortSys first, in the order's sequence.
            // Unknown names are ignored, and a repeated name is found only the first time because
            // it is removed from systematics.
            Dictionary<string, YSystematicDuct> sortSys = new Dictionary<string, YSystematicDuct>();
            if (order != null)
            {
                int len = order.Length;
                if (len > 0)
                {
                    // 先頭から指定順で次へ
                    for (i = 0; i < order.Length; i++)
                    {
                        name = order[i];
                        if (systematics.ContainsKey(name))
                        {
                            sortSys[name] = systematics[name];
                            // Removing the named system here leaves only the unnamed ones for the
                            // sorted tail.
                            systematics.Remove(name);
                        }
                    }
                }
            }
            foreach (YSystematicDuct s in systematics.Values)
            {
                lists.Add(s);
            }

            // ソートして最後に並べる
            lists.Sort();
            foreach (YSystematicDuct s in lists)
            {
                sortSys[s.Name] = s;
            }
            // Example: with systems A, B and C and order {"C"}, the result holds C first, then A
            // and B as their comparison sorts them.
            systematics = sortSys;
        }

        /// <summary>
        /// 順序名リスト
        /// </summary>
        /// <returns>順序名リスト</returns>
        public string[] GetOrder()
        {
            int i;
            string[] order = new string[systematics.Count];
            i = 0;
            foreach (YSystematicDuct sym in systematics.Values)
            {
                order[i] = sym.Name;
                i++;
            }
            return order;
        }

        /// <summary>
        /// 施設オブジェクトの削除
        /// </summary>
        /// <param name="name">システム名</param>
        /// <param name="number">番号</param>
        /// <param name="id">施設ID</param>
        public bool Remove(string name, short number, uint id)
        {
            if (systematics.ContainsKey(name))
            {
                YSystematicDuct sym = systematics[name];
                // When removing the part empties the system, the system is dropped so Find and
                // GetSystematicNames no longer see it.
                if(sym.Remove(number, id))
                {
                    if (sym.Count == 0)
                    {
                        systematics.Remove(sym.Name);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        #region CSV出力
        /// <summary>
        /// CSVで出力
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>成否</returns>
        public bool OutputCSV(string filename, bool isShiftJIS)
        {
            StreamWriter sw = null;
            List<YFabricateDuct> feq;
            Encoding enc;
            try
            {
                if (isShiftJIS)
                {
                    // Any failure here, including the encoding lookup, ends in the catch block
                    // below.
                    enc = Encoding.GetEncoding("Shift_JIS");
                }
                else
                {
                    enc = Encoding.UTF8;
                }
                // Passing false overwrites an existing file instead of appending to it.
                sw = new StreamWriter(filename, false, enc);
                string[] csvs = new string[] { YLanguageText.YSystematicsDuct.Text01, YLanguageText.YSystematicsDuct.Text02, YLanguageText.YSystematicsDuct.Text03, YLanguageText.YSystematicsDuct.Text04, YLanguageText.YSystematicsDuct.Text05, YLanguageText.YSystematicsDuct.Text06 };
                
                // The header row is the six language texts joined as one CSV line.
                sw.WriteLine(StringConvert.GetCsvString(csvs));
                foreach (YSystematicDuct sys in systematics.Values)
                {
                    // Only systems with Output set are written, each as one line per duct that its
                    // GetOutputList returns.
                    if (!sys.Output)
                    {
                        continue;
                    }
                    feq = sys.GetOutputList();
                    for (int i = 0; i < feq.Count; i++)
                    {
                        sw.WriteLine(feq[i].GetCSVText());
                    }
                }
                // The file always ends with an empty line after the last row.
                sw.WriteLine("");
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and reported as false; nothing is rethrown.
                MessageBox.ShowError(YLanguageText.YSystematicsDuct.Error01 + "\n" + ex.Message, YLanguageText.YSystematicsDuct.Text07);
                return false;
            }
            finally
            {
                // 確保した順序と逆順でDisposeする。
                if (sw != null)
                {
                    // Runs on success and failure alike, so the file is closed even when writing
                    // stops partway.
                    sw.Close();
                    sw.Dispose();
                }
            }
            return true;
        }
        #endregion
        #endregion
    }
}
