/*
 * Represents a context-menu entry that runs a command identified by ID and Arg. ResetEnable(info)
 * can only switch Enable off, while the parameterless overload switches it back on, so
 * re-evaluating needs the parameterless call first. Read and Write stream the same five fields in
 * the same order. Convert2024 and Convert2026 rewrite command IDs in place and report whether the
 * ID changed.
 */
using System ;
using System.IO ;
using System.Collections.Generic ;

namespace ValleLia.Tools
{
  /// <summary>
  /// コンテキストメニューのコマンドアイテム
  /// </summary>
  public class ContextMenuCommandItem : ContextMenuItem
  {    
    /// <summary>
    /// コマンドは有効か
    /// </summary>
    public bool Enable ;
    
    /// <summary>
    /// コマンドアイテムの表示名称
    /// </summary>
    public string Name ;
    
    /// <summary>
    /// コマンドID
    /// </summary>
    public string ID ;

    /// <summary>
    /// コマンド引数
    /// </summary>
    public string Arg ;

    /// <summary>
    /// 強調表示
    /// </summary>
    public bool Default ;

    /// <summary>
    /// 無効時に非表示にするか
    /// </summary>
    public bool HideDisable ;
    
    /// <summary>
    /// コマンドアイテムか
    /// </summary>        
    public override bool IsCommand
    {
      get { return true ; }
    }

    /// <summary>
    /// コマンドメニューの状態をリセットする関数
    /// </summary>        
    public override void ResetEnable(ContextMenuInfo info)
    {      
      // A disabled item stays disabled here; only an enabled one is rechecked against info.
      if(Enable)
        Enable = info.Contains(this) ;
    }

    public override void ResetEnable()
    {            
      Enable = true ;
    }

    /// <summary>
    /// このコマンドはここに含まれるか
    /// </summary>
    /// <param name="commandItem">コマンドアイテム</param>
    /// <returns>ここに含まれてたら true</returns>
    public override bool Contains(ContextMenuCommandItem commandItem)
    {
      // Two items match only when both ID and Arg are equal; Name and the flags are ignored.
      if(ID == commandItem.ID && Arg == commandItem.Arg)
        return true ;

      return false ;
    }


    /// <summary>
    /// デフォルトのコマンドアイテムを捜す
    /// </summary>
    /// <param name="commandItems">コマンドアイテムリスト</param>
    public override void FindDefaultCommandItems(List<ContextMenuCommandItem> commandItems)
    {
      if(Default)
        commandItems.Add(this) ;
    }

    /// <summary>
    /// コマンドメニュー情報のコピーを返す
    /// </summary>
    public override ContextMenuItem Clone()
    {
      ContextMenuCommandItem item = new ContextMenuCommandItem() ;
      item.Enable     = Enable ;
      item.Name       = Name ;
      item.ID         = ID ;
      item.Arg        = Arg ;
      item.Default    = Default ;
      item.HideDisable  = HideDisable ;
      return item ;
    }
                
    /// <summary>
    /// Reader から状態を読み込む
    /// </summary>
    /// <param name="reader">Reader</param>
    public override void Read(BinaryReader reader)
    {
      // The order Enable, Name, ID, Arg, Default must match Write exactly; HideDisable is not part
      // of the stream.
      Enable  = reader.ReadBoolean() ;
      Name  = reader.ReadString() ;
      ID    = reader.ReadString() ;
      Arg   = reader.ReadString() ;
      Default = reader.ReadBoolean() ;            
    }
    
    /// <summary>
    /// Writer に状態を書き込む
    /// </summary>
    /// <param name="writer">Writer</param>
    public override void Write(BinaryWriter writer)
    {
      writer.Write(Enable) ;          
      writer.Write(Name) ;
      writer.Write(ID) ;
      // A null Arg is stored as an empty string, so after a round trip it reads back as "" rather
      // than null.
      if(Arg == null)
        writer.Write(string.Empty) ;
      else
        writer.Write(Arg) ;
      
      writer.Write(Default) ;
    }

    public bool Convert2024()
    {
        // Only IDs starting with the Fabricate or UnitChart drawing prefixes are mapped; any other
        // ID, including null, is left unchanged and returns false.
        if (!IsYFabricateCommandId(this.ID))
            return false;

        this.ID = ShortcutKeys.Convert2024_GetYFabricateCommandId(this.ID);
        return true;
    }

    public static bool IsYFabricateCommandId(string cmdId)
    {
        return !string.IsNullOrEmpty(cmdId) && (cmdId.StartsWith("Cmd.Drawing.Fabricate") || cmdId.StartsWith("Cmd.Drawing.UnitChart"));
    }

    public bool Convert2026()
    {
        if (string.IsNullOrEmpty(this.ID))
            return false;
        // Only these two exact IDs are renamed; for example "Cmd.Drawing.PropertyImport.CheX"
        // becomes "Cmd.Drawing.CheXImport".
        if(this.ID == "Cmd.Drawing.PropertyImport.DordeNo")
        {
            this.ID = "Cmd.Drawing.DordeNoImport";
            return true;
        }else if(this.ID == "Cmd.Drawing.PropertyImport.CheX")
        {
            this.ID = "Cmd.Drawing.CheXImport";
            return true;
        }

        return false;
    }
  }
}
