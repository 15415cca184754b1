/*
 * Shows a trailer's load as a fill mesh and routes load changes through the PlayerTrailer entry
 * matched by type in Start, so the capacity properties need Start to have run first.
 */
using System.Linq;
using UnityEngine;

public class CargoContainer : MonoBehaviour
{
	public TraktorInstrumentType type;
	
	[SerializeField] private Transform upperLevel;
	[SerializeField] private Transform lowerLevel;
	[SerializeField] private Transform currentLevel;
	
	private PlayerTrailer _trailer;

	private const string POPUP_FULL_TRAILER = "Trailer is full!";

	public int ContainerCapacity
	{
		get
		{
			return _trailer.Capacity;
		}
		set
		{
			// Values above MaxCapacity are refused with a popup, but the level is still redrawn.
			if (value <= MaxCapacity)
			{
				_trailer.Capacity = value;
			}
			else
			{
				GameManager.instance.Popup (POPUP_FULL_TRAILER);
			}
			
			SetCargoLevel ();
		}
	}

	private void SetCargoLevel()
	{
		// The fill mesh is hidden at 15 units or fewer.
		currentLevel.gameObject.SetActive (ContainerCapacity>15);
		Vector3 lclPos = currentLevel.localPosition;
		// Interpolates between the two markers: with lower y 0, upper y 2 and 50 of 100 loaded, y
		// becomes 1.
		float yCurrent = lowerLevel.localPosition.y + (upperLevel.localPosition.y - lowerLevel.localPosition.y) * ContainerCapacity / MaxCapacity;
		lclPos.y = yCurrent;
		currentLevel.localPosition = lclPos;
	}

	public int MaxCapacity => _trailer.MaxCapacity;

	private void Start()
	{
		_trailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == type);
	}
}
