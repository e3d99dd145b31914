/*
 * Maps a group key to a list of sheet and folder entries, each with a shape type, and stores the
 * whole map in one PartsJoint file. Entries are created only in Add, which makes a group on first
 * use and updates an existing sheet and folder pair instead of adding it twice. Load reads a fixed
 * file under the program folder and passes each record to Add, so it merges into what is already
 * held. Save writes the same counted, indexed keys. Both show errors in a message box and return
 * false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ValleLia.Databases
{
  [DefaultMember("Item")]
  public class PartsJointGroups : Dictionary<string, PartsJointGroup>
  {
    public PartsJointGroups()
    {
    }

    public void Add(string groupKey, string sheetID, string folderID, string shapeType)
    {
      PartsJointGroup entry = null;
      if (!TryGetValue(groupKey, out entry))
      {
        entry = new PartsJointGroup();
        this[groupKey] = entry;
      }
      PartsJointGroupItem partsJointGroupItem = null;
      // This is a linear search: adding (S1, F1, "A") and then (S1, F1, "B") leaves one entry
      // whose ShapeType is "B".
      foreach (PartsJointGroupItem groupItem in entry)
      {
        if (groupItem.SheetID == sheetID && groupItem.FolderID == folderID)
        {
          partsJointGroupItem = groupItem;
          break;
        }
      }
      if (partsJointGroupItem == null)
      {
        partsJointGroupItem = new PartsJointGroupItem();
        entry.Add(partsJointGroupItem);
      }
      partsJointGroupItem.SheetID = sheetID;
      partsJointGroupItem.FolderID = folderID;
      partsJointGroupItem.ShapeType = shapeType;
    }

    public bool Load(string partsProgramFolder)
    {
      bool result = false;
      FileStream fileStream = null;
      try
      {
        // The folder is joined by plain concatenation, so it must end with a path separator.
        string text = partsProgramFolder + "Files\\PartsJointGroups.PartsJoint";
        // A missing file is not an error: nothing is loaded and false is returned.
        if (File.Exists(text))
        {
          fileStream = new FileStream(text, FileMode.Open, FileAccess.Read);
          PartsSheetReader partsSheetReader = new PartsSheetReader(fileStream);
          partsSheetReader.ReadOld();
          int groupCount = 0;
          partsSheetReader.ReadInt32("Count", ref groupCount);
          for (int groupIndex = 0; groupIndex < groupCount; ++groupIndex)
          {
            string key = "";
            partsSheetReader.ReadString("Group." + groupIndex, ref key);
            int itemCount = 0;
            partsSheetReader.ReadInt32("Count." + groupIndex, ref itemCount);
            for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
            {
              string shapeType = "";
              string sheetID = "";
              string folderID = "";
              // Keys carry the group and item positions: the third item of the second group is
              // stored under "ShapeType.1.2".
              partsSheetReader.ReadString("ShapeType." + groupIndex + "." + itemIndex, ref shapeType);
              partsSheetReader.ReadString("SheetID." + groupIndex + "." + itemIndex, ref sheetID);
              partsSheetReader.ReadString("FolderID." + groupIndex + "." + itemIndex, ref folderID);
              this.Add(key, sheetID, folderID, shapeType);
            }
          }
          result = true;
        }
      }
      catch (Exception ex)
      {
        string title = "PartsJointGroups::Load";
        ValleLia.Application.MessageBox.ShowError(ex.Message, title);
        result = false;
      }
      finally
      {
        // The stream is closed whether reading succeeded or threw.
        if (fileStream != null)
        {
          fileStream.Close();
          fileStream.Dispose();
        }
      }
      return result;
    }

    public bool Save(string path)
    {
      bool result = false;
      FileStream fileStream = null;
      try
      {
        fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
        PartsSheetWriter partsSheetWriter = new PartsSheetWriter(fileStream);
        // Groups are numbered from 0 in key enumeration order, which gives the indices Load loops
        // over.
        partsSheetWriter.WriteInt32("Count", this.Count);
        int num = 0;
        foreach (string key in this.Keys)
        {
          partsSheetWriter.WriteString("Group." + num, key);
          PartsJointGroup partsJointGroup = this[key];
          partsSheetWriter.WriteInt32("Count." + num, partsJointGroup.Count);
          for (int index = 0; index < partsJointGroup.Count; ++index)
          {
            PartsJointGroupItem partsJointGroupItem = partsJointGroup[index];
            string shapeType = partsJointGroupItem.ShapeType;
            partsSheetWriter.WriteString("ShapeType." + num + "." + index, shapeType);
            string sheetId = partsJointGroupItem.SheetID;
            partsSheetWriter.WriteString("SheetID." + num + "." + index, sheetId);
            string folderId = partsJointGroupItem.FolderID;
            partsSheetWriter.WriteString("FolderID." + num + "." + index, folderId);
          }
          ++num;
        }
        // WriteOld runs only after every value is written, the mirror of Load calling ReadOld
        // before reading.
        partsSheetWriter.WriteOld();
        result = true;
      }
      catch (Exception ex)
      {
        string title = "PartsJointGroups::Save";
        ValleLia.Application.MessageBox.ShowError(ex.Message, title);
        result = false;
      }
      finally
      {
        if (fileStream != null)
        {
          fileStream.Close();
          fileStream.Dispose();
        }
      }
      return result;
    }
  }
}
