/*
 * Describes one placed facility part: system and purpose identifiers, placement vectors and
 * origin, up to four connections, the chosen part, builder and purpose data, plus values computed
 * for placement and optional box, cell and sprinkler details. PartsID derives an identifier from
 * Parts on demand. Clone copies the system, orientation, base point, purpose code and insulation
 * values into a new item.
 */
using System.Collections.Generic;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.Facility;

namespace ValleLia.Entities.FacilityItems
{
    public class CEQFacilityItem
    {
        public string SystemName;
        public string SystemNo;

        /// <summary>
        /// 単管配置の分岐合流しきい値が付いている図形かどうか
        /// </summary>
        public bool IsSingle;

        /// <summary>
        /// 横ベクトル
        /// </summary>
        public Point MajorVector;

        /// <summary>
        /// 縦ベクトル
        /// </summary>
        public Point MinorVector;

        /// <summary>
        /// 法線ベクトル
        /// </summary>
        public Point NormalVector;

        /// <summary>
        /// 原点
        /// </summary>
        public Point BasePoint;

        /// <summary>
        /// ビルダーで設定された原点が空点かどうか
        /// </summary>
        public bool IsBasePointEmpty;

        /// <summary>
        /// 用途コード
        /// </summary>
        public string PurposeCode;

        /// <summary>
        /// 用途名
        /// </summary>
        public string PurposeName;

        // プロジェクトファイルに出力する接続情報
        public CEQConnectItem[] ConnectItems;								//　配管接続情報
        public ContainerNode Node;											// パーツコンテナ
        public CEQParts Parts;												// 設定されたパーツ
        public PartsSubSet PartsSubSet;										// 設定されたビルダー
        public Purpose Purpose;												// 使用された用途データ

		// 計算した結果の値
        public Point NodeBasePoint;											// 配置で使う移動原点
        public PointRArray FlexiblePoints;									// フレキシブル移動点

        public CEQBoxItem Box;
        public CEQCellItem Cell;
        public CEQSprinklerItem Sprinkler;

		// 一部の配管コードで使われる情報
		public double InsulationThickness;

		// ベンド図形の場合の接続情報
		public List<CEQConnectItem> ConnectBumpItems;

		/// <summary>
		/// パーツＩＤ
		/// </summary>
		public PartsID PartsID
		{
            get
            {
				// Starts from a default PartsID so the getter returns a value, not null, when
				// Parts is null or its PartsID string is null or empty; only a non-empty string is
				// passed to the PartsID constructor.
				PartsID id = new PartsID();
				var pts = this.Parts;
				if (pts != null)
                {
					if(!string.IsNullOrEmpty(pts.PartsID))
                    {
						id = new PartsID(this.Parts.PartsID);
					}
				}
				return id;
			}
		}

        /// <summary>
        /// オブジェクトを初期化する。
        /// </summary>
        /// <returns></returns>
		public CEQFacilityItem()
        {
            // Creates a four-slot array whose slots stay null until connections are assigned.
            this.ConnectItems = new CEQConnectItem[4];
        }

        /// <summary>
        /// オブジェクトをコピーする。
        /// </summary>
        /// <returns></returns>
        public CEQFacilityItem Clone()
        {
            // Only the fields listed below are carried over; connections, node, parts and computed
            // values start as the constructor leaves them, so ConnectItems is a fresh array of
            // four null slots.
            var newObject = new CEQFacilityItem();

            newObject.SystemName = this.SystemName;
            newObject.SystemNo = this.SystemNo;
            newObject.IsSingle = this.IsSingle;
            newObject.MajorVector = this.MajorVector;
            newObject.MinorVector = this.MinorVector;
            newObject.NormalVector = this.NormalVector;
            newObject.BasePoint = this.BasePoint;
            newObject.PurposeCode = this.PurposeCode;
            newObject.InsulationThickness = this.InsulationThickness;

            return newObject;
        }
    }
}
