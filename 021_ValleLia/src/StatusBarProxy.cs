using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia
{
	/// <summary>
	/// The main window's status bar as the program's parts see it (MainForm.StatusBar): the
	/// messages and progress go to the status bar of the active floating window when one is active,
	/// else to the main window's. A progress stays on the bar it started on until it ends.
	/// </summary>
	public class StatusBarProxy : IStatusBar
	{
		private readonly MainForm mainForm;
		private IStatusBar progressBar;		// the bar a running progress was started on

		public StatusBarProxy(MainForm mainForm)
		{
			this.mainForm = mainForm;
		}

		/// <summary>
		/// The bar that takes messages now.
		/// </summary>
		private IStatusBar Target
		{
			get
			{
				if (progressBar != null)
					return progressBar;
				SubForm subForm = mainForm.ActiveSubForm;
				return subForm != null ? subForm.StatusBar : mainForm.MainStatusBar;
			}
		}

		/// <summary>
		/// A floating window that closes takes its progress with it.
		/// </summary>
		public void RemoveSubForm(SubForm subForm)
		{
			if (progressBar != null && progressBar == subForm.StatusBar)
				progressBar = null;
		}

		private IStatusBar BeginProgress()
		{
			progressBar = null;
			progressBar = Target;
			return progressBar;
		}

		public bool DisabledWaitCursor { get { return Target.DisabledWaitCursor; } set { Target.DisabledWaitCursor = value; } }
		public bool EnabledProgress { get { return Target.EnabledProgress; } }
		public bool StopProgress { get { return Target.StopProgress; } set { Target.StopProgress = value; } }
		public Form Dialog { get { return Target.Dialog; } }

		public void SetPoint(string x, string y, string z) { Target.SetPoint(x, y, z); }
		public void SetPoint() { Target.SetPoint(); }
		public void ShowMessage(string msg) { Target.ShowMessage(msg); }
		public void HideMessage() { Target.HideMessage(); }

		public void StartProgress(int startPosition, int endPosition, int minimum, int maximum, int step) { BeginProgress().StartProgress(startPosition, endPosition, minimum, maximum, step); }
		public void StartProgress(bool enableCancel, string message, int startPosition, int endPosition, int minimum, int maximum, int step, string dialogTitle, Form owner) { BeginProgress().StartProgress(enableCancel, message, startPosition, endPosition, minimum, maximum, step, dialogTitle, owner); }
		public void StartProgress(bool enableCancel, string message, int startPosition, int endPosition, int minimum, int maximum, int step) { BeginProgress().StartProgress(enableCancel, message, startPosition, endPosition, minimum, maximum, step); }
		public void StartProgress(bool enableCancel, string message, int minimum, int maximum, int step, string dialogTitle, Form owner) { BeginProgress().StartProgress(enableCancel, message, minimum, maximum, step, dialogTitle, owner); }
		public void StartProgress(bool enableCancel, string message, int minimum, int maximum, int step) { BeginProgress().StartProgress(enableCancel, message, minimum, maximum, step); }
		public void StartProgress(bool enableCancel, string message) { BeginProgress().StartProgress(enableCancel, message); }

		public bool SetProgressValue(int value) { return Target.SetProgressValue(value); }
		public int GetProgressValue() { return Target.GetProgressValue(); }
		public bool PerformStepProgressValue() { return Target.PerformStepProgressValue(); }
		public bool SetProgressValueForParallel(int value) { return Target.SetProgressValueForParallel(value); }
		public bool PerformStepProgressValueForParallel() { return Target.PerformStepProgressValueForParallel(); }
		public bool IsCancelProgress() { return Target.IsCancelProgress(); }

		public void EndProgress(bool update)
		{
			Target.EndProgress(update);
			progressBar = null;
		}

		public void EscapeKeyDown() { Target.EscapeKeyDown(); }
		public bool IsEscapeKeyDown() { return Target.IsEscapeKeyDown(); }
		public void ClearEscapeKeyDown() { Target.ClearEscapeKeyDown(); }
		public void SetInvalidateControl(Control control) { Target.SetInvalidateControl(control); }
	}
}
