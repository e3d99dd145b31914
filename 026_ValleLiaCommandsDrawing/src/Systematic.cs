/*
 * Groups the pipe entries of one named system. Each FacilityEntity passed to Add or AddJoint is
 * wrapped in a SystematicPipe, and entities whose FabricateData compare equal under the same
 * number share one entry. Routes that Systematics.CanNumberingRoute accepts keep the entity's
 * SystematicNumber, while joint entries and other routes get -1, which IsExistJoint, Remove,
 * CheckNumberOverlap, the hide rule and the DB totals treat separately. Once filled, a system can
 * be sorted, compared with another, asked for the joint IDs of its entries, told to mark joints
 * hidden in the unit chart, and summed for the DB values kept in each numbered entry. UnitName and
 * UnitNo split the name at its last '-', and CompareTo orders systems by a text part and then a
 * number part.
 */
using System;
using System.Linq;

using System.Collections.Generic;

using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 系统体积类
    /// </summary>
    public class Systematic : IComparable
    {
        /// <summary>
        /// 系统体积名称
        /// </summary>
        string name;
        /// <summary>
        /// 管子
        /// </summary>
        List<SystematicPipe> pipes;
        /// <summary>
        /// 重叠的系统体积名称
        /// </summary>
        List<string> overlapSystematicNames;


        
        
        /// <summary>
        /// 是否输出Excel文件
        /// </summary>
        public bool Output;
        /// <summary>
        /// 焊口DB
        /// </summary>
        public double WeldDB = 0;
        /// <summary>
        /// 是否已删除系统
        /// </summary>
        public bool DeleteFlag = false;
        /// <summary>
        /// 是否更新系统
        /// </summary>
        public bool Update = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Systematic()
        {
            // Both lists start empty, so the lookups and totals work on a new instance; the name
            // stays null until Name is set.
            this.pipes = new List<SystematicPipe>();
            this.overlapSystematicNames = new List<string>();

            this.Output = false;
        }

        #region 属性

        /// <summary>
        /// 系统名称
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        /// <summary>
        /// 焊口
        /// </summary>
        public List<SystematicPipe> Pipes
        {
            // Returns the live list itself, so a caller that adds or removes through it changes
            // this system directly.
            get { return this.pipes; }
        }
        /// <summary>
        /// 取得焊缝
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("Pipe")]
        public SystematicPipe this[short number]
        {
            get
            {
                // Linear scan that returns the first entry with this number, or null when none has
                // it. Several -1 entries can exist, so asking for -1 yields only the first of
                // them.
                foreach (SystematicPipe pipe in this.pipes)
                {
                    if (pipe.Number != number)
                        continue;
                    return pipe;
                }
                return null;
            }
        }
        /// <summary>
        /// 取得最大编号
        /// </summary>
        /// <returns></returns>
        public short MaxNo
        {
            get
            {
                // Starts from 0, so an empty list or one holding only -1 entries yields 0; e.g.
                // numbers -1, 3, 7 give 7.
                short maxNo = 0;
                foreach (SystematicPipe pipe in this.pipes)
                {
                    short no = pipe.Number;
                    maxNo = no > maxNo ? no : maxNo;
                }
                return maxNo;
            }
        }
        /// <summary>
        /// 重叠的系统名
        /// </summary>
        public List<string> OverlapSystematicNames
        {
            // Returns the live list; names added here raise OverlapCount and lengthen
            // NameWithOverlap.
            get { return overlapSystematicNames; }
        }
        /// <summary>
        /// 重叠总量
        /// </summary>
        public int OverlapCount
        {
            // Counts this system itself plus each overlapping name, so a system with no overlaps
            // reports 1.
            get { return this.overlapSystematicNames.Count + 1; }
        }

        /// <summary>
        /// 取得带重叠的名前
        /// </summary>
        public string NameWithOverlap
        {
            get
            {
                // True only when at least one overlapping name is listed; e.g. name S1 with
                // overlaps S2 and S3 gives "S1、S2、S3", otherwise the plain name is returned.
                if ((this.overlapSystematicNames.Count + 1) > 1)
                {
                    string name1 = this.name;
                    foreach (string s in this.overlapSystematicNames)
                        name1 += "、" + s;
                    return name1;
                }
                return this.name;
            }
        }


        /// <summary>
        /// 取得单元号名
        /// </summary>
        public string UnitName
        {
            get
            {
                string unitName = this.name;
                // Keeps the text before the last '-', e.g. "A-B-3" gives "A-B". The > 0 test
                // excludes a leading '-', so a name such as "-5", or one without '-', is returned
                // whole.
                int index = unitName.LastIndexOf('-');
                if (index > 0)
                    unitName = unitName.Substring(0, index);
                return unitName;
            }
        }
        /// <summary>
        /// 取得单元号
        /// </summary>
        public int UnitNo
        {
            get
            {
                int unitNo = 0;
                string name = this.name;
                // Takes the text after the last '-', or the whole name when there is none or it is
                // the first character; e.g. "A-B-3" gives "3" and so 3.
                int index = name.LastIndexOf('-');
                if (index > 0)
                    name = name.Substring(index + 1);
                unitNo = ValleLia.Math.StringConvert.ToInt32(name);
                // A conversion result of 0 is replaced by 1, so UnitNo is never 0, and a suffix
                // that converts to 0 is reported as unit 1.
                unitNo = unitNo != 0 ? unitNo : 1;
                return unitNo;
            }
        }
        #endregion 属性

        #region 加入系统体积pipe

        /// <summary>
        /// 系统体积对象追加
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="overlap"></param>
        public virtual bool Add(FacilityEntity fent, bool overlap)
        {
            // A null entity returns false before anything changes. Otherwise the entity becomes a
            // new one-entity entry that is then merged into an existing entry with the same number
            // and equal data, refused with false when that number is held by different data, or
            // appended.
            if (fent == null)
                return false;
            SystematicPipe pipe = new SystematicPipe();
            pipe.Add(fent, pipe.Data);
            // Numberable routes take their number and both joint-use flags from the entity. Any
            // other route is kept as a -1 entry that uses only its before joint, the same setup
            // AddJoint gives.
            if (Systematics.CanNumberingRoute(fent))
            {
                pipe.Number = fent.SystematicNumber;
                pipe.UseBeforeJoint = fent.UnitChartUseBeforeJoint;
                pipe.UseNextJoint = fent.UnitChartUseNextJoint;
            }
            else
            {
                pipe.Number = -1;
                pipe.UseBeforeJoint = true;
                pipe.UseNextJoint = false;
            }
            // The note, the overlap search and the merge test below all read this data, so it has
            // to be filled before them.
            pipe.Data.Set(fent, false);

            //计算过渡和喇叭口的注解
            if (pipe.Data.Pipe.Wedges != null && pipe.Data.Pipe.Wedges.Count > 0)
            {
                // Collects the distinct joint names of the wedges in first-seen order, so two
                // wedges with the same joint add that name to the note only once.
                List<string> wedgeCodes = new List<string>();
                for (int i = 0; i < pipe.Data.Pipe.Wedges.Count; ++i)
                {
                    string wedgeCode = pipe.Data.Pipe.Wedges[i].Joint.JointName;
                    if(!wedgeCodes.Contains(wedgeCode))
                        wedgeCodes.Add(wedgeCode);
                }
                for (int i = 0; i < wedgeCodes.Count; ++i)
                {
                    // Note parts are joined with "、", and the separator is added only when the
                    // note already has text.
                    if (!string.IsNullOrEmpty(pipe.Note))
                        pipe.Note += "、";
                    pipe.Note += wedgeCodes[i];
                }
            }
            // Any number of bend radii adds the single fixed word "弯头" to the note, once.
            if (pipe.Data.Pipe.BendRadii != null && pipe.Data.Pipe.BendRadii.Count > 0)
            {
                if (!string.IsNullOrEmpty(pipe.Note))
                    pipe.Note += "、";
                
                pipe.Note += "弯头";
            }

            // Overlap merging applies only to entries with a positive number. If another entry in
            // this system has equal data, Systematics.FabricateUpdateEntities is called for the
            // entity with that entry's number and this entry's joint flags, and the new entry
            // takes over that number.
            if (overlap && pipe.Number > 0)
            {
                short no = FindPipe(pipe.Data);
                //检查是否重叠平直管
                if (no >= 0)
                {
                    Systematics.FabricateUpdateEntities(fent, fent.SystematicName, no, pipe.UseBeforeJoint, pipe.UseNextJoint, null, false);
                    pipe.Number = no;
                }
            }

            // A -1 entry is always appended, even when other -1 entries exist. For any other
            // number, equal data adds the entity to the existing entry. Different data under the
            // same number makes Add return false without storing anything.
            SystematicPipe p = this[pipe.Number];
            if (p != null && pipe.Number != -1)
            {
                if (p.Data.Equals(pipe.Data))
                    p.Add(fent, pipe.Data);
                else
                    return false;
            }
            else
                this.pipes.Add(pipe);
            return true;
        }

        /// <summary>
        /// 系统体积编号排序
        /// </summary>
        public void Sort()
        {
            // Order follows SystematicPipe's own comparison, since Add and AddJoint only append in
            // arrival order.
            this.pipes.Sort();
        }
        #endregion

        #region 加入系统体积返回
        /// <summary>
        /// 返回焊口元素追加
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="pipe"></param>
        /// <returns></returns>
        public virtual bool AddJoint(FacilityEntity fent, FacilityEntity pipe)
        {
            // Always appends a new -1 entry that uses only its before joint. Unlike Add, it makes
            // no duplicate or merge check, so repeated calls add repeated entries.
            if (fent == null)
                return false;
            SystematicPipe data = new SystematicPipe();
            data.Add(fent, data.Data);

            data.Number = -1;
            data.UseBeforeJoint = true;
            data.UseNextJoint = false;
            // Without a pipe entity the data is set from the joint entity alone. With one, the
            // data is set from both, its pipe part is copied from the pipe entity, and its next
            // joint is cleared, matching UseNextJoint = false.
            if (pipe == null)
                data.Data.Set(fent, true);
            else
            {
                data.Data.Set(fent, pipe);
                data.Data.Pipe.Set(pipe);
                data.Data.NextJoint.Clear();
            }

            this.pipes.Add(data);
            return true;
        }
        /// <summary>
        /// 返回焊口元素追加
        /// </summary>
        /// <param name="fent"></param>
        /// <returns></returns>
        public bool AddJoint(FacilityEntity fent)
        {
            // Same steps as the two-argument form called with a null pipe: a -1 entry whose data
            // is set from the entity alone, appended without any check.
            if (fent == null)
                return false;
            SystematicPipe data = new SystematicPipe();
            data.Add(fent, data.Data);
            data.Number = -1;
            data.UseBeforeJoint = true;
            data.UseNextJoint = false;
            data.Data.Set(fent, true);
            this.pipes.Add(data);
            return true;
        }
        #endregion 加入系统体积返回

        #region 判断方法

        /// <summary>
        /// 取得指定条件的系统体积
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsExist(FabricateData data)
        {
            // Matches by FabricateData.Equals, so an entry with any number, -1 included, counts.
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (!pipe.Data.Equals(data))
                    continue;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 取得指定id的系统体积
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsExist(uint id)
        {
            // Asks each entry, numbered and -1 alike, whether it holds the entity id.
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (!pipe.Contains(id))
                    continue;
                return true;
            }
            return false;
        }
        public bool IsExistJoint(uint id)
        {
            foreach (SystematicPipe pipe in this.pipes)
            {
                // Only -1 entries are checked, and only against the ID of their before joint;
                // numbered entries and next joints never match here.
                if (pipe.Number == -1)
                {
                    if (pipe.Data != null && pipe.Data.BeforeJoint != null && pipe.Data.BeforeJoint.ID == id)
                        return true;
                }
            }
            return false;
        }

        #endregion 判断方法

        #region 取得配管数据
        /// <summary>
        /// 取得指定id的配管数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SystematicPipe FindPipe(uint id)
        {
            // Returns the first entry holding the id, or null; Equals uses this to resolve wedge
            // branch route IDs in each system.
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (!pipe.Contains(id))
                    continue;
                return pipe;
            }
            return null;
        }
        /// <summary>
        /// 取得指定条件的配管
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public short FindPipe(FabricateData data)
        {
            // Returns the number of the first entry with equal data, or -1 when there is none. A
            // -1 result can also come from a matching -1 entry, which Add's no >= 0 test treats as
            // no match.
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (!pipe.Data.Equals(data))
                    continue;
                return pipe.Number;
            }
            return -1;
        }
        #endregion 取得配管数据

        #region 删除系统体积管子
        /// <summary>
        /// 删除系统体积管子
        /// </summary>
        /// <param name="number"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool Remove(short number, uint id)
        {
            // Removes entity id from the entry with this number and drops that entry once its
            // Count reaches 0. For a numbered entry, a failed removal ends the search at once with
            // false. For -1 the scan goes on through the other -1 entries until one holds the id.
            for (int i = 0; i < this.pipes.Count; ++i)
            {
                if (this.pipes[i].Number != number)
                    continue;
                if (!this.pipes[i].Remove(id))
                {
                    //编号为-1不删除对象
                    if (number >= 0)
                        return false;
                    continue;
                }
                // Returning right after RemoveAt keeps the shifted list from being walked with a
                // stale index.
                if (this.pipes[i].Count == 0)
                    this.pipes.RemoveAt(i);
                return true;
            }

            return false;
        }
        /// <summary>
        /// 删除系统体积管子
        /// </summary>
        /// <param name="number"></param>
        public void Remove(short number)
        {
            // Hard-removes only the first entry with this number, whatever it holds; with -1 that
            // is just the first -1 entry.
            for (int i = 0; i < this.pipes.Count; ++i)
            {
                if (this.pipes[i].Number != number)
                    continue;
                this.pipes.RemoveAt(i);
                break;
            }
        }
        /// <summary>
        /// 删除系统体积管子
        /// </summary>
        /// <param name="number"></param>
        public void Delete(short number)
        {
            // Soft delete: only the first matching entry is flagged, and it stays in the list with
            // Delete and Update set. CheckNumberOverlap then ignores it.
            for (int i = 0; i < this.pipes.Count; ++i)
            {
                if (this.pipes[i].Number != number)
                    continue;
                this.pipes[i].Delete = true;
                this.pipes[i].Update = true;
                break;
            }
        }
        #endregion 删除系统体积管子

        #region 克隆方法

        /// <summary>
        /// 克隆自身
        /// </summary>
        /// <returns></returns>
        public virtual Systematic Clone()
        {
            // Copies the name, Output, DeleteFlag and Update, and a SystematicPipe.Clone of each
            // entry in the same order. The overlap name list and WeldDB are not set, so the clone
            // starts with an empty overlap list and WeldDB 0.
            Systematic clone = new Systematic();
            clone.name = this.name;
            clone.Output = this.Output;
            clone.DeleteFlag = this.DeleteFlag;
            clone.Update = this.Update;

            // Sizing the list to the source count up front means the adds below need no
            // reallocation.
            clone.pipes.Capacity = this.pipes.Count;
            foreach (SystematicPipe pipe in this.pipes)
                clone.pipes.Add(pipe.Clone());

            return clone;
        }
        #endregion 克隆方法

        public override string ToString()
        {
            // Returns the name, which is null until Name is set.
            return this.name;
        }

        /// <summary>
        /// 更新所有的接合点
        /// </summary>
        public void SetUpdateAll()
        {
            // Flags every entry for update, -1 and soft-deleted ones included.
            foreach (SystematicPipe pipe in this.pipes)
                pipe.Update = true;
        }
        /// <summary>
        /// 检查是否有编号重叠
        /// </summary>
        /// <returns></returns>
        public bool CheckNumberOverlap()
        {
            short no;
            // Returns false at the first non-negative number seen twice among entries not flagged
            // Delete, and true otherwise, so -1 entries never conflict. E.g. numbers 1, 2, 2 give
            // false; 1, -1, -1 give true, as does 2, 2 when one of them is flagged Delete.
            Dictionary<short, short> numbers = new Dictionary<short, short>();
            foreach (SystematicPipe pipe in this.pipes)
            {
                no = pipe.Number;
                if (no < 0 || pipe.Delete)
                    continue;
                if (numbers.ContainsKey(no))
                    return false;
                no = pipe.Number;
                numbers[no] = no;
            }
            return true;
        }
        /// <summary>
        /// 取得所有的接合点
        /// </summary>
        /// <returns></returns>
        public Dictionary<uint, List<FabricateJoint>> GetAllJoints()
        {
            // Groups joint objects by ID from every member data of every entry, before and next
            // joints both, regardless of number or the Use flags. A joint ID reached from two
            // members yields a list of two objects, and the cleared next joint of an AddJoint
            // entry is still included.
            Dictionary<uint, List<FabricateJoint> > joints = new Dictionary<uint, List<FabricateJoint>>();
            List<FabricateJoint> followJoints, overJoints;
            foreach (SystematicPipe pipe in this.pipes)
            {
                foreach (FabricateData data in pipe.IDs.Values)
                {
                    if (data.BeforeJoint != null)
                    {
                        if (joints.ContainsKey(data.BeforeJoint.ID))
                            joints[data.BeforeJoint.ID].Add(data.BeforeJoint);
                        else
                        {
                            followJoints = new List<FabricateJoint>();
                            followJoints.Add(data.BeforeJoint);
                            joints[data.BeforeJoint.ID] = followJoints;
                        }
                    }
                    if (data.NextJoint != null)
                    {
                        if (joints.ContainsKey(data.NextJoint.ID))
                            joints[data.NextJoint.ID].Add(data.NextJoint);
                        else
                        {
                            overJoints = new List<FabricateJoint>();
                            overJoints.Add(data.NextJoint);
                            joints[data.NextJoint.ID] = overJoints;
                        }
                    }
                }
            }
            return joints;
        }
        /// <summary>
        /// 取得所有的接合点id
        /// </summary>
        /// <returns></returns>
        public Dictionary<uint, bool> GetAllJointsID()
        {
            // Like GetAllJoints but keeps only IDs, and also takes the follow and over joints
            // hanging off each before and next joint. Every value is true, and an ID of 0 is kept
            // if present.
            Dictionary<uint, bool> ids = new Dictionary<uint, bool>();
            foreach (SystematicPipe pipe in this.pipes)
            {
                foreach (FabricateData data in pipe.IDs.Values)
                {
                    if (data.BeforeJoint != null)
                    {
                        ids[data.BeforeJoint.ID] = true;
                        if (data.BeforeJoint.FollowJoints != null)
                        {
                            foreach (FabricateJoint joint in data.BeforeJoint.FollowJoints)
                                ids[joint.ID] = true;
                        }
                        if (data.BeforeJoint.OverJoints != null)
                        {
                            foreach (FabricateJoint joint in data.BeforeJoint.OverJoints)
                                ids[joint.ID] = true;
                        }
                    }
                    if (data.NextJoint != null)
                    {
                        ids[data.NextJoint.ID] = true;
                        if (data.NextJoint.FollowJoints != null)
                        {
                            foreach (FabricateJoint joint in data.NextJoint.FollowJoints)
                                ids[joint.ID] = true;
                        }
                        if (data.NextJoint.OverJoints != null)
                        {
                            foreach (FabricateJoint joint in data.NextJoint.OverJoints)
                                ids[joint.ID] = true;
                        }
                    }
                }
            }
            return ids;
        }
        /// <summary>
        /// 取得所有的使用接合点id
        /// </summary>
        /// <returns></returns>
        public Dictionary<uint, bool> GetAllUsedJointsID()
        {
            // Dictionary form of GetAllUsedJointsIDHashSet, with every value true.
            HashSet<uint> hs = GetAllUsedJointsIDHashSet();

            Dictionary<uint, bool> ids = new Dictionary<uint, bool>();
            foreach (uint id in hs)
                ids[id] = true;
            return ids;
        }
        public HashSet<uint> GetAllUsedJointsIDHashSet()
        {
            // Differs from GetAllJointsID in two rules. A before or next joint, with its follow
            // and over joints, is taken only when the entry's UseBeforeJoint or UseNextJoint flag
            // is set, and ID 0 is never added. So a -1 entry from AddJoint contributes only its
            // before-joint side.
            HashSet<uint> ids = new HashSet<uint>();
            foreach (SystematicPipe pipe in this.pipes)
            {
                foreach (FabricateData data in pipe.IDs.Values)
                {
                    if (data.BeforeJoint != null && pipe.UseBeforeJoint)
                    {
                        if (!ids.Contains(data.BeforeJoint.ID) && data.BeforeJoint.ID != 0)
                            ids.Add(data.BeforeJoint.ID);
                        if (data.BeforeJoint.FollowJoints != null)
                        {
                            foreach (FabricateJoint joint in data.BeforeJoint.FollowJoints)
                            {
                                if (!ids.Contains(joint.ID))
                                {
                                    uint id = joint.ID;
                                    if(id != 0)
                                        ids.Add(id);
                                }
                            }
                        }
                        if (data.BeforeJoint.OverJoints != null)
                        {
                            foreach (FabricateJoint joint in data.BeforeJoint.OverJoints)
                            {
                                if (!ids.Contains(joint.ID))
                                {
                                    uint id = joint.ID; 
                                    if(id != 0)
                                        ids.Add(id);
                                }
                            }
                        }
                    }

                    if (data.NextJoint != null && pipe.UseNextJoint)
                    {
                        if (!ids.Contains(data.NextJoint.ID) && data.NextJoint.ID != 0)
                            ids.Add(data.NextJoint.ID);
                        if (data.NextJoint.FollowJoints != null)
                        {
                            foreach (FabricateJoint joint in data.NextJoint.FollowJoints)
                            {
                                if (!ids.Contains(joint.ID))
                                {
                                    uint id = joint.ID;
                                    if(id != 0)
                                        ids.Add(id);
                                }
                                    
                            }
                        }
                        if (data.NextJoint.OverJoints != null)
                        {
                            foreach (FabricateJoint joint in data.NextJoint.OverJoints)
                            {
                                if (!ids.Contains(joint.ID))
                                {
                                    uint id = joint.ID;
                                    if(id != 0)
                                        ids.Add(id);
                                }
                            }
                        }
                    }
                }
            }
            return ids;
        }
        public override bool Equals(object obj)
        {
            // Two systems are equal when their entries pair up one-to-one by
            // SystematicPipe.Equals, in any order; names, overlap names and flags are not
            // compared.
            Systematic sys = obj as Systematic;
            if (sys == null)
                return false;
            if (this.pipes.Count != sys.pipes.Count)
                return false;
            // Holds indexes in the other system that are already paired, so each duplicate needs
            // its own partner: [A, A] does not equal [A, B], because the second A finds index 0
            // taken and B unequal.
            HashSet<int> exists = new HashSet<int>();
            for (int i = 0; i < this.pipes.Count; ++i)
            {
                int j;
                //比较
                for (j = 0; j < sys.pipes.Count; ++j)
                {
                    if (exists.Contains(j))
                        continue;
                    if (this.pipes[i].Equals(sys.pipes[j]))
                        break;
                }
                // j reaching the end means no unpaired equal entry was found for pipe i.
                if (j >= sys.pipes.Count)
                    return false;

                //检查一体化支管编号
                if (this.pipes[i].Data.Pipe != null && this.pipes[i].Data.Pipe.Wedges != null)
                {
                    // For an entry with wedges, each non-zero branch route ID is resolved in its
                    // own system at the same position. Both must resolve to nothing, or both to
                    // entries that are equal.
                    List<uint> ids = this.pipes[i].Data.Pipe.GetWedgeBranchRouteIDs();
                    List<uint> ids1 = sys.pipes[j].Data.Pipe.GetWedgeBranchRouteIDs();
                    for (int k = 0; k < ids.Count; ++k)
                    {
                        if (ids[k] != 0)
                        {
                            SystematicPipe pipe1 = FindPipe(ids[k]);
                            SystematicPipe pipe2 = sys.FindPipe(ids1[k]);
                            if (pipe1 == null && pipe2 != null)
                                return false;
                            else if (pipe1 != null && pipe2 == null)
                                return false;
                            else if (pipe1 != null && !pipe1.Equals(pipe2))
                                return false;
                        }
                    }
                }

                // The partner is marked as used only after the branch checks have passed.
                exists.Add(j);
            }
            return true;
        }

        /// <summary>
        /// 设置管道隐藏规则：设置接合点的隐藏属性
        /// </summary>
        public virtual void UpdateUnitChartHide()
        {
            //取得存在的所有接合点（改过号的不设置管子接合点）
            Dictionary<uint, FabricateJoint> existJoints = new Dictionary<uint, FabricateJoint>();

            //1.用存在的平直管管枝，将不存在的权宜接合点加入到Dictionary容器
            Dictionary<uint, FabricateJoint> notExistJoints = new Dictionary<uint, FabricateJoint>();
            // Before joints of -1 entries are recorded first, so a numbered entry that later
            // reaches one of these IDs can never make it a hide candidate.
            foreach (SystematicPipe pipe in pipes)
            {
                if (pipe.Number < 0)
                {
                    foreach (FabricateData data in pipe.IDs.Values)
                    {
                        if (data.BeforeJoint != null)
                            existJoints[data.BeforeJoint.ID] = data.BeforeJoint;
                    }
                }
            }
            //2.用不存在的管枝
            foreach (SystematicPipe pipe in pipes)
            {
                //平直管管枝
                if (pipe.Number < 0)
                    continue;
                //一体化支管管枝
                foreach (FabricateData data in pipe.IDs.Values)
                {
                    // The first numbered entry to reach a joint ID records it, and makes it a hide
                    // candidate when it does not use that side. Reaching the ID again from any
                    // entry clears the candidate, whatever that entry's flags. E.g. entry 1
                    // reaches joint 9 as a next joint with UseNextJoint false, so 9 becomes a
                    // candidate; entry 2 then reaches 9 as its before joint, and 9 is not hidden.
                    if (data.BeforeJoint != null)
                    {
                        //接合点路线
                        if (existJoints.ContainsKey(data.BeforeJoint.ID))
                        {
                            //已存在的接合点，跳过
                            if (notExistJoints.ContainsKey(data.BeforeJoint.ID))
                                notExistJoints.Remove(data.BeforeJoint.ID);
                        }
                        else
                        {
                            existJoints[data.BeforeJoint.ID] = data.BeforeJoint;
                            if (!pipe.UseBeforeJoint)
                                notExistJoints[data.BeforeJoint.ID] = data.BeforeJoint;
                        }
                        //接合点的管枝
                        if (data.BeforeJoint.OverJoints != null && data.BeforeJoint.OverJoints.Count > 0)
                        {
                            for (int i = 0; i < data.BeforeJoint.OverJoints.Count; ++i)
                            {
                                if (existJoints.ContainsKey(data.BeforeJoint.OverJoints[i].ID))
                                {
                                    //已存在的接合点，跳过
                                    if (notExistJoints.ContainsKey(data.BeforeJoint.OverJoints[i].ID))
                                        notExistJoints.Remove(data.BeforeJoint.OverJoints[i].ID);
                                }
                                else
                                {
                                    existJoints[data.BeforeJoint.OverJoints[i].ID] = data.BeforeJoint.OverJoints[i];
                                    if (!pipe.UseBeforeJoint)
                                        notExistJoints[data.BeforeJoint.OverJoints[i].ID] = data.BeforeJoint.OverJoints[i];
                                }
                            }
                        }
                    }
                    if (data.NextJoint != null)
                    {
                        //接合点路线
                        if (existJoints.ContainsKey(data.NextJoint.ID))
                        {
                            //已存在的接合点，跳过
                            if (notExistJoints.ContainsKey(data.NextJoint.ID))
                                notExistJoints.Remove(data.NextJoint.ID);
                        }
                        else
                        {
                            existJoints[data.NextJoint.ID] = data.NextJoint;
                            if (!pipe.UseNextJoint)
                                notExistJoints[data.NextJoint.ID] = data.NextJoint;
                        }
                        //接合点的管枝
                        if (data.NextJoint.OverJoints != null && data.NextJoint.OverJoints.Count > 0)
                        {
                            for (int i = 0; i < data.NextJoint.OverJoints.Count; ++i)
                            {
                                if (existJoints.ContainsKey(data.NextJoint.OverJoints[i].ID))
                                {
                                    //已存在的接合点，跳过
                                    if (notExistJoints.ContainsKey(data.NextJoint.OverJoints[i].ID))
                                        notExistJoints.Remove(data.NextJoint.OverJoints[i].ID);
                                }
                                else
                                {
                                    existJoints[data.NextJoint.OverJoints[i].ID] = data.NextJoint.OverJoints[i];
                                    if (!pipe.UseNextJoint)
                                        notExistJoints[data.NextJoint.OverJoints[i].ID] = data.NextJoint.OverJoints[i];
                                }
                            }
                        }
                    }
                }
            }
            //将实在不存在管枝的接合点设置图框隐藏标记
            if (notExistJoints.Count > 0)
            {
                // Only the remaining candidates get HideUnitChart set; nothing is set back to
                // false here, so flags set by an earlier call stay.
                foreach (FabricateJoint joint in notExistJoints.Values)
                    joint.HideUnitChart = true;
            }
        }
        /// <summary>
        /// 按名称排序
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual int CompareTo(object obj)
        {
            // Orders by the text part and then the integer part that
            // StringConvert.DivideStringNumber fills from each name, so equal text parts sort by
            // numeric value rather than character order. Identical names return 0 at once.
            string name1 = null;
            string name2 = null;
            // The runtime type must be exactly Systematic; any other object, an instance of a
            // derived class included, raises ArgumentException.
            if (obj.GetType() == typeof(Systematic))
            {
                Systematic systematic = (Systematic)obj;

                string name = systematic.name;
                if (this.name == name)
                    return 0;
                name1 = null;
                name2 = null;
                int no1 = 0;
                int no2 = 0;
                ValleLia.Math.StringConvert.DivideStringNumber(this.name, ref name1, ref no1);
                ValleLia.Math.StringConvert.DivideStringNumber(systematic.name, ref name2, ref no2);
                // string.CompareTo compares the text parts using the current culture.
                if (name1 != name2)
                    return name1.CompareTo(name2);
                return no1.CompareTo(no2);
            }
            else
            {
                throw new ArgumentException("object is not a Systematic");
            }
        }
        /// <summary>
        /// 焊口明细表取得焊口焊接DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetWeldSum(ref double dbSum)
        {
            // Sums over numbered entries only, multiplying each entry's summed weld values by its
            // Count; e.g. Count 3 with welds 1.5 and 2 adds 10.5. dbSum is reset first. The result
            // is true when any numbered entry has weld values at all, even if they sum to 0.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                double db = 0;

                if (pipe.Welds.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Welds.Count; ++i)
                        db += pipe.Welds[i];
                }

                double sum = pipe.Count * db;
                dbSum += sum;
            }
            return fit;
        }
        /// <summary>
        /// 焊口明细表取得扩管DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetFlareSum(ref double dbSum)
        {
            // Same scheme for flare values: each entry's sum times its Count, true when any
            // numbered entry has flares.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                double db = 0;
                if (pipe.Flares.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Flares.Count; ++i)
                        db += pipe.Flares[i];
                }
                double sum = pipe.Count * db;
                dbSum += sum;
            }
            return fit;
        }
        /// <summary>
        /// 焊口明细表取得压平DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetGroovingSum(ref double dbSum)
        {
            // Grooving values are added to dbSum directly, once per entry, without the Count
            // factor of the weld and flare totals, and the Count times 0 term adds nothing. E.g.
            // Count 3 with groovings 1 and 2 adds 3.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                if (pipe.Groovings.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Groovings.Count; ++i)
                        dbSum += pipe.Groovings[i];
                }
                double sum = pipe.Count * 0;
                dbSum += sum;
            }
            return fit;
        }
        /// <summary>
        /// 焊口明细表取得热胀冷缩DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetExpansionSum(ref double dbSum)
        {
            // Expansion values are summed like groovings: added once per numbered entry, not
            // scaled by Count.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                if (pipe.Expansions.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Expansions.Count; ++i)
                        dbSum += pipe.Expansions[i];
                }
                double sum = pipe.Count * 0;
                dbSum += sum;
            }
            return fit;
        }
        /// <summary>
        /// 焊口明细表取得锁扣DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetClincherSum(ref double dbSum)
        {
            // Clincher values use the weld scheme: each entry's sum times its Count.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                double db = 0;
                if (pipe.Clinchers.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Clinchers.Count; ++i)
                        db += pipe.Clinchers[i];
                }
                double sum = pipe.Count * db;
                dbSum += sum;
            }
            return fit;
        }
        /// <summary>
        /// 焊口明细表取得氧割DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetBurringSum(ref double dbSum)
        {
            // Burring values use the weld scheme: each entry's sum times its Count.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                double db = 0;
                if (pipe.Burrings.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Burrings.Count; ++i)
                        db += pipe.Burrings[i];
                }
                double sum = pipe.Count * db;
                dbSum += sum;
            }
            return fit;
        }
        /// <summary>
        /// 焊口明细表取得弯管机DB总数
        /// </summary>
        /// <returns></returns>
        public bool GetBendSum(ref double dbSum)
        {
            // Bend values use the weld scheme: each entry's sum times its Count, true when any
            // numbered entry has bends.
            bool fit = false;
            dbSum = 0;
            foreach (SystematicPipe pipe in this.pipes)
            {
                if (pipe.Number < 0)
                    continue;
                double db = 0;
                if (pipe.Bends.Count > 0)
                {
                    fit = true;
                    for (int i = 0; i < pipe.Bends.Count; ++i)
                        db += pipe.Bends[i];
                }
                double sum = pipe.Count * db;
                dbSum += sum;
            }
            return fit;
        }
    }
}
