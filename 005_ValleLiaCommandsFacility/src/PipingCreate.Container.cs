using ValleLia.Entities.Facility;
using Container = ValleLia.Entities.Facility.Container;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreate
	{
		/// <summary>
		/// Takes the container the new route joins: the connected entity's own container, or,
		/// with no entity or one outside any container, a new container. this.container stays
		/// null only when no container can be made; the callers stop then.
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
		}
	}
}
