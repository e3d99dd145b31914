/*
 * Pairs an array of shared viewport names with an external ID and a sort number. The list class
 * builds each entry from an ID and an array.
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
	public class SharedViewportNameInfo
	{
		public string[] sharedViewportNames;
		public UInt32 ExternalID;
		public int SortNo;
	}

	public class SharedViewportNameInfos : List<SharedViewportNameInfo>
	{
		/// <summary>
		/// Stores the array reference as given and leaves SortNo at 0. Calls with the same
		/// externalID add separate entries.
		/// </summary>
		public void Add(UInt32 externalID, string[] sharedViewportNames)
		{
			SharedViewportNameInfo info = new SharedViewportNameInfo();
			info.sharedViewportNames = sharedViewportNames;
			info.ExternalID = externalID;
			this.Add(info);
		}
	}
}
