/*
 * Each frame, moves this object to the assigned CameraPosition transform's position.
 */
using UnityEngine;

public class Camera_Position : MonoBehaviour
{
    public Transform CameraPosition;
    void Update()
    {
        transform.position = CameraPosition.position;
    }
}
