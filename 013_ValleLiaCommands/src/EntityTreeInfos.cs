/*
 * Collects backslash-separated tree paths, counting repeats of each path and keeping the smallest
 * sort number seen for it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Databases;
using ValleLia.Web;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
	public class EntityTreeInfos : List<EntityTreeInfo>
	{
		public EntityTreeInfos() : base()
		{
		}
		/// <summary>
		/// When EqualsName matches, Count rises and SortNo drops to sortNo if that is lower.
		/// Otherwise a new entry takes the last segment as Name and the number of backslashes as
		/// Indent, so "A\B\C" gives Name "C" and Indent 2. Inserting at Count appends the entry.
		/// </summary>
		public void Add(string fullPath, int sortNo)
		{
			foreach (EntityTreeInfo info in this)
			{
				if (info.EqualsName(fullPath))
				{
					info.Count++;
					if (info.SortNo > sortNo)
					{
						info.SortNo = sortNo;
					}
					return;
				}
			}
			EntityTreeInfo entityTreeInfo = new EntityTreeInfo();
			string[] strs = fullPath.Split(new char[] { '\\' });
			entityTreeInfo.Name = strs[strs.Length - 1];
			entityTreeInfo.FullPath = fullPath;
			entityTreeInfo.Indent = strs.Length - 1;
			entityTreeInfo.Count = 1;
			entityTreeInfo.SortNo = sortNo;
			this.Insert(this.Count, entityTreeInfo);
		}
	}
}
