/*
 * Hit feedback for a sprite. init caches two shaders and the renderer with its normal tint, and
 * must run before anything else. whiteSprite flashes a flat white silhouette for 0.05 seconds and
 * then restores the tint. The FlipSortingOrder pair lifts the sprite onto the Projectiles layer
 * for 0.05 seconds before dropping it back.
 */
using System.Collections;
using UnityEngine;

public class HitIndicatorBase : MonoBehaviour
{
    private SpriteRenderer hitSpriteRenderer;
    protected Color colourToUse;
    private Shader shaderGUItext;
    private Shader shaderSpritesDefault;


    public void init(SpriteRenderer spriteRenderer, Color colourToUse)
    {
        shaderGUItext = Shader.Find("GUI/Text Shader");
        shaderSpritesDefault = Shader.Find("Sprites/Default");
        this.hitSpriteRenderer = spriteRenderer;
        this.colourToUse = colourToUse;
    }

    public IEnumerator whiteSprite()
    {
        // The GUI text shader draws the sprite's shape in the renderer colour alone, so setting
        // white gives a solid white flash.
        hitSpriteRenderer.material.shader = shaderGUItext;
        hitSpriteRenderer.color = Color.white;
        yield return new WaitForSeconds(0.05f);
        normalSprite();
    }

    public void normalSprite()
    {
        hitSpriteRenderer.material.shader = shaderSpritesDefault;
        hitSpriteRenderer.color = this.colourToUse;
    }

    public void FlipSortingOrder()
    {
        hitSpriteRenderer.sortingLayerName = "Projectiles";
        // Invoke finds the callback by name, so renaming the parameterless
        // FlipBackToEnemiesSortingOrder stops this restore.
        Invoke("FlipBackToEnemiesSortingOrder", 0.05f);
    }

    public void FlipBackToEnemiesSortingOrder()
    {
        hitSpriteRenderer.sortingLayerName = "Characters";
    }

    public IEnumerator FlipSortingOrder(EnemyController enemyController)
    {
        hitSpriteRenderer.sortingLayerName = "Projectiles";
        yield return new WaitForSeconds(0.05f);
        FlipBackToEnemiesSortingOrder(enemyController);
    }

    public void FlipBackToEnemiesSortingOrder(EnemyController enemyController)
    {
        // A dead enemy drops to the Tiles layer instead of returning to Characters.
        if (!enemyController.IsDead)
        {
            hitSpriteRenderer.sortingLayerName = "Characters";
        }
        else
        {
            hitSpriteRenderer.sortingLayerName = "Tiles";
        }
    }
}
