/*
 * Runs an interactive command that places a rotate point where the user picks one. OnInitialize
 * builds the layer, design and command panels and a point selector, and OnStart hands that
 * selector to the command. While the pointer moves, CreatePoint rewrites a single preview entity.
 * A confirmed pick checks that entity and either commits it or reports errors and discards it. The
 * entity field is reset to null after every commit or discard, so the next move starts a fresh
 * entity.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;
using Layout = ValleLia.Drawing.Layout;
using Message = ValleLia.Application.Message;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 回転点の作成コマンドの処理を行います。
    /// </summary>
    public class PartsRotatePointCreate: Command
    {
        /// <summary>
        /// Created in OnInitialize and used from OnStart, so OnInitialize must run first; it is
        /// cleared after each placement, on mode change and on end.
        /// </summary>
        private SelectPoint selectPoint;
        /// <summary>
        /// The in-progress point, or null when there is none; CreatePoint creates it on demand, and
        /// every commit or cancel path sets it back to null.
        /// </summary>
        private PartsRotatePoint entity;
        private PartsRotatePointCreatePanel panel;
        /// <summary>
        /// Shared by OnInitialize (layer panel) and OnStart (initial layer), so both refer to the
        /// same layer setting.
        /// </summary>
        private const string LayerInitialKey = "機器器具\\接続口、有意点\\";
        
        #region コンストラクタ処理


        /// <summary>
		/// コンストラクタ
		/// </summary>
		public PartsRotatePointCreate()
		{
		}
		#endregion		

		#region 初期動作の実装

		/// <summary>
		/// コマンド作成元の操作モードの変更に起因する初期化通知メソッドです。			
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="args"></param>
		/// <param name="selectEntity"></param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd, string[] args, ValleLia.Commands.SelectEntity selectEntity)
		{
			// Drops any selection carried in from before the command, so it starts with nothing
			// selected.
			selectEntity.Clear();
			panel = new PartsRotatePointCreatePanel();

			base.AddLayerPanel(LayerPanelValueType.Local, LayerInitialKey);
            base.AddDesignPanel(DesignPanelValueType.Normal, true, true, true, false, true);
			base.AddPanel(panel, 20);
			selectPoint = new SelectPoint();
			// Configured here, before OnStart assigns this selector as the command's SelectItem.
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Free; 
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// コマンドが開始するときに呼ばれます。
        /// </summary>
        public override void OnStart()
        {
            this.OperationMessage = "点を配置する位置を指定します";
            this.SelectItem = this.selectPoint;
            this.SetLayerInitial(LayerInitialKey);
        }

        /// <summary>
        /// コマンドが終了するときに呼ばれます。
        /// </summary>
        public override void OnEnd()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 操作モードが変わったときの処理。
        /// </summary>
        public override void OnModeChanged()
        {
            this.selectPoint.Clear();
            // Only cancels when a preview exists, so switching modes with nothing pending leaves
            // the entity updates alone.
            if(this.entity != null) {
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

    
        /// <summary>
        /// Enterキーが押されたときの処理
        /// </summary>
        public override void OnEnter()
        {
            this.CommandEnd();
        }

        /// <summary>
        /// Enterキーの押下状態の処理
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 1段戻るボタンが押されたときの処理。
        /// </summary>
        public override void OnBack()
        {
            this.entity = null;
            // A positive FlushCount means at least one point was committed by this command, so
            // Back undoes the last one; with none committed, Back ends the command instead.
            if(this.FlushCount > 0) {
                base.Undo();
            }
            else {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// 1段戻るボタンの押下状態を処理します。
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }
        
        #endregion

        #region 位置の指定の実装

        /// <summary>
        /// 位置指定のメソッドです。
        /// 1平面作図点が指定されたときに呼び出されます。
        /// </summary>
        /// <param name="tempItem"></param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // Each move overwrites the same entity, so the preview follows the pointer without
            // piling up entities.
            CreatePoint(tempItem);
            this.Invalidate();
        }

        /// <summary>
        /// 位置の指定が終わった時の処理
        /// </summary>
        public override void OnLeavePoint()
        {
            // Leaving position input discards the uncommitted preview and redraws so it
            // disappears.
            if(this.entity != null)
            {
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 点が選択されている場合の処理
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            if (this.selectPoint.Count >= 1)
            {
                // Called before CheckParameters so that entity is non-null and holds the final
                // picked position.
                CreatePoint(selectPoint[0]);
                StringCollection messages = new StringCollection();
                if (this.entity.CheckParameters(messages))
                {
                    // Commits only when the parameter check passes; otherwise the messages it
                    // collected are shown and the entity is discarded.
                    this.FlushUpdateEntities();
                }
                else
                {
                    Message.Error(messages);
                    this.CancelUpdateEntities();
                }
                this.Invalidate();
                // Resetting the entity and the selection means the next move builds a new entity
                // instead of altering the one just committed.
                this.entity = null;
                this.selectPoint.Clear();
            }
            else if(this.entity != null)
            {
                // The selection emptied while a preview existed, so the preview is discarded.
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// コマンドごとのコンテキスト図面を作成するメソッド
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
        }
        #endregion

        #region エンティティの作成に関わるメソッド

        private void CreatePoint(SelectedPoint p1)
        {
            if(this.entity == null)
            {
                // Created lazily on the first move or pick after a reset, then reused by later
                // calls.
                this.entity = (PartsRotatePoint)this.CreateEntity(typeof(PartsRotatePoint));
            }

            Layout inLayout;
            Viewport inViewport=p1.Viewport;
            inLayout = p1.Layout;
            // Layout and viewport come from the picked point, so the entity belongs to the view in
            // which it was picked.
            this.entity.SetCommonMode(inLayout, inViewport, this.DesignPanel.ModelMode);

            this.entity.LayerID = this.GetLayerID();
            this.entity.PenColor = this.DesignPanel.Color;
            // Only the base point depends on the pick; the direction is always Point.XVector and
            // the normal Point.ZVector, whatever the viewport.
            this.entity.BasePoint = p1.Point;
            Point vector = Point.XVector;
            this.entity.Vector = vector;
            Point normal = Point.ZVector;
            this.entity.Normal = normal;
            GC.KeepAlive(this);
        }
        #endregion
	}
}
