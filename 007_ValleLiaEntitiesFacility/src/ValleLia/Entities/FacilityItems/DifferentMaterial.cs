/*
 * Decides whether a chain of pipe items mixes materials, and finds the different-material rule
 * string that applies to the chain. Find reads numbered rules from settings, matches each rule's
 * header against the chain's pipe-type names read forward or backward, and picks one rule by
 * comparing pipe size with a length limit. IsDifferentMaterial compares pipe types and connection
 * types across the chain. GetPackingItem splits a two-item S chain into its packing item and its
 * pipe item. GetConversionJointPath builds a '|'- and '$'-delimited joint path; all methods are
 * static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Math;
using System.Drawing;
using ValleLia.Entities.Facility;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 異種部材のクラスです。
    /// </summary>
    [Serializable]
    public class DifferentMaterial
    {
        /// <summary>
        /// 異種部材になるものを取得します。
        /// </summary>
        /// <param name="shapeType">形状の種類を取得または設定します。Ｃ、Ｓ等</param>
        /// <param name="items">部材構成列</param>
        /// <param name="settings">設定APIを取得または設定します。</param>
        /// <returns>文字列を返却します。</returns>
        public static string Find(string shapeType, ChainedItems items, SettingsProvider settings)
        {
            // The C shape has no rule here, and an empty chain has nothing to match, so both give
            // the empty string.
            if (shapeType == "C" || items == null || items.Count == 0)
            {
                return "";
            }

            int shapeTypePipeTypeName;
            int index;
            int classNo;
            int cols;
            double pipeValue1;
            string pipeTypeName;    //	管種類
            string pipeTypeName_2;  //	管種類
            string settingItem;
            int i;

            string paramName = "StaticSettings.Facility.DifferentMaterial";

            string text = shapeType;
            // Rule headers use "S" for both S and S(S), so the shape key is normalised before the
            // header comparison.
            if (shapeType == "S(S)")
            {
                text = "S";
            }
            // Forward key: PipeTypeName values joined from key 1 upward, stopping at the first
            // missing key; for a chain A,B this is "AB".
            pipeTypeName_2 = "";
            i = 1;
            if (items.ContainsKey(1))
            {
                do
                {
                    pipeTypeName_2 += items[(short)i].PipeTypeName;
                    i++;
                }
                while (items.ContainsKey((short)i));
            }
            // Reverse key: names joined from key Count downward, so A,B gives "BA"; this lets a
            // rule written for either direction match.
            pipeTypeName = "";
            shapeTypePipeTypeName = items.Count;
            if (items.ContainsKey((short)shapeTypePipeTypeName))
            {
                do
                {
                    pipeTypeName += items[(short)shapeTypePipeTypeName].PipeTypeName;
                    shapeTypePipeTypeName--;
                }
                while (items.ContainsKey((short)shapeTypePipeTypeName));
            }
            classNo = 0;
            // An explicit Count setting wins; otherwise rules are counted as consecutive non-empty
            // keys ...DifferentMaterial1, ...2, stopping at the first gap.
            if (settings.ContainsKey(paramName + "Count"))
            {
                classNo = settings.get_Int32(paramName + "Count");
            }
            else
            {
                string @default = "";
                if (!string.IsNullOrEmpty(settings.GetString(paramName + 1, @default)))
                {
                    string @string;
                    do
                    {
                        // Each pass counts the key just found to be non-empty; the loop then tests
                        // the next number.
                        classNo++;
                        @string = "";

                    } while (!string.IsNullOrEmpty(settings.GetString(paramName + (classNo + 1), @string)));
                }
            }

            List<string> shapeTypePipeTypeNames = new List<string>();
            List<double> value1s = new List<double>();
            List<double> length_cs = new List<double>();

            // Each rule has the form "shape$type1$type2...|f1|f2|f3[|limit]"; entries that fail
            // any check are skipped, not counted as errors.
            for (i = 1; i <= classNo; i++)
            {
                settingItem = paramName + i.ToString();
                string@default = "";
                string string2 = settings.GetString(settingItem, @default);
                if (!string.IsNullOrEmpty(string2))
                {
                    char[] separator = { '|' };
                    string[] array = string2.Split(separator);
                    int fieldCount = array.Length;
                    if (fieldCount > 1)
                    {
                        char[] separator2 = { '$' };
                        // The header's first column is the shape and the remaining columns are
                        // pipe types; cols counts all of them.
                        string[] headerColumns = array[0].Split(separator2);
                        cols = headerColumns.Length;
                        // If there are more '|' fields than header columns plus one, the last
                        // field is the length limit; it is dropped from fieldCount so it is not
                        // appended to the rule text below.
                        if (array.Length > cols + 1)
                        {
                            fieldCount--;
                        }
                        // A header needs the shape plus at least two pipe types, and the rule
                        // needs at least two fields after the header.
                        if (fieldCount > 2 && cols > 2 && (headerColumns[0] == text))
                        {
                            // Joins the header's pipe types without separators, so it compares
                            // directly with the forward and reverse keys built above.
                            string headerPipeTypes = "";
                            index = 1;
                            if (1 < headerColumns.Length)
                            {
                                do
                                {
                                    headerPipeTypes += headerColumns[index];
                                    index++;
                                }
                                while (index < headerColumns.Length);
                            }
                            pipeValue1 = 0;
                            string ruleText = "";
                            // Forward match keeps the fields in order; e.g. "S$A$B|x|y|z|100" on
                            // chain A,B gives fieldCount 4 and ruleText "x|y|z".
                            if (headerPipeTypes == pipeTypeName_2)
                            {
                                ruleText = array[1];
                                if (fieldCount > 3)
                                {
                                    string field3 = array[3];
                                    ruleText += "|" + array[2] + "|" + field3;
                                }
                                if (fieldCount > 4)
                                {
                                    ruleText += "|" + array[4];
                                }
                            }
                            else if (headerPipeTypes == pipeTypeName)
                            {
                                // Reverse match swaps the second and third fields, so the same
                                // rule on chain B,A gives "x|z|y".
                                ruleText = array[1];
                                if (fieldCount > 3)
                                {
                                    string field2 = array[2];
                                    ruleText += "|" + array[3] + "|" + field2;
                                }
                                if (fieldCount > 4)
                                {
                                    ruleText += "|" + array[4];
                                }
                            }
                            if (!string.IsNullOrEmpty(ruleText))
                            {
                                // Finds the size used against the limit: the first pipe-type item
                                // whose Category equals the first header pipe type; if none
                                // matches, the largest Value1 among pipe-type items.
                                foreach (ChainedItem chainedItem in items.Dictionary.Values)
                                {
                                    Size size = chainedItem.Size;
                                    if (size != null && size.IsPipeType())
                                    {
                                        if (headerColumns[1] == chainedItem.Size.Category)
                                        {
                                            pipeValue1 = chainedItem.Size.Value1;
                                            break;
                                        }

                                        if (pipeValue1 == 0 || pipeValue1 < chainedItem.Size.Value1)
                                        {
                                            pipeValue1 = chainedItem.Size.Value1;
                                        }
                                    }
                                }
                                // A limit of -1 marks "no limit"; it stays -1 when no pipe size
                                // was found or the rule has no limit field.
                                double lengthLimit = -1.0;
                                if (pipeValue1 > 0)
                                {
                                    // The limit sits just after the header and the number of
                                    // header columns; with three header columns it is array[4],
                                    // "100" in the example.
                                    int lengthField = headerColumns.Length + 1;
                                    if (array.Length > lengthField)
                                    {
                                        lengthLimit = StringConvert.ToDouble(array[lengthField]);

                                    }
                                }

                                // The three lists stay index-aligned: one entry per accepted rule.
                                shapeTypePipeTypeNames.Add(ruleText);
                                value1s.Add(pipeValue1);
                                length_cs.Add(lengthLimit);
                            }
                        }
                    }
                }
            }
            if (shapeTypePipeTypeNames.Count == 0)
            {
                return "";
            }
            // index2 tracks the best limited rule and index3 the first unlimited one; limited
            // rules are preferred.
            int index2 = -1;
            int index3 = -1;
            i = 0;
            if (0 < length_cs.Count)
            {
                do
                {
                    if (length_cs[i] > 0.0 && value1s[i] > 0.0)
                    {
                        // Chooses the smallest limit that still covers the pipe size; a tie keeps
                        // the earlier rule. With size 50 and limits 40, 80, 120, the 80 rule wins.
                        // A rule whose limit is below the size is ignored.
                        if ((index2 < 0 || !(length_cs[i] >= length_cs[index2])) && length_cs[i] >= value1s[i])
                        {
                            index2 = i;
                        }
                    }
                    else
                    {
                        // A rule with no positive limit or no pipe size is a fallback; only the
                        // first such rule is kept.
                        int fallbackIndex;
                        if (index3 >= 0)
                        {
                            fallbackIndex = index3;
                        }
                        else
                        {
                            fallbackIndex = i;
                        }
                        index3 = fallbackIndex;
                    }
                    i++;
                }
                while (i < length_cs.Count);
                if (index2 >= 0)
                {
                    return shapeTypePipeTypeNames[index2];
                }
                // If no limited rule covers the size, the first fallback is used; if neither
                // exists, the result is empty.
                if (index3 >= 0)
                {
                    return shapeTypePipeTypeNames[index3];
                }
            }
            return "";
        }

        /// <summary>
        /// 異種部材制御。
        /// </summary>
        /// <param name="items">構成</param>
        /// <returns>true:同種部材／false:異種部材</returns>
        public static bool IsDifferentMaterial(ChainedItems items)
        {
            // A null, empty or single-item chain counts as the same material and gives true.
            if (items != null && items.Count > 1)
            {
                {
                    string pipeTypeName = "";       //	管種類
                    string connectTypeName = "";    //  接続形状

                    // The first item with a non-empty pipe type becomes the reference; its
                    // connection type is stored without the packing modification.
                    foreach (ChainedItem chainedItem in items.Dictionary.Values)
                    {
                        if (string.IsNullOrEmpty(pipeTypeName))
                        {
                            pipeTypeName = chainedItem.PipeTypeName;
                            connectTypeName = chainedItem.ConnectTypeNameWithoutPackingModify;
                        }
                        else
                        {
                            //	前のメンバーと管種類が違うのでここでFALSE
                            if (pipeTypeName != chainedItem.PipeTypeName)
                            {
                                // Different pipe types are still accepted when both the reference
                                // and this item have flange connections; any other pipe-type
                                // change gives false.
                                if (!string.IsNullOrEmpty(connectTypeName) &&
                                    !string.IsNullOrEmpty(chainedItem.ConnectTypeName))
                                {
                                    if (ChainedItem.IsFlangeConnectType(connectTypeName) && chainedItem.IsFlangeConnectType())
                                    {
                                        return true;
                                    }
                                }
                                return false;
                            }

                            //	ここで接続形状のチャック
                            //	未設定同士はＯＫ
                            if ((string.IsNullOrEmpty(connectTypeName) ? 1 : 0) !=
                                (string.IsNullOrEmpty(chainedItem.ConnectTypeName) ? 1 : 0))
                            {
                                // One side having a connection type while the other has none gives
                                // false; both empty is accepted.
                                return false;
                            }
                            //	設定されていて違っていたらＮＧ
                            if (!string.IsNullOrEmpty(connectTypeName) &&
                                    !string.IsNullOrEmpty(chainedItem.ConnectTypeName) &&
                                connectTypeName != chainedItem.ConnectTypeNameWithoutPackingModify)
                            {
                                // When both are set, the reference is compared with this item's
                                // connection type without the packing modification, so a
                                // packing-only difference does not give false.
                                return false;
                            }
                        }
                    }
                }
            }
            // Reached only when every item agreed with the reference.
            return true;
        }

        /// <summary>
        /// 異種部材制御。
        /// </summary>
        /// <param name="shapeType">種類</param>
        /// <param name="items">構成</param>
        /// <param name="packingno">P構成</param>
        /// <param name="pipeno">C構成</param>
        /// <returns>true:異種／false:同種</returns>
        public static bool GetPackingItem(string shapeType, ChainedItems items, ref short packingno,
                                                ref short pipeno)
        {
            // Applies only to an S or S(S) chain of exactly two items; otherwise it gives false
            // and the ref arguments are not changed.
            if (items != null && items.Count == 2)
            {
                if (shapeType == "S" || shapeType == "S(S)")
                {
                    short _packingno = 0;
                    short _pipeno = 0;

                    // Each item goes into the packing slot or the pipe slot by its connection
                    // type; 0 in a slot means it is still unfilled.
                    foreach (ChainedItem chainedItem in items.Dictionary.Values)
                    {
                        //	パッキン構造～
                        if (chainedItem.IsPackingConnectType())
                        {
                            // A second packing item means the chain is not one packing plus one
                            // pipe.
                            if (_packingno != 0)
                            {
                                return false;
                            }
                            _packingno = chainedItem.No;
                            continue;
                        }
                        // Two non-packing items are likewise rejected.
                        if (_pipeno != 0)
                        {
                            return false;
                        }
                        _pipeno = chainedItem.No;
                    }
                    // The ref outputs are written only on success, so callers keep their values
                    // when false is returned.
                    packingno = _packingno;
                    pipeno = _pipeno;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 管継手及び接続方法を取得します。
        /// </summary>
        /// <param name="no">管Ｎｏ</param>
        /// <param name="conversion">管継手及び接続方法</param>
        /// <returns>パスを返却します。</returns>
        public static string GetConversionJointPath(short no, PartsSubSetPipeJoiningMethod conversion)
        {
            // A null conversion or empty joint list gives the empty path.
            if (conversion != null && conversion.Joints.Length != 0)
            {
                string text;
                {
                    int i;
                    string pipe;
                    string sep;
                    text = "";
                    sep = "";
                    pipe = "";
                    i = 0;
                    if (0 < conversion.Joints.Length)
                    {
                        // Joins the leading non-empty joints with '$' and stops at the first null
                        // or empty entry; {"A","B",""} gives "A$B".
                        while (!string.IsNullOrEmpty(conversion.Joints[i]))
                        {
                            text += sep;
                            text += conversion.Joints[i];
                            sep = "$";
                            i++;
                            if (i >= conversion.Joints.Length)
                            {
                                break;
                            }
                        }
                    }
                    // Item 1 puts both bars at the front: "||A$B". Other items wrap the joints:
                    // "|A$B|". Either way the path has three '|'-separated fields.
                    if (no == 1)
                    {
                        //	始点に近い方はパイプでスタート
                        text = "||" + text;
                    }
                    else
                    {
                        pipe = "|";
                        //	終点に近いでもパイプで終わる
                        text = pipe + text + pipe;
                    }
                }
                return text;
            }
            return "";
        }
    }
}
