/*
 * Shows one topic taken from the parent CatendaHubPanel so it can be viewed and edited, along with
 * its comment list and a composer for a new comment that can carry an image. UpdateAllData pulls
 * the topic, topic lists, users, labels, statuses and types from the parent and fills the
 * drop-downs. SetTopic then copies the topic into the controls while suppressUpdate keeps the
 * change handlers from sending those changes back. Each later edit of status, type, assignee,
 * requester, labels, title, description or due date goes into topicArgument and is sent through
 * the parent's UpdateTopic with the panel disabled: success stores the returned topic, failure
 * calls SetTopic to restore the last good state. Comments are owner-drawn, and user icons and
 * viewpoint images arriving later through the public Update methods trigger row-height
 * recalculation and repaints; attachments from files, the clipboard or main-form commands are
 * scaled by AddPicture and AddViewpoint, and SetControlPosition re-lays the panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Web.CatendaHub;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
	/// <summary>
	/// Topic画面を表すパネルです。
	/// </summary>
	public partial class CatendaHubTopicPanel : UserControl
	{
		/// <summary>
		/// Status, type, assignee and requester drop-downs; their designer items are replaced at
		/// run time by SetStatusesAndTypes and SetAssignableUsers, and every row is painted by the
		/// owner-draw handlers below.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox statusValueBox;
		private ValleLia.Forms.Controls.ValueBox typeValueBox;
		private ValleLia.Forms.Controls.ValueBox assignedValueBox;
		private ValleLia.Forms.Controls.ValueBox requestedValueBox;
		private System.Windows.Forms.Label RequestedLabel;
		private System.Windows.Forms.Panel topicPanel;
		/// <summary>
		/// Owner-drawn list bound to comments; the height from GetCommentListBoxItemHeight must
		/// match what CommentListBox_DrawItem paints, or rows overlap or leave gaps.
		/// </summary>
		private ValleLia.Forms.Controls.ListBox commentListBox;
		private System.Windows.Forms.Label noLabel;
		/// <summary>
		/// Holds the new-comment composer; SetControlPosition recomputes its height from the
		/// attachment state and places commentListBox directly below it.
		/// </summary>
		private System.Windows.Forms.Panel submitPanel;
		private System.Windows.Forms.Label createdByLabel;
		private System.Windows.Forms.Label createrLabel;
		private ValleLia.Forms.Controls.MultilineTextBox commentMultilineTextBox;
		/// <summary>
		/// Preview of the attached image; its height is set to 0 whenever nothing is attached, and
		/// SetControlPosition reads that height.
		/// </summary>
		private System.Windows.Forms.PictureBox imagePictureBox;
		private ValleLia.Forms.Controls.FlatButton deletePictureFlatButton;
		private System.Windows.Forms.Label descriptionLabel;
		private ValleLia.Forms.Controls.MultilineTextBox descriptionMultilineTextBox;
		private ValleLia.Forms.Controls.ValueBox titleValueBox;
		private ValleLia.Forms.Controls.FlatButton reloadFlatButton;
		private System.Windows.Forms.PictureBox clockPictureBox;
		private System.Windows.Forms.Label createdDateLabel;
		private System.Windows.Forms.DateTimePicker dueDateTimePicker;
		/// <summary>
		/// Tag editor for topic labels; its height is added to the fixed part of topicPanel, so
		/// adding tags pushes the comment area down.
		/// </summary>
		private ValleLia.Forms.Controls.TagEdit labelTagEdit;
		private System.Windows.Forms.Label labelsLabel;
		private System.Windows.Forms.Label assignedLabel;
		private System.Windows.Forms.Label topicNumLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label typeLabel;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label titleLabel;
		/// <summary>
		/// Decides whether the topic has a due date at all; the date picker is enabled only while
		/// this is checked.
		/// </summary>
		private System.Windows.Forms.CheckBox dueCheckBox;
		private ValleLia.Forms.Controls.FlatButton backFlatButton;
		private ValleLia.Forms.Controls.FlatButton addCommentFlatButton;
		private ValleLia.Forms.Controls.FlatButton previousFlatButton;
		private ValleLia.Forms.Controls.FlatButton nextFlatButton;
		private ValleLia.Forms.Controls.FlatButton explanationFlatButton;
		private ValleLia.Forms.Controls.FlatButton titleFlatButton;
		private ValleLia.Forms.Controls.FlatButton submitFlatButton;
		private ValleLia.Forms.Controls.ValueBox issueBoardValueBox;
		private ValleLia.Forms.Controls.ValueBox projectValueBox;
		/// <summary>
		/// Sort order of comments: index 0 keeps the newest comment first and index 1 the oldest
		/// first, as CommentSortValueBox_SelectedIndexChanged shows; the index is persisted through
		/// SaveParameters.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox commentSortValueBox;
		/// <summary>
		/// Checkable button that starts or stops picking target entities in the drawing; it is
		/// shown only while an image from AddViewpoint is attached.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton addTargetEntitiesFlatButton;
		private System.Windows.Forms.Label targetEntitiesLabel;
		private System.Windows.Forms.GroupBox commentGroupBox;
		private ValleLia.Forms.Controls.HelpIcon helpIconAddTargetEntities;
		
		/// <summary>
		/// Необходимая переменная конструктора.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Separators for splitting comment text into drawn lines; "\r\n" comes first so a CRLF is
		/// taken as one break rather than as "\r" and "\n" with an empty line between them.
		/// </summary>
		private string[] newLines;
		/// <summary>
		/// True while SetTopic fills the controls; the change handlers that check it skip the
		/// server update, so loading a topic doesn't echo its own values back.
		/// </summary>
		private bool suppressUpdate;
		/// <summary>
		/// Stays false until the first SetTopic finishes, so LabelTagEdit_SizeChanged ignores
		/// tag-editor resizing that happens while the control is being built or before data is
		/// loaded.
		/// </summary>
		private bool tagSizeChange;
		/// <summary>
		/// Last topic state known to match the server; successful updates replace it with
		/// UpdateTopic's result and SetTopic rebuilds the controls from it after a failure.
		/// </summary>
		private CatendaHubTopic topic;
		/// <summary>
		/// All topics of the board; #[number] link tokens are resolved against this array and
		/// topic-link menu items navigate to one of its IDs.
		/// </summary>
		private CatendaHubTopic[] topics;
		/// <summary>
		/// Filtered sequence used for the "n / N" position label and for enabling the previous and
		/// next buttons.
		/// </summary>
		private CatendaHubTopic[] filteringTopics;
		/// <summary>
		/// Comments bound to commentListBox; an index into this array equals the list row index,
		/// which DrawItem, MeasureItem and InvalidateViewpoint/InvalidateUser depend on.
		/// </summary>
		private CatendaHubComment[] comments;
		private CatendaHubViewpoint[] viewpoints;
		/// <summary>
		/// Entries shown from index 1 of the assignee and requester drop-downs; index 0 holds the
		/// unset placeholder, so a drop-down index is always the array index plus one.
		/// </summary>
		private CatendaHubAssignableUser[] assignableUsers;
		private CatendaHubUser[] users;
		private CatendaHubUser[] teams;
		private CatendaHubLabel[] labels;
		private CatendaHubIssueStatus[] issueStatuses;
		private CatendaHubIssueType[] issueTypes;
		/// <summary>
		/// Icons keyed by user ID; copied from the parent in UpdateAllData, then updated entry by
		/// entry through UpdateUserIcon.
		/// </summary>
		private Dictionary<string, System.Drawing.Image> userIcons;
		/// <summary>
		/// Icons keyed by team ID; copied from the parent in UpdateAllData, then updated through
		/// UpdateTeamIcon.
		/// </summary>
		private Dictionary<string, System.Drawing.Image> teamIcons;
		/// <summary>
		/// Full-size viewpoint images keyed by viewpoint ID, opened in the image drop-down when a
		/// comment row is clicked.
		/// </summary>
		private Dictionary<string, System.Drawing.Image> commentImages;
		/// <summary>
		/// Thumbnails keyed by viewpoint ID; a row's height includes its thumbnail only once the
		/// thumbnail is present here.
		/// </summary>
		private Dictionary<string, System.Drawing.Image> commentThumbnails;
		/// <summary>
		/// Users keyed by mail address; comment authors, the topic creator and @[...] tokens hold
		/// mail addresses and are resolved to names and icons through this table.
		/// </summary>
		private Dictionary<string, CatendaHubUser> userTable;
		/// <summary>
		/// Maps a raw user token such as "@[mail]" to that user's name; rebuilt by
		/// UpdateLinkComment and applied by ReplaceCommentLink and the right-click link menu.
		/// </summary>
		private Dictionary<string, string> userLinkDic;
		/// <summary>
		/// Maps a raw topic token such as "#[12]" to "status - title #12"; rebuilt by
		/// UpdateLinkComment and parsed back by ToolStripMenuItemCommentLink_Click.
		/// </summary>
		private Dictionary<string, string> topicLinkDic;
		/// <summary>
		/// Editable copy of the topic's fields sent with every UpdateTopic call; SetTopic recreates
		/// it from topic, which also throws away an edit whose update failed.
		/// </summary>
		private CatendaHubTopicArgument topicArgument;
		/// <summary>
		/// Original, unscaled attachment; null means nothing is attached, and
		/// ImagePictureBox_MouseClick opens a preview only while it is set.
		/// </summary>
		private System.Drawing.Image addImage;
		/// <summary>
		/// Camera position of the attached snapshot; together with direction and upDirection, all
		/// three being non-empty marks the attachment as a snapshot rather than a plain picture.
		/// </summary>
		private ValleLia.Math.Point point;
		private ValleLia.Math.Point direction;
		private ValleLia.Math.Point upDirection;
		/// <summary>
		/// IDs of target entities for the attached snapshot; they are appended to the
		/// TargetEntities command and counted in targetEntitiesLabel.
		/// </summary>
		private IList<string> guids;
		/// <summary>
		/// Clipping planes of the attached snapshot, stored by AddViewpoint and cleared by
		/// AddPicture.
		/// </summary>
		private Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanesDic;
		/// <summary>
		/// Most recently opened image preview; a new instance replaces it on every click that opens
		/// one.
		/// </summary>
		private CatendaHubImageDropDown catendaHubImageDropDown;
		
		/// <summary>
		/// Imports the Win32 SendMessageW export under the name NativeSendMessageW.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessageW")]
		private static extern IntPtr NativeSendMessageW(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);
		
		/// <summary>
		/// Создает новый <see cref="CatendaHubTopicPanel"/>
		/// </summary>
		public CatendaHubTopicPanel()
		{
			// If any setup step throws, the base control is disposed before the exception is
			// rethrown so the child controls created so far are released.
			try {
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			
			// All lookup tables start empty so the drawing and lookup code works before
			// UpdateAllData supplies data.
			userIcons = new Dictionary<string,System.Drawing.Image>();
			teamIcons = new Dictionary<string,System.Drawing.Image>();
			commentImages = new Dictionary<string,System.Drawing.Image>();
			commentThumbnails = new Dictionary<string,System.Drawing.Image>();
			userTable = new Dictionary<string,CatendaHubUser>();
			userLinkDic = new Dictionary<string, string>();
			topicLinkDic = new Dictionary<string, string>();
			
			// Loaded once; SetTopic shows it beside the creation date and CommentListBox_DrawItem
			// draws it beside each comment's date.
			clockIcon = Application.SmallImages["Clock"];
			
			newLines = new string[] { "\r\n", "\n", "\r" };
			suppressUpdate = false;
			tagSizeChange = false;
			// Nothing is attached at start, so the delete button and target-entity controls are
			// hidden before SetControlPosition sizes submitPanel for the empty state.
			deletePictureFlatButton.Visible = false;
			addTargetEntitiesFlatButton.Visible = false;
			targetEntitiesLabel.Visible = false;
			helpIconAddTargetEntities.Visible = false;
			SetControlPosition();
			} catch { base.Dispose(true); throw; }
		}
		
		/// <summary>
		/// With disposing true, managed parts go first and base.Dispose runs in finally so the
		/// control is still torn down if that throws; otherwise only the base runs.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				try {
					DisposeManaged();
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
		}
		
		/// <summary>
		/// Disposes the designer container and everything registered with it.
		/// </summary>
		private void DisposeManaged()
		{
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatendaHubTopicPanel));
			this.statusValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.typeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.assignedValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.requestedValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.RequestedLabel = new System.Windows.Forms.Label();
			this.commentListBox = new ValleLia.Forms.Controls.ListBox();
			this.topicPanel = new System.Windows.Forms.Panel();
			this.explanationFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.titleFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.dueCheckBox = new System.Windows.Forms.CheckBox();
			this.titleLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.typeLabel = new System.Windows.Forms.Label();
			this.statusLabel = new System.Windows.Forms.Label();
			this.labelTagEdit = new ValleLia.Forms.Controls.TagEdit();
			this.labelsLabel = new System.Windows.Forms.Label();
			this.dueDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.clockPictureBox = new System.Windows.Forms.PictureBox();
			this.createdDateLabel = new System.Windows.Forms.Label();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.descriptionMultilineTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
			this.titleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.createdByLabel = new System.Windows.Forms.Label();
			this.createrLabel = new System.Windows.Forms.Label();
			this.noLabel = new System.Windows.Forms.Label();
			this.assignedLabel = new System.Windows.Forms.Label();
			this.imagePictureBox = new System.Windows.Forms.PictureBox();
			this.deletePictureFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.submitPanel = new System.Windows.Forms.Panel();
			this.targetEntitiesLabel = new System.Windows.Forms.Label();
			this.addTargetEntitiesFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.commentSortValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.submitFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.addCommentFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.commentMultilineTextBox = new ValleLia.Forms.Controls.MultilineTextBox();
			this.reloadFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.topicNumLabel = new System.Windows.Forms.Label();
			this.backFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.previousFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.nextFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.issueBoardValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.projectValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.commentGroupBox = new System.Windows.Forms.GroupBox();
			this.helpIconAddTargetEntities = new ValleLia.Forms.Controls.HelpIcon();
			this.topicPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.clockPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
			this.submitPanel.SuspendLayout();
			this.commentGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusValueBox
			// 
			this.statusValueBox.Items.Add(resources.GetString("statusValueBox.Items"));
			this.statusValueBox.Items.Add(resources.GetString("statusValueBox.Items1"));
			this.statusValueBox.Items.Add(resources.GetString("statusValueBox.Items2"));
			resources.ApplyResources(this.statusValueBox, "statusValueBox");
			this.statusValueBox.Name = "statusValueBox";
			this.statusValueBox.OwnerDrawItem = true;
			this.statusValueBox.ShowToolTipWhenOverflow = true;
			this.statusValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.statusValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.StatusValueBox_DrawItem);
			this.statusValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.StatusValueBox_MeasureItem);
			this.statusValueBox.SelectedIndexChanged += new System.EventHandler(this.StatusValueBox_SelectedIndexChanged);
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
			this.typeValueBox.ShowToolTipWhenOverflow = true;
			this.typeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.typeValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.TypeValueBox_DrawItem);
			this.typeValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.TypeValueBox_MeasureItem);
			this.typeValueBox.SelectedIndexChanged += new System.EventHandler(this.TypeValueBox_SelectedIndexChanged);
			// 
			// assignedValueBox
			// 
			this.assignedValueBox.Items.Add(resources.GetString("assignedValueBox.Items"));
			resources.ApplyResources(this.assignedValueBox, "assignedValueBox");
			this.assignedValueBox.Name = "assignedValueBox";
			this.assignedValueBox.OwnerDrawItem = true;
			this.assignedValueBox.ShowToolTipWhenOverflow = true;
			this.assignedValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.assignedValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.AssignedValueBox_DrawItem);
			this.assignedValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.AssignedValueBox_MeasureItem);
			this.assignedValueBox.SelectedIndexChanged += new System.EventHandler(this.AssignedValueBox_SelectedIndexChanged);
			// 
			// requestedValueBox
			// 
			this.requestedValueBox.Items.Add(resources.GetString("requestedValueBox.Items"));
			resources.ApplyResources(this.requestedValueBox, "requestedValueBox");
			this.requestedValueBox.Name = "requestedValueBox";
			this.requestedValueBox.OwnerDrawItem = true;
			this.requestedValueBox.ShowToolTipWhenOverflow = true;
			this.requestedValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.requestedValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.RequestedValueBox_DrawItem);
			this.requestedValueBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.RequestedValueBox_MeasureItem);
			this.requestedValueBox.SelectedIndexChanged += new System.EventHandler(this.RequestedValueBox_SelectedIndexChanged);
			// 
			// RequestedLabel
			// 
			resources.ApplyResources(this.RequestedLabel, "RequestedLabel");
			this.RequestedLabel.Name = "RequestedLabel";
			// 
			// commentListBox
			// 
			resources.ApplyResources(this.commentListBox, "commentListBox");
			this.commentListBox.Name = "commentListBox";
			this.commentListBox.OwnerDrawItem = true;
			this.commentListBox.SelectedByMouseMove = true;
			this.commentListBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.CommentListBox_MeasureItem);
			this.commentListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.CommentListBox_DrawItem);
			this.commentListBox.ItemClick += new System.EventHandler(this.CommentListBox_ItemClick);
			this.commentListBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CommentListBox_MouseUp);
			// 
			// topicPanel
			// 
			resources.ApplyResources(this.topicPanel, "topicPanel");
			this.topicPanel.Controls.Add(this.explanationFlatButton);
			this.topicPanel.Controls.Add(this.titleFlatButton);
			this.topicPanel.Controls.Add(this.dueCheckBox);
			this.topicPanel.Controls.Add(this.titleLabel);
			this.topicPanel.Controls.Add(this.label2);
			this.topicPanel.Controls.Add(this.typeLabel);
			this.topicPanel.Controls.Add(this.statusLabel);
			this.topicPanel.Controls.Add(this.labelTagEdit);
			this.topicPanel.Controls.Add(this.labelsLabel);
			this.topicPanel.Controls.Add(this.dueDateTimePicker);
			this.topicPanel.Controls.Add(this.clockPictureBox);
			this.topicPanel.Controls.Add(this.createdDateLabel);
			this.topicPanel.Controls.Add(this.descriptionLabel);
			this.topicPanel.Controls.Add(this.descriptionMultilineTextBox);
			this.topicPanel.Controls.Add(this.titleValueBox);
			this.topicPanel.Controls.Add(this.createdByLabel);
			this.topicPanel.Controls.Add(this.createrLabel);
			this.topicPanel.Controls.Add(this.noLabel);
			this.topicPanel.Controls.Add(this.requestedValueBox);
			this.topicPanel.Controls.Add(this.assignedValueBox);
			this.topicPanel.Controls.Add(this.RequestedLabel);
			this.topicPanel.Controls.Add(this.assignedLabel);
			this.topicPanel.Controls.Add(this.typeValueBox);
			this.topicPanel.Controls.Add(this.statusValueBox);
			this.topicPanel.Name = "topicPanel";
			// 
			// explanationFlatButton
			// 
			resources.ApplyResources(this.explanationFlatButton, "explanationFlatButton");
			this.explanationFlatButton.FlatStyle = false;
			this.explanationFlatButton.Name = "explanationFlatButton";
			this.explanationFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.explanationFlatButton.ButtonClick += new System.EventHandler(this.ExplanationFlatButton_Click);
			// 
			// titleFlatButton
			// 
			resources.ApplyResources(this.titleFlatButton, "titleFlatButton");
			this.titleFlatButton.FlatStyle = false;
			this.titleFlatButton.Name = "titleFlatButton";
			this.titleFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.titleFlatButton.ButtonClick += new System.EventHandler(this.TitleFlatButton_Click);
			// 
			// dueCheckBox
			// 
			resources.ApplyResources(this.dueCheckBox, "dueCheckBox");
			this.dueCheckBox.Name = "dueCheckBox";
			this.dueCheckBox.UseVisualStyleBackColor = true;
			this.dueCheckBox.CheckedChanged += new System.EventHandler(this.DueCheckBox_CheckedChanged);
			// 
			// titleLabel
			// 
			resources.ApplyResources(this.titleLabel, "titleLabel");
			this.titleLabel.Name = "titleLabel";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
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
			this.labelTagEdit.TagRemoved += LabelTagEdit_TagChanged;
			this.labelTagEdit.TagAdded += LabelTagEdit_TagChanged;
			this.labelTagEdit.TagAdding += LabelTagEdit_TagAdding;
			this.labelTagEdit.DropDown += LabelTagEdit_DropDown;
			this.labelTagEdit.SizeChanged += LabelTagEdit_SizeChanged;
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
			this.dueDateTimePicker.Name = "dueDateTimePicker";
			this.dueDateTimePicker.CloseUp += new System.EventHandler(this.DueDateTimePicker_CloseUp);
			this.dueDateTimePicker.Leave += new System.EventHandler(this.DueDateTimePicker_Leave);
			// 
			// clockPictureBox
			// 
			resources.ApplyResources(this.clockPictureBox, "clockPictureBox");
			this.clockPictureBox.Name = "clockPictureBox";
			this.clockPictureBox.TabStop = false;
			// 
			// createdDateLabel
			// 
			resources.ApplyResources(this.createdDateLabel, "createdDateLabel");
			this.createdDateLabel.Name = "createdDateLabel";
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
			this.descriptionMultilineTextBox.ReadOnly = true;
			// 
			// titleValueBox
			// 
			resources.ApplyResources(this.titleValueBox, "titleValueBox");
			this.titleValueBox.Name = "titleValueBox";
			this.titleValueBox.ReadOnly = true;
			this.titleValueBox.ShowToolTipWhenOverflow = true;
			// 
			// createdByLabel
			// 
			resources.ApplyResources(this.createdByLabel, "createdByLabel");
			this.createdByLabel.Name = "createdByLabel";
			// 
			// createrLabel
			// 
			resources.ApplyResources(this.createrLabel, "createrLabel");
			this.createrLabel.Name = "createrLabel";
			// 
			// noLabel
			// 
			resources.ApplyResources(this.noLabel, "noLabel");
			this.noLabel.Name = "noLabel";
			// 
			// assignedLabel
			// 
			resources.ApplyResources(this.assignedLabel, "assignedLabel");
			this.assignedLabel.Name = "assignedLabel";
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
			// submitPanel
			// 
			resources.ApplyResources(this.submitPanel, "submitPanel");
			this.submitPanel.Controls.Add(this.helpIconAddTargetEntities);
			this.submitPanel.Controls.Add(this.targetEntitiesLabel);
			this.submitPanel.Controls.Add(this.addTargetEntitiesFlatButton);
			this.submitPanel.Controls.Add(this.commentSortValueBox);
			this.submitPanel.Controls.Add(this.submitFlatButton);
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
			// addTargetEntitiesFlatButton
			// 
			resources.ApplyResources(this.addTargetEntitiesFlatButton, "addTargetEntitiesFlatButton");
			this.addTargetEntitiesFlatButton.CheckOnClick = true;
			this.addTargetEntitiesFlatButton.FlatStyle = false;
			this.addTargetEntitiesFlatButton.Name = "addTargetEntitiesFlatButton";
			this.addTargetEntitiesFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.addTargetEntitiesFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.addTargetEntitiesFlatButton.CheckedChange += new System.EventHandler(this.AddTargetEntitiesFlatButton_CheckedChange);
			// 
			// commentSortValueBox
			// 
			resources.ApplyResources(this.commentSortValueBox, "commentSortValueBox");
			this.commentSortValueBox.Items.Add(resources.GetString("commentSortValueBox.Items"));
			this.commentSortValueBox.Items.Add(resources.GetString("commentSortValueBox.Items1"));
			this.commentSortValueBox.Name = "commentSortValueBox";
			this.commentSortValueBox.SelectedIndex = 0;
			this.commentSortValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.commentSortValueBox.SelectedIndexChanged += new System.EventHandler(this.CommentSortValueBox_SelectedIndexChanged);
			// 
			// submitFlatButton
			// 
			resources.ApplyResources(this.submitFlatButton, "submitFlatButton");
			this.submitFlatButton.FlatStyle = false;
			this.submitFlatButton.Name = "submitFlatButton";
			this.submitFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.submitFlatButton.ButtonClick += new System.EventHandler(this.SubmitFlatButton_Click);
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
			// reloadFlatButton
			// 
			this.reloadFlatButton.ButtonImageKey = "Reload";
			resources.ApplyResources(this.reloadFlatButton, "reloadFlatButton");
			this.reloadFlatButton.FlatStyle = false;
			this.reloadFlatButton.Name = "reloadFlatButton";
			this.reloadFlatButton.ShowImage = true;
			this.reloadFlatButton.ButtonClick += new System.EventHandler(this.ReloadFlatButton_ButtonClick);
			// 
			// topicNumLabel
			// 
			resources.ApplyResources(this.topicNumLabel, "topicNumLabel");
			this.topicNumLabel.Name = "topicNumLabel";
			// 
			// backFlatButton
			// 
			resources.ApplyResources(this.backFlatButton, "backFlatButton");
			this.backFlatButton.FlatStyle = false;
			this.backFlatButton.Name = "backFlatButton";
			this.backFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.backFlatButton.ButtonClick += new System.EventHandler(this.BackFlatButton_Click);
			// 
			// previousFlatButton
			// 
			resources.ApplyResources(this.previousFlatButton, "previousFlatButton");
			this.previousFlatButton.FlatStyle = false;
			this.previousFlatButton.Name = "previousFlatButton";
			this.previousFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.previousFlatButton.ButtonClick += new System.EventHandler(this.PreviousFlatButton_Click);
			// 
			// nextFlatButton
			// 
			resources.ApplyResources(this.nextFlatButton, "nextFlatButton");
			this.nextFlatButton.FlatStyle = false;
			this.nextFlatButton.Name = "nextFlatButton";
			this.nextFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Leading;
			this.nextFlatButton.ButtonClick += new System.EventHandler(this.NextFlatButton_Click);
			// 
			// issueBoardValueBox
			// 
			resources.ApplyResources(this.issueBoardValueBox, "issueBoardValueBox");
			this.issueBoardValueBox.Name = "issueBoardValueBox";
			this.issueBoardValueBox.ReadOnly = true;
			this.issueBoardValueBox.ShowToolTipWhenOverflow = true;
			// 
			// projectValueBox
			// 
			resources.ApplyResources(this.projectValueBox, "projectValueBox");
			this.projectValueBox.Name = "projectValueBox";
			this.projectValueBox.ReadOnly = true;
			this.projectValueBox.ShowToolTipWhenOverflow = true;
			// 
			// commentGroupBox
			// 
			resources.ApplyResources(this.commentGroupBox, "commentGroupBox");
			this.commentGroupBox.Controls.Add(this.commentListBox);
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
			// CatendaHubTopicPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.projectValueBox);
			this.Controls.Add(this.issueBoardValueBox);
			this.Controls.Add(this.nextFlatButton);
			this.Controls.Add(this.previousFlatButton);
			this.Controls.Add(this.backFlatButton);
			this.Controls.Add(this.topicNumLabel);
			this.Controls.Add(this.reloadFlatButton);
			this.Controls.Add(this.topicPanel);
			this.Controls.Add(this.commentGroupBox);
			this.Name = "CatendaHubTopicPanel";
			this.topicPanel.ResumeLayout(false);
			this.topicPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.clockPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
			this.submitPanel.ResumeLayout(false);
			this.submitPanel.PerformLayout();
			this.commentGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Re-lays the panel from top to bottom: submitPanel height from the attachment state,
		/// topicPanel from the tag editor, commentGroupBox below topicPanel, and commentListBox
		/// below submitPanel filling the rest. Each step reads sizes set by the one before, so they
		/// must stay in this order.
		/// </summary>
		private void SetControlPosition()
		{
			// The delete button is visible exactly while an image is attached, so it serves as the
			// attachment flag here.
			if (deletePictureFlatButton.Visible == true) {
				int helpHeight = this.targetEntitiesLabel.Height;
				int addTargetEntitiesHeight = this.addTargetEntitiesFlatButton.Height + helpHeight;
				// Smallest preview height that still fits the target-entity button and its count
				// label. Example: button 24, label 15 and ToDevice(2) of 2 give 41; a 120-high
				// preview exceeds it, so the panel becomes ToDevice(90) + 120.
				int imageHegih = Application.DpiHelper.ToDevice(2) + addTargetEntitiesHeight;
				if (imagePictureBox.Height < imageHegih) {
					// A preview shorter than the button stack: size the panel by the stack so the
					// count label isn't cut off.
					submitPanel.Size = new Size(submitPanel.Size.Width,
				                            Application.DpiHelper.ToDevice(90) +
				                            (this.targetEntitiesLabel.Height + this.addTargetEntitiesFlatButton.Height)
				                           );
				}
				else {
					submitPanel.Size = new Size(submitPanel.Size.Width, Application.DpiHelper.ToDevice(90) + imagePictureBox.Height);
				}
			}
			else {
				// No attachment: fixed height for the text box and buttons alone.
				submitPanel.Size = new Size(submitPanel.Size.Width, Application.DpiHelper.ToDevice(88));
			}
			// ToDevice(257) covers the fixed fields; the tag editor grows with its tags, so
			// topicPanel grows by the same amount.
			topicPanel.Size = new Size(topicPanel.Size.Width, Application.DpiHelper.ToDevice(257) + labelTagEdit.Height);
			commentGroupBox.Location = new Point(commentGroupBox.Location.X, Application.DpiHelper.ToDevice(2) + topicPanel.Location.Y + topicPanel.Height);
			// The group box takes the remaining height, stopping ToDevice(9) short of the panel's
			// bottom edge.
			commentGroupBox.Size = new Size(commentGroupBox.Size.Width, this.Size.Height - commentGroupBox.Location.Y - Application.DpiHelper.ToDevice(9));
			
			commentListBox.Location = new Point(commentListBox.Location.X, submitPanel.Location.Y + submitPanel.Height);
			// The list runs from the bottom of submitPanel to ToDevice(5) above the group box's
			// bottom.
			commentListBox.Size = new Size(commentListBox.Size.Width, commentGroupBox.Height - commentListBox.Location.Y - Application.DpiHelper.ToDevice(5));
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Turns a past moment into relative-age text in Japanese: minutes under an hour, hours
		/// under a day, days up to 31, calendar months beyond.
		/// </summary>
		private string GetModifiedTime(DateTimeOffset offset)
		{
			// Subtracting DateTimeOffset values compares instants, so the stored offset doesn't
			// affect the elapsed time.
			TimeSpan elapsed = DateTimeOffset.UtcNow - offset;
			
			if (elapsed.Days < 1) {
				if (elapsed.Hours < 1) {
					// One is added to the whole minutes: 5 min 30 s gives "6分前", and 10 seconds
					// gives "1分前".
					string text = (elapsed.Minutes + 1).ToString() + "分前";
					GC.KeepAlive(this);
					return text;
				}
				// Same rule for hours: 2 h 10 min gives "3時間前".
				string hoursAgo = (elapsed.Hours + 1).ToString() + "時間前";
				GC.KeepAlive(this);
				return hoursAgo;
			}
			else if (elapsed.Days > 31) {
				var dat = DateTimeOffset.UtcNow;
				DateTimeOffset point = DateTimeOffset.UtcNow;
				// Counts calendar months from year and month only, ignoring days: month 11 of one
				// year to month 2 of the next gives 12 - 11 + 2 = 3, "3ヶ月前".
				int months = (point.Year - offset.Year) * 12;
				months -= offset.Month;
				months += dat.Month;
				string monthsAgo = months.ToString() + "ヶ月前";
				GC.KeepAlive(this);
				return monthsAgo;
			}
			else {
				// From one to 31 days: 3 days 4 hours gives "4日前".
				string daysAgo = (elapsed.Days + 1).ToString() + "日前";
				GC.KeepAlive(this);
				return daysAgo;
			}
		}
		
		/// <summary>
		/// Resolves a mail address to a display name: null or empty gives the unknown-user text, a
		/// mail found in userTable gives that user's Name, and any other address is returned as is.
		/// </summary>
		private string GetCatendaHubUserName(string mailAddress)
		{
			CatendaHubUser user = null;
			
			if (string.IsNullOrEmpty(mailAddress)) {
				GC.KeepAlive(this);
				return "不明なユーザー";
			}
			
			user = null;
			
			if (userTable.TryGetValue(mailAddress, out user)) {
				string s = user.Name;
				GC.KeepAlive(this);
				return s;
			}
			
			GC.KeepAlive(this);
			return mailAddress;
		}
		
		/// <summary>
		/// Row height for one comment, built to match CommentListBox_DrawItem: one row for the
		/// name, one per comment line, the thumbnail if loaded, at least the 32-unit icon, plus the
		/// separator and padding.
		/// </summary>
		private int GetCommentListBoxItemHeight(int index)
		{
			int height = 0;
			
			CatendaHubComment comment = comments[index];
			
			System.Drawing.Image thumbnail = null;
			
			int commentLines = 0;
			
			// Lines are counted by '\n': "a\nb" gives 2, and a null or empty comment gives 0 so
			// only the name row is counted.
			if (!string.IsNullOrEmpty(comment.Comment)) {
				commentLines = 1;
				
				for (int j = 0; j < comment.Comment.Length; j++) {
					if (comment.Comment[j] == '\n')
						commentLines++;
				}
			}
			
			// 1.2 times the font height, the same factor DrawItem uses to enlarge its font.
			int lineHeight = (int)((float)this.FontHeight * 1.2f);
			int space = Application.DpiHelper.ToDevice(3);
			
			// The extra line is the name row. Example: FontHeight 15 gives lineHeight 18; with a
			// space of 3 and two comment lines, 3 * 18 + 3 * 2 = 60.
			height = (commentLines + 1) * lineHeight + space * commentLines;
			
			if (!string.IsNullOrEmpty(comment.ViewpointId)) {
				thumbnail = null;
				
				// A thumbnail adds height only after it has arrived through UpdateCommentImage; it
				// is capped at ToDevice(135), the same cap DrawItem uses.
				if (commentThumbnails.TryGetValue(comment.ViewpointId, out thumbnail)) {
					height += System.Math.Min(thumbnail.Height, Application.DpiHelper.ToDevice(135)) + space;
				}
			}
			
			int basicHeight = Application.DpiHelper.ToDevice(32);
			
			// A row is never shorter than the author icon.
			if (height < basicHeight)
				height = basicHeight;
			
			// Adds the separator line plus padding above and below: with ToDevice returning its
			// argument, the 60 above becomes 60 + 1 + 6 = 67.
			height += Application.DpiHelper.ToDevice(1) + space * 2;
			
			GC.KeepAlive(this);
			
			return height;
		}
		
		/// <summary>
		/// Rewrites link tokens for display using the tables UpdateLinkComment built: each
		/// "@[mail]" key becomes "@[user name]" and each "#[N]" key becomes "#[status - title #N]".
		/// Tokens missing from the tables stay as written.
		/// </summary>
		private string ReplaceCommentLink(string comment)
		{
			foreach (string key in userLinkDic.Keys) {
				comment = comment.Replace(key, "@[" + userLinkDic[key] + "]");
			}
			
			foreach (string key in topicLinkDic.Keys) {
				comment = comment.Replace(key, "#[" + topicLinkDic[key] + "]");
			}
			
			GC.KeepAlive(this);
			return comment;
		}
		
		/// <summary>
		/// True only when a viewpoint with this ID exists and has a perspective or orthogonal
		/// camera; no match returns false. It decides the preview title and whether "CGで表示" is
		/// enabled.
		/// </summary>
		private bool ContainsViewpointCamera(String viewpointId)
		{
			foreach (CatendaHubViewpoint viewpoint in viewpoints) {
				if (viewpointId == viewpoint.Id) {
					if (viewpoint.PerspectiveCamera == null && viewpoint.OrthogonalCamera == null)
						return false;
					else
						return true;
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		
		/// <summary>
		/// Sends the picker's date as the due date unless it is unchanged. It runs on picker
		/// close-up and leave, and before back, previous and next navigation, so a date picked just
		/// before leaving is still sent.
		/// </summary>
		private void DueDateTimePickerUpdate()
		{
			if (!suppressUpdate) {
				// With the box unchecked, the due date is handled by DueCheckBox_CheckedChanged
				// instead.
				if (!dueCheckBox.Checked) {
					GC.KeepAlive(this);
					return;
				}
				
				// The date is stored as 12:00 local time with the UTC offset that applies on that
				// date, the same value DueCheckBox_CheckedChanged builds.
				DateTime dueDate = dueDateTimePicker.Value.Date.AddHours(12);
				TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(dueDate);
				DateTimeOffset newDueDate = new DateTimeOffset(dueDate, utcOffset);
				
				// Only year, month and day are compared, so choosing the same day again sends
				// nothing.
				if (topicArgument.DueDate != null && topicArgument.DueDate.Value.Year == newDueDate.Year && topicArgument.DueDate.Value.Month == newDueDate.Month && topicArgument.DueDate.Value.Day == newDueDate.Day) {
					GC.KeepAlive(this);
					return;
				}
				
				topicArgument.DueDate = new DateTimeOffset(dueDate, utcOffset);
				
				CatendaHubTopic updatedTopic = null;
				
				try {
					// The panel is disabled during the call so no other edit starts before the
					// result is applied; finally re-enables it even if the call throws.
					this.Enabled = false;
					
					CatendaHubPanel panel = this.Parent as CatendaHubPanel;
					
					// On failure SetTopic rebuilds the controls and topicArgument from the last
					// good topic, which undoes the date shown in the picker.
					if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref updatedTopic)) {
						SetTopic();
						GC.KeepAlive(this);
						return;
					}
					this.topic = updatedTopic;
				}
				finally {
					this.Enabled = true;
				}
			}
		}
		
		/// <summary>
		/// Items hold the status and type objects, and DispleyTexts holds their names in the same
		/// order; SetTopic selects by name through IndexOfDisplayText, so both lists must stay
		/// parallel.
		/// </summary>
		private void SetStatusesAndTypes()
		{
			statusValueBox.Items.Clear();
			statusValueBox.Items.AddRange(issueStatuses);
			
			string[] statusText = new string[issueStatuses.Length];
			for (int i = 0; i < issueStatuses.Length; i++) {
				statusText[i] = issueStatuses[i].Name;
			}
			statusValueBox.DispleyTexts = statusText;
			
			typeValueBox.Items.Clear();
			typeValueBox.Items.AddRange(issueTypes);
			
			string[] typeText = new string[issueTypes.Length];
			for (int i = 0; i < issueTypes.Length; i++) {
				typeText[i] = issueTypes[i].Name;
			}
			typeValueBox.DispleyTexts = typeText;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Both drop-downs get the unset placeholder at index 0, then every assignable entry in
		/// array order; SetTopic, the draw handlers and the change handlers all rely on that
		/// one-slot shift.
		/// </summary>
		private void SetAssignableUsers()
		{
			assignedValueBox.Items.Clear();
			requestedValueBox.Items.Clear();

			assignedValueBox.Items.Add("未設定");
			requestedValueBox.Items.Add("未設定");
			foreach (var item in assignableUsers) {
				assignedValueBox.Items.Add(item);
				requestedValueBox.Items.Add(item);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Shows project and board names and the topic's 1-based position in filteringTopics, for
		/// example "3 / 5", with previous disabled on the first topic and next disabled on the
		/// last.
		/// </summary>
		private void SetIssueBoard()
		{
			CatendaHubPanel panel = Parent as CatendaHubPanel;
			
			// プロジェクト名の設定
			projectValueBox.Text = panel.ProjectName;
			
			// ボード名の設定
			issueBoardValueBox.Text = panel.IssueBoardName;
			
			// 通し番号の設定
			int thisNo = 0;
			
			// If the topic isn't in the filtered list, thisNo stays 0: the label reads "0 / N" and
			// both buttons stay enabled while N is above 0.
			for (int i = 0; i < filteringTopics.Length; i++) {
				if (filteringTopics[i].Id == topic.Id) {
					thisNo = (i + 1);
					break;
				}
			}
			
			topicNumLabel.Text = thisNo.ToString() + " / " + filteringTopics.Length.ToString();
			
			// 前へボタンの設定
			if (thisNo == 1) {
				previousFlatButton.Enabled = false;
			}
			else {
				previousFlatButton.Enabled = true;
			}
			
			// 次へボタンの設定
			if (thisNo == filteringTopics.Length) {
				nextFlatButton.Enabled = false;
			}
			else {
				nextFlatButton.Enabled = true;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Copies topic into every field and resets the composer, with suppressUpdate set so the
		/// selections made here aren't sent back. The drop-downs must already be filled by
		/// SetStatusesAndTypes and SetAssignableUsers. It also serves as the rollback after a
		/// failed update.
		/// </summary>
		private void SetTopic()
		{
			suppressUpdate = true;
			// A fresh argument from the current topic; any edit still pending from a failed update
			// is dropped here.
			topicArgument = CatendaHubTopicArgument.Create(topic);
			
			// ステータスの設定
			statusValueBox.SelectedIndex = statusValueBox.IndexOfDisplayText(topic.Status);
			if (statusValueBox.SelectedIndex < 0)
				statusValueBox.Value = topic.Status;
			
			// 種類の設定
			typeValueBox.SelectedIndex = typeValueBox.IndexOfDisplayText(topic.Type);
			if (typeValueBox.SelectedIndex < 0)
				typeValueBox.Value = topic.Type;
			
			// 締め切りの設定
			if (topic.DueDate != null) {
				// The picker can't hold dates past DateTimePicker.MaxDateTime, so later due dates
				// are shown clamped.
				if (((DateTimeOffset)topic.DueDate).ToLocalTime().DateTime > DateTimePicker.MaxDateTime) {
					dueDateTimePicker.Value = DateTimePicker.MaxDateTime;
				}
				else {
					dueDateTimePicker.Value = ((DateTimeOffset)topic.DueDate).ToLocalTime().DateTime;
				}
				dueDateTimePicker.Enabled = true;
				dueCheckBox.Checked = true;
			}
			else {
				// No due date: the picker shows today but is disabled and the box unchecked.
				dueDateTimePicker.Value = DateTime.Now;
				dueDateTimePicker.Enabled = false;
				dueCheckBox.Checked = false;
			}
			
			// assigneeの設定
			if ((topic.AssignedTo.User == null && topic.AssignedTo.Team == null)) {
				assignedValueBox.SelectedIndex = 0;
			}
			else {
				string userId = (topic.AssignedTo.User != null ? topic.AssignedTo.User.Id : null);
				string teamId = (topic.AssignedTo.Team != null ? topic.AssignedTo.Team.Id : null);
				bool foundAssignee = false;
				
				// An entry matches only if both user ID and team ID are equal, nulls included; its
				// row is i + 1 because of the placeholder.
				for (int i = 0; i < assignableUsers.Length; i++) {
					if (assignableUsers[i].UserId == userId && assignableUsers[i].TeamId == teamId) {
						assignedValueBox.SelectedIndex = i + 1;
						foundAssignee = true;
						break;
					}
				}
				
				// An assignee missing from assignableUsers shows the user's name as free text; a
				// team-only assignment falls back to the placeholder.
				if (!foundAssignee) {
					if (topic.AssignedTo.User != null) {
						assignedValueBox.Value = topic.AssignedTo.User.Name;
					}
					else {
						assignedValueBox.SelectedIndex = 0;
					}
				}
			}
			
			// Requesterの設定
			if (topic.RequestedBy.User == null && topic.RequestedBy.Team == null) {
				requestedValueBox.SelectedIndex = 0;
			}
			else {
				string userId = (topic.RequestedBy.User != null ? topic.RequestedBy.User.Id : null);
				string teamId = (topic.RequestedBy.Team != null ? topic.RequestedBy.Team.Id : null);
				bool foundRequester = false;
				
				for (int i = 0; i < assignableUsers.Length; i++) {
					if (assignableUsers[i].UserId == userId && assignableUsers[i].TeamId == teamId) {
						requestedValueBox.SelectedIndex = i + 1;
						foundRequester = true;
						break;
					}
				}
				
				if (!foundRequester) {
					if (topic.RequestedBy.User != null) {
						requestedValueBox.Value = topic.RequestedBy.User.Name;
					}
					else {
						requestedValueBox.SelectedIndex = 0;
					}
				}
			}
			// ラベルの設定
			labelTagEdit.Clear();
			// A label defined on the board with a non-zero color gets that color; color 0 breaks
			// out before findLabel is set, so it and unknown labels get a plain LabelTag.
			foreach (string topicLabel in topic.Labels) {
				bool findLabel = false;
				
				for (int i = 0; i < labels.Length; i++) {
					if (labels[i].Name == topicLabel) {
						if (labels[i].Color == 0)
							break;
						System.Drawing.Color textColor = System.Drawing.Color.FromArgb(labels[i].Color);
						labelTagEdit.Tags.Add(new LabelTag(topicLabel, textColor));
						findLabel = true;
						break;
					}
				}
				
				if (!findLabel) {
					labelTagEdit.Tags.Add(new LabelTag(topicLabel));
				}
			}
			
			// タイトルの設定
			titleValueBox.Text = topic.Title;
			
			// Noの設定
			noLabel.Text = "#" + topic.Number.ToString();
			
			// Descriptionの設定
			descriptionMultilineTextBox.Text = ReplaceCommentLink(StringConvert.ReplaceLFtoCRLF(topic.Description));
			
			// 作成者の設定
			createdByLabel.Text = GetCatendaHubUserName(topic.CreatedBy);
			
			// 作成日時の設定
			clockPictureBox.Image = clockIcon;
			// Relative age from GetModifiedTime followed by the creation time in local time, using
			// the yyyy年MM月dd日 HH:mm pattern.
			createdDateLabel.Text = GetModifiedTime((DateTimeOffset)topic.CreatedAt) + " " + ((DateTimeOffset)topic.CreatedAt).ToLocalTime().ToString("yyyy年MM月dd日 HH:mm");
			
			// The clock icon and date are placed after the creator label's actual width, because
			// name lengths vary.
			clockPictureBox.Location = new Point(Application.DpiHelper.ToDevice(10) + createdByLabel.Location.X + createdByLabel.Width, clockPictureBox.Location.Y);
			createdDateLabel.Location = new Point(Application.DpiHelper.ToDevice(2) + clockPictureBox.Location.X + clockPictureBox.Width, createdDateLabel.Location.Y);
			
			// Composer reset for the newly shown topic: attachment, target-entity controls and
			// comment text are cleared before the layout is recomputed.
			addImage = null;
			imagePictureBox.Image = null;
			imagePictureBox.Height = 0;
			deletePictureFlatButton.Visible = false;
			
			addTargetEntitiesFlatButton.Visible = false;
			targetEntitiesLabel.Visible = false;
			this.helpIconAddTargetEntities.Visible = false;

			commentMultilineTextBox.Text = "";
			
			SetControlPosition();
			
			// From now on, tag-editor size changes re-lay the panel.
			tagSizeChange = true;
			
			// Cleared last, so every control change above ran while updates were suppressed.
			suppressUpdate = false;
		}
		
		/// <summary>
		/// Rebuilds the mail-to-user table; if two users share one mail address, the later one in
		/// users wins.
		/// </summary>
		private void UpdateUserTable()
		{
			userTable.Clear();
			foreach (CatendaHubUser user in users) {
				userTable[user.MailAddress] = user;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Rebuilds both link tables from every comment and the topic description. An "@[mail]"
		/// token whose mail is a known user maps to that user's name, and a "#[N]" token maps to
		/// "status - title #N" of the topic numbered N. Unmatched tokens stay out of the tables and
		/// are displayed raw.
		/// </summary>
		private void UpdateLinkComment()
		{
			userLinkDic.Clear();
			topicLinkDic.Clear();
			
			// User tokens take the shortest text between "@[" and "]"; topic tokens take digits
			// only between "#[" and "]".
			Regex rgUser = new Regex(@"\@\[.+?\]");
			Regex rgTopic = new Regex(@"\#\[\d+?\]");
			
			foreach (CatendaHubComment comment in comments) {
				if (!string.IsNullOrEmpty(comment.Comment)) {
					foreach (Match mt in rgUser.Matches(comment.Comment)) {
						int index = mt.Index + 2;
						int length = mt.Length - 3;
						string sch = comment.Comment.Substring(index, length);
						CatendaHubUser user = null;
						
						if (userTable.TryGetValue(sch, out user)) {
							userLinkDic["@[" + sch + "]"] = user.Name;
						}
					}
					
					foreach (Match mt in rgTopic.Matches(comment.Comment)) {
						int index = mt.Index + 2;
						int length = mt.Length - 3;
						string schNum = comment.Comment.Substring(index, length);
						
						// Topics are matched by the decimal text of their number; the value ends
						// in " #N", which ToolStripMenuItemCommentLink_Click later splits at the
						// last '#'.
						foreach (CatendaHubTopic topic in topics) {
							if (topic.Number.ToString() == schNum) {
								topicLinkDic["#[" + schNum + "]"] = topic.Status.ToString() 
									+ " - " + topic.Title + " #" + topic.Number.ToString();
							}
						}
					}
				}
			}
			
			// Description tokens go into the same tables, so the description box and its links
			// resolve the same way as comments.
			if (string.IsNullOrEmpty(topic.Description) == false) {
				foreach (Match mt in rgUser.Matches(topic.Description)) {
					int index = mt.Index + 2;
					int length = mt.Length - 3;
					string sch = topic.Description.Substring(index, length);
					CatendaHubUser user = null;
					
					if (userTable.TryGetValue(sch, out user)) {
						userLinkDic["@[" + sch + "]"] = user.Name;
					}
				}
				
				foreach (Match mt in rgTopic.Matches(topic.Description)) {
					int index = mt.Index + 2;
					int length = mt.Length - 3;
					string schNum = topic.Description.Substring(index, length);
					
					foreach (CatendaHubTopic topic in topics) {
						if (topic.Number.ToString() == schNum) {
							topicLinkDic["#[" + schNum + "]"] = topic.Status.ToString()
								+ " - " + topic.Title + " #" + topic.Number.ToString();
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Asks the main form to run the snapshot command in around-view mode for a view count; num
		/// 3 sends "Cmd.Drawing.AddSnapshotForCatendaHub|AroundView|3".
		/// </summary>
		private void UplodadImageAroundView(int num)
		{
			int maxViewCount = num;
			string uploadImageComdText = "AroundView|";
			string commandName = "Cmd.Drawing.AddSnapshotForCatendaHub|";
			Application.MainForm.OnCommand(commandName + uploadImageComdText + maxViewCount.ToString());
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Lets the user pick an image file, starting in the folder saved from the last pick; the
		/// image is attached through AddPicture and its folder is saved for next time.
		/// </summary>
		private void UplodadImageFile()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			string folderName = "Cmd.Drawing.AddSnapshotFolderFotCatendaHub";
			dlg.InitialDirectory = Application.Parameters.GetDirectory(folderName);
			dlg.RestoreDirectory = true;
			dlg.Title = "ファイルを開く";
			dlg.Filter = "画像ファイル (*.bmp;*.jpg;*.gif;*.tif;*.png)|*.bmp;*.jpg;*.gif;*.tif;*.png";
			
			if (Application.ModalDialog.Show(dlg) == DialogResult.OK) {
				// A file that doesn't yield an image isn't attached, but its folder is still
				// saved.
				Image image = Application.Tools.CreateImage(dlg.FileName);
				
				if (image != null) {
					AddPicture(image);
				}
				
				string directory = Path.GetDirectoryName(dlg.FileName);
				string pFolderName = "Cmd.Drawing.AddSnapshotFolderFotCatendaHub";
				Application.Parameters.set_String(pFolderName, directory);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Asks the main form to run the drawing capture command with the "CatendaHub" argument.
		/// </summary>
		private void UplodadImageCapture()
		{
			string uploadImageComdText = "CatendaHub";
			string commandName = "Cmd.Drawing.Capture|";
			Application.MainForm.OnCommand(commandName + uploadImageComdText);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Attaches the clipboard image if there is one; otherwise nothing happens.
		/// </summary>
		private void UplodadImageClipboard()
		{
			if (System.Windows.Forms.Clipboard.ContainsImage()) {
				Image image = System.Windows.Forms.Clipboard.GetImage();
				
				if (image != null) {
					AddPicture(image);
				}
			}
		}
		
		/// <summary>
		/// Asks the main form to run the snapshot command in CG mode, the same command string whose
		/// status enables the snapshot menu item.
		/// </summary>
		private void AddSnapshotCGView()
		{
			string uploadImageComdText = "CG";
			string commandName = "Cmd.Drawing.AddSnapshotForCatendaHub|";
			Application.MainForm.OnCommand(commandName + uploadImageComdText);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Asks the parent to show the selected comment's viewpoint; a comment without a viewpoint
		/// does nothing.
		/// </summary>
		private void ShowCG()
		{
			CatendaHubComment comment = commentListBox.SelectedItem as CatendaHubComment;
			
			if (comment != null && !string.IsNullOrEmpty(comment.ViewpointId)) {
				(this.Parent as CatendaHubPanel).ShowCG(comment.ViewpointId);
				GC.KeepAlive(this);
			}
			else {
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Copies the selected comment's raw text, so user links are copied as "@[mail]" tokens
		/// rather than display names.
		/// </summary>
		private void CopyComment()
		{
			CatendaHubComment comment = commentListBox.SelectedItem as CatendaHubComment;
			
			if (comment != null && !string.IsNullOrEmpty(comment.Comment)) {
				Clipboard.SetText(comment.Comment);
				GC.KeepAlive(this);
			}
			else {
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Once a thumbnail arrives, the first row whose comment uses that viewpoint is given a new
		/// height: SendMessageW carries message 416 with the row index and the height from
		/// GetCommentListBoxItemHeight, then the list repaints.
		/// </summary>
		private void InvalidateViewpoint(string viewportId)
		{
			for (var i = 0; i < comments.Length; i++) {
				if (comments[i].ViewpointId == viewportId) {
					SendMessageW(commentListBox.Handle, 416u, (UIntPtr)(uint)i, (IntPtr)GetCommentListBoxItemHeight(i));
					commentListBox.Invalidate();
					break;
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Repaints everything that shows this user's icon: the assignee or requester box when its
		/// selected entry (index 1 or above) has this user ID, and each comment row whose author's
		/// mail maps to this user.
		/// </summary>
		private void InvalidateUser(string userId)
		{
			CatendaHubUser user = null;
			
			if (assignedValueBox.SelectedIndex >= 1 && ((CatendaHubAssignableUser)assignedValueBox.SelectedItem).UserId == userId)
				assignedValueBox.Invalidate();
			if (requestedValueBox.SelectedIndex >= 1 && ((CatendaHubAssignableUser)requestedValueBox.SelectedItem).UserId == userId)
				requestedValueBox.Invalidate();
			
			// Authors are stored as mail addresses, so each one goes through userTable to reach
			// the user ID.
			for (int i = 0; i < comments.Length; i++) {
				if (!string.IsNullOrEmpty(comments[i].CreatedBy)) {
					user = null;
					
					if (userTable.TryGetValue(comments[i].CreatedBy, out user)) {
						if (user.Id == userId)
							commentListBox.Invalidate(i);
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Repaints the assignee or requester box when its selected entry has this team ID; comment
		/// rows show user icons only, so they need no repaint.
		/// </summary>
		private void InvalidateTeam(string teamId)
		{
			if (assignedValueBox.SelectedIndex >= 1 && ((CatendaHubAssignableUser)assignedValueBox.SelectedItem).TeamId == teamId)
				assignedValueBox.Invalidate();
			if (requestedValueBox.SelectedIndex >= 1 && ((CatendaHubAssignableUser)requestedValueBox.SelectedItem).TeamId == teamId)
				requestedValueBox.Invalidate();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 全てのデータを更新します。
		/// </summary>
		public void UpdateAllData()
		{
			// Pulls everything from the parent in dependency order: SetIssueBoard needs topic and
			// filteringTopics, and the drop-downs and userTable must be filled before SetTopic
			// selects in them and resolves names. topic is set first because UpdateLinkComment,
			// run by SetComments, reads its description.
			CatendaHubPanel panel = this.Parent as CatendaHubPanel;
			
			this.topic = panel.CurrentTopic;
			this.topics = panel.Topics;
			this.filteringTopics = panel.FilteringTopics;
			this.assignableUsers = panel.AssignableUsers;
			this.users = panel.Users;
			this.teams = panel.Teams;
			this.labels = panel.Labels;
			this.issueStatuses = panel.IssueStatuses;
			this.issueTypes = panel.IssueTypes;
			// The icon tables are copied, so later UpdateUserIcon and UpdateTeamIcon calls change
			// only this panel's copy.
			this.userIcons = new Dictionary<string,System.Drawing.Image>(panel.UserIcons);
			this.teamIcons = new Dictionary<string,System.Drawing.Image>(panel.TeamIcons);
			SetIssueBoard();
			SetStatusesAndTypes();
			SetAssignableUsers();
			UpdateUserTable();
			panel.RefreshComment();
			SetTopic();
		}
		
		/// <summary>
		/// ユーザーのアイコン画像を更新します。
		/// </summary>
		public void UpdateUserIcon(string id, System.Drawing.Image icon)
		{
			// Adds or replaces the icon, then repaints the places that show it.
			userIcons[id] = icon;
			InvalidateUser(id);
		}
		
		/// <summary>
		/// チームのアイコン画像を更新します。
		/// </summary>
		public void UpdateTeamIcon(string id, System.Drawing.Image icon)
		{
			// Adds or replaces the team icon, then repaints the drop-downs whose selection uses
			// it.
			teamIcons[id] = icon;
			InvalidateTeam(id);
		}
		
		/// <summary>
		/// コメントのスナップショット画像を更新します。
		/// </summary>
		public void UpdateCommentImage(string id, System.Drawing.Image image, System.Drawing.Image thumbnail)
		{
			// Both images are stored under the viewpoint ID, then the matching row is resized to
			// make room for the thumbnail.
			commentImages[id] = image;
			commentThumbnails[id] = thumbnail;
			InvalidateViewpoint(id);
		}
		
		/// <summary>
		/// コメント画像を全て消去します。
		/// </summary>
		public void ClearCommentImages()
		{
			// Empties both viewpoint image tables; rows keep their heights until they are measured
			// again.
			commentImages.Clear();
			commentThumbnails.Clear();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// コメントを設定します。
		/// </summary>
		public void SetComments(CatendaHubComment[] comments)
		{
			// Under sort index 0 the incoming array is reversed in place before binding; the link
			// tables are then rebuilt for the new comments.
			if (commentSortValueBox.SelectedIndex == 0) {
				Array.Reverse(comments);
			}
			
			this.comments = comments;
			commentListBox.DataSource = comments;
			
			UpdateLinkComment();
		}
		
		/// <summary>
		/// ビューポイントを設定します。
		/// </summary>
		public void SetViewpoints(CatendaHubViewpoint[] viewpoints)
		{
			// Read by ContainsViewpointCamera; it must be set before a comment row is clicked or
			// right-clicked.
			this.viewpoints = viewpoints;
		}
		
		/// <summary>
		/// 画像を追加します。
		/// </summary>
		public void AddPicture(System.Drawing.Bitmap bitmap)
		{
			// Removes any current attachment first, which also sends the target-entity cancel
			// command if picking is active.
			DeletePictureFlatButton_ButtonClick(null, null);
			
			addImage = bitmap;
			
			int height;
			// The preview is scaled to fit 240 by 135 device units while keeping the aspect ratio;
			// width is tried first.
			int width = Application.DpiHelper.ToDevice(240);
			
			double dWrk = (double)width / (double)bitmap.Width;
			// Example: 1200x600 gives a factor of 0.2 and a height of 120, which fits, so the
			// preview is 240x120.
			height = (int)((double)bitmap.Height * dWrk);
			
			// Too tall at full width: the height is capped and the width scaled instead. 800x800
			// gives 240 high first, so it becomes 135x135.
			if (height > Application.DpiHelper.ToDevice(135)) {
				height = Application.DpiHelper.ToDevice(135);
				double hWrk = (double)height / (double)bitmap.Height;
				width = (int)((double)bitmap.Width * hWrk);
			}
			
			// The preview is a new bitmap drawn with bicubic interpolation; addImage keeps the
			// original for the full-size drop-down.
			Bitmap newImage = new Bitmap(width, height);
			
			Graphics g;
			g = Graphics.FromImage(newImage);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(bitmap, 0, 0, width, height);
			g.Dispose();
			
			imagePictureBox.Size = new Size(width, height);
			imagePictureBox.Image = newImage;
			deletePictureFlatButton.Visible = true;
			
			// A plain picture has no camera data or targets; AddViewpoint sets these again after
			// calling this method.
			point = ValleLia.Math.Point.Empty;
			direction = ValleLia.Math.Point.Empty;
			upDirection = ValleLia.Math.Point.Empty;
			guids = null;
			clippingPlanesDic = null;
			
			// The delete button sits at the preview's top-right corner.
			deletePictureFlatButton.Location = new Point(imagePictureBox.Location.X + imagePictureBox.Width, imagePictureBox.Location.Y);
			
			this.SetControlPosition();
		}
		
		/// <summary>
		/// 画像を追加します。
		/// </summary>
		public void AddPicture(System.Drawing.Image image)
		{
			// Same reset, scaling and layout as the Bitmap overload, for any Image, such as those
			// from a file or the clipboard.
			DeletePictureFlatButton_ButtonClick(null, null);
			
			addImage = image;
			
			int height;
			int width = Application.DpiHelper.ToDevice(240);
			
			// Width-first fit: a 1200x600 image gives 240x120.
			double dWrk = (double)width / (double)image.Width;
			height = (int)((double)image.Height * dWrk);
			
			// Height-capped fit: an 800x800 image gives 135x135.
			if (height > Application.DpiHelper.ToDevice(135)) {
				height = Application.DpiHelper.ToDevice(135);
				double hWrk = (double)height / (double)image.Height;
				width = (int)((double)image.Width * hWrk);
			}
			
			// New scaled preview; the original stays in addImage.
			Bitmap newImage = new Bitmap(width, height);
			
			Graphics g;
			g = Graphics.FromImage(newImage);
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(image, 0, 0, width, height);
			g.Dispose();
			
			imagePictureBox.Size = new Size(width, height);
			imagePictureBox.Image = newImage;
			deletePictureFlatButton.Visible = true;
			
			// The camera and target data of an earlier snapshot are dropped.
			point = ValleLia.Math.Point.Empty;
			direction = ValleLia.Math.Point.Empty;
			upDirection = ValleLia.Math.Point.Empty;
			guids = null;
			clippingPlanesDic = null;
			
			deletePictureFlatButton.Location = new Point(imagePictureBox.Location.X + imagePictureBox.Width, imagePictureBox.Location.Y);
			
			this.SetControlPosition();
		}
		
		/// <summary>
		/// 画像とスナップショット情報を設定します。
		/// </summary>
		public void AddViewpoint(System.Drawing.Bitmap bitmap, ValleLia.Math.Point point, ValleLia.Math.Point direction, ValleLia.Math.Point upDirection, IList<string> guids, Dictionary<ValleLia.Math.Point, ValleLia.Math.Point> clippingPlanesDic)
		{
			// AddPicture clears point, direction, upDirection, guids and clippingPlanesDic, so
			// they are assigned only after it returns.
			AddPicture(bitmap);
			
			this.point = point;
			this.direction = direction;
			this.upDirection = upDirection;
			this.guids = guids;
			this.clippingPlanesDic = clippingPlanesDic;
			
			// The count label reads "N点", or "0点" when no IDs are given.
			if (guids != null) {
				targetEntitiesLabel.Text = guids.Count.ToString() + "点";
			}
			else {
				targetEntitiesLabel.Text = "0点";
			}
			// Button to the right of the delete button, count label under the button, and help
			// icon to the button's right; SetControlPosition then sizes the panel for that stack.
			addTargetEntitiesFlatButton.Visible = true;
			addTargetEntitiesFlatButton.Location = new Point(deletePictureFlatButton.Location.X + deletePictureFlatButton.Width, imagePictureBox.Location.Y);
			targetEntitiesLabel.Visible = true;
			targetEntitiesLabel.Location = new Point(addTargetEntitiesFlatButton.Location.X, addTargetEntitiesFlatButton.Location.Y + addTargetEntitiesFlatButton.Height);
			this.helpIconAddTargetEntities.Visible = true;
			this.helpIconAddTargetEntities.Location = new Point(addTargetEntitiesFlatButton.Location.X + addTargetEntitiesFlatButton.Width, addTargetEntitiesFlatButton.Location.Y + Application.DpiHelper.ToDevice(2));
			
			SetControlPosition();
		}
		
		/// <summary>
		/// 対象のオブジェクトに関わる情報を設定します。
		/// </summary>
		public void AddTargetEntities(IList<string> guids)
		{
			// Clears the picking toggle; a null list keeps the previous IDs and count.
			addTargetEntitiesFlatButton.Checked = false;
			
			if (guids == null) {
				GC.KeepAlive(this);
				return;
			}
			this.guids = guids;
			targetEntitiesLabel.Text = guids.Count.ToString() + "点";
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 上パネルの最終作業位置を保存します。
		/// </summary>
		public void SaveParameters()
		{
			// Persists the comment sort index under a fixed parameter name.
			string name = "CatendaHub.CommentSort.Index";
			Application.Parameters.set_Int32(name, commentSortValueBox.SelectedIndex);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 上パネルの最終作業位置を設定します。
		/// </summary>
		public void LoadParameters()
		{
			string name = "CatendaHub.CommentSort.Index";
			// Restores the sort index, with 0 (newest first) when nothing is stored.
			commentSortValueBox.SelectedIndex = Application.Parameters.GetInt32(name, 0);
			GC.KeepAlive(this);
		}
		
		private void BackFlatButton_Click(object sender, EventArgs e)
		{
			// Any uncommitted due date is sent before the parent switches views.
			DueDateTimePickerUpdate();
			
			(this.Parent as CatendaHubPanel).BackToIssueBoard();
			
			GC.KeepAlive(this);
		}
		
		private void PreviousFlatButton_Click(object sender, EventArgs e)
		{
			// Any uncommitted due date is sent before moving to the previous topic.
			DueDateTimePickerUpdate();
			
			(this.Parent as CatendaHubPanel).ShowPreviousTopic();
			
			GC.KeepAlive(this);
		}
		
		private void NextFlatButton_Click(object sender, EventArgs e)
		{
			// Any uncommitted due date is sent before moving to the next topic.
			DueDateTimePickerUpdate();
			
			(this.Parent as CatendaHubPanel).ShowNextTopic();
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Paints one comment row top to bottom: author icon at the left; name, clock icon and date
		/// on the first line; then the thumbnail, the comment lines and a separator line. The
		/// vertical steps must match GetCommentListBoxItemHeight.
		/// </summary>
		private void CommentListBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			CatendaHubUser user = null;
			
			Image image = null;
			Image thumbnail = null;
			
			if (e.Index < 0) {
				GC.KeepAlive(this);
				return;
			}
			
			e.DrawFocusRectangle();
			
			// Selected rows get a light cyan fill, and other rows the list's background color.
			Brush brush = new SolidBrush((e.State & DrawItemState.Selected) != 0 ? Color.FromArgb(210, 255, 255) : commentListBox.BackColor);
			e.Graphics.FillRectangle(brush, e.Bounds);
			brush.Dispose();
			
			CatendaHubComment comment = comments[e.Index];
			
			// Text is drawn 1.2 times larger than the list font, matching the line height used for
			// measuring.
			float fontSize = e.Font.SizeInPoints * 1.2f;
			Font font = new Font(e.Font.FontFamily, fontSize, FontStyle.Regular);
			float fontHeight = font.GetHeight();
			
			int x = e.Bounds.X + Application.DpiHelper.ToDevice(3);
			int y = e.Bounds.Y;
			
			// A 32 by 32 icon box at the row's top-left, inset by ToDevice(3).
			Rectangle userRect = e.Bounds;
			userRect.X = x;
			y = y + Application.DpiHelper.ToDevice(3);
			userRect.Y = y;
			userRect.Height = Application.DpiHelper.ToDevice(32);
			userRect.Width = Application.DpiHelper.ToDevice(32);
			
			if (!string.IsNullOrEmpty(comment.CreatedBy)) {
				user = null;
				// The icon is drawn only when the author's mail is a known user and that user's
				// icon has been loaded.
				if (userTable.TryGetValue(comment.CreatedBy, out user)) {
					image = null;
					if (userIcons.TryGetValue(user.Id, out image)) {
						e.Graphics.DrawImage(image, userRect);
					}
				}
			}
			
			// Text starts to the right of the icon column.
			x = x + userRect.Width + Application.DpiHelper.ToDevice(3);
			
			string text = GetCatendaHubUserName(comment.CreatedBy);
			SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(text, font);
			Rectangle nameRect = e.Bounds;
			nameRect.Width -= 4;
			int h = (int)fontHeight;
			nameRect.Height = Application.DpiHelper.ToDevice(3) + h;
			nameRect.X = x;
			nameRect.Y = y;
			
			// The clock icon goes just after the measured width of the author's name and is
			// ToDevice(4) smaller than the name row's height.
			int dueDateIconSize = nameRect.Height - Application.DpiHelper.ToDevice(4);
			Rectangle dueDateIconRect = new Rectangle(Application.DpiHelper.ToDevice(4) + nameRect.X + (int)sz.Width, nameRect.Y + Application.DpiHelper.ToDevice(2), dueDateIconSize, dueDateIconSize);
			e.Graphics.DrawImage(clockIcon, dueDateIconRect);
			
			Rectangle dueDateRect = e.Bounds;
			dueDateRect.Width -= 4;
			dueDateRect.Height = h + 3;
			dueDateRect.X = Application.DpiHelper.ToDevice(3) + nameRect.X + (int)sz.Width + dueDateIconSize;
			dueDateRect.Y = y;
			
			// Moves below the name row.
			y += Application.DpiHelper.ToDevice(3) + h;
			
			if (!string.IsNullOrEmpty(comment.ViewpointId)) {
				thumbnail = null;
				
				if (commentThumbnails.TryGetValue(comment.ViewpointId, out thumbnail)) {
					int w = System.Math.Min(thumbnail.Width, Application.DpiHelper.ToDevice(240));
					int thumbHeight = System.Math.Min(thumbnail.Height, Application.DpiHelper.ToDevice(135));
					Rectangle destRect = new Rectangle(x, y, w, thumbHeight);
					// Thumbnails larger than the cap are center-cropped: a 300x200 thumbnail with
					// a 240x135 cap takes the source area from (30, 32).
					Rectangle srcRect = new Rectangle((thumbnail.Width - w) / 2, (thumbnail.Height - thumbHeight) / 2, w, thumbHeight);
					e.Graphics.DrawImage(thumbnail, destRect, srcRect, GraphicsUnit.Pixel);
					
					y += Application.DpiHelper.ToDevice(3) + thumbHeight;
				}
			}
			
			Rectangle commentRect = e.Bounds;
			commentRect.Width -= 4;
			commentRect.Height = h + 3;
			commentRect.X = x;
			commentRect.Y = y;
			
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, font, nameRect, Color.Black);
			
			// Comments without a creation time show no date.
			if (comment.CreatedAt != null) {
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, GetModifiedTime((DateTimeOffset)comment.CreatedAt) + " " + ((DateTimeOffset)comment.CreatedAt).ToLocalTime().ToString("yyyy年MM月dd日 HH:mm"), font, dueDateRect, Color.Black);
			}
			
			// Each line gets its own row, with link tokens replaced by names.
			if (!string.IsNullOrEmpty(comment.Comment)) {
				string[] lines = comment.Comment.Split(newLines, StringSplitOptions.None);
				
				for (int i = 0; i < lines.Length; i++) {
					var lineText = lines[i];
					string convertedComment = ReplaceCommentLink(lines[i]);
					
					if (convertedComment == lineText) {
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, lineText, font, commentRect, Color.Black);
						commentRect.Y += Application.DpiHelper.ToDevice(3) + h;
					}
					else {
						ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, convertedComment, font, commentRect, Color.Black);
						commentRect.Y += Application.DpiHelper.ToDevice(3) + h;
					}
				}
			}
			
			// The separator is drawn just below the last text row.
			Rectangle insertLineRect = e.Bounds;
			insertLineRect.Width -= 4;
			insertLineRect.Height = Application.DpiHelper.ToDevice(1);
			insertLineRect.X += Application.DpiHelper.ToDevice(3);
			insertLineRect.Y = commentRect.Y;
			ValleLia.Forms.ControlPaint.DrawInsertLine(e.Graphics, insertLineRect, false, Color.LightGray);
			
			font.Dispose();
			GC.KeepAlive(this);
			return;
		}
		
		/// <summary>
		/// Row height comes from the same calculation InvalidateViewpoint and the sort handler use.
		/// </summary>
		private void CommentListBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			e.ItemHeight = GetCommentListBoxItemHeight(e.Index);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Builds the add-content menu on every click: an image submenu (around view, file,
		/// capture, clipboard) and a snapshot item. ToolStripMenuItemAddComment_DropDownOpening
		/// reads the image submenu's children by position, so their order must stay.
		/// </summary>
		private void AddCommentButton_ButtonClick(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.ContextMenuStrip menu = new ValleLia.Forms.Controls.ContextMenuStrip();
			
			//ImageAdd
			System.Windows.Forms.ToolStripMenuItem menuItem = new System.Windows.Forms.ToolStripMenuItem();
			if (menuItem != null) {
				menuItem.Text = "画像を追加";
				menuItem.Name = "UploadImageMenu";
				// States of the image submenu's children are computed only when it opens, not
				// here.
				menuItem.DropDownOpening += ToolStripMenuItemAddComment_DropDownOpening;
				
				// Around View Picture
				System.Windows.Forms.ToolStripMenuItem childMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
				if (childMenuItem1 != null) {
					childMenuItem1.Text = "アラウンドビュー";
					childMenuItem1.Name = "AroundMenu";
					
					// Around View Picture 1
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem1=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem1.Name="UplodadImageAroundView1";
					childAroundViewMenuItem1.Text="アラウンドビュー(1)";
					childAroundViewMenuItem1.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem1 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem1);
					}
					// Around View Picture 2
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem2=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem2.Name="UplodadImageAroundView2";
					childAroundViewMenuItem2.Text="アラウンドビュー(2)";
					childAroundViewMenuItem2.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem2 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem2);
					}
					// Around View Picture 3
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem3=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem3.Name="UplodadImageAroundView3";
					childAroundViewMenuItem3.Text="アラウンドビュー(3)";
					childAroundViewMenuItem3.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem3 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem3);
					}
					// Around View Picture 4
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem4=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem4.Name="UplodadImageAroundView4";
					childAroundViewMenuItem4.Text="アラウンドビュー(4)";
					childAroundViewMenuItem4.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem4 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem4);
					}
					// Around View Picture 5
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem5=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem5.Name="UplodadImageAroundView5";
					childAroundViewMenuItem5.Text="アラウンドビュー(5)";
					childAroundViewMenuItem5.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem5 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem5);
					}
					// Around View Picture 6
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem6=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem6.Name="UplodadImageAroundView6";
					childAroundViewMenuItem6.Text="アラウンドビュー(6)";
					childAroundViewMenuItem6.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem6 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem6);
					}
					// Around View Picture 7
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem7=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem7.Name="UplodadImageAroundView7";
					childAroundViewMenuItem7.Text="アラウンドビュー(7)";
					childAroundViewMenuItem7.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem7 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem7);
					}
					// Around View Picture 8
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem8=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem8.Name="UplodadImageAroundView8";
					childAroundViewMenuItem8.Text="アラウンドビュー(8)";
					childAroundViewMenuItem8.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem8 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem8);
					}
					// Around View Picture 9
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem9=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem9.Name="UplodadImageAroundView9";
					childAroundViewMenuItem9.Text="アラウンドビュー(9)";
					childAroundViewMenuItem9.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem9 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem9);
					}
					// Around View Picture 10
					System.Windows.Forms.ToolStripMenuItem childAroundViewMenuItem10=new ValleLia.Forms.Controls.ToolStripMenuItem();
					childAroundViewMenuItem10.Name="UplodadImageAroundView10";
					childAroundViewMenuItem10.Text="アラウンドビュー(10)";
					childAroundViewMenuItem10.Click+=ToolStripMenuItemAddComment_Click;
					if (childAroundViewMenuItem10 != null) {
						childMenuItem1.DropDownItems.Add(childAroundViewMenuItem10);
					}
					
					// The around-view submenu always has its ten entries here, so it is always
					// added as child 0.
					if (childMenuItem1.DropDownItems.Count > 0) {
						menuItem.DropDownItems.Add(childMenuItem1);
					}
				}
				
				// File Image Add
				System.Windows.Forms.ToolStripMenuItem childMenuItem2 = new ValleLia.Forms.Controls.ToolStripMenuItem();
				childMenuItem2.Name="UploadImageFile";
				childMenuItem2.Text="ファイルから読み込み";
				childMenuItem2.Click+=ToolStripMenuItemAddComment_Click;
				if (childMenuItem2 != null) {
					menuItem.DropDownItems.Add(childMenuItem2);
				}
				
				// Capture
				System.Windows.Forms.ToolStripMenuItem childMenuItem3 = new ValleLia.Forms.Controls.ToolStripMenuItem();
				childMenuItem3.Name="UploadImageCapture";
				childMenuItem3.Text="図面からキャプチャ";
				childMenuItem3.Click+=ToolStripMenuItemAddComment_Click;
				if (childMenuItem3 != null) {
					menuItem.DropDownItems.Add(childMenuItem3);
				}
				
				// Clipboard
				System.Windows.Forms.ToolStripMenuItem childMenuItem4 = new ValleLia.Forms.Controls.ToolStripMenuItem();
				childMenuItem4.Name="UploadImageClipboard";
				childMenuItem4.Text="クリップボードから貼り付け";
				childMenuItem4.Click+=ToolStripMenuItemAddComment_Click;
				if (childMenuItem4 != null) {
					menuItem.DropDownItems.Add(childMenuItem4);
				}
				
				if (menuItem.DropDownItems.Count > 0) {
					menu.Items.Add(menuItem);
				}
				// Separator between the image submenu and the snapshot item.
				menu.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
			}
			
			System.Windows.Forms.ToolStripMenuItem snapShotMenuItemParent = new ValleLia.Forms.Controls.ToolStripMenuItem();
			if (snapShotMenuItemParent != null) {
				snapShotMenuItemParent.Text = "スナップショットを追加";
				snapShotMenuItemParent.Name = "AddSnapshotMenu";
				snapShotMenuItemParent.Click += ToolStripMenuItemAddComment_Click;
				
				menu.Items.Add(snapShotMenuItemParent);
				
				// The snapshot item is enabled only if the main form reports the CG snapshot
				// command as enabled.
				var sscmdsts1 = new CommandStatus();
				string prameter = "CG";
				string snapcmd = "Cmd.Drawing.AddSnapshotForCatendaHub|";
				Application.MainForm.OnCommandStatus(snapcmd + prameter,sscmdsts1);
				snapShotMenuItemParent.Enabled = sscmdsts1.Enabled;
			}
			
			// The menu opens just below the add button.
			Application.ContextMenu.Show(menu, addCommentFlatButton, 0, addCommentFlatButton.Height);
			GC.KeepAlive(this);
			return;
		}
		
		/// <summary>
		/// Handles clicks on link items from the comment context menu: a user link opens that
		/// user's member page in the browser, and a topic link asks the parent to show that topic.
		/// </summary>
		private void ToolStripMenuItemCommentLink_Click(object ender, EventArgs e)
		{
			ValleLia.Forms.Controls.ToolStripMenuItem sender = ender as ValleLia.Forms.Controls.ToolStripMenuItem;
			
			if (sender != null) {
				CatendaHubPanel panel = this.Parent as CatendaHubPanel;
				string userLink = "UserLink";
				
				if (sender.Name == userLink) {
					var text = "https://hub.catenda.com/project/" + panel.CurrentProjectID + "/members/";
					
					foreach (var user in users) {
						// Tag holds the raw token "@[mail]"; dropping the first two characters and
						// the last one gives the mail address to match.
						if (sender.Tag.ToString().Substring(2, sender.Tag.ToString().Length - 3) == user.MailAddress) {
							text += user.Id;
							Web.HttpUtility.LaunchBrowser(new Uri(text));
						}
					}
				}
				else {
					string topicLink = "TopicLink";
					
					if (sender.Name == topicLink) {
						// Topic link text ends with " #N", so the text after the last '#' is the
						// number: "Open - Wall #12" gives "12".
						int indexOf = sender.Text.LastIndexOf("#")+1;
						string number = sender.Text.Substring(indexOf);
						
						foreach (CatendaHubTopic topic in topics) {
							if (number == topic.Number.ToString()) {
								panel.ShowTopic(topic.Id);
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Dispatches add-content menu clicks by item name; around-view items are recognized by
		/// their name prefix.
		/// </summary>
		private void ToolStripMenuItemAddComment_Click(object ender, EventArgs e)
		{
			ValleLia.Forms.Controls.ToolStripMenuItem sender = ender as ValleLia.Forms.Controls.ToolStripMenuItem;
			
			if (sender != null) {
				string uploadImageFile = "UploadImageFile";
				
				if (sender.Name == uploadImageFile) {
					UplodadImageFile();
					GC.KeepAlive(this);
					return;
				}
				
				string uploadImageCapture = "UploadImageCapture";
				
				if (sender.Name == uploadImageCapture) {
					UplodadImageCapture();
					GC.KeepAlive(this);
					return;
				}
				
				string uploadImageClipboard = "UploadImageClipboard";
				
				if (sender.Name == uploadImageClipboard) {
					UplodadImageClipboard();
					GC.KeepAlive(this);
					return;
				}
				
				string addSnapshotMenu = "AddSnapshotMenu";
				
				if (sender.Name == addSnapshotMenu) {
					AddSnapshotCGView();
					GC.KeepAlive(this);
					return;
				}
				
				string uplodadImageAroundView = "UplodadImageAroundView";
				
				if (sender.Name.StartsWith(uplodadImageAroundView)) {
					// The prefix "UplodadImageAroundView" is 22 characters long, so
					// "UplodadImageAroundView10" gives 10.
					int i = StringConvert.ToInt32(sender.Name.Substring(22));//ツールストリップメニュー名による処理番号取得
					UplodadImageAroundView(i);
				}
				GC.KeepAlive(this);
				return;
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Sets the image submenu's states just before it opens, relying on the order of children
		/// built in AddCommentButton_ButtonClick.
		/// </summary>
		private void ToolStripMenuItemAddComment_DropDownOpening(object sender, EventArgs e)
		{
			System.Windows.Forms.ToolStripMenuItem uploadimageMenu = sender as System.Windows.Forms.ToolStripMenuItem;
			
			if (uploadimageMenu != null) {
				string uploadimagemenu7 = "UploadImageMenu";
				
				if (uploadimageMenu.Name == uploadimagemenu7) {
					System.Windows.Forms.ToolStripMenuItem menu1 = uploadimageMenu.DropDownItems[0] as System.Windows.Forms.ToolStripMenuItem;
					System.Windows.Forms.ToolStripMenuItem menu2 = uploadimageMenu.DropDownItems[1] as System.Windows.Forms.ToolStripMenuItem;
					System.Windows.Forms.ToolStripMenuItem menu3 = uploadimageMenu.DropDownItems[2] as System.Windows.Forms.ToolStripMenuItem;
					System.Windows.Forms.ToolStripMenuItem menu4 = uploadimageMenu.DropDownItems[3] as System.Windows.Forms.ToolStripMenuItem;
					
					if (menu1 != null && menu2 != null && menu3 != null && menu4 != null) {
						CommandStatus commandStatus = new CommandStatus();
						
						menu1.Enabled = false;
						
						// Each around-view entry i is shown only if the main form reports its
						// command enabled, and the around-view submenu is enabled only if at least
						// one entry is.
						for (int i=1; i<=10; i++) {
							int findex=i;
							string uploadImageComdText = "AroundView|";
							string commandName = "Cmd.Drawing.AddSnapshotForCatendaHub|";
							Application.MainForm.OnCommandStatus(commandName + uploadImageComdText + findex.ToString(), commandStatus);
							menu1.DropDownItems[i-1].Visible = commandStatus.Enabled;
							
							if (commandStatus.Enabled) {
								menu1.Enabled = true;
							}
						}
						
						menu2.Enabled = true;
						menu3.Enabled = true;
						// The clipboard entry is enabled only when the clipboard holds an image;
						// file and capture are always enabled.
						menu4.Enabled = Clipboard.ContainsImage();
						GC.KeepAlive(this);
						return;
					}
					
					GC.KeepAlive(this);
					return;
				}
				
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Width for a status row: text width plus one text height for the square color mark plus
		/// ToDevice(2). Text 60x15 gives 77 if ToDevice returns its argument. Index -1 measures the
		/// free-text value.
		/// </summary>
		private void StatusValueBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			string value;
			if (e.Index >= 0) {
				CatendaHubIssueStatus status = (CatendaHubIssueStatus)statusValueBox.Items[e.Index];
				value = status.Name;
			}
			else {
				value = statusValueBox.Value;
			}
			
			SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(value, statusValueBox.Font);
			int wd = (int)sz.Width + (int)sz.Height;
			e.ItemWidth = Application.DpiHelper.ToDevice(2) + wd;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Draws a square color mark, one font height in size, at the left with the status name to
		/// its right; index -1 (a free-text status) draws text without a mark.
		/// </summary>
		private void StatusValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string value;
			Color markColor = default(Color);
			
			if (e.Index >= 0) {
				CatendaHubIssueStatus status = (CatendaHubIssueStatus)statusValueBox.Items[e.Index];
				value = status.Name;
				markColor = Color.FromArgb(status.Color);
			}
			else {
				value = statusValueBox.Value;
				markColor = Color.Empty;
			}
			int space = Application.DpiHelper.ToDevice(2);
			
			int h = (int)System.Math.Ceiling(e.Font.GetHeight(e.Graphics));
			Rectangle iconRect = new Rectangle(e.Bounds.X + space, e.Bounds.Y + (e.Bounds.Height - h) / 2, h, h);
			
			Rectangle textRect = new Rectangle(e.Bounds.X + space * 2 + h, e.Bounds.Y, e.Bounds.Width - space * 2 - h, e.Bounds.Height);
			
			e.DrawBackground();
			
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, e.Font, textRect, e.ForeColor, e.BackColor, statusValueBox.TextAlign);
			
			if (!markColor.IsEmpty)
				TagRender.DrawColorIcon(e.Graphics, iconRect, markColor);
			
			e.DrawFocusRectangle();
			
			// Only in the edit portion: the tooltip is set to the full text when it doesn't fit
			// and cleared otherwise.
			if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit && statusValueBox.ShowToolTipWhenOverflow) {
				SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(value, e.Font);
				if (sz.Width > textRect.Width)
					statusValueBox.SetToolTipText(value);
				else
					statusValueBox.SetToolTipText(null);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Same width rule as for status, with ToDevice(4) added instead of ToDevice(2).
		/// </summary>
		private void TypeValueBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			string value;
			if (e.Index >= 0) {
				CatendaHubIssueType type = (CatendaHubIssueType)typeValueBox.Items[e.Index];
				value = type.Name;
			}
			else {
				value = typeValueBox.Value;
			}
			
			SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(value, typeValueBox.Font);
			int wd = (int)sz.Width + (int)sz.Height;
			e.ItemWidth = Application.DpiHelper.ToDevice(4) + wd;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Same layout as StatusValueBox_DrawItem, using the type's name and color.
		/// </summary>
		private void TypeValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string value;
			Color markColor = default(Color);
			
			if (e.Index >= 0) {
				CatendaHubIssueType type = (CatendaHubIssueType)typeValueBox.Items[e.Index];
				value = type.Name;
				markColor = Color.FromArgb(type.Color);
			}
			else {
				value = typeValueBox.Value;
				markColor = Color.Empty;
			}
			int space = Application.DpiHelper.ToDevice(2);
			
			int h = (int)System.Math.Ceiling(e.Font.GetHeight(e.Graphics));
			Rectangle iconRect = new Rectangle(e.Bounds.X + space, e.Bounds.Y + (e.Bounds.Height - h) / 2, h, h);
			
			Rectangle textRect = new Rectangle(e.Bounds.X + space * 2 + h, e.Bounds.Y, e.Bounds.Width - space * 2 - h, e.Bounds.Height);
			
			e.DrawBackground();
			
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, value, e.Font, textRect, e.ForeColor, e.BackColor, typeValueBox.TextAlign);
			
			if (!markColor.IsEmpty)
				TagRender.DrawColorIcon(e.Graphics, iconRect, markColor);
			
			e.DrawFocusRectangle();
			
			if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit && typeValueBox.ShowToolTipWhenOverflow) {
				SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(value, e.Font);
				if (sz.Width > textRect.Width)
					typeValueBox.SetToolTipText(value);
				else
					typeValueBox.SetToolTipText(null);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Width is the text width only: index 1 and above uses the entry's ToString, index 0 the
		/// placeholder string, and -1 the free-text value.
		/// </summary>
		private void AssignedValueBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			string displayText;
			
			if (e.Index >= 1) {
				displayText = ((CatendaHubAssignableUser)assignedValueBox.Items[e.Index]).ToString();
			}
			else if (e.Index == 0) {
				displayText = (string)assignedValueBox.Items[e.Index];
			}
			else {
				displayText = assignedValueBox.Value;
			}
			
			SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(displayText, assignedValueBox.Font);
			e.ItemWidth = (int)sz.Width;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// The edit portion shows the user or team icon before the text, while list rows draw text
		/// across the whole row.
		/// </summary>
		private void AssignedValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string displayText;
			
			if (e.Index >= 1) {
				displayText = ((CatendaHubAssignableUser)assignedValueBox.Items[e.Index]).ToString();
			}
			else if (e.Index == 0) {
				displayText = (string)assignedValueBox.Items[e.Index];
			}
			else {
				displayText = assignedValueBox.Value;
			}
			
			e.DrawBackground();
			
			if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit) {
				Image image = null;
				
				if (e.Index >= 1) {
					CatendaHubAssignableUser causer = (CatendaHubAssignableUser)assignedValueBox.Items[e.Index];
					// User entries look up the icon by user ID, and team-only entries by team ID;
					// without a loaded icon the text is still offset by the icon space.
					if (causer.User != null) {
						userIcons.TryGetValue(causer.UserId, out image);
					}
					else if (causer.Team != null) {
						teamIcons.TryGetValue(causer.TeamId, out image);
					}
				}
				
				int size = Application.DpiHelper.ToDevice(2);
				// The square icon is the row height less ToDevice(2) on each side.
				int iconSize = e.Bounds.Height - size * 2;
				Rectangle iconRect = new Rectangle(e.Bounds.X + size, e.Bounds.Y + size, iconSize, iconSize);
				Rectangle textRect = new Rectangle(e.Bounds.X + size * 2 + iconSize, e.Bounds.Y, e.Bounds.Width - size * 2 - iconSize, e.Bounds.Height);
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Font, textRect, e.ForeColor, e.BackColor, assignedValueBox.TextAlign);
				
				if (image != null) {
					TagRender.DrawImageIcon(e.Graphics, iconRect, image, true);
				}
				e.DrawFocusRectangle();
				
				if (assignedValueBox.ShowToolTipWhenOverflow) {
					SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(displayText, e.Font);
					if (sz.Width > textRect.Width)
						assignedValueBox.SetToolTipText(displayText);
					else
						assignedValueBox.SetToolTipText(null);
				}
			}
			else {
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Font, e.Bounds, e.ForeColor, e.BackColor, assignedValueBox.TextAlign);
			}
			
			e.DrawFocusRectangle();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Same width rule as AssignedValueBox_MeasureItem, for the requester box.
		/// </summary>
		private void RequestedValueBox_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			string displayText;
			
			if (e.Index >= 1) {
				displayText = ((CatendaHubAssignableUser)requestedValueBox.Items[e.Index]).ToString();
			}
			else if (e.Index == 0) {
				displayText = (string)requestedValueBox.Items[e.Index];
			}
			else {
				displayText = requestedValueBox.Value;
			}
			
			SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(displayText, requestedValueBox.Font);
			e.ItemWidth = (int)sz.Width;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Same drawing rules as AssignedValueBox_DrawItem, for the requester box.
		/// </summary>
		private void RequestedValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string displayText;
			
			if (e.Index >= 1) {
				displayText = ((CatendaHubAssignableUser)requestedValueBox.Items[e.Index]).ToString();
			}
			else if (e.Index == 0) {
				displayText = (string)requestedValueBox.Items[e.Index];
			}
			else {
				displayText = requestedValueBox.Value;
			}
			
			e.DrawBackground();
			
			if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit) {
				Image image = null;
				
				if (e.Index >= 1) {
					CatendaHubAssignableUser causer = (CatendaHubAssignableUser)requestedValueBox.Items[e.Index];
					if (causer.User != null) {
						userIcons.TryGetValue(causer.UserId, out image);
					}
					else if (causer.Team != null) {
						teamIcons.TryGetValue(causer.TeamId, out image);
					}
				}
				
				int size = Application.DpiHelper.ToDevice(2);
				int iconSize = e.Bounds.Height - size * 2;
				Rectangle iconRect = new Rectangle(e.Bounds.X + size, e.Bounds.Y + size, iconSize, iconSize);
				Rectangle textRect = new Rectangle(e.Bounds.X + size * 2 + iconSize, e.Bounds.Y, e.Bounds.Width - size * 2 - iconSize, e.Bounds.Height);
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Font, textRect, e.ForeColor, e.BackColor, requestedValueBox.TextAlign);
				
				if (image != null) {
					TagRender.DrawImageIcon(e.Graphics, iconRect, image, true);
				}
				e.DrawFocusRectangle();
				
				if (requestedValueBox.ShowToolTipWhenOverflow) {
					SizeF sz = ValleLia.Forms.ControlPaint.MeasureTextItem(displayText, e.Font);
					if (sz.Width > textRect.Width)
						requestedValueBox.SetToolTipText(displayText);
					else
						requestedValueBox.SetToolTipText(null);
				}
			}
			else {
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, displayText, e.Font, e.Bounds, e.ForeColor, e.BackColor, requestedValueBox.TextAlign);
			}
			
			e.DrawFocusRectangle();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Removes the attachment; without one it returns at once, which makes the call at the
		/// start of AddPicture harmless when nothing is attached.
		/// </summary>
		private void DeletePictureFlatButton_ButtonClick(object sender, EventArgs e)
		{
			if (!deletePictureFlatButton.Visible) {
				GC.KeepAlive(this);
				return;
			}
			
			// Picking still active: the main form is told to cancel it before the controls it
			// belongs to are hidden.
			if (addTargetEntitiesFlatButton.Checked == true) {
				Application.MainForm.OnCommand("Cmd.Drawing.AddSnapshotForCatendaHub|" + "TargetEntitiesCancel");
			}
			
			addImage = null;
			imagePictureBox.Image = null;
			imagePictureBox.Height = 0;
			deletePictureFlatButton.Visible = false;
			
			addTargetEntitiesFlatButton.Visible = false;
			targetEntitiesLabel.Visible = false;
			this.helpIconAddTargetEntities.Visible = false;
			
			SetControlPosition();
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Unchecking ends picking through the Enter operation; checking starts it and passes the
		/// IDs already chosen.
		/// </summary>
		private void AddTargetEntitiesFlatButton_CheckedChange(object sender, EventArgs e)
		{
			if (!addTargetEntitiesFlatButton.Checked) {
				Application.MainForm.OnCommand("Cmd.Operation.Enter");
			}
			else {
				string param = "";
				
				if (guids != null) {
					foreach (string guid in guids) {
						// IDs are joined with '|': ["a", "b"] gives
						// "Cmd.Drawing.AddSnapshotForCatendaHub|TargetEntities|a|b".
						param = param + "|" + guid;
					}
				}
				
				string addtargetentities = "TargetEntities";
				string commandName = "Cmd.Drawing.AddSnapshotForCatendaHub|";
				Application.MainForm.OnCommand(commandName + addtargetentities + param);
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// A left click on the preview opens the original image, titled "スナップショット" when camera data
		/// from AddViewpoint is present and "画像" otherwise.
		/// </summary>
		private void ImagePictureBox_MouseClick(object sender, MouseEventArgs e)
		{
			if (addImage != null && e.Button == MouseButtons.Left) {
				catendaHubImageDropDown = new CatendaHubImageDropDown(addImage);
				catendaHubImageDropDown.Text = "画像";
				if (!point.IsEmpty() && !direction.IsEmpty() && !upDirection.IsEmpty()) {
					catendaHubImageDropDown.Text = "スナップショット";
				}
				
				catendaHubImageDropDown.Show(this);
			}
		}
		
		/// <summary>
		/// Clicking a comment with a loaded viewpoint image opens it; comments without a viewpoint
		/// or image do nothing.
		/// </summary>
		private void CommentListBox_ItemClick(object sender, EventArgs e)
		{
			CatendaHubComment comment = (commentListBox.SelectedItem as CatendaHubComment);
			
			if (comment == null) {
				GC.KeepAlive(this);
				return;
			}
			if (string.IsNullOrEmpty(comment.ViewpointId)) {
				GC.KeepAlive(this);
				return;
			}
			System.Drawing.Image image = null;
			
			if (!commentImages.TryGetValue(comment.ViewpointId, out image)) {
				GC.KeepAlive(this);
				return;
			}
			
			catendaHubImageDropDown = new CatendaHubImageDropDown(image);
			
			catendaHubImageDropDown.Text = "画像";
			if (ContainsViewpointCamera(comment.ViewpointId))
				catendaHubImageDropDown.Text = "スナップショット";
			
			catendaHubImageDropDown.Show(this);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// A right click builds a context menu for the selected comment: show in CG, copy, and a
		/// submenu of the links found in its text.
		/// </summary>
		private void CommentListBox_MouseUp(object sender, MouseEventArgs e)
		{
			CatendaHubComment comment = (commentListBox.SelectedItem as CatendaHubComment);
			
			if (comment == null) {
				GC.KeepAlive(this);
				return;
			}
			
			if (e.Button == MouseButtons.Right) {
				Point point = Control.MousePosition;
				Point localPoint = this.PointToClient(point);
				
				System.Windows.Forms.ContextMenuStrip cms = new ValleLia.Forms.Controls.ContextMenuStrip();
				
				//CGview
				ValleLia.Forms.Controls.ToolStripMenuItem viewpointMenu = new ValleLia.Forms.Controls.ToolStripMenuItem();
				viewpointMenu.Name = "ShowCG";
				viewpointMenu.Text = "CGで表示";
				viewpointMenu.Click += ToolStripMenuItemContextMenu_Click;
				// Enabled only for a viewpoint that has a camera, the case in which ShowCG has
				// something to show.
				viewpointMenu.Enabled = (!string.IsNullOrEmpty(comment.ViewpointId) && ContainsViewpointCamera(comment.ViewpointId));
				cms.Items.Add(viewpointMenu);
				
				//Copy Comment
				ValleLia.Forms.Controls.ToolStripMenuItem copyMenu = new ValleLia.Forms.Controls.ToolStripMenuItem();
				copyMenu.Name = "CopyComment";
				copyMenu.Text = "コメントのコピー";
				copyMenu.Click += ToolStripMenuItemContextMenu_Click;
				copyMenu.Enabled = !string.IsNullOrEmpty(comment.Comment);
				cms.Items.Add(copyMenu);
				
				//Link
				if (!string.IsNullOrEmpty(comment.Comment)) {
					System.Windows.Forms.ToolStripMenuItem menu = new System.Windows.Forms.ToolStripMenuItem();
					menu.Text = "コメントのリンク";
					
					// Keys are looked for in the raw comment text; each item keeps the raw token
					// in Tag for the click handler.
					foreach (string linkName in userLinkDic.Keys) {
						if (comment.Comment.Contains(linkName)) {
							ValleLia.Forms.Controls.ToolStripMenuItem userLinkMenu = new ValleLia.Forms.Controls.ToolStripMenuItem();
							userLinkMenu.Name = "UserLink";
							userLinkMenu.Text = userLinkDic[linkName];
							userLinkMenu.Tag = linkName;
							userLinkMenu.Click += ToolStripMenuItemCommentLink_Click;
							menu.DropDownItems.Add(userLinkMenu);
						}
					}
					
					foreach (string linkName in topicLinkDic.Keys) {
						if (comment.Comment.Contains(linkName)) {
							ValleLia.Forms.Controls.ToolStripMenuItem topicLinkMenu = new ValleLia.Forms.Controls.ToolStripMenuItem();
							topicLinkMenu.Name = "TopicLink";
							topicLinkMenu.Text = topicLinkDic[linkName];
							topicLinkMenu.Tag = linkName;
							topicLinkMenu.Click += ToolStripMenuItemCommentLink_Click;
							menu.DropDownItems.Add(topicLinkMenu);
						}
					}
					
					// The link submenu is added only if the comment has at least one resolved
					// link.
					if (menu.DropDownItems.Count > 0) {
						cms.Items.Add(menu);
					}
				}
				
				// Opens one pixel right of and below the cursor, in panel coordinates.
				cms.Show(this, localPoint.X + 1, localPoint.Y + 1);
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Dispatches the context menu items by name.
		/// </summary>
		private void ToolStripMenuItemContextMenu_Click(object ender, EventArgs e)
		{
			ValleLia.Forms.Controls.ToolStripMenuItem sender = ender as ValleLia.Forms.Controls.ToolStripMenuItem;
			
			if (sender != null) {
				string showCG = "ShowCG";
				
				if (sender.Name == showCG) {
					ShowCG();
					GC.KeepAlive(this);
					return;
				}
				
				string copyComment = "CopyComment";
				
				if (sender.Name == copyComment) {
					CopyComment();
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Edits the title in a dialog; a changed, non-empty title is sent through UpdateTopic.
		/// </summary>
		private void TitleFlatButton_Click(object sender, EventArgs e)
		{
			string title = null;
			CatendaHubTopic newTopic = null;
			CatendaHubTopic topic;
			CatendaHubTopicArgument argument;
			System.Collections.Specialized.StringCollection emptyList = new System.Collections.Specialized.StringCollection();
			
			title = "";
			string nToast2Lngカテゴリ = "タイトル";
			if (ValleLia.Forms.NameInputDialog.Show("タイトルの編集", nToast2Lngカテゴリ, titleValueBox.Text, emptyList, ref title) == DialogResult.OK) {
				// Line breaks are removed; an empty result cancels the edit.
				title = StringConvert.RemoveReturnCode(title);
				
				if (string.IsNullOrEmpty(title)) {
					GC.KeepAlive(this);
					return;
				}
				
				titleValueBox.Text = title;
				SetControlPosition();
				
				// If the title matches the argument, no request is sent.
				if (topicArgument.Title == titleValueBox.Text)
					GC.KeepAlive(this);
				else {
					topicArgument.Title = titleValueBox.Text;
					
					try {
						this.Enabled = false;
						
						CatendaHubPanel panel = this.Parent as CatendaHubPanel;
						
						newTopic = null;
						argument = topicArgument;
						topic = this.topic;
						
						// Failure restores the title from the last good topic; success keeps the
						// server's returned topic.
						if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, argument, false, ref newTopic)) {
							SetTopic();
							GC.KeepAlive(this);
						}
						else
							this.topic = newTopic;
					}
					finally {
						this.Enabled = true;
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Edits the description in a dialog; the text is sent only if it differs from the
		/// argument's CRLF-converted description.
		/// </summary>
		private void ExplanationFlatButton_Click(object sender, EventArgs e)
		{
			CatendaHubTextEditDialog dlg;
			CatendaHubTopic newTopic = null;
			CatendaHubTopic topic;
			CatendaHubTopicArgument argument;
			string text;
			
			string nToast2Lngカテゴリ = "説明";
			dlg = new CatendaHubTextEditDialog(StringConvert.ReplaceLFtoCRLF(topicArgument.Description), nToast2Lngカテゴリ);
			dlg.Text = "説明の編集";
			if (Application.ModalDialog.Show(dlg) == DialogResult.OK) {
				text = dlg.text;
				if (StringConvert.ReplaceLFtoCRLF(topicArgument.Description) != text) {
					// The box shows the text with link tokens replaced, and the argument takes the
					// text as it appears in the box.
					descriptionMultilineTextBox.Text = ReplaceCommentLink(dlg.text);
					topicArgument.Description = descriptionMultilineTextBox.Text;
					
					try {
						this.Enabled = false;
						
						CatendaHubPanel panel = this.Parent as CatendaHubPanel;
						
						newTopic = null;
						argument = topicArgument;
						topic = this.topic;
						
						if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, argument, false, ref newTopic)) {
							SetTopic();
							GC.KeepAlive(this);
						}
						else
							this.topic = newTopic;
					}
					finally {
						this.Enabled = true;
					}
				}
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Turning the box on sets the due date to noon of the picker's date, and turning it off
		/// removes the due date; either way the change is sent at once.
		/// </summary>
		private void DueCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!suppressUpdate) {
				dueDateTimePicker.Enabled = dueCheckBox.Checked;
				
				CatendaHubPanel panel = this.Parent as CatendaHubPanel;
				CatendaHubTopic topic = this.topic;
				CatendaHubTopic newTopic = null;
				
				if (dueCheckBox.Checked) {
					DateTime dueDate = dueDateTimePicker.Value.Date.AddHours(12);
					topicArgument.DueDate = new DateTimeOffset(dueDate, TimeZoneInfo.Local.GetUtcOffset(dueDate));
				}
				else {
					topicArgument.DueDate = null;
				}
				
				try {
					this.Enabled = false;
					
					if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref newTopic)) {
						SetTopic();
						GC.KeepAlive(this);
					}
					else
						this.topic = newTopic;
				}
				finally {
					this.Enabled = true;
				}
			}
		}
		
		private void DueDateTimePicker_CloseUp(object sender, EventArgs e)
		{
			DueDateTimePickerUpdate();
		}
		
		private void DueDateTimePicker_Leave(object sender, EventArgs e)
		{
			DueDateTimePickerUpdate();
		}
		
		/// <summary>
		/// Sends a new status: a list entry's name, or the free text when nothing is selected.
		/// </summary>
		private void StatusValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!suppressUpdate) {
				string status;
				CatendaHubTopic newTopic = null;
				
				if (statusValueBox.SelectedItem != null) {
					status = ((CatendaHubIssueStatus)statusValueBox.SelectedItem).Name;
				}
				else {
					status = statusValueBox.Value;
				}
				
				// An unchanged status sends nothing, which also covers reselecting the current
				// entry.
				if (topicArgument.Status == status) {
					GC.KeepAlive(this);
					return;
				}
				
				topicArgument.Status = status;
				
				try {
					this.Enabled = false;
					
					CatendaHubPanel panel = this.Parent as CatendaHubPanel;
					
					if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref newTopic)) {
						SetTopic();
						GC.KeepAlive(this);
					}
					else
						topic = newTopic;
				}
				finally {
					this.Enabled = true;
				}
			}
		}
		
		/// <summary>
		/// Sends a new type, following the same rules as the status handler.
		/// </summary>
		private void TypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!suppressUpdate) {
				string type;
				CatendaHubTopic newTopic = null;
				
				if (typeValueBox.SelectedItem != null) {
					type = ((CatendaHubIssueType)typeValueBox.SelectedItem).Name;
				}
				else {
					type = typeValueBox.Value;
				}
				
				if (topicArgument.Type == type) {
					GC.KeepAlive(this);
					return;
				}
				
				topicArgument.Type = type;
				
				try {
					this.Enabled = false;
					
					CatendaHubPanel panel = this.Parent as CatendaHubPanel;
					
					if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref newTopic)) {
						SetTopic();
						GC.KeepAlive(this);
					}
					else
						topic = newTopic;
				}
				finally {
					this.Enabled = true;
				}
			}
		}
		
		/// <summary>
		/// Index 1 and above sets the assignee's user and team from the entry, and index 0 clears
		/// both; index -1 leaves them as they were.
		/// </summary>
		private void AssignedValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!suppressUpdate) {
				if (assignedValueBox.SelectedIndex >= 1) {
					CatendaHubAssignableUser assignee = (CatendaHubAssignableUser)assignedValueBox.SelectedItem;
					topicArgument.AssignedTeam = assignee.TeamId;
					topicArgument.AssignedUser = assignee.UserId;
				}
				else if (assignedValueBox.SelectedIndex == 0) {
					topicArgument.AssignedTeam = null;
					topicArgument.AssignedUser = null;
				}
				
				CatendaHubTopic newTopic = null;
				
				try {
					this.Enabled = false;
					
					CatendaHubPanel panel = this.Parent as CatendaHubPanel;
					
					if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref newTopic)) {
						SetTopic();
						GC.KeepAlive(this);
					}
					else
						topic = newTopic;
				}
				finally {
					this.Enabled = true;
				}
			}
		}
		
		/// <summary>
		/// Same rules for the requester: index 1 and above copies the entry, and index 0 clears it.
		/// </summary>
		private void RequestedValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!suppressUpdate) {
				if (requestedValueBox.SelectedIndex >= 1) {
					CatendaHubAssignableUser assignee = (CatendaHubAssignableUser)requestedValueBox.SelectedItem;
					topicArgument.RequestedTeam = assignee.TeamId;
					topicArgument.RequestedUser = assignee.UserId;
				}
				else if (requestedValueBox.SelectedIndex == 0) {
					topicArgument.RequestedTeam = null;
					topicArgument.RequestedUser = null;
				}
				CatendaHubTopic newTopic = null;
				
				try {
					this.Enabled = false;
					
					CatendaHubPanel panel = this.Parent as CatendaHubPanel;
					
					if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref newTopic)) {
						SetTopic();
						GC.KeepAlive(this);
					}
					else
						topic = newTopic;
				}
				finally {
					this.Enabled = true;
				}
			}
		}
		
		/// <summary>
		/// Opens an owner-drawn list with one row per board label (ToDevice(22) high, labelsLabel
		/// wide) placed against the tag editor's screen bounds.
		/// </summary>
		private void LabelTagEdit_DropDown(object sender, EventArgs e)
		{
			ValleLia.Forms.Controls.DropDownFormListBox dropdownListBox = new ValleLia.Forms.Controls.DropDownFormListBox();
			dropdownListBox.SetDropDownOwnerDrawItems(labels.Length, labelsLabel.Width, Application.DpiHelper.ToDevice(22));
			dropdownListBox.DrawItem += new DrawItemEventHandler(LabelTagEditDropDown_DrawItem);
			dropdownListBox.Selected += new SelectedIndexEventHandler(LabelTagEditDropDown_Selected);
			
			Rectangle rt = labelTagEdit.RectangleToScreen(labelTagEdit.ClientRectangle);
			dropdownListBox.CalcBounds(rt);
			dropdownListBox.Show();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Converts typed text into a tag, colored when it names a board label with a non-zero
		/// color and plain otherwise.
		/// </summary>
		private void LabelTagEdit_TagAdding(object sender, TagAddingEventArgs e)
		{
			for (int i = 0; i < labels.Length; i++) {
				if (labels[i].Name == e.Text) {
					if (labels[i].Color != 0) {
						System.Drawing.Color textColor = System.Drawing.Color.FromArgb(labels[i].Color);
						e.CustomTag = new LabelTag(e.Text, textColor);
					}
					else {
						e.CustomTag = new LabelTag(e.Text);
					}
					GC.KeepAlive(this);
					return;
				}
			}
			
			e.CustomTag = new LabelTag(e.Text);
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// After a tag is added or removed, the tags are sorted and the argument's label list is
		/// replaced with their texts before the update is sent.
		/// </summary>
		private void LabelTagEdit_TagChanged(object sender, TagEventArgs e)
		{
			CatendaHubTopic topic;
			CatendaHubTopic newTopic = null;
			CatendaHubTopicArgument argument;
			
			labelTagEdit.Tags.Sort();
			topicArgument.Labels.Clear();
			foreach (ITag tag in labelTagEdit.Tags) {
				topicArgument.Labels.Add(tag.Text);
			}
			
			try {
				this.Enabled = false;
				
				CatendaHubPanel panel = this.Parent as CatendaHubPanel;
				
				newTopic = null;
				argument = topicArgument;
				topic = this.topic;
				
				if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, argument, false, ref newTopic)) {
					SetTopic();
					GC.KeepAlive(this);
				}
				else
					this.topic = newTopic;
			}
			finally {
				this.Enabled = true;
			}

		}
		
		/// <summary>
		/// After the first SetTopic, keeps the layout in step with the tag editor: heights as in
		/// SetControlPosition, and widths from the editor's width (group box plus ToDevice(12),
		/// list minus ToDevice(2)).
		/// </summary>
		private void LabelTagEdit_SizeChanged(object sender, EventArgs e)
		{
			if (tagSizeChange) {
				topicPanel.Height = Application.DpiHelper.ToDevice(257) + labelTagEdit.Height;
				commentGroupBox.Location = new Point(commentGroupBox.Location.X, Application.DpiHelper.ToDevice(2) + topicPanel.Location.Y + topicPanel.Height);
				commentGroupBox.Size = new Size(Application.DpiHelper.ToDevice(12) + labelTagEdit.Width, this.Size.Height - commentGroupBox.Location.Y - Application.DpiHelper.ToDevice(9));
				
				commentListBox.Location = new Point(commentListBox.Location.X, submitPanel.Location.Y + submitPanel.Height);
				commentListBox.Size = new Size(labelTagEdit.Width - Application.DpiHelper.ToDevice(2), commentGroupBox.Height - commentListBox.Location.Y - Application.DpiHelper.ToDevice(5));
				
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Draws a board label row: the color icon (or the default color for 0), then the name,
		/// with the group name at the row's right end when the label has a group.
		/// </summary>
		private void LabelTagEditDropDown_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			
			if (e.Index < 0) {
				GC.KeepAlive(this);
				return;
			}
			
			if (e.Index >= labels.Length) {
				GC.KeepAlive(this);
				return;
			}
			
			CatendaHubLabel label = labels[e.Index];
			int space = Application.DpiHelper.ToDevice(2);
			int h = (int)System.Math.Ceiling(e.Font.GetHeight(e.Graphics));
			Rectangle iconRect = new Rectangle(e.Bounds.X + space, e.Bounds.Y + (e.Bounds.Height - h) / 2, h, h);
			Rectangle textRect = new Rectangle(e.Bounds.X + space + h, e.Bounds.Y, e.Bounds.Width - space - h, e.Bounds.Height);
			
			// The group name gets exactly its measured width at the right, and the label name gets
			// what is left.
			if (label.Group != null) {
				SizeF gsz = ValleLia.Forms.ControlPaint.MeasureTextItem(label.Group.Name, e.Font);
				Rectangle gRect = new Rectangle(textRect.Right - (int)gsz.Width, textRect.Y, (int)gsz.Width, textRect.Height);
				Rectangle lRect = new Rectangle(textRect.X, textRect.Y, textRect.Width - (int)gsz.Width, textRect.Height);
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label.Group.Name, e.Font, gRect, e.ForeColor, e.BackColor, true);
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label.Name, e.Font, lRect, e.ForeColor, e.BackColor);
			}
			else {
				ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, label.Name, e.Font, textRect, e.ForeColor, e.BackColor);
			}
			
			if (label.Color != 0) {
				Color color = System.Drawing.Color.FromArgb(label.Color);
				TagRender.DrawLabelIcon(e.Graphics, iconRect, color);
			}
			else {
				TagRender.DrawLabelIcon(e.Graphics, iconRect, LabelTagIcon.DefaultColor);
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Adds the chosen board label unless a tag with that name exists, then sorts, rebuilds the
		/// argument's labels and sends the update.
		/// </summary>
		private void LabelTagEditDropDown_Selected(object sender, SelectedIndexEventArgs e)
		{
			if (e.Index < 0) {
				GC.KeepAlive(this);
				return;
			}
			
			if (e.Index >= labels.Length) {
				GC.KeepAlive(this);
				return;
			}
			
			CatendaHubLabel label = labels[e.Index];
			
			foreach (ITag tag in labelTagEdit.Tags) {
				if (tag.Text == label.Name) {
					GC.KeepAlive(this);
					return;
				}
			}
			
			if (label.Color != 0) {
				System.Drawing.Color textColor = System.Drawing.Color.FromArgb(label.Color);
				labelTagEdit.Tags.Add(new LabelTag(label.Name, textColor));
			}
			else {
				labelTagEdit.Tags.Add(new LabelTag(label.Name));
			}
			labelTagEdit.Tags.Sort();
			
			topicArgument.Labels.Clear();
			foreach (ITag tag in labelTagEdit.Tags) {
				topicArgument.Labels.Add(tag.Text);
			}
			
			CatendaHubTopic newTopic = null;
			
			try {
				this.Enabled = false;
				
				CatendaHubPanel panel = this.Parent as CatendaHubPanel;
				
				if (!panel.UpdateTopic(panel.CurrentIssueBoardID, topic.Id, topicArgument, false, ref newTopic)) {
					SetTopic();
					GC.KeepAlive(this);
					return;
				}
				
				topic = newTopic;
			}
			finally {
				this.Enabled = true;
			}
		}

		/// <summary>
		/// Asks the parent to reload this panel's data.
		/// </summary>
		private void ReloadFlatButton_ButtonClick(object sender, EventArgs e)
		{
			(this.Parent as CatendaHubPanel).ReloadTopicPanel();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Saves the choice, then reverses the array only if its current order disagrees, judged by
		/// the first two comments' CreatedAt; with fewer than two comments nothing is reordered.
		/// </summary>
		private void CommentSortValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			SaveParameters();
			
			if (comments.Length >= 2) {
				if (commentSortValueBox.SelectedIndex == 0) {
					if (comments[1].CreatedAt > comments[0].CreatedAt) {
						Array.Reverse(comments);
					}
				}
				else {
					if (comments[1].CreatedAt < comments[0].CreatedAt) {
						Array.Reverse(comments);
					}
				}
				
				// Setting DataSource to null first makes the list rebind, since the array
				// reference itself is unchanged.
				commentListBox.DataSource = null;
				commentListBox.DataSource = comments;
				
				// Rows have moved to new positions, so each one's height is recalculated and sent
				// through SendMessageW.
				for (int i = 0; i < commentListBox.Items.Count; i++) {
					SendMessageW(commentListBox.Handle, 416u, (UIntPtr)(uint)i, (IntPtr)GetCommentListBoxItemHeight(i));
				}
				commentListBox.Invalidate();
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Clock image set in the constructor and drawn by SetTopic and CommentListBox_DrawItem.
		/// </summary>
		private System.Drawing.Image clockIcon = null;
	}
}
