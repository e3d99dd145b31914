using System.Collections.Generic;

namespace ValleLia.Tools
{
	/// <summary>アイテム名称によるソート順序</summary>
	public class ItemNameComparer : IComparer<ExternalReferenceSetting.r>
	{
		public virtual int Compare(ExternalReferenceSetting.r x, ExternalReferenceSetting.r y)
		{
			// Uses the culture-sensitive string.Compare; null names sort before any other name.
			return string.Compare(x.Name, y.Name);
		}
	}
}
