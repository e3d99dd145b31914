/*
 * Describes a cut plane by a point, a normal and a flag, plus a layer mask of external-ID/layer-ID
 * pairs that the indexer treats as not cut. Copy and SetLayerMask refill the plane's own
 * dictionary, GetLayerMask returns a clone, and Save and Load persist everything under a
 * caller-given key prefix.
 */
namespace ValleLia.Shading
{
	using ValleLia.Math;
	using ValleLia.Tools;
	using System;
	using System.Runtime.InteropServices;

	public class CutPlane
	{
		private UInt32CollectionDictionary layerMask;
		public PointF Point;
		public PointF Normal;
		public bool NotCutInfiPoints;

		public CutPlane()
		{
			this.layerMask = new UInt32CollectionDictionary();
		}

		[global::System.Runtime.CompilerServices.IndexerName("Cut")]
		public bool this[uint externalID, uint layerID]
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// True means cut, so any pair absent from the mask is cut, including every pair on
				// a new plane with an empty mask.
				bool isCut = !this.layerMask.Contains(externalID, layerID);
				GC.KeepAlive(this);
				return isCut;
			}
		}

		public CutPlane Clone()
		{
			CutPlane cutPlane1 = new CutPlane();
			CutPlane cutPlane2 = cutPlane1;
			cutPlane1.Copy(this);
			return cutPlane2;
		}

		/// <summary>
		/// NotCutInfiPoints is copied, so a clone keeps the source value.
		/// </summary>
		public void Copy(CutPlane cutPlanes)
		{
			this.Point = cutPlanes.Point;
			this.Normal = cutPlanes.Normal;
			this.NotCutInfiPoints = cutPlanes.NotCutInfiPoints;
			// Clearing first makes this a replacement rather than a merge, and the field keeps its
			// own dictionary instance.
			this.layerMask.Clear();
			this.layerMask.AddRange(cutPlanes.layerMask);
			GC.KeepAlive(this);
		}

		public UInt32CollectionDictionary GetLayerMask()
		{
			UInt32CollectionDictionary collectionDictionary = this.layerMask.Clone();
			GC.KeepAlive(this);
			return collectionDictionary;
		}

		public void SetLayerMask(UInt32CollectionDictionary mask)
		{
			// Contents are replaced in place, and the argument dictionary itself is not stored.
			this.layerMask.Clear();
			this.layerMask.AddRange(mask);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the plane under the keys that Load reads.
		/// </summary>
		public void Save(string key, SettingsProvider settings)
		{
			settings.SetValue(key + "Point", this.Point);
			settings.SetValue(key + "Normal", this.Normal);
			settings.SetValue(key + "NotCutInfiPoints", this.NotCutInfiPoints);
			// count runs over all pairs flattened across external IDs; e.g. a mask {5: [1, 2]}
			// writes LM.0.EID=5, LM.0.LID=1, LM.1.EID=5, LM.1.LID=2 and LMCount=2.
			int count = 0;
			foreach (var pair in this.layerMask)
			{
				foreach (uint layerID in pair.Value)
				{
					settings.SetValue(key + "LM." + (object)count + ".EID", pair.Key);
					settings.SetValue(key + "LM." + (object)count + ".LID", layerID);
					++count;
				}
			}
			settings.SetValue(key + "LMCount", count);
			GC.KeepAlive(this);
		}

		public void Load(string key, SettingsProvider settings)
		{
			settings.GetValue(key + "Point", ref this.Point);
			settings.GetValue(key + "Normal", ref this.Normal);
			settings.GetValue(key + "NotCutInfiPoints", ref this.NotCutInfiPoints);
			int maskCount = 0;
			settings.GetValue(key + "LMCount", ref maskCount);
			this.layerMask.Clear();
			for (int index = 0; index < maskCount; ++index)
			{
				uint externalID = 0;
				uint layerID = 0;
				settings.GetValue(key + "LM." + (object)index + ".EID", ref externalID);
				settings.GetValue(key + "LM." + (object)index + ".LID", ref layerID);
				// A pair whose layer ID reads back as 0 is dropped, so a pair saved with layer 0
				// does not survive a save and load.
				if (layerID != 0U)
					this.layerMask.Add(externalID, layerID);
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool Equals(CutPlane plane)
		{
			// NotCutInfiPoints is not compared, so planes that differ only in that flag count as
			// equal.
			if (!this.Point.IsEqual(plane.Point))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!this.Normal.IsEqual(plane.Normal))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!this.layerMask.Equals((object)plane.layerMask))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
	}
}
