/*
 * Tracks stamina between 0 and 100. Each ReduceEnergy call drains it while the player runs, or
 * refills it otherwise, and reports the clamped value through the player's OnUpdateEnergy event.
 * When the reported value reaches zero, it stops the run and plays a panting sound. Init must run
 * before ReduceEnergy or ChangeEnergy, since both read the player reference.
 */
using UnityEngine;
using System;

[Serializable]
public class EnergyHandler
{
    Player m_player;
    /// <summary>
    /// Holds the source returned by the last panting sound, so the next zero-stamina stop can halt
    /// it before starting the sound again.
    /// </summary>
    AudioSource audioSource;

    [SerializeField, Range(0, 100)] float energy = 100;
    [SerializeField] float reduceEnergySpeed = 1f;
    [SerializeField] float growthEnergySpeed = 1f;
    float consumingRatio = 1f;
    public float ReduceEnergySpeed { get => reduceEnergySpeed; set => reduceEnergySpeed = value; }
    public float ConsumingRatio { get => consumingRatio; set => consumingRatio = value; }

    public float Energy { get => energy; set => ChangeEnergy(value); }

    public float GrowthSpeed { get => growthEnergySpeed; set => growthEnergySpeed = value; }

    public void Init(Player player)
    {
        m_player = player;
    }

    public void ReduceEnergy(float speed)
    {
        // The drain is reduceEnergySpeed × max(weight, 1) × 0.1 × real delta time ×
        // consumingRatio, so weight 20 at speed 1 drains 2 per second. The stored energy can fall
        // below zero; only the reported value is clamped.
        if (m_player.FPPlayer.Run.Active && speed > 0)
            energy -= reduceEnergySpeed * (Mathf.Clamp(Inventory.Instance.Weight, 1, Inventory.Instance.Weight) * 0.1f) * TimeCounter.Instance.RealTimeDeltaTime * consumingRatio;
        else if (energy < 100 && TimeCounter.Instance)
            energy += growthEnergySpeed * TimeCounter.Instance.RealTimeDeltaTime;

        if (energy < 100)
        {

            var energyAmount = Mathf.Clamp(energy, 0, 100);
            m_player.OnUpdateEnergy?.Invoke(energyAmount);

            // The event is raised only while the stored value is under 100.
            if (energyAmount == 0)
            {

                if (m_player.FPPlayer.Run.Active)
                {
                    m_player.FPPlayer.Run.Stop(0f);
                    if (audioSource != null && audioSource.isPlaying)
                        audioSource.Stop();
                    if (!AudioManager.Instance.isPlaying("pant"))
                        AudioManager.Instance.PlaySound(m_player.transform, "pant", out audioSource);
                }
            }
        }
    }

    public void ChangeEnergy(float amount)
    {
        energy = Mathf.Clamp(amount, 0, 100);
        m_player.OnUpdateEnergy.Invoke(energy);
    }

    public void ResetEnergy()
    {
        ChangeEnergy(100);
    }
}
