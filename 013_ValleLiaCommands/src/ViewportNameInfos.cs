using System;
using System.Collections.Generic;

namespace ValleLia.Commands
{
	/// <summary>
	/// The views of a selection's entities, one entry a view name and drawing, with how many
	/// entities lie in it. The common view sorts first, then the common top plane, then the
	/// private views by name.
	/// </summary>
	public class ViewportNameInfos : List<ViewportNameInfo>
	{
		/// <summary>Counts one entity of the drawing in the named view ("" for the common view).</summary>
		public void Add(UInt32 externalID, string viewportName)
		{
			foreach (ViewportNameInfo info in this)
			{
				if (info.ExternalID == externalID && info.Name == viewportName)
				{
					info.Count++;
					return;
				}
			}
			ViewportNameInfo added = new ViewportNameInfo();
			added.Name = viewportName;
			added.ExternalID = externalID;
			added.Count = 1;
			added.SortNo = added.IsCommon() ? 0 : added.IsCommonTopPlane() ? 1 : 2;
			this.Add(added);
		}
	}
}
