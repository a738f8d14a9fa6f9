/*
 * Unlock type strings that UnlockData compares against.
 */
using UnityEngine;

namespace JaldaZa
{
    public sealed class UnlockIdentifiers
    {
        public const string k_typeFree = "free";
        public const string k_typeAd = "ad";
    }
}
