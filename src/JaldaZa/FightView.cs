/*
 * Unity view for the fight scene. Initialise attaches both fighters from a FightModel, and later
 * calls use that model to animate both characters and position the cameras. Other methods show
 * moves, results, boosts and end texts. UI button and toggle callbacks are raised as C# events for
 * the controller to handle. Scene objects such as the prop and background holders, lights and
 * post-processing camera are exposed through read-only properties.
 */
using System;
using System.Collections.Generic;

using CoreFramework;

using DG.Tweening;

using FrameworkOverlay;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing.Utilities;

using TMPro;

namespace JaldaZa
{
    public sealed class FightView : SceneFSMView
    {
        /// <summary>
        /// Filled with the ResultType name, so a Win with a successful boost reads the key
        /// "FightBoostWinSuccess".
        /// </summary>
        private const string k_boostSuccess     = "FightBoost{0}Success";
        private const string k_boostFail        = "FightBoost{0}Fail";
        /// <summary>
        /// Joins the player's and opponent's move names into a localisation key such as
        /// "RockScissors".
        /// </summary>
        private const string k_resultIDFormat   = "{0}{1}";
        private const string k_logFormat        = "{0}\n{1}";

        private const string k_triggerAppear        = "Appear";
        private const string k_triggerResult        = "Result";
        private const string k_triggerFlashingStart = "FlashingStart";
        private const string k_triggerFlashingEnd   = "FlashingEnd";
        private const string k_triggerWin           = "Win";
        private const string k_triggerLost          = "Lost";
        private const string k_triggerEnd           = "End";
        private const string k_triggerStart         = "Start";
        private const string k_triggerShake         = "Shake";

        private const float k_inputFadeDuration     = 0.5f;

        [SerializeField]        private Transform                   m_playerHolder              = null;
        [SerializeField]        private FighterItemView             m_playerview                = null;
        [SerializeField]        private Transform                   m_playerCameraHolder        = null;

        [SerializeField]        private Transform                   m_opponentHolder            = null;
        [SerializeField]        private FighterItemView             m_opponentview              = null;
        [SerializeField]        private Transform                   m_opponentCameraHolder      = null;

        [SerializeField]        private TextMeshProUGUI             m_endText                   = null;
        [SerializeField]        private TextMeshProUGUI             m_resultText                = null;
        [SerializeField]        private TextMeshProUGUI             m_boostText                 = null;
        [SerializeField]        private TextMeshProUGUI             m_reviveText                = null;
        [SerializeField]        private Animator                    m_boostAnimator             = null;

        [SerializeField]        private Button                      m_rockButton                = null;
        [SerializeField]        private Button                      m_paperButton               = null;
        [SerializeField]        private Button                      m_scissorsButton            = null;
        [SerializeField]        private Toggle                      m_autoFightButton           = null;
        [SerializeField]        private Toggle                      m_fastforwardButton         = null;

        [SerializeField]        private Animator                    m_iconFightAnimator         = null;

        [SerializeField]        private Transform                   m_backgroundHolder          = null;
        [SerializeField]        private Transform                   m_propHolder                = null;
        [SerializeField]        private ForegroundView              m_foregroundView            = null;
        [SerializeField]        private ColourModifier              m_ambientLight              = null;
        [SerializeField]        private Animator                    m_spotLightAnimator         = null;
        [SerializeField]        private Animator                    m_cameraAnimator            = null;

        [SerializeField]        private GameObject                  m_fightIconReminder         = null;

        [SerializeField]        private PostProcessingController    m_postProcessingCamera      = null;

        public Transform PropHolder                     { get { return m_propHolder;            } }
        public Transform BackgroundHolder               { get { return m_backgroundHolder;      } }
        public ForegroundView ForegroundView            { get { return m_foregroundView;        } }
        public ColourModifier AmbientLight              { get { return m_ambientLight;          } }
        public Animator SpotLightAnimator               { get { return m_spotLightAnimator;     } }
        public PostProcessingController PostProcessingCamera    { get { return m_postProcessingCamera;  } }

        /// <summary>
        /// The fight controller handles these; each one is raised by one of the one-line UI
        /// callback methods below.
        /// </summary>
        public event Action<FighterType> OnFightIconTapped  = null;
        public event Action<MoveType>   OnMoveChosen        = null;
        public event Action<bool>       OnAutoFightChanged  = null;
        public event Action<bool>       OnAutoWinChanged    = null;
        public event Action<bool>       OnAutoDrawChanged   = null;
        public event Action<bool>       OnAutoLoseChanged   = null;
        public event Action<bool>       OnFastForwardChanged = null;
        public event Action             OnReviveRequested   = null;
        public event Action             OnLoseRequested     = null;
        public event Action             OnInfoRequested     = null;

        /// <summary>
        /// Set by Initialise. TriggerWalk, TriggerShocked, TriggerStare, TriggerIdle and
        /// ShowResultText all read through it, so they require Initialise first.
        /// </summary>
        private FightModel m_fightModel = null;

        private Tweener m_inputTweener  = null;
        private Tweener m_cameraTweener = null;

        public void OnDestroy()
        {
            TweenUtils.Stop(m_cameraTweener, false);
            TweenUtils.Stop(m_inputTweener, false);
        }

        public void Initialise(FightModel fightModel)
        {
            m_fightModel = fightModel;

            m_playerview.Initialise(fightModel.PlayerModel);
            fightModel.PlayerController.AttachTo(m_playerHolder);

            m_opponentview.Initialise(fightModel.OpponentModel);
            fightModel.OpponentController.AttachTo(m_opponentHolder);

            // Both item views are initialised before this call, so the stats refresh has models to
            // read from.
            UpdateStats();
        }

        public void TriggerCameraShake()
        {
            m_cameraAnimator.SetTrigger(k_triggerShake);
        }

        /// <summary>
        /// Affects only the three move buttons; the auto-fight and fast-forward toggles are handled
        /// in Disable.
        /// </summary>
        public void EnableChoice(bool enable)
        {
            m_rockButton.interactable       = enable;
            m_paperButton.interactable      = enable;
            m_scissorsButton.interactable   = enable;
        }

        public void TriggerWalk()
        {
            m_fightModel.PlayerController.CharacterView.Trigger(AnimationIdentifiers.k_triggerWalk, 2);
            m_fightModel.OpponentController.CharacterView.Trigger(AnimationIdentifiers.k_triggerWalk, 2);
        }

        public void TriggerShocked()
        {
            m_fightModel.PlayerController.CharacterView.Trigger(AnimationIdentifiers.k_triggerShocked);
            m_fightModel.OpponentController.CharacterView.Trigger(AnimationIdentifiers.k_triggerShocked);
        }

        public void TriggerStare()
        {
            m_fightModel.PlayerController.CharacterView.Trigger(AnimationIdentifiers.k_triggerStare);
            m_fightModel.OpponentController.CharacterView.Trigger(AnimationIdentifiers.k_triggerStare);
            // Each camera holder is moved to its character's head position as the stare animation
            // starts.
            m_playerCameraHolder.position   = m_fightModel.PlayerController.CharacterView.CharacterHead.position;
            m_opponentCameraHolder.position = m_fightModel.OpponentController.CharacterView.CharacterHead.position;
        }

        public void TriggerIdle()
        {
            int playerVariants = AnimationIdentifiers.GetVariantAmount(AnimationIdentifiers.k_triggerIdleFight);
            // One variant is drawn for each fighter from the same list, which is built from the
            // number of idle-fight variants.
            List<int> variations = List.GenerateSerie(0, playerVariants);

            int playerVariant = List.ExtractRandom(variations);
            int opponentVariant = List.ExtractRandom(variations);

            m_fightModel.PlayerController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdleFight, playerVariant);
            m_fightModel.OpponentController.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdleFight, opponentVariant);
        }

        public void ResetCameras()
        {
            // Only the player camera holder is tweened back, to world origin over one second. The
            // tweener is stored so that OnDestroy can stop it.
            m_cameraTweener = m_playerCameraHolder.DOMove(Vector3.zero, 1.0f);
        }

        public void SetReviveText(string priceDisplay)
        {
            m_reviveText.SafeText(priceDisplay);
        }

        public void Disable()
        {
            // The two toggles are null-checked here, but ShowAutoFight, ShowFastforward,
            // SetAutoFight and SetFastforward use them directly, so those methods need them
            // assigned.
            if (m_autoFightButton != null)
            {
                m_autoFightButton.interactable = false;
            }

            if (m_fastforwardButton != null)
            {
                m_fastforwardButton.interactable = false;
            }

            EnableChoice(false);
        }

        /// <summary>
        /// Targets for UI callbacks; each forwards the press or toggle state as the matching event,
        /// and the Show and Set methods switch the toggles directly.
        /// </summary>
        public void OnPlayerIconPressed()               { OnFightIconTapped.SafeInvoke(FighterType.Player);     }
        public void OnOpponentIconPressed()             { OnFightIconTapped.SafeInvoke(FighterType.Opponent);   }
        public void OnRevivePressed()                   { OnReviveRequested.SafeInvoke();                       }
        public void OnLosePressed()                     { OnLoseRequested.SafeInvoke();                         } 
        public void OnRockPressed()                     { OnMoveChosen.SafeInvoke(MoveType.Rock);               }
        public void OnPaperPressed()                    { OnMoveChosen.SafeInvoke(MoveType.Paper);              }
        public void OnScissorsPressed()                 { OnMoveChosen.SafeInvoke(MoveType.Scissors);           }
        public void OnAutoFightToggled(bool isOn)       { OnAutoFightChanged.SafeInvoke(isOn);                  }
        public void ShowAutoFight(bool show)            { m_autoFightButton.gameObject.SetActive(show);         }
        public void ShowFastforward(bool show)          { m_fastforwardButton.gameObject.SetActive(show);       }
        public void ShowIconReminder(bool show)         { m_fightIconReminder.SetActive(show);                  }
        public void SetAutoFight(bool isOn)             { m_autoFightButton.isOn = isOn;                        }
        public void SetFastforward(bool isOn)           { m_fastforwardButton.isOn = isOn;                      }
        public void OnAutoWinToggled(bool isOn)         { OnAutoWinChanged.SafeInvoke(isOn);                    }
        public void OnAutoDrawToggled(bool isOn)        { OnAutoDrawChanged.SafeInvoke(isOn);                   }
        public void OnAutoLoseToggled(bool isOn)        { OnAutoLoseChanged.SafeInvoke(isOn);                   }
        public void OnFastForwardToggled(bool isOn)     { OnFastForwardChanged.SafeInvoke(isOn);                }
        public void OnInfoPressed()                     { OnInfoRequested.SafeInvoke();                         }

        public void PerformForegroundAction(string animationName)
        {
            m_foregroundView.PlayAnimation(animationName);
        }

        public void StartMoves(MoveType playerMove, MoveType opponentMove)
        {
            // Each item view gets the move's enum name as its state; the icon animator is then
            // started.
            m_playerview.SetState(playerMove.ToString());
            m_opponentview.SetState(opponentMove.ToString());
            m_iconFightAnimator.SetTrigger(k_triggerStart);
        }

        public void StartResult(ResultType result)
        {
            // The ResultType name is used directly as the trigger, so the animator's triggers must
            // match those enum names.
            m_iconFightAnimator.SetTrigger(result.ToString());
        }

        public void ShowResultText(MoveType playerMove, MoveType opponentMove)
        {
            // The key is built from the two move names and resolved to a random localised line,
            // with the player's and opponent's names as format arguments.
            string resultDisplay = string.Format(k_resultIDFormat, playerMove.ToString(), opponentMove.ToString()).LocaliseGameRandom(m_fightModel.PlayerModel.m_name, m_fightModel.OpponentModel.m_name);
            ShowResultText(resultDisplay);
        }

        public void ShowResultText(string displayText)
        {
            // The text is set before the Result trigger, so it is already in place when the
            // animation shows it.
            m_resultText.SafeText(displayText);
            m_iconFightAnimator.SetTrigger(k_triggerResult);
        }

        public void ShowBoostText(bool winning, int percentage, ResultType result, Action callback = null)
        {
            string idFormat = string.Format(winning ? k_boostSuccess : k_boostFail, result.ToString());
            // The percentage is the format argument for the localised boost line.
            m_boostText.SafeText(idFormat.LocaliseGame(percentage));

            // The callback is passed, together with the Win or Lost state, to the boost animator's
            // PlayAnimation.
            m_boostAnimator.PlayAnimation(winning ? k_triggerWin : k_triggerLost, callback);
        }

        public void ShowWon(string displayText)
        {
            m_endText.SafeText(displayText);
        }

        /// <summary>
        /// This writes the same end text field as ShowWon, so only the passed string tells a win
        /// from a loss.
        /// </summary>
        public void ShowLost(string displayText)
        {
            m_endText.SafeText(displayText);
        }

        public void UpdateStats()
        {
            m_playerview.UpdateStats();
            m_opponentview.UpdateStats();
        }
    }
}
