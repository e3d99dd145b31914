using System.Collections.Generic;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tools.Tests
{
    /// <summary>
    /// Tools repairs: burring heights kept over a save, sheet names counted past
    /// 999, a mark group added after an empty load, key groups with no keys, a
    /// joint's custom data kept over a save, and a support insert's size order.
    /// </summary>
    public class ToolSettingsTests
    {
        /// <summary>
        /// Stainless burring heights saved to the settings come back on load, as the steel ones do.
        /// </summary>
        [Fact]
        public void BurringSettingsKeepStainlessHeightsOverSaveAndLoad()
        {
            var saved = new BurringSettings();
            saved.set_SteelBurringHeight(50.0, 10.0);
            saved[50.0] = 12.0;
            var settings = new SettingsProvider();
            saved.Save(settings);

            var loaded = new BurringSettings();
            loaded.Load(settings);

            Assert.Equal(10.0, loaded.get_SteelBurringHeight(50.0));
            Assert.Equal(12.0, loaded[50.0]);
        }

        /// <summary>
        /// A sheet named with a year in brackets gets the next number as its copy's name.
        /// </summary>
        [Fact]
        public void SheetnameManagerCountsOnFromAYearInBrackets()
        {
            using (var manager = new DataLinkSheetnameManager("集計(2024)"))
            {
                var used = new ValleLia.Tools.StringCollection();
                used.Add("集計(2024)");

                Assert.Equal("集計(2025)", manager.GenerateSheetname(used));
            }
        }

        /// <summary>
        /// Settings that hold no mark groups load as an empty list, and a group can still be added.
        /// </summary>
        [Fact]
        public void ArticleMarkSettingAddsAGroupAfterLoadingSettingsWithoutGroups()
        {
            var setting = new ArticleMarkSetting();
            Assert.True(setting.Load(new SettingsProvider()));

            uint id = setting.AddGroup("照明");

            Assert.Equal(1, setting.Groups.Count);
            Assert.Equal("照明", setting.Groups[id].Name);
        }

        /// <summary>
        /// Entities added under an empty key list join one group and are found there.
        /// </summary>
        [Fact]
        public void KeyCategorizeAddsToTheGroupWithNoKeys()
        {
            var categorize = new DataLinkKeyCategorize();
            var keys = new List<string>();
            categorize.Add(keys, 1u, 10u, new List<bool>());
            categorize.Add(keys, 1u, 11u, new List<bool>());

            Assert.Equal(1, categorize.Count);
            Assert.True(categorize.ContainsEntity(keys, 1u, 11u));
        }

        /// <summary>
        /// A joint definition's custom data saved to the settings comes back on load.
        /// </summary>
        [Fact]
        public void JointInfoKeepsCustomDataOverSaveAndLoad()
        {
            var saved = new PartsSubSetJointInfo { Name = "エルボ", CustomData = new SettingsProvider() };
            saved.CustomData.SetValue("定尺長さ", "4000");
            var settings = new SettingsProvider();
            saved.Save("Joint0", settings);

            var loaded = new PartsSubSetJointInfo();
            loaded.Load("Joint0", settings);

            Assert.Equal("4000", loaded.CustomData.get_String("定尺長さ"));
            Assert.True(saved.IsEqualsForObjectCompare(loaded));
        }

        /// <summary>
        /// A table insert smaller in count and size than the support's insert is a positive match,
        /// as a smaller table section is for the steel kinds.
        /// </summary>
        [Fact]
        public void SmallerTableInsertIsAPositiveMatchForALargerSupportInsert()
        {
            var insert = new SupportSelectionPartsMaterialSteelOfInsertInfo(null) { Count = 2, Type = "SteelOfInsert", Size = 12 };
            var values = new List<SupportSelectionParameter> {
                new SupportSelectionParameter("IsAnchorBolt", false), new SupportSelectionParameter("Count", 4),
                new SupportSelectionParameter("Type", "SteelOfInsert"), new SupportSelectionParameter("Size", 16) };
            bool isUnknown = false;

            Assert.Equal(1, insert.CompareTo(values, ref isUnknown));
        }
    }
}
