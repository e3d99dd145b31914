/*
 * Works out which joint part fits a chain of routed items, and answers lookups about this subset's
 * pipe and joint entries. The main FindByPath builds a fresh PartsSubSetJointTypeNode and
 * PartsSubSetJointData from the input's folder. It then calls the node's Find in fallback stages:
 * straight, with chain entries 1 and 2 swapped, over every branch, swapped over every branch, and
 * in plan mode a free joint by shape type. It returns the ID with a reverse flag and a result
 * code. Other members read the pipes and joints lists, many of them only the first pipe, or add
 * joint entries keyed by joint group path.
 */
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;
using ValleLia.Primitives;

//--------------------------------------------------------------------------------------------------
// 継手部材のサブセットクラス
//--------------------------------------------------------------------------------------------------
namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 継手部材のサブセットクラスの定義
    /// </summary>
    public partial class PartsSubSet : SystemEntity, System.IComparable
    {
        /// <summary>
        /// パスから部材IDを検索する
        /// </summary>
        /// <param name="partsID">部材ID</param>
        /// <param name="items">チェーンアイテム</param>
        /// <param name="parentNo">親アイテム番号</param>
        /// <param name="noUseFreeJoint">フリー継手使用しない場合はTrue</param>
        /// <param name="reverse">反転順検索する場合はTrue</param>
        /// <returns>見つかったら部材IDを、見つからなかったら見つからなかった部材IDを返す</returns>
        public PartsID FindByPath(PartsID partsID, ChainedItems items, short parentNo, bool noUseFreeJoint, ref bool reverse)
        {
            // The starting value is never read, because the overload below sets findResult to
            // NotFound first. This wrapper then drops the final result code and passes back only
            // the ID and the reverse flag.
            PartsSubSetJointData.FindResult findResult = PartsSubSetJointData.FindResult.Match;
            return FindByPath(partsID, items, parentNo, noUseFreeJoint, ref reverse, ref findResult);
        }

        /// <summary>
        /// パスから部材IDを検索する
        /// </summary>
        /// <param name="partsID">部材ID</param>
        /// <param name="items">チェーンアイテム</param>
        /// <param name="parentNo">親アイテム番号</param>
        /// <param name="noUseFreeJoint">フリー継手使用しない場合はTrue</param>
        /// <param name="reverse">反転順検索する場合はTrue</param>
        /// <param name="findResult">継手検索結果</param> 
        /// <returns>見つかったら部材IDを、見つからなかったら見つからなかった部材IDを返す</returns>
        public PartsID FindByPath(PartsID partsID, ChainedItems items, short parentNo, bool noUseFreeJoint, ref bool reverse, ref PartsSubSetJointData.FindResult findResult)
        {
            if (Application.Debug)
            {
                Application.Message.Debug("継手検索表示", "継手の検索を開始します" + " ( shapePath = " + partsID.FullID + " )");
            }
            // Both outputs are reset first, so every early return reports no reversal and NotFound
            // unless a later step overwrites them. That includes the failed data load below.
            reverse = false;
            findResult = PartsSubSetJointData.FindResult.NotFound;

            // 継手部材データ
            PartsSubSetJointData jointData;

            // 継手部材ノード
            PartsSubSetJointTypeNode node;

            // The node and its joint data are built anew on every call from this subset, so
            // nothing is cached between calls. UpdateFromParts loads from the fixed JointName and
            // the input's folder path.
            node = new PartsSubSetJointTypeNode(this);

            // 継手部材データ作成
            jointData = new PartsSubSetJointData(this);
            jointData.JointName = "name";
            jointData.AssemblyPath = partsID.FolderFullID;

            // 継手部材フォルダ
            PartsFolder jointFolder;

            jointFolder = jointData.GetPartsFolder();
            // When the joint data cannot be filled from the parts folder, no search runs. The ID
            // from PartsID.GetQuestionPartsID is returned, with findResult still NotFound and
            // reverse false.
            if (!jointData.UpdateFromParts(jointFolder))
            {
                // The language starts as the one GetJointLanguage picks and is replaced by the
                // input ID's own language when partsID is present.
                var answerLanguage = GetJointLanguage();
                if (partsID != null)
                {
                    answerLanguage = partsID.GetPartsLanguage();
                }
                if (Application.Debug)
                {
                    Application.Message.Debug("継手検索表示", "検索結果=" + PartsID.GetQuestionPartsID(answerLanguage).FullID + 
                                                              "  反転 = " + reverse.ToString() +
                                                                    " : " + findResult.ToString());
                }

                return PartsID.GetQuestionPartsID(answerLanguage);
            }
            node.JointData = jointData;

            // 継手部材ID
            PartsID id = null;

            // サイズテーブル
            SizeTable table;

            // The application-wide size table is kept only for pipe weld points; every other input
            // uses the table from this document's settings.
            table = Application.SizeTable;

            if (!partsID.IsPipeWeldPoint()) 
            {
                table = FacilityItems.Size.GetSizeTable(DocumentSettings);
            }

            // 検索結果
            PartsSubSetJointData.FindResult result;

            // 検索ノード
            int resultNodeNo = 0;

            // 検索キー寸法
            double findkeysize = 0;

            // 子継手ルートモードの場合
            if (node.JointData.RootNo != 1)
            {
                // When RootNo is anything other than 1, the search starts at chain item 0 and
                // parentNo is ignored; with RootNo 1 it starts at parentNo. The false argument
                // keeps this first pass from exploring every branch node, which the later fallback
                // does.
                result = node.Find(table, items, 0, ref id, ref findkeysize, false, ref resultNodeNo);
            }
            else
            {
                result = node.Find(table, items, parentNo, ref id, ref findkeysize, false, ref resultNodeNo);
            }

            // 検索成功の場合は反転検索を行わない
            bool found = (id != null) &&
                         (result == PartsSubSetJointData.FindResult.Match || result == PartsSubSetJointData.FindResult.Sizeuped || result == PartsSubSetJointData.FindResult.MismatchesRoot);

            // The fallbacks run only when the first pass gave no ID, or a result other than Match,
            // Sizeuped or MismatchesRoot. An ID that is present but empty still counts as found
            // here, so it skips the swapped and exhaustive searches.
            if (!found)
            {
                // 検索結果の調整（部分条件の一致を一致として扱う）
                if (result == PartsSubSetJointData.FindResult.MatchPartCondition)
                {
                    // Partial-condition results are promoted to their full counterparts so the
                    // comparisons below treat them as real hits. Example: an original
                    // MatchPartCondition becomes Match. After that, a swapped Sizeuped or
                    // MismatchesRoot can no longer replace it, since those only replace NotFound.
                    result = PartsSubSetJointData.FindResult.Match;
                }
                else if (result == PartsSubSetJointData.FindResult.SizeupedPartCondition)
                {
                    result = PartsSubSetJointData.FindResult.Sizeuped;
                }
                else if (result == PartsSubSetJointData.FindResult.MismatchesRootPartCondition)
                {
                    result = PartsSubSetJointData.FindResult.MismatchesRoot;
                }
                else if (result == PartsSubSetJointData.FindResult.MismatchesCondition)
                {
                    // MismatchesCondition is demoted to NotFound, which lets the weaker swapped or
                    // node-1 results below replace it.
                    result = PartsSubSetJointData.FindResult.NotFound;
                }

                // 反転時の部材ID
                PartsID reversePartsID = null;

                // 反転チェーンアイテム
                ChainedItems reverseItems = null;

                // 反転有無
                bool reverseFlag = false;

                // 同一接続の場合はTrue
                if (jointData.IsSameJunctions())
                {
                    // Equal junctions on both ends become the reverse flag passed to
                    // IsReverseChainedItem; the later exhaustive retry forces this flag to true
                    // instead.
                    reverseFlag = true;
                }

                // チェーンアイテムを反転して検索するか
                if (IsReverseChainedItem(reverseFlag, jointData.ReverseJunction(), items[1], items[2], table))
                {
                    // チェーンアイテムを反転
                    reverseItems = PartsSubSetJoint.ExchangeChainedItemSize(items, 1, 2);

                    // 反転した場合の検索
                    PartsSubSetJointData.FindResult reverseResult;
                    // The swapped chain exchanges the sizes of entries 1 and 2 and is always
                    // searched from node 1, whatever parentNo is. It writes into reversePartsID,
                    // so id stays unchanged until the rules below decide.
                    reverseResult = node.Find(table, reverseItems, 1, ref reversePartsID, ref findkeysize, false, ref resultNodeNo);

                    // 反転した場合の方が検索条件の合致状態が高い場合は元の検索結果を置き換える
                    bool useReverse = false;

                    // A swapped Match always wins. A swapped MatchPartCondition wins only when the
                    // original is NotFound and id is null or non-empty. A swapped Sizeuped or
                    // MismatchesRoot wins only over NotFound, and any other swapped result never
                    // replaces. Example: original MismatchesCondition, now NotFound, against
                    // swapped Sizeuped gives Sizeuped, reverse true and the swapped ID.
                    if (reverseResult == PartsSubSetJointData.FindResult.Match)
                    {
                        useReverse = true;
                    }
                    else if (reverseResult == PartsSubSetJointData.FindResult.MatchPartCondition)
                    {
                        useReverse = (result == PartsSubSetJointData.FindResult.NotFound) && ((id == null) || (!id.IsEmpty()));
                    }
                    else if (reverseResult == PartsSubSetJointData.FindResult.Sizeuped)
                    {
                        useReverse = (result == PartsSubSetJointData.FindResult.NotFound);
                    }
                    else if (reverseResult == PartsSubSetJointData.FindResult.MismatchesRoot)
                    {
                        useReverse = (result == PartsSubSetJointData.FindResult.NotFound);
                    }

                    if (useReverse)
                    {
                        // 反転で見つかった場合の品番（反転有）のほうが条件が良いので検索結果を置き換える
                        result = reverseResult;
                        reverse = true;
                        id = reversePartsID;
                    }
                    else
                    {
                        // 元のチェーンアイテムでも検索をする
                        PartsSubSetJointData.FindResult reverseRightResult;

                        // When the swapped search did not win, the unswapped chain is searched
                        // again from node 1 rather than parentNo, reusing reversePartsID as its
                        // output. This retry only happens when the swap test above passed.
                        reverseRightResult = node.Find(table, items, 1, ref reversePartsID, ref findkeysize, false, ref resultNodeNo);

                        // 検索条件の合致状態が高い場合は元の検索結果を置き換える
                        bool useRight = false;

                        // A Match from node 1 always wins; MatchPartCondition, Sizeuped or
                        // MismatchesRoot win only over NotFound. On a win, reverse goes back to
                        // false because this hit came from the unswapped chain.
                        if (reverseRightResult == PartsSubSetJointData.FindResult.Match)
                        {
                            useRight = true;
                        }
                        else if ((reverseRightResult == PartsSubSetJointData.FindResult.MatchPartCondition) ||
                                 (reverseRightResult == PartsSubSetJointData.FindResult.Sizeuped) ||
                                 (reverseRightResult == PartsSubSetJointData.FindResult.MismatchesRoot))
                        {
                            useRight = (result == PartsSubSetJointData.FindResult.NotFound);
                        }

                        if (useRight)
                        {
                            // 反転無しで見つかった品番のほうが条件が良いので検索結果を置き換える
                            result = reverseRightResult;
                            reverse = false;
                            id = reversePartsID;
                        }
                    }
                }

                // 見つからなかった場合は枝ノードを全て探索する
                if ((id == null) || (id.IsEmpty()) || (result == PartsSubSetJointData.FindResult.NotFound))
                {
                    // With nothing usable yet, the search repeats from parentNo with true, which
                    // explores every branch node, and overwrites id and result. If this pass
                    // succeeds, control does not return here but falls through to the shared tail.
                    // There the free-joint stage can still run for a result weaker than Match.
                    result = node.Find(table, items, parentNo, ref id, ref findkeysize, true, ref resultNodeNo);

                    // 見つからなかった場合は枝ノードを全て探索し、かつ、反転してリトライする
                    if ((id == null) || (id.IsEmpty()) || (result == PartsSubSetJointData.FindResult.NotFound))
                    {
                        // チェーンアイテムを反転して検索するか
                        if (IsReverseChainedItem(true, jointData.ReverseJunction(), items[1], items[2], table))
                        {
                            // チェーンアイテムを反転
                            if (reverseItems == null)
                            {
                                // The swapped chain from the earlier test is reused. It is only
                                // built here when that first test failed, because this test passes
                                // true as the reverse flag and can succeed where the first did
                                // not.
                                reverseItems = PartsSubSetJoint.ExchangeChainedItemSize(items, 1, 2);
                            }

                            // 反転した場合の検索
                            result = node.Find(table, reverseItems, 1, ref id, ref findkeysize, true, ref resultNodeNo);
                        }

                        // The swapped exhaustive pass writes straight into id and result. If the
                        // swap test failed, the values from the unswapped exhaustive pass are
                        // judged instead, by the same rule: a non-empty ID and a result other than
                        // NotFound.
                        if ((id != null) && (!id.IsEmpty()) && (result != PartsSubSetJointData.FindResult.NotFound))
                        {
                            // 検索成功
                            string partsFolderFullID = id.ItemID;

                            // 寸法比較により反転する場合
                            if (jointData.IsReverseBySize(partsFolderFullID))
                            {
                                // Here reverse comes from IsReverseBySize on the found ID's
                                // ItemID, not from which chain matched. This branch only ever sets
                                // it true and never clears it.
                                reverse = true;
                            }

                            // 検索結果
                            findResult = result;
                            if (Application.Debug)
                            {
                                Application.Message.Debug("継手検索表示", "検索結果=" + id.FullID +
                                                                          "  反転 = " + reverse.ToString() +
                                                                                " : " + findResult.ToString());
                            }

                            // This success path returns a new PartsID built from id and skips the
                            // free-joint stage entirely.
                            return new PartsID(id);
                        }
                    }
                }
            }

            // Every path reaching this point reports the adjusted result, so promoted partial
            // matches come back as their full counterparts.
            findResult = result;

            // The free-joint fallback needs the caller to allow it and the application to be in
            // plan mode. Even then it runs only for a result other than Match, or when id is null.
            if ((!noUseFreeJoint) && (Application.PlanMode))
            {
                // 一致する継手部材が見つからなかった場合は形状タイプからフリー継手を検索する
                if ((result != PartsSubSetJointData.FindResult.Match) || (id == null))
                {
                    string freeFullID = null;
                    // The shape type comes from the parent folder of the input's parts item.
                    // Without an item, or with an empty 形状タイプ value, this stage is skipped and the
                    // normal result stands.
                    PartsItem sourcePartsItem = GetPartsItem(partsID);
                    if (sourcePartsItem != null)
                    {
                        // 形状タイプの取得
                        string partsType = sourcePartsItem.ParentFolder.GetPropertyValue("形状タイプ", "");
                        if (!string.IsNullOrEmpty(partsType))
                        {
                            // ExceptionJointPartsPathAfter gets the current id, which may be null
                            // or a weaker match, and receives reverse by reference. When it
                            // returns true, its freeFullID is the answer and findResult is forced
                            // to Match.
                            if (ExceptionJointPartsPathAfter(id, partsType, items, false, false, ref freeFullID, ref reverse))
                            {
                                // 見つかった場合
                                findResult = PartsSubSetJointData.FindResult.Match;

                                return new PartsID(freeFullID);
                            }
                        }
                    }
                }
            }

            // A found ID is returned even when findResult is only Sizeuped, MismatchesRoot or a
            // promoted partial match. Callers must read findResult to tell these apart.
            if ((id != null) && (!id.IsEmpty()))
            {
                // 検索成功
                if (Application.Debug)
                {
                    Application.Message.Debug("継手検索表示", "検索結果=" + id.FullID +
                                                              "  反転 = " + reverse.ToString() +
                                                                    " : " + findResult.ToString());
                }

                return new PartsID(id);
            }
            else
            {
                // 検索失敗 
                if (Application.Debug)
                {
                    Application.Message.Debug("継手検索表示", "検索結果=" + partsID.FolderFullID +
                                                              "  反転 = " + reverse.ToString() +
                                                                    " : " + findResult.ToString());
                }

                // On failure the caller gets an ID rebuilt from the input's SheetID and FolderID,
                // not null, so the input's folder comes back.
                return new PartsID(partsID.SheetID, partsID.FolderID);
            }
        }

        /// <summary>
        /// パスから部材IDを検索する
        /// </summary>
        /// <param name="partsID">部材ID</param>
        /// <param name="items">チェーンアイテム</param>
        /// <returns>見つかったら部材IDを、見つからなかったらNULLを返す</returns>
        public PartsID FindByPath(PartsID partsID, ChainedItems items)
        {
            // 継手部材データ
            PartsSubSetJointData jointData;

            // 継手部材ノード
            PartsSubSetJointTypeNode node;

            // Same node and data setup as the main overload, but the outcome of UpdateFromParts is
            // ignored and the search always runs.
            node = new PartsSubSetJointTypeNode(this);

            // 継手部材データ作成
            jointData = new PartsSubSetJointData(this);
            jointData.JointName = "name";
            jointData.AssemblyPath = partsID.FolderFullID;

            // 継手部材フォルダ
            PartsFolder jointFolder;

            jointFolder = jointData.GetPartsFolder();
            jointData.UpdateFromParts(jointFolder);
            node.JointData = jointData;

            // 継手部材ID
            PartsID id = null;

            // 検索ノード
            int resultNodeNo = 0;

            // 検索キー寸法
            double findkeysize = 0;

            // A single exhaustive search from chain item 0 with the document's size table, with no
            // swapped retry, free joint or reverse flag. Find's result code is discarded, so id is
            // returned as Find left it, and null if it never assigned one.
            node.Find(FacilityItems.Size.GetSizeTable(DocumentSettings), items, 0, ref id, ref findkeysize, true, ref resultNodeNo);
 
            return id;
        }

        /// <summary>
        /// ポリラインヘッダからフリー継手を検索する
        /// </summary>
        /// <param name="partsID">部材ID</param>
        /// <param name="items">チェーンアイテム</param>
        /// <returns>見つかったら部材IDを、見つからなかったらNULLを返す</returns>
        public PartsID FindByPolyHeader(PartsID partsID, ChainedItems items)
        {
            // 継手部材データ
            PartsSubSetJointData jointData;

            // 継手部材ノード
            PartsSubSetJointTypeNode node;

            node = new PartsSubSetJointTypeNode(this);

            // 継手部材データ作成
            jointData = new PartsSubSetJointData(this);
            jointData.JointName = "name";
            jointData.AssemblyPath = partsID.FolderFullID;

            // 継手部材フォルダ
            PartsFolder jointFolder;

            jointFolder = jointData.GetPartsFolder();
            jointData.UpdateFromParts(jointFolder);
            node.JointData = jointData;

            // 継手部材ID
            PartsID id = null;

            // 検索結果
            PartsSubSetJointData.FindResult result;

            // Uses the node's poly-header search with the document's size table. NotFound maps to
            // null; any other result returns id as Find left it, which may still be null.
            result = node.FindByPolyHeader(FacilityItems.Size.GetSizeTable(DocumentSettings), items, ref id);
            if (result == PartsSubSetJointData.FindResult.NotFound)
            {
                return null;
            }

            return id;
        }

        /// <summary>
        /// ダクトホッパーのフォルダ部材IDを検索する
        /// </summary>
        /// <returns>見つかったら部材IDを、見つからなかったらNULLを返す</returns>
        public PartsID FindDuctHopperFolderPartsID()
        {
            // Joints are checked in list order and the first joint that yields a duct hopper
            // folder ID wins. The result is null when the list is missing or no joint yields one.
            if (Joints == null)
            {
                return null;
            }

            for (int i = 0; i < Joints.Count; i++)
            {
                PartsID id = Joints[i].GetDuctHopperFolderPartsID();
                if (id != null)
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// 段ボールダクトホッパーのフォルダ部材IDを検索する
        /// </summary>
        /// <returns>見つかったら部材IDを、見つからなかったらNULLを返す</returns>
        public PartsID FindCardboardDuctHopperFolderPartsID()
        {
            // Same first-hit scan as FindDuctHopperFolderPartsID, using each joint's cardboard
            // hopper lookup instead.
            if (Joints == null)
            {
                return null;
            }

            for (int i = 0; i < Joints.Count; i++)
            {
                PartsID id = Joints[i].GetCardboardDuctHopperFolderPartsID();
                if (id != null)
                {
                    return id;
                }
            }

            return null;
        }

        /// <summary>
        /// 配管器材の器材フォルダを取得する
        /// </summary>
        /// <returns>配管器材の器材フォルダ</returns>
        public PartsFolder GetPipePartsFolder()
        {
            // 配管器材の件数
            int count;

            // Only the first pipe entry is consulted; later entries never affect the folder
            // returned.
            count = pipes == null ? 0 : pipes.Count;
            if (count == 0)
            {
                return null;
            }

            return pipes[0].GetPartsFolder(false);
        }

        /// <summary>
        /// 配管器材の言語と比較する
        /// </summary>
        /// <param name="languageType">言語</param>
        /// <returns>言語が等しい場合にTrueを返す</returns>
        public bool IsEqualPipeLanguage(SpotPartsTreeLanguage languageType)
        {
            // 配管器材の件数
            int count;

            // With no pipes there is no language to compare, so the answer is false.
            count = pipes == null ? 0 : pipes.Count;
            if (count == 0)
            {
                return false;
            }

            return pipes[0].IsEqualLanguage(languageType);
        }

        /// <summary>
        /// 配管器材が無いかを取得する
        /// </summary>
        /// <returns>配管器材が無い場合にTrueを返す</returns>
        public bool IsEmptyPipeParts()
        {
            // True both when there are no pipes and when the first pipe's folder lookup gives
            // null, so a pipe whose folder is missing still counts as empty.
            return GetPipePartsFolder() == null;
        }

        /// <summary>
        /// 器材フォルダプロパティを取得する
        /// </summary>
        /// <param name="partsID">部材ID</param>
        /// <param name="key">属性名</param>
        /// <returns>属性値</returns>
        public string GetPartsProperty(PartsID partsID, string key)
        {
            // 器材台帳
            PartsSheets sheets;
            // A missing sheet set or folder gives an empty string, the same value as an absent
            // key, so callers cannot tell these cases apart.
            sheets = GetPartsSheets();
            if (sheets == null)
            {
                return "";
            }

            // フォルダ
            PartsFolder folder;
            folder = sheets.GetPartsFolder(partsID);

            if (folder == null)
            {
                return "";
            }

            // フォルダ属性
            string ret;
            // The folder's value takes priority. The item's value is looked up only when the
            // folder value is null or empty, and only if the folder itself exists.
            ret = folder.GetPropertyValue(key, "");
            if (!string.IsNullOrEmpty(ret))
            {
                return ret;
            }

            // アイテム
            PartsItem item;
            item = sheets.GetPartsItem(partsID);
            if (item == null)
            {
                return "";
            }
            ret = item.GetPropertyValue(key, "");

            return ret;
        }

        /// <summary>
        /// 配管器材の材料名を取得する
        /// </summary>
        /// <returns>配管器材の材料名</returns>
        public string GetPipeMaterialName()
        {
            // 配管器材の件数
            int count;

            // Name of the first pipe entry only; empty when there are no pipes.
            count = pipes == null ? 0 : pipes.Count;
            if (count == 0)
            {
                return string.Empty;
            }

            // 配管器材の材料名
            return pipes[0].Name;
        }

        /// <summary>
        /// 配管器材の継手器材の材料名を取得する
        /// </summary>
        /// <param name="keysize">キーの寸法</param>
        /// <returns>継手器材の材料名</returns>
        public string GetJointMaterialName(double keysize)
        {
            // 配管器材の継手器材の件数
            int count;

            count = joints == null ? 0 : joints.Count;
            if (count == 0)
            {
                return string.Empty;
            }

            // 条件に一致する一番最初の継手器材の名称を返します
            foreach (PartsSubSetJoint joint in joints)
            {
                // Joints are tested in list order and the first whose Conditions accept keysize
                // supplies the name. GetSubSetJoint makes the same choice.
                if (joint.Conditions.IsMatch(keysize))
                {
                    return joint.Name;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 配管器材の言語を取得する
        /// </summary>
        /// <returns>配管器材の言語</returns>
        public SpotPartsTreeLanguage GetPipeLanguage()
        {
            // The language is read from a PartsID built on the first pipe's AssemblyPath; with no
            // pipes that path is the empty string GetPipeFolderFullID returns.
            return new PartsID(GetPipeFolderFullID()).GetPartsLanguage();
        }

        /// <summary>
        /// 継手リストも見て、配管器材の言語を取得する
        /// </summary>
        /// <returns>配管器材の言語</returns>
        public SpotPartsTreeLanguage GetJointLanguage()
        {
            //継手の言語をリストして、0件なら配管の言語、1件ならその言語、2件以上なら配管の言語、既定の言語、先頭の言語の順に返す。
            List<SpotPartsTreeLanguage> languageList = new List<SpotPartsTreeLanguage>();
            // Distinct languages are collected in joint order, so the first joint's language is
            // the last fallback.
            if(joints != null && joints.Count > 0)
            {
                foreach(PartsSubSetJoint joint in joints)
                {
                    if (!languageList.Contains(joint.Language))
                    {
                        languageList.Add(joint.Language);
                    }
                }
            }
            // The pipe language is computed even when the joint list alone decides the answer.
            SpotPartsTreeLanguage innerLanguage = GetPipeLanguage();

            if (languageList.Count == 0)
            {
                return innerLanguage;
            }
            else if(languageList.Count == 1)
            {
                return languageList[0];
            }
            // Example: joint languages A, B, A give the list [A, B]. A pipe language of B returns
            // B. A pipe language C with a default of D matches neither and falls to the first
            // entry, A.
            foreach (SpotPartsTreeLanguage language in languageList)
            {
                if (innerLanguage == language)
                {
                    return innerLanguage;
                }
            }
            // PartsID.GetDefinLanguage supplies the default, which is tried only after the pipe
            // language fails to match.
            SpotPartsTreeLanguage dualLanguage = PartsID.GetDefinLanguage();
            foreach (SpotPartsTreeLanguage language in languageList)
            {
                if (dualLanguage == language)
                {
                    return dualLanguage;
                }
            }
            return languageList[0];
        }

        /// <summary>
        /// 冷媒R2P配管器材フォルダを取得する
        /// </summary>
        /// <returns>配管の器材フォルダ</returns>
        public string GetRefrigerantPipe2FolderFullID()
        {
            // 配管器材の件数
            int count;

            count = pipes == null ? 0 : pipes.Count;
            if (count == 0)
            {
                return string.Empty;
            }

            // A subset that is already R2P returns the first pipe's path unchanged; an R3P subset
            // maps its folder ID to an R2P folder. Neither type gives an empty string.
            if (IsRefrigerantPipe2())
            {
                return pipes[0].AssemblyPath;
            }
            else if (IsRefrigerantPipe3())
            {
                PartsID sourceId = new PartsID(pipes[0].AssemblyPath);

                // 冷媒R2P配管
                PartsID ret;

                // GetRefrigerant2PipeFolderPartsID is used when the source ID passes
                // IsRefrigerant3Pipe, otherwise GetRefrigerant2AluminumPipeFolderPartsID. A null
                // mapping gives an empty string.
                if (sourceId.IsRefrigerant3Pipe())
                {
                    ret = PartsID.GetRefrigerant2PipeFolderPartsID(sourceId.FolderID);
                }
                else
                {
                    ret = PartsID.GetRefrigerant2AluminumPipeFolderPartsID(sourceId.FolderID);
                }

                if (ret != null)
                {
                    return ret.FolderFullID;
                }
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// 冷媒R3P配管器材フォルダを取得する
        /// </summary>
        /// <returns>R3P配管器材フォルダ</returns>
        public string GetRefrigerantPipe3FolderFullID()
        {
            // 配管器材の件数
            int count;

            count = pipes == null ? 0 : pipes.Count;
            if (count == 0)
            {
                return string.Empty;
            }
            // Mirror of the R2P method. An R3P subset returns the first pipe's path. An R2P subset
            // converts its folder ID with GetRefrigerant3PipeFolderPartsID when IsRefrigerant2Pipe
            // holds, and with the aluminum variant otherwise. Neither type, or a null conversion,
            // gives an empty string.
            if (IsRefrigerantPipe3())
            {
                return pipes[0].AssemblyPath;
            }
            else if (IsRefrigerantPipe2())
            {
                PartsID sourceId = new PartsID(pipes[0].AssemblyPath);

                // 冷媒R3P配管
                PartsID ret;

                if (sourceId.IsRefrigerant2Pipe())
                {
                    ret = PartsID.GetRefrigerant3PipeFolderPartsID(sourceId.FolderID);
                }
                else
                {
                    ret = PartsID.GetRefrigerant3AluminumPipeFolderPartsID(sourceId.FolderID);
                }

                if (ret != null)
                {
                    return ret.FolderFullID;
                }
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// 配管器材の器材フォルダを取得する
        /// </summary>
        /// <param name="size">寸法</param>
        /// <returns>配管の器材フォルダ</returns>
        public string GetPipeFolderFullID(Size size)
        {
            PartsID id;

            // The pipe is whatever FindPipe returns for size; no match maps to an empty string
            // rather than null.
            id = FindPipe(size);
            if (id == null)
	        {
                return string.Empty;
	        }

            return id.FolderFullID;
        }

        /// <summary>
        /// 配管器材の器材フォルダを取得する
        /// </summary>
        /// <returns>配管の器材フォルダ</returns>
        public string GetPipeFolderFullID()
        {
            // 配管器材の件数
            int count;

            count = pipes == null ? 0 : pipes.Count;
            if (count == 0)
            {
                return string.Empty;
            }

            // Unlike the sized overload, this always takes the first pipe entry and ignores size.
            return pipes[0].AssemblyPath;
        }

        /// <summary>
        /// 継手器材の器材フォルダを取得する
        /// </summary>
        /// <param name="index">継手器材リストのインデックスID</param>
        /// <returns>継手の器材フォルダ</returns>
        public string GetJointFolderFullID(int index)
        {
            // 配管器材の継手器材の件数
            int count;

            count = joints == null ? 0 : joints.Count;
            if (count == 0)
            {
                return null;
            }

            // Indexes at or past the end return null, as does a joint without any non-empty node
            // list.
            if (index >= count)
            {
                return null;
            }

            PartsSubSetJoint joint;

            joint = joints[index];
            if (joint.JointTypeNodes != null && joint.JointTypeNodes.Count > 0)
            {
                // Keys are visited in the order the node collection enumerates them. The assembly
                // path of the first node in the first non-empty list is returned.
                foreach (string key in joint.JointTypeNodes.Keys)
                {
                    if (joint[key] != null && 0 < joint[key].Count)
                    {
                        return joint[key][0].JointData.AssemblyPath;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// キー寸法に当たる継手グループIDを取得する
        /// </summary>
        /// <param name="keysize">キーの寸法</param>
        /// <returns>継手グループID</returns>
        public string GetJointGroupID(double keysize)
        {
            // 継手器材
            PartsSubSetJoint assyJoint;

            // The group ID is the Path of the first joint whose conditions accept keysize, or
            // empty when none does.
            assyJoint = GetSubSetJoint(keysize);
            if (assyJoint != null)
            {
                return assyJoint.Path;
            }
            return string.Empty;
        }

        /// <summary>
        /// キー寸法に当たる継手器材を取得する
        /// </summary>
        /// <param name="keysize">キーの寸法</param>
        /// <returns>継手器材</returns>
        public PartsSubSetJoint GetSubSetJoint(double keysize)
        {
            // 配管器材の継手器材の件数
            int count;

            // 配管器材の継手器材
            count = joints == null ? 0 : joints.Count;
            if (count == 0)
            {
                return null;
            }

            // The first match in list order wins, so when several joints accept the same key size,
            // the earlier one always hides the later ones.
            foreach (PartsSubSetJoint joint in joints)
            {
                if (!joint.Conditions.IsMatch(keysize))
                {
                    continue;
                }

                return joint;
            }

            return null;
        }

        /// <summary>
        /// キー寸法に当たる曲げ配管器材IDを取得する
        /// </summary>
        /// <param name="keysize">キーの寸法</param>
        /// <returns>曲げ継手の器材フォルダ</returns>
        public string GetPipeBendFolderFullID(double keysize)
        {
            // 継手のグループ名
            string groupID;

            // 継手のグループ名
            groupID = GetJointGroupID(keysize);
            // No group, no sheet set, or a group missing from sheets.JointGroups all return null.
            if (string.IsNullOrEmpty(groupID))
            {
                return null;
            }

            // 器材台帳
            PartsSheets sheets;
            sheets = GetPartsSheets();

            // 継手グループ取得
            PartsJointGroup jointgroup;
            if (sheets != null && sheets.JointGroups.ContainsKey(groupID))
            {
                jointgroup = sheets.JointGroups[groupID];
            }
            else
            {
                return null;
            }

            // 継手リストを取得
            List<string> joinList;
            string category;

            category = "L";
            string[] ignores = new string[] { };
            // The group's joints of category "L" are listed with nothing ignored. An answer comes
            // back only when exactly one entry is found; zero or several candidates both give
            // null.
            joinList = GetShapeTypeJointList(sheets, jointgroup, category, ignores);

            if(joinList != null && joinList.Count == 1)
            {
                return joinList[0];
            }

            return null;
        }

        /// <summary>
        /// 配管器材のクラス名属性を取得する
        /// </summary>
        /// <param name="materialName">材料名</param>
        /// <returns>常にNULL</returns>
        public string GetPipeClassName(string materialName)
        {
            // materialName is not read and the result is always null, as in the five similar
            // getters that follow.
            return null;
        }

        /// <summary>
        /// 配管器材のエンティティ種別名属性を取得する
        /// </summary>
        /// <param name="materialName">材料名</param>
        /// <returns>常にNULL</returns>
        public string GetPipeEntityTypeName(string materialName)
        {
            return null;
        }

        /// <summary>
        /// 配管器材のMovementKey属性を取得する
        /// </summary>
        /// <param name="materialName">材料名</param>
        /// <returns>常にNULL</returns>
        public string GetPipeMovementKeyName(string materialName)
        {
            return null;
        }

        /// <summary>
        /// 継手器材のクラス名属性を取得する
        /// </summary>
        /// <param name="materialName">材料名</param>
        /// <returns>常にNULL</returns>
        public string GetJointClassName(string materialName)
        {
            return null;
        }

        /// <summary>
        /// 継手器材のエンティティ種別名属性を取得する
        /// </summary>
        /// <param name="materialName">材料名</param>
        /// <returns>常にNULL</returns>
        public string GetJointEntityTypeName(string materialName)
        {
            return null;
        }

        /// <summary>
        /// 継手器材のMovementKey属性を取得する
        /// </summary>
        /// <param name="materialName">材料名</param>
        /// <returns>常にNULL</returns>
        public string GetJointMovementKeyName(string materialName)
        {
            return null;
        }

        /// <summary>
        /// 配管器材の接続方法を取得する
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <param name="routeSize">寸法</param>
        /// <param name="path">参照先の継手部材パス</param>
        /// <returns>接続方法</returns>
        public PartsSubSetPipeJoiningMethod GetConversionJoint(ChainedItem item, Size routeSize, string path)
        {
            // 配管器材
            PartsSubSetPipe pipe;

            // The pipe is chosen by routeSize. With no pipe for that size the answer is null, even
            // though a path was supplied.
            pipe = FindPartsSubSetPipe(routeSize);
            if (pipe == null)
            {
                return null;
            }

            // When the path equals the pipe's own assembly path, the pipe's configured joining
            // method is used.
            if (pipe.AssemblyPath == path)
            {
                return pipe.GetJoiningMethod(item, routeSize);
            }

            // 配管器材に指定無し場合はデフォルト接続方法を使う
            PartsSubSetPipe correctPipe;

            // Otherwise a temporary pipe owned by this subset is given the requested path and
            // default joining methods, and asked instead. It is not added to Pipes here.
            correctPipe = new PartsSubSetPipe(this);
            correctPipe.AssemblyPath = path;
            correctPipe.SetDefaultJoiningMethod();
            return correctPipe.GetJoiningMethod(item, routeSize);
        }

        /// <summary>
        /// 配管器材の接続方法を取得する
        /// </summary>
        /// <param name="item">アイテム</param>
        /// <param name="routeSize">寸法</param>
        /// <returns>取得された接続方法</returns>
        public PartsSubSetPipeJoiningMethod GetConversionJoint(ChainedItem item, Size routeSize)
        {
            // 配管器材
            PartsSubSetPipe pipe;

            // Same lookup as the three-argument overload without the path check: the size-matched
            // pipe's configured method, or null.
            pipe = FindPartsSubSetPipe(routeSize);
            if (pipe == null)
            {
                return null;
            }

            return pipe.GetJoiningMethod(item, routeSize);
        }

        /// <summary>
        /// 配管器材のデフォルト継手を追加する
        /// </summary>
        public void SetPipesDefaultJoint()
        {
            int index;

            // Each pipe folder contributes its デフォルト継手 value. AddPartsSubSetJoint ignores empty
            // values and groups already listed, so running this again adds no duplicate groups.
            if ((Pipes != null) && (Pipes.Count > 0))
            {
                // 配管器材フォルダのデフォルト継手属性の継手器材を追加する
                for (index = 0; index < Pipes.Count; index++)
                {
                    // 部材フォルダ
                    PartsFolder folder;

                    folder = Pipes[index].GetPartsFolder(false);
                    if (folder != null)
                    {
                        AddPartsSubSetJoint(folder.GetPropertyValue("デフォルト継手"));
                    }
                }
            }
        }

        /// <summary>
        /// 配管継手器材設定に、継手器材を追加する
        /// </summary>
        /// <param name="fullID">部材器材フォルダID</param>
        public void AddPartsSubSetJoint(string fullID)
        {
            // 部材IDが未入力の場合は何もしない
            if (string.IsNullOrEmpty(fullID))
            {
                return;
            }

            // 部材フォルダ
            PartsFolder folder;

            // 器材IDから部材台帳器材フォルダを取り出す
            folder = GetPartsFolder(fullID);

            // An ID whose folder cannot be found is ignored without any change.
            if (folder != null)
            {
                string subsetGroupID;
                string subsetName;
                SpotPartsTreeLanguage language;

                // 部材IDの区切り
                string[] items;
                string careerSheetID, sheetID;
                // The sheet ID is the first backslash segment, unless that segment is "GUID" and
                // another follows; then the second segment is used. Example: "GUID\S1\F" gives S1,
                // and "S1\F" also gives S1.
                items = fullID.Split('\\');

                careerSheetID = items[0];
                sheetID = careerSheetID;
                if (items.Length > 1)
                {
                    if(careerSheetID == "GUID")
                    {
                        sheetID = items[1];
                    }
                }

                language = PartsSheet.GetLanguage(sheetID);
                subsetGroupID = folder.JointGroupName;

                // グループIDをキーに同じグループの継手器材がない場合のみ追加
                if (Joints != null && 0 < Joints.Count)
                {
                    int index;

                    // Entries are matched by comparing the folder's joint group name with each
                    // joint's Path. When none matches, index ends equal to Joints.Count.
                    for (index = 0; index < Joints.Count; index++)
                    {
                        if (Joints[index].Path == subsetGroupID)
                        {
                            break;
                        }
                    }

                    // グループIDをキーに同じ継手器材が見つかる場合は追加しない
                    if (index < Joints.Count)
                    {
                        // 言語が同じ場合は何もしない
                        if (Joints[index].Language == language)
                        {
                            // スルー
                            return;
                        }

                        // 言語情報追加（選択された配管の情報）
                        Joints[index].Language = language;

                        // An existing entry for the group only has its language overwritten with
                        // the new sheet's language; no second entry is added for the same group.
                        return;
                    }
                }

                // 継手部材名
                subsetName = folder.GetPropertyValue("通称");

                // グループIDが空白の場合は追加しない
                // 通称が空白の場合は追加しない
                if (!string.IsNullOrEmpty(subsetGroupID) && !string.IsNullOrEmpty(subsetName))
                {
                    // 継手器材リストに追加する設定情報
                    PartsSubSetJoint subsetJoint;

                    // A new entry needs both a group name and a 通称 value. Its nodes are set up by
                    // SetNodesDefault(false) before the name is assigned, and it is appended to
                    // Joints.
                    subsetJoint = new PartsSubSetJoint(this);
                    subsetJoint.Language = language;
                    subsetJoint.Path = subsetGroupID;
                    subsetJoint.SetNodesDefault(false);
                    subsetJoint.Name = subsetName;

                    Joints.Add(subsetJoint);
                }
            }
        }

        /// <summary>
        /// 変更地点に配置する継手器材リストを取得する(※チェーンアイテムをもとに判定する)
        /// </summary>
        /// <param name="items">チェーンアイテム</param>
        /// <param name="panelSize">寸法</param>
        /// <returns>変更地点に配置する継手器材リスト</returns>
        public List<PartsSubSetJoint> GetTypeChangeJoints(ChainedItems items, double panelSize)
        {
            // Works on the copies from the parameterless overload, so removing entries never
            // touches Joints.
            List<PartsSubSetJoint> newJoints = GetTypeChangeJoints();

            for (int i = 0; i < newJoints.Count; i = i + 1)
            {
                bool isMatch;
                // Chain items decide the match whenever any are given; otherwise panelSize is
                // tested.
                if ((items != null) && (items.Count != 0))
                {
                    isMatch = newJoints[i].Conditions.IsMatch(items);
                }
                else
                {
                    isMatch = newJoints[i].Conditions.IsMatch(panelSize);
                }

                // 条件に合わない場合リストから削除する
                if (!isMatch)
                {
                    newJoints.RemoveAt(i);
                    // Stepping i back after RemoveAt keeps the element that moved into slot i from
                    // being skipped. Example: with [A, B, C] and B failing at i = 1, B is removed,
                    // i becomes 0, the loop raises it to 1 and C is checked.
                    i = i - 1;
                }
            }

            return newJoints;
        }

        /// <summary>
        /// 変更地点に配置する継手器材リストを取得する
        /// </summary>
        /// <returns>変更地点に配置する継手器材リスト</returns>
        public List<PartsSubSetJoint> GetTypeChangeJoints()
        {
            List<PartsSubSetJoint> newJoints = new List<PartsSubSetJoint>() ;

            // 継手器材リストを複製する
            int i = 0;
            // Each joint is copied into a new PartsSubSetJoint owned by this subset, so the
            // returned list holds new objects, not the entries of Joints.
            for (int totalJCount = 0; totalJCount < Joints.Count; totalJCount = totalJCount + 1)
            {
                PartsSubSetJoint AddJoint = new PartsSubSetJoint(this);
                AddJoint.Copy(Joints[totalJCount]);
                newJoints.Add(AddJoint);
            }

            // 曲げ配管器材
            PartsSubSetPipe benderPipe = null;
            // Only the first pipe in the bender category matters; without one the copies are
            // returned unchanged.
            foreach (var pipe in Pipes)
            {
                if (pipe.IsBenderPipeCategory())
                {
                    benderPipe = pipe;
                    break;
                }
            }
            if (benderPipe == null)
            {
                return newJoints;
            }

            // 曲げ継手の器材フォルダを取得する
            PartsFolder folder; // 部材フォルダ
            // The bend joint folder comes from PartsID.GetBendFolderPartsID. If that folder is
            // missing, the copies are returned as they are.
            folder = GetPartsFolder(PartsID.GetBendFolderPartsID().FolderFullID);
            if (folder != null)
            {
                // 曲げ配管器材の言語
                SpotPartsTreeLanguage language = PartsSheet.GetLanguage(benderPipe.SheetID);
                // 曲げ継手グループ名
                string groupid = folder.JointGroupName;

                // リストに同じグループがあるかを探す
                for (i = 0; i < Joints.Count; i++)
                {
                    // The group search runs over Joints, not over the copies, and reuses the
                    // counter declared before the copy loop.
                    if (Joints[i].Path == groupid)
                    {
                        break;
                    }
                }

                // リストのグループが見つかる場合は
                if (i < Joints.Count)
                {
                    // 言語が同じ場合は何もしない
                    if (Joints[i].Language == language)
                    {
                        // スルー
                        return newJoints;
                    }

                    // 言語情報追加（選択された配管の情報）
                    Joints[i].Language = language;
                    // When the bend group is already listed, the stored joint in Joints gets the
                    // bender pipe's sheet language, and the list is returned without a new entry.
                    return newJoints;
                }

                // 継手部材名
                string jointName = folder.GetPropertyValue("通称");
                if (!string.IsNullOrEmpty(groupid) && !string.IsNullOrEmpty(jointName))
                {
                    PartsSubSetJoint notLinkjoint = new PartsSubSetJoint(this);
                    notLinkjoint.Language = language;
                    notLinkjoint.Path = groupid;
                    notLinkjoint.SetNodesDefault(false);
                    notLinkjoint.Name = jointName;

                    // A new bend joint is added only to the returned list, never to Joints, and
                    // only when its group name and 通称 are both non-empty.
                    newJoints.Add(notLinkjoint);
                }
            }

            return newJoints;
        }
    }
}
