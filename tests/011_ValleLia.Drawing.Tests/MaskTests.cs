/*
 * Exercises Mask, a store of flags per layer number, through its get_ and set_ accessors, its
 * indexer, Or and the Count and IsEmpty it reports, and ExternalMask, which holds masks by a
 * reference number and saves them to a SettingsProvider. The tests switch flags off and on again
 * and check when an entry appears and when it goes, then write masks under a key prefix and read
 * them back into a new object.
 */
using ValleLia.Drawing;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// The layer mask of a viewport: a layer without an entry is shown, searched, printed and
    /// painted; an entry holds the switched-off flags only, and the contains bit reads back as it
    /// was set.
    /// </summary>
    public class MaskTests
    {
        [Fact]
        public void HidingAndShowingALayerAgainLeavesNoEntry()
        {
            var mask = new Mask();
            Assert.True(mask.get_Display(7));

            mask.set_Display(7, false);
            mask.set_Print(7, false);
            Assert.False(mask.get_Display(7));
            Assert.False(mask.get_Print(7));
            Assert.True(mask.get_Search(7));
            Assert.Equal(1, mask.Count);

            // Count stays 1 while Print is still off; the entry goes only when the last
            // switched-off flag is turned back on.
            mask.set_Display(7, true);
            Assert.Equal(1, mask.Count);
            mask.set_Print(7, true);
            Assert.True(mask.IsEmpty);
        }

        [Fact]
        public void NoneThroughTheIndexerRemovesTheEntry()
        {
            var mask = new Mask();
            // Flags in an entry mean switched off, so storing Paint turns painting off for layer
            // 3.
            mask[3] = Mask.Flags.Paint;
            Assert.False(mask.get_Paint(3));

            // A layer with no entry reads back as None through the indexer.
            mask[3] = Mask.Flags.None;
            Assert.True(mask.IsEmpty);
            Assert.Equal(Mask.Flags.None, mask[3]);
        }

        [Fact]
        public void OrAddsTheFlagsOfTheOtherMaskAndNeverClearsAny()
        {
            var mask = new Mask();
            mask[1] = Mask.Flags.Display;
            var other = new Mask();
            other[1] = Mask.Flags.Print;
            other[2] = Mask.Flags.Search;

            // Or unions per layer: layer 1 gets Display | Print, layer 2 is taken from other, and
            // other is left as it was.
            mask.Or(other);

            Assert.Equal(Mask.Flags.Display | Mask.Flags.Print, mask[1]);
            Assert.Equal(Mask.Flags.Search, mask[2]);
            Assert.Equal(Mask.Flags.Print, other[1]);
        }

        [Fact]
        public void ExternalMasksAreSavedAndReadBackPerReference()
        {
            var masks = new ExternalMask();
            var first = new Mask();
            first.set_Display(10, false);
            first.set_Search(11, false);
            masks.Add(5, first);
            var second = new Mask();
            second.set_Print(20, false);
            masks.Add(6, second);
            var settings = new SettingsProvider();

            // Write and Read take the same key prefix, so the read finds the saved entries.
            masks.Write(settings, "Viewport.ExternalMask.");
            var read = new ExternalMask();
            read.Read(settings, "Viewport.ExternalMask.");

            Assert.Equal(2, read.Count);
            Assert.True(ExternalMask.Equals(masks, read));
            Assert.False(read.FindMask(5).get_Display(10));
            Assert.False(read.FindMask(5).get_Search(11));
            // Layer 11 had only Search switched off, so Display still reads true.
            Assert.True(read.FindMask(5).get_Display(11));
            Assert.False(read.FindMask(6).get_Print(20));
        }

        [Fact]
        public void ClearingTheContainsBitOfAHiddenLayerReadsAsNotContained()
        {
            var mask = new Mask();
            mask.set_Display(4, false);
            mask.set_Contains(4, true);
            Assert.True(mask.get_Contains(4));

            // Clearing Contains leaves the entry in place, since Display is still off.
            mask.set_Contains(4, false);
            Assert.False(mask.get_Contains(4));
            Assert.False(mask.get_Display(4));
        }
    }
}
