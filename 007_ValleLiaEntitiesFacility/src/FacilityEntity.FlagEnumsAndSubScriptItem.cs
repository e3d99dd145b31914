/*
 * Defines the facility entity's type, display-level, seismic-item and flange flag enums, plus a
 * nested subscript item that handles copy remapping, display, debugging and data conversion for
 * one subscript. The item keeps a text primitive and five optional dictionaries keyed by viewport
 * ID: offsets, normals, vectors, sizes and magnifications. ReplacedEntityID rewrites each
 * dictionary after a copy using one shared scheme. GetSubScriptPrimitive reads the same
 * per-viewport data back through accessors to place a copy of the primitive in one viewport. The
 * conversion methods adjust the stored primitive and the size dictionary when older data is
 * loaded.
 */
using System;
using System.Collections.Generic;
using _TEXT = ValleLia.Drawing.Text;
#region Using Directives

using ValleLia.Databases;
using ValleLia.Math;

#endregion Using Directives

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 機器類線図エンティティ
	/// </summary>
	public abstract partial class FacilityEntity : PartsEntity
		, IMove
		, IRotate
		, IScale
		, IReverse
		, IDeleteRange
		, IModifyPieceMove
		, IModifyPieceRotate
		, IModifyPieceDelete
		, IContainerMove
		, IRouteInfomation
		, IBaseFloorName
		, IPrivateViewport
		, IElBoard
		, ISymbolSubscript
		, ISharedViewport
	{
		#region EntityTypeFlag
		/// <summary>
		/// 機器類線図エンティティのタイプフラグ
		/// </summary>
		public enum EntityTypeFlag
		{
			/// <summary>
			/// 制御系統図タイプ or 配管図タイプ or 環境系統図 ※ この中に１のみの属性は無い
			/// </summary>
			Pipe = 0,
			/// <summary>
			/// ダクト図タイプ ※ この中に０のみの属性は無い
			/// </summary>
			Duct = 1,
			/// <summary>
			/// 電気単線図タイプ ※ この中に０,１のいずれの属性も無い
			/// </summary>
			Electric3D = 2,
			/// <summary>
			/// 電気配線図タイプ ※ この中に０,１のいずれの属性も無い
			/// </summary>
			ElectricWire = 3
		}
		#endregion EntityTypeFlag

		#region DisplayLevelFlag
		/// <summary>
		/// 表示レベルフラグ
		/// </summary>
		public enum DisplayLevelFlag
		{
			/// <summary>
			/// 表示オブジェクトを全て表示する
			/// </summary>
			Normal = 0,
			/// <summary>
			/// 表示オブジェクト一部を非表示とする
			/// </summary>
			Simple = 1,
			/// <summary>
			/// 表示オブジェクトを極力、非表示とする
			/// </summary>
			MoreSimple = 2
		}
		#endregion DisplayLevelFlag

		#region CEQDataTypeFlag
		/// <summary>
		/// キューブ耐震アイテムタイプフラグ
		/// </summary>
		public enum CEQDataTypeFlag
		{
			/// <summary>
			/// 数値が未設定の場合
			/// </summary>
			Unknown = 0,
			/// <summary>
			/// 配管類(弾性支持部材)
			/// </summary>
			Pipe = 1,
			/// <summary>
			/// ダクト類(弾性支持部材)
			/// </summary>
			Duct = 2,
			/// <summary>
			/// 電気類
			/// </summary>
			Electric = 3,
			/// <summary>
			/// 機器類
			/// </summary>
			Machine = 4,
			/// <summary>
			/// 建築部材類
			/// </summary>
			Architecture = 5,
			/// <summary>
			/// 空調機器
			/// </summary>
			AirConditioner = 6
		}
		#endregion CEQDataTypeFlag

		#region FlangeTypeFlag
		/// <summary>
		/// フランジ型式フラグ
		/// </summary>
		public enum FlangeTypeFlag : int
		{
			/// <summary>
			/// Names and values run in opposite order: Flange3 is 0 and Flange0 is 2. Code
			/// converting a stored int must therefore go by the value, not by the digit in the
			/// name.
			/// </summary>
			Flange3 = 0,
			Flange1 = 1,
			Flange0 = 2,
			/// <summary>
			/// 無し
			/// </summary>
			None = 3
		}
		#endregion FlangeTypeFlag

		#region シリアル化
		/// <summary>
		/// 配管類線図記号添え字
		/// </summary>
		private partial class SymbolSubScriptItem
		{
			#region 公開メソッド

			#region ReplacedEntityID
			/// <summary>
			/// 複写後に旧IDを新IDに置き換えます。
			/// </summary>
			/// <param name="info">複写情報</param>
			public void ReplacedEntityID( ReplacedInformation info )
			{
				#region オフセット
				// A null dictionary is skipped and stays null. Otherwise a new dictionary is
				// built: each old key found in info.Dictionary is re-keyed to its mapped ID, and
				// keys without a mapping are dropped. Example: Offsets {5:A, 7:B}, Dictionary
				// {5→12} and CopyViewportID 0 give {12:A}.
				if ( this.Offsets != null )
				{
					// 複写元オフセット保持用
					bool isInfoX = false;
					Point infoX = new Point();

					// 辞書初期化
					Dictionary<UInt32, Point> newOffsets =
						new Dictionary<UInt32, Point>();

					// 複写ビューポートに対応するビューポートオフセット存在チェック
					// --> 存在する場合、複写後ビューポートIDに対して正しいオフセットを発行する
					foreach ( UInt32 viewportID in this.Offsets.Keys )
					{
						// 複写元オフセット退避
						if ( viewportID == info.CopyViewportID )
						{
							// The copy source's value is saved here because the source key need
							// not appear in info.Dictionary. Without this save, the value would be
							// lost when the dictionary is rebuilt.
							infoX = this.Offsets[viewportID];
							isInfoX = true;
						}

						// 存在チェック
						if ( info.Dictionary.ContainsKey( viewportID ) )
						{
							Point x = this.Offsets[viewportID];
							newOffsets[info.Dictionary[viewportID]] = x;
						}
					}

					// 「複写」の場合
					if ( info.CopyViewportID != 0 )
					{
						// A nonzero CopyViewportID marks a copy. If the source viewport had an
						// offset, it is given to every nonzero ID in ViewportSameNameIDs. If it
						// had none, those IDs lose any remapped entry. Example: CopyViewportID 5,
						// Offsets {5:A} and SameName {0, 20} yield {20:A}.
						if ( isInfoX )
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写元のオフセットを引き継ぐ
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( id != 0 )
								{
									// The indexer overwrites any value the remapping loop already
									// stored under this ID, so the source viewport's value wins.
									newOffsets[id] = infoX;
								}
							}
						}
						else
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写先でオフセットを削除
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								// ID 0 is treated as no viewport and is never removed or added.
								if ( ( id != 0 ) && newOffsets.ContainsKey( id ) )
								{
									newOffsets.Remove( id );
								}
							}
						}
					}

					// 設定
					this.Offsets = newOffsets;
				}
				#endregion

				#region 法線ベクトル
				// Normals are remapped with the same steps as offsets: re-key through
				// info.Dictionary, then copy the source value to, or remove it from, the same-name
				// viewports.
				if ( this.Normals != null )
				{
					// 複写元法線ベクトル保持用
					bool isInfoNormal = false;
					Point infoNormal = new Point();

					// 辞書初期化
					Dictionary<UInt32, Point> newNormals =
						new Dictionary<UInt32, Point>();

					// 複写ビューポートに対応する法線ベクトル存在チェック
					// --> 存在する場合、複写後ビューポートIDに対して正しい法線ベクトルを発行する
					foreach ( UInt32 viewportID in this.Normals.Keys )
					{
						// 複写元法線ベクトル退避
						if ( viewportID == info.CopyViewportID )
						{
							infoNormal = this.Normals[viewportID];
							isInfoNormal = true;
						}

						// 存在チェック
						if ( info.Dictionary.ContainsKey( viewportID ) )
						{
							Point x = this.Normals[viewportID];
							newNormals[info.Dictionary[viewportID]] = x;
						}
					}

					// 「複写」の場合
					if ( info.CopyViewportID != 0 )
					{
						if ( isInfoNormal )
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写元の法線ベクトルを引き継ぐ
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( id != 0 )
								{
									newNormals[id] = infoNormal;
								}
							}
						}
						else
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写先で法線ベクトルを削除
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( ( id != 0 ) && newNormals.ContainsKey( id ) )
								{
									newNormals.Remove( id );
								}
							}
						}
					}

					// 設定
					this.Normals = newNormals;
				}
				#endregion

				#region ベクトル
				// Vectors follow the same remap-then-copy scheme as offsets and normals.
				if ( this.Vectors != null )
				{
					// 複写元ベクトル保持用
					bool isInfoVector = false;
					Point infoVector = new Point();

					// 辞書初期化
					Dictionary<UInt32, Point> newVectors =
						new Dictionary<UInt32, Point>();

					// 複写ビューポートに対応するビューポートベクトル存在チェック
					// --> 存在する場合、複写後ビューポートIDに対して正しいベクトルを発行する
					foreach ( UInt32 viewportID in this.Vectors.Keys )
					{
						// 複写元ベクトル退避
						if ( viewportID == info.CopyViewportID )
						{
							infoVector = this.Vectors[viewportID];
							isInfoVector = true;
						}

						// 存在チェック
						if ( info.Dictionary.ContainsKey( viewportID ) )
						{
							Point x = this.Vectors[viewportID];
							newVectors[info.Dictionary[viewportID]] = x;
						}
					}

					// 「複写」の場合
					if ( info.CopyViewportID != 0 )
					{
						if ( isInfoVector )
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写元のベクトルを引き継ぐ
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( id != 0 )
								{
									newVectors[id] = infoVector;
								}
							}
						}
						else
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写先でベクトルを削除
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( ( id != 0 ) && newVectors.ContainsKey( id ) )
								{
									newVectors.Remove( id );
								}
							}
						}
					}

					// 設定
					this.Vectors = newVectors;
				}
				#endregion

				#region サイズ
				// Sizes are remapped the same way. The saved source size starts at 0, but it is
				// only used when isInfoSize confirms that a source entry existed.
				if ( this.Sizes != null )
				{
					// 複写元サイズ保持用
					bool isInfoSize = false;
					Double infoSize = 0;

					// 辞書初期化
					Dictionary<UInt32, Double> newSizes =
						new Dictionary<UInt32, Double>();

					// 複写ビューポートに対応するビューポートサイズ存在チェック
					// --> 存在する場合、複写後ビューポートIDに対して正しいサイズを発行する
					foreach ( UInt32 viewportID in this.Sizes.Keys )
					{
						// 複写元サイズ退避
						if ( viewportID == info.CopyViewportID )
						{
							infoSize = this.Sizes[viewportID];
							isInfoSize = true;
						}

						// 存在チェック
						if ( info.Dictionary.ContainsKey( viewportID ) )
						{
							Double size = this.Sizes[viewportID];
							newSizes[info.Dictionary[viewportID]] = size;
						}
					}

					// 「複写」の場合
					if ( info.CopyViewportID != 0 )
					{
						if ( isInfoSize )
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写元のサイズを引き継ぐ
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( id != 0 )
								{
									newSizes[id] = infoSize;
								}
							}
						}
						else
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写先でサイズを削除
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( ( id != 0 ) && newSizes.ContainsKey( id ) )
								{
									newSizes.Remove( id );
								}
							}
						}
					}

					// 設定
					this.Sizes = newSizes;
				}
				#endregion

				#region 拡大率
				// Magnifications are remapped with the same scheme as the other dictionaries.
				if ( this.Magnifications != null )
				{
					// 複写元拡大率保持用
					bool isInfoNormal = false;
					// Despite its name, infoNormal holds the source viewport's magnification here,
					// and isInfoNormal records whether that entry existed.
					Double infoNormal = 0;

					// 辞書初期化
					Dictionary<UInt32, Double> newMagnifications =
						new Dictionary<UInt32, Double>();

					// 複写ビューポートに対応するビューポート拡大率存在チェック
					// --> 存在する場合、複写後ビューポートIDに対して正しい拡大率を発行する
					foreach ( UInt32 viewportID in this.Magnifications.Keys )
					{
						// 複写元拡大率退避
						if ( viewportID == info.CopyViewportID )
						{
							infoNormal = this.Magnifications[viewportID];
							isInfoNormal = true;
						}

						// 存在チェック
						if ( info.Dictionary.ContainsKey( viewportID ) )
						{
							Double normal = this.Magnifications[viewportID];
							newMagnifications[info.Dictionary[viewportID]] = normal;
						}
					}

					// 「複写」の場合
					if ( info.CopyViewportID != 0 )
					{
						if ( isInfoNormal )
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写元の拡大率を引き継ぐ
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( id != 0 )
								{
									newMagnifications[id] = infoNormal;
								}
							}
						}
						else
						{
							// 複写先にビューポートIDが同じ名前がある場合、複写先で拡大率を削除
							foreach ( UInt32 id in info.ViewportSameNameIDs )
							{
								if ( ( id != 0 ) && newMagnifications.ContainsKey( id ) )
								{
									newMagnifications.Remove( id );
								}
							}
						}
					}

					// 設定
					this.Magnifications = newMagnifications;
				}
				#endregion
			}
			#endregion

			#region Clone
			/// <summary>
			/// Cloneメソッドで_SymbolSubScriptItemを複製し、問題がなければ、それを返す
			/// </summary>
			/// <returns>配管類線図記号添え字</returns>
			public SymbolSubScriptItem Clone()
			{
				// インスタンス生成
				SymbolSubScriptItem item =
					new SymbolSubScriptItem( this.parentEntity );
				// メンバー値をコピー
				item.Copy( this );
				// The new item gets the same parentEntity, and Copy brings over this item's member
				// values.
				return item;
			}
			#endregion

			#region GetSubScriptPrimitive
			/// <summary>
			/// 記号添え字テキストを表示する為のプリミティブを発行する。
			/// </summary>
			/// <param name="viewportID">ビューポートID</param>
			/// <returns>配管類線図記号添え字のプリミティブ</returns>
			public Primitives.Text GetSubScriptPrimitive( UInt32 viewportID )
			{
				// 制御系統図プリミティブ
				Primitives.Text primitive = this.Primitive;
				// With no primitive there is nothing to draw, so no primitive is built and null is
				// returned.
				if ( primitive == null ) return null;

				// 複写(clone)
				primitive = (Primitives.Text)primitive.Clone();

				// 設定更新
				_TEXT.Setting setting = primitive.Setting;
				// The size comes from the per-viewport size accessor, while the magnification
				// comes from this item's indexer for the same viewport.
				setting.Size         = this.get_Size( viewportID );
				setting.Magnification = this[viewportID]; // 倍率はビューポートアイテムの物を設定するする
				primitive.Setting    = setting;

				// ★配管類線図記号添え字テキストの基準点を原点に移動★
				Point offset = -primitive.BasePoint;
				// Moving by the negated base point puts the base point at the origin. For example,
				// a base point of (10,4) moves by (-10,-4). The later move by the viewport offset
				// then places the text relative to the origin rather than its stored location.
				primitive.Move( offset );

				// 法線ベクトルを設定
				Point normal = this.get_Normal( viewportID ); // 法線ベクトル
				primitive.Normal = normal;

				// 配管類線図記号添え字テキストの向きを設定
				Point _vector = this.get_Vector( viewportID );
				primitive.Vector = _vector;

				// 原点にある配管類線図記号添え字テキストの基準点をオフセット値分移動
				Point off = this.get_Offset( viewportID );
				// The offset move is applied last, after the normal and the text direction have
				// been set.
				primitive.Move( off );

				// Keeps this item reachable until the primitive has been fully built.
				GC.KeepAlive( this );
				return primitive;
			}
			#endregion

			#region GetDebugToolTipMessage_SymbolSubScriptItem
			/// <summary>
			/// 配管類線図記号添え字にマウスカーソルをかざしたときのデバック情報を発行する。
			/// </summary>
			/// <param name="viewportID">ビューポートID</param>
			/// <returns>配管類線図記号添え字にマウスカーソルをかざしたときのデバック情報</returns>
			public string GetDebugToolTipMessage_SymbolSubScriptItem( UInt32 viewportID )
			{
				// 文字列
				String message = "";

				// 配管類線図記号添え字文字
				Primitives.Text primitive = Primitive;
				// Without a primitive the message stays empty.
				if ( primitive == null ) return message;

				// 複写(clone)
				primitive = (Primitives.Text)primitive.Clone();

				// サイズ出力
				_TEXT.Setting setting = primitive.Setting;
				Double _size = setting.Size;
				// The message starts with the primitive's own size, and the view-unit size for
				// this viewport is appended after it.
				message = "primSize = " + _size.ToString();

				// 配管類線図記号添え字テキストサイズ出力
				Dictionary<UInt32, Double> sizes = this.Sizes;
				Double size;
				// The view-unit size is appended only when the dictionary exists and holds this
				// viewport. Example: primitive size 2.5 and Sizes {3:5} for viewport 3 give the
				// primitive size followed by a view-unit size of 5.
				if ( ( sizes != null ) && ( sizes.TryGetValue( viewportID, out size ) ) )
				{
					message += "　→　ビュー単位サイズ = " + size.ToString();
				}
				else
				{
					// When there is no size for this viewport, the label is appended with no value
					// after it.
					message += "　→　ビュー単位サイズ";
				}

				GC.KeepAlive( this );
				return message;
			}
			#endregion

			#region ConvertSymbolSubScript050100000
			/// <summary>
			/// 制御系統図プリミティブを内部プロパティに変換する。
			/// </summary>
			/// <returns>プリミティブがnullの場合はfalse</returns>
			public bool ConvertSymbolSubScript05010000()
			{
				// Stores the value of the Primitive property into the primitive field. When that
				// value is null, the method returns false and leaves the field unchanged.
				Primitives.Text primitive = this.Primitive;
				if ( primitive == null ) return false;

				// プリミティブ→内部プロパティ
				this.primitive = primitive;
				return true;
			}
			#endregion

			#region ConvertSymbolRatioSymbolSubScript07010000
			/// <summary>
			/// バージョン 07.01.00.00以前の制御系統図記号添え字に対して、
			/// 縮尺で変換した値をセットする。
			/// </summary>
			/// <param name="scale">縮尺</param>
			public void ConvertSymbolRatioSymbolSubScript07010000( Double scale )
			{
				// 制御系統図記号添え字 のプリミティブの大きさ変換
				if ( this.primitive != null )
				{
					// Scales the text size in place. Example: size 3 with scale 0.5 becomes 1.5,
					// and a scale of 0 makes it 0.
					_TEXT.Setting setting = this.primitive.Setting;
					setting.Size  = setting.Size * scale;
					this.primitive.Setting = setting;
				}

				// 制御系統図記号添え字 の大きさ変換
				Dictionary<UInt32, Double> sizes = this.Sizes;
				if ( sizes != null )
				{
					// The scaled values are gathered in a separate dictionary first, so the Sizes
					// dictionary is never written to while its Keys are being enumerated.
					Dictionary<UInt32, Double> newSizes = new Dictionary<UInt32, double>();
					foreach ( UInt32 viewportID in sizes.Keys )
					{
						newSizes[viewportID] = sizes[viewportID] * scale;
					}

					// 変換したサイズをセット
					foreach ( UInt32 viewportID in newSizes.Keys )
					{
						// The results are written back into the same dictionary instance, unlike
						// ReplacedEntityID, which assigns a new one. Holders of that reference
						// therefore see the scaled sizes.
						sizes[viewportID] = newSizes[viewportID];
					}
				}

				// Keeps this item reachable until the conversion finishes.
				GC.KeepAlive( this );
			}
			#endregion
			#endregion
		}
		#endregion
	}
}
