/*
 * Keeps a volume and a list of edge IDs for each UInt32 id and later reduces each volume to its
 * largest candidate total. Entries are built with Add, which sums volumes and collects edge IDs,
 * or with the setter, which replaces the volume and empties the list.
 * UpdateVolumeBySmokeExhaustArea reads those entries back by edge ID and overwrites every Volume,
 * so entries must be filled before it runs.
 */
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Commands
{
	/// <summary>
	/// 体積を算出する
	/// </summary>
	public class CalcVolumes
	{
		//============================================================
		//		クラス: f
		//============================================================
		//========================================
		//		定義
		//========================================
		public class f
		{
			/// <summary>
			/// Summed by Add, replaced by the setter and by UpdateVolumeBySmokeExhaustArea.
			/// </summary>
			public double Volume;
			/// <summary>
			/// Holds distinct non-zero edge IDs added by Add; the setter clears it.
			/// </summary>
			public UInt32Collection EdgeIDs;
		}

		//============================================================
		//		Fild
		//============================================================
		Dictionary<UInt32, f> items;
		//============================================================
		//		コンストラクタ
		//============================================================
		public CalcVolumes()
		{
			this.items = new Dictionary<UInt32, f>();
		}

		//============================================================
		//		Indexer
		//============================================================
		//========================================
		//		Item
		//========================================
		public double this[UInt32 id]
		{
			get
			{
				// Unknown ids read as 0 instead of throwing, so a missing entry contributes zero
				// where UpdateVolumeBySmokeExhaustArea uses this getter.
				if (this.items.ContainsKey(id))
				{
					var result = this.items[id].Volume;
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return 0;
			}
			set
			{
				f item;
				// An existing entry keeps its object but loses its edge list, so the set volume
				// stands alone until later Add calls.
				if (this.items.ContainsKey(id))
				{
					item = this.items[id];
					item.EdgeIDs.Clear();
				}
				else
				{
					item = new f();
					item.EdgeIDs = new UInt32Collection();
					this.items.Add(id, item);
				}
				item.Volume = value;
				GC.KeepAlive(this);
			}
		}
		//========================================
		//		EdgeIDs 
		//========================================
		public UInt32Collection this[UInt32 id, string EdgeIDs]
		{
			get
			{
				if (this.items.ContainsKey(id))
				{
					var result = this.items[id].EdgeIDs;
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				// A missing id yields a new empty collection that is not added to items.
				return new UInt32Collection();
			}
		}

		//============================================================
		//		プロパティ
		//============================================================
		//========================================
		//		キーコレクション
		//========================================
		public Dictionary<UInt32, f>.KeyCollection Keys
		{
			get
			{
				var result = this.items.Keys;
				GC.KeepAlive(this);
				return result;
			}
		}

		//============================================================
		//		関数
		//============================================================
		//========================================
		//		Add
		//========================================
		public void Add(UInt32 id, double volume, UInt32 edgeID)
		{
			f item;
			if (this.items.ContainsKey(id))
			{
				item = this.items[id];
			}
			else
			{
				item = new f();
				item.EdgeIDs = new UInt32Collection();
				this.items.Add(id, item);
			}
			// Volumes accumulate: Add(7, 2.5, 0) then Add(7, 1.5, 12) leaves Volume 4.0 and
			// EdgeIDs {12}.
			item.Volume += volume;
			// Edge ID 0 is never stored and repeats are ignored, so EdgeIDs stays a set of
			// non-zero ids.
			if ((edgeID != 0) && (!item.EdgeIDs.Contains(edgeID)))
			{
				item.EdgeIDs.Add(edgeID);
			}
			GC.KeepAlive(this);
		}
		//========================================
		//		ContainsKey
		//========================================
		public bool ContainsKey(UInt32 id)
		{
			var result = this.items.ContainsKey(id);
			GC.KeepAlive(this);
			return result;
		}
		//========================================
		//		UpdateVolumeBySmokeExhaustArea
		//========================================
		/// <summary>
		///  排煙区画にて体積を計算
		/// </summary>
		/// <param name="smokeExhaustAreaSetting"></param>
		/// <param name="smokeExhaustAreaIDs"></param>
		/// <param name="inputVolumes"></param>
		public void UpdateVolumeBySmokeExhaustArea(SmokeExhaustAreaSetting smokeExhaustAreaSetting, Dictionary<UInt32, UInt32> smokeExhaustAreaIDs, Dictionary<UInt32, double> inputVolumes)
		{
			UInt64 key64;
			Dictionary<UInt64, double> sumVolumeFaces;
			List<double> vols;
			// Each entry is reduced on its own: candidates are per-area sums for edges found in
			// smokeExhaustAreaIDs and raw inputVolumes for the rest.
			foreach (f item in this.items.Values)
			{
				sumVolumeFaces = new Dictionary<UInt64, double>();
				vols = new List<double>();
				foreach (UInt32 edgeID in item.EdgeIDs)
				{
					if (smokeExhaustAreaIDs.ContainsKey(edgeID))
					{
						// The edge ID is also looked up as a key of this object; an edge with no
						// entry adds 0.
						var vol = this[edgeID];
						var areaID1 = smokeExhaustAreaIDs[edgeID];
						if (sumVolumeFaces.ContainsKey(areaID1))
						{
							sumVolumeFaces[areaID1] += vol;
						}
						else
						{
							sumVolumeFaces[areaID1] = vol;
						}
						var area1 = smokeExhaustAreaSetting.get_Area(smokeExhaustAreaIDs[edgeID]);
						if (area1 == null)
						{
							continue;
						}
						// The area and its synchronous areas form one group whose members are
						// excluded from the neighbour search below.
						var keyAreaIDs = new List<UInt32>();
						keyAreaIDs.Add(area1.ID);
						foreach (UInt32 id in area1.SynchronousAreaIDs)
						{
							keyAreaIDs.Add(id);
						}
						var summedKeyAreaIDs = new HashSet<UInt32>();
						foreach (UInt32 keyAreaID in keyAreaIDs)
						{
							var area2_ = smokeExhaustAreaSetting.get_Area(keyAreaID);
							if (area2_ == null)
							{
								continue;
							}
							foreach (UInt32 paramsAreaID in area2_.AdjacentAreaIDs)
							{
								var area2 = smokeExhaustAreaSetting.get_Area(paramsAreaID);
								if (area2 == null)
								{
									continue;
								}
								// A neighbour group is named by the smallest ID among the adjacent
								// area and its synchronous areas, so all members of that group map
								// to the same key.
								var minID = paramsAreaID;
								foreach (UInt32 syncAreaID in area2.SynchronousAreaIDs)
								{
									minID = minID <= syncAreaID ? minID : syncAreaID;
								}
								if (keyAreaIDs.Contains(minID))
								{
									continue;
								}
								// Per edge, each neighbouring group is counted at most once even
								// if several key areas touch it.
								if (summedKeyAreaIDs.Contains(minID))
								{
									continue;
								}
								// The smaller ID goes in the high 32 bits: areaID1 5 with minID 3,
								// or 3 with 5, both give (3 << 32) | 5, one shared pair total.
								key64 = minID;
								if (areaID1 > key64)
								{
									key64 = (key64 << 32) | areaID1;
								}
								else
								{
									key64 |= ((UInt64)areaID1) << 32;
								}
								if (sumVolumeFaces.ContainsKey(key64))
								{
									sumVolumeFaces[key64] += vol;
								}
								else
								{
									sumVolumeFaces[key64] = vol;
								}
								summedKeyAreaIDs.Add(minID);
							}
						}
						continue;
					}
					// Edges outside every smoke exhaust area add their input volume as a separate
					// candidate, not summed.
					if (inputVolumes.ContainsKey(edgeID))
					{
						vols.Add(inputVolumes[edgeID]);
					}
				}
				vols.AddRange(sumVolumeFaces.Values);
				// Starting from 0, no candidates or only non-positive ones give Volume 0.
				var max = 0.0;
				foreach (var vol2 in vols)
				{
					if (vol2 > max)
					{
						max = vol2;
					}
				}
				item.Volume = max;
			}
			GC.KeepAlive(this);
		}
	}
}
