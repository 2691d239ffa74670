/*
 * Physical carrier for a thrown or held Item. SetItem places the item in itemContainer, sets up
 * the sphere collider and, for thrown items, a GiveItemInteractable, then calls SetHeld to
 * configure the spring, bonk and hand display. Each frame it counts down its lifetime, destroys
 * itself when the time runs out, draws a line from the hand container to just below the
 * Interacter, and shortens the spring's maximum distance. Hard landings play the item's drop
 * sound, scaled by impact speed.
 */
using UnityEngine;

public class ChuckedThing : MonoBehaviour
{
    public ItemContainer itemContainer;
    public ItemContainer handContainer;
    public LineRenderer lineRenderer;

    private Item item;
    /// <summary>
    /// Effectively unlimited until SetHeld(true) cuts it to 0.7 seconds.
    /// </summary>
    private float lifetime = 10000000f;

    public void SetItem(Item item, bool held = false)
    {
        itemContainer.SetItem(item);
        this.item = item;
        item.held = held;

        var hasColliders = (itemContainer.GetComponentsInChildren<Collider>()).Length > 0;
        // With no colliders on the item model, the sphere is the solid body. Otherwise the model's
        // colliders handle contact and the sphere becomes a trigger with radius 0.75.
        if(!hasColliders)
        {
            GetComponent<SphereCollider>().isTrigger = false;
        }
        else
        {
            var sphereCollider = GetComponent<SphereCollider>();
            sphereCollider.isTrigger = true;
            sphereCollider.radius = 0.75f;
        }

        // Only thrown items get a GiveItemInteractable, so they can be picked back up.
        if(!held)
            GetComponent<GiveItemInteractable>().SetItem(item, true);

        SetHeld(held);
    }

    public void OnDestroy()
    {
        // Shows the Interacter's hand again when a held item's carrier is destroyed.
        if(GetItem().IsHeld())
        {
            Interacter.instance.handAnimator.SetBool("Visible", true);
        }
    }

    public void SetHeld(bool held)
    {
        if(held)
        {
            lifetime = 0.7f;
            var spring = GetComponent<SpringJoint>();
            spring.spring = 10;
            spring.damper = 10;
            spring.maxDistance = .7f;
            spring.minDistance = 0f;
            // The spring pulls toward the Interacter's rigidbody. maxDistance starts at 0.7 and
            // Update shrinks it by one unit per second, reaching 0 at about the same time the 0.7
            // s lifetime ends.
            spring.connectedBody = Interacter.instance.GetComponent<Rigidbody>();
        }
        // Only held carriers knock things away.
        GetComponent<Bonkadoodle>().willBonk = held;
        handContainer.gameObject.SetActive(held);
    }

    public Item GetItem()
    {
        return item;
    }

    public void Update()
    {
        // Destroy takes effect at the end of the frame, so the rest of this Update still runs.
        if(lifetime > 0)
            lifetime -= Time.deltaTime;
        else
            Destroy(gameObject);

        // The line ends one unit below the Interacter's pivot.
        var positions = new Vector3[]
        {
            handContainer.transform.position,
            Interacter.instance.transform.position - new Vector3(0, 1, 0),
        };
        lineRenderer.SetPositions(positions);

        GetComponent<SpringJoint>().maxDistance -= Time.deltaTime;
    }

    public void OnCollisionEnter(Collision info)
    {
        // Only impacts faster than 2 units per second make a sound. Volume is speed / 10, capped
        // at 1, so an impact at 5 plays at 0.5.
        if(info.relativeVelocity.magnitude > 2f)
        {
            var audioSource = GetComponent<AudioSource>();
            audioSource.PlayOneShot(item.dropSound, Mathf.Min(info.relativeVelocity.magnitude / 10f, 1f));
            // The pitch is picked between 0.8 and 1.2.
            audioSource.pitch = 0.8f + Random.value * 0.4f;
        }
    }
}
