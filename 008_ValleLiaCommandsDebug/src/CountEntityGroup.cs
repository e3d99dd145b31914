/*
 * Collects every design-symbol FacilityEntity that has a parts revision ID and groups them by the
 * full parts ID. It then writes two reports to the desktop. ok.log lists symbols whose parts sheet
 * is found in the cache for that sheet ID and revision, and ng.log lists those whose sheet is not
 * found. All the work happens in OnStart, which does not end the command; Enter ends it, and OnEnd
 * cancels pending entity updates.
 */
using System;
using System.IO;
using System.Collections.Generic;

using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using SNYK = System.Runtime.InteropServices.MarshalAsAttribute;
using UT = System.Runtime.InteropServices.UnmanagedType;
using DB = ValleLia.Databases;
using GD = System.Drawing.Graphics;

namespace ValleLia.Commands.Debug
{
    /// <summary>
    /// 設計記号の要素を部品シートの有無ごとに集計してログに出力するコマンド
    /// </summary>
    public class CountEntityGroup : Command
    {
        public CountEntityGroup()
        {
        }

        /// <summary>初期化</summary>
        /// <param name="cmd">コマンドラインで入力された文字列</param>
        /// <param name="args">入力された文字列を配列に変換</param>
        /// <param name="selectEntity">選択されている要素</param>
        [return: SNYK(UT.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }

        /// <summary>開始</summary>
        public override void OnStart()
        {
            // Both maps go from a parts FullID to the ID, design symbol name and type name of each
            // entity that uses it, and each entity goes into exactly one of them.
            var designSymbolDict = new Dictionary<string, List<Tuple<uint, string, string>>>();
            var noDesignSymbolDict = new Dictionary<string, List<Tuple<uint, string, string>>>();
            List<Tuple<uint, string, string>> entityList = null;
            List<Tuple<uint, string, string>> entityList2 = null;

            var entities = this.FindEntities();
            foreach (var e in entities)
            {
                var e2 = e as FacilityEntity;
                
                // Entities that are not FacilityEntity, are not design symbols or lack a parts
                // revision ID are skipped.
                if(e2 == null)
                {
                    continue;
                }

                if(!e2.IsDesignSymbol())
                {
                    continue;
                }

                if(string.IsNullOrEmpty(e2.DesignSymbolPartsRevID))
                {
                    continue;
                }
                
                // The sheet ID comes from the parsed parts ID, but the lookup uses the entity's
                // own revision. Entities sharing a FullID can therefore land in both logs if their
                // revisions differ.
                var partsID = new PartsID(e2.DesignSymbolPartsID);
                var sheetID = partsID.SheetID;
                var sheet = this.CachePartsSheets.GetPartsSheet(sheetID, e2.DesignSymbolPartsRevID);
                // A sheet found in the cache sends the entity to the ok map; otherwise it goes to
                // the ng map.
                if(sheet != null)
                {
                    entityList = null;
                    // The list for a new FullID is created and stored on first use, so later
                    // entities with the same ID are appended to it.
                    if(!designSymbolDict.TryGetValue(partsID.FullID, out entityList))
                    {
                        entityList = new List<Tuple<uint, string, string>>();
                        designSymbolDict[partsID.FullID] = entityList;
                    }
                    entityList.Add(new Tuple<uint, string, string>(e.ID, e2.DesignSymbolName, e2.EntityTypeName));
                }
                else
                {
                    entityList2 = null;
                    if(!noDesignSymbolDict.TryGetValue(partsID.FullID, out entityList2))
                    {
                        entityList2 = new List<Tuple<uint, string, string>>();
                        noDesignSymbolDict[partsID.FullID] = entityList2;
                    }
                    entityList2.Add(new Tuple<uint, string, string>(e.ID, e2.DesignSymbolName, e2.EntityTypeName));
                }
            }
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // File.CreateText overwrites any existing ok.log on the desktop.
            using (var writer = File.CreateText(folder + "\\ok.log"))
            {
                int count = 0;
                foreach (var key in designSymbolDict.Keys)
                {
                    entityList = designSymbolDict[key];
                    // Each symbol writes a header line, such as SymbolID:<FullID> Count:2,
                    // followed by one indented line per entity.
                    writer.WriteLine("SymbolID:"+key + " Count:"+entityList.Count);
                    foreach(var item in entityList)
                    {
                        writer.WriteLine(" ID:"+ item.Item1 + " Name:"+ item.Item2 + " Class:" + item.Item3);
                    }
                    count += entityList.Count;
                }
                // The totals give the number of distinct FullIDs and the sum of all their
                // entities; two IDs with 3 and 1 entities give SymbolCount:2 EntityCount:4.
                writer.WriteLine("SymbolCount:"+designSymbolDict.Count + " EntityCount:"+ count);
            }

            // ng.log is written the same way from the map of entities whose parts sheet was not
            // found.
            using (var writer = File.CreateText(folder + "\\ng.log"))
            {
                int count = 0;
                foreach (var key in noDesignSymbolDict.Keys)
                {
                    entityList2 = noDesignSymbolDict[key];
                    writer.WriteLine("SymbolID:"+key + " Count:"+entityList2.Count);
                    foreach(var item in entityList2)
                    {
                        writer.WriteLine(" ID:"+ item.Item1 + " Name:"+ item.Item2 + " Class:" + item.Item3);
                    }
                    count += entityList2.Count;
                }
                writer.WriteLine("SymbolCount:"+noDesignSymbolDict.Count + " EntityCount:"+ count);
            }
            GC.KeepAlive(this);
        }

        /// <summary>終了</summary>
        public override void OnEnd()
        {
            // Pending entity updates are cancelled when the command ends.
            base.CancelUpdateEntities();
        }

        /// <summary>モードが変更された</summary>
        public override void OnModeChanged()
        {
        }

        /// <summary>Enterキーが押された</summary>
        public override void OnEnter()
        {
            base.CommandEnd();
        }

        /// <summary>Enter入力された後のコマンド状態</summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>Backspaceキーが押された</summary>
        public override void OnBack()
        {
        }

        /// <summary>Backspace入力された後のコマンド状態</summary>
        /// <param name="status">コマンドの状態</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
    }
}
