// Stands in for the maker's native plugin wrapper AAds_Wrapper (video ads and offers): see README.md. No ad is ever available.
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

/// <summary>
/// Preloads and shows the ads the game asks for. With no ad network here nothing loads, so no
/// video is ever ready and nothing is shown.
/// </summary>
public class AAds_Wrapper
{
    private static AAds_Wrapper _instance;

    /// <summary>Set by the game when the player asks for a video offer.</summary>
    public static bool buttonCVAPressed;

    public static AAds_Wrapper Instance
    {
        get
        {
            if (_instance == null)
                _instance = new AAds_Wrapper();
            return _instance;
        }
    }

    public void AAdsInitWithUserId()
    {
    }

    public bool IsTapJoyClientSide()
    {
        return false;
    }

    public void PreloadVideoAd(string zoneId)
    {
    }

    public void PreloadCurrentMissionCVAs(CVAOfferRef offer)
    {
    }

    public bool IsVideoAdPreloaded(string zoneId)
    {
        return false;
    }

    public void ShowCVAVideoAd(InternedString offerId, string zoneId)
    {
    }

    public void ShowPlacementAd(string placement)
    {
    }

    public void ShowOrHideGifting(bool show)
    {
    }

    public void LaunchFreeCredits()
    {
    }

    public void showDirectFreeVideos()
    {
    }
}
