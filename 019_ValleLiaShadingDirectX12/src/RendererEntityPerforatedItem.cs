/*
 * Sets up an entity renderer with a cut-planes buffer, three light buffers and twelve pipeline
 * states: front and back variants for plain drawing, setting depth-stencil, resetting depth and
 * resetting stencil, plus three stencil steps and a line pipeline. SetCutPlaneFlag and SetCull
 * only store values in fields. SetLight and SetMaterial write root arguments at once, so they
 * belong after a successful Begin has set the root signature. Begin resets the resource allocator
 * and End closes it.
 */
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererEntityPerforatedItem : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dPipelineStateFront;
        private ID3D12PipelineState* d3dPipelineStateFrontSetDepthStencil;
        private ID3D12PipelineState* d3dPipelineStateFrontResetDepth;
        private ID3D12PipelineState* d3dPipelineStateFrontResetStencil;
        private ID3D12PipelineState* d3dPipelineStateBack;
        private ID3D12PipelineState* d3dPipelineStateBackSetDepthStencil;
        private ID3D12PipelineState* d3dPipelineStateBackResetDepth;
        private ID3D12PipelineState* d3dPipelineStateBackResetStencil;

        private ID3D12PipelineState* d3dPipelineStateStencilStep1;
        private ID3D12PipelineState* d3dPipelineStateStencilStep2;
        private ID3D12PipelineState* d3dPipelineStateStencilStep3;

        private ID3D12PipelineState* d3dPipelineStateLine;

        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* matricesResource;
        private ulong matricesGpuDescriptorPtr;
        private ID3D12Resource* cutPlanesResource;
        private ulong cutPlanesGpuDescriptorPtr;
        private ID3D12Resource* light1Resource;
        private ulong light1GpuDescriptorPtr;
        private ID3D12Resource* light2Resource;
        private ulong light2GpuDescriptorPtr;
        private ID3D12Resource* light3Resource;
        private ulong light3GpuDescriptorPtr;

        /// <summary>
        /// Reset in each successful Begin and closed in End, so Begin and End calls have to be
        /// paired.
        /// </summary>
        private ResourceAllocator resourceAllocator;

        private int cutPlaneFlag;

        /// <summary>
        /// Unmanaged 64-byte block allocated with AllocHGlobal in Initialize, so it stays null
        /// until Initialize runs.
        /// </summary>
        private MATRIX* worldMatrix;

        private bool front;

        public RendererEntityPerforatedItem(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, false)
        {
            resourceAllocator = new ResourceAllocator(d3dDevice);
        }

        public override void Initialize()
        {
            base.Initialize();

            worldMatrix = (MATRIX*)Marshal.AllocHGlobal(64);

            CreateRootSignature();
            CreatePipelineState();
            CreatePipelineStateSetDepthStencil();
            CreatePipelineStateResetDepth();
            CreatePipelineStateResetStencil();
            CreatePipelineStateStencilStep();
            CreatePipelineStateLine();

            // Five slots: 0 holds the matrices, 1 the cut planes and 2 to 4 the three lights. The
            // resource methods below fill these slots, so the heap is created first.
            d3dDescriptorHeap = CreateDescriptorHeap(5);

            CreateMatricesResource();
            CreateCutPlanesResource();
            CreateLightResource();
        }

        public override bool Begin()
        {
            if (!base.Begin())
                return false;

            // Reached only when base.Begin succeeded, so a failed Begin leaves the allocator
            // untouched.
            resourceAllocator.Reset();

            SetRootSignature(d3dRootSignature);
            SetDescriptorHeaps(d3dDescriptorHeap);

            return true;
        }

        public override void End()
        {
            // Closed before base.End, mirroring Begin, where Reset follows base.Begin.
            resourceAllocator.Close();

            base.End();
        }

        public void SetCutPlaneFlag(int flag)
        {
            cutPlaneFlag = flag;
        }

        /// <summary>
        /// Binds root parameter 5 to one light's descriptor. Index 0 selects light1 and 1 selects
        /// light2; any other value, including negatives, falls to light3, so index 7 binds light3.
        /// </summary>
        public void SetLight(int index)
        {
            if (index == 0)
                SetRootDescriptorTable(5, light1GpuDescriptorPtr);
            else if (index == 1)
                SetRootDescriptorTable(5, light2GpuDescriptorPtr);
            else
                SetRootDescriptorTable(5, light3GpuDescriptorPtr);
        }

        /// <summary>
        /// Writes the material as root constants immediately instead of storing it, so this must
        /// follow a successful Begin that set the root signature.
        /// </summary>
        public void SetMaterial(MATERIAL* material)
        {
            SetGraphicsRoot32BitConstants(4, 4, material);
        }

        /// <summary>
        /// Only records the flag; nothing is bound here.
        /// </summary>
        public void SetCull(bool front)
        {
            this.front = front;
        }

        public void DrillMode()
        {
        }

        private void CreateDescriptorHeap()
        {
            d3dDescriptorHeap = CreateDescriptorHeap(5);
        }

        private void CreateMatricesResource()
        {
            ID3D12Resource* resource = matricesResource = CreateResource(128UL);

            matricesGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
        }

        private void CreateCutPlanesResource()
        {
            ID3D12Resource* resource = cutPlanesResource = CreateResource(96UL);

            cutPlanesGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 1, resource);
        }

        /// <summary>
        /// Three 80-byte buffers, one per light, fill heap slots 2, 3 and 4 in that order, which is
        /// the mapping SetLight relies on.
        /// </summary>
        private void CreateLightResource()
        {
            ID3D12Resource* resource;
            resource = light1Resource = CreateResource(80UL);
            light1GpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 2, resource);
            resource = light2Resource = CreateResource(80UL);
            light2GpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 3, resource);
            resource = light3Resource = CreateResource(80UL);
            light3GpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 4, resource);
        }
    }
}
