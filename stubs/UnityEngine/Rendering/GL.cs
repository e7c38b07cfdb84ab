// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Immediate-mode drawing: draws nothing; keeps the matrix stack balanced as the engine checks it.
    public sealed class GL
    {
        public const int TRIANGLES = 0x0004;
        public const int TRIANGLE_STRIP = 0x0005;
        public const int LINES = 0x0001;

        static int s_MatrixDepth;

        public static void PushMatrix() { s_MatrixDepth++; }
        public static void PopMatrix() { if (s_MatrixDepth > 0) s_MatrixDepth--; }
        public static void LoadIdentity() { }
        public static void LoadOrtho() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void TexCoord2(float x, float y) { }
        public static void Viewport(Rect pixelRect) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }

        // The projection as the graphics device takes it: the engine's OpenGL-style matrix as it is.
        public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) { return proj; }
    }
}
