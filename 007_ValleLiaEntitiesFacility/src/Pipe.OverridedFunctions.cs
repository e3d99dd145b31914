/*
 * Pipe drawing and editing helpers: they pass parameter edits on to the owning container and to
 * neighbouring nodes, run joint and minimum-length checks on the two chained ends, and build
 * section-mark and hatch primitives for the current drawing surface. Parameter helpers find the
 * container through ContainerID and neighbours through GetContainerNode's parent-side and
 * branch-side main nodes. Drawing helpers use the surface's TransformReverseMatrix to get
 * view-space X and Z directions, and apply pen settings through SetPrimitiveParameter or
 * SetSectionMarkDesign. The Size, OutSize and check-mode overrides at the end report this pipe's
 * stored size and display state.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary> 施設管ダクトクラスです。 </summary>
	public partial class Pipe : FacilityEntity, IModifyOnAxis, IRoute, IRotate, IReverse, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		#region "private固有func"

		/// <summary>
		/// Runs after a parameter has been set; it only acts for "T16" on a spiral duct that has a
		/// container, and asks that container to turn this pipe's node into a cut-length node.
		/// </summary>
		private void SetAfterContainerParameter(string name)
		{
			Container tmpCont;
			tmpCont = FindEntity(ContainerID) as Container;

			if ((tmpCont != null) && ((name == "T16") && (IsSpiralDuct())))
			{
				tmpCont.SpiralDuctT16ChangeToCutLengthNode(ID);
			}
		}

		/// <summary>
		/// Turns a height edit into a vertical move of the route edge in the owning container.
		/// Returns false when there is no container or the name is not a height name, so the caller
		/// can handle the value itself. Returns true for every recognised name, even when the
		/// current value can't be read and nothing is moved.
		/// </summary>
		private bool SetContainerParameter(string name, string value)
		{
			int routeNo, cBoxNo = 0;
			string tmpValue = null;
			Container tmpCont;
			tmpCont = FindEntity(ContainerID) as Container;

			if (tmpCont != null)
			{
				// cBoxNo stays 0 for plain height names; the CellList aliases set it to 1, which
				// is passed on as the last argument of the move.
				cBoxNo = 0;
				switch (name)
				{
					case "Height1":
					case "TopHeight1":
					case "BottomHeight1":
					case "CellToBottomHeight1":
						routeNo = 1;
						break;
					case "Height2":
					case "TopHeight2":
					case "BottomHeight2":
					case "CellToBottomHeight2":
						routeNo = 2;
						break;
					case "CellListBottomHeight1":
						// The CellList names are renamed to the matching CellToBottomHeight
						// parameter so that the current value is read from that parameter.
						name = "CellToBottomHeight1";
						routeNo = 1;
						cBoxNo = 1;
						break;
					case "CellListBottomHeight2":
						name = "CellToBottomHeight2";
						routeNo = 2;
						cBoxNo = 1;
						break;
					default:
						return false;

				}

				if (GetParameter(name, ref tmpValue))
				{
					double dbl, dlnow;

					dlnow = StringConvert.ToDouble(tmpValue);
					dbl = StringConvert.ToDouble(value);
					// The move is the difference between the new and current values, on Z only.
					// For example, current "Height1" 1000 and new value 1200 give (0, 0, 200) on
					// route 1.
					Point pt = new Point(0, 0, dbl - dlnow);
					tmpCont.CellRouteEdgeMoveContainer(this, routeNo, pt,cBoxNo==1);
				}
				return true;
			}
			return false;
		}
		/// <summary> 配管の方は、BaseFloorNameを変更すると仮表示セメントの位置も変わる様にする </summary>
		private void SetParameter_BaseFloorNameToCellUpdate(string name)
		{
			// Only pipes react, and only to BaseFloorName.
			if (IsPipe() && name == "BaseFloorName")
			{
				Cell cell;
				ContainerNode node = this.GetContainerNode();
				if (node != null && node.GetMainNodeOfParentSide() != null)
				{
					cell = FindEntity(node.GetMainNodeOfParentSide().ID) as Cell;
					// Two passes: the first handles the parent-side main node's cell, the second
					// the branch-side one. A null cell on either side is skipped.
					for (int i = 0; i < 2; i++)
					{
						if (cell != null)
						{
							//対象をBackup()
							DbEntity cellList;
							List<uint> ids = cell.GetLinkedList();
							if (ids != null)
							{
								// The cell is backed up once, and only if at least one linked
								// entity is a CellList; the break keeps it from being backed up
								// again for more CellList links.
								foreach (uint id in ids)
								{
									cellList = FindEntity(id);
									if (cellList != null)
									{
										if (cellList.EntityType == "General.CellList.CellList")
										{
											cell.Backup();
											break;
										}
									}
								}
							}
							// Cleared before the branch-side lookup, so the second pass sees null
							// when there is no branch-side main node.
							cell = null;
						}
						if (node.GetMainNodeOfBranchSide() != null)
						{
							cell = FindEntity(node.GetMainNodeOfBranchSide().ID) as Cell;
						}
					}
				}
			}
		}

		/// <summary> 集合管の再描画 </summary>
		private void SetParameter_CollectingPipeReDraw(string name)
		{
			// Reacts to BaseFloorName or IsShaft on a pipe by touching neighbouring collecting
			// pipes that are shafts, so they get redrawn.
			if (IsPipe() && (name == "BaseFloorName" || name == "IsShaft"))
			{
				FacilityEntity item;
				ContainerNode node = this.GetContainerNode();
				if (node != null && node.GetMainNodeOfParentSide() != null)
				{
					item = FindEntity(node.GetMainNodeOfParentSide().ID) as FacilityEntity;
					// Same two-pass walk as the BaseFloorName cell update: parent-side main node
					// first, then branch-side.
					for (int i = 0; i < 2; i++)
					{
						if (item != null && item.IsShaft && item.IsCollectingPipe())
						{
							// DummyEdit is the call used here to force the collecting-pipe redraw.
							item.DummyEdit();
						}
						item = null;
						if (node.GetMainNodeOfBranchSide() != null)
						{
							item = FindEntity(node.GetMainNodeOfBranchSide().ID) as FacilityEntity;
						}
					}
				}
			}
		}

		private EqualSideFlag GetEqualSide()
		{
			EqualSideFlag func_ret;

			func_ret = EqualSideFlag.None;

			return func_ret;
		}

		#region "配管クロスジョイントの端末かどうか"
		/// <summary>
		/// 配管クロスジョイントの端末かどうかを判断します
		/// </summary>
		/// <returns></returns>
		/// <remarks></remarks>
		bool IsDispCrossInnnerMale()
		{
			// True only when both ends are open (ConnectEnd false), both ends are spiral-duct
			// connections and at least one is female ("メス"). In that case the insert lengths
			// pulled from the neighbouring joints must add up to more than the pipe's length.
			if ((get_ChainedItem(1) != null) && (get_ChainedItem(2) != null))
			{
				if ((!get_ChainedItem(1).ConnectEnd) && (!get_ChainedItem(2).ConnectEnd))
				{
					if (get_ChainedItem(1).IsSpiralDuctConnectType() && get_ChainedItem(2).IsSpiralDuctConnectType())
					{
						if (!get_ChainedItem(1).ConnectEnd && get_ChainedItem(1).InsertTypeName == ("メス") || !get_ChainedItem(2).ConnectEnd && get_ChainedItem(2).InsertTypeName == ("メス"))
						{
							//メス/オスの組み合わせ
							if ((get_ChainedItem(1).InsertTypeName == ("メス")) && (get_ChainedItem(2).InsertTypeName == ("オス")) || (get_ChainedItem(1).InsertTypeName == ("オス")) && (get_ChainedItem(2).InsertTypeName == ("メス")))
							{
								return false;
							}

							string dispPartsFullID = this.PartsFolderFullID;

							ContainerNode node = GetContainerNode();
							if (node == null)
							{
								return false;
							}
							Point pt = get_ChainedItem(2).Point;
							double pointDistance = get_ChainedItem(1).Point.Distance(pt);
							double parentLength, childLength;
							parentLength = 0;
							childLength = 0;


							if (!get_ChainedItem(1).ConnectEnd)
							{
								if (get_ChainedItem(1).InsertTypeName == ("メス") && node.Parent != null)
								{
									//親子の切り張りを見る必要はないので、親から引っ張る
									parentLength = GetSpiralInsertLength(node, node.Parent);
								}
							}

							if (!get_ChainedItem(2).ConnectEnd)
							{
								if (get_ChainedItem(2).InsertTypeName == ("メス") && node.get_Branch(0) != null)
								{
									// Child-side insert length uses the first branch only, and
									// only when end 2 is female.
									childLength = GetSpiralInsertLength(node, node.get_Branch(0));
								}
							}

							// The 0.001 tolerance keeps an exact fit from counting. Example: ends
							// 100 apart, parent insert 60, child insert 50: 100.001 < 110, so
							// true. With inserts 50 and 50, 100.001 < 100 is false.
							if ((pointDistance + 0.001) < (childLength + parentLength))
							{
								return true;
							}
						}
						return false;
					}
					return false;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// 指定された配管のつっこみ長さを取得する
		/// </summary>
		/// <param name="pipeNode"></param>
		/// <param name="jointNode"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		private double GetSpiralInsertLength(ContainerNode pipeNode, ContainerNode jointNode)
		{
			// Reads the InsertLength of the joint's chained item on the port that faces this pipe.
			// Returns 0 when the joint entity or that port's item is missing.
			double func_ret = 0;
			short portNo = (short)jointNode.GetPortNo(pipeNode);
			FacilityEntity jointEnt = FindEntity(jointNode.ID) as FacilityEntity;
			if (jointEnt != null)
			{
				if (jointEnt.get_ChainedItem(portNo) != null)
				{
					func_ret = jointEnt.get_ChainedItem(portNo).InsertLength;
				}
			}
			return func_ret;
		}
		#endregion

		#region "最短長さを現わす四角形"

		/// <summary>
		/// 矩形ダクトの最短長さを満たしているかを確認
		/// </summary>
		/// <param name="item1"></param>
		/// <param name="item2"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		bool IsMinimumLengthCircleDuct(ChainedItem item1, ChainedItem item2)
		{
			// Compares the distance between the two ends with the DuctMinimumLength setting
			// (default 200) when the first item's size is in the circle-duct category. Returns
			// true when the pipe is shorter than the setting.
			if ((item1 != null) && (item2 != null))
			{
				Size size = item1.Size;
				if (size != null)
				{
					if (size.IsCircleDuctCategory())
					{
						double len;
						string key = "StaticSettings.Facility.DuctMinimumLength";
						len = DrawingSettings.GetDouble(key, 200.0);
						// The 0.001 tolerance means a length equal to the setting passes. For
						// example, setting 200 and distance 199.9 gives true, while distance 200
						// gives false.
						return len > (item1.Point.Distance(item2.Point) + 0.001);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// スパイラルダクト最短長さを満たしているかを確認
		/// </summary>
		/// <param name="item1"></param>
		/// <param name="item2"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		bool IsMinimumLengthSpiralDuct(ChainedItem item1, ChainedItem item2)
		{
			double len;
			string key;
			if (item1 != null && item2 != null)
			{
				if (IsSpiralDuct())
				{
					key = "StaticSettings.Facility.SpiralDuctMinimumLength";
					len = DrawingSettings.GetDouble(key, 200.0);
					// A setting of zero turns the spiral-duct check off. Otherwise, for example,
					// setting 200 and distance 150 gives 200 > 150.001, which is true (too short).
					if (Calc.IsNearZero(len) == false)
					{
						return len > (item1.Point.Distance(item2.Point) + 0.001);
					}
				}

			}
			return false;
		}
		#endregion

		#region "ネックプレート垂直線を認める"

		/// <summary>
		/// ネックプレート垂直線が認める場合
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <param name="item1"></param>
		/// <param name="item2"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		bool IsVerticalNeck(IDrawingSurface drawingSurface, ChainedItem item1, ChainedItem item2)
		{
			// ConnectEnd is compared with true, so both ends must be unconnected.
			bool bConnect = true;

			if (drawingSurface.Type == DrawingSurfaceType.Slice)
			{
				// Applies only to slice views of a neck with both ends open.
				if (IsNeck() && (item1.ConnectEnd != bConnect) && (item2.ConnectEnd != bConnect))
				{
					// Z mapped through the reverse transform is the view direction. A second item
					// running along it means the neck is seen end-on.
					Point normal = Point.ZVector * drawingSurface.TransformReverseMatrix;
					if (item2.Vector.IsParallel(normal))
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region "t16_ハッチ設定"

		/// <summary>
		/// t16_ハッチ設定
		/// </summary>
		/// <param name="prim"></param>
		/// <param name="drawingSurface"></param>
		/// <remarks></remarks>
		void SetT16HatchPipe(Primitive prim, IDrawingSurface drawingSurface)
		{
			// The view direction is the surface's Z axis brought back to model space and
			// normalised, so the parallel test below works on a unit vector.
			Point viewVector = Point.ZVector;
			viewVector = viewVector * drawingSurface.TransformReverseMatrix;
			viewVector = viewVector.UnitVector();
			foreach (ChainedItem item in items.Dictionary.Values)
			{
				// If any chained item points along the view, the pipe is seen end-on and no T16
				// hatch is set.
				if (item.Vector.IsParallel(viewVector))
				{
					return;
				}
			}

			prim.SetHatchStyle((short)1);

			string key = "StaticSettings.Facility.t16HatchPitch";
			// Hatch pitch and width come from drawing settings, with defaults 1.0 and 1.
			prim.SetHatchPitch(this.DrawingSettings.GetSingle(key, 1.0f));

			key = "StaticSettings.Facility.t16HatchhWidth";
			prim.SetHatchWidth(DrawingSettings.GetInt16(key, (short)1));
		}

		/// <summary>
		/// 冷媒管径のパラメータキーを取得
		/// </summary>
		/// <param name="isTriple"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		string[] GetParameterKeyForRefrigerantSize(bool isTriple)
		{
			// Entries start empty, so a non-triple request returns two keys and an empty third
			// entry.
			string[] keys = new string[3];
			keys[0] = "";
			keys[1] = "";
			keys[2] = "";
			if ((isTriple))
			{
				keys[0] = "Pipe_3Liquid";
				keys[1] = "Pipe_InGas";
				keys[2] = "Pipe_OutGas";
			}
			else
			{
				keys[0] = "Pipe_Liquid";
				keys[1] = "Pipe_Gas";
			}
			return keys;
		}

		/// <summary>
		/// PartsFolderFullIDなどの文字列を元に、基本プリミティブのリストを取得します。
		/// </summary>
		/// <param name="item"></param>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		protected ValleLia.Primitives.Primitives GetPrimitivesSingleVMark(ChainedItem chain, IDrawingSurface drawingSurface)
		{

			// The circle lies in the plane across the pipe: its normal is the chained item's
			// direction and YVector gives its start direction.
			Point vector = chain.Vector;
			Point yVector = chain.YVector;
			Point center = chain.Point;
			ValleLia.Primitives.Primitives prims = new ValleLia.Primitives.Primitives();
			double radius = GetDrawOutSize() * 0.5;

			//--軸線マークを作ろう--//

			bool bflg = (!chain.ConnectEnd);
			ValleLia.Primitives.Primitives sectionMarks = GetPrimitivesSectionMark(GetSectionMarkType(), radius, center, bflg, drawingSurface);
			if (sectionMarks != null)
			{
				// Section-mark primitives are copied in under their own keys, so the marks and the
				// outline circle share one list.
				foreach (string key in sectionMarks.Keys)
				{
					prims.Add(key, sectionMarks[key]);
				}
			}

			//--外径線と心線を表示
			ValleLia.Primitives.Circle prim = new ValleLia.Primitives.Circle();
			prim.Shape.Center = center;
			prim.Shape.Radius = radius;
			prim.Shape.Normal = vector;
			prim.Shape.Vector = yVector;
			prims.Add("circle", prim);

			return prims;
		}

		/// <summary>
		/// 軸線マークのプリミティブのリストを取得する。
		/// </summary>
		/// <param name="type"></param>
		/// <param name="radius"></param>
		/// <param name="center"></param>
		/// <param name="setPenPattern"></param>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		protected ValleLia.Primitives.Primitives GetPrimitivesSectionMark(int type, double radius, Point center, bool setPenPattern, IDrawingSurface drawingSurface)
		{
			ChainedItem chainItem1;

			PaintArea prim;
			Point m, p, yVector;
			ValleLia.Primitives.Primitives prims;
			double r, s;
			Point t;

			// m is the view's X axis and normal the view's Z axis in model space. Every circle and
			// arc below lies in the screen plane.
			Matrix matrix = drawingSurface.TransformReverseMatrix;
			m = Point.XVector * matrix;
			matrix = drawingSurface.TransformReverseMatrix;
			Point normal = Point.ZVector * matrix;

			// Returns null when section marks are hidden for the surface's base viewport, before
			// any shape is built.
			if (!get_ShowSectionMark(drawingSurface.BaseViewportID))
			{
				return null;
			}

			// Non-duct pipes choose the mark by the first chained item's size: the two-pipe
			// refrigerant type, the three-pipe type, or else a filled two-tone disc. The type
			// argument is used only for ducts.
			if (IsDuct() == false)
			{
				prims = null;
				//▼パターン２は矩形、パターン３は円にして欲しい
				//▼べたはあり
				chainItem1 = get_ChainedItem(1);
				if (chainItem1 != null)
				{
					Size size1 = chainItem1.Size;

					if (size1 != null && size1.IsRefrigerantPipe2Type())
					{
						//●パターン２の場合

						Point ydir;
						double h1, dh, w1;
						ydir = chainItem1.YVector;
						h1 = Size.Height;
						w1 = Size.Width;
						// dh is half the smaller side. r is the extra reach of a 45° corner,
						// dh/cos45 − dh. Example: Height 100, Width 200 gives dh 50 and r ≈ 20.71.
						dh = h1 * 0.5;
						if (h1 > w1)
						{
							dh = w1 * 0.5;
						}
						r = dh / System.Math.Cos(Angle.ToRadian(45)) - dh;
						w1 = w1 - r;
						// s is the larger circle's radius, limited so that three radii fit in the
						// reduced width. In the example, s ≈ 39.64, and 118.9 is below w1 ≈
						// 179.29, so s is kept.
						s = ((h1 - r) / 2);
						if (((s * 3) > w1))
						{
							s = w1 / 3;
						}
						// The smaller circle has radius s/2, and s/2 may not exceed 45% of
						// MinOutsideSize. When it would, s is set so that s/2 is exactly that 45%.
						if (((s * 0.5) > Size.MinOutsideSize * 0.45))
						{
							// 45%以上はダメ
							s = Size.MinOutsideSize * 0.45 * 2;
						}

						prims = new ValleLia.Primitives.Primitives();
						ValleLia.Primitives.Circle circle = new ValleLia.Primitives.Circle();
						// The two circles are stacked along the item's Y direction: the large one
						// shifted back by s/2, the small one forward by s.
						circle.Shape.Center = center - (ydir * s / 2);
						circle.Shape.Radius = s;
						circle.Shape.Normal = normal;
						circle.Shape.Vector = m;
						circle.PenWidth = 1;
						prims.Add("circle1", SetPrimitiveParameter((circle)));
						circle = new ValleLia.Primitives.Circle();
						circle.Shape.Center = center + (ydir * s);
						circle.Shape.Radius = s * 0.5;
						circle.Shape.Normal = normal;
						circle.Shape.Vector = m;
						circle.PenWidth = 1;
						prims.Add("circle2", SetPrimitiveParameter(circle));
						ValleLia.Math.Rectangle rect;
						rect = new ValleLia.Math.Rectangle();
						rect.Width = chainItem1.Size.Width;
						rect.Height = chainItem1.Size.Height;
						rect.Center = center;
						rect.Normal = chainItem1.Vector;
						yVector = chainItem1.YVector;
						rect.Vector = yVector;
						// The outline is the item's rectangle drawn as four edge arcs and four
						// edge lines, each offset by 45% of MinOutsideSize and drawn with pen
						// pattern 4.
						double offset = chainItem1.Size.MinOutsideSize * 0.45;
						for (int i = 0; i <= 3; i++)
						{
							ValleLia.Primitives.Arc arc = new ValleLia.Primitives.Arc();
							ValleLia.Math.Arc arcF;
							arcF = rect.GetEdgeArc(i, offset);
							arc.Shape = arcF;
							arc.PenWidth = 1;
							arc.PenPattern = (short)4;
							prims.Add("arc" + i.ToString(), SetPrimitiveParameter((arc)));
							ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
							ValleLia.Math.Line lineF;
							lineF = rect.GetEdgeLine(i, offset);
							line.Shape = lineF;
							line.PenWidth = 1;
							line.PenPattern = (short)4;
							prims.Add("line" + i.ToString(), SetPrimitiveParameter((line)));
						}
						return prims;
					}

					Size size2 = chainItem1.Size;
					if (size2 != null && size2.IsRefrigerantPipe3Type())
					{
						//●パターン３の場合

						Point center2, ydir, zdir;
						double zmin, zmax, zhalf, h1, dh, w1;
						ydir = chainItem1.YVector;
						zdir = chainItem1.Normal;
						h1 = Size.Height;
						w1 = Size.Width;
						dh = h1 * 0.5;
						if (h1 > w1)
						{
							dh = w1 * 0.5;
						}
						r = dh / System.Math.Cos(Angle.ToRadian(45)) - dh;
						w1 = w1 - r;
						// zmin is the smallest radius. The three circles have radii 1.5·zmin, zmin
						// and 0.5·zmin, and zmin is limited so that five of it fit in the reduced
						// width.
						zmin = (h1 - r) / 3;
						if (((zmin * 5) > w1))
						{
							zmin = w1 / 5;
						}

						// The largest radius, 1.5·zmin, may not exceed 45% of MinOutsideSize, so
						// zmin is reduced to 0.45·MinOutsideSize/1.5 when it would.
						if (((zmin * 1.5) > Size.MinOutsideSize * 0.45))
						{
							// 45%以上はダメ
							zmin = Size.MinOutsideSize * 0.45 / 1.5;
						}

						prims = new ValleLia.Primitives.Primitives();
						ValleLia.Primitives.Circle circle = new ValleLia.Primitives.Circle();
						circle.Shape.Center = center - (ydir * zmin);
						zmax = zmin * 1.5;
						circle.Shape.Radius = zmax;
						circle.Shape.Normal = normal;
						circle.Shape.Vector = m;
						circle.PenWidth = 1;
						prims.Add("circle1", SetPrimitiveParameter((circle)));
						circle = new ValleLia.Primitives.Circle();
						// The middle circle sits forward along Y by zmax and back along the item
						// normal by zmin/2. The smallest sits forward by zmin along both Y and the
						// normal.
						center2 = center + (ydir * zmax);
						zhalf = zmin * 0.5;
						center2 -= zdir * zhalf;
						circle.Shape.Center = center2;
						circle.Shape.Radius = zmin;
						circle.Shape.Normal = normal;
						circle.Shape.Vector = m;
						circle.PenWidth = 1;
						prims.Add("circle2", SetPrimitiveParameter((circle)));
						circle = new ValleLia.Primitives.Circle();
						center2 = center + (ydir * zmin);
						center2 += zdir * zmin;
						circle.Shape.Center = center2;
						circle.Shape.Radius = zhalf;
						circle.Shape.Normal = normal;
						circle.Shape.Vector = m;
						circle.PenWidth = 1;
						prims.Add("circle3", SetPrimitiveParameter((circle)));



						ValleLia.Math.Rectangle rect;
						rect = new ValleLia.Math.Rectangle();
						rect.Width = chainItem1.Size.Width;
						rect.Height = chainItem1.Size.Height;
						rect.Center = center;
						rect.Normal = chainItem1.Vector;
						yVector = chainItem1.YVector;
						rect.Vector = yVector;
						double offset = chainItem1.Size.MinOutsideSize * 0.45;
						for (int i = 0; i <= 3; i++)
						{
							ValleLia.Primitives.Arc arc = new ValleLia.Primitives.Arc();
							ValleLia.Math.Arc arcF;
							arcF = rect.GetEdgeArc(i, offset);
							arc.Shape = arcF;
							arc.PenWidth = 1;
							arc.PenPattern = (short)4;
							prims.Add("arc" + i.ToString(), SetPrimitiveParameter((arc)));
							ValleLia.Primitives.Line line = new ValleLia.Primitives.Line();
							ValleLia.Math.Line lineF;
							lineF = rect.GetEdgeLine(i, offset);
							line.Shape = lineF;
							line.PenWidth = 1;
							line.PenPattern = (short)4;
							prims.Add("line" + i.ToString(), SetPrimitiveParameter((line)));
						}
						return prims;
					}
				}

				//●通常のパターン
				Matrix matrix2 = drawingSurface.TransformReverseMatrix;
				// The default mark is one filled outline: a half circle of full radius, then two
				// half-radius half circles centred at ±radius/2 along the view's Y. That splits
				// the disc into two halves along an S-shaped line.
				Point ydir2 = Point.YVector * matrix2;
				var prim1 = new ValleLia.Primitives.Primitives();
				prim = new PaintArea();

				ValleLia.Math.Arc arc1;
				arc1 = new ValleLia.Math.Arc();
				arc1.Center = center;
				arc1.Radius = radius;
				arc1.Normal = normal;
				arc1.Vector = m;
				arc1.StartAngle = 90.0;
				arc1.SweepAngle = 180.0;
				foreach (Point itemPoint in arc1.Divide(23))
				{
					prim.Points.Add(itemPoint);
					prim.IsSplines.Add(true);
				}
				// The last point of each arc is flagged as not a spline point, so the fill has a
				// sharp corner where the arcs meet instead of a smoothed join.
				int ii = prim.IsSplines.Count - 1;
				prim.IsSplines[ii] = false;

				arc1.Center = center - (ydir2 * radius * 0.5);
				arc1.Radius = radius * 0.5;
				arc1.StartAngle = 270.0;
				arc1.SweepAngle = 180.0;
				foreach (Point itemPoint in arc1.Divide(11))
				{
					prim.Points.Add(itemPoint);
					prim.IsSplines.Add(true);
				}
				int i2 = prim.IsSplines.Count - 1;
				prim.IsSplines[i2] = false;

				arc1.Center = center + (ydir2 * radius * 0.5);
				arc1.Radius = radius * 0.5;
				arc1.StartAngle = 90.0;
				arc1.SweepAngle = 180.0;
				// The third arc uses the reversed normal so that it runs the opposite way round,
				// which closes the S-shaped boundary.
				arc1.Normal = -normal;
				foreach (Point itemPoint in arc1.Divide(11))
				{
					prim.Points.Add(itemPoint);
					prim.IsSplines.Add(true);
				}
				int i1 = prim.IsSplines.Count - 1;
				prim.IsSplines[i1] = false;

				prim.Paint = PaintFlags.NoSelectPaint;
				prim1.Add("area", prim);

				ValleLia.Primitives.Circle prim2 = new ValleLia.Primitives.Circle();
				prim2.Shape.Center = center;
				prim2.Shape.Radius = radius;
				prim2.Shape.Normal = normal;
				prim2.Shape.Vector = m;
				prim2.PenWidth = 1;
				prim1.Add("circle1", SetPrimitiveParameter(prim2));
				return prim1;
			}//「ダクトの場合」でない終わり


			// Ducts use the purpose's section mark type. -1 (no purpose) and unknown values give
			// null. Type 0 draws only the circle.
			switch (type)
			{
				default:
					return null;

				case 0:
				case 1: //single VMark
				case 2: //Hmark
				case 3: //VMark
				case 4: //1角VMark
					var prim3 = new ValleLia.Primitives.Primitives();
					// p is the view X axis turned 45° and t turned 135° about the view normal.
					// These are the two diagonals used by the marks.
					p = m;
					t = m;
					//丸めず、そのまま回転させる
					p.RotateV(normal, 45);
					t.RotateV(normal, (90 + 45));
					switch (type)
					{
						case 1:
							Point func_ret1;
							// Type 1 draws both full diagonals across the circle, making an X.
							func_ret1 = t * radius;
							Point p1 = center + func_ret1;
							Point func_ret2;
							func_ret2 = t * radius;
							Point p2 = center - func_ret2;
							prim3.Add("line2", GetPrimitiveSectionMarkLine(p2, p1));

							Point func_ret21;
							func_ret21 = p * radius;
							Point p9 = center + func_ret21;
							Point func_ret22;
							func_ret22 = p * radius;
							Point p10 = center - func_ret22;
							prim3.Add("line1", GetPrimitiveSectionMarkLine(p10, p9));
							break;
						// Type 2 draws only the 45° diagonal.
						case 2:
							Point func_ret3;
							func_ret3 = p * radius;
							Point p3 = center + func_ret3;

							Point func_ret4;
							func_ret4 = p * radius;
							Point p4 = center - func_ret4;
							prim3.Add("line1", GetPrimitiveSectionMarkLine(p4, p3));
							break;
						case 3:
							Point func_ret5;
							func_ret5 = p * radius;
							Point p5 = center + func_ret5;

							Point func_ret6;
							func_ret6 = p * radius;
							Point p6 = center - func_ret6;
							prim3.Add("line1", GetPrimitiveSectionMarkLine(p6, p5));

							Point func_ret7;
							func_ret7 = t * radius;
							Point p7 = center - func_ret7;
							// Type 3 draws the 45° diagonal plus half of the 135° one, from the
							// centre outward.
							prim3.Add("line2", GetPrimitiveSectionMarkLine(center, p7));
							break;

						case 4:
							//--1角VMark--
							double radius1;
							// The half-gap radius1 is half a unit of the surface scale when a
							// scale is set, otherwise 0.5.
							if (drawingSurface.TransformScale != 0)
							{
								radius1 = 0.5 / drawingSurface.TransformScale;
							}
							else
							{
								radius1 = 0.5;
							}
							// Two chords parallel to p, offset ±radius1 along t, with ends on the
							// circle. Example: radius 10 and scale 0.1 give radius1 5 and h =
							// √(100−25) ≈ 8.66. No lines are drawn when the circle is not larger
							// than the gap.
							if (radius > radius1)
							{
								double h = System.Math.Sqrt(radius * radius - (radius1 * radius1));

								Point func_ret10;
								func_ret10 = p * h;
								Point func_ret11;
								func_ret11 = t * radius1;

								Point line1E = center + func_ret10 + func_ret11;

								Point func_ret13;
								func_ret13 = p * h;
								Point func_ret14;
								func_ret14 = t * radius1;

								Point line1S = center - func_ret13 + func_ret14;
								prim3.Add("line1", GetPrimitiveSectionMarkLine(line1S, line1E));

								Point func_ret16;
								func_ret16 = p * h;
								Point func_ret17;
								func_ret17 = t * radius1;

								Point line2E = center + func_ret16 - func_ret17;

								Point func_ret19;
								func_ret19 = p * h;
								Point func_ret20;
								func_ret20 = t * radius1;

								Point line2S = center - func_ret19 - func_ret20;
								prim3.Add("line2", GetPrimitiveSectionMarkLine(line2S, line2E));
							}
							break;
					}

					ValleLia.Primitives.Circle prim4 = new ValleLia.Primitives.Circle();
					prim4.Shape.Center = center;
					prim4.Shape.Radius = radius;
					prim4.Shape.Normal = normal;
					prim4.Shape.Vector = m;
					prim4.PenWidth = 1;
					prim3.Add("Circle", SetPrimitiveParameter((prim4)));
					// Open ends use the configured section-mark pen pattern; otherwise pattern 1
					// is forced with the configured width.
					if ((setPenPattern))
					{
						this.SetSectionMarkDesign(prim3, this.GetSectionMarkPenPattern(), this.GetSectionMarkPenWidth());
					}
					else
					{
						this.SetSectionMarkDesign(prim3, (short)1, GetSectionMarkPenWidth());
					}
					return prim3;


			}
		}

		/// <summary>
		/// 始点と終点から線分のプリミティブを取得します。
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		protected Primitive GetPrimitiveLine(Point s, Point e)
		{
			// Bare line with no pen settings, unlike the section-mark line below.
			var prim = new ValleLia.Primitives.Line();
			prim.Shape.S = s;
			prim.Shape.E = e;
			return prim;
		}
		#endregion

		protected Primitive GetPrimitiveSectionMarkLine(Point s, Point e)
		{
			// Section-mark lines get pen width 1 and then the shared primitive parameters,
			// matching the circle drawn with the mark.
			var prim = new ValleLia.Primitives.Line();
			prim.Shape.S = s;
			prim.Shape.E = e;
			prim.PenWidth = 1;
			return this.SetPrimitiveParameter(prim);
		}

		protected int GetSectionMarkType()
		{
			Purpose pp = GetPurpose();
			if (pp == null)
			{
				// -1 means no purpose is set; the section-mark switch has no case for it and draws
				// no duct mark.
				return -1;
			}
			int ret = pp.SectionMarkType;
			return ret;
		}
		#endregion
		#region "オーバーライドfunc"
		#region "アクセス修飾子がpublicの物"

		#region "Size関連"
		protected override CoverAreaList PrivateCoverList
		{
			get { return coverList; }
		}

		public override Size Size
		{
			get
			{
				// Returns the stored size field itself, not a copy.
				return size;
			}
		}

		public override Size OutSize
		{
			get
			{
				// Works on a new copy so that the stored size is left unchanged.
				Size tmpSize = new Size();
				tmpSize.Copy(Size);

				if (this.IsNewhope())
				{
					// For this case the outside becomes the drawn outer size plus four insulation
					// thicknesses plus 100. For example, outer 100 and insulation 25 give 100 +
					// 100 + 100 = 300.
					double pi = this.InsulationThickness * 4;
					tmpSize.Outside = this.GetDrawOutSize() + pi + 100;
				}
				return tmpSize;
			}
		}
		public override bool EnableSetCheckModeColor
		{
			get
			{
				// Check-mode colouring is off in zone check mode, and off for shafts in floor
				// check mode; it stays on in every other case.
				if (CheckModeSetting.IsZoneCheckMode())
				{
					return false;
				}
				else if (CheckModeSetting.IsFloorCheckMode() && this.IsShaft)
				{
					return false;
				}

				return true;
			}
		}
		#endregion
		#endregion

	}
}
#endregion
