namespace ValleLia.Shading.DirectX12
{
    /// <summary>
    /// This class is a class for DXRenderer entity item for line.
    /// </summary>
    public unsafe partial class RendererEntityItemForLine : Renderer
    {
        /// <summary>
        /// Line pass owned by RendererEntityItem, which sets its world matrix and line material and
        /// begins, ends and executes it together with the main pass.
        /// </summary>
        private ID3D12RootSignature* d3dRootSignature = null;
        private ID3D12PipelineState* d3dPipelineState = null;
        private ID3D12DescriptorHeap* d3dDescriptorHeap = null;

        private ID3D12Resource* matricesResource = null;
        private ulong matricesGpuDescriptorPtr = 0;

        private ID3D12Resource* cutPlanesResource = null;
        private ulong cutPlanesGpuDescriptorPtr = 0;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="d3dDevice">The device.</param>
        /// <param name="renderTarget">The render target.</param>
        /// <param name="commandQueue">The command queue.</param>
        public RendererEntityItemForLine(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue, bool alphaRender)
            : base(d3dDevice, renderTarget, commandQueue, alphaRender)
        {
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            this.CreateRootSignature();
            this.CreatePipelineState();
            // Two slots: 0 for matrices and 1 for cut planes. They must match the indices passed
            // to CreateGpuDescriptorPtr below.
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(2);
            // Both resources need the heap, so the heap must be created before these calls.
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
            this.SetRootSignature(this.d3dRootSignature);
            this.SetDescriptorHeaps(this.d3dDescriptorHeap);
            this.SetPipelineState(this.d3dPipelineState);
            this.SetViewport();
            // Root parameter indices follow the root signature: 0 matrices table, 1 world
            // constants, 2 cut planes table, 4 material constants.
            this.SetRootDescriptorTable(0, this.matricesGpuDescriptorPtr);
            this.SetRootDescriptorTable(2, this.cutPlanesGpuDescriptorPtr);
            return true;
        }

        /// <summary>
        /// This function ends rendering.
        /// </summary>
        public override void End()
        {
            base.End();
        }

        /// <summary>
        /// This function sets a world matrix.
        /// </summary>
        /// <param name="matrix">The matrix.</param>
        public void SetWorld(MATRIX* matrix)
        {
            // A 4x4 float matrix is 16 32-bit values.
            this.SetGraphicsRoot32BitConstants(1, 16, matrix);
        }

        /// <summary>
        /// This function sets a material.
        /// </summary>
        /// <param name="material">The material.</param>
        public void SetMaterial(MATERIAL* material)
        {
            // Four 32-bit values, so a MATERIAL is expected to take 16 bytes.
            this.SetGraphicsRoot32BitConstants(4, 4, material);
        }

        /// <summary>
        /// This function draws lines.
        /// </summary>
        /// <param name="vertexBufferView">The vertex buffer.</param>
        /// <param name="indexBufferView">The index buffer.</param>
        /// <param name="indexCount">The index count.</param>
        public void Draw(D3D12_VERTEX_BUFFER_VIEW* vertexBufferView, D3D12_INDEX_BUFFER_VIEW* indexBufferView, int indexCount)
        {
            this.DrawLine(vertexBufferView, indexBufferView, indexCount);
        }

        private void CreateDescriptorHeap()
        {
            this.d3dDescriptorHeap = this.CreateDescriptorHeap(2);
        }

        private void CreateMatricesResource()
        {
            // 128 bytes holds two 4x4 float matrices (2 × 64).
            ID3D12Resource* d3dMatricesResource = this.CreateResource(128);
            this.matricesResource = d3dMatricesResource;
            this.matricesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 0, d3dMatricesResource);
        }

        private void CreateCutPlanesResource()
        {
            // 96 bytes holds six cut planes of four floats each (6 × 16).
            ID3D12Resource* d3dCutPlanesResource = this.CreateResource(96);
            this.cutPlanesResource = d3dCutPlanesResource;
            this.cutPlanesGpuDescriptorPtr = this.CreateGpuDescriptorPtr(this.d3dDescriptorHeap, 1, d3dCutPlanesResource);
        }
    }
}
