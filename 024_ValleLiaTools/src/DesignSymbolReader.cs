using System.Collections.Generic;
using System.IO;

using PointF = System.Drawing.PointF;

namespace ValleLia.Tools
{
  /// <summary>
  /// デザインシンボルリストを読み込むクラス
  /// </summary>
  /// <remarks>
  /// デザインシンボルリストファイル(*.dsym)を読み込むためのクラスである。
  /// 辞書から次表のキーを使ってデータ領域に格納されているデータへのマップを取り出している。
  /// </remarks>
  /// <seealso cref="DesignSymbolWriter"/>
  /// <example>
  /// <code>
  /// . . .
  ///
  /// int i;
  /// DesignSymbolReader reader;
  /// List&lt;DesignSymbolItem&gt; symbolItems;
  /// Cad3DDrawDataCollection drawDataCollection;
  /// 
  /// using (Stream stream = stream = new FileStream("e:/61/Main/data/test.dsym", FileMode.Open, FileAccess.Read))
  /// {
  ///   // デザインシンボルデータを読み込み
  ///   symbolItems = new List&lt;DesignSymbolItem&gt;();
  ///   reader = new DesignSymbolReader(stream);
  ///   reader.Read(ref symbolItems);
  /// }
  ///             
  /// // 描画資材作成
  /// drawDataCollection = Cad3DDrawManager.Create(symbolItems);
  /// 
  /// . . .
  /// </code>
  /// </example>
  public class DesignSymbolReader : DictionaryReader
  {
    private Stream stream;
    private long bakupPosition;

    /// <summary>
    /// ストリームを指定して、コンストラクタ
    /// </summary>
    /// <param name="stream">ストリーム</param>
    /// <remarks>
    /// 指定されたストリームから、デザインシンボルリストを読み込むためのDesignSymbolReaderのインスタンスを作成する。
    /// ストリームはシークできるストリームでなくてはならない。
    /// </remarks>
    public DesignSymbolReader(Stream stream)
    {
      this.stream = stream;
    }

    /// <summary>
    /// 辞書を読み込む準備を行う。
    /// </summary>
    protected void Begin()
    {
      long currentPosition;
      long dictionaryPosition;
      BinaryReader reader;

      // The file opens with an Int64 holding the absolute offset of the dictionary; the remaining
      // data starts right after those 8 bytes.
      reader = new BinaryReader(stream);
      dictionaryPosition = reader.ReadInt64();

      currentPosition = stream.Position;
      // The read position after the offset is saved so the version and entries can be read once
      // the dictionary has been loaded from elsewhere in the file.
      stream.Seek(dictionaryPosition, SeekOrigin.Begin);
      // Seek can stop short of the requested offset, so the resulting position is checked and an
      // IOException is thrown on a mismatch.
      if (stream.Position != dictionaryPosition)
      {
        throw new IOException("查询错误");
      }

      this.ReadBuffer(reader);

      // The position just past the dictionary is kept so End() can leave the stream after it,
      // where the data following the entries is expected.
      bakupPosition = stream.Position;
      stream.Seek(currentPosition, SeekOrigin.Begin);
      if (stream.Position != currentPosition)
      {
        throw new IOException("查询错误");
      }
    }

    /// <summary>
    /// 辞書の読み込みを終了する。
    /// </summary>
    protected void End()
    {
      // The stream is left positioned after the dictionary, not after the last entry that was
      // read.
      stream.Seek(bakupPosition, SeekOrigin.Begin);
      if (stream.Position != bakupPosition)
      {
        throw new IOException("查询错误");
      }
    }

    /// <summary>
    /// ストリームから、ヘッダーのみを読み込む。
    /// </summary>
    public void Read()
    {
      this.Begin();
      BinaryReader reader = new BinaryReader(stream);

      version = reader.ReadUInt32();

      this.End();
    }

    /// <summary>
    /// ストリームから、デザインシンボルリストを読み込む
    /// </summary>
    /// <param name="symbolItems">デザインシンボルリストへの参照</param>
    /// <remarks>
    /// 指定されたストリームから、デザインシンボルリストを読み込む。
    /// </remarks>
    /// <exception cref="IOException">ストリームの処理に失敗した場合。</exception>
    public void Read(ref List<DesignSymbolItem> symbolItems)
    {
      this.Begin();
      // A null list is replaced by a new one; a list that is passed in is appended to and not
      // cleared.
      if (symbolItems == null)
      {
        symbolItems = new List<DesignSymbolItem>();
      }

      int i, nNumSymbol;
      DesignSymbolItem symbolItem;
      BinaryReader reader = new BinaryReader(stream);

      version = reader.ReadUInt32();

      nNumSymbol = reader.ReadInt32();
      for (i = 0; i < nNumSymbol; ++i)
      {
        // Each entry is read under a key prefix built from its index, for example "0." and "1.".
        string key = string.Format("{0}.", i);

        symbolItem = new DesignSymbolItem();
        // The value map is reloaded for every entry before the item reads its fields from it.
        this.ReadValues(reader);
        symbolItem.Read(this, key);

        symbolItems.Add(symbolItem);
      }

      this.End();
    }

    protected DesignSymbolItem Read(BinaryReader reader, string key)
    {
      DesignSymbolItem item = new DesignSymbolItem();

      this.ReadValues(reader);
      item.Read(this, key);

      return item;
    }

  }

}
