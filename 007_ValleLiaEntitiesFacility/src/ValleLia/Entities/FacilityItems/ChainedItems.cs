/*
 * Keeps a set of ChainedItem entries keyed by their short No, applies bulk geometry, size and flag
 * changes to every entry, and runs searches that mostly return the No of the first match, or -1
 * when nothing matches. Add, Copy and Clone store new ChainedItem objects filled through
 * ChainedItem.Copy rather than the objects passed in. The Dictionary, Keys, Values and indexers
 * hand out the stored objects themselves, so edits made through them change the collection
 * directly. Read and Write use the same key layout, "Count" plus indexed "n." prefixes, and must
 * stay in step. Searches walk Dictionary.Values, so "first match" follows the dictionary's
 * enumeration order, not key order.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Entities.FacilityItems
{
	/// <summary>
	/// ChainedItems のコレクション
	/// </summary>
	[Serializable]
	public class ChainedItems :System.Collections.IEnumerable
	{
		/// <summary>
		/// Backing map from each item's No to the item. The constructor creates it, and most
		/// members still check it for null before use; Add and Copy recreate it when it is null.
		/// </summary>
		private Dictionary<short, ChainedItem>						chainedItems;				// ChainedItems
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ChainedItems()
		{
			chainedItems = new Dictionary<short, ChainedItem>();
		}

		/// <summary>
		/// 個数取得
		/// </summary>
		public int Count
		{
			// A null map counts as empty instead of throwing.
			get{ return chainedItems == null ? 0 : chainedItems.Count;	}
		}
		/// <summary>
		/// ConnectItems Dictionary取得
		/// </summary>
		public Dictionary<short, ChainedItem> Dictionary
		{
			// Returns the live map, not a copy, so entries added or changed through it skip Add's
			// No-zero check and its copy step.
			get{ return chainedItems;	}
		}
		/// <summary>
		/// 要素取得
		/// </summary>
		/// <param name="no">キー</param>
		/// <returns>ChainedItem</returns>
		public ChainedItem this[short index]
		{
			get
			{
				// Gives null both for a null map and for a missing key, and Add, Update, Trim and
				// SetConnectEnd rely on that to test whether an entry is present.
				return chainedItems == null ? null : chainedItems.ContainsKey(index) ?  chainedItems[index] : null;
			}
		}

		/// <summary>
		/// 要素取得（番号を int で渡す呼び出し用）
		/// </summary>
		public ChainedItem this[int index]
		{
			// The int is cast to short in the default unchecked context, so a value outside the
			// short range wraps; for example, 65537 becomes 1.
			get { return this[(short)index]; }
		}

		/// <summary>
		/// デバック用 文字列取得
		/// </summary>
		public string DebugString
		{
			get
			{
				// Builds one line per item from its own DebugString and joins the lines with CRLF,
				// so an empty or null map gives an empty string.
				string retStr = "";
				if(chainedItems == null)	return retStr;
				foreach( short no in chainedItems.Keys)
				{
					ChainedItem item = chainedItems[no];
					if(!string.IsNullOrEmpty(retStr))	retStr += "\r\n";
					retStr += item.DebugString;
					// Marks an entry whose dictionary key no longer equals the item's own No,
					// which can happen when No is changed on a stored item after it was added.
					if(no != item.No) retStr += "←× ";
				}
				return retStr;
			}
		}
		/// <summary>
		/// 設備アイテムリスト初期化
		/// </summary>
		public void Clear()
		{
			// Empties the existing map but keeps the same instance, so views already taken from
			// Keys or Values see the cleared state.
			if(chainedItems != null)  chainedItems.Clear();
		}
		/// <summary>
		/// ChainedItem 追加
		/// </summary>
		/// <param name="chainedItem"></param>
		public void Add(ChainedItem chainedItem)
		{
			// A null argument is ignored without any error.
			if(chainedItem != null)
			{
				short no = chainedItem.No;
				// No zero is refused with an exception, because several lookups, such as
				// GetEmptyOutsideSize, use 0 to mean "not found".
				if(no == 0)
				{
					throw( new Exception("ChainedItemsにNo==" + 0.ToString() + "のアイテムが追加されようとしました"+"(" +no+")"));
				}
				// When an entry with this No already exists, Add does nothing and the existing
				// values stay as they are; use Update to overwrite them.
				if(this[no] == null)
				{
					if(chainedItems == null)
					{
						chainedItems = new Dictionary<short, ChainedItem>();
					}
					// Stores a new object filled from the argument, so the caller's instance is
					// never placed into the map.
					ChainedItem addItem = new ChainedItem();
					addItem.Copy(chainedItem);
					// The key is read from the filled object, so it always equals the No that the
					// stored item carries.
					chainedItems.Add(addItem.No,addItem);
				}
			}
		}
		/// <summary>
		/// ChainedItem アップデート
		/// </summary>
		/// <param name="chainedItem"></param>
		public void Update(ChainedItem chainedItem)
		{
			// Three cases: an absent No goes through Add, which inserts a new object; a different
			// object with the same No is copied into the stored entry, so other references to that
			// entry see the change; the stored object itself is left as it is.
			ChainedItem item = this[chainedItem.No];
			if(item == null)
			{
				Add(chainedItem);
			}
			else if(!object.ReferenceEquals(item, chainedItem))
			{
				item.Copy(chainedItem);
			}
		}
		/// <summary>
		/// 設備アイテム１件削除
		/// </summary>
		public void Remove(short no)
		{
			// Removing a No that is not present is a no-op.
			if(ContainsKey(no)) chainedItems.Remove(no);
		}

		/// <summary>
		/// ChainedItem含んでいるかどうか
		/// </summary>
		/// <param name="no">Noキー</param>
		/// <return>true : 含んでいる、false:含んでいない</return>
		public bool ContainsKey(short no)
		{
			// Null map means no key is present.
			return chainedItems == null ? false : chainedItems.ContainsKey(no);
		}

		/// <summary>
		/// ChainedItem含んでいるかどうか
		/// </summary>
		/// <param name="chainedItem">ChainedItem</param>
		/// <return>true : 含んでいる、false:含んでいない</return>
		public bool Contains(ChainedItem chainedItem)
		{
			// Searches by value with the dictionary's default equality for ChainedItem, not by No
			// as ContainsKey does.
			return chainedItems.ContainsValue(chainedItem);
		}
		/// <summary>
		/// 全要素にCenterPointから基点を設定する
		/// CenterPointをポイントの基点にする
		/// </summary>
		/// <param name="point">中心点位置</param>
		public void SetCenterPoint(Point point)
		{
			// Each item's Point becomes the given point passed through that item's Project, and
			// Length is reset to 0 so the new Point is the item's base with no extension left.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					Point center = item.Project(point);
					item.Point = center;
					item.Length = 0;
				}
			}
		}
		/// <summary>
		/// 全要素にCenterPointから基点を設定する
		/// 現在のCenterPointをポイントの基点にする
		/// </summary>
		public void SetCenterPoint()
		{
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					// Same reset as the overload above, but each item uses its own CenterPoint
					// instead of projecting a shared point.
					Point center = item.CenterPoint;
					item.Point = center;
					item.Length = 0;
				}
			}
		}
		/// <summary>
		/// 全要素のサイズ設定する
		/// </summary>
		public void SetSize(bool isSameDiameterTreatment, SizeTable sizetable ,ChainedItem changeSize, ChainedItem size)
		{
			// Replaces sizes across all items: changeSize carries the new size and size carries
			// the old one it replaces; nothing happens unless the map and both items exist.
			if( chainedItems != null && changeSize != null && size != null)
			{
				if(changeSize.Size == null || size.Size == null)
				{
					// Either size missing means there is no before/after pair to compare.
					return;
				}
				// Equal old and new sizes need no change, except for rect duct and refrigerant
				// pipe sizes, which go on through the per-item handling even when they compare
				// equal.
				if(changeSize.Size.IsEquals(size.Size,sizetable) && 
					!changeSize.Size.IsRectDuctType() && !changeSize.Size.IsRefrigerantPipeType()
					)
				{
					return;
				}
				// Holds a copy of the old size, which each item's current size is compared
				// against.
				ChainedItem srcItem = new ChainedItem();
				srcItem.Copy(size);
				foreach(ChainedItem item in chainedItems.Values)
				{
					// Each item gets its own copy of the new size, so the swap and category
					// conversion done for one item don't carry over to the next one.
					ChainedItem setItem = new ChainedItem();
					setItem.Copy(changeSize);
					// An item with no size takes the new size after SwapRectDuctSize has oriented
					// it to the item's Normal and YVector, with no category conversion.
					if(item.Size == null)
					{
						item.Size = new Size();
						Point yVector = item.YVector;
						setItem.SwapRectDuctSize(item.Normal,yVector);
						item.Size.Copy(setItem.Size);
					}
					else
					{
						// This branch covers an item whose non-empty size differs from the
						// non-empty old size, by value or by category, so the item did not carry
						// the size that is being replaced.
						if(srcItem.Size != null && !srcItem.Size.IsEmpty() &&
							!(item.Size.IsEquals(srcItem.Size,sizetable) && 
							item.Size.Category == srcItem.Size.Category) && 
							!item.Size.IsEmpty()
							)
						{
							// Repeats the outer emptiness checks; in practice only
							// isSameDiameterTreatment decides whether such an item is still
							// changed.
							if(srcItem.Size != null && !srcItem.Size.IsEmpty() &&
								!item.Size.IsEmpty() && isSameDiameterTreatment)
							{
								// Converts the item's size into the old size's category; if the
								// result then equals the old size, the item counts as the same
								// diameter in another category and receives the new size converted
								// back into the item's own category.
								Size tmp = item.Size.ExchangeSizeCategory(sizetable,srcItem.Size.Category);
								tmp.Category = srcItem.Size.Category;
								if(srcItem.Size.IsEquals(tmp,sizetable))
								{
									Size setSize = setItem.Size;
									setItem.Size.Copy(setSize.ExchangeSizeCategory(sizetable,item.Size.Category));
									setItem.Size.Category = item.Size.Category;
									item.Size.Copy(setItem.Size);
								}
							}
						}
						else
						{
							// Reached when the item matches the old size, or when either size is
							// empty: the item takes the new size, first oriented to the item's
							// Normal and YVector.
							Point yVector = item.YVector;
							setItem.SwapRectDuctSize(item.Normal,yVector);
							// Category conversion is skipped when the new size is a circle duct
							// category.
							if(!setItem.Size.IsCircleDuctCategory())
							{
								// Conversion also skips when the item's size is spiral, or when
								// the new size is spiral and the item's size is circle duct; in
								// those cases the new size keeps its own category.
								if((!setItem.Size.IsSpiralDuctCategory() || !item.Size.IsCircleDuctCategory() ) && !item.Size.IsSpiralDuctCategory())
								{
									Size sizevalue  = setItem.Size;
									setItem.Size.Copy(sizevalue.ExchangeSizeCategory(sizetable, item.Size.Category));
									setItem.Size.Category = item.Size.Category;
								}
							}
							// Copies values into the item's existing Size object instead of
							// replacing the reference.
							item.Size.Copy(setItem.Size);
						}
					}
				}

			}
		}
		/// <summary>
		/// 接続のフラグを全設定する
		/// </summary>
		public void SetConnectEnd(bool endflag)
		{
			// Sets the connect-end flag of every stored item to the same value.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.ConnectEnd = endflag;
				}
			}
		}
		/// <summary>
		/// 接続のフラグを設定する
		/// </summary>
		public void SetConnectEnd(short no,bool endflag)
		{
			// A No that is not present is ignored.
			ChainedItem item = this[no];
			if(item != null)
			{
				item.ConnectEnd = endflag;
			}
		}
		/// <summary>
		/// 距離を全設定する
		/// </summary>
		public void SetLength(double length)
		{
			// Gives every item the same Length, the extension distance that Trim(short) later
			// applies along Vector.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Length = length;
				}
			}
		}
		/// <summary>
		/// サイズ変更
		/// </summary>
		/// <param name="size"></param>
		public void SizeChange(Size size)
		{
			// Copies the given size into each item's existing Size, so every stored item must
			// already have a non-null Size.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Size.Copy(size);
				}
			}
		}
		/// <summary>
		/// ChainedItemsコピー
		/// </summary>
		/// <param name="sourceItems">コピー元ChainedItems</param>
		public void Copy(ChainedItems sourceItems)
		{
			// Clears first, so a null source, or a source whose map is null, leaves this
			// collection empty.
			Clear();
			if(sourceItems != null)
			{
				if(sourceItems.chainedItems == null) return;
				if(chainedItems == null)
				{
					chainedItems = new Dictionary<short, ChainedItem>();
				}
				foreach(ChainedItem item in sourceItems.chainedItems.Values)
				{
					ChainedItem addItem = new ChainedItem();
					addItem.Copy(item);
					// Inserts into the map directly instead of calling Add, so an entry with No
					// zero is taken over here without the exception.
					chainedItems.Add(addItem.No,addItem);
				}
			}
		}
		/// <summary>
		/// クローン
		/// </summary>
		public ChainedItems Clone()
		{
			// A new collection filled through Copy, so its entries are new objects and not the
			// ones stored here.
			ChainedItems clone = new ChainedItems();
			clone.Copy(this);
			return clone;
		}

		/// <summary>
		/// ChainedItemsの同一比較判定
		/// </summary>
		/// <param name="sourceItems">比較コピー元ChainedItems</param>
		/// <returns>true:同一、false:非同一</returns>
		public bool IsEqual(ChainedItems sourceItems,SizeTable sizetable)
		{
			// Checks one way only: every source item must be present here under its No and pass
			// IsEquals, but items that exist only here are not looked at. For example, this set
			// {1,2,3} against an equal source {1,2} gives true.
			if(sourceItems != null && sourceItems.chainedItems != null)
			{
				foreach(ChainedItem item in sourceItems.chainedItems.Values)
				{
					if(!chainedItems.ContainsKey(item.No))
					{
						return false;
					}
					if(!item.IsEquals(chainedItems[item.No],sizetable))
					{
						return false;
					}
				}
				return true;
			}
			// With no source data the result is true only when this map is also null; an empty but
			// non-null map gives false.
			return (chainedItems == null);
		}
		/// <summary>
		/// Xmlリード処理
		/// </summary>
		/// <param name="key">キー</param>
		public void Read(DictionaryReader reader,string key)
		{
			// Replaces the whole map. The count comes from key+"Count", and item n is read under
			// key+n+"."; for example, key "A" with count 2 reads "ACount", "A0." and "A1.". These
			// indexes are not item Nos, because each item's No comes from its own data.
			chainedItems = new Dictionary<short,ChainedItem>();
			int count = 0;
			reader.ReadInt32(key + "Count" , ref count);
			short no = 0;
			if(0 < count)
			{
				do
				{
					ChainedItem item = new ChainedItem();
					item.Read(reader,key + no +".");
					// Two read items with the same No make Dictionary.Add throw.
					chainedItems.Add(item.No,item);
					++no;
				}
				while(no < count);
			}
		}
		/// <summary>
		/// Xmlライト処理
		/// </summary>
		public void Write(DictionaryWriter writer,string key)
		{
			// Items are numbered 0, 1, 2... in enumeration order, which matches the prefixes that
			// Read expects.
			int no = 0;
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Write(writer,key + no +".");
					++no;
				}
			}
			// The count is written after the items and equals the number of items written, or 0
			// for a null map.
			writer.WriteInt32(key + "Count" , no );
		}

		/// <summary>
		/// 指定No点を基点まで延長する
		/// </summary>
		/// <param name="no">指定No</param>
		/// <returns>ChainedItem 延長されたアイテムの参照</returns>
		public ChainedItem Trim(short no)
		{
			// Moves the item's Point along its Vector by its Length. For example, Point (0,0,0),
			// Vector (1,0,0) and Length 5 give (5,0,0). Length is not reset here, and the live
			// stored item is returned, or null when the No is absent.
			ChainedItem item = this[no];
			if(item == null)	return item;
			Point length = item.Vector * item.Length;
			item.Point += length;
			return item;
		}
		/// <summary>
		/// 指定No点を指定の点まで延長する
		/// </summary>
		/// <param name="movePoint">指定位置</param>
		/// <param name="no">指定No</param>
		/// <returns>ChainedItem 延長されたアイテムの参照</returns>
		public ChainedItem Trim(short no,Point movePoint)
		{
			ChainedItem item = this[no];
			if(item == null)	return item;
			// Sets the Point outright, with no check against Vector or Length; the stored item is
			// returned.
			item.Point = movePoint;
			return item;
		}
		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="move">移動点</param>
		public void Move(Point move)
		{
			// Move, Rotate, Scale, the Reverse variants, VectorRotate and both PartsRevise methods
			// only forward the call to each stored item, in enumeration order.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Move(move);
				}
			}
		}
		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="matrix">マトリックス</param>
		public void Rotate(Matrix matrix)
		{
			// The same matrix is applied to every item.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Rotate(matrix);
				}
			}
		}
		/// <summary>
		/// スケール
		/// </summary>
		public void Scale(double scale)
		{
			// Scale is forwarded to each item with the same factor.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Scale(scale);
				}
			}
		}
		/// <summary>
		/// 方向逆転
		/// </summary>
		public void Reverse(bool x,bool y,bool z)
		{
			// The three flags are passed unchanged to each item's Reverse.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Reverse(x,y,z);
				}
			}
		}
		/// <summary>
		/// 直交平面方向逆転
		/// </summary>
		public void ReverseByXY(bool x,bool y,bool z)
		{
			// Forwarded to each item's ReverseByXY.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.ReverseByXY(x,y,z);
				}
			}
		}
		/// <summary>
		/// 直交平面方向逆転
		/// </summary>
		public void ReverseByYZ(bool x,bool y,bool z)
		{
			// Forwarded to each item's ReverseByYZ.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.ReverseByYZ(x,y,z);
				}
			}
		}
		/// <summary>
		/// ベクトルマトリックス変換
		/// </summary>
		/// <param name="matrix">マトリックス</param>
		public void VectorRotate(Matrix matrix)
		{
			// The matrix goes to each item's VectorRotate, which works separately from Rotate
			// above.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.VectorRotate(matrix);
				}
			}
		}
		/// <summary>
		/// 部品配置基点平行移動
		/// </summary>
		public void PartsRevise(PartsAlignmentInfo info)
		{
			// Applies the alignment info to each item; PartsReRevise below is the reverse step.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.PartsRevise(info);
				}
			}
		}
		/// <summary>
		/// 部品配置基点平行（逆転）移動
		/// </summary>
		public void PartsReRevise(PartsAlignmentInfo info)
		{
			// Forwarded to each item's PartsReRevise with the same info.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.PartsReRevise(info);
				}
			}
		}
		/// <summary>
		///　点探索
		/// </summary>
		/// <param name="point">探索点</param>
		/// <returns>探索番号</returns>
		public short FindPoint(Point point)
		{
			// An item matches when the query point, passed through that item's Project, lands near
			// the item's own Point; the first such item's No is returned.
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				Point proePoint = item.Project(point);
				if(proePoint.IsNear(item.Point))
				{
					return item.No;
				}
			}
			return -1;
		}
		/// <summary>
		///　ベクトル探索
		/// </summary>
		/// <param name="vector">探索ベクトル</param>
		/// <returns>探索番号</returns>
		public short FindVector(Point vector,double angleEpsilon)
		{
			// An item pointing exactly the same way returns at once. Otherwise the item with the
			// largest component along the query vector is kept, and it is accepted only when that
			// component is positive and the angle between them is within angleEpsilon.
			if(chainedItems == null) return -1;
			double  compVector = -1;
			ChainedItem matchItem = null;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Vector.IsSameDirection(vector))
				{
					return item.No;
				}
				double comp = item.Vector.ComponentsOfVector(vector);
				// The null test makes the first item the starting best even when its component is
				// negative, so later items must beat it.
				if(matchItem == null || comp > compVector)
				{
					compVector = comp;
					matchItem = item;
				}
			}
			if(matchItem != null && compVector > 0)
			{
				double diff = vector.Angle(matchItem.Vector);
				if(diff <= angleEpsilon)
				{
					return matchItem.No;
				}
			}
			return -1;
		}
		/// <summary>
		///　ベクトル探索
		/// </summary>
		/// <param name="vector">探索ベクトル</param>
		/// <returns>探索番号</returns>
		public short FindVector(Point vector)
		{
			// Uses IsNear on the vectors themselves, so the match is on near-equal vectors rather
			// than on direction alone.
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Vector.IsNear(vector))
				{
					return item.No;
				}
			}
			return -1;
		}
		/// <summary>
		/// 方向ポイント探索
		/// </summary>
		/// <param name="vector">方向</param>
		/// <param name="point">位置</param>
		/// <returns>-1:見つからない　正:見つける</returns>
		public short FindVectorAndPoint(Point vector,Point point)
		{
			// Needs both a near-equal vector and the point lying on the item's line, meaning the
			// point projects back onto itself.
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Vector.IsNear(vector))
				{
					Point proePoint = item.Project(point);
					if(proePoint.IsNear(point))
					{
						return item.No;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// 位置ベクトル平行探索
		/// </summary>
		/// <param name="vector">探索ベクトル</param>
		/// <returns>探索番号</returns>
		public List<short> FindVectors(Point vector)
		{
			// Collects every matching No in enumeration order; the list is empty rather than null
			// when nothing matches.
			List<short> retList = new List<short>();
			if(chainedItems == null) return retList;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Vector.IsNear(vector))
				{
					retList.Add(item.No);
				}
			}
			return retList;
		}
		/// <summary>
		///　非平行ベクトル探し
		/// </summary>
		/// <param name="vector">探索ベクトル</param>
		/// <returns>探索番号</returns>
		public short FindOtherParallel(Point vector)
		{
			// Returns the first item whose vector is not parallel to the query vector.
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(!item.Vector.IsParallel(vector))
				{
					return item.No;
				}
			}
			return -1;
		}
		/// <summary>
		///　接続ポイントベクトル探し
		/// </summary>
		/// <remarks>最も近いベクトルを調査する接続端しか見ない</remarks>
		/// <param name="vector">探索ベクトル</param>
		/// <returns>探索番号</returns>
		public short FindNearVector(Point vector)
		{
			// Looks only at connect-end items and picks the one with the largest component along
			// the query vector; -1 when no item is a connect end.
			if(chainedItems == null) return -1;
			double  compVector = 0;
			short matchNo = -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(!item.ConnectEnd)	continue;
				double comp = item.Vector.ComponentsOfVector(vector);
				// The matchNo < 0 test makes the first connect-end item the starting pick even
				// with a negative component.
				if(compVector < comp || matchNo < 0)
				{
					compVector = comp;
					matchNo = item.No;
				}
			}
			return matchNo;
		}
		/// <summary>
		/// サイズタイプ探し
		/// </summary>
		/// <param name="type">サイズタイプ</param>
		/// <returns>探索番号</returns>
		public short FindSizeType(SizeType type)
		{
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				Size size = item.Size;
				if(size != null && size.Type == type)
				{
					return item.No;
				}
			}
			return -1;
		}
		/// <summary>
		/// 継手サイズ探し
		/// </summary>
		/// <param name="size">サイズ</param>
		/// <returns>探索番号</returns>
		public short FindSize(Size size,SizeTable sizetable)
		{
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				Size jointSize = item.Size;
				if(jointSize != null && jointSize.IsEquals(size, sizetable))
				{
					return item.No;

				}
			}
			return -1;
		}
		/// <summary>
		/// 継手探し
		/// </summary>
		/// <param name="targetItem">探索継手</param>
		/// <param name="sizetable">設備サイズ</param>
		/// <returns>探索番号</returns>
		public short FindChainedItem(ChainedItem targetItem,SizeTable sizetable)
		{
			if(chainedItems == null) return -1;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.IsEqualsSize(targetItem,sizetable))
				{
					return item.No;
				}
			}
			return -1;
		}
		/// <summary>
		/// 同系統ダクトの継手探し
		/// </summary>
		/// <param name="targetItem">探索継手</param>
		/// <param name="sizetable">設備サイズ</param>
		/// <returns>探索番号</returns>
		public short FindChainedItem_SameCircleDucts(ChainedItem targetItem, SizeTable sizetable)
		{
			if(targetItem.Size.IsDuctCategory() && !targetItem.Size.IsRectDuctCategory())
			{
				if(chainedItems == null) return -1;
				foreach(ChainedItem item in chainedItems.Values)
				{
					if(item.IsEqualsSize(targetItem,sizetable))
					{
						return item.No;
					}
					else if(item.Size.IsDuctCategory() && !item.Size.IsRectDuctCategory())
					{
						double itemSize = item.Size.Value1;
						if(itemSize == targetItem.Size.Value1)
						{
							return item.No;
						}
					}
				}
				return -1;
			}
			return FindChainedItem( targetItem,  sizetable);
		}
		/// <summary>
		///　接続チェーンアイテム探し
		/// </summary>
		/// <param name="targetItem">探索アイテム</param>
		/// <param name="offset">オフセット</param>
		/// <param name="targetRoute">ターゲットのルート取得</param>
		/// <param name="toleranceVectorLength">誤差ベクトル長</param>
		/// <param name="toleranceNormalLength">誤差法線長</param>
		/// <param name="isOnBasePoint">基点の上のアイテムかどうか</param>
		/// <returns>探索番号</returns>
		public short FindConnectedChainedItem(ChainedItem targetItem,Point offset,bool targetRoute,double toleranceVectorLength,double toleranceNormalLength,bool isOnBasePoint,bool isMachineChainedItem,ref double vectorLength,ref double normalLength)
		{
			// Both outputs start at -1, so every failed path leaves them as -1.
			vectorLength = -1;
			normalLength = -1;
			if(chainedItems != null && targetItem != null)
			{
				// Filled by the IsParallel call for each item, and read only when that call
				// returns true.
				bool isParallel = false;	// 全く反対向きの時にtrue
				foreach(ChainedItem item in chainedItems.Values)
				{
					// Only connect-end items can take a connection.
					if(!item.ConnectEnd)	continue;
					if(isMachineChainedItem)
					{
						// For machine items, an item is skipped when the target's size category
						// cannot connect to the item's category.
						if(!targetItem.Size.CanConnectCategory(item.Size.Category))
						{
							continue;
						}
					}
					//----- ポイントが同じで平行か -----
					if( item.Vector.IsParallel(targetItem.Vector,ref isParallel))
					{
						// Parallel case with the flag set: if the item's Point already meets the
						// offset target point, the match has zero distances; otherwise the offset
						// target is projected onto the item's line.
						if(isParallel)
						{
							if(!item.Point.IsNear( targetItem.Point + offset ))
							{
								Point project = item.Project( targetItem.Point + offset );
								Point cp = project - item.Point;
								// The projection must lie at the item's Point or ahead of it along
								// the item's Vector, never behind it.
								if(cp.IsNear() || cp.ComponentsOfVector(item.Vector) >= 0)
								{
									double normal = project.Distance( targetItem.Point + offset );
									double v1v2Vector = item.Point.Distance( targetItem.Point + offset );
									// The sideways offset must be under the fixed 0.001 limit, or
									// the straight distance between the two points must be within
									// toleranceNormalLength.
									if(normal <0.001 ||
										v1v2Vector < toleranceNormalLength ||
										Calc.IsNearValue(v1v2Vector,toleranceNormalLength)
										)
									{
										double vector = project.Distance( item.Point );
										// The distance along the axis may fit either tolerance; on
										// success both measured lengths are reported.
										if(vector < toleranceVectorLength  ||
											vector < toleranceNormalLength ||
											Calc.IsNearValue(vector,toleranceVectorLength) ||
											Calc.IsNearValue(vector,toleranceNormalLength)
											)
										{
											vectorLength = vector;
											normalLength = normal;
											return item.No;
										}
									}
								}
							}
							else
							{
								vectorLength = 0;
								normalLength = 0;
								return item.No;
							}
						}
					}
					// Every later check applies only to items facing against the target, with a
					// negative component, and only when isOnBasePoint is set.
					if(item.Vector.ComponentsOfVector(targetItem.Vector) >= 0)	continue;
					if(!isOnBasePoint)	continue;
					if(targetRoute)
					{
						// With targetRoute the item's Point is projected onto the target's line;
						// otherwise the target point is projected onto the item's line. An exact
						// hit is a match with zero lengths.
						if(Line.Project( targetItem.Point + offset , targetItem.Point + targetItem.Vector + offset , item.Point ).IsNear( targetItem.Point + offset ) )
						{
							vectorLength = 0;
							normalLength = 0;
							return item.No;
						}
					}
					else
					{
						if(item.Project( targetItem.Point + offset ).IsNear( item.Point ))
						{
							vectorLength = 0;
							normalLength = 0;
							return item.No;
						}
					}
					// The tolerance search runs only when toleranceVectorLength exceeds 0.001, and
					// it reports only the distance along the axis, with normalLength 0.
					if( toleranceVectorLength > 0.001)
					{
						if(targetRoute)
						{
							Point project = Line.Project( targetItem.Point + offset , targetItem.Point + targetItem.Vector + offset , item.Point );
							Point cp = project - (targetItem.Point + offset);
							// The projection must lie at the offset target point or ahead of it
							// along the target's Vector.
							if(cp.IsNear() || cp.ComponentsOfVector(targetItem.Vector) >= 0)
							{
								double vector = project.Distance( targetItem.Point + offset );
								if(vector < toleranceNormalLength ||
									vector < toleranceVectorLength ||
									Calc.IsNearValue(vector,toleranceNormalLength) ||
									Calc.IsNearValue(vector,toleranceVectorLength)
									)
								{
									vectorLength = vector;
									normalLength = 0;
									return item.No;
								}
							}
						}
						else
						{
							Point project = item.Project( targetItem.Point + offset );
							Point cp = project - item.Point;
							// Here the projection must lie at or ahead of the item's Point along
							// the item's Vector.
							if(cp.IsNear() || cp.ComponentsOfVector(item.Vector) >= 0)
							{
								double vector = project.Distance( item.Point );
								if(vector < toleranceNormalLength ||
									vector < toleranceVectorLength ||
									Calc.IsNearValue(vector,toleranceNormalLength) ||
									Calc.IsNearValue(vector,toleranceVectorLength)
									)
								{
									vectorLength = vector;
									normalLength = 0;
									return item.No;
								}
							}
						}
					}
				}
				// No item passed either stage, so the outputs stay at -1.
				return -1;
			}
			return -1;
		}
		/// <summary>
		///　PurposeType探し
		/// </summary>
		/// <param name="purposeType">目的タイプ</param>
		/// <param name="connectEnd">フラグ</param>
		/// <returns>探索番号リスト</returns>
		public List<short> FindPurposeTypes(string purposeType,bool connectEnd,bool isRefrigerantSizeType,Point vector)
		{
			// Each filter is optional: connectEnd keeps only connect ends, isRefrigerantSizeType
			// keeps only refrigerant sizes, and an empty vector turns off the direction test. The
			// purpose name must then match exactly.
			List<short> retList = new List<short>();
			if(chainedItems == null) return retList;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(connectEnd && !item.ConnectEnd)	continue;
				if(isRefrigerantSizeType && !item.Size.IsRefrigerantPipeType())	continue;
				if(!vector.IsEmpty() && !item.Vector.IsSameDirection(vector))	continue;
				if(item.PurposeName == purposeType)
				{
					retList.Add( item.No);
				}
			}
			return retList;
		}
		/// <summary>
		///　PurposeType探し
		/// </summary>
		/// <param name="purposeType">目的タイプ</param>
		/// <param name="connectEnd">フラグ</param>
		/// <returns>探索番号リスト</returns>
		public List<short> FindPurposeTypes(string purposeType,bool connectEnd,bool isRefrigerantSizeType)
		{
			// Point.Empty turns off the direction filter.
			Point vector = Point.Empty;
			return FindPurposeTypes( purposeType, connectEnd,isRefrigerantSizeType,vector);
		}
		/// <summary>
		/// PurposeType探し
		/// </summary>
		/// <param name="purposeType">目的タイプ</param>
		/// <returns>探索番号リスト</returns>
		public List<short> FindPurposeTypes(string purposeType)
		{
			// With connectEnd and isRefrigerantSizeType false and an empty vector, only the
			// purpose name is compared.
			Point vector = Point.Empty;
			return FindPurposeTypes( purposeType,false,false,vector);
		}
		/// <summary>
		/// サイズタイプ取得
		/// </summary>
		public SizeType GetSizeType()
		{
			// A null map gives RectDuct, but an empty map gives the starting value Pipe.
			if(chainedItems == null)	return SizeType.RectDuct;
			SizeType type = SizeType.Pipe;
			bool isFlat = true;
			bool isDuct = false;
			// A size reporting IsRectDuctType always takes over the running type; any other
			// differing type takes over only while the type is still Pipe. For example, Pipe,
			// CircleDuct, RectDuct sizes give CircleDuct, then the rect duct type.
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				// Stays true only while every item has an empty ConnectTypeName.
				isFlat &= string.IsNullOrEmpty(chainedItem.ConnectTypeName);
				if(type != chainedItem.Size.Type)
				{
					// Records the duct category of the last item whose type differed from the
					// running type, not of all items.
					isDuct = chainedItem.Size.IsDuctCategory();
					if(chainedItem.Size.IsRectDuctType() )
					{
						type = chainedItem.Size.Type;
					}
					else if(type == SizeType.Pipe)
					{
						type = chainedItem.Size.Type;
					}
				}
			}
			if(type == SizeType.RectDuct && isDuct)
			{
				// A RectDuct result whose last recorded item is a duct, with no connect type names
				// at all, is reported as CircleDuct.
				type = isFlat ? SizeType.CircleDuct : type;
			}
			return type;
		}
		/// <summary>
		/// 冷媒タイプかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsRefrigerantPipeType()
		{
			// Relies on GetSizeType, so the result follows its rule for mixed items rather than
			// looking at each item.
			SizeType type = GetSizeType();
			switch(type)
			{
				case SizeType.RefrigerantPipe:
				case SizeType.RefrigerantPipe3:
					return true;

			}
			return false;
		}
		/// <summary>
		/// ベンド継手を含んでいるかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsBendConnectType()
		{
			// True as soon as any one item is a bend connect type.
			if(chainedItems == null)	return false;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(chainedItem.IsBendConnectType())
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 全接続タイプ同一化判定
		/// </summary>
		/// <returns></returns>
		public bool IsAllSameConnectType()
		{
			// Every item is compared with the first one enumerated; an empty map gives true and a
			// null map gives false.
			if(chainedItems == null)	return false;
			ChainedItem item = null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(item == null)
				{
					item = chainedItem;
					continue;
				}
				if(!item.IsEqualsConnectType(chainedItem))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 全接続タイプ同一化判定
		/// </summary>
		/// <returns></returns>
		public bool IsAllSameSizeAndConnectType(SizeTable sizetable)
		{
			// Checks connect type and then size against the first item; when the first item has no
			// Size, any second item makes the result false.
			if(chainedItems == null)	return false;
			ChainedItem item = null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(item == null)
				{
					item = chainedItem;
					continue;
				}
				if(!item.IsEqualsConnectType(chainedItem))
				{
					return false;
				}
				if(item.Size == null || !item.Size.IsEquals(chainedItem.Size,sizetable))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 全サイズ同一化判定
		/// </summary>
		/// <returns></returns>
		public bool IsAllSameSize(SizeTable sizetable)
		{
			// The reference is the first non-null Size, because a null first Size is replaced by
			// the next item's; items without a Size are skipped.
			if(chainedItems == null)	return false;
			Size size = null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(size == null)
				{
					size = chainedItem.Size;
					continue;
				}
				if(chainedItem.Size != null && !size.IsEquals(chainedItem.Size,sizetable))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 並列同一継手判定
		/// </summary>
		/// <returns></returns>
		public bool IsParallelSameSize(SizeTable sizetable,bool withRectTwist)
		{
			// Looks only at keys 1 and 2, and works on copies so that SwapRectDuctSize never
			// changes the stored items.
			if(chainedItems == null)	return false;
			ChainedItem item01 = null;
			ChainedItem item02 = null;
			if(chainedItems.ContainsKey(1))
			{
				ChainedItem findItem = chainedItems[1];
				ChainedItem paraItem = new ChainedItem();
				paraItem.Copy(findItem);
				item01 = paraItem;
			}
			if(chainedItems.ContainsKey(2))
			{
				ChainedItem findItem = chainedItems[2];
				ChainedItem paraItem = new ChainedItem();
				paraItem.Copy(findItem);
				item02 = paraItem;
			}
			// Both items need sizes and parallel vectors; otherwise the result is false.
			if(item01 != null && item02 != null &&
				item01.Size != null && item02.Size != null && item01.Vector.IsParallel(item02.Vector) )
			{
				if(withRectTwist)
				{
					if( item01.Size.IsRectDuctType() && item02.Size.IsRectDuctType())
					{
						Point yVector = item01.YVector;
						// Turns item 2's rect size to item 1's Normal and YVector, so width and
						// height are compared in the same frame.
						item02.SwapRectDuctSize(item01.Normal,yVector);
					}
				}
				if(item01.Size.IsEquals(item02.Size,sizetable))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 並列同一継手判定
		/// </summary>
		/// <returns></returns>
		public bool IsParallelSameSize(SizeTable sizetable)
		{
			// Same check without turning rect duct sizes.
			return IsParallelSameSize(sizetable,false);
		}
		/// <summary>
		/// 直列同一継手判定
		/// </summary>
		/// <returns></returns>
		public bool IsStraightSameSize(SizeTable sizetable,bool withRectTwist)
		{
			// Like IsParallelSameSize, but also needs item 2's Point to lie on item 1's line, that
			// is, the two ends are in a straight run.
			if(chainedItems == null)	return false;
			ChainedItem item01 = null;
			ChainedItem item02 = null;
			if(chainedItems.ContainsKey(1))
			{
				ChainedItem findItem = chainedItems[1];
				ChainedItem paraItem = new ChainedItem();
				paraItem.Copy(findItem);
				item01 = paraItem;
			}
			if(chainedItems.ContainsKey(2))
			{
				ChainedItem findItem = chainedItems[2];
				ChainedItem paraItem = new ChainedItem();
				paraItem.Copy(findItem);
				item02 = paraItem;
			}
			if(item01 != null && item02 != null  && item01.Size != null && item02.Size != null  && item01.Vector.IsParallel(item02.Vector) )
			{
				// Item 2's Point must project back onto itself through item 1, meaning it lies on
				// item 1's line.
				Point point = item01.Project(item02.Point);
				if(point.IsNear(item02.Point))
				{
					if(withRectTwist)
					{
						if( item01.Size.IsRectDuctType() && item02.Size.IsRectDuctType())
						{
							Point yVector = item01.YVector;
							item02.SwapRectDuctSize(item01.Normal,yVector);
						}
					}
					if(item01.Size.IsEquals(item02.Size,sizetable))
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// ベクトルが全て同一かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsAllSameVector()
		{
			// Compares each vector with the first one using IsParallel, so opposite vectors also
			// pass; an empty map gives true.
			if(chainedItems == null)	return false;
			Point vector = new Point();
			bool isSet = false;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(isSet == false)
				{
					vector = chainedItem.Vector;
					isSet = true;
					continue;
				}
				if(!vector.IsParallel(chainedItem.Vector))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 接続可能なサイズタイプかどうか
		/// </summary>
		/// <param name="addtype">追加設備タイプ</param>
		/// <returns></returns>
		public static bool IsConnectSizeType(SizeType type,SizeType addtype)
		{
			// A fixed pairing: equal types always connect, plus RectDuct to CircleDuct, Pipe to
			// CircleDuct and CircleDuct to Pipe. It is not symmetric; for example, CircleDuct with
			// RectDuct gives false.
			if(type == addtype)	return true;
			if(type == SizeType.RectDuct)
			{
				if(addtype == SizeType.CircleDuct) return true;
			}
			else if(type == SizeType.Pipe)
			{
				if(addtype == SizeType.CircleDuct) return true;
			}
			else if(type == SizeType.CircleDuct)
			{
				if(addtype == SizeType.Pipe) return true;
			}
			return false;
		}
		/// <summary>
		/// 接続可能なサイズタイプかどうか
		/// </summary>
		/// <param name="addtype">追加設備タイプ</param>
		/// <returns></returns>
		public bool IsConnectSizeType(SizeType addtype)
		{
			// Uses this collection's combined type from GetSizeType as the first argument.
			return IsConnectSizeType(GetSizeType(),addtype);
		}
		/// <summary>
		/// 全て接続端かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsAllConnect()
		{
			// An empty map gives true, because no item fails the test.
			if(chainedItems == null)	return false;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(!item.ConnectEnd)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 全て構築物の設備かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsOriginalConnect()
		{
			// True as soon as one item is neither a connect end nor an extension.
			if(chainedItems == null)	return false;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.ConnectEnd)	continue;
				if(item.IsExtend())	continue;
				return true;
			}
			return false;
		}
		/// <summary>
		/// 延長設備アイテムがあるかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsExistExtendChainedItem()
		{
			// True when any item reports IsExtend.
			if(chainedItems == null)	return false;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.IsExtend())	return true;
			}
			return false;
		}
		/// <summary>
		/// 挿入記号が混在しているかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsMixedEmptyInsertType()
		{
			// True only when both an empty and a non-empty InsertTypeName occur.
			if(chainedItems == null)	return false;
			int emptyCount = 0;
			int instCount = 0;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(string.IsNullOrEmpty(item.InsertTypeName))
				{
					emptyCount++;
				}
				else
				{
					instCount++;
				}
			}
			if(emptyCount > 0 && instCount > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Dクラス　アイテムポリ線が回転可能かどうか
		/// </summary>
		/// <param name="no">base一致no</param>
		/// <returns></returns>
		public bool canRotatePolyHeader(ref short no)
		{
			// The map indexer is used directly below, so keys 1 and 2 must exist. no starts at 1
			// and is changed only in the two-item case.
			if(chainedItems == null)	return false;
			no = 1;
			if(chainedItems.Count > 2)
			{
				// notFlag1 collects reasons that favor item 1 as the base; notFlag2 collects
				// blocking conditions, and the result is true only for notFlag1 without notFlag2.
				bool notFlag1 = false;
				bool notFlag2 = false;

				ChainedItem item1 = chainedItems[1];
				ChainedItem item2 = chainedItems[2];
				if(item1 != null && item2 != null)
				{
					if(!item1.ConnectEnd)
					{
						notFlag1 = true;
					}
					// If item 2 is perpendicular to item 1, an unconnected item 2 blocks; if it is
					// not perpendicular, an unconnected item 2 counts like an unconnected item 1.
					if(item1.Vector.IsVertical(item2.Vector))
					{
						if(!item2.ConnectEnd)
						{
							notFlag2 = true;
						}
					}
					else
					{
						if(!item2.ConnectEnd)
						{
							notFlag1 = true;
						}
					}
					// Any unconnected item with No above 2 blocks the rotation.
					foreach(ChainedItem item in chainedItems.Values)
					{
						if(item.No > 2)
						{
							if(!item.ConnectEnd)
							{
								notFlag2 = true;
							}
						}
					}
					if(notFlag1 && !notFlag2)
					{
						return true;
					}
				}
			}
			else if(chainedItems.Count == 2)
			{
				// With exactly two items, exactly one must be a connect end, and no is set to the
				// unconnected one. For example, item 1 connected and item 2 free gives no = 2.
				ChainedItem item1 = chainedItems[1];
				ChainedItem item2 = chainedItems[2];
				if(item1 != null && item2 != null)
				{
					bool connect1 = item1.ConnectEnd;
					bool connect2 = item2.ConnectEnd;
					if(connect1 != connect2)
					{
						if(connect1)	no = 2;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Dクラス　アイテムポリ線が回転可能かどうか
		/// </summary>
		/// <param name="no">base一致no</param>
		/// <returns></returns>
		public bool canRotatePolyHeader(short no,Point vector)
		{
			// Checks a chosen base no against a vector; keys 1 and 2 are read with the map
			// indexer, so they must exist.
			if(chainedItems == null)	return false;

			if( chainedItems.Count > 2)
			{
				ChainedItem item2 = chainedItems[2];
				ChainedItem item1 = chainedItems[1];
				if(item1 != null && item2 != null)
				{
					// Base 1 must be a connect end pointing along the given vector; any other base
					// needs item 1 perpendicular to that vector.
					if(no == 1)
					{
						if(!item1.ConnectEnd || !item1.Vector.IsNear(vector))
						{
							return false;
						}
					}
					if(no != 1 && !item1.Vector.IsVertical(vector))
					{
						return false;
					}
					// A perpendicular item 2 must be connected; otherwise, when item 2 is the
					// base, it must be connected and point along the vector.
					if(item1.Vector.IsVertical(item2.Vector))
					{
						if(!item2.ConnectEnd)
						{
							return false;
						}
					}
					else
					{
						if(no == 2)
						{
							if(!item2.ConnectEnd || !item2.Vector.IsNear(vector))
							{
								return false;
							}
						}
					}
					// Every item with No above 2 must be connected.
					foreach(ChainedItem item in chainedItems.Values)
					{
						if(item.No > 2)
						{
							if(!item.ConnectEnd)
							{
								return false;
							}
						}
					}
				}
				return true;
			}
			else if( chainedItems.Count == 2)
			{
				// Two items must be perpendicular; the chosen base must be connected and the other
				// item perpendicular to the given vector.
				ChainedItem item1 = chainedItems[1];
				ChainedItem item2 = chainedItems[2];
				if(item1 != null && item2 != null && item1.Vector.IsVertical(item2.Vector))
				{
					if(no == 1)
					{
						if(item1.ConnectEnd && item2.Vector.IsVertical(vector))
						{
							return true;
						}
					}
					else if(no == 2)
					{
						if(item2.ConnectEnd &&  item1.Vector.IsVertical(vector))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// 垂直設備アイテム取得
		/// </summary>
		public ChainedItem GetVerticalSymbolItem(Point zVector)
		{
			// Items parallel to zVector are skipped and, through the ref flag, tell whether such
			// an item was seen. All other items must be parallel to the first of them with the ref
			// flag false, or null is returned.
			if(chainedItems == null)	return null;
			bool isParallel = false;
			bool isParallelVector = false;
			ChainedItem retItem = null;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Vector.IsParallel(zVector,ref isParallelVector))
				{
					if(!isParallel && !isParallelVector)
					{
						isParallel = true;
					}
					continue;
				}
				else if(retItem == null)
				{
					retItem = item;
					continue;
				}
				else if(item.Vector.IsParallel(retItem.Vector,ref isParallelVector) && !isParallelVector)
				{
					continue;
				}
				return null;
			}
			// A copy is returned only when an item along the z axis was seen and a non-z item
			// exists, so the stored item can't be changed through the result.
			if(isParallel && retItem != null) 
			{
				ChainedItem copy = new ChainedItem();
				copy.Copy(retItem);
				return copy;
			}
			return null;
		}
		/// <summary>
		/// 全設備延長アイテム取得
		/// </summary>
		/// <returns>ChainedItem</returns>
		public	ChainedItems GetExtendChainedItems()
		{
			// Collects copies of the items that report IsExtend; Add then copies them again.
			ChainedItems retItems = new ChainedItems();
			if(chainedItems == null)	return retItems;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.IsExtend())
				{
					ChainedItem copy = new ChainedItem();
					copy.Copy( item);
					retItems.Add(copy);
				}
			}
			return retItems;
		}
		/// <summary>
		/// 全設備アイテム取得
		/// </summary>
		/// <returns>ChainedItem</returns>
		public	ChainedItems GetFreeChainedItems()
		{
			// Collects copies of items with a negative No.
			ChainedItems retItems = new ChainedItems();
			if(chainedItems == null)	return retItems;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.No < 0)
				{
					ChainedItem copy = new ChainedItem();
					copy.Copy( item);
					retItems.Add(copy);
				}
			}
			return retItems;
		}
		/// <summary>
		/// 外径EmptyのChainedItemのNo
		/// </summary>
		/// <returns></returns>
		public short GetEmptyOutsideSize()
		{
			// Returns 0 as "not found" here, unlike the -1 used by the Find methods, because Add
			// refuses No zero.
			if(chainedItems == null)	return 0;
			foreach(ChainedItem item in chainedItems.Values)
			{
				Size size = item.Size;
				if(size == null)	continue;
				if(size.IsEmptyOutsideSize())
				{
					return item.No;
				}
			}
			return 0;
		}
		/// <summary>
		/// ベクトル同一カウント
		/// </summary>
		/// <param name="vector">比較ベクトル</param>
		/// <returns>カウント</returns>
		public int GetSameVectorCount(Point vector)
		{
			// Counts both LRVector and LUVector for each item, so one item can add 2 to the total.
			if(chainedItems == null)	return 0;
			int count = 0;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				Point vecLR = chainedItem.LRVector;
				if(vecLR.IsParallel(vector))
				{
					count++;
				}
				Point vecLU = chainedItem.LUVector;
				if(vecLU.IsParallel(vector))
				{
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// 指定2点間の方向がベクトルと平行かどうか
		/// </summary>
		/// <param name="no1">No1</param>
		/// <param name="no2">No2</param>
		/// <param name="vector">比較ベクトル</param>
		/// <returns>true:平行、false:平行でない</returns>
		public bool IsParallelChainedItemPoint(short no1,short no2,Point vector)
		{
			// An empty vector gives false. The direction tested runs from the no2 point to the no1
			// point.
			if(chainedItems == null)	return false;
			if(vector.IsEmpty())	return false;
			ChainedItem findItem1 = null;
			ChainedItem findItem2 = null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				short n = chainedItem.No;
				if(n == no1)
				{
					findItem1 = chainedItem;
				}
				if(n == no2)
				{
				 	findItem2 = chainedItem;
				}
			}
			if(findItem1 != null && findItem2 != null)
			{
				Point vec = findItem1.Point - findItem2.Point;
				return vec.IsParallel(vector);
			}
			return false;
		}
		/// <summary>
		/// 点に最も近いChainedItem取得
		/// </summary>
		/// <returns></returns>
		public ChainedItem GetNearPointChainedItem(Point point)
		{
			// Special case for exactly two non-extension items at keys 1 and 2; every other layout
			// uses the general nearest search below.
			if(chainedItems != null && chainedItems.Count != 0)
			{
				ChainedItem retItem = null;
				ChainedItem item1  = null;
				if(chainedItems.ContainsKey((short)1))
				{
					 item1 = chainedItems[(short)1];
				}
				if(item1 != null && item1.IsExtend())
					 item1 = null;
				ChainedItem item2  = null;
				if(chainedItems.ContainsKey((short)2))
				{
					item2 = chainedItems[(short)2];
				}
				if(item2 != null && item2.IsExtend())
					item2 = null;

				if(item1 != null && item2 != null && chainedItems.Count == 2)
				{
					// When the two points coincide, distance does not decide; the connect-end item
					// 1 is preferred, otherwise item 2.
					if(Calc.IsNearZero(item1.Point.Distance(item2.Point)))
					{
						if(item1.ConnectEnd)
						{
							retItem = item1;
						}
						else
						{
							retItem = item2;
						}
					}
					else 
					{
						// Ties in distance go to item 1.
						if(point.Distance(item1.Point) <=  point.Distance(item2.Point))
						{
							retItem = item1;
						}
						else
						{
							retItem = item2;
						}
					}
				}
				else
				{
					double nearLength = -1;
					ChainedItem nearItem = null;
					foreach(ChainedItem item in chainedItems.Values)
					{
						// A point near the query point returns at once; otherwise the smallest
						// distance wins, and ties keep the earlier item.
						if(item.Point.IsNear(point))
						{
							retItem = item;
							break;
						}
						else
						{
							double length = item.Point.Distance(point);
							if(nearLength < 0)
							{
								nearLength =  length;
								nearItem = item;
							}
							else if(length < (nearLength))
							{
								nearLength =  length;
								nearItem = item;
							}
						}
					}
					if(retItem == null) retItem = nearItem;
				}
				return retItem;
			}
			return null;
		}
		/// <summary>
		/// 垂直電機チェーンアイテム取得
		/// </summary>
		/// <returns></returns>
		public ChainedItem GetVerticalElChainedItem()
		{
			// Returns the stored item itself, not a copy, for the first item with a non-zero Z
			// component and an electrical size category.
			if(chainedItems == null) return null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(!Calc.IsNearZero(chainedItem.Vector.Z) && chainedItem.Size.IsElCategory())
				{
					return chainedItem;
				}
			}
			return null;
		}
		/// <summary>
		/// 梱包タイプチェーンアイテム取得
		/// </summary>
		/// <returns></returns>
		public ChainedItem GetPackingConnectTypeItem()
		{
			// Unlike the vertical electrical lookup, this returns a copy.
			if(chainedItems == null) return null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(chainedItem.IsPackingConnectType())
				{
					ChainedItem item = new ChainedItem();
					item.Copy(chainedItem);
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// NotchFlange継手タイプチェーンアイテム取得
		/// </summary>
		/// <returns></returns>
		public ChainedItem GetNotchFlangeConnectTypeItem()
		{
			// Returns a copy of the first notch flange item.
			if(chainedItems == null) return null;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(chainedItem.IsNotchFlangeConnectType())
				{
					ChainedItem item = new ChainedItem();
					item.Copy(chainedItem);
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// 設備の最低高さ取得
		/// </summary>
		/// <param name="bottomHeight">設備の最低高さ</param>
		/// <param name="vector">ベクトル</param>
		/// <returns>true:取得、false:取得失敗</returns>
		public bool GetBottomPipeHeight(ref double bottomHeight,ref Point vector)
		{
			// The first item always overwrites the incoming bottomHeight, so the value passed in
			// is never used as a starting limit; the lowest height wins, and ties keep the earlier
			// item.
			if(chainedItems != null && chainedItems.Count != 0)
			{
				bool isDefa = false;
				foreach(ChainedItem item in chainedItems.Values)
				{
					double height = item.GetCellBottomPipeHeight();
					if(!isDefa || bottomHeight > height)
					{
						bottomHeight = height;
						vector = item.Vector;
						isDefa = true;
					}
				}
				return isDefa;
			}
			return false;
		}
		/// <summary>
		/// FlangeConnectタイプ設備検索
		/// </summary>
		/// <returns>検索番号</returns>
		public List<short> GetNumbers_forFlangeConnectType()
		{
			// Lists the Nos of flange connect items in enumeration order.
			List<short> retList = new List<short>();
			if(chainedItems == null) return retList;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(chainedItem.IsFlangeConnectType())
				{
					retList.Add(chainedItem.No);
				}
			}
			return retList;
		}
		/// <summary>
		/// DelWeldConnectタイプ設備検索
		/// </summary>
		/// <returns>検索番号</returns>
		public List<short> GetNumbers_forDelWeldConnectType()
		{
			// Lists the Nos of del-weld connect items in enumeration order.
			List<short> retList = new List<short>();
			if(chainedItems == null) return retList;
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(chainedItem.IsDelWeldConnectType())
				{
					retList.Add(chainedItem.No);
				}
			}
			return retList;
		}
		/// <summary>
		/// Laceway検索
		/// </summary>
		/// <param name="shapeType">形状タイプ</param>
		/// <returns>対象タイプ</returns>
		public string GetElShapeType(string shapeType)
		{
			// Looks only at the first enumerated item, because of the unconditional break. For
			// busway or raceway sizes, "L-90" or "T-90" in the shape type becomes "X-90"; for
			// example, "L-90A" gives "X-90A". Otherwise the result is an empty string.
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Size.IsElBusductCategory() || item.Size.IsElLacewayCategory())
				{
					if(shapeType.Contains("L-90"))
					{
						return shapeType.Replace("L-90","X-90");
					}
					else if(shapeType.Contains("T-90"))
					{
						return shapeType.Replace("T-90","X-90");
					}
				}
				break;
			}
			return "";
		}
		/// <summary>
		/// ダクトの最大サイズ取得
		/// </summary>
		/// <returns>最大サイズ、無い時はnull</returns>
		public Size GetMaxDuctSize()
		{
			// Copies the duct size with the largest MaxSize, where ties keep the first; null when
			// no duct size is above zero.
			if(chainedItems == null)	return null;
			double maxSize = 0;
			Size retSize = new Size();
			foreach(ChainedItem item in chainedItems.Values)
			{
				Size size = item.Size;
				if(size != null && size.IsDuctCategory())
				{
					double itemSize = item.Size.MaxSize;
					if(itemSize > maxSize)
					{
						retSize.Copy(item.Size);
						maxSize = itemSize;
					}
				}
			}
			if(maxSize != 0)	return retSize;
			return null;
		}
		/// <summary>
		/// 同サイズの設備アイテム取得
		/// </summary>
		/// <param name="findSize">検索サイズ</param>
		/// <param name="sizetable">設備サイズ</param>
		public	ChainedItems GetSameSizeChainedItems(Size findSize,SizeTable sizetable)
		{
			// Every stored item needs a non-null Size for the comparison; matches are returned as
			// copies.
			ChainedItems retItems = new ChainedItems();
			if(chainedItems == null)	return retItems;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.Size.IsEquals(findSize,sizetable))
				{
					ChainedItem copy = new ChainedItem();
					copy.Copy( item);
					retItems.Add(copy);
				}
			}
			return retItems;
		}
		/// <summary>
		/// 同目的名前設備アイテム取得
		/// </summary>
		/// <param name="systemPurposeType">目的名</param>
		public	ChainedItems GetSamePurposeNameChainedItems(string systemPurposeType)
		{
			// Exact purpose-name matches are returned as copies.
			ChainedItems retItems = new ChainedItems();
			if(chainedItems == null)	return retItems;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.PurposeName == systemPurposeType)
				{
					ChainedItem copy = new ChainedItem();
					copy.Copy( item);
					retItems.Add(copy);
				}
			}
			return retItems;
		}
		/// <summary>
		/// 同ポイントの№を取得
		/// </summary>
		/// <param name="point">探索ポイント</param>
		/// <returns>-1:見つからない</returns>
		public short GetSamePointNo(Point point)
		{
			// Returns the dictionary key of the first point near the query point.
			if(chainedItems == null)	return -1;
			foreach(short no in chainedItems.Keys)
			{
				if(chainedItems[no].Point.IsNear(point))
				{
					return no;
				}
			}
			return -1;
		}


		/// <summary>
		/// 現在の設備を最新設備に変更して置き換え用のマトリックス取得
		/// </summary>
		/// <param name="newPartsItems">最新設備リスト</param>
		/// <returns>変更分の回転行列</returns>
		public Matrix GetReplacementPartsMatrix(ChainedItems newPartsItems)
		{
			// Finds a rotation about Z that best turns the new parts onto this set; identity when
			// either set is empty or no candidate is found.
			Matrix retMatrix = Matrix.Identity;
			if(chainedItems == null || chainedItems.Count == 0)	return retMatrix;
			if(newPartsItems == null || newPartsItems.Count == 0)	return retMatrix;
			int maxcount = 0;
			double value = 0;
			foreach(ChainedItem item in chainedItems.Values)
			{
				Point zVector = Point.ZVector;
				// Only horizontal items that are not extensions and have ONEWAY scope can suggest
				// a rotation.
				if(item.Vector.IsParallel(zVector))	continue;
				if(item.IsExtend())	continue;
				if(ChainedItem.ConnectScope.ONEWAY != item.Scope)	continue;
				string searchType = item.PurposeName;
				Point point = Point.Empty;
				List<short> numbers = newPartsItems.FindPurposeTypes(searchType,false,false,point);
				if(numbers == null || numbers.Count <= 0)
				{
					continue;
				}
				ChainedItem matchItem = null;
				// Takes the first horizontal new item that has the same purpose name.
				for(int ix = 0 ; ix < numbers.Count ; ++ix)
				{
					if(newPartsItems[numbers[ix]] != null)
					{
						Point zVector2 = Point.ZVector;
						if(!newPartsItems[numbers[ix]].Vector.IsParallel(zVector2))
						{
							matchItem = newPartsItems[numbers[ix]];
							break;
						}
					}
				}
				if(matchItem == null)	continue;
				// The rotation by the measured angle is tested on the match vector; if it does not
				// then point the same way as the item in XY, the opposite sign is used.
				double revise = item.Vector.AngleXY(matchItem.Vector);
				Matrix mat = Matrix.RotationZ(revise);
				Point v = matchItem.Vector * mat;
				if(!item.Vector.IsSameDirectionXY(v))
				{
					revise = -revise;
				}
				revise = Angle.Revise360(revise);
				mat = Matrix.RotationZ(revise);
				ChainedItems cloneItems = new ChainedItems();
				// Rotates a clone so the caller's newPartsItems stay unchanged.
				cloneItems.Copy(newPartsItems);
				cloneItems.Rotate(mat);
				int count = GetSamePurposeNameAndVector(cloneItems);
				// maxcount == 0 lets the first candidate win even when it scores zero; after that,
				// a higher count wins.
				if(maxcount == 0 || maxcount < count)
				{
					maxcount = count;
					retMatrix = mat;
					value = revise;
				}
				else if(maxcount == count)
				{
					// On an equal score, a rotation near 0 replaces one near 180 degrees.
					if(Angle.IsNear(value,180d) && Angle.IsNear(revise,0))
					{
						retMatrix = mat;
						value = revise;
					}
				}
			}
			return retMatrix;
		}
		/// <summary>
		/// 同目的名前かつ同方向の設備アイテム数取得
		/// </summary>
		/// <param name="checkItems">比較設備アイテム</param>
		public	int GetSamePurposeNameAndVector(ChainedItems checkItems)
		{
			// Counts distinct check items that match a horizontal, non-extension item here by
			// purpose name and XY direction.
			if(chainedItems == null || chainedItems.Count == 0)	return 0;
			if(checkItems == null || checkItems.Count == 0)	return 0;
			List<short> useCheckNo = new List<short>();
			foreach(ChainedItem item in chainedItems.Values)
			{
				Point zVector = Point.ZVector;
				if(item.Vector.IsParallel(zVector))	continue;
				if(item.IsExtend())	continue;
				string searchType = item.PurposeName;
				Point point = Point.Empty;
				List<short> numbers = checkItems.FindPurposeTypes(searchType,false,false,point);
				if(numbers == null || numbers.Count <= 0)
				{
					continue;
				}
				for(int ix = 0 ; ix < numbers.Count ; ++ix)
				{
					// A check item counts only once, but one item here may claim several check
					// items.
					if(useCheckNo.Contains(numbers[ix]))	continue;
					if(checkItems[numbers[ix]] != null)
					{
						Point zVector2 = Point.ZVector;
						if(!checkItems[numbers[ix]].Vector.IsParallel(zVector2))
						{
							if(item.Vector.IsSameDirectionXY(checkItems[numbers[ix]].Vector))
							{
								useCheckNo.Add(checkItems[numbers[ix]].No);
							}
						}
					}
				}
			}
			return useCheckNo.Count;
		}
		/// <summary>
		/// 始点と終点が一致しているかどうか
		/// </summary>
		/// <param name="checkItems">比較chainedItems</param>
		/// <returns>true:一致、false:一致しない</returns>
		public bool IsNearShapeJointChainedItems(ChainedItems checkItems)
		{
			// Needs equal counts and every No present in both sets. A position mismatch is allowed
			// only for 1 against 2 and 3 against 4 when the swapped partner passes
			// IsEqualsJointItem; for example, check item 2 standing where item 1 is.
			if(chainedItems != null && checkItems != null)
			{
				if(chainedItems.Count != checkItems.Count)
				{
					return false;
				}
				if(chainedItems.Count > 0)
				{
					foreach(short no in chainedItems.Keys)
					{
						ChainedItem item = chainedItems[no];
						ChainedItem check = checkItems[no];
						if(check != null)
						{
							if(!item.Point.IsNear(check.Point))
							{
								if(no == 1)
								{
									ChainedItem item2 = checkItems[2];
									if(item2 == null || !item.IsEqualsJointItem(item2))
									{
										return false;
									}
								}
								else if(no == 2)
								{
									ChainedItem item2 = checkItems[1];
									if(item2 == null || !item.IsEqualsJointItem(item2))
									{
										return false;
									}
								}
								else if(no == 3)
								{
									ChainedItem item2 = checkItems[4];
									if(item2 == null || !item.IsEqualsJointItem(item2))
									{
										return false;
									}
								}
								else if(no == 4)
								{
									ChainedItem item2 = checkItems[3];
									if(item2 == null || !item.IsEqualsJointItem(item2))
									{
										return false;
									}
								}
								else
								{
									return false;
								}
							}
						}
						else
						{
							return false;
						}
					}
				}
			}
			else
			{
				// A null map on either side gives false.
				return false;
			}
			return true;
		}
		/// <summary>
		/// Breaks the line at item points that lie on it and returns the longest piece. For
		/// example, S=(0,0), E=(10,0) and items at x=3 then x=4 give points 0,3,4,10 and pieces
		/// 3,1,6, so (4,0)-(10,0) is returned.
		/// </summary>
		public Line GetMaxDistanceOnLinePoint(Line onLine)
		{
			// A null map returns the input line unchanged.
			if(chainedItems == null) return onLine;
			List<Point> points = new List<Point>();
			points.Add(onLine.S);
			points.Add(onLine.E);
			foreach(ChainedItem item in chainedItems.Values)
			{
				// Each point is inserted into the first piece it lies on, which keeps the list in
				// order along the line.
				for(int ix = 1 ; ix < points.Count ; ++ix)
				{
					Point end = points[ix];
					Point start = points[ix - 1];
					Line line = new Line(start,end);
					if(line.IsOnLine(item.Point))
					{
						points.Insert(ix,item.Point);
						break;
					}
				}
				
			}
	
			Point end1 = points[1];
			Point start1 = points[0];
			Line retLine = new Line(start1,end1);

			for(int ix = 2 ; ix < points.Count ; ++ix)
			{
				Point end = points[ix];
				Point start = points[ix - 1];
				Line checkLine = new Line(start,end);
				// A longer piece replaces the current best; ties keep the earlier one.
				if(checkLine.Length() > retLine.Length())
				{
					retLine = checkLine;
				}
			}
			return retLine;
		}
		/// <summary>
		/// ダクト部品アイテムのクロスポイント取得処理
		/// </summary>
		/// <param name="normal">ノーマルベクトル</param>
		/// <returns>クロスポイント</returns>
		public Point GetDuctPartsItemsCrossPoint(Point normal)
		{
			// Starts from normal projected through item 1 and replaces it with the crossing of
			// item 1's line and each non-parallel item's line; the last crossing found wins.
			// Without key 1, normal is returned unchanged.
			if(chainedItems != null && chainedItems.ContainsKey(1))
			{
				ChainedItem item1 =  chainedItems[1];
				Point point = item1.Project(normal);
				foreach(ChainedItem item2 in chainedItems.Values)
				{
					if(item2.No == 1)	continue;
					if(item1.Vector.IsParallel(item2.Vector))
					{
						continue;
					}
					Line lineCross = new Line();
					Point v2p2 = item2.Point + item2.Vector;
					Point v1p2 = item1.Point + item1.Vector;
					if(Line.GetCrossPoint(item1.Point,v1p2,item2.Point,v2p2,ref lineCross))
					{
						point = lineCross.S;
					}
				}
				return point;
			}
			return normal;
		}
		/// <summary>
		/// すべての設備点と基点平行かどうか
		/// </summary>
		/// <param name="basePoint"></param>
		/// <returns></returns>
		public bool IsBasePointExtensionOfAllPoints(Point basePoint)
		{
			// Every unconnected item's line must pass through basePoint; connect-end items are not
			// checked.
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(!chainedItem.ConnectEnd)
				{
					Point project = chainedItem.Project(basePoint);
					if(!project.IsNear(basePoint))
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// 軸ロック回転可能かどうか
		/// </summary>
		/// <param name="basePoint">基点</param>
		/// <param name="vector">ベクトル</param>
		/// <returns></returns>
		public bool CanAxisRotate(Point basePoint,Point vector)
		{
			// Each unconnected item must not be an extension, must pass through basePoint, must be
			// parallel to the axis, and must have a pipe or circle duct size.
			foreach(ChainedItem chainedItem in chainedItems.Values)
			{
				if(!chainedItem.ConnectEnd)
				{
					if(chainedItem.IsExtend())	return false;
					Point project = chainedItem.Project(basePoint);
					if(!project.IsNear(basePoint))
					{
						return false;
					}
					if(!chainedItem.Vector.IsParallel(vector))
					{
						return false;
					}
					Size size = chainedItem.Size;
					if(size == null)	return false;
					if(!size.IsPipeType() && !chainedItem.Size.IsCircleDuctType())	return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 文字化
		/// </summary>
		/// <returns>文字化</returns>
		public override string ToString()
		{
			// Walks keys 1, 2, 3... and stops at the first gap; for example, keys 1, 2 and 4 list
			// only 1 and 2.
			string str = "";
			if(chainedItems != null)
			{
				int ix = 1;
				if(chainedItems.ContainsKey(1))
				{
					short no = 1;
					do
					{
						str += ":["+ix+"]" + chainedItems[no].Size.ToString();
						no = (short)(++ix);
					}
					while(chainedItems.ContainsKey(no));
				}
			}
			return "設備チェーン情報 " + str;
		}
		/// <summary>
		/// コンパイラがforeach文へwhile文を展開するのはIEnumeratorのため、
		/// 戻り値がIEnumeratorとできないと、他メソッドのforeachを使用できなくなるから
		/// 注記：何も受信していない状態で返すと、GetEnumeratorで作ったものを呼んでいる先が
		/// 解放なのでnullのDictionaryを返して対応
		/// </summary>
		/// <returns>Dictionary</returns>
		public virtual System.Collections.IEnumerator GetEnumerator()
		{
			// Yields KeyValuePair<short, ChainedItem> entries from the map, not bare items; a null
			// map gives an empty enumerator.
			return (System.Collections.IEnumerator)(chainedItems == null ? new Dictionary<short, ChainedItem>().GetEnumerator() : chainedItems.GetEnumerator());
		}
		/// <summary>
		/// キー取得
		/// </summary>
		public Dictionary<short, ChainedItem>.KeyCollection Keys
		{
			get
			{
				// Goes through the Dictionary property, so the live key view is returned.
				return Dictionary.Keys;
			}
		}
		/// <summary>
		/// チェーン取得
		/// </summary>
		public Dictionary<short, ChainedItem>.ValueCollection Values
		{
			get
			{
				// Live view of the stored items, not copies.
				return Dictionary.Values;
			}
		}
		/// <summary>
		/// 冷媒管タイプのサイズを含むかどうか判定
		/// </summary>
		public	bool IsRefrigerantPipeSizeConvert()
		{
			// True when any item has a refrigerant pipe size.
			if(chainedItems == null)	return false;
			foreach(ChainedItem item in chainedItems.Values)
			{
				Size size = item.Size;
				if(size != null && size.IsRefrigerantPipeType())
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// 冷媒管サイズ変換
		/// </summary>
		public	void RefrigerantPipeSizeConvert()
		{
			// Every item needs a non-null Size; one pipe type name is also renamed.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.Size.RefrigerantPipeSizeConvert();
					if( item.PipeTypeName == "冷媒管ペアチューブ")
					{
						item.PipeTypeName = "冷媒管(2管式)";
					}
				}
			}
		}
		/// <summary>
		/// 単線変換のEL（全)値更新
		/// </summary>
		public void SingleLengthZeroConvert()
		{
			// Sets SingleLength to zero on every item.
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					item.SingleLength = 0;
				}
			}
		}

		/// <summary>
		/// 旧目的名が変更されているかどうか
		/// </summary>
		public	bool IsPurposeTypeConvert()
		{
			// Checks the same five old purpose names that GetConvertPurposeType maps, so the two
			// lists must be kept in step.
			if(chainedItems == null)	return false;
			foreach(ChainedItem item in chainedItems.Values)
			{
				if(item.PurposeName == "膨張(空調)")
				{
					return true;
				}
				else if(item.PurposeName == "膨張(衛生)")
				{
					return true;
				}
				else if(item.PurposeName == "スプリンクラ")
				{
					return true;
				}
				else if(item.PurposeName == "ガス")
				{
					return true;
				}
				else if(item.PurposeName == "液化石油ガス")
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		///　旧目的名称を新目的タイプへ変換
		/// </summary>
		public void PurposeTypeConvert()
		{
			if(chainedItems != null)
			{
				foreach(ChainedItem item in chainedItems.Values)
				{
					// Names that have no mapping come back unchanged.
					item.PurposeName = ChainedItems.GetConvertPurposeType(item.PurposeName);
				}
			}
		}
		/// <summary>
		///　旧目的名称を新目的タイプへ変換
		/// </summary>
		public static string GetConvertPurposeType(string oldType)
		{
			// Maps each of five old purpose names to its new name; any other name is returned as
			// given.
			if(oldType == "膨張(空調)")
			{
				return "膨張管(空調)";
			}
			else if(oldType == "膨張(衛生)")
			{
				return "膨張管(衛生)";
			}
			else if(oldType == "スプリンクラ")
			{
				return "スプリンクラー";
			}
			else if(oldType == "ガス")
			{
				return "都市ガス";
			}
			else if(oldType == "液化石油ガス")
			{
				return "液化石油ガス(LPG)";
			}
			return oldType;
		}
		/// <summary>
		///　角ダクトタイプのサイズ変換
		/// </summary>
		public ChainedItems GetRectDuctTypeSizeConvert()
		{
			// Returns converted copies of only the items that need rect duct conversion, or null
			// when the map is null or no item needs it; the stored items are not changed.
			if(chainedItems == null)	return null;
			ChainedItems retItems = new ChainedItems();
			foreach(ChainedItem item in chainedItems.Values)
			{
				Size size = item.Size;
				if(size != null && size.IsRectDuctTypeSizeConvert())
				{
					ChainedItem copy = new ChainedItem();
					copy.Copy( item);
					retItems.Add(copy);
				}
			}
			if(retItems.Count == 0)	return null;
			foreach(ChainedItem item in retItems.Values)
			{
				item.Size.RectDuctTypeSizeConvert();
			}
			return retItems;
		}
	}
}
