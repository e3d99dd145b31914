/*
 * Exports the separator to CEQ files and converts older data. A CEQ record (file version 5 or
 * later) starts from the base fields. Chains 1 to 4 are reordered by parts folder ID, take their
 * points from the double-line primitives, and add per-connection sizes and construction codes.
 * Three conversion methods turn a junction into a flexible node, convert connection size formats,
 * and move connection points back to the base point so that SetChainedItem can lay them out again.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	public partial class Separator
	{
		
		//CEQファイル（バージョン5以降）出力用の書式を取得
		public override string[] GetCEQFormat(CEQExportFile ceqFile)
		{
			// CEQ versions below 5 get no record.
			if (ceqFile.FileVersion < 5) {
				GC.KeepAlive(this);
				return null;
			}
			// The base fields must exist before the separator's fields are filled in.
			string[] ret = this.GetCEQFormatBase(ceqFile);
			if (ret == null) {
				return null;
			}
			CEQExportChain[] chains = this.GetCEQExportChains(ceqFile);
			// Chains 1 to 3 are required and chain 4 is optional.
			if (chains[1].Item == null || chains[2].Item == null || chains[3].Item == null) {
				return null;
			}

			Point ceqVector = default(Point);
			Point ceqYVector = default(Point);
			CEQExportChain swapChain;
			// Folder IDs "100" and "102" swap chains 2 and 3 and keep the entity's vectors. Other
			// IDs keep the order, and their vectors stay at their default value.
			if (this.PartsFolderID == "100") {
				swapChain = chains[2];
				chains[2] = chains[3];
				chains[3] = swapChain;
				ceqVector = this.Vector;
				ceqYVector = this.YVector;
			} else if (this.PartsFolderID == "101") {
				swapChain = chains[1];
				chains[1] = chains[3];
				chains[3] = swapChain;
				ceqVector = this.YVector * -1;
				ceqYVector = this.Vector;
			} else if (this.PartsFolderID == "102") {
				swapChain = chains[2];
				chains[2] = chains[3];
				chains[3] = swapChain;
				ceqVector = this.Vector;
				ceqYVector = this.YVector;
			}

			bool hasExit2 = chains[4].Item != null;

			// Each chain's point is replaced by the first point that GetCEQChainPoints produced
			// for its slot, when there is one.
			PointArray[] chainPoints = this.GetCEQChainPoints();
			for (int no = 1; no <= 4; no++) {
				if (chains[no].Item != null) {
					PointArray points = chainPoints[no];
					if (points != null && points.Count > 0) {
						chains[no].Item.Point = chainPoints[no][0];
					}
				}
			}

			// Three BE code fields come from the base code helper.
			string[] beCode = this.GetCEQBeCode(ceqFile);
			ret[4] = beCode[0];
			ret[5] = beCode[1];
			ret[6] = beCode[2];
			ret[7] = this.GetCEQSingleCode(ceqFile.FileVersion, ceqFile.ViewportID);
			ret[8] = "0";
			// Pair sizes are written as "liquid,gas," with an empty third part, and triple sizes
			// as "liquid,gas,gas2". A missing second outlet writes -1 for each part.
			if (chains[1].Item.Size.IsRefrigerantPipe2Category()) {
				ret[9] = chains[1].Item.Size.LiquidInside + "," + chains[1].Item.Size.GasInside + ",";
				ret[10] = chains[2].Item.Size.LiquidInside + "," + chains[2].Item.Size.GasInside + ",";
				ret[11] = chains[3].Item.Size.LiquidInside + "," + chains[3].Item.Size.GasInside + ",";
				if (hasExit2) {
					ret[12] = chains[4].Item.Size.LiquidInside + "," + chains[4].Item.Size.GasInside + ",";
				} else {
					ret[12] = "-1,-1,";
				}
			} else {
				ret[9] = chains[1].Item.Size.LiquidInside + "," + chains[1].Item.Size.GasInside + "," + chains[1].Item.Size.Gas2Inside;
				ret[10] = chains[2].Item.Size.LiquidInside + "," + chains[2].Item.Size.GasInside + "," + chains[2].Item.Size.Gas2Inside;
				ret[11] = chains[3].Item.Size.LiquidInside + "," + chains[3].Item.Size.GasInside + "," + chains[3].Item.Size.Gas2Inside;
				if (hasExit2) {
					ret[12] = chains[4].Item.Size.LiquidInside + "," + chains[4].Item.Size.GasInside + "," + chains[4].Item.Size.Gas2Inside;
				} else {
					ret[12] = "-1,-1,-1";
				}
			}
			ret[13] = "0";
			ret[14] = "0";
			ret[15] = "0";
			ret[16] = "0";
			ret[17] = "0";
			ret[18] = "0";
			ret[19] = "0";
			ret[20] = "0";
			ret[21] = "0";
			ret[22] = "0";
			ret[23] = "0";
			// Versions below 7 write "0" in this field and later versions leave it empty; field 36
			// follows the same rule.
			if (ceqFile.FileVersion < 7) {
				ret[24] = "0";
			} else {
				ret[24] = "";
			}
			ret[25] = ceqVector.ToCEQString();
			ret[26] = ceqYVector.ToCEQString();
			ret[27] = this.GetCEQPoint(ceqFile, chains[1].Item.Point);
			ret[28] = this.GetCEQFormatChains(ceqFile, chains[1]);
			ret[29] = this.GetCEQFormatChains(ceqFile, chains[2]);
			ret[30] = this.GetCEQFormatChains(ceqFile, chains[3]);
			// Without a second outlet, field 31 repeats chain 2's point with ",0", and the
			// construction list ends with -1.
			if (hasExit2) {
				ret[31] = this.GetCEQFormatChains(ceqFile, chains[4]);
				ret[32] = chains[1].Construction + "," + chains[2].Construction + "," + chains[3].Construction + "," + chains[4].Construction;
			} else {
				ret[31] = this.GetCEQPoint(ceqFile, chains[2].Item.Point) + ",0";
				ret[32] = chains[1].Construction + "," + chains[2].Construction + "," + chains[3].Construction + ",-1";
			}
			ret[33] = "0";
			ret[34] = this.GetCEQPurposeCode(ceqFile);
			ret[35] = this.GetCEQFlowVolume();
			if (ceqFile.FileVersion < 7) {
				ret[36] = "0";
			} else {
				ret[36] = "";
			}
			GC.KeepAlive(this);
			return ret;
		}

		//CEQファイル出力用の接続部座標を取得
		public PointArray[] GetCEQChainPoints()
		{
			// Points are read from double-line primitives drawn on a new shading surface. Slots 1
			// to 4 match chain numbers, and any slot whose primitive is absent stays null.
			IDrawingSurface drawingSurface = new ShadingDrawingSurface();
			PointArray[] ret = new PointArray[5];
			ValleLia.Primitives.Primitives primitives = this.GetPrimitivesFlexibleNode(drawingSurface);
			foreach (string key in primitives.Keys) {
				ValleLia.Primitives.RoundedRectangleSolid solid = primitives[key] as ValleLia.Primitives.RoundedRectangleSolid;
				ValleLia.Primitives.Cylinder cylinder = primitives[key] as ValleLia.Primitives.Cylinder;
				ValleLia.Primitives.CylinderBend cylinderBend = primitives[key] as ValleLia.Primitives.CylinderBend;
				PointArray points = new PointArray();
				// The end of the incoming solid's upper face becomes chain 1's point.
				if (key == "roundedRectangleSolid2") {
					if (solid != null) {
						points.Add(solid.ShapeOfUpper.Center);
					} else {
						if (cylinder == null) {
							continue;
						}
						points.Add(cylinder.ShapeOfUpper.Center);
					}
					ret[1] = points;
				} else if (key == "elbow1" || key == "elbow2") {
					if (solid != null) {
						// Elbows give three points: the lower face centre, the crossing of the two
						// face normals (the bend corner) and the upper face centre.
						ValleLia.Math.Line lowerLine = new ValleLia.Math.Line(solid.ShapeOfLower.Center, solid.ShapeOfLower.Center + solid.ShapeOfLower.Normal);
						ValleLia.Math.Line upperLine = new ValleLia.Math.Line(solid.ShapeOfUpper.Center, solid.ShapeOfUpper.Center + solid.ShapeOfUpper.Normal);
						ValleLia.Math.Line crossLine = default(ValleLia.Math.Line);
						lowerLine.GetCrossPoint(upperLine, ref crossLine);
						points.Add(solid.ShapeOfLower.Center);
						points.Add(crossLine.E);
						points.Add(solid.ShapeOfUpper.Center);
					} else {
						if (cylinderBend == null) {
							continue;
						}
						ValleLia.Math.Line lowerLine = new ValleLia.Math.Line(cylinderBend.ShapeOfLower.Center, cylinderBend.ShapeOfLower.Center + cylinderBend.ShapeOfLower.Normal);
						ValleLia.Math.Line upperLine = new ValleLia.Math.Line(cylinderBend.ShapeOfUpper.Center, cylinderBend.ShapeOfUpper.Center + cylinderBend.ShapeOfUpper.Normal);
						ValleLia.Math.Line crossLine = default(ValleLia.Math.Line);
						lowerLine.GetCrossPoint(upperLine, ref crossLine);
						points.Add(cylinderBend.ShapeOfLower.Center);
						points.Add(crossLine.E);
						points.Add(cylinderBend.ShapeOfUpper.Center);
					}
					// Folder "101" maps elbow1 to slot 3 and elbow2 to slot 2; other folders map
					// them to slots 2 and 4.
					if (key == "elbow1") {
						if (this.PartsFolderID == "101") {
							ret[3] = points;
						} else {
							ret[2] = points;
						}
					} else {
						if (this.PartsFolderID == "101") {
							ret[2] = points;
						} else {
							ret[4] = points;
						}
					}
				} else if (key == "roundedRectangleSolid0" && solid != null) {
					// The branch solid's two face centres go to slot 3.
					points.Add(solid.ShapeOfLower.Center);
					points.Add(solid.ShapeOfUpper.Center);
					ret[3] = points;
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		//十反管からフレキ管への変換
		public void EntityConvert()
		{
			// Only a non-flexible separator with exactly four connections is converted; anything
			// else is left unchanged.
			if (!this.IsFlexibleNodeType() && this.ChainedItems != null && this.ChainedItems.Count == 4) {
				Backup();
				// After the type name changes, IsFlexibleNodeType becomes true unless the entity
				// is a unit chart.
				this.PartsID = ValleLia.Tools.PartsID.GetRefrigerant2Separator3PartsID();
				this.EntityTypeName = "Facility.Separator.Separator2";
				if (this.get_ChainedItem(1) != null) {
					this.get_ChainedItem(1).ConnectTypeName = "プレス";
					this.get_ChainedItem(1).PipeTypeName = "冷媒管ペアチューブ";
					this.get_ChainedItem(1).InsertTypeName = "メス";
					// Connections get single lengths 5, 0.8, 2 and 2 in order, zero lengths, and
					// all points at the base point.
					this.get_ChainedItem(1).SingleLength = 5;
					this.get_ChainedItem(1).Length = 0;
					this.get_ChainedItem(1).Point = this.BasePoint;
				}
				if (this.get_ChainedItem(2) != null) {
					this.get_ChainedItem(2).ConnectTypeName = "プレス";
					this.get_ChainedItem(2).PipeTypeName = "冷媒管ペアチューブ";
					this.get_ChainedItem(2).InsertTypeName = "メス";
					this.get_ChainedItem(2).SingleLength = 0.8;
					this.get_ChainedItem(2).Length = 0;
					this.get_ChainedItem(2).Point = this.BasePoint;
				}
				if (this.get_ChainedItem(3) != null) {
					this.get_ChainedItem(3).ConnectTypeName = "プレス";
					this.get_ChainedItem(3).PipeTypeName = "冷媒管ペアチューブ";
					this.get_ChainedItem(3).InsertTypeName = "メス";
					this.get_ChainedItem(3).SingleLength = 2;
					// Connections 3 and 4 point to opposite sides of the alignment vector's
					// perpendicular.
					this.get_ChainedItem(3).Vector = -this.PartsAlignmentInfo.Vector.Vertical();
					this.get_ChainedItem(3).Length = 0;
					this.get_ChainedItem(3).Point = this.BasePoint;
				}
				if (this.get_ChainedItem(4) != null) {
					this.get_ChainedItem(4).ConnectTypeName = "プレス";
					this.get_ChainedItem(4).PipeTypeName = "冷媒管ペアチューブ";
					this.get_ChainedItem(4).InsertTypeName = "メス";
					this.get_ChainedItem(4).SingleLength = 2;
					this.get_ChainedItem(4).Vector = this.PartsAlignmentInfo.Vector.Vertical();
					this.get_ChainedItem(4).Length = 0;
					this.get_ChainedItem(4).Point = this.BasePoint;
				}
			} else {
				GC.KeepAlive(this);
			}
		}

		public void EntityConvert2()
		{
			// Backup runs whether or not a connection set exists.
			Backup();
			if (ChainedItems != null) {
				ChainedItems.RefrigerantPipeSizeConvert();
			}
			GC.KeepAlive(this);
		}

		//接続部を基点位置へ揃えて再設定
		public bool EntityConvert01060101()
		{
			// This applies only to flexible nodes not rooted at "③" whose connection 2 exists, and
			// returns true only when connection 2 was away from the base point.
			if (this.IsFlexibleNodeType() && !this.IsEqualsPartsData("ルーツ位置", "③") && this.get_ChainedItem(2) != null) {
				Point basePoint = this.BasePoint;
				if (!this.get_ChainedItem(2).Point.IsNear(basePoint)) {
					Backup(true);
					// A clone of the connection set with all points at the base point is fed to
					// SetChainedItem, which applies the outward offsets again.
					FacilityItems.ChainedItems chains = this.ChainedItems.Clone();
					foreach (ChainedItem item in chains.Dictionary.Values) {
						item.Point = this.BasePoint;
					}
					this.SetChainedItem(chains);
					return true;
				}
			}
			return false;
		}
		
	}
}
