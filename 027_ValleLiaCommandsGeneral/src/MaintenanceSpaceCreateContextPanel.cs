/*
 * Mirrors the height panel's top, bottom, thickness and machine-height values, its floor choice
 * and link toggle, and the drawing panel's shape type in a second set of controls. The constructor
 * stores both panels, and Initialize copies their current state in with isChangeValue cleared so
 * the copy is not sent back. After that, each edit here is written to the matching property of the
 * height panel, or to RadioType of the drawing panel. After height and floor edits, all
 * height-panel values are read back so both panels show the same numbers.
 */
namespace ValleLia.Commands.General {
    using System;
  using static ValleLia.Application;
  using ValleLia.Forms;
  using ValleLia.Forms.Controls;
  using System.Windows.Forms;


  /// <summary>
  /// Commandメニューコンテキスト表示パネル(共通化)を表すクラスです。
  /// </summary>
  public class MaintenanceSpaceCreateContextPanel : UserControl, IMoveFocusByEnterKey {

     /// <summary>
     /// 種類のコンボボックス
     /// </summary>
     private FlatComboBox radioTypeComboBox;
     /// <summary>
     /// 下の高さボックス
     /// </summary>
     private ValueBox bottomHeightValueBox;
     /// <summary>
     /// 上の高さのボックス
     /// </summary>
     private ValueBox topHeightValueBox;
     /// <summary>
     /// 厚みのボックス
     /// </summary>
     private ValueBox thicknessValueBox;
     /// <summary>
     /// マシンの高さボックス
     /// </summary>
     private ValueBox machineHeightValueBox;
     /// <summary>
     /// リンクボタン
     /// </summary>
     private FlatButton buttonLink;
     /// <summary>
     /// フロアのコンボボックス
     /// </summary>
     private FlatComboBox flatComboBoxFL;
     /// <summary>
     /// 必要なデザイナ変数です。
     /// </summary>
     private System.ComponentModel.Container components;
     /// <summary>
     /// <c>MaintenanceSpaceCreateDrawingPanel</c>のパネルを保持
     /// </summary>
     private MaintenanceSpaceCreateDrawingPanel panel;
     /// <summary>
     /// <c>MaintenanceSpaceCreateHeightPanel</c>のパネルを保持
     /// </summary>
     private MaintenanceSpaceCreateHeightPanel heightpanel;
     /// <summary>
     /// 値変更空間の初期化が完了しているかの状態
     /// </summary>
     private System.Boolean isChangeValue;



    #region コンポーネント デザイナで生成されたコード
    /// <summary>
    /// コンポーネント デザイナのサポートに必要なコードです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceSpaceCreateContextPanel));
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.bottomHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.topHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.thicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.machineHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.buttonLink = new ValleLia.Forms.Controls.FlatButton();
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.SuspendLayout();
            // 
            // radioTypeComboBox 
            // 
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Simple;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenterToPoint",
        "RectangleFourPoints",
        "PolyfaceFreePoints",
        "CircleCenterToPoint",
        "ArcCenterAndPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // bottomHeightValueBox
            // 
            resources.ApplyResources(this.bottomHeightValueBox, "bottomHeightValueBox");
            this.bottomHeightValueBox.Name = "bottomHeightValueBox";
            this.bottomHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
            this.bottomHeightValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
            // 
            // topHeightValueBox
            // 
            resources.ApplyResources(this.topHeightValueBox, "topHeightValueBox");
            this.topHeightValueBox.Name = "topHeightValueBox";
            this.topHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
            this.topHeightValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
            // 
            // thicknessValueBox
            // 
            resources.ApplyResources(this.thicknessValueBox, "thicknessValueBox");
            this.thicknessValueBox.Name = "thicknessValueBox";
            this.thicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
            this.thicknessValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
            // 
            // machineHeightValueBox
            // 
            resources.ApplyResources(this.machineHeightValueBox, "machineHeightValueBox");
            this.machineHeightValueBox.Name = "machineHeightValueBox";
            this.machineHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
            this.machineHeightValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
            // 
            // buttonLink
            // 
            resources.ApplyResources(this.buttonLink, "buttonLink");
            this.buttonLink.ButtonImageKey = "Cmd.Parts.LinkWithEquipment.MaintenanceSpace";
            this.buttonLink.CheckOnClick = true;
            this.buttonLink.FlatStyle = false;
            this.buttonLink.Name = "buttonLink";
            this.buttonLink.ShowImage = true;
            this.buttonLink.CheckedChange += new System.EventHandler(this.ButtonLink_CheckedChange);
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.HeightControl_ValueChanged);
            // 
            // MaintenanceSpaceCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.buttonLink);
            this.Controls.Add(this.machineHeightValueBox);
            this.Controls.Add(this.thicknessValueBox);
            this.Controls.Add(this.bottomHeightValueBox);
            this.Controls.Add(this.topHeightValueBox);
            this.Controls.Add(this.radioTypeComboBox);
            this.Name = "MaintenanceSpaceCreateContextPanel";
            this.ResumeLayout(false);
        }
    #endregion

    /// <summary>
    /// <c>MaintenanceSpaceCreateContextPanel</c>クラスのインスタンスを初期化します。
    /// </summary>
    /// <param name="panel"><c>MaintenanceSpaceCreateDrawingPanel</c>のパネル</param>
    /// <param name="heightpanel"><c>MaintenanceSpaceCreateHeightPanel</c>のパネル</param>
    public MaintenanceSpaceCreateContextPanel(MaintenanceSpaceCreateDrawingPanel panel, MaintenanceSpaceCreateHeightPanel heightpanel) {
      {
        // Set to true only after every setup step succeeds; if any step throws, the finally block
        // disposes the base control and the exception still propagates.
        var disposing = false;
        try {
          this.InitializeComponent();
          DpiHelper.SetupDefaultFont(this);

          // Both panels must be stored before Initialize, which reads from them.
          this.panel = panel;
          this.heightpanel = heightpanel;
             
          this.Initialize();
          disposing = true;
        } finally {
          if (!disposing) {
            base.Dispose(true);
          }
        }
      }
    }

    /// <summary>
    /// 使用しているリソースに後始末を指示します。
    /// </summary>
    /// <param name="disposing"><c>True</c> の場合、マネージリソースおよびアンマネージリソースを解放します。<c>false</c> の場合、アンマネージリソースだけを解放します。</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean disposing) {
      // On explicit disposal the base is disposed even if DisposeComponents throws;
      // finalizer-driven calls skip DisposeComponents.
      if (disposing) {
        try {
          DisposeComponents();
        } finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }

    /// <summary>
    /// コンポーネントを解放します。
    /// </summary>
    private void DisposeComponents() {
      {
        System.ComponentModel.Container container = this.components;
        if (container != null)
          container.Dispose();
      }
      System.GC.KeepAlive(this);
    }
    #region IMoveFocusByEnterKey Members

    /// <summary>
    /// Enterキーに対するフォーカスの移動を設定します。
    /// </summary>
    /// <param name="list">同じグループに属するコントロールのリスト。</param>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
      // Adds the seven controls to group 0 in this sequence, including the type combo box and the
      // link button, unlike the height panel, which registers only its four value boxes.
      list.Add(this.radioTypeComboBox, 0);
      list.Add(this.topHeightValueBox, 0);
      list.Add(this.machineHeightValueBox, 0);
      list.Add(this.thicknessValueBox, 0);
      list.Add(this.bottomHeightValueBox, 0);
      list.Add(this.flatComboBoxFL, 0);
      list.Add(this.buttonLink, 0);

      System.GC.KeepAlive(this);
    }

    #endregion
    /// <summary>
    /// マシンの高さとのリンクチェック状態を返す(<c>MaintenanceSpaceCreateContextPanel</c>のみで使用)
    /// </summary>
    private System.Boolean IsLinkButtonPushed {
      get {
        var retval = this.buttonLink.Checked;
        System.GC.KeepAlive(this);
        return retval;
      }
      set {
        this.buttonLink.Checked = value;
        System.GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Initialize() {
      // Cleared first so that any change events raised by the assignments below are ignored by
      // both handlers that test it, instead of writing half-loaded values back.
      this.isChangeValue = false;
      radioTypeComboBox.Selected = this.panel.RadioType;
      topHeightValueBox.ValueDouble = this.heightpanel.IntervalFromTop;
      machineHeightValueBox.ValueDouble = this.heightpanel.RelativeHeightLinkedMachine;
      thicknessValueBox.ValueDouble = this.heightpanel.Thickness;
      bottomHeightValueBox.ValueDouble = this.heightpanel.IntervalFromBottom;

      // The floor list is built from the height panel's FloorHeightSetting, which must be non-null
      // at this point.
      string[] floorNames = this.heightpanel.FloorHeightSetting.GetNamesArray();
      flatComboBoxFL.Items.AddRange(floorNames);
      string floorName = this.heightpanel.SelectedFloorName;
      // If the height panel's floor name is not in the list, the index is negative and the
      // designer default selection of 0 is kept.
      int index = flatComboBoxFL.Items.IndexOf(floorName);
      if (index >= 0) {
        flatComboBoxFL.Selected = index;
      }
      // ButtonLink_CheckedChange does not test isChangeValue, so if this assignment raises
      // CheckedChange, the button image, text and machine box enabled state are refreshed and the
      // same value is written back to the height panel.
      buttonLink.Checked = heightpanel.IsLinkButtonPushed;
      isChangeValue = true;
    }
    /// <summary>
    /// 図面作成タイプの選択が変わったときの処理
    /// </summary>
    /// <param name="sender">イベントソース</param>
    /// <param name="e">イベント引政</param>
    private void RadioTypeComboBox_SelectedChanged(System.Object sender, System.EventArgs e) {
      // Ignored until Initialize finishes; afterwards the selected index goes straight to the
      // drawing panel's RadioType.
      if (this.isChangeValue == true) {
        this.panel.RadioType = this.radioTypeComboBox.Selected;
        System.GC.KeepAlive(this);
      }
    }
    /// <summary>
    /// 高さのコントロールの値変更イベント
    /// </summary>
    /// <param name="sender">イベント呼び出し元</param>
    /// <param name="e">イベント引政</param>
		private void HeightControl_ValueChanged(object sender, System.EventArgs e) {
      
      // Shared by the four value boxes and the floor combo box; the sender is identified by
      // comparing its Name with each field's Name.
      if (isChangeValue == true) {
        if (sender is Control) {
          string sentName = ((Control)sender).Name;

          if (sentName == this.topHeightValueBox.Name) {
            // 上の高さ
            ValueBox box = (ValueBox)sender;
            this.heightpanel.IntervalFromTop = box.ValueDouble;
          } else if (sentName == this.bottomHeightValueBox.Name) {
            // 下の高さ
            ValueBox box = (ValueBox)sender;
            this.heightpanel.IntervalFromBottom = box.ValueDouble;
          } else if (sentName == this.thicknessValueBox.Name) {
            // 厚み
            ValueBox box = (ValueBox)sender;
            this.heightpanel.Thickness = box.ValueDouble;
          } else if (sentName == this.machineHeightValueBox.Name) {
            // マシンの高さ
            ValueBox box = (ValueBox)sender;
            this.heightpanel.RelativeHeightLinkedMachine = box.ValueDouble;
          } else if (sentName == this.flatComboBoxFL.Name) {
            // フロア
            FlatComboBox box = (FlatComboBox)sender;
            // Forwards the index; the height panel's SelectedFloor setter replaces an index at or
            // beyond its item count with 0.
            this.heightpanel.SelectedFloor = this.flatComboBoxFL.Selected;
          }

          // ContextPanelの情報を元にHeightPanelの内容を全部変更する
          isChangeValue = false;
          // Copies every height-panel value back while isChangeValue is false, so values the
          // height panel may have recalculated from the edit show here too, and these assignments
          // cannot re-enter this handler.
          this.topHeightValueBox.ValueDouble = this.heightpanel.IntervalFromTop;
          this.bottomHeightValueBox.ValueDouble = this.heightpanel.IntervalFromBottom;
          this.thicknessValueBox.ValueDouble = this.heightpanel.Thickness;
          this.machineHeightValueBox.ValueDouble = this.heightpanel.RelativeHeightLinkedMachine;
          // The floor is matched by name rather than by index; a name missing from this list
          // leaves the current selection.
          int selected = this.flatComboBoxFL.Items.IndexOf(this.heightpanel.SelectedFloorName);
          if(selected >= 0) {
            this.flatComboBoxFL.Selected = selected;
          }
          isChangeValue = true;
        }
      }
		}

    /// <summary>
    /// リンクボタン切り替えチェック
    /// </summary>
    /// <param name="sender">イベントソース</param>
    /// <param name="e">引数</param>
    private void ButtonLink_CheckedChange(System.Object sender, System.EventArgs e) {
      // リンクのボタンを押されたときの処理
      if (this.buttonLink.Checked) {
        // Checked means linked: the button switches to the unlink image and text and the
        // machine-height box becomes editable; unchecked reverses all three.
        this.buttonLink.ButtonImageKey = "Cmd.Parts.UnlinkWithEquipment.MaintenanceSpace";
        this.buttonLink.ButtonText = "リンクの解除";
        this.machineHeightValueBox.Enabled = true;
      } else {
        this.buttonLink.ButtonImageKey = "Cmd.Parts.LinkWithEquipment.MaintenanceSpace";
        this.buttonLink.ButtonText = "リンクの編集";
        this.machineHeightValueBox.Enabled = false;
      }
      // Link押されたかの状態更新
      this.heightpanel.IsLinkButtonPushed = this.buttonLink.Checked;
      System.GC.KeepAlive(this);
    }
	}
}
