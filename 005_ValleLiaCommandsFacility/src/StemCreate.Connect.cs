using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	public partial class StemCreate
	{
		/// <summary>
		/// 接続口をCADデータに登録: the STEM part's ports with a location become the part's chained
		/// items (numbered from 1), with flow, direction, purpose and size as the user part
		/// conversion registers them. A liquid refrigerant port whose gas port (same flow and
		/// sequence) has a location is left out: that gas port carries both sizes as a pair. The
		/// item's earlier ports are replaced.
		/// </summary>
		private void CreatePartsConnect(StemParts stemParts, PartsItem partsItem)
		{
			StemConnects stemConnects = stemParts.GetStemConnects(this.table);
			partsItem.ChainedItems.Clear();
			if (stemConnects == null || stemConnects.IsEmpty())
			{
				return;
			}
			int no = 1;
			foreach (KeyValuePair<string, StemConnect> stem in stemConnects)
			{
				StemConnect stemConnect = stem.Value;
				if (!stemConnect.LocSet)
				{
					continue;
				}
				if (stemConnect.Name == "RL_CONNECT")
				{
					StemConnect gas = stemConnects.Find("RG_CONNECT", stemConnect.Flow, stemConnect.Sequence);
					if (gas != null && gas.LocSet)
					{
						continue;
					}
				}
				PartsChainedItem chainedItem = new PartsChainedItem();
				chainedItem.No = no;
				chainedItem.Point = stemConnect.Loc;
				chainedItem.FlowDirection = stemConnect.Flow;
				if (!stemConnect.Vector.IsNear())
				{
					chainedItem.Vector = stemConnect.Vector;
					chainedItem.Normal = CreateConnectNormal(stemConnect.Vector);
				}
				string purpose = this.connectTable == null ? null : this.connectTable.GetPurposeName(stemConnect.Name, stemConnect.PurposeFlow);
				if (!string.IsNullOrEmpty(purpose))
				{
					chainedItem.PurposeName = purpose;
				}
				if (stemConnect.Size_W <= 0.0 && stemConnect.Size_H <= 0.0)
				{
					// A round port: its diameter, paired with the liquid port's for refrigerant gas.
					chainedItem.SizeList.Add(stemConnect.Size_P);
					if (ValleLia.Application.PurposeList.GetPurposeItem("ダクト", purpose) != null)
					{
						chainedItem.SizeCategory = "スパイラルダクト系";
					}
					if (stemConnect.Name == "RG_CONNECT")
					{
						StemConnect pair = stemConnects.Find("RL_CONNECT", stemConnect.Flow, stemConnect.Sequence)
							?? stemConnects.Find("RL_CONNECT", stemConnect.Flow, 0);
						if (pair != null)
						{
							chainedItem.SizeCategory = "冷媒ペア管系";
							chainedItem.SizeList.Add(pair.Size_P);
						}
					}
				}
				else
				{
					chainedItem.SizeCategory = "矩形ダクト系";
					chainedItem.SizeList.Add(stemConnect.Size_W);
					chainedItem.SizeList.Add(stemConnect.Size_H);
				}
				partsItem.ChainedItems.Add(chainedItem);
				no++;
			}
		}

		/// <summary>The normal of a port: Y for a vertical port, else perpendicular to it in its vertical plane.</summary>
		private static Point CreateConnectNormal(Point vector)
		{
			if (vector.IsNearXY())
			{
				return Point.YVector;
			}
			Point side = Point.Cross(Point.ZVector, -vector).UnitVector();
			return Point.Cross(-vector, side).UnitVector();
		}
	}
}
