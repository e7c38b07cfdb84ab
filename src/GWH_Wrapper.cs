using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton set up once through Init; Instance stays null until Init has run, so callers must not
/// read it earlier.
/// </summary>
public class GWH_Wrapper
{
    private static GWH_Wrapper _instance;

    public List<string> processingSub = new List<string>();

    public static GWH_Wrapper Instance
    {
        get
        {
            return _instance;
        }
    }

    public static void Init(string telbetoID)
    {
        // A second Init call does nothing, so a different telbetoID passed later is ignored.
        if (_instance == null)
        {
            Debug.Log("DDD: External Files Path " + AJavaTools.GameInfo.GetExternalFilesPath());
            _instance = new GWH_Wrapper();
            GWalletHelper.Init(Zenmetor.ContractKiller3.EnvComponent.Instance.gameObject, telbetoID);
        }
    }
}
