/*
 * Describes one hatch style as a set of parallel-line patterns, together with a pen width, a style
 * type and a pitch scale that rescales every pattern's spacing when it changes.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// ハッチングの種類１件分（HatchStyles が HatchStyle.xml から読み込む）。
    /// 平行線のパターン（角度とピッチ）を重ねて描く。
    /// </summary>
    [Serializable]
    public class HatchStyle
    {
        /// <summary>平行線１組のパターン</summary>
        [Serializable]
        public class Pattern
        {
            /// <summary>線の角度</summary>
            public float Angle;
            /// <summary>線の間隔</summary>
            public float Pitch;
        }

        /// <summary>名称</summary>
        public string Name;
        /// <summary>線幅</summary>
        public short PenWidth;
        /// <summary>種類</summary>
        public short StyleType;

        private List<Pattern> patterns = new List<Pattern>();
        private float pitch = 1;

        /// <summary>平行線のパターン</summary>
        public List<Pattern> Patterns
        {
            get { return patterns; }
        }

        /// <summary>
        /// ピッチの倍率（既定 1）。変えると各パターンの間隔も同じ比率で変わる。
        /// </summary>
        public float Pitch
        {
            get { return pitch; }
            set
            {
                // Zero, negative and unchanged values are ignored. For example, with pitch 1 and
                // pattern pitches 2 and 5, setting 2 gives scale 2 and spacings 4 and 10; setting
                // 1 again scales by 0.5 back to 2 and 5.
                if (value <= 0 || value == pitch) return;
                float scale = value / pitch;
                foreach (Pattern pattern in patterns)
                {
                    pattern.Pitch *= scale;
                }
                pitch = value;
            }
        }

        /// <summary>パターンも含めた複製</summary>
        public HatchStyle Clone()
        {
            HatchStyle clone = new HatchStyle();
            clone.Name = Name;
            clone.PenWidth = PenWidth;
            clone.StyleType = StyleType;
            // The pitch is copied as it is and new Pattern objects are made, so the clone's
            // spacings and scale change independently of the original's.
            clone.pitch = pitch;
            foreach (Pattern pattern in patterns)
            {
                clone.patterns.Add(new Pattern { Angle = pattern.Angle, Pitch = pattern.Pitch });
            }
            return clone;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
