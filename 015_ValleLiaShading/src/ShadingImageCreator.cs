/*
 * Renders a shading document into a bitmap through a hidden panel kept separately for each thread.
 * CreateImage uses the calling thread's panel, so InitializeShadingPanel must first return true on
 * that same thread.
 */
using System;
using System.Drawing;

namespace ValleLia.Shading
{

    public class ShadingImageCreator{

        /// <summary>
        /// ThreadStatic gives each thread its own field, which starts null.
        /// </summary>
        [ThreadStatic]
        private static ShadingPanel shadingPanel;

        public static ShadingPanel ShadingPanel{ get => shadingPanel; }

        public static bool InitializeShadingPanel(){
            if(shadingPanel != null){
                return true;
            }
            var panel = new ShadingPanel();
            panel.Visible = false;
            // If device setup fails, the panel is not stored, so a later call tries again.
            if(!panel.InitializeDevice()){
                return false;
            }
            shadingPanel = panel;
            return true;
        }
        public static void FinalizeShadingPanel(){
            if(shadingPanel != null){
                shadingPanel.ReleaseDevice();
                shadingPanel?.Dispose();
                shadingPanel = null;
            }
        }

        public static Bitmap CreateImage(ShadingDocument shadingDocument, Size size, Color backColor, bool checkAntiAliasing){
            // The document stays assigned to the panel after rendering.
            shadingPanel.ShadingDocument = shadingDocument;
            return shadingPanel.CreateEntitiesImage(size, backColor, checkAntiAliasing);
        }

    }

}
