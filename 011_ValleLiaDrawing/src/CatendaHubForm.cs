/*
 * Window that hosts a CatendaHubPanel filling its whole client area and keeps its size and
 * position across sessions. The bounds are read in OnLoad and written in OnFormClosed under the
 * same key, "ResetableWindowBounds$CatendaHubForm", so the two keys must stay equal. The icon
 * comes from the shared large-image table when an image is stored under "CatendaHub". Dispose
 * releases the component container and that icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public class CatendaHubForm : Form
	{
		private System.ComponentModel.Container components = null;
		private CatendaHubPanel panel;
		private Icon icon = null;

		public CatendaHubForm()
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// アイコンの設定
				Bitmap iconBmp = Application.LargeImages
						["CatendaHub"] as Bitmap;
				if (iconBmp != null)
				{
					// The icon is also kept in a field so ReleaseResources can dispose it. Without
					// an image, the designer's ShowIcon = false stays in force.
					Icon = icon = Icon.FromHandle(iconBmp.GetHicon());
					ShowIcon = true;
				}

				MinimumSize = new
						Size(Application.DpiHelper.ToDevice(390), Application.DpiHelper.ToDevice(530));
				// Overrides the borderless style set in InitializeComponent, so the user can
				// resize the window down to the device-scaled minimum above.
				this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			}
			catch
			{
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ReleaseResources()
		{
			if (components != null)
			{
				components.Dispose();
			}
			if (icon != null)
			{
				((IDisposable)icon).Dispose();
			}
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CatendaHubForm));
			this.panel = new CatendaHubPanel();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			//
			// panel
			//
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			//
			// CatendaHubForm
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = true;
			this.MinimizeBox = false;
			this.Name = "CatendaHubForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Controls.Add(this.panel);
			this.panel.ResumeLayout();
			this.ResumeLayout(false);
		}
		#endregion

		public CatendaHubPanel Panel
		{
			get
			{
				return panel;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			Application.Parameters.GetWindowBounds("ResetableWindowBounds$" + "CatendaHubForm", this);
			base.OnLoad(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			Application.Parameters.SetWindowBounds("ResetableWindowBounds$" + "CatendaHubForm", this);
			base.OnFormClosed(e);
		}

		#region Clean up any resources being used.
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					ReleaseResources();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
