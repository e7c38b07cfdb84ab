/*
 * Limits how many AI units can do one kind of action at once by lending numbered tickets from a
 * fixed pool. The constructor makes size tickets and shuffles them into the free list. GetTicket
 * removes the first free ticket whose own cooldown has passed, as long as the pool-wide cooldown
 * since the last grant has also passed, and stamps the grant time. A ticket goes back to the free
 * list only through its Return, which stamps the return time its cooldown is measured from.
 * DebugOnGUI draws one bar per ticket plus an overlay for the global cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI
{
  public class TicketPool : ITicketPool
  {
    /// <summary>
    /// Ticket lent out by the pool; the callback given at construction puts it back into the owning
    /// pool's free list.
    /// </summary>
    private class TicketImpl : ITicket
    {
      /// <summary>
      /// Time.time of the last Return; starts at 0, so a fresh ticket counts as returned at time 0
      /// and is not eligible until Time.time exceeds the ticket cooldown.
      /// </summary>
      public float returnTimeStamp;

      private System.Action<TicketImpl> _onReturn;

      public TicketImpl( int number, System.Action<TicketImpl> onReturn )
      {
        this.number = number;
        _onReturn = onReturn;
      }

      public void Return()
      {
        // Stamped before the callback so the ticket is already in cooldown when it re-enters the
        // free list.
        returnTimeStamp = Time.time;
        if ( _onReturn != null )
        {
          _onReturn( this );
        }
      }

      /// <summary>
      /// Index given at construction, 0 to size - 1; DebugOnGUI uses it to keep each ticket in a
      /// fixed bar slot despite the shuffle.
      /// </summary>
      public int number
      {
        get;
        private set;
      }
    }

    private float _ticketCooldown;
    private float _globalCooldown;
    private int _totalTicketsCount;
    private float _lastTicketAcquiredTimeStamp;
    private List<TicketImpl> _freeTickets;
    private GUISkin _mySkin;
    private Texture2D _texFree;
    private Texture2D _texBusy;
    private Texture2D _texBack;
    private Texture2D _texFront;

    public TicketPool( int size, float ticketCooldown, float globalCooldown )
    {
      _ticketCooldown = ticketCooldown;
      _globalCooldown = globalCooldown;
      _freeTickets = new List<TicketImpl>( size ); 
      List<TicketImpl> transitList = new List<TicketImpl>( size );
      for ( int i = 0; i < size; i++ )
      {
        TicketImpl newTicket = new TicketImpl( i, OnReturnTicket );
        transitList.Add( newTicket );
      }
      // Moves tickets to the free list in random order, taking a random remaining one each pass,
      // so the first ticket found is not always number 0.
      while ( transitList.Count > 0 )
      {
        int pickIndex = UnityEngine.Random.Range( 0, transitList.Count );
        _freeTickets.Add( transitList[ pickIndex ] );
        transitList.RemoveAt( pickIndex );
      }
    
      // Kept separately because the free list shrinks while tickets are out.
      _totalTicketsCount = _freeTickets.Count;
    }
    
    /// <summary>
    /// Automatically rises time stamp for global cooldown.
    /// </summary>
    public ITicket GetTicket()
    {
      return GetTicket( 0.0f );
    }

    /// <summary>
    /// priority01 shortens only the global cooldown; a null result means no ticket qualified, and
    /// nothing changes then.
    /// </summary>
    public ITicket GetTicket( float priority01 )
    {
      TicketImpl ticket = FindTicket( priority01 );
      if ( ticket != null )
      {
        _freeTickets.Remove( ticket );
        _lastTicketAcquiredTimeStamp = Time.time;
      }
      return ticket;
    }

    /// <summary>
    /// Same test as GetTicket, but it neither takes the ticket nor moves the global time stamp.
    /// </summary>
    public bool CheckTicket( float priority01 )
    {
      return FindTicket( priority01 ) != null;
    }

    private TicketImpl FindTicket( float priority )
    {
      priority = Mathf.Clamp01( priority );
      // The global wait is scaled by 1 - priority: with a 0.5 s global cooldown, priority 0.6
      // needs 0.2 s since the last grant and priority 1 needs none.
      if ( Time.time < _lastTicketAcquiredTimeStamp + _globalCooldown * ( 1.0f - priority ) )
      {
        return null;
      }
      float edgeTime = Time.time - _ticketCooldown;
      // A ticket qualifies only if it was returned strictly more than _ticketCooldown ago. Find
      // yields the first such ticket in list order, and returned tickets are appended at the end.
      return _freeTickets.Find( t => t.returnTimeStamp < edgeTime );
    }

    private void OnReturnTicket( TicketImpl returnedTicket )
    {
      _freeTickets.Add( returnedTicket );
    }

    public void DebugOnGUI( Rect screenRect )
    {
      // we need some textures for bars demonstration
      if ( _mySkin == null )
      {
        // The skin and 1x1 textures are built lazily on the first call and reused after that.
        _mySkin = UnityEngine.Object.Instantiate( GUI.skin ) as GUISkin;
        // _texBack shows scope of cooldown time boundaries, equals cooldown
        _texBack = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
        _texBack.SetPixel( 0, 0, new Color( 0.9f, 0.9f, 0.9f, 0.9f ) );
        _texBack.Apply();
        // for good ticket when it's ready to be taken
        _texFree = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
        _texFree.SetPixel( 0, 0, new Color( 0.2f, 0.5f, 0.2f, 0.7f ) );
        _texFree.Apply();
        _texBusy = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
        _texBusy.SetPixel( 0, 0, new Color( 0.5f, 0.2f, 0.2f, 0.7f ) );
        _texBusy.Apply();
        // this thing is a global pool cooldown filter - we can't take any (even available) tickets until cooldown passed
        _texFront = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
        _texFront.SetPixel( 0, 0, new Color( 0.5f, 0.2f, 0.2f, 0.3f ) );
        _texFront.Apply();
      }

      GUISkin wasSkin = GUI.skin;
      GUI.skin = _mySkin;
      // The row is split into equal slots, one per ticket.
      float labelWidth = screenRect.width / _totalTicketsCount;
      Rect barRect;
      for ( int i = 0; i < _totalTicketsCount; i++ )
      {
        barRect = new Rect( screenRect.x + labelWidth * i + 1.0f, screenRect.y + 1.0f, labelWidth - 2, screenRect.height - 2 );
        GUI.DrawTexture( barRect, _texBack );
        barRect.x += 1.0f;
        barRect.width -= 2.0f;
        barRect.y += 1.0f;
        barRect.height -= 2.0f;
        TicketImpl ticket = _freeTickets.Find( t => t.number == i );
        if ( ticket != null )
        {
          GUI.DrawTexture( barRect, _texFree );
          float freeTime = 0.0f;
          if ( _ticketCooldown > float.Epsilon )
          {
            // Fraction of the ticket cooldown elapsed since return, e.g. a 1 s cooldown with the
            // ticket returned 0.25 s ago gives 0.25.
            freeTime = Mathf.Clamp01( ( Time.time - ticket.returnTimeStamp ) / _ticketCooldown );
          }
          if ( freeTime > float.Epsilon )
          {
            // The red overlay covers the share still in cooldown: at 0.25 elapsed it starts a
            // quarter of the way in and spans the remaining 75 percent.
            barRect.x = barRect.x + barRect.width * freeTime;
            barRect.width *= (1.0f - freeTime);
            GUI.DrawTexture( barRect, _texBusy );
          }
        }
        else
        {
          GUI.DrawTexture( barRect, _texBusy );
        }
      }
      float timeToGlobalFree = 0.0f;
      if ( _globalCooldown > float.Epsilon )
      {
        // Same fraction for the global cooldown, drawn as a translucent overlay over the
        // not-yet-elapsed part of the whole row.
        timeToGlobalFree = Mathf.Clamp01( ( Time.time - _lastTicketAcquiredTimeStamp ) / _globalCooldown );
      }
      if ( timeToGlobalFree > float.Epsilon )
      {
        screenRect.x = screenRect.x + screenRect.width * timeToGlobalFree;
        screenRect.width *= ( 1.0f - timeToGlobalFree );
        GUI.DrawTexture( screenRect, _texFront );
      }

      // Restores the skin that was active before this call.
      GUI.skin = wasSkin;
    }
  }
}
