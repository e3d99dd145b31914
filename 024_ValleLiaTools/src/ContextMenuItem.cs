using System.IO ;
using System.Collections.Generic ;

namespace ValleLia.Tools
{
  /// <summary>
  /// コンテキストメニューのアイテム
  /// </summary>
  public class ContextMenuItem
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ContextMenuItem()
    {
    }
               
    /// <summary>
    /// コマンドアイテムか
    /// </summary>        
    public virtual bool IsCommand
    {
      // The base item is neither command, separator nor pop-up, so only subclasses answer true.
      get { return false ; }
    }

    /// <summary>
    /// セパレータ(分離)アイテムか
    /// </summary>        
    public virtual bool IsSeparator
    {
      get { return false ; }
    }

    /// <summary>
    /// ポップアップアイテムか
    /// </summary>        
    public virtual bool IsPopup
    {
      get { return false ; }
    }

    /// <summary>
    /// コマンドメニューの状態をリセットする関数
    /// </summary>        
    public virtual void ResetEnable(ContextMenuInfo info)
    {      
    }

    /// <summary>
    /// Does nothing here, so items without a command state are left untouched when all states are
    /// reset.
    /// </summary>
    public virtual void ResetEnable()
    {            
    }

    /// <summary>
    /// このコマンドはここに含まれるか
    /// </summary>
    /// <param name="commandItem">コマンドアイテム</param>
    /// <returns>ここに含まれてたら true</returns>
    public virtual bool Contains(ContextMenuCommandItem commandItem)
    {
      // The base item holds no commands, so a search through it never matches.
      return false ;
    }

    /// <summary>
    /// デフォルトのコマンドアイテムを捜す
    /// </summary>
    /// <param name="commandItems">コマンドアイテムリスト</param>
    public virtual void FindDefaultCommandItems(List<ContextMenuCommandItem> commandItems)
    {
    }


    /// <summary>
    /// コマンドメニュー情報のコピーを返す
    /// </summary>        
    public virtual ContextMenuItem Clone()
    {
      // Returns null, so every subclass that must survive a copy overrides this.
      return null ;
    }

    /// <summary>
    /// Reader から状態を読み込む
    /// </summary>
    /// <param name="reader">Reader</param>
    public virtual void Read(BinaryReader reader)
    {
    }

    /// <summary>
    /// Writer に状態を書き込む
    /// </summary>
    /// <param name="writer">Writer</param>
    public virtual void Write(BinaryWriter writer)
    {
    }

    /// <summary>
    /// 小計サイズを返す
    /// </summary>     
    public virtual int Count
    {
      // Each item counts as one entry toward the subtotal unless a subclass overrides the count.
      get { return 1 ; }
    }
  }
}
