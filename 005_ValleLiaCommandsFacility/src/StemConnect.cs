using System.Collections;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// One connection port of a STEM equipment part: its kind (the port item, such as RG_CONNECT
	/// for a refrigerant gas port), flow, supply or return purpose, location, direction and size,
	/// gathered from the part's port columns (see StemParts.GetStemConnects).
	/// </summary>
	public class StemConnect
	{
		/// <summary>The port item ("RG_CONNECT", "RL_CONNECT", ...).</summary>
		public string Name { get; set; }

		public PartsChainedItem.FlowDirections Flow { get; set; }

		public StemConnectPurpose.PurposeFlowDirection PurposeFlow { get; set; }

		/// <summary>The port's location (mm, in the part's coordinates).</summary>
		public Point Loc { get; set; }

		/// <summary>A location column was given for the port.</summary>
		public bool LocSet { get; set; }

		public Point Vector { get; set; }

		/// <summary>Width of a rectangular port (0 for a round one).</summary>
		public double Size_W { get; set; }

		/// <summary>Height of a rectangular port (0 for a round one).</summary>
		public double Size_H { get; set; }

		/// <summary>Diameter of a round port.</summary>
		public double Size_P { get; set; }

		/// <summary>The sequence number of the port among those of its kind and flow.</summary>
		public uint Sequence { get; set; }
	}

	/// <summary>
	/// The ports of a STEM part, keyed by "name_flow_sequence" (for example "RG_CONNECT_Out_2"); the
	/// number after the last '_' is the sequence.
	/// </summary>
	public class StemConnects : IEnumerable<KeyValuePair<string, StemConnect>>
	{
		private readonly SortedDictionary<string, StemConnect> connects = new SortedDictionary<string, StemConnect>();

		public static string GetKey(string name, PartsChainedItem.FlowDirections flow, uint sequence)
		{
			return name + "_" + flow + "_" + sequence;
		}

		/// <summary>The port of the kind, flow and sequence; it is made when missing.</summary>
		public StemConnect GetOrAdd(string name, PartsChainedItem.FlowDirections flow, uint sequence)
		{
			string key = GetKey(name, flow, sequence);
			StemConnect connect;
			if (!connects.TryGetValue(key, out connect))
			{
				connect = new StemConnect { Name = name, Flow = flow, Sequence = sequence };
				connects[key] = connect;
			}
			return connect;
		}

		/// <summary>The port of the kind, flow and sequence, or null.</summary>
		public StemConnect Find(string name, PartsChainedItem.FlowDirections flow, uint sequence)
		{
			StemConnect connect;
			return connects.TryGetValue(GetKey(name, flow, sequence), out connect) ? connect : null;
		}

		public bool IsEmpty()
		{
			return connects.Count == 0;
		}

		public IEnumerator<KeyValuePair<string, StemConnect>> GetEnumerator()
		{
			return connects.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
