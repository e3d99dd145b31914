/*
 * Copies a stored part item's properties into this dialog's controls and handles the view buttons
 * that end or edit the dialog. LoadPartsItemData first reads the electrical values and their
 * defaults. It then hands off to either LoadPartsItemData_Normal, which fills the group combo and
 * value lists and reads lighting data from editEntity, or LoadPartsItemData_SpuitPartsEntity,
 * which fills only the sections whose "Disp." flags are "true". After that it syncs the route
 * checkbox, paper mode, symbol ratio and property buttons. The view buttons store a ViewMaskFlag
 * and set DialogResult to Retry, which ends a modal ShowDialog call, while the delete buttons pass
 * a flag to DeleteParts and keep the dialog open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Shading;
using System.Drawing.Drawing2D;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 部品情報入力ダイアログ
	/// </summary>
	public partial class UserPartsCreateItemDialog : Form, IMoveFocusByEnterKey
	{
		/// <summary>
		/// 部品情報の読み込み処理
		/// </summary>
		public void LoadPartsItemData(bool isSpuitPartsEntity)
		{
			// Nothing is loaded unless the item exists and belongs to a parent folder; otherwise
			// every control keeps the value it already had.
			if(editPartsItem != null && editPartsItem.ParentFolder != null)
			{
				string yesText;
				string elPhaseKey;
				string elVoltageKey;
				string elOpeRatedCurrentKey;
				string elOpeMaxCurrentKey;
				string elConstructionSectionKey;
				string elStartMethodKey;
				string isMoveWithElWireKey;
				string isElWireAutoOffsetKey;
				string elExtraLengthKey = "電気_配線余長";
				int defaultNumber = 0;
				// Numeric properties pass the text of 0 as their default, so a missing key is
				// converted from "0" rather than from an empty string.
				ElExtraLength = StringConvert.ToDouble(editPartsItem.GetPropertyValue(elExtraLengthKey, defaultNumber.ToString()));
				string useElLoadCapacityWKey = "UseElLoadCapacityW";
				bool defaultFlag = false;
				UseElLoadCapacityW = StringConvert.ToBoolean(editPartsItem.GetPropertyValue(useElLoadCapacityWKey, defaultFlag.ToString()));
				string elLoadCapacityKWKey = "電気_負荷容量[kW]";
				defaultNumber = 0;
				ElLoadCapacityKW = StringConvert.ToDouble(editPartsItem.GetPropertyValue(elLoadCapacityKWKey, defaultNumber.ToString()));
				string useElLoadCapacityKVAKey = "UseElLoadCapacityKVA";
				defaultFlag = false;
				UseElLoadCapacityKVA = StringConvert.ToBoolean(editPartsItem.GetPropertyValue(useElLoadCapacityKVAKey, defaultFlag.ToString()));
				string elLoadCapacityVAKey = "電気_負荷容量[VA]";
				defaultNumber = 0;
				ElLoadCapacityVA = StringConvert.ToDouble(editPartsItem.GetPropertyValue(elLoadCapacityVAKey, defaultNumber.ToString()));
				elPhaseKey = "電気_相";
				// Phase is kept as raw text with an empty default, unlike voltage and currents,
				// which are converted to doubles.
				ElPhase = editPartsItem.GetPropertyValue(elPhaseKey, "");
				elVoltageKey = "電気_電圧[V]";
				defaultNumber = 0;
				ElVoltage = StringConvert.ToDouble(editPartsItem.GetPropertyValue(elVoltageKey, defaultNumber.ToString()));
				elOpeRatedCurrentKey = "電気_運転時の定格電流[A]";
				defaultNumber = 0;
				ElOpeRatedCurrent = StringConvert.ToDouble(editPartsItem.GetPropertyValue(elOpeRatedCurrentKey, defaultNumber.ToString()));
				elOpeMaxCurrentKey = "電気_運転時の最大電流[A]";
				defaultNumber = 0;
				ElOpeMaxCurrent = StringConvert.ToDouble(editPartsItem.GetPropertyValue(elOpeMaxCurrentKey, defaultNumber.ToString()));
				elConstructionSectionKey = "電気_始動方式_工事区分";
				ElConstructionSection = editPartsItem.GetPropertyValue(elConstructionSectionKey, "");
				elStartMethodKey = "電気_始動方式";
				ElStartMethod = editPartsItem.GetPropertyValue(elStartMethodKey, "");
				isMoveWithElWireKey = "電気_移動方法";
				bool defaultMoveWithWire = false;
				IsMoveWithElWire = StringConvert.ToBoolean(editPartsItem.GetPropertyValue(isMoveWithElWireKey, defaultMoveWithWire.ToString()));
				isElWireAutoOffsetKey = "電気_自動オフセット";
				// Auto offset is the one flag here that defaults to true, so an item without this
				// key loads with auto offset enabled.
				defaultFlag = true;
				IsElWireAutoOffset = StringConvert.ToBoolean(editPartsItem.GetPropertyValue(isElWireAutoOffsetKey, defaultFlag.ToString()));
				// The electrical values are set before either loader runs, so anything a loader
				// pushes into the electrical tab is applied on top of them.
				if(!isSpuitPartsEntity)
				{
					LoadPartsItemData_Normal();
				}
				else
				{
					LoadPartsItemData_SpuitPartsEntity();
				}
				yesText = "はい";
				// The checkbox is ticked only when the stored text equals "はい" exactly; a missing
				// property or any other text leaves it unticked.
				checkBoxMoveByRoute.Checked = (editPartsItem.GetPropertyValue("ルートに合わせて移動する") == yesText);
				// The mode at load time is saved before SetSingleCheck so that it can later be
				// compared with the radio state, which the user may change.
				beforeSinglePaperMode = editPartsItem.SinglePaperMode;
				SetSingleCheck(editPartsItem.SinglePaperMode);
				SymbolRatioByViewScale = editPartsItem.GetDesignSymbolRatioByViewScale();
				LoadPartsChainedItem();
				UpdatePropertyButtons();
				// The change handler is called directly with null sender and args, so it must not
				// rely on them; it makes the dependent controls reflect the group that was just
				// selected.
				comboBoxGroupType_SelectedIndexChanged(null, null);
			}
		}

		/// <summary>
		/// 部品情報の読み込み処理
		/// </summary>
		public void LoadPartsItemData_Normal()
		{
			// The group combo is filled from the groups of the entity's aggregate classification,
			// and the matching group is then selected.
			AggregateInfosBunrui aggregateInfosBunrui = Application.AggregateInfos.get_Bunrui(editEntity.AggregateBunruiKey);
			string strGroupKey = editEntity.AggregateGroupKey;
			string strGroupName = "";
			// For a new item there is no stored group key to match, so the tree list name serves
			// as a match by name instead.
			if(editType == EditTypes.New)
			{
				strGroupName = editTreeFolder.ParentTreeList.Name;
			}
			// Either a key match or a name match sets i, and a later match replaces an earlier
			// one. For example, a key match at index 1 and a name match at index 3 leave i = 3.
			int i = -1;
			for(int j = 0; j < aggregateInfosBunrui.GroupCount; j++)
			{
				AggregateInfosGroup aggregateInfosGroup = aggregateInfosBunrui.get_Group(j);
				comboBoxGroupType.Items.Add(aggregateInfosGroup);
				if(aggregateInfosGroup.Key == strGroupKey)
				{
					i = j;
				}
				else if(aggregateInfosGroup.Name == strGroupName)
				{
					i = j;
				}
			}
			if(i >= 0)
			{
				comboBoxGroupType.SelectedIndex = i;
			}
			else
			{
				// With no match the last group is chosen; with zero groups this sets -1, which
				// leaves the combo with no selection.
				comboBoxGroupType.SelectedIndex = comboBoxGroupType.Items.Count - 1;
			}
			string name = "ElPhaseType";
			ValueList valueList = Application.ValueLists[name];
			// A value list that is not registered leaves its box without items rather than
			// failing.
			if(valueList != null)
			{
				valueBoxElPhase.Items.AddRange(valueList.ToArray());
			}
			string key = "ElVoltageType";
			ValueList valueList2 = Application.ValueLists[key];
			if(valueList2 != null)
			{
				valueBoxElVoltage.Items.AddRange(valueList2.ToArray());
			}
			string name2 = "ElConstructionSectionType";
			ValueList valueList3 = Application.ValueLists[name2];
			if(valueList3 != null)
			{
				valueBoxElConstructionSection.Items.AddRange(valueList3.ToArray());
			}
			if(editType == EditTypes.New)
			{
				// A new item takes its three group texts from the tree hierarchy (list, root,
				// root2) and its part name from the folder, and it starts with an empty parts
				// code.
				string parentTreeList = editTreeFolder.ParentTreeList.Name;
				comboBoxGroup1.Text = parentTreeList;
				parentTreeList = editTreeFolder.ParentTreeFolderRoot.Name;
				comboBoxGroup2.Text = parentTreeList;
				parentTreeList = editTreeFolder.ParentTreeFolderRoot2.Name;
				comboBoxGroup3.Text = parentTreeList;
				textBoxPartsName.Text = editTreeFolder.Name;
				textBoxItemName.Text = editPartsItem.ItemName;
				textBoxPartsCode.Text = "";
				valueBoxStem.Value = "";
				// The stem value may match no item, for example the empty value set just above, so
				// the first item is selected as a fallback.
				if(valueBoxStem.SelectedIndex < 0)
				{
					valueBoxStem.SelectedIndex = 0;
				}
			}
			else
			{
				// The NonAggregate property is used when present; otherwise the state is the
				// inverse of IsAggregate.
				if(editPartsItem.ContainsProperty("NonAggregate"))
				{
					radioButtonNonAggregate.Checked = StringConvert.ToBoolean(editPartsItem.GetPropertyValue("NonAggregate"));
				}
				else
				{
					radioButtonNonAggregate.Checked = !StringConvert.ToBoolean(editPartsItem.GetPropertyValue("IsAggregate"));
				}
				// The two radios are always set as opposites, so exactly one of them reads as
				// checked.
				radioButtonAggregate.Checked = !radioButtonNonAggregate.Checked;
				comboBoxGroup1.Text = editEntity.AggregateGroup1;
				comboBoxGroup2.Text = editEntity.AggregateGroup2;
				comboBoxGroup3.Text = editEntity.AggregateGroup3;
				textBoxPartsName.Text = editEntity.AggregateMachineName;
				textBoxItemName.Text = editEntity.AggregateModelNumber;
				textBoxPartsCode.Text = editPartsItem.PartsCode;
				valueBoxStem.Value = editPartsItem.StemCategoryCode;
				if(valueBoxStem.SelectedIndex < 0)
				{
					valueBoxStem.SelectedIndex = 0;
				}
				string ifcEntityClass = null;
				// The IFC class is applied to the entity only when the item actually stores it;
				// UpdateIfc4EntityInformation below runs in both cases.
				if(editPartsItem.TryGetPropertyValue("Ifc4.0EntityClass", ref ifcEntityClass))
				{
					editEntity.SetIfcEntityClassDisp(IfcSchemaVersionInfo.Versions.Ifc4, ifcEntityClass);
				}
			}
			UpdateIfc4EntityInformation();
			// New items leave the paper/real radios as they are here; LoadPartsItemData sets them
			// afterwards through SetSingleCheck in any case.
			if(editType != EditTypes.New)
			{
				radioButtonPaperSize.Checked = editPartsItem.SinglePaperMode;
				radioButtonRealSize.Checked = !radioButtonPaperSize.Checked;
			}
			// Each lighting read passes the panel's current value as the default, so a key that is
			// absent keeps what the panel already shows; UniqueKey has no such default.
			lightPanel.UniqueKey = editEntity.GetPropertyValue("Lp_Key");
			string hNameKey = "Lp_H_Name";
			lightPanel.H_Name = editEntity.GetPropertyValue(hNameKey, lightPanel.H_Name);
			string name1Key = "Lp_Name1";
			lightPanel.Name1 = editEntity.GetPropertyValue(name1Key, lightPanel.Name1);
			string flux1Key = "Lp_Flux1";
			lightPanel.Flux1String = editEntity.GetPropertyValue(flux1Key, lightPanel.Flux1String);
			string n1Key = "Lp_N1";
			lightPanel.N1String = editEntity.GetPropertyValue(n1Key, lightPanel.N1String);
			string maintKey = "Lp_Maint";
			lightPanel.MaintString = editEntity.GetPropertyValue(maintKey, lightPanel.MaintString);
			string lampColorKey = "Lp_Lamp_Color";
			lightPanel.LampColorString = editEntity.GetPropertyValue(lampColorKey, lightPanel.LampColorString);
			string watKey = "Lp_Wat";
			lightPanel.WatString = editEntity.GetPropertyValue(watKey, lightPanel.WatString);
			string sunpoDKey = "Lp_Sunpo_D";
			lightPanel.SunpoDString = editEntity.GetPropertyValue(sunpoDKey, lightPanel.SunpoDString);
			string sunpoWKey = "Lp_Sunpo_W";
			lightPanel.SunpoWString = editEntity.GetPropertyValue(sunpoWKey, lightPanel.SunpoWString);
			string sunpoHKey = "Lp_Sunpo_H";
			lightPanel.SunpoHString = editEntity.GetPropertyValue(sunpoHKey, lightPanel.SunpoHString);
			string makerKey = "Lp_Maker";
			lightPanel.Maker = editEntity.GetPropertyValue(makerKey, lightPanel.Maker);
			string protectDataKey = "Lp_ProtectData";
			lightPanel.ProtectDataString = editEntity.GetPropertyValue(protectDataKey, lightPanel.ProtectDataString);
			string s = "";
			// UtilFactor may be null, in which case an empty string is the fallback text that
			// Parse receives when the key is absent.
			if(lightPanel.UtilFactor != null)
			{
				s = lightPanel.UtilFactor.ToString();
			}
			string utilFactorKey = "Lp_UtilFactor";
			s = editEntity.GetPropertyValue(utilFactorKey, s);
			lightPanel.UtilFactor = UtilizationFactor.Parse(s);
			string attachmentAngleKey = "AttachmentAngle";
			string s2 = lightPanel.AttachmentAngle.ToString();
			s2 = editEntity.GetPropertyValue(attachmentAngleKey, s2);
			lightPanel.AttachmentAngle = StringConvert.ToDouble(s2);
			// Emergency lighting data comes from editEntity here, whereas the other loader reads
			// it from editPartsItem.
			lightPanel.EmergencyLightingData = GetEmergencyLightingDiffData(editEntity);
			dataGridViewProperty.Rows.Clear();
			// The collection starts with the keys shown in dedicated controls and grows with each
			// key added to the grid, so it both excludes those keys and prevents duplicate rows.
			StringCollection stringCollection = new StringCollection();
			stringCollection.Add("名称");
			stringCollection.Add("型番");
			stringCollection.Add("大分類");
			stringCollection.Add("中分類");
			stringCollection.Add("小分類");
			stringCollection.Add("PartsCode");
			stringCollection.Add("PartsSubCode");
			stringCollection.Add("StemCategoryCode");
			stringCollection.Add("AggregateBunruiKeyName");
			stringCollection.Add("AggregateGroup1");
			stringCollection.Add("AggregateGroup2");
			stringCollection.Add("AggregateGroup3");
			// Stem link registrations are rebuilt from scratch on each load, so they match the
			// grid rows created below.
			arg.StemLinkProperties.Clear();
			// The enumerator is disposed in finally, just as a foreach loop would dispose it, even
			// if a row operation throws.
			IEnumerator<string> enumerator = editPartsItem.GetPropertyKeys().GetEnumerator();
			try
			{
				while(enumerator.MoveNext())
				{
					string text = enumerator.Current;
					// Keys with the "Disp." prefix are the flags the other loader tests, so they
					// never appear as editable rows.
					if(!stringCollection.Contains(text) && !text.StartsWith("Disp."))
					{
						// Only text-typed properties become rows; other property types are skipped
						// without being recorded in the collection.
						if(editPartsItem.GetPropertyType(text) == PartsDataTypes.Text)
						{
							stringCollection.Add(text);
							int rowIndex = dataGridViewProperty.Rows.Add();
							// Column 0 holds the key, column 1 the value, and column 2 the stem
							// info name for display, with the raw code kept in its Tag.
							dataGridViewProperty[ 0, rowIndex ].Value = text;
							dataGridViewProperty[ 1, rowIndex ].Value = editPartsItem.GetPropertyValue(text);
							string propertyStemInfoCode = editPartsItem.GetPropertyStemInfoCode(text);
							dataGridViewProperty[ 2, rowIndex ].Tag = propertyStemInfoCode;
							dataGridViewProperty[ 2, rowIndex ].Value = Application.StemTable.GetInfoName(propertyStemInfoCode);
							if(editPartsItem.GetPropertyIsStemLinkProperties(text))
							{
								AddStemLinkProperties(text, StemLinkProperties.Parse(propertyStemInfoCode));
							}
						}
					}
				}
			}
			finally
			{
				if(enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			// This keeps the dialog object reachable until this point; it has no other effect.
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 部品情報の読み込み処理(照明器具は部品として使わない)
		/// </summary>
		public void LoadPartsItemData_SpuitPartsEntity()
		{
			// Each section is filled only when its flag equals the lowercase string "true"; any
			// other text, or a missing flag, leaves that section's controls as they are.
			if(editPartsItem.GetPropertyValue("Disp.PartsName") == "true")
			{
				textBoxPartsName.Text = editPartsItem.GetPropertyValue("名称");
			}
			if(editPartsItem.GetPropertyValue("Disp.ItemName") == "true")
			{
				textBoxItemName.Text = editPartsItem.GetPropertyValue("型番");
			}
			if(editPartsItem.GetPropertyValue("Disp.Property") == "true")
			{
				valueBoxStem.Value = editPartsItem.StemCategoryCode;
				if(valueBoxStem.SelectedIndex < 0)
				{
					valueBoxStem.SelectedIndex = 0;
				}
			}
			if(editPartsItem.GetPropertyValue("Disp.Aggregate") == "true")
			{
				// This method does not fill the combo; it searches the items already present and
				// stops at the first one whose Name equals the stored key name.
				string bunruiKeyName = editPartsItem.GetPropertyValue("AggregateBunruiKeyName");
				int itemIndex = 0;
				int foundIndex = -1;
				// An empty combo skips the search, and the else branch then sets -1, which means
				// no selection.
				if(itemIndex < comboBoxGroupType.Items.Count)
				{
					do
					{
						AggregateInfosGroup aggregateInfosGroup = comboBoxGroupType.Items[itemIndex] as AggregateInfosGroup;
						if(aggregateInfosGroup != null && aggregateInfosGroup.Name == bunruiKeyName)
						{
							foundIndex = itemIndex;
							break;
						}
						itemIndex++;
					}
					while(itemIndex < comboBoxGroupType.Items.Count);
					if(foundIndex >= 0)
					{
						comboBoxGroupType.SelectedIndex = foundIndex;
					}
					else
					{
						// A failed search selects the last group, the same fallback the normal
						// loader uses.
						comboBoxGroupType.SelectedIndex = comboBoxGroupType.Items.Count - 1;
					}
				}
				else
				{
					comboBoxGroupType.SelectedIndex = comboBoxGroupType.Items.Count - 1;
				}
				comboBoxGroup1.Text = editPartsItem.GetPropertyValue("AggregateGroup1");
				comboBoxGroup2.Text = editPartsItem.GetPropertyValue("AggregateGroup2");
				comboBoxGroup3.Text = editPartsItem.GetPropertyValue("AggregateGroup3");
				// The lighting values here come from the part item itself rather than from
				// editEntity, each with the panel's current value as its default.
				lightPanel.UniqueKey = editPartsItem.GetPropertyValue("Lp_Key");
				string hNameKey = "Lp_H_Name";
				lightPanel.H_Name = editPartsItem.GetPropertyValue(hNameKey, lightPanel.H_Name);
				string name1Key = "Lp_Name1";
				lightPanel.Name1 = editPartsItem.GetPropertyValue(name1Key, lightPanel.Name1);
				string flux1Key = "Lp_Flux1";
				lightPanel.Flux1String = editPartsItem.GetPropertyValue(flux1Key, lightPanel.Flux1String);
				string n1Key = "Lp_N1";
				lightPanel.N1String = editPartsItem.GetPropertyValue(n1Key, lightPanel.N1String);
				string maintKey = "Lp_Maint";
				lightPanel.MaintString = editPartsItem.GetPropertyValue(maintKey, lightPanel.MaintString);
				string lampColorKey = "Lp_Lamp_Color";
				lightPanel.LampColorString = editPartsItem.GetPropertyValue(lampColorKey, lightPanel.LampColorString);
				string watKey = "Lp_Wat";
				lightPanel.WatString = editPartsItem.GetPropertyValue(watKey, lightPanel.WatString);
				string sunpoDKey = "Lp_Sunpo_D";
				lightPanel.SunpoDString = editPartsItem.GetPropertyValue(sunpoDKey, lightPanel.SunpoDString);
				string sunpoWKey = "Lp_Sunpo_W";
				lightPanel.SunpoWString = editPartsItem.GetPropertyValue(sunpoWKey, lightPanel.SunpoWString);
				string sunpoHKey = "Lp_Sunpo_H";
				lightPanel.SunpoHString = editPartsItem.GetPropertyValue(sunpoHKey, lightPanel.SunpoHString);
				string makerKey = "Lp_Maker";
				lightPanel.Maker = editPartsItem.GetPropertyValue(makerKey, lightPanel.Maker);
				string protectDataKey = "Lp_ProtectData";
				lightPanel.ProtectDataString = editPartsItem.GetPropertyValue(protectDataKey, lightPanel.ProtectDataString);
				string s = "";
				if(lightPanel.UtilFactor != null)
				{
					s = lightPanel.UtilFactor.ToString();
				}
				string utilFactorKey = "Lp_UtilFactor";
				s = editPartsItem.GetPropertyValue(utilFactorKey, s);
				lightPanel.UtilFactor = UtilizationFactor.Parse(s);
				string attachmentAngleKey = "AttachmentAngle";
				string s2 = lightPanel.AttachmentAngle.ToString();
				s2 = editPartsItem.GetPropertyValue(attachmentAngleKey, s2);
				lightPanel.AttachmentAngle = StringConvert.ToDouble(s2);
				lightPanel.EmergencyLightingData = GetEmergencyLightingDiffData(editPartsItem);
			}
			// The same Disp.Property flag controls both the stem selection above and this grid
			// rebuild.
			if(editPartsItem.GetPropertyValue("Disp.Property") == "true")
			{
				dataGridViewProperty.Rows.Clear();
				StringCollection stringCollection = new StringCollection();
				stringCollection.Add("名称");
				stringCollection.Add("型番");
				stringCollection.Add("大分類");
				stringCollection.Add("中分類");
				stringCollection.Add("小分類");
				stringCollection.Add("PartsCode");
				stringCollection.Add("PartsSubCode");
				stringCollection.Add("StemCategoryCode");
				stringCollection.Add("AggregateBunruiKeyName");
				stringCollection.Add("AggregateGroup1");
				stringCollection.Add("AggregateGroup2");
				stringCollection.Add("AggregateGroup3");
				// Unlike the normal loader, this one also keeps the IFC class key out of the grid.
				stringCollection.Add("Ifc4.0EntityClass");
				arg.StemLinkProperties.Clear();
				IEnumerator<string> enumerator = editPartsItem.GetPropertyKeys().GetEnumerator();
				try
				{
					while(enumerator.MoveNext())
					{
						string text = enumerator.Current;
						if(!stringCollection.Contains(text) && !text.StartsWith("Disp."))
						{
							if(editPartsItem.GetPropertyType(text) == PartsDataTypes.Text)
							{
								stringCollection.Add(text);
								int rowIndex = dataGridViewProperty.Rows.Add();
								dataGridViewProperty[ 0, rowIndex ].Value = text;
								string propertyValue = editPartsItem.GetPropertyValue(text);
								dataGridViewProperty[ 1, rowIndex ].Value = propertyValue;
								string propertyStemInfoCode = editPartsItem.GetPropertyStemInfoCode(text);
								dataGridViewProperty[ 2, rowIndex ].Tag = propertyStemInfoCode;
								dataGridViewProperty[ 2, rowIndex ].Value = Application.StemTable.GetInfoName(propertyStemInfoCode);
								if(editPartsItem.GetPropertyIsStemLinkProperties(text))
								{
									AddStemLinkProperties(text, StemLinkProperties.Parse(propertyStemInfoCode));
									// The stem info code is split at '@', and only its last
									// segment is passed to GetSIPrefix. For a code "X@Y", "Y"
									// selects the prefix.
									string[] array = propertyStemInfoCode.Split('@');
									string normalizedValue = StemLinkProperties.GetNormalizeValue(propertyValue, StemLinkProperties.GetSIPrefix(array[ array.Length - 1 ]));
									// When normalization yields null, the raw grid value is sent
									// to the electrical tab instead.
									if(normalizedValue == null)
									{
										normalizedValue = propertyValue;
									}
									// Linked property values are pushed into the electrical tab
									// after LoadPartsItemData has already set the electrical
									// fields from their own keys.
									UpdateElTab(StemLinkProperties.Parse(propertyStemInfoCode), normalizedValue);
								}
							}
						}
					}
				}
				finally
				{
					if(enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
			// The symbol subscript is reset whatever the Disp flags say.
			ResetPreviousSymbolSubscript();
		}

		public void SetSingleCheck(bool singlePaperMode)
		{
			// The two radios are always set as opposites from the single argument.
			radioButtonPaperSize.Checked = singlePaperMode;
			radioButtonRealSize.Checked = !radioButtonPaperSize.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 接続端成功高設定無効化処理
		/// </summary>
		public void SetAdjustConnectingPortDisable()
		{
			// This flag is only ever set to true here; the single-symbol delete button sets it
			// back to false.
			adjustConnectingPortDisable = true;
		}

		/// <summary>
		/// 隠蔽領域記録モード有効化処理
		/// </summary>
		public void SetRegisterHideAreaEnable()
		{
			registerHideAreaEnable = true;
		}

		/// <summary>
		/// valueBoxStemにセットを行う
		/// </summary>
		public void SetStemValueBox()
		{
			// The categories are appended to whatever items the box already holds.
			valueBoxStem.Items.AddRange(Application.StemTable.GetCategoryValueList());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 単独記号の値を更新
		/// </summary>
		/// <param name="singlePaperMode"></param>
		public void UpdateBeforeSinglePaperMode(bool singlePaperMode)
		{
			// This overrides the mode recorded by LoadPartsItemData, which is the value a later
			// comparison would use.
			beforeSinglePaperMode = singlePaperMode;
		}

		/// <summary>
		/// 平面図ボタンのクリック処理
		/// </summary>
		private void buttonTypeTop_Click(object sender, EventArgs e)
		{
			// Every view button follows this pattern: it records which view was picked, and Retry
			// ends a modal ShowDialog call so the caller can read ViewMaskFlag.
			ViewMaskFlag = Part.ViewMaskFlags.Top;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 右側面図ボタンのクリック処理
		/// </summary>
		private void buttonTypeRight_Click(object sender, EventArgs e)
		{
			ViewMaskFlag = Part.ViewMaskFlags.Right;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 左側面図ボタンのクリック処理
		/// </summary>
		private void buttonTypeLeft_Click(object sender, EventArgs e)
		{
			ViewMaskFlag = Part.ViewMaskFlags.Left;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 背面図ボタンのクリック処理
		/// </summary>
		private void buttonTypeBack_Click(object sender, EventArgs e)
		{
			ViewMaskFlag = Part.ViewMaskFlags.Back;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 立面図ボタンのクリック処理
		/// </summary>
		private void buttonTypeBottom_Click(object sender, EventArgs e)
		{
			ViewMaskFlag = Part.ViewMaskFlags.Bottom;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 正面図ボタンのクリック処理
		/// </summary>
		private void buttonTypeFront_Click(object sender, EventArgs e)
		{
			ViewMaskFlag = Part.ViewMaskFlags.Front;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// その他ボタンのクリック処理
		/// </summary>
		private void buttonTypeOther_Click(object sender, EventArgs e)
		{
			ViewMaskFlag = Part.ViewMaskFlags.Other;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 単独記号ボタンのクリック処理
		/// </summary>
		private void buttonTypeSingleTop_Click(object sender, EventArgs e)
		{
			// Before returning, the paper/real choice is written to the item so that the
			// re-entered single-symbol view uses it.
			ViewMaskFlag = Part.ViewMaskFlags.Single;
			// The item is null-checked here, but the single-symbol delete handler uses it without
			// a check.
			if(editPartsItem != null)
			{
				editPartsItem.SinglePaperMode = radioButtonPaperSize.Checked;
			}
			ResetPreviousSymbolSubscript();
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 再読込ボタンのクリック処理
		/// </summary>
		private void buttonPartsLoad_Click(object sender, EventArgs e)
		{
			// All is used for the full reload, in contrast to the single views chosen by the other
			// buttons.
			ViewMaskFlag = Part.ViewMaskFlags.All;
			DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// 平面図削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeTopDel_Click(object sender, EventArgs e)
		{
			// Delete buttons leave DialogResult untouched, so the dialog stays open after removing
			// a view.
			DeleteParts(Part.ViewMaskFlags.Top);
		}

		/// <summary>
		/// 右側面図削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeRightDel_Click(object sender, EventArgs e)
		{
			DeleteParts(Part.ViewMaskFlags.Right);
		}

		/// <summary>
		/// 左側面図削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeLeftDel_Click(object sender, EventArgs e)
		{
			DeleteParts(Part.ViewMaskFlags.Left);
		}

		/// <summary>
		/// 背面図削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeBackDel_Click(object sender, EventArgs e)
		{
			DeleteParts(Part.ViewMaskFlags.Back);
		}

		/// <summary>
		/// 立面図削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeBottomDel_Click(object sender, EventArgs e)
		{
			DeleteParts(Part.ViewMaskFlags.Bottom);
		}

		/// <summary>
		/// 正面図削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeFrontDel_Click(object sender, EventArgs e)
		{
			DeleteParts(Part.ViewMaskFlags.Front);
		}

		/// <summary>
		/// その他削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeOtherDel_Click(object sender, EventArgs e)
		{
			DeleteParts(Part.ViewMaskFlags.Other);
		}

		/// <summary>
		/// 単独記号削除ボタンのクリック処理
		/// </summary>
		private void buttonTypeSingleTopDel_Click(object sender, EventArgs e)
		{
			// Deleting the single symbol clears the two flags that SetAdjustConnectingPortDisable
			// and SetRegisterHideAreaEnable turn on, so neither setting carries over to a new
			// symbol.
			adjustConnectingPortDisable = false;
			registerHideAreaEnable = false;
			DeleteParts(Part.ViewMaskFlags.Single);
			ResetPreviousSymbolSubscript();
			string propertyDataName = "記号サイズ";
			// When a symbol size entry exists, both it and the ratio entry are removed, and the
			// ratio field is replaced by a fresh default instance.
			if(editPartsItem.PropertyDatasReferrer.Contains(propertyDataName))
			{
				propertyDataName = "記号サイズ";
				editPartsItem.PropertyDatasReferrer.Remove(propertyDataName);
				propertyDataName = "SymbolRatioByViewScale";
				editPartsItem.PropertyDatasReferrer.Remove(propertyDataName);
				symbolRatioByViewScale = new SymbolRatioByViewScale();
			}
		}
	}
}
