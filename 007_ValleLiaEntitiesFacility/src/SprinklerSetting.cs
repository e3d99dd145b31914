/*
 * Holds one sprinkler's drawing settings (radius, color, line width, line pattern, paint flags)
 * and the set of view IDs in which its spray circle is shown. The constructor and Clear both take
 * their values from the public static defaults, so changing a default affects later instances and
 * resets. Read and Write persist everything under names built from a caller-given key prefix.
 * ReplacedEntityID and CopyViewportInfo keep the view ID set in step when viewports are copied,
 * and TryGetShape turns the radius into a circle at a given point.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility {
	/// <summary>
	/// スプリンクラー設定クラス
	/// </summary>
	[Serializable]
	public class SprinklerSetting {
		/// <summary>デフォルトの半径</summary>
		public static int defaultRadius = 0;
		/// <summary>デフォルトの色</summary>
		public static short defaultColor = 0;
		/// <summary>デフォルトの線幅</summary>
		public static short defaultWidth = 1;
		/// <summary>デフォルトの線種</summary>
		public static short defaultPattern = 0;
		/// <summary>デフォルトの部分表示フラグ</summary>
		public static PaintFlags defaultPaint = (PaintFlags)0;

		private UInt32Collection showViewIDs;
		private int radius;
		private short color;
		private short width;
		private short pattern;
		private PaintFlags paint;

		/// <summary>コンストラクター</summary>
		public SprinklerSetting() {
			// The collection is created here and only replaced in ReplacedEntityID, so a reference
			// taken from ShowViewIDs stops tracking this object after that call.
			this.showViewIDs = new UInt32Collection();

			this.radius = defaultRadius;
			this.color = defaultColor;
			this.width = defaultWidth;
			this.pattern = defaultPattern;
			this.paint = defaultPaint;
		}

		/// <summary>表示ビューIDリスト</summary>
		public UInt32Collection ShowViewIDs { get { return this.showViewIDs; } }
		/// <summary>半径</summary>
		public int Radius { get { return this.radius; } set { this.radius = value; } }
		/// <summary>色</summary>
		public short Color { get { return this.color; } set { this.color = value; } }
		/// <summary>線幅</summary>
		public short Width { get { return this.width; } set { this.width = value; } }
		/// <summary>線種</summary>
		public short Pattern { get { return this.pattern; } set { this.pattern = value; } }
		/// <summary>部分表示フラグ</summary>
		public PaintFlags Paint { get { return this.paint; } set { this.paint = value; } }

		/// <summary>指定したビューIDのビューで表示する場合trueを返す</summary>
		/// <param name="viewID">ビューID</param>
		[IndexerName("ShowSprayWaterCircle")]
		public bool this[uint viewID] {
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				// KeepAlive keeps this object reachable until the lookup has finished; the same
				// pattern is used in the other members.
				bool result = this.showViewIDs.Contains(viewID);
				GC.KeepAlive(this);
				return result;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				// Setting true adds the view ID to the set and setting false removes it, so
				// reading the indexer afterwards reports the new state.
				if (value) {
					this.showViewIDs.Add(viewID);
				}
				else {
					this.showViewIDs.Remove(viewID);
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>指定値をコピーする</summary>
		/// <param name="source">コピー元</param>
		public void Copy(SprinklerSetting source) {
			this.radius = source.radius;

			// The existing collection is emptied and refilled rather than replaced, so this object
			// never shares its ID set with the source.
			this.showViewIDs.Clear();
			foreach (uint viewID in source.showViewIDs) {
				this.showViewIDs.Add(viewID);
			}

			this.color = source.color;
			this.width = source.width;
			this.pattern = source.pattern;
			this.paint = source.paint;
		}
		/// <summary>インスタンスのクローンを返す</summary>
		public SprinklerSetting Clone() {
			// The new object starts from the static defaults, and Copy then overwrites every
			// field.
			SprinklerSetting result = new SprinklerSetting();
			result.Copy(this);
			return result;
		}
		/////////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////////////

		/// <summary>ディクショナリから読み込む</summary>
		/// <param name="reader">ディクショナリリーダー</param>
		/// <param name="key">キー</param>
		public void Read(DictionaryReader reader, string key) {
			reader.ReadInt32(key + ".Radius", ref this.radius);
			reader.ReadInt16(key + ".Color", ref this.color);
			reader.ReadInt16(key + ".Width", ref this.width);
			reader.ReadInt16(key + ".Pattern", ref this.pattern);
			reader.ReadEnum<PaintFlags>(key + ".Paint", ref this.paint);

			// IDs read here are added to whatever the set already holds, because the set is not
			// cleared first.
			int count = 0;
			reader.ReadInt32(key + ".ShowViewIDCount", ref count);
			uint viewID = 0;
			for (int i = 0; i < count; i++) {
				// Each ID is read from a name such as "key.ShowViewID.2", which matches the
				// numbering Write uses.
				reader.ReadUInt32(key + ".ShowViewID." + i, ref viewID);
				this.showViewIDs.Add(viewID);
			}
			GC.KeepAlive(this);
		}
		/// <summary>ディクショナリに書き込む</summary>
		/// <param name="writer">ディクショナリライター</param>
		/// <param name="viewports">ビューポートコレクション</param>
		/// <param name="key">キー</param>
		public void Write(DictionaryWriter writer, Viewports viewports, string key) {
			int radius = this.radius;
			writer.WriteInt32(key + ".Radius", radius);
			short color = this.color;
			writer.WriteInt16(key + ".Color", color);
			short width = this.width;
			writer.WriteInt16(key + ".Width", width);
			short pattern = this.pattern;
			writer.WriteInt16(key + ".Pattern", pattern);
			PaintFlags paint = this.paint;
			writer.WriteEnum<PaintFlags>(key + ".Paint", paint);

			// count only advances for IDs that are written, so the saved names stay numbered 0 to
			// count-1 with no gaps even when IDs are skipped. For example, IDs {0, 5, 7} with
			// viewport 5 missing are written as ShowViewID.0 = 0 and ShowViewID.1 = 7, with a
			// count of 2.
			int count = 0;
			foreach (uint viewID in this.showViewIDs) {
				// An ID is skipped only when it is nonzero, a viewport collection was passed in,
				// and that collection has no entry for the ID. ID 0 is always kept.
				if (viewID != 0 && viewports != null && viewports[viewID] == null) {
					continue;
				}
				writer.WriteUInt32(key + ".ShowViewID." + count, viewID);
				count++;
			}
			writer.WriteInt32(key + ".ShowViewIDCount", count);
			GC.KeepAlive(this);
		}
		/////////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////////////
		/////////////////////////////////////////////////////////////////////////////

		/// <summary>複写元ビューポートの情報を移動先で適用する</summary>
		/// <param name="info">複写情報</param>
		public void ReplacedEntityID(ReplacedInformation info) {
			// 新しい表示ビューIDリストを生成する
			UInt32Collection newList = new UInt32Collection();
			// Records whether the old set contained the copy-target viewport. This decides below
			// whether same-name views are added or removed.
			bool exits = false;
			foreach (uint viewID in this.showViewIDs) {
				// 複写元のビューIDを保持していたら複写先の状態を変更する
				if (viewID == info.CopyViewportID) {
					exits = true;
				}

				// 新しい表示リストを作成する
				uint copyID = 0;
				// Old IDs that have no entry in the dictionary, or that map to 0, are dropped from
				// the new set.
				if (info.Dictionary.TryGetValue(viewID, out copyID)) {
					if (copyID != 0 && !newList.Contains(copyID)) {
						newList.Add(copyID);
					}
				}
			}

			// 移動先ビューの場合
			if (info.CopyViewportID != 0) {
				// Example: with an old set of {3, 4}, a mapping of 3→30 and 4→40, CopyViewportID 4
				// and same-name IDs {50}, the result is {30, 40, 50}. If CopyViewportID were 9 and
				// the same-name IDs were {40}, the result would be {30}.
				if (exits) {
					//移動先ビューを表示する場合はコピー元が保持する同一名称のビュー情報を追加する
					foreach (uint viewID in info.ViewportSameNameIDs) {
						if (viewID != 0 && !newList.Contains(viewID)) {
							newList.Add(viewID);
						}
					}
				}
				else {
					// 移動先ビューを表示しない場合はコピー元が保持する同一名称のビュー情報を削除する
					foreach (uint viewID in info.ViewportSameNameIDs) {
						if (viewID != 0 && newList.Contains(viewID)) {
							newList.Remove(viewID);
						}
					}
				}
			}
			this.showViewIDs = newList;
		}
		/// <summary>複写元ビューポート情報を複写先ビューポートにコピーする</summary>
		/// <param name="sourceViewportID">コピー元ビューポートID</param>
		/// <param name="copyViewportID">コピー先ビューポートID</param>
		public void CopyViewportInfo(uint sourceViewportID, uint copyViewportID) {
			// The target is removed first, so afterwards it is in the set exactly when the source
			// is. If both IDs are equal, that ID ends up removed.
			if (this.showViewIDs.Contains(copyViewportID)) {
				this.showViewIDs.Remove(copyViewportID);
			}
			if (this.showViewIDs.Contains(sourceViewportID)) {
				this.showViewIDs.Add(copyViewportID);
			}
			GC.KeepAlive(this);
		}
		/// <summary>指定した位置で自然円を返す</summary>
		/// <param name="basePoint">基準点</param>
		/// <param name="circle">自然円格納変数</param>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool TryGetShape(Point basePoint, ref Circle circle) {
			int radius = this.radius;
			// サイズが有効か調べる
			if (radius <= 0) {
				return false;
			}
			circle.Center = basePoint;
			// The circle lies in the XY plane, with its normal along Z and its reference direction
			// along X.
			circle.Normal = Point.ZVector;
			circle.Vector = Point.XVector;
			circle.Radius = radius;
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>初期設定に戻す</summary>
		public void Clear() {
			// Resets to the current static defaults, and also empties the view ID set.
			this.showViewIDs.Clear();
			this.radius = defaultRadius;
			this.color = defaultColor;
			this.width = defaultWidth;
			this.pattern = defaultPattern;
			this.paint = defaultPaint;
		}
	}
}
