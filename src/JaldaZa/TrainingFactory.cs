/*
 * Builds the pieces of the training screens: list items with their icon and cost, the minigame
 * controller for a training ID, and info popups that carry a per-training animation. Training
 * metadata comes from the shared loader, which is fetched in OnCompleteInitialisation, so these
 * methods depend on that having run first.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaldaZa
{
    public sealed class TrainingFactory : Factory
    {
        const string k_prefabTrainingItem = "Prefabs/TrainingItem";
        const string k_popupPath = "Prefabs/Popups/{0}";

        PopupService m_popupService;
        TrainingDataLoader m_trainingDataLoader;

        /// <summary>
        /// Maps training IDs to controller types. Each type needs a constructor taking a
        /// LocalDirector, a TrainingView and two Transforms, because Activator calls it with
        /// exactly those arguments.
        /// </summary>
        readonly Dictionary<string, Type> k_trainingControllers = new Dictionary<string, Type>()
        {
            { "Train01", typeof(TrainWalkController) },
            { "Train02", typeof(TrainPoseController) },
            { "Train03", typeof(TrainSelfieController) },
        };

        protected override void OnCompleteInitialisation()
        {
            m_popupService = GlobalDirector.Service<PopupService>();
            m_trainingDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<TrainingData>() as TrainingDataLoader;
        }

        public List<string> GetTrainingIDs()
        {
            return m_trainingDataLoader.GetAllIDs();
        }

        public TrainingItemController CreateTrainingItem(string trainingID)
        {
            TrainingData trainingData = m_trainingDataLoader.GetItem(trainingID);

            GameObject prefab = ResourceUtils.LoadAndInstantiateGameObject(k_prefabTrainingItem, trainingID);
            TrainingItemView view = prefab.GetComponent<TrainingItemView>();
            view.Initialise(trainingData);

            return new TrainingItemController((LocalDirector)m_ownerDirector, view, trainingData);
        }

        public TrainingController CreateTrainingController(GameObject viewObject, Transform backgroundHolder, Transform characterHolder, string trainingID)
        {
            TrainingController controller = null;

            viewObject.SetActive(true);
            TrainingView view = viewObject.GetComponent<TrainingView>();

            // An ID missing from the map yields a null type, so the method returns null even
            // though the view object has already been activated.
            Type controllerType = k_trainingControllers.GetValueOrDefault(trainingID);
            if (controllerType != null)
            {
                controller = Activator.CreateInstance(controllerType, (LocalDirector)m_ownerDirector, view, backgroundHolder, characterHolder) as TrainingController;
            }

            return controller;
        }

        public PopupView ShowTrainingPanel(string popupID, string trainingID)
        {
            PopupView popup = m_popupService.QueuePopup(popupID);
            // The popup prefab needs a descendant named Animation. The per-training prefab, e.g.
            // Prefabs/Popups/Train01, is instantiated under it.
            Transform animationHolder = popup.transform.FindFirst("Animation");
            ResourceUtils.LoadAndInstantiateGameObject(string.Format(k_popupPath, trainingID), animationHolder);
            return popup;
        }
    }

}
