using System;
using System.Xml;
using ValleLia.Math;


namespace ValleLia.Tools
{
	/// <summary>
	/// XMpLantBlockオブジェクトです。
	/// </summary>
public class XMpLantBlock:XMpLantItem
{

	#region --- Public Property ---

	/// <summary>
	/// Z軸のベクトルを取得・設定します
	/// </summary>
	public Point Axis2;
	
	/// <summary>
	/// X軸のベクトルを取得・設定します
	/// </summary>
	public Point Axis3;

	/// <summary>
	/// Xのスパンを取得・設定します
	/// </summary>
	public double Xlen;
	
	/// <summary>
	/// Yのスパンを取得・設定します
	/// </summary>
	public double Ylen;
	
	/// <summary>
	/// Zのスパンを取得・設定します
	/// </summary>
	public double Zlen;

	#endregion

	#region --- Public Property ---

	/// <summary>
	/// 種類を取得します。
	/// </summary>
	public override XMpLantItemTypes XMpLantItemType
	{
		get { return XMpLantItemTypes.Block; }
	}

	#endregion

	#region --- Public Method ---

	/// <summary>
	/// XMpLantBlockオブジェクトを作成します。
	/// XmlElementからXMpLantBlockオブジェクトを作成します。
	/// << ItemDetail >> [Block]
	/// Axis2_X = 単位ベクトルX                  (M1 UnitVector Number)
	/// Axis2_Y = 単位ベクトルY                  (M1 UnitVector Number)
	/// Axis2_Z = 単位ベクトルZ                  (M1 UnitVector Number)
	/// Axis3_X = 単位ベクトルX                  (M1 UnitVector Number)
	/// Axis3_Y = 単位ベクトルY                  (M1 UnitVector Number)
	/// Axis3_Z = 単位ベクトルZ                  (M1 UnitVector Number)
	/// Xlen    = Xのスパン（要素の属性）
	/// Ylen    = Yのスパン（要素の属性）
	/// Zlen    = Zのスパン（要素の属性）
	/// </summary>
	/// <returns>処理終了コードを返します。（trueノーマルエンド／falseアブノーマルエンド）</returns>
	public override bool Load(System.Xml.XmlElement xmlElement)
	{
		if(!base.Load(xmlElement))
		{
			return false;
		}
		// The spans are read from attributes on the element itself, not from GenericAttributes,
		// and a missing one goes through StringConvert like any other value.
		this.Xlen = StringConvert.ToDouble(xmlElement.GetAttribute("Xlen"));
		this.Ylen = StringConvert.ToDouble(xmlElement.GetAttribute("Ylen"));
		this.Zlen = StringConvert.ToDouble(xmlElement.GetAttribute("Zlen"));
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
							string attributesName = element.GetAttribute("Name");
							// Axis components absent from the file keep their previous values, so
							// a partly given axis is only partly overwritten.
							if(attributesName == "Axis2_X")
							{
								this.Axis2.X = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis2_Y")
							{
								this.Axis2.Y = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis2_Z")
							{
								this.Axis2.Z = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis3_X")
							{
								this.Axis3.X = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis3_Y")
							{
								this.Axis3.Y = StringConvert.ToDouble(element.GetAttribute("Value"));
							}
							if(attributesName == "Axis3_Z")
							{
								this.Axis3.Z = StringConvert.ToDouble(element.GetAttribute("Value"));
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
	/// <param name="correctTilt">傾きの補正するか(立ち上がり立ち下がりがある場合、補正しない)</param>
	public override void CorrectVector(double epsAngle, bool correctTilt)
	{
		//----------------------------------
		// 配管平面に射影
		//----------------------------------
		// 始点
		Point correctAxis1 = this.GetCorrectVector( this.Position.Axis, epsAngle, false );
		// All three axes are projected independently with tilt correction off, whatever
		// correctTilt is; they are not re-orthogonalised, so the block frame may lose
		// perpendicularity.
		this.Position.Axis = correctAxis1;
		// 終点
		Point correctAxis2 = this.GetCorrectVector( this.Axis2, epsAngle, false );
		this.Axis2 = correctAxis2;
		// 終点２
		Point correctAxis3 = this.GetCorrectVector( this.Axis3, epsAngle, false );
		this.Axis3 = correctAxis3;
		
	}
	
	#endregion
}
}
