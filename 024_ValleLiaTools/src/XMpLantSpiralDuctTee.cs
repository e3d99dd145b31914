using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// スパイラルダクトティーオブジェクトです。
	/// </summary>
public class XMpLantSpiralDuctTee:XMpLantTee
{

	#region --- Public Property ---

	/// <summary>
	/// XMpLantItemの種類
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.SpiralDuctTee; }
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
		// Both diameters are rounded before lookup, and each is matched at its value minus 2.0.
		this.NominalDiameter = Calc.Round( this.NominalDiameter );
		this.BranchDiameter = Calc.Round( this.BranchDiameter );
		// ASSY名からスパイラルダクトサイズ取得
		double[] resultS = sizeTable.GetSizeArray( "スパイラルダクト系" );
		
		// 主管サイズ
		int sizeIndex = this.GetNearValueIndex( resultS, this.NominalDiameter - 2.0 );
		this.sizeM = resultS[ sizeIndex ];

		// 分岐部サイズ
		if(Calc.IsNearZero( this.BranchDiameter ))
		{
			// With no branch diameter, sizeB takes the main size
			// just looked up.
			this.sizeB = this.sizeM;
		}
		else
		{
			sizeIndex = this.GetNearValueIndex( resultS, this.BranchDiameter - 2.0 );
			this.sizeB = resultS[ sizeIndex ];
		}
	}
	
	#endregion
}
}
