/*
 * Wraps one particle effect instance made by the ParticleSystemManager and acts on the emitters
 * found under it at construction. Emit, Clear and MaxEnergy apply to or combine over those
 * emitters.
 */
using System;
using UnityEngine;

public class ParticleSystem
{
	private Transform effect;
	private ParticleEmitter[] emitters;
	private bool emit;

	public ParticleSystem(string particleName, Transform parent = null, bool startEmitting = false)
	{
		effect = Services.ParticleSystemManager.CreateParticleSystem(particleName, parent);
		emitters = effect.GetComponentsInChildren<ParticleEmitter>();
		Emit = startEmitting;
	}

	public Transform Transform
	{
		get { return effect; }
	}

	public bool Emit
	{
		get
		{
			return emit;
		}
		set
		{
			emit = value;
			foreach (var emitter in emitters)
			{
				emitter.emit = value;
			}
		}
	}

	public int EmitterCount
	{
		get { return emitters.Length; }
	}

	public float MaxEnergy
	{
		get
		{
			// Starts at 0, so an effect with no emitters reports 0.
			float maxEnergy = 0;
			foreach (var emitter in emitters)
			{
				maxEnergy = Math.Max(maxEnergy, emitter.maxEnergy);
			}
			return maxEnergy;
		}
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(effect.gameObject);
	}

	public void Clear()
	{
		foreach (var emitter in emitters)
		{
			emitter.ClearParticles();
		}
	}

	public int GetEmitterCountLeft()
	{
		int left = 0;
		foreach (var emitter in emitters) {
			// Destroyed Unity objects compare equal to null, so this counts the emitters still
			// alive.
			if( emitter != null )
				left++;
		}
		return left;
	}
}
