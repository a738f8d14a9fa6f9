/*
 * Sets up a training scene from static fields that name the character, training and difficulty.
 * Once the connection service reports a connection, it picks the view object for the training ID
 * and has the factory build that training's controller. It then loads difficulty JSON into the
 * controller, initialises it, and starts the game when the start animation finishes.
 */
using CoreFramework;
using CoreFramework.Json;
using FrameworkOverlay;
using TMPro;
using UnityEngine;

namespace JaldaZa
{
	public sealed class TrainingLocalDirector : LocalDirector
	{
		private const string k_difficultyPathFormat = "Metadata/TrainingDifficulties/{0}Data";
		private const string k_introTextFormat = "Intro{0}";
		private const string k_animationStart = "Start";

		/// <summary>
		/// s_trainingID keys the view dictionary, the difficulty asset path and the intro text.
		/// </summary>
		public static string s_playerCharacterID = string.Empty;
		public static string s_trainingID = string.Empty;
		public static string s_difficulty = string.Empty;
		public static int s_trainingAds = 0;
		public static int s_trainingSpins = 0;

		[SerializeField]
		private TextMeshProUGUI m_introText;
		[SerializeField]
		private Transform m_characterHolder;
		[SerializeField]
		private Transform m_backgroundHolder;
		[SerializeField]
		private Animator m_startAnimator;
		/// <summary>
		/// Maps each training ID to its view object in the scene.
		/// </summary>
		[SerializeField]
		private DictionaryStringGameObject m_trainingView = new DictionaryStringGameObject();

		private GameProgressService m_gameProgressService = null;
		private TrainingFactory m_trainingFactory = null;

		private Coroutine m_coroutine = null;

		protected override void OnRegisteringLocalServices()
		{
			m_gameProgressService = GlobalDirector.Service<GameProgressService>();
			m_trainingFactory = m_factorySupplier.RegisterFactory<TrainingFactory>();
		}

		protected override void OnDirectorDispose()
		{
			m_coroutine.Stop();
		}

		protected override void StartInitialisedState()
		{
			ConnectionService connectionService = GlobalDirector.Service<ConnectionService>();
			connectionService.CallWhenConnected(() =>
			{
				GameObject trainingObject = m_trainingView[s_trainingID];
				TrainingController controller = m_trainingFactory.CreateTrainingController(trainingObject, m_backgroundHolder, m_characterHolder, s_trainingID);
				// Difficulty must be applied before Initialise, which reads it; for example,
				// TrainPoseController sizes its buttons from ButtonAmount.
				SetDifficulty(controller);
				controller.Initialise();

				// Builds a key such as "IntroTrain02", which is localised before display.
				string introText = string.Format(k_introTextFormat, s_trainingID);
				m_introText.SafeText(introText.LocaliseGame());

				// Kept so OnDirectorDispose can stop it. StartGame runs only when the start
				// animation completes.
				m_coroutine = m_startAnimator.PlayAnimation(k_animationStart, () =>
				{
					controller.StartGame();
				});
			});
		}

		private void SetDifficulty(TrainingController controller)
		{
			// For example a training ID of "Train02" loads "Metadata/TrainingDifficulties/Train02Data"
			// from Resources.
			string difficultyPath = string.Format(k_difficultyPathFormat, s_trainingID);
			TextAsset difficultyAsset = Resources.Load<TextAsset>(difficultyPath);
			// Without the asset, the controller keeps the difficulty values it already holds.
			if (difficultyAsset != null)
			{
				object difficultyData = JsonWrapper.ParseJsonFromTextAsset(difficultyAsset);
				controller.DeserializeDifficulty(difficultyData, s_difficulty);
			}
		}
	}
}
