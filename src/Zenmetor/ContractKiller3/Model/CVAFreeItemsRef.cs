/*
 * An offer entry with no fields beyond those of CVAOfferRef.
 */
namespace Zenmetor.ContractKiller3.Model 
{
    public class CVAFreeItemsRef : CVAOfferRef 
    {
	    public CVAFreeItemsRef()
	    {
	    }
    }
}
