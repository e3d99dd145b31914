/*
 * Holds up to three size values (in-gas, out-gas, liquid) and a text symbol, all fixed at
 * construction except the symbol. The constructors zero whichever sizes they are not given, and
 * IsTriple, IsPair and IsSingle then classify the object by which of outGasSize and liquidSize are
 * zero. Copy and Clone duplicate all four fields, while EqualsInfo compares only the three sizes
 * and Equals also compares the symbol.
 */
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
  [Serializable()]
  public class RefrigerantSizeInfo {
    /// <summary>
    /// Set to an empty string by every constructor that omits it; only the parameterless
    /// constructor leaves it null.
    /// </summary>
    private string sizeSymbol;
    private double inGasSize;
    private double outGasSize;
    private double liquidSize;

    public RefrigerantSizeInfo(double inGasSize, double outGasSize, double liquidSize, string sizeSymbol) {
      this.inGasSize = inGasSize;
      this.outGasSize = outGasSize;
      this.liquidSize = liquidSize;
      this.sizeSymbol = sizeSymbol;
    }

    public RefrigerantSizeInfo(double inGasSize, double outGasSize, double liquidSize) {
      this.inGasSize = inGasSize;
      this.outGasSize = outGasSize;
      this.liquidSize = liquidSize;
      this.sizeSymbol = "";
    }

    /// <summary>
    /// Two-size form: gasSize fills inGasSize and outGasSize is 0, so IsTriple is false; passing
    /// liquidSize 0 makes IsSingle true instead of IsPair.
    /// </summary>
    public RefrigerantSizeInfo(double gasSize, double liquidSize, string sizeSymbol) {
      this.inGasSize = gasSize;
      this.outGasSize = 0;
      this.liquidSize = liquidSize;
      this.sizeSymbol = sizeSymbol;
    }

    public RefrigerantSizeInfo(double gasSize, double liquidSize) {
      this.inGasSize = gasSize;
      this.outGasSize = 0;
      this.liquidSize = liquidSize;
      this.sizeSymbol = "";
    }

    /// <summary>
    /// Only inGasSize is set, so IsSingle is true whenever singleSize is given.
    /// </summary>
    public RefrigerantSizeInfo(double singleSize) {
      this.inGasSize = singleSize;
      this.outGasSize = 0;
      this.liquidSize = 0;
      this.sizeSymbol = "";
    }

    /// <summary>
    /// Leaves every size 0 and the symbol null; Clone uses it and then fills all fields through
    /// Copy.
    /// </summary>
    public RefrigerantSizeInfo() {
    }

    /// <summary>
    /// SingleSize, GasSize and InGasSize all read the same field.
    /// </summary>
    public double SingleSize {
      get { return this.inGasSize; }
    }

    public double GasSize {
      get { return this.inGasSize; }
    }

    public double InGasSize {
      get { return this.inGasSize; }
    }

    public double OutGasSize {
      get { return this.outGasSize; }
    }

    public double LiquidSize {
      get { return this.liquidSize; }
    }

    public string SizeSymbol {
      get { return this.sizeSymbol; }
      set { this.sizeSymbol = value; }
    }

    /// <summary>
    /// For any values exactly one of IsTriple, IsPair and IsSingle is true, decided by exact
    /// comparison with zero. Example: sizes (12.7, 0, 6.35) give IsPair, and (12.7, 3.0, 0) give
    /// IsTriple even though liquid is 0.
    /// </summary>
    public bool IsTriple {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return (this.outGasSize != 0) ? true : false; }
    }

    public bool IsPair {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return ((this.outGasSize == 0) & (this.liquidSize != 0)) ? true : false; }
    }

    public bool IsSingle {
      [return: MarshalAs(UnmanagedType.U1)]
      get { return ((this.outGasSize == 0) & (this.liquidSize == 0)) ? true : false; }
    }

    /// <summary>
    /// source must not be null; all four fields are overwritten, including the symbol.
    /// </summary>
    public void Copy(RefrigerantSizeInfo source) {
      this.liquidSize = source.liquidSize;
      this.inGasSize = source.inGasSize;
      this.outGasSize = source.outGasSize;
      this.sizeSymbol = source.sizeSymbol;
    }

    public RefrigerantSizeInfo Clone() {
      RefrigerantSizeInfo obj = new RefrigerantSizeInfo();
      obj.Copy(this);
      return obj;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool EqualsInfo(RefrigerantSizeInfo source) {
      if (this.liquidSize != source.liquidSize)
        return false;
      if (this.inGasSize != source.inGasSize)
        return false;
      if (this.outGasSize != source.outGasSize)
        return false;
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object obj) {
      RefrigerantSizeInfo source = obj as RefrigerantSizeInfo;
      if (source == null)
        return false;
      if (this.liquidSize != source.liquidSize)
        return false;
      if (this.inGasSize != source.inGasSize)
        return false;
      if (this.outGasSize != source.outGasSize)
        return false;
      if (this.sizeSymbol != source.sizeSymbol) {
        GC.KeepAlive(this);
        return false;
      }
      return true;
    }
  }
}
