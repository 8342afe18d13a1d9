/*
 * Flies a spinning coin sprite from a source point to the HUD coin counter along a quadratic
 * Bezier curve, growing and shifting depth on the way, then notifies the HUD and destroys itself.
 * Until Initialize runs, Update does nothing.
 */
using System;


using Core;
using Core.Utility;

using UnityEngine;

internal class Coin : MonoBehaviour
{
	public const int CoinWorth = 5;

	bool isInitialized;
	bool destroying;

	private static readonly Vector3 baseScale = Vector3.one * 0.5f;

	float counter, time;

	Vector2 randomCurve = Vector2.zero, randomHUD = Vector2.zero;

	SpriteAnimation spriteAnimation;

	public Vector2 SourcePosition
	{
		get
		{
			return _sourcePosition;
		}
		set
		{
			// The stored point is nudged by a fixed offset plus a random jitter of up to 0.2
			// units.
			_sourcePosition = value + new Vector2(0.5f, -0.4f) + (UnityEngine.Random.insideUnitCircle * 0.2f);
		}
	}
	Vector2 _sourcePosition;

	public bool DownCurve { get; set; }
	
	public void Initialize(Vector2 sourcePosition, float time)
	{
		randomCurve = UnityEngine.Random.insideUnitCircle * 0.5f;
		randomHUD = UnityEngine.Random.insideUnitCircle * 0.25f;

		// Sprite
		spriteAnimation = Services.AnimationManager.CreateAnimation("Coin", transform);
		spriteAnimation.Play("Spin");
		SourcePosition = sourcePosition;

		this.time = time;
		counter = 0;

		isInitialized = true;
	}

	void Update()
	{
		if (!isInitialized || destroying || UpdateManager.GetPause(UpdateLayer.World))
		{
			return;
		}

		var hudCoinPosition = Services.HUD.CoinPosition + randomHUD;
		hudCoinPosition += (Vector2)(Services.WorldCamera.transform.position - Services.HUD.transform.position);
		// The control point takes x from one end and y from the other, chosen by DownCurve, plus a
		// random offset, which bends the path.
		var middlePosition =
			(DownCurve ? new Vector2(hudCoinPosition.x, SourcePosition.y) : new Vector2(SourcePosition.x, hudCoinPosition.y))
			+ randomCurve;

		counter += Constants.Elapsed;
		float fraction = Misc.SmoothStep(counter / time);

		Vector3 finalPosition = Misc.QuadraticBezierCurve(SourcePosition, middlePosition, hudCoinPosition, fraction);
		var depthDiff = Services.HUD.CoinDepth - SourcePosition.y;
		finalPosition.z = SourcePosition.y + depthDiff * fraction;
		transform.position = finalPosition;
		// Scale grows from 0.5 at fraction 0 to 1.0 at fraction 1.
		transform.localScale = baseScale + Vector3.one * (fraction * 0.5f);
		
		if (counter > time)
		{
			Services.HUD.CoinJump();
			Destroy(gameObject);
			// Destroy takes effect at the end of the frame; the flag keeps Update from running
			// again before then.
			destroying = true;
		}
	}
}
