using UnityEngine;

/// <summary>
/// One part collider of a PlayerTrigger, which hands itself in at its Start.
/// </summary>
public class PlayerTriggerPart : MonoBehaviour
{
	const string playerTag = "Player";

	public PlayerTrigger playerTrigger;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == playerTag && playerTrigger != null)
			playerTrigger.PlayerEnteredTrigger();
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == playerTag && playerTrigger != null)
			playerTrigger.PlayerExitedTrigger();
	}
}
