using UnityEngine;

/// <summary>
/// Delegate declaration for a global event with no paramaters
/// </summary>
public delegate void eg_GlobalCallback();

/// <summary>
/// Delegate declaration for a global event with returnable result and no paramater
/// </summary>
/// <returns>Result of behaviour</returns>
public delegate R eg_GlobalCallbackReturn<R>();

/// <summary>
/// Delegate declaration for a global event with a paramater and a returnable result
/// </summary>
/// <param name="arg1">Paramater of behaviour</param>
/// <returns>Result of behaviour</returns>
public delegate R eg_GlobalCallbackReturn<T, R>(T arg1);

/// <summary>
/// Delegate declaration for a global event with a two paramaters and a returnable result
/// </summary>
/// <param name="arg1">First paramater of behaviour</param>
/// <param name="arg2">Second paramater of behaviour</param>
/// <returns>Result of behaviour</returns>
public delegate R eg_GlobalCallbackReturn<T, U, R>(T arg1, U arg2);

/// <summary>
/// Delegate declaration for a global event with three paramaters and a returnable result
/// </summary>
/// <param name="arg1">First paramater of behaviour</param>
/// <param name="arg2">Second paramater of behaviour</param>
/// <param name="arg3">Third paramater of behaviour</param>
/// <returns>Result of behaviour</returns>
public delegate R eg_GlobalCallbackReturn<T, U, V, R>(T arg1, U arg2, V arg3);

/// <summary>
/// Delegate declaration for a global event with a paramater of an arbitrary type
/// </summary>
/// <param name="args">Paramater of behaviour</param>
public delegate void eg_GlobalCallback<T>(T arg1);

/// <summary>
/// Delegate declaration for a global event with two paramaters of an arbitrary type
/// </summary>
/// <param name="arg1">First paramater of behaviour</param>
/// <param name="arg2">Second paramater of behaviour</param>
public delegate void eg_GlobalCallback<T, U>(T arg1, U arg2);

/// <summary>
/// Delegate declaration for a global event with three paramaters of an arbitrary types
/// </summary>
/// <param name="arg1">First paramater of behaviour</param>
/// <param name="arg2">Second paramater of behaviour</param>
/// <param name="arg3">Third paramater of behaviour</param>
public delegate void eg_GlobalCallback<T, U, V>(T arg1, U arg2, V arg3);
