/*
 * Implements the Direct3D 9 entry point: it reports depth, stencil and multisampling settings read
 * from shared globals in Module1, and builds Device objects for a ShadingPanel.
 */
using System.Runtime.InteropServices;

namespace ValleLia.Shading.DirectX9
{
  public partial class Direct3D : DirectX.IDirect3D
  {
    #region Proprietes

    public virtual bool EnabledPerforatedEntity
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // True only when the shared depth-stencil format is D24S8, which includes an 8-bit stencil
        // part.
        return global::Module1.g_AutoDepthStencilFormat == global::_D3DFORMAT.D3DFMT_D24S8;
      }
    }
    /// <summary>
    /// Returns if the device is a DirectX 12 device
    /// </summary>
    public virtual bool IsDirectX12
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // This implementation always reports false.
        return false;
      }
    }

    /// <summary>
    /// These static getters read the Module1 globals on each call, so they return the current
    /// values.
    /// </summary>
    public static global::_D3DFORMAT AutoDepthStencilFormat
    {
      get
      {
        return global::Module1.g_AutoDepthStencilFormat;
      }
    }

    public static global::_D3DMULTISAMPLE_TYPE MultiSampleType
    {
      get
      {
        return global::Module1.g_MultiSampleType;
      }
    }

    public static uint MultiSampleQuality
    {
      get
      {
        return global::Module1.g_MultiSampleQuality;
      }
    }
    #endregion Proprietes

    #region Methodes

    public virtual DirectX.IDevice CreateDevise(ShadingPanel shadingPanel)
    {
      Device device;

      device = new Device();

      // A device whose Initialize fails is dropped and null is returned, so callers must check for
      // null.
      if (device.Initialize(shadingPanel) is true)
      {
        return device;
      }

      return null;
    }
    public virtual DirectX.IDevice CreateEmptyDevise(ShadingPanel shadingPanel)
    {
      // Initialize is not called here, so the device is returned unconfigured.
      return new Device();
    }
    #endregion Methodes
  }
}
