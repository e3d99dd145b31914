namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// Numbers of the chained items that fittings give a fixed meaning.
	/// </summary>
	public static class MemberID
	{
		/// <summary>
		/// The chained items of a duct joint: the branch port of a branch or separator fitting is
		/// item 3; a bump hopper runs parallel to the main duct at item 1 and drops onto it at
		/// item 2.
		/// </summary>
		public enum DuctJointNo
		{
			平行 = 1,
			墜イース = 2,
			分岐口 = 3,
		}
	}
}
