/*
 * Holds one cover region on a pipe run: a point, an effective length, a parts ID, a direction mode
 * and a kind from CoverAreaType. Its fields are public and mirrored by properties, so
 * CoverAreaList reads and reassigns them directly. Comparisons use tolerances: points go through
 * IsNear and lengths through Calc.IsNearValue, and the parts ID is compared only after the length
 * matches. Read and Write use the same key suffixes, so data written under a prefix is restored by
 * reading with that same prefix.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.FacilityItems
{
    /// <summary>
    /// 防火区画・カバー区画クラス
    /// </summary>
    [Serializable]
    public class CoverArea
    {
        /// <summary>
        /// Each member has an explicit number, so reordering the members does not change their
        /// values.
        /// </summary>
        public enum CoverAreaType
        {
            SayaKan = 0,        //鞘管
            CeilingCap = 1,     //天井キャップ
            Fireproof = 2,      //防火区画
            UBpenet = 3,        //UB貫通処理
            PartitalCover = 4,  //部分被覆
            Blockout = 5,       //箱抜き
            Elbow = 6,          //エルボ
            Reducer = 7,        //レジューサ
        };

        /// <summary>
        /// CoverAreaList moves, rotates, scales, mirrors and projects entries by assigning this
        /// field directly.
        /// </summary>
        public Math.Point point;            //地点
        public double length;               //有効範囲
        public Tools.PartsID partsID;       //配管設備ID
        /// <summary>
        /// Rev and Reverse check only EqualUpper and EqualLower, and they treat any other value as
        /// described there.
        /// </summary>
        public VecterMode mode;             //収まる寸法の方向
        public CoverAreaType type;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="point">配設する地点</param>
        /// <param name="length">有効範囲</param>
        /// <param name="partsID">配管設備ID</param>
        /// <param name="mode">収まる寸法の方向</param>
        /// <param name="type">防火区画種別</param>
        public CoverArea(Math.Point point, double length, Tools.PartsID partsID, VecterMode mode, CoverAreaType type)
        {
            // partsID is kept as the same reference, so Clone and CoverAreaList.Copy share it with
            // their source.
            this.type = type;
            this.point = point;
            this.length = length;
            this.partsID = partsID;
            this.mode = mode;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CoverArea() { }

        /// <summary>
        /// The bool return is marshalled as a single byte for native callers. The other predicates
        /// below carry the same attribute.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsSayaKan() => type == CoverAreaType.SayaKan;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsCeilingCap() => type == CoverAreaType.CeilingCap;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsFireproof() => type == CoverAreaType.Fireproof;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsUBpenet() => type == CoverAreaType.UBpenet;

        /// <summary>
        /// プロパティ：設置地点
        /// </summary>
        public Math.Point Point
        {
            get => point;
            set => point = value;
        }

        /// <summary>
        /// プロパティ：有効範囲
        /// </summary>
        public double Length
        {
            get => length;
            set => length = value;
        }

        /// <summary>
        /// プロパティ：配管システムID
        /// </summary>
        public Tools.PartsID PartsID
        {
            get => partsID;
            set => partsID = value;
        }

        /// <summary>
        /// プロパティ：収まる寸法の方向
        /// </summary>
        public VecterMode Mode
        {
            get => mode;
            set => mode = value;
        }

        /// <summary>
        /// プロパティ：防火区画種別
        /// </summary>
        public CoverAreaType Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// パラメータが等しいかどうかを返す関数
        /// 引数１：地点
        /// 引数２：長さ
        /// 引数３：部材ID
        /// </summary>
        /// <param name="cover">比較対象</param>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsEqual(CoverArea cover)
        {
            // The point is checked first. After that, the length, parts ID, mode and type must all
            // match as well.
            if (this.point.IsNear(cover.point))
            {
                return IsEqual(cover.length, cover.partsID) && this.mode == cover.mode && this.type == cover.type;
            }
            return false;
        }

        /// <summary>
        /// パラメータが等しいかどうかを返す関数
        /// 引数１：長さ
        /// 引数２：部材ID
        /// </summary>
        /// <param name="length">比較パラメータ・長さ</param>
        /// <param name="partsID">比較パラメータ・部材ID</param>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsEqual(double length, Tools.PartsID partsID)
        {
            // If the lengths are not within tolerance, result is false and is returned before
            // partsID.IsEqual is called.
            bool result;
            result = Math.Calc.IsNearValue(this.length, length);
            return result ? this.partsID.IsEqual(partsID) : result;
        }

        /// <summary>
        /// 地点が等しいかどうかを返す関数
        /// </summary>
        /// <param name="point">比較パラメータ・地点</param>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsEqual(Math.Point point)
        {
            return this.point.IsNear(point);
        }

        /// <summary>
        /// 収まる寸法の方向の符号を返す関数
        /// </summary>
        public double Rev()
        {
            // EqualUpper gives 1.0. Every other mode, including EqualLower, gives -1.0.
            if (mode == VecterMode.EqualUpper) return 1.0;
            return -1.0;
        }

        /// <summary>
        /// EqualLower becomes EqualUpper. Any other mode, including EqualUpper, becomes EqualLower.
        /// </summary>
        public void Reverse()
        {
            if (mode == VecterMode.EqualLower)
            {
                mode = VecterMode.EqualUpper;
            }
            else mode = VecterMode.EqualLower;
        }

        /// <summary>
        /// Creates a new CoverArea, but the PartsID object is shared with the original.
        /// </summary>
        public CoverArea Clone() => new CoverArea(Point, Length, PartsID, Mode, type);

        /// <summary>
        /// Keys are the prefix plus a fixed suffix, so key "A." reads "A.P", "A.LEN", "A.MD",
        /// "A.Type" and then the three Parts keys. These suffixes must stay in step with Write.
        /// </summary>
        public void Read(Tools.DictionaryReader reader, string key)
        {
            reader.ReadPoint(key + "P", ref point);
            reader.ReadDouble(key + "LEN", ref length);
            reader.ReadEnum(key + "MD", ref mode);
            reader.ReadEnum(key + "Type", ref type);

            // The three ID strings are filled by ref into partsID's fields, so an object must
            // exist before they are read.
            if (partsID == null) partsID = new Tools.PartsID();
            reader.ReadString(key + "PartsSheetID", ref partsID.SheetID);
            reader.ReadString(key + "PartsFolderID", ref partsID.FolderID);
            reader.ReadString(key + "PartsItemID", ref partsID.ItemID);
        }

        public void Write(Tools.DictionaryWriter writer, string key)
        {
            writer.WritePoint(key + "P", point);
            writer.WriteDouble(key + "LEN", length);
            writer.WriteEnum(key + "MD", mode);
            writer.WriteEnum(key + "Type", type);
            // When partsID is null, empty strings are still written for all three keys. A later
            // Read therefore yields a PartsID holding empty strings rather than null.
            if (partsID == null)
            {
                writer.WriteString(key + "PartsSheetID", "");
                writer.WriteString(key + "PartsFolderID", "");
                writer.WriteString(key + "PartsItemID", "");
            }
            else
            {
                writer.WriteString(key + "PartsSheetID", partsID.SheetID);
                writer.WriteString(key + "PartsFolderID", partsID.FolderID);
                writer.WriteString(key + "PartsItemID", partsID.ItemID);
            }
        }

        /// <summary>
        /// When the parts ID is null, the text shows "nullptr" in its place instead of a full ID.
        /// </summary>
        public override string ToString()
        {
            if (PartsID == null)
            {
                return "ID : nullptr L = " + Length + "mm (" + Point + ")";
            }
            return "ID :" + (PartsID.FullID) + " L = " + (Length) + "mm (" + (Point) + ")";
        }
    };
}
