/*
 * Marker attributes and a menu path attribute. The Equal, Greater, Less, Add, Divide, Multiply and
 * Substract method markers are the attribute types that ComparingCondition and BinaryMathAction
 * pass to IsCompatibleMethod to pick a variable method. The layout and HideName markers carry no
 * data of their own. MenuLocationAttribute stores a path string given to action and condition
 * classes.
 */
using System;
using UnityEngine;

namespace GalteVel
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
	public class BeginHorizontalAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
	public class BeginVerticalAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class EqualMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class GreaterMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class LessMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Field)]
	public class HideNameAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class AddMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class DivideMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class MultiplyMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Method)]
	public class SubstractMethodAttribute : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Class)]
	public class MenuLocationAttribute : Attribute
	{
		private readonly string location;
		
		public MenuLocationAttribute(string inLocation)
		{
			location = inLocation;
		}
		
		public string Location { get { return location; } }
	}
}
