namespace ValleLia.Tools {
	/// <summary>
	/// Language used for the spot parts tree: Japanese, Chinese or English. The order sets the
	/// underlying numbers, so do not reorder it.
	/// </summary>
	public enum SpotPartsTreeLanguage {
		JP,
		CN,
		EN,
		// no language (yet): the start value of a look-up that may find none
		None = -1,
	}
}
