/*
 * A creature that turns in 90-degree steps to face the player whenever the player is within 10
 * units. When the player uses an item tagged catty_wampus on it, it walks to a flee point and
 * squeals. Flee points are BogrumpPoints gathered through trigger enter and exit. GetFleePoint
 * keeps the points that lie roughly along the player-to-creature axis and can be reached by an
 * unobstructed ray, then picks the nearest. isMoving, set by the MoveToPoint coroutine, blocks
 * both player tracking and new flights while a move runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Bogrump: Interactable
{
    public GameObject pointPrefab;
    private BogrumpPoint currentPoint;
    List<BogrumpPoint> points = new List<BogrumpPoint>();   

    public float moveSpeed = 3f;
    public float moveDistance;
    public AudioClip squealSound;
    
    private bool isMoving = false;
    private Vector3 turnTarget;

    public void Start()
    {
        var pointObject = Instantiate(pointPrefab, transform.position, Quaternion.identity);
        currentPoint = pointObject.GetComponent<BogrumpPoint>();
        // The default turn target is one unit ahead, so the creature keeps its initial facing
        // until the player comes near.
        turnTarget = transform.position + transform.forward;
    }

    public void Update()
    {
        var interacter = Interacter.instance;
        if(!isMoving)
        {
            // Tracking updates only while standing still. During a move the last target is kept,
            // so the creature keeps turning toward where the player was last seen.
            var playerDistance = transform.position - interacter.transform.position;
            if(playerDistance.magnitude < 10f)
            {
                turnTarget = interacter.transform.position;
            }
        }
        
        // Rotates at most 30 degrees per second, every frame, even while walking.
        RotateTowards(turnTarget, 30f);
    }
    
    public void RotateTowards(Vector3 point, float speed)
    {
        var toPoint = point - transform.position;
        // Flattened so the turn happens about the vertical axis only.
        toPoint.y = 0;

        var direction = SnapToCardinal(toPoint);
        // A dot below 0.99 means the snapped direction is more than about 8 degrees off the
        // current facing, which drives the Turning animation.
        if(Vector3.Dot(direction, transform.forward) < 0.99f)
        {
            GetComponent<Animator>().SetBool("Turning", true);
        }
        else
        {
            GetComponent<Animator>().SetBool("Turning", false);
        }

        var targetRotation = Quaternion.LookRotation(direction, Vector3.up);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Time.deltaTime * speed);
    }

    public IEnumerator MoveToPoint(Vector3 point)
    {
        isMoving = true;
        GetComponent<Animator>().SetBool("Walking", true);
        // Yields the coroutine from Utils.MoveTo, so Walking and isMoving are reset only after it
        // finishes.
        yield return Utils.MoveTo(transform, point, moveSpeed, new Vector3(1f, 0f, 1f));
        GetComponent<Animator>().SetBool("Walking", false);
        isMoving = false;
    }

    public Vector3 SnapToCardinal(Vector3 direction)
    {
        var axes = new Vector3[] 
        {
            Vector3.right,
            -Vector3.right,
            Vector3.forward,
            -Vector3.forward,
        };
        // Sorting by dot in ascending order leaves the best-aligned axis last. For (0.3, 0, -0.9),
        // right scores 0.32 and -forward scores 0.95, so -forward wins. A zero vector gives all
        // ties and returns -forward, the last axis in the array.
        var sortedAxes = axes.OrderBy(axis => Vector3.Dot(direction.normalized, axis)).ToArray();
        return sortedAxes.Last();
    }
  
    public override void Perform(InteractionContext context)
    {
        // Ignored while already fleeing. A null flee point means no candidate passed IsPointValid,
        // and nothing happens.
        if(!isMoving && context.heldItem != null && context.heldItem.HasTag("catty_wampus"))
        {
            var fleePoint = GetFleePoint(context.interacter);
            if(fleePoint != null)
            {
                StartCoroutine(MoveToPoint(fleePoint.transform.position));
                GetComponent<AudioSource>().PlayOneShot(squealSound);
            }
        }
    }

    private float GetDotToPoint(BogrumpPoint point)
    {
        // The away-from-player direction is snapped to a cardinal axis, so points count as ahead
        // only along that axis.
        var dirFromPlayer = (transform.position - Interacter.instance.transform.position).normalized;
        var direction = SnapToCardinal(dirFromPlayer);

        Debug.Log("Direction: " + direction);

        return Vector3.Dot(direction.normalized, (point.transform.position - transform.position).normalized);
    }

    private bool IsPointValid(BogrumpPoint other)
    {
        var dot = GetDotToPoint(other);

        //am i able to see other?
        var dir = other.transform.position - transform.position;
        var ray = new Ray(transform.position, dir.normalized);
        var hit = new RaycastHit();
        var visible = false;
        var distToCheck = dir.magnitude;

        // Triggers are ignored; any other collider hit before the point marks it as hidden.
        if(!Physics.Raycast(ray, out hit, distToCheck, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
        {
            visible = true;
        }

        Debug.Log(other.name + " " + dot + " " + 
            visible + " " + hit.collider + " " + 
            distToCheck);

        // Requires the point to lie within about 41 degrees of the snapped flee axis (dot > 0.75),
        // to be visible, and to be more than 0.1 away, which rules out a point at the creature's
        // own position.
        return dot > 0.75f && visible && distToCheck > 0.1f;
    }

    public BogrumpPoint GetFleePoint(Interacter interacter)
    {
        // Filters first, then sorts by distance, so the closest valid point wins.
        var validPoints = points
            .Where(point => IsPointValid(point))
            .OrderBy(point => (transform.position - point.transform.position).magnitude)
            .ToArray();
            
        if(validPoints.Length > 0)
        {
            return validPoints.First();
        }

        return null;
    }

    /// <summary>
    /// points holds the BogrumpPoints currently overlapping this object's triggers, so only nearby
    /// points are flee candidates.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        var point = other.GetComponent<BogrumpPoint>();
        if(point != null)
        {
            points.Add(point);
        }
    }
    
    public void OnTriggerExit(Collider other)
    {
        var point = other.GetComponent<BogrumpPoint>();
        if(point != null)
        {
            if(points.Contains(point))
                points.Remove(point);
        }
    }    
}
