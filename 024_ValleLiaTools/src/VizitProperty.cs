/*
 * A name/value string pair serialized with BinaryWriter's length-prefixed strings; Read consumes
 * the fields in the order Write emits them.
 */
using System.IO;
using System;

namespace ValleLia.Tools
{
  public class VizitProperty
  {
    public string Name;
    public string Value;
    public VizitProperty()
    { }
    public void Read(BinaryReader reader)
    {
      this.Name = reader.ReadString();
      this.Value = reader.ReadString();
      GC.KeepAlive(this);
    }
    public void Write(BinaryWriter writer)
    {
      writer.Write(this.Name);
      writer.Write(this.Value);
      GC.KeepAlive(this);
    }
  }
}
