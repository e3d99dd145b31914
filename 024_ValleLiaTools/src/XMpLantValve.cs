/*
 * Models a valve whose second direction, handle direction, type and Length1 are read from
 * GenericAttributes. The connector points and vectors are computed from Position, Length1 and
 * Axis2, and these differ between angle and straight valves. CorrectVector and CorrectVectorByPipe
 * realign the axes, and CorrectVectorByPipe takes the neighbouring items' directions.
 * GetValveAngle measures the handle roll, and CorrectHandleVector snaps that roll to 45 degrees
 * and rebuilds the handle from it. GetValveCEQCode yields three numbers, taken from StandardName
 * when it holds a C-code and from the valve type otherwise.
 */
using ValleLia.Math;
using System;


namespace ValleLia.Tools
{
	/// <summary>
	/// XMpLantValveオブジェクトです。
	/// </summary>
public class XMpLantValve:XMpLantItem
{

	#region --- Public Property ---

	/// <summary>
	/// 配管No2側の方向ベクトル
	/// </summary>
	public Point Axis2;

	/// <summary>
	/// ハンドルの方向の単位ベクトル
	/// </summary>
	public Point AxisHandle;

	/// <summary>
	/// バルブのタイプ
	/// </summary>
	public XMpLantValveTypes Type;

	/// <summary>
	/// 配管No1から弁の中心までの距離
	/// </summary>
	public double Length1;

	#endregion

	#region --- Public Property ---

	/// <summary>
	/// 種類を取得します。
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.Valve; }
	}

	#endregion

	#region --- Public Method ---
	/// <summary>
	/// 弁CEQコードを取得します。
	/// </summary>
	public int[] GetValveCEQCode()
	{
		// The three slots start at zero and are either all parsed from the name or all taken from
		// the type defaults.
		int[] ceq = new int[3];
		if(!string.IsNullOrEmpty(StandardName))
		{
			string[] names = StandardName.Split(',');
			// StandardName needs more than three comma fields. The third field, with hyphens
			// removed, must be longer than six characters and start with "C". Its character pairs
			// at 1, 3 and 5 fill the slots, so "C-01-02-03" becomes "C010203" and yields "01",
			// "02" and "03".
			if(names.Length > 3)
			{
				string ceqCode = names[2].Trim();
				ceqCode = ceqCode.Replace( "-", "" );
				if(ceqCode.Length > 6)
				{
					if(ceqCode.Substring(0,1) == "C")
					{
						ceq[0] = StringConvert.ToInt32(ceqCode.Substring(1,2));
						ceq[1] = StringConvert.ToInt32(ceqCode.Substring(3,2));
						ceq[2] = StringConvert.ToInt32(ceqCode.Substring(5,2));
						return ceq;
					}
				}
			}
		}
		// Reached when the name is empty, has three or fewer fields, or its third field is not a
		// C-code.
		if(this.Type == XMpLantValveTypes.AngleValve)
		{
			ceq[0] = 2;
			ceq[1] = 1;
			ceq[2] = 6;
		}
		else
		{
			ceq[0] = 1;
			ceq[1] = 2;
			ceq[2] = 2;
		}
		return ceq;
	}


	/// <summary>
	/// XMpLantValveオブジェクトを作成します。
	/// XmlElementからXMpLantValveオブジェクトを作成します。
	/// << ItemDetail >> [Valve]
	/// Axis2_X = 単位ベクトルX                  (M1 UnitVector Number)
	/// Axis2_Y = 単位ベクトルY                  (M1 UnitVector Number)
	/// Axis2_Z = 単位ベクトルZ                  (M1 UnitVector Number)
	/// AxisHandle_X = ハンドルの方向の単位ベクトルX
	/// AxisHandle_Y = ハンドルの方向の単位ベクトルY
	/// AxisHandle_Z = ハンドルの方向の単位ベクトルZ
	/// Length1      = 配管No1から弁の中心までの距離        (M1 Integer)
	/// </summary>
	/// <returns>処理終了コードを返します。（trueノーマルエンド／falseアブノーマルエンド）</returns>
	public override bool Load(System.Xml.XmlElement xmlElement)
	{
		if(!base.Load(xmlElement))
		{
			return false;
		}
		foreach(System.Xml.XmlNode xmlNode in xmlElement.ChildNodes)
		{
			System.Xml.XmlElement node = xmlNode as System.Xml.XmlElement;
			if(node != null)
			{
				if(node.Name == "GenericAttributes")
				{
					foreach(System.Xml.XmlNode xmlNode1 in node.ChildNodes)
					{
						System.Xml.XmlElement element = xmlNode1 as System.Xml.XmlElement;
						if(element != null)
						{
							// Children are matched by their Name attribute and read from Value.
							// Unknown names are skipped, and a repeated name overwrites the
							// earlier value.
							string attributesName = element.GetAttribute("Name");
							if(attributesName == "Length1")
							{
								Length1 = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis2_X")
							{
								Axis2.X = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis2_Y")
							{
								Axis2.Y = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis2_Z")
							{
								Axis2.Z = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							//--------------------------------------------------
							if(attributesName == "AxisHandle_X")
							{
								AxisHandle.X = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "AxisHandle_Y")
							{
								AxisHandle.Y = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "AxisHandle_Z")
							{
								AxisHandle.Z = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							//----------------------
							if(attributesName == "Type")
							{
								string wType = element.GetAttribute("Value");
								// The match ignores case. Any other value, including an empty one,
								// becomes StraightValve, and without a Type attribute the field
								// keeps its prior value.
								if(wType.ToLower() == "anglevalve")
								{
									Type = XMpLantValveTypes.AngleValve;
								}
								else
								{
									Type = XMpLantValveTypes.StraightValve;
								}
							}
						}
					}
				}
			}
		}
		GC.KeepAlive( this );
		return true;
	}
	
	/// <summary>
	/// ベクトルを補正します。
	/// </summary>
	/// <param name="epsAngle">誤差</param>
	/// <param name="correctTilt">傾きの補正するか</param>
	public override void CorrectVector(double epsAngle, bool correctTilt)
	{
		Point axis2;
		Point unitAxis2;
		Point correctAxis2;
		//---------------------------------
		// 配管が構成する平面上へ射影
		//---------------------------------
		// 始点側
		Point correctAxis1 = this.GetCorrectVector( this.Position.Axis, epsAngle, false );
		this.Position.Axis = correctAxis1;
		// 終点側
		unitAxis2 = this.Axis2.UnitVector();
		correctAxis2 = this.GetCorrectVector( unitAxis2, epsAngle, false );
		axis2 = correctAxis2 * this.Axis2.Length();
		this.Axis2 = axis2;
		
		GC.KeepAlive( this );
	}

	/// <summary>
	/// サイズを補正します。
	/// </summary>
	public override void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
	{
	}
	
	/// <summary>
	/// 指定されたコネクタの接続位置を取得します。
	/// </summary>
	/// <param name="id">コネクタID</param>
	/// <returns>接続位置</returns>
	public override Point GetConnetPoint(int id)
	{
		// Only connector numbers 0 and 1 give a point; any other number returns Point.Empty.
		int no = GetConnetNo( id );
		if(no == 0)
		{
			return this.Position.Location;
		}
		else if(no == 1)
		{
			if(Type == XMpLantValveTypes.AngleValve)
			{
				// For an angle valve, the point lies Length1 along the start axis and then the
				// full Axis2 beyond it. With the location at the origin, axis (1,0,0), Length1 50
				// and Axis2 (0,80,0), this gives (50,80,0).
				Point valveVector = this.Position.Axis * Length1;
				Point point = this.Position.Location + valveVector + this.Axis2;
				
				GC.KeepAlive( this );
				return point;
			}
			else
			{
				// A straight valve's far connector lies 2 * Length1 along the start axis, at
				// (100,0,0) in the same example.
				Point valveVector = this.Position.Axis * Length1 * 2.0;
				Point point = this.Position.Location + valveVector;
				
				GC.KeepAlive( this );
				return point;
			}
		}
		
		Point empty = Point.Empty;
		
		GC.KeepAlive( this );
		return empty;
	}
	
	/// <summary>
	/// 指定されたコネクタの接続ベクトルを取得します。
	/// </summary>
	/// <param name="id">コネクタID</param>
	/// <returns>接続ベクトル</returns>
	public override Point GetConnetVector(int id)
	{
		int no = GetConnetNo( id );
		if(no == 0)
		{
			// Connector 0 faces outward, against the start axis.
			Point nVal = -this.Position.Axis;
			
			GC.KeepAlive( this );
			return nVal;
		}
		else if(no == 1)
		{
			
			// An angle valve's outlet follows the unit Axis2, while a straight valve's outlet
			// keeps the start axis.
			if(Type == XMpLantValveTypes.AngleValve)
			{
				Point unitAxis2 = this.Axis2.UnitVector();
				
				GC.KeepAlive( this );
				return unitAxis2;
			}
			GC.KeepAlive( this );
			return this.Position.Axis;
		}
		
		Point empty = Point.Empty;
		
		GC.KeepAlive( this );
		return empty;
	}
	
	/// <summary>
	/// 配管方向に合わせてベクトルを補正します。
	/// </summary>
	/// <param name="item1">配管No1に接続するアイテム</param>
	/// <param name="item2">配管No2に接続するアイテム</param>
	/// <param name="epsAngle">補正する幅</param>
	public void CorrectVectorByPipe(XMpLantItem item1, XMpLantItem item2, double epsAngle)
	{
		// ---------------------
		// ダクト方向ベクトル
		// ---------------------
		Point ductAxis1;
		Point ductAxis2;
		
		// A neighbour's direction is taken from the pipe's Vector when it is an XMpLantPipe, and
		// from its Position.Axis otherwise.
		XMpLantPipe pipeItem = item1 as XMpLantPipe;
		if(pipeItem != null)
		{
			ductAxis1 = pipeItem.Vector;
		}
		else
		{
			ductAxis1 = item1.Position.Axis;
		}
		
		pipeItem = item2 as XMpLantPipe;
		if(pipeItem != null)
		{
			ductAxis2 = pipeItem.Vector;
		}
		else
		{
			ductAxis2 = item2.Position.Axis;
		}
		
		// --------------------------
		// ダクトベクトルに射影
		// --------------------------
		// 始点
		Point newAxis1 = this.Position.Axis;
		// Only when the axis is parallel to the duct within epsAngle is it replaced by ductAxis1
		// scaled by ComponentsOfVector. It is normalised either way.
		if(Point.IsParallel( this.Position.Axis, ductAxis1, epsAngle ))
		{
			newAxis1 = ductAxis1 * this.Position.Axis.ComponentsOfVector( ductAxis1 );
		}
		Point unitAxis1 = newAxis1.UnitVector();
		this.Position.Axis = unitAxis1;
		
		if(this.Type == XMpLantValveTypes.AngleValve)
		{
			Point newAxis2 = this.Axis2;
			if(Point.IsParallel( this.Axis2, ductAxis2, epsAngle ))
			{
				Point unitVector = this.Axis2.UnitVector();
				newAxis2 = ductAxis2 * unitVector.ComponentsOfVector( ductAxis2 );
			}
			Point axis2 = newAxis2.UnitVector() * this.Axis2.Length();
			this.Axis2 = axis2;
		}
		else
		{
			// For a straight valve, Axis2 is rebuilt along the new start axis and scaled by its
			// old ComponentsOfVector on that axis.
			Point axis2 = this.Position.Axis * this.Axis2.ComponentsOfVector( this.Position.Axis );
			this.Axis2 = axis2;
		}
		
		GC.KeepAlive( this );
	}
	
	/// <summary>
	/// ハンドルの方向から弁の回転角度を取得します。
	/// </summary>
	public double GetValveAngle()
	{
		double roll;
		// When the start axis is near the XY plane, the handle's AngleXY is used directly.
		// Otherwise the handle is moved into a frame built from the start axis and its cross with
		// Vertical(), and measured there. Both paths end in Revise360.
		if(this.Position.Axis.IsNearXY())
		{
			roll = this.AxisHandle.AngleXY();
		}
		else
		{
			// 始点より上を向いているか下を向いているか / 垂直じゃない場合
			Point vec = Point.Cross( this.Position.Axis.Vertical(), this.Position.Axis );
			Point matrixAxisX = vec.UnitVector();
			Matrix mat = Matrix.ToPlane( this.Position.Axis, matrixAxisX );
			Point handleLocalVector = this.AxisHandle * mat;
			roll = handleLocalVector.AngleXY();
		}
		roll = Angle.Revise360(roll);
		
		GC.KeepAlive( this );
		return roll;
	}
	
	
	/// <summary>
	/// ハンドルの方向ベクトルを補正します。
	/// </summary>
	public void CorrectHandleVector()
	{
		// 現在の角度取得
		double roll = this.GetValveAngle();
		
		// 45度単位に丸める
		roll = Calc.Revise(roll, 45.0);
		
		if(this.Position.Axis.IsNearXY())
		{
			// The handle is rebuilt from the X vector and rotated about Z by the snapped roll.
			Point axisHandle = Point.XVector;
			this.AxisHandle = axisHandle;
			Matrix m = Matrix.RotationZ( roll );
			this.AxisHandle *= m;
		}
		else
		{
			Point minusAxis1 = -this.Position.Axis;
			// Cross(Z, -axis) gives a first perpendicular and Cross(-axis, that) a second one,
			// which is then rotated about the start axis by roll. The interim values stored in
			// AxisHandle are overwritten.
			Point matrixAxisXRaw = Point.Cross( Point.ZVector, minusAxis1 );
			Point matrixAxisX = matrixAxisXRaw.UnitVector();
			this.AxisHandle = matrixAxisX;
			Point matrixAxisYRaw = Point.Cross( -this.Position.Axis, this.AxisHandle );
			Point matrixAxisY = matrixAxisYRaw.UnitVector();
			this.AxisHandle = matrixAxisY;
			Matrix mat = Matrix.RotationV( this.Position.Axis, roll );
			this.AxisHandle *= mat;
		}
		
		GC.KeepAlive( this );
	}

	#endregion
}
}
