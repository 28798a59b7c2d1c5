/*
 * Moves a 2D rigidbody each physics step from raw axis input, turns a sprite transform to match,
 * and keeps the last pressed direction for other code to read with GetDir or reset with FaceDown.
 */
using UnityEngine;

public class TwiMovement : MonoBehaviour
{
    [SerializeField] private float speed;
    private Rigidbody2D thisBody;
    [SerializeField] private Transform spriteTrans;
    private Vector2 dir;

    void Start()
    {
        thisBody = gameObject.GetComponent<Rigidbody2D>();
        dir = Vector2.down;
    }

    void FixedUpdate()
    {
        Vector2 tempDir = Vector2.zero;
        Vector3 tempRot = spriteTrans.localEulerAngles;

        tempDir.x = Input.GetAxisRaw("Horizontal");
        tempDir.y = Input.GetAxisRaw("Vertical");

        // Vertical checks run after horizontal ones, so diagonal input such as (1, 1) ends facing
        // up at 180 degrees.
        if(tempDir.x == -1)
        {
            dir = Vector2.left;
            tempRot.z = 270;
        }
        else if (tempDir.x == 1)
        {
            dir = Vector2.right;
            tempRot.z = 90;
        }

        if(tempDir.y == 1)
        {
            dir = Vector2.up;
            tempRot.z = 180;
        }

        if (tempDir.y == -1)
        {
            dir = Vector2.down;
            tempRot.z = 0;
        }

        spriteTrans.localEulerAngles = tempRot;

        // Normalizing keeps diagonal speed equal to straight speed. With no input the body stays
        // put, while dir keeps its last value.
        thisBody.MovePosition(thisBody.position + (tempDir.normalized * speed * Time.fixedDeltaTime));
    }

    public void FaceDown()
    {
        dir = Vector2.down;

        Vector3 tempRot = spriteTrans.localEulerAngles;
        tempRot.z = 0;
        spriteTrans.localEulerAngles = tempRot;
    }

    public Vector2 GetDir()
    {
        return dir;
    }
}
