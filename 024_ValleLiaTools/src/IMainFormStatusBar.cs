/*
 * Declares what a main-window status bar offers to tools: turning the wait cursor off, showing a
 * three-part point or a message, and running progress. A progress run is started through one of
 * the StartProgress overloads, advanced by value or by step, polled for cancel or Escape, and
 * closed with EndProgress. Every bool member is marshalled as a one-byte value through MarshalAs
 * U1.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Tools
{
	public interface IMainFormStatusBar
	{
		bool DisabledWaitCursor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
			[param: MarshalAs(UnmanagedType.U1)]
			set;
		}
		bool EnabledProgress
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
		}
		bool StopProgress
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get;
			[param: MarshalAs(UnmanagedType.U1)]
			set;
		}
		Form Dialog { get; }
		void SetPoint(string x, string y, string z);
		void SetPoint();
		void ShowMessage(string msg);
		void HideMessage();
		/// <summary>
		/// The overloads differ only in which of these the caller supplies: whether cancel is
		/// allowed, the message, start and end positions, range, step, dialog title and owner Form.
		/// </summary>
		void StartProgress(int startPosition, int endPosition, int minimum, int maximum, int step);
		void StartProgress(bool enableCancel, string message, int startPosition, int endPosition, int minimum, int maximum, int step, string dialogTitle, Form owner);
		void StartProgress(bool enableCancel, string message, int startPosition, int endPosition, int minimum, int maximum, int step);
		void StartProgress(bool enableCancel, string message, int minimum, int maximum, int step, string dialogTitle, Form owner);
		void StartProgress(bool enableCancel, string message, int minimum, int maximum, int step);
		void StartProgress(bool enableCancel, string message);
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetProgressValue(int value);
		int GetProgressValue();
		[return: MarshalAs(UnmanagedType.U1)]
		bool PerformStepProgressValue();
		[return: MarshalAs(UnmanagedType.U1)]
		bool SetProgressValueForParallel(int value);
		[return: MarshalAs(UnmanagedType.U1)]
		bool PerformStepProgressValueForParallel();
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsCancelProgress();
		void EndProgress([MarshalAs(UnmanagedType.U1)] bool update);
		void EscapeKeyDown();
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsEscapeKeyDown();
		void ClearEscapeKeyDown();
		void SetInvalidateControl(Control control);
	}
}
