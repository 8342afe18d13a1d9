using UnityEngine;
using Core;

/// <summary>
/// A speech bubble over a speaker: it pops in with its message, bobs while shown and shrinks away
/// when deactivated.
/// </summary>
public class SpeechBubble : MonoBehaviour
{
	[SerializeField]
	private TextMesh _text;
	[SerializeField]
	private Transform _tail;
	/// <summary>
	/// The background of the bubble; the shop's bubble shows _itanBackground instead.
	/// </summary>
	[SerializeField]
	private GameObject _background;
	[SerializeField]
	private GameObject _itanBackground;

	float time;
	bool leaving;
	bool quickRemove;
	bool autoDestroy;
	Vector3 startScale;

	/// <summary>
	/// True while no bubble shows: before the first message and after a removal has finished.
	/// </summary>
	public bool Ended { get; private set; }

	public bool IsItan
	{
		set
		{
			_background.SetActiveRecursively(!value);
			_itanBackground.SetActiveRecursively(value);
		}
	}

	void Awake()
	{
		startScale = transform.localScale;
		Ended = true;
		transform.localScale = Vector3.zero;
	}

	public void Activate(string message)
	{
		_text.text = message;
		time = 0f;
		leaving = false;
		Ended = false;
	}

	public void Deactivate(bool quickRemove, bool autoDestroy)
	{
		if (Ended)
		{
			if (autoDestroy)
			{
				Destroy(gameObject);
			}
			return;
		}
		this.quickRemove = quickRemove;
		this.autoDestroy = autoDestroy;
		leaving = true;
		time = Mathf.Min(time, Constants.SpeechBubble.StartingTime);
	}

	/// <summary>
	/// Puts the tail below the speaker.
	/// </summary>
	public void SetTail(Transform speaker)
	{
		_tail.position = new Vector3(speaker.position.x, _tail.position.y, _tail.position.z);
	}

	/// <summary>
	/// Pops in over StartingTime, then breathes and bobs; leaving runs the pop-in backwards, or
	/// ends at once on a quick removal.
	/// </summary>
	void Update()
	{
		if (Ended)
		{
			return;
		}
		time += leaving ? -Time.deltaTime : Time.deltaTime;
		if (leaving && (quickRemove || time <= 0f))
		{
			Ended = true;
			transform.localScale = Vector3.zero;
			if (autoDestroy)
			{
				Destroy(gameObject);
			}
			return;
		}
		float popIn = Mathf.Clamp(time / Constants.SpeechBubble.StartingTime, 0f, 1f);
		transform.localScale = startScale * popIn + Constants.SpeechBubble.Scaling * Mathf.Sin(time * Constants.SpeechBubble.ScalingSpeedMultiplier);
		_text.transform.localPosition = Constants.SpeechBubble.Bobbing * Mathf.Sin(time * Constants.SpeechBubble.BobbingSpeedMultiplier);
	}
}
