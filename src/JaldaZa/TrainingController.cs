/*
 * Runs the shared flow of a training minigame scene. It loads the training's metadata and
 * background, spawns the player's character, then moves a three-state machine from Initialising
 * through Training to Trained. Subclasses supply difficulty parsing, the per-frame game and a
 * performance score, and StartGame and FinishTraining are the only ways to advance the machine. On
 * finishing it turns performance into a rank, training points and credits, updates the
 * interstitial counter, and passes all of it to the rewards scene through static fields before
 * loading that scene additively. Time is paused while the quit popup or the info popup is open.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;
using CoreFramework.Json;
using System.Collections.Generic;
using System;

namespace JaldaZa
{
    public abstract class TrainingController : SceneController
    {
        /// <summary>
        /// Each action is registered for exactly one source state: Train from Initialising, and
        /// EndTraining from Training.
        /// </summary>
        sealed class TrainingControllerFSM : FSMData
        {
            public enum Action
            {
                Train,
                EndTraining,
            }

            public enum State
            {
                Initialising,
                Training,
                Trained,
            }

            public TrainingControllerFSM()
            {
                AddTransitionInfo(Action.Train, State.Initialising, State.Training);
                AddTransitionInfo(Action.EndTraining, State.Training, State.Trained);
            }
        }

        /// <summary>
        /// Filled in with the training ID, e.g. Train01 becomes Prefabs/Backgrounds/Train01.
        /// </summary>
        const string k_backgroundFormat = "Prefabs/Backgrounds/{0}";
        FSM<TrainingControllerFSM> m_fsm;
        CharacterFactory m_characterFactory;

        /// <summary>
        /// Subclasses can clear this to skip the delayed celebration on a top rank.
        /// </summary>
        protected bool m_allowCelebration = true;
        protected TrainingView m_trainingView;
        protected GameSettingsService m_gameSettingsService;
        protected GameProgressService m_gameProgressService;
        protected BankService m_bankService;
        protected TimeService m_timeService;
        protected MetricsService m_metricsService;
        protected PopupService m_popupService;
        protected TrainingService m_trainingService;
        protected TrainingDataLoader m_trainingDataLoader;
        protected TrainingFactory m_trainingFactory;

        protected TrainingData m_trainingData;
        protected CharacterModel m_characterModel;
        protected CharacterController m_characterController;

        protected Transform m_background;
        protected Transform m_characterHolder;
        protected Transform m_objectsHolder;
        protected int m_points;
        /// <summary>
        /// Set once the Trained state starts. From then on the back button leaves without the quit
        /// prompt.
        /// </summary>
        protected bool m_finished;

        /// <summary>
        /// Holds the delayed celebration so OnDispose can stop it if the scene is torn down within
        /// the two seconds.
        /// </summary>
        Coroutine m_coroutine;

        /// <summary>
        /// The background prefab is parented to backgroundHolder, and that same holder is also
        /// stored as m_objectsHolder.
        /// </summary>
        public TrainingController(LocalDirector localDirector, TrainingView view, Transform backgroundHolder, Transform characterHolder) : base(localDirector, view, SceneIdentifiers.k_characterDetails)
        {
            m_trainingView = view;
            m_characterHolder = characterHolder;
            m_objectsHolder = backgroundHolder;

            m_audioService.PlayMusicFade(AudioIdentifiers.k_musicMinigame);

            m_trainingView.OnInfoRequested += OnInfoRequested;

            m_background = ResourceUtils.LoadAndInstantiateGameObject(string.Format(k_backgroundFormat, TrainingLocalDirector.s_trainingID), backgroundHolder, "Background").transform;

            m_gameSettingsService = GlobalDirector.Service<GameSettingsService>();
            m_gameProgressService = GlobalDirector.Service<GameProgressService>();

            m_characterFactory = GlobalDirector.Factory<CharacterFactory>();
            m_bankService = GlobalDirector.Service<BankService>();
            m_metricsService = GlobalDirector.Service<MetricsService>();
            m_timeService = GlobalDirector.Service<TimeService>();
            m_popupService = GlobalDirector.Service<PopupService>();
            m_trainingService = GlobalDirector.Service<TrainingService>();

            MetadataService metadataService = GlobalDirector.Service<MetadataService>();
            m_trainingDataLoader = metadataService.GetLoader<TrainingData>() as TrainingDataLoader;
            // TrainingLocalDirector.s_trainingID must be set before construction, because it
            // selects both this metadata item and the background prefab.
            m_trainingData = m_trainingDataLoader.GetItem(TrainingLocalDirector.s_trainingID);
            m_trainingFactory = localDirector.GetFactory<TrainingFactory>();

            // The FSM is created and started last so the Initialising binding finds every service,
            // holder and data field above already assigned. Because this is the base constructor,
            // anything the FSM runs here executes before a subclass constructor body.
            m_fsm = new FSM<TrainingControllerFSM>();
            m_fsm.AddStateBinding<TrainingControllerFSM.State>(TrainingControllerFSM.State.Initialising, StartInitialisingState);
            // Only Training has update and exit bindings, and they go straight to the subclass.
            // Per-frame game logic therefore runs only between StartGame and FinishTraining.
            m_fsm.AddStateBinding<TrainingControllerFSM.State>(TrainingControllerFSM.State.Training, StartTrainingState, UpdateTrainingStateInternal, EndTrainingStateInternal);
            m_fsm.AddStateBinding<TrainingControllerFSM.State>(TrainingControllerFSM.State.Trained, StartTrainedState);
            m_fsm.Start<TrainingControllerFSM.State>(TrainingControllerFSM.State.Initialising);
        }

        public override void Update()
        {
            // Forwards each frame to the FSM, which calls UpdateTrainingStateInternal while in
            // Training.
            m_fsm.Update();
        }

        public override void OnDispose()
        {
            m_coroutine.Stop();
            base.OnDispose();
        }

        /// <summary>
        /// Before the result, the back button pauses time and asks for confirmation, and time
        /// resumes whichever answer is given. A confirmed quit adds one to s_trainingAds, so
        /// abandoning a session counts toward the interstitial threshold just like finishing one.
        /// </summary>
        protected override void OnBackButtonRequest()
        {
            if (!m_finished)
            {
                m_timeService.Pause();

                PopupYesNoView popupYesNo = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion) as PopupYesNoView;
                popupYesNo.SetLocalisedHeaderText("QuitTrainingHeader");
                popupYesNo.SetLocalisedBodyText("QuitTrainingBody");
                popupYesNo.OnPopupDecided += (bool confirmed) =>
                {
                    m_timeService.Resume();

                    if (confirmed)
                    {
                        TrainingLocalDirector.s_trainingAds++;
                        base.OnBackButtonRequest();
                    }
                };
                // Returns so the scene is not left before the player answers.
                return;
            }

            base.OnBackButtonRequest();
        }

        /// <summary>
        /// Scans the top-level keys of the JSON object for difficultyID and passes only that
        /// entry's value to the subclass overload. If no key matches, the subclass overload is
        /// never called.
        /// </summary>
        public void DeserializeDifficulty(object data, string difficultyID)
        {
            Dictionary<string, object> dict = JsonWrapper.AsDictionary(data, true);

            foreach (KeyValuePair<string, object> pair in dict)
            {
                if (pair.Key == difficultyID)
                {
                    DeserializeDifficulty(pair.Value);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves from Initialising to Training. Entering Training logs the metric, switches the
        /// view and calls StartTrainingStateInternal.
        /// </summary>
        public void StartGame()
        {
            m_fsm.ExecuteAction(TrainingControllerFSM.Action.Train);
        }

        /// <summary>
        /// Subclasses call this when their game ends. It enters Trained, which grants the rewards
        /// and loads the rewards scene.
        /// </summary>
        protected void FinishTraining()
        {
            m_fsm.ExecuteAction(TrainingControllerFSM.Action.EndTraining);
        }

        public abstract void SetDifficultyData(TrainingDifficultyData difficultyData);
        public abstract void Initialise();
        /// <summary>
        /// May return any float, because StartTrainedState clamps the value to the range 0 to 1
        /// before ranking.
        /// </summary>
        protected abstract float GetPerformance();
        protected abstract void DeserializeDifficulty(object jsonData);
        protected abstract void StartTrainingStateInternal();
        protected abstract void UpdateTrainingStateInternal();
        protected abstract void EndTrainingStateInternal();

        void StartInitialisingState()
        {
            RegisterBackButton();

            // Reads the saved character for its scale and outfit, then copies that outfit onto the
            // new controller's own model before refreshing its view.
            m_characterModel = m_gameProgressService.GetCharacter(TrainingLocalDirector.s_playerCharacterID);
            m_characterController = m_characterFactory.CreateCharacter(TrainingLocalDirector.s_playerCharacterID);
            m_characterController.AttachTo(m_characterHolder);
            m_characterController.SetScale(m_characterModel.m_scale);
            m_characterController.CharacterModel.SetOutfit(m_characterModel.Outfit);
            m_characterController.CharacterView.UpdateOutfit();

            m_trainingView.Initialise();
        }

        void StartTrainingState()
        {
            m_metricsService.LogEvent(MetricsIdentifiers.k_training, new string[] { m_trainingData.m_id });
            m_trainingView.SetStateTraining();
            StartTrainingStateInternal();
        }

        void StartTrainedState()
        {
            // Example: a score of 1.3 becomes 1 and a score of -0.2 becomes 0, so the rank, points
            // and credits all see a value between 0 and 1.
            float performance = Mathf.Clamp01(GetPerformance());
            string rank = m_trainingService.GetRank(m_trainingData, performance);
            m_trainingView.SetRank(rank);
            m_finished = true;

            bool showInterstitial = false;

            TrainingLocalDirector.s_trainingSpins++;
            TrainingLocalDirector.s_trainingAds++;
            // Interstitial pacing: with m_trainingAds set to 3, the counter goes 1, 2, 3, and the
            // third result shows an ad and resets the counter to 0.
            if (TrainingLocalDirector.s_trainingAds >= m_gameSettingsService.m_trainingAds)
            {
                showInterstitial = true;
                TrainingLocalDirector.s_trainingAds = 0;
            }

            RewardsContainer rewards = new RewardsContainer();

            int trainingPoints = m_trainingService.TrainCharacter(m_characterModel, m_trainingData.m_id, TrainingLocalDirector.s_difficulty, performance);
            rewards.m_currencies.Add("trainingPoints", trainingPoints);
            // The same amounts are recorded as pending on the model and in the bank next to the
            // real deposit. The rewards container carries them to the rewards scene.
            m_characterModel.m_pendingHP = trainingPoints;

            int credits = m_trainingService.GetCredits(m_trainingData.m_id, TrainingLocalDirector.s_difficulty, performance);
            m_bankService.Deposit("credits", credits);
            m_bankService.AddPending("credits", credits);
            m_metricsService.LogSourceCreditsEvent(credits, MetricsIdentifiers.k_typeGameplay, MetricsIdentifiers.k_training);
            rewards.m_currencies.Add("credits", credits);

            TrainRewardModel trainModel = new TrainRewardModel();
            trainModel.m_rank = rank;

            // Top rank is judged by TrainRewardModel from the rank string alone. The celebration
            // waits two seconds and is kept in m_coroutine so OnDispose can stop it.
            if (m_allowCelebration && trainModel.IsTopRank())
            {
                m_coroutine = GlobalDirector.WaitFor(2.0f, () =>
                {
                    m_characterController.Celebrate();
                });
            }

            // These statics are the only hand-off to the rewards scene, so all of them must be set
            // before it loads.
            RewardsLocalDirector.s_exitScene = SceneIdentifiers.k_characterDetails;
            RewardsLocalDirector.s_rewards = rewards;
            RewardsLocalDirector.s_characterID = m_characterModel.m_id;
            RewardsLocalDirector.s_showInterstitial = showInterstitial;
            RewardsLocalDirector.s_trainModel = trainModel;

            m_sceneService.LoadSceneAdditively(SceneIdentifiers.k_rewards);
        }

        /// <summary>
        /// Time stays paused while the info popup is up and resumes only when it is dismissed.
        /// </summary>
        void OnInfoRequested()
        {
            m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
            m_timeService.Pause();
            PopupView infoPopup = m_trainingFactory.ShowTrainingPanel(PopupIdentifiers.k_popupTraining, m_trainingData.m_id);

            infoPopup.OnPopupDismissed += (PopupView popup) =>
            {
                m_timeService.Resume();
            };
        }
    }

}
