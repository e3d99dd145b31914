/*
 * Runs an interactive drawing command that collects sound receiving points, outdoor units and wall
 * entities, then hands their geometry to an external calculation client. OnInitialize builds the
 * panels and the three selectors, and OnStart restores the previous selection from Settings. After
 * that, the point, entity and list-panel events keep the three lists, the selectors and the list
 * panel rows aligned by index. Starting the calculation runs GetOutdoorUnitPoint for each
 * receiving point and outdoor unit pair, writes the results to an XML file, records that folder in
 * a text file and launches the client process. OnEnd saves the lists back to Settings so the next
 * run can reload them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Xml;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Overrides the NorleTiaCommand lifecycle hooks. The three lists below are the command's
	/// working state, and their indices match the rows the list panel shows for the current mode.
	/// </summary>
	public class NorleTiaCalcNoise : NorleTiaCommand
	{
		/// <summary>
		/// Upper bound on stored receiving points. OnSelectChangedPoint rejects the eleventh pick
		/// with a message instead of adding it.
		/// </summary>
		private static int SoundReceivingPointLimit = 10;

		/// <summary>
		/// Holds the start and confirm buttons, which UpdateButtonEnabled always switches together.
		/// </summary>
		private NorleTiaCalcNoisePanel panel = null;

		/// <summary>
		/// Raises ModeChanged, which decides which selector is active and what the list panel
		/// shows.
		/// </summary>
		private NorleTiaCalcNoiseSelectPanel selectPanel = null;

		/// <summary>
		/// Its move, delete and edit events carry row indices, and these are applied directly to
		/// the list for the current mode.
		/// </summary>
		private NorleTiaCalcNoiseListPanel listPanel = null;

		/// <summary>
		/// Point picker for receiving points. It is cleared after each pick so the next click is
		/// handled as a new pick.
		/// </summary>
		private SelectPoint selectPoint = null;

		/// <summary>
		/// OnSelectChangedEntity compares this selector's count with outdoorUnits to find which
		/// units were added or removed.
		/// </summary>
		private SelectEntity outdoorUnitSelectEntity = null;

		/// <summary>
		/// Plays the same role as outdoorUnitSelectEntity, for entities accepted by IsWall.
		/// </summary>
		private SelectEntity wallSelectEntity = null;

		/// <summary>
		/// Receiving points in list order. Position i is labelled No.(i+1) both in the drawing and
		/// in the XML.
		/// </summary>
		private List<Point> soundReceivingPoints = null;

		/// <summary>
		/// Only FacilityEntity objects are ever added here, in the same order as the list panel
		/// rows.
		/// </summary>
		private List<FacilityEntity> outdoorUnits = null;

		/// <summary>
		/// Obstacles tested in GetOutdoorUnitPoint. An empty list is allowed and leaves X1, X2 and
		/// H2 at zero.
		/// </summary>
		private List<Entity> walls = null;

		public NorleTiaCalcNoise()
		{ }

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Without the add-in flag in Info the command refuses to start. Otherwise every panel,
			// selector and list is created here, before OnStart uses them.
			if (!Info.DorritorIndustriesAddin) {
				Message.Error("アドインの追加を行ってください。");
				return (false);
			}

			// Discards any selection passed in, so the command starts only from its own restored
			// state.
			selectEntity.Clear();

			panel = new NorleTiaCalcNoisePanel();
			panel.StartButtonClicked += new EventHandler(StartButtonClicked);
			panel.ConfirmButtonClicked += new EventHandler(ConfirmButtonClicked);

			selectPanel = new NorleTiaCalcNoiseSelectPanel();
			selectPanel.ModeChanged += new EventHandler(SelectModeChanged);

			listPanel = new NorleTiaCalcNoiseListPanel();
			listPanel.SearchDrawingButtonClicked += new EventHandler(SearchDrawingButtonClicked);
			listPanel.RowMoved += new EventHandler<NorleTiaCalcNoiseListPanel.RowMovedEventArgs>(ListRowMoved);
			listPanel.RowDeleted += new EventHandler<NorleTiaCalcNoiseListPanel.RowDeletedEventArgs>(ListRowDeleted);
			listPanel.PointEdited += new EventHandler<NorleTiaCalcNoiseListPanel.PointEditedEventArgs>(ListPointEdited);

			selectPoint = new SelectPoint();
			// The picker accepts single points only.
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Point;

			outdoorUnitSelectEntity = new SelectEntity();
			outdoorUnitSelectEntity.SelectMode = SelectEntity.SelectModeFlags.Point;
			// Both entity selectors allow external entities and range selection. Entities are
			// later tracked by their ExternalID and ID pair.
			outdoorUnitSelectEntity.EnabledSelectExternal = true;
			outdoorUnitSelectEntity.EnabledSelectRange = true;

			wallSelectEntity = new SelectEntity();
			wallSelectEntity.SelectMode = SelectEntity.SelectModeFlags.Point;
			wallSelectEntity.EnabledSelectExternal = true;
			wallSelectEntity.EnabledSelectRange = true;

			// The lists are created empty here and filled in OnStart, so no later handler sees
			// them as null.
			soundReceivingPoints = new List<Point>();
			outdoorUnits = new List<FacilityEntity>();
			walls = new List<Entity>();

			return (true);
		}

		public override void OnStart()
		{
			// Restores the saved lists before the panels are added and before UpdateRubber, so the
			// labels and the button state reflect the restored data from the start.
			LoadPreviousSelectEntities();

			AddPanel(panel);
			AddPanel(selectPanel);
			AddPanel(listPanel);

			UpdateRubber();
			UpdateButtonEnabled();
		}

		public override void OnEnd()
		{
			// Saves before the selectors are cleared. The lists themselves are left intact, so the
			// saved counts match what the user last had.
			SavePreviousSelectEntities();

			ClearRubberItem();

			selectPoint.Clear();
			outdoorUnitSelectEntity.Clear();
			wallSelectEntity.Clear();

			base.OnEnd();
		}

		public override void OnEnter()
		{
			// The Enter key takes the same path as the start button.
			StartCalcNoise();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is offered only with at least one receiving point and one outdoor unit, which
			// is the same rule as UpdateButtonEnabled. Walls are optional.
			status.Enabled = ((soundReceivingPoints.Count >= 1) && (outdoorUnits.Count >= 1));
		}

		public override void OnBack()
		{
			// Going back ends the command without running the calculation.
			CommandEnd();
		}

		public override void OnSelectChangedPoint()
		{
			// Notifications with no picked point are ignored.
			if (selectPoint.Count == 0) return;

			// With 10 points stored the pick is rejected. With 9 stored it becomes the tenth.
			if (soundReceivingPoints.Count < SoundReceivingPointLimit) {
				Point point = selectPoint[0].Point;
				// The picked point is rounded with Round(2) before it is stored, so the drawn,
				// listed and saved coordinates are the rounded ones.
				point.Round(2);

				AddSoundReceivingPoint(point);
			} else {
				MessageBox.Show(string.Format("受音点は最大{0}点までしか登録できません。", SoundReceivingPointLimit), Name);
			}

			// The picker is cleared in both branches so the next click is handled as a new pick.
			selectPoint.Clear();
		}

		public override void OnSelectChangedEntity()
		{
			// Diffs the active selector against the list it mirrors. Growth is assumed to be
			// appended at the end, and shrinkage is found by looking up each listed entity by
			// ExternalID and ID.
			if (SelectItem == outdoorUnitSelectEntity) {
				int count = outdoorUnits.Count;

				if (outdoorUnitSelectEntity.Count > count) {
					// 増えた分を抽出
					DbEntities addDbEntities = new DbEntities();
					// Example: outdoorUnits holds 3 and the selector now holds 5, so selector
					// entries 3 and 4 are passed to AddOutdoorUnits.
					for (int i = count; i < outdoorUnitSelectEntity.Count; i++) {
						addDbEntities.Add(outdoorUnitSelectEntity[i].Entity);
					}

					AddOutdoorUnits(addDbEntities);

				} else if (outdoorUnitSelectEntity.Count < count) {
					// 減った分を抽出
					DbEntities removeDbEntities = new DbEntities();
					// Collects every listed unit that is no longer in the selector.
					// RemoveOutdoorUnits then drops each one from the list and the panel at the
					// same index.
					for (int i = 0; i < outdoorUnits.Count; i++) {
						if (
							!outdoorUnitSelectEntity.ContainsEntity(
								outdoorUnits[i].ExternalID,
								outdoorUnits[i].ID
							)
						) {
							removeDbEntities.Add(outdoorUnits[i]);
						}
					}

					RemoveOutdoorUnits(removeDbEntities);
				}

			} else if (SelectItem == wallSelectEntity) {
				// Applies the same add-or-remove diff as for outdoor units, using walls and
				// wallSelectEntity.
				int count = walls.Count;

				if (wallSelectEntity.Count > count) {
					// 増えた分を抽出
					DbEntities addDbEntities = new DbEntities();
					for (int i = count; i < wallSelectEntity.Count; i++) {
						addDbEntities.Add(wallSelectEntity[i].Entity);
					}

					AddWalls(addDbEntities);

				} else if (wallSelectEntity.Count < count) {
					// 減った分を抽出
					DbEntities removeDbEntities = new DbEntities();
					for (int i = 0; i < walls.Count; i++) {
						if (
							!wallSelectEntity.ContainsEntity(
								walls[i].ExternalID,
								walls[i].ID
							)
						) {
							removeDbEntities.Add(walls[i]);
						}
					}

					RemoveWalls(removeDbEntities);
				}
			}
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Filters candidates while selecting: IsOutdoorUnit entities for the unit selector,
			// IsWall entities for the wall selector, and nothing when the point picker or no
			// selector is active.
			if (SelectItem == outdoorUnitSelectEntity) {
				return (IsOutdoorUnit(entity));

			} else if (SelectItem == wallSelectEntity) {
				return (IsWall(entity));
			}

			return (false);
		}

		#region Privateメソッド

		// 選択設定の保存
		private void SavePreviousSelectEntities()
		{
			// 受音点
			Settings.set_Int32("Cmd.Facility.NorleTiaCalcNoise.Point.Count", soundReceivingPoints.Count);
			// Each point is stored under its index after the count key, so loading reads keys 0 to
			// count-1 back in the same order.
			for (int i = 0; i < soundReceivingPoints.Count; i++) {
				Point point = soundReceivingPoints[i];
				Settings.set_Point(string.Format("Cmd.Facility.NorleTiaCalcNoise.Point.{0}", i), point);
			}

			// 室外機
			Settings.set_Int32("Cmd.Facility.NorleTiaCalcNoise.OutdoorUnit.Count", outdoorUnits.Count);
			for (int i = 0; i < outdoorUnits.Count; i++) {
				// Units and walls are saved as ExternalID and ID pairs, not as geometry, so
				// loading must resolve them in the current drawing through FindEntity.
				Settings.set_UInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.OutdoorUnit.{0}.ExternalID", i),
					outdoorUnits[i].ExternalID);

				Settings.set_UInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.OutdoorUnit.{0}.ID", i),
					outdoorUnits[i].ID);
			}

			// 防音壁
			Settings.set_Int32("Cmd.Facility.NorleTiaCalcNoise.Wall.Count", walls.Count);
			for (int i = 0; i < walls.Count; i++) {
				Settings.set_UInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.Wall.{0}.ExternalID", i),
					walls[i].ExternalID);
				Settings.set_UInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.Wall.{0}.ID", i),
					walls[i].ID);
			}
		}

		// 選択設定の読込み
		private void LoadPreviousSelectEntities()
		{
			// 初期化
			SelectItem = outdoorUnitSelectEntity;
			// Activates each selector in turn and ends with none active, so loading starts with no
			// selection mode set.
			SelectItem = wallSelectEntity;
			SelectItem = null;

			// 受音点
			int pointCount = Settings.GetInt32("Cmd.Facility.NorleTiaCalcNoise.Point.Count", 0);
			for (int i = 0; i < pointCount; i++) {
				// Saved points are added back without any check. A missing point key yields
				// Point.Empty.
				Point point = Settings.GetPoint(string.Format("Cmd.Facility.NorleTiaCalcNoise.Point.{0}", i), Point.Empty);
				soundReceivingPoints.Add(point);
			}

			// 室外機
			int outdoorUnitCount = Settings.GetInt32("Cmd.Facility.NorleTiaCalcNoise.OutdoorUnit.Count", 0);
			for (int i = 0; i < outdoorUnitCount; i++) {
				uint externalID = Settings.GetUInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.OutdoorUnit.{0}.ExternalID", i), 0);
				uint id = Settings.GetUInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.OutdoorUnit.{0}.ID", i), 0);

				// Units whose IDs no longer resolve, or that no longer pass IsOutdoorUnit, are
				// skipped and counted in the message at the end.
				DbEntity entity = FindEntity(externalID, id);
				if (
					entity == null ||
					!IsOutdoorUnit(entity)
				) continue;

				FacilityEntity outdoorUnit = entity as FacilityEntity;
				if (outdoorUnit == null) continue;

				// Each unit goes into the selector as a one-entity batch, at the same moment it
				// joins the list, so both keep the same order.
				DbEntities entities = new DbEntities(1);
				entities.Add(outdoorUnit);

				outdoorUnits.Add(outdoorUnit);
				outdoorUnitSelectEntity.Add(entities);
			}

			// 防音壁
			int wallCount = Settings.GetInt32("Cmd.Facility.NorleTiaCalcNoise.Wall.Count", 0);
			for (int i = 0; i < wallCount; i++) {
				uint externalID = Settings.GetUInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.Wall.{0}.ExternalID", i), 0);
				uint id = Settings.GetUInt32(string.Format("Cmd.Facility.NorleTiaCalcNoise.Wall.{0}.ID", i), 0);

				DbEntity entity = FindEntity(externalID, id);
				if (
					entity == null ||
					!IsWall(entity)
				) continue;

				// Walls follow the same resolve, check and register steps as the outdoor units.
				ValleLia.Entities.Entity wall = entity as ValleLia.Entities.Entity;
				if (wall == null) continue;

				DbEntities entities = new DbEntities(1);
				entities.Add(wall);

				walls.Add(wall);
				wallSelectEntity.Add(entities);
			}

			// 選択できないものがあった場合は、メッセージを表示
			if (outdoorUnits.Count < outdoorUnitCount) {
				int count = outdoorUnitCount - outdoorUnits.Count;
				Message.Information(string.Format("{0}点の室外機が見つからなかったため選択を解除しました。", count));
			}

			if (walls.Count < wallCount) {
				int count = wallCount - walls.Count;
				Message.Information(string.Format("{0}点の防音壁が見つからなかったため選択を解除しました。", count));
			}
		}
		#endregion

		#region フォームから呼ばれるメソッド

		private void AddSoundReceivingPoint(Point point)
		{
			// Appends to the list and the list panel together so the row index equals the list
			// index, then refreshes the labels and the buttons.
			soundReceivingPoints.Add(point);
			listPanel.AddSoundReceivingPoint(point);

			UpdateRubber();

			UpdateButtonEnabled();
		}

		private void AddOutdoorUnits(DbEntities dbEntities)
		{
			// 室外機追加
			foreach (DbEntity entity in dbEntities) {
				// Items that are not FacilityEntity are skipped. The selector already holds these
				// entities, so only the list and the panel are updated.
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null) continue;

				outdoorUnits.Add(facilityEntity);
				listPanel.AddOutdoorUnit(facilityEntity);
			}

			UpdateButtonEnabled();
		}

		private void RemoveOutdoorUnits(DbEntities dbEntities)
		{
			// 室外機削除
			foreach (DbEntity entity in dbEntities) {
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null) continue;

				// Finds the unit's list index and removes that same index from the panel, relying
				// on the rows matching list order. Units not in the list are ignored.
				int index = outdoorUnits.IndexOf(facilityEntity);
				if (index < 0) continue;

				outdoorUnits.RemoveAt(index);
				listPanel.RemoveAt(index);
			}

			UpdateButtonEnabled();
		}

		private void AddWalls(DbEntities dbEntities)
		{
			// 防音壁追加
			foreach (DbEntity entity in dbEntities) {
				ValleLia.Entities.Entity wall = entity as ValleLia.Entities.Entity;
				// Walls do not affect the start button, so no UpdateButtonEnabled call follows
				// here or in RemoveWalls.
				if (wall == null) continue;

				walls.Add(wall);
				listPanel.AddWall(wall);
			}
		}

		private void RemoveWalls(DbEntities dbEntities)
		{
			// 防音壁削除
			foreach (DbEntity entity in dbEntities) {
				ValleLia.Entities.Entity wall = entity as ValleLia.Entities.Entity;
				if (wall == null) continue;

				// Finds the wall's list index and removes that same index from the panel. Walls
				// not in the list are ignored.
				int index = walls.IndexOf(wall);
				if (index < 0) continue;

				walls.RemoveAt(index);
				listPanel.RemoveAt(index);
			}
		}

		private void AddOutdoorUnitsFromDrawing()
		{
			DbEntities dbEntities = new DbEntities();

			// Scans every entity in the drawing database and keeps outdoor units that are not
			// listed yet. The Contains check prevents duplicates when the search runs more than
			// once.
			foreach (DbEntity entity in Database.Entities) {
				if (!IsOutdoorUnit(entity)) continue;

				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null) continue;

				if (outdoorUnits.Contains(facilityEntity)) continue;

				// 室外機追加
				outdoorUnits.Add(facilityEntity);
				listPanel.AddOutdoorUnit(facilityEntity);
				dbEntities.Add(facilityEntity);
			}

			// Newly found units are added to the selector in one batch after the loop, so the
			// selector holds the same entities as the list.
			outdoorUnitSelectEntity.Add(dbEntities);

			UpdateButtonEnabled();
		}

		private void ShowListDialog()
		{
			NorleTiaCalcNoiseListDialog dialog = new NorleTiaCalcNoiseListDialog();

			// Fills the dialog with the same GetOutdoorUnitPoint results that CreateXml sends: one
			// group per receiving point with one entry per unit. Y and Q are not shown.
			for (int i = 0; i < soundReceivingPoints.Count; i++) {
				Point soundReceivingPoint = soundReceivingPoints[i];

				dialog.AddSoundReceivingPoint(soundReceivingPoint);

				foreach (var outdoorUnit in outdoorUnits) {
					OutdoorUnitPoint outdoorUnitPoint = GetOutdoorUnitPoint(soundReceivingPoint, outdoorUnit);

					dialog.AddOutdoorUnit(
						i,
						outdoorUnit,
						outdoorUnitPoint.X1,
						outdoorUnitPoint.X2,
						outdoorUnitPoint.X3,
						outdoorUnitPoint.H1,
						outdoorUnitPoint.H2,
						outdoorUnitPoint.H3
					);
				}
			}

			Application.ModalDialog.Show(dialog, "Cmd.Facility.NorleTiaCalcNoiseListDialog.Size");
		}

		#endregion

		#region 音響計算関連のメソッド

		// 音響計算開始
		private void StartCalcNoise()
		{
			// When ShowCalculateDialog returns true, the sent message is shown and the command
			// ends. CalcNoise is passed in to do the export and launch.
			if (ShowCalculateDialog(CalcNoise)) {
				MessageBox.Show("DK-BIMに計算データを送信しました。", Name);
				CommandEnd();
			}
		}

		// 音響計算
		private bool CalcNoise(string buildingName, string calculationConditionName)
		{
			// 一時ディレクトリのパスを取得
			string path = GetTemporaryDirectoryPath();

			// DK-BIMクライアントを呼び出し
			return (CallNorleTiaClient(buildingName, calculationConditionName, path));
		}

		private bool CallNorleTiaClient(string buildingName, string calculationConditionName, string path)
		{
			// Fixed folder under the system temp directory that receives the text file. It is
			// separate from path, which holds the XML.
			string tempPath = Path.Combine(Path.GetTempPath(), "ThermalLoadCalculator", "Rebro", "Noise");

			try {
				#region XMLファイル出力

				// 受音点情報のXMLファイルを一時ディレクトリに出力
				if (!Directory.Exists(path)) {
					Directory.CreateDirectory(path);
				}

				// The XML also records path itself in its RebroTempDir element.
				XmlDocument document = CreateXml(buildingName, calculationConditionName, path);
				document.Save(Path.Combine(path, "NoiseCalculation.xml"));

				#endregion

				#region ファイル作成

				// 出力先の設定
				if (!Directory.Exists(tempPath)) {
					Directory.CreateDirectory(tempPath);
				}

				string filePath = Path.Combine(tempPath, "RebroOut.txt");

				// The text file contains only the XML folder path in UTF-8 and overwrites any
				// earlier file of the same name.
				File.WriteAllText(filePath, path, System.Text.Encoding.UTF8);

				#endregion

				#region 音響計算実行

				// クライアントソフトの指定
				ProcessStartInfo pi = new ProcessStartInfo();
				// The executable is resolved under NorleTiaInstallPath.
				pi.FileName = Path.Combine(NorleTiaInstallPath, "ThermalLoadCalculator.exe");

				// 引数の指定
				pi.Arguments = string.Format("-e \"{0}\" -p \"{1}\" -t noise", EscapeArgument(User), EscapeArgument(Password));

				// クライアントソフトを起動
				pi.UseShellExecute = false;
				// No shell and no window. The process is started but not waited on, so success
				// here only means it was launched.
				pi.CreateNoWindow = true;

				Process proc = Process.Start(pi);

				#endregion
			} catch (Exception e) {
				// Any exception from folder creation, saving or launching shows its message,
				// deletes the XML folder and returns false.
				MessageBox.ShowError(string.Format("DK-BIMクライアントの呼び出しでエラーが発生しました。({0})", e.Message), Name);

				// 一時ファイルを削除
				DeleteDirectory(path);

				return false;
			}

			return true;
		}

		// 引用符で囲む引数のエスケープ
		private static string EscapeArgument(string value)
		{
			// Null or empty input is returned unchanged. Inside the caller's quotes that yields an
			// empty argument.
			if (string.IsNullOrEmpty(value)) return value;

			StringBuilder builder = new StringBuilder();
			// Counts the pending run of backslashes. Its encoding depends on whether a quote
			// follows, so it is written only once the next character is known.
			int backslashes = 0;

			foreach (char c in value) {
				if (c == '\\') {
					backslashes++;
				} else if (c == '"') {
					// Before a quote, the run is doubled and one more backslash escapes the quote.
					// Example: a\"b becomes a\\\"b, which parses back to a\"b.
					builder.Append('\\', backslashes * 2 + 1);
					builder.Append(c);
					backslashes = 0;
				} else {
					// Backslashes not followed by a quote are literal and copied as they are.
					builder.Append('\\', backslashes);
					builder.Append(c);
					backslashes = 0;
				}
			}

			// A trailing run is doubled so it cannot escape the closing quote the caller adds.
			// Example: abc\ becomes abc\\.
			builder.Append('\\', backslashes * 2);

			return builder.ToString();
		}

		// 受音点より見た室外機の位置のX、Yの計算
		private OutdoorUnitPoint GetOutdoorUnitPoint(Point soundReceivingPoint, FacilityEntity outdoorUnit)
		{
			// 室外機の外形の平面から受音点に最も近いクロスポイントを求める
			Point p = Point.Empty;

			// Picks, among the six faces of the unit's bounding box, the point nearest the
			// receiving point. That point is the crossing along the face normal, or the projection
			// when there is no crossing, lifted to the box top.
			Box box = outdoorUnit.GetBoundingBox();

			double minCenterDistance = 0.0;
			// The first face always seeds the minimum. Later faces replace it only when strictly
			// closer, so a tie keeps the lower face index.
			for (int i = 0; i < 6; i++) {
				// 平面を取得
				Rectangle plane = box.get_Plane(i);

				// 平面の法線方向とのクロスポイントを求める
				Point result = Point.Empty;
				if (!plane.GetCrossPoint(soundReceivingPoint, plane.Normal, ref result)) {
					// クロス点が見つからない場合は、平面に投影する
					result = plane.Project(soundReceivingPoint);
				}

				// クロスポイントの高さを天端に合わせる
				result.Z = box.UpperHeight;

				// 2点間距離計算
				double distance = soundReceivingPoint.Distance(result);
				if (
					(i == 0) ||
					(distance < minCenterDistance)
				) {
					p = result;
					minCenterDistance = distance;
				}
			}

			// 受音点からクロスポイントへの方向ベクトル
			Point vector = (p - soundReceivingPoint);
			// cVector orders the wall crossings from the receiving point's side. The horizontal
			// length of vector becomes X3.
			Point cVector = vector.UnitVector();

			#region クロスポイントの検索

			// 受音点から防音壁までの近い方の水平距離
			double resultY1 = 0.0;
			// 防音壁の厚さ方向の水平距離
			double resultY2 = 0.0;

			// 防音壁の見えない高さの最大値
			double vectorMaxHeight = 0.0;

			// クロス点があるかをチェック
			bool isHit = false;

			// Tests each wall against the horizontal path from the receiving point to p. The wall
			// with the greatest blocking height supplies X1, X2 and H2.
			foreach (var wall in walls) {

				Box wallBox = wall.GetBoundingBox();

				// 受音点とクロスポイントを結ぶ線が壁の平面の辺と交わるかをチェック
				bool isCross = false;
				// A wall counts only if the XY path crosses an edge of one of its box faces, with
				// the crossing inside both the edge and the path. The outer loop stops at the
				// first such crossing.
				for (int key = 0; key < 6 && !isCross; key++) {
					// 箱の平面を取得
					Rectangle plane = wallBox.get_Plane(key);

					for (int i = 0; i < 4; i++)
					{
						Line line = plane.get_EdgeLine(i);
						Point planeEdgeCrossPoint = Point.Empty;
						if (
							Line.GetCrossPointXY(line.S, line.E, soundReceivingPoint, p, ref planeEdgeCrossPoint) &&
							Line.IsOnLineXY(line.S, line.E, planeEdgeCrossPoint) &&
							Line.IsOnLineXY(soundReceivingPoint, p, planeEdgeCrossPoint)
						) {
							isCross = true;
							break;
						}
					}
				}
				if (!isCross) continue;

				// 壁の投影平面を取得
				Point planeNormal = Point.ZVector;
				// Rectangle of the wall box taken with the Z axis as its normal. Its four edges
				// give the points where the path enters and leaves the wall.
				Rectangle resultPlane = wallBox.GetRectangle(planeNormal);

				// 投影平面の辺と受音点とクロスポイントを
				// 結ぶ線のクロスポイントを取得（複数）
				PointArray crossPoints = new PointArray();
				// Each crossing found in XY is turned into a point on the edge through the
				// interpolation parameter, so its Z comes from the edge and not from the path.
				for (int i = 0; i < 4; i++) {
					Line line = resultPlane.get_EdgeLine(i);
					Point wallcrossPoint = Point.Empty;

					// 受音点とクロスポイントで作成する線が交わるかをチェック
					if (
						Line.GetCrossPointXY(line.S, line.E, soundReceivingPoint, p, ref wallcrossPoint) &&
						Line.IsOnLineXY(line.S, line.E, wallcrossPoint) &&
						Line.IsOnLineXY(soundReceivingPoint, p, wallcrossPoint)
					) {
						// 交点を求めて、Pointに保持
						double wallcp = line.GetProjectInterpolaterXY(wallcrossPoint);
						Point cPoint = line.Lerp(wallcp);
						crossPoints.Add(cPoint);
					}
				}

				// 交点の格納がない場合は検索しない
				if (crossPoints.Count == 0) continue;

				// 方向ベクトルに沿ってソート
				crossPoints.Sort(cVector);

				// After the sort, the first crossing is nearest the receiving point and the last
				// is nearest the unit. With a single crossing both are the same point.
				Point result1 = crossPoints[0];
				Point result2 = crossPoints[crossPoints.Count - 1];

				// 受音点側の交点が受音点の高さ以下かをチェック
				bool matchHeight1 = ((result1.Z - soundReceivingPoint.Z) <= 0.001);

				// 室外機側の交点がクロスポイントの高さ以下かをチェック
				bool matchHeight2 = ((result2.Z - p.Z) <= 0.001);

				// どちらも高さ以下の場合は対象外
				if (matchHeight1 && matchHeight2) continue;

				// If either crossing is within 0.001 of its end's height, the taller crossing Z is
				// used. Otherwise the height is taken from crossing line receiver→result1 with
				// line p→result2, falling back to the taller Z. Example: receiver Z 1.5, p.Z 2.0,
				// crossings at 1.2 and 2.5 give height 2.5.
				double height = 0.0;
				if (
					matchHeight1 ||
					matchHeight2
				) {
					height = System.Math.Max(result1.Z, result2.Z);
				} else {
					// 受音点とクロスポイントを結ぶ線と交点を結ぶ線のクロスポイントを取得
					Line cLine = new Line();
					if (Line.GetCrossPoint(soundReceivingPoint, result1, p, result2, ref cLine)) {
						height = cLine.Middle.Z;
					} else {
						height = System.Math.Max(result1.Z, result2.Z);
					}
				}

				// これまでの高さより高い場合のみ格納
				if (!isHit || (height > vectorMaxHeight)) {

					// Only a wall higher than every earlier hit replaces the results. The first
					// hit is always taken.
					bool isSet = false;

					// Tries the box's face pairs 0/1, then 3/5, then 2/4. A pair is skipped when
					// the rectangle normal is parallel to its axis or the path is perpendicular to
					// it, and it is used only if both projections lie on the path.
					if (
						!resultPlane.Normal.IsParallel(wallBox.Normal) &&
						!cVector.IsVertical(wallBox.Normal)
					) {
						Point y1p0 = wallBox.get_PlaneNormal(0);
						Point y1Plane0 = Plane.Project(
							wallBox.get_PlaneCenter(0),
							y1p0,
							soundReceivingPoint,
							cVector
						);

						Point y1p1 = wallBox.get_PlaneNormal(1);
						Point y1Plane1 = Plane.Project(
							wallBox.get_PlaneCenter(1),
							y1p1,
							soundReceivingPoint,
							cVector
						);

						bool match0 = Line.IsOnLine(soundReceivingPoint, p, y1Plane0);
						bool match1 = Line.IsOnLine(soundReceivingPoint, p, y1Plane1);

						// X1 is the horizontal distance to the nearer face, and X2 the horizontal
						// distance between the two faces along the path. Example: faces met at 3.0
						// and 3.2 give X1 3.0 and X2 0.2.
						if (match0 && match1) {
							// 受音点からの水平距離の短い方を採用
							resultY1 = System.Math.Min(
								y1Plane0.DistanceXY(soundReceivingPoint),
								y1Plane1.DistanceXY(soundReceivingPoint)
							);

							// 2平面間の水平距離
							resultY2 = y1Plane0.DistanceXY(y1Plane1);

							isSet = true;
						}
					}

					if (
						!isSet &&
						!resultPlane.Normal.IsParallel(wallBox.Vector) &&
						!cVector.IsVertical(wallBox.Vector)
					){
						Point x2p0 = wallBox.get_PlaneNormal(3);
						Point x2Plane0 = Plane.Project(
							wallBox.get_PlaneCenter(3),
							x2p0,
							soundReceivingPoint,
							cVector
						);

						Point x2p1 = wallBox.get_PlaneNormal(5);
						Point x2Plane1 = Plane.Project(
							wallBox.get_PlaneCenter(5),
							x2p1,
							soundReceivingPoint,
							cVector
						);

						bool match0 = Line.IsOnLine(soundReceivingPoint, p, x2Plane0);
						bool match1 = Line.IsOnLine(soundReceivingPoint, p, x2Plane1);

						if (match0 && match1) {
							// 受音点からの水平距離の短い方を採用
							resultY1 = System.Math.Min(
								x2Plane0.DistanceXY(soundReceivingPoint),
								x2Plane1.DistanceXY(soundReceivingPoint)
							);

							// 2平面間の水平距離
							resultY2 = x2Plane0.DistanceXY(x2Plane1);

							isSet = true;
						}
					}

					// When no pair fits, continue drops this wall and leaves the earlier height
					// and distances in place.
					if (!isSet) {
						if (resultPlane.Normal.IsParallel(wallBox.YVector)) continue;
						if (cVector.IsVertical(wallBox.YVector)) continue;

						Point y2p0 = wallBox.get_PlaneNormal(2);
						Point y2Plane0 = Plane.Project(
							wallBox.get_PlaneCenter(2),
							y2p0,
							soundReceivingPoint,
							cVector
						);

						Point y2p1 = wallBox.get_PlaneNormal(4);
						Point y2Plane1 = Plane.Project(
							wallBox.get_PlaneCenter(4),
							y2p1,
							soundReceivingPoint,
							cVector
						);

						bool match2_0 = Line.IsOnLine(soundReceivingPoint, p, y2Plane0);
						bool match2_1 = Line.IsOnLine(soundReceivingPoint, p, y2Plane1);

						if (!match2_0 || !match2_1) continue;

						// 受音点からの水平距離の短い方を採用
						resultY1 = System.Math.Min(
							y2Plane0.DistanceXY(soundReceivingPoint),
							y2Plane1.DistanceXY(soundReceivingPoint)
						);

						// 2平面間の水平距離
						resultY2 = y2Plane0.DistanceXY(y2Plane1);
					}

					// 高さの格納
					vectorMaxHeight = height;

					// クロスポイントを見つけた
					isHit = true;
				}
			}

			#endregion

			int floorCount = FloorHeightSetting.FloorCount - 1; // 最上階インデックス
			// The unit counts as top floor when its base floor name equals the name at the last
			// floor index. For example, with 5 floors, index 4 is compared.
			bool isBelongUpperFloor = (outdoorUnit.BaseFloorName == FloorHeightSetting.get_FloorName(floorCount));

			// 値格納
			OutdoorUnitPoint point = new OutdoorUnitPoint();
			// Y is always 0. The X values are horizontal distances and the H values are heights,
			// all rounded to three decimals. With no wall hit, X1, X2 and H2 stay 0.
			point.Y = 0.0;
			point.X1 = Calc.Round(resultY1, 3);
			point.X2 = Calc.Round(resultY2, 3);
			point.X3 = Calc.Round(vector.LengthXY(), 3);
			point.H1 = Calc.Round(soundReceivingPoint.Z, 3);
			point.H2 = Calc.Round(vectorMaxHeight, 3);
			point.H3 = Calc.Round(p.Z, 3);

			// 最上階かどうかで値を設定
			point.Q = isBelongUpperFloor ? 4 : 8;

			// Q was set to 4 for a top-floor unit and to 8 for any other.
			return (point);
		}

		// 受音点情報作成XML
		private XmlDocument CreateXml(string buildingName, string calculationConditionName, string path)
		{
			// Builds a NoiseInfo root holding a LinkageInfo block with the two names and the
			// folder path. It also holds a SoundRecvPoints block with one SoundRecvPoint per
			// receiving point, each giving its coordinates and one OutdoorUnitPoint per unit.
			XmlDocument xmlDocument = new XmlDocument();

			// 宣言作成
			XmlDeclaration xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
			xmlDocument.AppendChild(xmldecl);

			#region 連係情報

			// ノード作成
			XmlElement noiseInfoElement = xmlDocument.CreateElement("NoiseInfo");
			xmlDocument.AppendChild(noiseInfoElement);

			XmlElement linkageInfoElement = xmlDocument.CreateElement("LinkageInfo");
			noiseInfoElement.AppendChild(linkageInfoElement);

			// 接続するDK-BIM機器構成表の名称
			XmlElement norleTiaBuildingNameElement = xmlDocument.CreateElement("NorleTiaBuildingName");
			norleTiaBuildingNameElement.InnerText = buildingName;
			linkageInfoElement.AppendChild(norleTiaBuildingNameElement);

			// 対象計算事項の名称
			XmlElement norleTiaCalcNameElement = xmlDocument.CreateElement("NorleTiaCalcName");
			norleTiaCalcNameElement.InnerText = calculationConditionName;
			linkageInfoElement.AppendChild(norleTiaCalcNameElement);

			// レブロ情報出力先のフォルダパス
			XmlElement rebroTempDirElement = xmlDocument.CreateElement("RebroTempDir");
			rebroTempDirElement.InnerText = path;
			linkageInfoElement.AppendChild(rebroTempDirElement);

			#endregion

			// 受音点群格納
			XmlElement soundRecvPointsElement = xmlDocument.CreateElement("SoundRecvPoints");
			noiseInfoElement.AppendChild(soundRecvPointsElement);

			// 受音点格納
			for (int i = 0; i < soundReceivingPoints.Count; i++) {
				// GetOutdoorUnitPoint runs once per point and unit pair. For example, 2 points and
				// 3 units produce 6 OutdoorUnitPoint elements.
				Point soundReceivingPoint = soundReceivingPoints[i];

				// 受音点情報
				XmlElement soundRecvPointElement = xmlDocument.CreateElement("SoundRecvPoint");
				soundRecvPointsElement.AppendChild(soundRecvPointElement);

				XmlElement nameElement = xmlDocument.CreateElement("Name");
				// Names follow list order and match the No. labels drawn by UpdateRubber.
				nameElement.InnerText = String.Format("No.{0}", i + 1);
				soundRecvPointElement.AppendChild(nameElement);

				// 受音点座標
				XmlElement coordinatesElement = xmlDocument.CreateElement("Coordinates");
				soundRecvPointElement.AppendChild(coordinatesElement);

				XmlElement xElement = xmlDocument.CreateElement("X");
				// Coordinates and the geometry values below are written with three decimals
				// through the "0.000" format.
				xElement.InnerText = soundReceivingPoint.X.ToString("0.000");
				coordinatesElement.AppendChild(xElement);

				XmlElement yElement = xmlDocument.CreateElement("Y");
				yElement.InnerText = soundReceivingPoint.Y.ToString("0.000");
				coordinatesElement.AppendChild(yElement);

				XmlElement zElement = xmlDocument.CreateElement("Z");
				zElement.InnerText = soundReceivingPoint.Z.ToString("0.000");
				coordinatesElement.AppendChild(zElement);

				// 室外機格納
				foreach (var entity in outdoorUnits) {
					FacilityEntity outdoorUnit = entity as FacilityEntity;
					// For listed units the cast always succeeds, since only FacilityEntity objects
					// are added to outdoorUnits.
					if (outdoorUnit == null) continue;

					// 室外機の座標を取得
					OutdoorUnitPoint outdoorUnitPoint = GetOutdoorUnitPoint(soundReceivingPoint, outdoorUnit);

					// 室外機情報
					XmlElement outdoorUnitPointElement = xmlDocument.CreateElement("OutdoorUnitPoint");
					soundRecvPointElement.AppendChild(outdoorUnitPointElement);

					XmlElement dfElement = xmlDocument.CreateElement("DeviceNumber");
					dfElement.InnerText = outdoorUnit.PartsCode;
					outdoorUnitPointElement.AppendChild(dfElement);

					XmlElement noElement = xmlDocument.CreateElement("PartNumber");
					// PartNumber is read from the unit's 型番 parameter.
					noElement.InnerText = outdoorUnit.GetParameter("型番");
					outdoorUnitPointElement.AppendChild(noElement);

					XmlElement yElement2 = xmlDocument.CreateElement("Y");
					yElement2.InnerText = outdoorUnitPoint.Y.ToString("0.000");
					outdoorUnitPointElement.AppendChild(yElement2);

					XmlElement xrElement = xmlDocument.CreateElement("X1");
					xrElement.InnerText = outdoorUnitPoint.X1.ToString("0.000");
					outdoorUnitPointElement.AppendChild(xrElement);

					XmlElement xdElement = xmlDocument.CreateElement("X2");
					xdElement.InnerText = outdoorUnitPoint.X2.ToString("0.000");
					outdoorUnitPointElement.AppendChild(xdElement);

					XmlElement xlElement = xmlDocument.CreateElement("X3");
					xlElement.InnerText = outdoorUnitPoint.X3.ToString("0.000");
					outdoorUnitPointElement.AppendChild(xlElement);

					XmlElement zrElement = xmlDocument.CreateElement("H1");
					zrElement.InnerText = outdoorUnitPoint.H1.ToString("0.000");
					outdoorUnitPointElement.AppendChild(zrElement);

					XmlElement zdElement = xmlDocument.CreateElement("H2");
					zdElement.InnerText = outdoorUnitPoint.H2.ToString("0.000");
					outdoorUnitPointElement.AppendChild(zdElement);

					XmlElement zlElement = xmlDocument.CreateElement("H3");
					zlElement.InnerText = outdoorUnitPoint.H3.ToString("0.000");
					outdoorUnitPointElement.AppendChild(zlElement);

					XmlElement qrElement = xmlDocument.CreateElement("Q");
					qrElement.InnerText = outdoorUnitPoint.Q.ToString();
					outdoorUnitPointElement.AppendChild(qrElement);

					XmlElement floorElement = xmlDocument.CreateElement("Floor");
					// Floor carries the same base floor name that decided Q.
					floorElement.InnerText = outdoorUnit.BaseFloorName;
					outdoorUnitPointElement.AppendChild(floorElement);

				}
			}

			return (xmlDocument);
		}

		#endregion

		#region 図面情報

		// 図面更新
		private void UpdateRubber()
		{
			// Rebuilds the labels from scratch: old rubber items are cleared, each viewport gets a
			// No.n text at every receiving point, and the view is invalidated.
			ClearRubberItem();

			RubberOfElectricTexts rubberElectricTexts = new RubberOfElectricTexts();

			foreach (Viewport viewport in Viewports.Values) {
				for (int i = 0; i < soundReceivingPoints.Count; i++) {
					Point p1 = soundReceivingPoints[i];
					// Both points passed to AddTextItem are the receiving point itself.
					Point p2 = soundReceivingPoints[i];
					int num = i + 1;

					rubberElectricTexts.AddTextItem(viewport.ID, string.Format("No.{0}", num), p2, p1);
				}
			}

			AddRubberItem(rubberElectricTexts);
			Invalidate();
		}

		#endregion

		#region ボタン
		private void UpdateButtonEnabled()
		{
			// Start and confirm share one rule: at least one receiving point and one outdoor unit.
			// Walls do not count.
			bool enabled = ((soundReceivingPoints.Count >= 1) && (outdoorUnits.Count >= 1));

			panel.StartButtonEnabled = enabled;
			panel.ConfirmButtonEnabled = enabled;
		}

		private void StartButtonClicked(object sender, EventArgs e)
		{
			StartCalcNoise();
		}

		private void ConfirmButtonClicked(object sender, EventArgs e)
		{
			// Shows the computed values without sending anything or ending the command.
			ShowListDialog();
		}
		#endregion

		#region コントロール
		private void SelectModeChanged(object sender, EventArgs e)
		{
			// Switches the active selector, the prompt and the list panel mode together, then adds
			// that list's items to the panel so its rows line up with list indices.
			if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.SoundReceivingPoint) {
				// 受音点選択
				SelectItem = selectPoint;
				OperationMessage = "受音点を指定してください";
				listPanel.Mode = NorleTiaCalcNoiseListPanel.DisplayMode.SoundReceivingPoint;

				foreach (var point in soundReceivingPoints) {
					listPanel.AddSoundReceivingPoint(point);
				}

			} else if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.OutdoorUnit) {
				// 室外機選択
				SelectItem = outdoorUnitSelectEntity;
				OperationMessage = "室外機を選択してください";
				listPanel.Mode = NorleTiaCalcNoiseListPanel.DisplayMode.OutdoorUnit;

				foreach (var outdoorUnit in outdoorUnits) {
					listPanel.AddOutdoorUnit(outdoorUnit);
				}

			} else if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.Wall) {
				// 防音壁選択
				SelectItem = wallSelectEntity;
				OperationMessage = "防音壁を選択してください";
				listPanel.Mode = NorleTiaCalcNoiseListPanel.DisplayMode.Wall;

				foreach (var wall in walls) {
					listPanel.AddWall(wall);
				}

			} else {
				// 何もしない
				SelectItem = null;
				OperationMessage = null;
				listPanel.Mode = NorleTiaCalcNoiseListPanel.DisplayMode.None;
			}
		}

		private void SearchDrawingButtonClicked(object sender, EventArgs e)
		{
			// Adds every outdoor unit in the drawing that is not listed yet.
			AddOutdoorUnitsFromDrawing();
		}

		private void ListRowMoved(object sender, NorleTiaCalcNoiseListPanel.RowMovedEventArgs e)
		{
			// Applies the panel's row move to the list for the current mode by removing at
			// OldIndex and inserting at NewIndex. Example: moving 0 to 2 in [A,B,C] gives [B,C,A].
			// Only receiving points redraw, since their labels are numbered by position.
			if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.SoundReceivingPoint) {
				Point point = soundReceivingPoints[e.OldIndex];

				soundReceivingPoints.RemoveAt(e.OldIndex);
				soundReceivingPoints.Insert(e.NewIndex, point);

				UpdateRubber();

			} else if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.OutdoorUnit) {
				FacilityEntity facilityEntity = outdoorUnits[e.OldIndex];

				outdoorUnits.RemoveAt(e.OldIndex);
				outdoorUnits.Insert(e.NewIndex, facilityEntity);

			} else if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.Wall) {
				Entity entity = walls[e.OldIndex];

				walls.RemoveAt(e.OldIndex);
				walls.Insert(e.NewIndex, entity);
			}
		}

		private void ListRowDeleted(object sender, NorleTiaCalcNoiseListPanel.RowDeletedEventArgs e)
		{
			// Deletes the item at the row's index from the list for the current mode. Units and
			// walls are also removed from their selector by ExternalID and ID, so the selector and
			// the list keep holding the same entities.
			if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.SoundReceivingPoint) {
				// 受音点
				soundReceivingPoints.RemoveAt(e.Index);

				UpdateRubber();

				UpdateButtonEnabled();

			} else if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.OutdoorUnit) {
				// 室外機
				FacilityEntity outdoorUnit = outdoorUnits[e.Index];

				outdoorUnitSelectEntity.Remove(outdoorUnit.ExternalID, outdoorUnit.ID);

				outdoorUnits.RemoveAt(e.Index);

				UpdateButtonEnabled();

			} else if (selectPanel.Mode == NorleTiaCalcNoiseSelectPanel.SelectMode.Wall) {
				// 防音壁
				Entity wall = walls[e.Index];

				wallSelectEntity.Remove(wall.ExternalID, wall.ID);

				walls.RemoveAt(e.Index);
			}
		}

		private void ListPointEdited(object sender, NorleTiaCalcNoiseListPanel.PointEditedEventArgs e)
		{
			// Replaces the point at the row index in place, so its No. label keeps its number and
			// is redrawn at the edited coordinates.
			Point point = e.Point;

			// 対象の受音点を差し替える
			soundReceivingPoints[e.Index] = point;

			UpdateRubber();
		}
		#endregion

		#region OutdoorUnitPointクラス
		// OutdoorUnitPointクラス
		private class OutdoorUnitPoint
		{
			#region Publicプロパティ
			/// <summary>
			/// Plain holder for one unit's values as seen from one receiving point. Every field
			/// starts at 0, and GetOutdoorUnitPoint sets all of them.
			/// </summary>
			public double Y
			{
				get { return (m_Y); }
				set { m_Y = value; }
			}

			public double X1
			{
				get { return (m_X1); }
				set { m_X1 = value; }
			}

			public double X2
			{
				get { return (m_X2); }
				set { m_X2 = value; }
			}

			public double X3
			{
				get { return (m_X3); }
				set { m_X3 = value; }
			}

			public double H1
			{
				get { return (m_H1); }
				set { m_H1 = value; }
			}

			public double H2
			{
				get { return (m_H2); }
				set { m_H2 = value; }
			}

			public double H3
			{
				get { return (m_H3); }
				set { m_H3 = value; }
			}

			/// <summary>
			/// Q holds 4 or 8 from the top-floor check and is written to the XML as a plain
			/// integer.
			/// </summary>
			public int Q
			{
				get { return (m_Q); }
				set { m_Q = value; }
			}

			#endregion

			#region Privateフィールド

			private double m_Y = 0.0;
			private double m_X1 = 0.0;
			private double m_X2 = 0.0;
			private double m_X3 = 0.0;
			private double m_H1 = 0.0;
			private double m_H2 = 0.0;
			private double m_H3 = 0.0;
			private int m_Q = 0;

			#endregion
		}
		#endregion
	}
}
