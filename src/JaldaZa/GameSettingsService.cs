/*
 * Holds game settings as int, float, bool, list and array properties that only this class can set.
 * The constructor gives every value a default except the two prize arrays. LoadSettings then
 * overwrites only the values whose keys are present in the loaded dictionary, so loaded data can
 * change any subset and leave the rest at their defaults. Code that reads the properties before
 * LoadSettings runs sees the defaults, and the prize arrays stay null until then.
 */
using System.Collections.Generic;
using FrameworkOverlay;
using CoreFramework;
using CoreFramework.Json;

namespace JaldaZa
{
    public sealed class GameSettingsService : SettingsService
    {
        /// <summary>
        /// Each key names one value in the loaded dictionary. When a key is absent, the matching
        /// property keeps its constructor default.
        /// </summary>
        private const string k_keyPrizeBrackets = "PrizeBrackets";
        private const string k_keyPrizeAdjustments = "PrizeAdjust";
        private const string k_keySlotUnlocks = "SlotUnlocks";
        private const string k_keyHurryCost = "HurryCost";
        private const string k_keyHurryMinutes = "HurryMinutes";
        private const string k_keyAdMinutes = "AdMinutes";
        private const string k_keyFreeMinutes = "FreeMinutes";
        private const string k_keyBaseLeagues = "BaseLeagues";
        private const string k_keyScaleMin = "ScaleMin";
        private const string k_keyScaleMax = "ScaleMax";
        private const string k_keyScaleStep = "ScaleStep";
        private const string k_keyRandomHPMin = "RandomHPMin";
        private const string k_keyRandomHPMax = "RandomHPMax";
        private const string k_keyTeaseSlot = "TeaseSlot";
        private const string k_keyTrainingAds = "TrainingAds";
        private const string k_keyBoostPrice = "BoostPrice";
        private const string k_keyBoostFight = "BoostFight";
        private const string k_keySpinRewards = "SpinRewards";
        private const string k_keyDailyRewards = "DailyRewards";
        private const string k_keyDailyHours = "DailyHours";
        private const string k_keyDrawCount = "DrawCount";
        private const string k_keyLoseCount = "LoseCount";
        private const string k_keySaveFight = "SaveFight";

        /// <summary>
        /// The setters are private, so only the constructor and LoadSettings change these values.
        /// </summary>
        public int m_hurryCost { get; private set; }
        public int m_hurryMinutes { get; private set; }
        public int m_adMinutes { get; private set; }
        public int m_freeMinutes { get; private set; }
        public int m_trainingAds { get; private set; }
        public int m_boostPrice { get; private set; }
        public int m_dailyRewardHours { get; private set; }
        public int m_drawCountAllowed { get; private set; }
        public int m_loseCountAllowed { get; private set; }
        public int m_saveFightCost { get; private set; }
        public float m_boostFight { get; private set; }
        public float m_scaleMin { get; private set; }
        public float m_scaleMax { get; private set; }
        public float m_scaleStep { get; private set; }
        public float m_randomHPMin { get; private set; }
        public float m_randomHPMax { get; private set; }
        /// <summary>
        /// No default is set for these, so they stay null until LoadSettings assigns them.
        /// </summary>
        public double[] m_prizeBrackets { get; private set; }
        public double[] m_prizeAdjustments { get; private set; }
        public List<CurrencyItem> m_spinRewards { get; private set; }
        public List<CurrencyItem> m_dailyRewards { get; private set; }
        public List<UnlockData> m_slotUnlocks { get; private set; }
        public List<string> m_baseLeagues { get; private set; }
        public bool m_teaseSlot { get; private set; }

        /// <summary>
        /// These are the fallback values for any key that the loaded data leaves out. m_slotUnlocks
        /// starts as an empty list, not null, so callers can iterate it before anything is loaded.
        /// </summary>
        public GameSettingsService()
        {
            m_slotUnlocks = new List<UnlockData>();

            m_hurryCost = 1;
            m_hurryMinutes = 1;
            m_adMinutes = 10;
            m_freeMinutes = 1;
            m_trainingAds = 3;
            m_boostPrice = 10;
            m_boostFight = 0.5f;

            m_scaleMin = 0.8f;
            m_scaleMax = 1.1f;
            m_scaleStep = 0.05f;

            m_randomHPMin = 1;
            m_randomHPMax = 1.2f;

            m_dailyRewardHours = 8;
            m_drawCountAllowed = 1;
            m_loseCountAllowed = 3;
            m_saveFightCost = 3;

            m_teaseSlot = true;

            // A loaded base-league list replaces this one entirely, so a loaded empty list leaves
            // no base league at all.
            m_baseLeagues = new List<string>() { "League00" };
            // The default spin list has seven entries and the daily list has ten, each pairing a
            // currency name with an amount. A loaded list replaces the whole default list and is
            // not merged with it.
            m_spinRewards = new List<CurrencyItem>() { new CurrencyItem("credits", 100), new CurrencyItem("credits", 200), new CurrencyItem("credits", 500), new CurrencyItem("credits", 1000), new CurrencyItem("trainingToken", 1), new CurrencyItem("trainingToken", 2), new CurrencyItem("premium", 2) };
            m_dailyRewards = new List<CurrencyItem>() { new CurrencyItem("credits", 100), new CurrencyItem("credits", 100), new CurrencyItem("credits", 200), new CurrencyItem("credits", 200), new CurrencyItem("credits", 500), new CurrencyItem("credits", 1000), new CurrencyItem("trainingToken", 1), new CurrencyItem("trainingToken", 2), new CurrencyItem("trainingToken", 5), new CurrencyItem("premium", 1) };
        }

        /// <summary>
        /// Each optional key is read only when it is present. The order of the reads does not
        /// matter, because every key sets a different property.
        /// </summary>
        protected override void LoadSettings(Dictionary<string, object> jsonData)
        {
            if (jsonData.ContainsKey(k_keySlotUnlocks))
            {
                // The list is replaced, not filled in place, so a reference taken from
                // m_slotUnlocks before loading still holds the old list.
                m_slotUnlocks = JsonWrapper.AsListOfSerializables<UnlockData>(jsonData[k_keySlotUnlocks]);
            }

            if (jsonData.ContainsKey(k_keySpinRewards))
            {
                // For example, a loaded list of three items here replaces all seven default spin
                // rewards.
                m_spinRewards = JsonWrapper.AsListOfSerializables<CurrencyItem>(jsonData[k_keySpinRewards]);
            }

            if (jsonData.ContainsKey(k_keyDailyRewards))
            {
                m_dailyRewards = JsonWrapper.AsListOfSerializables<CurrencyItem>(jsonData[k_keyDailyRewards]);
            }

            if (jsonData.ContainsKey(k_keyHurryCost))
            {
                m_hurryCost = jsonData.GetInt(k_keyHurryCost);
            }

            if (jsonData.ContainsKey(k_keyDailyHours))
            {
                m_dailyRewardHours = jsonData.GetInt(k_keyDailyHours);
            }

            if (jsonData.ContainsKey(k_keyDrawCount))
            {
                m_drawCountAllowed = jsonData.GetInt(k_keyDrawCount);
            }

            if (jsonData.ContainsKey(k_keyLoseCount))
            {
                m_loseCountAllowed = jsonData.GetInt(k_keyLoseCount);
            }

            if (jsonData.ContainsKey(k_keySaveFight))
            {
                m_saveFightCost = jsonData.GetInt(k_keySaveFight);
            }

            if (jsonData.ContainsKey(k_keyHurryMinutes))
            {
                m_hurryMinutes = jsonData.GetInt(k_keyHurryMinutes);
            }

            if (jsonData.ContainsKey(k_keyAdMinutes))
            {
                m_adMinutes = jsonData.GetInt(k_keyAdMinutes);
            }

            if (jsonData.ContainsKey(k_keyFreeMinutes))
            {
                m_freeMinutes = jsonData.GetInt(k_keyFreeMinutes);
            }

            if (jsonData.ContainsKey(k_keyTrainingAds))
            {
                m_trainingAds = jsonData.GetInt(k_keyTrainingAds);
            }

            if (jsonData.ContainsKey(k_keyBoostPrice))
            {
                m_boostPrice = jsonData.GetInt(k_keyBoostPrice);
            }

            if (jsonData.ContainsKey(k_keyBoostFight))
            {
                m_boostFight = jsonData.GetFloat(k_keyBoostFight);
            }

            if (jsonData.ContainsKey(k_keyScaleMin))
            {
                m_scaleMin = jsonData.GetFloat(k_keyScaleMin);
            }

            if (jsonData.ContainsKey(k_keyScaleMax))
            {
                m_scaleMax = jsonData.GetFloat(k_keyScaleMax);
            }

            if (jsonData.ContainsKey(k_keyScaleStep))
            {
                m_scaleStep = jsonData.GetFloat(k_keyScaleStep);
            }

            if (jsonData.ContainsKey(k_keyRandomHPMin))
            {
                m_randomHPMin = jsonData.GetFloat(k_keyRandomHPMin);
            }

            if (jsonData.ContainsKey(k_keyRandomHPMax))
            {
                m_randomHPMax = jsonData.GetFloat(k_keyRandomHPMax);
            }

            // The default league list is replaced, not extended.
            if (jsonData.ContainsKey(k_keyBaseLeagues))
            {
                m_baseLeagues = JsonWrapper.AsList<string>(jsonData[k_keyBaseLeagues]);
            }

            if (jsonData.ContainsKey(k_keyTeaseSlot))
            {
                m_teaseSlot = jsonData.GetBool(k_keyTeaseSlot);
            }

            // Unlike every other value, the two prize arrays are assigned on each load with no
            // ContainsKey check, so each load replaces whatever they held before.
            m_prizeBrackets = JsonWrapper.AsArray<double>(jsonData.GetValue(k_keyPrizeBrackets));
            m_prizeAdjustments = JsonWrapper.AsArray<double>(jsonData.GetValue(k_keyPrizeAdjustments));
        }
    }
}
