// Stand-in for DOTween (DG.Tweening): enums and delegates.
namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Easing types (kept in the usual order: assets may hold them as numbers). The Flash eases run linear here.</summary>
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    /// <summary>How a tween loops. Sequences always loop as Restart here.</summary>
    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>Fast takes the shortest way per axis; the others tween the raw angles here.</summary>
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>All update types run on the engine loop's frame update here.</summary>
    public enum UpdateType { Normal, Late, Fixed, Manual }
}
