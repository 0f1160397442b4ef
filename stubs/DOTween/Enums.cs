// Stand-in for DOTween: the enums that configure a tween (ease curves, loop kinds, update loops, rotation modes).
namespace DG.Tweening
{
    /// <summary>Ease curves; Unset is the default (OutQuad). In, Out and InOut of each family follow Penner's equations.</summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InBack, OutBack, InOutBack
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Which frame phase moves the tween: Update, LateUpdate or FixedUpdate.</summary>
    public enum UpdateType { Normal, Late, Fixed }

    /// <summary>Fast: shortest way to the end angles; FastBeyond360: the whole way; the AxisAdd modes add the angles to the start rotation.</summary>
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
}
