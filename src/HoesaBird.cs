/*
 * Flocking wanderer. Each time it reaches its target, it picks a new one by combining the offset
 * to the centre of nearby birds, a push away from birds closer than 3 units, and a random offset
 * of length wanderRadius. Nearby birds are tracked through trigger enter, stay and exit. An
 * Interacter inside scareDistance overrides the target with a point away from it. Movement uses
 * SimpleMove on the horizontal plane and is skipped if the CharacterController is missing or
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class HoesaBird : MonoBehaviour
{
    public float speed;
    public float scareDistance;
    public float wanderRadius;

    Vector3 targetPosition;
    List<HoesaBird> nearbyBirds = new List<HoesaBird>();

    public void Start()
    {
        DecideNextPosition();
    }

    public void OnTriggerStay(Collider other)
    {
        Interacter interacter = other.GetComponent<Interacter>();

        if(interacter != null)
		{
			if((transform.position - interacter.transform.position).magnitude < scareDistance)
			{
				// Mirrors and doubles the player's offset: a player 2 units east gives a target 4
				// units west. The target is reset on every stay callback while the player remains
				// close.
				SetNextPosition(transform.position + (transform.position - other.transform.position) * 2f);
			}
		}

		var bird = other.GetComponent<HoesaBird>();
		// Stay also adds birds, so a neighbour is tracked even without a matching enter event.
		if(bird != null && !nearbyBirds.Contains(bird) && bird != this)
		{
			nearbyBirds.Add(bird);
		}  
	}

	public void OnTriggerEnter(Collider other)
	{
		var bird = other.GetComponent<HoesaBird>();
		if(bird != null && !nearbyBirds.Contains(bird) && bird != this)
		{
			nearbyBirds.Add(bird);
		}
	}

	public void OnTriggerExit(Collider other)
	{
		var bird = other.GetComponent<HoesaBird>();
		if(bird != null && nearbyBirds.Contains(bird))
		{
			nearbyBirds.Remove(bird);
		}
	}

	public void Update()
	{
		MoveTowards(targetPosition);

		var delta = transform.position - targetPosition;
		delta.y = 0;
		// Arrival is checked horizontally within 1 unit, because movement ignores height.
		if(delta.magnitude < 1f)
		{
			DecideNextPosition();
		}
	}

	public void DecideNextPosition()
	{
		Vector3 average = new Vector3();
		foreach(var bird in nearbyBirds)
		{
			average += bird.transform.position;
		}

		// The sum becomes an offset from this bird only when there are neighbours; with none, it
		// stays zero.
		if(nearbyBirds.Count > 0)
		{
			average /= nearbyBirds.Count;
			average -= transform.position;
		}

		//avoid collisions
		int numTooClose = 0;
		Vector3 avoidVector = new Vector3();
		foreach(var bird in nearbyBirds)
		{
			if((transform.position - bird.transform.position).magnitude < 3f)
			{
		    	// A neighbour 1 unit west adds a push 2 units east; the pushes are averaged over
		    	// the neighbours that are too close.
		    	avoidVector += (transform.position - bird.transform.position) * 2f;
				numTooClose++;
			}
		}

		if(numTooClose > 0)
		{
			avoidVector /= numTooClose;
		}

		var wanderVector = Random.onUnitSphere * wanderRadius;
		targetPosition = transform.position + average + avoidVector + wanderVector;
	}

	public void SetNextPosition(Vector3 position)
	{
		targetPosition = position;
	}

 	void MoveTowards(Vector3 position)
    {
        CharacterController cc = GetComponent<CharacterController>();
        if (cc == null || !cc.enabled)
        {
            return;
        }
        
        var direction = position - transform.position;
        direction = direction.normalized;
        // y is zeroed after normalizing, so a target above or below reduces horizontal speed, e.g.
        // direction (0.6, 0.8, 0) moves at 0.6 × speed. SimpleMove applies gravity itself.
        direction.y = 0;
        cc.SimpleMove(direction * speed);
    }
}
