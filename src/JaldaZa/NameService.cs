/*
 * Builds random full names from forename and last-name lists, which are read once, when the
 * service completes initialisation, from a JSON text asset in Resources.
 */
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace JaldaZa
{
	public sealed class NameService : Service
	{
		//-----------------------------------------------
		// Constants
		//-----------------------------------------------

		private const string k_nameFilePath  = "Names/RandomNames";
		
		private const string k_keyForenames  = "Forenames";
		private const string k_keyLastNames  = "LastNames";

		private const string k_nameFormat    = "{0} {1}";
		
		//-----------------------------------------------
		// Fields
		//-----------------------------------------------

		private List<string> m_forenames = new List<string>();
		private List<string> m_lastNames = new List<string>();

		//-----------------------------------------------
		// Service overrides
		//-----------------------------------------------
		
		public override void OnCompleteInitialisation()
		{
			TextAsset nameFile = Resources.Load<TextAsset>(k_nameFilePath);

			// When the asset is missing, both lists stay empty.
			if (nameFile != null)
			{
				Dictionary<string, object> nameData = JsonWrapper.AsDictionary(JsonWrapper.ParseJsonFromTextAsset(nameFile));

				// Both keys are read through the dictionary indexer, so a file missing either key
				// throws KeyNotFoundException.
				m_forenames = JsonWrapper.AsList<string>(nameData[k_keyForenames]);
				m_lastNames = JsonWrapper.AsList<string>(nameData[k_keyLastNames]);
			}
		}
		
		//-----------------------------------------------
		// Public methods
		//-----------------------------------------------

		public string GetRandomName()
		{
			string forename = m_forenames.GetRandom();
			string lastName = m_lastNames.GetRandom();

			// The two picks are independent, so any forename can pair with any last name; the
			// format joins them with one space.
			return string.Format(k_nameFormat, forename, lastName);
		}
	}
}
