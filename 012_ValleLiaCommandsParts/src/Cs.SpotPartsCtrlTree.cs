/*
 * Fills the light-panel fields and the emergency-lighting list from a facility entity, reads and
 * writes the property grid by key, and builds preview settings. It also reacts to a change of the
 * selected parts item by rebuilding tabs, buttons, context menus, labels and the preview. Each
 * light-panel value takes a previous value stored for PreviousItemID first, then entity
 * properties. PartsItemSelectedChanged guards itself with Arg.DataChangeing and compares
 * bfSelPartsID with PreviousItemID, so repeated calls for the same item skip the refill but still
 * refresh the grid selection and colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;
using System.Xml.Serialization;

using ValleLia.Tools;

using DV = ValleLia.Forms.Controls;
using DF = ValleLia.Forms;
using DE = ValleLia.Entities;
using DA = ValleLia.Application;
using DM = ValleLia.Math;
using DD = ValleLia.Databases;
using DR = ValleLia.Drawing;



namespace ValleLia.Commands.Parts
{
    public partial class SpotPartsCtrlTree : SpotPartsControl, DF.IMoveFocusByEnterKey
	{
		#region DataGridView PropertyとLightDistributionから読み込んだデータの差を設定
		/// <summary>
		/// Each field is resolved by nested fallbacks: Arg.GetPreviousValue gets a stored value for
		/// PreviousItemID, with the entity's "Lp_X" property as its fallback, then "Lp_Init_X",
		/// then the lightPanel value. Clear runs first, so that last fallback is the cleared value.
		/// For example, with no previous value and no Lp_Maker, an Lp_Init_Maker of "A" makes Maker
		/// "A".
		/// </summary>
		private void SetPartsItemDataForMachine_Illumination(DE.Facility.FacilityEntity fEntity, DD.PartsItem partsItem)
		{
			lightPanel.Clear();
			// Unlike the fields below, UniqueKey has no final fallback to the current panel value,
			// and ProtectData further down has no Lp_Init level.
			lightPanel.UniqueKey = 
				Arg.GetPreviousValue(PreviousItemID, "Lp_Key", 
				                     fEntity.GetPropertyValue("Lp_Key", fEntity.GetPropertyValue("Lp_Init_Key")));
			lightPanel.H_Name =
				Arg.GetPreviousValue(PreviousItemID, "Lp_H_Name", 
				                     fEntity.GetPropertyValue("Lp_H_Name", fEntity.GetPropertyValue("Lp_Init_H_Name", lightPanel.H_Name)));
			lightPanel.Name1 =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Name1", 
				                     fEntity.GetPropertyValue("Lp_Name1", fEntity.GetPropertyValue("Lp_Init_Name1", lightPanel.Name1)));
			lightPanel.Flux1String =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Flux1", 
				                     fEntity.GetPropertyValue("Lp_Flux1", fEntity.GetPropertyValue("Lp_Init_Flux1", lightPanel.Flux1String)));
			lightPanel.N1String =
				Arg.GetPreviousValue(PreviousItemID, "Lp_N1", 
				                     fEntity.GetPropertyValue("Lp_N1", fEntity.GetPropertyValue("Lp_Init_N1", lightPanel.N1String)));
			lightPanel.MaintString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Maint", 
				                     fEntity.GetPropertyValue("Lp_Maint", fEntity.GetPropertyValue("Lp_Init_Maint", lightPanel.MaintString)));
			lightPanel.LampColorString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Lamp_Color", 
				                     fEntity.GetPropertyValue("Lp_Lamp_Color", fEntity.GetPropertyValue("Lp_Init_Lamp_Color", lightPanel.LampColorString)));
			lightPanel.WatString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Wat", 
				                     fEntity.GetPropertyValue("Lp_Wat", fEntity.GetPropertyValue("Lp_Init_Wat", lightPanel.WatString)));
			lightPanel.SunpoDString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Sunpo_D", 
				                     fEntity.GetPropertyValue("Lp_Sunpo_D", fEntity.GetPropertyValue("Lp_Init_Sunpo_D", lightPanel.SunpoDString)));
			lightPanel.SunpoWString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Sunpo_W", 
				                     fEntity.GetPropertyValue("Lp_Sunpo_W", fEntity.GetPropertyValue("Lp_Init_Sunpo_W", lightPanel.SunpoWString)));
			lightPanel.SunpoHString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Sunpo_H", 
				                     fEntity.GetPropertyValue("Lp_Sunpo_H", fEntity.GetPropertyValue("Lp_Init_Sunpo_H", lightPanel.SunpoHString)));
			lightPanel.Maker =
				Arg.GetPreviousValue(PreviousItemID, "Lp_Maker", 
				                     fEntity.GetPropertyValue("Lp_Maker", fEntity.GetPropertyValue("Lp_Init_Maker", lightPanel.Maker)));
			lightPanel.ProtectDataString =
				Arg.GetPreviousValue(PreviousItemID, "Lp_ProtectData", 
				                     fEntity.GetPropertyValue("Lp_ProtectData", lightPanel.ProtectDataString));
			// uf stays empty when the panel has no utilization factor, so only a previous value or
			// the empty string reaches UtilizationFactor.Parse.
			string uf = "";
			if (lightPanel.UtilFactor != null)
			{
				uf = "Lp_UtilFactor";
				uf = fEntity.GetPropertyValue(uf, lightPanel.UtilFactor.ToString());
			}
			uf = Arg.GetPreviousValue(PreviousItemID, "Lp_UtilFactor", uf);
			lightPanel.UtilFactor = UtilizationFactor.Parse(uf);
			
			// The angle chain runs in this order: the current panel angle, then
			// Init_AttachmentAngle, then AttachmentAngle, then the previous value. The winning
			// string is converted to a double.
			var ang = lightPanel.AttachmentAngle;
			uf = fEntity.GetPropertyValue("Init_AttachmentAngle", ang.ToString());
			ang = DM.StringConvert.ToDouble(Arg.GetPreviousValue(PreviousItemID, "AttachmentAngle", fEntity.GetPropertyValue("AttachmentAngle", uf)));
			lightPanel.AttachmentAngle = ang;
			
			// The result can be null (see GetEmergencyLightingDiffData), which leaves the panel
			// without emergency data.
			lightPanel.EmergencyLightingData = GetEmergencyLightingDiffData(fEntity, Arg);
			GC.KeepAlive(this);
		}
		#endregion
		
		#region DataGridView PropertyのKey情報取得
		/// <summary>
		/// Collects the distinct Key-column values in row order. A cell whose value is not a string
		/// contributes null. With no parts item selected the collection is empty.
		/// </summary>
		private StringCollection GetPropertyKeys()
		{
			StringCollection propertyKeys = new StringCollection();
			
			if (GetPartsItem() != null)
			{
				for (int row = 0; row < dataGridViewProperty.RowCount; row++)
				{
					string key = dataGridViewProperty[(int)EPropertyDataColumn.Key, row].Value as string;
					if (!propertyKeys.Contains(key))
					{
						propertyKeys.Add(key);
					}
				}
			}
			GC.KeepAlive(this);
			return propertyKeys;
		}
		
		/// <summary>
		/// DataGridView PropertyのValue情報取得
		/// </summary>
		/// <param name="key">指定するKey</param>
		/// <returns></returns>
		private string GetDataGridPropertyValue(string key)
		{
			// Linear scan that returns the Value cell of the first row whose Key matches by
			// ordinal string equality. It returns null when no row matches or when the cell holds
			// a non-string.
			for (int row = 0; row < dataGridViewProperty.RowCount; row++)
			{
				string valKey = dataGridViewProperty.Rows[row].Cells[(int)EPropertyDataColumn.Key].Value as string;
				if (valKey == key)
				{
					string val = dataGridViewProperty.Rows[row].Cells[(int)EPropertyDataColumn.Value].Value as string;
					GC.KeepAlive(this);
					return val;
				}
			}
			GC.KeepAlive(this);
			return null;
		}
		
		/// <summary>
		/// DataGridView PropertyのValue情報設定
		/// </summary>
		/// <param name="key">指定するKey</param>
		/// <returns></returns>
		private void SetDataGridPropertyValue(string key, string val)
		{
			// Writes only the first matching row and does nothing when no row has the key, so it
			// cannot add new properties.
			for (int row = 0; row < dataGridViewProperty.RowCount; row++)
			{
				string valKey = dataGridViewProperty.Rows[row].Cells[(int)EPropertyDataColumn.Key].Value as string;
				if (valKey == key)
				{
					dataGridViewProperty.Rows[row].Cells[(int)EPropertyDataColumn.Value].Value = val;
					break;
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
		#region Settings取得、プレビュー用（SPOT部材フォルダの取込み系様式を含む）
		/// <summary>
		/// Builds the settings in two passes, so a grid row overrides a parametric value with the
		/// same key. In each row PrevData wins when non-empty, otherwise DefData is used. For
		/// example, PrevData "" and DefData "100" store "100" under that row's ItemKey. With no
		/// parts item the provider stays empty.
		/// </summary>
		private SettingsProvider GetSpotPartsParametersPreview()
		{
			int row;
			string itemKey;
			string defVal;
			var setting = new SettingsProvider();
			
			var partsItem = GetPartsItem();
			
			if (partsItem != null)
			{
				foreach (string key in partsItem.ParametricValues.Keys)
				{
					string val = partsItem.ParametricValues.GetValue(key);
					setting.set_String(key, val);
				}
				for (row = 0; row < dataGridViewParam.RowCount; row++)
				{
					itemKey = dataGridViewParam.Rows[row].Cells[(int)ParamDataColumn.ItemKey].Value as string;
					defVal = dataGridViewParam.Rows[row].Cells[(int)ParamDataColumn.PrevData].Value as string;
					if (string.IsNullOrEmpty(defVal))
					{
						defVal = dataGridViewParam.Rows[row].Cells[(int)ParamDataColumn.DefData].Value as string;
					}
					setting.set_String(itemKey, defVal);
				}
			}
			GC.KeepAlive(this);
			return setting;
		}
		#endregion
		#region 選択項目変更時	
		
		private void PartsItemSelectedChanged(bool isResetPartsCode, bool isResetStemCode)
		{
			// Returns at once when DataChangeing is already set, so control events raised while
			// this method changes the UI cannot start a nested run.
			if (!(!Arg.DataChangeing))
			{
				return;
			}
			Arg.DataChangeing = true;
			bool preview = false;
			DD.PartsItem partsItem = GetPartsItem();
			if (partsItem == null)
			{
				// Clearing bfSelPartsID makes the next selection count as changed even if it has
				// the same ID as before.
				SelectedPartsItemReset();

				bfSelPartsID = "";

				preview = true;
			}
			else
			{
				#region ファイルチェック

				//様式読込み時に削除されているか？
				if ((((Arg.DlgFileType == DD.PartsSheetFileTypes.UserSheet) && (!Arg.LoadPartsSheetsUserSharing.ExistFile(partsItem.SheetID))) ||
				     ((Arg.DlgFileType == DD.PartsSheetFileTypes.MarkSheet) && (!Arg.LoadPartsSheetsMakerSharing.ExistFile(partsItem.SheetID)))) &&
				    DA.SharingSettings.IsNeedReadParts())
				{
					// This point is reached when the item's sheet file is gone from the shared
					// location for the dialog's file type and the sharing settings require
					// re-reading parts. The arguments are then reloaded and defaults re-applied.
					DA.MessageBox.ShowInformation("共有している設定(ユーザー部材、メーカー提供部材、ユーザー記号)が変更されています。\n最新の設定に更新します。", "共有の設定");
					Arg.Reload();
					SetArgDefault();
					// Inside a create dialog, its remembered tab and list IDs are cleared and tabs
					// are rebuilt. DataChangeing must be reset here because this return skips the
					// reset further down. Outside such a dialog, control falls through with
					// preview still false.
					var createDialog = ParentForm as SpotPartsCreateDialog;
					if (createDialog != null)
					{
						Arg.DataChangeing = false;
						createDialog.bfSelTabID = "";
						createDialog.bfSelListID = "";
						createDialog.SetTabPage();
						PartsEditModeChanged();
						return;
					}
				}
				else
				#endregion
				if (bfSelPartsID != PreviousItemID)
				{
					// This block runs only when the item differs from the last one handled. The
					// reset button is enabled only when the tree items contain the item's folder,
					// though UpdateParameterForeColor overwrites it at the end.
					bool isSub = Arg.GetSpotPartsTreeItems().FindParts(partsItem.FolderFullID) != null;
					buttonItemDataReset.Enabled = isSub;

					#region 選択記憶
					// Outside edit mode, the list index is remembered. For user parts, the folder
					// path and full ID are also stored under the maker or user key, depending on
					// the tab.
					if (!Arg.IsEdit)
					{
						DA.Parameters.set_Int32(Arg.ParametersKeyList + ".ItemIndex", listBoxPartsItem.SelectedIndex);
						if (partsItem.IsUserParts())
						{
							var selFolder = GetSelectTreeFolder();
							if (selFolder != null)
							{
								if (Arg.IsMakerPartsTab)
								{
									DA.Parameters.set_String(Arg.ParametersKey + ".MakerPartsPath", selFolder.FullPath);
									DA.Parameters.set_String(Arg.ParametersKey + ".MakerPartsID"  , partsItem.FullID);
								}
								else
								{
									DA.Parameters.set_String(Arg.ParametersKey + ".UserPartsPath", selFolder.FullPath);
									DA.Parameters.set_String(Arg.ParametersKey + ".UserPartsID"  , partsItem.FullID);
								}
							}
						}
					}
					#endregion
					
					// These fields record what was handled; the next call compares bfSelPartsID
					// with PreviousItemID.
					bfSelPartsID = PreviousItemID;
					bfSelItemID = partsItem.ItemID;
					labelFullID.Text = bfSelPartsID;
					
					// The matrix is reset only when the item is in a different folder from the
					// previous one.
					if (bfSelFolderID != partsItem.FolderFullID)
					{
						bfSelFolderID = partsItem.FolderFullID;
						
						ResetMatrix();
					}
					SetPartsItemData(partsItem, isResetPartsCode, isResetStemCode);

					#region パラメータチェック？
					// For parametric items, the three dialog kinds get the parameter context menu.
					// Param edit is enabled only when the list item has PramIndex >= 0, and a
					// backup of previous values is taken. Other dialogs get the plain item menu.
					if (partsItem.IsParametric)
					{
						if ((Arg.IsMachineDlg || Arg.IsSteelDlg || Arg.IsArchitectureDlg) == false)
						{
							if (!Arg.IsEdit)
							{
								listBoxPartsItem.ContextMenuStrip = contextMenuStripItem;
							}
						}
						else
						{
							var partsItemEx = GetListPartsItem();
							if (partsItemEx != null)
							{
								buttonParamEdit.Enabled = partsItemEx.PramIndex >= 0;
								Arg.SetPreviousBuckup(PreviousItemID);
							}
							if (!Arg.IsEdit)
							{
								listBoxPartsItem.ContextMenuStrip = contextMenuStripPram;
							}
						}
						
						// The image name defaults to SheetID_FolderID. With SheetID "S", FolderID
						// "F" and no program path, the result is ProgramImages + "Parametric\S_F";
						// with program path "P\" it is "P\Images\Parametric\S_F".
						string prmImgPath = partsItem.ParentFolder.ParametricDatas.GetValue("画像ファイル");
						if (string.IsNullOrEmpty(prmImgPath))
						{
							prmImgPath = partsItem.SheetID + "_" + partsItem.FolderID;
						}
						string path = partsItem.GetPartsProgramPath();
						if (path != null)
						{
							path += @"Images\";
						}else {
							path = DA.Directories.Parts.ProgramImages;
						}
						
						prmImgPath = path + @"Parametric\" + prmImgPath;
						
						textBoxPrmImg.Text = prmImgPath;
						string imgFileName = "";
						// The chain panel is shown only when an image for the base path plus
						// "_Chain" exists.
						splitContainerParamChain.Panel2Collapsed = !ExistPartsParameterImage(imgFileName, prmImgPath + "_Chain");
						
						// Calling the radio handler with null arguments refreshes the displayed
						// parameter image for the new path.
						radioButtonParamImg_CheckedChanged(null, null);
						
						
						var tabPage = tabPagePram;
						// The parameter tab is inserted at the front and selected only when it is
						// absent, so an already visible tab keeps the user's current tab
						// selection.
						if (!tabControlView.TabPages.Contains(tabPage))
						{
							tabPage = tabPagePram;
							tabControlView.TabPages.Insert(0, tabPage);
							
							tabControlView.SelectTab(tabPagePram);
						}
						
						if (Arg.IsMachineDlg || Arg.IsSteelDlg || Arg.IsArchitectureDlg)
						{
							// Add and edit buttons appear only for machine-category items outside
							// illumination calculation and design-symbol reference. Add follows
							// whether the parts-number box is enabled.
							if (partsItem.IsMachineCategory && !Arg.IsIlluminationCalculation && !Arg.IsDesignSymbolRefParts)
							{
								buttonParamAdd.Visible = true;
								buttonParamEdit.Visible = true;
								buttonParamAdd.Enabled = textBoxPartsNo.Enabled;
							}
							else
							{
								buttonParamAdd.Visible = false;
								buttonParamEdit.Visible = false;
							}
						}
						else
						{
							buttonParamAdd.Visible = false;
							buttonParamEdit.Visible = false;
						}
						splitContainerMasterReset.Panel2Collapsed = false;
					}
					#endregion
					else
					{
						#region タブとパラメータフォルダーの削除
						// For non-parametric items the parameter tab is removed, and user-parts
						// tabs get their own context menu.
						var tabPage = tabPagePram;
						tabControlView.TabPages.Remove(tabPage);
						
						if (Arg.IsUserPartsTab)
						{
							splitContainerMaster.Panel2Collapsed = false;
							splitContainerMasterReset.Panel2Collapsed = false;
							
							if (!Arg.IsEdit)
							{
								listBoxPartsItem.ContextMenuStrip = contextMenuStripUserParts;
							}
						}
						else if (!Arg.IsEdit)
						{
							listBoxPartsItem.ContextMenuStrip = contextMenuStripItem;
						}

						if (Arg.IsMachineDlg || Arg.IsSteelDlg || Arg.IsArchitectureDlg ||
						    Arg.IsIlluminationCalculation || Arg.IsDesignSymbolRefParts)
						{
							buttonParamAdd.Visible = false;
							buttonParamEdit.Visible = false;
						}
						
						// The old parameter image is disposed before being cleared so its bitmap
						// resources are released now rather than at collection.
						if (pictureBoxParam.Image != null)
						{
							Image img = pictureBoxParam.Image;
							if (img != null) img.Dispose();
							pictureBoxParam.Image = null;
						}
						
                        splitContainerParamChain.Panel2Collapsed = true;

						// The reset panel stays visible only for machine-category items shown in
						// one of the three dialog kinds.
						splitContainerMasterReset.Panel2Collapsed = partsItem.IsMachineCategory == false ||
							(Arg.IsMachineDlg == false && Arg.IsSteelDlg == false && Arg.IsArchitectureDlg == false);
						#endregion
					}

					#region 機器ダイアログの場合はパーツ情報と機器プロパティ表示
					if (Arg.IsMachineDlg)
					{
						if (partsItem.IsMachineCategory)
						{
							// If either tab is missing, both are removed and re-added as a pair,
							// so they always end up last and in this order.
							if (tabControlView.TabPages.Contains(tabPageProperty) == false ||
							    tabControlView.TabPages.Contains(tabPageOther)    == false)
							{
								tabControlView.TabPages.Remove(tabPageProperty);
								tabControlView.TabPages.Remove(tabPageOther);
								
								tabControlView.TabPages.Add(tabPageProperty);
								tabControlView.TabPages.Add(tabPageOther);
							}

							if (tabControlView.TabPages.Contains(tabPageElectricAttribute) == false)
							{
								tabControlView.TabPages.Add(tabPageElectricAttribute);
							}
							splitContainerMaster.Panel2Collapsed = false;
						}
						else
						{
							tabControlView.TabPages.Remove(tabPageProperty);
							tabControlView.TabPages.Remove(tabPageOther);
							tabControlView.TabPages.Remove(tabPageElectricAttribute);
							
							splitContainerMaster.Panel2Collapsed = true;
						}
						// The light-data tab depends on the group chosen in comboBoxGroupType, so
						// it is re-evaluated after the tab set changes.
						UpdateLightDataTabVisible();
					}
					#endregion
					
					#region ユニットセル変更
					
					// In a non-cell dialog the tab is removed and the field nulled. Later calls
					// then skip this block entirely and cannot re-insert it.
					if (tabPageCellParameter != null)
					{
						if (Arg.IsPartsCellDlg)
						{
							if (tabControlView.TabPages.Contains(tabPageCellParameter) == false)
							{
								tabControlView.TabPages.Insert(0, tabPageCellParameter);
							}
						}
						else
						{
							if (tabControlView.TabPages.Contains(tabPageCellParameter))
							{
								tabControlView.TabPages.Remove(tabPageCellParameter);
								tabPageCellParameter = null;
							}
						}
					}
					#endregion
					
					#region 選択アイテムの表示
					// A joint name is preferred over a valve name. Its PopularName is labelled 通称
					// for joints and 略号 for valves, and the panel collapses when no line of text
					// results.
					bool isPolyName = false;
					ExchangeNameSetting eName = Arg.ExchangeNameSettings.GetJointExchangeName(bfSelPartsID);
					if (eName != null)
					{
						isPolyName = true;
					}else {
						eName = Arg.ExchangeNameSettings.GetValveExchangeName(bfSelPartsID);
					}
					if (eName != null)
					{
						string text = "";
						
                        if( isPolyName && !string.IsNullOrEmpty(eName.PopularName) )
						{
							text += "通称 ： " + eName.PopularName + "\n";
						}
						if (! string.IsNullOrEmpty(eName.Name))
						{
							text += "名称 ： " + eName.Name + "\n";
						}
						if (!isPolyName && !string.IsNullOrEmpty(eName.PopularName))
						{
							text += "略号 ： " + eName.PopularName + "\n";
						}
						if (!string.IsNullOrEmpty(eName.PartsName))
						{
							text += "品番 ： " + eName.PartsName + "\n";
						}
						if (!string.IsNullOrEmpty(text))
						{
							labelPolyName.Text = text;
							splitContainerPolyName.Panel2Collapsed = false;
						}else {
							splitContainerPolyName.Panel2Collapsed = true;
						}
					}else {
						splitContainerPolyName.Panel2Collapsed = true;
					}
					#endregion
					
					#region バックアップから部材変形があったら変形情報を授かる
					// Outside edit mode a saved rotation for the part is applied. Arg.RotateMatrix
					// is left unchanged when nothing is loaded.
					if (! Arg.IsEdit)
					{
						DM.Matrix matrix = new DM.Matrix();
						if (LoadRotateMatrix(partsItem.PartsID, ref matrix))
						{
							Arg.RotateMatrix = matrix;
						}
					}
					#endregion
					
					preview = true;
				}
			}
			
			// Every path that reaches here clears the flag before the preview and grid refresh
			// run; the reload path clears it itself before returning early.
			Arg.DataChangeing = false;
			
			//選択された部材が前回と同じか
			if (preview)
			{
				DrawPreviewImage();
			}
			
			// These two calls run on every call, including when the selection did not change.
			dataGridViewProperty_SelectionChanged(null, null);
			UpdateParameterForeColor();
		}
		
		
		private void PartsItemSelectedChanged()
		{
			PartsItemSelectedChanged(false, false);
		}
		#endregion
		#region 寸法変更ボタンチェック状態でのForeColor変更
		/// <summary>
		/// While change-size is checked outside edit mode, the Data column turns read-only coloured
		/// and reset is disabled. Because both branches set buttonItemDataReset.Enabled, this
		/// replaces the value set in PartsItemSelectedChanged.
		/// </summary>
		private void UpdateParameterForeColor()
		{
			Color col = new Color();
			if (ShowChangeSize && checkBoxChangeSize.Checked && !Arg.IsEdit)
			{
				col = DA.SystemColors.ReadOnlyProperty;
				buttonItemDataReset.Enabled = false;
			}else {
				col = DefaultForeColor;
				buttonItemDataReset.Enabled = true;
			}
			dataGridViewParam.Columns[(int)ParamDataColumn.Data].DefaultCellStyle.ForeColor = col;
			// Changing a column's default style does not repaint existing cells, hence the
			// explicit Invalidate.
			dataGridViewParam.Invalidate();
			
			GC.KeepAlive(this);
		}
		#endregion
		
		#region 部材No,サブNo，ステムNoを表示、非表示
		/// <summary>
		/// 部材番号、ステム番号のコントロールを表示非表示
		/// </summary>
		/// <param name="show">表示非表示</param>
		private void ShowPartsCodeControl(bool show)
		{
			// When shown, the stem label moves below the sub-code box; when hidden, it moves to
			// the top of the code box. The grid top then follows the label and its height is
			// adjusted so its bottom edge stays put. For example, a bottom of 300 with the top
			// moving down 20 gives a bottom of 320, and Height += -20 restores 300.
			textBoxPartsCode.Visible = show;
			textBoxPartsSubCode.Visible = show;
			
			if (show)
			{
				int dgpBottom = dataGridViewProperty.Bottom;

				int ctspBottom = textBoxPartsSubCode.Margin.Bottom + textBoxPartsSubCode.Bottom +
					labelStem.Margin.Top;
				
				labelStem.Top = ctspBottom;
				labelStemTitle.Top = labelStem.Top;
				
				int dgpTop = labelStem.Margin.Bottom + labelStem.Bottom +
					dataGridViewProperty.Margin.Top;
				
				dataGridViewProperty.Top = dgpTop;
				
				int top = dgpBottom - dataGridViewProperty.Bottom;
				
				dataGridViewProperty.Height += top;
			}
			else
			{
				int dgpBottom = dataGridViewProperty.Bottom;
				
				labelStem.Top = textBoxPartsCode.Top;
				labelStemTitle.Top = labelStem.Top;
				
				int dgpTop = labelStem.Bottom + labelStem.Margin.Bottom +
					dataGridViewProperty.Margin.Top;
				
				dataGridViewProperty.Top = dgpTop;
				
				int top = dgpBottom - dataGridViewProperty.Bottom;
				
				dataGridViewProperty.Height += top;
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 照明器具計算用タブの表示更新
		/// <summary>
		/// The key stays "Etc" unless the Other tab is present and a valid AggregateInfosGroup is
		/// selected. The light-data tab is present only when the key is "Luminaire".
		/// </summary>
		private void UpdateLightDataTabVisible()
		{
			string key = "Etc";
			if (tabControlView.TabPages.Contains(tabPageOther))
			{
				var index = comboBoxGroupType.SelectedIndex;
				if (index >= 0 && index < comboBoxGroupType.Items.Count)
				{
					var gr = comboBoxGroupType.Items[index] as AggregateInfosGroup;
					if (gr != null)
					{
						key = gr.Key;
					}
				}
			}
			bool isLightData = key == "Luminaire";
			
			if (isLightData)
			{
				if (!tabControlView.TabPages.Contains(tabPageLightData))
				{
					tabControlView.TabPages.Add(tabPageLightData);
				}
			}else {
				if (tabControlView.TabPages.Contains(tabPageLightData))
				{
					tabControlView.TabPages.Remove(tabPageLightData);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		// 非常灯設定取得関数
		private EmergencyLightingItemList GetEmergencyLightingDiffData(DE.Facility.FacilityEntity fEntity, SpotPartsCommandArg arg)
		{
			// With no entity, nothing is read and null is returned.
			if (fEntity == null)
			{
				return null;
			}
			EmergencyLightingItemList diffData = new EmergencyLightingItemList();
			bool find = false;

			// Illuminationのキー取得
			const string IlluminanceKey = "Lp_EmergencyLighting.Illuminance";
			// Only a positive parseable illuminance is kept and marks the result as found.
			// Previous values come from the arg parameter, while file type and light data come
			// from Arg.
			string illuminance = fEntity.GetPropertyValue(IlluminanceKey, "");
			if (arg != null)
				illuminance = arg.GetPreviousValue(PreviousItemID, IlluminanceKey, illuminance);

			float il;
			if (float.TryParse(illuminance, out il) && il > 0)
			{
				diffData.Illuminance = il;
				find = true;
			}

			const string CountKey = "Lp_EmergencyLighting.Count";
			// A missing count property reads as "-2", which means the count is decided by the
			// light distribution file rather than stored items.
			string strCount = fEntity.GetPropertyValue(CountKey, "-2");
			if (arg != null)
				strCount = arg.GetPreviousValue(PreviousItemID, CountKey, strCount);
			int count = 0;
			if ((strCount != null) && int.TryParse(strCount, out count))
			{
				int i;
				if (count == -2)
				{
					// User and mark sheets read the shared planner path; other types use the
					// common one. The lookup uses the entity's Lp_Key, not a previous value.
					string luminous = DA.Directories.Parts.CommonLuminousPlanner;
					var DlgFileType = Arg.DlgFileType;
					if (DlgFileType == DD.PartsSheetFileTypes.UserSheet || DlgFileType == DD.PartsSheetFileTypes.MarkSheet)
					{
						luminous = DA.SharingSettings.FullPathLuminousPlanner;
					}
					LightDistributionData lightData = Arg.LoadLightDatas.GetLightDistributionDataFromFile(DA.Directories.Parts.ProgramLuminousPlannerStandard, luminous, fEntity.GetPropertyValue("Lp_Key", null), Arg.SelectedLanguage);
					// The returned list carries at most the illuminance, never stored items. When
					// the file does not mark emergency lighting, null is returned and any
					// illuminance is dropped.
					if ((lightData != null) && lightData.EmergencyLighting)
					{
						count = 0;
						GC.KeepAlive(this);
						return diffData;
					}
					else
					{
						GC.KeepAlive(this);
						return null;
					}
				}
				// Any other negative count yields null.
				if (count < 0)
				{
					GC.KeepAlive(this);
					return null;
				}
				// Items are read from Lp_EmergencyLighting0 up to count-1. A count of 3 reads
				// suffixes 0, 1 and 2, and values that EmergencyLightingItem.Parse rejects are
				// skipped.
				for (i = 0; i < count; ++i)
				{
					int ii = i;
					string key = "Lp_EmergencyLighting" + ii.ToString();
					string value = fEntity.GetPropertyValue(key, "");
					if (arg != null)
						value = arg.GetPreviousValue(PreviousItemID, key, value);
					EmergencyLightingItem t = EmergencyLightingItem.Parse(value);
					if (t != null)
						diffData.Add(t);
				}
				GC.KeepAlive(this);
				return diffData;
			}
			// Reached when the count string is null or not an integer. The list is returned only
			// if a positive illuminance was found.
			GC.KeepAlive(this);
			if (find)
				return diffData;
			return null;
		}
	}
}
