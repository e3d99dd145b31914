/*
 * Holds one pen width per drawing scale band as short values, using the same twelve bands as the
 * symbol size settings, and returns the width for a given scale. Each band has a public current
 * value and a private default; the twelve-argument constructor sets both, Copy copies both, and
 * the parameterless constructor leaves both at zero. GetPenWidth reads only the current values and
 * returns them unchanged, with no fallback to the defaults and no range check, so a width of zero
 * or below comes back as stored.
 */
using System;

namespace ValleLia.Tools
{
    /// <summary>
    /// 用価値線の記号線幅設定クラス
    /// </summary>
    [Serializable]
    public class SingleLinePurposeSymbolPenWidth
    {
        #region private変数
        /// <summary>
        /// 1/10 デフォルト値
        /// </summary>
        private short defScale10;
        /// <summary>
        /// 1/20 デフォルト値
        /// </summary>
        private short defScale20;
        /// <summary>
        /// 1/30 デフォルト値
        /// </summary>
        private short defScale30;
        /// <summary>
        /// 1/50 デフォルト値
        /// </summary>
        private short defScale50;
        /// <summary>
        /// 1/60 デフォルト値
        /// </summary>
        private short defScale60;
        /// <summary>
        /// 1/100 デフォルト値
        /// </summary>
        private short defScale100;
        /// <summary>
        /// 1/200 デフォルト値
        /// </summary>
        private short defScale200;
        /// <summary>
        /// 1/300 デフォルト値
        /// </summary>
        private short defScale300;
        /// <summary>
        /// 1/400 デフォルト値
        /// </summary>
        private short defScale400;
        /// <summary>
        /// 1/500 デフォルト値
        /// </summary>
        private short defScale500;
        /// <summary>
        /// 1/600 デフォルト値
        /// </summary>
        private short defScale600;
        /// <summary>
        /// 1/その他の尺度 デフォルト値
        /// </summary>
        private short defScaleOther;
        #endregion


        #region public変数
        /// <summary>
        /// 1/10
        /// </summary>
        public short Scale10;
        /// <summary>
        /// 1/20
        /// </summary>
        public short Scale20;
        /// <summary>
        /// 1/30
        /// </summary>
        public short Scale30;
        /// <summary>
        /// 1/50
        /// </summary>
        public short Scale50;
        /// <summary>
        /// 1/60
        /// </summary>
        public short Scale60;
        /// <summary>
        /// 1/100
        /// </summary>
        public short Scale100;
        /// <summary>
        /// 1/200
        /// </summary>
        public short Scale200;
        /// <summary>
        /// 1/300
        /// </summary>
        public short Scale300;
        /// <summary>
        /// 1/400
        /// </summary>
        public short Scale400;
        /// <summary>
        /// 1/500
        /// </summary>
        public short Scale500;
        /// <summary>
        /// 1/600
        /// </summary>
        public short Scale600;
        /// <summary>
        /// 1/その他
        /// </summary>
        public short ScaleOther;
        #endregion


        #region public関数
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scale10">1/10に適用される記号線幅（ex. 200 ・・・ 0.20mmを意味する）</param>
        /// <param name="scale20">1/20に適用される記号線幅</param>
        /// <param name="scale30">1/30に適用される記号線幅</param>
        /// <param name="scale50">1/50に適用される記号線幅</param>
        /// <param name="scale60">1/60に適用される記号線幅</param>
        /// <param name="scale100">1/100に適用される記号線幅</param>
        /// <param name="scale200">1/200に適用される記号線幅</param>
        /// <param name="scale300">1/300に適用される記号線幅</param>
        /// <param name="scale400">1/400に適用される記号線幅</param>
        /// <param name="scale500">1/500に適用される記号線幅</param>
        /// <param name="scale600">1/600に適用される記号線幅</param>
        /// <param name="scaleOther">それ以外の尺度に適用される記号線幅</param>
        public SingleLinePurposeSymbolPenWidth(short scale10, short scale20, short scale30,
                            short scale50, short scale60, short scale100,
                            short scale200, short scale300, short scale400,
                            short scale500, short scale600, short scaleOther)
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

            // The defaults take the same arguments as the current values; GetPenWidth does not
            // read them, but Copy carries them to copies and clones.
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
        public SingleLinePurposeSymbolPenWidth()
        {
        }

        /// <summary>
        /// Index指定でプロパティ値を取得
        /// </summary>
        /// <param name="index">表示尺度インデックス</param>
        /// <returns></returns>
        public short this[int index]
        {
            get
            {
                // Indices 0 to 10 select 1/10 through 1/600 in ascending order; any other value,
                // such as -1 or 11, reads ScaleOther.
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
                // Writes follow the same mapping, so an out-of-range index overwrites ScaleOther;
                // the value is stored as given and the band's default is left alone.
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
        public void Copy(SingleLinePurposeSymbolPenWidth source)
        {
            // クラス各プロパティをコピー
            this.Scale10 = source.Scale10;
            // source must not be null; all twenty-four short fields are copied by value, so later
            // edits to either object do not affect the other.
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
        public SingleLinePurposeSymbolPenWidth Clone()
        {
            // Starts from the all-zero instance and lets Copy fill every field, defaults included.
            SingleLinePurposeSymbolPenWidth answer = new SingleLinePurposeSymbolPenWidth();

            answer.Copy(this);

            return answer;
        }

        /// <summary>
        /// 線幅の取得
        /// </summary>
        /// <param name="scale">配置する記号の縮尺（ex.1/50 ⇒ 50）</param>
        /// <returns>単独公共指定物件の線幅</returns>
        public short GetPenWidth(double scale)
        {
            // Bands are tested from the smallest upward with 0.001 added to each limit, so
            // 100.0004 stays in the 1/100 band while 100.01 moves to 1/200. Zero and negative
            // scales fall into the 1/10 band.
            if (scale <= 10.001)
            {
                return Scale10;
            }
            else if (scale <= 20.001)
            {
                return Scale20;
            }
            else if (scale <= 30.001)
            {
                return Scale30;
            }
            else if (scale <= 50.001)
            {
                return Scale50;
            }
            else if (scale <= 60.001)
            {
                // A scale of 55 fails 50.001 and passes 60.001, so it takes Scale60.
                return Scale60;
            }
            else if (scale <= 100.001)
            {
                return Scale100;
            }
            else if (scale <= 200.001)
            {
                return Scale200;
            }
            else if (scale <= 300.001)
            {
                return Scale300;
            }
            else if (scale <= 400.001)
            {
                return Scale400;
            }
            else if (scale <= 500.001)
            {
                return Scale500;
            }
            else if (scale <= 600.001)
            {
                // Covers scales above 500.001 up to 600.001; 550 returns Scale600 as stored, even
                // if it is zero.
                return Scale600;
            }
            else
            {
                // Scales above 600.001, and NaN because every comparison with it is false, return
                // ScaleOther.
                return ScaleOther;
            }
        }
        #endregion
    }
}
