/*
 * Holds one system of spiral-duct entries for a systematic drawing in the inherited Pipes list. A
 * numbered duct entry carries its instruction number, while fitting entries and unnumberable ducts
 * carry -1 and are tied to a number through the SystematicNumber of their front joint. Add and
 * AddJoint build a YSystematicPipeForSpiralDuct from a facility entity and look up an existing
 * entry through the indexer. They then merge into that entry when the data are equal, append a new
 * one, or return false on a conflict. The indexer, MaxNo and CheckNumberOverlapForSpiralDuct share
 * this two-level numbering and prefer duct entries over fittings. UpdateUnitChartHide,
 * CheckOnlyJoint and the joint searches walk each data's front and rear joints together with their
 * FollowJoints and OverJoints lists, while Clone, CompareTo and Equals copy, order and compare
 * systems.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 系統図上での系統の管理クラス
    /// </summary>
    public class YSystematicForSpiralDuct : YSystematic 
    {
        /// <summary>
        /// 符号
        /// </summary>
        public string SubCode;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public YSystematicForSpiralDuct(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag type)
            : base()
        {
        }

        /// <summary>
        /// ファブリケート系統符号コンストラクタ
        /// </summary>
        public YSystematicForSpiralDuct(string subCode) : base() { SubCode = subCode; }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public YSystematicForSpiralDuct() : base() { }

        /// <summary>
        /// 系統名を符号付で取得する
        /// </summary>
        public string NameAndSubCode
        {
            // The key is rebuilt from Name and SubCode on every read, so it always reflects the
            // current field values. UpdateUnitChartHide compares fitting keys against it, and
            // CompareTo orders systems by it.
            get
            {
                string subCode = SubCode;
                string retStr = YSystematics.CreateSystematicsKey(this.Name, subCode);
                // GC.KeepAlive keeps this instance reachable up to this point. The same call
                // precedes most returns in this class and does not affect any result.
                GC.KeepAlive(this);
                return retStr;
            }
        }

        /// <summary>
        /// 指示番号の最大値を求める
        /// </summary>
        public new short MaxNo
        {
            // Declared with new, so this version runs only when the object is referenced as
            // YSystematicForSpiralDuct; through a YSystematic reference the base MaxNo runs. The
            // result starts at 0, so an empty system, or one whose entries all resolve to values
            // at or below 0, yields 0.
            get
            {
                short no;
                short maxNo = 0;
                // The foreach casts every entry to YSystematicPipeForSpiralDuct. An entry of any
                // other YSystematicPipe type therefore throws InvalidCastException here, while the
                // indexer and the other searches skip such entries.
                foreach (YSystematicPipeForSpiralDuct pipe in this.Pipes)
                {
                    no = pipe.Number;
                    // Negative entries are fittings and count with the SystematicNumber of their
                    // front joint instead. Example: entries numbered 3 and 5 plus a -1 entry whose
                    // BeforeJoint has SystematicNumber 7 give 7.
                    if (no < 0)
                    {
                        // No type checks guard this chain. If a negative entry's Data is not
                        // YFabricateDataForSpiralDuct, or its BeforeJoint is not
                        // YFabricateJointForSpiralDuct, one of the as casts yields null and the
                        // access throws NullReferenceException.
                        no = (short)((pipe.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct).SystematicNumber; 
                    }
                    maxNo = no > maxNo ? no : maxNo;
                }
                GC.KeepAlive(this);
                return maxNo;
            }
        }

        /// <summary>
        /// 配管系統図上の指定した指示番号の配管に
        /// アクセスします
        /// </summary>
        [IndexerName("PipeForSpiralDuct")]
        public new YSystematicPipeForSpiralDuct this[short number]
        {
            // Declared with new, and renamed by IndexerName, which only changes the indexer's
            // metadata name from the default Item. Lookup runs in two passes, so a numbered duct
            // wins over a fitting carrying the same number. Example: with entry A numbered 2 and a
            // -1 entry J whose BeforeJoint SystematicNumber is 2, this[2] returns A; with A
            // removed it returns J. Returns null when neither pass matches.
            get
            {
                List<YSystematicPipeForSpiralDuct> joints = new List<YSystematicPipeForSpiralDuct>();
                foreach (YSystematicPipe pipe in this.Pipes)
                {
                    // Entries that are not YSystematicPipeForSpiralDuct are ignored in both
                    // passes.
                    if (pipe is YSystematicPipeForSpiralDuct)
                    {
                        YSystematicPipeForSpiralDuct pp = pipe as YSystematicPipeForSpiralDuct;
                        short tempNumber = pp.Number;

                        // Only exactly -1 is deferred, so other negative numbers can still match
                        // directly. Because -1 entries never reach the direct comparison, this[-1]
                        // only finds a fitting whose front joint SystematicNumber is itself -1.
                        if (tempNumber == -1)
                        {
                            joints.Add(pp);
                            continue;
                        }
                        else if (tempNumber == number)
                        {
                            GC.KeepAlive(this);
                            return pp;
                        }
                    }
                }

                // In the second pass, in list order, the first deferred fitting whose front joint
                // carries the requested number is returned. The is checks here let malformed
                // entries fall through instead of throwing.
                foreach (YSystematicPipeForSpiralDuct inner in joints)
                {
                    if (inner.Data is YFabricateDataForSpiralDuct
                        && (inner.Data as YFabricateDataForSpiralDuct).BeforeJoint is YFabricateJointForSpiralDuct
                        && ((inner.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct).SystematicNumber == number)
                    {
                        GC.KeepAlive(this);
                        return inner;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// 系統に配管をセットする
        /// </summary>
        /// <param name="fent">配管セットするファブリケート設備</param>
        /// <param name="numberingTypet">番号タイプ</param>
        /// <param name="overlap">番号を重複するか</param>
        /// <param name="userPartsDisplay">ユーザ部材表示の是非</param>
        /// <returns>true:配管をセットした false:異常終了</returns>
        public override bool Add(FacilityEntity fent, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingTypet, bool overlap, bool userPartsDisplay)
        {
            //一応チェック
            if (fent == null)
            {
                return false;
            }
            // A fresh entry is built on every call. It is then merged into an existing entry,
            // appended to Pipes, or, on a conflict, discarded.
            YSystematicPipeForSpiralDuct systematicPipe = new YSystematicPipeForSpiralDuct();
            // The entity is registered with the entry together with the entry's own Data object.
            // That same Data object is populated by Set once the numbering fields are decided.
            systematicPipe.Add(fent, systematicPipe.Data);

            // When the route can be numbered, the number and both joint-use flags come from the
            // entity for the given numbering type. Otherwise the entry gets -1 and uses only its
            // front joint, the same defaults AddJoint gives fittings.
            if (YSystematics.CanNumberingRoute(fent, fent.YFablicatePipeSingle))
            {
                systematicPipe.Number = fent.get_SystematicNumber(numberingTypet);
                systematicPipe.UseBeforeJoint = fent.get_YUnitChartUseBeforeJoint(numberingTypet);
                systematicPipe.UseNextJoint = fent.get_YUnitChartUseNextJoint(numberingTypet);
            }
            else
            {
                systematicPipe.Number = -1;
                systematicPipe.UseBeforeJoint = true;
                systematicPipe.UseNextJoint = false;
            }
            (systematicPipe.Data as YFabricateDataForSpiralDuct).Set(fent, false, userPartsDisplay);

            // 上書きのための処理
            // 上書きの場合は同じ経路,端部材ならば、指示ナンバーをコピーする
            if (overlap && systematicPipe.Number > 0)
            {
                // Overwrite handling runs only with overlap set and a positive number, so entries
                // numbered 0 or -1 never inherit a number. FindPipe returns a number for this
                // data, and a negative result counts as no match. On a match the entity itself is
                // rewritten through FabricateUpdateEntities with that number, and the entry adopts
                // it, so the duplicate check below sees the reused number.
                short number = FindPipe(systematicPipe.Data);
                if (number >= 0)
                {
                    YSystematics.FabricateUpdateEntities(fent, fent.get_SystematicName(numberingTypet),
                        fent.get_SystematicSubCode(numberingTypet), number,
                        systematicPipe.UseBeforeJoint, systematicPipe.UseNextJoint,
                        null, true, numberingTypet);
                    systematicPipe.Number = number;
                }
            }

            //すでに同じ指示番号がないかをチェックして
            //もし同じ指示番号がある場合は、辞書にいれる
            YSystematicPipeForSpiralDuct getSystematicPipe = this[systematicPipe.Number] as YSystematicPipeForSpiralDuct;
            if (getSystematicPipe != null && systematicPipe.Number  != -1)
            {
                // Equal data mean the same duct seen again: the entity is added to the existing
                // entry and the new entry object is dropped. Unequal data under one number return
                // false without touching Pipes, while any FabricateUpdateEntities change made
                // above to the entity remains in place.
                if ( getSystematicPipe.Data.Equals(systematicPipe.Data) )
                {
                    // 同じ指示番号があったが、データが一致するので同じものと判断 
                    getSystematicPipe.Add(fent, systematicPipe.Data);       // 今FabricateUpdateEntitiesで変更した設備を読み込む
                }
                else
                {
                    // 同じ指示番号が複数あるのはおかしい・・・
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                // 新規の指示番号 Pipes に追加
                this.Pipes.Add(systematicPipe);
            }

            return true;
        }

        /// <summary>
        /// 系統に配管をセットする
        /// </summary>
        /// <param name="fent">配管セットするファブリケート設備</param>
        /// <param name="numberingTypet">番号タイプ</param>
        /// <param name="overlap">番号を重複するか</param>
        /// <returns>true:配管をセットした false:異常終了</returns>
        public override bool Add(FacilityEntity fent, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingTypet, bool overlap )
        {
            // Same as the four-flag overload with userPartsDisplay false.
            return this.Add(fent, numberingTypet, overlap, false );
        }

        /// <summary>
        /// 系統に継手をセットする
        /// </summary>
        /// <param name="fent">継手セットするファブリケート設備</param>
        /// <param name="overlap">番号を重複するか</param>
        /// <returns>true:配管をセットした false:異常終了</returns>
        public bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType, bool overlap, bool userPartsDisplay)
        {
            //一応チェック
            if (fent == null)
            {
                return false;
            }

            // Fittings always enter as -1 entries that use only their front joint. Their place in
            // the system is carried by that front joint's SystematicNumber, which the indexer's
            // second pass reads.
            YSystematicPipeForSpiralDuct systematicJoint = new YSystematicPipeForSpiralDuct();
            systematicJoint.Add(fent, systematicJoint.Data);
            systematicJoint.Number = -1;
            systematicJoint.UseBeforeJoint = true;
            systematicJoint.UseNextJoint = false;
            (systematicJoint.Data as YFabricateDataForSpiralDuct).Set(fent, false, userPartsDisplay);

            //最小のものを繋げる(上書き機能含む)
            if (fentPipe != null)
            {    //継手がどの指示番号の配線系統にぶらさがるか検索(前提条件として継ぎて種別ありでチェック済み)
                // The duct the fitting hangs on is looked up by the duct entity's systematic
                // number. If the duct is found and overlap is set,
                // SetSystematicJointNumberForSameParts either copies numbers from an identical
                // fitting or bumps the duct's MaxJointNo. If the duct is found and overlap is
                // clear, the duct's MaxJointNo is bumped. If no duct is found, the new entry's own
                // MaxJointNo is bumped, and with fentPipe null no counter changes.
                YSystematicPipeForSpiralDuct findPipe = this[fentPipe.get_SystematicNumber(numberingType)] as YSystematicPipeForSpiralDuct;
                if (findPipe != null)
                {
                    //今登録する継手がどの配線Systematicに添付される?
                    if (overlap)
                    {
                        this.SetSystematicJointNumberForSameParts(findPipe, systematicJoint, fent, numberingType);
                    }
                    else
                    {
                        findPipe.MaxJointNo++;
                    }
                }
                else
                {
                    systematicJoint.MaxJointNo++;
                }
            }
            // Read after the numbering step, so a SystematicNumber copied by
            // SetSystematicJointNumberForSameParts is used here. The BeforeJoint must be
            // YFabricateJointForSpiralDuct after Set; otherwise jd is null and the next line
            // throws.
            YFabricateJointForSpiralDuct jd = (systematicJoint.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
            // Because the indexer prefers numbered entries, sp1 is normally the duct with this
            // number. It falls back to an existing fitting entry only when no duct carries that
            // number.
            YSystematicPipeForSpiralDuct sp1 = this[(short)jd.SystematicNumber];
            if (sp1 == null)
            {
                this.Pipes.Add(systematicJoint);                    //その継手にぶらさがるやつがない場合
            }
            else 
            {
                // This is the same joint object as jd. It is tested against the joints already
                // reachable from numbered entries.
                YFabricateJointForSpiralDuct electricalBoxBef = (systematicJoint.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                // A fitting already attached to a numbered duct in this system is appended as a
                // separate entry, even when an entry with the same number exists; readers skip
                // such entries by the same CheckOnlyJoint test.
                if (!CheckOnlyJoint(electricalBoxBef.ID))            //設備をもらっていない、つないでるだけの継手の場合
                {
                    Pipes.Add(systematicJoint);                      //単独でつなげて
                }                                                   //それ以外の条件
                else if ( sp1.Data.Equals(systematicJoint.Data) )   //データが一致するならば、
                {
                    // The fitting is not attached to any numbered duct, so it is merged only
                    // when the data is equal. Otherwise the add fails with false.
                    sp1.Add(fent, systematicJoint.Data);            //追加する
                }
                else                                //配線系統がつながらずに異常終了
                {
                    // Nothing is appended on this path. Numbers already copied onto the entity by
                    // SetSystematicJointNumberForSameParts stay in place.
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 系統に継手をセットする
        /// </summary>
        /// <param name="fent">継手セットするファブリケート設備</param>
        /// <returns>true:配管をセットした false:異常終了</returns>
        public override bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType, bool userPartsDisplay)
        {
            // overlap is fixed to false, so whenever the duct is found its MaxJointNo is bumped.
            return this.AddJoint(fent, fentPipe, numberingType, false, userPartsDisplay);
        }

        /// <summary>
        /// 系統に継手をセットする
        /// </summary>
        /// <param name="fent">継手セットするファブリケート設備</param>
        /// <returns>true:配管をセットした false:異常終了</returns>
        public override bool AddJoint(FacilityEntity fent, FacilityEntity fentPipe, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            // The literal false binds to userPartsDisplay of the four-argument overload, which in
            // turn passes overlap false, so both flags end up false.
            return this.AddJoint(fent, fentPipe, numberingType, false );
        }
        
        /// <summary>
        /// 単線結線図ユニットの表示フラグを読み込んで、
        /// 単線結線図ユニットの表示をする
        /// </summary>
        public override void UpdateUnitChartHide()
        {
            // Hides joints that belong to another system or number in the unit chart. Only entries
            // numbered 0 or above are visited, and for each data the front joint, the rear joint
            // and the members of their FollowJoints and OverJoints lists are tested by one rule.
            // With SubCode null or empty, a joint stays visible only when its SystematicNumber
            // equals the entry's Number and its name-and-code key equals this system's. With a
            // SubCode set, only the key must match. Example: SubCode empty, entry 4, front joint
            // numbered 5 with a matching key is hidden.
            YFabricateDataForSpiralDuct p_data;                             
            
            //指示番号が同じで名前と符号が異なるファブリケートを非表示
            foreach (YSystematicPipe p in Pipes)
            {
                // Fitting entries are skipped, so joints reachable only through -1 entries keep
                // whatever flag they already had.
                if (p.Number < 0) continue;
                foreach (YFabricateData pd in p.IDs.Values)
                {
                    // Every data in a visited entry must be YFabricateDataForSpiralDuct; any other
                    // type makes p_data null and the next access throws.
                    p_data = pd as YFabricateDataForSpiralDuct;
                    //前部継手繋がり
                    if ( p_data.BeforeJoint is YFabricateJointForSpiralDuct )
                    {
                        // The flag is only ever set to true here, never back to false, so repeated
                        // runs can only hide more joints.
                        if (string.IsNullOrEmpty(this.SubCode))
                        {
                            if (!(((p_data.BeforeJoint as YFabricateJointForSpiralDuct).SystematicNumber == p.Number &&
                                (p_data.BeforeJoint as YFabricateJointForSpiralDuct).SystematicNameAndSubCode == this.NameAndSubCode)))
                            {
                                (p_data.BeforeJoint as YFabricateJointForSpiralDuct).HideUnitChart = true;
                            }
                        }
                        else if (!((p_data.BeforeJoint as YFabricateJointForSpiralDuct).SystematicNameAndSubCode == this.NameAndSubCode))
                        {
                            (p_data.BeforeJoint as YFabricateJointForSpiralDuct).HideUnitChart = true;
                        }
                        
                        // Follow and over lists are tested by the same rule; members of other
                        // joint types are passed over by the null check.
                        if (((p_data.BeforeJoint as YFabricateJointForSpiralDuct).FollowJoints != null))
                        {
                            foreach (YFabricateJoint fj in (p_data.BeforeJoint as YFabricateJointForSpiralDuct).FollowJoints)
                            {
                                YFabricateJointForSpiralDuct jnt = fj as YFabricateJointForSpiralDuct;
                                if (jnt != null)
                                {
                                    if (string.IsNullOrEmpty(this.SubCode))
                                    {
                                        if (!(jnt.SystematicNumber == p.Number &&
                                            jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                        {
                                            jnt.HideUnitChart = true;
                                        }
                                    }
                                    else if (!(jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                    {
                                        jnt.HideUnitChart = true;
                                    }
                                }
                            }
                        }

                        if ((p_data.BeforeJoint as YFabricateJointForSpiralDuct).OverJoints != null)
                        {
                            foreach (YFabricateJoint fj in (p_data.BeforeJoint as YFabricateJointForSpiralDuct).OverJoints)
                            {
                                YFabricateJointForSpiralDuct jnt = fj as YFabricateJointForSpiralDuct;
                                if (jnt != null)
                                {
                                    if (string.IsNullOrEmpty(this.SubCode))
                                    {
                                        if (!(jnt.SystematicNumber == p.Number &&
                                            jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                        {
                                            jnt.HideUnitChart = true;
                                        }
                                    }
                                    else if (!(jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                    {
                                        jnt.HideUnitChart = true;
                                    }
                                }
                            }
                        }
                    }//end if BeforeJoint

                    // 後部継手繋がり
                    if ( p_data.NextJoint is YFabricateJointForSpiralDuct)
                    {
                        // The rear joint is tested independently of the front one, so an entry
                        // without a spiral-duct front joint still has its rear joint and that
                        // joint's lists checked.
                        if (string.IsNullOrEmpty(this.SubCode))
                        {
                            if (!((p_data.NextJoint as YFabricateJointForSpiralDuct).SystematicNumber == p.Number &&
                                (p_data.NextJoint as YFabricateJointForSpiralDuct).SystematicNameAndSubCode == this.NameAndSubCode))
                            {
                                (p_data.NextJoint as YFabricateJointForSpiralDuct).HideUnitChart = true;
                            }
                        }
                        else if (!((p_data.NextJoint as YFabricateJointForSpiralDuct).SystematicNameAndSubCode == this.NameAndSubCode))
                        {
                            (p_data.NextJoint as YFabricateJointForSpiralDuct).HideUnitChart = true;
                        }

                        if (((p_data.NextJoint as YFabricateJointForSpiralDuct).FollowJoints != null))
                        {
                            foreach (YFabricateJoint fj in (p_data.NextJoint as YFabricateJointForSpiralDuct).FollowJoints)
                            {
                                YFabricateJointForSpiralDuct jnt = fj as YFabricateJointForSpiralDuct;
                                if (jnt != null)
                                {
                                    if (string.IsNullOrEmpty(this.SubCode))
                                    {
                                        if (!(jnt.SystematicNumber == p.Number &&
                                            jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                        {
                                            jnt.HideUnitChart = true;
                                        }
                                    }
                                    else if (!(jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                    {
                                        jnt.HideUnitChart = true;
                                    }
                                }
                            }
                        }

                        if ((p_data.NextJoint as YFabricateJointForSpiralDuct).OverJoints != null)
                        {
                            foreach (YFabricateJoint fj in (p_data.NextJoint as YFabricateJointForSpiralDuct).OverJoints)
                            {
                                YFabricateJointForSpiralDuct jnt = fj as YFabricateJointForSpiralDuct;
                                if (jnt != null)
                                {
                                    if (string.IsNullOrEmpty(this.SubCode))
                                    {
                                        if (!(jnt.SystematicNumber == p.Number &&
                                            jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                        {
                                            jnt.HideUnitChart = true;
                                        }
                                    }
                                    else if (!(jnt.SystematicNameAndSubCode == this.NameAndSubCode))
                                    {
                                        jnt.HideUnitChart = true;
                                    }
                                }
                            }
                        }
                    }
                }   // end p_data
            }   // end pipe
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 自分の複製を作ります。
        /// </summary>
        /// <returns>複製</returns>
        public override YSystematic Clone()
        {
            // Only Name, SubCode, Output, DeleteFlag, Update and the entries are carried over; any
            // other state starts from the parameterless constructor. Entries are copied through
            // their own Clone.
            YSystematicForSpiralDuct clone = new YSystematicForSpiralDuct();
            clone.Name = this.Name;
            clone.SubCode = this.SubCode;
            
            clone.Output = this.Output;
            clone.DeleteFlag = this.DeleteFlag;
            clone.Update = this.Update;

            // Capacity is preset to the source count. Entries that are not
            // YSystematicPipeForSpiralDuct are dropped, so the clone can hold fewer entries than
            // this system.
            clone.Pipes.Capacity = this.Pipes.Count;
            foreach (YSystematicPipe pipe in this.Pipes)
            {
                YSystematicPipeForSpiralDuct p = pipe as YSystematicPipeForSpiralDuct;
                if (p != null)
                {
                    clone.Pipes.Add(p.Clone());
                }
            }
            GC.KeepAlive(this);
            return clone;
        }
        
        /// <summary>
        /// 自分と指定したオブジェクトを比較して、どちらが大きいかを返します。
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>比較結果(0=同じ、1=自分が大きい、-1自分が小さい)</returns>
        public override int CompareTo(object obj)
        {
            // The type test is exact, so a subclass instance throws ArgumentException, and a null
            // argument throws from GetType. Systems with equal keys compare as 0; otherwise
            // DivideStringNumber splits each key into a text part and a number.
            if (obj.GetType() == typeof(YSystematicForSpiralDuct))
            {
                YSystematicForSpiralDuct compareSystematic = (YSystematicForSpiralDuct)obj;
                if ( NameAndSubCode == compareSystematic.NameAndSubCode )
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                string nd1 = null;
                string nd2 = null;
                int n1 = 0;
                int n2 = 0;
                StringConvert.DivideStringNumber(NameAndSubCode, ref nd1, ref n1);
                StringConvert.DivideStringNumber(compareSystematic.NameAndSubCode, ref nd2, ref n2);
                // Differing text parts decide the order through string CompareTo. Only equal text
                // parts fall through to the integer comparison. Example: equal text parts with
                // numbers 2 and 10 give -1.
                if ( nd1 != nd2 )
                {
                    int myRet = nd1.CompareTo(nd2);
                    GC.KeepAlive(this);
                    return myRet;
                }
                int myRet2 = n1.CompareTo(n2);
                GC.KeepAlive(this);
                return myRet2;
            }
            else
            {
                throw new System.ArgumentException("object is not a YSystematicForSpiralDuct");
            }
        }
        
        /// <summary>
        /// 指定したオブジェクトと自分を比較して等価かを判定します。
        /// </summary>
        /// <param name="obj">比較対象のオブジェクト</param>
        /// <returns>比較結果(true=等しい、false=等しくない)</returns>
        public override bool Equals(object obj)
        {
            // Equality looks only at the entries, not at Name or SubCode, and ignores their order:
            // each entry here must pair with a distinct entry of the other system. Pairing is
            // greedy, taking the first unused equal entry, and a branch mismatch on that pairing
            // returns false without trying a later candidate. Example: [A, B] against [B2, A2],
            // with A equal to A2 and B equal to B2, pairs 0 with 1 and 1 with 0 and gives true.
            YSystematicForSpiralDuct temp = obj as YSystematicForSpiralDuct;
            if (null == temp)
            {
                return false;
            }
            // Equal counts plus the one-to-one pairing below mean every entry on both sides is
            // used exactly once.
            if (Pipes.Count != temp.Pipes.Count)
            {
                GC.KeepAlive(this);
                return false;
            }
            // oko holds the indexes of the other system's entries already paired, so one entry
            // there cannot satisfy two entries here.
            HashSet<int> oko = new HashSet<int>();
            int i = 0;
            while ( i < Pipes.Count)
            {
                int j = 0;
                while ( j < temp.Pipes.Count)
                {
                    if (oko.Contains(j) || !(Pipes[i].Equals(temp.Pipes[j])))
                    {
                        ++j;
                        continue;
                    }
                    // Without a pipe or a wedge list on this side, the pairing is accepted without
                    // comparing branches; the other side's Pipe is not checked.
                    if (Pipes[i].Data.Pipe == null || Pipes[i].Data.Pipe.Wedges == null)
                    {
                        break;
                    }
                    // Branch route IDs are compared by position, so the other list must be at
                    // least as long as this one. A zero ID is skipped. For a nonzero ID each
                    // system looks up its own entry: both missing is accepted, while one missing,
                    // or two unequal entries, returns false.
                    List<uint> branch = Pipes[i].Data.Pipe.GetWedgeBranchRouteIDs();
                    List<uint> branchTemp = temp.Pipes[j].Data.Pipe.GetWedgeBranchRouteIDs();
                    for (int k = 0; k < branch.Count; ++k)
                    {
                        if (branch[k] != 0)
                        {
                            YSystematicPipeForSpiralDuct b = FindPipe(branch[k]) as YSystematicPipeForSpiralDuct;
                            YSystematicPipeForSpiralDuct bTemp = temp.FindPipe(branchTemp[k]) as YSystematicPipeForSpiralDuct;
                            if (b == null)
                            {
                                if (bTemp != null)
                                {
                                    return false;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                            if (bTemp == null)
                            {
                                return false;
                            }
                            if (!b.Equals(bTemp))
                            {
                                return false;
                            }
                        }
                    }
                    // All branches agreed, so j is kept as the partner of entry i.
                    break;
                }
                // j equal to the count means no unused equal entry existed for entry i.
                if (j >= temp.Pipes.Count)
                {
                    return false;
                }
                oko.Add(j);
                ++i;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 継手の設置を行いましたが、指示番号が同じ配管(境界の配管終端部材として)が設けられている場合には
        /// 配管系統に対して継手系統を連結する処理を行うように構成する。
        /// </summary>
        /// <param name="pipeOrg">対象配管</param>
        /// <param name="joint">継手</param>
        private void SetSystematicJointNumberForSameParts(YSystematicPipeForSpiralDuct pipeOrg,
                YSystematicPipeForSpiralDuct joint, FacilityEntity fentJoint, ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
        {
            // Called from AddJoint before the new fitting entry is put into Pipes, so it cannot
            // match itself. A -1 entry qualifies when its front joint carries the fitting entity's
            // SystematicNumber for this numbering type and equals the new fitting's front joint.
            // The qualifying entry's SystematicNumber and SystematicJointNumber are copied into
            // the new fitting's front joint and onto the entity. The loop does not stop at a
            // match, so with several qualifying entries the last one's joint number wins.
            YSystematicPipeForSpiralDuct joinPipe;

            bool isJoin = false;
            for (int i = 0; i < Pipes.Count; ++i)
            {
                joinPipe = Pipes[i] as YSystematicPipeForSpiralDuct;
                if (joinPipe == null)
                {
                    continue;
                }
                if (joinPipe.Number != -1)     //その配管系統の指示番号が設定済み
                {
                    continue;
                }
                // This test does not depend on i. If the new fitting has no spiral-duct front
                // joint, every entry is skipped and the counter bump below runs.
                if (!((joint.Data as YFabricateDataForSpiralDuct).BeforeJoint is YFabricateJointForSpiralDuct))
                {
                    continue;                                   //自分の前側の継手が設定されていない(設定されていないといけないのでエラー)
                }
                // The scanned entry's data and front joint are not type-checked. An entry that
                // does not hold them makes this null, and the next line throws.
                YFabricateJointForSpiralDuct jointForSpiralDuct = (joinPipe.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                if (jointForSpiralDuct.SystematicNumber != fentJoint.get_SystematicNumber(numberingType))    //自分の前の継手の指示番号が違う場合
                {
                    continue;
                }
                //指示番号が同じで、継手登録のときの部材が同じなら
                if ((joinPipe.Data as YFabricateDataForSpiralDuct).BeforeJoint.Equals(
                    (joint.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct))     
                {
                    //設定してはいけないのに設定されていた、あるいは配管系統の内容が不正な場合も想定しなければならないが、とりあえず無視
                    YFabricateJointForSpiralDuct yfabricateJOintForSpiralDuct = (joinPipe.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                    ((joint.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct).SystematicNumber = yfabricateJOintForSpiralDuct.SystematicNumber;
                    YFabricateJointForSpiralDuct yfabricateJOintForSpiralDuct2 = (joinPipe.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                    fentJoint.set_SystematicNumber(numberingType, (short)yfabricateJOintForSpiralDuct2.SystematicNumber);
                    YFabricateJointForSpiralDuct yfabricateJOintForSpiralDuct3 = (joinPipe.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                    ((joint.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct).SystematicJointNumber = yfabricateJOintForSpiralDuct3.SystematicJointNumber;
                    YFabricateJointForSpiralDuct yfabricateJOintForSpiralDuct4 = (joinPipe.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                    fentJoint.set_SystematicJointNumber(numberingType, (short)yfabricateJOintForSpiralDuct4.SystematicJointNumber);
                    isJoin = true;
                }
            }
            // Without an identical fitting, the duct gets a new joint number, as AddJoint does
            // without overlap.
            if (!isJoin)
            {
                pipeOrg.MaxJointNo++;       //同じ部材が見つからなかったので、いつも通りにSystematicJointNumberが増える
            }
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 指定したIDを持つ部材が仮想でつしているだけなのか確認する(結線よりも先にチェックする方が良い)
        /// </summary>
        /// <param name="jointID">継手つけこそ行いましたが、結線までは行っていない継手のID</param>
        /// <returns>結線させることは可能か</returns>
        public bool CheckOnlyJoint(UInt32 jointID)
        {
            // Returns false when the ID is reachable from an entry whose Number is not -1. The ID
            // can be a data's front or rear joint, or a member of either joint's FollowJoints or
            // OverJoints. Otherwise, including for an empty system, it returns true, meaning the
            // joint hangs on no numbered entry; AddJoint and CheckNumberOverlapForSpiralDuct rely
            // on that meaning.
            YFabricateDataForSpiralDuct yfabricateDataForSpiralDuct;
            foreach (YSystematicPipe systematicPipe in Pipes)
            {
                // Only exactly -1 is skipped; entries with other negative numbers are searched.
                if (systematicPipe.Number == -1)                    //未設定だった
                {
                    continue;
                }
                foreach (YFabricateData yfabricateData in systematicPipe.IDs.Values)
                {
                    yfabricateDataForSpiralDuct = yfabricateData as YFabricateDataForSpiralDuct;
                    if (yfabricateDataForSpiralDuct == null)
                    {
                        continue;
                    }
                    // This continue also skips the rear joint. A rear joint is therefore searched
                    // only when the same data has a spiral-duct front joint, whereas
                    // GetJointForSpiralDuct searches rear joints without that condition.
                    if (!(yfabricateDataForSpiralDuct.BeforeJoint is YFabricateJointForSpiralDuct))
                    {
                        continue;
                    }
                    YFabricateJointForSpiralDuct targetJoint = yfabricateDataForSpiralDuct.BeforeJoint as YFabricateJointForSpiralDuct;
                    if (jointID == targetJoint.ID)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (targetJoint.FollowJoints != null)
                    {
                        foreach (YFabricateJoint fj in targetJoint.FollowJoints)
                        {
                            YFabricateJointForSpiralDuct follow = fj as YFabricateJointForSpiralDuct;
                            if (follow == null)
                            {
                                continue;
                            }
                            if (jointID == follow.ID)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                    }
                    if (targetJoint.OverJoints != null)
                    {
                        foreach (YFabricateJoint oj in targetJoint.OverJoints)
                        {
                            YFabricateJointForSpiralDuct over = oj as YFabricateJointForSpiralDuct;
                            if (over == null)
                            {
                                continue;
                            }
                            if (jointID == over.ID)
                            {
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                    }
                    if (yfabricateDataForSpiralDuct.NextJoint is YFabricateJointForSpiralDuct)
                    {
                        targetJoint = yfabricateDataForSpiralDuct.NextJoint as YFabricateJointForSpiralDuct;
                        if (jointID == targetJoint.ID)
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                        if (targetJoint.FollowJoints != null)
                        {
                            foreach (YFabricateJoint fj in targetJoint.FollowJoints)
                            {
                                YFabricateJointForSpiralDuct follow = fj as YFabricateJointForSpiralDuct;
                                if (follow == null)
                                {
                                    continue;
                                }
                                if (jointID == follow.ID)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                        if (targetJoint.OverJoints != null)
                        {
                            foreach (YFabricateJoint oj in targetJoint.OverJoints)
                            {
                                YFabricateJointForSpiralDuct over = oj as YFabricateJointForSpiralDuct;
                                if (over == null)
                                {
                                    continue;
                                }
                                if (jointID == over.ID)
                                {
                                    GC.KeepAlive(this);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 系統が結線出来るかどうかを示す。(結線の前にチェックを行う方が良い)
        /// </summary>
        /// <returns>結線させることが出来るならは真を返す</returns>
        public bool CheckOnlyJointSystematic()
        {
            // True when no entry has both a nonzero pipe ID and a Number other than -1, so every
            // entry is either pipe-less or a fitting entry. An empty system gives true, and every
            // entry's Data.Pipe must be non-null.
            bool ret = true;
            for (int i = 0; i < Pipes.Count; ++i)
            {
                if (Pipes[i].Data.Pipe.ID == 0 || Pipes[i].Number == -1)
                {
                    continue;
                }
                ret = false;
                break;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 系統が結線出来るかどうかを示す。(結線の前にチェックを行う方が良い)
        /// </summary>
        /// <returns>結線させることが出来るならは真を返す</returns>
        public bool CheckOnlyPipeSystematic()
        {
            // False as soon as one entry has pipe ID 0 and Number -1; true otherwise, including
            // for an empty system. Example: a single entry with ID 8 and number 3 gives true here
            // and false from CheckOnlyJointSystematic, and a single entry with ID 0 and number -1
            // gives the reverse.
            bool ret = true;
            for (int i = 0; i < Pipes.Count; ++i)
            {
                if (Pipes[i].Data.Pipe.ID != 0 || Pipes[i].Number != -1)
                {
                    continue;
                }
                ret = false;
                break;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 系統全体がフレキダクトで接続されているかどうか
        /// </summary>
        /// <returns>系統全体がフレキダクトで結ばれているならば真</returns>
        public bool CheckOnlyFlexibleDuctSystematic()
        {
            // An empty system, or one without any bent pipe, gives false first. Otherwise every
            // entry must have pipe ID 0, Number -1 or a bent pipe. Example: entries (ID 5, number
            // 1, bent) and (ID 0, number -1) give true, and adding (ID 6, number 2, not bent)
            // gives false.
            if (!CheckHasFlexibleDuctSystematic())      //フレキダクトが見つからなかった
            {
                return false;
            }
            bool ret = true;
            for (int i = 0; i < Pipes.Count; ++i)
            {
                if (Pipes[i].Data.Pipe.ID == 0 || Pipes[i].Number == -1 || Pipes[i].Data.Pipe.Bend)
                {
                    continue;
                }
                ret = false;
                break;
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 系統の中にフレキダクトがあるかどうか
        /// </summary>
        /// <returns>フレキダクトがあれば真</returns>
        public bool CheckHasFlexibleDuctSystematic()
        {
            // Every entry counts, fitting entries included, and the first entry whose pipe has
            // Bend set ends the scan.
            bool ret = false;
            for (int i = 0; i < Pipes.Count; ++i)
            {
                if (Pipes[i].Data.Pipe.Bend)
                {
                    ret = true;
                    break;
                }
            }
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 指示番号がSpiralDuctで重複しているかどうかを調べます
        /// </summary>
        /// <returns>重複がなければ真</returns>
        public bool CheckNumberOverlapForSpiralDuct()
        {
            // Runs in two passes. First, non-deleted spiral-duct entries numbered 0 or above must
            // have distinct numbers, and negative ones are set aside. Second, each set-aside
            // fitting with a spiral-duct front joint that CheckOnlyJoint reports as free must
            // carry a SystematicNumber not yet seen. Example: ducts 1 and 2 with a free fitting
            // numbered 2 give false, but a fitting hanging on duct 2 is skipped and the result is
            // true.
            YSystematicPipeForSpiralDuct checkPipe;
            // Used as a set of seen numbers; the value always equals the key.
            Dictionary<short, short> numbering = new Dictionary<short, short>();
            short no;
            List<YSystematicPipeForSpiralDuct> pipeStack = new List<YSystematicPipeForSpiralDuct>();
            YFabricateJointForSpiralDuct elecboxBef;
            short shortNo;

            foreach (YSystematicPipe s in Pipes)
            {
                checkPipe = s as YSystematicPipeForSpiralDuct;
                // Deleted entries and non-spiral entries take no part in either pass.
                if ( checkPipe == null || checkPipe.Delete )
                {
                    continue;
                }

                no = checkPipe.Number;
                if ( no < 0 )
                {
                    pipeStack.Add(checkPipe);
                    continue;
                }

                if (numbering.ContainsKey(no))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                shortNo = checkPipe.Number;
                numbering[shortNo] = shortNo;
            }
            foreach (YSystematicPipeForSpiralDuct t in pipeStack)
            {
                if (!( t.Data is YFabricateDataForSpiralDuct && (t.Data as YFabricateDataForSpiralDuct).BeforeJoint is YFabricateJointForSpiralDuct ))
                {
                    continue;
                }
                elecboxBef = (t.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                if (!(CheckOnlyJoint(elecboxBef.ID)))
                {
                    continue;
                }
                if (numbering.ContainsKey((short)elecboxBef.SystematicNumber))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                YFabricateJointForSpiralDuct jn = (t.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                YFabricateJointForSpiralDuct jnJn = (t.Data as YFabricateDataForSpiralDuct).BeforeJoint as YFabricateJointForSpiralDuct;
                numbering[(short)jnJn.SystematicNumber] = (short)jn.SystematicNumber;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 系統内部にあるセル中から指定したIDを持つ継ぎ手を探す
        /// </summary>
        /// <param name="id">検索する継ぎ手のID</param>
        /// <returns>検索した継ぎ手が見つかった場合は、継ぎ手インスタンスを返却する
        ///          見つからなかった場合はnullを返却する。</returns>
        public YFabricateJointForSpiralDuct GetJointForSpiralDuct(UInt32 id)
        {
            // Searches entries in list order, and within each data the front joint, its
            // FollowJoints and OverJoints, then the rear joint and its two lists. The first joint
            // with the ID is returned, otherwise null. Unlike CheckOnlyJoint, fitting entries are
            // searched too, and the rear joint is searched even without a spiral-duct front joint.
            YFabricateDataForSpiralDuct data;
            
            for (int i = 0; i < Pipes.Count; i++)
            {
                YSystematicPipeForSpiralDuct pipe = Pipes[i] as YSystematicPipeForSpiralDuct;
                if (pipe == null)
                {
                    continue;
                }
                foreach (YFabricateData yfd in pipe.IDs.Values)
                {
                    data = yfd as YFabricateDataForSpiralDuct;
                    if (data == null)
                    {
                        continue;
                    }
                    if (data.BeforeJoint is YFabricateJointForSpiralDuct)
                    {
                        YFabricateJointForSpiralDuct joint = data.BeforeJoint as YFabricateJointForSpiralDuct;
                        if (joint.ID == id)
                        {
                            GC.KeepAlive(this);
                            return joint;
                        }
                        if (joint.FollowJoints != null)
                        {
                            // This foreach casts every list member to
                            // YFabricateJointForSpiralDuct, so a member of another joint type
                            // throws InvalidCastException; CheckOnlyJoint skips such members
                            // instead.
                            foreach (YFabricateJointForSpiralDuct findJo in joint.FollowJoints)
                            {
                                if (findJo.ID == id)
                                {
                                    GC.KeepAlive(this);
                                    return findJo;
                                }
                            }
                        }
                        if (joint.OverJoints != null)
                        {
                            foreach (YFabricateJointForSpiralDuct findJo in joint.OverJoints)
                            {
                                if (findJo.ID == id)
                                {
                                    GC.KeepAlive(this);
                                    return findJo;
                                }
                            }
                        }
                    }

                    if (data.NextJoint is YFabricateJointForSpiralDuct)
                    {
                        YFabricateJointForSpiralDuct joint = data.NextJoint as YFabricateJointForSpiralDuct;
                        if (joint.ID == id)
                        {
                            GC.KeepAlive(this);
                            return joint;
                        }
                        if (joint.FollowJoints != null)
                        {
                            foreach (YFabricateJointForSpiralDuct findJo in joint.FollowJoints)
                            {
                                if (findJo.ID == id)
                                {
                                    GC.KeepAlive(this);
                                    return findJo;
                                }
                            }
                        }
                        if (joint.OverJoints != null)
                        {
                            foreach (YFabricateJointForSpiralDuct findJo in joint.OverJoints)
                            {
                                if (findJo.ID == id)
                                {
                                    GC.KeepAlive(this);
                                    return findJo;
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// 系統を繋げた際に必要となる継手の数を数えるため、既に使っている継手のIDを検出する
        /// </summary>
        /// <returns>繋いだことがある継手の一覧を返す</returns>
        public HashSet<uint> GetAllUsedJointsIDHashSetForSpiralDuct()
        {
            // Collects the nonzero IDs of the front and rear joints of every data in every entry,
            // fitting entries included, plus the members of those joints' FollowJoints and
            // OverJoints lists. It works on the base YFabricateData, so it needs no spiral-duct
            // data type. A hidden front or rear joint is left out together with its lists, but
            // list members are taken regardless of their own HideUnitChart. After
            // UpdateUnitChartHide, only joints hidden at the top level are excluded.
            HashSet<UInt32> useHash = new HashSet<UInt32>();

            YFabricateData yd;

            foreach (YSystematicPipe t in Pipes)
            {
                foreach (YFabricateData yfabricateData in t.IDs.Values)
                {
                    yd = yfabricateData;
                    if (yd.BeforeJoint != null && !yd.BeforeJoint.HideUnitChart)
                    {
                        if (!(useHash.Contains(yd.BeforeJoint.ID)) && yd.BeforeJoint.ID != 0)
                        {
                            useHash.Add(yd.BeforeJoint.ID);
                        }
                        if (yd.BeforeJoint.FollowJoints != null)
                        {
                            foreach (YFabricateJoint joint in yd.BeforeJoint.FollowJoints)
                            {
                                YFabricateJoint j = joint as YFabricateJoint;
                                // 継手設定時に AbsJoint のセットだけの偽物の継手が混ざっている可能性があるので、
                                // 厳密にチェックする。
                                if (!(useHash.Contains(j.ID)))
                                {
                                    UInt32 id = j.ID;
                                    // ID 0 is never collected, so joints without an ID do not add
                                    // to the count.
                                    if (id != 0)
                                    {
                                        useHash.Add(id);
                                    }
                                }
                            }
                        }
                        if (yd.BeforeJoint.OverJoints != null)
                        {
                            foreach (YFabricateJoint joint in yd.BeforeJoint.OverJoints)
                            {
                                YFabricateJoint j = joint;
                                // 継手設定時に AbsJoint のセットだけの偽物の継手が混ざっている可能性があるので、
                                // 厳密にチェックする。
                                if (!(useHash.Contains(j.ID)))
                                {
                                    UInt32 id = j.ID;
                                    if (id != 0)
                                    {
                                        useHash.Add(id);
                                    }
                                }
                            }
                        }
                    }
                    if (yd.NextJoint != null && !yd.NextJoint.HideUnitChart)
                    {
                        if (!useHash.Contains(yd.NextJoint.ID) && yd.NextJoint.ID != 0)
                        {
                            useHash.Add(yd.NextJoint.ID);
                        }
                        if (yd.NextJoint.FollowJoints != null)
                        {
                            foreach (YFabricateJoint joint in yd.NextJoint.FollowJoints)
                            {
                                YFabricateJoint j = joint;
                                // 継手設定時に AbsJoint のセットだけの偽物の継手が混ざっている可能性があるので、
                                // 厳密にチェックする。
                                if (!useHash.Contains(j.ID))
                                {
                                    UInt32 id = j.ID;
                                    if (id != 0)
                                    {
                                        useHash.Add(id);
                                    }
                                }
                            }
                        }
                        if (yd.NextJoint.OverJoints != null)
                        {
                            foreach (YFabricateJoint joint in yd.NextJoint.OverJoints)
                            {
                                YFabricateJoint j = joint;
                                // 継手設定時に AbsJoint のセットだけの偽物の継手が混ざっている可能性があるので、
                                // 厳密にチェックする。
                                if (!(useHash.Contains(j.ID)))
                                {
                                    UInt32 id = j.ID;
                                    if (id != 0)
                                    {
                                        useHash.Add(id);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return useHash;
        }
    }
}
