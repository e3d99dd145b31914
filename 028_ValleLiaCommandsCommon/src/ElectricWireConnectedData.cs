using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 電線の接続情報
	/// </summary>
	public class ElectricWireConnectedData
	{
		/// <summary>
		/// 電線情報
		/// </summary>
		private ElectricWire electricWire1;
		/// <summary>
		/// 座標値
		/// </summary>
		private PointArray points1;
		/// <summary>
		/// スタート位置
		/// </summary>
		private bool start1;
		/// <summary>
		/// 電線情報
		/// </summary>
		private ElectricWire electricWire2;
		/// <summary>
		/// 座標値
		/// </summary>
		private PointArray points2;
		/// <summary>
		/// スタート位置
		/// </summary>
		private bool start2;
		/// <summary>
		/// 距離
		/// </summary>
		private double distance;

		/// <summary>
		/// 生成
		/// </summary>
		public ElectricWireConnectedData()
		{
			// All wire and point references start as null; callers must set both wires and their
			// point arrays before reading them.
			this.electricWire1 = null;
			this.electricWire2 = null;
			this.points1 = null;
			this.points2 = null;
			// Distance starts at -1 as a marker that no measurement has been taken, since a real
			// distance is never negative.
			this.distance = -1;
		}
		/// <summary>
		/// 電線情報
		/// </summary>
		public ElectricWire ElectricWire1
		{
			get
			{
				return this.electricWire1;
			}
			set
			{
				this.electricWire1 = value;
			}
		}
		/// <summary>
		/// 電線情報
		/// </summary>
		public ElectricWire ElectricWire2
		{
			get
			{
				return this.electricWire2;
			}
			set
			{
				this.electricWire2 = value;
			}
		}
		/// <summary>
		/// 座標値
		/// </summary>
		public PointArray Points1
		{
			get
			{
				return this.points1;
			}
			set
			{
				this.points1 = value;
			}
		}
		/// <summary>
		/// スタート位置
		/// </summary>
		public bool Start1
		{
			// The value is marshalled as a one-byte unsigned value, so native code sees it as 0 or
			// 1 rather than a four-byte boolean.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.start1;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.start1 = value;
			}
		}
		/// <summary>
		/// 座標値
		/// </summary>
		public PointArray Points2
		{
			get
			{
				return this.points2;
			}
			set
			{
				this.points2 = value;
			}
		}
		/// <summary>
		/// スタート位置
		/// </summary>
		public bool Start2
		{
			// This uses the same one-byte marshalling as Start1, so both wire ends pass to native
			// code in the same layout.
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.start2;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.start2 = value;
			}
		}
		/// <summary>
		/// 距離
		/// </summary>
		public double Distance
		{
			get
			{
				return this.distance;
			}
			set
			{
				this.distance = value;
			}
		}
	}
}
