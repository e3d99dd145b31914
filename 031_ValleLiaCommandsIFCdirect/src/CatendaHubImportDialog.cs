/*
 * A modal form in which the user chooses a Catenda Hub project, then a model of that project, then
 * a revision of that model, from three linked combo boxes. When the form is shown, and whenever an
 * upper selection changes, the lower lists are fetched from the client. Each fetch blocks on the
 * task's result, replaces its array and rebuilds its combo box from that array, so combo index i
 * always names array element i. A suppressEvent flag keeps the handlers from running again while a
 * refresh sets selections in code. The last project and model ids are read from application
 * parameters on show and written back on close. OK is enabled only while a revision is selected,
 * and callers read the Selected properties after the dialog closes.
 */
using ValleLia.Web.CatendaHub;
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// Catenda Hubインポート ダイアログ クラス
    /// </summary>
    public class CatendaHubImportDialog : Form
    {
        #region メンバ フィールド
        /// <summary>
        /// True while a refresh sequence runs; the selection handlers and the close handler check
        /// it, so selections changed by code during a rebuild start no nested fetches.
        /// </summary>
        private bool suppressEvent;
        /// <summary>
        /// Supplied by the caller and used for all three list fetches; the dialog never creates or
        /// disposes it.
        /// </summary>
        private CatendaHubClient client;
        /// <summary>
        /// This array and the two below match their combo boxes' items index for index; they start
        /// empty and are reset to empty on a failed fetch, so none of them is null.
        /// </summary>
        private CatendaHubProject[] projects;
        private CatendaHubModel[] models;
        private CatendaHubRevision[] revisions;
        #endregion

        #region 初期化 & 終了化

        /// <summary>
        /// コンストラクター
        /// </summary>
        public CatendaHubImportDialog(CatendaHubClient client)
        {
            // Dispose()検出用
            bool mightDispose = false;
            // mightDispose turns true only after every setup step; if any step throws, the finally
            // block disposes the half-built form before the exception leaves the constructor.
            try
            {
                // InitializeComponent()
                this.InitializeComponent();

                // フォント サイズを設定
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                // フォーム
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

                // メンバ変数
                this.suppressEvent = false;
                // The lists start empty and are filled only in OnShown, so the Selected properties
                // return null until then.
                this.client = client;
                this.projects = Array.Empty<CatendaHubProject>();
                this.models = Array.Empty<CatendaHubModel>();
                this.revisions = Array.Empty<CatendaHubRevision>();

                // コントロールの有効化
                EnableControls();

                // Dispose()検出用
                mightDispose = true;
            }
            finally
            {
                // Dispose()検出用
                if (!mightDispose)
                {
                    // Runs only on the failure path described above.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false。</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Dispose()検出用
            if (disposing)
            {
                // The designer components are disposed first, and base.Dispose(true) sits in
                // finally so the form's own cleanup runs even if that throws.
                try
                {
                    // components
                    if (this.components != null)
                    {
                        // コンポーネントのリソースを解放します
                        this.components.Dispose();
                    }
                }
                finally
                {
                    // 基本クラス
                    base.Dispose(true);
                }
            }
            else
            {
                // 基本クラス
                base.Dispose(false);
            }
        }

        /// <summary>
        /// 選択されている案件を取得する
        /// </summary>
        public CatendaHubProject SelectedProject
        {
            get
            {
                // A negative Selected means no selection; otherwise the same index is looked up in
                // the projects array.
                if (this.projectComboBox.Selected < 0)
                {
                    // オブジェクトを保護する
                    System.GC.KeepAlive(this);

                    // 終了
                    return null;
                }
                // Valid only because the combo box items were added from this array in the same
                // order.
                CatendaHubProject project = this.projects[this.projectComboBox.Selected];

                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // 終了
                return project;
            }
        }

        /// <summary>
        /// 選択されているモデルを取得する
        /// </summary>
        public CatendaHubModel SelectedModel
        {
            get
            {
                // Returns null when no model is selected, which also happens when the selected
                // project has no models.
                if (this.modelComboBox.Selected < 0)
                {
                    // オブジェクトを保護する
                    System.GC.KeepAlive(this);

                    // 終了
                    return null;
                }
                // Looks up the model at the combo box index, which matches the array because
                // UpdateModelComboBox builds the items from models.
                CatendaHubModel model = this.models[this.modelComboBox.Selected];

                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // 終了
                return model;
            }
        }

        /// <summary>
        /// 選択されているリビジョンを取得する
        /// </summary>
        public CatendaHubRevision SelectedRevision
        {
            get
            {
                // Returns null when no revision is selected; SelectRevision in the import command
                // then treats the dialog as having no choice.
                if (this.revisionComboBox.Selected < 0)
                {
                    // オブジェクトを保護する
                    System.GC.KeepAlive(this);

                    // 終了
                    return null;
                }
                // Looks up the revision at the combo box index, which matches the revisions array.
                CatendaHubRevision revision = this.revisions[this.revisionComboBox.Selected];

                // オブジェクトを保護する
                System.GC.KeepAlive(this);

                // 終了
                return revision;
            }
        }
        #endregion

        #region ダイアログ

        /// <summary>
        /// コントロールを無効にする
        /// </summary>
        private void DisableControls()
        {
            // Enabled
            this.Enabled = false;
        }

        /// <summary>
        /// コントロールを有効にする
        /// </summary>
        private void EnableControls()
        {
            // Enabled
            this.Enabled = true;
            // After the form is enabled again, focus moves to OK if that button is enabled.
            UpdateFocus();
        }

        /// <summary>
        /// フォーカスの状態を更新
        /// </summary>
        private void UpdateFocus()
        {
            // okButton
            if (this.okButton.Enabled)
            {
                // OK gets focus only when it is usable, so Enter confirms a ready selection.
                this.okButton.Focus();
            }

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// コンボボックスの状態を更新
        /// </summary>
        private void UpdateComboBoxState()
        {
            // 案件
            this.projectComboBox.Enabled = (this.projectComboBox.Items.Count > 0);

            // モデル
            this.modelComboBox.Enabled = (this.modelComboBox.Items.Count > 0);

            // リビジョン
            this.revisionComboBox.Enabled = (this.revisionComboBox.Items.Count > 0);

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ボタンの状態を更新
        /// </summary>
        private void UpdateButtonState()
        {
            // okButton
            this.okButton.Enabled = (this.revisionComboBox.Selected >= 0);

            // フォーカスを更新
            UpdateFocus();
        }

        /// <summary>
        /// 案件コンボ ボックスを更新
        /// </summary>
        private void UpdateProjectComboBox()
        {
            // projectComboBox
            this.projectComboBox.Items.Clear();
            // Clearing the selection before refilling keeps the selected index from pointing past
            // the new item list.
            this.projectComboBox.Selected = -1;
            for (int i = 0; i < this.projects.Length; i++)
            {
                // Each item is the project's name; the project id stays in the array and is read
                // through SelectedProject.
                this.projectComboBox.Items.Add(this.projects[i].Name);
            }
            // The first project is picked when any exist; otherwise ~0, which is -1, leaves
            // nothing selected.
            this.projectComboBox.Selected = (this.projects.Length > 0) ? 0 : ~0;

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// モデル コンボ ボックスを更新
        /// </summary>
        private void UpdateModelComboBox()
        {
            // modelComboBox
            this.modelComboBox.Items.Clear();
            // The model list is rebuilt the same way, with the selection cleared first.
            this.modelComboBox.Selected = -1;
            for (int i = 0; i < this.models.Length; i++)
            {
                // Models are shown by name and found again through the matching array index.
                this.modelComboBox.Items.Add(this.models[i].Name);
            }
            // The first model is picked when any exist; otherwise ~0 (-1) means no selection,
            // which later disables OK.
            this.modelComboBox.Selected = (this.models.Length > 0) ? 0 : ~0;

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// リビジョン コンボ ボックスを更新
        /// </summary>
        private void UpdateRevisionComboBox()
        {
            // revisionComboBox
            this.revisionComboBox.Items.Clear();
            // The revision list is rebuilt the same way, with the selection cleared first.
            this.revisionComboBox.Selected = -1;
            for (int i = 0; i < this.revisions.Length; i++)
            {
                // Each item has three lines: '#', the version and the comment; the creation time
                // converted to local time as yyyy/MM/dd HH:mm:ss; and the creator's name.
                this.revisionComboBox.Items.Add(
                    string.Format(
                    "#{0} {1} \r\n{2:yyyy/MM/dd HH:mm:ss} \r\n{3}",
                    this.revisions[i].Version,
                    this.revisions[i].Comment,
                    this.revisions[i].CreatedAt.Value.ToLocalTime(),
                    this.revisions[i].CreatedBy.Name));
            }
            // The first revision is preselected when any exist, so OK can be enabled without the
            // user choosing.
            this.revisionComboBox.Selected = (this.revisions.Length > 0) ? 0 : ~0;

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 案件を更新する
        /// </summary>
        private void UpdateProjects()
        {
            // projects
            try
            {
                // The token comes from a new local source; task.Result blocks the UI thread until
                // the list arrives and wraps any failure in an AggregateException.
                var source = new System.Threading.CancellationTokenSource();
                var token = source.Token;
                var task = this.client.GetProjectsAsync(token);
                this.projects = task.Result;
            }
            catch (AggregateException ex)
            {
                // エラーメッセージを表示します
                this.projects = Array.Empty<CatendaHubProject>();
                // A single inner TaskCanceledException counts as a cancel: no message is shown and
                // the method returns at once.
                if (ex.InnerExceptions.Count == 1 &&
                    ex.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null)
                {
                    // Cancel
                    return;
                }
                else
                {
                    // Error
                    string message = "Catenda Hubとの通信中にエラーが発生しました。";
                    // For a real error, each inner exception's message goes on its own line under
                    // the header.
                    for (int i = 0; i < ex.InnerExceptions.Count; i++)
                    {
                        message += "\r\n" + ex.InnerExceptions[i].Message;
                    }
                    // The message box is titled with this dialog's caption.
                    ValleLia.Application.MessageBox.ShowError(message, this.Text);
                }
            }

            // Project
            UpdateProjectComboBox();
        }

        /// <summary>
        /// モデルを更新する
        /// </summary>
        private void UpdateModels()
        {
            // models
            try
            {
                // Models depend on the project selected right now; with no project, the list is
                // emptied without calling the service.
                CatendaHubProject project = this.SelectedProject;
                if (project != null)
                {
                    var source = new System.Threading.CancellationTokenSource();
                    var token = source.Token;
                    // Models are fetched by project id.
                    var task = this.client.GetModelsAsync(project.Id, token);
                    this.models = task.Result;
                }
                else
                {
                    this.models = Array.Empty<CatendaHubModel>();
                }
            }
            catch (AggregateException ex)
            {
                // エラーメッセージを表示します
                this.models = Array.Empty<CatendaHubModel>();
                // On cancel the combo box is still rebuilt from the now empty array before
                // returning, so it never shows models from the old project.
                if (ex.InnerExceptions.Count == 1 &&
                    ex.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null)
                {
                    // Cancel
                    UpdateModelComboBox();
                    return;
                }
                else
                {
                    // Error
                    string message = "Catenda Hubとの通信中にエラーが発生しました。";
                    for (int i = 0; i < ex.InnerExceptions.Count; i++)
                    {
                        message += "\r\n" + ex.InnerExceptions[i].Message;
                    }
                    // After the error message, execution falls through, and the combo box is
                    // rebuilt from the empty array.
                    ValleLia.Application.MessageBox.ShowError(message, this.Text);
                }
            }

            // Model
            UpdateModelComboBox();
        }

        /// <summary>
        /// リビジョンを更新する
        /// </summary>
        private void UpdateRevisions()
        {
            // revisions
            try
            {
                // Revisions need both a selected project and a selected model; if either is
                // missing, the list is emptied without a request.
                CatendaHubProject project = this.SelectedProject;
                CatendaHubModel model = this.SelectedModel;
                if ((project != null) && (model != null))
                {
                    var source = new System.Threading.CancellationTokenSource();
                    var token = source.Token;
                    // Revisions are fetched by both project id and model id.
                    var task = this.client.GetRevisionsAsync(project.Id, model.Id, token);
                    this.revisions = task.Result;
                }
                else
                {
                    this.revisions = Array.Empty<CatendaHubRevision>();
                }
            }
            catch (AggregateException ex)
            {
                // エラーメッセージを表示します
                this.revisions = Array.Empty<CatendaHubRevision>();
                // On cancel, the revision combo box is rebuilt empty, so OK ends up disabled.
                if (ex.InnerExceptions.Count == 1 &&
                    ex.InnerExceptions[0] as System.Threading.Tasks.TaskCanceledException != null)
                {
                    // Cancel
                    UpdateRevisionComboBox();
                    return;
                }
                else
                {
                    // Error
                    string message = "Catenda Hubとの通信中にエラーが発生しました。";
                    for (int i = 0; i < ex.InnerExceptions.Count; i++)
                    {
                        message += "\r\n" + ex.InnerExceptions[i].Message;
                    }
                    // As with models, an error leaves an empty revision list and a disabled OK
                    // button.
                    ValleLia.Application.MessageBox.ShowError(message, this.Text);
                }
            }

            // Revision
            UpdateRevisionComboBox();
        }

        /// <summary>
        /// 案件パラメータ値を読み込む
        /// </summary>
        private void LoadParameterProject()
        {
            // Selected
            string defaultProject = "";
            // Reads the stored project id; if no project matches it, the first entry chosen by
            // UpdateProjectComboBox stays selected.
            string projectId = ValleLia.Application.Parameters.GetString("CatendaHub.Project", defaultProject);
            for (int i = 0; i < this.projects.Length; i++)
            {
                // Every match sets the selection, so if ids repeat, the last match wins.
                if (this.projects[i].Id == projectId)
                {
                    // Called from OnShown while suppressEvent is true, so this change does not
                    // start a model fetch; OnShown calls UpdateModels next itself.
                    this.projectComboBox.Selected = i;
                }
            }

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// モデルパラメータ値を読み込む
        /// </summary>
        private void LoadParameterModel()
        {
            // Selected
            string defaultModel = "";
            // Runs after UpdateModels, so only models of the selected project can match the stored
            // model id.
            string modelId = ValleLia.Application.Parameters.GetString("CatendaHub.Model", defaultModel);
            for (int i = 0; i < this.models.Length; i++)
            {
                if (this.models[i].Id == modelId)
                {
                    // As with the project, this selection is made under suppressEvent, and OnShown
                    // then fetches the revisions for it.
                    this.modelComboBox.Selected = i;
                }
            }

            // オブジェクトを保護する
            System.GC.KeepAlive(this);
        }
        #endregion

        #region OnXxxxx メソッド
        /// <summary>
        /// ダイアログの表示・初期化
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnShown(EventArgs e)
        {
            // 基本クラスを呼び出し
            base.OnShown(e);

            // イベント実行中の再実行防止
            if (!this.suppressEvent)
            {
                // イベント実行の開始
                this.suppressEvent = true;

                // コントロールを無効にする
                DisableControls();

                // 案件を更新
                UpdateProjects();

                // 案件パラメータ値を読み込む
                LoadParameterProject();

                // モデルの更新
                UpdateModels();

                // モデルパラメータ値を読み込む
                LoadParameterModel();

                // リビジョンの更新
                UpdateRevisions();

                // コンボボックスの状態を更新
                UpdateComboBoxState();

                // ボタンの状態を更新
                UpdateButtonState();

                // コントロールを有効にする
                EnableControls();

                // イベント実行中の再実行防止
                this.suppressEvent = false;
            }
        }

        /// <summary>
        /// 案件コンボボックスの選択変更
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void ProjectComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // イベント実行中の再実行防止
            if (!this.suppressEvent)
            {
                // イベント実行の開始
                this.suppressEvent = true;

                // コントロールを無効にする
                DisableControls();

                // モデルを更新
                UpdateModels();

                // リビジョンを更新
                UpdateRevisions();

                // コンボボックスの状態を更新
                UpdateComboBoxState();

                // ボタンの状態を更新
                UpdateButtonState();

                // コントロールを有効にする
                EnableControls();

                // イベント実行中の再実行防止
                this.suppressEvent = false;
            }
        }

        /// <summary>
        /// モデルコンボボックスの選択変更
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void ModelComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // イベント実行中の再実行防止
            if (!this.suppressEvent)
            {
                // イベント実行の開始
                this.suppressEvent = true;

                // コントロールを無効にする
                DisableControls();

                // リビジョンを更新
                UpdateRevisions();

                // コンボボックスの状態を更新
                UpdateComboBoxState();

                // ボタンの状態を更新
                UpdateButtonState();

                // コントロールを有効にする
                EnableControls();

                // イベント実行中の再実行防止
                this.suppressEvent = false;
            }
        }

        /// <summary>
        /// リビジョン コンボボックスの選択変更
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void RevisionComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // イベント実行中の再実行防止
            if (!this.suppressEvent)
            {
                // ボタンの状態を更新
                UpdateButtonState();
            }
        }

        /// <summary>
        /// ダイアログ閉じる
        /// </summary>
        /// <param name="sender">イベント送信元</param>
        /// <param name="e">イベント引数</param>
        private void CatendaHubImportDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // イベント実行中の再実行防止
            if (!this.suppressEvent)
            {
                // Runs on any close, OK or cancel, so the current project and model ids are stored
                // either way and restored on the next show.
                if (SelectedProject != null)
                {
                    // Only the id is stored; the name can change on the server without breaking
                    // the restore.
                    ValleLia.Application.Parameters.set_String("CatendaHub.Project", SelectedProject.Id);
                }
                if (SelectedModel != null)
                {
                    // The model id is stored separately, so a later show restores it only if that
                    // model is in the restored project.
                    ValleLia.Application.Parameters.set_String("CatendaHub.Model", SelectedModel.Id);
                }

                // オブジェクトを保護する
                System.GC.KeepAlive(this);
            }
        }
        #endregion

        /// <summary>
        /// エディタで生成された、デザイナのサポートに必要なメソッドです。 
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(CatendaHubImportDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.projectComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.modelComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.revisionComboBox = new ValleLia.Forms.Controls.FlatComboBox();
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
            // revisionComboBox
            // 
            resources.ApplyResources(this.revisionComboBox, "revisionComboBox");
            this.revisionComboBox.FlatStyle = false;
            this.revisionComboBox.ItemImageKeyArray = new string[0];
            this.revisionComboBox.ItemWidth = 60;
            this.revisionComboBox.Name = "revisionComboBox";
            this.revisionComboBox.SelectedChanged += new System.EventHandler(this.RevisionComboBox_SelectedChanged);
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
            // CatendaHubImportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.projectComboBox);
            this.Controls.Add(this.modelComboBox);
            this.Controls.Add(this.revisionComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CatendaHubImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CatendaHubImportDialog_FormClosed);
            this.ResumeLayout(false);

        }

        #region メンバ変数
        /// <summary>
        /// 必要なデザイナ変数。
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// OKボタン
        /// </summary>
        private System.Windows.Forms.Button okButton;

        /// <summary>
        /// projectComboBox
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox projectComboBox;

        /// <summary>
        /// modelComboBox
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox modelComboBox;

        /// <summary>
        /// revisionComboBox
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox revisionComboBox;

        /// <summary>
        /// label1
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// label2
        /// </summary>
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// label3
        /// </summary>
        private System.Windows.Forms.Label label3;
        #endregion
    }
}
