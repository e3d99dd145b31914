using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using System;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 容器の接続情報
	/// </summary>
	public class ContainerConnectedData
	{
		/// <summary>
		/// エラーの種別
		/// </summary>
		private ContainerConnectedErrorSw errorSw;
		/// <summary>
		/// コンテナの装置の情報
		/// </summary>
		private FacilityEntity facilityEntity1;
		/// <summary>
		/// コンテナの装置の情報
		/// </summary>
		private FacilityEntity facilityEntity2;
		/// <summary>
		/// コンテナの要素番号
		/// </summary>
		private short chainedItemNo1;
		/// <summary>
		/// コンテナの要素番号
		/// </summary>
		private short chainedItemNo2;
		/// <summary>
		/// 距離
		/// </summary>
		private double distance;

		/// <summary>
		/// 生成
		/// </summary>
		public ContainerConnectedData()
		{
			// Both equipment references start as null, so a reader must check them before use; an
			// unset pair means no connection was recorded.
			this.facilityEntity1 = null;
			this.facilityEntity2 = null;
			// Distance starts at -1, which no measured distance can be, so any value below zero
			// means nothing has been measured yet.
			this.distance = -1;
		}

		/// <summary>
		/// エラーの種別		
		/// </summary>
		public ContainerConnectedErrorSw ErrorSw
		{
			get
			{
				return this.errorSw;
			}
			set
			{
				this.errorSw = value;
			}
		}
		/// <summary>
		/// コンテナの装置の情報
		/// </summary>
		public FacilityEntity FacilityEntity1
		{
			get
			{
				return this.facilityEntity1;
			}
			set
			{
				this.facilityEntity1 = value;
			}
		}
		/// <summary>
		/// コンテナの装置の情報
		/// </summary>
		public FacilityEntity FacilityEntity2
		{
			get
			{
				return this.facilityEntity2;
			}
			set
			{
				this.facilityEntity2 = value;
			}
		}
		/// <summary>
		/// コンテナの要素番号
		/// </summary>
		public Int16 ChainedItemNo1
		{
			// The element number is a 16-bit value, so only -32768 to 32767 can be stored; it is
			// never checked against the equipment it belongs to.
			get
			{
				return this.chainedItemNo1;
			}
			set
			{
				this.chainedItemNo1 = value;
			}
		}
		/// <summary>
		/// コンテナの要素番号
		/// </summary>
		public Int16 ChainedItemNo2
		{
			get
			{
				return this.chainedItemNo2;
			}
			set
			{
				this.chainedItemNo2 = value;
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
