/*
 * Loads every outfit JSON under Metadata/Outfits when initialised and adds lookups by type and
 * index. A single-item lookup builds its id by concatenating the type and the index, so "Hair" and
 * 2 give "Hair2", and passes that id to the base lookup. Lists filtered by type are sorted in
 * ascending index order through OutfitData.CompareTo.
 */
using System.Collections.Generic;
using CoreFramework;

namespace JaldaZa
{
	public sealed class OutfitDataLoader : MetadataLoader<OutfitData>
	{
        const string k_jsonMetadataFolderPath = "Metadata/Outfits";

        const string k_IDFormat = "{0}{1}";

        public OutfitDataLoader()
		{
		}

		#region MetadataLoader

		protected override void Init()
		{
			m_dataPath = k_jsonMetadataFolderPath;
			m_loaderBehaviour = MetadataLoader<OutfitData>.LoaderBehaviour.LoadAllAtInit;
		}

        #endregion MetadataLoader

        public bool HasItem(string type, int index)
        {
            string id = string.Format(k_IDFormat, type, index);
            return HasItem(id);
        }

        public OutfitData GetItem(string type, int index)
        {
            string id = string.Format(k_IDFormat, type, index);
            return GetItem(id);
        }

        public List<OutfitData> GetItems(string type)
        {
            // Sort uses OutfitData.CompareTo, so the result runs from the lowest m_index to the
            // highest.
            List<OutfitData> items = GetAllItems().FindAll(data => { return data.m_type == type; });
            items.Sort();
            return items;
        }

        public List<OutfitData> GetItems(string type, List<int> indexes)
        {
            // Only outfits of this type whose base index appears in indexes are kept. A variant
            // index in indexes matches nothing, because only m_index is checked.
            List<OutfitData> items = GetAllItems().FindAll(data => { return data.m_type == type && indexes.Contains(data.m_index); });
            items.Sort();
            return items;
        }

        public OutfitData GetRandomItem(string type)
        {
            return GetItems(type).GetRandom();
        }
    }
}
