/*
 * Localisation keys for game text plus helpers that turn currency ids and amounts into localised
 * strings. The key constants are resolved through LocaliseGame; the helpers pick a format key per
 * currency id, localise it and insert the amount with string.Format, and the list helpers join
 * several such phrases with commas. Only the ids premium, credits, trainingToken and
 * trainingPoints are recognised, and each helper has its own fallback for any other id.
 */
using System.Collections.Generic;
using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
    /// <summary>
    /// The constants are lookup keys, not displayed text; the Display, Cost and Reward keys are
    /// used by GetLocalisedAmount as string.Format templates that receive the amount as {0}.
    /// </summary>
    public static class GameTextIdentifiers
    {
        // Constants
        public const string k_creditIcon = "CreditIcon";
        public const string k_premiumIcon = "PremiumIcon";
        public const string k_trainingTokenIcon = "TrainingTokenIcon";
        public const string k_confidenceIcon = "ConfidenceIcon";
        public const string k_creditCost = "CreditCost";
        public const string k_premiumCost = "PremiumCost";
        public const string k_trainingTokenCost = "TrainingTokenCost";
        public const string k_creditDisplay = "CreditDisplay";
        public const string k_premiumDisplay = "PremiumDisplay";
        public const string k_trainingTokenDisplay = "TrainingTokenDisplay";
        public const string k_trainingPointsDisplay = "TrainingPointsDisplay";
        public const string k_creditReward = "CreditReward";
        public const string k_premiumReward = "PremiumReward";
        public const string k_trainingTokenReward = "TrainingTokenReward";
        public const string k_confidenceReward = "ConfidenceReward";
        public const string k_videoConfirmHeader = "VideoConfirmHeader";
        public const string k_videoConfirmBodyFormat = "VideoConfirmBodyFormat";
        public const string k_videoRewardHeader = "VideoRewardHeader";
        public const string k_videoRewardBodyFormat = "VideoRewardBodyFormat";
        public const string k_unlockHeader = "UnlockHeader";
        public const string k_unlockBodyFree = "UnlockBodyFree";
        public const string k_unlockBodyAd = "UnlockBodyAd";
        public const string k_unlockBodyCurrency = "UnlockBodyCurrency";
        public const string k_unlockFree = "UnlockFree";
        public const string k_unlockAd = "UnlockAd";
        public const string k_unlockCurrency = "UnlockCurrency";
        public const string k_cantAffordHeader = "CantAffordHeader";
        public const string k_cantAffordBody = "CantAffordBody";
        public const string k_cantAffordBodyNoShop = "CantAffordBodyNoShop";
        public const string k_skipTimeHeader = "SkipTimeHeader";
        public const string k_skipTimeBody = "SkipTimeBody";
        public const string k_skipTimeFree = "SkipTimeFree";
        public const string k_quitTrainingHeader = "QuitTrainingHeader";
        public const string k_quitTrainingBody = "QuitTrainingBody";
        public const string k_sellHeader = "SellHeader";
        public const string k_sellBodyFormat = "SellBodyFormat";
        public const string k_statInfoFormat = "StatInfoFormat";
        public const string k_reviveHeader = "ReviveHeader";
        public const string k_reviveBody = "ReviveBody";
        public const string k_boostTrainingHeader = "BoostTrainingHeader";
        public const string k_boostTrainingBody = "BoostTrainingBody";
        public const string k_boostTrainingMaxed = "BoostTrainingMaxed";
        public const string k_unlockTrainingHeader = "UnlockTrainingHeader";
        public const string k_unlockTrainingBody = "UnlockTrainingBody";
        public const string k_fightHeader = "FightHeader";
        public const string k_fightBody = "FightBody";
        public const string k_forfeitHeader = "ForfeitHeader";
        public const string k_forfeitBody = "ForfeitBody";
        public const string k_entryCostFormat = "EntryCostFormat";
        public const string k_prizeFormat = "PrizeFormat";
        public const string k_recruitHeader = "RecruitHeader";
        public const string k_recruitBodyFormat = "RecruitBodyFormat";
        public const string k_wrongOutfitHeader = "WrongOutfitHeader";
        public const string k_wrongOutfitBody = "WrongOutfitBody";
        public const string k_shareSnapTitle = "ShareSnapTitle";
        public const string k_shareSnapBody = "ShareSnapBody";
        public const string k_confirmTraining = "ConfirmTraining";
        public const string k_energyFull = "EnergyFull";
        public const string k_fightChoiceTitle = "FightChoiceTitle";
        public const string k_confirmCustomiseFormat = "ConfirmCustomiseFormat";
        public const string k_boostTrainingFormat = "BoostTrainingFormat";
        public const string k_confidenceBar = "ConfidenceBar";
        public const string k_trainingPopupHeader = "TrainingPopupHeader";
        public const string k_trainingPopupBody = "TrainingPopupBody";
        public const string k_trainingPopupBodyMax = "TrainingPopupBodyMax";
        public const string k_fullHealth = "FullHealth";
        public const string k_potentialHPDisplay = "PotentialHPDisplay";
        public const string k_outfitBonus = "OutfitBonus";
        public const string k_doubleCredits = "DoubleCredits";
        public const string k_doubleTraining = "DoubleTraining";
        public const string k_topModelTitle = "TopModelTitle";
        public const string k_lastYearTitle = "LastYearTitle";
        public const string k_modelTitle = "ModelTitle";
        public const string k_conversionDisplay = "ConversionDisplay";
        public const string k_conversionHeader = "ConversionHeader";
        public const string k_conversionBody = "ConversionBody";
        public const string k_leagueCompletedBody = "LeagueCompletedBody";
        public const string k_jobOffer = "JobOffer";
        public const string k_makeOverTime = "MakeOverTime";
        public const string k_rewardedBody = "RewardedBody";
        public const string k_buttonRevive = "ButtonRevive";
        public const string k_revived = "Revived";
        public const string k_topModelReveal = "TopModelReveal";
        public const string k_fightLost = "FightLost";
        public const string k_trainWalk = "Train_Walk";
        public const string k_trainStumble = "Train_Stumble";
        public const string k_trainSelfiePerfect = "Train_SelfiePerfect";
        public const string k_trainSelfieMiddle = "Train_SelfieMiddle";
        public const string k_trainSelfieFail = "Train_SelfieFail";
        public const string k_trainPose = "Train_Pose";
        public const string k_trainPoseFail = "Train_PoseFail";
        public const string k_trainPoseSuccess = "Train_PoseSuccess";
        public const string k_endGameOpponentBio = "EndGameOpponentBio";

        // Public methods
        public static string GetLocalisedCosts(CostsContainer costs)
        {
            // Starts empty so the first entry gets no leading separator, and an empty m_currencies
            // gives an empty string. Example: credits 50 then premium 3 give the CreditCost text
            // for 50, a comma and space, then the PremiumCost text for 3, in the order
            // m_currencies enumerates.
            string costDescription = string.Empty;
            // Each key/value pair is read as a currency id and an amount and becomes one cost
            // phrase.
            foreach(var currency in costs.m_currencies)
            {
                // The separator test looks at the text built so far, so if an entry localises to
                // an empty string the next entry is appended without a comma before it.
                if(costDescription != string.Empty)
                {
                    costDescription += ", ";
                }

                costDescription += GetLocalisedCost(currency.Key, currency.Value);
            }
            return costDescription;
        }

        /// <summary>
        /// Extension on an id-to-amount dictionary that works like GetLocalisedCosts but with the
        /// reward formats; phrases follow the dictionary's enumeration order, which Dictionary does
        /// not guarantee to match insertion order.
        /// </summary>
        public static string GetLocalisedRewards(this Dictionary<string, int> currencies)
        {
            string rewardDescription = string.Empty;
            foreach (var currency in currencies)
            {
                if (rewardDescription != string.Empty)
                {
                    rewardDescription += ", ";
                }

                rewardDescription += GetLocalisedReward(currency.Key, currency.Value);
            }
            return rewardDescription;
        }

        /// <summary>
        /// Extension overload that reads m_currencyID and m_value from the item and gives the same
        /// result as the id/amount overload.
        /// </summary>
        public static string GetLocalisedCurrency(this CurrencyItem currencyItem)
        {
            return GetLocalisedCurrency(currencyItem.m_currencyID, currencyItem.m_value);
        }

        /// <summary>
        /// Maps a currency id to its localised icon text; trainingPoints uses the ConfidenceIcon
        /// key, and any unrecognised id, null included, returns an empty string.
        /// </summary>
        public static string GetCurrencyIcon(this string currencyID)
        {
            string currencyIcon = string.Empty;
            // String == is an ordinal, case-sensitive comparison, so an id such as "Premium"
            // matches no branch.
            if (currencyID == "premium")
            {
                currencyIcon = GameTextIdentifiers.k_premiumIcon.LocaliseGame();
            }
            else if (currencyID == "credits")
            {
                currencyIcon = GameTextIdentifiers.k_creditIcon.LocaliseGame();
            }
            else if (currencyID == "trainingToken")
            {
                currencyIcon = GameTextIdentifiers.k_trainingTokenIcon.LocaliseGame();
            }
            else if (currencyID == "trainingPoints")
            {
                currencyIcon = GameTextIdentifiers.k_confidenceIcon.LocaliseGame();
            }
            return currencyIcon;
        }

        /// <summary>
        /// Display text for an amount: credits and any unrecognised id fall through to
        /// CreditDisplay, while premium, trainingToken and trainingPoints each have their own
        /// Display key.
        /// </summary>
        public static string GetLocalisedCurrency(string currencyID, int amount)
        {
            string amountFormatID = k_creditDisplay;
            if (currencyID == "premium")
            {
                amountFormatID = k_premiumDisplay;
            }
            else if (currencyID == "trainingToken")
            {
                amountFormatID = k_trainingTokenDisplay;
            }
            else if (currencyID == "trainingPoints")
            {
                amountFormatID = k_trainingPointsDisplay;
            }
            return GetLocalisedAmount(amountFormatID, amount);
        }

        /// <summary>
        /// Extension overload that reads the item's id and value and defers to the id/amount
        /// overload below.
        /// </summary>
        public static string GetLocalisedCost(this CurrencyItem currencyItem)
        {
            return GetLocalisedCost(currencyItem.m_currencyID, currencyItem.m_value);
        }

        /// <summary>
        /// Only premium and trainingToken are matched here; every other id, credits and
        /// trainingPoints included, uses CreditCost. GetLocalisedCosts and the skip-time popup rely
        /// on this overload.
        /// </summary>
        public static string GetLocalisedCost(string currencyID, int amount)
        {
            string amountFormatID = k_creditCost;
            if (currencyID == "premium")
            {
                amountFormatID = k_premiumCost;
            }
            else if (currencyID == "trainingToken")
            {
                amountFormatID = k_trainingTokenCost;
            }
            return GetLocalisedAmount(amountFormatID, amount);
        }

        /// <summary>
        /// Same three-way choice as GetLocalisedCost, with CreditReward as the fallback for credits
        /// and any other id.
        /// </summary>
        public static string GetLocalisedReward(string currencyID, int amount)
        {
            string amountFormatID = k_creditReward;
            if (currencyID == "premium")
            {
                amountFormatID = k_premiumReward;
            }
            else if (currencyID == "trainingToken")
            {
                amountFormatID = k_trainingTokenReward;
            }
            return GetLocalisedAmount(amountFormatID, amount);
        }

        /// <summary>
        /// Localises text in the Game table with optional format args; a result identical to the
        /// input key is taken as a missing entry and becomes an empty string, so a real translation
        /// that happens to equal its key is emptied too.
        /// </summary>
        public static string LocaliseGameOrEmpty(this string text, params object[] args)
        {
            string localisedText = text.Localise("Game", args);
            if (localisedText == text)
            {
                localisedText = string.Empty;
            }

            return localisedText;
        }

        // Private methods
        private static string GetLocalisedAmount(string format, int amount)
        {
            // The localised template receives the amount as {0}; for example a template "{0}
            // Credits" with 25 gives "25 Credits". A template that refers to {1} or higher throws
            // FormatException, because only one argument is supplied.
            return string.Format(format.LocaliseGame(), amount);
        }
    }
}
