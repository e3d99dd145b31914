/*
 * Holds one saved display scene and moves it between three forms: a key-value store through Read
 * and Write, a BCF topic folder, and an older serialized layout. For BCF output, SaveBCFFiles has
 * SaveBCFMarkup write markup.bcf and the snapshots, then writes one .bcfv file for each viewpoint
 * that SaveBCFMarkup listed. For BCF input, CreateFromBCF reads the Topic first, then each Comment
 * (loading the viewpoints it refers to), then any Viewpoints element still unloaded, and finally
 * drops the copy of the template viewpoint. The Default* properties forward to Viewpoints.Default,
 * and Convert2023AfterDeserialize moves the older per-scene display fields there. Several backing
 * fields are created lazily, so their getters do not hand back null or empty values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ValleLia.Tools;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

/// <summary>
/// Scene関連クラス
/// </summary>
namespace ValleLia.Shading
{
	#region 表示位置を指定するクラス

	/// <summary>
	/// 表示位置を指定するクラス
	/// </summary>
	[Serializable]
	public partial class Scene : IDisposable
	{
		#region フィールド

		/// <summary>
		/// Backing field for TabName; the TabName setter stores it trimmed and falls back to the
		/// default label, while Copy and Equals use the raw field.
		/// </summary>
		private string tabName;
		private string guid;
		/// <summary>
		/// DateTime.MinValue here means "not set"; the Date getter replaces it with the current
		/// time the first time it is read.
		/// </summary>
		private DateTime date;
		private SceneComments sceneComments;

		/// <summary>
		/// Written as the BCF Topic Title and read back from it for every BCF version.
		/// </summary>
		public string Name;
		/// <summary>
		/// Written as the BCF Description from version 2.0 on; GetCommentLines and
		/// GetShadingScenePanelText split it into lines.
		/// </summary>
		public string Comment;
		/// <summary>
		/// CreateFromBCF copies this from the template scene rather than from the BCF files.
		/// </summary>
		public uint ViewportID;
		/// <summary>
		/// All viewpoints of the scene; Default carries the display settings the legacy Default*
		/// properties forward to, and the BCF code adds one entry for each loaded .bcfv file.
		/// </summary>
		public SceneViewpoints Viewpoints;
		/// <summary>
		/// Owned by this scene: ReleaseResources disposes it, and Copy gives the target its own
		/// Bitmap copy, so two scenes never share one bitmap after Copy.
		/// </summary>
		public Bitmap Thumbnail;
		/// <summary>
		/// Written as the TopicStatus attribute; an empty value is written as a single space.
		/// </summary>
		public string TopicStatus;
		public SceneComment.TopicTypes TopicType;
		public string CreationAuthor;
		/// <summary>
		/// Set to true by CreateFromBCF and whenever BCFCommentSynthesize adds a comment.
		/// </summary>
		public bool IsNew;
		public bool IsAddMode;
		/// <summary>
		/// Not kept by binary serialization, not written by Write, and reset to false by Read.
		/// </summary>
		[NonSerialized]
		public bool IsAddByInterference;
		/// <summary>
		/// The constructor gives 10.0; Read and Write keep it under the key "ViewpointPitch".
		/// </summary>
		public double ViewpointPitch;
		/// <summary>
		/// May be null; Read sets it to null when no stored sphere data can be read, and Write
		/// stores a fresh default instance in its place.
		/// </summary>
		public CelestialSphereInfo CelestialSphereInfo;
		/// <summary>
		/// Not kept by binary serialization nor by Read and Write; CreateFromBCF sets it so an
		/// imported scene is marked for saving.
		/// </summary>
		[NonSerialized]
		public bool NeedSaveByViewer;

		/// <summary>
		/// Backing field for TargetEntityIDs; the getter creates it on first read if it is null.
		/// </summary>
		private SceneCommentTargets targetEntityIDs;

		/// <summary>
		/// This field and the ones below hold the older per-scene display settings; only
		/// Convert2023AfterDeserialize reads them, copying each into Viewpoints.Default.
		/// </summary>
		public ShadingView View;
		public ShadingSettings.AlphaModes AlphaMode;
		public ShadingSettings.AlphaModes AlphaOfResistCoverMode;
		public ShadingSettings.AlphaModes AlphaOfInsulationWrapMode;
		public ShadingSettings.AlphaModes AlphaOfCoverMode;
		public ValleLia.Drawing.Opacities LayerOpacities;
		public ValleLia.Drawing.ExternalOpacities ExternalLayerOpacities;
		public MarkupItems MarkupItems;
		public SettingsProvider CutPlaneSettings;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Scene()
		{
			// Same label the TabName getter falls back to, so an unnamed scene reads the same
			// either way.
			tabName = "タブ";
			TopicType = SceneComment.TopicTypes.Unknown;		//'22/09/26 コンストラクタでは、明示的に指定しないときは、BCF v3.0 の UML 図の既定値「Unknown」にしておく。
			sceneComments = new SceneComments();
			// Assigns through the Guid setter first (a non-empty value is stored as is) and then
			// copies the same string into the backing field.
			guid = Guid = System.Guid.NewGuid().ToString();
			targetEntityIDs = new SceneCommentTargets();
			// Because a new scene gets the current time here, the Date getter's MinValue fallback
			// matters only for data loaded later.
			date = DateTime.Now;
			IsNew = false;
			IsAddMode = false;
			IsAddByInterference = false;
			ViewpointPitch = 10.0;

			//'2013.07.01
			Viewpoints = new SceneViewpoints();
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		private void Destroy()
		{
			// Called from both branches of Dispose(bool).
			ReleaseResources();
		}

		/// <summary>
		/// 内部変数のクリア
		/// </summary>
		private void ReleaseResources()
		{
			// Only the thumbnail bitmap is released; the comments and viewpoints are left as they
			// are.
			if (Thumbnail != null)
				Thumbnail.Dispose();

			GC.KeepAlive(this);
		}

		#region 3D表示範囲やCG情報が保存されている表示保存シーン
		/// <summary>
		/// 表示範囲やCG情報が保存されている表示保存シーンのビューポイント
		/// </summary>
		public SceneCommentTargets TargetEntityIDs
		{
			get
			{
				// Created on demand so callers, including Convert2023AfterDeserialize, receive an
				// empty collection rather than null.
				if( targetEntityIDs == null )
				{
					targetEntityIDs = new SceneCommentTargets();
				}

				return targetEntityIDs;
			}

			set
			{
				targetEntityIDs = value;
			}
		}
		#endregion												//'★★★★★★★★★★★★★★★★ ここまで ★★★★★★★★★★★★★★★★

		#region 表示保存シーン名
		/// <summary>
		/// 表示保存シーン名
		/// </summary>
		public string TabName
		{
			get
			{
				// The fallback label is returned without being stored, so the field stays empty.
				if (String.IsNullOrEmpty(tabName))
				{
					GC.KeepAlive(this);
					return "タブ";
				}

				return tabName;
			}

			set
			{
				// Example: "  Plan  " is stored as "Plan"; "   " or null becomes the default
				// label.
				if (value != null) value = value.Trim();

				if (String.IsNullOrEmpty(value))
				{
					value = "タブ";
				}

				tabName = value;
			}
		}
		#endregion

		#region GUID
		/// <summary>
		/// GUID
		/// </summary>
		public string Guid
		{
			get
			{
				// The generated GUID is stored, so every later read returns the same string.
				if (String.IsNullOrEmpty(guid))
				{
					guid = System.Guid.NewGuid().ToString();
				}

				GC.KeepAlive(this);

				return guid;
			}

			set
			{
				// Null or empty input gets a new GUID, so a Guid can't be cleared;
				// SetBCFTopicFromXML relies on this when a Guid attribute value is null.
				if (String.IsNullOrEmpty(value))
				{
					value = System.Guid.NewGuid().ToString();
				}

				guid = value;
			}
		}

		#endregion

		#region 作成日時
		/// <summary>
		/// 作成日時
		/// </summary>
		public DateTime Date
		{
			get
			{
				// The substituted time is stored, so the first read fixes the value; Read can
				// produce MinValue when the stored number is 0.
				if (date == DateTime.MinValue)
				{
					date = DateTime.Now;
				}

				GC.KeepAlive(this);
				return date;
			}

			set
			{
				date = value;
			}
		}
		#endregion

		#region ShadingSceneCommentsプロパティ
		/// <summary>
		/// ShadingSceneCommentsプロパティ
		/// </summary>
		public SceneComments SceneComments
		{
			get
			{
				// Created on demand; Read replaces the field with a freshly read collection.
				if (sceneComments == null)
				{
					sceneComments = new SceneComments();
				}
				return sceneComments;
			}

			set
			{
				sceneComments = value;
			}
		}
		#endregion

		#region ＜＜＜ 後方互換 ＞＞＞

		#region 3D表示範囲やCG情報が保存されている表示保存シーンの既定のビューポイント
		/// <summary>
		/// 3D表示範囲やCG情報が保存されている表示保存シーンの既定のビューポイント
		/// </summary>
		public SceneCommentTargets DefaultTargetEntityIDs
		{
			get
			{
				// Every Default* property reads Viewpoints.Default on each call, with no null
				// check on Viewpoints; SetBCFCommentViewpointsFromXML uses an empty result here to
				// decide whether to load viewpoint.bcfv for BCF 1.x.
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); SceneCommentTargets ids = vp.TargetEntityIDs; GC.KeepAlive(this); return ids;
			}

			set
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); vp.TargetEntityIDs = value; GC.KeepAlive(this);
			}
		}
		#endregion

		#region 3D表示範囲やCG情報が保存されている表示保存シーンの既定のビューポイント
		/// <summary>
		/// 3D表示範囲やCG情報が保存されている表示保存シーンの既定のビューポイント
		/// </summary>
		public ShadingView DefaultView
		{
			get
			{
				// Getting and setting go straight to the default viewpoint; the scene's own View
				// field is read only by Convert2023AfterDeserialize.
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.View;
			}

			set
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); vp.View = value;
			}
		}
		#endregion

		#region AlphaModeプロパティ
		/// <summary>
		/// AlphaModeプロパティ
		/// </summary>
		public ShadingSettings.AlphaModes DefaultAlphaMode						//'2013.06.06
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.AlphaMode;
			}

			set
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); vp.AlphaMode = value;
			}
		}
		#endregion

		#region AlphaOfResistCoverModeプロパティ
		/// <summary>
		/// AlphaOfResistCoverModeプロパティ
		/// </summary>
		public ShadingSettings.AlphaModes DefaultAlphaOfResistCoverMode			//'2013.06.06
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.AlphaOfResistCoverMode;
			}

			set
			{
				SceneViewpoint vp =  Viewpoints.Default; GC.KeepAlive(this); vp.AlphaOfResistCoverMode = value;
			}
		}
		#endregion

		#region AlphaOfInsulationWrapModeプロパティ
		/// <summary>
		/// AlphaOfInsulationWrapModeプロパティ
		/// </summary>
		public ShadingSettings.AlphaModes DefaultAlphaOfInsulationWrapMode		//'2013.06.06
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.AlphaOfInsulationWrapMode;
			}

			set
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); vp.AlphaOfInsulationWrapMode = value;
			}
		}
		#endregion

		#region AlphaOfCoverModeプロパティ
		/// <summary>
		/// AlphaOfCoverModeプロパティ
		/// </summary>
		public ShadingSettings.AlphaModes DefaultAlphaOfCoverMode				//'2013.06.28
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.AlphaOfCoverMode;
			}

			set
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); vp.AlphaOfCoverMode = value;
			}
		}
		#endregion

		#region The opacities of all layers プロパティ
		/// <summary>
		/// The opacities of all layers プロパティ
		/// </summary>
		public ValleLia.Drawing.Opacities DefaultLayerOpacities                                   //'2013.07.01
		{
			// This property and the three below it have no setter; to replace these values, set
			// them on DefaultViewpoint.
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.LayerOpacities;
			}
		}
		#endregion

		#region The opacities of all external layers プロパティ							//'2012.05.29
		/// <summary>
		/// The opacities of all external layers プロパティ
		/// </summary>
		public ValleLia.Drawing.ExternalOpacities DefaultExternalLayerOpacities                   //'2013.07.01
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.ExternalLayerOpacities;
			}
		}
		#endregion

		#region The layers to exclude from markup プロパティ
		/// <summary>
		/// The layers to exclude from markup プロパティ
		/// </summary>
		public MarkupItems DefaultMarkupItems                                    //'2013.07.01
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.MarkupItems;
			}
		}
		#endregion

		#region 切断面の設定に関する属性 プロパティ
		/// <summary>
		/// 切断面の設定に関する属性 プロパティ
		/// </summary>
		public SettingsProvider DefaultCutPlaneSettings                           //'2013.07.01
		{
			get
			{
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this); return vp.CutPlaneSettings;
			}
		}
		#endregion

		#endregion

		#region DefaultViewpoint プロパティ

		/// <summary>
		/// The DefaultViewpoint プロパティ
		/// </summary>
		public SceneViewpoint DefaultViewpoint
		{
			get
			{
				// The same entry the Default* properties forward to.
				SceneViewpoint vp = Viewpoints.Default; GC.KeepAlive(this);
				return vp;
			}
		}
		#endregion

		#region CurrentViewpoint プロパティ

		/// <summary>
		/// The CurrentViewpoint プロパティ
		/// </summary>
		public SceneViewpoint CurrentViewpoint
		{
			get
			{
				// Which entry is current is kept by Viewpoints.CurrentIndex; CreateFromBCF resets
				// it to 0 after import.
				SceneViewpoint vp = Viewpoints.Current; GC.KeepAlive(this);

				return vp;
			}
		}
		#endregion

		#region CurrentViewpointIndex プロパティ

		/// <summary>
		/// The CurrentViewpointIndex プロパティ
		/// </summary>
		public int CurrentViewpointIndex{
			get
			{
				int index = Viewpoints.CurrentIndex; GC.KeepAlive(this);

				return index;
			}
			set
			{
				// Any range check on the index is up to SceneViewpoints.
				Viewpoints.CurrentIndex = value; GC.KeepAlive(this);
			}
		}

		#endregion

		#region BCF

		#region BCF用XMLDocument作成メソッド

        /// <summary>
        /// BCF用XMLDocument作成メソッド
        /// </summary>
        /// <param name="doc">XmlDocument</param>
        /// <param name="docFilename">docFileName</param>
        /// <param name="docDate">docDate</param>
        /// <returns>XmlElement</returns>
        private System.Xml.XmlElement CreateBCFMarkupHeaderXmlElement(System.Xml.XmlDocument doc, string docFilename, System.DateTime docDate)
		{
			// A null document gives null; any child that can't be built also makes the whole
			// header null, so callers only check the header itself.
			if (doc == null) return null;

			//1.header
			string namespaceURI = null;

			// The new elements take the namespace of the existing root, so they match it; with no
			// root element the namespace stays null.
			if (doc.DocumentElement != null)
			{
				namespaceURI = doc.DocumentElement.NamespaceURI;
			}

			System.Xml.XmlElement header = doc.CreateElement("Header", namespaceURI);

			{
				System.Xml.XmlElement fileElement = doc.CreateElement("File", namespaceURI);

				// The IfcProject attribute is always written, with an empty value.
				fileElement.SetAttribute("IfcProject", "");

				{
					System.Xml.XmlElement filenameElement = Xml.CreateTextXmlElement(doc, "Filename", docFilename);

					if (filenameElement == null) return null;

					fileElement.AppendChild(filenameElement);
				}

				{
					// An unset document date becomes the time of export.
					if (docDate == DateTime.MinValue)
					{
						docDate = DateTime.Now;
					}

					// The implicit DateTime to DateTimeOffset conversion uses the local offset for
					// Local and Unspecified values and a zero offset for Utc values.
					DateTimeOffset dateOffset = docDate;

					System.Xml.XmlElement dateElement = Xml.CreateISO8601DateXmlElement(doc, "Date", dateOffset);

					if (dateElement == null) return null;

					fileElement.AppendChild(dateElement);
				}

				// Resulting shape: Header > File(IfcProject) > Filename, Date.
				header.AppendChild(fileElement);
			}

			GC.KeepAlive(this);

			return header;
		}

		#endregion															//★★★★★★★★★★★★★★★★ ここまで ★★★★★★★★★★★★★★★★

		#region BCF用TopicXml要素作成メソッド

		/// <summary>
		/// BCF用TopicXml要素作成メソッド
		/// </summary>
        /// <param name="doc">XmlDocument</param>
        /// <param name="order">order</param>
        /// <param name="bcfVer">BCFVersion</param>
        /// <returns>XmlElement</returns>
		private System.Xml.XmlElement CreateBCFMarkupTopicXmlElement(System.Xml.XmlDocument doc, int order, BCFVersion bcfVer)
		{
			// Builds a Topic element; null when the document is null or any child can't be built,
			// and SaveBCFMarkup then writes nothing.
			if (doc == null) return null;

			//Topic
			string namespaceURI = null;

			if (doc.DocumentElement != null)
			{
				namespaceURI = doc.DocumentElement.NamespaceURI;
			}

			System.Xml.XmlElement topic = doc.CreateElement("Topic", namespaceURI);

			{
				// Reading Guid creates the scene's GUID here if it has none yet, so the exported
				// topic always carries one.
				topic.SetAttribute("Guid", this.Guid);

				// Older versions get a Topic with only the Guid attribute; TopicType and
				// TopicStatus are added only when this version test passes.
				if (bcfVer.IsHigher("2.0", true))
				{
					// The enum name is written; SetBCFTopicFromXML parses it back ignoring case.
					topic.SetAttribute("TopicType", ((SceneComment.TopicTypes)TopicType).ToString());

					string strStatus = this.TopicStatus;

					// Ensures the attribute never carries an empty string.
					if (string.IsNullOrEmpty(strStatus)) strStatus = " ";

					topic.SetAttribute("TopicStatus", strStatus);
				}
			}

			//  Title
			{
				// Name is written for every version and is the only child element older versions
				// receive.
				System.Xml.XmlElement title = Xml.CreateTextXmlElement(doc, "Title", Name);

				if (title == null) return null;

				topic.AppendChild(title);
			}

			//Ver2.0以降項目
			if (bcfVer.IsHigher("2.0", true))
			{
				{
					//Description
					System.Xml.XmlElement description = Xml.CreateTextXmlElement(doc, "Description", Comment);

					if (description == null) return null;

					topic.AppendChild(description);
				}

				{
					//Index
					System.Xml.XmlElement index = Xml.CreateTextXmlElement(doc, "Index", (order).ToString());

					if (index == null) return null;

					topic.AppendChild(index);
				}

				{
					//CreationDate
					DateTimeOffset date = Date;

					System.Xml.XmlElement creationDate = Xml.CreateISO8601DateXmlElement(doc, "CreationDate", date);

					if (creationDate == null) return null;

					topic.AppendChild(creationDate);
				}

				{
					System.Xml.XmlElement creationAuthor = Xml.CreateTextXmlElement(doc, "CreationAuthor", CreationAuthor);

					if (creationAuthor == null) return null;

					topic.AppendChild(creationAuthor);
				}

				{
					//ModifiedDate
					DateTimeOffset date = this.Date;

					System.Xml.XmlElement modifiedDate = Xml.CreateISO8601DateXmlElement(doc, "ModifiedDate", date);

					if (modifiedDate == null) return null;

					topic.AppendChild(modifiedDate);
				}

				{
					//ModifiedAuthor
					System.Xml.XmlElement modifiedAuthor = Xml.CreateTextXmlElement(doc, "ModifiedAuthor", CreationAuthor);

					if (modifiedAuthor == null) return null;

					topic.AppendChild(modifiedAuthor);
				}

				{
					//Labels
					System.Xml.XmlElement labels;

					string nodeName;

					nodeName = "Labels";

					// TabName is non-empty because of its fallback; SetBCFTopicFromXML has no
					// branch for Labels, so an imported scene keeps the default tab label.
					labels = Xml.CreateTextXmlElement(doc, nodeName, TabName);
					
					if (labels == null)
					{
						return null;
					}

					topic.AppendChild(labels);
				}
			}

			GC.KeepAlive(this);

			return topic;
		}
		#endregion

		#region BCF用XmlノードからSceneデータ作成メソッド

		/// <summary>
		/// BCF用XmlノードからSceneデータ作成メソッド
		/// </summary>
		/// <param name="scene"></param>
		/// <param name="xmlNode"></param>
		/// <param name="bcfVer"></param>
		/// <param name="sceneIndex"></param>
		/// <returns></returns>
		private static bool SetBCFTopicFromXML(Scene scene, System.Xml.XmlNode xmlNode, BCFVersion bcfVer, ref string sceneIndex)
		{
			// Returns false for null arguments, a node not named Topic (case ignored), an invalid
			// version, or a node that is not an element; otherwise returns true, even if the Topic
			// has no children.
			if (scene != null && xmlNode != null)
			{
				if (string.Compare(xmlNode.Name, "Topic", true) == 0 && bcfVer.Valid)
				{
					System.Xml.XmlElement topic = xmlNode as System.Xml.XmlElement;

					if (topic == null) return false;

					foreach (System.Xml.XmlAttribute attribute in topic.Attributes)
					{
						if (string.Compare(attribute.Name, "Guid", true) == 0)
						{
							if (attribute.Value != null)
							{
								// GUIDs are stored in lower case, the same form
								// Guid.NewGuid().ToString() produces for new scenes.
								scene.Guid = attribute.Value.ToLower();
							}
							else
							{
								// A null value goes through the Guid setter, which gives the scene
								// a new GUID.
								scene.Guid = attribute.Value;
							}
						}
						else if (string.Compare(attribute.Name, "TopicType", true) == 0)
						{
							// Case is ignored; on failure Enum.TryParse sets the out field to the
							// enum's zero value, so unreadable text does not keep the previous
							// TopicType.
							Enum.TryParse<SceneComment.TopicTypes>(attribute.Value, true, out scene.TopicType);
						}
						else if (string.Compare(attribute.Name, "TopicStatus", true) == 0)
						{
							scene.TopicStatus = attribute.Value;
						}
					}

					DateTime now = DateTime.Now;

					// The import time is the fallback creation date; it is replaced only by a
					// CreationDate that parses, which older versions never read.
					scene.date = now;

					foreach (System.Xml.XmlNode childNode in topic.ChildNodes)
					{
						System.Xml.XmlElement childElement = childNode as System.Xml.XmlElement;

						if (childElement == null)
							continue;

						string value = null;

						// Elements with child elements but no direct text are skipped; an empty
						// element gives "".
						if (!TryGetXmlElementText(childElement, ref value))
							continue;

						//４章	Editor's Copy	04/16/2018	Page 73
						//4.2.1.１	Title
						if (string.Compare(childElement.Name, "Title", true) == 0)
						{
							// Title is read for every version; the branches below are read only
							// when the version is not 1.x.
							scene.Name = value;
						}
						else if (!bcfVer.Ver1)
						{
							if (string.Compare(childElement.Name, "CreationDate", true) == 0)
							{
								DateTime tmp;

								// DateTime.TryParse follows the current culture, and an ISO 8601
								// string with an offset is converted to local time.
								if (DateTime.TryParse(value, out tmp))
								{
									scene.date = tmp;
								}
							}
							else if (string.Compare(childElement.Name, "CreationAuthor", true) == 0)
							{
								scene.CreationAuthor = value;
							}
							else if (string.Compare(childElement.Name, "Description", true) == 0)
							{
								// The text goes through StringConvert.ReplaceLFtoCRLF before it is
								// stored in Comment.
								scene.Comment = ValleLia.Math.StringConvert.ReplaceLFtoCRLF(value);
							}
							else if (string.Compare(childElement.Name, "Index", true) == 0)
							{
								int index;
								// Only text that parses as an int is passed back, and it is passed
								// unchanged: " 5 " comes back as " 5 ", while "x" leaves
								// sceneIndex as it was.
								if (int.TryParse(value, out index))
								{
									sceneIndex = value;
								}
							}
						}
					}

					return true;
				}
			}

			return false;
		}
		#endregion

		#region BCF用XmlノードからSceneCommentデータ作成メソッド

		/// <summary>
		/// BCF用XmlノードからSceneCommentデータ作成メソッド
		/// </summary>
        /// <param name="scene">Scene</param>
        /// <param name="xmlNode">xmlNode</param>
        /// <param name="xmlNodeList">xmlNodeList</param>
        /// <param name="bcfVer">BCFVersion</param>
        /// <param name="folder">folder</param>
        /// <param name="templateViewpoint">templateViewpoint</param>
        /// <param name="viewpointOrder">viewpointOrder</param>
        /// <param name="callback">GetEntityIDCallback</param>
        /// <returns>bool</returns>
        private static bool SetBCFCommentViewpointsFromXML(Scene scene, System.Xml.XmlNode xmlNode, System.Xml.XmlNodeList xmlNodeList, BCFVersion bcfVer, string folder, SceneViewpoint templateViewpoint, SortedList<int, string> viewpointOrder, GetEntityIDCallback callback)
		{
			// Builds one SceneComment from a Comment element, links it to the viewpoint it names
			// (loading that viewpoint's .bcfv into a clone of templateViewpoint if needed), and
			// adds it to the scene. Returns false without adding anything when the node is not a
			// valid Comment or, for older versions, belongs to another Topic.
			if (scene != null && xmlNode != null)
			{
				if (string.Compare(xmlNode.Name, "Comment", true) == 0 && bcfVer.Valid)
				{
					System.Xml.XmlElement comment = xmlNode as System.Xml.XmlElement;
                    if (comment == null) return false;

                    SceneComment sceneComment = new SceneComment();

                    // Only the first Guid attribute is used; without one, the comment keeps the
                    // GUID SceneComment gives it.
                    foreach (System.Xml.XmlAttribute attribute in comment.Attributes)
					{
						if (string.Compare(attribute.Name, "Guid", true) == 0)
						{
							if (attribute.Value != null)
							{
								sceneComment.Guid = attribute.Value.ToLower();
							}
							else
							{
								sceneComment.Guid = attribute.Value;
							}

							break;
						}
					}

					string bcfvfile = null;
					string guid = null;

                    int viewpointIndex = -1;

                    // BCF 1.x has one viewpoint.bcfv for each topic, loaded into the default
                    // viewpoint only while that viewpoint's target IDs are still empty.
                    if (bcfVer.Ver1)
                    {
                        bcfvfile = Path.Combine(folder, "viewpoint.bcfv");

                        if (scene.DefaultTargetEntityIDs.Count == 0)
                        {
                            scene.Viewpoints.Default.BCFLoad(bcfVer, bcfvfile, null, callback);
                        }
                    }
                    else
                    {
                        // Later versions first take the first Viewpoints element with a Guid
                        // attribute; its GUID is kept as the preferred one, and its snapshot
                        // becomes the comment's picture.
                        guid = SetBCFViewpointsFromXML(xmlNodeList, null, sceneComment, folder, ref bcfvfile, ref viewpointIndex);
                    }

                    System.DateTime minDate = System.Windows.Forms.DateTimePicker.MinimumDateTime;

					// A comment without a Date that parses keeps the DateTimePicker minimum, so
					// date sorting puts it first.
					sceneComment.Date = minDate;

                    //既定値
                    sceneComment.Comment = "(コメントなし)";

                    foreach (System.Xml.XmlNode childNode in comment.ChildNodes)
					{
						System.Xml.XmlElement childElement = childNode as System.Xml.XmlElement;
						if (childElement == null) continue;

						//まずはGUIDチェック
						if (bcfVer.IsLower("2.0", true))
						{
							if (string.Compare(childElement.Name, "Topic", true) == 0)
							{
								string str = null;

								foreach (System.Xml.XmlAttribute attribute in childElement.Attributes)
								{
									if (string.Compare(attribute.Name, "Guid", true) == 0)
									{
										str = attribute.Value;
										break;
									}
								}

								// Case is ignored; a Topic child without a Guid attribute also
								// fails this test, because null does not compare equal to the
								// scene GUID.
								if (string.Compare(scene.Guid, str, true) != 0) //Topic Guidが一致しないときは、そのコメントは無視する。
								{
									return false;
								}

							}
						}

						//ver2.0, 2.1, 3.0

						if (bcfVer.IsHigher("2.0", true))
						{
							// From version 2.0 on, a Viewpoint child gives the GUID of the
							// Viewpoints element the comment refers to.
							if (string.Compare(childElement.Name, "Viewpoint", true) == 0)
							{
								string tmp = null;

								foreach (System.Xml.XmlAttribute attribute in childElement.Attributes)
								{
									if (string.Compare(attribute.Name, "Guid", true) == 0)
									{
										tmp = attribute.Value;
										break;
									}
								}

                                if (!string.IsNullOrEmpty(tmp))
                                {
                                    //すでに無視したviewpointかどうかのチェック

                                    SceneViewpoint viewpoint = scene.Viewpoints.Find(tmp);

                                    // A comment without a GUID can't be linked, so it falls
                                    // through to the loading path below.
                                    if (viewpoint != null && !string.IsNullOrEmpty(sceneComment.Guid))
                                    {
                                        // When the preferred GUID from the first pick differs, the
                                        // lookup is repeated for the found viewpoint so the
                                        // picture matches it; if that finds nothing, the picture
                                        // is dropped.
                                        if (guid != null && viewpoint.Guid != guid)
                                        {
                                            //tmpとguidが異なる時、xmlのvp guidは同一Scene 内で重複している。
                                            //優先guidと一致しない場合は、正しいviewpointを検索する。
                                            viewpointIndex = -1;
                                            guid = SetBCFViewpointsFromXML(xmlNodeList, viewpoint.Guid, sceneComment, folder, ref bcfvfile, ref viewpointIndex);
                                            if (string.IsNullOrEmpty(guid))
                                                sceneComment.Thumbnail = null;
                                        }
                                        
                                        viewpoint.AddCommentGuid(sceneComment.Guid);
                                        continue;
                                    }
                                }

                                viewpointIndex = -1;
                                // With tmp null (a Viewpoint element without Guid), the first
                                // Viewpoints element is used; each call replaces the comment's
                                // picture and resets bcfvfile and viewpointIndex.
                                guid = SetBCFViewpointsFromXML(xmlNodeList, tmp, sceneComment, folder, ref bcfvfile, ref viewpointIndex);

                                // A new viewpoint starts as a clone of the template, so settings
                                // the .bcfv doesn't carry come from the template; if BCFLoad
                                // fails, the viewpoint is discarded and the comment is not linked.
                                if (!string.IsNullOrEmpty(guid) && scene.Viewpoints.Find(guid) == null)
                                {
                                    SceneViewpoint viewpoint = templateViewpoint.Clone();

                                    if (viewpoint.BCFLoad(bcfVer, bcfvfile, guid, callback))
                                    {
                                        // Setting a SortedList through its indexer replaces the
                                        // entry: if two Viewpoints elements have Index 1, the one
                                        // loaded later keeps position 1.
                                        if (viewpointIndex >= 0)
                                            viewpointOrder[viewpointIndex] = guid;

                                        scene.Viewpoints.Add(viewpoint, false);
                                        if (!string.IsNullOrEmpty(sceneComment.Guid))
                                        {
                                            // The comment is linked through Viewpoints.Last after
                                            // the Add call.
                                            scene.Viewpoints.Last.AddCommentGuid(sceneComment.Guid);
                                        }
                                    }
                                }

                                // Viewpoint children never reach the text handling below.
                                continue;
							}
						}

						string value = null;

						if (!TryGetXmlElementText(childElement, ref value))
							continue;

						if (string.Compare(childElement.Name, "Date", true) == 0)
						{
							DateTime tmp;
							if (DateTime.TryParse(value, out tmp))
							{
								sceneComment.Date = tmp;
							}
						}
						else if (string.Compare(childElement.Name, "Author", true) == 0)
						{
							sceneComment.Author = value;
						}
						else if (string.Compare(childElement.Name, "Comment", true) == 0)
						{
							// Empty text keeps the "(コメントなし)" placeholder.
							if (!string.IsNullOrEmpty(value))
							{
								sceneComment.Comment = ValleLia.Math.StringConvert.ReplaceLFtoCRLF(value);
							}
						}
					}

                    // The comment is added even if no viewpoint was linked to it.
                    scene.SceneComments.Add(sceneComment);

                    if (bcfVer.Ver1)
                    {
                        // For BCF 1.x, every comment belongs to the default viewpoint.
                        scene.Viewpoints.Default.AddCommentGuid(sceneComment.Guid);
                    }
                    else
                    {
                        //xml + cgが取り込めたのかどうかのチェック

                        if (!scene.Viewpoints.ContainsCommentGuid(sceneComment.Guid))
                        {
                            sceneComment.Thumbnail = null;
                        }
                    }

                    return true;
				}
			}
			return false;
		}

        /// <summary>
        /// BCF用Viewpointsノードからサムネイルとビューポイントファイルを取得するメソッド
        /// </summary>
        /// <param name="xmlNodeList">xmlNodeList</param>
        /// <param name="guid">ビューポイントのGUID（nullのときは最初のもの）</param>
        /// <param name="sceneComment">SceneComment</param>
        /// <param name="folder">folder</param>
        /// <param name="bcfvfile">bcfvfile</param>
        /// <param name="viewpointIndex">viewpointIndex</param>
        /// <returns>見つかったビューポイントのGUID</returns>
        private static string SetBCFViewpointsFromXML(System.Xml.XmlNodeList xmlNodeList, string guid, SceneComment sceneComment, string folder, ref string bcfvfile, ref int viewpointIndex)
        {
            // Without an existing folder, returns null and leaves bcfvfile and viewpointIndex
            // unchanged.
            if (xmlNodeList != null && sceneComment != null && !string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                // The defaults are reset before the search, so a failed lookup still leaves
                // bcfvfile pointing to folder\viewpoint.bcfv and the index at -1.
                viewpointIndex = -1;

                bcfvfile = Path.Combine(folder, "viewpoint.bcfv");

                System.Xml.XmlElement viewpoint = null;
                string outGuid = null;

                //XML読み込み 
                foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                {
                    if (string.Compare(xmlNode.Name, "Viewpoints", true) != 0)
                        continue;

                    System.Xml.XmlElement element = xmlNode as System.Xml.XmlElement;
                    if (element == null)
                        continue;

                    foreach (System.Xml.XmlAttribute attribute in element.Attributes)
                    {
                        if (string.Compare(attribute.Name, "Guid", true) == 0)
                        {
                            // The GUID comparison ignores case; elements without a Guid attribute
                            // can never be picked.
                            if (guid == null || string.Compare(guid, attribute.Value, true) == 0)
                            {
                                viewpoint = element;
                                outGuid = attribute.Value;
                                break;
                            }
                        }
                    }

                    if (viewpoint != null)
                        break;
                }

                // When nothing matches, the comment's picture is left unchanged.
                if (viewpoint == null)
                    return null;

                Bitmap thumbnail = null;

                ParseBCFViewpointsContents(viewpoint, folder, ref thumbnail, ref bcfvfile, ref viewpointIndex);

                // An element without a readable Snapshot sets the comment's picture to null.
                sceneComment.Thumbnail = thumbnail;

                // The attribute value is returned in its original case.
                return outGuid;
            }

            return null;
        }

        /// <summary>
        /// Xml要素のテキスト取得メソッド
        /// </summary>
        /// <param name="xmlElement">xmlElement</param>
        /// <param name="value">テキスト</param>
        /// <returns>取得できたときはtrue</returns>
        /// <summary>
        /// BCF用Viewpoints要素の内容取得: the .bcfv file (Viewpoint), the picture (Snapshot) and
        /// the order (Index) of one Viewpoints element of a markup.bcf. A value the element
        /// lacks leaves its argument as it was; a snapshot that cannot be read gives no picture.
        /// </summary>
        /// <param name="viewpoints">Viewpoints要素</param>
        /// <param name="folder">トピックのフォルダ</param>
        /// <param name="thumbnail">スナップショット画像</param>
        /// <param name="bcfvfile">ビューポイントファイルのパス</param>
        /// <param name="viewpointIndex">ビューポイントの順番</param>
        private static void ParseBCFViewpointsContents(System.Xml.XmlElement viewpoints, string folder, ref Bitmap thumbnail, ref string bcfvfile, ref int viewpointIndex)
        {
            // Only Viewpoint, Snapshot and Index children are used; children without direct text,
            // or with empty text, are skipped.
            foreach (System.Xml.XmlNode childNode in viewpoints.ChildNodes)
            {
                System.Xml.XmlElement childElement = childNode as System.Xml.XmlElement;
                string value = null;
                if (childElement == null || !TryGetXmlElementText(childElement, ref value) || string.IsNullOrEmpty(value))
                {
                    continue;
                }
                value = value.Trim();
                if (string.Compare(childElement.Name, "Viewpoint", true) == 0)
                {
                    // Path.Combine returns value itself when value is an absolute path, so the
                    // file may lie outside the folder.
                    bcfvfile = Path.Combine(folder, value);
                }
                else if (string.Compare(childElement.Name, "Snapshot", true) == 0)
                {
                    string snapshot = Path.Combine(folder, value);
                    if (File.Exists(snapshot))
                    {
                        try
                        {
                            // Copied, so the file is not kept open.
                            using (Image image = Image.FromFile(snapshot))
                            {
                                thumbnail = new Bitmap(image);
                            }
                        }
                        catch (Exception)
                        {
                            // An unreadable image also clears any picture set earlier in this
                            // element.
                            thumbnail = null;
                        }
                    }
                }
                else if (string.Compare(childElement.Name, "Index", true) == 0)
                {
                    int index;
                    if (int.TryParse(value, out index))
                    {
                        // Example: <Index>2</Index> sets viewpointIndex to 2; text that is not a
                        // number leaves it unchanged.
                        viewpointIndex = index;
                    }
                }
            }
        }

        /// <summary>
        /// BCFマークアップ出力: writes markup.bcf (header, topic, comments and, from BCF 2.0, one
        /// Viewpoints element a viewpoint) with the snapshots into the topic's folder, and lists
        /// the .bcfv file each viewpoint is to be saved to. Null when the markup cannot be made.
        /// </summary>
        private SceneViewpoints SaveBCFMarkup(string folder, string docFilename, DateTime docDate, int order, BCFVersion bcfVer, BCFViewpointInfos bcfViewpointInfos)
        {
            // The markup is built in memory and saved last, but snapshots may already be on disk
            // when null is returned.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // XML declaration with version 1.0, UTF-8 encoding and standalone="yes".
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            // The root has no namespace, so the header and topic builders, which copy the root's
            // namespace, make unqualified elements.
            System.Xml.XmlElement markup = doc.CreateElement("Markup");
            doc.AppendChild(markup);

            System.Xml.XmlElement header = CreateBCFMarkupHeaderXmlElement(doc, docFilename, docDate);
            System.Xml.XmlElement topic = CreateBCFMarkupTopicXmlElement(doc, order, bcfVer);
            // Both parts are built before either is added, so a failure leaves the markup without
            // either one.
            if (header == null || topic == null)
            {
                return null;
            }
            markup.AppendChild(header);
            markup.AppendChild(topic);

            // The topic's own snapshot.
            if (this.Thumbnail != null)
            {
                // For later versions, a comment picture on viewpoint 0 is saved under this same
                // name below and replaces this file.
                this.Thumbnail.Save(Path.Combine(folder, "snapshot.png"), System.Drawing.Imaging.ImageFormat.Png);
            }

            if (bcfVer.Ver1)
            {
                // BCF 1.x: one viewpoint.bcfv for the topic, every comment on it.
                foreach (SceneComment comment in this.SceneComments)
                {
                    // BCF 1.x comments carry no viewpoint reference.
                    System.Xml.XmlElement commentElement = comment.CreateBCFMarkupCommentXmlElement(doc, this.Guid, null, bcfVer);
                    if (commentElement == null)
                    {
                        return null;
                    }
                    markup.AppendChild(commentElement);
                }
                // BCF 1.x lists only the default viewpoint, mapped to viewpoint.bcfv.
                BCFViewpointInfo info = new BCFViewpointInfo();
                info.Guid = this.Viewpoints.Default.Guid;
                info.Path = "viewpoint.bcfv";
                bcfViewpointInfos.Add(info);
            }
            else
            {
                foreach (SceneComment comment in this.SceneComments)
                {
                    // The viewpoint whose list holds this comment's GUID; with none, the comment
                    // is written without a viewpoint GUID.
                    SceneViewpoint viewpoint = this.Viewpoints.GetViewpoint(comment.Guid);
                    System.Xml.XmlElement commentElement = comment.CreateBCFMarkupCommentXmlElement(doc, this.Guid, viewpoint == null ? null : viewpoint.Guid, bcfVer);
                    if (commentElement == null)
                    {
                        return null;
                    }
                    markup.AppendChild(commentElement);
                }
                for (int index = 0; index < this.Viewpoints.Count; index++)
                {
                    SceneViewpoint viewpoint = this.Viewpoints[index];
                    // Example: indices 0, 1 and 2 give viewpoint.bcfv, viewpoint1.bcfv and
                    // viewpoint2.bcfv.
                    string bcfvName = index == 0 ? "viewpoint.bcfv" : "viewpoint" + index.ToString() + ".bcfv";
                    System.Xml.XmlElement viewpointsElement = doc.CreateElement("Viewpoints");
                    viewpointsElement.SetAttribute("Guid", viewpoint.Guid);
                    viewpointsElement.AppendChild(Xml.CreateTextXmlElement(doc, "Viewpoint", bcfvName));

                    // The picture of the first comment on the viewpoint, else the topic's.
                    Bitmap snapshot = index == 0 ? this.Thumbnail : null;
                    foreach (SceneComment comment in this.SceneComments)
                    {
                        if (comment.Thumbnail != null && this.Viewpoints.GetViewpointIndex(comment.Guid) == index)
                        {
                            snapshot = comment.Thumbnail;
                            break;
                        }
                    }
                    if (snapshot != null)
                    {
                        // Same numbering as the .bcfv names: snapshot.png, snapshot1.png, and so
                        // on.
                        string snapshotName = index == 0 ? "snapshot.png" : "snapshot" + index.ToString() + ".png";
                        snapshot.Save(Path.Combine(folder, snapshotName), System.Drawing.Imaging.ImageFormat.Png);
                        viewpointsElement.AppendChild(Xml.CreateTextXmlElement(doc, "Snapshot", snapshotName));
                    }
                    // The position written here is read back into viewpointOrder on import, which
                    // restores the order.
                    viewpointsElement.AppendChild(Xml.CreateTextXmlElement(doc, "Index", index.ToString()));
                    markup.AppendChild(viewpointsElement);

                    // SaveBCFFiles pairs each viewpoint with this GUID and file name to write its
                    // .bcfv.
                    BCFViewpointInfo info = new BCFViewpointInfo();
                    info.Guid = viewpoint.Guid;
                    info.Path = bcfvName;
                    bcfViewpointInfos.Add(info);
                }
            }

            doc.Save(Path.Combine(folder, "markup.bcf"));
            GC.KeepAlive(this);
            // The scene's own collection is returned, not a copy.
            return this.Viewpoints;
        }

        private static bool TryGetXmlElementText(System.Xml.XmlElement xmlElement, ref string value)
		{
			// Text is the first child node of type Text; CDATA and whitespace nodes are not
			// counted, so <Title><![CDATA[x]]></Title> gives false.
			if (xmlElement == null)
				return false;

			if (!xmlElement.HasChildNodes)
			{
				// An element with no children counts as present with empty text.
				value = "";
				return true;
			}

			foreach (System.Xml.XmlNode node in xmlElement.ChildNodes)
			{
				if (node.NodeType != System.Xml.XmlNodeType.Text) continue;

				value = node.Value;
				return true;
			}

			return false;
		}

		#endregion

		#region BCF出力メソッド
		/// <summary>
		/// BCF出力メソッド
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="docFilename"></param>
		/// <param name="docDate"></param>
		/// <param name="order"></param>
		/// <param name="bcfVer"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public bool SaveBCFFiles(string folder, string docFilename, DateTime docDate, int order, BCFVersion bcfVer, GetEntityGuidCallback callback)
		{
			// Requires an existing folder and a callback; otherwise nothing is written.
			if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder) && callback != null)
			{
				//ビューポイントデータ出力
				BCFViewpointInfos bcfViewpointInfos = new BCFViewpointInfos();

				SceneViewpoints savedViewpoints = SaveBCFMarkup(folder, docFilename, docDate, order, bcfVer, bcfViewpointInfos);

				// Null from SaveBCFMarkup means the markup could not be built, and no .bcfv is
				// written.
				if (savedViewpoints == null) return false;

				bool ret = false;

				// Each viewpoint is matched to its file by exact GUID equality; BCF 1.x lists only
				// the default viewpoint, so only that one is written.
				foreach (SceneViewpoint sceneViewpoint in savedViewpoints)
				{
					foreach (BCFViewpointInfo bcfViewpointInfo in bcfViewpointInfos)
					{
						if (bcfViewpointInfo.Guid == sceneViewpoint.Guid)
						{
							// ret becomes true once any viewpoint is matched; if none is, false is
							// returned even though markup.bcf was written.
							ret = true;

							// The first .bcfv that fails stops the loop, so files for later
							// viewpoints are not written.
							if (!sceneViewpoint.BCFSave(bcfVer, folder, bcfViewpointInfo.Path, callback))
							{
                                GC.KeepAlive(this);
                                return false;
							}
						}
					}
				}

                //いずれのファイル出力も完了したときはtrueでワク。
                GC.KeepAlive(this);

                return ret;
			}

            GC.KeepAlive(this);

            return false;
		}
		#endregion

		#region BCF取りこみメソッド

		/// <summary>
		/// Pairs a viewpoint GUID with its .bcfv file name, taken relative to the topic folder.
		/// </summary>
		private class BCFViewpointInfo
		{
			public string Path;
			public string Guid;
		}

		private class BCFViewpointInfos : System.Collections.Generic.List<BCFViewpointInfo>
		{
		}

		/// <summary>
		/// BCFフォルダからScene作成
		/// </summary>
		/// <param name="markupFilename"></param>
		/// <param name="snapshotFileName"></param>
		/// <param name="bcfVer"></param>
		/// <param name="sceneCGTemplate"></param>
		/// <param name="callback"></param>
		/// <param name="sceneIndex"></param>
		/// <param name="bcfvfile"></param>
		/// <returns></returns>
		public static Scene CreateFromBCF(string markupFilename, string snapshotFileName, BCFVersion bcfVer, Scene sceneCGTemplate, GetEntityIDCallback callback, ref string sceneIndex, ref string bcfvfile)
		{
			// Returns null for a missing markup file, an invalid version, a null template, markup
			// that can't be opened, or markup without a valid Topic.
			if (!string.IsNullOrEmpty(markupFilename) && File.Exists(markupFilename) && bcfVer.Valid && sceneCGTemplate != null)
			{
				Scene scene = null;

                XmlDocument xmlDocument = Xml.OpenXmlDocument(markupFilename);

                if (xmlDocument == null)
                {
                    return null;
                }

                System.Xml.XmlElement root = xmlDocument.DocumentElement;

                if (root == null)
                {
                    return null;
                }

                // Only direct children of the Markup root are scanned, in three passes over the
                // same list.
                System.Xml.XmlNodeList xmlNodeList = root.ChildNodes;

                scene = new Scene();

                scene.IsNew = true;
				scene.NeedSaveByViewer = true;
				// Viewport and display settings come from the template scene, since the BCF data
				// doesn't carry them.
				scene.ViewportID = sceneCGTemplate.ViewportID;

				// The default viewpoint takes the template's settings; the separate clone seeds
				// every viewpoint loaded later.
				scene.Viewpoints.Default.Copy(sceneCGTemplate.Viewpoints.Default); GC.KeepAlive(sceneCGTemplate);

				SceneViewpoint templateViewpoint = sceneCGTemplate.Viewpoints.Default.Clone(); GC.KeepAlive(sceneCGTemplate);

				bool ret = false;

				// Each Topic is applied in turn, so with several topics the later values overwrite
				// earlier ones.
				foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
				{
					if (string.Compare(xmlNode.Name, "Topic", true) != 0)
						continue;

                    if (SetBCFTopicFromXML(scene, xmlNode, bcfVer, ref sceneIndex))
                    {
                        ret = true;
                    }
                }

                if (!ret)
                {
                    return null;
                }

                string folder = Path.GetDirectoryName(markupFilename);

                System.DateTime minDate = System.Windows.Forms.DateTimePicker.MinimumDateTime;

                // The caller receives folder\viewpoint.bcfv; the calls below use their own
                // variable, so this value is not changed afterwards.
                bcfvfile = Path.Combine(folder, "viewpoint.bcfv");

				// Maps BCF Index to viewpoint GUID; it is filled by both the comment pass and the
				// leftover pass and used to sort at the end.
				SortedList<int, string> viewpointOrder = new SortedList<int, string>();

                //ビューポイント名の設定
                foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                {
                    if (string.Compare(xmlNode.Name, "Comment", true) != 0)
                        continue;

                    // A comment that fails is skipped; the rest are still imported.
                    if (!SetBCFCommentViewpointsFromXML(scene, xmlNode, xmlNodeList, bcfVer, folder, templateViewpoint, viewpointOrder, callback))
                        continue;
                }

                //Viewpointの中でコメントから外れているやつを取り込む
                foreach (System.Xml.XmlNode xmlNode in xmlNodeList)
                {
                    // Loads viewpoints that no comment referred to, or whose referring comment
                    // failed to load them.
                    if (string.Compare(xmlNode.Name, "Viewpoints", true) != 0)
                        continue;

                    string guid = null;

                    foreach (System.Xml.XmlAttribute attribute in xmlNode.Attributes)
                    {
                        if (string.Compare(attribute.Name, "Guid", true) == 0)
                        {
                            guid = attribute.Value;
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(guid))
                        continue;

                    // Viewpoints already loaded for a comment are not loaded twice.
                    if (scene.Viewpoints.Find(guid) != null)
                        continue;

                    //Viewpointはsceneに表示範囲やCG情報が保存されている表示保存シーン必須項目として一つあり、sceneにVpを追加する時点でそれが不要になる。
                    //No.0に不要なデータが残ってしまう。
                    System.Xml.XmlElement viewpoint = xmlNode as System.Xml.XmlElement;

                    if (viewpoint == null)
                        continue;

                    Bitmap thumbnail = null;
                    string bcfvfile2 = null;
                    int viewpointIndex = -1;

                    // Only the file name and the index are needed here, so the picture is disposed
                    // right away.
                    ParseBCFViewpointsContents(viewpoint, folder, ref thumbnail, ref bcfvfile2, ref viewpointIndex);

                    if (thumbnail != null)
                        thumbnail.Dispose();

                    // A Viewpoints element without a Viewpoint file name is skipped.
                    if (string.IsNullOrEmpty(bcfvfile2))
                        continue;

                    SceneViewpoint sceneViewpoint = templateViewpoint.Clone();

                    if (!sceneViewpoint.BCFLoad(bcfVer, bcfvfile2, guid, callback))
                        continue;

                    if (viewpointIndex >= 0)
                        viewpointOrder[viewpointIndex] = guid;
                    scene.Viewpoints.Add(sceneViewpoint, false);
                }

				//・タグを削除する
				if (scene.Viewpoints.Count >= 2)
				{
					//No.0(タグに設定した初期値)が残るバグの対処
					scene.Viewpoints.RemoveAt(0);

					
					// Sorting needs the version test for 2.1 to pass and at least one Index;
					// BCFSort receives the GUIDs in ascending Index order.
					if (bcfVer.IsHigher("2.1", true) && viewpointOrder.Count > 0)
					{
						scene.Viewpoints.BCFSort(viewpointOrder.Values);
					}

				}

				// Makes the first viewpoint the current one after the removal and sort.
				scene.Viewpoints.CurrentIndex = 0;

				scene.SceneComments.SortByDate(true);

				if (bcfVer.Ver1 && scene.SceneComments.Count > 0)
				{
					//Ver1.0では、タグの作成日時がコメントの作成日時と同じであること。
					int index = scene.SceneComments.Count - 1;

					// Uses the date of the comment at the end of the date-sorted list.
					scene.date = scene.SceneComments[index].Date;
				}

				if (!string.IsNullOrEmpty(snapshotFileName) && File.Exists(snapshotFileName))
				{
					// Makes sure there is a comment to hold the capture image.
					if (scene.SceneComments.Count == 0)
					{
						//まったくコメントがないときもある。
						SceneComment sceneComment = new SceneComment();
						sceneComment.Comment = "";
						sceneComment.Author = "";

						scene.SceneComments.Add(sceneComment);
					}


					//Capture画像をコメントが表示中の場合はキャッシュする
					if (!scene.SceneComments.HasCaptureImages())
					{
						// An existing capture image on any comment is kept; the snapshot file is
						// only used when none has one.
						scene.SceneComments.SetCaptureImage(snapshotFileName);
					}

				}

				return scene;
			}

			return null;
		}

        #endregion

        #endregion

        #region メソッド

        #region 複製メソッド

        /// <summary>
        /// 複製メソッド
        /// </summary>
        /// <param name="source"></param>
        public void Copy(Scene source)
		{
			// Copies everything except NeedSaveByViewer, TargetEntityIDs and the older display
			// fields, which stay as they were on the target.
			tabName = source.tabName;
			Name = source.Name;
			Comment = source.Comment;
			ViewportID = source.ViewportID;
			// Viewpoints are cloned, so later changes to one scene's viewpoints don't reach the
			// other.
			Viewpoints = source.Viewpoints.Clone();

			if (source.Thumbnail != null)
			{
				Thumbnail = new Bitmap(source.Thumbnail);
			}
			else
			{
				Thumbnail = null;
			}

			// Reading source.Guid can create the source's GUID first; the copy then has the same
			// GUID, so Copy and Clone don't create a new identity.
			Guid = source.Guid;
			TopicStatus = source.TopicStatus;
			TopicType = source.TopicType;

			// Read through the getter, so an unset source date becomes the current time on both
			// scenes.
			date = source.Date;
			CreationAuthor = source.CreationAuthor;

			if (source.SceneComments != null)
			{
				// Comments are cloned, so the two scenes do not share the collection.
				sceneComments = source.SceneComments.Clone();
			}
			else
			{
				sceneComments = null;
			}

			ViewpointPitch = source.ViewpointPitch;

			CelestialSphereInfo info = source.CelestialSphereInfo;

			if (info != null)
				CelestialSphereInfo = info.Clone();
			else
				CelestialSphereInfo = null;

			IsNew = source.IsNew;
			IsAddMode = source.IsAddMode;
			IsAddByInterference = source.IsAddByInterference;
		}
		#endregion

		#region クローンメソッド

		/// <summary>
		/// クローンメソッド
		/// </summary>
		/// <returns></returns>
		public Scene Clone()
		{
			// The constructor's new GUID and date are overwritten by Copy.
			Scene scene = new Scene();
			scene.Copy(this);
			return scene;
		}
		#endregion

		#region 内容の一致チェックメソッド

		/// <summary>
		/// 内容の一致チェックメソッド
		/// </summary>
		/// <param name="scene"></param>
		/// <returns></returns>
		public bool Equals(Scene scene)
		{
			// Compares member by member and returns false at the first difference; the argument is
			// dereferenced at once, so it must not be null.
			if (tabName != scene.tabName)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (Name != scene.Name)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (Comment != scene.Comment)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (ViewportID != scene.ViewportID)
			{
				return false;
			}

			//Thumbnailは比較しない。

			if (!Viewpoints.Equals(scene.Viewpoints))
			{
				GC.KeepAlive(this);
				return false;
			}

			//Topic/3.ViewpointのGuidは比較する。

			if (string.Compare(Guid, scene.Guid, true) != 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			//BCF用TopicStatus
			if (TopicStatus != scene.TopicStatus)
			{
				GC.KeepAlive(this);
				return false;
			}

            //BCF用TopicType
            if (TopicType != scene.TopicType)
            {
                return false;
            }

            //Topic/3.Date

            if (Date != scene.Date)
			{
				GC.KeepAlive(this);
				return false;
			}

			//Topic/4.CreationAuthor
			if (CreationAuthor != scene.CreationAuthor)
			{
				GC.KeepAlive(this);
				return false;
			}

			//コメント一覧は比較する。
			if (!SceneComments.Equals(scene.SceneComments))
			{
				GC.KeepAlive(this);
				return false;
			}

			//Topic/?.天球設定は比較する
			{
				// Two null sphere settings count as equal; null on one side only counts as
				// different.
				CelestialSphereInfo info = CelestialSphereInfo;

				if (info != null)
				{
					CelestialSphereInfo info2 = scene.CelestialSphereInfo;

					if (info2 != null)
					{
						if (info.Equals(info2) == false)
						{
							GC.KeepAlive(this);
							return false;
						}
					}
					else
					{
						return false;
					}
				}
				else if (scene.CelestialSphereInfo != null)
				{
					GC.KeepAlive(this);
					return false;
				}
			}

			return true;
		}
		#endregion

		#region デフォルトの日付形式文字列取得メソッド

		/// <summary>
		/// デフォルトの日付形式文字列取得メソッド
		/// </summary>
		/// <returns></returns>
		public static string GetDisplayDateFormat()
		{
			// Short date and short time patterns of the UI culture joined by a space, e.g.
			// "M/d/yyyy h:mm tt" for en-US.
			return string.Format("{0} {1}", System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern, System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern);
		}
		#endregion

		#region DateTimePickerで設定できる最小日付取得メソッド

		/// <summary>
		/// DateTimePickerで設定できる最小日付取得メソッド
		/// </summary>
		/// <returns></returns>
		public static DateTime GetMinimumDateTime()
		{
		    return System.Windows.Forms.DateTimePicker.MinimumDateTime;
		}
		#endregion

		#region コメント情報文字列取得メソッド

		/// <summary>
		/// コメント情報文字列取得メソッド
		/// </summary>
		/// <param name="listDetail"></param>
		/// <returns></returns>
		public string GetShadingScenePanelText(ShadingSceneListDetail listDetail)
		{
			// Builds the lines in the order of listDetail.ThumbnailOrder, using only items marked
			// Visible, and joins them with CRLF.
			var list = new List<string>();

			SceneComments comments = null;

			if (SceneComments != null && SceneComments.Count > 0)
			{
				// A sorted clone is used, so the scene's own comment order stays unchanged.
				comments = SceneComments.Clone();

				comments.SortByDate(true); //'2006/03/28(火) 作成日時順にソートする。
			}

			//'2006/03/27 
			//' ソート属性を利用して、３行のラベル項目で利用するコメントを並び替え、
			//' 最終的に文字列を生成する。
			var listDetailItems = listDetail.ThumbnailOrder;

			// If this value list is null, the raw enum name is shown instead of its display name.
			ValueList bcfStatusValues = ValleLia.Application.ValueLists["BCFStatus"];

			foreach (ShadingSceneListDetailItem item in listDetailItems)
			{
				if (item.Visible)
				{
					ListDetail alignment = item.Key;
					if (alignment == ListDetail.Explanation)
					{
						if (!string.IsNullOrEmpty(Comment))
						{
							// Splits on CRLF, CR or LF, so "a\r\nb" gives the two lines "a" and
							// "b".
							list.AddRange(System.Text.RegularExpressions.Regex.Split(Comment, @"\r\n|\r|\n", System.Text.RegularExpressions.RegexOptions.Multiline)); //'2012.07.11 Enterの表示
						}
					}
					else if (alignment == ListDetail.StatusBCFStatus)
					{
						var statusList = new List<string>();

						if (!string.IsNullOrEmpty(this.TopicStatus))
						{
							statusList.Add(this.TopicStatus);
						}

						string str;

						if (bcfStatusValues != null)
							str = bcfStatusValues.get_NameOfValue(((SceneComment.TopicTypes)TopicType).ToString());
						else
							str = ((SceneComment.TopicTypes)TopicType).ToString();

						statusList.Add(str);

						// Example: status "X" and type shown as "Y" give "X/Y"; with no status
						// only "Y" is shown.
						list.Add(string.Join("/", statusList));
					}
					else if (alignment == ListDetail.DateTime)
					{
						DateTime date = this.Date;
						list.Add(date.ToString(Scene.GetDisplayDateFormat()));
					}
					else if (alignment == ListDetail.Author)
					{
						if (!string.IsNullOrEmpty(CreationAuthor))
						{
							list.Add(CreationAuthor);
						}
					}
					else if (comments != null)
					{
						if (alignment == ListDetail.Comment1 || alignment == ListDetail.Comment2 || alignment == ListDetail.Comment3)
						{
							// Comment1, Comment2 and Comment3 map to indices 0, 1 and 2 of the
							// sorted clone; an index beyond the list adds no line.
							int index = (alignment == ListDetail.Comment2) ? 1 : (alignment == ListDetail.Comment3) ? 2 : 0;

							if (index < comments.Count)
							{
								string comment = comments[index].GetShadingScenePanelText(true);

								list.Add(comment);
							}
						}
					}
				}
			}

			string ret = string.Join("\r\n", list);

			GC.KeepAlive(this);

			return ret;
		}
		#endregion

		#region コメント情報文字リスト取得メソッド

		/// <summary>
		/// コメント情報文字リスト取得メソッド
		/// </summary>
		/// <returns></returns>
		public List<string> GetCommentLines(bool isExcludeLastEmptyLine)
		{
			List<string> list = new List<string>();

			if (String.IsNullOrEmpty(Comment))
			{
				GC.KeepAlive(this);
				return list;
			}

			// CRs are removed before splitting on LF, so "a\r\nb" gives "a","b" while a bare CR
			// joins lines: "a\rb" gives "ab".
			string str = Comment.Replace("\r", "");

			string[] lines = str.Split('\n');

			int count = lines.Length;

			if (isExcludeLastEmptyLine && count >= 1)
			{
				// Only one trailing empty entry is dropped: "a\nb\n" gives "a","b", and "a\n\n"
				// gives "a","".
				count = (!String.IsNullOrEmpty(lines[count - 1])) ? count : count - 1;
			}

			int i = 0;

			if (0 < count)
			{
				do
				{
					list.Add(lines[i]);
					i++;
				}
				while (i < count);
			}

			GC.KeepAlive(this);

			return list;
		}
		#endregion	//★★★★★★★★★★★★★★★★ ここまで ★★★★★★★★★★★★★★★★

		#region BCFコメントシーン内容の統合メソッド

        /// <summary>
        /// BCFコメントシーン内容の統合メソッド
        /// </summary>
        /// <param name="source">Scene</param>
		public void BCFCommentSynthesize(Scene source)
		{
			// Adds each source comment whose GUID is not already present; the same SceneComment
			// object is added, so both scenes then share it.
			foreach (SceneComment sceneComment in source.SceneComments)
			{
                string guid = sceneComment.Guid;

                if (this.SceneComments.Contains(guid))
					continue;

				this.SceneComments.Add(sceneComment);

				IsNew = true;

                {
                    SceneViewpoint vp = source.Viewpoints.GetViewpoint(sceneComment.Guid);

                    if (vp != null)
                    {
                        // The comment is linked to this scene's viewpoint that has the same GUID
                        // as the source viewpoint holding it.
                        SceneViewpoint dest = this.Viewpoints.Find(vp.Guid);

                        if (dest != null)
                        {
                            dest.AddCommentGuid(sceneComment.Guid);
                            continue;
                        }
                    }

                    // With no matching viewpoint, the comment is linked to viewpoint 0 through
                    // SetCommentGuid.
                    this.Viewpoints.SetCommentGuid(0, sceneComment.Guid);
                }
            }

            GC.KeepAlive(this);
        }
        #endregion

        #region From CheckShadingScene Return Label

        /// <summary>
        /// コメント改行文字置き換えメソッド
        /// </summary>
        /// <param name="value">改行文字を空白に置き換える文字列</param>
        /// <returns></returns>
		private string ReplaceEnterToSpace(string value)										//'★★★★★★★★★★★★★★★★ ここから ★★★★★★★★★★★★★★★★
		{
		    if (String.IsNullOrEmpty(value))
	        {
	            GC.KeepAlive(this);

	            return value;
	        }

		    // CRLF is replaced first, so it becomes one space instead of two: "a\r\nb\rc\nd" gives
		    // "a b c d".
		    string xstr = value.Replace("\r\n", " ");
		    xstr = xstr.Replace("\r", " "); //'2012.07.11 Enterの表示
		    xstr = xstr.Replace("\n", " ");

		    GC.KeepAlive(this);

		    return xstr;
		}
	    #endregion												//'★★★★★★★★★★★★★★★★ ここまで ★★★★★★★★★★★★★★★★

		#endregion												//'★★★★★★★★★★★★★★★★ ここまで ★★★★★★★★★★★★★★★★

		#region シリアライズ・デシリアライズ

		#region データの読み込みメソッド

		/// <summary>
		/// データの読み込みメソッド
		/// </summary>
		/// <param name="reader">Reader[IN]読み込み時に指定するパス。"Shading.Scene."など。</param>
		public void Read(DictionaryReader reader)
		{
			string propertyName = null;

			object obj = null;

			{
				string tabName = "";

				// Each reader call receives its value by reference; the keys match those used by
				// Write.
				reader.ReadString("TabName", ref tabName);

				// Goes through the setter, so an empty or whitespace-only stored name becomes the
				// default label.
				TabName = tabName;
			}

			propertyName = "";
			reader.ReadString("GUID", ref propertyName);
			// Goes through the setter, so an empty stored GUID is replaced by a new one.
			Guid = propertyName;

			{
				long l = 0;

				reader.ReadInt64("DateTime", ref l);

				// If l stays 0, DateTime.FromBinary(0) equals DateTime.MinValue, which the Date
				// getter later replaces with the current time.
				DateTime d = DateTime.FromBinary(l);

				date = d;
			}

			{
				SceneComments comments = new SceneComments();
				comments.Read(reader, "SceneComments.");
				// The old comment collection is replaced, not merged.
				sceneComments = comments;
			}

			reader.ReadString("Name", ref Name);
			reader.ReadString("Comment", ref Comment);
			reader.ReadUInt32("ViewportID", ref ViewportID);
			// Reads into the collection the constructor created.
			Viewpoints.Read(reader, "Viewpoints.");

			//------------------------------------------------
			//サムネイル
			//------------------------------------------------
            obj = null;
			reader.ReadObject("Thumbnail", ref obj);

			var map1 = obj as Bitmap;

			// Anything other than a Bitmap leaves the existing thumbnail in place.
			if (map1 != null)
			{
				Thumbnail = map1;
			}
			//------------------------------------------------

			reader.ReadString("TopicStatus", ref TopicStatus);
			reader.ReadEnum("TopicType", ref TopicType);

			//BCF用
			reader.ReadString("CreationAuthor", ref CreationAuthor);

			reader.ReadBoolean("IsNew", ref IsNew);
			reader.ReadBoolean("IsAddMode", ref IsAddMode);
			// This flag is never stored, so every read scene starts with it false.
			IsAddByInterference = false;
			reader.ReadDouble("ViewpointPitch", ref ViewpointPitch);

			//'2012/02/08

			CelestialSphereInfo info = new CelestialSphereInfo();

			// The newly made instance is kept only when its Read reports success.
			if (info.Read(reader, "CelestialSphereInfo."))
			{
				CelestialSphereInfo = info;
			}
			else
			{
				CelestialSphereInfo = null;
			}
		}
		#endregion

		#region データの書き込みメソッド

		/// <summary>
		/// データの書き込みメソッド
		/// </summary>
		/// <param name="writer">Writer[IN]書き込み時に指定するパス。"Shading.Scene."など。</param>
		public void Write(DictionaryWriter writer)
		{
			// Written through the getters, so the label, GUID and date are filled in even if they
			// were never set.
			writer.WriteString("TabName", TabName);

			{
				string key = "GUID";

				string str = Guid;

				writer.WriteString(key, str);
			}

			{
				long l = Date.ToBinary();

				writer.WriteInt64("DateTime", l);
			}

			{
				string key = "SceneComments.";

				SceneComments.Write(writer, key);
			}

			writer.WriteString("Name", Name);
			writer.WriteString("Comment", Comment);
			writer.WriteUInt32("ViewportID", ViewportID);
			// The "Viewpoints." prefix must match the one Read uses.
			Viewpoints.Write(writer, "Viewpoints.");

			//サムネイル
			writer.WriteObject("Thumbnail", Thumbnail);

			writer.WriteString("TopicStatus", TopicStatus);			//'2.0専用項目
			writer.WriteEnum("TopicType", TopicType);				//'2.0専用項目

			//BCF用
			writer.WriteString("CreationAuthor", CreationAuthor);

			writer.WriteBoolean("IsNew", IsNew);
			writer.WriteBoolean("IsAddMode", IsAddMode);

			writer.WriteDouble("ViewpointPitch", ViewpointPitch);

			//'2012/02/08
			CelestialSphereInfo info = CelestialSphereInfo;

			if (info == null)
			{
				// A default instance is written when no sphere settings exist.
				info = new CelestialSphereInfo();
			}

			info.Write(writer, "CelestialSphereInfo.");

			GC.KeepAlive(this);
		}
		#endregion

		#region Convert2023AfterDeserializeメソッド

		public void Convert2023AfterDeserialize()
		{
			{
				// Replaces whatever viewpoints were deserialized with a new collection, then fills
				// its default entry from the older per-scene fields as they stand, so those fields
				// must already hold their values.
				SceneViewpoints viewpoints = Viewpoints = new SceneViewpoints();

				SceneViewpoint viewpoint = viewpoints.Default; GC.KeepAlive(viewpoints);

				viewpoint.View = View;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.AlphaMode = AlphaMode;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.AlphaOfResistCoverMode = AlphaOfResistCoverMode;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.AlphaOfInsulationWrapMode = AlphaOfInsulationWrapMode;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.AlphaOfCoverMode = AlphaOfCoverMode;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.LayerOpacities = LayerOpacities;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.ExternalLayerOpacities = ExternalLayerOpacities;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.MarkupItems = MarkupItems;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				viewpoint.CutPlaneSettings = CutPlaneSettings;
			}

			{
				SceneViewpoint viewpoint = Viewpoints.Default; GC.KeepAlive(this);

				// Reading TargetEntityIDs creates an empty set if none was deserialized, so the
				// default viewpoint never receives null here.
				viewpoint.TargetEntityIDs = TargetEntityIDs;
			}

			GC.KeepAlive(this);
		}
		#endregion

		#endregion

		#region IDisposable Support
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Both branches call Destroy, which only disposes the thumbnail.
			if (disposing)
			{
				Destroy();
			}
			else
			{
				Destroy();
			}
		}

		#region IDisposable Support
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			// Tells the runtime no finalizer call is needed for this object.
			GC.SuppressFinalize(this);

			GC.KeepAlive(this);
		}
		#endregion
		#endregion

	}
	#endregion
}
