namespace ValleLia.Tools
{
  /// <summary>
  /// コンテキストメニューのセパレータ(分離)アイテム
  /// </summary>
  public class ContextMenuSeparatorItem : ContextMenuItem
  {          
    /// <summary>
    /// セパレータ(分離)アイテムか
    /// </summary>        
    public override bool IsSeparator
    {
      // A separator carries no state, so it reads and writes nothing and its copy is a fresh
      // instance.
      get { return true ; }
    }

    /// <summary>
    /// コマンドメニュー情報のコピーを返す
    /// </summary>
    public override ContextMenuItem Clone()
    {
      return new ContextMenuSeparatorItem() ;
    }
  }
}
