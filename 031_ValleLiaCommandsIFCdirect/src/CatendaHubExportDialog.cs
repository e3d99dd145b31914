/*
 * A modal form for choosing a project and a model from the hub client, optionally creating a new
 * model, and entering a comment. The export command reads SelectedProject, SelectedModel and
 * Comment after OK. On first show it loads the projects, restores the last project id from
 * Application.Parameters, loads that project's models, and restores the last model id. On close it
 * saves the selected ids back. Server calls block on Task.Result while the form is disabled. The
 * suppressEvent flag makes handlers ignore selection changes made during a load, which prevents
 * nested reloads.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Web.CatendaHub;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.IFCdirect
{
    public class CatendaHubExportDialog : Form
    {
        Button cancelButton;
        Button okButton;
        FlatComboBox projectComboBox;
        FlatComboBox modelComboBox;
        FlatButton addModelButton;
        MultilineTextBox commentTextBox;
        Label label1;
        Label label2;
        Label label3;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// True while a load or an add is running. Every handler checks it, so Selected values set
        /// in code during that work do not start nested loads or state updates. FormClosed also
        /// skips saving while it is set.
        /// </summary>
        bool suppressEvent;

        CatendaHubClient client;
        /// <summary>
        /// Element i of each array is shown as combo box item i by its Name, and the Selected*
        /// properties index into these arrays. The arrays therefore must be rebuilt into their
        /// combo boxes whenever they are replaced.
        /// </summary>
        CatendaHubProject[] projects;
        CatendaHubModel[] models;

        public CatendaHubExportDialog(CatendaHubClient client)
        {
            // If construction throws, the finally block disposes the base form before the
            // exception propagates.
            var succeeded = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // Set after InitializeComponent, so it replaces the designer's None border.
                FormBorderStyle = FormBorderStyle.FixedDialog;

                suppressEvent = false;

                this.client = client;

                projects = Array.Empty<CatendaHubProject>();
                models = Array.Empty<CatendaHubModel>();

                EnableControls();

                succeeded = true;
            }
            finally
            {
                if (succeeded == false)
                    base.Dispose(true);
            }
        }

        void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatendaHubExportDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.projectComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.modelComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.addModelButton = new ValleLia.Forms.Controls.FlatButton();
            this.commentTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // projectComboBox
            // 
            resources.ApplyResources(this.projectComboBox, "projectComboBox");
            this.projectComboBox.FlatStyle = false;
            this.projectComboBox.ItemImageKeyArray = new string[0];
            this.projectComboBox.ItemWidth = 60;
            this.projectComboBox.Name = "projectComboBox";
            this.projectComboBox.SelectedChanged += new System.EventHandler(this.ProjectComboBox_SelectedChanged);
            // 
            // modelComboBox
            // 
            resources.ApplyResources(this.modelComboBox, "modelComboBox");
            this.modelComboBox.FlatStyle = false;
            this.modelComboBox.ItemImageKeyArray = new string[0];
            this.modelComboBox.ItemWidth = 60;
            this.modelComboBox.Name = "modelComboBox";
            this.modelComboBox.SelectedChanged += new System.EventHandler(this.ModelComboBox_SelectedChanged);
            // 
            // addModelButton
            // 
            resources.ApplyResources(this.addModelButton, "addModelButton");
            this.addModelButton.FlatStyle = false;
            this.addModelButton.Name = "addModelButton";
            this.addModelButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.MiddleLeft;
            this.addModelButton.ButtonClick += new System.EventHandler(this.AddModelButton_Clicked);
            // 
            // commentTextBox
            // 
            resources.ApplyResources(this.commentTextBox, "commentTextBox");
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.TextChanged += new System.EventHandler(this.CommentTextBox_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // CatendaHubExportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.projectComboBox);
            this.Controls.Add(this.modelComboBox);
            this.Controls.Add(this.addModelButton);
            this.Controls.Add(this.commentTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CatendaHubExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CatendaHubExportDialog_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public CatendaHubProject SelectedProject
        {
            get
            {
                // Selected is -1 when nothing is chosen. The resulting null makes the command's
                // SelectModel return false.
                if (projectComboBox.Selected < 0)
                    return (null);

                return (projects[projectComboBox.Selected]);
            }
        }

        public CatendaHubModel SelectedModel
        {
            get
            {
                if (modelComboBox.Selected < 0)
                    return (null);

                return (models[modelComboBox.Selected]);
            }
        }

        public string Comment
        {
            get { return (commentTextBox.Text); }
        }

        public bool HasComment
        {
            get
            {
                // Text counts as a comment only if some line has a non-whitespace character. For
                // example, "\r\n  \r\n" splits into the single entry "  ", which gives false.
                var commentText = commentTextBox.Text;
                if (string.IsNullOrEmpty(commentText))
                    return (false);

                var lines = commentText.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(lines[i]))
                        return (true);
                }

                return (false);
            }
        }

        void DisableControls()
        {
            this.Enabled = false;
        }

        void EnableControls()
        {
            this.Enabled = true;

            UpdateFocus();
        }

        void UpdateFocus()
        {
            // Focus moves from Cancel to OK only when OK is enabled and Cancel currently has
            // focus.
            if (okButton.Enabled == true)
            {
                if (cancelButton.Focused == true)
                    okButton.Focus();
            }
        }

        void UpdateComboBoxState()
        {
            projectComboBox.Enabled = (projectComboBox.Items.Count >= 1);
            modelComboBox.Enabled = (modelComboBox.Items.Count >= 1);

            UpdateFocus();
        }

        void UpdateButtonState()
        {
            // Adding a model needs a selected project. OK needs a selected model and a comment
            // with visible text.
            addModelButton.Enabled = (projectComboBox.Selected >= 0);

            okButton.Enabled = (modelComboBox.Selected >= 0 && HasComment);
        }

        void UpdateProjectComboBox()
        {
            projectComboBox.Items.Clear();
            // Selected is reset to -1 before refilling, then set to the first item, or left at -1
            // when the array is empty. Callers set suppressEvent first so that any resulting
            // change event is ignored.
            projectComboBox.Selected = -1;

            foreach (var project in projects)
                projectComboBox.Items.Add(project.Name);

            projectComboBox.Selected = (projects.Length >= 1 ? 0 : -1);
        }

        void UpdateModelComboBox()
        {
            modelComboBox.Items.Clear();
            modelComboBox.Selected = -1;

            foreach (var model in models)
                modelComboBox.Items.Add(model.Name);

            modelComboBox.Selected = (models.Length >= 1 ? 0 : -1);
        }

        void UpdateProjects()
        {
            try
            {
                // This method never cancels the token source. On any failure the list becomes
                // empty and the combo box is still rebuilt, with an error box unless the failure
                // was a lone cancel.
                var cts = new System.Threading.CancellationTokenSource();
                var task = this.client.GetProjectsAsync(cts.Token);
                this.projects = task.Result;
            }
            catch (AggregateException exception)
            {
                projects = Array.Empty<CatendaHubProject>();

                if ((exception.InnerExceptions.Count == 1) && (exception.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null))
                    return;

                string message = "Catenda Hubとの通信中にエラーが発生しました。";

                for (int i = 0; i < exception.InnerExceptions.Count; i++)
                {
                    message += "\r\n";
                    message += exception.InnerExceptions[i].Message;
                }

                Application.MessageBox.ShowError(message, this.Text);
            }

            UpdateProjectComboBox();
        }

        void UpdateModels()
        {
            try
            {
                // Models follow the currently selected project. With no project selected, the list
                // is emptied without a server call.
                var project = SelectedProject;
                if (project != null)
                {
                    var cts = new System.Threading.CancellationTokenSource();
                    var task = this.client.GetModelsAsync(project.Id, cts.Token);
                    this.models = task.Result;
                }
                else
                {
                    this.models = Array.Empty<CatendaHubModel>();
                }
            }
            catch (AggregateException exception)
            {
                this.models = Array.Empty<CatendaHubModel>();

                // A cancel shows no message; the model combo box is cleared to match the empty
                // models array before returning.
                if ((exception.InnerExceptions.Count == 1) && (exception.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null))
                {
                    UpdateModelComboBox();
                    return;
                }

                var message = "Catenda Hubとの通信中にエラーが発生しました。";

                for (int i = 0; i < exception.InnerExceptions.Count; i++)
                {
                    message += "\r\n";
                    message += exception.InnerExceptions[i].Message;
                }

                Application.MessageBox.ShowError(message, this.Text);
            }

            UpdateModelComboBox();
        }

        void LoadParameterProject()
        {
            const string ProjectKey = "CatendaHub.Project";
            var defaultValue = "";

            var projectId = Application.Parameters.GetString(ProjectKey, defaultValue);
            // Selects the project whose id matches the stored value. With no match, the first-item
            // default from UpdateProjectComboBox stays. The loop does not break, so if ids repeat,
            // the last match wins.
            for (int i = 0; i < projects.Length; i++)
            {
                if (projects[i].Id == projectId)
                    projectComboBox.Selected = i;
            }
        }

        void LoadParameterModel()
        {
            const string ModelKey = "CatendaHub.Model";
            var defaultValue = "";

            var modelId = Application.Parameters.GetString(ModelKey, defaultValue);
            for (int i = 0; i < models.Length; i++)
            {
                if (models[i].Id == modelId)
                    modelComboBox.Selected = i;
            }
        }

        /// <summary>
        /// Appends the created model to the end of models, then rebuilds the combo box and selects
        /// its last item. For example, with 3 models the new array has length 4, and the new model
        /// is at index 3, which is selected. On a server error the array is unchanged but the last
        /// existing model is selected. On a cancel the method returns before the combo box is
        /// touched.
        /// </summary>
        void CreateModel(string name)
        {
            try
            {
                var project = SelectedProject;
                if (project == null)
                    return;

                var cts = new System.Threading.CancellationTokenSource();
                var model = client.CreateModelAsync(project.Id, name, cts.Token).Result;

                var currentModels = models;
                // A null array yields a new array of length 1 holding only the created model.
                var newModels = new CatendaHubModel[(currentModels != null ? currentModels.Length + 1 : 1)];
                if ((currentModels != null) && (currentModels.Length >= 1))
                    currentModels.CopyTo(newModels, 0);

                newModels[newModels.Length - 1] = model;

                models = newModels;
            }
            catch (AggregateException exception)
            {
                if ((exception.InnerExceptions.Count == 1) && (exception.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null))
                    return;

                var message = "Catenda Hubとの通信中にエラーが発生しました。";

                for (int i = 0; i < exception.InnerExceptions.Count; i++)
                {
                    message += "\r\n";
                    message += exception.InnerExceptions[i].Message;
                }

                Application.MessageBox.ShowError(message, this.Text);
            }

            UpdateModelComboBox();

            var lastIndex = (modelComboBox.Items.Count - 1);
            modelComboBox.Selected = lastIndex;
        }

        void AddModel()
        {
            var title = "モデルの追加";
            var nameLabel = "モデル名";
            var name = "";
            string[] invalidNames = Array.Empty<string>();
            string result = null;

            // If the name dialog is cancelled, the method returns before any server call. The
            // invalid-name list passed is empty.
            if (ValleLia.Forms.NameInputDialog.Show(title, nameLabel, name, invalidNames, ref result) != DialogResult.OK)
                return;

            // The flag is held while the selection is set inside CreateModel, so change handlers
            // stay idle. Button and combo box states are refreshed explicitly afterwards.
            suppressEvent = true;

            DisableControls();

            CreateModel(result);

            UpdateComboBoxState();
            UpdateButtonState();

            EnableControls();

            suppressEvent = false;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The order matters. The project is restored before UpdateModels so that the models
            // come from the restored project, and the model can only be restored after the models
            // array is filled.
            if (suppressEvent == false)
            {
                suppressEvent = true;

                DisableControls();

                UpdateProjects();

                LoadParameterProject();

                UpdateModels();

                LoadParameterModel();

                UpdateComboBoxState();
                UpdateButtonState();

                EnableControls();

                suppressEvent = false;
            }
        }

        private void ProjectComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (suppressEvent == false)
            {
                suppressEvent = true;

                DisableControls();

                // A project change reloads the models and selects the first one. The saved model
                // id is restored only on first show.
                UpdateModels();

                UpdateComboBoxState();
                UpdateButtonState();

                EnableControls();

                suppressEvent = false;
            }
        }

        private void ModelComboBox_SelectedChanged(object sender, EventArgs e)
        {
            if (suppressEvent == false)
                UpdateButtonState();
        }

        private void AddModelButton_Clicked(object sender, EventArgs e)
        {
            if (suppressEvent == false)
                AddModel();
        }

        private void CommentTextBox_TextChanged(object sender, EventArgs e)
        {
            if (suppressEvent == false)
                UpdateButtonState();
        }

        private void CatendaHubExportDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, including Cancel, and stores each id that is currently
            // selected. LoadParameterProject and LoadParameterModel read these ids the next time
            // the dialog is shown.
            if (suppressEvent == false)
            {
                if (SelectedProject != null)
                {
                    {
                        string ProjectKey = "CatendaHub.Project";

                        Application.Parameters.set_String(ProjectKey, SelectedProject.Id);
                    }
                }

                if (SelectedModel != null)
                {
                    {
                        string ModelKey = "CatendaHub.Model";

                        Application.Parameters.set_String(ModelKey, SelectedModel.Id);
                    }
                }
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, the designer components are released first, and the finally block
            // makes sure the base Dispose still runs if that throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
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
    }
}
