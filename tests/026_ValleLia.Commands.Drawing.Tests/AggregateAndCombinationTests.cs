using System;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Tools;
using Xunit;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// Drawing command repairs: the aggregation's item order and the combination
    /// property's insertion of picked properties.
    /// </summary>
    public class AggregateAndCombinationTests
    {
        /// <summary>
        /// Items whose leading digits and dots are no number (two dots) are ordered as text
        /// instead of stopping the aggregation; plain numbers are still compared as numbers.
        /// </summary>
        [Fact]
        public void AggregateItemsWithSeveralDotsAreOrderedAsText()
        {
            MethodInfo compare = typeof(AggregateOutput).GetMethod("ValueCompare", BindingFlags.Instance | BindingFlags.NonPublic);
            var output = new AggregateOutput();

            Assert.True((int)compare.Invoke(output, new object[] { "1.2.3A", "1.2.4B" }) < 0);
            Assert.Equal(1, (int)compare.Invoke(output, new object[] { "10A", "8A" }));
        }

        /// <summary>
        /// A picked property ID that the property registry does not know is skipped when the
        /// picked properties are inserted into the combination property's text.
        /// </summary>
        [Fact]
        public void CombinationPropertySkipsAnUnknownPickedID()
        {
            using (var dialog = new CustomCombinationPropertyEditDialog())
            {
                dialog.InsertValueStringFormat(new[] { "AggregateUnknown" });
            }
        }
    }
}
