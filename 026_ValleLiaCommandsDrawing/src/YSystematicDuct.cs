/*
 * Groups fabricated duct records (YFabricateDuct) of one system under a short number taken from
 * each FacilityEntity's FDR systematic number, merging entities that share a number into the same
 * record. Records removed through AddDeletes move to a separate list, so GetList and MaxNo still
 * see them while Find, Count and GetOutputList do not. Renumbering is checked first
 * (CheckChangeNumber or the first half of ChangeNumber) before any key is rewritten. Clean ends an
 * editing pass by dropping empty or deleted records and resetting the Update flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 系統ごとのFabricateDuctのリスト
    /// </summary>
    public class YSystematicDuct : System.IComparable
    {
        /// <summary>
        /// Kept apart from the parts so the Name setter can push a new name down to every record.
        /// </summary>
        private string name;

        /// <summary>
        /// Keyed by the record number, which ChangeNumber keeps in step with each record's Number.
        /// </summary>
        private Dictionary<short, YFabricateDuct> parts;

        /// <summary>
        /// Records taken out of parts by AddDeletes, held until Clean or ClearDeletes empties the
        /// list.
        /// </summary>
        private List<YFabricateDuct> deletes; //2020/09/23

        public bool Output;//FDR外のリストに表示するか？
        /// <summary>
        /// OutputMin and OutputMax form the inclusive number range that GetOutputList keeps.
        /// </summary>
        public short OutputMax;
        public short OutputMin;
        /// <summary>
        /// Delete and Update are system-level flags that Clone copies and Clean resets to false.
        /// </summary>
        public bool Delete;
        public bool Update;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name"></param>
        public YSystematicDuct(string name)
        {
            this.name = name;
            this.parts = new Dictionary<short, YFabricateDuct>();

            this.deletes = new List<YFabricateDuct>(); //2020/09/23

            // With both bounds at -1, GetOutputList keeps only a record numbered -1 until the
            // range is set.
            this.Output = true;
            this.OutputMax = -1;
            this.OutputMin = -1;
        }

        /// <summary>
        /// 系統名
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                // Renaming the system also renames every live record, but not the ones in deletes.
                foreach (var part in this.parts.Values)
                    part.Name = value;

            }
        }

        /// <summary>
        /// 番号最大値
        /// </summary>
        public short MaxNo
        {
            get
            {

                // GetList includes deleted records, so a number just deleted is still counted as
                // in use.
                var array = this.GetList();
                if (array.Count == 0)
                    return 0;

                // Takes the last element after sorting with YFabricateDuct's own ordering; with no
                // records at all the result is 0.
                return array[array.Count - 1].Number;
            }
        }

        /// <summary>
        /// この系統に属するFDRの個数
        /// </summary>
        public int Count
        {
            get
            {
                // Counts live records only; entries in deletes are not included.
                return parts.Count;
            }

        }

        /// <summary>
        /// 文字列表示
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Object.CompareToのオーバーライド
        /// 大小判定
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual int CompareTo(object obj)
        {
            // Only the exact type is compared, so any other object, even a subclass, sorts before
            // this one; otherwise the order is by name.
            if (obj.GetType() != typeof(YSystematicDuct))
                return -1;

            var sys = obj as YSystematicDuct;
            return this.name.CompareTo(sys.name);
        }

        /// <summary>
        /// Object.Equalsのオーバーライド
        /// 等価判定
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Equality rests on the system name alone, not on the records held.
            if (obj.GetType() != typeof(YSystematicDuct))
                return false;

            var sys = obj as YSystematicDuct;
            return this.name == sys.name;
        }

        /// <summary>
        /// fentをこの系統に追加する 
        /// 同じ番号がないときは新規の番号 
        /// 同じ番号を発見した時はその番号に追加する 
        /// </summary>
        /// <param name="fent"></param>
        public void Add(ValleLia.Entities.Facility.FacilityEntity fent)
        {
            // An entity whose number already exists joins that record; otherwise a new record is
            // built from it.
            if (this.parts.ContainsKey(fent.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.FDR)))
            {
                this.parts[fent.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.FDR)].Add(fent);
                return;
            }

            this.parts[fent.get_SystematicNumber(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.FDR)] = new YFabricateDuct(fent);
        }

        /// <summary>
        /// 番号で検索
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public YFabricateDuct Find(short number)
        {
            if (parts.ContainsKey(number))
                return parts[number];
            return null;
        }

        /// <summary>
        /// 一致するFDRが存在するか
        /// </summary>
        /// <param name="fent"></param>
        /// <returns></returns>
        public bool GetSameShape(ValleLia.Entities.Facility.FacilityEntity fent, ref short number)
        {
            // An entity without a fabricate duct unit can match nothing.
            var unit = fent.GetFabricateDuctUnit();
            if (unit == null)
                return false;

            // Returns the first record in dictionary enumeration order that has both the same
            // shape and the same method, writing its number to number.
            foreach (var part in this.parts.Values)
            {
                if (part.IsSameShape(unit) && part.IsSameMethod(fent))
                {
                    number = part.Number;
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// FDRのリスト
        /// </summary>
        /// <returns></returns>
        public List<YFabricateDuct> GetList()
        {
            var result = new List<YFabricateDuct>();
            foreach (var part in this.parts.Values)
                result.Add(part);

            // Deleted records are appended so that callers such as MaxNo and ChangeNumber see them
            // too.
            foreach (var value in this.deletes)
                result.Add(value);


            result.Sort();
            return result;
        }

        /// <summary>
        /// FDR外のリストに表示するFDRのリスト
        /// </summary>
        /// <returns></returns>
        public List<YFabricateDuct> GetOutputList()
        {
            var result = new List<YFabricateDuct>();

            // Deleted records are left out, and the range bounds are inclusive.
            foreach (var part in this.parts.Values)
                if (part.Number >= this.OutputMin && part.Number <= this.OutputMax)
                    result.Add(part);

            result.Sort();
            return result;
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns></returns>
        public YSystematicDuct Clone()
        {
            // The deletes list is not carried over, so the copy holds live records only, each
            // cloned.
            var result = new YSystematicDuct(this.name)
            {
                Output = this.Output,
                OutputMin = this.OutputMin,
                OutputMax = this.OutputMax,
                Delete = this.Delete,
                Update = this.Update

            };

            foreach (var number in this.parts.Keys)
                result.parts[number] = this.parts[number].Clone();

            return result;
        }

        /// <summary>
        /// 番号変更
        /// </summary>
        /// <param name="nums"></param>
        /// <param name="add"></param>
        /// <returns></returns>
        public bool ChangeNumber(List<short> nums, short add)
        {
            // First the numbering after the change is projected for all non-deleted records, and
            // nothing is modified unless it is valid.
            var array = GetList();
            var result = new List<short>();
            foreach (var value in array)
            {
                if (value.Delete)
                    continue; //2020/09/24

                if (nums.Contains(value.Number))
                {
                    //矛盾チェック用
                    var temp = value.Clone();
                    temp.Number += add;
                    // The sum is cast back to short, so a result outside the short range wraps
                    // around before the checks below.
                    result.Add((short)(value.Number + add));
                }
                else
                {
                    result.Add(value.Number);
                }
            }

            result.Sort();

            // After sorting, the numbers are rejected if any is below 1 or any two are equal; e.g.
            // records 1,2,3 with nums {2} and add 1 give 1,3,3 and fail, while nums {3} gives
            // 1,2,4 and passes.
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i] < 1) return false;
                else if (i == 0) continue;
                else if (result[i - 1] == result[i]) return false;
            }

            // All moved records are removed before any is re-added, so shifting 2 to 3 and 3 to 4
            // never overwrites a key that is still waiting to move.
            foreach (var value in array)
            {
                if (value.Delete)
                    continue; //2020/09/24

                if (nums.Contains(value.Number))
                    this.parts.Remove(value.Number);
            }
            foreach (var value in array)
            {
                if (value.Delete)
                    continue; //2020/09/24

                if (nums.Contains(value.Number))
                {
                    // The record keeps its identity and only its Number changes; Update marks it
                    // as changed for later processing.
                    value.Number += add;
                    value.Update = true;

                    this.parts[value.Number] = value;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the same projection and validation as ChangeNumber but leaves the records
        /// untouched.
        /// </summary>
        public bool CheckChangeNumber(List<short> nums, short add)
        {
            var array = GetList();
            var result = new List<short>();
            foreach (var value in array)
            {
                if (value.Delete)
                    continue; //2020/09/24

                if (nums.Contains(value.Number))
                {
                    //矛盾チェック用
                    var temp = value.Clone();
                    temp.Number += add;
                    result.Add((short)(value.Number + add));
                }
                else
                {
                    result.Add(value.Number);
                }
            }

            result.Sort();

            for (int i = 0; i < result.Count; i++)
            {
                if (result[i] < 1) return false;
                else if (i == 0) continue;
                else if (result[i - 1] == result[i]) return false;
            }
            return true;
        }
        /// <summary>
        /// パーツがなくてアップデートしないFDRを削(D番パーツがなくなったFDRを削除)除する
        /// </summary>
        public void Clean()
        {
            this.Delete = false;
            this.Update = false;

            //パーツがない場合、F番を削除
            var array = new List<short>();
            // Numbers are collected first because the dictionary cannot be changed while it is
            // being enumerated.
            foreach (var part in this.parts.Values)
            {
                // Records that are empty or flagged Delete are dropped; the survivors get their
                // Update flag cleared.
                if (part.Count == 0 || part.Delete)
                    array.Add(part.Number);
                else
                    part.Update = false;

            }
            if (array.Count > 0)
            {
                foreach (var num in array)
                    this.parts.Remove(num);
            }

            // Once the pass is finished, deleted records no longer need to stay visible to
            // GetList.
            this.deletes.Clear(); //2020/09/23
        }

        public List<short> GetNumbers()
        {
            var result = new List<short>();
            // Only live keys are returned, sorted in ascending order.
            foreach (var part in this.parts.Keys)
                result.Add(part);

            result.Sort();
            return result;

        }

        /// <summary>
        /// 番号noのfent(idで検索)を削除
        /// 空になっったら番号noのFDRを削除
        /// </summary>
        /// <param name="no"></param>
        /// <param name="id"></param>
        public bool Remove(short no, uint id)
        {
            var part = this.Find(no);
            if (part != null && part.Remove(id))
            {
                // A record left with no entities is removed from the system, so later Find calls
                // return null for that number.
                if (part.Count == 0)
                    this.parts.Remove(part.Number);

                // Returns true only when both the record and the entity id were found and removed.
                return true;
            }

            return false;
        }

        //2020/09/23
        public bool AddDeletes(short no)
        {
            if (this.parts.ContainsKey(no))
            {
                // The record is flagged Delete and Update before it moves to deletes; ChangeNumber
                // skips records carrying that flag.
                this.parts[no].Delete = true;
                this.parts[no].Update = true;
                this.deletes.Add(this.parts[no]);

                this.parts.Remove(no);
                return true;
            }

            return false;
        }

        public void ClearDeletes()
        {
            // Drops the deleted records without touching the live parts or the flags.
            this.deletes.Clear();
        }
    }
}
