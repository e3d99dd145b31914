/*
 * Loads a reducer from XML and gives its two connection points and directions along one axis. Load
 * reads Radius2, Length and ReducerDiameter. CorrectSize snaps both the reducer diameter and
 * Radius2 to table sizes, and Size reads and writes ReducerDiameter directly. Connection 0 is at
 * Position.Location and connection 1 is Length further along Position.Axis.
 */
namespace ValleLia.Tools
{
	using ValleLia.Math;
	using System;
	using System.Xml;

	public class XMpLantReducer : XMpLantItem
	{
		public double Radius2;

		public double ReducerDiameter;

		public double Length;

		public override XMpLantItemTypes XMpLantItemType
		{
			get
			{
				return XMpLantItemTypes.Reducer;
			}
		}

		/// <summary>
		/// No separate size field exists; Size and ReducerDiameter are the same value, so
		/// CorrectSize changes what Size returns.
		/// </summary>
		public override double Size
		{
			get
			{
				return this.ReducerDiameter;
			}
			set
			{
				this.ReducerDiameter = value;
			}
		}

		public XMpLantReducer()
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
				string name = xmlElement1.Name;
				string str = "GenericAttributes";
				if (name == str)
				{
					foreach (XmlNode childNode1 in xmlElement1.ChildNodes)
					{
						XmlElement xmlElement2 = childNode1 as XmlElement;
						if (xmlElement2 == null)
						{
							continue;
						}
						string attribute = xmlElement2.GetAttribute("Name");
						if (attribute == "Radius2")
						{
							this.Radius2 = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
						}
						else if (attribute == "Length")
						{
							this.Length = StringConvert.ToDouble(xmlElement2.GetAttribute("Value"));
						}
					}
				}
				else
				{
					string str1 = xmlElement1.Name;
					string str2 = "ReducerDiameter";
					// Any element other than GenericAttributes or ReducerDiameter is skipped.
					if (str1 != str2)
					{
						continue;
					}
					this.ReducerDiameter = StringConvert.ToDouble(xmlElement1.GetAttribute("Value"));
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		public override void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
		{
			double radius2 = Calc.Round(this.Radius2);
			this.Radius2 = radius2;
			// Radius2 is doubled for the diameter lookup and the result halved, so it stays a
			// radius; for example, a table size of 60 stores 30.
			this.Radius2 = outsideSizeTable.GetSize(radius2 * 2, 2) * 0.5;
			double reducerDiameter = Calc.Round(this.ReducerDiameter);
			this.ReducerDiameter = reducerDiameter;
			// ReducerDiameter is looked up as is, without doubling.
			this.ReducerDiameter = outsideSizeTable.GetSize(reducerDiameter, 2);
			GC.KeepAlive(this);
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
				// With Location (0,0,0), Axis (0,0,1) and Length 80, connection 1 is at (0,0,80).
				Point point = this.Position.Axis * this.Length;
				Point connetPoint = this.Position.Location + point;
				GC.KeepAlive(this);
				return connetPoint;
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
			this.Position.Axis = this.GetCorrectVector(this.Position.Axis, epsAngle, false);
			GC.KeepAlive(this);
		}

		public override void Copy(XMpLantItem source)
		{
			XMpLantReducer xMpLantReducer = source as XMpLantReducer;
			// Only a source of the same type is copied; otherwise this item is left unchanged.
			if (xMpLantReducer != null)
			{
				base.Copy(source);
				this.Radius2 = xMpLantReducer.Radius2;
				this.ReducerDiameter = xMpLantReducer.ReducerDiameter;
				this.Length = xMpLantReducer.Length;
			}
		}
	}
}
