/*
 * Gives an enemy hit points and a death sequence. GetDamage lowers hp, updates the hp bar and
 * pushes the rigidbody, then either blinks the mesh red through BlinkController or, at zero hp,
 * starts MakeDeadBody. MakeDeadBody waits for the body to settle, freezes it, enables the
 * ViewField trigger and deactivates the DamageField. Start caches the components these steps use.
 */
using System.Collections;
using System.Collections.Generic;
using Sensors;
using UnityEngine;
using Decorations;
using UnityEngine.UI;

[RequireComponent(typeof(Box))]
public class Enemy : MonoBehaviour, IDestroyable
{
    private class BlinkController
    {
        private MeshRenderer m_meshRenderer;
        private MonoBehaviour m_monoBehaviour;
        private bool blinkNow;

        public BlinkController(MonoBehaviour monoBehaviour, MeshRenderer meshRenderer)
        {
            m_monoBehaviour = monoBehaviour;
            m_meshRenderer = meshRenderer;
        }

        public void Blink()
        {
            // Hits that land while a blink runs are ignored. A second coroutine would read red as
            // the default color and leave the enemy red afterwards.
            if (!blinkNow)
                m_monoBehaviour.StartCoroutine(MakeBlink());
        }

        IEnumerator MakeBlink()
        {
            blinkNow = true;
            Color defaultColor = m_meshRenderer.material.color;
            m_meshRenderer.material.color = Color.red;
            yield return new WaitForSeconds(0.5f);
            m_meshRenderer.material.color = defaultColor;
            blinkNow = false;
        }
    }
    
    [SerializeField] private UnityEngine.UI.Image hpView;
    [Range(1, 100)][SerializeField] private float hp = 100f;
    private float maxHp;
    
    private DamageField damageField;
    private ViewField viewField;
    private Rigidbody m_rigidbody;

    
    private BlinkController blinkController;
    
    
    protected void Start()
    {
        // The inspector hp becomes the full value used for the hp bar fraction.
        maxHp = hp;
        viewField = GetComponentInChildren<ViewField>();
        if (viewField.Trigger.enabled)
        {
            viewField.Trigger.enabled = false;
        }
        damageField = GetComponentInChildren<DamageField>();
        m_rigidbody = GetComponent<Rigidbody>();
        
        blinkController = new BlinkController(this, GetComponent<MeshRenderer>());

    }

    public bool Dead
    {
        get { return hp <= 0; }
    }
    
    
    
    public void GetDamage(float damage, Vector3 position, DamageSensorDataProvider provider)
    {
        if (!Dead)
        {
            hp -= damage;
            // Обновляем виджет ХП
            UpdateHpView();

            // Pushes along the given position vector scaled by damage; for example, damage 20 at
            // (0,0,1) gives a force of (0,0,200).
            m_rigidbody.AddForce(position*damage*10f);
            

            if (Dead)
            {
                StartCoroutine(MakeDeadBody());
            }
            else
            {
                blinkController.Blink();
            }
        }
    }

    private void UpdateHpView()
    {
        // Equals hp / maxHp; with hp 40 and maxHp 80, 40 / 0.8 = 50, and times 0.01 that gives
        // 0.5.
        hpView.fillAmount = (hp / (maxHp * 0.01f)) * (0.01f);
    }

    IEnumerator MakeDeadBody()
    {
        // Waits one physics step so the killing hit's force is applied before the sleep check
        // starts.
        yield return new WaitForFixedUpdate();
        yield return new WaitUntil(m_rigidbody.IsSleeping);
        m_rigidbody.isKinematic = true;
        viewField.Trigger.enabled = true;
        damageField.Deactivate();
    }

    #region IDestroyable

    public Decorations.OnDecorationDamageUnityEvent OnDamage
    {
        get { return null; }
    }

    public OnDecorationDestroyed OnDestroyed
    {
        get { return null; }
    }

    #endregion
}
