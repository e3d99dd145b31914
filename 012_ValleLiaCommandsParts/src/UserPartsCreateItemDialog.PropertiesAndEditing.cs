/*
 * Part of a dialog for creating a user parts item. Its properties wrap the electrical-tab controls
 * as typed values and convert load capacity between the displayed unit and kW or VA. A
 * three-column property grid holds title, value and stem info, with the stem code in column 2's
 * Tag. Add, edit and delete keep arg.StemLinkProperties in step with the grid and push linked
 * values into the electrical tab through UpdateElTab; UpdatePropertyTab carries values the other
 * way. Other helpers recompute chained-item single lengths when paper mode changes, read
 * emergency-lighting data from properties and edit chained items in a sub-dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public partial class UserPartsCreateItemDialog :  Form, IMoveFocusByEnterKey
	{
		public double ElExtraLength
		{
			get
			{
				double valueDouble = this.valueBoxElExtraLength.ValueDouble;
				// GC.KeepAlive only keeps this form reachable up to this call; the value has
				// already been read, and the many calls like it below behave the same way.
				GC.KeepAlive( this );
				return valueDouble;
			}
			set
			{
				this.valueBoxElExtraLength.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// Combo index 0 means the kW box is shown in watts, and any other index means kW. The
		/// setter maps true to 0 and false to 1 and also stores that index in
		/// flatComboBoxUseElLoadCapacityW_Selected.
		/// </summary>
		public bool UseElLoadCapacityW
		{
			get
			{
				bool isWatts = this.flatComboBoxUseElLoadCapacityW.Selected == 0;
				GC.KeepAlive( this );
				return isWatts;
			}
			set
			{
				int value2;
				if( value )
				{
					value2 = 0;
				}
				else
				{
					value2 = 1;
				}
				int selectedIndex = value2;
				this.flatComboBoxUseElLoadCapacityW.Selected = selectedIndex;
				this.flatComboBoxUseElLoadCapacityW_Selected = selectedIndex;
			}
		}

		/// <summary>
		/// The getter always returns kW. It clamps a zero or negative box value to 0 and divides by
		/// 1000 when watts are shown, so 1500 with W selected gives 1.5. The setter takes kW and
		/// multiplies by 1000 in watt mode without clamping. Both read the current combo selection,
		/// so set UseElLoadCapacityW before this value.
		/// </summary>
		public double ElLoadCapacityKW
		{
			get
			{
				double capacity = this.valueBoxElLoadCapacityKW.ValueDouble;
				if( capacity <= 0.0 )
				{
					capacity = 0.0;
				}
				if( this.UseElLoadCapacityW )
				{
					capacity /= 1000.0;
				}
				return capacity;
			}
			set
			{
				if( this.UseElLoadCapacityW )
				{
					value *= 1000.0;
				}
				this.valueBoxElLoadCapacityKW.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// This combo uses the opposite mapping from the watt combo: index 1 means kVA, so true
		/// selects 1 and false selects 0. The index is mirrored into
		/// flatComboBoxUseElLoadCapacityKVA_Selected.
		/// </summary>
		public bool UseElLoadCapacityKVA
		{
			get
			{
				bool isKVA = this.flatComboBoxUseElLoadCapacityKVA.Selected == 1;
				GC.KeepAlive( this );
				return isKVA;
			}
			set
			{
				int value2;
				if( value )
				{
					value2 = 1;
				}
				else
				{
					value2 = 0;
				}
				int selectedIndex = value2;
				this.flatComboBoxUseElLoadCapacityKVA.Selected = selectedIndex;
				this.flatComboBoxUseElLoadCapacityKVA_Selected = selectedIndex;
			}
		}

		/// <summary>
		/// The getter always returns VA. It clamps a zero or negative box value to 0 and multiplies
		/// by 1000 when kVA is shown, so 2.5 with kVA gives 2500. The setter divides a VA value by
		/// 1000 in kVA mode, so the unit selection must be set first.
		/// </summary>
		public double ElLoadCapacityVA
		{
			get
			{
				double capacity = this.valueBoxElLoadCapacityVA.ValueDouble;
				if( capacity <= 0.0 )
				{
					capacity = 0.0;
				}
				if( this.UseElLoadCapacityKVA )
				{
					capacity *= 1000.0;
				}
				return capacity;
			}
			set
			{
				if( this.UseElLoadCapacityKVA )
				{
					value /= 1000.0;
				}
				this.valueBoxElLoadCapacityVA.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		public string ElPhase
		{
			get
			{
				string value = this.valueBoxElPhase.Value;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				this.valueBoxElPhase.Value = value;
				GC.KeepAlive( this );
			}
		}

		public double ElVoltage
		{
			get
			{
				double valueDouble = this.valueBoxElVoltage.ValueDouble;
				GC.KeepAlive( this );
				return valueDouble;
			}
			set
			{
				this.valueBoxElVoltage.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		public double ElOpeRatedCurrent
		{
			get
			{
				double valueDouble = this.valueBoxElOpeRatedCurrent.ValueDouble;
				GC.KeepAlive( this );
				return valueDouble;
			}
			set
			{
				this.valueBoxElOpeRatedCurrent.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		public double ElOpeMaxCurrent
		{
			get
			{
				double valueDouble = this.valueBoxElOpeMaxCurrent.ValueDouble;
				GC.KeepAlive( this );
				return valueDouble;
			}
			set
			{
				this.valueBoxElOpeMaxCurrent.ValueDouble = value;
				GC.KeepAlive( this );
			}
		}

		public string ElConstructionSection
		{
			get
			{
				string value = this.valueBoxElConstructionSection.Value;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				this.valueBoxElConstructionSection.Value = value;
				GC.KeepAlive( this );
			}
		}

		public string ElStartMethod
		{
			get
			{
				string value = this.valueBoxElStartMethod.Value;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				this.valueBoxElStartMethod.Value = value;
				GC.KeepAlive( this );
			}
		}

		public bool IsMoveWithElWire
		{
			get
			{
				bool @checked = this.checkBoxMoveWithWire.Checked;
				GC.KeepAlive( this );
				return @checked;
			}
			set
			{
				this.checkBoxMoveWithWire.Checked = value;
				GC.KeepAlive( this );
			}
		}

		public bool IsElWireAutoOffset
		{
			get
			{
				bool @checked = this.checkBoxIsAutoOffsetForElectricWire.Checked;
				GC.KeepAlive( this );
				return @checked;
			}
			set
			{
				this.checkBoxIsAutoOffsetForElectricWire.Checked = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// The getter returns the stored field, not anything read from the combo.
		/// </summary>
		public SymbolRatioByViewScale SymbolRatioByViewScale
		{
			get
			{
				return this.symbolRatioByViewScale;
			}
			set
			{
				// The combo index follows the new value: 0 when it is near the NewInstanceBySHASE
				// preset, 1 when it is near the NewInstanceByJECA preset, and 2 for any other
				// ratio. The SHASE preset is checked first, so a value near both presets gets
				// index 0.
				this.symbolRatioByViewScale = value;
				if( this.symbolRatioByViewScale.IsNear( SymbolRatioByViewScale.NewInstanceBySHASE() ) )
				{
					this.valueBoxRatioStandard.SelectedIndex = 0;
				}
				else if( this.symbolRatioByViewScale.IsNear( SymbolRatioByViewScale.NewInstanceByJECA() ) )
				{
					this.valueBoxRatioStandard.SelectedIndex = 1;
				}
				else
				{
					this.valueBoxRatioStandard.SelectedIndex = 2;
				}
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// Registers the dialog's entry controls for Enter-key focus movement. Names use group 0,
		/// the three group combo boxes use group 1, and the electrical value boxes use group 2.
		/// </summary>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
            list.Add(this.textBoxPartsName, 0);
            list.Add(this.textBoxItemName, 0);
            list.Add(this.comboBoxGroup1, 1);
            list.Add(this.comboBoxGroup2, 1);
            list.Add(this.comboBoxGroup3, 1);
            list.Add(this.valueBoxElExtraLength, 2);
            list.Add(this.valueBoxElLoadCapacityKW, 2);
            list.Add(this.valueBoxElLoadCapacityVA, 2);
            list.Add(this.valueBoxElPhase, 2);
            list.Add(this.valueBoxElVoltage, 2);
            list.Add(this.valueBoxElOpeRatedCurrent, 2);
            list.Add(this.valueBoxElOpeMaxCurrent, 2);
            list.Add(this.valueBoxElConstructionSection, 2);
            list.Add(this.valueBoxElStartMethod, 2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Collects column-0 titles from every grid row in first-seen order and drops duplicates.
		/// The RowCount check keeps the do-while loop from reading row 0 of an empty grid, which
		/// returns an empty collection. A non-string cell yields null through the as cast, and null
		/// is added once.
		/// </summary>
		private StringCollection GetPropertyKeys()
		{
			int rowIndex = 0;
			StringCollection stringCollection = new StringCollection();
			if( 0 < this.dataGridViewProperty.RowCount )
			{
				do
				{
					string text = this.dataGridViewProperty[ 0, rowIndex ].Value as string;
					if( !stringCollection.Contains( text ) )
					{
						stringCollection.Add( text );
					}
					rowIndex++;
				} while( rowIndex < this.dataGridViewProperty.RowCount );
			}
			GC.KeepAlive( this );
			return stringCollection;
		}

		/// <summary>
		/// Delegates to editPartsItem. AddProperty and EditProperty hand this collection, together
		/// with GetPropertyKeys, to the property dialog.
		/// </summary>
		private StringCollection GetPropertyKeysSystem()
		{
			StringCollection systemPropertyKeys = this.editPartsItem.GetSystemPropertyKeys();
			GC.KeepAlive( this );
			return systemPropertyKeys;
		}

		/// <summary>
		/// An existing entry is left unchanged, even if its code differs. For this reason
		/// EditProperty removes the old title before it adds a link again.
		/// </summary>
		private void AddStemLinkProperties( string propertyName, StemLinkProperties.PropertyLinkStemCode stemCode )
		{
			if( !this.arg.StemLinkProperties.ContainsKey( propertyName ) )
			{
				this.arg.StemLinkProperties.Add( propertyName, stemCode );
			}
			GC.KeepAlive( this );
		}

		private void RemoveStemLinkProperties( string propertyName )
		{
			this.arg.StemLinkProperties.Remove( propertyName );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Copies a value from the electrical tab into every grid row linked to the stem code of
		/// propertyKey. arg.DataChangeing stays true while the grid cells are written and is reset
		/// to false afterwards.
		/// </summary>
		private void UpdatePropertyTab( string propertyKey, string value )
		{
			this.arg.DataChangeing = true;
			StemLinkProperties.PropertyLinkStemCode linkStemCode = StemLinkProperties.GetLinkStemCode( propertyKey );
			int rowIndex = 0;
			if( 0 < this.dataGridViewProperty.Rows.Count )
			{
				do
				{
					// A row qualifies only when its column-2 Tag and column-0 title are set, the
					// title is in StemLinkProperties with the same code, and the Tag itself parses
					// to that code.
					if( this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 2 ].Tag != null && this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 0 ].Value != null && this.arg.StemLinkProperties.ContainsKey( this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 0 ].Value.ToString() ) && this.arg.StemLinkProperties[ this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 0 ].Value.ToString() ] == linkStemCode )
					{
						string text = this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 2 ].Tag.ToString();
						if( linkStemCode == StemLinkProperties.Parse( text ) )
						{
							// The last '@'-separated segment of the Tag is the SI prefix code. A
							// Tag with no '@' splits into one element, so the whole Tag is used.
							// The value is scaled for that prefix before it is written to column
							// 1.
							string[] array = text.Split(new char[]{ '@' });
							string SIPrefixCode = array[ array.Length - 1 ];
							this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 1 ].Value = StemLinkProperties.GetMultipliedValue( value, StemLinkProperties.GetSIPrefix( SIPrefixCode ) );
						}
					}
					rowIndex++;
				} while( rowIndex < this.dataGridViewProperty.Rows.Count );
			}
			this.arg.DataChangeing = false;
		}

		/// <summary>
		/// Writes one linked property value into the matching electrical field. When TryParse
		/// fails, numericValue becomes 0, and the text fields Phase and StartMethod still receive
		/// the raw string.
		/// </summary>
		private void UpdateElTab( StemLinkProperties.PropertyLinkStemCode stemCode, string value )
		{
			double numericValue = 0.0;
			double.TryParse( value, out numericValue );
			// The switch works on the enum's numeric value minus one, so code 1 maps to case 0 and
			// code 7 to case 6. Any other code changes nothing. No case writes
			// ElConstructionSection or ElExtraLength.
			switch( ( int )( stemCode - 1 ) )
			{
			case 0:
				// The parsed number is divided by 1000 before it reaches the kW setter, so "1500"
				// becomes 1.5 kW. The setter then rescales it to watts if that unit is shown.
				numericValue /= 1000.0;
				this.ElLoadCapacityKW = numericValue;
				break;
			case 1:
				this.ElLoadCapacityVA = numericValue;
				break;
			case 2:
				this.ElPhase = value;
				break;
			case 3:
				this.ElVoltage = numericValue;
				break;
			case 4:
				this.ElOpeRatedCurrent = numericValue;
				break;
			case 5:
				this.ElOpeMaxCurrent = numericValue;
				break;
			case 6:
				this.ElStartMethod = value;
				break;
			}
		}

		/// <summary>
		/// Returns true only when a paper-mode change overwrites chained-item single lengths that
		/// held other data. Without editPartsItem, or when the mode does not change, nothing is
		/// modified and the method returns false.
		/// </summary>
		private bool ResetSingleLength()
		{
			if( this.editPartsItem != null )
			{
				// The new mode is on only when the view type has the 64 flag and the paper-size
				// radio button is checked. If either condition fails, the mode is off.
				bool hasSingleView = ( ( Part.ViewMaskFlags )this.GetViewType() ).HasFlag( ( Part.ViewMaskFlags )64 );
				bool singlePaperModeImp = this.editPartsItem.SinglePaperModeImp;
				int singlePaperValue;
				if( hasSingleView && this.radioButtonPaperSize.Checked )
				{
					singlePaperValue = 1;
				}
				else
				{
					singlePaperValue = 0;
				}
				bool newSinglePaperMode = ( byte )singlePaperValue != 0;
				if( singlePaperModeImp != newSinglePaperMode )
				{
					// In the new mode, each chained item's SingleLength becomes either
					// Point.ComponentsOfVector(Vector) times SingleBaseScale, or 0 when the mode
					// is off. A component of 20 with a scale of 50 gives 1000.
					this.editPartsItem.SinglePaperMode = newSinglePaperMode;
					bool result = false;
					int itemIndex = 0;
					if( 0 < this.editPartsItem.ChainedItems.Count )
					{
						do
						{
							PartsChainedItem partsChainedItem = this.editPartsItem.ChainedItems[ itemIndex ];
							double singleBaseScale = this.editPartsItem.SingleBaseScale;
							double singleLength = partsChainedItem.Point.ComponentsOfVector( partsChainedItem.Vector ) * singleBaseScale;
							if( newSinglePaperMode )
							{
								// When switching on, any old length that was not near zero counts
								// as overwritten. When switching off, an old length that differs
								// from the computed one counts as overwritten.
								if( !Calc.IsNearZero( partsChainedItem.SingleLength ) )
								{
									result = true;
								}
								partsChainedItem.SingleLength = singleLength;
							}
							else
							{
								if( !Calc.IsNearValue( partsChainedItem.SingleLength, singleLength ) )
								{
									result = true;
								}
								partsChainedItem.SingleLength = 0.0;
							}
							itemIndex++;
						} while( itemIndex < this.editPartsItem.ChainedItems.Count );
					}
					GC.KeepAlive( this );
					return result;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the key from FullID, with "\UserSharing" appended in parts-sharing mode. It then
		/// resets the stored previous values under that key whose names start with
		/// "SymbolSubscript.".
		/// </summary>
		private void ResetPreviousSymbolSubscript()
		{
			string text = this.editPartsItem.FullID;
			if( Application.SharingSettings.SharingModeParts )
			{
				text += "\\UserSharing";
			}
			this.arg.ResetUserPartsPreviousValue( text, "SymbolSubscript." );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Returns false for a null item. Otherwise it reads the boolean property, with false as
		/// the default.
		/// </summary>
		private bool IsCheckedPlaneView( PartsItem partsItem, string key )
		{
			if( partsItem == null )
			{
				return false;
			}
			bool isChecked = partsItem.GetBooleanPropertyValue( key, false );
			GC.KeepAlive( this );
			return isChecked;
		}

		/// <summary>
		/// When the IFC4 class combo's selected item is IfcEntityData, its Value is replaced with
		/// the entity's IFC4 class text. The combo is then refreshed so the new text is drawn. The
		/// type label is updated in every case.
		/// </summary>
		private void UpdateIfc4EntityInformation()
		{
			IfcEntityData ifcEntityData = this.valueBoxEntityClass4.SelectedItem as IfcEntityData;
			if( ifcEntityData != null )
			{
				ifcEntityData.Value = this.editEntity.GetIfcEntityClassDisp( IfcSchemaVersionInfo.Versions.Ifc4 );
				this.valueBoxEntityClass4.Refresh();
			}
			this.labelEntityType4.Text = this.editEntity.GetIfcEntityTypeDisp( IfcSchemaVersionInfo.Versions.Ifc4 );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// The selected item must be an AggregateInfosGroup, otherwise the method returns false.
		/// The group name is looked up by the entity's bunrui key and the group key, then written
		/// to the parameter named by the "Aggregate.AggregateGroupKeyName" property info. The
		/// result is SetParameter's return value, or false when the name is empty or the info is
		/// missing.
		/// </summary>
		private bool UpdateDummyEntityAggregateGroup()
		{
			ComboBoxWithHeadline comboBoxWithHeadline = this.comboBoxGroupType;
			AggregateInfosGroup aggregateInfosGroup = this.comboBoxGroupType.Items[ comboBoxWithHeadline.SelectedIndex ] as AggregateInfosGroup;
			if( aggregateInfosGroup == null )
			{
				GC.KeepAlive( this );
				return false;
			}
			FacilityEntity facilityEntity = this.editEntity;
			AggregateInfosBunrui aggregateInfosBunrui = Application.AggregateInfos.get_Bunrui( facilityEntity.AggregateBunruiKey );
			string key = aggregateInfosGroup.Key;
			string key2 = aggregateInfosBunrui.Key;
			string groupName = Application.AggregateInfos.GetGroupName( key2, key );
			if( !string.IsNullOrEmpty( groupName ) )
			{
				string name = "Aggregate.AggregateGroupKeyName";
				PropertyInfo propertyInfo = Application.PropertyInfos.FindInfo( name );
				if( propertyInfo != null )
				{
					bool result = this.editEntity.SetParameter( propertyInfo.ParameterName, groupName );
					GC.KeepAlive( this );
					return result;
				}
			}
			GC.KeepAlive( this );
			return false;
		}

		/// <summary>
		/// Illuminance is set only when it parses to a positive number. A parseable count reads the
		/// items Lp_EmergencyLighting0 to N-1 and skips any that Parse rejects. A negative count
		/// returns null, and a count of 0 gives an empty list. When the count is missing or not an
		/// integer, the method falls back to a copy of the light panel's data, or returns null if
		/// the panel has none.
		/// </summary>
		private EmergencyLightingItemList GetEmergencyLightingDiffData( PartsItem partsItem )
		{
			EmergencyLightingItemList emergencyLightingItemList = new EmergencyLightingItemList();
			string key = "Lp_EmergencyLighting.Illuminance";
			float illuminance;
			if( float.TryParse( partsItem.GetPropertyValue( key, "" ), out illuminance ) && 0f < illuminance )
			{
				emergencyLightingItemList.Illuminance = illuminance;
			}
			string key2 = "Lp_EmergencyLighting.Count";
			string propertyValue = partsItem.GetPropertyValue( key2, "" );
			int itemCount = 0;
			if( !string.IsNullOrEmpty( propertyValue ) && int.TryParse( propertyValue, out itemCount ) )
			{
				if( itemCount < 0 )
				{
					return null;
				}
				int itemIndex = 0;
				if( 0 < itemCount )
				{
					do
					{
						int keyIndex = itemIndex;
						string key3 = "Lp_EmergencyLighting" + keyIndex.ToString();
						EmergencyLightingItem emergencyLightingItem = EmergencyLightingItem.Parse( partsItem.GetPropertyValue( key3, "" ) );
						if( emergencyLightingItem != null )
						{
							emergencyLightingItemList.Add( emergencyLightingItem );
						}
						itemIndex++;
					} while( itemIndex < itemCount );
				}
				GC.KeepAlive( this );
				return emergencyLightingItemList;
			}
			if( this.lightPanel.EmergencyLightingData == null )
			{
				GC.KeepAlive( this );
				return null;
			}
			emergencyLightingItemList.Copy( this.lightPanel.EmergencyLightingData );
			GC.KeepAlive( this );
			return emergencyLightingItemList;
		}

		/// <summary>
		/// Follows the same reading rules as the PartsItem overload. The one difference is that the
		/// fallback copies the panel's data without first checking it for null.
		/// </summary>
		private EmergencyLightingItemList GetEmergencyLightingDiffData( FacilityEntity fEntity )
		{
			EmergencyLightingItemList emergencyLightingItemList = new EmergencyLightingItemList();
			string key = "Lp_EmergencyLighting.Illuminance";
			float illuminance;
			if( float.TryParse( fEntity.GetPropertyValue( key, "" ), out illuminance ) && 0f < illuminance )
			{
				emergencyLightingItemList.Illuminance = illuminance;
			}
			string key2 = "Lp_EmergencyLighting.Count";
			string propertyValue = fEntity.GetPropertyValue( key2, "" );
			int itemCount = 0;
			if( !string.IsNullOrEmpty( propertyValue ) && int.TryParse( propertyValue, out itemCount ) )
			{
				if( itemCount < 0 )
				{
					return null;
				}
				int itemIndex = 0;
				if( 0 < itemCount )
				{
					do
					{
						int keyIndex = itemIndex;
						string key3 = "Lp_EmergencyLighting" + keyIndex.ToString();
						EmergencyLightingItem emergencyLightingItem = EmergencyLightingItem.Parse( fEntity.GetPropertyValue( key3, "" ) );
						if( emergencyLightingItem != null )
						{
							emergencyLightingItemList.Add( emergencyLightingItem );
						}
						itemIndex++;
					} while( itemIndex < itemCount );
				}
				GC.KeepAlive( this );
				return emergencyLightingItemList;
			}
			emergencyLightingItemList.Copy( this.lightPanel.EmergencyLightingData );
			GC.KeepAlive( this );
			return emergencyLightingItemList;
		}

		/// <summary>
		/// Opens the property dialog with stem link unchecked. On OK it appends a row holding the
		/// title, the value, and the stem code in the column-2 Tag with its display name as the
		/// cell value, then selects the new row's first cell.
		/// </summary>
		private void AddProperty()
		{
			UserPartsCreateItemPropertyDialog userPartsCreateItemPropertyDialog = new UserPartsCreateItemPropertyDialog();
			userPartsCreateItemPropertyDialog.PropertyKeys = this.GetPropertyKeys();
			userPartsCreateItemPropertyDialog.PropertyKeysSystem = this.GetPropertyKeysSystem();
			userPartsCreateItemPropertyDialog.PropertyStemLink = CheckState.Unchecked;
			if( ModalDialog.Show( ( Form )userPartsCreateItemPropertyDialog ) == DialogResult.OK )
			{
				int index = this.dataGridViewProperty.Rows.Add();
				this.dataGridViewProperty[ 0, index ].Value = userPartsCreateItemPropertyDialog.PropertyTitle;
				this.dataGridViewProperty[ 1, index ].Value = userPartsCreateItemPropertyDialog.PropertyValue;
				this.dataGridViewProperty[ 2, index ].Tag = userPartsCreateItemPropertyDialog.PropertyStemInfoCode;
				this.dataGridViewProperty[ 2, index ].Value = Application.StemTable.GetInfoName( userPartsCreateItemPropertyDialog.PropertyStemInfoCode );
				this.dataGridViewProperty[ 0, index ].Selected = true;
				if( userPartsCreateItemPropertyDialog.PropertyStemLink == CheckState.Checked )
				{
					// For a linked property, the title is mapped to its parsed code. The value is
					// normalized with the SI prefix taken from the code's last '@' segment, and
					// the raw value is used when normalization returns null. The result is then
					// pushed into the electrical tab.
					this.AddStemLinkProperties( userPartsCreateItemPropertyDialog.PropertyTitle, StemLinkProperties.Parse( userPartsCreateItemPropertyDialog.PropertyStemInfoCode ) );
					string[] array = userPartsCreateItemPropertyDialog.PropertyStemInfoCode.Split(new char[]{ '@' });
					string SIPrefixCode = array[ array.Length - 1 ];
					string text = StemLinkProperties.GetNormalizeValue( userPartsCreateItemPropertyDialog.PropertyValue, StemLinkProperties.GetSIPrefix( SIPrefixCode ) );
					if( text == null )
					{
						text = userPartsCreateItemPropertyDialog.PropertyValue;
					}
					this.UpdateElTab( StemLinkProperties.Parse( userPartsCreateItemPropertyDialog.PropertyStemInfoCode ), text );
				}
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Acts on the first selected row only, and returns when no row is selected.
		/// </summary>
		private void EditProperty()
		{
			if( 0 == this.dataGridViewProperty.SelectedRows.Count )
			{
				GC.KeepAlive( this );
				return;
			}
			string text = this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 0 ].Value as string;
			UserPartsCreateItemPropertyDialog userPartsCreateItemPropertyDialog = new UserPartsCreateItemPropertyDialog();
			userPartsCreateItemPropertyDialog.PropertyKeys = this.GetPropertyKeys();
			userPartsCreateItemPropertyDialog.PropertyKeysSystem = this.GetPropertyKeysSystem();
			userPartsCreateItemPropertyDialog.PropertyTitle = text;
			userPartsCreateItemPropertyDialog.PropertyValue = ( this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 1 ].Value as string );
			userPartsCreateItemPropertyDialog.PropertyStemInfoCode = ( this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 2 ].Tag as string );
			StemLinkProperties.PropertyLinkStemCode propertyLinkStemCode = StemLinkProperties.Parse( userPartsCreateItemPropertyDialog.PropertyStemInfoCode );
			// The link box is checked only when the title's stored code matches the code in the
			// row's Tag. A title with no entry leaves the box at the dialog's default state.
			if( this.arg.StemLinkProperties.ContainsKey( userPartsCreateItemPropertyDialog.PropertyTitle ) )
			{
				if( this.arg.StemLinkProperties[ userPartsCreateItemPropertyDialog.PropertyTitle ] == propertyLinkStemCode )
				{
					userPartsCreateItemPropertyDialog.PropertyStemLink = CheckState.Checked;
				}
				else
				{
					userPartsCreateItemPropertyDialog.PropertyStemLink = CheckState.Unchecked;
				}
			}
			if( ModalDialog.Show( ( Form )userPartsCreateItemPropertyDialog ) == DialogResult.OK )
			{
				this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 0 ].Value = userPartsCreateItemPropertyDialog.PropertyTitle;
				this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 1 ].Value = userPartsCreateItemPropertyDialog.PropertyValue;
				this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 2 ].Tag = userPartsCreateItemPropertyDialog.PropertyStemInfoCode;
				this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 2 ].Value = Application.StemTable.GetInfoName( userPartsCreateItemPropertyDialog.PropertyStemInfoCode );
				// The link is removed under the old title because the title may have been renamed
				// and AddStemLinkProperties never overwrites an entry. It is then re-added under
				// the new title only if the box is checked.
				this.RemoveStemLinkProperties( text );
				if( userPartsCreateItemPropertyDialog.PropertyStemLink == CheckState.Checked )
				{
					this.AddStemLinkProperties( userPartsCreateItemPropertyDialog.PropertyTitle, StemLinkProperties.Parse( userPartsCreateItemPropertyDialog.PropertyStemInfoCode ) );
					string[] array = userPartsCreateItemPropertyDialog.PropertyStemInfoCode.Split(new char[]{ '@' });
					string SIPrefixCode = array[ array.Length - 1 ];
					string normalizedValue = StemLinkProperties.GetNormalizeValue( userPartsCreateItemPropertyDialog.PropertyValue, StemLinkProperties.GetSIPrefix( SIPrefixCode ) );
					if( normalizedValue == null )
					{
						normalizedValue = userPartsCreateItemPropertyDialog.PropertyValue;
					}
					this.UpdateElTab( StemLinkProperties.Parse( userPartsCreateItemPropertyDialog.PropertyStemInfoCode ), normalizedValue );
				}
				string cellValue = this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 1 ].Value as string;
				if( !string.IsNullOrEmpty( cellValue ) )
				{
					string lowerValue = cellValue.ToLowerInvariant();
					if( lowerValue.StartsWith( "http://" ) || lowerValue.StartsWith( "https://" ) || lowerValue.StartsWith( "mailto:" ) )
					{
						this.dataGridViewProperty.SelectedRows[ 0 ].Cells[ 1 ].ReadOnly = true;
					}
				}
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Deletes the first selected row after a yes/no warning prompt, and also removes its stem
		/// link.
		/// </summary>
		private void DeleteProperty()
		{
			DataGridViewSelectedRowCollection selectedRows = this.dataGridViewProperty.SelectedRows;
			if( selectedRows.Count == 0 )
			{
				GC.KeepAlive( this );
				return;
			}
			if( ValleLia.Application.MessageBox.ShowWarningYesNo( "プロパティを削除しますか？", "プロパティの削除" ) != DialogResult.Yes )
			{
				GC.KeepAlive( this );
				return;
			}
			// The scroll position is saved before the row is removed and restored afterwards, so
			// the view does not jump. The same index is then selected, which is now the following
			// row. If the last row was deleted, the new last row is selected, and an empty grid
			// ends with no selection.
			int firstDisplayedScrollingRowIndex = this.dataGridViewProperty.FirstDisplayedScrollingRowIndex;
			int rowIndex = selectedRows[ 0 ].Index;
			this.RemoveStemLinkProperties( this.dataGridViewProperty.Rows[ rowIndex ].Cells[ 0 ].Value.ToString() );
			this.dataGridViewProperty.Rows.RemoveAt( rowIndex );
			this.dataGridViewProperty.SetFirstDisplayedScrollingRowIndex( firstDisplayedScrollingRowIndex );
			if( rowIndex < this.dataGridViewProperty.RowCount )
			{
				this.dataGridViewProperty[ 0, rowIndex ].Selected = true;
			}
			else if( 1 <= this.dataGridViewProperty.RowCount )
			{
				int lastRowIndex = this.dataGridViewProperty.RowCount - 1;
				this.dataGridViewProperty[ 0, lastRowIndex ].Selected = true;
			}
			this.UpdatePropertyButtons();
		}

		/// <summary>
		/// Edit and Delete are enabled whenever a row is selected. Up needs a selected index above
		/// 0, and Down needs an index below RowCount-1. With 3 rows and index 2 selected, Up is
		/// enabled and Down is disabled.
		/// </summary>
		private void UpdatePropertyButtons()
		{
			byte b;
			if( this.dataGridViewProperty.SelectedRows.Count == 0 )
			{
				b = 0;
			}
			else
			{
				b = 1;
			}
			byte b2 = b;
			this.buttonPropertyEdit.Enabled = ( b2 != 0 );
			byte b3;
			if( this.dataGridViewProperty.SelectedRows.Count == 0 )
			{
				b3 = 0;
			}
			else
			{
				b3 = 1;
			}
			byte b4 = b3;
			this.buttonPropertyDelete.Enabled = ( b4 != 0 );
			byte b5;
			if( this.dataGridViewProperty.SelectedRows.Count != 0 && this.dataGridViewProperty.SelectedRows[ 0 ].Index != 0 )
			{
				b5 = 1;
			}
			else
			{
				b5 = 0;
			}
			byte b6 = b5;
			this.buttonPropertyUp.Enabled = ( b6 != 0 );
			byte b7 = 0;
			if( this.dataGridViewProperty.SelectedRows.Count != 0 )
			{
				ValleLia.Forms.Controls.DataGridView dataGridViewProperty = this.dataGridViewProperty;
				int lastRowIndex = this.dataGridViewProperty.RowCount - 1;
				if( dataGridViewProperty.SelectedRows[ 0 ].Index < lastRowIndex )
				{
					b7 = 1;
				}
			}
			byte b8 = b7;
			this.buttonPropertyDown.Enabled = ( b8 != 0 );
			GC.KeepAlive( this );
		}

		/// <summary>
		/// Edits the chained item stored in the first selected row's Tag.
		/// </summary>
		private void EditChain()
		{
			DataGridViewSelectedRowCollection selectedRows = this.dataGridViewChain.SelectedRows;
			if( selectedRows.Count == 0 )
			{
				GC.KeepAlive( this );
				return;
			}
			PartsChainedItem partsChainedItem = selectedRows[ 0 ].Tag as PartsChainedItem;
			if( partsChainedItem == null )
			{
				GC.KeepAlive( this );
				return;
			}
			string text = selectedRows[ 0 ].Cells[ 0 ].Value as string;
			if( text == null )
			{
				GC.KeepAlive( this );
				return;
			}
			// The text after the last '_' in column 0 must convert to a positive integer, so a
			// name ending in _3 passes and one ending in _0 is refused. Without any '_',
			// LastIndexOf gives -1 and the whole text is converted.
			if( StringConvert.ToInt32( text.Substring( text.LastIndexOf( '_' ) + 1 ) ) <= 0 )
			{
				GC.KeepAlive( this );
				return;
			}

			UserPartsCreateItemChainDialog userPartsCreateItemChainDialog = new UserPartsCreateItemChainDialog( partsChainedItem.SizeCategory );
			userPartsCreateItemChainDialog.Purpose = partsChainedItem.PurposeName;
			userPartsCreateItemChainDialog.SizeList = partsChainedItem.SizeList;
			userPartsCreateItemChainDialog.InsertType = partsChainedItem.InsertTypeName;
			userPartsCreateItemChainDialog.InsertLength = partsChainedItem.InsertLength;
			userPartsCreateItemChainDialog.Flow = partsChainedItem.FlowDirection;
			userPartsCreateItemChainDialog.PipeType = partsChainedItem.PipeTypeName;
			string connectTypeName = partsChainedItem.ConnectTypeName;
			// The stored connect type name is split into a connect type without canvas modifier
			// and a canvas type for the dialog. On OK the two are recombined with
			// GetConnectTypeNameByCanvasTypeName.
			userPartsCreateItemChainDialog.ConnectType = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutCanvasModify( connectTypeName );
			string canvasConnectTypeName = partsChainedItem.ConnectTypeName;
			userPartsCreateItemChainDialog.CanvasType = Application.PartAttributeJudgeTable.GetCanvasTypeName( canvasConnectTypeName );
			userPartsCreateItemChainDialog.Length = partsChainedItem.Length;
			if( ModalDialog.Show( ( Form )userPartsCreateItemChainDialog ) != DialogResult.OK )
			{
				GC.KeepAlive( this );
				return;
			}
			partsChainedItem.PurposeName = userPartsCreateItemChainDialog.Purpose;
			partsChainedItem.SizeList = userPartsCreateItemChainDialog.SizeList;
			partsChainedItem.InsertTypeName = userPartsCreateItemChainDialog.InsertType;
			partsChainedItem.InsertLength = userPartsCreateItemChainDialog.InsertLength;
			partsChainedItem.FlowDirection = userPartsCreateItemChainDialog.Flow;
			partsChainedItem.PipeTypeName = userPartsCreateItemChainDialog.PipeType;
			partsChainedItem.ConnectTypeName = Application.PartAttributeJudgeTable.GetConnectTypeNameByCanvasTypeName( userPartsCreateItemChainDialog.ConnectType, userPartsCreateItemChainDialog.CanvasType );
			partsChainedItem.Length = userPartsCreateItemChainDialog.Length;
			// LoadPartsChainedItem rebuilds the grid rows. For that reason the scroll position and
			// row index are saved first, and the same index is reselected only if it still exists.
			int firstDisplayedScrollingRowIndex = this.dataGridViewChain.FirstDisplayedScrollingRowIndex;
			int rowIndex = selectedRows[ 0 ].Index;
			this.LoadPartsChainedItem();
			this.dataGridViewChain.SetFirstDisplayedScrollingRowIndex( firstDisplayedScrollingRowIndex );
			if( rowIndex < this.dataGridViewChain.RowCount )
			{
				this.dataGridViewChain.Rows[ rowIndex ].Selected = true;
			}
			GC.KeepAlive( this );
		}
    }
}
