/*
 * Turns a shop config dictionary of packs into an array for BoosterShopDialog. Each entry takes
 * its coin price, the count and sale flag of its first purchase entry, and its key as the shop id,
 * in the dictionary's enumeration order.
 */
using Game.Base;
using Game.Base.Boosters;
using Game.Base.Configs;

namespace Game.UI.Dialogs
{
    public class BoosterShopDialogData : IDialogData
    {
        public BoosterType boosterType;
        public BoosterPack[] packs;

        public BoosterShopDialogData(BoosterType boosterType, SerializableDictionary<int, ShopConfig.Pack> boosterPacks)
        {
            this.boosterType = boosterType;
            packs = new BoosterPack[boosterPacks.Count];

            int i = 0;
            foreach (var cfg in boosterPacks)
            {
                // Only purchases[0] is read; any further purchase entries of a pack are ignored.
                packs[i] = new BoosterPack(cfg.Value.priceInCoins, cfg.Value.purchases[0].count, cfg.Value.purchases[0].sale, cfg.Key);
                i++;
            }
        }

        /// <summary>
        /// One pack as displayed: coin price, booster count, sale flag and the shop id used when
        /// buying.
        /// </summary>
        public struct BoosterPack
        {
            public int price;
            public int count;
            public bool sale;
            public int shopId;

            public BoosterPack(int price, int count, bool sale, int shopId)
            {
                this.price = price;
                this.count = count;
                this.sale = sale;
                this.shopId = shopId;
            }
        }
    }
}
