// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Holds its points, width and colours; draws nothing.
    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        float m_StartWidth, m_EndWidth;
        Color m_StartColor, m_EndColor;

        public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, count); }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
    }
}
