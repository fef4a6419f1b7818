// Stand-in for the bought traffic asset: it only holds how many traffic cars to spawn.
using UnityEngine;

public class TSTrafficSpawner : MonoBehaviour {
    public int totalAmountOfCars;
    public int Amount;
}
