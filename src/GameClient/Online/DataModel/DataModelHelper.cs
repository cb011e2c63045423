/*
 * Maps pack type values from two sources onto EProductType; both helpers return undefined for any
 * value they do not list.
 */
using HFXOnline.Houston.DataModel;

namespace GameClient.Online.DataModel
{
    internal static class DataModelHelper
    {
        /// <summary>
        /// Numeric codes: 1 gives consumable, 2 gives durable, and anything else, such as 0 or 3,
        /// stays undefined.
        /// </summary>
        public static EProductType ProductTypeFromRemotePackType(int remotePackType)
        {
            EProductType productType = EProductType.undefined;
            switch (remotePackType)
            {
            case 1:
                productType = EProductType.consumable;
                break;
            case 2:
                productType = EProductType.durable;
                break;
            }
            return productType;
        }

        /// <summary>
        /// Same mapping for the store data enum; pack types other than consumable and durable yield
        /// undefined.
        /// </summary>
        public static EProductType ProductTypeFromHoustonPackType(StoreData.EPackType houstonPackType)
        {
            EProductType productType = EProductType.undefined;
            switch (houstonPackType)
            {
            case StoreData.EPackType.ePack_Consumable:
                productType = EProductType.consumable;
                break;
            case StoreData.EPackType.ePack_Durable:
                productType = EProductType.durable;
                break;
            }
            return productType;
        }
    }
}
