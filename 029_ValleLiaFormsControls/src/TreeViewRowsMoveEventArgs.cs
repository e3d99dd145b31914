/*
 * Event data giving the selected node and a target point for a row move. RowsMove starts true and
 * is the only writable value, so it stays true unless a handler clears it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class TreeViewRowsMoveEventArgs : EventArgs
	{
		private TreeNode selectNode;

		private Point targetPoint;

		private bool rowsMove;

		public TreeViewRowsMoveEventArgs(TreeNode selectNode, Point targetPoint)
		{
			this.selectNode = selectNode;
			this.targetPoint = targetPoint;
			this.rowsMove = true;
		}

		public TreeNode SelectNode
		{
			get
			{
				return this.selectNode;
			}
		}

		public Point TargetPoint
		{
			get
			{
				return this.targetPoint;
			}
		}

		public bool RowsMove
		{
			get
			{
				return this.rowsMove;
			}
			set
			{
				this.rowsMove = value;
			}
		}
	}
}
