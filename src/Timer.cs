/*
 * Runs an optional mission countdown: if PlayerData.missionLevel appears in levels, the matching
 * entry of time gives the seconds, shown as MM:SS and lowered once a second. At zero the game ends
 * unless MissionCompleted fired first, in which case the timer hides itself.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class Timer : MonoBehaviour {

    public Text timerText;
    public GameObject timerObj;
    public float residualTime;
    public bool timerActive;
    public int[] levels;
    public float[] time;

    public event Action TimeRunOut;

    void Start ()
    {
        timerText.gameObject.SetActive(false);
        timerObj.SetActive(false);
        timerActive = false;
        int currentLvl = -1;
        // levels and time are parallel arrays; if a level appears twice, the last match wins.
        for (int i = 0; i < levels.Length; i++)
        {
            if (PlayerData.missionLevel == levels[i])
            {
                currentLvl = i;
                timerText.gameObject.SetActive(true);
                timerObj.SetActive(true);
                timerActive = true;
                TimeRunOut += OnTimeRunOut;
            }
        }
        if (currentLvl != -1)
            StartCountDown(time[currentLvl]);
        GameManager.instance.taskController.MissionCompleted += PlayerCompletedMission;
    }

    void PlayerCompletedMission()
    {
        missionComplete = true;
    }

    void OnTimeRunOut()
    {
        if (!missionComplete) GameManager.instance.GameOver();
        else this.gameObject.SetActive(false);
    }

    bool missionComplete;
	
    public void StartCountDown(float seconds)
    {
        residualTime = seconds;
        TimeSpan result = TimeSpan.FromSeconds(residualTime);
        // Only minutes and seconds are shown, so 125 seconds shows 02:05 and 3725 seconds also
        // shows 02:05.
        timerText.text = string.Format("{0:D2}:{1:D2}", result.Minutes,result.Seconds );
        StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        while (residualTime > 0)
        {
            yield return new WaitForSeconds(1f);
            residualTime--;
            UpdateText();
        }
        TimeRunOut();     
    }

    void UpdateText()
    {
        if (residualTime < 0f)
            residualTime = 0f;
        TimeSpan result = TimeSpan.FromSeconds(residualTime);
        timerText.text = string.Format("{0:D2}:{1:D2}", result.Minutes, result.Seconds);
    }

    /// <summary>
    /// Extends a running countdown, since the loop re-reads residualTime each second.
    /// </summary>
    public void AddTime(float amountOfTime)
    {
        residualTime += amountOfTime;
    }
}
