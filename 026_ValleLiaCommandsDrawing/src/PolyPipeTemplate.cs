/*
 * Describes a poly pipe listing template. A system template comes from one of the five fixed
 * factory methods and resolves under the templates directory. A custom template lives under
 * LocalDataFiles in PolyPipeTemplate\. Custom template data is stored as indexed keys in
 * PolyPipeTemplates parameters: GetCustomTemplates reads the count and then Name, Comment and
 * Filename for each index, and SaveCustomTemplates writes them back from a list.
 * CreateNewTemplateFile copies a reference file into the first free TemplateN.xls slot and records
 * its Filename, and DeleteTemplateFile removes custom files only. FullPath is built from
 * SystemTemplate and Filename, so both must be set before copying or deleting.
 */
using System;
using System.IO;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ポリパイプ明細出力用のテンプレート
    /// </summary>
    public class PolyPipeTemplate
    {
        /// <summary>
        /// システムテンプレート
        /// =trueの場合、
        /// フルパスはテンプレートフォルダ配下
        /// テンプレートファイルの削除は不可
        /// </summary>
        public bool SystemTemplate = false;
        /// <summary>
        /// Shown in lists through ToString; CheckParam rejects a null or empty value.
        /// </summary>
        public string Name;
        public string Comment;
        /// <summary>
        /// Holds a bare file name; FullPath adds the folder in front of it.
        /// </summary>
        public string Filename;

        /// <summary>
        /// カスタムテンプレートファイルのフォルダ(SystemTemplateフラグOFF用)
        /// </summary>
        public const string PolyPipeTemplateFolder = "PolyPipeTemplate\\";

        /// <summary>
        /// カスタムテンプレートファイル名(連番)
        /// </summary>
        public const string PolyPipeTemplateFilename = "Template{0:d}.xls";

        /// <summary>
        /// フルパスを返す
        /// </summary>
        public string FullPath
        {
            get
            {
                // No separator is inserted between the parts, so the result is a valid path only
                // if the base directory string ends with one. Example: a custom template with
                // Filename "Template3.xls" gives LocalDataFiles +
                // "PolyPipeTemplate\Template3.xls".
                if (this.SystemTemplate)
                {
                    var filename = this.Filename;
                    var ans = Application.Directories.Templates + filename;
                    GC.KeepAlive(this);
                    return ans;
                }
                else
                {
                    var filename = this.Filename;
                    var path = PolyPipeTemplateFolder;
                    var ans = Application.Directories.LocalDataFiles + path + filename;
                    GC.KeepAlive(this);
                    return ans;
                }
            }
        }

        /// <summary>
        /// 表示用
        /// </summary>
        /// <returns>名前</returns>
        public override string ToString()
        {
            // Returns null when Name is unset.
            return this.Name;
        }

        /// <summary>
        /// テンプレートの取得
        /// </summary>
        /// <returns>取得できたテンプレートクラス</returns>
        public static PolyPipeTemplate GetSystemTemplate1()
        {
            // Each factory returns a new instance with SystemTemplate set, so FullPath resolves
            // Filename under the templates directory and DeleteTemplateFile refuses to remove it.
            var template = new PolyPipeTemplate();
            template.SystemTemplate = true;
            template.Name = "明細表と加工図";
            template.Comment = "(数量集計と繋がりの模式図)";
            template.Filename = "PolyPipeListTemplate1.xls";
            return template;
        }

        /// <summary>
        /// テンプレートの取得
        /// </summary>
        /// <returns>取得できたテンプレートクラス</returns>
        public static PolyPipeTemplate GetSystemTemplate2()
        {
            var template = new PolyPipeTemplate();
            template.SystemTemplate = true;
            template.Name = "明細表";
            template.Comment = "(数量集計のみ)";
            template.Filename = "PolyPipeListTemplate2.xls";
            return template;
        }

        /// <summary>
        /// テンプレートの取得
        /// </summary>
        /// <returns>取得できたテンプレートクラス</returns>
        public static PolyPipeTemplate GetSystemTemplate3()
        {
            var template = new PolyPipeTemplate();
            template.SystemTemplate = true;
            template.Name = "加工図";
            template.Comment = "(繋がりの模式図のみ)";
            template.Filename = "PolyPipeListTemplate3.xls";
            return template;
        }

        /// <summary>
        /// テンプレートの取得
        /// </summary>
        /// <returns>取得できたテンプレートクラス</returns>
        public static PolyPipeTemplate GetSystemTemplate4()
        {
            var template = new PolyPipeTemplate();
            template.SystemTemplate = true;
            template.Name = "明細表(複合)と加工図";
            template.Comment = "(数量集計(給水・給湯を１つのシートに集計)と繋がりの模式図)";
            template.Filename = "PolyPipeListTemplate4.xls";
            return template;
        }

        /// <summary>
        /// テンプレートの取得
        /// </summary>
        /// <returns>取得できたテンプレートクラス</returns>
        public static PolyPipeTemplate GetSystemTemplate5()
        {
            var template = new PolyPipeTemplate();
            template.SystemTemplate = true;
            template.Name = "明細表(複合)";
            template.Comment = "(数量集計のみ(給水・給湯を１つのシートに集計))";
            template.Filename = "PolyPipeListTemplate5.xls";
            return template;
        }

        /// <summary>
        /// テンプレートの取得
        /// </summary>
        /// <returns>取得できたテンプレートクラスのリスト</returns>
        public static System.Collections.Generic.List<PolyPipeTemplate> GetCustomTemplates()
        {
            var ans = new System.Collections.Generic.List<PolyPipeTemplate>();

            var pp = new ValleLia.Tools.PolyPipeTemplates();
            pp.Load(Application.Directories.LocalDataFiles);

            // A missing key yields 0, which means no custom templates and an empty list.
            var n = pp.Parameters.GetInt32("PolyPipeListup.TemplateCount", 0);
            if (0 < n)
            {
                for (int i = 0; i < n; ++i)
                {
                    var template = new PolyPipeTemplate();

                    string t1;
                    {
                        string t = "";
                        string k = "PolyPipeListup.TemplateName";
                        // The key is the prefix plus the index, e.g.
                        // "PolyPipeListup.TemplateName0". A missing key yields an empty string,
                        // which CheckParam rejects.
                        t1 = pp.Parameters.GetString(k + i, t);
                    }
                    template.Name = t1;

                    string u;
                    {
                        string t = "";
                        string k = "PolyPipeListup.TemplateComment";
                        u = pp.Parameters.GetString(k + i, t);
                    }
                    template.Comment = u;

                    string v;
                    {
                        string t = "";
                        string k = "PolyPipeListup.TemplateFilename";
                        v = pp.Parameters.GetString(k + i, t);
                    }
                    template.Filename = v;

                    // Entries with an empty Name or Filename are dropped, so the list can be
                    // shorter than n and its positions need not match the stored indices.
                    if (template.CheckParam())
                    {
                        ans.Add(template);
                    }
                }
            }

            return ans;
        }

        /// <summary>
        /// テンプレートの保存
        /// </summary>
        /// <param name="list">保存するテンプレートクラスのリスト</param>
        public static void SaveCustomTemplates(System.Collections.Generic.List<PolyPipeTemplate> list)
        {
            var pp = new ValleLia.Tools.PolyPipeTemplates();

            if ((list == null) || (list.Count == 0))
            {
                // A null or empty list saves a count of 0, which GetCustomTemplates reads as no
                // templates.
                pp.Parameters.set_Int32("PolyPipeListup.TemplateCount", 0);
                pp.Save(Application.Directories.LocalDataFiles);
                return;
            }

            // Keys are written with indices 0 to Count-1 in list order, matching the loop in
            // GetCustomTemplates. Values are not validated here, so a null Name or Filename is
            // stored as given.
            pp.Parameters.set_Int32("PolyPipeListup.TemplateCount", list.Count);

            {
                var n = list.Count;
                for (int i = 0; i < n; ++i)
                {
                    {
                        var v = list[i].Name;
                        pp.Parameters.set_String("PolyPipeListup.TemplateName" + i, v);
                    }

                    {
                        var v = list[i].Comment;
                        pp.Parameters.set_String("PolyPipeListup.TemplateComment" + i, v);
                    }

                    {
                        var v = list[i].Filename;
                        pp.Parameters.set_String("PolyPipeListup.TemplateFilename" + i, v);
                    }
                }
            }

            pp.Save(Application.Directories.LocalDataFiles);
        }

        /// <summary>
        /// 新規テンプレートファイルの作成
        /// </summary>
        /// <returns>成功したらtrue, 失敗ならfalse</returns>
        public bool CreateNewTemplateFile(string refTemplateFile)
        {
            //指定のファイルが存在しない場合
            if (!System.IO.File.Exists(refTemplateFile))
            {
                GC.KeepAlive(this);
                return false;
            }

            //ファイル名がかぶらなくなるまでループ
            int n = 1;
            // Tries slots 1 to 99 in order; "{0:d}" formats 3 as "Template3.xls". If all 99 slots
            // exist, the method returns false and Filename is unchanged.
            while (n < 100)
            {
                //テンプレートファイルの作成
                var filename = string.Format(PolyPipeTemplate.PolyPipeTemplateFilename, n);
                if (!System.IO.File.Exists(Application.Directories.LocalDataFiles + PolyPipeTemplateFolder + filename))
                {
                    // Filename must be set before the copy because FullPath builds the destination
                    // from it. The destination lies in the custom folder only when SystemTemplate
                    // is false.
                    this.Filename = filename;

                    try
                    {
                        //フォルダの作成
                        if (!System.IO.Directory.Exists(Application.Directories.LocalDataFiles + PolyPipeTemplate.PolyPipeTemplateFolder))
                        {
                            var x = PolyPipeTemplate.PolyPipeTemplateFolder;
                            System.IO.Directory.CreateDirectory(Application.Directories.LocalDataFiles + x);
                        }

                        // File.Copy without overwrite throws if the target exists, and the catch
                        // below turns that into false.
                        System.IO.File.Copy(refTemplateFile, this.FullPath);

                        if ((System.IO.File.GetAttributes(this.FullPath) & System.IO.FileAttributes.ReadOnly) != 0)
                        {
                            // The read-only bit is known to be set here, so XOR clears it while
                            // keeping the other attributes. Without this step, a copy of a
                            // read-only reference file would stay read-only.
                            var x = (int)System.IO.File.GetAttributes(this.FullPath) ^ (int)System.IO.FileAttributes.ReadOnly;
                            System.IO.File.SetAttributes(this.FullPath, (System.IO.FileAttributes)x);
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure returns false, but Filename keeps the name of the attempted
                        // slot.
                        return false;
                    }

                    return true;
                }

                n = n + 1;
            }

            GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// テンプレートファイルの削除
        /// </summary>
        /// <returns>成功したらtrue, 失敗ならfalse</returns>
        public bool DeleteTemplateFile()
        {
            // System templates are never deleted.
            if (this.SystemTemplate)
            {
                return false;
            }

            //テンプレートファイルの削除
            try
            {
                // File.Delete fails on read-only files, so the flag is cleared first; a missing
                // file makes GetAttributes throw, which returns false.
                if ((System.IO.File.GetAttributes(this.FullPath) & System.IO.FileAttributes.ReadOnly) != 0)
                {
                    var x = (int)System.IO.File.GetAttributes(this.FullPath) ^ (int)System.IO.FileAttributes.ReadOnly;
                    System.IO.File.SetAttributes(this.FullPath, (System.IO.FileAttributes)x);
                }

                System.IO.File.Delete(this.FullPath);
            }
            catch (Exception)
            {
                return false;
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// パラメータの確認
        /// </summary>
        /// <returns>成功したらtrue, 失敗ならfalse</returns>
        public bool CheckParam()
        {
            // Only Name and Filename are required; Comment may be empty.
            if (string.IsNullOrEmpty(this.Name))
            {
                GC.KeepAlive(this);
                return false;
            }

            if (string.IsNullOrEmpty(this.Filename))
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }
    }
}
