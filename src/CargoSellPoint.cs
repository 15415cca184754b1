/*
 * Offers the sell button while a tagged container holding any cargo is inside the trigger, and
 * clears it when any tagged container leaves.
 */
using UnityEngine;



public class CargoSellPoint : MonoBehaviour
{
	public const string TAG = "Container";

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag(TAG))
		{
			var con = other.gameObject.GetComponent<CargoContainer>();
			
			if (con && con.ContainerCapacity > 0)
			{
				GameManager.instance.SetSellButton(true, con);
			}
			
		}
    }
    private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag(TAG))
		{
			GameManager.instance.SetSellButton(false, null);
		}
    }
}
