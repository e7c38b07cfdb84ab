/*
 * Extension helpers that collect UIAnimation components on a MonoBehaviour's GameObject, or also
 * its children, to play, stop, find by id or visit them, plus a Material helper that swaps one
 * shader keyword for another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public static class UIAnimationUtil
    {
        public static void PlayAllUIAnimations(this MonoBehaviour component)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponents<Zenmetor.UIAnimation.UIAnimation>())
                animation.Play();
        }

        /// <summary>
        /// Returns the first match in component order, or null; ids are compared with ==, so a null
        /// id matches animations whose id is null.
        /// </summary>
        public static Zenmetor.UIAnimation.UIAnimation GetUIAnimationById(this MonoBehaviour component, string id)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponents<Zenmetor.UIAnimation.UIAnimation>())
            {
                if (animation.id == id)
                    return animation;
            }
            return null;
        }

        public static void GetAllUIAnimationsById(this MonoBehaviour component, string id, Action<Zenmetor.UIAnimation.UIAnimation> action)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponents<Zenmetor.UIAnimation.UIAnimation>())
            {
                if (animation.id == id)
                    action(animation);
            }
        }

        public static void StopAllUIAnimations(this MonoBehaviour component)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponents<Zenmetor.UIAnimation.UIAnimation>())
                animation.Stop();
        }

        /// <summary>
        /// This overload of GetComponentsInChildren includes the object itself but skips inactive
        /// objects.
        /// </summary>
        public static void PlayAllUIAnimationsInChildren(this MonoBehaviour component)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>())
                animation.Play();
        }

        public static void StopAllUIAnimationsInChildren(this MonoBehaviour component)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>())
                animation.Stop();
        }

        /// <summary>
        /// Visits the object itself and its active children, not only the object's own components.
        /// </summary>
        public static void ForEachUIAnimation(this MonoBehaviour component, Action<Zenmetor.UIAnimation.UIAnimation> action)
        {
            foreach (Zenmetor.UIAnimation.UIAnimation animation in component.gameObject.GetComponentsInChildren<Zenmetor.UIAnimation.UIAnimation>())
                action(animation);
        }

        public static void ToggleKeyword(this Material m, string turnOnKeyword, string turnOffKeyword)
        {
            try
            {
                // Removing before adding means that passing the same keyword for both leaves it
                // enabled; the set also drops duplicate keywords, and the resulting array order is
                // not preserved.
                HashSet<string> stringSet = new HashSet<string>(m.shaderKeywords);
                stringSet.Remove(turnOffKeyword);
                stringSet.Add(turnOnKeyword);
                m.shaderKeywords = stringSet.ToArray<string>();
            }
            catch (Exception ex)
            {
                ADebug.LogError("DDD: UIAnimationUtil.ToggleKeyword error -> " + ex);
            }
        }
    }
}
