/*
 * Serializable clan inventory holding countable item balances keyed by id, a list of owned base
 * maps, the id of the equipped base map and a string-to-string defenders setup. Owned maps gate
 * equipping: CanEquipMapToBase and EquipMapToBase accept only an owned map that isn't already
 * equipped, while SetEquippedBaseMap and the other setters replace state with no checks. Getters
 * hand out the live collections, so callers' edits change this inventory directly.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
  [Serializable]
  public class ClanInventoryData
  {
    /// <summary>
    /// Nested logger singleton registered under its own fixed logger name.
    /// </summary>
    public class Logger : LoggerSingleton< Logger >
    {
      public Logger()
      {
        SetLoggerName( "GlobalLogger.ClanState.Inventory" );
      }
    }

    [SerializeField]
    private Dictionary<string, long> _countableItems = new Dictionary<string, long>();

    [SerializeField]
    private string _equippedBaseMap = String.Empty;

    [SerializeField]
    private Dictionary<string, string> _mapDefendersSetup = new Dictionary<string, string>();

    [SerializeField]
    private List<string> _baseMaps = new List<string>();

    public void ClearCountable()
    {
      // Keys are copied into a new list first, so the loop writes values without enumerating the
      // dictionary it changes; entries are kept at zero rather than removed.
      var keys = new List<string>( _countableItems.Keys );
      foreach ( var key in keys )
      {
        _countableItems[ key ] = 0L;
      }
    }

    public void AddCountableItem( string id, long amount )
    {
      // A new id starts at the given amount; an existing one is incremented, e.g. 5 then
      // AddCountableItem(id, 3) gives 8.
      if ( _countableItems.ContainsKey( id ) )
      {
        _countableItems[ id ] += amount;
      }
      else
      {
        _countableItems.Add( id, amount );
      }
    }

    public long GetCountableItemsCount( string id )
    {
      long count = 0L;
      // TryGetValue leaves count at 0 for an unknown id, so absent items read as zero.
      _countableItems.TryGetValue( id, out count );
      return count;
    }

    public void ConsumeCountableItem( string id, long count )
    {
      // Uses the indexer, so an id never added throws KeyNotFoundException; the balance is not
      // checked before subtracting.
      _countableItems[ id ] -= count;
    }

    public Dictionary< string, long > GetCountableItems()
    {
      return _countableItems;
    }

    public void SetCountableItems( Dictionary<string, long> countableItems )
    {
      _countableItems = countableItems;
    }

    public bool HasBaseMap( string id )
    {
      return _baseMaps.Contains( id );
    }

    public bool CanBaseMapBeAdded( string id )
    {
      return HasBaseMap( id ) == false;
    }

    public void AddBaseMap( string id )
    {
      // Adds without a duplicate check; CanBaseMapBeAdded is the separate check for an id not yet
      // owned.
      _baseMaps.Add( id );
    }

    public List< string > GetBaseMaps()
    {
      return _baseMaps;
    }

    public void SetBaseMaps( List< string > baseMaps )
    {
      _baseMaps = baseMaps;
    }

    public bool CanEquipMapToBase( string id )
    {
      // Re-equipping the current map returns false, and so does any map that isn't in the owned
      // list.
      if ( String.Equals( _equippedBaseMap, id ) )
      {
        return false;
      }

      return HasBaseMap( id );
    }

    public void EquipMapToBase( string id )
    {
      // A refused equip is silent; the equipped map stays unchanged.
      if ( CanEquipMapToBase( id ) )
      {
        _equippedBaseMap = id;
      }
    }

    public string GetEquippedBaseMap()
    {
      return _equippedBaseMap;
    }

    public string GetMapDefendersSetupAttribute() {
      // Returns the equipped base map id itself.
      return GetEquippedBaseMap();
    }

    public void SetEquippedBaseMap( string equippedBaseMap )
    {
      _equippedBaseMap = equippedBaseMap;
    }

    public Dictionary<string, string> GetMapDefendersSetup()
    {
      return _mapDefendersSetup;
    }

    public void SetMapDefendersSetup( Dictionary<string, string> mapDefendersSetup )
    {
      _mapDefendersSetup = mapDefendersSetup;
    }
  }
}
