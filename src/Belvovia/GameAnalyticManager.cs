/*
 * Reports currency gains to GameAnalytics as Source resource events, passing each object argument
 * as its ToString text.
 */
using GameAnalyticsSDK;

namespace Belvovia {
public class GameAnalyticManager : MonoBehaviourSingleton<GameAnalyticManager>
{

	public void AnalyzeCurrencyGain(object currency, float amount, object itemType, object itemId)
	{
		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, currency.ToString(),amount,itemType.ToString(), itemId.ToString());
	}

}
}
