/*
 * Tree view that highlights the node under the pointer and acts on a left click: a parent node
 * toggles between expanded and collapsed, and a leaf raises SelectNode. OnMouseMove hit-tests each
 * new pointer position and keeps the label or image node in hilighNode. It then invalidates the
 * old and new node rectangles, so the owner-drawn OnDrawNode repaints them with or without system
 * highlight colours. OnMouseClick acts only on that tracked node. Entering registers the control
 * as Application.MainForm.MouseEnterPanel, and leaving or handle destruction clears it.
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
	/// SelectTreeView の概要の説明です。
	/// </summary>
	[Designer(typeof(SelectTreeViewButtonDesigner))]
	public class SelectTreeView : System.Windows.Forms.TreeView,IMouseEnterPanel
	{
		public SelectTreeView() : base()
		{
			// Owner-drawn text makes every label go through OnDrawNode, which paints the hover
			// highlight; SelectTreeViewButtonDesigner hides DrawMode so this setting stays.
			DrawMode = TreeViewDrawMode.OwnerDrawText;
		}
		#region IMouseEnterPanel メンバ

		public virtual void OnMouseWheel(Point location , int delta)
		{
			// Both wheel hooks only take focus and ignore the location, delta and message.
			Focus();
		}
		public virtual void OnMouseWheel(ref Message m)
		{
			Focus();
		}
		#endregion

		/// <summary>
		/// 項目が選択された時に発生します。
		/// </summary>
		[
			Category( "SelectTreeView" ),
			Description( "アイテムが選択された時に呼ばれます" ),
		]
		public event TreeViewEventHandler SelectNode;
		/// <summary>
		/// 項目を描画する時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			Color foreColor, backColor;
			// Only the hovered node gets highlight colours; the tree's own selected node is
			// painted in the node's own colours.
			if ( hilighNode == e.Node )
			{
				foreColor = SystemColors.HighlightText;
				backColor = SystemColors.Highlight;
			}
			else
			{
				foreColor = e.Node.ForeColor;
				backColor = e.Node.BackColor;
			}
			// Text is drawn in the control's Font, not in a node's NodeFont.
			ControlPaint.DrawTextItem( e.Graphics, e.Node.Text, Font, e.Bounds, foreColor, backColor );
		}
		/// <summary>
		/// マウスが移動した時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			// The early return also skips base.OnMouseMove, so MouseMove handlers only see moves
			// to a new position.
			if ( mousePoint == e.Location )
			{
				return;
			}
			mousePoint = e.Location;
			// This local shadows the field; the field changes only after the comparison below.
			TreeNode hilighNode = null;
			TreeViewHitTestInfo info = HitTest( e.Location );
			if ( info != null )
			{
				if ( info.Node != null )
				{
					// Only the label or the image counts as hover; the indent, the plus/minus
					// button or the space right of the label clears the highlight.
					if ( info.Location == TreeViewHitTestLocations.Label ||
						info.Location == TreeViewHitTestLocations.Image )
					{
						hilighNode = info.Node;
					}
				}
			}
			TreeNode oldHilighNode = this.hilighNode;
			// Repaint only on change, and invalidate the old node as well, so its highlight is
			// removed.
			if ( oldHilighNode != hilighNode )
			{
				if ( oldHilighNode != null )
				{
					Invalidate( oldHilighNode );
				}
				this.hilighNode = hilighNode;
				if ( hilighNode != null )
				{
					Invalidate( hilighNode );
				}
			}
			base.OnMouseMove( e );
		}

		/// <summary>
		/// マウスがクリックされた時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseClick( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				TreeViewHitTestInfo info = HitTest( e.Location );
				if ( info != null )
				{
					if ( info.Node != null )
					{
						if ( info.Location == TreeViewHitTestLocations.Label ||
							info.Location == TreeViewHitTestLocations.Image )
						{
							// A click counts only on the node OnMouseMove already highlighted. If
							// the pointer reaches a node without a move event, the click does
							// nothing until the next move.
							TreeNode node = this.hilighNode;
							if ( node == info.Node )
							{
								if ( node.Nodes.Count > 0 )
								{
									if ( hilighNode.IsExpanded )
									{
										// Collapse(true) leaves the child nodes' own expanded
										// state as it is.
										hilighNode.Collapse( true );
									}
									else
									{
										hilighNode.Expand();
									}
								}
								else
								{
									// Only leaves raise SelectNode, and the event carries the
									// hovered node.
									if ( SelectNode != null )
									{
										SelectNode( this, new TreeViewEventArgs( hilighNode ) );
									}
								}
							}
						}
					}
				}
			}
			base.OnMouseClick( e );
		}
		/// <summary>
		/// マウスが客体に入った時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseEnter( EventArgs e )
		{
			// While the pointer is over the tree, the main form's MouseEnterPanel refers to it;
			// OnMouseLeave and DestroyHandle clear it.
			Application.MainForm.MouseEnterPanel = this;
			base.OnMouseEnter( e );
		}
		/// <summary>
		/// マウスが客体から出た時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave( EventArgs e )
		{
			// Drop the hover on leave so no node stays highlighted after the pointer is gone.
			if ( hilighNode != null )
			{
				Invalidate( hilighNode );
				hilighNode = null;
			}
			Application.MainForm.MouseEnterPanel = null;
			base.OnMouseLeave( e );
		}
		/// <summary>
		/// コントロールのハンドルの破棄時に呼ばれます。
		/// </summary>
		protected override void DestroyHandle()
		{
			// Clear the registration only if it still names this control, so another control's
			// entry is not wiped.
			if ( Application.MainForm.MouseEnterPanel == this )
			{
				Application.MainForm.MouseEnterPanel = null;
			}
			base.DestroyHandle();
		}
		/// <summary>
		/// 再描画を行います。
		/// </summary>
		/// <param name="node"></param>
		void Invalidate( TreeNode node )
		{
			// Widens the repaint rectangle one pixel to the left and keeps the right edge: bounds
			// X=20, Width=50 become X=19, Width=51.
			Rectangle b = node.Bounds;
			b.X--;
			b.Width++;
			base.Invalidate( b );
		}

		/// <summary>
		/// Last pointer position handled by OnMouseMove. hilighNode is the hovered node, or null
		/// when the pointer is over no label or image.
		/// </summary>
		Point mousePoint;
		TreeNode hilighNode;
		
	}
}
