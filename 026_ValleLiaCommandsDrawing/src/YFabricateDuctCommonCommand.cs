/*
 * Reads and writes XML files that are encrypted with a Rijndael key derived from the current
 * Windows user name, and turns the read XML into comparable records of duct part data. ParseXml
 * calls LoadXml on a fixed file in the application's temporary directory. It builds one
 * FabricateDuctExportValue per Parts element, filling its dictionaries from the Category and Item
 * attributes. SaveXml and LoadXml both get their cipher from GetRijndaelManaged, so a file
 * round-trips only when both sides derive the same key. FabricateDuctExportValue and
 * FabricateDuctExportValueSortKey supply the equality rules used to match records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ValleLia.Commands.Drawing {
  [Serializable]
  public abstract class YFabricateDuctCommonCommand : YFabricateCommand {
    /// <summary>
    /// Name of the encrypted XML file that ParseXml reads from the application's temporary
    /// directory.
    /// </summary>
    public const string FPCXmlFileName = "RebroLinkToMirozo.xml";

    public const string FPCLinkFileExtension = "RebroLinkToMirozo";

    public const string FPCLinkFilePassword = "<LINK_FILE_PASSWORD>";

    public YFabricateDuctCommonCommand()
      : base() {
    }

    //単純にXmlを取得するだけ
    protected XmlDocument LoadXml(string fileName) {
      XmlDocument doc = null;

      FileStream fs = null;
      CryptoStream crpt = null;
      try {
        // FileMode.Open throws when the file is missing, and the catch turns that into a null
        // result, so callers see null both for a missing file and for an unreadable one.
        fs = new FileStream(fileName, FileMode.Open);
        // The key and IV depend on the Windows user name, so a file saved under another user name
        // fails to decrypt or parse here, and the method returns null.
        RijndaelManaged rm = GetRijndaelManaged();
        ICryptoTransform decryptor = rm.CreateDecryptor();
        crpt = new CryptoStream(fs, decryptor, CryptoStreamMode.Read);
        doc = new XmlDocument();
        //XML文書の読み込み
        doc.Load(crpt);
      }
      catch (System.Exception) {
        doc = null;
      }
      finally {
        // The crypto stream is closed before the file stream it wraps.
        if (crpt != null) crpt.Close();
        if (fs != null) fs.Close();
      }

      // GC.KeepAlive keeps this instance reachable until this point.
      GC.KeepAlive(this);
      return doc;
    }

    //lpDocから関連性の情報を抜き出して対応関係を作り出す
    protected List<FabricateDuctExportValue> ParseXml() {
      List<FabricateDuctExportValue> fabricateDuctExportValues = new List<YFabricateDuctCommonCommand.FabricateDuctExportValue>();
      string name;

      //XMLドキュメントを開く
      XmlDocument doc = LoadXml(ValleLia.Application.Directories.Temporary + FPCXmlFileName);
      // A missing or unreadable file gives an empty list, never null.
      if (doc == null) return fabricateDuctExportValues;

      XmlElement root = doc.DocumentElement;
      if (root == null) return fabricateDuctExportValues;
      foreach (var node in root.ChildNodes) {
        var part = node as XmlElement;
        if (part == null) continue;
        if (part.Name != "Parts") continue;

        //part内の情報を抜き出し
        var fabricateDuctExportValue = new FabricateDuctExportValue();
        foreach (var node1 in part.ChildNodes) {
          var category = node1 as XmlElement;
          if (category == null) continue;
          if (category.Name != "Category") continue;
          name = category.GetAttribute("Key");
          // Items are stored through the indexer, so a repeated Key within a category overwrites
          // the earlier value rather than throwing.
          if (name == "系統" || name == "パラメータ" || name == "プロパティ") {
            foreach (var node2 in category.ChildNodes) {
              var item = node2 as XmlElement;
              if (item == null) continue;
              if (item.Name != "Item") continue;
              string key = item.GetAttribute("Key");
              string value = item.GetAttribute("Value");
              if (name == "系統")
                fabricateDuctExportValue.YSystematics[key] = value;
              else if (name == "パラメータ")
                fabricateDuctExportValue.Parameters[key] = value;
              else
                fabricateDuctExportValue.Properties[key] = value;
            }
          }
          else if (name == "加工方法" || name == "部材") {	//加工方法が加わったので一緒に集計することにしておく
            foreach (var node2 in category.ChildNodes) {
              var item = node2 as XmlElement;
              if (item == null) continue;
              if (item.Name != "Item") continue;
              string key = item.GetAttribute("Key");
              string value = item.GetAttribute("Value");
              string note = item.GetAttribute("Note");
              if (name == "加工方法") {
                // The Item's Value and Note are kept together as a pair under its Key, the same
                // shape PartsInfos uses.
                var method = new KeyValuePair<string, string>(value, note);
                fabricateDuctExportValue.Methods[key] = method;
              }
              else {
                var partInfo = new KeyValuePair<string, string>(value, note);
                fabricateDuctExportValue.PartsInfos[key] = partInfo;
              }
            }
          }
          else if (name == "開口")
          {
                foreach (var node2 in category.ChildNodes)
                {
                    var openingItem = node2 as XmlElement;
                    if (openingItem == null) continue;
                    if (openingItem.Name != "Opening") continue;
                    var opening = new Dictionary<string, KeyValuePair<string, string>>();
                    string value1 = openingItem.GetAttribute("Value");
                    string note1 = openingItem.GetAttribute("Note");
                    var barKeys = new KeyValuePair<string, string>(value1, note1);
            
                    // The opening's own Value/Note pair is stored under its Note. A child Item
                    // whose Key equals that Note replaces it: with Note="A" and an Item Key="A",
                    // only the Item's pair remains.
                    opening[note1] = barKeys;
                    foreach (var node3 in openingItem.ChildNodes)
                    {
                        var item = node3 as XmlElement;
                        if (item == null) continue;
                        if(item.Name != "Item") continue;
                        string key = item.GetAttribute("Key");
                        string value = item.GetAttribute("Value");
                        string note = item.GetAttribute("Note");
                        var bars = new KeyValuePair<string, string>(value, note);
                        opening[key] = bars;
                    }
                    // Openings keep document order, which Equals relies on when comparing them
                    // index by index.
                    fabricateDuctExportValue.Openings.Add(opening);
                }
          }
        }
        fabricateDuctExportValues.Add(fabricateDuctExportValue);
      }

      GC.KeepAlive(this);
      return fabricateDuctExportValues;
    }

    protected bool SaveXml(string fileName, XmlDocument doc) {
      bool ret = true;

      FileStream fs = null;
      CryptoStream crpt = null;
      try {
        // FileMode.Create makes a new file or truncates an existing one before the encrypted XML
        // is written.
        fs = new FileStream(fileName, FileMode.Create);
        RijndaelManaged rm = GetRijndaelManaged();
        ICryptoTransform encryptor = rm.CreateEncryptor();
        crpt = new CryptoStream(fs, encryptor, CryptoStreamMode.Write);
        doc.Save(crpt);
        // When the debug flag is on, an unencrypted copy is also written under a fixed name in the
        // same directory as the target file.
        if (ValleLia.Application.get_Debug("角ダクト加工")) {
          var directory = System.IO.Directory.GetParent(fileName).ToString();
          var concat = directory + @"\" + @"RebroLinkToMirozoDebug.xml";
          doc.Save(concat);
        }
      }
      catch (System.Exception) {
        // Any exception, including one from a null doc, makes the method return false.
        ret = false;
      }
      finally {
        if (crpt != null) crpt.Close();
        if (fs != null) fs.Close();
      }
      GC.KeepAlive(this);
      return ret;
    }

    protected RijndaelManaged GetRijndaelManaged() {
      //このアプリケーション固有の文字列 + WindowsのユーザーName => ローカルなXXというな感じにする
      string strAppUnique = @"<APP_UNIQUE_SALT>";
      byte[] bSalt = System.Text.Encoding.UTF8.GetBytes(strAppUnique);
      // The Windows user name is stretched with PBKDF2 over a fixed salt and 1000 iterations, so
      // the same user always gets the same bytes.
      Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(Environment.UserName, bSalt);
      rfc.IterationCount = 1000;

      RijndaelManaged ret = new RijndaelManaged();
      // RijndaelManaged defaults to a 256-bit key and a 128-bit block, so the first 32 derived
      // bytes become the key and the next 16 become the IV. Swapping these two calls would change
      // both values, and files saved before the change could no longer be read.
      ret.Key = rfc.GetBytes(ret.KeySize / 8);
      ret.IV = rfc.GetBytes(ret.BlockSize / 8);
      GC.KeepAlive(this);
      return ret;
    }

    /// <summary>
    /// 対応表を作るためのキー
    /// </summary>
    public class FabricateDuctExportValue {
      /// <summary>
      /// 系統
      /// </summary>
      public Dictionary<string,string> YSystematics;

      /// <summary>
      /// そのたの項目　今回は加工方法
      /// </summary>
      public Dictionary<string,KeyValuePair<string , string>> Methods;

      /// <summary>
      /// 部材情報
      /// </summary>		
      public Dictionary<string,KeyValuePair<string , string>> PartsInfos;

      /// <summary>
      /// パラメータ
      /// </summary>		
      public Dictionary<string,string> Parameters;

      /// <summary>
      /// 開口
      /// </summary>
      public List<Dictionary<string,KeyValuePair<string , string>>> Openings;

      /// <summary>
      /// プロパティ
      /// </summary>
      public Dictionary<string,string> Properties;

            public FabricateDuctExportValue() {
        YSystematics = new Dictionary<string, string>();
        Methods = new Dictionary<string, KeyValuePair<string, string>>();
        PartsInfos = new Dictionary<string, KeyValuePair<string, string>>();
        Parameters = new Dictionary<string, string>();
        Openings = new List<Dictionary<string, KeyValuePair<string, string>>>();
        Properties = new Dictionary<string, string>();
            }

      //このクラスもクラスのデータ構造が違うので一致していることを厳密に判定したい
      public override bool Equals(object obj) {
        // Two records are equal when every collection has the same count and the same keys with
        // equal values. The checks stop at the first difference.
        var other = obj as FabricateDuctExportValue;
        if (other == null) return false;

        //Classのデータ構造が違ったケース　基本的には要素は等しい　で判定する
        if (other.YSystematics.Count != this.YSystematics.Count) return false;
        if (other.Methods.Count != this.Methods.Count) return false;
        if (other.PartsInfos.Count != this.PartsInfos.Count) return false;
        if (other.Parameters.Count != this.Parameters.Count) return false;
        if (other.Openings.Count != this.Openings.Count) return false;
        if (other.Properties.Count != this.Properties.Count) return false;

        //子供を全てチェックする
        foreach (var key in this.YSystematics.Keys) {
          if (!other.YSystematics.ContainsKey(key)) return false;
          // The key 要素ID must exist in both records, but its value is ignored, so records that
          // differ only in that value still count as equal.
          if (key == "要素ID") continue;
          if (this.YSystematics[key] != other.YSystematics[key]) return false;
        }
        foreach (var key in this.Methods.Keys) {
          if (!other.Methods.ContainsKey(key)) return false;
          
          // KeyValuePair equality compares both the Value and the Note.
          if (this.Methods[key].Equals(other.Methods[key]) == false) return false;
        }
        foreach (var key in this.PartsInfos.Keys) {
          if (!other.PartsInfos.ContainsKey(key)) return false;
          if (this.PartsInfos[key].Equals(other.PartsInfos[key]) == false) return false;
        }
        foreach (var key in this.Parameters.Keys) {
          if (!other.Parameters.ContainsKey(key)) return false;
          if (this.Parameters[key] != other.Parameters[key]) return false;
        }
        // The Openings counts were already checked equal, so other.Openings[i] is in range. The
        // same openings in a different order make the records unequal.
        for (int i = 0; i < this.Openings.Count; i++) {
          var op = this.Openings[i];
          var op2 = other.Openings[i];
          if (op.Count != op2.Count) return false;
          foreach (var key in op.Keys) {
            if (!op2.ContainsKey(key)) return false;
            if (op[key].Equals(op2[key]) == false) return false;
          }
        }
        foreach (var key in this.Properties.Keys) {
          if (!other.Properties.ContainsKey(key)) return false;
          if (this.Properties[key] != other.Properties[key]) return false;
        }

        return true;
      }
    }

    public class FabricateDuctExportValueSortKey : List<string> {
      public override int GetHashCode() {
        // XOR ignores order: ["a","b"] and ["b","a"] hash alike but are not Equal. Lists that are
        // equal always get the same hash.
        int hash = 0;
        foreach (var key in this) {
          hash ^= key.GetHashCode();
        }
        return hash;
      }

      public override bool Equals(object obj) {
        // Any List<string> is accepted. Elements are compared pairwise in order with string
        // equality.
        var List = obj as List<string>;
        if (List == null) return false;
        if (this.Count != List.Count) return false;
        for (int i = 0; i < this.Count; i++) {
          if (this[i] != List[i]) return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Selects the kind of output to produce: a link file, a correspondence chart, a straight list,
    /// or a flange list with one stepped item per page.
    /// </summary>
    public enum ExportModes {
      LinkFile, //通常：リンクファイル作成
      Chart, //対応表作成,
      StraightList,
      FlangeList //フランジリスト作成。１ページに段付き１個
    }
  }
}
