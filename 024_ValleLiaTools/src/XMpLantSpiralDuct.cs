/*
 * Fits a spiral duct's size to an entry of the size table's "スパイラルダクト系" list and marks the item as
 * both a route and a spiral duct item. When insulation thickness is in use, it picks an entry
 * below the nominal diameter and takes half the gap as the thickness; with piping info and a size
 * already set, it leaves the size alone.
 */
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// スパイラルダクトオブジェクトです。
	/// </summary>
public class XMpLantSpiralDuct:XMpLantPipe
{

	#region --- Public Property ---
	
	/// <summary>
	/// XMpLantItemの種類
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.SpiralDuct; }
	}
	
	/// <summary>
	/// パーツか、経路となるアイテムかのフラグ
	/// </summary>
	public override bool IsRoute
	{
		get { return true; }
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
		
		// The lookup key is the nominal diameter plus 2.0, so a nominal 200 searches with 202;
		// this runs before the early return below.
		int sizeIndex = this.GetNearValueIndex( result, NominalDiameter + 2.0 );
		
		// A non-zero Size that came with piping info is kept; InsulationThickness is then set to
		// -1.0.
		if(isPipingInfo && !Calc.IsNearZero( this.Size ))
		{
			if(useInsulationThickness)
			{
				InsulationThickness = -1.0;
			}
			
			return;
		}
		
		// 内径以上にある
		if(useInsulationThickness && 0 < sizeIndex)
		{
			// Steps down the table while the entry is not below the nominal diameter, stopping at
			// index 0: with entries 150, 200, 250, nominal 210 and index 2, 250 is skipped and 200
			// is kept.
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
				// Half the gap, rounded: (210 - 200) * 0.5 gives 5.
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
