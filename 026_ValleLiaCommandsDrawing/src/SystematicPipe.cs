/*
 * Collects fabrication data for pipe parts and groups parts into numbered systems. FabricateData
 * holds one pipe record and two joint records. Its Set overloads fill the joint records from the
 * groups that an entity's GetJoints call returns, writing into the component objects already held,
 * so GetAllEntityIDs and Equals reflect whatever the last Set call filled in. SystematicPipe holds
 * a representative FabricateData, a map from entity ID to per-entity FabricateData, and lists of
 * processing lengths. Each length list is rendered as text multiplied by the number of registered
 * entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using ValleLia.Databases;
using ODC = ValleLia.Databases;
using ValleLia.Math;

using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Commands;
using ValleLia.Forms;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    ///  製作用データ
    /// </summary>
    public class FabricateData
    {
        /// <summary>
        /// The three component records start as empty objects in the constructor, so both Set
        /// overloads can fill them in place without creating them first.
        /// </summary>
        private FabricatePipe pipe;
        private FabricateJoint beforeJoint;
        private FabricateJoint nextJoint;

        public FabricateData()
        {
            this.pipe = new FabricatePipe();
            this.beforeJoint = new FabricateJoint();
            this.nextJoint = new FabricateJoint();
        }

        /// <summary>
        ///   配管データ
        /// </summary>
        public FabricatePipe Pipe { get { return this.pipe; } set { this.pipe = value; } }

        /// <summary>
        ///   始端側の取付データ
        /// </summary>
        public FabricateJoint BeforeJoint { get { return this.beforeJoint; } set { this.beforeJoint = value; } }
        
        /// <summary>
        ///   終端側の取付データ
        /// </summary>
        public FabricateJoint NextJoint { get { return this.nextJoint; } set { this.nextJoint = value; } }

        /// <summary>
        ///   取付データ
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("Joint")]
        public FabricateJoint this[int i]
        {
            // Index 0 selects the begin-side joint. Every other value, including 1, negative
            // numbers and anything above 1, selects the end-side joint, so no index is out of
            // range.
            get{
                FabricateJoint joint;

                if (i == 0)
                {
                    joint = this.beforeJoint;
                }
                else
                {
                    joint = this.nextJoint;
                }
                return joint;
            }
        }

        /// <summary>
        /// 指定の配管部品が接続している側の接続データを、対象となる配管系統の部品から設定します
        /// </summary>
        /// <param name="fent">配管部品</param>
        /// <param name="pipe">対象となる配管系統の部品</param>
        /// <returns>設定に成功したかどうかを返します</returns>
        public virtual bool Set(FacilityEntity fent, FacilityEntity pipe)
        {
            // If either argument is null the method returns false without touching any joint data.
            if (fent != null && pipe != null)
            {
                List<FacilityEntity> quanE = null;
                List<FacilityEntity> quanB = null;
                PartsSubSetPipeJoiningMethod joiningMethod2 = null;
                PartsSubSetPipeJoiningMethod joiningMethod = null;
                FacilityEntity beginConnect = null;
                FacilityEntity endConnect = null;
                Matrix beginings = new Matrix();
                Matrix ends = new Matrix();
                List<FacilityEntity> plugs2 = null;
                List<FacilityEntity> plugs = null;

                // Asks the system part, not fent, for its joints. quanE with beginConnect,
                // joiningMethod2, beginings and plugs2 form one group; quanB with endConnect,
                // joiningMethod, ends and plugs form the other. This ref order must match the call
                // in the other Set overload.
                bool hasJoints = pipe.GetJoints(ref quanE, ref quanB, ref joiningMethod2, ref joiningMethod, ref beginConnect, ref endConnect, ref beginings, ref ends, ref plugs2, ref plugs, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Standard, false);

                if (hasJoints && quanE != null)
                {

                    // IDs are compared, not references, so fent only has to share an ID with a
                    // member of the group. The first group is searched first, so an ID present in
                    // both groups fills from the first.
                    foreach (FacilityEntity entity in quanE)
                    {
                        if (entity.ID == fent.ID)
                        {
                            // The matched group is written into beforeJoint whichever group it
                            // came from; nextJoint and pipe keep their previous contents.
                            this.beforeJoint.Set(quanE, beginConnect, joiningMethod2, beginings, plugs2);

                            // Only when the joint gathered follow joints are they pruned by fent's
                            // ID and its over joints cleared, so a joint without follow joints
                            // keeps its over joints.
                            if (this.beforeJoint.FollowJoints != null && this.beforeJoint.FollowJoints.Count > 0)
                            {
                                this.beforeJoint.ClearFollowJoints(fent.ID);
                                this.beforeJoint.ClearOverJoints();
                            }
                            return true;
                        }
                    }

                    // quanB is only reached when quanE did not contain fent. GetJoints always sets
                    // it to a list, so it needs no null check.
                    foreach (FacilityEntity entity in quanB)
                    {
                        if (entity.ID == fent.ID)
                        {
                            // Same handling as the first group, using the second group's connect
                            // entity, method, matrix and plug list, again stored in beforeJoint.
                            this.beforeJoint.Set(quanB, endConnect, joiningMethod, ends, plugs);

                            if (this.beforeJoint.FollowJoints != null && this.beforeJoint.FollowJoints.Count > 0)
                            {
                                this.beforeJoint.ClearFollowJoints(fent.ID);
                                this.beforeJoint.ClearOverJoints();
                            }
                            return true;
                        }
                    }
                }
                // Reached when GetJoints reports no joints, when quanE is null, or when fent's ID
                // is in neither group.
                return false;
            }
            return false;
        }

        /// <summary>
        ///   指定の配管部品から、配管部品側の前後の接続部品データを取得設定します
        /// </summary>
        /// <param name="fent">配管部品</param>
        /// <param name="forceJoint">強制的に接手の設定を行う</param>
        public virtual void Set(FacilityEntity fent, bool forceJoint)
        {
            // A null part leaves all three records untouched.
            if (fent != null)
            {
                // Parts that are neither a route nor a nipple, or any part when forceJoint is
                // true, are treated as a joint: only beforeJoint is filled from fent, and pipe and
                // nextJoint are left as they were.
                if (forceJoint || !(fent.IsRoute() || fent.IsNipple()))
                {
                    this.beforeJoint.Set(fent);
                    return;
                }
                else
                {
                    // Route and nipple parts fill the pipe record from the entity itself before
                    // their end joints are looked up.
                    this.pipe.Set(fent);

                    bool  bo = false;
                    Purpose purpose = fent.GetPurpose();

                    // bo stays false when the part has no purpose, so such parts are handled as
                    // forward flow.
                    if (purpose != null)
                    {
                        // For reverse flow the two connect-end flags are swapped so before and
                        // next follow the flow; the same bo flag later crosses which joint
                        // receives each joint group.
                        bo = purpose.FlowDirection == PipeFlowDirection.Reverse;
                        if (bo)
                        {
                            System.Boolean connectEndBefore = this.pipe.ConnectEndBefore;
                            this.pipe.ConnectEndBefore = this.pipe.ConnectEndNext;
                            this.pipe.ConnectEndNext = connectEndBefore;
                        }
                    }

                    // These checks run after the swap. Example: reverse flow with ConnectEndBefore
                    // false and ConnectEndNext true becomes true and false, so nextJoint gets the
                    // label. Route parts whose join type is pipe get no label on either side.
                    if (!this.pipe.ConnectEndBefore && !fent.IsRouteJoinTypePipe())
                    {
                        this.beforeJoint.ProcessingMethod = "開先加工";
                    }
                    if (!this.pipe.ConnectEndNext && !fent.IsRouteJoinTypePipe())
                    {
                        this.nextJoint.ProcessingMethod = "開先加工";
                    }

                    List<FacilityEntity> quanE = null;
                    List<FacilityEntity> quanEP = null;
                    List<FacilityEntity> quanB = null; 
                    List<FacilityEntity> quanBP = null;
                    PartsSubSetPipeJoiningMethod method = null;
                    PartsSubSetPipeJoiningMethod method1 = null;
                    FacilityEntity facilityEntity = null;
                    FacilityEntity facilityEntity1 = null;
                    Matrix matrix1 = new Matrix();
                    Matrix matrix = new Matrix();

                    // The ref order mirrors the other Set overload: method, facilityEntity1 and
                    // matrix1 belong with quanE, and method1, facilityEntity and matrix with
                    // quanB.
                    bool hasJoints = fent.GetJoints(ref quanE, ref quanB, ref method, ref method1, ref facilityEntity1, ref facilityEntity, ref matrix1, ref matrix, ref quanEP, ref quanBP, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Standard, false);
                    // When GetJoints reports no joints, the pipe record and any labels set above
                    // are kept, and the joints get no further data.
                    if (hasJoints)
                    {
                        // Forward flow maps the first group to beforeJoint and the second to
                        // nextJoint; reverse flow crosses them to match the flag swap. A null list
                        // leaves its joint unchanged.
                        if (!bo)
                        {
                            if (quanE != null)
                            {
                                this.beforeJoint.Set(quanE, facilityEntity1, method, matrix1, null);
                            }
                            if (quanB != null)
                            {
                                this.nextJoint.Set(quanB, facilityEntity, method1, matrix, null);
                            }
                        }
                        else
                        {
                            if (quanE != null)
                            {
                                this.nextJoint.Set(quanE, facilityEntity1, method, matrix1, null);
                            }
                            if (quanB != null)
                            {
                                this.beforeJoint.Set(quanB, facilityEntity, method1, matrix, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand for the non-forced overload, so joint parts still go to beforeJoint and route
        /// or nipple parts take the pipe path.
        /// </summary>
        public void Set(FacilityEntity fent)
        {
            this.Set(fent, false);
        }

        /// <summary>
        ///   このオブジェクトのコピーを作成します
        /// </summary>
        /// <returns></returns>
        public virtual FabricateData Clone()
        {
            // Each component is copied through its own Clone rather than sharing the references of
            // this instance.
            FabricateData fabricateData = new FabricateData();
            fabricateData.pipe = this.pipe.Clone();
            fabricateData.beforeJoint = this.beforeJoint.Clone();
            fabricateData.nextJoint = this.nextJoint.Clone();
            return fabricateData;
        }

        /// <summary>
        ///   このデータが持つ配管部品の全部のエンティティIDを取得
        /// </summary>
        /// <param name="useBeforeJoint"></param>
        /// <param name="useNextJoint"></param>
        /// <returns></returns>
        public List<uint> GetAllEntityIDs(bool useBeforeJoint, bool useNextJoint)
        {
            // IDs are collected in a fixed order: pipe, begin follow joints, then the begin joint
            // and its over joints if useBeforeJoint, then end follow joints, then the end joint
            // and its over joints if useNextJoint. Duplicates are kept. Example: pipe 10, begin
            // follow IDs 0 and 21, begin joint 30, end joint 40 with no other joints,
            // useBeforeJoint false, useNextJoint true gives 10, 21, 40.
            List<uint> ids = new List<uint>();

            FabricatePipe pipe = this.pipe;
            if (pipe != null)
            {
                // ID 0 is treated as no entity throughout this method and is never added.
                uint iD = pipe.ID;
                if (iD != 0u)
                {
                    ids.Add(iD);
                }
            }
            FabricateJoint fabricateJoint = this.beforeJoint;
            if (fabricateJoint != null)
            {
                // Follow joints are listed regardless of the use flags; the flags only gate the
                // joint itself and its over joints.
                if (fabricateJoint.FollowJoints != null && this.beforeJoint.FollowJoints.Count > 0)
                {
                    foreach (FabricateJoint current in this.beforeJoint.FollowJoints)
                    {
                        uint iD = current.ID;
                        if (iD != 0u)
                        {
                            ids.Add(iD);
                        }
                    }
                }
                if (useBeforeJoint)
                {
                    uint iD = this.beforeJoint.ID;
                    if (iD != 0u)
                    {
                        ids.Add(iD);
                    }
                    if (this.beforeJoint.OverJoints != null && this.beforeJoint.OverJoints.Count > 0)
                    {
                        foreach (FabricateJoint current in this.beforeJoint.OverJoints)
                        {
                            uint overID = current.ID;
                            if (overID != 0u)
                            {
                                ids.Add(overID);
                            }
                        }
                    }
                }
            }
            FabricateJoint fabricateJoint2 = this.nextJoint;
            if (fabricateJoint2 != null)
            {
                if (fabricateJoint2.FollowJoints != null && this.nextJoint.FollowJoints.Count > 0)
                {
                    foreach (FabricateJoint current in this.nextJoint.FollowJoints)
                    {
                        uint iD = current.ID;
                        if (iD != 0u)
                        {
                            ids.Add(iD);
                        }
                    }
                }
                if (useNextJoint)
                {
                    uint nextJointId = this.nextJoint.ID;
                    if (nextJointId != 0u)
                    {
                        ids.Add(nextJointId);
                    }
                    if (this.nextJoint.OverJoints != null && this.nextJoint.OverJoints.Count > 0)
                    {
                        foreach (FabricateJoint current2 in this.nextJoint.OverJoints)
                        {
                            uint iD = current2.ID;
                            if (iD != 0u)
                            {
                                ids.Add(iD);
                            }
                        }
                    }
                }
            }
            return ids;
        }

        /// <summary>
        ///   比較
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null or any other type is unequal; otherwise equality rests on the components' own
            // Equals, checked in the order pipe, begin joint, end joint.
            if(obj == null)
            {
                return false;
            }
            FabricateData fabricateData = obj as FabricateData;
            if (fabricateData == null)
            {
                return false;
            }
            if (!this.pipe.Equals(fabricateData.pipe))
            {
                return false;
            }
            if (!this.beforeJoint.Equals(fabricateData.beforeJoint))
            {
                return false;
            }
            if (!this.nextJoint.Equals(fabricateData.nextJoint))
            {
                return false;
            }
            return true;
        }

    }

    /// <summary>
    ///  系統部品
    /// </summary>
    public class SystematicPipe : IComparable
    {
        /// <summary>
        /// Number is the only key used by CompareTo, so sorting a list of these orders by it.
        /// Delete, Update and Note are carried along without affecting comparison.
        /// </summary>
        public Int16 Number;
        private FabricateData data;
        /// <summary>
        /// Maps each registered entity's ID to its own FabricateData. Its size is Count and the
        /// multiplier in the length texts, and Add refuses an ID already present.
        /// </summary>
        private Dictionary<uint, FabricateData> ids;
        public bool Delete;
        public bool Update;
        public string Note;
        public bool UseBeforeJoint;
        public bool UseNextJoint;
        /// <summary>
        /// Reflects only the most recently accepted entity in Add.
        /// </summary>
        private Boolean nipple;

        /// <summary>
        /// Each list holds length entries for one kind of processing; the matching Text property
        /// joins them with plus signs.
        /// </summary>
        private List<double> welds;
        private List<double> flares;
        private List<double> groovings;
        private List<double> expansions;
        private List<double> clinchers;
        private List<double> burrings;
        private List<double> bends;

        /// <summary>
        ///   配管系統部品コンストラクタ
        /// </summary>
        public SystematicPipe()
        {
            // Number, Delete and nipple are set explicitly; Update, Note and the two use flags
            // keep their defaults of false, null and false.
            this.Number = 0;
            this.data = new FabricateData();
            this.ids = new Dictionary<uint, FabricateData>();
            this.Delete = false;
            this.nipple = false;
            this.welds = new List<double>();
            this.flares = new List<double>();
            this.groovings = new List<double>();
            this.expansions = new List<double>();
            this.clinchers = new List<double>();
            this.burrings = new List<double>();
            this.bends = new List<double>();
        }

        /// <summary>
        ///   製作用データを取得・設定する
        /// </summary>
        public FabricateData Data { get { return this.data; } set { this.data = value; } }

        /// <summary>
        ///   対象となる部品の数を取得
        /// </summary>
        public int Count { get { return this.ids.Count; } }

        /// <summary>
        ///   対象となる配管部品IDと製作用データ
        /// </summary>
        public Dictionary<uint, FabricateData> IDs { get { return this.ids; } }

        /// <summary>
        ///   溶接長任意欄
        /// </summary>
        public List<double> Welds { get { return this.welds; } }
        /// <summary>
        ///   開先加工長任意欄
        /// </summary>
        public List<double> Flares { get { return this.flares; } }
        /// <summary>
        ///    溝切加工長任意欄
        /// </summary>
        public List<double> Groovings { get { return this.groovings; } }
        /// <summary>
        ///  拡開加工長任意欄
        /// </summary>
        public List<double> Expansions { get { return this.expansions; } }

        /// <summary>
        ///   カシメ加工長任意欄
        /// </summary>
        public List<double> Clinchers { get { return this.clinchers; } }
        /// <summary>
        ///   バーリング加工長任意欄
        /// </summary>
        public List<double> Burrings { get { return this.burrings; } }
        /// <summary>
        ///   曲げ加工任意欄
        /// </summary>
        public List<double> Bends { get { return this.bends; } }

        /// <summary>
        ///   溶接長表記
        /// </summary>
        public string WeldText
        {
            // All seven text properties share CreateDBText, so each is empty when its list is
            // empty and otherwise multiplied by the entity count when more than one entity is
            // registered.
            get
            {
                return this.CreateDBText(this.welds);
            }
        }
        /// <summary>
        ///   開先加工長表記
        /// </summary>
        public string FlareText
        {
            get
            {
                return this.CreateDBText(this.flares);
            }
        }
        /// <summary>
        ///    溝切加工長表記
        /// </summary>
        public string GroovingText
        {
            get
            {
                return this.CreateDBText(this.groovings);
            }
        }
        /// <summary>
        ///  拡開加工長表記
        /// </summary>
        public string ExpansionText
        {
            get
            {
                return this.CreateDBText(this.expansions);
            }
        }

        /// <summary>
        ///   カシメ加工長表記
        /// </summary>
        public string ClincherText
        {
            get
            {
                return this.CreateDBText(this.clinchers);
            }
        }
        /// <summary>
        ///   バーリング加工長表記
        /// </summary>
        public String BurringText
        {
            get
            {
                return this.CreateDBText(this.burrings);
            }
        }
        /// <summary>
        ///   曲げ加工表記
        /// </summary>
        public String BendText
        {
            get
            {
                return this.CreateDBText(this.bends);
            }
        }

        /// <summary>
        ///  ニップルアイテムかどうかを判断
        /// </summary>
        /// <returns></returns>
        public bool IsNipple()
        {
            // A rejected duplicate in Add does not change this value, and Remove never resets it.
            return this.nipple;
        }

        /// <summary>
        ///   系統番号比較
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public virtual int CompareTo(object obj)
        {
            // Requires a non-null obj whose runtime type is exactly SystematicPipe; an instance of
            // a derived class fails this test and gets the ArgumentException. Equal numbers return
            // 0, so the order among equal Numbers depends on the sort used.
            if (obj.GetType() == typeof(SystematicPipe))
            {
                SystematicPipe sPipe = obj as SystematicPipe;
                return this.Number.CompareTo(sPipe.Number);
            }
            throw new ArgumentException("object is not a SystematicPipe");
        }
        
        /// <summary>
        ///   配管部品と対応するデータを登録する
        /// </summary>
        /// <param name="fent">配管部品</param>
        /// <param name="data">データ</param>
        /// <returns></returns>
        public virtual bool Add(FacilityEntity fent,FabricateData data)
        {
            // A duplicate ID returns false before anything changes, so the first data registered
            // for an entity stays and nipple keeps its previous value.
            if(this.ids.ContainsKey(fent.ID))
            {
                return false;
            }
            // Overwritten on each successful Add, so a mix of nipple and non-nipple entities
            // reports whichever came last.
            this.nipple = fent.IsNipple();
            this.ids[fent.ID] = data;
            return true;
        }

        /// <summary>
        ///   指定のエンティティIDが登録されているかどうか
        /// </summary>
        /// <param name="id">エンティティID</param>
        /// <returns></returns>
        public bool Contains(UInt32 id)
        {
            return this.ids.ContainsKey(id);
        }

        /// <summary>
        ///   データ(配管部品と対応するデータ)を除去する
        /// </summary>
        /// <param name="id">配管部品のエンティティID</param>
        /// <returns></returns>
        public bool Remove(UInt32 id)
        {
            // An unknown ID returns false and changes nothing.
            if (this.ids.ContainsKey(id))
            {
                this.ids.Remove(id);
                return true;
            }
            return false;
        }

        /// <summary>
        ///   このデータのコピーを作成します
        /// </summary>
        /// <returns></returns>
        public virtual SystematicPipe Clone()
        {
            SystematicPipe sPipe = new SystematicPipe();
            sPipe.Number = this.Number;
            // The representative data is cloned, but the loop below copies only the map entries,
            // so both objects share the same per-entity FabricateData instances.
            sPipe.data = this.data.Clone();
            foreach (UInt32 id in this.ids.Keys)
            {
                sPipe.ids[id] = this.ids[id];
            }
            sPipe.Delete = this.Delete;
            sPipe.Note = this.Note;
            sPipe.UseBeforeJoint = this.UseBeforeJoint;
            sPipe.UseNextJoint = this.UseNextJoint;
            sPipe.nipple = this.nipple;
            // The new instance's lists are already empty from its constructor; each is refilled
            // with this instance's values, so the copy's lists are independent of the originals.
            sPipe.welds.Clear();
            foreach (double val in this.welds)
            {
                sPipe.welds.Add(val);
            }
            sPipe.flares.Clear();
            foreach (double val in this.flares)
            {
                sPipe.flares.Add(val);
            }
            sPipe.groovings.Clear();
            foreach (double val in this.groovings)
            {
                sPipe.groovings.Add(val);
            }
            sPipe.expansions.Clear();
            foreach (double val in this.expansions)
            {
                sPipe.expansions.Add(val);
            }

            sPipe.clinchers.Clear();
            foreach (double val in this.clinchers)
            {
                sPipe.clinchers.Add(val);
            }
            sPipe.burrings.Clear();
            foreach (double val in this.burrings)
            {
                sPipe.burrings.Add(val);
            }
            sPipe.bends.Clear();
            foreach (double val in this.bends)
            {
                sPipe.bends.Add(val);
            }
            return sPipe;
        }

        /// <summary>
        ///   配管部品との比較
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            SystematicPipe sPipe = obj as SystematicPipe;

            if (sPipe == null)
            {
                return false;
            }

            // Two systems are equal when the use flags and the representative data match and they
            // hold the same number of entities. The entity IDs themselves, Number, Note and the
            // length lists play no part.
            if (this.UseBeforeJoint != sPipe.UseBeforeJoint)
            {
                return false;
            }
            if (this.UseNextJoint != sPipe.UseNextJoint)
            {
                return false;
            }
            if (!this.data.Equals(sPipe.data))
            {
                return false;
            }
            if (this.ids.Count != sPipe.ids.Count)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///   長さを計算してテキスト取得
        /// </summary>
        /// <param name="dbs"></param>
        /// <returns></returns>
        private string CreateDBText(List<double> dbs)
        {
            // An empty list gives an empty string even when entities are registered.
            if (dbs.Count == 0)
            {
                return "";
            }
            double d = dbs[0];
            string result = d.ToString();
            // Values are joined with plus signs using double.ToString, which follows the current
            // culture's number format.
            for (int i = 1; i < dbs.Count; i++)
            {
                double d2 = dbs[i];
                result += ("+" + d2.ToString());
            }
            // With more than one registered entity the text is multiplied by the entity count, and
            // a sum is parenthesised so the multiplier covers all of it. With 3 entities, 100 and
            // 50 give (100+50)×3, and 100 alone gives 100×3. With 0 or 1 entity the joined text is
            // returned unchanged.
            if (this.ids.Count > 1)
            {
                if (dbs.Count > 1)
                {
                    int count = this.ids.Count;
                    return string.Format("({0})×{1}", result, count);
                }
                int count2 = this.ids.Count;
                return string.Format("{0}×{1}", result, count2);
            }
            return result;
        }

    }
}
