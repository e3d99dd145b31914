/*
 * Part of the piping creation command that takes the start point, direction, layer, material and
 * size of a new run from the port of a connected entity.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate : FacilityCommand
	{
		/// <summary>
		/// 接続先（connectID の connectNo の口）から作図の起点と、まだ利用者が変えていない属性を取り込みます。
		/// 起点は口の位置（basePoint に近い口上の点）、向きは baseVector が空のときだけ口の向きにします。
		/// レイヤー（editLayerFlag）と材料（editSubset）は変更されていないときだけ接続先に合わせ（材料を変えたときはサイズの一覧も作り直し）、
		/// サイズは SetEntitySizeData が接続サイズの設定に従って取り込みます。接続先がないときは何も変えません。
		/// </summary>
		/// <param name="viewport">起点を指定したビューポート（口がないときの向きは呼び出し元の SetBasePoint が決めます）</param>
		/// <param name="normal">起点を指定した面の法線</param>
		private void SetEntityData(ref Point basePoint, ref Point baseVector, uint connectID, short connectNo, Viewport viewport, Point normal)
		{
			FacilityEntity entity = null;
			ChainedItem item = null;
			ContainerNode node = null;
			ChainedItem slopeItem = null;
			// Of the values GetEntityData fills, only entity and item are used here.
			this.GetEntityData(connectID, connectNo, basePoint, ref entity, ref item, ref node, ref slopeItem);
			if (entity == null)
			{
				GC.KeepAlive(this);
				return;
			}

			if (item != null)
			{
				// The port's point replaces the picked point, and the caller sees the change
				// through ref.
				basePoint = item.Point;
				if (baseVector.IsEmpty())
				{
					baseVector = item.Vector;
				}
			}

			// Only an entity whose ExternalID is 0 passes on its layer; a layer that cannot be
			// found leaves the selection as it is.
			if (!this.editLayerFlag && entity.ExternalID == 0)
			{
				Layer layer = this.Layers.FindLayer(entity.LayerID);
				if (layer != null)
				{
					this.LayerPanel.SelectedLayer = layer;
				}
			}

			if (!this.editSubset)
			{
				uint subsetID = entity.GetPartsSubSetID();
				// A subset ID of 0, or one already selected, changes nothing.
				if (subsetID != 0 && subsetID != this.panel.PartsSubSetID)
				{
					// PartsSubSetID の設定では選択のイベントが起きないので、材料に合わせたサイズの一覧をここで作り直します。
					// その処理からこのメソッドが呼ばれないよう noEntityData を立て、利用者の変更とはしません（editSubset を戻します）。
					this.panel.PartsSubSetID = subsetID;
					bool noEntityData = this.noEntityData;
					this.noEntityData = true;
					this.PartsSubSetSelectedChanged(this.panel, EventArgs.Empty);
					// The previous value is restored rather than cleared, so an outer caller that
					// had already set noEntityData keeps its suppression.
					this.noEntityData = noEntityData;
					this.editSubset = false;
				}
			}

			// Runs whether or not a port item was found, so sizes are taken even when the point
			// and direction stay as given.
			this.SetEntitySizeData(entity, item, basePoint);
			GC.KeepAlive(this);
		}
	}
}
