namespace ValleLia.Shading
{
   using System.Collections.Generic;
   using System.Windows.Forms;
   using static ValleLia.Application;
   using ValleLia.Forms;
   using ValleLia.Forms.Controls;
   using ValleLia.Math;
   using ValleLia.Tools;
   using DataGridView = ValleLia.Forms.Controls.DataGridView;
   using SplitContainer = ValleLia.Forms.Controls.SplitContainer;
   using Label = System.Windows.Forms.Label;
   using ToolTip = System.Windows.Forms.ToolTip;
   using Application = ValleLia.Application;

   /// <summary>
   /// The ShadingMarkupPanel class.
   /// </summary>
   public partial class ShadingMarkupPanel : UserControl, IHelpTopic, IMoveFocusByEnterKey
   {
      #region Controls

      /// <summary>
      /// The select results button.
      /// </summary>
      private FlatButton selectButton;

      /// <summary>
      /// The line results button.
      /// </summary>
      private FlatButton lineButton;

      /// <summary>
      /// The rectangle results button.
      /// </summary>
      private FlatButton rectangleButton;

      /// <summary>
      /// The text results button.
      /// </summary>
      private FlatButton textButton;

      /// <summary>
      /// The OK button.
      /// </summary>
      private FlatButton okButton;

      /// <summary>
      /// The ellipse results button.
      /// </summary>
      private FlatButton ellipseButton;

      /// <summary>
      /// The line text results button.
      /// </summary>
      private FlatButton lineTextButton;

      /// <summary>
      /// The roundedline rectangle results button.
      /// </summary>
      private FlatButton roundedRectangleButton;

      /// <summary>
      /// The arrow results button.
      /// </summary>
      private FlatButton arrowButton;

      /// <summary>
      /// The large arrow results button.
      /// </summary>
      private FlatButton largeArrowButton;

      /// <summary>
      /// The cloud results button.
      /// </summary>
      private FlatButton cloudButton;

      /// <summary>
      /// The tool tip control object.
      /// </summary>
      private ToolTip toolTip;

      /// <summary>
      /// The Undo button.
      /// </summary>
      private FlatButton undoButton;

      /// <summary>
      /// The Redo button.
      /// </summary>
      private FlatButton redoButton;

      /// <summary>
      /// Subpanel.
      /// </summary>
      private Panel subPanel;

      /// <summary>
      /// Scene's name.
      /// </summary>
      private ValueBox sceneNameTextBox;

      /// <summary>
      /// File's name.
      /// </summary>
      private Label label1;

      /// <summary>
      /// Comment.
      /// </summary>
      private Label label2;

      /// <summary>
      /// Comment text box.
      /// </summary>
      private MultilineTextBox commentTextBox;

      /// <summary>
      /// Measure button.
      /// </summary>
      private FlatButton measureButton;

      /// <summary>
      /// Image360 Viwer button.
      /// </summary>
      private FlatButton viewButton;

      /// <summary>
      /// Designer-created controls; their layout and properties are set in InitializeComponent.
      /// </summary>
      private TabControl tabControl;
      private TabPage tabPage1;
      private TabPage tabPage2;
      private SplitContainer splitContainer;
      private DataGridView dataGridViewComments;
      private Label labelCommentAuthor;
      private Label labelCommentDate;
      private Label label6;
      private Label label5;
      private PictureBox pictureBoxCommentThumbnail;
      private ValueBox comboBoxWithHeadlineStatus;
      private ValueBox comboBoxWithHeadlineBCFStatus;
      private DateTimePicker dateTimePicker;
      private Label labelDate;
      private ValueBox comboBoxWithHeadlineAuthor;
      private FlatButton flatButtonZoom;
      private FlatButton flatButtonCommentDelete;
      private FlatButton flatButtonCommentEdit;
      private FlatButton flatButtonCommentAdd;
      private GroupBox groupBox1;
      private FlatButton flatButtonEntityDelete;
      private FlatButton flatButtonEntityAdd;
      private DataGridView dataGridViewTargetEntity;
      private GroupBox groupBox2;
      private GroupBox groupBox3;
      private RichTextBox richTextBoxComment;
      private GroupBox groupBox4;
      private Panel panel1;
      private FlatButton flatButtonChangeViewpoint;
      private FlatButton flatButtonChangeViewpointComment;
      private Label label7;
      private FlatButton flatButtonTgtUncheckAll;
      private FlatButton flatButtonTgtCheckAll;
      private Label labelCommentGUID;
      private Label labelGUID;
      private Label label8;
      /// <summary>
      /// Grid columns for the comments and target entity grids; Column2 is the date column that
      /// sets the comment sort order.
      /// </summary>
      private DataGridViewCheckBoxColumn Column6;
      private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
      private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
      private DataGridViewTextBoxColumn Column5;
      private DataGridViewTextBoxColumn Column3;
      private DataGridViewTextBoxColumn Column4;
      private SplitContainer splitContainerMarkupSubPanel;
      private GroupBox groupBoxViewPoint;
      private ValueBox comboBoxWithHeadlineX;
      private ValueBox comboBoxWithHeadlineFloor;
      private ValueBox comboBoxWithHeadlineY;
      private ValueBox comboBoxWithHeadlineHeight;
      private ValueBox comboBoxWithHeadlineDirection;
      private ValueBox comboBoxWithHeadlineElevation;
      private TabPage tabPage3;
      private FlatButton flatButtonImage360Delete;
      private FlatButton flatButtonImage360Load;
      private PictureBox pictureBoxImage360;
      private ValueBox comboBoxWithHeadlineImage360DirectionY;
      private ValueBox comboBoxWithHeadlineImage360DirectionX;
      private ValueBox comboBoxWithHeadlineImage360Rotation;
      private GroupBox groupBoxImage360Control;
      private FlatButton buttonAxisB;
      private FlatButton buttonAxisT;
      private FlatButton buttonAxisR;
      private FlatButton buttonAxisL;
      private FlatButton flatButtonDn;
      private FlatButton flatButtonUp;
      private Label labelAngle;
      private ValueBox comboBoxWithHeadlinePitch;
      private FlatButton viewButtonImage360;
      private FlatButton flatButtonRotateR;
      private FlatButton flatButtonRotateL;
      private Label label9;
      private ValueBox comboBoxWithHeadlineAnglePitch;
      private FlatButton flatButtonSlopeB;
      private FlatButton flatButtonSlopeT;
      private FlatButton flatButtonSlopeR;
      private FlatButton flatButtonSlopeL;
      private Label label12;
      private Label label11;
      private Label label10;
      private Label label15;
      private Label label14;
      private Label label13;
      private Panel panelOuter;
      private FlatButton cancelButton;
      private FlatButton flatButtonViewpoint;
      private FlatButton flatButtonBCF;
      private FlatButton flatButtonVpDel;
      private FlatButton flatButtonVpAdd;
      private PaginationButtonsBar viewpointsBar;
      private FlatButton flatButtonUndoViewpoint;
      private DataGridViewTextBoxColumn Column1;
      private DataGridViewTextBoxColumn Column2;
      private DataGridViewTextBoxColumn ColumnViewpoint;
      private FlatButton flatButtonVpOrder;

      #endregion

      /// <summary>
      /// The container.
      /// </summary>
      private System.ComponentModel.IContainer components;

      /// <summary>
      /// The number of default status items.
      /// </summary>
      private const int DefaultStatusItems = 2;

      /// <summary>
      /// The current page.
      /// </summary>
      private IMarkupSubPanel currentPage;

      /// <summary>
      /// The select page.
      /// </summary>
      private IMarkupSubPanel selectPage;

      /// <summary>
      /// The text panel.
      /// </summary>
      private ShadingMarkupSubTextPanel textPanel;

      /// <summary>
      /// The line text panel.
      /// </summary>
      private ShadingMarkupSubLineTextPanel lineTextPanel;

      /// <summary>
      /// The measure panel.
      /// </summary>
      private ShadingMarkupSubMeasurePanel measurePanel;

      /// <summary>
      /// The line panel.
      /// </summary>
      private ShadingMarkupSubLinePanel linePanel;

      /// <summary>
      /// The arrow panel.
      /// </summary>
      private ShadingMarkupSubArrowPanel arrowPanel;

      /// <summary>
      /// The large arrow pane
      /// </summary>
      private ShadingMarkupSubLargeArrowPanel largeArrowPane;

      /// <summary>
      /// The ellipse panel.
      /// </summary>
      private ShadingMarkupSubEllipsePanel ellipsePanel;

      /// <summary>
      /// The rectangle panel.
      /// </summary>
      private ShadingMarkupSubRectanglePanel rectanglePanel;

      /// <summary>
      /// The roundedline rectangle panel.
      /// </summary>
      private ShadingMarkupSubRoundedRectanglePanel roundedRectanglePanel;

      /// <summary>
      /// The cloud panel.
      /// </summary>
      private ShadingMarkupSubCloudPanel cloudPanel;

      /// <summary>
      /// Whether to do the Route info check next.
      /// </summary>
      private bool nextRouteInfoChecked;

      /// <summary>
      /// The current scene comment's targets.
      /// </summary>
      private SceneCommentTargets targetEntityIDs;

      /// <summary>
      /// Markup mode storage.
      /// </summary>
      private MarkupMode markupModeBak;

      /// <summary>
      /// Whether the viewpoint has been changed before changing.
      /// </summary>
      private bool preChangedViewpoint;

      /// <summary>
      /// The current cutting plane conditions.
      /// </summary>
      private CutPlanes cutPlanes;

      /// <summary>
      /// The previous cutting plane conditions.
      /// </summary>
      private CutPlanes prevCutPlanes;

      /// <summary>
      /// No processing by event of number.
      /// </summary>
      private int countNoEvent;

      /// <summary>
      /// The countTempViewPointChange.
      /// </summary>
      private int countTempViewPointChange;

      /// <summary>
      /// The celestial sphere information.
      /// </summary>
      private CelestialSphereInfo celestialSphereInfo;

      /// <summary>
      /// Whether to update the celestial sphere information image.
      /// </summary>
      private bool updateCelestialSphereInfoImage;

      // The BCF and viewpoint group heights.
      private int bcfGroupHeight;
      /// <summary>
      /// Designer heights of the BCF and viewpoint groups, captured once in the constructor.
      /// </summary>
      private int viewpointGroupHeight;

      // The text of Change Viewpoint buttons.
      // Used for change current Viewpoint.
      private string defaultChangeVpText;

      // The index list of viewpoints.
      private List<int> viewpointIndexList;

      /// <summary>
      /// Flag telling the check-changed handlers whether to leave select mode when a check box
      /// changes.
      /// </summary>
      private bool offSelectModeOnCheckChanged;

      /// <summary>
      /// The owner shading form.
      /// </summary>
      public ShadingForm ShadingForm;

      /// <summary>
      /// Whether the panel is in add mode.
      /// </summary>
      public bool IsAddMode;

      /// <summary>
      /// Whether to update the comment thumbnail.
      /// </summary>
      public bool UpdateCommentThumnail;

      /// <summary>
      /// Initializes a new instance of the <see cref="ShadingMarkupPanel"/> class.
      /// </summary>
      public ShadingMarkupPanel()
      {
         // Cleared only after every step below succeeds; if any step throws, the finally block
         // disposes the half-built control before the exception propagates, so a failed
         // constructor leaves no undisposed window handles or components behind.
         bool needDispose = true;
         try
         {
            // This call is required by the designer.
            InitializeComponent();

            // Must run after InitializeComponent so the font applies to the controls the designer
            // has just created, and before the heights and button text below are read, since a
            // font change can resize them.
            Application.DpiHelper.SetupDefaultFont(this);
                                          
            // The group heights are captured as laid out by the designer so they can be restored
            // later after a group has been collapsed or resized; reading them before
            // InitializeComponent would give zero.
            bcfGroupHeight = groupBox2.Height;
            viewpointGroupHeight = groupBoxViewPoint.Height;
            // Saved so the Change Viewpoint button can return to its original caption after its
            // text is changed elsewhere.
            defaultChangeVpText = flatButtonChangeViewpoint.ButtonText;

            // One delegate instance is shared by all sub-panels, so every tool page reports
            // parameter changes through the same MarkupItemParameterChanged handler.
            MarkupItemParameterChangedEventHandler eventHandler = this.MarkupItemParameterChanged;

            this.textPanel = new ShadingMarkupSubTextPanel();
            this.textPanel.ParameterChanged += eventHandler;
            // Only the text and line text pages carry route info, so only they are wired to the
            // route info check and settings handlers.
            this.textPanel.RouteInfoCheckedChange += RouteInfoCheckedChange;
            this.textPanel.RouteInfoSettingButtonClick += RouteInfoSettingButtonClick;
            this.lineTextPanel = new ShadingMarkupSubLineTextPanel();
            this.lineTextPanel.ParameterChanged += eventHandler;
            this.lineTextPanel.RouteInfoCheckedChange += RouteInfoCheckedChange;
            this.lineTextPanel.RouteInfoSettingButtonClick += RouteInfoSettingButtonClick;
            this.measurePanel = new ShadingMarkupSubMeasurePanel();
            this.measurePanel.ParameterChanged += eventHandler;
            this.linePanel = new ShadingMarkupSubLinePanel();
            this.linePanel.ParameterChanged += eventHandler;
            this.arrowPanel = new ShadingMarkupSubArrowPanel();
            this.arrowPanel.ParameterChanged += eventHandler;
            this.largeArrowPane =new ShadingMarkupSubLargeArrowPanel();
            this.largeArrowPane.ParameterChanged += eventHandler;
            this.ellipsePanel = new ShadingMarkupSubEllipsePanel();
            this.ellipsePanel.ParameterChanged += eventHandler;
            this.rectanglePanel = new ShadingMarkupSubRectanglePanel();
            this.rectanglePanel.ParameterChanged += eventHandler;
            this.roundedRectanglePanel = new ShadingMarkupSubRoundedRectanglePanel();
            this.roundedRectanglePanel.ParameterChanged += eventHandler;
            this.cloudPanel = new ShadingMarkupSubCloudPanel();
            this.cloudPanel.ParameterChanged += eventHandler;

            // All tool pages share subPanel as their container; the order of adding sets their
            // z-order, with the later ones stacked underneath the earlier ones.
            this.subPanel.Controls.Add(this.textPanel);
            this.subPanel.Controls.Add(this.lineTextPanel);
            this.subPanel.Controls.Add(this.measurePanel);
            this.subPanel.Controls.Add(this.linePanel);
            this.subPanel.Controls.Add(this.arrowPanel);
            this.subPanel.Controls.Add(this.largeArrowPane);
            this.subPanel.Controls.Add(this.ellipsePanel);
            this.subPanel.Controls.Add(this.rectanglePanel);
            this.subPanel.Controls.Add(this.roundedRectanglePanel);
            this.subPanel.Controls.Add(this.cloudPanel);

            // The same display format is applied to the date picker and to the date column, so a
            // date reads identically in the editor and in the comment list.
            string urlFormat = Scene.GetDisplayDateFormat();
            this.dateTimePicker.CustomFormat = urlFormat;
            DataGridViewCellStyle customDateStyle = new DataGridViewCellStyle();
            customDateStyle.Format = urlFormat;
            // Column2 holds the comment dates; the grid is sorted by this column below.
            Column2.DefaultCellStyle = customDateStyle;
            
            // Add items to choices.
            this.comboBoxWithHeadlineBCFStatus.Items.AddRange(Application.ValueLists["BCFStatus"].ToArray());

            // Sort as descending order.
            dataGridViewComments.Sort(Column2, System.ComponentModel.ListSortDirection.Descending);

            // Starts with an empty target set so the target list can be used before any comment is
            // selected.
            targetEntityIDs = new SceneCommentTargets();

            // Button images come from the shared image table by key; a missing key fails here,
            // inside the try, so the panel is disposed instead of being half built.
            flatButtonRotateL.Image = Application.OtherImages["RotateImage360L"];
            flatButtonRotateR.Image = Application.OtherImages["RotateImage360R"];
            flatButtonSlopeL.Image = Application.OtherImages["SlopeImage360L"];
            flatButtonSlopeT.Image = Application.OtherImages["SlopeImage360T"];
            flatButtonSlopeB.Image = Application.OtherImages["SlopeImage360B"];
            flatButtonSlopeR.Image = Application.OtherImages["SlopeImage360R"];
            buttonAxisT.Image = Application.OtherImages["TranslationTop"];
            buttonAxisB.Image = Application.OtherImages["TranslationBottom"];
            buttonAxisL.Image = Application.OtherImages["TranslationLeft"];
            buttonAxisR.Image = Application.OtherImages["TranslationRight"];
            flatButtonUp.Image = Application.OtherImages["TranslationUp"];
            flatButtonDn.Image = Application.OtherImages["TranslationDown"];

            // Starts as true so the first viewpoint change is treated as if one had already been
            // made.
            this.preChangedViewpoint = true;
            // Thumbnail updates stay off until a caller sets this flag.
            UpdateCommentThumnail = false;
            // Last statement in the try, so the finally block disposes only when something above
            // has failed.
            needDispose = false;
         }
         finally
         {
            // Reached on both the normal and the exception path; only the exception path still has
            // needDispose set, so a fully constructed panel is never disposed here.
            if (needDispose)
            {
               // Calls the base Dispose directly with disposing set to true, releasing the
               // designer-created child controls created so far by InitializeComponent.
               base.Dispose(true);
            }
         }
      }

      /// <summary>
      /// Disposes the component container.
      /// </summary>
      private void DisposeComponents()
      {
         // The field is copied to a local before the null check so the test and the call use the
         // same reference.
         System.ComponentModel.IContainer container = components;
         // components stays null when the designer created no components that need a container, so
         // there is nothing to dispose.
         if (container != null)
         {
            container.Dispose();
         }

         // Keeps this instance reachable until the container has been disposed, so the finalizer
         // cannot run while the dispose is still in progress.
         System.GC.KeepAlive(this);
      }
   }
}
