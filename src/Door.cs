/*
 * Swings a door around a vertical axis through a world-space pivot when the player uses it, and
 * plays a random clip from its list as each swing starts. Start applies the configured starting
 * state once by rotating instantly. After that, OnUse launches the Rotate coroutine, which turns
 * the door step by step and flips the same state field when it finishes. The moveNow flag stays
 * set for the whole swing, so OnUse and CanInteract refuse new use until the door is at rest.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This class is responsible for door animations and sound
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Door : MonoBehaviour, InteractionObject
{
    /// <summary>
    /// Door rotation direction
    /// Forward or backward
    /// </summary>
    private enum DIRECTION
    {
        /// <summary>
        /// The enum value is multiplied into the rotation axis, so Backward turns the up axis into
        /// down and the door swings the other way.
        /// </summary>
        Forward = 1,
        Backward = -1
    }

    /// <summary>
    /// Door state
    /// </summary>
    private enum STATE
    {
        Open = 0,
        Close = 1
    }

    /// <summary>
    /// Name of the door
    /// </summary>
    [SerializeField]
    private string m_name;

    /// <summary>
    /// The door icon that will be used in Task and UI
    /// </summary>
    [SerializeField]
    private Sprite m_icon;

    /// <summary>
    /// Desired door rotation point
    /// </summary>
    [HideInInspector]
    public Vector3 pivot;

    /// <summary>
    /// Door rotation speed when open or close is called
    /// </summary>
    [SerializeField]
    private float moveSpeed = 1f;

    /// <summary>
    /// Door state after Start.
    /// Open - the door is rotated open at start
    /// Close - the door stays as placed
    /// </summary>
    [HeaderAttribute("State after Start")]
    [SerializeField]
    private STATE state;

    /// <summary>
    /// Forward or Backward rotating direction of a door
    /// </summary>
    [SerializeField]
    private DIRECTION direction = DIRECTION.Forward;

    /// <summary>
    /// Total rotation angle of the door
    /// </summary>
    [SerializeField]
    private float rotationAngle = 90f;

    /// <summary>
    /// List of audio clips; a random one is played when the door starts rotating
    /// </summary>
    [Header("Move Sound")]
    [SerializeField]
    private AudioClip[] sound;

    /// <summary>
    /// AudioSource that will be used to play door rotation sound
    /// </summary>
    protected AudioSource m_AudioSource;

    /// <summary>
    /// Shows if door is rotating
    /// </summary>
    bool moveNow = false;

    /// <summary>
    /// Getter for the door AudioSource 
    /// </summary>
    public AudioSource AudioSource
    {
        // The first call looks the component up and stores it, and later calls return the stored
        // one; RequireComponent on the class ensures one exists.
        get
        {
            // Внутри геттера опытный хак, т.к. мы не знаем на каком порядке компоненты будут создаваться, нам нужно проверить наличии компонента
            if (m_AudioSource != null)
                return m_AudioSource;

            return m_AudioSource = GetComponent<AudioSource>();
        }
    }

    /// <summary>
    /// Getter for the door icon that will be used in Task and UI
    /// </summary>
    public Sprite GetSprite
    {
        get
        {
            return m_icon;
        }
    }

    /// <summary>
    /// Getter for the door name
    /// </summary>
    public string GetName
    {
        get
        {
            return m_name;
        }
    }

    // Setting door state after it is initiliazed in the setted willigness (STATE variable)
    protected void Start()
    {
        // The inspector value of state is applied here and then also serves as the current state
        // that Rotate reads and flips.
        SetState(state);
    }

    /// <summary>
    /// Setting door state after it is initiliazed in the setted willigness (STATE variable)
    /// </summary>
    private void SetState(STATE state)
    {
        if (state == STATE.Open)
        {
            Vector3 axis = Vector3.up * (int)direction;
            // This turns the door instantly with no sound and leaves state as Open, so the first
            // use closes it.
            transform.RotateAround(pivot, axis, rotationAngle);
        }
    }

    /// <summary>
    /// Method that opens or closes the door in its direction depending on its current state
    /// </summary>
    private IEnumerator Rotate()
    {   
        // The flag is set before the first yield, so OnUse and CanInteract block a second swing
        // from the very first frame.
        moveNow = true;
        PlaySound();
        if (state == STATE.Close)
        {
            Vector3 axis = Vector3.up * (int)direction;
            float angle = rotationAngle;

            while (angle > 0)
            {
                // moveSpeed acts as degrees per second, and Min clamps the last step so the total
                // is exactly rotationAngle. For example, with angle 90, moveSpeed 1 and 60 frames
                // per second, the door turns about 0.017 degrees a frame and takes 90 seconds.
                // moveSpeed must be above zero, or angle never drops and the swing never ends.
                float deltaRotation = Mathf.Min(Time.deltaTime * moveSpeed, angle);
                transform.RotateAround(pivot, axis, deltaRotation);
                angle -= deltaRotation;
                yield return new WaitForEndOfFrame();
            }

            state = STATE.Open;
        }
        else if (state == STATE.Open)
        {
            // Down times direction is the reverse of the opening axis, so closing undoes the
            // opening turn about the same pivot.
            Vector3 axis = Vector3.down * (int)direction;
            float angle = rotationAngle;

            while (angle > 0)
            {
                float deltaRotation = Mathf.Min(Time.deltaTime * moveSpeed, angle);
                transform.RotateAround(pivot, axis, deltaRotation);
                angle -= deltaRotation;
                yield return new WaitForEndOfFrame();
            }

            state = STATE.Close;
        }
        moveNow = false;
    }

    /// <summary>
    /// Method that plays door rotation sound
    /// </summary>
    private void PlaySound()
    {
        if (sound != null && sound.Length > 0)
        {
            // The int overload excludes the upper bound, so index runs from 0 to Length - 1; an
            // empty slot just means that swing is silent.
            int index = Random.Range(0, sound.Length);

            if (sound[index] != null)
            {
                AudioSource.PlayOneShot(sound[index]);
            }
        }    
    }

    /// <summary>
    /// Using door is rotating door. Check //Rotate() method
    /// </summary>
    public void OnUse(Player player)
    {
        if (moveNow)
        {
            return;
        }
        // The coroutine is started by name, so this string must match the Rotate method.
        StartCoroutine("Rotate");
    }

    public bool CanInteract(Player player)
    {
        // This reads the same flag as OnUse, so interaction is offered only while the door is at
        // rest.
        return !moveNow;
    }
}
