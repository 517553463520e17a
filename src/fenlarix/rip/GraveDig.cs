/*
 * Runs a scratch-off minigame in which the player rubs away layers of a plate with the mouse to
 * reveal a name. An interaction trigger that matches startOn calls InitExcavation. That resets the
 * plate render texture, clears the layer textures and records the plate's starting alpha. While
 * the game runs, Update checks the mouse at a throttled rate. Each dig stamps a random brush at
 * the hit UV into every layer and into the plate texture, then reads the plate's alpha back to see
 * how much has been uncovered. That fraction reveals random letters of plateName in the HUD
 * subtitles. Once it passes percentageOfPlateToUncover, the dig objects are hidden and the ended
 * event fires.
 */
using System.Linq;
using UnityEngine;

namespace fenlarix.rip
{
    /// <summary>
    /// Holds one set of brush textures per layer; Dig pairs brushCollections[i] with
    /// renderTextures[i].
    /// </summary>
    [System.Serializable]
    public class BrushCollection
    {
        public Texture2D[] brushes;

        public int NumBrushes
        {
            get { return brushes != null ? brushes.Length : 0; }
        }

        /// <summary>
        /// A high index is clamped to the last brush, while a negative index or an empty set gives
        /// null. With 3 brushes, index 5 returns brushes[2].
        /// </summary>
        public Texture2D Brush(int index)
        {
            if (index < 0)
                return null;
            if (brushes == null)
                return null;
            if (brushes.Length == 0)
                return null;
            if (index >= brushes.Length)
                return brushes[brushes.Length - 1];
            return brushes[index]; 
        }
    }

    public class GraveDig : MonoBehaviour, IInteraction
    {
        InteractionTrigger IInteraction.TriggerType { get { return startOn; } }
        bool IInteraction.BlockingMovement { get { return false; } }
        Interaction IInteraction.Wrapper { get { return wrapper; } set { wrapper = value; } }
        bool IInteraction.Active { get { return true; } }
        bool IInteraction.Running { get { return isRunning; } }

        bool IInteraction.OnUISelect() { return TryStart(InteractionTrigger.StartOnUI); }

        bool IInteraction.OnAutoStart() { return TryStart(InteractionTrigger.AutoStart); }

        bool IInteraction.OnStartOnly() { return TryStart(InteractionTrigger.StartOnStartOnly); }

        bool IInteraction.OnCustomStart() { return TryStart(InteractionTrigger.CustomStart); }

        bool IInteraction.OnTargetReached(GameObject other) { return TryStart(InteractionTrigger.StartOnTargetReached); }
        
        bool IInteraction.OnTriggerEnter(GameObject other) { return TryStart(InteractionTrigger.StartOnTouch); }

        void IInteraction.OnTriggerExit(GameObject other) { }

        void IInteraction.OnAggregateStart(IInteraction aggregate) { TryStart(InteractionTrigger.CustomStart); }

        void IInteraction.OnAggregateEnd(IInteraction aggregate) { }

        void IInteraction.OnTerminationRequisiteEnd(IInteraction terminationRequisite) { }

        public void OnAwake() { }
        public void OnInitialise() { }
        public void OnStart() { }

        /// <summary>
        /// Only the callback whose trigger matches the wrapper's trigger type starts the dig. The
        /// result is that of InitExcavation, which is false when a dig is already running.
        /// </summary>
        bool TryStart(InteractionTrigger triggerType) { return wrapper.Get().TriggerType == triggerType ? InitExcavation() : false; }

        void Awake()
        {
            InteractionHelpers.CreateInteractionWrapper(this);
        }

        void InteractionEnded()
        {
            // Ending waits until the wrapper reports its aggregates complete; a missing wrapper
            // does not hold it back. The isRunning check below makes repeated calls harmless.
            if (wrapper && !wrapper.AggregatesComplete)
                return;
            if (!isRunning)
                return;

            // Turn off camera objects to indicate 'cam event' finished
            CloseExcavation();
            isRunning = false;

            if (OnInteractionEnded == null)
                return;
            OnInteractionEnded(this);
        }

        bool InitExcavation()
        {
            if (isRunning)
                return false;

            // This CPU-side texture, sized like the plate render texture, receives the readback in
            // GetPlateMaskPercentage; a new one is created on every start.
            tempPlateTexture = new Texture2D(plateRenderTexture.width, plateRenderTexture.height, TextureFormat.ARGB32, false);
            // Copying the initial texture over the plate undoes any scratches from an earlier run.
            Graphics.Blit(plateInitialTexture, plateRenderTexture);
            // Coverage is later measured relative to this starting alpha rather than from zero.
            startPlateAlphaVal = GetPlateMaskPercentage();
            lastPlateAlphaVal = startPlateAlphaVal;
            characterInNameShown = 0;

            if (renderTextures != null)
            {
                // The layer masks are cleared to transparent white so that every layer starts
                // fully unscratched.
                for (int i = 0; i < renderTextures.Length; i++)
                    ClearRenderTexture(renderTextures[i]);
            }

            if (digObjects != null)
            {
                foreach (GameObject o in digObjects)
                    o.SetActive(true);
            }

            isRunning = true;
            if (OnInteractionStarted == null)
                return true;
            OnInteractionStarted(this);
            return true;
        }

        void CloseExcavation()
        {
            if (digObjects != null)
            {
                foreach (GameObject o in digObjects)
                    o.SetActive(false);
            }
        }

        void Update()
        {
            if (!isRunning)
                return;

            // digTimer counts down by frame time, and a dig is allowed only once it goes negative.
            // It starts at -1, so the first click digs at once.
            if (digTimer < 0.0)
            {
                bool dig = false;
                if (Input.GetMouseButtonDown(0))
                {
                    dig = true;
                }
                // A held button digs only after the mouse has moved by a squared distance of at
                // least 0.1 screen pixels since the last dig, so a still, held mouse does not keep
                // digging; a fresh press always digs.
                if (Input.GetMouseButton(0) && Vector3.SqrMagnitude(Input.mousePosition - lastMousePos) >= mouseMoveThreshold)
                {
                    dig = true;
                }

                if (dig)
                {
                    Dig();
                    CalcPlateCoverage();

                    digTimer = timeBetweenDigs;
                }
            }
            else
            {
                digTimer -= Time.deltaTime;
            }
        }

        void ClearRenderTexture(RenderTexture renderTex)
        {
            if (renderTex == null)
                return;

            RenderTexture.active = renderTex;
            Color c = new Color(1, 1, 1, 0);
            // Both depth and colour are cleared, the colour to white with zero alpha.
            GL.Clear(true, true, c);
            RenderTexture.active = null;
        }
        /// <summary>
        /// Counts the set bits by testing the lowest bit and shifting right until no bits remain.
        /// </summary>
        int CountSetBits(long bitfield)
        {
            int count = 0;
            while (bitfield!=0)
            {
               count +=(int) (bitfield & 1);
               bitfield >>= 1;
            }
            return count;
        }

        void UpdateRevealedNamePlate(float percentage)
        {
            // The target letter count is (total + 1) × percentage, truncated and capped at total,
            // minus the letters already shown. With a 9-letter name at 0.35, the target is
            // (int)3.5 = 3; if 1 letter is shown, 2 more are revealed. A negative fraction reveals
            // nothing.
            int total = plateName.Length;
            int currentCount = CountSetBits(characterInNameShown);
            int newCount = (int)((total + 1) * percentage);
            newCount = newCount > total ? total : newCount;
            newCount -= currentCount;

            bool bUpdate = newCount > 0;
            // Random positions are drawn until enough new ones are set; a pick that is already
            // shown is drawn again without counting.
            while (newCount > 0)
            {
                int idx = UnityEngine.Random.Range(0, total);
                long bit = 1L << idx;
                long orig = characterInNameShown;
                characterInNameShown |= bit;
                if (characterInNameShown != orig)
                    newCount--;
            }

            if (bUpdate)
            {
                char[] c = plateName.ToCharArray();
                for (int i=0;i<total;i++)
                {
                    // Bit i of the mask stands for letter i; letters whose bit is clear are
                    // replaced with spaces, so the name keeps its length.
                    bool bWasShown = (characterInNameShown & (1L << i))!=0;
                    if (!bWasShown)
                        c[i] = ' ';
                }
                ShowNamePlate(new string(c));
            }
        }

        void ShowNamePlate(string name)
        {
            HUD hud = HUD.Instance;
            hud.SetSubtitleText(name);
            hud.ShowSubtitles(0.0f);
        }

        void Dig()
        {
            // The position is recorded even when the ray misses, which resets the movement
            // threshold in Update.
            lastMousePos = Input.mousePosition;

            Vector3 texCoords = Vector3.zero;
            bool hitResult = CheckUVHit(ref texCoords);
            if (hitResult)
            {
                // One index is chosen for all layers; each collection clamps it to its own last
                // brush.
                int brushIndex = GetBrushIndex();

                for (int i = 0; i < renderTextures.Length; i++)
                {
                    //draw onto the render textures ... currently they are masks, so 
                    //there is one render texture connected to shader of the layers of the plate and another
                    //render texture for the plate itself (the last one) to provide the mask for the name
                    BrushCollection brushCollection = brushCollections[i];

                    if (brushCollection != null)
                    {
                        Texture brush = null;

                        int i2 = brushIndex;
                        // For an empty collection the clamp gives -1, so brush stays null and
                        // DrawBrush draws nothing for that layer.
                        if (i2 >= brushCollection.brushes.Length)
                            i2 = brushCollection.brushes.Length - 1;

                        if (i2 >= 0)
                            brush = brushCollection.brushes[i2];

                        // Layer i uses a brush scaled by 1/(i + 1). With brushSize 25, layer 0
                        // stamps a 50-pixel square and layer 1 stamps a 25-pixel square.
                        float brushSizeMult = 1.0f / (i + 1); //might want some tweaking here if don't like this relationship between the layers
                        DrawBrush(renderTextures[i], brush, texCoords, brushSizeMult);
                        // The last layer's stamp is repeated on the plate texture, which is the
                        // one measured for coverage.
                        if (i == renderTextures.Length - 1)
                            DrawBrush(plateRenderTexture, brush,  texCoords, brushSizeMult);
                    }
                }
            }
        }

        float GetPlateMaskPercentage()
        {
            // The divisor is the pixel count × 255, so the result is the average alpha in the
            // range 0 to 1. For example, a 2×2 texture with alphas 255, 255, 0 and 0 gives 510 /
            // 1020 = 0.5.
            int totalNumPixels = tempPlateTexture.width * tempPlateTexture.height * 255;

            // ReadPixels copies from the active render texture, so the plate texture must be made
            // active first.
            RenderTexture.active = plateRenderTexture;
            Rect r = new Rect(0, 0, plateRenderTexture.width, plateRenderTexture.height);
            tempPlateTexture.ReadPixels(r, 0, 0);
            tempPlateTexture.Apply();
            RenderTexture.active = null;

            Color32[] pixels = tempPlateTexture.GetPixels32();

            int alpha = 0;
            for (int i=0;i<pixels.Length;i++)
            {
                alpha += pixels[i].a;
            }

            float percentage = ((float)alpha)/totalNumPixels;
            return percentage;
        }

        void CalcPlateCoverage()
        {
            float alphaTotal = GetPlateMaskPercentage();

            // The fraction is normalised to the alpha that was still free at the start. With a
            // start of 0.2 and a current value of 0.6, it is 0.4 / 0.8 = 0.5.
            float eatenPercent = (alphaTotal - startPlateAlphaVal) / (1.0f - startPlateAlphaVal);
            UpdateRevealedNamePlate(eatenPercent);

            // The setting is in percent, so a value of 80 ends the dig once more than 0.8 is
            // uncovered.
            if (eatenPercent > percentageOfPlateToUncover * 0.01f)
            {
                InteractionEnded();
            }
        }

        void DrawBrush(RenderTexture rt, Texture brush, Vector3 uvPos, float brushSizeMultiplier)
        {
            float screenHeight = Screen.height;
            float screenWidth = Screen.width;
            float texCoordX = (rt.width * uvPos.x);
            // V is flipped because LoadPixelMatrix below puts y = 0 at the top. On a 512-pixel
            // texture, UV (0.25, 0.75) maps to pixel (128, 128).
            float texCoordY = (rt.height * (1 - uvPos.y));
            float actualBrushSizeX = (brushSize  * brushSizeMultiplier);
            float actualBrushSizeY = (brushSize  * brushSizeMultiplier);

            RenderTexture.active = rt;

            GL.PushMatrix();
            GL.LoadPixelMatrix(0, rt.width, rt.height, 0);

            if (brush)
            {
                // The rectangle is centred on the hit, with sides twice the scaled brush size.
                Rect r = new Rect(texCoordX - actualBrushSizeX, texCoordY - actualBrushSizeY, actualBrushSizeX * 2, actualBrushSizeY * 2);
                Graphics.DrawTexture(r, brush);
            }
            GL.PopMatrix();

            RenderTexture.active = null;
        }

        Texture2D AdjustAlpha(Texture2D inTexture, float alphaMultiplier)
        {
            Color [] pixels = inTexture.GetPixels();
            for (int i=0;i<pixels.Length;i++)
            {
                pixels[i].a = 0;
            }
            inTexture.SetPixels(pixels);
            return inTexture;
        }

        int GetBrushIndex()
        {
            int res = 0;

            //just use one random selection criteria from the first
            BrushCollection brushCollection = brushCollections[0];

            if (brushCollection !=  null && brushCollection.NumBrushes > 0)
            {
                int brushIndex = 0;
                // With more than one brush, the pick is redrawn until it differs from the last
                // one, so no brush is used twice in a row. lastBrushIndex starts at -1, so the
                // first pick is always accepted, and a single brush always gives 0.
                if (brushCollection.NumBrushes > 1)
                {
                    brushIndex = lastBrushIndex;
                    while (brushIndex == lastBrushIndex)
                        brushIndex = UnityEngine.Random.Range(0, brushCollection.NumBrushes);
                         
                }
                res = brushIndex;
                lastBrushIndex = brushIndex;
            }

            return res;
        }

        //if we raycast onto an object we can extract a texture coordinate
        //from it and use this to blit to the appropriate render textures
        bool CheckUVHit(ref Vector3 uvPos)
        {
            RaycastHit hit;
            Vector3 mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f);
            Ray ray = sceneCam.ScreenPointToRay(mousePos); // gets ray from camera to mouse pos
            // Only hits within 200 units count.
            if (Physics.Raycast(ray, out hit, 200.0f))
            {
                MeshCollider meshCollider = hit.collider as MeshCollider;
                // Raycast texture coordinates come from a mesh collider, so a hit on any other
                // collider counts as a miss.
                if (meshCollider == null || meshCollider.sharedMesh == null)
                    return false;

                uvPos.x = hit.textureCoord.x;
                uvPos.y = hit.textureCoord.y;
             

                return true;
            }
            return false;
        }

        void DrawToRenderTexture()
        {
        }
        /// <summary>
        /// This array needs at least as many entries as renderTextures, because Dig indexes both by
        /// the same i.
        /// </summary>
        public BrushCollection[] brushCollections;
        public RenderTexture[] renderTextures;
        public RenderTexture plateRenderTexture;
        public Texture2D plateInitialTexture;
        private Texture2D tempPlateTexture;
        public Camera sceneCam;
        /// <summary>
        /// This is the brush's half-width in pixels on layer 0.
        /// </summary>
        public float brushSize = 25.0f;
        public GameObject[] digObjects;
        public string plateName;
        public float timeBetweenDigs = 0.016f;
        /// <summary>
        /// A value between 0 and 100 that sets how much of the plate must be uncovered before the
        /// dig ends.
        /// </summary>
        public float percentageOfPlateToUncover;
        int lastBrushIndex = -1;
        double digTimer = -1f;
        /// <summary>
        /// Bit i is set once letter i of plateName is revealed.
        /// </summary>
        long characterInNameShown;
        float mouseMoveThreshold = .1f;
        Vector3 lastMousePos;
        string nameToShow;

        float startPlateAlphaVal;
        float lastPlateAlphaVal;

        [SerializeField]
        [HideInInspector]
        bool isRunning;

        [SerializeField]
        [HideInInspector]
        Interaction wrapper;

        public event InteractionStarted OnInteractionStarted;
        public event InteractionEnded OnInteractionEnded;
        /// <summary>
        /// The empty add and remove mean subscribers to this event are never stored.
        /// </summary>
        public event InteractionExited OnInteractionExited { add { } remove { } }

        public InteractionTrigger startOn = InteractionTrigger.AutoStart; 
    }
}
