/*
 * Two option lists: a quality tier and a tonemapping mode.
 */
using UnityEngine;


namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard,
	}

	public enum Tonemapping
	{
		Disabled,
		Photographic,
		FilmicHable,
		FilmicACES,
	}
}
