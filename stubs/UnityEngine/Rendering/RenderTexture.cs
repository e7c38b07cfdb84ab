// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        /// <summary>
        /// Allocates nothing and always reports success, where Unity creates the texture on the
        /// GPU.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }
}
