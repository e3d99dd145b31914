/*
 * Loads the two template sources, the parameter workbook and the figures drawing, and finds
 * template viewports in the current document. LoadFile fills fabricateDuctParameters and
 * loadDatabase, and OnStart needs both before any other step. CopyEntities copies the figures on
 * one named layer of loadDatabase into the document, using the layerID field as the filter that
 * FindEntitiesCallbackUnitChartLayer reads. GetTemplateViewportCount and GetViewport locate
 * viewports named "Template" or "Template<n>" inside a given layout.
 */
using System;
using System.IO;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands.Drawing
{
    public partial class YFabricateDuctChartLoad
    {
        /// <summary>
        /// 読み込んだ図面ファイルから、指定したレイヤーの図形を複写する
        /// </summary>
        /// <param name="unitChartLayerName">複写元のレイヤー名</param>
        /// <param name="layerReplacedInfo">レイヤーの置換え情報</param>
        /// <returns>複写した図形</returns>
        private DbEntities CopyEntities(String unitChartLayerName, ReplacedInformation layerReplacedInfo)
        {
            // Every layer named unitChartLayerName is processed, and all of their copies are
            // gathered into one collection.
            DbEntities copyEntities = new DbEntities();

            foreach (var layerPair in this.loadDatabase.Layers.LayerCollection)
            {
                //レイヤー名が同じかどうか
                var layer = layerPair;
                if (layer.Name != unitChartLayerName)
                {
                    continue;
                }

                // FindEntitiesCallbackUnitChartLayer reads this field, so it must be set before
                // the FindEntities call below. Afterwards it still holds the last matched layer's
                // ID, which DispMessage_LayerNameOfDuctFigures later maps to the copied layer.
                this.layerID = layer.ID;
                //複写元のレイヤーの図形

                var findLayerAreaEntities = this.loadDatabase.FindEntities((this.FindEntitiesCallbackUnitChartLayer));
                if (findLayerAreaEntities.Count == 0)
                {
                    continue;
                }

                var replaceInfo = new ReplacedInformation();
                replaceInfo.ReplaceLayer = true;    // 複写で作られた新しい図形のレイヤーを作り直す
                replaceInfo.ReplaceGroup = true;     // 複写で作られた新しい図形のグループを作り直す
                // layerReplacedInfo is the object OnStart passed while copying the loaded layers,
                // so GetNewID looks up this layer's counterpart in the document, and the copies
                // are placed on that layer.
                replaceInfo.DefaultLayer = layerReplacedInfo.GetNewID(layer.ID);

                var groupIDs = findLayerAreaEntities.GetGroupIDs(false);
                // Each group found among the source entities is mapped to an ID from
                // GetNewGroupID, so the copies keep their grouping under new groups.
                foreach (var groupID in groupIDs)
                {
                    replaceInfo.SetNewID(groupID, GetNewGroupID());
                }


                copyEntities.Add(CreateEntities(findLayerAreaEntities, replaceInfo));
            }

            return copyEntities;
        }

        /// <summary>
        /// 指定したレイアウト配下のテンプレートビューポートの個数を取得
        /// </summary>
        /// <returns></returns>
        private int GetTemplateViewportCount(uint layoutID)
        {
            int count = 0;

            // Every viewport in the layout whose name begins with "Template" is counted. The
            // result is the number of slots SetEntitiesToViewport cycles through for each copied
            // layout.
            foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
            {
                if (viewport.LayoutID != layoutID)
                {
                    continue;
                }

                if (viewport.Name.StartsWith("Template"))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// レイアウトを元にビューポート情報を取得する
        /// </summary>
        /// <param name="layoutID"></param>
        /// <param name="chartNo"></param>
        /// <returns></returns>
        private Viewport GetViewport(uint layoutID, int chartNo)
        {
            // Slots are named "Template" plus their number; for example, chartNo 2 looks for
            // "Template2". If the layout has no such viewport, null is returned, and
            // SetViewportNameAndFit then skips naming and fitting.
            string viewportName = "Template" + chartNo;

            foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
            {
                if (viewport.LayoutID != layoutID)
                {
                    continue;
                }

                if (viewport.Name == viewportName)
                {
                    return viewport;
                }
            }

            return null;
        }

        /// <summary>
        /// パラメータファイルとダクト図形の図面ファイルを読み込む
        /// </summary>
        /// <returns>読み込めた場合は true</returns>
        private bool LoadFile()
        {
            this.fabricateDuctParameters = new FabricateDuctParameters();
            string parametersFileName = "FabricateDuctParameters.xlsx";
            // The file name is appended directly to Application.Directories.Templates, so that
            // value must end with a path separator. A workbook failure returns false before the
            // figures file is read.
            if (!this.fabricateDuctParameters.LoadXlsx(Application.Directories.Templates + parametersFileName))
            {
                return false;
            }

            string figuresFileName = "FabricateDuctFigures.reb";
            string filePath = Application.Directories.Templates + figuresFileName;
            this.loadDatabase = this.LoadDatabase(filePath);
            // Returns true only when both the workbook and the figures drawing have loaded.
            return this.loadDatabase != null;
        }

        /// <summary>
        /// 図面ファイルを読み込む
        /// </summary>
        /// <param name="filePath">図面ファイルのパス</param>
        /// <returns>読み込んだ図面。読み込めなかった場合は null</returns>
        private Database LoadDatabase(string filePath)
        {
            Database database = null;
            FileStream stream = null;
            try
            {
                // A missing file, a failed CompositeLoad and any exception all give null. The
                // exception message is shown only when Application.Debug is on.
                if (File.Exists(filePath))
                {
                    // The file is opened read-only with read sharing, and the finally block closes
                    // the stream on every path.
                    stream = new FileInfo(filePath).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (stream != null)
                    {
                        Document ownerDocument = null;
                        // The database is created with no owner document. OnStart calls Close on
                        // it after all charts are built.
                        database = new Database(ownerDocument);
                        if (!database.CompositeLoad(stream, "合成図面の読み込み"))
                        {
                            database = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                database = null;
                if (Application.Debug)
                {
                    Application.Message.Error(ex.Message);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return database;
        }
    }
}
