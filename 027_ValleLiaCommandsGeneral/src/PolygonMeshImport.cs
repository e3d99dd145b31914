/*
 * Imports a mesh from OBJ-style text, read from the clipboard or from a file picked in a dialog,
 * and lets the user place copies of it by picking points. OnStart parses the text once through
 * OpenTexture into the polyfaces list of triangles. Each mouse move calls CreatePolygonMesh, which
 * builds a preview entity at the cursor the first time and afterwards only moves and restyles it.
 * A pick makes OnSelectChangedPoint commit or cancel the preview and clear the entity, so the next
 * move starts a fresh copy from the same polyfaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using PolygonMesh = ValleLia.Math.PolygonMesh;
using Clipboard = System.Windows.Forms.Clipboard;
using Mesh = ValleLia.Math.Mesh;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	public class PolygonMeshImport : Command
	{
		public PolygonMeshImport()
		{
		}

		/// <summary>
		/// Only the exact value "FromClipboard" in args[1] switches loading to the clipboard; any
		/// other or missing second argument keeps the file dialog.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			AddLayerPanel(LayerPanelValueType.Normal, LayerInitialKey);
			AddDesignPanel(DesignPanelValueType.None, true, true, true, true, true);
			selectPoint = new SelectPoint();
			if(args.Length >= 2)
			{
				if (args[1] == "FromClipboard")
				{
					fromClipboard = true;
				}
			}
			return true;
		}

		public override void OnStart()
		{
			// Loading happens before any point is picked; a cancelled dialog or an unopenable
			// source ends the command without placing anything.
			bool ret = OpenTexture(fromClipboard);
			if (ret == false)
			{
				base.CommandEnd();
				return;
			}

			this.OperationMessage = "ポリメッシュを貼り付ける位置を指定します";
			this.SelectItem = this.selectPoint;
			this.SetLayerInitial(LayerInitialKey);
		}

		public override void OnEnd()
		{
			this.selectPoint.Clear();
		}

		public override void OnModeChanged()
		{
			this.selectPoint.Clear();
			if (entity != null)
			{
				this.CancelUpdateEntities();
				entity = null;
				this.Invalidate();
			}
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnBack()
		{
			this.entity = null;
			if (this.FlushCount > 0)
			{
				this.Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			this.CreatePolygonMesh(tempItem);
			this.Invalidate();
		}

		public override void OnLeavePoint()
		{
			if (entity != null)
			{
				this.CancelUpdateEntities();
				entity = null;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The preview at this spot was built by OnMovePoint. Failing CheckParameters shows the
		/// collected messages and discards it, passing commits it; either way the entity and picks
		/// are reset so each pick yields one independent mesh.
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			if (this.selectPoint.Count >= 1)
			{
				StringCollection err = new StringCollection();
				if (entity.CheckParameters(err) == false)
				{
					Message.Error(err);
					this.CancelUpdateEntities();
				}
				else
				{
					this.FlushUpdateEntities();
				}
				this.Invalidate();
				entity = null;
				this.selectPoint.Clear();
			}
			else if (entity != null)
			{
				this.CancelUpdateEntities();
				entity = null;
				this.Invalidate();
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}

		/// <summary>
		/// Returns false only when no reader could be opened; a source with no usable faces still
		/// returns true with an empty polyfaces list.
		/// </summary>
		private bool OpenTexture(bool fromClipboard)
		{
			List<Point> pointArray = new List<Point>();
			List<int[]> triangles = new List<int[]>();
			TextReader textReader = null;

			// With the clipboard option set but no text on the clipboard, this falls through to
			// the file dialog instead of failing.
			if (fromClipboard == true && Clipboard.ContainsText() == true)
			{
				try
				{
					textReader = new StringReader(Clipboard.GetText());
				}
				catch (Exception)
				{
					textReader = null;
				}
			}
			else
			{
				OpenFileDialog dlg = new OpenFileDialog();
				string key1 = "PolygonMeshImport.LoadFolder";
				dlg.InitialDirectory = Parameters.GetDirectory(key1);
				dlg.Filter = "Textureファイル (*.obj)|*.obj";
				dlg.RestoreDirectory = true;
				dlg.Title = "Textureファイルの読み込み";
				if (ModalDialog.Show(dlg) != DialogResult.OK)
				{
					return false;
				}

				string key2 = "PolygonMeshImport.LoadFolder";
				// Saved under the same key the dialog reads, so the next import opens in this
				// folder.
				Parameters.set_String(key2, Path.GetDirectoryName(dlg.FileName));
				try
				{
					textReader = File.OpenText(dlg.FileName);
				}
				catch (Exception)
				{
					if (textReader != null)
					{
						textReader.Dispose();
						textReader = null;
					}
				}
			}

			if (textReader == null)
			{
				return false;
			}

			// Face indices are 1-based and counted from the start of the file, across all "g"
			// groups. "f 1 2 3" maps to list positions 0, 1 and 2.
			int iNumVertex = 0;
			int index = 0;
			string strLine = textReader.ReadLine();
			if (strLine != null)
			{
				do
				{
					string str = strLine.Trim();
					// Only "v" lines with at least three coordinates, "f" lines and "g" lines are
					// used; every other keyword is skipped.
					string[] strs = str.Split(' ');
					if (strs.Length > 0)
					{
						if (strs[0] == "g")
						{
							iNumVertex = 0;
						}
						else if (strs[0] == "v")
						{
							if (strs.Length >= 4)
							{
								Point v = new Point();
								v.X = StringConvert.ToDouble(strs[1]);
								v.Y = StringConvert.ToDouble(strs[2]);
								v.Z = StringConvert.ToDouble(strs[3]);
								pointArray.Add(v);
								index++;
							}
						}
						else if (strs[0] == "f")
						{
							List<int> faceIndex = new List<int>();
							for (int i = 1; i < strs.Length; i++)
							{
								// For a token such as "5/2/7" only the part before the first
								// slash, the vertex index, is kept.
								string[] strs2 = strs[i].Split('/');
								if (strs2.Length > 0) 
								{
									faceIndex.Add(StringConvert.ToInt32(strs2[0]) + iNumVertex - 1);
								}
							}

							triangles.Add(faceIndex.ToArray());
						}
					}

					strLine = textReader.ReadLine();
				}
				while (strLine != null);
			}
			textReader.Dispose();
			polyfaces = new List<Polyface>();
			foreach (int[] face in triangles)
			{
				ValleLia.Math.PointArray ps = new PointArray();
				int k = 0;
				if (0 < face.Length)
				{
					do
					{
						int pointIndex = face[k];
						// Indices outside the vertex list are dropped without error, so a face can
						// end up with fewer points than it listed.
						if (pointIndex >= 0 && pointIndex < pointArray.Count)
						{
							var p = pointArray[pointIndex];
							ps.Add(p);
						}
						k = k + 1;
					}
					while (k < face.Length);
				}

				// Builds a plane frame: u is the direction of the first edge whose ends are not
				// near each other, vx the first later edge not parallel to u. For the square
				// (0,0,0),(1,0,0),(1,1,0),(0,1,0), u is (-1,0,0) and vx is (0,-1,0), and their
				// cross product gives the normal (0,0,1).
				Point u = Point.Empty;
				Point vx = Point.Empty;
				for (int l = 0; l < ps.Count - 1; l++)
				{
					int nextIndex = l + 1;
					Point vertex1 = ps[nextIndex];
					Point vertex = ps[l];
					if (!vertex.IsNear(vertex1))
					{
						Point vertex2 = ps[nextIndex];
						Point point = ps[l] - vertex2;
						Point vector = point.UnitVector();
						if (u.IsEmpty())
						{
							u = vector;
						}
						else if (!vx.IsEmpty() || u.IsParallel(vector))
						{
							continue;
						}
						else
						{
							vx = vector;
						}
					}
				}

				Point vertexCross = Point.Cross(u, vx);
				Point unitVector = vertexCross.UnitVector();
				Polyface polyface = new Polyface();
				Point centerPoint = ps.CenterPoint;
				polyface.Point = centerPoint;
				polyface.Normal = unitVector;
				polyface.Vector = u;
				polyface.SetPoints(ps);
				// A clockwise 2D outline in this frame flips the normal, and the points are set
				// again against the flipped normal.
				if (polyface.Vertexs.IsClockwise())
				{
					Point point1 = -unitVector;
					polyface.Normal = point1;
					polyface.SetPoints(ps);
				}

				// Triangles are kept as they are, faces with four or more points are split, and
				// faces left with fewer than three points are dropped.
				if (polyface.Vertexs.Count == 3)
				{
					polyfaces.Add(polyface);
				}
				else if (polyface.Vertexs.Count >= 4)
				{
					// DivideTriangle yields vertex indices in groups of three, and each group
					// becomes a clone of this face holding only those three 2D vertices. A quad
					// giving six indices runs with m = 0 and m = 3, producing two triangles.
					List<short> intList = polyface.DivideTriangle();
					int m = 0;
					if (0 <= intList.Count - 3)
					{
						do
						{
							Polyface polyface1 = polyface.Clone();
							polyface1.Vertexs.Clear();
							int firstIndex = intList[m];
							Point2D item = polyface.Vertexs[firstIndex];
							polyface1.Vertexs.Add(item);
							int secondIndex = intList[m + 2 - 1];
							Point2D point2D = polyface.Vertexs[secondIndex];
							polyface1.Vertexs.Add(point2D);
							int thirdIndex = intList[m + 2];
							Point2D item1 = polyface.Vertexs[thirdIndex];
							polyface1.Vertexs.Add(item1);
							polyfaces.Add(polyface1);
							m = m + 3;
						}
						while (m <= intList.Count - 3);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Placement and style are refreshed on every call, but mesh geometry is filled only when
		/// the entity is first created, because modifyMode returns early afterwards.
		/// </summary>
		private void CreatePolygonMesh(SelectedPoint p1)
		{
			bool modifyMode = true;
			if (this.entity == null)
			{
				entity = (ValleLia.Entities.General.PolygonMesh)this.CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
				modifyMode = false;
			}

			Viewport viewport = p1.Viewport;
			Layout layout = p1.Layout;
			entity.SetCommonMode(layout, viewport, this.DesignPanel.ModelMode);
			entity.LayerID = GetLayerID();
			entity.BasePoint = p1.Point;
			entity.PenColor = DesignPanel.Color;
			entity.PenWidth = DesignPanel.Width;
			entity.PenPattern = DesignPanel.Pattern;
			entity.Paint = DesignPanel.Paint;
			if (modifyMode == true)
			{
				return;
			}
		   
			var mesh = entity.GetShape();
		   
			if (polyfaces != null)
			{
				foreach (var item in polyfaces)
				{
					// Each polyface's first three points become mesh vertices and one face whose
					// fourth vertex repeats the third, storing a triangle in a four-corner face.
					var points = item.GetPoints();
					PointF p3 = (PointF)points[0];
					PolygonMesh.Vertex v1 = mesh.AddVertex(p3, true);
					PointF p2 = (PointF)points[1];
					PolygonMesh.Vertex v2 = mesh.AddVertex(p2, true);
					PointF p4 = (PointF)points[2];
					PolygonMesh.Vertex v3 = mesh.AddVertex(p4, true);

					Mesh.FaceEdgeFlags facef = Mesh.FaceEdgeFlags.EdgeFlag0;

					mesh.AddFace(v1, v2, v3, v3, facef, facef, facef, facef);
				}
			}

			mesh.SetEdgeFlag(45);

			entity.SetShape(mesh);

		}

		private SelectPoint selectPoint;
		private ValleLia.Entities.General.PolygonMesh entity;
		/// <summary>
		/// Parsed once in OnStart and reused for every placed copy; null until loading succeeds.
		/// </summary>
		private List<Polyface> polyfaces;
		private bool fromClipboard = false;
		private const string LayerInitialKey = "図形\\2D図形\\";
	}
}
