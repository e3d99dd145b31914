/*
 * Combines a fixed set of built-in guide-line patterns, with IDs 1 to 29, and an extensible set of
 * custom patterns under one ID space. Count, the indexer and Contains treat IDs 1 to 29 as
 * built-in and route every other ID to the custom set. Find tries the built-in set first and falls
 * back to the custom set.
 */
using System;
using System.Runtime.InteropServices;


namespace ValleLia.Tools
{
    //補助線パターン拡張クラス
    [Serializable]
    public class PatternsEx
    {
        /// <summary>Patterns.NormalizePattern と同じ</summary>
        public static void NormalizePattern(System.Collections.Generic.List<float> pattern, float epsilon)
        {
            Patterns.NormalizePattern(pattern, epsilon);
        }

        // 補助線パターン
        private Patterns patterns;
        // 追加補助線パターン
        private CustomPatterns customPatterns;

        public PatternsEx(Patterns patterns)
        {
            this.patterns = patterns;
            this.customPatterns = new CustomPatterns();
        }

        public Patterns Patterns { get { return patterns; } }
        public CustomPatterns CustomPatterns { get { return customPatterns; } }

        //補助線パターンの個数
        public int Count { get {
                // Counts the built-in set as always occupying 29 IDs, so with 3 custom patterns
                // the count is 32.
                int result = customPatterns.Count + 29;
                GC.KeepAlive(this);
                return result; } }

        //補助線パターンをインデックスから取り出す
        /*
		 * id -- インデックス
		 */
        public Patterns.Item this[int id] { get {
                if (1 <= id && id <= 29) {
                    var result = patterns[id];
                    GC.KeepAlive(this);
                    return result;
                }
                else {
                    // Any ID outside 1 to 29 is narrowed to Int16 and looked up among the custom
                    // patterns. The result is null when the ID is absent.
                    Int16 cid = (Int16)id;
                    if (customPatterns.Contains(cid)) {
                        var result = customPatterns[cid];
                        GC.KeepAlive(this);
                        return result;
                    }
                    else {
                        GC.KeepAlive(this);
                        return null;
                    }
                }
            } }

        // 補助線パターンを追加
        /*
		 * customPatterns -- 追加補助線パターン
		 */
        public void SetCustomPatterns(CustomPatterns customPatterns)
        {
            // Passes the argument to Copy on the existing custom set rather than replacing the
            // field, so the object returned by CustomPatterns stays the same instance.
            this.customPatterns.Copy(customPatterns);
            GC.KeepAlive(this);
        }

        // インデックスの補助線パターンが存在するか調べる
        /*
		 * id    -- インデックス
		 * 返り値 -- 存在する場合はtrue
		 */
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Int16 id) {
            // Built-in IDs report true without consulting patterns.
            if (1 <= id && id <= 29) {
                GC.KeepAlive(this);
                return true;
            }
            if (customPatterns.Contains(id)) {
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        // パターンを検索する
        /*
		 * name    -- 線要素のサブタイプ
		 * pattern -- パターン
		 * 返り値  -- 見つかった場合はそのインデックス,
		 *            見つからなかった場合はインデックスが0
		 */
        public Int16 Find(string name, float[] pattern) {
            Int32 result = patterns.Find(name, pattern);
            // A zero from the built-in search means not found, so only then is the custom set
            // searched. If that search also returns zero, 0 is returned.
            if (result == 0)
                result = customPatterns.Find(name, pattern);
            GC.KeepAlive(this);
            return (Int16)result;
        }
    }
}
