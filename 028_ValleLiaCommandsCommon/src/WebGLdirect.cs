/*
 * Exports the entities of the current drawing as a three.js web page. OnStart reads header and
 * footer text from the Files directory and writes index.htm into RebroDocuments, with the
 * generated script between them. WriteLine turns the 3D primitives of each entity into one polygon
 * mesh. From that mesh it emits geometry, vertex, face, normal, material, mesh and scene.add
 * statements. Variable names are numbered by a counter that grows only for entities that produce
 * faces.
 */
using System;
using System.IO;
using System.Text;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using PolygonMesh = ValleLia.Math.PolygonMesh;

namespace ValleLia.Commands.Common
{
	/// <summary>
	///WebGLdirect
	/// </summary>
	public class WebGLdirect : Command
	{
		/// <summary>
		///WebGLdirect
		/// </summary>
		public WebGLdirect()
		{
		}

		#region OnInitialize(cmd,args) : 初期化
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">コマンド文字列</param>
		/// <param name="args">文字列配列</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return (true);
		}
		#endregion

		#region 実行サイクル

		#region OnStart() : 開始処理
		/// <summary>
		/// 開始処理
		/// </summary>
		public override void OnStart()
		{
			StreamWriter writer = null;
			StreamReader footerReader = null;
			StreamReader headerReader = null;
			Encoding encoding = Encoding.UTF8;
			string header = null;
			string footer = null;

			string headerFile = "WebGLHeader.txt";
			// The path is built by plain concatenation, so the directory string must already end
			// with a separator for the file to resolve inside it.
			headerReader = new StreamReader(ValleLia.Application.Directories.Files + headerFile, encoding);
			header = headerReader.ReadToEnd();
			headerReader.Close();

			string footerFile = "WebGLFooter.txt";
			footerReader = new StreamReader(ValleLia.Application.Directories.Files + footerFile, encoding);
			footer = footerReader.ReadToEnd();
			footerReader.Close();

			// The page goes to the program's own documents folder. The second argument, false, makes
			// the writer overwrite any existing file instead of appending.
			Directory.CreateDirectory(ValleLia.Application.Directories.RebroDocuments);
			writer = new StreamWriter(ValleLia.Application.Directories.RebroDocuments + "index.htm", false, encoding);
			writer.WriteLine(header);
			// The generated statements are written between the header and footer text.
			WriteLine(writer);
			writer.WriteLine(footer);
			writer.Close();
		}
		#endregion
		#region OnEnd() : 終了
		/// <summary>
		/// 終了
		/// </summary>
		public override void OnEnd()
		{
		}
		#endregion
		#endregion


		private void WriteLine(TextWriter writer)
		{
			// index grows only for entities that emit faces, so the names geom0, geom1, and so on
			// stay contiguous.
			int index = 0;

			ShadingDrawingSurface surface = new ShadingDrawingSurface();
			DivideSetting divideSetting = new DivideSetting();
			// The same divideSetting is passed to both primitive extraction and mesh creation, so
			// both use one tessellation.
			ValleLia.Tools.ShadingSettings.SetDivideSetting(1, divideSetting);

			foreach (ValleLia.Databases.DbEntity dbEntity in FindEntities())
			{
				Entity entity = dbEntity as Entity;
				if (entity == null)
				{
					continue;
				}

				PrimitiveList primitives = entity.GetIfcPrimitiveList(surface, divideSetting);

				if (primitives == null)
				{
					continue;
				}

				PolygonMesh mesh = new PolygonMesh();
				foreach (Primitive primitive in primitives)
				{
					// Only 3D primitives are meshed, and 2D ones are dropped from the export.
					if (primitive.Is2D)
					{
						continue;
					}
					else
					{
						mesh.Add(primitive.CreateMesh(divideSetting));
					}
				}

				// Entities whose primitives give no faces write nothing and do not use up an
				// index.
				if (mesh.FaceCount == 0)
				{
					continue;
				}
				else
				{

					string parameter = "";
					ValleLia.Math.Point basePoint = new ValleLia.Math.Point();
					ValleLia.Math.Point normal = new ValleLia.Math.Point();
					ValleLia.Math.Point vector = new ValleLia.Math.Point();
					if (entity.GetParameter("BasePoint", ref parameter))
					{
						basePoint = ValleLia.Math.Point.Parse(parameter);
					}
					if (entity.GetParameter("Normal", ref parameter))
					{
						normal = ValleLia.Math.Point.Parse(parameter);
					}
					if (entity.GetParameter("Vector", ref parameter))
					{
						vector = ValleLia.Math.Point.Parse(parameter);
					}

					string geometryText = " = new THREE.Geometry();";
					writer.WriteLine("var geom" + index + geometryText);

					// Each mesh vertex becomes one vertices.push line, in mesh order.
					for (int i = 0; i < mesh.VertexCount; i++)
					{
						ValleLia.Math.Point point = mesh.Vertexs[i].Point;

						string vertexSuffix = ")));";
						string vertexPush = ".vertices.push(new THREE.Vertex(new THREE.Vector3(";
						string geomPrefix = "	geom";
						writer.WriteLine(geomPrefix + index + vertexPush + point.ToCEQString() + vertexSuffix);

					}

					writer.WriteLine("");

					for (int faceIndex = 0; faceIndex < mesh.FaceCount; faceIndex++)
					{
						var vertices = new System.Collections.Generic.List<PolygonMesh.Vertex>();
						var face = mesh.Faces[faceIndex];
						// A face has four vertex slots. Null slots are skipped, and a vertex
						// repeated later in the face is kept only at its last slot. For example,
						// slots A,B,A,C yield B,A,C, which is a Face3, while four distinct slots
						// give a Face4.
						for (int i = 0; i < 4; i++)
						{
							var faceVertexs = face.Vertexs;
							var vertex = faceVertexs[i];
							if (vertex is object)
							{
								bool unique = true;
								for (int j = i + 1; j < 4; j++)
								{
									if (ReferenceEquals(vertex, faceVertexs[j]))
									{
										unique = false;
										break;
									}
								}

								if (unique)
								{
									vertices.Add(vertex);
								}
							}
						}

						string separator = "_";
						var faceName = "face" + index + separator + faceIndex;
						if (vertices.Count == 3)
						{
							string face3Text = " = new THREE.Face3( ";
							writer.Write("	var " + faceName + face3Text);
						}
						else if (vertices.Count == 4)
						{
							string face4Text = " = new THREE.Face4( ";
							writer.Write("	var " + faceName + face4Text);
						}
						else
						{
							// Faces with fewer than three distinct vertices are skipped with
							// nothing written, but faceIndex still advances, so face names can
							// have gaps.
							continue;
						}

						for (int i = 0; i < vertices.Count; i++)
						{
							if (i > 0)
							{
								writer.Write(" , ");
							}

							// Faces refer to vertices by each vertex's Index value.
							writer.Write(vertices[i].Index);
						}

						writer.WriteLine(" );");

						ValleLia.Math.Point faceNormal = face.Normal;
						string normalSuffix = " );";
						string normalText = ".normal = new THREE.Vector3( ";
						string tab = "	";
						writer.WriteLine(tab + faceName + normalText + faceNormal.ToCEQString() + normalSuffix);

						string pushSuffix = " );";
						string facesPush = ".faces.push( ";
						writer.WriteLine("	geom" + index + facesPush + faceName + pushSuffix);
					}

					writer.WriteLine("");

					uint color = entity.CGColor;
					// A zero entity color means none is set, and the layer color is used instead.
					if (color == 0)
					{
						color = entity.LayerCGColor;
					}

					var materialColor = color;
					string materialSuffix = " } );";
					string colorFormat = "x6";
					string materialText = " = new THREE.MeshPhongMaterial( { color: 0x";
					string materialPrefix = "	var material";
					// ToString("x6") gives at least six lowercase hex digits, and Substring(2)
					// drops the first two. For example, 0xff336699 becomes "ff336699" and then
					// "336699".
					writer.WriteLine(materialPrefix + index + materialText + materialColor.ToString(colorFormat).Substring(2) + materialSuffix);

					string meshSuffix = " );";
					string meshMaterial = " , material";
					string meshText = " = new THREE.Mesh(geom";
					writer.WriteLine("	var mesh" + index + meshText + index + meshMaterial + index + meshSuffix);

					string sceneSuffix = " );";
					string scenePrefix = "	scene.add( mesh";
					writer.WriteLine(scenePrefix + index + sceneSuffix);
					writer.WriteLine("");
					writer.WriteLine("");

					++index;

					// The writer is flushed after each entity, so each finished block reaches the
					// file before the next entity is processed.
					writer.Flush();
				}
			}
		}


	}
}
