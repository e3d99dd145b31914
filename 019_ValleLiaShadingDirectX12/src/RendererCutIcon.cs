/*
 * Prepares a textured renderer for up to six icons that sample one texture loaded from an
 * application image. Initialize creates the root signature and pipeline, then a one-slot
 * descriptor heap, a vertex buffer for 36 vertices and the texture. The heap must come before the
 * texture, because the texture's descriptor is written into it. Begin refuses to start when no
 * texture was loaded. Otherwise it binds state, resets iconCount and maps the vertex buffer, so
 * vertices can be written through the vertices pointer.
 */
using System;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererCutIcon : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dPipelineState;

        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* verticesResource;
        private ID3D12Resource* textureResource;
        private ulong textureGpuDescriptorPtr;

        private System.Drawing.Size iconSize;
        private int iconCount;

        /// <summary>
        /// Valid only after a successful Begin maps verticesResource; iconCount counts the icons
        /// written since that Begin reset it to 0.
        /// </summary>
        private POSITION_TEXTURE* vertices;

        private const int MaxIconCount = 6;

        public RendererCutIcon(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, true)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();

            // Created before CreateTextureResource, which writes the texture descriptor into slot
            // 0 of this heap.
            d3dDescriptorHeap = CreateDescriptorHeap(1);

            CreateVerticesResource();
            CreateTextureResource();
        }

        public override bool Begin()
        {
            // When the image lookup failed, textureResource is still null, so Begin returns false
            // before base.Begin and nothing is bound or mapped.
            if (textureResource == null)
                return false;

            if (!base.Begin())
                return false;

            // The root signature and the heap are set before root parameter 0 gets the texture's
            // descriptor table, because that table points into this heap.
            SetRootSignature(d3dRootSignature);
            SetDescriptorHeaps(d3dDescriptorHeap);

            SetPipelineState(d3dPipelineState);

            SetViewport();

            SetRootDescriptorTable(0, textureGpuDescriptorPtr);

            iconCount = 0;
            vertices = (POSITION_TEXTURE*)MapResource(verticesResource);

            return true;
        }

        private void CreateDescriptorHeap()
        {
            d3dDescriptorHeap = CreateDescriptorHeap(1);
        }

        private void CreateVerticesResource()
        {
            // The cast comes first, so the byte count is computed in ulong: 6 icons times 6
            // vertices is 36 vertex structs, which agrees with MaxIconCount.
            verticesResource = CreateResource((ulong)sizeof(POSITION_TEXTURE) * 6U * 6U); // = 6 icons * 6 vertices
        }

        private void CreateTextureResource()
        {
            if (!(Images.GetOther("CG\\Cut") is System.Drawing.Bitmap bitmap))
            {
                GC.KeepAlive(this);
                return;
            }

            System.Drawing.Size size = iconSize = bitmap.Size;
            ID3D12Resource* resource = textureResource = CreateTextureResource(bitmap);

            textureGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
        }
    }
}
