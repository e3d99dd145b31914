// ****************************************************************************
//!	@brief     管継手エンティティ。
//!	@file      V3Joint.cs
//!	@date      2017
// ****************************************************************************
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
namespace ValleLia.Entities.Facility
{
    //****************************************************************************
    //! @class Joint
    //! @brief 管継手エンティティクラス。
    //!
    //****************************************************************************
    public partial class Joint : FacilityEntity, IDordeNoExport, IYFabricateListUpForValveJoint
    {
        #region	メソッド定義
        //****************************************************************************
        //! @fn     GetMutationChainedItemNo
        //! @brief  変化量の最大値・最小値が設定されている最初のチェーン要素番号を取得する
        //! @param  max[out] double
        //! @param  min[out] double
        //! @return short チェーン要素番号[1~n] 見つからない場合は-1
        //****************************************************************************
        private short GetMutationChainedItemNo(ref double max, ref double min)
        {
            // Scans chain numbers 1 through 19 in ascending order and returns the first one for
            // which both a maximum and a minimum mutation value resolve to non-empty text. Numbers
            // missing from ChainedItems are skipped. max is written as soon as a maximum is found,
            // so if that chain then lacks a minimum, max keeps that chain's value while the search
            // moves on.
            string temp;
            for (short i = 1; i < 20; i++)
            {
                if (!(ChainedItems.ContainsKey(i))) continue;
                // ChainNumbers is indexed from zero while chain numbers start at one, so chain 3
                // reads the suffix stored at index 2.
                int j = i - 1;
                temp = GetPropertyValue(MutationMax + ChainNumbers[j]);
                // A per-chain value takes priority. When it is empty, the unsuffixed MutationMax
                // property serves as a shared value for every chain.
                if (string.IsNullOrEmpty(temp)) temp = GetPropertyValue(MutationMax);
                if (!string.IsNullOrEmpty(temp))
                {
                    max = temp.ToDouble();
                    // The minimum is resolved the same way, per chain first and then shared.
                    // Example: if chain 1 has no maximum, and chain 2 has a maximum of "10" with
                    // only a shared minimum of "2", the method sets max to 10 and min to 2 and
                    // returns 2.
                    temp = GetPropertyValue(MutationMin + ChainNumbers[j]);
                    if (string.IsNullOrEmpty(temp)) temp = GetPropertyValue(MutationMin);
                    if (!string.IsNullOrEmpty(temp))
                    {
                        min = temp.ToDouble();
                        return i;
                    }
                }
            }

            // Reaching this point means no chain from 1 to 19 had both values, so callers receive
            // -1.
            GC.KeepAlive(this);
            return -1;
        }

        //****************************************************************************
        //! @fn     GetMutationChainedItemNo
        //! @brief  変化量の最大値・最小値が設定されている最初のチェーン要素番号を取得する
        //! @return short チェーン要素番号[1~n] 見つからない場合は-1
        //****************************************************************************
        private short GetMutationChainedItemNo()
        {
            // Overload for callers that only need the chain number. The limits found are
            // discarded.
            double min = 0;
            double max = 0;
            return GetMutationChainedItemNo(ref max, ref min);
        }

        /// <summary>
        /// Reads the chain number from a primitive name as the text between its first and second
        /// underscore, so "Mutation_3_Top" gives 3. A null or empty name gives 0.
        /// </summary>
        private short GetMutationChainNo(string primName)
        {
            if (string.IsNullOrEmpty(primName))
            {
                GC.KeepAlive(this);
                return 0;
            }

            // Keeps everything after the first underscore, then cuts it off at the next
            // underscore.
            string mutationChainNoString = primName.Substring(primName.IndexOf('_') + 1);
            mutationChainNoString = mutationChainNoString.Substring(0, mutationChainNoString.IndexOf('_'));
            // A name with nothing between its first two underscores, such as "A__B", leaves an
            // empty string and returns 0 without parsing.
            if (string.IsNullOrEmpty(mutationChainNoString))
            {
                GC.KeepAlive(this);
                return 0;
            }
            // チェーン番号[1～n]
            short mutationChainNo = mutationChainNoString.ToInt16();
            GC.KeepAlive(this);
            return mutationChainNo;
        }

        /// <summary>
        /// Returns the "サイズ種類" property of a route next to this joint in the container tree. It
        /// returns null when there is no container node or no neighboring route, or when the
        /// neighbor's ID does not resolve to a FacilityEntity.
        /// </summary>
        private string GetNearRouteSizeKind()
        {
            ContainerNode node = GetContainerNode();
            if (node == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            // 継手の直上流の配管のサイズ種類を取得する
            ContainerNode nearNode = node.GetRouteNodeOfParentSide();

            // When there is no route on the parent side, the first branch-side route is used
            // instead, so a joint at the start of a run can still find a size kind.
            if (nearNode == null)
                nearNode = node.GetRouteNodeOfBranchSide(0);

            if (nearNode != null)
            {
                // The as cast yields null for entities that are not FacilityEntity, and that case
                // falls through to the null return.
                FacilityEntity nearRouteEntity = FindEntity(nearNode.ID) as FacilityEntity;
                if (nearRouteEntity != null)
                {
                    string sizeKind = nearRouteEntity.GetPropertyValue("サイズ種類");
                    GC.KeepAlive(this);
                    return sizeKind;
                }
            }
            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Gives the joint size as text, taken from Value1 of a chained item's Size. It returns an
        /// empty string when ChainedItems is null or has no chain 1.
        /// </summary>
        private string GetPropertySize()
        {
            var containerNode = GetContainerNode();
            if (ChainedItems != null && ChainedItems.ContainsKey(1))
            {
                // Only a wedge node that also has chain 2 uses the second chain's size. In every
                // other case chain 1 is used, even when chain 2 exists.
                if (containerNode != null && containerNode.IsWedgeNode() && ChainedItems.ContainsKey(2))
                {
                    // くさび接続で2条目に値が設定されていた場合は2条目の値が継手サイズ
                    double tmp = GetChainedItem(2).Size.Value1;
                    // The double is formatted with its default ToString, which follows the current
                    // culture.
                    var result = tmp.ToString();
                    GC.KeepAlive(this);
                    return result;
                }

                double tmp2 = GetChainedItem(1).Size.Value1; // 1本目のプロパティの値
                var result2 = tmp2.ToString();
                GC.KeepAlive(this);
                return result2;
            }
            else
            {
                GC.KeepAlive(this);
                return "";
            }
        }

        //****************************************************************************
        //! @fn     GetParentRouteRadius
        //! @brief  親配管の半径取得
        //! @return double 半径
        //****************************************************************************
        private double GetParentRouteRadius(double length)
        {
            // Computes the hypotenuse of |length| and half the parent diameter, which is read from
            // the "外径" property. Without a shape type or an outer diameter, the result is simply
            // |length|, so the sign of length never survives.
            double parentRadius;
            double result = System.Math.Abs(length);
            string fitting = PartsShapeType;
            string parentSize = GetPropertyValue("外径");
            // 形状種類が存在する場合に45度枝管 45度管フランジの切断幅を考慮する
            if (!string.IsNullOrEmpty(fitting) && !string.IsNullOrEmpty(parentSize))
            {
                parentRadius = parentSize.ToDouble();
                // （値は親配管径/Cosθ）
                if (fitting.StartsWith("B-45")) // 基本製図編　⑨　サヤ管箇所45度枝管切断　要望NO.130(PT-427)_20151202
                {
                    // For shape types starting with "B-45", the diameter is divided by cos 45°,
                    // about 0.7071, which widens the cut on a 45-degree branch. A diameter of 100
                    // becomes about 141.42.
                    double cos45 = System.Math.Cos(45.0.ToRadian());
                    if (!cos45.IsNearZero())
                    {
                        parentRadius /= cos45;
                    }
                }

                // Example: a length of 30 with a non-45 shape and an outer diameter of 80 gives
                // sqrt(30² + 40²) = 50.
                result = System.Math.Sqrt(System.Math.Pow(System.Math.Abs(length), 2) + System.Math.Pow(parentRadius * .5, 2));
            }
            GC.KeepAlive(this);
            return result;
        }

        //****************************************************************************
        //! @fn     GetQuestionError
        //! @brief  接続エラーのメッセージ
        //! @return string エラーメッセージ
        //****************************************************************************
        private string GetQuestionError()
        {
            // Produces no message for any joint. Callers always receive an empty string.
            return string.Empty;
        }
        //****************************************************************************
        //! @fn     IsShowSingleMark
        //! @brief  継手記号の展開の記号表示判定
        //! @return bool
        //****************************************************************************
        override public bool IsShowSingleMark()
        {
            // Flanges are decided only by the single-flange display setting and skip the symbol
            // checks below.
            if (IsFlange())
            {
                return IsSingleFlangeDisplay() ? true : false;
            }

            string symbol = GetPropertyValue("記号");

            // Spiral S-curve parts always show a mark. This check comes before the symbol tests,
            // so even an empty or "―" symbol is shown for them.
            if (PartsID != null && PartsID.IsSpiralScurve()) //渦巻Sカーブの時は表示
            {
                GC.KeepAlive(this);
                return true;
            }
            // Symbols that are empty, "―", "鉄ソケット" or "カラー" never show. Sockets and unions show
            // only when single-socket display is on, and every other symbol shows.
            if (!string.IsNullOrEmpty(symbol) && symbol != "―" && symbol != "鉄ソケット" && symbol != "カラー")
            {
                if (!IsSingleSocketDisplay())
                {
                    if (symbol == "ソケット" || symbol == "ユニオン")
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        //****************************************************************************
        //! @fn     IsShowCenterLine
        //! @brief  継手記号の展開の中心線表示判定
        //! @return bool
        //****************************************************************************
        override public bool IsShowCenterLine()
        {
            return true;
        }
        //****************************************************************************
        //! @fn     GetSymbolPartsPath
        //! @brief  継手記号のパス取得
        //! @return string 継手記号
        //****************************************************************************
        override public string GetSymbolPartsPath()
        {
            // Electric joints get no symbol path. For other joints a symbol name is chosen and
            // adjusted, then prefixed with a folder ID. The folder is picked in this order: the
            // purpose's joint mark subset, a duct folder, then the default joint folder.
            if (IsElectric())
            {
                return "";
            }
            string symbol = "";
            if (IsFlange())
            {
                // A flange contributes a symbol only under single-flange display, using the
                // generic "フランジ" name when its own symbol is empty or "―". With that setting off,
                // the symbol stays empty and the method returns "".
                if (IsSingleFlangeDisplay())
                {
                    symbol = GetPropertyValue("記号");
                    if (string.IsNullOrEmpty(symbol) || symbol == "―")
                    {
                        symbol = "フランジ";
                    }
                }
            }
            else
            {
                symbol = GetPropertyValue("記号");
                // As in IsShowSingleMark, sockets and unions are blanked out unless single-socket
                // display is on.
                if (!IsSingleSocketDisplay())
                {
                    if (symbol == "ソケット" || symbol == "ユニオン")
                    {
                        symbol = "";
                    }
                }
            }
            if (!string.IsNullOrEmpty(symbol) && symbol != "―")
            {
                // カスタム記号かどうか
                if( symbol.StartsWith( "GUID\\" ) ){
                    // A symbol starting with GUID\ is a custom symbol. It is returned unchanged,
                    // with no folder prefix or language lookup.
                    GC.KeepAlive( this );
                    return symbol;
                }

                // The generic reducer name is replaced according to SingleLineSetting. For ducts,
                // only Type2 switches to the no-mark variant, and any other value keeps "レジューサ".
                // For pipes, Types 1, 3, 4 and 5 map to named variants, and any other value, Type2
                // included, gives "レジューサヒゲ付き大".
                if( symbol == "レジューサ" )
                    {
                    if( IsDuct() )
                        {
                        // ダクトのレジューサの場合
                        if( SingleLineSetting.DuctReducerSingleType == (int)ReducerSingleType.Type2 )
                            {
                            symbol = "レジューサ記号なし";
                            }
                        }
                    else
                        {
                        switch( SingleLineSetting.ReducerSingleType )
                            {
                            case (int)ReducerSingleType.Type1:
                                symbol = "レジューサヒゲ付き小";
                                break;
                            case (int)ReducerSingleType.Type3:
                                symbol = "レジューサ三角のみ小";
                                break;
                            case (int)ReducerSingleType.Type4:
                                symbol = "レジューサ三角のみ大";
                                break;
                            case (int)ReducerSingleType.Type5:
                                symbol = "レジューサ記号なし";
                                break;
                            default:
                                symbol = "レジューサヒゲ付き大";
                                break;
                            }
                        }
                }

                Purpose purpose = GetPurpose();
                // A purpose with a joint mark subset folder takes precedence over both the duct
                // folder and the default folder below.
                if (purpose != null && !string.IsNullOrEmpty(purpose.JointMarkSubSetFolderFullID))
                {
                    // For duct cheeses whose subset is not "スパイラル", the "CheeseSubSymbol" property
                    // is appended to "チーズ", so a non-empty suffix selects a different symbol file
                    // in the same folder.
                    if( symbol == "チーズ" && IsDuct() )
                        {
                        string stringSpiral = "スパイラル";
                        if( purpose.JointMarkSubSet != stringSpiral )
                            {
                            string cheeseSubSymbol = GetPropertyValue( "CheeseSubSymbol" );
                            if ( !string.IsNullOrEmpty( cheeseSubSymbol ) )
                                {
                                symbol += cheeseSubSymbol;
                                }
                            }
                        }

                    var result = GetPartsLanguageSymbolPartsPath(purpose.JointMarkSubSetFolderFullID + @"\" + symbol);
                    GC.KeepAlive(this);
                    return result;
                }

                //ChainedItemsでNullにCheckされていたがここでNullならExceptionで先に進めない
                if (ChainedItems != null && ChainedItems.Count > 0 && GetChainedItem(1) != null && GetChainedItem(1).Size != null)
                {
                    // Chain 1 must have a Size before its category is tested. A spiral or circular
                    // duct size selects the duct symbol folder. Any other size falls through to
                    // the default folder without consulting IsDuct.
                    if (GetChainedItem(1).Size.IsSpiralDuctCategory() || GetChainedItem(1).Size.IsCircleDuctCategory())
                    {
                        var result = GetPartsLanguageSymbolPartsPath(PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID + @"\" + symbol);
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                else if(IsDuct()) // 図面上のサイズがない場合はダクトかどうかで判定する
                {
                    // IsDuct decides between the duct folder and the default folder only when no
                    // chain 1 size is available.
                    var result = GetPartsLanguageSymbolPartsPath(PartsID.GetDuctJointSymbolFolderPartsID().FolderFullID + @"\" + symbol);
                    GC.KeepAlive(this);
                    return result;
                }

                // Any symbol not handled above is resolved in the default joint symbol folder.
                var resultdefult = GetPartsLanguageSymbolPartsPath(PartsID.GetJoint0SymbolFolderPartsID().FolderFullID + @"\" + symbol);
                GC.KeepAlive(this);
                return resultdefult;
            }
            GC.KeepAlive(this);
            return "";
        }
        //****************************************************************************
        //! @fn     IsJointBarbPenWidth
        //! @brief  キーがBarb_またはBarb2_で始まるかどうかを返す。
        //! @return bool true:Barb_またはBarb2_
        //****************************************************************************
        override public bool IsJointBarbPenWidth(string key)
        {
            // Matching is by prefix and case-sensitive, so "barb_" or a key containing "Barb_"
            // later in the string returns false.
            if (!key.StartsWith("Barb_") && !key.StartsWith("Barb2_"))
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        //****************************************************************************
        //! @fn     IsQuestionParts
        //! @brief  質問形状かどうかを返す。
        //! @return bool true:質問形状
        //****************************************************************************
        override public bool IsQuestionParts()
        {
            // A PartsID flagged for question display is always a question shape. Otherwise the
            // parts item counts as real only if it has parts or property data, so a missing or
            // empty parts item is treated as a question shape.
            if (PartsID.IsQuestionDispPartsID())
            {
                GC.KeepAlive(this);
                return true;
            }
            PartsItem partsItem = GetPartsItem();
            if (partsItem != null)
            {
                if (partsItem.Parts.Count != 0 || !partsItem.IsEmptyPropertyDatas())
                {
                    return false;
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        //****************************************************************************
        //! @fn     SetSingleLength
        //! @brief  記号の長さをプロパティにセットする。
        //! @return void
        //****************************************************************************
        override public void SetSingleLength()
        {
            string temp;
            // Copies symbol lengths from the symbol's parts item into each chained item's
            // SingleLength. Backup is called first in both branches, before any value changes.
            // Without a symbol parts item, every chained item's SingleLength is reset to 0.
            PartsItem symbolPartsItem = GetSymbolPartsItem();
            if (symbolPartsItem != null)
            {
                Backup();
                if (items != null && items.Count > 0)
                {
                    foreach (ChainedItem chainedItem in items.Dictionary.Values)
                    {
                        short i = chainedItem.No;
                        // This range check bounds the ChainNumbers lookup, so chained items
                        // numbered 20 or above are skipped and keep their current length.
                        if (i >= 0 && i < 20)
                        {
                            // The per-chain property is tried first. For example, chain 2 reads
                            // SingleLength followed by the suffix at ChainNumbers[1].
                            temp = symbolPartsItem.GetPropertyValue(SingleLength + ChainNumbers[i - 1]);
                            if (string.IsNullOrEmpty(temp))
                            {
                                // Without a per-chain value the shared single length is used. An
                                // empty result here leaves the chained item's current SingleLength
                                // unchanged.
                                temp = symbolPartsItem.GetPropertyValue(SingleLength);
                            }
                            if (!string.IsNullOrEmpty(temp))
                            {
                                chainedItem.SingleLength = temp.ToDouble();
                            }
                        }
                    }
                }
            }
            else
            {
                Backup();
                if (items != null && items.Count > 0)
                {
                    foreach (ChainedItem chainedItem in items.Dictionary.Values)
                    {
                        // Without a symbol there is nothing to measure, so each chained item's
                        // length becomes 0.
                        chainedItem.SingleLength = 0;
                    }
                }

            }
            GC.KeepAlive(this);
        }
        #endregion	メソッド定義
    }
}
