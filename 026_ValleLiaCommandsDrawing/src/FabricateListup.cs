/*
 * Runs the fabrication-listing command, which counts numbered pipe routes and writes them to an
 * Excel report and, optionally, a CSV file. OnStart puts route labels on screen, collects the
 * numbered entities into a Systematics set and sorts it by the stored order. It then shows the
 * dialog, whose template choice reloads the input items from the template's settings sheet. After
 * OK, it saves the order and the input values, asks for a file name, builds the workbook through
 * ListupAll and may export CSV through ExportCSV. OnEnd removes the labels.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Windows = System.Windows;

namespace ValleLia.Commands.Drawing {
  public class FabricateListup : FabricateCommand {
    /// <summary>
    /// Route groups built from the drawing in OnStart and shared with the dialog, the Excel builder
    /// and the CSV export.
    /// </summary>
    private Systematics systematics;
    /// <summary>
    /// Mark offsets passed to the workbook builder; they start at 3 and 1 and are replaced by the
    /// template's settings sheet when it holds values.
    /// </summary>
    private double markOffsetX;
    private double markOffsetY;
    /// <summary>
    /// Input item name to value, filled by InputData from the template and stored settings, edited
    /// through the dialog grid and saved back to Settings after OK.
    /// </summary>
    private Dictionary<string, string> inputData;
    /// <summary>
    /// Labels currently added to the view, kept so that ShowRubber and DeleteRubber can remove
    /// every one of them again.
    /// </summary>
    private List<ValleLia.Drawing.RubberOfRouteText> rubberItems;
    private FabricateListupDialog dlg;
    private bool isSpiralDuctFabricate;
    public FabricateListup() {
      this.markOffsetX = 3;
      this.markOffsetY = 1;
      this.inputData = new Dictionary<string, string>();
    }

    /// <summary>
    /// A fourth command token equal to "SpiralDuct" turns on spiral-duct mode, which is passed to
    /// the Systematics constructor in OnStart.
    /// </summary>
    public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
      selectEntity.Clear();
      this.rubberItems = new List<ValleLia.Drawing.RubberOfRouteText>();
      if(cmd.Length > 3 && cmd[3] == "SpiralDuct") {
        this.isSpiralDuctFabricate = true;
      }
      return true;
    }

    public override void OnStart() {
      string infomation = "";
      // The academic edition first tells the user about its limits: three outputs per system,
      // eight report rows and masked pipe lengths.
      if(Application.Info.AcademicOption) { 
        infomation = "莱辅络教育版的加工统计命令，有以下限制条件\n";
        infomation += "・每个系统的输出上限为3个\n";
        infomation += "・统计账票输出的行数上限为8行\n";
        infomation += "・配管长度值以“×××”显示";
        MessageBox.ShowInformation(infomation);
      }
      // Labels go on screen before the dialog opens so that the user can see each route's name and
      // number while choosing.
      this.ShowRubber();
      this.systematics = new Systematics(this.isSpiralDuctFabricate);
      // Entity lookups are buffered for the bulk FindEntities call that feeds Systematics.Add.
      this.BeginBufferingOfEntities();
      this.systematics.Add(this.FindEntities());
      this.EndBufferingOfEntities();

      // With no numbered routes, the user is told to run numbering first.
      if(this.systematics.SystematicsDic.Count == 0) {
        Message.Error("不存在进行过编号的路由。请使用[编号]命令进行编号之后再实施");
      }
      // The first SystematicOrder entity found is reused; if there is none, a new one is created.
      // On OK its Order receives the dialog's ordering and is written by FlushUpdateEntities.
      Entities.Drawing.SystematicOrder systematicOrder = null;
      Databases.DbEntities entities = this.FindEntities(typeof(Entities.Drawing.SystematicOrder));
      if(entities != null && entities.Count > 0) {
        foreach(Databases.DbEntity ent in entities.Values) {
          systematicOrder = (Entities.Drawing.SystematicOrder)ent;
          break;
        }
      }
      if(systematicOrder == null) {
        systematicOrder = (Entities.Drawing.SystematicOrder)this.CreateEntity(typeof(Entities.Drawing.SystematicOrder));
      }
      this.systematics.Sort(systematicOrder.Order);
      this.dlg = new FabricateListupDialog(this.systematics);
      this.dlg.TemplateChanged += new EventHandler(TemplateChanged);
      this.dlg.DispExcel = ValleLia.Application.Parameters.GetBoolean("Cmd.Drawing.FabricateListup.DispExcel", true);
      // Called once by hand so that the first template's input items are loaded into the grid
      // before the dialog opens.
      this.TemplateChanged(null, null);
      if(ModalDialog.Show(this.dlg) == Windows.Forms.DialogResult.OK) {
        systematicOrder.Order = this.systematics.GetOrder();
        this.FlushUpdateEntities();
        // Each input value is stored under "FabricateListup." plus its item name, the same key
        // InputData reads to override template defaults next time.
        foreach(string key in this.inputData.Keys) {
          this.Settings.set_String("FabricateListup." + key, this.inputData[key]);
        }

        string saveFilename = "";
        string reportFilename = "";
        // A file name is requested only when Excel is installed; without Excel, saveFilename stays
        // empty and ListupAll only previews the book.
        if(ExcelReportCtrl.IsExcelInstall()) {
          FabricateTemplate template = dlg.CurrentTemplate;
          if(template == null) {
            MessageBox.ShowError("模板加载失败。", "加工统计");
            this.CommandEnd();
            return;
          }
          Windows.Forms.SaveFileDialog sfd = new Windows.Forms.SaveFileDialog();
          sfd.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("FabricateListup.SaveFolder");
          // The save filter follows the template's extension, so an .xlsx template gives an .xlsx
          // filter and any other template gives .xls.
          if(template.FullPath.ToLower().EndsWith(".xlsx")) {
            sfd.Filter = "加工统计文件 (*.xlsx)|*.xlsx";
          }else {
            sfd.Filter = "加工统计文件 (*.xls)|*.xls";
          }
          sfd.RestoreDirectory = true;
          sfd.DefaultExt = "xlsx";

          DateTime now = DateTime.Today;
          // Default name built from the document name and today's date as yyMMdd, then made unique
          // within the initial folder.
          sfd.FileName = "加工统计" + "（" + this.DocumentName + "）- " + now.ToString("yyMMdd");
          sfd.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(sfd.InitialDirectory, sfd.FileName, sfd.DefaultExt);
          sfd.FileOk += new System.ComponentModel.CancelEventHandler(ValleLia.Application.Tools.CheckExcelFileName);
          // Loops until a file name is accepted; cancelling ends the whole command.
          while(true) {
            if(ModalDialog.Show(sfd) != Windows.Forms.DialogResult.OK) {
              this.CommandEnd();
              return;
            }
            reportFilename = ValleLia.Math.StringConvert.GetCSVFilename(sfd.FileName);
            // An overwrite warning appears only when CSV output is on, the matching CSV file
            // already exists and the Excel file does not. Answering No shows the save dialog
            // again.
            if(!this.dlg.OutputCSV || !File.Exists(reportFilename) || File.Exists(sfd.FileName) || MessageBox.ShowWarningYesNo(string.Format("{0}已经存在。要覆盖吗？", reportFilename), "加工统计") == Windows.Forms.DialogResult.Yes)
              break;
          }
          ValleLia.Application.Parameters.set_String("FabricateListup.SaveFolder", Path.GetDirectoryName(sfd.FileName));
          saveFilename = sfd.FileName;
        }

        List<string> csvPropertyKeys = new List<string>();
        Tools.EntityTreeNodes systemEntity = new Tools.EntityTreeNodes();

        // In the academic edition the overload without ref arguments is used, so csvPropertyKeys
        // stays empty and systemEntity stays a fresh instance, and the CSV gets no property
        // columns.
        bool marge = false;
        if(!Application.Info.AcademicOption) {
          marge = this.ListupAll(saveFilename, ref csvPropertyKeys, ref systemEntity);
        }else {
          marge = this.ListupAll(saveFilename);
        }
        // The saved workbook is opened only if the user asked for it, ListupAll reported a
        // successful save and the file exists.
        if(this.dlg.DispExcel && marge) {
          if(ExcelReportCtrl.IsExcelInstall()) {
            if(File.Exists(saveFilename)) {
              Application.Tools.AddOpenFileProcessByIdle(saveFilename);
            }
          }
        }

        if(this.dlg.OutputCSV) {
          // The CSV layout comes from CSVTemplate.csv in the templates folder; the path derived in
          // the save loop is the target.
          if( this.ExportCSV(this.systematics, Directories.Templates + "CSVTemplate.csv", reportFilename
            , this.dlg.CharacterCodeForCSV, csvPropertyKeys, systemEntity) == false) {
            MessageBox.ShowError("CSV文件保存失败。", "加工统计");
          }
        }
      }
      // The "show Excel" choice is stored even when the dialog was cancelled.
      ValleLia.Application.Parameters.set_Boolean("Cmd.Drawing.FabricateListup.DispExcel", this.dlg.DispExcel);
      this.CommandEnd();
    }

    public override void OnEnd() {
      this.DeleteRubber();
    }

    public override void OnModeChanged() {
    }

    /// <summary>全項目のExcelファイルを出力</summary>
    /// <param name="saveFilename">Excelファイルパス</param>
    /// <returns>結果</returns>
    private bool ListupAll(string saveFilename, ref List<string> csvPropertyKeys, ref Tools.EntityTreeNodes systemEntity) {
      if(this.dlg == null )
        return false;
      FabricateTemplate template = this.dlg.CurrentTemplate;
      if(template == null)
        return false;
      string templateFilename = template.FullPath;
      ExcelReportCtrl book = this.CreateExcelForTemplate(this.systematics, this.inputData, this.markOffsetX, this.markOffsetY, templateFilename, "加工统计表", ref systemEntity);
      if(book == null) {
        return false;
      }

      // Each page variable that matches PropertyKeyPattern and names an existing property becomes
      // a CSV key. For example, group "A" and name "B" give "**[A][B]".
      csvPropertyKeys = new List<string>();
      Regex regexp = new Regex(PropertyKeyPattern);
      foreach(string varName in book.GetPageVarNames()) {
        string[] format = null;
        if(TryGetPropertyNameFormat(regexp, varName, ref format)) {
          string propertyGroup = format[1];
          string propertyName = format[2];
          if(Application.PropertyInfos.GetIDs(propertyGroup, propertyName).Count != 0) {
            string header = "]";
            string key = "**[" + propertyGroup + header + "[" + propertyName + header;
            csvPropertyKeys.Add(key);
          }
        }
      }
      bool result = false;
      if(ExcelReportCtrl.IsExcelInstall()) {
        if(book.Save(saveFilename)) {
          result = true;
        }else {
          MessageBox.ShowError("文件保存失败。" + string.Format("\n({0})", book.GetLastErrorMessage()), "加工统计");
        }
      }else {
        // Without Excel the book can only be previewed, so result stays false and nothing is
        // opened afterwards.
        book.Preview(Application.MainForm, false);
      }
      book.Close();
      // The book is disposed only when its type implements IDisposable.
      var temp = book as IDisposable;
      if(temp != null) {
        temp.Dispose();
      }
      return result;
    }

    /// <summary>
    /// Discards the property keys and entity tree; the caller's own variables are left unchanged.
    /// </summary>
    private bool ListupAll(string saveFilename) {
      Tools.EntityTreeNodes systemEntity = null;
      List<string> csvPropertyKeys = null;
      return ListupAll(saveFilename, ref csvPropertyKeys, ref systemEntity);
    }

    /// <summary>
    /// A pipe counts as a branch when its container node sits on a joint port numbered above 2.
    /// </summary>
    private bool IsBranch(Entities.Facility.FacilityEntity joint, Entities.Facility.FacilityEntity pipe) {
      Entities.Facility.ContainerNode containerNode = joint.ContainerNode;
      if(containerNode == null)
        return false;
      return containerNode.GetPortNo(pipe.ContainerNode) > 2;
    }

    /// <summary>Excelファイルからパラメータを取得</summary>
    /// <param name="excelFilePath">Excelファイルパス</param>
    /// <returns>結果</returns>
    private bool InputData(string excelFilePath) {
      ExcelReportCtrl book = ExcelReportCtrl.OpenFile(excelFilePath);
      book.SelectSheet("设置");
      string str = book.GetString("标记偏移量X");
      if(!string.IsNullOrEmpty(str))
        this.markOffsetX = ValleLia.Math.StringConvert.ToDouble(str);
      str = book.GetString("标记偏移量Y");
      if(!string.IsNullOrEmpty(str))
        this.markOffsetY = ValleLia.Math.StringConvert.ToDouble(str);
      this.inputData.Clear();
      // Item names run down the column of the start marker, and their default values sit one
      // column to the right.
      int index1 = book.GetCellPos("输入项目名S").X;
      int startRow = book.GetCellPos("输入项目名S").Y;
      int endRow = book.GetCellPos("输入项目名E").Y;
      if(index1 < 0) {
        book.Close();
        return false;
      }
// Without an end marker the scan stops at row 20. For example, a start marker at row 5 reads rows
// 5 to 20.
int y = (endRow >= 0) ? endRow : 20;
      endRow = y;
      for(int y1 = startRow; y1 <= endRow; ++y1) {
        str = book.GetString(index1, y1);
        if(!string.IsNullOrEmpty(str)) {
          this.inputData[str] = book.GetString(index1 + 1, y1);
          // A value saved by an earlier run replaces the template's default for the same item
          // name.
          this.inputData[str] = this.Settings.GetString("FabricateListup." + str, this.inputData[str]);
        }
      }
      book.Close();
      return true;
    }

    /// <summary>
    /// Reloads the input items whenever the dialog switches templates; the grid is refreshed only
    /// when loading succeeds.
    /// </summary>
    private void TemplateChanged(object sender, EventArgs e) {
      if(this.dlg != null) {
        FabricateTemplate template = this.dlg.CurrentTemplate;
        if(template != null) {
          if(this.InputData(template.FullPath))
            this.dlg.SetDataGridData(this.inputData);
        }
      }
    }

    #region Rubber操作

    /// <summary>粘水テキスト表示</summary>
    private void ShowRubber() {
      // Removes any earlier labels, then adds one for each drawn pipe, flexible pipe and nipple
      // joint that yields a label. Nothing is added when there is no current viewport.
      Databases.DbEntities pipeEnts = null;
      if(this.rubberItems != null) {
        foreach(ValleLia.Drawing.RubberOfRouteText item in this.rubberItems) {
          this.RemoveRubberItem(item);
        }
        this.rubberItems.Clear();
        if(this.CurrentViewport != null) {

          pipeEnts = this.FindEntities(typeof(Entities.Facility.Pipe));
          // Pipes first go through Systematics.RemoveBendRoute before labels are built.
          Systematics.RemoveBendRoute(ref pipeEnts);
          foreach(Databases.DbEntity ent in pipeEnts.Values) {
            if(ent.IsDraw(this.CurrentViewport)) {
              ValleLia.Drawing.RubberOfRouteText pipeRubber = this.GetPipeRubberItem(ent);
              if(pipeRubber != null) {
                this.AddRubberItem(pipeRubber);
                this.rubberItems.Add(pipeRubber);
              }
            }
          }

          pipeEnts = this.FindEntities(typeof(Entities.Facility.FlexiblePipe));
          foreach(Databases.DbEntity ent in pipeEnts.Values) {
            if(ent.IsDraw(this.CurrentViewport)) {
              ValleLia.Drawing.RubberOfRouteText pipeRubber = this.GetFlexiblePipeRubberItem(ent);
              if(pipeRubber != null) {
                this.AddRubberItem(pipeRubber);
                this.rubberItems.Add(pipeRubber);
              }
            }
          }

          pipeEnts = this.FindEntities(typeof(Entities.Facility.Joint));
          foreach(Databases.DbEntity ent in pipeEnts.Values) {
            if(ent.IsDraw(this.CurrentViewport)) {
              ValleLia.Drawing.RubberOfRouteText pipeRubber = this.GetJointRubberItem(ent);
              if(pipeRubber != null) {
                this.AddRubberItem(pipeRubber);
                this.rubberItems.Add(pipeRubber);
              }
            }
          }
        }
      }
    }

    /// <summary>粘水テキスト削除</summary>
    private void DeleteRubber() {
      if(this.rubberItems != null) {
        foreach(ValleLia.Drawing.RubberOfRouteText item in this.rubberItems) {
          this.RemoveRubberItem(item);
        }
        this.rubberItems.Clear();
      }
    }

    /// <summary>
    /// 管の粘水テキスト
    /// </summary>
    /// <param name="ent"></param>
    /// <returns></returns>
    private ValleLia.Drawing.RubberOfRouteText GetPipeRubberItem(Databases.DbEntity ent) {
      Entities.Facility.Pipe pipe = ent as Entities.Facility.Pipe;
      if(pipe != null) {
        if(!string.IsNullOrEmpty(pipe.SystematicName) && !pipe.ContainsHideAreas(this.CurrentViewport)) {
          if(pipe.FablicateSpiralDuctUnit == true) {
            return null;
          }
          ValleLia.Drawing.RubberOfRouteText result;
          // The label is lifted by half the outside diameter for pipe sizes or half the diameter
          // for round ducts, so an outside diameter of 60.5 gives 30.25. Other sizes get no
          // offset.
          double offsetY = 0;
          if(pipe.Size.IsPipeType())
            offsetY = pipe.Size.Outside * 0.5;
          else if(pipe.Size.IsCircleDuctType())
            offsetY = pipe.Size.Diameter * 0.5;
          Math.Point start = pipe.StartPoint;
          Math.Point end = pipe.EndPoint;
          result = new ValleLia.Drawing.RubberOfRouteText( start, end, pipe.SystematicName + "-" + pipe.SystematicNumber );
          result.OffsetY = (float)offsetY;
          result.TargetID = ent.ID;
          return result;
        }else
          return null;
      }else
        return null;
    }

    /// <summary>
    /// フレキシブル管の粘水テキスト
    /// </summary>
    /// <param name="ent"></param>
    /// <returns></returns>
    private ValleLia.Drawing.RubberOfRouteText GetFlexiblePipeRubberItem(Databases.DbEntity ent) {
      Entities.Facility.FlexiblePipe pipe = ent as Entities.Facility.FlexiblePipe;
      if(pipe != null) {
        if(!string.IsNullOrEmpty(pipe.SystematicName) && !pipe.ContainsHideAreas(this.CurrentViewport)) {
          ValleLia.Drawing.RubberOfRouteText result;
          double offsetY = 0;
          if(pipe.Size.IsPipeType())
            offsetY = pipe.Size.Outside * 0.5;
          else if(pipe.Size.IsCircleDuctType())
            offsetY = pipe.Size.Diameter * 0.5;
          // The label line runs between points at parameters 0 and 1 of the middle line.
          Math.Point start = pipe.get_OnLinePoint(pipe.GetMiddleLine(), 0.0);
          Math.Point end = pipe.get_OnLinePoint(pipe.GetMiddleLine(), 1.0);
          result = new ValleLia.Drawing.RubberOfRouteText( start, end, pipe.SystematicName + "-" + pipe.SystematicNumber);
          result.OffsetY = (float)offsetY;
          result.TargetID = ent.ID;
          return result;
        }else
          return null;
      }else
        return null;
    }
    /// <summary>
    /// ナップル用
    /// </summary>
    /// <param name="ent"></param>
    /// <returns></returns>
    private ValleLia.Drawing.RubberOfRouteText GetJointRubberItem(Databases.DbEntity ent) {
      Entities.Facility.Joint joint = ent as Entities.Facility.Joint;
      if(joint != null) {
        // Only named nipple joints outside hidden areas get a label, drawn between the points of
        // chained items 1 and 2.
        if(!string.IsNullOrEmpty(joint.SystematicName) && joint.IsNipple() && !joint.ContainsHideAreas(this.CurrentViewport)) {
          if(joint.FablicateSpiralDuctUnit == true) {
            return null;
          }
          Math.Point start = joint.get_ChainedItem(1).Point;
          Math.Point end = joint.get_ChainedItem(2).Point;
          ValleLia.Drawing.RubberOfRouteText result;
          result = new ValleLia.Drawing.RubberOfRouteText(start, end, joint.SystematicName + "-" + joint.SystematicNumber);
          result.TargetID = ent.ID;
          return result;
        }else
          return null;
      }else
        return null;
    }



    /// <summary>
    /// 全項目リストのCSVファイルを出力
    /// </summary>
    /// <param name="systematics"></param>
    /// <param name="exportFilePath"></param>
    /// <param name="encoding"></param>
    /// <returns></returns>
    private bool ExportCSV(Systematics systematics, string tempFileName, string exportFilePath, System.Text.Encoding encoding, List<string> headerProperty, Tools.EntityTreeNodes systemEntity)
    {
      bool tempExists = !string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName);
      // Gives up at once only when the system set, the template file and the target path are all
      // missing.
      if(systematics == null && !tempExists && string.IsNullOrEmpty(exportFilePath))
        return false;

      try {
        Tools.CSVDocument tempDoc = new Tools.CSVDocument();
        if(!Tools.CSVDocument.IsCSVFileName(exportFilePath)) {
          return false;
        }
        if(!tempDoc.Load(tempFileName, false)) {
          return false;
        }
        Tools.CSVDocument doc = new Tools.CSVDocument();
        List<string> csvHeaderLine = tempDoc[0];
        doc.AddLine(csvHeaderLine);
        foreach(Systematic systematic in systematics.SystematicsDic.Values) {
          if(systematic.Output == false) {
            continue;
          }
          for(int i = 0; i < systematic.Pipes.Count; i++) {
            // Pipes with a negative number are left out.
            if(systematic.Pipes[i].Number < 0) {
              continue;
            }
            #region ネップルは出力しない
            if(systematic.Pipes[i].Data.Pipe.ID == 0)
            {
              continue;
            }
            #endregion
            // Each row holds the common columns for the template header, followed by one value per
            // collected property key for that pipe.
            List<string> uncheckingList = this.ExportCSVCommon(csvHeaderLine, systematic.Name, systematic.Pipes[i]);
            uncheckingList.AddRange(AddPropertyLineCSV(headerProperty, systemEntity, systematic.Pipes[i].Data.Pipe ));
            doc.AddLine(uncheckingList);
          }
        }
        // The property header names are appended to the header list once all rows have been added.
        csvHeaderLine.AddRange(AddHeaderPropertyLineCSV(headerProperty));
        doc.Save(exportFilePath, encoding);
        return true;
      } catch(Exception) {
        return false;
      }
    }


    private void TestExcel() {
    }

    #endregion

  }
}
