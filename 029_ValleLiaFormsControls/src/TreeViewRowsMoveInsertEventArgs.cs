/*
 * Event data with a node and a target row index, both fixed at construction. Manually starts false
 * and is the only value a handler can change.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	public class TreeViewRowsMoveInsertEventArgs : EventArgs
	{
		private TreeNode node;

		private int targetRowIndex;

		private bool manually;

		public TreeViewRowsMoveInsertEventArgs(TreeNode node, int targetRowIndex)
		{
			this.node = node;
			this.targetRowIndex = targetRowIndex;
		}

		public TreeNode Node
		{
			get
			{
				return this.node;
			}
		}

		public int TargetRowIndex
		{
			get
			{
				return this.targetRowIndex;
			}
		}

		public bool Manually
		{
			get
			{
				return this.manually;
			}
			set
			{
				this.manually = value;
			}
		}
	}
}
