/*
 * A Windows Forms panel with one settings button for system diagram drawing, which also holds the
 * outside, text and grid settings that the drawing reads. ShowDialog opens SystemDiagramCreateDlg,
 * passes in the current settings through its Set methods, and reads values back and raises
 * CloseDialogEvent only on OK. Floor helpers read outSideSetting.FloorSetting and return an empty
 * name, zero or None for an out-of-range index. The ReviseUp-based properties round margins to the
 * grid's paper pitch.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;

namespace ValleLia.Commands.General
{
	public class SystemDiagramCreatePanel : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// 階層のグループ
        /// </summary>
        public enum FloorGroupList {
            /// <summary>
            /// Groups that GetFloorGroup derives from a floor's width class.
            /// </summary>
            Normal = 0,
            Shaft = 1,
            Top = 2
        }

        /// <summary>
        /// Width class of each floor; None is also the answer for an out-of-range index.
        /// </summary>
        public enum FloorWidthClassList {
            None = 0,
            Full = 1,
            Per75 = 2,
            Per50 = 3,
            Per25 = 4,
            Shaft = 5
        }

        private FlatButton buttonSetting;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

	    private Widths widths;					// 表示ダイヤグラム幅の拡大倍率 
	    private short  layerWidth;				// 図面に設定されているレイヤの線幅
        private SystemDiagramOutSideSetting outSideSetting;
	    private SystemDiagramTextSetting textSetting;
	    private SystemDiagramGridSetting gridSetting;
        private SettingsProvider settings;

        /// <summary>
        /// 縦断図レイアウト用階層リスト
        /// </summary>
        public List<SystemDiagramColumnFormatSetting> DrawingFloorSetting;// 図面に設置されている階層

        /// <summary>
        /// Starts with empty settings and an empty floor list; Widths, LayerWidth and
        /// DrawingFloorSetting are handed to the dialog as they stand when ShowDialog runs.
        /// </summary>
        public SystemDiagramCreatePanel() {
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();
		    DpiHelper.SetupDefaultFont(this);
            this.Text = "作図方法";

            // 作図関連設定
            this.outSideSetting = new ValleLia.Commands.General.SystemDiagramOutSideSetting();
            this.textSetting = new ValleLia.Commands.General.SystemDiagramTextSetting();
            this.gridSetting = new ValleLia.Commands.General.SystemDiagramGridSetting();
            this.DrawingFloorSetting = new  List<SystemDiagramColumnFormatSetting >() ;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemDiagramCreatePanel));
            this.buttonSetting = new FlatButton();
            this.SuspendLayout();
            // 
            // buttonSetting
            // 
            resources.ApplyResources(this.buttonSetting, "buttonSetting");
            this.buttonSetting.ButtonImageKey = "Cmd.General.SystemDiagramCreate";
            this.buttonSetting.DropDownButton = true;
            this.buttonSetting.FlatStyle = false;
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.ShowImage = true;
            this.buttonSetting.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonSetting.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.buttonSetting.Click += new System.EventHandler(this.ButtonOptionSetting_Click);
            // 
            // SystemDiagramCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonSetting);
            this.Name = "SystemDiagramCreatePanel";
            this.ResumeLayout(false);

		}
		#endregion

		// 図面の情報等を引き渡す関数ーーーーーーーーーーーーーーーー
        public event EventHandler ShowDialogEvent;

        /// <summary>
        /// The null check allows raising the event when nothing is subscribed.
        /// </summary>
        protected void raise_ShowDialogEvent(System.Object value0, System.EventArgs value1) {
            if (this.ShowDialogEvent != null) {
                this.ShowDialogEvent(value0, value1);
            }
        }

        public event EventHandler CloseDialogEvent;

        protected void raise_CloseDialogEvent(System.Object value0, System.EventArgs value1) {
            if (this.CloseDialogEvent != null) {
                this.CloseDialogEvent(value0, value1);
            }
        }

        /// <summary>
        /// These getters return the panel's own setting objects, which ShowDialog passes to the
        /// dialog's Get methods on OK.
        /// </summary>
        public SystemDiagramOutSideSetting OutSideSetting {
            get { return outSideSetting; }
        }

        public SystemDiagramTextSetting TextSetting {
            get { return textSetting; }
        }

        public SystemDiagramGridSetting GridSetting {
            get { return gridSetting; }
        }

        /// <summary>
        /// Write-only; stored only to be handed to the dialog in ShowDialog.
        /// </summary>
        public Widths Widths {
            set { widths = value; }
        }	
                
        public short LayerWidth {
            set { layerWidth = value; }
        }

        /// <summary>
        /// An out-of-range index gives an empty name instead of throwing.
        /// </summary>
        public string get_FloorName(int index) {
            if (index < outSideSetting.FloorSetting.Count && index >= 0) {
                return outSideSetting.FloorSetting[index].FloorName;
            } else {
                return "";
            }
        }

        /// <summary>
        /// Uses the same bounds as get_FloorName, checked through FloorCount; an out-of-range index
        /// gives 0.
        /// </summary>
        public double get_FloorHeight(int index) {
            if (index < this.FloorCount && index >= 0) {
                return outSideSetting.FloorSetting[index].FloorHeight;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// The indexer is exposed under the name FloorWidthClass; an out-of-range index returns
        /// None, which GetFloorGroup maps to Top.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("FloorWidthClass")]
        public FloorWidthClassList this[int index] {
            get {
                if (index < outSideSetting.FloorSetting.Count && index >= 0) {
                    return outSideSetting.FloorSetting[index].FloorWidthClass;
                } else {
                    return FloorWidthClassList.None;
                }
            }
        }

        public int FloorCount {
            get {
                return outSideSetting.FloorSetting.Count;
            }
        }

        /// <summary>
        /// Sum of all floor heights, or 0 with no floors; for example heights 3.5, 4.0 and 3.0 give
        /// 10.5.
        /// </summary>
        public double FloorTotalHeight {
            get {
                double height = 0;

                for (int i = 0; i < this.FloorCount; i++) {
                    height += outSideSetting.FloorSetting[i].FloorHeight;
                }

                return height;
            }
        }

        public List<SystemDiagramColumnFormatSetting> FloorSetting {
            set {
                // Existing floors are cleared, and each given entry is copied field by field into
                // a new object, so later changes to the caller's entries do not reach this panel.
                outSideSetting.FloorSetting.Clear();

                for (int i = 0; i < value.Count; ++i) {
                    SystemDiagramColumnFormatSetting sca = new SystemDiagramColumnFormatSetting();
                    sca.FloorName = value[i].FloorName;
                    sca.FloorHeight = value[i].FloorHeight;
                    sca.FloorWidthClass = value[i].FloorWidthClass;
                    outSideSetting.FloorSetting.Add(sca);
                }
            }
        }

        //天井の上面余裕を用紙縮率の倍数に変換する
        //使い方: CeilingAboveMinReviseUp() - grid.CeilingAboveMin()
        public double CeilingAboveMinReviseUp {
            get {
                // Rounded through ReviseUp with the grid's PaperPitch; a zero margin or a zero
                // pitch is returned unchanged.
                return ReviseUp(outSideSetting.CeilingAboveMin, gridSetting.PaperPitch);
            }
        }

        //昇降路幅の倍数に変換する
        //使い方: ShaftWidthReviseUp() - grid.ShaftWidth()
        public double ShaftWidthReviseUp {
            get {
                return ReviseUp(outSideSetting.ShaftWidth, gridSetting.PaperPitch);
            }
        }

        /// <summary>
        /// Full, Per75, Per50 and Per25 map to Normal and Shaft maps to Shaft; None, out-of-range
        /// indexes and unknown values map to Top, so index -1 gives None and therefore Top.
        /// </summary>
        public FloorGroupList GetFloorGroup(int index) {
            FloorWidthClassList widthClass;
            if (index < this.FloorCount && index >= 0) {
                widthClass = outSideSetting.FloorSetting[index].FloorWidthClass;
            } else {
                widthClass = FloorWidthClassList.None;
            }

            switch (widthClass) {
                case FloorWidthClassList.None:
                    return FloorGroupList.Top;
                case FloorWidthClassList.Full:
                case FloorWidthClassList.Per75:
                case FloorWidthClassList.Per50:
                case FloorWidthClassList.Per25:
                    return FloorGroupList.Normal;
                case FloorWidthClassList.Shaft:
                    return FloorGroupList.Shaft;
                default:
                    return FloorGroupList.Top;
            }
        }


        /// <summary>
        /// Returns true only when the dialog closes with OK; ShowDialogEvent is raised before the
        /// dialog is built, even if the user then cancels.
        /// </summary>
        public bool ShowDialog(bool isAcquireParameters, SettingsProvider settings) {

            bool bOK = false;
            this.raise_ShowDialogEvent(this, null);

            ValleLia.Commands.General.SystemDiagramCreateDlg dlg;
            dlg = new ValleLia.Commands.General.SystemDiagramCreateDlg(settings);

            dlg.Widths = widths;
            dlg.LayerWidth = layerWidth;
            dlg.DrawingFloorSetting = this.DrawingFloorSetting;

            dlg.SetSystemDiagramOutSideSetting(outSideSetting);
            dlg.SetSystemDiagramTextSetting(textSetting);
            dlg.SetSystemDiagramGridSetting(gridSetting);
            // With isAcquireParameters true, the dialog loads its parameters before opening; the
            // settings button passes false.
            if (isAcquireParameters == true) dlg.AcquireParameters();	// 図面から縦断図の設定を取り込む

            if (ModalDialog.Show(dlg) == DialogResult.OK) {
                // The dialog's values are read back into the three settings objects only on OK.
                dlg.GetSystemDiagramOutSideSetting(outSideSetting);
                dlg.GetSystemDiagramTextSetting(textSetting);
                dlg.GetSystemDiagramGridSetting(gridSetting);
                this.raise_CloseDialogEvent(this, null);

                bOK = true;
            }
            
            // Kept for the settings button, which reopens the dialog with the provider from the
            // last ShowDialog call.
            this.settings = settings;

            return bOK;
        }

        /// <summary>
        /// value に pitch の倍数にする　端数があった場合、１倍数上げる
        /// </summary>
        /// <param name="value">丸めるもの</param>
        /// <param name="pitch">基準が></param>
        /// <returns></returns>
        public static double ReviseUp(double value, double pitch) {
            // A zero value or zero pitch is returned as is; otherwise Calc.Revise rounds to the
            // pitch, and a result of 0 is raised to one pitch, so a nonzero value never ends as 0.
            if (value != 0 && pitch != 0) {
                value = Calc.Revise(value, pitch);
                if (value == 0) value += pitch;
            }
            return value;
        }

        /// <summary>
        /// 作図設定をクリックしたときのイベント 
        /// </summary>
        private void ButtonOptionSetting_Click(object sender, EventArgs e) {
            this.ShowDialog(false, this.settings);
        }
    }

    /// <summary>
    /// Plain data for one floor: name, height and width class; the FloorSetting setter copies these
    /// three fields.
    /// </summary>
    public class SystemDiagramColumnFormatSetting {//縦断図用当該図面の得階層リスト
        public string FloorName;
        public double FloorHeight;
        public SystemDiagramCreatePanel.FloorWidthClassList FloorWidthClass;
    }
}
