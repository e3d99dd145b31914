/*
 * Builds supports for selected pipe, duct and cable routes and fills in their parts, then checks
 * each one against spacing and weight limits. A support is created from the part chosen in Arg,
 * linked to nearby parallel routes from RouteDic, and sized to fit them; inserts, U-bolts and
 * frame sticking are then added. Preview methods gather weight text, distance text and cross or
 * question markers into lists that DrawRubberWeightAndDistance turns into rubbers. OnInitialize
 * must run first because it creates supportNeighborSleeveEntitiesByRoute, which the neighbour,
 * weight and reselection calls all read. StickerToFrame does nothing until InitializeFrameSticker
 * has run. SupportNeighborReselection records failed IDs that SetErrorMessageOfReselection reports
 * and then clears.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Line = ValleLia.Math.Line;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Parts {

	/// <summary>
	/// 支持配置の共通処理を扱うコマンドです
	/// </summary>
	public class SupportCommonCommand : CommandCommon {
		// サポート配置パネル
		private SupportCommonCommandPanel commandPanel;
		// 支持フレーム貼り付けクラス
		private SupportFrameSticker supportFrameSticker;
		// 支持部品のフォルダIDから支持配置引数のキーを取得するための辞書
		private Dictionary<string, string> supportCommandArgKeysDictionary;
		// 登録したオブジェクトのID
		private string cmdID;
		// U ボルトレイヤの初期キー
		private const string UBoltLayerInitialKey = "機器器具\\支持の配置\\Uボルト";
		// インサートレイヤの初期キー
		private const string InsertLayerInitialKey = "機器器具\\支持の配置\\インサート";
		// アンカーボルトレイヤの初期キー
		private const string AnchorBoltLayerInitialKey = "機器器具\\支持の配置\\アンカーボルト";

		/// <summary>
		/// 支持引数を取得、設定します
		/// </summary>
		public SupportCommandArg Arg;

		/// <summary>
		/// 支持選定対象となる配線要素の辞書を取り扱います
		/// </summary>
		public Dictionary<uint, List<FacilityEntity>> RouteDic;

	    /// <summary>
		/// 支持近傍中間配管情報
		/// </summary>
		protected SupportNeighborSleeveEntitiesByRoute supportNeighborSleeveEntitiesByRoute;

		/// <summary>
		/// 再選定に失敗した支持のID
		/// </summary>
		protected List<uint> reselectionFailedEntityIDs;

		/// <summary>
		/// 支持共通コマンドクラスを初期化します
		/// </summary>
		public SupportCommonCommand() {
            // Arg and RouteDic are public and are filled or replaced by callers, so they start
            // non-null. The failed-ID list also starts empty, so SupportNeighborReselection can
            // append to it without a null check.
            Arg = new SupportCommandArg();
            RouteDic = new Dictionary<uint, List<FacilityEntity>>();
            reselectionFailedEntityIDs = new List<uint>();
		}

		/// <summary>
		/// Command が実行される直前に通知される
		/// ここで選択要素クラスの初期化を行う
		/// </summary>
		/// <param name="cmd">コマンド引数</param>
		/// <param name="args">入力ユーザー引数</param>
		/// <param name="selectEntity">選択要素クラス</param>
		/// <returns>コマンドを続行可能の場合はtrue それ以外はfalse</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			// Clears any prior selection so the command starts with nothing selected.
			selectEntity.Clear();
			// サポート配置パネルを生成
			commandPanel = new SupportCommonCommandPanel(cmd[2]);
			AddPanel(commandPanel, 20);
			// The sleeve lookup is built once per command from the current Database. The weight,
			// neighbour, tolerance and reselection calls below all read it, so they need
			// OnInitialize to have run.
			supportNeighborSleeveEntitiesByRoute = new SupportNeighborSleeveEntitiesByRoute(Database);
			// The registered object ID is held until OnEnd writes it back into Parameters.
			cmdID = args[0];
			return true;
		}

        /// <summary>
        /// Command が終了する直前に通知される
        /// </summary>
        public override void OnEnd() {
			// Stores the ID under a fixed parameter key so it is still available after the command
			// has finished.
			Parameters.set_String("Cmd.Parts.SupportCommand.CmdID", cmdID);
            // GC.KeepAlive keeps this command object reachable up to this point; the same call
            // closes most methods here.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 配置点を頂点とする支持要素を、近傍の配線要素を横断するように作成する
        /// </summary>
		/// <param name="routeID">配線要素ID</param>
		/// <param name="createPoint">作成位置</param>
		/// <param name="rotateMatrix">回転行列</param>
		/// <param name="insulationMode">配管保温モード</param>
        /// <param name="supportRouteList"> 支持布設要素リスト</param>
        /// <returns>作成された支持</returns>
        protected override Support CreateSupport(uint routeID, Point createPoint, Matrix rotateMatrix, SupportInsulationMode insulationMode, ref UInt32Collection supportRouteList) {
			// The overload builds and rotates the entity; it yields null when Arg has no part item
			// or the part's class does not produce a Support.
			Support support = CreateSupport(createPoint, rotateMatrix);
            if (support == null) {
                return null;
            }
            // The route must resolve to a FacilityEntity. Otherwise null is returned and the
            // support built above is not handed back.
            FacilityEntity routeEntity = FindEntity(routeID) as FacilityEntity;
            if (routeEntity == null)
            {
                return null;
            }
            // The support takes the route's base floor, which replaces the current floor name set
            // while it was created.
            support.BaseFloor = routeEntity.BaseFloor;
            // With IsRouteFit on (the default), the support width is derived from the routes it
            // picks up. With it off, the fixed Width parameter is used both as the search width
            // and as the steel width.
            if (this.Arg.GetPartsParametersBoolean("IsRouteFit", true)) {
                // The selection table gives the largest support width for electric or other
                // routes. Zero is read as no table limit and is replaced by 5000.
                double maxWidth = support.GetSupportSelectionMaxSupportWidth(routeEntity.IsElectric());
                if (maxWidth == 0) {
                    maxWidth = 5000;
                }
                // Bracket and single-vertical-member types are further capped by the MaxLength
                // part parameter.
                if (support.IsSupportSteelBracket || support.IsSupportSteelVerticalBracketForDuct
                    || support.IsSupportSteelOneVerticalMember
                    || support.IsSupportSteelOneVerticalMemberToBeam) {
                    double model = this.Arg.GetPartsParametersDouble("MaxLength", -1);
                    if (maxWidth > model) {
                        maxWidth = model;
                    }
                }
                // Derives the search width. Example: maxWidth 1000 and SpareWidth 50 give 950 for
                // bracket types. Other types have SpareWidth taken off a second time at the next
                // step, giving 900.
                double routeMaxWidth = maxWidth - this.Arg.GetPartsParametersDouble("SpareWidth", 50);
                if (!support.IsSupportSteelBracket && !support.IsSupportSteelVerticalBracketForDuct
                    && !support.IsSupportSteelOneVerticalMember
                    && !support.IsSupportSteelOneVerticalMemberToBeam) {
                    routeMaxWidth -= this.Arg.GetPartsParametersDouble("SpareWidth", 50);
                }
                // The route list found here is also handed back through the ref parameter, so the
                // caller sees exactly the routes the support was linked to.
                UInt32Collection list = GetSupportRouteList(routeID, createPoint, routeMaxWidth, support.CurrentViewport);
                supportRouteList = list;
                SupportLinkRoute(support, routeID, list, createPoint, insulationMode);

                // Picks the dimension to measure for each support type: Length_d for the vertical
                // duct bracket, Length_h for the one-vertical-member types, and Length_w for all
                // others.
                double width;
                if (support.IsSupportSteelVerticalBracketForDuct)
                {
                    width = support.GetSupportSelectionParameterDouble("Length_d");
                }
                else if (!support.IsSupportSteelOneVerticalMember
                    && !support.IsSupportSteelOneVerticalMemberToBeam)
                {
                    width = support.GetSupportSelectionParameterDouble("Length_w");
                }
                else
                {
                    width = support.GetSupportSelectionParameterDouble("Length_h");
                }

                // Only a dimension that grew past maxWidth during linking is clamped. Width-based
                // types are clamped with the W fit and vertical-member types with the L fit.
                if (width > maxWidth) {
                    if (!support.IsSupportSteelOneVerticalMember
                    && !support.IsSupportSteelOneVerticalMemberToBeam)
                    {
                        support.FitSupportRouteSizeSteelW(maxWidth);
                    } else {
                        support.FitSupportRouteSizeSteelL(maxWidth);
                    }
                }
            } else {
                // With a Width of 0 the list holds only the picked route and any route whose
                // projection lies at zero XY distance from it.
                UInt32Collection list = GetSupportRouteList(routeID, createPoint, this.Arg.GetPartsParametersDouble("Width", 0), support.CurrentViewport);
                supportRouteList = list;
                SupportLinkRoute(support, routeID, list, createPoint, insulationMode);

                // Bracket types keep the size they were given while linking; only the other types
                // are forced to the fixed Width.
                if (!support.IsSupportSteelBracket && !support.IsSupportSteelVerticalBracketForDuct) {
                    support.FitSupportRouteSizeSteelW(this.Arg.GetPartsParametersDouble("Width", 0));
                }
            }
            GC.KeepAlive(this);
            return support;
		}

		/// <summary>
		/// 支持要素を作成します
		/// </summary>
		/// <param name="createPoint">作成位置</param>
		/// <param name="rotateMatrix">回転行列</param>
		/// <returns>作成された支持</returns>
		protected Support CreateSupport(Point createPoint, Matrix rotateMatrix) {
			Support support;

            //部品の親フォルダを取得
            var partsItem = Arg.GetPartsItem();

            // With no part chosen in Arg there is nothing to build, so null tells the caller to
            // stop.
            if (partsItem == null) {
                GC.KeepAlive(this);
                return null;
            }

			var folder = partsItem.ParentFolder;
			// The entity is created dynamically from the folder's DllName and ClassName. A class
			// that is not a Support gives null through the as-cast.
			support = CreateEntity(folder.DllName, folder.ClassName) as Support;
			if (support == null) {
				return null;
			}
			// The type name and parts ID, with the sheet revision, tie the entity to the chosen
			// catalogue part.
			support.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
			support.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);

			//配置階の設定
			support.BaseFloorName = FloorHeightSetting.CurrentFloorName;

			// The support is placed at createPoint with its X axis along world X and its normal
			// along world Z, at scale 1. The final orientation comes from the Rotate call at the
			// end, which uses rotateMatrix about the same point.
			support.PartsAlignmentInfo = new PartsAlignmentInfo() {
				Point = createPoint,
				Vector = Point.XVector,
				Normal = Point.ZVector,
				Scale = 1,
			};
			// GetLayerID is inherited; its choice of layer depends on code not shown here.
			support.LayerID = GetLayerID();
            support.Single = false;
            support.NonAggregate = false;

            // シャフト支持の設定
            support.IsShaft = Arg.SupportTab != SupportCommandArg.SupportTabGroup.Support_AH
                && Arg.SupportTab != SupportCommandArg.SupportTabGroup.Support_A;

			// DesignPanel may be absent, in which case the pen and paint settings keep the entity
			// defaults.
			if (DesignPanel!=null) {
				support.PenColor = DesignPanel.Color;
				support.PenWidth = DesignPanel.Width;
				support.PenPattern = DesignPanel.Pattern;
				support.Paint = DesignPanel.Paint;
            }
            // AntiseismicClass is assigned before IsAntiseismicSupport is read on the next line,
            // so the own-weight choice is applied against the class just set.
            support.AntiseismicClass = Arg.AntiseismicClass;
            // 耐震支持の場合には自重使用の設定を行う
            if(support.IsAntiseismicSupport) {
           		bool useOwnWeight = false;
				// UseOwnWeight changes only when Arg actually holds the key; otherwise the
				// entity's own value stays.
				if(Arg.TryGetValue("UseOwnWeight", ref useOwnWeight)) {
					support.UseOwnWeight = useOwnWeight;
				}
            }
            // 鋼材反転の設定
			bool reverseAxis = false;
			// ReverseAxis is written as the string form of the bool into the PartsReverse
			// parameter, and only when Arg provides it.
			if (Arg.TryGetValue("ReverseAxis", ref reverseAxis)) {
				support.SetParameter("PartsReverse", reverseAxis.ToString());
			}

			// ユーザ選択した支持選定サイズを設定する
            var supportParameters = support.GetSupportSelectionParametersNoWeight();
			// Copies the user's selection values over the support's own for every parameter that
			// has no weight. Empty values are skipped, so the entity keeps its default for them.
			foreach(var supportParameter in supportParameters) {
				// 支持サイズチェック手動の場合、鋼材種類は既設定値を使用するので取得しない
				bool isSizeCheckFlag = false;
				// Material_a:Type is skipped only when SizeCheck is present and false. Example:
				// SizeCheck false with key Material_a:Type is not copied; SizeCheck missing or
				// true copies every key.
				if(!Arg.TryGetValue("SizeCheck", ref isSizeCheckFlag) || isSizeCheckFlag || !supportParameter.Key.Equals("Material_a:Type")) {
					string parameterValue = Arg.GetPartsParameters(supportParameter.Key, string.Empty);
					if(!string.IsNullOrEmpty(parameterValue)) {
						support.SetSupportSelectionParameter(supportParameter.Key, parameterValue);
					}
				}
			}

			//架台の場合はプレートサイズをゼロにする
			if (Arg.Key.Equals("SupportSteelCounter")) {
				support.SetPlateSizeZero();
			}

			//支持の回転
			RotateArg rotateArg = new RotateArg();
			rotateArg.BasePoint = createPoint;
			rotateArg.RotateMatrix = rotateMatrix;
			support.Rotate(rotateArg);

            GC.KeepAlive(this);
			return support;
		}

		/// <summary>
		/// ウレタン付きUボルトに合わせて保温を調整する配線要素のフラグを取得します
		/// </summary>
		/// <param name="supportRouteList">支持に使用する布設図面ID</param>
		/// <param name="insulationMode">保温厚のモード</param>
		/// <returns>配線要素IDごとのフラグ</returns>
		protected Dictionary<uint, bool> GetFitInslationFlagsForUrethane(UInt32Collection supportRouteList, SupportInsulationMode insulationMode) {
			// The result maps route ID to true for routes whose insulation should be fitted to a
			// urethane U-bolt. Routes that do not qualify are left out rather than stored as
			// false.
			var flags = new Dictionary<uint, bool>();
			// A null route list yields an empty map, which callers treat as no fitting.
			if (supportRouteList == null) {
				return flags;
			}

			// In Auto mode a route is flagged only if it is a pipe and not a duct,
			// GetKeySizeToUBolt succeeds, and the U-bolt part chosen for its insulation thickness
			// is a urethane type.
			if (insulationMode == SupportInsulationMode.Auto) {
				double outerDiameter = 0;
				foreach (uint routeID in supportRouteList) {
					Pipe pipe = FindEntity(routeID) as Pipe;
					if (pipe == null || pipe.IsDuct() || !pipe.GetKeySizeToUBolt(ref outerDiameter)) {
						continue;
					}
					var uBoltPartsID = new PartsID(Arg.GetUBoltParts(pipe.InsulationThickness));
					if (uBoltPartsID == null || uBoltPartsID.IsEmpty()) {
						continue;
					}
					if (uBoltPartsID.IsUBoltUrethane()) {
						flags[routeID] = true;
					}
				}
			} else if (insulationMode == SupportInsulationMode.All) {
				foreach (uint routeID in supportRouteList) {
					flags[routeID] = true;
				}
			}

			GC.KeepAlive(this);
			return flags;
		}
			
		/// <summary>
		/// 支持と布設図面の、リンク情報を設定をします
		/// </summary>
        /// <param name="support"> 支持</param>
        /// <param name="mainRouteID">メイン布設図面ID</param>
        /// <param name="supportRouteList"> 支持に使用する布設図面ID</param>
        /// <param name="createPoint"> 支持作成点</param>
        /// <param name="insulationMode">保温厚のモード</param>
		protected void SupportLinkRoute(Support support, uint mainRouteID, UInt32Collection supportRouteList, Point createPoint, SupportInsulationMode insulationMode) {
			// Supports that allow several routes link the whole list, using AllowHeight (default
			// 50) and the urethane flags. Other supports link only the main route.
			if (support.IsEnabledSupportMultiRoute()) {
                support.AddSupportRouteEntityLink(supportRouteList, mainRouteID, this.Arg.GetPartsParametersDouble("AllowHeight", 50), true, GetFitInslationFlagsForUrethane(supportRouteList, insulationMode));
				bool isFitRoute = Arg.GetPartsParametersBoolean("IsRouteFit", true);
				bool isPitch = Arg.GetPartsParametersBoolean("IsPitch", true);
                // IsRouteFit with IsPitch fits the width to the routes using SpareWidth and a
                // Pitch step.
                if (isFitRoute) {
                    if (isPitch) {
                        support.FitSupportRouteSize(Arg.GetPartsParametersDouble("SpareWidth", 50), Arg.GetPartsParametersDouble("Pitch", 50));
                    } else {
                        // Without pitch, the fit is driven by the supported weight, converted from
                        // N to kN (for example 2500 N gives 2.5). When no neighbour information
                        // exists, no fit is applied.
                        SupportNeighborInfo neighborInfo = support.GetSupportNeighborInfoForSupportingRouteWeight(supportNeighborSleeveEntitiesByRoute);
                        if (neighborInfo != null) {
                            double calcWeight = neighborInfo.WeightN / 1000;
                            support.FitSupportRouteSize(Arg.GetPartsParametersDouble("SpareWidth", 50), 0, true, calcWeight);
                        }
                    }
                } else {
                    // With route fitting off, the parameterless fit is used and the fixed Width is
                    // applied later by the caller.
                    support.FitSupportRouteSize();
                }
            } else {
                support.AddSupportRouteEntityLink(mainRouteID, true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 支持に使用する、近傍の平行な配線要素のIDリストを取得する
        /// </summary>
        /// <param name="routeID">配線要素ID</param>
        /// <param name="point">作成位置</param>
        /// <param name="supportWidth">支持幅</param>
        /// <param name="viewport">作成されるビューポート</param>
        /// <returns>支持に使用する配線要素のIDリスト</returns>
		protected UInt32Collection GetSupportRouteList(uint routeID, Point point, double supportWidth, Viewport viewport) {
			// The picked route is added first, so the result always holds it even when no
			// neighbour qualifies.
			var ret = new UInt32Collection();
			ret.Add(routeID);

			// Precondition: routeID must resolve to a FacilityEntity, because its result is cast
			// and used directly.
			Line routeLine = ((FacilityEntity)FindEntity(routeID)).GetRouteCenterLine();
			// The create point is projected onto the picked route's centre line, and every
			// distance below is measured from that projection.
			Point projectionPoint = routeLine.Lerp(routeLine.GetProjectInterpolater(point));
			Point vector = routeLine.Vector;
			Point zVector = Point.ZVector;
			// A vertical route changes which candidates count as parallel in both passes.
			bool isVertical = vector.IsParallel(zVector);

			// The first pass accepts routes on one side of the picked route within supportWidth
			// and records the farthest distance. The second pass fills the other side with what
			// width remains. Example: width 900 with routes at 200 and 500 leaves 400 for the
			// other side, so the span stays within 900.
			double maxLength = 0; //最大寸法更新
			foreach (var item in RouteDic.Values) {
				foreach (FacilityEntity entity in item) {
					Line entityLine = entity.GetRouteCenterLine();
					// For a vertical route, candidates must be parallel in 3D. For a horizontal
					// route, they must be parallel in XY and must not themselves be vertical.
					if (isVertical) {
						//垂直
						Point vector2 = entityLine.Vector;
						if (!vector2.IsParallel(vector)) {
							continue;
						}
					} else {
						//平行
						Point vector2 = entityLine.Vector;
						if (!vector2.IsParallelXY(vector)) {
							continue;
						}
						Point zPoint = Point.ZVector;
						Point vector3 = entityLine.Vector;
						if (vector3.IsParallel(zPoint)) {
							continue;
						}
					}
					// The projection must land within the candidate's own segment; the parameter 0
					// to 1 covers start to end.
					double interpolater = entityLine.GetProjectInterpolater(projectionPoint);
					if (interpolater < 0.0 || interpolater > 1.0) {
						continue;
					}
					Point entityProjectionPoint = entityLine.Lerp(interpolater);
					Point ab = entityProjectionPoint - projectionPoint;
					// The side test uses the viewport's Y vector when the viewport vector
					// IsVertical to the route, and the viewport vector otherwise. The first pass
					// discards candidates on the left of that vector.
					if (viewport.Vector.IsVertical(vector)) {
						if (viewport.YVector.IsLeftVectorXY(ab)) {
							continue;
						}
					} else {
						if (viewport.Vector.IsLeftVectorXY(ab)) {
							continue;
						}
					}
					// Distance is measured in XY only, so height differences between routes do not
					// count against the width.
					double distance = entityProjectionPoint.DistanceXY(projectionPoint);
					if (distance > supportWidth) {
						//支持幅を超えた
						continue;
					}
					// maxLength tracks the farthest accepted route on this side and is subtracted
					// from the width before the second pass.
					if (maxLength <= distance) {
						maxLength = distance; //最大寸法
					}

					// The picked route can also sit in RouteDic at distance 0, so the duplicate
					// check keeps each ID once.
					if (!ret.Contains(entity.ID)) {
						ret.Add(entity.ID);
					}
				}
			}
			// Whatever width the first side used up is no longer available for the second side.
			supportWidth = supportWidth - maxLength; //選択した布設図面から一番離れている最大寸法を除く
			foreach (var item in RouteDic.Values) {
				foreach (FacilityEntity entity in item) {
					Line entityLine = entity.GetRouteCenterLine();
					if (isVertical) {
						//垂直
						Point vector2 = entityLine.Vector;
						if (!vector2.IsParallel(vector)) {
							continue;
						}
					} else {
						//平行
						Point vector2 = entityLine.Vector;
						if (!vector2.IsParallelXY(vector)) {
							continue;
						}
						Point zPoint = Point.ZVector;
						Point vector3 = entityLine.Vector;
						if (vector3.IsParallel(zPoint)) {
							continue;
						}
					}
					double interpolater = entityLine.GetProjectInterpolater(projectionPoint);
					if (interpolater < 0.0 || interpolater > 1.0) {
						continue;
					}
					Point entityProjectionPoint = entityLine.Lerp(interpolater);
					Point ab = entityProjectionPoint - projectionPoint;
					if (viewport.Vector.IsVertical(vector)) {
						// The second pass discards candidates on the right, which is the side the
						// first pass kept. A candidate accepted in both passes is stored once
						// because of the Contains check.
						if (viewport.YVector.IsRightVectorXY(ab)) {
							continue;
						}
					} else {
						if (viewport.Vector.IsRightVectorXY(ab)) {
							continue;
						}
					}
					double distance = entityProjectionPoint.DistanceXY(projectionPoint);
					// The reduced width applies here, so the farthest routes on both sides
					// together stay within the original width.
					if (distance > supportWidth) {
						continue;
					}
					if (!ret.Contains(entity.ID)) {
						ret.Add(entity.ID);
					}
				}
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 免除規定に該当する支持要素を削除する
		/// </summary>
		/// <param name="supports">支持コレクション</param>
		/// <returns>削除された支持がある場合はtrue そうでない場合はfalse</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool DeleteSupportsByExemptionRule(DbEntities supports) {
			Support support;
			// Exempt supports are collected first and removed from the input after the loop, so
			// the collection is not changed while it is being enumerated.
			DbEntities deleteEntities = new DbEntities();
			foreach (DbEntity item in supports) {
				support = item as Support;
				if (support == null) {
					continue;
				}
				// The single-support call deletes the entity itself; this method only drops it
				// from the caller's collection.
				bool isExempt = DeleteSupportByExemptionRule(support);
				if (isExempt) {
					deleteEntities.Add(support);
				}
			}

			supports.Remove(deleteEntities);
			GC.KeepAlive(this);
			// Returns true when at least one support was removed.
			return deleteEntities.Count < 1 ? false : true;
		}

		/// <summary>
		/// 支持要素が免除規定に該当するとき、支持要素を削除する
		/// </summary>
		/// <param name="support">支持</param>
		/// <returns>削除された場合はtrue そうでない場合はfalse</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool DeleteSupportByExemptionRule(Support support) {
			// Only antiseismic supports on non-vertical routes can be exempt; all others are kept.
			if (!support.IsAntiseismicSupport) {
				GC.KeepAlive(this);
				return false;
			}
			if (support.IsSupportForVerticalRoute) {
				GC.KeepAlive(this);
				return false;
			}

			// A support with no linked routes has nothing to compare against, so it is kept.
			var lists = support.GetLinkedRouteEntities();
			if (lists == null || lists.Count == 0) {
				GC.KeepAlive(this);
				return false;
			}

			// Four exemption tests are tracked. Outer diameter and perimeter apply only when
			// exactly one route is linked, width only for multi-route supports, and hanger length
			// only for hanging supports. A test stays true only while every linked route has that
			// limit enabled and the value is within it.
			bool isOuterDiameter = lists.Count == 1;
			bool isPerimieter = lists.Count == 1 ? true : false;
			bool isWidth = support.IsEnabledSupportMultiRoute();
			bool isHanger = support.IsHangingSupport;
			foreach(DbEntity listItem in lists) {
				// Linked items that are not facility entities, or that have no interval items, are
				// skipped and do not turn any test off.
				var entity = listItem as FacilityEntity;
				if(entity == null) {
					continue;
				}
				var item = entity.GetSupportIntervalItems();
				if(item == null) {
					continue;
				}
				if(isOuterDiameter) {
					if(item.OuterDiameter!=null && item.OuterDiameter.Enabled) {
						isOuterDiameter = isOuterDiameter && true;
					}
					else {
						isOuterDiameter = isOuterDiameter && false;
					}
					if(isOuterDiameter) {
						double routeOuterDiameter = 0.0;

						// Flexible conduit sizes use Diameter and other sizes use Outside. When
						// there is no Size the diameter stays 0 and passes any limit.
						Size size = entity.Size as Size;
						if (size != null)
						{
							if(size.IsElFlexibleFreeSizePipeCategory()){
								//フレキシブル電線管
								routeOuterDiameter = size.Diameter;
							} else {
								routeOuterDiameter = size.Outside;
							}
						}
						// A route larger than the limit ends the diameter test for the whole
						// support.
						if(routeOuterDiameter > item.OuterDiameter.Value) {
							isOuterDiameter = false;
						}
					}
				}
				if(isPerimieter) {
					if(item.Perimeter!=null && item.Perimeter.Enabled) {
						isPerimieter = isPerimieter && true;
					}
					else {
						isPerimieter = isPerimieter && false;
					}
					if(isPerimieter) {
						double routePerimieter = 0.0;
						var size = entity.Size;
						if(size != null) {
							// Perimeter by size category: rectangular ducts (W+H)*2, so 400 by 200
							// gives 1200; racks use MaxSize; round ducts Diameter*π, so 200 gives
							// about 628.3; polygon cardboard ducts Outside*π. Anything else uses
							// the 外径 property times π.
							if(size.IsRectDuctCategory()) {
								//ダクト角型
								routePerimieter = (size.W+size.H)*2;
							} else if(size.IsElRackCategory()) {
								//ラック
								routePerimieter = size.MaxSize;
							} else if(size.IsElRectCategory()) {
								//電線ダクト角型
								routePerimieter = (size.W+size.H)*2;
							} else if(size.IsCircleDuctCategory()) {
								//ダクト円形
								routePerimieter = size.Diameter*System.Math.PI;
							} else if(size.IsPolygonCardboardDuctCategory()) {
								//段ボールダクト多角形
								routePerimieter = size.Outside*System.Math.PI;
							} else {
								routePerimieter = StringConvert.ToDouble(entity.GetPropertyValue("外径", "0.0")) * System.Math.PI;
							}
						}
						if(routePerimieter > item.Perimeter.Value) {
							isPerimieter = false;
						}
					}
				}
				if(isWidth) {
					if(item.SupportWidth!=null && item.SupportWidth.Enabled) {
						isWidth = isWidth && true;
					}
					else {
						isWidth = isWidth && false;
					}
					if(isWidth) {
						// The width test compares the support's Length_w with each route's
						// SupportWidth limit.
						double supportWidth = support.GetSupportSelectionParameterDouble("Length_w");
						if(supportWidth > item.SupportWidth.Value) {
							isWidth = false;
						}
					}
				}
				if(isHanger) {
					if(item.HangerLength!=null && item.HangerLength.Enabled) {
						isHanger = isHanger && true;
					}
					else {
						isHanger = isHanger && false;
					}
					if(isHanger) {
						// The hanger test compares the support's Length_h with each route's
						// HangerLength limit.
						double supportHangLength = support.GetSupportSelectionParameterDouble("Length_h");
						if(supportHangLength > item.HangerLength.Value) {
							isHanger = false;
						}
					}
				}
			}

			// Passing any one test is enough to delete the support. Otherwise it is kept and false
			// is returned.
			if(!isOuterDiameter && !isPerimieter && !isWidth && !isHanger) {
				return false;
			}
			// Deletion happens here, so DeleteSupportsByExemptionRule only has to drop the entity
			// from its list.
			support.Delete();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 選択した支持と近傍支持に対して、支持重量文字情報を所持するラバーの作成を行います。
		/// </summary>
		/// <param name="textRubbers">文字ラバーリスト</param>
        /// <param name="crossRubbers">×ラバーリスト</param>
        /// <param name="questionRubbers">？ラバーリスト</param>
        /// <param name="isAntiseismicSupport">耐震支持であるかを表す値</param>
        /// <param name="support">選択中の支持</param>
        /// <param name="viewport">支持が配置されているビューポート</param>
		protected void CreateRubberWeightWithNeighborSupport(List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, List<PartsAlignmentInfo> questionRubbers, [MarshalAs(UnmanagedType.U1)] bool isAntiseismicSupport, Support support,Viewport viewport) {
			// Neighbours are found through both horizontal and vertical neighbour information. The
			// selected support is then added so it gets its own rubbers too.
			var neighborSupports = GetNeighborSupport(support);
			neighborSupports.Add(support);

			foreach (DbEntity entity in neighborSupports) {
				Support item = entity as Support;
				if (item == null) {
					continue;
				}
				// 支持重量計算
				CreateRubberWeight(textRubbers, crossRubbers, questionRubbers, isAntiseismicSupport, item, viewport);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択した支持と近傍支持に対して、支持重量文字情報を所持するラバーの作成を行います。
		/// </summary>
		/// <param name="textRubbers">文字ラバーリスト</param>
        /// <param name="crossRubbers">×ラバーリスト</param>
        /// <param name="questionRubbers">？ラバーリスト</param>
        /// <param name="support">選択中の支持</param>
        /// <param name="viewport">支持が配置されているビューポート</param>
		protected void CreateRubberWeightWithNeighborSupport(List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, List<PartsAlignmentInfo> questionRubbers, Support support, Viewport viewport) {
			// Uses the selected support's own antiseismic flag.
			CreateRubberWeightWithNeighborSupport(textRubbers, crossRubbers, questionRubbers, support.IsAntiseismicSupport, support, viewport);
		}

		/// <summary>
		/// 支持重量文字情報ラバーを作成する
		/// </summary>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="questionRubbers">？ラバー</param>
        /// <param name="isAntiseismicSupport">耐震かを表す値</param>
        /// <param name="support">選定した支持</param>
        /// <param name="viewport">支持が作成されたビューポート</param>
		protected void CreateRubberWeight(List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, List<PartsAlignmentInfo> questionRubbers, [MarshalAs(UnmanagedType.U1)] bool isAntiseismicSupport, Support support, Viewport viewport) {
			var weightString = "";
			// Nothing is added when no weight text can be produced, so the three lists can stay
			// untouched.
			if(TryGetWeightString(support, isAntiseismicSupport, ref weightString)) {
				var vector = viewport.Vector;
				var normal = viewport.Normal;
				// The bounding box is taken in the viewport frame. The text runs between box edges
				// 5 and 4 at a fixed size of 12, with width checking off so it always shows.
				var box = support.GetBoundingBox(viewport, normal, vector, true, false);
				var edge1 = box.get_Edge(4);
				var item1 = new RubberOfRouteText(box.get_Edge(5), edge1, weightString);
				item1.TextSize = new System.Drawing.SizeF(12, 12);
				item1.NoWidthCheck = true;
				textRubbers.Add(item1);

				bool isQuestion = false;
				// An intolerable support gets a marker at the box centre, drawn at scale 4.
				// isQuestion sends it to the question list and otherwise to the cross list.
				if(!support.IsTolerableSupport(ref isQuestion, supportNeighborSleeveEntitiesByRoute)) {
					var item2 = support.PartsAlignmentInfo;
					item2.Point = box.Center;
					item2.Scale = 4;
					if(isQuestion) {
						questionRubbers.Add(item2);
					}
					else {
						crossRubbers.Add(item2);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 支持重量文字情報ラバーを作成する
		/// </summary>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="questionRubbers">？ラバー</param>
        /// <param name="support">選定した支持</param>
        /// <param name="viewport">支持が作成されたビューポート</param>
		protected void CreateRubberWeight(List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, List<PartsAlignmentInfo> questionRubbers, Support support, Viewport viewport) {
			CreateRubberWeight(textRubbers, crossRubbers, questionRubbers, support.IsAntiseismicSupport, support, viewport);
		}

		/// <summary>
		/// 支持重量文字情報の取得を試みる
		/// </summary>
		/// <param name="support">支持</param>
		/// <param name="isAntiseismicSupport">支持が耐震支持であるかを表す値</param>
		/// <param name="string">取得した文字情報</param>
        /// <returns>正常に取得できた場合はtrue、そうでない場合はfalse</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		protected bool TryGetWeightString(Support support, [MarshalAs(UnmanagedType.U1)] bool isAntiseismicSupport, ref string @string) {
			// A null support yields false without touching the output string.
			if (support == null)
			{
				return false;
			}
			// No neighbour weight information means there is no weight to show, so false is
			// returned.
			var item = support.GetSupportNeighborInfoForSupportingRouteWeight(isAntiseismicSupport, supportNeighborSleeveEntitiesByRoute);
			if (item == null) {
				GC.KeepAlive(this);
				return false;
			}
			// Weight goes from N to kN by dividing by 1000 (1234 N gives 1.234) and is passed to
			// Calc.RoundUp with 2 digits before kN is appended.
			double value = Calc.RoundUp(item.WeightN / 1000, 2);
			var unit = "kN";
			@string = value + unit;
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// サイズ再選定に失敗した支持の情報をメッセージで通知する
		/// </summary>
		protected void SetErrorMessageOfReselection() {
			// Issues one general warning followed by one line per failed support ID.
			if (reselectionFailedEntityIDs != null) {
				if (reselectionFailedEntityIDs.Count > 0) {
					Message.Warning("支持幅や高さなどが選定表の範囲を超えたため、条件の近いサイズで鋼材サイズを選定しました。");
					foreach (var id in reselectionFailedEntityIDs) {
						Message.Warning($"要素ID={id}");
					}
				}

				// The list is cleared even when it was empty, so each failure is reported only
				// once.
				reselectionFailedEntityIDs.Clear();

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ×ラバーを追加する
		/// </summary>
		/// <param name="info">配置情報</param>
		/// <param name="viewport">追加を行うビューポート</param>
		private void SetRubberCross(PartsAlignmentInfo info, Viewport viewport) {
			// The cross part is looked up in the Japanese parts tree; when it is absent no marker
			// is drawn.
			PartsItem crossParts = Database.GetPartsItem(PartsID.GetOverLapCrossPartsID(ValleLia.Tools.SpotPartsTreeLanguage.JP));
			if(crossParts == null) {
				//見つからないときは配置を行わない
				GC.KeepAlive(this);
				return;
			}

			// The part's primitives are generated for this alignment and viewport, then wrapped in
			// one rubber.
			Primitives.Primitives crossPriminives = crossParts.GetPrimitives(info, viewport);
			SetRubberPrimitives(crossPriminives, viewport);
		}

		/// <summary>
		/// ？ラバーを追加する
		/// </summary>
		/// <param name="info">配置情報</param>
		/// <param name="viewport">追加を行うビューポート</param>
		private void SetRubberQuestion(PartsAlignmentInfo info, Viewport viewport) {
			// Same as the cross marker but with the question part; a missing part is skipped
			// silently.
			PartsItem questionParts = Database.GetPartsItem(PartsID.GetQuestionPartsID(ValleLia.Tools.SpotPartsTreeLanguage.JP));
			if (questionParts == null)
			{
				//見つからないときは配置を行わない
				GC.KeepAlive(this);
				return;
			}

			Primitives.Primitives questionPriminives = questionParts.GetPrimitives(info, viewport);
			SetRubberPrimitives(questionPriminives, viewport);
		}

		/// <summary>
		/// 配置部材のラバーを追加する
		/// </summary>
		/// <param name="primitives">プリミティブ</param>
		/// <param name="viewport">追加を行うビューポート</param>
		private void SetRubberPrimitives(Primitives.Primitives primitives, Viewport viewport) {
			// All primitives of the part go into a single rubber, so the marker is drawn as one
			// item.
			RubberOfPrimitive primitiveRubber = new RubberOfPrimitive();
			//カーソル位置がわかるように赤で表示する
			primitiveRubber.SetFixColor(System.Drawing.Color.Red);

            // LayoutID 0 and Visible true are set before the primitives are added.
            primitiveRubber.LayoutID = 0;
			primitiveRubber.Visible = true;

			foreach (var item in primitives.Values)
			{
				primitiveRubber.Add(item);
			}
			// The rubber is handed to the inherited AddRubberItem, which the drawing uses for
			// preview.
			base.AddRubberItem(primitiveRubber);
		}

		/// <summary>
		/// 接続部ラバーを描画するかを取得
		/// </summary>
		/// <param name="routeItem">配線要素情報</param>
		/// <param name="isEndJoint">接続終端であるかを表す値</param>
		/// <param name="drawingSurface">描画面</param>
        /// <returns>描画する場合はtrue、そうでない場合はfalse</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsViewJointRubber(SupportNeighborRouteItem routeItem, [MarshalAs(UnmanagedType.U1)] bool isEndJoint, IDrawingSurface drawingSurface) {
			//管自体が表示されているかで表示/非表示を設定する
			FacilityEntity facility = FindEntity(routeItem.RouteID) as FacilityEntity;
			// If the route itself no longer exists, no joint marker is shown.
			if (facility == null) {
				GC.KeepAlive(this);
				return false;
			}

			uint id;
			// An end joint uses the entity at EntityIDE and a start joint uses the one at
			// EntityIDS.
			if (isEndJoint) {
				id = routeItem.EntityIDE;
			} else {
				id = routeItem.EntityIDS;
			}

			// When EntityIDE is 0, visibility follows the route itself for both start and end
			// joints.
			if (routeItem.EntityIDE == 0) {
				GC.KeepAlive(this);
				return facility.IsDraw(drawingSurface);
			}

			// A joint entity that cannot be found hides the marker.
			FacilityEntity entity = FindEntity(id) as FacilityEntity;
			if (entity == null) {
				return false;
			}
			GC.KeepAlive(this);
			return entity.IsDraw(drawingSurface);
		}

		/// <summary>
		/// 支持間距離のラバーを作成する
		/// </summary>
		/// <param name="doneTerminals">処理済みの終端の情報</param>
		/// <param name="checkJointAndEdges">接続部の情報と基準点</param>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="support">支持</param>
        /// <param name="supportNeighborInfo">近傍支持情報</param>
        /// <param name="viewport">ラバーを作成するビューポート</param>
        /// <param name="antiseismicSupport">耐震支持として扱うかを表す値</param>
        /// <param name="vertical">垂直方向の寸法であるかを表す値</param>
        /// <param name="digits">小数点以下の桁数</param>
		protected void CreateRubberDistance(Dictionary<uint, List<Tuple<EntityKey, uint, ContainerNode>>> doneTerminals, Dictionary<ContainerNode, Tuple<bool, Point>> checkJointAndEdges, List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, Support support, SupportNeighborInfo supportNeighborInfo, Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool antiseismicSupport,
			[MarshalAs(UnmanagedType.U1)] bool vertical, int digits) {
			//単一の配線要素を支持しているか
			bool isSingle = support.GetLinkedRouteEntities().Count == 1 ? true : false;
			// Each terminal is one path walked from this support toward a neighbouring support,
			// joint or end. The passed route items are processed terminal by terminal.
			foreach (var terminal in supportNeighborInfo.SupportNeighborTerminals.Values) {

				//通過した配線項目を区間、連続する配線ごとに分ける
				var passedRouteItemSections = new List<List<List<SupportNeighborRouteItem>>>();
				//区間の添字
				int lastSectionNoIndex = 0;
				//連続する配線の添字
				int lastRouteNoIndex = 0;
				// Items are grouped into sections and runs. A new section starts when the next
				// item's search direction is not parallel or is reversed. A new run starts after
				// an item whose end is not Connect. Example: A (Connect), B (Joint), C all in one
				// direction gives one section [[A,B],[C]].
				for (int i = 0; i < terminal.PassedRouteItems.Count; ++i) {
					var passedRouteItem = terminal.PassedRouteItems[i];
					if (passedRouteItemSections.Count == lastSectionNoIndex) {
						passedRouteItemSections.Add(new List<List<SupportNeighborRouteItem>>());
					}
					var nos = passedRouteItemSections[lastSectionNoIndex];
					if (nos.Count == lastRouteNoIndex) {
						nos.Add(new List<SupportNeighborRouteItem>());
					}
					nos[lastRouteNoIndex].Add(passedRouteItem);
					//連続していない場合は次の配線とする
					if (passedRouteItem.EdgeE != SupportNeighborRouteEdge.Connect) {
						++lastRouteNoIndex;
					}
					if (i < terminal.PassedRouteItems.Count - 1) {
						var s1 = terminal.PassedRouteItems[i + 1].SearchVector;
						var s2 = passedRouteItem.SearchVector;
						bool isOppositeDirection = false;
						if (s2.IsParallel(s1, ref isOppositeDirection)) {
							if (!isOppositeDirection) {
								//次の配線項目が同じ向きの場合は同じ区間とする
								continue;
							}
						}
					}
					// Reached after a direction change or after the last item; it opens a new
					// section and resets the run index for it.
					++lastSectionNoIndex;
					lastRouteNoIndex = 0;
				}
				// Joint and end distance checks apply only to horizontal measurement.
				if (!vertical)
				{
					//継手や端部からの距離を確認する
					foreach (var passedRouteItemSection in passedRouteItemSections) {
						foreach (var passedRouteItems in passedRouteItemSection) {
							double heightDiff = 0;
							// Run length: the first and last items add their distance from the
							// support or joint, and the middle items add their centre distance.
							for (int cnt = 0; cnt < passedRouteItems.Count; ++cnt) {
								var item = passedRouteItems[cnt];
								//両端は支持や継手からの距離、途中は中心の距離を加算する
								if ((cnt == 0) || (cnt == (passedRouteItems.Count - 1)))
								{
									heightDiff += item.DistanceXY;
								}
								else
								{
									heightDiff += item.CenterDistanceXY;
								}
							}
							// Zero-length runs are ignored so no marker is placed for them.
							if (Calc.IsNearZero(heightDiff))
							{
								continue;
							}
							var firstPassedRouteItem = passedRouteItems[0];
							var endPassedRouteItem = passedRouteItems[passedRouteItems.Count - 1];

							//始端が継手または端部の場合
							if ((firstPassedRouteItem.EdgeS == SupportNeighborRouteEdge.Joint) ||
								(firstPassedRouteItem.EdgeS == SupportNeighborRouteEdge.Edge)) {
								double s = 0;
								if (firstPassedRouteItem.EdgeS == SupportNeighborRouteEdge.Joint)
								{
									s = GetJointInterval(firstPassedRouteItem.RouteID, antiseismicSupport, isSingle);
								}
								else
								{
									s = GetEdgeInterval(firstPassedRouteItem.RouteID, antiseismicSupport, isSingle);
								}
								if (s != 0) {
									// A run is within the interval only when its far end is a
									// support and its length is below the interval plus 0.001.
									// Example: interval 600 with length 550 passes and 650 fails.
									bool isWithinInterval = endPassedRouteItem.EdgeE == SupportNeighborRouteEdge.Support && heightDiff < s + 0.001;
									// A node already recorded is overwritten only by a
									// within-interval result. Once any support covers a joint, its
									// flag stays true and no cross is drawn there.
									if (!checkJointAndEdges.ContainsKey(firstPassedRouteItem.NodeS) || isWithinInterval) {
										// Nothing is recorded when the joint or route is hidden in
										// this viewport.
										bool isViewJointRubber = IsViewJointRubber(firstPassedRouteItem, false, viewport);
										if (isViewJointRubber) {
											checkJointAndEdges[firstPassedRouteItem.NodeS] = new Tuple<bool, Point>(isWithinInterval, firstPassedRouteItem.CenterS);
										}
									}
								}
							}
							//終端が継手または端部の場合
							if ((endPassedRouteItem.EdgeE == SupportNeighborRouteEdge.Joint) || (endPassedRouteItem.EdgeE == SupportNeighborRouteEdge.Edge)) {
								double jointInterval;
								if (endPassedRouteItem.EdgeE == SupportNeighborRouteEdge.Joint)
								{
									jointInterval = GetJointInterval(endPassedRouteItem.RouteID, antiseismicSupport, isSingle);
								}
								else
								{
									jointInterval = GetEdgeInterval(endPassedRouteItem.RouteID, antiseismicSupport, isSingle);
								}

								if (jointInterval != 0) {
									bool isWithinInterval = firstPassedRouteItem.EdgeS == SupportNeighborRouteEdge.Support && heightDiff < jointInterval + 0.001;
									if (!checkJointAndEdges.ContainsKey(endPassedRouteItem.NodeE) || isWithinInterval) {
										bool isViewJointRubber = IsViewJointRubber(endPassedRouteItem, true, viewport);
										if (isViewJointRubber) {
											checkJointAndEdges[endPassedRouteItem.NodeE] = new Tuple<bool, Point>(isWithinInterval, endPassedRouteItem.CenterE);
										}
									}
								}
							}
						}
					}
				}

				// doneTerminals is optional. When supplied, it stops the same terminal from being
				// handled twice across calls.
				if (doneTerminals != null) {
					int index = terminal.PassedRouteItems.Count - 1;
					var lastRouteItem = terminal.PassedRouteItems[index];
					List<Tuple<EntityKey, uint, ContainerNode>> doneTerminal = null;
					// Entries are grouped by support ID, and each entry is a terminal's edge key,
					// last route ID and last end node.
					if (!doneTerminals.TryGetValue(support.ID, out doneTerminal)) {
						doneTerminal = new List<Tuple<EntityKey, uint, ContainerNode>>();
						doneTerminals[support.ID] = doneTerminal;
					}

					//同じ終端を重複して処理しないための処理
					bool isDone = false;
					foreach (var item in doneTerminal) {
						var key = item.Item1;
						if (key.ExternalID == terminal.EdgeExternalID && key.EntityID == terminal.EdgeEntityID
							&& item.Item2 == lastRouteItem.RouteID && item.Item3 == lastRouteItem.NodeE) {
							isDone = true;
							break;
						}
					}
					// A terminal already done skips its distance text and interval crosses. The
					// joint checks above have still run for it.
					if (isDone) {
						continue;
					}

					var knownterminal = new EntityKey(terminal.EdgeExternalID, terminal.EdgeEntityID);
					doneTerminal.Add(new Tuple<EntityKey, uint, ContainerNode>(knownterminal, lastRouteItem.RouteID, lastRouteItem.NodeE));

					// When the path ends at another support, an entry is also filed under that
					// support's ID, keyed by this support and the first route, with a null node.
					if (lastRouteItem.EdgeE == SupportNeighborRouteEdge.Support) {
						//相手側の支持からの終端として登録する
						List<Tuple<EntityKey, uint, ContainerNode>> neighborDoneTerminal = null;
						if (!doneTerminals.TryGetValue(lastRouteItem.EntityIDE, out neighborDoneTerminal)) {
							neighborDoneTerminal = new List<Tuple<EntityKey, uint, ContainerNode>>();
							doneTerminals[lastRouteItem.EntityIDE] = neighborDoneTerminal;
						}
						var reverseKey = new EntityKey(support.ID);
						neighborDoneTerminal.Add(new Tuple<EntityKey, uint, ContainerNode>(reverseKey, terminal.PassedRouteItems[0].RouteID, null));
					}

				}
				// Distance text is made per section only if at least one route in it is drawn in
				// this viewport and the section length is not zero.
				foreach (var route in passedRouteItemSections) {
					double sectionLength = 0.0;
					bool setupRouteEntity = false;
					foreach (var subRoute in route) {
						foreach (var routeItem in subRoute) {
							double distance;
							// Vertical measurement uses 3D centre distance and horizontal
							// measurement uses XY centre distance.
							if (vertical) {
								distance = routeItem.CenterDistance;
							} else {
								distance = routeItem.CenterDistanceXY;
							}
							sectionLength += distance;
							if (!setupRouteEntity) {
								FacilityEntity entity = FindEntity(routeItem.RouteID) as FacilityEntity;
								if (entity != null) {
									setupRouteEntity = setupRouteEntity || entity.IsDraw(viewport);
								}
							}
						}
					}
					if (setupRouteEntity && (!Calc.IsNearZero(sectionLength))) {
						foreach (var subRoute in route) {
							double length = 0.0;
							Point startCenterPoint = new Point();
							uint startRouteID = 0;
							bool isStarted = false;
							for (int index = 0; index < subRoute.Count; ++index) {
								var routeItem = subRoute[index];
								if (!isStarted)
								{
									startRouteID = routeItem.RouteID;
									startCenterPoint = routeItem.CenterS;
									length = 0.0;
									isStarted = true;
								}
								double distance;
								if (vertical) {
									distance = routeItem.CenterDistance;
								} else {
									distance = routeItem.CenterDistanceXY;
								}
								length += distance;
								// A run ends at its last item or at any end that is not Connect;
								// one text label is emitted per run.
								if ((index >= subRoute.Count - 1) || (routeItem.EdgeE != SupportNeighborRouteEdge.Connect))
								{
									var searchVector = routeItem.SearchVector;
									var offset = routeItem.CenterE - startCenterPoint;
									// The end point is the start plus SearchVector scaled by
									// Point.Valvavan of the offset, so the label follows the
									// search direction.
									var projected = routeItem.SearchVector * Point.Valvavan(offset, searchVector);
									var endPoint = startCenterPoint + projected;
									// The length is passed to Calc.RoundUp with the requested
									// digits; the overloads without a digits argument pass 0.
									var roundedLength = Calc.RoundUp(length, digits);
									var textRubber = new RubberOfRouteText(startCenterPoint, endPoint, roundedLength.ToString());
									textRubber.TextSize = new System.Drawing.SizeF(11, 11);

									var entity = FindEntity(startRouteID) as FacilityEntity;
									if (entity != null)
									{
										// The label is pushed sideways by half the route width
										// plus 10; a width of 100 gives 60.
										textRubber.OffsetY = entity.Size.Width * 0.5 + 10;
									}
									textRubbers.Add(textRubber);
									isStarted = false;
								}
							}
						}
					}
				}

				//支持間隔の上限を超えているかを確認する
				double minInterval = 0.0;
				double totalLength = 0.0;
				foreach (var section in passedRouteItemSections)
				{
					foreach (var subRoute in section)
					{
						foreach (var routeItem in subRoute)
						{
							var interval = GetRouteInterval(routeItem.RouteID, antiseismicSupport, vertical, isSingle);
							if (interval != 0)
							{
								if ((minInterval == 0.0) || (interval < minInterval))
								{
									minInterval = interval;
								}
							}
							double distance;
							if (vertical)
							{
								distance = routeItem.CenterDistance;
							}
							else
							{
								distance = routeItem.CenterDistanceXY;
							}
							totalLength += distance;
						}
					}
				}
				// An excess beyond 0.001 marks every run with a cross. Example: minimum interval
				// 2000 against a total of 2100 adds crosses; 2000.0005 does not.
				if ((minInterval != 0.0) && ((minInterval + 0.001) < totalLength))
				{
					foreach (var section in passedRouteItemSections)
					{
						// For horizontal measurement, sections whose first item searches along Z
						// are skipped, so vertical stretches get no cross.
						if (!vertical)
						{
							var right = Point.ZVector;
							if (Point.IsParallel(section[0][0].SearchVector, right))
							{
								continue;
							}
						}
						foreach (var subRoute in section)
						{
							var start = new Point();
							bool isFirst = false;
							for (int vecIndex = 0; vecIndex < subRoute.Count; ++vecIndex)
							{
								var vec = subRoute[vecIndex];
								if (!isFirst)
								{
									start = vec.CenterS;
									isFirst = true;
								}

								if ((vecIndex >= (subRoute.Count - 1)) || (vec.EdgeE != SupportNeighborRouteEdge.Connect))
								{
									var searchVector = vec.SearchVector;
									var offset = (vec.CenterE - start);
									var projected = vec.SearchVector * Point.Valvavan(offset, searchVector);
									var end = (start + projected);
									// The cross sits at the midpoint of the run's projected start
									// and end, drawn at scale 3.
									var label = new PartsAlignmentInfo()
									{
										Point = ((start + end) * 0.5),
										Scale = 3,
									};
									crossRubbers.Add(label);
									isFirst = false;
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 支持間距離のラバーを作成する
		/// </summary>
		/// <param name="doneTerminals">処理済みの終端の情報</param>
		/// <param name="checkJointAndEdges">接続部の情報と基準点</param>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="support">支持</param>
        /// <param name="supportNeighborInfo">近傍支持情報</param>
        /// <param name="viewport">ラバーを作成するビューポート</param>
        /// <param name="antiseismicSupport">耐震支持として扱うかを表す値</param>
        /// <param name="vertical">垂直方向の寸法であるかを表す値</param>
		protected void CreateRubberDistance(Dictionary<uint, List<Tuple<EntityKey, uint, ContainerNode>>> doneTerminals, Dictionary<ContainerNode, Tuple<bool, Point>> checkJointAndEdges, List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, Support support, SupportNeighborInfo supportNeighborInfo, Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool antiseismicSupport,
			[MarshalAs(UnmanagedType.U1)] bool vertical) {
			// Defaults to 0 decimal places for the distance text.
			CreateRubberDistance(doneTerminals, checkJointAndEdges, textRubbers, crossRubbers, support, supportNeighborInfo, viewport, antiseismicSupport, vertical, 0);
		}

		/// <summary>
		/// 支持間距離のラバーを作成する
		/// </summary>
		/// <param name="doneTerminals">処理済みの終端の情報</param>
		/// <param name="checkJointAndEdges">接続部の情報と基準点</param>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="support">支持</param>
        /// <param name="supportNeighborInfo">近傍支持情報</param>
        /// <param name="viewport">ラバーを作成するビューポート</param>
        /// <param name="antiseismicSupport">耐震支持として扱うかを表す値</param>
		protected void CreateRubberDistance(Dictionary<uint, List<Tuple<EntityKey, uint, ContainerNode>>> doneTerminals, Dictionary<ContainerNode, Tuple<bool, Point>> checkJointAndEdges, List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, Support support, SupportNeighborInfo supportNeighborInfo, Viewport viewport, [MarshalAs(UnmanagedType.U1)] bool antiseismicSupport) {
			// Whether to measure vertically comes from the support, not from the kind of neighbour
			// information passed in.
			CreateRubberDistance(doneTerminals, checkJointAndEdges, textRubbers, crossRubbers, support, supportNeighborInfo, viewport, antiseismicSupport, support.IsSupportForVerticalRoute);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 支持間距離のラバーを作成する
		/// </summary>
		/// <param name="doneTerminals">処理済みの終端の情報</param>
		/// <param name="checkJointAndEdges">接続部の情報と基準点</param>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="support">支持</param>
        /// <param name="supportNeighborInfo">近傍支持情報</param>
        /// <param name="viewport">ラバーを作成するビューポート</param>
		protected void CreateRubberDistance(Dictionary<uint, List<Tuple<EntityKey, uint, ContainerNode>>> doneTerminals, Dictionary<ContainerNode, Tuple<bool, Point>> checkJointAndEdges, List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, Support support, SupportNeighborInfo supportNeighborInfo, Viewport viewport) {
			// The antiseismic flag comes from the support itself.
			CreateRubberDistance(doneTerminals, checkJointAndEdges, textRubbers, crossRubbers, support, supportNeighborInfo, viewport, support.IsAntiseismicSupport);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 支持間距離のラバーを作成する
		/// </summary>
		/// <param name="rubberDistanceMode">距離ラバー作成モード</param>
		/// <param name="doneTerminals">処理済みの終端の情報</param>
		/// <param name="checkJointAndEdges">接続部の情報と基準点</param>
		/// <param name="textRubbers">文字ラバー</param>
        /// <param name="crossRubbers">×ラバー</param>
        /// <param name="support">支持</param>
        /// <param name="viewport">ラバーを作成するビューポート</param>
		protected void CreateRubberDistance(RubberDistanceMode rubberDistanceMode, Dictionary<uint, List<Tuple<EntityKey, uint, ContainerNode>>> doneTerminals, Dictionary<ContainerNode, Tuple<bool, Point>> checkJointAndEdges, List<RubberOfRouteText> textRubbers, List<PartsAlignmentInfo> crossRubbers, Support support, Viewport viewport) {
            // The sleeve lookup is shared with the neighbour search so that sleeves between routes
            // are taken into account.
            FindSupportNeighborArg arg = new FindSupportNeighborArg();
            arg.SleeveEntitiesByRoute = supportNeighborSleeveEntitiesByRoute;
            bool isAntiseismicSupport = false;
			// Standard and Antiseismic set the collect mode explicitly, and Antiseismic forces
			// antiseismic intervals. Auto keeps the default collect mode and takes the antiseismic
			// flag from the support. Any other value uses non-antiseismic intervals.
			switch (rubberDistanceMode) {
				case RubberDistanceMode.Standard:
                    arg.CollectMode = FindSupportNeighborCollectMode.Standard;
                    break;
				case RubberDistanceMode.Antiseismic:
					arg.CollectMode = FindSupportNeighborCollectMode.Antiseismic;
					isAntiseismicSupport = true;
					break;
				default:
					if (rubberDistanceMode == RubberDistanceMode.Auto) {
						//耐震支持かどうかは支持から取得する
						isAntiseismicSupport = support.IsAntiseismicSupport;
					}
					break;
			}

			//支持近傍情報を取得する
			var distanceInfo = support.FindSupportNeighborInfo(false, arg);
			CreateRubberDistance(doneTerminals, checkJointAndEdges, textRubbers, crossRubbers, support, distanceInfo, viewport, isAntiseismicSupport);

			//垂直方向の距離（高さ）にも対応するために取得する
			var distanceInfoForVertical = support.FindSupportNeighborInfo(true, arg);
			CreateRubberDistance(doneTerminals, checkJointAndEdges, textRubbers, crossRubbers, support, distanceInfoForVertical, viewport, isAntiseismicSupport);
		}

		/// <summary>
		/// 支持重量と支持間距離のラバーを描画する
		/// </summary>
		/// <param name="checkJointAndEdges">接続部ポイント情報</param>
		/// <param name="textRubbersOfWeight">支持重量文字情報ラバー</param>
		/// <param name="textRubbersOfDistance">支持距離文字情報ラバー</param>
		/// <param name="crossRubbers">×ラバー</param>
		/// <param name="questionRubbers">？ラバー</param>
		/// <param name="viewport">ラバー作成を行うビューポート</param>
		protected void DrawRubberWeightAndDistance(Dictionary<ContainerNode, Tuple<bool, Point>> checkJointAndEdges, List<RubberOfRouteText> textRubbersOfWeight, List<RubberOfRouteText> textRubbersOfDistance, List<PartsAlignmentInfo> crossRubbers, List<PartsAlignmentInfo> questionRubbers, Viewport viewport) {
			// Question markers are added first, so the crosses and text added after them are
			// layered in that order.
			if (questionRubbers != null) {
				foreach (var item in questionRubbers) {
					SetRubberQuestion(item, viewport);
				}
			}
			if (checkJointAndEdges != null) {
				foreach (var key in checkJointAndEdges.Keys) {
					var point = checkJointAndEdges[key];
					// Joints flagged within interval are covered by a support and get no cross;
					// only uncovered joints and ends are marked.
					if (point.Item1) {
						continue;
					}
					var center = point.Item2;
					// Wedge nodes are marked at their movement origin rather than at the recorded
					// centre.
					if ((key != null) && key.IsWedgeNode()) {
						center = key.Movement.OrignPoint;
					}
					PartsAlignmentInfo info = new PartsAlignmentInfo {
						Point = center,
						Scale = 2,
					};
					SetRubberCross(info, viewport);
				}
			}

			if (crossRubbers != null) {
				foreach (var item2 in crossRubbers) {
					SetRubberCross(item2, viewport);
				}
			}
			if (textRubbersOfDistance != null) {
				RubberOfRouteText text;
				// Both text lists are added in reverse order, last entry first, with distance text
				// before weight text.
				for (int i = textRubbersOfDistance.Count - 1; i >= 0; i--) {
					text = textRubbersOfDistance[i];
					AddRubberItem(text);
				}
			}

			if (textRubbersOfWeight != null) {
				RubberOfRouteText text;
				for (int j = textRubbersOfWeight.Count - 1; j >= 0; j--) {
					text = textRubbersOfWeight[j];
					AddRubberItem(text);
				}
			}
		}

		/// <summary>
		/// 配線要素に繋がっている、支持作成対象の要素を取得する
		/// </summary>
		/// <param name="routeEntity">配線要素</param>
		/// <param name="isPassOverJoint">継手を越えるかどうか</param>
        /// <returns>繋がっている要素</returns>
		protected static DbEntities GetExpandRoute(FacilityEntity routeEntity, [MarshalAs(UnmanagedType.U1)] bool isPassOverJoint) {
			DbEntities connectedRoutesEntity = new DbEntities();
			// Non-route entities and routes without a container yield an empty collection rather
			// than null.
			if (!routeEntity.IsRoute()) {
				return connectedRoutesEntity;
			}
			Container edgeContainer = routeEntity.GetContainer();
			if (edgeContainer == null) {
				return connectedRoutesEntity;
			}
			// The container decides which connected entities can take supports; isPassOverJoint
			// controls whether the search continues past joints.
			return edgeContainer.GetSupportCreateEntities(routeEntity, isPassOverJoint);
		}

		/// <summary>
		/// 近傍支持を取得する
		/// </summary>
		/// <param name="supportEntities">支持コレクション</param>
        /// <returns>近傍の支持</returns>
		protected DbEntities GetNeighborSupport(DbEntities supportEntities) {
			// Collects supports at the far end of each neighbour path, from both horizontal and
			// vertical neighbour information.
			DbEntities neighborSupports = new DbEntities();
			foreach (DbEntity entity in supportEntities) {
				Support item = entity as Support;
				if (item == null) {
					continue;
				}
				var infoList = new List<SupportNeighborInfo>();

				//近傍支持情報を取得する
				infoList.Add(item.FindSupportNeighborInfo(false, supportNeighborSleeveEntitiesByRoute));
				//垂直方向の距離（高さ）にも対応するために取得する
				infoList.Add(item.FindSupportNeighborInfo(true, supportNeighborSleeveEntitiesByRoute));

				foreach (SupportNeighborInfo item2 in infoList) {
					foreach (SupportNeighborTerminal terminal in item2.SupportNeighborTerminals.Values) {
						int index = terminal.PassedRouteItems.Count - 1;
						// Only terminals whose last item ends at a support count. Joints and route
						// ends are skipped.
						if (terminal.PassedRouteItems[index].EdgeE != SupportNeighborRouteEdge.Support) {
							continue;
						}

						// Supports already in the input are not reported as neighbours of each
						// other.
						if (supportEntities.Contains(terminal.EdgeEntityID)) {
							continue;
						}

						// The ID of a terminal that ends at a support is expected to be a Support,
						// because the direct cast throws for any other type.
						Support neighborSupport = (Support)FindEntity(terminal.EdgeEntityID);
						if (neighborSupport == null) {
							continue;
						}

						neighborSupports.Add(neighborSupport);
					}
				}
			}
			GC.KeepAlive(this);
			return neighborSupports;
		}

		/// <summary>
		/// 近傍支持を取得する
		/// </summary>
		/// <param name="supportEntity">支持</param>
        /// <returns>近傍の支持</returns>
		protected DbEntities GetNeighborSupport(DbEntity supportEntity) {
			// Wraps the single entity so the collection overload does the work.
			var supportEntities = new DbEntities();
			supportEntities.Add(supportEntity);
			GC.KeepAlive(this);
			return GetNeighborSupport(supportEntities);
		}

		/// <summary>
		/// 近傍支持再選定
		/// </summary>
		/// <param name="supportEntities">支持コレクション</param>
		protected void SupportNeighborReselection(DbEntities supportEntities) {
			// Only neighbours are reselected; the supports passed in are left as they are.
			DbEntities neighborEntities = GetNeighborSupport(supportEntities);
			foreach (DbEntity entity in neighborEntities) {
				Support neighborSupport = entity as Support;
				if (neighborSupport == null) {
					continue;
				}
				// 支持架設材のサイズ再選定
				var architecture = SupportFrameSticker.Architectures.None;
				if (!neighborSupport.IsSupportSteelBracket && !neighborSupport.IsSupportSteelVerticalBracketForDuct) {
					StickerToFrame(neighborSupport, true, ref architecture);
				}

				//支持のサイズを再選定する
				bool result = neighborSupport.Reselection(supportNeighborSleeveEntitiesByRoute);
				if (!result) {
					reselectionFailedEntityIDs.Add(neighborSupport.ID);
				}

				// インサートの再作成
				var insertEntities = neighborSupport.GetLinkedInsertEntities();
				// Inserts are rebuilt only for supports that already had some: the old ones are
				// deleted and new ones are created in auto mode.
				if(insertEntities.Count >= 1) {
					//支持に紐づいているインサートの削除
					DeleteEntities(insertEntities);
					//インサートの生成
					CreateInsert(neighborSupport, architecture, true);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 近傍支持再選定
		/// </summary>
		/// <param name="supportEntity">支持</param>
		protected void SupportNeighborReselection(DbEntity supportEntity) {
			var identifyDbEntities = new DbEntities();
			identifyDbEntities.Add(supportEntity);
			SupportNeighborReselection(identifyDbEntities);
		}

		/// <summary>
		/// 渡されたIDを持つ支持選定対象の配線要素を取得する
		/// </summary>
		/// <param name="routeID">配線要素のID</param>
        /// <returns>支持選定対象の配線要素、見つからない場合はnull</returns>
		protected FacilityEntity FindSelectedRouteByID(uint routeID) {
			// A linear search over every route group; the first entity with the ID wins and null
			// means it is not a selection target.
			foreach (var item in RouteDic.Values) {
				foreach (FacilityEntity entity in item) {
					if (entity.ID == routeID) {
						GC.KeepAlive(this);
						return entity;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 指定した座標に最も近い、支持選定対象の配線要素を取得する
		/// </summary>
		/// <param name="planeNormal">平面の法線ベクトル</param>
		/// <param name="planeVector">平面のベクトル</param>
		/// <param name="findPoint">調べる座標</param>
        /// <param name="routeOnPoint">配線要素上の座標</param>
        /// <param name="jointID">継手のID</param>
        /// <returns>支持選定対象の配線要素、見つけられなかった場合はnull</returns>
		protected FacilityEntity FindSelectedRouteByPoint(Point planeNormal, Point planeVector, Point findPoint, ref Point routeOnPoint, ref uint jointID) {
			uint routeID = 0U;

			// The ref outputs are reset first, so a failed search leaves an empty point and a zero
			// joint ID.
			routeOnPoint = Point.Empty;
			jointID = 0;

			uint resultsID = 0;
			double distance = 0.0;
			Point closestPoint = new Point();

			// resultsID, distance, closestPoint and routeID are passed by ref across all groups,
			// so each group's container can compare against the best hit found so far.
			foreach (var routes in RouteDic.Values) {
				if (routes.Count > 0) {
					var facility = routes[0].GetContainer();
					if (facility != null) {
						var supportTabGroup = this.Arg.SupportTab;
						bool originalSupport = supportTabGroup != SupportCommandArg.SupportTabGroup.Support_AH
							&& supportTabGroup != SupportCommandArg.SupportTabGroup.Support_A;
						facility.GetClosestPointRouteEntity(routes, planeNormal, planeVector, findPoint, originalSupport, ref resultsID, ref distance, ref closestPoint, ref routeID);
					}
				}
			}

			// The hit must also be a current selection target. A resultsID of 0 (nothing found) or
			// an unknown ID yields null.
			var edgeEntity = FindSelectedRouteByID(resultsID);
			if (edgeEntity == null) {
				return null;
			}

			routeOnPoint = closestPoint;
			jointID = routeID;
			return edgeEntity;
		}

		/// <summary>
		/// 支持のインサート位置ごとにインサートを作成し、支持にリンクする
		/// </summary>
		/// <param name="support">支持</param>
        /// <param name="architecture">支持架設材が使う補強の種類</param>
        /// <param name="isInsertAutoMode">インサートを自動で算定するかを表す値</param>
		protected void CreateInsert(Support support, SupportFrameSticker.Architectures architecture, [MarshalAs(UnmanagedType.U1)] bool isInsertAutoMode) {
			Insert insert;
			// One insert is created for each insert position on the support, placed at that
			// position's point and axes.
			foreach (SupportInsertItem insertItem in support.GetSupportInsertItems()) {
				insert = (Insert)CreateEntity(typeof(Insert));
				insert.PartsAlignmentInfo = new PartsAlignmentInfo {
					Point = insertItem.Point,
					Scale = 1,
					Vector = insertItem.XVector,
					Normal = insertItem.ZVector,
				};

				if (isInsertAutoMode) {
                    //　支持パラメータからインサート情報を取得する
                    var supportParameters = support.GetSupportSelectionParametersOfInsert(supportNeighborSleeveEntitiesByRoute);
                    var result = SetSupportSelectionParametersToInsert(insert, supportParameters, architecture);
                    // インサートの設定が見つからない場合は既定値を設定する
                    if (!result) {
						insert.IsAnchorBolt = false;
                        insert.InsertType = IInsert.InsertTypes.M;
                        insert.InsertSize = IInsert.InsertSizes.M8;

                        // Hanging band types then override the size: with SizeCheck on it is
                        // Material_a:Diameter rounded to 0 places (default 8), otherwise the
                        // hanger bolt size of the first linked facility route.
                        if (support.IsHangingBand || support.IsHangingBandTwoPointHanger || support.IsHangingBandWithSteadyRest) {

                            bool isSizeCheckFlag = false;
                            if (!Arg.TryGetValue("SizeCheck", ref isSizeCheckFlag)) {
                                isSizeCheckFlag = false;
                            }

                            double supportSelectionHangerBoltSize = 8;
                            if (isSizeCheckFlag) {
                                supportSelectionHangerBoltSize = Calc.Round(Arg.GetPartsParametersDouble("Material_a:Diameter", 8), 0);
                            } else {
                                // 配線要素情報の取得
                                ValleLia.Databases.DbEntities routeEntities = support.GetLinkedRouteEntities();
                                if (routeEntities.Count >= 1) {
                                    foreach (var entity in routeEntities) {
                                        var facilityEntity = entity as FacilityEntity;
                                        if (facilityEntity != null) {
                                            supportSelectionHangerBoltSize = facilityEntity.GetSupportHangerBoltSize();
                                            break;
                                        }
                                    }
                                }
                            }
                            var hangerBoltSize = supportSelectionHangerBoltSize;
                            // The size is turned into an enum name, so 10 becomes M10; the number
                            // must match an InsertSizes member.
                            var symbol = "M" + hangerBoltSize;
                            insert.InsertSize = StringConvert.ToEnum<IInsert.InsertSizes>(symbol);
                        }
                    }
                } else {
                    // In manual mode every insert field is copied straight from Arg.
                    insert.IsAnchorBolt = Arg.IsAnchorBolt;
                    insert.InsertType = Arg.InsertType;
                    insert.AnchorBoltType = Arg.AnchorBoltType;
                    insert.InsertSize = Arg.InsertSize;
                    insert.InsertCount = Arg.InsertCount;
                }

                // 記号の取得
                string symbol2 = Insert.AcquireSymbolParameter(
                       "CmdPanel.Architecture.InsertCreatePanel.Symbol",
                       insert.IsAnchorBolt, insert.InsertType, insert.AnchorBoltType, insert.InsertSize);
				// The parts ID is derived from the symbol, so it must be set after type and size
				// are final.
				insert.PartsID = PartsID.GetInsertPartsID(symbol2);

				// 大きさの取得
				string attribute = "CmdPanel.Architecture.InsertCreatePanel.Size";
				insert.SymbolSize = base.Database.Settings.GetDouble(attribute, 4);

				// 実長倍率の取得
				string attribute2 = "CmdPanel.Architecture.InsertCreatePanel.StandardScale";
				// A saved scale below 0, where the default of -1 means none is saved, falls back
				// to the inverse of the viewport scale. A scale of 0.01 gives 100, and no viewport
				// or a scale of 0 gives 1.
				double savedScale = base.Database.Settings.GetDouble(attribute2, -1);
				if (savedScale < 0.0) {
                    if(base.CurrentViewport != null && base.CurrentViewport.TransformScale != 0.0) {
					    insert.StandardScale = 1 / base.CurrentViewport.TransformScale;
                    } else {
                        insert.StandardScale = 1;
                    }
				} else {
					insert.StandardScale = savedScale;
				}

                string layerInitialKey;
                // Anchor bolts and plain inserts go on separate layers keyed by their initial
                // layer path.
                if (insert.IsAnchorBolt) {
                    // アンカーボルトレイヤの初期キーの取得
                    layerInitialKey = AnchorBoltLayerInitialKey;
                } else {
                    // インサートレイヤの初期キーの取得
                    layerInitialKey = InsertLayerInitialKey;
                }
				insert.LayerID = GetInsertLayerID(layerInitialKey);

				if (CurrentViewport != null) {
					// モデルモードの設定
					insert.SetModelMode(ModelMode.Model, CurrentViewport);
				}

				// The insert shares the support's floor.
				insert.BaseFloorName = support.BaseFloorName;

				Point zero = Point.Empty;
				string keyName = "InsertLinkToSupport";
				string key2 = $"{keyName}({insertItem.Name})";
				// The link key carries the insert position name, so for position A it reads
				// InsertLinkToSupport(A); the offset stored is the zero point.
				insert.AddLinkageItem(key2, support, zero.ToString(), null);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 支持のインサート位置ごとにインサートを作成し、支持にリンクする
		/// </summary>
		/// <param name="support">支持</param>
        /// <param name="architecture">支持架設材が使う補強の種類</param>
		protected void CreateInsert(Support support, SupportFrameSticker.Architectures architecture) {
			//支持引数のインサート自動算定フラグに従う
			CreateInsert(support, architecture, Arg.IsInsertAutoMode);
		}

		/// <summary>
		/// インサート部材のレイヤーIDを取得する
		/// </summary>
		/// <param name="layerName">レイヤーの初期キー</param>
        /// <returns>レイヤーID、キーが不正な場合は0</returns>
		private uint GetInsertLayerID(string layerName) {
			LayersInitialInfoItem layersInitialInfoItem;

			char[] charout = new char[] { '\\' };
			// The key must split on backslashes into group, name and item; fewer than three parts
			// returns layer 0.
			string[] stringData = layerName.Split(charout);
			if (stringData.Length < 3) {
				GC.KeepAlive(this);
				return 0;
			}
			string group = stringData[0];
			string name = stringData[1];
			string item = stringData[2];

			//レイヤーの初期情報を取得
			layersInitialInfoItem = Application.LayersInitialInfo.FindLayerInitialItem(group, name, item, Settings);

			// A layer that already exists with an ID above 0 is reused; otherwise one is created
			// from the initial layer settings.
			ValleLia.Entities.Drawing.Layer layer = FindLayerEntity(layersInitialInfoItem.Name);
			uint layerID;
			if (layer != null && layer.ID > 0) {
				layerID = layer.ID;
			} else {
				var category = ValleLia.Drawing.Layer.LayerCategory.None;
				// Category mapping: empty or 汎用 gives None, 建築 gives Architecture, and anything
				// else gives MechanicalEquipment.
				if (!string.IsNullOrEmpty(layersInitialInfoItem.Category) && layersInitialInfoItem.Category != "汎用") {
					category = layersInitialInfoItem.Category == "建築"
						? ValleLia.Drawing.Layer.LayerCategory.Architecture
						: ValleLia.Drawing.Layer.LayerCategory.MechanicalEquipment;
				}
				layerID = GetLayerID(category, layersInitialInfoItem.Name, layersInitialInfoItem.GroupNames,
					layersInitialInfoItem.PenColor, layersInitialInfoItem.PenWidth, layersInitialInfoItem.PenPattern,
					layersInitialInfoItem.SinglePenWidth, layersInitialInfoItem.SinglePenPattern,
					layersInitialInfoItem.CGColor, "", layersInitialInfoItem.UseNotSearchColor, layersInitialInfoItem.NotSearchColor);
			}
			return layerID;
		}

		/// <summary>
		/// 支持選定パラメータをインサートに設定する
		/// </summary>
		/// <param name="insertEntity">インサート要素</param>
		/// <param name="insertParameters">インサート用の支持選定パラメータ</param>
		/// <param name="architecture">補強の種類</param>
        /// <returns>正常に設定されたらtrue、そうでなければfalse</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool SetSupportSelectionParametersToInsert(Insert insertEntity, List<SupportSelectionParameter> insertParameters, SupportFrameSticker.Architectures architecture) {
            // An empty or null parameter list returns false, so the caller applies its defaults.
            if (insertParameters != null && insertParameters.Count > 0) {
                string architectureString = architecture.ToString();
                // With no frame type from sticking, the type is taken from the first key whose
                // part before ':' ends with Wall, Pillar, Floor or Beam, tested in that order.
                if(architecture == SupportFrameSticker.Architectures.None) {
                    // 補強の種類がない場合はパラメータのキーから判定する
                    foreach(var param in insertParameters) {
                        var keys = param.Key.Split(':');
                        if(keys[0].EndsWith("Wall")) {
                            architectureString = "Wall";
                            break;
                        }
                        if(keys[0].EndsWith("Pillar")) {
                            architectureString = "Pillar";
                            break;
                        }
                        if(keys[0].EndsWith("Floor")) {
                            architectureString = "Floor";
                            break;
                        }
                        if(keys[0].EndsWith("Beam")) {
                            architectureString = "Beam";
                            break;
                        }
                    }
                }
                string anchorBoltType = null;

                bool isAnchorBoltFlag = false;
                bool isInsertTypeFlag = false;
                bool isInsertSizeFlag = false;
                bool isInsertCountFlag = false;

                int insertCount = 0;
                int insertSize = 0;
                bool isAnchorBolt = false;

                // Keys are split on '_' and the second segment must start with the frame type
                // name, so every key needs at least one underscore. The first matching
                // IsAnchorBolt key is used.
                foreach (var param in insertParameters) {
                    var splitKey = param.Key.Split('_');
                    if (splitKey[1].StartsWith(architectureString) && param.Key.EndsWith("IsAnchorBolt")) {
                        isAnchorBolt = StringConvert.ToBoolean(param.Value);
                        isAnchorBoltFlag = true;
                        break;
                    }
                }
                // For Count, Type and Size the last matching key wins, because this loop does not
                // stop at the first match.
                foreach (var param in insertParameters) {
                    var keys = param.Key.Split('_');
                    if (keys[1].StartsWith(architectureString)) {
                        if (param.Key.EndsWith("Count")) {
                            insertCount = StringConvert.ToInt32(param.Value);
                            isInsertCountFlag = true;
                        } else if (param.Key.EndsWith("Type")) {
                            anchorBoltType = param.Value;
                            isInsertTypeFlag = true;
                        } else if (param.Key.EndsWith("Size")) {
                            insertSize = StringConvert.ToInt32(param.Value);
                            isInsertSizeFlag = true;
                        }
                    }
                }
                // All four values must be found before the insert is changed; otherwise it is left
                // as it was and false is returned.
                if (isAnchorBoltFlag
                    && isInsertCountFlag
                    && isInsertTypeFlag
                    && isInsertSizeFlag) {
                    insertEntity.IsAnchorBolt = isAnchorBolt;
                    insertEntity.InsertCount = insertCount;
                    // Type text CM or M sets the anchor bolt type; for plain inserts only M is
                    // applied. Any other text keeps the insert's current type.
                    if (insertEntity.IsAnchorBolt) {
                        if (anchorBoltType == "CM") {
                            insertEntity.AnchorBoltType = IInsert.AnchorBoltTypes.CM;
                        } else if (anchorBoltType == "M") {
                            insertEntity.AnchorBoltType = IInsert.AnchorBoltTypes.M;
                        }
                    } else {
                        if (anchorBoltType == "M") {
                            insertEntity.InsertType = IInsert.InsertTypes.M;
                        }
                    }
                    var symbol = "M" + insertSize;
                    insertEntity.InsertSize = StringConvert.ToEnum<IInsert.InsertSizes>(symbol);
                    GC.KeepAlive(this);
                    return true;
                } else {
                    return false;
                }
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Uボルトの配置
		/// </summary>
		/// <param name="support">支持</param>
        /// <param name="useDesignPanel">デザインパネルの設定を使用するか</param>
		protected void CreateUBolts(Support support, [MarshalAs(UnmanagedType.U1)] bool useDesignPanel) {
			PartsID uBoltPartsID;
			// U-bolt points are keyed by route ID; without any points, or without a support axis,
			// nothing is created.
			Dictionary<uint, Point> uBoltPositions = support.GetLinkedRouteToUBoltPoints();
			if (uBoltPositions == null || uBoltPositions.Count == 0) {
				GC.KeepAlive(this);
				return;
			}

			//支持の軸を取得
			XYZAxisAndSize supportAxis = support.GetSupportRoutePrimitive();
			if (supportAxis == null) {
				GC.KeepAlive(this);
				return;
			}

			//配置情報
			PartsAlignmentInfo info;
			// Every U-bolt shares the support's X and Z axes and differs only in its point.
			info = new PartsAlignmentInfo {
				Vector = supportAxis.XVector,
				Normal = supportAxis.ZVector,
				Scale = 1
			};

			//Uボルトのレイヤー取得
			uint layerID = GetUBoltLayerID();
			double routePipeOuterDiameter = 0;
			foreach (var uBoltPosition in uBoltPositions.Keys) {
				Pipe pipe = FindEntity(uBoltPosition) as Pipe;
				// Only pipes with a U-bolt key size get one. Ducts use the duct U-bolt part and
				// other pipes use the part chosen for their insulation thickness.
				if (pipe != null && pipe.GetKeySizeToUBolt(ref routePipeOuterDiameter)) {
					if (pipe.IsDuct()) {
						uBoltPartsID = new PartsID(this.Arg.GetUBoltDuctParts());
					}else {
						uBoltPartsID = new PartsID(this.Arg.GetUBoltParts(pipe.InsulationThickness));
					}

					if (uBoltPartsID == null || uBoltPartsID.IsEmpty()) {
						continue;
					}
					// The size table maps the chosen part and the pipe's outer diameter to a
					// folder. When no folder matches, the route gets no U-bolt.
					var uBoltFolderID = Application.UBoltSizeTable.FindFolderID(uBoltPartsID.FullID_Original, routePipeOuterDiameter, UBoltSizeType.Size);
					if (uBoltFolderID != null) {

						//配線要素の接点座標を取得
						Point tempPoint = uBoltPositions[uBoltPosition];
						info.Point = tempPoint;
						//Uボルト作成
						UBolt uBolt = CreateUBolt(uBoltFolderID.PartsID.GetPartsIDByLanguage(uBoltPartsID.GetPartsLanguage()), layerID, info, useDesignPanel);
						if (uBolt != null) {
							uBolt.BaseFloorName = support.BaseFloorName;
							// The U-bolt is linked both to its pipe and to the support.
							uBolt.SetEntityLink(pipe, support);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// UボルトのレイヤーIDを取得
		/// </summary>
        /// <returns>UボルトのレイヤーID</returns>
		private uint GetUBoltLayerID() {
			// U-bolts use the same layer lookup as inserts, with their own initial key.
			return GetInsertLayerID(UBoltLayerInitialKey);
		}

		/// <summary>
		/// Uボルトを作成します
		/// </summary>
		/// <param name="uBoltPartsID">部品ID</param>
		/// <param name="layerID">レイヤーID</param>
		/// <param name="info">配置情報</param>
		/// <param name="useDesignPanel">デザインパネルの設定を使用するか</param>
        /// <returns>Uボルト要素、nullの場合は失敗</returns>
		private UBolt CreateUBolt(PartsID uBoltPartsID, uint layerID, PartsAlignmentInfo info, [MarshalAs(UnmanagedType.U1)] bool useDesignPanel) {
			UBolt uBolt;

			//部品の親フォルダを取得
			var partsItem = Arg.PartsSheets.GetPartsItem(uBoltPartsID);
			if (partsItem == null) {
				GC.KeepAlive(this);
				return null;
			}

			var folder = partsItem.ParentFolder;
			// Like CreateSupport, the class is created from the folder's DLL and class name, but
			// no rotation is applied; orientation comes only from info.
			uBolt = CreateEntity(folder.DllName, folder.ClassName) as UBolt;
			if (uBolt == null) {
				return null;
			}
			uBolt.EntityTypeName = partsItem.ParentFolder.EntityTypeName;
			uBolt.SetPartsID(partsItem.PartsID, partsItem.SheetRevisionID);
			//配置階の設定
			uBolt.BaseFloorName = FloorHeightSetting.CurrentFloorName;

			uBolt.PartsAlignmentInfo = info;
			uBolt.LayerID = layerID;
            uBolt.Single = false;
            uBolt.NonAggregate = false;

			// useDesignPanel should be true only when a DesignPanel exists, because its values are
			// read without a null check.
			if (useDesignPanel) {
				uBolt.PenColor = DesignPanel.Color;
				uBolt.PenWidth = DesignPanel.Width;
				uBolt.PenPattern = DesignPanel.Pattern;
				uBolt.Paint = DesignPanel.Paint;
			}

            GC.KeepAlive(this);
			return uBolt;
		}

		/// <summary>
		/// 部品ツリーを辿り、支持部品のフォルダIDと支持配置引数のキーの対応を辞書に追加する
		/// </summary>
		/// <param name="supportID">親ツリーのサポートID</param>
		/// <param name="tree">階層</param>
		/// <param name="dictionary">辞書</param>
		private void InitializeSupportCommandArgKeysDictionary_AddDictionary(string supportID, SpotPartsTree tree, Dictionary<string, string> dictionary) {
			var id = supportID;
			// A parent's support ID takes precedence, so a whole subtree maps to the nearest
			// ancestor that has one.
			if (string.IsNullOrEmpty(supportID)) {
				id = tree.SupportID;
			}
			if (!string.IsNullOrEmpty(id)) {
				// Every item folder at this level maps to the ID; with no ID here nothing is
				// mapped, though children with their own ID can still be mapped.
				for (int i = 0; i < tree.TreeItemCount; ++i) {
					var partsID = new PartsID(tree.get_TreeItem(i).FolderFullID);
					dictionary[partsID.FolderFullID_Original] = id;
				}
			}

			// Descends into every child tree, passing down the ID in effect.
			foreach (SpotPartsTree item in tree) {
				InitializeSupportCommandArgKeysDictionary_AddDictionary(id, item, dictionary);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// 支持部品のフォルダIDと支持配置引数のキーの対応辞書を初期化する
		/// </summary>
		private void InitializeSupportCommandArgKeysDictionary() {
			supportCommandArgKeysDictionary = new Dictionary<string, string>();
			// The map is built from the parts tree registered for the DlgMachine command.
			SpotPartsTree tree = SpotPartsTreeSystem.FindTreeByCmdID("DlgMachine");
			InitializeSupportCommandArgKeysDictionary_AddDictionary(tree.SupportID, tree, supportCommandArgKeysDictionary);
		}

		/// <summary>
		/// 支持から支持配置引数のキーを取得する
		/// </summary>
		/// <param name="supportEntity">支持</param>
        /// <returns>支持配置引数のキー、見つからない場合は空文字</returns>
		protected string GetSupportCommandArgKey(Support supportEntity) {
			string supportCommandArgKey = null;

			// The map is built lazily on first use and kept for the life of the command.
			if (supportCommandArgKeysDictionary == null) {
				InitializeSupportCommandArgKeysDictionary();
			}

			PartsID partsId = supportEntity.PartsID;
			// A support whose folder is not in the map gets an empty key, so the parameter lookups
			// that use it fall back to their defaults.
			if (supportCommandArgKeysDictionary.TryGetValue(partsId.FolderFullID_Original, out supportCommandArgKey) == false) {
				GC.KeepAlive(this);
				return "";

			}
			return supportCommandArgKey;
		}

		/// <summary>
		/// 支持フレーム貼り付けクラスを初期化する
		/// </summary>
		protected void InitializeFrameSticker() {
            // The sticker is created and initialised here; until then StickerToFrame does nothing.
            supportFrameSticker = new SupportFrameSticker(Database);
            supportFrameSticker.Initialize();
            GC.KeepAlive(this);
        }

		/// <summary>
		/// 支持をフレームに貼り付ける
		/// </summary>
		/// <param name="support">支持</param>
        /// <param name="useArgKeyOfEntitySupport">支持ごとの支持配置引数のキーを使用するか</param>
        /// <param name="architecture">補強の種類</param>
		protected void StickerToFrame(Support support, [MarshalAs(UnmanagedType.U1)] bool useArgKeyOfEntitySupport,
			ref SupportFrameSticker.Architectures architecture) {
			if (supportFrameSticker != null) {
				// With two or more insert positions, they are stuck in the fixed order B (skipped
				// for brackets), A, b, a, so each later position is placed after the ones before
				// it.
				if (support.GetSupportInsertItems().ItemCount >= 2) {
					foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
						if (supportInsertItem.Name == "B" && !support.IsSupportSteelBracket) {
							StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
						}
					}

					foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
						if (supportInsertItem.Name == "A") {
							StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
						}
					}

					foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
						if (supportInsertItem.Name == "b") {
							StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
						}
					}
					foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
						if (supportInsertItem.Name == "a") {
							StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
						}
					}

					//振れ止め付きの場合
					if (support.IsSupportWithSteadyRest) {
						//振れ止めの間隔を調整する
						support.SetSteadyRestInterval();

						foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
							if (supportInsertItem.Name == "b") {
								StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
							}
						}
						foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
							if (supportInsertItem.Name == "a") {
								StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
							}
						}
					}
				} else {
					// With a single position, or none, every position is stuck in list order.
					foreach (SupportInsertItem supportInsertItem in support.GetSupportInsertItems()) {
						StickerToFrameByInsertItem(support, supportInsertItem, useArgKeyOfEntitySupport, ref architecture);
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 支持のインサート位置ごとにフレームへの貼り付けを行う
		/// </summary>
		/// <param name="support">支持</param>
        /// <param name="supportInsertItem">支持のインサート位置</param>
        /// <param name="useArgKeyOfEntitySupport">支持ごとの支持配置引数のキーを使用するか</param>
        /// <param name="architecture">補強の種類</param>
		private void StickerToFrameByInsertItem(Support support, SupportInsertItem supportInsertItem, [MarshalAs(UnmanagedType.U1)] bool useArgKeyOfEntitySupport, ref SupportFrameSticker.Architectures architecture) {
			double maxLength;
			double maxWidth;
			double minLength;
			string key;
			// The per-support key lets reselected neighbours use the limits of their own part
			// group instead of the current command's part.
			if (useArgKeyOfEntitySupport) {
				key = GetSupportCommandArgKey(support);
				maxLength = this.Arg.GetPartsParametersDouble(key, "MaxLength", -1);
				minLength = this.Arg.GetPartsParametersDouble(key, "UnderLength", -1);
			} else {
				maxLength = this.Arg.GetPartsParametersDouble("MaxLength", -1);
				minLength = this.Arg.GetPartsParametersDouble("UnderLength", -1);
			}

			// Bracket length is capped by the selection table maximum (0 becomes 5000). When route
			// fitting is off it is also capped by Width. Example: MaxLength 3000, table 2000,
			// Width 1500 gives 1500.
			if (support.IsSupportSteelBracket || support.IsSupportSteelVerticalBracketForDuct) {
				//ブラケットの最大長さ
				maxWidth = support.GetSupportSelectionMaxSupportWidth();
				if (maxWidth == 0.0) {
					maxWidth = 5000.0;
				}
				if (maxLength > maxWidth) {
					maxLength = maxWidth;
				}
				if (!Arg.GetPartsParametersBoolean("IsRouteFit", true)) {
					double maxV = Arg.GetPartsParametersDouble("Width", 0.0);
					if (maxLength > maxV) {
						maxLength = maxV;
					}
				}
			}
			var installPoint = new Point();
			//インサートポイントの補正
			Point correctPoint = support.ReviseInsertItemPointForStickerToFrame(supportInsertItem);
			//フレームが見つかれば貼り付け、見つからなければ最大長さのみ設定する
			if (supportFrameSticker.GetInsertPoint(correctPoint, supportInsertItem, ref installPoint, ref architecture)) {
				support.StickerToFrame(supportInsertItem.ID, installPoint, maxLength, minLength);
			} else {
				support.SetMaxLengthToSupport(supportInsertItem.ID, installPoint, maxLength, minLength);
			}

			// These types have their size recomputed after sticking, because attaching can change
			// their dimensions.
			if (support.IsSupportSteelBracket || support.IsSupportSteelVerticalBracketForDuct
                || support.IsSupportSteelOneVerticalMember || support.IsSupportSteelOneVerticalMemberToBeam) {
				//寸法の再調整
				AdjustLengthAfterStickerToFrame(support);
			}
		}

		/// <summary>
		/// フレームへの貼り付け後に支持の寸法を再調整する
		/// </summary>
		/// <param name="support">支持</param>
		private void AdjustLengthAfterStickerToFrame(Support support) {
			double x;
			// The dimension is chosen by support type just as in CreateSupport: Length_d, Length_w
			// or Length_h.
			if (support.IsSupportSteelVerticalBracketForDuct) {
				x = support.GetSupportSelectionParameterDouble("Length_d");
			}
			else if(!support.IsSupportSteelOneVerticalMember
				&& !support.IsSupportSteelOneVerticalMemberToBeam) {
				x = support.GetSupportSelectionParameterDouble("Length_w");
			} else {
				x = support.GetSupportSelectionParameterDouble("Length_h");
			}

			double supportWidth;
			double pitch;

			bool isFitRoute = Arg.GetPartsParametersBoolean("IsRouteFit", true);
			bool isPitch = Arg.GetPartsParametersBoolean("IsPitch", true);
			if (isFitRoute) {
				// Pitch fitting snaps the length to a multiple of Pitch when it is not one
				// already. Example: 1230 with pitch 50 gives 24.6; if Calc.RoundUp returns 25, the
				// length becomes 1250.
				if (isPitch) {
					pitch = Arg.GetPartsParametersDouble("Pitch", 50);
					if (pitch > 0.0) {
						double z = x / pitch;
						double y = Calc.RoundUp(z, 0);
						if (System.Math.Abs(y - z) != 0.0) {
							x = y * pitch;
						}
					}
				} else {
					// Without pitch, the width comes from the selection table for the supported
					// weight in kN; no neighbour information leaves x unchanged.
					SupportNeighborInfo neighborInfo = support.GetSupportNeighborInfoForSupportingRouteWeight(supportNeighborSleeveEntitiesByRoute);
					if (neighborInfo != null) {
						x = support.GetSupportSelectionSupportWidth(neighborInfo.WeightN / 1000, x);
					}
				}
			} else {
				x = Arg.GetPartsParametersDouble("Width", 0.0);
			}

			// The cap is the table maximum (0 becomes 5000), lowered to MaxLength when that is
			// smaller.
			supportWidth = support.GetSupportSelectionMaxSupportWidth();
			if (supportWidth == 0.0) {
				supportWidth = 5000.0;
			}
			double maxLength = Arg.GetPartsParametersDouble("MaxLength", -1.0);
			if (supportWidth > maxLength) {
				supportWidth = maxLength;
			}
			// The new width is applied only when it fits under the cap; otherwise the support
			// keeps its current width.
			if (supportWidth >= x) {
				support.FitSupportRouteSizeSteelW(x);
			}

			GC.KeepAlive(this);
		}

        /// <summary>
        /// 距離ラバー描画モード
        /// </summary>
        protected enum RubberDistanceMode : int {
            /// <summary>
            /// 自動
            /// </summary>
            Auto,
            /// <summary>
            /// 標準
            /// </summary>
            Standard,
            /// <summary>
            /// 耐震
            /// </summary>
            Antiseismic,
        }
    }
}
