/*
 * Event data for a move in progress. The node is fixed, while handlers may change both
 * TargetRowIndex and Cancel; Cancel starts false and the index starts as passed in.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class TreeViewRowsMovingEventArgs : EventArgs
	{
		private TreeNode selectNode;

		private int targetRowIndex;

		private bool cancel;

		public TreeViewRowsMovingEventArgs(TreeNode selectNode, int targetRowIndex)
		{
			this.selectNode = selectNode;
			this.targetRowIndex = targetRowIndex;
		}

		public TreeNode SelectNode
		{
			get
			{
				return this.selectNode;
			}
		}

		public int TargetRowIndex
		{
			get
			{
				return this.targetRowIndex;
			}
			set
			{
				this.targetRowIndex = value;
			}
		}

		public bool Cancel
		{
			get
			{
				return this.cancel;
			}
			set
			{
				this.cancel = value;
			}
		}
	}
}
