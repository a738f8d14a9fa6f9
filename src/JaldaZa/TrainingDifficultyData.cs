/*
 * Base class for per-training difficulty settings. It holds an ID, leaves JSON parsing to
 * subclasses, and its Serialize returns null.
 */
using CoreFramework;
using CoreFramework.Json;

namespace JaldaZa
{
    public abstract class TrainingDifficultyData : IMetaDataSerializable, ISerializable
    {
        public string m_id { get; set; }

        protected TrainingDifficultyData()
        {
        }

        public object Serialize()
        {
            return null;
        }

        public abstract void Deserialize(object data);
    }

}
