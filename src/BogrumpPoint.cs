/*
 * Flee-target marker that Bogrump collects through trigger contacts.
 */
using UnityEngine;

public class BogrumpPoint : MonoBehaviour
{
    public Bogrump bogrump;
}
