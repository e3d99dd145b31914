/*
 * Captures a Chamber as a duct unit in a normalized orientation, so that equivalent chambers
 * compare equal. The constructor reads the sizes, the rectangle of chained item 1 and the
 * chamber's connections, then normalizes width, height and offsets. IsEqualsData compares the
 * sizes within tolerance. IsEqualsConnects matches the connection lists index by index, also
 * trying the other list turned in quarter steps about X. Clone builds an empty unit with the
 * private constructor and fills it with Copy.
 */
using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{

	public partial class FabricateDuctUnitOfChamberConnectingDuct : FabricateDuctUnit
	{
		/// <summary>
		/// An empty unit for Clone, which fills it by Copy.
		/// </summary>
		FabricateDuctUnitOfChamberConnectingDuct()
		{
		}

		/// <summary>
		/// 標準チャンバー構築用のダクト
		/// </summary>
		public FabricateDuctUnitOfChamberConnectingDuct(Chamber chamber) : base(chamber, true)
		{
			// Normalization works on the fields SetParameter fills, so it must run afterwards.
			SetParameter(chamber);
			NormarizationHeightWidth();
			NormarizationOffset();
		}

		public override bool IsEqualsData(FabricateDuctUnit ditem)
		{
			if (!base.IsEqualsData(ditem))
			{
				return false;
			}
			var item = ditem as FabricateDuctUnitOfChamberConnectingDuct;
			if (item == null)
			{
				return false;
			}
			if (Calc.IsNearValue(startWidth, item.startWidth) && Calc.IsNearValue(startHeight, item.startHeight)
			    && Calc.IsNearValue(offsetX, item.offsetX) && Calc.IsNearValue(offsetY, item.offsetY)
				&& Calc.IsNearValue(widthSize, item.widthSize) && Calc.IsNearValue(widthSize2, item.widthSize2)
			    && Calc.IsNearValue(heightSize, item.heightSize) && Calc.IsNearValue(depthSize, item.depthSize) && insulationInside == item.insulationInside)
			{
				return true;
			}
			return false;
		}
		public override bool IsEqualsConnects(FabricateDuctUnit ditem)
		{
			// When exactly one list is null, neither branch runs and the method returns false.
			if (ditem.ConnectList == null && this.connectList == null)
			{
				return true;
			}
			if (ditem.ConnectList != null && this.connectList != null)
			{
				if (this.connectList.Count != ditem.ConnectList.Count)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.connectList.Count == 0)
				{
					GC.KeepAlive(this);
					return true;
				}
				// The rotations below are applied to this clone, not to the other unit's list.
				var temp = ditem.ConnectList.Clone();
				var mat = Matrix.RotationX(90);
				// Up to four attempts: the list as given, then turned by 90, 180 and 270 degrees.
				// On a mismatch, temp is rotated and re-sorted before the next attempt. A chamber
				// turned a quarter turn matches when n2 is 1.
				for (int n2 = 0; n2 < 4; n2++)
				{
					int i = 0;
					for (; i < this.connectList.Count; i++)
					{
						if (!temp[i].IsEquals(connectList[i]))
						{
							temp.Rotate(mat);
							temp.Sort();
							break;
						}
					}
					if (i == this.connectList.Count)
					{
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		public override void Copy(FabricateDuctUnit ditem)
		{
			base.Copy(ditem);
			if (ditem is FabricateDuctUnitOfChamberConnectingDuct item)
			{
				startWidth = item.startWidth;
				startHeight = item.startHeight;
				widthSize = item.widthSize;
				widthSize2 = item.widthSize2;
				heightSize = item.heightSize;
				depthSize = item.depthSize;
				offsetX = item.offsetX;
				offsetY = item.offsetY;
				insulationInside = item.insulationInside;
			}
		}

		public override FabricateDuctUnit Clone()
		{
			var io = new FabricateDuctUnitOfChamberConnectingDuct();
			io.Copy(this);
			return io;
		}

		private void SetParameter(Chamber chamber)
		{
			// The rectangle of chained item 1 is the reference face: its size gives startWidth and
			// startHeight, and its vectors give the frame.
			var rect = chamber.get_ChainedItem(1).GetRectangle();
			this.startWidth = rect.Width;
			this.startHeight = rect.Height;
			this.connectList = new DuctUnitChainedItems();
			// Without chained items, connectList stays empty and is not moved.
			if (chamber.ChainedItems != null && chamber.ChainedItems.Dictionary != null)
			{
				foreach (var item in chamber.ChainedItems.Dictionary.Values)
				{
					var citem = new ChainedItem();
					citem.Copy(item);
					var ditem = new DuctUnitChainedItem (citem);
					connectList.Add(ditem);
				}
				// BasePoint plus half the depth along Normal is the chamber centre. Moving by its
				// negative puts that centre at the origin, and rotating and sorting make the lists
				// comparable.
				var normal = chamber.Normal * chamber.DepthSize * 0.5;
				var offset = -(chamber.BasePoint + normal);
				connectList.Move(offset);
				var mat = Matrix.ToPlane(rect.YVector, rect.Normal);
				connectList.Rotate(mat);
				connectList.Sort();
			}
			var normal2 = chamber.Normal * chamber.DepthSize * 0.5;
			// The centre's offset from the face centre is measured along rect.Vector and
			// rect.YVector through Point.Valvavan, then rounded.
			var dif = chamber.BasePoint + normal2 - rect.Center;
			offsetX = Calc.Round(Point.Valvavan(rect.Vector, dif));
			var yv = rect.YVector;
			offsetY = Calc.Round(Point.Valvavan(yv, dif));
			this.widthSize = chamber.WidthSize;
			widthSize2 = chamber.WidthSize2;
			this.heightSize = chamber.HeightSize;
			this.depthSize = chamber.DepthSize;
			// Inside insulation means a non-zero InsulationThickness combined with InsulationType
			// false.
			this.insulationInside = !Calc.IsNearZero(chamber.InsulationThickness) && chamber.InsulationType == false;
			if (chamber.T16)
			{
				this.ductThickness = chamber.GetDuctThicknessT16();
			}
			else
			{
				this.ductThickness = 0;
			}
		}

		private void Normarization()
		{
			NormarizationHeightWidth();
			NormarizationOffset();
		}

		private void NormarizationHeightWidth()
		{
			// Makes startWidth the larger side. Example: width 300 and height 500 become 500 and
			// 300, heightSize and depthSize trade places, and offsets (10, 20) become (20, -10), a
			// quarter turn.
			if (startWidth < startHeight)
			{
				Calc.Swap(ref startWidth, ref startHeight);
				Calc.Swap(ref heightSize, ref depthSize);
				Calc.Swap(ref offsetX, ref offsetY);
				offsetY *= -1;
			}
		}

		private void NormarizationOffset()
		{
			// Keeps offsetX non-negative by a half turn: (-20, 5) becomes (20, -5). When offsetX
			// is near zero, only offsetY's sign is made non-negative.
			if (Calc.IsNearZero(offsetX))
			{
				if (offsetY < 0)
				{
					offsetY *= -1;
				}
			}
			else if (offsetX < 0)
			{
				offsetX *= -1;
				offsetY *= -1;
			}
		}

		private double startWidth;
		private double startHeight;
		private double widthSize;
		private double widthSize2;
		private double heightSize;
		private double depthSize;
		private double offsetX;
		private double offsetY;
		private bool insulationInside;
	}
}
