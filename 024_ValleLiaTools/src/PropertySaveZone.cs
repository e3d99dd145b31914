/*
 * Keeps a list of route sections with their property values for one zone, and can merge sections
 * that join end to start into single longer sections. Both merge methods first call SortData,
 * which recursively groups the sections into connected chains and collects the unconnected ones in
 * a separate list that is appended after the chains. Each merge then walks that ordered list once,
 * summing values across every run of touching neighbours, and replaces the stored list with the
 * merged results. Copy, Clone and ClearData keep the inherited zone state and the list in step,
 * and Copy gives the target its own copy of every section.
 */
using System;
using System.Collections.Generic;

using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 属性保存区域(経路曲げ情報)
    /// </summary>
    public class PropertySaveZone : AggregateZone
    {
        /// <summary>
        /// Sections in the order they were added, or in chain order after a merge; a merge swaps in
        /// a new list instead of editing this one in place.
        /// </summary>
        private List<PropertySaveZoneData> data;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PropertySaveZone()
        {
            this.data = new List<PropertySaveZoneData>();
        }

        /// <summary>
        /// 経路曲区間数を取得
        /// </summary>
        public int Count
        {
            get
            {
                // GC.KeepAlive in the finally keeps this instance reachable until the value has
                // been read; the same call closes most members of the class.
                try
                {
                    return this.data.Count;
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 指定インデックス位置の経路曲区間情報を取得
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns>属性経路情報</returns>
        public PropertySaveZoneData this[int index]
        {
            get
            {
                try
                {
                    // An index out of range throws ArgumentOutOfRangeException from List; the
                    // stored element itself is returned, not a copy, so changes to it show up in
                    // this zone.
                    return this.data[index];
                }
                finally
                {
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 要素追加
        /// </summary>
        /// <param name="value">プロパティ情報</param>
        public void Add(PropertySaveZoneData value)
        {
            // The reference is stored as given, with no copy and no check for null or duplicates;
            // sections are merged only when a union method is called.
            this.data.Add(value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 経路情報のコピー
        /// </summary>
        /// <param name="sourceZone"></param>
        public void Copy(PropertySaveZone sourceZone)
        {
            // Inherited state is copied first, then the list is cleared so the source's sections
            // replace the existing ones instead of being appended.
            base.Copy(sourceZone);
            this.data.Clear();
            PropertySaveZoneData mainData;
            foreach (PropertySaveZoneData propDataElem in sourceZone.data)
            {
                // Each section is copied into a new object, so later edits or merges on either
                // zone leave the other one untouched.
                mainData = new PropertySaveZoneData();
                mainData.Copy(propDataElem);
                this.data.Add(mainData);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 経路情報のソート
        /// </summary>
        /// <param name="inBendTypeEntities">曲げ型経路情報かどうか</param>
        public void UnionZoneData(bool inBendTypeEntities)
        {
            // Scratch outputs for the TryGet calls, reused across iterations; each value is used
            // only when its TryGet returns true.
            bool bendDirection = false;
            double bendR = 0.0;
            bool burringDirection = false;
            double burringR = 0.0;
            double startSecDis = 0.0, endSecDis = 0.0;
            double flareV = 0.0;
            bool flareDirection = false;
            double weldV = 0.0;
            bool weldDirection = false;
            double groovingV = 0.0;
            bool groovingDirection = false;
            double expansionV = 0.0;
            bool expansionDirection = false;
            double clincherV = 0.0;
            bool clincherDirection = false;
            double fakeLength = 0.0;

            // A single section has nothing to merge with and is left as it is; past this point the
            // list must hold at least one section, since originalData[0] is read without a check.
            if (this.data.Count == 1) {
                GC.KeepAlive(this);
                return;
            }

            // A working copy is needed because SortData removes items from the list it is given.
            List<PropertySaveZoneData> originalData = new List<PropertySaveZoneData>(this.data);
            List<PropertySaveZoneData> checkedData = new List<PropertySaveZoneData>();

            //1つ目の要素からソートを起動
            PropertySaveZoneData prop = originalData[0];
            // The first section seeds the sort and is taken out so that it is not matched against
            // itself.
            originalData.RemoveAt(0);
            List<PropertySaveZoneData> sortedData = this.SortData(prop, originalData, checkedData);
            // Sections that joined no chain come after all the chains, in the order SortData set
            // them aside.
            sortedData.AddRange(checkedData);

            // Merged results, one per run of connected sections or per lone section.
            List<PropertySaveZoneData> assaultData = new List<PropertySaveZoneData>();
            PropertySaveZoneData sdata = null;
            for (int i = 0; i < sortedData.Count; i++) {
                //次のカラデータの始点が現在の終点と一致
                if (i < sortedData.Count - 1) {
                    // A run continues while this section's end is near the next one's start; the
                    // last section can never continue, so any open run is closed on it. With
                    // inBendTypeEntities false and A(P0→P1), B(P1→P2), C(P2→P3): A opens a run
                    // starting at P0, B adds its lengths and pass point P1, and C closes it,
                    // adding P2 and end point P3, leaving one section P0→P3.
                    if (sortedData[i].EndPoint.IsNear(sortedData[i + 1].StartPoint)) {
                        if (sdata == null) {
                            // The first section of a run supplies the start point, the start-side
                            // processing method and start lengths, and all of its method entries;
                            // the end point is set only when the run closes.
                            sdata = new PropertySaveZoneData();
                            //新規作成の場合、始点、終点、長さを登録
                            sdata.StartPoint = sortedData[i].StartPoint;
                            sdata.CenterLength = sortedData[i].CenterLength;
                            sdata.RealLength = sortedData[i].RealLength;
                            sdata.RectDuctSurfaceAreaCenter = sortedData[i].RectDuctSurfaceAreaCenter;
                            sdata.RectDuctSurfaceAreaReal = sortedData[i].RectDuctSurfaceAreaReal;
                            sdata.StraightLength = sortedData[i].StraightLength;
                            sdata.RightAngleLength = sortedData[i].RightAngleLength;
                            sdata.ShortestLength = sortedData[i].ShortestLength;
                            //フェイク長は存在するか
                            if (sortedData[i].TryGetFakeLength(ref fakeLength)) {
                                sdata.FakeLength = fakeLength;
                            }

                            sdata.ProcessingMethodS = sortedData[i].ProcessingMethodS;
                            if (sortedData[i].TryGetStartSectionDistanceLength(ref startSecDis)) {
                                sdata.StartSectionDistanceLength = startSecDis;
                            }
                            // startSecDis is reused for the extra length once the distance value
                            // read just above has been stored.
                            if (sortedData[i].TryGetStartExtraLength(ref startSecDis)) {
                                sdata.StartExtraLength = startSecDis;
                            }

                            if (sortedData[i].TryGetMethodWeld(ref weldV, ref weldDirection)) {
                                sdata.AddMethodWeld(weldV, weldDirection);
                            }
                            if (sortedData[i].TryGetMethodFlare(ref flareV, ref flareDirection)) {
                                sdata.AddMethodFlare(flareV, flareDirection);
                            }
                            if (sortedData[i].TryGetMethodGrooving(ref groovingV, ref groovingDirection)) {
                                sdata.AddMethodGrooving(groovingV, groovingDirection);
                            }
                            if (sortedData[i].TryGetMethodExpansion(ref expansionV, ref expansionDirection)) {
                                sdata.AddMethodExpansion(expansionV, expansionDirection);
                            }
                            if (sortedData[i].TryGetMethodClincher(ref clincherV, ref clincherDirection)) {
                                sdata.AddMethodClincher(clincherV, clincherDirection);
                            }
                            if (sortedData[i].TryGetMethodBend(ref bendR, ref bendDirection)) {
                                sdata.AddMethodBend(bendR, bendDirection);
                            }
                            if (sortedData[i].TryGetMethodBurring(ref burringR, ref burringDirection)) {
                                sdata.AddMethodBurring(burringR, burringDirection);
                            }
                        } else {
                            //既にデータが存在している場合、足りない情報を積み増し
                            sdata.CenterLength = sdata.CenterLength + sortedData[i].CenterLength;
                            // Middle sections of a run add their lengths and fake length, but of
                            // their method entries only bend and burring are carried over.
                            sdata.RealLength = sdata.RealLength + sortedData[i].RealLength;
                            sdata.RectDuctSurfaceAreaCenter = sdata.RectDuctSurfaceAreaCenter + sortedData[i].RectDuctSurfaceAreaCenter;
                            sdata.RectDuctSurfaceAreaReal = sdata.RectDuctSurfaceAreaReal + sortedData[i].RectDuctSurfaceAreaReal;
                            sdata.StraightLength = sdata.StraightLength + sortedData[i].StraightLength;
                            sdata.RightAngleLength = sdata.RightAngleLength + sortedData[i].RightAngleLength;
                            sdata.ShortestLength = sdata.ShortestLength + sortedData[i].ShortestLength;

                            //フェイク長は存在するか
                            if (sortedData[i].TryGetFakeLength(ref fakeLength)) {
                                sdata.AddFakeLength(fakeLength);
                            }
                            if (sortedData[i].TryGetMethodBend(ref bendR, ref bendDirection)) {
                                sdata.AddMethodBend(bendR, bendDirection);
                            }
                            if (sortedData[i].TryGetMethodBurring(ref burringR, ref burringDirection)) {
                                sdata.AddMethodBurring(burringR, burringDirection);
                            }

                            // For bend-type entities a middle section adds a pass point and radius
                            // only when it is a bend; otherwise every middle section's start point
                            // becomes a pass point.
                            if (inBendTypeEntities) {
                                //Bendは2箇所目を足す
                                if (sortedData[i].IsBend) {
                                    sdata.AddPassPoint(sortedData[i].StartPoint); //開始点を足す
                                    sdata.AddPassRadius(sortedData[i].Radius); //半径も通す数分入れる
                                }
                            } else {

                                //非Benとそれ以外(Burring)は1箇所目を足す
                                sdata.AddPassPoint(sortedData[i].StartPoint); //開始点を足す
                            }
                        }

                        // Skips the close-and-store step so the run stays open for the next
                        // section.
                        continue;
                    }
                }

                // Reached by the last section of a run or by a section with no touching successor;
                // a lone section is copied whole, so it keeps all of its own values.
                if (sdata == null) {
                    sdata = new PropertySaveZoneData();
                    sdata.Copy(sortedData[i]);
                } else {
                    // The closing section supplies the end point, the end-side processing method
                    // and end lengths, and adds its lengths and every method entry to the totals.
                    sdata.EndPoint = sortedData[i].EndPoint;
                    sdata.CenterLength = sdata.CenterLength + sortedData[i].CenterLength;
                    sdata.RealLength = sdata.RealLength + sortedData[i].RealLength;
                    sdata.RectDuctSurfaceAreaCenter = sdata.RectDuctSurfaceAreaCenter + sortedData[i].RectDuctSurfaceAreaCenter;
                    sdata.RectDuctSurfaceAreaReal = sdata.RectDuctSurfaceAreaReal + sortedData[i].RectDuctSurfaceAreaReal;
                    sdata.StraightLength = sdata.StraightLength + sortedData[i].StraightLength;
                    sdata.RightAngleLength = sdata.RightAngleLength + sortedData[i].RightAngleLength;
                    sdata.ShortestLength = sdata.ShortestLength + sortedData[i].ShortestLength;
                    //フェイク長は存在するか
                    if (sortedData[i].TryGetFakeLength(ref fakeLength)) {
                        sdata.AddFakeLength(fakeLength);
                    }

                    sdata.ProcessingMethodE = sortedData[i].ProcessingMethodE;
                    if (sortedData[i].TryGetEndSectionDistanceLength(ref endSecDis)) {
                        sdata.EndSectionDistanceLength = endSecDis;
                    }
                    if (sortedData[i].TryGetEndExtraLength(ref endSecDis)) {
                        sdata.EndExtraLength = endSecDis;
                    }

                    if (sortedData[i].TryGetMethodWeld(ref weldV, ref weldDirection)) {
                        sdata.AddMethodWeld(weldV, weldDirection);
                    }
                    if (sortedData[i].TryGetMethodFlare(ref flareV, ref flareDirection)) {
                        sdata.AddMethodFlare(flareV, flareDirection);
                    }
                    if (sortedData[i].TryGetMethodGrooving(ref groovingV, ref groovingDirection)) {
                        sdata.AddMethodGrooving(groovingV, groovingDirection);
                    }
                    if (sortedData[i].TryGetMethodExpansion(ref expansionV, ref expansionDirection)) {
                        sdata.AddMethodExpansion(expansionV, expansionDirection);
                    }
                    if (sortedData[i].TryGetMethodClincher(ref clincherV, ref clincherDirection)) {
                        sdata.AddMethodClincher(clincherV, clincherDirection);
                    }

                    if (sortedData[i].TryGetMethodBend(ref bendR, ref bendDirection)) {
                        sdata.AddMethodBend(bendR, bendDirection);
                    }
                    if (sortedData[i].TryGetMethodBurring(ref burringR, ref burringDirection)) {
                        sdata.AddMethodBurring(burringR, burringDirection);
                    }

                    // The closing section's start point becomes a pass point only when the
                    // entities are not bend-type.
                    if (!inBendTypeEntities) {
                        sdata.AddPassPoint(sortedData[i].StartPoint);
                    }
                }
                // The result is stored and the run reset, so the next section starts afresh.
                assaultData.Add(sdata);

                sdata = null;
            }
            // Elements fetched through the indexer before this call belong to the old list, not to
            // the merged sections.
            this.data = assaultData;
        }

        /// <summary>
        /// 電気線図記号用ゾーンデータ統合
        /// </summary>
        public void UnionZoneDataForElectricWireSymbol()
        {
            // secDis receives each value read from a section, while startExt and endExt receive
            // the running totals already held by the merged section.
            double secDis = 0.0;
            double startExt = 0.0, endExt = 0.0;

            //要素数が1つだけであった場合は処理しない
            if (this.data.Count == 1) {
                GC.KeepAlive(this);
                return;
            }

            List<PropertySaveZoneData> originalData = new List<PropertySaveZoneData>(this.data);
            List<PropertySaveZoneData> checkedData = new List<PropertySaveZoneData>();

            //1つ目の要素からソートを起動
            PropertySaveZoneData prop = originalData[0];
            originalData.RemoveAt(0);
            List<PropertySaveZoneData> sortedData = this.SortData(prop, originalData, checkedData);
            sortedData.AddRange(checkedData);

            List<PropertySaveZoneData> assaultData = new List<PropertySaveZoneData>();
            PropertySaveZoneData sdata = null;
            for (int i = 0; i < sortedData.Count; i++) {
                //次のカラデータの始点が現在の終点と一致
                if (i < sortedData.Count - 1) {
                    // Runs are detected as in UnionZoneData, but only the straight, right-angle
                    // and shortest lengths and the start/end section-distance and extra lengths
                    // are carried; other fields of a merged section keep the values of a new
                    // PropertySaveZoneData.
                    if (sortedData[i].EndPoint.IsNear(sortedData[i + 1].StartPoint)) {
                        if (sdata == null) {
                            sdata = new PropertySaveZoneData();
                            // The first section of a run supplies its three lengths, all four
                            // section lengths and the start point.
                            sdata.StraightLength = sortedData[i].StraightLength;
                            sdata.RightAngleLength = sortedData[i].RightAngleLength;
                            sdata.ShortestLength = sortedData[i].ShortestLength;

                            if (sortedData[i].TryGetStartSectionDistanceLength(ref secDis)) {
                                sdata.StartSectionDistanceLength = secDis;
                            }
                            if (sortedData[i].TryGetStartExtraLength(ref secDis)) {
                                sdata.StartExtraLength = secDis;
                            }
                            if (sortedData[i].TryGetEndSectionDistanceLength(ref secDis)) {
                                sdata.EndSectionDistanceLength = secDis;
                            }
                            if (sortedData[i].TryGetEndExtraLength(ref secDis)) {
                                sdata.EndExtraLength = secDis;
                            }

                            sdata.StartPoint = sortedData[i].StartPoint;
                        } else {
                            sdata.StraightLength = sdata.StraightLength + sortedData[i].StraightLength;
                            sdata.RightAngleLength = sdata.RightAngleLength + sortedData[i].RightAngleLength;
                            sdata.ShortestLength = sdata.ShortestLength + sortedData[i].ShortestLength;

                            // Section lengths from later sections are added to what the run
                            // already holds, counting a missing value as 0: start extra lengths of
                            // 10 and then 5 end as 15, and if the first section had none the
                            // result is 5.
                            if (sortedData[i].TryGetStartSectionDistanceLength(ref secDis)) {
                                if (!sdata.TryGetStartSectionDistanceLength(ref startExt)) {
                                    // The reset matters because startExt is shared by the distance
                                    // and extra reads and could still hold the previous read's
                                    // value.
                                    startExt = 0.0;
                                }
                                sdata.StartSectionDistanceLength = startExt + secDis;
                            }
                            if (sortedData[i].TryGetStartExtraLength(ref secDis)) {
                                if (!sdata.TryGetStartExtraLength(ref startExt)) {
                                    startExt = 0.0;
                                }
                                sdata.StartExtraLength = startExt + secDis;
                            }
                            if (sortedData[i].TryGetEndSectionDistanceLength(ref secDis)) {
                                if (!sdata.TryGetEndSectionDistanceLength(ref endExt)) {
                                    endExt = 0.0;
                                }
                                sdata.EndSectionDistanceLength = endExt + secDis;
                            }
                            if (sortedData[i].TryGetEndExtraLength(ref secDis)) {
                                if (!sdata.TryGetEndExtraLength(ref endExt)) {
                                    endExt = 0.0;
                                }
                                sdata.EndExtraLength = endExt + secDis;
                            }

                            // Every middle section's start point becomes a pass point; there is no
                            // bend check here.
                            sdata.AddPassPoint(sortedData[i].StartPoint);
                        }

                        continue;
                    }
                }

                // A lone section is copied whole, then its section lengths and both end points are
                // set again explicitly.
                if (sdata == null) {
                    sdata = new PropertySaveZoneData();
                    sdata.Copy(sortedData[i]);

                    if (sortedData[i].TryGetStartSectionDistanceLength(ref secDis)) {
                        sdata.StartSectionDistanceLength = secDis;
                    }
                    if (sortedData[i].TryGetStartExtraLength(ref secDis)) {
                        sdata.StartExtraLength = secDis;
                    }
                    if (sortedData[i].TryGetEndSectionDistanceLength(ref secDis)) {
                        sdata.EndSectionDistanceLength = secDis;
                    }
                    if (sortedData[i].TryGetEndExtraLength(ref secDis)) {
                        sdata.EndExtraLength = secDis;
                    }

                    sdata.StartPoint = sortedData[i].StartPoint;
                    sdata.EndPoint = sortedData[i].EndPoint;
                } else {
                    // Closing a run adds the last section's values in the same way as a middle
                    // section, but adds no pass point and sets the end point instead.
                    sdata.StraightLength = sdata.StraightLength + sortedData[i].StraightLength;
                    sdata.RightAngleLength = sdata.RightAngleLength + sortedData[i].RightAngleLength;
                    sdata.ShortestLength = sdata.ShortestLength + sortedData[i].ShortestLength;

                    if (sortedData[i].TryGetStartSectionDistanceLength(ref secDis)) {
                        if (!sdata.TryGetStartSectionDistanceLength(ref startExt)) {
                            startExt = 0.0;
                        }
                        sdata.StartSectionDistanceLength = startExt + secDis;
                    }
                    if (sortedData[i].TryGetStartExtraLength(ref secDis)) {
                        if (!sdata.TryGetStartExtraLength(ref startExt)) {
                            startExt = 0.0;
                        }
                        sdata.StartExtraLength = startExt + secDis;
                    }
                    if (sortedData[i].TryGetEndSectionDistanceLength(ref secDis)) {
                        if (!sdata.TryGetEndSectionDistanceLength(ref endExt)) {
                            endExt = 0.0;
                        }
                        sdata.EndSectionDistanceLength = endExt + secDis;
                    }
                    if (sortedData[i].TryGetEndExtraLength(ref secDis)) {
                        if (!sdata.TryGetEndExtraLength(ref endExt)) {
                            endExt = 0.0;
                        }
                        sdata.EndExtraLength = endExt + secDis;
                    }

                    sdata.EndPoint = sortedData[i].EndPoint;
                }

                assaultData.Add(sdata);
                sdata = null;
            }
            // The stored list is replaced by the merged results.
            this.data = assaultData;
        }

        /// <summary>
        /// 経路一筆書きソート
        /// </summary>
        /// <param name="checkData"></param>
        /// <param name="arrayData"></param>
        private List<PropertySaveZoneData> SortData(PropertySaveZoneData checkData, List<PropertySaveZoneData> arrayData, List<PropertySaveZoneData> checkedData)
        {
            // Builds one chain from checkData in a single pass over arrayData: a section whose end
            // is near the chain's start goes in front, one whose start is near the chain's end
            // goes behind, and matched items are removed from arrayData. With one pass, a section
            // met before its neighbour joined stays in arrayData for a later call. The result and
            // checkedData hold copies, never the objects passed in.
            List<PropertySaveZoneData> sortData = new List<PropertySaveZoneData>();

            PropertySaveZoneData prop = new PropertySaveZoneData();
            prop.Copy(checkData);
            sortData.Add(prop);

            Point start = sortData[0].StartPoint;
            Point end = sortData[0].EndPoint;
            List<int> pFoundIndexes = new List<int>();
            int index = 0;
            foreach (PropertySaveZoneData data in arrayData) {
                // Prepending is tried first, so a section that touches both ends is only
                // prepended.
                if (start.IsNear(data.EndPoint)) {
                    PropertySaveZoneData newData = new PropertySaveZoneData();
                    newData.Copy(data);
                    sortData.Insert(0, newData);

                    start = data.StartPoint;                    //一致した場合、始点更新
                    pFoundIndexes.Add(index);
                } else {
                    if (end.IsNear(data.StartPoint)) {
                        PropertySaveZoneData newData = new PropertySaveZoneData();
                        newData.Copy(data);
                        sortData.Add(newData);

                        end = data.EndPoint;                    //一致した場合、終点更新
                        pFoundIndexes.Add(index);
                    }
                }

                index = index + 1;
            }

            int foundCount = pFoundIndexes.Count;
            if (foundCount > 0) {
                if (arrayData.Count == foundCount) {
                    arrayData.Clear();
                } else {
                    // The found indexes are ascending, so removing from the highest down keeps the
                    // lower indexes valid.
                    for (int i = foundCount - 1; i >= 0; i--) {
                        arrayData.RemoveAt(pFoundIndexes[i]);
                    }
                }
            } else {
                // A seed that touched nothing is set aside in checkedData and yields no chain.
                checkedData.Add(sortData[0]);
                sortData.Clear();
            }

            // With two or more sections left, the next one seeds a recursive call whose chain is
            // appended after this one; every call removes at least its seed, so the recursion
            // ends, at a depth of at most the number of sections.
            if (arrayData.Count > 1) {
                PropertySaveZoneData newCheck = arrayData[0];
                arrayData.RemoveAt(0);
                List<PropertySaveZoneData> newSortData = this.SortData(newCheck, arrayData, checkedData);
                sortData.AddRange(newSortData);
            } else if (arrayData.Count == 1) {
                // A single leftover has nothing to be tested against, so a copy of it goes
                // straight to checkedData.
                PropertySaveZoneData tmpck = arrayData[0];
                PropertySaveZoneData tmpsd = new PropertySaveZoneData();
                tmpsd.Copy(tmpck);
                checkedData.Add(tmpsd);
                arrayData.Clear();
            }

            GC.KeepAlive(this);
            return sortData;
        }

        /// <summary>
        /// 自身をクローン
        /// </summary>
        /// <returns></returns>
        public override AggregateZone Clone()
        {
            // Copy gives the clone its own section objects, so it can be merged or cleared without
            // affecting this zone.
            PropertySaveZone dest = new PropertySaveZone();
            dest.Copy(this);
            return dest;
        }

        /// <summary>
        /// データをクリア
        /// </summary>
        public override void ClearData()
        {
            // The inherited total and wire info are reset together with the sections.
            this.Sum = 0.0;
            this.ElectricWireInfo = null;
            this.data.Clear();
            GC.KeepAlive(this);
        }
    }
}
