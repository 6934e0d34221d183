/// <summary>
/// Stores the effect quality level and derives a camera culling mask from it.
/// </summary>
public static class GfxSetting
{
    public const int FQL_BASE = 0;//精简版
    public const int FQL_ADVANCED = 1;//高级版

    //0:精简特效版
    //1:完整特效版
    static int _fxQualityLevel = FQL_BASE;
    public static void SetQualityLevel(int lv)
    {
        // Values other than 0 or 1 are ignored, and the previous level is kept.
        if (lv == FQL_BASE || lv == FQL_ADVANCED)
            _fxQualityLevel = lv;
    }
    public static int fxQualityLevel { get { return _fxQualityLevel; } }

    public static int cullingMask //相机可见性矩阵
    {
        get
        {
            if (_fxQualityLevel == FQL_ADVANCED)
                return unchecked((int)0x80000001);
            else
                return 0x00000001;
        }
    }
}
