/*
 * Triggers Jump on each animator in turn, wrapping back to the first after the last.
 */
using UnityEngine;

public class LadybugJumper : MonoBehaviour
{
    public Animator[] bugaboos;
    int i;

    public void Jump()
    {
        bugaboos[i].SetTrigger("Jump");
        i = (i + 1) % bugaboos.Length;
    }
}
