/*
 * A stationary turret that fires volleys of three bullets at the player until the room is left.
 * Initialize starts the Behavior coroutine, joins the active room, registers the collider and
 * starts a looping sound. Destroy, reached from ExitTransitionBegin, stops the sound, collider,
 * coroutine and updates, and force-removes the bullets of the latest volley. Cleanup is a separate
 * path that unregisters the collider, leaves the room and destroys the object after the particle
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Collision;
using Core.Utility;
using Coroutines;
using UnityEngine;
using World.Interfaces;

class MagicOrb : MonoBehaviour, IUpdatable, IRoomObjectTransitions
{
    [SerializeField]
    private UnityEngine.ParticleSystem _orbParticle;
    [SerializeField]
    private MagicOrbBullet _bulletPrefab;
    [SerializeField]
    private RectCollider _collider;
    [SerializeField]
    private AudioSource _despawnSound;
    [SerializeField]
    private AudioSource[] _loopSound;
    [SerializeField]
    private AudioSource[] _shootBulletSounds;

    ICoroutineID behaviourCoroutine;
    List<MagicOrbBullet> bullets;
    AudioSource loopSound;

    void Awake()
    {
        UpdateManager.Add(this, UpdateLayer.World);
    }

    #region IUpdatable implementation

    public int UpdateOrder {
        get {
            return Core.Constants.UpdateOrder.DynamicObjects;
        }
    }

    public int StartOrder {
        get {
            return Core.Constants.StartupOrder.DynamicObjects;
        }
    }
    
	public void Initialize()
    {
        behaviourCoroutine = Services.CoroutineManager.StartCoroutine(Behavior());
        Services.World.ActiveRoom.AddObject(this);
        bullets = new List<MagicOrbBullet>();
        
        _orbParticle.transform.localPosition += new Vector3(0, 0, -1);

        _collider.Register();
        
        loopSound = Services.AudioManager.Play(_loopSound);
        loopSound.loop = true;
        loopSound.transform.position = AudioManager.ToAudioPosition(base.transform.position);
    }


    
    public void Cleanup()
    {
        _collider.Unregister();
        Services.World.ActiveRoom.RemoveObject(this);

        _orbParticle.Stop();
        // Destruction is delayed by the particle system's current playback time in seconds.
        GameObject.Destroy(this.gameObject, _orbParticle.time);
    }
    public void Tick()
    {
    }
    public void LateTick()
    {
    }

    #endregion

    public void Destroy()
    {
        Services.AudioManager.PlayOneShot(_despawnSound);
        loopSound.Stop();
        Destroy(loopSound.gameObject);

        _collider.Unregister();
        behaviourCoroutine.Stop();
        behaviourCoroutine = null;

        UpdateManager.Remove(this, UpdateLayer.World);

        foreach (MagicOrbBullet bullet in bullets)
        {
            // Destroyed Unity objects compare equal to null, so bullets that are already gone are
            // skipped.
            if (bullet != null)
            {
                bullet.ForceRemove();
            }
        }
        bullets.Clear();
    }

    IEnumerator Behavior()
    {
        // One cycle waits 1 s, fires three shots 0.6 s apart and then waits 3 s, about 5.8 s in
        // all.
        while (true)
        {
            yield return Core.Utility.Coroutines.WaitForTime(1.0f);

            // Only the current volley is tracked, so Destroy removes just those bullets.
            bullets.Clear();

            for (int i = 0; i < 3; i++)
            {
                Vector2 toPlayer = Services.Player.Character.Collider.UnityCenter - transform.position;
                toPlayer.Normalize();

                // y is negated so the angle lies in the bullets' y-flipped space, matching the
                // spawn position used in Shoot.
                float angle = Mathf.Atan2(-toPlayer.y, toPlayer.x);
                // The spread grows with the shot index: the first shot is aimed exactly, and the
                // third can be off by up to 0.15 radians.
                Shoot(angle + UnityEngine.Random.Range(-0.075f, 0.075f) * i);
                yield return Core.Utility.Coroutines.WaitForTime(0.6f);
            }
            yield return Core.Utility.Coroutines.WaitForTime(3.0f);
        }
    }

    void Shoot(float angle)
    {
        MagicOrbBullet bullet = Instantiate(_bulletPrefab) as MagicOrbBullet;
        // The spawn point uses the orb's position with y flipped, offset by half a unit.
        bullet.Fire(new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)), new Vector2(transform.position.x, -transform.position.y + 0.5f));
        bullets.Add(bullet);
        Services.AudioManager.PlayOneShot(_shootBulletSounds);
    }


    #region IRoomObjectTransitions implementation

    public void EnterTransitionBegin()
    {
    }

    public void EnterTransitionTick(float f)
    {
    }

    public void EnterTransitionEnd()
    {
    }

    public void PreExitBegin()
    {
    }

    public void PreExitTick(float f)
    {
    }

    public void PreExitEnd()
    {
    }

    public void ExitTransitionBegin()
    {
        Destroy();
    }
	public void ExitTransitionTick(float f)
	{

    }
	public void ExitTransitionEnd()
    {
    }
    #endregion
}
