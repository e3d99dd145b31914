/*
 * Pairs an ordinary entity renderer with a perforated one and creates the perforated renderer only
 * when alphaRender is false. In alpha mode PerforatedItem is therefore null. Initialize and
 * Release use null-conditional calls so that they skip it.
 */
using System;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe class RendererPerforatedEntity
	{
		private RendererEntityItem rendererEntityItem;
		private RendererEntityPerforatedItem rendererEntityPerforatedItem;

        public RendererPerforatedEntity(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
        {
            // NonPerforatedItem always exists and receives alphaRender; the perforated renderer
            // takes no such flag.
            rendererEntityItem = new RendererEntityItem(d3dDevice, renderTarget, commandQueue, alphaRender);
            if (!alphaRender)
                rendererEntityPerforatedItem = new RendererEntityPerforatedItem(d3dDevice, renderTarget, commandQueue);
        }

        public RendererEntityItem NonPerforatedItem => rendererEntityItem;

        public RendererEntityPerforatedItem PerforatedItem => rendererEntityPerforatedItem;

        public void Initialize()
        {
            rendererEntityItem.Initialize();
            rendererEntityPerforatedItem ?.Initialize();

            GC.KeepAlive(this);
        }

        public void Release()
        {
            rendererEntityItem.Release();
            rendererEntityPerforatedItem ?.Release();

            GC.KeepAlive(this);
        }
    }
}
