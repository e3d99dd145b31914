/*
 * Provides a local settings panel with one numeric input for water density. ImportSettings loads
 * it from data.LocalSettings under FluidWeightSettings.WaterDensity, and ExportSettings writes the
 * box's value back under the same key. UpdatePanel and OnActionMessage do nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms;
using System.Drawing.Drawing2D;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 流体重量の設定画面
	/// </summary>
    public class OptionFluidWeightSettingPanel : System.Windows.Forms.UserControl,ILocalSettingsPanel
	{
		#region //コンストラクタ /デストラクタ
		
		public OptionFluidWeightSettingPanel()
		{
		    InitializeComponent();

		    // デフォルトフォント設定
            Application.DpiHelper.SetupDefaultFont(this);
            
            // パネルの名称
            Text = "流体重量";
		}
		#endregion

		#region //破棄処理

		/// <summary>
		/// Releases the designer container, then lets the base class dispose the child controls.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing ) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows フォーム デザイナて生成されたコード 

        /// <summary>
        /// この部分を修正しないでください
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFluidWeightSettingPanel));
			this.waterDensityComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// waterDensityComboBox
			// 
			resources.ApplyResources(this.waterDensityComboBox, "waterDensityComboBox");
			this.waterDensityComboBox.Name = "waterDensityComboBox";
			this.waterDensityComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
			// 
			// OptionFluidWeightSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.waterDensityComboBox);
			this.Name = "OptionFluidWeightSettingPanel";
			this.ResumeLayout(false);

		}
		#endregion
		
        #region //メンバー変数
        /// <summary>
        /// A ValueBox set to numeric input in InitializeComponent; its ValueDouble is the density
        /// read and written by the import and export methods.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox waterDensityComboBox;
        private System.ComponentModel.Container components = null;
        #endregion

        #region //ILocalSettingsPanelインターフェース実装
        /// <summary>
        /// 設定インポート
        /// </summary>
        /// <param name="data">データ</param>
        /// <remarks>この関数を継承したクラスで、ローカル設定からデータを取り込みます</remarks>
        public virtual void ImportSettings( LocalSettingsData data )
        {
            // 0.00 is the fallback passed to GetDouble for an unset key.
            waterDensityComboBox.ValueDouble = data.LocalSettings.GetDouble("FluidWeightSettings.WaterDensity" , 0.00 ) ;
        }

        /// <summary>
        /// 設定エクスポート
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="status">ローカル設定状態</param>
        /// <remarks>この関数を継承したクラスで、ローカル設定にデータを書き込みます</remarks>
        public virtual void ExportSettings( LocalSettingsData data , LocalSettingsStatus status )
        {
            // Writes the current box value every time, under the key ImportSettings reads; the
            // status argument is left unchanged.
            data.LocalSettings.set_Double("FluidWeightSettings.WaterDensity" , waterDensityComboBox.ValueDouble ) ;
        }

        /// <summary>
        /// パネル更新
        /// </summary>
        /// <param name="dialog">設定ダイアログ</param>
        /// <remarks>この関数を継承したクラスで、ダイアログ表示中のパネル内容を更新する場合に記述して下さい</remarks>
        public virtual void UpdatePanel( ILocalSettingsDialog dialog )
        {
        }

        /// <summary>
        /// ユーザー対話
        /// </summary>
        /// <param name="args">引数</param>
        /// <remarks>ダイアログのイベント操作を検出したい場合は、この関数を継承して処理を実装して下さい</remarks>
        public virtual void OnActionMessage( LocalSettingsPanelActionMessageArgs args )
        {
        }
        #endregion
    }
}
