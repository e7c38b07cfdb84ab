/*
 * Waits one frame, then renders the camera into a screen-sized RenderTexture and copies it into an
 * RGB24 Texture2D. The texture is stored in capturedScreenshot and the action reports Success. Any
 * exception, including one for a null camera, is logged and reported through Fail instead.
 */
using System;
using UnityEngine;

public class CaptureScreenshotAction : SuccessableAction {

    public  Texture2D    capturedScreenshot;

    private ActionWait1Frame _waitAction;
    private readonly Camera _camera;

    public CaptureScreenshotAction(Camera camera = null)
    {
        // Camera.main is read once here, at construction, not when the capture runs.
        _camera = camera ?? Camera.main;
    }
    public override void Start() {
        base.Start();
        _waitAction = new ActionWait1Frame();
        _waitAction.Complete += CaptureScreenshot;
        _waitAction.Start();
    }

    private void CaptureScreenshot(GameAction action) {
        try {
            if (_camera == null)
            {
                throw new InvalidOperationException("Trying to capture screenshot with a null camera");
            }
            int width = Screen.width;
            int height = Screen.height;

            RenderTexture renderTexture = new RenderTexture(width, height, 24);
            _camera.targetTexture = renderTexture;
            Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
            _camera.Render();

            // ReadPixels copies from the active RenderTexture, so the render target must be made
            // active first.
            RenderTexture.active = renderTexture;
            screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screenshot.Apply();

            // Release camera, and restore active RenderTexture
            _camera.targetTexture = null;
            RenderTexture.active = null;

            //Destroy render texture
            renderTexture.Release();
            UnityEngine.Object.Destroy(renderTexture);

            // Set only after every step has succeeded; on failure the field keeps its earlier
            // value.
            capturedScreenshot = screenshot;
            Success();
        }

        catch (Exception ex) {
            Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
            Fail();
        }
    }
}
