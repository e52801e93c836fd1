/*
 * Drives the character from keyboard input each frame: the horizontal axis turns it, the vertical
 * axis moves it along its own facing through the CharacterController, and Shift doubles the speed.
 * Animator walking and running flags follow the movement. Entering a trigger tagged BossTrigger
 * switches combat off, starts dialogue, clears both animation flags and swaps the main camera for
 * the boss camera.
 */
using UnityEngine;

public class MovePlayer : MonoBehaviour
{
    private Animator playerAnimator;
    public CharacterController _controller;
    public Combat_Handler combat;
    public Dialogue_Handler dialogueHandler;  
    public GameObject mainCamera;
    public GameObject bossCamera;
    
    public float _speed;
    public float _rotationSpeed;
    public bool isMoving;
    
    private Vector3 rotation;

    private void Start() 
    {
        playerAnimator = GetComponent<Animator>();
        Cursor.visible = false;
    }
    
    public void Update()
    {
        rotation = new Vector3(0, Input.GetAxisRaw("Horizontal") * _rotationSpeed * Time.deltaTime, 0);
        // Movement is local forward or back only, and TransformDirection turns it into world space
        // so the move follows the current facing. Example: axis 1, deltaTime 0.02 and _speed 5
        // give 0.1 units this frame, or 0.2 with Shift.
        Vector3 moveDirection = new Vector3(0, 0, Input.GetAxisRaw("Vertical") * Time.deltaTime);
        moveDirection = transform.TransformDirection(moveDirection);

        if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            transform.eulerAngles = new Vector3(
                transform.eulerAngles.x, 
                transform.eulerAngles.y + 180f, 
                transform.eulerAngles.z
            );
        }

        if (Input.GetKey(KeyCode.LeftShift))
        {
            _controller.Move(moveDirection * (_speed * 2 ));
            
            // isMoving still holds last frame's result here, because it is only updated after the
            // move, so running starts one frame after walking.
            if (isMoving == true)
            {
                playerAnimator.SetBool("isRunning", true);
            }
            else
            {
                playerAnimator.SetBool("isRunning", false);
            }
        }
        else
        {
            _controller.Move(moveDirection * _speed);
            playerAnimator.SetBool("isRunning", false);
        }

        transform.Rotate(rotation);
        
        if (moveDirection != Vector3.zero)
        {
            playerAnimator.SetBool("isWalking", true);
            isMoving = true;
        }
        else
        {
            playerAnimator.SetBool("isWalking", false);
            isMoving = false;
        }
    }

    void OnTriggerEnter(Collider other) 
    {
        if (other.gameObject.CompareTag("BossTrigger"))
        {
            isMoving = false;
            combat.enabled = false;
            dialogueHandler.TriggerText();
            playerAnimator.SetBool("isWalking", false);
            playerAnimator.SetBool("isRunning", false);
            mainCamera.SetActive(false);
            bossCamera.SetActive(true);
        }
    }
}
