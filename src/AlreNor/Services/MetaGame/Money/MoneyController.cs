using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Money
{
    /// <summary>
    /// The player's balance per currency, kept on the device.
    /// </summary>
    public static class MoneyController
    {
        private const string CACHE_KEY = "WALLET";

        public static Wallet GetWallet()
        {
            return DataCache.GetOne<Wallet>(CACHE_KEY) ?? new Wallet();
        }

        /// <summary>
        /// Takes amount from the wallet; rejects, taking nothing, when the balance is short, and always in
        /// CURRENCY.IAP: no app store runs here, so a store payment is unpaid.
        /// </summary>
        public static IPromise<Wallet> Pay(CURRENCY currency, int amount)
        {
            if (currency == CURRENCY.IAP)
                return Promise<Wallet>.Rejected(new AlreNorError(ERROR_STATUS.BAD_REQUEST, "IAP is not actived: " + amount + " unpaid"));
            Wallet wallet = GetWallet();
            if (wallet.Get(currency) < amount)
                return Promise<Wallet>.Rejected(new AlreNorError(ERROR_STATUS.BAD_REQUEST, "Not enough " + currency + " to pay " + amount));
            return Promise<Wallet>.Resolved(Credit(currency, -amount));
        }

        internal static Wallet Credit(CURRENCY currency, int amount)
        {
            Wallet wallet = GetWallet();
            wallet.Balances.Add(currency.ToString(), wallet.Get(currency) + amount);
            DataCache.CacheOne(CACHE_KEY, wallet);
            return wallet;
        }
    }

    /// <summary>
    /// The balances by currency name.
    /// </summary>
    public class Wallet : JSONBasedClass
    {
        internal JSONObject Balances { get; private set; } = new JSONObject();

        public int Get(CURRENCY currency)
        {
            return Balances[currency.ToString()];
        }

        public override void Init(JSONObject json)
        {
            Balances = json;
        }

        public override JSONObject ToJSON()
        {
            return Balances;
        }
    }
}
