/*
 * Bundles six entity renderers that share one device, render target, command queue and alphaRender
 * flag, and drives their lifetime together. The billboard line and face renderers are separate
 * instances of the same types as the plain line and face renderers. Each of them therefore keeps
 * its own GPU resources and state. Initialize and Release visit all six in the same fixed order,
 * and the properties hand the individual renderers to callers.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe class RendererEntity
	{
		private RendererEntityItem rendererEntityItem;
		private RendererEntityLineItem rendererEntityLineItem;
		private RendererEntityFaceItem rendererEntityFaceItem;
		private RendererEntityLineItem rendererEntityBillboardLineItem;
		private RendererEntityFaceItem rendererEntityBillboardFaceItem;
		private RendererEntityTextureItem rendererEntityTextureItem;

		/// <summary>
		/// alphaRender is passed unchanged to every sub-renderer, so all six are built in the same
		/// alpha mode.
		/// </summary>
		public RendererEntity(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
        {
            rendererEntityItem = new RendererEntityItem(d3dDevice, renderTarget, commandQueue, alphaRender);
            rendererEntityLineItem = new RendererEntityLineItem(d3dDevice, renderTarget, commandQueue, alphaRender);
            rendererEntityFaceItem = new RendererEntityFaceItem(d3dDevice, renderTarget, commandQueue, alphaRender);
            rendererEntityBillboardLineItem = new RendererEntityLineItem(d3dDevice, renderTarget, commandQueue, alphaRender);
            rendererEntityBillboardFaceItem = new RendererEntityFaceItem(d3dDevice, renderTarget, commandQueue, alphaRender);
            rendererEntityTextureItem = new RendererEntityTextureItem(d3dDevice, renderTarget, commandQueue, alphaRender);
        }

        public RendererEntityItem Item => rendererEntityItem;

        public RendererEntityLineItem LineItem => rendererEntityLineItem;

        public RendererEntityFaceItem FaceItem => rendererEntityFaceItem;

        public RendererEntityLineItem BillboardLineItem => rendererEntityBillboardLineItem;

        public RendererEntityFaceItem BillboardFaceItem => rendererEntityBillboardFaceItem;

        public RendererEntityTextureItem TextureItem => rendererEntityTextureItem;

        /// <summary>
        /// Each sub-renderer creates its own resources here, so this must run before any renderer
        /// exposed by the properties is used.
        /// </summary>
        public void Initialize()
        {
            rendererEntityItem.Initialize();
            rendererEntityLineItem.Initialize();
            rendererEntityFaceItem.Initialize();
            rendererEntityBillboardLineItem.Initialize();
            rendererEntityBillboardFaceItem.Initialize();
            rendererEntityTextureItem.Initialize();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Releases the six sub-renderers in the same order Initialize set them up.
        /// </summary>
        public void Release()
        {
            rendererEntityItem.Release();
            rendererEntityLineItem.Release();
            rendererEntityFaceItem.Release();
            rendererEntityBillboardLineItem.Release();
            rendererEntityBillboardFaceItem.Release();
            rendererEntityTextureItem.Release();

            GC.KeepAlive(this);
        }
    }
}
