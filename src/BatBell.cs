/*
 * When hit by a ChuckedThing, plays its audio, emits numBats particles and makes the bats trade
 * places.
 */
using UnityEngine;

public class BatBell : MonoBehaviour
{
    public GameObject[] bats;
    public int numBats;
    public ParticleSystem particleSystem;
    public void OnCollisionEnter(Collision collision)
    {
        var chuckedThing = collision.gameObject.GetComponent<ChuckedThing>();
        if(chuckedThing != null)
        {
            GetComponent<AudioSource>().Play();
            ShuffleBats();
        }
    }

    public void ShuffleBats()
    {
        particleSystem.Emit(numBats);

        // Poses are captured by index before the array is shuffled and written back by index
        // afterwards. The bats therefore swap among the same set of positions and rotations.
        var positions = new Vector3[bats.Length];
        var rotations = new Quaternion[bats.Length];
        for(int i = 0; i < bats.Length; i++)
        {
            positions[i] = bats[i].transform.position;
            rotations[i] = bats[i].transform.rotation;
        }

        Utils.Shuffle(bats);

        for(int i = 0; i < bats.Length; i++)
        {
            bats[i].transform.position = positions[i];
            bats[i].transform.rotation = rotations[i];
        }
    }
}
