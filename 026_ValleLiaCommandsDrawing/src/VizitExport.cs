/*
 * Exports the entities of the current drawing and of each external reference database into a
 * VizitDocument and writes it to a file, either interactively through a dialog or in a ToRebroToGo
 * batch mode that then runs an external converter. OnInitialize picks the mode from args[1] and
 * prepares a ShadingDocument with a ShadingPanel; OnStart then calls SaveFile, or LoadFile for the
 * "ExportDataLoad" argument. SaveFile shows the dialog and gathers meshes through CreateData,
 * which shares one running parts number and two lookup dictionaries across the drawing and every
 * external database, so a facility part already written as VizitPartsData is reused by later
 * VizitReferencePartsData placements. When the dialog's origin button is pressed the command stays
 * alive, and OnSelectChangedPoint or OnBack shows the dialog again. LoadFile, CheckPartsNo and
 * CreatePolyMesh read an exported file back, check its parts numbers and draw it as polygon
 * meshes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;
using PolygonMesh = ValleLia.Entities.General.PolygonMesh;
using Viewport = ValleLia.Drawing.Viewport;
using Layout = ValleLia.Drawing.Layout;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Command whose fields carry state from OnInitialize into OnStart and into the later
	/// point-selection callbacks, so the dialog, file path and origin survive between them.
	/// </summary>
	public class VizitExport : Command
	{
		VizitExportDialog dialog = null;	// オリジンやファイル保存場所、部材を表示するダイアログ
		SelectPoint selectPoint = null;		// オリジン選択用

		/// <summary>
		/// Target path taken from args[1] or built from ToRebroToGoInfo; the literal
		/// "ExportDataLoad" is not a path and switches OnStart to LoadFile instead.
		/// </summary>
		string argFileName = null;
		/// <summary>
		/// True while the dialog is hidden waiting for an origin pick; OnStart, OnBack and
		/// OnSelectChangedPoint end the command only when it is false, so the command keeps running
		/// for the pick.
		/// </summary>
		bool isOrigin_Click = false;
		/// <summary>
		/// Kept by SaveFile so that OnBack and OnSelectChangedPoint can call SaveFile again with
		/// the same path after the origin pick.
		/// </summary>
		string filePath = null;
		string fileName = null;
		/// <summary>
		/// Origin read from the dialog; it is the offset subtracted from the drawing's reference
		/// placements, and it is combined with each external base point.
		/// </summary>
		Point basePoint = default;
		/// <summary>
		/// Holds the base point of the last external database processed by
		/// CreateExportExternalData.
		/// </summary>
		Point externalbasePoint = default;
		int divideLevel = 3;

		bool isNoExportPropertyInfo = false;  // プロパティ情報を出力しない付加情報
		bool isNoExportArchitecture = false;  // 杭などの建築物を出力しない付加情報
		bool isTestLoad = false;		// 出力されたデータのテスト読み込み
		bool toRebroToGo = false;		// 3次元ビューア共有データ出力の場合true

		/// <summary>
		/// Created in OnInitialize with a ShadingPanel attached; CreateData and CreateMesh need it
		/// to build shading entities, so it must be ready before SaveFile runs.
		/// </summary>
		ShadingDocument shadingDocument = null;
		/// <summary>
		/// Filled only by LoadFile and then read by CheckPartsNo and CreatePolyMesh.
		/// </summary>
		VizitDocument vizitDocumentforDebug = null;

		public VizitExport()
		{

		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The incoming selection is cleared before any check, so it is gone even when
			// initialization fails.
			if (selectEntity != null)
			{
				selectEntity.Clear();
			}

			// args[1] is required; it is either the mode word "ToRebroToGo" or a file name.
			if (args.Length < 2)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (args[1] == "ToRebroToGo")
			{
				if (Document.ToRebroToGoInfo != null)
				{
					string extention = ".RebroLinkToVizit";
					// ThreeDimDir is joined directly to the cleaned document name, so it must end
					// with a separator; for example "dir\" and name "A" give
					// "dir\A.RebroLinkToVizit".
					this.argFileName = Document.ToRebroToGoInfo.ThreeDimDir + ToRebroToGoInfo.ReplaceDisabledCharsOnServer(Document.Name) + extention;
					this.toRebroToGo = true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				string argFileName = args[1];
				this.argFileName = argFileName;
				if (string.IsNullOrEmpty(argFileName))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.argFileName == "ExportDataLoad")
				{
					this.isTestLoad = true;
				}
			}	

			// The ShadingPanel is shared with ShadingImageCreator and created there on demand; it
			// is assigned to the document only after one has been obtained.
			this.shadingDocument = new ShadingDocument();
			this.shadingDocument.Settings = Application.ShadingSettings;
			ShadingPanel shadingPanel = ShadingImageCreator.ShadingPanel;
			if (shadingPanel == null)
			{
				if (ShadingImageCreator.InitializeShadingPanel())
				{
					shadingPanel = ShadingImageCreator.ShadingPanel;
				}
				if (shadingPanel == null)
				{
					// Batch mode must not show a message box, so it falls back to a panel with an
					// empty device and reports failure through BatchError instead.
					if (this.toRebroToGo)
					{
						shadingPanel = new ShadingPanel();
						if (shadingPanel.InitializeEmptyDevice() == false)
						{
							this.BatchError = -116;
							return false;
						}
					}
					else
					{
						string error = "Direct3Dが無効になっているか、グラフィックボードが対応していない可能性があります。";
						Application.Message.Error("ＣＧウィンドウの作成でエラーが発生しました。" + "\n" + error);
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			this.shadingDocument.ShadingPanel = shadingPanel;

			// Only the interactive mode needs a layout with at least one viewport and a
			// SelectPoint in Origin mode, which the dialog's origin button activates.
			if (this.toRebroToGo == false)
            {
				Layout layout = CurrentLayout;
				if (layout == null)
				{
					return false;
				}
				if (layout.ViewportList.Count <= 0)
				{
					GC.KeepAlive(this);
					return false;
				}

				this.selectPoint = new SelectPoint();
				this.selectPoint.SelectMode = SelectPoint.SelectModeFlags.Origin;
			}

			GC.KeepAlive(this);

			return true;
		}

		public override void OnStart()
		{
			bool success = false;

			// The test load never sets success, so the converter step below is skipped for it.
			if (this.isTestLoad == true)
            {
				this.LoadFile();
			}
			else
            {
				success = this.SaveFile(this.argFileName);
			}

			// The converter runs only after the file was written successfully in ToRebroToGo mode,
			// because it reads argFileName from disk.
			if (success == true && this.toRebroToGo == true)
            {
				this.VizitToIreb();
			}

			// If SaveFile returned because the origin button hid the dialog, the command must stay
			// active so the point pick can call back into it.
			if (this.isOrigin_Click == false)
			{
				this.CommandEnd();
			}
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter has no action in this command, so its status is always disabled.
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// Backing out of the origin pick discards the selection and shows the dialog again
			// through SaveFile, with its origin unchanged.
			this.selectPoint.Clear();
			this.SelectItem = null;

			this.SaveFile(this.filePath);

			if (this.isOrigin_Click == false)
			{
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			// Back is offered only while the point selection is the active select item, which is
			// the case after the origin button is clicked.
			status.Enabled = (this.SelectItem != null ? true : false);
			GC.KeepAlive(this);
		}

		public override void OnSelectChangedPoint()
		{
			// The first picked point becomes the dialog origin; the dialog is then shown again
			// through SaveFile with the stored path.
			if (this.selectPoint.Count >= 1)
			{
				var p = this.selectPoint[0];
				ref readonly Point origin = ref this.selectPoint[0].Point;

				this.dialog.Origin = origin;

				this.selectPoint.Clear();
				this.SelectItem = null;

				this.SaveFile(this.filePath);

				if (this.isOrigin_Click == false)
				{
					this.CommandEnd();
				}
			}
			else
			{
				// An empty selection ends the command without writing anything.
				this.CommandEnd();
			}
		}

		// -------------------------------------------------------
		// Vizit出力ダイアログ
		private void VizitExportDialogButtonOrigin_Click(object sender, EventArgs e)
		{
			// Hiding the modal dialog ends its Show call; because isOrigin_Click is then true,
			// SaveFile returns without writing and the command waits for a point.
			this.dialog.Visible = false;

			// Makes the origin SelectPoint the active select item, which enables OnBack and routes
			// the pick to OnSelectChangedPoint.
			this.SelectItem = this.selectPoint;
			this.isOrigin_Click = true;
		}

		private void VizitExportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Clears the flag when the dialog raises FormClosed, so OnStart and the point
			// callbacks end the command after a normal close.
			this.isOrigin_Click = false;
		}

		// -------------------------------------------------------
		// ファイル保存
		/// <summary>
		/// Writes the drawing and its external references to fileName. Outside the shared-viewer
		/// mode the dialog comes first: its origin becomes the base point of the export, and its
		/// origin button hides it to let the user pick a point (the command then waits and calls
		/// this again). False when nothing was written.
		/// </summary>
		private bool SaveFile(string fileName)
		{
			// An empty path writes nothing; for example OnBack before any path was stored returns
			// false here.
			if (string.IsNullOrEmpty(fileName))
			{
				return false;
			}
			this.filePath = fileName;
			this.fileName = Path.GetFileName(fileName);

			if (this.toRebroToGo == false)
			{
				// The dialog is created once and reused, so handlers are attached only once and
				// the chosen origin and options persist across re-entries.
				if (this.dialog == null)
				{
					this.dialog = new VizitExportDialog();
					this.dialog.FileName = this.fileName;
					this.dialog.OriginButtonClick += this.VizitExportDialogButtonOrigin_Click;
					this.dialog.FormClosed += this.VizitExportDialog_FormClosed;
				}

				// Reset before each Show so that only an origin click made during this display
				// stops the write.
				this.isOrigin_Click = false;
				DialogResult result = Application.ModalDialog.Show(this.dialog);
				if (this.isOrigin_Click == true || result != DialogResult.OK)
				{
					return false;
				}

				// Dialog values are copied only after OK; in batch mode basePoint stays at its
				// default and property info is exported.
				this.basePoint = this.dialog.Origin;
				this.isNoExportPropertyInfo = this.dialog.NoExportPropertyInfo;
			}

			// Parts numbers restart at 0 on each save and run across the drawing and all external
			// databases; for example, if the drawing writes parts 0 and 1, the first new part of
			// an external database gets 2, while a matching shape there refers back to 0 or 1.
			uint currentPartsNo = 0;
			var partsNoList = new Dictionary<string, uint>();
			var sameEntityList = new Dictionary<string, Dictionary<string, Entity>>();

			VizitDocument vizitDocument = this.CreateExportData(ref currentPartsNo, partsNoList, sameEntityList);
			// The external documents are merged into the drawing's document, so one file holds
			// everything.
			vizitDocument.SetDataRange(this.CreateExportExternalData(ref currentPartsNo, partsNoList, sameEntityList));

			try
			{
				// The writer's own result is returned; only an exception is turned into BatchError
				// -107 in batch mode or an error message otherwise.
				return vizitDocument.WriteVizitExport(fileName);
			}
			catch (Exception)
			{
				if (this.toRebroToGo)
				{
					this.BatchError = -107;
				}
				else
				{
					Application.Message.Error("ファイルの保存に失敗しました。");
				}
				return false;
			}
		}

		// -------------------------------------------------------
		// エクスポートするデータ作成
		private VizitDocument CreateExportData(ref uint currentPartsNo, Dictionary<string, uint> partsNoList, Dictionary<string, Dictionary<string, Entity>> sameEntityList)
		{
			// Entities of the drawing itself use basePoint directly as their offset.
			VizitDocument vizitDocument = this.CreateData(ref currentPartsNo, this.Entities.Values, this.basePoint, partsNoList, sameEntityList);

			return vizitDocument;
		}

		private List<VizitDocument> CreateExportExternalData(ref uint currentPartsNo, Dictionary<string, uint> partsNoList, Dictionary<string, Dictionary<string, Entity>> sameEntityList)
		{
			List<VizitDocument> list = new List<VizitDocument>();

			foreach (ExternalReferenceDatabases.Item externalDatabase in this.ExternalReferenceDatabases)
			{
				this.externalbasePoint = externalDatabase.SettingItem.BasePoint;
				// The offset combines both origins; for example basePoint (1000,0,0) and an
				// external base point (200,0,0) give (800,0,0), which CreateData subtracts from
				// each placement.
				Point offset = -this.externalbasePoint + this.basePoint;

				list.Add(this.CreateData(ref currentPartsNo, externalDatabase.Database.Entities.Values, offset, partsNoList, sameEntityList));
			}

			GC.KeepAlive(this);

			return list;
		}

		private VizitDocument CreateData(ref uint currentPartsNo, Dictionary<uint, DbEntity>.ValueCollection entities, Point offset, Dictionary<string, uint> partsNoList, Dictionary<string, Dictionary<string, Entity>> sameEntityList)
		{
			VizitDocument vizitDocument = new VizitDocument();

			string sameEntityKey = null;

			foreach (DbEntity dbEntity in entities)
			{
				Entity entity = dbEntity as Entity;
				if (entity != null)
				{
					// A CGColor of 0 means no color on the entity, so the layer color is used; the
					// result also colors meshes that have no color of their own.
					UInt32 cGColor = entity.CGColor;
					if (cGColor == 0)
					{
						cGColor = entity.LayerCGColor;
					}

					sameEntityKey = null;
					bool isCreateGeometry = true;

					FacilityEntity fEntity = entity as FacilityEntity;
					// Only facility entities with a parts ID that are neither routes nor pipe
					// bends are checked for reuse; other facility entities go straight to mesh
					// creation, and end-of-use ones are not exported at all.
					if (fEntity != null && string.IsNullOrEmpty(fEntity.PartsID.FullID) == false && fEntity.IsRoute() == false && fEntity.IsPipeBend() == false)
					{
						if (fEntity.IsEndOfUse() == true)
						{
							continue;
						}
						// CheckNearShapeID returns false only when the entity has no shape ID;
						// machines then fall back to matching by parts ID and spot parameters
						// among the entities already written.
						if (this.CheckNearShapeID(fEntity, partsNoList, ref sameEntityKey, ref isCreateGeometry, cGColor) == false)
						{
							if (fEntity.IsMachine() == true)
							{
								if (sameEntityList.ContainsKey(fEntity.PartsID.FullID) == true) // 中身は同じで配置によるもの
								{
									// On a match sameEntityKey points at the earlier entity, so
									// only a reference placement to its part is written below.
									if (this.CheckNearShapePartsID(fEntity, sameEntityList[fEntity.PartsID.FullID], ref sameEntityKey) == true)
									{
										isCreateGeometry = false;
									}
								}
							}
						}
					}
					bool sameEntity = false;

					if (isCreateGeometry == true)
					{
						// Non-facility entities are written as general data in world coordinates,
						// scaled by 0.001 like the parts meshes, and get no reference placement.
						if (fEntity == null)
						{
							ShadingEntity shadingEntity = dbEntity.CreateShadingEntity(this.shadingDocument);
							if (shadingEntity != null)
							{
								VizitMesh[] vizitMeshs = shadingEntity.GetVizitMeshs();

								VizitGeneralData vizitGeneralData = new VizitGeneralData();

								for (int i = 0; i < vizitMeshs.Length; i++)
								{
									VizitMesh vizitMesh = vizitMeshs[i];
									if (vizitMesh.CGColor == 0)
									{
										vizitMesh.CGColor = cGColor;
									}
									foreach (VizitVertex vizitVertex in vizitMesh.VertexList)
									{
										vizitVertex.Point *= 0.001f;
									}

									vizitGeneralData.VizitMeshList.Add(vizitMesh);
								}

								// An entity that yields no meshes is left out, so no general data
								// record is empty.
								if (vizitGeneralData.VizitMeshList.Count > 0)
								{
									if (this.isNoExportPropertyInfo == false)
									{
										vizitGeneralData.PropertyInfoList = this.CreateVizitPropertyInfo(entity);
									}

									vizitDocument.GeneralDataList.Add(vizitGeneralData);
								}
							}
						}
						else
						{
							// Facility entities become parts data in their own local frame;
							// CreateMesh yields nothing, for example, for pipe bends in
							// ToRebroToGo mode, and then the entity is skipped.
							VizitPartsData vizitPartsData = new VizitPartsData();
							this.CreateMesh(fEntity, this.shadingDocument, cGColor, vizitPartsData);

							if (vizitPartsData.VizitMeshList.Count == 0) // 作成できなければ出力しない
							{
								continue;
							}

							// The number is assigned before the increment, so the first part
							// written in a save is 0.
							vizitPartsData.VizitPartsDataNo = currentPartsNo;
							currentPartsNo++;

							vizitDocument.PartsDataList.Add(vizitPartsData);

							// The key has the form ExternalID_ID, plus _color for non-machines;
							// for example ExternalID "E", ID 12 and color 5 give "E_12_5".
							sameEntityKey = fEntity.ExternalID + "_" + fEntity.ID;
							if (fEntity.IsMachine() == false) // 設備以外
							{
								sameEntityKey = sameEntityKey + "_" + cGColor;
							}
							// sameEntityList groups the written entities by parts ID, and an
							// existing key is never overwritten, so the first entity written for a
							// key stays the one compared against.
							if (sameEntityList.ContainsKey(fEntity.PartsID.FullID) == false)
							{
								Dictionary<string, Entity> dictionary = new Dictionary<string, Entity>();
								dictionary[sameEntityKey] = fEntity;
								sameEntityList[fEntity.PartsID.FullID] = dictionary;
							}
							else
							{
								Dictionary<string, Entity> dictionary = sameEntityList[fEntity.PartsID.FullID];
								if (dictionary.ContainsKey(sameEntityKey) == false)
								{
									dictionary[sameEntityKey] = fEntity;
								}
							}

							// Registering the number under the key lets the block below write this
							// entity's own placement referring to the part just written.
							partsNoList[sameEntityKey] = vizitPartsData.VizitPartsDataNo;

							sameEntity = true;
						}
					}

					// Every facility entity whose key has a parts number gets a placement, whether
					// it wrote a new part or reuses an earlier one.
					if (fEntity != null && string.IsNullOrEmpty(sameEntityKey) == false && partsNoList.ContainsKey(sameEntityKey) == true) // 同じ部材がある場合
					{
						VizitReferencePartsData vizitReferencePartsData = new VizitReferencePartsData();
						
						VizitReferencePartsData referencePartsData = new VizitReferencePartsData();

						Point basePoint = fEntity.BasePoint;
						PointF referenceBasePoint = new PointF((float)basePoint.X, (float)basePoint.Y, (float)basePoint.Z);
						referenceBasePoint -= new PointF((float)offset.X, (float)offset.Y, (float)offset.Z);
						// The placement is moved by the offset and then scaled; for example base
						// point (5000,2000,0) with offset (1000,0,0) gives (4,2,0).
						referenceBasePoint *= 0.001f;
						referencePartsData.BasePoint = referenceBasePoint;

						// Vector and Normal are the same pair CreateMesh used with Matrix.ToPlane,
						// so a reader can restore the orientation with Matrix.FromPlane, as
						// CreatePolyMesh does.
						referencePartsData.Vector = (PointF)fEntity.Vector;
						referencePartsData.Normal = (PointF)fEntity.Normal;

						referencePartsData.EntityCGColor = cGColor;
						referencePartsData.ReferencePartsDataNo = partsNoList[sameEntityKey];

						if (this.isNoExportPropertyInfo == false)
						{
							referencePartsData.PropertyInfoList = this.CreateVizitPropertyInfo(entity);
						}

						vizitDocument.ReferencePartsDataList.Add(referencePartsData);
					}
				}
				// The progress bar steps for each entity that reaches the end of the loop body.
				Application.ProgressBar.PerformStep();
			}

			GC.KeepAlive(this);
			return vizitDocument;
		}

		private bool CheckNearShapeID(FacilityEntity fEntity, Dictionary<string, uint> list, ref string sameEntityKey, ref bool isCreateGeometry, UInt32 cGColor)
		{
			// Without a shape ID no decision is made here and the caller tries its own fallback.
			string shapeID = fEntity.GetIfcShapeID();
			if (string.IsNullOrEmpty(shapeID) == true)
			{
				GC.KeepAlive(this);
				return false;
			}

			string key = shapeID;
			// Machines share geometry by shape ID alone; for other parts the color is appended, so
			// the same shape in two colors gives two keys, for example "S1" with color 7 gives
			// "S17".
			if (fEntity.IsMachine() == false)
            {
				key = shapeID + cGColor;
			}

			// A key already in the list reuses that part; otherwise the key in ExternalID_ID form
			// is prepared and new geometry is requested.
			if (list.ContainsKey(key) == true)
			{
				sameEntityKey = key;
				isCreateGeometry = false;
			}
			else
			{
				sameEntityKey = fEntity.ExternalID + "_" + fEntity.ID;
				if (fEntity.IsMachine() == false) // 設備以外
				{
					sameEntityKey = sameEntityKey + "_" + cGColor;
				}
				isCreateGeometry = true;
			}

			GC.KeepAlive(this);
			return true;
		}

		private bool CheckNearShapePartsID(FacilityEntity fEntity, Dictionary<string, Entity> list, ref string sameEntityKey)
		{
			// The local flag is true when a matching entity was found; the caller then skips
			// creating geometry.
			bool isCreateGeometry = false;

			foreach (string key in list.Keys)
			{
				Entity entity = list[key];
				FacilityEntity fEntity2 = entity as FacilityEntity;
				if (fEntity2 != null)
				{
					PartsItem partsItem = this.CachePartsSheets.GetPartsItem(fEntity.PartsID.FullID);
					// A part that is not parametric, or has no parts item, has one shape, so the
					// first entity already written under that parts ID matches.
					if (partsItem == null || partsItem.IsParametric == false)
					{
						isCreateGeometry = true;
						sameEntityKey = key;
						break;
					}

					SettingsProvider myVal = fEntity.GetSpotPartsParameters();
					SettingsProvider val = fEntity2.GetSpotPartsParameters();
					bool isSameSpotParameter = true;
					// Every spot parameter of this entity must exist in the other with an equal
					// value; keys found only in the other are not compared.
					foreach (string item in myVal.Keys)
					{
						if (val.ContainsKey(item) == false || myVal[item] != val[item])
						{
							isSameSpotParameter = false;
							break;
						}
					}
					if (isSameSpotParameter == false)
					{
						continue;
					}

					PartsAlignmentInfo myPartsAlignmentInfo = fEntity.PartsAlignmentInfo;
					PartsAlignmentInfo partsAlignmentInfo = fEntity2.PartsAlignmentInfo;
					// The other entity's alignment point is replaced by this one's, so IsNearEqual
					// compares the alignment without the position.
					partsAlignmentInfo.Point = myPartsAlignmentInfo.Point;
					if (myPartsAlignmentInfo.IsNearEqual(partsAlignmentInfo) == true)
					{
						isCreateGeometry = true;
						sameEntityKey = key;
						break;
					}
				}
			}

			GC.KeepAlive(this);
			return isCreateGeometry;
		}

		private VizitPropertyInfo CreateVizitPropertyInfo(DbEntity entity)
		{
			VizitPropertyInfo vizitPropertyInfo = new VizitPropertyInfo();
			// Entity types with no EntityInfo get an empty property info, without category, layer
			// or properties.
			Tools.EntityInfo entityInfo = Application.EntityInfos[entity.EntityType];
			if (entityInfo == null)
			{
				GC.KeepAlive(this);
				return vizitPropertyInfo;
			}

			Entity en = entity as Entity;
			// The category text before the first valvavan becomes Category. The rest, joined again with
			// dots, becomes Family. For example, "A.B.C" gives Category "A" and Family "B.C".
			string[] array = entityInfo.Category.Split('.');
			vizitPropertyInfo.Category = array[0];
			for (int i = 1; i < array.Length; i++)
			{
				if (i > 1)
				{
					vizitPropertyInfo.Family += ".";
				}
				vizitPropertyInfo.Family += array[i];
			}
			// The entity is used as an Entity here; CreateData only passes objects that are Entity
			// instances.
			vizitPropertyInfo.FamilyType = en.EntityName;
			vizitPropertyInfo.Level = en.GetExpSelFloor();

			// In ToRebroToGo mode a layer from another file is written as "[file]layer", for
			// example "[F]L", and the RebroToGoGUID serves as the instance ID; otherwise the plain
			// layer name and GUID are used.
			if (this.toRebroToGo == true)
			{
				if (string.IsNullOrEmpty(entity.LayerFilename) == true)
				{
					vizitPropertyInfo.Layer = entity.LayerName;
				}
				else
				{
					string format = "[{0}]{1}";
					vizitPropertyInfo.Layer = string.Format(format, entity.LayerFilename, entity.LayerName);
				}
				vizitPropertyInfo.InstanceID = entity.RebroToGoGUID;
			}
			else
			{
				vizitPropertyInfo.Layer = entity.LayerName;
				vizitPropertyInfo.InstanceID = entity.GUID;
			}

			// Properties are grouped by their category name, and each group becomes one
			// VizitPropertyGroup below.
			Dictionary<string, List<VizitProperty>> dictionary = new Dictionary<string, List<VizitProperty>>();

			StringCollection propertyIDs = entity.GetPropertyIDs();
			if (this.toRebroToGo)
			{
				propertyIDs = FilterVizitPropertyIDsForRebroToGo(propertyIDs);
			}

			foreach (string id in propertyIDs)
			{
				// Hidden properties and properties with Attach cells are left out of the export.
				if (entity.GetPropertyState(id) != DbEntity.PropertyState.Hide)
				{
					PropertyInfo propertyInfo = Application.PropertyInfos[id];
					if (propertyInfo.CellType == PropertyCellType.Attach)
					{
						continue;
					}

					string value = entity.GetPropertyText(id);
					// In ToRebroToGo mode the layer ID is prefixed with the external ID, for
					// example "E_3", so that layers from different databases stay apart.
					if (toRebroToGo && id == "Common.LayerID")
                    {
						value = string.Format("{0}_{1}", entity.ExternalID, entity.LayerID);
                    }

					if (dictionary.ContainsKey(propertyInfo.Category) == true)
					{
						List<VizitProperty> list = dictionary[propertyInfo.Category];
						VizitProperty vizitProperty = new VizitProperty();
						vizitProperty.Name = propertyInfo.Name;
						vizitProperty.Value = value;
						list.Add(vizitProperty);
						continue;
					}

					List<VizitProperty> list2 = new List<VizitProperty>();
					VizitProperty vizitProperty2 = new VizitProperty();
					vizitProperty2.Name = propertyInfo.Name;
					vizitProperty2.Value = value;
					list2.Add(vizitProperty2);
					dictionary[propertyInfo.Category] = list2;
				}
			}
			foreach (string key in dictionary.Keys)
			{
				VizitPropertyGroup vizitPropertyGroup = new VizitPropertyGroup();
				vizitPropertyGroup.GroupName = key;
				List<VizitProperty> collection = dictionary[key];
				vizitPropertyGroup.VizitPropertyList.AddRange(collection);
				vizitPropertyInfo.VizitPropertyGroupList.Add(vizitPropertyGroup);
			}

			GC.KeepAlive(this);
			return vizitPropertyInfo;
		}

        // 3次元ビューア共有データ出力時に一部のプロパティのみ出力する
        private StringCollection FilterVizitPropertyIDsForRebroToGo(StringCollection ids)
        {
			// Only IDs present both here and in the input are kept, in the order of this array
			// rather than the input's order.
			string[] filter = new string[]{
                "Identification.ExternalID",
                "Identification.RebroToGoGUID",
                "Text.RouteInfoBaseFloorName",
                "FloorAndHeight.BaseFloorName",
                "Route.BaseFloorName",
                "Common.LayerID",
                "Common.LayerDivisionGroupName",
				"Common.LayerGroupName",
                "Geometry.BasePoint"
            };

			StringCollection filteredIDs = new StringCollection();

			for (var i = 0; i < filter.Length; i++)
            {
				var filterID = filter[i];
				if (ids.Contains(filterID))
                {
					filteredIDs.Add(filterID);
                }
			}

			GC.KeepAlive(this);
			return filteredIDs;
        }

		private void VizitToIreb()
		{
			// Converts the written file with the external converter; a missing converter sets
			// -114, and any other failure sets -107.
			string irebConverterPath = this.Document.ToRebroToGoInfo.IrebConverterPath;

			if (File.Exists(irebConverterPath) == false)
			{
				this.BatchError = -114;
				return;
			}

			try
			{
				string inpath = this.argFileName;

				Process process = new Process();

				var startInfo = new ProcessStartInfo(irebConverterPath, '"' + inpath + '"');
				startInfo.UseShellExecute = false;
				startInfo.RedirectStandardOutput = true;
				process.StartInfo = startInfo;

				process.Start();

				// Standard output is read to the end before WaitForExit, because a full redirected
				// output buffer would otherwise keep the process from exiting.
				process.StandardOutput.ReadToEnd();

				process.WaitForExit();

				string separator = "\\";
				string irebDirectory = Path.GetDirectoryName(this.argFileName);
				string irebFilename = Path.GetFileNameWithoutExtension(this.argFileName);
				string extention = ".ireb";

				// Success is judged only by the file next to the input with the same base name and
				// ".ireb", for example "dir\A.RebroLinkToVizit" gives "dir\A.ireb"; the exit code
				// is not read.
				var filename = irebDirectory + separator + irebFilename + extention;

				if (File.Exists(filename) == false)
				{
					this.BatchError = -107;
				}
			}
			catch (Exception)
			{
				this.BatchError = -107;
			}
		}

		private void CreateMesh(FacilityEntity facilityEntity, ShadingDocument shadingDocument, UInt32 setColor, VizitPartsData partsData)
		{
			var entities = new List<FacilityEntity>();

			if (this.toRebroToGo)
			{
				// A pipe bend on its own yields no meshes and is skipped by CreateData.
				if (facilityEntity.IsPipeBend())
				{
					// 曲管単体は出力しない
					return;
				}
				else if (facilityEntity.IsPipeBendRoute())
				{
					// 曲管を含む配管の場合、先頭artFlowのみ出力
					var ids = facilityEntity.GetBendRouteIDs();
					// A route without bend IDs yields no meshes.
					if (ids == null || ids.Count == 0)
					{
						return;
					}
					else
					{
						// 仕様としてはartFlowが反転しないのが前提
						int target = 0;
						// The exporting member is the last ID of the route, or the first when the
						// flow direction is reversed; for example with IDs [10,11,12] and normal
						// flow only entity 12 exports.
						if (!facilityEntity.IsReverseFlowDirection())
						{
							target = ids.Count - 1;
						}

						// Every other member of the route yields nothing, so the whole route
						// becomes a single part written by the selected member.
						if (ids[target] != facilityEntity.ID)
						{
							return;
						}
						else
						{
							// artFlow
							foreach (var item in facilityEntity.GetBendRouteEntities())
							{
								entities.Add((FacilityEntity)item);
							}
						}
					}
				}
				else
				{
					// 通常配管
					entities.Add(facilityEntity);
				}
			}
			else
			{
				entities.Add(facilityEntity);
			}

			// Each entity's meshes are moved into the frame of facilityEntity, so all members of a
			// bend route share the base point and orientation of the exporting member.
			foreach (var entiy in entities)
			{
				ShadingEntity shadingEntity = entiy.CreateShadingEntity(shadingDocument);

				if (shadingEntity == null)
					continue;

				Point vector = facilityEntity.Vector;
				// ToPlane with the entity's Normal and Vector turns global directions into the
				// part's own axes; placements later store the same two vectors.
				Matrix m = Matrix.ToPlane(facilityEntity.Normal, vector);
				VizitMesh[] vizitMeshs = shadingEntity.GetVizitMeshs(); // 部材→グローバル

				for (int i = 0; i < vizitMeshs.Length; i++)
				{
					VizitMesh vizitMesh = vizitMeshs[i];
					if (vizitMesh.CGColor == 0)
					{
						vizitMesh.CGColor = setColor;
					}
					foreach (VizitVertex vizitVertex in vizitMesh.VertexList)
					{
						vizitVertex.Point -= (PointF)new Point(facilityEntity.BasePoint.X, facilityEntity.BasePoint.Y, facilityEntity.BasePoint.Z); // 部材
						vizitVertex.Point *= m; // 方向補正
						vizitVertex.Point *= 0.001f; // mmをmに変更
						// Normals are only rotated, because moving and scaling apply to positions
						// and not to directions.
						vizitVertex.Normal *= m; // 方向補正
					}

					partsData.VizitMeshList.Add(vizitMesh);
				}
			}

			GC.KeepAlive(this);
		}

		// -------------------------------------------------------
		// DEBUG デバッグ用にファイルを読んで表示
		private bool LoadFile()
		{
			// Debug path: the chosen folder is remembered under the same parameter key for the
			// next load, and the file is read whole into vizitDocumentforDebug.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = Application.Parameters.GetDirectory("VizitViewerExport.SaveFolder");
			dialog.Filter = "VizitViewer専用レブロリンクファイル (*.RebroLinkToVizit)|*.RebroLinkToVizit";
			dialog.RestoreDirectory = true;
			dialog.Multiselect = false;
			dialog.Title = "VizitViewer専用レブロリンクファイルの読み込み";

			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return false;
			}
			Application.Parameters.set_String("VizitViewerExport.SaveFolder", Path.GetDirectoryName(dialog.FileName));

			vizitDocumentforDebug = new VizitDocument();

			// The stream is closed only after Read returns, so the reader is not used after the
			// close.
			FileStream stream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read);
			BinaryReader br = new BinaryReader(stream);
			vizitDocumentforDebug.Read(br);
			stream.Close();

			this.CheckPartsNo();
			this.CreatePolyMesh();

			return true;
		}

		// -------------------------------------------------------
		// DEBUG デバッグ用に通番をチェック
		private bool CheckPartsNo()
		{
			// Counts problems in both directions with nested scans: placements whose number
			// matches no part, and parts that no placement refers to.
			int returnValue = 0;

			Application.Message.Debug("通番チェック");

			// 参照元がない通番
			var referenceList = vizitDocumentforDebug.ReferencePartsDataList;
			var partsDataList = vizitDocumentforDebug.PartsDataList;
			// CreateData writes a placement for every new part, so a file written by this command
			// is expected to give no messages in either loop.
			for (int i = 0; i < vizitDocumentforDebug.ReferencePartsDataCount; i++)
			{
				int j = 0;
				for (; j < vizitDocumentforDebug.PartsDataCount; j++)
				{
					if (partsDataList[j].VizitPartsDataNo == referenceList[i].ReferencePartsDataNo)
					{
						break;
					}
				}
				if (j == vizitDocumentforDebug.PartsDataCount)
				{
					Application.Message.Debug(i + "レコード目の参照データの通番が不正" + "\n");
					var noref = referenceList[i].ReferencePartsDataNo;
					Application.Message.Debug("参照元がない不正な通番 = " + noref);
					Application.Message.Debug("\n");
					returnValue++;
				}
			}
			// 参照先のいない通番
			for (int i = 0; i < vizitDocumentforDebug.PartsDataCount; i++)
			{
				int j = 0;
				for (; j < vizitDocumentforDebug.ReferencePartsDataCount; j++)
				{
					if (referenceList[j].ReferencePartsDataNo == partsDataList[i].VizitPartsDataNo)
					{
						break;
					}
				}
				if (j == vizitDocumentforDebug.ReferencePartsDataCount)
				{
					Application.Message.Debug(i + "レコード目の部材データの通番が不正" + "\n");
					var noref = partsDataList[i].VizitPartsDataNo;
					Application.Message.Debug("参照先のいない不正な通番 = " + noref);
					Application.Message.Debug("\n");
					returnValue++;
				}
			}

			Application.Message.Debug("完了");
			// The result is false when any problem was counted; LoadFile ignores it and draws the
			// data anyway.
			if (returnValue != 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		private void CreatePolyMesh()
		{
			Application.Message.Debug("ポリメッシュの作成開始");

			PolygonMesh polyMesh = null;
			int i = 0;
			var generalDataList = vizitDocumentforDebug.GeneralDataList;
			for (; i < vizitDocumentforDebug.GeneralDataCount; i++)
			{
				// Each general data record becomes one PolygonMesh entity on the layer named "部材",
				// with pen settings zeroed.
				polyMesh = (PolygonMesh)CreateEntity(typeof(PolygonMesh));
				polyMesh.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Model);
				polyMesh.PenColor = 0;
				polyMesh.CGColor = 0;
				polyMesh.PenWidth = 0;
				polyMesh.PenPattern = 0;
				polyMesh.Paint = PaintFlags.Normal;
				UInt32 layerID = this.GetLayerID("部材");
				polyMesh.LayerID = layerID;

				// ベースフロアの取得
				string baseFloor = generalDataList[i].PropertyInfoList.Level;
				// Floors are scanned from the last index down; an empty level takes the last
				// floor's name, and a level that matches no floor is kept as it is.
				for (int index = this.FloorHeightSetting.FloorCount - 1; index > -1; index--)
				{
					var name = this.FloorHeightSetting.get_FloorName(index);
					if (string.IsNullOrEmpty(baseFloor)) // 指定が無ければ一番上の階
					{
						baseFloor = name;
						break;
					}
					else if (baseFloor == name)
					{
						break;
					}
				}

				polyMesh.BaseFloor = baseFloor; // ベースフロアの平面図に表示


				ValleLia.Math.PolygonMesh shape = new ValleLia.Math.PolygonMesh();
				for (int j = 0; j < generalDataList[i].VizitMeshList.Count; j++)
				{
					VizitMesh data = generalDataList[i].VizitMeshList[j];
					for (int k = 0; k < data.FaceList.Count; k++)
					{
						int[] index = data.FaceList[k];
						// Only the first three indices of a face are used and positions are scaled
						// back by 1000; the fourth vertex passed repeats the third.
						if (index.Length >= 3)
						{
							VizitVertex p1 = data.VertexList[index[0]];
							VizitVertex p2 = data.VertexList[index[1]];
							VizitVertex p3 = data.VertexList[index[2]];

							shape.AddVertexAndFace((PointF)p1.Point * 1000.0f, (PointF)p2.Point * 1000.0f, (PointF)p3.Point * 1000.0f, (PointF)p3.Point * 1000.0f);
						}
					}
				}

				polyMesh.SetShape(shape);
			}
			var partsList = vizitDocumentforDebug.PartsDataList;
			// Each part's shape is built once and looked up by its parts number for every
			// placement that refers to it.
			Dictionary<uint, ValleLia.Math.PolygonMesh> dictionary = new Dictionary<uint, ValleLia.Math.PolygonMesh>();
			for (i = 0; i < vizitDocumentforDebug.PartsDataCount; i++)
			{
				ValleLia.Math.PolygonMesh shape = new ValleLia.Math.PolygonMesh();
				for (int j = 0; j < partsList[i].VizitMeshList.Count; j++)
				{
					VizitMesh data = partsList[i].VizitMeshList[j];
					for (int k = 0; k < data.FaceList.Count; k++)
					{
						int[] index = data.FaceList[k];
						if (index.Length >= 3)
						{
							VizitVertex p1 = data.VertexList[index[0]];
							VizitVertex p2 = data.VertexList[index[1]];
							VizitVertex p3 = data.VertexList[index[2]];

							shape.AddVertexAndFace((PointF)p1.Point * 1000.0f, (PointF)p2.Point * 1000.0f, (PointF)p3.Point * 1000.0f, (PointF)p3.Point * 1000.0f);
						}
					}
				}
				dictionary[partsList[i].VizitPartsDataNo] = shape;
			}

			i = 0;
			var refList = vizitDocumentforDebug.ReferencePartsDataList;
			for (; i < vizitDocumentforDebug.ReferencePartsDataCount; i++)
			{
				// A placement whose number has no part is reported and skipped instead of drawn.
				if (dictionary.ContainsKey(refList[i].ReferencePartsDataNo) == false)
				{
					string message = "の部材が作成できませんでした";
					uint no = refList[i].ReferencePartsDataNo;
					Application.Message.Debug("通番" + no + message);
					continue;
				}

				polyMesh = (PolygonMesh)CreateEntity(typeof(PolygonMesh));
				polyMesh.SetCommonMode(CurrentLayout, CurrentViewport, ModelMode.Model);
				polyMesh.PenColor = 0;
				polyMesh.CGColor = refList[i].EntityCGColor;
				polyMesh.PenWidth = 0;
				polyMesh.PenPattern = 0;
				polyMesh.Paint = PaintFlags.Normal;
				UInt32 layerID = this.GetLayerID("部材");
				polyMesh.LayerID = layerID;

				// ベースフロアの取得
				string baseFloor = refList[i].PropertyInfoList.Level;
				for (int index = this.FloorHeightSetting.FloorCount - 1; index > -1; index--)
				{
					var name = this.FloorHeightSetting.get_FloorName(index);
					if (string.IsNullOrEmpty(baseFloor)) // 指定が無ければ一番上の階
					{
						baseFloor = name;
						break;
					}
					else if (baseFloor == name)
					{
						break;
					}
				}
				polyMesh.BaseFloor = baseFloor; // ベースフロアの平面図に表示

				var shape = dictionary[refList[i].ReferencePartsDataNo];
				polyMesh.SetShape(shape);

				// The shape is rotated about the origin with FromPlane, reversing the ToPlane used
				// by CreateMesh, and only then moved; moving first would rotate the base point
				// too.
				var rotateArg = new RotateArg();
				var origin = Point.Empty;
				rotateArg.BasePoint = origin;
				Point xVector = (Point)refList[i].Vector;
				Matrix rotateMatrix = Matrix.FromPlane((Point)refList[i].Normal, xVector);
				rotateArg.RotateMatrix = rotateMatrix;
				polyMesh.Rotate(rotateArg);

				var moveArg = new MoveArg();
				// The stored base point is scaled back by 1000 to the drawing's units before it is
				// used as the move vector.
				Point p = (Point)(refList[i].BasePoint * 1000.0f);
				moveArg.MoveVector = p;
				polyMesh.Move(moveArg);
			}

			// Each viewport of the current layout is fitted to its range so that the loaded meshes
			// come into view.
			if (CurrentLayout != null)
			{
				foreach (Viewport viewport in this.CurrentLayout.ViewportList.List)
				{
					RectangleF fitRange = new RectangleF();
					if (this.GetFitRange(viewport, ref fitRange) == true)
					{
						var viewportEntity = this.FindEntity(viewport.ViewportID) as ValleLia.Entities.Drawing.Viewport;
						if (viewportEntity != null)
						{
							viewportEntity.Fit(fitRange, true);
						}
					}
				}
			}

			// The new and changed entities are flushed once after all meshes have been created and
			// placed.
			this.FlushUpdateEntities();

			Application.Message.Debug("完了");
			GC.KeepAlive(this);
		}
	}
}
