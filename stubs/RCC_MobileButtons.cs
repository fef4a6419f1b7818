// Stand-in for the bought car-controller asset's touch controls: it keeps the control scheme and
// the camera view that were chosen.
using UnityEngine;

public class RCC_MobileButtons : MonoBehaviour {
    static readonly string[] controllers = { "arrows", "tilt", "steering wheel" };
    static readonly string[] views = { "behind", "bumper", "top" };

    public int controller;
    public int view;

    public void ChangeController(int index) {
        controller = index;
        print("Controls: " + controllers[index]);
    }

    public void ChangeCamera() {
        view = (view + 1) % views.Length;
        print("Camera: " + views[view]);
    }
}
