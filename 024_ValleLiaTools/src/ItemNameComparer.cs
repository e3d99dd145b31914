/*
 * Orders external reference setting items by Name using culture-sensitive string.Compare, which
 * puts null names first.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>アイテム名称によるソート順序</summary>
	public class ItemNameComparer : IComparer<ExternalReferenceSetting.Item>
	{
		public virtual int Compare(ExternalReferenceSetting.Item x, ExternalReferenceSetting.Item y)
		{
			return string.Compare(x.Name, y.Name);
		}
	}
}
