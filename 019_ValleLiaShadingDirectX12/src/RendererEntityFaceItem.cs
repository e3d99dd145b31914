/*
 * Sets up and runs a Direct3D 12 draw pass for entity faces. Initialize builds the root signature,
 * pipeline state and a two-slot descriptor heap, then places the matrices and cut-planes
 * descriptors in slots 0 and 1. Each Begin resets the allocator and binds all of that state again,
 * and End closes the allocator before the base ends the pass. SetWorld and SetMaterial write root
 * slots 1 and 4.
 */
namespace ValleLia.Shading.DirectX12
{
    /// <summary>
    /// This class is a class for DXRenderer entity face item.
    /// </summary>
    public unsafe partial class RendererEntityFaceItem : Renderer
    {
        private ID3D12RootSignature* d3dRootSignature = null;
        private ID3D12PipelineState* d3dPipelineState = null;
        private ID3D12DescriptorHeap* d3dDescriptorHeap = null;

        private ID3D12Resource* matricesResource = null;
        /// <summary>
        /// Stays 0 until Initialize has run; each Begin binds this handle to root slot 0.
        /// </summary>
        private ulong matricesGpuDescriptorPtr = 0;

        private ID3D12Resource* cutPlanesResource = null;
        /// <summary>
        /// Handle for descriptor slot 1 of the heap, bound to root slot 2 by each Begin.
        /// </summary>
        private ulong cutPlanesGpuDescriptorPtr = 0;

        /// <summary>
        /// Reset in Begin and closed in End, so its use is confined to one Begin/End pair.
        /// </summary>
        private ResourceAllocator resourceAllocator;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="d3dDevice">The device.</param>
        /// <param name="renderTarget">The render target.</param>
        /// <param name="commandQueue">The command queue.</param>
        public RendererEntityFaceItem(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
            : base(d3dDevice, renderTarget, commandQueue, alphaRender)
        {
            this.resourceAllocator = new ResourceAllocator(d3dDevice);
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.CreateRootSignature();
            this.CreatePipelineState();
            // The heap has to exist before the two resource helpers below, because they read this
            // field to place their descriptors. Its size of 2 covers the highest index they use,
            // which is 1.
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(2);
            this.CreateMatricesResource();
            this.CreateCutPlanesResource();
        }

        /// <summary>
        /// This function begins rendering.
        /// </summary>
        public override bool Begin()
        {
            if (!base.Begin())
            {
                return false;
            }
            // Reached only after the base pass has started, so a failed base Begin returns before
            // the allocator is touched.
            this.resourceAllocator.Reset();
            // The root signature and descriptor heap are set before the descriptor tables.
            // Direct3D 12 resolves table handles against the bound heap, and changing the root
            // signature afterwards would discard the table bindings.
            this.SetRootSignature(this.d3dRootSignature);
            this.SetDescriptorHeaps(this.d3dDescriptorHeap);
            this.SetPipelineState(this.d3dPipelineState);
            this.SetViewport();
            this.SetRootDescriptorTable(0, this.matricesGpuDescriptorPtr);
            this.SetRootDescriptorTable(2, this.cutPlanesGpuDescriptorPtr);
            return true;
        }

        /// <summary>
        /// This function ends rendering.
        /// </summary>
        public override void End()
        {
            // Closed before base.End, which reverses the order used in Begin.
            this.resourceAllocator.Close();
            base.End();
        }

        /// <summary>
        /// This function sets a world matrix.
        /// </summary>
        /// <param name="mat">The matrix.</param>
        public void SetWorld(MATRIX* mat)
        {
            // Passes root slot 1 with a count of 16, read from mat.
            this.SetGraphicsRoot32BitConstants(1, 16, mat);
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
        /// Builds the same two-slot heap as Initialize. Its size has to stay in step with the
        /// descriptor indices used by the resource helpers.
        /// </summary>
        private void CreateDescriptorHeap()
        {
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(2);
        }

        private void CreateMatricesResource()
        {
            ID3D12Resource* d3dMatricesResource = this.CreateResource(128);
            this.matricesResource = d3dMatricesResource;
            // Index 0 puts this descriptor in the first heap slot, and Begin binds the returned
            // handle to root slot 0.
            this.matricesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 0, d3dMatricesResource);
        }

        private void CreateCutPlanesResource()
        {
            ID3D12Resource* d3dCutPlanesResource = this.CreateResource(96);
            this.cutPlanesResource = d3dCutPlanesResource;
            this.cutPlanesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 1, d3dCutPlanesResource);
        }
    }
}
