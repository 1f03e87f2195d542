/*
 * Emits particles from this tile only while the map controller's CheckDynamicNyanko is true for
 * the tile's coordinates, checked every frame.
 */
using UnityEngine;

public class TrampledEffectTile : DecoPartTile {

	private MapController controller;
	[SerializeField]
	private ParticleEmitter particle;

	// Use this for initialization
	protected override void Awake () {
		base.Awake ();
		controller = MapController.sInstance;
	}
	
	// Update is called once per frame
	protected void Update () {

		// The controller may not exist yet at Awake, so it is fetched again here and this frame is
		// skipped.
		if (controller == null) {
			controller = MapController.sInstance;
			return;
		}

		if (controller.CheckDynamicNyanko (objManager.m_Coord.x, objManager.m_Coord.y))
        {
            if (particle != null)
            {
                particle.emit = true;
            }
		} else {
            if (particle != null)
            {
                particle.emit = false;
            }
		}
	}
}
