// Stand-in for the Direct3D 9 types (d3d9.h) that the renderer ValleLia.Shading.DirectX9 (part 020)
// names; these machines have no Direct3D, so nothing is drawn. Only the enumerations the renderer
// reads are here, in the global namespace as the renderer names them; the renderer's device
// (020's Device.cs) is itself the stand-in for the Direct3D 9 device.

/// <summary>Surface and buffer formats (the values of d3d9types.h).</summary>
public enum _D3DFORMAT
{
	D3DFMT_UNKNOWN = 0,
	D3DFMT_A8R8G8B8 = 21,
	D3DFMT_X8R8G8B8 = 22,
	D3DFMT_D24S8 = 75,
	D3DFMT_D24X8 = 77,
	D3DFMT_D16 = 80,
	D3DFMT_INDEX16 = 101,
}

/// <summary>Multisample (anti-aliasing) levels.</summary>
public enum _D3DMULTISAMPLE_TYPE
{
	D3DMULTISAMPLE_NONE = 0,
	D3DMULTISAMPLE_NONMASKABLE = 1,
	D3DMULTISAMPLE_2_SAMPLES = 2,
	D3DMULTISAMPLE_4_SAMPLES = 4,
	D3DMULTISAMPLE_8_SAMPLES = 8,
}
