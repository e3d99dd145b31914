/*
 * Rewrites a flat list of pitches, read as pairs, into a canonical repeating pattern in place. It
 * makes the count even, folds away leading pairs whose first value is zero, rounds and clamps
 * every value, and keeps only the leading pairs that the rest of the list repeats. A result of
 * more than ten values is rotated to start at its largest first-of-pair value, reduced again with
 * the epsilon tolerance and cut to ten.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    public partial class Patterns
    {
        #region 関数

        //********************************************************************
        /// <summary>
        /// パターンを正規化する
        /// </summary>
        /// <param name="pattern">パターン</param>
        /// <param name="epsilon">許容誤差</param>
        public static void NormalizePattern(List<float> pattern,float epsilon)
        {
            // The caller's list is emptied and rebuilt from this copy, so an input of one value or
            // none leaves it empty.
            List<float> oldpitch = new List<float>();
            oldpitch.AddRange(pattern);
            pattern.Clear();
            if (oldpitch.Count > 1)
            {
                // An odd trailing value is added to the first one, so [2, 3, 4] becomes [6, 3] and
                // later steps see whole pairs.
                if ((oldpitch.Count & 1) != 0)
                {
                    //奇数の場合は、偶数に
                    double pitch = oldpitch[oldpitch.Count - 1];
                    oldpitch[0] = (float)(oldpitch[0] + pitch);
                    oldpitch.RemoveAt(oldpitch.Count - 1);
                }

                if (oldpitch.Count > 1)
                {
                    // A pair starting with zero is dropped and its second value is added to the
                    // last value, so [0, 3, 5, 2] becomes [5, 5]. The list may empty here, and
                    // then all later steps are skipped.
                    while (oldpitch[0] == 0)
                    {
                        //最初のピッチが、０の時
                        double pitch = oldpitch[oldpitch.Count - 1];
                        oldpitch[oldpitch.Count - 1] = (float)(oldpitch[1] + pitch);
                        //2つを除去
                        oldpitch.RemoveRange(0, 2);
                        if (oldpitch.Count <= 1) break;
                    }
                }

                if (oldpitch.Count > 1)
                {
                    //範囲内に丸める
                    for (Int32 i = 0; i < oldpitch.Count; i++)
                    {
                        // Each value goes through Calc.Round with 1 and is then clamped to lie
                        // from 0.1 to 999.
                        oldpitch[i] = (float)Calc.Round(oldpitch[i], 1);

                        if (oldpitch[i] < 0.1f)
                        {
                            oldpitch[i] = 0.1f;
                        }
                        else if (oldpitch[i] >= 1000)
                        {
                            oldpitch[i] = 999;
                        }
                    }

                    //ピッチの重なりを除去
                    Boolean loop = false;
                    // Takes one pair at a time and stops once the remaining values repeat the kept
                    // pairs exactly, cycling through them. For example, [1, 2, 1, 2, 1, 2] gives
                    // [1, 2]. If there is no repeat, all values are kept.
                    for (Int32 j = 2; j <= oldpitch.Count; j = j + 2)
                    {
                        pattern.Add(oldpitch[j - 2]);
                        pattern.Add(oldpitch[j - 1]);
                        loop = true;
                        for (Int32 k = j, l = 0; k < oldpitch.Count; k++, l++)
                        {
                            if (l >= pattern.Count) l = 0;
                            if (pattern[l] != oldpitch[k])
                            {
                                loop = false;
                                break;
                            }
                        }
                        if (loop) break;
                    }


                    //10パターンに切り詰める
                    if (pattern.Count > 10)
                    {
                        // Finds the even index of the largest first-of-pair value; the strict
                        // comparison keeps the earliest one on ties.
                        Int32 index1 = 0;
                        for (Int32 i = 2; i < pattern.Count; i += 2)
                        {
                            double pitch = pattern[index1];
                            if (pitch < pattern[i])
                            {
                                index1 = i;
                            }
                        }

                        oldpitch.Clear();
                        for (Int32 i = 0; i < pattern.Count; i++)
                        {
                            // Rotates the list to start at index1, wrapping past the end: with 12
                            // values and index1 = 8, the order is 8 to 11, then 0 to 7.
                            if (index1 >= pattern.Count) index1 = index1 - pattern.Count;
                            oldpitch.Add(pattern[index1]);
                            index1++;
                        }

                        pattern.Clear();
                        //ピッチの重なりを除去
                        loop = false;
                        for (Int32 j = 2; j <= oldpitch.Count; j = j + 2)
                        {
                            pattern.Add(oldpitch[j - 2]);
                            pattern.Add(oldpitch[j - 1]);
                            loop = true;
                            for (Int32 k = j, l = 0; k < oldpitch.Count; k++, l++)
                            {
                                if (l >= pattern.Count) l = 0;
                                // In this second pass, values within epsilon, as judged by
                                // Calc.IsNearValue, count as equal.
                                if (!Calc.IsNearValue(pattern[l], oldpitch[k], epsilon))
                                {
                                    loop = false;
                                    break;
                                }
                            }
                            if (loop) break;
                        }

                        if (pattern.Count > 10)
                        {
                            // Keeps the first ten values, which is five pairs.
                            pattern.RemoveRange(10, pattern.Count - 10);
                        }

                    }
                }
            }
        }
        #endregion
    }
}
