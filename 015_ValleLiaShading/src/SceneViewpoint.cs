/*
 * Holds one saved viewpoint of the shading view: camera, per-layer transparency modes and
 * opacities, markup, cut planes, selection, the BCF comment GUIDs and the map from viewpoint to
 * IFC entity GUIDs. The SetCurrent methods capture live state from a ShadingDocument or
 * ShadingForm. Read and Write persist it under a caller-supplied key prefix using matching key
 * names. BCFLoad and BCFSave convert it from and to a viewpoint.bcfv XML file, branching on the
 * BCF version for the Components layout, the clipping planes and the Guid attribute. Positions are
 * divided by 1000 on export and multiplied by 1000 on import, so the two directions invert each
 * other.
 */
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

namespace ValleLia.Shading
{
	//------------------------------------------------------------------------------
	// クラス      : SceneViewpoint
	// 機能        : 視点位置情報クラス
	// 備考        : 
	//------------------------------------------------------------------------------
	[Serializable()]
	public class SceneViewpoint
	{
		// vp.guidファイルに保持されるGUID文字列
		public string Guid;

		// 視点情報(背景白固定)
		public ShadingView View;

		// レイヤ単位の透明度(defpointsレイヤの設定、point,view,projectは強制不透明)
		public ShadingSettings.AlphaModes AlphaMode;
		/// <summary>
		/// The three further modes are captured, copied, compared and persisted together with
		/// AlphaMode, each under its own key in Read and Write.
		/// </summary>
		public ShadingSettings.AlphaModes AlphaOfResistCoverMode;
		public ShadingSettings.AlphaModes AlphaOfInsulationWrapMode;
		public ShadingSettings.AlphaModes AlphaOfCoverMode;

		// レイヤ別透明度表示値
		public Opacities LayerOpacities;
		/// <summary>
		/// Read leaves this null when no entries were stored, and Write writes no keys for it while
		/// it is null.
		/// </summary>
		public ExternalOpacities ExternalLayerOpacities;

		// マークアップ情報
		public MarkupItems MarkupItems;

		// 切断面情報
		public SettingsProvider CutPlaneSettings;

		// ビューに表示されるエンティティに対応する選択結果
		public EntityKeys SelectEntities;

		// 制御点エンティティ
		public EntityKey TrackerParamEntity;

		// ビューに表示されるエンティティに対応するBCFのguid,ビューに表示されるハイライトのguid,アクティブエンティティ
		private StringCollection commentGuids;

		// ビューに対応するBCFのguidとビューに表示されるエンティティに対応するIfcのguidの変換情報
		private SceneCommentTargets targetEntityIDs;

		/// <summary>
		/// Starts with an empty MarkupItems and a freshly generated GUID string, so each new
		/// viewpoint has its own vp.guid. View, the opacities, cut planes and selection are not
		/// assigned here; SetCurrentCGStatus, SetCurrentSelectEntities, Read or Copy fill them.
		/// </summary>
		public SceneViewpoint()
		{
			this.MarkupItems = new MarkupItems();

			// vp.guid用にUUIDを生成
			System.Guid guid = System.Guid.NewGuid();
			this.Guid = guid.ToString();

			// Each GC.KeepAlive(this) in this class only keeps the object reachable up to that
			// call and changes no state.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Created on first access, so the getter never returns null. Equals, Read, Write and both
		/// Components builders rely on that, while Copy reads the backing field so that a null
		/// source stays null in the copy.
		/// </summary>
		public SceneCommentTargets TargetEntityIDs
		{
			get
			{
				if((this.targetEntityIDs == null))
				{
					this.targetEntityIDs = new SceneCommentTargets();
				}

				return this.targetEntityIDs;
			}
			set
			{
				this.targetEntityIDs = value;
			}
		}

		//--------------------------------------------------------------------------
		// 機能       : 現在の状態を設定する
		// 引数       : shadingDocument	配置ドキュメント
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void SetCurrentCGStatus(
			ShadingDocument shadingDocument)
		{
			// 層別の透明度設定保存
			this.AlphaMode = Application.ShadingSettings.AlphaMode;
			// All four modes come from the application-wide settings rather than from the
			// document, so the captured state reflects the global setting at the time of the call.
			this.AlphaOfInsulationWrapMode = Application.ShadingSettings.AlphaOfInsulationWrapMode;
			this.AlphaOfResistCoverMode = Application.ShadingSettings.AlphaOfResistCoverMode;
			this.AlphaOfCoverMode = Application.ShadingSettings.AlphaOfCoverMode;

			// レイヤ別透明度表示値
			this.LayerOpacities = shadingDocument.Document.GetLayerOpacities();
			this.ExternalLayerOpacities = shadingDocument.Document.GetExternalLayerOpacities();

			// 切断面情報
			this.CutPlaneSettings = shadingDocument.CutPlanes.GetCutPlaneSettings();

			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : 現在の状態を設定する
		// 引数       : shadingForm	面外建具納まり納まり検討
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void SetCurrentCGStatus(
			ShadingForm shadingForm)
		{
			// Unlike the document overload, this one also captures the camera: View takes the
			// panel's view before the layer and cut-plane state is copied from the form's
			// document.
			ShadingView view = shadingForm.ShadingPanel.View;
			this.View = view;
			// 層別の透明度設定保存
			SetCurrentCGStatus(shadingForm.ShadingDocument);

			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : ビューに表示されるエンティティに対応するシーンのエンティティを設定する
		// 引数       : shadingDocument	配置ドキュメント
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void SetCurrentSelectEntities(ShadingDocument shadingDocument)
		{
			// ビューとシーンの対応情報
			this.SelectEntities = null;
			// Both are cleared first, so when the panel is missing or not in select mode the
			// viewpoint records no selection and an empty tracker entity instead of values from an
			// earlier call.
			this.TrackerParamEntity = EntityKey.Empty;

			// Selection is only taken while the panel is in select mode. A null SelectEntities is
			// later written without a count, and Read turns that back into null.
			if((shadingDocument.ShadingPanel != null && shadingDocument.ShadingPanel.SelectMode == true))
			{
				this.SelectEntities = shadingDocument.GetHighlightOfShadingEntityIDs();
				this.TrackerParamEntity = shadingDocument.Document.GetTrackerParamEntityID(true);
			}

			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : 干渉点注視視点情報の取得
		// 引数       : point			基準点
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void SetViewByInterferencePoint(Point point)
		{
			// 基準定値材へ視線方向を向ける
			View.Position = (PointF)point;
			// The given point becomes the start position, and the offset computed below then moves
			// it. Direction 0 fixes the horizontal heading, and Elevation takes the configured
			// interference angle, in degrees, as a float.
			View.Direction = 0;
			View.Elevation = (float)Application.ShadingSettings.InterferenceAngle;

			// 干渉点座標の解析
			double h = Application.ShadingSettings.InterferenceLength;
			// anglf is the angle measured from 90; only its magnitude goes into the trigonometry,
			// and its sign picks the branch below. Example with InterferenceAngle 120 and
			// InterferenceLength 1000: anglf is 30, arad is pi/6, height is cos(pi/6)*1000 ≈ 866.0
			// and direct is sin(pi/6)*1000 = 500.
			double anglf = Application.ShadingSettings.InterferenceAngle - 90.0;
			double arad = Angle.ToRadian(System.Math.Abs(anglf));
			double height = System.Math.Cos(arad) * h;
			double direct = System.Math.Sin(arad) * h;
			// Both branches subtract height from Y and differ only in the sign of Z, which equals
			// using the signed angle directly. With a length of 1000, an angle of 120 gives an
			// offset of (0, -866, -500), 60 gives (0, -866, +500), and exactly 90 gives (0, -1000,
			// 0) through the first branch.
			if((0.0 <= anglf))
			{
				PointF normal = (PointF)(new Point(0.0, -height, -direct));
				View.Position += normal;
			}
			else
			{
				PointF normal = (PointF)(new Point(0.0, -height, direct));
				View.Position += normal;
			}

		}

		//--------------------------------------------------------------------------
		// 機能       : BCFフォルダにエクスポートされるIfcのguidを追加
		// 引数       : guid		bcfファイルに出力されるエンティティのguid
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void AddCommentGuid(string guid)
		{
			// The collection is created lazily and kept free of duplicates, so a GUID added twice
			// is stored once.
			if (commentGuids == null)
			{
				commentGuids = new StringCollection();
			}

			if (!commentGuids.Contains(guid))
			{
				commentGuids.Add(guid);
			}

			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : commentGuidsから指定のguidを除外する
		// 引数       : guid     bcfファイルに出力されるエンティティのguid
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void RemoveCommentGuid(string guid)
		{
			if (commentGuids == null)
			{
				return;
			}

			commentGuids.Remove(guid);
			// An emptied collection is dropped back to null. This keeps the rule that an empty set
			// of comment GUIDs is represented as null, which Read also produces for a zero count.
			if (commentGuids.Count == 0)
			{
				commentGuids = null;
			}

			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : commentGuidsのクリア
		// 引数       : 
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void ClearCommentGuids()
		{
			// Only the reference is dropped; a collection handed out earlier by GetCommentGuids is
			// a separate clone and keeps its entries.
			commentGuids = null;
			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : commentGuidsに指定のguidが含まれているか
		// 引数       : 
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ContainsCommentGuid(string guid)
		{
			// A null or empty GUID is never reported as contained. The U1 attribute marshals the
			// bool return as a single byte, as on the other bool methods of this class.
			if (!String.IsNullOrEmpty(guid) && commentGuids != null)
			{
				bool state = commentGuids.Contains(guid);
				GC.KeepAlive(this);
				return state;
			}

			GC.KeepAlive(this);
			return false;
		}

		//--------------------------------------------------------------------------
		// 機能       : commentGuids含まれているか
		// 引数       : 
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool HasCommentGuid()
		{
			// True only when at least one GUID is held; null and an empty collection both give
			// false.
			bool state = commentGuids != null && commentGuids.Count > 0;
			GC.KeepAlive(this);
			return state;
		}

		//--------------------------------------------------------------------------
		// 機能       : commentGuidsを取得
		// 引数       : 
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public StringCollection GetCommentGuids()
		{
			// Callers never receive the stored field itself: they get a new empty collection when
			// nothing is stored, and otherwise a clone, so adding to or removing from the result
			// does not go through this viewpoint.
			if (commentGuids == null)
			{
				return new StringCollection();
			}

			StringCollection clone = this.commentGuids.Clone();
			GC.KeepAlive(this);
			return clone;
		}

		//--------------------------------------------------------------------------
		// 機能       : BCF読み込み復元
		// 引数       : bcfVer		BCFバージョン
		//			  : bcfvfile	viewpoint.bcfvファイル
		//			  : vpGuid		視点のGUID
		//			  : callback	エンティティID取得用デリゲート
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool BCFLoad(
			BCFVersion bcfVer, 
			string bcfvfile, 
			string vpGuid, 
			GetEntityIDCallback callback)
		{
			// Without a callback nothing is read and the viewpoint is left unchanged, including
			// its Guid.
			if (callback == null)
			{
				return false;
			}

			// A non-empty vpGuid replaces the GUID generated by the constructor; an empty or null
			// one keeps the current value.
			if (!String.IsNullOrEmpty(vpGuid))
			{
				Guid = vpGuid;
			}

			// viewpoint.bcfvからカメラ情報を取得
			if (!String.IsNullOrEmpty(bcfvfile) && System.IO.File.Exists(bcfvfile))
			{
				// A later false return leaves earlier steps applied. A failed open or a missing
				// root changes only the Guid, while a camera failure comes after TargetEntityIDs
				// has already been filled.
				System.Xml.XmlDocument bcfvDoc = Tools.Xml.OpenXmlDocument(bcfvfile);
				if (bcfvDoc == null)
				{
					return false;
				}

				System.Xml.XmlElement visInfo = bcfvDoc.DocumentElement;
				if (visInfo == null)
				{
					return false;
				}

				// bcfv内のエンティティ情報取得
				if(bcfVer.IsLower("2.0", true))
				{
					// The version test picks the BCF 2.0 reader of SceneCommentTargets or the
					// default reader. Both resolve entity IDs through the callback into
					// TargetEntityIDs.
					TargetEntityIDs.SetBCFComponentsFromXmlElementBcf20(visInfo, callback);
				}
				else
				{
					TargetEntityIDs.SetBCFComponentsFromXmlElement(visInfo, callback);
				}


				if (!BCFLoadPerspectiveCameraFromXML(visInfo))
				{
					return false;
				}

				// Clipping planes are only restored when IsHigher("2.1", true) holds. BCFSave uses
				// the same test before writing ClippingPlanes and the Guid attribute.
				if(bcfVer.IsHigher("2.1", true))
				{
					// viewpoint.bcfvからカメラの切断面情報を復元
					CutPlanes cutPlanesBCF = BCFLoadClippingPlanesFromXml(visInfo);
					if (cutPlanesBCF != null)
					{
						// 復元発生した切断面のみを窓のDocumentに反映
						CutPlanes currentCutPlanes = new CutPlanes();
						// The file's planes are merged into a CutPlanes built from the existing
						// settings instead of replacing them. The settings are only replaced when
						// BCFSynthesize reports success.
						currentCutPlanes.SetCutPlaneSettings(CutPlaneSettings);

						if (currentCutPlanes.BCFSynthesize(cutPlanesBCF))
						{
							CutPlaneSettings = currentCutPlanes.GetCutPlaneSettings();
						}
					}
					else
					{
						// A file without usable planes resets the cut-plane settings to an empty
						// provider, so planes captured earlier do not survive the load.
						CutPlaneSettings = new SettingsProvider();
					}

				}

				// Revise runs after position and view vector are set, on both the file path and
				// the no-file path.
				View.Revise();
				return true;
			}
			else
			{
				// viewpoint.bcfvが無い場合はデバッグ出力
				if(Application.get_Debug("BCFFileDebug"))
				{
					if (String.IsNullOrEmpty(bcfvfile))
					{
						Scenes.DebugString("viewpoint.bcfvファイルが指定されていません。", "BCFファイル読み込み");
					}
					else
					{
						Scenes.DebugString("viewpoint.bcfvファイル" 
									+ System.IO.Path.GetFileName(bcfvfile)+ "が存在しません。", "BCFファイル読み込み");
					}
				}

				// 視点位置、視点方向初期化
				View.Position = PointF.Empty;
				// A missing or unnamed viewpoint.bcfv is not a failure. The camera is reset to the
				// origin looking along the Y vector and true is returned, with entity IDs and cut
				// planes left as they were.
				View.ViewVector = PointF.YVector;
				View.Revise();

				return true;
			}
		}

		//--------------------------------------------------------------------------
		// 機能       : カメラ位置、視線方向を読む込み復元
		// 引数       : visInfo		VisualizationInfoの XmlElement
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool BCFLoadPerspectiveCameraFromXML(System.Xml.XmlElement visInfo)
		{
			if (visInfo == null)
			{
				return false;
			}

			// visInfoからPerspectiveCameraエレメントを取得
			System.Xml.XmlNodeList cameraNodes = visInfo.GetElementsByTagName("PerspectiveCamera");
			// GetElementsByTagName searches all descendants, and only the first camera found is
			// used. A PerspectiveCamera wins over an OrthogonalCamera, which is read through the
			// same child names.
			if ((cameraNodes == null || cameraNodes.Count == 0))
			{
				cameraNodes = visInfo.GetElementsByTagName("OrthogonalCamera");
				if ((cameraNodes == null || cameraNodes.Count == 0))
				{
					if (Application.get_Debug("BCFFileDebug"))
					{
						Scenes.DebugString("<PerspectiveCamera>/<OrthogonalCamera>がありません。", "BCFファイル読み込み");
					}

					return false;
				}

				if (Application.get_Debug("BCFFileDebug"))
				{
					Scenes.DebugString("<OrthogonalCamera>の視点と方向を使用します。", "BCFファイル読み込み");
				}
			}

			// Only CameraViewPoint and CameraDirection are read, matched case-insensitively. Other
			// children, such as the CameraUpVector and FieldOfView that
			// BCFCreatePerspectiveCameraXml writes, are ignored on load.
			Dictionary<String, PointF> position = new Dictionary<String, PointF>();
			String tag;
			foreach (System.Xml.XmlNode node in cameraNodes[0].ChildNodes)
			{
				System.Xml.XmlElement cameraElement = node as System.Xml.XmlElement;
				if (cameraElement == null)
				{
					continue;
				}
				if (String.Compare(cameraElement.Name, "CameraViewPoint", true) == 0)
				{
					tag = "CameraViewPoint";
				}
				else if (String.Compare(cameraElement.Name, "CameraDirection", true) == 0)
				{
					tag = "CameraDirection";
				}
				else
				{
					continue;
				}

				PointF point = default(PointF);
				if (Tools.Xml.TryGetPointFFromXmlElement(cameraElement.ChildNodes, ref point))
				{
					// The first parseable occurrence of each tag wins. A repeated element is
					// ignored, and an occurrence whose coordinates cannot be parsed leaves the tag
					// open for a later one.
					if (!position.ContainsKey(tag))
					{
						position.Add(tag, point);
					}
				}
			}

			if (position.ContainsKey("CameraViewPoint"))
			{
				// Positions are scaled by 1000, the inverse of the division in
				// BCFCreatePerspectiveCameraXml, so a CameraViewPoint of (1.5, 2, 0.25) becomes
				// (1500, 2000, 250). The direction is taken unscaled.
				PointF bcfPosition = position["CameraViewPoint"] * 1000f;
				View.Position = bcfPosition;
			}
			else
			{
				// Each missing value falls back separately, so a file with only a direction still
				// resets the position to the origin.
				View.Position = PointF.Empty;
			}

			if (position.ContainsKey("CameraDirection"))
			{
				PointF bcfNormal = position["CameraDirection"];
				View.ViewVector = bcfNormal;
			}
			else
			{
				View.ViewVector = PointF.YVector;
			}


			return true;
		}

		//--------------------------------------------------------------------------
		// 機能       : カメラの切断面情報を読む込み復元
		// 引数       : visInfo : VisualizationInfoの XmlElement
		// 戻り値		: カメラの切断面情報の描画属性
		// 備考       : 
		//--------------------------------------------------------------------------
		public CutPlanes BCFLoadClippingPlanesFromXml(System.Xml.XmlElement visInfo)
		{
			if (visInfo == null)
			{
				return null;
			}

			// visInfoからClippingPlanesエレメントを取得
			System.Xml.XmlNodeList cuttingNodes = visInfo.GetElementsByTagName("ClippingPlanes");
			// Only the first ClippingPlanes element is used, and only its direct ClippingPlane
			// children are read.
			if ((cuttingNodes != null && cuttingNodes.Count > 0))
			{
				CutPlanes bcfCutPlanes = new CutPlanes();

				// clippingPlanesは<ClippingPlane>を持つことが可能
				foreach (System.Xml.XmlNode clippingPlane in cuttingNodes[0].ChildNodes)
				{
					System.Xml.XmlElement element = clippingPlane as System.Xml.XmlElement;
					if (element == null)
					{
						continue;
					}

					if (String.Compare(element.Name, "ClippingPlane", true) == 0)
					{
						// <ClippingPlane>が対象の場合
						Dictionary<String, PointF> cuttingParam = new Dictionary<String, PointF>();
						foreach (System.Xml.XmlNode item in element.ChildNodes)
						{
							System.Xml.XmlElement cuttingElement = item as System.Xml.XmlElement;
							if (cuttingElement == null)
							{
								continue;
							}

							// Names are lower-cased before use, so the dictionary keys are always
							// "location" and "direction" whatever casing the file uses. The first
							// parseable occurrence of each tag is kept.
							String tag = cuttingElement.Name.ToLower();
							if (cuttingParam.ContainsKey(tag))
							{
								continue;
							}

							// 基準点:Location と 視線方向:Direction
							if ((String.Compare(tag, "Location", true) == 0 || String.Compare(tag, "Direction", true) == 0))
							{
								PointF point = default(PointF);
								if (Tools.Xml.TryGetPointFFromXmlElement(cuttingElement.ChildNodes, ref point))
								{
									cuttingParam[tag] = point;
								}
							}
						}

						// <Location>と<Direction>を取得していたら 切断面記録
						if (cuttingParam.Count == 2)
						{
							// Only Location and Direction can enter the dictionary, so a count of
							// 2 means both were parsed. Location is scaled by 1000 like the
							// camera, and Direction is not. A plane for which GetNearPlane returns
							// 0 or more, meaning one already collected is near it, is skipped.
							PointF location = cuttingParam["location"] * 1000f;
							PointF direction = cuttingParam["direction"];
							if (bcfCutPlanes.GetNearPlane(location, direction) < 0)
							{
								bcfCutPlanes.Add(location, direction);
							}
						}
					}
				}

				// Null instead of an empty CutPlanes signals that no plane was found; BCFLoad then
				// resets CutPlaneSettings.
				return (bcfCutPlanes.Count > 0) ? bcfCutPlanes : null;
			}

			return null;
		}

		//--------------------------------------------------------------------------
		// 機能       : cutPlaneSettingsからsourceで出力される切断面情報を復元する
		// 引数       : source		復元用切断面情報
		// 戻り値     : true		正常
		//			  : false	異常
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool BCFCutPlaneSynthesize(SceneViewpoint source)
		{
			// Both sides are rebuilt from their settings, and the source's planes are merged into
			// this viewpoint's through BCFSynthesize. When that fails, CutPlaneSettings is left
			// untouched and false is returned. source must not be null.
			CutPlanes cutPlanes = new CutPlanes();
			cutPlanes.SetCutPlaneSettings(this.CutPlaneSettings);

			// bcf用に6面切断を超える部分を復元対象外に
			CutPlanes cutPlanesBCF = new CutPlanes();
			cutPlanesBCF.SetCutPlaneSettings(source.CutPlaneSettings);
			if(cutPlanes.BCFSynthesize(cutPlanesBCF))
			{
				if(cutPlanes.Count > 6)
				{
					// ７枚目以上は削除
					for(int iCount = cutPlanes.Count;iCount > 6;iCount--)
					{
						// Planes beyond the sixth are removed from the end. With 8 planes the loop
						// removes index 7 at iCount 8 and index 6 at iCount 7, then stops at 6,
						// keeping indices 0 to 5.
						cutPlanes.Remove(iCount - 1);
					}

				}
				CutPlaneSettings = cutPlanes.GetCutPlaneSettings();
				return true;
			}

			return false;
		}

		//--------------------------------------------------------------------------
		// 機能       : $GUID.bcfv保存
		// 引数       : bcfVer		BCFバージョン
		//			  : folder		出力先フォルダ
		//			  : path		出力先ファイル名
		//			  : callback	BCFComponents処理用デリゲート
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool BCFSave(
			BCFVersion bcfVer, 
			string folder, 
			string path, 
			GetEntityGuidCallback callback)
		{
			// Every failure returns false before anything is written; the file is only created by
			// doc.Save at the end.
			if (String.IsNullOrEmpty(folder) || !System.IO.Directory.Exists(folder) || String.IsNullOrEmpty(path) || callback == null)
			{
				return false;
			}
			

			// Xmlファイル基礎の作成
			System.Xml.XmlDocument doc = Tools.Xml.CreateXMLSchemaInstanceDocument("VisualizationInfo", "visinfo.xsd");
			if (doc == null)
			{
				return false;
			}

			System.Xml.XmlElement visInfo = doc.DocumentElement;
			if (visInfo == null)
			{
				return false;
			}

			// Components要素
			System.Xml.XmlElement componentsElement;
			// The version test selects the Components layout: either the flat per-component
			// attributes of BCF20CreateComponentsXml, or the Selection, Visibility and Coloring
			// structure of BCFCreateComponentsXml.
			if(bcfVer.IsLower("2.0", true))
			{
				componentsElement = BCF20CreateComponentsXml(doc, callback);
			}
			else
			{
				componentsElement = BCFCreateComponentsXml(doc, callback);
			}

			if (componentsElement == null)
			{
				return false;
			}
			// Children are appended in the order Components, PerspectiveCamera, then
			// ClippingPlanes when present.
			visInfo.AppendChild(componentsElement);

			// PerspectiveCamera要素
			System.Xml.XmlElement cameraElement = BCFCreatePerspectiveCameraXml(doc);
			if (cameraElement == null)
			{
				return false;
			}
			visInfo.AppendChild(cameraElement);

			if(bcfVer.IsHigher("2.1", true))
			{
				// clippingPlanes要素
				System.Xml.XmlElement clippingPlanesElement = BCFCreateClippingPlanesXml(doc);
				// A viewpoint without cut planes simply omits ClippingPlanes, because
				// BCFCreateClippingPlanesXml returns null in that case.
				if (clippingPlanesElement != null)
				{
					visInfo.AppendChild(clippingPlanesElement);
				}
			}

			// .bcfvファイルで出力
			try
			{
				if(bcfVer.IsHigher("2.1", true))
				{	// VisualizationInfoのGUIDを発行1.0ではなし
					// The Guid attribute is written only under the same version test as the
					// clipping planes, and only when Guid is non-empty.
					if(!String.IsNullOrEmpty(Guid))
					{
						visInfo.SetAttribute("Guid", Guid);
					}
				}
				// The file name in path is joined to folder, and any exception thrown while saving
				// becomes a false return.
				doc.Save(System.IO.Path.Combine(folder, path));
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		//--------------------------------------------------------------------------
		// 機能       : BCF要素の出力
		// 引数       : doc		ドキュメント
		//			  : callback	BCFComponents処理用デリゲート
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public System.Xml.XmlElement BCFCreateComponentsXml(System.Xml.XmlDocument doc, GetEntityGuidCallback callback)
		{
			if ((doc == null || callback == null))
			{
				return null;
			}

			// Each element takes the root's namespace, so it is created in the same namespace
			// instead of in none.
			String nameSpace = null;
			if (doc.DocumentElement != null)
			{
				nameSpace = doc.DocumentElement.NamespaceURI;
			}
			System.Xml.XmlElement components = doc.CreateElement("Components", nameSpace);
			if (components != null)
			{
				System.Xml.XmlElement viewSetupHints = doc.CreateElement("ViewSetupHints", nameSpace);
				if (viewSetupHints != null)
				{
					viewSetupHints.SetAttribute("SpacesVisible", "false");
					viewSetupHints.SetAttribute("SpaceBoundariesVisible", "false");
					viewSetupHints.SetAttribute("OpeningsVisible", "false");
					components.AppendChild(viewSetupHints);

					// guids records every GUID already written. The Selection therefore lists an
					// IFC GUID once even when several targets map to it, and the same list later
					// feeds Coloring.
					StringCollection guids = new StringCollection();

					// Selection要素(※可視ではないコンポーネント)
					System.Xml.XmlElement selection = doc.CreateElement("Selection", nameSpace);
					if (selection != null)
					{
						String guid = null;
						foreach (SceneCommentTarget item in TargetEntityIDs)
						{
							guid = null;
							// The callback maps a target's external ID and entity ID to an IFC
							// GUID, and a false return skips the target. A failure to build a
							// Component aborts the whole Components element with null.
							if (callback(item.ExternalID, item.EntityID, ref guid))
							{
								if (!guids.Contains(guid))
								{
									// Component要素
									System.Xml.XmlElement selectionComponent = BCFCreateComponentXml(doc, guid);
									if (selectionComponent == null)
									{
										return null;
									}

									guids.Add(guid);
									selection.AppendChild(selectionComponent);
								}
							}
						}
						components.AppendChild(selection);
					}
					else
					{
						return null;
					}

					// Visibility要素(※可視のコンポーネント)
					System.Xml.XmlElement visibility = doc.CreateElement("Visibility", nameSpace);
					if (visibility != null)
					{
						// Visibility declares everything visible by default and adds an empty
						// Exceptions list, so the output hides no component.
						visibility.SetAttribute("DefaultVisibility", "true");

						System.Xml.XmlElement exceptions = doc.CreateElement("Exceptions", nameSpace);
						if (exceptions != null)
						{
							visibility.AppendChild(exceptions);
						}
						components.AppendChild(visibility);

						// With no selected GUID, the Coloring element is omitted altogether.
						if(guids.Count == 0)
						{
							return components;
						}

						// Coloring要素
						System.Xml.XmlElement coloring = doc.CreateElement("Coloring", nameSpace);
						if (coloring != null)
						{
							// Color要素
							System.Xml.XmlElement color = doc.CreateElement("Color", nameSpace);
							if (color != null)
							{
								System.Drawing.Color selectedEntityColor = Application.SystemColors.SelectedEntity;
								int val = selectedEntityColor.ToArgb();
								// The ARGB value is written as the hexadecimal form of the signed
								// int: opaque red gives ToArgb -65536 and the string FFFF0000. No
								// padding is applied, so a colour with alpha below 0x10 yields
								// fewer than eight digits.
								String strColor = val.ToString("X");
								color.SetAttribute("Color", strColor);
								// Every selected GUID gets the single selection colour. A
								// Component that cannot be created is skipped here instead of
								// failing the whole element.
								foreach (String itemComponent in guids)
								{
									// Component要素					
									System.Xml.XmlElement component = BCFCreateComponentXml(doc, itemComponent);
									if (component != null)
									{
										color.AppendChild(component);
									}
								}
								coloring.AppendChild(color);
							}
							components.AppendChild(coloring);
						}
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}


			return components;
		}

		//--------------------------------------------------------------------------
		// 機能       : BCF要素単位の出力
		// 引数       : doc		ドキュメント
		//			  : guid		BCFのIfcのGUID
		// 戻り値     : Component
		// 備考       : 
		//--------------------------------------------------------------------------
		public System.Xml.XmlElement BCFCreateComponentXml(System.Xml.XmlDocument doc, string guid)
		{
			// doc is dereferenced without a check, so it must not be null; BCFCreateComponentsXml
			// checks it before calling.
			String nameSpace = null;
			if (doc.DocumentElement != null)
			{
				nameSpace = doc.DocumentElement.NamespaceURI;
			}
			System.Xml.XmlElement selectionComponent = doc.CreateElement("Component", nameSpace);
			if (selectionComponent != null)
			{
				selectionComponent.SetAttribute("IfcGuid", guid);

				// OriginatingSystem要素
				String label = "OriginatingSystem";
				// Each Component carries an OriginatingSystem element holding
				// Application.Info.ProductName. If that element cannot be created, the Component
				// is still returned without it.
				System.Xml.XmlElement originatingSystem = Tools.Xml.CreateTextXmlElement(doc, label, Application.Info.ProductName);
				if (originatingSystem != null)
				{
					selectionComponent.AppendChild(originatingSystem);
				}
				return selectionComponent;
			}
			return null;
		}

		//--------------------------------------------------------------------------
		// 機能       : Components要素の出力
		// 引数       : doc		ドキュメント
		//			  : callback	BCFComponents処理用デリゲート
		// 戻り値     : Components
		// 備考       : BCF2.0類似
		//--------------------------------------------------------------------------
		public System.Xml.XmlElement BCF20CreateComponentsXml(System.Xml.XmlDocument doc, GetEntityGuidCallback callback)
		{
			if (doc == null || callback == null)
			{
				return null;
			}

			String nameSpace = null;
			if (doc.DocumentElement != null)
			{
				nameSpace = doc.DocumentElement.NamespaceURI;
			}
			System.Xml.XmlElement components = doc.CreateElement("Components", nameSpace);
			System.Xml.XmlElement component;
			if (components != null)
			{
				// BCFに出力するエンティテイ対応のguidリストを取得
				System.Drawing.Color selectedEntityColor = Application.SystemColors.SelectedEntity;
				// The colour is computed once and written as the same hexadecimal ARGB string that
				// BCFCreateComponentsXml produces.
				int val = selectedEntityColor.ToArgb();
				String strColor = val.ToString("X");
				StringCollection guids = new StringCollection();
				foreach (SceneCommentTarget item in TargetEntityIDs)
				{
					// Component要素
					component = doc.CreateElement("Component", nameSpace);
					if (component == null)
					{
						return null;
					}

					String guid;
					guid = null;
					if (callback(item.ExternalID, item.EntityID, ref guid))
					{
						if (!guids.Contains(guid))
						{
							guids.Add(guid);

							component.SetAttribute("IfcGuid", guid);
							component.SetAttribute("Selected", "true");
							component.SetAttribute("Visible", "true");
							component.SetAttribute("Color", strColor);

							// OriginatingSystem要素
							String label = "OriginatingSystem";
							System.Xml.XmlElement originatingSystem = Tools.Xml.CreateTextXmlElement(doc, label, Application.Info.ProductName);
							if (originatingSystem != null)
							{
								component.AppendChild(originatingSystem);
							}
							components.AppendChild(component);
						}
					}
				}
			}

			// Unlike BCFCreateComponentsXml, an empty list still returns the Components element,
			// and a failed callback never makes the result null.
			return components;
		}

		//--------------------------------------------------------------------------
		// 機能       : PerspectiveCameraエレメントの作成
		// 引数       : doc		ドキュメント
		// 戻り値     : PerspectiveCamera
		// 備考       : 
		//--------------------------------------------------------------------------
		public System.Xml.XmlElement BCFCreatePerspectiveCameraXml(System.Xml.XmlDocument doc)
		{
			if (doc == null)
			{
				return null;
			}

			String nameSpace = null;
			if (doc.DocumentElement != null)
			{
				nameSpace = doc.DocumentElement.NamespaceURI;
			}

			// PerspectiveCameraエレメントの作成
			System.Xml.XmlElement cameraElement = doc.CreateElement("PerspectiveCamera", nameSpace);

			// カメラ基準点Element
			PointF viewPoint = View.Position / 1000f;
			// The position is divided by 1000 to match BCFLoadPerspectiveCameraFromXML, which
			// multiplies by 1000.
			System.Xml.XmlElement cameraViewPoint = Tools.Xml.CreatePointFXmlElement(doc, "CameraViewPoint", viewPoint);
			if (cameraViewPoint == null)
			{
				return null;
			}
			cameraElement.AppendChild(cameraViewPoint);

			// カメラ方向Element
			PointF viewVector = View.ViewVector;
			System.Xml.XmlElement cameraDirection = Tools.Xml.CreatePointFXmlElement(doc, "CameraDirection", viewVector);
			if (cameraDirection == null)
			{
				return null;
			}
			cameraElement.AppendChild(cameraDirection);

			// カメラ上方向Element
			PointF verticalVector = View.ViewZVector;
			// The up vector comes from ViewZVector and is written even though the loader ignores
			// it.
			System.Xml.XmlElement cameraUpVector = Tools.Xml.CreatePointFXmlElement(doc, "CameraUpVector", verticalVector);
			if (cameraUpVector == null)
			{
				return null;
			}
			cameraElement.AppendChild(cameraUpVector);

			// 視野角Element
			System.Xml.XmlElement fieldOfView = Tools.Xml.CreateTextXmlElement(doc, "FieldOfView", "60.0");
			// FieldOfView is always the fixed text 60.0, whatever the current view.
			if (fieldOfView == null)
			{
				return null;
			}
			cameraElement.AppendChild(fieldOfView);

			return cameraElement;
		}

		//--------------------------------------------------------------------------
		// 機能       : ClippingPlanesエレメントの作成
		// 引数       : doc		ドキュメント
		// 戻り値     : ClippingPlanes
		// 備考       : 
		//--------------------------------------------------------------------------
		public System.Xml.XmlElement BCFCreateClippingPlanesXml(System.Xml.XmlDocument doc)
		{
			if (doc == null)
			{
				return null;
			}

			String nameSpace = null;
			if (doc.DocumentElement != null)
			{
				nameSpace = doc.DocumentElement.NamespaceURI;
			}

			// ClippingPlanesエレメントの作成
			System.Xml.XmlElement clippingPlanesElement = doc.CreateElement("ClippingPlanes", nameSpace);
			if (clippingPlanesElement == null)
			{
				return null;
			}

			// 切断面情報をViewpointから取得
			CutPlanes cutPlanes = new CutPlanes();
			cutPlanes.SetCutPlaneSettings(CutPlaneSettings);
			int countCutPlanes = cutPlanes.Count;
			// No cut planes yields null, so BCFSave leaves out ClippingPlanes. Every plane is
			// exported, with no six-plane limit applied here.
			if (countCutPlanes == 0)
			{
				return null;
			}

			// ClippingPlaneエレメントの作成
			for (int index = 0; index < countCutPlanes; index++)
			{
				System.Xml.XmlElement cuttingPlane = doc.CreateElement("ClippingPlane", nameSpace);
				if (cuttingPlane != null)
				{
					// 切断面情報
					CutPlane cutPlane = cutPlanes[index];

					PointF cuttingBase;	// 基準点
					// Only the base point is scaled down by 1000, and the normal is written
					// unchanged. This matches the loader, which scales Location but not Direction.
					cuttingBase = cutPlane.Point / 1000f;

					// <ClippingPlane>の基準点
					System.Xml.XmlElement cuttingLocation = Tools.Xml.CreatePointFXmlElement(doc, "Location", cuttingBase);
					if (cuttingLocation != null)
					{
						// A plane is appended only when both Location and Direction were created,
						// so a partial ClippingPlane never reaches the file.
						cuttingPlane.AppendChild(cuttingLocation);

						// <ClippingPlane>の方向
						System.Xml.XmlElement cuttingDirection = Tools.Xml.CreatePointFXmlElement(doc, "Direction", cutPlane.Normal);
						if (cuttingDirection != null)
						{
							cuttingPlane.AppendChild(cuttingDirection);

							// ClippingPlaneエレメントの追加
							clippingPlanesElement.AppendChild(cuttingPlane);
						}
					}
				}
			}

			// 切断面が取得できない場合にはnull
			if (!clippingPlanesElement.HasChildNodes)
			{
				return null;
			}

			return clippingPlanesElement;
		}

		//--------------------------------------------------------------------------
		// 機能       : 別のSceneViewpointからのコピー
		// 引数       : source		コピー元のSceneViewpoint
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void Copy(SceneViewpoint source)
		{
			// vp.guid
			this.Guid = source.Guid;

			// 視点情報
			this.View = source.View;

			// レイヤ単位の透明度
			this.AlphaMode = source.AlphaMode;
			this.AlphaOfResistCoverMode = source.AlphaOfResistCoverMode;
			this.AlphaOfInsulationWrapMode = source.AlphaOfInsulationWrapMode;
			this.AlphaOfCoverMode = source.AlphaOfCoverMode;

			// レイヤ別透明度表示値
			if ((source.LayerOpacities != null))
			{
				// Collection-valued members are cloned, so later edits to the source's collections
				// do not show in this copy. A null source member stays null.
				this.LayerOpacities = source.LayerOpacities.Clone();
			}
			else
			{
				this.LayerOpacities = null;
			}
			if ((source.ExternalLayerOpacities != null))
			{
				this.ExternalLayerOpacities = source.ExternalLayerOpacities.Clone();
			}
			else
			{
				this.ExternalLayerOpacities = null;
			}

			// マークアップ情報
			if ((source.MarkupItems != null))
			{
				this.MarkupItems = source.MarkupItems.Clone();
			}
			else
			{
				this.MarkupItems = null;
			}

			// 切断面情報
			if ((source.CutPlaneSettings != null))
			{
				this.CutPlaneSettings = source.CutPlaneSettings.Clone();
			}
			else
			{
				this.CutPlaneSettings = null;
			}

			// ビューに表示されるエンティティに対応する選択結果
			if ((source.SelectEntities != null))
			{
				// SelectEntities is copied through the EntityKeys constructor instead of Clone.
				this.SelectEntities = new EntityKeys(source.SelectEntities);
			}
			else
			{
				this.SelectEntities = null;
			}

			// 制御点エンティティ
			this.TrackerParamEntity = source.TrackerParamEntity;

			// ビューに表示されるエンティティに対応するBCFのguid,ビューに表示されるハイライトのguid,アクティブエンティティ
			if ((source.commentGuids != null))
			{
				this.commentGuids = source.commentGuids.Clone();
			}
			else
			{
				this.commentGuids = null;
			}

			// ビューに対応するBCFのguidとビューに表示されるエンティティに対応するIfcのguidの変換情報
			if ((source.targetEntityIDs != null))
			{
				// The backing field is read here instead of TargetEntityIDs, so copying does not
				// create an empty target list on the source.
				this.targetEntityIDs = source.targetEntityIDs.Clone();
			}
			else
			{
				this.targetEntityIDs = null;
			}

			return;
		}

		//--------------------------------------------------------------------------
		// 機能       : Clone生成
		// 引数       : 
		// 戻り値     : Clone
		// 備考       : 
		//--------------------------------------------------------------------------
		public SceneViewpoint Clone()
		{
			// Copy overwrites the constructor's fresh GUID and MarkupItems, so the clone carries
			// the source's Guid.
			SceneViewpoint viewpoint = new SceneViewpoint();
			viewpoint.Copy(this);

			return viewpoint;
		}


		//--------------------------------------------------------------------------
		// 機能       : 同値比較
		// 引数       : vp		SceneViewpoint
		// 戻り値     : 真偽
		// 備考       : 
		//--------------------------------------------------------------------------
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(SceneViewpoint vp)
		{
			// vp.guid
			if (String.Compare(Guid, vp.Guid, true) != 0)
			{
				// GUIDs compare case-insensitively. This overload takes a SceneViewpoint and does
				// not override Object.Equals, so code using object equality does not reach it. vp
				// must not be null.
				return false;
			}

			// 視点情報
			if (View != vp.View)
			{
				return false;
			}

			// レイヤ単位の透明度
			if (AlphaMode != vp.AlphaMode)
			{
				return false;
			}
			if (AlphaOfResistCoverMode != vp.AlphaOfResistCoverMode)
			{
				return false;
			}
			if (AlphaOfInsulationWrapMode != vp.AlphaOfInsulationWrapMode)
			{
				return false;
			}
			if (AlphaOfCoverMode != vp.AlphaOfCoverMode)
			{
				return false;
			}

			// レイヤ別透明度表示値
			if (!Opacities.Equals(LayerOpacities, vp.LayerOpacities))
			{
				return false;
			}
			if (!ExternalOpacities.Equals(ExternalLayerOpacities, vp.ExternalLayerOpacities))
			{
				return false;
			}

			// マークアップ情報
			if ((MarkupItems != null))
			{
				// Two null MarkupItems are equal; one null and one set are not.
				if ((vp.MarkupItems != null))
				{
					if (!MarkupItems.Equals(vp.MarkupItems))
					{
						return false;
					}
				}
				else
				{
					return false;
				}
			}
			else if ((vp.MarkupItems != null))
			{
				return false;
			}

			// 切断面情報
			if (!SettingsProvider.Equal(CutPlaneSettings, vp.CutPlaneSettings))
			{
				return false;
			}

			// ビューに表示されるエンティティに対応する選択結果
			if (!EntityKeys.Equals(SelectEntities, vp.SelectEntities))
			{
				return false;
			}

			// 制御点エンティティ
			if (TrackerParamEntity != vp.TrackerParamEntity)
			{
				return false;
			}

			// ビューに表示されるエンティティに対応するBCFのguid,ビューに表示されるハイライトのguid,アクティブエンティティ
			if (!StringCollection.IsEqual(commentGuids, vp.commentGuids))
			{
				return false;
			}

			// ビューに対応するBCFのguidとビューに表示されるエンティティに対応するIfcのguidの変換情報
			if (!TargetEntityIDs.Equals(vp.TargetEntityIDs))
			{
				// Reaching TargetEntityIDs through the property creates an empty target list on
				// either side that had none. Null and empty therefore compare alike, and this
				// comparison can allocate.
				return false;
			}

			return true;
		}

		//--------------------------------------------------------------------------
		// 機能       : VP情報の読み込み
		// 引数       : reader		辞書読み込みクラス
		//			  : key		辞書のトップキー
		// 戻り値     : 
		// 備考       : 
		//--------------------------------------------------------------------------
		public void Read(DictionaryReader reader, string key)
		{
			// Each key is the caller's key with a suffix appended directly, so the key must
			// already end with any separator it needs; Write uses the same names.
			String strMarketupItems;
			String tempKey;
			String layerKey;
			String externalKey;
			String commentGuidKey;

			// vp.guid
			reader.ReadString(key + "vpGUID", ref Guid);//必ず

			// 視点方向を取得
			double d = 0;
			// d is reset to 0 before each read, so if the reader leaves it unchanged, the view
			// gets 0 instead of the previous value.
			reader.ReadDouble(key + "Elevation", ref d);
			View.Elevation = (float)d;

			// 視点のなす角Z軸取得
			d = 0;
			reader.ReadDouble(key + "Direction", ref d);
			View.Direction = (float)d;

			// 視距離(視点から注視点の距離)
			d = 0;
			reader.ReadDouble(key + "Distance", ref d);
			View.Distance = (float)d;

			// ワールド座標の視点位置(センターではなく視点)
			reader.ReadPointF(key + "Position", ref View.Position);
			
			// Write stores these modes as Int32 values under the same keys.
			reader.ReadEnum<ShadingSettings.AlphaModes>(key + "AlphaMode", ref AlphaMode);
			reader.ReadEnum<ShadingSettings.AlphaModes>(key + "AlphaOfResistCoverMode", ref AlphaOfResistCoverMode);
			reader.ReadEnum<ShadingSettings.AlphaModes>(key + "AlphaOfInsulationWrapMode", ref AlphaOfInsulationWrapMode);
			reader.ReadEnum<ShadingSettings.AlphaModes>(key + "AlphaOfCoverMode", ref AlphaOfCoverMode);

			// レイヤ別透明度表示値
			Opacities layerOpacities = new Opacities();
			layerKey = key + "LayerOpacities.";
			layerOpacities.Read(reader, layerKey);
			// An empty opacity set is stored as null, and Write writes nothing for a null set.
			// Null therefore survives a round trip, while a non-null empty set comes back as null.
			if (layerOpacities.Count > 0)
			{
				LayerOpacities = layerOpacities;
			}
			else
			{
				LayerOpacities = null;
			}

			//レイヤ別透明度表示値
			ExternalOpacities externalLayerOpacities = new ExternalOpacities();
			externalKey = key + "ExternalLayerOpacities.";
			externalLayerOpacities.Read(reader, externalKey);
			if (externalLayerOpacities.Count > 0)
			{
				ExternalLayerOpacities = externalLayerOpacities;
			}
			else
			{
				ExternalLayerOpacities = null;
			}

			// マークアップ情報
			MarkupItems = new MarkupItems();
			// MarkupItems and CutPlaneSettings are always replaced by new instances, even when
			// nothing was stored under their keys.
			strMarketupItems = key + "MarkupItems.";
			MarkupItems.Read(reader, strMarketupItems);

			// 切断面情報
			CutPlaneSettings = new SettingsProvider();
			tempKey = key + "CutPlaneSettings.";
			CutPlaneSettings.Read(reader, tempKey);

			// ビューに表示されるエンティティに対応する選択結果
			// "CountSelectEntities"は記録時にはSelectEntities == null ならnull、そうでなければ件数を表したスイッチとして機能している
			// CountSelectEntities < 0				->	null
			//					   = 0				->	選択結果として0件で確定
			//					   > 0				->	選択結果が1件以上ありCountSelectEntitiesが件数
			int countSelectEntities = -1;
			reader.ReadInt32(key + "CountSelectEntities", ref countSelectEntities);
			// -1 is kept when no count was stored, which is how Write records a null
			// SelectEntities. A stored 0 gives an empty, non-null collection.
			if (countSelectEntities >= 0)
			{
				SelectEntities = new EntityKeys();
				for (int index = 0; index < countSelectEntities; index++)
				{
					EntityKey entityKey = EntityKey.Empty;
					reader.ReadEntityKey(String.Format(key + "SelectEntities{0}.", index), ref entityKey);
					// Keys equal to EntityKey.Empty are skipped, so when a stored count is 2 and
					// one key reads back empty, the collection holds 1 entry.
					if (entityKey != EntityKey.Empty)
					{
						SelectEntities.Add(entityKey);
					}
				}
			}
			else
			{
				SelectEntities = null;
			}

			// 制御点エンティティ
			TrackerParamEntity = EntityKey.Empty;
			reader.ReadEntityKey(key + "TrackerParamEntity", ref TrackerParamEntity);

			// ビューに表示されるエンティティに対応するBCFのguid,ビューに表示されるハイライトのguid,アクティブエンティティ
			int countGuids = -1; // ※-1	古い記録形式で記録されたファイルが読み込まれることを考慮している
			reader.ReadInt32(key + "CommengGuidCount", ref countGuids);
			// A count of 0, a missing count and a negative one all give null, consistent with
			// RemoveCommentGuid. Empty strings and duplicates in the stored list are dropped.
			if (countGuids > 0)
			{
				commentGuids = new StringCollection();
				String guid;
				for (int index = 0; index < countGuids; index++)
				{
					guid = null;
					commentGuidKey = key + "CommengGuid" + index;
					reader.ReadString(commentGuidKey, ref guid);
					if (!String.IsNullOrEmpty(guid))
					{
						if (!commentGuids.Contains(guid))
						{
							commentGuids.Add(guid);
						}
					}
				}
			}
			else
			{
				commentGuids = null;
			}

			// ビューに対応するBCFのguidとビューに表示されるエンティティに対応するIfcのguidの変換情報
			String key2 = "SceneCommentTarget.";
			// The property is used so that a missing target list is created before it is read
			// into.
			TargetEntityIDs.Read(reader, key + key2);

			return;
		}


		/// <summary>
		/// Writes the viewpoint under the keys that Read reads.
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			// Keys and their order mirror Read, with each value placed under the caller's key plus
			// a fixed suffix.
			writer.WriteString(key + "vpGUID", Guid);

			writer.WriteDouble(key + "Elevation", View.Elevation);
			writer.WriteDouble(key + "Direction", View.Direction);
			writer.WriteDouble(key + "Distance", View.Distance);
			writer.WritePointF(key + "Position", View.Position);

			// Modes are written as their integer values, which Read reads back with ReadEnum.
			writer.WriteInt32(key + "AlphaMode", (int)AlphaMode);
			writer.WriteInt32(key + "AlphaOfResistCoverMode", (int)AlphaOfResistCoverMode);
			writer.WriteInt32(key + "AlphaOfInsulationWrapMode", (int)AlphaOfInsulationWrapMode);
			writer.WriteInt32(key + "AlphaOfCoverMode", (int)AlphaOfCoverMode);

			// レイヤ別透明度表示値 (the layout Opacities.Read reads)
			if (LayerOpacities != null)
			{
				string layerKey = key + "LayerOpacities.";
				// The count and one ID/Opacity pair per entry are written under index-numbered
				// sub-keys, following the order of LayerOpacities.IDs. For example, two layers
				// give Count 2 and the keys 0.ID, 0.Opacity, 1.ID and 1.Opacity under
				// LayerOpacities.
				writer.WriteInt32(layerKey + "Count", LayerOpacities.Count);
				int i = 0;
				foreach (uint id in LayerOpacities.IDs)
				{
					string arg = layerKey + i.ToString() + ".";
					writer.WriteID(arg + "ID", id);
					writer.WriteInt16(arg + "Opacity", LayerOpacities[id]);
					i++;
				}
			}
			// A null external opacity set, null markup or null cut-plane settings writes no keys
			// at all.
			if (ExternalLayerOpacities != null)
			{
				ExternalLayerOpacities.Write(writer, key + "ExternalLayerOpacities.");
			}

			// マークアップ情報
			if (MarkupItems != null)
			{
				MarkupItems.Write(writer, key + "MarkupItems.");
			}

			// 切断面情報
			if (CutPlaneSettings != null)
			{
				CutPlaneSettings.Write(writer, key + "CutPlaneSettings.");
			}

			// 選択結果: no count stands for null, as Read expects.
			if (SelectEntities != null)
			{
				// A non-null SelectEntities writes its count even when it is 0. Read distinguishes
				// that from the missing count of a null collection.
				writer.WriteInt32(key + "CountSelectEntities", SelectEntities.Count);
				for (int index = 0; index < SelectEntities.Count; index++)
				{
					writer.WriteEntityKey(String.Format(key + "SelectEntities{0}.", index), SelectEntities[index]);
				}
			}
			// The tracker entity is always written, including when it is EntityKey.Empty.
			writer.WriteEntityKey(key + "TrackerParamEntity", TrackerParamEntity);

			// A null collection is written as count 0, which Read turns back into null.
			int countGuids = commentGuids == null ? 0 : commentGuids.Count;
			writer.WriteInt32(key + "CommengGuidCount", countGuids);
			for (int index = 0; index < countGuids; index++)
			{
				writer.WriteString(key + "CommengGuid" + index, commentGuids[index]);
			}

			// The property creates an empty target list when none exists, so there is always a
			// list to write.
			TargetEntityIDs.Write(writer, key + "SceneCommentTarget.");
		}
	}
}
