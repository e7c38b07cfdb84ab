using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Full-screen coloured overlay drawn after the camera renders. Alpha 0 is clear and 1 is opaque.
  /// </summary>
  public class FadeToBlack : MonoBehaviour
  {
    private const float DEFAULT_FADE_TIME = 1.0f;

    public Color BaseColor;
    public Material FullscreenQuadMaterial;

    private static FadeToBlack _instance;

    private Color _color = new Color();   // this is only here to cache the color so we don't allocate a new one each frame.
    private float _alpha;
    private float _fadeSpeed;
    private Material _fullscreenQuadMaterial;

    public static FadeToBlack Instance
    {
      get { return _instance; }
    }

    void Awake()
    {
      // A copy, so setting _Color does not change the shared material asset.
      _fullscreenQuadMaterial = new Material(FullscreenQuadMaterial);
      _fadeSpeed = 0.0f;
      _alpha = 0.0f;
      _color = BaseColor;
      _color.a *= _alpha;

      // The last instance to wake becomes the static Instance.
      _instance = this;
    }

    public void FadeIn()
    {
      FadeIn(DEFAULT_FADE_TIME);
    }

    public void FadeOut()
    {
      FadeOut(DEFAULT_FADE_TIME);
    }

    /// <summary>
    /// fadeTime must be non-zero. For example 0.5 gives a speed of 2, reaching opaque in half a
    /// second.
    /// </summary>
    public void FadeIn(float fadeTime)
    {
      _alpha = 0.0f;
      // FadeIn darkens, rising from alpha 0 to 1. FadeOut clears back to 0.
      _fadeSpeed = 1.0f / fadeTime;
    }

    public void FadeOut(float fadeTime)
    {
      _alpha = 1.0f;
      _fadeSpeed = -1.0f / fadeTime;
    }

    void Update()
    {
      if (_fadeSpeed != 0)
      {
        // Uses real time, so fades still run while game time is scaled or paused.
        _alpha = Mathf.Clamp01(_alpha + (_fadeSpeed * Env.realTime.Delta));

        /// <note>This shouldn't be necessary, but on Android the game doesn't pick up changes to BaseColor in the editor.
        /// This replaces all uses of _color with BaseColor.</note>
        _color.r = BaseColor.r;
        _color.g = BaseColor.g;
        _color.b = BaseColor.b;
        _color.a = _alpha * BaseColor.a;
      }

      // Stops once fully clear or fully opaque.
      if (_color.a <= 0 || _color.a >= 1)
        _fadeSpeed = 0;
    }

    void OnPostRender()
    {
      // Nothing is drawn when transparent.
      if (_color.a <= 0) return;

      _fullscreenQuadMaterial.SetColor("_Color", _color);
      DrawScreenQuad();
    }

    private void DrawScreenQuad()
    {
      _fullscreenQuadMaterial.SetPass(0);
      GL.PushMatrix();
      // Ortho coordinates 0..1 make the four-vertex strip cover the whole screen.
      GL.LoadOrtho();
      GL.LoadIdentity();
      GL.Begin(GL.TRIANGLE_STRIP);

      GL.TexCoord2(0f, 0f);
      GL.Vertex3(0f, 0f, 0f);

      GL.TexCoord2(1f, 0f);
      GL.Vertex3(1f, 0f, 0f);

      GL.TexCoord2(0f, 1f);
      GL.Vertex3(0f, 1f, 0f);

      GL.TexCoord2(1f, 1f);
      GL.Vertex3(1f, 1f, 0f);

      GL.End();
      GL.PopMatrix();
    }
  }
}
