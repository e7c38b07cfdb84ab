/*
 * Builds a TabControl with two TabButton children, each with an NGUI UIButton, and a
 * TabPageSwitcher holding one page per tab. It then sends OnClick messages as a click would and
 * checks the selection and which page is shown.
 */
using NGUIControlsLibrary;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Menus
{
    public class TabControlTests
    {
        // A tabbed panel (TabPageSwitcher on a TabControl) opens its first tab's page, and a click on
        // another tab's button selects that tab and shows its page alone.
        [Fact]
        public void ClickingATabShowsItsPageAndSelectsOnlyThatTab()
        {
            var root = new GameObject("tabs");
            var first = new GameObject("first").AddComponent<TabButton>();
            var second = new GameObject("second").AddComponent<TabButton>();
            first.gameObject.AddComponent<UIButton>();
            second.gameObject.AddComponent<UIButton>();
            first.transform.parent = root.transform;
            second.transform.parent = root.transform;
            var firstPage = new GameObject("firstPage");
            var secondPage = new GameObject("secondPage");

            var tabs = root.AddComponent<TabControl>();
            tabs.InitiallySelectedItem = first;
            var switcher = root.AddComponent<TabPageSwitcher>();
            // Pages pair with tabs by order, so the first page belongs to the first child button.
            switcher.tabPages.Add(firstPage);
            switcher.tabPages.Add(secondPage);
            // The first selection is made only once frames run, so up to 3 frames are stepped
            // until a selection exists.
            Frames.RunUntil(() => tabs.SelectedItem != null, 3);

            Assert.Same(first, tabs.SelectedItem);
            Assert.True(firstPage.activeSelf);
            Assert.False(secondPage.activeSelf);

            second.gameObject.SendMessage("OnClick");
            Assert.Same(second, tabs.SelectedItem);
            Assert.True(second.IsSelected);
            Assert.False(first.IsSelected);
            Assert.False(firstPage.activeSelf);
            Assert.True(secondPage.activeSelf);

            // A disabled control keeps its selection.
            tabs.IsEnabled = false;
            // While IsEnabled is false, a click on first leaves second selected.
            first.gameObject.SendMessage("OnClick");
            Assert.Same(second, tabs.SelectedItem);
        }
    }
}
