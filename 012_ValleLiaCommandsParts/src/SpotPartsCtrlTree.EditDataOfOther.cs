/*
 * Merges one more selected facility entity into an edit panel that may already show other
 * entities, blanking every control whose value differs from this entity's. Each field is checked
 * only while its key is absent from Arg.EditCheckDataKeys; once a difference is found the control
 * is cleared and the key added, so later calls leave that field alone. Repeating the call for each
 * entity therefore leaves shown only the values they all share. Several fields also record
 * previous-value entries through Arg.SetPreviousValue under this.PreviousItemID. Symbol ratios per
 * view scale go into the fields symbolRatioByViewScale and symbolRatioByViewScaleH: a null field
 * is filled from the entity, otherwise SetEditDataOfOther_MergeSymbolRatioByViewScale compares
 * each ratio and sets differing ones to -1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Shading;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	///１．汎用製品図作成コントロールクラス
	/// </summary>
	public partial class SpotPartsCtrlTree : SpotPartsControl, IMoveFocusByEnterKey
	{
		//操作
		private void SetEditDataOfOther(FacilityEntity fEntity)
		{
			// Holds the key checked by each step of the electric section; it is overwritten before
			// every step.
			string dataGridCurrentRowPropertyKey = "";


			//--非集約--
			if ( !Arg.EditCheckDataKeys.Contains( "NonAggregate" ) )
			{
				// Both flags are turned into 0 or 1 before comparing, so any mismatch means this
				// entity and the panel disagree about aggregation.
				if ( (byte)( radioButtonNonAggregate.Checked ? 1 : 0 ) != ( (byte)( fEntity.NonAggregate ? 1 : 0 ) ) )
				{
					// Clearing both radio buttons leaves neither option selected, which is how the
					// mixed state is shown.
					radioButtonNonAggregate.Checked = false;	//Value変更イベント防止のため、確実に表示を反映してから
					radioButtonAggregate.Checked = false;
					
					string comboBoxGroupType_Text = "";
					string key = "NonAggregate";
					// The previous value for this key is stored as an empty string.
					Arg.SetPreviousValue( this.PreviousItemID, key, comboBoxGroupType_Text );
					Arg.EditCheckDataKeys.Add( "NonAggregate" );
				}
			}

			//--集約グループ--
			string comboBoxGroupType_Text2 = "その他";

			// Looks up the display name of the entity's group key among the combo items, skipping
			// items that are not AggregateInfosGroup. With no match the expected text stays "その他",
			// so the combo counts as matching only if it shows that text.
			for ( int i = 0; i < comboBoxGroupType.Items.Count; i++ )
			{
				AggregateInfosGroup agi = comboBoxGroupType.Items[ i ] as AggregateInfosGroup;
				if ( agi != null )
				{
					if ( agi.Key == fEntity.AggregateGroupKey )
					{
						comboBoxGroupType_Text2 = agi.Name;
						break;
					}
				}
			}

			// The combo text is compared with the name found above, not with the entity's key.
			if ( !Arg.EditCheckDataKeys.Contains( "AggregateGroupKey" ) )
			{
				if ( comboBoxGroupType.Text != comboBoxGroupType_Text2 )
				{
					comboBoxGroupType.Text = "";
					
					string key = "AggregateGroupKey";
					string val = "";
					Arg.SetPreviousValue( this.PreviousItemID, key, val );

					Arg.EditCheckDataKeys.Add( "AggregateGroupKey" );
				}
			}

			// The three group levels are compared as plain text against the entity's strings; a
			// mismatch blanks the combo and stores an empty previous value.
			if ( !Arg.EditCheckDataKeys.Contains( "AggregateGroup1" ) )
			{
				if ( comboBoxGroup1.Text != fEntity.AggregateGroup1 )
				{
					comboBoxGroup1.Text = "";
					
					string key = "AggregateGroup1";
					string val = "";
					Arg.SetPreviousValue( this.PreviousItemID, key, val );

					Arg.EditCheckDataKeys.Add( "AggregateGroup1" );
				}
			}

			if ( !Arg.EditCheckDataKeys.Contains( "AggregateGroup2" ) )
			{
				if ( comboBoxGroup2.Text != fEntity.AggregateGroup2 )
				{
					comboBoxGroup2.Text = "";
					
					string key = "AggregateGroup2";
					string val = "";
					Arg.SetPreviousValue( this.PreviousItemID, key, val );

					Arg.EditCheckDataKeys.Add( "AggregateGroup2" );
				}
			}

			if ( !Arg.EditCheckDataKeys.Contains( "AggregateGroup3" ) )
			{
				if ( comboBoxGroup3.Text != fEntity.AggregateGroup3 )
				{
					comboBoxGroup3.Text = "";
					
					string key = "AggregateGroup3";
					string val = "";
					Arg.SetPreviousValue( this.PreviousItemID, key, val );

					Arg.EditCheckDataKeys.Add( "AggregateGroup3" );
				}
			}

			//--部品情報--
			if ( !Arg.EditCheckDataKeys.Contains( "名称" ) )
			{
				// Unlike the group fields, the parts text boxes record no previous value on a
				// mismatch; they are only blanked and marked.
				if ( this.textBoxPartsName.Text != fEntity.GetAggregateMachineName( true ) )
				{
					this.textBoxPartsName.Text = "";
					Arg.EditCheckDataKeys.Add( "名称" );
				}
			}

			if ( !Arg.EditCheckDataKeys.Contains( "型番" ) )
			{
				if ( this.textBoxPartsNo.Text != fEntity.GetAggregateModelNumber( true ) )
				{
					this.textBoxPartsNo.Text = "";
					Arg.EditCheckDataKeys.Add( "型番" );
				}
			}

			if ( !Arg.EditCheckDataKeys.Contains( "PartsCode" ) )
			{
				if ( this.textBoxPartsCode.Text != fEntity.GetPartsCode( true ) )
				{
					this.textBoxPartsCode.Text = "";
					Arg.EditCheckDataKeys.Add( "PartsCode" );
				}
			}

			if ( !Arg.EditCheckDataKeys.Contains( "PartsSubCode" ) )
			{
				if ( this.textBoxPartsSubCode.Text != fEntity.GetPartsSubCode( true ) )
				{
					this.textBoxPartsSubCode.Text = "";
					Arg.EditCheckDataKeys.Add( "PartsSubCode" );
				}
			}

			// The stem label is compared with the property value, or with the category name looked
			// up in StemTable by the entity's stem code when that value is null or empty.
			if ( !Arg.EditCheckDataKeys.Contains( "PartsStemCode" ) )
			{
				string labelStemName = fEntity.GetPropertyValue( "PartsStemCode", true );

				if ( string.IsNullOrEmpty( labelStemName ) )
				{
					labelStemName = Application.StemTable.GetLastCategoryNameWithCode( fEntity.GetStemCodeNoDivide() );
				}

				if ( this.labelStem.Text != labelStemName )
				{
					this.labelStem.Text = "";
					Arg.EditCheckDataKeys.Add( "PartsStemCode" );
				}
			}

			//--付加情報(段構造)--
			for ( int i = 0; i < dataGridViewChain.RowCount; i++ )
			{
				// Column 0 of each chain row holds the info code and column 2 its value.
				string infoCode = dataGridViewChain.Rows[ i ].Cells[ 0 ].Value as string;

				if ( !Arg.EditCheckDataKeys.Contains( infoCode ) )
				{
					string val = "";
					fEntity.GetParameter( infoCode, ref val );

					// On a mismatch val is blanked before being written back, so the cell ends up
					// either with the same value or empty. The key is added only on a mismatch, so
					// an equal cell is checked again for the next entity.
					if ( ( dataGridViewChain.Rows[ i ].Cells[ 2 ].Value as string ) != val )
					{
						val = "";
						Arg.EditCheckDataKeys.Add( infoCode );
					}

					dataGridViewChain.Rows[ i ].Cells[ 2 ].Value = val;
				}
			}

			//--付加情報--
			StringCollection properityKeys = fEntity.GetPropertyKeys( true );
			// The same key collection is used again below to find grid rows this entity lacks, so
			// it must not change between the two loops.
			foreach ( string propertyKey in properityKeys )
			{
				// These keys are handled by their own controls above or are not shown in the
				// property grid, so they are skipped here.
				switch ( propertyKey )
				{
					case "名称":
					case "型番":
					case "PartsCode":
					case "PartsSubCode":
					case "大分類":
					case "中分類":
					case "小分類":
						{
							//存在する情報、又ははデータグリドビューで表示しない
						}
						break;
					default:
						{
							if ( Arg.EditCheckDataKeys.Contains( propertyKey ) )
							{
								//変更チェック済みならデータグリドビューの表示変更しない
								continue;
							}

							// A null grid value together with a non-null entity value is treated
							// as a property the grid has no row for yet.
							string propertyValueDataGrid = GetDataGridPropertyValue( propertyKey );
							string propertyValue = fEntity.GetPropertyValue( propertyKey , true );
							
							if ( propertyValueDataGrid == null && propertyValue != null )
							{
								string units = fEntity.GetPropertyUnit( propertyKey );		//単位文字列
								string stemInfoCode = fEntity.GetPropertyStemInfoCode( propertyKey , true );		// 段構造
								string stemInfoName = Application.StemTable.GetInfoName( stemInfoCode );

								string nameWithUnits = propertyKey;		//単位付き名称
								if ( !string.IsNullOrEmpty( units ) )
								{
									nameWithUnits = propertyKey + "[" + units + "]";
								}

								// Only table-type properties get a new row. Columns are key,
								// units, name with units, an empty value, stem info code and stem
								// info name.
								if ( fEntity.GetPropertyType( propertyKey , true ) == PartsDataTypes.Table )
								{
									//テーブル情報を持つ場合だけここに来る
									int rowIndex = dataGridViewProperty.Rows.Add( propertyKey , units , nameWithUnits ,
																				  "" , stemInfoCode , stemInfoName );

									// The grey value cell marks the row as holding no shared
									// value.
									dataGridViewProperty[ 2 , rowIndex ].Style.ForeColor = Color.Gray;	//編集不可にする

									//ヒントの削除
									Arg.SetPreviousValue( this.PreviousItemID , "Pro.Hide." + propertyKey , "" );
									// The hide hint and the value hint are cleared, and the
									// edit-difference flag is set to "True" for this key.
									Arg.SetPreviousValue( this.PreviousItemID , "Pro.EditDiff." + propertyKey , "True" );
									Arg.SetPreviousValue( this.PreviousItemID , "Pro." + propertyKey , "" );

									Arg.EditCheckDataKeys.Add( propertyKey );
									// Appends the key to an indexed list of added keys. For
									// example, with "Pro.Add.Count" at 2 the key is stored under
									// "Pro.Add.Key.2" and the count becomes 3; a missing count
									// reads as 0.
									int count = Arg.GetPreviousValue( this.PreviousItemID , "Pro.Add.Count" , 0 );
									Arg.SetPreviousValue( this.PreviousItemID , "Pro.Add.Key." + count , propertyKey );
									Arg.SetPreviousValue( this.PreviousItemID , "Pro.Add.Count" , count + 1 );
								}
							}
							else if ( propertyValueDataGrid != propertyValue )
							{
								// An existing row whose value differs is blanked, its value hint
								// is cleared, and the key is marked so later entities leave it
								// empty.
								SetDataGridPropertyValue( propertyKey, "" );
								Arg.SetPreviousValue(this.PreviousItemID, "Pro." + propertyKey,"");
								Arg.EditCheckDataKeys.Add( propertyKey );
							}
						}
						break;
				}
			}

			// The electric fields are compared only when the entity enables them and has a parts
			// item.
			if ( fEntity.EnabledPropertyElectricAttribute )
			{
				if ( fEntity.GetPartsItem() != null )
				{
					//--電気属性--
					dataGridCurrentRowPropertyKey = "電気_配線余長";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						// Numeric fields are compared as doubles, using StringConvert on the
						// entity's string and the control's property on the other side.
						if ( this.ElExtraLength != StringConvert.ToDouble( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							this.valueBoxElExtraLength.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_配線余長" );
						}
					}

					dataGridCurrentRowPropertyKey = "UseElLoadCapacityW";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						// When the use flag differs, the combo and its backing field are set to -1
						// (no selection) and the kW value box is cleared. The kW key is also
						// marked, so the kW check that follows is skipped; that check must stay
						// after this step.
						if ( this.UseElLoadCapacityW != StringConvert.ToBoolean( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							flatComboBoxUseElLoadCapacityW.Selected = -1;
							flatComboBoxUseElLoadCapacityW_Selected = -1;
							Arg.EditCheckDataKeys.Add( "UseElLoadCapacityW" );
							this.valueBoxElLoadCapacityKW.Value = "";

							if( !Arg.EditCheckDataKeys.Contains( "電気_負荷容量[kW]" ) )
							{
								Arg.EditCheckDataKeys.Add( "電気_負荷容量[kW]" );
							}
						}
					}

					dataGridCurrentRowPropertyKey = "電気_負荷容量[kW]";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElLoadCapacityKW != StringConvert.ToDouble( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							this.valueBoxElLoadCapacityKW.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_負荷容量[kW]" );
						}
					}

					dataGridCurrentRowPropertyKey = "UseElLoadCapacityKVA";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						// Same handling as the kW flag, here tying the KVA flag to the VA value
						// box and its key.
						if ( this.UseElLoadCapacityKVA != StringConvert.ToBoolean( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							flatComboBoxUseElLoadCapacityKVA.Selected = -1;
							flatComboBoxUseElLoadCapacityKVA_Selected = -1;
							Arg.EditCheckDataKeys.Add( "UseElLoadCapacityKVA" );
							this.valueBoxElLoadCapacityVA.Value = "";

							if( !Arg.EditCheckDataKeys.Contains( "電気_負荷容量[VA]" ) )
							{
								Arg.EditCheckDataKeys.Add( "電気_負荷容量[VA]" );
							}
						}
					}

					dataGridCurrentRowPropertyKey = "電気_負荷容量[VA]";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElLoadCapacityVA != StringConvert.ToDouble( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							valueBoxElLoadCapacityVA.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_負荷容量[VA]" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_相";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						// Phase, construction section and start method are compared as plain
						// strings, with no conversion.
						if ( this.ElPhase != fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) )
						{
							this.valueBoxElPhase.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_相" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_電圧[V]";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElVoltage != StringConvert.ToDouble( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							this.valueBoxElVoltage.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_電圧[V]" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_運転時の定格電流[A]";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElOpeRatedCurrent != StringConvert.ToDouble( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							this.valueBoxElOpeRatedCurrent.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_運転時の定格電流[A]" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_運転時の最大電流[A]";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElOpeMaxCurrent != StringConvert.ToDouble( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							this.valueBoxElOpeMaxCurrent.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_運転時の最大電流[A]" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_始動方式_工事区分";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElConstructionSection != fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) )
						{
							this.valueBoxElConstructionSection.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_始動方式_工事区分" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_始動方式";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.ElStartMethod != fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) )
						{
							this.valueBoxElStartMethod.Value = "";
							Arg.EditCheckDataKeys.Add( "電気_始動方式" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_移動方法";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.IsMoveWithElWire != StringConvert.ToBoolean( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{

							// The indeterminate check state shows that the selected entities
							// disagree on this flag.
							checkBoxMoveWithWire.CheckState = CheckState.Indeterminate;
							Arg.EditCheckDataKeys.Add( "電気_移動方法" );
						}
					}

					dataGridCurrentRowPropertyKey = "電気_自動オフセット";
					if ( !Arg.EditCheckDataKeys.Contains( dataGridCurrentRowPropertyKey ) )
					{
						if ( this.IsElWireAutoOffset != StringConvert.ToBoolean( fEntity.GetPropertyValue( dataGridCurrentRowPropertyKey ) ) )
						{
							this.checkBoxIsAutoOffsetForElectricWire.CheckState = CheckState.Indeterminate;
							Arg.EditCheckDataKeys.Add( "電気_自動オフセット" );
						}
					}
				}
			}

			// Lighting fields are merged by SetEditDataLightPanel only for entities in the
			// "Luminaire" group.
			if ( fEntity.AggregateGroupKey == "Luminaire" )
			{
				//--照明--
				SetEditDataLightPanel( this.Arg , lightPanel , fEntity );
			}

			//--情報の削除確認--
			for ( int i = 0; i < dataGridViewProperty.RowCount; i++ )
			{
				// This loop runs after the addition loop, so rows just added for this entity are
				// kept; only rows whose key this entity lacks are emptied.
				string key = ( dataGridViewProperty.Rows[ i ].Cells[ 0 ].Value as string );

				if ( !properityKeys.Contains( key ) )
				{
					//※プロパティを削除する問い合わせは行わない
					dataGridViewProperty.Rows[ i ].Cells[ 3 ].Value = "";
					// Columns 3 to 5 (value, stem info code and stem info name) are emptied, while
					// the key, units and display name stay.
					dataGridViewProperty.Rows[ i ].Cells[ 4 ].Value = "";
					dataGridViewProperty.Rows[ i ].Cells[ 5 ].Value = "";
					dataGridViewProperty[ 2 , i ].Style.ForeColor = Color.Gray;	//編集不可にする

					//ヒントの削除
					Arg.SetPreviousValue( this.PreviousItemID , "Pro." + key , "" );
					Arg.SetPreviousValue( this.PreviousItemID , "Pro.EditDiff." + key , "True" );

					// This add is guarded because the row's key may already have been marked for
					// an earlier entity.
					if ( !Arg.EditCheckDataKeys.Contains( key ) )
					{
						Arg.EditCheckDataKeys.Add( key );
					}
				}
			}

			//---拡大縮尺毎の倍率(構成部品)----
			IUseSymbolRatioByViewScale entityUseSymbolRatioByViewScale = fEntity as IUseSymbolRatioByViewScale;
			// Only entities implementing IUseSymbolRatioByViewScale take part in the ratio merge.
			if ( entityUseSymbolRatioByViewScale != null )
			{
				// With no current viewport the view-scale factor stays 1; otherwise the entity's
				// scale for that viewport is used.
				Viewport vpf = Arg.Command.CurrentViewport;
				double map2dScale = 1;
				if ( vpf != null )
				{
					map2dScale = fEntity.get_SingleScale( vpf.ViewportID );
				}

				double singleScale = fEntity.SingleScale;

				// With separate axes, each ratio set is scaled by its axis scale times the view
				// and single scales. For example, map2dScale 2, SingleScale 1.5 and SingleScaleW
				// 0.5 give a W factor of 2 × 1.5 × 0.5 = 1.5.
				if ( fEntity.EnablePropertySingleSizeAxis )
				{
					// The entity's ratio set is cloned before Scale is called on it.
					SymbolRatioByViewScale symbolRatioByViewScaleW = entityUseSymbolRatioByViewScale.SymbolRatioByViewScaleW.Clone();
					double singleScaleW = fEntity.SingleScaleW;

					double scaleValue = map2dScale * singleScale;

					symbolRatioByViewScaleW.Scale( singleScaleW * scaleValue );

					// The W set is stored in the shared symbolRatioByViewScale field, the same
					// field the single-axis branch uses. The first entity fills it and later
					// entities are merged into it.
					if ( symbolRatioByViewScale == null )
					{
						symbolRatioByViewScale = symbolRatioByViewScaleW;
					}
					else
					{
						// With the key "W" the helper compares against symbolRatioByViewScale and
						// builds keys such as "SymbolRatioByViewScaleW.Ratio10".
						SetEditDataOfOther_MergeSymbolRatioByViewScale( "W" , symbolRatioByViewScaleW );
					}

					SymbolRatioByViewScale entitySymbolRatioByViewScaleH = entityUseSymbolRatioByViewScale.SymbolRatioByViewScaleH.Clone();
					double singleScaleH = fEntity.SingleScaleH;

					entitySymbolRatioByViewScaleH.Scale( singleScaleH * scaleValue );

					// The H set is held in its own field, so it is filled from the first entity
					// and merged with key "H" after that.
					if ( symbolRatioByViewScaleH == null )
					{
						symbolRatioByViewScaleH = entitySymbolRatioByViewScaleH;
					}
					else
					{
						SetEditDataOfOther_MergeSymbolRatioByViewScale( "H" , entitySymbolRatioByViewScaleH );
					}

				}
				else
				{
					// Without separate axes one ratio set is scaled by map2dScale × singleScale
					// and merged under an empty key part.
					SymbolRatioByViewScale entitySymbolRatioByViewScale = entityUseSymbolRatioByViewScale.SymbolRatioByViewScale.Clone();

					entitySymbolRatioByViewScale.Scale( map2dScale * singleScale );

					if ( symbolRatioByViewScale == null )
					{
						symbolRatioByViewScale = entitySymbolRatioByViewScale;
					}
					else
					{
						SetEditDataOfOther_MergeSymbolRatioByViewScale( "" , entitySymbolRatioByViewScale );
					}
				}
			}
		}

		/// <summary>
		/// Compares each ratio of an entity's scaled set with the panel's stored set and sets
		/// differing ratios to -1 as the mixed marker.
		/// </summary>
		private void SetEditDataOfOther_MergeSymbolRatioByViewScale( string scaleKey , SymbolRatioByViewScale entitySymbolRatioByViewScale )
		{
			SymbolRatioByViewScale symbolRatioByViewScale_c;

			// "H" selects the H field; any other key, "W" or "", selects symbolRatioByViewScale.
			if ( scaleKey == "H" )
			{
				symbolRatioByViewScale_c = symbolRatioByViewScaleH;
			}
			else
			{
				symbolRatioByViewScale_c = symbolRatioByViewScale;
			}

			// With no stored set there is nothing to compare, so the entity's ratios are ignored.
			if ( symbolRatioByViewScale_c != null )
			{
				string keyStr = "";

				// Each check key joins "SymbolRatioByViewScale", the scale key and the ratio name,
				// for example "SymbolRatioByViewScaleH.Ratio50". Once a ratio is set to -1 and its
				// key marked, later entities cannot overwrite it.
				keyStr = ".Ratio10";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio10 != entitySymbolRatioByViewScale.Ratio10 )
					{
						symbolRatioByViewScale_c.Ratio10 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio20";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio20 != entitySymbolRatioByViewScale.Ratio20 )
					{
						symbolRatioByViewScale_c.Ratio20 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio30";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio30 != entitySymbolRatioByViewScale.Ratio30 )
					{
						symbolRatioByViewScale_c.Ratio30 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio50";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio50 != entitySymbolRatioByViewScale.Ratio50 )
					{
						symbolRatioByViewScale_c.Ratio50 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio100";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio100 != entitySymbolRatioByViewScale.Ratio100 )
					{
						symbolRatioByViewScale_c.Ratio100 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio200";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio200 != entitySymbolRatioByViewScale.Ratio200 )
					{
						symbolRatioByViewScale_c.Ratio200 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio300";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio300 != entitySymbolRatioByViewScale.Ratio300 )
					{
						symbolRatioByViewScale_c.Ratio300 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio400";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio400 != entitySymbolRatioByViewScale.Ratio400 )
					{
						symbolRatioByViewScale_c.Ratio400 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio500";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio500 != entitySymbolRatioByViewScale.Ratio500 )
					{
						symbolRatioByViewScale_c.Ratio500 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".Ratio600";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					if ( symbolRatioByViewScale_c.Ratio600 != entitySymbolRatioByViewScale.Ratio600 )
					{
						symbolRatioByViewScale_c.Ratio600 = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				keyStr = ".RatioOther";
				if ( !Arg.EditCheckDataKeys.Contains( "SymbolRatioByViewScale" + scaleKey + keyStr ) )
				{
					// RatioOther goes through the same check as the fixed ratios above.
					if ( symbolRatioByViewScale_c.RatioOther != entitySymbolRatioByViewScale.RatioOther )
					{
						symbolRatioByViewScale_c.RatioOther = -1;
						Arg.EditCheckDataKeys.Add( "SymbolRatioByViewScale" + scaleKey + keyStr );
					}
				}

				// GC.KeepAlive keeps this control reachable by the garbage collector up to this
				// point in the method.
				GC.KeepAlive( this );
			}
		}
	}
}
