/*
 * Marks the variable method that AssignValue invokes to copy another variable in.
 */
using System;
namespace GalteVel
{
	[AttributeUsage(AttributeTargets.Method)]
	public class AssignValueMethodAttribute : Attribute
	{
	}
}
