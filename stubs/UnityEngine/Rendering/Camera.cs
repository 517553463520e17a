// Stand-in for UnityEngine's Camera (Unity engine): camera settings and real projection maths from the transform; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public RenderTexture targetTexture;
        float aspectSet = -1f;
        bool customProj;
        Matrix4x4 proj;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { foreach (var c in FindObjectsOfType<Camera>()) if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c; return null; }
        }

        /// <summary>The target texture's size, else the screen's.</summary>
        public int pixelWidth => targetTexture ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture ? targetTexture.height : Screen.height;
        public Rect pixelRect => new Rect(0f, 0f, pixelWidth, pixelHeight);
        /// <summary>Width / height: the pixel ratio (16/9 on the 1920x1080 screen) unless set.</summary>
        public float aspect { get => aspectSet > 0f ? aspectSet : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 16f / 9f; set => aspectSet = value; }

        /// <summary>Perspective from fieldOfView/aspect/clip planes, unless a custom matrix was set.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProj) return proj;
                var m = new Matrix4x4();
                float n = nearClipPlane, f = farClipPlane;
                float t = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                m[0, 0] = t / aspect; m[1, 1] = t;
                m[2, 2] = -(f + n) / (f - n); m[2, 3] = -2f * f * n / (f - n); m[3, 2] = -1f;
                return m;
            }
            set { proj = value; customProj = true; }
        }
        public void ResetProjectionMatrix() => customProj = false;

        /// <summary>World to camera space (camera looks down -z, as in OpenGL); scale is ignored.</summary>
        Matrix4x4 WorldToCamera
        {
            get
            {
                var q = transform.rotation; var p = transform.position;
                Vector3 r = q * Vector3.right, u = q * Vector3.up, b = -(q * Vector3.forward);
                var m = new Matrix4x4();
                m[0, 0] = r.x; m[0, 1] = r.y; m[0, 2] = r.z; m[0, 3] = -Vector3.Dot(r, p);
                m[1, 0] = u.x; m[1, 1] = u.y; m[1, 2] = u.z; m[1, 3] = -Vector3.Dot(u, p);
                m[2, 0] = b.x; m[2, 1] = b.y; m[2, 2] = b.z; m[2, 3] = -Vector3.Dot(b, p);
                m[3, 3] = 1f;
                return m;
            }
        }

        /// <summary>Viewport x,y in 0..1 of the view; z = distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = Mul(WorldToCamera, new[] { position.x, position.y, position.z, 1.0 });
            var h = Mul(projectionMatrix, c);
            double w = h[3] == 0 ? 1e-9 : h[3];
            return new Vector3((float)((h[0] / w + 1) * 0.5), (float)((h[1] / w + 1) * 0.5), (float)-c[2]);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        Vector3 ScreenToViewport(Vector3 p) => new Vector3(pixelWidth == 0 ? 0 : p.x / pixelWidth, pixelHeight == 0 ? 0 : p.y / pixelHeight, p.z);

        /// <summary>The world point at screen x,y and z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Unproject(ScreenToViewport(position), out var a, out var b);
            double t = b[2] == a[2] ? 0 : (-position.z - a[2]) / (b[2] - a[2]);
            return ToWorld(a[0] + (b[0] - a[0]) * t, a[1] + (b[1] - a[1]) * t, -position.z);
        }

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Unproject(position, out var a, out var b);
            Vector3 o = ToWorld(a[0], a[1], a[2]), e = ToWorld(b[0], b[1], b[2]);
            return new Ray(o, (e - o).normalized);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewport(position));

        /// <summary>Drawing is not done.</summary>
        public void Render() { }

        // Camera-space points on the near (a) and far (b) planes under a viewport point.
        void Unproject(Vector3 v, out double[] a, out double[] b)
        {
            var inv = Invert(projectionMatrix);
            a = Mul(inv, new[] { v.x * 2.0 - 1, v.y * 2.0 - 1, -1, 1 });
            b = Mul(inv, new[] { v.x * 2.0 - 1, v.y * 2.0 - 1, 1, 1 });
            for (int i = 0; i < 3; i++) { a[i] /= a[3]; b[i] /= b[3]; }
        }

        Vector3 ToWorld(double x, double y, double z)
        {
            var q = transform.rotation;
            return transform.position + (q * Vector3.right) * (float)x + (q * Vector3.up) * (float)y - (q * Vector3.forward) * (float)z;
        }

        static double[] Mul(Matrix4x4 m, double[] v)
        {
            var r = new double[4];
            for (int i = 0; i < 4; i++) r[i] = m[i, 0] * v[0] + m[i, 1] * v[1] + m[i, 2] * v[2] + m[i, 3] * v[3];
            return r;
        }

        static Matrix4x4 Invert(Matrix4x4 m)
        {
            var a = new double[4, 8];
            for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = m[i, j]; a[i, 4 + i] = 1; }
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[p, c])) p = r;
                for (int j = 0; j < 8; j++) { var t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                double d = a[c, c] == 0 ? 1e-12 : a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int r = 0; r < 4; r++)
                    if (r != c) { double f = a[r, c]; for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j]; }
            }
            var o = new Matrix4x4();
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) o[i, j] = (float)a[i, 4 + j];
            return o;
        }
    }
}
