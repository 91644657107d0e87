namespace Braribex.Magnet.Apis
{
    // Pages of the store client that can be shown.
    public enum PageType
    {
        /// <summary>
        /// Values follow declaration order. Inserting a member shifts the numbers of those after
        /// it.
        /// </summary>
        AccountProfile,
        Infinity,
        MyPayment,
        Redeem,
        StoreAppDetail,
        SubscriptionHome,
        SubscriptionPay,
        Wallet
    }
}
