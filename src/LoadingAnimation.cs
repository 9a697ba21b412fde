/*
 * Spins the object steadily around its local Z axis.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    /// <summary>
    /// Rotation rate in degrees per second.
    /// </summary>
    public float speed = 10f;

    void Update()
    {
        // Perform animation
        transform.localEulerAngles = Vector3.forward *Time.time* speed;
    }


}
