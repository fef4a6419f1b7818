// Stand-in for the bought star effect: each frame it shows the first ea stars and hides the rest.
using UnityEngine;

public class starFxController : MonoBehaviour {
    public GameObject[] starFX;
    public int ea;

    void Update() {
        for (int i = 0; i < starFX.Length; i++) {
            starFX[i].SetActive(i < ea);
        }
    }
}
