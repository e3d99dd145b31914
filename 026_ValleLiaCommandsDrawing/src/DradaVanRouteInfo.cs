/*
 * Groups route entries, each pairing a facility entity with a chain-info list, and answers lookups
 * across them. Both lookups scan the routes in list order and leave the matching to each chain
 * list's own ContainsParts, ContainsRoom and IsEquals checks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;

namespace ValleLia.Commands.Drawing
{
	public class DradaVanRouteInfo
	{
		public DradaVanRouteInfoList Parent = null;
		public FacilityEntity BaseEntity;
		public DradaVanEntityChainInfoList ChainInfoList;

	}

	[DefaultMember("Item")]
	public class DradaVanRouteInfoList : List<DradaVanRouteInfo>
	{
		public DradaVanPartsDictionary DradavanDict;
		public DradaVanRoomDictionary RoomDict;
		public XPathNavigator XPathRoot;
		public XmlNamespaceManager XmlnsMngr;

		/// <summary>
		/// Returns the chain list of the first route, in list order, whose chain contains the given
		/// part, or null when no route matches.
		/// </summary>
		public DradaVanEntityChainInfoList FindChainInfoByParts(FacilityEntity fent)
		{
			foreach (var routeInfo in this)
			{
				if (routeInfo.ChainInfoList.ContainsParts(fent) == true)
					return routeInfo.ChainInfoList;
			}
			return null;
		}

		/// <summary>
		/// Collects every distinct chain list that touches the room. Routes may share equal chain
		/// lists, so each candidate is compared with IsEquals against those already kept, and only
		/// the first of an equal group is added. The result keeps first-seen order and is an empty
		/// array when nothing matches.
		/// </summary>
		public DradaVanEntityChainInfoList[] FindChainInfoInRoom(EntityKey roomID)
		{
			var items = new List<DradaVanEntityChainInfoList>();
			foreach (var routeInfo in this)
			{
				if (routeInfo.ChainInfoList.ContainsRoom(roomID) == true)
				{
					bool found = false;
					foreach (var chainInfo in items)
					{
						if (chainInfo.IsEquals(routeInfo.ChainInfoList) == true)
						{
							found = true;
							break;
						}
					}
					if (!found)
						items.Add(routeInfo.ChainInfoList);
				}
			}
			return items.ToArray();
		}
	}
}
