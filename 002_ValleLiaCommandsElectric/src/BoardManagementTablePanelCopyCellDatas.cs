/*
 * Holds a serializable list of object arrays, created empty once and never replaced.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.Electric
{
	[Serializable()]
	public class BoardManagementTablePanelCopyCellDatas
	{
		List<object[] > datasList;

		public BoardManagementTablePanelCopyCellDatas()
		{
			this.datasList = new List<object[]>();
		}

		/// <summary>
		/// Returns the stored list itself, so callers change its contents directly.
		/// </summary>
		public List<object[]> DatasList
		{
			get
			{
				return this.datasList;
			}
		}
	}
}
