/*
 * Reports the purchase of ad removal as a parameterless analytics event.
 */
namespace AlreNor.Services.ExternalServices.Analytics{
    public class IAPEvents{

        public static void BuyNoAds(){
            AnalyticsCenter.SendEvent("buy no ads");
        }
        
    }

}
