/*
 * Works out how far each branch segment ("Eda") of a pipe route reaches, and walks container nodes
 * to build the data this needs and to spread purpose IDs. GetHeaderEndRoot and CreateEdaAttr fill
 * a dictionary of EdaAttribute objects, linked through parent and branches, and number route
 * segments with a shared backDataRouteNo counter. IsContainPolyPipe decides which entities get an
 * attribute. CalcLengthRange reads such a dictionary together with per-level entity lists and
 * path-end numbers, and raises LengthRange (and, in the string-keyed overload, LengthRangeR) on
 * attributes that come before later segments of the same run. SetPurposeIDNext recursively copies
 * a purpose ID along chains of connector nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        #region 管路長さ取得
        /// <summary>
        /// 枝の有効長を計算します。
        /// </summary>
        /// <param name="rootList">根っこの一次リスト, rootList[繋がり番号], 枝</param>
        /// <param name="edaCountList">Eda数マスタ</param>
        /// <param name="EdaAttrDic">Eda数マスタ</param>
        private void CalcLengthRange(ref List<List<DbEntity>[]> rootList, List<List<int>> edaCountList, ref Dictionary<string, EdaAttribute> EdaAttrDic)
        {
            // EdaCountList(A int[RootNo]) => 繋がり番号(RootNo)による枝数(A)
            // List<DbEntity>[] のRoot => EdaRootData[][] 番号(i)が繋がり番号
            // List<DbEntity>[] の枝 => EdaRootData[i][] 番号(j)が枝(A)番号(j<A)
            List<int> edaCounts = edaCountList[0];
            // With no path-end entries for the top level there are no runs to fill, so the method
            // leaves every attribute unchanged. For levels above 1 the loop below reads
            // edaCountList[i - 1], so edaCountList needs at least rootList.Count - 1 entries.
            if (edaCounts.Count < 1) return;

            // EdaCountList => 繋がり番号による枝数 => List<EdaAttribute>[PathEndNumber]
            // PathEndNumber: 連続する管路の通し番号
            List<EdaAttribute>[] rightRuns = new List<EdaAttribute>[edaCounts.Count];
            // rightRuns and leftRuns are indexed by the path-end number counted in the top-level pass, so
            // that count must stay below edaCountList[0].Count or the Add calls throw. rightRuns holds
            // the right-hand run of each path end and leftRuns the left-hand run.
            List<EdaAttribute>[] leftRuns = new List<EdaAttribute>[edaCounts.Count];
            // Every slot starts as an empty list, so the Add calls below never hit a null list.
            for (int i = 0; i < edaCounts.Count; i++)
            {
                rightRuns[i] = new List<EdaAttribute>();
                leftRuns[i] = new List<EdaAttribute>();
            }

            EdaAttribute edaAttr;

            FacilityEntity fent;

            // 一次下のループ
            for (int i = 0; i < rootList.Count; i++)
            {
                // Level 1 of rootList is never read. Only level 0 (the headers), level 2 and
                // deeper levels change attributes.
                if (i == 1) continue;
                List<DbEntity>[] entities = rootList[i];

                if (i > 1)
                {
                    // For level i above 1, edaCounts[j] is the 1-based path-end number of list j.
                    // The connectionNum = edaCounts[j] - 1 lines below turn it into the slot in
                    // leftRuns or rightRuns.
                    edaCounts = edaCountList[i - 1];
                }

                // 二次下のループ
                for (int j = 0; j < entities.Length; j++)
                {
                    // Null and empty lists are skipped, so entities[j][0] is safe to read in every
                    // branch below.
                    if (entities[j] == null || entities[j].Count == 0) continue;

                    if (i == 0)// 繋がり番号0
                    {
                        // 始まり繋がり番号と枝番のところから
                        // 1本目がEdaのヘッダー
                        // 2本目もEdaのヘッダー
                        //   それ以外の枝はEdaのヘッダーではないため、 以上を首になる

                        // 長さ方向の寸法値を持っているEdaAttributeのみ、
                        // 繋がり番号(edaCount=pathEndNumber)ごとに整理、retList1, retList2

                        FacilityEntity headerEntity = null;
                        // isSame is true between a branching node and the next single-branch node.
                        // That next node closes the current path end on the right side.
                        bool isSame = false;
                        // The counter is declared inside the j loop, so it restarts at 0 for every
                        // top-level list, and all lists write into the same run slots starting
                        // from slot 0.
                        int countPathEndAtOneLine = 0;//繋がり番号をつける
                        for (int k = 0; k < entities[j].Count; k++)
                        {
                            fent = entities[j][k] as FacilityEntity;

                            // Poly headers are checked before the branching test, so a header node
                            // never takes the branching/single path below even if it has several
                            // branches.
                            if (fent.IsPolyHeader())
                            {
                                if (!fent.IsPolyHeader_T() && !fent.IsPolyHeader_C())
                                {
                                    if (fent.IsPolyHeader_L())
                                    {
                                        // An L header is a path end by itself. The same object
                                        // goes first into both the left and the right run of one
                                        // slot.
                                        leftRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID.ToString()]);
                                        rightRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID.ToString()]);
                                        countPathEndAtOneLine++;
                                    }
                                }
                                else
                                {
                                    // C and T headers add one path end per chained key "ID-no",
                                    // from no = 2 (C) or 3 (T) up to ChainedItems.Count inclusive.
                                    // With ChainedItems.Count 4, a C header adds ID-2, ID-3 and
                                    // ID-4 (three slots) and a T header adds ID-3 and ID-4 (two
                                    // slots). A missing key makes the dictionary indexer throw
                                    // KeyNotFoundException.
                                    int startNo = fent.IsPolyHeader_C() ? 2 : 3;
                                    for (int no = startNo; no <= fent.ChainedItems.Count; no++)
                                    {
                                        leftRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID + "-" + no]);
                                        rightRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID + "-" + no]);
                                        countPathEndAtOneLine++;
                                    }
                                }
                            }
                            else if (fent.IsPolyHeaderParts())
                            {
                                // Header parts are a path end of their own only when their node
                                // has the L90 shape. Other header parts are passed over and leave
                                // isSame and headerEntity as they were.
                                if (fent.ContainerNode.IsShapeL90())
                                {
                                    leftRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID.ToString()]);
                                    rightRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID.ToString()]);
                                    countPathEndAtOneLine++;
                                }
                            }
                            else if (fent.ContainerNode.BranchNodeCount > 1)
                            {
                                // The last single node seen before this branching node becomes the
                                // left end of the current slot. If no single node came first,
                                // nothing is added on the left, but isSame is still set.
                                if (headerEntity != null)
                                {
                                    leftRuns[countPathEndAtOneLine].Add(EdaAttrDic[headerEntity.ID.ToString()]);
                                }
                                isSame = true;
                            }
                            else
                            {
                                if (!isSame)
                                {
                                    // Until a branching node is met, each single node just
                                    // replaces the candidate left end.
                                    headerEntity = fent;
                                }
                                else
                                {
                                    // For the sequence A (single), B (branching), C (single):
                                    // leftRuns[0] gets A, rightRuns[0] gets C, and the path-end count
                                    // becomes 1.
                                    rightRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID.ToString()]);
                                    // The closing node also becomes the next left-end candidate,
                                    // so a following branching node starts the next slot from it.
                                    headerEntity = fent;
                                    isSame = false;
                                    countPathEndAtOneLine++;
                                }
                            }
                        }
                    }
                    else if (i == 2)
                    {
                        // Edaヘッダーの下のセグメントたち
                        // 一番下の距離は、「リンケージステー」の寸法が使われる
                        if (EdaAttrDic[((FacilityEntity)entities[j][0]).ID.ToString()].EntDirection == EdaAttribute.EntityDirection.Left)
                        {
                            // The direction of the segment's own attribute picks the run. On the
                            // left, every entry already in the run gains 1 and the new segment is
                            // appended with no increase. Starting from [H] and adding three
                            // segments, H ends at +3, S1 at +2, S2 at +1 and S3 at +0.
                            int connectionNum = edaCounts[j] - 1;
                            List<EdaAttribute> attributes = leftRuns[connectionNum];

                            // 一つ前のセグメントの確認
                            // 一つ前に似たようなセグメントがあれば、2つ目のセグメントは長さを伸ばしてOK
                            for (int b = 0; b < attributes.Count; b++)
                            {
                                attributes[b].LengthRange += 1;
                            }

                            // 常に一つ目が+0.0ですので、比較は二つ目以降のEdaAttribute から。
                            // その為、↑にあるように、長さをプラスして。。。。って、計算させた。
                            attributes.Add(EdaAttrDic[((FacilityEntity)entities[j][0]).ID.ToString()]);

                        }
                        else if (EdaAttrDic[((FacilityEntity)entities[j][0]).ID.ToString()].EntDirection == EdaAttribute.EntityDirection.Right)
                        {
                            int connectionNum = edaCounts[j] - 1;
                            List<EdaAttribute> attributes = rightRuns[connectionNum];

                            // The first entry of a right run can be the same object as the first
                            // entry of the left run, because level-0 headers go into both. On the
                            // right side that entry counts in LengthRangeR, so its left count in
                            // LengthRange is not mixed with the right one.
                            for (int b = 0; b < attributes.Count; b++)
                            {
                                if (b == 0)
                                {
                                    attributes[b].LengthRangeR += 1;
                                }
                                else
                                {
                                    attributes[b].LengthRange += 1;
                                }
                            }
                            // The segment is appended after the loop, so the new segment itself
                            // gains nothing. A segment whose direction is neither Left nor Right
                            // is not added to any run.
                            attributes.Add(EdaAttrDic[((FacilityEntity)entities[j][0]).ID.ToString()]);
                        }
                    }
                    else if (i > 2)
                    {
                        // edaCount drops by one per pass and the loop repeats while it is above 2.
                        // Level 3 climbs once, level 4 twice, and so on.
                        int edaCount = i;
                        uint id = ((FacilityEntity)entities[j][0]).ID;
                        bool isSkip = false;

                        // 親を見つけて、2つ以上branchが設定されているeda attrが見つかれば、ループを抜ける
                        // 抜けた時に、親eda番目が 右 or 左 で、かつ、最後のedaであれば -2, edaではなければ-1する。
                        do
                        {
                            // Every lookup uses the ID as a string key. An ID without an entry
                            // makes the indexer throw.
                            EdaAttribute currentEdaAttr = EdaAttrDic[id.ToString()];
                            EdaAttribute parentEdaAttr = currentEdaAttr.parent;

                            // An attribute with no parent cannot be placed under a branching
                            // ancestor, so the whole list j is skipped.
                            if (parentEdaAttr == null)
                            {
                                isSkip = true;
                                break;
                            }

                            // Climbs to the nearest ancestor that has at least two branches.
                            // Single-branch ancestors are passed over.
                            while (parentEdaAttr.branches.Count < 2)
                            {
                                parentEdaAttr = parentEdaAttr.parent;
                                if (parentEdaAttr == null) break;
                            }

                            if (parentEdaAttr == null)
                            {
                                isSkip = true;
                                break;
                            }

                            // Each pass finds the next branching ancestor above and eda, its child
                            // on the climbed path. The climb stops at an ancestor that was entered
                            // through any branch other than branches[0]. When the path came
                            // through branches[0], that ancestor's branches[1] gains 1 if it faces
                            // the same way as the current attribute, and the search resumes with
                            // the ancestor's parent as the new eda.
                            while (true)
                            {
                                EdaAttribute eda = parentEdaAttr;
                                parentEdaAttr = parentEdaAttr.parent;
                                if (parentEdaAttr != null)
                                {
                                    do
                                    {
                                        if (parentEdaAttr.branches.Count >= 2) break;
                                        eda = parentEdaAttr;
                                        parentEdaAttr = parentEdaAttr.parent;
                                    } while (parentEdaAttr != null);

                                    if (parentEdaAttr != null)
                                    {
                                        // GetHeaderEndRoot inserts the continuing run at index 0
                                        // of a branching parent and appends side branches. Here
                                        // branches[0] is therefore the main run and branches[1]
                                        // the first side branch.
                                        if (parentEdaAttr.branches[0] != eda)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            EdaAttribute brEda = parentEdaAttr.branches[1];
                                            if (brEda.EntDirection == currentEdaAttr.EntDirection)
                                            {
                                                brEda.LengthRange += 1;
                                            }
                                        }
                                    }
                                }

                                if (parentEdaAttr != null) parentEdaAttr = parentEdaAttr.parent;
                                if (parentEdaAttr == null) break;
                            }

                            // Reaching the root without a stopping ancestor skips list j entirely,
                            // so its run gets no increase.
                            if (parentEdaAttr == null)
                            {
                                isSkip = true;
                                break;
                            }

                            // The side branch of the stopping ancestor gains 1 only when it faces
                            // the opposite way from the current attribute. It also becomes the
                            // starting point (id) of the next pass.
                            edaAttr = parentEdaAttr.branches[1];

                            // 一つの親eda(parentEdaAttr)から2branchがでていて、
                            // 枝のedaが異なる方向(Right or Left) => 四角く管路が切れこんでいる。
                            // そうでない条件(これまで、四角く構成される構成ではない事を確認してきたため、それ以外は取得しない)
                            if (edaAttr.EntDirection != currentEdaAttr.EntDirection)
                            {
                                edaAttr.LengthRange += 1;
                            }

                            edaCount = edaCount - 1;
                            id = edaAttr.ID;
                        } while (edaCount > 2);

                        if (isSkip) continue;

                        // The last side branch found chooses the run by its direction. Only
                        // entries before it in that run gain 1. If it is not in the run, the scan
                        // never starts and nothing changes.
                        if (id != 0)
                        {
                            EdaAttribute parentEda = EdaAttrDic[id.ToString()];
                            EdaAttribute.EntityDirection dir = parentEda.EntDirection;
                            if (dir == EdaAttribute.EntityDirection.Left)
                            {
                                int connectionNum = edaCounts[j] - 1;
                                List<EdaAttribute> attributes = leftRuns[connectionNum];
                                bool start = false;
                                // Scans from the end. For the run [H, S1, S2, S3] with parentEda
                                // at S2, S3 and S2 stay as they are, while S1 and H each gain 1.
                                for (int b = attributes.Count - 1; b >= 0; b--)
                                {
                                    if (start == false)
                                    {
                                        if (parentEda == attributes[b])
                                        {
                                            start = true;
                                        }
                                    }
                                    else
                                    {
                                        attributes[b].LengthRange += 1;
                                    }
                                }
                            }
                            else if (dir == EdaAttribute.EntityDirection.Right)
                            {
                                int connectionNum = edaCounts[j] - 1;
                                List<EdaAttribute> attributes = rightRuns[connectionNum];
                                bool start = false;
                                for (int b = attributes.Count - 1; b >= 0; b--)
                                {
                                    if (start == false)
                                    {
                                        if (parentEda == attributes[b])
                                        {
                                            start = true;
                                        }
                                    }
                                    else if (b == 0)
                                    {
                                        attributes[b].LengthRangeR += 1;
                                    }
                                    else
                                    {
                                        attributes[b].LengthRange += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 枝の有効長を計算します。
        /// </summary>
        /// <param name="rootList">根っこの一次リスト, rootList[繋がり番号], 枝</param>
        /// <param name="edaCountList">Eda数マスタ</param>
        /// <param name="EdaAttrDic">Eda数マスタ</param>
        private void CalcLengthRange(ref List<List<DbEntity>[]> rootList, List<List<int>> edaCountList, ref Dictionary<uint, EdaAttribute> EdaAttrDic)
        {
            // EdaCountList(A int[RootNo]) => 繋がり番号(RootNo)による枝数(A)
            // List<DbEntity>[] のRoot => EdaRootData[][] 番号(i)が繋がり番号
            // List<DbEntity>[] の枝 => EdaRootData[i][] 番号(j)が枝(A)番号(j<A)
            List<int> edaCounts = edaCountList[0];
            // Follows the same procedure as the string-keyed overload, with attributes keyed by
            // the uint entity ID. Here level 0 uses only the branching/single-node pattern, with
            // no poly-header cases, and right runs add to LengthRange for every entry, including
            // the first.
            if (edaCounts.Count < 1) return;

            // EdaCountList => 繋がり番号による枝数 => List<EdaAttribute>[PathEndNumber]
            // PathEndNumber: 連続する管路の通し番号
            List<EdaAttribute>[] rightRuns = new List<EdaAttribute>[edaCounts.Count];
            List<EdaAttribute>[] leftRuns = new List<EdaAttribute>[edaCounts.Count];
            for (int i = 0; i < edaCounts.Count; i++)
            {
                rightRuns[i] = new List<EdaAttribute>();
                leftRuns[i] = new List<EdaAttribute>();
            }

            EdaAttribute edaAttr;

            FacilityEntity fent;

            // 一次下のループ
            for (int i = 0; i < rootList.Count; i++)
            {
                if (i == 1) continue;
                List<DbEntity>[] entities = rootList[i];

                if (i > 1)
                {
                    edaCounts = edaCountList[i - 1];
                }

                // 二次下のループ
                for (int j = 0; j < entities.Length; j++)
                {
                    if (entities[j] == null || entities[j].Count == 0) continue;

                    if (i == 0)// 繋がり番号0
                    {
                        // 始まり繋がり番号と枝番のところから
                        // 1本目がEdaのヘッダー
                        // 2本目もEdaのヘッダー
                        //   それ以外の枝はEdaのヘッダーではないため、 以上を首になる

                        // 長さ方向の寸法値を持っているEdaAttributeのみ、
                        // 繋がり番号(edaCount=pathEndNumber)ごとに整理、retList1, retList2

                        FacilityEntity headerEntity = null;
                        bool isSame = false;
                        // As in the other overload, the counter restarts at 0 for every top-level
                        // list j.
                        int countPathEndAtOneLine = 0;//繋がり番号をつける
                        for (int k = 0; k < entities[j].Count; k++)
                        {
                            fent = entities[j][k] as FacilityEntity;

                            // Every node with more than one branch is treated as a split point,
                            // whatever its header type.
                            if (fent.ContainerNode.BranchNodeCount > 1)
                            {
                                if (headerEntity != null)
                                {
                                    leftRuns[countPathEndAtOneLine].Add(EdaAttrDic[headerEntity.ID]);
                                }
                                isSame = true;
                            }
                            else
                            {
                                if (!isSame)
                                {
                                    headerEntity = fent;
                                }
                                else
                                {
                                    rightRuns[countPathEndAtOneLine].Add(EdaAttrDic[fent.ID]);
                                    headerEntity = fent;
                                    isSame = false;
                                    countPathEndAtOneLine++;
                                }
                            }
                        }
                    }
                    else if (i == 2)
                    {
                        // Edaヘッダーの下のセグメントたち
                        // 一番下の距離は、「リンケージステー」の寸法が使われる
                        if (entities[j].Count == 0)
                        {
                            ValleLia.Application.Message.Stock.Error("枝の作図ができませんでした。流れ方向を確認して下さい。");
                        }
                        else
                        {
                            // The attribute of the list's first entity decides the direction. Only
                            // that entity is added to a run, and the rest of list j is not read.
                            FacilityEntity feb = entities[j][0] as FacilityEntity;
                            EdaAttribute e = EdaAttrDic[feb.ID];
                            if (e.EntDirection == EdaAttribute.EntityDirection.Left)
                            {
                                int connectionNum = edaCounts[j] - 1;
                                List<EdaAttribute> attributes = leftRuns[connectionNum];

                                // 一つ前のセグメントの確認
                                // 一つ前に似たようなセグメントがあれば、2つ目のセグメントは長さを伸ばしてOK
                                foreach (EdaAttribute at in attributes)
                                {
                                    at.LengthRange += 1;
                                }

                                // 常に一つ目が+0.0ですので、比較は二つ目以降のEdaAttribute から。
                                // その為、↑にあるように、長さをプラスして。。。。って、計算させた。
                                attributes.Add(EdaAttrDic[feb.ID]);

                            }
                            else if (EdaAttrDic[feb.ID].EntDirection == EdaAttribute.EntityDirection.Right)
                            {
                                int connectionNum = edaCounts[j] - 1;
                                List<EdaAttribute> attributes = rightRuns[connectionNum];

                                // Unlike the string-keyed overload, the first entry of the right
                                // run also gains LengthRange rather than LengthRangeR.
                                foreach (EdaAttribute at in attributes)
                                {
                                    at.LengthRange += 1;
                                }
                                attributes.Add(EdaAttrDic[feb.ID]);
                            }
                        }
                    }
                    else if (i > 2)
                    {
                        if (entities[j].Count == 0)
                        {
                            ValleLia.Application.Message.Stock.Error("枝の作図ができませんでした。流れ方向を確認して下さい。");
                            continue;
                        }

                        int edaCount = i;
                        uint id = (entities[j][0] as FacilityEntity).ID;
                        bool isSkip = false;

                        // 親を見つけて、2つ以上branchが設定されているeda attrが見つかれば、ループを抜ける
                        // 抜けた時に、親eda番目が 右 or 左 で、かつ、最後のedaであれば -2, edaではなければ-1する。
                        do
                        {
                            // The climb is the same as in the string-keyed overload, but it looks
                            // up attributes directly by uint ID.
                            EdaAttribute currentEdaAttr = EdaAttrDic[id];
                            EdaAttribute parentEdaAttr = currentEdaAttr.parent;

                            if (parentEdaAttr == null)
                            {
                                isSkip = true;
                                break;
                            }

                            while (parentEdaAttr.branches.Count < 2)
                            {
                                parentEdaAttr = parentEdaAttr.parent;
                                if (parentEdaAttr == null) break;
                            }

                            if (parentEdaAttr == null)
                            {
                                isSkip = true;
                                break;
                            }

                            while (true)
                            {
                                EdaAttribute eda = parentEdaAttr;
                                parentEdaAttr = parentEdaAttr.parent;
                                if (parentEdaAttr != null)
                                {
                                    do
                                    {
                                        if (parentEdaAttr.branches.Count >= 2) break;
                                        eda = parentEdaAttr;
                                        parentEdaAttr = parentEdaAttr.parent;
                                    } while (parentEdaAttr != null);

                                    if (parentEdaAttr != null)
                                    {
                                        if (parentEdaAttr.branches[0] != eda)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            EdaAttribute brEda = parentEdaAttr.branches[1];
                                            if (brEda.EntDirection == currentEdaAttr.EntDirection)
                                            {
                                                brEda.LengthRange += 1;
                                            }
                                        }
                                    }
                                }

                                if (parentEdaAttr != null) parentEdaAttr = parentEdaAttr.parent;
                                if (parentEdaAttr == null) break;
                            }

                            if (parentEdaAttr == null)
                            {
                                isSkip = true;
                                break;
                            }

                            edaAttr = parentEdaAttr.branches[1];

                            // 一つの親eda(parentEdaAttr)から2branchがでていて、
                            // 枝のedaが異なる方向(Right or Left) => 四角く管路が切れこんでいる。
                            // そうでない条件(これまで、四角く構成される構成ではない事を確認してきたため、それ以外は取得しない)
                            if (edaAttr.EntDirection != currentEdaAttr.EntDirection)
                            {
                                edaAttr.LengthRange += 1;
                            }

                            edaCount = edaCount - 1;
                            id = edaAttr.ID;
                        } while (edaCount > 2);

                        if (isSkip) continue;

                        // Same backward scan as above: only entries before the found attribute
                        // gain 1, on both sides.
                        if (id != 0)
                        {
                            EdaAttribute e = EdaAttrDic[id];
                            EdaAttribute.EntityDirection dir = e.EntDirection;
                            if (dir == EdaAttribute.EntityDirection.Left)
                            {
                                int connectionNum = edaCounts[j] - 1;
                                List<EdaAttribute> attributes = leftRuns[connectionNum];
                                bool start = false;
                                for (int b = attributes.Count - 1; b >= 0; b--)
                                {
                                    if (start == false)
                                    {
                                        if (e == attributes[b])
                                        {
                                            start = true;
                                        }
                                    }
                                    else
                                    {
                                        attributes[b].LengthRange += 1;
                                    }
                                }
                            }
                            else if (dir == EdaAttribute.EntityDirection.Right)
                            {
                                int connectionNum = edaCounts[j] - 1;
                                List<EdaAttribute> attributes = rightRuns[connectionNum];
                                bool start = false;
                                for (int b = attributes.Count - 1; b >= 0; b--)
                                {
                                    if (start == false)
                                    {
                                        if (e == attributes[b])
                                        {
                                            start = true;
                                        }
                                    }
                                    else
                                    {
                                        // Right-run entries, including the first, gain LengthRange
                                        // here.
                                        attributes[b].LengthRange += 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region IFireCompartmentRoute メンバ

        /// <summary>
        /// Returns true only for an entity on a route node whose BendLengthRealLines_NoFake
        /// parameter converts to a value that Calc.IsNearZero accepts. Every other entity gives
        /// false.
        /// </summary>
        private bool IsNearZeroRoute(FacilityEntity fent)
        {
            bool retb = false;
            string length = null;
            if (fent.ContainerNode.Movement.IsRoute())
            {
                // The buffer is cleared before being passed by ref, so GetParameter starts from
                // null.
                length = null;
                fent.GetParameter("BendLengthRealLines_NoFake", ref length);
                //長さ0の時のみはじく
                if (Calc.IsNearZero(StringConvert.ToDouble(length))) retb = true;
            }
            return retb;
        }

        /// <summary>
        /// Decides whether an entity belongs to a poly-pipe run. A pipe is judged by its own
        /// IsPolyPipe. Any other entity is rejected only when the nearest route node above it, or
        /// the first route node down one of its branches, is a Pipe that is not poly.
        /// </summary>
        private bool IsContainPolyPipe(FacilityEntity fent)
        {
            ContainerNode ncn, ccn;

            int i;
            if (fent != null)
            {
                // The type test is exact. Pipe and PipeBend objects go through the cast, and every
                // other type, including other Pipe subclasses, goes to the neighbour check. A pipe
                // that is not poly, or that fails the cast, reaches the final return false.
                if (fent.GetType() == typeof(Pipe) || fent.GetType() == typeof(PipeBend))
                {
                    Pipe pipe = fent as Pipe;
                    if (pipe != null)
                    {
                        //ポリパイプであるかの判定
                        if (pipe.IsPolyPipe())
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    ncn = fent.ContainerNode;
                    if (ncn != null)
                    {
                        //リストの最初の接続部分の判定
                        ncn = ncn.Parent;
                        if (ncn != null)
                        {
                            while (true)
                            {
                                if (ncn.Movement.IsRoute())
                                {
                                    Pipe pipe = FindEntity(ncn.ID) as Pipe;
                                    if ((pipe != null) && !pipe.IsPolyPipe())
                                    {
                                        return false;
                                    }
                                    break;
                                }
                                else
                                {
                                    ncn = ncn.Parent;
                                    if (ncn == null)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        //リストの中の接続部分の判定
                        ccn = fent.ContainerNode;
                        int cnt = ccn.BranchNodeCount;
                        // Checks each branch in turn by following first branches down to the first
                        // route node. A chain that ends without a route node is accepted.
                        for (i = 0; i < cnt; i++)
                        {
                            ccn = fent.ContainerNode.get_Branch(i);
                            while (ccn != null)
                            {
                                if (ccn.Movement.IsRoute())
                                {
                                    Pipe pipe = FindEntity(ccn.ID) as Pipe;
                                    if ((pipe != null) && !pipe.IsPolyPipe())
                                    {
                                        return false;
                                    }
                                    break;
                                }
                                else if (ccn.BranchNodeCount > 0)
                                {
                                    ccn = ccn.get_Branch(0);
                                }
                                else ccn = null;
                            }
                        }
                        // Returns true when no neighbouring non-poly pipe is found, including for
                        // a fitting that has no route node around it.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one child attribute for a bent route entity. The child hangs under the attribute of
        /// nodep (keyed "ID-no" when no &gt; -1, otherwise just the ID), takes the parent's
        /// direction and LengthRange 1, and is stored under node's ID. Nothing happens when the
        /// entity is missing or has no bend route IDs.
        /// </summary>
        private void CreateEdaAttr(int no, ContainerNode nodep, ContainerNode node, List<uint> removeIDs, ref Dictionary<string, EdaAttribute> edaAttrDic, ref int backDataRouteNo)
        {
            FacilityEntity fent = FindEntity(node.ID) as FacilityEntity;
            if (fent != null)
            {
                List<uint> ids = fent.GetBendRouteIDs();
                if (ids != null)
                {
                    if (ids.Count >= 1)
                    {
                        EdaAttribute edaAttr;
                        if (no > -1)
                        {
                            // The "ID-no" key form matches the keys CalcLengthRange reads for
                            // chained C and T header items. A missing key makes the indexer throw.
                            edaAttr = edaAttrDic[nodep.ID + "-" + no];
                        }
                        else
                        {
                            edaAttr = edaAttrDic[nodep.ID.ToString()];
                        }

                        EdaAttribute edaAttr2 = new EdaAttribute();

                        edaAttr2.parent = edaAttr;

                        if (edaAttr != null) edaAttr.branches.Add(edaAttr2);
                        // The attribute takes the first bend route ID, but it is stored under
                        // node.ID below, so its ID field and its dictionary key can differ.
                        edaAttr2.ID = ids[0];
                        edaAttr2.EntDirection = edaAttr.EntDirection;
                        edaAttr2.LengthRange = 1;

                        // The counter is passed by ref and increased before use. If it was 4 on
                        // entry, this attribute gets BackDataNo 5 and the caller sees 5.
                        backDataRouteNo++;
                        edaAttr2.BackDataNo = backDataRouteNo;

                        edaAttrDic[node.ID.ToString()] = edaAttr2;

                        // Every bend route ID after the first goes into removeIDs.
                        // GetHeaderEndRoot checks removeIDs to skip those entities.
                        ids.RemoveAt(0);
                        if (removeIDs != null)
                        {
                            removeIDs.AddRange(ids);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks a run from node until a junction, a node already visited, or the end. It chains an
        /// attribute for each poly entity under the attribute keyed by stredano and records side
        /// branches reported by GetNumberingNodeOfOtherNodeSide. It returns the number of side
        /// branches that got an attribute.
        /// </summary>
        private int GetHeaderEndRoot(ContainerNode node, List<DbEntity> entities, ref List<uint> removeIDs, ref List<ContainerNode> branches, ref Dictionary<string, EdaAttribute> edaAttrDic, string stredano, ref int backDataRouteNo)
        {
            EdaAttribute edaAttr;
            EdaAttribute edaAttr2;

            ContainerNode node2;

            FacilityEntity fent;

            FacilityEntity fent2;
            FacilityEntity fent3;
            string str = null;

            int cCount = 0;

            List<uint> ids;

            int cntNodeBranches = 0;

            List<ContainerNode> headerNodes = new List<ContainerNode>();

            // rootEdaAttr moves down the run as each accepted entity becomes the parent of the
            // next one.
            EdaAttribute rootEdaAttr = edaAttrDic[stredano];
            // Despite its name, this holds the previously visited ContainerNode, starting at
            // node's parent, so that each step moves away from where the walk came from.
            ContainerNode lastRootEdaAttr = node.Parent;

            node2 = node;

            if (node != null)
            {
                // headerNodes stops the walk if the next-node call leads back to a node already
                // visited.
                while (node2.Movement.IsJunction() != true && !headerNodes.Contains(node2))
                {
                    headerNodes.Add(node2);
                    fent = FindEntity(node2.ID) as FacilityEntity;
                    if ((fent != null) && !removeIDs.Contains(fent.ID))
                    {

                        ids = fent.GetBendRouteIDs();
                        // For a bend with several route IDs, all but the first go into removeIDs,
                        // so later nodes of the same bend are skipped by this walk.
                        if (ids != null && (ids.Count > 1))
                        {
                            ids.RemoveAt(0);
                            removeIDs.AddRange(ids);
                        }

                        // Checked again after the additions above, so an entity whose ID was just
                        // added to removeIDs gets no attribute.
                        if (!removeIDs.Contains(fent.ID))
                        {
                            if (IsContainPolyPipe(fent) == true)
                            {
                                entities.Add(fent);
                                // An existing attribute is reused, so its parent, ID, direction
                                // and length fields are overwritten in place.
                                if (edaAttrDic.ContainsKey(fent.ID.ToString()))
                                {
                                    edaAttr = edaAttrDic[fent.ID.ToString()];
                                }
                                else
                                {
                                    edaAttr = new EdaAttribute();
                                }

                                edaAttr.parent = rootEdaAttr;

                                if (rootEdaAttr != null)
                                {
                                    // Under a branching parent the continuing run is inserted at
                                    // index 0 and side branches are appended. CalcLengthRange
                                    // relies on this order when it reads branches[0] and
                                    // branches[1].
                                    if ((FindEntity(rootEdaAttr.ID) as FacilityEntity).ContainerNode.BranchNodeCount > 1)
                                    {
                                        rootEdaAttr.branches.Insert(0, edaAttr);
                                    }
                                    else
                                    {
                                        rootEdaAttr.branches.Add(edaAttr);
                                    }
                                }
                                edaAttr.ID = fent.ID;
                                edaAttr.EntDirection = EdaAttribute.EntityDirection.Right;
                                // Only route segments get LengthRange 1 and a new BackDataNo.
                                // Fittings get 0 and keep whatever BackDataNo they had.
                                if (fent.ContainerNode.Movement.IsRoute())
                                {
                                    edaAttr.LengthRange = 1;

                                    backDataRouteNo++;
                                    edaAttr.BackDataNo = backDataRouteNo;
                                }
                                else
                                {
                                    edaAttr.LengthRange = 0;

                                }
                                edaAttrDic[fent.ID.ToString()] = edaAttr;

                                rootEdaAttr = edaAttr;
                            }
                        }
                    }

                    cntNodeBranches = branches.Count;
                    ContainerNode lr = node2;
                    // The next-node call can append nodes to branches. Comparing the count with
                    // cntNodeBranches shows whether a side branch appeared at this step.
                    node2 = node2.GetNumberingNodeOfOtherNodeSide(lastRootEdaAttr, branches);
                    lastRootEdaAttr = lr;

                    if (cntNodeBranches != branches.Count)
                    {
                        // Only the most recently appended branch node is examined at this step.
                        fent3 = FindEntity(branches[branches.Count - 1].ID) as FacilityEntity;


                        if (fent3 != null)
                        {
                            // An accepted side branch gets an attribute under the attribute of the
                            // node just left (lr); that key must already exist, or the indexer
                            // throws. A rejected or unknown branch is removed from the caller's
                            // list, so branches keeps only accepted side branches.
                            if (IsContainPolyPipe(fent3) == true)
                            {
                                edaAttr2 = edaAttrDic[lr.ID.ToString()];
                                if (edaAttrDic.ContainsKey(fent3.ID.ToString()))
                                {
                                    edaAttr = edaAttrDic[fent3.ID.ToString()];
                                }
                                else
                                {
                                    edaAttr = new EdaAttribute();
                                }

                                edaAttr.parent = edaAttr2;

                                if (edaAttr2 != null) edaAttr2.branches.Add(edaAttr);
                                edaAttr.ID = fent3.ID;

                                // The side branch's Left or Right direction comes from
                                // GetHeaderDirection applied to the run's vector and the branch's
                                // vector.
                                edaAttr.EntDirection = GetHeaderDirection(lr.Movement.Vector, branches[branches.Count - 1].Movement.Vector);
                                edaAttr.LengthRange = 1;

                                backDataRouteNo++;
                                edaAttr.BackDataNo = backDataRouteNo;

                                edaAttrDic[fent3.ID.ToString()] = edaAttr;
                                cCount++;
                            }
                            else branches.RemoveAt(branches.Count - 1);
                        }
                        else branches.RemoveAt(branches.Count - 1);
                    }

                    if (node2 == null) break;
                }
            }

            // A run of more than two entities that ends with a Joint followed by a route shorter
            // than 50 loses that last pipe. For example, a length of "30" gives 30 < 50. The pipe
            // is removed from entities and from the joint's branches, but its attribute stays in
            // edaAttrDic.
            if (entities.Count > 2)
            {
                fent2 = entities[entities.Count - 2] as FacilityEntity;
                if (fent2 != null)
                {
                    fent = entities[entities.Count - 1] as FacilityEntity;
                    // The Joint test is an exact type match.
                    if (fent2.GetType() == typeof(Joint))
                    {
                        if (fent != null)
                        {
                            if (fent.ContainerNode.Movement.IsRoute() == true)
                            {
                                str = null;
                                fent.GetParameter("BendLengthRealLines_NoFake", ref str);
                                if (StringConvert.ToDouble(str) < 50) // 0.05 * 1000mm
                                {
                                    //remove last Object Pipe.
                                    edaAttr2 = edaAttrDic[fent2.ID.ToString()];
                                    edaAttr2.branches.Remove(edaAttrDic[fent.ID.ToString()]);
                                    entities.RemoveAt(entities.Count - 1);
                                }
                            }
                        }
                    }
                }
            }

            // cCount counts only the side branches that got an attribute, not the entities added
            // to the run.
            return cCount;
        }

        /// <summary>
        /// 判+の判定
        /// </summary>
        /// <param name="fent"></param>
        /// <param name="fent2"></param>
        /// <returns></returns>
        private bool IsNormal(FacilityEntity fent, FacilityEntity fent2)
        {
            int i;
            ContainerNode cn;

            bool ret = true;

            cn = fent.ContainerNode;
            // With no ContainerNode or no fent2 the result is true. Otherwise it is true only when
            // fent2's ID equals the ID of one of cn's direct branches.
            if (cn != null && fent2 != null)
            {
                for (i = 0; i < cn.BranchNodeCount; i++)
                {
                    if (cn.get_Branch(i).ID == fent2.ID)
                    {
                        return ret;
                    }
                }
                ret = false;
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Spreads purposeID along a chain of connector nodes (ID 0), moving away from nodeBefore.
        /// Purpose IDs are set on the way back from the recursion, from the far end inward.
        /// </summary>
        private bool SetPurposeIDNext(ContainerNode nodeBefore, ContainerNode node, uint purposeID)
        {
            if (nodeBefore != null && node != null)
            {
                // An entity node ends the chain and returns false. Recursive calls pass only ID-0
                // nodes, so this diffuser assignment happens only when a caller passes an entity
                // node directly, and only while the diffuser's layer still has PurposeID 0.
                if (node.ID != 0)
                {
                    FacilityEntity feFind = FindFacilityEntity(node);
                    if (feFind.IsDiffuser())
                    {
                        ValleLia.Drawing.Layer lFind = FindLayer(feFind.LayerID);
                        if (lFind != null && lFind.PurposeID == 0)
                        {
                            feFind.PurposeID = purposeID;
                            node.PurposeID = purposeID;
                        }
                    }
                    return false;
                }

                // A null next node, or one that already has purposeID, counts as a completed
                // chain. For A(0) -> B(0) -> end, the call on A recurses to B, B finds no next
                // node and takes purposeID, then A takes it.
                ContainerNode cn = node.GetNodeToBranchingNodeOfOtherNodeSide(nodeBefore);
                bool chainComplete = false;
                if (cn != null && purposeID != cn.PurposeID)
                {
                    // The recursion continues only through connector nodes. A next node with a
                    // nonzero ID and a different purpose leaves chainComplete false.
                    if (cn.ID == 0)
                    {
                        chainComplete = SetPurposeIDNext(node, cn, purposeID);
                    }
                }
                else chainComplete = true;

                // A node gets the purpose only when everything beyond it completed, so an
                // unfinished chain leaves every node in it unchanged.
                if (chainComplete) node.PurposeID = purposeID;
                return chainComplete;
            }
            return false;
        }
    }
}
