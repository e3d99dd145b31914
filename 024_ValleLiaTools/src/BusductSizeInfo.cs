/*
 * Describes a busduct cross-section as a rated-current label plus a width and a height, and
 * derives a display name and an item key from those values. Copy and Clone duplicate all three
 * fields. Equals and EqualsInfo compare all three fields by exact value.
 */
using System;

namespace ValleLia.Tools
{
    [Serializable]
	public class BusductSizeInfo
	{
		private string ratedCurrent;
		private double width;
		private double height;
		public BusductSizeInfo(string ratedCurrent, double width, double height)
		{
			this.ratedCurrent = ratedCurrent;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Builds a square section with an empty rating label.
		/// </summary>
		public BusductSizeInfo(double size)
		{
			ratedCurrent = "";
			width = size;
			height = size;
		}

		public BusductSizeInfo()
		{

		}

		public string RatedCurrent
		{
			get
			{
				return ratedCurrent;
			}
		}

		public double Width
		{
			get
			{
				return width;
			}
		}

		public double Height
		{
			get
			{
				return height;
			}
		}

		/// <summary>
		/// For example, rating "400A" with width 100 and height 50 gives "400A(100W×50H)".
		/// </summary>
		public string Name
		{
			get
			{
				return string.Format("{0}({1}W×{2}H)", ratedCurrent, width, height);
			}
		}

		/// <summary>
		/// The rating is left out, so two sections that differ only in rating share the same
		/// ItemID, e.g. "100,50".
		/// </summary>
		public string ItemID
		{
			get
			{
				return string.Format("{0},{1}", width, height);
			}
		}

		/// <summary>
		/// All three fields are read from source, so a null source throws NullReferenceException.
		/// </summary>
		public void Copy(BusductSizeInfo source)
		{
			ratedCurrent = source.ratedCurrent;
			width = source.width;
			height = source.height;
		}

		public BusductSizeInfo Clone()
		{
			BusductSizeInfo busductSizeInfo = new BusductSizeInfo();
			busductSizeInfo.Copy(this);
			return busductSizeInfo;
		}

		public bool EqualsInfo(BusductSizeInfo source)
		{
			if(ratedCurrent != source.ratedCurrent)
			{
				return false;
			}
			if(width != source.width)
			{
				return false;
			}
			if(height != source.height)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Compares the same fields as EqualsInfo, but returns false instead of throwing when obj
		/// is null or is not a BusductSizeInfo.
		/// </summary>
		public override bool Equals(object obj)
		{
			BusductSizeInfo busductSizeInfo = obj as BusductSizeInfo;
			if(busductSizeInfo == null)
			{
				return false;
			}
			if(ratedCurrent != busductSizeInfo.ratedCurrent)
			{
				return false;
			}
			if(width != busductSizeInfo.width)
			{
				return false;
			}
			if(height != busductSizeInfo.height)
			{
				return false;
			}
			return true;
		}
	}
}
