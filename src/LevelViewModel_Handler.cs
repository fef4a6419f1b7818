using System.Collections;
using UnityEngine;

/// <summary>
/// One level of the gameplay scene: its objectives and its cut scene, if it has one.
/// </summary>
public class LevelViewModel_Handler : MonoBehaviour {
    public string objectiveText;

    public string[] secObjective;

    public bool containsCutScene;

    public GameObject cutScene;

    public float cutSceneTime;

    // A level shows its primary objective when it is switched on.
    void Start() {
        Gameplay_Script_Handler.gsh.showPrimaryObjectives();
    }

    /// <summary>
    /// Plays the cut scene for cutSceneTime seconds, then shows the engine button, as the countdown
    /// does in career mode.
    /// </summary>
    public IEnumerator cutSceneInitilized() {
        cutScene.SetActive(true);
        yield return new WaitForSeconds(cutSceneTime);
        cutScene.SetActive(false);
        Gameplay_Script_Handler.gsh.engineButton.SetActive(true);
    }
}
