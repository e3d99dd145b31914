/*
 * A list combo box that keeps an image key and a data object for each item, in two lists indexed
 * like Items. The IsShowImage and GetImage overrides give the base class the image for an item
 * index, looked up by key in ImageList.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 項目ごとに ImageList の画像を表示するコンボボックス。項目には任意のデータを結び付けられます。
	/// </summary>
	[Designer(typeof(ValueBoxDesigner))]
	public class ImageComboBox : ValleLia.Forms.Controls.ValueBox
	{
		/// <summary>
		/// imageKeys[i] and itemData[i] belong to Items[i] as long as items are added only through
		/// AddItem.
		/// </summary>
		private readonly List<string> imageKeys = new List<string>();
		private readonly List<object> itemData = new List<object>();
		private ImageList imageList;

		public ImageComboBox()
			: base()
		{
			this.Style = ValueBoxStyle.ListComboBox;
			// Clearing the items also clears both side lists, so their indexes start matching
			// again from zero.
			Items.Cleared += (sender, e) => { imageKeys.Clear(); itemData.Clear(); };
		}

		/// <summary>
		/// 項目の画像を持つイメージリスト。
		/// </summary>
		[DefaultValue(null)]
		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; Invalidate(); }
		}

		/// <summary>
		/// 項目を、ImageList の画像のキーとデータを付けて末尾に加えます。
		/// </summary>
		public void AddItem(object item, string imageKey, object data)
		{
			// 項目より先に画像とデータを入れておくと、追加で再描画されても番号がずれません。
			imageKeys.Add(imageKey);
			itemData.Add(data);
			Items.Add(item);
		}

		/// <summary>
		/// index番目の項目のデータを返します。範囲外なら null を返します。
		/// </summary>
		public object GetItemData(int index)
		{
			return index >= 0 && index < itemData.Count ? itemData[index] : null;
		}

		protected override bool IsShowImage()
		{
			return imageList != null;
		}

		protected override Image GetImage(int index)
		{
			// An index with no entry, such as an item added directly through Items, or a null key,
			// gives no image.
			if (imageList == null || index < 0 || index >= imageKeys.Count || imageKeys[index] == null) return null;
			return imageList.Images[imageKeys[index]];
		}
	}
}
