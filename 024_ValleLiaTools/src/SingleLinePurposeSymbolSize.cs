/*
 * Holds one display size per drawing scale band, the same twelve bands as
 * SingleLinePurposeMarkSize, and returns the size for a given scale. Each band has an editable
 * public current value and a private default; the twelve-argument constructor sets both, Copy
 * carries both, and the parameterless constructor leaves both at zero. GetSymbolSize chooses the
 * band by scale, returns the default when the current value is under 0.001, and caps values above
 * MaxPaperMarkSize at 1000. Scale multiplies only the current values by a factor, so the defaults
 * used as fallbacks stay at their constructed values.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 用価値線の表示サイズ設定クラス
    /// </summary>
    [Serializable]
    public class SingleLinePurposeSymbolSize
    {
        #region public定数
        /// <summary>
        /// 記号サイズの最大値
        /// </summary>
        public const double MaxPaperMarkSize = 1000;
        #endregion

        #region private変数
        /// <summary>
        /// 1/10 デフォルト値
        /// </summary>
        private double defScale10;
        /// <summary>
        /// 1/20 デフォルト値
        /// </summary>
        private double defScale20;
        /// <summary>
        /// 1/30 デフォルト値
        /// </summary>
        private double defScale30;
        /// <summary>
        /// 1/50 デフォルト値
        /// </summary>
        private double defScale50;
        /// <summary>
        /// 1/60 デフォルト値
        /// </summary>
        private double defScale60;
        /// <summary>
        /// 1/100 デフォルト値
        /// </summary>
        private double defScale100;
        /// <summary>
        /// 1/200 デフォルト値
        /// </summary>
        private double defScale200;
        /// <summary>
        /// 1/300 デフォルト値
        /// </summary>
        private double defScale300;
        /// <summary>
        /// 1/400 デフォルト値
        /// </summary>
        private double defScale400;
        /// <summary>
        /// 1/500 デフォルト値
        /// </summary>
        private double defScale500;
        /// <summary>
        /// 1/600 デフォルト値
        /// </summary>
        private double defScale600;
        /// <summary>
        /// 1/その他の尺度 デフォルト値
        /// </summary>
        private double defScaleOther;
        #endregion


        #region public変数
        /// <summary>
        /// 1/10
        /// </summary>
        public double Scale10;
        /// <summary>
        /// 1/20
        /// </summary>
        public double Scale20;
        /// <summary>
        /// 1/30
        /// </summary>
        public double Scale30;
        /// <summary>
        /// 1/50
        /// </summary>
        public double Scale50;
        /// <summary>
        /// 1/60
        /// </summary>
        public double Scale60;
        /// <summary>
        /// 1/100
        /// </summary>
        public double Scale100;
        /// <summary>
        /// 1/200
        /// </summary>
        public double Scale200;
        /// <summary>
        /// 1/300
        /// </summary>
        public double Scale300;
        /// <summary>
        /// 1/400
        /// </summary>
        public double Scale400;
        /// <summary>
        /// 1/500
        /// </summary>
        public double Scale500;
        /// <summary>
        /// 1/600
        /// </summary>
        public double Scale600;
        /// <summary>
        /// 1/その他
        /// </summary>
        public double ScaleOther;
        #endregion


        #region public関数
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scale10">1/10に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale20">1/20に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale30">1/30に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale50">1/50に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale60">1/60に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale100">1/100に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale200">1/200に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale300">1/300に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale400">1/400に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale500">1/500に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scale600">1/600に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        /// <param name="scaleOther">それ以外の尺度に適用される記号サイズ・シンボルの線幅は記号サイズの12%</param>
        public SingleLinePurposeSymbolSize(double scale10, double scale20, double scale30,
                            double scale50, double scale60, double scale100,
                            double scale200, double scale300, double scale400,
                            double scale500, double scale600, double scaleOther)
        {
            //用価値線の景観配慮記号線幅設定
            Scale10 = scale10;
            Scale20 = scale20;
            Scale30 = scale30;
            Scale50 = scale50;
            Scale60 = scale60;
            Scale100 = scale100;
            Scale200 = scale200;
            Scale300 = scale300;
            Scale400 = scale400;
            Scale500 = scale500;
            Scale600 = scale600;
            ScaleOther = scaleOther;

            // The defaults get the same arguments; after construction only Copy changes them, and
            // Scale leaves them alone.
            defScale10 = scale10;
            defScale20 = scale20;
            defScale30 = scale30;
            defScale50 = scale50;
            defScale60 = scale60;
            defScale100 = scale100;
            defScale200 = scale200;
            defScale300 = scale300;
            defScale400 = scale400;
            defScale500 = scale500;
            defScale600 = scale600;
            defScaleOther = scaleOther;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SingleLinePurposeSymbolSize()
        {
        }


        /// <summary>
        /// Index指定でプロパティ値を取得
        /// </summary>
        /// <param name="index">表示尺度インデックス</param>
        /// <returns></returns>
        public double this[int index]
        {
            get
            {
                // Indices 0 to 10 map to the bands 1/10 through 1/600 in the order GetSymbolSize
                // tests them; every other index, negative or above 10, reads ScaleOther.
                switch (index)
                {
                    //1/10
                    case 0:
                        return this.Scale10;

                    //1/20
                    case 1:
                        return this.Scale20;

                    //1/30
                    case 2:
                        return this.Scale30;

                    //1/50
                    case 3:
                        return this.Scale50;

                    //1/60
                    case 4:
                        return this.Scale60;

                    //1/100
                    case 5:
                        return this.Scale100;

                    //1/200
                    case 6:
                        return this.Scale200;

                    //1/300
                    case 7:
                        return this.Scale300;

                    //1/400
                    case 8:
                        return this.Scale400;

                    //1/500
                    case 9:
                        return this.Scale500;

                    //1/600
                    case 10:
                        return this.Scale600;

                    //1/その他
                    default:
                        return this.ScaleOther;
                }
            }
            set
            {
                // Same mapping as the getter, so an index outside 0 to 10 overwrites ScaleOther.
                // The band's default is not updated and no range is enforced here; GetSymbolSize
                // applies the fallback and cap when reading.
                switch (index)
                {
                    //1/10
                    case 0:
                        this.Scale10 = value;
                        break;

                    //1/20
                    case 1:
                        this.Scale20 = value;
                        break;

                    //1/30
                    case 2:
                        this.Scale30 = value;
                        break;

                    //1/50
                    case 3:
                        this.Scale50 = value;
                        break;

                    //1/60
                    case 4:
                        this.Scale60 = value;
                        break;

                    //1/100
                    case 5:
                        this.Scale100 = value;
                        break;

                    //1/200
                    case 6:
                        this.Scale200 = value;
                        break;

                    //1/300
                    case 7:
                        this.Scale300 = value;
                        break;

                    //1/400
                    case 8:
                        this.Scale400 = value;
                        break;

                    //1/500
                    case 9:
                        this.Scale500 = value;
                        break;

                    //1/600
                    case 10:
                        this.Scale600 = value;
                        break;

                    //1/その他
                    default:
                        this.ScaleOther = value;
                        break;
                }
            }
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">コピー元オブジェクト</param>
        public void Copy(SingleLinePurposeSymbolSize source)
        {
            // クラス各プロパティをコピー
            this.Scale10 = source.Scale10;
            // source must not be null. All current and default values are copied as numbers, so a
            // later Scale call on either object leaves the other unchanged.
            this.Scale20 = source.Scale20;
            this.Scale30 = source.Scale30;
            this.Scale50 = source.Scale50;
            this.Scale60 = source.Scale60;
            this.Scale100 = source.Scale100;
            this.Scale200 = source.Scale200;
            this.Scale300 = source.Scale300;
            this.Scale400 = source.Scale400;
            this.Scale500 = source.Scale500;
            this.Scale600 = source.Scale600;
            this.ScaleOther = source.ScaleOther;

            // クラスデフォルトプロパティをコピー
            this.defScale10 = source.defScale10;
            this.defScale20 = source.defScale20;
            this.defScale30 = source.defScale30;
            this.defScale50 = source.defScale50;
            this.defScale60 = source.defScale60;
            this.defScale100 = source.defScale100;
            this.defScale200 = source.defScale200;
            this.defScale300 = source.defScale300;
            this.defScale400 = source.defScale400;
            this.defScale500 = source.defScale500;
            this.defScale600 = source.defScale600;
            this.defScaleOther = source.defScaleOther;
        }

        /// <summary>
        /// オブジェクトを複製する
        /// </summary>
        /// <returns>複写されたオブジェクト</returns>
        public SingleLinePurposeSymbolSize Clone()
        {
            // Starts from all zeros, then Copy fills the current and default values from this
            // instance.
            SingleLinePurposeSymbolSize answer = new SingleLinePurposeSymbolSize();

            answer.Copy(this);

            return answer;
        }

        /// <summary>
        /// 記号サイズの取得
        /// </summary>
        /// <param name="scale">配置する記号の縮尺（ex.1/50 ⇒ 50）</param>
        /// <returns>単独公共指定物件の記号サイズ</returns>
        public double GetSymbolSize(double scale)
        {
            // 0.001 is added to each limit so a scale carrying a small rounding error stays in its
            // band; a scale at or below 10.001, including zero or a negative value, selects 1/10.
            if (scale <= 10.001)
            {
                var size = Scale10;

                // A current value under 0.001, zero or negative, is treated as unset and the
                // band's default is returned uncapped; with Scale10 at 0 and defScale10 at 3.0,
                // the result is 3.0.
                if (size < 0.001)
                {
                    return defScale10;
                }
                else if (size > MaxPaperMarkSize)
                {
                    // Values above MaxPaperMarkSize are cut to it: a stored 2500 returns 1000.
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 20.001)
            {
                // This and each later band repeat the same unset, cap and pass-through test as the
                // 1/10 band.
                var size = Scale20;

                if (size < 0.001)
                {
                    return defScale20;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 30.001)
            {
                var size = Scale30;

                if (size < 0.001)
                {
                    return defScale30;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 50.001)
            {
                // A scale of 40 fails the 30.001 test and passes this one, so the 1/50 value is
                // used.
                var size = Scale50;

                if (size < 0.001)
                {
                    return defScale50;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 60.001)
            {
                var size = Scale60;

                if (size < 0.001)
                {
                    return defScale60;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 100.001)
            {
                var size = Scale100;

                if (size < 0.001)
                {
                    return defScale100;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 200.001)
            {
                var size = Scale200;

                if (size < 0.001)
                {
                    return defScale200;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 300.001)
            {
                var size = Scale300;

                if (size < 0.001)
                {
                    return defScale300;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 400.001)
            {
                var size = Scale400;

                if (size < 0.001)
                {
                    return defScale400;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 500.001)
            {
                var size = Scale500;

                if (size < 0.001)
                {
                    return defScale500;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else if (scale <= 600.001)
            {
                // Covers scales above 500.001 up to 600.001; 550 gives Scale600, or defScale600
                // when Scale600 is below 0.001.
                var size = Scale600;

                if (size < 0.001)
                {
                    return defScale600;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
            else
            {
                // Scales over 600.001 land here, and so does NaN, because every comparison with it
                // is false.
                var size = ScaleOther;

                if (size < 0.001)
                {
                    return defScaleOther;
                }
                else if (size > MaxPaperMarkSize)
                {
                    return MaxPaperMarkSize;
                }
                else
                {
                    return size;
                }
            }
        }

        /// <summary>
        /// 尺度の変更
        /// </summary>
        /// <param name="scale">変更尺度</param>
        public void Scale(double scale)
        {
            // Each current value is multiplied by the factor and the product is passed to
            // Calc.Round with 1; a Scale10 of 2.0 and a factor of 1.5 give a product of 3.0. The
            // defaults are not multiplied, so a band that falls back in GetSymbolSize returns its
            // unscaled default.
            this.Scale10 = Calc.Round(this.Scale10 * scale, 1);
            this.Scale20 = Calc.Round(this.Scale20 * scale, 1);
            this.Scale30 = Calc.Round(this.Scale30 * scale, 1);
            this.Scale50 = Calc.Round(this.Scale50 * scale, 1);
            this.Scale60 = Calc.Round(this.Scale60 * scale, 1);
            this.Scale100 = Calc.Round(this.Scale100 * scale, 1);
            this.Scale200 = Calc.Round(this.Scale200 * scale, 1);
            this.Scale300 = Calc.Round(this.Scale300 * scale, 1);
            this.Scale400 = Calc.Round(this.Scale400 * scale, 1);
            this.Scale500 = Calc.Round(this.Scale500 * scale, 1);
            this.Scale600 = Calc.Round(this.Scale600 * scale, 1);
            this.ScaleOther = Calc.Round(this.ScaleOther * scale, 1);
        }
        #endregion
    }
}
