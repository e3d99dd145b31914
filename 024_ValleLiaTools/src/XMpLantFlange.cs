/*
 * Loads one flange's sizes and geometry from an XML element and answers the geometric queries that
 * other items use to connect to it. The flange runs from Position.Location along Position.Axis for
 * Length. Load fills FlangeDiameter, FlangeThickness, RadiusRef and Length. CorrectSize then turns
 * RadiusRef into the table size that Size returns, so it must run after Load. CorrectVector snaps
 * the axis direction.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;
	using System.Xml;

	public class XMpLantFlange : XMpLantItem
	{
		/// <summary>
		/// Holds the value behind Size. Load never sets it; it is set only by CorrectSize or by the
		/// Size setter.
		/// </summary>
		private double size;

		public double RadiusRef;

		public double Length;

		public double FlangeDiameter;

		public double FlangeThickness;

		public override XMpLantItemTypes XMpLantItemType
		{
			get
			{
				return XMpLantItemTypes.Flange;
			}
		}

		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				// The centre is halfway along the axis: with Location (0,0,0), Axis (1,0,0) and
				// Length 100, CenterPoint is (50,0,0) and EndPoint is (100,0,0).
				ValleLia.Math.Point point = this.Position.Axis * this.Length * 0.5;
				ValleLia.Math.Point centerPoint = this.Position.Location + point;
				GC.KeepAlive(this);
				return centerPoint;
			}
		}

		public ValleLia.Math.Point StartPoint
		{
			get
			{
				return this.Position.Location;
			}
		}

		public ValleLia.Math.Point EndPoint
		{
			get
			{
				ValleLia.Math.Point point = this.Position.Axis * this.Length;
				ValleLia.Math.Point endPoint = this.Position.Location + point;
				GC.KeepAlive(this);
				return endPoint;
			}
		}

		public override double Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

		public XMpLantFlange()
		{
		}
		/// <summary>
		/// Returns false only when base.Load fails. Child elements with other names are ignored,
		/// and a fuller name that repeats overwrites the earlier value.
		/// </summary>
		public override bool Load(XmlElement xmlElement)
		{
			if (!base.Load(xmlElement))
			{
				return false;
			}
			foreach (XmlNode childNode in xmlElement.ChildNodes)
			{
				XmlElement xmlElement1 = childNode as XmlElement;
				if (xmlElement1 == null)
				{
					continue;
				}
				string name = xmlElement1.Name;
				string str = "FlangeDiameter";
				if (name == str)
				{
					string attribute = xmlElement1.GetAttribute("Units");
					string attribute1 = xmlElement1.GetAttribute("Value");
					this.FlangeDiameter = base.GetLength(attribute, attribute1);
				}
				else
				{
					string name1 = xmlElement1.Name;
					string str1 = "FlangeThickness";
					if (name1 == str1)
					{
						string attribute2 = xmlElement1.GetAttribute("Units");
						string attribute3 = xmlElement1.GetAttribute("Value");
						this.FlangeThickness = base.GetLength(attribute2, attribute3);
					}
					else
					{
						string name2 = xmlElement1.Name;
						string str2 = "GenericAttributes";
						if (name2 == str2)
						{
							foreach (XmlNode childNode1 in xmlElement1.ChildNodes)
							{
								XmlElement xmlElement2 = childNode1 as XmlElement;
								if (xmlElement2 == null)
								{
									continue;
								}
								string attribute4 = xmlElement2.GetAttribute("Name");
								// RadiusRef and Length are plain numbers read from
								// GenericAttributes entries matched by their Name attribute;
								// unlike the diameter and thickness, no unit conversion is
								// applied.
								if (attribute4 == "RadiusRef")
								{
									this.RadiusRef = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
								}
								else if (attribute4 == "Length")
								{
									this.Length = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		public override void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
		{
			// RadiusRef is rounded and stored back, then doubled so the table is looked up by
			// diameter; the rounded RadiusRef stays a radius.
			double size = Calc.Round(this.RadiusRef);
			this.RadiusRef = size;
			this.size = outsideSizeTable.GetSize(size * 2, 2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Every id gets the centre point, so both connections of the flange share one location.
		/// </summary>
		public override Point GetConnetPoint(int id)
		{
			return this.CenterPoint;
		}

		/// <summary>
		/// Connection 0 faces back along the axis and connection 1 faces forward; any other
		/// connection number yields Point.Empty.
		/// </summary>
		public override Point GetConnetVector(int id)
		{
			int connetNo = base.GetConnetNo(id);
			if (connetNo == 0)
			{
				Point axis = -this.Position.Axis;
				GC.KeepAlive(this);
				return axis;
			}
			if (connetNo == 1)
			{
				GC.KeepAlive(this);
				return this.Position.Axis;
			}
			Point empty = Point.Empty;
			GC.KeepAlive(this);
			return empty;
		}

		public override void CorrectVector(double epsAngle, bool correctTilt)
		{
			this.Position.Axis = base.GetCorrectVector(this.Position.Axis, epsAngle, false);
		}
	}
}
