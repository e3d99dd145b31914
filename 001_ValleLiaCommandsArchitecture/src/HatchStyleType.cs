namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// ハッチングの種類です (the value an entity's HatchStyleType holds; HatchStyles reports 0 for a style it lacks):
	/// None draws no hatching.
	/// </summary>
	internal enum HatchStyleType : short
	{
		None = 0,
	}
}
