using ValleLia.Drawing;

namespace ValleLia.Databases
{
	/// <summary>
	/// Abstract class for entity searching
	/// </summary>
	public abstract class FindEntities
	{
		/// <summary>
		/// Search enable
		/// </summary>
		public abstract bool IsEnable(DbEntity entity);
	}
}
