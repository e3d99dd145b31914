/*
 * Pairs a GDI+ drawing surface with a GPU texture of the same size: a bitmap, a graphics context
 * and a bold pixel-sized font sit beside a B8G8R8A8_UNORM texture. Both dimensions come from the
 * 256-unit bitmapSize converted with DpiHelper.ToDevice, so the bitmap and the texture always
 * agree in size. Initialize creates the pipeline, a one-slot heap, a six-vertex buffer and the
 * texture, and then the GDI+ objects, which ReleaseGraphics disposes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Math;

namespace ValleLia.Shading.DirectX12
{
	public unsafe partial class RendererInformation : Renderer
	{
        private ID3D12RootSignature* d3dRootSignature;

        private ID3D12PipelineState* d3dPipelineState;

        private ID3D12DescriptorHeap* d3dDescriptorHeap;

        private ID3D12Resource* verticesResource;
        private ID3D12Resource* textureResource;
        private ulong textureGpuDescriptorPtr;

        private System.Drawing.Bitmap bitmap;
        private System.Drawing.Graphics graphics;
        private System.Drawing.Font font;

        private const int bitmapSize = 256;
        private const int fontSize = 12;

        public RendererInformation(ID3D12Device* d3dDevice, RenderTarget renderTarget, CommandQueue commandQueue)
            : base(d3dDevice, renderTarget, commandQueue, true)
        {
        }

        /// <summary>
        /// Like FontSize and OffsetSize, this converts its logical constant with DpiHelper.ToDevice
        /// on every read instead of caching the result.
        /// </summary>
        public int BitmapSize
        {
            get
            {
                int size = DpiHelper.ToDevice(bitmapSize);
                GC.KeepAlive(this);

                return size;
            }
        }

        public int FontSize
        {
            get
            {
                int size = DpiHelper.ToDevice(fontSize);
                GC.KeepAlive(this);

                return size;
            }
        }

        public int OffsetSize
        {
            get
            {
                int size = DpiHelper.ToDevice(1);
                GC.KeepAlive(this);

                return size;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            CreateRootSignature();
            CreatePipelineState();

            d3dDescriptorHeap = CreateDescriptorHeap(1);

            CreateVerticesResource();
            CreateTextureResource();

            CreateGraphics();
        }

        private void CreateDescriptorHeap()
        {
            d3dDescriptorHeap = CreateDescriptorHeap(1);
        }

        private void CreateVerticesResource()
        {
            verticesResource = CreateResource((ulong)sizeof(POSITION_TEXTURE) * 6U);
        }

        private void CreateTextureResource()
        {
            // B8G8R8A8_UNORM keeps bytes in the same B, G, R, A order that a Format32bppArgb
            // bitmap uses in memory.
            DXGI_FORMAT format = DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM;

            int width = DpiHelper.ToDevice(bitmapSize);
            GC.KeepAlive(this);

            int height = DpiHelper.ToDevice(bitmapSize);
            GC.KeepAlive(this);

            // Width and height come from the same conversion that CreateGraphics uses, which keeps
            // the texture and the bitmap the same size.
            ID3D12Resource* resource = textureResource = CreateTextureResource((uint)height, (uint)width, format);

            textureGpuDescriptorPtr = CreateGpuDescriptorPtr(d3dDescriptorHeap, 0, resource);
        }

        private void CreateGraphics()
        {
            int width = DpiHelper.ToDevice(bitmapSize);
            GC.KeepAlive(this);

            int height = DpiHelper.ToDevice(bitmapSize);
            GC.KeepAlive(this);

            System.Drawing.Bitmap bitmap = this.bitmap = new System.Drawing.Bitmap(height, width, PixelFormat.Format32bppArgb);
            System.Drawing.Graphics graphics = this.graphics = System.Drawing.Graphics.FromImage(bitmap);

            int capacity = DpiHelper.ToDevice(fontSize);
            GC.KeepAlive(this);

            // GraphicsUnit.Pixel makes the em size count device pixels, matching the converted
            // fontSize and the bitmap's pixel grid.
            font = new System.Drawing.Font("ＭＳ ゴシック", capacity, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Disposes whichever of bitmap, graphics and font exist and skips null fields, so it also
        /// copes with a CreateGraphics that stopped partway.
        /// </summary>
        private void ReleaseGraphics()
        {
            System.Drawing.Bitmap bitmap;
            System.Drawing.Graphics graphics;
            System.Drawing.Font font;

            if ((bitmap = this.bitmap) != null)
                bitmap.Dispose();

            if ((graphics = this.graphics) != null)
                graphics.Dispose();

            if ((font = this.font) != null)
                font.Dispose();

            GC.KeepAlive(this);
        }
    }
}
