// Stand-in for DOTween (Demigiant): the Ease, LoopType, PathType, PathMode and RotateMode enums.
namespace DG.Tweening
{
    // Every ease is played back as linear; the names only keep the game's calls compiling.
    public enum Ease
    {
        Linear,
        InQuad,
        InOutCubic,
        InQuart,
        InBack, OutBack, InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }
}
