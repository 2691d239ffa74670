/*
 * Keeps a bird half a unit above the ground beneath this object. The bird flaps while it flies
 * toward that height and stops flapping once it snaps into place.
 */
using UnityEngine;

public class ChirpyBirdy : MonoBehaviour
{
    public Animator bird;
    public float speed;

    void Start()
    {
        // Gives each bird a random IdleOffset between 0 and 1.
        bird.SetFloat("IdleOffset", Random.value);
    }
    void Update()
    {
        RaycastHit hit = new RaycastHit();
        
        // If the ray finds no ground, the bird stays where it is this frame.
        if(Physics.Raycast(transform.position, -Vector3.up, out hit))
        {
            var newBirdPos = hit.point + new Vector3(0f, 0.5f, 0f);
            var directionToPoint = newBirdPos - bird.transform.position;
            // Snaps once the gap is within one frame's travel. Climbing uses triple speed, so with
            // speed 2 the bird rises at 6 units per second and descends at 2.
            if(directionToPoint.magnitude > Time.deltaTime * speed)
            {
                var verticalMod = directionToPoint.y > 0 ? speed * 3f : speed;
                bird.transform.position = Vector3.MoveTowards(bird.transform.position, newBirdPos, verticalMod * Time.deltaTime);
                bird.SetBool("Flapping", true);
            }
            else
            {
                bird.transform.position = newBirdPos;
                bird.SetBool("Flapping", false);
            }
            
        }
    }
}
