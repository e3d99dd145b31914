/*
 * Writes the floor list as a CSV file. OnStart joins the document's floor-info directory with a
 * fixed file name and passes the result to OutputFloorInfo. OutputFloorInfo first builds one
 * quoted row per floor from FloorHeightSetting, then writes two header lines, the column row and
 * those rows in UTF-8, replacing any existing file. A write failure is reported only through
 * BatchError -113.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using ValleLia.Shading;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
	public class RebroToGoFloorInfo : Command
	{
		public RebroToGoFloorInfo()
		{
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			//DWG_LSでの標準格納ディレクトリは"エクスポートファイル\フロア情報.csv"

			string fileName = "フロア情報.csv";

			// The directory and file name are joined by plain concatenation, so FloorInfoDir must
			// already end with a separator for the file to land inside that directory.
			OutputFloorInfo(((ValleLia.Drawing.Document)Document).ToRebroToGoInfo.FloorInfoDir + fileName);
			GC.KeepAlive(this);
		}
		public override void OnEnd()
		{
		}
		private void OutputFloorInfo(string path)
		{
			int i;
			string str;
			List<string> lineList = new List<string>();
			for(i=0;i<FloorHeightSetting.FloorCount;i++){
				string floorName = FloorHeightSetting.get_FloorName(i);
				double height = 0.0;
				
				// A height is written only when the lookup succeeds. Otherwise the middle field is
				// an empty quoted value, so every row keeps three columns.
				if(FloorHeightSetting.GetFloorHeight(floorName,ref height)){
					str = string.Format("\"{0}\",\"{1}\",\"{2}\"", FloorHeightSetting.get_FloorName(i), height, FloorHeightSetting[i]);
				}else{
					str = string.Format("\"{0}\",\"\",\"{1}\"", FloorHeightSetting.get_FloorName(i), FloorHeightSetting[i]);
				}

				lineList.Add(str);
			}

			try{
				System.IO.StreamWriter writer = null;
				writer = new System.IO.StreamWriter(path, false, System.Text.Encoding.UTF8);
				writer.WriteLine("\"FileType\"=\"FloorInfo\"");
				writer.WriteLine("\"FileVersion\"=\"1.00\"");
				//CSVの列の並びを合わせる為に名前・階高・Z座標値の順で書き出している
				writer.WriteLine("\"名前\",\"階高\",\"Z座標値\"");

				foreach(string data in lineList){
					writer.WriteLine(data);
				}

				writer.Close();
				writer = null;
			}catch(Exception){
				BatchError = -113;
				GC.KeepAlive(this);
			}

		}

	}
}
