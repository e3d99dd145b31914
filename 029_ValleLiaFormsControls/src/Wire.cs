/*
 * User control whose visible shape is an S-shaped wire. SetConnectLine builds a GraphicsPath from
 * one or more start/end pairs and makes it the control's Region, so only that strip shows, in the
 * blue back colour. AddConnectLinePath_S lays five points along an S, draws them as a curve raised
 * one pixel, then returns along a reversed copy lowered one pixel. The result is a thin closed
 * band. OnLoad applies a default wire between fixed points when no Region has been set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// Wire の概要の説明です。
	/// </summary>
	public class Wire : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		public Wire()
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			this.BackColor = Color.Blue;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// Wire
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		}
		#endregion

		/// <summary>
		/// 配線を表示するように設定するメソッドです
		/// </summary>
		/// <param name="points">Line配線全体の場所</param>
		public void SetConnectLine( params Point[] points )
		{
			GraphicsPath path = new GraphicsPath();
			// Points are taken in pairs (0-1, 2-3, ...), and an odd trailing point is ignored;
			// fewer than two points leave the path with no figures.
			for ( int i = 0; i < points.Length - 1; i += 2 )
			{
				// 始点から終点までスプライン曲線を描画します
				AddConnectLinePath_S( path, points[ i ], points[ i + 1 ] );
			}
			// Region is in this control's client coordinates, so the points must be too.
			Region = new Region( path );
		}
		/// <summary>
		/// 配線を表示するように設定するメソッドです
		/// </summary>
		/// <param name="start">Line配線の始点</param>
		/// <param name="end">Line配線の終点</param>
		public void SetConnectLine( Point start , Point end )
		{
			GraphicsPath path = new GraphicsPath();

			// 始点から終点までスプライン曲線を描画します
			AddConnectLinePath_S( path, start, end );

			Region = new Region( path );
		}

		protected override void OnLoad( EventArgs e )
		{
			// 座標変数 
			// 開始座標
			Point StartPoint = new Point( 320, 200 );
			// 終了座標
			Point EndPoint = new Point( 433, 263 );

			// A wire set before loading is kept; the default applies only when there is no Region
			// yet.
			if ( Region == null )
			{
				SetConnectLine( StartPoint, EndPoint );
			}
		}

		/// <summary>
		/// S字型の配線を描画するメソッドです
		/// </summary>
		/// <param name="path">図形を追加するGraphicsPathオブジェクト。</param>
		/// <param name="start">始点</param>
		/// <param name="end">終点。</param>
		private void AddConnectLinePath_S( GraphicsPath path, Point start, Point end )
		{
			Point[] points = new Point[ 5 ];
			Point[] backPoints = new Point[ 5 ];

			//座標始点を設定
			points[ 0 ] = start;

			// 右に行くか左に行くか
			int addPoint = start.X <= end.X ? 1 : -1;
			// 上に行く場合は反転
			if ( start.Y > end.Y )
			{
				addPoint = -addPoint;
			}

			//ずらす為の縦の長さの計算
			int defY = ( end.Y - start.Y ) / 6;

			//上側の始点と終点を結ぶ長さの２分の1点
			Point p2 = new Point( ( points[ 0 ].X + end.X ) / 2,
				( points[ 0 ].Y + end.Y ) / 2 );
			points[ 2 ] = p2;

			//終端座標を設定
			points[ 4 ] = end;

			//開始座標よりにある中点
			Point p1 = new Point( ( points[ 2 ].X + points[ 0 ].X ) / 2,
				( points[ 2 ].Y + points[ 0 ].Y ) / 2 - defY );
			// Pulled up by defY: in the default case p1 = (348, 215-10) = (348,205).
			points[ 1 ] = p1;

			//終端座標よりにある中点
			Point p3 = new Point( ( points[ 4 ].X + points[ 2 ].X ) / 2,
				( points[ 4 ].Y + points[ 2 ].Y ) / 2 + defY );
			// Pushed down by defY: in the default case p3 = (404, 247+10) = (404,257), giving the
			// S its bend.
			points[ 3 ] = p3;

			//下側のLine二関して上側のLineとY値が1ずれている２つの座標配列を設定
			for ( int i = 0; i < points.Length; i++ )
			{
				// The copy is taken before points[i].Y is lowered, so the two edges end up two
				// pixels apart: start (320,200) becomes (320,199) on the front edge and (319,201)
				// on the back. Reversing the copy makes the second curve run from the end back to
				// the start.
				backPoints[ points.Length - i - 1 ] = points[ i ];
				backPoints[ points.Length - i - 1 ].X -= addPoint;
				backPoints[ points.Length - i - 1 ].Y += 1;
				points[ i ].Y--;
			}

			// 各ポイントから曲線を作成
			path.AddCurve( points );
			// 終端座標から先ほど作成した配列の先頭をつなぐ
			path.AddLine( points[ points.Length - 1 ], backPoints[ 0 ] );
			// 各ポイントから曲線を作成
			path.AddCurve( backPoints );


			// AddLine joins the front curve to the back one, and CloseFigure joins the back curve
			// to the start, enclosing the band.
			path.CloseFigure();
		}
	}
}
