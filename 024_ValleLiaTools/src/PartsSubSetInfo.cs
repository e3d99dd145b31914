/*
 * Holds the pipe-joining settings of a parts subset and moves them to and from a flat key-value
 * SettingsProvider. PartsSubSetPipeInfo is the root object. It owns a list of
 * PartsSubSetPipeJoiningMethodInfo entries, an optional PartsSubSetPipeConditionInfo and a
 * CustomData provider, and its Load, Save, Copy and equality methods walk into these children.
 * Every child key is the caller's baseKey with a dotted suffix added. A pipe saved under "Pipe"
 * therefore puts its second joining method under "Pipe.JoiningMethod1" and its condition limit
 * under "Pipe.Condition.Limit". Path conversion, language-specific ID rewriting and joint lookup
 * all go down into each joining method's three-slot Joints array.
 */
using System.Collections.Generic;
using System.Text;
using ValleLia.Math;

#nullable enable

namespace ValleLia.Tools
{
    /// <summary>
    /// パイプ結合条件
    /// </summary>
    public class PartsSubSetPipeInfo
    {
        /// <summary>
        /// 継手名称
        /// </summary>
        public string? Name;

        /// <summary>
        /// パイプ結合方法
        /// </summary>
        public List<PartsSubSetPipeJoiningMethodInfo> JoiningMethods;

        /// <summary>
        /// 拡張データ
        /// </summary>
        /// <remarks>
        /// 定尺長さ:配管定尺の場合の長さ
        /// </remarks>
        public SettingsProvider? CustomData;

        /// <summary>
        /// 適用条件
        /// </summary>
        public PartsSubSetPipeConditionInfo? Condition;


        /// <summary>
        /// シートID
        /// </summary>
        /// <remarks>
        /// シートIDは固定。フォルダIDによって、口径や材質を識別する
        /// </remarks>
        public string? SheetID;

        /// <summary>
        /// フォルダID
        /// </summary>
        public string? FolderID;

        /// <summary>
        /// デフォルトのフォルダを指定する場合
        /// </summary>
        public string? PipeDefaultFolder;

        /// <summary>
        /// サイズカテゴリー
        /// </summary>
        public string? PipeSizeCategory;

        /// <summary>
        /// constructor
        /// </summary>
        public PartsSubSetPipeInfo()
        {
            // Starts with an empty joining-method list, so a new instance has zero methods rather
            // than a null list; Load and Copy replace this list instead of appending to it.
            this.JoiningMethods = new List<PartsSubSetPipeJoiningMethodInfo>();
            return;
        }

        /// <summary>
        /// 文書をロードする
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        /// <returns>処理ステータス</returns>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            // Each GetValue call below gets a local variable by ref, seeded beforehand, and the
            // field is then assigned whatever that variable holds after the call; string fields
            // are seeded with an empty string.
            string? workstr = "";

            string? sheetid; //シート番号
            string? folderid;
            string? defaultfolder;
            string? sizecategory;

            this.Name = "";
            settings.GetValue(baseKey + ".Name", ref workstr);
            this.Name = workstr;


            // JoiningCount decides how many indexed entries are read; it is seeded with 0, so if
            // it still reads 0 no joining method is loaded and the list stays empty.
            var jointcount = 0;
            settings.GetValue(baseKey + ".JoiningCount", ref jointcount);
            // A fresh list replaces any earlier one, so calling Load twice on the same object does
            // not duplicate entries.
            this.JoiningMethods = new List<PartsSubSetPipeJoiningMethodInfo>();
            for (var loop = 0; loop < jointcount; loop++)
            {
                var joinginginfo = new PartsSubSetPipeJoiningMethodInfo();
                // Entry i is read from baseKey + ".JoiningMethod" + i, the same key Save writes
                // for list index i, so the list order survives a save-and-load round trip.
                joinginginfo.Load(baseKey + ".JoiningMethod" + loop, settings);
                this.JoiningMethods.Add(joinginginfo);
            }

            //拡張データを格納
            this.CustomData = new SettingsProvider();
            // CustomData is always replaced by a new provider before the ".Custom" subtree is read
            // into it, so after Load it is never null, even when nothing was stored there.
            PartsSubSetInfos.LoadSettingsProvider(this.CustomData, baseKey + ".Custom", settings);

            //ここまで

            this.Condition = null;


            // The boolean at baseKey + ".Condition" only says whether a condition exists; the
            // condition's own values sit under that same key with ".Limit" and
            // ".ComparisonOperator" added. Condition stays null when the flag reads false.
            bool haspipecondition = false;
            settings.GetValue(baseKey + ".Condition", ref haspipecondition);
            if (haspipecondition)
            {
                var pipeconditioninfo = new PartsSubSetPipeConditionInfo();
                pipeconditioninfo.Load(baseKey + ".Condition", settings);
                this.Condition = pipeconditioninfo;
            }

            // The four identifier strings use the same seed-then-assign pattern, and Save writes
            // these same four keys.
            sheetid = "";
            settings.GetValue(baseKey + ".SheetID", ref sheetid);
            this.SheetID = sheetid;

            folderid = "";
            settings.GetValue(baseKey + ".FolderID", ref folderid);
            this.FolderID = folderid;

            defaultfolder = "";
            settings.GetValue(baseKey + ".PipeDefaultFolder", ref defaultfolder);
            this.PipeDefaultFolder = defaultfolder;

            sizecategory = "";
            settings.GetValue(baseKey + ".PipeSizeCategory", ref sizecategory);
            this.PipeSizeCategory = sizecategory;

            // Every path through Load returns true.
            return true;
        }

        /// <summary>
        /// 文書に保存する
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            {
                // Save writes the same key layout that Load reads; null string fields are passed
                // to SetValue as they are.
                string? workstr = this.Name;
                settings.SetValue(baseKey + ".Name", workstr);
            }

            {
                var jointinfos = this.JoiningMethods;
                // For a null or empty list only JoiningCount 0 is written and no ".JoiningMethodN"
                // keys, which a later Load turns back into an empty list.
                if (jointinfos!=null && jointinfos.Count>0)
                {
                    int jointcount = this.JoiningMethods.Count;
                    settings.SetValue(baseKey + ".JoiningCount", jointcount);
                    // The index loop makes each entry's key suffix match its position; list entry
                    // 0 goes to ".JoiningMethod0", entry 1 to ".JoiningMethod1".
                    for (int loop = 0; loop < this.JoiningMethods.Count; loop++)
                    {
                        string workstr = ".JoiningMethod";
                        var jointinfo = this.JoiningMethods[loop];
                        jointinfo.Save(baseKey + workstr + loop, settings);
                    }
                }
                else
                {
                    settings.SetValue(baseKey + ".JoiningCount", 0);
                }
                //ここまで
            }
            // Custom data goes under baseKey + ".Custom", the subtree that Load reads back into a
            // fresh provider.
            PartsSubSetInfos.SaveSettingsProvider(this.CustomData, baseKey + ".Custom", settings);

            //条件
            if (this.Condition != null)
            {
                var conditioninfo = this.Condition!;

                // The true flag is written together with the condition's own keys; Load reads the
                // flag first and only then descends into the condition.
                settings.SetValue(baseKey + ".Condition",true);
                conditioninfo.Save(baseKey + ".Condition", settings);
            }
            else
            {
                // Writing false explicitly means a later Load leaves Condition null, even if older
                // condition keys are still present in the provider.
                settings.SetValue(baseKey + ".Condition", false);
            }

            {
                string? workstr = this.SheetID;
                settings.SetValue(baseKey + ".SheetID", workstr);
            }

            {
                string? workstr = this.FolderID;
                settings.SetValue(baseKey + ".FolderID", workstr);
            }

            {
                string? workstr = this.PipeDefaultFolder;
                settings.SetValue(baseKey + ".PipeDefaultFolder", workstr);
            }

            {
                string? workstr = this.PipeSizeCategory;
                settings.SetValue(baseKey + ".PipeSizeCategory", workstr);
            }

            return;
        }

        /// <summary>
        /// 情報を複製する
        /// </summary>
        /// <param name="source">複製情報</param>
        public void Copy(PartsSubSetPipeInfo source)
        {
            // Copy overwrites every field of this object from source. Joining methods and the
            // condition are rebuilt as new objects, so editing the copy's entries leaves the
            // source's entries untouched.
            this.Name = source.Name;
            {
                // The list is never shared: each source entry is copied into a new
                // PartsSubSetPipeJoiningMethodInfo, so a null or empty source list yields an empty
                // list here.
                this.JoiningMethods = new List<PartsSubSetPipeJoiningMethodInfo>();
                var jointinfos = source.JoiningMethods;
                if (jointinfos!=null && jointinfos.Count>0)
                {
                    for (int loop = 0; loop < source.JoiningMethods.Count; loop++)
                    {
                        var jointinfo = source.JoiningMethods[loop];
                        var workinfo = new PartsSubSetPipeJoiningMethodInfo();
                        workinfo.Copy(jointinfo);
                        this.JoiningMethods.Add(workinfo);
                    }
                }
                //ここまで
            }

            //拡張データを格納
            {
                var customdata = source.CustomData;
                if (customdata != null)
                {
                    // CustomData is taken through Clone rather than by assigning the reference; a
                    // null source leaves this object's CustomData null too.
                    this.CustomData = customdata.Clone();
                }
                else
                {
                    this.CustomData = null;
                }
                //ここまで
            }

            {
                var pipecondition = source.Condition;
                if (pipecondition != null)
                {
                    var copyinfo = pipecondition!;

                    // A new condition object receives the source's Limit and ComparisonOperator,
                    // so source and copy never hold the same condition instance.
                    var workinfo = new PartsSubSetPipeConditionInfo();
                    workinfo.Copy(copyinfo);

                    this.Condition = workinfo;
                }
                else
                {
                    this.Condition = null;
                }
            }


            // The identifier fields are strings, which are immutable in .NET, so plain assignment
            // is enough here.
            this.SheetID = source.SheetID;
            this.FolderID = source.FolderID;
            this.PipeDefaultFolder = source.PipeDefaultFolder;
            this.PipeSizeCategory = source.PipeSizeCategory;

            return;
        }

        /// <summary>
        /// オブジェクトを複製する
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        public PartsSubSetPipeInfo Clone()
        {
            // Clone builds a new instance and fills it through Copy, so the clone has its own
            // method list and condition, plus a cloned CustomData.
            var newinfo = new PartsSubSetPipeInfo();
            newinfo.Copy(this);
            return newinfo;
        }

        /// <summary>
        /// パイプ継手部品のパスを変換する
        /// </summary>
        /// <param name="info">パス変換情報</param>
        public void ConvertPipeJoiningMethod(PathConvertInfos? info)
        {
            // Passes the same PathConvertInfos to every joining method, and each method replaces
            // its three joint paths with the converted ones; a null or empty list leaves the
            // object unchanged.
            var jointinfos = this.JoiningMethods;
            if (jointinfos!=null && jointinfos.Count>0)
            {
                for (int loop = 0; loop < this.JoiningMethods.Count; loop++)
                {
                    var jointinfo = this.JoiningMethods[loop];
                    jointinfo.ConvertPipeJoiningMethod(info);
                }
            }
            return;
        }

        /// <summary>
        /// パイプ結合方法をとして追加する
        /// </summary>
        /// <param name="info"></param>
        public void AddPipeJoiningMethod(PartsSubSetPipeJoiningMethodInfo info)
        {
            // The list is a public field and may have been set to null; duplicates are not
            // checked, so the same info object can be added more than once.
            if (this.JoiningMethods == null)
            {
                this.JoiningMethods = new List<PartsSubSetPipeJoiningMethodInfo>();
            }
            this.JoiningMethods!.Add(info);
            return;
        }

        /// <summary>
        /// 指定された継手に適用できる、パイプ結合条件を取得する
        /// </summary>
        /// <param name="jointPath">継手のパス</param>
        /// <returns>パイプ結合条件</returns>
        public PartsSubSetPipeJoiningMethodInfo? GetPartsSubSetPipeJoiningMethodInfo(string jointPath)
        {
            // Scans in list order and returns the first method whose Joints holds jointPath under
            // ordinal string equality. It returns null when no method matches or the list is null.
            // For example, if methods 0 and 2 both list the path, method 0 is returned.
            var joiningmethods = this.JoiningMethods;
            if (joiningmethods != null)
            {
                for (int loop = 0; loop < this.JoiningMethods.Count; loop++)
                {
                    if (this.JoiningMethods[loop].UesJoint(jointPath))
                    {
                        var methodinfo = this.JoiningMethods[loop];
                        return methodinfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 言語によるシートID
        /// </summary>
        public void SheetIDByLanguage()
        {
            //フォルダーID
            this.SheetID = PartsID.GetSheetIDByLanguage(SheetID);

            //フォルダパス
            var jointinfos = this.JoiningMethods;
            // Besides SheetID, each joining method rewrites its non-empty joint slots to their
            // language-specific IDs; FolderID is left unchanged.
            if (jointinfos!=null && jointinfos.Count>0)
            {
                for (int loop = 0; loop < this.JoiningMethods.Count; loop++)
                {
                    this.JoiningMethods[loop].SheetIDByLanguage();
                }
            }
            return;
        }

        /// <summary>
        /// 定尺長さを取得する
        /// </summary>
        /// <returns>定尺長さ</returns>
        public double GetCutLength()
        {
            var customdata = this.CustomData;
            if (customdata != null && customdata.ContainsKey("定尺長さ"))
            {
                var lengthstr = customdata["定尺長さ"];
                if (!string.IsNullOrEmpty(lengthstr))
                {
                    double length = StringConvert.ToDouble(lengthstr);
                    return length;
                }
            }
            return 0.0;
        }

        /// <summary>
        /// 定尺長さを設定する
        /// </summary>
        /// <param name="length">定尺長さ</param>
        public void SetCutLength(double length)
        {
            //この部品に定尺長さが登録されている場合、この定尺長さを使用する
            if (this.CustomData == null)
            {
                // Creating the provider on demand lets SetCutLength work even after a Copy from a
                // source whose CustomData was null.
                this.CustomData = new SettingsProvider();
            }

            string lengthstr;
            // The number is stored as text under the key GetCutLength reads; double.ToString drops
            // a zero fraction, so 6000.0 is stored as "6000".
            lengthstr = length.ToString();
            CustomData.SetValue("定尺長さ", lengthstr);
            return;
        }

        /// <summary>
        /// オブジェクトを比較する
        /// </summary>
        /// 
        /// <param name="object">比較対象</param>
        ///
        /// <returns>比較結果</returns>
        public bool IsNearForObjectCompare(object? @object)
        {
            // Any object that is not a PartsSubSetPipeInfo, including null, counts as not near.
            if (@object is not PartsSubSetPipeInfo pipeinfo) return (false);

            {
                // Only the FolderFullID_Original that PartsID derives from SheetID and FolderID is
                // compared. Name, joining methods, custom data and condition play no part, so two
                // entries with the same sheet and folder are near even if their joining rules
                // differ.
                PartsID partsid1 = new PartsID(this.SheetID, this.FolderID);
                PartsID partsid2 = new PartsID(pipeinfo.SheetID, pipeinfo.FolderID);
                if (partsid1.FolderFullID_Original != partsid2.FolderFullID_Original)
                {
                    return (false);
                }
            }

            return (true);
        }

        /// <summary>
        /// オブジェクトを比較する
        /// </summary>
        /// 
        /// <param name="object">比較対象</param>
        ///
        /// <returns>比較結果</returns>
        public bool IsEqualsForObjectCompare(object? @object)
        {
            // Checks run in this order: the five string fields, then joining methods, custom data
            // and condition; the first difference returns false.
            if (@object is not PartsSubSetPipeInfo pipeinfo) return (false);

            if (this.Name != pipeinfo.Name)
            {
                return (false);
            }
            if (this.SheetID != pipeinfo.SheetID)
            {
                return (false);
            }
            if (this.FolderID != pipeinfo.FolderID)
            {
                return (false);
            }
            if (this.PipeDefaultFolder != pipeinfo.PipeDefaultFolder)
            {
                return (false);
            }
            if (this.PipeSizeCategory != pipeinfo.PipeSizeCategory)
            {
                return (false);
            }

            {
                // Joining methods must match in count and pairwise by index, so the same methods
                // in a different order compare as unequal.
                var joinkinfos1 = this.JoiningMethods!;
                var joinkinfos2count = pipeinfo.JoiningMethods!.Count;
                if (joinkinfos1.Count != joinkinfos2count)
                {
                    return (false);
                }
                for (var loop = 0; loop < joinkinfos1.Count; loop++)
                {
                    var joinkinfos2 = pipeinfo.JoiningMethods!;
                    if (this.JoiningMethods[loop].IsEqualsForObjectCompare(joinkinfos2[loop]) != true)
                    {
                        return (false);
                    }
                }
            }
            {
                // Two null CustomData values are equal, and one null against one non-null is
                // unequal.
                var customdata = this.CustomData;
                var customdata2 = pipeinfo.CustomData;
                if (customdata == null || customdata2 == null)
                {
                    if (customdata != customdata2)
                    {
                        return (false);
                    }
                }
                else if (customdata.IsEqualsForObjectCompare(customdata2) != true)
                {
                    return (false);
                }
            }

            {
                // Conditions are compared on Limit, with exact double equality, and on
                // ComparisonOperator; two null conditions are equal, and one null against one
                // non-null is unequal.
                var cond1 = this.Condition;
                if (cond1 != null)
                {
                    var cond2 = pipeinfo.Condition;
                    if (cond2 != null)
                    {
                        if (cond1.Limit != cond2.Limit)
                        {
                            return (false);
                        }
                        if (cond1.ComparisonOperator != cond2.ComparisonOperator)
                        {
                            return (false);
                        }
                    }
                    else
                    {
                        return (false);
                    }
                }
                else
                {
                    if (pipeinfo.Condition != null)
                    {
                        return (false);
                    }
                }
            }
            //ここまで
            return (true);
        }
    }

    //パイプに対する、結合条件
    public class PartsSubSetPipeJoiningMethodInfo
    {
        /// <summary>
        /// 適用する継手名称
        /// </summary>
        public string[] Joints;

        /// <summary>
        /// 方法番号
        /// </summary>
        public int MethodNo;

        /// <summary>
        /// 接続方法
        /// </summary>
        public string? Method;

        /// <summary>
        /// 継手形状
        /// </summary>
        public string? Construction;

        /// <summary>
        /// 継手の性別（オス・メス）
        /// </summary>
        public string? Gender;

        /// <summary>
        /// 継手材質
        /// </summary>
        public string? Material;

        /// <summary>
        /// 継手角度
        /// </summary>
        public string? Angle;


        /// <summary>
        /// パイプ形状
        /// </summary>
        public string? PipeConstruction;

        /// <summary>
        /// パイプの性別（オス・メス）
        /// </summary>
        public string? PipeGender;

        /// <summary>
        /// パイプ材質
        /// </summary>
        public string? PipeMaterial;

        /// <summary>
        /// パイプ加工方法
        /// </summary>
        public string? ProcessingMethod;

        /// <summary>
        /// 開先限界タイプ
        /// </summary>
        public LimitTypes LimitType;

        /// <summary>
        /// 開先限界寸法
        /// </summary>
        public double LimitSize;


        /// <summary>
        /// 開先限界タイプ
        /// </summary>
        public enum LimitTypes
        {
            /// <summary>
            /// None, UpperEqual and LowerEqual take the implicit values 0, 1 and 2, and the
            /// explicit 3 and 4 continue that sequence, so every member has a distinct value. None
            /// is what a new instance holds and the fallback Load passes to GetEnum.
            /// </summary>
            None,
            UpperEqual,
            LowerEqual,
            // 呼び出し側が使う項目
            GreaterOrEqual = 3,
            LessOrEqual = 4,
        }


        /// <summary>
        /// constructor
        /// </summary>
        public PartsSubSetPipeJoiningMethodInfo()
        {
            // Joints is allocated with three slots, which start as null. Load, Save, Copy, path
            // conversion, the language rewrite and UesJoint each loop over indexes 0 to 2 only.
            this.Joints = new string[3];
            return;
        }

        /// <summary>
        /// 文字列
        /// </summary>
        /// <returns>接続方法</returns>
        public override string ToString()
        {
            // Returns Method, which is still null on an instance that was only constructed and
            // never loaded or copied into.
            return (this.Method!);
        }

        /// <summary>
        /// 文書をロードする
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        /// <returns>処理ステータス</returns>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            // Reads the joints from ".Joint0" to ".Joint2", then MethodNo, the five joint
            // descriptors, the four pipe descriptors and the limit pair. Each key is a suffix on
            // baseKey and matches what Save writes.
            string? str0 = null;
            string? str1;
            string? str2;
            string? str3;
            string? str4;

            string? pipestr0 = null;
            string? pipestr1;
            string? pipestr2;
            string? pipestr3;

            int loop;
            for (loop = 0; loop < 3; loop++)
            {
                string id = "";
                settings.GetValue(baseKey + ".Joint" + loop, ref id);
                this.Joints[loop] = id;
            }

            {
                // MethodNo is seeded with 0 before the read.
                int workint = 0;
                settings.GetValue(baseKey + ".MethodNo", ref workint);
                this.MethodNo = workint;
            }

            str0 = "";
            settings.GetValue(baseKey + ".Method", ref str0);
            this.Method = str0;

            str1 = "";
            settings.GetValue(baseKey + ".Construction", ref str1);
            this.Construction = str1;

            str2 = "";
            settings.GetValue(baseKey + ".Gender", ref str2);
            this.Gender = str2;

            str3 = "";
            settings.GetValue(baseKey + ".Material", ref str3);
            this.Material = str3;

            str4 = "";
            settings.GetValue(baseKey + ".Angle", ref str4);
            this.Angle = str4;
            // ここまで

            pipestr0 = "";
            settings.GetValue(baseKey + ".PipeConstruction", ref pipestr0);
            this.PipeConstruction = pipestr0;

            pipestr1 = "";
            settings.GetValue(baseKey + ".PipeGender", ref pipestr1);
            this.PipeGender = pipestr1;

            pipestr2 = "";
            settings.GetValue(baseKey + ".PipeMaterial", ref pipestr2);
            this.PipeMaterial = pipestr2;

            pipestr3 = "";
            settings.GetValue(baseKey + ".ProcessingMethod", ref pipestr3);
            this.ProcessingMethod = pipestr3;

            // LimitType is read through GetEnum, with None passed as the fallback argument.
            this.LimitType = settings.GetEnum(baseKey + ".LimitType", LimitTypes.None);

            // LimitSize is seeded with 0 before the read.
            double limitsize = 0d;
            settings.GetValue(baseKey + ".LimitSize", ref limitsize);
            this.LimitSize = limitsize;
            //ここまで
            return (true);
        }

        /// <summary>
        /// 文書に保存する
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            // Exactly three joint keys are written, whatever the slots hold, matching the three
            // keys Load reads.
            for (int loop = 0; loop < 3; loop++)
            {
                string id = this.Joints[loop];
                settings.SetValue(baseKey + ".Joint" + loop, id);
            }

            {
                int work = this.MethodNo;
                settings.SetValue(baseKey + ".MethodNo", work);
            }

            {
                string? work = this.Method;
                settings.SetValue(baseKey + ".Method", work);
            }

            {
                string? work = this.Construction;
                settings.SetValue(baseKey + ".Construction", work);
            }

            {
                string? work = this.Gender;
                settings.SetValue(baseKey + ".Gender", work);
            }

            {
                string? work = this.Material;
                settings.SetValue(baseKey + ".Material", work);
            }

            {
                string? work = this.Angle;
                settings.SetValue(baseKey + ".Angle", work);
            }
            // ここまで

            {
                string? pipework = this.PipeConstruction;
                settings.SetValue(baseKey + ".PipeConstruction", pipework);
            }

            {
                string? pipework = this.PipeGender;
                settings.SetValue(baseKey + ".PipeGender", pipework);
            }

            {
                var pipework = this.PipeMaterial;
                settings.SetValue(baseKey + ".PipeMaterial", pipework);
            }

            {
                var pipework = this.ProcessingMethod;
                settings.SetValue(baseKey + ".ProcessingMethod", pipework);
            }

            {
                // The value is passed to SetValue typed as LimitTypes, and Load reads it back
                // through GetEnum.
                var work = this.LimitType;
                settings.SetValue(baseKey + ".LimitType", work);
            }

            {
                var work = this.LimitSize;
                settings.SetValue(baseKey + ".LimitSize", work);
            }
            //ここまで
            return;
        }

        /// <summary>
        /// 情報を複製する
        /// </summary>
        /// <param name="source">複製情報</param>
        public void Copy(PartsSubSetPipeJoiningMethodInfo source)
        {
            int loop;
            // Copies slot by slot into this object's own array, so the two instances never share a
            // Joints array; source.Joints needs at least three entries.
            for (loop = 0; loop < 3; loop++)
            {
                var work = source.Joints[loop];
                this.Joints[loop] = work;
            }


            // The remaining fields are value types or strings, so plain assignment gives an
            // independent copy.
            this.MethodNo = source.MethodNo;
            this.Method = source.Method;
            this.Construction = source.Construction;
            this.Gender = source.Gender;
            this.Material = source.Material;
            this.Angle = source.Angle;

            this.PipeConstruction = source.PipeConstruction;
            this.PipeGender = source.PipeGender;
            this.PipeMaterial = source.PipeMaterial;
            this.ProcessingMethod = source.ProcessingMethod;

            this.LimitType = source.LimitType;
            this.LimitSize = source.LimitSize;
            //ここまで

            return;
        }

        /// <summary>
        /// オブジェクトを複製する
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        public PartsSubSetPipeJoiningMethodInfo Clone()
        {
            // Clone is a new instance filled through Copy, so it has its own Joints array.
            var newinfo = new PartsSubSetPipeJoiningMethodInfo();
            newinfo.Copy(this);
            return newinfo;
        }

        /// <summary>
        /// パイプ結合方法の継手部品のパスを変換する
        /// </summary>
        /// <param name="info">パス変換情報</param>
        public void ConvertPipeJoiningMethod(PathConvertInfos? info)
        {
            // Every slot, empty or not, is passed through info.Convert and replaced with the
            // result.
            for (var lop = 0; lop < 3; lop++)
            {
                this.Joints[lop] = info!.Convert(this.Joints[lop]);
            }
            return;
        }

        /// <summary>
        /// 言語によるシートID
        /// </summary>
        public void SheetIDByLanguage()
        {
            // Only non-empty slots are rewritten: each is parsed as a PartsID, switched to its
            // language-specific ID and stored back as FolderFullID. Null or empty slots stay as
            // they are.
            for (var lop = 0; lop < 3; lop++)
            {
                var joint = this.Joints[lop];
                if (!string.IsNullOrEmpty(joint))
                {
                    var partsid = new PartsID(joint);
                    partsid = partsid.GetPartsIDByLanguage();
                    this.Joints[lop] = partsid.FolderFullID;
                }
            }
            return;
        }

        /// <summary>
        /// 利用する継手であるか
        /// </summary>
        /// <param name="jointPath">継手のパス</param>
        /// <returns>判定結果</returns>
        public bool UesJoint(string jointPath)
        {
            // Returns true when any of the three slots equals jointPath under ordinal,
            // case-sensitive string equality; no trimming or path normalisation is applied.
            for (var lop = 0; lop < 3; lop++)
            {
                if (this.Joints[lop] == jointPath)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// オブジェクトを比較する
        /// </summary>
        /// 
        /// <param name="object">比較対象</param>
        ///
        /// <returns>比較結果</returns>
        public bool IsEqualsForObjectCompare(object? @object)
        {
            // A null argument or one of another type gives false.
            var methodinfo = @object as PartsSubSetPipeJoiningMethodInfo;
            if (methodinfo == null)
            {
                return (false);
            }

            // Descriptor strings, LimitType and LimitSize (exact double equality) are compared
            // first. Joints come last and must match in length and slot by slot, so a joint moved
            // from slot 0 to slot 1 makes the objects unequal.
            if (this.Method != methodinfo.Method)
            {
                return (false);
            }
            if (this.Construction != methodinfo.Construction)
            {
                return (false);
            }
            if (this.Gender != methodinfo.Gender)
            {
                return (false);
            }
            if (this.Material != methodinfo.Material)
            {
                return (false);
            }
            if (this.Angle != methodinfo.Angle)
            {
                return (false);
            }

            if (this.PipeConstruction != methodinfo.PipeConstruction)
            {
                return (false);
            }
            if (this.PipeGender != methodinfo.PipeGender)
            {
                return (false);
            }
            if (this.PipeMaterial != methodinfo.PipeMaterial)
            {
                return (false);
            }
            if (this.ProcessingMethod != methodinfo.ProcessingMethod)
            {
                return (false);
            }
            if (this.LimitType != methodinfo.LimitType)
            {
                return (false);
            }
            if (this.LimitSize != methodinfo.LimitSize)
            {
                return (false);
            }

            {
                var joints = this.Joints;
                var count = joints.Length;
                if (count != methodinfo.Joints.Length)
                {
                    return (false);
                }
                for (int loop = 0; loop < count; loop++)
                {
                    if (joints[loop] != methodinfo.Joints[loop])
                    {
                        return (false);
                    }
                }
            }
            return (true);
        }
    }

    //パイプに対する、適用条件
    public class PartsSubSetPipeConditionInfo
    {
        /// <summary>
        /// 値
        /// </summary>
        public double Limit;

        /// <summary>
        /// 比較演算子
        /// </summary>
        public string? ComparisonOperator;

        /// <summary>
        /// 文書をロードする
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        /// <returns>処理ステータス</returns>
        public bool Load(string baseKey, SettingsProvider settings)
        {
            // Limit is seeded with 0 and ComparisonOperator with an empty string. When
            // PartsSubSetPipeInfo calls this, baseKey already ends in ".Condition", so the keys
            // become ".Condition.Limit" and ".Condition.ComparisonOperator".
            string? str0 = null;

            double worklimit = 0d;
            settings.GetValue(baseKey + ".Limit", ref worklimit);
            this.Limit = worklimit;

            str0 = "";
            settings.GetValue(baseKey + ".ComparisonOperator", ref str0);
            this.ComparisonOperator = str0;

            //ここまで
            return (true);
        }

        /// <summary>
        /// 文書に保存する
        /// </summary>
        /// <param name="baseKey">キーの名称</param>
        /// <param name="settings">記述元</param>
        public void Save(string baseKey, SettingsProvider settings)
        {
            {
                // Writes the same two keys that Load reads.
                var work = this.Limit;
                settings.SetValue(baseKey + ".Limit", work);
            }

            {
                string? work = this.ComparisonOperator;
                settings.SetValue(baseKey + ".ComparisonOperator", work);
            }

            return;
        }

        /// <summary>
        /// 情報を複製する
        /// </summary>
        /// <param name="source">複製情報</param>
        public void Copy(PartsSubSetPipeConditionInfo source)
        {
            // Both fields are a double and a string, so plain assignment gives an independent
            // copy.
            this.Limit = source.Limit;
            this.ComparisonOperator = source.ComparisonOperator;

            //ここまで
            return;
        }

        /// <summary>
        /// オブジェクトを複製する
        /// </summary>
        /// <returns>複製オブジェクト</returns>
        public PartsSubSetPipeConditionInfo Clone()
        {
            // Clone is a new instance filled through Copy.
            var newinfo = new PartsSubSetPipeConditionInfo();
            newinfo.Copy(this);
            return newinfo;
        }
    }
}
