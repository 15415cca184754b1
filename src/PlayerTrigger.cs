/*
 * Turns trigger contacts with objects tagged Player into PlayerEntered and PlayerExit events.
 * Start links each listed collider's PlayerTriggerPart back to this object. The public
 * PlayerEnteredTrigger and PlayerExitedTrigger methods let those parts raise the same events, so
 * one zone can span several colliders.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Collider))]
public class PlayerTrigger : MonoBehaviour
{
    public event Action PlayerEntered;
    public event Action PlayerExit;

    const string playerTag = "Player";

    public Collider[] triggers;

    void Start()
    {
        foreach (Collider c in triggers)
        {
            PlayerTriggerPart triggerPart = c.gameObject.GetComponent<PlayerTriggerPart>();
            if (triggerPart != null)
                triggerPart.playerTrigger = this;
        }
    }

    void OnTriggerEnter(Collider other)
    {         
        if (other.tag == playerTag)
        {
            PlayerEnteredTrigger();           
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == playerTag)
            if (PlayerExit != null)
                PlayerExit();
    }

    public void PlayerEnteredTrigger()
    {
        if (PlayerEntered != null)
            PlayerEntered();
    }

    public void PlayerExitedTrigger()
    {
        if (PlayerExit != null)
            PlayerExit();
    }

    /// <summary>
    /// Switches only the colliders in the triggers array.
    /// </summary>
    public void ActivateTrigger(bool activate)
    {
        foreach (Collider c in triggers)
            c.enabled = activate;
    }
}
