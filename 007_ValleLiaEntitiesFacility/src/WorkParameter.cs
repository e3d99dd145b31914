/*
 * Carries working state through calculations: stacks of path strings, shape types, angles and
 * sizes, two settings providers, and values for recursive placement such as a layer ID, a base
 * floor name, chained items and flow figures. The constructor gives each stack a new empty
 * instance, and the fields it does not set keep their defaults of zero, false or null.
 */
using System;
using System.Collections.Generic;

using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 計算等で使用するパラメーター
    /// 新規追加する場合は、CopyValueをオーバーライドしてコピー処理を行うこと。
    /// </summary>
    public class WorkParameter
    {
        #region メンバー変数
        public Stack<String> Path;
        public Stack<String> FullPath;
        public Stack<String> ShapeType;     // 裏でアングル作ってるかどうか検査できるように
        public Stack<Double> Angle;
        public Stack<Size> Size;
        public SettingsProvider DuctParameter;
        public SettingsProvider BendRouteParameter;
        /// <summary>
        /// 再帰配置使用。
        /// </summary>
        public UInt32 LayerID;

        /// <summary>
        /// 再帰配置時にベースになるフロアーの名前を保管。
        /// </summary>
        public String BaseFloorName;

        /// <summary>
        /// 再帰配置をダクトレーの様に1本の線として管理されるもの
        /// </summary>
        public ChainedItems ChainedItems;

        /// <summary>
        /// 再帰配置をダクトレーの様に1本の線として管理する場合垂直配管の吹出風量または、流入風量
        /// 及び下からの累計風量。
        /// </summary>
        public double FlowVolume;
        /// <summary>
        /// 水配管・マンホール・ダクト配管・円穴外表面積合計⊿S
        /// </summary>
        public double AirVolume;

        public bool IsSingle;

        /// <summary>
        /// 円穴配置に使用される保温厚（マンホールからの繁栄で使用）
        /// </summary>
        public double InsulationThickness;
        #endregion

        #region コンストラクタ
        public WorkParameter()
        {
            Path = new Stack<String>();
            FullPath = new Stack<String>();
            ShapeType = new Stack<String>();
            Angle = new Stack<Double>();
            Size = new Stack<Size>();
            DuctParameter = new SettingsProvider();
            // Unlike DuctParameter and ChainedItems, this starts as null, so it must be assigned
            // before it is read.
            BendRouteParameter = null;
            ChainedItems = new ChainedItems();
        }
        #endregion
    }
}
