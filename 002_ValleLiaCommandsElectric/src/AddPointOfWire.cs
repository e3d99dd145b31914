/*
 * Adds a point to the start or end of one or more selected electric wires as the user moves the
 * cursor, shows the result as a rubber preview, and commits it when a point is picked.
 * OnInitialize reads the command arguments and sets up point input. It can also trim the selection
 * to wires whose end segment runs parallel to a handle wire. OnMovePoint cancels the previous
 * preview and calls Add, which edits every selected wire and redraws a circuit-number label.
 * OnSelectChangedPoint flushes the edit and either ends the command or, in multiple mode, makes
 * the picked point the next base point. OnBack undoes one step and restores the base point that
 * was active before it.
 */
using System;
using System.Collections.Generic;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{


	public class AddPointOfWire : ElectricCommand
	{
		#region Fields
		/// <summary>
		/// Stack of earlier base points. Each committed pick in multiple mode pushes one and OnBack
		/// pops one. The stack exists only when a base point was passed in args[4].
		/// </summary>
		private PointArray _backPoints;
		private SelectEntity selectEntity;
		private DbEntities Entities;
		private SelectPoint selectPoint;
		private string name;
		private Point basePoint;
		/// <summary>
		/// Wire whose end the new points continue from; 0 means none was given, and selection
		/// narrowing is then skipped.
		/// </summary>
		private uint handleEntityID;
		/// <summary>
		/// When true, each pick commits a segment and input continues from the picked point instead
		/// of ending the command.
		/// </summary>
		private bool multipleMode;
		/// <summary>
		/// Result of the last Add: true when the preview attached the wire to a symbol, which ends
		/// multiple-point input on the next pick.
		/// </summary>
		private bool endFlag;

		#endregion

		#region Method
		public AddPointOfWire() : base()
		{
			this.EnabledUpdateAutoWiringHiddenLine = true;
			this.EnabledUpdateAutoWiringHiddenLineInEdit = true;
			this.handleEntityID = 0;
		}

		public override bool OnInitialize(string[] commandString, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			// Expected layout: args[1] is the mode and args[2] the point parameter name. Optional
			// args[3] is the multiple-mode flag, args[4] the base point and args[5] the handle ID,
			// each read only when the array is long enough.
			if (3 > args.Length)
			{
				return false;
			}
			this.name = args[2];
			if (6 <= args.Length)
			{
				string nameOnly = StringConvert.GetParameterName(this.name);
				if (nameOnly == "StartPoint" || nameOnly == "EndPoint")
				{
					this.handleEntityID = StringConvert.ToUInt32(args[5]);
					if (0 != this.handleEntityID)
					{
						// Narrowing fails when the handle wire isn't found or no viewport is
						// available, and that aborts the command.
						if (!NarrowDownSelectEntity(selectEntity, (nameOnly == "StartPoint")))
						{
							return false;
						}
					}
				}
			}
			
			DbEntities entities = selectEntity.GetEntities();
			this.Entities = entities;
			// An empty selection, after any narrowing, leaves nothing to edit.
			if (0 >= entities.Count)
				return false;
			if (args[1] != "TrackerInfo")
			{	// 二度移動量入力・二度メニュー・二度スナップ移動用
				return false;
			}
			else
			{
				this.selectPoint = new SelectPoint();
				if (4 <= args.Length)
				{
					this.multipleMode = StringConvert.ToBoolean(args[3]);
				}
				if (5 <= args.Length)
				{	// 作図するモードは複数点指示で、開始点を入力した場合
					this.basePoint = Point.Parse(args[4]);
					this.selectPoint.SetBasePoint(this.basePoint);
					// The back-point stack is created only here, so base-point handling in OnBack
					// and OnSelectChangedPoint is skipped when no base point was given.
					this._backPoints = new PointArray();
				}
			}
			this.endFlag = false;
			return true;
		}

		public override void OnStart()
		{
			base.OperationMessage = "Specify position of point to add.";
			// 標準点入力設定
			base.SelectItem = this.selectPoint;
		}
		public override void OnEnd()
		{	// 履歴から点指示の命令で「Enter」入力では終了する対応をしても、「ESC」で終了になってしまいやり直し出来なかった
		}
		
		public override void OnEnter()
		{
			base.CommandEnd();
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is offered only after at least one point has been committed.
			if (0 < base.FlushCount)
			{
				status.Enabled = true;
			}
			else
			{
				status.Enabled = false;
			}
		}

		public override void OnBack()
		{
			// With nothing committed, Back leaves the command and asks for reselection. Otherwise
			// it undoes the last commit and restores the previous base point.
			if (0 == base.FlushCount)
			{
				base.ReSelectOnEnd = true;
				base.CommandEnd();
			}
			else
			{
				base.Undo();
				if (null != this._backPoints)
				{
					this.basePoint = this._backPoints[(this._backPoints.Count - 1)];
					this.selectPoint.SetBasePoint(this.basePoint);
					this._backPoints.RemoveAt(this._backPoints.Count - 1);
				}
			}
		}
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// リバーを更新
			base.CancelUpdateEntities();
			// Each cursor move first discards the uncommitted edit, so Add always starts from the
			// last committed wire shape rather than stacking previews.
			this.endFlag = Add(this.Entities, tempItem);
			base.SetRedrawRubber();
		}
		
		public override void OnLeavePoint()
		{
			// リバーを更新
			base.CancelUpdateEntities();
			// Leaving the point input drops the preview without committing it.
			base.SetRedrawRubber();
		}

		public override void OnSelectChangedPoint()
		{
			// リバーの更新をコミット
			base.FlushUpdateEntities();
			// A pick that linked the wire to a symbol sets endFlag and ends input even in multiple
			// mode.
			if (this.multipleMode && !this.endFlag)
			{	// 複数点指示モードでは、指定毎に配線を作成し、指定した終点を次の指示の始点とし、終点を指示した場合は連続入力終了
				if (null != this._backPoints)
				{	// ここでBasePointを更新
					// Only a single picked point becomes the new base point; the old one is pushed
					// so Back can restore it.
					if (1 == this.selectPoint.Count)
					{
						this._backPoints.Add(this.basePoint);
						this.basePoint = this.selectPoint[0].Point;
						this.selectPoint.SetBasePoint(this.basePoint);
					}
				}
				// Clearing the picked point readies the selector for the next point of the
				// continued input.
				this.selectPoint.Clear();
			}
			else
			{
				base.CommandEnd();
			}
		}

		#endregion

		#region private Method

		// 作図座標を追加
		private bool Add(DbEntities entities, SelectedPoint selectPoint)
		{
			// 注記印用座標を挿入するために、作図する前の座標をバックアップ
			ElectricWire.ArticleMarkPoints backupMarkPoints;
			// Applies the picked point to every ElectricWire in entities and returns the
			// symbol-link result of the last wire processed.
			ElectricWire entity;
			PointArray points;
			AddPointArg arg = new AddPointArg();
			// arg.Name keeps the full parameter string, while nameOnly is reduced to the bare name
			// compared below.
			string nameOnly = this.name;
			arg.Name = nameOnly;
			nameOnly = StringConvert.GetParameterName(nameOnly);
			arg.Point = selectPoint.Point;
			bool appendOrInsert = false;
			CommandCommon.ElectricLinkItem linkItem = base.CreateElectricLinkItem(selectPoint);
			int addPointMode;
			// Mode 1 snaps to the symbol's link point; holding Shift over a symbol keeps plain
			// placement at the cursor.
			if ((null != linkItem) && !linkItem.isShiftKey)
			{	// シンボルに繋がる場合、挿入点を挿入ではなく、上書き作図
				addPointMode = 1;
			}
			else
			{
				addPointMode = 0;
			}

			ElectricWire addPointOwner = (FindEntity(this.handleEntityID) as ElectricWire);	// 連続配線作図時、始終はハンドルで判定
			bool isParallel = false;
			bool isParallelAddStart = false;
			Line crossLine = Line.Empty;
			Point d = Point.Empty;
			double reviseDistance = 0;
			// With a handle wire, crossLine is that wire's end segment and d is the unit XY
			// direction of the new segment. For StartPoint d runs from the cursor to the first
			// point, for EndPoint from the last point to the cursor, so in both cases d follows
			// the wire's point order. isParallel records whether the new segment continues
			// crossLine's direction.
			if (null != addPointOwner)
			{
				PointArray pp = addPointOwner.GetDisplayPoints(selectPoint.Viewport);
				if (nameOnly == "StartPoint")
				{
					crossLine = addPointOwner.GetLine(selectPoint.Viewport, 0);
					Point d1 = pp[0] - selectPoint.Point;
					d = d1.UnitVectorXY();
				}
				else if (nameOnly == "EndPoint")
				{
					crossLine = addPointOwner.GetLine(selectPoint.Viewport, (addPointOwner.GetLineCount() - 1));
					Point d2 = pp[pp.Count - 1];
					Point d1 = selectPoint.Point - d2;
					d = d1.UnitVectorXY();
				}
				bool flag = false;
				isParallel = Point.IsParallelXY(crossLine.Vector, d, ref flag);
				// isParallelAddStart also needs the flag set by IsParallelXY, and it flips the
				// side on which the offsets below are applied.
				isParallelAddStart = isParallel && flag;
			}

			foreach (DbEntity entity2 in entities.Values)
			{
				entity = (entity2 as ElectricWire);
				if (null == entity)
				{
					continue;
				}

				// 注記印表示用座標データのバックアップ
				backupMarkPoints = entity.BackupArticleMarkPoints();
				// 標準点を取得
				points = entity.GetDisplayPoints(selectPoint.Viewport);
				// 重複する座標上での「Shift + クリック」の入力を試行するとには、作図点用座標登録のために
				// 保持しておくために表示用の座標を配線の座標に反映
				entity.Points = points;
				// ガップ調整した場合、特定条件でもう一方の座標もガップ調整する必要があるのでフラグで対応
				// 作図する前に条件を判定しておく
				bool isRevisePoint = false;
				Line endGapLine = Line.Empty;
				if (0 != addPointMode)
				{	// シンボルに繋がる場合、挿入点を挿入ではなく、上書き作図
					// 挿入点の作図
					// 押された座標がシンボルの中心点なので、引出線付きのシンボルの場合はシンボル側で配線の下矢印座標を取得して設定する必要有り
					Point setPoint = linkItem.Point;
					bool useSetPoint = true;
					if (nameOnly == "StartPoint")
					{	// 配線引出線付きの作図であれば、作図点は引出点で行うことが決まっているので、始点側は先頭２点だけ取ればいい
						Point v = points[1];
						Point v2 = points[0] - v;
						Point v3 = v2.UnitVector();
						Point v4 = points[0];
						// IsRevisePoint fills reviseDistance, and the revised point lies along the
						// first segment's outward direction (points[1] to points[0]).
						// IsNotUseRevisePoint can still reject it, and then the symbol point is
						// used unchanged.
						if (true == IsRevisePoint(selectPoint.Viewport, this.selectPoint, v4, v3, selectPoint.Point, ref reviseDistance))
						{	// 接続した配線の始終点方向が、常にワールドだとは限らないので対応
							Point v5 = points[1];
							Point v6 = points[0] - v5;
							Point v7 = v6.UnitVector();
							Point v8 = points[0];
							setPoint = GetRevisePoint(selectPoint.Viewport, v8, v7, selectPoint.Point, reviseDistance);
							Point v9 = points[1];
							Point v10 = points[0];
							if (IsNotUseRevisePoint(v10, v9, linkItem.Point, setPoint))
							{
								useSetPoint = false;
							}
						}
					}
					else if (nameOnly == "EndPoint")
					{
						Point v = points[points.Count - 2];
						Point v2 = points[points.Count - 1] - v;
						Point v3 = v2.UnitVector();
						Point v4 = points[points.Count- 1];
						if (true == IsRevisePoint(selectPoint.Viewport, this.selectPoint, v4, v3, selectPoint.Point, ref reviseDistance))
						{	// 接続した配線の始終点方向が、常にワールドだとは限らないので対応
							Point v5 = points[points.Count - 2];
							Point v6 = points[points.Count- 1] - v5;
							Point v7 = v6.UnitVector();
							Point v8 = points[points.Count- 1];
							setPoint = GetRevisePoint(selectPoint.Viewport, v8, v7, selectPoint.Point, reviseDistance);
							Point v9 = points[points.Count - 2];
							Point v10 = points[points.Count- 1];
							if (IsNotUseRevisePoint(v10, v9, linkItem.Point, setPoint))
							{
								useSetPoint = false;
							}
						}
					}
					if (useSetPoint)
					{
						arg.Point = setPoint;
					}
				}
				else
				{	// 新規作図の場合
					// With a single wire the cursor point is used as is; with several, each wire
					// gets its own sideways-offset copy of the point.
					if (1 < entities.Count)
					{	// 始終複数配線での連続作図時、始終点がズレた位置に置かれる場合を対応
						Point viewPoint = selectPoint.Point;
						if (nameOnly == "StartPoint")
						{
							Point v = points[0] - crossLine.S;
							Point v2 = crossLine.Vector;
							bool isLeft = v2.IsLeftVectorXY(v);
							Point v3 = points[0];
							// 始終距離
							double addDistance = crossLine.Distance(v3);
							// 下線分を取得
							Point v4 = points[1];
							Point v5 = points[0];
							endGapLine = new Line(v5, v4);

							// addDir is d turned 90° counter-clockwise in XY. For example, d =
							// (0,1) gives addDir = (-1,0), so a wire whose start lies 3 units from
							// crossLine has viewPoint moved 3 units along X, to the side chosen by
							// isLeft XOR isParallelAddStart.
							Point v6 = Point.Cross(Point.ZVector, d);
							Point addDir = v6.UnitVector();
							if (isLeft ^ isParallelAddStart)
							{
								Point v7 = addDir * addDistance;
								viewPoint = viewPoint + v7;
							}
							else
							{
								Point v8 = addDir * addDistance;
								viewPoint = viewPoint - v8;
							}
							// When the new segment turns away from crossLine, the wire's old end
							// point is moved onto the line through viewPoint along d, keeping its
							// Z. Its gap is then cleared, so its end segment meets the new
							// segment.
							if (!isParallel)
							{
								isRevisePoint = true;
							}
							if (isRevisePoint)
							{
								Point v9 = viewPoint + d;
								Point v10 = points[1];
								Point cp2 = new Point();
								if (Line.GetCrossPointXY(points[0], v10, viewPoint, v9, ref cp2))
								{	// 作図終点から始点に直交する直線と下線の交点を取得
									Point v11 = points[0];
									cp2.Z = v11.Z;
									points[0] = cp2;
									entity.Points = points;
									entity.SetStartGap(0, 0);
								}
							}
						}
						else if (nameOnly == "EndPoint")
						{
							Point v = points[points.Count - 1] - crossLine.E;
							Point v2 = crossLine.Vector;
							// Same side test as for the start, measured from crossLine's end
							// point.
							bool isRight = v2.IsLeftVectorXY(v);
							Point v3 = points[points.Count - 1];
							double addDistance = crossLine.Distance(v3);
							Point v4 = points[points.Count - 1];
							Point v5 = points[points.Count- 2];
							endGapLine = new Line(v5, v4);

							Point v6 = Point.Cross(Point.ZVector, d);
							Point addDir = v6.UnitVector();
							if (isRight ^ isParallelAddStart)
							{
								Point v7 = addDir * addDistance;
								viewPoint = viewPoint + v7;
							}
							else
							{
								Point v8 = addDir * addDistance;
								viewPoint = viewPoint - v8;
							}

							if (!isParallel)
							{
								isRevisePoint = true;
							}
							if (isRevisePoint)
							{
								Point v9 = viewPoint + d;
								Point v10 = points[points.Count - 2];
								Point cp2 = new Point();
								if (Line.GetCrossPointXY(points[points.Count - 1], v10, viewPoint, v9, ref cp2))
								{	// 作図終点から始点に直交する直線と下線の交点を取得
									Point v11 = points[points.Count - 1];
									cp2.Z = v11.Z;
									int idx = points.Count - 1;
									points[idx] = cp2;
									entity.Points = points;
									entity.SetEndGap(0, 0);
								}
							}
						}
						arg.Point = viewPoint;
					}
				}
				// Only a non-negative returned index is recorded in the mark revision data.
				int appendOrInsertPoint = entity.AddPoint(arg);
				if (0 <= appendOrInsertPoint)
				{	// Revisions用データも更新
					backupMarkPoints.AddPointRevision((short)appendOrInsertPoint);
				}
				// 配線に繋がる場合
				if (null != linkItem)
				{
					if (nameOnly == "StartPoint")
					{   // 始点側に点を追加した場合
						// true selects the start end of the wire for the link.
						appendOrInsert = entity.AddSymbolLinkageItem(true, linkItem.Entity, linkItem.Key, null);
					}
					else if (nameOnly == "EndPoint")
					{
						appendOrInsert = entity.AddSymbolLinkageItem(false, linkItem.Entity, linkItem.Key, null);
					}
					// 作図する配線の接続端点線レイヤIDと、シンボルの下矢印レイヤのレイヤIDは同じなので、接続相手も影響を受ける
					if (appendOrInsert)
					{
						base.ResetAloneEndOfUseLayerID(entity, linkItem.Entity);
						entity.AdjustmentPointByLinkedEntity(false);
					}
				}
				// 注記印を再作図
				entity.ArrangePoints(backupMarkPoints);
				// ガップ調整
				if (!isParallel)
				{	// 配線延長方向と端点方向が並行の場合はガップ調整する必要がない
					entity.ManualGapAdjustmentPoint(selectPoint.Viewport);
				}
				// シンボルに繋がっていたらガップ調整
				entity.AdjustmentPointByLinkedEntity(false);

				// After gap adjustment, the neighbouring point of the new segment is compared with
				// the wire's original end segment. If it is off that line, the opposite gap is set
				// to the negative of its current value.
				if (isRevisePoint)
				{	// ガップ調整した場合、特定条件でもう一方の座標もガップ調整する必要があるので対応
					points = entity.GetDisplayPoints(selectPoint.Viewport);
					if (nameOnly == "StartPoint")
					{
						Point v = points[1];
						double length = endGapLine.DistanceXY(v);
						if (!Calc.IsNearZero(length))
						{	// 最終の配線の下線から置いた配線の上線までが離れていたら、下線にガップ調整
							entity.SetEndGap(0, -(entity.GetEndGap(selectPoint.Viewport)));
						}
					}
					else if (nameOnly == "EndPoint")
					{
						Point v = points[points.Count - 2];
						double length = endGapLine.DistanceXY(v);
						if (!Calc.IsNearZero(length))
						{	// 最終の配線の上線から置いた配線の下線までが離れていたら、上線にガップ調整
							entity.SetStartGap(0, -(entity.GetStartGap(selectPoint.Viewport)));
						}
					}
				}
				// 注記印用座標データの更新
				entity.ReNewArticleMarkPoints(backupMarkPoints);
				// 標示符号を設定
				SetAutoCircuitNumber(entity);
				// リバーを更新
				if (nameOnly == "StartPoint")
				{
					ShowRubberOfCircuitNumber(true, selectPoint.Viewport, entity);
				}
				else if (nameOnly == "EndPoint")
				{
					ShowRubberOfCircuitNumber(false, selectPoint.Viewport, entity);
				}
			}

			// Hidden-line marks are refreshed in a second pass, only after every selected wire has
			// been edited.
			foreach (DbEntity entity2 in entities.Values)
			{
				ElectricWire w = entity2 as ElectricWire;
				if (null != w)
				{
					w.UpdateHiddenLineMarks();
				}
			}
			// Each wire with a link item overwrites this, so it holds the last wire's result.
			return appendOrInsert;
		}
		// シフトで交差する配線を判定して交差した配線のみにしどう
		private bool NarrowDownSelectEntity(SelectEntity selectEntity, bool isStart)
		{
			ElectricWire wire = (FindEntity(this.handleEntityID) as ElectricWire);
			if (null == wire)
			{
				return false;
			}
			// Falls back to the tracker's viewport; without either, narrowing and therefore
			// initialization fail.
			Viewport viewport = base.CurrentViewport;
			if (null == viewport)
			{
				viewport = selectEntity.TrackerParam.Viewport;
				if (null == viewport)
				{
					return false;
				}
			}
			// 作図する相手の配線がどの線に繋がっているか判定する
			Line s = wire.GetLine(viewport, 0);
			Point point = s.Vector;
			Line line2 = wire.GetLine(viewport, (wire.GetLineCount() - 1));
			Point vector2 = line2.Vector;
			// Keeps only wires whose first segment (or last, for EndPoint) is parallel to the
			// matching segment of the handle wire. i is stepped back after each removal so the
			// same position is checked again.
			for (int i = 0; i < selectEntity.Count; i++)
			{	// 交差する組み合わせでない配線は候補から排除する
				ElectricWire ew = (selectEntity[i].Entity as ElectricWire);
				if (null != ew)
				{
					if (isStart)
					{
						Line line3 = ew.GetLine(viewport, 0);
						Point v2 = line3.Vector;
						if (!Point.IsParallel(point, v2))
						{
							selectEntity.Remove(ew.ID);
							i--;
						}
					}
					else
					{
						Line v = ew.GetLine(viewport, (ew.GetLineCount() - 1));
						Point v2 = v.Vector;
						if (!Point.IsParallel(vector2, v2))
						{
							selectEntity.Remove(ew.ID);
							i--;
						}
					}
				}
			}
			return true;
		}

		// 標示符号作図用リバー作図
		private void ShowRubberOfCircuitNumber(bool start, Viewport viewport, ElectricWire entity)
		{
			if (null == entity)
			{
				return;
			}

			// A wire with fewer than two display points has no segment to label, so no rubber is
			// shown.
			if (entity.GetDisplayPoints(viewport).Count < 2)
			{
				return;
			}

			PointArray points = entity.GetDisplayPoints(viewport);

			Point startPoint = new Point();
			Point endPoint = new Point();
			if (start)
			{
				startPoint = points[0];
				endPoint = points[1];
			}
			else
			{
				startPoint = points[points.Count - 2];
				endPoint = points[points.Count - 1];
			}

			string boardName = entity.BoardName;
			string symbol = entity.CircuitNumberName;
			string numbering = entity.CircuitNumberSubScript;
			string numbering2ndDigit = entity.CircuitNumberSubScript2;
			string numbering3ndDigit = entity.CircuitNumberSubScript3;
			// Label text is the board name, a line break, the symbol, then the non-empty
			// subscripts in brackets joined by spaces. For example, board "P1", symbol "L" and
			// subscripts "1", "", "3" give "P1\r\nL[1 3]". Subscripts are added only when a symbol
			// exists.
			string numberingCommaString = "";
			if (!string.IsNullOrEmpty(boardName))
			{
				numberingCommaString = String.Concat(boardName);
			}
			if (!string.IsNullOrEmpty(symbol))
			{
				if (!string.IsNullOrEmpty(numberingCommaString))
				{
					numberingCommaString = String.Concat((numberingCommaString + "\r\n"));
				}
				numberingCommaString = String.Concat((numberingCommaString + symbol));
				int n = 0;
				if (!string.IsNullOrEmpty(numbering))
				{	// 「数字1ケタ分、数字2ケタ分、数字3ケタ分」を作成
					numberingCommaString = String.Concat((numberingCommaString + "[" + numbering));
					n = 1;
				}
				if (!string.IsNullOrEmpty(numbering2ndDigit))
				{
					if (0 < n)
					{	// 数字２ケタ目以降の設定で、数字１ケタ目が入力されている場合は、要素の繋ぎ文字をスペースにする
						numberingCommaString = String.Concat(numberingCommaString, (" " + numbering2ndDigit));
					}
					else
					{	// 数字１ケタ目が入力されていない場合は、先頭は「[」にする
						numberingCommaString = String.Concat(numberingCommaString, ("[" + numbering2ndDigit));
					}
					n++;
				}
				if (!string.IsNullOrEmpty(numbering3ndDigit))
				{	// 数字２ケタ目以降の設定で、数字１ケタ目が入力されている場合は、要素の繋ぎ文字をスペースにする
					if (0 < n)
					{
						numberingCommaString = String.Concat(numberingCommaString, (" " + numbering3ndDigit));
					}
					else
					{	// 数字１ケタ目が入力されていない場合は、先頭は「[」にする
						numberingCommaString = String.Concat(numberingCommaString, ("[" + numbering3ndDigit));
					}
					n++;
				}
				if (0 < n)
				{	// 数字要素が入力されている場合は終端は「]」にする
					numberingCommaString = String.Concat((numberingCommaString + "]"));
				}
			}
			// Earlier rubber is cleared so only one label remains; with several wires, the last
			// one processed is labelled.
			base.ClearRubberItem();
			RubberOfElectricTexts item = new RubberOfElectricTexts();
			item.AddTextItem(viewport.ID, numberingCommaString, startPoint, endPoint);
			base.AddRubberItem(item);
		}

		#endregion
	}
}
