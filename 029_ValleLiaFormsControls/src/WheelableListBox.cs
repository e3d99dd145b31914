/*
 * FlatButtonListBox that registers as the main form's MouseEnterPanel while the pointer is over it
 * and implements that interface's wheel hooks. The message overload extracts the wheel delta,
 * finds the pointer in client coordinates and forwards both to the point overload, which only
 * focuses the control. DestroyHandle clears the registration only if it still names this control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Tools;
using Microsoft.Win32;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// マウスホイールを使ってスクロールできるリストボックスです。
	/// </summary>
	public class WheelableListBox:FlatButtonListBox,IMouseEnterPanel
	{
		/// <summary>
		/// 入力フォーカスが無くても、マウスホイールが回転された時に呼ばれます。
		/// </summary>
		/// <param name="location"></param>
		/// <param name="delta"></param>
		public virtual void OnMouseWheel( Point location, int delta )
		{
			Focus();
		}
		/// <summary>
		/// 入力フォーカスが無くても、マウスホイールが回転された時に呼ばれます。
		/// </summary>
		/// <param name="m"></param>
		public virtual void OnMouseWheel( ref Message m )
		{
			// The delta is the signed high word of WParam's low 32 bits. Masking first drops
			// 64-bit sign extension, and the short cast restores the sign: 0xFF880000 gives -120.
			short delta = (short)( ( m.WParam.ToInt64() & 0xFFFFFFFFL ) >> 16 );
			// MousePosition is in screen coordinates, hence the conversion to client coordinates.
			Point mousePoint = Control.MousePosition;
			Point location = PointToClient( mousePoint );
			OnMouseWheel( location, delta );
		}
		/// <summary>
		/// マウスが客体に入った時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseEnter( EventArgs e )
		{
			Application.MainForm.MouseEnterPanel = this;
			base.OnMouseEnter( e );
		}
		/// <summary>
		/// マウスが客体から出た時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave( EventArgs e )
		{
			Application.MainForm.MouseEnterPanel = null;
			base.OnMouseLeave( e );
		}
		/// <summary>
		/// コントロールのハンドルの破棄時に呼ばれます。
		/// </summary>
		protected override void DestroyHandle()
		{
			// MainForm is checked for null here, since the handle can be destroyed when no main
			// form is set.
			if ( Application.MainForm != null && Application.MainForm.MouseEnterPanel == this )
			{
				Application.MainForm.MouseEnterPanel = null;
			}
			base.DestroyHandle();
		}
	}
}
