/*
 * Builds a checklist tree of drawing entities to export and remembers between runs which entries
 * the user left unchecked. It runs in one of two modes, chosen by the caller's choice of
 * InitEntityTreeView or InitEntityTreeViewForFirePenetration after construction. In the plain
 * mode, DordeNoExportDatas groups entities by normalised entity type under category and type
 * nodes. In the fire-penetration mode, DordeNoExportDatasForFirePenetration groups crossings by
 * compartment type and purpose, and a floor drop-down filters them, rebuilding the tree whenever
 * the checked floors change. Tree nodes with a null Tag are grouping nodes, and leaf Tags carry
 * the entries. On OK, OnClosing rejects an empty selection and writes the unchecked entries and
 * floors to the settings provider under viewport-scoped keys, which the next initialisation reads
 * back to uncheck the same items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// SPIDER+連携出力ダイアログ
	/// </summary>
	public class DordeNoExportDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// These four buttons are handed to the tree view in InitializeComponent as its check-all,
		/// uncheck-all, collapse-all and expand-all buttons; both Init paths enable or disable them
		/// together depending on whether there is any input.
		/// </summary>
		private FlatButton checkallButton;
		private FlatButton uncheckallButton;
		private FlatButton minusButton;
		private FlatButton plusButton;
		private System.Windows.Forms.Label labelAggregateEntity;
		private ThreeStateCheckTreeView entityTreeView;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Owner-drawn drop-down whose face shows the checked floors (see FloorValueBox_DrawItem)
		/// and whose DropDown event opens the floor selection popup instead of a normal list.
		/// </summary>
		private ValueBox floorValueBox;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// エンティティツリービューの項目を選択すると発生します。
		/// </summary>
		public event EventHandler EntityTreeViewAfterSelect;
		/// <summary>
		/// Supplies the room category used to give each entry a room order index;
		/// InitEntityTreeView returns without building anything while this is null.
		/// </summary>
		private ZoneSetting zoneSetting = null;
		/// <summary>
		/// Part of every settings key this dialog reads or writes, so each viewport keeps its own
		/// unchecked lists.
		/// </summary>
		private uint viewportID = 0;
		/// <summary>
		/// Settings store for the unchecked entries and floors; written in OnClosing and
		/// SaveUnChecked and read back by the GetUnChecked* methods and
		/// InitEntityTreeViewForFirePenetration.
		/// </summary>
		private SettingsProvider settings = null;
		/// <summary>
		/// Full fire-penetration input, kept so that every floor change can rebuild the tree; each
		/// item pairs (compartment type, entity, crossing point, compartment entity) with its floor
		/// name.
		/// </summary>
		private List<KeyValuePair<Tuple<String, DbEntity, ValleLia.Math.Point, DbEntity>, String>> firePenetrationEntities;
		private FloorHeightSetting floorSetting = null;

		/// <summary>
		/// 出力情報
		/// </summary>
		public class DordeNoExportData : System.IComparable
		{
			/// <summary>
			/// エンティティまたはエンティティ種別名
			/// </summary>
			public string DataName = "";
			/// <summary>
			/// 部屋名
			/// </summary>
			public string RoomName = "";
			/// <summary>
			/// 部屋名の並び順の番号
			/// </summary>
			public int RoomNameIndex = 0;
			/// <summary>
			/// エンティティ
			/// </summary>
			public DbEntity Entity = null;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DordeNoExportData()
			{
			}
			/// <summary>
			/// 表示名
			/// </summary>
			public string DispName
			{
				// Combines the data name and room name, e.g. DataName "X" and RoomName "R" give "X
				// (R)"; this text is both the Name and Text of the leaf node.
				get
				{
					string roomName = "";

					roomName = this.RoomName;

					string result = this.DataName + " (" + roomName + ")";
					return result;
				}
			}
			/// <summary>
			/// 順序の比較
			/// </summary>
			public virtual int CompareTo(object obj)
			{
				var spu = obj as DordeNoExportData;
				// Anything that is not DordeNoExportData sorts before this entry.
				if (spu == null)
					return -1;

				// Data names decide first; room order only breaks ties between equal names.
				int compareResult = StringConvert.CompareDivideNumber(this.DataName, spu.DataName);

				// 部屋名の順序を優先
				if (compareResult == 0)
				{
					// When the room names match too, compareResult is 0 and the two entries count
					// as equal.
					if (this.RoomName != spu.RoomName)
					{
						// An entry whose room is "部屋未設定" goes after every named room; e.g. "FCU
						// (部屋未設定)" sorts after "FCU (R)". Otherwise the rooms are ordered by their
						// RoomNameIndex from the zone setting, not alphabetically.
						if (this.RoomName == "部屋未設定")
							return 1;
						else if (spu.RoomName == "部屋未設定")
							return -1;
						else
							return this.RoomNameIndex.CompareTo(spu.RoomNameIndex);
					}
				}

				return compareResult;
			}
		}
		/// <summary>
		/// 防火区画貫通部出力情報
		/// </summary>
		public class DordeNoExportDataForFirePenetration : System.IComparable
		{
			/// <summary>
			/// エンティティまたはエンティティ種別名
			/// </summary>
			public string DataName = "";
			/// <summary>
			/// 部屋名
			/// </summary>
			public string PurposeName = "";
			/// <summary>
			/// 種別名
			/// </summary>
			public string FireCompartmentType = "";
			/// <summary>
			/// クロス位置
			/// </summary>
			public ValleLia.Math.Point CrossPoint;
            /// <summary>
            /// エンティティ
            /// </summary>
            public DbEntity Entity = null;
            /// <summary>
            /// RTFireCompartment用
            /// </summary>
            public DbEntity Firecompartment = null;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DordeNoExportDataForFirePenetration()
			{
			}
			/// <summary>
			/// 表示名
			/// </summary>
			public string DispName
			{
				get
				{
					return DataName;
				}
			}
			/// <summary>
			/// 順序の比較
			/// </summary>
			public virtual int CompareTo(object obj)
			{
				// Any object that is not a fire-penetration entry sorts before this one.
				var spu = obj as DordeNoExportDataForFirePenetration;
				if (spu == null)
					return -1;

				// Only the data name is compared, so entries with equal names compare as 0 and
				// List.Sort, which is not stable, may leave them in any order.
				return StringConvert.CompareDivideNumber(this.DataName, spu.DataName);
			}
		}
		/// <summary>
		/// 出力情報群
		/// </summary>
		public class DordeNoExportDatas
		{
			/// <summary>
			/// Used only by AddData to look up each entry's room order index.
			/// </summary>
			ZoneSetting zoneSetting;
			/// <summary>
			/// 出力情報群
			/// </summary>
			public Dictionary<string, List<DordeNoExportData>> OutputData;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DordeNoExportDatas(ZoneSetting setting)
			{
				// Keyed by the normalised entity type string built in AddData; each list holds the
				// entries of that type.
				OutputData = new Dictionary<string, List<DordeNoExportData>>();
				this.zoneSetting = setting;
			}
			/// <summary>
			/// データ追加
			/// </summary>
			public void AddData(DbEntity dbEntity)
			{
				string entityID;

				// Builds one entry per entity: a display name, its room and room order index, and
				// a reference to the entity, then files it under a normalised type key.
				var newData = new DordeNoExportData();

				string dataName = dbEntity.Appellation;
				// Air volume units are named by kind plus their formatted size parameter, e.g.
				// "VAV " followed by that size text, instead of their appellation.
				AirVolume airVolume = dbEntity as AirVolume;
				if (airVolume != null)
				{
					string sizeFormat = "";
                    airVolume.GetParameter("FormatedSizeValue", ref sizeFormat);
					if (airVolume.IsVAV())
						dataName = "VAV " + sizeFormat;
					else
						dataName = "CAV " + sizeFormat;
				}

				// For a Machine the aggregate name and model number replace any name chosen above,
				// e.g. name "M" and model "N" give "M N".
				ValleLia.Entities.Facility.Machine machine = dbEntity as ValleLia.Entities.Facility.Machine;
				if (machine != null)
				{
					dataName = machine.AggregateMachineName + " " + machine.AggregateModelNumber;
				}

				newData.DataName = dataName;
				// The room comes from the entity's zone dependency parameter and is shown in
				// DispName.
				newData.RoomName = dbEntity.GetParameter("DependZoneProperty____ROOM___");

                ZoneCategory roomCategory = zoneSetting.GetRoomCategory();
                // The index orders rooms in DordeNoExportData.CompareTo; it follows the room
                // category's order rather than the text of the name.
                newData.RoomNameIndex = roomCategory.IndexOf(newData.RoomName);

                newData.Entity = dbEntity;

                // The entity type is normalised so related kinds share one bucket, e.g. a Stem
                // with group key "PAC" becomes "Facility.Stem.PAC" and then
                // "Facility.Machine.PAC".
                entityID = dbEntity.EntityType;
                if (entityID.StartsWith("Facility.Stem"))
                {
                    var stem = dbEntity as ValleLia.Entities.Facility.Stem;
                    if (stem != null)
                    {
                        if (stem.AggregateGroupKey == "PAC")
                            entityID = "Facility.Stem.PAC";
                        else if (stem.AggregateGroupKey == "AHU")
                            entityID = "Facility.Stem.AHU";
                    }
                }
                // These replacements act on every occurrence of the substring, so
                // "Facility.UserPart.Dummy" becomes "Facility.Machine.Dummy" and
                // "Facility.Stem.AHU" becomes "Facility.Machine.AHU".
                entityID = entityID.Replace("UserPart", "Machine");
                entityID = entityID.Replace("Stem", "Machine");
                // Dummy machines are split by their aggregate group key into the PAC, AHU and two
                // diffuser buckets; any other group key leaves them under
                // "Facility.Machine.Dummy".
                if (entityID == "Facility.Machine.Dummy")
                {
                    ValleLia.Entities.Facility.Machine dummy = dbEntity as ValleLia.Entities.Facility.Machine;
                    if (dummy != null)
                    {
                        if (dummy.AggregateGroupKey == "PAC")
                        {
                            entityID = "Facility.Machine.PAC";
                        }
                        else if (dummy.AggregateGroupKey == "AHU")
                        {
                            entityID = "Facility.Machine.AHU";
                        }
                        else if (dummy.AggregateGroupKey == "DiffuserCircle")
                        {
                            entityID = "Facility.Machine.DiffuserCircle";
                        }
                        else if (dummy.AggregateGroupKey == "DiffuserSquare")
                        {
                            entityID = "Facility.Machine.DiffuserSquare";
                        }
                    }
                }

				// Creates the bucket on the first entry of a type and appends afterwards, so
				// entries keep their input order until Sort runs.
				if (OutputData.ContainsKey(entityID))
				{
					OutputData[entityID].Add(newData);
				}
				else
				{
					var newDataList = new List<DordeNoExportData>();
					newDataList.Add(newData);
					OutputData[entityID] = newDataList;
				}
			}
			/// <summary>
			/// ソート
			/// </summary>
			public void Sort()
			{
				// Sorts each type's list with DordeNoExportData.CompareTo; the order of the type
				// keys themselves is not changed.
				foreach (var spus in OutputData.Values)
				{
					spus.Sort();
				}
			}
			/// <summary>
			/// 指定したエンティティタイプのエンティティ数の計算
			/// </summary>
			public int ToTalCount(string entityType)
			{
				int result = 0;

				// A null or empty type counts every entry of every type.
				if (string.IsNullOrEmpty(entityType))
				{
					foreach (List<DordeNoExportData> spus in OutputData.Values)
					{
						result += spus.Count;
					}
				}
				else if (entityType.StartsWith("Facility.Diffuser.") || entityType == "Facility.Machine.DiffuserCircle" || entityType == "Facility.Machine.DiffuserSquare")
				{
					// Diffuser-like types share one total: any "Facility.Diffuser." key plus the
					// two machine diffuser keys. E.g. with Facility.Diffuser.A holding 2 and
					// Facility.Machine.DiffuserCircle holding 3, asking for either gives 5.
					foreach (var srcType in OutputData.Keys)
					{
						if (srcType.StartsWith("Facility.Diffuser."))
							result += OutputData[srcType].Count;
						else if (srcType == "Facility.Machine.DiffuserCircle" || srcType == "Facility.Machine.DiffuserSquare")
							result += OutputData[srcType].Count;
					}
				}
				else if (entityType.StartsWith("Facility.AirVolume.VAV"))
				{
					foreach (var srcType in OutputData.Keys)
					{
						if (srcType.StartsWith("Facility.AirVolume.VAV"))
							result += OutputData[srcType].Count;
					}
				}
				else if (entityType.StartsWith("Facility.AirVolume.CAV"))
				{
					foreach (var srcType in OutputData.Keys)
					{
						if (srcType.StartsWith("Facility.AirVolume.CAV"))
							result += OutputData[srcType].Count;
					}
				}
				else if (entityType == "Facility.DuctJoint.EdgeWovenWire")
				{
					foreach (var srcType in OutputData.Keys)
					{
						if (srcType == "Facility.DuctJoint.EdgeWovenWire")
							result += OutputData[srcType].Count;
					}
				}
				else if (entityType.StartsWith("Facility.Machine"))
				{
                    // Every key starting with "Facility.Machine" is counted, including the
                    // diffuser buckets; with Facility.Machine.DiffuserCircle holding 3 and
                    // Facility.Machine.PAC holding 1, asking for "Facility.Machine.PAC" gives 4.
                    foreach (var srcType in OutputData.Keys)
                    {
                        if (srcType.StartsWith("Facility.Machine"))
                            result += OutputData[srcType].Count;
                    }
                }

				// A type that matches none of the families above counts 0, and GetEntityTreeInfo
				// then drops it from the tree.
				return result;
			}
			/// <summary>
			/// エンティティ数の計算
			/// </summary>
			public int ToTalCount()
			{
				// Null takes the count-everything branch.
				return ToTalCount(null);
			}
		}
		/// <summary>
		/// 出力情報群
		/// </summary>
		public class DordeNoExportDatasForFirePenetration
		{
			/// <summary>
			/// Held alongside the data; the methods shown here do not read it.
			/// </summary>
			ZoneSetting zoneSetting;
			/// <summary>
			/// 出力情報群
			/// </summary>
            public Dictionary<string,Dictionary<string, List<DordeNoExportDataForFirePenetration>>>
                    OutputData;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DordeNoExportDatasForFirePenetration(ZoneSetting setting)
			{
				// Two levels: compartment type string, then purpose name, then the list of
				// crossings.
				OutputData = new Dictionary<string, Dictionary<string, List<DordeNoExportDataForFirePenetration>>>();
				this.zoneSetting = setting;
			}

			/// <summary>
			/// A new set is built on every access, so it is a snapshot of the current type keys.
			/// </summary>
			public HashSet<string> CategoriesText => new HashSet<string>(OutputData.Keys);

			/// <summary>
			/// データ追加
			/// </summary>
			public void AddData(Tuple<String, DbEntity, ValleLia.Math.Point, DbEntity> inputEntity)
			{
				// Item1 is the compartment type, Item2 the crossing entity, Item3 the crossing
				// point and Item4 the compartment entity.
				var newData = new DordeNoExportDataForFirePenetration();

				String roomName = "";
				// The purpose name is empty unless the entity is a FacilityEntity with a purpose,
				// so such crossings share the "" purpose bucket.
				var facilityEntity = inputEntity.Item2 as FacilityEntity;
				if (facilityEntity != null)
				{
					var userPurpose = facilityEntity.GetPurpose();
					if (userPurpose != null)
					{
						roomName = userPurpose.Name;
					}
				}

				newData.DataName = inputEntity.Item2.Appellation;
				newData.PurposeName = roomName;
				newData.FireCompartmentType = inputEntity.Item1;
                newData.Entity = inputEntity.Item2;
                var crossPoint = inputEntity.Item3;
                newData.CrossPoint = crossPoint;
                newData.Firecompartment = inputEntity.Item4;

                // Creates the type level and the purpose level on first use, then appends.
                if (OutputData.ContainsKey(newData.FireCompartmentType))
				{
					var innerDictionary = OutputData[newData.FireCompartmentType];
					if (innerDictionary.ContainsKey(newData.PurposeName))
					{
                        innerDictionary[newData.PurposeName].Add(newData);
					}
					else
					{
						List<DordeNoExportDataForFirePenetration> newDataList = new List<DordeNoExportDataForFirePenetration>();
						newDataList.Add(newData);
						innerDictionary[newData.PurposeName] = newDataList;
					}
				}
				else
				{

					List<DordeNoExportDataForFirePenetration> newDataList = new List<DordeNoExportDataForFirePenetration>();
					newDataList.Add(newData);
					Dictionary<string, List<DordeNoExportDataForFirePenetration>> newDictionary = new Dictionary<string, List<DordeNoExportDataForFirePenetration>>();
					newDictionary[newData.PurposeName] = newDataList;
					OutputData[newData.FireCompartmentType] = newDictionary;
				}
			}
			/// <summary>
			/// ソート
			/// </summary>
			public void Sort()
			{
				// Sorts each purpose list by DataName only.
				foreach (var innerDict in OutputData.Values)
				{
					foreach (var spus in innerDict.Values)
					{
						spus.Sort();
					}
				}
			}
			/// <summary>
			/// 指定した種別、部屋名が一致するエンティティ数の計算
			/// </summary>
			public int ToTalCount(string firecompartmentTypeName, string purposeName)
			{
				int result = 0;

				// Both names must be non-empty to count one bucket; a missing pair gives 0. If
				// either is null or empty the total of everything is returned, so
				// ToTalCount("Area", "") is not limited to "Area".
				if (!string.IsNullOrEmpty(firecompartmentTypeName) && !string.IsNullOrEmpty(purposeName))
				{
					if (OutputData.ContainsKey(firecompartmentTypeName))
					{
						var purposeDictionary = OutputData[firecompartmentTypeName];
						if (purposeDictionary.ContainsKey(purposeName))
						{
							result = purposeDictionary[purposeName].Count;
						}
					}
				}
				else
				{
					foreach (Dictionary<string, List<DordeNoExportDataForFirePenetration>> purposeDictionary in OutputData.Values)
					{
						foreach (List<DordeNoExportDataForFirePenetration> spus in purposeDictionary.Values)
						{
							result += spus.Count;
						}
					}
				}

				return result;
			}
			/// <summary>
			/// 指定した種別が一致するエンティティ数の計算
			/// </summary>
			public int ToTalCount(string firecompartmentTypeName)
			{
				int result = 0;

				// A null or empty type counts everything, so in
				// UpdateEntityTreeViewForFirePenetration the "" type is checked against the grand
				// total.
				if (!string.IsNullOrEmpty(firecompartmentTypeName))
				{
					if (OutputData.ContainsKey(firecompartmentTypeName))
					{
						foreach (List<DordeNoExportDataForFirePenetration> spus in OutputData[firecompartmentTypeName].Values)
						{
							result += spus.Count;
						}
					}
				}
				else
				{
					foreach (Dictionary<string, List<DordeNoExportDataForFirePenetration>> spus in OutputData.Values)
					{
						foreach (List<DordeNoExportDataForFirePenetration> spus2 in spus.Values)
						{
							result += spus2.Count;
						}
					}
				}

				return result;

			}
			/// <summary>
			/// エンティティ数の計算
			/// </summary>
			public int ToTalCount()
			{
				// Empty strings take the count-everything branch.
				String emptyStr = "";
				return ToTalCount(emptyStr, emptyStr);
			}
		}

		/// <summary>
		/// DordeNoExportDialog1
		/// </summary>
		/// <param name="zone">ゾーン</param>
		/// <param name="currentViewportID">ビューポートID</param>
		/// <param name="settingsProvider">設定プロバイダ</param>
		public DordeNoExportDialog(ZoneSetting zone, uint currentViewportID, SettingsProvider settingsProvider, string[] floorArray)
		{
			// If any step below throws, ok stays false and the finally block disposes the
			// half-built form before the exception continues.
			bool ok = false;
			try
			{
				// 必ず最初に置く!!
				InitializeComponent();

				// 全体に割り振る！
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				//サイズ変更する可能性があるため
				this.FormBorderStyle = FormBorderStyle.Sizable;

				// The settings provider and viewport ID must be set here because every later save
				// and restore builds its keys from them.
				zoneSetting = zone;
				settings = settingsProvider;
				viewportID = currentViewportID;

				// This is the full floor list; InitEntityTreeViewForFirePenetration later reorders
				// and extends it from the input.
				allFloorArray = floorArray;

				ok = true;
			}
			finally
			{
				if (!ok)
				{
					Dispose();
				}
			}
		}
		/// <summary>
		/// 破棄処理
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the designer container, and the finally block still runs the base disposal
			// if that throws.
			try
			{
				if (disposing)
				{

					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Layout code: wires the four buttons into the tree view, gives OK and Cancel their dialog
		/// results, and makes the floor box an owner-drawn drop-down. It sets FormBorderStyle to
		/// None, which the constructor later overrides with Sizable.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DordeNoExportDialog));
			this.checkallButton = new ValleLia.Forms.Controls.FlatButton();
			this.uncheckallButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.labelAggregateEntity = new System.Windows.Forms.Label();
			this.entityTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.floorValueBox = new ValleLia.Forms.Controls.ValueBox();

			this.SuspendLayout();
			resources.ApplyResources(this.checkallButton, "checkallButton");
			this.checkallButton.FlatStyle = false;
			this.checkallButton.Name = "checkallButton";
			this.checkallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.checkallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.uncheckallButton, "uncheckallButton");
			this.uncheckallButton.FlatStyle = false;
			this.uncheckallButton.Name = "uncheckallButton";
			this.uncheckallButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.uncheckallButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ButtonImageKey = "FolderMinus";
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.ShowImage = true;
			this.minusButton.ShowText = false;
			this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ButtonImageKey = "FolderPlus";
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.ShowImage = true;
			this.plusButton.ShowText = false;
			this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			resources.ApplyResources(this.labelAggregateEntity, "labelAggregateEntity");
			this.labelAggregateEntity.Name = "labelAggregateEntity";
			resources.ApplyResources(this.entityTreeView, "entityTreeView");
			this.entityTreeView.CheckAllButton = checkallButton;
			this.entityTreeView.CollapseAllButton = minusButton;
			this.entityTreeView.ExpandAllButton = plusButton;
			this.entityTreeView.ItemHeight = 20;
			this.entityTreeView.KeepSelectAfterCollapseAll = false;
			this.entityTreeView.Name = "entityTreeView";
			this.entityTreeView.UncheckAllButton = uncheckallButton;
			this.entityTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.EntityTreeView_AfterSelect);
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.floorValueBox, "floorValueBox");
			this.floorValueBox.Name = "floorValueBox";
			this.floorValueBox.OwnerDrawItem = true;
			this.floorValueBox.OwnerDropDown = true;
			this.floorValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.floorValueBox.TitleAlwaysEnabled = true;
			this.floorValueBox.DrawItem += new DrawItemEventHandler(this.FloorValueBox_DrawItem);
			this.floorValueBox.DropDown += new EventHandler(this.FloorValueBox_DropDown);

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.floorValueBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkallButton);
			this.Controls.Add(this.uncheckallButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.labelAggregateEntity);
			this.Controls.Add(this.entityTreeView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DordeNoExportDialog";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Every floor known to the fire-penetration mode, in display order.
		/// </summary>
		string[] allFloorArray;
		/// <summary>
		/// Floors whose crossings are shown; stays null until InitEntityTreeViewForFirePenetration
		/// assigns it through the property.
		/// </summary>
		string[] checkedFloorArray;
		string[] CheckedFloorArray
		{
			get { return checkedFloorArray; }
			set
			{
				// Compares references, so assigning any new array rebuilds the tree even if it
				// holds the same floors, while reassigning the same array does nothing.
				if (checkedFloorArray != value)
				{
					checkedFloorArray = value;
					UpdateEntityTreeViewForFirePenetration();
				}
			}
		}

		/// <summary>
		/// 出力情報
		/// </summary>
		public DordeNoExportDatas ExportDatas = null;
		/// <summary>
		/// 出力情報
		/// </summary>
		public DordeNoExportDatasForFirePenetration ExportDatasForFirePenetration = null;

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Cancel or any other result closes without checks or saving.
			if (DialogResult != System.Windows.Forms.DialogResult.OK)
			{
				e.Cancel = false;

				return;
			}

			// Exactly one mode is handled; if ExportDatas is set, the fire-penetration data is
			// ignored here.
			if (ExportDatas != null)
			{
				var checkList = new List<DordeNoExportData>();
				this.GetChecked(entityTreeView.Nodes, checkList);
				if (checkList.Count == 0)
				{
					ValleLia.Application.MessageBox.ShowError("出力する情報がありません。", "SPIDER+連携");
					e.Cancel = true;
					return;
				}
				//前のを残る可能性があるから、
				string viewportIDKey = "DordeNoExportDialog." + this.viewportID + ".";
				// The trailing dot keeps viewport 3 from clearing keys of viewport 31, and the
				// "DordeNoExportDialog.FirePenetration." keys are not matched either.
				this.settings.RemoveStartsWith(viewportIDKey);

				// Unchecked entries are stored rather than checked ones, so entities that are new
				// on the next run start out checked.
				var unCheckList = new List<DordeNoExportData>();
				this.GetUnChecked(entityTreeView.Nodes, unCheckList);

				// チェックを外したエンティティをUIDで保存する
				this.settings.set_Int32(viewportIDKey + "Count", unCheckList.Count);
				// Layout: "{prefix}Count", then "{prefix}{i}.ExternalID" and
				// "{prefix}{i}.EntityID" for i from 0; e.g. viewport 3 writes
				// "DordeNoExportDialog.3.0.ExternalID".
				for (int i = 0; i < unCheckList.Count; i++)
				{
					DbEntity ent = unCheckList[i].Entity;
					this.settings.set_UInt32(viewportIDKey + i + ".ExternalID", ent.ExternalID);
					ent = unCheckList[i].Entity;
					this.settings.set_UInt32(viewportIDKey + i + ".EntityID", ent.ID);
				}

			}
			else if (ExportDatasForFirePenetration != null)
			{
				var checkList = new List<DordeNoExportDataForFirePenetration>();
				this.GetChecked(entityTreeView.Nodes, checkList);
				if (checkList.Count == 0)
				{
					ValleLia.Application.MessageBox.ShowError("出力する情報がありません。", "SPIDER+連携");
					e.Cancel = true;
					return;
				}

				// The prefix ends with the separator after the viewport ID, so the removal clears
				// this viewport's UnCheckedFloor keys and every per-type count, and no key of another
				// viewport. SaveUnChecked depends on this, because it continues from whatever count
				// is stored.
				string baseKey = "DordeNoExportDialog.FirePenetration." + this.viewportID;
				string floorViewportIDKey = baseKey + ".UnCheckedFloor.";
				//前のを残る可能性があるから、
				this.settings.RemoveStartsWith(baseKey + ".");

				// The count is stored as a 16-bit value and read back with GetInt16; e.g. 5 floors
				// with 3 checked store 2.
				var unCheckedFloorCount = (short)(allFloorArray.Length - checkedFloorArray.Length);
				this.settings.set_Int16(floorViewportIDKey + "Count", unCheckedFloorCount);
				int loopIndex = 0;
				// Floors are written in allFloorArray order under indexes 0, 1, ..., for each
				// floor absent from the checked array.
				for (int i = 0; i < allFloorArray.Length; i++)
				{
					var checkFindFlag = false;
					string[] tmpCheckedArray = checkedFloorArray;
					for (int j = 0; j < tmpCheckedArray.Length; j++)
					{
						if (tmpCheckedArray[j] == allFloorArray[i])
						{
							checkFindFlag = true;
							break;
						}
					}
					if (!checkFindFlag)
					{
						this.settings.set_String(floorViewportIDKey + loopIndex, allFloorArray[i]);
						loopIndex = loopIndex + 1;
					}
				}

				// SaveUnChecked appends after the removal above, so its per-type counts start
				// again from 0.
				List<DordeNoExportDataForFirePenetration> unCheckList = new List<DordeNoExportDataForFirePenetration>();
				this.GetUnChecked(this.entityTreeView.Nodes, unCheckList);

				// チェックを外したエンティティをUIDで保存する
				this.SaveUnChecked(unCheckList);

			}
		}

		/// <summary>
		/// 出力する対象のエンティティを取得します。
		/// </summary>
		/// <returns>チェックされたエンティティが返されます。</returns>
		public List<DbEntity> GetCheckedEntities()
		{
			// Walks the tree built by InitEntityTreeView and returns the entity of every checked
			// leaf in tree order.
			var sourceList = new List<DordeNoExportData>();
			this.GetChecked(entityTreeView.Nodes, sourceList);

			var resultList = new List<DbEntity>();

			for (int i = 0; i < sourceList.Count; i++)
			{
				DordeNoExportData spu = sourceList[i];
				resultList.Add(spu.Entity);
			}

			return resultList;
		}
		/// <summary>
		/// エンティティツリービュー項目の初期化
		/// </summary>
		/// <param name="dbEntityList">データ収集されたエンティティ</param>
		public void InitEntityTreeView(List<DbEntity> dbEntities)
		{
			// Without a zone setting nothing is built, ExportDatas stays null and the buttons keep
			// their current state.
			if (zoneSetting == null)
				return;

			// A new data set replaces any earlier one, and every entity is added before the single
			// Sort.
			ExportDatas = new DordeNoExportDatas(zoneSetting);

			for (int n = 0; n < dbEntities.Count; n++)
			{
				ExportDatas.AddData(dbEntities[n]);
			}

			ExportDatas.Sort();

			// 先頭列の順序を決めるために使う。
			var categorieList = new StringCollection();

			// エンティティ種別の配置を容易にするため、
			// 機器系を先頭にして、ダクト系を末尾にする。ただし、制気口は先頭列に配置する。
			for (long seq = 0L; seq <= 2L; seq++)
			{
				// Three passes over the registered entity types fix the category order:
				// "Facility.Diffuser" types, then types ending in DiffuserCircle or
				// DiffuserSquare, then duct types; a type already taken by an earlier pass is
				// skipped.
				foreach (var info in ValleLia.Application.EntityInfos.Values)
				{
					if (categorieList.Contains(info.ID))
						continue;

					// 制気口
					if (seq == 0)
					{
						if (!info.ID.StartsWith("Facility.Diffuser"))
							continue;
					}
					// 制気口その２
					else if (seq == 1)
					{
						if (!(info.ID.EndsWith("DiffuserCircle") || info.ID.EndsWith("DiffuserSquare")))
							continue;
					}
					// ダクト
					else if (seq == 2)
					{
						if (!info.IsDuct)
							continue;
					}

					if (!categorieList.Contains(info.ID))
						categorieList.Add(info.ID);
				}
			}

			// 機器（PAC, AHU）を追加。
			categorieList.Add("Facility.Machine.PAC");
			// The two machine buckets produced by AddData are appended after the duct types.
			categorieList.Add("Facility.Machine.AHU");

			// 未掲載の項目を現在のエンティティのならびで補う。
			var otherList = new StringCollection();
			// Only type IDs that both resolve in GetEntityTreeInfo and have entries in ExportDatas
			// produce nodes.
			foreach (var id in categorieList)
			{
				if (otherList.Contains(id))
					continue;
				string typeID = "", typeName = "", category = "";
				// Resolves the type ID, its display name and the category text used for the
				// top-level node.
				if (!GetEntityTreeInfo(id, out typeID, out typeName, out category))
					continue;
				if (!ExportDatas.OutputData.ContainsKey(typeID))
					continue;

				// The category text carries a count, e.g. a category "C" holding 4 entries gives
				// "C (4)"; types whose totals give the same text land under the same category
				// node, which is how the pooled diffuser count keeps diffusers together.
				TreeNodeCollection nodes = GetCategoryNodes(category + " (" + ExportDatas.ToTalCount(typeID) + ")");
				if (nodes == null)
					continue;
				var spus = ExportDatas.OutputData[typeID];

				if (otherList.Contains(typeID))
					continue;

				int parentNodeIndex = -1;
				// A separate type node is only made when the type name differs from its category;
				// otherwise the leaves go straight under the category.
				if (category != typeName)
				{
					// If a node with the same type text already exists, parentNodeIndex stays -1
					// and the leaves are added directly to the category level.
					var check = GetTreeNodeByText(nodes, typeName + " (" + spus.Count + ")");
					if (check == null)
					{
						TreeNode parent = new TreeNode();
						parent.Name = typeName;
						parent.Text = typeName + " (" + spus.Count + ")";
						parent.ImageKey = "EntityType";
						parent.SelectedImageKey = parent.ImageKey;
						parent.Tag = null;
						parentNodeIndex = nodes.Add(parent);
						entityTreeView.SetCheckBox(parent, true);
					}
				}
				if (!otherList.Contains(typeID))
					otherList.Add(typeID);

				// Each leaf's Tag is its DordeNoExportData, which is what GetChecked, GetUnChecked
				// and SetChecked look for; grouping nodes keep a null Tag.
				for (int n = 0; n < spus.Count; n++)
				{
					TreeNode child = new TreeNode();
					child.Name = spus[n].DispName;
					child.Text = spus[n].DispName;
					child.ImageKey = "EntityType";
					child.SelectedImageKey = child.ImageKey;
					child.Tag = spus[n];

					if (parentNodeIndex >= 0)
					{
						nodes[parentNodeIndex].Nodes.Add(child);
					}
					else
					{
						nodes.Add(child);
					}

					entityTreeView.SetCheckBox(child, true);
				}
			}

			// Every leaf starts checked, and the entries saved as unchecked for this viewport are
			// then unchecked again.
			var unCheckEntities = GetUnCheckedEntities();
			this.SetChecked(entityTreeView.Nodes, unCheckEntities, false);

			// With no input entities there is nothing to expand or check, so the four tree buttons
			// are disabled.
			if (dbEntities.Count == 0)
			{
				plusButton.Enabled = false;
				minusButton.Enabled = false;
				checkallButton.Enabled = false;
				uncheckallButton.Enabled = false;
			}
			else
			{
				plusButton.Enabled = true;
				minusButton.Enabled = true;
				checkallButton.Enabled = true;
				uncheckallButton.Enabled = true;
			}
		}
		/// <summary>
		/// エンティティツリービュー項目の初期化
		/// </summary>
		/// <param name="dbEntityList">データ収集されたエンティティ</param>
		public void InitEntityTreeViewForFirePenetration(List<KeyValuePair<Tuple<String, DbEntity, ValleLia.Math.Point, DbEntity>
            , String>> inputEntities)
		{
			//クロス貫通で選んだ対象のエンティティにより、チェックボックスを表示して、初期化
			HashSet<String> allFloorSet = new HashSet<string>();
			// Collects the distinct floor names found in the input.
			foreach (var kvp in inputEntities)
			{
				allFloorSet.Add(kvp.Value);
			}

			// Known floors that occur in the input keep their order, then new floors follow in set
			// order; e.g. known {1F, 2F, 3F} and input floors {3F, 1F, B1} give {1F, 3F, B1}, and
			// 2F is dropped.
			List<String> strList = new List<String>();
			strList.AddRange(allFloorArray.Intersect(allFloorSet));
			strList.AddRange(allFloorSet.Except(allFloorArray));
			allFloorArray = strList.ToArray();

			labelAggregateEntity.Text = "対象の防火区画貫通部を設定してください";

			//表示制御
			floorValueBox.Visible = true;
			// Shows the floor box and moves the tree down by its height, shrinking the tree by the
			// same amount so its bottom edge stays where it was.
			this.entityTreeView.Location = new System.Drawing.Point(this.entityTreeView.Location.X,
				floorValueBox.Size.Height + this.entityTreeView.Location.Y);

			this.entityTreeView.Size = new System.Drawing.Size(this.entityTreeView.Size.Width, this.entityTreeView.Size.Height - floorValueBox.Size.Height);

			// Must be assigned before CheckedFloorArray below, because that setter rebuilds the
			// tree from this list.
			firePenetrationEntities = inputEntities;

			// チェックを外した階を復元する
			string floorViewportIDKey = "DordeNoExportDialog.FirePenetration." + this.viewportID + ".UnCheckedFloor.";
			// Reads the floor names that OnClosing saved as unchecked for this viewport.
			int unCheckedFloorCount = this.settings.GetInt16(floorViewportIDKey + "Count", 0);
			string[] unCheckedFloorArray = new string[unCheckedFloorCount];
			var tempFloorList = new List<string>();
			for (int i = 0; i < unCheckedFloorCount; i++)
			{
				unCheckedFloorArray[i] = this.settings.GetString(floorViewportIDKey + i, "");
			}

			// Every current floor not on the saved list is checked; saved names that are no longer
			// floors are ignored, and with nothing saved all floors start checked.
			for (int i = 0; i < allFloorArray.Length; i++)
			{
				var unCheckFindFlag = false;
				for (int j = 0; j < unCheckedFloorArray.Length; j++)
				{
					if (allFloorArray[i] == unCheckedFloorArray[j])
					{
						unCheckFindFlag = true;
						break;
					}
				}
				if (!unCheckFindFlag)
				{
					tempFloorList.Add(allFloorArray[i]);
				}
			}

			// Assigning through the property triggers UpdateEntityTreeViewForFirePenetration.
			this.CheckedFloorArray = tempFloorList.ToArray();
		}
		/// <summary>
		/// Rebuilds the whole fire-penetration tree from firePenetrationEntities for the checked
		/// floors, then reapplies the saved unchecked states.
		/// </summary>
		private void UpdateEntityTreeViewForFirePenetration()
		{
			//前のを残る可能性があるから
			entityTreeView.Nodes.Clear();

			this.ExportDatasForFirePenetration = new DordeNoExportDatasForFirePenetration(zoneSetting);

			// Keeps only crossings whose floor is currently checked; the break stops one crossing
			// being added twice.
			for (int n = 0; n < this.firePenetrationEntities.Count; n++)
			{
				foreach (var floor in this.CheckedFloorArray)
				{
					var tmpKvp = this.firePenetrationEntities[n];
					if (tmpKvp.Value == floor)
					{
						ExportDatasForFirePenetration.AddData(tmpKvp.Key);
						break;
					}
				}
			}

			ExportDatasForFirePenetration.Sort();

			// 先頭列の順序を決めるために使う。
			var categorieList = new StringCollection();
			// Without the compartment type value list the method stops after clearing, leaving an
			// empty tree.
			var typeEnumNameDictionary = ValleLia.Application.ValueLists["FireCompartmentDivisionType"];
			if (typeEnumNameDictionary == null)
				return;

			// Loads the known compartment types to order the top-level nodes.
			var purposeTypes = new FireCompartmentTypes();
			purposeTypes.Load(ValleLia.Application.ValueLists["FireCompartmentDivisionType"], ValleLia.Application.Settings);

			foreach (var typeItem in purposeTypes.Types)
			{
				string name = "";
				// Known types are keyed by their enum name, and "Other" entries by their own name,
				// matching the type strings that SaveUnChecked tests for.
				if (typeItem.Type != ValleLia.Tools.FireCompartmentDivisionType.Other)
				{
					name = typeItem.Type.ToString();
				}
				else
				{
					name = typeItem.Name;
				}

				if (!string.IsNullOrEmpty(name) && !categorieList.Contains(name))
					categorieList.Add(name);
			}

			// Types present in the data but not known to the value list are appended after the
			// known ones, so none is left out.
			categorieList.AddRange(ExportDatasForFirePenetration.CategoriesText.Except(categorieList));

			foreach (var entType in categorieList)
			{
                // Types with no crossings, and types absent from the data, get no node.
                if (ExportDatasForFirePenetration != null && ExportDatasForFirePenetration.ToTalCount(entType) == 0)
                    continue;

				if (!this.ExportDatasForFirePenetration.OutputData.ContainsKey(entType))
					continue;

				if (entType != "")
				{
					// The node text uses the value list's display name for the type, or the raw
					// type string if it has none.
					String dividStr = typeEnumNameDictionary.get_NameOfValue(entType);
					if (dividStr == null)
					{
						dividStr = entType;
					}

					// The category node's text includes the total count for the type, as in
					// InitEntityTreeView.
					TreeNodeCollection nodes = GetCategoryNodes(dividStr + " (" + ExportDatasForFirePenetration.ToTalCount(entType) + ")");
					if (nodes == null)
						continue;
					var dict = this.ExportDatasForFirePenetration.OutputData[entType];
					foreach (var purposeName in dict.Keys)
					{
						var spfps = dict[purposeName];

						int parentNodeIndex = -1;
						// A purpose node is created unless one with the same text already exists
						// at this level, in which case parentNodeIndex stays -1.
						var check = GetTreeNodeByText(nodes, purposeName + " (" + spfps.Count + ")");
						if (check == null)
						{
							TreeNode parent = new TreeNode();
							parent.Name = purposeName;
							parent.Text = purposeName + " (" + spfps.Count + ")";
							parent.ImageKey = "EntityType";
							parent.SelectedImageKey = parent.ImageKey;
							parent.Tag = null;
							parentNodeIndex = nodes.Add(parent);
							entityTreeView.SetCheckBox(parent, true);
						}
						for (int n = 0; n < spfps.Count; n++)
						{
							bool findChild = false;
							// Under a new purpose node, crossings with the same DataName share one
							// leaf whose Tag is a list; e.g. two crossings named "D" give one leaf
							// "D (2)".
							if (parentNodeIndex >= 0)
							{
								foreach (TreeNode item in nodes[parentNodeIndex].Nodes)
								{
									var keyData = spfps[n].DataName;
									if (keyData == item.Name)
									{
										//既存
										var oldDataList = item.Tag as List<DordeNoExportDataForFirePenetration>;
										// A matching leaf whose Tag is not a list stops the search
										// without adding this crossing.
										if (oldDataList == null)
											break;
										var numberLength = oldDataList.Count + 1;
										item.Text = spfps[n].DataName + " (" + numberLength + ")";
										oldDataList.Add(spfps[n]);
										item.Tag = oldDataList;
										findChild = true;
										break;
									}
								}
								if (!findChild)
								{
									//新規
									TreeNode child = new TreeNode();
									child.Name = spfps[n].DataName;
									child.Text = spfps[n].DataName + " (" + "1" + ")";
									child.ImageKey = "EntityType";
									child.SelectedImageKey = child.ImageKey;
									List<DordeNoExportDataForFirePenetration> spqfList = new List<DordeNoExportDataForFirePenetration>();
									spqfList.Add(spfps[n]);
									child.Tag = spqfList;
									nodes[parentNodeIndex].Nodes.Add(child);
									entityTreeView.SetCheckBox(child, true);
								}
							}
							else
							{
								//新規
								TreeNode child = new TreeNode();
								child.Name = spfps[n].DataName;
								child.Text = spfps[n].DataName + " (" + "1" + ")";
								child.ImageKey = "EntityType";
								child.SelectedImageKey = child.ImageKey;
								List<DordeNoExportDataForFirePenetration> spqfList = new List<DordeNoExportDataForFirePenetration>();
								spqfList.Add(spfps[n]);
								child.Tag = spqfList;
								nodes.Add(child);
								entityTreeView.SetCheckBox(child, true);
							}
						}
					}
				}
				else
				{
					// Crossings with an empty compartment type are grouped by their part type and
					// certification number instead of by name.
					var purposeDictionary = this.ExportDatasForFirePenetration.OutputData[entType];
					foreach (var spus in purposeDictionary.Values)
					{
						// FireCompartmentPartsSummarizerによるグループ化
						var fcPartsCounter = new FireCompartmentPartsCounter(spus);
						// Each purpose bucket asks for a category text holding its own count, so
						// buckets with different counts get separate top-level nodes; crossings
						// whose entity is not FireCompartmentParts are counted out and get no
						// leaf.
						var parentNodeColl = GetCategoryNodes(string.Format("{0}({1})", "防火区画貫通要素", fcPartsCounter.TotalCount));

						foreach (var summarizedData in fcPartsCounter.GetSummarizedData())
						{

							TreeNode child = new TreeNode();
							child.Name = summarizedData.DisplayText;
							child.Text = summarizedData.DisplayText;
							child.ImageKey = "EntityType";
							child.SelectedImageKey = child.ImageKey;
							child.Tag = summarizedData.DordeNoExportDataForFirePenetrationList;

							parentNodeColl.Add(child);
							entityTreeView.SetCheckBox(child, true);

						}
					}
				}
			}

			// Leaves start checked, and the crossings saved as unchecked are unchecked again.
			var unCheckedDatpaForFirePenetration = GetUnCheckedEntitiesForFirePenetration();
			SetChecked(entityTreeView.Nodes, unCheckedDatpaForFirePenetration, false);

			// The buttons follow the whole input, not just the crossings on checked floors.
			if (this.firePenetrationEntities.Count == 0)
			{
				plusButton.Enabled = false;
				minusButton.Enabled = false;
				checkallButton.Enabled = false;
				uncheckallButton.Enabled = false;
			}
			else
			{
				plusButton.Enabled = true;
				minusButton.Enabled = true;
				checkallButton.Enabled = true;
				uncheckallButton.Enabled = true;
			}
		}

		/// <summary>
		/// Returns "すべて" when every floor is checked, otherwise the checked names joined by commas,
		/// e.g. {1F, 3F} gives "1F,3F" and no checked floors give an empty string.
		/// </summary>
		private string GetFormatFloorNames(String[] floorNames)
		{
			String result = string.Empty;

			if (floorNames.Length == allFloorArray.Length)
			{
				result = "すべて";
			}
			else
			{
				for (int i = 0; i < floorNames.Length; i++)
				{
					var floor = floorNames[i];

					if (result != string.Empty)
					{
						result += ",";
					}

					result += floor;
				}
			}

			return result;
		}

		/// <summary>
		/// Splits the category text on dots and walks down existing "EntityCategory" nodes whose
		/// text matches each part. Once a part is not found, it and every deeper part are created
		/// as new checkable category nodes. E.g. "A.B" with an existing "A" creates a child with
		/// text "B" and Name "A.B". The returned collection is where leaves go.
		/// </summary>
		private TreeNodeCollection GetCategoryNodes(string category)
		{
			var nodes = entityTreeView.Nodes;

			var names = category.Split('.');
			var filter = false;
			var name = string.Empty;

			for (int i = 0; i < names.Length; i++)
			{
				name += names[i];

				if (!filter)
				{
					filter = true;

					foreach (TreeNode child in nodes)
					{
						// Only category nodes are matched, so a type or leaf node with the same
						// text is not reused.
						if (child.ImageKey != "EntityCategory")
							continue;
						if (child.Text != names[i])
							continue;

						nodes = child.Nodes;
						filter = false;
						break;
					}

					if (!filter)
					{
						name += ".";
						continue;
					}
				}

				var node = new TreeNode();
				node.Text = names[i];
				node.Name = name;
				node.ImageKey = "EntityCategory";
				node.SelectedImageKey = node.ImageKey;
				node.Tag = null;
				nodes.Add(node);
				entityTreeView.SetCheckBox(node, true);
				nodes = node.Nodes;

				name += ".";
			}

			return nodes;
		}
		/// <summary>
		/// Returns the first node in this one level whose text matches exactly; it does not search
		/// deeper.
		/// </summary>
		private TreeNode GetTreeNodeByText(TreeNodeCollection nodes, string text)
		{
			if (nodes == null || nodes.Count == 0)
				return null;

			foreach (TreeNode child in nodes)
			{
				if (child.Text == text)
					return child;
			}

			return null;
		}
		/// <summary>
		/// Used in fire-penetration mode: unchecks, or with setCheck true checks, every leaf
		/// holding a crossing found in the saved list, and expands every node it visits.
		/// </summary>
		private void SetChecked(TreeNodeCollection nodes, List<Tuple<String, EntityKey, ValleLia.Math.Point>> checkEntityList, bool setCheck)
		{
			foreach (TreeNode child in nodes)
			{
				// Grouping nodes are handled after their children so their own three-state box can
				// be updated from the children.
				if (child.Tag == null)
				{
					SetChecked(child.Nodes, checkEntityList, setCheck);
					this.entityTreeView.UpdateCheckBoxByChildNode(child);
				}
				else
				{
					var spfp = child.Tag as DordeNoExportDataForFirePenetration;
					if (spfp != null)
					{
						// Each crossing is matched by compartment type, entity key and crossing
						// point, so one entity crossing twice can keep separate states.
						var entKey = new EntityKey(spfp.Entity.ExternalID, spfp.Entity.ID);
						if (IsContainsDordeNoExportDataForFirePenetration(checkEntityList, spfp.FireCompartmentType
                            , entKey, spfp.CrossPoint))
						{
							this.entityTreeView.SetCheckBox(child, setCheck);
						}
					}

					// A grouped leaf takes the new state when any one of its crossings is in the
					// saved list.
					var spfpList = child.Tag as List<DordeNoExportDataForFirePenetration>;
					if (spfpList != null)
					{
						for (int i = 0; i < spfpList.Count; i++)
						{
							var spu = spfpList[i];
							var entKey = new EntityKey(spu.Entity.ExternalID, spu.Entity.ID);
                            if (IsContainsDordeNoExportDataForFirePenetration(checkEntityList, spu.FireCompartmentType
                                , entKey, spu.CrossPoint))
                            {
                                this.entityTreeView.SetCheckBox(child, setCheck);
                            }
                        }
					}
				}

				child.Expand();
			}
		}

        /// <summary>
        /// Plain-mode counterpart: matches leaves by the entity's ExternalID and ID pair.
        /// </summary>
        private void SetChecked(TreeNodeCollection nodes, UInt32CollectionDictionary checkEntityList, bool setCheck)
        {
            foreach (TreeNode child in nodes)
            {
                if (child.Tag == null)
                {
                    SetChecked(child.Nodes, checkEntityList, setCheck);
                    this.entityTreeView.UpdateCheckBoxByChildNode(child);
                }
                else
                {
                    var spu = child.Tag as DordeNoExportData;
                    if (spu != null)
                    {
                        if (checkEntityList.Contains(spu.Entity.ExternalID, spu.Entity.ID))
                        {
                            this.entityTreeView.SetCheckBox(child, setCheck);
                        }
                    }
                }

                child.Expand();
            }
        }

        /// <summary>
        /// Collects the crossings of every checked leaf, in tree order; a list Tag adds all of its
        /// crossings.
        /// </summary>
        private void GetChecked(TreeNodeCollection nodes, List<DordeNoExportDataForFirePenetration> datas)
		{
			foreach (TreeNode child in nodes)
			{
				if (child.Tag != null)
				{
					if (this.entityTreeView.IsCheckBoxChecked(child))
					{
						var spufpSingle = child.Tag as DordeNoExportDataForFirePenetration;
						if (spufpSingle != null)
						{
							datas.Add(spufpSingle);
						}

						var spufpList = child.Tag as List<DordeNoExportDataForFirePenetration>;
						if (spufpList != null)
						{
							for (int i = 0; i < spufpList.Count; i++)
							{
								var spufp = spufpList[i];
								datas.Add(spufp);
							}
						}
					}

					// A leaf's children are not searched; only grouping nodes with a null Tag are
					// recursed into.
					continue;
				}

				GetChecked(child.Nodes, datas);
			}
		}
		/// <summary>
		/// Collects the entry of every checked leaf; Tags are cast to DordeNoExportData.
		/// </summary>
		private void GetChecked(TreeNodeCollection nodes, List<DordeNoExportData> datas)
		{
			foreach (TreeNode child in nodes)
			{
				if (child.Tag != null)
				{
					if (this.entityTreeView.IsCheckBoxChecked(child))
						datas.Add(child.Tag as DordeNoExportData);
					continue;
				}

				GetChecked(child.Nodes, datas);
			}
		}
		/// <summary>
		/// Returns false at the first leaf that is unchecked, recursing through grouping nodes; an
		/// empty collection gives true.
		/// </summary>
		private bool CheckAllChileNodeChecked(TreeNodeCollection nodes)
		{
			foreach (TreeNode child in nodes)
			{
				if (child.Tag == null)
				{
					if (!this.CheckAllChileNodeChecked(child.Nodes))
						return false;
					continue;
				}

				if (this.entityTreeView.IsCheckBoxUnchecked(child))
					return false;
			}

			return true;
		}
		/// <summary>
		/// Mirror of GetChecked for unchecked leaves; a grouped leaf adds all of its crossings.
		/// </summary>
		private void GetUnChecked(TreeNodeCollection nodes, List<DordeNoExportDataForFirePenetration> datas)
		{
			foreach (TreeNode child in nodes)
			{
				if (child.Tag != null)
				{
					if (this.entityTreeView.IsCheckBoxUnchecked(child))
					{
						var spufpItem = child.Tag as DordeNoExportDataForFirePenetration;
						if (spufpItem != null)
						{
							datas.Add(spufpItem);
						}

						var spufp = child.Tag as List<DordeNoExportDataForFirePenetration>;
						if (spufp != null)
						{
							for (int i = 0; i < spufp.Count; i++)
							{
								var spu = spufp[i];
								datas.Add(spu);
							}
						}
					}
					continue;
				}

				GetUnChecked(child.Nodes, datas);
			}
		}

		/// <summary>
		/// Mirror of GetChecked for unchecked leaves in plain mode.
		/// </summary>
		private void GetUnChecked(TreeNodeCollection nodes, List<DordeNoExportData> datas)
		{
			foreach (TreeNode child in nodes)
			{
				if (child.Tag != null)
				{
					if (this.entityTreeView.IsCheckBoxUnchecked(child))
						datas.Add(child.Tag as DordeNoExportData);
					continue;
				}

				GetUnChecked(child.Nodes, datas);
			}
		}

        /// <summary>
        /// Reads the list OnClosing wrote for the plain mode; an entity ID of 0, which is also the
        /// default when a key is missing, is skipped along with repeated pairs.
        /// </summary>
        private UInt32CollectionDictionary GetUnCheckedEntities()
        {
            var unCheckEntities = new UInt32CollectionDictionary();

            string viewportIDKey = "DordeNoExportDialog." + this.viewportID + ".";
            int count = (int)this.settings.GetInt32(viewportIDKey + "Count", 0);
            for (int i = 0; i < count; i++)
            {
                UInt32 externalID = this.settings.GetUInt32(viewportIDKey + i + ".ExternalID", 0);
                UInt32 entityID = this.settings.GetUInt32(viewportIDKey + i + ".EntityID", 0);
                if (entityID != 0 && !unCheckEntities.Contains(externalID, entityID))
                    unCheckEntities.Add(externalID, entityID);
            }

            return unCheckEntities;
        }

        private List<Tuple<String, EntityKey, ValleLia.Math.Point>> GetUnCheckedEntitiesForFirePenetration()
        {
            var unCheckList = new List<Tuple<String, EntityKey, ValleLia.Math.Point>>();

            // Reads back the layout SaveUnChecked writes: for each compartment type a
            // "{type}Count" key, then per index the ExternalID, EntityID and a point keyed by
            // "{ExternalID}.{EntityID}".
            string baseKey = "DordeNoExportDialog.FirePenetration." + this.viewportID + ".";
	
			int areaCount = (int)this.settings.GetInt32(baseKey + "AreaCount", 0);
			for (int i = 0; i < areaCount; i++)
			{
                string kindKey = "Area.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
				UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                // A missing point comes back as Point.Empty, which then has to be near the
                // crossing's point to match.
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID,
                    ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("Area", entKey, crossPoint); 
                    unCheckList.Add(kvp); 
                }

            }

			int article114Count = (int)this.settings.GetInt32(baseKey + "Article114Count", 0);
			for (int i = 0; i < article114Count; i++)
			{
				string kindKey = "Article114.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
				UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("Article114", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }

            int shaftCount = (int)this.settings.GetInt32(baseKey + "ShaftCount", 0);
            for (int i = 0; i < shaftCount; i++)
            {
                string kindKey = "Shaft.";
                string viewportIDSubKey = baseKey + kindKey + i + ".";
                UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
                UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("Shaft", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }

            int fireSpreadAreaCount = (int)this.settings.GetInt32(baseKey + "FireSpreadAreaCount", 0);
            for (int i = 0; i < fireSpreadAreaCount; i++)
            {
                string kindKey = "FireSpreadArea.";
                string viewportIDSubKey = baseKey + kindKey + i + ".";
                UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
                UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("FireSpreadArea", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }

            int exoticUsageCount = (int)this.settings.GetInt32(baseKey + "ExoticUsageCount", 0);
			for (int i = 0; i < exoticUsageCount; i++)
			{
				string kindKey = "ExoticUsage.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
				UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID
                    , ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("ExoticUsage", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }

            int highRiseCount = (int)this.settings.GetInt32(baseKey + "HighRiseCount", 0);
            for (int i = 0; i < highRiseCount; i++)
            {
                string kindKey = "HighRise.";
                string viewportIDSubKey = baseKey + kindKey + i + ".";
                UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
                UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("HighRise", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }

            int mainPartitionCount = (int)this.settings.GetInt32(baseKey + "MainPartitionCount", 0);
			for (int i = 0; i < mainPartitionCount; i++)
			{
				string kindKey = "MainPartition.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
				UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("MainPartition", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }
			
			int smokeProofCount = (int)this.settings.GetInt32(baseKey + "SmokeProofCount", 0);
			for (int i = 0; i < smokeProofCount; i++)
			{
				string kindKey = "SmokeProof.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
				UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("SmokeProof", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }
			
			int exemption31Count = (int)this.settings.GetInt32(baseKey + "Exemption31Count", 0);
			for (int i = 0; i < exemption31Count; i++)
			{
				string kindKey = "Exemption31.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
				UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>("Exemption31", entKey, crossPoint);
                    unCheckList.Add(kvp); 
                }

            }

			// "Other" entries store their own type string, so the restored tuple carries the exact
			// type they were saved with, and falls back to "Other" if that key is missing.
			int otherCount = (int)this.settings.GetInt32(baseKey + "OtherCount", 0);
			for (int i = 0; i < otherCount; i++)
			{
				string kindKey = "Other.";
				string viewportIDSubKey = baseKey + kindKey + i + ".";
                var fireCompartmentType = this.settings.GetString(viewportIDSubKey + "FireCompartmentType", "Other");
                UInt32 externalID = this.settings.GetUInt32(viewportIDSubKey + "ExternalID", 0);
				UInt32 entityID = this.settings.GetUInt32(viewportIDSubKey + "EntityID", 0);
                var crossPoint = this.settings.GetPoint(viewportIDSubKey + externalID + "." + entityID, ValleLia.Math.Point.Empty);
                { 
                    var entKey = new EntityKey(externalID, entityID);
                    var kvp = new Tuple<String, EntityKey, ValleLia.Math.Point>(fireCompartmentType, entKey, crossPoint); 
                    unCheckList.Add(kvp); 
                }

            }

            return unCheckList;
        }

		/// <summary>
		/// Resolves a registered entity type into the tree's type ID, type name and category; false
		/// means the type gets no node.
		/// </summary>
		private bool GetEntityTreeInfo(string entityTypeName, out string typeID, out string typeName, out string category)
		{
			typeID = "";
			typeName = "";
			category = "";
			var info = ValleLia.Application.EntityInfos[entityTypeName];
			if (info != null)
			{
				// Circle and square diffusers skip the registry's naming and use the fixed "制気口"
				// category instead.
				if (!(entityTypeName.EndsWith("DiffuserCircle") || entityTypeName.EndsWith("DiffuserSquare")))
				{
					// Duct types take the second segment of the display name as their category,
					// and a name with one segment is rejected; equipment types take the first
					// segment.
					if (info.FullKey.StartsWith("ダクト"))
					{
						var splits = info.DisplayFullName.Split('.');
						if (splits.Length > 1)
						{
							category = splits[1];
						}
						else
						{
							return false;
						}
					}
					else if (info.FullKey.StartsWith("機器・器具"))
					{
                        var splits = info.DisplayFullName.Split('.');
                        category = splits[0];
					}
					else
					{
						return false;
					}

					typeID = info.ID;
					typeName = info.Name;
				}
				else
				{
                    category = "制気口";
                    // The type ID is rewritten to match AddData's keys, e.g.
                    // "Facility.UserPart.DiffuserCircle" becomes
                    // "Facility.Machine.DiffuserCircle".
                    typeID = entityTypeName.Replace("UserPart", "Machine");
					if (entityTypeName.EndsWith("DiffuserCircle"))
					{
						typeName = "制気口(丸)";
					}
					else
					{
						typeName = "制気口(角)";
					}
				}
			}

			// Types with no entries are rejected; when the registry lookup failed, typeID is ""
			// and ToTalCount counts everything.
			if (ExportDatas != null && ExportDatas.ToTalCount(typeID) == 0)
				return false;
			if (ExportDatasForFirePenetration != null && ExportDatasForFirePenetration.ToTalCount(typeID) == 0)
                return false;

			return true;
		}

        /// <summary>
        /// Returns the floor name half of an input pair.
        /// </summary>
        private static String GetKvpValue(KeyValuePair<Tuple<String, DbEntity, ValleLia.Math.Point, DbEntity>
            , String> kvp)
        {
            return kvp.Value;
        }

		/// <summary>
		/// Selection is forwarded only when the DordeNoExport debug flag is on. The sender is
		/// the node's Tag, which is either an entry or a list of entries.
		/// </summary>
		private void EntityTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (ValleLia.Application.get_Debug("DordeNoExport"))
			{
				var node = this.entityTreeView.SelectedNode;

				// Grouping nodes have a null Tag and are not forwarded.
				if (node.Tag != null)
				{
					if (this.EntityTreeViewAfterSelect != null)
						EntityTreeViewAfterSelect(node.Tag, e);
				}
			}
		}

		/// <summary>
		/// Linear scan; true at the first tuple with the same type string, a key equal under ==,
		/// and a point that IsNear reports as close.
		/// </summary>
		private bool IsContainsDordeNoExportDataForFirePenetration(List<Tuple<String, EntityKey, ValleLia.Math.Point>> tupleList, String fireCompartmentType, EntityKey entKey
			, ValleLia.Math.Point point)
		{
			bool result = false;
			for (int i = 0; i < tupleList.Count; i++)
			{
				var tuple = tupleList[i];
				if (tuple.Item1 == fireCompartmentType && tuple.Item2 == entKey)
				{
					var tuplePoint = tuple.Item3;
					if (tuplePoint.IsNear(point))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends each unchecked crossing to its type's list in settings, reading that type's
		/// count and writing the next index. E.g. two "Area" crossings raise AreaCount from 0 to 2
		/// and use "Area.0." and "Area.1."; an ExternalID 5 and ID 12 store the point under
		/// "Area.0.5.12".
		/// </summary>
		private void SaveUnChecked(List<DordeNoExportDataForFirePenetration> unCheckedList)
		{
			var baseKey = "DordeNoExportDialog.FirePenetration." + this.viewportID + ".";

			for (int i = 0; i < unCheckedList.Count; i++)
			{
                var spufp = unCheckedList[i];
				// Each named type here has a matching read loop in
				// GetUnCheckedEntitiesForFirePenetration; any other type goes to the "Other" list.
				if (spufp.FireCompartmentType == "Area")
				{
					var count = settings.GetInt32(baseKey + "AreaCount", 0);
					var regionBaseKey = baseKey + "Area." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					settings.set_Int32(baseKey + "AreaCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "Article114")
				{
					var count = settings.GetInt32(baseKey + "Article114Count", 0);
					var regionBaseKey = baseKey + "Article114." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					settings.set_Int32(baseKey + "Article114Count", count + 1);
				}
				else if (spufp.FireCompartmentType == "Shaft")
				{
					var count = settings.GetInt32(baseKey + "ShaftCount", 0);
					var regionBaseKey = baseKey + "Shaft." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					settings.set_Int32(baseKey + "ShaftCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "FireSpreadArea")
				{
					var count = settings.GetInt32(baseKey + "FireSpreadAreaCount", 0);
					var regionBaseKey = baseKey + "FireSpreadArea." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "FireSpreadAreaCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "ExoticUsage")
				{
					var count = settings.GetInt32(baseKey + "ExoticUsageCount", 0);
					var regionBaseKey = baseKey + "ExoticUsage." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "ExoticUsageCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "HighRise")
				{
					var count = settings.GetInt32(baseKey + "HighRiseCount", 0);
					var regionBaseKey = baseKey + "HighRise." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "HighRiseCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "MainPartition")
				{
					var count = settings.GetInt32(baseKey + "MainPartitionCount", 0);
					var regionBaseKey = baseKey + "MainPartition." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);

					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + 
						spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "MainPartitionCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "SmokeProof")
				{
					var count = settings.GetInt32(baseKey + "SmokeProofCount", 0);
					var regionBaseKey = baseKey + "SmokeProof." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + 
						spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "SmokeProofCount", count + 1);
				}
				else if (spufp.FireCompartmentType == "Exemption31")
				{
					var count = settings.GetInt32(baseKey + "Exemption31Count", 0);
					var regionBaseKey = baseKey + "Exemption31." + count + ".";
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "Exemption31Count", count + 1);
				}
				else
				{
					// The type string is stored as well, because several types share this one
					// list.
					var count = settings.GetInt32(baseKey + "OtherCount", 0);
					var regionBaseKey = baseKey + "Other." + count + ".";
                    this.settings.set_String(regionBaseKey + "FireCompartmentType", spufp.FireCompartmentType);
					this.settings.set_UInt32(regionBaseKey + "ExternalID", spufp.Entity.ExternalID);
					this.settings.set_UInt32(regionBaseKey + "EntityID", spufp.Entity.ID);
					this.settings.set_Point(regionBaseKey + spufp.Entity.ExternalID + "." + 
						spufp.Entity.ID, spufp.CrossPoint);
					this.settings.set_Int32(baseKey + "OtherCount", count + 1);
				}
			}
		}

		/// <summary>
		/// Opens the floor popup each time the drop-down is requested; checkedFloorArray must
		/// already be set, which InitEntityTreeViewForFirePenetration does.
		/// </summary>
		private void FloorValueBox_DropDown(object sender, System.EventArgs e)
		{
			var floorDialog = new DordeNoExportSelectFloorDialog();
			floorDialog.EventClose += OnFloorDialogClosed;

			var checkAllFloor = false;

			// When every floor is checked, each floor is ticked without searching the checked
			// array.
			if (checkedFloorArray.Length == allFloorArray.Length)
				checkAllFloor = true;

			foreach (var floor in allFloorArray)
			{
				var checkedState = CheckState.Unchecked;

				if (checkAllFloor)
				{
					checkedState = CheckState.Checked;
				}
				else
				{
					for (int i = 0; i < checkedFloorArray.Length; i++)
					{
						if (checkedFloorArray[i] == floor)
						{
							checkedState = CheckState.Checked;
							break;
						}
					}
				}

				floorDialog.AddFloor(floor, checkedState);
			}

			// Places the popup at the floor box's screen position, sized to the popup.
			var dropDown = ValleLia.Forms.ControlPaint.GetDropDownBounds(
				this.RectangleToScreen(floorValueBox.Bounds), floorDialog.Size, false);

			// Shown without blocking; the choice is applied later in OnFloorDialogClosed.
			floorDialog.Bounds = dropDown;
			floorDialog.Show();
		}

		/// <summary>
		/// Paints the summary of checked floors on the box face, whatever item is being drawn.
		/// </summary>
		void FloorValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();

			Rectangle bounds = e.Bounds;
			Color color = e.ForeColor;
			string[] floorArray = checkedFloorArray;
			string text = this.GetFormatFloorNames(floorArray);
			ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, bounds, color);
		}

		/// <summary>
		/// Takes the popup's states in allFloorArray order and assigns a new array, which always
		/// rebuilds the tree.
		/// </summary>
		void OnFloorDialogClosed(object sender, EventArgs e)
		{
			DordeNoExportSelectFloorDialog dropDown = sender as DordeNoExportSelectFloorDialog;
			if (dropDown != null)
			{
				var tempFloorList = new List<string>();

				foreach (var floor in allFloorArray)
				{
					if (dropDown.GetCheckState(floor) == CheckState.Checked)
					{
						tempFloorList.Add(floor);
					}
				}

				this.CheckedFloorArray = tempFloorList.ToArray();
			}
		}

        /// <summary>
        /// Grouping key for fire compartment parts: two keys are equal when both strings match, and
        /// GetHashCode uses the same two fields, so it works as a dictionary and set key.
        /// </summary>
        class FireCompartmentPartsSummarizerKey : IEquatable<FireCompartmentPartsSummarizerKey>
        {
            public string TypeName;
            public string CertificationNumber;

            /// <summary>
            /// True only when both fields are null or empty.
            /// </summary>
            public bool IsEmptyKey
            {
                get
                {
                    return string.IsNullOrEmpty(TypeName) && string.IsNullOrEmpty(CertificationNumber);
                }
            }
            public virtual bool Equals(FireCompartmentPartsSummarizerKey other)
            {
                if (other == null) return false;
                if (object.ReferenceEquals(this, other)) return true;

                return TypeName == other.TypeName && CertificationNumber == other.CertificationNumber;
            }

            public override bool Equals(object obj)
            {
                var other = obj as FireCompartmentPartsSummarizerKey;
                if (other == null) return false;
                return Equals(other);
            }

            /// <summary>
            /// Null fields hash as 0, and the first field's hash is multiplied by 397 before the
            /// XOR so swapping the two values usually changes the result.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = 0;
                hashCode = ((TypeName != null) ? TypeName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ((CertificationNumber != null) ? CertificationNumber.GetHashCode() : 0);
                return hashCode;
            }

            /// <summary>
            /// Equal by value to the key FireCompartmentPartsCounter builds when both fields are
            /// blank, since it replaces null with "", so it finds that group in the dictionary.
            /// </summary>
            public static FireCompartmentPartsSummarizerKey CreateEmptyKey()
            {
                var emptyKey = new FireCompartmentPartsSummarizerKey
                {
                    TypeName = "",
                    CertificationNumber = ""
                };
                return emptyKey;
            }
        }

        /// <summary>
        /// One leaf's worth of grouped crossings and the key that grouped them.
        /// </summary>
        private class FireCompartmentPartsSummarizedData
        {
            public FireCompartmentPartsSummarizerKey Key;
            public List<DordeNoExportDataForFirePenetration> DordeNoExportDataForFirePenetrationList;

            public int Count
            {
                get
                {
                    return DordeNoExportDataForFirePenetrationList.Count;
                }
            }

            /// <summary>
            /// Type name, then the certification number in parentheses, then the count; e.g. "T",
            /// "C" and 3 crossings give "T(C)(3)", "C" alone with 1 gives "(C)(1)", and two blank
            /// fields with 2 give "未設定(2)".
            /// </summary>
            public string DisplayText
            {
                get
                {
                    string text = "";

                    if (!string.IsNullOrEmpty(Key.TypeName))
                    {
                        text += Key.TypeName;
                    }

                    if (!string.IsNullOrEmpty(Key.CertificationNumber))
                    {
                        text += String.Format("({0})", Key.CertificationNumber);
                    }

                    if (string.IsNullOrEmpty(text))
                    {
                        text = "未設定";
                    }

                    text += String.Format("({0})", this.Count);

                    return text;
                }
            }
        }
        /// <summary>
        /// Groups crossings whose entity is FireCompartmentParts by part type and certification
        /// number, keeping groups in first-seen order.
        /// </summary>
        private class FireCompartmentPartsCounter
        {
            public int TotalCount;

            /// <summary>
            /// keyOrder keeps first-seen order for display, while keySet and summarizers give
            /// lookup by value.
            /// </summary>
            private List<FireCompartmentPartsSummarizerKey> keyOrder;
            private HashSet<FireCompartmentPartsSummarizerKey> keySet;
            private Dictionary<FireCompartmentPartsSummarizerKey, List<DordeNoExportDataForFirePenetration>>
                summarizers;

            public FireCompartmentPartsCounter(List<DordeNoExportDataForFirePenetration> data)
            {
                keyOrder = new List<FireCompartmentPartsSummarizerKey>();
                keySet = new HashSet<FireCompartmentPartsSummarizerKey>();
                summarizers = new Dictionary<FireCompartmentPartsSummarizerKey, List<DordeNoExportDataForFirePenetration>>();

                foreach (var newSpfp in data)
                {
                    // Crossings whose entity is not FireCompartmentParts are left out of both the
                    // groups and TotalCount.
                    var fcParts = newSpfp.Entity as FireCompartmentParts;
                    if (fcParts != null)
                    {
                        TotalCount += 1;

                        var key = new FireCompartmentPartsSummarizerKey();
                        // Null fields become "" so a null and a blank value fall in the same
                        // group.
                        key.TypeName = fcParts.Type ?? "";
                        key.CertificationNumber = fcParts.CertificationNumber ?? "";

                        if(!keySet.Contains(key))
                        {
                            keySet.Add(key);
                            keyOrder.Add(key);
                            summarizers[key] = new List<DordeNoExportDataForFirePenetration>();

                        }

                        summarizers[key].Add(newSpfp);
                    }
                }
            }

            /// <summary>
            /// Returns the groups in first-seen order, except that the group with both fields blank
            /// is moved to the end.
            /// </summary>
            public List<FireCompartmentPartsSummarizedData> GetSummarizedData()
            {
                var resultList = new List<FireCompartmentPartsSummarizedData>();

                // 名称欄も型式欄も空白項目エンティティは下段にまとめて配置する
                FireCompartmentPartsSummarizerKey emptyKey = null;
                var existEmptyKey = false;
                foreach (var key in keyOrder)
                {
                    if (key.IsEmptyKey)
                    {
                        existEmptyKey = true;
                        continue;
                    }

                    var data = new FireCompartmentPartsSummarizedData();
                    data.Key = key;
                    data.DordeNoExportDataForFirePenetrationList = summarizers[key];

                    resultList.Add(data);
                }

                if (existEmptyKey)
                {
                    // A fresh empty key finds the stored group because keys compare by value.
                    emptyKey = FireCompartmentPartsSummarizerKey.CreateEmptyKey();
                    var data = new FireCompartmentPartsSummarizedData();
                    data.Key = emptyKey;
                    data.DordeNoExportDataForFirePenetrationList = summarizers[emptyKey];
                    resultList.Add(data);
                }


                return resultList;
            }
        }
	}
}
