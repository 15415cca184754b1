/*
 * Drives the seeder from a UI button, like the plow controller, but also gates the seeder's
 * trigger collider. The collider starts disabled and, 1.5 seconds after each press, is set to
 * match the Animator bool Active. A trailer unplug switches an active seeder off through the same
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SeederController : MonoBehaviour
{
    const string SEEDER_ANIM_STATE = "Active";

    public Sprite workState;
    public Sprite driveState;

    Button seedButton;

    TraktorInstrument seedInstrument;
    Animator seedAnimator;
    Collider seedTrigger;

    void Start()
    {
        seedInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Seeder);
        seedAnimator = seedInstrument.gameObject.GetComponent<Animator>();
        // Keeps the last trigger collider found on the seeder; Start needs at least one, since it
        // disables it right away.
        foreach (var collider in seedInstrument.transform.GetComponents<Collider>())
        {
            if (collider.isTrigger)
                seedTrigger = collider;
        }

        seedTrigger.enabled = false;

        seedButton = GameManager.instance.individualSeederGUI.Find("SeedButton").GetComponent<Button>();
        seedButton.onClick.AddListener(SeederButtonHandler);

        GameManager.instance.fieldsController.TrailerUnpluged += TrailerUnplugedHandler;
    }

    void TrailerUnplugedHandler()
    {
        if (seedAnimator.GetBool(SEEDER_ANIM_STATE))
            SeederButtonHandler();
    }

    void SeederButtonHandler()
    {
        seedAnimator.SetBool(SEEDER_ANIM_STATE, !seedAnimator.GetBool(SEEDER_ANIM_STATE));
        StartCoroutine(SetTrigger());
        if (!seedAnimator.GetBool(SEEDER_ANIM_STATE))
        {           
            seedButton.image.overrideSprite = workState;
        }
        else
        {
            seedButton.image.overrideSprite = driveState;          
        }
    }

    /// <summary>
    /// Reads the state only after the delay, so rapid presses, each starting its own coroutine, all
    /// settle on the final state.
    /// </summary>
    IEnumerator SetTrigger()
    {
        yield return new WaitForSeconds(1.5f);
        seedTrigger.enabled = seedAnimator.GetBool(SEEDER_ANIM_STATE);

    }
}
