/*
 * Pours wheat from the player's vehicle into a CargoContainer while the triggers overlap, one unit
 * per 0.3 seconds, with particles playing meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContainerFillerInstrument : MonoBehaviour
{
	public const string CONTAINER_TAG = "Container";
	public ParticleSystem particles;
	/// <summary>
	/// True while the 0.3 second cooldown runs, limiting how often OnTriggerStay transfers.
	/// </summary>
	private bool locker;
	private CargoContainer container;
	
	
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag(CONTAINER_TAG))
		{
			container = other.gameObject.GetComponent<CargoContainer> ();
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.CompareTag(CONTAINER_TAG) && GameManager.instance.currentPlayerCarInfo.Capacity > 0)
		{
			if (!particles.isPlaying)
			{
				particles.Play ();
			}
			
			if (!locker)
			{
				locker = true;
				// Wheat is removed and the task counted only when room remains; when full, the
				// increment still reaches the setter, which shows the full-trailer popup instead.
				bool fits = container.ContainerCapacity < container.MaxCapacity;
				if (fits)
				{
					GameManager.instance.fieldsController.Harvested(Agriculture.Wheat,-1);
				}
				container.ContainerCapacity++;
				StartCoroutine(UnlockCoroutine());
				if(fits && GameManager.instance.taskController)
				{
					GameManager.instance.taskController.LoadedInContainer++;
				}
				
			}
		}
		else
		{
			particles.Stop();
		}
	}

	private IEnumerator UnlockCoroutine()
	{
		yield return new WaitForSeconds (0.3f);
		locker = false;
	}

	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag(CONTAINER_TAG))
		{
			particles.Stop ();
			container = null;
		}
	}
}
