/*
 * Builds a CSV report that compares the application's loaded language data with the English and
 * Chinese XML files in Directories.Files. OnStart opens one writer on CheckLanguage.csv in the
 * temporary directory and passes it in turn to six checks: commands, entities, properties, value
 * lists, context menus and names, so their sections appear in that order. Each check loads its two
 * files into fresh objects, writes the XML name as a section line, runs the comparisons and hands
 * the filled lists to OutputDatas, which writes only non-empty groups. After the writer is closed,
 * the CSV is started for viewing and the command ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
  //=====================================================================
  //     XMLファイルの言語比較を行う
  //
  //     (1) 英語と中国語の言語ファイルを読み込む
  //     (2) 現在の言語データを基準として、それぞれの言語ファイルと比較する
  //     (3) 不足しているキー、余計なキーなどをCSVファイルに出力
  //=====================================================================
  public class CheckXmlLanguage : Command
  {
    //=================================================================
    //     コマンドイニシャライズ 2013_09_02
    //=================================================================
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
    {
      // The selection passed in is cleared, because the report does not use any selected entities.
      selectEntity.Clear();

      // GC.KeepAlive only keeps this instance reachable up to this point and does not affect the
      // return value.
      GC.KeepAlive(this);

      return true;
    }
    //=================================================================
    //     コマンドスタート
    //=================================================================
    public override void OnStart()
    {
      // The writer is declared outside the try so the finally block can tell whether the file was
      // opened; it stays null if the StreamWriter constructor throws, and then nothing is closed
      // or launched.
      StreamWriter writer = null;
      string csvFilePath;

      try
      {
        const string Encoding = "utf-8";
        string fileName;

        fileName = "CheckLanguage.csv";

        // Passing false overwrites any earlier CheckLanguage.csv instead of appending, so each run
        // yields a fresh report; text is encoded as UTF-8 through the Encoding constant.
        writer = new StreamWriter(Directories.Temporary + fileName,
                                  false,
                                  System.Text.Encoding.GetEncoding(Encoding));

        //-------------------------------
        //     コマンド情報
        //-------------------------------
        CheckCommandInfo(writer);

        //-------------------------------
        //     エンティティ情報
        //-------------------------------
        CheckEntityInfo(writer);

        //-------------------------------
        //     プロパティ情報
        //-------------------------------
        CheckPropertyInfo(writer);

        //-------------------------------
        //     リスト情報
        //-------------------------------
        CheckValueList(writer);

        //-------------------------------
        //     コンテキスト情報
        //-------------------------------
        CheckContextMenuInfo(writer);

        //-------------------------------
        //     ネーム情報
        //-------------------------------
        CheckNames(writer);
      }
      catch (Exception ex)
      {
        string message;

        // Any exception from opening the file or from a check, for example from one of the Load
        // calls, lands here; checks after the failing one are skipped, but sections already
        // written stay in the file.
        message = "CSVファイルの作成に失敗しました。(" + ex.Message + ")";

        MessageBox.ShowError(message);

      }
      finally
      {
        if (writer != null)
        {
          // Close flushes the buffered lines before the file is handed to another program; this
          // also runs after an error, so a partial report is still opened.
          writer.Close();
          writer.Dispose();

          csvFilePath = "CheckLanguage.csv";
          // The path is rebuilt from Directories.Temporary and the same file name used at
          // creation, and Process.Start is given it so the finished CSV is opened.
          System.Diagnostics.Process.Start(Directories.Temporary + csvFilePath);
        }
      }

      // The command ends itself once the report has been produced or the error shown, so no
      // further user input is expected.
      CommandEnd();
    }
    //=================================================================
    //     コマンドエンド 2013_09_02
    //=================================================================
    public override void OnEnd()
    {
    }
    //=================================================================
    //     モード変更時の処理 2013_09_04
    //=================================================================
    public override void OnModeChanged()
    {
    }

    //=================================================================
    //     コマンドエンター 2013_09_02
    //=================================================================
    public override void OnEnter()
    {
      // Confirming simply ends the command, because all the work is done in OnStart.
      CommandEnd();
    }
    //=================================================================
    //     コマンドエンターステータス 2013_09_02
    //=================================================================
    public override void OnEnterStatus(CommandStatus status)
    {
      // Enter is always enabled; there is no input to check.
      status.Enabled = true;

      GC.KeepAlive(this);
    }
    //=================================================================
    //     コマンドバック 2013_09_02
    //=================================================================
    public override void OnBack()
    {
    }
    //=================================================================
    //     コマンドバックステータス 2013_09_02
    //=================================================================
    public override void OnBackStatus(CommandStatus status)
    {
      // Back is also always enabled, even though OnBack does nothing.
      status.Enabled = true;

      GC.KeepAlive(this);
    }

    //=================================================================
    //     コマンド情報をチェックする 2013_09_04
    //=================================================================
    private void CheckCommandInfo(StreamWriter writer)
    {
      // Loads the English and Chinese command definitions into separate CommandInfos and compares
      // each with Application.CommandInfos, the data currently in use; the same two result lists
      // serve both comparisons.
      List<string> noContains;
      List<string> extra;
      CommandInfos source;
      CommandInfos destination;

      noContains = new List<string>();
      extra = new List<string>();
      source = new CommandInfos();
      destination = new CommandInfos();

      //-------------------------------
      //     データ読込
      //-------------------------------
      {
        const string DataName = "CommandInfos_EN.xml";
        string path;

        path = Directories.Files + DataName;

        // Only the command files are loaded with Info.GetOptions(); the other checks call Load
        // with the path alone.
        source.Load(path, Info.GetOptions());
      }
      {
        const string DataName = "CommandInfos_CN.xml";
        string path;

        path = Directories.Files + DataName;

        destination.Load(path, Info.GetOptions());
      }

      // The section title is written even when both comparisons find nothing, because OutputDatas
      // writes nothing for empty results.
      writer.WriteLine("CommandInfo.xml");

      //-------------------------------
      //     英語で比較
      //-------------------------------
      Application.CommandInfos.Compair(source, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "英語", noContains, extra);

      // The lists are emptied here; otherwise the Chinese section would repeat every entry found
      // in the English comparison.
      noContains.Clear();
      extra.Clear();

      //-------------------------------
      //     中国語で比較
      //-------------------------------
      Application.CommandInfos.Compair(destination, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "中国語", noContains, extra);
    }
    //=================================================================
    //     エンティティ情報をチェックする 2013_09_04
    //=================================================================
    private void CheckEntityInfo(StreamWriter writer)
    {
      // Follows the same sequence as the command check: EntityInfos_EN.xml and EntityInfos_CN.xml
      // are each compared with Application.EntityInfos.
      List<string> noContains;
      List<string> extra;

      noContains = new List<string>();
      extra = new List<string>();

      EntityInfos source;
      EntityInfos destination;

      source = new EntityInfos();
      destination = new EntityInfos();

      //-------------------------------
      //     データ読込
      //-------------------------------
      {
        const string DataName = "EntityInfos_EN.xml";
        string path;

        path = Directories.Files + DataName;

        source.Load(path);
      }
      {
        const string DataName = "EntityInfos_CN.xml";
        string path;

        path = Directories.Files + DataName;

        destination.Load(path);
      }

      writer.WriteLine("EntityInfos.xml");

      //-------------------------------
      //     英語で比較
      //-------------------------------
      Application.EntityInfos.Compair(source, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "英語", noContains, extra);

      // This reset before the Chinese run keeps the two language sections separate.
      noContains.Clear();
      extra.Clear();

      //-------------------------------
      //     中国語で比較
      //-------------------------------
      Application.EntityInfos.Compair(destination, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "中国語", noContains, extra);
    }
    //=================================================================
    //     プロパティ情報をチェックする 2013_09_03
    //=================================================================
    private void CheckPropertyInfo(StreamWriter writer)
    {
      // Same pattern for property definitions, compared against Application.PropertyInfos.
      List<string> noContains;
      List<string> extra;
      PropertyInfos source;
      PropertyInfos destination;

      noContains = new List<string>();
      extra = new List<string>();
      source = new PropertyInfos();
      destination = new PropertyInfos();

      //-------------------------------
      //     データ読込
      //-------------------------------
      {
        const string DataName = "PropertyInfos_EN.xml";
        string path;

        path = Directories.Files + DataName;

        source.Load(path);
      }
      {
        const string DataName = "PropertyInfos_CN.xml";
        string path;

        path = Directories.Files + DataName;

        destination.Load(path);
      }

      writer.WriteLine("PropertyInfos.xml");

      //-------------------------------
      //     英語で比較
      //-------------------------------
      Application.PropertyInfos.Compair(source, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "英語", noContains, extra);

      // Emptied so the Chinese results start from empty lists.
      noContains.Clear();
      extra.Clear();

      //-------------------------------
      //     中国語で比較
      //-------------------------------
      Application.PropertyInfos.Compair(destination, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "中国語", noContains, extra);
    }

    //=================================================================
    //     リストをチェックをする 2013_09_04
    //=================================================================
    private void CheckValueList(StreamWriter writer)
    {
      // Value lists also get a difference list, which goes to the four-argument Compair and is
      // printed by OutputDatas under its own heading.
      List<string> noContains;
      List<string> extra;
      List<string> difference;

      noContains = new List<string>();
      extra = new List<string>();
      difference = new List<string>();

      ValueLists source;
      ValueLists destination;

      source = new ValueLists();
      destination = new ValueLists();

      //-------------------------------
      //     データ読込
      //-------------------------------
      {
        const string DataName = "ValueLists_EN.xml";
        string path;

        path = Directories.Files + DataName;

        source.Load(path);
      }
      {
        const string DataName = "ValueLists_CN.xml";
        string path;

        path = Directories.Files + DataName;

        destination.Load(path);
      }

      writer.WriteLine("ValueLists.xml");

      //-------------------------------
      //     英語で比較
      //-------------------------------
      Application.ValueLists.Compair(source, noContains, extra, difference);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "英語", noContains, extra, difference);

      // The lists of missing and extra entries are emptied before the Chinese comparison.
      noContains.Clear();
      extra.Clear();

      //-------------------------------
      //     中国語で比較
      //-------------------------------
      Application.ValueLists.Compair(destination, noContains, extra, difference);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "中国語", noContains, extra, difference);
    }

    //=================================================================
    //     コンテキストメニューをチェックする 2013_09_09
    //=================================================================
    private void CheckContextMenuInfo(StreamWriter writer)
    {
      // Follows the value-list pattern for context menus, including the difference list passed to
      // Compair and OutputDatas.
      List<string> noContains;
      List<string> extra;
      List<string> difference;

      noContains = new List<string>();
      extra = new List<string>();
      difference = new List<string>();

      ContextMenuInfos source;
      ContextMenuInfos destination;

      source = new ContextMenuInfos();
      destination = new ContextMenuInfos();

      //-------------------------------
      //     データ読込
      //-------------------------------
      {
        const string DataName = "ContextMenuInfos_EN.xml";
        string path;

        path = Directories.Files + DataName;

        source.Load(path);
      }
      {
        const string DataName = "ContextMenuInfos_CN.xml";
        string path;

        path = Directories.Files + DataName;

        destination.Load(path);
      }

      writer.WriteLine("ContextMenuInfos.xml");

      //-------------------------------
      //     英語で比較
      //-------------------------------
      Application.ContextMenuInfos.Compair(source, noContains, extra, difference);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "英語", noContains, extra, difference);

      // The two key lists are reset so the Chinese section shows only its own results.
      noContains.Clear();
      extra.Clear();

      //-------------------------------
      //     中国語で比較
      //-------------------------------
      Application.ContextMenuInfos.Compair(destination, noContains, extra, difference);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "中国語", noContains, extra, difference);
    }

    //=================================================================
    //     ネーム情報をチェックする 2013_09_09
    //=================================================================
    private void CheckNames(StreamWriter writer)
    {
      // Unlike the other checks, the reference here is a third file, Names.xml, rather than
      // application data: source holds it, destination holds the English names and creation holds
      // the Chinese names.
      List<string> noContains;
      List<string> extra;

      noContains = new List<string>();
      extra = new List<string>();

      SettingsProvider source;
      SettingsProvider destination;
      SettingsProvider creation;

      source = new SettingsProvider();
      destination = new SettingsProvider();
      creation = new SettingsProvider();

      //-------------------------------
      //     データ読込
      //-------------------------------
      {
        // Names.xml is the base; CompairKey is called on it with each language file in turn.
        const string DataName = "Names.xml";
        string path;

        path = Directories.Files + DataName;

        source.Load(path);
      }
      {
        const string DataName = "Names_EN.xml";
        string path;

        path = Directories.Files + DataName;

        destination.Load(path);
      }
      {
        const string DataName = "Names_CN.xml";
        string path;

        path = Directories.Files + DataName;

        creation.Load(path);
      }

      // The section title is written before either comparison, so it appears even when no
      // differences are found.
      writer.WriteLine("Names.xml");

      //-------------------------------
      //     英語で比較
      //-------------------------------
      source.CompairKey(destination, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "英語", noContains, extra);

      // Cleared so the Chinese comparison begins with empty lists.
      noContains.Clear();
      extra.Clear();

      //-------------------------------
      //     中国語で比較
      //-------------------------------
      source.CompairKey(creation, noContains, extra);

      //-------------------------------
      //     結果出力
      //-------------------------------
      OutputDatas(writer, "中国語", noContains, extra);
    }

    //=================================================================
    //     比較結果のファイル出力 2013_09_04
    //=================================================================
    private void OutputDatas(StreamWriter writer,
                             string languageText,
                             List<string> noContains,
                             List<string> extra,
                             List<string> difference)
    {
      // Nothing is written for a language when every list is empty, so a clean result leaves only
      // the section's XML-name line; difference may be null, as the four-argument overload passes
      // it.
      if (noContains.Count > 0 ||
          extra.Count > 0      ||
          (difference != null && difference.Count > 0))
      {
        // The group labels mean missing entries, extra lines, and items whose counts do not match;
        // they head noContains, extra and difference respectively.
        const string LanguageMessage3 =
                     "不足分",
                     LanguageMessage4 =
                     "余計な行",
                     LanguageMessage5 =
                     "数の一致しない項目";

        // Leading commas place each level in its own column: language in the second, group label
        // in the third, each entry in the fourth. For example, noContains {"X"} for 英語 gives the
        // rows ",英語", ",,不足分", ",,,X".
        writer.WriteLine("," + languageText);

        if (noContains.Count > 0)
        {
          writer.WriteLine(",," + LanguageMessage3);

          foreach (string data in noContains)
          {
            writer.WriteLine(",,," + data);
          }
        }

        if (extra.Count > 0)
        {
          writer.WriteLine(",," + LanguageMessage4);

          foreach (string data in extra)
          {
            writer.WriteLine(",,," + data);
          }
        }

        if (difference != null && difference.Count > 0)
        {
          writer.WriteLine(",," + LanguageMessage5);

          foreach (string data in difference)
          {
            writer.WriteLine(",,," + data);
          }
        }
      }

      // GC.KeepAlive here has no effect on what was written.
      GC.KeepAlive(this);
    }

    private void OutputDatas(StreamWriter writer,
                             string languageText,
                             List<string> noContains,
                             List<string> extra)
    {
      // Passing null drops the third group, because OutputDatas checks difference for null before
      // each use.
      OutputDatas(writer, languageText, noContains, extra, null);
    }
    //-----------------------------------------------------------------
  }
}
