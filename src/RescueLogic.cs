/*
 * Lets the player pay 200 gold for a rescue; the call button is enabled on each activation only if
 * gold covers the cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class RescueLogic : MonoBehaviour
{
    public Button callButton;

    void OnEnable()
    {
        callButton.interactable = PlayerData.Gold >= 200;
    }

    public void PayForRescue()
    {
        PlayerData.Gold -= 200;
    } 
}
