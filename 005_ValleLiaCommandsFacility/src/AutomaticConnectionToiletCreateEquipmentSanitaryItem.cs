/*
 * Drainage equipment item whose behaviour changes when IsPipe_MetalFitting reports a flexible
 * metal fitting. Such an item accepts connections regardless of purpose, is treated as connectable
 * to any purpose group, and never groups through the two-argument CheckSameGrouping, which returns
 * null when either side is such a fitting. Other sanitary items fall through to the base rules.
 */
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionToiletCreateEquipmentSanitaryItem : AutomaticConnectionToiletCreateEquipmentItem
	{
		protected override bool Initialize(FacilityEntity machineEntity, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			// Adds no rule of its own; the base initialization decides.
			return base.Initialize(machineEntity, attribute, usedChainedNos) ? true : false;
		}

		/// <summary>接続情報を取り込むか</summary>
		/// <param name="chainedItem">接続情報</param>
		/// <param name="attribute">接続属性</param>
		/// <returns>成功した場合はＴＲＵＥ、失敗した場合はＦＡＬＳＥ</returns>
		protected override bool InitializeAdoptChainedItem(ChainedItem chainedItem, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			//----- 接続する設備が金属可とう管なら、トラップを無視して最後 
			var _isPipe_MetalFitting = baseMachineEntity.IsPipe_MetalFitting();
            // A metal fitting skips the purpose filter, though the base loop still requires a
            // connection end not yet used.
            if (_isPipe_MetalFitting)
            {
                return true;
            }
            return base.InitializeAdoptChainedItem(chainedItem, attribute, usedChainedNos);
        }

		public bool IsPipe_MetalFitting { get { return baseMachineEntity.IsPipe_MetalFitting(); } }

		public override SameGroupingResultItem CheckSameGrouping(AutomaticConnectionToiletCreateEquipmentItem item, AutomaticConnectionToiletCreateAttribute attribute)
		{
			//----- 金属可とう管なら比較NG
			var _isPipe_MetalFitting = baseMachineEntity.IsPipe_MetalFitting();
            if (_isPipe_MetalFitting)
            {
                return null;
            }
            // Only sanitary items are checked for a metal fitting on the other side; other item
            // types go straight to the base comparison.
            var _equipItem = item as AutomaticConnectionToiletCreateEquipmentSanitaryItem;
			if ((_equipItem != null)) {
				//----- 金属可とう管なら比較NG
				var _isMetalFlexiblePipe = _equipItem.baseMachineEntity.IsPipe_MetalFitting();
                if (_isMetalFlexiblePipe)
                {
                    return null;
                }
            }
            return base.CheckSameGrouping(item, attribute);
		}

		public override bool EnabledConnectGroupOfPurpose(string purposeTypeName, AutomaticConnectionToiletCreateAttribute attribute)
		{
			//----- 接続する設備が金属可とう管なら、トラップ未設定、用途の比較を最後、意味なし
			var _isPipe_MetalFitting = baseMachineEntity.IsPipe_MetalFitting();
            // A metal fitting on this side connects to any purpose group.
            if (_isPipe_MetalFitting)
            {
                return true;
            }
            return base.EnabledConnectGroupOfPurpose(purposeTypeName, attribute);
        }
	}
}
