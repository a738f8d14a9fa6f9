/*
 * Tracks the selection within one outfit type's list: which outfit is chosen and which of its
 * variants. SetListData must run before any getter, because m_data is null until then.
 * GetIndexForOutfit and GetVariantForOutfit work in reverse, mapping a stored outfit index back to
 * a list position and a variant position.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace JaldaZa
{
	public sealed class OutfitListContainer
    {
		public string m_type = string.Empty;
		public List<OutfitData> m_data { get; private set; }

        public int m_currentIndex = 0;

        public int m_currentVariant = 0;

        public void SetListData(List<OutfitData> listData)
        {
            // Resets the selection and its variant because the old ones may be past the end of the
            // new lists.
            m_currentIndex = 0;
            m_currentVariant = 0;
            m_data = listData;
        }

        public int GetCurrentOutfitIndex()
        {
            int ret = m_data[m_currentIndex].m_index;
            // Variant 0 means the base outfit. For any other variant the index is read from
            // m_variants, whose position 0 holds the base index itself. For example, m_variants
            // [3,7,8] with variant 2 gives 8.
            if (m_currentVariant > 0)
            {
                ret = m_data[m_currentIndex].m_variants[m_currentVariant];
            }
            return ret;
        }

        public OutfitData GetCurrentOutfitData()
        {
            return m_data[m_currentIndex];
        }

        public int GetIndexForOutfit(int outfitIndex)
        {
            // When no outfit matches, the result stays 0, so an unknown index selects the first
            // entry.
            int index = 0;
            for(int i = 0; i < m_data.Count; i++)
            {
                // A match is found either through the base index or through any variant index, and
                // the first such outfit in the list wins.
                if (m_data[i].m_index == outfitIndex || m_data[i].m_variants.Contains(outfitIndex))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        public int GetVariantForOutfit(int outfitIndex)
        {
            // A base index matches m_variants[0] and gives 0. An outfit without variants skips the
            // loop and also gives 0.
            int result = 0;
            int index = GetIndexForOutfit(outfitIndex);
            for (int i = 0; i < m_data[index].m_variants.Count; i++)
            {
                if (m_data[index].m_variants[i] == outfitIndex)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }
    }
}
