/*
 * Provides the option panel for a cut-length command: six flat radio buttons choose between
 * standard-length split, length change, join, manual divide, reset and confirm. The constructor
 * picks tooltip wording for the kind of run being edited from CutlengthM.PanelMode and keeps that
 * mode. RadioNo converts between the checked button and an index from 0 to 5. AcquireParameters
 * and UpdateParameters load and save that index under a key whose suffix comes from the mode, so
 * each mode keeps its own last choice. A change on any button is passed on through the
 * RadioChanged event.
 */
using System;
using System.Drawing.Drawing2D;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web.Services;
using System.Web;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Primitives;
using ValleLia.Entities.Facility;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Commands.Parts;
using ValleLia.Commands.Fabricate;
using ValleLia.Commands.DWGdirect;
using ValleLia.Commands.Drawing;
using ValleLia.Commands;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 管板取寸コントロール
	/// </summary>
	public class CutlengthMPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private FlatRadioButton radioButtonCutLength;
		private FlatRadioButton radioButtonSetLength;
		private FlatRadioButton radioButtonJoin;
		private FlatRadioButton radioButtonDivide;
		private FlatRadioButton radioButtonReset;
		private FlatRadioButton radioButtonConfirm;
		/// <summary>
		/// Set at the end of the constructor and read only to pick the parameter-key suffix; the
		/// constructor's own tooltip code uses the argument, not this field.
		/// </summary>
		private CutlengthM.PanelMode mode;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// InitializeComponent has to run before the tooltip calls, because it creates the buttons
		/// that ToolTip.Set receives.
		/// </summary>
		public CutlengthMPanel(CutlengthM.PanelMode mode)
		{
			// この呼び出しはデザイナーで必要です。
			InitializeComponent();
			//  Vol.12↓ DPI設定の為の追加
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			//  Vol.12↑
			// menu
			this.Text = "作図方法";

			// The four branches differ only in the object named in the descriptions; titles and
			// the cut-length description are the same in all of them, and the final else handles
			// every mode not listed, such as plain piping.
			if (mode == CutlengthM.PanelMode.SpiralDuct)
			{
				ValleLia.Application.ToolTip.Set(radioButtonCutLength, "定尺割り",
											   "管材の定尺でルートを割りなおします。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonSetLength, "長さ変更",
											   "スパイラルダクトの長さを変更します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonJoin, "結合",
											   "２本のスパイラルダクトを１本に結合します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonDivide, "手動割り",
											   "指定した長さでスパイラルダクトを分割します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonReset, "リセット",
											   "指定したスパイラルダクトを含む系統の定尺割りをなくします。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonConfirm, "確認",
											   "指定したスパイラルダクトを含む系統の長さを表示します。",
											   2);
			}

			else if (mode == CutlengthM.PanelMode.ElBusDuct)
			{
				ValleLia.Application.ToolTip.Set(radioButtonCutLength, "定尺割り",
											   "管材の定尺でルートを割りなおします。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonSetLength, "長さ変更",
											   "ケーブルラック、バスダクトの長さを変更します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonJoin, "結合",
											   "２本のケーブルラック、バスダクトを１本に結合します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonDivide, "手動割り",
											   "指定した長さでケーブルラック、バスダクトを分割します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonReset, "リセット",
											   "指定したケーブルラック、バスダクトを含む系統の定尺割りをなくします。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonConfirm, "確認",
											   "指定したケーブルラック、バスダクトを含む系統の長さを表示します。",
											   2);
			}

			else if (mode == CutlengthM.PanelMode.Duct)
			{
				ValleLia.Application.ToolTip.Set(radioButtonCutLength, "定尺割り",
											   "管材の定尺でルートを割りなおします。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonSetLength, "長さ変更",
											   "角ダクトの長さを変更します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonJoin, "結合",
											   "２本の角ダクトを１本に結合します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonDivide, "手動割り",
											   "指定した長さで角ダクトを分割します。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonReset, "リセット",
											   "指定した角ダクトを含む系統の定尺割りをなくします。",
											   2);
				ValleLia.Application.ToolTip.Set(radioButtonConfirm, "確認",
											   "指定した角ダクトを含む系統の長さを表示します。",
											   2);
			}

			else
			{
				ValleLia.Application.ToolTip.Set(radioButtonCutLength, "定尺割り",
				                               "管材の定尺でルートを割りなおします。",
				                               2);
				ValleLia.Application.ToolTip.Set(radioButtonSetLength, "長さ変更",
				                               "配管の長さを変更します。",
				                               2);
				ValleLia.Application.ToolTip.Set(radioButtonJoin, "結合",
				                               "２本の配管を１本に結合します。",
				                               2);
				ValleLia.Application.ToolTip.Set(radioButtonDivide, "手動割り",
				                               "指定した長さで配管を分割します。",
				                               2);
				ValleLia.Application.ToolTip.Set(radioButtonReset, "リセット",
				                               "指定した配管を含む系統の定尺割りをなくします。",
				                               2);
				ValleLia.Application.ToolTip.Set(radioButtonConfirm, "確認",
				                               "指定した配管を含む系統の長さを表示します。",
				                               2);
			}
			//====
			this.mode = mode;
		}

		/// <summary> 
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only when disposing is true, that is, on an explicit
			// Dispose and not from a finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナーサポートに必要なメソッドです。このメソッドの内容を 
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CutlengthMPanel));
			this.radioButtonCutLength = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonSetLength = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonJoin = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonDivide = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonReset = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonConfirm = new ValleLia.Forms.Controls.FlatRadioButton();
			this.SuspendLayout();
			// 
			// radioButtonCutLength
			// 
			resources.ApplyResources(this.radioButtonCutLength, "radioButtonCutLength");
			this.radioButtonCutLength.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.CutLength";
			this.radioButtonCutLength.LargeImage = true;
			this.radioButtonCutLength.Name = "radioButtonCutLength";
			this.radioButtonCutLength.ShowImage = true;
			this.radioButtonCutLength.TabStop = true;
			this.radioButtonCutLength.Vertical = true;
			this.radioButtonCutLength.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonSetLength
			// 
			resources.ApplyResources(this.radioButtonSetLength, "radioButtonSetLength");
			this.radioButtonSetLength.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.SetLength";
			this.radioButtonSetLength.LargeImage = true;
			this.radioButtonSetLength.Name = "radioButtonSetLength";
			this.radioButtonSetLength.ShowImage = true;
			this.radioButtonSetLength.TabStop = true;
			this.radioButtonSetLength.Vertical = true;
			this.radioButtonSetLength.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonJoin
			// 
			resources.ApplyResources(this.radioButtonJoin, "radioButtonJoin");
			this.radioButtonJoin.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Join";
			this.radioButtonJoin.LargeImage = true;
			this.radioButtonJoin.Name = "radioButtonJoin";
			this.radioButtonJoin.ShowImage = true;
			this.radioButtonJoin.TabStop = true;
			this.radioButtonJoin.Vertical = true;
			this.radioButtonJoin.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonDivide
			// 
			resources.ApplyResources(this.radioButtonDivide, "radioButtonDivide");
			this.radioButtonDivide.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Divide";
			this.radioButtonDivide.LargeImage = true;
			this.radioButtonDivide.Name = "radioButtonDivide";
			this.radioButtonDivide.ShowImage = true;
			this.radioButtonDivide.TabStop = true;
			this.radioButtonDivide.Vertical = true;
			this.radioButtonDivide.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonReset
			// 
			resources.ApplyResources(this.radioButtonReset, "radioButtonReset");
			this.radioButtonReset.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Reset";
			this.radioButtonReset.LargeImage = true;
			this.radioButtonReset.Name = "radioButtonReset";
			this.radioButtonReset.ShowImage = true;
			this.radioButtonReset.TabStop = true;
			this.radioButtonReset.Vertical = true;
			this.radioButtonReset.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonConfirm
			// 
			resources.ApplyResources(this.radioButtonConfirm, "radioButtonConfirm");
			this.radioButtonConfirm.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Confirm";
			this.radioButtonConfirm.LargeImage = true;
			this.radioButtonConfirm.Name = "radioButtonConfirm";
			this.radioButtonConfirm.ShowImage = true;
			this.radioButtonConfirm.TabStop = true;
			this.radioButtonConfirm.Vertical = true;
			this.radioButtonConfirm.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// CutlengthMPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;    //  Vol.12
			this.Controls.Add(this.radioButtonConfirm);
			this.Controls.Add(this.radioButtonReset);
			this.Controls.Add(this.radioButtonDivide);
			this.Controls.Add(this.radioButtonJoin);
			this.Controls.Add(this.radioButtonSetLength);
			this.Controls.Add(this.radioButtonCutLength);
			this.Name = "CutlengthMPanel";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// 選択されているラジオボタンの番号。
		/// </summary>
		public int RadioNo
		{
			// Values 0 to 4 check a specific button, and any other value falls through to Confirm.
			// For example, a stored 7 or -1 both select Confirm, so a bad saved value never leaves
			// the panel without a selection.
			set
			{
				if (value == 0)
				{
					this.radioButtonCutLength.Checked = true;
				}
				else if (value == 1)
				{
					this.radioButtonSetLength.Checked = true;
				}
				else if (value == 2)
				{
					this.radioButtonJoin.Checked = true;
				}
				else if (value == 3)
				{
					this.radioButtonDivide.Checked = true;
				}
				else if (value == 4)
				{
					this.radioButtonReset.Checked = true;
				}
				else
				{
					this.radioButtonConfirm.Checked = true;
				}
			}
			// Buttons are tested in a fixed order, and 5 is returned whenever none of the first
			// five is checked. As a result, a panel with nothing checked reads as Confirm, and
			// setting 5 then reading gives 5 back.
			get
			{
				if (this.radioButtonCutLength.Checked)
				{
					return 0;
				}
				else if (this.radioButtonSetLength.Checked)
				{
					return 1;
				}
				else if (this.radioButtonJoin.Checked)
				{
					return 2;
				}
				else if (this.radioButtonDivide.Checked)
				{
					return 3;
				}
				else if (this.radioButtonReset.Checked)
				{
					return 4;
				}
				else
				{
					return 5;
				}
			}
		}

		#region イベント処理
		public event EventHandler RadioChanged;
		private void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// The sender passed on is the button that changed, not this panel, so subscribers can
			// tell which option was touched. The null-conditional call does nothing when there is
			// no subscriber.
			RadioChanged?.Invoke(sender, e);
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 定尺取りモードであるか返します。
		/// </summary>
		public bool IsCutLengthMode()
		{
			// These mode checks read Checked directly and match RadioNo except when no button is
			// checked. In that case RadioNo reports 5 while IsConfirmMode returns false.
			return this.radioButtonCutLength.Checked;
		}

		/// <summary>
		/// 寸法変更モードであるか返します。
		/// </summary>
		public bool IsSetLengthMode()
		{
			return this.radioButtonSetLength.Checked;
		}

		/// <summary>
		/// 結合モードであるか返します。
		/// </summary>
		public bool IsJoinMode()
		{
			return this.radioButtonJoin.Checked;
		}

		/// <summary>
		/// 分割モードであるか返します。
		/// </summary>
		public bool IsDivideMode()
		{
			return this.radioButtonDivide.Checked;
		}

		/// <summary>
		/// リセットモードであるか返します。
		/// </summary>
		public bool IsResetMode()
		{
			return this.radioButtonReset.Checked;
		}

		/// <summary>
		/// 確認モードであるか返します。
		/// </summary>
		public bool IsConfirmMode()
		{
			return this.radioButtonConfirm.Checked;
		}

		/// <summary>
		/// パラメータを取得し、コントロールに設定する。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string panelName = "";

			// パネル名の決定
			switch (this.mode)
			{
				case CutlengthM.PanelMode.SpiralDuct:
					panelName = ".Duct";
					break;
				case CutlengthM.PanelMode.ElBusDuct:
					panelName = ".ElBusDuct";
					break;
				case CutlengthM.PanelMode.Duct:
					panelName = ".RectDuct";
					break;
				default:
					break;
			}

			// 取得
			this.RadioNo = Parameters.GetInt32("CmdPanel.General.CutlengthMPanel.RadioNo" + panelName, 0);
		}

		/// <summary>
		/// コントロールの現在値をパラメータに書き込む。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string panelName = "";

			// パネル名の取得
			switch (this.mode)
			{
				case CutlengthM.PanelMode.SpiralDuct:
					panelName = ".Duct";
					break;
				case CutlengthM.PanelMode.ElBusDuct:
					panelName = ".ElBusDuct";
					break;
				case CutlengthM.PanelMode.Duct:
					panelName = ".RectDuct";
					break;
				default:
					break;
			}

			// RadioNo is written, so a panel with nothing checked is stored as 5 and comes back as
			// Confirm on the next load.
			Parameters.set_Int32("CmdPanel.General.CutlengthMPanel.RadioNo" + panelName, this.RadioNo);
		}
		#endregion
	}
}
