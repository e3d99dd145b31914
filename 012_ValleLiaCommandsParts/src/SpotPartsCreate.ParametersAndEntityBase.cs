/*
 * Handles scripted parameters and works out placement points for spot parts. OnSetParameter sends
 * each RebroScript parameter to a panel, to createArg or to the dialog, and opens the dialog when
 * a parts ID resolves to a supported tree folder. CreateEntityBase is the placement entry point:
 * it copies the relevant pick into cmdSelectedPoint, moves height settings from heightPanel into
 * createArg, then dispatches on spotType to single, line, rectangle or emergency-lighting
 * placement. Line and rectangle placement build point grids from alignmentPanel, level them to the
 * first point's ceiling-adjusted height, and call CreateEntity once per point after storing the
 * rounded point in createArg.SpotPoint. GetSpotContainer derives container attributes from a
 * picked facility entity, and OnSpuitedLine turns a picked line into an extra rotation.
 */
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Shading;
using System;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	// 機器配置（SPOT・直線・矩形配置）
	public partial class SpotPartsCreate : Command
	{
        // Spot部材高さ、部材区分、部材回転角などのRebroScriptパラメータを設定
		public override void OnSetParameter(string paramID, string value)
		{
			// Parameter IDs are matched as exact, case-sensitive strings; any ID not listed here
			// falls through to the dialog in the final else branch.
			if (paramID == "layer")
			{
				// The layer value is not stored directly; it goes through
				// SetLayerInConsiderationOfKubun.
				SetLayerInConsiderationOfKubun(value);
			}
			else if (paramID == "partsid")
			{
				var partsID = new PartsID(value);
				// An ID that is empty or has no item part does nothing; only a complete parts ID
				// can open the dialog.
				if (!partsID.IsEmpty() && !partsID.IsEmptyItemID())
				{
					SpotPartsTreeLanguage language = partsID.GetPartsLanguage();
					// Stays null unless one branch below finds the part under its expected tree
					// prefix and the loaded parts sheet also holds the item; while it is null or
					// empty the dialog is not opened.
					string machineFullPath = null;

					// 部品の種類に基づいてパーツデータを取得
					if (Arg.IsMachineDlg)
					{
						// The tree for the ID's language may be missing, so it is checked before
						// FindParts is called on it.
						if (Application.get_SpotPartsTreeItemsSystem(language) != null)
						{
							SpotPartsTreeItem item = Application.get_SpotPartsTreeItemsSystem(language).FindParts(partsID.FolderFullID);
							// Both conditions must hold: the parent folder path starts with the
							// machine tree prefix, and the parts sheet has an item for this ID.
							if ((item != null) && item.Parent.IsStartsWithPath("機器･器具[部材]") &&
								(Arg.LoadPartsSheetsSystem.GetPartsItem(partsID) != null))
							{
								machineFullPath = item.Parent.FullPath;
							}
						}
					}
					else if (Arg.SelectTreeDialogName == "ダクト[部材]")
					{
						if (Application.get_SpotPartsTreeItemsSystem(language) != null)
						{
							// Same lookup as the machine branch, but the parent path must start
							// with the 制気口 subfolder of the duct tree.
							SpotPartsTreeItem item = Application.get_SpotPartsTreeItemsSystem(language).FindParts(partsID.FolderFullID);
							if ((item != null) && item.Parent.IsStartsWithPath("ダクト[部材]\\制気口") &&
								(Arg.LoadPartsSheetsSystem.GetPartsItem(partsID) != null))
							{
								machineFullPath = item.Parent.FullPath;
							}
						}
					}
					else if (Arg.SelectTreeDialogName == "建築[部材]")
					{
						if (Application.get_SpotPartsTreeItemsSystem(language) != null)
						{
							// Same lookup again, restricted to the 点検口 subfolder of the
							// architecture tree.
							SpotPartsTreeItem item = Application.get_SpotPartsTreeItemsSystem(language).FindParts(partsID.FolderFullID);
							if ((item != null) && item.Parent.IsStartsWithPath("建築[部材]\\点検口") &&
								(Arg.LoadPartsSheetsSystem.GetPartsItem(partsID) != null))
							{
								machineFullPath = item.Parent.FullPath;
							}
						}
					}

					// 設備部材の機器(Spot)・ダクト(制気口)・建築(点検口)IDの時のみ、RebroScriptでダイアログ生成
					if (!string.IsNullOrEmpty(machineFullPath))
					{
						// Forces the dialog to the XML sheet type before the defaults are loaded.
						if (Arg.DlgFileType != PartsSheetFileTypes.Xml)
						{
							dialog.SetRadioType(PartsSheetFileTypes.Xml);
						}

						// Language and defaults are set before SelectDefault, so the reset below
						// starts from this part's folder and ID; the local fullID is passed as the
						// third argument.
						Arg.SelectedLanguage = language;
						string fullID = "";
						Arg.SetDefault(machineFullPath, partsID.FullID, fullID);

						// 初期状態に戻す
						dialog.SelectDefault();

						// 値をセットする
						dialog.SetRebroScriptParameter(paramID, value);

						// 表示させる
						this.ShowDialog(this, null);
					}
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
			else if (paramID == "height")
			{
				if (heightPanel != null)
				{
					// The text is parsed and rounded to two decimals, e.g. "2450.456" becomes
					// 2450.46; without a height panel the value is dropped.
					heightPanel.FloorHeight = Calc.Round(StringConvert.ToDouble(value), 2);
				}
			}
			else if (paramID == "floor")
			{
				// The floor name goes to the same heightPanel that holds the height.
				var floor = heightPanel;
				if (floor != null)
				{
					floor.FloorName = value;
				}
			}
			else if (paramID == "sd")
			{
				if (this.singleDoublePanel != null)
				{
					// Only the exact strings "Double" and "Single" change the panel; any other
					// value is ignored while the panel exists.
					if (value == "Double")
					{
						this.singleDoublePanel.IsDouble = true;
					}
					else if (value == "Single")
					{
						this.singleDoublePanel.IsSingle = true;
					}
				}
				else
				{
					// パネルが無い場合はダイアログに値を設定する
					var isShowDlg = this.dialog.SetRebroScriptParameter(paramID, value);
					// The dialog reports whether the parameter requires it to be shown; it is
					// opened only in that case.
					if (isShowDlg)
					{
						ShowDialog(this, null);
					}
				}
			}
			else if (paramID == "equipnum")
			{
				var code = this.partsCodePanel;
				if (code != null)
				{
					code.PartsCode = value;
					// An explicit code turns off automatic code generation, so the scripted value
					// is kept.
					partsCodePanel.IsCreatePartsCode = false;
				}
			}
			else if (paramID == "branchnum")
			{
				var code = this.partsCodePanel;
				if (code != null)
				{
					code.PartsSubCode = value;
					// As with equipnum, a scripted branch number also stops automatic code
					// generation.
					partsCodePanel.IsCreatePartsCode = false;
				}
			}
			else if (paramID == "rotate")
			{
				// The rounded angle builds a fresh Z rotation that replaces createArg.RotateMatrix
				// instead of being combined with the existing rotation.
				var matrix = Matrix.RotationZ(Calc.Round(StringConvert.ToDouble(value), 2));
				this.createArg.RotateMatrix = matrix;
			}
			else
			{
				// その他のパラメータはダイアログに値を設定する
				var isShowDlg = this.dialog.SetRebroScriptParameter(paramID, value);
				// Unknown parameters open the dialog only when the dialog asks for it.
				if (isShowDlg)
				{
					this.ShowDialog(this, null);
				}
			}
		}

		/// <summary>
		/// Rotates the part being placed to line up with a picked line: the angle from fEntity to
		/// the line becomes a Z rotation that is multiplied onto the current rotate control, and
		/// ContextRotateClick then applies it.
		/// </summary>
		public override void OnSpuitedLine(string key, SelectedLine item)
		{
			var rControl = contextControlRotate;
			// 平面回転の場合、ベース配置面がXY平面でなければ処理しない
			if (typeof(SpotPartsRotateControlPlane2).IsInstanceOfType(rControl))
			{
				// With the plane rotate control, picks in a viewport whose base plane normal is
				// not near the XY normal are ignored.
				var normal = item.Viewport.BasePlaneNormal;
				if (!normal.IsNearXY())
				{
					GC.KeepAlive(this);
					return;
				}
			}

			var line = item.Line;
			// エンティティと指定線から回転角度を算出
			var angle = GetRotateAngleWithEntityToLine(fEntity, line, item.Viewport);
			// An angle of exactly zero leaves the rotate control unchanged and skips the click
			// handler.
			if (angle == 0)
			{
				GC.KeepAlive(this);
				return; // zero error
			}

			var m = Matrix.RotationZ(angle);
			contextControlRotate.MultipleMatrix(m);

			ContextRotateClick(this, null);
		}

		public override void OnCancelSpuitLine(string key)
		{
		}

		// 引数と隣接する設備コンテナ(Containerと現設備エンティティ親のRoutesEntity)を取得
		private bool GetSpotContainer(SelectedPoint cmdSelectedPoint, ref Container container, ref FacilityEntity routeEntity)
		{
			// Returns true once container carries usable attributes. That is either the picked
			// entity's own container when the entity has EnablePropertyPurpose, or a container
			// (created if needed) stamped with the layer, purpose and parts subset IDs taken from
			// the connect port. Both ref outputs can change even when false is returned.
			if ((cmdSelectedPoint != null) && (this.fEntity != null))
			{
				// 指定したポイントにあるエンティティを取得
				routeEntity = cmdSelectedPoint.Entity as FacilityEntity;
				// When the picked entity is not a facility entity, a search from the point is
				// tried; if that finds nothing the method gives false.
				if (routeEntity == null)
				{
					// 指定したポイントから設備FacilityEntityを取得
					var r = FindFacilityEntity(cmdSelectedPoint);
					routeEntity = r;
					if (r == null)
					{
						return false;
					}
				}

				// 対象エンティティが所属するコンテナを取得
				var c = FindEntity(routeEntity.ContainerID) as Container;
				// The lookup result is assigned even when null, so a failed lookup clears any
				// container the caller passed in.
				container = c;
				// 対象のコンテナの属性が取得できなければ、現設備エンティティを対象のレイヤなどの属性を抽出する
				if (c != null)
				{
					var entity = routeEntity;
					if (entity != null && entity.EnablePropertyPurpose)
					{
						GC.KeepAlive(this);
						return true;
					}
				}

				// 現設備エンティティ親のRoutesEntityの対象属性を取得する
				if (routeEntity != null)
				{
					ValleLia.Entities.Drawing.Layer layer = null;
					Purpose purpos = null;
					PartsSubSet subset = null;
					// The port lookup needs SearchPropertyName; without it no attributes can be
					// derived.
					if (string.IsNullOrEmpty(cmdSelectedPoint.SearchPropertyName))
					{
						GC.KeepAlive(this);
						return false;
					}

					// 対象設備エンティティの接続ポート番号を取得、そのポート番号から配管種別を抽出
					var no = routeEntity.GetConnectPointNo(cmdSelectedPoint.SearchPropertyName);
					// Machines need a positive port number directly. For other entities a
					// non-positive number falls back to the chained item at the pick, which may
					// also replace routeEntity through the ref.
					if (routeEntity.IsMachine())
					{
						if (no <= 0)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
					else
					{
						if (no <= 0)
						{
							// 通過点のポート番号抽出
							var chain = GetChainedItem(cmdSelectedPoint, ref routeEntity);
							if (chain != null)
							{
								no = chain.No;
							}
						}
					}

					// layer, purpos and subset are dereferenced below only when this lookup
					// succeeds.
					if (!GetLayerPurposeSubset(routeEntity, no, ref layer, ref purpos, ref subset))
					{
						return false;
					}

					if (container == null)
					{
						// A container is created only when none was found; an existing one has its
						// three IDs overwritten.
						container = (Container)CreateEntity(typeof(Container));
					}

					if (container.CommonAttribute == null)
					{
						container.CommonAttribute = new FacilityCommonAttribute();
					}

					container.CommonAttribute.LayerID = layer.ID;
					container.CommonAttribute.PurposeID = purpos.ID;
					container.CommonAttribute.PartsSubSetID = subset.ID;
					GC.KeepAlive(this);
					return true;
				}
			}

			return false;
		}

		private void CreateEntityBase(SelectedPoint selPoint1, SelectedPoint selPoint2)
		{
			// The rubber preview and the error text are reset first, so every call starts from a
			// fresh preview; nothing is placed unless both picks and a parts item are set.
			this.rubberItem.Clear(); // rubber初期化
			addSpotError = "";

			if ((selPoint1 != null) && (selPoint2 != null) && (createArg.PartsItem != null))
			{
				var cc = new SelectedPoint();
				this.cmdSelectedPoint = cc;
				// Spot配置時はSpot対象のエンティティ情報を保持する
				if (this.createArg.IsConnectMode)
				{
					// In connect mode the first pick is kept as the target entity; otherwise the
					// mouse pick is kept.
					cc.Copy(selPoint1);
				}
				else
				{
					cc.Copy(selPoint2);
				}

				{
					var withBlock = heightPanel;
					if (withBlock != null)
					{
						// Height settings must reach createArg before any CreateEntity call below
						// reads them.
						createArg.FloorName = heightPanel.FloorName;
						createArg.AlignmentHeight = heightPanel.AlignmentHeight;
						createArg.IsAutoHeight = heightPanel.IsAutoHeight;
					}
				}
				// Only the Single case outside connect mode keeps IsSpot true; every other path
				// sets it back to false.
				createArg.IsSpot = true;

				// selectPoint1は部材挿入点
				Point p1 = selPoint1.Point;
				var p2p = new Point();
				{
					var withBlock = createArg;
					// 接続モードの場合
					if (withBlock.IsConnectMode)
					{
						withBlock.IsSpot = false;
						p1 = GetSelectedPoint(selPoint1); // 設備配線接続
					}
				}

				// selPoint2はマウス位置
				if (CalcSpotPoint(selPoint2, ref p2p))
				{
					p1.Z = p2p.Z;
				}

				bool over = false;

				// SPOT種類ごとの処理
				switch (this.spotType)
				{
					case SpotPartsAlignmentPanel.SpotTypes.Single: // SPOT
						// 配置点の高さを部屋の天井高さに合わせる
						SetRoomsCeilingHeight(selPoint1, ref p1);

						// RebroScript記録用に設定
						Point roundPointTmp = Point.BasePointRound(p1);
						// The point is rounded with BasePointRound before being stored for script
						// recording.
						createArg.SpotPoint = roundPointTmp;

						// Four entity type names go to CreateDuctEntity. From the argument pairs,
						// the first flag is true for the Facility.Duct types and the second is
						// true for the cardboard types.
						if (createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Duct.Duct")
						{
							CreateDuctEntity(true, false);
						}
						else if (createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Pipe.CircleDuct")
						{
							CreateDuctEntity(false, false);
						}
						else if (createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Duct.RectCardboardDuct")
						{
							CreateDuctEntity(true, true);
						}
						else if (createArg.PartsItem.ParentFolder.EntityTypeName == "Facility.Pipe.PolygonCardboardDuct")
						{
							CreateDuctEntity(false, true);
						}
						else
						{
							CreateEntity();

							// 経路情報テキストを追加
							if (createArg.AddRouteInfomationText || createArg.ElBoard && elBoardSubPanel != null && elBoardSubPanel.DispName)
							{
								CreateRouteInfomationText();
							}
						}

						break;
					case SpotPartsAlignmentPanel.SpotTypes.Line:
					case SpotPartsAlignmentPanel.SpotTypes.LineOver:
						// over is true only for LineOver.
						over = (spotType == SpotPartsAlignmentPanel.SpotTypes.LineOver);
						createArg.IsSpot = false;
						// The preview line runs from the insertion point to the mouse point and is
						// drawn before the parts along it are created.
						AddRubberLine(p1, p2p);
						CreateEntityBaseLine(over, p1, p2p, selPoint1);
						break;
					case SpotPartsAlignmentPanel.SpotTypes.Rectangle:
					case SpotPartsAlignmentPanel.SpotTypes.RectangleOver:
						over = (spotType == SpotPartsAlignmentPanel.SpotTypes.RectangleOver);
						createArg.IsSpot = false;

						// 矩形配置：ベース配置面にマウス位置を射影変換
						Point normal = selPoint2.Viewport.Normal;
						// p1 is projected onto the plane through the mouse point with the viewport
						// normal, so both corners lie in one plane before the grid is laid out.
						p1 = Plane.Project(p2p, normal, p1); // 配置される部材の座標（矩形の頂点）
						CreateEntityBaseRectangle(over, p1, p2p, selPoint1);
						break;
					case SpotPartsAlignmentPanel.SpotTypes.RectEmergencyLighting:
						createArg.IsSpot = false;

						// 矩形配置：ベース配置面にマウス位置を射影変換
						Point normal2 = selPoint2.Viewport.Normal;
						p1 = Plane.Project(p2p, normal2, p1); // 配置される部材の座標（矩形の頂点）
						// Same as Rectangle, except over is always false.
						CreateEntityBaseRectangle(false, p1, p2p, selPoint1);
						break;
					case SpotPartsAlignmentPanel.SpotTypes.LineEmergencyLighting:
					case SpotPartsAlignmentPanel.SpotTypes.LineOver2:
						// These two types only clear IsSpot here; this method creates nothing for
						// them.
						createArg.IsSpot = false;
						break;
					case SpotPartsAlignmentPanel.SpotTypes.SingleEmergencyLighting:
						// Works like Single but with IsSpot false, with no duct dispatch and no
						// route text.
						SetRoomsCeilingHeight(selPoint1, ref p1);

						// RebroScript記録用に設定
						Point roundPoint = Point.BasePointRound(p1);
						createArg.SpotPoint = roundPoint;
						createArg.IsSpot = false;
						CreateEntity();
						break;
					case SpotPartsAlignmentPanel.SpotTypes.NoopEmergencyLighting:
					case SpotPartsAlignmentPanel.SpotTypes.ArrowEmergencyLighting:
						createArg.IsSpot = false;

						// 矩形配置：ベース配置面にマウス位置を射影変換
						Point normal3 = selPoint2.Viewport.Normal;
						p1 = Plane.Project(p2p, normal3, p1); // 配置される部材の座標（矩形の頂点）
						// Shares the projection step with the rectangle cases but builds its
						// points through the emergency-lighting variant.
						CreateEntityBaseEmergencyLightingRectangle(p1, p2p, selPoint1);
						break;
				}

				// 配置位置を表示する
				SetMsgText();
			}
		}

		/// <summary>
		/// 直線配置
		/// </summary>
		/// <param name="over"></param>
		/// <param name="p1"></param>
		/// <param name="p2p"></param>
		/// <param name="selPoint"></param>
		private void CreateEntityBaseLine(bool over, Point p1, Point p2p, SelectedPoint selPoint)
		{
			// Construct Parts
			var ptArray = GetPoints_CreateEntityBaseLine(over, p1, p2p);

			int cnt;
			// The first point takes its height from the room ceiling at selPoint. That height is
			// written into p1 so every later point reuses it.
			for (cnt = 0; cnt < ptArray.Count; cnt++)
			{
				var temp = ptArray[cnt];
				if (cnt == 0)
				{
					SetRoomsCeilingHeight(selPoint, ref temp);
					p1.Z = temp.Z;
				}
				else
				{
					// 2点目以降は1点目の高さにそろえる
					temp.Z = p1.Z;
				}

				// RebroScript記録用に設定
				Point roundPointTmp = Point.BasePointRound(temp);
				createArg.SpotPoint = roundPointTmp;
				CreateEntity();
				if (createArg.AddRouteInfomationText)
				{
					CreateRouteInfomationText();
				}
			}
		}

		/// <summary>
		/// 直線形状に配置した時の部材配置位置を計算
		/// </summary>
		/// <param name="over"></param>
		/// <param name="p1">配置始点</param>
		/// <param name="p2">配置終点</param>
		private PointArray GetPoints_CreateEntityBaseLine(bool over, Point p1, Point p2)
		{
			// Count mode, dist 300, CountL 4: plain gives pitch 100 and points at 0, 100, 200,
			// 300; equalizing gives pitch 75 and base 37.5, so points fall at 37.5, 112.5, 187.5,
			// 262.5. Pitch mode, PitchL 100, dist 250: l = 2 + 1 = 3 points at 0, 100, 200.
			var dist = p1.Distance(p2);

			// 配置の間隔を計算
			var pitchL = 0.0;
			var basePt = 0.0;
			int l;
			if (this.alignmentPanel.StartType == SpotPartsAlignmentPanel.StartTypes.Count)
			{
				l = alignmentPanel.CountL;
				if (over)
				{
					// With over, the pitch is the whole distance, so CountL 3 over 300 gives 0,
					// 300, 600, continuing past p2.
					pitchL = dist;
				}
				else if (alignmentPanel.Equalizing)
				{
					pitchL = dist / l;
					basePt = pitchL * 0.5;
				}
				else if (l > 1)
				{
					// With a count of one and no equalizing, the pitch stays zero and the guard
					// below leaves a single point at p1.
					pitchL = dist / (l - 1);
				}
			}
			else
			{
				pitchL = alignmentPanel.PitchL;
				if (alignmentPanel.Equalizing)
				{
					basePt = pitchL * 0.5;
					l = (int)((dist - basePt) / pitchL);
				}
				else
				{
					l = (int)(dist / pitchL);
				}

				l = l + 1;
			}

			// ゼロ回避
			if (Calc.IsNearZero(pitchL))
			{
				l = 1;
				pitchL = 0.0;
				basePt = 0.0;
			}

			var p0 = p2 - p1;
			var v0 = p0.UnitVector();

			var ptArray = new PointArray();
			if (l > 0)
			{
				int cnt;
				// The loop stops after l points and never runs more than MaxCount times, whichever
				// limit comes first.
				for (cnt = 0; cnt < MaxCount; cnt++)
				{
					// 直線上に部材の配置位置を追加
					var plus = v0 * (cnt * pitchL + basePt);
					var pt = p1 + plus;
					ptArray.Add(pt);

					if (cnt >= l - 1)
					{
						break;
					}
				}
			}

			GC.KeepAlive(this);
			return ptArray;
		}

		/// <summary>
		/// 矩形配置
		/// </summary>
		/// <param name="over"></param>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="selPoint"></param>
		private void CreateEntityBaseRectangle(bool over, Point p1, Point p2, SelectedPoint selPoint)
		{
			// Construct Parts
			var ptArray = GetPoints_CreateEntityBaseRectangle(over, p1, p2, this.cmdSelectedPoint.Normal, this.cmdSelectedPoint.Vector);

			int cnt;
			// Same leveling as the line case: the first point's ceiling height is reused for all
			// points and for the preview rectangle added afterwards.
			for (cnt = 0; cnt < ptArray.Count; cnt++)
			{
				var temp = ptArray[cnt];
				if (cnt == 0)
				{
					SetRoomsCeilingHeight(selPoint, ref temp);
					p1.Z = temp.Z;
				}
				else
				{
					// 2点目以降は1点目の高さにそろえる
					temp.Z = p1.Z;
				}

				// RebroScript記録用に設定
				Point roundPointTmp = Point.BasePointRound(temp);
				createArg.SpotPoint = roundPointTmp;
				CreateEntity();
				if (createArg.AddRouteInfomationText)
				{
					CreateRouteInfomationText();
				}
			}
			// 配置範囲の矩形をRubberに追加
			AddRubberRectangle(p1, p2);
		}

		/// <summary>
		/// 矩形形状に配置した場合の部材配置位置を計算
		/// </summary>
		/// <param name="over"></param>
		/// <param name="p1">配置始点</param>
		/// <param name="p2">配置終点</param>
		private PointArray GetPoints_CreateEntityBaseRectangle(bool over, Point p1, Point p2, Point selectedPointNormal, Point selectedPointVector)
		{
			// Both corners are moved into the frame of cmdSelectedPoint's normal and vector, so X
			// and Y distances are measured along the placement axes.
			var m = Matrix.ToPlane(selectedPointNormal, selectedPointVector);
			var a = p1 * m;
			var b = p2 * m;
			var c = p2 * m;
			a.Z = c.Z;
			var d = p2 * m;
			b.Z = d.Z;

			var dist_x = System.Math.Abs(a.X - b.X);
			var dist_y = System.Math.Abs(a.Y - b.Y);

			// 配置形状の左右上下の間隔を計算
			var pitchX = 0.0;
			var pitchY = 0.0;
			double basePtX = 0, basePtY = 0;
			int cntX, cntY;
			if (this.alignmentPanel.StartType == SpotPartsAlignmentPanel.StartTypes.Count)
			{
				// Count mode example, CountW 3, CountH 2, dist_x 200, dist_y 100, no equalizing:
				// pitchX 100 and pitchY 100 give a 3 by 2 grid.
				cntX = this.alignmentPanel.CountW;
				if (over)
				{
					pitchX = dist_x;
					pitchY = dist_y;
				}
				else if (this.alignmentPanel.Equalizing)
				{
					pitchX = dist_x / cntX;
					basePtX = pitchX * 0.5;
				}
				else if (cntX > 1)
				{
					pitchX = dist_x / (cntX - 1);
				}

				cntY = alignmentPanel.CountH;
				if (over)
				{
					pitchX = dist_x;
					pitchY = dist_y;
				}
				else if (alignmentPanel.Equalizing)
				{
					pitchY = dist_y / cntY;
					basePtY = pitchY * 0.5;
				}
				else if (cntY > 1)
				{
					pitchY = dist_y / (cntY - 1);
				}
			}
			else
			{
				pitchX = alignmentPanel.PitchW;
				if (alignmentPanel.Equalizing)
				{
					basePtX = pitchX * 0.5;
					cntX = (int)((dist_x - basePtX) / pitchX);
				}
				else
				{
					cntX = (int)(dist_x / pitchX);
				}

				cntX = cntX + 1;

				pitchY = alignmentPanel.PitchH;
				if (alignmentPanel.Equalizing)
				{
					basePtY = pitchY * 0.5;
					cntY = (int)((dist_y - basePtY) / pitchY);
				}
				else
				{
					cntY = (int)(dist_y / pitchY);
				}

				cntY = cntY + 1;
			}

			// ゼロ回避
			if (Calc.IsNearZero(pitchX))
			{
				// For RectEmergencyLighting a zero pitch gives a count of zero, and a zero count
				// on either axis leaves the grid empty; other types fall back to one row or
				// column.
				cntX = spotType == SpotPartsAlignmentPanel.SpotTypes.RectEmergencyLighting ? 0 : 1;
				pitchX = 0.0;
				basePtX = 0.0;
			}

			if (Calc.IsNearZero(pitchY))
			{
				cntY = spotType == SpotPartsAlignmentPanel.SpotTypes.RectEmergencyLighting ? 0 : 1;
				pitchY = 0.0;
				basePtY = 0.0;
			}

			// 矩形配置のX軸、Y軸の単位ベクトルを計算
			var v0 = selectedPointVector;
			// v1 is perpendicular to both the vector and the normal; the sign flips below make the
			// grid run from p1 toward p2 on each axis.
			var v1 = Point.Cross(selectedPointVector, selectedPointNormal);

			// 始点と終点の位置関係に合わせて配置方向を反転
			if (a.X > b.X)
			{
				v0 *= -1;
			}
			if (a.Y < b.Y)
			{
				v1 *= -1;
			}

			var ptArray = new PointArray();
			int cntXTmp, cntYTmp;
			if (cntX > 0)
			{
				// The outer counter steps along v0 using pitchX for cntX rows, and the inner
				// counter steps along v1 using pitchY for cntY points per row; each loop is capped
				// at MaxCount.
				for (cntYTmp = 0; cntYTmp < MaxCount; cntYTmp++)
				{
					// 矩形内に部材の配置位置を追加
					if (cntY > 0)
					{
						for (cntXTmp = 0; cntXTmp < MaxCount; cntXTmp++)
						{
							var plus1 = v1 * (cntXTmp * pitchY + basePtY);
							var plus2 = v0 * (cntYTmp * pitchX + basePtX);
							var pt = p1 + plus2 + plus1;
							ptArray.Add(pt);

							if (cntXTmp >= cntY - 1)
							{
								break;
							}
						}
					}
					if (cntYTmp >= cntX - 1)
					{
						break;
					}
				}
			}

			GC.KeepAlive(this);
			return ptArray;
		}

		private void CreateEntityBaseSelectBasePoint(SelectedPoint basePoint, PointArray rubberRange)
		{
			if (basePoint != null)
			{
				var cc = new SelectedPoint();
				this.cmdSelectedPoint = cc;
				// Spot配置時はSpot対象のエンティティ情報を保持する
				cc.Copy(basePoint);

				// 配置ポイントの高さを算出
				Point calcPoint1 = new Point();
				// The calculated height is applied to the pick only outside design symbol mode.
				var result = CalcSpotPoint(basePoint, ref calcPoint1);
				if (result && !IsDesignSymbolMode())
				{
					basePoint.Point.Z = calcPoint1.Z;
				}

				// 複数配置点のリストを作成
				var ptArray = GetPoints_CreateEntityBaseSelectBasePoint(basePoint, rubberRange);
				// Nothing is placed when CalcSpotPoint failed or the list is empty.
				if (ptArray.Count > 0 && result)
				{
					calcPoint1 = ptArray[0];
					calcPoint1.Z = basePoint.Point.Z;
					// 1番目の頂点の天井高に複数配置時のZ値を揃える
					SetRoomsCeilingHeight(basePoint, ref calcPoint1);
					var zeta = calcPoint1.Z;

					int cnt;
					// すべての複数配置点のZ値を部屋の天井高にそろえる
					for (cnt = 0; cnt < ptArray.Count; cnt++)
					{
						calcPoint1 = ptArray[cnt];
						calcPoint1.Z = zeta;
						ptArray[cnt] = calcPoint1;
					}

					// 2番目以降の配置点について、 部材配置
					for (cnt = 1; cnt < ptArray.Count; cnt++)
					{
						var basep = Point.BasePointRound(ptArray[cnt]);

						// RebroScript記録用に設定
						this.createArg.SpotPoint = basep;
						CreateEntity();
						if (createArg.AddRouteInfomationText)
						{
							CreateRouteInfomationText();
						}
					}

					// 1番目の配置点について部材配置
					var roundPoint = Point.BasePointRound(ptArray[0]);

					// RebroScript記録用に設定
					this.createArg.SpotPoint = roundPoint;
					CreateEntity();
					if (createArg.AddRouteInfomationText)
					{
						CreateRouteInfomationText();
					}
					AddRubberCircle(this.cmdSelectedPoint);
				}
			}
		}
	}
}
