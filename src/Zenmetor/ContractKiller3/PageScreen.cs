/*
 * A tabbed screen base class that shows one of its Pages at a time. OnSelectTab resolves the page
 * from the tab's GameObject, records its name and passes it to Select, which hides every page and
 * activates the chosen one. While the screen is active, a TabControl.OnSelected subscription
 * records the last selected tab button; OnDeactivate removes that subscription.
 */
using System.Collections.Generic;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public abstract class PageScreen : BaseScreen
  {
    public TabControl TabControl = null;
    public List<ScreenPage> Pages = null;

    protected ScreenPage _activePage;
    protected TabButton _currentTabButton;

    protected string _pageName = string.Empty;

    /// <summary>
    /// Subclasses override this to refuse switching to a page.
    /// </summary>
    public virtual bool IsPageContentAvalaible(ScreenPage page)
    {
      return true;
    }

    public void OnSelectTab(GameObject pageGo)
    {
      ScreenPage screenPage = pageGo.GetComponent<ScreenPage>();
      _pageName = screenPage.GetPageName();
      Select(screenPage);
    }

    protected override void OnActivate()
    {
      base.OnActivate();
      DisableAllPages();
      TabControl.OnSelected += SaveCurrentTabButton;
    }

    protected override void OnDeactivate()
    {
      base.OnDeactivate();
      TabControl.OnSelected -= SaveCurrentTabButton;
    }

    protected virtual void Select(ScreenPage page)
    {
      // Since && binds tighter than ||, the availability check applies only to a different page.
      // The current page is re-shown without that check when it is inactive in the hierarchy, e.g.
      // after DisableAllPages in OnActivate.
      if (_activePage != page && IsPageContentAvalaible(page) || _activePage == page && !page.gameObject.activeInHierarchy)
      {
        if (_activePage != null)
        {
          // Navigation analytics are skipped only while no page has been selected yet.
          Env.gameAnalytics.NAV__NAVIGATION(GetScreenName());
        }
        _activePage = page;
        DisableAllPages();
        page.Activate();
      }
    }

    protected void EnableAllPages()
    {
      foreach (var page in Pages)
      {
        page.Activate();
      }
    }

    protected void DisableAllPages()
    {
      foreach (var page in Pages)
      {
        page.Deactivate();
      }
    }

    protected void SetEnableTabButtons(bool enable)
    {
      foreach (var button in TabControl.Items)
      {
        SetEnableTabButton(enable, button);
      }
    }

    protected void SetEnableTabButton(bool enable, TabButton tabButton)
    {
      // Every UIButton component on the tab is switched, not just the first.
      var buttons = tabButton.GetComponents<UIButton>();
      foreach (var button in buttons)
      {
        button.SetEnabled(enable);
      }
    }

    private void SaveCurrentTabButton(TabButton button)
    {
      this._currentTabButton = button;
    }
  }
}
