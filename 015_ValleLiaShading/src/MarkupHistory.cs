/*
 * Holds a command kind and a list of markup items, deep-copies them, and saves or loads them
 * through a string-keyed dictionary reader and writer. Write stores the item count, then each
 * item's name under an indexed key, and hands the item its own key prefix built from that name.
 * Read turns each stored name back into a concrete item type and reads it from the matching
 * prefix, so both sides must build prefixes the same way.
 */
using System;
using System.Collections.Generic;

using ValleLia.Tools;

namespace ValleLia.Shading

{
	public class MarkupHistory
	{
		public enum CommandType
		{
			None = 0,
			Add,
			Remove,
			Edit,
			Sort
		}
		
		public CommandType             Command;
		public List<MarkupItem>        Items;
		
		#region constructor
		public MarkupHistory()
		{
		}
		#endregion constructor
		
		/// <summary>
		/// Makes a deep copy: each item is cloned, so editing the copy's items leaves this entry's
		/// items alone. A null item list stays null in the copy.
		/// </summary>
		public MarkupHistory Clone()
		{
			MarkupHistory mH = new MarkupHistory();
			
			mH.Command      = this.Command;
			
			if(this.Items   != null)
			{
				mH.Items    = new List<MarkupItem>();
				
				foreach (MarkupItem mi in this.Items)
					mH.Items.Add(mi.Clone());
			}
			else
				mH.Items    = null;
			
			GC.KeepAlive(this);
			
			return mH;
		}
		
		#region read/write
		/// <summary>
		/// Items must already be non-null, because its contents are cleared and replaced.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			// command type
			reader.ReadEnum<CommandType>(key + "CommandType", ref Command);
			
			// items
			MarkupItem item;
			int        nItems  = 0, i;
			
			string markupItemName = null;
			
			Items.Clear();
			
			reader.ReadInt32(key + "ItemCount", ref nItems);
			// Entries with an empty or unknown name are skipped, so the list can end up shorter
			// than ItemCount. Indices still follow the stored positions, so the prefixes match
			// what Write produced.
			for(i=0; i<nItems; i++)
			{
				markupItemName = "";
				reader.ReadString(key + "ItemName." + i, ref markupItemName);
				
				if(! string.IsNullOrEmpty(markupItemName))
				{
					if (markupItemName == "Line")
					{
						item = new MarkupLineItem();
						item.Read(reader, key + "MarkupLineItem." + i + ".");
					}
					else if (markupItemName == "Ellipse")
					{
						item = new MarkupEllipseItem();
						item.Read(reader, key + "MarkupEllipseItem." + i + ".");
					}
					else if (markupItemName == "Rectangle")
					{
						item = new MarkupRectangleItem();
						item.Read(reader, key + "MarkupRectangleItem." + i + ".");
					}
					else if (markupItemName == "RoundedRectangle")
					{
						item = new MarkupRoundedRectangleItem();
						item.Read(reader, key + "MarkupRoundedRectangleItem." + i + ".");
					}
					else if (markupItemName == "Arrow")
					{
						item = new MarkupArrowItem();
						item.Read(reader, key + "MarkupArrowItem." + i + ".");
					}
					else if (markupItemName == "LargeArrow")
					{
						item = new MarkupLargeArrowItem();
						item.Read(reader, key + "MarkupLargeArrowItem." + i + ".");
					}
					else if (markupItemName == "Cloud")
					{
						item = new MarkupCloudItem();
						item.Read(reader, key + "MarkupCloudItem." + i + ".");
					}
					else if (markupItemName == "Text" || markupItemName == "LineText")
					{
						// "LineText" entries load as text items from the same "MarkupTextItem"
						// prefix that ItemKeyName gives them on write.
						item = new MarkupTextItem();
						item.Read(reader, key + "MarkupTextItem." + i + ".");
					}
					else
					{
						item = null;
					}
					
					if(item != null)
						Items.Add(item);
				}
			}
			
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Items must be non-null. Each item's keys are prefixed with its class name and index, for
		/// example key + "MarkupLineItem.2.".
		/// </summary>
		public void Write(DictionaryWriter writer, string key)
		{
			MarkupHistory.CommandType localCommand = this.Command;
			
			// command type
			writer.WriteEnum<CommandType>(key + "CommandType", localCommand);
			
			// items
			writer.WriteInt32(key + "ItemCount", this.Items.Count);
			string				markupPropName;
			List<MarkupItem>	localitems;
			int i = 0;
			
			// The count check keeps an empty list from running the loop body, so only the command
			// and a count of 0 are written.
			if (0 < Items.Count)
				do {
					localitems = this.Items;
					writer.WriteString(key + "ItemName." + i, localitems[i].ItemName);
					markupPropName = ".";
					localitems     = this.Items;
					// For example, item 1 named "LineText" has its fields written under key +
					// "MarkupTextItem.1.".
					this.Items[i].Write(writer, key +
					                    ItemKeyName(localitems[i].ItemName) + markupPropName + i + markupPropName);
					i++;
				} while (i < Items.Count);
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Maps an item name to its key segment. It must agree with the prefixes Read expects for
		/// each name.
		/// </summary>
		private static string ItemKeyName(string itemName)
		{
			if (itemName == "LineText")
				return "MarkupTextItem";
			return "Markup" + itemName + "Item";
		}
		#endregion read/write
	}
}
