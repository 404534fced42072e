/*
 * Holds the last-awoken instance in a static field and returns a random sprite from RobotPhotos.
 */
using UnityEngine;

public class Photos : MonoBehaviour
{
    public static Photos Instance;
    public Sprite[] RobotPhotos;

    void Awake()
    {
        Instance = this;
    }

    public Sprite GetRandomRobotPhoto()
    {
        int idx = Random.Range(0, RobotPhotos.Length);
        return RobotPhotos[idx];
    }
}
