namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The route kind PipingCreate starts with (its defPipeKind), as the command reduces it to
	/// the base shape: 0 pipe, 1 rectangular duct, 2 spiral (round) duct, 3 flexible duct.
	/// Kinds above 20 are the same shapes with markers (insulated, cardboard).
	/// </summary>
	public enum PipingSpecificationType
	{
		NotSelected = 0,
		Width = 1,
		Diameter = 2,
		FlexDuctShapeSaddle = 3,
	}

	/// <summary>
	/// PipingCreate's materialMode as its subset filters read it: 0 pipe, 1 duct.
	/// </summary>
	public enum PipingSpecificationSetting
	{
		PIPE = 0,
		Material = 1,
	}
}
