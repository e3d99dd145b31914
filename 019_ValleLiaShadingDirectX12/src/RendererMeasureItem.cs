/*
 * Sets up a renderer with two pipeline states, a two-slot heap holding the matrices and light
 * descriptors, and a resource allocator paired between Begin and End. SetView only stores
 * elevation, direction and position. GetMeasureMatrix uses those stored values to orient the
 * segment between two points relative to the view, so the view must be set first.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererMeasureItem : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dPipelineState;
        private ID3D12PipelineState* d3dFacePipelineState;

        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* matricesResource;
        private ulong matricesGpuDescriptorPtr;
        private ID3D12Resource* lightResource;
        private ulong lightGpuDescriptorPtr;

        private ResourceAllocator resourceAllocator;

        private float elevation;
        private float direction;
        private PointF position;

        public RendererMeasureItem(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, false)
        {
            resourceAllocator = new ResourceAllocator(d3dDevice);
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();
            CreateFacePipelineState();

            // Slots 0 and 1 are filled by CreateMatricesResource and CreateLightResource, so the
            // heap must exist before both calls.
            d3dDescriptorHeap = CreateDescriptorHeap(2);

            CreateMatricesResource();
            CreateLightResource();
        }

        public override bool Begin()
        {
            if (!base.Begin())
                return false;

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

        /// <summary>
        /// Builds axisX as the normalized direction from s to e, and axisZ as the normalized vector
        /// from the stored position to the point Line.Project returns for s, e and that position.
        /// The up vector (0, 1, 0) is passed through RotateX with elevation and RotateZ with
        /// -direction. If Valvavan of cross(axisZ, axisX) and that vector exceeds zero, axisX is
        /// flipped. The matrix then comes from Matrix.FromPlane with axisZ and axisX.
        /// </summary>
        private Matrix GetMeasureMatrix(PointF s, PointF e)
        {
            // The Point copies of position and e exist only for Line.Project; the subtraction
            // below uses the PointF position again.
            Point viewPosition = position;
            Point p2 = e;

            PointF viewDirection = (PointF)Line.Project(s, p2, viewPosition) - position;

            PointF axisX = e - s;

            axisX.Normalize();

            PointF axisZ = viewDirection;
            axisZ.Normalize();

            PointF viewUpVector = new PointF(0.0f, 1.0f, 0.0f);
            viewUpVector.RotateX(elevation);
            viewUpVector.RotateZ(-direction);

            if (PointF.Valvavan(PointF.Cross(axisZ, axisX), viewUpVector) > 0.0f)
                axisX.Reverse();

            Point u = axisX;
            Matrix matrix = Matrix.FromPlane(axisZ, u);
            System.GC.KeepAlive(this);

            return matrix;
        }
    }
}
