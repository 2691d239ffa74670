/*
 * On collision with a rigidbody while willBonk is set, knocks it away and upward with an impulse
 * and emits one particle.
 */
using UnityEngine;

public class Bonkadoodle : MonoBehaviour
{
    public ParticleSystem poffs;
    public float force;
    public bool willBonk;

    public void OnCollisionEnter(Collision collision)
    {
        if(collision.rigidbody != null && willBonk)
        {
           var direction = (collision.rigidbody.transform.position - transform.position).normalized;
           // Adding up before normalizing tilts a level push 45 degrees upward, so (1, 0, 0)
           // becomes about (0.71, 0.71, 0).
           direction = (direction + Vector3.up).normalized;
           collision.rigidbody.AddForce(direction * force, ForceMode.Impulse);
           poffs.Emit(1);
        }
    }
}
