/*
 * Holds the options for automatic PDF export as public fields and moves them to and from a
 * SettingsProvider. The constructor gives every field a default. Load reads each value under a
 * "PdfAutoExportSetting." key, presetting a local variable with a fallback before each GetValue
 * call. Save writes every public field back under the same keys. Some of Load's fallbacks differ
 * from the constructor's defaults, so which default a field ends with depends on whether Load ran.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace ValleLia.Tools
{
    /// <summary>
    /// PDF自動出力設定を保持するクラス
    /// </summary>
    public class PdfAutoExportSetting
    {
        /// <summary>
        /// Root folder under the user's Personal folder. It is used as the FolderPath default in
        /// the constructor and as Load's fallback, and Save never writes it.
        /// </summary>
        private string DefaultFolderPath;//図面TOPのフォルダ
        public bool Enabled;//自動出力を使用するかどうか
        public bool AutoFolder;//保存フォルダ名を図面と同じにする
        public string FolderPath;//保存フォルダ名
        public bool MultiFile;//ページ保存ファイル名"複数ページを1ファイルにする場合"
        public bool DailyFileName;//日毎に別のファイル名
        public bool SizeFilterEnabled;//別Dir出力用用紙サイズフィルタ設定項目の使用有無
        public string SizeFilter;//別Dir出力用用紙サイズフィルタ設定項目の用紙サイズ文字列（"A0","A1","A2","A3","A4"などが入力予定）
        public bool Mark1;//割線を表示
        public bool Mark2;//フェルール／スプリング類を表示
        public bool Mark3;//外部図形／計装ループを表示
        public bool Mark4;//値ノード／Expressionノードを表示
        public string ColorType;//"モノクロ（印刷頒布許可不可）"／"グレースケール（印刷頒布許可可能）"／"カラー（印刷頒布許可可能）"
        public bool Paint;//塗りを印刷する
        public bool IsDrawFlowDirection;//電気のマーカーの向きも印刷する
        public bool ScalePen;//ペンの太さを拡大縮小する
        public bool NotUseNonSearchLayerColor;//サーチ不可レイヤー色を無効にする
        public bool NotUseExternalColor;//外部／計装ファイル色を無効にする
        public bool IsPrintFloating;//全ての外部／計装を印刷する

        public bool EmbedFont;//フォントを埋め込む
        public bool UsePassword;//パスワードを付加
        public string Password;//パスワード
        public bool Permission;//コピー・印刷許可
        /// <summary>
        /// DivideLevel, ShapeLevel and ImageLevel are plain ints with no range check in Load or
        /// Save; they default to 3, 2 and 2.
        /// </summary>
        public int DivideLevel;//分割画像品質
        public int ShapeLevel;//図形品質
        public int ImageLevel;//画像品質
        public bool MicroShape;//20ピクセル以下の線分だけを非表示にする
        public SizeF PaperSize;//用紙の自動出力サイズ

        public bool UseFilenameFormat;//図面名→PDFファイル名変換文字列を有効にする
        public string FilenameFormatName;//図面名→PDFファイル名変換文字列

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PdfAutoExportSetting()
        {
            string strDefaultFolderName = "Rebro Documents";
            // Path.Combine joins the Personal folder and the fixed subfolder name with one
            // separator.
            DefaultFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), strDefaultFolderName);
            Enabled = false;
            AutoFolder = true;
            FolderPath = DefaultFolderPath;
            MultiFile = false;
            DailyFileName = false;
            SizeFilterEnabled = false;
            SizeFilter = null;
            // Mark1 to Mark4 all default to true, both here and in Load's fallbacks.
            Mark1 = true;
            Mark2 = true;
            Mark3 = true;
            Mark4 = true;
            // ColorType defaults to the literal "color", which Load also uses as its fallback.
            ColorType = "color";
            Paint = true;
            IsDrawFlowDirection = false;
            ScalePen = false;
            NotUseNonSearchLayerColor = false;
            // NotUseExternalColor starts true here and in Load's fallback, unlike
            // NotUseNonSearchLayerColor.
            NotUseExternalColor = true;
            IsPrintFloating = false;
            EmbedFont = false;
            UsePassword = false;
            Password = null;
            // Permission defaults to true while UsePassword is false and Password is null.
            Permission = true;
            DivideLevel = 3;
            ShapeLevel = 2;
            ImageLevel = 2;
            MicroShape = false;
            // PaperSize defaults to 297 by 210, but Load's fallback for each side is 0.
            PaperSize = new SizeF(297f, 210f);
            UseFilenameFormat = false;
            FilenameFormatName = null;
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        /// <param name="settings"></param>
        public void Load(SettingsProvider settings)
        {
            string f_strFileName, f_strPassword, f_strColorType, f_strFilter;
            f_strFilter = null;
            f_strColorType = null;
            f_strPassword = null;
            f_strFileName = null;

            // Each step sets the local to a fallback, passes it by ref to GetValue, then copies it
            // into the field; the preset is what the field receives if GetValue does not overwrite
            // it.
            bool f_bln = false;
            settings.GetValue("PdfAutoExportSetting.Enabled", ref f_bln);
            Enabled = f_bln;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.AutoFolder", ref f_bln);
            AutoFolder = f_bln;

            // FolderPath falls back to DefaultFolderPath, which the constructor has already
            // computed.
            f_strFileName = DefaultFolderPath;
            settings.GetValue("PdfAutoExportSetting.FolderPath", ref f_strFileName);
            FolderPath = f_strFileName;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.MultiFile", ref f_bln);
            MultiFile = f_bln;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.DailyFileName", ref f_bln);
            DailyFileName = f_bln;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.SizeFilterEnabled", ref f_bln);
            SizeFilterEnabled = f_bln;

            // SizeFilter is stored under the key SizeFilterIndex, not SizeFilter; Load and Save
            // must keep using that same key name.
            f_strFilter = null;
            settings.GetValue("PdfAutoExportSetting.SizeFilterIndex", ref f_strFilter);
            SizeFilter = f_strFilter;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.Mark1", ref f_bln);
            Mark1 = f_bln;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.Mark2", ref f_bln);
            Mark2 = f_bln;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.Mark3", ref f_bln);
            Mark3 = f_bln;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.Mark4", ref f_bln);
            Mark4 = f_bln;

            f_strColorType = "color";
            settings.GetValue("PdfAutoExportSetting.ColorType", ref f_strColorType);
            ColorType = f_strColorType;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.Paint", ref f_bln);
            Paint = f_bln;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.IsDrawFlowDirection", ref f_bln);
            IsDrawFlowDirection = f_bln;

            // The fallback true differs from the constructor's false, so ScalePen can become true
            // after Load where a fresh instance has false.
            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.ScalePen", ref f_bln);
            ScalePen = f_bln;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.NotUseNonSearchLayerColor", ref f_bln);
            NotUseNonSearchLayerColor = f_bln;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.NotUseExternalColor", ref f_bln);
            NotUseExternalColor = f_bln;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.IsPrintFloating", ref f_bln);
            IsPrintFloating = f_bln;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.EmbedFont", ref f_bln);
            EmbedFont = f_bln;

            // UsePassword and Password are read independently; nothing here ties a true
            // UsePassword to a non-null Password.
            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.UsePassword", ref f_bln);
            UsePassword = f_bln;

            f_strPassword = null;
            settings.GetValue("PdfAutoExportSetting.Password", ref f_strPassword);
            Password = f_strPassword;

            f_bln = true;
            settings.GetValue("PdfAutoExportSetting.Permission", ref f_bln);
            Permission = f_bln;

            // One int local carries the three quality levels, with fallbacks 3, 2 and 2 matching
            // the constructor.
            int f_int = 3;
            settings.GetValue("PdfAutoExportSetting.DivideLevel", ref f_int);
            DivideLevel = f_int;

            f_int = 2;
            settings.GetValue("PdfAutoExportSetting.ShapeLevel", ref f_int);
            ShapeLevel = f_int;

            f_int = 2;
            settings.GetValue("PdfAutoExportSetting.ImageLevel", ref f_int);
            ImageLevel = f_int;

            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.MicroShape", ref f_bln);
            MicroShape = f_bln;

            // Width and height fall back to 0 rather than the constructor's 297 by 210. If
            // GetValue leaves only the height untouched after a stored width of 420, the paper
            // becomes 420 by 0.
            float f_float = 0f;
            settings.GetValue("PdfAutoExportSetting.PaperSize.Width", ref f_float);
            // Assigning Width directly compiles only because PaperSize is a field of struct type,
            // so the value is changed in place; as a property this assignment would be rejected.
            PaperSize.Width = f_float;

            f_float = 0f;
            settings.GetValue("PdfAutoExportSetting.PaperSize.Height", ref f_float);
            PaperSize.Height = f_float;

            // UseFilenameFormat and FilenameFormatName are also read independently, with fallbacks
            // false and null.
            f_bln = false;
            settings.GetValue("PdfAutoExportSetting.UseFilenameFormat", ref f_bln);
            UseFilenameFormat = f_bln;
            string f_strString = null;
            settings.GetValue("PdfAutoExportSetting.FilenameFormatName", ref f_strString);
            FilenameFormatName = f_strString;
            // Keeps the instance reachable until every field has been assigned.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// 設定を保存する
        /// </summary>
        /// <param name="settings"></param>
        public void Save(SettingsProvider settings)
        {
            // Key names here must match Load's exactly, including SizeFilterIndex for SizeFilter
            // and the separate PaperSize.Width and PaperSize.Height keys.
            settings.SetValue("PdfAutoExportSetting.Enabled", this.Enabled);
            settings.SetValue("PdfAutoExportSetting.AutoFolder", this.AutoFolder);
            settings.SetValue("PdfAutoExportSetting.FolderPath", this.FolderPath);
            settings.SetValue("PdfAutoExportSetting.MultiFile", this.MultiFile);
            settings.SetValue("PdfAutoExportSetting.DailyFileName", this.DailyFileName);
            settings.SetValue("PdfAutoExportSetting.SizeFilterEnabled", this.SizeFilterEnabled);
            settings.SetValue("PdfAutoExportSetting.SizeFilterIndex", this.SizeFilter);
            settings.SetValue("PdfAutoExportSetting.Mark1", this.Mark1);
            settings.SetValue("PdfAutoExportSetting.Mark2", this.Mark2);
            settings.SetValue("PdfAutoExportSetting.Mark3", this.Mark3);
            settings.SetValue("PdfAutoExportSetting.Mark4", this.Mark4);
            settings.SetValue("PdfAutoExportSetting.ColorType", this.ColorType);
            settings.SetValue("PdfAutoExportSetting.Paint", this.Paint);
            settings.SetValue("PdfAutoExportSetting.IsDrawFlowDirection", this.IsDrawFlowDirection);
            settings.SetValue("PdfAutoExportSetting.ScalePen", this.ScalePen);
            settings.SetValue("PdfAutoExportSetting.NotUseNonSearchLayerColor", this.NotUseNonSearchLayerColor);
            settings.SetValue("PdfAutoExportSetting.NotUseExternalColor", this.NotUseExternalColor);
            settings.SetValue("PdfAutoExportSetting.IsPrintFloating", this.IsPrintFloating);
            settings.SetValue("PdfAutoExportSetting.EmbedFont", this.EmbedFont);
            settings.SetValue("PdfAutoExportSetting.UsePassword", this.UsePassword);
            settings.SetValue("PdfAutoExportSetting.Password", this.Password);
            settings.SetValue("PdfAutoExportSetting.Permission", this.Permission);
            settings.SetValue("PdfAutoExportSetting.DivideLevel", this.DivideLevel);
            settings.SetValue("PdfAutoExportSetting.ShapeLevel", this.ShapeLevel);
            settings.SetValue("PdfAutoExportSetting.ImageLevel", this.ImageLevel);
            settings.SetValue("PdfAutoExportSetting.MicroShape", this.MicroShape);
            settings.SetValue("PdfAutoExportSetting.PaperSize.Width", this.PaperSize.Width);
            settings.SetValue("PdfAutoExportSetting.PaperSize.Height", this.PaperSize.Height);
            settings.SetValue("PdfAutoExportSetting.UseFilenameFormat", this.UseFilenameFormat);
            settings.SetValue("PdfAutoExportSetting.FilenameFormatName", this.FilenameFormatName);
            GC.KeepAlive(this);
        }
    }
}
