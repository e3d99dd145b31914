/*
 * Event data naming the selected node, with a Cancel flag that starts false and that handlers may
 * set.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class TreeViewRowsMoveStartEventArgs : EventArgs
	{
		private TreeNode selectNode;

		private bool cancel;

		public TreeViewRowsMoveStartEventArgs(TreeNode selectNode)
		{
			this.selectNode = selectNode;
		}

		public TreeNode SelectNode
		{
			get
			{
				return this.selectNode;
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
