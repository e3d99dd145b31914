/*
 * Declares two enumerations: a unit with explicit values 0 to 2, and value-type tags for entity
 * information.
 */
namespace ValleLia.Commands.IFCdirect
{
	public enum IfcUnit
	{
		MILLI = 0,
		CENTI = 1,
		METRE = 2
	}

	public enum IfcEntityInfoValueType
	{
		NONE,
		STRING,
		STRINGARR,
		ENUM,
		INTEGER,
		INTEGERARR,
		DOUBLE,
		DOUBLEARR,
		ENTITY,
		ENTITYARR,
		BOOLEAN
	}

} // namespace ValleLia.Commands.IFCdirect
