using ValleLia.Math;

namespace ValleLia.Commands.Parts
{
	public partial class DradaVanImport
	{
		private partial struct RefrigerantSize
		{
			/// <summary>
			/// The size from the texts of the liquid pipe, the gas pipe and the third pipe, as the
			/// sheet and the pipes' properties give them ("φ9.52", "12.7"): the first number of
			/// each, in mm. No third pipe (null or empty) makes a two-pipe size.
			/// </summary>
			public static RefrigerantSize CreateInstance(string liquid, string outGas, string inGas)
			{
				RefrigerantSize size = new RefrigerantSize();
				size.Liquid = StringConvert.ToDoubleFacilitySize(liquid);
				size.OutGas = StringConvert.ToDoubleFacilitySize(outGas);
				size.InGas = string.IsNullOrEmpty(inGas) ? (double?)null : StringConvert.ToDoubleFacilitySize(inGas);
				return size;
			}
		}
	}
}
