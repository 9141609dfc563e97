/*
 * Models one limb of a ragdoll. Each limb holds its own health, passes damage on to the parent
 * Ragdoll's shared pool, and detaches once its health reaches zero or its jointed parent leaves
 * the "Ragdoll" layer. Awake caches the joint, rigidbody, parent Ragdoll and mesh, and SetHealth
 * spreads a starting value down the joint tree. Update checks every frame for a reason to detach;
 * detaching disables the joint, moves the object to "Ragdoll_unconnected" and schedules Destroy,
 * which raises Ragdoll.OnBodypartDestroy before removing the object. While enabled, the part
 * follows GameController's pause state so its physics can be frozen.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BodyPart : MonoBehaviour
{
    [SerializeField]
    public float CurrentHealth;
    public HingeJoint2D Joint;

    #region Fields

    Rigidbody2D m_rigidbody;
    public Mesh Mesh;
    Ragdoll m_ragdoll;
    #endregion

    #region Properties
    public Rigidbody2D Rigidbody2D
    {
        get
        {
            return m_rigidbody;
        }
    }
    #endregion

    #region Mono
    private void Awake()
    {
        Joint = GetComponent<HingeJoint2D>();
        m_rigidbody = GetComponent<Rigidbody2D>();
        m_ragdoll = GetComponentInParent<Ragdoll>();

        // This is a placeholder until Ragdoll.SetHealth runs. Only parts reached from the chest
        // through enabled joints get a new value; any other part keeps 100.
        CurrentHealth = 100;

        // The mesh is kept for BodyPartDestroyEffect, which shapes its particle burst from it when
        // this part is destroyed.
        Mesh = GetComponent<MeshFilter>().sharedMesh;
    }

    private void OnEnable()
    {
        GameController.PauseStateChanged += PauseStateChanged;
    }

    private void OnDisable()
    {
        GameController.PauseStateChanged -= PauseStateChanged;
    }

    private void PauseStateChanged()
    {
        // The expression equals !Paused || !IsGameStarted. Physics freezes only when a started
        // game is paused, so the pause that StopGame holds leaves parts simulating.
        m_rigidbody.simulated = (!GameController.Paused || (!GameController.IsGameStarted && GameController.Paused));
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
    }

    public void ApplyDamage(float dmg)
    {
        // Hits under 1 damage are ignored, and so are hits on a part already at zero, so a dead
        // part cannot drain the pool again.
        if (dmg < 1 || CurrentHealth <= 0)
        {
            return;
        }

        CurrentHealth -= dmg;
        // The chest is raised to the pool as it stands before this hit is taken from it. For
        // example, a chest at 70 with a pool of 100 takes a 40 hit, drops to 30, is raised to 100,
        // and then the pool drops to 60. The chest therefore does not reach zero while the pool is
        // above zero.
        if (this == m_ragdoll.Chest)
        {
            if( CurrentHealth < m_ragdoll.Health)
            {
                CurrentHealth = m_ragdoll.Health;
            }
        }
        // Every accepted hit on any part is also taken from the shared pool, and the pool alone
        // decides whether the ragdoll dies.
        m_ragdoll.ApplyDamage(dmg);
    }

    private void UnConnectFromBody()
    {
        // Leaving the "Ragdoll" layer is what makes child parts detach in their own Update, so a
        // lost limb takes everything below it.
        gameObject.layer = LayerMask.NameToLayer("Ragdoll_unconnected");

        if (Joint != null)
        {
            Joint.enabled = false;
        }

        // The string names the public Destroy() method of this class, not Object.Destroy.
        Invoke("Destroy", 1.5f);
    }

    /// <summary>
    /// This part keeps 70% and splits 30% evenly across the parts jointed to it, and each of those
    /// repeats the split. For example, 100 with two children leaves 70 here and calls SetHealth(15)
    /// on each child; a child with no children of its own keeps all 15.
    /// </summary>
    public void SetHealth(float health)
    {
        List<BodyPart> connectedParts = m_ragdoll.BodyParts.FindAll(IsPartConnected);

        int connectedPartsCount = connectedParts.Count;
        if( connectedPartsCount > 0 )
        {
            CurrentHealth = health * 0.70f;
            foreach (BodyPart part in connectedParts)
            {
                part.SetHealth(health * 0.30f / connectedPartsCount);
            }
        }
        else
        {
            CurrentHealth = health;
        }
    }

    /// <summary>
    /// A part counts as a child of this one when its joint is enabled and its connectedBody is this
    /// part's rigidbody.
    /// </summary>
    public bool IsPartConnected(BodyPart part)
    {
        if (part.Joint != null && part.Joint.enabled && part.Joint.connectedBody == m_rigidbody)
        {
            return true;
        }

        return false;
    }

    private void Update()
    {
        if (CurrentHealth <= 0)
        {
            CurrentHealth = 0;
            UnConnectFromBody();
        }

        // A part still in the Ragdoll layer detaches once its parent has left that layer. The
        // cascade moves down the joint chain one frame per level, and the own-layer test stops it
        // from repeating after the part detaches.
        if (Joint != null && gameObject.layer == LayerMask.NameToLayer("Ragdoll") && Joint.connectedBody.transform.gameObject.layer != LayerMask.NameToLayer("Ragdoll"))
        {
            UnConnectFromBody();
        }
    }

    /// <summary>
    /// Returns ½·m·v². For example, a mass of 2 at speed 3 gives 9.
    /// </summary>
    public float KineticEnergy(Rigidbody2D rb)
    {
        return 0.5f * rb.mass * Mathf.Pow(rb.velocity.magnitude, 2);
    }

    public void Destroy()
    {
        // The event is raised before the object goes away, so listeners can still read the part's
        // transform and mesh.
        if (Ragdoll.OnBodypartDestroy != null)
        {
            Ragdoll.OnBodypartDestroy(this);
        }

        Destroy(gameObject);
    }
    #endregion
}
