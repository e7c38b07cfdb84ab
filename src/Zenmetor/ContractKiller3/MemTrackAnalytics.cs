/*
 * Reports device memory use to game analytics in three ways: a periodic MEM_TRACK event driven by
 * Update, an on-demand CLEAR_CACHE event, and a WARN event on memory warnings. Each event carries
 * used and total KB, device model, navigation origin and session data. StartUp defers Init until
 * the reference data is assigned, and Update does nothing until Init has run. The global warning
 * count is kept in PlayerPrefs.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenmetor.GameplayUtils;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Platform;

namespace Zenmetor.ContractKiller3 {

public class MemTrackAnalytics {

  // - - - private consts - - -
  const string GMW_PREF_KEY = "Analytics_GMW";
  const string REF_KEY_ANALYTICS_MEM_TRACK_PERIOD_SEC = "analytics_mem_track_period_sec";
  const string REF_KEY_ANALYTICS_MEM_TRACK_THROTTLED = "analytics_mem_track_throttled";
  const string REF_KEY_ANALYTICS_MEM_WARN_THROTTLED = "analytics_mem_warn_throttled";
  
  
  public void StartUp() {
    Env.referenceAssigned += Init;
  }
  
  
  public void ShutDown() {
    Env.referenceAssigned -= Init;
    // Clearing the flag makes Update return early until Init runs again.
    _inited = false;
  }
  
  
  public void APP__CLEAR_CACHE() {
    int usedKB;
    GetMemPercent(out usedKB);
    Env.gameAnalytics.LogEvent("APP", "CLEAR_CACHE", string.Empty, string.Empty, null, null, GetMemTrackData(usedKB));
  }
  
  
  public void Update() {
    if(!_inited || _memTrackThrottled)
      return;
    
    float deltaT = Time.realtimeSinceStartup - _startTime;
    if(deltaT >= _period) {
      // Advancing by one period instead of resetting to now keeps a fixed cadence. After a stall
      // each Update fires at most once, so missed periods are caught up over later frames: with a
      // period of 60 and a gap of 130, it fires, the gap drops to 70, and it fires again.
      _startTime += _period;
      APP__MEM_TRACK();
    }
  }
  
  
  private void APP__MEM_TRACK() {
    int usedKB;
    int memPercent = GetMemPercent(out usedKB);
    Env.gameAnalytics.LogEvent("APP", "MEM_TRACK", string.Empty, "MEM_TRACK", memPercent, null, GetMemTrackData(usedKB));
  }

  private void APP__MEM_TRACK_WARN() {
    _sessionMemWarns++;
    _globalMemWarns++;
    // The threshold starts at 0, so the first warning is always reported. Later warnings are
    // reported only once the session count reaches the recomputed threshold.
    if(_sessionMemWarns < _sessionMemWarnsThreshold)
      return;
    
    // The global count is written to prefs only when a warning is reported.
    CommitTotalMemWarnsToPrefs();
    _sessionMemWarnsThreshold = Math.Round32ToNextPowerOfTwo((uint)(_sessionMemWarns + 1));
    
    int usedKB;
    int memPercent = GetMemPercent(out usedKB);
    Env.gameAnalytics.LogEvent("APP", "MEM_TRACK", "WARN", "MEM_TRACK", memPercent, null, GetMemWarndata(usedKB));
  }
  
  private void Init() {
    // A shift by 10 multiplies by 1024, so 4096 becomes 4194304.
    _totalMemKB = SystemInfo.systemMemorySize << 10; // SystemMemorySize is in MB
    _totalKBStr = _totalMemKB.ToString();
    _deviceVersion = SystemInfo.deviceModel;
    _globalMemWarns = GetGlobalMemWarns();

    _period = RefUtils.GetIntOrDefault(Env.play.reference, REF_KEY_ANALYTICS_MEM_TRACK_PERIOD_SEC, 60);
    _memTrackThrottled = RefUtils.GetBoolOrDefault(Env.play.reference, REF_KEY_ANALYTICS_MEM_TRACK_THROTTLED, false);
    _memWarnThrottled = RefUtils.GetBoolOrDefault(Env.play.reference, REF_KEY_ANALYTICS_MEM_WARN_THROTTLED, false);

    if(!_memWarnThrottled)
      Events.onReceivedMemoryWarning += APP__MEM_TRACK_WARN;

    // Backdating by one period makes the first Update after Init send an event at once.
    _startTime = Time.realtimeSinceStartup - _period;
    _inited = true;
  }

  private int GetMemPercent(out int usedKB) {
    usedKB = NativeUtils.GetCurrentMemoryBytes() >> 10;
    // The result is -1 when total memory is unknown. For example, 1048576 KB used out of 4194304
    // gives 25.
    return _totalMemKB > 0 ? Mathf.RoundToInt(100f * ((float)usedKB / (float)_totalMemKB)) : -1;
  }
  
  private Dictionary<string, string> GetMemTrackData(int usedMem) {
    Dictionary<string, string> data = new Dictionary<string, string> {
      {"device_version", _deviceVersion},
      {"used_mem", usedMem.ToString()},
      {"total_mem" , _totalKBStr},
      {"origin" , Analytics.Calculator.GetOriginNavigation()}
    };

    Analytics.Data.AddSessionCountToData(data);
    Analytics.Data.AddSessionDurationToData(data);

    return data;
  }
  
  private Dictionary<string, string> GetMemWarndata(int usedMem) {
    Dictionary<string, string> data = GetMemTrackData(usedMem);
    // The warn payload is the track payload plus the session and global counts.
    data["smw"] = _sessionMemWarns.ToString();
    data["gmw"] = _globalMemWarns.ToString();
    return data;
  }
  
  private int GetGlobalMemWarns() {
    return PlayerPrefs.GetInt(GMW_PREF_KEY, 0);
  }
  
  private void CommitTotalMemWarnsToPrefs() {
    PlayerPrefs.SetInt(GMW_PREF_KEY, _globalMemWarns);
  }

  // - - - private class members - - -
  private float _startTime;
  private float _period;
  private bool _memTrackThrottled;
  private bool _memWarnThrottled;
  private int _totalMemKB;
  private string _totalKBStr;
  private string _deviceVersion;
  private uint _sessionMemWarnsThreshold;
  private int _sessionMemWarns;
  private int _globalMemWarns;
  private bool _inited;
}
}
