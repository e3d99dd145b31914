/*
 * Holds the drawing settings of one layer: pen colour, width and pattern for the double and single
 * pen, display colour, purpose and material IDs, category, group names and source file. Layer also
 * derives display strings from these fields: a full path, a group name with a fallback, a name
 * tagged with its file, and a division label. Two static helpers turn a category or a division
 * label into small integer codes. The comparer uses these codes to sort layers. Copy moves every
 * field from another layer, giving this layer its own group dictionary.
 */
using Collections = System.Collections.Generic;
using ValleLia.Tools;
using System;

namespace ValleLia.Drawing
{
    public class Layer
    {
		#region fields

		/// <summary>作画色デフォルト</summary>
		public const short DefaultPenColor = 7;

		/// <summary>線幅デフォルト</summary>
		public const short DefaultPenWidth = 1;

		/// <summary>線種デフォルト</summary>
		public const short DefaultPenPattern = 1;

		/// <summary>レイヤーID</summary>
		public uint ID;

		/// <summary>レイヤー名</summary>
		public string Name;

		/// <summary>色</summary>
		public short PenColor;

		/// <summary>太さ(複線時の太さ)</summary>
		public short PenWidth;

		/// <summary>線種(複線時の線種)</summary>
		public short PenPattern;

		/// <summary>CG色(表示色)</summary>
		public uint CGColor;

		/// <summary>用途ID</summary>
		public uint PurposeID;

		/// <summary>材料ID</summary>
		public uint PartsSubSetID;

		/// <summary>単線有効</summary>
		public bool EnabledSinglePen;

		/// <summary>単線時の太さ</summary>
		public short SinglePenWidth;

		/// <summary>単線時の線種</summary>
		public short SinglePenPattern;

		/// <summary>カテゴリ</summary>
		public Layer.LayerCategory Category;

		/// <summary>詳細分類</summary>
		public Collections.Dictionary<string, string> GroupNames;

		/// <summary>ファイル名</summary>
		public string Filename;

		/// <summary>Point要素を見るかどうか</summary>
		public bool SearchPoint;

		/// <summary>レイアウト作成時に非表示にする</summary>
		public bool HideOfCreateLayout;

		/// <summary>探索中に非探索色を使うかどうか</summary>
		public bool UseNotSearchColor;

		/// <summary>非探索色</summary>
		public short NotSearchColor;
        #endregion

        /// <summary>
        /// 区分
        /// </summary>
        public enum LayerCategory
        {
            /// <summary>汎用</summary>
            General = 0,
            /// <summary>建築系</summary>
            Architecture = 1,
            /// <summary>附属施設系および設備関連</summary>
            Facility = 2,
            /// <summary>
            /// Members from here on have no code of their own in GetCategoryNo, so CategoryNo is -1
            /// for each of them, the same as for None.
            /// </summary>
            None = 3,
            DX = 4,
            Archi = 5,
            Architectural = 6,
            Building = 7,
            Common = 8,
            Components = 9,
            Default = 10,
            Edit = 11,
            Electric = 12,
            FacilityLayer = 13,
            Facilization = 14,
            File = 15,
            Furniture = 16,
            Group = 17,
            Infra = 18,
            Internet = 19,
            Key = 20,
            Line = 21,
            MachineInfomation = 22,
            Mechanical = 23,
            MechanicalEquipment = 24,
            Model = 25,
            Normal = 26,
            Parts = 27,
            PipeAndDuct = 28,
            Plan = 29,
            Purpose = 30,
            PurposeType = 31,
            Sheet = 32,
            Standard = 33,
            Structure = 34,
            Unclassified = 35,
            Unknown = 36,
            UsePurpose = 37,
            UserDef = 38,
            Wiring = 39,
            ZoneWhole = 40,
            normal = 41,
            建築 = 42,
            Basic = 43,
            addin = 44,
        };

        #region constructor
        /// <summary>
        /// デフォルトのコンストラクター
        /// </summary>
        public Layer()
		{
            // Created here so that GroupName and Copy can read and write it without a null check;
            // both assume it is never reassigned to null.
            GroupNames = new Collections::Dictionary<string, string>();
        }
		#endregion

		#region properties
		/// <summary>
		/// フルパス
		/// </summary>
		public string FullName
		{
			// Joins the file name and the layer name with a backslash, e.g. Filename "plan" and
			// Name "A1" give "plan\A1"; a null Filename is treated as empty by string
			// concatenation, giving "\A1".
			get
			{
				string name = this.Name;
				string fileName = Filename + "\\" + name;
				GC.KeepAlive(this);
				return fileName;
			}
		}

        /// <summary>
        /// グループ名
        /// </summary>
        public string GroupName
        {
            // Only the "グループ" entry of GroupNames is read; a missing key and a null or empty value
            // both return the same fallback text, so callers never see null here.
            get
            {
                if(!GroupNames.ContainsKey("グループ"))
                {
					GC.KeepAlive(this);
					return "グループ未設定";
                }
                if (string.IsNullOrEmpty(GroupNames["グループ"]))
                {
					GC.KeepAlive(this);
					return "グループ未設定";
                }
                var ret = GroupNames["グループ"];
				GC.KeepAlive(this);
				return ret;
            }
            set
            {
                // The indexer adds the key when absent and overwrites it otherwise; storing null
                // or "" makes the getter return the fallback again.
                GroupNames["グループ"] = value;
				GC.KeepAlive(this);
			}
        }

        /// <summary>
        /// カテゴリ(分類)
        /// </summary>
        public int CategoryNo
        {
            get
            {
                // Only General, Architecture and Facility give 0, 1 or 2; every other category
                // gives -1, which sorts before them.
                int ret = GetCategoryNo(this.Category);
				GC.KeepAlive(this);
				return ret;
			}
        }

        /// <summary>
        /// ファイル名の付いたレイヤー名
        /// </summary>
        public string LayerNameWithFileName
        {
            get
            {
                // Without a file name the bare layer name is returned; otherwise the file name
                // follows in parentheses, e.g. Name "A1" and Filename "plan" give "A1(plan)".
                if(string.IsNullOrEmpty(this.Filename))
                {
					GC.KeepAlive(this);
					return this.Name;
                }
                var filepart = Filename;
                var sub1 = "(";
                var sub2 = ")";
                var ret = this.Name + sub1 + filepart + sub2;
				GC.KeepAlive(this);
				return ret;
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// レイヤーの内容をコピーします。
        /// </summary>
        /// <param name="sourceEntity">コピー元レイヤー</param>
        public void Copy(Layer sourceEntity)
        {
            // EnabledSinglePen is copied along with the other single-pen fields.
            this.ID = sourceEntity.ID;
            this.Name = sourceEntity.Name;
            this.PenColor = sourceEntity.PenColor;
            this.PenWidth = sourceEntity.PenWidth;
            this.PenPattern = sourceEntity.PenPattern;
            this.CGColor = sourceEntity.CGColor;
            this.PurposeID = sourceEntity.PurposeID;
            this.PartsSubSetID = sourceEntity.PartsSubSetID;
            this.EnabledSinglePen = sourceEntity.EnabledSinglePen;
            this.SinglePenWidth = sourceEntity.SinglePenWidth;
            this.SinglePenPattern = sourceEntity.SinglePenPattern;
            this.Category = sourceEntity.Category;
            // The target's own dictionary is cleared and refilled entry by entry, so the two
            // layers do not share one dictionary afterwards; a null sourceEntity throws before any
            // field is changed.
            this.GroupNames.Clear();
            foreach (var key in sourceEntity.GroupNames.Keys)
            {
                this.GroupNames[key] = sourceEntity.GroupNames[key];
            }
            this.Filename = sourceEntity.Filename;
            this.SearchPoint = sourceEntity.SearchPoint;
            this.HideOfCreateLayout = sourceEntity.HideOfCreateLayout;
            this.UseNotSearchColor = sourceEntity.UseNotSearchColor;
            this.NotSearchColor = sourceEntity.NotSearchColor;
        }
        #endregion
        #region public static method
        /// <summary>
        /// 区分コードを整数コードに変換します。
        /// </summary>
        /// <param name="division">区分コード</param>
        /// <returns>整数コード</returns>
        public static int GetDivisionNo(string division)
        {
            // Exact string matches map eight labels to 0 to 7; any other text, including null,
            // gives -1. The labels "汎用" and "建築" are the same strings that GetDivision returns as
            // fallbacks, so they map to 0 and 1.
            if (division == "汎用")
                return 0;
            else if (division == "建築")
                return 1;
            else if (division == "空調－配管")
                return 2;
            else if (division == "空調－ダクト")
                return 3;
            else if (division == "衛生－給排水")
                return 4;
            else if (division == "衛生－消火")
                return 5;
            else if (division == "衛生－ガス")
                return 6;
            else if (division == "電気")
                return 7;
            else
                return -1;
        }
        /// <summary>
        /// カテゴリ(分類)コードを整数コードに変換します。
        /// </summary>
        /// <param name="category">カテゴリ(分類)</param>
        /// <returns>整数コード</returns>
        public static int GetCategoryNo(LayerCategory category)
        {
            // Compared one value at a time; adding a category that needs its own code means adding
            // a branch here, because CategoryNo and the comparer's "分類" key both go through this
            // method.
            if (category == LayerCategory.General)
                return 0;
            else if (category == LayerCategory.Architecture)
                return 1;
            else if (category == LayerCategory.Facility)
                return 2;
            else
                return -1;
        }
        /// <summary>
        /// 用途の表示名を取得する
        /// </summary>
        /// <param name="divisionDic">表示名のディクショナリ</param>
        /// <returns>表示名</returns>
        public string GetDivision(Collections::Dictionary<uint,string> divisionDic)
        {
            // A PurposeID of 0 counts as no purpose and skips the lookup; a null dictionary or a
            // missing ID also falls through to the category-based label.
            var pid = this.PurposeID;
            if (pid != 0 && divisionDic != null && divisionDic.ContainsKey(pid))
            {
                var ret = divisionDic[PurposeID];
				GC.KeepAlive(this);
				return ret;
            }
            // The category is checked only after the purpose lookup fails, so a layer with a known
            // purpose gets the dictionary label even when its category is Architecture.
            if(Category == LayerCategory.Architecture)
            {
				GC.KeepAlive(this);
				return "建築";
            }
			GC.KeepAlive(this);
			return "汎用";
        }
        #endregion
    }
}
