/*
 * Represents a spiral-duct pipe run that maps entity IDs to their fabrication data and tracks
 * joint numbering and output flags. Entities are registered one at a time or as a batch, and each
 * duplicate ID is refused. Copies are made with Clone, equality checks the joint flags, the data
 * and the ID count, and sorting orders pipes by Number.
 */
using ValleLia.Commands.Drawing;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Commands.Drawing
{
  public class SystematicPipeForSpiralDuct : SystematicPipe
  {
    public uint MaxJointNo;
    public bool Output;

    public SystematicPipeForSpiralDuct()
    {
      new SystematicPipe();
      // The base Data slot holds the spiral-duct data type, so the typed property below can cast
      // it back.
      this.Data = (FabricateData) new FabricateDataForSpiralDuct();
      this.Number = (short) 0;
      // Joint numbering starts at 1 while Number starts at 0.
      this.MaxJointNo = 1U;
    }

    public FabricateDataForSpiralDuct DataForSpiralDcut
    {
      get => this.Data as FabricateDataForSpiralDuct;
      set => this.Data = (FabricateData) value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Add(ValleLia.Entities.Facility.FacilityEntity fent, FabricateData data)
    {
      if (this.IDs.ContainsKey(fent.ID))
        return false;
      // The `as` cast stores null when data is another FabricateData type.
      this.IDs[fent.ID] = data as FabricateDataForSpiralDuct;
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool AddFlexibleDuct(ValleLia.Databases.DbEntities fents, FabricateData data)
    {
      foreach (ValleLia.Databases.DbEntity dbEntity in fents)
      {
        if (this.IDs.ContainsKey(dbEntity.ID))
          return false;
        this.IDs[dbEntity.ID] = data;
      }
      return true;
    }

    public override SystematicPipe Clone()
    {
      SystematicPipeForSpiralDuct pipeForSpiralDuct = new SystematicPipeForSpiralDuct();
      pipeForSpiralDuct.MaxJointNo = this.MaxJointNo;
      pipeForSpiralDuct.Output = this.Output;
      pipeForSpiralDuct.Number = this.Number;
      // Data is copied through its own Clone, while the ID entries are copied key by key into the
      // new map.
      pipeForSpiralDuct.Data = this.Data.Clone();
      foreach (uint key in this.IDs.Keys)
        pipeForSpiralDuct.IDs[key] = this.IDs[key];
      pipeForSpiralDuct.Delete = this.Delete;
      pipeForSpiralDuct.Note = this.Note;
      pipeForSpiralDuct.UseBeforeJoint = this.UseBeforeJoint;
      pipeForSpiralDuct.UseNextJoint = this.UseNextJoint;
      return pipeForSpiralDuct;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object obj)
    {
      if (!(obj is SystematicPipeForSpiralDuct pipeForSpiralDuct) || this.UseBeforeJoint != pipeForSpiralDuct.UseBeforeJoint || this.UseNextJoint != pipeForSpiralDuct.UseNextJoint || !this.Data.Equals((object) pipeForSpiralDuct.Data))
        return false;
      // Only the number of IDs is compared, not which IDs they are.
      return this.IDs.Count == pipeForSpiralDuct.IDs.Count;
    }

    public override int CompareTo(object obj)
    {
      // Only the exact type passes this check, so subclasses throw too, and a null obj throws from
      // GetType.
      if (!(obj.GetType() == typeof (SystematicPipeForSpiralDuct)))
        throw new ArgumentException("object is not a SystematicPipeForSpiralDuct");
      SystematicPipeForSpiralDuct pipeForSpiralDuct = obj as SystematicPipeForSpiralDuct;
      short number = this.Number;
      // Pipes sort by Number, so 3 against 5 gives a negative result.
      return ((IComparable) number).CompareTo((object) pipeForSpiralDuct.Number);
    }
  }
}
