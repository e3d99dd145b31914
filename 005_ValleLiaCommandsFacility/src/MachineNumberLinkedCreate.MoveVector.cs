using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	public partial class MachineNumberLinkedCreate
	{
		/// <summary>
		/// 機器番号を作成する: a machine number label as the commands place one at the picked point
		/// (Command.CreateMachineNumberLinked on the first machine: design, text format, rows and
		/// scale), on the given layer, with the group's parts code, linked to all its machines.
		/// Null when no machine is found or the label's parameters fail.
		/// </summary>
		private MachineNumberLinked CreateMachineNumberLinkedEntity(SelectedPoint tempPoint, uint layerID, string partsCode, string partsFullID, EntityKeys ids)
		{
			if (ids == null || ids.Count == 0)
			{
				return null;
			}
			FacilityEntity baseEntity = FindEntity(ids[0]) as FacilityEntity;
			MachineNumberLinked mnl = CreateMachineNumberLinked(tempPoint, false, partsCode, baseEntity, true, new System.Collections.Specialized.StringCollection());
			if (mnl == null)
			{
				return null;
			}
			mnl.LayerID = layerID;
			mnl.PartsCode = partsCode;
			mnl.PartsFullID = partsFullID;
			mnl.LinkParts(ids);
			return mnl;
		}

		private partial class MachineNumberLinkedAlignmentInfo
		{
			/// <summary>
			/// The model vector the labels of a stack are moved along: MoveDirPlane on the viewport's
			/// drawing plane (as MachineNumberLinked.MoveBasePoint moves them; X without a viewport).
			/// </summary>
			public Point MoveVector
			{
				get
				{
					if (this.Viewport == null)
					{
						return Point.XVector;
					}
					switch (this.MoveDirPlane)
					{
						case MachineNumberLinked.Direction.Up:
							return this.Viewport.DrawingPlaneYVector;
						case MachineNumberLinked.Direction.Down:
							return this.Viewport.DrawingPlaneYVector * -1;
						case MachineNumberLinked.Direction.Left:
							return this.Viewport.DrawingPlaneVector * -1;
						default:
							return this.Viewport.DrawingPlaneVector;
					}
				}
			}
		}
	}
}
