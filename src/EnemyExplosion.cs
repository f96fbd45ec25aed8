/*
 * Animates an explosion frame by frame from a sprite set picked at random on Awake; frame 5 starts
 * the particle system and schedules PoolMe once it ends.
 */
using UnityEngine;

public class EnemyExplosion : SelfPooler {

    public bool lightningExplosion = false;

    public SpriteRenderer spriteRenderer;
    private int currentNumber = 0;
    private ParticleSystem myParticleSystem;
    private Sprite[] explosionPngs;
    private void Awake()
    {
        myParticleSystem = GetComponent<ParticleSystem>();
        if (lightningExplosion)
        {
            // Int Random.Range excludes the maximum, so lightning explosions use variation 1 or 2
            // and others use 1 to 3.
            int explosionVariation = Random.Range(1, 3);
            explosionPngs = AtlasHolder.Instance.Filter(AtlasHolder.Instance.allExplosionPngs, "explosion_blue"+explosionVariation+"_");
        }
        else
        {
            int explosionVariation = Random.Range(1, 4);
            explosionPngs = AtlasHolder.Instance.Filter(AtlasHolder.Instance.allExplosionPngs, "explosion_" + explosionVariation + "_");
        }
    }

    public void StartParticles() {
		myParticleSystem.Play ();
		Invoke ("PoolMe", myParticleSystem.duration + myParticleSystem.startDelay);
	}

    public void changeImage(int number)
    {
        currentNumber = number;
        if (number == 5)
        {
            StartParticles();
        }
    }

    void LateUpdate()
    {
        if (currentNumber > 0)
        {
            // Frame numbers start at 1 and 0 leaves the sprite unchanged; number n shows
            // explosionPngs[n - 1].
            spriteRenderer.sprite = explosionPngs[currentNumber - 1];
        }
    }
}
