// Stand-in for the bought car-controller asset's car: no driving, only the switch for the
// player's control and the reset.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour {
    public bool canControl;

    public void ResetCar() {
        print(name + " is put back on its wheels");
    }
}
