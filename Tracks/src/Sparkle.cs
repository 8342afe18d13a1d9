using UnityEngine;

/// <summary>
/// A sparkle that flies from a start point to an end point, or to an object as it moves, and then
/// stays there ended until it is removed.
/// </summary>
public class Sparkle : MonoBehaviour
{
	[SerializeField]
	private float _flyTime = 1f;

	Vector3 start;
	Vector3 end;
	ISparkleObject target;

	/// <summary>
	/// Seconds since the sparkle began to fly.
	/// </summary>
	public float Life { get; set; }

	public bool HasEnded { get; private set; }

	public void Begin(Vector3 start, Vector3 end)
	{
		this.start = start;
		this.end = end;
		transform.position = start;
	}

	public void Begin(Vector3 start, ISparkleObject target)
	{
		Begin(start, target.SparklePosition);
		this.target = target;
	}

	void Update()
	{
		if (HasEnded)
		{
			return;
		}
		Life += Time.deltaTime;
		if (target != null)
		{
			end = target.SparklePosition;
		}
		transform.position = Vector3.Lerp(start, end, Life / _flyTime);
		HasEnded = Life >= _flyTime;
	}

	public void Remove()
	{
		HasEnded = true;
		Destroy(gameObject);
	}
}
