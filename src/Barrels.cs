/*
 * Spins this object about its local Z axis and plays a looping sound whose volume and pitch follow
 * the spin speed. While isActive, speed grows by acceleration per second, and each frame it also
 * decays in proportion to itself. Reload events from EventManager set isLocked, which stops the
 * spin-up so the barrels coast down until the reload ends.
 */
using UnityEngine;

public class Barrels : MonoBehaviour {

	[SerializeField]
	private float minRatio = 0.05f;
	[SerializeField]
	private float minimumSpeed = 60f;
	[SerializeField]
	private float dumping = 10f;
	[SerializeField]
	private float acceleration = 5f;

	[SerializeField]
	private AnimationCurve pitchOverSpeed;
	[SerializeField]
	private AnimationCurve volumeOverSpeed;

    private AudioSource source;

    private float speed;
    private bool isLocked;
	private float angle;
	private bool isActive;

	public AudioSource Source {
		get {
			if (source == null)
				source = GetComponent<AudioSource>();
			return source;
		}
	}

	public float Speed {
		get { return speed; }
	}

	public bool IsActive {
		get { return isActive; }
		set { isActive = value; }
	}

	public bool IsReady {
		get { return speed >= minimumSpeed; }
	}
	
	protected void OnEnable() {
		EventManager.Instance.OnEnterReloadState += OnEnterReloadState;
		EventManager.Instance.OnExitReloadState += OnExitReloadState;
	}

	protected void OnDisable() {
		EventManager.Instance.OnEnterReloadState -= OnEnterReloadState;
		EventManager.Instance.OnExitReloadState -= OnExitReloadState;
	}

	protected void OnExitReloadState() {
		isLocked = false;
	}

	protected void OnEnterReloadState(AnimatorStateInfo info) {
		isLocked = true;
	}

	private void Update() {
		if (isActive && !isLocked) {
			speed += acceleration * Time.deltaTime;
		}
		// Decay scales with speed, so spinning up settles where acceleration equals dumping ×
		// speed, e.g. acceleration 600 with dumping 10 settles at speed 60.
		speed -= dumping * Time.deltaTime * speed;
		angle += speed * Time.deltaTime;

		this.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
		// With minRatio 0.05 and minimumSpeed 60, any speed under 3 mutes the sound.
		var ratio = speed/minimumSpeed;
		Source.volume = ratio < minRatio ? 0 : volumeOverSpeed.Evaluate(ratio);
		Source.pitch = pitchOverSpeed.Evaluate(ratio);
	}
}
