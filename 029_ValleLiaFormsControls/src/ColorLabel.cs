/*
 * Shows one color entry from a Colors table in a bordered label and does all of its own painting.
 * OnPaintBackground is left empty, and OnPaint fills the client area with BackColor. Only once
 * Colors has been assigned does OnPaint also draw the entry for ColorNo and LayerColorNo. Changing
 * either number invalidates the control, so the next paint shows the new value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ColorLabel の概要の説明です。
	/// </summary>
	public class ColorLabel : Label
	{
		/// <summary>
		/// 色の配列
		/// </summary>
		private Colors colors = null;

		/// <summary>
		/// 色番号
		/// </summary>
		private short colorNo;

		/// <summary>
		/// ByLayerを使うか
		/// </summary>
		private bool byLayer;

		/// <summary>
		/// ByLayerの色番号
		/// </summary>
		private short layerColorNo;

		public ColorLabel()
		{
			// If any initial property assignment throws, the half-built control is disposed before
			// the exception is rethrown.
			try
			{
				byLayer = true;
				colorNo = 1;
				TextAlign = ContentAlignment.MiddleCenter;
				BackColor = SystemColors.Window;
				BorderStyle = BorderStyle.FixedSingle;
				AutoSize = false;
				Text = "なし";
				base.ResumeLayout(false);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 色の配列を設定します。
		/// </summary>
		[Browsable( false )]
		public Colors Colors
		{
			get { return colors; }
			set { colors = value; }
		}

		/// <summary>
		/// デフォルトの色番号を設定します。
		/// </summary>
		[Description( "デフォルトの色番号を設定します。" )]
		[Category( "ColorLabel" )]
		[DefaultValue( (short)1 )]
		[Browsable( true )]
		public short ColorNo
		{
			get { return colorNo; }
			set
			{
				// Repaints only on an actual change; assigning the same number does nothing.
				if( colorNo != value )
				{
					colorNo = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// バイレイヤーを追加します。
		/// </summary>
		[Description( "バイレイヤーを追加します。" )]
		[Category( "ColorLabel" )]
		[DefaultValue( true )]
		[Browsable( true )]
		public bool ByLayer
		{
			get { return byLayer; }
			set { byLayer = value; }
		}

		/// <summary>
		/// バイレイヤーの色番号を設定します。
		/// </summary>
		[Description( "バイレイヤーの色番号を設定します。" )]
		[Category( "ColorLabel" )]
		[DefaultValue( (short)0 )]
		[Browsable( true )]
		public short LayerColorNo
		{
			get { return layerColorNo; }
			set
			{
				// Unlike ColorNo, every assignment invalidates, even when the value is unchanged.
				layerColorNo = value;
				Invalidate();
			}
		}

		/// <summary>
		/// OnPaintBackground
		/// </summary>
		/// <param name="e">イベントデータ</param>
		protected override void OnPaintBackground( PaintEventArgs e ) {}

		/// <summary>
		///  OnPaint
		/// </summary>
		/// <param name="e">イベントデータ</param>
		protected override void OnPaint( PaintEventArgs e )
		{
			Rectangle clientRectangle = ClientRectangle;
			// The whole client area is filled here because OnPaintBackground does nothing.
			// base.OnPaint is not called, so the Label's own text drawing does not happen in this
			// method.
			ControlPaint.FillRectangle( e.Graphics, clientRectangle, BackColor );
			if( colors != null )
				ControlPaint.DrawColorItem( e.Graphics, colors, colorNo, layerColorNo, Font, clientRectangle, ForeColor, BackColor );
			GC.KeepAlive( this );
		}
	}
}
