/*
 * Drives the plow from a UI button: each press flips the Animator bool Active and swaps the button
 * sprite, showing workState while the plow is idle and driveState while it works. When the fields
 * controller reports a trailer unplugged, an active plow is switched off through the same handler,
 * so the sprite stays in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlowController : MonoBehaviour
{
    const string PLOW_ANIM_STATE = "Active";

    public Sprite workState;
    public Sprite driveState;

    Button plowButton;

    TraktorInstrument plowInstrument;
    Animator plowAnimation;

    void Start()
    {
        plowInstrument = GameManager.instance.fieldsController.GetInstrumentOfType(TraktorInstrumentType.Plow);
        plowAnimation = plowInstrument.gameObject.GetComponent<Animator>();

        plowButton = GameManager.instance.individualPlowGUI.Find("PlowButton").GetComponent<Button>();
        plowButton.onClick.AddListener(PlowButtonHandler);

        GameManager.instance.fieldsController.TrailerUnpluged += TrailerUnplugedHandler;
    }

    void TrailerUnplugedHandler()
    {
        if(plowAnimation.GetBool(PLOW_ANIM_STATE))
        {
            PlowButtonHandler();
        }
    }

    void PlowButtonHandler()
    {
        plowAnimation.SetBool(PLOW_ANIM_STATE, !plowAnimation.GetBool(PLOW_ANIM_STATE));
        if(!plowAnimation.GetBool(PLOW_ANIM_STATE))
        {
            plowButton.image.overrideSprite = workState;
        }
        else
        {
            plowButton.image.overrideSprite = driveState;
        }
    }
}
