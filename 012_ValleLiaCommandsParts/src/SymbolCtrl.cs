/*
 * Fills a tile list with the parts of every folder in the selected tree list, draws an icon for
 * each part and keeps one tile selected. OnInitializeCtrl builds the list and selects the default
 * part, or else the index saved under the parameters key. A selection change to a new part saves
 * that index, reads the part's size and resets the matrix. GetPartsItem finds the part through the
 * tile's Name, while AcquireParameters and UpdateParameters match tiles by their visible text.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Images = ValleLia.Application.Images;
using Point = System.Drawing.Point;
using View = System.Windows.Forms.View;

#endregion

namespace ValleLia.Commands.Parts
{
public class SymbolCtrl : SpotPartsControl
{
private ValleLia.Forms.Controls.ListView listView;
private Container components;
private double symbolSize;
 /// <summary>
 /// Last part handled by the selection handler, so reselecting the same part neither saves the
 /// index again nor resets the size.
 /// </summary>
 private PartsID partsIDBefore;

public SymbolCtrl()
{
InitializeComponent();
}

protected override void Dispose(bool disposing)
{
if (disposing && components != null)
{
components.Dispose();
}
base.Dispose(disposing);
}


private void InitializeComponent()
{
this.listView = new ValleLia.Forms.Controls.ListView();
SuspendLayout();

this.listView.AllowUserToAddRows = false;
this.listView.BorderStyle = BorderStyle.None;
this.listView.Dock = DockStyle.Fill;
this.listView.EnabledRowsMoveInsertByDragDrop = false;
this.listView.HideSelection = false;
this.listView.IntervalScrollByDragDrop = 100;
this.listView.Location = new Point(0, 0);
this.listView.MultiSelect= false;
this.listView.Name = "listView";
this.listView.OwnerDraw= true;
this.listView.RowsDownButton = null;
this.listView.RowsUpButton = null;
this.listView.Size = new Size(598, 448);
this.listView.TabIndex = 9;
this.listView.TileSize = new Size(260, 44);
this.listView.UseCompatibleStateImageBehavior = false;
this.listView.View = View.Tile;
this.listView.SelectedIndexChanged += new EventHandler(this.listView_SelectedIndexChanged);
this.listView.MouseDoubleClick += new MouseEventHandler(this.listView_MouseDoubleClick);

this.AutoScaleDimensions = new SizeF(96F, 96F);
this.AutoScaleMode = AutoScaleMode.Dpi;
this.BackColor = Color.White;
this.BorderStyle = BorderStyle.FixedSingle;
this.Controls.Add(this.listView);
this.Name = "SymbolCtrl";
this.Size = new Size(598, 448);
this.ResumeLayout(false);
}

public override string CtrlType
{
get { return "Ctrl"; }
}


public override void OnInitializeCtrl()
{
// Starting size until a selected part supplies its own; GetSpotPartsParameters reports whichever
// value is current.
symbolSize = 5;
 partsIDBefore = null;

this.listView.SelectedItems.Clear();
this.listView.Items.Clear();
var images = new string[0];
this.listView.LargeImageList = Images.CreateLargeIconList(images);
var treeList = Arg.SelectTreeList;
if (treeList != null)
{
var isSelect = false;
for (int i = 0; i < treeList.TreeItemCount; i++)
{
var treeItem = treeList.get_TreeItem(i);
var info = GetPartsSpotInfo();

var folder = Arg.LoadPartsSheets.GetPartsFolder(treeItem.PartsID);
if (folder != null)
{
foreach (string itemID in folder.ItemIDs)
{
var item = folder.GetPartsItem(itemID);
if (item != null)
{
var isDraw = "TRUE";
// Parts whose property here equals "TRUE" are skipped and get no tile.
if (item.GetPropertyValue("部材配置の非表示") == isDraw)
{
continue;
}

var listViewItem = new ListViewItem();
listViewItem.Name = item.PartsID.FullID;
listViewItem.Text = item.ItemName;

var matrix = info.GetDefaultMatrix();
var bitmap = Arg.Command.CreateLargeIconBitmap(item, false, matrix);
if (bitmap != null)
{
// Keys count up from the current image total: with 3 images the next key is "Image4".
int count = listView.LargeImageList.Images.Count + 1;
listViewItem.ImageKey = string.Format("Image{0}", count);
listView.LargeImageList.Images.Add(listViewItem.ImageKey, bitmap);

}

this.listView.Items.Add(listViewItem);
if (item.PartsID.IsEqual(Arg.DefaultPartsID))
{
var index = this.listView.Items.Count - 1;
this.listView.SelectedIndices.Add(index);
isSelect= true;
}
}
}
}

}
if (!isSelect)
{
if (this.listView.Items.Count > 0)
{
string postKey = ".SymbolIndex";
string key = Arg.ParametersKeyList + postKey;
int index =Parameters.GetInt32(key, 0);
// A saved index outside the list falls back to the first tile, so a saved 7 with 5 tiles gives 0.
if (index <0|| index>=this.listView.Items.Count)
{
index = 0;
}
this.listView.SelectedIndices.Add(index);
}
}
}


}

public override SettingsProvider GetSpotPartsParameters()
{
var sp = new SettingsProvider();
sp.set_Double("サイズ",symbolSize);
return sp;
}

public override PartsItem GetPartsItem()
{
if (listView.SelectedItems.Count > 0)
{
// The tile's Name holds the part's full ID, set when the list was built.
string itemID = listView.SelectedItems[0].Name;

var result = Arg.LoadPartsSheets.GetPartsItem(itemID);
return result;
}

return null;
}


public override PartsSpotInfo GetPartsSpotInfo()
{
var result = PartsSpotInfo.DefaultSymbolInfo;
return result;
}


public override void AcquireParameters(string prmKey)
{

string key = prmKey + "ItemName";
var defaultItemName = "";
var spotName = Parameters.GetString(key,defaultItemName);

for (int i = 0; i < this.listView.Items.Count; i++)
{
// The stored value is the tile's item name. Every tile that matches gets selected, and the last
// one wins.
if (spotName == this.listView.Items[i].Text)
{
this.listView.Items[i].Selected=true;
}
}
}


public override void UpdateParameters(string prmKey)
{

// In edit mode the stored item name is left as it was.
if (!Arg.IsEdit)
{

if (this.listView.SelectedItems.Count > 0)
{
string key = prmKey + "ItemName";
Parameters.set_String( key,this.listView.SelectedItems[0].Text);
}

}
}

public override StringCollection IsValid()
{
var messageList = new StringCollection();
if (this.GetPartsItem() == null)
{
messageList.Add(string.Format("{0}が選択されていません。", this.Arg.SelectTreeList.Name));

}
return messageList;
}

public override Image GetButtonImage()
{
if (this.listView.SelectedItems.Count > 0)
{
if (this.listView.LargeImageList != null)
{
// Tiles whose bitmap could not be drawn have no image key, so they give no image.
if (this.listView.LargeImageList.Images.ContainsKey(this.listView.SelectedItems[0].ImageKey))
{
return listView.LargeImageList.Images[this.listView.SelectedItems[0].ImageKey];
}
}

return null;
}

return null;
}


/// <summary>
/// Returns the first tree item in the same folder as the selected part, or null when nothing is
/// selected or no folder matches.
/// </summary>
private SpotPartsTreeItem GetSelectTreeItem()

{
var partsItem = GetPartsItem();
SpotPartsTreeItem selectTreeItem = null;

var treeList = Arg.SelectTreeList;
if (treeList != null && partsItem != null)
{

for (int i = 0; i < treeList.TreeItemCount; i++)
{
var item = treeList.get_TreeItem(i);
if (item!= null && item.PartsID.FolderFullID == partsItem.PartsID.FolderFullID)
{
selectTreeItem = item;
break;
}
}


}


return selectTreeItem;

}

public void listView_SelectedIndexChanged(object sender, EventArgs e)
{
if (listView.SelectedItems.Count == 0)
{
return;
}

var item = this.GetPartsItem();

if (item != null)
{


if (!item.PartsID.IsEqual(this.partsIDBefore))
{
// The index is saved only outside edit mode, though the size and matrix are still updated.
if (!Arg.IsEdit)
{
string prmKey = ".SymbolIndex";
string key = Arg.ParametersKeyList + prmKey;
Parameters.set_Int32(key, listView.SelectedIndices[0]);

}
this.partsIDBefore = item.PartsID;
string symbolSizeKey = "記号サイズ";
// The part's size property is read with the current size as its default value.
this.symbolSize= StringConvert.ToDouble(item.GetPropertyValue(symbolSizeKey,this.symbolSize.ToString()));
this.ResetMatrix();
}


}

}


public void listView_MouseDoubleClick(object sender, MouseEventArgs e)
{
if (this.GetPartsItem() != null)
{
// Setting the parent's DialogResult closes the form when it is shown as a dialog.
this.ParentForm.DialogResult=DialogResult.OK;
}
}


}
}
