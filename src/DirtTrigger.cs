/*
 * Keeps GameManager's inDirt flag true while a Player-tagged collider is inside this trigger and
 * clears it on exit.
 */
using UnityEngine;

public class DirtTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player") GameManager.instance.inDirt = true;
	}

	void OnTriggerStay(Collider other)
	{
		if (other.tag == "Player") GameManager.instance.inDirt = true;
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") GameManager.instance.inDirt = false;
	}
}
