/*
 * Builds an in-memory table of piping entries keyed by ID, filled either one entry at a time
 * through Add or in bulk through AddRange, which clears the table and passes each CSV data row to
 * Add. Add looks up each entry's purpose name in the purpose entities given to the constructor and
 * copies that purpose's ID, code and subset ID into the entry.
 */
using System;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using System.Collections.Generic;

namespace ValleLia.Commands.RebroLink {
	public class PipingIDInfo {
		public uint ID;
		public string PurposeName;
		public double Size;
		public string Note;
		public uint PurposeID;
		public string BeBridgeCode;
		public uint SubSetID;
	}
	
	public class PipingIDInfos {
		private Dictionary<uint, PipingIDInfo> infos;
		private DbEntities purposeEntities;
		private PartsSubSet spiralPartsSubSet;
		
		public PipingIDInfos(DbEntities purposeEnts, PartsSubSet spiralPartsSubSet)
			: base() {
			this.infos = new Dictionary<uint, PipingIDInfo>();
			this.purposeEntities = purposeEnts;
			this.spiralPartsSubSet = spiralPartsSubSet;
		}
		
		/// <summary>
		/// Returns null for an unknown ID instead of throwing.
		/// </summary>
		public PipingIDInfo this[uint value] {
			get {
				if (this.infos.ContainsKey(value)) {
					PipingIDInfo result = this.infos[value];
					
					GC.KeepAlive(this);
					
					return result;
				}
				
				GC.KeepAlive(this);
				
				return null;
			}
		}
		
		public bool Add(uint id, string purposeName, double size, string note) {
			// A duplicate ID returns false and keeps the existing entry, so when a CSV repeats an
			// ID the earlier row wins.
			if (this.infos.ContainsKey(id)) {
				GC.KeepAlive(this);
				
				return false;
			}
			
			PipingIDInfo info = new PipingIDInfo();
			info.ID = id;
			info.PurposeName = purposeName;
			info.Size = size;
			info.Note = note;
			
			// Only the first purpose whose name matches exactly is used; with no match, PurposeID
			// and SubSetID stay 0 and BeBridgeCode stays null.
			foreach (DbEntity entity in this.purposeEntities) {
				Purpose purpose = entity as Purpose;
				if (purpose != null) {
					if (purpose.Name == info.PurposeName) {
						info.PurposeID = purpose.ID;
						info.BeBridgeCode = purpose.BeBridgeCode5;
						// Duct purposes take the ID of the spiral parts subset instead of their
						// own subset ID.
						info.SubSetID = (purpose.IsDuct()) ? this.spiralPartsSubSet.ID: purpose.SubSetID;
						
						break;
					}
				}
			}
			
			this.infos[info.ID] = info;
			
			GC.KeepAlive(this);
			
			return true;
		}
		
		/// <summary>
		/// Returns the table's own dictionary, so entries added through it skip Add's duplicate
		/// check and purpose lookup.
		/// </summary>
		public Dictionary<uint, PipingIDInfo> Infos {
			get {
				return this.infos;
			}
		}
		
		public void AddRange(CSVDocument csvdoc) {
			// Clearing comes before the null check, so a null or empty document leaves an empty
			// table.
			this.infos.Clear();
			
			if (csvdoc == null || csvdoc.LineCount == 0) {
				GC.KeepAlive(this);
				
				return;
			}
			
			// Row 0 is a header: its column count sets the minimum width, and shorter rows are
			// skipped.
			int count = csvdoc[0].Count;
			
			for (int line = 1;
			     line < csvdoc.LineCount;
			     line++) {
				List<string> list = csvdoc[line];
				if (list.Count < count) {
					continue;
				}	
				
				uint id = StringConvert.ToUInt32(list[0]);
				string purposeName = list[1];
				double parsed;
				// A size that does not parse becomes -1, e.g. "7,Supply,abc,x" gives Size -1.
				double size = double.TryParse(list[2], out parsed) ? StringConvert.ToDouble(list[2]) : -1;
				string note = list[3];
				
				this.Add(id, purposeName, size, note);
			}
		}
	}
}
