/*
 * A borderless drop-down form that hosts one RGBColorPalette and forwards its color settings to
 * it. A click on a palette color, or the Enter key, marks the form as selected and closes it;
 * Escape closes it without that mark. When the form closes, it raises Selected once with the
 * palette's SelectedColor, but only if it was marked. CalcBounds positions the form before it is
 * shown. The form registers itself with Application.FormManager when shown and unregisters when
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	public class DropDownFormRGBColorPalette:System.Windows.Forms.Form
	{
		private RGBColorPalette rgbColorPalette;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set on the first OnClosed so that Selected is raised at most once.
		/// </summary>
		private bool closed;
		/// <summary>
		/// Set by Enter or a palette click; OnClosed reads it to decide whether to report the
		/// color.
		/// </summary>
		private bool selected;
		private bool textChanged;
		private DropDownFormRGBColorPaletteSelectedEventHandler selectedHandler;
		/// <summary>
		/// If InitializeComponent or the font setup throws, the finally block disposes the form.
		/// </summary>
		public DropDownFormRGBColorPalette()
		{
			bool initialized=false;
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				initialized=true;
			}
			finally
			{
				if(!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		private void DisposeComponents()
		{
			System.ComponentModel.Container result;
			result=this.components;
			if(result!=null)
			{
				result.Dispose();
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Builds the palette, applies its resources, and hooks SelectColor so that a palette click
		/// closes the form. Layout stays suspended while the controls are added.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources;
			resources=new System.ComponentModel.ComponentResourceManager(typeof(DropDownFormRGBColorPalette));
			this.rgbColorPalette=new RGBColorPalette();
			this.SuspendLayout();
			resources.ApplyResources(this.rgbColorPalette,"rgbColorPalette");
			this.rgbColorPalette.Name="rgbColorPalette";
			this.rgbColorPalette.SelectColor+=new EventHandler(this.RGBColorPalette_SelectColor);
			resources.ApplyResources(this,"$this");
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor=System.Drawing.SystemColors.Window;
			this.ControlBox=false;
			this.Controls.Add(this.rgbColorPalette);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name="DropDownFormRGBColorPalette";
			this.ShowInTaskbar=false;
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Add and remove lock on the instance, so combining and removing handlers from different
		/// threads does not lose updates.
		/// </summary>
		public event DropDownFormRGBColorPaletteSelectedEventHandler Selected
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.selectedHandler=((DropDownFormRGBColorPaletteSelectedEventHandler)(System.Delegate.Combine(this.selectedHandler,value)));
				GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.selectedHandler=((DropDownFormRGBColorPaletteSelectedEventHandler)(System.Delegate.Remove(this.selectedHandler,value)));
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Copies the delegate to a local first, so a handler removed after the null check cannot
		/// turn the call into a null invocation.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName()]
		protected void raise_Selected(uint value0)
		{
			DropDownFormRGBColorPaletteSelectedEventHandler handler;
			handler=this.selectedHandler;
			if(handler!=null)
			{
				handler(value0);
			}
			return;
		}
		/// <summary>
		/// This property and the ones after it only forward to the hosted palette; the form keeps
		/// no copy of these values.
		/// </summary>
		public bool EnabledZeroColor
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool result;
				result=this.rgbColorPalette.EnabledZeroColor;
				GC.KeepAlive(this);
				return result;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.rgbColorPalette.EnabledZeroColor=value;
				GC.KeepAlive(this);
				return;
			}
		}
		public string ZeroColorText
		{
			get
			{
				string result;
				result=this.rgbColorPalette.ZeroColorText;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.rgbColorPalette.ZeroColorText=value;
				GC.KeepAlive(this);
				return;
			}
		}
		public uint ZeroColor
		{
			get
			{
				uint result;
				result=this.rgbColorPalette.ZeroColor;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.rgbColorPalette.ZeroColor=value;
				GC.KeepAlive(this);
				return;
			}
		}
		public bool ShowNonZeroColor
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool result;
				result=this.rgbColorPalette.ShowNonZeroColor;
				GC.KeepAlive(this);
				return result;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				this.rgbColorPalette.ShowNonZeroColor=value;
				GC.KeepAlive(this);
				return;
			}
		}
		public string RecentKey
		{
			get
			{
				string result;
				result=this.rgbColorPalette.RecentKey;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.rgbColorPalette.RecentKey=value;
				GC.KeepAlive(this);
				return;
			}
		}
		public uint SelectedColor
		{
			get
			{
				uint result;
				result=this.rgbColorPalette.SelectedColor;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.rgbColorPalette.SelectedColor=value;
				GC.KeepAlive(this);
				return;
			}
		}
		/// <summary>
		/// Puts the form's bottom-left corner at the given point. For example, the point (100,500)
		/// with a height of 200 gives a rectangle at (100,300), which is then passed through
		/// ControlPaint.BoundsInWorkingArea.
		/// </summary>
		public void CalcBounds(System.Drawing.Point leftBottom)
		{
			System.Drawing.Rectangle result;
			int y;
			System.Drawing.Rectangle rectangle;
			y=leftBottom.Y-this.Height;
			rectangle=new System.Drawing.Rectangle(leftBottom.X,y,this.Width,this.Height);
			result=ControlPaint.BoundsInWorkingArea(rectangle);
			this.Bounds=result;
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// Lets ControlPaint.GetDropDownBounds derive the form bounds from a cell rectangle and the
		/// current form size.
		/// </summary>
		public void CalcBounds(System.Drawing.Rectangle cellBounds)
		{
			System.Drawing.Rectangle result;
			System.Drawing.Size dropDownSize;
			dropDownSize=this.Size;
			result=ControlPaint.GetDropDownBounds(cellBounds,dropDownSize);
			this.Bounds=result;
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// Enter closes the form with the selected mark, so the current SelectedColor is reported.
		/// Both keys are consumed, and any other key goes to the base handler.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			if(keyData==System.Windows.Forms.Keys.Return)
			{
				this.selected=true;
				this.Close();
				return true;
			}
			if(keyData==System.Windows.Forms.Keys.Escape)
			{
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}
		/// <summary>
		/// Unregisters the form first. The closed flag makes sure that later close notifications do
		/// not raise Selected again.
		/// </summary>
		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
			if(!this.closed)
			{
				this.closed=true;
				if(this.selected)
				{
					this.raise_Selected(this.SelectedColor);
				}
			}
		}
		private void RGBColorPalette_SelectColor(System.Object sender, System.EventArgs e)
		{
			this.selected=true;
			this.Close();
		}
		/// <summary>
		/// Disposes the components container, if one exists, and then the base form, even if that
		/// first step throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
