/*
 * Exports numbered ducts as a ducting chart drawing, with an optional CSV file. OnStart gathers
 * the numbered facility entities into a SystematicsDuct and sorts them by the order stored in a
 * SystematicOrder entity. It then shows a dialog where the user picks a template, and InputData
 * reads that template's "***" text fields into inputData. If the user confirms, OnStart saves the
 * inputs, asks for a target path, copies the template there and collects the entities of each
 * output system. DoCopy writes those entities, together with their layers, groups, containers and
 * purposes, to a temporary file, and the main form is then asked to open the copied file.
 * OnInitialize must run before OnStart because it creates inputData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using System.Text;
using System.Linq;
using System.IO;
using Layer = ValleLia.Entities.Drawing.Layer;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>ダクト構成図を描画します。</summary>
	public class UnitChartDuctSave : Command
	{
		/// <summary>
		/// Keys are the text that follows "***" in the template's Text entities, and values come
		/// from application settings. InputData refills this on every template change. OnStart
		/// reads it back into application settings, and CreateSetting copies it into the output
		/// file's settings.
		/// </summary>
		private Dictionary<string, string> inputData;		// csvにかかる入力データ

		/// <summary>ダクト構成図の出力設定ダイアログ。</summary>
		private UnitChartDuctSaveDialog dlg;

		/// <summary>編号済みダクトの系統データ。</summary>
		private SystematicsDuct datas;

		/// <summary>Command クラスの新しいインスタンスを初期化します。</summary>
		public UnitChartDuctSave()
		{
		}

		/// <summary>コマンドの初期化処理を実行します。</summary>
		/// <param name="cmd">コマンド情報。名称。</param>
		/// <param name="args">コマンド情報。引数。</param>
		/// <param name="selectEntity">コマンド情報。選択している対象図形。</param>
		/// <returns>常に true を返します。</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Must exist before OnStart, because TemplateChanged calls InputData, which clears
			// this dictionary, and OnStart later enumerates it.
			inputData = new Dictionary<string, string>();

			return true;
		}

		/// <summary>コマンドの開始処理を実行します。</summary>
		public override void OnStart()
		{
			SaveFileDialog dlgFileSave;

			// 編号データの（計画）監理の区分毎の取込み
			datas = new SystematicsDuct();
			DbEntities entities = this.FindEntities(datas.FindEntitiesCallbackNumberinged);
			DbEntities wedgeEntities = new DbEntities();
			// Entities for which IsWedge returns true are left out here. GetSystematicEntities
			// adds a duct's wedge entities back later through GetWedgeEntities.
			foreach (FacilityEntity entity in entities)
			{
				if (!entity.IsWedge())
				{
					wedgeEntities.Add(entity);
				}
			}
			datas.Add(wedgeEntities);
			// Loaded from the command's Settings. The matching SaveOutputSettings only runs after
			// a confirmed output.
			datas.LoadOutputSettings(Settings);

			// The error is only reported and the method goes on, so the dialog still opens with an
			// empty SystematicsDic.
			if (datas.SystematicsDic.Count == 0)
			{
				Application.Message.Error("不存在进行过编号的路由。请使用[编号]命令进行编号之后再实施");
			}

			// 図面として配置する施工図テンプレートを指定しています。
			SystematicOrder csvOrder = null;

			DbEntities entitiesOrder = FindEntities(typeof(SystematicOrder));
			// When several SystematicOrder entities exist, only the first one enumerated is used,
			// and the others are left untouched.
			if (entitiesOrder != null && entitiesOrder.Count > 0)
			{
				// 存在していたら最初の１つだけを処理対象とします。
				foreach (SystematicOrder order in entitiesOrder.Values)
				{
					csvOrder = order;
					break;
				}
			}
			// 存在していなければ新規作成します。
			if (csvOrder == null)
			{
				// A new entity is created when the drawing has none, so the order chosen in the
				// dialog can be stored on it.
				csvOrder = (SystematicOrder)CreateEntity(typeof(SystematicOrder));
			}

			// Applies the stored order before the dialog is built, so the systems appear in the
			// order saved last time.
			datas.Sort(csvOrder.DuctOrder);

			// 今回の図面を編集するのに必要な情報を、ダイアログに渡してユーザに編集してもらいます。
			Dictionary<string, Dictionary<string, string>> dic = null;

			// dic is passed as null.
			dlg = new UnitChartDuctSaveDialog(datas, dic);
			dlg.TemplateChanged += new EventHandler(TemplateChanged);
			// Loads the input fields for the dialog's initial template, because the event only
			// covers later changes. This call must follow the assignment of dlg, because
			// TemplateChanged does nothing while dlg is null.
			this.TemplateChanged(null, null);

			// 操作者が施工図を作成する意志がある場合に、図面ファイルを作成する処理を実行します。
			if (ModalDialog.Show(dlg) == DialogResult.OK)
			{
				// The order the user left in the dialog is written to the SystematicOrder.
				// FlushUpdateEntities is called before DoCopy, which ends with
				// CancelUpdateEntities.
				csvOrder.DuctOrder = datas.GetOrder();

				this.FlushUpdateEntities();

				// 編集された施工図テンプレートの最新状態をアプリケーション設定へ反映します。
				foreach (String key in inputData.Keys)
				{
					// Keys carry the "UnitChartDuctSave." prefix. InputData reads the same keys,
					// so the edited values reappear the next time a template is loaded.
					Application.Settings.set_String("UnitChartDuctSave." + key, inputData[key]);
				}

				string extension;
				// The chosen extension is used for the filter, the default extension, the suffix
				// check and the file that is finally opened.
				if (Info.AcademicOption)
				{
					extension = "areb";
				}
				else
				{
					extension = "reb";
				}

				// 配置する図面ファイル名を指定しています。
				dlgFileSave = new SaveFileDialog();
				dlgFileSave.InitialDirectory = Parameters.GetDirectory("UnitChartDuctSave.SaveFolder");
				// Replace changes every "reb" in the filter text, so the pattern becomes "*.areb"
				// when the academic option is on.
				dlgFileSave.Filter = @"Rebro图形(*.reb）|*.reb".Replace("reb", extension);
				dlgFileSave.RestoreDirectory = true;
				dlgFileSave.DefaultExt = extension;
				DateTime dateTime = DateTime.Today;

				// The proposed name is built from a fixed prefix, the document name in full-width
				// parentheses and a six-digit date in yyMMdd form.
				dlgFileSave.FileName = "风管构件图" + "（" + this.DocumentName + "）- " + dateTime.ToString("yyMMdd");
				dlgFileSave.FileName = StringConvert.GetUniqueFileName(dlgFileSave.InitialDirectory, dlgFileSave.FileName, dlgFileSave.DefaultExt);

				String csvfilepath;
				// Cancelling the save dialog ends the command before anything is written.
				do
				{
					if (ModalDialog.Show(dlgFileSave) != DialogResult.OK)
					{
						this.CommandEnd();
						return;
					}
					csvfilepath = GetCSVFilename(dlgFileSave.FileName);
				}
				// The dialog is shown again only when all of these hold: CSV output is on, the
				// sibling CSV already exists, the drawing file does not, and the user declines to
				// overwrite.
				while (dlg.OutputCSV && File.Exists(csvfilepath) && !File.Exists(dlgFileSave.FileName)
					&& Application.MessageBox.ShowWarningYesNo(String.Format("{0}已经存在。要覆盖吗？", csvfilepath), "风管构件图") != DialogResult.Yes);

				// Stores the chosen folder so it becomes InitialDirectory on the next run.
				Parameters.set_String("UnitChartDuctSave.SaveFolder", System.IO.Path.GetDirectoryName(dlgFileSave.FileName));

				// 施工図テンプレートを作成されるCADドキュメントとして複製し、そのCADドキュメントにダクト構成図を配置します。
				String filepath = dlgFileSave.FileName;
				// Case-insensitive check. A name typed without the extension gets it appended, so
				// "chart" becomes "chart.reb". csvfilepath was already derived from the unmodified
				// FileName.
				if (!filepath.ToLowerInvariant().EndsWith("." + extension))
				{
					filepath += "." + extension;
				}

				if (dlg.OutputCSV)
				{
					// The CSV is written before the template copy, so a failed copy below still
					// leaves the CSV on disk.
					datas.OutputCSV(csvfilepath, dlg.IsShiftJIS);
				}

				try
				{
					// Overwrites any existing target. SetAttributes resets attributes such as
					// read-only that File.Copy carries over from the template.
					File.Copy(dlg.CurrentTemplate.FullPath, filepath, true);
					File.SetAttributes(filepath, FileAttributes.Normal);
				}
				catch (Exception e)
				{
					Application.MessageBox.Show("模版无法复制。" + "(" + e.Message + ")", "风管构件图");
					CommandEnd();
					return;
				}
				// ダクト構成図追加
				DbEntities entities2 = new DbEntities();
				// Only systems whose Output flag is set contribute entities.
				foreach (SystematicDuct data in datas.SystematicsDic.Values)
				{
					if (data.Output)
					{
						entities2.Add(this.GetSystematicEntities(data));
					}
				}

				// 監理計画Sheet追加
				entities2.Add(csvOrder);

				// 出力済み施工図に配置するダクト構成図を呼び出し元のCADドキュメントを変更する準備へ引き渡します。
				Point point = Point.Empty;
				// Passes the empty point with the base point disabled. DoCopy writes
				// DuctUnitChart.reb into the temporary directory before the main form receives the
				// open command, which is the command name and the target path joined by "|".
				this.DoCopy(entities2, point, false);

				Application.MainForm.OnCommand("Main.OpenDocument.UnitChartDuct" + "|" + filepath);

				// Reached only on the confirmed path, so cancelling either dialog or a failed copy
				// leaves the output settings unsaved.
				this.datas.SaveOutputSettings(this.Settings);
			}

			// Also reached when the first dialog is not confirmed.
			this.CommandEnd();
		}

		/// <summary>コマンドの終了処理を実行します。</summary>
		public override void OnEnd()
		{
		}

		/// <summary>複製する図形を出力用の CopyData オブジェクトに追加し、出力用ファイルを作成します。</summary>
		/// <param name="entities">複製する図形。</param>
		/// <param name="point">基点。</param>
		/// <param name="enabledBasePoint">基点を有効にするかどうか。</param>
		private void DoCopy(DbEntities entities, Point point, [MarshalAs(UnmanagedType.U1)] bool enabledBasePoint)
		{
			// Paper mode is used when the current DrawingMode is Paper, and Model mode in every
			// other case.
			CopyData copyData = new CopyData();
			if (this.DrawingMode == DrawingMode.Paper)
			{
				copyData.Mode = CopyData.ModeFlags.Paper;
			}
			else
			{
				copyData.Mode = CopyData.ModeFlags.Model;
			}
			copyData.EnabledBasePoint = enabledBasePoint;
			copyData.BasePoint = point;

			// Runs before deleted entities are removed, so container nodes are checked against the
			// full set that was passed in.
			this.ReviseFacilityContainer(entities);


			// IDs are collected first and removed in a second loop, so entities is not changed
			// while its Values are being enumerated.
			List<uint> removeekems = new List<uint>();

			foreach (DbEntity entity in entities.Values)
			{
				// 削除された図形
				if (entity.IsStatusDelete)
				{
					removeekems.Add(entity.ID);
				}
			}
			foreach (var item in removeekems)
			{
				entities.Remove(item);
			}


			// Entities and related entities, custom patterns and viewports all go into copyData's
			// lists, which the write below merges into one file.
			this.AddEntitiesAndRelatedEntities(entities, copyData);
			this.AddCustomPattern(copyData);
			this.AddViewports(copyData);

			// 出力用ファイルを作成します。
			try
			{
				// The file name is fixed, and FileMode.Create overwrites the previous run's file.
				FileStream stream = new FileStream(Application.Directories.Temporary + @"DuctUnitChart.reb", FileMode.Create);
				DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)ValleLia.Application.ProtectedClassManager).NewDatabaseFile();
				databaseFile.Entities = copyData.Entities;
				// databaseFile.Entities starts as copyData.Entities, and the layer, facility and
				// viewport lists are added to it, so the written file holds all four groups.
				databaseFile.Entities.Add(copyData.LayerEntities);
				databaseFile.Entities.Add(copyData.FacilityEntities);
				databaseFile.Entities.Add(copyData.ViewportEntities);
				// CreateSetting embeds the document name, the inputData values and the output
				// settings of datas.
				databaseFile.Settings = this.CreateSetting();
				databaseFile.Write(stream, false, null, false);
				stream.Close();
			}
			catch (Exception e)
			{
				// A failure is only reported, and the method still goes on to
				// CancelUpdateEntities.
				Application.Message.Error(String.Format
				(
					@"保存用文件的创建失败。({0}) {1} DuctUnitChart.reb文件无法创建。",
					e.Message, Application.Directories.Temporary
				));
			}

			// Runs after both a successful and a failed write.
			this.CancelUpdateEntities();
		}

		///////////////////////////////////////////////////////////////////////////
		//// privateメソッド

		/// <summary>Database の中にある不要な FacilityContainer オブジェクトを削除します。</summary>
		/// <param name="entities">FacilityContainer の入っているオブジェクトリスト。</param>
		private void ReviseFacilityContainer(DbEntities entities)
		{
			// ファシリティコンテナの取り出し
			DbEntities datas = null;
			DbEntities dataRefs = null;
			DbEntities facilityData = new DbEntities();
			datas = new DbEntities();
			dataRefs = new DbEntities();

			List<uint> removeData = new List<uint>();

			// The containers of the facility entities are gathered into facilityData, not into
			// entities.
			foreach (DbEntity entity in entities.Values)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity != null)
				{
					this.AddFacilityContainer(facilityEntity, facilityData);
				}
			}

			for (int i = 0; i < removeData.Count; i++)
			{
				entities.Remove(removeData[i]);
			}

			foreach (DbEntity entity in facilityData.Values)
			{
				Container container = entity as Container;
				if (container != null)
				{
					// A node whose ID is nonzero and not in entities is flagged Invalid. Nodes
					// with ID 0 are never flagged. ReviseContainer then receives two fresh empty
					// collections and entities, all by reference.
					foreach (ContainerNode containerNode in container.Nodes.GetAllNodes())
					{
						// 配置する中に子レイヤーを含まない場合は子・親とも無効にする
						if ((!entities.Contains(containerNode.ID)) && (containerNode.ID != 0))
						{
							containerNode.FlagOr = ContainerNode.WorkFlag.Invalid;
						}
					}
					container.ReviseContainer(ref datas, ref dataRefs, ref entities);

					// A container left without Nodes after revision is deleted.
					if (container.Nodes == null)
					{
						container.Delete();
					}
				}
			}
		}

		/// <summary>DbEntities の中にある図形を配置するために必要な図形群を CopyData オブジェクトに追加します。</summary>
		/// <param name="entities">対象のエンティティリスト。</param>
		/// <param name="copyData">必要な図形群を追加する CopyData オブジェクト。</param>
		private void AddEntitiesAndRelatedEntities(DbEntities entities, CopyData copyData)
		{
			// First pass over entities: each one is added along with its layer (into
			// LayerEntities), its group and container (into Entities), and its purpose and subset
			// (into FacilityEntities).
			foreach (DbEntity entity in entities.Values)
			{
				copyData.Entities.Add(entity);

				Entity typedEntity = entity as Entity;
				if (typedEntity != null)
				{
					this.AddLayerEntity(typedEntity, copyData.LayerEntities, copyData.FacilityEntities);
					this.AddGroupEntity(typedEntity, copyData.Entities);
				}

				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity != null)
				{
					// ファシリティコンテナ(エレベーションマネージャ)、カテゴリ分類、部品番号の取得
					this.AddFacilityContainer(facilityEntity, copyData.Entities);

					if (facilityEntity.PurposeID != 0)
					{
						this.AddFacilityPurposeAndPartsSubSet(facilityEntity.PurposeID, copyData.FacilityEntities);
					}

					// 表示ブロック情報初期化
					facilityEntity.SetDouble(0);
				}
			}

			// ファシリティコンテナの取得
			DbEntities containerRefs = new DbEntities();

			// Second pass runs over copyData.Entities, which now also holds the containers added
			// in the first pass.
			foreach (DbEntity entity in copyData.Entities.Values)
			{
				Container containerEntity = entity as Container;
				if (containerEntity != null)
				{
					this.AddFacilityPurposeAndPartsSubSet(containerEntity, copyData.FacilityEntities);

					// Keeps only the nodes whose entities are being copied, plus the node that
					// GetAddTargetNode returns for that selection.
					ContainerNodeCollection nodes = containerEntity.GetAllNodes();
					ContainerNodeCollection copyNodes = new ContainerNodeCollection();

					foreach (ContainerNode node in nodes)
					{
						if (entities.Contains(node.ID))
						{
							copyNodes.Add(node);
						}
					}

					copyNodes.Add(containerEntity.GetAddTargetNode(copyNodes));

					// Deduplicated list of the kept node IDs, with 0 excluded.
					List<uint> ids = new List<uint>();

					foreach (ContainerNode node in copyNodes)
					{
						if (node.ID != 0 && (!ids.Contains(node.ID)))
						{
							ids.Add(node.ID);
						}
					}

					// For each kept node, an entity outside the copied set is fetched by ID. An
					// entity inside the set gets its ContainerID pointed at this container. Each
					// positive single ID and center ID outside the set is also fetched.
					foreach (ContainerNode node in nodes)
					{
						if (ids.Contains(node.ID))
						{
							if (node.ID != 0 && (!entities.Contains(node.ID)))
							{
								DbEntity database = this.FindEntity(node.ID);
								if (database != null)
								{
									containerRefs.Add(database);
								}
							}

							if (entities.Contains(node.ID))
							{
								FacilityEntity nodeEntity = entities[node.ID] as FacilityEntity;
								if (nodeEntity != null)
								{
									nodeEntity.ContainerID = containerEntity.ID;
								}
							}

							for (int i = 0; i < node.SingleIDCount; i++)
							{
								if (node.get_SingleID(i) > 0 && (!entities.Contains(node.get_SingleID(i))))
								{
									DbEntity database = this.FindEntity(node.get_SingleID(i));
									if (database != null)
									{
										containerRefs.Add(database);
									}
								}
							}
							for (int i = 0; i < node.CenterIDCount; i++)
							{
								if (node[i] > 0 && (!entities.Contains(node[i])))
								{
									DbEntity database = this.FindEntity(node[i]);
									if (database != null)
									{
										containerRefs.Add(database);
									}
								}
							}
						}
					}
				}
			}

			// Added after the second pass so copyData.Entities is not changed while it is being
			// enumerated.
			foreach (DbEntity entity in containerRefs.Values)
			{
				copyData.Entities.Add(entity);
			}
		}

		/// <summary>カスタマイズされた線パターンを CopyData オブジェクトに追加します。</summary>
		/// <param name="copyData">線パターンを追加する CopyData オブジェクト。</param>
		private void AddCustomPattern(CopyData copyData)
		{
			// Copies every CustomPatterns entity of the drawing, whether or not the copied
			// entities use it.
			DbEntities entities = this.FindEntities(typeof(CustomPatterns));
			copyData.Entities.Add(entities);
		}

		/// <summary>編集している Database オブジェクトに定義されているビューポートを CopyData オブジェクトに追加します。</summary>
		/// <param name="copyData">ビューポートを追加する CopyData オブジェクト。</param>
		private void AddViewports(CopyData copyData)
		{
			// Copies every Viewport entity of the drawing.
			copyData.ViewportEntities.Add(this.FindEntities(typeof(ValleLia.Entities.Drawing.Viewport)));
		}

		/// <summary>FacilityPurpose、FacilityPartsSubSet を CopyData オブジェクトの FacilityEntities に追加します。</summary>
		/// <param name="purposeID">FacilityPurpose オブジェクトの ID。</param>
		/// <param name="entities">追加される先の FacilityEntities。</param>
		private void AddFacilityPurposeAndPartsSubSet(UInt32 purposeID, DbEntities entities)
		{
			// A purpose that is already present is skipped. Its subset is added only when SubSetID
			// is positive and not yet present. IDs that cannot be found are ignored.
			if (!entities.Contains(purposeID))
			{
				Purpose purpose = this.FindEntity(purposeID) as Purpose;
				if (purpose != null)
				{
					entities.Add(purpose);
					if (purpose.SubSetID > 0 && !entities.Contains(purpose.SubSetID))
					{
						DbEntity subSet = this.FindEntity(purpose.SubSetID);
						if (subSet != null)
						{
							entities.Add(subSet);
						}
					}
				}
			}
		}

		/// <summary>Container に使われる FacilityPurpose、FacilityPartsSubSet を CopyData オブジェクトの FacilityEntities に追加します。</summary>
		/// <param name="containerEntity">FacilityPurpose、FacilityPartsSubSet の情報が入った Container オブジェクト。</param>
		/// <param name="entities">追加される先の FacilityEntities。</param>
		private void AddFacilityPurposeAndPartsSubSet(Container containerEntity, DbEntities entities)
		{
			// A container with null Nodes adds nothing. For each node, the purpose goes through
			// the ID overload, which also adds its subset, and PartsSubSetID is looked up
			// directly.
			if (containerEntity.Nodes != null)
			{
				foreach (ContainerNode node in containerEntity.Nodes.GetAllNodes())
				{
					if (node.PurposeID > 0 && !entities.Contains(node.PurposeID))
					{
						this.AddFacilityPurposeAndPartsSubSet(node.PurposeID, entities);
					}
					if (node.PartsSubSetID > 0 && !entities.Contains(node.PartsSubSetID))
					{
						DbEntity subSet = this.FindEntity(node.PartsSubSetID);
						if (subSet != null)
						{
							entities.Add(subSet);
						}
					}
				}
			}
		}

		/// <summary>FacilityEntity の ContainerID に該当する Container を CopyData オブジェクトの Entities に追加します。</summary>
		/// <param name="facilityEntity">処理対象の FacilityEntity。</param>
		/// <param name="entities">追加される先の Entities。</param>
		private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
		{
			// A ContainerID of 0 means no container. A container is added at most once.
			if (facilityEntity.ContainerID > 0 && !entities.Contains(facilityEntity.ContainerID))
			{
				DbEntity container = this.FindEntity(facilityEntity.ContainerID);
				if (container != null)
				{
					entities.Add(container);
				}
			}
		}

		/// <summary>Entity の LayerID に該当する Layer、Layer に格納するために必要な FacilityEntity を複製対象のリストに追加します。</summary>
		/// <param name="entity">処理対象の Entity。</param>
		/// <param name="entities">Layer のリスト。</param>
		/// <param name="facilityEntities">Layer に格納されている FacilityEntity のリスト。</param>
		private void AddLayerEntity(Entity entity, DbEntities entities, DbEntities facilityEntities)
		{
			// Each layer is looked up once per LayerID. Its PurposeID and PartsSubSetID entities
			// go into facilityEntities when they are nonzero and not yet present.
			if (!entities.Contains(entity.LayerID))
			{
				DbEntity layer = this.FindEntity(entity.LayerID);
				if (layer != null)
				{
					entities.Add(layer);

					Layer layout = (Layer)layer;

					if (layout.PurposeID != 0 && !facilityEntities.Contains(layout.PurposeID))
					{
						DbEntity entitien = this.FindEntity(layout.PurposeID);
						facilityEntities.Add(entitien);
					}
					if (layout.PartsSubSetID != 0 && !facilityEntities.Contains(layout.PartsSubSetID))
					{
						DbEntity entitien = this.FindEntity(layout.PartsSubSetID);
						facilityEntities.Add(entitien);
					}
				}
			}
		}

		/// <summary>Entity の GroupID に該当する Group を Entities オブジェクトに追加します。</summary>
		/// <param name="entity">処理対象の Entity。</param>
		/// <param name="entities">Group を追加する先の Entity。</param>
		private void AddGroupEntity(Entity entity, DbEntities entities)
		{
			// A GroupID of 0 means no group. A group is added at most once.
			if (entity.GroupID > 0 && !entities.Contains(entity.GroupID))
			{
				DbEntity group = FindEntity(entity.GroupID);
				if (group != null)
				{
					entities.Add(group);
				}
			}
		}

		/// <summary>現在選択されているビューポートを返します。</summary>
		/// <returns>常に null を返します。</returns>
		private ValleLia.Drawing.Viewport GetSelectedViewport()
		{
			return null;
		}



		/// <summary>ダクトの種類別リストを作成する図形情報を返します。</summary>
		/// <param name="systematic">ダクトの種類別リストを作成する系統データ。</param>
		/// <returns>ダクトの種類別リストを作成する図形のリスト</returns>
		private DbEntities GetSystematicEntities(SystematicDuct systematic)
		{
			// Returns null for a null system or an empty one.
			if (systematic == null || systematic.Count == 0)
			{
				return null;
			}

			DbEntities entities = new DbEntities();

			// fabricate単位で帳票
			// 引数systematicはFabで統括しているデータ列

			// fabricateのまとめ
			List<FabricateDuct> fabs = new List<FabricateDuct>(systematic.GetList());

			// DuctList処理
			foreach (FabricateDuct fab in fabs)
			{
				// Fab帳票出力
				// ひとかたまりのDuct群
				foreach (FacilityEntity facilityEntity in fab.Entities)
				{
					entities.Add(facilityEntity);

					// Wedgeを含むなら追加する
					Duct duct = facilityEntity as Duct;
					// A duct also brings its wedge entities. Only an entity whose exact runtime
					// type is Chamber takes the branch below; subclasses do not.
					if (duct != null)
					{
						foreach (FacilityEntity wedgeFacilityEntity in duct.GetWedgeEntities(true))
						{
							entities.Add(wedgeFacilityEntity);
						}
					}
					else if(facilityEntity.GetType() == typeof(Chamber))
					{
						//ChamberならノードからneckとNOFfを特定して出力する
						
						ContainerNode cn = facilityEntity.GetContainerNode();
						// For each child node of the chamber's container node, the entity of its
						// parent node is added if not yet present. When that entity is a neck, the
						// entity of the next node's parent is added as well.
						if(cn != null)
						{
							for(int i = 0;i < cn.NodeCount;i++)
							{
								//NOFFかNECKをentityに登録する
								if(cn.get_Node(i).ParentNode.ID != 0 
									&& ! entities.Contains(cn.get_Node(i).ParentNode.ID))
								{
									FacilityEntity neck = this.FindEntity(cn.get_Node(i).ParentNode.ID) as FacilityEntity;
									if (neck != null)
									{
										entities.Add(neck);
										//直前がネックならnof
										if (neck.IsNeck())
										{
											ContainerNode nextnode = cn.get_Node(i).GetNextNode(cn);
											if (nextnode != null)
											{
												FacilityEntity nof = this.FindEntity(nextnode.ParentNode.ID) as FacilityEntity;
												if (nof != null)
												{
													entities.Add(nof);
												}
											}
										}
									}
								}								
							}
						}
					}
				}
			}

			// Holds the entities of every fabrication in the system, merged into one collection.
			return entities;
		}
		/// <summary>ダクトの種類別リストの各種集計に使用する設定情報を作成します。</summary>
		/// <returns>ダクトの種類別リストの各種集計に使用する設定情報。</returns>
		private SettingsProvider CreateSetting()
		{
			// These keys use the "UnitChartDuct." prefix, unlike the "UnitChartDuctSave." prefix
			// used for application settings.
			SettingsProvider settings = new SettingsProvider();
			settings.SetValue("UnitChartDuct.DocumentName", this.DocumentName);

			// Dialog入力情報の反映
			if (inputData != null && inputData.Count > 0)
			{
				foreach (String key in inputData.Keys)
				{
					settings["UnitChartDuct." + key] = inputData[key];
				}
			}

			this.datas.SaveOutputSettings(settings);

			return settings;
		}
		/// <summary>
		/// Scans the template's Text entities for strings that start with "***" and uses the rest
		/// as a key. For example, "***Name" gives the key "Name", whose value comes from the
		/// setting "UnitChartDuctSave.Name", defaulting to an empty string. A Text of exactly "***"
		/// yields an empty key and is skipped. Returns false when the file cannot be loaded.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		/// <summary>EXCELファイルの書式テンプレートからデータ入力パターンを読み込みします</summary>
		/// <param name="filePath">EXCELファイルの保存先パス</param>
		/// <returns>読み込めた場合は true。</returns>
		private bool InputData(string filePath)
		{
			// Cleared before loading, so a failed load leaves no keys behind from the previous
			// template.
			inputData.Clear();
			Database database = this.LoadDatabase(filePath);
			if (database == null)
			{
				return false;
			}
			//EXCELデータ部分の吸い上げ
			//図面内の全文字列
			DbEntities entities = database.FindEntities(typeof(Text));

			const string kugiri = "***";
			int kugiriMoji = kugiri.Length;
			//全文字列を探査
			foreach (Text entity in entities.Values)
			{
				if (entity.StringFormat.StartsWith(kugiri) && entity.StringFormat.StartsWith(kugiri))
				{
					//変数の取り出し
					string moji = entity.StringFormat.Substring(kugiriMoji);
					//取り出される変数が存在していた場合は辞書へ保存
					//空文字は上書きしない
					if (!String.IsNullOrEmpty(moji))
					{
						//保存用メニュー値だけボタンに戻す
						if (moji == "咬口线")
						{
							// This one key defaults to a non-empty value when no setting exists
							// yet. Every other key defaults to an empty string.
							inputData[moji] = Application.Settings.GetString("UnitChartDuctSave." + moji, "按钮");
						}
						else
						{
							inputData[moji] = Application.Settings.GetString("UnitChartDuctSave." + moji, "");
						}
					}
				}

			}
			// The database is closed once the scan is done.
			database.Close();
			return true;
		}
		/// <summary>LoadDatabase</summary>
		/// <param name="fileName">ファイル名</param>
		/// <returns>読み込んだ Database。読み込めなかった場合は null。</returns>
		private Database LoadDatabase(string fileName)
		{
			// Returns null when the file is missing, when CompositeLoad returns false, or when an
			// exception is thrown. The exception message is shown only in debug mode. The stream
			// is closed in every case.
			FileStream file = null;
			Database database = null;
			try
			{
				if (File.Exists(fileName))
				{
					file = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
					if (null != file)
					{
						//参照可能に見えるパラメータはDatabaseではDocumentがnull
						//図面の場合と同様にすると存在しない領域のため,以下がFail
						//・合成読み込み時のテキスト取り込みオブジェクトが判定がDocument != nullなので
						//・現時点でDocument.Templateを見ている箇所のため
						database = new Database(null);
						if (!database.CompositeLoad(file, "读取合成图纸"))
						{
							database = null;
						}
					}
				}
			}
			catch (Exception e)
			{
				database = null;
				if (Application.Debug)
				{
					Application.Message.Error(e.Message);
				}
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}
			}

			return database;
		}


		/// <summary>固定リストを切り替えた際にFormへ通知する処理を定義します</summary>
		/// <param name="sender">イベントの送信元。</param>
		/// <param name="e">イベントデータ。</param>
		private void TemplateChanged(object sender, EventArgs e)
		{
			// When InputData fails, the grid is not updated, even though inputData has already
			// been cleared.
			if (dlg != null)
			{
				FabricateTemplate template = dlg.CurrentTemplate;
				if (template != null)
				{
					if (this.InputData(template.FullPath))
					{
						this.dlg.SetDataGridData(this.inputData);
					}
				}
			}
		}

		/// <summary>csvファイルの出力先を指定したファイルと同じ場所・同じ名前のcsvのパスに設定します</summary>
		/// <param name="filename">ダイアログの保存先ファイル名</param>
		private string GetCSVFilename(string filename)
		{
			// A null or empty name yields "". Otherwise the result sits in the same folder under
			// the same base name; for example, "C:\out\chart.v2" gives "C:\out\chart.csv".
			if(String.IsNullOrEmpty(filename))
			{
				return "";
			}
			return System.IO.Path.GetDirectoryName(filename) + "\\" + System.IO.Path.GetFileNameWithoutExtension(filename) + ".csv";
		}
	}
}
