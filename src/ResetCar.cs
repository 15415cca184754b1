/*
 * Any collider entering this trigger, with no tag check, calls the game manager's rescue action.
 */
using UnityEngine;

public class ResetCar : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {        
     
        GameManager.instance.RescueButton();
    }
}
