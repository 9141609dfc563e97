/*
 * Plays a particle burst shaped like a destroyed body part's mesh, at that part's position and
 * rotation. It listens to Ragdoll.OnBodypartDestroy only while enabled.
 */
using UnityEngine;

public class BodyPartDestroyEffect : MonoBehaviour
{
    public ParticleSystem Particles;

    private void OnEnable()
    {
        Ragdoll.OnBodypartDestroy += OnBodypartDestroy;
    }

    private void OnDisable()
    {
        Ragdoll.OnBodypartDestroy -= OnBodypartDestroy;
    }

    private void OnBodypartDestroy(BodyPart bodyPart)
    {
        if(this != null && bodyPart == null || bodyPart.transform == null)
        {
            return;
        }

        Mesh mesh = bodyPart.Mesh;
        transform.position = bodyPart.transform.position;
        transform.rotation = bodyPart.transform.rotation;

        // Particle system modules are handles onto the system, so setting the mesh through this
        // local copy changes the emitter.
        var shape = Particles.shape;
        shape.mesh = mesh;
        Particles.Emit(10);
    }

    private void Update()
    {
    }
}
