/*
 * A boss enemy that fades in through a timed intro and then runs several coroutines at once on the
 * shared CoroutineManager. One coroutine glides it again and again to a random tile near its spawn
 * point and fires a magic ball at the player. Another fires an eight-way fireball ring every eight
 * seconds, and two more bob the sprite and spin its ring of orbs. A hit that leaves it alive swaps
 * the move and fireball loops for a burning chase; the chase ends on its own once Freeze has put
 * out all three sun charges, and then it restarts the move and fireball loops. The coroutine
 * handles are kept in fields so that each phase can stop the others. The death effect waits for
 * the camera to report arrival through the IBoss callbacks before it plays the death animation.
 */
using UnityEngine;
using System;
using System.Collections;
using Coroutines;
using Core;
using Core.Utility;

public class TheLichousTurnip : Enemy, IBlockableEnemy, IBoss {
    [SerializeField] TheLichousMagicBall _magicBallPrefab;
    [SerializeField] TheLichousFireBall _fireBallPrefab;

    [SerializeField] UnityEngine.ParticleSystem _leftHandParticles;
    [SerializeField] UnityEngine.ParticleSystem _rightHandParticles;

    [SerializeField] AudioSource[] _stickDeflectSounds;
    [SerializeField] AudioSource[] _swordDeflectSounds;

    [SerializeField] AudioSource _introFlashSound;
    [SerializeField] AudioSource[] _chargingMagicBallSound;

    [SerializeField] AudioSource _diesSound;
    [SerializeField] AudioSource _fadingInSound;

    [SerializeField] AudioSource[] _shootingFireballsSound;
    [SerializeField] AudioSource[] _takesDamageSound;

    [SerializeField] MeshRenderer _glowRenderer;
    [SerializeField] UnityEngine.ParticleSystem[] _orbs;
    [SerializeField] Transform _orbParent;
    [SerializeField] AudioSource[] _burningLoopSounds;
    [SerializeField] AudioSource _extinguishedSound;
    [SerializeField] AudioSource _chargeIntoBlowSound;
    [SerializeField] AudioSource[] _getsHitByIceWhenBurningSounds;
    [SerializeField] AudioSource[] _startsBurningSounds;

    /// <summary>
    /// Scales the sideways, circling part of the chase movement; larger values make the boss orbit
    /// the player faster.
    /// </summary>
    [SerializeField] float _spinSpeed = 2.0f;
    
    SpriteAnimation sprite = null;

    Transform blockTransform = null;
    
    ICoroutineID moveCoroutine = null;
    ICoroutineID bobbingCoroutine = null;
    ICoroutineID fireballsCoroutine = null;
    ICoroutineID chaseCoroutine = null;
    ICoroutineID orbCoroutine = null;
    ICoroutineID enragedFireballsCoroutine = null;
    /// <summary>
    /// True from the moment Move reaches its target until the attack animation finishes; Fireball
    /// postpones its ring while this is set.
    /// </summary>
    bool isFiringMagic = false;
    /// <summary>
    /// Created at the start of each Move cycle and destroyed once the ball is fired; null between
    /// cycles.
    /// </summary>
    AudioSource chargingSound = null;

    /// <summary>
    /// The centre of the ellipse that Move picks targets from, captured in OnSpawn after the intro
    /// has finished.
    /// </summary>
    Vector2 spawnPosition;
    /// <summary>
    /// The half-widths of that target ellipse, in world units on x and y.
    /// </summary>
    Vector2 distance;
    Vector2 target;

    /// <summary>
    /// In Move this is the distance covered per frame step; in Chase it is the base speed that
    /// later speed-ups are multiples of.
    /// </summary>
    float movementSpeed;
    int numMoveSteps;

    /// <summary>
    /// Three while burning and zero otherwise; Freeze decrements it and uses the new value as the
    /// index of the orb to put out.
    /// </summary>
    int sunCharges = 0;

    Direction _direction;

    /// <summary>
    /// Set by Freeze and consumed by Chase on its next frame; while it is set, further Freeze calls
    /// do nothing.
    /// </summary>
    bool orbDamage = false;

    AudioSource burningLoopSound = null;
    /// <summary>
    /// Set true only by OnDeathCameraArrived; NormalDieEffect waits on it before playing the death
    /// animation.
    /// </summary>
    bool deathAnimationRunning = false;

    public override World.ObjectType Type
    {
        get {
            return World.ObjectType.TheLichousTurnip;
        }
    }
    public bool CanBlock
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Assigning a facing also moves the sprite and hand particles through OffsetChildren, so code
    /// should always set the facing through this property rather than through _direction.
    /// </summary>
    Direction Direction {
        get {
            return _direction;
        }
        set {
            _direction = value;
            OffsetChildren(_direction);
        }
    }
	public override void CreateVisuals(Core.Point tilePosition, World.Interfaces.IRoom owningRoom)
	{
        base.CreateVisuals(tilePosition, owningRoom);

        // Registers this instance as CurrentBoss as soon as its visuals exist.
        sprite = Services.AnimationManager.CreateAnimation("TheLichousTurnip", transform);
        Set(Constants.TheLichousTurnip, sprite.GameObject, false);
        CurrentBoss = this;
	}

    public override void Initialize()
    {
        base.Initialize();

        sprite.Play("Right");

        // Parenting the hand particles to the sprite makes them follow the bobbing, which moves
        // the sprite's local position.
        _leftHandParticles.transform.parent = sprite.Transform;
        _rightHandParticles.transform.parent = sprite.Transform;

        _leftHandParticles.enableEmission = false;
        _rightHandParticles.enableEmission = false;
        // The boss starts fully transparent; Spawn fades it in.
        sprite.Alpha = 0;
    }

    /// <summary>
    /// The intro takes about 14 seconds: 3 s of camera cutscene, two double flashes 1.8 s apart, a
    /// 4 s fade-in, the appearance cutscene and the music, then 1.5 s more before the AI starts.
    /// </summary>
    protected override IEnumerator Spawn()
    {
        Services.AudioManager.MusicPlayer.StopAllMusic(false);
        IntroCutsceneDone = false;
        
        Services.WorldCamera.BossIntroCutscene(this);
        yield return Core.Utility.Coroutines.WaitForTime(3.0f);

        Services.AudioManager.PlayOneShot(_introFlashSound, AudioManager.AudioLayer.World);
        Services.PostProcessCamera.Overlay.Flash(2.0f, 0.1f);
         yield return Core.Utility.Coroutines.WaitForTime(0.2f);
        Services.PostProcessCamera.Overlay.Flash(2.0f, 0.2f);
        yield return Core.Utility.Coroutines.WaitForTime(1.6f);
        Services.AudioManager.PlayOneShot(_introFlashSound, AudioManager.AudioLayer.World);
        Services.PostProcessCamera.Overlay.Flash(2.0f, 0.1f);
        yield return Core.Utility.Coroutines.WaitForTime(0.2f);
        Services.PostProcessCamera.Overlay.Flash(2.0f, 0.3f);
        Services.AudioManager.PlayOneShot(_fadingInSound, AudioManager.AudioLayer.World);
        _leftHandParticles.Play();
        _rightHandParticles.Play();

        sprite.Play((Direction = Direction.Down).ToString());

        float counter = 0.0f;

        Character.ShadowSprite.Visible = true;
        float startingShadowAlpha = Character.ShadowSprite.Alpha;
        Character.ShadowSprite.Alpha = 0;
        // Alpha rises linearly over 4 seconds of Constants.Elapsed, for example 0.5 at 2 s; the
        // shadow is scaled by its original alpha, so it ends where it began.
        while (counter < 4)
        {
            counter += Constants.Elapsed;
            sprite.Alpha = counter / 4;
            Character.ShadowSprite.Alpha = sprite.Alpha * startingShadowAlpha;
            yield return null;
        }
        // Both alphas are set exactly, because the last frame's counter can overshoot 4.
        Character.ShadowSprite.Alpha = startingShadowAlpha;
        sprite.Alpha = 1;
        yield return Core.Utility.Coroutines.WaitForTime(0.75f);
        Services.CutsceneManager.Trigger(Core.CutsceneID.TheLichousTurnip_Appearance, Character.Collider.Center);
        yield return Core.Utility.Coroutines.WaitForTime(0.75f);
        Services.AudioManager.MusicPlayer.BossSpawn("ICEBOSS");
        yield return Core.Utility.Coroutines.WaitForTime(0.5f);
        
        // Becomes true 1.5 seconds before OnSpawn starts the attack coroutines.
        IntroCutsceneDone = true;
        yield return Core.Utility.Coroutines.WaitForTime(1.5f);
        OnSpawn();
        spawnCoroutine = null;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        sprite.Destroy();
    }

    protected override void OnSpawn()
    {
        base.OnSpawn();

        spawnPosition = transform.position;
        // Targets therefore lie within 5 units horizontally and 3 vertically of the spawn point.
        distance = new Vector2(5.0f, 3.0f);
        target = Vector2.zero;

        movementSpeed = 0.025000002f;
        numMoveSteps = 0;

        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
        bobbingCoroutine = Services.CoroutineManager.StartCoroutine(Bobbing());
        fireballsCoroutine = Services.CoroutineManager.StartCoroutine(Fireball());
        orbCoroutine = Services.CoroutineManager.StartCoroutine(OrbControl());

        // Restored to false in ExitTransitionBegin.
        Services.Player.IgnoreRestartRoom = true;
    }

    protected override void OnTakeDamage(int damage, Vector2 knockForce, DamageType damageType)
    {
        // A zero knock force is passed to the base in place of the given one.
        base.OnTakeDamage(damage, Vector2.zero, damageType);

        Services.AudioManager.PlayOneShot(_takesDamageSound, AudioManager.AudioLayer.World);

        // A hit that does not kill it starts a new Chase.
        if (Character.Health > 0)
        {
            moveCoroutine.Stop();
            moveCoroutine = null;
            // A move cut short leaves its charging sound.
            if (chargingSound != null)
            {
                Destroy(chargingSound.gameObject);
            }

            fireballsCoroutine.Stop();
            fireballsCoroutine = null;

            // On its last point of health the boss also fires fireball rings every 5 seconds.
            // Nothing stops that coroutine before death or despawn.
            if (Character.Health == 1)
            {
                enragedFireballsCoroutine = Services.CoroutineManager.StartCoroutine(EnragedFireballs());
            }
            chaseCoroutine = Services.CoroutineManager.StartCoroutine(Chase());
        }
    }

    protected override void OnDespawn()
    {
        base.OnDespawn();

        moveCoroutine.Stop();
        moveCoroutine = null;

        bobbingCoroutine.Stop();
        bobbingCoroutine = null;

        fireballsCoroutine.Stop();
        fireballsCoroutine = null;

        orbCoroutine.Stop();
        orbCoroutine = null;

        chaseCoroutine.Stop();
        chaseCoroutine = null;

        enragedFireballsCoroutine.Stop();
        enragedFireballsCoroutine = null;

        _leftHandParticles.enableEmission = false;
        _rightHandParticles.enableEmission = false;
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        OnDespawn();
    }

    public override void Stop()
    {
        base.Stop();

        _leftHandParticles.enableEmission = false;
        _rightHandParticles.enableEmission = false;
    }

    public override void Tick()
    {
        base.Tick();
    }

    /// <summary>
    /// Each loop takes one cycle: charge, glide to a random target, fire a magic ball toward the
    /// player, then rest for 4 seconds. Fireball stops it and restarts it from the top.
    /// </summary>
    IEnumerator Move()
    {
        while (true)
        {
            _leftHandParticles.enableEmission = true;
            _rightHandParticles.enableEmission = true;
            chargingSound = Services.AudioManager.Play(_chargingMagicBallSound, AudioManager.AudioLayer.World);
            chargingSound.transform.parent = transform;
            chargingSound.transform.localPosition = Vector3.zero;
            // Calculate target

            Vector2 random = UnityEngine.Random.insideUnitCircle;
            // The unit-circle point is stretched into an ellipse; for example, spawn (10, -4) with
            // random (0.3, -0.6) gives (11.5, -5.8).
            random.x *= distance.x;
            random.y *= distance.y;
            target = spawnPosition + random;
            // Snapping puts the target on a tile centre: the example above becomes (12 + 0.5, -6 -
            // 0.5) = (12.5, -6.5).
            target.x = Mathf.RoundToInt(target.x) + 0.5f;
            target.y = Mathf.RoundToInt(target.y) - 0.5f;

            Vector2 startPosition = transform.position;
            // Play walking movement in direction
            {
                Vector2 delta = target - (Vector2)transform.position;
                // The y of the delta is negated before it is classified, matching the flipped y
                // passed to the projectiles when they are fired.
                Direction = Position.GeneralDirectionFromVector(new Vector2(delta.x, -delta.y));
                // A zero delta gives None, which has no animation clip, so it falls back to Up.
                if (Direction == Direction.None)
                {
                    Direction = Direction.Up;
                }
                sprite.Play(Direction.ToString());
                // Calculate number of time steps we need to travel
                numMoveSteps = Mathf.CeilToInt(delta.magnitude / movementSpeed);
            }
            // Move there
            int moveStep = 0;
            while (moveStep < numMoveSteps)
            {
                moveStep++;

                // Eased interpolation; the last step uses t = 1, so the boss ends exactly on the
                // target.
                transform.position = Misc.SmoothStep(startPosition, target, (float)moveStep / numMoveSteps);
                // The charging sound is parented to the boss, so its depth is refreshed each frame
                // as the boss moves.
                AudioManager.SetDepth(chargingSound.transform);
                yield return null;
            }
            isFiringMagic = true;
            // Play magic attack
            {
                Vector2 delta = (Vector2)Services.Player.transform.position - (Vector2)transform.position;
                Direction = Position.GeneralDirectionFromVector(new Vector2(delta.x, -delta.y));
            }
            if (Direction == Direction.None)
            {
                Direction = Direction.Up;
            }
            sprite.Play("Attack" + Direction.ToString());
            _leftHandParticles.enableEmission = false;
            _rightHandParticles.enableEmission = false;
            // A three-frame delay into the attack animation before the ball appears.
            yield return null;
            yield return null;
            yield return null;
            Destroy(chargingSound.gameObject);
            chargingSound = null;
            TheLichousMagicBall ball = Instantiate(_magicBallPrefab) as TheLichousMagicBall;
            // The ball is fired from 0.25 above the boss, with the same y flip used for its
            // facing.
            ball.Fire(Direction, new Vector2(transform.position.x, -transform.position.y + 0.25f));
            
            while (!sprite.IsDone)
            {
                yield return null;
            }
            isFiringMagic = false;
            sprite.Play(Direction.ToString());

            // A 4-second rest measured in Constants.Elapsed before the next target is chosen.
            float counter = 4.0f;
            while (counter > 0.0f)
            {
                counter -= Constants.Elapsed;
                yield return null;
            }
            yield return null;
        }
    }

    /// <summary>
    /// During the burning phase the boss circles the player and slowly closes in. It has three sun
    /// charges, one per orb, that only Freeze can put out; when they are all gone it cools down and
    /// restarts the normal loops.
    /// </summary>
    IEnumerator Chase()
    {
        _leftHandParticles.enableEmission = false;
        _rightHandParticles.enableEmission = false;
        // The hurt box stays off until the invincibility from the hit that started the chase ends.
        _hurtBox.Unregister();
        sunCharges = 3;
        sprite.Play("Fiery");
        _glowRenderer.renderer.enabled = true;
        _glowRenderer.animation.Play();
        _orbs[0].Play();
        _orbs[1].Play();
        _orbs[2].Play();
        Services.AudioManager.PlayOneShot(_startsBurningSounds, AudioManager.AudioLayer.World);
        burningLoopSound = Services.AudioManager.Play(_burningLoopSounds, AudioManager.AudioLayer.World);
        burningLoopSound.transform.parent = transform;

        while (Character.IsInvincible)
        {
            yield return null;
        }
        _hurtBox.Register();

        // Never changes here, so the boss always circles in the same direction.
        bool dir = true;
        float followIntensity = 0.0f;
        float flickerCooldown = 0;
        float speed = movementSpeed;
        float knockBack = 0;

        while (true)
        {
            Vector2 playerPos = Services.Player.transform.position;
            Vector2 delta = playerPos - (Vector2)transform.position;
            // 0.5625 is 0.75 squared, so contact within 0.75 units deals 2 fire damage, resets the
            // pursuit and speed, and pauses the chase for 1.5 s.
            if (delta.sqrMagnitude <= 0.5625f)
            {
                Services.Player.Character.TakeDamage(2, delta.normalized, DamageType.Fire);
                followIntensity = 0;
                speed = movementSpeed;
                knockBack = 0;
                yield return Core.Utility.Coroutines.WaitForTime(1.5f);
            }
            Vector2 toPlayer = delta.normalized;
            // The cross product with the z axis gives the direction perpendicular to the player
            // direction, which is the circling motion.
            Vector3 crossed = Vector3.Cross(toPlayer, new Vector3(0, 0, dir ? 1 : -1)) * _spinSpeed;
            // followIntensity blends circling into straight pursuit; it grows by 1/20 per second,
            // so at about 20 seconds the path is fully direct.
            Vector2 actualMovement = Vector3.Lerp(crossed, toPlayer, followIntensity) * speed;
            // While knockBack is above zero, movement is blended toward a retreat from the player
            // at 4 units per second.
            transform.position += Vector3.Lerp(actualMovement, toPlayer * -1 * Constants.Elapsed * 4, knockBack);
            followIntensity += Constants.Elapsed / 20;
            // Speed grows by 10% of the base speed per second for each missing charge plus one: 1x
            // with three charges, 3x with one.
            speed += movementSpeed * 0.1f * Constants.Elapsed * (4 - sunCharges);
            if (knockBack > 0)
            {
                // knockBack drops by 1/24 each frame, so a full knockback fades over 24 frames.
                knockBack -= 0.041666668f;
                if (knockBack < 0)
                {
                    knockBack = 0;
                }
            }
            // Ends the 0.75 s of protection after an orb hit: flickering stops and the hurt box
            // comes back.
            if (flickerCooldown > 0)
            {
                flickerCooldown -= Constants.Elapsed;
                if (flickerCooldown < 0)
                {
                    Character.CancelFlickering(false);
                    _hurtBox.Register();
                }
            }
            yield return null;
            
            // This is checked after the yield, so a Freeze during the frame is seen before the
            // next movement step.
            if (sunCharges == 0)
            {
                break;
            }
            // An orb hit makes the boss flicker, knocks it back, turns off the hurt box and raises
            // its pursuit: 0.1 intensity at 2x speed after the first hit, 0.3 at 3x after the
            // second.
            if (orbDamage)
            {
                orbDamage = false;
                Character.StartFlickering(false, 2.0f);
                flickerCooldown = 0.75f;
                knockBack = 1;
                _hurtBox.Unregister();
                if (sunCharges == 2)
                {
                    followIntensity = 0.1f;
                    speed = movementSpeed * 2;
                }
                else if (sunCharges == 1)
                {
                    followIntensity = 0.3f;
                    speed = movementSpeed * 3;
                }
            }
        }
        // Undoes the burning state: orbs, glow and loop sound are cleared and the hurt box is
        // registered again.
        orbDamage = false;
        _hurtBox.Register();
        sunCharges = 0;
        _orbs[0].Stop();
        _orbs[1].Stop();
        _orbs[2].Stop();
        burningLoopSound.Stop();
        Destroy(burningLoopSound.gameObject);
        Services.AudioManager.PlayOneShot(_extinguishedSound, AudioManager.AudioLayer.World);
        _glowRenderer.renderer.enabled = false;

        sprite.Play((Direction = Direction.Down).ToString());

        yield return Core.Utility.Coroutines.WaitForTime(1.0f);

        // Clears its own handle before handing control back to new Move and Fireball coroutines.
        chaseCoroutine.Stop();
        chaseCoroutine = null;
        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
        fireballsCoroutine = Services.CoroutineManager.StartCoroutine(Fireball());
    }

    /// <summary>
    /// Spins the orb ring around a random axis for a random 2 to 4 seconds, then picks a new axis.
    /// The spin rate is 90 degrees per second times the axis length, which is below 1 for points
    /// inside the unit sphere.
    /// </summary>
    IEnumerator OrbControl()
    {
        float counter = 0;
        Vector3 rotation = Vector3.zero;

        float time = 0;

        while (true)
        {
            time = UnityEngine.Random.Range(2f, 4f);
            counter = 0;
            rotation = UnityEngine.Random.insideUnitSphere;
            while (counter < time)
            {
                counter += Constants.Elapsed;
                _orbParent.Rotate(rotation * Constants.Elapsed * 90);
                yield return null;
            }
        }
    }

    public override void Freeze()
    {
        // Has an effect only while burning and only once the previous orb hit has been consumed by
        // Chase. The pre-decrement puts out orb 2, then 1, then 0.
        if (!orbDamage && sunCharges > 0)
        {
            Transform vapor = Services.ParticleSystemManager.CreateParticleSystem("Vapor");
            vapor.position = _orbs[--sunCharges].transform.position;
            // The vapour effect is destroyed after 1.5 seconds.
            Destroy(vapor.gameObject, 1.5f);
            
            orbDamage = true;
            _orbs[sunCharges].Stop();
            Services.AudioManager.PlayOneShot(_getsHitByIceWhenBurningSounds, AudioManager.AudioLayer.World);
        }
    }

    /// <summary>
    /// Bobs the sprite with a sine of amplitude 0.125 at 2 radians per second, one cycle every π
    /// seconds; the phase is wrapped at 2π so it stays small.
    /// </summary>
    IEnumerator Bobbing()
    {
        float counter = 0;
        float startY = sprite.Transform.localPosition.y;
        while (true)
        {
            counter += Core.Constants.Elapsed * 2;
            if (counter > Mathf.PI * 2)
            {
                counter -= Mathf.PI * 2;
            }
            Vector3 localPos = sprite.Transform.localPosition;
            localPos.y = startY + Mathf.Sin(counter) * 0.125f;
            sprite.Transform.localPosition = localPos;
            // The orb ring copies the whole local position of the sprite, so it also follows the x
            // offsets set by OffsetChildren.
            _orbParent.transform.localPosition = localPos;
            yield return null;
        }
    }

    /// <summary>
    /// Fires a ring every 8 seconds; if a magic ball is being cast at that moment, it tries again
    /// after 2 seconds. It stops Move for the ring and restarts it afterwards, so Move begins a
    /// fresh cycle.
    /// </summary>
    IEnumerator Fireball()
    {
        float time = 8.0f;
        float counter = time;
        while (true)
        {
            counter -= Constants.Elapsed;
            if (counter < 0)
            {
                if (isFiringMagic)
                {
                    counter = time / 4;
                    continue;
                }
                moveCoroutine.Stop();
                _rightHandParticles.enableEmission = false;
                _leftHandParticles.enableEmission = false;
                yield return null;
                sprite.Play("Ultra");
                // The ring pose is always laid out as facing down, without changing Direction.
                OffsetChildren(Direction.Down);
                yield return Core.Utility.Coroutines.WaitForTime(0.15f);
                Services.AudioManager.PlayOneShot(_shootingFireballsSound, AudioManager.AudioLayer.World);
                Vector2 position = new Vector2(transform.position.x, -transform.position.y + 0.25f);
                for (int i = 0; i < 8; ++i)
                {
                    // The eight fireballs are spaced 45 degrees apart, starting along +x.
                    float angle = Mathf.PI * 2 * i / 8;
                    Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                    TheLichousFireBall ball = Instantiate(_fireBallPrefab) as TheLichousFireBall;
                    ball.Fire(direction, position);
                }

                while (!sprite.IsDone)
                {
                    yield return null;
                }
                sprite.Play((Direction = Direction.Down).ToString());
                // A 1.5-second pause after the ring before movement resumes.
                yield return Core.Utility.Coroutines.WaitForTime(1.5f);

                moveCoroutine = Services.CoroutineManager.StartCoroutine(Move());
                counter = time;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The counter starts at 0, so the first ring fires on the first frame, then one every 5
    /// seconds; there is no animation and no pause of Move.
    /// </summary>
    IEnumerator EnragedFireballs()
    {
        float time = 5.0f;
        float counter = 0;
        while (true)
        {
            counter -= Constants.Elapsed;
            if (counter < 0)
            {
                Services.AudioManager.PlayOneShot(_shootingFireballsSound, AudioManager.AudioLayer.World);
                Vector2 position = new Vector2(transform.position.x, -transform.position.y + 0.25f);
                for (int i = 0; i < 8; ++i)
                {
                    float angle = Mathf.PI * 2 * i / 8;
                    Vector2 direction = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                    TheLichousFireBall ball = Instantiate(_fireBallPrefab) as TheLichousFireBall;
                    ball.Fire(direction, position);
                }

                counter = time;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The spark and the deflect sound play only while blockTransform is null; the new spark is
    /// stored there. The sound set is chosen by whether the player holds the stick.
    /// </summary>
    public void Block()
    {
        if (blockTransform == null)
        {
            blockTransform = Services.ParticleSystemManager.CreateParticleSystem("BlockSpark", transform);
            Services.AudioManager.PlayOneShot(Services.Player.CurrentWeapon == Services.Player.Stick ? _stickDeflectSounds : _swordDeflectSounds, transform.position, AudioManager.AudioLayer.World);
        }
    }

    /// <summary>
    /// Places the sprite and both hand particle systems for a facing. Down and Right share offsets;
    /// in Left and Up the hands share x and y and differ only in the sign of z. Any other value
    /// changes nothing.
    /// </summary>
    void OffsetChildren(Direction direction)
    {
        switch (direction)
        {
            case Direction.Down:
                sprite.Transform.localPosition = new Vector3(0, sprite.Transform.localPosition.y, sprite.Transform.localPosition.z);
                _leftHandParticles.transform.localPosition = new Vector3(-0.7673492f, -0.1589654f, -10.0f);
                _rightHandParticles.transform.localPosition = new Vector3(0.7789078f, -0.1589654f, -10.0f);
                break;
            case Direction.Right:
                sprite.Transform.localPosition = new Vector3(0, sprite.Transform.localPosition.y, sprite.Transform.localPosition.z);
                _leftHandParticles.transform.localPosition = new Vector3(-0.7673492f, -0.1589654f, -10.0f);
                _rightHandParticles.transform.localPosition = new Vector3(0.7789078f, -0.1589654f, -10.0f);
                break;
            case Direction.Left:
                sprite.Transform.localPosition = new Vector3(-0.00491333f, sprite.Transform.localPosition.y, sprite.Transform.localPosition.z);
                _leftHandParticles.transform.localPosition = new Vector3(0.166893f, -0.2389702f, 10.0f);
                _rightHandParticles.transform.localPosition = new Vector3(0.166893f, -0.2389702f, -10.0f);
                break;
            case Direction.Up:
                sprite.Transform.localPosition = new Vector3(-0.101532f, sprite.Transform.localPosition.y, sprite.Transform.localPosition.z);
                _leftHandParticles.transform.localPosition = new Vector3(-0.0286331f, -0.2317306f, 10.0f);
                _rightHandParticles.transform.localPosition = new Vector3(-0.0286331f, -0.2317306f, -10.0f);
                break;
        }
    }

    /// <summary>
    /// Freezes on the first death frame, then, unless the player is dying, starts the camera death
    /// cutscene. It waits for OnDeathCameraArrived, plays the death animation with confetti at
    /// frame 4, runs the base effect and finally moves the sprite to the dead-enemy depth.
    /// </summary>
    protected override IEnumerator NormalDieEffect()
    {
        CurrentBoss = null;
        Services.AudioManager.MusicPlayer.BossDied("ICEBOSS");
        sprite.PlaySingleFrame("Death", 0);
        Character.ShadowSprite.Visible = false;
        // Cleared before the wait so that only the camera callback can start the death animation.
        deathAnimationRunning = false;
        if (Services.Player.IsDying)
        {
            UnityEngine.Debug.Log("Player is dying. Aborting boss death");
            yield break;
        }
        Services.Player.BossDied = true;
        Services.WorldCamera.BossDeathCutscene(this);
        Services.AudioManager.PlayOneShot(_chargeIntoBlowSound, AudioManager.AudioLayer.World);
        while (!deathAnimationRunning)
        {
            yield return null;
        }

        sprite.Play("Death");
        bool hasPlayedParticles = false;
        Services.AudioManager.PlayOneShot(_diesSound, AudioManager.AudioLayer.World);
        while (!sprite.IsDone)
        {
            // hasPlayedParticles keeps the confetti to one burst even if frame 4 lasts several
            // ticks; the burst is destroyed after 10 seconds.
            if (!hasPlayedParticles && sprite.GetAnimation("Death").CurrentFrame == 4)
            {
                Transform emitter = Services.ParticleSystemManager.CreateParticleSystem("BossConfetti", transform);
                emitter.position += new Vector3(0, 0.1f, -10);
                Destroy(emitter.gameObject, 10);
                hasPlayedParticles = true;
            }
            yield return null;
        }

        yield return base.NormalDieEffect();
        while (!sprite.IsDone)
        {
            yield return null;
        }

        deathAnimationRunning = false;
        Position2D.SetDepth(sprite.GameObject.transform, Constants.DepthOrder.DeadEnemies);
    }

    #region IBoss implementation
    public Vector2 CameraPosition
    {
        // The camera follows the boss's own 2D position.
        get { return Position2D.Position; }
    }

    /// <summary>
    /// Set false at the start of Spawn and true once the boss music has started.
    /// </summary>
    public bool IntroCutsceneDone
    {
        get;
        private set;
    }

    public bool DeathAnimationIsRunning
    {
        get { return deathAnimationRunning; }
    }

    public void OnDeathCameraMovementDone()
    {
        
    }

    public void OnDeathCameraArrived()
    {
        // The camera's arrival releases the wait in NormalDieEffect.
        deathAnimationRunning = true;
    }
    #endregion


    /// <summary>
    /// Leaving the room undoes the spawn-time change to IgnoreRestartRoom and cancels any boss
    /// camera cutscene; the boss music is ended too if the boss is still alive.
    /// </summary>
    public override void ExitTransitionBegin()
    {
        Services.Player.IgnoreRestartRoom = false;
        Services.WorldCamera.CancelAllBossCutscenes();
        if (IsAlive)
        {
            Services.AudioManager.MusicPlayer.BossDied("ICEBOSS");
        }
    }
}
