/*
 * Holds a board type name and an ordered list of circuit number entries, and moves them to and
 * from a key/value dictionary under a key prefix the caller gives. Read and Write mirror each
 * other: the name goes under prefix+"BoardTypeName", the entry count under
 * prefix+"CircuitNumberCount", and each entry under its own indexed sub-prefix, which the entry
 * type reads or writes itself. Copy, Clone and Equals walk the entries one by one.
 * FindCircuitNumberInfo looks up an entry by circuit type, name and subscript.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
	[Serializable]
	public class ElectricBoardManagementInfo_Old
	{
		private List<ElectricBoardManagementCircuitNumberInfo_Old> circuitNumberInfos;

		public ElectricBoardManagementInfo_Old()
		{
			circuitNumberInfos=new List<ElectricBoardManagementCircuitNumberInfo_Old>();
		}

		/// <summary>
		/// Hands out the live internal list, not a copy, so adding or removing through it changes
		/// this object.
		/// </summary>
		public List<ElectricBoardManagementCircuitNumberInfo_Old> CircuitNumberInfos
		{
			get
			{
				List<ElectricBoardManagementCircuitNumberInfo_Old> result= circuitNumberInfos;
				return result;
			}
		}

		/// <summary>
		/// Null until set or read; IsEmpty treats null and "" alike.
		/// </summary>
		public string BoardTypeName;

		public void Read(DictionaryReader reader, string key)
		{
			reader.ReadString(key+"BoardTypeName",ref BoardTypeName);
			int crcCount=0;
			reader.ReadInt32(key+"CircuitNumberCount",ref crcCount);
			// Each entry is read under prefix+"CircuitNumber."+index+"."; for example, prefix "B."
			// gives "B.CircuitNumber.0." for the first entry. Entries are appended and the list is
			// not cleared first, so reading into a filled instance keeps its old entries ahead of
			// the new ones.
			for(int crcIndex=0;crcIndex<crcCount;++crcIndex)
			{
				ElectricBoardManagementCircuitNumberInfo_Old circuitNumberInfo=new ElectricBoardManagementCircuitNumberInfo_Old();
				circuitNumberInfo.Read(reader,key+"CircuitNumber."+crcIndex+".");
				circuitNumberInfos.Add(circuitNumberInfo);
			}
			GC.KeepAlive(this);
		}
		public void Write(DictionaryWriter writer, string key)
		{
			#region BoardTypeName
			String boardTypeNameToWrite=this.BoardTypeName;
			writer.WriteString(key+"BoardTypeName",boardTypeNameToWrite);
			#endregion BoardTypeName
			int crcCount=circuitNumberInfos.Count;
			writer.WriteInt32(key+"CircuitNumberCount",crcCount);
			for(int crcIndex=0;crcIndex<crcCount;++crcIndex)
			{
				ElectricBoardManagementCircuitNumberInfo_Old circuitNumberInfo=circuitNumberInfos[crcIndex];
				circuitNumberInfo.Write(writer,key+"CircuitNumber."+crcIndex+".");
			}
			GC.KeepAlive(this);
		}
		public void Copy(ElectricBoardManagementInfo_Old source)
		{
			this.BoardTypeName=source.BoardTypeName;
			// Each source entry is copied into a new instance, so afterwards the two boards share
			// no entry objects.
			circuitNumberInfos.Clear();
			foreach(ElectricBoardManagementCircuitNumberInfo_Old circuitNumberInfo in source.circuitNumberInfos)
			{
				ElectricBoardManagementCircuitNumberInfo_Old circuitNumberInfoNew = new ElectricBoardManagementCircuitNumberInfo_Old();
				circuitNumberInfoNew.Copy(circuitNumberInfo);
				circuitNumberInfos.Add(circuitNumberInfoNew);
			}
			GC.KeepAlive(this);
		}
		public ElectricBoardManagementInfo_Old Clone()
		{
			ElectricBoardManagementInfo_Old result=new ElectricBoardManagementInfo_Old();
			result.Copy(this);
			return result;
		}
		public override bool Equals(object source)
		{
			ElectricBoardManagementInfo_Old sourceItem=source as ElectricBoardManagementInfo_Old;
			if(sourceItem==null)
				return false;
			if(this.BoardTypeName != sourceItem.BoardTypeName)
			{
				GC.KeepAlive(this);
				return false;
			}
			int circuitNumberInfoCount=sourceItem.circuitNumberInfos.Count;
			if(this.circuitNumberInfos.Count != circuitNumberInfoCount)
			{
				GC.KeepAlive(this);
				return false;
			}
			// Entries are compared pairwise by position with their own Equals, so the same entries
			// in a different order count as different.
			for(int circuitNumberInfoIndex=0;circuitNumberInfoIndex<this.circuitNumberInfos.Count;++circuitNumberInfoIndex)
			{
				var item1=this.circuitNumberInfos[circuitNumberInfoIndex];
				var item2=sourceItem.circuitNumberInfos;
				if(!object.Equals(this.circuitNumberInfos[circuitNumberInfoIndex],item2[circuitNumberInfoIndex]))
					return false;
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// True only when there are no entries and the name is null or empty.
		/// </summary>
		public bool IsEmpty()
		{
			if(circuitNumberInfos.Count!=0)
			{
				GC.KeepAlive(this);
				return false;
			}
			if(!String.IsNullOrEmpty(this.BoardTypeName))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		public ElectricBoardManagementCircuitNumberInfo_Old FindCircuitNumberInfo(ElectricCircuitType circuitType, string circuitNumberName, string circuitNumberSubScript)
		{
			foreach(ElectricBoardManagementCircuitNumberInfo_Old circuitNumberInfo in this.circuitNumberInfos)
			{
				if(circuitNumberInfo.CircuitType  !=circuitType )continue;
				if(circuitNumberInfo.CircuitNumberName  !=circuitNumberName )continue;
				// Subscripts match when they are equal or when both are null or empty. For
				// example, a stored null against a query of "" is not skipped, but "a" against ""
				// is.
				if((circuitNumberInfo.CircuitNumberSubScript  !=circuitNumberSubScript)&&(!String.IsNullOrEmpty(circuitNumberInfo.CircuitNumberSubScript ) || !String.IsNullOrEmpty(circuitNumberSubScript) )) continue;
				GC.KeepAlive(this);
				return circuitNumberInfo;
			}
			return null;
		}
	}
}
