using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// This animation fires events when it is played on 
  /// target time.
  /// </summary>
  public class UIAnimationEvents : UIAnimation
  {
    class EventData
    {
      public void Fire()
      {
        if (action != null) action();
      }

      public Action action;
      public float moment;
    }

    readonly List<EventData> _events = new List<EventData>();

    /// <summary>
    /// Adds an action to a list of events that could be played in this animation
    /// </summary>
    /// <param name="moment">position in time 0..1.0</param>
    /// <param name="action">action to fire</param>
    public UIAnimationEvents AddEvent(float moment, Action action)
    {
      // Moments are kept as given; order is fixed only at play time.
      _events.Add(new EventData {action = action, moment = moment});
      return this;
    }

    /// <summary>
    /// Clears all added events.
    /// </summary>
    public UIAnimationEvents ClearEvents()
    {
      _events.Clear();
      return this;
    }

    private List<EventData> _eventQueue;

    protected override void OnPlay()
    {
      // A fresh sorted copy per play lets events fire again on replay while the registered list
      // stays untouched.
      _eventQueue = _events.OrderBy(e => e.moment).ToList();
    }

    protected override void OnUpdate(float factor)
    {
      // A frame that jumps past several moments fires all of them in order; moments at or below 0
      // fire on the first update.
      while (_eventQueue.Count > 0)
      {
        var first = _eventQueue.First();
        if (factor >= first.moment)
        {
          first.Fire();
          _eventQueue.RemoveAt(0);
        }
        else
        {
          break;
        }
      }
    }
  }
}
