/*
 * Spins its object at a set speed, around the z axis by default or the y axis when VectY is set.
 */
using UnityEngine;

public class MenuRotator : MonoBehaviour
{
    public bool VectY = false;
    public float RotationsPerMinutue = 20.0f;

    void Update()
    {
        if(VectY == false)
        {
            // One rotation per minute is 6 degrees per second (360 / 60), so 20 gives 120 degrees
            // per second.
            transform.Rotate(Vector3.back, (6 * RotationsPerMinutue) * Time.deltaTime);
        }
        else
        {
            transform.Rotate(Vector3.up, (6 * RotationsPerMinutue) * Time.deltaTime);
        }
        

    }
}
