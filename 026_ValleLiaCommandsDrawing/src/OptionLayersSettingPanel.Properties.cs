/*
 * Exposes the panel's layer sets, held in layerCreateItems, through index-based accessors. The
 * selected index picks the current set, and the current-set properties either read that set's
 * layer infos and groups or copy new values into them. The indexer and get_LayerInfos return null
 * when the index is at or past the item count.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    public partial class OptionLayersSettingPanel : UserControl, ILocalSettingsLayerCreateItemsPanel, ISharingSettingsPanel
    {

        /// <summary>
        /// Reads and writes layerCreateItems.SelectedIndex directly, so setting it changes which
        /// set every Current property reaches.
        /// </summary>
        public int SelectedLayerSetIndex
        {
            get
            {
                return layerCreateItems.SelectedIndex;
            }
            set
            {
                layerCreateItems.SelectedIndex = value;
            }
        }

        public LayerCreateItem CurrentLayerCreateItem
        {
            get
            {
                return this[SelectedLayerSetIndex];
            }
        }

        [System.Runtime.CompilerServices.IndexerName("LayerCreateItem")]
        public LayerCreateItem this[int index]
        {
            get
            {
                // With 3 items, an index of 3 or higher returns null instead of reading Items.
                if (this.layerCreateItems.Items.Count <= index) 
                {
                    return null;
                }
                LayerCreateItem layer = this.layerCreateItems.Items[index];
                return layer;
            }
        }

        public LayerInfos CurrentLayerInfos
        { 
            get
            {
                return CurrentLayerCreateItem.LayerInfos;
            }
            set
            {
                // The current set keeps its own LayerInfos instance, and value is copied into it
                // rather than assigned.
                CurrentLayerCreateItem.LayerInfos.Copy(value);
            }
        } 

        public LayerGroups CurrentLayerGroups
        {
            get 
            {
                return CurrentLayerCreateItem.LayerGroups;
            }
            set
            {
                // The same rule applies to groups: the existing LayerGroups receives a copy of
                // value.
                CurrentLayerCreateItem.LayerGroups.Copy(value);
            }
        } 

        public LayerInfos get_LayerInfos(int index)
        {
            if (this.layerCreateItems.Items.Count <= index)
            {
                return null;
            }
            LayerInfos layerInfos = this.layerCreateItems.Items[index].LayerInfos;
            return layerInfos;
        }
    }
}
