/*
 * Models numeric intervals compared with a 0.001 tolerance, plus a list of them that can be tidied
 * and cut. ScalarRanges.Normalize sorts by Min, drops near-empty ranges it meets, and merges
 * neighbours that touch or overlap. RemoveRangeArea normalizes both inputs, trims or splits each
 * stored range against the removed one, then normalizes again to clear leftover slivers.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Math {

  /// <summary>スカラー範囲</summary>
  [Serializable]
  public struct ScalarRange : IComparable {
    public double Min;
    public double Max;

    /// <summary>コンストラクタ</summary>
    /// <param name="min">最小値</param>
    /// <param name="max">最大値</param>
    public ScalarRange(double min,double max) {
      Min = min;     Max = max;
    }

    /// <summary>
    /// Orders by Min only, so Sort in ScalarRanges.Normalize puts ranges in start order and leaves
    /// ties on Max unordered.
    /// </summary>
    public int CompareTo(object obj) {
      ScalarRange scalarRange=(ScalarRange)obj;
      return Min.CompareTo(scalarRange.Min);
    }

    /// <summary>空かどうかの取得
    /// ※範囲が同じ場合に空として返します。</summary>
    /// <returns>空：true、空ではない：false</returns>
    public bool IsEmpty() {
      // Empty means Calc.IsNearValue judges Min and Max near; a range with Min above Max is not
      // empty by this test.
      return Calc.IsNearValue(Min,Max);
    }

    /// <summary>正規化を行う</summary>
    public void Normalize() {
      if(Min>Max) Calc.Swap(ref Min,ref Max);
    }

    /// <summary>包含チェック（引数の範囲を包含する場合にtrue）</summary>
    /// <param name="range">引数の範囲</param>
    /// <returns>包含：true、未包含：false</returns>
    public bool Include(ScalarRange range) {
      // Both ends get 0.001 slack, so [0,10] includes [-0.0005,10.0009].
      if(range.Min>=Min-0.001 && range.Max<=Max+0.001) return true;

      return false;
    }

    /// <summary>包含チェック</summary>
    /// <param name="value">値</param>
    /// <returns>包含：true、未包含：false</returns>
    public bool Include(double value) {
      if(value>=Min-0.001 && value<=Max+0.001) return true;

      return false;
    }

    /// <summary>交差チェック（包含含む）</summary>
    /// <param name="range">引数の範囲</param>
    /// <returns>交差：true、非交差：false</returns>

    public bool Intersects(ScalarRange range) {
      // Either end of range lying in this widened range means intersection; otherwise Min lying in
      // range catches range enclosing this, e.g. this [2,3] against [0,5].
      double vv=range.Min,vMin=Min,vMax=Max,vMaxMaxOsl=vMax+0.001,vMinMinOsl=vMin-0.001;

      if(vv>=vMinMinOsl && vv<=vMaxMaxOsl) return true;

      vv=range.Max;
      if(vv>=vMinMinOsl && vv<=vMaxMaxOsl) return true;

      if(vMin>=range.Min-0.001 && vMin<=range.Max+0.001) return true;

      return false;
    }

    /// <summary>範囲をマージする</summary>
    /// <param name="range">範囲</param>
    /// <returns>成功：true、失敗：false</returns>

    public bool Marge(ScalarRange range) {
      // Touching ranges count as intersecting, so [0,1] merged with [1.0005,2] gives [0,2].
      if(!Intersects(range)) return false;

      Min=System.Math.Min(Min,range.Min);
      Max=System.Math.Max(Max,range.Max);

      return true;
    }
  }

  public class ScalarRanges:List<ScalarRange> {
    /// <summary>追加</summary>
    /// <param name="min">最小値</param>
    /// <param name="max">最大値</param>
    public void Add(double min,double max) {
      ScalarRange scalarRange=new ScalarRange();

      scalarRange.Min=min;
      scalarRange.Max=max;

      Add(scalarRange);
    }

    /// <summary>正規化を行う</summary>
    public void Normalize() {
      Sort();

      // Count is re-read each pass; after a removal or merge, i is stepped back so the same slot
      // is checked again against its new successor.
      for(int i=0;i<Count-1;i++) {
        int i1=i+1;
        ScalarRange scalarRange=this[i];

        if(Calc.IsNearValue(scalarRange.Min,scalarRange.Max)) {
          RemoveAt(i);

          i--;
          i1--;
          continue;
        }

        ScalarRange scalarRange1=this[i1];
        // The indexer returns a copy of the struct, so the merged value must be written back into
        // this[i].
        ScalarRange scalarRange2=this[i];
        if(scalarRange2.Marge(scalarRange1)==true) {
          this[i]=scalarRange2;
          RemoveAt(i1);

          i--;
          i1--;
        }
      }
    }

    /// <summary>範囲を除いた範囲を算出</summary>
    /// <param name="range">除く範囲</param>

    public void RemoveRangeArea(ScalarRange range) {
      ScalarRange scalarRange1,scalarRange2;

      // Normalizing first lets callers pass the removed range with its ends swapped, and lets the
      // loop work on sorted, merged ranges.
      range.Normalize();
      Normalize();

      if(Calc.IsNearValue(range.Min,range.Max)) return;

      for(int i=0;i<Count;i++) {
        ScalarRange scalarRange=this[i];

        if(range.Include(scalarRange)==true) {
          RemoveAt(i);

          i--;
          continue;
        }

        ScalarRange scalarRange1x=this[i];
        // The removed range lies inside this one, so it is split: [0,10] minus [3,5] keeps [0,3]
        // here and inserts [5,10] after it.
        if(scalarRange1x.Include(range)==true) {
          if(i<Count-1) {
            scalarRange2=this[i];
            Insert(i+1,new ScalarRange(range.Max,scalarRange2.Max));
          }
          else Add(new ScalarRange(range.Max,((this[i]).Max)));

          scalarRange2=this[i];
          scalarRange1=new ScalarRange(scalarRange2.Min,range.Min);
          this[i]=scalarRange1;
          continue;
        }

        ScalarRange scalarRange2x=this[i];
        double d=scalarRange2x.Min;
        // The start falls inside the removed range, so the start moves up to range.Max.
        if(d>=range.Min-0.001 && d<=range.Max+0.001) {
          scalarRange2x=this[i];
          this[i]=new ScalarRange(range.Max,scalarRange2x.Max);
          continue;
        }

        ScalarRange scalarRange3x=this[i];
        double d1=scalarRange3x.Max;
        // The end falls inside the removed range, so the end moves down to range.Min.
        if(d1>=range.Min-0.001 && d1<=range.Max+0.001) {
          scalarRange3x=this[i];
          this[i]=new ScalarRange(scalarRange3x.Min,range.Min);
          continue;
        }
      }

      // Trimming can leave zero-width pieces, and this pass removes them.
      Normalize();
    }

    /// <summary>範囲を除いた範囲を算出</summary>
    /// <param name="min">除く範囲</param>
    /// <param name="max">除く範囲</param>
    public void RemoveRangeArea(double min,double max) {
      RemoveRangeArea(new ScalarRange(min,max));
    }
  }
}
