/*
 * Holds the name and number texts of a pipe module, together with their formats and a NonAggregate
 * flag, and implements the ModuleData copy, comparison and dictionary storage for them. Its
 * DataType of Pipe is the tag ModuleData.Create matches to build this class before calling Read.
 */
using System;
namespace ValleLia.Tools
{
	/// <summary>パイプモジュールのデータ</summary>
	[Serializable]
	public class PipeModuleData : ModuleData
	{
		public string NameFormat;
		public string Name;

		public string NumberFormat;
		public string Number;

		public bool NonAggregate;

		public PipeModuleData()
		{
		}

		#region プロパティ

		/// <summary>モジュールデータの種類</summary>
		public override ModuleData.DataTypes DataType
  {
   get
   {
    var dataType = ModuleData.DataTypes.Pipe;
    return dataType;
   }
  }
		#endregion

		public override ModuleData Clone()
		{
			PipeModuleData target = new PipeModuleData();
			target.Copy(this);
			return target;
		}

		/// <summary>複製を実行する</summary>
		/// <param name="moduleData">複製元データ</param>
		public override void Copy(ModuleData moduleData)
		{
			// Copying from any ModuleData other than PipeModuleData leaves this instance
			// unchanged.
			if (moduleData is PipeModuleData data)
			{
				this.NameFormat = data.NameFormat;
				this.Name = data.Name;
				this.NumberFormat = data.NumberFormat;
				this.Number = data.Number;
				this.NonAggregate = data.NonAggregate;
			}
		}

		#region データ辞書アクセス
		/// <summary>
		/// Requires all five fields to match. Any argument that is not a PipeModuleData, including
		/// null, gives false.
		/// </summary>
		public override bool IsEqual(ModuleData moduleData)
		{
			if (!(moduleData is PipeModuleData data))
			{
				return false;
			}

			if (
				(this.NameFormat == data.NameFormat)
			 && (this.Name == data.Name)
			 && (this.NumberFormat == data.NumberFormat)
			 && (this.Number == data.Number)
			 && (this.NonAggregate == data.NonAggregate)
			)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Like IsEqual but ignores NameFormat and NumberFormat, so two pipes with the same name,
		/// number and flag are near even when their formats differ.
		/// </summary>
		public override bool IsNear(ModuleData moduleData)
		{
			if (!(moduleData is PipeModuleData data))
			{
				return false;
			}

			if (
				(this.Name == data.Name)
			 && (this.Number == data.Number)
			 && (this.NonAggregate == data.NonAggregate)
			)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Reads into the fields by ref under the same suffixes Write uses, so a prefix used for
		/// writing can be passed back unchanged.
		/// </summary>
		public override void Read(DictionaryReader reader, string key)
		{
			reader.ReadString(key + "NameFormat", ref this.NameFormat);
			reader.ReadString(key + "Name", ref this.Name);
			reader.ReadString(key + "NumberFormat", ref this.NumberFormat);
			reader.ReadString(key + "Number", ref this.Number);
			reader.ReadBoolean(key + "NonAggregate", ref this.NonAggregate);
		}

		public override void Write(DictionaryWriter writer, string key)
		{
			var nameFormat = this.NameFormat;
			writer.WriteString(key + "NameFormat", nameFormat);

			var nameText = this.Name;
			writer.WriteString(key + "Name", nameText);

			var numberFormat = this.NumberFormat;
			writer.WriteString(key + "NumberFormat", numberFormat);

			var numberText = this.Number;
			writer.WriteString(key + "Number", numberText);

			var nonAggregate = this.NonAggregate;
			writer.WriteBoolean(key + "NonAggregate", nonAggregate);
		}
		#endregion
	}
}
