/*
 * Debug panel whose text is only the audio section header.
 */
namespace fenlarix.rip
{
    public sealed class AudioDebugControl : DebugControl
    {
        protected override void UpdateDebugInfo()
        {
            debugText = "// Audio\n";
        }
    }
}
