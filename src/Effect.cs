/*
 * Keeps the attached particle system animating while the game is paused, by stepping it by hand
 * with unscaled time whenever timeScale is near zero.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
	private ParticleSystem particleSystem;

	private float lastTime;

	private void Awake()
	{
		particleSystem = GetComponent<ParticleSystem>();
	}

	private void Update()
	{
		if (Time.timeScale < 0.01f)
		{
			particleSystem.Simulate(Time.unscaledDeltaTime, restart: false, fixedTimeStep: false);
		}
	}
}
