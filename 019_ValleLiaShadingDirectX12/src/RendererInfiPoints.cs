/*
 * Sets up a point renderer with one pipeline and a single vertex buffer sized for 12,000,000
 * POSITION_COLORED vertices; Initialize creates no descriptor heap.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererInfiPoints : Renderer
	{
        private unsafe ID3D12RootSignature* d3dRootSignature;

        private unsafe ID3D12PipelineState* d3dPipelineState;

        private unsafe ID3D12DescriptorHeap* d3dDescriptorHeap;

        private unsafe ID3D12Resource* verticesResource;

        private const int VertexCount = 12000000;

        public unsafe RendererInfiPoints(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, false)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();

            CreateVerticesResource();
        }

        private void CreateDescriptorHeap()
        {
            d3dDescriptorHeap = CreateDescriptorHeap(0);
        }

        private void CreateVerticesResource()
        {
            // sizeof is cast to ulong before multiplying, so the 12,000,000-vertex byte count is
            // computed in 64 bits rather than as an int product that could wrap.
            verticesResource = CreateResource((ulong)sizeof(POSITION_COLORED) * VertexCount);
        }
    }
}
