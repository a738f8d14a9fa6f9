using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework
{
    /// <summary>
    /// Lets MetadataService start a loader without knowing its data type.
    /// </summary>
    internal interface IMetadataLoader
    {
        void Load();
    }

    /// <summary>
    /// Holds every item of one data type. Subclasses name their Resources folder in Init; with
    /// LoadAllAtInit each file of that folder becomes one item whose id is the file name.
    /// </summary>
    public abstract class MetadataLoader<T> : IMetadataLoader where T : IMetaDataSerializable, new()
    {
        public enum LoaderBehaviour
        {
            LoadAllAtInit
        }

        protected string m_dataPath;
        protected LoaderBehaviour m_loaderBehaviour;

        private Dictionary<string, T> m_items = new Dictionary<string, T>();
        private List<T> m_orderedItems = new List<T>();

        protected abstract void Init();

        void IMetadataLoader.Load()
        {
            Init();

            if (m_loaderBehaviour == LoaderBehaviour.LoadAllAtInit)
            {
                foreach (TextAsset asset in Resources.LoadAll<TextAsset>(m_dataPath))
                {
                    var item = new T();
                    item.Deserialize(JsonWrapper.ParseJsonFromTextAsset(asset));
                    item.m_id = asset.name;

                    m_items.Add(item.m_id, item);
                    m_orderedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Null for an unknown or null id.
        /// </summary>
        public T GetItem(string id)
        {
            T item = default(T);
            if (id != null)
            {
                m_items.TryGetValue(id, out item);
            }
            return item;
        }

        public bool HasItem(string id)
        {
            return id != null && m_items.ContainsKey(id);
        }

        /// <summary>
        /// A new list in loader order, so callers may filter or sort it.
        /// </summary>
        public List<T> GetAllItems()
        {
            return new List<T>(m_orderedItems);
        }

        public List<string> GetAllIDs()
        {
            return m_orderedItems.ConvertAll(item => item.m_id);
        }
    }
}
