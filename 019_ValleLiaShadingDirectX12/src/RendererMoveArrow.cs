/*
 * Sets up a renderer with two pipeline states and a two-slot heap: slot 0 holds a 128-byte
 * matrices buffer and slot 1 an 80-byte light buffer. A resource allocator is kept beside them.
 * Begin resets the allocator and binds the root signature and heap, but only when base.Begin
 * succeeds. End closes the allocator before base.End.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererMoveArrow : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dPipelineState;
        private ID3D12PipelineState* d3dLinePipelineState;

        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* matricesResource;
        private ulong matricesGpuDescriptorPtr;
        private ID3D12Resource* lightResource;
        private ulong lightGpuDescriptorPtr;

        private ResourceAllocator resourceAllocator;

        public RendererMoveArrow(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, false)
        {
            resourceAllocator = new ResourceAllocator(d3dDevice);
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();
            CreateLinePipelineState();

            // Created before the two resource methods, which write their descriptors into slots 0
            // and 1.
            d3dDescriptorHeap = CreateDescriptorHeap(2);

            CreateMatricesResource();
            CreateLightResource();
        }

        public override bool Begin()
        {
            if (!base.Begin())
                return false;

            // Runs once per successful Begin and is matched by the Close in End.
            resourceAllocator.Reset();

            SetRootSignature(d3dRootSignature);
            SetDescriptorHeaps(d3dDescriptorHeap);

            return true;
        }

        public override void End()
        {
            resourceAllocator.Close();

            base.End();
        }

        private void CreateDescriptorHeap()
        {
            d3dDescriptorHeap = CreateDescriptorHeap(2);
        }

        private void CreateMatricesResource()
        {
            ID3D12Resource* resource = matricesResource = CreateResource(128UL);

            matricesGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
        }

        private void CreateLightResource()
        {
            ID3D12Resource* resource = lightResource = CreateResource(80UL);

            lightGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 1, resource);
        }
    }
}
