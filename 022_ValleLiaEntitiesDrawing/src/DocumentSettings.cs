/*
 * Holds one document's settings: a key/value settings store, document-info and
 * design-outdoor-condition custom properties, creation and last-write timestamps, and external
 * document property data with its reference setting. Mutators compare with the current value and
 * call Backup before changing state. Where relevant they mirror settings and external data into
 * the Database's copies and flag frame-external-reference layouts for redraw. Confirmed-beam and
 * fire-penetration records are '|'-joined entity IDs stored under settings keys built from an
 * external ID; they are edited by taking the Settings clone, changing it and assigning it back.
 * Generic parameter and property-state methods map prefixed names onto these values, and
 * Read/Write persist everything under fixed key prefixes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;

namespace ValleLia.Entities.Drawing
{
	/// <summary>
	/// Fields marked NonSerialized take their default values after binary deserialization, so
	/// DrawingInfoTarget comes back as Current (0) and both timestamps as default(DateTime).
	/// </summary>
	[Serializable()]
	public class DocumentSettings : SystemEntity
	{
		#region フィールド

		/// <summary>
		/// 便宜的にここで宣言
		/// </summary>
		public enum DrawingInfoTargets {
			/// <summary>
			/// Selects which layouts get_DrawingInfoProperty and set_DrawingInfoProperty act on:
			/// the current layout, the layouts sharing its tab group, or all layouts. None targets
			/// no layout (reads give "", writes are dropped); any other value is treated as All.
			/// </summary>
			Current = 0,
			Group = 1,
			All = 2,
			None = 3
		}

		/// <summary>
		/// Authoritative settings store; the Settings getter hands out settings.Clone(), so changes
		/// are meant to go back through the Settings setter, which runs Backup and resyncs
		/// Database.DocumentSettings.
		/// </summary>
		private SettingsProvider settings;
		/// <summary>
		/// Null means no locally stored document-info values; Read also turns an empty read into
		/// null, and the getter then falls back to the declared setting's InitKey.
		/// </summary>
		private CustomProperties documentInfoProperties;
		/// <summary>
		/// Same null convention as documentInfoProperties, but for values served by the indexer.
		/// </summary>
		private CustomProperties designOutdoorConditionProperties;

		// 外部参照
		private ExternalDocumentPropertySetting extDocPropertySetting;
		/// <summary>
		/// When this holds a value for a name, the document-info getter and the indexer return it
		/// in place of any local value, and GetPropertyState reports such names as ReadOnly.
		/// </summary>
		private ExternalDocumentPropertyData extDocPropertyData;

		/// <summary>
		/// Neither timestamp is read or written by Read/Write here; Copy is the only path in this
		/// class that carries them from another instance.
		/// </summary>
		[NonSerialized()]
		private DateTime currentDateTime;

		[NonSerialized()]
		private DateTime lastFileWriteDateTime;

		/// <summary>
		/// Public mutable scope for the drawing-info get/set methods; Copy does not transfer it, so
		/// a clone starts at Current.
		/// </summary>
		[NonSerialized()]
		public DrawingInfoTargets DrawingInfoTarget;

		#endregion


		#region コンストラクタ

		public DocumentSettings()
			: base()
		{
			// Created once and later filled in place (Clear then Copy), so the instance built here
			// is kept for the entity's lifetime.
			this.settings = new SettingsProvider();
		
			this.DrawingInfoTarget = DrawingInfoTargets.Current;
			this.currentDateTime = DateTime.Now;
			this.lastFileWriteDateTime = DateTime.Now;

			this.extDocPropertySetting = new ExternalDocumentPropertySetting();
			this.extDocPropertyData = new ExternalDocumentPropertyData();

		}

		#endregion


		#region プロパティ

		/// <summary>
		/// The setter does nothing when SettingsProvider.Equal reports no change, so unchanged
		/// assignments add no Backup. Otherwise it backs up, refills the existing instance, and
		/// then copies it into Database.DocumentSettings, which requires Database to be non-null.
		/// </summary>
		public SettingsProvider Settings {
			get {
				return this.settings.Clone();
			}
			set {

				if (SettingsProvider.Equal(this.settings, value))
					return;

				Backup();

				this.settings.Clear();
				this.settings.Copy(value);

				Database.DocumentSettings.Clear();
				SettingsProvider documentSettings = this.settings;
				Database.DocumentSettings.Copy(documentSettings);
			}
		}

		/// <summary>
		/// Lookup order: external data first; then, only for names declared under
		/// "UnCategorizedKey" in DocumentInfoPropertySettings, the locally stored value; then the
		/// declared text setting's InitKey, or "" when InitKey is null. Undeclared names, or
		/// declared ones whose setting is not a CustomTextPropertySetting, return null. Example:
		/// "Title" declared with InitKey "A" and nothing stored gives "A".
		/// </summary>
		public string get_DocumentInfoProperty(string name) {
			string value = null;

			if (this.extDocPropertyData.HasDocumentInfoPropertyValues &&
				this.extDocPropertyData.ContainsDocumentInfoProperty(name)) {
				value = this.extDocPropertyData.get_DocumentInfoProperty(name);
			}
			else {
				if (this.DocumentInfoPropertySettings.Contains("UnCategorizedKey", name)) {
					if (this.documentInfoProperties != null &&
						this.documentInfoProperties.Contains("UnCategorizedKey", name))
						value = this.documentInfoProperties.GetValue("UnCategorizedKey", name);
					else {
						CustomTextPropertySetting customPropertySetting = this.DocumentInfoPropertySettings.Find("UnCategorizedKey", name) as CustomTextPropertySetting;
						if (customPropertySetting != null) {
							if (customPropertySetting.InitKey != null) {
								value = customPropertySetting.InitKey;
							}
							else {
								value = "";
							}
						}
					}
				}

			}
			return value;
		}

		/// <summary>
		/// The comparison is against the effective value, including external data and InitKey, so
		/// assigning the InitKey value to an unstored name returns early. If external data supplies
		/// the name, the local value is still stored but the getter keeps returning the external
		/// one.
		/// </summary>
		public void set_DocumentInfoProperty(string name, string value) {
			if (this.get_DocumentInfoProperty(name) == value)
				return;

			Backup();

			if (this.DocumentInfoPropertySettings.Contains("UnCategorizedKey", name)) {
				if (this.documentInfoProperties == null) {
					this.documentInfoProperties = new CustomProperties();
				}

				if (this.documentInfoProperties.Contains("UnCategorizedKey", name)) {
					this.documentInfoProperties.SetValue("UnCategorizedKey", name, value);
				}
				else {
					this.documentInfoProperties.Add("UnCategorizedKey", name, value);
				}

				// Frame-external-reference views show these values, so they are flagged for redraw
				// after the stored value changes.
				this.UpdateFrameExternalDrawEntityInLayouts();
			}
		}

		/// <summary>
		/// Returns the value only when every compared layout agrees, otherwise "". Current reads
		/// one layout; Group compares the layout against every layout in LayoutOrder with the same
		/// TabGroup; All compares against every layout. Example: two layouts in one group holding
		/// "1" and "2" for the same name give "".
		/// </summary>
		public string get_DrawingInfoProperty(uint layoutID, string name) {

			// Stays "" for None and for a missing Current layout, since those cases only break.
			string value = "";

			switch (this.DrawingInfoTarget) {
			case DrawingInfoTargets.None:
				break;
			case DrawingInfoTargets.Current: {
				Layout layout = this.FindEntity(layoutID) as Layout;
				if (layout == null)
					break;
				value = layout[name];
				break;
			}
			case DrawingInfoTargets.Group: {

				Layout layout = this.FindEntity(layoutID) as Layout;
				if (layout == null)
					return "";

				string group = layout.TabGroup;

				value = layout[name];

				uint[] layoutIDs = this.Database.LayoutOrder;
				for (int i = 0; i < layoutIDs.Length; i++) {
					uint id = layoutIDs[i];
					Layout targetLayout = this.FindEntity(id) as Layout;
					// In Group mode an ID in LayoutOrder with no Layout entity makes the whole
					// result "", whereas the All branch below skips such IDs.
					if (targetLayout == null)
						return "";

					if (group == targetLayout.TabGroup && value != targetLayout[name])
						return "";
				}

				break;
			}
			// Covers All and any enum value outside the declared ones.
			default: {

				Layout layout = this.FindEntity(layoutID) as Layout;
				if (layout == null)
					return "";

				value = layout[name];

				uint[] layoutIDs = this.Database.LayoutOrder;
				for (int i = 0; i < layoutIDs.Length; i++) {
					uint id = layoutIDs[i];
					Layout targetLayout = this.FindEntity(id) as Layout;
					if (targetLayout != null) {
						if (value != targetLayout[name])
							return "";
					}
				}

				break;
			}
			}

			return value;
		}

		/// <summary>
		/// Reads relative to CurrentLayoutID, which GetParameter relies on for
		/// "DrawingInfoProperty_" names.
		/// </summary>
		public string get_DrawingInfoProperty(string name) {
			return this.get_DrawingInfoProperty(this.CurrentLayoutID, name);
		}

		/// <summary>
		/// Writes always start from CurrentLayoutID. Unlike the other setters here, this method
		/// makes no equality check and calls no Backup; it assigns straight through the layout
		/// indexer.
		/// </summary>
		public void set_DrawingInfoProperty(string name, string value) {

			switch (this.DrawingInfoTarget) {
			case DrawingInfoTargets.None:
				break;
			case DrawingInfoTargets.Current: {
				Layout layout = this.FindEntity(this.CurrentLayoutID) as Layout;
				if (layout != null)
					layout[name] = value;
				break;
			}
			// The current layout supplies only the group name; it is itself written only if its ID
			// appears in LayoutOrder, because every write happens inside the loop.
			case DrawingInfoTargets.Group: {
				Layout layout = this.FindEntity(this.CurrentLayoutID) as Layout;
				if (layout == null)
					break;
				string group = layout.TabGroup;
				uint[] layoutIDs = this.Database.LayoutOrder;
				for (int i = 0; i < layoutIDs.Length; i++) {
					uint id = layoutIDs[i];
					Layout targetLayout = this.FindEntity(id) as Layout;
					if (targetLayout != null &&
						group == targetLayout.TabGroup) {
						targetLayout[name] = value;
					}
				}
				break;
			}
			default: {
				uint[] layoutIDs = this.Database.LayoutOrder;
				for (int i = 0; i < layoutIDs.Length; i++) {
					uint id = layoutIDs[i];
					Layout layout = this.FindEntity(id) as Layout;
					if (layout != null) {
						layout[name] = value;
					}
				}
				break;
			}
			}
		}

		/// <summary>
		/// IndexerName makes the indexer's property name DesignOutdoorConditionProperty for
		/// reflection and other .NET languages. The lookup follows the same order as the
		/// document-info getter: external data, then stored value, then InitKey or "". Membership
		/// is checked with Contains(name), but the setting is fetched with the "UnCategorizedKey"
		/// category.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("DesignOutdoorConditionProperty")]
		public string this[string name] {
			get {
				string value = null;

				if (this.extDocPropertyData.HasDesignOutdoorConditionPropertyValues &&
					this.extDocPropertyData.ContainsDesignOutdoorConditionProperty(name)) {
					value = this.extDocPropertyData[name];
				}
				else if (this.DesignOutdoorConditionSettings.Contains(name)) {
					if (this.designOutdoorConditionProperties != null &&
						this.designOutdoorConditionProperties.Contains("UnCategorizedKey", name))
						value = this.designOutdoorConditionProperties.GetValue("UnCategorizedKey", name);
					else {
						CustomTextPropertySetting customPropertySetting = this.DesignOutdoorConditionSettings.Find("UnCategorizedKey", name) as CustomTextPropertySetting;
						if (customPropertySetting != null) {
							if (customPropertySetting.InitKey != null) {
								value = customPropertySetting.InitKey;
							}
							else {
								value = "";
							}
						}
					}
				}
				return value;
			}
			// Unlike set_DocumentInfoProperty, this setter does not flag frame-external-reference
			// layouts for redraw.
			set {
				if (this[name] == value)
					return;

				Backup();

				if (this.DesignOutdoorConditionSettings.Contains(name)) {
					if (this.designOutdoorConditionProperties == null) {
						this.designOutdoorConditionProperties = new CustomProperties();
					}

					if (this.designOutdoorConditionProperties.Contains("UnCategorizedKey", name)) {
						this.designOutdoorConditionProperties.SetValue("UnCategorizedKey", name, value);
					}
					else {
						this.designOutdoorConditionProperties.Add("UnCategorizedKey", name, value);
					}
				}
			}
		}

		#endregion


		#region 追加のプロパティ

		/// <summary>
		/// 作成日時の設定
		/// </summary>
		public DateTime CurrentDateTime {
			get {
				return this.currentDateTime;
			}
			set {
				// Equal values return before Backup, so no undo point is recorded for a no-op
				// assignment.
				if (this.currentDateTime == value)
					return;

				Backup();

				this.currentDateTime = value;

				// Frame-external-reference views may display this timestamp, so their layouts are
				// flagged for redraw.
				this.UpdateFrameExternalDrawEntityInLayouts();
			}
		}

		/// <summary>
		/// 最終更新日付の設定
		/// </summary>
		public DateTime LastFileWriteDateTime {
			get {
				return this.lastFileWriteDateTime;
			}
			set {
				if (this.lastFileWriteDateTime == value)
					return;

				Backup();

				this.lastFileWriteDateTime = value;

				// Redraw flagging as for CurrentDateTime.
				this.UpdateFrameExternalDrawEntityInLayouts();
			}
		}

		/// <summary>
		/// ドキュメントファイル名の設定
		/// </summary>
		public string DocumentFilename {
			get {
				// Prefers the cloud storage path when the document is a cloud file with a
				// non-empty path; otherwise it uses the local FileName. It returns "" when there
				// is no document or no name. Example: "dir\\plan.dat" gives "plan.dat".
				if (this.Database.Document != null &&
					this.Database.Document.IsCloudStorageFile &&
					!string.IsNullOrEmpty(this.Database.Document.CloudStoragePath)) {

					return Path.GetFileName(this.Database.Document.CloudStoragePath);
				}
				else if (this.Database.Document != null && !string.IsNullOrEmpty(this.Database.Document.FileName)) {
					return Path.GetFileName(this.Database.Document.FileName);
				}
				return "";
			}
		}

		/// <summary>
		/// ドキュメントファイルパスの設定
		/// </summary>
		public string DocumentFilepath {
			get {
				// Same source choice as DocumentFilename but returns the directory part. Example:
				// "dir\\plan.dat" gives "dir"; a bare "plan.dat" gives "" from
				// Path.GetDirectoryName.
				if (this.Database.Document != null &&
					this.Database.Document.IsCloudStorageFile &&
					!string.IsNullOrEmpty(this.Database.Document.CloudStoragePath)) {

					return Path.GetDirectoryName(this.Database.Document.CloudStoragePath);
				}
				else if (this.Database.Document != null && !string.IsNullOrEmpty(this.Database.Document.FileName)) {
					return Path.GetDirectoryName(this.Database.Document.FileName);
				}
				return "";
			}
		}


		#endregion


		#region ExteranlReferenceSettingの実装

		/// <summary>
		/// 不要な、SearchPanelBeamComfirmedを除外してSettingsをクローン
		/// </summary>
		/// <param name="externalIDs"></param>
		/// <returns></returns>
		private SettingsProvider CloneByUnusedRemoveBeamComfirmed(List<uint> externalIDs) {
			// Works on a clone, so the live settings are untouched. Every beam-confirmed key is
			// stripped first, and then only keys whose external ID is in externalIDs are restored
			// from the live field. Example: live keys for IDs 3 and 7 with externalIDs [3] keep
			// only ".3". A null or empty list drops every beam-confirmed entry.
			SettingsProvider settings = this.Settings;

			// Fire-penetration keys use a different prefix and are not affected.
			settings.RemoveStartsWith("SearchPanelBeamComfirmed.");

			if (externalIDs != null && externalIDs.Count > 0) {

				foreach (uint externalID in externalIDs) {
					if (this.settings.ContainsKey("SearchPanelBeamComfirmed." + externalID)) {
						string value = this.settings.get_String("SearchPanelBeamComfirmed." + externalID);
						settings.set_String("SearchPanelBeamComfirmed." + externalID, value);
					}
				}
				return settings;
			}
			else {
				return settings;
			}
		}

		#endregion


		#region メソッド

		/// <summary>
		/// すべての建具表のビューに更新の合図を送る
		/// </summary>
		private void UpdateFrameExternalDrawEntityInLayouts() {
			// Only layouts registered in FrameExternalReferenceSetting.ReferenceLayouts are
			// touched; IDs with no Layout are skipped. Each found layout gets its rebuild flag set
			// and a redraw request.
			foreach (uint layoutID in this.Database.FrameExternalReferenceSetting.ReferenceLayouts.Keys) {
				ValleLia.Drawing.Layout layout = this.Database.Layouts[layoutID];
				if (layout != null) {
					layout.UpdateDrawEntityOfFrameExternalReference = true;
					this.Database.SetRedrawLayout(layoutID);
				}
			}
		}

		/// <summary>
		/// Returns without Backup when there is nothing to remove. Removing a stored value does not
		/// remove the declared setting, so the getter then falls back to InitKey.
		/// </summary>
		public void RemoveDocumentInfoProperty(string name) {
			if (this.documentInfoProperties == null ||
				!this.documentInfoProperties.Contains("UnCategorizedKey", name))
				return;

			Backup();

			this.documentInfoProperties.Remove("UnCategorizedKey", name);
		}

		/// <summary>
		/// Null means nothing is stored locally; otherwise callers get a clone they can edit
		/// without affecting this entity.
		/// </summary>
		public CustomProperties GetDocumentInfoProperty() {
			if (this.documentInfoProperties != null) {
				return this.documentInfoProperties.Clone();
			}
			return null;
		}

		public void SetDocumentInfoProperty(CustomProperties properties) {
			// Backup runs even when the incoming properties match the current ones, because no
			// comparison is made here.
			Backup();

			if (properties != null) {
				this.documentInfoProperties = properties.Clone();
			}
			else {
				this.documentInfoProperties = null;
			}
		}

		public ExternalDocumentPropertySetting GetExternalDocumentPropertySetting() {
			return this.extDocPropertySetting.Clone();
		}
		/// <summary>
		/// IsEqual short-circuits unchanged settings. A null argument resets the existing instance
		/// with Initialize instead of storing null.
		/// </summary>
		public void SetExternalDocumentPropertySetting(ExternalDocumentPropertySetting setting) {
			if (this.extDocPropertySetting.IsEqual(setting))
				return;

			Backup();

			if (setting != null) {
				this.extDocPropertySetting = setting.Clone();
			}
			else {
				this.extDocPropertySetting.Initialize();
			}
			// 削除 or 更新
			if (!this.extDocPropertySetting.Exists ||
				this.extDocPropertySetting.ReferenceStatus == ExternalDocumentPropertySetting.Status.Update) {

				this.SetExternalDocumentPropertyData(null);
			}
		}

		public ExternalDocumentPropertyData GetExternalDocumentPropertyData() {
			return this.extDocPropertyData.Clone();
		}
		/// <summary>
		/// Always backs up. A null argument clears the existing data in place. The result is then
		/// mirrored into Database.ExternalDocumentPropertyData, so Database must be set, and
		/// frame-external-reference layouts are flagged for redraw.
		/// </summary>
		public void SetExternalDocumentPropertyData(ExternalDocumentPropertyData data) {

			// 変更あり
			Backup();

			if (data != null) {
				this.extDocPropertyData = data.Clone();
			}
			else {
				this.extDocPropertyData.Clear();
			}

			// コピー
			this.Database.ExternalDocumentPropertyData.Clear();
			ExternalDocumentPropertyData extDocPropertyData = this.extDocPropertyData;
			this.Database.ExternalDocumentPropertyData.Copy(extDocPropertyData);

			this.UpdateFrameExternalDrawEntityInLayouts();
		}

		public CustomProperties GetDesignOutdoorConditionProperty() {
			if (this.designOutdoorConditionProperties != null) {
				return this.designOutdoorConditionProperties.Clone();
			}
			return null;
		}

		/// <summary>
		/// Same replace-or-clear contract as SetDocumentInfoProperty, with no comparison before
		/// Backup.
		/// </summary>
		public void SetDesignOutdoorConditionProperty(CustomProperties properties) {
			Backup();

			if (properties != null) {
				this.designOutdoorConditionProperties = properties.Clone();
			}
			else {
				this.designOutdoorConditionProperties = null;
			}
		}

		/// <summary>
		/// Key is "SearchPanelBeamComfirmed.&lt;ExternalID&gt;" and its value is '|'-joined entity
		/// IDs. Example: value "12|40" with EntityID 40 gives true. A missing key yields "", which
		/// splits to one empty segment that no EntityID string matches, so the result is false.
		/// </summary>
		public static bool IsBeamComfirmed(SettingsProvider settingsProvider, EntityKey id) {
			string defaultValue = "";
			string value = settingsProvider.GetString("SearchPanelBeamComfirmed." + id.ExternalID, defaultValue);
			if (value == null)
				return false;

			string[] values = value.Split(new char[] { '|' });
			if (values.Length == 0)
				return false;

			for (int i = 0; i < values.Length; i++) {
				if (values[i] == id.EntityID.ToString()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks against the Settings getter's clone, so it sees the live values without exposing
		/// the field.
		/// </summary>
		public bool IsBeamComfirmed(EntityKey id) {
			return Drawing.DocumentSettings.IsBeamComfirmed(this.Settings, id);
		}

		/// <summary>
		/// Removes whole keys for the listed external IDs and assigns back once, so the batch is a
		/// single Settings change. Null or empty lists do nothing.
		/// </summary>
		public void RemoveExternalBeamComfirmed(List<uint> removeExternalIDs) {
			if (removeExternalIDs != null && removeExternalIDs.Count > 0) {
				SettingsProvider settings = this.Settings;

				foreach (uint externalID in removeExternalIDs) {
					if (settings.ContainsKey("SearchPanelBeamComfirmed." + externalID)) {
						settings.Remove("SearchPanelBeamComfirmed." + externalID);
					}
				}
				this.Settings = settings;
			}
		}

		/// <summary>
		/// Appends without checking for duplicates: adding 40 to "12" gives "12|40", adding it
		/// again gives "12|40|40". An absent or empty value starts the list with just the ID.
		/// </summary>
		public void AddBeamComfirmed(EntityKey id) {
			SettingsProvider settings = this.Settings;

			string oldValue = "";
			string key = "SearchPanelBeamComfirmed." + id.ExternalID;
			string value = settings.GetString(key, oldValue);
			if (!string.IsNullOrEmpty(value)) {
				string[] values = value.Split(new char[] { '|' });
				if (values.Length == 0) {
					value = "";
				}
			}
			if (string.IsNullOrEmpty(value)) {
				value = id.EntityID.ToString();
			}
			else {
				value = value + "|" + id.EntityID;
			}
			settings.set_String(key, value);

			this.Settings = settings;
		}

		/// <summary>
		/// Rebuilds the list, dropping every occurrence of the ID and any empty segments. Example:
		/// "12|40|40||7" without 40 becomes "12|7". The key is written back even when the result is
		/// "", so it stays present with an empty value.
		/// </summary>
		public void RemoveBeamComfirmed(EntityKey id) {
			SettingsProvider settings = this.Settings;

			string oldValue = "";
			string key = "SearchPanelBeamComfirmed." + id.ExternalID;
			string value = settings.GetString(key, oldValue);
			if (value == null)
				return;

			string[] values = value.Split(new char[] { '|' });
			if (values.Length == 0)
				return;

			string newValue = "";
			for (int i = 0; i < values.Length; i++) {
				if (string.IsNullOrEmpty(values[i]))
					continue;
				if (values[i] == id.EntityID.ToString())
					continue;

				if (string.IsNullOrEmpty(newValue)) {
					newValue = values[i];
				}
				else {
					newValue = newValue + "|" + values[i];
				}
			}
			settings.set_String("SearchPanelBeamComfirmed." + id.ExternalID, newValue);

			this.Settings = settings;
		}

		/// <summary>
		/// Two parallel lists are used: the key from id.ExternalID holds entity IDs, and the key
		/// from fireCompartmentID.ExternalID holds compartment IDs, paired by position. Example:
		/// "5|8" and "20|21" with entity 8 and compartment 21 match at index 1, giving true.
		/// </summary>
		public static bool IsFirePenetrationComfirmed(SettingsProvider settingsProvider, EntityKey id, EntityKey fireCompartmentID) {
			string defaultvalue = "";
			string value1 = settingsProvider.GetString("SearchPanelFirePenetrationComfirmed." + id.ExternalID, defaultvalue);
			string value2 = settingsProvider.GetString("SearchPanelFirePenetrationComfirmed2." + fireCompartmentID.ExternalID, defaultvalue);
			if (value1 == null || value2 == null)
				return false;

			string[] values1 = value1.Split(new char[] { '|' });
			string[] values2 = value2.Split(new char[] { '|' });
			if (values1.Length == 0 || values2.Length == 0)
				return false;

			for (int i = 0; i < values1.Length; i++) {
				if (values1[i] == id.EntityID.ToString() &&
					values2[i] == fireCompartmentID.EntityID.ToString()) {
					return true;
				}
			}
			return false;
		}

		public bool IsFirePenetrationComfirmed(EntityKey id, EntityKey fireCompartmentID) {
			return Drawing.DocumentSettings.IsFirePenetrationComfirmed(this.Settings, id, fireCompartmentID);
		}

		/// <summary>
		/// The second-list key is removed under the same external ID, and only when the first-list
		/// key exists.
		/// </summary>
		public void RemoveExternalFirePenetrationComfirmed(List<uint> removeExternalIDs) {
			if (removeExternalIDs != null && removeExternalIDs.Count > 0) {
				SettingsProvider settings = this.Settings;

				foreach (uint externalID in removeExternalIDs) {
					if (settings.ContainsKey("SearchPanelFirePenetrationComfirmed." + externalID)) {
						settings.Remove("SearchPanelFirePenetrationComfirmed." + externalID);
						settings.Remove("SearchPanelFirePenetrationComfirmed2." + externalID);
					}
				}
				this.Settings = settings;
			}
		}

		/// <summary>
		/// Both lists grow in step so their positions stay paired. When the entity list is empty,
		/// both are restarted with single entries and any old compartment value is discarded.
		/// Example: "5"/"20" plus (8,21) becomes "5|8"/"20|21".
		/// </summary>
		public void AddFirePenetrationComfirmed(EntityKey id, EntityKey fireCompartmentID) {
			SettingsProvider settings = this.Settings;

			string oldValue = "";
			string value1 = settings.GetString("SearchPanelFirePenetrationComfirmed." + id.ExternalID, oldValue);
			string value2 = settings.GetString("SearchPanelFirePenetrationComfirmed2." + fireCompartmentID.ExternalID, oldValue);
			if (!string.IsNullOrEmpty(value1)) {
				string[] values = value1.Split(new char[] { '|' });
				if (values.Length == 0) {
					value1 = "";
					value2 = "";
				}
			}
			if (string.IsNullOrEmpty(value1)) {
				value1 = id.EntityID.ToString();
				value2 = fireCompartmentID.EntityID.ToString();
			}
			else {
				value1 = value1 + "|" + id.EntityID;
				value2 = value2 + "|" + fireCompartmentID.EntityID;
			}
			settings.set_String("SearchPanelFirePenetrationComfirmed." + id.ExternalID, value1);
			settings.set_String("SearchPanelFirePenetrationComfirmed2." + fireCompartmentID.ExternalID, value2);

			this.Settings = settings;
		}

		/// <summary>
		/// Drops every position whose entity matches, whatever its compartment, and keeps the
		/// paired compartment entries aligned. Example: "5|8|9"/"20|21|22" without 8 becomes
		/// "5|9"/"20|22".
		/// </summary>
		public void RemoveFirePenetrationComfirmed(EntityKey id, EntityKey fireCompartmentID) {
			SettingsProvider settings = this.Settings;

			string oldValue = "";
			string value1 = settings.GetString("SearchPanelFirePenetrationComfirmed." + id.ExternalID, oldValue);
			string value2 = settings.GetString("SearchPanelFirePenetrationComfirmed2." + fireCompartmentID.ExternalID, oldValue);
			if (value1 == null)
				return;

			string[] values1 = value1.Split(new char[] { '|' });
			string[] values2 = value2.Split(new char[] { '|' });
			if (values1.Length == 0 || values2.Length == 0)
				return;

			string newValue1 = "";
			string newValue2 = "";
			for (int i = 0; i < values1.Length; i++) {
				if (string.IsNullOrEmpty(values1[i]))
					continue;
				if (values1[i] == id.EntityID.ToString())
					continue;

				if (string.IsNullOrEmpty(newValue1)) {
					newValue1 = values1[i];
					newValue2 = values2[i];
				}
				else {
					newValue1 = newValue1 + "|" + values1[i];
					newValue2 = newValue2 + "|" + values2[i];
				}
			}
			settings.set_String("SearchPanelFirePenetrationComfirmed." + id.ExternalID, newValue1);
			settings.set_String("SearchPanelFirePenetrationComfirmed2." + fireCompartmentID.ExternalID, newValue2);

			this.Settings = settings;
		}

		public void ConvertDifferentConnections(bool downConvert) {

			// 固定パレット
			SettingsProvider settings = this.Settings;

			// Down-conversion collects DifferentMaterial1, 2, … until the first empty entry,
			// removing each key from the clone. The loop condition stays true because exactly one
			// item is added per pass, so only the break ends it.
			if (downConvert) {
				List<string> conn = new List<string>();
				for (int i = 1; conn.Count == i - 1; i++) {
					const string DefaultValue2 = "";
					string value = settings.GetString("StaticSettings.Facility.DifferentMaterial" + i, DefaultValue2);
					if (string.IsNullOrEmpty(value)) {
						// 最後まで読みきったらここで止める
						break;
					}
					settings.Remove("StaticSettings.Facility.DifferentMaterial" + i);
					conn.Add(value);
				}

				// ACドレン管を削除
				bool isRemoved = false;
				// i-- re-examines the index that RemoveAt shifted down, so adjacent matches are
				// not skipped.
				for (int i = 0; i < conn.Count; i++) {
					if (conn[i].Contains("ACドレン管")) {
						isRemoved = true;
						conn.RemoveAt(i);
						i--;
					}
				}

				// 書き戻し
				if (isRemoved) {
					const string DifferentMaterialCount2 = "StaticSettings.Facility.DifferentMaterialCount";
					settings.SetValue(DifferentMaterialCount2, conn.Count.ToString());
					// 0ベースのリストなので1ベースに変換
					for (int i = 0; i < conn.Count; i++) {
						const string DifferentMaterial2 = "StaticSettings.Facility.DifferentMaterial";
						settings.SetValue(DifferentMaterial2 + (i + 1), conn[i]);
					}
					this.Settings = settings;
				}
			}
			else {
				// Up-conversion takes the count from DifferentMaterialCount when present;
				// otherwise it counts consecutive non-empty DifferentMaterial entries starting at
				// 1.
				int connectionCount = 0;
				if (settings.ContainsKey("StaticSettings.Facility.DifferentMaterialCount")) {
					connectionCount = settings.get_Int32("StaticSettings.Facility.DifferentMaterialCount");
				}
				else {
					const string defaultValue1 = "";
					if (!string.IsNullOrEmpty(settings.GetString("StaticSettings.Facility.DifferentMaterial" + 1, defaultValue1))) {
						const string defaultValue2 = "";
						do {
							connectionCount++;
						} while (!string.IsNullOrEmpty(settings.GetString("StaticSettings.Facility.DifferentMaterial" + (connectionCount + 1), defaultValue2)));
					}
				}
				const string drain = "S$硬質塩化ビニル管$ACドレン管|GUID\\2-01-01-04-001\\158|||25";
				const string waterFlow = "S$硬質塩化ビニル管$ACドレン管|GUID\\2-01-01-04-501\\144||";
				const string DifferentMaterialCount3 = "StaticSettings.Facility.DifferentMaterialCount";
				// Two fixed entries are appended after the existing ones and the count is raised
				// by 2. Example: 3 existing entries gives new entries 4 and 5 and count 5. Nothing
				// checks whether they are already present, so calling this twice adds them twice.
				settings.SetValue(DifferentMaterialCount3, (connectionCount + 2).ToString());
				const string DifferentMaterial3 = "StaticSettings.Facility.DifferentMaterial";
				settings.SetValue(DifferentMaterial3 + (connectionCount + 1), drain);
				settings.SetValue(DifferentMaterial3 + (connectionCount + 2), waterFlow);
				this.Settings = settings;
			}
		}
		/// <summary>
		/// ドロップボックスで使用時に現象したレイアウト編集データを初期化
		/// </summary>
		public void DeleteDropboxExtDocProperty() {
			// Acts only when the reference setting is flagged as a Dropbox file. Both objects are
			// reset in place, without mirroring to the Database or flagging redraws as
			// SetExternalDocumentPropertyData does.
			if (!this.extDocPropertySetting.IsDropboxFile)
				return;

			this.Backup();
			this.extDocPropertySetting.Initialize();
			this.extDocPropertyData.Clear();
		}

		#endregion


		#region DbEntityの実装

#region Clone, Copyの実装

		public override string EntityType { get { return "Drawing.DocumentSettings.DocumentSettings"; } }

		// 同一内容のインスタンスを返す
		public override DbEntity Clone() {
			// Builds a default instance and lets Copy overwrite it, so fields that Copy skips,
			// such as DrawingInfoTarget, keep constructor defaults.
			DocumentSettings newSettingsEntity = new DocumentSettings();
			newSettingsEntity.Copy(this);
			return newSettingsEntity;
		}

		// 同一内容で作成
		public override void Copy(DbEntity sourceEntity) {
			// A source that is not a DocumentSettings copies only the base part. Otherwise
			// settings, external setting and external data are refilled in place, and the custom
			// property sets are cloned or nulled to match the source.
			base.Copy(sourceEntity);

			DocumentSettings sourceSettingsEntity = sourceEntity as DocumentSettings;
			if (sourceSettingsEntity != null) {
				this.settings.Clear();
				this.settings.Copy(sourceSettingsEntity.settings);

				CustomProperties customProperties = sourceSettingsEntity.documentInfoProperties;
				if (customProperties != null) {
					this.documentInfoProperties = customProperties.Clone();
				}
				else {
					this.documentInfoProperties = null;
				}

				customProperties = sourceSettingsEntity.designOutdoorConditionProperties;
				if (customProperties != null) {
					this.designOutdoorConditionProperties = customProperties.Clone();
				}
				else {
					this.designOutdoorConditionProperties = null;
				}

				this.currentDateTime = sourceSettingsEntity.currentDateTime;
				this.lastFileWriteDateTime = sourceSettingsEntity.lastFileWriteDateTime;

				this.extDocPropertySetting.Copy(sourceSettingsEntity.extDocPropertySetting);
				this.extDocPropertyData.Copy(sourceSettingsEntity.extDocPropertyData);
			}
		}

#endregion


#region Read, Writeの実装

		// 読み込み
		public override void Read(DictionaryReader reader) {
			// Each part reads under its own key prefix. Empty property sets become null to match
			// the never-set state that GetDocumentInfoProperty and
			// GetDesignOutdoorConditionProperty report as null.
			base.Read(reader);

			this.settings.Read(reader, "Item.");

			this.documentInfoProperties = new CustomProperties();
			this.documentInfoProperties.Read(reader, "DocumentInfoProperties.");
			if (this.documentInfoProperties.Count == 0)
				this.documentInfoProperties = null;

			this.designOutdoorConditionProperties = new CustomProperties();
			this.designOutdoorConditionProperties.Read(reader, "DesignOutdoorConditionProperties.");
			if (this.designOutdoorConditionProperties.Count == 0)
				this.designOutdoorConditionProperties = null;

			this.extDocPropertySetting.Read(reader, "ExtDocPropertySetting.");
			this.extDocPropertyData.Read(reader, "ExtDocPropertyData.");
		}

		// 書き出し
		public override void Write(DictionaryWriter writer) {
			// With a Database attached, beam-confirmed entries are pruned to the current external
			// reference IDs before writing; without one, the full settings are written. Either way
			// the live settings are not modified. Null property sets are skipped, and Read turns
			// their absence back into null.
			base.Write(writer);

			SettingsProvider settings;
			if (this.Database != null) {
				settings = this.CloneByUnusedRemoveBeamComfirmed(this.Database.ExternalReferenceSetting.GetExternalIDs());
			}
			else {
				settings = this.Settings;
			}
			settings.Write(writer, "Item.");

			CustomProperties customProperties = this.documentInfoProperties;
			if (customProperties != null) {
				customProperties.Write(writer, "DocumentInfoProperties.");
			}

			customProperties = this.designOutdoorConditionProperties;
			if (customProperties != null) {
				customProperties.Write(writer, "DesignOutdoorConditionProperties.");
			}

			this.extDocPropertySetting.Write(writer, "ExtDocPropertySetting.");
			this.extDocPropertyData.Write(writer, "ExtDocPropertyData.");
		}

#endregion


#region プロパティ・メソッドの実装

		/// <summary>
		/// Base parameters win. A raw settings key sets value first, but the prefixed names below
		/// overwrite it if they also match. The Substring offsets equal the prefix lengths (21, 20
		/// and 31). Example: "DrawingInfoProperty_Scale" reads "Scale" from the current layout
		/// through get_DrawingInfoProperty.
		/// </summary>
		public override bool GetParameter(string name, ref string value) {
			if (base.GetParameter(name, ref value))
				return true;

			bool found = false;

			if (this.settings.ContainsKey(name)) {
				found = true;
				value = this.settings[name];
			}
			if (name.StartsWith("DocumentInfoProperty_")) {
				string propName = name.Substring(21);
				value = this.get_DocumentInfoProperty(propName);
				found = true;
			}
			else if (name.StartsWith("DrawingInfoProperty_")) {
				string propName = name.Substring(20);
				value = this.get_DrawingInfoProperty(propName);
				found = true;
			}
			else if (name.StartsWith("DesignOutdoorConditionProperty_")) {
				string propName = name.Substring(31);
				value = this[propName];
				found = true;
			}
			else if (name == "CurrentDateTime") {
				// DateTime.ToString() uses the current culture's format.
				value = this.CurrentDateTime.ToString();
				found = true;
			}
			else if (name == "LastFileWriteDateTime") {
				value = this.LastFileWriteDateTime.ToString();
				found = true;
			}
			else if (name == "DocumentFilename") {
				value = this.DocumentFilename;

				// ライセンスで開発版を表示しているならば、情報を表示する。
				if (Application.Info.OfficeLicense) {
					string infoFilename = Application.Directories.LocalDataFiles + "Infomation.xml";
					SettingsProvider info = new SettingsProvider();
					info.Load(infoFilename);
					if (info.ContainsKey("DebugPropertyFileName")) {
						value = info.get_String("DebugPropertyFileName");
					}
				}

				found = true;
			}
			else if (name == "DocumentFilepath") {
				value = this.DocumentFilepath;

				// ライセンスで開発版を表示しているならば、情報を表示する。
				if (Application.Info.OfficeLicense) {
					string infoFilename = Application.Directories.LocalDataFiles + "Infomation.xml";
					SettingsProvider info = new SettingsProvider();
					info.Load(infoFilename);
					if (info.ContainsKey("DebugPropertyFilePath")) {
						value = info.get_String("DebugPropertyFilePath");
					}
				}

				found = true;
			}
			else if (name == "DocumentGUID") {
				// Reads straight from Database, which must be attached for this name.
				value = this.Database.DocumentGUID;

				found = true;
			}
			else if (name == "DocumentRevisionGUID") {
				value = this.Database.DocumentRevisionGUID;

				found = true;
			}

			return found;
		}

		/// <summary>
		/// Only raw settings keys and the DocumentInfo/DrawingInfo prefixes are writable here. Raw
		/// keys are assigned through the field's indexer rather than the Settings property, so that
		/// setter's Equal check, Backup and Database mirroring are not run for them.
		/// </summary>
		public override bool SetParameter(string name, string value) {
			if (base.SetParameter(name, value))
				return true;

			bool found = false;
			if (this.settings.ContainsKey(name)) {
				found = true;
				this.settings[name] = value;
			}
			if (name.StartsWith("DocumentInfoProperty_")) {
				string propName = name.Substring(21);
				this.set_DocumentInfoProperty(propName, value);
				found = true;
			}
			else if (name.StartsWith("DrawingInfoProperty_")) {
				string propName = name.Substring(20);
				this.set_DrawingInfoProperty(propName, value);
				found = true;
			}
			return found;
		}

		/// <summary>
		/// Builds IDs as "Category.Prefix_Name". Declared names come first, then external names not
		/// already declared; each category has its own collection for that check. The four
		/// system-info IDs are always added, and the two GUID IDs only when the named debug switch
		/// is on.
		/// </summary>
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(GetPropertyIDsArg arg) {
			System.Collections.Specialized.StringCollection ss = new System.Collections.Specialized.StringCollection();

			ValleLia.Tools.StringCollection nameCategories = new ValleLia.Tools.StringCollection();
			ValleLia.Tools.StringCollection groupCategories = new ValleLia.Tools.StringCollection();
			ValleLia.Tools.StringCollection modelCategories = new ValleLia.Tools.StringCollection();

			foreach (CustomPropertySetting setting in this.DocumentInfoPropertySettings) {
				ss.Add("DocumentInfo." + "DocumentInfoProperty_" + setting.PropertyName);
				nameCategories.Add(setting.PropertyName);
			}
			if (this.extDocPropertyData.HasDocumentInfoProperty) {
				foreach (string name in this.extDocPropertyData.GetNamesInDocumentInfoProperty()) {
					if (!nameCategories.Contains(name)) {
						ss.Add("DocumentInfo." + "DocumentInfoProperty_" + name);
					}
				}
			}
			foreach (CustomPropertySetting setting in this.DrawingInfoPropertySettings) {
				ss.Add("DrawingInfo." + "DrawingInfoProperty_" + setting.PropertyName);
				groupCategories.Add(setting.PropertyName);
			}
			if (this.extDocPropertyData.HasDrawingInfoProperty) {
				foreach (string name in this.extDocPropertyData.GetNamesInDrawingInfoProperty()) {
					if (!groupCategories.Contains(name)) {
						ss.Add("DrawingInfo." + "DrawingInfoProperty_" + name);
					}
				}
			}

			foreach (CustomPropertySetting setting in this.DesignOutdoorConditionSettings) {
				ss.Add("DesignOutdoorCondition." + "DesignOutdoorConditionProperty_" + setting.PropertyName);
				modelCategories.Add(setting.PropertyName);
			}
			if (this.extDocPropertyData.HasDesignOutdoorConditionProperty) {
				foreach (string name in this.extDocPropertyData.GetNamesInDesignOutdoorConditionProperty()) {
					if (!modelCategories.Contains(name)) {
						ss.Add("DesignOutdoorCondition." + "DesignOutdoorConditionProperty_" + name);
					}
				}
			}

			ss.Add("DocumentSystemInfo." + "CurrentDateTime");
			ss.Add("DocumentSystemInfo." + "LastFileWriteDateTime");
			ss.Add("DocumentSystemInfo." + "DocumentFilename");
			ss.Add("DocumentSystemInfo." + "DocumentFilepath");

			// テンプレートドキュメントで面積チェックのパフォーマンス改善の影響で、DocumentGUIDの参照をやめる
			if (Application.get_Debug("図面のGUIDをプロパティ表示")) {
				ss.Add("DocumentSystemInfo." + "DocumentGUID");
				ss.Add("DocumentSystemInfo." + "DocumentRevisionGUID");
			}

			return ss;
		}

		#endregion


		#region DbEntity-のプロパティ・メソッドの実装

		/// <summary>
		/// Adjusts only states the base reports as Normal. Document- and drawing-info IDs are
		/// ReadOnly when the external data contains the name, and None otherwise, including
		/// whenever no external data of that kind exists. Example:
		/// "DocumentInfo.DocumentInfoProperty_Title" strips the 34-character category to give
		/// "Title". Design-outdoor and system-info IDs are always ReadOnly.
		/// </summary>
		public override PropertyState GetPropertyState(string propertyID) {
			PropertyState state = base.GetPropertyState(propertyID);
			if (state == PropertyState.Normal) {
				if (propertyID.StartsWith("DocumentInfo.")) {
					if (this.extDocPropertyData.HasDocumentInfoProperty) {
						string name;
						const string category = "DocumentInfo.DocumentInfoProperty_";
						name = propertyID.Substring(category.Length);

						if (!this.extDocPropertyData.ContainsDocumentInfoProperty(name)) {
							state = PropertyState.None;
						}
						else {
							state = PropertyState.ReadOnly;
						}
					}
					else {
						state = PropertyState.None;
					}
				}
				else if (propertyID.StartsWith("DrawingInfo.")) {
					if (this.extDocPropertyData.HasDrawingInfoProperty) {
						string category = "DrawingInfo.DrawingInfoProperty_";
						string name = propertyID.Substring(category.Length);
						if (!this.extDocPropertyData.ContainsDrawingInfoProperty(name)) {
							state = PropertyState.None;
						}
						else {
							state = PropertyState.ReadOnly;
						}
					}
					else {
						state = PropertyState.None;
					}
				}
				else if (propertyID.StartsWith("DesignOutdoorCondition.")) {

					state = PropertyState.ReadOnly;
				}
				else if (propertyID.StartsWith("DocumentSystemInfo.")) {
					state = PropertyState.ReadOnly;
				}
			}

			return state;
		}

		/// <summary>
		/// Entering the database copies this entity's settings and external data into the Database
		/// copies that the Settings setter and SetExternalDocumentPropertyData keep up to date
		/// afterwards.
		/// </summary>
		public override void AddToDatabaseEvent(DatabaseEventArg arg) {
			this.Database.DocumentSettings.Clear();
			SettingsProvider documentSettings = this.settings;
			this.Database.DocumentSettings.Copy(documentSettings);

			this.Database.ExternalDocumentPropertyData.Clear();
			ExternalDocumentPropertyData extDocPropertyData = this.extDocPropertyData;
			this.Database.ExternalDocumentPropertyData.Copy(extDocPropertyData);
		}
		/// <summary>
		/// Leaving the database clears both Database copies, so they no longer reflect this entity.
		/// </summary>
		public override void RemoveToDatabaseEvent(DatabaseEventArg arg) {
			this.Database.DocumentSettings.Clear();

			this.Database.ExternalDocumentPropertyData.Clear();
		}
		/// <summary>
		/// Restoring repeats the add-time mirroring so the Database copies match this entity's
		/// state again.
		/// </summary>
		public override void RestoreToDatabaseEvent(DatabaseEventArg arg) {
			this.Database.DocumentSettings.Clear();
			SettingsProvider documentSettings = this.settings;
			this.Database.DocumentSettings.Copy(documentSettings);

			this.Database.ExternalDocumentPropertyData.Clear();
			ExternalDocumentPropertyData extDocPropertyData = this.extDocPropertyData;
			this.Database.ExternalDocumentPropertyData.Copy(extDocPropertyData);
		}
		#endregion

		#endregion
	}
}
