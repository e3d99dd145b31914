using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Web;
using ValleLia.Web.CatendaHub;
using ValleLia.Web.Imaging;
using ValleLia.Web.OAuth;
using Point = ValleLia.Math.Point;

namespace ValleLia.Drawing
{
    /// <summary>
    /// Panel for Catenda Hub.
    /// </summary>
    public class CatendaHubPanel : UserControl
    {
        private Container components = null;

        /// <summary>
        /// Gets the value of the Catenda Hub API client.
        /// </summary>
        private CatendaHubClient catendaHubClient;
        /// <summary>
        /// Gets the value of the object for canceling asynchronous processing over the lifetime of this panel.
        /// </summary>
        private CancellationTokenSource lifetimeCancelTokenSource;
        /// <summary>
        /// Gets the value of the object for canceling all asynchronous processing.
        /// </summary>
        private CancellationTokenSource allCancelTokenSource;
        /// <summary>
        /// Gets the value of the object for canceling the asynchronous process of the project.
        /// </summary>
        private CancellationTokenSource projectCancelTokenSource;
        /// <summary>
        /// Gets the value of the object for canceling the asynchronous process of the issue board.
        /// </summary>
        private CancellationTokenSource issueBoardCancelTokenSource;
        /// <summary>
        /// Gets the value of the object for canceling the asynchronous process of the topic.
        /// </summary>
        private CancellationTokenSource topicCancelTokenSource;

        /// <summary>
        /// Gets the user information of Catenda Hub.
        /// </summary>
        private CatendaHubUser currentUser;
        /// <summary>
        /// Gets the project information of Catenda Hub.
        /// </summary>
        private CatendaHubProject[] projects;
        /// <summary>
        /// Gets the issue board information of Catenda Hub.
        /// </summary>
        private CatendaHubIssueBoard[] issueBoards;
        /// <summary>
        /// Gets the topic information of Catenda Hub.
        /// </summary>
        private CatendaHubTopic[] topics;
        /// <summary>
        /// Gets the filtered topic information of Catenda Hub.
        /// </summary>
        private CatendaHubTopic[] filteringTopics;
        /// <summary>
        /// Gets the ID of the current project.
        /// </summary>
        private string currentProjectID;
        /// <summary>
        /// Gets the ID of the current issue board.
        /// </summary>
        private string currentIssueBoardID;
        /// <summary>
        /// Gets the ID of the current topic.
        /// </summary>
        private string currentTopicID;

        /// <summary>
        /// Gets the panel for login.
        /// </summary>
        private CatendaHubLoginPanel loginPanel;
        /// <summary>
        /// Gets the panel for error.
        /// </summary>
        private CatendaHubErrorPanel errorPanel;
        /// <summary>
        /// Gets the panel for issue board.
        /// </summary>
        private readonly CatendaHubIssueBoardPanel issueBoardPanel;
        /// <summary>
        /// Gets the panel for topic.
        /// </summary>
        private readonly CatendaHubTopicPanel topicPanel;
        /// <summary>
        /// Gets the panel for new issue.
        /// </summary>
        private readonly CatendaHubNewIssuePanel newIssuePanel;

        /// <summary>
        /// Gets the assignable users information of Catenda Hub.
        /// </summary>
        private CatendaHubAssignableUser[] assignableUsers;
        /// <summary>
        /// Gets the user information of Catenda Hub.
        /// </summary>
        private CatendaHubUser[] users;
        /// <summary>
        /// Gets the team information of Catenda Hub.
        /// </summary>
        private CatendaHubUser[] teams;
        /// <summary>
        /// Gets the label information of Catenda Hub.
        /// </summary>
        private CatendaHubLabel[] labels;
        /// <summary>
        /// Gets the issue status information of Catenda Hub.
        /// </summary>
        private CatendaHubIssueStatus[] issueStatuses;
        /// <summary>
        /// Gets the issue type information of Catenda Hub.
        /// </summary>
        private CatendaHubIssueType[] issueTypes;
        /// <summary>
        /// Gets the user icon information.
        /// </summary>
        private Dictionary<string, Image> userIcons;
        /// <summary>
        /// Gets the team icon information.
        /// </summary>
        private Dictionary<string, Image> teamIcons;

        /// <summary>
        /// Initializes a new instance of the <see cref="CatendaHubPanel"/> class.
        /// </summary>
        public CatendaHubPanel()
        {
            // Required for Windows Form Designer support.
            InitializeComponent();

            // Font initialization.
            Application.DpiHelper.SetupDefaultFont(this);

            // Instantiate the panel.
            this.loginPanel = new CatendaHubLoginPanel();
            this.errorPanel = new CatendaHubErrorPanel();
            this.issueBoardPanel = new CatendaHubIssueBoardPanel();
            this.topicPanel = new CatendaHubTopicPanel();
            this.newIssuePanel = new CatendaHubNewIssuePanel();

            // Stop layout of panels.
            this.loginPanel.SuspendLayout();
            this.errorPanel.SuspendLayout();
            this.issueBoardPanel.SuspendLayout();
            this.topicPanel.SuspendLayout();
            this.newIssuePanel.SuspendLayout();

            // Fills the panel to the screen for display.
            this.loginPanel.Dock = DockStyle.Fill;
            this.errorPanel.Dock = DockStyle.Fill;
            this.issueBoardPanel.Dock = DockStyle.Fill;
            this.topicPanel.Dock = DockStyle.Fill;
            this.newIssuePanel.Dock = DockStyle.Fill;

            // Add panel to control.
            this.Controls.Add(this.loginPanel);
            this.Controls.Add(this.errorPanel);
            this.Controls.Add(this.issueBoardPanel);
            this.Controls.Add(this.topicPanel);
            this.Controls.Add(this.newIssuePanel);

            // Restart layout of panels.
            this.loginPanel.ResumeLayout();
            this.errorPanel.ResumeLayout();
            this.issueBoardPanel.ResumeLayout();
            this.topicPanel.ResumeLayout();
            this.newIssuePanel.ResumeLayout();

            // Create Cancellation Token source of asynchronous processing.
            var lifetimeCancelTokenSource = new CancellationTokenSource();
            this.lifetimeCancelTokenSource = lifetimeCancelTokenSource;
            // Each source is linked to the one above it: lifetime, then all, then project, then
            // issue board, then topic. Cancelling any level also cancels every level below it, so
            // one cancel stops all work that depends on the data being replaced.
            var allCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(lifetimeCancelTokenSource.Token);
            this.allCancelTokenSource = allCancelTokenSource;
            var projectCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(allCancelTokenSource.Token);
            this.projectCancelTokenSource = projectCancelTokenSource;
            var issueBoardCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(projectCancelTokenSource.Token);
            this.issueBoardCancelTokenSource = issueBoardCancelTokenSource;
            this.topicCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(issueBoardCancelTokenSource.Token);

            // Create a Dictionary to retain user icon information.
            this.userIcons = new Dictionary<string, Image>();
            this.teamIcons = new Dictionary<string, Image>();
            // Starting in the constructor means the token check and the first data load run before
            // the control is shown. At that point Visible is false and Wait blocks without pumping
            // messages.
            PanelStart();
        }

        /// <summary>
        /// Releases all resources used by this.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources;<c>false</c> to release only unmanaged resources.</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Lifetime cancellation is in a try so that base.Dispose still runs if cancellation
            // callbacks throw.
            if (disposing)
            {
                try
                {
                    PurgeImplementation();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Releases all resources used by this.
        /// </summary>
        private void PurgeImplementation()
        {
            // This cancels every linked source and therefore all pending requests and
            // continuations for the panel.
            this.lifetimeCancelTokenSource?.Cancel();
            this.components?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Name = "CatendaHubPanel";
            ResumeLayout(false);
        }

        /// <summary>
        /// Gets the value of current user.
        /// </summary>
        public CatendaHubUser CurrentUser
        {
            get
            {
                return this.currentUser;
            }
        }

        /// <summary>
        /// Gets the value of projects.
        /// </summary>
        public CatendaHubProject[] Projects
        {
            get
            {
                return this.projects;
            }
        }

        /// <summary>
        /// Gets the value of issue boards.
        /// </summary>
        public CatendaHubIssueBoard[] IssueBoards
        {
            get
            {
                return this.issueBoards;
            }
        }

        /// <summary>
        /// Gets the value of topics.
        /// </summary>
        public CatendaHubTopic[] Topics
        {
            get
            {
                return this.topics;
            }
        }

        /// <summary>
        /// Gets the value of filtering topics.
        /// </summary>
        public CatendaHubTopic[] FilteringTopics
        {
            get
            {
                return this.filteringTopics;
            }
        }

        /// <summary>
        /// Gets the value of assignable users.
        /// </summary>
        public CatendaHubAssignableUser[] AssignableUsers
        {
            get
            {
                return this.assignableUsers;
            }
        }

        /// <summary>
        /// Gets the value of users.
        /// </summary>
        public CatendaHubUser[] Users
        {
            get
            {
                return this.users;
            }
        }

        /// <summary>
        /// Gets the value of teams.
        /// </summary>
        public CatendaHubUser[] Teams
        {
            get
            {
                return this.teams;
            }
        }

        /// <summary>
        /// Gets the value of labels.
        /// </summary>
        public CatendaHubLabel[] Labels
        {
            get
            {
                return this.labels;
            }
        }

        /// <summary>
        /// Gets the value of issue statuses.
        /// </summary>
        public CatendaHubIssueStatus[] IssueStatuses
        {
            get
            {
                return this.issueStatuses;
            }
        }

        /// <summary>
        /// Gets the value of issue types.
        /// </summary>
        public CatendaHubIssueType[] IssueTypes
        {
            get
            {
                return this.issueTypes;
            }
        }

        /// <summary>
        /// Gets the user icons.
        /// </summary>
        public Dictionary<string, Image> UserIcons
        {
            get
            {
                return this.userIcons;
            }
        }

        /// <summary>
        /// Gets the team icons.
        /// </summary>
        public Dictionary<string, Image> TeamIcons
        {
            get
            {
                return this.teamIcons;
            }
        }

        /// <summary>
        /// Gets the ID of the current project.
        /// </summary>
        public string CurrentProjectID
        {
            get
            {
                return this.currentProjectID;
            }
        }

        /// <summary>
        /// Gets the ID of the current issue board.
        /// </summary>
        public string CurrentIssueBoardID
        {
            get
            {
                return this.currentIssueBoardID;
            }
        }

        /// <summary>
        /// Gets the name of the current project.
        /// </summary>
        public string ProjectName
        {
            get
            {
                // This returns "" when no project matches the current ID. It throws if the
                // projects have not loaded yet.
                foreach (var project in this.projects)
                {
                    if (project.Id == this.currentProjectID)
                    {
                        string returnValue = project.Name;
                        GC.KeepAlive(this);
                        return returnValue;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
        }

        /// <summary>
        /// Gets the name of the current issue board.
        /// </summary>
        public string IssueBoardName
        {
            get
            {
                foreach (var issueBoard in this.issueBoards)
                {
                    if (issueBoard.Id == this.currentIssueBoardID)
                    {
                        string returnValue = issueBoard.Name;
                        GC.KeepAlive(this);
                        return returnValue;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
        }

        /// <summary>
        /// Gets the value of the current project.
        /// </summary>
        public CatendaHubProject CurrentProject
        {
            get
            {
                foreach (var project in this.projects)
                {
                    if (project.Id == this.currentProjectID)
                    {
                        return project;
                    }
                }
                GC.KeepAlive(this);
                // If the ID is not found, this falls back to the first element. It throws when the
                // array is empty, and it throws NullReferenceException before the first load.
                return this.projects[0];
            }
        }

        /// <summary>
        /// Gets the value of the current issue board.
        /// </summary>
        public CatendaHubIssueBoard CurrentIssueBoard
        {
            get
            {
                foreach (var issueBoard in this.issueBoards)
                {
                    if (issueBoard.Id == this.currentIssueBoardID)
                    {
                        return issueBoard;
                    }
                }
                GC.KeepAlive(this);
                // If the ID is not found, this falls back to the first board. It throws when no
                // boards have loaded.
                return this.issueBoards[0];
            }
        }

        /// <summary>
        /// Gets the value of the current topic.
        /// </summary>
        public CatendaHubTopic CurrentTopic
        {
            get
            {
                foreach (var topic in this.topics)
                {
                    if (topic.Id == this.currentTopicID)
                    {
                        return topic;
                    }
                }
                GC.KeepAlive(this);
                // If the ID is not found, this falls back to the first topic. It throws when the
                // board has no topics.
                return this.topics[0];
            }
        }

        /// <summary>
        /// Switch to the login panel.
        /// </summary>
        private void SwitchLoginPanel()
        {
            this.loginPanel.Show();
            this.loginPanel.Enabled = true;
            this.errorPanel.Hide();
            this.errorPanel.Enabled = false;
            this.issueBoardPanel.Hide();
            this.issueBoardPanel.Enabled = false;
            this.topicPanel.Hide();
            this.topicPanel.Enabled = false;
            this.newIssuePanel.Hide();
            this.newIssuePanel.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Switch to the error panel.
        /// </summary>
        private void SwitchErrorPanel()
        {
            this.errorPanel.Show();
            this.errorPanel.Enabled = true;
            this.loginPanel.Hide();
            this.loginPanel.Enabled = false;
            this.issueBoardPanel.Hide();
            this.issueBoardPanel.Enabled = false;
            this.topicPanel.Hide();
            this.topicPanel.Enabled = false;
            this.newIssuePanel.Hide();
            this.newIssuePanel.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Switch to the board panel.
        /// </summary>
        private void SwitchIssueBoardPanel()
        {
            this.issueBoardPanel.Show();
            this.issueBoardPanel.Enabled = true;
            this.errorPanel.Hide();
            this.errorPanel.Enabled = false;
            this.topicPanel.Hide();
            this.topicPanel.Enabled = false;
            this.newIssuePanel.Hide();
            this.newIssuePanel.Enabled = false;
            this.loginPanel.Hide();
            this.loginPanel.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Switch to the topic panel.
        /// </summary>
        private void SwitchTopicPanel()
        {
            this.topicPanel.Show();
            this.topicPanel.Enabled = true;
            this.errorPanel.Hide();
            this.errorPanel.Enabled = false;
            this.issueBoardPanel.Hide();
            this.issueBoardPanel.Enabled = false;
            this.newIssuePanel.Hide();
            this.newIssuePanel.Enabled = false;
            this.loginPanel.Hide();
            this.loginPanel.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Switch to the new issue panel.
        /// </summary>
        private void SwitchNewIssuePanel()
        {
            this.newIssuePanel.Show();
            this.newIssuePanel.Enabled = true;
            this.errorPanel.Hide();
            this.errorPanel.Enabled = false;
            this.topicPanel.Hide();
            this.topicPanel.Enabled = false;
            this.issueBoardPanel.Hide();
            this.issueBoardPanel.Enabled = false;
            this.loginPanel.Hide();
            this.loginPanel.Enabled = false;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Update all data.
        /// In the event of an error, switches to an error panel.
        /// </summary>
        private bool UpdateAllData()
        {
            Task<CatendaHubUser> taskCurrenUser = this.catendaHubClient.GetCurrentUser(this.allCancelTokenSource.Token);
            Task<CatendaHubProject[]> taskProject = this.catendaHubClient.GetProjectsAsync(this.allCancelTokenSource.Token);
            try
            {
                Wait(taskCurrenUser, taskProject);
            }
            catch (Exception exception)
            {
                CancelAllAsyncTasks();
                SwitchErrorPanel();
                ShowException(exception);
                GC.KeepAlive(this);
                return false;
            }
            this.currentUser = taskCurrenUser.Result;
            this.projects = taskProject.Result;
            // Sorting by name here fixes the order that ChangeProject indexes into, so an index
            // from the project list refers to this sorted array.
            Array.Sort(this.projects, CatendaHubProjectComparer.NameAscending);

            // The ID comes from LoadParameters or an earlier selection and may no longer exist on
            // the server.
            bool isFoundCurrentProject = true;
            if (!string.IsNullOrEmpty(this.currentProjectID))
            {
                foreach (var project in this.projects)
                {
                    // The flag stays true until a matching ID is found, so "true" here means the
                    // saved project is missing. When it is missing or empty, the first project by
                    // name is chosen, or "" if there are none. For example, a saved ID of "p9"
                    // against projects "p1" and "p2" gives "p1" after sorting.
                    isFoundCurrentProject = isFoundCurrentProject && (this.currentProjectID != project.Id);
                    if (!isFoundCurrentProject)
                    {
                        break;
                    }
                }
            }
            if (isFoundCurrentProject)
            {
                var projects = this.projects;
                if (projects.Length > 0)
                {
                    this.currentProjectID = projects[0].Id;
                }
                else
                {
                    this.currentProjectID = "";
                }
            }
            return UpdateProjectData();
        }

        /// <summary>
        /// Update the project information of Catenda Hub.
        /// In the event of an error, switches to an error panel.
        /// </summary>
        private bool UpdateProjectData()
        {
            Task<CatendaHubIssueBoard[]> taskIssueBoards = this.catendaHubClient.GetIssueBoardsAsync(this.currentProjectID, this.projectCancelTokenSource.Token);
            Task<CatendaHubAssignableUser[]> taskAssignableUsers = this.catendaHubClient.GetAssignableUsers(this.currentProjectID, this.projectCancelTokenSource.Token);
            Task<CatendaHubUser[]> taskUsers = this.catendaHubClient.GetMembersAsUserAndUnwrapAsync(this.currentProjectID, this.projectCancelTokenSource.Token);
            Task<CatendaHubUser[]> taskTeams = this.catendaHubClient.GetMembersAsTeamAndUnwrapAsync(this.currentProjectID, this.projectCancelTokenSource.Token);
            Task<CatendaHubLabel[]> taskLabels = this.catendaHubClient.GetLabels(this.currentProjectID, this.projectCancelTokenSource.Token);
            try
            {
                Wait(taskIssueBoards, taskAssignableUsers, taskUsers, taskTeams, taskLabels);
            }
            catch (Exception exception)
            {
                CancelAllAsyncTasks();
                SwitchErrorPanel();
                ShowException(exception);
                GC.KeepAlive(this);
                return false;
            }
            this.issueBoards = taskIssueBoards.Result;
            this.assignableUsers = taskAssignableUsers.Result;
            this.users = taskUsers.Result;
            this.teams = taskTeams.Result;
            this.labels = taskLabels.Result;

            // Icons are cleared before new avatar requests start, so icons from the old project do
            // not remain under IDs that are reused.
            this.userIcons.Clear();
            this.teamIcons.Clear();

            // Sort by Name.
            Array.Sort(this.issueBoards, CatendaHubIssueBoardComparer.NameAscending);
            Array.Sort(this.labels, CatendaHubLabelComparer.NameAscending);

            // Replace the current user with the matching project member.
            foreach (var user in this.users)
            {
                if (user.Id == this.currentUser.Id)
                {
                    this.currentUser = user;
                    break;
                }
            }

            // Make sure the current board is in the Issue boards.
            bool isFoundCurrentIssueBoard = true;
            if (!string.IsNullOrEmpty(this.currentIssueBoardID))
            {
                foreach (var issueBoard in this.issueBoards)
                {
                    isFoundCurrentIssueBoard = isFoundCurrentIssueBoard && (this.currentIssueBoardID != issueBoard.Id);
                    if (!isFoundCurrentIssueBoard)
                    {
                        break;
                    }
                }
            }
            if (isFoundCurrentIssueBoard)
            {
                var cgIssueBoards = this.issueBoards;
                if (cgIssueBoards.Length > 0)
                {
                    this.currentIssueBoardID = cgIssueBoards[0].Id;
                }
                else
                {
                    this.currentIssueBoardID = "";
                }
            }
            // Icons are requested only after the board data loads. A failure here returns before
            // avatar requests start for this project.
            if (!UpdateIssueBoardData())
            {
                return false;
            }
            UpdateUserIcons();
            UpdateTeamIcons();
            return true;
        }

        /// <summary>
        /// Update the issue board information of Catenda Hub.
        /// In the event of an error, switches to an error panel.
        /// </summary>
        private bool UpdateIssueBoardData()
        {
            Task<CatendaHubTopic[]> taskTopics = this.catendaHubClient.GetAllTopicsAsync(this.currentIssueBoardID, this.issueBoardCancelTokenSource.Token);
            Task<CatendaHubIssueStatus[]> taskIssueStatuses = this.catendaHubClient.GetIssueStatusesAsync(this.currentIssueBoardID, this.issueBoardCancelTokenSource.Token);
            Task<CatendaHubIssueType[]> taskIssueTypes = this.catendaHubClient.GetIssueTypesAsync(this.currentIssueBoardID, this.issueBoardCancelTokenSource.Token);
            try
            {
                Wait(taskTopics, taskIssueStatuses, taskIssueTypes);
            }
            catch (Exception exception)
            {
                CancelAllAsyncTasks();
                SwitchErrorPanel();
                ShowException(exception);
                GC.KeepAlive(this);
                return false;
            }
            this.topics = taskTopics.Result;
            this.issueStatuses = taskIssueStatuses.Result;
            this.issueTypes = taskIssueTypes.Result;

            // Make sure the current topic is in the topics.
            bool isFoundCurrentSTopic = true;
            if (!string.IsNullOrEmpty(this.currentTopicID))
            {
                foreach (var topic in this.topics)
                {
                    isFoundCurrentSTopic = isFoundCurrentSTopic && (this.currentTopicID != topic.Id);
                    if (!isFoundCurrentSTopic)
                    {
                        break;
                    }
                }
            }
            if (isFoundCurrentSTopic)
            {
                var topics = this.topics;
                if (topics.Length > 0)
                {
                    this.currentTopicID = topics[0].Id;
                }
                else
                {
                    this.currentTopicID = "";
                }
            }
            return true;
        }

        /// <summary>
        /// Cancel all asynchronous tasks.
        /// </summary>
        private void CancelAllAsyncTasks()
        {
            // Cancelling this source cancels project, board and topic work through the links.
            // Lifetime cancellation is left alone so the panel stays usable after an error.
            this.allCancelTokenSource.Cancel();
            // A cancelled source cannot be reset, so every source from this level down is rebuilt
            // and linked again to the live parent. If one of them were left out, later requests
            // would start already cancelled.
            this.allCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.lifetimeCancelTokenSource.Token);
            this.projectCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.allCancelTokenSource.Token);
            this.issueBoardCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.projectCancelTokenSource.Token);
            this.topicCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.issueBoardCancelTokenSource.Token);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancel asynchronous tasks for project data.
        /// </summary>
        private void CancelProjectAsyncTasks()
        {
            // Only project-level work and the levels below it are stopped. Requests under the
            // all-level source, such as the user and project list, keep running.
            this.projectCancelTokenSource.Cancel();
            this.projectCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.allCancelTokenSource.Token);
            this.issueBoardCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.projectCancelTokenSource.Token);
            this.topicCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.issueBoardCancelTokenSource.Token);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancel asynchronous tasks for issue board data.
        /// </summary>
        private void CancelIssueBoardAsyncTasks()
        {
            // Board-level work and topic-level work are stopped. Avatar requests tied to the
            // project source keep running.
            this.issueBoardCancelTokenSource.Cancel();
            this.issueBoardCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.projectCancelTokenSource.Token);
            this.topicCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.issueBoardCancelTokenSource.Token);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Cancel asynchronous tasks for the topic.
        /// </summary>
        private void CancelTopicAsyncTasks()
        {
            this.topicCancelTokenSource.Cancel();
            this.topicCancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.issueBoardCancelTokenSource.Token);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Update topic thumbnails.
        /// </summary>
        private void UpdateTopicThumbnails()
        {
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The requested size is 160 logical pixels scaled to the device DPI, for example 320
            // at 200% scaling.
            int deviceSize = Application.DpiHelper.ToDevice(160);
            for(int i = 0; i < this.topics.Length; i++)
            {
                // The token is read on every pass, but it does not change within this loop. The
                // continuation is skipped when the board is cancelled, and it runs only on
                // success, through the UI scheduler.
                var currentToken = this.issueBoardCancelTokenSource.Token;

                var topicId = this.topics[i].Id;
                // The topic ID is passed as continuation state so the callback knows which
                // thumbnail to update.
                this.catendaHubClient.GetTopicSnapshotWithThumbnailAsync(this.currentIssueBoardID, topicId, deviceSize, -1, currentToken)
                .ContinueWith(OnCompletedGetTopicThumbnail, topicId, currentToken, TaskContinuationOptions.OnlyOnRanToCompletion, taskScheduler);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Update comment snapshots.
        /// </summary>
        /// <param name="comments">The comments.</param>
        private void UpdateSnapshots(CatendaHubComment[] comments)
        {
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The requested size is 240 logical pixels scaled to the device DPI, for example 360
            // at 150% scaling.
            int deviceSize = Application.DpiHelper.ToDevice(240);
            for (int i = 0; i < comments.Length; i++)
            {
                var comment = comments[i];
                // Only comments that have a viewpoint have a snapshot to fetch.
                if (!string.IsNullOrEmpty(comment.ViewpointId))
                {
                    var currentToken = topicCancelTokenSource.Token;
                    // The topic ID and board ID are copied at request time, so the request targets
                    // the topic that was shown when it was issued.
                    var topicId = currentTopicID;
                    var issueBoardId = currentIssueBoardID;
                    this.catendaHubClient.GetSnapshotWithThumbnailAsync(issueBoardId, topicId, comment.ViewpointId, deviceSize, -1, currentToken)
                    .ContinueWith(OnCompletedGetSnapshot, comment.ViewpointId, currentToken, TaskContinuationOptions.OnlyOnRanToCompletion, taskScheduler);
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Update user icons.
        /// </summary>
        private void UpdateUserIcons()
        {
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            for (int i = 0; i < this.users.Length; i++)
            {
                var user = this.users[i];
                var currentToken = this.projectCancelTokenSource.Token;

                var currentProjectID = this.currentProjectID;
                this.catendaHubClient.GetAvatarAsync(
                    currentProjectID, user, currentToken)
                    .ContinueWith(OnCompletedGetUserIcon,
                    user.Id, currentToken, TaskContinuationOptions.OnlyOnRanToCompletion, taskScheduler);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Update team icons.
        /// </summary>
        private void UpdateTeamIcons()
        {
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            for (int i = 0; i < this.teams.Length; i++)
            {
                var team = this.teams[i];
                var currentToken = this.projectCancelTokenSource.Token;

                var currentProjectID = this.currentProjectID;
                this.catendaHubClient.GetAvatarAsync(
                    currentProjectID, team, currentToken)
                    .ContinueWith(OnCompletedGetTeamIcon,
                    team.Id, currentToken, TaskContinuationOptions.OnlyOnRanToCompletion, taskScheduler);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Called when topic thumbnail image is retrieved.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="key">The value of the Dictionary key.</param>
        private void OnCompletedGetTopicThumbnail(Task<ImageWithThumbnail> task, object key)
        {
            // This runs only after the task ran to completion, so reading Result does not throw
            // here. A null result means there is no image, and nothing changes.
            ImageWithThumbnail images = task.Result;
            if (images == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string topicId = (string)key;
            this.issueBoardPanel.UpdateTopicThumbnail(topicId, images.Thumbnail);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Called when comment snapshot image is retrieved.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="key">The dictionary key.</param>
        private void OnCompletedGetSnapshot(Task<ImageWithThumbnail> task, object key)
        {
            ImageWithThumbnail images = task.Result;
            if (images == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string viewpointId = (string)key;
            this.topicPanel.UpdateCommentImage(viewpointId, images.Original, images.Thumbnail);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Called when user icon image is retrieved.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="key">The dictionary key.</param>
        private void OnCompletedGetUserIcon(Task<Image> task, object key)
        {
            Image image = task.Result;
            if (image == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string userId = (string)key;
            // The icon is stored even when no panel is visible, so panels shown later can read it
            // from UserIcons.
            this.userIcons[userId] = image;
            // Only visible panels are pushed the new icon. Hidden panels are expected to read the
            // dictionaries when they are shown.
            if (this.topicPanel.Visible)
            {
                this.topicPanel.UpdateUserIcon(userId, image);
            }
            if (this.newIssuePanel.Visible)
            {
                this.newIssuePanel.UpdateUserIcon(userId, image);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Called when team icon image is retrieved.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="key">The dictionary key.</param>
        private void OnCompletedGetTeamIcon(Task<Image> task, object key)
        {
            Image image = task.Result;
            if (image == null)
            {
                GC.KeepAlive(this);
                return;
            }

            string teamId = (string)key;
            this.teamIcons[teamId] = image;
            if (this.topicPanel.Visible)
            {
                this.topicPanel.UpdateTeamIcon(teamId, image);
            }
            if (this.newIssuePanel.Visible)
            {
                this.newIssuePanel.UpdateTeamIcon(teamId, image);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Waits for the asynchronous task to finish.
        /// </summary>
        /// <param name="tasks">Tasks to wait.</param>
        private void Wait(params Task[] tasks)
        {
            // With no tasks, the method returns at once. Task.WaitAny with an empty array would
            // throw.
            if (tasks.Length <= 0)
            {
                return;
            }

            var taskList = new List<Task>(tasks);
            // DoEvents is pumped only when a visible handle and a message loop exist. This keeps
            // the UI responsive, and it also lets user input re-enter this panel before the wait
            // ends. Without a loop, the thread blocks until every task finishes.
            if (this.Visible && this.IsHandleCreated && System.Windows.Forms.Application.MessageLoop)
            {
                var arrayTask = taskList.ToArray();
                do
                {
                    System.Windows.Forms.Application.DoEvents();
                    // The wait times out after 100 ms, so the UI gets pumped about ten times a
                    // second. A result of -1 means no task finished within that time.
                    int completedIndex = Task.WaitAny(arrayTask, 100);
                    if (completedIndex >= 0)
                    {
                        // Waiting on a faulted or cancelled task throws its AggregateException.
                        // That stops the loop at the first failure and passes the error to the
                        // caller's catch, while the remaining tasks keep running.
                        if (taskList[completedIndex].IsFaulted || taskList[completedIndex].IsCanceled)
                        {
                            taskList[completedIndex].Wait();
                        }

                        // The list and the array are kept in the same order, so the index from
                        // WaitAny points to the same task in taskList.
                        taskList.RemoveAt(completedIndex);
                        arrayTask = taskList.ToArray();
                    }
                } while (taskList.Count >= 1);
            }
            else
            {
                do
                {
                    int completedIndex = Task.WaitAny(taskList.ToArray());
                    if (taskList[completedIndex].IsFaulted || taskList[completedIndex].IsCanceled)
                    {
                        taskList[completedIndex].Wait();
                    }

                    taskList.RemoveAt(completedIndex);
                } while (taskList.Count >= 1);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Show AggregateException details and stack trace.
        /// </summary>
        /// <param name="exception">The exception.</param>
        private void ShowException(Exception exception)
        {
            string errorText = null;
            if (exception is AggregateException aggregateException)
            {
                // Cancellation errors are dropped so that cancelling on purpose does not pop up an
                // error. If every inner exception is a cancellation, errorText stays null and no
                // message box appears.
                for (int i = 0; i < aggregateException.InnerExceptions.Count; i++)
                {
                    if (!(aggregateException.InnerExceptions[i] is OperationCanceledException))
                    {
                        errorText += "\r\n" + aggregateException.InnerExceptions[i].Message;
                    }
                }
            }
            else if (!(exception is OperationCanceledException))
            {
                errorText = exception.Message;
            }
            if (errorText != null)
            {
                // The message stays in Japanese and starts with a line break before the details,
                // so each error message from the aggregate appears on its own line.
                Application.MessageBox.ShowError("Catenda Hubとの通信中にエラーが発生しました。" + "\r\n" + errorText);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Saves the parameters to the parameter file.
        /// </summary>
        public void SaveParameters()
        {
            Application.Parameters.String["CatendaHub.Project"] = this.currentProjectID;
            Application.Parameters.String["CatendaHub.IssueBoard"] = this.currentIssueBoardID;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads the parameters from the parameter file.
        /// </summary>
        public void LoadParameters()
        {
            // The current values are the defaults, so a missing key leaves the ID as it is.
            this.currentProjectID = Application.Parameters.GetString("CatendaHub.Project", this.currentProjectID);
            this.currentIssueBoardID = Application.Parameters.GetString("CatendaHub.IssueBoard", this.currentIssueBoardID);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Start the Catenda Hub panel.
        /// </summary>
        public void PanelStart()
        {
            this.catendaHubClient = ServiceManager.GetService<CatendaHubClient>(Application.Parameters);
            // Blocking on Result runs in the constructor, on the UI thread, with no message pump.
            // A faulted or cancelled validation lands in the catch as an AggregateException.
            var taskValidate = this.catendaHubClient.ValidateTokenAsync(this.lifetimeCancelTokenSource.Token);
            try
            {
                if (taskValidate.Result)
                {
                    LoadParameters();
                    ShowIssueBoard();
                }
                else
                {
                    SwitchLoginPanel();
                }
            }
            catch (Exception exception)
            {
                SwitchErrorPanel();
                ShowException(exception);
            }
        }

        /// <summary>
        /// Displays the issue board.
        /// </summary>
        public void ShowIssueBoard()
        {
            try
            {
                this.issueBoardPanel.Enabled = false;
                // Drawing is suspended while all panels reload. The finally block always resumes
                // drawing and re-enables the board panel, even on an early return after an error.
                Application.Windows.SuspendDrawing(this);

                SwitchIssueBoardPanel();
                // Everything in flight is cancelled before a full reload, so results from an older
                // load cannot overwrite the new ones.
                CancelAllAsyncTasks();
                // On failure the error panel is already showing, so this returns without saving
                // parameters.
                if (!UpdateAllData())
                {
                    return;
                }
                // Saving after a successful load stores the IDs that were actually chosen,
                // including any fallbacks.
                SaveParameters();
                this.issueBoardPanel.UpdateAllData();
                // Thumbnails are cleared before new requests start, so old images from the
                // previous board are not kept.
                this.issueBoardPanel.ClearTopicThumbnails();
                this.issueBoardPanel.LoadParameters();
                UpdateTopicThumbnails();
            }
            finally
            {
                Application.Windows.ResumeDrawing(this, false);
                this.issueBoardPanel.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Displays the topic.
        /// </summary>
        /// <param name="topicId">The ID of topic.</param>
        public void ShowTopic(string topicId)
        {
            try
            {
                this.topicPanel.Enabled = false;
                Application.Windows.SuspendDrawing(this);
                // The ID must be set before the reload so the topic check in UpdateIssueBoardData
                // keeps it when it still exists.
                this.currentTopicID = topicId;
                SwitchTopicPanel();
                // Board-level and topic-level work for the previous topic is cancelled, including
                // pending thumbnail and snapshot continuations, so stale images are not applied to
                // the new view.
                CancelIssueBoardAsyncTasks();
                if (!UpdateIssueBoardData())
                {
                    return;
                }
                // A mismatch means UpdateIssueBoardData did not find the requested topic on the
                // refreshed board and replaced the ID, so the error panel is shown instead of a
                // different topic.
                if (this.currentTopicID == topicId)
                {
                    this.topicPanel.UpdateAllData();
                    this.topicPanel.ClearCommentImages();
                    this.topicPanel.LoadParameters();
                }
                else
                {
                    SwitchErrorPanel();
                }
            }
            finally
            {
                Application.Windows.ResumeDrawing(this, false);
                this.topicPanel.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Displays the new issue.
        /// </summary>
        public void ShowNewIssue()
        {
            try
            {
                this.newIssuePanel.Enabled = false;
                Application.Windows.SuspendDrawing(this);
                SwitchNewIssuePanel();
                this.newIssuePanel.UpdateData();
            }
            finally
            {
                Application.Windows.ResumeDrawing(this, false);
                this.newIssuePanel.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a picture.
        /// </summary>
        /// <param name="bitmap">Bitmap image.</param>
        public void AddPicture(Bitmap bitmap)
        {
            // The topic panel takes the attachment when it is visible. In every other case,
            // including while the board panel is shown, the new issue panel receives it.
            if (this.topicPanel.Visible)
            {
                this.topicPanel.AddPicture(bitmap);
            }
            else
            {
                this.newIssuePanel.AddPicture(bitmap);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Adds a viewpoint.
        /// </summary>
        /// <param name="bitmap">Viewpoint image.</param>
        /// <param name="point">Viewpoint value.</param>
        /// <param name="direction">Viewpoint direction.</param>
        /// <param name="upDirection">Viewpoint up direction.</param>
        /// <param name="guids">Object Guid's.</param>
        /// <param name="clippingPlanesDic">Clipping planes.</param>
        public void AddViewpoint(Bitmap bitmap, Point point, Point direction, Point upDirection, IList<string> guids, Dictionary<Point, Point> clippingPlanesDic)
        {
            if (this.topicPanel.Visible)
            {
                this.topicPanel.AddViewpoint(bitmap, point, direction, upDirection, guids, clippingPlanesDic);
            }
            else
            {
                this.newIssuePanel.AddViewpoint(bitmap, point, direction, upDirection, guids, clippingPlanesDic);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Set the object to be in the comment.
        /// </summary>
        /// <param name="guids">The object's guid.</param>
        public void AddTargetEntities(IList<string> guids)
        {
            if (this.topicPanel.Visible)
            {
                this.topicPanel.AddTargetEntities(guids);
            }
            else
            {
                this.newIssuePanel.AddTargetEntities(guids);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reloads the issue board panel.
        /// </summary>
        public void ReloadIssueBoardPanel()
        {
            try
            {
                this.issueBoardPanel.Enabled = false;
                CancelAllAsyncTasks();
                if (!UpdateAllData())
                {
                    return;
                }
                SaveParameters();
                this.issueBoardPanel.UpdateAllData();
                UpdateTopicThumbnails();
            }
            finally
            {
                this.issueBoardPanel.Enabled = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Changes the current project.
        /// </summary>
        /// <param name="index">The index of the project.</param>
        public void ChangeProject(int index)
        {
            if (index >= 0)
            {
                try
                {
                    this.issueBoardPanel.Enabled = false;
                    Application.Windows.SuspendDrawing(this);
                    // The index refers to the projects sorted by name. Negative values are
                    // ignored, and an index past the end throws.
                    this.currentProjectID = this.projects[index].Id;
                    CancelProjectAsyncTasks();
                    if (!UpdateProjectData())
                    {
                        return;
                    }
                    SaveParameters();
                    this.issueBoardPanel.UpdateProjectData();
                    this.issueBoardPanel.ClearTopicThumbnails();
                    // Filters are reset because the old ones may refer to labels, users or
                    // statuses from the previous project.
                    this.issueBoardPanel.SetDefaultFilters();
                    this.issueBoardPanel.SaveParameters();
                    UpdateTopicThumbnails();
                }
                finally
                {
                    Application.Windows.ResumeDrawing(this, false);
                    this.issueBoardPanel.Enabled = true;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Changes the current board.
        /// </summary>
        /// <param name="index">The index of the issue board.</param>
        public void ChangeIssueBoard(int index)
        {
            if (index >= 0)
            {
                try
                {
                    this.issueBoardPanel.Enabled = false;
                    Application.Windows.SuspendDrawing(this);
                    // The index refers to the boards sorted by name in UpdateProjectData.
                    this.currentIssueBoardID = this.issueBoards[index].Id;
                    CancelIssueBoardAsyncTasks();
                    if (!UpdateIssueBoardData())
                    {
                        return;
                    }
                    SaveParameters();
                    this.issueBoardPanel.UpdateIssueBoardData();
                    this.issueBoardPanel.ClearTopicThumbnails();
                    this.issueBoardPanel.SetDefaultFilters();
                    this.issueBoardPanel.SaveParameters();
                    UpdateTopicThumbnails();
                }
                finally
                {
                    Application.Windows.ResumeDrawing(this, false);
                    this.issueBoardPanel.Enabled = true;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Applies the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="comparer">The object comparer.</param>
        public void ApplyFilter(CatendaHubTopicFilter filter, IComparer<CatendaHubTopic> comparer)
        {
            // Sorting is applied to the filtered result. ShowPreviousTopic and ShowNextTopic step
            // through this order.
            this.filteringTopics = filter.Apply(this.topics);
            Array.Sort(this.filteringTopics, comparer);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reloads the topic panel.
        /// </summary>
        public void ReloadTopicPanel()
        {
            // The current topic is reloaded through ShowTopic, which also refreshes the board
            // data.
            ShowTopic(this.currentTopicID);
        }

        /// <summary>
        /// Refresh comment.
        /// </summary>
        public void RefreshComment()
        {
            // Comments and viewpoints use the topic token, so leaving the topic or changing it
            // cancels both requests.
            Task<CatendaHubComment[]> taskComments = this.catendaHubClient.GetCommentsAsync(this.currentIssueBoardID, this.currentTopicID, this.topicCancelTokenSource.Token);
            Task<CatendaHubViewpoint[]> taskViewpoints = this.catendaHubClient.GetViewpointsAsync(this.currentIssueBoardID, this.currentTopicID, this.topicCancelTokenSource.Token);
            try
            {
                Wait(taskComments, taskViewpoints);
            }
            catch (Exception exception)
            {
                CancelAllAsyncTasks();
                SwitchErrorPanel();
                ShowException(exception);
                GC.KeepAlive(this);
                return;
            }
            var comments = taskComments.Result;
            var viewpoints = taskViewpoints.Result;

            this.topicPanel.SetComments(comments);
            this.topicPanel.SetViewpoints(viewpoints);
            // Snapshots are requested after the comments are set, so the topic panel already has
            // entries for each viewpoint ID.
            UpdateSnapshots(comments);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shows the previous topic.
        /// </summary>
        public void ShowPreviousTopic()
        {
            string previousTopicId = "";
            // This finds the topic just before the current one in the filtered order. The result
            // is "" when the current topic is first or not in the list, and then nothing is shown.
            foreach (var topic in this.filteringTopics)
            {
                if (topic.Id == this.currentTopicID)
                {
                    break;
                }
                previousTopicId = topic.Id;
            }
            if (!string.IsNullOrEmpty(previousTopicId))
            {
                ShowTopic(previousTopicId);
            }
        }

        /// <summary>
        /// Shows the next topic.
        /// </summary>
        public void ShowNextTopic()
        {
            string nextTopicId = "";
            bool isTarget = false;
            // The first topic after the current one is chosen. The result is "" when the current
            // topic is last or missing.
            foreach (var topic in this.filteringTopics)
            {
                if (isTarget && string.IsNullOrEmpty(nextTopicId))
                {
                    nextTopicId = topic.Id;
                    break;
                }
                if (topic.Id == this.currentTopicID)
                {
                    isTarget = true;
                }
            }
            if (!string.IsNullOrEmpty(nextTopicId))
            {
                ShowTopic(nextTopicId);
            }
        }

        /// <summary>
        /// Changes the effective CommandProperty/CommandMenuItem.
        /// </summary>
        /// <param name="viewPointId">The ID for the viewpoint to jump to.</param>
        public void ShowCG(string viewPointId)
        {
            string delimiter = "|";
            // The command string uses "|" as a separator, so none of the IDs may contain "|".
            Application.MainForm.OnCommand("Cmd.Drawing.CatendaHubViewpoint" + delimiter + this.currentIssueBoardID + delimiter + this.currentTopicID + delimiter + viewPointId);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// "Back to Issue Board" is selected.
        /// </summary>
        public void BackToIssueBoard()
        {
            SwitchIssueBoardPanel();
        }

        /// <summary>
        /// Creates new topic.
        /// </summary>
        /// <param name="issueBoardId">The ID of issue board.</param>
        /// <param name="topicArgument">The argument of topic.</param>
        /// <param name="switchPanelIfError">Switch panel flag if error.</param>
        /// <param name="createdTopic">The information of created topic.</param>
        /// <returns><c>true</c> if the process ends normally, otherwise <c>false</c>.</returns>
        public bool CreateTopic(string issueBoardId, CatendaHubTopicArgument topicArgument, bool switchPanelIfError, ref CatendaHubTopic createdTopic)
        {
            Task<CatendaHubTopic> taskCreatedTopic;
            try
            {
                // Creation uses the topic token, so it is cancelled along with topic work when the
                // user switches board, project or topic.
                taskCreatedTopic = this.catendaHubClient.CreateTopicAsync(issueBoardId, topicArgument, this.topicCancelTokenSource.Token);
                Wait(taskCreatedTopic);
                createdTopic = taskCreatedTopic.Result;
            }
            catch (Exception exception)
            {
                // Callers choose whether a failure replaces the whole view. When it does not, the
                // error is only reported and the panel state stays as it was.
                if (switchPanelIfError)
                {
                    CancelAllAsyncTasks();
                    SwitchErrorPanel();
                }
                ShowException(exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Change a topic.
        /// </summary>
        /// <param name="issueBoardId">The ID of issue board.</param>
        /// <param name="topicId">The ID of topic.</param>
        /// <param name="topicArgument">The argument of topic.</param>
        /// <param name="switchPanelIfError">Switch panel flag if error.</param>
        /// <param name="updatedTopic">The information of updated topic.</param>
        /// <returns><c>true</c> if the process ends normally, otherwise <c>false</c>.</returns>
        public bool UpdateTopic(string issueBoardId, string topicId, CatendaHubTopicArgument topicArgument, bool switchPanelIfError, ref CatendaHubTopic updatedTopic)
        {
            Task<CatendaHubTopic> taskUpdatedTopic;
            try
            {
                taskUpdatedTopic = this.catendaHubClient.UpdateTopicAsync(issueBoardId, topicId, topicArgument, this.topicCancelTokenSource.Token);
                Wait(taskUpdatedTopic);
                updatedTopic = taskUpdatedTopic.Result;

                // A local copy of the updated topic replaces the old one, so the board list
                // updates without a full reload. The filter is applied again because the changed
                // fields may move the topic or remove it from the view.
                for (int i = 0; i < this.topics.Length; i++)
                {
                    var topic = this.Topics[i];
                    if (updatedTopic.Id == topic.Id)
                    {
                        this.topics[i] = updatedTopic;
                        this.issueBoardPanel.ApplyFilter();
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                if (switchPanelIfError)
                {
                    CancelAllAsyncTasks();
                    SwitchErrorPanel();
                }
                ShowException(exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates new viewpoint.
        /// </summary>
        /// <param name="issueBoardId">The ID of issue board.</param>
        /// <param name="topicId">The ID of topic.</param>
        /// <param name="viewpointArgument">The argument of viewpoint.</param>
        /// <param name="switchPanelIfError">Switch panel flag if error.</param>
        /// <param name="createdViewpoint">The information of created viewpoint.</param>
        /// <returns><c>true</c> if the process ends normally, otherwise <c>false</c>.</returns>
        public bool CreateViewpoint(string issueBoardId, string topicId, CatendaHubViewpointArgument viewpointArgument, bool switchPanelIfError, ref CatendaHubViewpoint createdViewpoint)
        {
            Task<CatendaHubViewpoint> taskCreatedViewpoint;
            try
            {
                taskCreatedViewpoint = this.catendaHubClient.CreateViewpointAsync(issueBoardId, topicId, viewpointArgument, this.topicCancelTokenSource.Token);
                Wait(taskCreatedViewpoint);
                createdViewpoint = taskCreatedViewpoint.Result;
            }
            catch (Exception exception)
            {
                if (switchPanelIfError)
                {
                    CancelAllAsyncTasks();
                    SwitchErrorPanel();
                }
                ShowException(exception);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create new comment.
        /// </summary>
        /// <param name="issueBoardId">The ID of issue board.</param>
        /// <param name="topicId">The ID of topic.</param>
        /// <param name="comment">The comment.</param>
        /// <param name="viewpointId">The ID of viewpoint.</param>
        /// <param name="switchPanelIfError">Switch panel flag if error.</param>
        /// <param name="createdComment">The information of created comment.</param>
        /// <returns><c>true</c> if the process ends normally, otherwise <c>false</c>.</returns>
        public bool CreateComment(string issueBoardId, string topicId, string comment, string viewpointId, bool switchPanelIfError, ref CatendaHubComment createdComment)
        {
            Task<CatendaHubComment> taskCreatedComment;
            try
            {
                taskCreatedComment = this.catendaHubClient.CreateCommentAsync(issueBoardId, topicId, comment, viewpointId, this.topicCancelTokenSource.Token);
                Wait(taskCreatedComment);
                createdComment = taskCreatedComment.Result;
            }
            catch (Exception exception)
            {
                if (switchPanelIfError)
                {
                    CancelAllAsyncTasks();
                    SwitchErrorPanel();
                }
                ShowException(exception);
                return false;
            }

            return true;
        }
    }
}
