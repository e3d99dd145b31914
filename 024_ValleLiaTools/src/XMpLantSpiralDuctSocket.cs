/*
 * Rounds a spiral duct socket's size and replaces it with an entry of the "スパイラルダクト系" table.
 */
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// スパイラルダクトソケットオブジェクトです。
	/// </summary>
public class XMpLantSpiralDuctSocket:XMpLantSocket
{
		
	#region --- Public Property ---

	/// <summary>
	/// XMpLantItemの種類
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.SpiralDuctSocket; }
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
		this.size = Calc.Round( this.size );

		// ASSY名からスパイラルダクトサイズ取得
		double[] resultS = sizeTable.GetSizeArray( "スパイラルダクト系" );
		
		// サイズ取得
		int sizeIndex = this.GetNearValueIndex( resultS, this.size * 2.0 - 2.0 );
		
		this.size = resultS[ sizeIndex ];
	}
	
	#endregion
}
}
