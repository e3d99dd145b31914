// Stand-in for the CAD host's link library (RebroLinkForRevit.Elements): the kinds of element a link
// document holds. Each kind tells its ElementType from its class.
using System;
using System.Collections.Generic;
using ValleLia.Math;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Geometries;

namespace RebroLinkForRevit.Elements
{
	/// <summary>An element with its own geometry and no family.</summary>
	public class RevitGeneral : RevitElement
	{
	}

	/// <summary>A placed instance of shared parts geometry.</summary>
	public class RevitPartsInstance : RevitElement
	{
		public int PartsID;
		public Point Point;
		public Point Normal = Point.ZVector;
		public Point Vector = Point.XVector;

		public override ElementTypes ElementType
		{
			get { return ElementTypes.PartsInstance; }
		}

		public override void Move(Point vector)
		{
			base.Move(vector);
			this.Point += vector;
		}
	}

	/// <summary>A placed family instance (fitting, accessory, equipment).</summary>
	public class RevitMEPPartsInstance : RevitPartsInstance
	{
		public int MEPFamilyID;
		public int MEPTypeID;
		public bool Mirrored;

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPPartsInstance; }
		}
	}

	/// <summary>A route (pipe, duct, tray, conduit) between its start and end connectors.</summary>
	public class RevitMEPRouteInstance : RevitElement
	{
		public int MEPTypeID;
		public int MEPSystemID;

		public RevitConnector ConnectorS
		{
			get { return this.Connectors.Count > 0 ? this.Connectors[0] : null; }
		}

		public RevitConnector ConnectorE
		{
			get { return this.Connectors.Count > 1 ? this.Connectors[this.Connectors.Count - 1] : null; }
		}

		public override ElementTypes ElementType
		{
			get { return ElementTypes.MEPRouteInstance; }
		}
	}

	public class RevitMEPPipe : RevitMEPRouteInstance
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Pipe; }
		}
	}

	public class RevitMEPDuct : RevitMEPRouteInstance
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Duct; }
		}
	}

	public class RevitMEPCableTray : RevitMEPRouteInstance
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.CableTray; }
		}
	}

	public class RevitMEPConduit : RevitMEPRouteInstance
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Conduit; }
		}
	}

	/// <summary>A flexible route through its points.</summary>
	public class RevitMEPFlexRouteInstance : RevitMEPRouteInstance
	{
		public PointArray Points = new PointArray();

		public override void Move(Point vector)
		{
			base.Move(vector);
			for (int i = 0; i < this.Points.Count; i++)
			{
				this.Points[i] = this.Points[i] + vector;
			}
		}
	}

	public class RevitMEPFlexPipe : RevitMEPFlexRouteInstance
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.FlexPipe; }
		}
	}

	public class RevitMEPFlexDuct : RevitMEPFlexRouteInstance
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.FlexDuct; }
		}
	}

	public class RevitMEPWire : RevitElement
	{
		public int MEPSystemID;

		public override ElementTypes ElementType
		{
			get { return ElementTypes.ElectricWire; }
		}
	}

	/// <summary>An area element (space, room) bounded by its profile.</summary>
	public class RevitSpatial : RevitElement
	{
		public string Name = "";
		public string Number = "";
		public Point Point;
		public double Height;
		public RevitCurveLoop Profile = new RevitCurveLoop();

		public override void Move(Point vector)
		{
			base.Move(vector);
			this.Point += vector;
			this.Profile.Move(vector);
		}
	}

	public class RevitRoomCompatible : RevitSpatial
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Room; }
		}
	}

	public class RevitSpace : RevitRoomCompatible
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Space; }
		}
	}

	public class RevitRoom : RevitRoomCompatible
	{
	}

	public class RevitZone : RevitElement
	{
		public string Name = "";
		public Dictionary<int, RevitCurveLoop> SpaceProfiles = new Dictionary<int, RevitCurveLoop>();

		public override ElementTypes ElementType
		{
			get { return ElementTypes.Zone; }
		}
	}

	/// <summary>A wall, floor, ceiling or roof: a board of a type, with openings by the ID of what fills them.</summary>
	public class RevitBoard : RevitElement
	{
		public int BoardTypeID;
		public Dictionary<int, PointArray> Openings = new Dictionary<int, PointArray>();
	}

	public class RevitWall : RevitBoard
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Wall; }
		}
	}

	public class RevitFloor : RevitBoard
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Floor; }
		}
	}

	public class RevitCeiling : RevitBoard
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Ceiling; }
		}
	}

	public class RevitRoof : RevitBoard
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Roof; }
		}
	}

	public class RevitColumn : RevitElement
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Column; }
		}
	}

	public class RevitBeam : RevitElement
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Beam; }
		}
	}

	public class RevitFooting : RevitElement
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Footing; }
		}
	}

	/// <summary>A door or window in the board with the ID HostID.</summary>
	public class RevitFixture : RevitElement
	{
		public int HostID;
	}

	public class RevitDoor : RevitFixture
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Door; }
		}
	}

	public class RevitWindow : RevitFixture
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Window; }
		}
	}

	public class RevitSleeve : RevitElement
	{
		public override ElementTypes ElementType
		{
			get { return ElementTypes.Sleeve; }
		}
	}
}
