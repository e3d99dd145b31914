/*
 * Records where picture entities sit on worksheets. Each DataLinkPictureInfo pairs a picture
 * entity ID with a cell address and the layer, layout and viewport it was saved under.
 * DataLinkPictureInfos is a list of these that may hold duplicates, and DataLinkPictureDictionary
 * groups such lists by worksheet name.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 帳票データリンクのピクチャエンティティ情報クラス
    /// </summary>
    public class DataLinkPictureInfo
    {
        /// <summary>
        /// ピクチャエンティティID
        /// </summary>
        public uint PictEntityID;
        /// <summary>
        /// 帳票ワークシートに埋め込まれた図形のセル座標情報
        /// </summary>
        public DataLinkCellAddress Address;
        /// <summary>
        /// 保存レイヤID
        /// </summary>
        public uint LayerID;
        /// <summary>
        /// 保存レイアウトID
        /// </summary>
        public uint LayoutID;
        /// <summary>
        /// 保存ビューポート名
        /// </summary>
        public string ViewportName;
    }

    /// <summary>
    /// 重複の可能性のあるデータリンクのピクチャエンティティ情報を格納する
    /// </summary>
    public class DataLinkPictureInfos : List<DataLinkPictureInfo>
    {
        /// <summary>
        /// Scans the list in order and returns the first entry whose Address equals the argument
        /// under the == operator of DataLinkCellAddress. A later duplicate at the same address is
        /// never returned, and null means no entry matched.
        /// </summary>
        public DataLinkPictureInfo Find(DataLinkCellAddress Address)
        {
            foreach (DataLinkPictureInfo info in this)
            {
                if (info.Address == Address)
                {
                    return info;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 帳票ワークシート名をキーにしてピクチャエンティティ情報を管理する
    /// </summary>
    public class DataLinkPictureDictionary : Dictionary<String, DataLinkPictureInfos>
    {
        /// <summary>
        /// Builds a new flat list by appending each sheet's list in dictionary order. The entries
        /// are the same objects as in the sheet lists, not copies, and duplicates within or across
        /// sheets are kept.
        /// </summary>
        public DataLinkPictureInfos GetAllPictureInfos()
        {
            DataLinkPictureInfos result = new DataLinkPictureInfos();
            foreach (DataLinkPictureInfos infos in this.Values)
            {
                result.AddRange(infos);
            }
            return result;
        }
    }
}
