/*
 * Holds one outfit's metadata as read from a JSON dictionary: its type, index, confidence value,
 * variant indexes, tint colours and unlock data. Deserialize sets every property except m_id,
 * which callers assign themselves. CompareTo orders outfits by m_index, and the loader's sorted
 * lists depend on that ordering.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CoreFramework;
using CoreFramework.Json;

namespace JaldaZa
{
    public sealed class OutfitData : IMetaDataSerializable, IComparable
    {

        const string k_keyIndex = "Index";
        const string k_keyType = "Type";
        const string k_keyUnlockData = "Unlock";
        const string k_keyConfidence = "Confidence";
        const string k_keyVariants = "Variants";
        const string k_keyColours = "Colours";

        #region Properties

        public string m_id { get; set; }

        public string m_type { get; private set; }

        public UnlockData m_unlockData { get; private set; }

        public int m_index { get; private set; }

        public int m_confidence { get; private set; }

        public List<int> m_variants { get; private set; }

        public List<Color> m_colours { get; private set; }

        #endregion Properties

        public OutfitData()
        {
        }

        #region Serialization

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            var dict = JsonWrapper.AsDictionary(data);
            m_type = dict.GetString(k_keyType);
            m_index = dict.GetInt(k_keyIndex);

            // Confidence is optional, so a missing key gives 0.
            m_confidence = dict.GetValueOrDefault(k_keyConfidence, 0).AsInt();
            m_variants = new List<int>();

            // When "Variants" is present, the list starts with the outfit's own index, so position
            // 0 is the base outfit and variant i sits at position i. For example, index 3 with
            // Variants [7,8] gives [3,7,8]. Without the key the list stays empty.
            if (dict.ContainsKey(k_keyVariants))
            {
                List<int> variants = dict.GetValue(k_keyVariants).AsList<int>();
                m_variants.Add(m_index);
                m_variants.AddRange(variants);
            }


            m_colours = new List<Color>();

            if (dict.ContainsKey(k_keyColours))
            {
                List<string> stringColours = dict.GetValue(k_keyColours).AsList<string>();

                foreach (var stringColour in stringColours)
                {


                    Color colour;
                    // A colour string that fails HTML colour parsing is logged and skipped, so
                    // m_colours can be shorter than the JSON list.
                    if (ColorUtility.TryParseHtmlString(stringColour, out colour))
                        m_colours.Add(colour);
                    else
                        Debug.LogErrorFormat("Couldn't parse colour '{0}' for outfit '{1}'", stringColour, m_type + m_index);
                }
            }

            // An UnlockData is always created, so m_unlockData is non-null even when the "Unlock"
            // key is absent.
            m_unlockData = new UnlockData();

            if (dict.ContainsKey(k_keyUnlockData))
            {
                m_unlockData.Deserialize(dict[k_keyUnlockData]);
            }
        }

        #endregion Serialization

        #region IComparable
        //function to sort outfits by index - lower index = higher priority
        public int CompareTo(object obj)
        {
            OutfitData comp = obj as OutfitData;
            // Ordering is by m_index ascending, so a lower index sorts first.
            return m_index.CompareTo(comp.m_index);
        }

        #endregion IComparable
    }
}
