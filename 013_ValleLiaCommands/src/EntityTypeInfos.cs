using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// The entity types of a selection, one row a type (and drawing), with how many entities of
	/// each there are; Name is the drawing the rows belong to (an external reference's name).
	/// </summary>
	public class EntityTypeInfos : List<EntityTypeInfo>
	{
		public string Name;

		/// <summary>
		/// Counts one entity of the type: the row of that type and drawing gets one more, or a new
		/// row is made from the registered entity info, in the order of its sort number.
		/// </summary>
		public void Add(string type, uint externalID)
		{
			foreach (EntityTypeInfo info in this)
			{
				if (!info.IsCategory && info.Type == type && info.ExternalID == externalID)
				{
					info.Count++;
					return;
				}
			}
			EntityTypeInfo added = new EntityTypeInfo();
			added.IsCategory = false;
			added.Type = type;
			added.ExternalID = externalID;
			added.Count = 1;
			EntityInfo entityInfo = ValleLia.Application.EntityInfos.Contains(type) ? ValleLia.Application.EntityInfos[type] : null;
			if (entityInfo != null)
			{
				added.Name = entityInfo.Name;
				added.DisplayName = entityInfo.Name;
				added.Category = entityInfo.Category;
				added.DisplayCategory = entityInfo.DisplayCategory;
				added.SortNo = entityInfo.SortNo;
			}
			else
			{
				added.Name = type;
				added.DisplayName = type;
				added.Category = string.Empty;
				added.DisplayCategory = string.Empty;
				added.SortNo = int.MaxValue;
			}
			int index = 0;
			while (index < this.Count && this[index].SortNo <= added.SortNo)
				index++;
			this.Insert(index, added);
		}
	}
}
