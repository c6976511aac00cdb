/*
 * Shop configuration with fixed prices for single purchases and a two-level map of packs, keyed
 * first by a category string and then by an integer pack id. The category getters index the map
 * directly by constant names. GetBoosterPacks first builds its key from the booster's matching
 * PurchaseType. The CreateDummy methods fill the map with sample packs and take each pack id from
 * idCounter. They add categories with Dictionary.Add, so running one twice on the same instance
 * throws for keys already present.
 */
using UnityEngine;
using Game.Base.Boosters;
using System;

namespace Game.Base.Configs
{
    public class ShopConfig : Config
    {
        /// <summary>
        /// Next pack id. Each dummy builder uses it as the inner key of a new pack and advances it,
        /// so ids keep rising across builder calls.
        /// </summary>
        public int idCounter;

        /// <summary>
        /// The outer key is a category name, such as COINS_PACK_NAME_BASE or a booster key built in
        /// GetBoosterPacks. The inner key is a pack id taken from idCounter.
        /// </summary>
        public SerializableDictionary<string, SerializableDictionary<int, Pack>> packs;
        public int additionalWavePrice;
        public int oneLifePrice;
        public float threeLifesForeverPrice;
        public int paywallUnlockPrice;

        /// <summary>
        /// Category keys into packs. A booster category appends the PurchaseType name to
        /// BOOSTER_PACK_NAME_BASE.
        /// </summary>
        public const string COINS_PACK_NAME_BASE = "coins";
        public const string SHOP_BOOSTERS_PACKS = "shop_booster_pack";
        public const string BOOSTER_PACK_NAME_BASE = "boostershop_booster";
        public const string FEATURED_BOOSTER_PACK_NAME = "featured_booster_pack";
        public const string FEATURED_COINS_PACKS_NAME = "featured_coins_pack";

        //for backwards compatibility. Dont change enum values!!!
        public enum PurchaseType
        {
            COINS = 0,
            ENERGIE = 1,
            TRAINING_BOOSTER = 2,
            COLORING_BOOSTER = 3,
            UNION_BOOSTER = 4,
            LIGHTING_BOOSTER = 5,
            METEORS_BOOSTER = 6,
            FREEZE_BOOSTER = 7,
            STUN_BOOSTER = 8,
            CLEANSE_BOOSTER = 9,
            ADDITIONAL_MOVES_STARTUP_BOOSTER = 10,
            ATTACK_AURA_STARTUP_BOOSTER = 11,
            KILL_ENEMIES_STARTUP_BOOSTER = 12,
            ENDLESS_ENERGIE = 13

        }

        /// <summary>
        /// One item inside a pack: what is granted, how many, and whether it is flagged as a sale.
        /// </summary>
        public struct Purchase
        {
            public Purchase(PurchaseType purchaseType, int count, bool sale)
            {
                this.purchaseType = purchaseType;
                this.count = count;
                this.sale = sale;
            }

            public PurchaseType purchaseType;
            public int count;
            public bool sale;
        }

        /// <summary>
        /// A shop offer. The dummy builders set a coin price when purchaseForCoins is true and a
        /// real-money price when it is false.
        /// </summary>
        public struct Pack
        {
            public Pack(Purchase[] purchases, bool purchaseForCoins, int priceInCoins, float priceInReal, string bundleName)
            {
                // nameID and saleAmount are not constructor parameters, so every pack built here
                // starts with an empty name id and a zero sale amount.
                this.nameID = string.Empty;
                bundleNameId = bundleName;
                this.purchases = purchases;
                this.purchaseForCoins = purchaseForCoins;
                this.priceInCoins = priceInCoins;
                this.priceInReal = priceInReal;
                this.saleAmount = 0;
            }

            public string nameID;
            public Purchase[] purchases;
            public bool purchaseForCoins;
            public int priceInCoins;
            public float priceInReal;
            public string bundleNameId;
            public int saleAmount;
        }

        
        /// <summary>
        /// Maps a booster to its PurchaseType and returns that booster's pack category. For
        /// example, STUN maps to STUN_BOOSTER, giving the key boostershop_boosterSTUN_BOOSTER.
        /// Booster types without a case throw NotImplementedException, and a key absent from packs
        /// throws KeyNotFoundException from the indexer.
        /// </summary>
        public SerializableDictionary<int, Pack> GetBoosterPacks(BoosterType boosterType)
        {
            PurchaseType purchaseType = PurchaseType.LIGHTING_BOOSTER;

            switch (boosterType)
            {
                case BoosterType.TRAINING:
                    purchaseType = PurchaseType.TRAINING_BOOSTER;
                    break;
                case BoosterType.COLORING:
                    purchaseType = PurchaseType.COLORING_BOOSTER;
                    break;
                case BoosterType.UNION:
                    purchaseType = PurchaseType.UNION_BOOSTER;
                    break;
                case BoosterType.LIGHTING:
                    purchaseType = PurchaseType.LIGHTING_BOOSTER;
                    break;
                case BoosterType.METEORS:
                    purchaseType = PurchaseType.METEORS_BOOSTER;
                    break;
                case BoosterType.FREEZE:
                    purchaseType = PurchaseType.FREEZE_BOOSTER;
                    break;
                case BoosterType.STUN:
                    purchaseType = PurchaseType.STUN_BOOSTER;
                    break;
                case BoosterType.CLEANSE:
                    purchaseType = PurchaseType.CLEANSE_BOOSTER;
                    break;
                case BoosterType.STARTUP_ADDITIONAL_MOVES:
                    purchaseType = PurchaseType.ADDITIONAL_MOVES_STARTUP_BOOSTER;
                    break;
                case BoosterType.STARTUP_ATTACK_AURA:
                    purchaseType = PurchaseType.ATTACK_AURA_STARTUP_BOOSTER;
                    break;
                case BoosterType.STARTUP_KILL_ENEMIES:
                    purchaseType = PurchaseType.KILL_ENEMIES_STARTUP_BOOSTER;
                    break;
                default:
                    throw new NotImplementedException("Booster type not implemented");
            }
            string boosterPackKey = BOOSTER_PACK_NAME_BASE;
            // Appending an enum to a string uses its name, not its number. This gives keys such as
            // boostershop_boosterTRAINING_BOOSTER, which match the ones CreateDummyBoosterPacks
            // writes.
            boosterPackKey += purchaseType;
            return packs[boosterPackKey];
        }

        /// <summary>
        /// This and the other category getters need packs to be non-null and to contain the key.
        /// Otherwise the lookup throws.
        /// </summary>
        public SerializableDictionary<int, Pack> GetShopBoosterPacks()
        {
            return packs[SHOP_BOOSTERS_PACKS];
        }

        public SerializableDictionary<int, Pack> GetCoinsPacks()
        {
            return packs[COINS_PACK_NAME_BASE];
        }

        public SerializableDictionary<int, Pack> GetFeaturedBoosterPacks()
        {
            return packs[FEATURED_BOOSTER_PACK_NAME];
        }

        public SerializableDictionary<int, Pack> GetFeaturedCoinsPacks()
        {
            return packs[FEATURED_COINS_PACKS_NAME];
        }

        /// <summary>
        /// Sets fixed sample prices for the single purchases and leaves paywallUnlockPrice as it
        /// is.
        /// </summary>
        public void CreateDummySinglePurchases()
        {
            additionalWavePrice = 15;
            oneLifePrice = 15;
            threeLifesForeverPrice = 50;
        }

        /// <summary>
        /// Adds two categories: shop boosters, with one pack of one TRAINING_BOOSTER for 1 coin,
        /// and coins, with one real-money pack of 10 coins. The booster pack takes the current
        /// idCounter, which is then advanced, and the coin pack takes the new value. With idCounter
        /// at 0, the ids are 0 and 1.
        /// </summary>
        public void CreateDummyShopPacks()
        {
            // Creates the outer map on first use. Every builder writes different category keys, so
            // they can run in any order on the same config.
            if(packs == null)
            {
                packs = new SerializableDictionary<string, SerializableDictionary<int, Pack>>();
            }

            SerializableDictionary<int, Pack> p = new SerializableDictionary<int, Pack>();
            PurchaseType pType = PurchaseType.TRAINING_BOOSTER;
            int count = 1;
            int priceInCoins = 1;
            Purchase purchase = new Purchase(pType, count, false);
            p.Add(idCounter, new Pack(new[] { purchase }, true, priceInCoins, 0f, string.Empty));
            idCounter++;

            string key = SHOP_BOOSTERS_PACKS;
            packs.Add(key, p);

            p = new SerializableDictionary<int, Pack>();
            purchase = new Purchase(PurchaseType.COINS, 10, false);
            p.Add(idCounter, new Pack(new[] { purchase }, false, 0, 0.99f, string.Empty));
            packs.Add(COINS_PACK_NAME_BASE, p);
        }

        /// <summary>
        /// Adds one category for each PurchaseType from 2 to 12, the eleven types TRAINING_BOOSTER
        /// through KILL_ENEMIES_STARTUP_BOOSTER, with four coin packs in each.
        /// </summary>
        public void CreateDummyBoosterPacks()
        {
            if (packs == null)
            {
                packs = new SerializableDictionary<string, SerializableDictionary<int, Pack>>();
            }

            // The loop bounds rely on the enum's numbering. Types 0, 1 and 13 (COINS, ENERGIE,
            // ENDLESS_ENERGIE) get no category.
            for (int i = 2; i <= 12; i++)
            {
                SerializableDictionary<int, Pack> p = new SerializableDictionary<int, Pack>();
                PurchaseType pType = (PurchaseType)i;
                int count = 1;
                int priceInCoins = 10;
                // Pack sizes step by 5 and prices by 10, so j = 0 to 3 gives 1, 6, 11 and 16
                // boosters for 10, 20, 30 and 40 coins. Only the last pack (j == 3) is flagged as
                // a sale. Every pack takes a fresh id, so the whole method advances idCounter by
                // 44.
                for (int j = 0; j < 4; j++)
                {
                    bool sale = j == 3;
                    Purchase purchase = new Purchase(pType, count, sale);
                    p.Add(idCounter, new Pack(new[] { purchase}, true, priceInCoins, 0f, string.Empty));
                    count += 5;
                    priceInCoins += 10;
                    idCounter++;
                }
                string packName = BOOSTER_PACK_NAME_BASE + ((PurchaseType)i).ToString();
                packs.Add(packName, p);
            }
        }

        /// <summary>
        /// Adds two featured categories: one real-money bundle of five of each PurchaseType from 2
        /// to 6, and three real-money coin packs.
        /// </summary>
        public void CreateDummyFeaturedPacks()
        {
            if (packs == null)
            {
                packs = new SerializableDictionary<string, SerializableDictionary<int, Pack>>();
            }

            SerializableDictionary<int, Pack> d = new SerializableDictionary<int, Pack>();

            // Sized for exactly the five types the loop below fills, TRAINING_BOOSTER through
            // METEORS_BOOSTER.
            Purchase[] purchases = new Purchase[5];

            int pIndex = 0;
            for (int i = 2; i <= 6; i++)
            {
                PurchaseType pType = (PurchaseType)i;
                Purchase purchase = new Purchase(pType, 5, false);
                purchases[pIndex] = purchase;
                pIndex++;
            }

            d.Add(idCounter, new Pack(purchases, false, 0, 19.99f, string.Empty));
            packs.Add(FEATURED_BOOSTER_PACK_NAME, d);

            d = new SerializableDictionary<int, Pack>();
            // idCounter is advanced before each coin pack and again after it. The bundle and the
            // three coin packs therefore get four consecutive ids, and the counter ends one past
            // the last of them.
            idCounter++;
            Purchase purchase1 = new Purchase(PurchaseType.COINS, 10, false);
            d.Add(idCounter, new Pack(new[] { purchase1 }, false, 0, 0.99f, string.Empty));
            idCounter++;

            // Coin packs grow from 10 to 25 to 60 coins, for 0.99, 1.99 and 2.99.
            purchase1 = new Purchase(PurchaseType.COINS, 25, false);
            d.Add(idCounter, new Pack(new[] { purchase1 }, false, 0, 1.99f, string.Empty));
            idCounter++;

            purchase1 = new Purchase(PurchaseType.COINS, 60, false);
            d.Add(idCounter, new Pack(new[] { purchase1 }, false, 0, 2.99f, string.Empty));
            idCounter++;

            packs.Add(FEATURED_COINS_PACKS_NAME, d);
        }

    }
}
