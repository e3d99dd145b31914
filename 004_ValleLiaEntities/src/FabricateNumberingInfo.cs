namespace ValleLia.Entities 
{
	using ValleLia.Tools;
	
	//--------------------------------------------------------------------------------	
	/// <summary>
	/// 製作・単品番号情報
	/// </summary>
	public class FabricateNumberingInfo
	{
		/// <summary>
		/// 部材略号
		/// </summary>
		public string UnitName;

		/// <summary>
		/// 部材番号
		/// </summary>
		public int UnitNumber;
	
		/// <summary>
		/// 製作略号
		/// </summary>
		public string FabricateName;

		/// <summary>
		/// 製作番号
		/// </summary>
		public int FabricateNumber;

		/// <summary>
		/// 単品略号
		/// </summary>
		public string IndividualName;
	
		/// <summary>
		/// 単品番号
		/// </summary>
		public int IndividualNumber;

		/// <summary>
		/// 部材情報区分
		/// </summary>
		/// <returns></returns>
		public bool ExistUnitNumbering()
		{
			// Numbering counts as present only when both the name is non-empty and the number is
			// non-zero. For example, ("A", 0) and ("", 5) both return false. The same rule applies
			// to the fabrication and piece pairs below.
			return (!string.IsNullOrEmpty(UnitName) && 0 != UnitNumber);
		}
				
		/// <summary>
		/// 製作情報区分
		/// </summary>
		/// <returns></returns>
		public bool ExistFabricateNumbering()
		{
			// Same rule as the part pair: a non-empty name and a non-zero number are both
			// required.
			return (!string.IsNullOrEmpty(FabricateName) && 0 != FabricateNumber);
		}
			
		
		/// <summary>
		/// 単品情報区分
		/// </summary>
		/// <returns></returns>
		public bool ExistIndividualNumbering()
		{
			// Same rule again. No Equals method compares the piece pair.
			return (!string.IsNullOrEmpty(IndividualName) && 0 != IndividualNumber);
		}

		/// <summary>
		/// 等しいかどうか（部材情報）
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool EqualsUnitNumbering(FabricateNumberingInfo value)
		{
			// This is not symmetric. It returns false whenever this side has no part numbering,
			// even if both sides are identical. The value must not be null.
			return (ExistUnitNumbering() && UnitName == value.UnitName && UnitNumber == value.UnitNumber);
		}
			
		/// <summary>
		/// 等しいかどうか（製作情報）
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool EqualsFabricateNumbering(FabricateNumberingInfo value)
		{
			// Same one-sided rule as EqualsUnitNumbering: this side must have fabrication
			// numbering for a match.
			return (ExistFabricateNumbering() && FabricateName == value.FabricateName && FabricateNumber == value.FabricateNumber);
		}
		
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="value"></param>
		public void Copy(FabricateNumberingInfo value)
		{
			// The value must not be null. A field added to this class must be added here too, or
			// Clone will silently drop it.
			UnitName = value.UnitName;
			UnitNumber = value.UnitNumber;
			FabricateName = value.FabricateName;
			FabricateNumber = value.FabricateNumber;
			IndividualName = value.IndividualName;
			IndividualNumber = value.IndividualNumber;
		}
		
		/// <summary>
		/// 複製
		/// </summary>
		/// <returns></returns>
		public FabricateNumberingInfo Clone()
		{
			// Clone relies entirely on Copy, so the two stay in step automatically.
			FabricateNumberingInfo info = new FabricateNumberingInfo();
			info.Copy(this);
			return info;
		}

		/// <summary>
		/// 読込み
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="key"></param>
		public void Read(DictionaryReader reader, string key)
		{
			// Each field is stored under the caller's key prefix. For example, key "Pipe." reads
			// "Pipe.UnitName" and "Pipe.UnitNumber". The names must match Write exactly.
			reader.ReadString(key + "UnitName", ref UnitName);
			reader.ReadInt32(key + "UnitNumber", ref UnitNumber);
			reader.ReadString(key + "FabricateName", ref FabricateName);
			reader.ReadInt32(key + "FabricateNumber", ref FabricateNumber);
			reader.ReadString(key + "IndividualName", ref IndividualName);
			reader.ReadInt32(key + "IndividualNumber", ref IndividualNumber);
		}
		
		/// <summary>
		/// 書出し
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="key"></param>
		public void Write(DictionaryWriter writer, string key)
		{
			// Key names must stay identical to those in Read, or saved numbering will not load
			// back.
			writer.WriteString(key + "UnitName", UnitName);
			writer.WriteInt32(key + "UnitNumber", UnitNumber);
			writer.WriteString(key + "FabricateName", FabricateName);
			writer.WriteInt32(key + "FabricateNumber", FabricateNumber);
			writer.WriteString(key + "IndividualName", IndividualName);
			writer.WriteInt32(key + "IndividualNumber", IndividualNumber);
		}
	}

	//--------------------------------------------------------------------------------	
	/// <summary>
	/// IFCExportインスタンス化保温設定クラス
	/// </summary>
	public class IFCExportInsulationSetting
	{
		/// <summary>
		/// 図面種類
		/// </summary>
		public DrawingTypes DrawingType;

		/// <summary>
		/// 図面番類　列挙体
		/// </summary>
		public enum DrawingTypes
		{
			/// <summary>
			/// なし
			/// </summary>
			None,

			/// <summary>
			/// インスタンス化時に保温に移行
			/// </summary>
			ReplaceDiameter,

			/// <summary>
			/// IFCタイプ変更
			/// </summary>
			CreateIfcType
		}
	}
}
