/*
 * Mirrors a UIWidget onto a quad renderer. Start sizes the transform once to the widget's width
 * and height, and every frame Update copies the widget's color into the renderer's first material,
 * whose texture SetTexture can replace.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public class QuadWidget : MonoBehaviour
    {
        public UIWidget Widget;
        private Material _mat;
        private Renderer _rend;

        private void Awake()
        {
            _rend = GetComponent<Renderer>();
            // Renderer.materials returns per-renderer material instances, so color and texture
            // changes made here affect only this renderer.
            _mat = _rend.materials[0];
        }

        private void Start()
        {
            Vector3 scale = Vector3.one;
            scale.y = Widget.height;
            scale.x = Widget.width;
            transform.localScale = scale;
        }

        private void Update()
        {
            _mat.SetColor("_Color", Widget.color);
        }

        public void SetTexture(Texture texture)
        {
            _mat.mainTexture = texture;
        }
    }
}
