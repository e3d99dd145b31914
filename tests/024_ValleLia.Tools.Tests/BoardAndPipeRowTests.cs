using System.IO;
using System.Xml;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
	/// <summary>
	/// Tool repairs: board management info saved under a key, the drawing note of a
	/// pipe exchange row, the text type of an Excel XML cell, the emergency lighting clauses and
	/// a U-bolt item that fails to load.
	/// </summary>
	public class BoardAndPipeRowTests
	{
		internal class Writer : DictionaryWriter
		{
			public void Save(BinaryWriter values, BinaryWriter buffer) { WriteValues(values); WriteBuffer(buffer); }
		}

		internal class Reader : DictionaryReader
		{
			public void Load(BinaryReader values, BinaryReader buffer) { ReadBuffer(buffer); ReadValues(values); }
		}

		/// <summary>
		/// Board management info written under a key, as an old drawing keeps it, is read back
		/// under the same key with its boards, the root board among them.
		/// </summary>
		[Fact]
		public void BoardManagementInfoWrittenUnderAKeyReadsBackItsBoards()
		{
			ElectricBoardManagementInfo saved = new ElectricBoardManagementInfo();
			saved.SetReferenceBoardTypeSetting(new ElectricBoardTypeSetting());
			uint id = saved.AddBoardItem("L-1");
			Writer writer = new Writer();
			saved.Write(writer, "BoardManagementInfo.");
			MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
			writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
			values.Position = buffer.Position = 0;
			Reader reader = new Reader();
			reader.Load(new BinaryReader(values), new BinaryReader(buffer));

			ElectricBoardManagementInfo opened = new ElectricBoardManagementInfo();
			opened.SetReferenceBoardTypeSetting(new ElectricBoardTypeSetting());
			opened.Read(reader, "BoardManagementInfo.");

			Assert.True(opened.ContainsBoardItem("L-1"));
			Assert.True(opened.ContainsBoardItem(id));
			Assert.NotNull(opened.RootBoardItem);
		}

		/// <summary>
		/// A pipe row of the exchange CSV with no options keeps the remarks in its last cell as
		/// the drawing note.
		/// </summary>
		[Fact]
		public void PipeRowWithoutOptionsKeepsItsDrawingNote()
		{
			ExchangeNameSetting setting = new ExchangeNameSetting();
			setting.Type = ExchangeNameSetting.SettingType.Pipe;

			setting.SetCSV(new string[] { "P001", "", "SGP", "SGP-白", "屋外" }, true);

			Assert.Equal("SGP", setting.Name);
			Assert.Equal("屋外", setting.DrawingNote);
			Assert.Empty(setting.Options);
		}

		/// <summary>
		/// A cell whose data carries ss:Type="String" is read as text, so "001" stays a string.
		/// </summary>
		[Fact]
		public void ExcelXmlCellOfStringTypeIsText()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml("<ss:Cell xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><ss:Data ss:Type=\"String\">001</ss:Data></ss:Cell>");
			ExcelXmlCell cell = new ExcelXmlCell();

			cell.Load(document.DocumentElement);

			Assert.Equal("001", cell.StringData);
			Assert.True(cell.IsString);
		}

		/// <summary>
		/// With B'1, A'1 and B1 items in the list, all three clauses come with A1.
		/// </summary>
		[Fact]
		public void ElectricLightShapeTypesHoldEveryClauseFound()
		{
			EmergencyLightingItemList list = new EmergencyLightingItemList();
			list.Add(new EmergencyLightingItem { No = "1", Type = "B'1", Height = 2.5f, Distance = 3.0 });
			list.Add(new EmergencyLightingItem { No = "2", Type = "A'1", Height = 2.5f, Distance = 4.0 });
			list.Add(new EmergencyLightingItem { No = "3", Type = "B1", Height = 2.5f, Distance = 5.0 });

			Assert.Equal(new[] { "A1", "B'1", "A'1", "B1" }, list.GetElectricLightShapeTypes());
		}

		/// <summary>
		/// A U-bolt item whose text has no folder separator is left out of its group, so a search
		/// for its size gets the next listed item.
		/// </summary>
		[Fact]
		public void UBoltGroupLeavesOutAnItemWithoutAFolder()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml("<Group SheetID=\"S\"><Item Size=\"20\" SizeType=\"A\">bad</Item><Item Size=\"25\" SizeType=\"A\">F\\I</Item></Group>");
			UBoltSizeGroup group = new UBoltSizeGroup(new UBoltSizeTable());

			Assert.True(group.Load(document.DocumentElement));
			Assert.Equal(25.0, group.Find(20.0, UBoltSizeType.A).Size);
		}
	}
}
