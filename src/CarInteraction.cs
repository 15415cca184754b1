/*
 * Drives a trigger zone whose kind is chosen by carStat. In campaign mode, Start launches a check
 * one frame later that lights the zone's Highlight child when the current task needs that
 * location. When the player enters, the zone may switch background audio, may call GMHZ_Show and
 * bumps a rate-us counter. It then acts by kind: it offers a paid refill or repair button, opens
 * the shop or shows an info popup. An Instrument-tagged object entering a Home zone can hand its
 * cargo to the home store, and the player leaving resets the audio to the farm clip and withdraws
 * anything opened on entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using MelveRel.Views.Tasks;

public class CarInteraction : MonoBehaviour
{
	/// <summary>
	/// Gold charged by the refill callback; the refill button is enabled only when Gold is at least
	/// this much at the moment of entry.
	/// </summary>
	public const int refillValue = 70;
	public const int repairValue = 120;

	private const string playerTag = "Player";
	private const string instrumentTag = "Instrument";
	public CarEvents carStat;

	static UnityAction et;
	static UnityAction eu;

	void Start()
	{
		StartCoroutine(Highlight());
	}

	IEnumerator Highlight()
	{
		// Resumes on the next frame, so components initialised in their own Start have run before
		// currentTask is read.
		yield return null;

		if (PlayerData.GameRegime == GameRegime.CampaignMode)
		{
			// Expects a child named Highlight; the check runs once from Start, so the highlight
			// does not follow later task changes.
			GameObject highlight = transform.Find("Highlight").gameObject;

			ItemType actionReq = GameManager.instance.taskController.currentTask.actionRequired;
			switch (carStat)
			{
				case CarEvents.Refilling:
					if (actionReq == ItemType.Refuel)
					{
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
				
					break;
				case CarEvents.Repairing:
					if (actionReq == ItemType.Repaired)
					{
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
				
					break;
				case CarEvents.Garage:
					highlight.SetActive(false);
				
					break;
				case CarEvents.Shop:
					if (actionReq == ItemType.SeedsBought || actionReq == ItemType.FertilizerBought)
					{
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
				
					break;
				case CarEvents.Home:
					if (actionReq == ItemType.DeliveredToHomeStore)
					{
						highlight.SetActive(true);
					}
					else
					{
						highlight.SetActive(false);
					}
				
					break;
				case CarEvents.Train:
					highlight.SetActive(false);
				
					break;
				case CarEvents.Bakery:
					highlight.SetActive(false);
				
					break;
				case CarEvents.Grainary:
					highlight.SetActive(false);
				
					break;
				case CarEvents.CantBuyField:
					highlight.SetActive(false);
				
					break;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		Debug.Log (other.name);
		if (other.tag == playerTag)
		{
			// Train, Bakery, Repairing and Grainary share the industrial clip; other kinds keep
			// the current clip unless their case sets one, as Forest does.
			if (carStat == CarEvents.Train || carStat == CarEvents.Bakery || carStat == CarEvents.Repairing || carStat == CarEvents.Grainary) AudioManager.instance.PlayBackgroundClip("industrial_zones", true);           
            
			// Every kind except Forest, Refilling, Repairing and Shop calls GMHZ_Show on entry;
			// Refilling and Repairing call it from their button callbacks instead.
			if (carStat != CarEvents.Forest && carStat != CarEvents.Refilling && carStat != CarEvents.Repairing && carStat != CarEvents.Shop)
			{
				Debug.Log ("reklema");
				GMHZ_Show.Instance.ShowNow ();
			}


			PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);

			switch (carStat)
			{
				case CarEvents.Refilling:
					// A refill is offered only below 80 percent of MaxFuel; the callback tops fuel
					// up to MaxFuel, charges refillValue and counts a refuel if a task controller
					// exists.
					if (PlayerData.Fuel / PlayerData.MaxFuel < 0.8f)
					{
						GameManager.instance.SetFuelInteractionButton(true, "Refill", () =>
						{
							PlayerData.Fuel = PlayerData.MaxFuel;
							PlayerData.Gold -= refillValue;
							GMHZ_Show.Instance.ShowNow();
					
							if (GameManager.instance.taskController)
							{
								GameManager.instance.taskController.Refueled++;
							}
						}, PlayerData.Gold >= refillValue, true);
					}
					else
					{
						GameManager.instance.popupInfo.Show("You don't need to refill");
					}
				
					break;
				case CarEvents.Repairing:
					// Mirrors the refill case using durability and repairValue, counting a repair
					// for the task controller.
					if (PlayerData.Durability / PlayerData.MaxDurability < 0.8f)
					{
						GameManager.instance.SetRepairInteractionButton(true, "Repair", () =>
						{
							PlayerData.Durability = PlayerData.MaxDurability;
							PlayerData.Gold -= repairValue;
							GMHZ_Show.Instance.ShowNow();
					
							if (GameManager.instance.taskController)
							{
								GameManager.instance.taskController.Repaired++;
							}
						}, PlayerData.Gold >= repairValue, true);
					}
					else
					{
						GameManager.instance.popupInfo.Show("You don't need to repair");
					}
				
					break;
				case CarEvents.Garage:
					GameManager.instance.popupInfo.Show("You can’t buy any vehicles right now");
                
					break;
				case CarEvents.Shop:
					// Opens the shop only when the fields controller's type name contains
					// Container; otherwise a popup says there is no trailer.
					if (GameManager.instance.fieldsController.type.ToString().Contains("Container"))
					{
						GameManager.instance.SetShop(true);
					}
					else
					{
						GameManager.instance.popupInfo.Show("You don’t have any trailer.");
					}
				
					break;
				case CarEvents.Train:
					GameManager.instance.popupInfo.Show("You can’t use this object right now.");
                
					break;
				case CarEvents.Bakery:
					GameManager.instance.popupInfo.Show("You can’t make any bread right now");
				
					break;
				case CarEvents.Grainary:
					GameManager.instance.popupInfo.Show("You can’t store any grain right now");
                
					break;
				case CarEvents.CantBuyField:
					GameManager.instance.popupInfo.Show("You can’t buy this field right now");
                
					break;
				case CarEvents.Forest:
					AudioManager.instance.PlayBackgroundClip("forest", true);
					break;
                case CarEvents.Home:
                    GameManager.instance.popupInfo.Show("This is your barn.You store all your stuff here");
                    break;
                default:
					break;


			}
		}
        else if (other.CompareTag(instrumentTag))
		{
			Debug.Log ("вошёл");
            switch (carStat)
			{
                case CarEvents.Home:
					Debug.Log ("home");

					// Expects the instrument to carry both TraktorInstrument and ShopCargo; only a
					// Container-type instrument holding bought seeds or fertilizer is passed to
					// the home store.
					if(other.GetComponent<TraktorInstrument>().type.ToString().Contains("Container")){
						if (other.GetComponent<ShopCargo>().SeedsBought || other.GetComponent<ShopCargo>().FertilizerBought)
						{
							GameManager.instance.SetHomeStore(other.GetComponent<ShopCargo>());
						}
					}
					break;
                default:
                    break;


            }
        }
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == playerTag)
		{
			// Any exit by the player restores the farm clip, whichever clip this zone started.
			AudioManager.instance.PlayBackgroundClip("farm", true);
			switch (carStat)
			{
				case CarEvents.Refilling:
					// Hides the refill button that entry may have shown; the Repairing and Shop
					// cases likewise undo their entry actions.
					GameManager.instance.SetFuelInteractionButton(false, string.Empty, null, true, false);
					break;
				case CarEvents.Repairing:
					GameManager.instance.SetRepairInteractionButton(false, string.Empty, null, true, false);
					break;
				case CarEvents.Garage:
					break;
				case CarEvents.Shop:
					GameManager.instance.SetShop(false);
					break;
				default:
					break;
			}
		}
	}
}
