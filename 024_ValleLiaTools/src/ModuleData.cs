/*
 * Defines the base for typed module data that can be cloned, copied, compared, and stored in a
 * dictionary under a key prefix. The static Write stores a DataType tag ahead of the subclass's
 * own fields. Create reads that tag to choose the subclass and then calls its Read, so writer and
 * reader must use the same prefix.
 */
using System;
namespace ValleLia.Tools
{
	/// <summary>モジュールのデータ基底クラス</summary>
	[Serializable]
	public abstract class ModuleData
 {
  /// <summary>モジュールデータの種類</summary>
		[Serializable]
		public enum DataTypes
		{
			/// <summary>無し</summary>
			None,
			/// <summary>パイプ</summary>
			Pipe,
		}

	 public ModuleData()
	 {
	 }

		#region プロパティ

		/// <summary>モジュールデータの種類</summary>
		public abstract DataTypes DataType
  {
   get;
  }
		#endregion

		/// <summary>複製する</summary>
		/// <returns>複製されたインスタンス</returns>
		public abstract ModuleData Clone();

		/// <summary>モジュールデータの複製を実行する</summary>
		/// <param name="moduleData">複製元データ</param>
		public abstract void Copy(ModuleData moduleData);

		/// <summary>指定されたデータの内容が現在のデータと同一であるか</summary>
		/// <param name="moduleData">比較対象</param>
		/// <returns>同一ならtrueを返す</returns>
		public abstract bool IsEqual(ModuleData moduleData);

		/// <summary>指定されたデータの内容が現在のデータと類似しているか</summary>
		/// <param name="moduleData">比較対象</param>
  /// <returns>類似しているならtrueを返す</returns>
		public abstract bool IsNear(ModuleData moduleData);

		#region データ辞書アクセス
		/// <summary>
		/// A null moduleData writes nothing, not even the DataType tag.
		/// </summary>
		public static void Write(DictionaryWriter writer, string key, ModuleData moduleData)
		{
			if (moduleData != null)
			{
				string subkey = "DataType";
				writer.WriteEnum(key + subkey, moduleData.DataType);
				moduleData.Write(writer, key);
			}
		}

		/// <summary>
		/// The tag is seeded with None. Only Pipe maps to a class, so any other tag returns null
		/// without reading further fields.
		/// </summary>
		public static ModuleData Create(DictionaryReader reader, string key)
		{
			var type = ModuleData.DataTypes.None;
			reader.ReadEnum(key + "DataType", ref type);

			ModuleData moduleData = null;
			if (type == ModuleData.DataTypes.Pipe)
			{
				moduleData = new PipeModuleData();
			}

			if (moduleData != null)
			{
				moduleData.Read(reader, key);
			}
			return moduleData;
		}

		/// <summary>辞書情報からデータを読み込む</summary>
		/// <param name="reader"></param>
		/// <param name="key">データのキー接頭語</param>
		public abstract void Read(DictionaryReader reader, string key);

		/// <summary>辞書情報にデータを書き込む</summary>
		/// <param name="writer"></param>
		/// <param name="key">データのキー接頭語</param>
		public abstract void Write(DictionaryWriter writer, string key);
		#endregion
	}
}
