/*
 * Prepares a renderer with separate line and face pipeline states. Initialize creates the root
 * signature and pipelines, then a one-slot heap holding the descriptor of a 128-byte matrices
 * buffer, then two POSITION_ONLY vertex buffers: ten vertices for lines and six for faces. Begin
 * binds only the root signature and heap, and only once base.Begin succeeds; End just defers to
 * the base.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererCutPlane : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dLinePipelineState;
        private ID3D12PipelineState* d3dFacePipelineState;

        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* matricesResource;
        private ulong matricesGpuDescriptorPtr;
        private ID3D12Resource* lineVerticesResource;
        private ID3D12Resource* faceVerticesResource;

        public RendererCutPlane(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, true)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();

            // Created before CreateMatricesResource, which writes the matrices descriptor into
            // slot 0 of this heap.
            d3dDescriptorHeap = CreateDescriptorHeap(1);

            CreateMatricesResource();
            CreateVerticesResource();
        }

        public override bool Begin()
        {
            if (!base.Begin())
                return false;

            SetRootSignature(d3dRootSignature);
            SetDescriptorHeaps(d3dDescriptorHeap);

            return true;
        }

        public override void End()
        {
            base.End();
        }

        private void CreateDescriptorHeap()
        {
            d3dDescriptorHeap = CreateDescriptorHeap(1);
        }

        private void CreateMatricesResource()
        {
            ID3D12Resource* resource = matricesResource = CreateResource(128UL);

            matricesGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
        }

        private void CreateVerticesResource()
        {
            // Capacity is 10 vertices for lines and 6 for faces; casting sizeof to ulong first
            // keeps each byte count in ulong.
            lineVerticesResource = CreateResource((ulong)sizeof(POSITION_ONLY) * 10U);
            faceVerticesResource = CreateResource((ulong)sizeof(POSITION_ONLY) * 6U);
        }
    }
}
