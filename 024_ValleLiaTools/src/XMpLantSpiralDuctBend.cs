/*
 * Fits a spiral duct bend's size to the "スパイラルダクト系" table in the same way as the straight spiral
 * duct. With insulation in use, the entry is pushed below the nominal diameter and half the
 * remaining gap becomes the insulation thickness.
 */
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// スパイラルダクトベンド用のオブジェクトです。
	/// </summary>
public class XMpLantSpiralDuctBend:XMpLantPipeBend
{
	
	#region --- Public Property ---
	
	/// <summary>
	/// XMpLantItemの種類
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.SpiralDuctBend; }
	}
	
	/// <summary>
	/// スパイラルダクト用のアイテムかのフラグ
	/// </summary>
	public override bool IsSpiralDuct
	{
		get { return true; }
	}

	#endregion
	
	#region --- Public Method ---
	
	/// <summary>
	/// サイズを補正します。
	/// </summary>
	public override void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
	{
		// ASSY名からスパイラルダクトサイズ取得
		double[] result = sizeTable.GetSizeArray( "スパイラルダクト系" );
		
		int sizeIndex = this.GetNearValueIndex( result, NominalDiameter + 2.0 );
		
		// A size already present with piping info is kept, and InsulationThickness is set to -1.0.
		if(isPipingInfo && !Calc.IsNearZero( this.Size ))
		{
			if(useInsulationThickness)
			{
				InsulationThickness = -1.0;
			}
			
			return;
		}
		
		if(useInsulationThickness && 0 < sizeIndex)
		{
			// Index 0 is the floor; if even that entry is not below the nominal diameter, the
			// thickness becomes 0.
			while((NominalDiameter - result[sizeIndex]) < 0.001)
			{
				sizeIndex--;
				if(sizeIndex <= 0)
				{
					break;
				}
			}
		}
		
		size = result[sizeIndex];
		
		if(useInsulationThickness)
		{
			if(size < NominalDiameter)
			{
				InsulationThickness = Calc.Round( (NominalDiameter - result[ sizeIndex ]) * 0.5, 0 );
			}
			else
			{
				InsulationThickness = 0;
			}
		}
	}
	
	#endregion
}
}
