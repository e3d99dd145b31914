/*
 * Shows three radio buttons for the Placement, Replacement and SelectRefrigerant modes and a start
 * button. FunctionType reads the mode from the buttons and writes it back to them. Each
 * CheckedChanged handler clears the other two buttons when its own mode becomes current, then
 * raises FunctionCheckChanged. A start click is passed on as ButtonStartClick. AcquireParameters
 * and UpdateParameters load and save the mode under one shared Parameters key.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	public partial class DradaVanImportPanel : UserControl, ICommandChildPanel
	{
		public enum Function { Placement, Replacement, SelectRefrigerant }

		public DradaVanImportPanel()
		{
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				Text = "DRADAVAN";
			}
			catch
			{
				// If setup fails, the controls built so far are disposed before the exception is
				// rethrown.
				Dispose(true);
				throw;
			}
		}

		public Function FunctionType
		{
			get
			{
				// Replacement is checked first and Placement is the fallback, so one mode is
				// returned even when no button, or more than one, is checked.
				if (radioButtonReplacement.Checked)
					return Function.Replacement;
				if (radioButtonRefrigerant.Checked)
					return Function.SelectRefrigerant;
				return Function.Placement;
			}

			set
			{
				if (value == Function.Replacement)
				{
					radioButtonPlacement.Checked = false;
					radioButtonReplacement.Checked = true;
					radioButtonRefrigerant.Checked = false;
				}
				else if (value == Function.SelectRefrigerant)
				{
					radioButtonPlacement.Checked = false;
					radioButtonReplacement.Checked = false;
					radioButtonRefrigerant.Checked = true;
				}
				else // Placement
				{
					radioButtonPlacement.Checked = true;
					radioButtonReplacement.Checked = false;
					radioButtonRefrigerant.Checked = false;
				}
			}
		}

		public event EventHandler ButtonStartClick;
		public event EventHandler FunctionCheckChanged;

		#region ICommandChildPanel の実装

		// 実行前にパラメータを初期化しておく.
		public virtual void AcquireParameters()
		{
			string PartsSelectPanel_FunctionType = "CmdPanel.Parts.DradaVanImportPanel.FunctionType";
			// Placement is passed as the default. Going through the setter updates the buttons,
			// which fires their CheckedChanged handlers.
			FunctionType = Parameters.GetEnum(PartsSelectPanel_FunctionType, DradaVanImportPanel.Function.Placement);
		}

		// 実行後にパラメータを更新しておく.
		public virtual void UpdateParameters()
		{
			string PartsSelectPanel_FunctionType = "CmdPanel.Parts.DradaVanImportPanel.FunctionType";
			Parameters.SetValue(PartsSelectPanel_FunctionType, this.FunctionType);
		}

		#endregion ICommandChildPanel の実装

		private void ButtonStart_ButtonClick(object sender, EventArgs e)
		{
			ButtonStartClick?.Invoke(this, e);
		}

		private void RadioButtonPlacement_CheckedChanged(object sender, EventArgs e)
		{
			// This runs when the button is checked and when it is unchecked, and listeners are
			// notified both times, so one click can raise FunctionCheckChanged more than once.
			if (FunctionType == Function.Placement)
			{
				// 機器再選定、冷媒配管のコントロールを解除する.
				radioButtonReplacement.Checked = false;
				radioButtonRefrigerant.Checked = false;
			}

			FunctionCheckChanged?.Invoke(this, e);
		}

		private void RadioButtonRefrigerant_CheckedChanged(object sender, EventArgs e)
		{
			if (FunctionType == Function.SelectRefrigerant)
			{
				// 機器配置、機器再選定のコントロールを解除する.
				radioButtonPlacement.Checked = false;
				radioButtonReplacement.Checked = false;
			}

			FunctionCheckChanged?.Invoke(this, e);
		}

		private void RadioButtonReplacement_CheckedChanged(object sender, EventArgs e)
		{
			if (FunctionType == Function.Replacement)
			{
				// 機器配置、冷媒配管のコントロールを解除する.
				radioButtonPlacement.Checked = false;
				radioButtonRefrigerant.Checked = false;
			}

			FunctionCheckChanged?.Invoke(this, e);
		}
	}
}
