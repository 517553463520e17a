/*
 * Shows frame time and frames per second in the top-left corner, using a smoothed frame duration
 * so the numbers don't jitter.
 */
using UnityEngine;

public sealed class FPSDisplay : MonoBehaviour {
    float deltaTime = 0.0f;

    void Update() {
        // Each frame moves the average 10% toward the latest unscaled frame time, so timeScale has
        // no effect on it.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI() {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 100;
        style.normal.textColor = new Color(1, 1, 1.5f, 1);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
