/*
 * Plain data holder for a base floor name and the two shaft-related flags EnableShaft and Shaft;
 * it has no behavior of its own.
 */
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
	public class SameBaseFloorSelectInfo
	{
		public string BaseFloor;
		public bool EnableShaft;
		public bool Shaft;
	}
}
