/*
 * Shows two translucent cubes that follow this object's bounds: a red one parented to the object
 * that matches the mesh's local bounds, and a green one placed at the renderer's world-space
 * bounds. Start builds both cubes and their materials and finds the mesh and renderer, LateUpdate
 * resizes the cubes every frame, and OnDestroy destroys the cubes and their materials.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class ShowMeshBounds : MonoBehaviour
{
	private Transform meshBounds;
	private Transform rendererBounds;
	private Mesh mesh;
	private Renderer render;

	private void Start()
	{
		Material meshBoundsMat = new Material(Shader.Find("Transparent/Diffuse"));
		meshBoundsMat.color = new Color(1.0f, 0.0f, 0.0f, 0.2f);

		// Copies the red material's shader and settings, so only the color differs.
		Material rendererBoundsMat = new Material(meshBoundsMat);
		rendererBoundsMat.color = new Color(0.0f, 1.0f, 0.0f, 0.2f);

		meshBounds = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		// Removes the primitive's collider so the helper cube doesn't take part in physics or
		// raycasts.
		Destroy(meshBounds.GetComponent<BoxCollider>());
		meshBounds.parent = transform;
		meshBounds.localPosition = Vector3.zero;
		meshBounds.localEulerAngles = Vector3.zero;

		rendererBounds = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
		Destroy(rendererBounds.GetComponent<BoxCollider>());
		// This cube is never parented, so its localScale acts as a world scale, which matches
		// Renderer.bounds being world-space and axis-aligned.
		rendererBounds.localEulerAngles = Vector3.zero;

		meshBounds.GetComponent<Renderer>().material = meshBoundsMat;
		rendererBounds.GetComponent<Renderer>().material = rendererBoundsMat;

		MeshFilter meshFilter = this.GetComponent<MeshFilter>();
		if (meshFilter != null)
		{
			mesh = meshFilter.mesh;
		}

		SkinnedMeshRenderer skinnedMeshRenderer = this.GetComponent<SkinnedMeshRenderer>();
		if (skinnedMeshRenderer != null)
		{
			// Runs after the MeshFilter check, so a SkinnedMeshRenderer's shared mesh wins when
			// both components are present.
			mesh = skinnedMeshRenderer.sharedMesh;
		}

		render = this.GetComponent<Renderer>();
	}

	private void OnDestroy()
	{
		ReleaseBounds(meshBounds);
		ReleaseBounds(rendererBounds);
	}

	private static void ReleaseBounds(Transform bounds)
	{
		if (bounds == null)
		{
			return;
		}

		Renderer boundsRenderer = bounds.GetComponent<Renderer>();
		if (boundsRenderer != null && boundsRenderer.sharedMaterial != null)
		{
			// The material was created with new in Start, so it is destroyed explicitly along with
			// the cube's GameObject.
			Picker.Util.DestroyObject(boundsRenderer.sharedMaterial);
		}
		Picker.Util.DestroyObject(bounds.gameObject);
	}

	private void LateUpdate()
	{
		// Uses the mesh and renderer that Start found.
		Bounds meshB = mesh.bounds;
		Bounds rendererB = render.bounds;

		// Mesh bounds are in the mesh's local space, and the cube is a child, so it picks up the
		// parent's transform and scale.
		meshBounds.localPosition = meshB.center;
		meshBounds.localScale = meshB.size;

		rendererBounds.position = rendererB.center;
		rendererBounds.localScale = rendererB.size;
	}
}
