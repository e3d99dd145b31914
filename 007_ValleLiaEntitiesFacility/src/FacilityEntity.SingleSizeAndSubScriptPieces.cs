/*
 * Holds a facility entity's display flags, its single-line size scales, its floor name lookup, and
 * the editing of its symbol subscripts. Every setter calls Backup only when the value really
 * changes. Any scale stored as zero reads back as 1, and the per-viewport scale is stored
 * sparsely. The size setters turn a requested size into a new scale by taking the ratio of the new
 * size to the current one. Subscript trackers are named "ReplacementTextPoint(n)" with a one-based
 * n, and ModifyPieceMove, ModifyPieceRotate and ModifyPieceDelete read n back from that name to
 * find the subscript to change. Two conversion methods adjust subscript data that was loaded from
 * older files.
 */
using ValleLia.Math;

namespace ValleLia.Entities.Facility
{
	#region FacilityEntity
	/// <summary>
	/// 設備エンティティの基底クラス
	/// </summary>
	public abstract partial class FacilityEntity :
    PartsEntity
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
		#region 呼出しIDコレクション
		/// <summary>
		/// 呼出しIDコレクション
		/// </summary>
		public System.Collections.Generic.List<uint> ViewportIDs
		{
			// The list is created on the first read, so callers always get a list they can add to,
			// and every later read returns that same list.
			get 
			{
				if(viewportIDs == null)
				{
					// 呼出しIDコレクションが未生成の場合
					viewportIDs = new System.Collections.Generic.List<uint>();
				}
				return viewportIDs;
			}
		}
		#endregion

		#region 非表示呼出しIDコレクション
		/// <summary>
		/// 非表示呼出しIDコレクション
		/// </summary>
		public System.Collections.Generic.List<uint> HideViewportIDs
		{
			get
			{
				// Uses the same lazy creation as ViewportIDs, so this getter never returns null.
				if (hideViewportIDs == null)
				{
					// 非表示呼出しIDコレクションが未生成の場合
					hideViewportIDs = new System.Collections.Generic.List<uint>();
				}
				return hideViewportIDs;
			}
		}
		#endregion

		#region 保温表示呼出しIDコレクション
		/// <summary>
		/// 保温表示呼出しIDコレクション
		/// </summary>
		public System.Collections.Generic.List<uint> InsulationDispViewportIDs
		{
			get
			{
				// Returns the field as stored, with no lazy creation, unlike the two collections
				// above.
				return insulationDispViewportIDs;
			}
		}
		#endregion

		#region 連続記号
		/// <summary>
		/// 連続記号
		/// </summary>
		public bool Single
		{
			get
			{
				return single;
			}
			set
			{
				// Backup runs only when the value differs, and always before the field is written;
				// the other flags below follow the same pattern.
				if (single != value)
				{
					Backup();
					single = value;
				}
			}
		}
        #endregion

		#region フィートの表示・非表示
		/// <summary>
		/// フィートの表示・非表示
		/// </summary>
		public bool FlowDisp
		{
			get
			{
				return flowDisp;
			}
			set
			{
				if (flowDisp != value)
				{
					Backup();
					flowDisp = value;
				}
			}
		}
		#endregion

		#region サイズ未固定
		/// <summary>
		/// サイズ未固定
		/// </summary>
		public bool UnfixedSize
		{
			get
			{
				return unfixedSize;
			}
			set
			{
				if (unfixedSize != value)
				{
					Backup();
					unfixedSize = value;
				}
			}
		}
        #endregion

		#region 単線と非単線の表示・非表示
		/// <summary>
		/// 単線と非単線の表示・非表示
		/// </summary>
		public bool SingleUnContinuumDisp
		{
			get
			{
				return singleUnContinuumDisp;
			}
			set
			{
				if (singleUnContinuumDisp != value)
				{
					Backup();
					singleUnContinuumDisp = value;
				}
			}
        }
        #endregion

		#region ダクトサイズと配管サイズの名称取得
		#region サイズ名称の取得
		/// <summary>
		/// サイズ名称の取得
		/// </summary>
		/// <returns></returns>
		public static string SizeName
		{
			get
			{
				// Returns a fixed label; SizeTypeName is also used as a property key by
				// PartsSizeType.
				return "接続口";
			}
		}
		#endregion

		#region サイズ種類名称の取得
		/// <summary>
		/// サイズ種類名称の取得
		/// </summary>
		/// <returns></returns>
		public static string SizeTypeName
		{
			get
			{
				return "接続口種類";
			}
		}
		#endregion

		#region 差込み代名称の取得
		/// <summary>
		/// 差込み代名称の取得
		/// </summary>
		/// <returns></returns>
		public static string ConnectLength
		{
			get
			{
				return "差込み代";
			}
		}

		/// <summary>
		/// 差込み代名称の取得
		/// </summary>
		/// <returns></returns>
		public static string ConnectLength2
		{
			get
			{
				return "差込み代";
			}
		}
		#endregion

		#region サイズ種類の取得
		/// <summary>
		/// サイズ種類の取得
		/// </summary>
		/// <returns></returns>
		private string PartsSizeType
		{
			get
			{
				string strPartsSizeType;

				// A route entity reads its size type from a different property key than other
				// entities.
				if (IsRoute())
				{
					// 配管ルートの場合
					strPartsSizeType = GetPropertyValue("サイズ種類");
				}
				else
				{
					// 配管ルートではない場合
					strPartsSizeType = GetPropertyValue(SizeTypeName);
				}
				// If the first lookup gives nothing, it falls back to the key SizeTypeName plus
				// ChainNumbers[0]; the result of that lookup is returned as is, even if it is
				// empty.
				if (string.IsNullOrEmpty(strPartsSizeType))
				{
					// サイズ種類の添え字が無い場合
					strPartsSizeType = GetPropertyValue(SizeTypeName + ChainNumbers[0]);
				}
				return strPartsSizeType;
			}
		}
		#endregion

		#region 形状タイプの取得
		/// <summary>
		/// 形状タイプの取得
		/// </summary>
		/// <returns></returns>
		public string PartsShapeType
		{
			get
			{
				return GetPropertyValue("形状タイプ");
			}
		}
		#endregion

		#region 分岐タイプの取得
		/// <summary>
		/// 分岐タイプの取得
		/// </summary>
		/// <returns></returns>
		public string SeparateType
		{
			get
			{
				return GetPropertyValue("分岐タイプ");
			}
		}
		#endregion
		#endregion

        #region 配置階名を未設定の場合の配置階名取得
        #region 配置階名
        #region 配置階名取得/やり直し用
        /// <summary>
        /// 配置階名取得/やり直し用
        /// </summary>
        protected string RawBaseFloorName
		{
			get
			{
				// Reads and writes the field directly, with no Backup and no height-based
				// fallback, unlike BaseFloorName.
				return baseFloorName;
			}
			set
			{
				baseFloorName = value;
			}
		}
		#endregion

		#region 配置階名取得
		/// <summary>
		/// 配置階名取得
		/// </summary>
		virtual public string BaseFloorName
		{
			get
			{
				string strFloorName;
				double dblHeight = 0;

				// With no stored name, GetReviceHeight derives a name from the base point's Z and
				// fills it in through ref. The height it returns is discarded, and the derived
				// name is not stored, so every read computes it again.
				if (string.IsNullOrEmpty(baseFloorName))
				{
                    // 配置階名が無い場合

                    strFloorName = null;
					Point pt = this.BasePoint;
					GetReviceHeight(pt.Z, ref strFloorName, ref dblHeight);
					return strFloorName;
				}
				return this.baseFloorName;
			}
			set
			{
				// The equality check keeps Backup from running when the same name is assigned
				// again.
				if (this.baseFloorName == value)
				{
					// 配置階名が同じ場合
				}
				else
				{
					Backup();
					this.baseFloorName = value;
				}
			}
		}
		#endregion
		#endregion

		#region 配置階名取得（下絵でないであること）
		/// <summary>
		/// 配置階名取得（下絵でないであること）
		/// </summary>
		public string BaseFloorAggregate
		{
			get
			{
				string strFloorName;

				// BaseFloorName already falls back to the base point height; the block below is a
				// further fallback for when that still gives no name.
				strFloorName = this.BaseFloorName;
				if (string.IsNullOrEmpty(strFloorName))
				{
                    // 配置階名が無い場合

					double dblHeight = 0;

					// If connection 1 exists, the Z of its center point is used; otherwise the
					// base point Z is used. The result can still be null or empty if
					// GetReviceHeight sets no name.
					if(null != this.ChainedItems
                    && this.ChainedItems.ContainsKey(1)
                    )
					{
						// 接続口1が存在する場合

						// 接続口1の中心点取得
						Point ptCenterPoint = this.get_ChainedItem(1).CenterPoint;
						GetReviceHeight(ptCenterPoint.Z, ref strFloorName, ref dblHeight);
                    }
                    else
					{
						// 設備の中心点取得
						Point ptCenterPoint = this.BasePoint;
						GetReviceHeight(ptCenterPoint.Z, ref strFloorName, ref dblHeight);
                    }
                }
				return strFloorName;
			}
		}
        #endregion
        #endregion

        #region 単線サイズ
		#region 単線縮尺
		/// <summary>
		/// 単線縮尺
		/// </summary>
		public double SingleScale
		{
			get
			{
				double dblSingleScale;

				dblSingleScale = this.singleScale;
				// A stored zero means unset and reads as 1.0, so assigning 0 is accepted but reads
				// back as 1.
				if (dblSingleScale == 0)
				{
					return 1.0f;
				}
				return dblSingleScale;
			}
			set
			{
				// Negative values are dropped without any notice, while zero is stored.
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScale == value)
					{
						// 単線縮尺が同じ場合
					}
					else
					{
						Backup();
						this.singleScale = value;
					}
				}
			}
		}
		#endregion

		#region 縦配管サイズを変更した場合のスケール
		/// <summary>
		/// 縦配管サイズを変更した場合のスケール
		/// </summary>
		public double SingleScaleVerticalPipe
		{
			get
			{
				double dblSingleScaleVerticalW;

				dblSingleScaleVerticalW = this.singleScaleVerticalPipe;
				// Uses the same rules as SingleScale (zero reads as 1, negatives are ignored),
				// here for the vertical pipe scale.
				if (dblSingleScaleVerticalW == 0)
				{
					return 1.0f;
				}
				return dblSingleScaleVerticalW;
			}
			set
			{
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScaleVerticalPipe == value)
					{
						// 縦配管サイズのスケールが同じ場合
					}
					else
					{
						Backup();
						this.singleScaleVerticalPipe = value;
					}
				}
			}
		}
		#endregion

		#region 縦ダクト幅を変更した場合のスケール
		/// <summary>
		/// 縦ダクト幅を変更した場合のスケール
		/// </summary>
		public double SingleScaleVerticalDuctW
		{
			get
			{
				double dblSingleScaleVerticalW;

				dblSingleScaleVerticalW = this.singleScaleVerticalDuctW;
				if (dblSingleScaleVerticalW == 0)
				{
					return 1.0f;
				}
				return dblSingleScaleVerticalW;
			}
			set
			{
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScaleVerticalDuctW == value)
					{
						// 縦ダクト幅のスケールが同じ場合
					}
					else
					{
						Backup();
						this.singleScaleVerticalDuctW = value;
					}
				}
			}
		}
		#endregion
				
		#region 縦ダクト高さを変更した場合のスケール
		/// <summary>
		/// 縦ダクト高さを変更した場合のスケール
		/// </summary>
		public double SingleScaleVerticalDuctH
		{
			get
			{
				double dblSingleScaleVerticalH;

				dblSingleScaleVerticalH = this.singleScaleVerticalDuctH;
				if (dblSingleScaleVerticalH == 0)
				{
					return 1.0f;
				}
				return dblSingleScaleVerticalH;
			}
			set
			{
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScaleVerticalDuctH == value)
					{
						// 縦ダクト高さのスケールが同じ場合
					}
					else
					{
						Backup();
						this.singleScaleVerticalDuctH = value;
					}
				}
			}
		}
		#endregion

		#region 単線縮尺
		/// <summary>
		/// 単線縮尺
		/// </summary>
		/// <param name="viewportID"></param>
		/// <returns></returns>
		public double get_SingleScale(uint viewportID)
		{
			// The per-viewport scale is sparse: if there is no dictionary or no entry for the
			// viewport, the result is 1.0. KeepAlive keeps this object reachable until the read
			// has finished.
			if (this.singleScales != null)
			{
				if (this.singleScales.ContainsKey(viewportID))
				{
					// ビューポートIDを保持している場合
					double dblSingleScale;

					dblSingleScale = this.singleScales[viewportID];
					System.GC.KeepAlive((object)this);
					return dblSingleScale;
				}
			}
			System.GC.KeepAlive((object)this);
			return 1.0f;
		}
		#endregion
		#region 単線縮尺
		/// <summary>
		/// 単線縮尺
		/// </summary>
		/// <param name="viewportID"></param>
		/// <param name="value"></param>
		public void set_SingleScale(uint viewportID, double value)
		{
			// Negative scales are ignored, so nothing changes and Backup does not run.
			if (value < 0)
			{
				return;
			}
			if (this.singleScales == null)
			{
				System.Collections.Generic.Dictionary<uint, double> singleScaleList;

				// 1.0 is the default, so the dictionary is not created just to hold it; it is
				// created on the first value other than 1.
				if (value == 1.0f)
				{
					// 単線縮尺が１の場合
				}
				else
				{
					Backup();
					singleScaleList = new System.Collections.Generic.Dictionary<uint, double>();
					this.singleScales = singleScaleList;
					singleScaleList.Add(viewportID, value);
				}
			}
			else
			{
				if (this.singleScales.ContainsKey(viewportID))
				{
					// ビューポートIDを保持している場合
					if (this.singleScales[viewportID] == value)
					{
						// 単線縮尺が同じ場合
					}
					else
					{
						Backup();
						// Setting an existing entry back to 1.0 removes it rather than storing it,
						// so this method never leaves a 1.0 entry behind. Backup runs before
						// either change.
						if (value == 1.0f)
						{
							// 単線縮尺が標準の場合
							this.singleScales.Remove(viewportID);
						}
						else
						{
							//  単線縮尺が１以外の場合
							this.singleScales[viewportID] = value;
						}
					}
				}
				else
				{
					// ビューポートIDを保持していない場合
					if (value == 1.0f)
					{
						// 単線縮尺が1の場合
						System.GC.KeepAlive((object)this);
					}
					else
					{
						// A viewport without an entry gets one only for a value other than 1.0.
						Backup();
						this.singleScales.Add(viewportID, value);
					}
				}
			}
		}
		#endregion

        #region 単線縮尺の取得
        /// <summary>
        /// 単線縮尺の取得
        /// </summary>
		/// <param name="vector">ベクトル</param>
		/// <returns>単線サイズ（XYZの成分によって単線サイズが変わる機器の場合に使用）</returns>
		public double get_SingleScaleV(Point vector)
        {
			double dblScale = 1.0;
			// Only symbols with EnablePropertySingleSizeAxis get a direction-dependent scale; all
			// others get 1.0.
			if (EnablePropertySingleSizeAxis)
            {
				// Each local axis (Vector, YVector, Normal) is multiplied by its own scale and
				// combined with the given vector through Point.Valvavan. The three absolute
				// results become the components of a point, and that point's Length is returned.
				double dblScaleX = System.Math.Abs(Point.Valvavan(Vector * this.SingleScaleX, vector));
				double dblScaleY = System.Math.Abs(Point.Valvavan(YVector * this.SingleScaleY, vector));
				double dblScaleZ = System.Math.Abs(Point.Valvavan(Normal * this.SingleScaleZ, vector));

				Point PtScale = new Point(dblScaleX, dblScaleY, dblScaleZ);
				dblScale = PtScale.Length();
            }
			System.GC.KeepAlive((object)this);
			return dblScale;
        }
        #endregion

        #region 機器縦横サイズ単独スケール
        /// <summary>
        /// 機器縦横サイズ単独スケール X
        /// </summary>
        public double SingleScaleX
		{
			get
			{
				double dblSingleScaleX;

				dblSingleScaleX = this.singleScaleX;
				// As with the other scales, a stored zero reads as 1.0 for X here and for Y and Z
				// below.
				if (dblSingleScaleX == 0)
				{
					return 1.0f;
				}
				return dblSingleScaleX;
			}
			set
			{
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScaleX == value)
					{
						// X軸縦横サイズのスケールが同じ場合
					}
					else
					{
						Backup();
						this.singleScaleX = value;
					}
				}
			}
		}

		/// <summary>
		/// 機器縦横サイズ単独スケール Y
		/// </summary>
		public double SingleScaleY
		{
			get
			{
				double dblSingleScaleY;

				dblSingleScaleY = this.singleScaleY;
				if (dblSingleScaleY == 0)
				{
					return 1.0f;
				}
				return dblSingleScaleY;
			}
			set
			{
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScaleY == value)
					{
						// Y軸縦横サイズのスケールが同じ場合
					}
					else
					{
						Backup();
						this.singleScaleY = value;
					}
				}
			}
		}

		/// <summary>
		/// 機器縦横サイズ単独スケール Z
		/// </summary>
		public double SingleScaleZ
		{
			get
			{
				double dblSingleScaleZ;

				dblSingleScaleZ = this.singleScaleZ;
				if (dblSingleScaleZ == 0)
				{
					return 1.0f;
				}
				return dblSingleScaleZ;
			}
			set
			{
				if (value < 0)
				{
				}
				else
				{
					if (this.singleScaleZ == value)
					{
						// Z軸縦横サイズのスケールが同じ場合
					}
					else
					{
						Backup();
						this.singleScaleZ = value;
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// 単線サイズ
		/// </summary>
		public double SingleSize
		{
			get
			{
				double dblValue;

				// The size is always read for the current viewport.
				dblValue = GetSingleSize(this.CurrentViewport);
				return dblValue;
			}
			set
			{
				// Without a current viewport the assignment is ignored.
				if (this.CurrentViewport != null)
				{
					// ビューポートが設定されている場合
					double dblSingleSize = this.SingleSize;
					// The new size is turned into a scale by ratio. For example, current size 20,
					// SingleScale 1.5 and a new value of 30 give 1.5 * 30 / 20 = 2.25. A current
					// size of zero is skipped, so there is no division by zero.
					if (dblSingleSize != value)
					{
						// サイズが違う場合
						if (dblSingleSize != 0.0f)
						{
							// 元のサイズが０でない場合
							this.SingleScale = this.SingleScale * (value / dblSingleSize);
						}
					}
				}
			}
		}

		#region 縦配管単線サイズ
		/// <summary>
		/// 縦配管単線サイズ
		/// </summary>
		public double SingleSizeVerticalPipe
		{
			get
			{
				double dblValue;

				dblValue = GetVerticalPipeSingleSize(this.CurrentViewport);
				return dblValue;
			}
			set
			{
				if (this.CurrentViewport != null)
				{
					// ビューポートが設定されている場合
					double dblSingleSize = this.SingleSizeVerticalPipe;
					if (dblSingleSize != value)
					{
						// サイズが違う場合
						if (dblSingleSize != 0.0f)
						{
							// 元のサイズが０でない場合
							if (Calc.IsNearZero(this.singleScaleVerticalPipe))
							{
								// A stored scale that is near zero is first reset to 1 through the
								// setter, which also runs Backup. Otherwise the getter could hand
								// back a tiny stored value, and the ratio would multiply that
								// value.
								this.SingleScaleVerticalPipe = 1;
							}
							// For example, scale 1, current size 50 and new size 75 give 1 * 75 /
							// 50 = 1.5.
							this.SingleScaleVerticalPipe = this.SingleScaleVerticalPipe * (value / dblSingleSize);
						}
					}
				}
			}
		}
		#endregion

		#region 縦ダクト幅単線サイズ
		/// <summary>
		/// 縦ダクト幅単線サイズ
		/// </summary>
		public double SingleSizeVerticalDuctW
		{
			get
			{
				double dblValue;

				dblValue = GetVerticalDuctWSingleSize(this.CurrentViewport);
				return dblValue;
			}
			set
			{
				if (this.CurrentViewport != null)
				{
					// ビューポートが設定されている場合
					double dblSingleSize = this.SingleSizeVerticalDuctW;
					if (dblSingleSize != value)
					{
						// サイズが違う場合
						if(dblSingleSize != 0.0f)
						{
							// 元のサイズが０でない場合
							if (Calc.IsNearZero(this.singleScaleVerticalDuctW))
							{
								// Uses the same near-zero reset and ratio scaling as the vertical
								// pipe, for the duct width scale.
								this.SingleScaleVerticalDuctW = 1;
							}
							this.SingleScaleVerticalDuctW = this.SingleScaleVerticalDuctW * (value / dblSingleSize);
						}
					}
				}
			}
		}
        #endregion

        #region 縦ダクト高さ単線サイズ
        /// <summary>
        /// 縦ダクト高さ単線サイズ
        /// </summary>
        public double SingleSizeVerticalDuctH
		{
			get
			{
				double dblValue;

				dblValue = GetVerticalDuctHSingleSize(this.CurrentViewport);
				return dblValue;
			}
			set
			{
				if (this.CurrentViewport != null)
				{
					// ビューポートが設定されている場合
					double dblSingleSize = this.SingleSizeVerticalDuctH;
					if (dblSingleSize != value)
					{
						// サイズが違う場合
						if(dblSingleSize != 0.0f)
						{
							// 元のサイズが０でない場合
							if (Calc.IsNearZero(this.singleScaleVerticalDuctH))
							{
								// Uses the same near-zero reset and ratio scaling, for the duct
								// height scale.
								this.SingleScaleVerticalDuctH = 1;
							}
							this.SingleScaleVerticalDuctH = this.SingleScaleVerticalDuctH * (value / dblSingleSize);
						}
					}
				}
			}
		}
		#endregion

		#region 単線ダクト幅
		/// <summary>
		/// 単線ダクト幅
		/// </summary>
		public double SingleSizeW
		{
			get
			{
				double dblValue;

				// Read-only; the width is only derived from the current viewport and cannot be set
				// here.
				dblValue = GetSingleSizeW(this.CurrentViewport);
				return dblValue;
			}
		}
		#endregion

		#region 単線ダクト高さ
		/// <summary>
		/// 単線ダクト高さ
		/// </summary>
		public double SingleSizeH
		{
			get
			{
				double dblValue;

				dblValue = GetSingleSizeH(this.CurrentViewport);
				return dblValue;
			}
		}
		#endregion

		#region 縦横単線縮尺取得
		/// <summary>
		/// 縦横単線縮尺取得
		/// </summary>
		public double SingleScaleW
		{
			get
			{
				Databases.PartsItem.SymbolRegisterAxis symbolRegisterAxis1;

				symbolRegisterAxis1 = Databases.PartsItem.SymbolRegisterAxis.Unregistered;
				// GetSymbolBaseSizeW reports through ref which axis the symbol's width is
				// registered on. The variable starts as Unregistered, so if the call leaves it
				// unchanged the default branch returns 1.0.
				GetSymbolBaseSizeW(ref symbolRegisterAxis1);
				switch (symbolRegisterAxis1)
				{
					case Databases.PartsItem.SymbolRegisterAxis.X:
						//----------------------------------------
						// X軸登録
						//----------------------------------------
						return this.SingleScaleX;

					case Databases.PartsItem.SymbolRegisterAxis.Y:
						//----------------------------------------
						// Y軸登録
						//----------------------------------------
						return this.SingleScaleY;

					case Databases.PartsItem.SymbolRegisterAxis.Z:
						//----------------------------------------
						// Z軸登録
						//----------------------------------------
						return this.SingleScaleZ;
					default:
						//----------------------------------------
						// 以上以外
						//----------------------------------------
						return 1.0f;
				}
			}
			set
			{
				Databases.PartsItem.SymbolRegisterAxis symbolRegisterAxis1;

				symbolRegisterAxis1 = Databases.PartsItem.SymbolRegisterAxis.Unregistered;
				// The setter writes only the scale of the registered axis; for any other result
				// the value is dropped.
				GetSymbolBaseSizeW(ref symbolRegisterAxis1);
				switch (symbolRegisterAxis1)
				{
					case Databases.PartsItem.SymbolRegisterAxis.X:
						//----------------------------------------
						// X軸登録
						//----------------------------------------
						this.SingleScaleX = value;
						break;
					case Databases.PartsItem.SymbolRegisterAxis.Y:
						//----------------------------------------
						// Y軸登録
						//----------------------------------------
						this.SingleScaleY = value;
						break;
					case Databases.PartsItem.SymbolRegisterAxis.Z:
						//----------------------------------------
						// Z軸登録
						//----------------------------------------
						this.SingleScaleZ = value;
						break;
					default:
						//----------------------------------------
						// 以上以外
						//----------------------------------------
						break;
				}
			}

		}
        #endregion
        #endregion

        #region 配管名の取得
        #region 配管名の取得
        /// <summary>
        /// 配管名の取得
        /// </summary>
        /// <returns></returns>
        public string MaterialName
		{
			get
			{
				PartsSubSet partsSubSet;
				string strMaterialName = null;

				// The name of the first pipe in the parts subset is returned; the result is null
				// when there is no subset or the subset has no pipes.
				partsSubSet = this.GetPartsSubSet();
				if (partsSubSet != null)
				{
					// 配管セットが取得できた場合
					if (partsSubSet.Pipes != null
						&& 0 < partsSubSet.Pipes.Count
					)
					{
						// 配管の物件が存在する場合
						strMaterialName = partsSubSet.Pipes[0].Name;
					}
				}
				System.GC.KeepAlive(this);
				return strMaterialName;
			}
		}
		#endregion
		#endregion

		#region 配管の表示単位取得
		#region 呼出し図面の表示単位取得
		/// <summary>
		/// 呼出し図面の表示単位取得
		/// </summary>
		/// <param name="nodeChecks"></param>
		/// <param name="nodeStart"></param>
		/// <param name="unit"></param>
		/// <returns></returns>
		public bool GetNextFormatedSizeUnit(
			System.Collections.Generic.Dictionary<uint, ValleLia.Entities.Facility.ContainerNode> nodeChecks,
			ValleLia.Entities.Facility.ContainerNode nodeStart,
			ref string unit)
		{
			// nodeChecks is a visited set that the caller supplies and that is shared across the
			// recursion. A null or already-visited start returns false and leaves unit unchanged.
			if (nodeStart == null || nodeChecks.ContainsKey(nodeStart.ID))
			{
				// 判定済みの場合
			}
			else
			{
				// 未判定の場合
				System.Collections.Generic.List<ValleLia.Entities.Facility.ContainerNode> listNode = new System.Collections.Generic.List<ValleLia.Entities.Facility.ContainerNode>();
				uint uintCount;
				int ic;

				// The neighbours are gathered as the parent first and then each non-null branch,
				// in index order.
				if (0 < nodeStart.ParentNodeCount
				&& nodeStart.Parent != null)
				{
					// 親の節点が存在する場合
					listNode.Add(nodeStart.Parent);
				}
				if (0 < nodeStart.BranchNodeCount
					&& nodeStart.Branches != null)
				{
					// 枝の節点が存在する場合
					for (int i = 0; i < nodeStart.BranchNodeCount; i++)
					{
						if (nodeStart.get_Branch(i) != null)
						{
							listNode.Add(nodeStart.get_Branch(i));
						}
					}
				}
				// The start node is marked visited before any recursion, so parent and branch
				// links that lead back to it end the walk instead of looping.
				nodeChecks.Add(nodeStart.ID, nodeStart);
				uintCount = (uint)listNode.Count;
				// The first pass checks only the direct neighbours, so a neighbouring pipe wins
				// over anything found by recursing further. Nodes with ID 0 are skipped.
				for (ic = 0; ic < uintCount; ic++)
				{
					if (listNode[ic].ID != 0)
					{
						FacilityEntity facilityEntity;

						// The type is compared exactly, so only Pipe and FlexibleVertex themselves
						// match, not types derived from them.
						facilityEntity = base.FindEntity(listNode[ic].ID) as FacilityEntity;
						if (facilityEntity != null)
						{
							// ID先に配管が存在する場合
							if (facilityEntity.GetType() == typeof(Entities.Facility.Pipe)
								|| facilityEntity.GetType() == typeof(Entities.Facility.FlexibleVertex))
							{
								unit = facilityEntity.FormatedSizeUnit;
								System.GC.KeepAlive(this);
								return true;
							}
						}
					}
				}
				// The second pass recurses depth-first into each neighbour in list order, and the
				// first success ends the whole search.
				for (ic = 0; ic < uintCount; ic++)
				{
					if (GetNextFormatedSizeUnit(nodeChecks, listNode[ic], ref unit))
					{
						return true;
					}
				}
			}
			System.GC.KeepAlive(this);
			return false;
		}
		#endregion
		#endregion

		#region 本体に添え字複数を反映する処理群
		/// <summary>
		/// 本体に添え字複数を反映する
		/// </summary>
		/// <param name="trackers"></param>
		/// <param name="drawingSurface"></param>
		private void CreateSymbolSubScriptTrackers(ValleLia.Drawing.Trackers trackers, ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.Tracker t;
			ValleLia.Drawing.Tracker tDelete;
			ValleLia.Drawing.Tracker tMove;
			Primitives.Text tPrimitive;
			Point ptNormal, ptVector;
			Point ptText;
			Matrix mtxPlane;
			uint uintViewoortID;
			double dblAngle;
			double dblAngleTrancker;

			// Without subscripts no trackers are added.
			if (this.symbolSubScriptItems.Count == 0)
			{
				// 添え字が無い場合
				return;
			}
			// A null surface uses viewport ID 0 when the subscript angle is looked up.
			if (drawingSurface != null)
			{
				uintViewoortID = drawingSurface.ViewportID;
			}
			else
			{
				uintViewoortID = 0;
			}
			// The entity plane matrix is computed once; the plane matrix of each subscript is
			// taken inside the loop.
			mtxPlane = GetSymbolMatrixFromPlaneEntity(drawingSurface, true);
			for (int i = 0; i < this.SymbolSubScriptCount; i++)
			{
				Matrix mtxScaling;

				mtxScaling = this.GetSymbolMatrixFromPlaneParts(i, drawingSurface);
				ptText = this.GetSymbolSubScriptPoint(i, drawingSurface);
				// The tracker normal and direction start as Z and X, pass through the subscript's
				// parts-plane matrix, then through the entity plane matrix.
				ptNormal = Point.ZVector * mtxScaling;
				ptVector = Point.XVector * mtxScaling;
				ptNormal = ptNormal * mtxPlane;
				ptVector = ptVector * mtxPlane;
				tPrimitive = this.get_SymbolSubScriptPrimitive(i);
				// Character text replaces these with the screen Z and X, mapped back through the
				// surface's reverse transform, so its handle follows the view rather than the
				// symbol plane.
				if (tPrimitive != null &&
					tPrimitive.TypeOfText == Primitives.Text.DrawingType.Character)
				{
					// 文字列の場合
					ptNormal = Point.ZVector;
					ptVector = Point.XVector;
					if (drawingSurface != null)
					{
						ptNormal *= drawingSurface.TransformReverseMatrix;
						ptVector *= drawingSurface.TransformReverseMatrix;
					}
				}
				dblAngle = this.get_SymbolSubScriptAngle(i, uintViewoortID);
				// When the parts are mirrored in X the angle is negated; ModifyPieceRotate handles
				// the mirrored case separately.
				if (this.PartsAlignmentInfo.ReverseX)
				{
					dblAngle = dblAngle * -1.0f;
				}
				{
					Matrix mtx;
					Point ptOffset;
					Point ptVectorForAngle;

					// The tracker angle is computed from the direction after it is rotated by the
					// subscript angle around the normal.
					mtx = Matrix.RotationV(ptNormal, dblAngle);
					ptVectorForAngle = ptVector * mtx;
					dblAngleTrancker = GetRotateTrackerAngle(ptNormal, ptVectorForAngle, drawingSurface);
					// The one-based number in the name is what the ModifyPiece handlers parse and
					// reduce by 1, so tracker names and subscript indexes must stay in step.
					t = CreateModifyPieceRotateTracker(drawingSurface, "ReplacementTextPoint" + "(" + (i + 1) + ")", ptText, ptText, ptNormal, ptVector, dblAngle, dblAngleTrancker);
					if (t != null)
					{
						t.Mode = ValleLia.Drawing.TrackerMode.Temporary;
						trackers.Add(t);
					}
					tDelete = CreateModifyPieceDeleteTracker(drawingSurface, "ReplacementTextPoint" + "(" + (i + 1) + ")", ptText, ptText);
					if (tDelete != null)
					{
						Point ptTmpBasePoint;

						ptTmpBasePoint = this.BasePoint;
						// The handle and the base point are compared in surface coordinates
						// rounded to one decimal. If they coincide in XY, the handle is shifted 12
						// units opposite the tracker angle. For example, angle 0 rotates (12,0) by
						// 180 to (-12,0), giving Width -12 and Height 0; Height always takes the
						// negated Y.
						ptOffset = tDelete.Point * drawingSurface.TransformMatrix;
						ptOffset.Round(1);
						ptTmpBasePoint = ptTmpBasePoint * drawingSurface.TransformMatrix;
						ptTmpBasePoint.Round(1);
						if (ptOffset.IsNearXY(ptTmpBasePoint))
						{
							Point ptShowOffset;

							ptShowOffset = new Point(12, 0, 0);
							ptShowOffset.RotateZ(dblAngleTrancker + 180);
							ptShowOffset.Round(0);
							tDelete.Offset.Width = (int)ptShowOffset.X;
							tDelete.Offset.Height = (int)-(ptShowOffset.Y);
						}
						tDelete.Mode = ValleLia.Drawing.TrackerMode.Temporary;
						trackers.Add(tDelete);
					}
					tMove = CreateModifyPieceMoveTracker(drawingSurface, "ReplacementTextPoint" + "(" + (i + 1) + ")", ptText, ptText);
					if (tMove != null)
					{
						Point ptTmpBasePoint;

						ptTmpBasePoint = this.BasePoint;
						// Uses the same overlap check and 12-unit shift as the delete handle.
						ptOffset = tMove.Point * drawingSurface.TransformMatrix;
						ptOffset.Round(1);
						ptTmpBasePoint = ptTmpBasePoint * drawingSurface.TransformMatrix;
						ptTmpBasePoint.Round(1);
						if (ptOffset.IsNearXY(ptTmpBasePoint))
						{
							Point ptShowOffset;

							ptShowOffset = new Point(12, 0, 0);
							ptShowOffset.RotateZ(dblAngleTrancker + 180);
							ptShowOffset.Round(0);
							tMove.Offset.Width = (int)ptShowOffset.X;
							tMove.Offset.Height = (int)-(ptShowOffset.Y);
						}
						// The move handle uses OnlyEndPoints, while the rotate and delete handles
						// use Temporary.
						tMove.Mode = ValleLia.Drawing.TrackerMode.OnlyEndPoints;
						trackers.Add(tMove);
					}
				}
			}
		}

		/// <summary>
		/// トラッカー処理：設備複数テキスト移動
		/// </summary>
		/// <param name="index"></param>
		/// <param name="drawingSurface"></param>
		/// <param name="moveOffset"></param>
		/// <param name="isCommonView"></param>
		private void ModifyPieceMoveSetOffset(int index, ValleLia.Drawing.IDrawingSurface drawingSurface, Point moveOffset, bool isCommonView)
		{
			Point ptSaveOffset;

			// For mirrored parts, the offset is mapped into the subscript's plane, its X is
			// negated there, and it is mapped back before being added.
			if (this.PartsAlignmentInfo.ReverseX)
			{
				// 奥行方向に対して鏡面設定されている場合
				Matrix mtxInvPlane, mtxScale;

				mtxScale = GetSymbolMatrixToPlaneParts(index, drawingSurface);
				moveOffset *= mtxScale;
				moveOffset.X *= -1;
				mtxInvPlane = GetSymbolMatrixFromPlaneParts(index, drawingSurface);
				moveOffset *= mtxInvPlane;
			}
			// Offsets are added to the current per-viewport offset. isCommonView decides only
			// whether the sum is written as the common offset or for this viewport.
			ptSaveOffset = this.get_SymbolSubScriptOffset(index, drawingSurface.ViewportID) + moveOffset;
			if(isCommonView)
			{
				this.SetSymbolSubScriptCommonOffset(index, ptSaveOffset);
			}
			else
			{
				this.set_SymbolSubScriptOffset(index, drawingSurface.ViewportID, ptSaveOffset);
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// トラッカー処理：設備複数テキスト移動
		/// </summary>
		/// <param name="arg"></param>
		virtual public void ModifyPieceMove(ModifyPieceMoveArg arg)
		{
			// Names without the prefix are ignored, and nothing happens without a current
			// viewport.
			if (arg.Name.StartsWith("ReplacementTextPoint"))
			{
				// 設置物件文字列座標の場合
				ValleLia.Drawing.Viewport viewport = this.CurrentViewport;
				if (viewport != null)
				{
					Point ptMoveOffset;
					Matrix mtxScale;
					double dblScaleX, dblScaleY, dblScaleZ;
					int index;

					ptMoveOffset = arg.MoveOffset;
					// The drag offset is mapped into the entity plane, and each component is
					// divided by the scale for its axis (1 to 3). For example, an X move of 10
					// with X scale 2 is stored as 5.
					mtxScale = GetSymbolMatrixToPlaneEntity(viewport, true);
					ptMoveOffset *= mtxScale;
					dblScaleX = this.GetSingleScaleForSubScriptOffset(viewport, 1);
					ptMoveOffset.X /= dblScaleX;
					dblScaleY = this.GetSingleScaleForSubScriptOffset(viewport, 2);
					ptMoveOffset.Y /= dblScaleY;
					dblScaleZ = this.GetSingleScaleForSubScriptOffset(viewport, 3);
					ptMoveOffset.Z /= dblScaleZ;
					// With IsMoveAll, the same offset is applied to every subscript, whichever one
					// was dragged.
					if(arg.IsMoveAll)
					{
						for (index = 0; index < this.SymbolSubScriptCount; index++)
						{
							this.ModifyPieceMoveSetOffset(index, viewport, ptMoveOffset, arg.IsCommonView);
						}
					}
					else
					{
						// The one-based number in the tracker name becomes a zero-based index.
						index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) - 1;
						this.ModifyPieceMoveSetOffset(index, viewport, ptMoveOffset, arg.IsCommonView);
					}
				}
			}
		}

		/// <summary>
		/// トラッカー処理：設備複数テキスト回転
		/// </summary>
		/// <param name="arg"></param>
		virtual public void ModifyPieceRotate(ModifyPieceRotateArg arg)
		{
			if (arg.Name.StartsWith("ReplacementTextPoint"))
			{
				// 設置物件文字列座標の場合
				ValleLia.Drawing.Viewport viewport = this.CurrentViewport;
				if (viewport != null)
				{
					int index;
					Matrix mtxRotation, mtxRotationRev;
					Matrix mtxToPlane, mtxScale;
					Point ptTarget, ptDiff, mtxRotation_Cross;
					Point ptSymbolOffset, ptNormal, ptVector;

					index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) - 1;

					mtxScale = GetSymbolMatrixFromPlaneParts(index, viewport);
					// The rotation axis is Z carried through the subscript's parts-plane matrix,
					// and the angle is arg.Angle.
					mtxRotation = Matrix.RotationV(Point.ZVector * mtxScale, arg.Angle);
					mtxRotationRev = mtxRotation;
					// The target is the base point seen from the handle (the negated offset),
					// mapped into the entity plane and divided by the axis 1 scale only, for all
					// three components.
					ptTarget = -arg.BasePointOffset;
					mtxToPlane = GetSymbolMatrixToPlaneEntity(viewport, true);
					ptTarget *= mtxToPlane;

					ptTarget /= GetSingleScaleForSubScriptOffset(viewport, 1);

					// In the mirrored case the rotation used for the offset is always inverted.
					// The rotation for the normal and direction is inverted only for non-character
					// text, and the target is flipped in X in the subscript's plane.
					if (this.PartsAlignmentInfo.ReverseX)
					{
						// 奥行方向に対して鏡面設定されている場合
						Matrix mtxInvPlane;

						bool blnIsCharacter = false;

						Primitives.Text primitiveText = this.get_SymbolSubScriptPrimitive(index);
						if (primitiveText != null)
						{
							blnIsCharacter = (primitiveText.TypeOfText == Primitives.Text.DrawingType.Character) ? true : false;
						}
						mtxRotationRev = mtxRotationRev.Inverse();
						if (blnIsCharacter == false)
						{
							mtxRotation = mtxRotation.Inverse();
						}
						mtxToPlane = GetSymbolMatrixToPlaneParts(index, viewport);
						ptTarget *= mtxToPlane;
						ptTarget.X *= -1;
						mtxInvPlane = GetSymbolMatrixFromPlaneParts(index, viewport);
						ptTarget *= mtxInvPlane;
					}
					// The offset shift is the rotated target minus the target. For example, if the
					// rotation takes (10,0,0) to (0,10,0), the offset moves by (-10,10,0).
					mtxRotation_Cross = ptTarget * mtxRotationRev;
					ptSymbolOffset = this.get_SymbolSubScriptOffset(index, ((ValleLia.Drawing.IDrawingSurface)viewport).ViewportID);
					ptNormal = this.get_SymbolSubScriptNormal(index, ((ValleLia.Drawing.IDrawingSurface)viewport).ViewportID);
					ptVector = this.get_SymbolSubScriptVector(index, ((ValleLia.Drawing.IDrawingSurface)viewport).ViewportID);

					ptDiff = mtxRotation_Cross - ptTarget;
					ptNormal *= mtxRotation;
					ptVector *= mtxRotation;

					ptSymbolOffset += ptDiff;

					// Offset, normal and direction are written for the current viewport only.
					this.set_SymbolSubScriptOffset(index, ((ValleLia.Drawing.IDrawingSurface)viewport).ViewportID, ptSymbolOffset);
					this.set_SymbolSubScriptNormal(index, ((ValleLia.Drawing.IDrawingSurface)viewport).ViewportID, ptNormal);
					this.set_SymbolSubScriptVector(index, ((ValleLia.Drawing.IDrawingSurface)viewport).ViewportID, ptVector);
				}
			}
		}

		/// <summary>
		/// トラッカー処理：設備複数テキストメニューから削除
		/// </summary>
		/// <param name="arg"></param>
		virtual public void ModifyPieceDelete(ModifyPieceDeleteArg arg)
		{
			if (arg.Name.StartsWith("ReplacementTextPoint"))
			{
				// 設置物件文字列座標の場合
				int index;

				// The index comes from the tracker name in the same one-based form used when the
				// trackers were made.
				index = StringConvert.GetParameterParenthesisToInt(arg.Name, 0) - 1;
				this.RemoveSymbolSubScript(index);
			}
		}

		/// <summary>
		/// 副引数添え字に紐づく、複数値を返す
		/// </summary>
		/// <returns></returns>
		virtual public System.Collections.Generic.List<string> GetSymbolSubscriptTexts()
		{
			// Returns one text per subscript, in index order.
			System.Collections.Generic.List<string> listStr = new System.Collections.Generic.List<string>();
			for (int i = 0; i < this.SymbolSubScriptCount; i++)
			{
				listStr.Add(this.get_SymbolSubScriptText(i));
			}
			System.GC.KeepAlive(this);

			return listStr;
		}
        #endregion

        #region ツールチップ表示用の文字列を取得する(デバッグ専用)
        /// <summary>
        /// Builds a debug string that numbers each subscript from 1, then adds the scales read from
        /// GetSinglePartsAlignmentInfo for the current viewport with -1.
        /// </summary>
        public string GetDebugToolTipMessage_SymbolSubScript()
		{
			//----------------------------------------
			// ツールチップ表示用の文字列を取得する
			//----------------------------------------
			string strMessage;
			int intIndex;

			strMessage = "" + "\n添え字情報 -------------------------------------";
			intIndex = 1;
			foreach (FacilityEntity.SymbolSubScriptItem symbolSubScriptItem in this.symbolSubScriptItems)
			{
				strMessage += "" + "\n" + intIndex + " : ";
				intIndex++;
				strMessage += symbolSubScriptItem.GetDebugToolTipMessage_SymbolSubScriptItem(this.CurrentViewportID);
			}
			// 位置情報
			Databases.PartsAlignmentInfo PartsAlign = this.GetSinglePartsAlignmentInfo(this.CurrentViewport, -1);
			double ScaleZ = PartsAlign.ScaleZ;
			double ScaleY = PartsAlign.ScaleY;
			double ScaleX = PartsAlign.ScaleX;
			double Scale = PartsAlign.Scale;

			strMessage += "" + "\n"
			+ "単線時 記号倍率　Scale = " + Scale.ToString()
			+ " ScaleX = " + ScaleX.ToString()
			+ " ScaleY = " + ScaleY.ToString()
			+ " ScaleZ = " + ScaleZ.ToString()
			;
			System.GC.KeepAlive(this);
			return (string)strMessage;
		}
        #endregion

        #region 階名の複数名称取得
        /// <summary>
        /// 階名の複数名称一括取得(旧バージョンへの対応用)
        /// </summary>
        public void ConvertSymbolSubScript05010000()
        {
            // Runs only while the compatibility flag is set; the flag is cleared at the end, so a
            // second call does nothing.
            if (this.isSymbolSubScriptOldCompatibleMode)
            {
                // 階名の複数名称の旧バージョン対応モードが有効になっている場合
                for (int index = 0; index < this.symbolSubScriptItems.Count; index++)
                {
                    // Items whose own conversion fails are removed, and the index steps back so
                    // the item shifted into this slot is not skipped.
                    if (!this.symbolSubScriptItems[index].ConvertSymbolSubScript05010000())
                    {
                        this.symbolSubScriptItems.RemoveAt(index);
                        index -= 1;
                    }
                }
                // The design symbol parts item is preferred and the body parts item is the
                // fallback; with neither, only the removals above take effect.
                Databases.PartsItem partsItem = this.GetDesignSymbolPartsItem(); // 設計記号
                if (partsItem == null)
                {
                    // 設計記号品番が指定されていない場合
                    partsItem = this.GetPartsItem(); // 本体品番
                }
                if (partsItem != null)
                {
                    // 設計記号品番 か 本体品番に指定がある場合
                    bool isSymbolSubScript = true;
                    // Parts are visited in the order of Parts.Values. The first Text primitive
                    // only clears isSymbolSubScript, and each later one becomes a new subscript
                    // item.
                    foreach (Databases.Part part in partsItem.Parts.Values)
                    {
                        if (part.Primitive != null)
                        {
                            Primitives.Primitive primitive = part.Primitive;
                            if (typeof(Primitives.Text).IsInstanceOfType(primitive))
                            {
                                // 文字列の場合
                                if (!isSymbolSubScript)
                                {
                                    // 添え字ではない場合
                                    Primitives.Text primitiveText = (Primitives.Text)part.Primitive.Clone();
                                    ValleLia.Drawing.Text.Setting dts = primitiveText.Setting;
                                    ValleLia.Drawing.Text.Setting dts2 = primitiveText.Setting;
                                    if (!string.IsNullOrEmpty(dts2.String))
                                    {
                                        // 表示する文字列が有る場合
                                        ValleLia.Drawing.Text.Setting dts3 = primitiveText.Setting;
                                        dts.String = dts3.String;
                                        // Only for a non-empty string: a scaled text with a
                                        // nonzero StandardScale has that scale folded into Size.
                                        // For example, StandardScale 0.5 and Size 4 become Size 2,
                                        // with StandardScale 1 and Scaling turned off.
                                        if (dts.Scaling && primitiveText.StandardScale != 0.0f)
                                        {
                                            dts.Scaling = false;
                                            dts.Size = (primitiveText.StandardScale * dts.Size);
                                            primitiveText.StandardScale = 1.0f;
                                        }
                                        primitiveText.Setting = dts;
                                    }
                                    // The text is added even when its string is empty, in which
                                    // case its setting is left as cloned.
                                    FacilityEntity.SymbolSubScriptItem item = new FacilityEntity.SymbolSubScriptItem(this, primitiveText);
                                    this.symbolSubScriptItems.Add(item);
                                }
                                else
                                {
                                    isSymbolSubScript = false;
                                }
                            }
                        }
                    }
                }
                this.isSymbolSubScriptOldCompatibleMode = false;
            }
        }
        #endregion

        #region 07.01.00以前のシンボルファイルに対する、03.00.00以降の添え字対応
        /// <summary>
        /// 単線印文字文字の縮尺小数点以下9桁まで有効だったものを、3桁までで処理できるよう調整する
        /// </summary>
        public void ConvertSymbolRatioSymbolSubScript07010000()
		{
			// 07.01.00以前の単線印文字文字(このソースに到着する時は添え字であることが確約されている)の縮尺を補正する。0.012987012が0.013になるよう調整し、描画と添え字の配置が合わないのを補正する
			if (this.EnablePropertySingleSizeAxis)
			{
				double dblAxisScaleRto;
				double dblW = this.SingleScaleW;
				double dblH = this.SingleScaleH;
				// The ratio is the reciprocal of the smaller of the width and height scales. For
				// example, W 0.5 and H 2 give 1 / 0.5 = 2.
				dblAxisScaleRto = dblW < dblH ? 1 / dblW : 1 / dblH;
				foreach (SymbolSubScriptItem item in this.symbolSubScriptItems)
				{
					// Each item applies the same ratio; nothing is converted unless
					// EnablePropertySingleSizeAxis is set.
					item.ConvertSymbolRatioSymbolSubScript07010000(dblAxisScaleRto);
				}
			}
			System.GC.KeepAlive(this);
		}
        #endregion
    }
    #endregion
}
