/*
 * Runs a Direct3D 12 draw pass for entity items and drives a companion line renderer alongside it.
 * Initialize builds this renderer's root signature, pipeline state and a five-slot heap holding
 * matrices, cut planes and three light buffers, then initializes the line renderer. Begin, End and
 * Execute forward to the line renderer too: Begin starts it first and End stops it last, so the
 * two passes nest. SetWorld sends one matrix to both renderers. SetLineMaterial reaches only the
 * line renderer, and SetMaterial only this one.
 */
using System;

namespace ValleLia.Shading.DirectX12
{
    /// <summary>
    /// This class is a class for DXRenderer entity item.
    /// </summary>
    public unsafe partial class RendererEntityItem : Renderer
    {
        private ID3D12RootSignature* d3dRootSignature = null;
        private ID3D12PipelineState* d3dPipelineState = null;
        private ID3D12DescriptorHeap* d3dDescriptorHeap = null;

        private ID3D12Resource* matricesResource = null;
        private ulong matricesGpuDescriptorPtr = 0;

        private ID3D12Resource* cutPlanesResource = null;
        private ulong cutPlanesGpuDescriptorPtr = 0;

        private ID3D12Resource* light1Resource = null;
        private ulong light1GpuDescriptorPtr = 0;
        private ID3D12Resource* light2Resource = null;
        private ulong light2GpuDescriptorPtr = 0;
        private ID3D12Resource* light3Resource = null;
        private ulong light3GpuDescriptorPtr = 0;

        private ResourceAllocator resourceAllocator;
        /// <summary>
        /// Shares this renderer's device, render target, command queue and alpha flag. Its pass is
        /// started, ended and executed together with this one.
        /// </summary>
        private RendererEntityItemForLine rendererLine;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="d3dDevice">The device.</param>
        /// <param name="renderTarget">The render target.</param>
        /// <param name="commandQueue">The command queue.</param>
        public RendererEntityItem(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
            : base(d3dDevice, renderTarget, commandQueue, alphaRender)
        {
            this.resourceAllocator = new ResourceAllocator(d3dDevice);
            // Only constructed here. Initialize sets it up after this renderer's own state exists.
            this.rendererLine = new RendererEntityItemForLine(d3dDevice, renderTarget, commandQueue, alphaRender);
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.CreateRootSignature();
            this.CreatePipelineState();
            // Slot 0 holds the matrices, 1 the cut planes, and 2 to 4 the three lights. The heap
            // has to exist before the resource helpers that read this field.
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(5);
            this.CreateMatricesResource();
            this.CreateCutPlanesResource();
            this.CreateLightResource();
            // Initialized after this renderer's own resources. The line renderer builds its own
            // root signature, pipeline state and heap.
            this.rendererLine.Initialize();
            // Keeps this instance reachable until the preceding calls that use its native pointers
            // have returned.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This function begins rendering.
        /// </summary>
        public override bool Begin()
        {
            // The line pass starts first. If it fails, nothing of this renderer has started yet,
            // so false is returned with no cleanup.
            if (!this.rendererLine.Begin())
            {
                GC.KeepAlive(this);
                return false;
            }
            if (!base.Begin())
            {
                // Ends the line pass that already began, so a failed Begin leaves neither renderer
                // open.
                this.rendererLine.End();
                GC.KeepAlive(this);
                return false;
            }
            this.resourceAllocator.Reset();
            this.SetRootSignature(this.d3dRootSignature);
            this.SetDescriptorHeaps(this.d3dDescriptorHeap);
            this.SetPipelineState(this.d3dPipelineState);
            this.SetViewport();
            // Begin binds only root slots 0 and 2. Slot 5 is bound only when SetLight picks a
            // light table.
            this.SetRootDescriptorTable(0, this.matricesGpuDescriptorPtr);
            this.SetRootDescriptorTable(2, this.cutPlanesGpuDescriptorPtr);
            return true;
        }

        /// <summary>
        /// This function ends rendering.
        /// </summary>
        public override void End()
        {
            this.resourceAllocator.Close();
            base.End();
            // The line renderer ends after this one, the reverse of Begin, so the passes stay
            // nested.
            this.rendererLine.End();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Execute transfering.
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            // This renderer executes first, so the line renderer's Execute always follows it.
            this.rendererLine.Execute();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This function sets a world matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        public void SetWorld(MATRIX* matrix)
        {
            this.SetGraphicsRoot32BitConstants(1, 16, matrix);
            // The same matrix also goes to the line renderer's slot 1, so items and their lines
            // share one world transform.
            this.rendererLine.SetGraphicsRoot32BitConstants(1, 16, matrix);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// This function sets a light.
        /// </summary>
        /// <param name="index">The index.</param>
        public void SetLight(int index)
        {
            // Index 0 picks the first light table and 1 the second. Every other value, including
            // negatives and anything from 2 up, picks the third; for example, SetLight(7) binds
            // light3GpuDescriptorPtr to root slot 5.
            if (index == 0)
            {
                this.SetRootDescriptorTable(5, this.light1GpuDescriptorPtr);
            }
            else if (index == 1)
            {
                this.SetRootDescriptorTable(5, this.light2GpuDescriptorPtr);
            }
            else
            {
                this.SetRootDescriptorTable(5, this.light3GpuDescriptorPtr);
            }
        }

        /// <summary>
        /// This function sets a material.
        /// </summary>
        /// <param name="material">The material.</param>
        public void SetMaterial(MATERIAL* material)
        {
            this.SetGraphicsRoot32BitConstants(4, 4, material);
        }

        /// <summary>
        /// This function sets a material matrix for line.
        /// </summary>
        /// <param name="material">The material.</param>
        public void SetLineMaterial(MATERIAL* material)
        {
            // Only the line renderer gets this material; SetMaterial updates slot 4 of this
            // renderer alone.
            this.rendererLine.SetGraphicsRoot32BitConstants(4, 4, material);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the same five-slot heap that Initialize creates. Its size has to cover descriptor
        /// index 4, which CreateLightResource uses.
        /// </summary>
        private void CreateDescriptorHeap()
        {
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(5);
        }

        private void CreateMatricesResource()
        {
            ID3D12Resource* d3dMatricesResource = this.CreateResource(128);
            this.matricesResource = d3dMatricesResource;
            this.matricesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 0, d3dMatricesResource);
        }

        private void CreateCutPlanesResource()
        {
            ID3D12Resource* d3dCutPlanesResource = this.CreateResource(96);
            this.cutPlanesResource = d3dCutPlanesResource;
            this.cutPlanesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 1, d3dCutPlanesResource);
        }

        private void CreateLightResource()
        {
            ID3D12Resource* d3dLight3Resource;
            ID3D12Resource* d3dLight2Resource;
            // Each of the three light buffers is created with size 80 and gets its own heap slot
            // (2, 3 and 4), after the matrices and cut planes in slots 0 and 1.
            ID3D12Resource* d3dLight1Resource = this.CreateResource(80);
            this.light1Resource = d3dLight1Resource;
            this.light1GpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 2, d3dLight1Resource);
            d3dLight2Resource = this.CreateResource(80);
            this.light2Resource = d3dLight2Resource;
            this.light2GpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 3, d3dLight2Resource);
            d3dLight3Resource = this.CreateResource(80);
            this.light3Resource = d3dLight3Resource;
            this.light3GpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 4, d3dLight3Resource);
        }
    }
}
