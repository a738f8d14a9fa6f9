/*
 * List-item view for a training. It loads the icon named after the training ID, e.g.
 * Images/Train01, shows a cost string, and raises OnSelected when tapped. The response is left to
 * whichever handler the controller's current state has attached.
 */
using CoreFramework;
using FrameworkOverlay;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JaldaZa
{
    public sealed class TrainingItemView : FSMView
    {
        const string k_iconPath = "Images/{0}";

        [SerializeField]
        Image m_trainingIcon;

        [SerializeField]
        TextMeshProUGUI m_trainingCost;

        public event Action OnSelected;

        public void Initialise(TrainingData trainingData)
        {
            m_trainingIcon.sprite = Resources.Load<Sprite>(string.Format(k_iconPath, trainingData.m_id));
        }

        public void SetTrainCost(string costText)
        {
            m_trainingCost.SafeText(costText);
        }

        public void OnTapped()
        {
            OnSelected.SafeInvoke();
        }
    }

}
