// Stand-in for Direct3D 12 and DXGI (d3d12.dll, dxgi.dll), which these machines lack. It DRAWS
// NOTHING: its objects live in process memory, a resource keeps its bytes (made on first use) so
// that mapping, clearing and copying work, and draw calls are dropped. Only the members that the
// renderer ValleLia.Shading.DirectX12 (part 019) calls are here; the types stand in the global
// namespace, as the renderer names them.
using System;
using System.Runtime.InteropServices;

public enum D3D12_RESOURCE_STATES
{
	D3D12_RESOURCE_STATE_COMMON = 0,
	D3D12_RESOURCE_STATE_PRESENT = 0,
	D3D12_RESOURCE_STATE_RENDER_TARGET = 0x4,
	D3D12_RESOURCE_STATE_DEPTH_WRITE = 0x10,
	D3D12_RESOURCE_STATE_COPY_DEST = 0x400,
	D3D12_RESOURCE_STATE_COPY_SOURCE = 0x800,
	D3D12_RESOURCE_STATE_RESOLVE_DEST = 0x1000,
	D3D12_RESOURCE_STATE_RESOLVE_SOURCE = 0x2000,
	D3D12_RESOURCE_STATE_GENERIC_READ = 0xAC3,
}

public enum DXGI_FORMAT
{
	DXGI_FORMAT_UNKNOWN = 0,
	DXGI_FORMAT_R8G8B8A8_UNORM = 28,
	DXGI_FORMAT_D24_UNORM_S8_UINT = 45,
	DXGI_FORMAT_R16_UINT = 57,
	DXGI_FORMAT_B8G8R8A8_UNORM = 87,
}

public struct D3D12_VERTEX_BUFFER_VIEW
{
	public ulong BufferLocation;
	public uint SizeInBytes;
	public uint StrideInBytes;
}

public struct D3D12_INDEX_BUFFER_VIEW
{
	public ulong BufferLocation;
	public uint SizeInBytes;
	public DXGI_FORMAT Format;
}

/// <summary>A window handle points here; it is used only as a pointer type.</summary>
public struct HWND__
{
}

/// <summary>The entry points: the device and the swap chain.</summary>
public static unsafe class D3D12
{
	/// <summary>What the adapter calls itself.</summary>
	public const string AdapterDescription = "Direct3D 12 stand-in (draws nothing)";

	internal static T* New<T>() where T : unmanaged
	{
		T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
		*p = default(T);
		return p;
	}

	internal static uint Free(void* p)
	{
		if (p != null)
			Marshal.FreeHGlobal((IntPtr)p);
		return 0;
	}

	public static ID3D12Device* CreateDevice()
	{
		return New<ID3D12Device>();
	}

	/// <summary>A swap chain of one back buffer of the given size (BGRA; empty for a size of 0).</summary>
	public static IDXGISwapChain4* CreateSwapChain(HWND__* hwnd, int width, int height, ID3D12CommandQueue* queue)
	{
		if (hwnd == null || queue == null)
			return null;
		IDXGISwapChain4* swapChain = New<IDXGISwapChain4>();
		swapChain->ResizeBuffers(width, height);
		return swapChain;
	}
}

public unsafe struct ID3D12Device
{
	public ID3D12CommandQueue* CreateCommandQueue() { return D3D12.New<ID3D12CommandQueue>(); }
	public ID3D12CommandAllocator* CreateCommandAllocator() { return D3D12.New<ID3D12CommandAllocator>(); }
	public ID3D12GraphicsCommandList5* CreateCommandList(ID3D12CommandAllocator* allocator)
	{
		return allocator == null ? null : D3D12.New<ID3D12GraphicsCommandList5>();
	}
	public ID3D12Fence* CreateFence() { return D3D12.New<ID3D12Fence>(); }
	public ID3D12RootSignature* CreateRootSignature(int parameterCount)
	{
		ID3D12RootSignature* p = D3D12.New<ID3D12RootSignature>();
		p->ParameterCount = parameterCount;
		return p;
	}
	public ID3D12PipelineState* CreateGraphicsPipelineState(ID3D12RootSignature* rootSignature)
	{
		return rootSignature == null ? null : D3D12.New<ID3D12PipelineState>();
	}
	public ID3D12DescriptorHeap* CreateDescriptorHeap(int count)
	{
		ID3D12DescriptorHeap* p = D3D12.New<ID3D12DescriptorHeap>();
		p->Count = count;
		return p;
	}
	/// <summary>A buffer (height 0, format unknown: width bytes) or a 2D texture of 4 bytes a texel.</summary>
	public ID3D12Resource* CreateCommittedResource(ulong width, uint height, DXGI_FORMAT format, D3D12_RESOURCE_STATES state)
	{
		ID3D12Resource* p = D3D12.New<ID3D12Resource>();
		p->Width = width;
		p->Height = height;
		p->Format = format;
		p->State = state;
		return p;
	}
	public uint GetDescriptorHandleIncrementSize() { return 32; }
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12Device* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12Resource
{
	public ulong Width;
	public uint Height;
	public DXGI_FORMAT Format;
	public D3D12_RESOURCE_STATES State;
	private byte* data;

	/// <summary>Bytes the resource holds.</summary>
	public ulong Size { get { return Height == 0 ? Width : Width * Height * 4; } }

	public void* Map()
	{
		if (data == null)
		{
			data = (byte*)Marshal.AllocHGlobal((IntPtr)(long)Size);
			for (ulong i = 0; i < Size; i++)
				data[i] = 0;
		}
		return data;
	}
	public void Unmap() { }
	public ulong GetGPUVirtualAddress() { return (ulong)Map(); }
	public uint Release()
	{
		D3D12.Free(data);
		return Free();
	}
	private uint Free() { fixed (ID3D12Resource* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12DescriptorHeap
{
	public int Count;
	public ulong GetGPUDescriptorHandleForHeapStart() { fixed (ID3D12DescriptorHeap* p = &this) return (ulong)p; }
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12DescriptorHeap* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12RootSignature
{
	public int ParameterCount;
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12RootSignature* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12PipelineState
{
	private int unused;
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12PipelineState* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12Fence
{
	private ulong value;
	public ulong GetCompletedValue() { return value; }
	internal void Signal(ulong value) { this.value = value; }
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12Fence* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12CommandAllocator
{
	private int unused;
	public void Reset() { }
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12CommandAllocator* p = &this) return D3D12.Free(p); }
}

/// <summary>
/// The queue runs a list at once: the list's copies and clears were made when they were recorded,
/// and its draws are dropped, so signalling completes the fence straight away.
/// </summary>
public unsafe struct ID3D12CommandQueue
{
	public ulong ExecutedLists;
	public void ExecuteCommandLists(ID3D12GraphicsCommandList5* list)
	{
		if (list != null && list->Closed)
			ExecutedLists++;
	}
	public void Signal(ID3D12Fence* fence, ulong value) { fence->Signal(value); }
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12CommandQueue* p = &this) return D3D12.Free(p); }
}

public unsafe struct ID3D12GraphicsCommandList5
{
	public bool Closed;
	public int DroppedDraws;

	public void Reset(ID3D12CommandAllocator* allocator) { Closed = false; }
	public void Close() { Closed = true; }
	public void ResourceBarrier(ID3D12Resource* resource, D3D12_RESOURCE_STATES after) { resource->State = after; }
	/// <summary>Fills a BGRA target with the colour (r, g, b, a from 0 to 1).</summary>
	public void ClearRenderTargetView(ID3D12Resource* target, float* color)
	{
		uint bgra = (uint)(Math.Min(1f, Math.Max(0f, color[3])) * 255) << 24 | (uint)(Math.Min(1f, Math.Max(0f, color[0])) * 255) << 16
			| (uint)(Math.Min(1f, Math.Max(0f, color[1])) * 255) << 8 | (uint)(Math.Min(1f, Math.Max(0f, color[2])) * 255);
		uint* p = (uint*)target->Map();
		for (ulong i = 0; i < target->Size / 4; i++)
			p[i] = bgra;
	}
	public void ClearDepthStencilView(ID3D12Resource* depthStencil) { }
	public void CopyResource(ID3D12Resource* destination, ID3D12Resource* source)
	{
		ulong size = Math.Min(destination->Size, source->Size);
		Buffer.MemoryCopy(source->Map(), destination->Map(), (long)destination->Size, (long)size);
	}
	public void SetGraphicsRootSignature(ID3D12RootSignature* rootSignature) { }
	public void SetDescriptorHeaps(ID3D12DescriptorHeap* heap) { }
	public void SetPipelineState(ID3D12PipelineState* pipelineState) { }
	public void RSSetViewport(float width, float height, float minDepth, float maxDepth) { }
	public void SetGraphicsRootDescriptorTable(int index, ulong gpuDescriptor) { }
	public void SetGraphicsRoot32BitConstants(int index, int count, void* data) { }
	public void IASetVertexBuffers(D3D12_VERTEX_BUFFER_VIEW* view) { }
	public void IASetIndexBuffer(D3D12_INDEX_BUFFER_VIEW* view) { }
	/// <summary>Draws nothing.</summary>
	public void DrawIndexedInstanced(int indexCount) { DroppedDraws++; }
	/// <summary>Draws nothing.</summary>
	public void DrawInstanced(int vertexCount) { DroppedDraws++; }
	public uint Release() { return Free(); }
	private uint Free() { fixed (ID3D12GraphicsCommandList5* p = &this) return D3D12.Free(p); }
}

public unsafe struct IDXGISwapChain4
{
	private ID3D12Resource* buffer;
	public int Width;
	public int Height;

	public ID3D12Resource* GetBuffer() { return buffer; }
	public void ResizeBuffers(int width, int height)
	{
		if (buffer != null)
			buffer->Release();
		Width = width;
		Height = height;
		buffer = D3D12.New<ID3D12Resource>();
		buffer->Width = (ulong)System.Math.Max(0, width);
		buffer->Height = (uint)System.Math.Max(0, height);
		buffer->Format = DXGI_FORMAT.DXGI_FORMAT_B8G8R8A8_UNORM;
	}
	/// <summary>Shows nothing: there is no screen behind the stand-in.</summary>
	public int Present() { return 0; }
	public uint Release()
	{
		if (buffer != null)
			buffer->Release();
		return Free();
	}
	private uint Free() { fixed (IDXGISwapChain4* p = &this) return D3D12.Free(p); }
}
