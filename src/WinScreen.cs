using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window shown when a mission is completed; the reward is credited as it is shown.
/// </summary>
public class WinScreen : MonoBehaviour
{
	public Text rewardText;

	public void Show(int reward)
	{
		gameObject.SetActive(true);
		rewardText.text = "+" + reward;
		GameManager.instance.taskController.AddGold(reward);
	}
}
