// Stand-in for the Annosoft lipsync SDK's plugin calls (global namespace): LipsyncPlugin, LipsyncPluginW32. No analysis device.
using System.IO;

/// <summary>
/// Audio-to-annotation analysis. Without the native analyser a run finishes at once with an
/// annotation that only names the audio file (no mouth movement).
/// </summary>
public static class LipsyncPlugin
{
    public enum LipsyncSmooth { None, Low, Medium, High }

    static string result;

    static LipsyncPlugin() { UnityEngine.EngineLoop.Resetting += () => { result = null; Smoothness = LipsyncSmooth.None; }; }

    public static LipsyncSmooth Smoothness { get; set; }

    public static bool IsLipsyncing() => false;

    /// <summary>Progress text while a run is going on; null when none is.</summary>
    public static string GetProgressString() => IsLipsyncing() ? "Lipsyncing..." : null;

    public static void CancelLipsync() { }

    public static void StartLipsync(string audioFile) { result = MakeAnno(audioFile); }

    /// <summary>The finished run's annotation text, or null if none has run.</summary>
    public static string GetLipsyncAnnoResult() => result;

    internal static string MakeAnno(string source) => "audio \"" + Path.GetFileName(source ?? "") + "\"\n";
}

public static class LipsyncPluginW32
{
    /// <summary>No file dialog here: nothing is chosen, the path is left as it was, and false is returned.</summary>
    public static bool SelectDiskAudioFile(ref string path) => false;
}
