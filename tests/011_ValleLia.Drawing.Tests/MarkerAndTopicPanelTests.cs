using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.Json;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// The marker bar's list and its filter, and the comment list of a Catenda Hub topic.
    /// </summary>
    public class MarkerAndTopicPanelTests
    {
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Comments arrive oldest first and are shown newest first; choosing the other sort then
        /// shows them oldest first, and choosing newest first again shows them newest first.
        /// </summary>
        [Fact]
        public void ChoosingTheOtherSortShowsTheCommentsInThatOrder()
        {
            CatendaHubComment[] comments = JsonSerializer.Deserialize<CatendaHubComment[]>(
                "[{\"guid\":\"a\",\"comment\":\"first\",\"date\":\"2024-01-01T10:00:00Z\"}," +
                "{\"guid\":\"b\",\"comment\":\"second\",\"date\":\"2024-01-02T10:00:00Z\"}," +
                "{\"guid\":\"c\",\"comment\":\"third\",\"date\":\"2024-01-03T10:00:00Z\"}]",
                JsonSerializerGlobal.DefaultOptions);

            using (Form form = new Form())
            {
                CatendaHubTopicPanel panel = new CatendaHubTopicPanel();
                form.Controls.Add(panel);
                // The topic the hub panel hands over before the comments (UpdateAllData).
                typeof(CatendaHubTopicPanel).GetField("topic", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(panel, JsonSerializer.Deserialize<CatendaHubTopic>("{\"guid\":\"t\",\"title\":\"Topic\"}", JsonSerializerGlobal.DefaultOptions));
                panel.SetComments(comments);
                System.Windows.Forms.ListBox list = Find<System.Windows.Forms.ListBox>(panel, "commentListBox");
                Assert.Equal("c", ((CatendaHubComment)list.Items[0]).Id);

                ValueBox sort = Find<ValueBox>(panel, "commentSortValueBox");
                sort.SelectedIndex = 1;
                Assert.Equal(new[] { "a", "b", "c" }, list.Items.Cast<CatendaHubComment>().Select(c => c.Id));

                sort.SelectedIndex = 0;
                Assert.Equal(new[] { "c", "b", "a" }, list.Items.Cast<CatendaHubComment>().Select(c => c.Id));
            }
        }
    }
}
