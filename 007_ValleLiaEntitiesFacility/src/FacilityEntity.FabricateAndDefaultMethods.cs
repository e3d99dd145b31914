/*
 * Derives fabrication information for a facility entity. It clears and summarizes numbering data
 * for the three NumberingTypeFlag kinds (NoSet, PipeGroup, PipeSingle), builds tooltip and size
 * text from chained items, and finds neighbouring entities through the container-node graph. It
 * also computes default weld, flare and grooving lengths. Most methods query the per-flag getters
 * in the fixed order NoSet, PipeGroup, PipeSingle, so results that collect or concatenate keep
 * that order. The weld, flare and grooving methods share an optional posList of edge-ID and point
 * pairs, which each of them clears on entry and then passes along or fills beside the returned
 * lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse,
        IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation,
        IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        /// <summary>
        /// Clears fabrication data for each numbering kind that currently has a data object, using
        /// the flag-specific ClearFabricate overload, and returns the union of the IDs those calls
        /// report. Kinds without data are skipped, so the overload is never called for them. An
        /// entity with no data at all yields an empty list, not null.
        /// </summary>
        public List<uint> ClearFabricate(bool textDelete)
        {
            // IDs are kept in first-seen order, and the Contains test keeps each ID once even when
            // two kinds report it. For example, reports {5, 7} and then {7, 9} give [5, 7, 9].
            List<uint> movedContainerIDs = new List<uint>();
            // Checked before clearing so the overload only runs for kinds whose data exists.
            if (get_FabricateData(Facility.YFabricateData.NumberingTypeFlag.NoSet) != null)
            {
                var changeds = this.ClearFabricate(Facility.YFabricateData.NumberingTypeFlag.NoSet, textDelete);
                // A null result from the overload counts as nothing reported rather than as an
                // error.
                if(changeds != null)
                {
                    for(int i = 0;i < changeds.Count; i++)
                    {
                        if (!movedContainerIDs.Contains(changeds[i]))
                        {
                            movedContainerIDs.Add(changeds[i]);
                        }
                    }
                }
            }
            // Same merge for the group kind; because it runs after NoSet, its new IDs follow the
            // NoSet ones.
            if (get_FabricateData(Facility.YFabricateData.NumberingTypeFlag.PipeGroup) != null)
            {
                var changeds = this.ClearFabricate(Facility.YFabricateData.NumberingTypeFlag.PipeGroup, textDelete);
                if(changeds != null)
                {
                    for (int i = 0; i < changeds.Count; i++)
                    {
                        if (!movedContainerIDs.Contains(changeds[i]))
                        {
                            movedContainerIDs.Add(changeds[i]);
                        }
                    }
                }
            }
            // Same merge for the single kind, which comes last in the result order.
            if (get_FabricateData(Facility.YFabricateData.NumberingTypeFlag.PipeSingle) != null)
            {
                var changeds = this.ClearFabricate(Facility.YFabricateData.NumberingTypeFlag.PipeSingle, textDelete);
                if(changeds != null)
                {
                    for (int i = 0; i < changeds.Count; i++)
                    {
                        if (!movedContainerIDs.Contains(changeds[i]))
                        {
                            movedContainerIDs.Add(changeds[i]);
                        }
                    }
                }
            }

            // Keeps this instance reachable until the merged list is ready to return.
            GC.KeepAlive(this);
            return movedContainerIDs;
        }
        /// <summary>
        /// Convenience overload that always passes true for textDelete.
        /// </summary>
        public List<uint> ClearFabricate()
        {
            List<uint> changeds = this.ClearFabricate(true);
            return changeds;
        }

        /// <summary>
        /// 加工文字列をツールチップ用テキストを得る
        /// </summary>
        protected string GetFabricateToolTipText()
        {
            // Starts empty. Every fragment appended below begins with "\n", so a non-empty result
            // always starts with a newline and can be appended directly after other tooltip text.
            string tooltip = "";

            // Valve/joint numbering is added first and independently of the other data, so it can
            // appear even when HaveFabricateData is false.
            IYFabricateListUpForValveJoint vj = this as IYFabricateListUpForValveJoint;
            if(vj != null && vj.IsExistSystematicValue())
            {
                tooltip +=  "\n" + "加工番号：" + vj.YSystematicNameForValveJoint + "-" + vj.YSystematicNumberForValveJoint;
            }

            // With no systematic name for any kind, only the valve/joint part (possibly empty) is
            // returned.
            if(HaveFabricateData() == false)
            {
                return tooltip;
            }

            // Spiral-duct units show a single NoSet number, optionally with a joint number. Other
            // entities show up to three lines, one per numbering kind.
            if(YFablicateSpiralDuctUnit)
            {
                // The >= 0 tests treat negative numbers as absent. Example: name-and-sub-code text
                // "A", number 3, joint number 2 and an empty sub-code give "A-3-2".
                if(get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0 && get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0)
                {
                    // The joint number is appended only when the sub-code is empty. When a
                    // sub-code exists, the name-and-sub-code text is followed by the number alone.
                    if(string.IsNullOrEmpty(this.get_SystematicSubCode(YFabricateData.NumberingTypeFlag.NoSet)))
                        tooltip += "\n" + "加工番号：" + this.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) + "-" + this.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) + "-" + this.get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet);
                    else
                        tooltip += "\n" + "加工番号：" + this.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) + "-" + this.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet);
                }
                else if(get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0)
                {
                    // With no valid joint number, only the number follows the name-and-sub-code
                    // text.
                    tooltip += "\n" + "加工番号：" + this.get_SystematicNameAndSubCode(YFabricateData.NumberingTypeFlag.NoSet) + "-" + this.get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet);
                }
            }
            else
            {
                //配管ダクト
                if (string.IsNullOrEmpty(this.get_SystematicName(YFabricateData.NumberingTypeFlag.NoSet)) == false)
                {
                    // A name with a negative number is still shown, just without the "-number"
                    // suffix.
                    if (get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0)
                        tooltip += "\n" + "加工番号：" + this.get_SystematicName(YFabricateData.NumberingTypeFlag.NoSet) + "-" + get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet);
                    else
                        tooltip += "\n" + "加工番号：" + this.get_SystematicName(YFabricateData.NumberingTypeFlag.NoSet);
                }

                //グループ配管ダクト
                if (string.IsNullOrEmpty(this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeGroup)) == false)
                {
                    // Group line, using the same name/number rule with its own label.
                    if (get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeGroup) >= 0)
                        tooltip += "\n" + "グループ番号：" + this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeGroup) + "-" + get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeGroup);
                    else
                        tooltip += "\n" + "グループ番号：" + this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeGroup);
                }

                //単品配管ダクト
                if (string.IsNullOrEmpty(this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeSingle)) == false)
                {
                    // Single line, using the same name/number rule with its own label.
                    if (get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeSingle) >= 0)
                        tooltip += "\n" + "単品番号：" + this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeSingle) + "-" + get_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeSingle);
                    else
                        tooltip += "\n" + "単品番号：" + this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeSingle);
                }
            }

            GC.KeepAlive(this);
            return tooltip;
        }

        /// <summary>
        /// 加工データの保持確認
        /// </summary>
        public bool HaveFabricateData()
        {
            // Without a data container there is nothing to check, and the per-flag getters are
            // never reached.
            if (yFabricateDatas == null)
                return false;

            //配管ダクト
            if (string.IsNullOrEmpty(this.get_SystematicName(YFabricateData.NumberingTypeFlag.NoSet)) == false)
            {
                GC.KeepAlive(this);
                return true;
            }

            //グループ配管ダクト
            if (string.IsNullOrEmpty(this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeGroup)) == false)
            {
                GC.KeepAlive(this);
                return true;
            }

            //単品配管ダクト
            if (string.IsNullOrEmpty(this.get_SystematicName(YFabricateData.NumberingTypeFlag.PipeSingle)) == false)
            {
                GC.KeepAlive(this);
                return true;
            }

            // Reached only when all three names are null or empty. Numbers are never examined
            // here, so a name alone is enough to count as data.
            return false;
        }

        /// <summary>
        /// 紐づく配管を取得します。
        /// </summary>
        /// <returns>一連の配管を出力</returns>
        public List<FacilityEntity> GetPipes()
        {
            // Returns the parent-side route entity and the branch-side route entities of this
            // entity's container node, but only when that node is not itself a route. Returns null
            // when there is no container node or when the node is a route. Returns an empty list
            // when no neighbour resolves.
            ContainerNode cn = this.GetContainerNode();
            if (cn != null)
            {
                if (cn.Movement.IsRoute() == false)
                {
                    List<FacilityEntity> list = new List<FacilityEntity>();
                    ContainerNode trunk = cn.GetRouteNodeOfParentSide();
                    // An ID of 0 is treated as no entity and skipped. The lookup result is also
                    // dropped if it is not a FacilityEntity.
                    if (trunk != null && trunk.ID != 0)
                    {
                        FacilityEntity t = this.FindEntity(trunk.ID) as FacilityEntity;
                        if (t != null)
                        {
                            list.Add(t);
                        }
                    }
                    // Branch indices 0 to 19 are probed. The first null branch ends the scan, so
                    // at most 20 branches are returned and nothing after a null index is read.
                    for (int i = 0; i < 20; i++)
                    {
                        ContainerNode branch = cn.GetRouteNodeOfBranchSide(i);
                        if (branch == null)
                            break;

                        // Branches with ID 0, or that do not resolve to a FacilityEntity, are
                        // skipped without ending the loop.
                        if (branch.ID != 0)
                        {
                            FacilityEntity b = this.FindEntity(branch.ID) as FacilityEntity;
                            if (b != null)
                            {
                                list.Add(b);
                            }
                        }
                    }
                    GC.KeepAlive(this);
                    return list;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 図形の寸法区分を得ます。
        /// </summary>
        /// <returns>寸法区分</returns>
        public string GetSizeCategory()
        {
            // Chain 1's size category is preferred. Otherwise the result is the first chained item
            // whose Size has a non-empty Category, in whatever order the dictionary's Values
            // enumerate. Returns "" when none has one.
            string text = "";

            //呼び径
            if(this.get_ChainedItem(1) != null && this.get_ChainedItem(1).Size != null)
            {
                text = this.get_ChainedItem(1).Size.Category;
            }

            // Also runs when chain 1 exists but its size has an empty Category.
            if(string.IsNullOrEmpty(text) && this.ChainedItems.Count > 0)
            {
                foreach(ChainedItem item in this.ChainedItems.Dictionary.Values)
                {
                    // Checked at the top of each pass, so the loop stops right after an item
                    // supplies a category. Items with a null size or an empty category are passed
                    // over.
                    if(!string.IsNullOrEmpty(text))
                    {
                        break;
                    }
                    Size size = item.Size;
                    if(size != null)
                    {
                        text = size.Category;
                    }
                }
            }

            GC.KeepAlive(this);
            return text;
        }
        
        /// <summary>
        /// 図形の寸法を得ます。
        /// </summary>
        /// <returns>寸法</returns>
        public string GetSizeText(short chainNo)
        {
            // Returns "" when the chain number has no item or the item has no size; otherwise
            // returns the size's own text.
            if(this.get_ChainedItem(chainNo) != null && this.get_ChainedItem(chainNo).Size != null) 
            {
                string text = this.get_ChainedItem(chainNo).Size.GetSizeText();
                GC.KeepAlive(this);

                return text;
            }

            return "";
        }
        
        /// <summary>
        /// Same text as GetSizeText plus a unit suffix. The suffix is read from the application
        /// settings under the format name of the size list for the size's category. Without a size
        /// list, the plain text is returned.
        /// </summary>
        public string GetSizeTextWithUnit(short chainNo)
        {
            if (this.get_ChainedItem(chainNo) != null && this.get_ChainedItem(chainNo).Size != null)
            {
                string text = this.get_ChainedItem(chainNo).Size.GetSizeText();

                Size size = this.get_ChainedItem(chainNo).Size;
                SizeList sizeList = ValleLia.Application.SizeTable.get_SizeLists(size.Category);
                if (sizeList != null)
                {
                    String def1;
                    string unit;

                    def1 = "";
                    // The "" default means a missing setting adds nothing to the text.
                    unit = ValleLia.Application.Settings.GetString(sizeList.SizeFormatName, def1);

                    // For settings longer than 9 characters, only the part after the last
                    // "{#/Link#}" marker is kept; the marker is itself 9 characters, hence the +9.
                    // Settings of 9 characters or fewer are appended whole.
                    if (unit.Length > 9)
                    {
                        unit = unit.Substring(unit.LastIndexOf("{#/Link#}") + 9);
                    }

                    text = text + unit;
                }

                GC.KeepAlive(this);

                return text;
            }

            return "";
        }

        /// <summary>
        /// 加工用の Size テキストを得ます。
        /// <param name="withUnit">単位付き</param>
        /// </summary>
        /// <returns>寸法</returns>
        public virtual string GetFabricateSizeText(bool withUnit)
        {
            // Builds a "×"-joined size text from chains 1 to 20, dropping a size that repeats the
            // previous one unless the chain 2 or chain 4 rules keep it. Example: chain 1 "100",
            // chain 2 "100", chain 4 "50" yields ["100"] after chain 2, then ["100","100","50"],
            // giving "100×100×50".
            List<string> sizeTextList = new List<string>();
            string text;
            short chainNo;
            // Set once chain 2 differs from the previous size. From then on, every later non-empty
            // size is kept even when it equals the previous one. Example: "200", "100", then chain
            // 4 "100" gives "200×100×100".
            bool w1w2Check = false;
            for (chainNo = 1; chainNo < 21; chainNo = (short)(chainNo + 1))
            {
                if (withUnit == true)
                    text = GetSizeTextWithUnit(chainNo);
                else
                    text = GetSizeText(chainNo);

                if (string.IsNullOrEmpty(text) == false)
                {
                    // The first non-empty size is always kept, whatever its chain number.
                    if (sizeTextList.Count == 0)
                        sizeTextList.Add(text);
                    else if (w1w2Check == true || sizeTextList[sizeTextList.Count - 1] != text)
                    {
                        // At chain 4 with only one size collected so far, the first size is
                        // duplicated so that chain 4's value lands in third position.
                        if (chainNo == 4)
                        {
                            if (sizeTextList.Count == 1)
                                sizeTextList.Add(sizeTextList[0]);
                            sizeTextList.Add(text);
                        }
                        else
                        {
                            sizeTextList.Add(text);
                            if (chainNo == 2)
                                w1w2Check = true;
                        }
                    }
                }
            }
            if (sizeTextList.Count > 0)
            {
                text = sizeTextList[0];
                // Joins the kept sizes left to right with "×"; a single kept size is returned as
                // is.
                for (int i = 1; i < sizeTextList.Count; i = i + 1)
                {
                    text = text + "×" + sizeTextList[i];
                }
                GC.KeepAlive(this);
                return text;
            }

            // Falls back to the parts item name when no chain from 1 to 20 has a size.
            return this.PartsItemName;
        }
        /// <summary>
        /// The default overload includes units.
        /// </summary>
        public virtual string GetFabricateSizeText()
        {
            return GetFabricateSizeText(true);
        }

        /// <summary>
        /// 加工用の 部材型式テキストを得ます。
        /// </summary>
        /// <returns>部材型式</returns>
        public virtual string GetFabricatePartsName()
        {
            // The base implementation simply uses the parts item name; subclasses can override it.
            return this.PartsItemName;
        }

        /// <summary>
        /// 加工外形寸法の取得
        /// </summary>
        /// <returns>加工外形寸法</returns>
        public virtual FabricateDuctUnit GetFabricateDuctUnit()
        {
            // The base implementation builds a FabricateDuctUnit from this entity with the flag
            // set to true.
            return new FabricateDuctUnit(this, true);
        }

        /// <summary>
        /// 加工番号等付与の際、同じ加工番号が存在するか
        /// </summary>
        public bool CheckEqualSystematicNumber()
        {
            // Only numbering kinds where this entity has a non-empty Y name and a non-negative Y
            // number are compared. If no kind qualifies, the method returns false without scanning
            // the database.
            List<YFabricateData.NumberingTypeFlag> numberingTypeFlags = new List<YFabricateData.NumberingTypeFlag>();
            if (string.IsNullOrEmpty(this.get_YSystematicName(YFabricateData.NumberingTypeFlag.NoSet)) == false && this.get_YSystematicNumber(YFabricateData.NumberingTypeFlag.NoSet) >= 0)
                numberingTypeFlags.Add(YFabricateData.NumberingTypeFlag.NoSet);
            if (string.IsNullOrEmpty(this.get_YSystematicName(YFabricateData.NumberingTypeFlag.PipeGroup)) == false && this.get_YSystematicNumber(YFabricateData.NumberingTypeFlag.PipeGroup) >= 0)
                numberingTypeFlags.Add(YFabricateData.NumberingTypeFlag.PipeGroup);
            if (string.IsNullOrEmpty(this.get_YSystematicName(YFabricateData.NumberingTypeFlag.PipeSingle)) == false && this.get_YSystematicNumber(YFabricateData.NumberingTypeFlag.PipeSingle) >= 0)
                numberingTypeFlags.Add(YFabricateData.NumberingTypeFlag.PipeSingle);

            if (numberingTypeFlags.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            bool exist = false;
            // Visits every FacilityEntity in the database, so the cost grows with the drawing. The
            // entity with this ID is skipped so it never matches itself.
            foreach (FacilityEntity entity in this.Database.get_Entities(typeof(FacilityEntity)))
            {
                if (entity.ID != this.ID)
                {
                    foreach (var numberingFlag in numberingTypeFlags)
                    {
                        // A duplicate needs name, sub-code, number and numbering type all equal
                        // under the same kind. Values under different kinds are never compared
                        // with each other.
                        if (entity.get_YSystematicName(numberingFlag) == this.get_YSystematicName(numberingFlag) &&
                            entity.get_YSystematicSubCode(numberingFlag) == this.get_YSystematicSubCode(numberingFlag) &&
                            entity.get_YSystematicNumber(numberingFlag) == this.get_YSystematicNumber(numberingFlag) &&
                            entity.get_YSystematicNumberingType(numberingFlag) == this.get_YSystematicNumberingType(numberingFlag))
                        {
                            exist = true;
                            break;
                        }
                    }

                    // The outer scan stops at the first duplicate found.
                    if (exist)
                    {
                        //一個見つかったらもうアウト
                        break;
                    }
                }
            }

            GC.KeepAlive(this);
            return exist;
        }

        /// <summary>
        /// Non-route entities gather weld lengths in this order: the boss/saddle/wedge-socket case,
        /// butt-welded connected pipes, then the joint weld. Route entities that are Pipes use
        /// GetDefaultPipeMethodWeld unless the single-bend exception applies. Non-Pipe route
        /// entities get an empty list.
        /// </summary>
        public List<double> GetDefaultMethodWeld(bool branch, bool isAll, List<KeyValuePair<uint, ValleLia.Math.Point>> posList)
        {
            // posList is an output. It is emptied here and filled by the methods this one calls.
            if (posList != null)
                posList.Clear();

            if (! this.IsRoute())
            {
                List<double> weldLengths = new List<double>();

                //ボス,サドルが溶接の場合、配管の工場ー現場接続点加工仕様をみる
                if (this.get_ChainedItem(1) != null && (this.get_ChainedItem(1).ConnectTypeName == "ボス溶接" || this.get_ChainedItem(1).ConnectTypeName == "サドル溶接" || this.PartsID.IsWedgeSocketSheet()))
                {
                    // Reached when chain 1's connect type is one of the two weld literals or the
                    // part is a wedge socket sheet. For each connected entity whose route node is
                    // the wedge parent of this node, weldLengths is assigned the pipe weld result,
                    // replacing anything assigned earlier in this loop.
                    List<FacilityEntity> pipes = this.GetConnectEntity(null, false);
                    ContainerNode thisContainerNode = this.GetContainerNode();
                    for (int i = 0; i < pipes.Count; i++)
                    {
                        ContainerNode opponentContainerNode = pipes[i].GetContainerNode();
                        // A non-route opponent is walked toward the route node on the far side
                        // from this node, and the last node of that path is used in its place. If
                        // the path is empty, the opponent's own node is used.
                        if (!opponentContainerNode.IsRoute())
                        {
                            var oppCNList = opponentContainerNode.GetNodesToRouteNodeOfOtherNodeSide(thisContainerNode);
                            if (oppCNList.Count > 0)
                            {
                                opponentContainerNode = oppCNList[oppCNList.Count - 1];
                            }
                        }
                        if(opponentContainerNode.IsWedgeParentRouteNode(thisContainerNode))
                        {
                            weldLengths = GetDefaultPipeMethodWeld(false, branch, isAll, posList);
                        }
                    }
                }

                //継手の出しパイプ接続点加工仕様(突合せ溶接)をみる
                List<FacilityEntity> jointPipes = this.GetConnectEntity(null, false);
                // Connected entities are queried again, and Packing and Weld entity types are
                // skipped.
                for (int i = 0; i < jointPipes.Count; i++)
                {
                    List<double> buttWeldLengths = new List<double>();
                    if (jointPipes[i].EntityType != "Facility.Packing.Packing" && jointPipes[i].EntityType != "Facility.Packing.Weld")
                    {
                        Pipe p = jointPipes[i] as Pipe;
                        if (p != null)
                        {
                            ContainerNode thisContainerNode = this.GetContainerNode();
                            ContainerNode opponentContainerNode = jointPipes[i].GetContainerNode();
                            // GetPortNo gives this entity's chain number facing the pipe. A value
                            // of 0 or less means there is no port, and the pipe is skipped.
                            short chainNo = (short)thisContainerNode.GetPortNo(opponentContainerNode);
                            // A pipe contributes only if it is an inversion route and this
                            // entity's chain at that port has a connect type starting with the
                            // butt-weld literal.
                            if (chainNo > 0 && p.IsInversionRoute() == true && this.ChainedItems[chainNo] != null && this.ChainedItems[chainNo].ConnectTypeName.StartsWith("突合せ溶接") == true)
                            {
                                // The pipe's own result is appended. The nested call clears
                                // posList on entry, so posList holds only what the latest such
                                // call added.
                                buttWeldLengths = jointPipes[i].GetDefaultMethodWeld(false, false, posList);
                                weldLengths.AddRange(buttWeldLengths);
                            }
                        }
                    }
                }

                //声パイプがあればぼすかるーのワンタッチ加工仕様を見る。
                List<FacilityEntity> marylands = this.GetConnectEntity(null, true);
                // The connected entities here come from the second GetConnectEntity call, which
                // passes true. Each Pipe among them is checked for the coincident-ends shape
                // before the butt-weld rule.
                List<double> marylandWeldLengths = new List<double>();
                bool jointWeld = false;
                for (int i = 0; i < marylands.Count; i++)
                {
                    //管末接続点がワンタッチ加工仕様の判断
                    if (marylands[i].EntityType != "Facility.Packing.Packing" && marylands[i].EntityType != "Facility.Packing.Weld")
                    {
                        Pipe p = marylands[i] as Pipe;
                        if (p != null)
                        {
                            if (p.ChainedItems[1] != null && p.ChainedItems[2] != null)
                            {
                                Point point0 = p.ChainedItems[2].Point;
                                // If chains 1 and 2 are at nearly the same point and at least one
                                // end is not "オス", jointWeld is set and the loop ends. Entities
                                // later in the list are then not checked for butt welds.
                                if (p.ChainedItems[1].Point.IsNear(point0) && (p.ChainedItems[1].InsertTypeName != "オス" || p.ChainedItems[2].InsertTypeName != "オス"))
                                {
                                    jointWeld = true;
                                    break;
                                }
                            }

                            ContainerNode thisContainerNode = this.GetContainerNode();
                            ContainerNode opponentContainerNode = marylands[i].GetContainerNode();
                            short chainNo = (short)thisContainerNode.GetPortNo(opponentContainerNode);
                            // Same butt-weld condition as for the first connected list.
                            if (chainNo > 0 && p.IsInversionRoute() == true && this.ChainedItems[chainNo] != null && this.ChainedItems[chainNo].ConnectTypeName.StartsWith("突合せ溶接") == true)
                            {
                                marylandWeldLengths = marylands[i].GetDefaultMethodWeld(false, false, posList);
                                weldLengths.AddRange(marylandWeldLengths);
                            }
                        }
                    }
                }

                // The joint weld lengths are appended last, after any boss/saddle and butt-weld
                // lengths.
                if (jointWeld)
                {
                    //Joint
                    List<double> jointWeldLengths = GetDefaultJointMethodWeld(branch, isAll, posList);
                    weldLengths.AddRange(jointWeldLengths);
                }

                GC.KeepAlive(this);
                return weldLengths;
            }
            else
            {
                //ベンドルートの場合は、真っすぐ配管の継手挿入管寸法加工仕様(スカーフ出し寸法)の設定をみる
                
                Pipe p = this as Pipe;
                // Only Pipe instances get route weld lengths; other route entities fall through to
                // the empty list at the end.
                if(p != null)
                {
                    // ベンド敷き設の場合の折曲ながら寸法
                    if(GetBendRouteEntities().Count == 1 && ValleLia.Math.Calc.IsNearZero(p.BendLengthRealLines) == true)
                    {
                        // 両端オス加工継手でない場合は、溶接表記しない
                        if (p.ChainedItems[1] != null && p.ChainedItems[2] != null)
                        {
                            // With exactly one bend-route entity and a near-zero
                            // BendLengthRealLines, coincident end chains where not both ends are
                            // "オス" return an empty list instead of weld lengths.
                            Point point0 = p.ChainedItems[2].Point;
                            if (p.ChainedItems[1].Point.IsNear(point0) && (p.ChainedItems[1].InsertTypeName != "オス" || p.ChainedItems[2].InsertTypeName != "オス"))
                            {
                                GC.KeepAlive(this);
                                return new List<double>();
                            }
                        }
                    }

                    // Every other Pipe route uses the pipe weld rule, with the first argument
                    // fixed to false.
                    return GetDefaultPipeMethodWeld(false, branch, isAll, posList);
                }
            }

            return new List<double>();
        }

        /// <summary>
        /// Returns up to two flare values: one for the start end (ProcessingMethodS) and one for
        /// the far end (ProcessingMethodE). Each value comes from FlareDBSettings, keyed by the
        /// full PartsID of the entity at that open end of the bend route. Returns an empty list
        /// when the entity has no container or the container yields no bend nodes.
        /// </summary>
        public List<double> GetDefaultMethodFlare(List<KeyValuePair<uint, Point>> posList)
        {
            List<double> weldLengths = new List<double>();
            if(posList != null)
                posList.Clear();

            ContainerNode opponentContainerNode = null;
            Container bendContainer = null;
            // A ContainerID of 0 means no container, so the lookup is skipped.
            if (this.ContainerID > 0)
                bendContainer = this.FindEntity(containerID) as Container;

            if(bendContainer != null)
            {
                var bendNodes = bendContainer.GetBendRouteNodes(this);
                if(bendNodes != null)
                {
                    //エルメントベンド敷設の場合、折曲ながらたてる場合に加工寸法表記しない
                    if(bendNodes.Count == 1)
                    {
                        // A single-node bend route whose pipe has a near-zero real bend length,
                        // together with this entity's chains 1 and 2 coinciding and not both being
                        // "オス", returns an empty list without flare values.
                        Pipe p = this.FindEntity(bendNodes[0].ID) as Pipe;
                        if(p != null && Calc.IsNearZero(p.BendLengthRealLines) == true)
                        {
                            if(this.ChainedItems[1] != null && this.ChainedItems[2] != null)
                            {
                                Point point0 = this.ChainedItems[2].Point;
                                if(this.ChainedItems[1].Point.IsNear(point0) && (this.ChainedItems[1].InsertTypeName != "オス" || this.ChainedItems[2].InsertTypeName != "オス"))
                                {
                                    GC.KeepAlive(this);
                                    return weldLengths;
                                }
                            }
                        }
                    }

                    // Pass 0 handles the start end and pass 1 the far end. Each pass picks
                    // whichever of the first and last bend nodes has its parent (pass 0) or first
                    // branch (pass 1) outside the route, trying the first node before the last.
                    // Example: for nodes [A, B, C] with A's parent and C's first branch outside,
                    // pass 0 picks A and pass 1 picks C.
                    for (int i = 0; i < 2; i++)
                    {
                        ContainerNode firstNode = bendNodes[0];
                        ContainerNode lastNode = bendNodes[bendNodes.Count - 1];
                        if (i == 0)
                        {
                            if (bendNodes.Contains(firstNode.Parent) == false)
                                opponentContainerNode = firstNode;
                            else if (bendNodes.Contains(lastNode.Parent) == false)
                                opponentContainerNode = lastNode;
                        }
                        else
                        {
                            if (bendNodes.Contains(firstNode.get_Branch(0)) == false)
                                opponentContainerNode = firstNode;
                            else if (bendNodes.Contains(lastNode.get_Branch(0)) == false)
                                opponentContainerNode = lastNode;
                        }
                        if (opponentContainerNode != null)
                        {
                            // The chosen node's entity supplies the database key; a node that does
                            // not resolve to a FacilityEntity adds nothing.
                            FacilityEntity other = this.FindEntity(opponentContainerNode.ID) as FacilityEntity;
                            if (other != null)
                            {
                                //管端つば出し加工と設定されているかどのかを判定する
                                string def = null;
                                if (i == 0)
                                {
                                    // The value is added only when the start-side parameter exists
                                    // and equals the flare literal exactly.
                                    if (this.GetParameter("ProcessingMethodS", ref def) == true && def == "管端つば出し加工")
                                    {
                                        weldLengths.Add(ValleLia.Application.FlareDBSettings.get_DB(other.PartsID.FullID));

                                        //フレア位置情報の取得(元端側再優先)
                                        if (posList != null && this.GetType() == typeof(Pipe))
                                        {
                                            // A position is added only when this object's runtime
                                            // type is exactly Pipe, because the GetType equality
                                            // excludes subclasses. It pairs the bend start point
                                            // with the edge ID returned through ref.
                                            uint sEdgeID = 0;
                                            Point p = ((Pipe)this).GetBendStartPoint(ref sEdgeID);
                                            KeyValuePair<uint, Point> keyValue = new KeyValuePair<uint, Point>(sEdgeID, p);
                                            posList.Add(keyValue);
                                        }
                                    }
                                }
                                else
                                {
                                    if (this.GetParameter("ProcessingMethodE", ref def) == true && def == "管端つば出し加工")
                                    {
                                        // End-side counterpart. When both ends qualify, the result
                                        // is [start value, end value], and posList receives the
                                        // start position and then the end position.
                                        weldLengths.Add(ValleLia.Application.FlareDBSettings.get_DB(other.PartsID.FullID));

                                        //フレア位置情報の取得（末端側重複すれば後勝ち）
                                        if (posList != null && this.GetType() == typeof(Pipe))
                                        {
                                            uint eEdgeID = 0;
                                            Point p = ((Pipe)this).GetBendEndPoint(ref eEdgeID);
                                            KeyValuePair<uint, Point> keyValue = new KeyValuePair<uint, Point>(eEdgeID, p);
                                            posList.Add(keyValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return weldLengths;
        }

        /// <summary>
        /// Overload that collects no positions.
        /// </summary>
        public List<double> GetDefaultMethodFlare()
        {
            return GetDefaultMethodFlare(null);
        }

        /// <summary>
        /// Same algorithm as GetDefaultMethodFlare, but it tests for the grooving literal and reads
        /// values from GroovingDBSettings. Any change to the end selection or the exemption must be
        /// made in both methods to keep them consistent.
        /// </summary>
        public List<double> GetDefaultMethodGrooving(List<KeyValuePair<uint, Point>> posList)
        {
            List<double> weldLengths = new List<double>();
            if (posList != null)
                posList.Clear();

            ContainerNode opponentContainerNode = null;
            Container bendContainer = null;
            if (this.ContainerID > 0)
                bendContainer = this.FindEntity(containerID) as Container;

            if (bendContainer != null)
            {
                var bendNodes = bendContainer.GetBendRouteNodes(this);
                if (bendNodes != null)
                {
                    //エルメントベンド敷設の場合、折曲ながらたてる場合に加工寸法表記しない
                    if (bendNodes.Count == 1)
                    {
                        // Same single-bend exemption as in the flare method: return an empty list
                        // before any value is looked up.
                        Pipe p = this.FindEntity(bendNodes[0].ID) as Pipe;
                        if (p != null && Calc.IsNearZero(p.BendLengthRealLines) == true)
                        {
                            if (this.ChainedItems[1] != null && this.ChainedItems[2] != null)
                            {
                                Point point0 = this.ChainedItems[2].Point;
                                if (this.ChainedItems[1].Point.IsNear(point0) && (this.ChainedItems[1].InsertTypeName != "オス" || this.ChainedItems[2].InsertTypeName != "オス"))
                                {
                                    GC.KeepAlive(this);
                                    return weldLengths;
                                }
                            }
                        }
                    }

                    // Same two-pass end selection as in the flare method: pass 0 uses the parent
                    // test and pass 1 the first-branch test.
                    for (int i = 0; i < 2; i++)
                    {
                        ContainerNode firstNode = bendNodes[0];
                        ContainerNode lastNode = bendNodes[bendNodes.Count - 1];
                        if (i == 0)
                        {
                            if (bendNodes.Contains(firstNode.Parent) == false)
                                opponentContainerNode = firstNode;
                            else if (bendNodes.Contains(lastNode.Parent) == false)
                                opponentContainerNode = lastNode;
                        }
                        else
                        {
                            if (bendNodes.Contains(firstNode.get_Branch(0)) == false)
                                opponentContainerNode = firstNode;
                            else if (bendNodes.Contains(lastNode.get_Branch(0)) == false)
                                opponentContainerNode = lastNode;
                        }
                        if (opponentContainerNode != null)
                        {
                            FacilityEntity other = this.FindEntity(opponentContainerNode.ID) as FacilityEntity;
                            if (other != null)
                            {
                                //溝加工と設定されているかどのかを判定する
                                string def = null;
                                if (i == 0)
                                {
                                    // Start-side grooving value, keyed by the opposite entity's
                                    // full part ID rather than this entity's.
                                    if (this.GetParameter("ProcessingMethodS", ref def) == true && def == "溝加工")
                                    {
                                        weldLengths.Add(ValleLia.Application.GroovingDBSettings.get_DB(other.PartsID.FullID));

                                        //溝位置情報の取得(元端側再優先)
                                        if (posList != null && this.GetType() == typeof(Pipe))
                                        {
                                            uint sEdgeID = 0;
                                            Point p = ((Pipe)this).GetBendStartPoint(ref sEdgeID);
                                            KeyValuePair<uint, Point> keyValue = new KeyValuePair<uint, Point>(sEdgeID, p);
                                            posList.Add(keyValue);
                                        }
                                    }
                                }
                                else
                                {
                                    if (this.GetParameter("ProcessingMethodE", ref def) == true && def == "溝加工")
                                    {
                                        // End-side grooving value; if both ends qualify, it
                                        // follows the start value in the result.
                                        weldLengths.Add(ValleLia.Application.GroovingDBSettings.get_DB(other.PartsID.FullID));

                                        //溝位置情報の取得（末端側重複すれば後勝ち）
                                        if (posList != null && this.GetType() == typeof(Pipe))
                                        {
                                            uint eEdgeID = 0;
                                            Point p = ((Pipe)this).GetBendEndPoint(ref eEdgeID);
                                            KeyValuePair<uint, Point> keyValue = new KeyValuePair<uint, Point>(eEdgeID, p);
                                            posList.Add(keyValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return weldLengths;
        }

        /// <summary>
        /// Overload with no posList, so only lengths are returned.
        /// </summary>
        public List<double> GetDefaultMethodGrooving()
        {
            return GetDefaultMethodGrooving(null);
        }
    }
}
