/*
 * Destroys its GameObject once every non-looping particle system on it or its children has
 * stopped, checking every half second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ParticleAutoDestroy : MonoBehaviour {

	private Timer timer = new Timer(.5f);
	private List<ParticleSystem> particleSystems = new List<ParticleSystem>();

	private void Start() {
		particleSystems = GetComponentsInChildren<ParticleSystem>().ToList();

		// Looping systems are dropped since they never stop by themselves; with none left, the
		// first timed check destroys the object.
		for(int i = 0; i < particleSystems.Count; i++) {
			if (particleSystems[i].main.loop) {
				particleSystems.RemoveAt(i);
				i--;
			}
		}
	}

	private void Update() {
		if (timer.Tick(Time.deltaTime)) {
			for(int i = 0; i < particleSystems.Count; i++) {
				if (particleSystems[i].isStopped) {
					particleSystems.RemoveAt(i);
					i--;
				}
			}

			if (particleSystems.Count == 0)
				Destroy(gameObject);
		}
	}

}
