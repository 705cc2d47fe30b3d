using UnityEngine;

/// <summary>
/// Declaration of a primitive touch
/// </summary>
public struct eg_Touch
{
	public int FingerID;	//The finger identificator of this touch
	public Vector2 Position;	//The position of the touch in pixel coordinates
	public Vector2 DeltaPosition;	//The position change of the touch
}

/// <summary>
/// Delegate declaration of an axis event handler. This delegate is returns the value of an axis.
/// </summary>
/// <param name="id">The id of the event</param>
/// <returns>The axis value</returns>
public delegate float eg_RawAxisEventHandler(string id); 

/// <summary>
/// Delegate decalration of a touch event handler
/// </summary>
/// <param name="touch">The primitive information of a touch</param>
public delegate void eg_TouchesEventHandler(eg_Touch touch); 

/// <summary>
/// Delegate declaration of a touch button action event handler.
/// </summary>
/// <param name="action">The name of the event</param>
/// <param name="hold">Specifies if the button is hold or not</param>
/// <returns>A bool indicating the state of the button</returns>
public delegate bool eg_TouchButtonActionEventHandler(string action, bool hold = false);

/// <summary>
/// Delegate declaration for a event to bind in a touch button
/// </summary>
public delegate void eg_TouchButtonEventBinding();

/// <summary>
/// Delegate declaration for a change of the state of the touch button event.
/// </summary>
/// <param name="control">The button control</param>
public delegate void eg_TouchChangedEventBinding(UIControl control);
