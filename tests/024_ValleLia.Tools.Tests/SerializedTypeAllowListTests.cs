/*
 * Round-trips data through the program's binary storage and checks that only expected types come
 * back. Aggregate files go through AggregateFiles.Save and Load on a single stream, while
 * dictionary objects go through a Writer and Reader pair over two streams. The pair is joined by
 * SaveAndLoad, which both dictionary tests share. Each refusal test builds a stream holding a type
 * the program does not write and expects SerializationException.
 */
using System.Collections.Generic;
using System.Drawing;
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
		private class Writer : DictionaryWriter
		{
			/// <summary>
			/// Writes the values stream first and then the buffer stream; Load below reads the same
			/// two streams in the reverse order.
			/// </summary>
			public void Save(BinaryWriter values, BinaryWriter buffer) { WriteValues(values); WriteBuffer(buffer); }
		}

		private class Reader : DictionaryReader
		{
			public void Load(BinaryReader values, BinaryReader buffer) { ReadBuffer(buffer); ReadValues(values); }
		}

		/// <summary>
		/// The BinaryWriters are left open so both MemoryStreams still hold the written bytes when
		/// the Reader takes them.
		/// </summary>
		private static Reader SaveAndLoad(Writer writer)
		{
			MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
			writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
			// Writing leaves each stream's position at its end, so both are rewound, or the reads
			// would find no data.
			values.Position = buffer.Position = 0;
			Reader reader = new Reader();
			reader.Load(new BinaryReader(values), new BinaryReader(buffer));
			return reader;
		}

		/// <summary>
		/// Builds one file with one sheet so that each kind of member the round trip checks holds a
		/// value: string dictionaries, an enum-valued dictionary, a queue, group keys, an item and
		/// a data entry.
		/// </summary>
		private static AggregateFiles CreateAggregateFiles()
		{
			AggregateFile file = new AggregateFile();
			file.FileName = "空調";
			file.PipeUnits["配管"] = "長さ ( m )";
			file.DuctUnits = new Dictionary<string, string> { { "ダクト", "長さ ( mm )" } };
			// An empty dictionary is saved alongside the filled ones, so an empty collection also
			// passes through Save and Load.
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

			// Every check reads a member set in CreateAggregateFiles, one each for the nested
			// dictionary, enum value, list, item type, data entry and queue.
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
			// The header string and version number come first so that Load gets past them and
			// reaches the formatter payload.
			writer.Write("Rebro AggregateFiles");
			writer.Write(0x0A011000u);
			writer.Flush();
			// A SortedSet of strings stands in place of the aggregate list, so Load meets a type
			// that CreateAggregateFiles never writes.
			new BinaryFormatter().Serialize(stream, new SortedSet<string> { "a" });
			stream.Position = 0;

			Assert.Throws<SerializationException>(() => new AggregateFiles().Load(stream, new AggregateInfos()));
		}
	
		/// <summary>
		/// Objects that drawings keep, a thumbnail bitmap and workbook bytes, read back.
		/// </summary>
		[Fact]
		public void DictionaryObjectsWrittenByTheProgramReadBack()
		{
			Writer writer = new Writer();
			// The Bitmap is 4 by 3 so the size read back at the end can show that the same image
			// returned.
			writer.WriteObject("Thumbnail", new Bitmap(4, 3));
			writer.WriteObject("WorkBook", new byte[] { 1, 2, 3 });
			Reader reader = SaveAndLoad(writer);

			object thumbnail = null, workBook = null;
			Assert.True(reader.ReadObject("Thumbnail", ref thumbnail));
			Assert.True(reader.ReadObject("WorkBook", ref workBook));
			Assert.Equal(new Size(4, 3), ((Bitmap)thumbnail).Size);
			Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])workBook);
		}

		/// <summary>
		/// A dictionary object of any other type is refused when the values are read.
		/// </summary>
		[Fact]
		public void DictionaryObjectOfAnotherTypeIsRefused()
		{
			Writer writer = new Writer();
			// FileInfo is a type that neither WriteObject call in the previous test uses, so it
			// stands for the foreign object.
			writer.WriteObject("Image", new FileInfo("a.txt"));

			Assert.Throws<SerializationException>(() => SaveAndLoad(writer));
		}
	}
}
