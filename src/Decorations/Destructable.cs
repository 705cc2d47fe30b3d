// A damageable object with health: each hit raises OnDamage, reaching zero health raises OnDestroyed once.
using Sensors;
using UnityEngine;

namespace Decorations
{
    public class Destructable : MonoBehaviour, IDestroyable
    {
        [SerializeField]
        private float health = 100f;
        [SerializeField]
        private OnDecorationDamageUnityEvent onDamage;
        [SerializeField]
        private OnDecorationDestroyed onDestroyed;

        /// <summary>
        /// Once set, later hits are ignored entirely, so OnDestroyed fires once and OnDamage stops
        /// too.
        /// </summary>
        private bool destroyed;

        public OnDecorationDestroyed OnDestroyed
        {
            get { return onDestroyed; }
        }

        public OnDecorationDamageUnityEvent OnDamage
        {
            get { return onDamage; }
        }

        public void GetDamage(float damage, Vector3 position, DamageSensorDataProvider dataProvider)
        {
            if (destroyed)
                return;

            health -= damage;
            // OnDamage is raised before the health check, so the killing hit raises OnDamage and
            // then OnDestroyed. Health may end below zero.
            onDamage.Invoke(damage, position, dataProvider);

            if (health <= 0f)
            {
                destroyed = true;
                onDestroyed.Invoke(damage, position, dataProvider);
            }
        }
    }
}
