using UnityEngine;
using TMPro;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    public sealed class RewardsUtils
    {
        private static readonly string           k_rewardPrefabPath                  = "Prefabs/RewardItem";

        public RewardsUtils()
        {

        }

        /// <summary>
        /// Instantiates one entry under transform and fills its first TextMeshProUGUI child with
        /// localised text for the item. The prefab needs that child, or entryText is null.
        /// </summary>
        public static void ShowRewarded(CurrencyItem currencyItem, Transform transform)
        {
            GameObject entryGO = ResourceUtils.LoadAndInstantiateGameObject(k_rewardPrefabPath, transform);

            var entryText = entryGO.GetComponentInChildren<TextMeshProUGUI>();
            entryText.text = "RewardedBody".LocaliseGame(GameTextIdentifiers.GetLocalisedCurrency(currencyItem));
        }
    }
}
