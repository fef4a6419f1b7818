using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down the time left in a career round on the time bar, beside the Text that shows it.
/// When it runs out, time is over and the time-over continue dialog shows.
/// </summary>
public class TimeScript : MonoBehaviour {
    public float TimerVal;

    void Update() {
        Gameplay_Script_Handler gsh = Gameplay_Script_Handler.gsh;
        if (gsh.level_complete_or_fail_event || TimerVal <= 0) {
            return;
        }
        TimerVal -= Time.deltaTime;
        Text timeText = GetComponent<Text>();
        if (TimerVal > 0) {
            timeText.text = (int)TimerVal / 60 + ":" + ((int)TimerVal % 60).ToString("00");
            return;
        }
        // RespawnAfterReward_Time undoes all of this.
        TimerVal = 0;
        timeText.text = "0:00";
        timeText.color = Color.red;
        gsh.timeoverToFail = true;
        gsh.Player.GetComponent<Rigidbody>().isKinematic = true;
        gsh.RccControlsDeActive();
        gsh.timeBar.SetActive(false);
        gsh.RewardedVideoDialogue_timeover.SetActive(true);
    }
}
