using ValleLia.Entities.Facility;
using Container = ValleLia.Entities.Facility.Container;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate
	{
		/// <summary>
		/// Takes the container the new route joins: the connected entity's own container, or,
		/// with no entity or one outside any container, a new container. this.container stays
		/// null only when no container can be made; the callers stop then. The container's common
		/// attributes (not kept with the drawing) are those the panels give the new route: the
		/// layer and its purpose, the parts subset, no pen of its own (the layer's) and no fill,
		/// single or double line and the base floor.
		/// </summary>
		private void SetContainer(FacilityEntity entity)
		{
			this.container = null;
			if (entity != null)
			{
				this.container = entity.GetContainer();
			}
			if (this.container == null)
			{
				this.container = this.CreateEntity(typeof(Container)) as Container;
			}
			if (this.container != null)
			{
				FacilityCommonAttribute commonAttribute = new FacilityCommonAttribute();
				commonAttribute.LayerID = this.GetLayerID();
				commonAttribute.PurposeID = this.GetLayerPurposeID();
				commonAttribute.PartsSubSetID = this.panel.PartsSubSetID;
				commonAttribute.Paint = ValleLia.Drawing.PaintFlags.NoFill;
				commonAttribute.Single = this.IsSingle();
				commonAttribute.BaseFloorName = this.settingPanel.BaseFloorName;
				this.container.CommonAttribute = commonAttribute;
			}
		}
	}
}
