/*
 * Loads a selected part's data into the part-settings control's text boxes, combo boxes, radio
 * buttons, grids and tab pages. Almost every shown value comes from Arg.GetPreviousValue under
 * PreviousItemID, with the part's own data as the fallback, so values stored earlier override what
 * the part carries. SetPartsItemData is the entry point. For machine-category parts in machine,
 * steel or architecture dialogs it hands off to SetPartsItemDataForMachine, which runs the helper
 * steps in a fixed order. GetPropertySortIDs supplies the ordered property keys for the property
 * grid, and GetSymbolPartsItem resolves which part holds the symbol settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Shading;

namespace ValleLia.Commands.Parts
{
	public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
	{
		#region StringCollection GetPropertySortIDs()

		/// <summary>
		/// Builds the ordered list of visible property keys. It starts with the part's String-typed
		/// keys, adds the extra keys kept in the previous-value store, removes fixed identity keys
		/// and hidden keys, and sorts the rest by a numeric order. Keys that have no order come
		/// after all ordered keys.
		/// </summary>
		private StringCollection GetPropertySortIDs(PartsItem partsItem)
		{
			// Collects keys without duplicates; empty keys are never added.
			StringCollection propSortIDs = new StringCollection();

			foreach (string key in partsItem.GetPropertyKeys())
			{
				if (!string.IsNullOrEmpty(key) &&
					!propSortIDs.Contains(key) &&
					(partsItem.GetPropertyType(key) == PartsDataTypes.String))
				{
					propSortIDs.Add(key);
				}
			}

			// Extra keys are stored as a count under "Pro.Add.Count" plus one entry
			// "Pro.Add.Key.N" for each index N.
			StringCollection propAddKeys = new StringCollection();
			{
				int oldCount = Arg.GetPreviousValue(PreviousItemID, "Pro.Add.Count", 0);
				for (int i = 0; i < oldCount; i++)
				{
					string def = "";
					string add = Arg.GetPreviousValue(PreviousItemID, "Pro.Add.Key." + i, def);
					// An empty key still enters propAddKeys, so it is kept when the list is
					// written back. Only the check below keeps it out of propSortIDs.
					if (!propAddKeys.Contains(add))
					{
						propAddKeys.Add(add);
					}
					if (!string.IsNullOrEmpty(add) &&
						!propSortIDs.Contains(add))
					{
						propSortIDs.Add(add);
					}
				}

				// Duplicates shrink the list, so it is rewritten in compacted form. For example, a
				// stored count of 3 holding "A", "B", "A" is saved back as count 2 with "A", "B".
				if (oldCount != propAddKeys.Count)
				{
					Arg.SetPreviousValue(PreviousItemID, "Pro.Add.Count", propAddKeys.Count);
					for (int i = 0; i < propAddKeys.Count; i++)
					{
						Arg.SetPreviousValue(PreviousItemID, "Pro.Add.Key." + i, propAddKeys[i]);
					}
				}
			}

			// noOrderList is the result list despite its name. Ordered keys sit at its front in
			// ascending order, with orderList holding their orders at the same indices. Keys
			// without an order are appended after them in encounter order.
			List<string> noOrderList = new List<string>();
			List<int> orderList = new List<int>();
			foreach (string key in propSortIDs)
			{
				// The seven literal keys are always left out of the result.
				if (!noOrderList.Contains(key) &&
					((key != "名称") &&
					(key != "型番") &&
					(key != "PartsCode") &&
					(key != "PartsSubCode") &&
					(key != "大分類") &&
					(key != "中分類") &&
					(key != "小分類")))
				{
					string iDTRUE = "TRUE";
					string iDFALSE = "FALSE";
					// A key whose stored hide flag equals "TRUE" is skipped.
					string iD = "Pro.Hide." + key;
					if (Arg.GetPreviousValue(PreviousItemID, iD, iDFALSE) == iDTRUE)
					{
						continue;
					}

					// A non-user part takes its default order from Application.PropertyPartsOrder.
					// A stored "Pro.Sort.Order." value then overrides it for both kinds of part,
					// and a user part without one stays at -1.
					int order = -1;
					if (!partsItem.IsUserParts())
					{
						order = Application.PropertyPartsOrder[key];
					}
					{
						string iD2 = "Pro.Sort.Order." + key;
						order = Arg.GetPreviousValue(PreviousItemID, iD2, order);
					}
					// A negative order means unordered: the key is appended at the end. The error
					// message appears only when the named debug switch is on.
					if (0 > order)
					{
						if (Application.Debug &&
							Application.get_Debug("SpotCreate作成作業"))
						{
							Application.Message.Error("PropertyPartsOrder.xmlに設定がありません。 = " + key);
						}
						noOrderList.Add(key);
						continue;
					}
					// Finds the first existing order that is strictly greater, so equal orders
					// keep encounter order. For example, orders [3, 7] with a new 5 give i = 1 and
					// [3, 5, 7]. Because i is never more than orderList.Count, the insert never
					// lands among the unordered keys.
					int i = 0;
					for (; i < orderList.Count; i++)
					{
						if (order < orderList[i])
						{
							break;
						}
					}
					// With this debug switch on, the returned entry carries an "order: " prefix
					// instead of the bare key.
					if (Application.Debug &&
						Application.get_Debug("PropertyPartsOrder"))
					{
						noOrderList.Insert(i, order + ": " + key);
					}
					else
					{
						noOrderList.Insert(i, key);
					}
					orderList.Insert(i, order);
				}
			}

			StringCollection propIDs = new StringCollection();
			propIDs.AddRange(noOrderList.ToArray());
			// Keeps this control reachable until this point in the method.
			System.GC.KeepAlive(this);
			return propIDs;
		}

		#endregion

		#region PartsItem GetSymbolPartsItem()

		/// <summary>
		/// 記号部品情報を取得
		/// </summary>
		/// <param name="partsItem">選択部品情報</param>
		private PartsItem GetSymbolPartsItem(PartsItem partsItem)
		{
			// For a non-user part, the part named by its "記号" property is looked up. If there is
			// none, or the lookup finds nothing, the selected part itself is returned, so the
			// result is never null.
			PartsItem pItem = null;

			if (!partsItem.IsUserParts())
			{
				string symbolPartsID = partsItem.GetPropertyValue("記号");
				if (!string.IsNullOrEmpty(symbolPartsID))
				{
					pItem = Arg.FindPartsItem(new PartsID(symbolPartsID));
				}
			}

			if (pItem == null)
			{
				pItem = partsItem;
			}

			System.GC.KeepAlive(this);
			return pItem;
		}

		#endregion

		#region void SetPartsItemData(PartsItem partsItem, bool isResetPartsCode)

		/// <summary>
		/// 指定部品ITEMの設定データをデータグリッドに設定します。
		/// </summary>
		/// <param name="partsItem">部品</param>
		/// <param name="isResetPartsCode">部品コード上書き設定をクリアするか</param>
		/// <param name="isResetStemCode">部品ステムコード上書き設定をクリアするか</param>
		private void SetPartsItemData(PartsItem partsItem, bool isResetPartsCode, bool isResetStemCode)
		{
			// The symbol ratio button starts hidden. Only
			// SetPartsItemDataForMachine_SymbolRatioByViewScale shows it again.
			this.buttonSymbolRatio.Visible = false;

			// In the parts-cell dialog the machine data and the parametric grid are left
			// untouched. The tab pages below are still updated.
			if (!this.Arg.IsPartsCellDlg)
			{
				if (this.Arg.IsMachineDlg ||
					this.Arg.IsSteelDlg ||
					this.Arg.IsArchitectureDlg)
				{
					if (partsItem.IsMachineCategory)
					{
						this.SetPartsItemDataForMachine(partsItem, isResetPartsCode, isResetStemCode);
					}
				}

				// 属性部
				{
					// Parametric rows are rebuilt from scratch for every part. Only folder entries
					// of String type whose id and part value are both non-empty become rows.
					this.dataGridViewParam.Rows.Clear();
					if (partsItem.IsParametric)
					{
						// Labels for parameters that have no unit: full-width A–Z and then a–z, 52
						// letters in all, taken in turn. The counter advances only when a letter
						// is used. So a unit "mm" yields "mm : key", and the next parameter
						// without a unit yields "Ａ : key".
						string paramSuffixes = "";
						paramSuffixes += "ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ";
						paramSuffixes += "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ";
						PartsFolder folder = partsItem.ParentFolder;
						int paramSuffixCount = 0;
						foreach (string key in folder.ParametricDatas.Keys)
						{
							if (folder.ParametricDatas.GetType(key) == PartsDataTypes.String)
							{
								string id = folder.ParametricDatas.GetValue(key);
								string pv = partsItem.ParametricValues.GetValue(id);
								if (!string.IsNullOrEmpty(id) &&
									!string.IsNullOrEmpty(pv))
								{
									int i = this.dataGridViewParam.Rows.Add();
									string suffix = folder.ParametricDatas.GetUnit(key);
									if (string.IsNullOrEmpty(suffix))
									{
										suffix = paramSuffixes[paramSuffixCount] + "";
										paramSuffixCount++;
									}
									this.dataGridViewParam[0, i].Value = suffix + " : " + key;
									this.dataGridViewParam[1, i].Value = id;

									// Columns 2 and 3 both read the stored "Prm." value for the id
									// and fall back to the part's own parametric value.
									this.dataGridViewParam[2, i].Value =
										this.Arg.GetPreviousValue(this.PreviousItemID, "Prm." + id, pv);

									this.dataGridViewParam[3, i].Value =
										this.Arg.GetPreviousValue(this.PreviousItemID, "Prm." + id, pv);
								}
							}
						}
					}
				}
			}

			// 部品以外の内容
			ISpotPartsCtrlTreeTabPage[] tabPages = GetSpotPartsCtrlTreeTabPages();
			// Each tab page receives the part whatever the dialog type.
			for (int i = 0; i < tabPages.Length; i++)
			{
				tabPages[i].SetPartsItemData(partsItem);
			}
			System.GC.KeepAlive(this);
		}

		#endregion

		#region void SetPartsItemDataForMachine(PartsItem partsItem, bool isResetPartsCode)

		/// <summary>
		/// 指定部品ITEMの設定データをデータグリッドに設定します。
		/// </summary>
		/// <param name="partsItem">部品</param>
		/// <param name="isResetPartsCode">部品コード上書き設定をクリアするか</param>
		/// <param name="isResetStemCode">部品ステムコード上書き設定をクリアするか</param>
		private void SetPartsItemDataForMachine(PartsItem partsItem, bool isResetPartsCode, bool isResetStemCode)
		{
			// A temporary entity is built from the part. If it is not a FacilityEntity, the
			// aggregate/code and illumination steps are skipped, but the four middle steps still
			// run.
			ValleLia.Entities.Facility.FacilityEntity fEntity = this.Arg.Command.CreateDummyPartsEntity(partsItem) as ValleLia.Entities.Facility.FacilityEntity;
			if (fEntity != null)
			{
				this.SetPartsItemDataForMachine_AggregateAndPartsCode(fEntity, partsItem, isResetPartsCode, isResetStemCode);
			}
			{
				this.SetPartsItemDataForMachine_ElectricAttribute(partsItem);
				this.SetPartsItemDataForMachine_Properties(partsItem);
				this.SetPartsItemDataForMachine_SymbolRatioByViewScale(partsItem);
				this.SetPartsItemDataForMachine_ChainedItems(partsItem);
			}
			if (fEntity != null)
			{
				this.SetPartsItemDataForMachine_Illumination(fEntity, partsItem);
			}
		}

		private void SetPartsItemDataForMachine_AggregateAndPartsCode(ValleLia.Entities.Facility.FacilityEntity fEntity,
		                                                              PartsItem partsItem,
		                                                              bool isResetPartsCode,
		                                                              bool isResetStemCode)
		{
			// The name and model number default to the entity's aggregate values and are
			// overridden by stored values.
			this.textBoxPartsName.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "AggregateMachineName", fEntity.GetAggregateMachineName(true));
			this.textBoxPartsNo.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "AggregateModelNumber", fEntity.GetAggregateModelNumber(true));
			byte canEditName = 0;
			// Both boxes are editable only when neither illumination calculation nor
			// design-symbol-reference mode is active.
			canEditName = (byte)(this.Arg.IsIlluminationCalculation || this.Arg.IsDesignSymbolRefParts ? 0 : 1);
			this.textBoxPartsName.Enabled = canEditName == 1;
			canEditName = 0;
			canEditName = (byte)(this.Arg.IsIlluminationCalculation || this.Arg.IsDesignSymbolRefParts ? 0 : 1);
			this.textBoxPartsNo.Enabled = canEditName == 1;

			if (this.Arg.IsMachineDlg ||
				this.Arg.IsArchitectureDlg)
			{
				this.labelPartsName.Text = this.textBoxPartsName.Text;
				this.labelPartsNo.Text = this.textBoxPartsNo.Text;

				// In edit mode the part code and sub-code keep their current text unless a reset
				// is requested. Otherwise the code falls back to the part's PartsCode and the
				// sub-code to an empty string.
				if (!this.Arg.IsEdit ||
					isResetPartsCode)
				{
					this.textBoxPartsCode.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "PartsCode", partsItem.PartsCode);
					{
						string defPartsSubCode = "";
						this.textBoxPartsSubCode.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "PartsSubCode", defPartsSubCode);
					}
				}
				// The stem label follows the same edit and reset rule, using the entity's stem
				// code.
				if (!this.Arg.IsEdit ||
					isResetStemCode)
				{
					this.labelStem.Text = Application.StemTable.GetLastCategoryNameWithCode(fEntity.GetStemCodeNoDivide());
				}
				{
					// An empty stored value clears both radio buttons. Any other value selects
					// exactly one of them, via StringConvert.ToBoolean.
					string defNonAggregate = (fEntity as ValleLia.Entities.Entity).NonAggregate ? "TRUE" : "FALSE";
					string ss = this.Arg.GetPreviousValue(this.PreviousItemID, "NonAggregate", defNonAggregate);
					if (!string.IsNullOrEmpty(ss))
					{
						this.radioButtonNonAggregate.Checked = StringConvert.ToBoolean(ss);
						this.radioButtonAggregate.Checked = (byte)(this.radioButtonNonAggregate.Checked ? 0 : 1) == 1;
					}
					else
					{
						this.radioButtonNonAggregate.Checked = false;
						this.radioButtonAggregate.Checked = false;
					}
				}
				{
					// Selects the combo item whose Key equals the stored or entity group key. If
					// several items match, the last one wins. With no match the last item is
					// chosen.
					string group = Arg.GetPreviousValue(PreviousItemID, "AggregateGroupKey", fEntity.AggregateGroupKey);
					var groups = Application.AggregateInfos.get_Bunrui("Machine");
					int index = -1;
					for (int i = 0; i < this.comboBoxGroupType.Items.Count; i++)
					{
						AggregateInfosGroup ags = this.comboBoxGroupType.Items[i] as AggregateInfosGroup;
						if (ags != null)
						{
							index = ags.Key == group ? i : index;
						}
					}
					if (0 <= index)
					{
						this.comboBoxGroupType.SelectedIndex = index;
					}
					else
					{
						// '-1'だとリストの設定タイミングによっては同期が直らないので末尾を指定.
						int dummyIndex = this.comboBoxGroupType.Items.Count - 1;
						this.comboBoxGroupType.SelectedIndex = dummyIndex;
					}
					this.textBoxGroupType.Text = this.comboBoxGroupType.Text;

					// The three group combos take their text directly and are not checked against
					// their item lists.
					this.comboBoxGroup1.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "AggregateGroup1", fEntity.AggregateGroup1);
					this.comboBoxGroup2.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "AggregateGroup2", fEntity.AggregateGroup2);
					this.comboBoxGroup3.Text = this.Arg.GetPreviousValue(this.PreviousItemID, "AggregateGroup3", fEntity.AggregateGroup3);
				}
			}
			System.GC.KeepAlive(this);
		}

		private void SetPartsItemDataForMachine_SymbolRatioByViewScale(PartsItem partsItem)
		{
			// Applies only in the machine dialog, to single-exist parts whose symbol part is in
			// single-paper mode and whose entity type uses view-scale ratios.
			if (this.Arg.IsMachineDlg && partsItem.IsSingleExist)
			{
				PartsItem pItem = GetSymbolPartsItem(partsItem);
				if (pItem != null && partsItem.IsUseSymbolRatioByViewScaleEntityType() && pItem.SinglePaperMode)
				{
					this.buttonSymbolRatio.Visible = true;
					if (pItem.IsDesignSymbolSizeWH())
					{
						string ss = "SymbolRatioByViewScaleW";
						// Width and height ratios are kept separately when the symbol is sized by
						// width and height. A value that fails to parse resets the field to a new
						// default SymbolRatioByViewScale.
						if (!SymbolRatioByViewScale.TryParse(this.Arg.GetPreviousValue(this.PreviousItemID, ss, pItem.GetDesignSymbolRatioByViewScaleW().ToString()), ref this.symbolRatioByViewScale))
						{
							this.symbolRatioByViewScale = new SymbolRatioByViewScale();
						}
						string ss1 = "SymbolRatioByViewScaleH";
						if (!SymbolRatioByViewScale.TryParse(this.Arg.GetPreviousValue(this.PreviousItemID, ss1, pItem.GetDesignSymbolRatioByViewScaleH().ToString()), ref this.symbolRatioByViewScaleH))
						{
							this.symbolRatioByViewScaleH = new SymbolRatioByViewScale();
						}
					}
					else
					{
						string ss2 = "SymbolRatioByViewScale";
						if (!SymbolRatioByViewScale.TryParse(this.Arg.GetPreviousValue(this.PreviousItemID, ss2, pItem.GetDesignSymbolRatioByViewScale().ToString()), ref this.symbolRatioByViewScale))
						{
							this.symbolRatioByViewScale = new SymbolRatioByViewScale();
						}
					}
				}
			}
		}

		private void SetPartsItemDataForMachine_Properties(PartsItem partsItem)
		{
			// The grid and Arg.StemLinkProperties are both cleared, so stem links are rebuilt from
			// this part alone.
			this.dataGridViewProperty.Rows.Clear();
			this.Arg.StemLinkProperties.Clear();

			string key;
			foreach (string pp in this.GetPropertySortIDs(partsItem))
			{
				key = pp;
				string value;
				string def = "Pro." + key;
				value = this.Arg.GetPreviousValue(this.PreviousItemID, def, partsItem.GetPropertyValue(key));
				string ui = partsItem.GetPropertyUnit(key);
				string defStemCode = "Pro.StemCode." + key;
				string stemCode = this.Arg.GetPreviousValue(this.PreviousItemID, defStemCode, partsItem.GetPropertyStemInfoCode(key));
				string stemCodeText = Application.StemTable.GetInfoName(stemCode);
				string keyText = key;
				// The display label adds the unit in brackets, for example key "X" with unit "mm"
				// gives "X[mm]".
				if (!string.IsNullOrEmpty(ui))
				{
					keyText = key + "[" + ui + "]";
				}
				// Columns: 0 key, 1 unit, 2 display label, 3 value, 4 stem code, 5 stem info name.
				// Only the value column is made editable.
				int rowIndex = this.dataGridViewProperty.Rows.Add();
				this.dataGridViewProperty[0, rowIndex].Value = key;
				this.dataGridViewProperty[1, rowIndex].Value = ui;
				this.dataGridViewProperty[2, rowIndex].Value = keyText;
				this.dataGridViewProperty[3, rowIndex].Value = value;
				this.dataGridViewProperty[4, rowIndex].Value = stemCode;
				this.dataGridViewProperty[5, rowIndex].Value = stemCodeText;
				this.dataGridViewProperty[3, rowIndex].ReadOnly = false;

				if (!string.IsNullOrEmpty(value))
				{
					string valueLower = value.ToLowerInvariant();
					if (valueLower.StartsWith("http://") ||
						valueLower.StartsWith("https://") ||
						valueLower.StartsWith("mailto:"))
					{
						this.dataGridViewProperty[3, rowIndex].ReadOnly = true;
					}
				}

				string edit = "True";
				string idEdit = "";
				string idEditDiff = "Pro.EditDiff." + key;
				// A stored "Pro.EditDiff." flag equal to "True" greys the label column.
				if (this.Arg.GetPreviousValue(this.PreviousItemID, idEditDiff, idEdit) == edit)
				{
					Color c = Color.Gray;
					this.dataGridViewProperty[2, rowIndex].Style.ForeColor = c;
				}

				// The stem-link check defaults to the part's own flag, and a stored state can
				// override it either way.
				CheckState nowCheckState = CheckState.Unchecked;
				if (partsItem.GetPropertyIsStemLinkProperties(key))
				{
					nowCheckState = CheckState.Checked;
				}
				string idStemLink = "Pro.IsStemLinkProperties." + key;
				if (Arg.GetPreviousValue(this.PreviousItemID, idStemLink, nowCheckState.ToString()) == CheckState.Checked.ToString())
				{
					AddStemLinkProperties(key, StemLinkProperties.Parse(stemCode));

					// The SI prefix comes from the last '@'-separated segment of the stem code, so
					// "a@b@c" uses "c". If normalization returns null, the raw value is passed to
					// UpdateElTab.
					string[] datas = stemCode.Split('@');
					string normalized = StemLinkProperties.GetNormalizeValue(value, StemLinkProperties.GetSIPrefix(datas[datas.Length - 1]));
					if (normalized == null)
					{
						normalized = value;
					}

					UpdateElTab(StemLinkProperties.Parse(stemCode), normalized);
				}
			}
			System.GC.KeepAlive(this);
		}

		private void SetPartsItemDataForMachine_ChainedItems(PartsItem partsItem)
		{
			// Chained items are read from the part's current revision, not the selected item.
			PartsItem rPartsItem = GetNowRevisionParts(partsItem);

			this.dataGridViewChain.Rows.Clear();
			foreach (string[] datas in Command.GetChainedItemStrings(rPartsItem))
			{
				object[] objs = new object[3];
				objs[0] = datas[0];
				objs[1] = datas[1];
				objs[2] = datas[2];
				this.dataGridViewChain.Rows.Add(objs);
			}

			// Only the size column (cell 2) is overridden, by a stored "ChainedSize." value keyed
			// by the item id in cell 0.
			for (int i = 0; i < this.dataGridViewChain.Rows.Count; i++)
			{
				string pID = this.dataGridViewChain.Rows[i].Cells[0].Value as string;
				string pSize = this.dataGridViewChain.Rows[i].Cells[2].Value as string;
				string def = "ChainedSize." + pID;
				this.dataGridViewChain.Rows[i].Cells[2].Value = this.Arg.GetPreviousValue(this.PreviousItemID, def, pSize);
			}
			System.GC.KeepAlive(this);
		}

		private void SetPartsItemDataForMachine_ElectricAttribute(PartsItem partsItem)
		{
			// Each electric field is resolved the same way: stored value first, then the part
			// property, then a literal default. Numeric defaults are "0", the strings default to
			// empty and the flags to false.
			string def_になし = partsItem.GetPropertyValue("電気_配線余長", 0.ToString());
			string previousValue_になし = this.Arg.GetPreviousValue(this.PreviousItemID, "ElExtraLength", def_になし);
			ElExtraLength = StringConvert.ToDouble(previousValue_になし);
			// The two Use* flags look up part properties under the same names as their stored
			// keys.
			bool def_false1 = false;
			string previousValue_false1 = this.Arg.GetPreviousValue(this.PreviousItemID, "UseElLoadCapacityW", partsItem.GetPropertyValue("UseElLoadCapacityW", def_false1.ToString()));
			UseElLoadCapacityW = StringConvert.ToBoolean(previousValue_false1);

			int def_01 = 0;
			string previousValue_0 = this.Arg.GetPreviousValue(this.PreviousItemID, "ElLoadCapacityKW", partsItem.GetPropertyValue("電気_負荷容量[kW]", def_01.ToString()));
			ElLoadCapacityKW = StringConvert.ToDouble(previousValue_0);

			bool def_false2 = false;
			string previousValue_false2 = this.Arg.GetPreviousValue(this.PreviousItemID, "UseElLoadCapacityKVA", partsItem.GetPropertyValue("UseElLoadCapacityKVA", def_false2.ToString()));
			UseElLoadCapacityKVA = StringConvert.ToBoolean(previousValue_false2);

			int def_02 = 0;
			string previousValue_1 = this.Arg.GetPreviousValue(this.PreviousItemID, "ElLoadCapacityVA", partsItem.GetPropertyValue("電気_負荷容量[VA]", def_02.ToString()));
			ElLoadCapacityVA = StringConvert.ToDouble(previousValue_1);

			string defElPhase = "";
			string previousValue_defElPhase = this.Arg.GetPreviousValue(this.PreviousItemID, "ElPhase", partsItem.GetPropertyValue("電気_相", defElPhase));
			ElPhase = previousValue_defElPhase;

			int def_03 = 0;
			string previousValue_2 = this.Arg.GetPreviousValue(this.PreviousItemID, "ElVoltage", partsItem.GetPropertyValue("電気_電圧[V]", def_03.ToString()));
			ElVoltage = StringConvert.ToDouble(previousValue_2);

			int def_04 = 0;
			string previousValue_3 = this.Arg.GetPreviousValue(this.PreviousItemID, "ElOpeRatedCurrent", partsItem.GetPropertyValue("電気_運転時の定格電流[A]", def_04.ToString()));
			ElOpeRatedCurrent = StringConvert.ToDouble(previousValue_3);

			int def_05 = 0;
			string previousValue_4 = this.Arg.GetPreviousValue(this.PreviousItemID, "ElOpeMaxCurrent", partsItem.GetPropertyValue("電気_運転時の最大電流[A]", def_05.ToString()));
			ElOpeMaxCurrent = StringConvert.ToDouble(previousValue_4);

			string def_str = "";
			string previousValue_str = this.Arg.GetPreviousValue(this.PreviousItemID, "ElConstructionSection", partsItem.GetPropertyValue("電気_始動方式_工事区分", def_str));
			ElConstructionSection = previousValue_str;

			string def_startmethod = "";
			string previousValue_startmethod = this.Arg.GetPreviousValue(this.PreviousItemID, "ElStartMethod", partsItem.GetPropertyValue("電気_始動方式", def_startmethod));
			ElStartMethod = previousValue_startmethod;

			bool def_movemethod = false;
			string previousValue_movemethod = this.Arg.GetPreviousValue(this.PreviousItemID, "MoveWithWire", partsItem.GetPropertyValue("電気_移動方法", def_movemethod.ToString()));
			IsMoveWithElWire = StringConvert.ToBoolean(previousValue_movemethod);

			// Auto offset is the only flag that defaults to true when neither a stored value nor a
			// part property supplies one.
			bool def_autooffset = true;
			string previousValue_autooffset = this.Arg.GetPreviousValue(this.PreviousItemID, "IsAutoOffsetForElectricWire", partsItem.GetPropertyValue("電気_自動オフセット", def_autooffset.ToString()));
			IsElWireAutoOffset = StringConvert.ToBoolean(previousValue_autooffset);
			System.GC.KeepAlive(this);
		}

		#endregion
	}
}
