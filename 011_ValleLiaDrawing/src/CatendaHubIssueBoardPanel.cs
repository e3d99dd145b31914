/*
 * Shows the issues of a Catenda Hub issue board as an owner-drawn list, with drop-downs for
 * project, board and sort order, a tag editor holding filters, and buttons for reload and new
 * issue. The control must sit inside a CatendaHubPanel: it reads projects, boards, users, labels,
 * statuses, types and the filtered topics from that parent, and sends selection changes, clicks
 * and reloads back to it. Data flows down through UpdateAllData, UpdateProjectData,
 * UpdateIssueBoardData and ApplyFilter, each caching arrays from the parent for drawing and
 * filtering. Filter or sort changes save the settings and re-apply the filter, while thumbnails
 * arrive separately and repaint only the rows of their topic.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Web.CatendaHub;

using ControlPaint = ValleLia.Forms.ControlPaint;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Every handler and update method casts Parent to CatendaHubPanel with "as" and uses the
    /// result unchecked, so outside such a parent these calls end in a NullReferenceException.
    /// </summary>
    public class CatendaHubIssueBoardPanel : UserControl
    {
        private ValueBox projectsValueBox;
        private ValueBox issueBoardsValueBox;
        private ValleLia.Forms.Controls.ListBox issueListBox;
        private ValueBox sortValueBox;
        private FlatButton reloadFlatButton;
        private TagEdit filterTagEdit;
        private FlatButton newIssueFlatButton;

        /// <summary>
        /// Disposed by dr during Dispose; it stays null unless something assigns it, and dr skips
        /// it in that case.
        /// </summary>
        private System.ComponentModel.Container components;

        private Image reloadIcon;
        private Image calendarIcon;
        private Image clockIcon;
        private Image checkIcon;
        private Image commentIcon;
        private Image documentIcon;

        /// <summary>
        /// Set while the project and board drop-downs are being refilled, so that the
        /// SelectedIndexChanged events raised by Clear, Add and the index assignment do not call
        /// back into the parent as if the user had chosen.
        /// </summary>
        private bool suppressUpdate;

        /// <summary>
        /// Cached by UpdateAllData and passed to the filter drop-down, which receives it together
        /// with the users and teams.
        /// </summary>
        private CatendaHubUser currentUser;

        /// <summary>
        /// Same array that is bound as the list box DataSource in ApplyFilter, so a list index from
        /// DrawItem, ItemClick or InvalidateTopic maps straight to a topic here.
        /// </summary>
        private CatendaHubTopic[] topics;

        /// <summary>
        /// Project-level lookups cached by UpdateProjectData; labels supplies the colours in
        /// DrawItem, and all three are passed to the filter drop-down and to
        /// CatendaHubTopicFilter.Load.
        /// </summary>
        private CatendaHubUser[] users;
        private CatendaHubUser[] teams;
        private CatendaHubLabel[] labels;

        /// <summary>
        /// Board-level lookups cached by UpdateIssueBoardData; GetStatusColor and GetTypeColor
        /// search these by name, and SetDefaultFilters needs issueStatuses to be set already.
        /// </summary>
        private CatendaHubIssueStatus[] issueStatuses;
        private CatendaHubIssueType[] issueTypes;

        /// <summary>
        /// Keyed by topic Id; filled by UpdateTopicThumbnail and read in DrawItem, where a topic
        /// with no entry is drawn without a picture.
        /// </summary>
        private Dictionary<string, Image> topicThumbnails;

        /// <summary>
        /// On any exception during setup the partly built control is disposed before the exception
        /// is rethrown, so child controls created so far are released.
        /// </summary>
        public CatendaHubIssueBoardPanel()
        {
            try
            {
                // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
                InitializeComponent();
                // Applied after InitializeComponent, so the default font is set on a control whose
                // children already exist.
                DpiHelper.SetupDefaultFont(this);

                // Created before any data arrives, because ClearTopicThumbnails and DrawItem use
                // it without a null check.
                this.topicThumbnails = new Dictionary<string, Image>();

                // Icons are looked up once by key here instead of on every paint; DrawItem uses
                // the calendar, clock and comment images.
                reloadIcon = Application.SmallImages["Reload"];
                calendarIcon = Application.SmallImages["Calendar"];
                clockIcon = Application.SmallImages["Clock"];
                checkIcon = Application.SmallImages["Check"];
                commentIcon = Application.SmallImages["SpeechBubble"];
                documentIcon = Application.SmallImages["DocumentSimple"];

                // Starts false so that user changes to the drop-downs reach the parent.
                this.suppressUpdate = false;
            }
            catch
            {
                // Disposing here and then rethrowing keeps the original exception while still
                // freeing resources.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Called from Dispose(true) to release the components container when one exists.
        /// </summary>
        private void dr()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CatendaHubIssueBoardPanel));
            this.projectsValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.issueListBox = new ValleLia.Forms.Controls.ListBox();
            this.issueBoardsValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.sortValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.reloadFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.filterTagEdit = new ValleLia.Forms.Controls.TagEdit();
            this.newIssueFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // projectsValueBox
            // 
            resources.ApplyResources(this.projectsValueBox, "projectsValueBox");
            this.projectsValueBox.Name = "projectsValueBox";
            this.projectsValueBox.ShowToolTipWhenOverflow = true;
            this.projectsValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.projectsValueBox.SelectedIndexChanged += new System.EventHandler(this.ProjectsValueBox_SelectedIndexChanged);
            // 
            // issueListBox
            // 
            resources.ApplyResources(this.issueListBox, "issueListBox");
            this.issueListBox.AllowUserToAddRows = true;
            this.issueListBox.Name = "issueListBox";
            this.issueListBox.OwnerDrawItem = true;
            this.issueListBox.SelectedByMouseMove = true;
            this.issueListBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.IssueListBox_MeasureItem);
            this.issueListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.IssueListBox_DrawItem);
            this.issueListBox.ItemClick += new System.EventHandler(this.IssueListBox_ItemClick);
            // 
            // issueBoardsValueBox
            // 
            resources.ApplyResources(this.issueBoardsValueBox, "issueBoardsValueBox");
            this.issueBoardsValueBox.Name = "issueBoardsValueBox";
            this.issueBoardsValueBox.ShowToolTipWhenOverflow = true;
            this.issueBoardsValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.issueBoardsValueBox.SelectedIndexChanged += new System.EventHandler(this.IssueBoardsValueBox_SelectedIndexChanged);
            // 
            // sortValueBox
            // 
            resources.ApplyResources(this.sortValueBox, "sortValueBox");
            this.sortValueBox.Items.AddRange(new object[] {
            resources.GetString("sortValueBox.Items"),
            resources.GetString("sortValueBox.Items1"),
            resources.GetString("sortValueBox.Items2"),
            resources.GetString("sortValueBox.Items3"),
            resources.GetString("sortValueBox.Items4"),
            resources.GetString("sortValueBox.Items5")});
            this.sortValueBox.Name = "sortValueBox";
            this.sortValueBox.SelectedIndex = 0;
            this.sortValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.sortValueBox.SelectedIndexChanged += new System.EventHandler(this.SortValueBox_SelectedIndexChanged);
            // 
            // reloadFlatButton
            // 
            this.reloadFlatButton.ButtonImageKey = "Reload";
            resources.ApplyResources(this.reloadFlatButton, "reloadFlatButton");
            this.reloadFlatButton.FlatStyle = false;
            this.reloadFlatButton.Name = "reloadFlatButton";
            this.reloadFlatButton.ShowImage = true;
            this.reloadFlatButton.ButtonClick += new System.EventHandler(this.ReloadFlatButton_ButtonClick);
            // 
            // filterTagEdit
            // 
            resources.ApplyResources(this.filterTagEdit, "filterTagEdit");
            this.filterTagEdit.Name = "filterTagEdit";
            this.filterTagEdit.TagRemoved += new System.EventHandler<ValleLia.Forms.Controls.TagEventArgs>(this.FilterTagEdit_TagRemoved);
            this.filterTagEdit.TagAdded += new System.EventHandler<ValleLia.Forms.Controls.TagEventArgs>(this.FilterTagEdit_TagAdded);
            this.filterTagEdit.TagAdding += new System.EventHandler<ValleLia.Forms.Controls.TagAddingEventArgs>(this.FilterTagEdit_TagAdding);
            this.filterTagEdit.DropDown += new System.EventHandler(this.FilterTagEdit_DropDown);
            this.filterTagEdit.SizeChanged += new System.EventHandler(this.FilterTagEdit_SizeChanged);
            // 
            // newIssueFlatButton
            // 
            resources.ApplyResources(this.newIssueFlatButton, "newIssueFlatButton");
            this.newIssueFlatButton.FlatStyle = false;
            this.newIssueFlatButton.Name = "newIssueFlatButton";
            this.newIssueFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.newIssueFlatButton.ButtonClick += new System.EventHandler(this.NewIssueFlatButton_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(this.newIssueFlatButton);
            Controls.Add(this.filterTagEdit);
            Controls.Add(this.reloadFlatButton);
            Controls.Add(this.sortValueBox);
            Controls.Add(this.issueBoardsValueBox);
            Controls.Add(this.issueListBox);
            Controls.Add(this.projectsValueBox);
            this.Name = "CatendaHubIssueBoardPanel";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Converts to the local time zone and formats it as year年, month月, day日 followed directly
        /// by a zero-padded 24-hour HH:mm with no separator; month and day are not zero-padded.
        /// </summary>
        private string GetLocalTime(DateTimeOffset offset)
        {
            var localOffset = offset.ToLocalTime();
            // Year, month and day come from interpolation, so they appear as plain integers.
            return $"{localOffset.Year}年{localOffset.Month}月{localOffset.Day}日" + localOffset.ToString("HH:mm");
        }

        /// <summary>
        /// Builds a relative age label from the difference between now (UTC) and the given time,
        /// and always rounds up by one unit: 0 minutes 30 seconds gives "1分前", 5 hours 20 minutes
        /// gives "6時間前" and 3 days gives "4日前".
        /// </summary>
        private string GetModifiedTime(DateTimeOffset offset)
        {
            var utcNow = DateTimeOffset.UtcNow;
            var diff = utcNow - offset;
            // Differences under one day, including negative ones for times in the future, are
            // shown in minutes or hours.
            if (diff.Days < 1)
            {
                if (diff.Hours < 1) return (diff.Minutes + 1).ToString() + "分前";
                return (diff.Hours + 1).ToString() + "時間前";
            }
            // Beyond 31 days the label counts calendar months rather than elapsed days.
            if (diff.Days > 31)
            {
                var cal = DateTimeOffset.UtcNow;
                var utcNow2 = DateTimeOffset.UtcNow;
                // Month count = (current year − year of offset) × 12 − month of offset + current
                // month. For example, a year difference of 1 with the offset in month 11 and the
                // current month 2 gives 12 − 11 + 2 = 3, so "3ヶ月前".
                var diffCal = (cal.Year - offset.Year) * 12 - offset.Month;
                return (utcNow2.Month + diffCal).ToString() + "ヶ月前";
            }
            // Covers 1 to 31 whole days.
            return (diff.Days + 1).ToString() + "日前";
        }

        /// <summary>
        /// Linear search by exact name over the cached board statuses; the first match wins. A name
        /// with no match falls back to the library default colour.
        /// </summary>
        private Color GetStatusColor(string statusString)
        {
            foreach (var status in this.issueStatuses)
            {
                if (statusString == status.Name)
                {
                    // status.Color is an ARGB integer, so the alpha is taken from its top byte.
                    return Color.FromArgb(status.Color);
                }
            }
            return Color.FromArgb(CatendaHubIssueStatus.DefaultColor);
        }

        /// <summary>
        /// Same lookup as GetStatusColor, done over the issue types: first exact name match,
        /// otherwise the default type colour.
        /// </summary>
        private Color GetTypeColor(string typeString)
        {
            foreach (var type in this.issueTypes)
            {
                if (typeString == type.Name)
                {
                    return Color.FromArgb(type.Color);
                }
            }
            return Color.FromArgb(CatendaHubIssueType.DefaultColor);
        }

        /// <summary>
        /// Refills the project drop-down from the parent and selects the entry whose Id equals the
        /// parent's current project; when none matches, no entry is selected after the Clear.
        /// </summary>
        private void UpdateProjectsValueBox()
        {
            // Guards the refill so that ProjectsValueBox_SelectedIndexChanged returns early
            // instead of asking the parent to change the project.
            this.suppressUpdate = true;
            var panel = Parent as CatendaHubPanel;
            var projects = panel.Projects;
            var currentID = panel.CurrentProjectID;
            projectsValueBox.Items.Clear();
            for (int i = 0; i < projects.Length; i++)
            {
                var project = projects[i];
                projectsValueBox.Items.Add(project.Name);
                // Items are added in array order, so index i in the drop-down is index i in
                // panel.Projects, which is the index later passed to ChangeProject.
                if (projects[i].Id == currentID)
                {
                    projectsValueBox.SelectedIndex = i;
                }
            }
            // Reset only after the loop; if an exception escapes the loop, the flag stays true and
            // user selections are ignored.
            this.suppressUpdate = false;
        }

        /// <summary>
        /// Same pattern as UpdateProjectsValueBox, done for the boards; the drop-down index matches
        /// the index in panel.IssueBoards that ChangeIssueBoard receives.
        /// </summary>
        private void UpdateIssueBoardsValueBox()
        {
            this.suppressUpdate = true;
            var panel = Parent as CatendaHubPanel;
            var issueBoards = panel.IssueBoards;
            var currentID = panel.CurrentIssueBoardID;
            issueBoardsValueBox.Items.Clear();
            for (int i = 0; i < issueBoards.Length; i++)
            {
                var issueBoard = issueBoards[i];
                issueBoardsValueBox.Items.Add(issueBoard.Name);
                if (issueBoards[i].Id == currentID)
                {
                    issueBoardsValueBox.SelectedIndex = i;
                }
            }
            this.suppressUpdate = false;
        }

        /// <summary>
        /// Repaints every row whose topic has the given Id. topics must already be set by
        /// ApplyFilter, or Length throws.
        /// </summary>
        private void InvalidateTopic(string id)
        {
            for (int i = 0; i < this.topics.Length; i++)
            {
                if (this.topics[i].Id == id)
                {
                    // Invalidates only that row's area, so a thumbnail arriving does not repaint
                    // the whole list.
                    issueListBox.Invalidate(i);
                }
            }
        }

        /// <summary>
        /// 全データを更新します。
        /// </summary>
        public void UpdateAllData()
        {
            // Top of the refresh chain: it caches the user and refills the project list, then lets
            // UpdateProjectData refresh everything below.
            var panel = Parent as CatendaHubPanel;
            this.currentUser = panel.CurrentUser;
            UpdateProjectsValueBox();
            UpdateProjectData();
        }

        /// <summary>
        /// プロジェクトに関するデータを更新します。
        /// </summary>
        public void UpdateProjectData()
        {
            // Caches the project-level lookups first, because the board refresh and later filter
            // drop-downs and label colouring read them.
            var panel = Parent as CatendaHubPanel;
            this.users = panel.Users;
            this.teams = panel.Teams;
            this.labels = panel.Labels;
            UpdateIssueBoardsValueBox();
            UpdateIssueBoardData();
        }

        /// <summary>
        /// ボードに関するデータを更新します。
        /// </summary>
        public void UpdateIssueBoardData()
        {
            // Statuses and types are cached before ApplyFilter, so the rows it rebinds are drawn
            // with current colours.
            var panel = Parent as CatendaHubPanel;
            this.issueStatuses = panel.IssueStatuses;
            this.issueTypes = panel.IssueTypes;
            ApplyFilter();
        }

        /// <summary>
        /// トピックのサムネイルを更新します。
        /// </summary>
        /// <param name="id">トピックのID</param>
        /// <param name="thumbnail">サムネイル</param>
        public void UpdateTopicThumbnail(string id, Image thumbnail)
        {
            // The indexer adds a new entry or replaces an existing one, so sending the same Id
            // twice keeps only the latest image.
            this.topicThumbnails[id] = thumbnail;
            InvalidateTopic(id);
        }

        /// <summary>
        /// サムネイルをクリアします。
        /// </summary>
        public void ClearTopicThumbnails()
        {
            // Full invalidate, because every row may have shown a thumbnail.
            this.topicThumbnails.Clear();
            issueListBox.Invalidate();
        }

        /// <summary>
        /// フィルタを適用します。
        /// </summary>
        public void ApplyFilter()
        {
            var panel = Parent as CatendaHubPanel;
            // All tags in the editor, including any text filter, are combined into one filter; the
            // cast throws if a tag is not a CatendaHubTopicFilter.
            var filter = new CatendaHubTopicCombinedFilter(filterTagEdit.Tags.Cast<CatendaHubTopicFilter>());
            // Sort index mapping: 0 created newest first, 1 created oldest first, 2 modified
            // newest first, 3 modified oldest first, 4 due date descending, 5 due date ascending.
            if (sortValueBox.SelectedIndex == 0)
            {
                panel.ApplyFilter(filter, CatendaHubTopicComparer.CreatedDescending);
            }
            else if (sortValueBox.SelectedIndex == 1)
            {
                panel.ApplyFilter(filter, CatendaHubTopicComparer.CreatedAscending);
            }
            else if (sortValueBox.SelectedIndex == 2)
            {
                panel.ApplyFilter(filter, CatendaHubTopicComparer.ModifiedDescending);
            }
            else if (sortValueBox.SelectedIndex == 3)
            {
                panel.ApplyFilter(filter, CatendaHubTopicComparer.ModifiedAscending);
            }
            else if (sortValueBox.SelectedIndex == 4)
            {
                panel.ApplyFilter(filter, CatendaHubTopicComparer.DueDateDescending);
            }
            else if (sortValueBox.SelectedIndex == 5)
            {
                panel.ApplyFilter(filter, CatendaHubTopicComparer.DueDateAscending);
            }
            else
            {
                // Any other index, such as −1 when nothing is selected, falls back to newest
                // created first.
                panel.ApplyFilter(filter, CatendaHubTopicComparer.CreatedDescending);
            }
            // The parent holds the filtered and sorted result; it is cached and bound together so
            // that row indices and the topics array stay in step.
            var topics = panel.FilteringTopics;
            this.topics = topics;
            issueListBox.DataSource = topics;
        }

        /// <summary>
        /// 設定を保存します。
        /// </summary>
        public void SaveParameters()
        {
            // Writes the current filters and sort index to Application.Parameters; LoadParameters
            // reads the sort back from the same "CatendaHub.Sort" key.
            var tagEdit = this.filterTagEdit;
            CatendaHubTopicFilter.Save(Application.Parameters, tagEdit.Tags.Cast<CatendaHubTopicFilter>());
            var sortValueBox = this.sortValueBox;
            Application.Parameters.set_Int32("CatendaHub.Sort", sortValueBox.SelectedIndex);
        }

        /// <summary>
        /// 設定を読み込みます。
        /// </summary>
        public void LoadParameters()
        {
            const string PREFIX = "CatendaHub.Filter";
            const string COUNT_KEY = PREFIX + ".Count";

            // Stored filters are rebuilt only when the count key exists; with no saved filters the
            // default in-progress status filters are used instead.
            if (Application.Parameters.ContainsKey(COUNT_KEY))
            {
                var teams = this.teams;
                var users = this.users;
                var labels = this.labels;
                var issueTypes = this.issueTypes;
                var issueStatuses = this.issueStatuses;
                // Saved filters are resolved against the cached lookup arrays, so UpdateAllData
                // must have run first for the references to be found.
                var filters = CatendaHubTopicFilter.Load(Application.Parameters, issueStatuses, issueTypes, labels, users, teams);
                // Existing tags are replaced, not merged, before the loaded filters are added.
                this.filterTagEdit.Tags.Clear();
                this.filterTagEdit.Tags.AddRange(filters);
                ApplyFilter();
            }
            else
            {
                // フィルタがないときは
                SetDefaultFilters();
            }

            const string KEY = "CatendaHub.Sort";
            // Defaults to 0 (created newest first) when the key is absent.
            int index = Application.Parameters.GetInt32(KEY, 0);
            // 有効なインデックスにする
            if (index < 0 || index >= sortValueBox.Items.Count) index = 0;
            // Applied after the filters are in place, so any SelectedIndexChanged this raises
            // re-applies the filter with the restored sort and saves again.
            sortValueBox.SelectedIndex = index;
        }

        /// <summary>
        /// デフォルトのフィルタにリセットします。デフォルトは「進行中」です。
        /// </summary>
        public void SetDefaultFilters()
        {
            // Replaces every tag, including a typed text filter, with one status filter per status
            // whose type is KeepDoing; if no status has that type, the filter list ends up empty.
            filterTagEdit.Tags.Clear();
            // Throws if issueStatuses has not yet been cached by UpdateIssueBoardData.
            foreach (var status in this.issueStatuses)
            {
                // 進行中のものは初期フィルタに設定
                if (status.Type == CatendaHubIssueStatusType.KeepDoing)
                {
                    filterTagEdit.Tags.Add(new CatendaHubTopicStatusFilter(status));
                }
            }
            // Re-applied directly; unlike the tag editor handlers, this path does not call
            // SaveParameters.
            ApplyFilter();
        }

        /// <summary>
        /// Paints one issue row into an off-screen buffer: the number on the right and the title on
        /// the first line, then status, type and label tags, then assignee, requester, due date and
        /// modified time with comment count, a separator line, and an optional thumbnail at the
        /// right.
        /// </summary>
        private void IssueListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A negative index is sent when there is no item to draw, for example with an empty
            // list.
            if (e.Index < 0)
            {
                return;
            }
            var topic = this.topics[e.Index];
            var g = e.Graphics;
            var bounds = e.Bounds;
            // Drawing goes to a buffer the size of the row and is copied in one step by Render, so
            // a partly drawn row is never visible.
            var bg = BufferedGraphicsManager.Current.Allocate(g, bounds);

            var selected = (e.State & DrawItemState.Selected) != 0;
            // The fixed light cyan marks the selected row; the same backColor is passed to the
            // tags so their edges blend with the row.
            var backColor = selected ? Color.FromArgb(210, 255, 255) : issueListBox.BackColor;
            var backbrush = new SolidBrush(backColor);
            bg.Graphics.FillRectangle(backbrush, e.Bounds);
            backbrush.Dispose();

            int top = e.Bounds.Y;
            // Both fonts are 1.2 times the item font and are created on each paint, so they are
            // disposed at the end of this method.
            var titleFont = new Font(e.Font.FontFamily, e.Font.SizeInPoints * 1.2f, FontStyle.Bold);
            var bodyFont = new Font(e.Font.FontFamily, e.Font.SizeInPoints * 1.2f, FontStyle.Regular);
            float titleHeight = titleFont.GetHeight(bg.Graphics);
            float bodyHeight = bodyFont.GetHeight(bg.Graphics);

            var rciBounds = e.Bounds;
            var titleCIHeight = (int)titleHeight;
            // Every text line gets its font height plus a ToDevice(3) gap, so spacing scales with
            // DPI.
            rciBounds.Height = DpiHelper.ToDevice(3) + titleCIHeight;
            var size = ControlPaint.MeasureTextItem("#" + topic.Number.ToString(), titleFont);
            var rci2Pos = DpiHelper.ToDevice(20);
            // Right-aligns the issue number: its left edge is the list width minus the text width
            // minus ToDevice(20). With a 300-pixel list, a 30-pixel number and ToDevice(20) = 20,
            // the number starts 250 pixels from the row's left edge.
            var rci2Width = this.issueListBox.Width - size.Width - rci2Pos;
            rciBounds.X = rciBounds.X + rci2Width;
            top = top + DpiHelper.ToDevice(3);
            rciBounds.Y = top;
            // タイトル
            var ti1Bounds = e.Bounds;
            ti1Bounds.Height = DpiHelper.ToDevice(3) + titleCIHeight;
            ti1Bounds.X = ti1Bounds.X + DpiHelper.ToDevice(3);
            ti1Bounds.Y = top;
            // ステータス、種類、ラベル
            var sciBounds = e.Bounds;
            sciBounds.Height = DpiHelper.ToDevice(3) + titleCIHeight;
            sciBounds.X = sciBounds.X + DpiHelper.ToDevice(3);
            // top accumulates downwards: each block starts below the previous block's height plus
            // the gap.
            top = top + (DpiHelper.ToDevice(3) + titleCIHeight);
            sciBounds.Y = top;
            // 本文1行目
            var cci1Bounds = e.Bounds;
            var bodyCIHeight = (int)bodyHeight;
            cci1Bounds.Height = DpiHelper.ToDevice(3) + bodyCIHeight;
            cci1Bounds.X = cci1Bounds.X + DpiHelper.ToDevice(3);
            // The tag row height comes from measuring a one-character tag, so the first body line
            // starts below the rendered tag height instead of the text height.
            var sciHeight = TagRender.MeasureTag("*", titleFont, true).Height;
            top = top + (sciHeight + DpiHelper.ToDevice(3));
            cci1Bounds.Y = top;
            // 本文2行目
            var cci2Bounds = e.Bounds;
            cci2Bounds.Height = DpiHelper.ToDevice(3) + bodyCIHeight;
            cci2Bounds.X = cci2Bounds.X + DpiHelper.ToDevice(3);
            top = top + (DpiHelper.ToDevice(3) + bodyCIHeight);
            cci2Bounds.Y = top;
            // 本文3行目
            var cci3Bounds = e.Bounds;
            cci3Bounds.Height = DpiHelper.ToDevice(3) + bodyCIHeight;
            cci3Bounds.X = cci3Bounds.X + DpiHelper.ToDevice(3);
            top = top + (DpiHelper.ToDevice(3) + bodyCIHeight);
            cci3Bounds.Y = top;
            // 本文4行目
            var cci4Bounds = e.Bounds;
            cci4Bounds.Height = DpiHelper.ToDevice(3) + bodyCIHeight;
            cci4Bounds.X = cci4Bounds.X + DpiHelper.ToDevice(3);
            top = top + (DpiHelper.ToDevice(3) + bodyCIHeight);
            cci4Bounds.Y = top;
            // 線
            var lineBounds = e.Bounds;
            lineBounds.Height = DpiHelper.ToDevice(1);
            lineBounds.X = lineBounds.X + DpiHelper.ToDevice(3);
            // The separator sits one body line height below the fourth body line.
            top = top + (DpiHelper.ToDevice(3) + bodyCIHeight);
            lineBounds.Y = top;

            // 課題番号
            var color = Color.Black;
            ControlPaint.DrawTextItem(bg.Graphics, "#" + topic.Number.ToString(), titleFont, rciBounds, color);

            // 題名
            ControlPaint.DrawTextItem(bg.Graphics, topic.Title, titleFont, ti1Bounds, Color.Black);

            // 区切り線
            ControlPaint.DrawInsertLine(bg.Graphics, lineBounds, false, Color.LightGray);

            var tagX = sciBounds.X;
            var tagY = sciBounds.Y;
            var margin = DpiHelper.ToDevice(1);
            // ステータス
            if (sciBounds.Contains(tagX, tagY))
            {
                // Each tag is drawn only if its start point still lies inside the tag row; tagX
                // advances by the tag width plus a 1-device-pixel margin, so tags that start past
                // the right edge are dropped, while a tag that starts inside may extend beyond it.
                var sciSize1 = TagRender.MeasureTag(topic.Status, titleFont, true);
                var sciRect = new Rectangle(tagX, tagY, sciSize1.Width, sciSize1.Height);
                var statusClr = GetStatusColor(topic.Status);
                TagRender.DrawColorTag(bg.Graphics, sciRect, topic.Status, titleFont, color, backColor, statusClr);
                tagX = tagX + (sciSize1.Width + margin);
            }
            // 課題種類
            if (sciBounds.Contains(tagX, tagY))
            {
                var sciSize2 = TagRender.MeasureTag(topic.Type, titleFont, true);
                var sciRect = new Rectangle(tagX, tagY, sciSize2.Width, sciSize2.Height);
                var typeClr = GetTypeColor(topic.Type);
                TagRender.DrawColorTag(bg.Graphics, sciRect, topic.Type, titleFont, color, backColor, typeClr);
                tagX = tagX + (sciSize2.Width + margin);
            }
            // ラベル
            if (topic.Labels.Count >= 1)
            {
                foreach (var l in topic.Labels)
                {
                    // Stops at the first label whose start point falls outside the row, so all
                    // later labels are skipped too.
                    if (!sciBounds.Contains(tagX, tagY)) break;

                    var labelClr = Color.Empty;
                    // Looks the label up by name in the project labels; on no match, or when
                    // labels are not loaded, the colour stays Empty and the overload without a
                    // colour is used.
                    if (labels != null)
                    {
                        for (int i = 0; i < labels.Length; i++)
                        {
                            var label = labels[i];
                            if (label.Name == l)
                            {
                                labelClr = Color.FromArgb(label.Color);
                                break;
                            }
                        }
                    }
                    var sciSize3 = TagRender.MeasureTag(l, titleFont, true);
                    var sciRect = new Rectangle(tagX, tagY, sciSize3.Width, sciSize3.Height);
                    if (labelClr.IsEmpty)
                    {
                        TagRender.DrawLabelTag(bg.Graphics, sciRect, l, titleFont, color, backColor);
                    }
                    else
                    {
                        TagRender.DrawLabelTag(bg.Graphics, sciRect, l, titleFont, color, backColor, labelClr);
                    }
                    tagX = tagX + (sciSize3.Width + margin);
                }
            }

            // 担当者
            var hnNewLine = ControlPaint.MeasureTextItem("担当者 ", bodyFont);
            // Column for the due date and modified icons: the width of the assignee caption plus
            // the gap. Icons on those lines therefore line up after the caption width, whatever
            // their own caption is.
            int iXPos = hnNewLine.Width + DpiHelper.ToDevice(3);
            // Shows "user@team" when both names exist, the user alone or "@team" otherwise; when
            // neither has a name, the line is left blank.
            if (topic.AssignedTo.User != null && !string.IsNullOrEmpty(topic.AssignedTo.User.Name) &&
                topic.AssignedTo.Team != null && !string.IsNullOrEmpty(topic.AssignedTo.Team.Name))
            {
                ControlPaint.DrawTextItem(bg.Graphics, "担当者 " + topic.AssignedTo.User.Name + "@" + topic.AssignedTo.Team.Name, bodyFont, cci1Bounds, Color.Black);
            }
            else if (topic.AssignedTo.User != null && !string.IsNullOrEmpty(topic.AssignedTo.User.Name))
            {
                ControlPaint.DrawTextItem(bg.Graphics, "担当者 " + topic.AssignedTo.User.Name, bodyFont, cci1Bounds, Color.Black);
            }
            else if (topic.AssignedTo.Team != null && !string.IsNullOrEmpty(topic.AssignedTo.Team.Name))
            {
                ControlPaint.DrawTextItem(bg.Graphics, "担当者 " + "@" + topic.AssignedTo.Team.Name, bodyFont, cci1Bounds, Color.Black);
            }

            // 依頼者
            if (topic.RequestedBy.User != null && !string.IsNullOrEmpty(topic.RequestedBy.User.Name) &&
                topic.RequestedBy.Team != null && !string.IsNullOrEmpty(topic.RequestedBy.Team.Name))
            {
                ControlPaint.DrawTextItem(bg.Graphics, "依頼者 " + topic.RequestedBy.User.Name + "@" + topic.RequestedBy.Team.Name, bodyFont, cci2Bounds, Color.Black);
            }
            else if (topic.RequestedBy.User != null && !string.IsNullOrEmpty(topic.RequestedBy.User.Name))
            {
                ControlPaint.DrawTextItem(bg.Graphics, "依頼者 " + topic.RequestedBy.User.Name, bodyFont, cci2Bounds, Color.Black);
            }
            else if (topic.RequestedBy.Team != null && !string.IsNullOrEmpty(topic.RequestedBy.Team.Name))
            {
                ControlPaint.DrawTextItem(bg.Graphics, "依頼者 " + "@" + topic.RequestedBy.Team.Name, bodyFont, cci2Bounds, Color.Black);
            }

            // 期日
            if (topic.DueDate != null)
            {
                // The caption is drawn at the line start, then a square icon whose side is the
                // line height minus ToDevice(4) is placed at iXPos, and the date text follows
                // after the icon plus ToDevice(2).
                ControlPaint.DrawTextItem(bg.Graphics, "期日", bodyFont, cci3Bounds, Color.Black);
                var r = cci3Bounds.Height - DpiHelper.ToDevice(4);
                var logoBounds = new Rectangle(iXPos, cci3Bounds.Y + DpiHelper.ToDevice(2), r, r);
                bg.Graphics.DrawImage(calendarIcon, logoBounds);
                cci3Bounds.X = cci3Bounds.X + DpiHelper.ToDevice(2) + r + iXPos;
                ControlPaint.DrawTextItem(bg.Graphics, GetLocalTime((DateTimeOffset)topic.DueDate), bodyFont, cci3Bounds, Color.Black);
            }

            // 更新
            if (topic.ModifiedAt != null)
            {
                ControlPaint.DrawTextItem(bg.Graphics, "更新日", bodyFont, cci4Bounds, Color.Black);
                var r = cci4Bounds.Height - DpiHelper.ToDevice(4);
                var logoBounds = new Rectangle(iXPos, cci4Bounds.Y + DpiHelper.ToDevice(2), r, r);
                bg.Graphics.DrawImage(clockIcon, logoBounds);
                var newBounds = cci4Bounds;
                newBounds.X = newBounds.X + DpiHelper.ToDevice(2) + r + iXPos;
                // Shows the rounded-up age followed by the absolute local time, separated by a
                // space.
                var hn = GetModifiedTime((DateTimeOffset)topic.ModifiedAt) + " " + GetLocalTime((DateTimeOffset)topic.ModifiedAt);
                ControlPaint.DrawTextItem(bg.Graphics, hn, bodyFont, newBounds, Color.Black);

                // The comment icon is placed after the measured width of the modified text, offset
                // by the same icon column, so it follows the text on the same line.
                if (topic.CommentCount > 0)
                {
                    var headerSizeH = ControlPaint.MeasureTextItem(hn, bodyFont);
                    var newY = cci4Bounds.Y + DpiHelper.ToDevice(2);
                    Rectangle newBounds2 = new Rectangle(headerSizeH.Width + DpiHelper.ToDevice(4) + r + iXPos, newY, r, r);
                    Rectangle newBounds3 = newBounds2;
                    bg.Graphics.DrawImage(commentIcon, newBounds2);
                    var commentIconWidth = commentIcon.Width;
                    // The count text is moved right by the comment image's own pixel width and
                    // sized to the measured count string.
                    newBounds3.X += commentIconWidth;
                    var headerSize = ControlPaint.MeasureTextItem(topic.CommentCount.ToString(), bodyFont);
                    newBounds3.Width = headerSize.Width;
                    ControlPaint.DrawTextItem(bg.Graphics, topic.CommentCount.ToString(), bodyFont, newBounds3, Color.Black);
                }
            }

            // サムネイル
            if (this.topicThumbnails.TryGetValue(topic.Id, out var th))
            {
                // The thumbnail is shown at most ToDevice(160) wide and no taller than the row
                // minus the title height, less ToDevice(8). It is cropped, not scaled.
                var maxWidth = System.Math.Min(th.Width, DpiHelper.ToDevice(160));
                var maxHeight = System.Math.Min(th.Height, e.Bounds.Height - titleCIHeight) - DpiHelper.ToDevice(8);
                // Right-aligned inside the row with a 1-device-pixel margin, starting just below
                // the title line.
                var thumbnailX = e.Bounds.Width + (e.Bounds.X - maxWidth - margin);
                var thumbnailY = e.Bounds.Y + DpiHelper.ToDevice(6) + titleCIHeight;
                var thumbnailBounds = new Rectangle(thumbnailX, thumbnailY, maxWidth, maxHeight);

                var rectTop = (th.Height - maxHeight) / 2;
                // The source rectangle takes the centre of the image. For example, a 400×300 image
                // with a 160×97 target gives source (120, 101, 160, 97).
                var imageRect = new Rectangle((th.Width - maxWidth) / 2, rectTop, maxWidth, maxHeight);
                bg.Graphics.DrawImage(th, thumbnailBounds, imageRect, GraphicsUnit.Pixel);
            }

            // Copies the buffer to the screen before the buffer and fonts are released; the focus
            // rectangle is drawn afterwards, directly on the control.
            bg.Render();
            bg.Dispose();
            titleFont.Dispose();
            bodyFont.Dispose();
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Gives every row the same height: gap ×2 + tag height + 5 × (gap + body height) + 1. With
        /// a 3-pixel gap, 16-pixel body and 22-pixel tag: 6 + 22 + 5 × 19 + 1 = 124.
        /// </summary>
        private void IssueListBox_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            var titleFont = new Font(this.Font.FontFamily, this.Font.SizeInPoints * 1.2f, FontStyle.Bold);
            try
            {
                // The body height is approximated as the control font height × 1.2, matching the
                // 1.2 scale of the body font in DrawItem.
                var bodyHeight = (int)(this.Font.GetHeight(e.Graphics) * 1.2f);
                var sSize = TagRender.MeasureTag("*", titleFont, true);
                var hn = DpiHelper.ToDevice(3) + bodyHeight;
                var hnHeight = hn * 5;
                var x = sSize.Height + hnHeight;
                e.ItemHeight = DpiHelper.ToDevice(6) + x;
                e.ItemHeight += DpiHelper.ToDevice(1);
            }
            finally
            {
                titleFont.Dispose();
            }
        }

        /// <summary>
        /// Opens the clicked topic in the parent, using SelectedIndex as the clicked row; clicks
        /// that leave no selection do nothing.
        /// </summary>
        private void IssueListBox_ItemClick(object sender, EventArgs e)
        {
            var index = issueListBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            // Valid because topics is the array bound as DataSource, so list and array indices
            // match.
            var topic = this.topics[index];
            var parent = Parent as CatendaHubPanel;
            parent.ShowTopic(topic.Id);
        }

        private void ProjectsValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores changes made while the drop-down is being refilled from the parent.
            if (suppressUpdate)
            {
                return;
            }

            var parent = Parent as CatendaHubPanel;
            parent.ChangeProject(projectsValueBox.SelectedIndex);
        }

        private void IssueBoardsValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suppressUpdate)
            {
                return;
            }

            var parent = Parent as CatendaHubPanel;
            parent.ChangeIssueBoard(issueBoardsValueBox.SelectedIndex);
        }

        private void NewIssueFlatButton_Click(object sender, EventArgs e)
        {
            var panel = Parent as CatendaHubPanel;
            panel.ShowNewIssue();
        }

        /// <summary>
        /// Opens a filter drop-down below the tag editor, filled with the cached lookups and the
        /// current filters. It is shown without blocking, and the chosen filters take effect only
        /// in FilterDropDown_Closed.
        /// </summary>
        private void FilterTagEdit_DropDown(object sender, EventArgs e)
        {
            var ddform = new CatendaHubTopicFilterDropDown();
            // 位置を調整
            var ddSize = ddform.Size;
            var rect = filterTagEdit.ClientRectangle;
            // The screen rectangle of the tag editor and the form size decide where the drop-down
            // opens.
            var ddBounds = ControlPaint.GetDropDownBounds(filterTagEdit.RectangleToScreen(rect), ddSize);
            ddform.Bounds = ddBounds;
            ddform.SetStatuses(this.issueStatuses);
            ddform.SetTypes(this.issueTypes);
            ddform.SetLabels(this.labels);
            ddform.SetUsers(this.currentUser, this.users, this.teams);
            ddform.SetFilters(filterTagEdit.Tags.Cast<CatendaHubTopicFilter>());
            ddform.Closed += FilterDropDown_Closed;
            ddform.Show();
        }

        private void FilterTagEdit_TagAdding(object sender, TagAddingEventArgs e)
        {
            // Text typed into the tag editor becomes a free-text topic filter instead of a plain
            // tag.
            e.CustomTag = new CatendaHubTopicTextFilter(e.Text);
        }

        private void FilterTagEdit_TagAdded(object sender, TagEventArgs e)
        {
            // Keeps at most one text filter: every other text filter than the one just added is
            // removed.
            for (int i = 0; i < this.filterTagEdit.Tags.Count; i++)
            {
                if (this.filterTagEdit.Tags[i] is CatendaHubTopicTextFilter textFilter && textFilter != e.Tag)
                {
                    // i-- steps back after RemoveAt, so the element that moved into slot i is
                    // still checked.
                    this.filterTagEdit.Tags.RemoveAt(i--);
                }
            }
            // Settings are saved before the filter is applied, so the stored tags match what is
            // shown.
            SaveParameters();
            ApplyFilter();
        }

        private void FilterTagEdit_TagRemoved(object sender, TagEventArgs e)
        {
            SaveParameters();
            ApplyFilter();
        }

        /// <summary>
        /// Keeps the list box directly below the tag editor, which changes height as tags wrap:
        /// left edge at ToDevice(10), width the editor width minus ToDevice(2), and height reaching
        /// to ToDevice(9) above the panel's bottom.
        /// </summary>
        private void FilterTagEdit_SizeChanged(object sender, EventArgs e)
        {
            var tagEditLocation = filterTagEdit.Location;
            var issueListLocation = new Point(DpiHelper.ToDevice(10), tagEditLocation.Y + filterTagEdit.Height);
            issueListBox.Location = issueListLocation;
            var issueListBoxHeight = this.Size.Height - issueListBox.Location.Y - DpiHelper.ToDevice(9);
            var issueListBoxSize = new Size(filterTagEdit.Width - DpiHelper.ToDevice(2), issueListBoxHeight);
            issueListBox.Size = issueListBoxSize;
        }

        /// <summary>
        /// Replaces the tags with the filters chosen in the drop-down, but keeps the first existing
        /// text filter and appends it after them, so a typed search survives the drop-down.
        /// </summary>
        private void FilterDropDown_Closed(object sender, EventArgs e)
        {
            var ddform = (CatendaHubTopicFilterDropDown)sender;
            // Only the first text filter is kept; FilterTagEdit_TagAdded normally leaves at most
            // one.
            CatendaHubTopicTextFilter bef = null;
            for (int i = 0; i < this.filterTagEdit.Tags.Count; i++)
            {
                if (this.filterTagEdit.Tags[i] is CatendaHubTopicTextFilter textFilter)
                {
                    bef = textFilter;
                    break;
                }
            }
            this.filterTagEdit.Tags.Clear();
            this.filterTagEdit.Tags.AddRange(ddform.GetFilters().Cast<ITag>());
            if (bef != null)
            {
                this.filterTagEdit.Tags.Add(bef);
            }
            SaveParameters();
            ApplyFilter();
        }

        private void SortValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Unlike the project and board handlers, this is not guarded by suppressUpdate, so a
            // programmatic index change also saves and re-filters.
            SaveParameters();
            ApplyFilter();
        }

        /// <summary>
        /// Reload is done entirely by the parent, which is expected to push fresh data back through
        /// the update methods.
        /// </summary>
        private void ReloadFlatButton_ButtonClick(object sender, EventArgs e)
        {
            var parent = Parent as CatendaHubPanel;
            parent.ReloadIssueBoardPanel();
        }

        #region クラスの解放処理

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        /// <param name="isManaged">マネージ リソースを解放する場合は true を指定し、false を指定すると、アンマネージ リソースを解放します。</param>
        protected override void Dispose(bool isManaged)
        {
            // Managed resources go first; the finally block makes sure the base class still
            // disposes even if dr throws.
            if (isManaged)
            {
                try
                {
                    dr();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the unmanaged path only the base class cleanup runs.
                base.Dispose(false);
            }
        }

        #endregion
    }
}
