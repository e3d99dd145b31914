/*
 * Holds the sizes used to draw wiring marks and article-mark labels, and converts them to
 * drawing-scale values. A dictionary maps each mark-type string to a WiringMarkSizes entry. Each
 * entry supplies ratios per denominator and, for most types, a length, width and diameter. The
 * article-mark, subscript-text and wire-symbol dimensions are kept in separate fields instead;
 * their getters multiply a field by the ratio of the ArticleMark, ArticleMarkSubscript or
 * ElectricWireSymbolMark entry. The constructor fills in defaults, Load and Read overwrite them
 * from stored keys, Save and Write emit the same key layout, and Copy and Clone duplicate the
 * whole table.
 */
namespace ValleLia.Tools
{
    using System.IO;
    using System.Drawing;
    using System.Collections.Generic;
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Specialized;

    /// <summary>
    /// Marked serializable, so runtime serialization covers every field, including the dictionary
    /// of WiringMarkSizes. Most getters come in two forms. Without an argument they return the
    /// stored value. With a denominator they multiply by the ratio that the matching dictionary
    /// entry gives for that denominator.
    /// </summary>
    [Serializable]
    public class WiringMarkSetting
    {
        /// <summary>
        /// Keyed by mark-type string, and every getter, setter and persistence routine looks
        /// entries up by these exact strings. A misspelt key simply misses: getters then return 0,
        /// 1 or the unscaled field, and setters do nothing. The ArticleMark and
        /// ArticleMarkSubscript entries are used here only for their ratios, because those
        /// dimensions live in the fields below.
        /// </summary>
        private Dictionary<string, WiringMarkSizes> markSizes = null;

        // 以下にArticleMarkの変数を定義する
        // 各種文字の倍率
        private string articleMarkSubscriptFontName = null;
        /// <summary>
        /// Base subscript text height, multiplied by the ArticleMarkSubscript ratio in
        /// GetArticleMarkSubscriptFontSize(denominator). For example, the default 2.0 with a ratio
        /// of 0.6 gives 1.2.
        /// </summary>
        private double articleMarkSubscriptFontSize;
        /// <summary>
        /// Stored, returned and persisted as it is; no method in this class applies a denominator
        /// ratio to it.
        /// </summary>
        private double articleMarkSubscriptFontMagnification;
        /// <summary>
        /// The margins, character space and line space are each scaled by the ArticleMarkSubscript
        /// ratio in their denominator getters.
        /// </summary>
        private double articleMarkSubscriptMarginX;
        private double articleMarkSubscriptMarginY;
        /// <summary>
        /// The constructor does not assign the space and line space, so both start at 0 until they
        /// are set, loaded or copied.
        /// </summary>
        private double articleMarkSubscriptSpace;
        private double articleMarkSubscriptLineSpace;
        /// <summary>
        /// Bold and italic start false and change only through SetArticleMarkSubscriptFlag, Read,
        /// Load or Copy.
        /// </summary>
        private bool articleMarkSubscriptBold;
        private bool articleMarkSubscriptItalic;

        // 導線番号線の角度
        private double articleMarkAngle;
        /// <summary>
        /// The B angle and B length form a second set. When stored data lacks the AngleB or LengthB
        /// key, Read and Load give it the value of Angle or Length instead. No method scales an
        /// angle by a ratio.
        /// </summary>
        private double articleMarkAngleB;

        // 導線番号線の長さ
        private float articleMarkLength = 0f;
        /// <summary>
        /// Both lengths start at 0 here and become 5 in the constructor. Their denominator getters
        /// multiply by the ArticleMark ratio.
        /// </summary>
        private float articleMarkLengthB = 0f;

        // ピッチの長さ
        private float articleMarkPitch1;
        /// <summary>
        /// The three pitches are independent values (constructor defaults 1, 2 and 3), all scaled
        /// by the same ArticleMark ratio. Nothing in this class keeps them in order.
        /// </summary>
        private float articleMarkPitch2;
        private float articleMarkPitch3;

        // 包絡の寸法
        private float articleMarkEpWidth;
        /// <summary>
        /// Envelope width, height and interval (defaults 3, 4.5 and 1) are set together through
        /// SetArticleMarkSize and scaled by the ArticleMark ratio.
        /// </summary>
        private float articleMarkEpHeight;
        private float articleMarkEpInterval;

        /// <summary>
        /// 配線の自動間隔ピッチ(mm)
        /// </summary>
        private double electricWireAutoGapPitch = 0;

        /// <summary>
        /// Persisted under the unprefixed key WiringHiddenLineMarkVisible; it starts false.
        /// </summary>
        private bool wiringHiddenLineMarkVisible = false;

        /// <summary>
        /// Returned and stored without any denominator ratio. The constructor and Load both default
        /// it to 1.0.
        /// </summary>
        private double hiddenLuminaireDistance = 0;

        // 配線記号の変数を定義する
        private double electricWireSymbolDiameter = 1.5; // 天井隠蔽配線記号　円の直径　mm
        private double electricWireSymbolLineLength = 5.5; // 床隠蔽配線記号線の長さ　mm
        private double electricWireSymbolArrowSize = 1.5; // 床隠蔽配線記号矢印長さ　mm
        private double electricWireSymbolArrowAngle = 30; //  床隠蔽配線記号矢印角度 度

        /// <summary>
        /// The constructor does not assign this field, so its 1.5 comes from this initializer. Its
        /// scaled getter uses the ElectricWireSymbolMark ratio rather than an entry of its own.
        /// </summary>
        private double heightChangeSymbolDiameter = 1.5; // 高さ変更記号　円の直径　mm

        /// <summary>
        /// Builds the default table and values. Read and Load start from this state. Mark types
        /// absent from the stored data keep the entries created here.
        /// </summary>
        public WiringMarkSetting()
        {
            this.markSizes = new Dictionary<string, WiringMarkSizes>();

            // Twelve types are registered. In each row the first three arguments differ by type,
            // while the remaining twelve follow one of two shared rows, ending in 0.6 or 0.8.
            // EndThlowMarkCircle and ElectricWireAutoGap are not added here; they appear only
            // after Read or Load derive them.
            string str = "Other";
            this.markSizes.Add(str, new WiringMarkSizes(0f, 0f, 0f, 2.5f, 2f, 1.667f, 1.333f, 1f, 1f, 0.767f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f));
            str = "ArticleMark";
            this.markSizes.Add(str, new WiringMarkSizes(0f, 0f, 0f, 2.5f, 2f, 1.667f, 1.333f, 1f, 1f, 0.767f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f));
            str = "ArticleMarkSubscript";
            this.markSizes.Add(str, new WiringMarkSizes(0f, 0f, 0f, 2.5f, 2f, 1.667f, 1.333f, 1f, 1f, 0.767f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f));
            str = "OmitMarkArrow";
            this.markSizes.Add(str, new WiringMarkSizes(1.7f, 2f, 0f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "OmitMarkTriangle";
            this.markSizes.Add(str, new WiringMarkSizes(1.7f, 2f, 0f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "OmitMarkHalfArrow";
            this.markSizes.Add(str, new WiringMarkSizes(3.5f, 1f, 0f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "OmitMarkHalfTriangle";
            this.markSizes.Add(str, new WiringMarkSizes(3.5f, 1f, 0f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "OmitMarkWave";
            this.markSizes.Add(str, new WiringMarkSizes(0.6f, 3f, 0f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "EndThlowMark";
            this.markSizes.Add(str, new WiringMarkSizes(3.8f, 5f, 0f, 2.5f, 2f, 1.667f, 1.333f, 1f, 1f, 0.767f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f));
            str = "ConnectMark";
            this.markSizes.Add(str, new WiringMarkSizes(0f, 0f, 0.8f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "HiddenLineMark";
            this.markSizes.Add(str, new WiringMarkSizes(2f, 2f, 0f, 2.5f, 2f, 1.667f, 1.25f, 1f, 1f, 0.9f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f));
            str = "ElectricWireSymbolMark";
            this.markSizes.Add(str, new WiringMarkSizes(0f, 0f, 0f, 2.5f, 2f, 1.667f, 1.333f, 1f, 1f, 0.767f, 0.6f, 0.6f, 0.6f, 0.6f, 0.6f));

            // 以下にArticleMarkの変数の初期値を定義する
            // 各種文字の倍率
            this.articleMarkSubscriptFontName = "HGPｺﾞｼｯｸM";
            // The margins start at 0.5 here, whereas Load substitutes 1.0 for a missing margin
            // key.
            this.articleMarkSubscriptFontMagnification = 0.8;
            this.articleMarkSubscriptFontSize = 2.0;
            this.articleMarkSubscriptMarginX = 0.5;
            this.articleMarkSubscriptMarginY = 0.5;

            // 導線番号線の角度
            this.articleMarkAngle = 60.0;
            // Both angles start equal, which matches the fallback Read and Load use when AngleB is
            // absent.
            this.articleMarkAngleB = 60.0;

            // 導線番号線の長さ
            this.articleMarkLength = 5f;
            this.articleMarkLengthB = 5f;

            // ピッチの長さ
            this.articleMarkPitch1 = 1f;
            this.articleMarkPitch2 = 2f;
            this.articleMarkPitch3 = 3f;

            // 包絡の寸法
            this.articleMarkEpWidth = 3f;
            this.articleMarkEpHeight = 4.5f;
            this.articleMarkEpInterval = 1f;

            // 配線の自動間隔ピッチ(mm)
            this.electricWireAutoGapPitch = 1.0;
            this.wiringHiddenLineMarkVisible = false;
            this.hiddenLuminaireDistance = 1.0;

            // 配線記号の変数
            this.electricWireSymbolDiameter = 1.5; // 天井隠蔽配線記号　円の直径　mm
            this.electricWireSymbolLineLength = 5.5; // 床隠蔽配線記号線の長さ　mm
            this.electricWireSymbolArrowSize = 1.5; // 床隠蔽配線記号矢印長さ　mm
            this.electricWireSymbolArrowAngle = 30; //  床隠蔽配線記号矢印角度 度
        }

        // WiringMarkの倍率 
        public float GetMarkLength(string markType, double denominator)
        {
            // The entry does the scaling in its own GetMarkLength. An unknown type yields 0 rather
            // than an exception, so a caller cannot tell a missing type from a zero length.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                float ratio = size.GetMarkLength(denominator);
                // GC.KeepAlive(this) only keeps this instance reachable up to this call; it does
                // not affect the returned value here or in the other methods that call it.
                GC.KeepAlive(this);
                return ratio;
            }
            GC.KeepAlive(this);
            return 0f;
        }

        /// <summary>
        /// Unscaled length taken straight from the entry; an unknown type gives 0.
        /// </summary>
        public float GetMarkLength(string markType)
        {
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                GC.KeepAlive(this);
                return size.Length;
            }
            return 0f;
        }

        /// <summary>
        /// Same lookup pattern as GetMarkLength: the entry scales its own width, and an unknown
        /// type gives 0.
        /// </summary>
        public float GetMarkWidth(string markType, double denominator)
        {
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                float ratio = size.GetMarkWidth(denominator);
                GC.KeepAlive(this);
                return ratio;
            }
            GC.KeepAlive(this);
            return 0f;
        }
        /// <summary>
        /// Unscaled width from the entry; an unknown type gives 0.
        /// </summary>
        public float GetMarkWidth(string markType)
        {
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                GC.KeepAlive(this);
                return size.Width;
            }
            return 0f;
        }

        /// <summary>
        /// The entry scales its own diameter; an unknown type gives 0.
        /// </summary>
        public float GetMarkDiameter(string markType, double denominator)
        {
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                float ratio = size.GetMarkDiameter(denominator);
                GC.KeepAlive(this);
                return ratio;
            }
            GC.KeepAlive(this);
            return 0f;
        }

        /// <summary>
        /// Unscaled diameter from the entry; an unknown type gives 0.
        /// </summary>
        public float GetMarkDiameter(string markType)
        {
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                GC.KeepAlive(this);
                return size.Diameter;
            }
            return 0f;
        }

        /// <summary>
        /// Returns the entry's ratio for the denominator, but 1 rather than 0 for an unknown type.
        /// Multiplying by the result therefore leaves a value unchanged when the type is missing.
        /// </summary>
        public float GetMarkRatio(string markType, double denominator)
        {
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                float ratio2 = size.GetMarkRatio(denominator);
                GC.KeepAlive(this);
                return ratio2;
            }
            GC.KeepAlive(this);
            return 1f;
        }

        /// <summary>
        /// マークの記号の設定
        /// </summary>
        public void SetMarkSize(string markType, float length, float width, float diameter)
        {
            // Only existing entries are updated; an unknown type is ignored and no entry is
            // created. For ArticleMark and ArticleMarkSubscript the values reach the entry, but
            // the article getters read their own fields. Write and Save do not store these three
            // values for those two types.
            WiringMarkSizes size = null;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                size.Length = length;
                size.Width = width;
                size.Diameter = diameter;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Forwards to the entry's SetMarkRatio. As with SetMarkSize, an unknown type is silently
        /// ignored.
        /// </summary>
        public void SetMarkRatio(string markType, double denominator, float ratio)
        {
            WiringMarkSizes size = null;
            if (this.markSizes.TryGetValue(markType, out size))
            {
                size.SetMarkRatio(denominator, ratio);
            }
            GC.KeepAlive(this);
        }

        // ArticleMarkの各設定の復帰　計算
        public float GetArticleMarkLength(double denominator)
        {
            // Scales the field by the ArticleMark ratio for the given denominator. For example,
            // length 5 with a ratio of 0.8 gives 4.0. If no ArticleMark entry exists, the unscaled
            // field is returned instead of 0.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkLength * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkLength;
        }
        /// <summary>
        /// Unscaled base length, as last set, loaded or copied.
        /// </summary>
        public float GetArticleMarkLength()
        {
            return this.articleMarkLength;
        }

        public float GetArticleMarkLengthB(double denominator)
        {
            // Same as GetArticleMarkLength, but for the B length. It uses the same ArticleMark
            // ratio, so both lengths scale together.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkLengthB * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkLengthB;
        }
        /// <summary>
        /// Unscaled B length.
        /// </summary>
        public float GetArticleMarkLengthB()
        {
            return this.articleMarkLengthB;
        }


        public float GetArticleMarkPitch1(double denominator)
        {
            // All three pitch getters share the ArticleMark ratio. For example, the defaults 1, 2
            // and 3 at a ratio of 0.6 give 0.6, 1.2 and 1.8.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkPitch1 * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkPitch1;
        }

        /// <summary>
        /// Unscaled first pitch.
        /// </summary>
        public float GetArticleMarkPitch1()
        {
            return this.articleMarkPitch1;
        }

        public float GetArticleMarkPitch2(double denominator)
        {
            // Second pitch scaled by the ArticleMark ratio; the unscaled field is returned if that
            // entry is missing.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkPitch2 * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkPitch2;
        }

        public float GetArticleMarkPitch2()
        {
            return this.articleMarkPitch2;
        }

        public float GetArticleMarkPitch3(double denominator)
        {
            // Third pitch scaled by the ArticleMark ratio; the unscaled field is returned if that
            // entry is missing.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkPitch3 * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkPitch3;
        }

        public float GetArticleMarkPitch3()
        {
            return this.articleMarkPitch3;
        }

        /// <summary>
        /// Angles have no denominator form and are returned exactly as stored.
        /// </summary>
        public double GetArticleMarkAngle()
        {
            return this.articleMarkAngle;
        }

        public double GetArticleMarkAngleB()
        {
            return this.articleMarkAngleB;
        }

       
        /// <summary>
        /// The magnification has no scaled form; callers receive the stored factor.
        /// </summary>
        public double GetArticleMarkSubscriptFontMagnification()
        {
            return this.articleMarkSubscriptFontMagnification;
        }

        public float GetArticleMarkEpWidth(double denominator)
        {
            // Envelope width scaled by the ArticleMark ratio. For example, 3 at a ratio of 0.8
            // gives 2.4.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkEpWidth * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkEpWidth;
        }

        public float GetArticleMarkEpWidth()
        {
            return this.articleMarkEpWidth;
        }

        public float GetArticleMarkEpHeight(double denominator)
        {
            // Envelope height scaled by the ArticleMark ratio. For example, 4.5 at a ratio of 0.8
            // gives 3.6.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkEpHeight * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkEpHeight;
        }

        public float GetArticleMarkEpHeight()
        {
            return this.articleMarkEpHeight;
        }

        public float GetArticleMarkEpInterval(double denominator)
        {
            // Envelope interval scaled by the ArticleMark ratio; the unscaled field is returned if
            // that entry is missing.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMark", out size))
            {
                float value = (float)(this.articleMarkEpInterval * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkEpInterval;
        }

        public float GetArticleMarkEpInterval()
        {
            return this.articleMarkEpInterval;
        }

        
        /// <summary>
        /// The font name is returned as stored and may be null if a caller set it so.
        /// </summary>
        public string GetArticleMarkSubscriptFontName()
        {
            return this.articleMarkSubscriptFontName;
        }
        public double GetArticleMarkSubscriptFontSize(double denominator)
        {
            // The subscript getters use the ArticleMarkSubscript entry's ratio, not ArticleMark's.
            // The constructor gives both entries identical values, but they can differ after
            // SetMarkRatio or loading.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMarkSubscript", out size))
            {
                double value = this.articleMarkSubscriptFontSize * size.GetMarkRatio(denominator);
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkSubscriptFontSize;
        }

        public double GetArticleMarkSubscriptFontSize()
        {
            return this.articleMarkSubscriptFontSize;
        }

        public double GetArticleMarkSubscriptMarginX(double denominator)
        {
            // Horizontal margin scaled by the ArticleMarkSubscript ratio. For example, 0.5 at 0.6
            // gives 0.3.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMarkSubscript", out size))
            {
                double value = this.articleMarkSubscriptMarginX * size.GetMarkRatio(denominator);
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkSubscriptMarginX;
        }

        public double GetArticleMarkSubscriptMarginX()
        {
            return this.articleMarkSubscriptMarginX;
        }

        public double GetArticleMarkSubscriptMarginY(double denominator)
        {
            // Vertical margin scaled by the ArticleMarkSubscript ratio; 0 stays 0 at any ratio.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMarkSubscript", out size))
            {
                double value = this.articleMarkSubscriptMarginY * size.GetMarkRatio(denominator);
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkSubscriptMarginY;
        }

        public double GetArticleMarkSubscriptMarginY()
        {
            return this.articleMarkSubscriptMarginY;
        }


        public double GetArticleMarkSubscriptSpace(double denominator)
        {
            // The character space starts at 0, so the scaled result is also 0 until a space is set
            // or loaded.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMarkSubscript", out size))
            {
                double value = this.articleMarkSubscriptSpace * size.GetMarkRatio(denominator);
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkSubscriptSpace;
        }

        public double GetArticleMarkSubscriptSpace()
        {
            return this.articleMarkSubscriptSpace;
        }

        public double GetArticleMarkSubscriptLineSpace(double denominator)
        {
            // The line space is scaled like the other subscript spacing values and starts at 0.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ArticleMarkSubscript", out size))
            {
                double value = this.articleMarkSubscriptLineSpace * size.GetMarkRatio(denominator);
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.articleMarkSubscriptLineSpace;
        }

        public double GetArticleMarkSubscriptLineSpace()
        {
            return this.articleMarkSubscriptLineSpace;
        }

        /// <summary>
        /// MarshalAs U1 makes interop callers see the returned bool as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]

        public bool IsArticleMarkSubscriptBold()
        {
            return this.articleMarkSubscriptBold;
        }

        /// <summary>
        /// Also marshalled as a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsArticleMarkSubscriptItalic()
        {
            return this.articleMarkSubscriptItalic;
        }

        // ArticleMarkの各設定
        // Size
        public void SetArticleMarkSize(float length, float pitch1, float pitch2, float pitch3, double angle, 
                                        float width, float height, float interval, float lengthB, double angleB)
        {
            // Mind the parameter order: the width, height and interval that follow angle go to the
            // envelope fields, and lengthB and angleB come last. No value is validated, so zero or
            // negative values are stored as given and later multiplied by ratios.
            this.articleMarkLength = length;
            this.articleMarkLengthB = lengthB;

            this.articleMarkPitch1 = pitch1;
            this.articleMarkPitch2 = pitch2;
            this.articleMarkPitch3 = pitch3;

            // 導線番号線の角度
            this.articleMarkAngle = angle;
            this.articleMarkAngleB = angleB;


            // 包絡の寸法
            this.articleMarkEpWidth = width;
            this.articleMarkEpHeight = height;
            this.articleMarkEpInterval = interval;
        }

        // Font
        public void SetArticleMarkSubscriptFont(double fontSize, double fontMagnification, string fontName)
        {
            // The argument order is size, magnification, name. A null name is stored as it is.
            this.articleMarkSubscriptFontName = fontName;
            this.articleMarkSubscriptFontMagnification = fontMagnification;
            this.articleMarkSubscriptFontSize = fontSize;
        }


        // MarginX and MarginY
        public void SetArticleMarkSubscriptMargin(double marginX, double marginY, double space, double lineSpace)
        {
            // Sets all four subscript spacing values at once; each is later scaled by the
            // ArticleMarkSubscript ratio.
            this.articleMarkSubscriptMarginX = marginX;
            this.articleMarkSubscriptMarginY = marginY;
            this.articleMarkSubscriptSpace = space;
            this.articleMarkSubscriptLineSpace = lineSpace;
        }
        //Bold and Italic
        public void SetArticleMarkSubscriptFlag([MarshalAs(UnmanagedType.U1)] bool bold, [MarshalAs(UnmanagedType.U1)] bool italic)
        {
            // Outside loading and Copy, this is the only way to change the bold and italic flags.
            this.articleMarkSubscriptBold = bold;
            this.articleMarkSubscriptItalic = italic;
        }

        /// <summary>
        /// The auto gap pitch is returned unscaled. The ElectricWireAutoGap entry built by Read and
        /// Load holds ratios, but no method here applies them to this value.
        /// </summary>
        public double GetElectricWireAutoGapPitch()
        {
            return this.electricWireAutoGapPitch;
        }

        public void SetElectricWireAutoGapPitch(double gap)
        {
            this.electricWireAutoGapPitch = gap;
        }

        public double GetHiddenLuminaireDistance()
        {
            return this.hiddenLuminaireDistance;
        }

        /// <summary>
        /// Stored without checks; a 0 or negative distance is kept as given.
        /// </summary>
        public void SetHiddenLuminaireDistance(double distance)
        {
            this.hiddenLuminaireDistance = distance;
        }


        // 配線記号関連
        public double GetElectricWireSymbolDiameter(double denominator)
        {
            // Wire symbol sizes are scaled by the ElectricWireSymbolMark ratio. For example, the
            // default diameter 1.5 at a ratio of 0.6 gives 0.9.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ElectricWireSymbolMark", out size))
            {
                var value = (this.electricWireSymbolDiameter * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.electricWireSymbolDiameter;
        }
        /// <summary>
        /// Unscaled ceiling-concealed symbol diameter.
        /// </summary>
        public double GetElectricWireSymbolDiameter()
        {

            return this.electricWireSymbolDiameter;
        }
        /// <summary>
        /// The symbol setters store any value without checks.
        /// </summary>
        public void SetElectricWireSymbolDiameter(double value)
        {
            this.electricWireSymbolDiameter = value;
        }


        public double GetElectricWireSymbolLineLength(double denominator)
        {
            // Same ratio as the diameter. For example, the default line length 5.5 at 0.6 gives
            // 3.3.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ElectricWireSymbolMark", out size))
            {
                var value = (this.electricWireSymbolLineLength * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.electricWireSymbolLineLength;
        }

        /// <summary>
        /// Unscaled line length.
        /// </summary>
        public double GetElectricWireSymbolLineLength()
        {

            return this.electricWireSymbolLineLength;
        }

        public void SetElectricWireSymbolLineLength(double value)
        {
            this.electricWireSymbolLineLength = value;
        }


        public double GetElectricWireSymbolArrowSize(double denominator)
        {
            // Same ratio again. For example, the default arrow size 1.5 at 0.8 gives 1.2.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ElectricWireSymbolMark", out size))
            {
                var value = (this.electricWireSymbolArrowSize * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.electricWireSymbolArrowSize;
        }

        /// <summary>
        /// Unscaled arrow size.
        /// </summary>
        public double GetElectricWireSymbolArrowSize()
        {

            return this.electricWireSymbolArrowSize;
        }

        public void SetElectricWireSymbolArrowSize(double value)
        {
            this.electricWireSymbolArrowSize = value;
        }


        /// <summary>
        /// The arrow angle has no denominator form and is returned as stored.
        /// </summary>
        public double GetElectricWireSymbolArrowAngle()
        {

            return this.electricWireSymbolArrowAngle;
        }

        public void SetElectricWireSymbolArrowAngle(double value)
        {
            this.electricWireSymbolArrowAngle = value;
        }


        public double GetHeightChangeSymbolDiameter(double denominator)
        {
            // The height change symbol borrows the ElectricWireSymbolMark ratio, so changing that
            // entry's ratios rescales both symbols.
            WiringMarkSizes size;
            if (this.markSizes.TryGetValue("ElectricWireSymbolMark", out size))
            {
                var value = (this.heightChangeSymbolDiameter * size.GetMarkRatio(denominator));
                GC.KeepAlive(this);
                return value;
            }
            GC.KeepAlive(this);
            return this.heightChangeSymbolDiameter;
        }
        public double GetHeightChangeSymbolDiameter()
        {

            return this.heightChangeSymbolDiameter;
        }
        public void SetHeightChangeSymbolDiameter(double value)
        {
            this.heightChangeSymbolDiameter = value;
        }

        /// <summary>
        /// Returned as a one-byte bool to interop callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetWiringHiddenLineMarkVisible()
        {
            return this.wiringHiddenLineMarkVisible;
        }

        /// <summary>
        /// The parameter is marshalled as a one-byte bool.
        /// </summary>
        public void SetWiringHiddenLineMarkVisible([MarshalAs(UnmanagedType.U1)] bool visible)
        {
            this.wiringHiddenLineMarkVisible = visible;
        }

        public void Read(Stream stream)
        {
            // Parses the stream into a SettingsProvider and loads it with an empty key prefix.
            // Stream data therefore goes through Load, not through the DictionaryReader overload
            // below.
            SettingsProvider settings = new SettingsProvider();
            settings.Read(stream);
            this.Load(settings, "");
        }

        public void Read(DictionaryReader reader, string key)
        {
            // The reader's key layout mirrors Write: key+MarkCount, then key+Mark<i>.Type with
            // that type's values and ratios, then unprefixed global values. Values go straight
            // into the fields and entries through ref, so a failure part way leaves the earlier
            // ones already changed.
            string type = null;
            WiringMarkSizes sizes = null;
            StringCollection types = null;
            // ratio is declared once for the whole method and is not reset for each mark or
            // denominator; the fallback below depends on this.
            float ratio = 0f;
            int count = 0;
            // count starts at 0, so no marks are read if the reader leaves it untouched.
            reader.ReadInt32(key + "MarkCount", ref count);
            types = new StringCollection();
            for (int i = 0; i < count; i++)
            {
                string markNumKey = key + "Mark" + i + ".";
                type = null;
                reader.ReadString(markNumKey + "Type", ref type);
                // types records every stored type, so the derived entries after the loop are built
                // only when the data lacks them.
                types.Add(type);
                sizes = null;
                // A type not yet in the table gets a fresh WiringMarkSizes. Unknown types in the
                // data are therefore kept, and Write writes them back out.
                if (!this.markSizes.TryGetValue(type, out sizes))
                {
                    sizes = new WiringMarkSizes();
                    this.markSizes[type] = sizes;
                }
                if (type == "ArticleMark")
                {
                    // ArticleMark
                    reader.ReadSingle(markNumKey + "Length", ref this.articleMarkLength);
                    // ReadSingle's result shows whether LengthB was present. When it was not,
                    // LengthB takes the Length just read, so the two lengths stay equal.
                    if (!reader.ReadSingle(markNumKey + "LengthB", ref this.articleMarkLengthB))
                    {
                        this.articleMarkLengthB = this.articleMarkLength;
                    }
                    reader.ReadSingle(markNumKey + "Pitch1", ref this.articleMarkPitch1);
                    reader.ReadSingle(markNumKey + "Pitch2", ref this.articleMarkPitch2);
                    reader.ReadSingle(markNumKey + "Pitch3", ref this.articleMarkPitch3);

                    // 導線番号線の角度
                    reader.ReadDouble(markNumKey + "Angle", ref this.articleMarkAngle);
                    // Same fallback for the angle: a missing AngleB takes the Angle just read.
                    if (!reader.ReadDouble(markNumKey + "AngleB", ref this.articleMarkAngleB))
                    {
                        this.articleMarkAngleB = this.articleMarkAngle;
                    }

                    reader.ReadSingle(markNumKey + "EpWidth", ref this.articleMarkEpWidth);
                    reader.ReadSingle(markNumKey + "EpHeight", ref this.articleMarkEpHeight);
                    reader.ReadSingle(markNumKey + "EpInterval", ref this.articleMarkEpInterval);

                }
                else if (type == "ArticleMarkSubscript")
                {
                    // Subscript
                    reader.ReadDouble(markNumKey + "TextSize", ref this.articleMarkSubscriptFontSize);
                    reader.ReadDouble(markNumKey + "Magnification", ref this.articleMarkSubscriptFontMagnification);
                    reader.ReadString(markNumKey + "FamilyName", ref this.articleMarkSubscriptFontName);
                    reader.ReadDouble(markNumKey + "LeftRightMargin", ref this.articleMarkSubscriptMarginX);
                    reader.ReadDouble(markNumKey + "TopBottomMargin", ref this.articleMarkSubscriptMarginY);
                    reader.ReadDouble(markNumKey + "Space", ref this.articleMarkSubscriptSpace);
                    reader.ReadDouble(markNumKey + "LineSpace", ref this.articleMarkSubscriptLineSpace);
                    reader.ReadBoolean(markNumKey + "Bold", ref this.articleMarkSubscriptBold);
                    reader.ReadBoolean(markNumKey + "Italic", ref this.articleMarkSubscriptItalic);
                }
                else
                {
                    // Every other type keeps its own length, width and diameter in the entry;
                    // reading by ref updates the table directly.
                    reader.ReadSingle(markNumKey + "Length", ref sizes.Length);
                    reader.ReadSingle(markNumKey + "Width", ref sizes.Width);
                    reader.ReadSingle(markNumKey + "Diameter", ref sizes.Diameter);
                }
                // Twelve denominator keys; the entry stores Other under denominator 0.0.
                string[] denominators = new string[] { "10", "20", "30", "50", "60", "100", "200", "300", "400", "500", "600", "Other" };
                for (int index = 0; index < denominators.Length; index++)
                {
                    string denominator = denominators[index];
                    string ratioKey = markNumKey + "Denominator" + denominator + ".";
                    // A missing ratio is filled from the first later denominator that has one. For
                    // example, with Denominator30 absent and Denominator50 stored as 0.9, the 30
                    // slot gets 0.9. If no later key exists, ratio is not reset and keeps what it
                    // held after the failed reads, which may come from an earlier slot or mark.
                    if (!reader.ReadSingle(ratioKey + "Ratio", ref ratio))
                    {
                        for (int next = index + 1; next < denominators.Length; next++)
                        {
                            string nextKey = markNumKey + "Denominator" + denominators[next] + ".";
                            if (reader.ReadSingle(nextKey + "Ratio", ref ratio))
                            {
                                break;
                            }
                        }
                    }
                    // Other is stored at denominator 0.0, matching Write, which reads it back with
                    // GetMarkRatio(0.0).
                    if (denominator == "Other")
                    {
                        sizes.SetMarkRatio(0.0, ratio);
                    }
                    else
                    {
                        sizes.SetMarkRatio(ValleLia.Math.StringConvert.ToDouble(denominator), ratio);
                    }
                }
            }
            // These globals use no key prefix, unlike the mark entries; Write uses the same
            // unprefixed names.
            reader.ReadDouble("ElectricWireAutoGapPitch", ref this.electricWireAutoGapPitch);
            reader.ReadBoolean("WiringHiddenLineMarkVisible", ref this.wiringHiddenLineMarkVisible);
            reader.ReadDouble("HiddenLuminaireDistance", ref this.hiddenLuminaireDistance);
            reader.ReadDouble("ElectricWireSymbolDiameter", ref this.electricWireSymbolDiameter);
            reader.ReadDouble("ElectricWireSymbolLineLength", ref this.electricWireSymbolLineLength);
            reader.ReadDouble("ElectricWireSymbolArrowSize", ref this.electricWireSymbolArrowSize);
            reader.ReadDouble("ElectricWireSymbolArrowAngle", ref this.electricWireSymbolArrowAngle);
            reader.ReadDouble("HeightChangeSymbolDiameter", ref this.heightChangeSymbolDiameter);

            // When the data has no EndThlowMarkCircle entry, one is derived from EndThlowMark. It
            // is a new WiringMarkSizes filled by Copy after EndThlowMark has been updated from the
            // data.
            if (!types.Contains("EndThlowMarkCircle"))
            {
                WiringMarkSizes endThlowSizes = null;
                if (this.markSizes.TryGetValue("EndThlowMark", out endThlowSizes))
                {
                    WiringMarkSizes circleSizes = new WiringMarkSizes();
                    circleSizes.Copy(endThlowSizes);
                    this.markSizes["EndThlowMarkCircle"] = circleSizes;
                }
            }
            // When the data has no ElectricWireAutoGap entry, one is built from the
            // key+ElectricSymbolScales.<n> doubles, falling back by position to defaultScales.
            if (!types.Contains("ElectricWireAutoGap"))
            {
                WiringMarkSizes autoGapSizes = new WiringMarkSizes();
                // There are twelve scale keys, so only the first twelve of the sixteen defaults
                // are used: 10, 20, 30 and 50 take 1.25, 60 takes 1.0, and 100 to 700 take 0.8.
                string[] scaleKeys = new string[] { "10", "20", "30", "50", "60", "100", "200", "300", "400", "500", "600", "700" };
                double[] defaultScales = new double[] { 1.25, 1.25, 1.25, 1.25, 1.0, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8 };
                for (int index = 0; index < scaleKeys.Length; index++)
                {
                    string scaleKey = scaleKeys[index];
                    double scale = 1.0;
                    if (!reader.ReadDouble(key + "ElectricSymbolScales." + scaleKey, ref scale))
                    {
                        scale = defaultScales[index];
                    }
                    // Any value below 0.001, including zero and negatives, becomes 1.0. For
                    // example, a stored 0 at key 60 is replaced by 1.0 rather than kept as a
                    // ratio.
                    if (scale < 0.001)
                    {
                        scale = 1.0;
                    }
                    float scaleRatio = (float)scale;
                    // 700 goes into the denominator 0.0 slot, the one the mark entries use for
                    // Other. Write later stores it under DenominatorOther. On the next load the
                    // entry returns through the normal loop, and this block is skipped.
                    if (scaleKey == "700")
                    {
                        autoGapSizes.SetMarkRatio(0.0, scaleRatio);
                    }
                    else
                    {
                        autoGapSizes.SetMarkRatio(ValleLia.Math.StringConvert.ToDouble(scaleKey), scaleRatio);
                    }
                }
                this.markSizes["ElectricWireAutoGap"] = autoGapSizes;
            }
            GC.KeepAlive(this);
        }

        public void Write(Stream stream)
        {
            // Serialises through a SettingsProvider with an empty key; it is the counterpart of
            // Read(Stream).
            SettingsProvider settings = new SettingsProvider();
            this.Save(settings, "");
            settings.Write(stream);
            GC.KeepAlive(this);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            // MarkCount is the whole table size, including the derived entries once present.
            // Indexes follow the dictionary's enumeration order, so a Mark<i> number is not tied
            // to a type; Read relies on each Type key instead.
            writer.WriteInt32(key + "MarkCount", this.markSizes.Count);
            int index = 0;
            foreach (string type in this.markSizes.Keys)
            {
                string markNumKey = key + "Mark" + index + ".";
                writer.WriteString(markNumKey + "Type", type);
                WiringMarkSizes sizes = this.markSizes[type];
                // The article types write the class fields rather than the entry's length, width
                // and diameter, and the key names match those Read and Load expect.
                if (type == "ArticleMark")
                {
                    writer.WriteSingle(markNumKey + "Length", this.articleMarkLength);
                    writer.WriteSingle(markNumKey + "LengthB", this.articleMarkLengthB);
                    writer.WriteSingle(markNumKey + "Pitch1", this.articleMarkPitch1);
                    writer.WriteSingle(markNumKey + "Pitch2", this.articleMarkPitch2);
                    writer.WriteSingle(markNumKey + "Pitch3", this.articleMarkPitch3);

                    // 導線番号線の角度
                    writer.WriteDouble(markNumKey + "Angle", this.articleMarkAngle);
                    writer.WriteDouble(markNumKey + "AngleB", this.articleMarkAngleB);

                    writer.WriteSingle(markNumKey + "EpWidth", this.articleMarkEpWidth);
                    writer.WriteSingle(markNumKey + "EpHeight", this.articleMarkEpHeight);
                    writer.WriteSingle(markNumKey + "EpInterval", this.articleMarkEpInterval);
                }
                else if (type == "ArticleMarkSubscript")
                {
                    writer.WriteDouble(markNumKey + "TextSize", this.articleMarkSubscriptFontSize);
                    writer.WriteDouble(markNumKey + "Magnification", this.articleMarkSubscriptFontMagnification);
                    writer.WriteString(markNumKey + "FamilyName", this.articleMarkSubscriptFontName);
                    writer.WriteDouble(markNumKey + "LeftRightMargin", this.articleMarkSubscriptMarginX);
                    writer.WriteDouble(markNumKey + "TopBottomMargin", this.articleMarkSubscriptMarginY);
                    writer.WriteDouble(markNumKey + "Space", this.articleMarkSubscriptSpace);
                    writer.WriteDouble(markNumKey + "LineSpace", this.articleMarkSubscriptLineSpace);
                    writer.WriteBoolean(markNumKey + "Bold", this.articleMarkSubscriptBold);
                    writer.WriteBoolean(markNumKey + "Italic", this.articleMarkSubscriptItalic);
                }
                else
                {
                    writer.WriteSingle(markNumKey + "Length", sizes.Length);
                    writer.WriteSingle(markNumKey + "Width", sizes.Width);
                    writer.WriteSingle(markNumKey + "Diameter", sizes.Diameter);
                }
                // Ratios are written for all twelve denominators of every type, so a file written
                // here holds every key that the load-time fallback searches for.
                string[] denominators = new string[] { "10", "20", "30", "50", "60", "100", "200", "300", "400", "500", "600", "Other" };
                for (int denominatorIndex = 0; denominatorIndex < denominators.Length; denominatorIndex++)
                {
                    string denominator = denominators[denominatorIndex];
                    string ratioKey = markNumKey + "Denominator" + denominator + ".";
                    float ratio;
                    if (denominator == "Other")
                    {
                        ratio = sizes.GetMarkRatio(0.0);
                    }
                    else
                    {
                        ratio = sizes.GetMarkRatio(ValleLia.Math.StringConvert.ToDouble(denominator));
                    }
                    writer.WriteSingle(ratioKey + "Ratio", ratio);
                }
                index++;
            }
            // The globals are written without the key prefix, matching Read.
            writer.WriteDouble("ElectricWireAutoGapPitch", this.electricWireAutoGapPitch);
            writer.WriteBoolean("WiringHiddenLineMarkVisible", this.wiringHiddenLineMarkVisible);
            writer.WriteDouble("HiddenLuminaireDistance", this.hiddenLuminaireDistance);
            writer.WriteDouble("ElectricWireSymbolDiameter", this.electricWireSymbolDiameter);
            writer.WriteDouble("ElectricWireSymbolLineLength", this.electricWireSymbolLineLength);
            writer.WriteDouble("ElectricWireSymbolArrowSize", this.electricWireSymbolArrowSize);
            writer.WriteDouble("ElectricWireSymbolArrowAngle", this.electricWireSymbolArrowAngle);
            writer.WriteDouble("HeightChangeSymbolDiameter", this.heightChangeSymbolDiameter);

            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string filename)
        {
            // Opens the file read-only and loads it through Read(Stream). Any exception, from a
            // missing file to malformed data, is swallowed and reported as false. Because fields
            // are assigned as they are read, a failure part way can leave the object partly
            // updated.
            bool loaded = false;
            try
            {
                var stream = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                this.Read(stream);
                stream.Close();
                loaded = true;
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
            return loaded;
        }

        public void Load(SettingsProvider settings, string key)
        {
            // Same layout as Read(DictionaryReader). Each value first gets a default in a local,
            // and only then is passed to GetValue. If GetValue leaves a missing key's local
            // untouched, the field receives that default rather than keeping its current value.
            WiringMarkSizes sizes = null;
            int count = 0;
            settings.GetValue(key + "MarkCount", ref count);
            StringCollection types = new StringCollection();
            for (int i = 0; i < count; i++)
            {
                string markNumKey = key + "Mark" + i + ".";
                // type starts as an empty string, so a mark with no Type key is filed under the
                // empty-string key when GetValue leaves it untouched.
                string type = "";
                settings.GetValue(markNumKey + "Type", ref type);
                types.Add(type);
                sizes = null;
                if (!this.markSizes.TryGetValue(type, out sizes))
                {
                    sizes = new WiringMarkSizes();
                    this.markSizes[type] = sizes;
                }
                if (type == "ArticleMark")
                {
                    // ArticleMark
                    float length = 5f;
                    settings.GetValue(markNumKey + "Length", ref length);
                    this.articleMarkLength = length;
                    // lengthB starts from the length just loaded, so a missing LengthB copies
                    // Length; angleB below works the same way.
                    float lengthB = length;
                    settings.GetValue(markNumKey + "LengthB", ref lengthB);
                    this.articleMarkLengthB = lengthB;
                    float pitch1 = 1f;
                    settings.GetValue(markNumKey + "Pitch1", ref pitch1);
                    this.articleMarkPitch1 = pitch1;
                    float pitch2 = 2f;
                    settings.GetValue(markNumKey + "Pitch2", ref pitch2);
                    this.articleMarkPitch2 = pitch2;
                    float pitch3 = 3f;
                    settings.GetValue(markNumKey + "Pitch3", ref pitch3);
                    this.articleMarkPitch3 = pitch3;

                    // 導線番号線の角度
                    double angle = 60.0;
                    settings.GetValue(markNumKey + "Angle", ref angle);
                    this.articleMarkAngle = angle;
                    double angleB = angle;
                    settings.GetValue(markNumKey + "AngleB", ref angleB);
                    this.articleMarkAngleB = angleB;


                    float epWidth = 3f;
                    settings.GetValue(markNumKey + "EpWidth", ref epWidth);
                    this.articleMarkEpWidth = epWidth;
                    float epHeight = 4.5f;
                    settings.GetValue(markNumKey + "EpHeight", ref epHeight);
                    this.articleMarkEpHeight = epHeight;
                    float epInterval = 1f;
                    settings.GetValue(markNumKey + "EpInterval", ref epInterval);
                    this.articleMarkEpInterval = epInterval;
                }
                else if (type == "ArticleMarkSubscript")
                {
                    // Subscript
                    double textSize = 2.0;
                    settings.GetValue(markNumKey + "TextSize", ref textSize);
                    this.articleMarkSubscriptFontSize = textSize;
                    double magnification = 0.8;
                    settings.GetValue(markNumKey + "Magnification", ref magnification);
                    this.articleMarkSubscriptFontMagnification = magnification;
                    string familyName = "HGPｺﾞｼｯｸM";
                    settings.GetValue(markNumKey + "FamilyName", ref familyName);
                    this.articleMarkSubscriptFontName = familyName;
                    // The margins fall back to 1.0 here, not to the constructor's 0.5.
                    double marginX = 1.0;
                    settings.GetValue(markNumKey + "LeftRightMargin", ref marginX);
                    this.articleMarkSubscriptMarginX = marginX;
                    double marginY = 1.0;
                    settings.GetValue(markNumKey + "TopBottomMargin", ref marginY);
                    this.articleMarkSubscriptMarginY = marginY;
                    double space = 0.0;
                    settings.GetValue(markNumKey + "Space", ref space);
                    this.articleMarkSubscriptSpace = space;
                    double lineSpace = 0.0;
                    settings.GetValue(markNumKey + "LineSpace", ref lineSpace);
                    this.articleMarkSubscriptLineSpace = lineSpace;
                    bool bold = false;
                    settings.GetValue(markNumKey + "Bold", ref bold);
                    this.articleMarkSubscriptBold = bold;
                    bool italic = false;
                    settings.GetValue(markNumKey + "Italic", ref italic);
                    this.articleMarkSubscriptItalic = italic;
                }
                else
                {
                    // Missing generic values fall back to 2, 3 and 0.8. These are the same for
                    // every type, unlike the constructor's per-type arguments.
                    float markLength = 2f;
                    settings.GetValue(markNumKey + "Length", ref markLength);
                    sizes.Length = markLength;
                    float markWidth = 3f;
                    settings.GetValue(markNumKey + "Width", ref markWidth);
                    sizes.Width = markWidth;
                    float markDiameter = 0.8f;
                    settings.GetValue(markNumKey + "Diameter", ref markDiameter);
                    sizes.Diameter = markDiameter;
                }
                string[] denominators = new string[] { "10", "20", "30", "50", "60", "100", "200", "300", "400", "500", "600", "Other" };
                for (int index = 0; index < denominators.Length; index++)
                {
                    string denominator = denominators[index];
                    string ratioKey = markNumKey + "Denominator" + denominator + ".";
                    // For each denominator, the stored ratio is used if present. Otherwise the
                    // first stored later denominator is used, and failing that, defaultRatio (1).
                    // For example, if only Denominator100 and Other are stored, 10 to 60 take the
                    // 100 value and 200 to 600 take the Other value.
                    float defaultRatio = 1f;
                    settings.GetValue(ratioKey + "Ratio", ref defaultRatio);
                    float ratio = defaultRatio;
                    // ContainsKey decides presence, because a value from GetValue alone cannot
                    // show whether the default was kept.
                    if (!settings.ContainsKey(ratioKey + "Ratio"))
                    {
                        for (int next = index + 1; next < denominators.Length; next++)
                        {
                            string nextKey = markNumKey + "Denominator" + denominators[next] + ".";
                            if (settings.ContainsKey(nextKey + "Ratio"))
                            {
                                float nextRatio = defaultRatio;
                                settings.GetValue(nextKey + "Ratio", ref nextRatio);
                                ratio = nextRatio;
                                break;
                            }
                        }
                    }
                    if (denominator == "Other")
                    {
                        sizes.SetMarkRatio(0.0, ratio);
                    }
                    else
                    {
                        sizes.SetMarkRatio(ValleLia.Math.StringConvert.ToDouble(denominator), ratio);
                    }
                }
            }
            // The global fallbacks here equal the constructor's values.
            double autoGapPitch = 1.0;
            settings.GetValue("ElectricWireAutoGapPitch", ref autoGapPitch);
            this.electricWireAutoGapPitch = autoGapPitch;
            bool hiddenLineMarkVisible = false;

            settings.GetValue("WiringHiddenLineMarkVisible", ref hiddenLineMarkVisible);
            this.wiringHiddenLineMarkVisible = hiddenLineMarkVisible;

            double luminaireDistance = 1.0;
            settings.GetValue("HiddenLuminaireDistance", ref luminaireDistance);
            this.hiddenLuminaireDistance = luminaireDistance;
            double symbolDiameter = 1.5;
            settings.GetValue("ElectricWireSymbolDiameter", ref symbolDiameter);
            this.electricWireSymbolDiameter = symbolDiameter;
            double symbolLineLength = 5.5;
            settings.GetValue("ElectricWireSymbolLineLength", ref symbolLineLength);
            this.electricWireSymbolLineLength = symbolLineLength;
            double symbolArrowSize = 1.5;
            settings.GetValue("ElectricWireSymbolArrowSize", ref symbolArrowSize);
            this.electricWireSymbolArrowSize = symbolArrowSize;
            double symbolArrowAngle = 30.0;
            settings.GetValue("ElectricWireSymbolArrowAngle", ref symbolArrowAngle);
            this.electricWireSymbolArrowAngle = symbolArrowAngle;
            double heightChangeDiameter = 1.5;
            settings.GetValue("HeightChangeSymbolDiameter", ref heightChangeDiameter);
            this.heightChangeSymbolDiameter = heightChangeDiameter;

            // Same derivation of EndThlowMarkCircle as in Read.
            if (!types.Contains("EndThlowMarkCircle"))
            {
                WiringMarkSizes endThlowSizes = null;
                if (this.markSizes.TryGetValue("EndThlowMark", out endThlowSizes))
                {
                    WiringMarkSizes circleSizes = new WiringMarkSizes();
                    circleSizes.Copy(endThlowSizes);
                    this.markSizes["EndThlowMarkCircle"] = circleSizes;
                }
            }
            // Here the scale keys carry no key prefix, while Read adds key. With the empty key
            // that Read(Stream) passes, the two name the same keys.
            if (!types.Contains("ElectricWireAutoGap"))
            {
                WiringMarkSizes others = new WiringMarkSizes();
                string[] scaleKeys = new string[] { "10", "20", "30", "50", "60", "100", "200", "300", "400", "500", "600", "700" };
                double[] defaultScales = new double[] { 1.25, 1.25, 1.25, 1.25, 1.0, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8, 0.8 };
                for (int index = 0; index < scaleKeys.Length; index++)
                {
                    string scaleKey = scaleKeys[index];
                    // The default is assigned before GetValue, so a missing key keeps
                    // defaultScales[index]; the same 0.001 floor then applies.
                    double scale = defaultScales[index];
                    settings.GetValue("ElectricSymbolScales." + scaleKey, ref scale);
                    if (scale < 0.001)
                    {
                        scale = 1.0;
                    }
                    float scaleRatio = (float)scale;
                    if (scaleKey == "700")
                    {
                        others.SetMarkRatio(0.0, scaleRatio);
                    }
                    else
                    {
                        others.SetMarkRatio(ValleLia.Math.StringConvert.ToDouble(scaleKey), scaleRatio);
                    }
                }
                // The scales are built in a temporary entry and copied into a fresh one before it
                // is stored.
                WiringMarkSizes autoGapSizes = new WiringMarkSizes();
                autoGapSizes.Copy(others);
                this.markSizes["ElectricWireAutoGap"] = autoGapSizes;
            }
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string filename)
        {
            // FileMode.Create replaces the contents of any existing file. Any exception is
            // swallowed and reported as false, and by then the file may already have been emptied.
            bool saved = false;
            try
            {
                var stream = new FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                this.Write(stream);
                stream.Close();
                saved = true;
            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
            return saved;
        }

        public void Save(SettingsProvider settings, string key)
        {
            // Writes the same layout as Write(DictionaryWriter) using SetValue. Each key must
            // match Load's names exactly, because on a mismatch Load falls back to its defaults.
            settings.SetValue<int>(key + "MarkCount", this.markSizes.Count);
            int index = 0;
            foreach (string type in this.markSizes.Keys)
            {
                string markNumKey = key + "Mark" + index + ".";
                settings.SetValue(markNumKey + "Type", type);
                WiringMarkSizes sizes = this.markSizes[type];
                // The article types store the class fields; other types store their entry's three
                // sizes.
                if (type == "ArticleMark")
                {
                    settings.SetValue<float>(markNumKey + "Length", this.articleMarkLength);
                    settings.SetValue<float>(markNumKey + "LengthB", this.articleMarkLengthB);
                    settings.SetValue<float>(markNumKey + "Pitch1", this.articleMarkPitch1);
                    settings.SetValue<float>(markNumKey + "Pitch2", this.articleMarkPitch2);
                    settings.SetValue<float>(markNumKey + "Pitch3", this.articleMarkPitch3);

                    // 導線番号線の角度
                    settings.SetValue<double>(markNumKey + "Angle", this.articleMarkAngle);
                    settings.SetValue<double>(markNumKey + "AngleB", this.articleMarkAngleB);

                    settings.SetValue<float>(markNumKey + "EpWidth", this.articleMarkEpWidth);
                    settings.SetValue<float>(markNumKey + "EpHeight", this.articleMarkEpHeight);
                    settings.SetValue<float>(markNumKey + "EpInterval", this.articleMarkEpInterval);
                }
                else if (type == "ArticleMarkSubscript")
                {
                    settings.SetValue<double>(markNumKey + "TextSize", this.articleMarkSubscriptFontSize);
                    settings.SetValue<double>(markNumKey + "Magnification", this.articleMarkSubscriptFontMagnification);
                    settings.SetValue(markNumKey + "FamilyName", this.articleMarkSubscriptFontName);
                    settings.SetValue<double>(markNumKey + "LeftRightMargin", this.articleMarkSubscriptMarginX);
                    settings.SetValue<double>(markNumKey + "TopBottomMargin", this.articleMarkSubscriptMarginY);
                    settings.SetValue<double>(markNumKey + "Space", this.articleMarkSubscriptSpace);
                    settings.SetValue<double>(markNumKey + "LineSpace", this.articleMarkSubscriptLineSpace);
                    settings.SetValue<bool>(markNumKey + "Bold", this.articleMarkSubscriptBold);
                    settings.SetValue<bool>(markNumKey + "Italic", this.articleMarkSubscriptItalic);
                }
                else
                {
                    settings.SetValue<float>(markNumKey + "Length", sizes.Length);
                    settings.SetValue<float>(markNumKey + "Width", sizes.Width);
                    settings.SetValue<float>(markNumKey + "Diameter", sizes.Diameter);
                }
                // All twelve ratios are stored per type, with Other taken from denominator 0.0.
                string[] denominators = new string[] { "10", "20", "30", "50", "60", "100", "200", "300", "400", "500", "600", "Other" };
                for (int denominatorIndex = 0; denominatorIndex < denominators.Length; denominatorIndex++)
                {
                    string denominator = denominators[denominatorIndex];
                    string ratioKey = markNumKey + "Denominator" + denominator + ".";
                    float ratio;
                    if (denominator == "Other")
                    {
                        ratio = sizes.GetMarkRatio(0.0);
                    }
                    else
                    {
                        ratio = sizes.GetMarkRatio(ValleLia.Math.StringConvert.ToDouble(denominator));
                    }
                    settings.SetValue<float>(ratioKey + "Ratio", ratio);
                }
                index++;
            }
            // The globals use no key prefix, matching Load.
            settings.SetValue<double>("ElectricWireAutoGapPitch", this.electricWireAutoGapPitch);
            settings.SetValue<bool>("WiringHiddenLineMarkVisible", this.wiringHiddenLineMarkVisible);
            settings.SetValue<double>("HiddenLuminaireDistance", this.hiddenLuminaireDistance);
            settings.SetValue<double>("ElectricWireSymbolDiameter", this.electricWireSymbolDiameter);
            settings.SetValue<double>("ElectricWireSymbolLineLength", this.electricWireSymbolLineLength);
            settings.SetValue<double>("ElectricWireSymbolArrowSize", this.electricWireSymbolArrowSize);
            settings.SetValue<double>("ElectricWireSymbolArrowAngle", this.electricWireSymbolArrowAngle);
            settings.SetValue<double>("HeightChangeSymbolDiameter", this.heightChangeSymbolDiameter);
            GC.KeepAlive(this);
        }

        public void Copy(WiringMarkSetting source)
        {
            // Clears this table first, so types present here but absent from the source are
            // dropped. Each source entry is copied into a new WiringMarkSizes, so the two objects
            // do not share entry instances.
            this.markSizes.Clear();
            foreach (string str in source.markSizes.Keys)
            {
                WiringMarkSizes sizes = new WiringMarkSizes();
                sizes.Copy(source.markSizes[str]);
                this.markSizes[str] = sizes;
            }
            // All scalar settings are copied one by one. The font name reference is shared, and
            // strings cannot be changed in place.
            this.articleMarkSubscriptFontName = source.articleMarkSubscriptFontName;
            this.articleMarkSubscriptFontSize = source.articleMarkSubscriptFontSize;
            this.articleMarkSubscriptFontMagnification = source.articleMarkSubscriptFontMagnification;
            this.articleMarkSubscriptMarginX = source.articleMarkSubscriptMarginX;
            this.articleMarkSubscriptMarginY = source.articleMarkSubscriptMarginY;
            this.articleMarkSubscriptSpace = source.articleMarkSubscriptSpace;
            this.articleMarkSubscriptLineSpace = source.articleMarkSubscriptLineSpace;
            this.articleMarkSubscriptBold = source.articleMarkSubscriptBold;
            this.articleMarkSubscriptItalic = source.articleMarkSubscriptItalic;

            // 導線番号線の角度
            this.articleMarkAngle = source.articleMarkAngle;
            this.articleMarkAngleB = source.articleMarkAngleB;

            this.articleMarkLength = source.articleMarkLength;
            this.articleMarkLengthB = source.articleMarkLengthB;
            this.articleMarkPitch1 = source.articleMarkPitch1;
            this.articleMarkPitch2 = source.articleMarkPitch2;
            this.articleMarkPitch3 = source.articleMarkPitch3;
            this.articleMarkEpWidth = source.articleMarkEpWidth;
            this.articleMarkEpHeight = source.articleMarkEpHeight;
            this.articleMarkEpInterval = source.articleMarkEpInterval;
            this.electricWireAutoGapPitch = source.electricWireAutoGapPitch;
            this.wiringHiddenLineMarkVisible = source.wiringHiddenLineMarkVisible;
            this.hiddenLuminaireDistance = source.hiddenLuminaireDistance;
            this.electricWireSymbolDiameter = source.electricWireSymbolDiameter;
            this.electricWireSymbolLineLength = source.electricWireSymbolLineLength;
            this.electricWireSymbolArrowSize = source.electricWireSymbolArrowSize;
            this.electricWireSymbolArrowAngle = source.electricWireSymbolArrowAngle;
            this.heightChangeSymbolDiameter = source.heightChangeSymbolDiameter;
        }

        public WiringMarkSetting Clone()
        {
            // The constructor's default table is cleared at once and replaced by Copy, so the
            // clone has exactly this object's types and values.
            WiringMarkSetting setting = new WiringMarkSetting();
            setting.Copy(this);
            return setting;
        }
    }
}
