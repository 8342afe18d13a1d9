/*
 * Spawns short-lived particle effects at random listed points at random intervals. Create stores
 * the points and registers with UpdateManager, and OnDestroy unregisters. Each Tick counts down by
 * Constants.Elapsed and, once the delay drops below zero, spawns a child effect destroyed after
 * _destroyTime.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;

public class WorldParticle : MonoBehaviour, IUpdatable
{
	[SerializeField] UnityEngine.ParticleSystem _particlePrefab;
	[SerializeField] float _minDelay;
	[SerializeField] float _maxDelay = 1f;
	[SerializeField] float _destroyTime = 3f;
	
	/// <summary>
	/// Starts at zero, so the first Tick with any elapsed time spawns an effect.
	/// </summary>
	float delay;
	Vector2[] positions;
	
	
#region IUpdatable
	public int UpdateOrder { get { return 0; } }
	public int StartOrder { get { return 0; } }
#endregion
	
	public void Create(Vector2[] positions)
	{
		this.positions = positions;
		this.transform.localPosition = Vector3.zero;
		UpdateManager.Add(this);
	}
	
	public void OnDestroy()
	{
		UpdateManager.Remove(this);
	}

	public void Initialize()
	{
	}
	public void Cleanup()
	{
	}
	public void Tick()
	{
		// Unity's overloaded equality reports a destroyed component as null, so a late Tick stops
		// here.
		if (this == null)
		{
			return;
		}
		delay -= Constants.Elapsed;
		if (delay < 0f)
		{
			// The integer Range excludes the maximum, so every index is valid as long as positions
			// is not empty.
			Vector2 position = positions[Random.Range(0, positions.Length)];

			var particleSystem = Instantiate(_particlePrefab, Vector3.zero, Quaternion.identity) as UnityEngine.ParticleSystem;
			particleSystem.transform.parent = this.transform;
			// Points are read as cells with y pointing down and centered by half a unit, so (2, 3)
			// becomes local (2.5, -3.5).
			particleSystem.transform.localPosition = (new Vector2(position.x, -position.y) + new Vector2(0.5f, -0.5f));
			Destroy(particleSystem.gameObject, _destroyTime);
			delay = Random.Range(_minDelay, _maxDelay);
		}
	}
	public void LateTick()
	{
	}
}
