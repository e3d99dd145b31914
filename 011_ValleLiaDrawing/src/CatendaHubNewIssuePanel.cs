/*
 * Hosts the form for composing a new issue: title, type, status, labels, optional due date,
 * description, requester and assignee, plus a comment with one attached image or viewpoint
 * snapshot. The parent panel calls UpdateData to copy its lookup arrays and icon maps and to reset
 * every field. Images arrive through AddPicture or AddViewpoint, either directly from the file
 * dialog and clipboard or from commands sent to the main form, and AddTargetEntities replaces the
 * viewpoint's entity GUIDs. Whether the delete-picture button is visible acts as the shared "image
 * attached" flag that SetControlPosition, DeletePictureFlatButton_ButtonClick and the layout code
 * all read. Owner-draw handlers paint colored icons and user or team avatars from the icon
 * dictionaries.
 */
namespace ValleLia.Drawing
{
    using static ValleLia.Application;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.IO;

    public partial class CatendaHubNewIssuePanel : System.Windows.Forms.UserControl
    {
        #region フィールド - private -


        /// <summary>
        /// Lookup data copied by reference from the parent panel in UpdateData. The value boxes,
        /// the label drop-down and the tag matching all index into or iterate these arrays, so they
        /// must be set before those handlers run.
        /// </summary>
        private ValleLia.Web.CatendaHub.CatendaHubAssignableUser[] assignableUsers;
        private ValleLia.Web.CatendaHub.CatendaHubLabel[] labels;
        private ValleLia.Web.CatendaHub.CatendaHubIssueStatus[] issueStatuses;
        private ValleLia.Web.CatendaHub.CatendaHubIssueType[] issueTypes;
        /// <summary>
        /// Avatar images keyed by user id and by team id. UpdateData builds new dictionaries from
        /// the parent's maps, so later UpdateUserIcon or UpdateTeamIcon calls change only this
        /// panel's copies.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Drawing.Image> userIcons;
        private System.Collections.Generic.Dictionary<string, System.Drawing.Image> teamIcons;

        /// <summary>
        /// The full-size image that was attached, as opposed to the scaled thumbnail shown in
        /// imagePictureBox. A null value means nothing is attached, and ImagePictureBox_MouseClick
        /// checks it before opening the preview.
        /// </summary>
        private System.Drawing.Image addImage;

        /// <summary>
        /// Viewpoint position and orientation. They are reset to Empty for a plain image and set by
        /// AddViewpoint. The preview drop-down is titled as a snapshot only when all three are
        /// non-empty.
        /// </summary>
        private ValleLia.Math.Point point;
        private ValleLia.Math.Point direction;
        private ValleLia.Math.Point upDirection;
        /// <summary>
        /// Entity GUIDs tied to the viewpoint. The value is null when none are known.
        /// AddTargetEntitiesFlatButton_CheckedChange appends them to the selection command.
        /// </summary>
        private System.Collections.Generic.IList<string> guids;
        /// <summary>
        /// Clipping planes passed in with a viewpoint. AddPicture sets this to null, and
        /// AddViewpoint then stores the caller's dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanesDic;

        /// <summary>
        /// The most recently opened image preview. A new one is created on each left click on the
        /// thumbnail.
        /// </summary>
        private CatendaHubImageDropDown catendaHubImageDropDown;

        #endregion


        #region CatendaHubNewIssuePanel
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CatendaHubNewIssuePanel()
        {
            // If construction fails partway, the control is disposed before the exception is
            // rethrown, so the child controls created so far are released.
            try
            {
                this.InitializeComponent();

                // Runs after InitializeComponent because the font setup needs the child controls
                // to exist.
                Application.DpiHelper.SetupDefaultFont(this);

                // Created empty so that icon updates arriving before the first UpdateData still
                // have a dictionary to write to.
                this.userIcons = new System.Collections.Generic.Dictionary<string, System.Drawing.Image>();
                this.teamIcons = new System.Collections.Generic.Dictionary<string, System.Drawing.Image>();

                // The delete, target-entities, label and help controls stay hidden until an image
                // or viewpoint is attached.
                deletePictureFlatButton.Visible = false;
                addTargetEntitiesFlatButton.Visible = false;
                targetEntitiesLabel.Visible = false;
                helpIconAddTargetEntities.Visible = false;

                // The delete button is hidden at this point, so this sizes the submit area for the
                // no-image layout.
                SetControlPosition();
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here; the child controls are
            // released by the base class.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        /// <summary>
        /// コンポーネント デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatendaHubNewIssuePanel));
            this.topicPanel = new System.Windows.Forms.Panel();
            this.dueCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.titleLabel = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.labelTagEdit = new ValleLia.Forms.Controls.TagEdit();
            this.labelsLabel = new System.Windows.Forms.Label();
            this.dueDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionMultilineTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
            this.titleValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.requestedValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.assignedValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.requestedLabel = new System.Windows.Forms.Label();
            this.assignedLabel = new System.Windows.Forms.Label();
            this.typeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.statusValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.submitPanel = new System.Windows.Forms.Panel();
            this.targetEntitiesLabel = new System.Windows.Forms.Label();
            this.submitFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.addTargetEntitiesFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.addCommentFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.commentMultilineTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
            this.imagePictureBox = new System.Windows.Forms.PictureBox();
            this.deletePictureFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.projectValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.issueBoardValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.backFlatButton = new ValleLia.Forms.Controls.FlatButton();
            this.commentGroupBox = new System.Windows.Forms.GroupBox();
            this.helpIconAddTargetEntities = new ValleLia.Forms.Controls.HelpIcon();
            this.topicPanel.SuspendLayout();
            this.submitPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
            this.commentGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // topicPanel
            // 
            resources.ApplyResources(this.topicPanel, "topicPanel");
            this.topicPanel.Controls.Add(this.dueCheckBox);
            this.topicPanel.Controls.Add(this.label1);
            this.topicPanel.Controls.Add(this.titleLabel);
            this.topicPanel.Controls.Add(this.typeLabel);
            this.topicPanel.Controls.Add(this.statusLabel);
            this.topicPanel.Controls.Add(this.labelTagEdit);
            this.topicPanel.Controls.Add(this.labelsLabel);
            this.topicPanel.Controls.Add(this.dueDateTimePicker);
            this.topicPanel.Controls.Add(this.descriptionLabel);
            this.topicPanel.Controls.Add(this.descriptionMultilineTextBox);
            this.topicPanel.Controls.Add(this.titleValueBox);
            this.topicPanel.Controls.Add(this.requestedValueBox);
            this.topicPanel.Controls.Add(this.assignedValueBox);
            this.topicPanel.Controls.Add(this.requestedLabel);
            this.topicPanel.Controls.Add(this.assignedLabel);
            this.topicPanel.Controls.Add(this.typeValueBox);
            this.topicPanel.Controls.Add(this.statusValueBox);
            this.topicPanel.Name = "topicPanel";
            // 
            // dueCheckBox
            // 
            resources.ApplyResources(this.dueCheckBox, "dueCheckBox");
            this.dueCheckBox.Name = "dueCheckBox";
            this.dueCheckBox.UseVisualStyleBackColor = true;
            this.dueCheckBox.CheckedChanged += new System.EventHandler(this.DueCheckBox_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // titleLabel
            // 
            resources.ApplyResources(this.titleLabel, "titleLabel");
            this.titleLabel.Name = "titleLabel";
            // 
            // typeLabel
            // 
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.Name = "typeLabel";
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // labelTagEdit
            // 
            resources.ApplyResources(this.labelTagEdit, "labelTagEdit");
            this.labelTagEdit.Name = "labelTagEdit";
            this.labelTagEdit.TagAdding += new System.EventHandler<ValleLia.Forms.Controls.TagAddingEventArgs>(this.LabelTagEdit_TagAdding);
            this.labelTagEdit.DropDown += new System.EventHandler(this.LabelTagEdit_DropDown);
            this.labelTagEdit.SizeChanged += new System.EventHandler(this.LabelTagEdit_SizeChanged);
            // 
            // labelsLabel
            // 
            resources.ApplyResources(this.labelsLabel, "labelsLabel");
            this.labelsLabel.Name = "labelsLabel";
            // 
            // dueDateTimePicker
            // 
            resources.ApplyResources(this.dueDateTimePicker, "dueDateTimePicker");
            this.dueDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dueDateTimePicker.MaxDate = new System.DateTime(2400, 12, 31, 0, 0, 0, 0);
            this.dueDateTimePicker.MinDate = new System.DateTime(1800, 1, 1, 0, 0, 0, 0);
            this.dueDateTimePicker.Name = "dueDateTimePicker";
            this.dueDateTimePicker.Value = new System.DateTime(2023, 6, 26, 0, 0, 0, 0);
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.Name = "descriptionLabel";
            // 
            // descriptionMultilineTextBox
            // 
            resources.ApplyResources(this.descriptionMultilineTextBox, "descriptionMultilineTextBox");
            this.descriptionMultilineTextBox.Name = "descriptionMultilineTextBox";
            // 
            // titleValueBox
            // 
            resources.ApplyResources(this.titleValueBox, "titleValueBox");
            this.titleValueBox.Name = "titleValueBox";
            // 
            // requestedValueBox
            // 
            this.requestedValueBox.Items.Add(resources.GetString("requestedValueBox.Items"));
            resources.ApplyResources(this.requestedValueBox, "requestedValueBox");
            this.requestedValueBox.Name = "requestedValueBox";
            this.requestedValueBox.OwnerDrawItem = true;
            this.requestedValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.requestedValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.RequestedValueBox_DrawItem);
            this.requestedValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.RequestedValueBox_MeasureItem);
            // 
            // assignedValueBox
            // 
            this.assignedValueBox.Items.Add(resources.GetString("assignedValueBox.Items"));
            resources.ApplyResources(this.assignedValueBox, "assignedValueBox");
            this.assignedValueBox.Name = "assignedValueBox";
            this.assignedValueBox.OwnerDrawItem = true;
            this.assignedValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.assignedValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.AssignedValueBox_DrawItem);
            this.assignedValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.AssignedValueBox_MeasureItem);
            // 
            // requestedLabel
            // 
            resources.ApplyResources(this.requestedLabel, "requestedLabel");
            this.requestedLabel.Name = "requestedLabel";
            // 
            // assignedLabel
            // 
            resources.ApplyResources(this.assignedLabel, "assignedLabel");
            this.assignedLabel.Name = "assignedLabel";
            // 
            // typeValueBox
            // 
            this.typeValueBox.Items.Add(resources.GetString("typeValueBox.Items"));
            this.typeValueBox.Items.Add(resources.GetString("typeValueBox.Items1"));
            this.typeValueBox.Items.Add(resources.GetString("typeValueBox.Items2"));
            this.typeValueBox.Items.Add(resources.GetString("typeValueBox.Items3"));
            resources.ApplyResources(this.typeValueBox, "typeValueBox");
            this.typeValueBox.Name = "typeValueBox";
            this.typeValueBox.OwnerDrawItem = true;
            this.typeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.typeValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.TypeValueBox_DrawItem);
            this.typeValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.TypeValueBox_MeasureItem);
            // 
            // statusValueBox
            // 
            this.statusValueBox.Items.Add(resources.GetString("statusValueBox.Items"));
            this.statusValueBox.Items.Add(resources.GetString("statusValueBox.Items1"));
            this.statusValueBox.Items.Add(resources.GetString("statusValueBox.Items2"));
            resources.ApplyResources(this.statusValueBox, "statusValueBox");
            this.statusValueBox.Name = "statusValueBox";
            this.statusValueBox.OwnerDrawItem = true;
            this.statusValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.statusValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.StatusValueBox_DrawItem);
            this.statusValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.StatusValueBox_MeasureItem);
            // 
            // submitPanel
            // 
            resources.ApplyResources(this.submitPanel, "submitPanel");
            this.submitPanel.Controls.Add(this.helpIconAddTargetEntities);
            this.submitPanel.Controls.Add(this.targetEntitiesLabel);
            this.submitPanel.Controls.Add(this.submitFlatButton);
            this.submitPanel.Controls.Add(this.addTargetEntitiesFlatButton);
            this.submitPanel.Controls.Add(this.addCommentFlatButton);
            this.submitPanel.Controls.Add(this.commentMultilineTextBox);
            this.submitPanel.Controls.Add(this.imagePictureBox);
            this.submitPanel.Controls.Add(this.deletePictureFlatButton);
            this.submitPanel.Name = "submitPanel";
            // 
            // targetEntitiesLabel
            // 
            resources.ApplyResources(this.targetEntitiesLabel, "targetEntitiesLabel");
            this.targetEntitiesLabel.Name = "targetEntitiesLabel";
            // 
            // submitFlatButton
            // 
            resources.ApplyResources(this.submitFlatButton, "submitFlatButton");
            this.submitFlatButton.FlatStyle = false;
            this.submitFlatButton.Name = "submitFlatButton";
            this.submitFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.submitFlatButton.ButtonClick += new System.EventHandler(this.SubmitFlatButton_Click);
            // 
            // addTargetEntitiesFlatButton
            // 
            resources.ApplyResources(this.addTargetEntitiesFlatButton, "addTargetEntitiesFlatButton");
            this.addTargetEntitiesFlatButton.CheckOnClick = true;
            this.addTargetEntitiesFlatButton.FlatStyle = false;
            this.addTargetEntitiesFlatButton.Name = "addTargetEntitiesFlatButton";
            this.addTargetEntitiesFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addTargetEntitiesFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.addTargetEntitiesFlatButton.CheckedChange += new System.EventHandler(this.AddTargetEntitiesFlatButton_CheckedChange);
            // 
            // addCommentFlatButton
            // 
            resources.ApplyResources(this.addCommentFlatButton, "addCommentFlatButton");
            this.addCommentFlatButton.ButtonImageKey = "Plus";
            this.addCommentFlatButton.FlatStyle = false;
            this.addCommentFlatButton.Name = "addCommentFlatButton";
            this.addCommentFlatButton.ShowImage = true;
            this.addCommentFlatButton.ShowText = false;
            this.addCommentFlatButton.ButtonClick += new System.EventHandler(this.AddCommentButton_ButtonClick);
            // 
            // commentMultilineTextBox
            // 
            resources.ApplyResources(this.commentMultilineTextBox, "commentMultilineTextBox");
            this.commentMultilineTextBox.Name = "commentMultilineTextBox";
            // 
            // imagePictureBox
            // 
            resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
            this.imagePictureBox.Name = "imagePictureBox";
            this.imagePictureBox.TabStop = false;
            this.imagePictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ImagePictureBox_MouseClick);
            // 
            // deletePictureFlatButton
            // 
            this.deletePictureFlatButton.ButtonImageKey = "InterferenceDelete";
            this.deletePictureFlatButton.FlatStyle = false;
            resources.ApplyResources(this.deletePictureFlatButton, "deletePictureFlatButton");
            this.deletePictureFlatButton.Name = "deletePictureFlatButton";
            this.deletePictureFlatButton.ShowImage = true;
            this.deletePictureFlatButton.ShowText = false;
            this.deletePictureFlatButton.ButtonClick += new System.EventHandler(this.DeletePictureFlatButton_ButtonClick);
            // 
            // projectValueBox
            // 
            resources.ApplyResources(this.projectValueBox, "projectValueBox");
            this.projectValueBox.Name = "projectValueBox";
            this.projectValueBox.ReadOnly = true;
            this.projectValueBox.ShowToolTipWhenOverflow = true;
            // 
            // issueBoardValueBox
            // 
            resources.ApplyResources(this.issueBoardValueBox, "issueBoardValueBox");
            this.issueBoardValueBox.Name = "issueBoardValueBox";
            this.issueBoardValueBox.ReadOnly = true;
            this.issueBoardValueBox.ShowToolTipWhenOverflow = true;
            // 
            // backFlatButton
            // 
            resources.ApplyResources(this.backFlatButton, "backFlatButton");
            this.backFlatButton.FlatStyle = false;
            this.backFlatButton.Name = "backFlatButton";
            this.backFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.backFlatButton.ButtonClick += new System.EventHandler(this.BackFlatButton_Click);
            // 
            // commentGroupBox
            // 
            resources.ApplyResources(this.commentGroupBox, "commentGroupBox");
            this.commentGroupBox.Controls.Add(this.submitPanel);
            this.commentGroupBox.Name = "commentGroupBox";
            this.commentGroupBox.TabStop = false;
            // 
            // helpIconAddTargetEntities
            // 
            resources.ApplyResources(this.helpIconAddTargetEntities, "helpIconAddTargetEntities");
            this.helpIconAddTargetEntities.Name = "helpIconAddTargetEntities";
            this.helpIconAddTargetEntities.PageName = "CatendaHubAddTargetEntities";
            // 
            // CatendaHubNewIssuePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.backFlatButton);
            this.Controls.Add(this.projectValueBox);
            this.Controls.Add(this.issueBoardValueBox);
            this.Controls.Add(this.topicPanel);
            this.Controls.Add(this.commentGroupBox);
            this.Name = "CatendaHubNewIssuePanel";
            this.topicPanel.ResumeLayout(false);
            this.topicPanel.PerformLayout();
            this.submitPanel.ResumeLayout(false);
            this.submitPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
            this.commentGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Child controls created by InitializeComponent. The four drop-down value boxes are
        /// owner-drawn, and the handlers in the event region paint their items.
        /// </summary>
        private System.Windows.Forms.Panel topicPanel;
        private TagEdit labelTagEdit;
        private System.Windows.Forms.Label labelsLabel;
        private System.Windows.Forms.DateTimePicker dueDateTimePicker;
        private System.Windows.Forms.Label descriptionLabel;
        private MultilineTextBox descriptionMultilineTextBox;
        private ValueBox titleValueBox;
        /// <summary>
        /// requestedValueBox and assignedValueBox hold a placeholder string at index 0 and
        /// assignable-user objects from index 1 on. Their measure and draw handlers cast items
        /// based on that layout.
        /// </summary>
        private ValueBox requestedValueBox;
        private ValueBox assignedValueBox;
        private System.Windows.Forms.Label requestedLabel;
        private System.Windows.Forms.Label assignedLabel;
        private ValueBox typeValueBox;
        private ValueBox statusValueBox;
        private System.Windows.Forms.Panel submitPanel;
        private MultilineTextBox commentMultilineTextBox;
        private System.Windows.Forms.PictureBox imagePictureBox;
        private FlatButton deletePictureFlatButton;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label typeLabel;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox dueCheckBox;
        private ValueBox projectValueBox;
        private ValueBox issueBoardValueBox;
        private FlatButton backFlatButton;
        private FlatButton addCommentFlatButton;
        private FlatButton submitFlatButton;
        private System.Windows.Forms.GroupBox commentGroupBox;
        private System.Windows.Forms.Label targetEntitiesLabel;
        /// <summary>
        /// This is a check-on-click toggle. Its checked state starts or ends the target-entity
        /// selection through commands sent to the main form.
        /// </summary>
        private FlatButton addTargetEntitiesFlatButton;
        private ValleLia.Forms.Controls.HelpIcon helpIconAddTargetEntities;
        private System.ComponentModel.IContainer components;


        #region その他のスタッフ
        // 指定位置にコントロールを表示
        private void SetControlPosition()
        {
            // The delete button's visibility stands for "an image is attached". Example at a scale
            // where ToDevice returns its argument: a 135-pixel-high thumbnail gives a submit panel
            // 66 + 135 + 6 = 207 pixels high; with no image the panel is 66 pixels high.
            if (this.deletePictureFlatButton.Visible)
            {
                System.Drawing.Size submitPanelSize = this.submitPanel.Size;

                int imageHeight = this.imagePictureBox.Height;
                int addTargetEntitiesHeight = Application.DpiHelper.ToDevice(66) + imageHeight;
                int commentHeight = Application.DpiHelper.ToDevice(6) + addTargetEntitiesHeight;

                System.Drawing.Size size = new System.Drawing.Size(submitPanelSize.Width, commentHeight);
                submitPanel.Size = size;
            }
            else
            {
                System.Drawing.Size submitPanelSize = submitPanel.Size;

                System.Drawing.Size size = new System.Drawing.Size(submitPanelSize.Width, Application.DpiHelper.ToDevice(66));
                submitPanel.Size = size;
            }

            // The group box is always 23 device units taller than the submit panel inside it. In
            // the example above it becomes 230 pixels with an image and 89 pixels without one.
            System.Drawing.Size sizeOfSubmitPanel = this.submitPanel.Size;
            System.Drawing.Size sizeOfCommentGroupBox = this.commentGroupBox.Size;

            int height = sizeOfSubmitPanel.Height + Application.DpiHelper.ToDevice(23);
            System.Drawing.Size size1 = new System.Drawing.Size(sizeOfCommentGroupBox.Width, height);
            commentGroupBox.Size = size1;
        }

        /// <summary>
        /// Fills both drop-downs with the status and type objects themselves. A parallel array of
        /// names becomes DispleyTexts, and the draw handlers cast items back to read Name and
        /// Color.
        /// </summary>
        private void UpdateStatusesAndTypes()
        {
            var parent = this.Parent;

            ValleLia.Web.CatendaHub.CatendaHubIssueStatus[] issueStatuses = this.issueStatuses;
            int count1 = issueStatuses.Length;
            string[] displeyTexts1 = new string[count1];
            for (int i = 0; i < issueStatuses.Length; i++)
            {
                var status = issueStatuses[i];
                displeyTexts1[i] = status.Name;
            }
            // Clearing first drops the resource-supplied items added by InitializeComponent, so
            // the only items left are the ones loaded from the parent panel.
            statusValueBox.Items.Clear();
            statusValueBox.Items.AddRange(issueStatuses);
            statusValueBox.DispleyTexts = displeyTexts1;

            ValleLia.Web.CatendaHub.CatendaHubIssueType[] issueTypes = this.issueTypes;
            int count2 = issueTypes.Length;
            string[] displeyTexts2 = new string[count2];
            for (int i = 0; i < issueTypes.Length; i++)
            {
                var status = issueTypes[i];
                displeyTexts2[i] = status.Name;
            }
            typeValueBox.Items.Clear();
            typeValueBox.Items.AddRange(issueTypes);
            typeValueBox.DispleyTexts = displeyTexts2;

            // The first status and the first type become the defaults.
            statusValueBox.SelectedIndex = 0;
            typeValueBox.SelectedIndex = 0;
        }

        private void UpdateUsersBoardsValueBox()
        {
            // Both boxes are rebuilt the same way so that the same index refers to the same user
            // in each. Index 0 is always the placeholder string, which the draw and invalidate
            // code rely on.
            this.assignedValueBox.Items.Clear();
            this.requestedValueBox.Items.Clear();

            object item1 = "未設定";
            this.assignedValueBox.Items.Add(item1);
            object item2 = "未設定";
            this.requestedValueBox.Items.Add(item2);

            var assignableUsers = this.assignableUsers;
            for (int i = 0; i < assignableUsers.Length; i++)
            {
                var user = assignableUsers[i];

                this.assignedValueBox.Items.Add(user);
                this.requestedValueBox.Items.Add(user);
            }

            // The assignee defaults to the placeholder. The requester defaults to the first real
            // user when there is one. Example: three users give 4 items and select index 1; no
            // users give 1 item and select index 0.
            this.assignedValueBox.SelectedIndex = 0;
            if (this.requestedValueBox.Items.Count > 1)
            {
                this.requestedValueBox.SelectedIndex = 1;
            }
            else
            {
                this.requestedValueBox.SelectedIndex = 0;
            }
        }

        private void UplodadImageFile()
        {
            // The dialog opens in the folder stored under a command-named parameter key. After a
            // successful pick, that key is updated with the chosen file's folder.
            var ofd = new System.Windows.Forms.OpenFileDialog();

            string cmd = "Cmd.Drawing.AddSnapshotFolderFotCatendaHub";
            ofd.InitialDirectory = Application.Parameters.GetDirectory(cmd);

            ofd.RestoreDirectory = true;
            ofd.Title = "ファイルを開く";
            ofd.Filter = "画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)|*.bmp;*.jpg;*.gif;*.tif;*.png";
            if (Application.ModalDialog.Show(ofd) == System.Windows.Forms.DialogResult.OK)
            {
                var image = Application.Tools.CreateImage(ofd.FileName);

                // An image is attached only when loading succeeds. The folder is remembered even
                // when the image could not be created.
                if (image != null)
                {
                    this.AddPicture(image);
                }
                string ofdFileName = "Cmd.Drawing.AddSnapshotFolderFotCatendaHub";
                Application.Parameters.set_String(ofdFileName, System.IO.Path.GetDirectoryName(ofd.FileName));
            }
        }

        private void UplodadImageCapture()
        {
            // Sends "Cmd.Drawing.Capture|CatendaHub" to the main form. The panel itself is not
            // changed here.
            string command = "CatendaHub";
            string cmd = $"Cmd.Drawing.Capture|{command}";

            Application.MainForm.OnCommand(cmd);
        }

        private void UplodadImageClipboard()
        {
            // Does nothing unless the clipboard currently holds an image.
            if (System.Windows.Forms.Clipboard.ContainsImage())
            {
                System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();

                if (image != null)
                {
                    this.AddPicture(image);
                }
            }
        }

        /// <summary>
        /// Builds a command with the view number at the end. For example, num 3 gives
        /// "Cmd.Drawing.AddSnapshotForCatendaHub|AroundView|3". The same format is used to query
        /// status in ToolStripMenuItemAddComment_DropDownOpening.
        /// </summary>
        private void UplodadImageAroundView(int num)
        {
            string cmdSecond ="AroundView|";
            string cmdThird = $"{num}";
            string cmd = $"Cmd.Drawing.AddSnapshotForCatendaHub|{cmdSecond}{cmdThird}";

            Application.MainForm.OnCommand(cmd);
        }

        private void AddSnapshotCGView()
        {
            // Sends the same "…|CG" command whose status decides, in AddCommentButton_ButtonClick,
            // whether the snapshot menu entry is enabled.
            string command = "CG";
            string cmd = $"Cmd.Drawing.AddSnapshotForCatendaHub|{command}";
            Application.MainForm.OnCommand(cmd);
        }

        /// <summary>
        /// Index 0 is the placeholder string, so the index &gt;= 1 test must come before the cast.
        /// A box is repainted only when its selected user matches the id, because avatars appear
        /// only in the edit portion of the box.
        /// </summary>
        private void InvalidateUser(string userId)
        {
            if (this.assignedValueBox.SelectedIndex >= 1
             && ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)this.assignedValueBox.SelectedItem).UserId == userId)
            {
                this.assignedValueBox.Invalidate();
            }
            if (this.requestedValueBox.SelectedIndex >= 1
             && ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)this.requestedValueBox.SelectedItem).UserId == userId)
            {
                this.requestedValueBox.Invalidate();
            }
        }

        /// <summary>
        /// Uses the same placeholder guard as InvalidateUser, but matches on TeamId, so a new team
        /// avatar repaints only the box showing that team.
        /// </summary>
        private void InvalidateTeam(string teamId)
        {
            if (this.assignedValueBox.SelectedIndex >= 1
             && ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)this.assignedValueBox.SelectedItem).TeamId == teamId)
            {
                this.assignedValueBox.Invalidate();
            }
            if (this.requestedValueBox.SelectedIndex >= 1
             && ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)this.requestedValueBox.SelectedItem).TeamId == teamId)
            {
                this.requestedValueBox.Invalidate();
            }
        }

        /// <summary>
        /// The parent must be the hub panel, because its lookup data, icon maps, project name and
        /// board name are read here without a null check.
        /// </summary>
        public void UpdateData()
        {
            var parent = this.Parent as CatendaHubPanel;

            assignableUsers = parent.AssignableUsers;
            labels = parent.Labels;
            issueStatuses = parent.IssueStatuses;
            issueTypes = parent.IssueTypes;
            userIcons = new System.Collections.Generic.Dictionary<string, System.Drawing.Image>(parent.UserIcons);
            teamIcons = new System.Collections.Generic.Dictionary<string, System.Drawing.Image>(parent.TeamIcons);

            projectValueBox.Text = parent.ProjectName;
            issueBoardValueBox.Text = parent.IssueBoardName;

            // Every editable field is reset so that each new issue starts blank.
            titleValueBox.Value = "";
            labelTagEdit.Clear();
            descriptionMultilineTextBox.Text = "";

            // The due date is preset to now but stays disabled until the checkbox is ticked;
            // DueCheckBox_CheckedChanged keeps the two in step.
            var now = System.DateTime.Now;
            dueDateTimePicker.Value = now;
            dueDateTimePicker.Enabled = false;
            dueCheckBox.Checked = false;

            // Must run after the arrays above are assigned, because both fill methods read the
            // fields.
            UpdateStatusesAndTypes();
            UpdateUsersBoardsValueBox();

            // Clears the attachment directly instead of through
            // DeletePictureFlatButton_ButtonClick, so no selection-cancel command is sent to the
            // main form.
            addImage = null;
            imagePictureBox.Visible = false;
            deletePictureFlatButton.Visible = false;
            addTargetEntitiesFlatButton.Visible = false;
            targetEntitiesLabel.Visible = false;
            helpIconAddTargetEntities.Visible = false;
            this.commentMultilineTextBox.Text = "";
            SetControlPosition();
        }

        /// <summary>
        /// The indexer adds a new icon or replaces an existing one. A repaint follows only if that
        /// user is currently selected.
        /// </summary>
        public void UpdateUserIcon(string id, System.Drawing.Image icon)
        {
            this.userIcons[id] = icon;
            this.InvalidateUser(id);
        }

        public void UpdateTeamIcon(string id, System.Drawing.Image icon)
        {
            this.teamIcons[id] = icon;
            this.InvalidateTeam(id);
        }
        /// <summary>
        /// Calling the delete handler with null arguments does nothing when no image is shown.
        /// Otherwise it cancels an active target selection and hides the old image's controls
        /// first.
        /// </summary>
        public void AddPicture(System.Drawing.Bitmap bitmap)
        {
            // 以前追加した画像やカスタムイベントをクリアする
            this.DeletePictureFlatButton_ButtonClick(null, null);

            // 送信に使用する場合があるため保持
            this.addImage = bitmap;

            // Resetting the viewpoint makes the preview treat this as a plain image. AddViewpoint
            // overwrites these fields after this method returns.
            this.point = ValleLia.Math.Point.Empty;
            this.direction = ValleLia.Math.Point.Empty;
            this.upDirection = ValleLia.Math.Point.Empty;

            this.guids = null;
            this.clippingPlanesDic = null;

            // アスペクトを保持した状態でリサイズ
            int width = Application.DpiHelper.ToDevice(240);
            // Fits the image into 240 by 135 device units while keeping its aspect ratio. Example
            // at scale 1: 1920×1080 gives rate 0.125 and height 135, so 240×135. 800×800 first
            // gives height 240, which exceeds 135, so height becomes 135 and width 800 × 0.16875 =
            // 135.
            double rate = (double)width / bitmap.Width;
            int height = (int)(bitmap.Height * rate);
            if (height > Application.DpiHelper.ToDevice(135))
            {
                height = Application.DpiHelper.ToDevice(135);
                double rate2 = (double)height / bitmap.Height;
                width = (int)(bitmap.Width * rate2);
            }
            // The scaled copy is only for display; the original bitmap stays in addImage.
            var image = new System.Drawing.Bitmap(width, height);
            var g = System.Drawing.Graphics.FromImage(image);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(bitmap, 0, 0, width, height);
            if (g != null)
            {
                g.Dispose();
            }

            // 画像
            this.imagePictureBox.Size = new System.Drawing.Size(width, height);
            this.imagePictureBox.Image = image;
            this.imagePictureBox.Visible = true;
            this.deletePictureFlatButton.Visible = true;

            // The delete button sits against the thumbnail's right edge, level with its top.
            int x = imagePictureBox.Location.X + imagePictureBox.Width;
            System.Drawing.Point point = new System.Drawing.Point(x, imagePictureBox.Location.Y);
            this.deletePictureFlatButton.Location = point;

            // Runs after the delete button becomes visible, so the submit panel grows to fit the
            // thumbnail.
            SetControlPosition();
        }
        /// <summary>
        /// Overload taking Image, used for images loaded from a file or the clipboard. AddViewpoint
        /// passes a Bitmap and therefore reaches the Bitmap overload.
        /// </summary>
        public void AddPicture(System.Drawing.Image image)
        {
            // 以前追加した画像やカスタムイベントをクリアする
            this.DeletePictureFlatButton_ButtonClick(null, null);

            // 送信に使用する場合があるため保持
            this.addImage = image;

            this.point = ValleLia.Math.Point.Empty;
            this.direction = ValleLia.Math.Point.Empty;
            this.upDirection = ValleLia.Math.Point.Empty;

            this.guids = null;
            this.clippingPlanesDic = null;

            // アスペクトを保持した状態でリサイズ
            int width = Application.DpiHelper.ToDevice(240);
            // Same fit-into-240×135 rule as the Bitmap overload. This overload also resets the
            // viewpoint and GUID fields.
            double rate = (double)width / image.Width;
            int height = (int)(image.Height * rate);
            if (height > Application.DpiHelper.ToDevice(135))
            {
                height = Application.DpiHelper.ToDevice(135);
                double rate2 = (double)height / image.Height;
                width = (int)(image.Width * rate2);
            }
            // The thumbnail is drawn into a new bitmap, and the caller's image is kept unscaled in
            // addImage.
            var bitmap = new System.Drawing.Bitmap(width, height);
            var g = System.Drawing.Graphics.FromImage(bitmap);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(image, 0, 0, width, height);
            if (g != null)
            {
                g.Dispose();
            }

            // 画像
            this.imagePictureBox.Size = new System.Drawing.Size(width, height);
            this.imagePictureBox.Image = bitmap;
            this.imagePictureBox.Visible = true;

            // Making the delete button visible marks the attachment as present for
            // SetControlPosition and for the delete handler.
            this.deletePictureFlatButton.Visible = true;

            int x = imagePictureBox.Location.X + imagePictureBox.Width;
            System.Drawing.Point point = new System.Drawing.Point(x, imagePictureBox.Location.Y);
            this.deletePictureFlatButton.Location = point;

            SetControlPosition();
        }

        /// <summary>
        /// AddPicture runs first because it clears the viewpoint fields. Assigning them afterward
        /// is what makes the attachment count as a snapshot.
        /// </summary>
        public void AddViewpoint(System.Drawing.Bitmap bitmap, ValleLia.Math.Point point, ValleLia.Math.Point direction, ValleLia.Math.Point upDirection,
                                 System.Collections.Generic.IList<string> guids, System.Collections.Generic.Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanesDic)
        {
            this.AddPicture(bitmap);

            this.point = point;
            this.direction = direction;
            this.upDirection = upDirection;
            this.guids = guids;
            this.clippingPlanesDic = clippingPlanesDic;

            // The label shows the GUID count followed by a suffix. For example, five GUIDs give
            // "5" plus the suffix, and a null list gives the zero text.
            if (guids != null)
            {
                int guidsCount = guids.Count;
                string countText = "点";
                targetEntitiesLabel.Text = guidsCount.ToString() + countText;
            }
            else
            {
                this.targetEntitiesLabel.Text = "0点";
            }
            // The target-entities button appears only for viewpoints. It is placed to the right of
            // the delete button, with the count label below it and the help icon to its right, 2
            // units lower.
            addTargetEntitiesFlatButton.Visible = true;

            System.Drawing.Point imagePictureBoxLocation = this.imagePictureBox.Location;
            System.Drawing.Point deletePictureFlatButtonLocation = this.deletePictureFlatButton.Location;
            int x = deletePictureFlatButtonLocation.X + this.deletePictureFlatButton.Width;
            System.Drawing.Point location1 = new System.Drawing.Point(x, imagePictureBoxLocation.Y);
            addTargetEntitiesFlatButton.Location = location1;

            targetEntitiesLabel.Visible = true;
            System.Drawing.Point addTargetEntitiesFlatButtonLocation = addTargetEntitiesFlatButton.Location;
            System.Drawing.Point addTargetEntitiesFlatButtonLocation1 = addTargetEntitiesFlatButton.Location;
            int y = addTargetEntitiesFlatButtonLocation.Y + addTargetEntitiesFlatButton.Height;
            System.Drawing.Point location2 = new System.Drawing.Point(addTargetEntitiesFlatButtonLocation1.X, y);
            targetEntitiesLabel.Location = location2;

            helpIconAddTargetEntities.Visible = true;
            System.Drawing.Point addTargetEntitiesFlatButtonLocation2 = addTargetEntitiesFlatButton.Location;
            System.Drawing.Point addTargetEntitiesFlatButtonLocation3 = addTargetEntitiesFlatButton.Location;
            int y1 = addTargetEntitiesFlatButtonLocation2.Y + Application.DpiHelper.ToDevice(2);
            int x1 = addTargetEntitiesFlatButtonLocation3.X + addTargetEntitiesFlatButton.Width;
            System.Drawing.Point location3 = new System.Drawing.Point(x1, y1);
            helpIconAddTargetEntities.Location = location3;
        }

        /// <summary>
        /// Unchecks the toggle first, so the button is released even when no list arrives. A null
        /// list leaves the previous GUIDs and count label untouched.
        /// </summary>
        public void AddTargetEntities(System.Collections.Generic.IList<string> guids)
        {
            this.addTargetEntitiesFlatButton.Checked = false;

            if (guids == null)
            {
                return;
            }
            this.guids = guids;

            int count = guids.Count;
            string text = "点";
            this.targetEntitiesLabel.Text = count.ToString() + text;

        }
        #endregion


        #region Event処理（データ送信）
        // 戻る
        private void BackFlatButton_Click(object sender, System.EventArgs e)
        {
            (this.Parent as CatendaHubPanel).BackToIssueBoard();
        }

        // ステータスコンボボックスの要素を取得する
        private void StatusValueBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            // A negative index means the edit portion is being measured, so the box's current
            // Value supplies the text.
            string statusText;
            if (e.Index >= 0)
            {
                statusText = ((ValleLia.Web.CatendaHub.CatendaHubIssueStatus)statusValueBox.Items[e.Index]).Name;
            }
            else
            {
                statusText = statusValueBox.Value;
            }
            var size = ValleLia.Forms.ControlPaint.MeasureTextItem(statusText, statusValueBox.Font);
            // The text height is added to the width to leave room for the square color icon, which
            // is as tall as the text, and 2 units are added for the margin. Example: 60×16 text
            // gives 60 + 16 + 2 = 78 at scale 1.
            int w = size.Width + size.Height;
            e.ItemWidth = Application.DpiHelper.ToDevice(2) + w;
        }

        // ステータスコンボボックスの項目描写
        private void StatusValueBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            System.Drawing.Color color = new System.Drawing.Color();
            string text;
            if (e.Index >= 0)
            {
                var status = (ValleLia.Web.CatendaHub.CatendaHubIssueStatus)statusValueBox.Items[e.Index];
                text = status.Name;
                // The status color is stored as an ARGB integer. The edit portion with no index
                // gets Empty, which suppresses the icon below.
                color = System.Drawing.Color.FromArgb(status.Color);
            }
            else
            {
                text = statusValueBox.Value;
                color = System.Drawing.Color.Empty;
            }

            int dp2 = Application.DpiHelper.ToDevice(2);

            // The icon is a square whose side is the rounded-up font height, centered vertically.
            // Example: bounds 20 high with a 15-unit font put the icon 2 units down. The text
            // starts to the right of the icon.
            int height = (int)System.Math.Ceiling(e.Font.GetHeight(e.Graphics));

            System.Drawing.Rectangle iconRectangle = new System.Drawing.Rectangle(e.Bounds.X + dp2, e.Bounds.Y + (e.Bounds.Height - height) / 2, height, height);
            System.Drawing.Rectangle textRectangle = new System.Drawing.Rectangle(e.Bounds.X + height + dp2, e.Bounds.Y, e.Bounds.Width - dp2 * 2 - height, e.Bounds.Height);

            e.DrawBackground();

            var backgroundColor = e.BackColor;
            var foreColor = e.ForeColor;
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, textRectangle, foreColor, backgroundColor, this.statusValueBox.TextAlign);

            if (!color.IsEmpty)
            {
                ValleLia.Forms.Controls.TagRender.DrawColorIcon(e.Graphics, iconRectangle, color);
            }

            e.DrawFocusRectangle();

            // Only the edit portion updates the tooltip. The full text width is compared against
            // the whole item bounds, so the tooltip is set only when the name cannot fit.
            if (e.State.HasFlag(System.Windows.Forms.DrawItemState.ComboBoxEdit) && this.statusValueBox.ShowToolTipWhenOverflow)
            {
                var itemSize = ValleLia.Forms.ControlPaint.MeasureTextItem(text, e.Font);
                if (itemSize.Width > e.Bounds.Width)
                {
                    this.statusValueBox.SetToolTipText(text);
                }
                else
                {
                    this.statusValueBox.SetToolTipText(null);
                }
            }
        }

        // タイプコンボボックスの要素を取得する
        private void TypeValueBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            // Measures the same way as StatusValueBox_MeasureItem: text width plus icon room plus
            // a 2-unit margin, with Value used for the edit portion.
            string typeText;
            if (e.Index >= 0)
            {
                typeText = ((ValleLia.Web.CatendaHub.CatendaHubIssueType)typeValueBox.Items[e.Index]).Name;
            }
            else
            {
                typeText = typeValueBox.Value;
            }

            var size = ValleLia.Forms.ControlPaint.MeasureTextItem(typeText, typeValueBox.Font);
            int w = size.Width + size.Height;
            e.ItemWidth = Application.DpiHelper.ToDevice(2) + w;
        }

        // タイプコンボボックスの項目描写
        private void TypeValueBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Mirrors StatusValueBox_DrawItem but reads CatendaHubIssueType: an ARGB color icon
            // beside the name, and a tooltip on overflow in the edit portion.
            System.Drawing.Color color = new System.Drawing.Color();
            string text;
            if (e.Index >= 0)
            {
                var type = (ValleLia.Web.CatendaHub.CatendaHubIssueType)typeValueBox.Items[e.Index];
                text = type.Name;
                color = System.Drawing.Color.FromArgb(type.Color);
            }
            else
            {
                text = typeValueBox.Value;
                color = System.Drawing.Color.Empty;
            }

            int dp2 = Application.DpiHelper.ToDevice(2);

            int height = (int)System.Math.Ceiling(e.Font.GetHeight(e.Graphics));

            System.Drawing.Rectangle iconRectangle = new System.Drawing.Rectangle(e.Bounds.X + dp2, e.Bounds.Y + (e.Bounds.Height - height) / 2, height, height);
            System.Drawing.Rectangle textRectangle = new System.Drawing.Rectangle(e.Bounds.X + height + dp2, e.Bounds.Y, e.Bounds.Width - dp2 * 2 - height, e.Bounds.Height);

            e.DrawBackground();

            var backgroundColor = e.BackColor;
            var foreColor = e.ForeColor;
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, textRectangle, foreColor, backgroundColor, this.typeValueBox.TextAlign);

            if (!color.IsEmpty)
            {
                ValleLia.Forms.Controls.TagRender.DrawColorIcon(e.Graphics, iconRectangle, color);
            }

            e.DrawFocusRectangle();

            if (e.State.HasFlag(System.Windows.Forms.DrawItemState.ComboBoxEdit) && this.typeValueBox.ShowToolTipWhenOverflow)
            {
                var itemSize = ValleLia.Forms.ControlPaint.MeasureTextItem(text, e.Font);
                if (itemSize.Width > e.Bounds.Width)
                {
                    this.typeValueBox.SetToolTipText(text);
                }
                else
                {
                    this.typeValueBox.SetToolTipText(null);
                }
            }
        }


        // 誰が、誰へコンボボックスの要素取得
        private void AssignedValueBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            string itemText;
            // Index 0 holds the placeholder string and higher indexes hold users shown through
            // ToString. Unlike the status box, the measured width has no allowance for an icon.
            if (e.Index >= 1)
            {
                itemText = ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)assignedValueBox.Items[e.Index]).ToString();
            }
            else if (e.Index == 0)
            {
                itemText = (string)assignedValueBox.Items[e.Index];
            }
            else
            {
                itemText = assignedValueBox.Value;
            }
            var size = ValleLia.Forms.ControlPaint.MeasureTextItem(itemText, assignedValueBox.Font);
            e.ItemWidth = size.Width;
        }

        // 誰が、誰へコンボボックスの項目描写
        private void AssignedValueBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            string text;
            if (e.Index >= 1)
            {
                text = ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)assignedValueBox.Items[e.Index]).ToString();
            }
            else if (e.Index == 0)
            {
                text = (string)assignedValueBox.Items[e.Index];
            }
            else
            {
                text = assignedValueBox.Value;
            }

            e.DrawBackground();
            // Avatars are drawn only in the edit portion. Drop-down rows take the else branch and
            // show plain text across the full bounds.
            if (e.State.HasFlag(System.Windows.Forms.DrawItemState.ComboBoxEdit))
            {
                System.Drawing.Image icon = null;
                if (e.Index >= 1)
                {
                    var user = (ValleLia.Web.CatendaHub.CatendaHubAssignableUser)assignedValueBox.Items[e.Index];
                    // A user's own icon takes precedence; a team's icon is used only when there is
                    // no user. TryGetValue leaves icon null if the avatar has not arrived yet, and
                    // UpdateUserIcon or UpdateTeamIcon repaints the box when it does.
                    if (user.User != null)
                    {
                        this.userIcons.TryGetValue(user.UserId, out icon);
                    }
                    else if (user.Team != null)
                    {
                        this.teamIcons.TryGetValue(user.TeamId, out icon);
                    }
                }

                // The icon is a square inset 2 units on each side. Example: bounds 22 high give an
                // 18×18 icon at (X+2, Y+2), and the text starts at X + 4 + 18 = X+22.
                int dp2 = Application.DpiHelper.ToDevice(2);
                int height = dp2 * 2;
                int width = e.Bounds.Height - height;

                var iconRectangle = new System.Drawing.Rectangle(e.Bounds.X + dp2, e.Bounds.Y + dp2, width, width);
                var textRectangle = new System.Drawing.Rectangle(e.Bounds.X + height + width, e.Bounds.Y, e.Bounds.Width - height - width, e.Bounds.Height);

                var backgroundColor = e.BackColor;
                var foreColor = e.ForeColor;

                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, textRectangle, foreColor, backgroundColor, this.assignedValueBox.TextAlign);
                if (icon != null)
                {
                    ValleLia.Forms.Controls.TagRender.DrawImageIcon(e.Graphics, iconRectangle, icon, true);
                }
                e.DrawFocusRectangle();

                // Unlike the status and type boxes, overflow here is measured against the text
                // rectangle beside the icon, not the whole item bounds.
                if (this.assignedValueBox.ShowToolTipWhenOverflow)
                {
                    var itemSize = ValleLia.Forms.ControlPaint.MeasureTextItem(text, e.Font);
                    if (itemSize.Width > textRectangle.Width) this.assignedValueBox.SetToolTipText(text);
                    else this.assignedValueBox.SetToolTipText(null);
                }
            }
            else
            {
                var backgroundColor = e.BackColor;
                var foreColor = e.ForeColor;
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, e.Bounds, foreColor, backgroundColor, this.assignedValueBox.TextAlign);
            }

            e.DrawFocusRectangle();
        }


        // 誰が、誰へコンボボックスの要素取得
        private void RequestedValueBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
        {
            // Same three cases as AssignedValueBox_MeasureItem: the placeholder string at 0, users
            // from 1, and Value for the edit portion.
            string itemText;
            if (e.Index >= 1)
            {
                itemText = ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)requestedValueBox.Items[e.Index]).ToString();
            }
            else if (e.Index == 0)
            {
                itemText = (string)requestedValueBox.Items[e.Index];
            }
            else
            {
                itemText = requestedValueBox.Value;
            }
            var size = ValleLia.Forms.ControlPaint.MeasureTextItem(itemText, requestedValueBox.Font);
            e.ItemWidth = size.Width;
        }

        // 誰が、誰へコンボボックスの項目描写
        private void RequestedValueBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Same painting as AssignedValueBox_DrawItem: a user or team avatar only in the edit
            // portion, plain text in the drop-down rows.
            string text;
            if (e.Index >= 1)
            {
                text = ((ValleLia.Web.CatendaHub.CatendaHubAssignableUser)requestedValueBox.Items[e.Index]).ToString();
            }
            else if (e.Index == 0)
            {
                text = (string)requestedValueBox.Items[e.Index];
            }
            else
            {
                text = requestedValueBox.Value;
            }

            e.DrawBackground();
            if (e.State.HasFlag(System.Windows.Forms.DrawItemState.ComboBoxEdit))
            {
                System.Drawing.Image icon = null;
                if (e.Index >= 1)
                {
                    var user = (ValleLia.Web.CatendaHub.CatendaHubAssignableUser)requestedValueBox.Items[e.Index];
                    if (user.User != null)
                    {
                        this.userIcons.TryGetValue(user.UserId, out icon);
                    }
                    else if (user.Team != null)
                    {
                        this.teamIcons.TryGetValue(user.TeamId, out icon);
                    }
                }

                int dp2 = Application.DpiHelper.ToDevice(2);
                int height = dp2 * 2;
                int width = e.Bounds.Height - height;

                var iconRectangle = new System.Drawing.Rectangle(e.Bounds.X + dp2, e.Bounds.Y + dp2, width, width);
                var textRectangle = new System.Drawing.Rectangle(e.Bounds.X + height + width, e.Bounds.Y, e.Bounds.Width - height - width, e.Bounds.Height);

                var backgroundColor = e.BackColor;
                var foreColor = e.ForeColor;

                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, textRectangle, foreColor, backgroundColor, this.requestedValueBox.TextAlign);

                if (icon != null)
                {
                    ValleLia.Forms.Controls.TagRender.DrawImageIcon(e.Graphics, iconRectangle, icon, true);
                }

                e.DrawFocusRectangle();

                if (this.requestedValueBox.ShowToolTipWhenOverflow)
                {
                    var itemSize = ValleLia.Forms.ControlPaint.MeasureTextItem(text, e.Font);
                    if (itemSize.Width > textRectangle.Width) this.requestedValueBox.SetToolTipText(text);
                    else this.requestedValueBox.SetToolTipText(null);
                }
            }
            else
            {
                var backgroundColor = e.BackColor;
                var foreColor = e.ForeColor;
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, e.Bounds, foreColor, backgroundColor, this.requestedValueBox.TextAlign);
            }

            e.DrawFocusRectangle();
        }

        // 画像追加ダイアログを出す
        private void AddCommentButton_ButtonClick(object sender, System.EventArgs e)
        {
            // A new menu is built on every click. The image submenu's entries are added in the
            // order around view, file, capture, clipboard, and the DropDownOpening handler reads
            // them by those positions.
            var contextMenu = new ValleLia.Forms.Controls.ContextMenuStrip();

            var uploadImage = new System.Windows.Forms.ToolStripMenuItem();
            if (uploadImage != null)
            {
                uploadImage.Text = "画像を追加";
                uploadImage.Name = "UploadImageMenu";
                // The around-view entries and the clipboard entry get their visibility and enabled
                // state only when this submenu opens.
                uploadImage.DropDownOpening += this.ToolStripMenuItemAddComment_DropDownOpening;

                var aroundView = new System.Windows.Forms.ToolStripMenuItem();
                if (aroundView != null)
                {
                    aroundView.Text = "アラウンドビュー";
                    aroundView.Name = "AroundMenu";

                    // Each around-view entry is named with a number suffix from 1 to 10.
                    // ToolStripMenuItemAddComment_Click parses that suffix back into the view
                    // number.
                    var toolStripMenuItem1 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView1",
                        Text = "アラウンドビュー(1)",
                    };
                    toolStripMenuItem1.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem1 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem1);
                    }

                    var toolStripMenuItem2 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView2",
                        Text = "アラウンドビュー(2)",
                    };
                    toolStripMenuItem2.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem2 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem2);
                    }

                    var toolStripMenuItem3 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView3",
                        Text = "アラウンドビュー(3)",
                    };
                    toolStripMenuItem3.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem3 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem3);
                    }

                    var toolStripMenuItem4 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView4",
                        Text = "アラウンドビュー(4)",
                    };
                    toolStripMenuItem4.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem4 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem4);
                    }

                    var toolStripMenuItem5 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView5",
                        Text = "アラウンドビュー(5)",
                    };
                    toolStripMenuItem5.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem5 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem5);
                    }

                    var toolStripMenuItem6 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView6",
                        Text = "アラウンドビュー(6)",
                    };
                    toolStripMenuItem6.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem6 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem6);
                    }

                    var toolStripMenuItem7 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView7",
                        Text = "アラウンドビュー(7)",
                    };
                    toolStripMenuItem7.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem7 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem7);
                    }

                    var toolStripMenuItem8 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView8",
                        Text = "アラウンドビュー(8)",
                    };
                    toolStripMenuItem8.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem8 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem8);
                    }

                    var toolStripMenuItem9 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView9",
                        Text = "アラウンドビュー(9)",
                    };
                    toolStripMenuItem9.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem9 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem9);
                    }

                    var toolStripMenuItem10 = new ValleLia.Forms.Controls.ToolStripMenuItem
                    {
                        Name = "AddSnapshotAroundView10",
                        Text = "アラウンドビュー(10)",
                    };
                    toolStripMenuItem10.Click += this.ToolStripMenuItemAddComment_Click;
                    if (toolStripMenuItem10 != null)
                    {
                        aroundView.DropDownItems.Add(toolStripMenuItem10);
                    }

                    if (aroundView.DropDownItems.Count > 0)
                    {
                        uploadImage.DropDownItems.Add(aroundView);
                    }
                }

                // File, capture and clipboard share the same click handler and are told apart by
                // their Name.
                var uploadImageFile = new ValleLia.Forms.Controls.ToolStripMenuItem
                {
                    Name = "UploadImageFile",
                    Text = "ファイルから読み込み",
                };
                uploadImageFile.Click += this.ToolStripMenuItemAddComment_Click;
                if (uploadImageFile != null)
                {
                    uploadImage.DropDownItems.Add(uploadImageFile);
                }

                var uploadImageCapture = new ValleLia.Forms.Controls.ToolStripMenuItem
                {
                    Name = "UploadImageCapture",
                    Text = "図面からキャプチャ",
                };
                uploadImageCapture.Click += this.ToolStripMenuItemAddComment_Click;
                if (uploadImageCapture != null)
                {
                    uploadImage.DropDownItems.Add(uploadImageCapture);
                }

                var uploadImageClipboard = new ValleLia.Forms.Controls.ToolStripMenuItem
                {
                    Name = "UploadImageClipboard",
                    Text = "クリップボードから貼り付け",
                };
                uploadImageClipboard.Click += this.ToolStripMenuItemAddComment_Click;
                if (uploadImageClipboard != null)
                {
                    uploadImage.DropDownItems.Add(uploadImageClipboard);
                }

                if (uploadImage.DropDownItems.Count > 0)
                {
                    contextMenu.Items.Add(uploadImage);
                }

                contextMenu.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
            }

            var addSnapshotMenu = new ValleLia.Forms.Controls.ToolStripMenuItem();
            if (addSnapshotMenu != null)
            {
                addSnapshotMenu.Text = "スナップショットを追加";
                addSnapshotMenu.Name = "AddSnapshotMenu";
                addSnapshotMenu.Click += this.ToolStripMenuItemAddComment_Click;

                contextMenu.Items.Add(addSnapshotMenu);
                // The snapshot entry's enabled state comes from asking the main form about the
                // same "…|CG" command that AddSnapshotCGView sends.
                var status = new ValleLia.Tools.CommandStatus();
                string command = "CG";
                string cmd = $"Cmd.Drawing.AddSnapshotForCatendaHub|{command}";
                Application.MainForm.OnCommandStatus(cmd, status);

                addSnapshotMenu.Enabled = status.Enabled;
            }

            var button = this.addCommentFlatButton;
            // The menu opens directly under the button, offset vertically by the button's height.
            Application.ContextMenu.Show(contextMenu, button, 0, this.addCommentFlatButton.Height);
        }

        private void ImagePictureBox_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a left click with an image attached opens the preview. The preview gets the
            // full-size image rather than the thumbnail.
            if (this.addImage != null && e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                var dropDown = new CatendaHubImageDropDown(this.addImage);
                this.catendaHubImageDropDown = dropDown;

                this.catendaHubImageDropDown.Text = "画像";
                // The snapshot title requires all three viewpoint vectors. AddPicture empties
                // them, so a plain image keeps the image title.
                if (!point.IsEmpty() && !direction.IsEmpty() && !upDirection.IsEmpty())
                {
                    this.catendaHubImageDropDown.Text = "スナップショット";
                }

                this.catendaHubImageDropDown.Show(this);

            }
        }

        private void DeletePictureFlatButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Hidden delete button means nothing is attached, so the method returns early. That
            // early return is what makes the null-argument calls from AddPicture harmless on the
            // first image.
            bool isDown = true;

            // 画像削除
            if (!this.deletePictureFlatButton.Visible)
            {
                return;
            }
            // A checked toggle means the main form is selecting target entities, so that selection
            // is cancelled before the image disappears.
            if (this.addTargetEntitiesFlatButton.Checked == isDown)
            {
                string command = "TargetEntitiesCancel";
                string cmd = $"Cmd.Drawing.AddSnapshotForCatendaHub|{command}";
                Application.MainForm.OnCommand(cmd);
            }

            this.addImage = null;
            this.imagePictureBox.Image = null;
            // Setting height 0 along with hiding the picture keeps a later SetControlPosition from
            // counting the old thumbnail's height.
            this.imagePictureBox.Height = 0;
            this.imagePictureBox.Visible = false;

            this.deletePictureFlatButton.Visible = false;

            this.addTargetEntitiesFlatButton.Visible = false;
            this.targetEntitiesLabel.Visible = false;
            this.helpIconAddTargetEntities.Visible = false;
            SetControlPosition();
        }

        private void AddTargetEntitiesFlatButton_CheckedChange(object sender, System.EventArgs e)
        {
            // Unchecking sends the main form's Enter command. Checking starts selection with the
            // current GUIDs appended. For example, GUIDs a and b give
            // "Cmd.Drawing.AddSnapshotForCatendaHub|TargetEntities|a|b", and null GUIDs give the
            // command with nothing after TargetEntities.
            if (this.addTargetEntitiesFlatButton.Checked == false)
            {
                string cmdSecond = "Cmd.Operation.Enter";
                Application.MainForm.OnCommand(cmdSecond);
            }
            else
            {
                string command = "";
                if (this.guids != null)
                {
                    foreach (string guid in this.guids)
                    {
                        command += "|" + guid;
                    }
                }
                string commandFirst = "TargetEntities";
                string cmdSecond = "Cmd.Drawing.AddSnapshotForCatendaHub|";
                Application.MainForm.OnCommand(cmdSecond + commandFirst + command);
            }
        }

        private void ToolStripMenuItemAddComment_Click(object sender, System.EventArgs e)
        {
            // Senders of other menu-item types are ignored. The exact names are checked before the
            // around-view prefix.
            var toolStripMenuItem = sender as ValleLia.Forms.Controls.ToolStripMenuItem;
            if (toolStripMenuItem != null)
            {
                if (toolStripMenuItem.Name == "UploadImageFile")
                {
                    this.UplodadImageFile();
                }
                else if (toolStripMenuItem.Name == "UploadImageCapture")
                {
                    this.UplodadImageCapture();
                }
                else if (toolStripMenuItem.Name == "UploadImageClipboard")
                {
                    this.UplodadImageClipboard();
                }
                else if (toolStripMenuItem.Name == "AddSnapshotMenu")
                {
                    this.AddSnapshotCGView();
                }
                else if (toolStripMenuItem.Name.StartsWith("AddSnapshotAroundView"))
                {
                    // "AddSnapshotAroundView" is 21 characters long, so Substring(21) keeps only
                    // the number. For example, "AddSnapshotAroundView10" yields 10.
                    int number = StringConvert.ToInt32(toolStripMenuItem.Name.Substring(21));
                    this.UplodadImageAroundView(number);
                }
            }
        }

        private void ToolStripMenuItemAddComment_DropDownOpening(object sender, System.EventArgs e)
        {
            var menuItem = sender as System.Windows.Forms.ToolStripMenuItem;
            if (menuItem != null)
            {
                // Positions 0 to 3 are the around-view submenu, file, capture and clipboard
                // entries, as built in AddCommentButton_ButtonClick.
                if (menuItem.Name == "UploadImageMenu")
                {
                    var item = menuItem.DropDownItems[0] as System.Windows.Forms.ToolStripMenuItem;
                    var item1 = menuItem.DropDownItems[1] as System.Windows.Forms.ToolStripMenuItem;
                    var item2 = menuItem.DropDownItems[2] as System.Windows.Forms.ToolStripMenuItem;
                    var item3 = menuItem.DropDownItems[3] as System.Windows.Forms.ToolStripMenuItem;

                    if (item != null && item1 != null && item2 != null && item3 != null)
                    {
                        var status = new ValleLia.Tools.CommandStatus();

                        // The around-view submenu starts disabled and is enabled if any of its ten
                        // views reports enabled. Disabled views are hidden rather than greyed out.
                        // Example: only views 1 and 3 enabled leaves those two visible and the
                        // submenu enabled.
                        item.Enabled = false;

                        for (int i = 1; i <= 10; i++)
                        {
                            int number = i;
                            string cmdSecond = "AroundView|";
                            string cmdThird = $"{number}";
                            string cmd = $"Cmd.Drawing.AddSnapshotForCatendaHub|{cmdSecond}{cmdThird}";

                            Application.MainForm.OnCommandStatus(cmd, status);

                            item.DropDownItems[i - 1].Visible = status.Enabled;
                            if (status.Enabled)
                            {
                                item.Enabled = true;
                            }
                        }

                        // File and capture are always available. The clipboard entry is enabled
                        // only if the clipboard holds an image at the moment the submenu opens.
                        item1.Enabled = true;
                        item2.Enabled = true;
                        item3.Enabled = System.Windows.Forms.Clipboard.ContainsImage();
                    }
                }

            }

        }

        private void DueCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // The picker's enabled state follows the checkbox.
            dueDateTimePicker.Enabled = dueCheckBox.Checked;
        }

        // タグを選択する領域（ドロップダウン）を表示
        private void LabelTagEdit_DropDown(object sender, System.EventArgs e)
        {
            // A new list is built on each open, with one owner-drawn row per label. Its width
            // follows labelsLabel and each row is 22 scaled units high. It is positioned from the
            // tag editor's screen rectangle.
            var dropDown = new ValleLia.Forms.Controls.DropDownFormListBox();
            dropDown.SetDropDownOwnerDrawItems(this.labels.Length, this.labelsLabel.Width, Application.DpiHelper.ToDevice(22));

            dropDown.DrawItem += this.LabelTagEditDropDown_DrawItem;
            dropDown.Selected += this.LabelTagEditDropDown_Selected;

            var bounds = this.labelTagEdit.RectangleToScreen(this.labelTagEdit.ClientRectangle);
            dropDown.CalcBounds(bounds);

            dropDown.Show();
        }

        // 編集欄で Enter が押された時
        private void LabelTagEdit_TagAdding(object sender, ValleLia.Forms.Controls.TagAddingEventArgs e)
        {
            // Typed text is compared exactly against label names. The first match with a nonzero
            // color gives a colored tag. A match with color 0, or no match at all, gives a plain
            // tag with the typed text.
            foreach (var label in this.labels)
            {
                if (label.Name == e.Text)
                {
                    if (label.Color != 0)
                    {
                        var color = System.Drawing.Color.FromArgb(label.Color);
                        e.CustomTag = new ValleLia.Forms.Controls.LabelTag(e.Text, color);
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            e.CustomTag = new ValleLia.Forms.Controls.LabelTag(e.Text);
        }

        // タグを選択する領域のコントロールを描画
        private void LabelTagEditDropDown_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // The background is painted for every row. The bounds check keeps an index outside
            // labels from being used.
            e.DrawBackground();

            if (e.Index >= 0 && e.Index < this.labels.Length)
            {
                var label = this.labels[e.Index];

                int dp2 = Application.DpiHelper.ToDevice(2);

                int height = (int)System.Math.Ceiling(e.Font.GetHeight(e.Graphics));

                var iconRectangle = new System.Drawing.Rectangle(e.Bounds.X + dp2, e.Bounds.Y + (e.Bounds.Height - height) / 2, height, height);
                var textRectangle = new System.Drawing.Rectangle(e.Bounds.X + height + dp2, e.Bounds.Y, e.Bounds.Width - height - dp2, e.Bounds.Height);

                // When a label belongs to a group, the group name is drawn right-aligned and the
                // label name's area is narrowed by the group text's width so the two do not
                // overlap.
                if (label.Group != null)
                {
                    // グループのテキスト
                    var groupSize = ValleLia.Forms.ControlPaint.MeasureTextItem(label.Group.Name, e.Font);
                    var groupBounds = new System.Drawing.Rectangle(textRectangle.Right - groupSize.Width, textRectangle.Y, groupSize.Width, textRectangle.Height);
                    var labelBounds = new System.Drawing.Rectangle(textRectangle.X, textRectangle.Y, textRectangle.Width - groupSize.Width, textRectangle.Height);

                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label.Group.Name, e.Font, groupBounds, e.ForeColor, e.BackColor, true);                                // 右側にテキスト
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label.Name, e.Font, labelBounds, e.ForeColor, e.BackColor);                                           // 左側にテキスト
                }
                else
                {
                    // ラベルのテキスト
                    ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label.Name, e.Font, textRectangle, e.ForeColor, e.BackColor);                                   // 左側にテキスト
                }

                // A label color of 0 is treated as "no color", and the icon falls back to the
                // default tag color.
                if (label.Color != 0)
                {
                    var color = System.Drawing.Color.FromArgb(label.Color);
                    ValleLia.Forms.Controls.TagRender.DrawLabelIcon(e.Graphics, iconRectangle, color);
                }
                else
                {
                    ValleLia.Forms.Controls.TagRender.DrawLabelIcon(e.Graphics, iconRectangle, ValleLia.Forms.Controls.LabelTagIcon.DefaultColor);
                }
            }
        }

        // タグを選択する領域のアイテムを選択時
        private void LabelTagEditDropDown_Selected(object sender, ValleLia.Forms.Controls.SelectedIndexEventArgs e)
        {
            // Picking a label whose name is already a tag does nothing. Otherwise the new tag is
            // added, colored the same way as in LabelTagEdit_TagAdding, and the tags are
            // re-sorted.
            if (e.Index >= 0 && e.Index < this.labels.Length)
            {
                var label = this.labels[e.Index];

                // 既に同じタグがあるかチェック
                foreach(var tag in this.labelTagEdit.Tags)
                {
                    if (tag.Text == label.Name)
                    {
                        return;
                    }
                }
                if (label.Color != 0)
                {
                    var color = System.Drawing.Color.FromArgb(label.Color);
                    this.labelTagEdit.Tags.Add(new ValleLia.Forms.Controls.LabelTag(label.Name, color));
                }
                else
                {
                    this.labelTagEdit.Tags.Add(new ValleLia.Forms.Controls.LabelTag(label.Name));
                }

                this.labelTagEdit.Tags.Sort();
            }
        }

        // タグ入力欄のサイズ変更を受けて下に配置したコントロールなどを移動
        private void LabelTagEdit_SizeChanged(object sender, System.EventArgs e)
        {
            // The topic panel is 231 scaled units plus the tag editor's height. For example, an
            // editor 24 high gives 255 at scale 1. The comment group box is then moved to sit 6
            // units below the panel.
            System.Drawing.Size topicSize = topicPanel.Size;
            int topicHeight = Application.DpiHelper.ToDevice(231) + labelTagEdit.Height;
            System.Drawing.Size size = new System.Drawing.Size(topicSize.Width, topicHeight);
            topicPanel.Size = size;


            System.Drawing.Point topicLocation = topicPanel.Location;
            System.Drawing.Point commentLocation = commentGroupBox.Location;
            int topicY = topicLocation.Y + topicPanel.Height;
            int groupY = topicY + Application.DpiHelper.ToDevice(6);
            System.Drawing.Point location = new System.Drawing.Point(commentLocation.X, groupY);
            commentGroupBox.Location = location;
        }
        #endregion
    }
}
