using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線図面要素作成の設定パネル。
	/// </summary>
	public class WiringCreateDetailDrawingInitialPanel : UserControl, ILocalSettingsPanel
	{
		#region コンストラクター
		public WiringCreateDetailDrawingInitialPanel()
		{
			/// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);


			/// 角度のコンボボックスへの入力値を追加
			angleValueBox.Items.Add("30");
			angleValueBox.Items.Add("45");
			angleValueBox.Items.Add("60");
			angleValueBox.Items.Add("75");
			angleValueBox.Items.Add("90");

			/// 寸法のコンボボックスへの入力値を追加
			distanceValueBox.Items.Add("5");
			distanceValueBox.Items.Add("10");
			distanceValueBox.Items.Add("15");

			/// 半径のコンボボックスへの入力値を追加
			radiusValueBox.Items.Add("0");
			radiusValueBox.Items.Add("1");
			radiusValueBox.Items.Add("2");
			radiusValueBox.Items.Add("3");
			radiusValueBox.Items.Add("4");
			radiusValueBox.Items.Add("5");
			GC.KeepAlive(this);
		}
		#endregion

		#region コンポーネントの初期化

		/// <summary>
		/// このクラスのインスタンス用の基になるメモリから必要なメソッドとリソースを呼び出す Dispose メソッドをオーバーライドします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designerで必要なメソッド
		/// <summary>
		/// 配線図面要素作成の設定パネルのデザイナで必要な初期化メソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new(typeof(WiringCreateDetailDrawingInitialPanel));
			this.angleCheckBox = new System.Windows.Forms.CheckBox();
			this.angleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.distanceValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.radiusValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// angleCheckBox
			// 
			resources.ApplyResources(this.angleCheckBox, "angleCheckBox");
			this.angleCheckBox.Name = "angleCheckBox";
			this.angleCheckBox.UseVisualStyleBackColor = true;
			this.angleCheckBox.CheckedChanged += new System.EventHandler(this.AngleCheckBox_CheckedChanged);
			// 
			// angleValueBox
			// 
			resources.ApplyResources(this.angleValueBox, "angleValueBox");
			this.angleValueBox.Name = "angleValueBox";
			this.angleValueBox.Style = Forms.Controls.ValueBoxStyle.DropDownList;
			this.angleValueBox.ValueType = Forms.Controls.ValueType.PositiveNumber;
			// 
			// distanceValueBox
			// 
			resources.ApplyResources(this.distanceValueBox, "distanceValueBox");
			this.distanceValueBox.Name = "distanceValueBox";
			this.distanceValueBox.Style = Forms.Controls.ValueBoxStyle.DropDownList;
			this.distanceValueBox.ValueType =Forms.Controls.ValueType.PositiveNumber;
			this.distanceValueBox.ValueChanged += new System.EventHandler(this.DistanceValueBox_ValueChanged);
			// 
			// radiusValueBox
			// 
			resources.ApplyResources(this.radiusValueBox, "radiusValueBox");
			this.radiusValueBox.Name = "radiusValueBox";
			this.radiusValueBox.Style = Forms.Controls.ValueBoxStyle.DropDownList;
			this.radiusValueBox.ValueType = Forms.Controls.ValueType.PositiveNumber;
			this.radiusValueBox.ValueChanged += new System.EventHandler(this.RadiusValueBox_ValueChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.distanceValueBox);
			this.groupBox1.Controls.Add(this.radiusValueBox);
			this.groupBox1.Controls.Add(this.angleCheckBox);
			this.groupBox1.Controls.Add(this.angleValueBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// WiringCreateDetailDrawingInitialPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Name = "WiringCreateDetailDrawingInitialPanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
		#region ILocalSettingsPanelインターフェイス実装

		/// <summary>
		/// この設定パネルにて必要とするデータのインポート処理を行います。
		/// </summary>
		/// <param name="data">ローカル設定データ。</param>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			angleCheckBox.Checked = data.DatabaseSettings.GetBoolean("CmdPanel.Electric.WiringPanel.IsAngle", false);
			angleValueBox.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Electric.WiringPanel.Angle", 45.0);
			distanceValueBox.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Electric.WiringPanel.Distance", 10.0);
			radiusValueBox.ValueDouble = data.DatabaseSettings.GetDouble("CmdPanel.Electric.WiringPanel.BendRadius", 3.0);
			angleValueBox.Enabled = angleCheckBox.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// この設定パネルにて必要とするデータのエクスポート処理を行います。
		/// </summary>
		/// <param name="data">ローカル設定データ。</param>
		/// <param name="status">ローカル設定状態。</param>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.DatabaseSettings.set_Boolean("CmdPanel.Electric.WiringPanel.IsAngle", angleCheckBox.Checked);
			data.DatabaseSettings.set_Double("CmdPanel.Electric.WiringPanel.Angle", angleValueBox.ValueDouble);
			data.DatabaseSettings.set_Double("CmdPanel.Electric.WiringPanel.Distance", distanceValueBox.ValueDouble);
			data.DatabaseSettings.set_Double("CmdPanel.Electric.WiringPanel.BendRadius", radiusValueBox.ValueDouble);
			GC.KeepAlive(this);
		}

		private ILocalSettingsDialog parentDialog;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.CheckBox angleCheckBox;
		private ValleLia.Forms.Controls.ValueBox angleValueBox;
		private ValleLia.Forms.Controls.ValueBox distanceValueBox;
		private ValleLia.Forms.Controls.ValueBox radiusValueBox;
		private System.Windows.Forms.GroupBox groupBox1;

		/// <summary>
		/// この設定パネルの表示に必要な情報の更新を行います。
		/// </summary>
		/// <param name="dialog">設定ダイアログ。</param>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			parentDialog = dialog;
		}

		/// <summary>
		/// パネルへのアクションメッセージを受け取ります。
		/// </summary>
		/// <param name="args">アクションメッセージ受信時のイベント引数。</param>
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion
		#region イベントハンドラ
		
		/// <summary>
		/// 角度チェックボックス値が変更された場合に角度入力欄の有効状態を更新します。
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AngleCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			angleValueBox.Enabled = angleCheckBox.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 寸法変更中に値をダイアログに反映します。
		/// <remarks>ダイアログ上に直接入力した数値に対応するため</remarks>
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void DistanceValueBox_ValueChanged(object sender, EventArgs e)
		{
			if (0 > distanceValueBox.ValueDouble)
			{
				distanceValueBox.ValueDouble = 0;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 曲げ半径変更中に値をダイアログに反映します。
		/// <remarks>ダイアログ上に直接入力した数値に対応するため</remarks>
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void RadiusValueBox_ValueChanged(object sender, EventArgs e)
		{
			if (0 > radiusValueBox.ValueDouble)
			{
				radiusValueBox.ValueDouble = 0;
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
