/*
 * Shows one weapon inside a 3D canvas element and stays hidden until it is given one. SetWeapon
 * with null clears the element and hides it. Otherwise it moves the weapon and its children onto
 * the UI layer, parents it here and turns off its collider and 2D physics so it sits still. It
 * then plays a particle effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestPreviewWeaponElement : MonoBehaviour
{
    Weapon m_weapon;

    public Weapon Weapon
    {
        get { return m_weapon; }
    }

    public ParticleSystem SetWeaponPS;

    void Awake()
    {
        // Starts hidden; SetWeapon activates it.
        gameObject.SetActive(false);
    }

    public void SetWeapon(Weapon weapon)
    {
        m_weapon = weapon;
        var cel = GetComponent<CanvasElement3D>();
        if (weapon == null)
        {
            cel.SetTransformWithMeshes(null);
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        m_weapon.gameObject.layer = LayerMask.NameToLayer("UI");
        foreach (var trans in m_weapon.gameObject.GetComponentsInChildren(typeof(Transform)))
        {
            trans.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        cel.parentTransform = m_weapon.transform;
        cel.SetTransformWithMeshes(m_weapon.transform);
        // Passing false keeps the local transform, so the zero position below is relative to this
        // element.
        m_weapon.transform.SetParent(transform, false);
        m_weapon.transform.localPosition = Vector3.zero;
        m_weapon.transform.rotation = Quaternion.Euler(0.0f, 15.0f, 90.0f);
        m_weapon.Collider.enabled = false;
        m_weapon.Rigidbody2D.simulated = false;
        SetWeaponPS.Play(true);
    }

    public void Clear()
    {
    }
}
