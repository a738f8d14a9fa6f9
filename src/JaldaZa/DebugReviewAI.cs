/*
 * A debug scene for stepping through the fightable characters one at a time, showing each model
 * with its name and ID. Awake subscribes to the navigation arrows straight away. It then waits for
 * GlobalDirector to be ready before loading the character list and showing the character at the
 * current index. Each step disposes the previous controller before creating the next one.
 */
using UnityEngine;
using System.Collections.Generic;
using CoreFramework;
using FrameworkOverlay;
using TMPro;

namespace JaldaZa
{
   public sealed class DebugReviewAI : MonoBehaviour
   {
      /// <summary>
      /// Static, so re-entering the scene resumes at the same character. Awake never resets it.
      /// </summary>
      static int m_currentIndex = 0;

      [SerializeField]
      NavigationItem    m_navigationItem      = null;

      [SerializeField]
      Transform         m_characterHolder     = null;    

      [SerializeField]
      TextMeshProUGUI   m_nameText            = null;

      [SerializeField]
      TextMeshProUGUI   m_idText              = null;

      SceneService         m_sceneService       = null;

      CharacterFactory     m_characterFactory   = null;
      CharacterDataLoader  m_characterLoader    = null;
      CharacterController  m_characterController = null;
      List<CharacterData>  m_characters         = new List<CharacterData>();
 
      void Awake()
      {
         m_navigationItem.OnNextRequested += OnNextRequested;
         m_navigationItem.OnPreviousRequested += OnPreviousRequested;
         
         GlobalDirector.CallWhenReady(()=>
         {
            m_sceneService      = GlobalDirector.Service<SceneService>(); 
            m_characterFactory  = GlobalDirector.Factory<CharacterFactory>();
            m_characterLoader   = GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>() as CharacterDataLoader;

            m_characters = m_characterLoader.GetFightableCharacters();
            UpdateCharacter();
         });
      }
      
      public void OnNextRequested()
      {
         // There is no bounds check here. The index stays within 0..Count-1 only because
         // UpdateCharacter hides the arrow at each end.
         m_currentIndex++;
         UpdateCharacter();
      }
      public void OnPreviousRequested()
      {
         m_currentIndex--;
         UpdateCharacter();
      }
      
      public void OnBackRequested()
      {
         m_sceneService.SwitchToScene(SceneIdentifiers.k_mainMenu);
      }

      void UpdateCharacter()
      {
         // Disposing first keeps at most one character attached to the holder at a time.
         if(m_characterController != null)
         {
            m_characterController.Dispose();
            m_characterController = null;
         }

         // An empty fightable list makes this index throw.
         CharacterData data = m_characters[m_currentIndex];
         m_characterController = m_characterFactory.CreateCharacter(data);
         m_characterController.AttachTo(m_characterHolder);
         m_nameText.SafeText(m_characterController.CharacterModel.m_name);
         m_idText.SafeText(m_characterController.CharacterModel.m_id);
         // With 5 characters at index 4, the previous arrow is shown and the next arrow is hidden,
         // because 4 < 4 is false.
         m_navigationItem.ShowPrevious(m_currentIndex > 0);
         m_navigationItem.ShowNext(m_currentIndex < m_characters.Count - 1);
      }
   }
}
