using UnityEngine;

/// <summary>
/// An Interactable that runs one of its actions: the first whose useItemTag the held item has,
/// else the first that needs no item.
/// </summary>
public class GenericInteractable<T> : Interactable where T : Action {
    public T[] actions;

    public override void Perform(InteractionContext context) {
        T action = null;
        if (context.heldItem != null) {
            foreach (var a in actions) {
                if (context.heldItem.HasTag(a.useItemTag)) {
                    action = a;
                    break;
                }
            }
        }
        if (action == null) {
            foreach (var a in actions) {
                if (string.IsNullOrEmpty(a.useItemTag)) {
                    action = a;
                    break;
                }
            }
        }
        if (action == null) {
            return;
        }

        if (action.hurtPlayer > 0) {
            context.interacter.Hurt(action.hurtPlayer);
        }
        if (action.consumeItem) {
            context.DestroyItem();
        }
        // Durability damage applies only to an item still in the hand, not to a thrown one.
        if (action.itemDurabilityDamage > 0 && context.chuckedThing == null && Hand.instance.GetItem() != null) {
            Hand.instance.ConsumeHeldItemDurability(action.itemDurabilityDamage);
        }
        Interacter.PlaySound(action.sound);
        context.interacter.ShowFailMessage(action.message);
        action.Callback(context, this);
    }
}
