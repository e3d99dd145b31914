/*
 * Loads a pipe bend from XML and serves its geometry and sizing to callers that link items
 * together. The bend starts at Position.Location, runs along Position.Axis for Length1 to a corner
 * point, then follows Axis2 to the far end. Load reads diameters, radius, bend angle and the Axis2
 * components. CorrectSize picks a table entry and insulation thickness from NominalDiameter.
 * CorrectVector snaps both legs and squares them to 90 or 45 in plan. The elbow tests classify the
 * bend by the angle between its two legs.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;
	using System.Xml;

	public class XMpLantPipeBend : XMpLantItem
	{
		/// <summary>
		/// The bend angle as read from the BendAngle element; the Angle property does not use it
		/// and instead measures it from Axis2 and Position.Axis.
		/// </summary>
		private double angle;

		protected double size;

		public double Length1;

		/// <summary>
		/// The second leg as a full vector whose length is the leg length, not a unit direction;
		/// EndPoint adds it to CenterPoint unchanged.
		/// </summary>
		public ValleLia.Math.Point Axis2;

		public double NominalDiameter;

		public double Radius;

		/// <summary>
		/// Matches the tolerance of 5 that IsElbow90, IsElbow45 and IsFlexibleElbow pass as a
		/// literal.
		/// </summary>
		public const double AngleEpsilon = 5;

		public override XMpLantItemTypes XMpLantItemType
		{
			get
			{
				return XMpLantItemTypes.PipeBend;
			}
		}

		public double Angle
		{
			get
			{
				// Measured between the two legs, so it reflects any change CorrectVector has made
				// to either vector.
				double angle = Point.Angle(this.Position.Axis, this.Axis2);
				GC.KeepAlive(this);
				return angle;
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
				// Example: Location (0,0,0), Axis (1,0,0), Length1 200 and Axis2 (0,150,0) give
				// corner (200,0,0) and end (200,150,0), and Angle compares as 90.
				ValleLia.Math.Point endPoint = this.CenterPoint + this.Axis2;
				GC.KeepAlive(this);
				return endPoint;
			}
		}

		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				ValleLia.Math.Point point = this.Position.Axis * this.Length1;
				ValleLia.Math.Point centerPoint = this.Position.Location + point;
				GC.KeepAlive(this);
				return centerPoint;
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

		public XMpLantPipeBend()
		{
		}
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
					string str3 = "BendAngle";
					if (str2 == str3)
					{
						string attribute2 = xmlElement1.GetAttribute("Units");
						string str4 = xmlElement1.GetAttribute("Value");
						this.angle = base.GetAngle(attribute2, str4);
					}
					else
					{
						string str5 = xmlElement1.Name;
						string str6 = "Radius";
						if (str5 == str6)
						{
							string attribute3 = xmlElement1.GetAttribute("Units");
							string attribute4 = xmlElement1.GetAttribute("Value");
							this.Radius = base.GetLength(attribute3, attribute4);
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
									else if (attribute5 == "Axis2_X")
									{
										this.Axis2.X = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
									}
									else if (attribute5 == "Axis2_Y")
									{
										this.Axis2.Y = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
									}
									else if (attribute5 == "Axis2_Z")
									{
										this.Axis2.Z = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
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
			// When piping info already holds a nonzero size, that size is kept and, with
			// insulation in use, InsulationThickness is set to -1; otherwise the size is taken
			// from the table.
			if (isPipingInfo && !Calc.IsNearZero(this.Size))
			{
                if (useInsulationThickness)
                {
                    this.InsulationThickness = -1;
                }
            }
			else
			{
                // A negative index means no table entry matches NominalDiameter, so size becomes 0
                // and InsulationThickness is left unchanged.
                if (0 > outsideSizeTable.GetOutsideSizeIndex(this.NominalDiameter, 2))
                {
                    this.size = 0;
                }
                else
                {
                    int sizeIndex = outsideSizeTable.GetOutsideSizeIndex(this.NominalDiameter, 2);

                    if (useInsulationThickness)
                    {
                        // Steps the index down until this entry or the one below it has an
                        // OutsideSize at least 25 under NominalDiameter, stopping at index 0.
                        // Example: NominalDiameter 140, with entries 5, 4 and 3 at 139.8, 130 and
                        // 114.3: at 5, the gaps 0.2 and 10 are both under 25, so it steps to 4; at
                        // 4, the gap 10 is under 25 but the gap 25.7 is not, so it stops at 4.
                        while (0 < sizeIndex)
                        {
                            if (this.NominalDiameter - outsideSizeTable[sizeIndex].OutsideSize >= 25.0)
                            {
                                break;
                            }
                            if (this.NominalDiameter - outsideSizeTable[sizeIndex - 1].OutsideSize >= 25.0)
                            {
                                break;
                            }
                            sizeIndex--;
                        }
                    }

                    this.size = outsideSizeTable[sizeIndex].Size;
                    if (useInsulationThickness)
                    {
                        if (this.size >= this.NominalDiameter)
                        {
                            this.InsulationThickness = 0;
                        }
                        else
                        {
                            // Half the gap between NominalDiameter and the chosen OutsideSize; in
                            // the example above, (140 − 130) × 0.5 = 5.
                            this.InsulationThickness = ValleLia.Math.Calc.Round((this.NominalDiameter - outsideSizeTable[sizeIndex].OutsideSize) * 0.5, 0);
                        }
                    }
                }

			}
		}

		public bool IsElbow90()
		{
			bool isElbow90 = Calc.IsNearValue(this.Angle, 90, 5);
			GC.KeepAlive(this);
			return isElbow90;
		}

		public bool IsElbow45()
		{
			bool isElbow45 = Calc.IsNearValue(this.Angle, 45, 5);
			GC.KeepAlive(this);
			return isElbow45;
		}

		public bool IsFlexibleElbow()
		{
			bool isFlexible;
			// True only when the angle is near 45 and not near 90.
			if (!Calc.IsNearValue(this.Angle, 90, 5))
			{
				isFlexible = (!Calc.IsNearValue(this.Angle, 45, 5) ? false : true);
			}
			else
			{
				isFlexible = false;
			}
			GC.KeepAlive(this);
			return isFlexible;
		}

		public override Point GetConnetPoint(int id)
		{
			int connetNo = base.GetConnetNo(id);
			if (connetNo == 0)
			{
				return this.Position.Location;
			}
			if (connetNo == 1)
			{
				return this.EndPoint;
			}
			Point empty = Point.Empty;
			GC.KeepAlive(this);
			return empty;
		}

		public override Point GetConnetVector(int id)
		{
			int connetNo = base.GetConnetNo(id);
			if (connetNo == 0)
			{
				Point point = -this.Position.Axis;
				GC.KeepAlive(this);
				return point;
			}
			if (connetNo == 1)
			{
				Point point1 = this.Axis2.UnitVector();
				GC.KeepAlive(this);
				return point1;
			}
			Point point2 = Point.Empty;
			GC.KeepAlive(this);
			return point2;
		}

		public override void CorrectVector(double epsAngle, bool correctTilt)
		{
			// Position.Axis is snapped as a direction; Axis2 is snapped as a unit vector and then
			// scaled back to its old length so that EndPoint keeps its leg length.
			this.Position.Axis = this.GetCorrectVector(this.Position.Axis, epsAngle, false);
			//
			// Axis2が方向ベクトルなので単位ベクトルに補正してから正しい長さに
			// 補正する
			//
			this.Axis2 = this.GetCorrectVector(this.Axis2.UnitVector(), epsAngle, false) * this.Axis2.Length();
			// Plan squaring is skipped when either leg is vertical. If Axis2 already lies along X
			// or Y in plan, Position.Axis is turned to match it; otherwise Axis2 is turned
			// relative to Position.Axis. Angle is read once, after snapping.
			if (!this.Position.Axis.IsParallel(Point.ZVector) && !this.Axis2.IsParallel(Point.ZVector))
			{
				double angle = this.Angle;
				if (Point.IsParallelXY(this.Axis2, Point.XVector, epsAngle) || Point.IsParallelXY(this.Axis2, Point.YVector, epsAngle))
				{
					if (Calc.IsNearValue(angle, 90, epsAngle))
					{
						XMpLantItem.SetVectorAngleXY(this.Axis2, 90, ref this.Position.Axis);
					}
					else if (Calc.IsNearValue(angle, 45, epsAngle))
					{
						XMpLantItem.SetVectorAngleXY(this.Axis2, 45, ref this.Position.Axis);
					}
				}
				else if (Calc.IsNearValue(angle, 90, epsAngle))
				{
					XMpLantItem.SetVectorAngleXY(this.Position.Axis, 90, ref this.Axis2);
				}
				else if (Calc.IsNearValue(angle, 45, epsAngle))
				{
					XMpLantItem.SetVectorAngleXY(this.Position.Axis, 45, ref this.Axis2);
				}
			}
			GC.KeepAlive(this);
		}

		public override void Copy(XMpLantItem source)
		{
			// A source of another type is ignored entirely, and base.Copy is not called for it
			// either.
			XMpLantPipeBend xMpLantPipeBend = source as XMpLantPipeBend;
			if (xMpLantPipeBend != null)
			{
				base.Copy(source);
				this.size = xMpLantPipeBend.size;
				this.angle = xMpLantPipeBend.angle;
				this.Length1 = xMpLantPipeBend.Length1;
				this.Axis2 = xMpLantPipeBend.Axis2;
				this.NominalDiameter = xMpLantPipeBend.NominalDiameter;
				this.Radius = xMpLantPipeBend.Radius;
			}
		}
	}
}
