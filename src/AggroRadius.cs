/*
 * Trigger zone that starts its enemy's combat against an Interacter who enters while isAggro and
 * enemy.willAttack hold. When an Interacter leaves during combat, it ends combat and shows a
 * message.
 */
using UnityEngine;

public class AggroRadius : MonoBehaviour
{
    public Enemy enemy;
    public bool isAggro;

    void OnTriggerEnter(Collider other)
    {
        var interacter = other.GetComponent<Interacter>();
        if(interacter != null && enemy.willAttack && isAggro)
        {
            enemy.SetTarget(interacter);
            enemy.SetInCombat(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        var interacter = other.GetComponent<Interacter>();
        // Exit ignores isAggro, so pursuit still ends when the Interacter leaves even if aggro was
        // switched off after entry.
        if(interacter != null && enemy.willAttack && enemy.IsInCombat())
        {
            interacter.ShowFailMessage(enemy.name + " ceases pursuit.");
            enemy.SetInCombat(false);
        }
    }
}
