using System;

namespace ValleLia.Commands
{
	/// <summary>
	/// One entity-tree folder path with the number of entities in it. Ordered by SortNo, then by
	/// path, so entries of one folder stay together.
	/// </summary>
	public class EntityTreeInfo : IComparable<EntityTreeInfo>
	{
		public string Name;
		public string FullPath;
		public int Indent;
		public int Count;
		public int SortNo;

		public bool EqualsName(string fullPath)
		{
			return this.FullPath == fullPath;
		}

		public int CompareTo(EntityTreeInfo obj)
		{
			int ret = SortNo.CompareTo(obj.SortNo);
			if (ret == 0)
			{
				ret = string.CompareOrdinal(FullPath, obj.FullPath);
			}
			return ret;
		}
	}
}
