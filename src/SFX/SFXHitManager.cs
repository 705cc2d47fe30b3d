// Spawns the impact effect prefab where a shot hits this collider, facing out of the surface.
using UnityEngine;

namespace SFX
{
    public class SFXHitManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject impactEffect;
        [SerializeField]
        private float effectLifeTime = 2f;

        public void OnHit(RaycastHit hit)
        {
            if (impactEffect == null)
                return;

            GameObject effect = Instantiate(impactEffect, hit.point, Quaternion.LookRotation(hit.normal));
            Destroy(effect, effectLifeTime);
        }
    }
}
