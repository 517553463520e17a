// Stand-in for UnityEngine's Cloth (Unity engine): the on/off switch only; no cloth is simulated.
namespace UnityEngine
{
    public sealed class Cloth : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public void ClearTransformMotion() { }
    }
}
