using ValleLia.Tools;
using CommandTypes = ValleLia.Commands.Facility.RouteInfomationTextCreate.CommandTypes;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The format type of a route information text: the key its formats, alignments and panel
	/// values are kept under ("Pipe", "Duct", ..., and the numbering kinds by command).
	/// </summary>
	public static class RouteInformationFormatted
	{
		/// <summary>The format type of the plain route information text of a category.</summary>
		public static string GetFormatType(EntityInfo.CategoryTypes category)
		{
			return GetFormatType(category, CommandTypes.RouteInfomation);
		}

		/// <summary>The numbering and electric texts have a format type of their own; the others that of their category.</summary>
		public static string GetFormatType(EntityInfo.CategoryTypes category, CommandTypes commandType)
		{
			switch (commandType)
			{
			case CommandTypes.FabricateNumber:
			case CommandTypes.FabricateNumberDuct:
			case CommandTypes.FabricateNumberSpiralDuct:
			case CommandTypes.CellNumber:
			case CommandTypes.CircuitNumber:
			case CommandTypes.WiringLength:
			case CommandTypes.BlinkPartition:
				return commandType.ToString();
			}
			return category == EntityInfo.CategoryTypes.Space ? "SpaceAttribute" : category.ToString();
		}
	}
}
