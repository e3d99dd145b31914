using CategoryTypes = ValleLia.Tools.EntityInfo.CategoryTypes;

// Entity category names of the per-namespace category lists that RebroToGoLayerInfo switches on.
// Each name is a constant of the entity's category (EntityInfo.CategoryTypes, what
// DbEntity.EntityCategoryType returns): the names with a category of their own in
// CategoryTypes take that category; the others take values past the list's end that no entity
// has, so those entities fall to the switch's default.
namespace ValleLia.Entities.Architecture
{
	public static class EntityCategory
	{
		public const CategoryTypes GridBase = (CategoryTypes)200;
		public const CategoryTypes Opening = CategoryTypes.ConcreteSlabOpening;
		public const CategoryTypes Insert = CategoryTypes.SleeveInsert;
		public const CategoryTypes InsertParts = (CategoryTypes)201;
		public const CategoryTypes InsertFacility = (CategoryTypes)202;
		public const CategoryTypes InsertFurniture = (CategoryTypes)203;
		public const CategoryTypes InsertStructure = (CategoryTypes)204;
		public const CategoryTypes Menseki = (CategoryTypes)205;
		public const CategoryTypes GridAll = (CategoryTypes)206;
		public const CategoryTypes Else = (CategoryTypes)207;
		public const CategoryTypes DimAxisText = (CategoryTypes)208;
		public const CategoryTypes DimAxisTextAll = (CategoryTypes)209;
		public const CategoryTypes A = (CategoryTypes)210;
		public const CategoryTypes DimAxisTextLeaderTick = (CategoryTypes)211;
		public const CategoryTypes DimAxisTextLeader = (CategoryTypes)212;
		public const CategoryTypes Layer = CategoryTypes.LayerMap;
		public const CategoryTypes Column = CategoryTypes.Column;
	}
}

namespace ValleLia.Entities.Drawing
{
	public static class DrawingEntityCategory
	{
		public const CategoryTypes None = CategoryTypes.None;
		public const CategoryTypes FacilityMark = (CategoryTypes)220;
		public const CategoryTypes RouteBendPoint = (CategoryTypes)221;
		public const CategoryTypes RouteRenderData = (CategoryTypes)222;
		public const CategoryTypes Cover = (CategoryTypes)223;
		public const CategoryTypes RouteInterContainerPortNode = (CategoryTypes)224;
		public const CategoryTypes PowerLine = (CategoryTypes)225;
		public const CategoryTypes ConnectorEntity = CategoryTypes.AttachedConnectingPort;
	}
}

namespace ValleLia.Entities.Facility
{
	public static class EntityCategory
	{
		public const CategoryTypes ElectricWire = CategoryTypes.Electrical;
	}
}
