namespace ValleLia.Shading
{
	/// <summary>
	/// The items a scene list can show for each scene, in thumbnail and list order.
	/// </summary>
	public enum ListDetail
	{
		Void = 0,
		Thumbnail,
		SceneName,
		Explanation,
		StatusBCFStatus,
		Status,
		BCFStatus,
		DateTime,
		Author,
		Comment1,
		Comment2,
		Comment3,
	}
}
