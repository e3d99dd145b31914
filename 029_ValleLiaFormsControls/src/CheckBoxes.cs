/*
 * Arranges a keyed list of check boxes and blank slots in columns, filling each column from top to
 * bottom. AddCheckBox and AddBlank append entries to itemSettings, and the order of that list is
 * the layout order. The keyed accessors find an entry by key and read or write its CheckBox; they
 * do nothing, or return false, when the key is missing or names a blank. OnLayout places and sizes
 * every box from the item list, scaleFactor and blankSizeOfColumn, and ScaleControl updates the
 * last two. A companion designer hides the keyed members from the property grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
	public class CheckBoxesDesigner:System.Windows.Forms.Design.ControlDesigner
	{
		/// <summary>
		/// Runs after the base filtering, so these two names stay out of the designer's property
		/// list whatever the base added.
		/// </summary>
		protected override void PostFilterProperties(System.Collections.IDictionary properties)
		{
			base.PostFilterProperties(properties);
			properties.Remove("Checked");
			properties.Remove("CheckKeys");
			GC.KeepAlive(this);
		}
	}

	[Designer(typeof(CheckBoxesDesigner))]
	[DefaultEvent("CheckedChanged")]
	public class CheckBoxes:System.Windows.Forms.UserControl
	{
		/// <summary>
		/// One layout slot. CheckBox is null for a slot made by AddBlank. IsPenetrate makes
		/// OnLayout leave this box's width out of its column width.
		/// </summary>
		private class ItemSetting
		{
			public string Key;
			public System.Windows.Forms.CheckBox CheckBox;
			public bool IsPenetrate;
		}
		/// <summary>
		/// Holds only the latest factor passed to ScaleControl, not a product of successive ones.
		/// OnLayout uses Height for the row height and Width for the glyph padding.
		/// </summary>
		private System.Drawing.SizeF scaleFactor=new System.Drawing.SizeF(1f,1f);
		/// <summary>
		/// Pixel gap that OnLayout adds after each column's widest box.
		/// </summary>
		private int blankSizeOfColumn;
		private System.Collections.Generic.List<CheckBoxes.ItemSetting> itemSettings;
		public CheckBoxes()
		{
			// If creating the list throws, the finally block disposes the half-built control
			// before the exception leaves the constructor.
			bool initialized=false;
			try
			{
				this.itemSettings=new System.Collections.Generic.List<CheckBoxes.ItemSetting>();
				initialized=true;
			}
			finally
			{
				if(!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		private void ReleaseResources()
		{
		}
		/// <summary>
		/// Linear search by key. With duplicate keys the first entry wins, and it returns null when
		/// the key is absent.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName()]
		private ValleLia.Forms.Controls.CheckBoxes.ItemSetting get_Item(string key)
		{
			foreach(ValleLia.Forms.Controls.CheckBoxes.ItemSetting itemSetting in this.itemSettings)
			{
				if(itemSetting.Key==key)
				{
					GC.KeepAlive(this);
					return itemSetting;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns false for an unchecked box and also for an unknown key or a blank, so callers
		/// cannot tell these cases apart.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool get_Checked(string key)
		{
			System.Windows.Forms.CheckBox checkBox;
			CheckBoxes.ItemSetting itemSetting;
			bool result;
			itemSetting=this.get_Item(key);
			if(itemSetting!=null)
			{
				checkBox=itemSetting.CheckBox;
				if(checkBox!=null)
				{
					result=checkBox.Checked;
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Unknown keys and blanks are ignored silently.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName()]
		public void set_Checked(string key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
		{
			System.Windows.Forms.CheckBox checkBox;
			CheckBoxes.ItemSetting itemSetting;
			itemSetting=this.get_Item(key);
			if(itemSetting!=null)
			{
				checkBox=itemSetting.CheckBox;
				if(checkBox!=null)
				{
					checkBox.Checked=value;
				}
			}
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// As with get_Checked, false also means the key is unknown or names a blank.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool get_Enabled(string key)
		{
			System.Windows.Forms.CheckBox checkBox;
			CheckBoxes.ItemSetting itemSetting;
			bool result;
			itemSetting=this.get_Item(key);
			if(itemSetting!=null)
			{
				checkBox=itemSetting.CheckBox;
				if(checkBox!=null)
				{
					result=checkBox.Enabled;
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		[System.Runtime.CompilerServices.SpecialName()]
		public void set_Enabled(string key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
		{
			System.Windows.Forms.CheckBox checkBox;
			CheckBoxes.ItemSetting itemSetting;
			itemSetting=this.get_Item(key);
			if(itemSetting!=null)
			{
				checkBox=itemSetting.CheckBox;
				if(checkBox!=null)
				{
					checkBox.Enabled=value;
				}
			}
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// The indexer reads and writes CheckBox.Visible, and it is exposed under the name Visible
		/// to callers that use named indexers.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Visible")]
		public bool this[string key]
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				System.Windows.Forms.CheckBox checkBox;
				CheckBoxes.ItemSetting itemSetting;
				bool result;
				itemSetting=this.get_Item(key);
				if(itemSetting!=null)
				{
					checkBox=itemSetting.CheckBox;
					if(checkBox!=null)
					{
						result=checkBox.Visible;
						GC.KeepAlive(this);
						return result;
					}
				}
				GC.KeepAlive(this);
				return false;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				System.Windows.Forms.CheckBox checkBox;
				CheckBoxes.ItemSetting itemSetting;
				itemSetting=this.get_Item(key);
				if(itemSetting!=null)
				{
					checkBox=itemSetting.CheckBox;
					if(checkBox!=null)
					{
						checkBox.Visible=value;
					}
				}
				GC.KeepAlive(this);
				return;
			}
		}
		/// <summary>
		/// Despite the name, it lists the Name of every real check box in list order, whatever its
		/// checked state. Blanks are skipped, and each call builds a new list.
		/// </summary>
		public System.Collections.Generic.List<string> CheckKeys
		{
			get
			{
				System.Windows.Forms.CheckBox checkBox;
				System.Collections.Generic.List<string> result;
				System.Collections.Generic.List<CheckBoxes.ItemSetting>.Enumerator it;
				result=new System.Collections.Generic.List<string>();
				it=this.itemSettings.GetEnumerator();
				if(it.MoveNext())
				{
					do
					{
						checkBox=it.Current.CheckBox;
						if(checkBox!=null)
						{
							result.Add(checkBox.Name);
						}
					}
					while(it.MoveNext());
				}
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// Setting the value does not start a new layout, so it takes effect on the next OnLayout.
		/// </summary>
		[DefaultValue(0)]
		[Localizable(true)]
		[Description("列方向のチェックボックス間の間隔を設定します。")]
		[Browsable(true)]
		public int BlankSizeOfColumn
		{
			get
			{
				return this.blankSizeOfColumn;
			}
			set
			{
				this.blankSizeOfColumn=value;
				return;
			}
		}
		/// <summary>
		/// The box's Name is set to the key so that RemoveCheckBox can find it through
		/// Controls.RemoveByKey. The 60x22 size is replaced by OnLayout. The key is not checked for
		/// duplicates.
		/// </summary>
		public void AddCheckBox(string key, string text, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool @checked, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isPenetrate)
		{
			System.Windows.Forms.CheckBox checkBox;
			CheckBoxes.ItemSetting itemSetting;
			checkBox=new System.Windows.Forms.CheckBox();
			checkBox.Name=key;
			checkBox.Text=text;
			checkBox.Checked=@checked;
			checkBox.UseVisualStyleBackColor=true;
			checkBox.Size=new System.Drawing.Size(60,22);
			this.Controls.Add(checkBox);
			itemSetting=new CheckBoxes.ItemSetting();
			itemSetting.Key=key;
			itemSetting.CheckBox=checkBox;
			itemSetting.IsPenetrate=isPenetrate;
			this.itemSettings.Add(itemSetting);
			GC.KeepAlive(this);
			return;
		}
		public void AddCheckBox(string key, string text, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool @checked)
		{
			this.AddCheckBox(key,text,@checked,false);
		}
		/// <summary>
		/// A blank has no control, but it still takes one row slot in OnLayout, which leaves a gap
		/// in its column.
		/// </summary>
		public void AddBlank(string key)
		{
			CheckBoxes.ItemSetting itemSetting;
			itemSetting=new CheckBoxes.ItemSetting();
			itemSetting.Key=key;
			this.itemSettings.Add(itemSetting);
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// Removes the control by name and then only the first list entry with that key. For a
		/// blank, only the list entry exists.
		/// </summary>
		public void RemoveCheckBox(string key)
		{
			this.Controls.RemoveByKey(key);
			for(int i=0;i<this.itemSettings.Count;i++)
			{
				if(this.itemSettings[i].Key==key)
				{
					this.itemSettings.RemoveAt(i);
					break;
				}
			}
			GC.KeepAlive(this);
			return;
		}
		public void SetCheckAll([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
		{
			System.Windows.Forms.CheckBox checkBox;
			System.Collections.Generic.List<CheckBoxes.ItemSetting>.Enumerator it;
			it=this.itemSettings.GetEnumerator();
			if(it.MoveNext())
			{
				do
				{
					checkBox=it.Current.CheckBox;
					if(checkBox!=null)
					{
						checkBox.Checked=value;
					}
				}
				while(it.MoveNext());
			}
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// Scales the column gap by the horizontal factor. For example, a gap of 10 at a factor of
		/// 1.5 becomes Math.Round(15.0), which is 15.
		/// </summary>
		protected override void ScaleControl(System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
		{
			double width;
			base.ScaleControl(factor,specified);
			this.scaleFactor=factor;
			width=factor.Width;
			this.blankSizeOfColumn=((int)System.Math.Round((float)this.blankSizeOfColumn*width));
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// Places the items column by column. The row count comes from the control height divided
		/// by the row height, and each column is as wide as its widest box that is not a penetrate
		/// item, plus blankSizeOfColumn.
		/// </summary>
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs e)
		{
			System.Windows.Forms.CheckBox checkBox;
			int NumberOfRows;
			System.Windows.Forms.VisualStyles.CheckBoxState state;
			System.Drawing.Size size;
			System.Drawing.Size checkBoxSize;
			int columnCount;
			int iItemSetting;
			float rowTop;
			int maxWidth;
			float columnLeft;
			base.OnLayout(e);
			// The row height is 22 scaled by the vertical factor. scaleFactor stays (1,1)
			// until ScaleControl runs.
			float ch=((float)this.scaleFactor.Height*22f);
			NumberOfRows=((int)ValleLia.Math.Calc.RoundDown(((float)this.Height)/((double)ch),0));
			// When the control is shorter than one row, this skips all layout and so avoids a
			// division by zero below.
			if(NumberOfRows!=0)
			{
				// Ceiling division: with 3 rows and 7 items, 7/3 = 2 with remainder 1, which gives
				// 3 columns, the last holding one item.
				columnCount=this.itemSettings.Count/NumberOfRows;
				if(this.itemSettings.Count%NumberOfRows!=0)
				{
					columnCount=columnCount+1;
				}
				iItemSetting=0;
				columnLeft=0f;
				for(int i=0;i<columnCount;i++)
				{
					rowTop=0f;
					maxWidth=0;
					for(int iRow=0;iRow<NumberOfRows;iRow++)
					{
						// The last column may be only partly filled, so slots beyond the item
						// count are skipped.
						if(iItemSetting<this.itemSettings.Count)
						{
							ValleLia.Forms.Controls.CheckBoxes.ItemSetting itemSetting=this.itemSettings[iItemSetting];
							checkBox=itemSetting.CheckBox;
							if(checkBox!=null)
							{
								Graphics graphics=checkBox.CreateGraphics();
								System.Drawing.Point mm;
								int locationY;
								float checkBoxWidth;
								size=ControlPaint.MeasureTextItem(checkBox.Text,checkBox.Font);
								checkBoxWidth=((float)size.Width);
								state=System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
								CheckState cm=checkBox.CheckState;
								switch(cm)
								{
									case CheckState.Unchecked:
										state=System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
										break;
									case CheckState.Checked:
										state=System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
										break;
									case CheckState.Indeterminate:
										state=System.Windows.Forms.VisualStyles.CheckBoxState.MixedNormal;
										break;
								}
								checkBoxSize=System.Windows.Forms.CheckBoxRenderer.GetGlyphSize(graphics,state);
								// The width is 16 scaled pixels, plus the glyph width, plus the
								// text width. At a factor of 1, with a glyph 13 wide and text 40
								// wide, that is 69.
								checkBoxWidth=((float)(this.scaleFactor.Width*16d+checkBoxSize.Width+checkBoxWidth));
								size.Width=((int)checkBoxWidth);
								size.Height=((int)ch);
								if(graphics!=null)
								{
									graphics.Dispose();
								}
								locationY=((int)ValleLia.Math.Calc.Round(((double)rowTop),0));
								mm=new System.Drawing.Point(((int)ValleLia.Math.Calc.Round(((double)columnLeft),0)),locationY);
								checkBox.Location=mm;
								checkBox.Size=size;
								// A penetrate box is still placed and sized, but it does not widen
								// the column, so the next column can start inside it.
								if(!itemSetting.IsPenetrate)
								{
									if(maxWidth<size.Width)
									{
										maxWidth=size.Width;
									}
								}
							}
							// Blanks reach this line too, so they take up a row.
							rowTop=((float)((double)rowTop+(double)ch));
							iItemSetting=iItemSetting+1;
						}
					}
					// The next column starts after this column's widest counted box plus the gap.
					// If a column holds only blanks or penetrate items, the column advances by the
					// gap alone.
					columnLeft=((float)(((float)(this.blankSizeOfColumn+maxWidth))+(double)columnLeft));
				}
			}
			GC.KeepAlive(this);
			return;
		}
		/// <summary>
		/// ReleaseResources is empty, so disposing comes down to the base dispose, which the
		/// finally block runs even if the release throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					this.ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
