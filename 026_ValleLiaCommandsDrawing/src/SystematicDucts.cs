/*
 * Keeps a two-level index of fabrication duct parts, with SystematicsDuct mapping a system name to
 * a SystematicDuct and each SystematicDuct mapping a part number to a FabricateDuct. Entities are
 * routed by SystematicName and then SystematicNumber, so identical pieces end up in one part.
 * SystematicDuct checks and applies renumbering, moves parts to a delete list, and limits output
 * to an inclusive number range. SystematicsDuct adds renaming and ordering of systems, saves and
 * loads output ranges through SettingsProvider, and writes the selected parts to CSV. Clean on
 * both levels drops empty or deleted entries and resets the Delete and Update flags.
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

namespace ValleLia.Commands.Drawing
{
    public class SystematicDuct : IComparable
    {
        string name;
        /// <summary>
        /// The key is meant to equal the part's Number; ChangeNumber removes and reinserts entries
        /// so that the two stay the same.
        /// </summary>
        Dictionary<short, FabricateDuct> parts; // 同じ形状は複数
        /// <summary>
        /// Parts moved out by AddDeletes; GetList and MaxNo still include them, but renumbering
        /// skips them because their Delete flag is set.
        /// </summary>
        List<FabricateDuct> deletes;// 削除部材
        public bool Output;
        /// <summary>
        /// OutputMin and OutputMax form the inclusive range used by GetOutputList; -1 is the
        /// starting value and the value set by ClearOutput.
        /// </summary>
        public short OutputMax;
        public short OutputMin;
        public bool Delete;
        public bool Update;

        /// <summary>
        /// ファブリケート構成部材クラスのリスト
        /// </summary>
        /// <param name="name">システム名</param>
        public SystematicDuct(string name)
        {
            this.name = name;
            parts = new Dictionary<short, FabricateDuct>();
            deletes = new List<FabricateDuct>();
            Output = true;
            OutputMax = -1;
            OutputMin = -1;
        }

        /// <summary>
        /// システム名
        /// </summary>
        public string Name
        {
            get { return name; }
            // The new name is pushed to every active part so each part's Code and CSV name follow
            // the system; parts in the delete list keep the old name.
            set 
            { 
                name = value; 
                foreach(FabricateDuct part in parts.Values)
                {
                    part.Name = value;
                }
            }
        }

        /// <summary>
        /// 最大番号
        /// </summary>
        public short MaxNo
        {
            // Takes the last entry of the number-sorted GetList, so deleted parts count; for
            // example, active parts 1 and 4 plus deleted part 6 give 6, and an empty system gives
            // 0.
            get
            {
                List<FabricateDuct> list = GetList();
                if(list.Count == 0)
                {
                    return 0;
                }
                return list[list.Count-1].Number;
            }
        }

        /// <summary>
        /// 数
        /// </summary>
        public int Count
        {
            get { return parts.Count; }
        }

        /// <summary>
        /// 文字列
        /// </summary>
        /// <returns>文字列</returns>
    public override string ToString()
	{
            return name;
	}

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="obj">比較Object</param>
        /// <returns>比較結果</returns>
        public virtual int CompareTo(object obj)
        {
            // Orders systems by name with string.CompareTo, which is culture-sensitive; Sort in
            // SystematicsDuct uses this for names not given an explicit order.
            if (obj.GetType() == typeof(SystematicDuct))
            {
                SystematicDuct v2 = obj as SystematicDuct;
                return name.CompareTo(v2.name);
            }
            return -1;
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="obj">比較Object</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object obj)
        {
            if (obj.GetType() == typeof(SystematicDuct))
            {
                SystematicDuct v2 = obj as SystematicDuct;
                return name == v2.name;
            }
            return false;
        }

        /// <summary>
        /// 施設オブジェクトの追加
        /// </summary>
        /// <param name="fent">施設オブジェクト</param>
        public void Add(FacilityEntity fent)
        {
            // The first entity with a new number creates the part, and that entity's unit becomes
            // the part's reference for shape matching.
            if (parts.ContainsKey(fent.SystematicNumber))
            {
                parts[fent.SystematicNumber].Add(fent);
            }
            else
            {
                parts[fent.SystematicNumber] = new FabricateDuct(fent);
            }
        }

        /// <summary>
        /// 番号で部材を検索
        /// </summary>
        /// <param name="number">番号</param>
        /// <returns>部材</returns>
        public FabricateDuct Find(short number)
        {
            if (parts.ContainsKey(number))
            {
                return parts[number];
            }
            return null;
        }

        /// <summary>
        /// 同じ形状の部材番号を取得
        /// </summary>
        /// <param name="fent">施設オブジェクト</param>
        /// <param name="number">番号</param>
        public bool GetSameShape(FacilityEntity fent, ref short number)
        {
            // Returns the first part in dictionary enumeration order whose shape and fabrication
            // method both match; number is written only on success and left unchanged otherwise.
            FabricateDuctUnit unit = fent.GetFabricateDuctUnit();
            if (unit == null)
            {
                return false;
            }
            foreach (FabricateDuct frep in parts.Values)
            {
                if (frep.IsSameShape(unit) && frep.IsSameMethod(fent))
                {
                    number = frep.Number;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 削除部材を含む部材一覧
        /// </summary>
        /// <returns>部材リスト</returns>
        public List<FabricateDuct> GetList()
        {
            // Active and deleted parts are merged and then sorted by number through
            // FabricateDuct.CompareTo.
            List<FabricateDuct> lists = new List<FabricateDuct>();
            foreach (FabricateDuct frep in parts.Values)
            {
                lists.Add(frep);
            }
            foreach (FabricateDuct delso in deletes)
            {
                lists.Add(delso);
            }
            lists.Sort();
            return lists;
        }

        /// <summary>
        /// 出力対象リストを取得
        /// </summary>
        /// <returns>出力対象リスト</returns>
        public List<FabricateDuct> GetOutputList()
        {
            // Only active parts within the inclusive range are listed; for example, Min 2 and Max
            // 5 over parts 1, 2, 5 and 7 give 2 and 5. The system's Output flag is not checked
            // here; OutputCSV checks it.
            List<FabricateDuct> outList = new List<FabricateDuct>();
            foreach (FabricateDuct frep in parts.Values)
            {
                if (frep.Number >= OutputMin && frep.Number <= OutputMax)
                {
                    outList.Add(frep);
                }
            }
            outList.Sort();
            return outList;
        }


        /// <summary>
        /// 複製
        /// </summary>
        /// <returns>複製</returns>
        public SystematicDuct Clone()
        {
            // Each active part is copied through FabricateDuct.Clone, so renumbering the copy
            // leaves this system's parts alone.
            SystematicDuct v = new SystematicDuct(name);
            v.Output = Output;
            v.OutputMin = OutputMin;
            v.OutputMax = OutputMax;
            v.Delete = Delete;
            v.Update = Update;
            foreach (short num in parts.Keys)
            {
                v.parts[num] = parts[num].Clone();
            }
            return v;
        }

        /// <summary>
        /// 番号変更
        /// </summary>
        /// <param name="nums">変更対象番号</param>
        /// <param name="add">加算値</param>
        /// <returns>有効か</returns>
        public bool ChangeNumber(List<short> nums, short add)
        {
            // Builds the numbering that would result, rejects it if it is invalid, and only then
            // changes anything. For example, parts 1, 2 and 3 with nums {2, 3} and add 1 give 1,
            // 3, 4, which is accepted; nums {1} with add 1 give 2, 2, 3, which is rejected.
            List<FabricateDuct> lists = GetList();
            // まず番号リストを作成
            List<short> numberList = new List<short>();
            foreach (FabricateDuct cno in lists)
            {
                if (cno.Delete)
                {
                    continue;
                }
                if (nums.Contains(cno.Number))
                {
                    // The sum is cast back to short, so 32767 plus 1 wraps to -32768, and the
                    // check below then rejects it.
                    numberList.Add((short)(cno.Number + add));
                }
                else
                {
                    numberList.Add(cno.Number);
                }
            }
            // Sorting puts equal numbers next to each other, so one pass comparing neighbours
            // finds every duplicate.
            numberList.Sort();

            //連番チェック
            for (int i = 0; i < numberList.Count; i++)
            {
                // Any resulting number below 1 rejects the whole change; for example, part 1 with
                // add -1 becomes 0.
                if (numberList[i] < 1) return false;
                if (i == 0) continue;
                short foreNum = numberList[i - 1];
                if (foreNum == numberList[i]) return false;
            }
            // 番号変更あり
            foreach (FabricateDuct frep in lists)
            {
                if (frep.Delete)
                {
                    continue;
                }
                if (nums.Contains(frep.Number))
                {
                    parts.Remove(frep.Number); // 古い番号はリスト削除    
                }
            }
            foreach (FabricateDuct frep in lists)
            {
                if (frep.Delete)
                {
                    continue;
                }
                // The check still uses the old number, because Number changes only on the next
                // line.
                if (nums.Contains(frep.Number))
                {
                    frep.Number += add;
                    frep.Update = true;
                    parts[frep.Number] = frep; // 新しい番号でリストへ
                }
            }
            return true;
        }

        /// <summary>
        /// 番号変更が可能か検査
        /// </summary>
        /// <param name="nums">変更対象番号</param>
        /// <param name="add">加算値</param>
        public bool CheckChangeNumber(List<short> nums, short add)
        {
            // Runs the same validation as ChangeNumber without touching parts, so callers can test
            // a change before applying it.
            List<FabricateDuct> lists = GetList();
            // まず番号リストを作成
            List<short> numberList = new List<short>();
            foreach (FabricateDuct cno in lists)
            {
                if (cno.Delete)
                {
                    continue;
                }
                if (nums.Contains(cno.Number))
                {
                    numberList.Add((short)(cno.Number + add));
                }
                else
                {
                    numberList.Add(cno.Number);
                }
            }
            numberList.Sort();

            //連番チェック
            for (int i = 0; i < numberList.Count; i++)
            {
                if (numberList[i] < 1) return false;
                if (i == 0) continue;
                short foreNum = numberList[i - 1];
                if (foreNum == numberList[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// 削除部材の整理
        /// </summary>
        public void Clean()
        {
            // Parts with no entities or with the Delete flag set are removed, Update is cleared on
            // the kept ones, and the delete list is emptied. Keys are collected first because a
            // Dictionary cannot be changed while its Values are being enumerated.
            Delete = false;
            Update = false;
            List<short> cleans = new List<short>();
            foreach (FabricateDuct fo in parts.Values)
            {
                if (fo.Count == 0 || fo.Delete)
                {
                    cleans.Add(fo.Number);
                }
                else
                {
                    fo.Update = false;
                }
            }
            if (cleans.Count > 0)
            {
                foreach (short rs in cleans)
                {
                    parts.Remove(rs);
                }
            }
            deletes.Clear();
        }

        /// <summary>
        /// 番号一覧
        /// </summary>
        /// <returns>番号リスト</returns>
        public List<short> GetNumbers()
        {
            // Only active part numbers, in ascending order; LoadOutputSettings uses them to move a
            // stored range onto existing numbers.
            List<short> numberList = new List<short>();
            foreach (short no in parts.Keys)
            {
                numberList.Add(no);
            }
            numberList.Sort();
            return numberList;
        }


        /// <summary>
        /// 施設オブジェクトの削除
        /// </summary>
        /// <param name="no">番号</param>
        /// <param name="id">施設ID</param>
        public bool Remove(short no, uint id)
        {
            // Returns true only when the entity was found; a part left with no entities is dropped
            // from the dictionary at once.
            FabricateDuct fo = Find(no);
            if (fo != null)
            {
                if (fo.Remove(id))
                {
                    if (fo.Count == 0)
                    {
                        parts.Remove(fo.Number);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 削除リストへ移動
        /// </summary>
        /// <param name="no">番号</param>
        public bool AddDeletes(short no)
        {
            // Flags the part and moves it to the delete list, which frees its number in the
            // dictionary while GetList and MaxNo still see it.
            if(parts.ContainsKey(no))
            {
                parts[no].Delete = true;
                parts[no].Update = true;
                deletes.Add(parts[no]);
                parts.Remove(no);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 削除リスト削除
        /// </summary>
        public void ClearDeletes()
        {
            deletes.Clear();
        }
    }

    /// <summary>
    /// Top-level collection keyed by system name. Sort rebuilds the dictionary by inserting systems
    /// in the wanted order, and GetOrder, SaveOutputSettings and OutputCSV read the systems back in
    /// enumeration order.
    /// </summary>
    public class SystematicsDuct
    {
        #region コンストラクタ
        /// <summary>
        /// ファブリケート用システマティック
        /// </summary>
        public SystematicsDuct()
        {
            systematics = new Dictionary<string, SystematicDuct>();
        }
        #endregion

        #region フィールド

        /// <summary>
        /// システマティック
        /// </summary>
        Dictionary<string, SystematicDuct> systematics;
        #endregion

        /// <summary>
        /// システマティック
        /// </summary>
        public Dictionary<string, SystematicDuct> SystematicsDic
        {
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
                // Every entity in ents must be a FacilityEntity; the direct cast throws
                // InvalidCastException for any other type.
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
            // The first entity with a new system name creates that system, and the entity is then
            // added to it like any other.
            if (systematics.ContainsKey(fent.SystematicName))
            {
                systematics[fent.SystematicName].Add(fent);
            }
            else
            {
                systematics[fent.SystematicName] = new SystematicDuct(fent.SystematicName);
                systematics[fent.SystematicName].Add(fent);
            }
        }

        /// <summary>
        /// システム名と番号で部材を検索
        /// </summary>
        /// <param name="name">システム名</param>
        /// <param name="number">番号</param>
        /// <returns>部材</returns>
        public FabricateDuct Find(string name, short number)
        {
            if (systematics.ContainsKey(name))
            {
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
            // Searches only the named system, so a matching shape in another system is not found.
            if (!systematics.ContainsKey(name))
            {
                return false;
            }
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
            // A system with no parts or with its Delete flag set is removed without cleaning.
            // Others are cleaned first and removed if that leaves them empty. Names are collected
            // and removed after the loop because the dictionary cannot change during enumeration.
            List<string> names = new List<string>();
            foreach (SystematicDuct sys in systematics.Values)
            {
                if (sys.Count == 0 || sys.Delete)
                {
                    names.Add(sys.Name);
                }
                else
                {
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
        public SystematicsDuct Clone()
        {
            // Each system is copied through SystematicDuct.Clone, which in turn copies its active
            // parts.
            SystematicsDuct v = new SystematicsDuct();
            foreach (string key in systematics.Keys)
            {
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
            // Fails when the old name is missing or the new name is already in use. The entry is
            // removed and added again under the new key, and the Name setter renames the system's
            // parts.
            if (systematics.ContainsKey(oldName) && !systematics.ContainsKey(newName))
            {
                // 旧Sysの覚書
                SystematicDuct sybol = systematics[oldName];
                systematics.Remove(oldName);
                sybol.Name = newName;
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
            // Predicate for entity searches: true only for a FacilityEntity marked as a
            // fabrication duct part that has a non-empty system name.
            FacilityEntity fent = entity as FacilityEntity;
            if (fent != null && fent.FablicateDuctUnit && !string.IsNullOrEmpty(fent.SystematicName))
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
            // Reads entries stored by SaveOutputSettings, where index i holds a system name and
            // its .Out, .Min and .Max values. Settings apply only to systems that exist and are
            // not empty, and names that are not found are skipped.
            SystematicDuct sys;
            // 配列設定
            string name;
            int count = settings.GetInt32("UnitChartDuct.Systematics.Count", 0);
            if (0 < count)
            {
                for (int i = 0; i < count; i++)
                {
                    name = settings.GetString("UnitChartDuct.Systematics." + i, "");
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (systematics.ContainsKey(name))
                        {
                            sys = systematics[name];
                            if (sys.Count != 0)
                            {
                                sys.Output = settings.GetBoolean("UnitChartDuct.Systematics." + i + ".Out", true);
                                sys.OutputMin = settings.GetInt16("UnitChartDuct.Systematics." + i + ".Min", -1);
                                sys.OutputMax = settings.GetInt16("UnitChartDuct.Systematics." + i + ".Max", -1);

                                // The list is not empty here, because Count is not 0. A stored Min
                                // or Max that is not an existing number falls back to the lowest
                                // or highest number; for example, numbers 1, 3 and 8 with Min 5
                                // and Max 3 give 1 to 3.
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
                                // A reversed range is swapped; for example, Min 8 and Max 3 become
                                // 3 to 8, so GetOutputList's inclusive test can match.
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
            // The count comes first, then one indexed group per system in enumeration order, the
            // layout that LoadOutputSettings reads back.
            settings.set_Int32("UnitChartDuct.Systematics.Count", (int)systematics.Count);
            foreach (SystematicDuct sys in systematics.Values)
            {
                settings.set_String("UnitChartDuct.Systematics." + i, sys.Name);
                settings.set_Boolean("UnitChartDuct.Systematics." + i + ".Out", sys.Output);
                settings.set_Int16("UnitChartDuct.Systematics." + i + ".Min", sys.OutputMin);
                settings.set_Int16("UnitChartDuct.Systematics." + i + ".Max", sys.OutputMax);
                i++;
            }
        }

        /// <summary>
        /// Turns output off for every system and puts both range ends back to -1.
        /// </summary>
        public void ClearOutput()
        {
            foreach (SystematicDuct sys in systematics.Values)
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
            // Names in order come first in the given sequence; names that are unknown or repeated
            // are skipped, because a moved system is no longer in the old dictionary. The
            // remaining systems follow, sorted by name. For example, systems A, B, C and D with
            // order C, X, A give C, A, B, D.
            if (systematics == null)
            {
                return;
            }
            string name;
            int i;
            // 順番リストを作成
            List<SystematicDuct> lists = new List<SystematicDuct>();
            Dictionary<string, SystematicDuct> sortSys = new Dictionary<string, SystematicDuct>();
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
                            systematics.Remove(name);
                        }
                    }
                }
            }
            foreach (SystematicDuct s in systematics.Values)
            {
                lists.Add(s);
            }

            // ソートして最後に並べる
            lists.Sort();
            foreach (SystematicDuct s in lists)
            {
                sortSys[s.Name] = s;
            }
            // The old dictionary has been emptied of the ordered names during the loop, so it is
            // replaced as a whole rather than reused.
            systematics = sortSys;
        }

        /// <summary>
        /// 順序名リスト
        /// </summary>
        /// <returns>順序名リスト</returns>
        public string[] GetOrder()
        {
            // Returns names in the current enumeration order, in the form Sort accepts to bring
            // that order back.
            int i;
            string[] order = new string[systematics.Count];
            i = 0;
            foreach (SystematicDuct sym in systematics.Values)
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
            // Removing the last entity of the last part also removes the system; returns false
            // when the system, part or entity is not found.
            if (systematics.ContainsKey(name))
            {
                SystematicDuct sym = systematics[name];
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
            // Writes a header row, then the rows of every system with Output set, in system
            // enumeration order and then in number order from GetOutputList, followed by a blank
            // line. Any exception shows an error message and returns false; the finally block
            // closes the writer on both paths.
            StreamWriter sw = null;
            List<FabricateDuct> feq;
            Encoding enc;
            try
            {
                if (isShiftJIS)
                {
                    enc = Encoding.GetEncoding("Shift_JIS");
                }
                else
                {
                    enc = Encoding.UTF8;
                }
                sw = new StreamWriter(filename, false, enc);
                // The six header columns follow the order of FabricateDuct.GetCSVText.
                string[] csvs = new string[] { "系统名", "编号", "个数", "层", "构件名称", "风管尺寸" };
                
                sw.WriteLine(StringConvert.GetCsvString(csvs));
                foreach (SystematicDuct sys in systematics.Values)
                {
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
                sw.WriteLine("");
            }
            catch (Exception ex)
            {
                MessageBox.ShowError("CSV文件保存失败。" + "\n" + ex.Message, "风管构件图");
                return false;
            }
            finally
            {
                // 確保した順序と逆順でDisposeする。
                if (sw != null)
                {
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
