using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ValleLia.Tools
{
	/// <summary>
	/// ゾーンのプロパティ内容
	/// </summary>
	[Serializable()]
	public class ZoneProperties : Dictionary<string, string>
	{
		/// <summary>
		/// コンストラクタ
		/// void
		/// </summary>
		/// <param name="info">シリアライズ情報</param>
		/// <param name="context">コンテキスト</param>
		protected ZoneProperties(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// void
		/// </summary>
		public ZoneProperties()
		{
		}

		/// <summary>
		/// 複製
		/// void
		/// </summary>
		/// <param name="source">複製元</param>
		public void Copy(ZoneProperties source)
		{
			this.Clear();
			foreach(var key in source.Keys)
			{
				this[key] = source[key];
			}
		}

		/// <summary>
		/// 複製
		/// </summary>
		public ZoneProperties Clone()
		{
			var value = new ZoneProperties();
			value.Copy(this);
			return value;
		}

		/// <summary>
		/// 読込
		/// void
		/// </summary>
		/// <param name="reader">ディクショナリー読込ツール</param>
		/// <param name="key">キー</param>
		public void Read(DictionaryReader reader, string key)
		{
			// Entries are stored under key + "Count", key + "Key." + n and key + "Value." + n. For
			// key "Zone" these are "ZoneCount", "ZoneKey.0" and "ZoneValue.0". Read and Write must
			// keep these names in step.
			string string0 = null;
			string string1 = null;

			this.Clear();

			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			int n = 0;
			if(0 < count)
			{
				do
				{
					string0 = null;
					string1 = null;
					reader.ReadString(key + "Key." + n, ref string0);
					reader.ReadString(key + "Value." + n, ref string1);

					// Assigns through the indexer, so a repeated key overwrites the earlier value
					// instead of throwing.
					this[string0] = string1;
					n++;
				}
				while(n < count);
			}
		}

		/// <summary>
		/// 書込
		/// void
		/// </summary>
		/// <param name="writer">ディクショナリー書込ツール</param>
		/// <param name="key">キー</param>
		public void Write(DictionaryWriter writer, string key)
		{
			int count = 0;
			foreach(var zoneKey in this.Keys)
			{
				writer.WriteString(key + "Key." + count, zoneKey);
				string value = "Value.";
				writer.WriteString(key + value + count, this[zoneKey]);
				count++;
			}
			// The count is written after the entries and equals the number of keys written.
			writer.WriteInt32(key + "Count", count);
		}
	}
}
