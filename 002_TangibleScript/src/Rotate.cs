using UnityEngine;

public class Rotate : MonoBehaviour
{
    private Vector3 angle;

    // Use this for initialization
    private void Start()
    {
        angle = transform.eulerAngles;
    }

    // Update is called once per frame
    private void Update()
    {
        // Spins about the vertical axis at 100 degrees per second, whatever the frame rate.
        angle.y += Time.deltaTime * 100;
        transform.eulerAngles = angle;
    }
}
