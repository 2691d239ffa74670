/*
 * Trigger that destroys the rigidbody object of anything entering it, except the Interacter. When
 * requireTag is non-empty, only objects whose Tags include it are destroyed.
 */
using UnityEngine;

public class BoppieRemover : MonoBehaviour
{
    public string requireTag;
    public void OnTriggerEnter(Collider other)
    {
        // Colliders without a rigidbody are ignored. The whole rigidbody object is destroyed, not
        // just the child collider.
        if(other.attachedRigidbody != null)
        {
            if(other.attachedRigidbody.GetComponent<Interacter>() == null)
            {
                if(requireTag != string.Empty)
                {
                    var tags = other.attachedRigidbody.GetComponent<Tags>();
                    if(tags != null && System.Array.IndexOf(tags.AsArray(), requireTag) != -1)
                    {
                        Destroy(other.attachedRigidbody.gameObject);
                    }
                }
                else
                {
                    Destroy(other.attachedRigidbody.gameObject);
                }
            }
        }
    }
}
