/*
 * Removes one box from a viewport's clip. OnInitialize reads an optional viewport ID from args[1],
 * rejects IDs that are not open viewports and attaches the shared clip command panel. OnStart
 * either removes the only box of that viewport at once and ends, or waits for the user to pick a
 * box, which OnSelectViewportClipBox passes to ResetClip. ResetClip edits the viewport entity,
 * drops the whole clip when its last box goes, revisits the viewport's section view marks and
 * commits. The panel buttons hand over to the set, edit and divide commands with the same viewport
 * ID.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using Viewport = ValleLia.Entities.Drawing.Viewport;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 鳶瞰図の表示範囲を解除するコマンドです。
  /// </summary>
  public class ViewportClipReset : Command
  {
    /// <summary>
    /// Selection item for clip boxes, created fresh in OnInitialize; its ViewportID stays 0 unless
    /// an ID argument was given, and that value decides both the direct-removal path in OnStart and
    /// the suffix the panel buttons add.
    /// </summary>
    SelectViewportClipBox selectViewportClipBox = null;

    ViewportClipCommandPanel commandPanel = null;

    /// <summary>
    /// True when the command path has five or more parts; it stops OnStart from removing a sole box
    /// without asking the user.
    /// </summary>
    bool isViewMenuFromRibbon = false;

    /// <summary>
    /// ViewportClipResetクラスのインスタンスを初期化します。
    /// </summary>
    public ViewportClipReset()
    {
    }


    /// <summary>
    /// 平面図の表示範囲を解除するコマンドを ユーザインターフェースから起動する際に、コマンドの実行ステータスが変更されるときに発生するイベントハンドラです。
    /// </summary>
    /// <param name="cmd">コマンドパスの配列</param>
    /// <param name="args">コマンド引数</param>
    /// <param name="selectEntity">図形の選択を表すオブジェクト</param>
    /// <param name="status">コマンドの実行ステータスを表すコマンドステータスオブジェクト</param>
    public static void OnCommandStatus(
      Database database,
      string[] cmd,
      string[] args,
      SelectEntity selectEntity,
      CommandStatus status)
    {
      // The command always exists; it starts disabled and is enabled only when the checks below
      // pass.
      status.Exists = true;
      status.Enabled = false;
      // With an ID argument the command is enabled only if the ID is nonzero and names a Viewport
      // entity whose Cliping is set; an ID of 0 or a non-viewport entity leaves it disabled.
      // Without the argument it is always enabled.
      if (args.Length >= 2)
      {
        uint viewportID = StringConvert.ToUInt32(args[1]);
        if (viewportID != 0)
        {
          var viewport = database.FindEntity(viewportID) as Viewport;
          if (viewport != null)
          {
            status.Enabled = viewport.Cliping;
          }
        }
      }
      else
      {
        status.Enabled = true;
      }
    }


    /// <summary>
    /// コマンドの初期化処理を行います。
    /// </summary>
    /// <param name="cmd">コマンドパスの配列</param>
    /// <param name="args">コマンド引数</param>
    /// <param name="selectEntity">図形の選択を表すオブジェクト</param>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // Any earlier entity selection is cleared so that only clip boxes are picked.
      selectEntity.Clear();

      selectViewportClipBox = new SelectViewportClipBox();

      if (args.Length >= 2)
      {
        uint viewportID = StringConvert.ToUInt32(args[1]);
        // An ID that is not among the open viewports fails initialization, so the command does not
        // start.
        if (Viewports.Contains(viewportID) == false)
        {
          GC.KeepAlive(this);
          return false;
        }
        selectViewportClipBox.ViewportID = viewportID;
        isViewMenuFromRibbon = (cmd.Length >= 5 ? 1 : 0) != 0;
      }

      // cmd must hold at least three parts, since cmd[2] is read unconditionally and passed to the
      // panel.
      commandPanel = new ViewportClipCommandPanel(cmd[2]);
      commandPanel.ViewportClipSetButtonClick += ViewportClipSetButton_ButtonClick;
      commandPanel.ViewportClipEditButtonClick += ViewportClipEditButton_ButtonClick;
      commandPanel.ViewportClipDivideButtonClick += ViewportClipDivideButton_ButtonClick;
      AddPanel(commandPanel, 20);     // パネル位置：右側上段

      return true;
    }


    /// <summary>
    /// 鳶瞰図の表示範囲を解除するコマンドを開始します。
    /// </summary>
    public override void OnStart()
    {
      SelectItem = selectViewportClipBox;

      uint viewportID = selectViewportClipBox.ViewportID;
      // Direct path: with a known viewport, not launched through the ribbon path, and exactly one
      // clip box, that box is removed at index 0 and the command ends with no picking. With two or
      // more boxes the user must choose which one to remove.
      if (viewportID != 0 && isViewMenuFromRibbon == false)
      {
        ValleLia.Drawing.Viewport viewport = Viewports[viewportID];
        if (viewport != null && viewport.Clip.GetBoxes().Count == 1)
        {
          ResetClip(viewport, 0);
          CommandEnd();

          return;
        }
      }

      OperationMessage = "解除するクリップを選択します";
    }


    /// <summary>
    /// 鳶瞰図の表示範囲を解除するコマンドを終了または中止します。
    /// </summary>
    public override void OnEnd()
    {
    }


    /// <summary>
    /// 決定ボタンがクリックされたときに呼び出されます。
    /// </summary>
    public override void OnEnter()
    {
      CommandEnd();
    }


    /// <summary>
    /// コマンド実行ステータスを更新します。
    /// </summary>
    /// <param name="status">コマンドの実行ステータスを表すコマンドステータスオブジェクト</param>
    public override void OnEnterStatus(CommandStatus status)
    {
      status.Enabled = true;

      GC.KeepAlive(this);
    }


    /// <summary>
    /// 戻りボタンがクリックされたときに呼び出されます。
    /// </summary>
    public override void OnBack()
    {
      // Pending, unflushed changes are discarded first; then an earlier flush is undone if one
      // exists, otherwise the command ends.
      CancelUpdateEntities();

      if (FlushCount > 0)
      {
        Undo();
      }
      else
      {
        CommandEnd();
      }
    }


    /// <summary>
    /// 戻りボタンの状態を設定します。
    /// </summary>
    /// <param name="status">コマンドの実行ステータスを表すコマンドステータスオブジェクト</param>
    public override void OnBackStatus(CommandStatus status)
    {
      status.Enabled = true;

      GC.KeepAlive(this);
    }


    /// <summary>
    /// 表示範囲の枠が選択されたときに呼び出されます。
    /// </summary>
    /// <param name="item">選択図形</param>
    public override void OnSelectViewportClipBox(SelectedViewportClipBox item)
    {
      // item.Index is the picked box's position in the clip's box list; the command stays active
      // afterwards, so boxes can be removed one after another.
      ResetClip(item.Viewport, item.Index);

      SetOperationMessage();
    }


    /// <summary>
    /// Works on the database entity with the same ID as the display viewport, not on the display
    /// object itself. A missing clip, an empty box list or an index outside 0..Count-1 returns
    /// without change. Example: three boxes and index 1 leave two, written back with SetBoxItems;
    /// one box and index 0 leave none, so Clip and all four show/hide ID lists are set to null.
    /// </summary>
    void ResetClip(ValleLia.Drawing.Viewport viewport, int index)
    {
      var sourceViewport = FindEntity(viewport.ID) as Viewport;
      if (sourceViewport != null)
      {
        ViewportClip clip = sourceViewport.Clip;
        if (clip == null)
        {
          GC.KeepAlive(this);
          return;
        }

        var boxItems = clip.GetBoxItems();
        if (boxItems == null || boxItems.Count == 0)
        {
          GC.KeepAlive(this);
          return;
        }

        if (index < 0 || index >= boxItems.Count)
        {
          GC.KeepAlive(this);
          return;
        }

        boxItems.RemoveAt(index);
        if (boxItems.Count == 0)
        {
          sourceViewport.Clip = null;
          sourceViewport.HideEntityIDs = null;
          sourceViewport.ShowEntityIDs = null;
          sourceViewport.HideExternalEntityIDs = null;
          sourceViewport.ShowExternalEntityIDs = null;
        }
        else
        {
          clip.SetBoxItems(boxItems);
          sourceViewport.Clip = clip;
        }
        // Each section view mark linked to the viewport is told about the changed clip; marks
        // whose UpdateForViewportClip returns false are collected and deleted together before the
        // single flush.
        DbEntities entities1 = 
            new DbEntities();
        foreach (uint sectionViewMarkID1 in 
            sourceViewport.SectionViewMarkIDs)
        {
          SectionViewMark sectionViewMark = 
              FindEntity(
                sectionViewMarkID1) as 
                SectionViewMark;
          if (sectionViewMark != null && 
            !sectionViewMark.UpdateForViewportClip())
            entities1.Add(sectionViewMark);
        }
        if (entities1.Count != 0)
          DeleteEntities(entities1);
        FlushUpdateEntities();
      }
    }


    void SetOperationMessage()
    {
      OperationMessage = "解除するクリップを選択します";
    }


    void ViewportClipSetButton_ButtonClick(object sender, EventArgs e)
    {
      // Builds the path of the set command and adds ViewMenu and the viewport ID when one is
      // known, e.g. ID 42 gives "Cmd.Drawing.ViewportClipSet.ViewMenu|42"; the main form then
      // starts it.
      string cmd = "Cmd.Drawing.ViewportClipSet";
      uint viewportID = selectViewportClipBox.ViewportID;
      if (viewportID != 0)
      {
        cmd += $".ViewMenu|{viewportID}";
      }

      Application.MainForm.OnCommand(cmd);

      GC.KeepAlive(this);
    }


    void ViewportClipEditButton_ButtonClick(object sender, EventArgs e)
    {
      // Same pattern as the set button, for the edit command.
      string cmd = "Cmd.Drawing.ViewportClipEdit";
      uint viewportID = selectViewportClipBox.ViewportID;
      if (viewportID != 0)
      {
        cmd += $".ViewMenu|{viewportID}";
      }

      Application.MainForm.OnCommand(cmd);

      GC.KeepAlive(this);
    }


    void ViewportClipDivideButton_ButtonClick(object sender, EventArgs e)
    {
      // Same pattern again, for the divide command.
      string cmd = "Cmd.Drawing.ViewportClipDivide";
      uint viewportID = selectViewportClipBox.ViewportID;
      if (viewportID != 0)
      {
        cmd += $".ViewMenu|{viewportID}";
      }

      Application.MainForm.OnCommand(cmd);

      GC.KeepAlive(this);
    }
  }
}
