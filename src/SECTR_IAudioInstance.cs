using UnityEngine;

public interface SECTR_IAudioInstance
{
	/// <summary>
	/// Generational ID. 
	/// This will increase every time the instance is used.  
	/// Can be used to check if this is the same instance you started.
	/// </summary>
	int Generation
	{
		get;
	}
	
	/// <summary>
	/// False if this instance is no longer in use.
	/// </summary>
	bool Active
	{
		get;
	}
	
	/// <summary>
	/// The World position to play the sound at.
	/// </summary>
	Vector3 Position
	{
		get;
		set;
	}
	
	/// <summary>
	/// Local position relative to the root transform of this audio instance.
	/// </summary>
	Vector3 LocalPosition
	{
		get;
		set;
	}
	
	/// <summary>
	/// Multiplier for output volume. 
	/// </summary>
	float Volume
	{
		get;
		set;
	}
	
	/// <summary>
	/// Multiplier for audio playback pitch. 
	/// </summary>
	float Pitch
	{
		get;
		set;
	}
	
	/// <summary>
	/// Completely temporarily disables this instance audio playback. 
	/// </summary>
	bool Mute
	{
		get;
		set;
	}
	
	/// <summary>
	/// Temporarily but only pauses the instance audio playback. 
	/// </summary>
	bool Pause
	{
		get;
		set;
	}
	
	/// <summary>
	/// Get/Set the current timestamp of playback in number of audio samples from the start. 
	/// Use with caution. This will not trigger stinger timing changes, global modifications to FSM timers, or other time critical SP source updates like asset LOD changes. 
	/// </summary>
	int TimeSamples
	{
		get;
		set;
	}
	
	/// <summary>
	/// Get/Set the current timestamp of playback in seconds from the start. 
	/// Use with caution. This will not trigger stinger timing changes, global modifications to FSM timers, or other time critical SP source updates like asset LOD changes.
	/// </summary>
	float TimeSeconds
	{
		get;
		set;
	}
	
	/// <summary>
	/// Signal this instance to stop playing. 
	/// If stopImmediately is false, tails and other conditions will be followed before declaring this instance inactive. 
	/// </summary>
	void Stop(bool stopImmediately);
	
	/// <summary>
	/// Allow this instance to play indefinitely by turning off any timers for this instance. 
	/// It will need to be stopped normally in script to resume waiting for tails and other effects before disabling. 
	/// </summary>
	void ForceInfinite();
	
	/// <summary>
	/// Override whether to modify this instance to sound obstructed or not. 
	/// </summary>
	void ForceOcclusion(bool occluded);
	
	/// <summary>
	/// Set a parameter on this instance by name. 
	/// This will be passed through to the underlying audio engine which may or may not handle this parameter name. 
	/// For custom parameters exposed in the SectrParamSet, use the SetParameter extension methods. 
	/// </summary>
	void SetParameter(string param, float value);
}
