/*
 * Draws a list of points, typed into the command panel or read from a text file, as drawing
 * entities. Both inputs go through ParsePointArrayText. It fills the points list and records where
 * runs of NaN points broke the list. DoDraw then builds the entities, and PanelChanged cancels the
 * pending ones and redraws whenever either panel changes. OnEnter flushes the result and ends the
 * command. OnBack undoes a flushed result, or ends the command when nothing was flushed.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using static ValleLia.Application;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// DrawPointArray の概要の説明です。
	/// </summary>
	public partial class DrawPointArray : Command
	{
		/// <summary>
		/// Prefix for the stored key of the last directory used in the file dialog; the string is
		/// equal to the line panel's prefix, so both sets of keys live under it.
		/// </summary>
		private const string PrefixParameters = "CmdPanel.Common.Debug.DrawPointArrayLinePanel.";

		private DrawPointArrayPanel panel;
		private DrawPointArrayLinePanel linePanel;
		/// <summary>
		/// Valid points of the last parse in input order; NaN points are left out, so indexes here
		/// differ from text line numbers.
		/// </summary>
		private PointArray points;
		/// <summary>
		/// Copy of points taken at the end of each parse.
		/// </summary>
		private PointArray orgpoints;
		private bool inMillMeter;
		/// <summary>
		/// Positions in points after which one or more NaN lines were skipped; a segment starting
		/// at such a position gets its own pen pattern.
		/// </summary>
		private Int32Collection nanIndexes;

		//--------------------------------
		// コンストラクタ
		//--------------------------------

		/// <summary>
		/// DrawPointArray
		/// </summary>
		public DrawPointArray() : base()
		{
			// パラメータの初期化
			{
				points = new PointArray();
				orgpoints = new PointArray();
				nanIndexes = new Int32Collection();
			}

			// パネルの生成
			panel = new DrawPointArrayPanel();
			panel.FileOpenButtonClick += new EventHandler(FileOpenButtonClick);
			panel.DrawButtonClick += new EventHandler(DrawButtonClick);
			panel.PanelChanged += new EventHandler(PanelChanged);

			// 線パネルの生成
			linePanel = new DrawPointArrayLinePanel();
			linePanel.PanelChanged += new EventHandler(PanelChanged);
		}

		//--------------------------------
		// OnInitialize
		//--------------------------------

		/// <summary>
		/// OnInitialize
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// 選択要素を確定可能とする
			selectEntity.Clear();

			// 共通パネルの追加
			{
				AddLayerPanel(LayerPanelValueType.Standard, @"図形\2D図形\");
			}

			// 固有パネルの追加
			{
				AddPanel(panel, 20);
				AddPanel(linePanel, 20);
				AddDesignPanel(DesignPanelValueType.Standard, true, true, true, false, false);
			}

			return true;
		}
		/// <summary>
		/// OnStart
		/// </summary>
		public override void OnStart()
		{ 
		}

		//--------------------------------
		// OnEnd
		//--------------------------------

		/// <summary>
		/// OnEnd
		/// </summary>
		public override void OnEnd()
		{
		}

		//--------------------------------
		// OnEnter
		//--------------------------------

		/// <summary>
		/// OnEnter
		/// </summary>
		public override void OnEnter()
		{
			// Nothing is flushed when no points were parsed, so ending from an empty state adds no
			// entities.
			if(points.Count > 0)
			{
				FlushUpdateEntities();
			}
			CommandEnd();
		}

		//--------------------------------
		// OnBack
		//--------------------------------

		/// <summary>
		/// OnBack
		/// </summary>
		public override void OnBack()
		{
			// A flushed drawing is undone and the parse state cleared so the command can start
			// over; with nothing flushed, going back ends the command.
			if(FlushCount > 0)
			{
				Undo();
				points.Clear();
				nanIndexes.Clear();
			}
			else
			{
				CommandEnd();
			}
		}
		/// <summary>
		/// OnBackStatus
		/// </summary>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		//--------------------------------
		// パネルイベント
		//--------------------------------

		/// <summary>
		/// PanelChanged
		/// </summary>
		private void PanelChanged(object sender, System.EventArgs e)
		{
			//------------------------------
			// 再描画
			//------------------------------
			if(points.Count > 0)
			{
				// Pending entities from the previous draw are cancelled first so the redraw
				// replaces them rather than adding a second set.
				this.CancelUpdateEntities();
				DoDraw();
			}
		}
		/// <summary>
		/// FileOpenButtonClick
		/// </summary>
		private void FileOpenButtonClick(object sender, System.EventArgs e)
		{
			//------------------------------
			// 点列ファイル選択
			//------------------------------
			OpenFileDialog dialog = new OpenFileDialog();
			{
				// The last directory is stored after each accepted selection and read back here as
				// the dialog's starting folder.
				dialog.InitialDirectory = Parameters.GetDirectory(PrefixParameters + "Directory");
				// ここで、フィルタで表示されるファイルの種類の指定
				dialog.Filter =  "点列ファイル (*.txt)|*.txt";
				dialog.RestoreDirectory = true; 
			}

			//------------------------------
			// OKボタンがクリックされた場合
			//------------------------------
			if(ModalDialog.Show(dialog) == DialogResult.OK)
			{
				// 点配列テキストの解析
				Parameters.set_String(PrefixParameters + "Directory", Path.GetDirectoryName(dialog.FileName));
				// ParsePointArrayText clears the previous points, so when nothing parses the old
				// result is gone and only the error is shown.
				ParsePointArrayText(File.ReadAllLines(dialog.FileName));

				if(points.Count == 0)
				{
					ValleLia.Application.MessageBox.ShowError("解析可能な点がありません。");
					return;
				}

				DoDraw();
			}
		}
		/// <summary>
		/// DrawButtonClick
		/// </summary>
		private void DrawButtonClick(object sender, System.EventArgs e)
		{
			// 点配列テキストの解析
			ParsePointArrayText(panel.TextBox);

			if(points.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("解析可能な点がありません。");
				return;
			}

			DoDraw();
		}
		/// <summary>
		/// ParsePointArrayText
		/// </summary>
		private void ParsePointArrayText(string [] lines)
		{
			// Zero-based line indexes that failed to parse; blank lines are skipped but still
			// counted in the index.
			Int32Collection missIndexes = new Int32Collection();
			// This local shadows the field: it holds the line index of every NaN line for the
			// message, while this.nanIndexes holds positions in points.
			Int32Collection nanIndexes = new Int32Collection();
			bool lastNaN;

			points.Clear();
			this.nanIndexes.Clear();

			//------------------------------
			// 点配列テキストの解析
			//------------------------------
			lastNaN = false;
			for(int index = 0; index < lines.Length; index++)
			{
				String line = lines[index].Trim();

				if(!String.IsNullOrEmpty(line))
				{
					Point point = default(Point);

					if(Point.TryParse(line, ref point))
					{
						if(point.IsNaN())
						{
							nanIndexes.Add(index);
							// Only the first NaN of a run is recorded, against the last valid
							// point before it. Example: valid, NaN, NaN, valid gives points [p0,
							// p1] and this.nanIndexes {0}, so segment 0 spans the gap; a NaN
							// before any valid point records -1.
							if(!lastNaN)
							{
								lastNaN = true;
								int posi = points.Count - 1;
								this.nanIndexes.Add(posi);
							}
						}
						else
						{
							lastNaN = false;
							points.Add(point);
						}
					}
					else
					{
						missIndexes.Add(index);
					}
				}
			}

			// Cloned after filtering, so the copy holds no NaN points either.
			orgpoints = points.Clone();

			// The unit choice is captured at parse time, not read again when panel settings
			// change.
			inMillMeter = panel.UnitMillimeter;

			// メッセージ出力
			if(missIndexes.Count > 0)
			{
				ValleLia.Application.Message.Error("以下の行のPoint変換に失敗しました。\n" +
					String.Join(", ", missIndexes));
			}
			if(nanIndexes.Count > 0)
			{
				ValleLia.Application.Message.Error("以下の行のPointがNaNです。\n" +
					String.Join(", ", nanIndexes));
			}
		}
		/// <summary>
		/// SetCommonEntityProperties
		/// </summary>
		private void SetCommonEntityProperties(DbEntity entity)
		{
			//------------------------------
			// 図形共通のプロパティ
			//------------------------------
			if(entity is CommonEntity)
			{
				CommonEntity common = (CommonEntity)entity;

				// AsModel passes no layout; otherwise the entity is tied to the current layout;
				// both calls use ModelMode.Model.
				if(panel.AsModel)
				{
					common.SetCommonMode(null, null, ModelMode.Model);
				}
				else
				{
					common.SetCommonMode(CurrentLayout, null, ModelMode.Model);
				}
			}

			//------------------------------
			// 要素共通のプロパティ
			//------------------------------
			if(entity is Entity)
			{
				Entity en = (Entity)entity;

				// Layer and pen come from the shared layer and design panels, so every entity
				// created here gets the same values.
				en.LayerID = GetLayerID();
				en.PenColor = DesignPanel.Color;
				en.PenWidth = DesignPanel.Width;
				en.PenPattern = DesignPanel.Pattern;
			}
		}
		/// <summary>
		/// CreateValvavanEntity
		/// </summary>
		private ValleLia.Entities.General.Point CreateValvavanEntity(Point location)
		{
			ValleLia.Entities.General.Point entity = (ValleLia.Entities.General.Point)CreateEntity(typeof(ValleLia.Entities.General.Point));
			{
				SetCommonEntityProperties(entity);

				entity.Location = location;
				entity.Type = panel.PointType;
			}
			return entity;
		}
		/// <summary>
		/// CreateArrowEntities
		/// </summary>
		private DbEntities CreateArrowEntities(PointArray points, int index)
		{
			// Draws segment index as two lines split at its midpoint, with the arrowhead ending
			// the first half so it sits mid-segment. Requires index + 1 < points.Count. Example:
			// points (0,0) and (10,4) give (0,0)-(5,2) with an arrow and (5,2)-(10,4) without.
			DbEntities entities = new DbEntities();

			//------------------------------
			// 最初の要素
			//------------------------------
			ValleLia.Entities.General.LineArrowed entity = (ValleLia.Entities.General.LineArrowed)CreateEntity(typeof(ValleLia.Entities.General.LineArrowed));
			{
				SetCommonEntityProperties(entity);

				// A segment that bridges skipped NaN lines is drawn with pen pattern 23 instead of
				// the design panel's pattern.
				if(nanIndexes.Contains(index))
				{
					entity.PenPattern = 23;
				}

				entity.StartPoint = points[index];
				entity.EndPoint = (points[index] + points[index + 1]) * 0.5;	// 中心点
				entity.ArrowTypeS = EdgeMark.Type.None;
				entity.ArrowTypeE = EdgeMark.Type.Arrow;
				entity.ArrowL = 3;
				entity.ArrowW = 2;
				entity.ArrowD = 1.5f;
				
				entities.Add(entity);
			}

			//------------------------------
			// 次の要素
			//------------------------------
			entity = (ValleLia.Entities.General.LineArrowed)CreateEntity(entity);
			{
				entity.StartPoint = entity.EndPoint;	// 中心点
				entity.EndPoint = points[index + 1];
				entity.ArrowTypeS = EdgeMark.Type.None;
				entity.ArrowTypeE = EdgeMark.Type.None;
				entities.Add(entity);
			}
			return entities;
		}
		/// <summary>
		/// CreateLineEntity
		/// </summary>
		private ValleLia.Entities.General.Line CreateLineEntity(PointArray points, int index)
		{
			// Plain segment from points[index] to points[index + 1]; it has the same precondition
			// and NaN-gap pen pattern as the arrowed version.
			ValleLia.Entities.General.Line entity = (ValleLia.Entities.General.Line)CreateEntity(typeof(ValleLia.Entities.General.Line));
			{
				SetCommonEntityProperties(entity);

				if(nanIndexes.Contains(index))
				{
					entity.PenPattern = 23;
				}

				entity.StartPoint = points[index];
				entity.EndPoint = points[index + 1];
			}
			return entity;
		}
		/// <summary>
		/// CreateTextEntity
		/// </summary>
		private ValleLia.Entities.General.Text CreateTextEntity(Point location, string value)
		{
			// Label entity laid along the X axis with normal Z at location, with fixed alignment,
			// size 4 and font ratio 0.8; value goes into StringFormat as given.
			ValleLia.Entities.General.Text en = (ValleLia.Entities.General.Text)CreateEntity(typeof(ValleLia.Entities.General.Text));

			SetCommonEntityProperties(en);

			en.Vector = Point.XVector;
			en.Normal = Point.ZVector;
			en.BasePoint = location;
			en.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftTop;
			en.Placement = ValleLia.Drawing.Text.Alignment.LeftBottom;
			en.BaseAlignmentAuto = false;
			en.StandardScale = 0;	// 無尺度
			en.ScaleModePaper = true;
			en.Background = false;
			en.TextType = Primitives.Text.DrawingType.Normal;
			en.Size = 4;
			en.FontRatio = 0.8;
			en.StringFormat = value;

			return en;
		}
	}
}
