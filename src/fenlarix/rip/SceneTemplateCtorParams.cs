using UnityEngine.SceneManagement;

namespace fenlarix.rip
{
    /// <summary>
    /// What a scene template builder is given: the new scene, its template type, name and path.
    /// </summary>
    public struct SceneTemplateCtorParams
    {
        public Scene scene;
        public SceneTemplateType templateType;
        public string sceneName;
        public string scenePath;
    }
}
