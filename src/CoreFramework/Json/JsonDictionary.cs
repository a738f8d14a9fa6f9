using System.Collections.Generic;

namespace CoreFramework.Json
{
    /// <summary>
    /// A JSON object under construction, filled with collection initialisers.
    /// </summary>
    public class JsonDictionary : Dictionary<string, object>
    {
    }
}
