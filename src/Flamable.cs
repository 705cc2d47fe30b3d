/*
 * Accumulates heat from flame hits. Each hit adds Temperature × flamingFactor, and IsFlaming turns
 * true once the total reaches minFireAmount. With the defaults, a 1000-degree flame adds 1000 ×
 * 0.01 = 10, so a single hit reaches the threshold of 10.
 */
#pragma warning disable
using System.Collections.Generic;
using UnityEngine;

public class Flamable : MonoBehaviour, IFlamable
{
    [SerializeField]
    private List<ParticleSystem> systems;
    private float flamingAmount;
    #region Public properties
    [SerializeField]
    private float flamingFactor = 0.01f;
    [SerializeField]
    private float minFireAmount = 10f;
    #endregion
    private bool IsFlaming
    {
        get
        {
            return flamingAmount >= minFireAmount;
        }
    }

    public void OnFlameHit(Flame flame, Sensors.DamageSensorDataProvider dataProvider)
    {
        flamingAmount += flame.Temperature * flamingFactor; 
    }
}
