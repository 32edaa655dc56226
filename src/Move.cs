/*
 * Each frame, moves the character controller along its own right and forward axes from the
 * horizontal and vertical input, at speed units per second.
 */
using UnityEngine;

public class Move : MonoBehaviour
{
    public CharacterController controller;
    public float speed = 20f;
    // Update is called once per frame
    void Update()
    {
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");
        Vector3 move = transform.right * x + transform.forward * z;
        controller.Move(move * speed * Time.deltaTime);
    }
}
