/*
 * Event data holding a single integer index for handlers.
 */
namespace ValleLia.Drawing
{
	using System;

	public class TrackerDirectionEventArgs : EventArgs
	{
		public int Index;

		// メソッド

		// コンストラクタ
		public TrackerDirectionEventArgs(int index)
		{
			this.Index = index;
		}
	}
}
