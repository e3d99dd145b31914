/*
 * Writes two CSV files into the layer-info directory. The first lists each layer used by at least
 * one entity that Is3DOutputEntity accepts, for the host document (external ID 0) and for each
 * external reference database. The second maps each external reference's ID to its file name. Each
 * database's layer-division text comes from GetPurposeCategories over that database's Purpose
 * entities. The two writers fail independently, setting BatchError -110 or -111.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ValleLia.Shading;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
	public class RebroToGoLayerInfo : Command
	{
		/// <summary>
		/// Orders container nodes by the port number that the supplied node reports for each. That
		/// number is cast to short before comparing.
		/// </summary>
		public class PortNoComparer : IComparer<Entities.Facility.ContainerNode>
		{
			private Entities.Facility.ContainerNode node;

			public PortNoComparer(Entities.Facility.ContainerNode node)
			{
				this.node = node;
			}

			public virtual int Compare(Entities.Facility.ContainerNode x, Entities.Facility.ContainerNode y)
			{
				short ix = (short)node.GetPortNo(x);
				short iy = (short)node.GetPortNo(y);

				int ret = ix.CompareTo(iy);
				GC.KeepAlive(this);
				return ret;
			}
		}
		public RebroToGoLayerInfo()
		{
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			//DWG_LSでの標準格納ディレクトリは"エクスポートファイル\レイヤー情報.csv"

			string fileName = "レイヤー情報.csv";

			// The paths are built by concatenation, so LayerInfoDir must end with a separator. The
			// layer file is written first, and a failure there does not stop the
			// external-reference file.
			OutputLayerInfo(((ValleLia.Drawing.Document)Document).ToRebroToGoInfo.LayerInfoDir + fileName);
            string externalFileName = "外部参照ファイル情報.csv";

            OutputExternalInfo(((ValleLia.Drawing.Document)Document).ToRebroToGoInfo.LayerInfoDir + externalFileName);
            GC.KeepAlive(this);
        }
        public override void OnEnd()
		{
		}
		/// <summary>
		/// Appends one quoted five-column row. The last column joins the external ID and layer ID,
		/// so external 3 and layer 12 give "3_12", which keeps IDs distinct across databases. A
		/// layer with a Filename has its name written as "[file]name".
		/// </summary>
		private void OutputLayerInfo(int externalID,ValleLia.Drawing.Layer layer,Dictionary<uint,string> divisionDic,List<string> output)
		{
			string id = string.Format("{0}_{1}",externalID,layer.ID);

			string str;

			if(string.IsNullOrEmpty(layer.Filename)){
				str = string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"", externalID,layer.Name, layer.GetDivision(divisionDic), layer.GroupName, id);
			}else {
				str = string.Format("\"{0}\",\"[{1}]{2}\",\"{3}\",\"{4}\",\"{5}\"", externalID,layer.Filename, layer.Name, layer.GetDivision(divisionDic), layer.GroupName, id);
			}

			output.Add(str);
			GC.KeepAlive(this);

		}
		private void OutputLayerInfo(string path)
		{
			// FindEntities runs twice: once over all entities to find used layers, and once
			// restricted to Purpose entities to build the division map.
			HashSet<uint> layerIDs = GetUsedLayer(FindEntities());

			List<string> outputList = new List<string>();

            Dictionary<uint, string> purposeDivisionDic = GetPurposeCategories(FindEntities(typeof(Entities.Facility.Purpose)));

			//Layers
			foreach(ValleLia.Drawing.Layer layer in Layers.LayerCollection){
				// Layers that no entity uses, or that only excluded entities use, are left out.
				if(layerIDs.Contains(layer.ID)){
					OutputLayerInfo(0,layer, purposeDivisionDic,outputList);
				}
			}

			//ExternalReferenceDatabase
			//各外部参照についてループ
			foreach(Databases.ExternalReferenceDatabases.Item item in ExternalReferenceDatabases){
				// Each external database is scanned with its own entities, layers and purpose map,
				// and its rows are tagged with that database's ExternalID.
				HashSet<uint> exlayerIDs = GetUsedLayer(item.Database.FindEntities());

                Dictionary<uint, string> expurposeDivisionDic = GetPurposeCategories(item.Database.FindEntities(typeof(Entities.Facility.Purpose)));

                //Layers
                foreach (ValleLia.Drawing.Layer layer in item.Database.Layers.LayerCollection){
					if(exlayerIDs.Contains(layer.ID)){
						OutputLayerInfo((int)item.Database.ExternalID,layer, expurposeDivisionDic,outputList);
					}
				}
			}

			try{
				System.IO.StreamWriter writer = null;
				writer = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8);
				writer.WriteLine("\"FileType\"=\"LayerInfo\"");
				writer.WriteLine("\"FileVersion\"=\"1.00\"");

				writer.WriteLine("\"外部参照ID\",\"レイヤー名\",\"レイヤー区分\",\"レイヤーグループ\",\"レイヤーID\"");

				foreach(string data in outputList){
					writer.WriteLine(data);
				}

				writer.Close();
				writer = null;
			}catch(Exception){
				BatchError = -110;
				GC.KeepAlive(this);
			}

		}
        private void OutputExternalInfo(string path)
        {

            try
            {
                System.IO.StreamWriter writer = null;
                writer = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8);
                writer.WriteLine("\"FileType\"=\"ExternalRefInfo\"");
                writer.WriteLine("\"FileVersion\"=\"1.00\"");

                writer.WriteLine("\"外部参照ID\",\"ファイル名\"");

                //各外部参照について書き込み
                foreach (Databases.ExternalReferenceDatabases.Item item in ExternalReferenceDatabases)
                {
                    string fileName = item.SettingItem.FileName;
                    Databases.Database database = item.Database;

                    string st = "\"{0}\",\"{1}\"";

                    // Only the file-name part of the setting's path is written; the directory is
                    // dropped.
                    writer.WriteLine(string.Format(st, database.ExternalID, System.IO.Path.GetFileName(fileName)));
                }

                writer.Close();
                writer = null;
            }
            catch (Exception)
            {
                BatchError = -111;
            }
        }
        private HashSet<uint> GetUsedLayer(Databases.DbEntities entities)
		{
			HashSet<uint> hashSet = new HashSet<uint>();

			foreach(ValleLia.Databases.DbEntity entitiy in entities) {
				if(!hashSet.Contains(entitiy.LayerID) && Is3DOutputEntity(entitiy)) {
					hashSet.Add(entitiy.LayerID);
				}
			}

			GC.KeepAlive(this);
			return hashSet;
		}

		/// <summary>
		/// Decides, by category and for some categories by entity name, whether an entity makes its
		/// layer count as used. Categories not listed fall through to default and return false.
		/// </summary>
		private bool Is3DOutputEntity(ValleLia.Databases.DbEntity entitiy)
		{
			switch (entitiy.EntityCategoryType) {
			//GridBase(通り芯)っていう名前がバッティングするので
			case ValleLia.Entities.Architecture.EntityCategory.GridBase:
				string str = "通り芯";//GridBase.ClassName
				// Grid-base entities whose name starts with the fixed grid string are excluded.
				// Other grid-base entities count.
				bool haveGrid = entitiy.EntityName.StartsWith(str);
				GC.KeepAlive(this);
				return !haveGrid;
			case ValleLia.Entities.Architecture.EntityCategory.Opening:
				return true;

			case ValleLia.Entities.Architecture.EntityCategory.Insert:
				{
					string insertName = "インサート";
					// Insert-category entities count unless their name is exactly the fixed insert
					// string.
					bool notInsert = entitiy.EntityName != insertName;
					GC.KeepAlive(this);
					return notInsert;
				}

			//EntityCategory.Insert系 + 計装図部品
			case ValleLia.Entities.Architecture.EntityCategory.InsertParts:
			case ValleLia.Entities.Architecture.EntityCategory.InsertFacility:
			case ValleLia.Entities.Architecture.EntityCategory.InsertFurniture:
			case ValleLia.Entities.Architecture.EntityCategory.InsertStructure:

			case ValleLia.Entities.Architecture.EntityCategory.Menseki:
				return true;

			case ValleLia.Entities.Architecture.EntityCategory.GridAll://通り芯全体(通芯＋寸法）
			case ValleLia.Entities.Architecture.EntityCategory.Else:
			case ValleLia.Entities.Architecture.EntityCategory.DimAxisText:
			case ValleLia.Entities.Architecture.EntityCategory.DimAxisTextAll:
			case ValleLia.Entities.Architecture.EntityCategory.A:
			case ValleLia.Entities.Architecture.EntityCategory.DimAxisTextLeaderTick:
			case ValleLia.Entities.Architecture.EntityCategory.DimAxisTextLeader:

			case ValleLia.Entities.Architecture.EntityCategory.Layer:
			case ValleLia.Entities.Architecture.EntityCategory.Column:

			case ValleLia.Entities.Drawing.DrawingEntityCategory.None:
			case ValleLia.Entities.Drawing.DrawingEntityCategory.FacilityMark:
			case ValleLia.Entities.Drawing.DrawingEntityCategory.RouteBendPoint:
			case ValleLia.Entities.Drawing.DrawingEntityCategory.RouteRenderData:
			case ValleLia.Entities.Drawing.DrawingEntityCategory.Cover:
			case ValleLia.Entities.Drawing.DrawingEntityCategory.RouteInterContainerPortNode:
			case ValleLia.Entities.Drawing.DrawingEntityCategory.PowerLine:
				return false;

			case ValleLia.Entities.Drawing.DrawingEntityCategory.ConnectorEntity:
				{
					string name1 = "ユーザー接続口";//ConnectorEntity.UserPortString
					string name2 = "ユーザー有意点";//ConnectorEntity.UserPointString
					string name3 = "単線記号用接続口";//ConnectorEntity.GuidePortString
					string name4 = "単線記号用有意点";//ConnectorEntity.GuidePointString
					// Connector entities count only when their name matches none of the four fixed
					// port and point names.
					if(entitiy.EntityName != name1 && entitiy.EntityName != name2 && entitiy.EntityName != name3 && entitiy.EntityName != name4) {
						//上記の名前から分類はできないので上記ではないかどうかで判定しています
						GC.KeepAlive(this);
						return true;
					}
					return false;
				}

			case ValleLia.Entities.Facility.EntityCategory.ElectricWire:
				string str1 = "電気配線";//DrawingTool.ElectWireString
				// Electric-wire entities count unless their name is exactly the fixed wire string.
				bool notWire = entitiy.EntityName != str1;
				GC.KeepAlive(this);
				return notWire;

            default:
				break;
			}

			return false;
		}
	}
}
