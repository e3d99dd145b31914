/*
 * Checks the two CreateDefaultPinListDialog helpers on a SettingsProvider. CopyPinnedItems moves
 * the pinned entries of one list into a target and renumbers them. FindPinListKeys finds which
 * keys hold such lists.
 */
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Debug.Tests
{
    /// <summary>
    /// The default pin list: only the pinned items of a history (DropDownFormPinList's
    /// prmKey.N.Name / prmKey.N.Fixed / prmKey.Count) go into the default parameters.
    /// </summary>
    public class DefaultPinListTests
    {
        /// <summary>
        /// Writes one entry only; the Count key is left untouched, so each caller sets it
        /// separately.
        /// </summary>
        private static void AddItem(SettingsProvider p, string key, int i, string name, bool pinned)
        {
            p.set_String(key + "." + i + ".Name", name);
            p.set_Boolean(key + "." + i + ".Fixed", pinned);
        }

        [Fact]
        public void OnlyPinnedItemsAreCopiedInOrderReplacingTheOldList()
        {
            var source = new SettingsProvider();
            AddItem(source, "Text.History", 0, "A", true);
            AddItem(source, "Text.History", 1, "B", false);
            AddItem(source, "Text.History", 2, "C", true);
            source.set_Int32("Text.History.Count", 3);

            var target = new SettingsProvider();
            AddItem(target, "Text.History", 0, "Old0", true);
            AddItem(target, "Text.History", 1, "Old1", true);
            AddItem(target, "Text.History", 2, "Old2", true);
            target.set_Int32("Text.History.Count", 3);
            target.set_String("Other.Value", "kept");

            // Of A (pinned), B (not pinned) and C (pinned), two are copied and renumbered 0 and 1,
            // so C moves from index 2 to 1; the return value is that count of 2.
            Assert.Equal(2, CreateDefaultPinListDialog.CopyPinnedItems(source, target, "Text.History"));

            Assert.Equal(2, target.GetInt32("Text.History.Count", 0));
            Assert.Equal("A", target.GetString("Text.History.0.Name", ""));
            Assert.Equal("C", target.GetString("Text.History.1.Name", ""));
            Assert.True(target.GetBoolean("Text.History.1.Fixed", false));
            // The target's old third entry is removed, not left beyond the new count of 2, while
            // Other.Value, a key outside the list, is kept.
            Assert.False(target.ContainsKey("Text.History.2.Name"));
            Assert.Equal("kept", target.GetString("Other.Value", ""));
        }

        [Fact]
        public void PinListsAreTheKeysWithACountAndAFirstItem()
        {
            var p = new SettingsProvider();
            AddItem(p, "B.History", 0, "x", true);
            p.set_Int32("B.History.Count", 1);
            AddItem(p, "A.History", 0, "y", false);
            p.set_Int32("A.History.Count", 1);
            // Layer.Count has a count but no Layer.0 entry, so it is not a pin list. A.History
            // still counts although its only item is unpinned. The keys come back sorted, A before
            // B, even though B was added first.
            p.set_Int32("Layer.Count", 4);

            Assert.Equal(new[] { "A.History", "B.History" }, CreateDefaultPinListDialog.FindPinListKeys(p).ToArray());
        }
    }
}
