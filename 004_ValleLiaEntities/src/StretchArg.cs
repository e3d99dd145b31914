/*
 * Carries the inputs of a stretch operation: a drawing surface, the selected range and the move
 * vector. GetStretchValue measures how much of MoveVector lies along a given move once that move
 * is flattened onto the surface.
 */
using System;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Entities;

/// <summary> 伸縮引数クラス </summary>
public class StretchArg
{
	/// <summary>描画サフェス</summary>
	public IDrawingSurface DrawingSurface;

	/// <summary>移動範囲</summary>
	public Rectangle SelectRange;

	/// <summary>移動ベクトル</summary>
	public Point MoveVector;

	/// <summary>伸縮に対するVM側で使う設定フラグ</summary>
	public bool IsStretch;

	/// <summary>値を初期化する</summary>
	public void InitArg()
	{
		IsStretch = false;
	}

	/// <summary>移動範囲から伸縮値を算出する</summary>
	public double GetStretchValue(Point moveVector)
	{
		var mm = DrawingSurface.TransformMatrix;
		// Transforming into surface space, dropping Z and transforming back projects the move onto
		// the surface plane.
		var v = moveVector * mm;
		v.Z = 0;
		var rm = DrawingSurface.TransformReverseMatrix;
		v *= rm;
		var unitVector = v.UnitVector();
		var comp = MoveVector.ComponentsOfVector(unitVector);

		double rate;
		// Rate is the component of MoveVector along the flattened direction divided by its length:
		// a component of 4 on a length of 2 gives 2. A length near zero gives 0.
		if (!Calc.IsNearZero(v.Length()))
		{
			rate = comp / v.Length();
		}
		else
		{
			rate = 0;
		}

		GC.KeepAlive(this);
		return rate;
	}
}
