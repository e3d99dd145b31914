/*
 * Sets up and runs a Direct3D 12 draw pass for textured entity items. Initialize builds the root
 * signature and pipeline state, then a descriptor heap sized for MaxTextureCount descriptors plus
 * two, with the matrices and cut-planes descriptors in slots 0 and 1. Begin resets the allocator,
 * binds the pass state and zeroes the per-pass texture counter. End closes the allocator before
 * the base finishes. SetWorld and SetMaterial write root slots 1 and 4.
 */
namespace ValleLia.Shading.DirectX12
{
    /// <summary>
    /// This class is a class for DXRenderer entity texture item.
    /// </summary>
    public unsafe partial class RendererEntityTextureItem : Renderer
    {
        private ID3D12RootSignature* d3dRootSignature = null;
        private ID3D12PipelineState* d3dPipelineState = null;
        private ID3D12DescriptorHeap* d3dDescriptorHeap = null;

        private ID3D12Resource* matricesResource = null;
        private ulong matricesGpuDescriptorPtr = 0;

        private ID3D12Resource* cutPlanesResource = null;
        private ulong cutPlanesGpuDescriptorPtr = 0;

        /// <summary>
        /// Per-pass counter, set back to 0 by every Begin that succeeds.
        /// </summary>
        private int textureCount = 0;

        private ResourceAllocator resourceAllocator;

        /// <summary>
        /// Heap capacity beyond the two fixed slots. With 100000 here, the heap holds 100002
        /// descriptors, and indices 0 and 1 go to matrices and cut planes.
        /// </summary>
        private const int MaxTextureCount = 100000;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="d3dDevice">The device.</param>
        /// <param name="renderTarget">The render target.</param>
        /// <param name="commandQueue">The command queue.</param>
        public RendererEntityTextureItem(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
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
            // Created before the resource helpers, which read this field. They fill only indices 0
            // and 1, which leaves index 2 through 100001 free.
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(MaxTextureCount + 2);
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
            // Only reached once the base pass has started; a failed base Begin returns before the
            // allocator or the counter changes.
            this.resourceAllocator.Reset();
            // The signature and heap are bound ahead of the descriptor tables, since Direct3D 12
            // resolves the table handles against the bound heap.
            this.SetRootSignature(this.d3dRootSignature);
            this.SetDescriptorHeaps(this.d3dDescriptorHeap);
            this.SetPipelineState(this.d3dPipelineState);
            this.SetViewport();
            this.SetRootDescriptorTable(0, this.matricesGpuDescriptorPtr);
            this.SetRootDescriptorTable(2, this.cutPlanesGpuDescriptorPtr);
            // Restarted here so each pass counts from 0 whatever the previous pass reached.
            this.textureCount = 0;
            return true;
        }

        /// <summary>
        /// This function ends rendering.
        /// </summary>
        public override void End()
        {
            // Closed before base.End, the reverse of Begin.
            this.resourceAllocator.Close();
            base.End();
        }

        /// <summary>
        /// This function sets a world matrix.
        /// </summary>
        /// <param name="matrix">The world matrix.</param>
        public void SetWorld(MATRIX* matrix)
        {
            // Root slot 1 with a count of 16, read from matrix.
            this.SetGraphicsRoot32BitConstants(1, 16, matrix);
        }

        /// <summary>
        /// This function sets a material.
        /// </summary>
        /// <param name="material">The material.</param>
        public void SetMaterial(MATERIAL* material)
        {
            // Root slot 4 with a count of 4, read from material.
            this.SetGraphicsRoot32BitConstants(4, 4, material);
        }

        private void CreateDescriptorHeap()
        {
            // Must produce the same MaxTextureCount + 2 slots as Initialize, so that index 1 and
            // the free range above it stay valid.
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(MaxTextureCount + 2);
        }

        private void CreateMatricesResource()
        {
            ID3D12Resource* d3dMatricesResource = this.CreateResource(128);
            this.matricesResource = d3dMatricesResource;
            // Heap index 0; Begin binds the returned handle to root slot 0.
            this.matricesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 0, d3dMatricesResource);
        }

        private void CreateCutPlanesResource()
        {
            ID3D12Resource* d3dCutPlanesResource = this.CreateResource(96);
            this.cutPlanesResource = d3dCutPlanesResource;
            // Heap index 1; Begin binds the returned handle to root slot 2.
            this.cutPlanesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 1, d3dCutPlanesResource);
        }
    }
}
