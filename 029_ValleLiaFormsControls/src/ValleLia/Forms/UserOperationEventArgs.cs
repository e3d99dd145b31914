/*
 * Event data carrying one boolean, which is passed to the constructor and exposed as a public
 * field.
 */
using System;

namespace ValleLia.Forms
{
	public class UserOperationEventArgs : EventArgs
	{
		public UserOperationEventArgs([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool userOperation)
		{
			UserOperation = userOperation;
		}

		public bool UserOperation;
	}
}
