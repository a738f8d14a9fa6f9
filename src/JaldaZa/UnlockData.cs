/*
 * Holds how something is unlocked, as a type string and an amount, read from a JSON dictionary.
 */
using CoreFramework.Json;
using System.Collections.Generic;

namespace JaldaZa
{
    public sealed class UnlockData : ISerializable
    {
        private const string k_keyType = "Type";
        private const string k_keyAmount = "Amount";

        public string m_unlockType = UnlockIdentifiers.k_typeFree;
        public int m_amount = 0;

        public bool IsFree()
        {
            return (m_unlockType == UnlockIdentifiers.k_typeFree);
        }

        public object Serialize()
        {
            return null;
        }

        public void Deserialize(object data)
        {
            var jsonDict = JsonWrapper.AsDictionary(data);

            // Missing keys fall back to the free type and zero, the same values the fields start
            // with.
            m_unlockType = JsonWrapper.AsString(jsonDict.GetValueOrDefault(k_keyType, UnlockIdentifiers.k_typeFree));
            m_amount = JsonWrapper.AsInt(jsonDict.GetValueOrDefault(k_keyAmount, 0));
        }
    }
}
