/*
 * Fills and shows a three-part dialog with two optional icons and deny/accept buttons, rewiring
 * the buttons on every call.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkerDialogMessage : MonoBehaviour
{
	[SerializeField] private GameObject messageGO;
	[SerializeField] private Text messageTextComponent1;
	[SerializeField] private Text messageTextComponent2;
	[SerializeField] private Text messageTextComponent3;
	[SerializeField] private Button acceptButton;
	[SerializeField] private Button denyButton;
	[SerializeField] private Image image1;
	[SerializeField] private Image image2;
	[SerializeField] private GameObject moneyMessage;
	public Sprite coinSprite;

	/// <summary>
	/// Toggles the extra money note; the shown callers pass true when gold is short.
	/// </summary>
	public void ShowMoneyMessage ( bool active)
	{
		moneyMessage.SetActive (active);
	}

	public void ShowMessage(string messageFirstPart, string messageSecondPart, string messageThirdPart, 
		UnityEngine.Events.UnityAction onDenyAction, UnityEngine.Events.UnityAction onAcceptAction, bool interractibleDenyButton, bool interractibleAcceptButton, Sprite icon1 = null, Sprite icon2 = null, bool activeButtons = true)
	{
		// A missing first icon hides its image; a missing second icon falls back to coinSprite.
		if (icon1 == null)
		{
			image1.gameObject.SetActive (false);
		}
		else
		{
			image1.gameObject.SetActive (true);
			image1.overrideSprite = icon1;
			}

		if (icon2 == null)
		{
			image2.overrideSprite = coinSprite;
		}
		else
		{
			image2.overrideSprite = icon2;
		}

		messageTextComponent1.text = messageFirstPart;
		messageTextComponent2.text = messageSecondPart;
		messageTextComponent3.text = messageThirdPart;
		
		// Passing false for activeButtons hides both buttons; the interactable flags are applied
		// either way.
		denyButton.gameObject.SetActive (activeButtons);
		acceptButton.gameObject.SetActive (activeButtons);
		
		denyButton.interactable = interractibleDenyButton;
		acceptButton.interactable = interractibleAcceptButton;

		// Clearing listeners first stops callbacks from earlier calls from firing; each button
		// then runs the caller's action before hiding the dialog.
		denyButton.onClick.RemoveAllListeners ();
    	acceptButton.onClick.RemoveAllListeners();

		denyButton.onClick.AddListener(onDenyAction);
		acceptButton.onClick.AddListener(onAcceptAction);
		denyButton.onClick.AddListener(() => { messageGO.SetActive (false); });
		acceptButton.onClick.AddListener(() => { messageGO.SetActive (false);});
		messageGO.SetActive (true);
	}

}
