using System;
using System.Linq;
using UnityEngine;
using Object=UnityEngine.Object;
#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// This is a frame-by-frame animation. It has the list of frames, each consiting of the game object and 
    /// number of frames to show it for.
   /// </summary>
   [AddComponentMenu("NGUI/Animation/Frame By Frame")]
   public class UIAnimationFrameByFrame: UIAnimation
   {
       [Serializable]
       public class Frame
       {
           public GameObject gameObject;
           public int        framesToShow = 1;
       };

       public Frame[] frames;

       private int _currentFrame;
       private int _totalFrames;

       protected override void OnPlay()
       {
           _totalFrames = frames.Select(f => f.framesToShow).Sum();
           Array.ForEach(frames, f => f.gameObject.SetActive(false));
           _currentFrame = -1;
       }
       
       protected override void OnUpdate(float factor)
       {
   		   int pos = Mathf.RoundToInt(Mathf.Lerp(1, _totalFrames, factor));
           for (int i = 0; i < frames.Length; ++i)
           {
               pos -= frames[i].framesToShow;
               if (pos <= 0)
               {
                   if (_currentFrame != i)
                   {
                       ToggleFrame(_currentFrame, false);
                       ToggleFrame(i, true);
                       _currentFrame = i;
                   }
                   break;
               }
           }
       }
       
       private void ToggleFrame(int i, bool toggle)
       {
           if (i >= 0 && i < frames.Length)
           {
               frames[i].gameObject.SetActive(toggle);
           }
       }
       
       protected override void OnStop()
       {
           Array.ForEach(frames, f => f.gameObject.SetActive(false));
       }
   }
}
