/*
 * Models a short duct run as two chained ends, 1 and 2, plus two stored values: Length in Data
 * slot 0 and InnerFlange in Data slot 1. InitializeData or Read must fill Data before either
 * property is read. SetChainedItem and SetSpotPartsParameters build the ends and place end 2
 * Length units from end 1 along the run. Drawing (GetPrimitives), snapping (CreateSearchPoints and
 * the InnerFlange point getters), alignment and measuring all read those two ends. GetParameter
 * and SetParameter expose the same values by name, the CEQ methods import and export them, and
 * ConvertCreateEntity hands everything to a new ShortPipe and relinks the entities that pointed
 * here.
 */
namespace ValleLia.Entities.Facility
{
	using static ValleLia.Application;
	using static ValleLia.Entities.PrmName;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Tools;
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Text;
	using Line = ValleLia.Math.Line;
	using Angle = ValleLia.Math.Angle;
	using Point = ValleLia.Math.Point;
	using Rectangle = ValleLia.Math.Rectangle;
	using StringCollection = System.Collections.Specialized.StringCollection;

	/// <summary>短管</summary>
	[Serializable]
	public class t16 : DuctParts, IMeasure
	{
		/// <summary>コンストラクタです</summary>
		public t16()
		{

		}

		/// <summary>
		/// 経路情報などを表示するマーク位置を取得する
		/// </summary>
		/// <value>マーク位置</value>
		public override Point MarkPoint
		{
			// The mark sits at the midpoint of the two ends; for ends at (0,0,0) and (450,0,0) it
			// is (225,0,0). Both ends are indexed without a null check, so the chain must already
			// be built.
			get
			{
				return (ChainedItems[1].Point + ChainedItems[2].Point) * 0.5;
			}
		}

		/// <summary>長さ</summary>
		public double Length
		{
			// Slot 0 of Data holds a boxed double. The cast needs InitializeData or Read to have
			// seeded it; both use 450.0 as the default.
			get
			{
				return (double)get_Data(0);
			}
			set
			{
				// SetChainedItem and SetSpotPartsParameters read this slot to decide how far end 2
				// sits from end 1.
				set_Data(0, value);
			}
		}

		/// <summary>フランジ内側にもつける</summary>
		public bool InnerFlange
		{
			// Slot 1 of Data holds a boxed bool, seeded as true by InitializeData and Read.
			get
			{
				return (bool)get_Data(1);
			}
			set
			{
				// This flag switches the point getters and the rect/circle primitives between
				// plain offsets and offsets widened by the flange height.
				set_Data(1, value);
			}
		}

		/// <summary>
		/// フォーマットされたサイズ表現を返す
		/// </summary>
		/// <value>凡例サイズ</value>
		public string FormatedSize
		{
			get
			{
				string text;
				// A circular end 1 gives a diameter form; for example, a width text of 400 yields
				// "400φ(t1.6)".
				if (IsShowCenterLine())
				{
					text = "φ";
					return get_DuctW(1) + text + "(t1.6)";
				}
				else if (IsSizeSwap())
				{
					text = "×";
					// When end 1 reports a W/H swap, the height text is printed first, so 300 wide
					// and 200 high reads "200×300(t1.6)".
					return get_DuctH(1) + text + get_DuctW(1) + "(t1.6)";
				}
				else
				{
					text = "×";
					// This is the default rectangular form, width first, for example
					// "300×200(t1.6)".
					return get_DuctW(1) + text + get_DuctH(1) + "(t1.6)";
				}
			}
		}

		/// <summary>配管名称 </summary>
		/// <value>配管名称</value>
		public override string Appellation
		{
			// Appellation builds the same three cases as FormatedSize, adds a fixed prefix and
			// appends Length rounded to two places with an "L".
			get
			{
				string text;
				if (IsShowCenterLine())
				{
					text = "L";
					// With diameter text 400 and Length 450.0, this gives "t1.6短管 400φ 450L".
					return "t1.6短管 " + get_DuctW(1) + "φ " + Calc.Round(Length, 2) + text;
				}
				else if (IsSizeSwap())
				{
					text = "L";
					string separator;
					separator = "×";
					// The swapped rectangular name puts height before width, matching
					// FormatedSize.
					return "t1.6短管 " + get_DuctH(1) + separator + get_DuctW(1) + " " + Calc.Round(Length, 2) + text;
				}
				else
				{
					text = "L";
					string separator2;
					separator2 = "×";
					// With width 300, height 200 and Length 450.0, the name reads "t1.6短管 300×200
					// 450L".
					return "t1.6短管 " + get_DuctW(1) + separator2 + get_DuctH(1) + " " + Calc.Round(Length, 2) + text;
				}
			}
		}

		/// <summary>
		/// フランジ内側にもつける時には補正してから返す
		/// </summary>
		public Point get_OnLineTopCenterInnerFlange(double position)
		{
			// These three locals receive GetFlangeSize's results; only the middle one,
			// flangeHeight, feeds the offsets below.
			double flangeThick = 0;
			double flangeHeight = 0;
			double depth = 0;
			Point to;
			Point from;
			Point normal;
			// Both ends are required; if either is missing the caller gets Point.Empty instead of
			// a line point.
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				if (InnerFlange)
				{
					// Flange dimensions are always taken from end 1, even for the offset at end 2.
					GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
					// The end-2 offset is half of end 2's Value2 plus the flange height; with
					// Value2 200 and flange height 25 that is 125.
					double value = ChainedItems[2].Size.Value2 * 0.5 + flangeHeight;
					// End 1's Normal is used for both ends, so the top line is offset in one
					// direction along its whole length.
					Point vector = ChainedItems[1].Normal * value;
					to = ChainedItems[2].Point + vector;
					double value2 = ChainedItems[1].Size.Value2 * 0.5 + flangeHeight;
					normal = ChainedItems[1].Normal * value2;
					from = ChainedItems[1].Point + normal;
					// position interpolates from the end-1 top point to the end-2 top point, so
					// 0.5 gives the top point halfway along the duct.
					return Line.Lerp(from, to, position);
				}
				else
				{
					// Without an inner flange, the plain face-centre line from the base class is
					// used unchanged.
					return get_OnLineTopCenter(position);
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		/// <summary>フランジ内側にもつける時には補正してから返す</summary>
		public Point get_OnLineBottomCenterInnerFlange(double position)
		{
			double flangeThick = 0;
			double flangeHeight = 0;
			double depth = 0;
			Point to;
			Point from;
			Point normal;
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				if (InnerFlange)
				{
					// This mirrors the top version; the offsets are subtracted along end 1's
					// Normal to reach the bottom face.
					GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
					double value = ChainedItems[2].Size.Value2 * 0.5 + flangeHeight;
					Point vector = ChainedItems[1].Normal * value;
					// Subtracting 125 (Value2 200 / 2 + flange 25) puts the end-2 point below the
					// centre line.
					to = ChainedItems[2].Point - vector;
					double value2 = ChainedItems[1].Size.Value2 * 0.5 + flangeHeight;
					normal = ChainedItems[1].Normal * value2;
					from = ChainedItems[1].Point - normal;
					return Line.Lerp(from, to, position);
				}
				else
				{
					return get_OnLineBottomCenter(position);
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		/// <summary>
		/// フランジ内側にもつける時には補正してから返す
		/// </summary>
		public Point get_OnLineRightCenterInnerFlange(double position)
		{
			// This is the side counterpart of the top/bottom getters: it offsets along YVector and
			// uses Value1, the other cross dimension.
			double flangeThick = 0;
			double flangeHeight = 0;
			double depth = 0;
			Point to;
			Point from;
			Point normal;
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				if (InnerFlange)
				{
					GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
					// With Value1 300 and flange height 25, the side offset is 175 from the
					// centre.
					double value = ChainedItems[2].Size.Value1 * 0.5 + flangeHeight;
					// End 1's YVector is reused at end 2, for the same reason Normal is reused in
					// the top getter.
					Point yVector = ChainedItems[1].YVector * value;
					to = ChainedItems[2].Point + yVector;
					double value2 = ChainedItems[1].Size.Value1 * 0.5 + flangeHeight;
					normal = ChainedItems[1].YVector * value2;
					from = ChainedItems[1].Point + normal;
					return Line.Lerp(from, to, position);
				}
				else
				{
					return get_OnLineRightCenter(position);
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		/// <summary>
		/// フランジ内側にもつける時には補正してから返す
		/// </summary>
		public Point get_OnLineLeftCenterInnerFlange(double position)
		{
			double flangeThick = 0;
			double flangeHeight = 0;
			double depth = 0;
			Point to;
			Point from;
			Point normal;
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				if (InnerFlange)
				{
					GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
					// The left side mirrors the right side by subtracting the YVector offset at
					// both ends.
					double value = ChainedItems[2].Size.Value1 * 0.5 + flangeHeight;
					Point yVector = ChainedItems[1].YVector * value;
					to = ChainedItems[2].Point - yVector;
					double value2 = ChainedItems[1].Size.Value1 * 0.5 + flangeHeight;
					normal = ChainedItems[1].YVector * value2;
					from = ChainedItems[1].Point - normal;
					return Line.Lerp(from, to, position);
				}
				else
				{
					return get_OnLineLeftCenter(position);
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		/// <summary>
		/// フランジ内側にもつける時には補正してから返す
		/// </summary>
		public Point get_OnLineCircumOfLowerInnerFlange(double angle)
		{
			// This returns a point on the flange-widened ring around end 1 at the given angle; it
			// is the lower endpoint for the ridge indexer.
			double flangeThick = 0;
			double flangeHeight = 0;
			double depth = 0;
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				if (InnerFlange)
				{
					GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
					double value;
					// Value2 normally gives the diameter. If it is near zero, Value1 is used
					// instead, so an end holding only Value1 still yields a ring.
					if (!Calc.IsNearZero(ChainedItems[1].Size.Value2))
					{
						value = ChainedItems[1].Size.Value2;
					}
					else
					{
						value = ChainedItems[1].Size.Value1;
					}
					// The rotation turns about end 1's run Vector by angle, so 0 degrees points
					// along YVector and the other angles sweep around the axis.
					Matrix matrix = Matrix.RotationV(ChainedItems[1].Vector, angle);
					// With a diameter of 400 and flange height 25, the point lies 225 from the
					// end-1 centre along the rotated YVector.
					Point vector = ChainedItems[1].YVector * matrix * (value * 0.5 + flangeHeight);
					Point ret = ChainedItems[1].Point + vector;
					return ret;
				}
				else
				{
					return get_OnLineCircumOfLower(angle);
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		/// <summary>
		/// フランジ内側にもつける時には補正してから返す
		/// </summary>
		public Point get_OnLineCircumOfUpperInnerFlange(double angle)
		{
			double flangeThick = 0;
			double flangeHeight = 0;
			double depth = 0;
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				if (InnerFlange)
				{
					GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
					double value;
					// The end-2 ring takes its diameter from end 2's size, with the same
					// Value2-then-Value1 fallback as the lower ring.
					if (!Calc.IsNearZero(ChainedItems[2].Size.Value2))
					{
						value = ChainedItems[2].Size.Value2;
					}
					else
					{
						value = ChainedItems[2].Size.Value1;
					}
					// Rotation still uses end 1's axes, so equal angles on both rings land on the
					// same ridge line.
					Matrix matrix = Matrix.RotationV(ChainedItems[1].Vector, angle);
					Point vector = ChainedItems[1].YVector * matrix * (value * 0.5 + flangeHeight);
					// The ring is centred on end 2's point; the radius comes from end 2's size and
					// end 1's flange height.
					Point ret = ChainedItems[2].Point + vector;
					return ret;
				}
				else
				{
					return get_OnLineCircumOfUpper(angle);
				}
			}
			else
			{
				return Point.Empty;
			}
		}

		/// <summary>
		/// 稜線上の点を返します。
		/// 角は、角度０度開始です。回転は上方向から見て時計回りになる様、角度は増加します。
		/// 丸は、０度は右端開始です。回転は上方向から見て時計回りになる様、角度は増加します。
		/// </summary>
		/// <param name="angle">稜線角度</param>
		/// <param name="position">ヨコ方向角度</param>
		[System.Runtime.CompilerServices.IndexerName("OnLineRidgeInnerFlange")]
		public Point this[double angle, double position]
		{
			// Both rings are evaluated at the same angle, and position slides between them; angle
			// 90 with position 0.5 gives the mid-length point of the 90-degree ridge.
			get
			{
				Point lower = get_OnLineCircumOfLowerInnerFlange(angle);
				Point upper = get_OnLineCircumOfUpperInnerFlange(angle);
				Point ret = Line.Lerp(lower, upper, position);
				return ret;
			}
		}

		/// <summary>
		/// センターライン点<br />CenterLinePoint<br />
		/// </summary>
		public override Point CenterLinePoint
		{
			get
			{
				// This is the same midpoint as MarkPoint, and it equally assumes both ends exist.
				return (ChainedItems[1].Point + ChainedItems[2].Point) / 2;
			}
		}

		/// <summary>
		/// 自分の持つプリミティブを返す
		/// </summary>
		/// <param name="drawingSurface">描画サーフェース</param>
		/// <returns>プリミティブ</returns>
		public override Primitives GetPrimitives(IDrawingSurface drawingSurface)
		{
			// prims stays null unless a builder runs, and that null is what triggers the
			// question-mark fallback at the end.
			Primitives prims = null;

			// A kinked chain skips every builder, so it always ends up drawn as question
			// primitives.
			if (!IsKinkChainedItem(ChainedItems))
			{
				// In a single-depiction view, an entity that belongs to a container returns null
				// directly. This return also bypasses the fallback below, so the caller receives
				// null.
				if (canSingleDepiction(drawingSurface) && 0 != ContainerID)
				{
					// モデル指定のときはスキップする。
					return prims;
				}
				else if (ChainedItems[1] == null)
				{
					// A missing end 1 cannot be measured, so the question marker is returned
					// immediately.
					return GetQuestionPrimitives(drawingSurface);
				}
				else if (ChainedItems[1].Size.Type == SizeType.RectDuct)
				{
					// The size type of end 1 alone selects the rectangular builder.
					prims = GetPrimitivesBase(drawingSurface);
				}
				else
				{
					// Every other size type, circular ones included, goes to the cylinder builder.
					prims = GetPrimitivesCircleBase(drawingSurface);
				}

				// モデル指定のときは、交差点表現。
				if (canSingleDepiction(drawingSurface))
				{
					// Single-depiction views post-process whichever shape was built into the
					// cross-cube form.
					prims = GetCubeCross(prims, drawingSurface);
				}
			}

			// This also covers a builder that returned null.
			if (null == prims)
			{
				prims = GetQuestionPrimitives(drawingSurface);
			}

			return prims;
		}

		/// <summary>経路情報配置情報からチェーンアイテムを設定します</summary>
		/// <param name="info">配置情報</param>
		/// <param name="size">継手サイズ </param>
		public void SetChainedItem(PartsAlignmentInfo info, Size size)
		{
			// Backup runs while the previous chain is still in place, before the collection is
			// replaced.
			Backup();

			// The old ends are discarded; the chain is rebuilt from info alone.
			ChainedItems = new ChainedItems();

			this.PartsAlignmentInfo = info;
			ChainedItem item = new ChainedItem();

			// Both ends copy the same joint size, so the two ends start out with matching sizes.
			item.Size.Copy(size);
			// End 1 faces back against the run direction, and end 2 faces along it.
			item.Vector = -info.Vector;
			item.Normal = info.Normal;
			item.Point = info.Point;
			item.No = 1;
			// MakeChainedItem's return value replaces the local item; that returned object is what
			// gets stored.
			item = MakeChainedItem(1, item);
			ChainedItems.Add(item);

			item = new ChainedItem();
			item.Size.Copy(size);
			item.Vector = info.Vector;
			item.Normal = info.Normal;
			item.Point = info.Point;
			item.No = 2;
			item = MakeChainedItem(2, item);
			// Length is read from Data slot 0. With info.Point (0,0,0), Vector (1,0,0) and Length
			// 450, end 2 lands at (450,0,0).
			double length = Length;
			item.Length = length;
			Point vector = item.Vector * length;
			item.Point += vector;
			ChainedItems.Add(item);
		}

		/// <summary>チェーンアイテムの一部から配管を作る</summary>
		/// <param name="chains">チェーンアイテム配列</param>
		public override void SetChainedItem(ChainedItems chains)
		{
			// Backup is taken before the collection is replaced, as in the other overload.
			Backup();

			ChainedItems = new ChainedItems();
			// Only keys 1 and 2 of the incoming chain are used; any other entries are ignored.
			ChainedItem item = MakeChainedItem(1, chains[1]);
			ChainedItem item2 = MakeChainedItem(2, chains[2]);

			// If one end cannot be made, it is rebuilt from the other end with its Vector
			// reversed, so the pair still points away from each other.
			if (item == null)
			{
				Message.Debug("t1.6のチェインアイテム設定がおかしい");
				if (item2 != null)
				{
					item = MakeChainedItem(1, chains[2]);
					item.Vector = -item.Vector;
				}
				else
				{
					// When neither end can be made, the method leaves an empty chain; later
					// getters then return Point.Empty or question primitives.
					return;
				}
			}
			else if (item2 == null)
			{
				Message.Debug("t1.6のチェインアイテム設定がおかしい");
				item2 = MakeChainedItem(2, chains[1]);
				item2.Vector = -item2.Vector;
			}

			// CircleToRectChainedItem runs before the ends are stored, so the normals and lengths
			// set next act on its result.
			CircleToRectChainedItem(item, item2, null, null);

			// End 2's normal is aligned to end 1's, so both faces share one orientation.
			item2.SetRectDuctNormal(item.Normal);
			// End 1 carries no length; end 2 holds the run length that the primitives use as
			// depth.
			item.Length = 0;
			ChainedItems.Add(item);

			ChainedItem[] array = new ChainedItem[2];
			array[0] = item;
			array[1] = item2;
			// The kink test runs on the pair before it is stored; a kinked pair keeps its incoming
			// position and size.
			if (!IsKinkChainedItem(array))
			{
				// A straight pair is re-placed: with end 1 at (0,0,0), Vector (0,1,0) and Length
				// 300, end 2 moves to (0,300,0) and takes end 1's Value1 and Value2.
				double length = Length;
				item2.Length = length;
				Point vector = item2.Vector * length;
				Point point = item.Point + vector;
				item2.Point = point;
				item2.Size.Value1 = item.Size.Value1;
				item2.Size.Value2 = item.Size.Value2;
			}
			// End 2 is added even when the pair is kinked; GetPrimitives and IsQuestionParts then
			// treat the entity as a question part.
			ChainedItems.Add(item2);
		}

		/// <summary>
		/// センターラインを表示するか判断
		/// </summary>
		/// <returns>true:表示する</returns>
		public override bool IsShowCenterLine()
		{
			// The ContainsKey guard makes this safe on an empty chain; only the two circular size
			// types count as centre-line ducts.
			if (ChainedItems.ContainsKey(1))
			{
				if (ChainedItems[1].Size.Type == SizeType.CircleDuct || ChainedItems[1].Size.Type == SizeType.CircleExpanderDuct)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 短管t1.6を短管に変換
		/// </summary>
		/// <returns>変換された短管</returns>
		public ShortPipe ConvertCreateEntity()
		{
			// If the cast result is null, no attributes are copied and null is returned.
			ShortPipe shortPipe = (ShortPipe)CreateEntity(typeof(ShortPipe));
			string purposeID = null;
			if (shortPipe != null)
			{
				// Common attributes are copied first; the explicit assignments that follow then
				// set the identifiers and placement.
				Container.SetCommonAttribute((FacilityEntity)shortPipe, this);
				PartsID partsID = PartsID;
				// The local PartsID gets a fixed sheet identifier before it is assigned to the new
				// pipe.
				partsID.SheetID = "2-02-01-04-009";
				shortPipe.EntityTypeName = "Facility.ShortPipe.ShortPipe";
				shortPipe.PurposeID = PurposeID;
				shortPipe.PartsID = partsID;
				shortPipe.PartsAlignmentInfo = PartsAlignmentInfo;
				shortPipe.ContainerID = ContainerID;
				ChainedItems chainedItems = new ChainedItems();
				// A new collection is filled from this chain, so this entity's own ChainedItems
				// instance is not the one handed to the ShortPipe.
				chainedItems.Copy(ChainedItems);
				if (chainedItems[1] != null && chainedItems[2] != null)
				{
					Point point = chainedItems[1].Point;
					// End 2 is put on end 1's point before ShortPipe.SetChainedItem runs; Length
					// is assigned only after that call.
					chainedItems[2].Point = point;
				}

				shortPipe.SetChainedItem(chainedItems);

				shortPipe.Length = Length;
				shortPipe.InnerFlange = InnerFlange;
				// The T16 flag marks the ShortPipe as coming from this conversion.
				shortPipe.T16 = true;
				if (chainedItems[1] != null)
				{
					// Each end's ConnectEnd state is carried over separately, and only for ends
					// that exist.
					shortPipe.SetConnectEnd(1, chainedItems[1].ConnectEnd);
				}
				if (chainedItems[2] != null)
				{
					shortPipe.SetConnectEnd(2, chainedItems[2].ConnectEnd);
				}

				// Every entity linked to this one is redirected to the new pipe.
				List<uint> linkedList = GetLinkedList();
				if (linkedList != null)
				{
					foreach (uint estraID in linkedList)
					{
						DbEntity dbEntity = FindEntity(estraID);
						if (dbEntity != null)
						{
							// Route information texts swap this ID for the new pipe's ID, and
							// continue skips the linkage-item scan for them.
							RouteInfomationText routeInfomationText = dbEntity as RouteInfomationText;
							if (routeInfomationText != null)
							{
								routeInfomationText.ReplaceLinkID(ID, shortPipe.ID);
								continue;
							}
							List<LinkageItem> linkageItems = dbEntity.GetLinkageItems();
							for (int i = 0; i < linkageItems.Count; i++)
							{
								LinkageItem linkageItem = linkageItems[i];
								// Only linkage items that refer to this entity's ID are
								// considered.
								if (linkageItem != null && linkageItem.ID == ID)
								{
									purposeID = null;

									// A new linkage to shortPipe is added when Parameter1 is empty
									// or when this entity can still resolve it; the existing item
									// is not removed here.
									if (string.IsNullOrEmpty(linkageItem.Parameter1) || this.GetParameter(linkageItem.Parameter1, out purposeID))
									{
										dbEntity.AddLinkageItem(linkageItem.Name, shortPipe, linkageItem.Parameter1, linkageItem.Parameter2);
									}
								}
							}
						}
					}
				}

			}

			// The caller gets null when CreateEntity produced no ShortPipe.
			return shortPipe;
		}

		/// <summary>
		/// 短管t1.6の角ダクト部分のプリミティブを取得
		/// </summary>
		/// <param name="drawingSurface">描画ウィンドウ</param>
		/// <returns>プリミティブ</returns>
		protected Primitives GetPrimitivesBase(IDrawingSurface drawingSurface)
		{
			// This builds the rectangular duct: flanges at both ends and a hollow-ended cube
			// between them.
			Primitives prims = new Primitives();

			double flangeSize = 0;
			double flangeThick = 0;
			double flangeHeight = 0;

			// The three refs are filled by GetFlangeSize; which slot means what is decided by that
			// method.
			GetFlangeSize(ChainedItems[1], ref flangeSize, ref flangeThick, ref flangeHeight);
			// With an inner flange, the cube is inset at both ends by the third value. Otherwise
			// it keeps the first value as its inset and the third value becomes the widening.
			if (InnerFlange)
			{
				flangeSize = flangeHeight;
			}
			else
			{
				flangeThick = flangeHeight;
			}

			// Flanges are named "FlangeS" and "FlangeE" and sit on ends 1 and 2.
			Flange.Create(prims, "FlangeS", this, ChainedItems[1], drawingSurface);
			Flange.Create(prims, "FlangeE", this, ChainedItems[2], drawingSurface);

			Cube dakuf = new Cube();

			dakuf.HideShapeOfLower = true;
			dakuf.HideShapeOfUpper = true;
			// The depth is end 2's Length minus the inset at each side; Length 450 with an inset
			// of 30 gives 390.
			dakuf.Depth = ChainedItems[2].Length - (flangeSize * 2);
			// Subtracting end 1's outward Vector moves the start face inward along the run by the
			// inset.
			dakuf.ShapeOfLower.Center = ChainedItems[1].Point - ChainedItems[1].Vector * flangeSize;
			dakuf.ShapeOfLower.Normal = -ChainedItems[1].Vector;
			dakuf.ShapeOfLower.Vector = ChainedItems[1].YVector;
			// Width and height grow by twice flangeThick; W 300 with flangeThick 5 gives 310.
			dakuf.ShapeOfLower.Width = flangeThick * 2 + ChainedItems[1].Size.Value1;
			dakuf.ShapeOfLower.Height = flangeThick * 2 + ChainedItems[1].Size.Value2;
			dakuf.HatchStyle = 1;

			prims.Add("duct", dakuf);
			return prims;
		}

		/// <summary>
		/// 短管t1.6の丸ダクト部分のプリミティブを取得
		/// </summary>
		/// <param name="drawingSurface">描画ウィンドウ</param>
		/// <returns>プリミティブ</returns>
		protected Primitives GetPrimitivesCircleBase(IDrawingSurface drawingSurface)
		{
			// This builds the round duct as a single cylinder, followed by its centre-line
			// primitives.
			Primitives prims = new Primitives();

			double depth = 0;
			double flangeHeight = 0;
			double flangeThick = 0;

			// The middle ref is the flange height, the same slot order used by the InnerFlange
			// point getters.
			GetFlangeSize(ChainedItems[1], ref depth, ref flangeHeight, ref flangeThick);
			double value;
			if (InnerFlange)
			{
				// With an inner flange the radius grows by the flange height: diameter 400 and
				// height 25 give 225 instead of 200.
				value = ChainedItems[1].Size.Value2 * 0.5 + flangeHeight;
			}
			else
			{
				value = ChainedItems[1].Size.Value2 * 0.5;
			}
			Cylinder cylinder = new Cylinder();
			cylinder.HideShapeOfLower = false;
			cylinder.HideShapeOfUpper = false;
			// The cylinder runs from end 1's point for end 2's Length, with both caps shown.
			cylinder.Depth = ChainedItems[2].Length;
			cylinder.ShapeOfLower.Center = ChainedItems[1].Point;
			cylinder.ShapeOfLower.Normal = -ChainedItems[1].Vector;
			cylinder.ShapeOfLower.Vector = ChainedItems[1].YVector;
			cylinder.ShapeOfLower.Radius = value;
			cylinder.HatchStyle = 1;
			prims.Add("duct", cylinder);

			// Centre-line primitives are appended to the same collection after the cylinder.
			GetCenterLinePrimitives(prims, drawingSurface);
			return prims;
		}

		/// <summary>
		/// 短管t1.6の寸凸表現のプリミティブを取得
		/// </summary>
		/// <param name="drawingSurface">描画ウィンドウ</param>
		/// <returns>プリミティブ</returns>
		protected Primitives GetPrimitivesBaseSingle(IDrawingSurface drawingSurface)
		{
			// This builds a flangeless cube of exactly W by H from end 1, over end 2's Length,
			// with both end faces hidden.
			Primitives ret = new Primitives();

			Cube palet = new Cube();

			palet.HideShapeOfLower = true;
			palet.HideShapeOfUpper = true;
			palet.Depth = ChainedItems[2].Length;
			palet.ShapeOfLower.Center = ChainedItems[1].Point;
			palet.ShapeOfLower.Normal = -ChainedItems[1].Vector;
			palet.ShapeOfLower.Vector = ChainedItems[1].YVector;
			palet.ShapeOfLower.Width = ChainedItems[1].Size.Value1;
			palet.ShapeOfLower.Height = ChainedItems[1].Size.Value2;
			palet.HatchStyle = 1;

			ret.Add("duct", palet);
			return ret;
		}

		/// <summary>フランジ内側にもつけるかのパラメータを設定</summary>
		/// <param name="item">CEQデータ</param>
		/// <returns>true:設定された</returns>
		public static bool CEQDuct_SetParameter(CEQItem item)
		{
			// Only two BE codes are handled; for any other code the item is left untouched and
			// false is returned.
			bool result = false;
			if (item.BECode == "0304")
			{
				result = true;
				// The node base point is the first connect item, and the run is measured from it.
				item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;

				// Coincident points would give no direction, so the existing MajorVector is kept
				// in that case.
				if (item.Facility.ConnectItems[1].Point != item.Facility.ConnectItems[0].Point)
				{
					// Points (0,0,0) and (0,0,450) give a MajorVector of (0,0,1).
					item.Facility.MajorVector = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point).UnitVector();
				}
				// The two connect items face opposite ways along the major axis, matching how
				// SetChainedItem orients ends 1 and 2.
				item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;
				item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				item.Duct.Parameters["接続口種類"] = "矩形ダクト系";
				CEQConnectItem[] conList = item.Facility.ConnectItems;
				// Length is the distance between the two connect points; the example above gives
				// 450.
				item.Duct.Parameters.SetDouble("Length", conList[0].Point.Distance(conList[1].Point));

				//フランジ内側につけるパラメータを設定する
				if ("0" == item.Duct.ShapeDatas.GetString("FG", "0"))
				{
					// A missing "FG" entry falls back to "0" and so gives false; any other value
					// gives true.
					item.Duct.Parameters["InnerFlange"] = "false";
				}
				else
				{
					item.Duct.Parameters["InnerFlange"] = "true";
				}
			}
			else if (item.BECode == "1303")
			{
				// The second code repeats the same steps but tags the connection category as
				// spiral duct.
				result = true;
				item.Facility.NodeBasePoint = item.Facility.ConnectItems[0].Point;

				if (item.Facility.ConnectItems[1].Point != item.Facility.ConnectItems[0].Point)
				{
					item.Facility.MajorVector = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point).UnitVector();
				}
				item.Facility.ConnectItems[0].Vector = item.Facility.MajorVector * -1;
				item.Facility.ConnectItems[1].Vector = item.Facility.MajorVector;
				item.Duct.Parameters["接続口種類"] = "スパイラルダクト系";
				CEQConnectItem[] conList = item.Facility.ConnectItems;
				item.Duct.Parameters.SetDouble("Length", conList[0].Point.Distance(conList[1].Point));

				//フランジ内側につけるパラメータを設定する
				if ("0" == item.Duct.ShapeDatas.GetString("FG", "0"))
				{
					item.Duct.Parameters["InnerFlange"] = "false";
				}
				else
				{
					item.Duct.Parameters["InnerFlange"] = "true";
				}
			}
			// result is true only for the two handled codes.
			return result;
		}

		/// <summary>
		/// 寸凸表現生成
		/// </summary>
		/// <remarks>寸凸表現を作らない</remarks>
		public override bool IsShowSingleMark()
		{
			// No single mark is produced for this part.
			return false;
		}

		/// <summary>
		/// フローにあわせて向きを反転させる
		/// </summary>
		/// <returns>true:反転させる</returns>
		public override bool IsReverseRouteEntity()
		{
			// Returning true lets the route logic flip the entity to follow the flow.
			return true;
		}

		/// <summary>
		/// 鉛直方向の寸凸表現が必要かを返す
		/// </summary>
		/// <returns>true:必要</returns>
		public override bool IsVerticalSingleDisp()
		{
			// No vertical single display is requested.
			return false;
		}

		/// <summary>
		/// 角ダクトのとき、W、Hの入れ替えが発生する場合<br />
		/// チェインアイテムのリージョンとポイントの設定が、入れ替わっていた場合はtrueを返す<br />
		/// その他はfalseを返す
		/// </summary>
		/// <returns>判断結果</returns>
		public override bool IsSizeSwap()
		{
			// Only end 1 decides the swap; a missing end 1 counts as no swap.
			ChainedItem ci = ChainedItems[1];
			if (ci != null)
			{
				return ci.IsSizeSwap(ci);
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// コンテナへの作用の仕方を返します
		/// </summary>
		/// <param name="name">QEST名称</param>
		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			// The base decides first; only its RemakeUnconditional answer may be relaxed here.
			ContainerNode.WorkFlag workFlag = base.GetContainerNodeWorkFlag(name);

			if (workFlag == ContainerNode.WorkFlag.RemakeUnconditional)
			{
				// A Length change downgrades the remake to RemakeMove, so the container moves
				// neighbours instead of rebuilding everything.
				if (name == PrmName.GetLength())
				{
					workFlag = ContainerNode.WorkFlag.RemakeMove;
				}
			}

			return workFlag;
		}

		/// <summary>
		/// スポット配置用パラメータを取得する
		/// </summary>
		/// <returns>設定された値</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// The settings hold a shape, optionally the fixed sizes, Length and InnerFlange;
			// SetSpotPartsParameters reads the same keys back.
			SettingsProvider sp = new SettingsProvider();
			string val = null;

			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				// Rect is reported only when both ends are rectangular; a mixed pair is reported
				// as Circle.
				if (ChainedItems[1].Size.IsRectDuctType() && ChainedItems[2].Size.IsRectDuctType())
				{
					sp["形状"] = "Rect";
					// A size is copied only when the fixed-size parameter can be read, so the key
					// may be absent.
					if (this.GetParameter(FixedSizePropertyKey + Duct_W, out val))
					{
						sp[Duct_W] = val;
					}

					if (this.GetParameter(FixedSizePropertyKey + Duct_H, out val))
					{
						sp[Duct_H] = val;
					}
				}
				else
				{
					sp["形状"] = "Circle";
					if (this.GetParameter(FixedSizePropertyKey + Duct_Phi, out val))
					{
						sp[Duct_Phi] = val;
					}
				}
			}

			// Length and InnerFlange are added regardless of whether the ends exist.
			if (this.GetParameter(PrmName.GetLength(), out val))
			{
				sp[PrmName.GetLength()] = val;
			}
			if (this.GetParameter(PrmName.GetInnerFlange(), out val))
			{
				sp[PrmName.GetInnerFlange()] = val;
			}

			return sp;
		}

		/// <summary>
		/// スポット配置引数のパラメータを取得して、このオブジェクトに設定する
		/// </summary>
		/// <param name="params">パラメータ</param>
		/// <param name="isSetSize">true : サイズを設定する</param>
		public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
		{
			// A missing shape is treated as "Rect".
			string shape = @params.GetString("形状", "Rect");
			// Length is set first because the build branch below stores it in end 2 and
			// SetChainedItem uses it to place end 2.
			Length = @params.GetDouble(PrmName.GetLength(), 450.0);

			// An empty chain means the part is new, so both ends are built from
			// PartsAlignmentInfo.
			if (0 == ChainedItems.Count)
			{
				ChainedItems chainedItems = new ChainedItems();
				ChainedItem ci;
				ci = new ChainedItem();

				ci.Size = new Size();
				// Any shape other than "Rect" builds a spiral (round) end here.
				if (shape == "Rect")
				{
					ci.Size.Category = "矩形ダクト系";
					// The defaults are 300 by 300 for rectangles and 400 for the diameter.
					ci.Size.Value1 = @params.GetDouble(Duct_W, 300.0);
					ci.Size.Value2 = @params.GetDouble(Duct_H, 300.0);
				}
				else
				{
					ci.Size.Category = "スパイラルダクト系";

					ci.Size.Value1 = @params.GetDouble(Duct_Phi, 400.0);
					// A round end stores its diameter in both values, so either dimension reads
					// the same.
					ci.Size.Value2 = ci.Size.Value1;
				}

				// End 1 faces against the placement vector, as in the info-based SetChainedItem.
				ci.Vector = -PartsAlignmentInfo.Vector;
				ci.Normal = PartsAlignmentInfo.Normal;

				ci.No = 1;

				ci.Point = PartsAlignmentInfo.Point;
				// Both ends start out marked as connect ends.
				ci.ConnectEnd = true;

				ChainedItem ci2;
				ci2 = new ChainedItem();
				// End 2 starts as a copy of end 1, then gets the forward vector and the length.
				ci2.Copy(ci);
				ci2.Vector = PartsAlignmentInfo.Vector;

				ci2.No = 2;
				ci2.Length = Length;

				ci2.ConnectEnd = true;

				chainedItems.Add(ci);
				chainedItems.Add(ci2);
				// SetChainedItem then moves end 2 Length units along its Vector and forces its
				// size to match end 1.
				SetChainedItem(chainedItems);
			}
			else if (isSetSize)
			{
				// Sizes are rewritten only on an existing chain and only when the caller asks; the
				// shape must be exactly "Rect" or "Circle".
				if (shape == "Rect")
				{
					double w = @params.GetDouble(Duct_W, 300.0);
					// Sizes go through SetParameter, so the W/H swap handling there applies.
					this.SetParameter(Duct_W, w.ToString());
					double h = @params.GetDouble(Duct_H, 300.0);
					this.SetParameter(Duct_H, h.ToString());
				}
				else if (shape == "Circle")
				{
					double phi = @params.GetDouble(Duct_Phi, 400.0);
					this.SetParameter(Duct_Phi, phi.ToString());
				}
			}

			// Length is reapplied and InnerFlange defaults to true when the key is absent.
			Length = @params.GetDouble(PrmName.GetLength(), 450.0);
			InnerFlange = StringConvert.ToBoolean(@params.GetString(PrmName.GetInnerFlange(), "true"));
		}

		/// <summary>
		/// フォーマットを返す
		/// </summary>
		/// <param name="ceqFile"></param>
		/// <returns></returns>
		public override string[] GetCEQFormat(CEQExportFile ceqFile)
		{
			// A null base format means this entity is not exported.
			string[] ss = GetCEQFormatBase(ceqFile);
			if (ss == null)
			{
				return null;
			}
			// The chain indexes 1 and 2 used below follow the entity's end numbers.
			CEQExportChain[] chains = GetCEQExportChains(ceqFile);

			// When the export marks this entity as reversed, ends 1 and 2 swap, and every field
			// below follows that order.
			if (ceqFile.EntityInfoDict[ExternalID].Items[ID].Reverse)
			{
				CEQExportChain chain = chains[1];
				chains[1] = chains[2];
				chains[2] = chain;
			}

			// The size type of the (possibly swapped) first end picks the field set; any other
			// type leaves fields 4 to 8 as the base set them.
			if (chains[1].Item.Size.Type == SizeType.RectDuct)
			{
				ss[4] = "3";// ソケット
				ss[5] = "4";
				// Width and height are written as labelled pairs, and field 8 records the inner
				// flange as 1 or 0.
				ss[6] = "WA=" + chains[1].Item.Size.W;
				ss[7] = "HA=" + chains[1].Item.Size.H;
				string v;
				if (InnerFlange)
					v = "1";
				else
					v = "0";
				ss[8] = "FG=" + v;//フランジ内側;
			}
			else if (chains[1].Item.Size.Type == SizeType.CircleExpanderDuct
				|| chains[1].Item.Size.Type == SizeType.CircleDuct)
			{
				ss[4] = "13";// 丸ダクト
				ss[5] = "3";
				// Round ducts export the inside diameter and zero out the two remaining size
				// fields.
				ss[6] = "DA=" + chains[1].Item.Size.Inside;
				ss[7] = "0";
				ss[8] = "0";
			}

			// Fields 9 to 21 are filled with zeros.
			ss[9] = "0";//品物-１重ね
			ss[10] = "0";
			ss[11] = "0";
			ss[12] = "0";//アウト１
			ss[13] = "0";
			ss[14] = "0";
			ss[15] = "0";//アウト２
			ss[16] = "0";
			ss[17] = "0";
			ss[18] = "0";//アウト３
			ss[19] = "0";
			ss[20] = "0";
			ss[21] = "0";//アウト４
			// Fields 22 and 23 come from shared duct helpers.
			ss[22] = GetCEQFormatDuctIntegratedInfo(ceqFile);    // 統合情報1
			ss[23] = GetCEQFormatDuctMaterial(ceqFile); // 材質略称
			ss[24] = "";// 記号
			uint viewportid = ceqFile.ViewportID;
			// The viewport code depends on both the file version and the viewport ID.
			string viewportpath = GetCEQSingleCode(ceqFile.FileVersion, viewportid);

			ss[25] = viewportpath;
			// Version 2.0 files place the part at its midpoint; others use the first chain's
			// point.
			if (ceqFile.FileVersion == 2.0D)
			{
				Point ptMiddle = (chains[1].Item.Point + chains[2].Item.Point) / 2;
				ss[26] = GetCEQPoint(ceqFile, ptMiddle);
			}
			else
			{
				ss[26] = GetCEQPoint(ceqFile, chains[1].Item.Point);
			}

			// Each end's chain data is formatted separately, in the possibly swapped order.
			ss[27] = GetCEQFormatChains(ceqFile, chains[1]);
			ss[28] = GetCEQFormatChains(ceqFile, chains[2]);

			ss[29] = "0";//制作区分
			ss[30] = "0";//施工区分
			// The orientation comes from end 2: its Vector, and its YVector negated.
			ss[31] = chains[2].Item.Vector.ToCEQString();
			ss[32] = (chains[2].Item.YVector * -1).ToCEQString();
			ss[33] = GetCEQPurposeCode(ceqFile);    // 用途コード
			ss[34] = GetCEQAirVolume(); // 風量
			// Both construction codes are followed by two -1 placeholders, making four entries.
			ss[35] = chains[1].Construction + "," + chains[2].Construction + ",-1,-1";
			// The duct thickness is followed by two zero fields.
			ss[36] = GetDuctThickness() + ",0,0";

			return ss;
		}

		/// <summary>
		/// ＣＥＱ出力形式のノードリストを作る
		/// </summary>
		/// <param name="node">自分自身のノード</param>
		/// <param name="isParent">自分自身を親(後半)としてとらえるか</param>
		/// <param name="nodeBefore">接続しているエンティティのノード</param>
		/// <param name="reverse">連結順を反転する場合は ref で true にする</param>
		/// <returns></returns>
		public override ContainerNode[] GetCEQNodes(ContainerNode node, bool isParent, ContainerNode nodeBefore, ref bool reverse)
		{
			// The node chains are indexed by end number, as in GetCEQFormat.
			CEQExportChain[] chains = GetCEQNodeChains();
			// reverse is passed by ref and is only ever set to true here, so a true passed in
			// stays true.
			if (nodeBefore != null)
			{
				if (chains[1].Node != null && chains[1].Node.ID == nodeBefore.ID)
				{
					// Arriving from end 1's neighbour while acting as parent reverses the order.
					if (isParent)
					{
						reverse = true;
					}
				}
				else if (chains[2].Node != null && chains[2].Node.ID == nodeBefore.ID)
				{
					// Arriving from end 2's neighbour while acting as child reverses it too.
					if (!isParent)
					{
						reverse = true;
					}
				}
			}

			// The two-node result lists end 1 then end 2 unless reversed.
			ContainerNode[] ret = new ContainerNode[2];

			if (!reverse)
			{
				ret[0] = chains[1].Node;
				ret[1] = chains[2].Node;
			}
			else
			{
				ret[0] = chains[2].Node;
				ret[1] = chains[1].Node;
			}

			return ret;
		}

		/// <summary>
		/// 寸凸干渉の確認を行わないことを判断する
		/// </summary>
		/// <returns></returns>
		public override bool IsQuestionParts()
		{
			// A missing end 1 or a kinked chain marks the part as a question part, matching when
			// GetPrimitives falls back.
			if (ChainedItems[1] == null)
			{
				return true;
			}
			return IsKinkChainedItem(ChainedItems);
		}

		/// <summary>配管の種類を判別するための名前 </summary>
		/// <value>配管の種類名</value>
		public override string EntityType
		{
			get
			{
				// The stored type name is returned as-is.
				return EntityTypeName;
			}
		}

		/// <summary>この部品の集計が可能かどうかを返す</summary>
		public override bool EnableAggregate
		{
			// Aggregation is always enabled for this part.
			get { return true; }
		}

		/// <summary>
		/// 角丸・角・丸などのダクト形状名を返す
		/// </summary>
		/// <value>角丸・角・丸</value>
		public override string DuctShapeType
		{
			get
			{
				// Returns null unless both ends exist; otherwise both rectangular gives "角",
				// neither gives "丸", and a mixed pair gives "角丸".
				if (ChainedItems[1] != null && ChainedItems[2] != null)
				{
					if (ChainedItems[1].Size.IsRectDuctType()
					&& ChainedItems[2].Size.IsRectDuctType())
					{
						return "角";
					}

					else if (!ChainedItems[1].Size.IsRectDuctType()
					&& !ChainedItems[2].Size.IsRectDuctType())
					{
						return "丸";
					}

					else
					{
						return "角丸";
					}
				}
				return null;
			}
		}

		/// <summary>
		/// このインスタンスに集計情報を登録する<br />
		/// GetAggregateData メソッドで取得した AggregateData を返す
		/// </summary>
		/// <param name="arg">集計作業属性情報</param>
		/// <param name="aggregateFile">集計項目定義ファイル</param>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile)
		{
			// V10.2.0.4 項目定義ファイルに「集計帳票フラグ」の登録が無い場合、集計を行わない
			if (aggregateFile != null && !aggregateFile.ContainsGroupKey("Canvas"))
			{
				// Only a supplied file lacking the "Canvas" group skips aggregation; a null
				// aggregateFile proceeds.
				return null;
			}

			// Exactly one record is produced, with Value 1, so each instance counts once.
			AggregateData[] aggregateDatas = new AggregateData[1];

			AggregateDataPipeDuct data = new AggregateDataPipeDuct();
			aggregateDatas[0] = data;

			data.GroupKey = "Canvas";

			// 分類キー
			data.AssortGroup = GetAggregateGroupName(AggregateBunruiKey, AggregateGroupKey);
			// The layer name stays empty when LayerID finds no layer.
			Layer layer = FindLayer(LayerID);   // 図層名
			data.Layer = "";
			if (null != layer)
			{
				data.Layer = layer.Name;
			}
			data.Floor = BaseFloorAggregate;
			// A missing purpose fills "未設定" for the names, an empty key and order 0.
			Purpose pp = GetPurpose();
			if (null == pp)
			{
				data.SystemPurpose = "未設定";
			}
			else
			{
				data.SystemPurpose = pp.DisplayPurposeType;
			}

			if (null == pp)
			{
				data.Purpose = "未設定";
			}
			else
			{
				data.Purpose = pp.Name;
			}

			if (null == pp)
			{
				data.PurposeKey = "";
			}
			else
			{
				// The purpose key joins category and purpose type with "|".
				data.PurposeKey = pp.Category + "|" + pp.PurposeType;
			}
			if (null == pp)
			{
				data.PurposeOrder = 0;
			}
			else
			{
				// The order index comes from the application's purpose list for that category and
				// type.
				data.PurposeOrder = Application.PurposeList.GetOrderIndex(pp.Category, pp.PurposeType);
			}


			data.Item = "短管(t1.6)";

			// Unlike FormatedSize, this ignores the W/H swap; width 300, height 200 and Length
			// 450.0 give "300×200 450L".
			if (!IsShowCenterLine())
			{
				data.Size = get_DuctW(1) + "×" + get_DuctH(1) + " " + Calc.Round(Length, 2) + "L";
			}
			else
			{
				data.Size = get_DuctW(1) + "φ " + Calc.Round(Length, 2) + "L";
			}

			// Zone-related custom properties are filled from arg before the ID, insulation and
			// count.
			SetAggregateCustomPropertyZoneData(arg, data);
			data.FullID = PartsID.FullID;
			data.Insulation = GetAggregateInsulation();
			data.Value = 1;
			return aggregateDatas;
		}

		/// <summary>
		/// このオブジェクトの複製品を作成して返す
		/// </summary>
		/// <returns>複製品</returns>
		public override DbEntity Clone()
		{
			// The clone is a fresh instance filled through Copy, so it gets whatever base.Copy
			// transfers.
			t16 clone = new t16();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// 渡されたオブジェクトを、このオブジェクトに複製します
		/// </summary>
		/// <param name="sourceEntity">複製元となるオブジェクト</param>
		public override void Copy(DbEntity sourceEntity)
		{
			// No extra state exists here beyond Data, so base.Copy does all the work.
			base.Copy(sourceEntity);
		}

		/// <summary>
		/// そのオブジェクトが保存したデータを読み込みます
		/// </summary>
		/// <param name="reader">現在のインスタンスからの読み取り</param>
		public override void Read(DictionaryReader reader)
		{
			// The base read happens first; Data is then replaced with defaults and patched from
			// the stored keys.
			base.Read(reader);
			// Defaults are 450.0 and true, so data saved without these keys reads back as those
			// values.
			Data = GetDataList(new object[]
			{
				450.0,
				true
			});
		    bool value;
			double value2 = 0.0;
			value = false;
			// Each key overrides its slot only when present in the reader.
			if (reader.ReadDouble("Length", ref value2))
			{
				Data[0] = value2;
			}
			if (reader.ReadBoolean("InnerFlange", ref value))
			{
				Data[1] = value;
			}
		}

		/// <summary>
		/// そのオブジェクトが含んでいるデータを保存させます
		/// </summary>
		/// <param name="writer">現在のインスタンスからの書き出し</param>
		public override void Write(DictionaryWriter writer)
		{
			// The base state is written first, then the two slots, each only if present and
			// non-null.
			base.Write(writer);
			if (Data.Count > 0 && Data[0] != null)
			{
				double value = (double)Data[0];
				writer.WriteDouble("Length", value);
			}
			if (Data.Count > 1 && Data[1] != null)
			{
				// The bool goes through a 1/0 byte and is written back as a bool, so the stored
				// value is unchanged.
				byte value2 = (byte)(((bool)Data[1]) ? 1 : 0);
				writer.WriteBoolean("InnerFlange", value2 != 0);
			}
		}

		/// <summary>
		/// 名前と一致するオブジェクト固有のパラメータを取得します
		/// 一般的なパラメータは BasePoint 等の静的な文字列です。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>取得に成功したら、true</returns>
		public override bool GetParameter(string name, ref string value)
		{
			bool result = false;
			value = null;
			// parameterName is only used for the point-query names further down, which carry
			// bracketed arguments.
			string parameterName = StringConvert.GetParameterName(name);
			// GetUnfixedSizeText receives name by ref before any comparison; its result is passed
			// to the duct size getters.
			string unfixedSizeText = GetUnfixedSizeText(ref name);
			// The names tested before the base call take priority over the base class's handling
			// of the same names.
			if (name == PrmName.GetHeight())
			{
				result = true;
			    double d = Calc.RoundEntity(get_Height(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetHeightFootUnit())
			{
				result = true;
			    // The height is scaled by 0.001 before RoundUp3, so a rounded height of 2450
			    // becomes 2.45 before that final rounding.
			    double d = Calc.RoundUp3(Calc.RoundEntity(get_Height(1)) * 0.001);
				value = d.ToString();
			}
			else if (name == PrmName.GetOldFormatedSize())
			{
				// Both formatted-size names return at once with FormatedSize.
				value = FormatedSize;
				result = true;
				return result;
			}
			else if (name == PrmName.GetFormatedSize())
			{
				value = FormatedSize;
				result = true;
				return result;
			}
			else if (base.GetParameter(name, ref value))
			{
				// A name the base understands ends the lookup here, so the names below are reached
				// only if the base declines them.
				return true;
			}

			// Length is reported via plain double.ToString.
			if (name == PrmName.GetLength())
			{
				result = true;
				double d = Length;
				value = d.ToString();
			}
			else if (name == PrmName.GetInnerFlange())
			{
				result = true;
			    bool b = InnerFlange;
				value = b.ToString();
			}
			else if (name == PrmName.GetTopHeight())
			{
				result = true;
			    double d = Calc.RoundEntity(get_TopHeight(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeight())
			{
				result = true;
			    double d = Calc.RoundEntity(get_BottomHeight(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetTopHeightFootUnit())
			{
				result = true;
			    double d = Calc.RoundUp3(Calc.RoundEntity(get_TopHeight(1)) * 0.001);
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeightFootUnit())
			{
				result = true;
			    double d = Calc.RoundUp3(Calc.RoundEntity(get_BottomHeight(1)) * 0.001);
				value = d.ToString();
			}
			else if (name == PrmName.GetHeight1())
			{
				result = true;
			    double d = Calc.RoundEntity(get_Height(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetHeight2())
			{
				result = true;
			    double d = Calc.RoundEntity(get_Height(2));
				value = d.ToString();
			}
			else if (name == PrmName.GetTopHeight1())
			{
				result = true;
			    double d = Calc.RoundEntity(get_TopHeight(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetTopHeight2())
			{
				result = true;
			    double d = Calc.RoundEntity(get_TopHeight(2));
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeight1())
			{
				result = true;
			    double d = Calc.RoundEntity(get_BottomHeight(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeight2())
			{
				result = true;
			    double d = Calc.RoundEntity(get_BottomHeight(2));
				value = d.ToString();
			}
			else if (name == PrmName.GetDuct_W())
			{
				// With a swap, the W query reports the stored H, so callers see dimensions as they
				// appear on screen.
				result = true;
				if (IsSizeSwap())
				{
					value = GetDuctH(unfixedSizeText, 1);
				}
				else
				{
					value = GetDuctW(unfixedSizeText, 1);
				}
			}
			else if (name == PrmName.GetDuct_H())
			{
				result = true;
				if (IsSizeSwap())
				{
					value = GetDuctW(unfixedSizeText, 1);
				}
				else
				{
					value = GetDuctH(unfixedSizeText, 1);
				}
			}
			else if (name == PrmName.GetDuct_Phi())
			{
				result = true;
				value = GetDuctPhi(unfixedSizeText, 1);
			}
			else if (name == PrmName.GetTopHeightWithInsulation())
			{
				result = true;
			    double d = Calc.RoundEntity(get_TopHeightWithInsulation(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeightWithInsulation())
			{
				result = true;
			    double d = Calc.RoundEntity(get_BottomHeightWithInsulation(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetTopHeightWithInsulationFootUnit())
			{
				result = true;
			    double d = Calc.RoundUp3(Calc.RoundEntity(get_TopHeightWithInsulation(1)) * 0.001);
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeightWithInsulationFootUnit())
			{
				result = true;
			    double d = Calc.RoundUp3(Calc.RoundEntity(get_BottomHeightWithInsulation(1)) * 0.001);
				value = d.ToString();
			}
			else if (name == PrmName.GetTopHeight1WithInsulation())
			{
				result = true;
			    double d = Calc.RoundEntity(get_TopHeightWithInsulation(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetTopHeight2WithInsulation())
			{
				result = true;
			    double d = Calc.RoundEntity(get_TopHeightWithInsulation(2));
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeight1WithInsulation())
			{
				result = true;
			    double d = Calc.RoundEntity(get_BottomHeightWithInsulation(1));
				value = d.ToString();
			}
			else if (name == PrmName.GetBottomHeight2WithInsulation())
			{
				result = true;
			    double d = Calc.RoundEntity(get_BottomHeightWithInsulation(2));
				value = d.ToString();
			}
			else if (name == PrmName.GetBaseFloorName1())
			{
				result = true;
				value = get_BaseFloorName(1);
			}
			else if (name == PrmName.GetBaseFloorName2())
			{
				result = true;
				value = get_BaseFloorName(2);
			}
			else if (name == PrmName.GetHeight1_Flow())
			{
				result = true;
				// In the flow variants, index 1 maps to end 1 only when the flow is reversed;
				// otherwise it maps to end 2, and likewise for index 2.
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetHeight1(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetHeight2(), out value);
				}
			}
			else if (name == PrmName.GetHeight2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetHeight2(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetHeight1(), out value);
				}
			}
			else if (name == PrmName.GetTopHeight1_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetTopHeight1(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetTopHeight2(), out value);
				}
			}
			else if (name == PrmName.GetTopHeight2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetTopHeight2(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetTopHeight1(), out value);
				}
			}
			else if (name == PrmName.GetBottomHeight1_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetBottomHeight1(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetBottomHeight2(), out value);
				}
			}
			else if (name == PrmName.GetBottomHeight2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetBottomHeight2(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetBottomHeight1(), out value);
				}
			}
			else if (name == PrmName.GetTopHeight1WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetTopHeight1WithInsulation(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetTopHeight2WithInsulation(), out value);
				}
			}
			else if (name == PrmName.GetTopHeight2WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetTopHeight2WithInsulation(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetTopHeight1WithInsulation(), out value);
				}
			}
			else if (name == PrmName.GetBottomHeight1WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetBottomHeight1WithInsulation(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetBottomHeight2WithInsulation(), out value);
				}
			}
			else if (name == PrmName.GetBottomHeight2WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetBottomHeight2WithInsulation(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetBottomHeight1WithInsulation(), out value);
				}
			}
			else if (name == PrmName.GetBaseFloorName1_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetBaseFloorName1(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetBaseFloorName2(), out value);
				}
			}
			else if (name == PrmName.GetBaseFloorName2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					this.GetParameter(PrmName.GetBaseFloorName2(), out value);
				}
				else
				{
					this.GetParameter(PrmName.GetBaseFloorName1(), out value);
				}
			}
			else if (parameterName == PrmName.GetOnLineTopCenter())
			{
				result = true;
			    // Bracket argument 0 is the interpolation position, as in "Name[0.5]".
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineTopCenter(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineBottomCenter())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineBottomCenter(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineRightCenter())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineRightCenter(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLeftCenter())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineLeftCenter(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineTopCenterInnerFlange())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineTopCenterInnerFlange(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineBottomCenterInnerFlange())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineBottomCenterInnerFlange(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineRightCenterInnerFlange())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineRightCenterInnerFlange(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLeftCenterInnerFlange())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLineLeftCenterInnerFlange(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLine())
			{
				result = true;
			    double position = StringConvert.GetParameterBracketToDouble(name, 0);
			    Point p = get_OnLine(position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineRidge())
			{
				result = true;
			    // Ridge queries take two bracket arguments, angle then position.
			    double angle = StringConvert.GetParameterBracketToDouble(name, 0);
			    double position = StringConvert.GetParameterBracketToDouble(name, 1);
			    Point p = get_OnLineRidge(angle, position);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineRidgeInnerFlange())
			{
				result = true;
			    double angle = StringConvert.GetParameterBracketToDouble(name, 0);
			    double position = StringConvert.GetParameterBracketToDouble(name, 1);
			    // This calls the OnLineRidgeInnerFlange indexer declared above.
			    Point p = this[angle, position];
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPoint1())
			{
				result = true;
				// The UpperPoint names read the ring at end 1 via get_OnLineCircumOfLower, at 0,
				// 90, 180 and 270 degrees.
				Point p = get_OnLineCircumOfLower(0.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPoint2())
			{
				result = true;
				Point p = get_OnLineCircumOfLower(90.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPoint3())
			{
				result = true;
				Point p = get_OnLineCircumOfLower(180.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPoint4())
			{
				result = true;
				Point p = get_OnLineCircumOfLower(270.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPoint1())
			{
				result = true;
				// The LowerPoint names read the ring at end 2 via get_OnLineCircumOfUpper.
				Point p = get_OnLineCircumOfUpper(0.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPoint2())
			{
				result = true;
				Point p = get_OnLineCircumOfUpper(90.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPoint3())
			{
				result = true;
				Point p = get_OnLineCircumOfUpper(180.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPoint4())
			{
				result = true;
				Point p = get_OnLineCircumOfUpper(270.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPointInnerFlange1())
			{
				result = true;
				// The inner-flange variants use the same angles on the flange-widened rings.
				Point p = get_OnLineCircumOfLowerInnerFlange(0.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPointInnerFlange2())
			{
				result = true;
				Point p = get_OnLineCircumOfLowerInnerFlange(90.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPointInnerFlange3())
			{
				result = true;
				Point p = get_OnLineCircumOfLowerInnerFlange(180.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineUpperPointInnerFlange4())
			{
				result = true;
				Point p = get_OnLineCircumOfLowerInnerFlange(270.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPointInnerFlange1())
			{
				result = true;
				Point p = get_OnLineCircumOfUpperInnerFlange(0.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPointInnerFlange2())
			{
				result = true;
				Point p = get_OnLineCircumOfUpperInnerFlange(90.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPointInnerFlange3())
			{
				result = true;
				Point p = get_OnLineCircumOfUpperInnerFlange(180.0);
				value = p.ToString();
			}
			else if (parameterName == PrmName.GetOnLineLowerPointInnerFlange4())
			{
				result = true;
				Point p = get_OnLineCircumOfUpperInnerFlange(270.0);
				value = p.ToString();
			}

			// Any name not matched returns false with value left null.
			return result;
		}

		/// <summary>
		/// 名前と一致するオブジェクト固有のパラメータを設定します
		/// 一般的なパラメータは BasePoint 等の静的な文字列です。
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>設定に成功したら、true</returns>
		public override bool SetParameter(string name, string value)
		{
			// Height is handled before the base: it shifts BasePoint vertically by the difference.
			bool result = false;
			if (name == PrmName.GetHeight())
			{
				result = true;
				double newHeight = StringConvert.ToDouble(value);
				double currentHeight = get_Height(1);
				// Going from a current height of 2400 to 2700 moves BasePoint by (0,0,300).
				double value2 = newHeight - currentHeight;
				Point vector = new Point(0.0, 0.0, value2);
				Point basePoint = BasePoint + vector;
				BasePoint = basePoint;
			}
			else if (base.SetParameter(name, value))
			{
				// The base gets the next chance; only names it declines fall through to the list
				// below.
				return true;
			}

			if (name == PrmName.GetLength())
			{
				result = true;
				// Only the stored Length changes here; placement follows when the container
				// remakes the part.
				Length = StringConvert.ToDouble(value);
			}
			else if (name == PrmName.GetInnerFlange())
			{
				result = true;
				InnerFlange = StringConvert.ToBoolean(value);
			}
			else if (name == PrmName.GetTopHeight())
			{
				result = true;
				set_TopHeight(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetBottomHeight())
			{
				result = true;
				set_BottomHeight(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetHeight1())
			{
				result = true;
				set_Height(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetHeight2())
			{
				result = true;
				set_Height(2, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetTopHeight1())
			{
				result = true;
				set_TopHeight(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetTopHeight2())
			{
				result = true;
				set_TopHeight(2, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetBottomHeight1())
			{
				result = true;
				set_BottomHeight(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetBottomHeight2())
			{
				result = true;
				set_BottomHeight(2, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetDuct_W())
			{
				result = true;
				// With a swap, W is written into H; the 1, 2 arguments apply the change to both
				// ends.
				if (IsSizeSwap())
				{
					SetDuctH(value, 1, 2);
				}
				else
				{
					SetDuctW(value, 1, 2);
				}
			}
			else if (name == PrmName.GetDuct_H())
			{
				result = true;
				if (IsSizeSwap())
				{
					SetDuctW(value, 1, 2);
				}
				else
				{
					SetDuctH(value, 1, 2);
				}
			}
			else if (name == PrmName.GetDuct_Phi())
			{
				result = true;
				// The diameter is likewise written to both ends.
				SetDuctPhi(value, 1, 2);
			}
			else if (name == PrmName.GetTopHeightWithInsulation())
			{
				result = true;
				set_TopHeightWithInsulation(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetBottomHeightWithInsulation())
			{
				result = true;
				set_BottomHeightWithInsulation(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetTopHeight1WithInsulation())
			{
				result = true;
				set_TopHeightWithInsulation(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetTopHeight2WithInsulation())
			{
				result = true;
				set_TopHeightWithInsulation(2, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetBottomHeight1WithInsulation())
			{
				result = true;
				set_BottomHeightWithInsulation(1, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetBottomHeight2WithInsulation())
			{
				result = true;
				set_BottomHeightWithInsulation(2, StringConvert.ToDouble(value));
			}
			else if (name == PrmName.GetHeight1_Flow())
			{
				result = true;
				// The flow aliases use the same mapping as GetParameter and re-enter this method
				// with the concrete name.
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetHeight1(), value);
				}
				else
				{
					SetParameter(PrmName.GetHeight2(), value);
				}
			}
			else if (name == PrmName.GetHeight2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetHeight2(), value);
				}
				else
				{
					SetParameter(PrmName.GetHeight1(), value);
				}
			}
			else if (name == PrmName.GetTopHeight1_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetTopHeight1(), value);
				}
				else
				{
					SetParameter(PrmName.GetTopHeight2(), value);
				}
			}
			else if (name == PrmName.GetTopHeight2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetTopHeight2(), value);
				}
				else
				{
					SetParameter(PrmName.GetTopHeight1(), value);
				}
			}
			else if (name == PrmName.GetBottomHeight1_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetBottomHeight1(), value);
				}
				else
				{
					SetParameter(PrmName.GetBottomHeight2(), value);
				}
			}
			else if (name == PrmName.GetBottomHeight2_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetBottomHeight2(), value);
				}
				else
				{
					SetParameter(PrmName.GetBottomHeight1(), value);
				}
			}
			else if (name == PrmName.GetTopHeight1WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetTopHeight1WithInsulation(), value);
				}
				else
				{
					SetParameter(PrmName.GetTopHeight2WithInsulation(), value);
				}
			}
			else if (name == PrmName.GetTopHeight2WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetTopHeight2WithInsulation(), value);
				}
				else
				{
					SetParameter(PrmName.GetTopHeight1WithInsulation(), value);
				}
			}
			else if (name == PrmName.GetBottomHeight1WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetBottomHeight1WithInsulation(), value);
				}
				else
				{
					SetParameter(PrmName.GetBottomHeight2WithInsulation(), value);
				}
			}
			else if (name == PrmName.GetBottomHeight2WithInsulation_Flow())
			{
				result = true;
				if (IsReverseFlowDirection())
				{
					SetParameter(PrmName.GetBottomHeight2WithInsulation(), value);
				}
				else
				{
					SetParameter(PrmName.GetBottomHeight1WithInsulation(), value);
				}
			}

			// Names handled neither here nor by the base return false.
			return result;
		}

		/// <summary>
		/// 部品図面作成時にパラメータ設定をした後、パラメータのチェック作業を行います
		/// </summary>
		/// <param name="errs">エラー個所</param>
		public override bool CheckParameters(StringCollection errs)
		{
			// No checks are added beyond the base.
			return base.CheckParameters(errs);
		}

		/// <summary>
		/// 表示可能な物件アイデンティファイヤのリストを返します
		///propertyIDの戻りは"Entity.名前"
		/// </summary>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Length, the inner flange, and the flow-based floor and height entries are added to
			// the base list.
			StringCollection propertyIDs = base.GetPropertyIDs(arg);
			propertyIDs.Add(PrmTitle.GetDuctLength());
			propertyIDs.Add(PrmTitle.GetDuctInnerFlange());
			propertyIDs.Add(PrmTitle.GetRouteBaseFloorName1_Flow());
			propertyIDs.Add(PrmTitle.GetRouteBaseFloorName2_Flow());
			propertyIDs.Add(PrmTitle.GetRouteHeight1_Flow());
			propertyIDs.Add(PrmTitle.GetRouteHeight2_Flow());
			propertyIDs.Add(PrmTitle.GetRouteTopHeight1_Flow());
			propertyIDs.Add(PrmTitle.GetRouteTopHeight2_Flow());
			propertyIDs.Add(PrmTitle.GetRouteBottomHeight1_Flow());
			propertyIDs.Add(PrmTitle.GetRouteBottomHeight2_Flow());
			// Round ducts show a diameter instead of W and H; rectangular ducts do the reverse.
			if (IsShowCenterLine())
			{
				propertyIDs.Remove(PrmTitle.GetRouteDuct_W());
				propertyIDs.Remove(PrmTitle.GetRouteDuct_H());
				propertyIDs.Add(PrmTitle.GetRouteDuct_Phi());
			}
			else
			{
				propertyIDs.Remove(PrmTitle.GetRouteDuct_Phi());
				propertyIDs.Add(PrmTitle.GetRouteDuct_W());
				propertyIDs.Add(PrmTitle.GetRouteDuct_H());
			}

			// Insulation heights are listed only when the insulation thickness is not near zero.
			if (!Calc.IsNearZero(InsulationThickness))
			{
				propertyIDs.Add(PrmTitle.GetRouteTopHeightWithInsulation());
				propertyIDs.Add(PrmTitle.GetRouteBottomHeightWithInsulation());
				propertyIDs.Add(PrmTitle.GetRouteTopHeight1WithInsulation_Flow());
				propertyIDs.Add(PrmTitle.GetRouteTopHeight2WithInsulation_Flow());
				propertyIDs.Add(PrmTitle.GetRouteBottomHeight1WithInsulation_Flow());
				propertyIDs.Add(PrmTitle.GetRouteBottomHeight2WithInsulation_Flow());
			}

			// The external parts' property IDs are merged in last.
			return UnionExternalPartsPropertyIDs(propertyIDs);
		}

		/// <summary>
		/// 物件の状態を返す
		/// </summary>
		/// <param name="propertyID">設定項目名</param>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Only states the base leaves as None are refined here.
			DbEntity.PropertyState ret = base.GetPropertyState(propertyID);

			if (ret == DbEntity.PropertyState.None)
			{
				if (propertyID == PrmTitle.GetDuctLength())
				{
					// Length, sizes, heights and flow heights become editable.
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetDuctInnerFlange())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_W())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_H())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_Phi())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_W1())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_H1())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_W2())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteDuct_H2())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteTopHeight())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteBottomHeight())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteHeight1_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteHeight2_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteTopHeight1_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteTopHeight2_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteBottomHeight1_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteBottomHeight2_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteTopHeight1WithInsulation_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteTopHeight2WithInsulation_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteBottomHeight1WithInsulation_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteBottomHeight2WithInsulation_Flow())
				{
					ret = DbEntity.PropertyState.Normal;
				}
				else if (propertyID == PrmTitle.GetRouteBaseFloorName1_Flow())
				{
					// The flow floor names and the fabricate numbering entries are shown but
					// read-only.
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetRouteBaseFloorName2_Flow())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetFabricateNumberingIndividualName())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetFabricateNumberingIndividualNumber())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetFabricateNumberingFabricateName())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetFabricateNumberingFabricateNumber())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetFabricateNumberingPrefabName())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == PrmTitle.GetFabricateNumberingPrefabNumber())
				{
					ret = DbEntity.PropertyState.ReadOnly;
				}
			}
			else if (ret == DbEntity.PropertyState.Normal)
			{
				// Normal "Parts." properties defer to the external-parts state.
				if (propertyID.StartsWith("Parts."))
					ret = GetExternalPartsPropertyState(propertyID, DbEntity.PropertyState.Normal);
			}

			return ret;
		}

		/// <summary>
		/// オブジェクトスナップ用の計測点、スナップ点を返す
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// The base points are kept; line and ring points are added on top.
			SearchPoints ret = base.CreateSearchPoints(drawingSurface);

			ChainedItem item = ChainedItems[1];
			ChainedItem item2 = ChainedItems[2];

			// Both ends are needed; otherwise null is returned instead of the base points.
			if (item != null && item2 != null)
			{
				// 配置方向を求める。
				Point mapV = ChainedItems[1].Vector;
				if (null != drawingSurface)
				{
					// The run direction is mapped into view space so the checks below work on what
					// the user sees.
					mapV *= drawingSurface.TransformMatrix;
				}

				// When the mapped run lies near the XY plane, only round ducts add ring points
				// (inner-flange rings first, then plain rings); rectangular ones add nothing more.
				if (mapV.IsNearXY())
				{
					// 垂直方向に配置している
					if (IsShowCenterLine())
					{
						Point up1 = get_OnLineCircumOfLowerInnerFlange(0.0);
						ret.AddPoint(PrmName.GetOnLineUpperPointInnerFlange1(), up1, drawingSurface);
						Point up2 = get_OnLineCircumOfLowerInnerFlange(90.0);
						ret.AddPoint(PrmName.GetOnLineUpperPointInnerFlange2(), up2, drawingSurface);
						Point up3 = get_OnLineCircumOfLowerInnerFlange(180.0);
						ret.AddPoint(PrmName.GetOnLineUpperPointInnerFlange3(), up3, drawingSurface);
						Point up4 = get_OnLineCircumOfLowerInnerFlange(270.0);
						ret.AddPoint(PrmName.GetOnLineUpperPointInnerFlange4(), up4, drawingSurface);

						Point low1 = get_OnLineCircumOfUpperInnerFlange(0.0);
						ret.AddPoint(PrmName.GetOnLineLowerPointInnerFlange1(), low1, drawingSurface);
						Point low2 = get_OnLineCircumOfUpperInnerFlange(90.0);
						ret.AddPoint(PrmName.GetOnLineLowerPointInnerFlange2(), low2, drawingSurface);
						Point low3 = get_OnLineCircumOfUpperInnerFlange(180.0);
						ret.AddPoint(PrmName.GetOnLineLowerPointInnerFlange3(), low3, drawingSurface);
						Point low4 = get_OnLineCircumOfUpperInnerFlange(270.0);
						ret.AddPoint(PrmName.GetOnLineLowerPointInnerFlange4(), low4, drawingSurface);

						Point up5 = get_OnLineCircumOfLower(0.0);
						ret.AddPoint(PrmName.GetOnLineUpperPoint1(), up5, drawingSurface);
						Point up6 = get_OnLineCircumOfLower(90.0);
						ret.AddPoint(PrmName.GetOnLineUpperPoint2(), up6, drawingSurface);
						Point up7 = get_OnLineCircumOfLower(180.0);
						ret.AddPoint(PrmName.GetOnLineUpperPoint3(), up7, drawingSurface);
						Point up8 = get_OnLineCircumOfLower(270.0);
						ret.AddPoint(PrmName.GetOnLineUpperPoint4(), up8, drawingSurface);

						Point low5 = get_OnLineCircumOfUpper(0.0);
						ret.AddPoint(PrmName.GetOnLineLowerPoint1(), low5, drawingSurface);
						Point low6 = get_OnLineCircumOfUpper(90.0);
						ret.AddPoint(PrmName.GetOnLineLowerPoint2(), low6, drawingSurface);
						Point low7 = get_OnLineCircumOfUpper(180.0);
						ret.AddPoint(PrmName.GetOnLineLowerPoint3(), low7, drawingSurface);
						Point low8 = get_OnLineCircumOfUpper(270.0);
						ret.AddPoint(PrmName.GetOnLineLowerPoint4(), low8, drawingSurface);
					}
				}
				else
				{
					// 寸凸かY方向が上下方向指定か
					if (canSingleDepiction(drawingSurface))
					{
						// Single-depiction views get just the centre line between the two ends.
						ret.AddOnLine(PrmName.GetOnLine(), item.Point, item2.Point, drawingSurface);
					}
					else if (IsShowCenterLine())
					{
						// Without a surface, the ridge direction is end 1's YVector.
						Point pickV = ChainedItems[1].YVector;

						if (null != drawingSurface)
						{
							Point unmapV = ChainedItems[1].Vector;
							unmapV *= drawingSurface.TransformMatrix;
							// With a surface, the ridge is taken perpendicular to the on-screen
							// run direction and mapped back to model space.
							pickV = unmapV.Vertical();
							pickV *= drawingSurface.TransformReverseMatrix;
						}


						// The angle of that ridge around the run axis is measured from YVector,
						// matching the angle origin of the ring getters.
						double angle1 = Plane.GetAngle(Point.Empty, ChainedItems[1].Vector, ChainedItems[1].YVector, pickV);

						angle1 = Angle.Revise360(angle1);
						// The opposite ridge lies 180 degrees away; 350 gives Revise360(530) =
						// 170.
						double angle2 = Angle.Revise360(angle1 + 180);

						// Rounding keeps the angle embedded in the snap names short and
						// repeatable.
						angle1 = Calc.Round(angle1, DepictionEnvironment.getDecimalPlaceNumberInnerPoint());
						angle2 = Calc.Round(angle2, DepictionEnvironment.getDecimalPlaceNumberInnerPoint());

						Point lp1 = get_OnLineCircumOfUpper(angle1);
						Point lp2 = get_OnLineCircumOfLower(angle1);
						Line l1 = new Line(lp2, lp1);
						// Each ridge is registered under a name that carries its angle, so
						// GetParameter can rebuild the point from it.
						ret.AddOnLine(PrmName.get_OnLineRidges(angle1), l1, drawingSurface);

						Point lp3 = get_OnLineCircumOfUpper(angle2);
						Point lp4 = get_OnLineCircumOfLower(angle2);
						Line l2 = new Line(lp4, lp3);
						ret.AddOnLine(PrmName.get_OnLineRidges(angle2), l2, drawingSurface);

						Point fp1 = get_OnLineCircumOfUpperInnerFlange(angle1);
						Point fp2 = get_OnLineCircumOfLowerInnerFlange(angle1);
						Line l5 = new Line(fp2, fp1);
						// The inner-flange ridge name carries the angle as bracket argument 0,
						// which GetParameter reads for OnLineRidgeInnerFlange.
						ret.AddOnLine(PrmName.GetOnLineRidgeInnerFlange() + "[" + angle1 + "]", l5, drawingSurface);

						Point fp3 = get_OnLineCircumOfUpperInnerFlange(angle2);
						Point fp4 = get_OnLineCircumOfLowerInnerFlange(angle2);
						Line l6 = new Line(fp4, fp3);
						ret.AddOnLine(PrmName.GetOnLineRidgeInnerFlange() + "[" + angle2 + "]", l6, drawingSurface);

						// The centre line is always added for round ducts.
						ret.AddOnLine(PrmName.GetOnLine(), item.Point, item2.Point, drawingSurface);
					}
					else
					{
						double flangeThick = 0;
						double flangeHeight = 0;
						double depth = 0;
						if (InnerFlange)
						{
							GetFlangeSize(item, ref depth, ref flangeHeight, ref flangeThick);
							// The inner-flange lines repeat the getter arithmetic: Value2 200 and
							// flange height 25 give an offset of 125.
							Point rightTopCenter = item2.Point + item.Normal * (item.Size.Value2 * 0.5 + flangeHeight);
							Point leftTopCenter = item.Point + item.Normal * (item.Size.Value2 * 0.5 + flangeHeight);
							ret.AddOnLine(PrmName.GetOnLineTopCenterInnerFlange(), leftTopCenter, rightTopCenter, drawingSurface);

							Point rightBottomCenter = item2.Point - item.Normal * (item.Size.Value2 * 0.5 + flangeHeight);
							Point leftBottomCenter = item.Point - item.Normal * (item.Size.Value2 * 0.5 + flangeHeight);
							ret.AddOnLine(PrmName.GetOnLineBottomCenterInnerFlange(), leftBottomCenter, rightBottomCenter, drawingSurface);

							Point rightRightCenter = item2.Point + item.YVector * (item.Size.Value1 * 0.5 + flangeHeight);
							Point leftRightCenter = item.Point + item.YVector * (item.Size.Value1 * 0.5 + flangeHeight);
							ret.AddOnLine(PrmName.GetOnLineRightCenterInnerFlange(), leftRightCenter, rightRightCenter, drawingSurface);

							Point rightLeftCenter = item2.Point - item.YVector * (item.Size.Value1 * 0.5 + flangeHeight);
							Point leftLeftCenter = item.Point - item.YVector * (item.Size.Value1 * 0.5 + flangeHeight);
							ret.AddOnLine(PrmName.GetOnLineLeftCenterInnerFlange(), leftLeftCenter, rightLeftCenter, drawingSurface);
						}

						// The plain face-centre lines are always added for rectangular ducts,
						// whether or not there is an inner flange.
						Point rightTopCenter2 = item2.Point + item.Normal * item.Size.Value2 * 0.5;
						Point leftTopCenter2 = item.Point + item.Normal * item.Size.Value2 * 0.5;
						ret.AddOnLine(PrmName.GetOnLineTopCenter(), leftTopCenter2, rightTopCenter2, drawingSurface);

						Point rightBottomCenter2 = item2.Point - item.Normal * item.Size.Value2 * 0.5;
						Point leftBottomCenter2 = item.Point - item.Normal * item.Size.Value2 * 0.5;
						ret.AddOnLine(PrmName.GetOnLineBottomCenter(), leftBottomCenter2, rightBottomCenter2, drawingSurface);

						Point rightRightCenter2 = item2.Point + item.YVector * item.Size.Value1 * 0.5;
						Point leftRightCenter2 = item.Point + item.YVector * item.Size.Value1 * 0.5;
						ret.AddOnLine(PrmName.GetOnLineRightCenter(), leftRightCenter2, rightRightCenter2, drawingSurface);

						Point rightLeftCenter2 = item2.Point - item.YVector * item.Size.Value1 * 0.5;
						Point leftLeftCenter2 = item.Point - item.YVector * item.Size.Value1 * 0.5;
						ret.AddOnLine(PrmName.GetOnLineLeftCenter(), leftLeftCenter2, rightLeftCenter2, drawingSurface);
					}
				}
			}
			else
			{
				// あり得ない
				return null;
			}

			return ret;
		}


		/// <summary>
		/// スナップガイダンスに配置するスナップ点情報を返す
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <param name="alignmentKey">規格/規格外などのキー</param>
		/// <param name="alignmentHeight"></param>
		public override SpotCreateAlignmentItem[] GetAlignmentItems(Viewport viewport, string alignmentKey, SpotCreateAlignmentHeights alignmentHeight)
		{
			// Both ends are required; otherwise null is returned.
			if (ChainedItems[1] != null && ChainedItems[2] != null)
			{
				SpotCreateAlignmentItems items = new SpotCreateAlignmentItems();
				Point p1 = ChainedItems[1].Point;
				Point p2 = ChainedItems[2].Point;

				Point yv = ChainedItems[2].YVector;
				Point v = ChainedItems[2].Vector;
				Point n = ChainedItems[2].Normal;
				Point zV = Point.ZVector;

				// Runs parallel to Z skip straight to the vertical handling below.
				if (!zV.IsParallel(v))
				{
					double value = v.Z;
					// If the run's Z component outweighs both cross axes, the run is mostly
					// vertical. For example, v=(0.6,0,0.8) with n.Z 0.6 counts as vertical.
					if (!((Math.Abs(value) > Math.Abs(yv.Z)) && (Math.Abs(value) > Math.Abs(n.Z))))
					{
						if (alignmentHeight == SpotCreateAlignmentHeights.Top)
						{
							if (ChainedItems[1].Size.IsRectDuctType())
							{
								// This uses the entity's own Normal, not the end's; rectangular
								// ends offset by half Value2, round ends by half Value1.
								p1 += Normal * ChainedItems[1].Size.Value2 * 0.5;
							}
							else
							{
								p1 += Normal * ChainedItems[1].Size.Value1 * 0.5;
							}

							if (ChainedItems[2].Size.IsRectDuctType())
							{
								p2 += Normal * ChainedItems[2].Size.Value2 * 0.5;
							}
							else
							{
								p2 += Normal * ChainedItems[2].Size.Value1 * 0.5;
							}
						}
						else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
						{
							if (ChainedItems[1].Size.IsRectDuctType())
							{
								p1 -= Normal * ChainedItems[1].Size.Value2 * 0.5;
							}
							else
							{
								p1 -= Normal * ChainedItems[1].Size.Value1 * 0.5;
							}

							if (ChainedItems[2].Size.IsRectDuctType())
							{
								p2 -= Normal * ChainedItems[2].Size.Value2 * 0.5;
							}
							else
							{
								p2 -= Normal * ChainedItems[2].Size.Value1 * 0.5;
							}
						}

						// Key 1 marks end 1, key 2 marks end 2, and key 0 marks extra points.
						items.AddItem(1, p1);
						if (ChainedItems[1].Size.IsRectDuctType())
						{
							{
								// Rectangular ends add both side-edge points, each half of Value1
								// along YVector.
								Point pc = p1 + ChainedItems[1].YVector * ChainedItems[1].Size.Value1 * 0.5;
								items.AddItem(0, pc);
							}
							{
								Point pc = p1 - ChainedItems[1].YVector * ChainedItems[1].Size.Value1 * 0.5;
								items.AddItem(0, pc);
							}
						}

						// A midpoint is added only when both ends share a shape type.
						if (ChainedItems[1].Size.IsRectDuctType() == ChainedItems[2].Size.IsRectDuctType())
						{
							Point mp = (p1 + p2) / 2;
							items.AddItem(0, mp);
						}

						items.AddItem(2, p2);

						if (ChainedItems[2].Size.IsRectDuctType())
						{
							{
								Point pc = p2 + ChainedItems[2].YVector * ChainedItems[2].Size.Value1 * 0.5;
								items.AddItem(0, pc);
							}
							{
								Point pc = p2 - ChainedItems[2].YVector * ChainedItems[2].Size.Value1 * 0.5;
								items.AddItem(0, pc);
							}
						}

						// The horizontal case returns here, so the vertical handling below never
						// sees it.
						return ((List<SpotCreateAlignmentItem>)items).ToArray();
					}
				}

				if (alignmentHeight == SpotCreateAlignmentHeights.Top)
				{
					// For a vertical run, Top picks the higher end and Bottom the lower; on a tie,
					// end 2 is chosen.
					if (p1.Z > p2.Z)
					{
						items.AddItem(1, p1);
					}
					else
					{
						items.AddItem(2, p2);
					}
				}
				else if (alignmentHeight == SpotCreateAlignmentHeights.Bottom)
				{
					if (p1.Z < p2.Z)
					{
						items.AddItem(1, p1);
					}
					else
					{
						items.AddItem(2, p2);
					}
				}
				else
				{
					// 中
					Point p = (p1 + p2) * 0.5;

					// Any other alignment height snaps to the midpoint.
					items.AddItem(0, p);
				}



				return ((List<SpotCreateAlignmentItem>)items).ToArray();
			}

			return null;
		}

		/// <summary>
		/// マニュピレータを作る
		/// </summary>
		/// <param name="drawingSurface">描画ウィンドウ</param>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// A null from the base is replaced by an empty list, so the sub-move tracker always
			// has somewhere to go.
			Trackers ret = base.CreateTrackers(drawingSurface);
			if (null == ret)
			{
				ret = new Trackers();
			}

			Tracker subTracker = CreateSubMoveTracker(drawingSurface);
			if (null != subTracker)
			{
				ret.Add(subTracker);
			}

			return ret;
		}

		/// <summary>
		/// 計測ガイダンス上に計測が開始された
		/// </summary>
		/// <param name="arg">計測作業属性</param>
		/// <returns>true : 成功</returns>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Measuring a point against itself is rejected before anything is changed.
			if (arg.BasePointName == arg.MovePointName)
			{
				return false;
			}
			// Backup is taken before the checks below, so it also happens when the move is later
			// refused.
			Backup();

			string strParam = null;

			if (!this.GetParameter(arg.BasePointName, out strParam))
			{
				return false;
			}

			// Both names must resolve through GetParameter to parseable points.
			Point basePosition = Point.Parse(strParam);

			if (!this.GetParameter(arg.MovePointName, out strParam))
			{
				return false;
			}

			Point movePosition = Point.Parse(strParam);

			Point vectorMajor = Vector;
			Point vectorMinor = Normal;

			// Only free-axis measurements are accepted; axis-locked ones return false.
			if (arg.GetAxisType(vectorMinor, vectorMajor) != MeasureArg.AxisTypes.Free)
			{
				return false;
			}

			Rectangle r = new Rectangle();

			// The rectangle lies in the Vector/Normal plane, using Value1 as its height and
			// centred half that height below BasePoint.
			Point znormal = Normal * ChainedItems[1].Size.Value1 * 0.5;

			Point offsetV = Vector * Length * 0.5;

			// The rectangle centre is half a Length along the run from BasePoint.
			r.Center = BasePoint + offsetV - znormal;
			r.Width = Length;
			r.Height = ChainedItems[1].Size.Value1;
			r.Normal = Normal;
			r.Vector = Vector;
			// MeasureMoveRectangle may change the rectangle's width and centre; a false result
			// aborts without moving.
			if (!arg.MeasureMoveRectangle(ref r, basePosition, movePosition))
			{
				return false;
			}

			Point loc = BasePoint;
			Point znormal1 = Normal * ChainedItems[1].Size.Value1 * 0.5;
			Point offsetV2 = Vector * r.Width * 0.5;
			// The move is the new start corner minus BasePoint. If the near edge stays and the
			// width grows from 450 to 600, the centre shifts 75 while the half-width grows 75, so
			// the move is zero.
			Point moveVector = r.Center - offsetV2 + znormal1 - loc;

			// Moving and resizing only happen inside an owning container; without one, true is
			// still returned but nothing changes.
			Container ownerContainer = FindEntity(ContainerID) as Container;
			if (ownerContainer != null)
			{
				DbEntities entities = new DbEntities();
				entities.Add(this);
				ownerContainer.MoveContainer(entities, moveVector);

				// Length is set after the container move, then the remake uses RemakeMove, the
				// same flag a Length change gets in GetContainerNodeWorkFlag.
				Length = r.Width;

				ownerContainer.ReplaceContainer(ID, ContainerNode.WorkFlag.RemakeMove);
			}
			return true;
		}

		/// <summary>
		/// クリッピング境界と自分が重なっている時、true を返す
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns></returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			// The clip test uses only the midpoint of the two ends, not the whole body.
			bool ret = viewport.ClipBox.Intersects((ChainedItems[1].Point + ChainedItems[2].Point) * 0.5);
			return ret;
		}

		/// <summary>
		/// 基準フロアー範囲と自分が重なっている時、trueを返す
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns></returns>
		public override bool IntersectsFloorRange(Viewport viewport)
		{
			// The floor-range test also uses just the midpoint.
			bool ret = IntersectsFloorRange(viewport, (ChainedItems[1].Point + ChainedItems[2].Point) * 0.5);
			return ret;
		}

		/// <summary>
		/// 新しい図形オブジェクトを生成した直後に呼び出して内部データを初期化する
		/// </summary>
		public override void InitializeData()
		{
			// Seeds Data with Length 450.0 and InnerFlange true, the same defaults Read uses.
			Data = GetDataList(new object[]
		{
			450.0,
			true
		});
		}
	}
}
