/*
 * Configures the metadata loader for league data to read from the Metadata/Leagues folder and to
 * load every entry when it initialises.
 */
namespace JaldaZa
{
    using CoreFramework;

    public sealed class LeagueDataLoader : MetadataLoader<LeagueData>
    {
        private const string k_jsonMetadataFolderPath = "Metadata/Leagues";

        public LeagueDataLoader()
        {
        }

        protected override void Init()
        {
            m_dataPath = k_jsonMetadataFolderPath;
            m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
        }
    }
}
