/*
 * Runs a first-person player: each frame it handles mouse-look, walking and left-click
 * interaction, in that order. Space toggles between two modes. When the mouse is locked the cursor
 * is hidden and mouse motion turns the view. When it is unlocked the cursor is free and clicks
 * raycast into the scene.
 */
using UnityEngine;

/// <summary>
/// Player controller.
/// </summary>
public class Character : MonoBehaviour 
{
    #region Private and public fields.
 
    [SerializeField]
    private Camera viewCamera;
	
    private CharacterController characterController;

    [SerializeField]
    private float moveSpeed = 10.0f;

    [SerializeField]
    private float sensitivity = 2.0f;

    /// <summary>
    /// While true, the cursor is locked and hidden and mouse motion steers the view. While false,
    /// clicks are tested against the world.
    /// </summary>
    private bool isMouseLocked = true;

    /// <summary>
    /// x is accumulated yaw applied to the body; y is accumulated pitch applied to the camera, both
    /// in degrees.
    /// </summary>
    private Vector2 viewAngle = Vector2.zero;

    #endregion

    #region Unity methods.

    /// <summary>
    /// Just a shortcut, returns component. Obtains it if it was null.
    /// </summary>
    private CharacterController CharacterController
    {
        get
        {
            // The lookup happens only once; the component is cached on first use.
            if (characterController == null)
            {
                characterController = GetComponent<CharacterController>();
            }

            return characterController;
        }
    }
	
    /// <summary>
    /// Called by unity each frame.
    /// Controls mouse lock(pressing space), movement, camera  rotation and mouse clicks.
    /// </summary>
    private void Update() 
    {
        UpdateView();
        UpdateMovement();
        UpdateMouseInput();
    }

    #endregion

    #region Service methods.

    private void UpdateView()
    {
        // lock or unlock mouse
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isMouseLocked = !isMouseLocked;
        }

        // The cursor state is reapplied every frame, so the current mode wins even if something
        // else changed the cursor.
        Cursor.lockState = isMouseLocked ? CursorLockMode.Locked : CursorLockMode.None;
        Cursor.visible = !isMouseLocked;

        // handle camera rotation if mouse is locked
        if (!isMouseLocked)
        {
            return;
        }

        float mouseX = Input.GetAxis("Mouse X");
        float mouseY = Input.GetAxis("Mouse Y");
        
        viewAngle.x += mouseX * sensitivity;
        // Mouse Y is subtracted and the pitch is clamped to ±90. Example: with sensitivity 2, a
        // total upward movement of 50 gives -100, which is clamped to -90.
        viewAngle.y -= mouseY * sensitivity;
        viewAngle.y = Mathf.Clamp(viewAngle.y, -90.0f, 90.0f);
		
        transform.rotation = Quaternion.AngleAxis(viewAngle.x, Vector3.up);
		
		viewCamera.transform.localRotation = Quaternion.identity;
        viewCamera.transform.localRotation = Quaternion.AngleAxis(viewAngle.y, Vector3.right);
    }

    private void UpdateMovement()
    {
        // Gravity is added to the input direction and scaled by moveSpeed and deltaTime together
        // with it.
        Vector3 direction = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal") + Physics.gravity;

        Vector3 movement = direction * moveSpeed * Time.deltaTime;
        CharacterController.Move(movement);
    }

    private void UpdateMouseInput()
    {
        // if mouse is locked then we can't test cursor positions
        if (isMouseLocked)
        {
            return;
        }

        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }

        RaycastHit hitInfo;
        // The ray goes from the main camera through the cursor and reaches at most 10 units.
        bool isHit = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo, 10.0f);

        if (!isHit)
        {
            return;
        }

        // The search covers the hit collider's object and its children; a hit with no interactable
        // does nothing.
        IInteractable interactiveObject = hitInfo.collider.GetComponentInChildren<IInteractable>();
        if (interactiveObject == null)
        {
            return;
        }

        interactiveObject.StartInteraction();
    }

    #endregion
}
