/*
 * Plain argument bundle holding a name and two doubles; it has no behavior or checks.
 */
namespace ValleLia.Entities
{
	public class ModifyOnPlaneArg
	{
		public string Name;
		public double XValue;
		public double YValue;
	}
}
