using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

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
    }
}
