/*
 * Shows a message by activating a panel and writing the string into the first Text found under it;
 * null or empty messages are ignored.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextManager : MonoBehaviour
{
    [SerializeField]
    GameObject textObject;

    Text textMessage;

    void Start()
    {
        textMessage = textObject.GetComponentInChildren<Text>();
    }

    public void ShowText(string text)
    {
        if (string.IsNullOrEmpty(text) || textObject == null)
            return;

        textObject.SetActive(true);
        textObject.GetComponentInChildren<Text>().text = text;
    }
}
