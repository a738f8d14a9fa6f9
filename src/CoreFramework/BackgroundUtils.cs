/*
 * Builds SpriteRenderer objects that cover an area sized from the main camera. GetScreenCoverSize
 * turns the orthographic size into a world-space width and height. CreateRenderers picks a layout
 * by BackgroundType. Fit and Fill both start from the stretched result and then make the scale
 * uniform. Tiled lays a row of copies scaled to the target height.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoreFramework
{
    public sealed class BackgroundUtils
    {
        /// <summary>
        /// Scales each axis separately, so a 16x10 cover with modifier (1, 0.5) gives 16x5.
        /// </summary>
        public static Vector2 GetScreenCoverSize(Vector2 sizeModifier)
        {
            Vector2 size = BackgroundUtils.GetScreenCoverSize();

            return new Vector2(size.x * sizeModifier.x, size.y * sizeModifier.y);
        }

        /// <summary>
        /// orthographicSize is half the visible height, which is why it is doubled. The width is
        /// the ScreenUtils aspect value times that height, so ortho 5 with aspect 1.6 gives 16x10.
        /// Camera.main must exist.
        /// </summary>
        public static Vector2 GetScreenCoverSize()
        {
            float orthoSize = Camera.main.orthographicSize;
            float height = orthoSize * 2.0f;
            float width = ScreenUtils.GetAspectRatio() * height;

            return new Vector2(width, height);
        }

        /// <summary>
        /// Tiled replaces the list with its own list of renderers. Every other listed type adds
        /// exactly one renderer. A type not handled here returns an empty list.
        /// </summary>
        public static List<SpriteRenderer> CreateRenderers(Sprite sprite, BackgroundType type, Vector2 size, int sortingOrder, Transform parent = null)
        {
            var renderers = new List<SpriteRenderer>();

            if (type == BackgroundType.Stretch)
            {
                var stretched = BackgroundUtils.CreateStretched(sprite, size, sortingOrder, parent);
                renderers.Add(stretched);
            }
            else if (type == BackgroundType.Tiled)
            {
                renderers = BackgroundUtils.CreateTiled(sprite, size, sortingOrder, parent);
            }
            else if (type == BackgroundType.Fill)
            {
                var filled = BackgroundUtils.CreateFill(sprite, size, sortingOrder, parent);
                renderers.Add(filled);
            }
            else if (type == BackgroundType.Fit)
            {
                var fitted = BackgroundUtils.CreateFit(sprite, size, sortingOrder, parent);
                renderers.Add(fitted);
            }

            return renderers;
        }

        /// <summary>
        /// The new GameObject is named after the sprite. SetParent with worldPositionStays false
        /// keeps the default local position, rotation and scale relative to the parent.
        /// </summary>
        public static SpriteRenderer CreateRenderer(Sprite sprite, int sortingOrder, Transform parent = null)
        {
            GameObject renderObject = new GameObject(sprite.name, typeof(SpriteRenderer));

            SpriteRenderer spriteRenderer = renderObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            spriteRenderer.sortingOrder = sortingOrder;

            if (parent != null)
            {
                spriteRenderer.transform.SetParent(parent, false);
            }

            return spriteRenderer;
        }

        /// <summary>
        /// The sprite's world size at scale 1 is its rect in pixels divided by pixelsPerUnit. Each
        /// axis is scaled to hit the target exactly, which can distort the image. A 200x100 px
        /// sprite at 100 ppu is 2x1 units, so a 16x10 target gives scale (8, 10).
        /// </summary>
        public static SpriteRenderer CreateStretched(Sprite sprite, Vector2 size, int sortingOrder, Transform parent = null)
        {
            SpriteRenderer spriteRenderer = BackgroundUtils.CreateRenderer(sprite, sortingOrder, parent);

            float spriteHeight = (spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit);
            float heightRatio = size.y / spriteHeight;

            float spriteWidth = (spriteRenderer.sprite.rect.width / spriteRenderer.sprite.pixelsPerUnit);
            float widthRatio = size.x / spriteWidth;

            spriteRenderer.transform.localScale = new Vector3(widthRatio, heightRatio, 1.0f);

            return spriteRenderer;
        }

        public static SpriteRenderer CreateFit(Sprite sprite, Vector2 size, int sortingOrder, Transform parent = null)
        {
            SpriteRenderer spriteRenderer = BackgroundUtils.CreateStretched(sprite, size, sortingOrder, parent);

            Vector3 sprScale = spriteRenderer.transform.localScale;
            sprScale.x = Mathf.Min(sprScale.x, sprScale.y);
            sprScale.y = Mathf.Min(sprScale.x, sprScale.y);
            spriteRenderer.transform.localScale = sprScale;

            return spriteRenderer;
        }

        /// <summary>
        /// Same as Fit but with the larger ratio. (8, 10) becomes (10, 10), so the sprite becomes
        /// 20x10, covers the target and overflows its width.
        /// </summary>
        public static SpriteRenderer CreateFill(Sprite sprite, Vector2 size, int sortingOrder, Transform parent = null)
        {
            SpriteRenderer spriteRenderer = BackgroundUtils.CreateStretched(sprite, size, sortingOrder, parent);

            Vector3 sprScale = spriteRenderer.transform.localScale;
            sprScale.x = Mathf.Max(sprScale.x, sprScale.y);
            sprScale.y = Mathf.Max(sprScale.x, sprScale.y);
            spriteRenderer.transform.localScale = sprScale;
            return spriteRenderer;
        }

        /// <summary>
        /// Every tile gets a uniform scale set by the target height. The tile width is the sprite
        /// width at that scale.
        /// </summary>
        public static List<SpriteRenderer> CreateTiled(Sprite sprite, Vector2 size, int sortingOrder, Transform parent = null)
        {
            var sprites = new List<SpriteRenderer>();

            SpriteRenderer spriteRenderer = BackgroundUtils.CreateRenderer(sprite, sortingOrder, parent);
            sprites.Add(spriteRenderer);

            // Rescale to fit screen height exactly
            float spriteHeight = (spriteRenderer.sprite.rect.height / spriteRenderer.sprite.pixelsPerUnit);
            float heightRatio = size.y / spriteHeight;

            // Calculate how many sprites are needed to fit the screen width
            float spriteWidth = (spriteRenderer.sprite.rect.width * heightRatio / spriteRenderer.sprite.pixelsPerUnit);
            // Halving the width and then doubling the count keeps the count even, so tiles sit
            // symmetrically around zero. For a 16x10 target and a 2x1 sprite: the ratio is 10 and
            // the tile width is 20, ceil(8/20)=1, so the count is 2.
            int spritesNeeded = Mathf.CeilToInt(size.x * 0.5f / spriteWidth) * 2;

            // Lay down sprites
            float leftEdge = -(spritesNeeded * 0.5f) * spriteWidth;
            Vector3 horPos = new Vector3(leftEdge, 0.0f, 0.0f);

            // The loop runs spritesNeeded+1 times, so the list ends with one more renderer than
            // spritesNeeded. In the example, tiles land at local x -20, 0 and 20. The break stops
            // a last renderer from being made without a position.
            for (int i = 0; i <= spritesNeeded; i++)
            {
                // Cause the original sprite renderer is already created
                //	we'll add sprites from next iteration
                spriteRenderer.transform.localPosition = horPos;
                spriteRenderer.transform.localScale = Vector3.one * heightRatio;
                horPos.x += spriteWidth;

                if (i == spritesNeeded)
                {
                    break;
                }

                spriteRenderer = BackgroundUtils.CreateRenderer(sprite, sortingOrder, parent);
                sprites.Add(spriteRenderer);
            }

            return sprites;
        }

    }
}
