/*
 * Four-step state value: None at 0, then Green, Yellow and Red.
 */
using UnityEngine;

namespace ColorTransition{
	public enum State
	{
		None,
		Green,
		Yellow,
		Red
	};
}
