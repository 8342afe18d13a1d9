/*
 * Moves a block one tile per push. The block uses a body collider and a second reserver collider,
 * which claims the destination tile only while a move runs. Activate builds the colliders and dust
 * particles and hooks private handlers to the block's own events; Deactivate undoes all of that.
 * Push starts the Move coroutine. Move shifts Position each frame and raises Pushed, then Moved
 * every frame, Arrived at each tile and Stopped at the end. While the block is frozen, Move keeps
 * it sliding tile after tile. Arriving over a fire basin raises Melted, and so does a burning
 * melee hit on a frozen block.
 */
using Coroutines;
using UnityEngine;
using System.Collections;
using Core;
using Core.Collision;
using Core.Utility;

public class Pushable : MonoBehaviour
{
    /// <summary>
    /// Insets both colliders by 0.02 on each side, giving 1 - 0.02*2 = 0.96-wide boxes, so blocks
    /// on adjacent tiles don't overlap at their shared edge.
    /// </summary>
    private static readonly Vector2 colliderOffset = new Vector2(0.02f, 0.02f);

    [SerializeField]
    private GameObject _containerPrefab;
    private GameObject container;
    /// <summary>
    /// Set by Stop and read by Move at its start, on each frame and after each frozen arrival; only
    /// Move clears it.
    /// </summary>
    private bool stop;
    private Core.ConstantTypes.Pushable data;
    public event PushedCallback PushedCallback;
    public event MovedCallback MovedCallback;
    public event ArrivedCallback ArrivedCallback;
    public event MeltedCallback MeltedCallback;
    public event StoppedCallback StoppedCallback;
    private Point currentTile;
    private Point nextTile;
    /// <summary>
    /// IsMoving reports whether this is non-null, so each exit of Move, as well as ForceStop and
    /// Teleported, sets it back to null.
    /// </summary>
    private ICoroutineID moveCoroutine;
    protected Transform horizontalMoveParticle;
    protected Transform verticalMoveParticle;
    private ParticleEmitter[] horizontalMoveParticleEmitters;
    private ParticleEmitter[] verticalMoveParticleEmitters;
    public bool IsFrozen { get; set; }
    public RectCollider Collider { get; private set; }
    public RectCollider Reserver { get; private set; }
    private Direction direction;
    public Vector2 Position { get; set; }
    public bool IsMoving { get { return moveCoroutine != null; } }
    /// <summary>
    /// A frozen block adds 2 to the configured speed, so a speed of 4 becomes 6 and each tile takes
    /// fewer frames.
    /// </summary>
    public float MoveSpeed { get { return IsFrozen ? data.MoveSpeed + 2.0f : data.MoveSpeed; } }
    public bool IsActivated { get; private set; }
    public bool IsBeingRemoved { get; set; }
    public bool PushesDownPressure { get; set; }

    public void Activate(Point tile, Core.ConstantTypes.Pushable data)
    {
        // Without this guard a second activation would build another container and subscribe every
        // handler twice.
        if (IsActivated)
        {
            return;
        }

        IsActivated = true;
        this.data = data;
        container = Instantiate(_containerPrefab) as GameObject;
        container.transform.parent = gameObject.transform;
        container.transform.position = new Vector3(tile.X, -tile.Y, 0);

        Collider = container.transform.FindChild("Collider").GetComponent<RectCollider>();
        Collider.Width = 1.0f - colliderOffset.x * 2;
        Collider.Height = 1.0f - colliderOffset.y * 2;
        Collider.transform.localPosition = new Vector2(colliderOffset.x, -colliderOffset.y);
        Collider.ChangeTags(data.CollisionTags, data.CollidesWithTags);
        // The collider stays registered for as long as the block is active, and Tag lets code that
        // holds a collider reach the block.
        Collider.Tag = this;
        Collider.CollisionCallback += Collided;
        Collider.Register();

        Reserver = container.transform.FindChild("Reserver").GetComponent<RectCollider>();
        Reserver.Width = 1.0f - colliderOffset.x * 2;
        Reserver.Height = 1.0f - colliderOffset.y * 2;
        Reserver.transform.localPosition = new Vector2(colliderOffset.x, -colliderOffset.y);
        // The reserver carries only the PushblockReserver tag and isn't registered here; Move
        // registers it for the tile being entered and unregisters it when the move ends.
        Reserver.CollisionTags = Core.Collision.CollisionTags.PushblockReserver;
        Reserver.Tag = this;

        horizontalMoveParticle = Services.ParticleSystemManager.CreateParticleSystem(data.ParticleHorizontalDust, transform);
        verticalMoveParticle = Services.ParticleSystemManager.CreateParticleSystem(data.ParticleVerticalDust, transform);
        horizontalMoveParticleEmitters = horizontalMoveParticle.GetComponentsInChildren<ParticleEmitter>();
        verticalMoveParticleEmitters = verticalMoveParticle.GetComponentsInChildren<ParticleEmitter>();

        Position2D.SetDepth(horizontalMoveParticle, Constants.DepthOrder.PushBlockDust);
        Position2D.SetDepth(verticalMoveParticle, Constants.DepthOrder.PushBlockDust);
        SetMoveParticleEmit(Direction.Right, false);
        SetMoveParticleEmit(Direction.Down, false);

        // Move, OnArrived and Collided invoke these events without null checks; these
        // subscriptions keep each event non-null while the block is active.
        PushedCallback += OnPushed;
        MovedCallback += OnMoved;
        ArrivedCallback += OnArrived;
        StoppedCallback += OnStopped;
        MeltedCallback += OnMelted;

        currentTile = tile;
        Position = Core.Utility.Position.ToWorldPosition(currentTile);

        IsBeingRemoved = false;
    }

    public void Deactivate()
    {
        if (!IsActivated)
        {
            return;
        }

        IsActivated = false;
        // Nulling both colliders afterwards is what Teleported and Move check to tell that the
        // block is gone.
        Reserver.Unregister();
        Collider.Unregister();
        Collider.CollisionCallback -= Collided;

        PushedCallback -= OnPushed;
        MovedCallback -= OnMoved;
        ArrivedCallback -= OnArrived;
        StoppedCallback -= OnStopped;
        MeltedCallback -= OnMelted;

        Destroy(container);
        Destroy(horizontalMoveParticle.gameObject);
        Destroy(verticalMoveParticle.gameObject);

        Collider = null;
        Reserver = null;
    }

    public void Freeze()
    {
        // Fire basins stop counting for this collider while it is frozen; OnArrived still probes
        // for FireBasin with its own temporary tags.
        Collider.CollidesWithTags &= ~Core.Collision.CollisionTags.FireBasin;
        IsFrozen = true;
    }

    public void Thaw()
    {
        Collider.CollidesWithTags |= Core.Collision.CollisionTags.FireBasin;
        IsFrozen = false;
    }

    public void Stop()
    {
        // Only raises the flag. The running Move reads it on its next frame and leaves the block
        // wherever it is between tiles. A flag that is still set is consumed by the next Move,
        // which then does nothing.
        stop = true;
    }

    /// <summary>
    /// Ends a running move at once, with its stop callbacks; does nothing else when idle.
    /// </summary>
    public void ForceStop()
    {
        Stop();
        if (IsMoving)
        {
            StoppedCallback(direction);
        }
        moveCoroutine.Stop();
        moveCoroutine = null;
    }

    public void Push(Direction direction)
    {
        // Pushes are ignored on a teleporter tile, while a move is running, or with no direction.
        if (Services.World.GetTileTypeAt(currentTile) != World.TileType.Teleporter
            && !IsMoving && direction != Direction.None)
        {
            moveCoroutine = Services.CoroutineManager.StartCoroutine(Move(direction));
        }
    }

    private IEnumerator Move(Direction direction)
    {
        if (IsBeingRemoved || stop)
        {
            // The stop is used up by the move it cancelled, and the block is idle again.
            stop = false;
            moveCoroutine = null;
            yield break;
        }

        if (data.PushesDownPlates)
        {
            // Unregister from the down plates, so that it doesn't trigger them as if it's permenantly pushing them down.
            Collider.CollisionTags &= ~CollisionTags.PressurePadTriggerer;
        }

        // Clears any earlier Stop only after the check above, so a stop requested before the move
        // began cancels it instead.
        stop = false;
        this.direction = direction;
        nextTile = currentTile + Core.Utility.Position.GetPointFromDirection(direction);
        // Snaps Position back to the current tile, which clears any partial offset left by a move
        // that was stopped mid-tile.
        Position = currentTile.ToWorldPosition();

        // If the next tile is blocked, no event is raised and only the pressure tag is restored
        // below.
        if (CollisionManager.CanColliderBeHere(Collider, nextTile))
        {
            // With MoveSpeed 7 and Elapsed 1/60 the step is about 0.117; 1/0.117 = 8.57 rounds to
            // 9 frames, which overshoots to about 1.05 before the snap below corrects it.
            Vector2 step = Core.Utility.Position.GetVectorFromDirection(direction) * MoveSpeed * Constants.Elapsed;
            int numSteps = Mathf.RoundToInt(1.0f / step.magnitude);

            PushedCallback(direction);
            Reserver.Register();

            while (true)
            {
                if (stop)
                {
                    break;
                }

                MovedCallback(step);
                Reserver.Position = nextTile.ToWorldPosition() + colliderOffset;

                if (--numSteps == 0)
                {
                    // On the last frame this moves by whatever distance remains to the exact tile
                    // position, which is negative after an overshoot, so rounding never builds up
                    // across tiles.
                    MovedCallback(nextTile.ToWorldPosition() - Position); 
                    currentTile = nextTile;
                    Position = currentTile.ToWorldPosition(); 
                    Reserver.Position = currentTile.ToWorldPosition() + colliderOffset;
                    ArrivedCallback(nextTile);

                    // A frozen block keeps sliding. The reserver is released and a probe that is
                    // 0.4 smaller, offset by 0.2 on each axis, tests the next tile, so slight
                    // overlaps at tile edges don't end the slide. The collider's size is restored
                    // on both branches.
                    if (IsFrozen)
                    {
                        if (stop)
                        {
                            break;
                        }
                        nextTile = currentTile + Core.Utility.Position.GetPointFromDirection(direction);
                        Reserver.Unregister();

                        float colPrevWidth = Collider.Width;
                        float colPrevHeight = Collider.Height;
                        Collider.Width -= 0.4f;
                        Collider.Height -= 0.4f;
                        if (CollisionManager.CanColliderBeHere(Collider, nextTile.ToWorldPosition() + new Vector2(0.2f, 0.2f)))
                        {
                            step = Core.Utility.Position.GetVectorFromDirection(direction) * MoveSpeed * Constants.Elapsed;
                            numSteps = Mathf.RoundToInt(1.0f / step.magnitude);
                            Reserver.Position = nextTile.ToWorldPosition() + colliderOffset;
                            Reserver.Register();
                            Collider.Width = colPrevWidth;
                            Collider.Height = colPrevHeight;
                        }
                        else
                        {
                            Collider.Width = colPrevWidth;
                            Collider.Height = colPrevHeight;
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                yield return null;
            }

            if (Reserver != null)
            {
                // It's possible for the reserver to null out if we got melted.
                Reserver.Unregister();
            }
            else
            {
                // Deactivate nulls Collider along with Reserver and unhooks the handlers, so this
                // path skips the tag restore and StoppedCallback, which both need an active block.
                moveCoroutine = null;
                yield break;
            }

            // Raised whether the block arrived or was stopped mid-tile; OnStopped switches off the
            // dust for this direction.
            StoppedCallback(direction);
        }

        if (data.PushesDownPlates)
        {
            // Add the mask back
            Collider.CollisionTags |= CollisionTags.PressurePadTriggerer;
        }

        moveCoroutine = null;
    }

    private void OnPushed(Direction direction)
    {
        SetMoveParticleEmit(direction, true);
    }

    private void OnMoved(Vector2 movement)
    {
        Position += movement;

        Position2D.SetDepth(horizontalMoveParticle, Constants.DepthOrder.PushBlockDust);
        Position2D.SetDepth(verticalMoveParticle, Constants.DepthOrder.PushBlockDust);
    }

    /// <summary>
    /// Swaps in temporary tags so the lava check sees only FireBasin colliders, and removes Collided
    /// so the probe can't call back into it; all are restored before melting.
    /// </summary>
    private void OnArrived(Point tile)
    {
        CollisionTags tempTags = Collider.CollisionTags;
        CollisionTags tempCWTags = Collider.CollidesWithTags;
        Collider.CollisionTags = CollisionTags.PushBlock;
        Collider.CollidesWithTags = CollisionTags.FireBasin;
        Collider.CollisionCallback -= Collided;
        // The probe uses the collider's current position. It runs for frozen blocks too, because
        // the temporary tags include FireBasin even after Freeze removed it.
        bool goingOnLava = !CollisionManager.CanColliderBeHere(Collider, Collider.Position, true);
        Collider.CollisionCallback += Collided;
        Collider.CollisionTags = tempTags;
        Collider.CollidesWithTags = tempCWTags;
        if (goingOnLava)
        {
            MeltedCallback();
        }
    }

    void Collided(RectCollider self, RectCollider other)
    {
        // Only a frozen block reacts, and only to a player attack whose tag is a burning
        // MeleeWeapon; any other hit is ignored.
        if (IsFrozen && (other.CollisionTags & CollisionTags.PlayerAttacks) != 0)
        {
            MeleeWeapon otherWeapon = other.Tag as MeleeWeapon;
            if (otherWeapon != null && otherWeapon.IsBurning)
            {
                MeltedCallback();
            }
        }
    }

    private void OnStopped(Direction direction)
    {
        SetMoveParticleEmit(direction, false);
    }

    /// <summary>
    /// Left empty, so melting changes nothing on the block itself unless another subscriber acts;
    /// this subscription keeps MeltedCallback non-null.
    /// </summary>
    private void OnMelted()
    {

    }

    private void SetMoveParticleEmit(Direction moveDirection, bool emit)
    {
        // Left and Right use the horizontal dust, and every other value, None included, falls to
        // the vertical set.
        if (moveDirection == Direction.Left || moveDirection == Direction.Right)
        {
            foreach (ParticleEmitter emitter in horizontalMoveParticleEmitters)
            {
                emitter.emit = emit;
            }
        }
        else
        {
            foreach (ParticleEmitter emitter in verticalMoveParticleEmitters)
            {
                emitter.emit = emit;
            }
        }
    }

    public void Teleported(Point tile)
    {
        if (Reserver == null)
        {
            return;
        }

        // Puts the block straight onto the arrival tile and drops the move that was heading
        // elsewhere.
        currentTile = tile;
        Position = currentTile.ToWorldPosition();
        Reserver.Position = currentTile.ToWorldPosition() + colliderOffset;
        Reserver.Unregister();
        bool moving = IsMoving;
        moveCoroutine.Stop();
        moveCoroutine = null;
        // Only a frozen block keeps sliding out of the teleporter; a block that isn't frozen stays
        // put, and no StoppedCallback is raised here.
        if (moving && IsFrozen)
        {
            Services.CoroutineManager.StartCoroutine(ContinueMoving());
        }
    }

    private IEnumerator ContinueMoving()
    {
        // Calls Move directly instead of Push, because Push refuses teleporter tiles; storing the
        // handle makes IsMoving true again.
        moveCoroutine = Services.CoroutineManager.StartCoroutine(Move(direction));
        yield break;
    }
}
