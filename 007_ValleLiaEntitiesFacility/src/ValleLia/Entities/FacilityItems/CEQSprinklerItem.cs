/*
 * Holds a single integer radius for a sprinkler item.
 */
using System.Xml.Serialization;

using ValleLia.Primitives;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
	public class CEQSprinklerItem
	{
		public int Radius;
	}
}
