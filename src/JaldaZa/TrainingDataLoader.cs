/*
 * Points the generic metadata loader at Metadata/Trainings and asks for every training definition
 * to be loaded at initialisation.
 */
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace JaldaZa
{
    public sealed class TrainingDataLoader : MetadataLoader<TrainingData>
    {
        const string k_jsonMetadataFolderPath = "Metadata/Trainings";

        protected override void Init()
        {
            m_dataPath = k_jsonMetadataFolderPath;
            m_loaderBehaviour = LoaderBehaviour.LoadAllAtInit;
        }
    }
}
