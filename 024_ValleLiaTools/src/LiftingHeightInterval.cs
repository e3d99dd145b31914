/*
 * Holds one interval of a lifting-height calculation: an ordered list of result ids, a
 * LiftingHeightResult for each id, and the pipe data that applies to the whole interval (flow,
 * velocity, parts id, kind, size and unit pressure loss). The unit pressure loss has a stored
 * value and an optional override, and a flag picks which one is used; GetAllDrag uses that chosen
 * value together with the summed length of the visible results. GetResultSum groups the visible
 * results into pipe, valve and joint totals, and GetStartPoint and GetEndPoint find the first and
 * last non-machine result in id order. Load and Save store every field in a SettingsProvider under
 * keys that begin with a caller-given prefix. Load finishes by calling ConvertLoadData, which
 * applies old-format override keys, and Save finishes by calling SaveOldData, which writes those
 * keys again.
 */
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Collections.Generic;
namespace ValleLia.Tools
{
    using System.Runtime.InteropServices;
    using ValleLia.Math;
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// 揚高計算区間
    /// </summary>
    public class LiftingHeightInterval
    {

        /// <summary>
        /// 配管種類
        /// </summary>
        public enum PipeKinds
        {
            /// <summary> 未選択 </summary>
            None = 0,
            /// <summary> 白白 インデックス1 </summary>
            SGPV = 1,
            /// <summary> 白 インデックス2 </summary>
            SGP = 2,
            /// <summary> 白II インデックス3 </summary>
            SGPVA = 3,
            /// <summary> インデックス4 </summary>
            VP = 4,
            /// <summary> ステンレス インデックス5 </summary>
            SUS = 5,
            /// <summary> インデックス6 </summary>
            LP = 6,
            /// <summary> インデックス7 </summary>
            TBS = 7,
            /// <summary> 銅管 インデックス8 </summary>
            CUP = 8,
            /// <summary> インデックス9 </summary>
            CIP = 9,
            /// <summary>ポリエチレン外面被覆鋼管 インデックス10 </summary>
            XPEB = 10,
            /// <summary>ポリブデン管 インデックス11</summary>
            PB = 11,
            /// <summary> インデックス12 </summary>
            PE = 12,
            /// <summary>フレキシブルチューブ インデックス13 </summary>
            FLX = 13
            ,
            // 呼び出し側が使う項目
            Cup = 14,
            /// <summary>
            /// The members from 14 on continue the numbering after FLX. Save writes the kind as its
            /// integer value, so changing any of these numbers changes what the stored data means.
            /// </summary>
            FlZp = 15,
            Gpp = 16,
            HeatResistantSpp = 17,
            Ip = 18,
            Lp = 19,
            Pbp = 20,
            Pep = 21,
            Spp = 22,
            Ssp = 23,
            Tp = 24,
            Vp = 25,
            XlpP = 26,
        }

        /// <summary>名称</summary>
        private string name;

        /// <summary>３次元図形の識別子</summary>
        private uint externalID;

        /// <summary>そこに含まれる結果配列</summary>
        private List<uint> ids;
        /// <summary>単一の識別子</summary>
        private List<uint> singleIds;

        /// <summary>流量</summary>
        private double flowVolume;

        /// <summary>流速</summary>
        private double velocity;

        /// <summary>管種名</summary>
        private PartsID pipePartsID;

        /// <summary>種類</summary>
        private PipeKinds pipeKind;

        /// <summary>単位圧力損失</summary>
        private double pressureLossUnit;

        /// <summary>単位圧力損失上書き有無</summary>
        private bool overwritedPressureLossUnit;
        
        /// <summary>単位圧力損失上書き</summary>
        private double overwritePressureLossUnit;

        /// <summary>そこに含まれる結果ハッシュ</summary>
        private Dictionary<uint, LiftingHeightResult> results;

        /// <summary>ゴム接続表示有無</summary>
        private bool displayRubber;

        /// <summary>
        /// Panel collapse state. The constructor sets it to false, and it is copied, compared in
        /// Equals and saved under the PanelCollapse key like the other flags.
        /// </summary>
        private bool panelCollapse;

        /// <summary>管径</summary>
        private double pipeSize;
        /// <summary>管径のみ指定フラグ</summary>
        private bool unfixedSize;

        /// <summary>前が流末</summary>
        private bool connectedBefore;

        /// <summary>次が流先</summary>
        private bool connectedNext;

        /// <summary>管名称</summary>
        private string pipeName;

        /// <summary>
        /// Creating all three collections here means Add, Set, Copy and Load can use them at once,
        /// without checking for null.
        /// </summary>
        public LiftingHeightInterval()
        {
            this.ids = new List<uint>();
            this.singleIds = new List<uint>();
            this.results = new Dictionary<uint, LiftingHeightResult>();
            this.panelCollapse = false;
        }


        /// <summary>名前</summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>３次元図形の識別子</summary>
        /// 図形がクローンされた場合の対応
        public uint ExternalID
        {
            get { return this.externalID; }
            set { this.externalID = value; }
        }

        /// <summary>流量</summary>
        public double FlowVolume
        {
            get { return this.flowVolume; }
            set { this.flowVolume = value; }
        }

        /// <summary>流速</summary>
        public double Velocity
        {
            get { return this.velocity; }
            set
            {
                // The velocity is stored rounded to two decimals, so setting 1.234 stores 1.23.
                // IsSameVelocity rounds its argument the same way so that both sides are compared
                // at the same precision. GC.KeepAlive(this), used here and in many other members,
                // only keeps this instance reachable up to that point and changes no value.
                this.velocity = Calc.Round(value, 2);
                GC.KeepAlive(this);
            }
        }

        /// <summary>管種</summary>
        public PartsID PipePartsID
        {
            get
            {
                if (this.pipePartsID == null)
                {
                    GC.KeepAlive(this);
                    return null;
                }
                // The caller gets a copy, so changing the returned PartsID does not change the one
                // stored here. A null field is returned as null.
                var id = this.pipePartsID.Clone();
                GC.KeepAlive(this);
                return id;
            }
            set
            {
                if (value == null)
                {
                    this.pipePartsID = null;
                }
                else
                {
                    // The incoming value is cloned as well, so the caller's object and the stored
                    // one stay separate after the assignment.
                    this.pipePartsID = value.Clone();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>配管種類</summary>
        public PipeKinds PipeKind
        {
            get { return this.pipeKind; }
            set { this.pipeKind = value; }
        }

        /// <summary>単位圧力損失</summary>
        public double PressureLossUnit
        {
            get
            {
                // An active override takes priority over everything else, including the
                // unfixed-size rule below.
                if (this.overwritedPressureLossUnit)
                {
                    return this.overwritePressureLossUnit;
                }
                // Without an override, an interval whose size is unfixed reports a unit loss of 0.
                // This makes GetAllDrag return 0 for such an interval.
                return this.unfixedSize ? 0 : this.pressureLossUnit;
            }
            set
            {
                // For example, setting 0.12345 stores 0.123 in both the base field and the
                // override field, and it clears the override flag.
                var dbl = Calc.Round(value, 3);
                this.pressureLossUnit = dbl;
                this.overwritePressureLossUnit = dbl;
                // Clearing the flag makes a newly set base value take effect at once, even if an
                // override was active before.
                this.overwritedPressureLossUnit = false;
            }
        }

        /// <summary>単位圧力損失の初期値</summary>
        public double DefaultPressureLossUnit
        {
            get
            {
                // Gives the value the getter would return without any override.
                // OverwritePressureLossUnit compares against this value when it decides whether a
                // new value is an override.
                return this.unfixedSize ? 0 : this.pressureLossUnit;
            }
        }

        /// <summary>結果のハッシュ</summary>
        public Dictionary<uint, LiftingHeightResult> Results
        {
            // Returns the dictionary itself, not a copy, so callers who change it change this
            // interval directly.
            get { return this.results; }
        }

        /// <summary>結果の識別子</summary>
        public List<uint> IDs
        {
            // Returns the list itself. Its order decides the result order in GetAllResultList and
            // the search order in GetStartPoint and GetEndPoint. Adding to it directly skips the
            // duplicate check that Add and Set perform.
            get { return this.ids; }
        }

        /// <summary>結果の識別子</summary>
        public List<uint> SingleIDs
        {
            // Only stored, copied, compared and saved in this class. No calculation here reads it.
            get { return this.singleIds; }
        }

        public bool DisplayRubber
        {
            // MarshalAs U1 makes the bool cross an interop boundary as a single byte. The same
            // attribute pair is used on every bool accessor in this class.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.displayRubber; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.displayRubber = value; }
        }


        public bool PanelCollapse
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.panelCollapse; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.panelCollapse = value; }
        }

        /// <summary>管径</summary>
        public double PipeSize
        {
            get { return this.pipeSize; }
            set { this.pipeSize = value; }
        }

        /// <summary>管径のみ指定フラグ</summary>
        public bool UnfixedSize
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.unfixedSize; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.unfixedSize = value; }
        }

        /// <summary>流末</summary>
        public bool ConnectedBefore
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.connectedBefore; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.connectedBefore = value; }
        }

        /// <summary>流先</summary>
        public bool ConnectedNext
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.connectedNext; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.connectedNext = value; }
        }

        /// <summary>管名称</summary>
        public string PipeName
        {
            get { return this.pipeName; }
            set { this.pipeName = value; }
        }

        /// <summary>単位圧力損失上書き有無</summary>
        public bool OverwritedPressureLossUnit
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.overwritedPressureLossUnit; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.overwritedPressureLossUnit = value; }
        }

        /// <summary>単位圧力損失上書き</summary>
        public double OverwritePressureLossUnit
        {
            get { return this.overwritePressureLossUnit; }
            set
            {
                // The value is rounded to three decimals first, the same precision the
                // PressureLossUnit setter uses.
                double ow = Calc.Round(value, 3);
                // The baseline is the default value: 0 when the size is unfixed, otherwise the
                // stored base loss.
                double dbl =  this.unfixedSize ? 0 : this.pressureLossUnit;
                // For example, with a base of 0.123, setting 0.12304 rounds to 0.123 and matches
                // the base within 0.0001, so no override is recorded. Setting 0.15 sets the flag
                // and stores 0.15.
                if (Calc.IsNearValue(ow, dbl, 0.0001))
                {
                    // A value that matches the default only turns the flag off. The old override
                    // number stays in the field, unused, until it is overwritten.
                    this.overwritedPressureLossUnit = false;
                }
                else
                {
                    this.overwritedPressureLossUnit = true;
                    this.overwritePressureLossUnit = ow;
                }
            }
        }


        #region public override methods

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(Object obj)
        {
            // Null and objects of any other type are never equal to this interval.
            LiftingHeightInterval data = obj as LiftingHeightInterval;
            if (data == null)
            {
                return false;
            }
            if (this.name != data.name)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.externalID != data.externalID) { return false; }
            if (this.flowVolume != data.flowVolume) { return false; }
            if (this.velocity != data.velocity) { return false; }
            // PartsID's != compares sheet, folder and item ids (PartsID.IsEqual), so the fresh
            // clones the getter returns still compare by value.
            if (this.PipePartsID != data.PipePartsID)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.pipeKind != data.pipeKind) { return false; }
            if (this.PressureLossUnit != data.PressureLossUnit)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (this.overwritedPressureLossUnit != data.overwritedPressureLossUnit) { return false; }
            if (this.overwritePressureLossUnit != data.overwritePressureLossUnit) { return false; }
            if (this.connectedBefore != data.connectedBefore) { return false; }
            if (this.connectedNext != data.connectedNext) { return false; }
            #region IDs
            var count = data.ids.Count;
            if (this.ids.Count != count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // The id lists must have the same order, not just the same members, for the intervals
            // to be equal.
            for (var i = 0; i < this.ids.Count; i++)
            {
                var id = data.ids[i];
                if (this.ids[i] != id)
                {
                    return false;
                }
            }
            #endregion IDs

            #region SIDs
            var scount = data.singleIds.Count;
            if (this.singleIds.Count != scount)
            {
                GC.KeepAlive(this);
                return false;
            }
            for (var i = 0; i < this.singleIds.Count; i++)
            {
                var id = data.singleIds[i];
                if (this.singleIds[i] != id)
                {
                    return false;
                }
            }
            #endregion SIDs

            #region Results
            var keycount = data.results.Count;
            if (this.results.Count != keycount)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Results are matched by key, not by position, and each pair is compared with
            // LiftingHeightResult.Equals.
            foreach (var key in data.results.Keys)
            {
                if (!this.results.ContainsKey(key))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                var comp = data.results;
                if (this.results[key].Equals(comp[key]) == false )
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            #endregion Results
            if (this.displayRubber != data.displayRubber) { return false; }
            if (this.panelCollapse != data.panelCollapse) { return false; }
            if (this.pipeSize != data.pipeSize) { return false; }
            if (this.pipeName != data.pipeName)
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

        #endregion public override methods

        #region Methods

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSameVelocity(double velocity)
        {
            // Rounding to two decimals matches what the Velocity setter would store, so a value
            // that would round to the current velocity counts as the same.
            velocity = Calc.Round(velocity, 2);
            bool res = Calc.IsNearValue(this.velocity, velocity);
            GC.KeepAlive(this);
            return res;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSamePressureLossUnit(double pressureLossUnit)
        {
            pressureLossUnit = Calc.Round(pressureLossUnit, 3);
            // This compares against the raw base field. The override and the unfixed-size rule are
            // ignored here, unlike in the PressureLossUnit getter.
            bool res = Calc.IsNearValue(this.pressureLossUnit, pressureLossUnit);
            GC.KeepAlive(this);
            return res;
        }


        public void Add(uint id)
        {
            // An id is appended only if it is not already present, so the list never holds the
            // same id twice through this call. No result entry is created.
            if (!this.ids.Contains(id))
            {
                this.ids.Add(id);
            }
            GC.KeepAlive(this);
        }

        /// <summary>揚高計算結果のセット(既存項目を上書き)</summary>
        public void Set(LiftingHeightResult result)
        {
            // A result whose id is new is appended to the end of the id order. A result whose id
            // already exists replaces the old entry and keeps its position in the order.
            uint id = result.ID;
            if (!this.ids.Contains(id))
            {
                this.ids.Add(id);
            }
            this.results[id] = result;
            GC.KeepAlive(this);
        }

        /// <summary>図形を削除</summary>
        public void RemoveAt(int index)
        {
            // An index out of range, including the -1 that Remove passes for an unknown id, does
            // nothing.
            if (index >= 0 && index < this.ids.Count)
            {
                // The result entry is removed by the id before the id itself is removed from the
                // list, so both are dropped together.
                this.results.Remove(this.ids[index]);
                this.ids.RemoveAt(index);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }

        public void Remove(LiftingHeightResult result)
        {
            // IndexOf returns -1 when the result's id is not in the list, and RemoveAt then
            // ignores it.
            var idx = this.ids.IndexOf(result.ID);
            RemoveAt(idx);
            GC.KeepAlive(this);
        }

        public void ClearOverwrite()
        {
            // Clears the overrides on every result and turns off the interval's own loss override.
            // The stored override number is left as it is, but the getter no longer uses it.
            foreach (var res in this.results.Values)
            {
                res.ClearOverwrite();
            }
            this.overwritedPressureLossUnit = false;
        }

        /// <summary>上書きしても同じ座標のオブジェクトがあるのでリストで返す</summary>
        public List<LiftingHeightResult> GetAllResultList()
        {
            List<LiftingHeightResult> ret = new List<LiftingHeightResult>();
            // The results follow the order of ids. Ids with no entry in the dictionary are
            // skipped, and dictionary entries whose id is not in the list are left out.
            foreach (var id in this.ids)
            {
                if (this.results.ContainsKey(id))
                {
                    ret.Add(this.results[id]);
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// With sumUp, all pipe results are merged into one sum, while valves and joints are each
        /// grouped by ObjectName. Without sumUp, each visible result becomes its own sum.
        /// </summary>
        public List<LiftingHeightResultSum> GetResultSum([MarshalAs(UnmanagedType.U1)] bool sumUp)
        {
            List<LiftingHeightResultSum> res = new List<LiftingHeightResultSum>();
            if (sumUp)
            {
                LiftingHeightResultSum molding = null;
                Dictionary<string, LiftingHeightResultSum> valves = new Dictionary<string, LiftingHeightResultSum>();
                Dictionary<string, LiftingHeightResultSum> joints = new Dictionary<string, LiftingHeightResultSum>();
                // This walks the dictionary, not the id list, so grouping does not follow the id
                // order.
                foreach (LiftingHeightResult item in this.results.Values)
                {
                    // Results with an empty or null ObjectName, and hidden results, are left out
                    // of every summary.
                    if (!string.IsNullOrEmpty(item.ObjectName) && !item.Hide)
                    {
                        // Every pipe goes into the same single sum, whatever its name. IsPipe is
                        // checked first, so an item is counted as a valve or a joint only if it is
                        // not a pipe.
                        if (item.IsPipe())
                        {
                            if (molding == null)
                            {
                                molding = new LiftingHeightResultSum(item);
                            }
                            else
                            {
                                molding.Add(item);
                            }
                        }
                        else
                        {
                            // Items that are neither a valve nor a joint are dropped. For example,
                            // pipes A and B, two valves named V1 and one joint J1 give three sums:
                            // A+B, V1 (with two items) and J1.
                            if (item.IsValve())
                            {
                                if (!valves.ContainsKey(item.ObjectName))
                                {
                                    valves[item.ObjectName] = new LiftingHeightResultSum(item);
                                }
                                else
                                {
                                    valves[item.ObjectName].Add(item);
                                }
                            }
                            else if (item.IsJoint())
                            {
                                if (!joints.ContainsKey(item.ObjectName))
                                {
                                    joints[item.ObjectName] = new LiftingHeightResultSum(item);
                                }
                                else
                                {
                                    joints[item.ObjectName].Add(item);
                                }
                            }
                        }
                    }
                }

                // The output always lists the pipe sum first, then the valves sorted by
                // ResultComparer, then the joints sorted the same way.
                if (molding != null) { res.Add(molding); }

                List<LiftingHeightResultSum> lis = new List<LiftingHeightResultSum>();
                foreach (var itm in valves.Values)
                {
                    lis.Add(itm);
                }
                lis.Sort(new LiftingHeightResultSum.ResultComparer());
                res.AddRange(lis);
                if (joints.Count > 0)
                {
                    // Clearing the list here is safe because AddRange has already copied the valve
                    // sums into res.
                    lis.Clear();
                    foreach (var itm in joints.Values)
                    {
                        lis.Add(itm);
                    }
                    lis.Sort(new LiftingHeightResultSum.ResultComparer());
                    res.AddRange(lis);
                }
            }
            else
            {
                // Each item is wrapped on its own, in dictionary order, with the same name and
                // Hide filter as above.
                foreach (LiftingHeightResult item in this.results.Values)
                {
                    if (!string.IsNullOrEmpty(item.ObjectName) && !item.Hide)
                    {
                        LiftingHeightResultSum sum = new LiftingHeightResultSum(item);
                        res.Add(sum);
                    }
                }
            }
            GC.KeepAlive(this);
            return res;
        }

        public List<LiftingHeightResultSum> GetResultSum()
        {
            // With no argument, the results are grouped.
            return GetResultSum(true);
        }

        public double GetAllLength()
        {
            double ret = 0; //全長
            // Unlike GetResultSum, this includes results with an empty ObjectName and skips only
            // the hidden ones.
            foreach (var item in this.results.Values)
            {
                if (!item.Hide)
                {
                    ret = item.Length + ret;
                }
            }
            // For example, lengths 1.234 and 2.345 add up to 3.579, which is returned as 3.58.
            var res = Calc.Round(ret, 2);
            GC.KeepAlive(this);
            return res;
        }

        public double GetAllDrag()
        {
            double ret = 0;
            double len = GetAllLength();
            // This uses the effective unit loss and the already rounded length. For example, 0.123
            // × 3.58 = 0.44034, which is returned as 0.44.
            ret = Calc.Round(this.PressureLossUnit * len, 2);
            GC.KeepAlive(this);
            return ret;
        }

        #region 静的メソッド
        /// <summary>
        /// Maps 0 to "A", 25 to "Z", 26 to "AA", 27 to "AB" and 702 to "AAA", in the style of
        /// spreadsheet column letters.
        /// </summary>
        public static string NumberToAlphabet(int no)
        {
            string res = "";
            if (no > 25)
            {
                do
                {
                    // Tracing 27: div is 1, the digit is 27 − 26 = 1, so "B" is prepended, and no
                    // becomes 1 − 1 = 0. The loop ends, and "A" is prepended, giving "AB".
                    int div = no / 26;
                    var c = (char)(((no - (div * 26)) + 65));
                    var txt = new string(c, 1);
                    res = res.Insert(0, txt);
                    no = div - 1;
                } while (no > 25);
            }
            // The leading letter comes from what is left of no, which is always from 0 to 25 after
            // the loop.
            var cord = (char)(no + 65);
            var codt = new string(cord, 1);
            return res.Insert(0, codt);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean GetStartPoint(ref Point point,ref uint id)
        {
            LiftingHeightResult rh = null;
            // Scans in id order and returns the start point of the first result that exists and is
            // not a machine.
            for (var i = 0; i < this.ids.Count;i ++)
            {
                rh = null;
                if (this.results.TryGetValue(this.ids[i], out rh) && !rh.IsMachine())
                {

                    var p = rh.StartPoint;
                    // Both ref arguments are written only when a match is found. When the method
                    // returns false, they keep the caller's values.
                    point = p;
                    id = rh.ID;
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean GetEndPoint(ref Point point, ref uint id)
        {
            LiftingHeightResult rh = null;
            // Scans from the end of the id order, so the end point comes from the last non-machine
            // result.
            for (var i = this.ids.Count -1; i >= 0; i--)
            {
                rh = null;
                if (this.results.TryGetValue(this.ids[i], out rh) && !rh.IsMachine())
                {

                    var p = rh.EndPoint;
                    point = p;
                    id = rh.ID;
                    return true;
                }
            }
            GC.KeepAlive(this);
            return false;
        }

        #endregion 静的メソッド

        #endregion Methods


        #region データコピー

        public LiftingHeightInterval Clone()
        {
            // The new instance already has empty collections from the constructor, and Copy then
            // fills them from this interval.
            LiftingHeightInterval result = new LiftingHeightInterval();
            result.Copy(this);
            return result;
        }

        public void Copy(LiftingHeightInterval source)
        {
            // A null source leaves this instance unchanged.
            if (source == null)
            {
                return;
            }
            this.name = source.name;
            this.externalID = source.externalID;
            this.flowVolume = source.flowVolume;
            this.velocity = source.velocity;
            // Going through the property clones twice, once in the source getter and once in this
            // setter, so the two intervals never share a PartsID.
            this.PipePartsID = source.PipePartsID;
            this.pipeKind = source.pipeKind;
            this.pressureLossUnit = source.pressureLossUnit;

            this.overwritedPressureLossUnit = source.overwritedPressureLossUnit;
            this.overwritePressureLossUnit = source.overwritePressureLossUnit;

            this.connectedBefore = source.connectedBefore;
            this.connectedNext = source.connectedNext;

            // The lists are refilled in place rather than replaced, so references obtained earlier
            // through IDs and SingleIDs still point at this instance's data.
            this.ids.Clear();
            foreach (uint id in source.ids)
            {
                this.ids.Add(id);
            }

            this.singleIds.Clear();
            foreach (uint id in source.singleIds)
            {
                this.singleIds.Add(id);
            }

            // Each result is copied into a new LiftingHeightResult, so changes to the copy do not
            // reach the source.
            this.results.Clear();
            if (source.results.Count > 0)
            {
                foreach (uint key in source.results.Keys)
                {
                    if (source.results[key] != null)
                    {
                        var src = source.results[key];
                        LiftingHeightResult target = new LiftingHeightResult();
                        target.Copy(src);
                        this.results[key] = target;
                    }
                    else
                    {
                        // A null entry stays null under the same key.
                        this.results[key] = null;
                    }
                }
            }

            this.displayRubber = source.displayRubber;

            this.panelCollapse = source.panelCollapse;

            this.pipeSize = source.pipeSize;

            this.unfixedSize = source.unfixedSize;
            this.pipeName = source.pipeName;
        }

        /// <summary>
        /// データファイルからロードする
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string baseKey, SettingsProvider setting, int version)
        {

            string txt = null;

            string wkValue1 = "";
            // Each field is read from the key prefix plus a fixed suffix. A variable keeps its
            // starting default unless GetValue writes to it.
            setting.GetValue($"{baseKey}Name", ref wkValue1);
            this.name = wkValue1;
            uint wkValue2 = 0;
            setting.GetValue($"{baseKey}ExternalID", ref wkValue2);
            this.externalID = wkValue2;
            int wkValue3 = 0;
            setting.GetValue($"{baseKey}IdsCount", ref wkValue3);
            this.ids.Clear();
            for (var i = 0; i < wkValue3; ++i)
            {
                uint wkValue4 = 0;
                // The interpolation leaves the {0} placeholder for string.Format, so with a prefix
                // of "P." the first id is read from "P.Ids.0". The ids are read in index order,
                // which restores their saved order.
                setting.GetValue(string.Format($"{baseKey}Ids.{{0}}", i), ref wkValue4);
                this.ids.Add(wkValue4);
            }
            int wkValue5 = 0;
            setting.GetValue($"{baseKey}SIdsCount", ref wkValue5);
            this.singleIds.Clear();
            for (var i = 0; i < wkValue5; ++i)
            {
                uint wkValue6 = 0;
                setting.GetValue(string.Format($"{baseKey}SIds.{{0}}", i), ref wkValue6);
                this.singleIds.Add(wkValue6);
            }
            double wkValue7 = 0;
            setting.GetValue($"{baseKey}FlowVolume", ref wkValue7);
            this.flowVolume = wkValue7;
            double wkValue8 = 0;
            setting.GetValue($"{baseKey}Velocity", ref wkValue8);
            // The stored velocity is assigned directly and is not rounded again through the
            // setter.
            this.velocity = wkValue8;
            string wkValue9 = "";
            setting.GetValue($"{baseKey}PartsID", ref wkValue9);
            txt = wkValue9;
            // An empty string means that no PartsID was saved. Otherwise the text written by Save
            // from FullID is passed to the PartsID constructor.
            if (string.IsNullOrEmpty(txt))
            {
                this.pipePartsID = null;
            }
            else
            {
                this.pipePartsID = new PartsID(txt);
            }
            // When no usable kind is found under the Kind key, the kind is PipeKinds.None.
            this.pipeKind = setting.GetEnum<PipeKinds>($"{baseKey}Kind", PipeKinds.None);
            double wkValue11 = 0;
            setting.GetValue($"{baseKey}LossUnit", ref wkValue11);
            this.pressureLossUnit = wkValue11;
            bool wkValue13 = false;
            setting.GetValue($"{baseKey}OWLossUnitFlag", ref wkValue13);
            this.overwritedPressureLossUnit = wkValue13;
            double wkValue14 = 0;
            setting.GetValue($"{baseKey}OWLossUnit", ref wkValue14);
            this.overwritePressureLossUnit = wkValue14;
            int wkValue15 = 0;
            setting.GetValue($"{baseKey}ResCount", ref wkValue15);
            this.results.Clear();
            // Each result is read from its own prefix, "Result.i.". Results whose Load returns
            // false are skipped.
            for (var i = 0; i < wkValue15; ++i)
            {
                var item = new LiftingHeightResult();
                if (item.Load(string.Format($"{baseKey}Result.{{0}}.", i), setting, version))
                {
                    // Results are keyed by their own ID, not by the index i. Two loaded results
                    // with the same ID leave only the later one.
                    this.results[item.ID] = item;
                }
            }
            bool wkValue16 = false;
            setting.GetValue($"{baseKey}DispRubber", ref wkValue16);
            this.displayRubber = wkValue16;
            bool wkValue17 = false;
            setting.GetValue($"{baseKey}PanelCollapse", ref wkValue17);
            this.panelCollapse = wkValue17;
            double wkValue18 = 0;
            setting.GetValue($"{baseKey}Size", ref wkValue18);
            this.pipeSize = wkValue18;

            bool wkValue19 = false;
            setting.GetValue($"{baseKey}UnfixedSize", ref wkValue19);
            this.unfixedSize = wkValue19;
            bool wkValue20 = false;
            setting.GetValue($"{baseKey}Before", ref wkValue20);
            this.connectedBefore = wkValue20;
            bool wkValue21 = false;
            setting.GetValue($"{baseKey}Next", ref wkValue21);
            this.connectedNext = wkValue21;
            String wkValue22 = "";
            setting.GetValue($"{baseKey}PipeName", ref wkValue22);
            this.pipeName = wkValue22;

            // This has to run after the results are loaded, because the conversion groups them
            // with GetResultSum. Load itself always returns true.
            ConvertLoadData(baseKey, setting, version);
            return true;
        }

        public void ConvertLoadData(string baseKey, SettingsProvider setting, int version)
        {
            string x = null;
            string wkValue9 = null;
            string wkValue10 = null;
            string wkValue11 = null;
            // Only data stored with a version below 2 is converted. For newer versions this method
            // reads nothing.
            if (version < 2)
            {
                List<LiftingHeightResultSum> list = null;
                int wkValue13 = 0;
                setting.GetValue($"{baseKey}OwLenCount", ref wkValue13);
                if (wkValue13 > 0)
                {
                    // The grouped sums are built at most once and shared by the length, name and
                    // hide steps. This happens only when at least one of those lists has entries.
                    list = list ?? GetResultSum(sumUp: true);
                    Dictionary<string, double> lookup = new Dictionary<string, double>();
                    for (int j = 0; j < wkValue13; j++)
                    {
                        x = "";
                        setting.GetValue($"{baseKey}OwLen.{j}.Key", ref x);
                        string wkValue14 = x;
                        double wkValue15 = 0;
                        setting.GetValue($"{baseKey}OwLen.{j}.Len", ref wkValue15);
                        // The lookup is keyed by object name, so a repeated key keeps the last
                        // length read.
                        lookup[wkValue14] = wkValue15;
                    }
                    foreach (LiftingHeightResultSum item in list)
                    {
                        if (lookup.ContainsKey(item.ObjectName))
                        {
                            item.OverwriteLength(lookup[item.ObjectName]);
                        }
                    }
                }
                int wkValue16 = 0;
                setting.GetValue($"{baseKey}OwNameCount", ref wkValue16);
                if (wkValue16 > 0)
                {
                    list = list ?? GetResultSum(sumUp: true);
                    Dictionary<string, string> lookup2 = new Dictionary<string, string>();
                    for (int k = 0; k < wkValue16; k++)
                    {
                        wkValue10 = "";
                        setting.GetValue($"{baseKey}OwName.{k}.Key", ref wkValue10);
                        wkValue9 = wkValue10;
                        wkValue11 = "";
                        setting.GetValue($"{baseKey}OwName.{k}.Name", ref wkValue11);
                        lookup2[wkValue9] = wkValue11;
                    }
                    foreach (LiftingHeightResultSum item2 in list)
                    {
                        if (lookup2.ContainsKey(item2.ObjectName))
                        {
                            item2.OverwriteName(lookup2[item2.ObjectName]);
                        }
                    }
                }
                int wkValue17 = 0;
                setting.GetValue($"{baseKey}OwHideCount", ref wkValue17);
                if (wkValue17 > 0)
                {
                    list = list ?? GetResultSum(sumUp: true);
                    Dictionary<string, bool> lookup3 = new Dictionary<string, bool>();
                    for (int l = 0; l < wkValue17; l++)
                    {
                        x = "";
                        setting.GetValue($"{baseKey}OwHide.{l}.Key", ref x);
                        // Only the presence of a key is stored. Any group whose ObjectName is
                        // listed is passed true through SetHide.
                        lookup3[x] = true;
                    }
                    foreach (LiftingHeightResultSum item3 in list)
                    {
                        if (lookup3.ContainsKey(item3.ObjectName))
                        {
                            item3.SetHide(lookup3[item3.ObjectName]);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        public void SaveOldData(string baseKey, SettingsProvider setting)
        {
            Dictionary<string, double> dictionary = new Dictionary<string, double>();
            Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
            Dictionary<string, bool> dictionary3 = new Dictionary<string, bool>();
            // Length and name overrides are read from the grouped sums and written as one entry
            // per object name. A repeated name keeps the last value.
            foreach (LiftingHeightResultSum item in GetResultSum(sumUp: true))
            {
                if (item.IsOverwritedLength())
                {
                    dictionary[item.ObjectName] = item.Length;
                }
                if (item.IsOverwritedName())
                {
                    dictionary2[item.ObjectName] = item.DisplayName;
                }
            }
            // Hidden results are taken from the raw dictionary because GetResultSum leaves hidden
            // items out and would never report them.
            foreach (LiftingHeightResult value in results.Values)
            {
                if (!string.IsNullOrEmpty(value.ObjectName) && value.Hide)
                {
                    dictionary3[value.ObjectName] = true;
                }
            }
            int lengthIndex = 0;
            // Writes the count first and then indexed Key and value pairs, which is the layout
            // ConvertLoadData reads back.
            setting.SetValue<int>($"{baseKey}OwLenCount", dictionary.Count);
            foreach (string key in dictionary.Keys)
            {
                setting.SetValue(string.Format($"{baseKey}OwLen.{{0}}.Key", lengthIndex), key);
                setting.SetValue<double>(string.Format($"{baseKey}OwLen.{{0}}.Len", lengthIndex), dictionary[key]);
                lengthIndex++;
            }
            int nameIndex = 0;
            setting.SetValue<int>($"{baseKey}OwNameCount", dictionary2.Count);
            foreach (string key2 in dictionary2.Keys)
            {
                setting.SetValue(string.Format($"{baseKey}OwName.{{0}}.Key", nameIndex), key2);
                setting.SetValue(string.Format($"{baseKey}OwName.{{0}}.Name", nameIndex), dictionary2[key2]);
                nameIndex++;
            }
            int hideIndex = 0;
            setting.SetValue<int>($"{baseKey}OwHideCount", dictionary3.Count);
            foreach (string key3 in dictionary3.Keys)
            {
                // Every entry in this dictionary is true, so the number of keys written matches
                // the count saved above.
                if (dictionary3[key3])
                {
                    setting.SetValue(string.Format($"{baseKey}OwHide.{{0}}.Key", hideIndex), key3);
                    hideIndex++;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// データファイルへ保存する
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string baseKey, SettingsProvider setting)
        {
            int i, j, k;
            string wkValue1 = this.name;
            setting.SetValue($"{baseKey}Name", wkValue1);
            uint wkValue2 = this.externalID;
            setting.SetValue<uint>($"{baseKey}ExternalID", wkValue2);
            int wkValue3 = this.ids.Count;
            setting.SetValue<int>($"{baseKey}IdsCount", wkValue3);
            for (j = 0; j < this.ids.Count; ++j)
            {
                uint wkValue4 = this.ids[j];
                setting.SetValue<uint>(string.Format($"{baseKey}Ids.{{0}}", j), wkValue4);
            }
            int wkValue5 = this.singleIds.Count;
            setting.SetValue<int>($"{baseKey}SIdsCount", wkValue5);
            for (i = 0; i < this.singleIds.Count; ++i)
            {
                uint wkValue6 = this.singleIds[i];
                setting.SetValue<uint>(string.Format($"{baseKey}SIds.{{0}}", i), wkValue6);
            }
            double wkValue7 = this.flowVolume;
            setting.SetValue<double>($"{baseKey}FlowVolume", wkValue7);
            double wkValue8 = this.velocity;
            setting.SetValue<double>($"{baseKey}Velocity", wkValue8);
            // When there is no PartsID, the key is not written. Load then reads its default empty
            // string and sets the field to null.
            if (this.pipePartsID != null)
            {
                string wkValue9 = this.pipePartsID.FullID;
                setting.SetValue($"{baseKey}PartsID", wkValue9);
            }

            // The kind is stored as its integer value, so the enum numbers above are the values
            // that end up in the data.
            int wkValue10 = (int)this.pipeKind;
            setting.SetValue<int>($"{baseKey}Kind", wkValue10);
            double wkValue12 = this.pressureLossUnit;
            setting.SetValue<double>($"{baseKey}LossUnit", wkValue12);
            bool wkValue14 = this.overwritedPressureLossUnit;
            setting.SetValue<bool>($"{baseKey}OWLossUnitFlag", wkValue14);
            double wkValue15 = this.overwritePressureLossUnit;
            setting.SetValue<double>($"{baseKey}OWLossUnit", wkValue15);
            k = 0;
            int wkValue16 = this.results.Count;
            setting.SetValue<int>($"{baseKey}ResCount", wkValue16);
            // The results are written in dictionary order. k advances only when item.Save returns
            // true, so the saved entries are numbered without gaps.
            foreach (var item in this.results.Values)
            {
                if (item.Save(string.Format($"{baseKey}Result.{{0}}.", k), setting))
                {
                    ++k;
                }
            }
            bool wkValue17 = this.displayRubber;
            setting.SetValue<bool>($"{baseKey}DispRubber", wkValue17);
            bool wkValue18 = this.panelCollapse;
            setting.SetValue<bool>($"{baseKey}PanelCollapse", wkValue18);
            double wkValue19 = this.pipeSize;
            setting.SetValue<double>($"{baseKey}Size", wkValue19);
            bool wkValue20 = this.unfixedSize;
            setting.SetValue<bool>($"{baseKey}UnfixedSize", wkValue20);
            bool wkValue21 = this.connectedBefore;
            setting.SetValue<bool>($"{baseKey}Before", wkValue21);
            bool wkValue22 = this.connectedNext;
            setting.SetValue<bool>($"{baseKey}Next", wkValue22);
            String wkValue23 = this.pipeName;
            setting.SetValue($"{baseKey}PipeName", wkValue23);

            // The old-format override keys are written next to the current ones, in the layout
            // ConvertLoadData reads. Save itself always returns true.
            SaveOldData(baseKey, setting);
            return true;
        }

        /// <summary>該当の結果が含まれている</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint id)
        {
            // Only the id list is checked. An id can be present here even when the results
            // dictionary has no entry for it.
            bool res = this.ids.Contains(id);
            GC.KeepAlive(this);
            return res;
        }
        #endregion データコピー

    }
}
