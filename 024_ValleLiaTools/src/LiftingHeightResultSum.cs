/*
 * Groups LiftingHeightResult entries under a representative, the first entry. Name, display name,
 * lengths, parts ID and the pipe test all come from results[0]. The list starts with the
 * constructor's argument and grows through Add, so one element exists unless a caller removes it
 * through Results. Edits fan out to every entry. For pipe groups, whose entries may be chained
 * segments, a length edit is absorbed by the first entry so that the total matches the request.
 * ResultComparer orders groups by the representative's base name.
 */
using System;

namespace ValleLia.Tools
{
    using System.Collections.Generic;

    /// <summary>
    /// 揚程計算結果を保持するクラス.
    /// </summary>
    public class LiftingHeightResultSum
    {
        /// <summary>
        /// 結果リスト.
        /// </summary>
        private List<LiftingHeightResult> results;

        /// <summary>
        /// 一覧表リストの形式を取得.
        /// </summary>
        /// <param name="result">データ.</param>
        public LiftingHeightResultSum(LiftingHeightResult result)
        {
            // The argument is stored without a null check, unlike Add, and becomes results[0], the
            // entry every representative property reads.
            this.results = new List<LiftingHeightResult> { result };
            GC.KeepAlive(this);
        }

        #region プロパティ

        /// <summary>
        /// 件数.
        /// </summary>
        public int Count
        {
            get
            {
                // The number of grouped entries. ToString shows it, and the non-pipe length totals
                // use it as the multiplier.
                var c = this.results.Count;
                GC.KeepAlive(this);
                return c;
            }
        }

        /// <summary>
        /// オブジェクト名.
        /// </summary>
        public string ObjectName
        {
            get
            {
                // The first entry's base name. ResultComparer sorts on it, and pipe groups use it
                // as their ToString text.
                var name = this.results[0].ObjectName;
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// オブジェクト名（画面表示用）.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var name = this.results[0].DisplayName;
                GC.KeepAlive(this);
                return name;
            }
        }

        /// <summary>
        /// 長さ.
        /// </summary>
        public double Length
        {
            get
            {
                // The first entry's effective length only. For non-pipe groups OverwriteLength
                // gives all entries the same value, so this times Count is the total.
                var len = this.results[0].Length;
                GC.KeepAlive(this);
                return len;
            }
        }

        /// <summary>
        /// 長さ（デフォルト.
        /// </summary>
        public double DefaultLength
        {
            get
            {
                var len = this.results[0].DefaultLength;
                GC.KeepAlive(this);
                return len;
            }
        }

        /// <summary>
        /// 部品ID情報.
        /// </summary>
        public PartsID CalcPartsID
        {
            get
            {
                var id = this.results[0].CalcdPartsID;
                GC.KeepAlive(this);
                return id;
            }
        }

        /// <summary>
        /// 結果リスト.
        /// </summary>
        public List<LiftingHeightResult> Results
        {
            get
            {
                // Returns the live list, so changes made through it affect this group, including
                // which entry is results[0].
                return this.results;
            }
        }
        #endregion

        #region クラスメソッド

        /// <summary>
        /// IsPipe.
        /// </summary>
        /// <returns>直管なら <c>true</c>.</returns>
        public bool IsPipe()
        {
            // The first entry's type alone decides pipe handling for the whole group.
            var isPipe = this.results[0].IsPipe();
            GC.KeepAlive(this);
            return isPipe;
        }

        /// <summary>
        /// IsOverwritedLength.
        /// </summary>
        /// <returns>長さを変更していれば <c>true</c>.</returns>
        public bool IsOverwritedLength()
        {
            var isOverwritedLength = this.results[0].IsOverwritedLength();
            GC.KeepAlive(this);
            return isOverwritedLength;
        }

        /// <summary>
        /// IsOverwritedName.
        /// </summary>
        /// <returns>オブジェクト名を変更していれば <c>true</c>.</returns>
        public bool IsOverwritedName()
        {
            var isOverwritedName = this.results[0].IsOverwritedName();
            GC.KeepAlive(this);
            return isOverwritedName;
        }

        /// <summary>
        /// 長さを変更.
        /// </summary>
        /// <param name="newLength">長さ.</param>
        public void OverwriteLength(double newLength)
        {
            // For a pipe group the request is the new total; for any other group it is the
            // per-entry length.
            var length = Math.Calc.Round(newLength, 2);

            if (this.results[0].IsPipe())
            {
                // セグメント連結していることがある単管パイプの場合
                // 長さ0も含めた全ての部品長さの合計と差分を見て新たな長さを算出.
                double len = 0.0;
                // Sums the effective lengths of all segments, including zero-length ones, then
                // puts the whole difference on the first entry. Example: segments 3.00, 2.00 and
                // 0.00 with a new total of 6.50 give a sum of 5.00, so the first entry becomes
                // 3.00 + 1.50 = 4.50 and the segments again add up to 6.50. That entry's
                // OverwriteLength rounds again and clears its flag if 4.50 matches its computed
                // length.
                foreach (LiftingHeightResult r in this.results)
                {
                    len += r.Length;
                }

                len = Math.Calc.Round(len, 2);
                var newlen = this.results[0].Length + (length - len);

                this.results[0].OverwriteLength(newlen);
            }
            else
            {
                // それ以外は、1件目を代表して全ての長さに設定.
                var newlen = Math.Calc.Round(length, 2);
                // Every entry gets the same rounded length, and each one decides separately
                // whether it differs from its own computed length.
                foreach (LiftingHeightResult r in this.results)
                {
                    r.OverwriteLength(newlen);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// オブジェクト名を変更.
        /// </summary>
        /// <param name="newName">オブジェクト名.</param>
        public void OverwriteName(string newName)
        {
            // Each entry compares newName with its own base name, so an entry whose name already
            // matches gets no override flag.
            foreach (LiftingHeightResult r in this.results)
            {
                r.OverwriteName(newName);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更情報をクリア.
        /// </summary>
        public void ClearOverwrite()
        {
            // Resets every entry's overrides and hide flag, so the representative's Length and
            // DisplayName return its computed values again.
            foreach (LiftingHeightResult r in this.results)
            {
                r.ClearOverwrite();
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 非表示フラグをセット.
        /// </summary>
        /// <param name="hide">非表示.</param>
        public void SetHide(bool hide)
        {
            // Sets Hide on every entry. ClearOverwrite on the group also resets it to false.
            foreach (LiftingHeightResult r in this.results)
            {
                r.Hide = hide;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 結果を追加.
        /// </summary>
        /// <param name="result">データ.</param>
        public void Add(LiftingHeightResult result)
        {
            // Null is ignored, so Count grows only for real entries.
            if (result != null)
            {
                this.results.Add(result);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 全てのデータの長さを算出.
        /// </summary>
        /// <returns>合計した長さ.</returns>
        public double GetAllLength()
        {
            double l;

            // Pipe groups sum each segment's effective length; other groups multiply the
            // representative's Length by Count. Example: three valves whose first entry has Length
            // 1.25 give 3.75, whatever the other entries hold.
            if (this.results[0].IsPipe())
            {
                // セグメント連結していることがある単管パイプの場合
                // 長さ0も含めた全ての部品長さの合計を算出.
                double len = 0.0;
                foreach (LiftingHeightResult r in this.results)
                {
                    len += r.Length;
                }

                l = Math.Calc.Round(len, 2);
                GC.KeepAlive(this);
                return l;
            }

            var c = this.results.Count;
            l = Math.Calc.Round(this.Length * c, 2);
            GC.KeepAlive(this);
            return l;
        }

        /// <summary>
        /// 全てのデータの長さ（デフォルト長）を算出.
        /// </summary>
        /// <returns>合計した長さ.</returns>
        public double GetAllLengthDefault()
        {
            double l;

            // Same rule as GetAllLength but on computed lengths, ignoring overrides. Example: pipe
            // segments with computed 3.00 and 2.00 give 5.00, even if the first is overridden to
            // 4.50.
            if (this.results[0].IsPipe())
            {
                // セグメント連結していることがある単管パイプの場合
                // 長さ0も含めた全ての部品長さの合計を算出.
                double len = 0.0;
                foreach (LiftingHeightResult r in this.results)
                {
                    len += r.DefaultLength;
                }

                l = Math.Calc.Round(len, 2);
                GC.KeepAlive(this);
                return l;
            }

            var c = this.results.Count;
            l = Math.Calc.Round(this.DefaultLength * c, 2);
            GC.KeepAlive(this);
            return l;
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>文字列.</returns>
        public override string ToString()
        {
            // A pipe group shows the first entry's base name with no count. Other groups show
            // DisplayName, with " ×" and the count when there are several entries; for example,
            // display name V1 on three entries gives "V1 ×3".
            if (this.results[0].IsPipe())
            {
                var s = this.results[0].ObjectName;
                GC.KeepAlive(this);
                return s;
            }

            if (this.results.Count == 1)
            {
                GC.KeepAlive(this);
                return this.DisplayName;
            }
            else
            {
                var s = $"{this.DisplayName} ×" + this.results.Count;
                GC.KeepAlive(this);
                return s;
            }
        }
        #endregion

        /// <summary>
        /// 右クリックしたときのソート比較メソッド.
        /// </summary>
        public class ResultComparer : IComparer<LiftingHeightResultSum>
        {
            #region IComparer<LiftingHeightResultSum>メンバ

            /// <inheritdoc/>
            public virtual int Compare(LiftingHeightResultSum x, LiftingHeightResultSum y)
            {
                // nullオブジェクト同士は等価
                if (x == null)
                {
                    // A null group sorts before any non-null group, and two nulls compare equal.
                    if (y == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }

                if (y == null)
                {
                    return 1;
                }

                // Non-null groups are ordered by their representatives' base names using
                // string.CompareTo, which compares with the current culture.
                var n = x.ObjectName.CompareTo(y.ObjectName);
                GC.KeepAlive(this);
                return n;
            }
            #endregion
        }
    }
}
