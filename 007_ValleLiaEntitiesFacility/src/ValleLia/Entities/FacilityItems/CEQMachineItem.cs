/*
 * Holds the data for building one machine equipment part: part and pattern numbers, port names
 * grouped as duct, pipe, electric and other, property and table strings, block number, scale per
 * axis, connections and light distribution data, and the UserPart entity created from it.
 */
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQMachineItem
    {
        // プロジェクトファイルに出力する情報
        public string PartsNo;
        public string PatternNo;

        /// <summary>
        /// 接続ポイントリスト
        /// </summary>
        public List<string> PortsDuct;

        /// <summary>
        /// 接続ポイントリスト
        /// </summary>
        public List<string> PortsPipe;

        /// <summary>
        /// 接続ポイントリスト
        /// </summary>
        public List<string> PortsElectric;

        /// <summary>
        /// Control, Andon, Siren, TempPipe, TempValve, PocketCTL
        /// </summary>
        public List<string> PortsEtc;

        public List<string> PropertyDatas;
        public List<string> TableDatas;
        public string BlockNo;

        /// <summary>
        /// Scale factors along each axis; they start at zero because the constructor does not set
        /// them.
        /// </summary>
        public double ScaleX;
        public double ScaleY;
        public double ScaleZ;

        public List<CEQConnectItem> ConnectItems;

        public LightDistributionData LightDistributionData;
        public string PsetLorvolinLpDataSource;

        /// <summary>
        /// 生成した機器設備
        /// </summary>
        public UserPart Entity;

        public PartsItem PartsItem;

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQMachineItem()
        {
            // Every list is created here, so callers can add to them at once; the entity, part
            // item and light distribution data stay null until assigned.
            PortsPipe = new List<string>();
            PortsDuct = new List<string>();
            PortsElectric = new List<string>();
            PortsEtc = new List<string>();
            PropertyDatas = new List<string>();
            TableDatas = new List<string>();
            ConnectItems = new List<CEQConnectItem>();
        }
    }
}
