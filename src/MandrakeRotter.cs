/*
 * Replaces this object with killedPrefab at the same pose when struck by a ChuckedThing whose item
 * carries the rotworm tag.
 */
using UnityEngine;

public class MandrakeRotter : MonoBehaviour
{
    public GameObject killedPrefab;

    public MandrakeRotter()
    {

    }
    
    void OnCollisionEnter(Collision other)
    {
        var chuckedThing = other.gameObject.GetComponent<ChuckedThing>();
        if(chuckedThing != null)
        {
            if(chuckedThing.GetItem().HasTag("rotworm"))
            {
                // Destroy is deferred to the end of the frame, so transform is still valid for the
                // Instantiate that follows.
                Destroy(gameObject);
                Instantiate(killedPrefab, transform.position, transform.rotation);
            }
        }
    }
}
