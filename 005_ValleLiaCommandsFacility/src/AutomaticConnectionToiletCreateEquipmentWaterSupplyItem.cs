/*
 * Restricts water-supply items to entities that are a Machine or a UserPart, then applies the base
 * connection search; any other entity fails initialization, which ends Create's loop.
 */
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionToiletCreateEquipmentWaterSupplyItem : AutomaticConnectionToiletCreateEquipmentItem
	{
		protected override bool Initialize(FacilityEntity machineEntity, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			if (((!(machineEntity is Machine))
                        && (!(machineEntity is UserPart)))) {
				return false;
			}
            return base.Initialize(machineEntity, attribute, usedChainedNos) ? true : false;
        }
	}
}
