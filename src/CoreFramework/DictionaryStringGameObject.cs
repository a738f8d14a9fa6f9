using System;
using System.Collections.Generic;

using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// A string to GameObject map, filled by the scene. The indexer throws on a missing key.
	/// </summary>
	[Serializable]
	public class DictionaryStringGameObject : Dictionary<string, GameObject>
	{
	}
}
