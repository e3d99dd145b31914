/*
 * Optional limits for the measured moves in MeasureArg. Each setter stores the value and raises
 * its IsSet flag, and MeasureArg only applies a limit whose flag is set, so an unset limit, which
 * defaults to false, means no limit. The flags are public fields, so a limit can be switched off
 * again without changing its value.
 */
namespace ValleLia.Entities;

/// <summary> 寸法測定移動処理オプション</summary>
public class MeasureMoveOption
{
	/// <summary>幅</summary>
	private double maxWidth;

	/// <summary>半径</summary>
	private double maxRadius;

	/// <summary>半径</summary>
	private double minRadius;

	/// <summary>高さ</summary>
	private double minHeight;

	/// <summary>幅</summary>
	private double minWidth;

	/// <summary>深さ</summary>
	private double minDepth;

	/// <summary>設定チェック</summary>
	public bool IsSetMaxWidth;

	/// <summary>設定チェック</summary>
	public bool IsSetMaxRadius;

	/// <summary>設定チェック</summary>
	public bool IsSetMinRadius;

	/// <summary>設定チェック</summary>
	public bool IsSetMinHeight;

	/// <summary>設定チェック</summary>
	public bool IsSetMinWidth;

	/// <summary>設定チェック</summary>
	public bool IsSetMinDepth;

	/// <summary>幅</summary>
	public double MaxWidth
	{
		get
		{
			return maxWidth;
		}
		set
		{
			// Assigning any value, zero included, switches the limit on; the same holds for every
			// setter in this class.
			maxWidth = value;
			IsSetMaxWidth = true;
		}
	}

	/// <summary>半径</summary>
	public double MaxRadius
	{
		get
		{
			return maxRadius;
		}
		set
		{
			maxRadius = value;
			IsSetMaxRadius = true;
		}
	}

	/// <summary>半径</summary>
	public double MinRadius
	{
		get
		{
			return minRadius;
		}
		set
		{
			minRadius = value;
			IsSetMinRadius = true;
		}
	}

	/// <summary>高さ</summary>
	public double MinHeight
	{
		get
		{
			return minHeight;
		}
		set
		{
			minHeight = value;
			IsSetMinHeight = true;
		}
	}

	/// <summary>幅</summary>
	public double MinWidth
	{
		get
		{
			return minWidth;
		}
		set
		{
			minWidth = value;
			IsSetMinWidth = true;
		}
	}

	/// <summary>深さ</summary>
	public double MinDepth
	{
		get
		{
			return minDepth;
		}
		set
		{
			minDepth = value;
			IsSetMinDepth = true;
		}
	}
}
