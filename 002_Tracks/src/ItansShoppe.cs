using UnityEngine;
using World.Interfaces;

/// <summary>
/// Runs the shop mini-scene that the world enters through the shop door: its player, its keeper
/// and the raft trip, until the player walks out or flies off.
/// </summary>
public class ItansShoppe : MonoBehaviour, IItansShoppe
{
	public enum EItemSelected
	{
		None,
		Fire,
		Portal,
		Ice,
		Raft
	}

	public EItemSelected SelectedItem
	{
		get { throw new System.NotImplementedException(); }
	}

	public bool CameFromTeleportRoom { get; set; }

	/// <summary>
	/// Where the world puts the player after the shop.
	/// </summary>
	public ETeleportDestinations TeleportDestination { get; private set; }

	/// <summary>
	/// True from Initialize to Cleanup.
	/// </summary>
	public bool IsInItan { get; private set; }

	public bool IsAnimating
	{
		get { throw new System.NotImplementedException(); }
	}

	public void Initialize()
	{
		throw new System.NotImplementedException();
	}

	public void Intro()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Returns true when the shop is to be left.
	/// </summary>
	public bool Tick()
	{
		throw new System.NotImplementedException();
	}

	public void Outro()
	{
		throw new System.NotImplementedException();
	}

	public void Cleanup()
	{
		throw new System.NotImplementedException();
	}

	public void Exit(ETeleportDestinations destination)
	{
		throw new System.NotImplementedException();
	}
}
