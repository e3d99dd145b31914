using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
	/// <summary>
	/// Files read with the binary formatter give back what the program writes into them and
	/// refuse any other type.
	/// </summary>
	public class SerializedTypeAllowListTests
	{
		private static AggregateFiles CreateAggregateFiles()
		{
			AggregateFile file = new AggregateFile();
			file.FileName = "空調";
			file.PipeUnits["配管"] = "長さ ( m )";
			file.DuctUnits = new Dictionary<string, string> { { "ダクト", "長さ ( mm )" } };
			file.ElectricUnits = new Dictionary<string, string>();
			file.ElWireLengthType = AggregateFile.LengthType.Square;
			file.ElectricWireSepSetting = new Dictionary<string, AggregateFile.LengthType> { { "電灯", AggregateFile.LengthType.Shortest } };
			file.IsLengthCenterPipe = true;
			AggregateFileBunrui bunrui = new AggregateFileBunrui();
			bunrui.Title = "配管";
			bunrui.Purpose.Enqueue("配管|給水");
			bunrui.Bunrui.Key = "Pipe";
			bunrui.Bunrui.GroupsKeys.Add("Size");
			bunrui.Bunrui.AddGroup(new AggregateInfosGroup { Key = "Size", Name = "サイズ", Unit = "m" });
			bunrui.Bunrui.AddItem(new AggregateInfosItem { ItemType = AggregateInfosItem.ItemTypes.Data, Key = "Material" });
			bunrui.Add(new AggregateFileData { Key = "Material", Name = "材料", ValueRound = "1,000.1 (四捨五入)" });
			file.Add(bunrui);
			AggregateFiles files = new AggregateFiles();
			files.Add(file);
			return files;
		}

		/// <summary>
		/// An aggregate file saved by the program loads back with its units, wire settings and
		/// sheets.
		/// </summary>
		[Fact]
		public void SavedAggregateFileLoadsBack()
		{
			MemoryStream stream = new MemoryStream();
			CreateAggregateFiles().Save(stream);
			stream.Position = 0;

			AggregateFiles loaded = new AggregateFiles();
			loaded.Load(stream, new AggregateInfos());

			AggregateFile file = loaded[0];
			Assert.Equal("長さ ( mm )", file.DuctUnits["ダクト"]);
			Assert.Equal(AggregateFile.LengthType.Shortest, file.ElectricWireSepSetting["電灯"]);
			Assert.Equal("Size", file[0].Bunrui.GroupsKeys[0]);
			Assert.Equal(AggregateInfosItem.ItemTypes.Data, file[0].Bunrui[0].ItemType);
			Assert.Equal("材料", file[0].Data[0].Name);
			Assert.Equal("配管|給水", file[0].Purpose.Peek());
		}

		/// <summary>
		/// An aggregate file whose list is some other serialized type is refused.
		/// </summary>
		[Fact]
		public void AggregateFileHoldingAnotherTypeIsRefused()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write("Rebro AggregateFiles");
			writer.Write(0x0A011000u);
			writer.Flush();
			new BinaryFormatter().Serialize(stream, new SortedSet<string> { "a" });
			stream.Position = 0;

			Assert.Throws<SerializationException>(() => new AggregateFiles().Load(stream, new AggregateInfos()));
		}
	}
}
