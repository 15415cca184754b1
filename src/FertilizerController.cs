/*
 * Toggles the fertilizer instrument's trigger collider from a GUI button and swaps the button
 * sprite to match. Start asks FieldsController for the Fertilizer instrument, keeps one of its
 * trigger colliders, switches that collider off and subscribes to the button. Each click starts a
 * coroutine that waits one frame, flips the trigger and picks the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FertilizerController : MonoBehaviour
{
    private const string FERTILIZE_ANIM_STATE = "Active";

    public Sprite workState;
    public Sprite driveState;

    private Button fertilizerButton;
    private TraktorInstrument fertilizerInstrument;
    private Collider fertilizeTrigger;

    private void Start ()
    {
        fertilizerInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Fertilizer);
        // When the instrument has several trigger colliders, the last one returned is the one
        // kept.
        foreach (var co in fertilizerInstrument.transform.GetComponents<Collider>())
        {
            if (co.isTrigger)
            {
                fertilizeTrigger = co;
            }
        }
        fertilizeTrigger.enabled = false;

        fertilizerButton = GameManager.instance.individualFertilizerGUI.Find("FertilizeButton").GetComponent<Button>();
        fertilizerButton.onClick.AddListener(FertilizerButtonHandler);
    }

    void FertilizerButtonHandler()
    {
        StartCoroutine(SetTrigger());
    }

    IEnumerator SetTrigger()
    {
        // The flip happens on the frame after the click, not inside the click handler.
        yield return null;
        fertilizeTrigger.enabled = !fertilizeTrigger.enabled;
        // While the trigger is off, the button shows workState; while it is on, it shows
        // driveState.
        if (!fertilizeTrigger.enabled)
        {
            fertilizerButton.image.overrideSprite = workState;
        }
        else
        {
            fertilizerButton.image.overrideSprite = driveState;
        }
    }
}
