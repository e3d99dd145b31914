/*
 * Snaps both ends of a spiral duct reducer to entries of the "スパイラルダクト系" table. Each end is
 * rounded and stored first, then looked up with 2.0 taken off its diameter.
 */
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// スパイラルダクトレデューサーオブジェクトです。
	/// </summary>
public class XMpLantSpiralDuctReducer:XMpLantReducer
{
		
	#region --- Public Property ---

	/// <summary>
	/// XMpLantItemの種類
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.SpiralDuctReducer; }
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
		double[] resultS = sizeTable.GetSizeArray( "スパイラルダクト系" );

		// 大径側サイズ
		double radius2 = Calc.Round( this.Radius2 );
		this.Radius2 = radius2;
		// Radius2 is a radius: it is doubled for the key (100 gives 198) and set back to half the
		// chosen entry.
		int sizeIndex = this.GetNearValueIndex( resultS, radius2 * 2.0 - 2.0 );
		this.Radius2 = resultS[ sizeIndex ] * 0.5;
		
		double reducerDiameter = Calc.Round( this.ReducerDiameter );
		this.ReducerDiameter = reducerDiameter;
		// ReducerDiameter is already a diameter, so it takes the chosen entry unchanged.
		sizeIndex = this.GetNearValueIndex( resultS, reducerDiameter - 2.0 );
		this.ReducerDiameter = resultS[ sizeIndex ];
	}
	
	#endregion
}
}
