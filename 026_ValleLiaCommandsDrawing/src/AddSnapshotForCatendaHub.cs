/*
 * Runs one of four snapshot actions, chosen by the second command argument. It can render the
 * shading (CG) panel to a bitmap and send it to the main form with the camera vectors and the cut
 * planes. It can capture a drawing viewport as a picture. It can also start or cancel an entity
 * selection in the shading panel. OnCommandStatus decides when each mode is enabled, OnInitialize
 * parses the arguments into the fields, and OnStart dispatches on snapshotMode. All modes except
 * TargetEntities end the command at once. TargetEntities sets startedSelect and stays open until
 * Callback reports the selection or OnEnd/OnEnter closes it.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;
using Size = System.Drawing.Size;
using RectangleF = System.Drawing.RectangleF;

namespace ValleLia.Commands.Drawing {
    public class AddSnapshotForCatendaHub : Command {
        /// <summary>
        /// Set from args[1] in OnInitialize and switched on in OnStart; the enum member names are
        /// the exact argument strings accepted.
        /// </summary>
        private enum SnapshotMode {
            CG,
            AroundView,
            TargetEntities,
            TargetEntitiesCancel,
        }
        private SnapshotMode snapshotMode = SnapshotMode.CG;
        /// <summary>
        /// Zero-based viewport index: OnInitialize subtracts one from the one-based args[2].
        /// </summary>
        private int aroundViewNo;
        /// <summary>
        /// Distinct GUID strings. They are appended from the extra TargetEntities arguments, or
        /// replaced by Callback with the GUIDs of the chosen entities, and reported to the main
        /// form.
        /// </summary>
        private IList<string> guids;
        /// <summary>
        /// Keys handed to StartSelectEntity as the starting selection and overwritten by Callback
        /// with the final one.
        /// </summary>
        private EntityKeys entityKeys;
        /// <summary>
        /// True while a selection started by OnStart is pending. Callback clears it; OnEnd, OnEnter
        /// and OnEnterStatus read it.
        /// </summary>
        private bool startedSelect;

        public AddSnapshotForCatendaHub() : base() {
        }

        /// <summary>
        /// Exists is always true, while Enabled starts false and stays false when args[1] is
        /// missing or unknown. CG, TargetEntities and TargetEntitiesCancel need a shading document.
        /// AroundView needs args[2] and asks the viewport panel at args[2] minus one, so
        /// "AroundView 1" checks panel 0.
        /// </summary>
        public static new void OnCommandStatus(Database database, string[] args, CommandStatus status) {
            status.Exists = true;
            status.Enabled = false;
            if (args.Length >= 2) {
                if (args[1] == "CG") {
                    if (database.ShadingDocument != null) {
                        status.Enabled = true;
                    }
                } else if (args[1] == "AroundView") {
                    if (args.Length >= 3) {
                        int number = StringConvert.ToInt32(args[2]);
                        status.Enabled = ((ValleLia.Drawing.Document)database.Document).get_ViewportPanel(number - 1).EnabledDrawingPanel;
                    }
                } else if (args[1] == "TargetEntities") {
                    if (database.ShadingDocument != null) {
                        status.Enabled = true;
                    }
                } else if (args[1] == "TargetEntitiesCancel") {
                    if (database.ShadingDocument != null) {
                        status.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, with no mode set, when args[1] is missing, unknown, or AroundView lacks
        /// its viewport number.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            if (args.Length < 2) {
                return false;
            }
            if (args[1] == "CG") {
                // Only CG mode sets ReSelectOnEnd and creates a fresh key set here.
                this.ReSelectOnEnd = true;
                this.snapshotMode = SnapshotMode.CG;
                this.entityKeys = new EntityKeys();
                return true;
            } else if (args[1] == "AroundView") {
                if (args.Length < 3) {
                    GC.KeepAlive(this);
                    return false;
                }
                this.snapshotMode = SnapshotMode.AroundView;
                this.aroundViewNo = StringConvert.ToInt32(args[2]) - 1;
                return true;
            } else if (args[1] == "TargetEntities") {
                this.snapshotMode = SnapshotMode.TargetEntities;
                // Every argument after the mode is taken as a GUID and added once, so
                // "TargetEntities a b a" adds a and b. Entries already in guids are kept.
                if (args.Length > 2) {
                    if (this.guids == null) {
                        this.guids = new List<string>();
                    }
                    for (int i = 2; i < args.Length; ++i) {
                        if (!this.guids.Contains(args[i])) {
                            this.guids.Add(args[i]);
                        }
                    }
                }
                return true;
            } else if (args[1] == "TargetEntitiesCancel") {
                this.snapshotMode = SnapshotMode.TargetEntitiesCancel;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the TargetEntities branch leaves the command running, waiting for Callback; every
        /// other branch calls CommandEnd right after its work.
        /// </summary>
        public override void OnStart() {
            switch (this.snapshotMode) {
            case SnapshotMode.CG:
                this.AddCG();
                this.CommandEnd();
                break;
            case SnapshotMode.AroundView:
                this.AddAroundView();
                this.CommandEnd();
                break;
            case SnapshotMode.TargetEntities:
                this.AddTargetEntities();
                this.startedSelect = true;
                break;
            case SnapshotMode.TargetEntitiesCancel:
                this.CancelAddTargetEntities();
                this.CommandEnd();
                break;
            }
        }

        /// <summary>
        /// Closes a selection still open when the command ends, by the same cancelling path used
        /// for TargetEntitiesCancel.
        /// </summary>
        public override void OnEnd() {
            if (this.startedSelect) {
                this.CancelAddTargetEntities();
            }
        }

        /// <summary>
        /// Enter finishes a pending selection with false (not the true that CancelAddTargetEntities
        /// passes), and only while the panel is still in select mode.
        /// </summary>
        public override void OnEnter() {
            if (this.startedSelect) {
                if (this.ShadingDocument.ShadingPanel.SelectEntityMode) {
                    this.ShadingDocument.ShadingPanel.EndSelectEntity(false);
                }
            }
            GC.KeepAlive(this);
        }

        public override void OnEnterStatus(CommandStatus status) {
            // Enter is offered only while a selection is pending.
            status.Enabled = this.startedSelect;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Renders the shading panel scaled by the stored ratio, which defaults to 1. A 800x600
        /// panel at ratio 2 yields a 1600x1200 bitmap. Nothing is sent when no bitmap is produced.
        /// </summary>
        private void AddCG() {
            const string RatioParametersKey = "Shading.PrintScreenDialog.Ratio";
            int ratio = Application.Parameters.GetInt32(RatioParametersKey, 1);
            int height = this.ShadingDocument.ShadingPanel.Height * ratio;
            var size = new System.Drawing.Size(this.ShadingDocument.ShadingPanel.Width * ratio, height);
            Bitmap bitmap = this.GetShadingThumbnail(size);
            if (bitmap != null) {
                // Keyed by each plane's point. Of two cut planes through the same point, only the
                // first is kept.
                Dictionary<Point, Point> cutSections = new Dictionary<Point, Point>();
                for (int i = 0; i < this.ShadingDocument.CutPlanes.Count; ++i) {
                    Point viewNormal = this.ShadingDocument.CutPlanes[i].Normal;
                    Point position = this.ShadingDocument.CutPlanes[i].Point;
                    if (!cutSections.ContainsKey(position)) {
                        cutSections.Add(position, viewNormal);
                    }
                }
            
                // The view's up vector (ViewZVector), view direction and eye position go along
                // with the image, so the viewpoint can be recreated.
                ShadingView shadingView = this.ShadingDocument.View;
                Point upper = shadingView.ViewZVector;
                Point view = shadingView.ViewVector;
                Point position2 = shadingView.Position;

                // Only this.guids is passed, and CG initialization does not fill it.
                IList<string> newGuids = this.guids;
                Application.MainForm.AddViewpointForCatendaHub(bitmap, position2, view, upper, newGuids, cutSections);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Three outcomes. With no shading panel, an error is shown, null is reported and the
        /// command ends. If the panel is already selecting, that selection is finished. Otherwise a
        /// selection starts with Callback as its end handler, or, when the panel is busy, the error
        /// path runs.
        /// </summary>
        private void AddTargetEntities() {
            if (this.ShadingDocument.ShadingPanel == null) {
                ValleLia.Application.MessageBox.ShowError("ＣＧウィンドウが表示されていないため選択開始できません。", "要素選択");
                ValleLia.Application.MainForm.AddTargetEntitiesForCatendaHub(null);
                this.CommandEnd();
            } else {
                this.ShadingDocument.ShadingPanel.TerminateMarkupViewPointChange();
                if (this.entityKeys == null) {
                    this.entityKeys = new EntityKeys();
                }
                // Each GUID can match several entities, and every match's key is preselected.
                if (this.guids != null) {
                    foreach (string guid in this.guids) {
                        foreach (DbEntity entity in this.Database.FindEntities(guid)) {
                            EntityKey key = entity.EntityKey;
                            this.entityKeys.Add(key);
                        }
                    }
                }
                if (this.ShadingDocument.ShadingPanel.SelectEntityMode) {
                    this.ShadingDocument.ShadingPanel.EndSelectEntity(false);
                } else if (this.ShadingDocument.ShadingPanel.EnablStartSelectEntity) {
                    EntityKeys keys = this.entityKeys;
                    this.ShadingDocument.ShadingPanel.StartSelectEntity(keys, new EndSelectEntityEventHandler(this.Callback));
                } else {
                    ValleLia.Application.MessageBox.ShowError("ＣＧウィンドウで操作中のため選択開始できません。", "要素選択");
                    ValleLia.Application.MainForm.AddTargetEntitiesForCatendaHub(null);
                    this.CommandEnd();
                }
            }
        }

        /// <summary>
        /// Passing true to EndSelectEntity is the cancelling form, as opposed to the false used by
        /// OnEnter and AddTargetEntities.
        /// </summary>
        private void CancelAddTargetEntities() {
            if (this.ShadingDocument.ShadingPanel.SelectEntityMode) {
                this.ShadingDocument.ShadingPanel.EndSelectEntity(true);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Captures the viewport chosen by aroundViewNo.
        /// </summary>
        private void AddAroundView() {
            int viewportNo = this.aroundViewNo;
            var drawingPanel = ((ValleLia.Drawing.Document)this.Document).get_ViewportPanel(viewportNo).DrawingPanel;
            this.Capture(drawingPanel);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Captures the panel's visible paper area at ratio times its pixel size. The screen DPI is
        /// read only for the message shown when the ratio has to drop.
        /// </summary>
        private void Capture(DrawingPanel drawingPanel) {
            const string RatioParametersKey = "Drawing.ViewportBarResolutionDialog.Ratio";
            int ratio = Application.Parameters.GetInt32(RatioParametersKey, 1);
            int originalRation = ratio;
            Bitmap image = null;

            Graphics graphics=drawingPanel.CreateGraphics();
            float dpiX = graphics.DpiX;

            // Each failed attempt, whether null or an exception, lowers the ratio by one until one
            // succeeds or the ratio reaches 0. A stored ratio of 0 or less skips the loop and ends
            // in the failure message.
            while ((ratio > 0) && (image == null)) {
                try {
                    Size size = new Size();
                    size.Width = drawingPanel.Width * ratio;
                    size.Height = drawingPanel.Height * ratio;

                    RectangleF rectangleF = drawingPanel.ClientRectangle;
                    rectangleF = drawingPanel.RectangleToPaperF(rectangleF);

                    image = ((ValleLia.Drawing.Document)this.Document).Capture(drawingPanel, rectangleF, size);
                } catch (Exception) {
                    image = null;
                }

                if (image != null) {
                    image.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                } else {
                    --ratio;
                }
            }
            graphics?.Dispose();

            if (image == null) {
                ValleLia.Application.MessageBox.ShowError("画像の作成に失敗しました。", "アラウンドビュー");
                GC.KeepAlive(this);
                return;
            }

            // For example, at 96 dpi with a stored ratio 3 that succeeded at 2, the message names
            // 288 and 192 dpi. Ratio 2 is saved so later captures start there.
            if (originalRation != ratio) {
                int dpi=(int)dpiX;
                ValleLia.Application.MessageBox.ShowInformation(string.Format("現在のウィンドウサイズでは、{0}dpiの画像が作成できません。{1}dpiに下げて作成します。", dpi*originalRation, dpi* ratio), "アラウンドビュー");
                const string Key = "Drawing.ViewportBarResolutionDialog.Ratio";
                Application.Parameters.set_Int32(Key, ratio);
            }

            // The main form gets a clone, and the captured image itself is disposed below.
            Bitmap clone = image.Clone() as Bitmap;
            if (clone != null) {
                Application.MainForm.AddPictureForCatendaHub(clone);
            }

            image.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// End handler passed to StartSelectEntity. A null selection or a missing database reports
        /// null. Otherwise the key set and guids are both replaced by the selection, with one GUID
        /// per entity found. Entities that cannot be looked up are skipped. startedSelect is
        /// cleared first, so OnEnd does not cancel again after CommandEnd.
        /// </summary>
        public void Callback(EntityKeys selectedEntityKeys) {
            this.startedSelect = false;
            if ((selectedEntityKeys != null) && (this.Database != null)) {
                this.entityKeys.Clear();
                this.entityKeys.AddRange(selectedEntityKeys);
                if (this.guids == null) {
                    this.guids = new List<string>();
                }
                this.guids.Clear();
                foreach (EntityKey key in selectedEntityKeys) {
                    var entity = this.Database.FindEntity(key.ExternalID, key.EntityID);
                    if ((entity != null) && !this.guids.Contains(entity.GUID)) {
                        this.guids.Add(entity.GUID);
                    }
                }
                IList<string> newGuids = this.guids;
                ValleLia.Application.MainForm.AddTargetEntitiesForCatendaHub(newGuids);
            } else {
                ValleLia.Application.MainForm.AddTargetEntitiesForCatendaHub(null);
            }
            this.CommandEnd();
        }
    }
}
