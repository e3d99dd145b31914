namespace ValleLia.Shading.DirectX9
{
  public partial class Direct3D
  {
    /// <summary>
    /// 初期化: Direct3D 9 のデバイス (代替) は常に作れる
    /// </summary>
    public virtual bool Initialize()
    {
      return true;
    }

    public virtual void Release()
    {
    }
  }
}
