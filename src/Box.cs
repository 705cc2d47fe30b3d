/*
 * Lets the player loot a container. Using it opens the DropBag view for this box and plays the
 * open sound, and Close plays the close sound. Each of these also invokes an inspector-assigned
 * UnityEvent, so scene objects can react. The contents live in the inherited m_holder.
 */
using UnityEngine;
using Localization;
using UnityEngine.Events;

public class Box : ItemHolder, IInteractionInfoProvider, IInteractionStartInfoProvider, IInteractionStopInfoProvider, InteractionObject
{
	[SerializeField] private LocalizedStringBundle m_name;
	[SerializeField] private Sprite 				m_icon;
	[SerializeField] private Sprite					m_photo;
	
	[SerializeField] private AudioClip	m_openSound;
	[SerializeField] private AudioClip	m_closeSound;
	
	[SerializeField] protected UnityEvent	onInteractionStart;
	[SerializeField] protected UnityEvent	onInteractionFinish;
	
	public Sprite GetPhoto
	{
		get { return m_photo; }
	}

	public virtual void Close()
	{
		Singleton<AudioManager>.Instance.PlaySound(transform, m_closeSound);
	
		onInteractionFinish.Invoke();
	}
	
	public int ItemsCount
	{
		get { return m_holder.Count; } 
	}
	
	public Sprite GetSprite
	{
		get { return m_icon; } 
	}
	
	public string GetName
	{
		get { return m_name; } 
	}
	
	public UnityEvent OnStartInteraction
	{
		get { return onInteractionStart; } 
	}
	
	public UnityEvent OnStopInteraction
	{
		get { return onInteractionFinish; } 
	}
	
	public void Clear()
	{
		m_holder.Clear();
	}
	
	public virtual void OnUse(Player player)
	{
		Singleton<DropBag>.Instance.Open(this);
        
		Singleton<AudioManager>.Instance.PlaySound(transform, m_openSound);
		
		onInteractionStart.Invoke();
	}
	
	/// <summary>
	/// Always true, so the box can be used any number of times, even when it is empty.
	/// </summary>
	public bool CanInteract(Player player)
	{
		return true;
	}
}
