/*
 * Sets up a renderer with four pipeline states, which are line and face each with an alpha
 * variant. It also has a one-slot heap holding the matrices descriptor and a resource allocator
 * that is reset at each successful Begin and closed at End. SetView and SetAlpha only store values
 * in fields and bind nothing themselves.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererMeasurePoint : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dLinePipelineState;
        private ID3D12PipelineState* d3dFacePipelineState;
        private ID3D12PipelineState* d3dAlphaLinePipelineState;
        private ID3D12PipelineState* d3dAlphaFacePipelineState;
        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* matricesResource;
        private ulong matricesGpuDescriptorPtr;

        private ResourceAllocator resourceAllocator;

        private float elevation;
        private float direction;
        private PointF position;

        /// <summary>
        /// Stored by SetAlpha without clamping, so its range is whatever the caller passes.
        /// </summary>
        private float alpha;

        private const float TextSize = 200;

        public RendererMeasurePoint(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, false)
        {
            resourceAllocator = new ResourceAllocator(d3dDevice);
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();

            // Created before CreateMatricesResource, which writes the matrices descriptor into
            // slot 0.
            d3dDescriptorHeap = CreateDescriptorHeap(1);

            CreateMatricesResource();
        }

        public override bool Begin()
        {
            if (!base.Begin())
                return false;

            // Reached only when base.Begin succeeded; the root signature and heap are bound after
            // the reset.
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

        public void SetView(float elevation, float direction, PointF position)
        {
            this.elevation = elevation;
            this.direction = direction;
            this.position = position;
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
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
    }
}
