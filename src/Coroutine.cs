/*
 * Adds two ways to run enumerators on a MonoBehaviour, created through the extension methods at
 * the end. Coroutine<T> runs a routine until it yields a T and keeps that value.
 * CoroutineController advances a routine step by step under a Status that Start, Stop, Sleep and
 * WakeUp change. Its loop reads Status only between steps, so these calls act when the loop next
 * resumes.
 */
using System;
using System.Collections;
using UnityEngine;

public class Coroutine<T> {

	public Coroutine(MonoBehaviour owner, IEnumerator routine) {
		Routine = owner.StartCoroutine(InternalRoutine(routine));
	}

	public T Value { get; private set; }

	public Coroutine Routine { get; private set; }

	/// <summary>
	/// Advances the wrapped enumerator by hand and passes other yields, such as wait instructions,
	/// back to Unity. The first yield that is a T is stored and ends the run, and Value stays
	/// default(T) if none comes.
	/// </summary>
	private IEnumerator InternalRoutine(IEnumerator coroutine) {
		while (true) {
			if (!coroutine.MoveNext()) {
				yield break;
			}

			var yielded = coroutine.Current;
			if (yielded is T) {
				Value = (T) yielded;
				yield break;
			}
			yield return coroutine.Current;
		}
	}

}

public class CoroutineController {

	private MonoBehaviour m_owner;
	private IEnumerator m_coroutine;
	private Timer m_timer;

	public enum STATUS {
		None,
		Running,
		Sleep,
		Stopped
	}

	private abstract class Timer {

		public bool AlarmOn {
			get;
			protected set;
		}

		public abstract void Count();
	}

	private class TimeTimer : Timer {

		private float lifeTime;

		public TimeTimer(float time) {
			lifeTime = time;
		}

		/// <summary>
		/// Example: Sleep(0.05f) at 0.02 s per frame counts down through 0.03, 0.01 and -0.01, and
		/// the next call sets the alarm.
		/// </summary>
		public override void Count() {
			if (lifeTime > 0f) {
				lifeTime -= UnityEngine.Time.deltaTime;
			} else if (!AlarmOn) {
				AlarmOn = true;
			}
		}
	}

	private class FrameTimer : Timer {

		private int frameCount;

		public FrameTimer(int frame) {
			frameCount = frame;
		}

		public override void Count() {
			if (frameCount > 0) {
				--frameCount;
			} else if (!AlarmOn) {
				AlarmOn = true;
			}
		}

	}

	private class FixedUpdateTimer : FrameTimer {
		public FixedUpdateTimer(int frameCount) : base(frameCount) { }
	}

	public CoroutineController(MonoBehaviour owner, IEnumerator coroutine) {
		m_owner = owner;
		m_coroutine = coroutine;
	}

	public STATUS Status {
		get; private set;
	}

	public Coroutine Coroutine {
		get; private set;
	}

	public void Setup(IEnumerator coroutine) {
		m_coroutine = coroutine;
	}

	/// <summary>
	/// Starting again after Stop resumes the same enumerator where it paused, unless Setup has
	/// supplied a new one.
	/// </summary>
	public bool Start() {
		if (Status == STATUS.None || Status == STATUS.Stopped) {
			Status = STATUS.Running;
			Coroutine = m_owner.StartCoroutine(InternalRoutine());
			return true;
		}
		return false;
	}

	public bool Stop() {
		if (Status == STATUS.Running) {
			Status = STATUS.Stopped;
			return true;
		}
		return false;
	}

	/// <summary>
	/// With no timer, the loop yields one frame at a time until WakeUp is called.
	/// </summary>
	public bool Sleep() {
		if (Status == STATUS.Running) {
			m_timer = null;
			Status = STATUS.Sleep;
			return true;
		}
		return false;
	}

	public bool Sleep(float time) {
		if (Status == STATUS.Running) {
			m_timer = new TimeTimer(time);
			Status = STATUS.Sleep;
			return true;
		}
		return false;
	}

	public bool WakeUp() {
		if (Status == STATUS.Sleep) {
			Status = STATUS.Running;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each pass waits out any sleep, then advances the wrapped routine one step and yields what it
	/// yielded. A timed sleep sets Running again when its alarm fires. An exhausted routine sets
	/// Status to None, which lets Start be accepted again.
	/// </summary>
	private IEnumerator InternalRoutine() {
		while (Status != STATUS.Stopped) {
			while (Status == STATUS.Sleep) {
                if (m_timer != null) {
                    if (m_timer is TimeTimer || m_timer is FrameTimer) {
                        while (Status == STATUS.Sleep && !m_timer.AlarmOn) {
                            m_timer.Count();
                            yield return new WaitForEndOfFrame();
                        }
                    } else if (m_timer is FixedUpdateTimer) {
                        while (Status == STATUS.Sleep && !m_timer.AlarmOn) {
                            m_timer.Count();
                            yield return new WaitForFixedUpdate();
                        }
                    }
                    if (m_timer.AlarmOn) {
                        Status = STATUS.Running;
                    }
                } else {
                    yield return null;
                }
			}

			if (!m_coroutine.MoveNext()) {
				Status = STATUS.None;
				yield break;
			}

			yield return m_coroutine.Current;
		}
	}

}

public static class MonoBehaviourExtension {
	public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour owner, IEnumerator coroutine) {
		return new Coroutine<T>(owner, coroutine);
	}

	public static CoroutineController CreateCoroutineController(this MonoBehaviour owner, IEnumerator coroutine) {
		return new CoroutineController(owner, coroutine);
	}

}
