/*
 * Supports the layer thumbnail list view with three types. An abstract item supplies the
 * thumbnail, image key, name, entity count, a mask colour and four int states (Display, Search,
 * Print, Paint), and each state has bool Parent and Disabled counterparts. Event data pairs one
 * such item with its index. A designer hides view and layout properties from the grid. Subclasses
 * of the item must supply every value, because each member is a getter-only abstract property.
 */
using System;
using System.Drawing ;
using System.Windows.Forms ;
using System.Windows.Forms.Design ;
using System.Collections ;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	public abstract class LayerThumbnailListViewItem {
		public LayerThumbnailListViewItem() {

		}
		public abstract System.Drawing.Image ThumbnailImage{get;}
		public abstract string ImageKey{get;}
		public abstract string Name{get;}
		public abstract int	EntityCount{get;}
		public abstract int Display{get;}
		public abstract int Search{get;}
		public abstract int Print{get;}
		public abstract int Paint{get;}
		public abstract bool ParentDisplay{get;}
		public abstract bool ParentSearch{get;}
		public abstract bool ParentPrint{get;}
		public abstract bool ParentPaint{get;}
		public abstract bool DisabledDisplay{get;}
		public abstract bool DisabledSearch{get;}
		public abstract bool DisabledPrint{get;}
		public abstract bool DisabledPaint{get;}
		public abstract System.Drawing.Color MaskBackColor{get;}

	}

	/// <summary>
	/// LayerThumbnailListViewItemEventArgs の概要の説明です。
	/// </summary>
	public class LayerThumbnailListViewItemEventArgs : EventArgs {
		/// <summary>
		/// Both fields are set only by the constructor and exposed read-only, so handlers see
		/// exactly the item and index the event was raised with.
		/// </summary>
		private LayerThumbnailListViewItem item ;
		private int index ;
		public LayerThumbnailListViewItemEventArgs(int index,LayerThumbnailListViewItem item) {
			this.index = index ;
			this.item = item ;
		}

		public int Index {
			get {
				return this.index ;
			}
		}

		public LayerThumbnailListViewItem Item {
			get {
				return this.item ;
			}
		}
	}


	public class LayerThumbnailListViewDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		/// <summary>
		/// Base filtering runs first, then these view, layout and drawing properties are removed
		/// from the property grid and from the generated form code.
		/// </summary>
		protected override void PostFilterProperties(IDictionary properties) {
			base.PostFilterProperties (properties);
			properties.Remove("OwnerDraw");
			properties.Remove("View");
			properties.Remove("TileSize");
			properties.Remove("DropTarget");
			properties.Remove("ImageSize");
			properties.Remove("SizeType");
		}
	}

}
