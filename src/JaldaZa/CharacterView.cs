/*
 * Drives a character's on-screen presentation: an Animator for triggered animations, a spritesheet
 * setter for body, hair and suit, sprite tinting and scaling. Initialise binds a CharacterModel
 * and applies its outfit. Later outfit changes can be queued with RequestOutfitUpdate and are
 * applied on the next Update. Start hooks the Animator's SubStateEventsBehaviour instances and the
 * touch component and turns their callbacks into OnAttackFinished, OnStumbleFinished and
 * OnCharacterTapped. OnDestroy removes those hooks.
 */
using CoreFramework;
using System;
using UnityEngine;

namespace JaldaZa
{
	public class CharacterView : MonoBehaviour
	{
		//-----------------------------------------------
		// Constants
		//-----------------------------------------------
		
		private const string k_keyEnd = "End";
		private const string k_keyVariant = "Variant";

		private const float k_headScale = 0.85f;

		//-----------------------------------------------
		// Fields
		//-----------------------------------------------
		
		[SerializeField]
		private Animator m_animator;
		[SerializeField]
		private CharacterAnimationListener m_animationListener;

		[SerializeField]
		private SpritesheetSetter m_spritesheetSetter;
		[SerializeField]
		private Transform m_characterHolder;
		[SerializeField] private Transform m_characterHead;

		[SerializeField]
		private TouchComponent m_touchComponent;

		/// <summary>
		/// Update polls this flag, so several requests within one frame result in a single
		/// UpdateOutfit call.
		/// </summary>
		[SerializeField]
		private bool m_requestUpdate;
		
		//-----------------------------------------------
		// Public Events
		//-----------------------------------------------

		public event Action OnAttackFinished;
		public event Action OnStumbleFinished;

		public event Action<Vector2> OnCharacterTapped;

		private CharacterModel m_model;

		private SubStateEventsBehaviour[] m_behaviours;

		//-----------------------------------------------
		// Public Properties
		//-----------------------------------------------
		public Transform CharacterHead { get { return m_characterHead; } }
		public TouchComponent TouchComponent { get { return m_touchComponent; } }
		public CharacterAnimationListener AnimationListener { get { return m_animationListener; } }
		//-----------------------------------------------
		// Unity events
		//-----------------------------------------------
		private void Update()
		{
			if(m_requestUpdate)
			{
				m_requestUpdate = false;
				UpdateOutfit();
			}
		}

		private void Start()
		{
			m_behaviours = m_animator.GetBehaviours<SubStateEventsBehaviour>();

			foreach (SubStateEventsBehaviour behaviour in m_behaviours)
			{
				behaviour.OnEnterSubState += OnEnterSubState;
				behaviour.OnExitSubState += OnExitSubState;
			}

			if (m_touchComponent != null)
			{
				m_touchComponent.OnTouchedUp += OnTapped;
			}
		}

		private void OnDestroy()
		{
			// Null when Start never ran, in which case there is nothing to unsubscribe.
			if(m_behaviours != null)
			{
				foreach (SubStateEventsBehaviour behaviour in m_behaviours)
				{
					behaviour.OnEnterSubState -= OnEnterSubState;
					behaviour.OnExitSubState -= OnExitSubState;
				}
			}

			if (m_touchComponent != null)
			{
				m_touchComponent.OnTouchedUp -= OnTapped;
			}
		}
		//-----------------------------------------------
		// Public methods
		//-----------------------------------------------

		public void Initialise(CharacterModel model)
		{
			m_model = model;
			UpdateOutfit();
		}

		public void SetScale(float scale)
		{
			m_characterHolder.localScale = Vector3.one * scale;
			// The head is scaled by k_headScale divided by the holder scale; e.g. scale 0.5 gives
			// a head scale of 1.7.
			m_characterHead.localScale = Vector3.one * (k_headScale / scale);
		}

		public void PauseAnim()
		{
			// Speed 0 freezes the Animator in place; ResumeAnim restores speed 1, not any earlier
			// custom speed.
			m_animator.speed = 0;
		}

		public void ResumeAnim()
		{
			m_animator.speed = 1;
		}

		public void RequestOutfitUpdate()
		{
			m_requestUpdate = true;
		}

		public void Play(string animationName, Action callback = null)
		{
			m_animator.PlayAnimation(animationName, callback);
		}

		public void Trigger(string triggerName)
		{
			// Unity's integer Random.Range excludes the upper bound, so with 3 variants the pick
			// is 0, 1 or 2.
			int variant = UnityEngine.Random.Range(0, AnimationIdentifiers.GetVariantAmount(triggerName));

			Trigger(triggerName, variant);
		}

		public void CancelTrigger(string triggerName)
		{
			m_animator.ResetTrigger(triggerName);
		}

		public void Trigger(string triggerName, int variant)
		{
			// The variant integer is set before the trigger so that transitions fired by the
			// trigger can read the chosen variant.
			m_animator.SetInteger(k_keyVariant, variant);
			m_animator.SetTrigger(triggerName);
		}
		
		public void SetAnimationSuccess(bool success)
		{
			m_animator.SetBool(AnimationIdentifiers.k_boolSuccess, success);
		}

		public void SetAnimationDraw(bool draw)
		{
			m_animator.SetBool(AnimationIdentifiers.k_boolDraw, draw);
		}

		public void SetAnimationEnd(bool end)
		{
			m_animator.SetBool(k_keyEnd, end);
		}
		
		public void ShowSilhouette()
		{
			ColourAllSprites(Color.black);
		}

		public void ShowDimmed()
		{
			ColourAllSprites(Color.grey);
		}

		public void ColourAllSprites(Color colour)
		{
			// Includes renderers on this GameObject itself; this overload skips inactive children.
			SpriteRenderer[] spriteRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>();

			foreach(SpriteRenderer spriteRenderer in spriteRenderers)
			{
				spriteRenderer.color = colour;
			}
		}

		public void ForceSuit(int suitIndex)
		{
			// Replaces the name formats with all three suit formats before applying the suit sheet
			// for the given index.
			m_spritesheetSetter.ClearFormat();
			m_spritesheetSetter.AddNameFormat("{0}B");
			m_spritesheetSetter.AddNameFormat("{0}Out");
			m_spritesheetSetter.AddNameFormat("{0}OutB");
			m_spritesheetSetter.UpdateSpritesheet(OutfitModel.GetSuitPath(suitIndex));
		}

		public void ForceSuit(string suitname, Color colour)
		{
			m_spritesheetSetter.ClearFormat();
			m_spritesheetSetter.AddNameFormat("{0}B");
			m_spritesheetSetter.AddNameFormat("{0}Out");
			m_spritesheetSetter.AddNameFormat("{0}OutB");
			m_spritesheetSetter.UpdateSpritesheet(OutfitModel.GetSuitPath(suitname), colour);
		}

		public void UpdateOutfit()
		{
			if(m_model != null)
			{
				// Name formats stay until ClearFormat is called. Body and hair are therefore
				// applied with only the {0}B format, and the suit afterwards with all three.
				// Moving the suit call earlier would change which formats it gets.
				m_spritesheetSetter.ClearFormat();
				m_spritesheetSetter.AddNameFormat("{0}B");
				m_spritesheetSetter.UpdateSpritesheet(m_model.Outfit.GetBodyPath());
				m_spritesheetSetter.UpdateSpritesheet(m_model.Outfit.GetHairPath());

				m_spritesheetSetter.AddNameFormat("{0}Out");
				m_spritesheetSetter.AddNameFormat("{0}OutB");
				m_spritesheetSetter.UpdateSpritesheet(m_model.Outfit.GetSuitPath());
			}
		}

		private void OnEnterSubState(string subStateName)
		{

		}

		private void OnExitSubState(string subStateName)
		{
			// Maps sub-state exits to events; any other sub-state name is ignored.
			if (subStateName == AnimationIdentifiers.k_subNameAttack)
			{
				OnAttackFinished.SafeInvoke();
			}
			else if (subStateName == AnimationIdentifiers.k_subNameStumble)
			{
				OnStumbleFinished.SafeInvoke();
			}
		}

		private void OnTapped(TouchComponent touchComponent, Vector2 position)
		{
			// The TouchComponent argument is dropped, so listeners receive only the tap position.
			OnCharacterTapped.SafeInvoke(position);
		}
	}
}
