/*
 * Applies a property edit, given as a name and a string value, to a facility entity and reports
 * whether the edit was accepted. SetParameter first refuses layer changes that would put a
 * contained entity on a layer whose purpose differs in type or duct flag. It then offers the name
 * to three specialised handlers and to the base class, and after an accepted base edit it updates
 * chained items and stem-linked keys. Names nobody claims go down a long chain of exact-name
 * checks that convert the string and assign a property, and anything still unmatched goes to
 * SetContainerParameter. CheckParameters validates symbol subscript sizes, magnifications and the
 * blink partition list, and writes messages into an optional error collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;
using System.Xml.Serialization;

using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;
using SizeType = ValleLia.Entities.FacilityItems.SizeType;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 線分、配管、ダクトエンティティのスペック格納クラス。
    /// このクラスを継承したクラスに、具象物によって扱う物性情報を追加する。
    /// 既存の線分データを読むために必要。
    /// しかし、係数部による継ぎ足しだけでエンティティを増やすことが不可能になったため、
    /// 別途エンティティが必要な場合は新規にエンティティクラスを定義する事。
    /// </summary>
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange,
        IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove,
        IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript,
        ISharedViewport
    {
        /// <summary>
        /// パラメータセット
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetParameter(string name, string value)
        {
            #region レイヤIDを更に特殊リスト対応化
            // The layer guard runs only for a LayerID edit on an entity that has both a container
            // and a purpose. Every other case skips the guard and goes on to the normal handling
            // below.
            if ((name == ("LayerID")) && this.ContainerID != 0 && this.PurposeID != 0)
            {
                // The value is parsed as a layer ID. If no layer has that ID, the guard is skipped
                // and the edit goes on down the normal path, so the guard cannot reject an unknown
                // layer.
                Layer layer = base.Database.Layers.FindLayer(StringConvert.ToUInt32(value));
                if (layer != null)
                {
                    UInt32 pid = layer.PurposeID;

                    // Returning false here happens before base.SetParameter runs, so the entity
                    // keeps its current layer.
                    if (pid == 0)
                    {
                        //プロパティからレイヤとして登録保存させてはだめ！レイヤ番号が必須。
                        //こうやって保存しないよう制御しているのが分かること。
                        //グレーになる部分は、普通の属性で設定せず、レイヤにしか設定しない仕様にしているため。
                        GC.KeepAlive(this);
                        // GC.KeepAlive only keeps this instance reachable up to this point. It has
                        // no effect on the returned value.
                        return false;
                    }

                    // The purpose of the target layer and the entity's current purpose are both
                    // resolved through FindEntity. If either one does not resolve to a Purpose,
                    // the comparison is skipped and the layer change goes ahead.
                    DbEntity ent = this.FindEntity(pid);
                    Purpose newPurp = ent as Purpose;

                    DbEntity ent2 = this.FindEntity(this.PurposeID);
                    Purpose oldPurp = ent2 as Purpose;

                    if (newPurp != null && oldPurp != null)
                    {
                        // The change is refused unless the purpose type and the duct flag both
                        // match. For example, moving a duct onto a layer whose purpose has the
                        // same type but is not a duct returns false.
                        if (!(newPurp.GetPurposeType() == oldPurp.GetPurposeType() && newPurp.IsDuct() == oldPurp.IsDuct()))
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }
            #endregion

            // The unit-free name is used only for the unit-weight check and the ConnectLength
            // prefix test. All the other dispatching below compares the full name as passed in.
            string parameterName = GetParameterNameWithoutUnit(name);

            // For a unit-weight edit, a backup is taken, and fabrication data may be cleared with
            // a message shown, before any handler stores the value. These side effects happen even
            // if the name is later rejected.
            if (parameterName == "単位重量")
            {
                Backup(true);

                if (CheckEqualSystematicNumber())
                {
                    ClearFabricate();
                    ShowClearSystematicNumberMsg();
                }
            }

            // 光の分岐管盤
            if (SetParameter_LightDistributionData(name, value)) return true;
            // シンボルサブスクリプト部の処理
            if (SetParameter_SymbolSubScript(name, value)) return true;
            // スピーカー設定
            if (SetParameter_Speaker(name, value)) return true;


            // The base class handles names backed by PartsData. When it accepts one, only the
            // follow-ups in this block run and the method returns true, so the system property
            // chain below is never reached for that name.
            if (base.SetParameter(name, value)) //PartsDataを元にした値の入力が一般的。
            {
                // Changing the aggregate group key clears the symbol's hidden-line data so that it
                // is rebuilt for the new grouping.
                if (name == "AggregateGroupKeyName")
                {
                    ClearSymbolHiddenLine();
                }
                else if (parameterName != null && parameterName.StartsWith(ConnectLength))   //ステムリンク、フリック入力系対応
                {
                    //接続部を変更した場合、対応する接続部の差込み代を更新する。
                    int ingiout = ConnectLength.Length + 1;
                    // Only names exactly one character longer than the ConnectLength prefix
                    // qualify. That extra character is looked up in ChainNumbers, and its index
                    // plus one is the chained item number. If the suffix is the second character
                    // of ChainNumbers, the index is 1 and chained item 2 is updated.
                    if (parameterName.Length == ingiout)
                    {
                        int number = ChainNumbers.IndexOf(parameterName[ConnectLength.Length]);
                        if (number >= 0)
                        {
                            // Chained items are numbered from 1, so the zero-based index is
                            // shifted before the Int16 cast.
                            ChainedItem chainedItem = this.GetChainedItem((Int16)(number + 1));
                            if (chainedItem != null)
                            {
                                // The insertion length is set on the fetched item, and
                                // UpdateChainedItem then stores the changed item back on the
                                // entity.
                                chainedItem.InsertLength = StringConvert.ToDouble(value);
                                this.UpdateChainedItem(chainedItem);
                            }
                        }
                    }
                }
                // -----------------
                // ステムリンク処理
                // -----------------
                PartsData parts = null;
                // If the edited property belongs to a stem-link group, the same value is written
                // to the other keys of that group through base.SetParameter.
                if (TryGetPropertyPartsData(name, ref parts))  // -----名称屋さん処理
                {
                    #region 情報部
                    bool isStemLink = parts.IsStemLinkProperties;
                    if (isStemLink)
                    {
                        // GetStemLinkPropertyInfo returns the linked keys. It can also update
                        // isStemLink and the parts' StemInfoCode, because both are passed by
                        // reference.
                        List<string> keys = GetStemLinkPropertyInfo(name, ref isStemLink, ref parts.StemInfoCode);//、キーを取得。
                        foreach (string key in keys)
                        {
                            // The key that was just set is skipped so it is not written a second
                            // time.
                            if (key != parts.Key)
                            {
                                base.SetParameter(key, value);//共通化
                            }
                        }
                    }
                    #endregion
                }

                // A base-accepted edit returns true whatever the follow-ups above found.
                return true;
            }

            #region システム処理
            // From here each branch parses the string with StringConvert and assigns one property.
            // A branch that does not return by itself falls through to the final return true.
            if (name == ("PenColor"))
            {
                PenColor = StringConvert.ToInt16(value);
            }
            else if (name == ("PenWidth"))
            {
                // On a symbol, the generic PenWidth and PenPattern names set the single-line pen.
                // On other entities they set the double-line pen.
                if (this.IsSymbol)
                {
                    this.SinglePenWidth = StringConvert.ToInt16(value);
                }
                else
                {
                    PenWidth = StringConvert.ToInt16(value);
                }
            }
            else if (name == ("PenPattern"))
            {
                if (this.IsSymbol)
                {
                    this.SinglePenPattern = StringConvert.ToInt16(value);
                }
                else
                {
                    PenPattern = StringConvert.ToInt16(value);
                }
            }
            else if (name == ("CGColor"))
            {
                CGColor = StringConvert.ToUInt32(value);

            }
            else if ((name == ("DoublePenWidth")))
            {
                // DoublePenWidth and DoublePenPattern always set the double-line pen, even on a
                // symbol, so a symbol's double-line pen can still be changed directly.
                PenWidth = StringConvert.ToInt16(value);

            }
            else if ((name == ("DoublePenPattern")))
            {
                PenPattern = StringConvert.ToInt16(value);
            }
            else if ((name == ("SinglePenWidth")))
            {
                SinglePenWidth = StringConvert.ToInt16(value);
            }
            else if ((name == ("SinglePenPattern")))
            {
                SinglePenPattern = StringConvert.ToInt16(value);
            }
            else if ((name == ("FlowDisp")))
            {
                FlowDisp = StringConvert.ToBoolean(value);

            }
            else if ((name == ("AutoInsulation")))
            {
                IsAutoInsulation = StringConvert.ToBoolean(value);

            }

            else if ((name == ("SharedViewportNamesText")))
            {
                // The comma list is split without trimming and with empty entries kept. For
                // example, "A,,B" gives three names, the middle one empty.
                char[] ctrim = new char[] { ',' };
                SharedViewportNames = value.Split(ctrim);
            }

            else if ((name == ("Insulation")))
            {
                IsInsulation = StringConvert.ToBoolean(value);
            }
            else if ((name == ("InsulationThickness")))
            {
                InsulationThickness = StringConvert.ToDouble(value);
            }
            else if ((name == ("InsulationDisp")))
            {
                // The property is "displayed" while the stored flag means "not displayed", so the
                // value is inverted: "True" gives code 0 and InsulationBasicNotDisp false.
                // Per-viewport insulation display settings are then cleared so the basic setting
                // applies everywhere.
                byte code = (byte)(!StringConvert.ToBoolean(value) ? 1 : 0);
                InsulationBasicNotDisp = (code != 0);
                InsulationDispViewportIDClear();
            }
            else if ((name == ("BaseFloorName")))
            {
                BaseFloorName = value;
            }
            else if ((name == ("IsShaft")))
            {
                IsShaft = StringConvert.ToBoolean(value);
            }
            else if ((name == ("Destination")))
            {
                Destination = value;
            }
            else if ((name == ("Height")))
            {
                // Height is entered relative to the base floor, so Z is the input plus that
                // floor's level. With a floor level of 3000 and an input of 500, Z becomes 3500.
                // If GetFloorLevel leaves fhs unchanged, the input is used as Z as it stands.
                double fhs = 0;
                //基準階のフロアレベルを加えた値が目的のZ値になります。
                this.FloorHeightSetting.GetFloorLevel(this.BaseFloorName, ref fhs);
                ValleLia.Math.Point pa = this.BasePoint;
                ValleLia.Math.Point pb = this.BasePoint;
                // pa and pb are both copies of BasePoint, so X and Y stay the same and only Z
                // changes.
                ValleLia.Math.Point pa4 = new ValleLia.Math.Point(pa.X, pb.Y, StringConvert.ToDouble(value) + fhs);
                BasePoint = pa4;
            }
            else if ((name == ("DoubleSingle")))
            {
                //値 true「単線にする」 false「単線にしない」

                if (this.CurrentViewportID == 0)
                {
                    //ビューポートIDが0の時は、プロパティから値は入力しない。
                    return true;
                }

                // The single-line flag is assigned first, and ViewportIDClear then resets the
                // viewport-specific state that depended on the old display mode.
                Single = StringConvert.ToBoolean(value);
                ViewportIDClear();
            }
            else if ((name == ("SystematicName")))
            {
                // The plain systematic names use the NoSet numbering type. The PipeGroup and
                // PipeSingle variants below call the same number setter with their own flag.
                this.set_SystematicName(YFabricateData.NumberingTypeFlag.NoSet, value);
            }
            else if ((name == ("SystematicSubCode")))
            {
                this.set_SystematicSubCode(YFabricateData.NumberingTypeFlag.NoSet, value);
            }
            else if ((name == ("SystematicNumber")))
            {
                this.set_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet, StringConvert.ToInt16(value));
            }
            else if ((name == ("SystematicJointNumber")))
            {
                this.set_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet, StringConvert.ToInt16(value));
            }
            else if ((name == ("SystematicNumberPipeGroup")))
            {
                this.set_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeGroup, StringConvert.ToInt16(value));
            }
            else if ((name == ("SystematicNumberPipeSingle")))
            {
                this.set_SystematicNumber(YFabricateData.NumberingTypeFlag.PipeSingle, StringConvert.ToInt16(value));
            }
            else if ((name == ("MethodWeld")))
            {
                // Each Method name stores its raw string in the matching MethodDB property without
                // conversion.
                this.MethodDBWeld = value;
            }
            else if ((name == ("MethodFlare")))
            {
                this.MethodDBFlare = value;
            }
            else if ((name == ("MethodGrooving")))
            {
                this.MethodDBGrooving = value;
            }
            else if ((name == ("MethodExpansion")))
            {
                this.MethodDBExpansion = value;
            }
            else if ((name == ("MethodClincher")))
            {
                this.MethodDBClincher = value;
            }
            else if ((name == ("MethodBend")))
            {
                this.MethodDBBend = value;
            }
            else if ((name == ("MethodBurring")))
            {
                this.MethodDBBurring = value;
            }
            #endregion
            else if ((name == ("FlowVolume")))
            {
                this.FlowVolume = StringConvert.ToDouble(value);
            }
            else if ((name == ("AirVolume")))
            {
                this.AirVolume = StringConvert.ToDouble(value);
            }
            else if ((name == ("FlowVolumeDistribution")))
            {
                // The distribution is entered as a percentage and stored as a fraction, so 25
                // becomes 0.25.
                this.FlowVolumeDistribution = StringConvert.ToDouble(value) / 100.0;
            }
            else if ((name == ("FlowVolumeInput")))
            {
                this.FlowVolumeInput = StringConvert.ToDouble(value);
            }
            else if ((name == ("AirVolumeInput")))
            {
                this.AirVolumeInput = StringConvert.ToDouble(value);
            }
            else if ((name == ("FlowVolumeSetSide")) || (name == ("AirVolumeSetSide")))
            {
                // The flow and air variants share one stored value. For example, both
                // AutoDistribute names set AutoDistributeCalcVolume, and both SetSide names parse
                // a FlowDirection into CalcVolumeSetSide.
                this.CalcVolumeSetSide = StringConvert.ToEnum<ChainedItem.FlowDirection>(value);
            }
            else if ((name == ("AutoDistributeFlowVolume")) || (name == ("AutoDistributeAirVolume")))
            {
                this.AutoDistributeCalcVolume = StringConvert.ToBoolean(value);
            }
            else if ((name == ("SingleScale")))
            {
                // The scale is entered as a percentage, rounded to one decimal and stored as a
                // fraction for the current viewport only. For example, 12.34 becomes 12.3 and then
                // 0.123.
                double scale = StringConvert.ToDouble(value);
                // 少数第一位までの％
                scale = Calc.Round(scale, 1) / 100;

                set_SingleScale(CurrentViewportID, scale);
            }
            else if ((name == ("SingleSize")))
            {
                this.SingleSize = StringConvert.ToDouble(value);
            }
            else if ((name == ("SingleSizeVerticalPipe")))
            {
                this.SingleSizeVerticalPipe = StringConvert.ToDouble(value);
            }
            else if ((name == ("SingleSizeVerticalDuctW")))
            {
                this.SingleSizeVerticalDuctW = StringConvert.ToDouble(value);
            }
            else if ((name == ("SingleSizeVerticalDuctH")))
            {
                this.SingleSizeVerticalDuctH = StringConvert.ToDouble(value);
            }

            else if ((name == "SingleHide"))
            {
                // Route entities ignore SingleHide, and the method still returns true for them.
                if (!IsRoute())
                {
                    bool hide = StringConvert.ToBoolean(value);
                    // The hide state is set for the current viewport first. The code then gathers
                    // the single-line IDs of this entity's container node and of its straight
                    // parallel neighbours so that all of them can be backed up.
                    set_SingleHide(CurrentViewportID, hide);

                    // 自分が線路の一部の時の直線の一括引き伸ばし
                    List<uint> list = new List<uint>();

                    ContainerNode target = this.GetContainerNode();
                    if (target != null)
                    {
                        // These IDs belong to this entity's own node. They are collected whether
                        // or not a viewport is current.
                        for (int i = 0; i < target.SingleIDCount; i++)
                        {
                            list.Add(target.get_SingleID(i));
                        }

                        // ビューポート内の全て
                        if (base.CurrentViewport != null)
                        {
                            // The parallel route is looked up relative to the current viewport's
                            // normal, so only nodes that lie along the view share the change.
                            ContainerNode node = target.GetParallelRouteNode(base.CurrentViewport.Normal);
                            if (node == null)
                            {
                                node = target.GetParallelRouteNode(base.CurrentViewport.Normal);
                            }

                            if (node != null)
                            {
                                // Junction, route and wedge nodes and nodes with ID 0 are skipped.
                                // The remaining entities get the same hide state only if they
                                // allow both the DoubleSingle and SingleHide properties.
                                foreach (ContainerNode sub in node.GetStraight())
                                {
                                    if (sub.Movement.IsJunction() == false && sub.Movement.IsRoute() == false
                                        && sub.IsWedgeNode() == false && sub.ID != 0)
                                    {
                                        FacilityEntity ent = this.FindEntity(sub.ID) as FacilityEntity;
                                        if (ent.EnablePropertyDoubleSingle && ent.EnablePropertySingleHide)
                                        {
                                            // 表示状態を同じにする
                                            ent.set_SingleHide(CurrentViewportID, hide);

                                            // レイヤ付き線分対応
                                            for (int i = 0; i < sub.SingleIDCount; i++)
                                            {
                                                // The Contains check de-duplicates the IDs, so each
                                                // linked entity is backed up only once.
                                                if (!list.Contains(sub.get_SingleID(i)))
                                                {
                                                    list.Add(sub.get_SingleID(i));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // レイヤ連携の対象個体の更新
                        for (int i = 0; i < list.Count; i++)
                        {
                            // IDs that no longer resolve to an entity are skipped. Each one that
                            // does resolve is backed up.
                            DbEntity ent = base.FindEntity(list[i]);
                            if (ent != null)
                            {
                                ent.Backup();
                            }
                        }
                    }
                }
            }

            else if ((name == ("FlangeType")))
            {
                // -------
                // フランジタイプ
                // ------
                this.set_FlangeType(0, StringConvert.ToEnum<FlangeTypeFlag>(value));
            }
            else if ((name == ("ElBeamType")))
            {
                // -------
                // 梁表示区分
                // ------
                this.set_DisplayLevel(0, StringConvert.ToEnum<DisplayLevelFlag>(value));
            }

            else if ((name != null && name.StartsWith("ChainedSize")) && (this.ChainedItems != null))
            {
                // The name has the form ChainedSize_<number>_<field> and must split on '_' into
                // exactly three parts. For example, "ChainedSize_2_DuctW" sets the W of chained
                // item 2's size.
                char[] ctrim = new char[] { '_' };
                string[] s = name.Split(ctrim);
                if (s.Length == 3)
                {
                    Int16 number = StringConvert.ToInt16(s[1]);
                    // If there is no item with that number, or the item has no Size, nothing
                    // changes, yet the method still returns true at the end.
                    ChainedItem item = this.get_ChainedItem(number);

                    if (item != null)
                    {
                        if (item.Size != null)
                        {
                            // プロパティ データ取得
                            string nofexed = "";//プロパティの単位
                            // The Purpose field is accepted but changes nothing in this branch.
                            if (s[2] != "Purpose")
                            {
                                if (s[2] == "Insert")
                                {
                                    base.Backup();
                                    string Insertway = "差込み代";

                                    // Only the exact type UserPart, not a subclass, writes the
                                    // insertion length straight onto the item. Other entities
                                    // store it as a property keyed by the insertion-allowance
                                    // label plus the ChainNumbers character at number minus one,
                                    // so item 2 uses the second character.
                                    if (GetType() == typeof(UserPart))
                                    {
                                        item.InsertLength = StringConvert.ToDouble(value);

                                    }
                                    else
                                    {
                                        SetPropertyValue(Insertway + ChainNumbers[number - 1], value, nofexed, PartsDataTypes.Length); 
                                    }
                                }
                                else if (s[2] == "SingleLength")
                                {
                                    base.Backup();
                                    item.SingleLength = StringConvert.ToDouble(value);

                                }
                                else
                                {
                                    base.Backup();
                                    // The field name is matched against the size type. A field
                                    // that does not fit the type, such as DuctW on a refrigerant
                                    // pipe, is ignored, while the default case writes Value1
                                    // whatever the field name.
                                    switch (item.Size.Type)
                                    {
                                        case SizeType.RefrigerantPipe:
                                            if (s[2] == "Ref2Gas")
                                            {
                                                item.Size.Set("ガス", value);
                                            }
                                            else if (s[2] == "Ref2Liq")
                                            {
                                                item.Size.Set("液", value);
                                            }
                                            break;

                                        case SizeType.RectDuct:
                                            if (s[2] == "DuctW")
                                            {
                                                item.Size.Set("W", value);
                                            }
                                            else if (s[2] == "DuctH")
                                            {
                                                item.Size.Set("H", value);
                                            }
                                            break;

                                        case SizeType.RefrigerantPipe3:
                                            if (s[2] == "Ref3GasIn")
                                            {
                                                item.Size.Set("吸入ガス", value);
                                            }

                                            else if (s[2] == "Ref3GasOut")
                                            {
                                                item.Size.Set("吹出ガス", value);
                                            }
                                            else if (s[2] == "Ref3Liq")
                                            {
                                                item.Size.Set("液", value);
                                            }
                                            break;

                                        default:
                                            item.Size.Value1 = StringConvert.ToDouble(value);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #region
            else if ((name == ("BoardName")))
            {
                // The electrical names from here copy strings directly, or parse them into enum or
                // integer properties.
                ElParentBoardName = value;
            }
            else if ((name == ("CircuitType")))
            {
                ElCircuitType = StringConvert.ToEnum<ElectricCircuitType>(value);
            }
            else if ((name == ("CircuitNumberName")))
            {
                ElCircuitNumberName = value;
            }
            else if ((name == ("CircuitNumberSubScript")))
            {
                ElCircuitNumberSubScript = value;
            }
            else if ((name == ("CircuitNumberSubScript2")))
            {
                ElCircuitNumberSubScript2 = value;
            }
            else if ((name == ("CircuitNumberSubScript3")))
            {
                ElCircuitNumberSubScript3 = value;
            }
            else if ((name == ("BoardNameOfBoard")) || (name == ("MainLineNumberName")))
            {
                // Both names set the same parent main-line ID, parsed as UInt32.
                ElParentMainLineNumberID = StringConvert.ToUInt32(value);
            }
            else if ((name == ("ConnectMainLine")))
            {
                // ConnectMainLine is accepted only when the parent-board property is enabled and
                // the entity is an electric board. Otherwise the method returns false.
                if (EnablePropertyElParentBoard == true && IsElBoard())
                {
                    ConnectElParentMainLine = StringConvert.ToBoolean(value);
                }
                else
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else if ((name == ("ElExtraLength")))
            {
                // The extra wiring length is stored as a length property with no unit text.
                SetPropertyValue("電気_配線余長", value, "", PartsDataTypes.Length);
            }
            else if ((name == ("ElLoadCapacityKW")))
            {
                // The load-capacity branches share one pattern. Stem-linked keys get a value
                // scaled by the SI prefix taken from the last '@' segment of the prototype code,
                // and then the entity's own capacity property is written. For kW, the value is
                // multiplied by MaxPaperMarkSize before it goes to the linked keys, while the
                // entity's own kW property stores the input unscaled.
                string multipleValue, attribute, prototype; //ステムリンク出力用の値、属性、ステムリンク情報コード
                bool hitStemlink = false;
                prototype = string.Empty;

                double Kw = StringConvert.ToDouble(value);
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);
                    // If the prototype has no '@', Split returns the whole string, so the entire
                    // code is used as the prefix text.
                    multipleValue = StemLinkProperties.GetMultipliedValue((Kw * MaxPaperMarkSize).ToString(), StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));

                    foreach (string key in resultlist)
                    {
                        
                        SetPropertyValue(key, multipleValue,  "", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                // attribute is cleared to an empty string and passed as the unit text of the
                // entity's own property.
                attribute = multipleValue = "";
                SetPropertyValue("電気_負荷容量[kW]", Kw.ToString(), attribute, PartsDataTypes.Length);
            }
            else if ((name == ("ElLoadCapacityW")))
            {
                string multipleValue, attribute, prototype; //ステムリンク出力用の値、属性、ステムリンク情報コード
                bool hitStemlink = false;
                prototype = string.Empty;

                // The W input is divided by MaxPaperMarkSize and stored in the kW property. The
                // linked keys instead receive the original text scaled by its prefix.
                double w = (StringConvert.ToDouble(value) / MaxPaperMarkSize);
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);
                    multipleValue = StemLinkProperties.GetMultipliedValue(value, StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));
                    
                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, multipleValue, "", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                attribute = multipleValue = "";
                SetPropertyValue("電気_負荷容量[kW]", w.ToString(), attribute, PartsDataTypes.Length);

            }
            else if ((name == ("ElLoadCapacityKVA")))
            {
                string multipleValue, attribute, prototype; //ステムリンク出力用の値、属性、ステムリンク情報コード
                bool hitStemlink = false;
                prototype = string.Empty;

                // The kVA input is multiplied by MaxPaperMarkSize. That product goes both to the
                // linked keys and to the VA property.
                double Kw = StringConvert.ToDouble(value) * MaxPaperMarkSize;


                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);
                    multipleValue = StemLinkProperties.GetMultipliedValue((Kw).ToString(), StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));

                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, multipleValue, "", PartsDataTypes.Auto ,prototype, hitStemlink);
                    }

                }
                attribute = multipleValue = "";
                SetPropertyValue("電気_負荷容量[VA]", Kw.ToString(), attribute, PartsDataTypes.Length);
            }
            else if ((name == ("ElLoadCapacityVA")))
            {
                string multipleValue, attribute, prototype; //ステムリンク出力用の値、属性、ステムリンク情報コード
                bool hitStemlink = false;
                prototype = string.Empty;

                // A VA input is stored in the VA property as a parsed number, and the linked keys
                // get the original text scaled by its prefix.
                double Kw = StringConvert.ToDouble(value);

                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);
                    multipleValue = StemLinkProperties.GetMultipliedValue(value, StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));

                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, multipleValue, "", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                attribute = multipleValue = "";
                SetPropertyValue("電気_負荷容量[VA]", Kw.ToString(), attribute, PartsDataTypes.Length);
            }

            else if ((name == ("ElPhase")))
            {
                //ステムリンクで値入力を自動化する仕組みの所
                bool hitStemlink = false;
                String prototype = string.Empty;
                // The phase passes unchanged to every linked key and to the entity's own phase
                // property.
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, value, "", PartsDataTypes.Auto ,prototype, hitStemlink);
                    }
                }
                SetPropertyValue("電気_相", value, "", PartsDataTypes.Length);
            }
            else if ((name == ("ElVoltage")))
            {
                //ステムリンクで値入力を自動化する仕組みの所
                bool hitStemlink = false;
                String prototype = string.Empty;
                // The voltage is parsed and formatted again, so the entity's own property gets
                // normalised number text. The linked keys receive the original string.
                double volt = StringConvert.ToDouble(value);
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);//,
                    string multipleValue = StemLinkProperties.GetMultipliedValue(value, StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));
                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, value, "", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                SetPropertyValue("電気_電圧[V]", volt.ToString(), "", PartsDataTypes.Length);
            }
            else if ((name == ("ElOpeRatedCurrent")))
            {
                //ステムリンクで値入力を自動化する仕組みの所
                bool hitStemlink = false;
                String prototype = string.Empty;
                // Rated current follows the voltage pattern: linked keys get the raw text, and the
                // own property gets the re-formatted number. The maximum-current branch below
                // works the same way.
                double volt = StringConvert.ToDouble(value);
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);//,
                    string multipleValue = StemLinkProperties.GetMultipliedValue(value, StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));
                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, value, "", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                SetPropertyValue("電気_運転時の定格電流[A]", volt.ToString(), "", PartsDataTypes.Length);
            }
            else if ((name == ("ElOpeMaxCurrent")))
            {
                //ステムリンクで値入力を自動化する仕組みの所
                bool hitStemlink = false;
                String prototype = string.Empty;
                double volt = StringConvert.ToDouble(value);
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    char[] S2 = new char[] { '@' };
                    string[] sk = prototype.Split(S2);//,
                    string multipleValue = StemLinkProperties.GetMultipliedValue(value, StemLinkProperties.GetSIPrefix(sk[sk.Length - 1]));
                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, value, "", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                SetPropertyValue("電気_運転時の最大電流[A]", volt.ToString(), "", PartsDataTypes.Length);
            }
            else if ((name == ("ElConstructionSection")))
            {
                // The construction section is stored directly, without any stem-link lookup.
                SetPropertyValue("電気_始動方式_工事区分", value, "", PartsDataTypes.Length);
            }
            else if ((name == ("ElStartMethod")))
            {
                //ステムリンクで値入力を自動化する仕組みの所
                bool hitStemlink = false;
                String prototype = string.Empty;

                // The start method is copied unchanged to the linked keys and then to the entity's
                // own property.
                List<String> resultlist = GetStemLinkPropertyInfo(name, ref hitStemlink, ref prototype);
                if (hitStemlink)
                {
                    foreach (string key in resultlist)
                    {
                        SetPropertyValue(key, value,"", PartsDataTypes.Auto, prototype, hitStemlink);
                    }
                }
                SetPropertyValue("電気_始動方式", value, "", PartsDataTypes.Length);
            }
            #endregion
            else if ((name == ("BlinkPartition")))
            {
                // BlinkPartition is accepted only by entities for which IsBlinkPartitionEntity is
                // true. Any other entity returns false so the caller knows the edit was not
                // applied.
                if (IsBlinkPartitionEntity())
                {
                    this.SetPropertyValue("ElAppliances.BlinkPartition", value, "", PartsDataTypes.Length);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if ((name == ("TargetRooms")))
            {
                // TargetRooms returns at once and skips the shared return below.
                this.TargetRooms = value;
                return true;
            }
            else
            {
                // Names that match nothing above go to SetContainerParameter, and its result
                // becomes this method's result.
                return SetContainerParameter(name, value);
            }


            // Every matched branch that does not return by itself ends here, including branches
            // that changed nothing, such as a missing chained item.
            return (true);
        }

        /// <summary>
        /// チェック
        /// </summary>
        /// <param name="errs">エラーログ</param>
        /// <returns></returns>
        public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
        {
            // result starts true, and each failing check sets it to false. Later checks still run,
            // so several messages can be added in one call.
            bool result = true;

            // 系統図としてのバリデーション検出
            foreach (SymbolSubScriptItem subscript in this.symbolSubScriptItems)
            {
                // For each subscript, the first size of zero or less adds one message and stops
                // the scan of that subscript's sizes. Two bad sizes in one subscript give one
                // message, while bad sizes in two subscripts give two.
                if (subscript.Sizes != null)
                {
                    foreach (uint key in subscript.Sizes.Keys)
                    {
                        if (subscript.Sizes[key] <= 0)
                        {
                            //負の物をサイズで入力したらおかしい
                            result = false;
                            if (errs != null)
                            {
                                errs.Add("サイズに0以下の数値は指定できません");
                            }
                            break;
                        }
                    }
                }

                // Magnifications are checked separately from sizes, so one subscript can add both
                // messages.
                if (subscript.Magnifications != null)
                {
                    foreach (uint key in subscript.Magnifications.Keys)
                    {
                        if (subscript.Magnifications[key] <= 0)
                        {
                            //負の物をサイズで入力したらおかしい
                            result = false;
                            if (errs != null)
                            {
                                errs.Add("縦横比に0以下の数値は指定できません");
                            }
                            break;
                        }
                    }
                }
            }

            // 点滅区分を見て、重複が無い状態くらいは防げたら良いな。
            string[] blinkPartitions = GetBlinkPartitions();
            // The blink partition scan stops at the first empty entry or the first duplicate,
            // adding one message. The empty check comes first. For example, ["A","B","A"] fails at
            // the third entry with the duplicate message.
            if (blinkPartitions.Length > 0)
            {
                // This collection holds the entries seen so far, so a repeat is caught when it is
                // reached.
                ValleLia.Tools.StringCollection collection = new ValleLia.Tools.StringCollection();
                for (int i = 0; i < blinkPartitions.Length; i++)
                {
                    string item = blinkPartitions[i];

                    if (string.IsNullOrEmpty(item))
                    {
                        // ,や、^のみでは不適切
                        result = false;
                        if (errs != null)
                        {
                            errs.Add("複数の点滅区分を入力する時、空文字は入力できません。");
                        }
                        break;
                    }

                    if (collection.Contains(item))
                    {
                        result = false;
                        if (errs != null)
                        {
                            errs.Add("同じ点滅区分は入力できません。");
                        }
                        break;
                    }
                    collection.Add(item);
                }
            }

            // KeepAlive keeps the instance reachable until the checks finish. It does not change
            // the result.
            GC.KeepAlive(this);
            return result;
        }
    }
}
