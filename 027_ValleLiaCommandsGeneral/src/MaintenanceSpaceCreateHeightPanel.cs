/*
 * Holds the four maintenance-space heights, the base-floor choice and the machine-link toggle, and
 * keeps them consistent. Top equals bottom plus thickness, and while linked, bottom equals the
 * base-floor height plus the machine height. The values live only in the controls and are exposed
 * through properties that the context panel reads and writes. AcquireParameters fills the floor
 * list, loads stored values and only then enables recalculation through isChangeHeight;
 * UpdateParameters saves them back. Settings, FloorHeightSetting and EntityHeight are public
 * fields; the first two must be set before AcquireParameters runs.
 */
namespace ValleLia.Commands.General {
  using static ValleLia.Application;
  using ValleLia.Forms;
  using ValleLia.Forms.Controls;
  using ValleLia.Tools;
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;


  /// <summary>
  /// <c>MaintenanceSpaceCreateHeightPanel</c> 操作ガイドに表示されるパネルです。
  /// </summary>
  public class MaintenanceSpaceCreateHeightPanel: UserControl, IBaseFloorOfCommandChildPanel, ICommandChildPanel, IMoveFocusByEnterKey {

    /// <summary>
    /// 上の高さのボックス
    /// </summary>
    private ValueBox topHeightValueBox;
    /// <summary>
    /// マシンの高さボックス
    /// </summary>
    private ValueBox machineHeightValueBox;
    /// <summary>
    /// 厚みのボックス
    /// </summary>
    private ValueBox thicknessValueBox;
    /// <summary>
    /// 下の高さボックス
    /// </summary>
    private ValueBox bottomHeightValueBox;
    /// <summary>
    /// フロアのコンボボックス
    /// </summary>
    private FlatComboBox flatComboBoxFL;
    /// <summary>
    /// リンクボタン
    /// </summary>
    private FlatButton buttonLink;
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.Container components;

    #region コンポーネント デザイナーで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceSpaceCreateHeightPanel));
      this.topHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.machineHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.thicknessValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.bottomHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
      this.buttonLink = new ValleLia.Forms.Controls.FlatButton();
      this.SuspendLayout();
      // 
      // topHeightValueBox
      // 
      resources.ApplyResources(this.topHeightValueBox, "topHeightValueBox");
      this.topHeightValueBox.Name = "topHeightValueBox";
      this.topHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
      this.topHeightValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
      // 
      // machineHeightValueBox
      // 
      resources.ApplyResources(this.machineHeightValueBox, "machineHeightValueBox");
      this.machineHeightValueBox.Name = "machineHeightValueBox";
      this.machineHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
      this.machineHeightValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
      // 
      // thicknessValueBox
      // 
      resources.ApplyResources(this.thicknessValueBox, "thicknessValueBox");
      this.thicknessValueBox.Name = "thicknessValueBox";
      this.thicknessValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
      this.thicknessValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
      // 
      // bottomHeightValueBox
      // 
      resources.ApplyResources(this.bottomHeightValueBox, "bottomHeightValueBox");
      this.bottomHeightValueBox.Name = "bottomHeightValueBox";
      this.bottomHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.DoubleNumber;
      this.bottomHeightValueBox.ValueChanged += new System.EventHandler(this.HeightControl_ValueChanged);
      // 
      // flatComboBoxFL
      // 
      resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
      this.flatComboBoxFL.ItemImageKeyArray = new String[0];
      this.flatComboBoxFL.ItemWidth = 60;
      this.flatComboBoxFL.Name = "flatComboBoxFL";
      this.flatComboBoxFL.Selected = 0;
      this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.HeightControl_ValueChanged);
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
      // MaintenanceSpaceCreateHeightPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.Controls.Add(this.buttonLink);
      this.Controls.Add(this.flatComboBoxFL);
      this.Controls.Add(this.thicknessValueBox);
      this.Controls.Add(this.machineHeightValueBox);
      this.Controls.Add(this.bottomHeightValueBox);
      this.Controls.Add(this.topHeightValueBox);
      this.Name = "MaintenanceSpaceCreateHeightPanel";
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// 使用しているリソースに後始末を指示します。
    /// </summary>
    /// <param name="disposing"><c>True</c> の場合、マネージリソースおよびアンマネージリソースを解放します。<c>false</c> の場合、アンマネージリソースだけを解放します。</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean disposing) {
      // DisposeComponents runs only on explicit disposal, and the base is disposed in every case,
      // even if DisposeComponents throws.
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

    /// <summary>
    /// 厚みの値を取得、設定します。
    /// </summary>
    public double Thickness {
      // Thickness and the other height properties read and write the value boxes directly, so the
      // panel keeps no separate copy of these numbers.
      get {
        var retval = this.thicknessValueBox.ValueDouble;
        System.GC.KeepAlive(this);
        return retval;
      }
      set {
        this.thicknessValueBox.ValueDouble = value;
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 上の高さの値を取得、設定します。
    /// </summary>
    public double IntervalFromTop {
      get {
        var retval = this.topHeightValueBox.ValueDouble;
        System.GC.KeepAlive(this);
        return retval;
      }
      set {
        this.topHeightValueBox.ValueDouble = value;
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// 下の高さの値を取得、設定します。
    /// </summary>
    public double IntervalFromBottom {
      get {
        var retval = this.bottomHeightValueBox.ValueDouble;
        System.GC.KeepAlive(this);
        return retval;
      }
      set {
        this.bottomHeightValueBox.ValueDouble = value;
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// マシンの高さの値を取得、設定します。
    /// </summary>
    public double RelativeHeightLinkedMachine {
      get {
        var retval = this.machineHeightValueBox.ValueDouble;
        System.GC.KeepAlive(this);
        return retval;
      }
      set {
        this.machineHeightValueBox.ValueDouble = value;
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// フロアのインデックスを取得、設定します。
    /// </summary>
    public Int32 SelectedFloor {
      get {
        var retval = this.flatComboBoxFL.Selected;
        System.GC.KeepAlive(this);
        return retval;
      }
      set {
        // An index at or beyond the item count becomes 0, so with 3 floors a value of 5 selects 0;
        // a negative index is passed through unchanged.
        if (this.flatComboBoxFL.Items.Count <= value) {
          // 無い場合は0を設定しておきます。
          this.flatComboBoxFL.Selected = 0;
        } else {
          this.flatComboBoxFL.Selected = value;
        }

        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// フロア名を取得、設定します。
    /// </summary>
    public System.String SelectedFloorName {
      get {
        // Returns null when the index is negative or past the end, for example when the list is
        // empty.
        if ((this.SelectedFloor >= 0) && (this.flatComboBoxFL.Items.Count > this.SelectedFloor)) {
          var retval = this.flatComboBoxFL.Items[this.SelectedFloor];
          System.GC.KeepAlive(this);
          return retval;
        } else {
          System.GC.KeepAlive(this);
          return null;
        }
      }
      set {
        // The name is applied as text first. If that leaves Selected negative, the fallback is
        // FloorHeightSetting.CurrentFloorName. Only when there is no FloorHeightSetting is the
        // first item selected, and only if the list has any items.
        this.flatComboBoxFL.SelectedText = value;
        if (this.flatComboBoxFL.Selected < 0) {
          // Selectedが-1 の場合は、初期選択状態になっていない
          if (FloorHeightSetting != null) {
            this.flatComboBoxFL.SelectedText = FloorHeightSetting.CurrentFloorName;
          } else {
            if (this.flatComboBoxFL.Items.Count > 0) {
              this.flatComboBoxFL.Selected = 0;
            }
          }
        }
        System.GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// リンクボタンの状態を取得、設定します。
    /// </summary>
    public System.Boolean IsLinkButtonPushed {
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
    /// 高さのチェックをマシンの高さ設定と同時に行うかどうかのイベントです。
    /// </summary>
    public event System.EventHandler Link_CheckedChange;

    /// <summary>
    /// <c>Link_CheckedChange</c> イベントを発生させます。
    /// </summary>
    /// <param name="value0">イベントソース</param>
    /// <param name="value1">イベント引数</param>
    protected void raise_Link_CheckedChange(Object value0, System.EventArgs value1) {
      // The delegate is copied to a local so a handler removed between the null check and the call
      // cannot cause a null invocation.
      System.EventHandler handler = this.Link_CheckedChange;
      if (handler != null) {
        handler(value0, value1);
      }
    }

    /// <summary>
    /// 高さの連動処理を行うかどうかの状態を保持します。
    /// </summary>
    private Boolean isChangeHeight;
    /// <summary>
    /// エンティティの高さを保持します。
    /// </summary>
    public double EntityHeight;
    /// <summary>
    /// 共通の設定を保持します。
    /// </summary>
    public SettingsProvider Settings;
    /// <summary>
    /// フロアの設定を保持します。
    /// </summary>
    public FloorHeightSetting FloorHeightSetting;


    /// <summary>
    /// MaintenanceSpaceCreateHeightPanelクラスのインスタンスを初期化します。
    /// </summary>
    public MaintenanceSpaceCreateHeightPanel() {
      {
        // Becomes true only after setup succeeds; on an exception the finally block disposes the
        // base control and the exception propagates.
        var disposing = false;
        try {
          this.InitializeComponent();
          DpiHelper.SetupDefaultFont(this);
          this.Text = "高さ";

          disposing = true;
        } finally {
          if (!disposing) {
            base.Dispose(true);
          }
        }
      }
    }

    /// <summary>
    /// フロアのコンボボックスに設定を追加します。
    /// </summary>
    public void SetFloorComboBox() {
      // The list is always cleared first, and stays empty when FloorHeightSetting is null or has
      // no floors.
      this.flatComboBoxFL.Items.Clear();
      if (this.FloorHeightSetting != null) {
        if (this.FloorHeightSetting.FloorCount > 0) {
          this.flatComboBoxFL.Items.AddRange(this.FloorHeightSetting.GetNamesArray());
        }
      }

      System.GC.KeepAlive(this);
    }
    /// <summary>
    /// マシンの高さボックスの有効状態を設定します。
    /// </summary>
    /// <param name="value">対象となる値</param>
    public void SetEnabledMachineHeightValueBox([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean value) {
      // Enabled is assigned only when it differs from the requested value.
      if (value != this.machineHeightValueBox.Enabled) {
        // 値が異なる、変更する状態のみ処理する。
        this.machineHeightValueBox.Enabled = value;
      }
      System.GC.KeepAlive(this);
    }
    /// <summary>
    /// フロアのコンボボックスの処理を呼び出します。
    /// </summary>
    public void SetFloorSelectedChanged() {
      // Runs the floor branch of the change handler directly with null arguments; it still does
      // nothing while isChangeHeight is false or the link is off.
      this.HeightControl_ValueChanged(this.flatComboBoxFL, null);
    }

    /// <summary>
    /// パネルの情報を取得します。
    /// </summary>
    public virtual void AcquireParameters() {
      // The floor list is refilled first so the stored floor name looked up below can be found in
      // it.
      this.SetFloorComboBox();

      // Recalculation is switched off while stored values are loaded, so any change events from
      // these assignments do not derive top, thickness or bottom from a half-loaded set.
      isChangeHeight = false;
      var thickness = Parameters.GetDouble(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.Thickness", 500);
      this.Thickness = thickness;

      var intervalFromTop = Parameters.GetDouble(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.IntervalFromTop", 500);
      this.IntervalFromTop = intervalFromTop;

      var intervalFromBottom = Parameters.GetDouble(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.IntervalFromBottom", 0);
      this.IntervalFromBottom = intervalFromBottom;

      var machineIntervalFromBottom = Parameters.GetDouble(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.MachineIntervalFromBottom", 0);
      this.RelativeHeightLinkedMachine = machineIntervalFromBottom;

      // フロアの取得処理は最後のほうで処理する
      string flName = this.Settings.GetString(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.FLName",
        this.FloorHeightSetting.CurrentFloorName);

      // フロアの基準を取得する
      int selectedItem = 0;
      // Searches the list in order for the stored floor name, which defaults to
      // FloorHeightSetting.CurrentFloorName; if the name is absent or the list is empty, index 0
      // is selected.
      if (this.flatComboBoxFL.Items.Count > 0) {
        for (int nIndex = 0; nIndex < this.flatComboBoxFL.Items.Count; nIndex++) {
          if (flName == this.flatComboBoxFL.Items[nIndex]) {
            selectedItem = nIndex;
            break;
          }
        }
      }
      this.flatComboBoxFL.Selected = selectedItem;
      isChangeHeight = true;
    }

    /// <summary>
    /// パネルの情報を更新します。
    /// </summary>
    public virtual void UpdateParameters() {
      // Saves under the same keys AcquireParameters reads; the floor name goes to Settings rather
      // than Parameters and is null when nothing is selected.
      var thickness = this.Thickness;
      Parameters.set_Double(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.Thickness", thickness);

      var intervalFromTop = this.IntervalFromTop;
      Parameters.set_Double(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.IntervalFromTop", intervalFromTop);

      var intervalFromBottom = this.IntervalFromBottom;
      Parameters.set_Double(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.IntervalFromBottom", intervalFromBottom);

      var machineIntervalFromBottom = this.RelativeHeightLinkedMachine;
      Parameters.set_Double(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.MachineIntervalFromBottom", machineIntervalFromBottom);

      // フロアの取得処理は最後のほうで処理する
      this.Settings.set_String(@"CmdPanel.General.MaintenanceSpaceCreateHeightPanel.FLName", this.SelectedFloorName);

      System.GC.KeepAlive(this);
    }

    #region IBaseFloorOfCommandChildPanel のメンバ

    /// <summary>
    /// パネルを初期化します。
    /// </summary>
    /// <param name="baseFloor">対象となるフロアの名前</param>
    public virtual void AcquireBaseFloor(String baseFloor) {
      // The base floor is passed in and out as an item value rather than as an index.
      this.flatComboBoxFL.SelectedItem = baseFloor;
      System.GC.KeepAlive(this);
    }

    /// <summary>
    /// パネルを更新します。
    /// </summary>
    /// <param name="baseFloor">対象となるフロアの名前</param>
    public virtual void UpdateBaseFloor(ref String baseFloor) {
      baseFloor = this.flatComboBoxFL.SelectedItem;
      System.GC.KeepAlive(this);
    }
    #endregion
    #region IMoveFocusByEnterKey Members

    /// <summary>
    /// Enterキーに対するフォーカスの移動を設定します。
    /// </summary>
    /// <param name="list">同じグループに属するコントロールのリスト</param>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
      // Only the four value boxes join the Enter-key group; the floor combo box and link button
      // are not added here.
      list.Add(this.topHeightValueBox, 0);
      list.Add(this.machineHeightValueBox, 0);
      list.Add(this.thicknessValueBox, 0);
      list.Add(this.bottomHeightValueBox, 0);

      System.GC.KeepAlive(this);
    }

    #endregion

    /// <summary>
    /// 基準フロアからの高さを取得する
    /// </summary>
    ///<returns>基準フロアからの高さを返す。</returns>
    public double GetReviceHeightFromBaseFloor() {
      // Returns -1 when no floor name is selected, when FloorHeightSetting is null or when it has
      // no floors; otherwise the floor setting converts EntityHeight against the selected floor
      // name.
      if (string.IsNullOrEmpty(this.SelectedFloorName)) {
        System.GC.KeepAlive(this);
        return -1;
      }
      if (FloorHeightSetting != null) {
        if (FloorHeightSetting.FloorCount > 0) {
          // フロアから高さ
          double height = this.EntityHeight;
          double result = FloorHeightSetting.GetReviceHeightFromFloor(height, this.SelectedFloorName);
          System.GC.KeepAlive(this);
          return result;
        }
      }
      System.GC.KeepAlive(this);
      return -1;
    }

    /// <summary>
    /// 高さ繫がり確認
    /// </summary>
    /// <param name="sender">イベントソース</param>
    /// <param name="e">イベント引政</param>
    private void HeightControl_ValueChanged(Object sender, System.EventArgs e) {
      // isChangeHeight starts false, so this handler does nothing until AcquireParameters
      // completes, and the floor branch clears it while it writes.
      if (this.isChangeHeight) {
        if (sender is Control) {
          string sentName = ((Control)sender).Name;

          // Top edited: thickness = top - bottom, so top 800 with bottom 200 gives thickness 600;
          // bottom stays fixed.
          if (sentName == this.topHeightValueBox.Name) {
            double valTop = this.topHeightValueBox.ValueDouble;
            double thickness = valTop - this.bottomHeightValueBox.ValueDouble;
            this.thicknessValueBox.ValueDouble = thickness;
          } else if (sentName == this.bottomHeightValueBox.Name) {
            // 一度取得するようにしておきます。
            double bottomVal = this.bottomHeightValueBox.ValueDouble;
            // Bottom edited: top = thickness + bottom, so thickness 500 with bottom 100 gives top
            // 600.
            double valTop = this.thicknessValueBox.ValueDouble + bottomVal;
            this.topHeightValueBox.ValueDouble = valTop;
            // While linked, the machine height becomes bottom minus the base-floor height, so
            // bottom 100 with a base-floor height of 300 gives -200. The -1 returned when no floor
            // applies enters the subtraction as it is.
            if (this.IsLinkButtonPushed == true) {
              // マシン高さアップデート
              double val = this.bottomHeightValueBox.ValueDouble;
              // 基準高さ更新
              double revice = val - GetReviceHeightFromBaseFloor();
              // 高さの基準フロア設定
              this.machineHeightValueBox.ValueDouble = revice;
            }
          } else if (sentName == this.thicknessValueBox.Name) {
            // Thickness edited: top is recomputed as thickness + bottom, and bottom is left
            // unchanged.
            double bottomVal = this.bottomHeightValueBox.ValueDouble;
            double valTop = this.thicknessValueBox.ValueDouble + bottomVal;
            this.topHeightValueBox.ValueDouble = valTop;
          } else if (sentName == this.machineHeightValueBox.Name) {
            double machineHeight = this.machineHeightValueBox.ValueDouble;
            // Machine height edited: bottom = base-floor height + machine height, then top =
            // thickness + bottom. With base 300, machine 50 and thickness 500, bottom is 350 and
            // top is 850. This branch leaves isChangeHeight set, so if the value boxes raise
            // ValueChanged for these assignments, the bottom and top branches also run.
            double valBottom = this.GetReviceHeightFromBaseFloor() + machineHeight;
            this.bottomHeightValueBox.ValueDouble = valBottom;

            // 高さを設定する
            double bottom = this.bottomHeightValueBox.ValueDouble;
            double top = this.thicknessValueBox.ValueDouble + bottom;
            this.topHeightValueBox.ValueDouble = top;
          }else if(sentName == this.flatComboBoxFL.Name) {
            // A floor change matters only while linked: bottom and top are recomputed from the new
            // floor's height and the unchanged machine height, with isChangeHeight cleared so
            // those writes are not handled again.
            if (this.IsLinkButtonPushed == true) {
              this.isChangeHeight = false;
              // ベース登録させる
              double machineHeight = this.machineHeightValueBox.ValueDouble;
              double valBottom = this.GetReviceHeightFromBaseFloor() + machineHeight;
              this.bottomHeightValueBox.ValueDouble = valBottom;

              // 高さを設定する
              double bottom = this.bottomHeightValueBox.ValueDouble;
              double top = this.thicknessValueBox.ValueDouble + bottom;
              this.topHeightValueBox.ValueDouble = top;
              this.isChangeHeight = true;
            }
          }
        }
      }
    }

    /// <summary>
    /// 機械の高さとのリンクチェックの状態を切り替えます。
    /// </summary>
    /// <param name="sender">イベントソース</param>
    /// <param name="e">イベント引政</param>
    private void ButtonLink_CheckedChange(Object sender, System.EventArgs e) {
      // リンクのボタンを押されたときの処理
      if (this.IsLinkButtonPushed) {
        this.buttonLink.ButtonImageKey = "Cmd.Parts.UnlinkWithEquipment.MaintenanceSpace";
        this.buttonLink.ButtonText = "リンクの解除";
        this.machineHeightValueBox.Enabled = true;
      } else {
        this.buttonLink.ButtonImageKey = "Cmd.Parts.LinkWithEquipment.MaintenanceSpace";
        this.buttonLink.ButtonText = "リンクの編集";
        this.machineHeightValueBox.Enabled = false;
      }

      // Subscribers to Link_CheckedChange receive null for both the sender and the event
      // arguments.
      this.raise_Link_CheckedChange(null, null);
    }
  }
}
