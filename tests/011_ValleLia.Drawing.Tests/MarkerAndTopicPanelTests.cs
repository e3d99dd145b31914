using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using DataGridView = System.Windows.Forms.DataGridView;
using Castle.DynamicProxy;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.Json;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>The drawing the marker bar belongs to: its marker, layout and scene lists are empty, its commands do nothing.</summary>
    internal sealed class IdleDrawing : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            Type type = invocation.Method.ReturnType;
            if (type == typeof(MarkerManagementInfos))
                invocation.ReturnValue = new MarkerManagementInfos();
            else if (type.IsValueType && type != typeof(void))
                invocation.ReturnValue = Activator.CreateInstance(type);
            else if (type.IsArray)
                invocation.ReturnValue = Array.CreateInstance(type.GetElementType(), 0);
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                invocation.ReturnValue = Activator.CreateInstance(type);
        }

        public static Document Create()
        {
            return (Document)new ProxyGenerator().CreateClassProxy(typeof(Document), new IdleDrawing());
        }
    }

    /// <summary>
    /// The marker bar's list and its filter, the conditions of the marker dialog, and the comment
    /// list of a Catenda Hub topic.
    /// </summary>
    public class MarkerAndTopicPanelTests
    {
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// A selected marker whose condition was changed from OK to NG stays listed and selected
        /// when the filter then shows NG markers only; an OK marker is hidden.
        /// </summary>
        [Fact]
        public void FilterAfterAConditionEditKeepsTheEditedMarkerListedAndSelected()
        {
            using (Form form = new Form())
            {
                MarkerPanel panel = new MarkerPanel(IdleDrawing.Create());
                form.Controls.Add(panel);
                form.Show();

                panel.AddList(new MarkerPanel.MarkerItem { ID = 5, ShapeType = "Pin", Condition = MarkerComment.ConditionTypes.OK }, 1, false);
                panel.AddList(new MarkerPanel.MarkerItem { ID = 6, ShapeType = "Pin", Condition = MarkerComment.ConditionTypes.OK }, 2, false);
                DataGridView grid = Find<DataGridView>(panel, "dataGridViewMarkers");
                grid.Rows[0].Selected = true;
                MarkerPanel.MarkerItem edited = new MarkerPanel.MarkerItem { ID = 5, ShapeType = "Pin", Condition = MarkerComment.ConditionTypes.NG };
                panel.UpdateList(edited);

                FlatButton filterButton = Find<FlatButton>(panel, "filterButton");
                typeof(FlatButton).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(filterButton, new object[] { EventArgs.Empty });
                MarkerFilterSettingsDlg dialog = System.Windows.Forms.Application.OpenForms.OfType<MarkerFilterSettingsDlg>().Single();
                Find<CheckBox>(dialog, "conditionOKCheckBox").Checked = false;
                Find<CheckBox>(dialog, "conditionConfirmedCheckBox").Checked = false;
                Find<CheckBox>(dialog, "conditionNoneCheckBox").Checked = false;
                dialog.Close();

                DataGridViewRow row = Assert.Single(grid.Rows.Cast<DataGridViewRow>());
                Assert.Same(edited, row.Cells[1].Value);
                Assert.True(row.Selected);
            }
        }

        /// <summary>
        /// A comment set to 確認済 in the marker dialog holds the confirmed condition, and one set
        /// back to 未設定 holds none, the conditions the marker bar's filter and icons test for.
        /// </summary>
        [Fact]
        public void CommentConditionsPickedInTheMarkerDialogAreTheOnesTheBarFilters()
        {
            using (MarkerAddDlg dialog = new MarkerAddDlg(IdleDrawing.Create()))
            {
                dialog.Show();
                Find<System.Windows.Forms.Button>(dialog, "addButton").PerformClick();

                Find<System.Windows.Forms.RadioButton>(dialog, "confirmRadioButton").Checked = true;
                Assert.Equal(MarkerComment.ConditionTypes.Confirmed, dialog.GetCommentList()[0].Condition);

                Find<System.Windows.Forms.RadioButton>(dialog, "notSetRadioButton").Checked = true;
                Assert.Equal(MarkerComment.ConditionTypes.None, dialog.GetCommentList()[0].Condition);
            }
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
