/*
 * Keeps the sleeve size tables for pipes, refrigerant pipes, ducts and electrical runs, and
 * answers size lookups against them. Pipe, refrigerant, duct and spiral duct tables are held in
 * lists. For each of these, an allocation object maps a purpose name (or refrigerant type) plus a
 * target to an index into the matching list. Every other category has exactly one table. Load
 * rebuilds all of it from "SleeveSizeListSettings." keys, or converts a SleeveSizeSettings object
 * when the flag is unset and a SleeveSetting key exists. Save writes the same keys back and then
 * sets the flag.
 */
using System;
using System.Windows.Forms;
using System.Net.Http;
using System.Collections.Generic;
using System.Xml.Serialization;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using SpreadsheetGear;

using ValleLia.Tools;


namespace ValleLia.Tools
{
    public class SleeveSizeListSettings
    {
        /// <summary>
        /// A table's position in this list is the index that the allocation stores, so reordering
        /// the list changes which table each purpose and target resolves to.
        /// </summary>
        private List<SleeveSizeList> pipeSleeveSizeLists;
        private List<SleeveSizeList> pipeRefrigerantSleeveSizeLists;
        /// <summary>
        /// Single-table categories are used directly, with no allocation. These fields are only
        /// ever assigned new objects, here and in the conversion, so the lookups below never
        /// receive null.
        /// </summary>
        private SleeveSizeList pipeFireproofSleeveSizeList;
        private List<SleeveSizeList> ductSleeveSizeLists;
        private List<SleeveSizeList> ductSpiralSleeveSizeLists;
        private SleeveSizeList ductRectCardboardSleeveSizeList;
        private SleeveSizeList ductPolygonCardboardSleeveSizeList;
        private SleeveSizeList elRackSleeveSizeList;
        private SleeveSizeList elLacewaySleeveSizeList;
        private SleeveSizeList elDuctSleeveSizeList;
        private SleeveSizeList elBusductSleeveSizeList;
        private SleeveSizeList elPipeSleeveSizeList;
        private SleeveSizeList elCablePipeSleeveSizeList;
        /// <summary>
        /// Each allocation maps a name and a SleeveSizeListTarget to an index into the list of the
        /// same category.
        /// </summary>
        private SleeveSizeListAllocation pipeSleeveSizeListAllocation;
        private SleeveSizeListAllocation pipeRefrigerantSleeveSizeListAllocation;
        private SleeveSizeListAllocation ductSleeveSizeListAllocation;
        private SleeveSizeListAllocation ductSpiralSleeveSizeListAllocation;

        /// <summary>
        /// The member name, obtained through ToString, is the key passed to the refrigerant
        /// allocation. Renaming a member therefore changes which stored entries it matches.
        /// </summary>
        public enum RefrigerantType
        {
            SinglePipe,
            TwoPipe,
            ThreePipe
        }

        /// <summary>
        /// Creates every list, table and allocation up front, so Load can clear them without null
        /// checks and lookups work before any Load.
        /// </summary>
        public SleeveSizeListSettings()
        {
            this.pipeSleeveSizeLists = new List<SleeveSizeList>();
            this.pipeRefrigerantSleeveSizeLists = new List<SleeveSizeList>();
            this.ductSleeveSizeLists = new List<SleeveSizeList>();
            this.ductSpiralSleeveSizeLists = new List<SleeveSizeList>();

            this.pipeFireproofSleeveSizeList = new SleeveSizeList();
            this.ductRectCardboardSleeveSizeList = new SleeveSizeList();
            this.ductPolygonCardboardSleeveSizeList = new SleeveSizeList();
            this.elRackSleeveSizeList = new SleeveSizeList();
            this.elLacewaySleeveSizeList = new SleeveSizeList();
            this.elDuctSleeveSizeList = new SleeveSizeList();
            this.elBusductSleeveSizeList = new SleeveSizeList();
            this.elPipeSleeveSizeList = new SleeveSizeList();
            this.elCablePipeSleeveSizeList = new SleeveSizeList();

            this.pipeSleeveSizeListAllocation = new SleeveSizeListAllocation();
            this.pipeRefrigerantSleeveSizeListAllocation = new SleeveSizeListAllocation();
            this.ductSleeveSizeListAllocation = new SleeveSizeListAllocation();
            this.ductSpiralSleeveSizeListAllocation = new SleeveSizeListAllocation();
        }
        /// <summary>
        /// The getters return the live objects rather than copies, and edits made through them are
        /// what Save writes. The conversion path replaces the single-table objects, so a reference
        /// taken earlier keeps pointing at the old, cleared table.
        /// </summary>
        public List<SleeveSizeList> PipeSleeveSizeLists
        {
            get { return this.pipeSleeveSizeLists; }
        }
        public List<SleeveSizeList> PipeRefrigerantSleeveSizeLists
        {
            get { return this.pipeRefrigerantSleeveSizeLists; }
        }
        public SleeveSizeList PipeFireproofSleeveSizeList
        {
            get { return this.pipeFireproofSleeveSizeList; }
        }
        public List<SleeveSizeList> DuctSleeveSizeLists
        {
            get { return this.ductSleeveSizeLists; }
        }
        public List<SleeveSizeList> DuctSpiralSleeveSizeLists
        {
            get { return this.ductSpiralSleeveSizeLists; }
        }
        public SleeveSizeList DuctRectCardboardSleeveSizeList
        {
            get { return this.ductRectCardboardSleeveSizeList; }
        }
        public SleeveSizeList DuctPolygonCardboardSleeveSizeList
        {
            get { return this.ductPolygonCardboardSleeveSizeList; }
        }
        public SleeveSizeList ElRackSleeveSizeList
        {
            get { return this.elRackSleeveSizeList; }
        }
        public SleeveSizeList ElLacewaySleeveSizeList
        {
            get { return this.elLacewaySleeveSizeList; }
        }
        public SleeveSizeList ElDuctSleeveSizeList
        {
            get { return this.elDuctSleeveSizeList; }
        }
        public SleeveSizeList ElBusductSleeveSizeList
        {
            get { return this.elBusductSleeveSizeList; }
        }
        public SleeveSizeList ElPipeSleeveSizeList
        {
            get { return this.elPipeSleeveSizeList; }
        }
        public SleeveSizeList ElCablePipeSleeveSizeList
        {
            get { return this.elCablePipeSleeveSizeList; }
        }
        public SleeveSizeListAllocation PipeSleeveSizeListAllocation
        {
            get { return this.pipeSleeveSizeListAllocation; }
        }
        public SleeveSizeListAllocation PipeRefrigerantSleeveSizeListAllocation
        {
            get { return this.pipeRefrigerantSleeveSizeListAllocation; }
        }
        public SleeveSizeListAllocation DuctSleeveSizeListAllocation
        {
            get { return this.ductSleeveSizeListAllocation; }
        }
        public SleeveSizeListAllocation DuctSpiralSleeveSizeListAllocation
        {
            get { return this.ductSpiralSleeveSizeListAllocation; }
        }

        /// <summary>
        /// Everything is cleared first, so Load fully replaces the current state and the rebuilt
        /// list indices start at 0. Single tables are cleared in place through Items rather than
        /// replaced.
        /// </summary>
        public void Load(SettingsProvider settingsProvider)
        {
            this.pipeSleeveSizeLists.Clear();
            this.pipeRefrigerantSleeveSizeLists.Clear();
            this.pipeFireproofSleeveSizeList.Items.Clear();

            this.ductSleeveSizeLists.Clear();
            this.ductSpiralSleeveSizeLists.Clear();
            this.ductRectCardboardSleeveSizeList.Items.Clear();
            this.ductPolygonCardboardSleeveSizeList.Items.Clear();

            this.elRackSleeveSizeList.Items.Clear();
            this.elLacewaySleeveSizeList.Items.Clear();
            this.elDuctSleeveSizeList.Items.Clear();
            this.elBusductSleeveSizeList.Items.Clear();
            this.elPipeSleeveSizeList.Items.Clear();
            this.elCablePipeSleeveSizeList.Items.Clear();

            this.pipeSleeveSizeListAllocation.Clear();
            this.pipeRefrigerantSleeveSizeListAllocation.Clear();
            this.ductSleeveSizeListAllocation.Clear();
            this.ductSpiralSleeveSizeListAllocation.Clear();

            // Only Save writes this flag as true. While it is false and a SleeveSetting key
            // exists, the data comes from SleeveSizeSettings instead, and the rest of this method
            // is skipped.
            bool bSleeveSizeListSettings = false;
            settingsProvider.GetValue("SleeveSizeListSettings", ref bSleeveSizeListSettings);
            if (!bSleeveSizeListSettings && settingsProvider.ContainsKey("SleeveSetting.SettingName0")) {
                this.ConvertFromSleeveSizeSettings(settingsProvider);
                return;
            }

            // Each count starts at 0, so if the provider leaves it unchanged, no tables of that
            // kind are loaded. Table n is read from the prefix ending in ".n", as Save numbers
            // them; for example, a count of 3 reads Pipe.0, Pipe.1 and Pipe.2.
            int nPipeSleeveSizeListCount = 0;
            settingsProvider.GetValue("SleeveSizeListSettings.Pipe.Count", ref nPipeSleeveSizeListCount);
            for (int n = 0; n < nPipeSleeveSizeListCount; n++)
            {
                SleeveSizeList sleeveSizeList = new SleeveSizeList();
                sleeveSizeList.Load(
                    settingsProvider, 
                    "SleeveSizeListSettings.Pipe." + n.ToString());
                this.pipeSleeveSizeLists.Add(sleeveSizeList);
            }
            int nPipeRefrigerantSleeveSizeListCount = 0;
            settingsProvider.GetValue("SleeveSizeListSettings.PipeRefrigerant.Count", ref nPipeRefrigerantSleeveSizeListCount);
            for (int n = 0; n < nPipeRefrigerantSleeveSizeListCount; n++)
            {
                SleeveSizeList sleeveSizeList = new SleeveSizeList();
                sleeveSizeList.Load(
                    settingsProvider, 
                    "SleeveSizeListSettings.PipeRefrigerant." + n.ToString());
                this.pipeRefrigerantSleeveSizeLists.Add(sleeveSizeList);
            }
            // Single tables are always read from the ".0" prefix, and the ".Count" value that Save
            // writes for them is not read back here.
            this.pipeFireproofSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.PipeFireproof." + "0");

            int nDuctSleeveSizeListCount = 0;
            settingsProvider.GetValue("SleeveSizeListSettings.Duct.Count", ref nDuctSleeveSizeListCount);
            for (int n = 0; n < nDuctSleeveSizeListCount; n++)
            {
                SleeveSizeList sleeveSizeList = new SleeveSizeList();
                sleeveSizeList.Load(
                    settingsProvider, 
                    "SleeveSizeListSettings.Duct." + n.ToString());
                this.ductSleeveSizeLists.Add(sleeveSizeList);
            }
            int nDuctSpiralSleeveSizeListCount = 0;
            settingsProvider.GetValue("SleeveSizeListSettings.DuctSpiral.Count", ref nDuctSpiralSleeveSizeListCount);
            for (int n = 0; n < nDuctSpiralSleeveSizeListCount; n++)
            {
                SleeveSizeList sleeveSizeList = new SleeveSizeList();
                sleeveSizeList.Load(
                    settingsProvider, 
                    "SleeveSizeListSettings.DuctSpiral." + n.ToString());
                this.ductSpiralSleeveSizeLists.Add(sleeveSizeList);
            }
            this.ductRectCardboardSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.DuctRectCardboard.0");
            this.ductPolygonCardboardSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.DuctPolygonCardboard.0");

            this.elRackSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.ElRack.0");
            this.elLacewaySleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.ElLaceway.0");
            this.elDuctSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.ElDuct.0");
            this.elBusductSleeveSizeList.Load(
                settingsProvider,
                "SleeveSizeListSettings.ElBusduct.0");
            this.elPipeSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.ElPipe.0");
            this.elCablePipeSleeveSizeList.Load(
                settingsProvider, 
                "SleeveSizeListSettings.ElCablePipe.0");


            // Allocations hold plain indices. An index beyond a list's count is not checked here;
            // it only yields no table later, at lookup.
            this.pipeSleeveSizeListAllocation.Load(
                settingsProvider, 
                "SleeveSizeListSettings.Allocation.Pipe");
            this.pipeRefrigerantSleeveSizeListAllocation.Load(
                settingsProvider, 
                "SleeveSizeListSettings.Allocation.PipeRefrigerant");
            this.ductSleeveSizeListAllocation.Load(
                settingsProvider, 
                "SleeveSizeListSettings.Allocation.Duct");
            this.ductSpiralSleeveSizeListAllocation.Load(
                settingsProvider, 
                "SleeveSizeListSettings.Allocation.DuctSpiral");

        }
        /// <summary>
        /// Each list count is written before its tables, so Load knows how many ".n" prefixes to
        /// read back.
        /// </summary>
        public void Save(SettingsProvider settingsProvider)
        {
            int nPipeSleeveSizeListCount = this.pipeSleeveSizeLists.Count;
            settingsProvider.SetValue("SleeveSizeListSettings.Pipe.Count", nPipeSleeveSizeListCount);
            for (int n = 0; n < this.pipeSleeveSizeLists.Count; n++)
            {
                this.pipeSleeveSizeLists[n].Save(
                    settingsProvider, 
                    "SleeveSizeListSettings.Pipe."+n.ToString()
                    );
            }
            int nPipeRefrigerantSleeveSizeListCount = this.pipeRefrigerantSleeveSizeLists.Count;
            settingsProvider.SetValue("SleeveSizeListSettings.PipeRefrigerant.Count", nPipeRefrigerantSleeveSizeListCount);
            for (int n = 0; n < this.pipeRefrigerantSleeveSizeLists.Count; n++)
            {
                this.pipeRefrigerantSleeveSizeLists[n].Save(
                    settingsProvider, 
                    "SleeveSizeListSettings.PipeRefrigerant." + n.ToString());
            }
            // Single tables are always written with a count of 1 and stored under ".0".
            settingsProvider.SetValue("SleeveSizeListSettings.PipeFireproof.Count", 1);
            this.pipeFireproofSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.PipeFireproof." + "0");

            int nDuctSleeveSizeListCount = this.ductSleeveSizeLists.Count;
            settingsProvider.SetValue("SleeveSizeListSettings.Duct.Count", nDuctSleeveSizeListCount);
            for (int n = 0; n < this.ductSleeveSizeLists.Count; n++)
            {
                this.ductSleeveSizeLists[n].Save(
                    settingsProvider, 
                    "SleeveSizeListSettings.Duct." + n.ToString());
            }
            int nDuctSpiralSleeveSizeListCount = this.ductSpiralSleeveSizeLists.Count;
            settingsProvider.SetValue("SleeveSizeListSettings.DuctSpiral.Count", nDuctSpiralSleeveSizeListCount);
            for (int n = 0; n < this.ductSpiralSleeveSizeLists.Count; n++)
            {
                this.ductSpiralSleeveSizeLists[n].Save(
                    settingsProvider, 
                    "SleeveSizeListSettings.DuctSpiral." + n.ToString());
            }
            settingsProvider.SetValue("SleeveSizeListSettings.DuctRectCardboard.Count", 1);
            this.ductRectCardboardSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.DuctRectCardboard.0");
            settingsProvider.SetValue("SleeveSizeListSettings.DuctPolygonCardboard.Count", 1);
            this.ductPolygonCardboardSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.DuctPolygonCardboard.0");

            settingsProvider.SetValue("SleeveSizeListSettings.ElRack.Count", 1);
            this.elRackSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.ElRack.0");

            settingsProvider.SetValue("SleeveSizeListSettings.ElLaceway.Count", 1);
            this.elLacewaySleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.ElLaceway.0");

            settingsProvider.SetValue("SleeveSizeListSettings.ElDuct.Count", 1);
            this.elDuctSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.ElDuct.0");

            settingsProvider.SetValue("SleeveSizeListSettings.ElBusduct.Count", 1);
            this.elBusductSleeveSizeList.Save(
                settingsProvider,
                "SleeveSizeListSettings.ElBusduct.0");

            settingsProvider.SetValue("SleeveSizeListSettings.ElPipe.Count", 1);
            this.elPipeSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.ElPipe.0");

            settingsProvider.SetValue("SleeveSizeListSettings.ElCablePipe.Count", 1);
            this.elCablePipeSleeveSizeList.Save(
                settingsProvider, 
                "SleeveSizeListSettings.ElCablePipe.0");

            this.pipeSleeveSizeListAllocation.Save(
                settingsProvider, 
                "SleeveSizeListSettings.Allocation.Pipe");
            this.pipeRefrigerantSleeveSizeListAllocation.Save(
                settingsProvider,
                "SleeveSizeListSettings.Allocation.PipeRefrigerant");
            this.ductSleeveSizeListAllocation.Save(
                settingsProvider,
                "SleeveSizeListSettings.Allocation.Duct");
            this.ductSpiralSleeveSizeListAllocation.Save(
                settingsProvider,
                "SleeveSizeListSettings.Allocation.DuctSpiral");

            // The flag is set last, after all tables and allocations are written. On the next Load
            // it makes these keys take precedence over any SleeveSetting keys still present.
            settingsProvider.SetValue("SleeveSizeListSettings", true);
        }

        /// <summary>
        /// When no table is allocated for this name and target, or the index is out of range, the
        /// input size is returned unchanged. The pipe, circular duct, spiral duct, fireproof,
        /// polygon cardboard, electrical pipe and cable pipe lookups pass 50.0 as the last
        /// GetSleeveSize argument; the others pass 0.0.
        /// </summary>
        public double GetPipeSleeveSize(string name, SleeveSizeListTarget target, double size)
        {
            SleeveSizeList sleeveSizeList = this.GetPipeSleeveSizeList(name, target);
            if (sleeveSizeList == null)
            {
                return size;
            }
            double sleeveSize = sleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }

        /// <summary>
        /// Falls back to size1 when no table is allocated. For SinglePipe, size2 goes in as the
        /// third argument, 0.0 as the second, and outSize is unused. For TwoPipe and ThreePipe,
        /// size1, size2 and outSize are passed in order. For example, SinglePipe with sizes 20 and
        /// 10 calls GetSleeveSize(20, 0.0, 10, 50.0).
        /// </summary>
        public double GetPipeRefrigerantSleeveSize(
            RefrigerantType type,
            SleeveSizeListTarget target, 
            double size1, double size2, double outSize)
        {
            SleeveSizeList sleeveSizeList = this.GetPipeRefrigerantSleeveSizeList(type, target);
            if (sleeveSizeList == null)
            {
                return size1;
            }
            double sleeveSize;
            if (type == RefrigerantType.SinglePipe)
            {
                sleeveSize = sleeveSizeList.GetSleeveSize(size1, 0.0, size2, 50.0);
            }
            else
            {
                sleeveSize = sleeveSizeList.GetSleeveSize(size1, size2, outSize, 50.0);
            }
            return sleeveSize;
        }

        /// <summary>
        /// Fixed tables need no allocation lookup, so there is no fall-back to the input size, and
        /// the result depends only on the table itself.
        /// </summary>
        public double GetPipeFireproofSleeveSize(double size)
        {
            double sleeveSize = this.pipeFireproofSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }

        /// <summary>
        /// Plain duct lookups pass 0.0 as the last argument.
        /// </summary>
        public double GetDuctSleeveSize(string name, SleeveSizeListTarget target, double size)
        {
            SleeveSizeList sleeveSizeList = this.GetDuctSleeveSizeList(name, target);
            if (sleeveSizeList == null)
            {
                return size;
            }
            double sleeveSize = sleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 0.0);
            return sleeveSize;
        }
        /// <summary>
        /// Selects the duct table exactly as GetDuctSleeveSize does, and differs only in passing
        /// 50.0 as the last argument.
        /// </summary>
        public double GetDuctCircleSleeveSize(string name, SleeveSizeListTarget target, double size)
        {
            SleeveSizeList sleeveSizeList = this.GetDuctSleeveSizeList(name, target);
            if (sleeveSizeList == null)
            {
                return size;
            }
            double sleeveSize = sleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }
        /// <summary>
        /// Spiral ducts have their own tables and allocation, kept separate from the duct ones.
        /// </summary>
        public double GetDuctSpiralSleeveSize(string name, SleeveSizeListTarget target, double size)
        {
            SleeveSizeList sleeveSizeList = this.GetDuctSpiralSleeveSizeList(name, target);
            if (sleeveSizeList == null)
            {
                return size;
            }
            double sleeveSize = sleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }

        public double GetDuctRectCardboardSleeveSize(double size)
        {
            double sleeveSize = this.ductRectCardboardSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 0.0);
            return sleeveSize;
        }
        public double GetDuctPolygonCardboardSleeveSize(double size)
        {
            double sleeveSize = this.ductPolygonCardboardSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }

        /// <summary>
        /// The rack, laceway, duct and busduct lookups pass 0.0 as the last argument, while the
        /// pipe and cable pipe lookups below pass 50.0.
        /// </summary>
        public double GetElRackSleeveSize(double size)
        {
            double sleeveSize = this.elRackSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 0.0);
            return sleeveSize;
        }
        public double GetElLacewaySleeveSize(double size)
        {
            double sleeveSize = this.elLacewaySleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 0.0);
            return sleeveSize;
        }
        public double GetElDuctSleeveSize(double size)
        {
            double sleeveSize = this.elDuctSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 0.0);
            return sleeveSize;
        }
        public double GetElBusductSleeveSize(double size)
        {
            double sleeveSize = this.elBusductSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 0.0);
            return sleeveSize;
        }
        public double GeElPipeSleeveSize(double size)
        {
            double sleeveSize = this.elPipeSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }
        public double GetElCablePipeSleeveSize(double size)
        {
            double sleeveSize = this.elCablePipeSleeveSizeList.GetSleeveSize(size, 0.0, 0.0, 50.0);
            return sleeveSize;
        }

        /// <summary>
        /// Returns null, which callers turn into a pass-through of the input size, when the
        /// allocation gives a negative index or one past the end of the list. For example, index 3
        /// with three tables returns null.
        /// </summary>
        private SleeveSizeList GetPipeSleeveSizeList(string name, SleeveSizeListTarget target)
        {
            int index = this.pipeSleeveSizeListAllocation.GetIndex(name, target);
            if (index < 0 || index >= this.pipeSleeveSizeLists.Count)
            {
                return null;
            }
            SleeveSizeList result = this.pipeSleeveSizeLists[index];
            return result;
        }
        /// <summary>
        /// The allocation key is the enum member's name, such as "TwoPipe".
        /// </summary>
        private SleeveSizeList GetPipeRefrigerantSleeveSizeList(RefrigerantType type, SleeveSizeListTarget target)
        {
            int index = this.pipeRefrigerantSleeveSizeListAllocation.GetIndex(type.ToString(), target);
            if (index < 0 || index >= this.pipeRefrigerantSleeveSizeLists.Count)
            {
                return null;
            }
            SleeveSizeList result = this.pipeRefrigerantSleeveSizeLists[index];
            return result;
        }

        /// <summary>
        /// Applies the same range rule as for pipes; both duct lookups go through here.
        /// </summary>
        private SleeveSizeList GetDuctSleeveSizeList(string name, SleeveSizeListTarget target)
        {
            int index = this.ductSleeveSizeListAllocation.GetIndex(name, target);
            if (index < 0 || index >= this.ductSleeveSizeLists.Count)
            {
                return null;
            }
            SleeveSizeList result = this.ductSleeveSizeLists[index];
            return result;
        }
        private SleeveSizeList GetDuctSpiralSleeveSizeList(string name, SleeveSizeListTarget target)
        {
            int index = this.ductSpiralSleeveSizeListAllocation.GetIndex(name, target);
            if (index < 0 || index >= this.ductSpiralSleeveSizeLists.Count)
            {
                return null;
            }
            SleeveSizeList result = this.ductSpiralSleeveSizeLists[index];
            return result;
        }

        /// <summary>
        /// Runs right after Load has emptied every list, so the Add calls give the converted tables
        /// indices 0, 1 and so on, and the allocation indices set at the end refer to those
        /// positions. Nothing is written back here; the stored layout changes only when Save next
        /// runs.
        /// </summary>
        private void ConvertFromSleeveSizeSettings(SettingsProvider settingsProvider)
        {
            SleeveSizeSettings sleeveSizeSettings = new SleeveSizeSettings();
            sleeveSizeSettings.Load(settingsProvider);

            // Each of settings 0 to 16 becomes one table. The fixed Name labels its category, the
            // setting's Name moves to Remarks, and its MaxSizeValue becomes OffsetSize.
            for (int n = 0; n < 17; n++)
            {
                SleeveSizeSetting sleeveSizeSetting = sleeveSizeSettings[n];

                SleeveSizeList sleeveSizeList = new SleeveSizeList();

                // Several slots share a Name (0, 5 and 7; 6 and 8), so it is the list a table is
                // added to below, not its Name, that fixes its category.
                if (n == 0) sleeveSizeList.Name = "保温なし";
                else if (n == 1) sleeveSizeList.Name = "一般配管";
                else if (n == 2) sleeveSizeList.Name = "冷温水";
                else if (n == 3) sleeveSizeList.Name = "冷媒";
                else if (n == 4) sleeveSizeList.Name = "耐火二層管";
                else if (n == 5) sleeveSizeList.Name = "保温なし";
                else if (n == 6) sleeveSizeList.Name = "保温あり";
                else if (n == 7) sleeveSizeList.Name = "保温なし";
                else if (n == 8) sleeveSizeList.Name = "保温あり";
                else if (n == 9) sleeveSizeList.Name = "ダンボールダクト(矩形)";
                else if (n == 10) sleeveSizeList.Name = "ダンボールダクト(多角形)";
                else if (n == 11) sleeveSizeList.Name = "ケーブルラック";
                else if (n == 12) sleeveSizeList.Name = "レースウェイ";
                else if (n == 13) sleeveSizeList.Name = "ケーブルダクト";
                else if (n == 14) sleeveSizeList.Name = "バスダクト";
                else if (n == 15) sleeveSizeList.Name = "電線管";
                else if (n == 16) sleeveSizeList.Name = "ケーブル";

                sleeveSizeList.Remarks = sleeveSizeSetting.Name;
                sleeveSizeList.OffsetSize = sleeveSizeSetting.MaxSizeValue;

                // Each row's two keys and its size are copied in the order the setting holds them.
                foreach (SleevSize item in sleeveSizeSetting.SizeList)
                {
                    sleeveSizeList.Add(item.KeySize1, item.KeySize2, item.Size);
                }
                // Slots 0 to 2 become pipe tables 0 to 2, and slot 3 becomes refrigerant table 0.
                // Slots 5 and 6 become spiral duct tables 0 and 1, and slots 7 and 8 become duct
                // tables 0 and 1. The remaining slots replace the single-table fields with new
                // objects.
                if (n == 0 || n == 1 || n == 2)
                {
                    this.pipeSleeveSizeLists.Add(sleeveSizeList);
                }
                else if (n == 3)
                {
                    this.pipeRefrigerantSleeveSizeLists.Add(sleeveSizeList);
                }
                else if (n == 4)
                {
                    this.pipeFireproofSleeveSizeList = sleeveSizeList;
                }
                else if (n == 5 || n == 6)
                {
                    this.ductSpiralSleeveSizeLists.Add(sleeveSizeList);
                }
                else if (n == 7 || n == 8)
                {
                    this.ductSleeveSizeLists.Add(sleeveSizeList);
                }
                else if (n == 9)
                {
                    this.ductRectCardboardSleeveSizeList = sleeveSizeList;
                }
                else if (n == 10)
                {
                    this.ductPolygonCardboardSleeveSizeList = sleeveSizeList;
                }
                else if (n == 11)
                {
                    this.elRackSleeveSizeList = sleeveSizeList;
                }
                else if (n == 12)
                {
                    this.elLacewaySleeveSizeList = sleeveSizeList;
                }
                else if (n == 13)
                {
                    this.elDuctSleeveSizeList = sleeveSizeList;
                }
                else if (n == 14)
                {
                    this.elBusductSleeveSizeList = sleeveSizeList;
                }
                else if (n == 15)
                {
                    this.elPipeSleeveSizeList = sleeveSizeList;
                }
                else if (n == 16)
                {
                    this.elCablePipeSleeveSizeList = sleeveSizeList;
                }
            }

            // Each purpose picks index 0, 1 or 2 from its SizeSettingKind: two kind strings give
            // 1, a third gives 2, and any other value, including null, gives 0. That index is
            // stored for the purpose name under all five targets in the pipe, duct and spiral duct
            // allocations.
            foreach (SleevePurposeSetting sleevePurposeSetting in sleeveSizeSettings.SleevePurposeSettingList)
            {
               int nSizeListType = 0;
				if (sleevePurposeSetting.SizeSettingKind == "保温あり" || 
					sleevePurposeSetting.SizeSettingKind == "保温あり1"
					) {nSizeListType = 1;}
				if (sleevePurposeSetting.SizeSettingKind == "保温あり2"){nSizeListType = 2;}

				// The value is overwritten on every pass, so n 0 to 4 covers Beam, SteelBeam,
				// Wall, Floor and Other.
				SleeveSizeListTarget target = SleeveSizeListTarget.Beam;
				for (int n = 0; n < 5; n++)
				{
					if (n == 0) {target = SleeveSizeListTarget.Beam;}
					else if (n == 1) {target = SleeveSizeListTarget.SteelBeam;}
					else if (n == 2) {target = SleeveSizeListTarget.Wall;}
					else if (n == 3) {target = SleeveSizeListTarget.Floor;}
					else if (n == 4) {target = SleeveSizeListTarget.Other;}

					this.pipeSleeveSizeListAllocation.SetIndex(
						sleevePurposeSetting.PurposeName, target, nSizeListType);
					this.ductSleeveSizeListAllocation.SetIndex(
						sleevePurposeSetting.PurposeName, target, nSizeListType);
					this.ductSpiralSleeveSizeListAllocation.SetIndex(
						sleevePurposeSetting.PurposeName, target, nSizeListType);
				}
                
            }

			// Every refrigerant type, for all five targets, is pointed at index 0, the single
			// refrigerant table from slot 3. After conversion, the one-, two- and three-pipe
			// lookups therefore all share that table.
			for (int n = 0; n < 3; n++)
			{
				RefrigerantType type = RefrigerantType.SinglePipe;
				if (n == 0) {type = RefrigerantType.SinglePipe;}
				else if (n == 1) {type = RefrigerantType.TwoPipe;}
				else if (n == 2) {type = RefrigerantType.ThreePipe;}

				SleeveSizeListTarget target = SleeveSizeListTarget.Beam;
				for (int h = 0; h < 5; h++)
				{
					if (h == 0) {target = SleeveSizeListTarget.Beam;}
					else if (h == 1) {target = SleeveSizeListTarget.SteelBeam;}
					else if (h == 2) {target = SleeveSizeListTarget.Wall;}
					else if (h == 3) {target = SleeveSizeListTarget.Floor;}
					else if (h == 4) {target = SleeveSizeListTarget.Other;}

					this.pipeRefrigerantSleeveSizeListAllocation.SetIndex(
						type.ToString(), target, 0);
				}
			}


        }
    }
}
