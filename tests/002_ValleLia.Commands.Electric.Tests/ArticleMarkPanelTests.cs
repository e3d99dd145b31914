/*
 * Builds a setting with one construction division and two marks in one group, then opens the edit
 * dialog on both mark ids. It checks the enabled state of the name box and the OK button straight
 * after construction and property setup, without showing the dialog.
 */
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Electric.Tests
{
    public class ArticleMarkPanelTests
    {
        /// <summary>
        /// Editing two marks of different names at once blanks and locks the name box; the other
        /// fields can still be changed and confirmed, so OK stays enabled.
        /// </summary>
        [Fact]
        public void MarksOfDifferentNamesAreEditedTogether()
        {
            ValleLia.Tools.ConstructDivisionSetting divisions = new ValleLia.Tools.ConstructDivisionSetting();
            uint division = divisions.AddInfo("Conduit", 2, 2400, false, 0, ConstructDivisionInfo.HeightType.Room, 0);
            ArticleMarkSetting setting = new ArticleMarkSetting();
            uint group = setting.AddGroup("Lighting");
            UInt32Collection ids = new UInt32Collection();
            // The two marks share group, pattern array, division and empty lists, and they differ
            // only in name, so the name is the one field that is not common to both.
            ids.Add(setting.AddInfo(group, "L1", new short[] { 2 }, new short[0], false, "", division, new List<uint>()));
            ids.Add(setting.AddInfo(group, "L2", new short[] { 2 }, new short[0], false, "", division, new List<uint>()));

            using (ArticleMarkSettingEditDialog dialog = new ArticleMarkSettingEditDialog(true, setting, ids, group, new UInt32Collection()))
            {
                dialog.CustomPatterns = new CustomPatterns();
                dialog.ConstructDivisionSetting = divisions;
                dialog.ConstructionID = division;

                // Controls.Find with true also searches nested controls; indexing [0] makes the
                // test throw if no control of that name exists.
                Assert.False(dialog.Controls.Find("nameTextBox", true)[0].Enabled);
                Assert.True(dialog.Controls.Find("okButton", true)[0].Enabled);
            }
        }
    }
}
