/*
 * Represents a vent route rather than a piece of equipment: Initialize accepts only route
 * entities, fixes the purpose name to "通気" and skips the connection search, so chainedNo stays 0.
 * The connection point is the midpoint of the route's container-node line, with a Z vector, zero
 * size and an empty size category.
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
	public class AutomaticConnectionToiletCreateEquipmentMainPipeItem : AutomaticConnectionToiletCreateEquipmentItem
	{
		/// <summary>基本となっている位置</summary>
		public override Point GetChainedPoint()
		{
			// The entity is treated as a Pipe, and its container node's movement line supplies the
			// point.
			var _wkMachineEntity = baseMachineEntity as Pipe;
			var _line = _wkMachineEntity.GetContainerNode().Movement.GetLine();
			return _line.Middle;
		}

		/// <summary>基本となっているベクトル</summary>
		public override Point GetChainedVector()
		{
			// Because this vector is Z, GetTakeoutEdgePoint returns the midpoint without any
			// offset.
			return Point.ZVector;
		}

		/// <summary>基本となっている口径</summary>
		public override double GetChainedSize()
		{
			return 0.0;
		}

		/// <summary>設備品番Noを取得する</summary>
		public override short GetChainedNo()
		{
			return (short)0;
		}

		/// <summary>基本となっているサイズ区分</summary>
		public override string GetChainedSizeCategory()
		{
			return "";
		}

		/// <summary>初期化する</summary>
		protected override bool Initialize(FacilityEntity machineEntity, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			if (!(machineEntity.IsRoute())) {
				return false;
			}
			baseMachineEntity = machineEntity;
			belongZone = ((Entity)machineEntity).GetBelongRoom(true);
			Point _wkVector = Point.ZVector;
			boundingBox = baseMachineEntity.GetBoundingBox(new ShadingDrawingSurface(), _wkVector, attribute.BaseVector);
			// "通気" maps to Va, the group EnabledConnectGroupOfPurpose compares against other
			// items.
			purposeTypeName = "通気";
			return true;
		}

		/// <summary>接続情報を取り込むか</summary>
		/// <param name="chainedItem">接続情報</param>
		/// <param name="attribute">接続属性</param>
		/// <returns>成功した場合はＴＲＵＥ、失敗した場合はＦＡＬＳＥ</returns>
		protected override bool InitializeAdoptChainedItem(ChainedItem chainedItem, AutomaticConnectionToiletCreateAttribute attribute, Int16Collection usedChainedNos)
		{
			// Accepts every connection.
			return true;
		}
	}
}
