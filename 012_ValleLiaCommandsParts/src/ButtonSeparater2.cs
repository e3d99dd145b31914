namespace ValleLia.Entities.FacilityItems
{
	/// <summary>
	/// The corner flat button of the separator parts control (DuctCtrlSeparater2): top right, top
	/// left, bottom right, bottom left. Saved in the parameters by name ("FlatIndex").
	/// </summary>
	public enum ButtonSeparater2
	{
		ButtonTR,
		ButtonTL,
		ButtonBR,
		ButtonBL
	}
}
