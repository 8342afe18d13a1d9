/*
 * Runs a pushable block that ice bullets can turn into an ice block. The block leaves movement to
 * its Pushable and reacts through four callbacks: pushed plays a sound and shrinks the collider,
 * moved shifts the position, stopped restores the collider, and melted turns an ice block into a
 * breaking effect that despawns it, shakes the camera and may drop a heart. Spawn and Despawn
 * subscribe and unsubscribe the same callbacks and collider. A room calls CreateVisuals, which
 * spawns at once, while the boss path calls BossCreate and later BossActivate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Coroutines;
using UnityEngine;
using Core;
using Utility = Core.Utility;
using Core.Collision;
using Core.Utility;
using World;
using World.Settings;
using World.Interfaces;

/// <summary>
/// Represents a block that can be pushed.
/// </summary>
[RequireComponent(typeof(Position2D))]
public class PushBlock : PrefabListItem, IRoomObject
{
    /// <summary>
    /// A percentage from 0 to 100 compared with Random.Range(0, 100) when an ice block melts; at 50
    /// about half of melted blocks leave a heart, at 0 none do.
    /// </summary>
    [SerializeField] private float _percentageOfHeartDrop = 50f;

	[SerializeField] private RectCollider		_collider;
	[SerializeField] private Pushable			_pushable;
	[SerializeField] private bool				_isIce;
	[SerializeField] private Heart				_heartPrefab;

	[SerializeField] private AudioSource[]		_iceBreakSound;
	[SerializeField] private AudioSource[]		_freezeSound;
	[SerializeField] private AudioSource[]		_iceBlockStopSounds;
	[SerializeField] private AudioSource[]		_icePushSound;
	[SerializeField] private AudioSource[]		_pushSound;

	/// <summary>
	/// Only set while an ice block is being pushed; OnStopped stops and destroys it.
	/// </summary>
	private AudioSource icePushLoopSound;
	private ICoroutineID meltCoroutine;
	/// <summary>
	/// The ice state at creation; Spawn restores it so a respawned block starts as it was placed.
	/// </summary>
	private bool originallyIce;
	private SpriteAnimation sprite;

	public override ObjectType Type { get { return ObjectType.PushBlock; } }
	public Transform Transform { get { return transform; } }
	public Position2D Position2D { get; private set; }

	/// <summary>
	/// The setter swaps the animation and freezes or thaws the Pushable, so sprite must exist
	/// before it is set.
	/// </summary>
	private bool IsIce
	{
		get { return _isIce; }
		set
		{
			_isIce = value;
			if (_isIce)
			{
				sprite.Play("IceBlock");
				_pushable.Freeze();
			}
			else
			{
				sprite.Play("PushBlock");
				_pushable.Thaw();
			}
		}
	}


	/// <summary>
	/// Same setup as CreateVisuals without the Spawn call, which BossActivate performs later.
	/// </summary>
	public void BossCreate(Point tilePosition)
	{
		// Position.
		this.Position2D = GetComponent<Position2D>();
		this.Position2D.AutoDepth = true;
		this.Position2D.TilePosition = tilePosition;
		originallyIce = _isIce;

		// Animation.
		sprite = Services.AnimationManager.CreateAnimation("Blocks", transform);
		sprite.Play(_isIce ? "IceBlock" : "PushBlock");
	}

	
	public void BossActivate()
	{
		Spawn();
	}
	
	
	public void CreateVisuals(Point tilePosition, IRoom owningRoom)
	{
		// Position.
		this.Position2D = GetComponent<Position2D>();
		this.Position2D.AutoDepth = true;
		this.Position2D.TilePosition = tilePosition;
		originallyIce = _isIce;

		// Animation.
		sprite = Services.AnimationManager.CreateAnimation("Blocks", transform);
		sprite.Play(_isIce ? "IceBlock" : "PushBlock");

		// Spawn game object.
		Spawn();
	}

	/// <summary>
	/// The Pushable is activated at the tile under the collider center.
	/// </summary>
	private void Spawn()
	{
		// Register push events.
		_pushable.PushedCallback += OnPushed;
		_pushable.MovedCallback += OnMoved;
		_pushable.MeltedCallback += OnMelted;
		_pushable.StoppedCallback += OnStopped;

		// Activate for collision.
		_pushable.Activate(Utility.Position.ToTilePosition(_collider.Center), Constants.PushBlock);
		
		// Register collider.
		_collider.Register();
		_collider.CollisionCallback += Collided;
		_collider.Tag = this;

		// Reset collider to the full tile.
		_collider.transform.localPosition = Vector3.zero;
		// Put back to the full tile, since a push shrinks the collider to 0.96.
		_collider.Width = 1f;
		_collider.Height = 1f;
		// Goes through the setter, so animation and Pushable state match the original ice state.
		IsIce = originallyIce;
	}

	public void DestroyVisuals(IRoom owningRoom)
	{
		Despawn();
		sprite.Destroy();
	}

	/// <summary>
	/// Mirrors Spawn; the sprite is left in place and only destroyed by DestroyVisuals.
	/// </summary>
	private void Despawn()
	{
		// Remove push events.
		_pushable.PushedCallback -= OnPushed;
		_pushable.MovedCallback -= OnMoved;
		_pushable.MeltedCallback -= OnMelted;
		_pushable.StoppedCallback -= OnStopped;


		// Deactivate for collision.
		_pushable.Deactivate();

		// Unregister collider.
		_collider.Unregister();
		_collider.CollisionCallback -= Collided;
		_collider.Tag = null;
	}

	public void EnterTransitionBegin() { }
	public void EnterTransitionTick(float f) { }
	public void EnterTransitionEnd() { }
	public void PreExitBegin() { }
	public void PreExitTick(float f) { }
	public void PreExitEnd() { }

	public void ExitTransitionBegin()
	{
		// Force callbacks.
		_pushable.ForceStop();
	}

	public void ExitTransitionTick(float f) {}
	public void ExitTransitionEnd() {}

	private void Collided(RectCollider self, RectCollider other)
	{
		if ((other.CollisionTags & CollisionTags.IceBullet) == CollisionTags.IceBullet)
		{
			Freeze();
		}
	}

	private void Freeze()
	{
		// Acts only on a change, so repeat ice hits on an ice block play no sound.
		if (!IsIce)
		{
			IsIce = true;
			Services.AudioManager.PlayOneShot(_freezeSound, transform.position + new Vector3(0.5f, -0.5f), AudioManager.AudioLayer.World);
		}
	}

	private void Thaw()
	{
		if (IsIce)
		{
			IsIce = false;
		}
	}

	/// <summary>
	/// Acts only for an ice block with no melt under way, and stops the Pushable before melting.
	/// </summary>
	private void OnMelted()
	{
		if (IsIce && (meltCoroutine == null))
		{
			_pushable.Stop();
			meltCoroutine = Services.CoroutineManager.StartCoroutine(Melting());
		}
	}

	private IEnumerator Melting()
	{
		// Play melted animation.
		sprite.PlaySingleFrame("MeltIceBlock", sprite.GetAnimation("MeltIceBlock").FrameCount - 1);
		Position2D.AutoDepth = false;
		Position2D.Depth = Constants.DepthOrder.BelowShadow;

		// Wait until stopped.
		while (_pushable.IsMoving)
		{
			yield return null;
		}

		// Ice break sound.
		Services.AudioManager.PlayOneShot(_iceBreakSound, transform.position, AudioManager.AudioLayer.World);

		// Destroy block.
		Despawn();

		// Melting effect.
		var particles = Services.ParticleSystemManager.CreateParticleSystem("EnemyMelt", transform);
		Position2D.Set2DPosition(particles, Position2D.Position + Constants.PushBlock.MeltOffset, Position2D.Position.y);

		// Shake.
		Services.CameraEffects.Impact(Constants.PushBlock.DestroyShakeStrength, Constants.PushBlock.DestroyShakeNegation);

		// Chance to drop a heart?
		if (UnityEngine.Random.Range(0f, 100f) < _percentageOfHeartDrop)
		{
			var heart = (Heart)Instantiate(_heartPrefab);
			var offset = new Vector3(0.5f, -0.5f, 0f);
			heart.Create(transform.position + offset, 1f);
		}
		
		// Mark coroutine as finished.
		meltCoroutine = null;
	}

	/// <summary>
	/// An ice block starts a looping slide sound attached to its center; a plain block plays one
	/// thud placed one tile from the center along the push direction, with y flipped into world
	/// space.
	/// </summary>
	private void OnPushed(Direction direction)
	{
		if (IsIce)
		{
			icePushLoopSound = Services.AudioManager.Play(_icePushSound, transform.position, AudioManager.AudioLayer.World);
			icePushLoopSound.transform.parent = transform;
			icePushLoopSound.transform.localPosition = new Vector3(0.5f, -0.5f, 0f);
			icePushLoopSound.loop = true;
		}
		else
		{
			// Play thud effect.
			var offset = Utility.Position.GetVectorFromDirection(direction);
			offset.y = -offset.y;
			Services.AudioManager.PlayOneShot(_pushSound, transform.position + new Vector3(0.5f, -0.5f, 0f) + (Vector3)offset, AudioManager.AudioLayer.World);
		}
		// The collider shrinks to 0.96 with a 0.02 inset on each side, so it stays centered in its
		// tile while moving.
		_collider.transform.localPosition = new Vector3(0.02f, -0.02f, 0f);
		_collider.Width = 0.96f;
		_collider.Height = 0.96f;
	}

	private void OnMoved(Vector2 movement)
	{
		Position2D.Position += movement;
	}

	/// <summary>
	/// Restores the full-tile collider that OnPushed shrank.
	/// </summary>
	private void OnStopped(Direction direction)
	{
		if (IsIce)
		{
			// A block frozen during the push never started the loop.
			if (icePushLoopSound != null)
			{
				icePushLoopSound.Stop();
				Destroy(icePushLoopSound.gameObject);
				icePushLoopSound = null;
			}
			Services.AudioManager.PlayOneShot(_iceBlockStopSounds, transform.position + new Vector3(0.5f, -0.5f, 0f), AudioManager.AudioLayer.World);
		}
		_collider.transform.localPosition = Vector3.zero;
		_collider.Width = 1f;
		_collider.Height = 1f;
	}

	/// <summary>
	/// LateUpdate is called every frame, if the Behaviour is enabled.
	/// </summary>
	void LateUpdate()
	{
		if (icePushLoopSound != null)
		{
			icePushLoopSound.transform.position = AudioManager.ToAudioPosition(icePushLoopSound.transform.position);
		}
	}
}
