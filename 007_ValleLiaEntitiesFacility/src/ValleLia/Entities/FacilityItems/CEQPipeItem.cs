/*
 * Holds pipe-specific values: maker, three size lists, weight, flow volume, refrigerant depth, a
 * drain size, a joint entity with its shared parameters, valve flag, pipe number and opening
 * points. Clone copies the maker, sizes, weight and flow volume.
 */
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Entities.Facility;
using ValleLia.Databases;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQPipeItem
    {
        public string Maker;

        // SPPパイプ用に３段になるサイズ配列
        public List<double> Size1;
        public List<double> Size2;
        public List<double> Size3;

        public double Weight;
        public double FlowVolume;

        /// <summary>
        /// 冷媒配管用の配管の深さ
        /// </summary>
        public double RefrigerantDepth;

        /// <summary>
        /// 台付き排水器用の提示寸法
        /// </summary>
        public double DrainHopperSizeD;

        /// <summary>
        /// 接続したＦＪＩＴのエンティティ
        /// </summary>
        public FacilityEntity EntityJoint;

        /// <summary>
        /// ＦＪＩＴ共用のパラメータ
        /// </summary>
        public List<string> Parameters;

        /// <summary>
        /// ＦＪＩＴ、エルボ＜排水系＞で使う弁入力の有無
        /// </summary>
        public string ValveFlag;

        /// <summary>
        /// スプリンクラー配管のみ使用
        /// </summary>
        public string PipeNo;

        /// <summary>
        /// ヘルパ結果の開口点
        /// </summary>
        public PointArray OpeningPoints;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQPipeItem()
        {
            // The size lists and Parameters are created here; OpeningPoints, EntityJoint and the
            // string fields stay null until assigned.
            Size1 = new List<double>();
            Size2 = new List<double>();
            Size3 = new List<double>();

            Parameters = new List<string>();
        }

        /// <summary>
        /// オブジェクトをコピーする。
        /// </summary>
        /// <returns></returns>
		public CEQPipeItem Clone()
        {
            // Fields other than those assigned below keep the constructor's values, so Parameters
            // starts empty in the copy.
            var newObject = new CEQPipeItem();

            newObject.Maker = this.Maker;

            // AddRange copies the double values into the copy's own lists, so later changes to one
            // item's sizes do not affect the other.
            newObject.Size1.AddRange(this.Size1);
            newObject.Size2.AddRange(this.Size2);
            newObject.Size3.AddRange(this.Size3);

            newObject.Weight = this.Weight;
            newObject.FlowVolume = this.FlowVolume;
            newObject.Maker = this.Maker;

            return newObject;
        }
    }
}
