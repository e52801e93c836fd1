/*
 * An empty component: its Start and Update methods do nothing.
 */
using UnityEngine;

public class Scene_Controller : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
