/*
 * Reply to IAP validation, saying whether to finalize the purchase, whether it was consumed, and
 * an error type; ToString formats all three with the runtime type.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class IAPResponse: BaseResponse
{
	public bool shouldFinalize;
	public bool consumed;
	
	public zenmetor.Telbeto.ErrorType errorType;

	public override string ToString()
	{
		return string.Format("Type: {0}, ShouldFinalize: {1}, Consumed: {2}, ErrorType: {3}",this.GetType(),this.shouldFinalize,this.consumed,this.errorType);
	}
}



}
