using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.UIAnimation;

namespace Tests.NGUI
{
    public class UIControlTests
    {
        // The step-marked slider keeps its value inside its constraints and on its marked steps.
        [Fact]
        public void StepMarkSliderClampsToItsRangeThenSnapsToTheMarkedSteps()
        {
            var slider = new GameObject("slider").AddComponent<StepMarkSlider>();
            slider.SetConstraints(0.25f, 0.75f);
            slider.markedSteps = 4;

            slider.value = 0.6f;
            Assert.Equal(0.5f, slider.value);
            slider.value = 0.95f;
            Assert.Equal(0.75f, slider.value);
            slider.value = 0.05f;
            Assert.Equal(0.25f, slider.value);
        }

        // A toggle's colour follows its value once it changes, through the toggle's change handlers.
        [Fact]
        public void ToggleColorRepaintsItsWidgetWhenTheToggleIsClicked()
        {
            var go = new GameObject("toggle");
            var toggle = go.AddComponent<UIToggle>();
            var widget = go.AddComponent<UIWidget>();
            var toggleColor = go.AddComponent<UIToggleColor>();
            toggleColor.Widget = widget;
            toggleColor.ColorOn = Color.green;
            toggleColor.ColorOff = Color.red;

            go.SendMessage("OnClick");
            Assert.Equal(Color.green, widget.color);
            go.SendMessage("OnClick");
            Assert.Equal(Color.red, widget.color);
        }

        // A slider's value animation, set up and played in one chain, moves the slider's value to
        // its target over its duration.
        [Fact]
        public void ASlidersValueAnimationSetUpAndPlayedInOneChainMovesItsValue()
        {
            var slider = new GameObject("slider").AddComponent<UISlider>();
            var move = slider.gameObject.AddComponent<UIAnimationCustomFieldFloat>();
            move.Setup(slider, "value", 0f, 1f, 0f, 0.5f, Interpolators.EasingType.Linear).ForcePlay();
            Tests.Social.Frames.RunUntil(() => move.IsFinished(), 60);
            Assert.Equal(1f, slider.value);
        }

        // A clan war cell's bridges, hidden while its info popup holds the cell, come back as they
        // were when it returns them: the active bridge shows again, the other stays hidden.
        [Fact]
        public void ACellsSuppressedBridgesAreRestored()
        {
            var bridges = new GameObject("Bridges").AddComponent<BridgesVisualController>();
            bridges.bridges = new[] { new GameObject("0"), new GameObject("1") };
            bridges.SetBridge(1);
            bridges.SuppressBridges();
            Assert.False(bridges.bridges[1].activeSelf);
            bridges.RestoreBridges();
            Assert.Equal(new[] { false, true }, bridges.bridges.Select(b => b.activeSelf));
        }
    }
}
