/*
 * A TreeView that draws check boxes from a state image list and toggles them itself. A mouse click
 * just left of a node's text flips its check, but only for nodes deeper than
 * hideCheckBoxNodeLevel. The DisplayCheckBox methods set that level and rewrite node checks while
 * noCheckEvent stops the check events from being raised. WndProc drops message 515 when it lands
 * on a state image.
 */
using ValleLia.Forms.Controls;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValleLia.Forms.Controls
{
    [Designer(typeof(CheckTreeViewDesigner))]
    public class CheckTreeView : TreeView
    {
        #region メンバー変数の定義

		/// <summary>
		/// While true, OnBeforeCheck and OnAfterCheck skip the base call, so handlers never see
		/// checks set in code.
		/// </summary>
		private bool				noCheckEvent;
		private int					hideCheckBoxNodeLevel;
		/// <summary>
		/// Kept unrounded so repeated scaling does not add up rounding error, and rounded only when
		/// read.
		/// </summary>
		private double				itemHeight;

		#endregion メンバー変数の定義

		#region プロパティ・メソッドの定義

		public CheckTreeView()
		{
			try
			{
				StateImageList	= ValleLia.Application.Images.CreateCheckBoxIconList();
				ItemHeight		= 16;

				hideCheckBoxNodeLevel = -1;
				CheckBoxes = false;
			}
			catch
			{
				// Releases the partly built control before the exception is rethrown.
				this.Dispose(true);
				throw;
			}
		}

		[DefaultValue(16), Browsable(true),
		Category("ItemHeight"), Description("アイテムの高さ。")]
		public new int ItemHeight
		{
			get
			{
				var height = (int)System.Math.Round(itemHeight);

				GC.KeepAlive(this);
				return height;
			}
			set
			{
				// Stores the raw value, then passes the rounded getter result to the base control.
				itemHeight	= value;
				base.ItemHeight = ItemHeight;
			}
		}

		/// <summary>
		/// マウスクリックイベントの変更
		/// </summary>
		protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
		{
			// The default level of -1 lets every node, even a root at level 0, toggle.
			if (e.Node.Level > hideCheckBoxNodeLevel)
			{
				var rect = e.Node.Bounds;
				if (e.X < rect.Left)
				{
					rect		= e.Node.Bounds;
					// The hit zone is the 16 pixels left of the node bounds. With Left 40, a click
					// at X 30 toggles the node and a click at X 20 does not.
					var rLeft	= rect.Left - 16;
					if (e.X > rLeft)
					{
						e.Node.Checked = !e.Node.Checked;
					}
				}
			}

			base.OnNodeMouseClick (e);
		}

		protected override void OnAfterCheck(TreeViewEventArgs e)
		{
			if (!noCheckEvent)
			{
				base.OnAfterCheck (e);
			}
		}

		protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
		{
			if (!noCheckEvent)
			{
				base.OnBeforeCheck (e);
			}
		}

		/// <summary>
		/// チェックボックスを指定したノード以降表示するか
		/// </summary>
		/// <param name="hideCheckBoxNodeLevel">指定ノード</param>
		public void DisplayCheckBox(int hideCheckBoxNodeLevel, TreeNodeCollection nodes)
		{
			this.hideCheckBoxNodeLevel = hideCheckBoxNodeLevel;
			noCheckEvent = true;
			foreach (TreeNode item in nodes)
			{
				// Writes back each node's own value while events are off. Only this collection is
				// walked, not its children.
				var check = item.Checked;
				if (item.Level > hideCheckBoxNodeLevel)
				{
					item.Checked = check;
				}
			}
			noCheckEvent = false;
		}

		/// <summary>
		/// チェックボックスを指定したノード以降表示するか
		/// </summary>
		/// <param name="hideCheckBoxNodeLevel">指定ノード</param>
		public void DisplayCheckBox(int hideCheckBoxNodeLevel)
		{
			this.hideCheckBoxNodeLevel = hideCheckBoxNodeLevel;
			SetCheckOff(this.Nodes);
		}

		private void SetCheckOff(TreeNodeCollection nodes)
		{
			noCheckEvent = true;
			foreach (TreeNode item in nodes)
			{
				var check = item.Checked;
				if (item.Level > hideCheckBoxNodeLevel)
				{
					item.Checked = check;
				}

				if (item.Nodes != null && item.Nodes.Count > 0)
				{
					// Recurses so every descendant level is visited.
					SetCheckOff(item.Nodes);
				}
			}

			noCheckEvent = false;
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 515 && HitTestCheckBox(m))
			{
				// The message is handled here and never reaches the base control.
				m.Result = IntPtr.Zero;
				return;
			}

			base.WndProc (ref m);
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			if (specified == BoundsSpecified.All)
			{
				var height	= factor.Height;
				// The factor applies to the stored double. For example, 16 × 1.1 = 17.6 is stored,
				// and the base gets 18.
				itemHeight	*= height;
				base.ItemHeight = ItemHeight;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool HitTestCheckBox(Message m)
		{
			// Splits LParam: the high word is the Y coordinate and the low word is X.
			var position	= m.LParam.ToInt32() >> 16;
			var x			= m.LParam.ToInt32() & 0xffff;
			var info		= HitTest(x, position);
			if (info.Node == null)
			{
				return false;
			}
			var result = info.Location == TreeViewHitTestLocations.StateImage;
			GC.KeepAlive(this);
			return result;
		}

		#endregion プロパティ・メソッドの定義
	}
}
