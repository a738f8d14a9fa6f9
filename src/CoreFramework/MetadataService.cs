using System;
using System.Collections.Generic;

namespace CoreFramework
{
    /// <summary>
    /// Owns one loader per data type. SetDefaultLoader creates the loader and loads its data at
    /// once, so the loaders are full before any service's OnCompleteInitialisation runs.
    /// </summary>
    public class MetadataService : Service
    {
        private Dictionary<Type, object> m_loaders = new Dictionary<Type, object>();

        public void SetDefaultLoader(Type dataType, Type loaderType)
        {
            var loader = Activator.CreateInstance(loaderType);
            ((IMetadataLoader)loader).Load();
            m_loaders[dataType] = loader;
        }

        /// <summary>
        /// Null when no loader was set for T.
        /// </summary>
        public MetadataLoader<T> GetLoader<T>() where T : IMetaDataSerializable, new()
        {
            object loader;
            m_loaders.TryGetValue(typeof(T), out loader);
            return loader as MetadataLoader<T>;
        }
    }
}
