using System;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The drop-down that sets a design symbol's size ratios by drawing scale, opened from the
	/// symbol ratio button of the parts tree and the design symbol control. It shows the panel of
	/// SymbolRatioByViewScalePanel.Create: one size for all, or width and height apart. The ratios
	/// are read back when it closes (DropDownClosed).
	/// </summary>
	public class DesignSymbolRatioSettingDropDown : System.Windows.Forms.Form
	{
		private readonly ISymbolRatioByViewScalePanel panel;

		/// <summary>Width and height sized apart.</summary>
		public DesignSymbolRatioSettingDropDown(SymbolRatioByViewScale symbolRatioByViewScaleW, SymbolRatioByViewScale symbolRatioByViewScaleH, double symbolSizeW, double symbolSizeH)
		{
			this.panel = SymbolRatioByViewScalePanel.Create(false, symbolSizeW, symbolSizeH);
			if (symbolRatioByViewScaleW != null)
				this.panel.SymbolRatioByViewScaleW = symbolRatioByViewScaleW;
			if (symbolRatioByViewScaleH != null)
				this.panel.SymbolRatioByViewScaleH = symbolRatioByViewScaleH;
			InitializeForm();
		}

		/// <summary>One size for all.</summary>
		public DesignSymbolRatioSettingDropDown(SymbolRatioByViewScale symbolRatioByViewScale, double symbolSize)
		{
			this.panel = SymbolRatioByViewScalePanel.Create(false, symbolSize);
			if (symbolRatioByViewScale != null)
				this.panel.SymbolRatioByViewScale = symbolRatioByViewScale;
			InitializeForm();
		}

		private void InitializeForm()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Name = "DesignSymbolRatioSettingDropDown";
			DpiHelper.SetupDefaultFont(this);
			UserControl view = this.panel as UserControl;
			if (view != null)
			{
				view.Location = new System.Drawing.Point(0, 0);
				this.Controls.Add(view);
				this.ClientSize = view.Size;
			}
			this.ResumeLayout(false);
		}

		public SymbolRatioByViewScale GetSymbolRatioByViewScale()
		{
			return this.panel.SymbolRatioByViewScale;
		}

		public SymbolRatioByViewScale GetSymbolRatioByViewScaleW()
		{
			return this.panel.SymbolRatioByViewScaleW;
		}

		public SymbolRatioByViewScale GetSymbolRatioByViewScaleH()
		{
			return this.panel.SymbolRatioByViewScaleH;
		}

		/// <summary> ドロップダウンが閉じられた直後に発生します。</summary>
		public event System.EventHandler DropDownClosed;

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			FormManager.AddDropDown(this);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			FormManager.Remove(this);
			if (DropDownClosed != null)
				DropDownClosed(this, e);
		}

		/// <summary>Escape closes the drop-down.</summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
