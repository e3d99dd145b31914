/*
 * A WinForms panel that collects a start and an end height, each made from a floor picked in a
 * combo box and a length typed in a value box. Initialize must run first: it stores the floor
 * height setting and the document settings and fills both combo boxes with the floor names.
 * AcquireParameters then restores the typed values from Parameters and the floor choices from the
 * document settings, falling back to the current floor. UpdateParameters writes the same four
 * values back. Height1 and Height2 pass the chosen floor name and typed value to
 * floorSetting.GetHeight, and any edit in the four controls raises HeightChanged.
 */
using System;
using System.Text;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;

using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 新しい部分平面図を作成(始点と終点の高さ指定)コマンドのパネルクラス
	/// </summary>
	public class ViewportCreateOfSectionHeightPanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		#region Designer 管理

		private ValleLia.Forms.Controls.ValueBox height2TextBox;
		private ValleLia.Forms.Controls.ValueBox height1TextBox;
		private ValleLia.Forms.Controls.FlatComboBox floor2FlatComboBox;
		private ValleLia.Forms.Controls.FlatComboBox floor1FlatComboBox;

		#endregion

		/// <summary>
		/// クラス内コンポーネント
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 階設定
		/// </summary>
		private ValleLia.Tools.FloorHeightSetting floorSetting;

		/// <summary>
		/// ドキュメント設定
		/// </summary>
		private ValleLia.Tools.SettingsProvider documentSettings;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewportCreateOfSectionHeightPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			//
			// 表示文字列設定
			//
			this.Text = "高さ";
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//
				// コンポーネント破棄
				//
				if (components != null)
				{
					components.Dispose();
				}
				GC.KeepAlive(this);
			}
			base.Dispose(disposing);
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportCreateOfSectionHeightPanel));
			this.height2TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.height1TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.floor2FlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.floor1FlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.SuspendLayout();
			// 
			// height2TextBox
			// 
			resources.ApplyResources(this.height2TextBox, "height2TextBox");
			this.height2TextBox.Name = "height2TextBox";
			this.height2TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.height2TextBox.TextChanged += new System.EventHandler(this.height2TextBox_TextChanged);
			// 
			// height1TextBox
			// 
			resources.ApplyResources(this.height1TextBox, "height1TextBox");
			this.height1TextBox.Name = "height1TextBox";
			this.height1TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			this.height1TextBox.TextChanged += new System.EventHandler(this.height1TextBox_TextChanged);
			// 
			// floor2FlatComboBox
			// 
			resources.ApplyResources(this.floor2FlatComboBox, "floor2FlatComboBox");
			this.floor2FlatComboBox.ItemImageKeyArray = new string[0];
			this.floor2FlatComboBox.ItemWidth = 60;
			this.floor2FlatComboBox.Name = "floor2FlatComboBox";
			this.floor2FlatComboBox.SelectedChanged += new System.EventHandler(this.floor2FlatComboBox_SelectedChanged);
			// 
			// floor1FlatComboBox
			// 
			resources.ApplyResources(this.floor1FlatComboBox, "floor1FlatComboBox");
			this.floor1FlatComboBox.ItemImageKeyArray = new string[0];
			this.floor1FlatComboBox.ItemWidth = 60;
			this.floor1FlatComboBox.Name = "floor1FlatComboBox";
			this.floor1FlatComboBox.SelectedChanged += new System.EventHandler(this.floor1FlatComboBox_SelectedChanged);
			// 
			// ViewportCreateOfSectionHeightPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.height2TextBox);
			this.Controls.Add(this.height1TextBox);
			this.Controls.Add(this.floor2FlatComboBox);
			this.Controls.Add(this.floor1FlatComboBox);
			this.Name = "ViewportCreateOfSectionHeightPanel";
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ

		/// <summary>
		/// 始点側の高さ
		/// </summary>
		public double Height1
		{
			get
			{
				// floorSetting is only set by Initialize, so reading this before Initialize
				// dereferences a null field; the result is whatever GetHeight makes of the floor
				// name plus the typed length.
				var ret = floorSetting.GetHeight(this.FloorName1, height1TextBox.ValueDouble);
				// GC.KeepAlive keeps the panel reachable until the control reads above have
				// finished; the same call closes the other members.
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 終点側の高さ
		/// </summary>
		public double Height2
		{
			get
			{
				var ret = floorSetting.GetHeight(this.FloorName2, height2TextBox.ValueDouble);
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// 始点側の階名
		/// </summary>
		public string FloorName1
		{
			get
			{
				// Reads the text shown on the combo button, so the result is the visible floor
				// name rather than a lookup by index.
				var ret = floor1FlatComboBox.GetButtonText();
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// IndexOf gives -1 for a name that is not in the list, so an unknown or null name
				// leaves the current selection as it was.
				var selIdx = floor1FlatComboBox.Items.IndexOf(value);
				if (selIdx >= 0)
					floor1FlatComboBox.Selected = selIdx;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 終点側の階名
		/// </summary>
		public string FloorName2
		{
			get
			{
				var ret = floor2FlatComboBox.GetButtonText();
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				var selIdx = floor2FlatComboBox.Items.IndexOf(value);
				if (selIdx >= 0)
					floor2FlatComboBox.Selected = selIdx;
				GC.KeepAlive(this);
			}
		}

		#endregion

		/// <summary>
		/// 外部初期化処理
		/// </summary>
		public void Initialize(ValleLia.Tools.FloorHeightSetting floorSetting, SettingsProvider documentsettings)
		{
			this.floorSetting = floorSetting;
			this.documentSettings = documentsettings;
			//
			// 階設定から階名を拾ってきて表示に設定
			//
			this.floor1FlatComboBox.Items.AddRange(floorSetting.GetNamesArray());
			this.floor2FlatComboBox.Items.AddRange(floorSetting.GetNamesArray());
			GC.KeepAlive(this);
		}
		#region パラメータ処理
		/// <summary>
		/// パラメータ読み込み
		/// </summary>
		public virtual void AcquireParameters()
		{
			//
			// ドキュメント設定から拾ってきて表示に設定
			//
			this.height1TextBox.ValueDouble = Parameters.GetDouble(
				"Cmd.Drawing.ViewportCreateOfSectionHeightPanel.HeightValue1", 0);
			this.height2TextBox.ValueDouble = Parameters.GetDouble(
				"Cmd.Drawing.ViewportCreateOfSectionHeightPanel.HeightValue2", 0);
			// Floor choices live in the document settings while the two lengths use Parameters;
			// the default is an empty string, which matches no floor.
			this.floor1FlatComboBox.SelectedText = this.documentSettings.GetString(
				"Cmd.Drawing.ViewportCreateOfSectionHeightPanel.SelectedFL1",string.Empty);
			this.floor2FlatComboBox.SelectedText = this.documentSettings.GetString(
				"Cmd.Drawing.ViewportCreateOfSectionHeightPanel.SelectedFL2",string.Empty);

			// A negative Selected means the stored name was not found, as on first use with the
			// empty default, so the panel falls back to the floor setting's current floor.
			if (this.floor1FlatComboBox.Selected < 0)
				this.floor1FlatComboBox.SelectedText = this.floorSetting.CurrentFloorName;
			if (this.floor2FlatComboBox.Selected < 0)
				this.floor2FlatComboBox.SelectedText = this.floorSetting.CurrentFloorName;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// パラメータ書き込み
		/// </summary>
		public virtual void UpdateParameters()
		{
			//
			// ドキュメント設定に記録
			//
			Parameters.set_Double("Cmd.Drawing.ViewportCreateOfSectionHeightPanel.HeightValue1",
				this.height1TextBox.ValueDouble);
			Parameters.set_Double("Cmd.Drawing.ViewportCreateOfSectionHeightPanel.HeightValue2",
				this.height2TextBox.ValueDouble);
			// Stores SelectedText, the same property AcquireParameters assigns, so a saved floor
			// name is restored as it was.
			this.documentSettings.set_String(
				"Cmd.Drawing.ViewportCreateOfSectionHeightPanel.SelectedFL1", this.floor1FlatComboBox.SelectedText);
			this.documentSettings.set_String(
				"Cmd.Drawing.ViewportCreateOfSectionHeightPanel.SelectedFL2", this.floor2FlatComboBox.SelectedText);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enter押下によるフォーカスの自動遷移
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Only the two height boxes take part in Enter-key focus moves, both in group 0; the
			// combo boxes are left out.
			list.Add(this.height1TextBox, 0);
			list.Add(this.height2TextBox, 0);
			GC.KeepAlive(this);
		}

		#endregion

		#region イベント
		/// <summary>
		/// Raised by any of the four inputs, with the changed control passed on as sender; read
		/// Height1 or Height2 for the new values.
		/// </summary>
		public event EventHandler HeightChanged;

		public void height1TextBox_TextChanged(object sender, EventArgs e)
		{
			HeightChanged?.Invoke(sender, e);
		}

		public void floor1FlatComboBox_SelectedChanged(object sender, EventArgs e)
		{
			HeightChanged?.Invoke(sender, e);
		}

		public void height2TextBox_TextChanged(object sender, EventArgs e)
		{
			HeightChanged?.Invoke(sender, e);
		}

		public void floor2FlatComboBox_SelectedChanged(object sender, EventArgs e)
		{
			HeightChanged?.Invoke(sender, e);
		}

		#endregion
	}
}
