/*
 * Loads a tee from XML and answers queries about its three connections. Position.Location is the
 * centre; the run extends Length1 each way along Position.Axis, and the branch ends at Location
 * plus Axis3. Load reads the main and branch diameters, the sweep angle and the Axis3 components.
 * CorrectSize maps the two diameters to table sizes, sizeM and sizeB, and Size exposes sizeM.
 * CorrectVector snaps the run axis and the branch direction.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;
	using System.Xml;

	public class XMpLantTee : XMpLantItem
	{
		/// <summary>
		/// sizeM and sizeB are the table sizes for the run and branch, filled by CorrectSize or the
		/// property setters.
		/// </summary>
		protected double sizeM;

		protected double sizeB;

		public double Length1;

		/// <summary>
		/// The branch as a full vector whose length reaches the branch end; the direction reported
		/// for the branch is its unit vector.
		/// </summary>
		public ValleLia.Math.Point Axis3;

		public double NominalDiameter;

		public double BranchDiameter;

		public double Angle;

		public override XMpLantItemTypes XMpLantItemType
		{
			get
			{
				return XMpLantItemTypes.Tee;
			}
		}

		public ValleLia.Math.Point StartPoint
		{
			get
			{
				// With Location (0,0,0), Axis (1,0,0) and Length1 100, StartPoint is (100,0,0) and
				// EndPoint is (−100,0,0), symmetric about the centre.
				ValleLia.Math.Point point = this.Position.Axis * this.Length1;
				ValleLia.Math.Point startPoint = this.Position.Location + point;
				GC.KeepAlive(this);
				return startPoint;
			}
		}

		public ValleLia.Math.Point EndPoint
		{
			get
			{
				ValleLia.Math.Point point = this.Position.Axis * this.Length1;
				ValleLia.Math.Point endPoint = this.Position.Location - point;
				GC.KeepAlive(this);
				return endPoint;
			}
		}

		public ValleLia.Math.Point BrunchPoint
		{
			get
			{
				// For example, Axis3 (0,80,0) puts the branch end at (0,80,0), and
				// GetConnetVector(2) gives (0,1,0).
				ValleLia.Math.Point brunchPoint = this.Position.Location + this.Axis3;
				GC.KeepAlive(this);
				return brunchPoint;
			}
		}

		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				return this.Position.Location;
			}
		}

		public double SizeM
		{
			get
			{
				return this.sizeM;
			}
			set
			{
				this.sizeM = value;
			}
		}

		public double SizeB
		{
			get
			{
				return this.sizeB;
			}
			set
			{
				this.sizeB = value;
			}
		}

		/// <summary>
		/// Size is the run size only; the branch size is available through SizeB.
		/// </summary>
		public override double Size
		{
			get
			{
				return this.sizeM;
			}
			set
			{
				this.sizeM = value;
			}
		}

		public XMpLantTee()
		{
		}
		/// <summary>
		/// Returns false only if base.Load fails. Unknown element or attribute names are ignored,
		/// and an Axis3 component that is absent keeps its previous value.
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
				string str = xmlElement1.Name;
				string str1 = "NominalDiameter";
				if (str == str1)
				{
					string attribute = xmlElement1.GetAttribute("Units");
					string attribute1 = xmlElement1.GetAttribute("Value");
					this.NominalDiameter = base.GetLength(attribute, attribute1);
				}
				else
				{
					string str2 = xmlElement1.Name;
					string str3 = "BranchDiameter";
					if (str2 == str3)
					{
						string attribute2 = xmlElement1.GetAttribute("Units");
						string str4 = xmlElement1.GetAttribute("Value");
						this.BranchDiameter = base.GetLength(attribute2, str4);
					}
					else
					{
						string str5 = xmlElement1.Name;
						string str6 = "SweepAngle";
						if (str5 == str6)
						{
							string attribute3 = xmlElement1.GetAttribute("Units");
							string attribute4 = xmlElement1.GetAttribute("Value");
							this.Angle = base.GetAngle(attribute3, attribute4);
						}
						else
						{
							string str7 = xmlElement1.Name;
							string str8 = "GenericAttributes";
							if (str7 == str8)
							{
								foreach (XmlNode childNode1 in xmlElement1.ChildNodes)
								{
									XmlElement xmlElement2 = childNode1 as XmlElement;
									if (xmlElement2 == null)
									{
										continue;
									}
									string attribute5 = xmlElement2.GetAttribute("Name");
									if (attribute5 == "Length1")
									{
										this.Length1 = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
									}
									else if (attribute5 == "Axis3_X")
									{
										this.Axis3.X = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
									}
									else if (attribute5 == "Axis3_Y")
									{
										this.Axis3.Y = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
									}
									else if (attribute5 == "Axis3_Z")
									{
										this.Axis3.Z = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
									}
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
			this.NominalDiameter = Calc.Round(this.NominalDiameter);
			this.BranchDiameter = Calc.Round(this.BranchDiameter);
			this.sizeM = outsideSizeTable.GetSize(this.NominalDiameter, 2);
			// A branch diameter of zero, for example when the element is absent, makes the branch
			// the same size as the run.
			if (Calc.IsNearZero(this.BranchDiameter))
			{
				this.sizeB = this.sizeM;
			}
			else
			{
				this.sizeB = outsideSizeTable.GetSize(this.BranchDiameter, 2);
			}
			GC.KeepAlive(this);
		}

		public override Point GetConnetPoint(int id)
		{
			int connetNo = base.GetConnetNo(id);
			if (connetNo == 0)
			{
				return this.StartPoint;
			}
			if (connetNo == 1)
			{
				return this.EndPoint;
			}
			if (connetNo == 2)
			{
				return this.BrunchPoint;
			}
			Point empty = Point.Empty;
			GC.KeepAlive(this);
			return empty;
		}

		public override Point GetConnetVector(int id)
		{
			int connetNo = base.GetConnetNo(id);
			// Each direction points outward from its own end: +Axis at StartPoint, −Axis at
			// EndPoint and the branch direction at BrunchPoint. Unknown numbers yield Point.Empty.
			if (connetNo == 0)
			{
				return this.Position.Axis;
			}
			if (connetNo == 1)
			{
				Point axis = -this.Position.Axis;
				GC.KeepAlive(this);
				return axis;
			}
			if (connetNo == 2)
			{
				Point point = this.Axis3.UnitVector();
				GC.KeepAlive(this);
				return point;
			}
			Point empty = Point.Empty;
			GC.KeepAlive(this);
			return empty;
		}

		public override void CorrectVector(double epsAngle, bool correctTilt)
		{
			this.Position.Axis = this.GetCorrectVector(this.Position.Axis, epsAngle, false);
			// Only Axis3's direction is snapped; multiplying by its old length keeps BrunchPoint
			// at the same distance from the centre.
			this.Axis3 = this.GetCorrectVector(this.Axis3.UnitVector(), epsAngle, false) * this.Axis3.Length();
			GC.KeepAlive(this);
		}

		public override void Copy(XMpLantItem source)
		{
			XMpLantTee xMpLantTee = source as XMpLantTee;
			// A source of another type is ignored, and base.Copy is not called for it either.
			if (xMpLantTee != null)
			{
				base.Copy(source);
				this.sizeM = xMpLantTee.sizeM;
				this.sizeB = xMpLantTee.sizeB;
				this.Length1 = xMpLantTee.Length1;
				this.Axis3 = xMpLantTee.Axis3;
				this.NominalDiameter = xMpLantTee.NominalDiameter;
				this.BranchDiameter = xMpLantTee.BranchDiameter;
				this.Angle = xMpLantTee.Angle;
			}
		}
	}
}
