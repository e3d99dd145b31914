/*
 * Extends the pipe record with a duct thickness read after the base Set, and carries it through
 * Clear, Clone and Equals. The data class swaps the connect-end flags after Set for reverse flow,
 * so these flags reflect flow direction.
 */
namespace ValleLia.Commands.Drawing
{
	using ValleLia.Entities.Facility;
	using ValleLia.Math;

	public class YFabricatePipeForSpiralDuct : YFabricatePipe
	{
		public double Thickness;

		public override void Clear()
		{
			base.Clear();

			this.Thickness = 0;
		}

		/// <summary>
		/// Copies each listed base field and Thickness into a new object.
		/// </summary>
		public override YFabricatePipe Clone()
		{
			var pipe = new YFabricatePipeForSpiralDuct();
			pipe.Name = this.Name;
			pipe.Code = this.Code;
			pipe.LengthCenterLines = this.LengthCenterLines;
			pipe.LengthRealLines = this.LengthRealLines;
			pipe.WeighRatio = this.WeighRatio;
			pipe.Size = this.Size;
			pipe.SizeWithUnit = this.SizeWithUnit;
			pipe.StartPoint = this.StartPoint;
			pipe.EndPoint = this.EndPoint;
			pipe.PartsFullID = this.PartsFullID;
			pipe.ConnectEndBefore = this.ConnectEndBefore;
			pipe.ConnectEndNext = this.ConnectEndNext;

			pipe.Thickness = this.Thickness;

			return pipe;
		}

		/// <summary>
		/// Name, Code and PartsFullID compare exactly; the lengths, WeighRatio and Size compare
		/// within IsNearValue tolerance; the connect-end flags and Thickness then compare exactly.
		/// StartPoint, EndPoint and SizeWithUnit are copied by Clone but not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			var other = obj as YFabricatePipeForSpiralDuct;
			if (other == null)
			{
				return false;
			}

			if (this.Name != other.Name)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (this.Code != other.Code)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (!ValleLia.Math.Calc.IsNearValue(this.LengthCenterLines, other.LengthCenterLines))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (!ValleLia.Math.Calc.IsNearValue(this.LengthRealLines, other.LengthRealLines))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (!ValleLia.Math.Calc.IsNearValue(this.WeighRatio, other.WeighRatio))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (!ValleLia.Math.Calc.IsNearValue(this.Size, other.Size))
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (this.PartsFullID != other.PartsFullID)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			if (this.ConnectEndBefore != other.ConnectEndBefore)
			{
				return false;
			}

			if (this.ConnectEndNext != other.ConnectEndNext)
			{
				return false;
			}

			if (this.Thickness != other.Thickness)
			{
				return false;
			}

			return true;
		}

		public override void Set(FacilityEntity fent)
		{
			// Thickness is taken from the entity's duct thickness after the base fields are
			// filled.
			base.Set(fent);

			this.Thickness = fent.GetDuctThickness();

			System.GC.KeepAlive(this);
		}
	}
}
