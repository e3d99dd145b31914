/*
 * Lets the user edit one conditional room specification item: a title, the value used when the
 * conditions match, the value used otherwise, and up to CONDITION_COUNT condition rows. Each row
 * pairs a property drop-down, a comparison-type drop-down, a value box and an Or/And choice. The
 * constructor builds the extra rows from the first designer row, and SetConditionalExpressionItem
 * loads an existing item into them. GetConditionalExpressionItem turns the checked rows back into
 * expression groups, with GetExpression and GetExpressionTypeIndex as the two directions of one
 * fixed type-index mapping. The FormClosing handler validates on OK, including a recursive check
 * that a condition never leads back to this item's own title.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using MatchingExpressions = ValleLia.Tools.MatchingExpressions;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Drawing
{
	/// <summary>
	/// A help topic provider, so the help system can ask the dialog which topic to open.
	/// </summary>
	public class RoomSpecificationConditionSettingDialog : Form, IHelpTopic
	{

		/// <summary>
		/// The setting supplies the property titles for the drop-downs and the existing titles for
		/// duplicate and cycle checks. The title is both shown and remembered as the starting name.
		/// </summary>
		public RoomSpecificationConditionSettingDialog( RoomSpecificationSetting setting, string title )
		{
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont( this );
	
			// The designer leaves the border as None, so it is switched here to let the user
			// resize the dialog; OnLayout then stretches the condition rows.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
			// Taken after InitializeComponent and the font setup, so the user can never shrink the
			// dialog below its designed size.
			this.MinimumSize = this.Size;

			this.setting = setting;
			// Remembered so FormClosing can tell an unchanged title from a new or renamed one;
			// only a changed title is checked against the existing ones.
			this.bfTitle = title;
			this.valueBoxName.Value = title;

			// Must run after setting is assigned, because the drop-downs are filled from
			// setting.GetRoomItemTitles().
			InitConditionControls();
		}

		/// <summary>
		/// Reads the name box live, so it returns whatever the user has typed, not the title passed
		/// to the constructor.
		/// </summary>
		public string Title
		{
			get
			{
				try
				{
					return this.valueBoxName.Value;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
		}
		
		/// <summary>
		/// Walks the rows top to bottom and opens a new expression at the first checked row and at
		/// every checked row whose Or button is set. A checked row with And set is added to the
		/// group that is already open. Each group carries the true value. For example, rows 0 and 1
		/// checked with row 1 on And, row 2 checked on Or, and row 3 unchecked give two groups,
		/// [row0 and row1] and [row2], followed by the false-value entry, for three expressions in
		/// all.
		/// </summary>
		public RoomSpecificationConditionalExpressionItem GetConditionalExpressionItem()
		{
			RoomSpecificationConditionalExpressionItem item = new RoomSpecificationConditionalExpressionItem();
			item.Title = StringConvert.RemoveControl( this.valueBoxName.Value );
			
			RoomSpecificationConditionalExpression expression = null;
			for ( int index = 0; index < CONDITION_COUNT; index++ )
			{
				if ( this.conditionCheckBoxes[index].Checked )
				{
					// The null test makes the first checked row start a group even when its Or
					// button is hidden or unset, so a leading And can never reach a null
					// expression.
					if ( expression == null || this.conditionOrRadioButtons[index].Checked )
					{
						expression = new RoomSpecificationConditionalExpression();
						expression.Value = StringConvert.RemoveControl( this.valueBoxTrueValue.Value );
						item.Expressions.Add( expression );
					}
					
					// The property box holds the chosen room item title. That title is paired with
					// the comparison built from the row's type and value.
					ValueBox propertyBox = this.conditionPropertyValueBoxes[index];
					
					expression.Add( StringConvert.RemoveControl(propertyBox.Value), GetExpression(index) );
				}
			}

			// Always appended last and given no conditions. SetConditionalExpressionItem relies on
			// this: a zero-count expression marks the false value and ends its loop.
			RoomSpecificationConditionalExpression falseExpression
				= new RoomSpecificationConditionalExpression();
			falseExpression.Value = StringConvert.RemoveControl( this.valueBoxFalseValue.Value );
			item.Expressions.Add( falseExpression );
			
			try
			{
				return item;
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}
		
		/// <summary>
		/// This is the inverse of GetConditionalExpressionItem. Each group's conditions are spread
		/// over consecutive rows, and every group after the first is taken only when its Value
		/// equals the true value from the first group. The walk stops at the first expression with
		/// no conditions, which supplies the false value.
		/// </summary>
		public void SetConditionalExpressionItem( RoomSpecificationConditionalExpressionItem setting )
		{
			this.valueBoxName.Value = setting.Title;
			this.bfTitle = setting.Title;
			
			// The next row to fill. It moves forward once per condition, not once per expression,
			// so a group of three conditions uses three rows.
			int conditionIndex = 0;
			
			for ( int index = 0; index < setting.Expressions.Count; index++ )
			{
				RoomSpecificationConditionalExpression expression = setting.Expressions[index];
				
				if ( expression.Count < 1 )
				{
					// 一度も設定されなかった場合、最後の Expressions は Count が 0 であり、
					// Condition に一致しなかった場合の Value を得るための ConditionExpression となっている。

					this.valueBoxFalseValue.Value = expression.Value;
					break;
				}
				
				// The first group sets the true value. Every later group is compared against it on
				// the next line.
				if ( conditionIndex == 0 )
				{
					this.valueBoxTrueValue.Value = expression.Value;
				}
				
				// Groups whose Value differs from the first group's value are skipped and load
				// into no row.
				if ( expression.Value == this.valueBoxTrueValue.Value )
				{
					this.conditionOrRadioButtons[conditionIndex].Checked = true;

					// Each condition takes its own row. The first row of the group is marked Or,
					// which starts a new group, and the following rows are marked And.
					for ( int propertyIndex = 0; propertyIndex < expression.Count; propertyIndex++ )
					{
						// Checking the box fires ConditionCheckBoxChanged, which enables the row's
						// controls before they are filled.
						this.conditionCheckBoxes[conditionIndex].Checked = true;
						
						// The property is stored as a title, so it is turned back into a list
						// position by searching the same title array that filled the drop-down.
						this.conditionPropertyValueBoxes[conditionIndex].SelectedIndex = Array.IndexOf( this.setting.GetRoomItemTitles() , expression.get_MatchingProperty(propertyIndex) );
						// Setting the type fires ConditionTypeSelectedIndexChanged, which disables
						// the value box for the two types that take no value, 8 and 12.
						this.conditionTypeValueBoxes[conditionIndex].SelectedIndex = GetExpressionTypeIndex( expression.get_MatchingExpression(propertyIndex) );
						this.conditionValueValueBoxes[conditionIndex].Value = GetExpressionValue( expression.get_MatchingExpression(propertyIndex) );
						
						if ( propertyIndex == 0 )
						{
							this.conditionOrRadioButtons[conditionIndex].Checked = true;
						}
						else
						{
							this.conditionAndRadioButtons[conditionIndex].Checked = true;
						}

						conditionIndex++;
					}
				}
			}
			
			try
			{
				return;
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}
		
		/// <summary>
		/// Returns a fixed topic key for the help system.
		/// </summary>
		public virtual string GetHelpTopic()
		{
			return "Main.RoomSpecificationBar";
		}
		
		/// <summary>
		/// Row 0 reuses the designer's controls. Rows 1 to 19 are cloned from row 0's resource
		/// entries, moved down and given later tab positions. Each new row's Or/And pair sits in
		/// its own panel, because radio buttons in one container exclude each other, and one shared
		/// panel would let only one Or or And be set across all rows.
		/// </summary>
		private void InitConditionControls()
		{
			this.panelCondition.SuspendLayout();
			
			// The controls built here are created after the form's automatic DPI scaling, so they
			// are scaled by hand. For example, a device DPI of 144 over a logical DPI of 96 gives
			// a factor of 1.5.
			float physicalDpi = (float)Application.DpiHelper.DeviceDpi;
			float zoomFactor = physicalDpi / (float)Application.DpiHelper.LogicalDpi;
			SizeF scale = new SizeF( zoomFactor , zoomFactor );
			
			String[] titles = this.setting.GetRoomItemTitles();
			
			// All six arrays are indexed by row number, so index i in each array belongs to the
			// same row.
			this.conditionCheckBoxes = new CheckBox[CONDITION_COUNT];
			this.conditionPropertyValueBoxes = new ValueBox[CONDITION_COUNT];
			this.conditionTypeValueBoxes = new ValueBox[CONDITION_COUNT];
			this.conditionValueValueBoxes = new ValueBox[CONDITION_COUNT];
			this.conditionOrRadioButtons = new RadioButton[CONDITION_COUNT];
			this.conditionAndRadioButtons = new RadioButton[CONDITION_COUNT];
			
			this.conditionCheckBoxes[0] = this.checkBoxCondition1;
			this.conditionPropertyValueBoxes[0] = this.valueBoxConditionProperty1;
			this.conditionPropertyValueBoxes[0].Items.AddRange( titles );
			this.conditionTypeValueBoxes[0] = this.valueBoxConditionType1;
			this.conditionValueValueBoxes[0] = this.valueBoxConditionValue1;
			this.conditionOrRadioButtons[0] = this.radioButtonConditionOr1;
			this.conditionAndRadioButtons[0] = this.radioButtonConditionAnd1;
			
			// The handler is attached before Checked is set, so it runs once and enables row 0's
			// controls. Row 0 therefore starts out checked.
			this.conditionCheckBoxes[0].CheckedChanged += new EventHandler( ConditionCheckBoxChanged );
			this.conditionCheckBoxes[0].Checked = true;
			
			this.conditionTypeValueBoxes[0].SelectedIndex = 0;
			this.conditionTypeValueBoxes[0].SelectedIndexChanged += new EventHandler( ConditionTypeSelectedIndexChanged );
			
			// The first row cannot be joined to an earlier row, so its Or/And choice is hidden.
			this.conditionOrRadioButtons[0].Visible = false;
			this.conditionAndRadioButtons[0].Visible = false;
			this.panelLogical.Visible = false;
			
			// Measures the share of the free width that the property box takes. The free width is
			// the panel width minus the checkbox, the type box and a scrollbar. OnLayout keeps
			// this share when the dialog is resized.
			int fixWidth = this.checkBoxCondition1.Width ;
			int appendWidth = this.panelCondition.Width - fixWidth - this.valueBoxConditionType1.Width - SystemInformation.VerticalScrollBarWidth;
			conditionControlRatio = (float)this.valueBoxConditionProperty1.Width / appendWidth;
			
			ComponentResourceManager resources
				= new ComponentResourceManager( typeof(RoomSpecificationConditionSettingDialog) );
			
			// Rows are spaced 44 units apart, and each row takes 6 tab positions. The loop ends
			// when top reaches 44 × 20 = 880, so top runs from 44 to 836 and index from 1 to 19.
			for ( int index = 1, top = 44, tabIndex = 6; top < 44 * CONDITION_COUNT; index++ , top += 44 , tabIndex += 6 )
			{
				this.conditionCheckBoxes[index] = new CheckBox();
				resources.ApplyResources( this.conditionCheckBoxes[index] , "checkBoxCondition1" );
				// ApplyResources gives the row 0 position, so the offset is added on top of it.
				this.conditionCheckBoxes[index].Top = this.conditionCheckBoxes[index].Top + top;
				this.conditionCheckBoxes[index].TabIndex = this.conditionCheckBoxes[index].TabIndex + tabIndex;
				this.conditionCheckBoxes[index].Scale( scale );
				this.conditionCheckBoxes[index].CheckedChanged += new EventHandler( ConditionCheckBoxChanged );
				this.panelCondition.Controls.Add( this.conditionCheckBoxes[index] );
				
				this.conditionPropertyValueBoxes[index] = new ValueBox();
				resources.ApplyResources( this.conditionPropertyValueBoxes[index] , "valueBoxConditionProperty1" );
				this.conditionPropertyValueBoxes[index].Style = ValueBoxStyle.DropDownList ;
				this.conditionPropertyValueBoxes[index].Top = this.conditionPropertyValueBoxes[index].Top + top;
				this.conditionPropertyValueBoxes[index].TabIndex = this.conditionPropertyValueBoxes[index].TabIndex + tabIndex;
				this.conditionPropertyValueBoxes[index].Scale( scale );
				this.conditionPropertyValueBoxes[index].Items.AddRange( titles );
				this.panelCondition.Controls.Add( this.conditionPropertyValueBoxes[index] );
				
				this.conditionTypeValueBoxes[index] = new ValueBox();
				resources.ApplyResources( this.conditionTypeValueBoxes[index] , "valueBoxConditionType1" );
				// The type list comes from row 0's items, so every row offers the same 13
				// comparison types in the same order that GetExpression expects.
				foreach ( object obj in this.valueBoxConditionType1.Items )
				{
					this.conditionTypeValueBoxes[index].Items.Add( obj );
				}
				this.conditionTypeValueBoxes[index].SelectedIndex = 0;
				this.conditionTypeValueBoxes[index].Style = ValueBoxStyle.DropDownList ;
				this.conditionTypeValueBoxes[index].Top = this.conditionTypeValueBoxes[index].Top + top;
				this.conditionTypeValueBoxes[index].TabIndex = this.conditionTypeValueBoxes[index].TabIndex + tabIndex;
				this.conditionTypeValueBoxes[index].Scale( scale );
				this.conditionTypeValueBoxes[index].SelectedIndexChanged += new EventHandler( ConditionTypeSelectedIndexChanged );
				this.panelCondition.Controls.Add( this.conditionTypeValueBoxes[index] );
				
				this.conditionValueValueBoxes[index] = new ValueBox();
				resources.ApplyResources( this.conditionValueValueBoxes[index] , "valueBoxConditionValue1" );
				this.conditionValueValueBoxes[index].Top = this.conditionValueValueBoxes[index].Top + top;
				this.conditionValueValueBoxes[index].TabIndex = this.conditionValueValueBoxes[index].TabIndex + tabIndex;
				this.conditionValueValueBoxes[index].Scale( scale );
				this.panelCondition.Controls.Add( this.conditionValueValueBoxes[index] );
				
				this.conditionOrRadioButtons[index] = new RadioButton();
				resources.ApplyResources( this.conditionOrRadioButtons[index] , "radioButtonConditionOr1" );
				// New rows default to Or, so a row that is just checked starts its own group.
				this.conditionOrRadioButtons[index].Checked = true;
				this.conditionOrRadioButtons[index].TabStop = true;
				this.conditionOrRadioButtons[index].Scale( scale );

				this.conditionAndRadioButtons[index] = new RadioButton();
				resources.ApplyResources( this.conditionAndRadioButtons[index] , "radioButtonConditionAnd1" );
				this.conditionAndRadioButtons[index].Checked = false;
				this.conditionAndRadioButtons[index].TabStop = true;
				this.conditionAndRadioButtons[index].Scale( scale );
				
				// A separate panel per row keeps each Or/And pair an independent radio group.
				Panel panel = new Panel();
				resources.ApplyResources( panel , "panelLogical" );
				panel.Top = panel.Top + top;
				panel.TabIndex = panel.TabIndex + tabIndex;
				panel.Scale( scale );
				panel.Controls.Add( this.conditionOrRadioButtons[index] );
				panel.Controls.Add( this.conditionAndRadioButtons[index] );
				
				this.panelCondition.Controls.Add( panel );
			}
			
			this.panelCondition.ResumeLayout( true );

			try
			{
				return;
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}
		
		/// <summary>
		/// Maps the row's type index to a matching expression built from the row's value box.
		/// Indexes 0 to 7 pass the text through. Indexes 9 to 11 convert it with
		/// StringConvert.ToInt32. Indexes 8 and 12 ignore the box and use fixed values. Any other
		/// index, such as -1 when nothing is selected, returns null.
		/// </summary>
		private MatchingExpressions.MatchingExpression GetExpression( Int32 index )
		{
			switch ( this.conditionTypeValueBoxes[index].SelectedIndex )
			{
					case 0:
					{
						MatchingExpressions.GreaterOrEqualsExpression result
							= new MatchingExpressions.GreaterOrEqualsExpression( this.conditionValueValueBoxes[index].Value );
	
						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 1:
					{
						MatchingExpressions.LessOrEqualsExpression result
							= new MatchingExpressions.LessOrEqualsExpression( this.conditionValueValueBoxes[index].Value );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 2:
					{
						MatchingExpressions.GreaterExpression result
							= new MatchingExpressions.GreaterExpression( this.conditionValueValueBoxes[index].Value );
	
						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 3:
					{
						MatchingExpressions.LessExpression result
							= new MatchingExpressions.LessExpression( this.conditionValueValueBoxes[index].Value );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 4:
					{
						MatchingExpressions.ContainsExpression result
							= new MatchingExpressions.ContainsExpression( this.conditionValueValueBoxes[index].Value );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 5:
					{
						MatchingExpressions.NotContainsExpression result
							= new MatchingExpressions.NotContainsExpression( this.conditionValueValueBoxes[index].Value );
	
						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 6:
					{
						MatchingExpressions.EqualsExpression result
							= new MatchingExpressions.EqualsExpression( this.conditionValueValueBoxes[index].Value );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 7:
					{
						MatchingExpressions.NotEqualsExpression result
							= new MatchingExpressions.NotEqualsExpression( this.conditionValueValueBoxes[index].Value );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					// Type 8 is a days-later expression with zero days. GetExpressionTypeIndex and
					// GetExpressionValue recognise it by that zero.
					case 8:
					{
						return new MatchingExpressions.DaysLaterExpression( 0 );
					}
					case 9:
					{
						MatchingExpressions.DaysLaterExpression result
							= new MatchingExpressions.DaysLaterExpression( StringConvert.ToInt32(this.conditionValueValueBoxes[index].Value) );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 10:
					{
						MatchingExpressions.OnOrAfterDaysExpression result
							= new MatchingExpressions.OnOrAfterDaysExpression( StringConvert.ToInt32(this.conditionValueValueBoxes[index].Value) );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					case 11:
					{
						MatchingExpressions.OnOrBeforeDaysExpression result
							= new MatchingExpressions.OnOrBeforeDaysExpression( StringConvert.ToInt32(this.conditionValueValueBoxes[index].Value) );

						try
						{
							return result;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
					// Type 12 is an equals expression with an empty value. GetExpressionTypeIndex
					// uses that emptiness to tell it apart from type 6.
					case 12:
					{
						return new MatchingExpressions.EqualsExpression(string.Empty);
					}
			}
			
			return default(MatchingExpressions.MatchingExpression);
		}
		
		/// <summary>
		/// The inverse of GetExpression. The checks run in the order shown and the first match
		/// wins. Null and unknown expression types both map to 0.
		/// </summary>
		private Int32 GetExpressionTypeIndex( MatchingExpressions.MatchingExpression expression )
		{
			if ( expression == null )
			{
				return 0;
			}
			
			if ( expression is MatchingExpressions.GreaterOrEqualsExpression )
			{
				try
				{
					return 0;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			if ( expression is MatchingExpressions.LessOrEqualsExpression )
			{
				try
				{
					return 1;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			if ( expression is MatchingExpressions.GreaterExpression )
			{
				try
				{
					return 2;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			if ( expression is MatchingExpressions.LessExpression )
			{
				try
				{
					return 3;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			if ( expression is MatchingExpressions.ContainsExpression )
			{
				try
				{
					return 4;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			if ( expression is MatchingExpressions.NotContainsExpression )
			{
				try
				{
					return 5;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			// One class serves two list entries: an empty value means type 12, and anything else
			// means type 6.
			if ( expression is MatchingExpressions.EqualsExpression )
			{
				if ( string.IsNullOrEmpty( (expression as MatchingExpressions.EqualsExpression).Value ) )
				{
					try
					{
						return 12;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
				
				try
				{
					return 6;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			if ( expression is MatchingExpressions.NotEqualsExpression )
			{
				try
				{
					return 7;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			// A zero day count means type 8. Every other day count means type 9, for example Days
			// = 3 gives 9.
			if ( expression is MatchingExpressions.DaysLaterExpression )
			{
				if ( (expression as MatchingExpressions.DaysLaterExpression).Days == 0 )
				{
					try
					{
						return 8;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
				
				try
				{
					return 9;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			if ( expression is MatchingExpressions.OnOrAfterDaysExpression )
			{
				try
				{
					return 10;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			if ( expression is MatchingExpressions.OnOrBeforeDaysExpression )
			{
				try
				{
					return 11;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			try
			{
				return 0;
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// Produces the text for a row's value box. Value expressions give their value, and
		/// day-based expressions give their day count as digits. Null, the zero-day days-later case
		/// and unknown types give an empty string.
		/// </summary>
		private String GetExpressionValue( MatchingExpressions.MatchingExpression expression )
		{
			if ( expression == null )
			{
				return "";
			}
			
			if ( expression is MatchingExpressions.ValueMatchingExpression )
			{
				try
				{
					return (expression as MatchingExpressions.ValueMatchingExpression).Value;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
							
			// This is tested before the general days case, so a zero-day days-later expression
			// shows an empty box and does not show "0".
			if ( expression is MatchingExpressions.DaysLaterExpression )
			{
				if ( (expression as MatchingExpressions.DaysLaterExpression).Days == 0 )
				{
					try
					{
						return "";
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
				
				try
				{
					return (expression as MatchingExpressions.DaysLaterExpression).Days.ToString();
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}

			if ( expression is MatchingExpressions.DaysMatchingExpression )
			{
				try
				{
					return (expression as MatchingExpressions.DaysMatchingExpression).Days.ToString();
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			try
			{
				return "";
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}
		
		/// <summary>
		/// A depth-first search from referenceProperty through the setting's conditional items. For
		/// each item titled referenceProperty, it follows every property that item's conditions
		/// read. It returns true as soon as any path reaches propertyName. knownProperties collects
		/// each title already visited, so loops among other items end. For example, when editing A
		/// with a row on B, and B's condition reads C while C's reads B, the search visits B and
		/// then C, skips B the second time, and returns false.
		/// </summary>
		private Boolean IsCircularReference( String propertyName , String referenceProperty , StringCollection knownProperties )
		{
			// The title is added before it is searched, so any path that comes back to it is cut
			// off.
			knownProperties.Add( referenceProperty );
			
			if ( referenceProperty == propertyName )
			{
				try
				{
					return true;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
			
			for ( Int32 index = 0; index < this.setting.Count; index++ )
			{
				// Entries in the setting that are not conditional items have no conditions to
				// follow and are skipped.
				RoomSpecificationConditionalExpressionItem expressionItem = this.setting[index] as RoomSpecificationConditionalExpressionItem;
				
				if ( expressionItem != null && expressionItem.Title == referenceProperty )
				{
					for ( Int32 expressionIndex = 0; expressionIndex < expressionItem.Expressions.Count; expressionIndex++ )
					{
						for ( Int32 roomItemIndex = 0; roomItemIndex < expressionItem.Expressions[expressionIndex].Count; roomItemIndex++ )
						{
							String roomItemTitle = expressionItem.Expressions[expressionIndex].get_MatchingProperty( roomItemIndex );
							
							// Empty titles and titles already visited are not followed again.
							if ( !string.IsNullOrEmpty( roomItemTitle ) &&
							     !knownProperties.Contains( roomItemTitle ) )
							{
								if ( roomItemTitle == propertyName )
								{
									try
									{
										return true;
									}
									finally
									{
										GC.KeepAlive( this );
									}
								}
								
								if ( IsCircularReference( propertyName , roomItemTitle , knownProperties ) )
								{
									try
									{
										return true;
									}
									finally
									{
										GC.KeepAlive( this );
									}
								}
							}
						}
					}
				}
			}

			try
			{
				return false;
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}
		
		/// <summary>
		/// Starts the search with an empty visited set, so each call is independent of earlier
		/// calls.
		/// </summary>
		private Boolean IsCircularReference( String propertyName , String referenceProperty )
		{
			StringCollection knownProperties = new StringCollection();
			
			try
			{
				return IsCircularReference( propertyName , referenceProperty , knownProperties );
			}
			finally
			{
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// When the form's bounds change, the free width is split again using the ratio saved in
		/// InitConditionControls. The type and value boxes are shifted by the change in property
		/// width. For example, with a ratio of 0.4 and 500 free units, the property box is 200
		/// wide. With a border width of 1, the value box is 298. If the property box was 180
		/// before, the type and value boxes move 20 to the right.
		/// </summary>
		protected override void OnLayout( LayoutEventArgs e )
		{
			base.OnLayout( e );
			
			if ( e.AffectedControl == this && e.AffectedProperty == "Bounds" )
			{
				// Layout can run before InitConditionControls has created the arrays, and resizing
				// is skipped until they exist.
				if ( this.conditionPropertyValueBoxes != null &&
				    this.conditionTypeValueBoxes != null &&
				    this.conditionValueValueBoxes != null )
				{
					this.panelCondition.SuspendLayout();
					
					int fixWidth = this.checkBoxCondition1.Width ;
					int appendWidth = this.panelCondition.Width - fixWidth - this.valueBoxConditionType1.Width - SystemInformation.VerticalScrollBarWidth;
					int propWidth = (int)((double)this.conditionControlRatio * (float)appendWidth);
					int valueWidth = appendWidth - SystemInformation.BorderSize.Width * 2 - propWidth;
					// This is measured on row 0 before any row is resized, so every row moves by
					// the same amount.
					int moveWidth = propWidth - this.conditionPropertyValueBoxes[0].Width;
					
					for ( int index = 0; index < CONDITION_COUNT; index++ )
					{
						this.conditionPropertyValueBoxes[index].Width = propWidth;
						
						this.conditionValueValueBoxes[index].Width = valueWidth;
						
						this.conditionTypeValueBoxes[index].Left = this.conditionTypeValueBoxes[index].Left + moveWidth;
						
						this.conditionValueValueBoxes[index].Left = this.conditionValueValueBoxes[index].Left + moveWidth;
					}
					
					this.panelCondition.ResumeLayout( true );

					try
					{
						return;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
			}
		}
		
		/// <summary>
		/// Enables or disables the controls of the row whose checkbox changed, found by its
		/// position in the array. The value box stays disabled for types 8 and 12, even on a
		/// checked row, because those types take no value.
		/// </summary>
		private void ConditionCheckBoxChanged( Object sender , EventArgs e )
		{
			CheckBox checkBox = sender as CheckBox;
			
			if ( checkBox != null )
			{
				Int32 index = Array.IndexOf( this.conditionCheckBoxes , checkBox );
				
				if ( index < 0 )
				{
					try
					{
						return;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}

				this.conditionPropertyValueBoxes[index].Enabled = checkBox.Checked;
				this.conditionTypeValueBoxes[index].Enabled = checkBox.Checked;
				this.conditionValueValueBoxes[index].Enabled = ( checkBox.Checked &&
				                                                ( this.conditionTypeValueBoxes[index].SelectedIndex != 8 &&
				                                                 this.conditionTypeValueBoxes[index].SelectedIndex != 12 ) );
				this.conditionOrRadioButtons[index].Enabled = checkBox.Checked;
				this.conditionAndRadioButtons[index].Enabled = checkBox.Checked;
				
				try
				{
					return;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
		}

		/// <summary>
		/// Updates only the value box when a row's type changes. The box is enabled when the row is
		/// checked and the type is not 8 or 12.
		/// </summary>
		private void ConditionTypeSelectedIndexChanged( Object sender , EventArgs e )
		{
			ValueBox valueBox = sender as ValueBox;
			
			if ( valueBox != null )
			{
				Int32 index = Array.IndexOf( this.conditionTypeValueBoxes , valueBox );
				
				if ( index < 0 )
				{
					try
					{
						return;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
				
				this.conditionValueValueBoxes[index].Enabled = (  this.conditionCheckBoxes[index].Checked &&
				                                                ( valueBox.SelectedIndex != 8 &&
				                                                 valueBox.SelectedIndex != 12 ) );

				try
				{
					return;
				}
				finally
				{
					GC.KeepAlive( this );
				}
			}
		}

		/// <summary>
		/// Runs checks only when the dialog is closing with OK. Each failure shows an error and
		/// sets Cancel, so the dialog stays open with the user's input kept. The checks are: a
		/// non-empty title; a title not already in use when it is new or renamed; complete checked
		/// rows; no circular reference; and at least one checked row.
		/// </summary>
		private void RoomSpecificationConditionSettingDialog_FormClosing( Object sender , FormClosingEventArgs e )
		{
			if ( this.DialogResult == DialogResult.OK )
			{
				if ( string.IsNullOrEmpty( this.valueBoxName.Value ) )
				{
					Application.MessageBox.ShowError( "タイトル表示名を入力してください。" );
					e.Cancel = true;
					
					try
					{
						return;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
				
				// An unchanged title belongs to this item itself, so it is left out of the
				// duplicate check. Otherwise the title would always match its own entry.
				if ( string.IsNullOrEmpty( this.bfTitle ) ||
				    this.bfTitle != this.valueBoxName.Value )
				{
					// 新規作成
					if ( Array.IndexOf( this.setting.GetAllTitles() , this.valueBoxName.Value ) >= 0 )
					{
						Application.MessageBox.ShowError( "指定されたタイトル表示名は既に使用されています。" );
						e.Cancel = true;

						try
						{
							return;
						}
						finally
						{
							GC.KeepAlive( this );
						}
					}
				}

				Int32 conditionCount = 0;
				
				for ( Int32 index = 0; index < CONDITION_COUNT; index++ )
				{
					if ( this.conditionCheckBoxes[index].Checked )
					{
						if ( string.IsNullOrEmpty( this.conditionPropertyValueBoxes[index].Value ) )
						{
							Application.MessageBox.ShowError( "条件が正しく設定されていません。" );
							e.Cancel = true;
							return;
						}
						
						// The value box's Enabled state is used as the record of whether the type
						// needs a value. ConditionCheckBoxChanged and
						// ConditionTypeSelectedIndexChanged keep it in step.
						if ( this.conditionValueValueBoxes[index].Enabled )
						{
							if ( string.IsNullOrEmpty( this.conditionValueValueBoxes[index].Value ) )
							{
								Application.MessageBox.ShowError( "条件が正しく設定されていません。" );
								e.Cancel = true;
								return;
							}
							
							// Only types 9, 10 and 11 reach this point, because the value box for
							// 12 is disabled. Their value must parse as a whole number of days,
							// for example "7" passes and "7.5" fails.
							if ( this.conditionTypeValueBoxes[index].SelectedIndex >= 9 )
							{
								Int32 value; //日数系式では数字入力チェック
								
								if ( !Int32.TryParse( this.conditionValueValueBoxes[index].Value , out value ) )
								{
									Application.MessageBox.ShowError( "条件が正しく設定されていません。" );
									e.Cancel = true;
									return;
								}
							}
						}
						
						// A row may not read a property whose own conditions lead back, directly
						// or through other items, to the title being saved.
						if ( IsCircularReference( this.valueBoxName.Value , this.conditionPropertyValueBoxes[index].Value ) )
						{
							Application.MessageBox.ShowError( "このタイトル表示名を参照するタイトル表示名は条件に設定できません。" );
							e.Cancel = true;
							return;
						}
						
						conditionCount++;
					}
				}
				
				// All rows unchecked would save an item with only a false value, so at least one
				// checked row is required.
				if ( conditionCount == 0 )
				{
					Application.MessageBox.ShowError( "条件が正しく設定されていません。" );
					e.Cancel = true;
					
					try
					{
						return;
					}
					finally
					{
						GC.KeepAlive( this );
					}
				}
			}
		}

		#region Windows フォーム デザイナ生成コード
		
		/// <summary>
		/// The total number of condition rows. It sets the size of every row array and the 44-unit
		/// row spacing limit in InitConditionControls.
		/// </summary>
		private const Int32 CONDITION_COUNT = 20;
		/// <summary>
		/// These arrays are filled in InitConditionControls and stay null before it runs; OnLayout
		/// tests them for that reason.
		/// </summary>
		private CheckBox[] conditionCheckBoxes;
		private ValueBox[] conditionPropertyValueBoxes;
		private ValueBox[] conditionTypeValueBoxes;
		private ValueBox[] conditionValueValueBoxes;
		private RadioButton[] conditionOrRadioButtons;
		private RadioButton[] conditionAndRadioButtons;
		/// <summary>
		/// The property box's share of the free row width. It is taken once at startup and reused
		/// on every resize.
		/// </summary>
		private float conditionControlRatio;
		
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		public LoadedExternalPropertyNames LoadedExternalPropertyNames;
		public CustomPropertySettings CustomPropertySettings;
		public System.Collections.Specialized.StringCollection ZoneCategories;

		/// <summary>
		/// Supplies the item titles for the drop-downs, the duplicate-title check and the
		/// circular-reference search.
		/// </summary>
		private RoomSpecificationSetting setting;
		/// <summary>
		/// The title at the time the dialog opened or was last loaded. FormClosing compares against
		/// it to detect a rename.
		/// </summary>
		private String bfTitle;
		
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.ValueBox valueBoxName;
		private System.Windows.Forms.Panel panelExpression;
		private System.Windows.Forms.Panel panelCondition;
		private System.Windows.Forms.RadioButton radioButtonConditionAnd1;
		private System.Windows.Forms.RadioButton radioButtonConditionOr1;
		private ValleLia.Forms.Controls.ValueBox valueBoxConditionValue1;
		private ValleLia.Forms.Controls.ValueBox valueBoxConditionProperty1;
		private System.Windows.Forms.CheckBox checkBoxCondition1;
		private ValleLia.Forms.Controls.ValueBox valueBoxConditionType1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.ValueBox valueBoxFalseValue;
		private ValleLia.Forms.Controls.ValueBox valueBoxTrueValue;
		private System.Windows.Forms.Panel panelLogical;

		/// <summary>
		/// When disposing, the designer container is released first. base.Dispose(true) sits in a
		/// finally block so it runs even if that release throws.
		/// </summary>
		protected override void Dispose( System.Boolean disposing )
		{
			if ( disposing )
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose( true );
				}
			}
			else
			{
				base.Dispose( false );
			}
		}

		/// <summary>
		/// Windows フォーム デザイナ サポートに必要なメソッドです。
		/// コード エディタでこのメソッドの内容を
		/// 変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationConditionSettingDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.valueBoxName = new ValleLia.Forms.Controls.ValueBox();
            this.panelExpression = new System.Windows.Forms.Panel();
            this.panelCondition = new System.Windows.Forms.Panel();
            this.panelLogical = new System.Windows.Forms.Panel();
            this.radioButtonConditionOr1 = new System.Windows.Forms.RadioButton();
            this.radioButtonConditionAnd1 = new System.Windows.Forms.RadioButton();
            this.valueBoxConditionValue1 = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxConditionProperty1 = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxCondition1 = new System.Windows.Forms.CheckBox();
            this.valueBoxConditionType1 = new ValleLia.Forms.Controls.ValueBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.valueBoxFalseValue = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxTrueValue = new ValleLia.Forms.Controls.ValueBox();
            this.panelExpression.SuspendLayout();
            this.panelCondition.SuspendLayout();
            this.panelLogical.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // valueBoxName
            // 
            resources.ApplyResources(this.valueBoxName, "valueBoxName");
            this.valueBoxName.Name = "valueBoxName";
            // 
            // panelExpression
            // 
            resources.ApplyResources(this.panelExpression, "panelExpression");
            this.panelExpression.Controls.Add(this.panelCondition);
            this.panelExpression.Controls.Add(this.label4);
            this.panelExpression.Controls.Add(this.label3);
            this.panelExpression.Controls.Add(this.valueBoxFalseValue);
            this.panelExpression.Controls.Add(this.valueBoxTrueValue);
            this.panelExpression.Name = "panelExpression";
            // 
            // panelCondition
            // 
            resources.ApplyResources(this.panelCondition, "panelCondition");
            this.panelCondition.BackColor = System.Drawing.SystemColors.Window;
            this.panelCondition.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelCondition.Controls.Add(this.panelLogical);
            this.panelCondition.Controls.Add(this.valueBoxConditionValue1);
            this.panelCondition.Controls.Add(this.valueBoxConditionProperty1);
            this.panelCondition.Controls.Add(this.checkBoxCondition1);
            this.panelCondition.Controls.Add(this.valueBoxConditionType1);
            this.panelCondition.Name = "panelCondition";
            // 
            // panelLogical
            // 
            resources.ApplyResources(this.panelLogical, "panelLogical");
            this.panelLogical.Controls.Add(this.radioButtonConditionOr1);
            this.panelLogical.Controls.Add(this.radioButtonConditionAnd1);
            this.panelLogical.Name = "panelLogical";
            // 
            // radioButtonConditionOr1
            // 
            resources.ApplyResources(this.radioButtonConditionOr1, "radioButtonConditionOr1");
            this.radioButtonConditionOr1.Name = "radioButtonConditionOr1";
            this.radioButtonConditionOr1.TabStop = true;
            this.radioButtonConditionOr1.UseVisualStyleBackColor = true;
            // 
            // radioButtonConditionAnd1
            // 
            resources.ApplyResources(this.radioButtonConditionAnd1, "radioButtonConditionAnd1");
            this.radioButtonConditionAnd1.Name = "radioButtonConditionAnd1";
            this.radioButtonConditionAnd1.TabStop = true;
            this.radioButtonConditionAnd1.UseVisualStyleBackColor = true;
            // 
            // valueBoxConditionValue1
            // 
            resources.ApplyResources(this.valueBoxConditionValue1, "valueBoxConditionValue1");
            this.valueBoxConditionValue1.Name = "valueBoxConditionValue1";
            // 
            // valueBoxConditionProperty1
            // 
            resources.ApplyResources(this.valueBoxConditionProperty1, "valueBoxConditionProperty1");
            this.valueBoxConditionProperty1.Name = "valueBoxConditionProperty1";
            this.valueBoxConditionProperty1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // checkBoxCondition1
            // 
            resources.ApplyResources(this.checkBoxCondition1, "checkBoxCondition1");
            this.checkBoxCondition1.Name = "checkBoxCondition1";
            this.checkBoxCondition1.UseVisualStyleBackColor = true;
            // 
            // valueBoxConditionType1
            // 
            resources.ApplyResources(this.valueBoxConditionType1, "valueBoxConditionType1");
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items1"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items2"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items3"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items4"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items5"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items6"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items7"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items8"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items9"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items10"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items11"));
            this.valueBoxConditionType1.Items.Add(resources.GetString("valueBoxConditionType1.Items12"));
            this.valueBoxConditionType1.Name = "valueBoxConditionType1";
            this.valueBoxConditionType1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // valueBoxFalseValue
            // 
            resources.ApplyResources(this.valueBoxFalseValue, "valueBoxFalseValue");
            this.valueBoxFalseValue.Name = "valueBoxFalseValue";
            // 
            // valueBoxTrueValue
            // 
            resources.ApplyResources(this.valueBoxTrueValue, "valueBoxTrueValue");
            this.valueBoxTrueValue.Name = "valueBoxTrueValue";
            // 
            // RoomSpecificationConditionSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.valueBoxName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.panelExpression);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RoomSpecificationConditionSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RoomSpecificationConditionSettingDialog_FormClosing);
            this.panelExpression.ResumeLayout(false);
            this.panelExpression.PerformLayout();
            this.panelCondition.ResumeLayout(false);
            this.panelLogical.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Releases the designer container when one was created. In the code shown, components is
		/// left at null.
		/// </summary>
		private void DisposeComponents()
		{
			if ( components != null )
			{
				components.Dispose();
			}
			GC.KeepAlive( this );
		}

		#endregion
	
	}
}
