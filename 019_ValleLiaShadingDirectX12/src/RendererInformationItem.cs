/*
 * Sets up a renderer with two pipeline states, a two-slot heap for the matrices and light buffers,
 * and a resource allocator that is reset at each successful Begin and closed at End. SetView
 * stores the view elevation, direction and position. GetMeasureMatrix reads those values to orient
 * a segment, so SetView has to run before that matrix is built.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererInformationItem : Renderer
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

        public RendererInformationItem(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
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

            // Slot 0 receives the matrices descriptor and slot 1 the light descriptor, so the heap
            // is created before those resources.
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
        /// Orients the segment from s to e: axisX runs along the segment, and axisZ runs from the
        /// stored position toward the point Line.Project returns for s, e and that position. The up
        /// vector (0, 1, 0) goes through RotateX with elevation and RotateZ with -direction. When
        /// Valvavan of the cross of axisZ and axisX with that vector is positive, axisX is
        /// reversed. Matrix.FromPlane then combines axisZ and axisX.
        /// </summary>
        private Matrix GetMeasureMatrix(PointF s, PointF e)
        {
            // position and e are converted to Point for Line.Project, and its result is converted
            // back to PointF before position is subtracted.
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
