/*
 * A settings page that loads, shows and saves the layout of a cell-list drawing. ImportSettings
 * reads each column's check state, unit and width, along with row height, font family and font
 * size, from the database settings. It builds the Columns list and then calls CreatePanel, which
 * hosts a CellListCreateSettingPanel inside panel1 seeded with those values. ExportSettings reads
 * the edited values back from that hosted panel and writes them to the same keys, so
 * ImportSettings must run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using Forms = System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	public class CellListDrawingInitialPanel : UserControl, ILocalSettingsPanel
	{
		private Panel panel1;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		/// <summary>
		/// Dispose releases this container only when it is non-null; InitializeComponent here never
		/// assigns it.
		/// </summary>
		private Container components = null;
		private ILocalSettingsDialog parentDialog = null;
		private CellListCreateSettingPanel panel = null;
		/// <summary>
		/// These defaults match the fallbacks ImportSettings passes for missing keys: 5, the same
		/// font family name, and 4.
		/// </summary>
		private double rowHeight = 5;
		private string familyName = "HGPｺﾞｼｯｸM";
		private double fontSize = 4;
		public List<ColumnFormatSetting> Columns;
		#region ' コンストラクタ・デストラクタ

		public CellListDrawingInitialPanel()
		{
			//この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region " コンポーネント デザイナで生成されたコード "

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellListDrawingInitialPanel));
            this.panel1 = new System.Windows.Forms.Panel();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "CellListCreateSettingPanel";
            // 
            // CellListDrawingInitialPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.panel1);
            this.Name = "CellListDrawingInitialPanel";
            this.ResumeLayout(false);

		}
		#endregion
		public double RowHeight { get { return rowHeight; } set { rowHeight = value; } }
		public string FamilyName { get { return familyName; } set { familyName = value; } }
		public double FontSize { get { return fontSize; } set { fontSize = value; } }

		#region ' ILocalSettingsPanel メンバ

		public virtual void ImportSettings(ValleLia.Application.LocalSettingsData data)
		{
			this.Columns = new List<ColumnFormatSetting>();
			string[] titles= ColumnFormatSetting.GetTitles();
			for (int i= 0; i<titles.Length;i++)
			{
				ColumnFormatSetting c = new ColumnFormatSetting();
				c.Title = titles[i];
				// Each key ends with the column's position in the GetTitles order, so the third
				// title reads "...Check.2". A missing check key defaults to true.
				c.Checked = data.DatabaseSettings.GetBoolean("CmdPanel.Drawing.CellListCreatePanel2.Check." + i, true);
				string u = data.DatabaseSettings.GetString("CmdPanel.Drawing.CellListCreatePanel2.Unit." + i, c.DefaultUnit);
				c.Unit = u;
				// A null or empty unit skips the text replacement, but ConvertUnit10000005 still
				// runs on it.
				if (!String.IsNullOrEmpty(u))
				{
					// Stored units containing "少数" are rewritten to "小数" before conversion.
					c.Unit = c.Unit.Replace("少数", "小数");
				}
				c.ConvertUnit10000005();
				// A missing width falls back to the column's own DefaultWidth.
				c.Width = data.DatabaseSettings.GetDouble("CmdPanel.Drawing.CellListCreatePanel2.Width." + i, c.DefaultWidth);
				this.Columns.Add(c);
			}

			this.RowHeight = data.DatabaseSettings.GetDouble("CmdPanel.Drawing.CellListCreatePanel2.RowHeight", 5);
			this.FamilyName = data.DatabaseSettings.GetString("CmdPanel.Drawing.CellListCreatePanel2.FamilyName", "HGPｺﾞｼｯｸM");
			this.FontSize = data.DatabaseSettings.GetDouble("CmdPanel.Drawing.CellListCreatePanel2.FontSize", 4);
			// 初期化
			CreatePanel();
		}

		public virtual void ExportSettings(ValleLia.Application.LocalSettingsData data, LocalSettingsStatus status)
		{
			// The hosted panel's values overwrite this control's Columns and fonts before anything
			// is written.
			this.Columns = panel.GetColumns();
			this.RowHeight = panel.RowHeight;
			this.FamilyName = panel.FamilyName;
			this.FontSize = panel.FontSize;
			// The keys use the same index scheme as ImportSettings, so a column's position must
			// stay stable between saving and loading.
			for (int i = 0; i < this.Columns.Count; i++)
			{
				bool check = this.Columns[i].Checked;
				data.DatabaseSettings.SetBoolean("CmdPanel.Drawing.CellListCreatePanel2.Check." + i, check);
				string unit = this.Columns[i].Unit;
				data.DatabaseSettings.SetString("CmdPanel.Drawing.CellListCreatePanel2.Unit." + i, unit);
				double width = this.Columns[i].Width;
				data.DatabaseSettings.SetDouble("CmdPanel.Drawing.CellListCreatePanel2.Width." + i, width);
			}
			data.DatabaseSettings.SetDouble("CmdPanel.Drawing.CellListCreatePanel2.RowHeight", this.RowHeight);
			data.DatabaseSettings.SetString("CmdPanel.Drawing.CellListCreatePanel2.FamilyName", this.FamilyName);
			data.DatabaseSettings.SetDouble("CmdPanel.Drawing.CellListCreatePanel2.FontSize", this.FontSize);

		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			// Keeps the owning dialog; no other shown method reads it.
			parentDialog = dialog;
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion
		#region " データ転送ビューの作成 "
		/// <summary>データ転送ビューの作成</summary>
		private void CreatePanel()
		{
			const string KEYNAME = "Commands.Drawing.CellListCreateSettingPanel";

			// 既存のパネルを一回削除する	
			this.panel1.Controls.RemoveByKey(KEYNAME);

			try
			{
				// The hosted panel receives the Columns list built in ImportSettings.
				panel = new CellListCreateSettingPanel(Columns);
				if (panel != null)
				{
		panel.RowHeight =RowHeight;
	panel.FamilyName= FamilyName;
		panel.FontSize =FontSize;
		panel.Name = KEYNAME;
		panel.Dock = DockStyle.Fill;
		panel.AutoScroll = true;
		panel.Visible = true;
		this.panel1.Controls.Add(panel);
				}
			}
			catch (Exception e)
			{
				string panel_name = "Commands.Drawing.CellListCreateSettingPanel";
				ValleLia.Application.MessageBox.Show(string.Format("ページパネル{0}の作成ができませんでした。\n（{1}）", panel_name, e.Message));
				// When creation fails, the user sees the exception message and panel is left null.
				panel = null;
			}
		}

		#endregion
	}
}
