/*
 * Shows the player canvas while this component is enabled. On disable, it hides that canvas along
 * with the joystick and look images.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;
using UnityEngine.UI;

public class FirstPersonControllerGUI : MonoBehaviour
{
    public Image joystick;
    public Image lookImage;

    public GameObject playerCanvas;

    private void OnEnable()
    {
        ChangeGUI(true);
    }

    private void OnDisable()
    {
        ChangeGUI(false);
        joystick.enabled = false;
        lookImage.enabled = false;
    }

    private void ChangeGUI(bool changeToState)
    {
        // The canvas may be unassigned, in which case it is skipped.
        if (playerCanvas)
        {
            playerCanvas.SetActive(changeToState);
        }
    }
}
