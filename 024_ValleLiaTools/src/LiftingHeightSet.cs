/*
 * Holds one named lift-height setup: an ordered list of height intervals, a list of machine data,
 * and an allowance and temperature used in the pressure calculation. Intervals are added,
 * inserted, removed, reordered by connected block and renamed from their list position, and their
 * lengths, drags and velocities are summed or scanned to give set-wide figures. The whole set can
 * be compared, deep-copied element by element, or written to and read back from a SettingsProvider
 * under keys built from one base key. Three public panel fields carry screen state: Copy brings
 * them across, but Equals ignores them.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
/*
 * 揚程システムクラス
 * 
 * 程設定一式を保管
 * 設定を複製する場合はCloneを使用
 */
{
    /// <summary>
    /// Interval order matters throughout: names, boundary points, the Up/Down block moves and the
    /// saved key indices all follow list position, so code that reorders the list directly should
    /// call UpdateIntervalNames afterwards.
    /// </summary>
    public class LiftingHeightSet
    {
        //名称：高さを保管した施工図の通称名
        string name;
        //施工スパン設定
        List<LiftingHeightInterval> liftingHeightIntervals;
        //施工する機種をlistで管理する
        List<CalcMachineData> machineDatas;
        //許容コンクリート圧力計算用の餘裕率
        double allowance;
        //許容コンクリート圧力計算用のコンクリート温度
        double temperature;

        //🌟揚程システムパネルの画面制御
        // 現途でのパネル対象（LiftingHeigntIntervalだけ影響）
        public int PanelScrollHeight;
        // 現在のパネル番号
        public int CurrentPanelNo;
        // 選択してる行番号
        public int CurrentPanelSelectedRowNo;

        //高さ設定クラス
        public LiftingHeightSet()
        {
            // A new set starts with no intervals but five default CalcMachineData entries, an
            // allowance of 1.1 and a temperature of 20.0; CurrentPanelNo starts at -1 while the
            // other panel fields start at 0.
            liftingHeightIntervals = new List<LiftingHeightInterval>();
            machineDatas = new List<CalcMachineData>();
            for (int i = 0; i < 5; i++)
            {
                machineDatas.Add(new CalcMachineData());
            }
            allowance = 1.1;
            temperature = 20.0;

            //揚程パネルの制御
            PanelScrollHeight = 0;
            CurrentPanelNo = -1;
            CurrentPanelSelectedRowNo = 0;
        }

        //名称プロパティ
        public string Name { get { return name; } set { name = value; } }
        //高さ設定数プロパティ
        public int IntervalCount { get { return liftingHeightIntervals.Count; } }
        //高さ設定[no]プロパティ
        public LiftingHeightInterval get_Interval(int no)
        {
            if ((no > -1) && (no < liftingHeightIntervals.Count))
            {
                return liftingHeightIntervals[no];
            }
            return null;
        }
        //施工機種設定数プロパティ
        public int MachineCount { get { return machineDatas.Count; } }
        //施工機種設定[no]プロパティ
        public CalcMachineData get_Machine(int no) { return this[no]; }

        public CalcMachineData this[int no]
        {
            get
            {
                if ((no > -1) && (no < machineDatas.Count))
                {
                    return machineDatas[no];
                }
                return null;
            }
        }
        //餘裕率プロパティ
        public double Allowance { get { return allowance; } set { allowance = value; } }
        //温度プロパティ
        public double Temperature { get { return temperature; } set { temperature = value; } }

        //自身(obj)とthisを比較する。同番が来たらtrueを返す。
        // Listもチェックしているので、LiftingHeightResultの比較に注意すること。
        public override bool Equals(object obj)
        {
            // The two sets are equal only when the name matches, both lists have the same length
            // and matching elements in the same order, and allowance and temperature match
            // exactly; the three panel fields play no part.
            LiftingHeightSet tar = obj as LiftingHeightSet;
            if (tar == null) return false;

            //名称
            if (name != tar.name) return false;

            //高さ設定名がListであるため、個数と１個ずつ比較する。
            //①最初に高さ設定名リストの長さを比較
            int tarIntervalCount = tar.liftingHeightIntervals.Count;
            if (liftingHeightIntervals.Count != tarIntervalCount)
            {
                return false;
            }
            //②リストの長さが同じときは、Listを比較する
            for (int i = 0; i < liftingHeightIntervals.Count; i++)
            {
                if (!liftingHeightIntervals[i].Equals(tar.liftingHeightIntervals[i])) return false;
            }

            //機種設定リストの個数を比較
            int tarMachineCount = tar.machineDatas.Count;
            if(machineDatas.Count != tarMachineCount)
            {
                return false;
            }
            //②リストの長さが同じときは、Listを比較する
            for (int i = 0; i < machineDatas.Count; i++)
            {
                if (!machineDatas[i].Equals(tar.machineDatas[i])) return false;
            }

            //餘裕率
            if (allowance != tar.allowance) return false;
            //温度
            if (temperature != tar.temperature) return false;

            return true;
        }

        //高さ設定を追加
        public void Add(LiftingHeightInterval interval)
        {
            // The name is built after the element is added, so an interval that lands at index n
            // gets the NumberToAlphabet labels for n and n+1 joined by ～, the same form
            // UpdateIntervalNames uses.
            liftingHeightIntervals.Add(interval);
            interval.Name = string.Format("{0}～{1}",
                LiftingHeightInterval.NumberToAlphabet(liftingHeightIntervals.Count - 1),
                LiftingHeightInterval.NumberToAlphabet(liftingHeightIntervals.Count));
        }
        //高さ設定を挿入
        public void Insert(int index, LiftingHeightInterval interval)
        {
            // Any index at or past the end becomes an append through Add; otherwise only the
            // inserted element and the elements after it are renamed, because the names before
            // index keep their positions.
            if (index >= liftingHeightIntervals.Count)
            {
                Add(interval);
                return;
            }
            liftingHeightIntervals.Insert(index, interval);
            for (int i = index; i < liftingHeightIntervals.Count; i++)
            {
                liftingHeightIntervals[i].Name = string.Format("{0}～{1}",
                    LiftingHeightInterval.NumberToAlphabet(i),
                    LiftingHeightInterval.NumberToAlphabet(i + 1));
            }
        }
        //高さ設定を指定indexから消去
        public void RemoveAt(int index)
        {
            // The name of each later interval stays as it was; UpdateIntervalNames renumbers them.
            liftingHeightIntervals.RemoveAt(index);
        }
        //高さ設定を名称が一致した物から消去
        public void Remove(string name)
        {
            // The first interval whose Name matches is removed and the search stops, so later
            // intervals with the same name stay; when nothing matches, the list is left as it is.
            for (int i = 0; i < liftingHeightIntervals.Count; i++)
            {
                if (liftingHeightIntervals[i].Name == name)
                {
                    liftingHeightIntervals.RemoveAt(i);
                    break;
                }
            }
        }
        //高さ設定の名称を表記順序に、前から順に付け直す
        public void UpdateIntervalNames()
        {
            // Every name is rebuilt from its index, for example three intervals get the label
            // pairs for 0–1, 1–2 and 2–3.
            for (int i = 0; i < liftingHeightIntervals.Count; i++)
            {
                liftingHeightIntervals[i].Name = string.Format("{0}～{1}",
                    LiftingHeightInterval.NumberToAlphabet(i),
                    LiftingHeightInterval.NumberToAlphabet(i + 1));
            }
        }

        //間[no]の端点の出力点データをpntListに指定したリストへ出力する
        public bool GetIntervalPoint(int no, List<IntervalPoint> pointList)
        {
            // The output list is cleared first, so a false return always leaves it empty. no is a
            // boundary index from 0 to IntervalCount: with three intervals, 0 is the start of
            // interval 0, 3 is the end of interval 2, and 2 is the junction between intervals 1
            // and 2.
            pointList.Clear();
            // An empty set has no boundaries, so every no fails here; a negative no or one above
            // the count also returns false.
            if ((no < 0) || (no > liftingHeightIntervals.Count) || (liftingHeightIntervals.Count == 0)) return false;
            ValleLia.Math.Point pnt;
            uint segID = 0;
            // The first boundary can only come from the first interval's start point; the
            // interval's ExternalID and the segment ID reported by GetStartPoint go into the
            // single IntervalPoint.
            if (no == 0)
            {
                //最初の高さだったら
                pnt = new ValleLia.Math.Point();
                bool hit = liftingHeightIntervals[0].GetStartPoint(ref pnt, ref segID);
                if (hit)
                {
                    IntervalPoint ip = new IntervalPoint();
                    ip.ExternalID = liftingHeightIntervals[0].ExternalID;
                    ip.ID = segID;
                    ip.Point = pnt;
                    pointList.Add(ip);
                }
                return hit;
            }
            else if (no == liftingHeightIntervals.Count)
            {
                //最後の高さだったら
                pnt = new ValleLia.Math.Point();
                // The last boundary uses index no - 1, because no equals the count here and points
                // one past the final interval.
                bool hit = liftingHeightIntervals[no - 1].GetEndPoint(ref pnt, ref segID);
                if (hit)
                {
                    IntervalPoint ip = new IntervalPoint();
                    ip.ExternalID = liftingHeightIntervals[no - 1].ExternalID;
                    ip.ID = segID;
                    ip.Point = pnt;
                    pointList.Add(ip);
                }
                return hit;
            }
            else
            {
                // At an inner boundary, the start of interval no and the end of interval no - 1
                // are both fetched, and which of them are output depends on which lookups hit and
                // on each side's DisplayRubber flag.
                uint segID1 = 0;
                uint segID2 = 0;
                var pnt1 = new ValleLia.Math.Point();
                var pnt2 = new ValleLia.Math.Point();
                bool hit1 = liftingHeightIntervals[no].GetStartPoint(ref pnt1, ref segID1);
                bool hit2 = liftingHeightIntervals[no - 1].GetEndPoint(ref pnt2, ref segID2);
                if (hit1)
                {
                    if (hit2)
                    {
                        IntervalPoint pp = new IntervalPoint();
                        pp.ExternalID = liftingHeightIntervals[no - 1].ExternalID;
                        pp.ID = segID2;
                        pp.Point = pnt2;

                        IntervalPoint np = new IntervalPoint();
                        np.ExternalID = liftingHeightIntervals[no].ExternalID;
                        np.ID = segID1;
                        np.Point = pnt1;

                        // When both sides display rubber, points that IsNear treats as one are
                        // reported once, as the start of the later interval; otherwise both are
                        // added, later interval first.
                        if (liftingHeightIntervals[no].DisplayRubber && liftingHeightIntervals[no - 1].DisplayRubber)
                        {
                            if (pnt1.IsNear(pnt2))
                            {
                                pointList.Add(np);
                            }
                            else
                            {
                                pointList.Add(np);
                                pointList.Add(pp);
                            }
                        }
                        else
                        {
                            // When at most one side displays rubber, a single point is chosen: the
                            // earlier interval's end if that side displays rubber, otherwise the
                            // later interval's start.
                            if (liftingHeightIntervals[no - 1].DisplayRubber)
                            {
                                pointList.Add(pp);
                            }
                            else
                            {
                                pointList.Add(np);
                            }
                        }
                        return true;
                    }
                    else
                    {
                        // Only the later interval's start was found, so that point is output on
                        // its own.
                        IntervalPoint np = new IntervalPoint();
                        np.ExternalID = liftingHeightIntervals[no].ExternalID;
                        np.ID = segID1;
                        np.Point = pnt1;
                        pointList.Add(np);
                    }
                    return true;
                }
                else
                {
                    if (hit2)
                    {
                        // Only the earlier interval's end was found, so that point is output on
                        // its own.
                        IntervalPoint pp = new IntervalPoint();
                        pp.ExternalID = liftingHeightIntervals[no - 1].ExternalID;
                        pp.ID = segID2;
                        pp.Point = pnt2;
                        pointList.Add(pp);
                        return true;
                    }
                    else
                    {
                        IntervalPoint np = new IntervalPoint();
                        np.ExternalID = liftingHeightIntervals[no].ExternalID;
                        np.ID = segID1;
                        np.Point = pnt1;
                        pointList.Add(np);
                        return true;
                    }
                }
            }
        }

        //すべての高さの全長の合計を出力
        public double GetAllLength()
        {
            // Returns the plain sum of each interval's GetAllLength; an empty set gives 0.0.
            double allLength = 0.0;
            foreach (var interval in liftingHeightIntervals)
            {
                allLength = allLength + interval.GetAllLength();
            }
            return allLength;
        }

        //すべて高さの餘裕率を含めない損失圧力を出力
        public double GetAllDrag()
        {
            // Returns the plain sum of each interval's GetAllDrag, with no allowance applied; an
            // empty set gives 0.0.
            double allDrag = 0.0;
            foreach (var interval in liftingHeightIntervals)
            {
                allDrag = allDrag + interval.GetAllDrag();
            }
            return allDrag;
        }

        /// <summary>
        /// Combines interval drag with machine drag and applies the allowance, scaled down by 9.81.
        /// Example: interval drag 90 and one named machine with Drag 8.1 give (90 + 8.1) = 98.1,
        /// and 1.1 × 98.1 / 9.81 = 11.0.
        /// </summary>
        public double GetAllPressureIncludeCoefficients()
        {
            //機種抵抗
            double resistance = 0.0;
            // Machine entries with a null or empty Name add nothing, so the default entries from
            // the constructor do not contribute resistance until they are named.
            foreach (var data in machineDatas)
            {
                if (string.IsNullOrEmpty(data.Name)) continue;
                else resistance = data.Drag + resistance;
            }
            double drag = GetAllDrag() + resistance;
            return allowance * drag / 9.81;
        }

        //すべて高さの最大長を出力
        public double GetTotalLength()
        {
            // Returns the same figure as GetAllPressureIncludeCoefficients after Calc.Round, so
            // the two values change together when the pressure calculation changes.
            double totalLength = Calc.Round(GetAllPressureIncludeCoefficients());
            return totalLength;
        }

        //間隔の最大流速と、その間隔の番号を出力
        public double GetMaxFlowSpeed(ref int intervalIndex)
        {
            // The caller gets -1 as the index when no interval has a velocity above 0, and the
            // method then returns 0.0.
            intervalIndex = -1;
            double maxFlow = 0.0;
            for (int i = 0; i < liftingHeightIntervals.Count; i++)
            {
                LiftingHeightInterval interval = liftingHeightIntervals[i];
                // The strict comparison keeps the earliest of equal maxima: velocities 1.2, 2.5
                // and 2.5 return 2.5 with index 1.
                if (maxFlow < interval.Velocity)
                {
                    maxFlow = interval.Velocity;
                    intervalIndex = i;
                }
            }
            return maxFlow;
        }

        //すべての間隔で含まれるエンティティIDを返す
        public Dictionary<uint, bool> GetAllEntityIDs()
        {
            //高さ設定に含まれるIDをグループ化
            Dictionary<uint, bool> idlist = new Dictionary<uint, bool>();
            // The dictionary works as a set of IDs; an ID that occurs in several intervals, or
            // twice in one, is stored once with the value true.
            for (int i = 0; i < this.liftingHeightIntervals.Count; i++)
            {
                foreach (uint id in this.liftingHeightIntervals[i].IDs)
                {
                    idlist[id] = true;
                }
            }
            return idlist;
        }

        //指定エンティティIDを含む最初の間隔を返す
        public LiftingHeightInterval FindIntervalInEntity(uint entityID)
        {
            // Intervals are searched in list order, so when several contain the ID the earliest
            // one is returned; null means no interval contains it.
            int itvCount = this.IntervalCount;
            for (int i = 0; i < itvCount; i++)
            {
                var itv = get_Interval(i);
                if (itv.IDs.Contains(entityID)) return itv;
            }
            return null;
        }

        //指定した間隔を前方に移動する
        public int Up(LiftingHeightInterval interval)
        {
            //移動する間隔をリストの中から探す
            int index = liftingHeightIntervals.IndexOf(interval);
            // The return is -1 when the interval is not in the list, and 0 when it is already
            // first.
            if (index < 0) return -1;

            //リストの最初の間隔が選択されていた場合、これ以上移動できないので処理終了
            if (index == 0) return 0;

            //移動する間隔が属する施工区間を求める
            int first = index, last = index;
            // The moved unit is the whole connected block: first walks back while ConnectedBefore
            // is set and last walks forward while ConnectedNext is set, and both are then clamped
            // into the list's range.
            while (liftingHeightIntervals[first].ConnectedBefore)
            {
                first = first - 1;
                if (first < 0) break;
            }
            while (liftingHeightIntervals[last].ConnectedNext)
            {
                last = last + 1;
                if (last >= liftingHeightIntervals.Count) break;
            }
            first = first < 0 ? 0 : first;
            last = last >= liftingHeightIntervals.Count ? liftingHeightIntervals.Count - 1 : last;

            //施工区間を取り出し
            var list = new List<LiftingHeightInterval>();
            // Each pass removes the element at first, so the loop takes last - first + 1 elements
            // in their original order and leaves first pointing at the slot where the block stood.
            for (int i = first; i <= last; i++)
            {
                list.Add(liftingHeightIntervals[first]);
                liftingHeightIntervals.RemoveAt(first);
            }



            //取り出した施工区間を１つ前の施工区間の前に挿入する
            //一つ前の施工区間を探す
            first = first - 1;
            // Starting from the element just before the removed block, the walk goes back over
            // ConnectedBefore links to find where the previous block starts. Example: with A, B,
            // C, D where B and C are connected, Up(D) removes D, walks from C back to B at index
            // 1, and inserts D there, giving A, D, B, C.
            if (first >= 0)
            {
                while (liftingHeightIntervals[first].ConnectedBefore)
                {
                    first = first - 1;
                    if (first < 0) break;
                }
            }
            first = first < 0 ? 0 : first;

            //リストに挿入する
            foreach (var itv in list)
            {
                // Inserting with an increasing index keeps the block's own order, and Insert
                // renames as it goes.
                this.Insert(first++, itv);
            }

            // All names are rebuilt from the new order, and the moved interval's new index is
            // returned so the caller can follow it.
            UpdateIntervalNames();

            //移動した間隔が挿入された位置を返す
            return liftingHeightIntervals.IndexOf(interval);
        }

        //指定した間隔のリストを後方に移動する
        public int Down(LiftingHeightInterval interval)
        {
            //移動する間隔をリストの中から探す
            int index = liftingHeightIntervals.IndexOf(interval);
            // The return is -1 when the interval is not in the list; when it is already last, its
            // index comes back unchanged.
            if (index < 0) return -1;

            //リストの最後の間隔が選択されていた場合、これ以上移動できないので処理終了
            if (index == liftingHeightIntervals.Count - 1) return index;

            //移動する間隔が属する施工区間を求める
            int first = index, last = index;
            // The block boundaries are found the same way as in Up.
            while (liftingHeightIntervals[first].ConnectedBefore)
            {
                first = first - 1;
                if (first < 0) break;
            }
            while (liftingHeightIntervals[last].ConnectedNext)
            {
                last = last + 1;
                if (last >= liftingHeightIntervals.Count) break;
            }
            // A block that already ends at the last element cannot move further, so the list is
            // left unchanged and the original index is returned.
            if (last == liftingHeightIntervals.Count - 1)
            {
                //移動しようとした施工区間がリストの最後の施工区間である場合、これ以上移動できないので終了                
                return index;
            }
            first = first < 0 ? 0 : first;
            last = last >= liftingHeightIntervals.Count ? liftingHeightIntervals.Count - 1 : last;

            //施工区間を取り出し
            var list = new List<LiftingHeightInterval>();
            // After the block is removed, first points at the start of the block that followed it.
            for (int i = first; i <= last; i++)
            {
                list.Add(liftingHeightIntervals[first]);
                liftingHeightIntervals.RemoveAt(first);
            }

            //取り出した施工区間を１つ後の施工区間の後に挿入する
            //一つ後の施工区間を探す
            if (first < liftingHeightIntervals.Count)
            {
                // The walk moves forward over ConnectedNext links to the end of that following
                // block.
                while (liftingHeightIntervals[first].ConnectedNext)
                {
                    first = first + 1;
                    if (first >= liftingHeightIntervals.Count) break;
                }
            }
            // Adding one gives the slot just after the following block. Example: with A, B, C, D
            // where B and C are connected, Down(A) removes A, walks from B to C at index 1, and
            // inserts at 2, giving B, C, A, D.
            first = first + 1;

            //リストに挿入する
            if (first >= liftingHeightIntervals.Count)
            {
                // When the slot is past the end, the block is appended as a whole; the
                // UpdateIntervalNames call below then names it.
                liftingHeightIntervals.AddRange(list);
            }
            else
            {
                foreach (var itv in list)
                {
                    this.Insert(first++, itv);
                }
            }

            UpdateIntervalNames();

            //移動した間隔が挿入された位置を返す
            return liftingHeightIntervals.IndexOf(interval);
        }

        //高さ設定を消去
        public void Clear() { liftingHeightIntervals.Clear(); }
        //コピーを作成
        public LiftingHeightSet Clone()
        {
            // The constructor's five default machines are replaced, because Copy clears the
            // machine list before filling it from the source.
            LiftingHeightSet o = new LiftingHeightSet();
            o.Copy(this);
            return o;
        }

        //高さ設定のコピー
        public void Copy(LiftingHeightSet source)
        {
            // A null source leaves this set unchanged. Otherwise every interval and machine is a
            // new object filled through its own Copy, so the two sets hold different element
            // instances.
            if (source == null) return;
            //名称
            name = source.name;
            //高さ分類設定リスト
            liftingHeightIntervals.Clear();
            // The interval list is rebuilt in source order, which keeps the names and block order
            // that depend on position.
            for (int i = 0; i < source.liftingHeightIntervals.Count; i++)
            {
                LiftingHeightInterval src = source.liftingHeightIntervals[i];
                LiftingHeightInterval tar = new LiftingHeightInterval();
                tar.Copy(src);
                liftingHeightIntervals.Add(tar);
            }
            //機種抵抗値リスト
            machineDatas.Clear();
            for (int i = 0; i < source.machineDatas.Count; i++)
            {
                CalcMachineData src = source.machineDatas[i];
                CalcMachineData tar = new CalcMachineData();
                tar.Copy(src);
                machineDatas.Add(tar);
            }
            //餘裕率
            allowance = source.allowance;
            //温度
            temperature = source.temperature;

            //揚程パネルの制御
            PanelScrollHeight = source.PanelScrollHeight;
            // The panel state is copied as well, so a clone reopens at the same panel and row.
            CurrentPanelNo = source.CurrentPanelNo;
            CurrentPanelSelectedRowNo = source.CurrentPanelSelectedRowNo;
        }

        //機種設定部分のみコピー
        public void CopyNoIntervals(LiftingHeightSet source)
        {
            // The name, machines, allowance, temperature and panel state come from the source,
            // while the interval list is only emptied.
            if (source == null) return;
            //名称
            name = source.name;
            //高さ分類設定は施工区切りによって変化するため、やらない
            liftingHeightIntervals.Clear();
            // The machine list is rebuilt from the source, so its count follows the source rather
            // than the constructor's five defaults.
            machineDatas.Clear();
            for (int i = 0; i < source.machineDatas.Count; i++)
            {
                CalcMachineData src = source.machineDatas[i];
                CalcMachineData tar = new CalcMachineData();
                tar.Copy(src);
                machineDatas.Add(tar);
            }
            //餘裕率
            allowance = source.allowance;
            //温度
            temperature = source.temperature;

            //揚程パネルの制御
            PanelScrollHeight = source.PanelScrollHeight;
            CurrentPanelNo = source.CurrentPanelNo;
            CurrentPanelSelectedRowNo = source.CurrentPanelSelectedRowNo;

        }

        //高さ設定を読込む
        public bool Load(string baseKey, SettingsProvider setting, int version)
        {
            //値を初期化
            string newName = "";
            // Load returns false as soon as the Name key reads as null or empty; the name has
            // already been overwritten by then, while the interval and machine lists keep their
            // previous contents.
            int intervalCount;
            int machineCount;
            double newAllow;
            double newTemp;

            //高さ設定名
            string setKeyname = baseKey + "Name";
            //名称を設定から読込み
            setting.GetValue(setKeyname, ref newName);
            //読込んだ名称を設定
            name = newName;

            //高さが作ったファイルじゃない場合は戻る
            if (string.IsNullOrEmpty(newName)) return false;

            //load先リストを初期化
            liftingHeightIntervals.Clear();
            //間隔設定数
            intervalCount = 0;
            setKeyname = baseKey + "IntervalCount";
            // Interval i is read under baseKey followed by Intv.i., for example Set. gives
            // Set.Intv.0.; an interval whose Load returns false is skipped, so the ones after it
            // shift down one index.
            setting.GetValue(setKeyname, ref intervalCount);
            //間隔数[value]回ループ
            for (int i = 0; i < intervalCount; i++)
            {
                //区間を新規に作る
                LiftingHeightInterval itv = new LiftingHeightInterval();
                //区間を読込み
                if (itv.Load(string.Format(baseKey + "Intv.{0}.", i), setting, version))
                {
                    //区間に正しく読込めていたら、リストに保存
                    liftingHeightIntervals.Add(itv);
                }
            }
            //機械リストをclear
            machineDatas.Clear();
            // Machines are read the same way, under baseKey plus Machine.i.; the list is cleared
            // first, so a saved count of 0 leaves the set without the constructor's five defaults.
            machineCount = 0;
            setKeyname = baseKey + "MachineCount";
            setting.GetValue(setKeyname, ref machineCount);
            for (int i = 0; i < machineCount; i++)
            {
                //機械データクラスを新規に作る
                CalcMachineData md = new CalcMachineData();
                //機械を読込み
                if (md.Load(string.Format(baseKey + "Machine.{0}.", i), setting, version))
                {
                    //機械に正しく読込めたら、機械リストに保存
                    machineDatas.Add(md);
                }
            }
            //餘裕率
            newAllow = 1.1;
            // The preset 1.1 and 20.0 are what gets assigned unless GetValue writes to the ref
            // argument, which keeps older saved data readable.
            setKeyname = baseKey + "Allow";
            setting.GetValue(setKeyname, ref newAllow);
            allowance = newAllow;
            //温度
            newTemp = 20.0;
            setKeyname = baseKey + "Temperature";
            setting.GetValue(setKeyname, ref newTemp);
            temperature = newTemp;

            // True means only that a name was found; intervals or machines that failed to load are
            // not reported.
            return true;
        }

        //高さ設定の保存
        public bool Save(string baseKey, SettingsProvider setting)
        {
            //名称
            string setKeyname = baseKey + "Name";
            // The keys written here are the ones Load reads, so the two methods have to be changed
            // together.
            string newName = name;
            setting.SetValue(setKeyname, newName);
            int newCount = liftingHeightIntervals.Count;
            setKeyname = baseKey + "IntervalCount";
            setting.SetValue(setKeyname, newCount);
            //高さ分類設定
            for (int i = 0; i < liftingHeightIntervals.Count; i++)
            {
                // Intervals are written in list order, so the saved indices match their current
                // positions and names.
                liftingHeightIntervals[i].Save(string.Format(baseKey + "Intv.{0}.", i), setting);
            }
            newCount = machineDatas.Count;
            setKeyname = baseKey + "MachineCount";
            setting.SetValue(setKeyname, newCount);
            //施工機種設定
            for (int i = 0; i < machineDatas.Count; i++)
            {
                machineDatas[i].Save(string.Format(baseKey + "Machine.{0}.", i), setting);
            }
            double newAllow = allowance;
            setKeyname = baseKey + "Allow";
            setting.SetValue(setKeyname, newAllow);
            //温度
            double newTemp = temperature;
            setKeyname = baseKey + "Temperature";
            setting.SetValue(setKeyname, newTemp);

            // Save always returns true; the result of each SetValue or element Save is not
            // checked.
            return true;
        }

        //名称を揚程ファイルの文字列として出力
        public override string ToString()
        {
            // Returns the stored name, which can be null if no name was ever set or loaded.
            return name;
        }

        //条件入力済の施工設定で、setに指定した設定へ入力する
        public void KeepUserInput(LiftingHeightSet setBak)
        {
            //----------------------
            //間隔毎の損失圧力ユーザー入力の保管
            //1) 間隔毎に結果リストをResultID順に取得
            //IDで引けるディクショナリ作成
            var baktblById = new Dictionary<uint, LiftingHeightResult>();
            // By contrast with their names, baktblById collects the results of this set and
            // tblById those of setBak, each keyed by the result dictionary key; for a key found in
            // several intervals, the last interval wins.
            var tblById = new Dictionary<uint, LiftingHeightResult>();
            for (int i = 0; i < this.IntervalCount; i++)
            {
                foreach (var id in this.get_Interval(i).Results.Keys)
                {
                    baktblById[id] = this.get_Interval(i).Results[id];
                }
            }
            // The setBak results are gathered so they can be matched by key against this set's
            // results.
            for (int i = 0; i < setBak.IntervalCount; i++)
            {
                foreach (var id in setBak.get_Interval(i).Results.Keys)
                {
                    tblById[id] = setBak.get_Interval(i).Results[id];
                }
            }
            //2) 結果にユーザー入力を移し替える
            foreach (var entityId in tblById.Keys)
            {
                // Only keys found in both sets are transferred: this set's result takes the user
                // input from setBak's result, and results new to this set keep their own values.
                if (baktblById.ContainsKey(entityId))
                {
                    baktblById[entityId].KeepUserInput(tblById[entityId]);
                }
            }


            //-----------------
            //配管毎の損失圧力計算単位の管理
            //1) 途中間隔毎に、配管毎の間隔算出要素として成立させたIDリストを作る
            //間隔intrの配管ID→intrを参照するようにする。
            var intervalByID = new Dictionary<uint, LiftingHeightInterval>();
            // Maps each result ID in setBak to the interval that holds it, so a result in this set
            // can find the interval it belonged to before.
            foreach (var intr in setBak.liftingHeightIntervals)
            {
                foreach (var id in intr.Results.Values)
                {
                    intervalByID[id.ID] = intr;
                }
            }
            //2) 結果と結果リストは、やろうとしている配管の算出要素を、負荷を更新する途中間隔が参照エンティティで割り出し、計算単位を持っていたら上書きする。
            foreach (var intr in this.liftingHeightIntervals)
            {
                // Every result in this set is looked up by its ID in that map.
                foreach (var res in intr.Results.Values)
                {
                    if (intervalByID.ContainsKey(res.ID))
                    {
                        var baktarget = intervalByID[res.ID];
                        //前回も結果リスト対象で、配管の時にだけ処理する。
                        if (res.IsPipe() && baktarget.OverwritedPressureLossUnit)
                        {
                            // The interval's pressure-loss unit is taken from the old interval
                            // only for pipe results whose old interval had its unit overwritten;
                            // one interval can be assigned several times, and the last matching
                            // result decides the value.
                            intr.OverwritePressureLossUnit = baktarget.OverwritePressureLossUnit;
                        }
                    }
                }
            }

        }

        //名称と長さの上書き
        public void Overwrite(PartsID partsID, string newName, double newLength)
        {
            // Every interval is scanned, so a matching part in several intervals gets the same new
            // name and length in each.
            foreach (var intr in this.liftingHeightIntervals)
            {
                foreach (var res in intr.Results.Values)
                {
                    // Pipe results are skipped, and only results whose CalcdPartsID equals partsID
                    // get the new name and length.
                    if (!res.IsPipe())
                    {
                        if (res.CalcdPartsID == partsID)
                        {
                            res.OverwriteName(newName);
                            res.OverwriteLength(newLength);
                        }
                    }
                }
            }
        }
    }
}
