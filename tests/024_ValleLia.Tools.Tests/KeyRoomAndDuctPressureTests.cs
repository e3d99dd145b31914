using System.IO;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
	/// <summary>
	/// Tools repairs: mixed print settings with different keys, the room data taken
	/// out of a shortcut's sub-argument, a duct line's pressure with a changed length, an empty
	/// list added to a duct line without results, the purpose mark ratio of a store without it,
	/// and a cloned room aggregate edited apart from its source.
	/// </summary>
	public class KeyRoomAndDuctPressureTests
	{
		/// <summary>
		/// Joining two settings that do not hold the same keys keeps equal values and shows every
		/// other key, one-sided ones included, as mixed ("").
		/// </summary>
		[Fact]
		public void UnionKeyWithMarksKeysOfOneSideAsMixed()
		{
			var composite = new SettingsProvider();
			composite.SetValue("Pen", "1");
			composite.SetValue("Color", "red");
			var other = new SettingsProvider();
			other.SetValue("Pen", "1");
			other.SetValue("Scale", "2");

			composite.UnionKeyWith(other, false);

			Assert.Equal("1", composite["Pen"]);
			Assert.True(composite.ContainsKey("Color"));
			Assert.Equal("", composite["Color"]);
			Assert.True(composite.ContainsKey("Scale"));
			Assert.Equal("", composite["Scale"]);
		}

		/// <summary>
		/// Taking the room data out of a sub-argument keeps the entries after it.
		/// </summary>
		[Fact]
		public void RemovingRoomDataKeepsTheEntriesAfterIt()
		{
			Assert.Equal("a|b", ShortcutInfo.SetRoomData("a|RoomData,Floor,0|b", false, false, 0.0));
		}

		/// <summary>
		/// A duct line whose length the user changed gives its pressure from that length.
		/// </summary>
		[Fact]
		public void DuctPressureUsesTheOverwrittenLength()
		{
			var result = new StaticPressureResult();
			result.Length = 12.5;
			result.PressureLossUnit = 1.2;

			result.OverwriteLength(20.0);

			Assert.Equal(24.0, result.GetDuctPressure(), 6);
		}

		/// <summary>
		/// Adding an empty list of results to a line without results leaves it empty.
		/// </summary>
		[Fact]
		public void AddingNoResultsToAnEmptyDuctLineLeavesItEmpty()
		{
			var results = new StaticPressureResults();

			results.AddRange(new System.Collections.Generic.List<StaticPressureResult>());

			Assert.Equal(0, results.Count);
		}

		/// <summary>
		/// A store without the purpose mark magnification leaves the ratio at its 80 percent.
		/// </summary>
		[Fact]
		public void SingleLineSettingKeepsTheMarkRatioWhenTheStoreLacksIt()
		{
			BoardAndPipeRowTests.Writer writer = new BoardAndPipeRowTests.Writer();
			MemoryStream values = new MemoryStream(), buffer = new MemoryStream();
			writer.Save(new BinaryWriter(values), new BinaryWriter(buffer));
			values.Position = buffer.Position = 0;
			BoardAndPipeRowTests.Reader reader = new BoardAndPipeRowTests.Reader();
			reader.Load(new BinaryReader(values), new BinaryReader(buffer));

			var setting = new SingleLineSetting();
			setting.Read(reader, "");

			Assert.Equal(80.0, setting.PurposeMarkRatio, 6);
		}

		/// <summary>
		/// Equipment set for a room of a cloned aggregate stays out of the source's room.
		/// </summary>
		[Fact]
		public void EquipmentSetOnAClonedAggregateLeavesTheSourceRoomAlone()
		{
			var source = new RoomSpecificationAggregateValues();
			source.SetRoomValues("1F", "Office", new[] { "20" });
			source.Clone().SetEquipmentValues("1F", "Office", "FCU", new[] { "1" });

			int count = -1;
			Assert.True(source.TryGetEquipmentCount("1F", "Office", ref count));
			Assert.Equal(0, count);
		}
	}
}
