/*
 * Replaces the sprites on the child SpriteRenderers of its GameObject with those of a spritesheet
 * loaded from Resources. Renderers are keyed by GameObject name. Each loaded sprite's name is run
 * through every name format, and any renderer whose name equals the result receives that sprite
 * and its texture. The script also runs in edit mode, and the renderer map is rebuilt whenever it
 * is empty, so calls made before Awake still work. The current path is cached so that loading the
 * same sheet again does nothing; ResetSprites clears that cache.
 */
using System.Collections.Generic;

using UnityEngine;
using CoreFramework;

namespace JaldaZa
{
    [ExecuteInEditMode]
    public sealed class SpritesheetSetter : MonoBehaviour
    {
        /// <summary>
        /// The "{0}" format maps a sprite to the renderer with exactly the same name.
        /// </summary>
        static readonly List<string> k_defaultFormat = new List<string>{ "{0}" };

        /// <summary>
        /// Each instance starts from its own copy, so AddNameFormat never changes the shared static
        /// default.
        /// </summary>
        List<string> m_spriteFormat = new List<string>(k_defaultFormat);

        Dictionary<string, SpriteRenderer> m_renderers = new Dictionary<string, SpriteRenderer>();

        string m_currentSpritesheet = string.Empty;

        void Awake()
        {
            InitialiseRenderers();
        }

        public void AddNameFormat(string format)
        {
            // AddUnique keeps one copy of each format, so the same format is not tried twice per
            // sprite.
            m_spriteFormat.AddUnique(format);
        }

        public void ClearFormat()
        {
            m_spriteFormat = new List<string>(k_defaultFormat);
        }

        public void SetNameFormat(List<string> formats)
        {
            // The caller's list is stored itself rather than copied, so later changes the caller
            // makes to it alter matching. ClearFormat replaces it with a fresh default copy.
            m_spriteFormat = formats;
        }

        public List<SpriteRenderer> UpdateSpritesheet(string spritesheetPath)
        {
            List<SpriteRenderer> updatedRenderers = new List<SpriteRenderer>();

            if(m_renderers.Count == 0)
            {
                InitialiseRenderers();
            }

            if (m_renderers.Count > 0)
            {
                // The path is cached before loading, so if loading finds no sprites, a later call
                // with the same path is still treated as already in use.
                if (m_currentSpritesheet != spritesheetPath)
                {
                    m_currentSpritesheet = spritesheetPath;
                    Sprite[] spriteSet = Resources.LoadAll<Sprite>(spritesheetPath);
                    if (spriteSet != null && spriteSet.Length > 0)
                    {
                        SpriteRenderer renderer = null;
                        foreach (Sprite sprite in spriteSet)
                        {
                            foreach (string format in m_spriteFormat)
                            {
                                // One sprite can fill several renderers through different formats.
                                // For example, the formats "{0}" and "{0}_Shadow" set both "Arm"
                                // and "Arm_Shadow" from the sprite "Arm".
                                if (m_renderers.TryGetValue(string.Format(format, sprite.name), out renderer))
                                {
                                    renderer.sprite = sprite;
                                    // Reading renderer.material gives this renderer its own
                                    // material instance, so the texture change does not affect
                                    // other renderers that share the material.
                                    renderer.material.SetTexture("_MainTex", sprite.texture);
                                    updatedRenderers.Add(renderer);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("Couldn't find sprites with path " + spritesheetPath);
                    }
                }
                else
                {
                    Debug.LogWarningFormat("{0} already in use for {1}", spritesheetPath, name);
                }
            }
            else
            {
                Debug.LogError("No sprite renderers were found for " + name);
            }

            // The list is empty when renderers are missing, no sprites load, or the path is
            // already current.
            return updatedRenderers;
        }

        public void UpdateSpritesheet(string spritesheetPath, Color colour)
        {
            List<SpriteRenderer> updatedRenderers = UpdateSpritesheet(spritesheetPath);

            foreach (var renderer in updatedRenderers)
            {
                // Only renderers changed by this call are tinted, so repeating the current path
                // applies no colour.
                renderer.color = colour;
            }
        }

        public void ResetSprites()
        {
            if (m_renderers.Count == 0)
            {
                InitialiseRenderers();
            }

            // Clearing the cached path lets the next UpdateSpritesheet reload even the same sheet.
            m_currentSpritesheet = string.Empty;
            foreach (var renderer in m_renderers)
            {
                renderer.Value.sprite = null;
            }
        }

        void InitialiseRenderers()
        {
            SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            m_renderers.Clear();
            foreach (SpriteRenderer renderer in renderers)
            {
                // Two child renderers with the same name make Dictionary.Add throw an
                // ArgumentException.
                m_renderers.Add(renderer.name, renderer);
            }
        }
    }
}
