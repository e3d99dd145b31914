/*
 * Models one named static-pressure calculation. It holds an ordered list of duct intervals,
 * optional suction and discharge diffuser data, a list of machine data kept at five or more
 * entries, and an allowance factor. Each interval's name comes from its position through
 * LiftingHeightInterval.NumberToAlphabet, so any change of order has to be followed by renaming.
 * Up and Down move a whole block of intervals that are linked by their
 * ConnectedBefore/ConnectedNext flags past the neighbouring block. Totals add up interval losses
 * plus diffuser and machine drag, then scale the sum by the allowance. Load and Save use one key
 * layout under a base-key prefix, and Copy/Clone build deep copies through each element's Copy.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 静圧計算セットクラス
    /// </summary>
    public class StaticPressureSet
    {
        string name;
        /// <summary>
        /// Order matters here: index i is the basis of interval i's name and of the boundary
        /// numbering used by GetIntervalPoint.
        /// </summary>
        List<StaticPressureInterval> staticPressureIntervals = new List<StaticPressureInterval>();   //静圧計算結果
        /// <summary>
        /// Null after construction; Load always creates it. Save and the pressure total skip it
        /// while it is null.
        /// </summary>
        CalcMachineData diffuserIn;                   //吸い込み
        CalcMachineData diffuserOut;                  //吐き出し
        /// <summary>
        /// The constructor and Load pad this to at least five entries, but Copy takes the source's
        /// count as it is.
        /// </summary>
        List<CalcMachineData> machineDatas = new List<CalcMachineData>();     //機器
        /// <summary>
        /// Multiplier applied to the whole loss sum in GetAllPressureIncludeCoefficients; 1.1 means
        /// a 10% margin.
        /// </summary>
        double allowance;                 //余裕率

        /// <summary>
        /// These three panel-state fields are copied by Copy and CopyNoIntervals, but Save and Load
        /// do not persist them.
        /// </summary>
        public int PanelScrollHeight;                 // パネルのスクロール行数
        public int CurrentPanelNo;                    // 表示中のパネルの番号
        public int CurrentPanelSelectedRowNo;         // 表示中のパネルのEditModeの行情報



        public StaticPressureSet()
        {
            staticPressureIntervals = new List<StaticPressureInterval>();
            machineDatas = new List<CalcMachineData>();
            // Starts with five blank machine slots, the same minimum that Load restores.
            for (int i = 0; i < 5; i++)
            {
                machineDatas.Add(new CalcMachineData());
            }
            allowance = 1.1;

            PanelScrollHeight = 0;
            // -1 is not a valid panel index, so no panel counts as current at first.
            CurrentPanelNo = -1;
            CurrentPanelSelectedRowNo = 0;
        }

        public string Name { get => name; set => name = value; }
        public int IntervalCount => staticPressureIntervals.Count;
        /// <summary>
        /// Indexes the list directly, so an out-of-range number throws instead of returning null as
        /// the machine indexer does.
        /// </summary>
        public StaticPressureInterval get_Interval(int no) => staticPressureIntervals[no];
        public CalcMachineData DiffuserIn { get => diffuserIn; set => diffuserIn = value; }
        public CalcMachineData DiffuserOut { get => diffuserOut; set => diffuserOut = value; }
        public int MachineCount => machineDatas.Count;
        /// <summary>
        /// Goes through the indexer, so an out-of-range number gives null rather than an exception.
        /// </summary>
        public CalcMachineData get_Machine(int no) { return this[no]; }

        /// <summary>
        /// Returns null outside 0..Count-1; with five machines, this[5] and this[-1] both give
        /// null.
        /// </summary>
        public CalcMachineData this[int no] => (no > -1 && no < machineDatas.Count) ? machineDatas[no] : null;    //read only!!
        public double Allowance { get => allowance; set => allowance = value; }

        /// <summary>
        /// Compares in this order: name, each diffuser, intervals, machines, then allowance. A
        /// diffuser is compared only when both sides have one, so a null on either side is treated
        /// as matching.
        /// </summary>
        public override bool Equals(object obj)
        {
            StaticPressureSet set = obj as StaticPressureSet;
            if (set == null)
                return false;

            if (name != set.name)
            {
                return false;
            }

            if (diffuserIn != null && set.diffuserIn != null)
            {
                if (!diffuserIn.Equals(set.diffuserIn))
                {
                    return false;
                }
            }

            if (diffuserOut != null && set.diffuserOut != null)
            {
                if (!diffuserOut.Equals(set.diffuserOut))
                {
                    return false;
                }
            }

            {
                // Interval lists must have the same length and be equal index by index, so the
                // same intervals in a different order are not equal.
                int count = set.staticPressureIntervals.Count;
                if (staticPressureIntervals.Count != count)
                {
                    return false;
                }

                for (int i = 0; i < staticPressureIntervals.Count; i++)
                {
                    if (!staticPressureIntervals[i].Equals(set.staticPressureIntervals[i]))
                    {
                        return false;
                    }
                }
            }

            {
                // Machine lists are checked the same way: equal count, then element by element in
                // order.
                int count = set.machineDatas.Count;
                if (machineDatas.Count != count)
                {
                    return false;
                }

                for (int i = 0; i < machineDatas.Count; i++)
                {
                    if (!machineDatas[i].Equals(set.machineDatas[i]))
                    {
                        return false;
                    }
                }
            }

            // Exact double comparison, so 1.1 and a value computed to nearly 1.1 differ.
            if (allowance != set.allowance)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 区間計算を追加する
        /// </summary>
        /// <param name="interval">区間計算</param>
        public void Add(StaticPressureInterval interval)
        {
            // The name is built from the new count. Adding a third interval makes Count 3, so its
            // name is NumberToAlphabet(2)～NumberToAlphabet(3).
            staticPressureIntervals.Add(interval);
            interval.Name = string.Format("{0}～{1}", LiftingHeightInterval.NumberToAlphabet(staticPressureIntervals.Count - 1), LiftingHeightInterval.NumberToAlphabet(staticPressureIntervals.Count));
        }

        /// <summary>
        /// 区間計算を挿入する
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="interval">区間計算</param>
        public void Insert(int index, StaticPressureInterval interval)
        {
            // An index at or past the end becomes an append through Add, which names only the new
            // interval.
            if (index >= staticPressureIntervals.Count)
            {
                Add(interval);
            }
            else
            {
                staticPressureIntervals.Insert(index, interval);
                // Every interval from index onward has shifted by one, so all of them are renamed.
                // Inserting at 1 into three intervals renames indices 1 to 3.
                for (int i = index; i < staticPressureIntervals.Count; i++)
                {
                    staticPressureIntervals[i].Name = string.Format("{0}～{1}", LiftingHeightInterval.NumberToAlphabet(i), LiftingHeightInterval.NumberToAlphabet(i + 1));
                }
            }
        }

        /// <summary>
        /// 区間計算を削除する
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveAt(int index)
        {
            // Later intervals keep their old names; UpdateIntervalNames renumbers them from their
            // positions.
            staticPressureIntervals.RemoveAt(index);
        }

        /// <summary>
        /// 区間計算を削除する
        /// </summary>
        /// <param name="name">区間名</param>
        public void Remove(string name)
        {
            // Removes only the first interval with a matching name and does nothing if none
            // matches. Names are not renumbered.
            for (int i = 0; i < staticPressureIntervals.Count; i++)
            {
                if (staticPressureIntervals[i].Name == name)
                {
                    staticPressureIntervals.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 区間名を更新する
        /// </summary>
        public void UpdateIntervalNames()
        {
            // Interval i gets NumberToAlphabet(i)～NumberToAlphabet(i+1), so adjacent names share
            // their boundary letter.
            for (int i = 0; i < staticPressureIntervals.Count; i++)
            {
                staticPressureIntervals[i].Name = string.Format("{0}～{1}", LiftingHeightInterval.NumberToAlphabet(i), LiftingHeightInterval.NumberToAlphabet(i + 1));
            }
        }

        /// <summary>
        /// 指定インデックスの区間計算の開始点と終了点を返す
        /// </summary>
        /// <param name="no">区間計算のインデックス</param>
        /// <param name="pointList">区間点のリスト</param>
        /// <returns>正常終了：true、異常終了：false</returns>
        public bool GetIntervalPoint(int no, List<IntervalPoint> pointList)
        {
            // The list is cleared first, so a false result leaves it empty. Here no numbers
            // boundary points rather than intervals: 0 is the start of the first interval, Count
            // is the end of the last, and each value in between is the joint between interval no-1
            // and interval no.
            pointList.Clear();

            // The valid range is 0..Count inclusive. With three intervals, no=3 is accepted and
            // reads the end point of interval 2.
            if (staticPressureIntervals.Count > 0 && no >= 0 && no <= staticPressureIntervals.Count)
            {
                //最初と最後の場合
                if (no == 0)
                {
                    // First boundary: only interval 0's start point. The result is whatever
                    // GetStartPoint reports.
                    uint id = 0;
                    Point point = new Point();
                    bool ret = staticPressureIntervals[0].GetStartPoint(ref point, ref id);
                    if (ret)
                    {
                        IntervalPoint intervalPoint = new IntervalPoint();
                        intervalPoint.ExternalID = staticPressureIntervals[0].ExternalID;
                        intervalPoint.ID = id;
                        intervalPoint.Point = point;
                        pointList.Add(intervalPoint);
                    }
                    return ret;
                }
                else if (no == staticPressureIntervals.Count)
                {
                    // Last boundary: only the last interval's end point.
                    uint id = 0;
                    Point point = new Point();
                    bool ret = staticPressureIntervals[no - 1].GetEndPoint(ref point, ref id);
                    if (ret)
                    {
                        IntervalPoint intervalPoint = new IntervalPoint();
                        intervalPoint.ExternalID = staticPressureIntervals[no - 1].ExternalID;
                        intervalPoint.ID = id;
                        intervalPoint.Point = point;
                        pointList.Add(intervalPoint);
                    }
                    return ret;
                }

                //中間の場合
                uint backid = 0;
                Point backpt = new Point();
                uint curid = 0;
                Point curpt = new Point();
                //現在の区間開始
                bool cur = staticPressureIntervals[no].GetStartPoint(ref curpt, ref curid);
                //前の区間終了
                bool back = staticPressureIntervals[no - 1].GetEndPoint(ref backpt, ref backid);
                // When both points exist, DisplayRubber decides. If both intervals display, the
                // list gets the current start plus the previous end, or just the current start
                // when IsNear finds they coincide. If only the previous interval displays, the
                // list gets its end. Otherwise it gets the current start.
                if (cur)
                {
                    if (back)
                    {
                        IntervalPoint curIntervalPoint = new IntervalPoint();
                        curIntervalPoint.ExternalID = staticPressureIntervals[no].ExternalID;
                        curIntervalPoint.ID = curid;
                        curIntervalPoint.Point = curpt;

                        IntervalPoint backIntervalPoint = new IntervalPoint();
                        backIntervalPoint.ExternalID = staticPressureIntervals[no - 1].ExternalID;
                        backIntervalPoint.ID = backid;
                        backIntervalPoint.Point = backpt;

                        //区間の連続
                        if (staticPressureIntervals[no].DisplayRubber && staticPressureIntervals[no - 1].DisplayRubber)
                        {
                            //前と現在が等しい場合は現在だけを選択
                            if (curpt.IsNear(backpt))
                            {
                                pointList.Add(curIntervalPoint);
                            }
                            else
                            {
                                pointList.Add(curIntervalPoint);
                                pointList.Add(backIntervalPoint);
                            }
                        }
                        else if (staticPressureIntervals[no - 1].DisplayRubber)
                        {
                            pointList.Add(backIntervalPoint);
                        }
                        else
                        {
                            pointList.Add(curIntervalPoint);
                        }

                        return true;
                    }
                    else
                    {
                        // The previous end is missing, so only the current start is returned.
                        IntervalPoint intervalPoint = new IntervalPoint();
                        intervalPoint.ExternalID = staticPressureIntervals[no].ExternalID;
                        intervalPoint.ID = curid;
                        intervalPoint.Point = curpt;
                        pointList.Add(intervalPoint);
                        return true;
                    }
                }
                else
                {
                    //区間始点が存在しない＝静圧計算に関しては区間の始点は必ず存在する
                    //停止区間に移行して終了はありえない
                    if (back)
                    {
                        // The current start is missing but the previous end exists, so that end
                        // point is used.
                        IntervalPoint intervalPoint = new IntervalPoint();
                        intervalPoint.ExternalID = staticPressureIntervals[no - 1].ExternalID;
                        intervalPoint.ID = backid;
                        intervalPoint.Point = backpt;

                        pointList.Add(intervalPoint);
                        return true;
                    }
                    else
                    {
                        // Neither point was found, yet one entry is still added and true is
                        // returned. It carries whatever GetStartPoint left in curid and curpt,
                        // which start as 0 and a new Point.
                        IntervalPoint intervalPoint = new IntervalPoint();
                        intervalPoint.ExternalID = staticPressureIntervals[no].ExternalID;
                        intervalPoint.ID = curid;
                        intervalPoint.Point = curpt;
                        pointList.Add(intervalPoint);
                        return true;
                    }
                }
            }
            // Reached for an empty set, a negative no or one above the count; pointList is left empty.
            return false;
        }

        /// <summary>
        /// 全圧損を取得する
        /// </summary>
        /// <returns>全圧損</returns>
        public double GetAllPressure()
        {
            // Sum of each interval's own loss; an empty set gives 0.
            double all = 0;
            foreach (var interval in staticPressureIntervals)
            {
                all += interval.GetAllPressure();
            }
            return all;
        }

        /// <summary>
        /// 吸込吐出し部を含んだ全圧損を取得する
        /// </summary>
        /// <returns></returns>
        public double GetAllPressureIncludeCoefficients()
        {
            // Diffuser drag is added only when the diffuser exists and is not IsEmpty. Machine
            // drag is added for every entry, blank ones included. Example: intervals 100,
            // diffusers 10 and 5, machines 20, allowance 1.1 gives (100+20+15)×1.1 = 148.5.
            double all = 0;
            if (diffuserIn != null)
            {
                if (!diffuserIn.IsEmpty())
                {
                    all += diffuserIn.Drag;
                }
            }
            if (diffuserOut != null)
            {
                if (!diffuserOut.IsEmpty())
                {
                    all += diffuserOut.Drag;
                }
            }
            double machine = 0;
            foreach (var md in machineDatas)
            {
                machine += md.Drag;
            }

            var ps = GetAllPressure();
            var res = ps + machine + all;
            return allowance * res;
        }

        /// <summary>
        ///　ダクトの総長を求める
        /// </summary>
        /// <returns></returns>
        public double GetTotalLength()
        {
            // Adds up the Length of every result in every interval, in list order; no intervals
            // gives 0.0.
            double totalLength = 0.0;

            foreach (var interval in staticPressureIntervals)
            {
                foreach (var res in interval.GetAllResultList())
                {
                    totalLength += res.Length;
                }
            }

            return totalLength;
        }

        /// <summary>
        /// 最大過ぎ去り速度
        /// </summary>
        /// <param name="intervalIndex"></param>
        /// <returns></returns>
        public double GetMaxFlowSpeed(ref int intervalIndex)
        {
            // If no result has a velocity above 0, the method returns 0.0 and leaves intervalIndex
            // at -1.
            intervalIndex = -1;
            double maxVelocity = 0.0;

            for (int i = 0; i < staticPressureIntervals.Count; i++)
            {
                // Results maps keys to collections of results, and every result in every interval
                // is scanned.
                foreach (var resultDic in staticPressureIntervals[i].Results.Values)
                {
                    foreach (StaticPressureResult res in resultDic)
                    {
                        // The strict comparison means that on a tie the earliest interval found
                        // keeps the index.
                        if (maxVelocity < res.Velocity)
                        {
                            maxVelocity = res.Velocity;
                            intervalIndex = i;
                        }
                    }
                }
            }

            return maxVelocity;
        }



        /// <summary>
        /// 上に移動
        /// </summary>
        /// <param name="interval"></param>
        public int Up(StaticPressureInterval interval)
        {
            // Returns -1 when the interval is not in the list, and 0 without moving anything when
            // it is already first.
            int index = staticPressureIntervals.IndexOf(interval);
            if (index < 0)
                return -1;

            if (index == 0)
                return 0;

            //接続チェック
            int startIndex = index;
            // Walks back while ConnectedBefore is set to find where the linked block starts. It
            // can step to -1; the clamp below fixes that.
            while (true)
            {
                if (staticPressureIntervals[startIndex].ConnectedBefore)
                {
                    startIndex--;
                    if (startIndex < 0)
                        break;
                }
                else
                {
                    break;
                }
            }

            //接続チェック
            int endIndex = index;
            if (index < staticPressureIntervals.Count)
            {
                while (true)
                {
                    // Walks forward while ConnectedNext is set to find where the block ends. It
                    // can reach Count; the clamp below pulls it back.
                    if (staticPressureIntervals[endIndex].ConnectedNext)
                    {
                        endIndex++;
                        if (endIndex >= staticPressureIntervals.Count)
                            break;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            startIndex = startIndex >= 0 ? startIndex : 0;
            if (endIndex >= staticPressureIntervals.Count)
                endIndex = staticPressureIntervals.Count - 1;

            //インターバル確定し削除
            List<StaticPressureInterval> removeIntervals = new List<StaticPressureInterval>();
            // Removes the block one element at a time from startIndex, because each removal shifts
            // the next member into that slot. removeIntervals keeps the original order.
            if (startIndex <= endIndex)
            {
                int rcount = endIndex - startIndex + 1;
                for (int i = rcount; i > 0; i--)
                {
                    removeIntervals.Add(staticPressureIntervals[startIndex]);
                    staticPressureIntervals.RemoveAt(startIndex);
                }
            }

            //上の有効なインデックスを検索
            startIndex = startIndex - 1;
            // After the removal, startIndex-1 is the last interval above the block. This walks
            // back to the start of that interval's own linked block, which is the new insertion
            // point.
            if (startIndex >= 0)
            {
                while (true)
                {
                    if (staticPressureIntervals[startIndex].ConnectedBefore)
                    {
                        startIndex--;
                    }
                    else
                    {
                        break;
                    }

                    if (startIndex < 0)
                        break;
                }
            }

            if (startIndex < 0)
                startIndex = 0;

            // Reinserts the block in order at the new position. Example with four unlinked
            // intervals except interval 2 having ConnectedBefore: moving interval 2 lifts block
            // [1,2], then reinserts it at 0, giving old 1, old 2, old 0, old 3.
            foreach (var rIntv in removeIntervals)
            {
                Insert(startIndex, rIntv);
                startIndex++;
            }

            //名前更新
            UpdateIntervalNames();

            // Returns the moved interval's new index (1 in the example above), not the index where
            // the block starts.
            return staticPressureIntervals.IndexOf(interval);
        }

        public int Down(StaticPressureInterval interval)
        {
            // Returns -1 when the interval is not found, and its index unchanged when it is
            // already last.
            int index = staticPressureIntervals.IndexOf(interval);
            if (index < 0)
                return -1;

            if (index == staticPressureIntervals.Count - 1)
                //一番したなので移動しない
                return index;

            //接続チェック
            int startIndex = index;
            while (true)
            {
                if (staticPressureIntervals[startIndex].ConnectedBefore)
                {
                    startIndex--;
                    if (startIndex < 0)
                        break;
                }
                else
                {
                    break;
                }
            }

            //接続チェック
            int endIndex = index;
            if (index < staticPressureIntervals.Count)
            {
                while (true)
                {
                    if (staticPressureIntervals[endIndex].ConnectedNext)
                    {
                        endIndex++;
                        if (endIndex >= staticPressureIntervals.Count)
                            break;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // If the linked block already reaches the end of the list, nothing moves.
            if (endIndex == staticPressureIntervals.Count - 1)
                //一連の区間の一番したなので移動しない
                return index;

            startIndex = startIndex >= 0 ? startIndex : 0;
            if (endIndex >= staticPressureIntervals.Count)
                endIndex = staticPressureIntervals.Count - 1;

            //インターバル確定し削除
            List<StaticPressureInterval> removeIntervals = new List<StaticPressureInterval>();
            // Same removal as in Up: the block leaves from startIndex in its original order.
            if (startIndex <= endIndex)
            {
                int rcount = endIndex - startIndex + 1;
                for (int i = rcount; i > 0; i--)
                {
                    removeIntervals.Add(staticPressureIntervals[startIndex]);
                    staticPressureIntervals.RemoveAt(startIndex);
                }
            }

            //下の有効なインデックスを検索
            if (startIndex < staticPressureIntervals.Count)
            {
                // startIndex now points at the interval that followed the block. This walks
                // forward while ConnectedNext is set, to the end of that following block.
                while (true)
                {
                    if (staticPressureIntervals[startIndex].ConnectedNext)
                    {
                        startIndex++;
                    }
                    else
                    {
                        break;
                    }

                    if (startIndex >= staticPressureIntervals.Count)
                        break;
                }
            }

            // The block goes in just after the following block. Example with four unlinked
            // intervals: moving 1 leaves [0,2,3], the following block is old 2 at index 1, so the
            // block is inserted at 2, giving 0, 2, 1, 3.
            startIndex = startIndex + 1;

            // At the end of the list the block is appended as a whole. Names are fixed by the
            // UpdateIntervalNames call below.
            if (startIndex >= staticPressureIntervals.Count)
            {
                staticPressureIntervals.AddRange(removeIntervals);
            }
            else
            {
                foreach (var rIntv in removeIntervals)
                {
                    Insert(startIndex, rIntv);
                    startIndex++;
                }
            }


            //名前更新
            UpdateIntervalNames();

            return staticPressureIntervals.IndexOf(interval);
        }

        /// <summary>
        /// クリアする
        /// </summary>
        public void Clear()
        {
            // Removes only the intervals; name, diffusers, machines, allowance and panel state
            // stay as they are.
            staticPressureIntervals.Clear();
        }

        /// <summary>
        /// クローンを生成する
        /// </summary>
        /// <returns>クローン</returns>
        public StaticPressureSet Clone()
        {
            // The new set starts with five blank machines, and Copy then replaces them with copies
            // of this set's machines.
            StaticPressureSet state = new StaticPressureSet();
            state.Copy(this);
            return state;
        }

        /// <summary>
        /// コピーを実行する
        /// </summary>
        /// <param name="source">コピー</param>
        public void Copy(StaticPressureSet source)
        {
            // A null source leaves this set unchanged.
            if (source != null)
            {
                name = source.name;
                // Cleared first so that a source with no diffuser leaves none here, instead of
                // keeping the old one.
                diffuserIn = null;
                if (source.diffuserIn != null)
                {
                    var tmp = source.diffuserIn;
                    var dif = new CalcMachineData();
                    dif.Copy(tmp);
                    diffuserIn = dif;
                }
                diffuserOut = null;
                if (source.diffuserOut != null)
                {
                    var tmp = source.diffuserOut;
                    var dif = new CalcMachineData();
                    dif.Copy(tmp);
                    diffuserOut = dif;
                }

                // Each interval is rebuilt through its own Copy, so the two sets do not share
                // interval objects.
                staticPressureIntervals.Clear();
                for (int i = 0; i < source.staticPressureIntervals.Count; i++)
                {
                    var tmp = source.staticPressureIntervals[i];
                    StaticPressureInterval interval = new StaticPressureInterval();
                    interval.Copy(tmp);
                    staticPressureIntervals.Add(interval);
                }

                // The machine list is replaced entirely, so its count follows the source and is
                // not padded to five.
                machineDatas.Clear();
                for (int i = 0; i < source.machineDatas.Count; i++)
                {
                    var tmp = source.machineDatas[i];
                    var machine = new CalcMachineData();
                    machine.Copy(tmp);
                    machineDatas.Add(machine);
                }

                allowance = source.allowance;

                PanelScrollHeight = source.PanelScrollHeight;
                CurrentPanelNo = source.CurrentPanelNo;
                CurrentPanelSelectedRowNo = source.CurrentPanelSelectedRowNo;

            }
        }

        /// <summary>
        /// 区間を除くコピーを実行する
        /// </summary>
        /// <param name="source">コピー</param>
        public void CopyNoIntervals(StaticPressureSet source)
        {
            // Same as Copy but leaves this set's own intervals untouched.
            if (source != null)
            {
                name = source.name;
                diffuserIn = null;
                if (source.diffuserIn != null)
                {
                    var tmp = source.diffuserIn;
                    var dif = new CalcMachineData();
                    dif.Copy(tmp);
                    diffuserIn = dif;
                }
                diffuserOut = null;
                if (source.diffuserOut != null)
                {
                    var tmp = source.diffuserOut;
                    var dif = new CalcMachineData();
                    dif.Copy(tmp);
                    diffuserOut = dif;
                }

                machineDatas.Clear();
                for (int i = 0; i < source.machineDatas.Count; i++)
                {
                    var tmp = source.machineDatas[i];
                    var machine = new CalcMachineData();
                    machine.Copy(tmp);
                    machineDatas.Add(machine);
                }

                allowance = source.allowance;

                PanelScrollHeight = source.PanelScrollHeight;
                CurrentPanelNo = source.CurrentPanelNo;
                CurrentPanelSelectedRowNo = source.CurrentPanelSelectedRowNo;

            }
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        /// <param name="baseKey">キーベース</param>
        /// <param name="setting">設定</param>
        /// <param name="version">バージョン</param>
        /// <returns>正常終了：true、異常終了：false</returns>
        public bool Load(string baseKey, SettingsProvider setting, int version)
        {
            // The name is read first. A null or empty name returns false after name has already
            // been overwritten, with every other field unchanged.
            string n = "";
            setting.GetValue(baseKey + "Name", ref n);
            name = n;
            if (System.String.IsNullOrEmpty(n))
                return false;
            staticPressureIntervals.Clear();
            int interval_count = 0;
            setting.GetValue(baseKey + "IntervalCount", ref interval_count);
            for (int i = 0; i < interval_count; i++)
            {
                StaticPressureInterval interval = new StaticPressureInterval();
                // Keys look like baseKey + "Intv.0.". An interval whose Load fails is skipped, so
                // the list can be shorter than IntervalCount and later intervals move up.
                if (interval.Load(String.Format(baseKey + "Intv.{0}.", i), setting, version))
                {
                    staticPressureIntervals.Add(interval);
                }
            }
            // Both diffusers are always created, even if nothing is stored for them; the result of
            // their Load is not used.
            diffuserIn = new CalcMachineData();
            diffuserIn.Load(baseKey + "DiffIn.", setting, version);
            diffuserOut = new CalcMachineData();
            diffuserOut.Load(baseKey + "DiffOut.", setting, version);
            machineDatas.Clear();
            int machine_count = 0;
            setting.GetValue(baseKey + "MachineCount", ref machine_count);
            for (int i = 0; i < machine_count; i++)
            {
                CalcMachineData machine = new CalcMachineData();
                // Machines that fail to load are skipped in the same way as intervals.
                if (machine.Load(String.Format(baseKey + "Machine.{0}.", i), setting, version))
                {
                    machineDatas.Add(machine);
                }
            }
            // Pads back to five machines whatever the stored count was.
            for (; machineDatas.Count < 5; )
            {
                machineDatas.Add(new CalcMachineData());
            }
            // 1.1 stays as the allowance if GetValue does not write to allow.
            double allow = 1.1;
            setting.GetValue(baseKey + "Allow", ref allow);
            allowance = allow;
            return true;
        }

        /// <summary>
        /// 書き込む
        /// </summary>
        /// <param name="baseKey">キーベース</param>
        /// <param name="setting">設定</param>
        /// <returns>常にtrue</returns>
        public bool Save(string baseKey, SettingsProvider setting)
        {
            // Writes the same keys that Load reads. Null diffusers are skipped, so a later Load
            // finds nothing under those keys.
            setting.SetValue(baseKey + "Name", name);
            if (diffuserIn != null)
            {
                diffuserIn.Save(baseKey + "DiffIn.", setting);
            }
            if (diffuserOut != null)
            {
                diffuserOut.Save(baseKey + "DiffOut.", setting);
            }
            // Each count is written before its elements so that Load knows how many indexed
            // prefixes to try.
            int scount = staticPressureIntervals.Count;
            setting.SetValue(baseKey + "IntervalCount", scount);
            for (int i = 0; i < scount; i++)
            {
                staticPressureIntervals[i].Save(String.Format(baseKey + "Intv.{0}.", i), setting);
            }
            int mcount = machineDatas.Count;
            setting.SetValue(baseKey + "MachineCount", mcount);
            for (int i = 0; i < mcount; i++)
            {
                machineDatas[i].Save(String.Format(baseKey + "Machine.{0}.", i), setting);
            }
            double allow = allowance;
            setting.SetValue(baseKey + "Allow", allow);
            return true;
        }

        /// <summary>
        /// Returns the raw name, which is null until it is set.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// 保存されていない計算結果に関して、回答が得られないとき保存済みのデータを利用するためにデータを同期する 
        /// </summary>
        /// <param name="setBak"></param>
        public void KeepUserInput(StaticPressureSet setBak)
        {
            // Indexes every result by its ID: this set's results go into saveResult and setBak's
            // into curResult. If two intervals hold the same ID, the later interval's result wins.
            Dictionary<uint, StaticPressureResults> saveResult = new Dictionary<uint, StaticPressureResults>();
            Dictionary<uint, StaticPressureResults> curResult = new Dictionary<uint, StaticPressureResults>();

            for (int i = 0; i < this.IntervalCount; i++)
            {
                var iv = staticPressureIntervals[i];
                foreach (var id in iv.Results.Keys)
                {
                    var iv2 = staticPressureIntervals[i];
                    saveResult[id] = iv2.Results[id];
                }
            }

            for (int i = 0; i < setBak.IntervalCount; i++)
            {
                var iv = setBak.staticPressureIntervals[i];
                foreach (var id in iv.Results.Keys)
                {
                    var iv2 = setBak.staticPressureIntervals[i];
                    curResult[id] = iv2.Results[id];
                }
            }

            // Only IDs present in both sets are merged: the result in this set receives setBak's
            // result through KeepUserInput. IDs found on just one side are ignored.
            foreach (var key in curResult.Keys)
            {
                if (saveResult.ContainsKey(key))
                {
                    saveResult[key].KeepUserInput(curResult[key]);
                }
            }

        }
    }
}
