/*
 * Runs a photo-booth scene that shows one owned character against a chosen backdrop and frame, and
 * lets the player pose, zoom, restyle, photograph and share it. The constructor builds the
 * character, loads frames and backdrops, and registers state callbacks on the inherited FSM. Each
 * state subscribes to view events on entry and removes them on exit, and those events raise FSM
 * actions. Switching character or going to restyle reloads scenes, so the chosen character and the
 * per-character outfit, hair, backdrop and frame indices live in static fields that outlast this
 * instance.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TMPro;

using DG.Tweening;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
	public sealed class ToyboxController : SceneFSMController
	{
		//--- Static Members ---//
		private static string m_characterID = string.Empty;

		/// <summary>
		/// Per-character selections keyed by character ID; being static, they are kept when the
		/// toybox scene is reloaded for another character.
		/// </summary>
		private static Dictionary<string, int> m_currentOutfit = new Dictionary<string, int>();
		private static Dictionary<string, int> m_currentHair = new Dictionary<string, int>();
		private static Dictionary<string, int> m_currentBackdrop = new Dictionary<string, int>();
		private static Dictionary<string, int> m_currentFrame = new Dictionary<string, int>();

		//--- Constants ---//
		private const string k_screenshotFilePath = "JaldaZaScreenshot.png";
		/// <summary>
		/// The constructor's loading loop fills {0} with 0, 1, 2 and so on.
		/// </summary>
		private const string k_framePathFormat = "Prefabs/StudioFrames/StudioFrame{0}";
		/// <summary>
		/// {0} takes a league ID to name that league's fight background.
		/// </summary>
		private const string k_backdropPathFormat = "Prefabs/Backgrounds/{0}Fight";
		
		private const string k_actionNext = "Next";
		private const string k_actionSnap = "Snap";
		private const string k_actionShare = "Share";
		private const string k_actionZoomIn = "ZoomIn";
		private const string k_actionZoomOut = "ZoomOut";

		private const string k_stateIntro = "Intro";
		private const string k_stateFar = "Far";
		private const string k_stateClose = "Close";
		private const string k_stateSnapshot = "Snap";
		private const string k_stateShare = "Share";
		private const string k_stateZoomIn = "ZoomIn";
		private const string k_stateZoomOut = "ZoomOut";

		private const float k_introDuration = 1;
		private const float k_zoomDuration = 1;

		//--- Members ---//
		private ToyboxView m_view;

		private CharacterController m_displayCharacter;

		private GameProgressService m_gameProgressService;
		private OutfitService m_outfitService;
		private LeagueService m_leagueService;
		private MetricsService m_metricsService;
		private CharacterFactory m_characterFactory;

		private float m_scale = 1;

		/// <summary>
		/// m_backdrops is set to this same list object, so league backdrops are appended after
		/// these six entries.
		/// </summary>
		private readonly List<string> k_defaultBackdrops = new List<string>() {
			"Prefabs/Backgrounds/Backdrop",
			"Prefabs/Backgrounds/RedCarpet",
			"Prefabs/Backgrounds/Outdoor",
			"Prefabs/Backgrounds/Sea",
			"Prefabs/Backgrounds/City",
			"Prefabs/Backgrounds/Trophies"
		};
		private readonly Vector3 k_introPosition = new Vector3(-10, -1.75f, 0);
		private readonly Vector3 k_zoomedInScale = Vector3.one * 1.2f;
		private readonly Vector3 k_zoomedInPosition = Vector3.down * 6.25f;
		private readonly Vector3 k_zoomedOutScale = Vector3.one * 0.6f;
		private readonly Vector3 k_zoomedOutPosition = Vector3.down * 1.75f;

		/// <summary>
		/// Each pose button keeps its own index, cycled modulo the variant count of its trigger.
		/// </summary>
		private int m_currentVariant;
		private int m_currentSmileVariant;
		private int m_currentSillyVariant;
		private int m_currentSeriousVariant;

		private int m_currentCharacter;
		private int m_totalCharacters;

		/// <summary>
		/// The FSM action OnGoBack raises to leave Snap or Share: ZoomOut when the photo was taken
		/// from the far view, ZoomIn from the close view.
		/// </summary>
		private string m_goBackAction = string.Empty;
		private List<string> m_backdrops = new List<string>();
		private GameObject m_backdropObject;
		private List<GameObject> m_frames = new List<GameObject>();
		private GameObject m_frameObject;

		private Coroutine m_coroutine = null;

		private Sequence m_zoomSequence;

		public ToyboxController(LocalDirector localDirector, ToyboxView view)
			: base(localDirector, view, SceneIdentifiers.k_mainMenu)
		{
			m_view = view;

			m_gameProgressService = CoreFramework.GlobalDirector.Service<GameProgressService>();
			m_characterFactory = CoreFramework.GlobalDirector.Factory<CharacterFactory>();
			m_outfitService = CoreFramework.GlobalDirector.Service<OutfitService>();
			m_leagueService = CoreFramework.GlobalDirector.Service<LeagueService>();
			m_metricsService = CoreFramework.GlobalDirector.Service<MetricsService>();

			// Must run before UpdateFrame and UpdateBackdrop, because it fills an empty
			// m_characterID with the first ordered character, and those look-ups key on that ID.
			CreateCharacter(m_characterID);

			// Loads StudioFrame0, StudioFrame1 and so on until a load returns null, so frame
			// prefabs need contiguous numbers and a gap hides every frame after it. StudioFrame0
			// must exist because UpdateFrame indexes the list.
			int frameIndex = 0;
			GameObject frame;
			do
			{
				frame = CoreFramework.ResourceUtils.Load<GameObject>(string.Format(k_framePathFormat, frameIndex));
				if (frame != null)
				{
					m_frames.Add(frame);
					++frameIndex;
				}
			}
			while (frame != null);

			UpdateFrame();
			
			//--- Load backdrops ---//
			m_backdrops = k_defaultBackdrops;
			// Each unlocked league adds one backdrop; a league with ID X maps to
			// "Prefabs/Backgrounds/XFight".
			List<LeagueData> leagues = m_leagueService.GetUnlockedLeagues();
			foreach (LeagueData league in leagues)
			{
				m_backdrops.Add(string.Format(k_backdropPathFormat, league.m_id));
			}
			UpdateBackdrop();

			//--- Setup navigation ---//
			m_totalCharacters = m_gameProgressService.GetOwnedCharacterIDs().Count;
			
			// With 3 owned characters and index 2, Previous shows and Next hides; at index 0 only
			// Next shows.
			m_view.NavigationItem.ShowPrevious(m_currentCharacter > 0);
			m_view.NavigationItem.ShowNext(m_currentCharacter < m_totalCharacters - 1);
			
			m_fsm.RegisterStateCallback(k_stateIntro, EnterStateIntro);
			m_fsm.RegisterStateCallback(k_stateZoomIn, EnterStateZoomIn);
			m_fsm.RegisterStateCallback(k_stateZoomOut, EnterStateZoomOut);
			m_fsm.RegisterStateCallback(k_stateFar, EnterStateFar, null, ExitStateFar);
			m_fsm.RegisterStateCallback(k_stateClose, EnterStateClose, null, ExitStateClose);
			m_fsm.RegisterStateCallback(k_stateSnapshot, EnterStateSnapshot, null, ExitStateSnapshot);
			m_fsm.RegisterStateCallback(k_stateShare, EnterStateShare, null, ExitStateShare);

			// The first Next action starts the flow, and EnterStateIntro raises Next again without
			// waiting for its tween to finish.
			m_fsm.ExecuteAction(k_actionNext);
		}

		#region ISceneController Methods
		public override void OnDispose()
		{
			// Stops the screenshot coroutine and the zoom tween before base disposal so neither
			// keeps acting on this scene's objects.
			m_coroutine.Stop();
			
			m_zoomSequence.Stop(false);

			base.OnDispose();
		}
		#endregion

		#region Intro State
		private void EnterStateIntro()
		{
			// All three button groups start hidden; the zoom states set or fade them back in.
			m_view.SwapGroup.alpha = 0;
			m_view.FarGroup.alpha = 0;
			m_view.CloseGroup.alpha = 0;

			// The character starts off to the left at x = -10 and walks in over k_introDuration.
			m_view.PlayerHolder.position = k_introPosition;

			m_zoomSequence = DOTween.Sequence();
			// Ends at the far-view position the zoom-out also uses.
			m_zoomSequence.Insert(0, m_view.PlayerHolder.DOMove(k_zoomedOutPosition / Mathf.Max(m_scale, 1), k_introDuration));
			m_zoomSequence.Play();

			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerWalk);

			m_fsm.ExecuteAction(k_actionNext);
		}

		private void CreateCharacter(string characterID)
		{
			// From here on the method reads the static m_characterID; the constructor passes the
			// same value in.
			if (characterID == string.Empty)
			{
				m_characterID = m_gameProgressService.GetOrderedCharacters().GetFirst().m_id;
			}
			CharacterModel characterModel = m_gameProgressService.GetCharacter(m_characterID);

			// The position among the owned fighters, as the navigation counts them (slots may have gaps).
			m_currentCharacter = m_gameProgressService.GetOrderedCharacters().IndexOf(characterModel);

			// Zoom and intro targets divide by this scale so that characters of different sizes
			// are framed alike.
			m_scale = characterModel.m_scale;

			// The earlier display character is disposed before the new one is created, leaving one
			// character under PlayerHolder.
			if (m_displayCharacter != null)
			{
				m_displayCharacter.Dispose();
				m_displayCharacter = null;
			}
			m_displayCharacter = m_characterFactory.CreateCharacter(m_characterID);
			m_displayCharacter.SetScale(m_scale);
			m_displayCharacter.AttachTo(m_view.PlayerHolder);

			m_displayCharacter.SetBody(characterModel.Outfit.m_bodyIndex);

			// Priority goes to a pending suit index from ToyboxLocalDirector (0 or more), then
			// this character's stored choice, then its saved outfit. For example, s_suitIndex 3
			// stores 3 and is reset to -1, so the next reload keeps 3 from the dictionary.
			m_currentOutfit[m_characterID] = ToyboxLocalDirector.s_suitIndex >= 0 ? ToyboxLocalDirector.s_suitIndex : !m_currentOutfit.ContainsKey(m_characterID) ? characterModel.Outfit.m_suitIndex : m_currentOutfit[m_characterID];
			// Consumes the pending value so it applies to one character creation only.
			ToyboxLocalDirector.s_suitIndex = -1;
			m_displayCharacter.SetSuit(m_currentOutfit[m_characterID]);

			// Same priority as the suit: pending hair index, then stored choice, then saved
			// outfit.
			m_currentHair[m_characterID] = ToyboxLocalDirector.s_hairIndex >= 0 ? ToyboxLocalDirector.s_hairIndex : !m_currentHair.ContainsKey(m_characterID) ? characterModel.Outfit.m_hairIndex : m_currentHair[m_characterID];
			ToyboxLocalDirector.s_hairIndex = -1;
			m_displayCharacter.SetHair(m_currentHair[m_characterID]);
		}
		#endregion
		
		#region ZoomIn/Out State
		private void EnterStateZoomIn()
		{
			// With m_scale 0.5 the player scale is 1.2 / 0.5 = 2.4, the backdrop scale 1 + 2.4 =
			// 3.4, and the position (0, -6.25, 0) since Max(0.5, 1) = 1. With m_scale 2 these
			// become 0.6, 1.6 and (0, -3.125, 0).
			Vector3 inScale = k_zoomedInScale / m_scale;
			Vector3 backdropScale = Vector3.one + inScale;
			Vector3 inPosition = k_zoomedInPosition / Mathf.Max(m_scale, 1);

			// Close buttons appear at once, while the far and swap groups fade out over the same
			// duration.
			m_view.CloseGroup.alpha = 1;
			
			m_zoomSequence = DOTween.Sequence();
			// Append on an empty sequence starts at time 0 like the Inserts, so all five tweens
			// run together over k_zoomDuration.
			m_zoomSequence.Append(m_view.PlayerHolder.DOScale(inScale, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.BackdropHolder.DOScale(backdropScale, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.PlayerHolder.DOMove(inPosition, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.FarGroup.DOFade(0, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.SwapGroup.DOFade(0, k_zoomDuration));
			m_zoomSequence.Play();
		}

		private void EnterStateZoomOut()
		{
			Vector3 outPosition = k_zoomedOutPosition / Mathf.Max(m_scale, 1);

			m_view.FarGroup.alpha = 1;

			m_zoomSequence = DOTween.Sequence();
			// Reverses the zoom-in: the player goes to 0.6 / m_scale, the backdrop back to scale
			// 1, the close group fades out and the swap group fades in.
			m_zoomSequence.Append(m_view.PlayerHolder.DOScale(k_zoomedOutScale / m_scale, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.BackdropHolder.DOScale(Vector3.one, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.PlayerHolder.DOMove(outPosition, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.CloseGroup.DOFade(0, k_zoomDuration));
			m_zoomSequence.Insert(0, m_view.SwapGroup.DOFade(1, k_zoomDuration));
			m_zoomSequence.Play();

			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);
		}
		#endregion

		#region Far State
		private void EnterStateFar()
		{
			RegisterBackButton();

			// Each subscription here has a matching removal in ExitStateFar. A handler added
			// without its removal would fire twice after the next return to this state.
			m_view.OnIdleRequested += OnIdleRequested;
			m_view.OnPoseRequested += OnPoseRequested;
			m_view.OnWalkRequested += OnWalkRequested;
			m_view.OnSnapRequested += OnSnapRequested;
			m_view.OnCloseRequested += OnCloseRequested;
			m_view.OnFrameRequested += OnSwapFrameRequested;
			m_view.OnBackdropRequested += OnSwapBackdropRequested;
			m_view.OnHairRequested += OnSwapHairRequested;
			m_view.OnOutfitRequested += OnSwapOutfitRequested;

			// A photo taken from here returns through ZoomOut to the far view.
			m_goBackAction = k_actionZoomOut;

			m_view.NavigationItem.OnPreviousRequested += OnPreviousCharacterRequested;
			m_view.NavigationItem.OnNextRequested += OnNextCharacterRequested;
		}

		private void OnCloseRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_fsm.ExecuteAction(k_actionZoomIn);
		}

		private void OnPreviousCharacterRequested()
		{
			// The constructor shows the navigation buttons only while this index stays in range.
			// The new ID goes into the static field and the scene reloads, so the next
			// controller's CreateCharacter builds that character.
			--m_currentCharacter;
			m_characterID = m_gameProgressService.GetOrderedCharacters()[m_currentCharacter].m_id;
			
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			m_sceneService.SwitchToScene(SceneIdentifiers.k_toybox);
		}

		private void OnNextCharacterRequested()
		{
			++m_currentCharacter;
			m_characterID = m_gameProgressService.GetOrderedCharacters()[m_currentCharacter].m_id;
			
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			m_sceneService.SwitchToScene(SceneIdentifiers.k_toybox);
		}

		private void OnIdleRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerIdle);
		}

		private void OnPoseRequested()
		{
			// The index starts at 0, so the first press plays variant 1; with 3 variants, presses
			// give 1, 2, 0, 1 and so on.
			m_currentVariant = (m_currentVariant + 1) % AnimationIdentifiers.GetVariantAmount(AnimationIdentifiers.k_triggerSnap);
			m_displayCharacter.CharacterView.SetAnimationSuccess(true);
			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap, m_currentVariant);
		}

		private void OnWalkRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerWalk);
		}
		
		private void OnSwapOutfitRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
		
			// Passes the league of the suit now shown, and a route back here, to the trophies
			// scene through its static fields before switching.
			TrophiesLocalDirector.s_leagueID = m_outfitService.GetSuitLeague(m_currentOutfit[m_characterID]).m_id;
			TrophiesLocalDirector.s_exitSceneID = SceneIdentifiers.k_toybox;
			m_sceneService.SwitchToScene(SceneIdentifiers.k_trophies);
		}

		private void OnSwapHairRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			CustomiseLocalDirector.s_exitSceneID = SceneIdentifiers.k_toybox;

			CustomiseLocalDirector.s_characterID = m_characterID;
			CustomiseLocalDirector.s_forceType = "Hair";
			// Passes the suit shown here but the hair from the display character's model, and
			// forces the customise scene to open on hair.
			CustomiseLocalDirector.s_forceSuitIndex = m_currentOutfit[m_characterID];
			CustomiseLocalDirector.s_forceHairIndex = m_displayCharacter.CharacterModel.Outfit.m_hairIndex;
			m_sceneService.SwitchToScene(SceneIdentifiers.k_customise);
		}

		private void OnSwapFrameRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			// The index advances by one and Mod against the frame count keeps it among the loaded
			// frames; the choice is stored for this character only.
			m_currentFrame[m_characterID] = (m_currentFrame[m_characterID] + 1).Mod(m_frames.Count);
			UpdateFrame();
		}

		private void OnSwapBackdropRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			// Same stepping as frames, bounded by the backdrop count, which includes league
			// backdrops.
			m_currentBackdrop[m_characterID] = (m_currentBackdrop[m_characterID] + 1).Mod(m_backdrops.Count);
			UpdateBackdrop();
		}
		
		private void ExitStateFar()
		{
			UnregisterBackButton();

			m_view.OnIdleRequested -= OnIdleRequested;
			m_view.OnPoseRequested -= OnPoseRequested;
			m_view.OnWalkRequested -= OnWalkRequested;
			m_view.OnSnapRequested -= OnSnapRequested;
			m_view.OnCloseRequested -= OnCloseRequested;
			m_view.OnFrameRequested -= OnSwapFrameRequested;
			m_view.OnBackdropRequested -= OnSwapBackdropRequested;
			m_view.OnHairRequested -= OnSwapHairRequested;
			m_view.OnOutfitRequested -= OnSwapOutfitRequested;

			m_view.NavigationItem.OnPreviousRequested -= OnPreviousCharacterRequested;
			m_view.NavigationItem.OnNextRequested -= OnNextCharacterRequested;
		}
		#endregion
		
		#region Close State
		private void EnterStateClose()
		{
			// Back in close view raises the zoom-out, the same as the far button.
			RegisterBackButton(OnFarRequested);

			m_view.OnSmileRequested += OnSmileRequested;
			m_view.OnSillyRequested += OnSillyRequested;
			m_view.OnSeriousRequested += OnSeriousRequested;
			m_view.OnSnapRequested += OnSnapRequested;
			m_view.OnFarRequested += OnFarRequested;

			// A photo taken from close view returns through ZoomIn.
			m_goBackAction = k_actionZoomIn;
		}

		private void OnFarRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_fsm.ExecuteAction(k_actionZoomOut);
		}

		private void OnSmileRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			// Smile and silly share the snap trigger but keep separate counters, and differ only
			// in the success flag set before triggering.
			m_currentSmileVariant = (m_currentSmileVariant + 1) % AnimationIdentifiers.GetVariantAmount(AnimationIdentifiers.k_triggerSnap);
			m_displayCharacter.CharacterView.SetAnimationSuccess(true);
			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap, m_currentSmileVariant);
		}

		private void OnSillyRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_currentSillyVariant = (m_currentSillyVariant + 1) % AnimationIdentifiers.GetVariantAmount(AnimationIdentifiers.k_triggerSnap);
			m_displayCharacter.CharacterView.SetAnimationSuccess(false);
			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerSnap, m_currentSillyVariant);
		}

		private void OnSeriousRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			// Serious uses its own trigger and its own variant count.
			m_currentSeriousVariant = (m_currentSeriousVariant + 1) % AnimationIdentifiers.GetVariantAmount(AnimationIdentifiers.k_triggerSerious);
			m_displayCharacter.CharacterView.SetAnimationSuccess(true);
			m_displayCharacter.CharacterView.Trigger(AnimationIdentifiers.k_triggerSerious, m_currentSeriousVariant);
		}

		private void ExitStateClose()
		{
			UnregisterBackButton(OnFarRequested);

			m_view.OnSmileRequested -= OnSmileRequested;
			m_view.OnSillyRequested -= OnSillyRequested;
			m_view.OnSeriousRequested -= OnSeriousRequested;
			m_view.OnSnapRequested -= OnSnapRequested;
			m_view.OnFarRequested -= OnFarRequested;
		}

		private void OnSnapRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			
			// The pose stays frozen through Snap and Share; the exit callbacks of both states
			// resume it.
			m_displayCharacter.CharacterView.PauseAnim();
			
			m_fsm.ExecuteAction(k_actionSnap);
		}
		#endregion

		#region Snapshot State
		private void EnterStateSnapshot()
		{
			// Removes any earlier screenshot before the new one is written to the same cache path.
			FileSystem.DeleteFile(k_screenshotFilePath, FileSystem.Location.Cache);

			// Back and share are wired only inside the write-complete callback, so neither can act
			// before the PNG exists on disk.
			m_coroutine = CoreFramework.GlobalDirector.ExecuteCoroutine(
				TakeScreenshot(
					m_view.GetScreenshotRect(),
					screenshotData => FileSystem.WriteBinaryFileAsync(screenshotData, k_screenshotFilePath, FileSystem.Location.Cache, () =>
					{
						RegisterBackButton(OnGoBack);
						m_view.OnShareRequested += OnShareRequested;
					}
				)
			));
		}

		private void OnGoBack()
		{
			// Uses whichever action the last far or close state stored in m_goBackAction.
			m_fsm.ExecuteAction(m_goBackAction);
		}
		
		private IEnumerator TakeScreenshot(Rect snapRect, System.Action<byte[]> callback)
		{
			// ReadPixels copies from the rendered screen, so the capture waits until the frame has
			// finished rendering.
			yield return new WaitForEndOfFrame();
			
			// Width and height are truncated to whole pixels, and RGB24 drops alpha.
			Texture2D tex = new Texture2D((int)snapRect.width, (int)snapRect.height, TextureFormat.RGB24, false);
			tex.ReadPixels(snapRect, 0, 0);
			tex.Apply();
			byte[] screenshot = tex.EncodeToPNG();
			// The PNG bytes are already encoded, so the texture is destroyed before the callback
			// runs.
			Object.Destroy(tex);
			
			callback.SafeInvoke(screenshot);
		}

		private void OnShareRequested()
		{
			m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
			m_fsm.ExecuteAction(k_actionShare);
		}
		
		private void ExitStateSnapshot()
		{
			UnregisterBackButton(OnGoBack);
			m_view.OnShareRequested -= OnShareRequested;

			m_displayCharacter.CharacterView.ResumeAnim();
		}
		#endregion

		#region Share State
		private void EnterStateShare()
		{
			// Back and share are wired again because ExitStateSnapshot removed them on the way
			// into this state.
			RegisterBackButton(OnGoBack);
			m_view.OnShareRequested += OnShareRequested;
	
			m_metricsService.LogEvent(MetricsIdentifiers.k_shareSnap);
	
			m_displayCharacter.CharacterView.PauseAnim();
	
			string title = "ShareSnapTitle".LocaliseGame();
			// The body text is formatted with the share URL from GameSettings.
			string text = "ShareSnapBody".LocaliseGame(GameSettings.Instance().GetShareURL());
			// Shares the file written during the Snap state, by its absolute cache path.
			string filePath = FileSystem.GetAbsolutePath(k_screenshotFilePath, FileSystem.Location.Cache);
			new NativeShare()
				.AddFile(filePath, "image/png")
				.SetSubject(title)
				.SetText(text)
				.Share();
		}

		private void ExitStateShare()
		{
			UnregisterBackButton(OnGoBack);
			m_view.OnShareRequested -= OnShareRequested;

			m_displayCharacter.CharacterView.ResumeAnim();
		}
		#endregion
		
		#region Utility Methods
		private void UpdateFrame()
		{
			if (m_frameObject != null)
			{
				Object.Destroy(m_frameObject);
			}

			// The first visit for a character defaults to frame 0.
			if (!m_currentFrame.ContainsKey(m_characterID))
			{
				m_currentFrame[m_characterID] = 0;
			}

			// With worldPositionStays false, the prefab keeps its local transform under
			// FrameHolder.
			m_frameObject = Object.Instantiate(m_frames[m_currentFrame[m_characterID]], m_view.FrameHolder, false);
		}

		private void UpdateBackdrop()
		{
			if (m_backdropObject != null)
			{
				Object.Destroy(m_backdropObject);
			}

			if (!m_currentBackdrop.ContainsKey(m_characterID))
			{
				m_currentBackdrop[m_characterID] = 0;
			}

			// After loading under BackdropHolder, the backdrop is reset to the world origin and
			// unit local scale, so every backdrop is placed the same way.
			m_backdropObject = m_backdrops[m_currentBackdrop[m_characterID]].LoadAndInstantiateGameObject(m_view.BackdropHolder);
			m_backdropObject.transform.position = Vector3.zero;
			m_backdropObject.transform.localScale = Vector3.one;
		}
		#endregion
	}
}
