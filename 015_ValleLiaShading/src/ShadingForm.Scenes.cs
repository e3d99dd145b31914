/*
 * Applies a scene viewpoint's saved state to the CG view, and opens the page setup for printing.
 * SetCurrentStatus takes the scene's first viewpoint and copies its alpha modes, layer opacities,
 * cut planes, view and markup items onto the global shading settings, the document and the shading
 * panel, together with the scene's celestial sphere. ChangeSceneViewpoint and ChangeScene first
 * store the chosen viewpoint in Viewpoints.CurrentIndex and then pass the scene and index on, with
 * movie playback leaving the entity selection alone. SetPrinterProperty lets the user edit the
 * PrintDocument's page settings and hands them to the CG print command only when the dialog ends
 * with OK.
 */
namespace ValleLia.Shading
{
    using System;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using ValleLia.Drawing;
    using ValleLia.Tools;
    using Application = ValleLia.Application;

    /// <summary>
    /// Putting a scene's viewpoint on the CG, and the printer settings of the print dialogs.
    /// </summary>
    public partial class ShadingForm : Form, ValleLia.Tools.IHelpTopic
    {
        /// <summary>
        /// Puts the scene's first viewpoint on the CG: the view, the alpha modes, the layer
        /// opacities, the cut planes, the celestial sphere and the markup items, then (outside a
        /// movie) the entities that the viewpoint selects. The inverse of GetCurrentStatus.
        /// </summary>
        /// <param name="scene">シーン</param>
        /// <param name="movie">ムービー再生中か</param>
        public void SetCurrentStatus(Scene scene, bool movie)
        {
            // Nothing changes when there is no scene, no viewpoint or no document, so the panel
            // keeps what it shows now.
            if (scene == null || scene.Viewpoints.Count == 0 || this.ShadingDocument == null)
            {
                return;
            }
            // Only the first viewpoint is read here, whatever Viewpoints.CurrentIndex holds.
            SceneViewpoint vp = scene.Viewpoints[0];

            //! 透明度の表示設定
            Application.ShadingSettings.AlphaMode = vp.AlphaMode;
            // These alpha modes live in the global Application.ShadingSettings, so they reach
            // every view that reads those settings; UpdateAlphaButton then brings the button in
            // line with them.
            Application.ShadingSettings.AlphaOfInsulationWrapMode = vp.AlphaOfInsulationWrapMode;
            Application.ShadingSettings.AlphaOfResistCoverMode = vp.AlphaOfResistCoverMode;
            Application.ShadingSettings.AlphaOfCoverMode = vp.AlphaOfCoverMode;
            this.UpdateAlphaButton();

            //! レイヤ別透明度
            ValleLia.Drawing.Document document = this.ShadingDocument.Document;
            if (document != null)
            {
                Opacities opacities = document.LayerOpacities;
                if (opacities != null)
                {
                    // The table is cleared before copying, so no opacity from an earlier viewpoint
                    // survives for a layer this viewpoint does not list; a null list in the
                    // viewpoint leaves the table empty.
                    opacities.Clear();
                    if (vp.LayerOpacities != null)
                    {
                        foreach (uint id in vp.LayerOpacities.IDs)
                        {
                            opacities[id] = vp.LayerOpacities[id];
                        }
                    }
                }
                ExternalOpacities externalOpacities = document.ExternalLayerOpacities;
                if (externalOpacities != null)
                {
                    // External layer opacities are replaced the same way: cleared first, and then
                    // filled only when the viewpoint has some.
                    externalOpacities.Clear();
                    if (vp.ExternalLayerOpacities != null)
                    {
                        vp.ExternalLayerOpacities.CopyTo(externalOpacities);
                    }
                }
            }

            //! 切断面
            this.ShadingDocument.CutPlanes.Clear();
            if (vp.CutPlaneSettings != null)
            {
                this.ShadingDocument.CutPlanes.SetCutPlaneSettings(vp.CutPlaneSettings);
            }
            this.ShadingDocument.UpdateCutPlaneFlag();

            //! 天球とマークアップ
            this.ShadingPanel.CelestialSphereInfo = scene.CelestialSphereInfo;
            this.ShadingPanel.View = vp.View;
            this.ShadingPanel.MarkupItems = vp.MarkupItems;

            //! 選択エンティティ
            if (!movie)
            {
                this.SelectSceneViewpointEntities(vp);
            }

            // The movie flag is passed on so the redraw can tell playback from a user change.
            this.InvalidateAndRedraw(movie);
        }

        /// <summary>シーンのビューポイントを変更し、ＣＧへ反映する</summary>
        /// <param name="scene">シーン</param>
        /// <param name="viewpointIndex">ビューポイント番号</param>
        public void ChangeSceneViewpoint(Scene scene, int viewpointIndex)
        {
            // An index out of range is ignored; with three viewpoints, -1 or 3 returns without any
            // change.
            if (scene == null || viewpointIndex < 0 || viewpointIndex >= scene.Viewpoints.Count)
            {
                return;
            }
            // The index is stored before the state is applied, so the scene's current viewpoint is
            // the one the CG then shows.
            scene.Viewpoints.CurrentIndex = viewpointIndex;
            this.SetCurrentStatus(scene, viewpointIndex, false);
        }

        /// <summary>シーンを選択し、そのビューポイントをＣＧへ反映する</summary>
        /// <param name="scene">シーン</param>
        /// <param name="sceneIndex">シーン一覧での番号</param>
        public void ChangeScene(Scene scene, int sceneIndex)
        {
            // sceneIndex is only checked for being negative; the scene's own CurrentIndex picks
            // the viewpoint, so returning to a scene shows the viewpoint last chosen in it.
            if (scene == null || sceneIndex < 0)
            {
                return;
            }
            this.ChangeSceneViewpoint(scene, scene.Viewpoints.CurrentIndex);
            this.scenePanel.SetFocus(scene);
        }

        /// <summary>ムービー再生で次のシーンへ移る</summary>
        public void ChangeSceneForMovie(Scene scene, int viewpointIndex)
        {
            // Unlike ChangeSceneViewpoint, no range check is made here and CurrentIndex is not
            // set; true marks movie playback.
            this.SetCurrentStatus(scene, viewpointIndex, true);
        }

        /// <summary>印刷するプリンタと用紙の設定を行う</summary>
        /// <param name="owner">呼出し元のダイアログ</param>
        /// <param name="docToPrint">印刷ドキュメント</param>
        public void SetPrinterProperty(IWin32Window owner, PrintDocument docToPrint)
        {
            // The dialog edits the page settings of docToPrint directly; using disposes it on
            // every path.
            using (var dialog = new PageSetupDialog())
            {
                dialog.Document = docToPrint;
                // With EnableMetric set, the dialog shows its margins in millimetres where the
                // system uses metric units.
                dialog.EnableMetric = true;
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    // On Cancel the CG print command keeps its earlier parameters.
                    this.UpdateCGPrintCommandParameters(docToPrint);
                }
            }
        }
    }
}
