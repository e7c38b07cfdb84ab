using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using UnityEngine;

using Zenmetor;
using Zenmetor.Actor;
using Zenmetor.AssetBundles;
using Zenmetor.Crittercism;

using JetBrains.Annotations;

using LZ4Sharp;

using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public static class Utils
    {
        /// <summary>
        /// Fixed UTC reference point for the Unix time-stamp conversions below; it must stay UTC,
        /// otherwise every converted value shifts by the local offset.
        /// </summary>
        public static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region Visual utils
        /// <summary>
        /// Depth-first search: checks the direct children by name first, then descends into each
        /// child in order, returning the first match or null.
        /// </summary>
        public static Transform FindChildTransform(this Transform trans, string name)
        {
            Transform child = trans.FindChild(name);
            if (child != null)
            {
                return child;
            }

            for (int i = 0; i < trans.childCount; ++i)
            {
                child = FindChildTransform(trans.GetChild(i), name);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// Only objects that carry a Renderer get the new layer; parents or children without one
        /// keep their layer. Inactive children are included.
        /// </summary>
        public static void SetObjectLayer(GameObject gameObject, int layer)
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer item in renderers)
            {
                item.gameObject.layer = layer;
            }
        }

        public static T ChangeType<T>(object val)
        {
            return (T)Convert.ChangeType(val, typeof(T));
        }

        public static T FindObjectOfType<T>() where T : UnityEngine.Object
        {
            return (T) Object.FindObjectOfType(typeof(T));
        }

        public static string GetTransformPath(Transform t)
        {
            string str = t.name;
            while (t.parent != null)
            {
                t = t.parent;
                // Builds the path root-first with backslash separators, e.g. "Root\Panel\Button"
                // for a Button under Panel under Root.
                str = t.name + @"\" + str;
            }
            return str;
        }

        /// <summary>
        /// Runs the coroutine on the program's lasting host, so it goes on whatever screen or
        /// object started it is destroyed.
        /// </summary>
        public static Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            return EnvComponent.Instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Waits for the delay, then runs the action.
        /// </summary>
        public static System.Collections.IEnumerator DelayCoroutine(TimeSpan delay, Action action)
        {
            return CoroutineUtils.WaitFor((float)delay.TotalSeconds, action);
        }

        public static GameObject LoadAndInstantiate(string resourcePath)
        {
            return Instantiate(Load(resourcePath));
        }
        #endregion

        /// <summary>
        /// Paths starting with "Assets" load only from asset bundles, and only when bundles are
        /// enabled; otherwise they return null without falling back to Resources.
        /// </summary>
        public static Object Load(string resourcePath)
        {
            Object obj = null;

            if (!string.IsNullOrEmpty(resourcePath) && resourcePath.StartsWith("Assets"))
            {
                if (Env.props != null && Env.props.UseAssetBundles)
                {
                    obj = Zenmetor.AssetBundles.AssetBundles.Load(resourcePath);
                }
            }
            else
            {
                if (Env.props != null && Env.props.SKU != null)
                {
                    // The prefix goes both at the front and after the last "/": with prefix "x"
                    // and path "UI/Menu" the first attempt is "xUI/xMenu".
                    string prefix = Env.props.SKU.Runtime.ResourcePrefix;
                    string path = resourcePath.Insert(0, prefix);
                    // Insert after the last "/"
                    path = path.Insert(path.LastIndexOf("/") + 1, prefix);
                    obj = Resources.Load(path);
                }
                
                // Falls back to the unprefixed path when there is no SKU or the prefixed asset
                // does not exist.
                if (obj == null)
                {
                    obj = Resources.Load(resourcePath);
                }
            }

            return obj;
        }

        public static GameObject Instantiate(Object prefab)
        {
            // Returns null both for a null prefab and for a prefab that is not a GameObject,
            // because of the "as" cast.
            return prefab != null ? Object.Instantiate(prefab) as GameObject : null;        
        }

        public static void PlaceUnder(this GameObject go, Transform parent)
        {
            if (go == null)
            {
                return;
            }

            // Local position and rotation are captured before reparenting and restored after, so
            // the object keeps its offset relative to the new parent rather than its world pose.
            // Scale is always reset to one.
            Transform t = go.transform;
            Vector3 pos = t.localPosition;
            Quaternion rot = t.localRotation;
            t.parent = parent;
            t.localPosition = pos;
            t.localRotation = rot;
            t.localScale = Vector3.one;
        }

        public static void Shift(GameObject go, int shift)
        {
            Vector3 pos = go.transform.localPosition;
            // Moving by shift depth units also pulls the object toward the camera by shift on z,
            // so draw order and z stay consistent.
            pos.z -= shift;
            go.transform.localPosition = pos;
            NGUITools.AdjustDepth(go, shift);
        }

        public static void PlaceUnderAndApplyLayer(this GameObject go, Transform parent)
        {
            // The layer is set before reparenting so the whole subtree already matches the
            // parent's camera layer once attached.
            NGUITools.SetLayer(go, parent.gameObject.layer);

            PlaceUnder(go, parent);
        }
        
        #region NGUI widgets coordinate system tools

        /// <summary>
        /// Get the height of the root of NGUI's widget coordinate system
        /// </summary>
        /// <remarks>
        /// Works only if there is UIRoot on the current level which is pretty true
        /// since we don't want to work with overlaping UI roots.
        /// </remarks>
        /// <returns>Height of current UIRoot</returns>
        public static int GetHeight()
        {
            // Current UIRoot.
            return UIRoot.list.Count > 0 ? UIRoot.list[0].activeHeight : 0;
        }

        /// <summary>
        /// Calculates the width of the NGUI coordinate system by multiplying
        /// <see cref="GetHeight"/> with aspect ratio of the screen
        /// </summary>
        /// <remarks>
        /// If wish to keep many widgets, simply store the multiplication result.
        /// </remarks>
        /// <returns>NGUI coordinate system's width</returns>
        public static int GetWidth()
        {
            // Rounded up, so a 1.5 aspect at height 720 gives 1080, and 1.333 at 720 gives 960.
            return Mathf.CeilToInt (GetScreenAspect() * GetHeight());
        }
        
        /// <summary>
        /// Aspect ratio of the screen.
        /// </summary>
        /// <returns><see cref="Screen.width"/> divided by <see cref="Screen.height"/></returns>
        public static float GetScreenAspect()
        {
            return (float) Screen.width/(float)Screen.height;
        }
        
        /// <summary>
        /// Number of locals widget's units occupied by one actual screen's pixel.
        /// </summary>
        /// <returns>The factor for converting screen scale into local one</returns>
        public static float PixelsToLocal()
        {
            // Divides by Screen.height; this assumes a non-zero screen height.
            return (float)GetHeight() / Screen.height;
        }
        
        /// <summary>
        /// Transforms coordinate in screen space into NGUI's widget coordinate system
        /// </summary>
        /// <param name="screenPos">Point in screen space</param>
        /// <returns>Point in NGUI's coordinate system</returns>
        /// <seealso cref="Camera.ScreenToWorldPoint"/>
        public static Vector2 ScreenPointToLocalPoint(Vector2 screenPos)
        {
            // The screen centre maps to (0,0). With a 1920x1080 screen and a 1280x720 UI, pixel
            // (1920,1080) maps to (640,360).
            return new Vector2(
                GetWidth() * (screenPos.x / Screen.width - 0.5f),
                GetHeight() * (screenPos.y / Screen.height - 0.5f));
        }

        /// <summary>
        /// Get the screen rect of the UI widget.
        /// </summary>
        /// <param name="widget">UIWidget to be evaluated</param>
        /// <returns>Screen rect belonging to the given widget</returns>
        public static Rect GetWidgetRect(this UIWidget widget)
        {
            // Takes the world position as scaled by half the UI height, applies the pivot offset
            // in widget units, then scales back.
            float scaleFactor = GetHeight() * 0.5f; // inverse scaling factor
            float x = widget.transform.position.x * scaleFactor;
            float y = widget.transform.position.y * scaleFactor;
            Vector2 pivotOffset = widget.pivotOffset;
            x += -pivotOffset.x * widget.width;
            y += -pivotOffset.y * widget.height;
            x /= scaleFactor;
            y /= scaleFactor;
            return new Rect(x, y, widget.width / scaleFactor, widget.height / scaleFactor);
        }
        #endregion

        #region Project specific tools
        /// <summary>
        /// Transforms 3D point into screen space of dest camera
        /// </summary>
        /// <param name="dest">Destination camera</param>
        /// <param name="point">Point in 3D space</param>
        /// <param name="distance">Distance to the destination camera</param>
        /// <param name="visible">Flag indicating if the destination point is visible in the destination
        /// camera</param>
        /// <returns></returns>
        public static Vector3 TransformCoordFromMainCameraSpace(Camera dest, Vector3 point, 
            out float distance, out bool visible)
        {
            return TransformCoordToOtherCameraSpace(GetPlayerCamera(),
                dest, point, out distance, out visible);
        }

        public static Vector3 TransformCoordToOtherCameraSpace(Camera source, Camera dest, Vector3 point,
            out float distance, out bool visible)
        {
            // The viewport z is the distance in front of the source camera; a negative z means the
            // point is behind it.
            point = source.WorldToViewportPoint(point);
            distance = point.z;
            visible = point.x >= 0f && point.x <= 1f && point.y >= 0f && point.y <= 1f && point.z >= 0f;
            // The point is placed midway between the destination camera's clip planes so it always
            // lies inside that camera's frustum.
            point.z = (dest.nearClipPlane + dest.farClipPlane) / 2;
            point = dest.ViewportToWorldPoint(point);
            // For a point behind the camera the projection comes out mirrored, so x and y are
            // flipped to put it on the correct side.
            if (distance < 0f)
            {
                point.x *= -1f;
                point.y *= -1f;
            }
            return point;
        }

        public static bool IsActorBehindNearObstacle(DestructibleActor actor, float radius)
        {
            var cameraPosition = Camera.main.transform.position;
            RaycastHit hit;
            // Only the first collider along the ray counts. Hitting the actor itself means no
            // obstacle; otherwise the actor is occluded only if the hit lies within radius of the
            // camera.
            if (Physics.Raycast(cameraPosition, actor.aimPoint - cameraPosition, out hit))
            {
                var hitable = hit.collider.gameObject.GetComponent<Destructible.Hitable>();
                if (hitable && hitable.destructible == actor.destructible)
                {
                    return false;
                }

                if (hit.distance <= radius)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns camera being used for gameplay
        /// </summary>
        /// <returns>gameplay camera</returns>
        public static Camera GetPlayerCamera()
        {
            return GameplayController.PlayerController.PlayerCameraController.Camera;
        }

        /// <summary>
        /// Finds HUD camera on the level
        /// </summary>
        /// <remarks>
        /// By convention, HUD cameras are supposed to be on the "HUD" layer
        /// </remarks>
        /// <returns>HUD camera - any?</returns>
        public static Camera FindHUDCamera()
        {
            var cameras = Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().ToList();
            // Returns the first camera on the "HUD" layer, or null if there is none.
            Camera hudCamera = cameras.Find(c => c.gameObject.layer == (LayerMask.NameToLayer("HUD")));
            return hudCamera;
        }

        //Calculate shot interval from rate of fire in rounds per minute
        public static float GetShotInterval(float roundsPerMinute)
        {
            // For example, 600 rounds per minute gives 0.1 seconds between shots. A zero rate
            // gives infinity.
            return 60f / roundsPerMinute;
        }

        public static GameObject[] GetObjectsInRadius(float radius, Vector3 pos)
        {
            Collider[] colliders = Physics.OverlapSphere(pos, radius);
            return colliders.Select(collider => collider.gameObject).ToArray();
        }

        public static string GetLimitedName(string name)
        {
            // Names longer than 16 characters become 15 characters plus "...", which is 18
            // characters.
            if (name.Length > Config.UI_MAX_NAME_LENGTH)
            {
                name = name.Remove(15) + "...";
            }
            return name;
        }

        public static bool TryUpdatePlayerPrefs(string key, string value)
        {
            // Returns true only when the stored value actually changed. A missing key reads as an
            // empty string, so an empty value is never written.
            if (PlayerPrefs.GetString(key) != value)
            {
                PlayerPrefs.SetString(key, value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Escapes only slash, backslash and double quote. Control characters such as newlines pass
        /// through unchanged.
        /// </summary>
        public static string ToEscapedForJSON(this string str) 
        {
			StringBuilder builder = new StringBuilder(str.Length);
			foreach (char c in str) 
			{
				switch (c) 
				{
					case '/':
						builder.AppendFormat("{0}{1}", '\\', '/');
						break;
					case '\\':
						builder.AppendFormat("{0}{0}", '\\');
						break;
					case '"':
						builder.AppendFormat("{0}{1}", '\\', '"');
						break;
					default:
						builder.Append(c);
						break;
				}
			}
			return builder.ToString();
        }
        #endregion

        #region Extension Methods
        public static bool ContainsNaN(this Vector3 vec)
        {
            return float.IsNaN(vec.x) || float.IsNaN(vec.y) || float.IsNaN(vec.z);
        }

        public static bool ContainsNaN(this Quaternion q)
        {
            // The w component is not checked.
            return float.IsNaN(q.x) || float.IsNaN(q.y) || float.IsNaN(q.z);
        }

        public static Texture2D ScreenShot(Camera camera, Texture2D texture = null)
        {
            if (camera == null)
            {
                return null;
            }

            int width = Screen.width;
            int height = Screen.height;

            // A temporary 24-bit-depth target at screen size. The camera renders into it, and its
            // pixels are read while it is the active render texture.
            RenderTexture source = new RenderTexture(width, height, 24);
            camera.targetTexture = source;

            // A supplied texture is reused as is, so it must be at least screen-sized for
            // ReadPixels to fit.
            if (texture == null)
            {
                texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            }

            camera.Render();
            RenderTexture.active = source;

            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            // Restores on-screen rendering and clears the active target before the temporary
            // texture is destroyed.
            camera.targetTexture = null;
            RenderTexture.active = null;

            Object.Destroy(source);

            return texture;
        }

        public static System.Collections.IEnumerator ScreenShot(string filename, System.Action<byte[]> onComplete)
        {
            // CaptureScreenshot is given a relative name, and the code expects the file to appear
            // under persistentDataPath; that is where it reads it back.
            string path = Path.Combine(Application.persistentDataPath, filename);
            Application.CaptureScreenshot(filename);
            // Waits one frame, because the capture happens at the end of the frame.
            yield return null;

            try
            {
                var image = File.ReadAllBytes(path);
                LangUtils.InvokeEvent(onComplete, image);
            }
            catch (Exception ex)
            {
                Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
                LangUtils.InvokeEvent(onComplete, null);
            }
        }

        public static string GetFullName(this GameObject obj)
        {
            Transform transform = obj.transform;
            var builder = new StringBuilder();
            // Lists names leaf-first, each followed by '<', e.g. "Button<Panel<Root<".
            builder.Append(transform.gameObject.name).Append('<');
            while (transform.parent != null)
            {
                transform = transform.parent;
                builder.Append(transform.gameObject.name).Append('<');
            }
            return builder.ToString();
        }

        public static string DumpGeneratedCharacters(this Font font)
        {
            if (font == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            var infos = font.characterInfo.ToList();
            // Sorted by size, then style, then code point, so glyphs cached at the same size and
            // style appear together.
            infos.Sort((info1, info2) =>
            {
                if(info1.size < info2.size)
                {
                    return -1;
                }
                if (info1.size > info2.size)
                {
                    return 1;
                }
                if (info1.style < info2.style)
                {
                    return -1;
                }
                if (info1.style > info2.style)
                {
                    return 1;
                }
                return info1.index.CompareTo(info2.index);
            });
            foreach (CharacterInfo c in infos)
            {
                builder.AppendFormat("{0}:{1}:{2}\n", char.ConvertFromUtf32(c.index), c.size, c.style);
            }
            return builder.ToString();
        }

        public static void CheckCacheAndSetText(this LabelLocalization label, string text)
        {
            label.nonLocalizedText = text;
        }

        public static void CheckFontCache(this Font font, int size, FontStyle style, string str)
        {
        }

        public static void SetRGBPreserveAlpha(this UIWidget w, Color c)
        {
            c.a = w.color.a;
            w.color = c;
        }
        #endregion

        internal struct FontData
        {
            public Font font;
            public FontStyle style;
            public int size;
            public string text;
        }

        public static void CacheFontData(GameObject obj, [CanBeNull] string additionalCacheCharacters = null)
        {
            // Labels are grouped by (font size, style) only, so labels using different fonts with
            // the same size and style share one entry, and it keeps the font of the first label
            // seen.
            var allFontsToCache = new Dictionary<KeyValuePair<int, int>, FontData>();
            UILabel[] labels = obj.GetComponentsInChildren<UILabel>(true);
            for (int i = 0; i < labels.Length; ++i)
            {
                UILabel label = labels[i];
                LabelLocalization loc = label.gameObject.GetComponent<LabelLocalization>();
                LabelTextCacher cache = label.gameObject.GetComponent<LabelTextCacher>();
                var fontKey = new KeyValuePair<int, int>(label.fontSize, (int) label.fontStyle);

                FontData fontData;
                if (!allFontsToCache.ContainsKey(fontKey))
                {
                    fontData = new FontData();
                    allFontsToCache.Add(fontKey, fontData);
                    fontData.font = label.ambigiousFont as Font;
                    fontData.style = label.fontStyle;
                    fontData.size = label.fontSize;
                    fontData.text = String.Empty;
                }
                else
                {
                    fontData = allFontsToCache[fontKey];
                }

                if (loc != null)
                {
                    fontData.text += (string) loc.localizedText;
                }
                if (cache != null)
                {
                    fontData.text += cache.GetCache();
                }
                // FontData is a struct, so the changed copy must be written back into the
                // dictionary or the appended text is lost.
                allFontsToCache[fontKey] = fontData;
            }

            foreach (KeyValuePair<KeyValuePair<int, int>, FontData> f in allFontsToCache)
            {
                FontData fontData = f.Value;
                string text = fontData.text;

                if (!String.IsNullOrEmpty(additionalCacheCharacters))
                {
                    text += additionalCacheCharacters;
                }

                // Duplicate characters are removed before requesting the glyphs.
                text = new string(text.Distinct().ToArray());

                if (fontData.font != null && fontData.font.dynamic)
                {
                    fontData.font.RequestCharactersInTexture(text, fontData.size, fontData.style);
                }
                // The shared NGUI dynamic font is always asked for the same characters, whether or
                // not the label font is dynamic.
                NGUIText.dynamicFont.RequestCharactersInTexture(text, fontData.size, fontData.style);
            }
        }

        public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            // The time stamp is in seconds since the UTC epoch; the result is converted to local
            // time.
            return unixEpoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        public static long DateTimeToUnixTimeStamp(DateTime time)
        {
            switch (time.Kind)
            {
                case DateTimeKind.Utc:
                    return (long) (time - unixEpoch).TotalSeconds;
                case DateTimeKind.Local:
                    return (long) (time.ToUniversalTime() - unixEpoch).TotalSeconds;
            }

            // Unspecified kinds are treated as local time.
            return (long) (time.ToUniversalTime() - unixEpoch).TotalSeconds;
        }

        public static Vector2 AdaptSizePreservingAspect(Vector2 size, float maxWidth, float maxHeight)
        {
            var aspectRatio = size.x/size.y;
            var maxAspect = maxWidth/maxHeight;

            // Fits inside the box without distortion: a 200x100 size in a 100x100 box becomes
            // 100x50.
            if (aspectRatio > maxAspect)
            {
                size.x = maxWidth;
                size.y = maxWidth/aspectRatio;
            }
            else
            {
                size.x = maxHeight*aspectRatio;
                size.y = maxHeight;
            }

            return size;
        }

        public static void Shuffle<T>(this List<T> list)
        {
            // Fisher-Yates: every step swaps the last unshuffled slot with a random index in [0,
            // i). The upper bound of the integer RandomRange is exclusive.
            for (int i = list.Count; i > 1; --i)
            {
                int j = UnityEngine.Random.RandomRange(0, i);
                T val = list[i - 1];
                list[i - 1] = list[j];
                list[j] = val;
            }
        }

        /// <summary>
        /// Compressed format: "::lz4::&lt;original byte length&gt;:&lt;base64 of the LZ4 data&gt;".
        /// </summary>
        private static readonly string compressionMarker = @"::lz4::";
        private static readonly int markerLen = compressionMarker.Length; 

        // Decompress data that was LZ4 compressed and prefixed with the compression marker
        public static string DecompressStringLZ4(string data)  
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            if (data.StartsWith(compressionMarker))
            {
                var noMarker = data.Remove(0, markerLen);
                // Base64 never contains ':', so splitting yields exactly the length and the
                // payload.
                var parts = noMarker.Split(new[] {':'});
                var originalSize = Int32.Parse(parts[0]);
                var compressed = parts[1];

                ILZ4Decompressor decompressor = LZ4DecompressorFactory.CreateNew();

                var compressedBytes = Convert.FromBase64String(compressed);
                // The output buffer must match the original size exactly, because
                // DecompressKnownSize relies on it.
                var decompressedBytes = new byte[originalSize];

                decompressor.DecompressKnownSize(compressedBytes, decompressedBytes, originalSize);

                var ret = System.Text.Encoding.UTF8.GetString(decompressedBytes);
                return ret;
            }
            
            // No compression data marker found, return as is.
            return data;
        }

        /// <summary>
        /// Splits a string using Utils.delimiters. Should always use this method so we can easily change
        /// the delimiter in the future.
        /// </summary>
        /// <param name="str">The string to split</param>
        /// <returns>The split string</returns>
        private static char[] delimiters = new [] {','};
        public static string[] DefaultSplit(this string str)
        {
            return str.Split(delimiters);
        }

        /// <summary>
        /// Does the same as DefaultSplit but handles interned strings
        /// </summary>
        /// <returns>The split intered string</returns>
        public static string[] DefaultSplit(this Zenmetor.StringInterning.InternedString str)
        {
            return ((string)str).Split(delimiters);
        }

        /// <summary>
        /// Gets the center of the 4 rectangle corners
        /// </summary>
        /// <param name="corners">The corners from getWorldCorners</param>
        /// <returns>The center of the corners</returns>
        public static Vector3 GetCenterOfCorners(Vector3[] corners)
        {
            // Assumes corners[0] and corners[2] are opposite corners, as in NGUI's worldCorners
            // order.
            return corners[0] + (corners[2] - corners[0]) * 0.5f;
        }

        /// <summary>
        /// Follows the patterns from Unity3D's Math.Clamp() to add support for long
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static long LongClamp(long value, long min, long max)
        {
            if (value > max)
            {
                return max;
            }
            if (value < min)
            {
                return min;
            }
            return value;
        }

        /// <summary>
        /// Follows the ways of Unity3D's Math.Min() and extends support of it to Long
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns>The minimum number</returns>
        public static long LongMin(long a, long b)
        {
            return a < b ? a : b;
        }

        /// <summary>
        /// Follows the ways of Unity3D's Math.Max() and extends support of it to Long
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns>The maximum number</returns>
        public static long LongMax(long a, long b)
        {
            return a > b ? a : b;
        }

        /// <summary>
        /// Returns a pseudo-random long number between min (inclusive) and max (exclusive)
        /// </summary>
        /// <param name="min">The lower bound - inclusive</param>
        /// <param name="max">The upper bound - exclusive</param>
        /// <returns></returns>
        public static long LongRandom(long min, long max)
        {
            // A new System.Random seeded from the clock on every call, so calls in quick
            // succession can return the same value.
            var rnd = new System.Random();
            var buf = new byte[8];
            rnd.NextBytes(buf);
            long longRand = BitConverter.ToInt64(buf, 0);
            // The remainder is taken before Abs, so the result stays within [min, max) when max is
            // greater than min; max equal to min divides by zero.
            return (Math.Abs(longRand % (max - min)) + min);
        }
    }
}
